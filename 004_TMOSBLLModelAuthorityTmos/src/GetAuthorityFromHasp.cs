/*
 * Reads a license from a HASP key. IsSolfwareDogInsert logs in to feature 20 and stores the
 * session in hasp. Get then uses that session to read and decrypt the key's 1024-byte read-write
 * file and hands the result to HaspInfo for parsing. GetTimeOut instead queries the key's XML info
 * and turns the license terms into an end time. The shared status field holds the result of the
 * latest key call, so Get needs an earlier successful login.
 */
using Aladdin.HASP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WupiConmuniation;

namespace TMOS_BLL.Model.AuthorityTmos
{
    /// <summary>
    /// 从加密狗文件系统读取授权，必须使用专门工具写入狗
    /// </summary>
    public class GetAuthorityFromHasp : IGetAuthority
    {
        HaspFeature feature = HaspFeature.FromFeature(20);
        Hasp hasp;
        HaspStatus status;
        List<string> computerCodes=new List<string>() {
                "cd38bc6b7caa75794752ee94bc37d8c7" };

        public string BoxList { get; private set; }

        public bool Get(out Authority authority)
        {
            authority = null;
            var fileEms = hasp.GetFile(HaspFileId.ReadWrite);
            // The read size is fixed at 1024 bytes, and the whole buffer, including any unused
            // tail, goes on to decryption and parsing.
            int userDataFileSize = 1024;
            var totolBuffer = new byte[userDataFileSize];
            status = fileEms.Read(totolBuffer, 0, totolBuffer.Length);
            
            // An all-zero buffer counts as an unwritten key and gets trial rights; since this
            // check runs before the status check, a read that fails and leaves the buffer zeroed
            // gets the same result.
            bool isAllZero = totolBuffer.All(b => b == 0);
            if (isAllZero)
            {
                authority = new Authority().SetVersionAuthority(WupiConmuniation.Version.TrialVersion);//未加密程序，设置为试用版
                return true;
            }

            if (status != HaspStatus.StatusOk)  return false;
            
            // Decryption works in place, so the same buffer holds the plain text afterwards.
            status = hasp.Decrypt(totolBuffer);
            if (status != HaspStatus.StatusOk) return false;
            
            var haspInfo = new HaspInfo();
            if (haspInfo.ReadAuthority(out authority,totolBuffer))
            {
                return true;
            }
            else
            {
                this.LastError = QuariLor.FormatHelper.GetWord("ReadAuthorityUserDataFail") + ": haspInfo.LastException";
                return false;
            }
        }
        public DateTime GetTimeOut()
        {
            string scope = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspscope/>";
            string format = @"<?xml version=""1.0"" encoding=""UTF-8"" ?><haspformat root=""hasp_info"">    <feature>        <attribute name=""id"" />        <element name=""license"" />        <hasp>          <attribute name=""id"" />          <attribute name=""type"" />        </hasp>    </feature></haspformat>";
            string xml = string.Empty;
            // The query needs no login and returns each feature's id and license element, as the
            // format string asks.
            status = Hasp.GetInfo(scope, format, VendorCode.Code, ref xml);
            if (status == HaspStatus.StatusOk)
            {
                //解析XML
                XDocument doc = XDocument.Parse(xml);
                // Feature ids come back as text, so the match is against "20", the same feature
                // used for login.
                XElement userElement = doc.Descendants("feature").FirstOrDefault(f => (string)f.Attribute("id") == "20");
                if (userElement != null)
                {
                    string licenseType = userElement.Descendants("license_type").FirstOrDefault()?.Value;
                    string timestampString;
                    switch (licenseType)
                    {
                        case "expiration":
                            timestampString = userElement.Descendants("exp_date").FirstOrDefault()?.Value;
                            // exp_date is Unix seconds, and a missing element makes long.Parse
                            // throw.
                            long timestamp = long.Parse(timestampString);
                            return LongToDateTime(timestamp);
                        case "trial":
                            timestampString = userElement.Descendants("time_start").FirstOrDefault()?.Value;
                            string timeRemainingString = userElement.Descendants("total_time").FirstOrDefault()?.Value;
                            // For a trial that has not started, the current time replaces the
                            // start, giving the full length from now; start 1000 plus total_time
                            // 86400 gives 87400 seconds.
                            if ("uninitialized".Equals(timestampString))
                            {
                                timestampString = (GetCurrentTimestamp()).ToString();
                            }
                            return LongToDateTime(long.Parse(timestampString)+ long.Parse(timeRemainingString));
                        case "perpetual":
                            return DateTime.MaxValue;
                        default:
                            break;
                    }
                }
            }
            // A failed query, a missing feature or an unknown license type all end here.
            return DateTime.Now;
        }
        public bool IsSolfwareDogInsert()
        {
            // Each call replaces the session that Get reads through.
            hasp = new Hasp(feature);
            status = hasp.Login(VendorCode.Code);
            if (status != HaspStatus.StatusOk)  return false;
            
            return true;
        }
        // 将 Unix 时间戳转换为 DateTime
        private DateTime LongToDateTime(long unixTimeStampSeconds)
        {
            // The value uses a fixed UTC+8 offset, not the machine's zone, with Kind Unspecified;
            // 0 gives 08:00 on the epoch day.
            DateTime dateTime = DateTimeOffset.FromUnixTimeSeconds(unixTimeStampSeconds).ToOffset(TimeSpan.FromHours(8)).DateTime;
            return dateTime;
        }
        // 获取当前 Unix 时间戳
        private long GetCurrentTimestamp()
        {
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(DateTime.UtcNow - unixStart).TotalSeconds;
        }

        public string LastError { get; set; }
    }
}

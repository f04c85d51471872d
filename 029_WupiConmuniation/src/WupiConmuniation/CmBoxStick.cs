/*
 * Reads license data and the expiry time for one firm and product code pair from the CodeMeter
 * containers held in the base class's currentBoxInfo. Product carries the two codes, and
 * GetHCMSysEntry uses them to open an entry handle on one box; every public method here that opens
 * a handle releases it with CmRelease. IsDogInsert is the only method here that calls BeforeStart,
 * and it stores BeforeStart's text in the static BoxList. ReadAuthority joins the entry's user,
 * protected and extended protected data and parses it as UTF-8 JSON into T. GetTimeOut computes an
 * expiry from the entry's usage period.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using CmDemo;
using CodeMeter;
using System.Linq;

namespace WupiConmuniation
{
    /// <summary>
    /// 产品信息
    /// </summary>
    public class Product
    {
        /// <summary>
        /// 厂商代码
        /// </summary>
        public uint FirmCode { get; set; }
        /// <summary>
        /// 软件狗版本代码
        /// </summary>
        public uint ProductCode { get; set; }
    }

    /// <summary>
    /// 客户端授权信息读取
    /// </summary>
    public class CmByDemoCode : CmDemoCode
    {
        /// <summary>
        /// Error code for which an empty EntryData result counts as an entry that has no data
        /// rather than as a failure; ReadAuthority checks for it.
        /// </summary>
        private const int NoSuchEntryDataError = 209;

        /// <summary>
        /// Firm and product codes set once by the constructor; GetHCMSysEntry puts them into every
        /// access request, and the error logs print them.
        /// </summary>
        private Product Product;

        /// <summary>
        /// 最后一次调用异常信息
        /// </summary>
        public string LastException { get; set; } = "";
        /// <summary>
        /// 客户端授权信息读取
        /// </summary>
        /// <param name="product"></param>
        public CmByDemoCode(Product product) : base(null, false)
        {
            this.Product = product;
        }

        /// <summary>
        /// 读取授权信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Authority"></param>
        /// <returns></returns>
        public bool ReadAuthority<T>(out T Authority) where T : new()
        {
            // Without box information there is nothing to scan, so the result is a fresh T and
            // false.
            if (currentBoxInfo == null)
            {
                Authority = new T();
                return false;
            }
            // One 256-byte buffer and one length per data kind; the counts, not the buffer sizes,
            // decide how many bytes reach allData, so unused tail bytes are never copied.
            byte[] udData = new byte[256];
            int udCount = 0;
            byte[] pdData = new byte[256];
            int pdCount = 0;
            byte[] epdData = new byte[256];
            int epdCount = 0;
            // Every box in currentBoxInfo is scanned. When several boxes or entries carry the same
            // data kind, the one read last overwrites that buffer and count, so only it is used.
            for (int i = 0; i < currentBoxInfo.Length; i++)
            {
                if (ListFirmItem(Product.FirmCode, i))
                {
                    // A box where access fails is skipped; there is no handle to release on that
                    // path.
                    if (GetHCMSysEntry(out HCMSysEntry hcmse, i) == false) continue;
                    CodeMeter.CmEntryData[] eddf1 = (CodeMeter.CmEntryData[])cm.CmGetInfo(hcmse, CodeMeter.CmGetInfoOption.EntryData);
                    // An empty array with the NoSuchEntryDataError code means the entry has no
                    // data, and the loop below then runs zero times. Any other empty result is
                    // logged, the handle is released and the box is skipped.
                    if (eddf1.Length == 0 && (int)cm.CmGetLastErrorCode() != NoSuchEntryDataError)
                    {
                        log.error("CmGetInfo failed on ({1}:{2}): {0}", cm.CmGetLastErrorText(), this.Product.FirmCode, this.Product.ProductCode);
                        cm.CmRelease(hcmse);
                        continue;
                    }
                    for (int x = 0; x < eddf1.Length; x++)
                    {
                        // Masking Ctrl with AllContentOptions keeps only the content-type bits, so
                        // the switch can match them; entries of any other type are ignored.
                        switch (CodeMeter.CmConvert.ToGlobalEntryOption(eddf1[x].Ctrl & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.AllContentOptions)))
                        {
                            case CodeMeter.GlobalEntryOption.UserData:
                                log.detailed("    UserData (length: {0}, Dependency: 0x{1:X2}): {2}", eddf1[x].DataLen, eddf1[x].Dependency, CmDemoCode.ToHexString(eddf1[x].Data, eddf1[x].DataLen));
                                Array.Copy(eddf1[x].Data, 0, udData, 0, (int)eddf1[x].DataLen);
                                udCount = (int)eddf1[x].DataLen;
                                break;
                            case CodeMeter.GlobalEntryOption.ProtectedData:
                                log.detailed("    ProtectedData (length: {0}, Dependency: 0x{1:X2}): {2}", eddf1[x].DataLen, eddf1[x].Dependency, CmDemoCode.ToHexString(eddf1[x].Data, eddf1[x].DataLen));
                                Array.Copy(eddf1[x].Data, 0, pdData, 0, (int)eddf1[x].DataLen);
                                pdCount = (int)eddf1[x].DataLen;
                                break;
                            case CodeMeter.GlobalEntryOption.ExtendedProtectedData:
                                log.detailed("    ProtectedData (length: {0}, Dependency: 0x{1:X2}): {2}", eddf1[x].DataLen, eddf1[x].Dependency, CmDemoCode.ToHexString(eddf1[x].Data, eddf1[x].DataLen));
                                Array.Copy(eddf1[x].Data, 0, epdData, 0, (int)eddf1[x].DataLen);
                                epdCount = (int)eddf1[x].DataLen;
                                break;
                        }
                    }
                    cm.CmRelease(hcmse);
                }
            }
            // The segments are joined in the order user, protected, extended protected, the same
            // order in which WupiCmd.SetUserDataCmdString splits JSON across /pud, /ppd and /ped;
            // e.g. 256 + 44 bytes give a 300-byte array.
            byte[] allData = new byte[udCount + pdCount + epdCount];
            Array.Copy(udData, 0, allData, 0, udCount);
            Array.Copy(pdData, 0, allData, udCount, pdCount);
            Array.Copy(epdData, 0, allData, udCount + pdCount, epdCount);
            JavaScriptSerializer js = new JavaScriptSerializer();   //实例化一个能够序列化数据的类  
            string jsonStr = System.Text.Encoding.UTF8.GetString(allData);
            bool suss;
            try
            {
                // A successful first parse is returned at once. On failure, LastException gets the
                // exception text plus the raw JSON, and a repair attempt follows.
                Authority = js.Deserialize<T>(jsonStr);
                suss = true;
                return suss;
            }
            catch (Exception error)
            {
                LastException = error.Message + "   " + jsonStr;
                Authority = new T();
            }
            //尝试加载数据
            int placeholderCount = jsonStr.Count(j => j == '{');
            int placeholderCount2 = jsonStr.Count(j => j == '}');
            if (placeholderCount <= placeholderCount2)
            {
                int placeholderIndex = 0;
                int count = 0;
                foreach (var item in jsonStr)
                {
                    if (item == '}') placeholderIndex++;
                    // The check runs before count++, so count ends as the index of the matching
                    // brace, hence count + 1 in Substring. With no '{' at all the walk stops at
                    // once with count 0. An empty string makes Substring throw, which the catch
                    // turns into false.
                    if (placeholderIndex == placeholderCount) break;
                    count++;
                }
                try
                {
                    jsonStr = jsonStr.Substring(0, count + 1);
                    Authority = js.Deserialize<T>(jsonStr);
                    suss = true;
                }
                catch (Exception)
                {
                    Authority = new T();
                    suss = false;
                }
            }
            else
            {
                // More opening than closing braces cannot be repaired by cutting the text, so
                // Authority stays the fresh T set in the catch.
                suss = false;
            }
            return suss;
        }

        /// <summary>
        /// 码表
        /// </summary>
        private static string boxList;

        /// <summary>
        /// 码表
        /// </summary>
        public static string BoxList
        {
            // Static, so it is shared by all instances: it holds what BeforeStart returned to the
            // most recent IsDogInsert call on any instance, and it is null before the first call.
            get { return boxList; }
        }
        /// <summary>
        /// Returns true as soon as one box grants access to this product. Returns false if
        /// BeforeStart fails or no box grants access. The handle is released on both branches
        /// before returning or moving on.
        /// </summary>
        public bool IsDogInsert()
        {
            if (BeforeStart(out boxList))
            {
                for (int i = 0; i < currentBoxInfo.Length; i++)
                {
                    HCMSysEntry hcmse;
                    if (GetHCMSysEntry(out hcmse, i))
                    {
                        cm.CmRelease(hcmse);
                        return true;
                    }
                    else
                    {
                        cm.CmRelease(hcmse);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取授权到期时间
        /// </summary>
        public DateTime GetTimeOut()
        {
            // DateTime.Now is both the fallback result and the base when no start time is set. It
            // is returned unchanged when there is no box info, no usable box, or the
            // activation-period flag is clear.
            DateTime start = DateTime.Now;
            if (currentBoxInfo == null) return start;
            for (int i = 0; i < currentBoxInfo.Length; i++)
            {
                HCMSysEntry hcmse;
                if (GetHCMSysEntry(out hcmse, i) == false)
                    continue;
                CodeMeter.CmBoxEntry2 cmsec2 = (CmBoxEntry2)cm.CmGetInfo(hcmse, CodeMeter.CmGetInfoOption.EntryInfo2);
                if (cmsec2 == null)
                {
                    log.error("CmGetInfo failed on (" + this.Product.FirmCode + ":" + this.Product.ProductCode + "): " + cm.CmGetLastErrorText() + ".");
                    cm.CmRelease(hcmse);
                    continue;
                }
                // Only the first box that yields entry info is used, because the loop breaks after
                // it whether or not this flag is set.
                if ((cmsec2.SetPios & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption2.ActPeriodActStartTime)) == CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption2.ActPeriodActStartTime))
                {
                    string UsagePeriodStartTimeStringVar;
                    // A zero SecondsSince01_01_2000 marks the period as not started, and the
                    // expiry is then counted from now.
                    if (cmsec2.UsagePeriodStartTime.SecondsSince01_01_2000 != 0)
                        UsagePeriodStartTimeStringVar = String.Format("StartTime = {0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00} (UTC)",
                            cmsec2.UsagePeriodStartTime.Year, cmsec2.UsagePeriodStartTime.Month, cmsec2.UsagePeriodStartTime.Day,
                            cmsec2.UsagePeriodStartTime.Hours, cmsec2.UsagePeriodStartTime.Minutes, cmsec2.UsagePeriodStartTime.Seconds);
                    else
                        UsagePeriodStartTimeStringVar = "inactive";
                    // UsagePeriodLifeTime is in seconds; 86400 seconds log as 1 day, and integer
                    // division drops partial days.
                    log.detailed("    Usage Period (Dependency: 0x{1:X2}): Interval = {0} days ({2} seconds); {3}", cmsec2.UsagePeriodLifeTime / 86400, cmsec2.DependencyUP, cmsec2.UsagePeriodLifeTime, UsagePeriodStartTimeStringVar);
                    if (UsagePeriodStartTimeStringVar != "inactive")
                    {
                        // The start is built from the entry's date and time fields, which the log
                        // above labels as UTC.
                        start = new DateTime(cmsec2.UsagePeriodStartTime.Year, cmsec2.UsagePeriodStartTime.Month, cmsec2.UsagePeriodStartTime.Day
                            , cmsec2.UsagePeriodStartTime.Hours, cmsec2.UsagePeriodStartTime.Minutes, cmsec2.UsagePeriodStartTime.Seconds);
                    }
                    if (start < DateTime.MaxValue)
                    {
                        try
                        {
                            // Expiry = start + lifetime seconds; a sum past the DateTime range
                            // throws and is clamped to DateTime.MaxValue.
                            start = start.AddSeconds(cmsec2.UsagePeriodLifeTime);
                        }
                        catch
                        {
                            start = DateTime.MaxValue;
                        }
                    }
                }
                cm.CmRelease(hcmse);
                break;
            }
            return start;
        }

        /// <summary>
        /// Opens the first entry matching this product's firm and product codes on the box at
        /// boxIndex, chosen by its mask and serial number, and requests runtime version 4.40.0. On
        /// success the caller owns the handle and must pass it to CmRelease. On failure the error
        /// is logged, hcmse is null and the result is false.
        /// </summary>
        private bool GetHCMSysEntry(out HCMSysEntry hcmse, int boxIndex)
        {
            log.message("** Starting List Product Item **");
            CodeMeter.CmAccess2 cmxs = new CodeMeter.CmAccess2();
            cmxs.Ctrl = CmAccess.Option.AccessWibuBox | CmAccess.Option.AccessShared;
            cmxs.FirmCode = this.Product.FirmCode;
            cmxs.ProductCode = this.Product.ProductCode;
            cmxs.BoxMask = currentBoxInfo[boxIndex].BoxMask;
            cmxs.SerialNumber = currentBoxInfo[boxIndex].SerialNumber;
            cmxs.UsedRuntimeVersion = (uint)CodeMeter.Api.CmSetVersion(4, 40, 0);
            hcmse = cm.CmAccess2(CodeMeter.CmAccessOption.First, cmxs);
            if (hcmse == null)
            {
                log.error("CmAccess2(" + this.Product.FirmCode + ":" + this.Product.ProductCode + "): " + cm.CmGetLastErrorText() + ".");
                return false;
            }
            return true;
        }
    }

}

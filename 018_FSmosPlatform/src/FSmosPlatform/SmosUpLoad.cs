/*
 * Uploads survey cycle results to a remote monitoring platform as a platform plugin. SendResultD
 * splits UserData into a platform ID and a module ID, gets a token from GetTocken, then posts the
 * same cycles twice through UpdateData: first the per-cycle deltas as statisticsType "5", then the
 * accumulated deltas as "0". GetTocken signs the password by hashing it with SHA1, then MD5, then
 * HMAC-SHA256 keyed by that digest over a UTC tick stamp. Every step returns a CommonExecuteResult
 * and the chain stops at the first failure, carrying that step's exception upward. The two static
 * URLs and the shared serializer are class-wide state used by every instance.
 */
using FHttpUpLoad;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FSmosPlatform
{
    public class SmosUpLoad : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// Display name of the platform, copied into PlatformName by the constructor.
        /// </summary>
        public const string PlatFormName = "示例水闸安全运行综合监测分析管理系统";

        /// <summary>
        /// Sets which inputs the host settings form asks for, plus the defaults for those inputs.
        /// </summary>
        public SmosUpLoad()
        {
            this.PlatformName = PlatFormName;
            this.IsNeedUrl = true;
            this.IsNeedInputHost = false;
            this.IsNeedUserData = false;
            this.IsNeedUserNameAndPsw = true;
            this.IsEnableSelectFormat = false;

            // These later assignments win, so IsNeedUrl ends false and IsNeedUserData ends true,
            // which matches the Introduce text asking for the two IDs.
            this.IsNeedUrl = false;
            this.IsNeedUserData = true;
            this.Introduce = "用户数据必填：[平台ID],[模块ID]，例如：<PLATFORM_ID>,30  注意：中间用英文逗号";
            this.Url = "";
            this.UserName = "demo_user";
            this.PassWord = "<PASSWORD>";

        }

        /// <summary>
        /// A single serializer instance shared by the token request and the upload requests.
        /// </summary>
        private static readonly JavaScriptSerializer JavaScriptSerializer = new JavaScriptSerializer();
        /// <summary>
        /// Nothing is sent for this kind of data; it simply reports success.
        /// </summary>
        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            return Task.FromResult(new CommonExecuteResult<string>()
            {
                IsSuccess = true
            });
        }

        // Platform addresses; settings so they can point elsewhere (tests: this machine).
        public static string tockenUrl = @"http://203.0.113.10:10000/api/v2/manage/user/auth";
        /// <summary>
        /// Receives the form posts made by UpdateData; being public and static, one assignment
        /// changes it for every instance.
        /// </summary>
        public static string upLoadUrl = @"http://203.0.113.10:10000/api/v2/data/module/insert";
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // Empty entries are dropped, so "12,,30" still gives ["12","30"]. Entries past the
            // second are ignored, and "12" alone gives length 1 and fails the check below.
            var ids = this.UserData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length < 2)
            {
                return new CommonExecuteResult<string>() { InnerException = new Exception("必须填写正确的【平台ID】、【模块ID】") };
            }
            // A fresh token is requested on every send; none is cached between calls.
            var tockenRes = await GetTocken(this.UserName, this.PassWord);
            if (!tockenRes.IsSuccess)
            {
                return new CommonExecuteResult<string>() { InnerException = tockenRes.InnerException };
            }

            // First post carries the per-cycle displacement (This_dN/dE/dZ) tagged statisticsType
            // "5". If it fails, the accumulated post below is never attempted.
            var res = await UpdateData(ids[0], ids[1], tockenRes.Content, DataCollection.Cycs.Select(t => new UpLoadData()
            {
                deviceName = t.POINT_NAME,
                dx = t.This_dN,
                dy = t.This_dE,
                dh = t.This_dZ,
                distance = t.dAvgSD,
                hAngle = t.dAvgHar,
                vAngle = t.dAvgVar,
                x = t.N,
                y = t.E,
                h = t.Z,
                statisticsType = "5",
                time = t.Time.ToString("yyyy-MM-dd HH:mm:ss"),
            }));
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<string>() { InnerException = res.InnerException };
            }

            // Second post reuses the token and IDs but carries the accumulated displacement
            // (Ac_dN/dE/dZ) tagged "0". Success is reported only when both posts are accepted.
            res = await UpdateData(ids[0], ids[1], tockenRes.Content, DataCollection.Cycs.Select(t => new UpLoadData()
            {
                deviceName = t.POINT_NAME,
                dx = t.Ac_dN,
                dy = t.Ac_dE,
                dh = t.Ac_dZ,
                distance = t.dAvgSD,
                hAngle = t.dAvgHar,
                vAngle = t.dAvgVar,
                x = t.N,
                y = t.E,
                h = t.Z,
                statisticsType = "0",
                time = t.Time.ToString("yyyy-MM-dd HH:mm:ss"),
            }));
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<string>() { InnerException = res.InnerException };
            }

            return new CommonExecuteResult<string>() { IsSuccess = true };


        }
        /// <summary>
        /// Logs in and returns the token in Content. It fails with the transport error, with a
        /// parse error that quotes the raw reply, or with the server's info text.
        /// </summary>
        private static async Task<CommonExecuteResult<string>> GetTocken(string userName, string passWord)
        {
            var res = new CommonExecuteResult<string>();
            // Converting to UTC keeps the stamp the same whatever time zone the machine uses.
            var t = DateTime.Now;
            t = t.ToUniversalTime();
            // Ticks are 100-nanosecond units counted from year 1, so the stamp is a plain decimal
            // integer about 18 digits long.
            var dsStr = t.Ticks.ToString();
            // The same tick string is both the HMAC message here and the time query value, so the
            // server can repeat the signature with the stamp it receives.
            var psw = GetPassWord(passWord, dsStr);

            // All credentials travel in the query string, and the form body is empty.
            var toUrl = $"{tockenUrl}?account={userName}&password={psw}&time={dsStr}";
            var tockenDataRes = await HttpsUpLoad.HttpPost2(toUrl, new KeyValuePair<string, string>[] { });
            if (!tockenDataRes.IsSuccess)
            {
                res.InnerException = tockenDataRes.InnerException;
                return res;
            }
            LoginMessage loginMessage;
            try
            {
                loginMessage = (LoginMessage)JavaScriptSerializer.Deserialize(tockenDataRes.Content, typeof(LoginMessage));
            }
            catch (Exception ex)
            {
                res.InnerException = new Exception($"反序列化失败，服务器返回：{tockenDataRes.Content}", ex);
                return res;
            }

            // Status "0" marks success; any other value turns info into the error message.
            if (loginMessage.status != "0")
            {
                res.InnerException = new Exception(loginMessage.info);
                return res;
            }
            res.Content = loginMessage.data.token;
            res.IsSuccess = true;
            return res;
        }
        /// <summary>
        /// Shape of the login reply, matched to JSON keys by property name.
        /// </summary>
        public class LoginMessage  //登录获取token
        {
            public LoginData data { get; set; }
            public string error { get; set; }
            public string status { get; set; }
            public string info { get; set; }
            public class LoginData
            {
                public string token { get; set; }
            }
        }

        /// <summary>
        /// Posts one batch as form fields, with the JSON array in "data" and the token sent as a
        /// header, then checks the status in the reply.
        /// </summary>
        private static async Task<CommonExecuteResult> UpdateData(string platformId, string moduleId, string token, IEnumerable<UpLoadData> data)
        {
            var res = new CommonExecuteResult();

            // ToList runs the Select projection once, so the JSON is a single array with one
            // object per cycle.
            var json = JavaScriptSerializer.Serialize(data.ToList());
            var url = upLoadUrl;

            // A null platformId is sent as an empty string; moduleId is passed as given.
            var postRes = await HttpPost2(url, new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("platformId", platformId ?? string.Empty), new KeyValuePair<string, string>("moduleId", moduleId), new KeyValuePair<string, string>("data", json) }, new KeyValuePair<string, string>("token", token));
            if (!postRes.IsSuccess)
            {
                res.InnerException = postRes.InnerException;
                return res;
            }
            UpLoadReturn uploadReply;
            try
            {
                uploadReply = (UpLoadReturn)JavaScriptSerializer.Deserialize(postRes.Content, typeof(UpLoadReturn));
            }
            catch (Exception ex)
            {
                res.InnerException = ex;
                return res;
            }

            // Same rule as login: only status "0" counts as accepted.
            if (uploadReply.status != "0")
            {
                res.InnerException = new Exception(uploadReply.info);
                return res;
            }

            res.IsSuccess = true;
            return res;

        }
        /// <summary>
        /// One record of the upload payload. The serializer writes property names as they stand, so
        /// renaming a property changes the JSON key the server receives.
        /// </summary>
        public class UpLoadData
        {
            public string deviceName { get; set; }
            public string time { get; set; }
            public string statisticsType { get; set; }
            public double x { get; set; }
            public double y { get; set; }
            public double h { get; set; }
            public double dx { get; set; }
            public double dy { get; set; }
            public double dh { get; set; }
            public double hAngle { get; set; }
            public double vAngle { get; set; }
            public double distance { get; set; }
        }


        /// <summary>
        /// Reply to an upload, read only for status and info.
        /// </summary>
        public class UpLoadReturn  // 线上返回格式
        {
            public string error { get; set; }
            public string status { get; set; }
            public string info { get; set; }


        }

        /// <summary>
        /// Worked chain: SHA1 gives 40 lowercase hex characters, MD5 of that text gives 32, and the
        /// UTF-8 bytes of those 32 characters become the HMAC key over the tick string. The result
        /// is 64 lowercase hex characters.
        /// </summary>
        private static string GetPassWord(string passWord, string dtStr)
        {
            var sha1Hex = SHA1(passWord);
            var md5Hex = MD5(sha1Hex);

            return HmacSHA256(dtStr, md5Hex);
        }


        /// <summary>
        /// Runs the blocking post on a thread-pool thread so async callers can await it.
        /// </summary>
        public static async Task<CommonExecuteResult<string>> HttpPost2(string url, IEnumerable<KeyValuePair<string, string>> formValues, params KeyValuePair<string, string>[] headers)
        {
            return await Task.Run(() => httpPost2(url, formValues, headers));
        }

        /// <summary>
        /// Post 表单数据
        /// </summary>
        private static CommonExecuteResult<string> httpPost2(string url, IEnumerable<KeyValuePair<string, string>> formValues, params KeyValuePair<string, string>[] headers)
        {
            // Any HTTP response, error status codes included, is returned as success with its
            // body. Only exceptions such as a timeout or a connection failure set InnerException.
            var returnValue = new CommonExecuteResult<string>();
            try
            {
                using (HttpClientHandler httpClientHandler = new HttpClientHandler())
                {
                    // Automatic certificate selection lets the handler offer a client certificate
                    // if the server asks for one.
                    httpClientHandler.AllowAutoRedirect = true;

                    httpClientHandler.ClientCertificateOptions = ClientCertificateOption.Automatic;

                    using (HttpClient http = new HttpClient(httpClientHandler))
                    {
                        // A 30-second limit; when it runs out, .Result throws and the catch below
                        // records the exception.
                        http.Timeout = new TimeSpan(0, 0, 30);
                        using (var formContext = new FormUrlEncodedContent(formValues))
                        {

                            // Extra headers such as the token are added to the content headers, so
                            // they go out with the body.
                            foreach (var kv in headers)
                            {
                                formContext.Headers.Add(kv.Key, kv.Value);
                            }
                            // Content-Type holds only one value, so it is removed before Add to
                            // avoid an exception when it is already set.
                            formContext.Headers.Remove("Content-Type");
                            formContext.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                            string formText = formContext.ReadAsStringAsync().Result;

                            // .Result blocks the calling thread until the response arrives.
                            var res = http.PostAsync(url, formContext).Result;
                            var requestText = res.RequestMessage.ToString();

                            returnValue.Content = res.Content.ReadAsStringAsync().Result;
                            returnValue.IsSuccess = true;

                            return returnValue;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from blocking .Result calls usually arrive wrapped in an
                // AggregateException.
                returnValue.InnerException = ex;
                return returnValue;
            }
        }

        /// <summary>
        /// Runs one upload end to end: it loads cycle 235 of task 6 and sends only the first match
        /// through SendResultD.
        /// </summary>
        public static async Task Test()
        {
            // The two string arguments are passed to CycBLL as they stand.
            var adjBll = new CycBLL("AutoSplitStAdjustor", "f20211214162619f");
            List<Cyc> cycs = null;
            adjBll.List(t => t.TaskId == 6 && t.CYC == 235, out cycs);
            var dataCollection = new DataCollection();
            // First throws when no cycle matches the filter.
            dataCollection.Cycs.Add(cycs.First());

            var smos = new SmosUpLoad();
            smos.UserData = "<PLATFORM_ID>,30";
            // The returned result is not inspected, so a failure passes silently.
            await smos.SendResultD(dataCollection);
        }

        #region crypt
        /// <summary>
        /// The first argument is the HMAC message and the second is the key. The result is 64
        /// lowercase hex characters.
        /// </summary>
        private static string HmacSHA256(string message, string key)
        {

            string signRet = string.Empty;
            // The key bytes come from the UTF-8 text of the key string, not from a decoded hex
            // value.
            using (HMACSHA256 mac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                byte[] hash = mac.ComputeHash(Encoding.UTF8.GetBytes(message));
                // BitConverter gives "AB-CD-..."; removing the dashes and lowercasing yields plain
                // hex.
                signRet = BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
            return signRet;
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static string MD5(string content)
        {
            // UTF-8 overload; the hash is taken over the string's UTF-8 bytes.
            return MD5(content, Encoding.UTF8);
        }
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="content"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static string MD5(string content, Encoding encode)
        {
            try
            {
                // The provider is disposed by hand just below, so an exception from ComputeHash
                // skips that Dispose call.
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] bytes = encode.GetBytes(content);
                byte[] hash = md5.ComputeHash(bytes);
                md5.Dispose();
                string result = BitConverter.ToString(hash);
                // 16 bytes become 32 lowercase hex characters.
                result = result.Replace("-", "").ToLower();
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("SHA1加密出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 待加密字符串
        /// </summary>
        /// <param name="content">待加密字符串</param>
        /// <returns>SHA1加密后的</returns>
        public static string SHA1(string content)
        {
            // UTF-8 overload, used by GetPassWord on the raw password.
            return SHA1(content, Encoding.UTF8);
        }
        /// <summary>
        /// SHA1加密
        /// </summary>
        /// <param name="content">待加密字</param>
        /// <param name="encode">待加密字符串的编码格式</param>
        /// <returns></returns>
        public static string SHA1(string content, Encoding encode)
        {
            try
            {
                // Same pattern as MD5 above; the digest is 20 bytes.
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                byte[] bytes = encode.GetBytes(content);
                byte[] result = sha1.ComputeHash(bytes);
                sha1.Dispose();
                string HashResult = BitConverter.ToString(result);
                // 20 bytes become 40 lowercase hex characters.
                HashResult = HashResult.Replace("-", "").ToLower();
                return HashResult;
            }
            catch (Exception ex)
            {
                throw new Exception("SHA1加密出错：" + ex.Message);
            }
        }

        //256加密
        public static string SHA256Encrypt(string strIN)
        {
            // Hex-encodes a SHA-256 digest of the UTF-8 input.
            byte[] result;
            var sha256 = new SHA256Managed();
            result = sha256.ComputeHash(Encoding.UTF8.GetBytes(strIN));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, giving 64 characters in all.
                sb.Append(result[i].ToString("x2"));
            }
            sha256.Clear();
            return sb.ToString();
        }

        #endregion
    }
}

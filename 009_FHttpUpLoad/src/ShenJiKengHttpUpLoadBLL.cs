/*
 * Uploads point coordinates to a platform over HTTP in two signed steps. It first gets a token
 * from /Token/GetToken, then posts the coordinates to /RxdDeepExcavation/ReceiveTilt with that
 * token in the Authorization header. Settings live in UpLoadArgs; GetSetArgsView and SendResultD
 * reload them from user data, and GetBase64UserData encodes them back. Each request carries a sign
 * field: the SHA-256 hex digest of the key-sorted key=value pairs joined with "&". Every reply
 * goes through GetHttpRes, where ErrCode "0" means success and ResData becomes the content, which
 * for the token call is the token itself.
 */
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad
{
    public class ShenJiKengHttpUpLoadBLL:BaseUpLoadPlatFormOperator,IUpLoadToPlatform
    {
        /*
         xValue string :X 值
        yValue string :Y 值
        zValue string :Z 值
        measurePointNum string :检测点编号
         
         */
        public UpLoadArgs UpLoadArgs { get; set; } = new UpLoadArgs();

        /// <summary>
        /// One upload record per Cyc. X comes from E and Y from N, each as text with four decimals;
        /// for example, E = 12.5 gives "12.5000".
        /// </summary>
        public class DataModel
        {
            public string MeasurePointNum { get; set; }
            public string XValue { get; set; }

            public string YValue { get; set; }

            public string ZValue { get; set; }

            public DataModel(Cyc cyc)
            {
                MeasurePointNum = cyc.POINT_NAME;
                XValue = cyc.E.ToString("F4");
                YValue = cyc.N.ToString("F4");
                ZValue = cyc.Z.ToString("F4");
            }
        }

        /// <summary>
        /// The platform's reply envelope. Fields default to empty strings, so a reply missing
        /// ErrCode still fails the "0" check in GetHttpRes.
        /// </summary>
        public class HttpRes
        {
            public string ErrCode { get; set; } = string.Empty;

            public string ErrMsg { get; set; } = string.Empty;

            public string ResData { get; set; } = string.Empty;
        }
        /// <summary>
        /// One serializer is shared by every method of this instance, for requests, replies and
        /// saved settings.
        /// </summary>
        JavaScriptSerializer js = new JavaScriptSerializer();
        /// <summary>
        /// The generic URL, host and user-name inputs and the original-data upload are switched
        /// off; this platform's settings come through UpLoadArgs instead.
        /// </summary>
        public ShenJiKengHttpUpLoadBLL()
        {
            PlatformName = "深基坑";
            IsNeedUrl = false;
            IsNeedInputHost = false;
            IsEnableUpLoadOrglD = false;
            IsNeedUserNameAndPsw = false;
        }

        /// <summary>
        /// Original data is not sent to this platform; the call reports success straight away.
        /// </summary>
        protected override Task<QuariLor.CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            return QuariLor.CommonExecuteResultEx.ToResult(QuariLor.CommonExecuteResult<string>.Success);
        }

        /// <summary>
        /// UpLoadArgs is loaded from the user data before the view is built, and the view receives
        /// this instance, so it works on these settings.
        /// </summary>
        public override ISetArgsView GetSetArgsView(string userData)
        {

            UpLoadArgs = PlatFormTool.GetUserArgs<UpLoadArgs>(userData);
            return new ShenJiKenArgsView(this);
        }

        /// <summary>
        /// Checks the current UpLoadArgs, not the string passed in. Url is checked first, then
        /// DeviceID, and the first missing one is returned as the failure.
        /// </summary>
        public override QuariLor.CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            if (string.IsNullOrEmpty(UpLoadArgs.Url))
            {
                return new QuariLor.CommonExecuteResult(new Exception("没有填写URL"));
            }
            if (string.IsNullOrEmpty(UpLoadArgs.DeviceID))
            {
                return new QuariLor.CommonExecuteResult(new Exception("必须填写设备ID"));
            }
            return QuariLor.CommonExecuteResult.Success;
        }
        /// <summary>
        /// Uses a fresh instance with default UpLoadArgs and calls sendResultD directly, which
        /// skips reloading settings from UserData.
        /// </summary>
        public static async void Test()
        {
            ShenJiKengHttpUpLoadBLL bll = new ShenJiKengHttpUpLoadBLL();
            DataCollection dataCollection = BasePlatFormOperator.GetTestDataCollection();
            await bll.sendResultD(dataCollection);
        }
        /// <summary>
        /// The settings become JSON, then UTF-8 bytes, then Base64 text.
        /// </summary>
        public override string GetBase64UserData()
        {
            string json = js.Serialize(UpLoadArgs);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }
        /// <summary>
        /// Settings are reloaded from the stored UserData on every send, so saved changes apply
        /// without rebuilding this object.
        /// </summary>
        protected override async Task<QuariLor.CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            UpLoadArgs = PlatFormTool.GetUserArgs<UpLoadArgs>(UserData);
            return await sendResultD(DataCollection);
        }
        /// <summary>
        /// The token must be obtained before the data request; if that fails, the token result is
        /// returned unchanged and nothing is posted.
        /// </summary>
        protected async Task<QuariLor.CommonExecuteResult<string>> sendResultD(DataCollection DataCollection)
        {

            var res = await GetTocken();
            if (!res.IsSuccess)
            {
                return res;
            }
            string tocken = res.Content;
            // Data is a JSON array of DataModel records carried as the text of a single form
            // field.
            string json = js.Serialize(DataCollection.Cycs.Select(t => new DataModel(t)).ToList());
            // Whole seconds since the Unix epoch in UTC; for example, two minutes after the epoch
            // gives 120. MeasureTime below uses local time instead.
            long ts = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            var kvs = new List<KeyValuePair<string, string>>
                { new KeyValuePair<string, string>("timeStamp", ts.ToString()),
                new KeyValuePair<string, string>("DeviceID", UpLoadArgs.DeviceID),
                new KeyValuePair<string, string>("ProjectName", UpLoadArgs.ProjectName),
                new KeyValuePair<string, string>("Type", "倾斜"),
                new KeyValuePair<string, string>("MeasureTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new KeyValuePair<string, string>("MeasureNetworkNum", UpLoadArgs.MeasureNetworkNum),
                new KeyValuePair<string, string>("Number", DataCollection.Cycs.Count.ToString()),
                new KeyValuePair<string, string>("Data", json) };
            // Url is used as stored, so a trailing slash in it yields a double slash before the
            // path.
            string url = UpLoadArgs.Url + "/RxdDeepExcavation/ReceiveTilt";
            // The default string comparer is culture-sensitive, so the keys sort as Data,
            // DeviceID, MeasureNetworkNum, MeasureTime, Number, ProjectName, timeStamp, Type. An
            // ordinal sort would put Type before timeStamp and change the signature.
            var order = kvs.OrderBy(t => t.Key).ToList();
            // The sign covers only the sorted pairs; sign itself is added afterwards as the last
            // pair, and the body is sent in this same order.
            string sign = GetSign(string.Join("&", order.Select(t => t.Key + "=" + t.Value)));
            order.Add(new KeyValuePair<string, string>("sign", sign));
            res = await SendRequest(url, order, tocken);
            if (!res.IsSuccess)
            {
                return res;
            }
            // A transport success can still be a platform failure, so the reply envelope is
            // checked before success is reported.
            res = GetHttpRes(res);
            if (!res.IsSuccess)
            {
                // The platform's error is kept, and an exception naming the called URL is attached
                // as the inner exception.
                res.InnerException = new Exception("调用" + url + "异常 " + res.ErrorMessage);
            }
            return res;
        }
        /// <summary>
        /// Posts form-encoded pairs with HttpClient, a 30-second timeout and a Basic Authorization
        /// header, and blocks the caller while it waits. Any HTTP status counts as success here;
        /// only a thrown exception ends in the catch, which stores it in InnerException.
        /// </summary>
        public QuariLor.CommonExecuteResult<string> HttpPost2(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection,
                     string token)
        {
            //post 服务器地址
            QuariLor.CommonExecuteResult<string> nRet = new QuariLor.CommonExecuteResult<string>();
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.Timeout = new TimeSpan(0, 0, 30);
                        using (FormUrlEncodedContent content = new System.Net.Http.FormUrlEncodedContent(nameValueCollection))
                        {
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", token);
                            System.Net.Http.HttpResponseMessage response = client.PostAsync(url, content).Result;
                            nRet.Content = response.Content.ReadAsStringAsync().Result;
                            nRet.IsSuccess = true;
                            return nRet;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nRet.InnerException = ex;
                return nRet;
            }
        }

        /// <summary>
        /// Builds the form body by hand. The i counter records whether a pair has already been
        /// written, so "&amp;" goes only between pairs; for example, [a=1, b=2] becomes
        /// "a=1&amp;b=2". Keys and values are written as given, with no escaping, so the body text
        /// is exactly the string that was signed. The token is sent as the bare Authorization
        /// header value.
        /// </summary>
        public async Task<QuariLor.CommonExecuteResult<string>> SendRequest(string url, List<KeyValuePair<string, string>> nameValueCollection
            , string token)
        {
            //post 服务器地址
            var buffer = new StringBuilder();
            for (int i = 0, j = 0; j < nameValueCollection.Count; j++)
            {
                var item = nameValueCollection[j];
                if (i > 0)
                {
                    buffer.Append("&" + item.Key + "=" + item.Value);
                }
                else
                {
                    buffer.Append(item.Key + "=" + item.Value);
                    i++;
                }
            }
            // The blocking HttpWebRequest calls run on a thread-pool thread, so awaiting this
            // method does not hold the caller's thread.
            return await Task.Run(() =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url ?? "");
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.UserAgent = null;
                    // HttpWebRequest.Timeout is in milliseconds, so this is 30 seconds.
                    request.Timeout = 30000;
                    request.Headers.Add("Authorization", token);
                    string str = buffer.ToString();
                    byte[] bytes = Encoding.UTF8.GetBytes(str);
                    using (System.IO.Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    // GetResponse throws a WebException for error status codes, so only successful
                    // responses are read here; anything thrown becomes a failure result in the
                    // catch.
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    using (System.IO.Stream responseStream = response.GetResponseStream())
                    {
                        System.IO.StreamReader reader = new System.IO.StreamReader(responseStream, Encoding.GetEncoding("utf-8"));
                        string retString = reader.ReadToEnd();
                        reader.Close();
                        responseStream.Close();
                        return new QuariLor.CommonExecuteResult<string>(retString);
                    }
                }
                catch (Exception ex)
                {
                    return new QuariLor.CommonExecuteResult<string>(ex);
                }
            });
        }

        /// <summary>
        /// Signs AppID, AppSecret and timeStamp, then posts them to the token endpoint. A
        /// successful result's Content is the ResData of the reply, which sendResultD uses as the
        /// token.
        /// </summary>
        public async Task<QuariLor.CommonExecuteResult<string>> GetTocken()
        {
            long ts = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            var kvs = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("AppID", UpLoadArgs.AppID), new KeyValuePair<string, string>("AppSecret", UpLoadArgs.AppSecret),
                new KeyValuePair<string, string>("timeStamp", ts.ToString()) };
            // Sorted, the keys come out as AppID, AppSecret, timeStamp, the same order as kvs, so
            // kvs with sign appended is sent in the signed order.
            var order = kvs.OrderBy(t => t.Key).ToArray();
            string sign = GetSign(string.Join("&", order.Select(t => t.Key + "=" + t.Value)));
            kvs.Add(new KeyValuePair<string, string>("sign", sign));
            string url = UpLoadArgs.Url + "/Token/GetToken";
            var res = await HttpsUpLoad.HttpPost2(url, kvs);
            if (!res.IsSuccess)
            {
                return res;
            }
            res = GetHttpRes(res);
            if (!res.IsSuccess)
            {
                res.InnerException = new Exception("调用" + url + "异常 " + res.ErrorMessage);
            }
            return res;
        }

        /// <summary>
        /// Turns a raw reply into a result. Text that does not parse, or parses to null, fails with
        /// the raw reply in the message. So does any ErrCode other than exactly "0". Otherwise
        /// ResData becomes the content; for example, {"ErrCode":"0","ResData":"abc"} yields "abc".
        /// </summary>
        QuariLor.CommonExecuteResult<string> GetHttpRes(QuariLor.CommonExecuteResult<string> res)
        {
            HttpRes httpRes = null;
            try
            {
                httpRes = js.Deserialize<HttpRes>(res.Content);
                if (httpRes == null)
                {
                    return new QuariLor.CommonExecuteResult<string>(new Exception("数据解析失败，服务器返回" + res.Content));
                }
            }
            catch
            {
                return new QuariLor.CommonExecuteResult<string>(new Exception("数据解析失败，服务器返回" + res.Content));
            }
            if (httpRes.ErrCode != "0")
            {
                return new QuariLor.CommonExecuteResult<string>(new Exception("服务器返回" + res.Content));
            }
            return new QuariLor.CommonExecuteResult<string>().SetContent(httpRes.ResData);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256. BitConverter gives text like "AB-01-…", so the
        /// dashes are removed and the result lowercased, giving 64 hex characters.
        /// </summary>
        public string GetSign(string signStr)
        {
            byte[] sha256 = Encoding.UTF8.GetBytes(signStr);
            using (SHA256 mySHA256 = new SHA256Managed())
            {
                sha256 = mySHA256.ComputeHash(sha256);
            }
            string shaEncrypted = BitConverter.ToString(sha256);
            shaEncrypted = shaEncrypted.Replace("-", "").ToLower();
            return shaEncrypted;
        }
    }
}

/*
 * Static helpers for one-off HTTP requests that return a CommonExecuteResult<string> instead of
 * throwing. The form-post, GET and multipart helpers each build their own handler and HttpClient
 * with redirects allowed, automatic client certificates and a 30-second timeout, and raise the
 * process-wide TLS setting for https addresses. They then block on the request and store the reply
 * body as Content with IsSuccess true, whatever the HTTP status. The async wrappers only move
 * these blocking calls onto a pool thread, while SendJsonRequest instead works on a caller-owned
 * HttpClient and fails on non-success status codes.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    public static class HttpsUpLoad
    { 
        /// <summary>
        /// Runs the blocking form-encoded POST on a pool thread so callers can await it.
        /// </summary>
        public static async Task<CommonExecuteResult<string>> HttpPost2(string url, IEnumerable<KeyValuePair<string,string>> nameValueCollection, params KeyValuePair<string, string>[] headers)
        {
            return await Task.Run(() =>
            {
                return httpPost2(url, nameValueCollection, headers);
            });
        }


        [Description("不适宜传数据太大的")]
        private static CommonExecuteResult<string> httpPost2(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection, params KeyValuePair<string, string>[] headers)
        {
            CommonExecuteResult<string> result = new CommonExecuteResult<string>();
            try
            {
                using (HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = true })
                {
                    // ServicePointManager.SecurityProtocol is process-wide, so this sets the TLS
                    // versions for every later connection in the process, not only this client.
                    if (url.StartsWith("https"))
                    {

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    }

                    handler.ClientCertificateOptions = ClientCertificateOption.Automatic;
                    using (HttpClient httpClient = new HttpClient(handler))
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, 30);
                        // Pairs are URL-encoded into an application/x-www-form-urlencoded body,
                        // e.g. (a, "x y") and (b, "1") give "a=x+y&b=1".
                        using (FormUrlEncodedContent content = new FormUrlEncodedContent(nameValueCollection))
                        {
                            // Headers are added to the content, so only content-level header names
                            // are accepted; Headers.Add throws for request-only names and the
                            // catch turns that into a failed result.
                            foreach (var item in headers)
                            {
                                content.Headers.Add(item.Key, item.Value);
                            }
                            var readcontent = content.ReadAsStringAsync().Result;
                            HttpResponseMessage response = httpClient.PostAsync(url, content).Result;
                            var requestPath = response.RequestMessage.ToString();
                            var re = response.Content.ReadAsStringAsync().Result;
                            result.Content = re;
                            // Any response, including 4xx or 5xx, counts as success here; callers
                            // must read Content to judge the outcome.
                            result.IsSuccess = true;
                            return result;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Network errors, timeouts and header errors land here; because of .Result they
                // usually arrive wrapped in an AggregateException.
                result.InnerException = ex;
                return result;
            }
        }

        [Description("不适宜传数据太大的")]
        public static CommonExecuteResult<string> HttpGet(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection)
        {
            CommonExecuteResult<string> result = new CommonExecuteResult<string>();
            try
            {
                using (HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = true })
                {
                    if (url.StartsWith("https"))
                    {

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 ;
                    }

                    handler.ClientCertificateOptions = ClientCertificateOption.Automatic;
                    using (HttpClient httpClient = new HttpClient(handler))
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, 30);

                        // Keys and values are joined without URL encoding, so they must already be
                        // query-safe; e.g. (a, "1") and (b, "x") give url + "?a=1&b=x", and an
                        // empty collection still appends a bare "?".
                        string getParaString = string.Join("&", nameValueCollection.Select(t => t.Key + "=" + t.Value));
                        HttpResponseMessage response = httpClient.GetAsync(url + "?" + getParaString).Result;
                        var requestPath = response.RequestMessage.ToString();
                        var re = response.Content.ReadAsStringAsync().Result;
                        result.Content = re;
                        result.IsSuccess = true;
                        return result;
                    }

                }
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }
        }

        /// <summary>
        /// Runs the blocking multipart POST on a pool thread so callers can await it.
        /// </summary>
        public static async Task<CommonExecuteResult<string>> HttpPostMultipartFormData(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection, params KeyValuePair<string, string>[] headers)
        {
            return await Task.Run(() =>
            {
                return httpPostMultipartFormData(url, nameValueCollection, headers);
            });
        }

        private static CommonExecuteResult<string> httpPostMultipartFormData(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection, params KeyValuePair<string, string>[] headers)
        {
            CommonExecuteResult<string> result = new CommonExecuteResult<string>();
            try
            {
                using (HttpClientHandler handler = new HttpClientHandler { AllowAutoRedirect = true })
                {
                    if (url.StartsWith("https"))
                    {

                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    }

                    handler.ClientCertificateOptions = ClientCertificateOption.Automatic;
                    using (HttpClient httpClient = new HttpClient(handler))
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, 30);
                        using (MultipartFormDataContent content = new MultipartFormDataContent())
                        {
                            // Each pair becomes a text part named by its key; no file parts are
                            // added.
                            foreach (var item in nameValueCollection)
                            {
                                content.Add(new StringContent(item.Value), item.Key);
                            }

                            foreach (var item in headers)
                            {
                                content.Headers.Add(item.Key, item.Value);
                            }
                            var readcontent = content.ReadAsStringAsync().Result;
                            HttpResponseMessage response = httpClient.PostAsync(url, content).Result;
                            var requestPath = response.RequestMessage.ToString();
                            var re = response.Content.ReadAsStringAsync().Result;
                            result.Content = re;
                            result.IsSuccess = true;
                            return result;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }
        }

        /// <summary>
        /// Returns the form-encoded body that HttpPost2 would send for the same pairs.
        /// </summary>
        public static string GetWebRequestString(string url, IEnumerable<KeyValuePair<string, string>> nameValueCollection)
        {
            using (var content = new FormUrlEncodedContent(nameValueCollection))
            {
                return content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Single serializer shared by every SendJsonRequest call.
        /// </summary>
        private static System.Web.Script.Serialization.JavaScriptSerializer JavaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

        /// <summary>
        /// Extension on a caller-supplied HttpClient, which the caller keeps owning. The object is
        /// serialized with JavaScriptSerializer and posted as UTF-8 application/json. A 2xx reply
        /// returns its body, any other status returns a failure whose exception message is the
        /// error body, and transport errors become failed results.
        /// </summary>
        public static async Task<QuariLor.CommonExecuteResult<string>> SendJsonRequest(this HttpClient httpClient, string url, object jsonData)
        {
            // 将数据序列化为 JSON 字符串
            var jsonString = JavaScriptSerializer.Serialize(jsonData);

            // 创建 StringContent 对象来包装 JSON 字符串
            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // 发送 POST 请求并获取响应
            try
            {
                var response = await httpClient.PostAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseBody = await response.Content.ReadAsStringAsync();
                    return new QuariLor.CommonExecuteResult<string>(responseBody);
                }
                else
                {
                    var errorBody = await response.Content.ReadAsStringAsync();
                    return new QuariLor.CommonExecuteResult<string>(new Exception(errorBody));
                }
            }
            catch (Exception ex)
            {
                return new QuariLor.CommonExecuteResult<string>(ex);
            }
        }
    }
}

/*
 * Sends HTTP(S) requests with HttpWebRequest and returns the reply as text. Both public methods
 * get their request from createRequest, which sets the timeout and, for https addresses, enables
 * TLS 1.0 to 1.2. They then write any body and read the reply in readResponse, decoded with the
 * same Encoding that encoded the request.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace HttpTool
{
    /// <summary>
    /// 简单的HTTP(S)请求：读取应答文本，上传文件（multipart/form-data）
    /// </summary>
    public class WebClient
    {
        /// <summary>
        /// 请求与应答的编码
        /// </summary>
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        /// <summary>
        /// 超时（毫秒）
        /// </summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>
        /// 打开地址并读回应答文本；postData 为空时发 GET，否则把它作为表单 POST
        /// </summary>
        public string OpenReadWithHttps(string url, string postData)
        {
            var request = createRequest(url);
            if (string.IsNullOrEmpty(postData))
            {
                request.Method = "GET";
            }
            else
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the encoded byte count, not the character count; postData goes
                // out as given, with no URL-encoding here.
                var bytes = Encoding.GetBytes(postData);
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            return readResponse(request);
        }

        /// <summary>
        /// 以 multipart/form-data 上传文件 path（表单字段名 file，文件名 fileName），读回应答文本
        /// </summary>
        public string Upload_Request(string url, string path, string fileName)
        {
            // Hex ticks give a boundary that differs between calls made at different instants.
            var boundary = "----" + DateTime.Now.Ticks.ToString("x");
            var request = createRequest(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // The blank line (CRLF twice) ends the part's headers; the file's bytes follow
            // unchanged.
            var head = Encoding.GetBytes($"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{fileName}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            var tail = Encoding.GetBytes($"\r\n--{boundary}--\r\n");
            var file = File.ReadAllBytes(path);
            // HttpWebRequest expects exactly ContentLength bytes on the stream, so this sum must
            // match the three writes below.
            request.ContentLength = head.Length + file.Length + tail.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                stream.Write(file, 0, file.Length);
                stream.Write(tail, 0, tail.Length);
            }
            return readResponse(request);
        }

        private HttpWebRequest createRequest(string url)
        {
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this setting also holds
                // for every later request in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = Timeout;
            return request;
        }

        private string readResponse(HttpWebRequest request)
        {
            // GetResponse throws WebException on connection failure and on error status codes such
            // as 404, so those never come back as text.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

// Stand-in upload platform over HTTP (loopback, HttpListener): records every request (method,
// path, query, headers, body, form fields, uploaded file) and answers it through Answer, which
// each platform implements as that platform answers. Refuse makes the platform answer failure.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace Platforms
{
    public class HttpRequestRecord
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public NameValueCollection Query { get; set; }
        public NameValueCollection Headers { get; set; }
        public byte[] Body { get; set; }
        public string BodyText => Encoding.UTF8.GetString(Body);
        /// <summary>
        /// Fields of a form-urlencoded body, or the text fields of a multipart body.
        /// </summary>
        public NameValueCollection Form { get; set; } = new NameValueCollection();
        /// <summary>
        /// Files of a multipart body: field name, file name and content.
        /// </summary>
        public List<(string Name, string FileName, byte[] Content)> Files { get; } = new List<(string, string, byte[])>();
    }

    public abstract class HttpPlatform : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<HttpRequestRecord> requests = new List<HttpRequestRecord>();
        protected static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        public int Port { get; }
        /// <summary>
        /// http://127.0.0.1:port (no trailing slash)
        /// </summary>
        public string Root => "http://127.0.0.1:" + Port;
        public bool Refuse { get; set; }
        public List<HttpRequestRecord> Requests { get { lock (requests) return requests.ToList(); } }

        protected HttpPlatform()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            Task.Run(loop);
        }

        /// <summary>
        /// Answers one request: status code and body text.
        /// </summary>
        protected abstract (int Status, string Body) Answer(HttpRequestRecord request);

        private async Task loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { return; }
                try
                {
                    var rec = read(ctx.Request);
                    lock (requests) requests.Add(rec);
                    var (status, body) = Answer(rec);
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch
                {
                    try { ctx.Response.Abort(); } catch { }
                }
            }
        }

        private static HttpRequestRecord read(HttpListenerRequest req)
        {
            var ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            var rec = new HttpRequestRecord
            {
                Method = req.HttpMethod,
                Path = HttpUtility.UrlDecode(req.Url.AbsolutePath),
                Query = HttpUtility.ParseQueryString(req.Url.Query),
                Headers = new NameValueCollection(req.Headers),
                Body = ms.ToArray(),
            };
            var type = req.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded"))
            {
                rec.Form = HttpUtility.ParseQueryString(rec.BodyText);
            }
            else if (type.StartsWith("multipart/form-data"))
            {
                var boundary = type.Split(';').Select(t => t.Trim()).First(t => t.StartsWith("boundary=")).Substring(9).Trim('"');
                readMultipart(rec, boundary);
            }
            return rec;
        }

        private static void readMultipart(HttpRequestRecord rec, string boundary)
        {
            // Latin-1 keeps one char per byte, so part contents are cut out byte for byte.
            var latin = Encoding.GetEncoding(28591);
            var text = latin.GetString(rec.Body);
            foreach (var part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headEnd < 0) continue;
                var head = Encoding.UTF8.GetString(latin.GetBytes(part.Substring(0, headEnd)));
                var content = part.Substring(headEnd + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                var name = field(head, "name");
                var fileName = field(head, "filename");
                if (fileName != null)
                    rec.Files.Add((name, fileName, latin.GetBytes(content)));
                else if (name != null)
                    rec.Form.Add(name, Encoding.UTF8.GetString(latin.GetBytes(content)));
            }
        }

        private static string field(string head, string key)
        {
            var marker = " " + key + "=\"";
            var i = head.IndexOf(marker, StringComparison.Ordinal);
            if (i < 0) { marker = ";" + key + "=\""; i = head.IndexOf(marker, StringComparison.Ordinal); }
            if (i < 0) return null;
            var start = i + marker.Length;
            var end = head.IndexOf('"', start);
            return head.Substring(start, end - start);
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}

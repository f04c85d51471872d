/*
 * Runs a small HTTP endpoint. AddPrefixes registers a handler per path, and Start opens an
 * HttpListener and begins a background accept loop. Each accepted request is processed on its own
 * task, which reads the body, picks the handler by path and writes the result back. Stop clears
 * the shared listener field; this ends the loop condition and makes the pending accept throw, so
 * the loop returns.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// HTTP service: each URL added with AddPrefixes is answered by its handler, which gets the
    /// request body as text and returns the reply that is sent back as JSON.
    /// </summary>
    public class CommonHttpServer
    {
        private readonly Dictionary<string, Func<string, Task<CommonHttpResponseData>>> actionDict = new Dictionary<string, Func<string, Task<CommonHttpResponseData>>>();
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
        private HttpListener listener;

        /// <summary>
        /// 日志输出
        /// </summary>
        public Action<string> Logger { get; set; }

        public void AddPrefixes(string url, Func<string, Task<CommonHttpResponseData>> action)
        {
            // Keys are stored without leading or trailing slashes to match how request paths are
            // trimmed; registering the same path twice makes Dictionary.Add throw.
            actionDict.Add(url.Trim('/'), action);
        }

        /// <summary>
        /// Listens on http://ip:port/ until Stop.
        /// </summary>
        public CommonExecuteResult Start(string ip, int port)
        {
            try
            {
                listener = new HttpListener();
                // HttpListener only accepts a prefix that ends with a slash.
                listener.Prefixes.Add($"http://{ip}:{port}/");
                listener.Start();
                Task.Run(ListenAsync);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                // Clearing the field on failure leaves Stop with nothing to close.
                listener = null;
                return new CommonExecuteResult(e);
            }
        }

        public void Stop()
        {
            // The field is cleared before closing, so the loop sees null on its next check.
            var l = listener;
            listener = null;
            l?.Close();
        }

        private async Task ListenAsync()
        {
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Close makes GetContextAsync fail, and returning here is how the loop ends
                    // after Stop.
                    return;
                }
                // This task is not awaited, so a slow handler does not hold up accepting the next
                // request.
                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            CommonHttpResponseData reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }
                // AbsolutePath excludes the query string, so /api/x/?a=1 looks up api/x; the
                // lookup is case-sensitive.
                var url = context.Request.Url.AbsolutePath.Trim('/');
                Logger?.Invoke(url);
                if (actionDict.TryGetValue(url, out var action))
                {
                    reply = await action(body);
                }
                else
                {
                    reply = new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Unable_to_find_interface_format", url));
                }
                reply.API = url;
                reply.SysTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            }
            catch (Exception e)
            {
                // Errors from reading the body or from the handler still produce a JSON reply, but
                // without API or SysTime set.
                reply = new CommonHttpResponseData().SetErrorMsg(e.Message);
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(serializer.Serialize(reply));
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Logger?.Invoke(e.Message);
            }
        }
    }
}

/*
 * Sends form fields to a URL through a local forwarding service and returns the service's full
 * reply. Host, Port and Timeout are shared statics read at each call, and every failure comes back
 * as a failed result instead of an exception.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

namespace TMOS_HELPER
{
    /// <summary>
    /// 通过本机的串口转发程序（COM-TCPC，TCP服务转串口）发送HTTP请求：
    /// 连上转发程序后发送一行JSON（串口名、地址、表单数据），读回平台的应答直到对方关闭连接
    /// </summary>
    public static class TcpServerToCom
    {
        /// <summary>
        /// 串口转发程序的地址
        /// </summary>
        public static string Host { get; set; } = "127.0.0.1";
        /// <summary>
        /// 串口转发程序的端口
        /// </summary>
        public static int Port { get; set; } = 9600;
        /// <summary>
        /// 等待应答的时间（毫秒）
        /// </summary>
        public static int Timeout { get; set; } = 30000;

        static JavaScriptSerializer js = new JavaScriptSerializer();

        public static async Task<CommonExecuteResult<string>> ComSendHttpRequest(string url, string com, List<KeyValuePair<string, string>> keyValue)
        {
            // Only values are URL-encoded; keys are sent as given. A pair (name, a b) becomes
            // name=a+b, and pairs are joined with &.
            var data = string.Join("&", keyValue.Select(t => t.Key + "=" + HttpUtility.UrlEncode(t.Value)));
            // The trailing newline ends the single request line sent to the forwarding service.
            var line = js.Serialize(new { com, url, data }) + "\n";
            try
            {
                using (var client = new TcpClient())
                {
                    client.ReceiveTimeout = Timeout;
                    client.SendTimeout = Timeout;
                    await client.ConnectAsync(Host, Port);
                    using (var stream = client.GetStream())
                    {
                        var bytes = Encoding.UTF8.GetBytes(line);
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                        using (var reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            // ReadToEnd returns only when the other side closes the connection, so
                            // it runs on a pool thread. The socket's ReceiveTimeout applies to
                            // these blocking reads.
                            var reply = await Task.Run(() => reader.ReadToEnd());
                            // A connection closed without any reply is treated as a failure that
                            // names the serial port.
                            if (string.IsNullOrEmpty(reply))
                            {
                                return new CommonExecuteResult<string>(new Exception($"串口{com}没有应答"));
                            }
                            return new CommonExecuteResult<string>(reply);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection, write and read errors, including a read timeout, all end up here.
                return new CommonExecuteResult<string>(ex);
            }
        }
    }
}

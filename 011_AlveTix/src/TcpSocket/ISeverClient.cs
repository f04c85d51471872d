/*
 * TCP client object produced by the local server, exposing its IP, port, endpoint and a settable
 * session key.
 */
using System.Collections.Concurrent;
using System.Net;

namespace TcpSocket
{
    [System.ComponentModel.Description("本机是服务器产生的Client")]
    public interface ISeverClient : ITcpClient<ISeverClient>
    {
        string Ip { get; }
        IPEndPoint EndPoint { get; set; }
        int Port { get; }
        string SessionKey { get; set; }
    }
}

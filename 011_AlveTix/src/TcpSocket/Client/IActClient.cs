/*
 * Client-side TCP connection that also exposes the server IP and port.
 */
using System.Net.Sockets;

namespace TcpSocket.Client
{
    public interface IActClient : ITcpClient<IActClient>
    {
        string ServerIp { get; }
        int ServerPort { get; }
    }
}

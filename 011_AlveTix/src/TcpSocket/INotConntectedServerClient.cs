using System.Net;

namespace TcpSocket
{
    /// <summary>
    /// A TCP server link that shows the client end it talks to (the instrument's box that connected
    /// to it); TsControlor names the link by it once the instrument is connected.
    /// </summary>
    public interface INotConntectedServerClient
    {
        IPEndPoint RemoteEP { get; }
    }
}

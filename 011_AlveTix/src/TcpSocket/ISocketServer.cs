/*
 * Server-side async write of a byte range, given by offset and count, to the connection named by
 * sessionKey.
 */
using System.Threading.Tasks;

namespace TcpSocket
{
    public interface ISocketServer
    {
        Task<QuariLor.CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] Content, int offset, int count);
    }
}

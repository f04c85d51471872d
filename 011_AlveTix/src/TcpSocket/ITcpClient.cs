/*
 * Generic TCP client contract in which T is the implementing interface itself, as IActClient and
 * ISeverClient show. MsgBroadCast and UnBufferedReceiveDataEvent therefore hand the concrete
 * client type back to handlers. The contract also offers sync and async writes, disposal state and
 * the last receive time.
 */
using System;
using System.Threading.Tasks;
using QuariLor;
using AlveTix.GalrerenComunication.Tcp;
using AlveTix.GalrerenComunication;

namespace TcpSocket
{
    public interface ITcpClient<T>
    {
        bool HaveDisposed { get; }
        string InterfaceInfo { get; }
        Action<string, T, bool> MsgBroadCast { get; set; }
        Func<byte[], int, T, System.Threading.Tasks.Task> UnBufferedReceiveDataEvent { get; set; }
        DateTime LastReceiveDataTime { get; }
        void Dispose();
        QuariLor.CommonExecuteResult WriteBytes(byte[] Content, int count);
        Task<QuariLor.CommonExecuteResult> WriteBytesAsync(byte[] Content, int count);
    }
}

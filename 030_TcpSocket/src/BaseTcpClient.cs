/*
 * Base for a connection object that records when data last arrived and forwards received bytes to
 * UnBufferedReceiveDataEvent. It passes itself as T, so handlers know which connection sent the
 * data. Subclasses supply the send methods and call dispose and processBuffer. After dispose the
 * callbacks are cleared and HaveDisposed stays true.
 */
using AlveTix.PylComunication;
using QuariLor;
using System;
using System.Threading.Tasks;

namespace TcpSocket
{
    public abstract class BaseTcpClient<T>
    {

        /// <summary>
        /// 对方最后发送数据的时间
        /// </summary>
        public DateTime LastReceiveDataTime { get; protected set; } = DateTime.Now;

        public bool HaveDisposed { get; private set; } = false;

        /// <summary>
        /// 发送消息。
        /// 请求消息的接收采用两种方式，先查找是否有自带接受方法的发送，有的话使用自带方法接受消息，否则使用统一的分发接收方式。
        /// 客户端及服务端都应有统一的接收分发方式
        /// 1服务端需要有一个时候处理所有连接的客户端收到信息的信息集合
        /// 2 用户发送命令时，需要接受方法参数
        /// 3用户发送命令，或者监听接受时可以选择自带方法或者不用。
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public abstract CommonExecuteResult WriteBytes(byte[] Content, int count);
        public abstract Task<CommonExecuteResult> WriteBytesAsync(byte[] Content, int count);
        public string InterfaceInfo { get; protected set; }
        public Action<string, T, bool> MsgBroadCast { get; set; }

        /// <summary>
        /// 当收到不缓冲区满才发送的消息时触发的事件
        /// </summary>
        public Func<byte[], int, T, Task> UnBufferedReceiveDataEvent { get; set; }

        protected BaseTcpClient()
        {
        }

        /// <summary>
        /// Later calls return at once, so the callbacks are cleared only the first time.
        /// </summary>
        protected void dispose(T child)
        {
            if (HaveDisposed)
            {
                return;
            }
            HaveDisposed = true;
            MsgBroadCast = null;
            UnBufferedReceiveDataEvent = null;

        }

        protected static CommonExecuteResult connectionHaveClosedRes = new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord(TCPCONST.ClientHaveBreaked));

        /// <summary>
        /// Stamps LastReceiveDataTime, which the server's idle checks read. When count - offset
        /// equals the array length, the array is handed over directly, e.g. an 8192-byte array with
        /// offset 0 and count 8192. Otherwise, e.g. offset 0 and count 100, those 100 bytes are
        /// copied into a BufferPool array. Handlers must use count rather than the array length,
        /// and must not keep the array, because it is restored once their task completes. If the
        /// pool yields no array, no handler is called.
        /// </summary>
        protected async Task processBuffer(byte[] buffer, int offset, int count, T child)
        {
            LastReceiveDataTime = DateTime.Now;
            if ((count - offset) == buffer.Length)
            {
                var re = UnBufferedReceiveDataEvent;
                if (re != null)
                {
                    await re(buffer, count, child);
                }
            }
            else if (BufferPool.TryGet(out var temp, count))
            {
                Array.Copy(buffer, offset, temp, 0, count);
                var re = UnBufferedReceiveDataEvent;
                if (re != null)
                {
                    await re(temp, count, child);
                }
                BufferPool.Restore(temp);
            }

        }
    }
}

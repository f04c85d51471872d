/*
 * Abstract base for a connection object. It holds the send contract, the receive callback, the
 * time of the last receive and a disposed flag. processBuffer stamps the receive time and hands
 * the data to UnBufferedReceiveDataEvent, either as the original array or as a copy in a buffer
 * from BufferPool. dispose sets the flag and drops both callbacks, so later data reaches no
 * handler.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Threading.Tasks;

namespace TcpSocket
{
    public abstract class BaseTcpClient<T>
    {
        /// <summary>
        /// 同步发送byte调用
        /// 非缓冲区的byte[]
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public abstract QuariLor.CommonExecuteResult WriteBytes(byte[] Content, int count);
        /// <summary>
        /// 异步发送byte调用
        /// 非缓冲区的byte[]
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public abstract Task<QuariLor.CommonExecuteResult> WriteBytesAsync(byte[] Content, int count);

        //连接信息
        public string InterfaceInfo { get; protected set; }


        //信息交换事件
        public Action<string, T, bool> MsgBroadCast { get; set; }

        //非缓冲的数据接收事件
        public Func<byte[], int, T, Task> UnBufferedReceiveDataEvent { get; set; }



        //最近一次收到信息的时间
        public DateTime LastReceiveDataTime { get; protected set; } = DateTime.Now;

        //是否已经释放
        public bool HaveDisposed { get; private set; } = false;

        //释放连接
        protected void dispose(T child)
        {
            // Once set, HaveDisposed never returns to false.
            if (HaveDisposed) return;
            HaveDisposed = true;
            MsgBroadCast = null;
            UnBufferedReceiveDataEvent = null;
        }

       
        protected async Task processBuffer(byte[] buffer, int offset, int count, T child)
        {
            //修改时间戳
            LastReceiveDataTime = DateTime.Now;

            // When the slice covers the whole array, for example offset 0 and count equal to its
            // length, the array is passed as it is, with no copy.
            if (count - offset == buffer.Length)
            {
                var callBack = UnBufferedReceiveDataEvent;
                if (callBack != null) await callBack.Invoke(buffer, count, child);
            }

            else if (BufferPool.TryGet(out byte[] buff, count))
            {
                // Otherwise the count bytes starting at offset are copied to the start of a pooled
                // buffer. If BufferPool.TryGet supplies none, the data is not delivered.
                Array.Copy(buffer, offset, buff, 0, count);
                var callBack = this.UnBufferedReceiveDataEvent;
                if (callBack != null) await callBack.Invoke(buff, count, child);
                // The buffer returns to the pool once the handler's task completes, so a handler
                // must not keep it after that.
                BufferPool.Restore(buff);
            }
        }
        protected BaseTcpClient()
        {

        }


        /// <summary>
        /// Shared result carrying the "ClientHaveBreaked" message.
        /// </summary>
        protected static QuariLor.CommonExecuteResult connectionHaveClosedRes = new QuariLor.CommonExecuteResult().SetInnerExecption(QuariLor.FormatHelper.GetWord("ClientHaveBreaked"));
    }
}

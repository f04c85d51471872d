/*
 * Represents one connected peer on the server side. It keeps the endpoint and session key, passes
 * received bytes to the base class's processing, and sends by copying the caller's bytes into a
 * pooled buffer. That buffer is handed to the owning server's WriteBytesAsync, keyed by this
 * client's session. Dispose marks the client disposed through the base class, raises
 * ClientInvalidEvent once, and then drops its subscribers.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Net;
using System.Threading.Tasks;

namespace TcpSocket
{
    public class BaseServerClient : BaseTcpClient<ISeverClient>, ISeverClient, ITcpClient<ISeverClient>
    {
        /// <summary>
        /// Every send goes through this server, which finds the connection by SessionKey.
        /// </summary>
        private readonly ISocketServer SocketServer;

        //自身关闭时的事件
        public event Action<ISeverClient> ClientInvalidEvent;

        protected void risClientInvalidEvent(ISeverClient child)
        {
            ClientInvalidEvent?.Invoke(child);
        }


        public IPEndPoint EndPoint { get; set; }

        public string SessionKey { get; set; }

        //远程Ip地址
        public string Ip { get; private set; }

        //远端端口
        public int Port { get; private set; }

        //用于回传信息的类池
        private CMDSenderBytesPool CMDSenderBytesPool = new CMDSenderBytesPool(1024, 5);

        /// <summary>
        /// Ip, Port and InterfaceInfo are all taken from the endpoint, so a null endpoint throws
        /// NullReferenceException here.
        /// </summary>
        internal BaseServerClient(ISocketServer socketServer, IPEndPoint endPoint, string sessionKey)
        {
            SocketServer = socketServer;
            EndPoint = endPoint;
            SessionKey = sessionKey;
            Ip = endPoint.Address.ToString(); Port = endPoint.Port;
            InterfaceInfo = endPoint.ToString();
        }

        public virtual void Dispose()
        {
            // After the first call, HaveDisposed makes Dispose return at once, so
            // ClientInvalidEvent is raised at most once.
            if (HaveDisposed) return;
            dispose(this);
            this.ClientInvalidEvent?.Invoke(this);
            // Clearing the event releases the subscribers once they have been notified.
            ClientInvalidEvent = null;
        }

        internal async Task ProcessBuffer(byte[] buffer, int offset, int count)
        {
            await processBuffer(buffer, offset, count, this);

        }

        /// <summary>
        /// 同步发送信息
        /// 非缓冲去赋值，赋值后再发送到客户端
        /// </summary>
        /// <param name="content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override QuariLor.CommonExecuteResult WriteBytes(byte[] content, int count)
        {
            // Copying into a pooled buffer means the pending send never holds the caller's array,
            // so the caller can reuse content as soon as this returns.
            var bytes = CMDSenderBytesPool.GetBuffer(count);
            Array.Copy(content, bytes, count);
            var sendTask = SocketServer.WriteBytesAsync(SessionKey, bytes, 0, count);
            // The send is not awaited: Success is returned at once, whatever the send's outcome.
            // The buffer goes back to the pool only after the send task completes.
            Task.Run(async () =>
            {
                await sendTask;
                CMDSenderBytesPool.ReturnBuf(bytes);
            });

            return QuariLor.CommonExecuteResult.Success;
        }
        /// <summary>
        ///异步发送信息
        ///非缓冲去赋值，赋值后再发送到客户端
        /// </summary>
        /// <param name="content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public async override Task<QuariLor.CommonExecuteResult> WriteBytesAsync(byte[] content, int count)
        {
            var bytes = CMDSenderBytesPool.GetBuffer(count);
            Array.Copy(content, bytes, count);
            // Here the send is awaited, so the server's actual result is returned. The buffer is
            // returned to the pool only afterwards, and only when the await does not throw.
            var result = await SocketServer.WriteBytesAsync(SessionKey, bytes, 0, count);
            CMDSenderBytesPool.ReturnBuf(bytes);
            return result;
        }
    }
}

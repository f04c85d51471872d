/*
 * Wraps one accepted server-side connection. The server creates it from the session's endpoint and
 * key and routes received bytes to it through ProcessBuffer. Sends copy the caller's bytes into a
 * pooled buffer and hand the copy to the owning ISocketServer, keyed by SessionKey. Dispose marks
 * the client disposed through the base class and raises ClientInvalidEvent once. The server
 * removes disposed clients from its list only on a later purge.
 */
using Cowboy.Sockets;
using AlveTix.PylComunication;
using QuariLor;
using System;
using System.Net;
using System.Threading.Tasks;
namespace TcpSocket
{
    public class BaseServerClient : BaseTcpClient<ISeverClient>, ISeverClient, ITcpClient<ISeverClient>
    {
        readonly ISocketServer SocketServer;
        /// <summary>
        /// 客户端连接失效时发生的事件
        /// </summary>
        public event Action<ISeverClient> ClientInvalidEvent;
        protected void risClientInvalidEvent(ISeverClient child)
        {
            ClientInvalidEvent?.Invoke(child);
        }

        public IPEndPoint EndPoint { get; set; }
        public string SessionKey { get; set; }
        public string Ip { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Holds the send copies; each buffer taken with GetBuffer goes back through ReturnBuf once
        /// its send task has finished.
        /// </summary>
        AlveTix.PylComunication.CMDSenderBytesPool CMDSenderBytesPool = new AlveTix.PylComunication.CMDSenderBytesPool(1024, 5);
        internal BaseServerClient(ISocketServer socketServer,IPEndPoint endPoint, string sessionKey)
        {
            SocketServer = socketServer;
            EndPoint = endPoint;
            SessionKey = sessionKey;
            Ip =endPoint.Address.ToString();
            Port = endPoint.Port;
            // InterfaceInfo is the endpoint's address:port text, which the server uses in its
            // online and timeout broadcasts.
            InterfaceInfo = endPoint.ToString();
        }


        public virtual void Dispose()
        {
            if (HaveDisposed)
            {
                return;
            }
            // Base dispose sets HaveDisposed and clears the receive callbacks. Because of the
            // early return above, ClientInvalidEvent fires at most once, and clearing it
            // afterwards drops subscriber references.
            dispose(this);
            ClientInvalidEvent?.Invoke(this);
            ClientInvalidEvent = null;
        }


        /// <summary>
        /// 处理收到的字节
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        internal async Task ProcessBuffer(byte[] buffer, int offset, int count)
        {
            await processBuffer(buffer, offset, count, this);
        }

        public override CommonExecuteResult WriteBytes(byte[] content, int count)
        {
            // The caller's array is copied, so the caller can reuse it as soon as this returns.
            // The pooled copy is returned only after the send task completes, and Success comes
            // back without waiting for or checking the send.
            var bytes = CMDSenderBytesPool.GetBuffer(count);
            Array.Copy(content,bytes, count);
            var task = SocketServer.WriteBytesAsync(SessionKey, bytes, 0,count);
            Task.Run(async () => 
            {
                await task;
                CMDSenderBytesPool.ReturnBuf(bytes);
            });
            
            return CommonExecuteResult.Success;
        }

        public override async Task<CommonExecuteResult> WriteBytesAsync(byte[] content, int count)
        {
            var bytes = CMDSenderBytesPool.GetBuffer(count);
            Array.Copy(content, bytes, count);
            CommonExecuteResult  res = await SocketServer.WriteBytesAsync(SessionKey, bytes, 0, count);
            // The server WriteBytesAsync overrides in this document catch send exceptions
            // themselves, so the await completes and the buffer is returned.
            CMDSenderBytesPool.ReturnBuf(bytes);
            return res;
        }

    }

}

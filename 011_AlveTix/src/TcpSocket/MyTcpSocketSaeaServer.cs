/*
 * Adapts the `Cowboy.Sockets` SAEA server to `BaseTcpSocketServer`. `StartListen` creates and
 * starts the library server with a raw, no-delay configuration. Because the class is its own event
 * dispatcher, the library calls `OnSessionStarted`, `OnSessionDataReceived` and `OnSessionClosed`,
 * and these forward to the base by session key. Closing, sending and disposal go back through the
 * same library instance, stored in `Sever`.
 */
using Cowboy.Sockets;
using QuariLor;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace TcpSocket
{
    public class MyTcpSocketSaeaServer : BaseTcpSocketServer, ITcpSocketSaeaServerEventDispatcher
    {
        public MyTcpSocketSaeaServer(string localIp, int localPort, bool timerRefresh) : base(localIp, localPort, timerRefresh)
        {
            // Received bytes are passed through as they arrive, without cutting them into frames.
            config = new TcpSocketSaeaServerConfiguration() { NoDelay = true };
            config.FrameBuilder = new RawBufferFrameBuilder();
        }
        private TcpSocketSaeaServer Sever;

        private TcpSocketSaeaServerConfiguration config;
        /// <summary>
        /// On failure, the stack trace is broadcast and whatever instance `Sever` holds is
        /// disposed, with errors swallowed. The result then carries the exception, while
        /// `IsSuccess` is left as constructed.
        /// </summary>
        protected override CommonExecuteResult StartListen()
        {
            CommonExecuteResult result = new CommonExecuteResult();
            try
            {
                Sever = new TcpSocketSaeaServer(iPAddress, LocalPort, this, config);
                Sever.Listen();

                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.StackTrace + "," + FormatHelper.GetWord("ErrorHappendAt") + " Start()", true);
                try
                {
                    Sever.Dispose();
                }
                catch
                {
                }
                result.InnerException = ex;
                return result;
            }
        }

        /// <summary>
        /// Once disposed, the call does nothing; otherwise the base `Stop` runs.
        /// </summary>
        public override void Stop()
        {
            if (haveDisposed)
            {

            }
            else {
                base.Stop();
            }
        }

        protected override void DisposeSever()
        {
            try
            {
                Sever.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Errors from closing an unknown or already closed session are swallowed.
        /// </summary>
        protected override void CloseClient(string key)
        {
            try
            {
                Sever.CloseSession(key);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Errors are returned inside the result instead of being thrown. After disposal, the
        /// shared "connection closed" result is returned without sending.
        /// </summary>
        public override async Task<CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] content, int offset, int count)
        {
            if (haveDisposed)
            {
                return connectionHaveClosedRes;
            }
            try
            {
                await Sever.SendToAsync(sessionKey, content, offset, count);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult(ex);
            }
        }
         #region 接口实现

        public async Task OnSessionClosed(TcpSocketSaeaSession session)
        {
            await base.OnSessionClosed(session.SessionKey);
        }

        public async Task OnSessionDataReceived(TcpSocketSaeaSession session, byte[] data, int offset, int count)
        {
            await base.OnSessionDataReceived(session.SessionKey, data, offset, count);
        }

        public async Task OnSessionStarted(TcpSocketSaeaSession session)
        {
            // Wraps the session in a client object keyed by `SessionKey`, the same key the data
            // and close callbacks use.
            BaseServerClient client = new BaseServerClient(this, session.RemoteEndPoint, session.SessionKey);
            // A client dropped by the server (idle, or over the count limit) closes its session.
            client.ClientInvalidEvent += c => CloseClient(c.SessionKey);
            await AddNewTcpClient(client);
        }
        #endregion
    }
}

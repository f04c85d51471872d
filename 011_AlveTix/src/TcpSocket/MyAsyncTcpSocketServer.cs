/*
 * Implements the server on a Cowboy.Sockets AsyncTcpSocketServer and acts as that server's event
 * dispatcher. A started session is wrapped in a BaseServerClient and added through the base class,
 * whose limit may drop another client. Received data and session closes are forwarded by session
 * key to the base routing. The configuration is built on the first StartListen and kept, while
 * each StartListen, including a restart, creates and starts a new server object. A failed send is
 * treated as a closed session.
 */
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Threading.Tasks;

namespace TcpSocket
{
    /// <summary>
    /// socket对象
    /// </summary>
    public class MyAsyncTcpSocketServer : BaseTcpSocketServer, Cowboy.Sockets.IAsyncTcpSocketServerEventDispatcher
    {

        private Cowboy.Sockets.AsyncTcpSocketServer Sever;

        private Cowboy.Sockets.AsyncTcpSocketServerConfiguration configuration;

        public MyAsyncTcpSocketServer(string localIp, int localPort, bool timerRefresh) : base(localIp, localPort, timerRefresh)
        {
        }

        protected override void DisposeSever()
        {
            try
            {
                // Exceptions from Shutdown are swallowed, including the one raised when no server
                // was ever created.
                Sever.Shutdown();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 开启端口监听
        /// </summary>
        /// <returns></returns>
        protected override CommonExecuteResult StartListen()
        {
            CommonExecuteResult localResult = new CommonExecuteResult();
            if (configuration == null)
            {
                //必须有永久的configuration,sever
                try
                {
                    // MaxTcpClientCount is read only when the configuration is first built, so a
                    // later change to it does not reach the buffer manager.
                    configuration = new Cowboy.Sockets.AsyncTcpSocketServerConfiguration(new Cowboy.Buffer.SegmentBufferManager(MaxTcpClientCount, 8192, 1, true));
                    configuration.FrameBuilder = new Cowboy.Sockets.RawBufferFrameBuilder();
                }
                catch (Exception ex)
                {
                    // A failure to build the configuration returns the exception without trying to
                    // listen.
                    risMsgBroadCast(ex.Message, true);
                    localResult.InnerException = ex;
                    return localResult;
                }
            }
            try
            {
                // A new server object replaces the previous one on every call, with this instance
                // as its dispatcher.
                Sever = new Cowboy.Sockets.AsyncTcpSocketServer(iPAddress, LocalPort, this, configuration);
                Sever.Listen();
                localResult.IsSuccess = true;
                return localResult;
            }
            catch (Exception ex)
            {
                // The failure is broadcast with its stack trace, any server is shut down as far as
                // possible, and the returned result carries the exception.
                risMsgBroadCast(ex.StackTrace + @",发生在Start()", true);
                try
                {
                    Sever.Shutdown();
                }
                catch
                {
                }
                localResult.InnerException = ex;
                return localResult;
            }
        }

        //关闭端口
        protected override void CloseClient(string key)
        {
            try
            {
                // Errors from closing the session, for example on a key that is already gone, are
                // swallowed.
                Sever.CloseSession(key);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 服务端发送数据
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] content, int offset, int count)
        {
            // After Stop, the shared closed result is returned without touching the socket server.
            if (haveDisposed) return connectionHaveClosedRes;
            try
            {
                await Sever.SendToAsync(sessionKey, content, offset, count);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                // Any send exception is handled as a lost session: the matching client is disposed
                // and its session closed before the error result is returned.
                await base.OnSessionClosed(sessionKey);
                return new CommonExecuteResult(ex);
            }
        }


        /// <summary>
        /// 当监听到新的连接时
        /// </summary>
        /// <param name="session"></param>
        public async Task OnSessionStarted(Cowboy.Sockets.AsyncTcpSocketSession session)
        {
            // The session's remote endpoint and key become the client's identity, and replies are
            // routed back by that key.
            var client = new BaseServerClient(this, session.RemoteEndPoint, session.SessionKey);
            // A client dropped by the server (idle, or over the count limit) closes its session.
            client.ClientInvalidEvent += c => CloseClient(c.SessionKey);

            // Not awaited: the session's receive loop starts only when this returns, and the accept
            // handlers (the instrument's initialisation) wait for answers read by that loop.
            _ = AddNewTcpClient(client);
        }
        

        /// <summary>
        /// 当收到新的信息
        /// </summary>
        /// <param name="session"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public async Task OnSessionDataReceived(Cowboy.Sockets.AsyncTcpSocketSession session, byte[] data, int offset, int count)
        {
            // Data goes to the client whose SessionKey matches the session; none is delivered when
            // no client matches.
            await base.OnSessionDataReceived(session.SessionKey, data, offset, count);
        }
        /// <summary>
        /// 当释放
        /// </summary>
        /// <param name="session"></param>
        public async Task OnSessionClosed(Cowboy.Sockets.AsyncTcpSocketSession session)
        {
            // Goes through the base close path: the close notification, then disposal of the
            // matching client and closing of the session by key.
            await base.OnSessionClosed(session.SessionKey);
        }
    }
}

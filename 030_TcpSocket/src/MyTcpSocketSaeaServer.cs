/*
 * Binds the shared server logic to the library's TcpSocketSaeaServer. It acts as the event
 * dispatcher, so session start, data and close callbacks are forwarded to the base class by
 * session key. The configuration is created once in the constructor and reused by every
 * StartListen. Each StartListen builds and starts a new library server, including on restarts.
 */
using Cowboy.Sockets;
using QuariLor;
using System;
using System.Threading.Tasks;

namespace TcpSocket
{
    /// <summary>
    /// Server built on TcpSocketSaeaServer with Nagle disabled and raw buffer framing.
    /// </summary>
    public class MyTcpSocketSaeaServer : BaseTcpSocketServer, ITcpSocketSaeaServerEventDispatcher
    {
        TcpSocketSaeaServer Sever;
        TcpSocketSaeaServerConfiguration config;
        public MyTcpSocketSaeaServer(string localIp, int localPort, bool timerRefresh) : base(localIp, localPort, timerRefresh)
        {
            // Kept in a field, so every listener built by StartListen, including those built on
            // restarts, uses these settings.
            config = new TcpSocketSaeaServerConfiguration()
            {

                NoDelay = true
            };
            // Raw buffer framing, so data is delivered as received and sent as given,
            // without cutting it to a fixed length.
            config.FrameBuilder =new RawBufferFrameBuilder();
        }


        protected override CommonExecuteResult StartListen()
        {

            CommonExecuteResult result = new CommonExecuteResult();
            try
            {
                Sever =
        new TcpSocketSaeaServer(iPAddress, LocalPort, this
        , config);
                Sever.Listen();
                result.IsSuccess = true;
                return result;
            }
            catch (Exception e)
            {

                // Dispose is attempted on whatever Sever currently holds, which may be null or the
                // previous listener. Its exceptions are swallowed, and the original error is
                // returned.
                risMsgBroadCast(e.StackTrace+","+FormatHelper.GetWord(TCPCONST.ErrorHappendAt)+" Start()", true);
                try
                {
                    Sever.Dispose();
                }
                catch
                {

                }
                result.InnerException = e;
                return result;
            }
        }

        /// <summary>
        /// Repeats the base guard; base.Stop performs the same check and then the full shutdown.
        /// </summary>
        public override void Stop()
        {
            if (haveDisposed)
            {
                return;
            }
            base.Stop();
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

        public async override Task<CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] content, int offset, int count)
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

        public async Task OnSessionClosed(TcpSocketSaeaSession session)
        {
            await base.OnSessionClosed(session.SessionKey);
        }

        public async Task OnSessionDataReceived(TcpSocketSaeaSession session, byte[] data, int offset, int count)
        {
            await base.OnSessionDataReceived(session.SessionKey, data, offset, count);
        }

        /// <summary>
        /// Each session gets a new BaseServerClient before it is added, and adding it can evict a
        /// listed client at the limit.
        /// </summary>
        public async Task OnSessionStarted(TcpSocketSaeaSession session)
        {
            BaseServerClient client = new BaseServerClient(this, session.RemoteEndPoint, session.SessionKey);
            await AddNewTcpClient(client);
        }
    }
}

/*
 * Binds the shared server logic to the library's AsyncTcpSocketServer. This object is passed in as
 * the event dispatcher, so session start, data and close callbacks arrive here and are forwarded
 * to the base class by session key. Each start or restart builds a new library server, while the
 * configuration is built once and reused.
 */
using Cowboy.Sockets;
using System;
using System.Threading.Tasks;
using Cowboy.Buffer;
using QuariLor;
using AlveTix.PylComunication;
namespace TcpSocket
{
    public class MyAsyncTcpSocketServer : BaseTcpSocketServer, IAsyncTcpSocketServerEventDispatcher
    {
        AsyncTcpSocketServer Sever;
        AsyncTcpSocketServerConfiguration configuration;
        public MyAsyncTcpSocketServer(string localIp, int localPort, bool timerRefresh) : base(localIp, localPort, timerRefresh)
        {
        }

        protected override void DisposeSever()
        {
            try
            {
                Sever.Shutdown();
            }
            catch (Exception)
            {
            }
        }

        protected override CommonExecuteResult StartListen()
        {

            CommonExecuteResult result = new CommonExecuteResult();
            // Built only on the first start; the buffer manager takes MaxTcpClientCount at that
            // moment, so later changes to the limit do not resize it.
            if (configuration == null)
            {
                try
                {
                    configuration = new AsyncTcpSocketServerConfiguration(
    new SegmentBufferManager(MaxTcpClientCount, 1024 * 8, 1, true)
    )
                    {
                        FrameBuilder = new RawBufferFrameBuilder()
                    };
                }
                catch (Exception e)
                {
                    risMsgBroadCast(e.Message, true);
                    result.InnerException = e;
                    return result;
                }
            }
            try
            {
                Sever =
        new AsyncTcpSocketServer(iPAddress, LocalPort, this
        , configuration);
                Sever.Listen();
                result.IsSuccess = true;
                return result;
            }
            catch (Exception e)
            {

                // Sever may still hold the previous instance or be null here. Any exception from
                // the shutdown attempt is ignored, so the original failure is the one returned.
                risMsgBroadCast(e.StackTrace + ",发生在Start()", true);
                try
                {
                    Sever.Shutdown();
                }
                catch
                {

                }
                result.InnerException = e;
                return result;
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
                // A failed send is treated as a closed session: the client is disposed and its
                // library session closed before the failure is returned.
                await base.OnSessionClosed(sessionKey);
                return new CommonExecuteResult(ex);
            }
        }


        /// <summary>
        /// Each new session gets its own BaseServerClient, whose addition may evict a listed client
        /// when the limit is reached.
        /// </summary>
        public async Task OnSessionStarted(AsyncTcpSocketSession session)
        {
            BaseServerClient client = new BaseServerClient(this, session.RemoteEndPoint, session.SessionKey);
            await AddNewTcpClient(client);
        }

        public async Task OnSessionDataReceived(AsyncTcpSocketSession session, byte[] data, int offset, int count)
        {
            await base.OnSessionDataReceived(session.SessionKey, data, offset, count);
        }

        public async Task OnSessionClosed(AsyncTcpSocketSession session)
        {
            await base.OnSessionClosed(session.SessionKey);
        }
    }
}

/*
 * Shared server logic over a socket library. Derived classes open and close the listener and send
 * by session key. This class keeps the client list, enforces MaxTcpClientCount on accept, and
 * routes received data and close notices to the client with the matching session key. When
 * TimedRefresh is set, a background thread restarts listening when no client is connected, or
 * drops clients that have been silent for a minute. Most reads and changes of TcpClients take its
 * lock. Clients disposed elsewhere stay listed until the next accept purges them or Stop clears
 * the list.
 */
using Cowboy.Buffer;
using Cowboy.Sockets;
using AlveTix.PylComunication.Tcp;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
namespace TcpSocket
{
    public abstract class BaseTcpSocketServer : ISocketServer
    {

        protected readonly int LocalPort;
        protected readonly string LocalIp;
        public readonly bool TimedRefresh;
        protected readonly IPAddress iPAddress;
        public DateTime LastAccpetClientTime { get; private set; } = DateTime.Now;
        /// <summary>
        /// The limit applied in AddNewTcpClient; the async server also sizes its buffer manager
        /// from it on its first StartListen.
        /// </summary>
        public int MaxTcpClientCount { get; set; } = 5;
        protected bool haveDisposed { get; private set; } = false;
        protected List<ISeverClient> TcpClients { get; } = new List<ISeverClient>();
        /// <summary>
        /// Serves as both the timer thread's sleep interval and the idle limit. At 60000 ms, a
        /// client silent for a full minute counts as timed out, and the no-client restart needs a
        /// minute to have passed since the last accept.
        /// </summary>
        const int ClientReceiveDataTimeOut = 60000;

        public Func<BaseTcpSocketServer, DisConnectClientArgs, Task> InitiativeDisConnectClientsEvent { get; set; }
        public Action<string, bool> MsgBroadCast { get; set; }

        public Func<BaseTcpSocketServer, ISeverClient, Task> AcceptNewClientEvent { get; set; }

        public Func<BaseTcpSocketServer, ISeverClient, Task> ClientRemoveEvent { get; set; }

        /// <summary>
        /// Raised before a listener restart; setting CancelReConnect on the args prevents the
        /// restart.
        /// </summary>
        public Func<BaseTcpSocketServer, DisConnectArgs, Task> OnSeverReStartListen{get;set;}

        public BaseTcpSocketServer(string localIp, int localPort, bool timerRefresh)
        {
            TimedRefresh = timerRefresh;
            LocalPort = localPort;
            LocalIp = localIp;
            iPAddress = IPAddress.Parse(localIp);
        }
        /// <summary>
        /// Listening must succeed before the timer thread starts, so a failed start returns its
        /// result without starting the thread.
        /// </summary>
        public CommonExecuteResult Start()
        {
            var res = StartListen();
            if (!res.IsSuccess)
            {
                return res;
            }
            if (TimedRefresh)
            {
                StartCheckClientsCountThread();
            }
            MsgBroadCast?.Invoke(FormatHelper.GetWord(TCPCONST.WaitForClient), false);
            return res;
        }

        public virtual void Stop()
        {
            if (haveDisposed)
            {
                return;
            }
            // Set first, so the timer loop exits at its next wake-up and the public entry points
            // and derived sends return early.
            haveDisposed = true;
            // Clients are disposed before the underlying server is shut down, so each client's
            // ClientInvalidEvent fires during Stop.
            disposeSever();
            TcpClients.Clear();
            InitiativeDisConnectClientsEvent = null;
            AcceptNewClientEvent = null;
            ClientRemoveEvent = null;
        }


        private void disposeSever()
        {
            foreach (var client in TcpClients)
            {
                client.Dispose();
            }
            DisposeSever();
        }
        #region MySeverAndServerClient

        protected abstract CommonExecuteResult StartListen();
        protected abstract void DisposeSever();
        public abstract Task<CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] Content, int offset, int count);
        protected abstract void CloseClient(string key);
        #endregion

        void StartCheckClientsCountThread()
        {
            acceptClientThread = new Thread(acceptClientThreadCallBack);
            acceptClientThread.IsBackground = true;
            acceptClientThread.Start();
        }

        private Thread acceptClientThread;


        /// <summary>
        /// Wakes once a minute. If there is no live client and no accept within the last minute, it
        /// restarts the listener unless the OnSeverReStartListen handler cancels. Otherwise, if a
        /// timeout handler is set and a listed client has been silent for a minute, it raises that
        /// handler. Unless the handler cancels or the server has been stopped, it then disposes
        /// every silent client. Handler exceptions are only broadcast. This loop never drops silent
        /// clients while InitiativeDisConnectClientsEvent is null.
        /// </summary>
        private async void acceptClientThreadCallBack()
        {
            while (!haveDisposed)
            {
                Thread.Sleep(ClientReceiveDataTimeOut);
                var usefulTcpClientcCount = 0;
                lock (TcpClients)
                {
                    usefulTcpClientcCount = TcpClients.Count(s => !s.HaveDisposed);
                }
                if (usefulTcpClientcCount < 1 && (DateTime.Now - LastAccpetClientTime).TotalMilliseconds > ClientReceiveDataTimeOut)
                {
                    MsgBroadCast?.Invoke(FormatHelper.GetFormatString(TCPCONST.NotClientConnectAndReStartListen, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), true);
                    DisConnectArgs eventArgs = new DisConnectArgs();
                    var closeAction = OnSeverReStartListen;
                    if (closeAction !=null)
                    {
                        try
                        {
                            await closeAction(this, eventArgs);
                        }
                        catch (Exception ex)
                        {
                            risMsgBroadCast(ex.Message, true);
                        }
                    }
                    if (!eventArgs.CancelReConnect)
                    {
                        reNewTcpListenerAndStartListen();
                    }
                }
                else
                {
                    var clientReceiveDataTimeOut = InitiativeDisConnectClientsEvent;
                    if (clientReceiveDataTimeOut != null)
                    {
                        bool existTimeOutClient;
                        lock (TcpClients)
                        {
                            existTimeOutClient = TcpClients.Exists(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut);
                        }
                        if (existTimeOutClient)
                        {
                            var eventArgs = new DisConnectClientArgs();
                            try
                            {
                                await clientReceiveDataTimeOut(this, eventArgs);
                            }
                            catch (Exception ex)
                            {
                                risMsgBroadCast(ex.Message, true);
                            }
                            if (!haveDisposed && !eventArgs.CancelReConnect)
                            {
                                disposeLongTimeNoResponeClients();
                            }
                        }
                    }
                }
            }


        }
        readonly object reStartListenLocker = new object();
        /// <summary>
        /// TryEnter makes an overlapping restart return without doing anything instead of waiting.
        /// Existing clients are disposed along with the old listener before a new listener is
        /// opened.
        /// </summary>
        internal void reNewTcpListenerAndStartListen()
        {
            if (Monitor.TryEnter(reStartListenLocker))
            {
                disposeSever();
                StartListen();
                Monitor.Exit(reStartListenLocker);
            }
        }


        /// <summary>
        /// Drops silent clients on demand; any client whose Ip appears in excludeIps is kept
        /// regardless of how long it has been idle.
        /// </summary>
        public void DisposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            if (haveDisposed)
            {
                return;
            }
            disposeLongTimeNoResponeClients(excludeIps);
        }


        /// <summary>
        /// Under the lock, disposes each client that is not excluded by Ip and has been silent for
        /// at least 60000 ms. It then broadcasts their InterfaceInfo values joined by CRLF,
        /// followed by the localized notice. Disposed clients stay listed until the next accept
        /// purges them.
        /// </summary>
        private void disposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            var disposeIPs = new List<string>(MaxTcpClientCount);
            lock (TcpClients)
            {
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    if (excludeIps.Contains(TcpClients[i].Ip))
                    {
                        continue;
                    }
                    if ((DateTime.Now - TcpClients[i].LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut)
                    {
                        disposeIPs.Add(TcpClients[i].InterfaceInfo);
                        TcpClients[i].Dispose();
                    }
                }
            }
            if (disposeIPs.Count > 0)
            {
                MsgBroadCast?.Invoke(string.Join("\r\n", disposeIPs) + "\r\n" + FormatHelper.GetWord(TCPCONST.TheseClienNoDataReceiveAndBreak), true);
            }
        }



        /// <summary>
        /// 用于打印错误信息
        /// </summary>
        /// <param name="msg"></param>
        protected void risMsgBroadCast(string msg, bool isException)
        {
            MsgBroadCast?.Invoke(msg, isException);
        }

        /// <summary>
        /// Runs when a session starts; LastAccpetClientTime feeds the timer's no-client check. At
        /// the limit a slot is freed first. With MaxTcpClientCount 5 and 5 clients listed, a
        /// newcomer whose Ip matches a listed client disposes that client; otherwise the client
        /// idle longest is disposed. Every disposed entry is then removed, raising
        /// ClientRemoveEvent for each, before the newcomer is added. AcceptNewClientEvent runs
        /// after the lock is released.
        /// </summary>
        internal async Task AddNewTcpClient(ISeverClient tcpClient)
        {
            LastAccpetClientTime =DateTime.Now;
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString(TCPCONST.RemoteClientOnLineFormat,tcpClient.InterfaceInfo), true);
            lock (TcpClients)
            {
                if (TcpClients.Count >= MaxTcpClientCount)
                {
                    var haveRemoveSaveIpClient = false;
                    for (int i = 0; i < TcpClients.Count; i++)
                    {
                        if (TcpClients[i].Ip == tcpClient.Ip)
                        {
                            TcpClients[i].Dispose();
                            haveRemoveSaveIpClient = true;
                            break;
                        }
                    }
                    if (!haveRemoveSaveIpClient)
                    {
                        // OrderBy sorts by idle span in ascending order, so Last is the client
                        // that has gone longest without receiving data.
                        var client = TcpClients.OrderBy(s => DateTime.Now - s.LastReceiveDataTime).Last();
                        client.Dispose();
                    }
                }
                for (int i = 0; i < TcpClients.Count;)
                {
                    if (TcpClients[i].HaveDisposed)
                    {
                        ClientRemoveEvent?.Invoke(this, TcpClients[i]);
                        TcpClients.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                TcpClients.Add(tcpClient);
            }
            var del = AcceptNewClientEvent;
            if (del != null)
            {
                await del(this, tcpClient);
            }
        }

        public void ReStartListen()
        {
            if (haveDisposed)
            {
                return;
            }
            reNewTcpListenerAndStartListen();
        }

        /// <summary>
        /// The list is copied under the lock, so the receive handlers run without holding it. Only
        /// the first client with the session key gets the data, and a client that is not a
        /// BaseServerClient ends the search with nothing delivered.
        /// </summary>
        public async Task OnSessionDataReceived(string sessionKey, byte[] data, int offset, int count)
        {
            ISeverClient[] clients;
            lock (TcpClients)
            {
                clients = TcpClients.ToArray();
            }
            foreach (var client in clients)
            {
                if (client.SessionKey == sessionKey)
                {
                    var sClient = client as BaseServerClient;
                    if (sClient == null)
                    {
                        break;
                    }
                    await sClient.ProcessBuffer(data, offset, count);
                    break;
                }
            }
        }
        /// <summary>
        /// The failure result that the derived servers' sends return after Stop; its text comes
        /// from the PortHaveClosed key.
        /// </summary>
        protected static CommonExecuteResult connectionHaveClosedRes = new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord(TCPCONST.PortHaveClosed));

        internal Func<BaseTcpSocketServer,string,Task> OnClientClose { get; set; }
        
        /// <summary>
        /// OnClientClose runs before the client is disposed. The matching client is then disposed,
        /// which raises its ClientInvalidEvent, and the library session is closed by key. A key
        /// with no listed client reaches only OnClientClose.
        /// </summary>
        public async Task OnSessionClosed(string sessionKey)
        {
            var clientSessionClose = OnClientClose;
            if (clientSessionClose != null)
            {
                await clientSessionClose(this, sessionKey);
            }

            ISeverClient[] clients;
            lock (TcpClients)
            {
                clients = TcpClients.ToArray();
            }
            foreach (var client in clients)
            {
                if (client.SessionKey == sessionKey)
                {
                    client.Dispose();
                    CloseClient(sessionKey);
                    break;
                }
            }
        }

        /// <summary>
        /// Sends are not awaited and the list is snapshotted under the lock; exceptions from the
        /// send tasks are not caught here.
        /// </summary>
        public void WriteToAllClients(byte[] data, int offset, int count)
        {
            ISeverClient[] clients;
            lock (TcpClients)
            {
                clients = TcpClients.ToArray();
            }
            // Each listed client is sent to, including disposed ones not yet purged.
            foreach (var client in clients)
            {
                try
                {
                    WriteBytesAsync(client.SessionKey, data, offset, count);
                }
                catch
                {
                }
            }
        }
    }
}

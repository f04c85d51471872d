/*
 * Abstract TCP server that keeps a locked list of client wrappers and caps how many live clients
 * it holds on each accept. With TimedRefresh, a background thread wakes every 60 seconds. If there
 * are no live clients and no accept within 60 seconds, it restarts the listener; otherwise it can
 * drop clients that have received nothing for 60 seconds. Incoming data and session closes are
 * routed to the client with the matching session key. Subclasses supply listening, sending,
 * closing a session and shutting down the listener, and must call the routing methods from their
 * socket events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System.Threading;
using System.Net;

namespace TcpSocket
{
    /// <summary>
    /// 基类
    /// Socket服务端
    /// </summary>
    public abstract class BaseTcpSocketServer : ISocketServer
    {
        //客户端最长响应数据的时间
        private const int ClientReceiveDataTimeOut = 60000;
        //Tcp连接的端口地址
        protected readonly int LocalPort;
        //Tcp连接的IP地址
        protected readonly string LocalIp;

        //上一个来访的Tcp客户端的时间
        public DateTime LastAccpetClientTime { get; private set; } = DateTime.Now;

        //是否定时刷新监听端口
        public readonly bool TimedRefresh;

        //最大客户端连接数量
        public int MaxTcpClientCount { get; set; } = 5;

        //TcpClient 是否已经释放
        protected bool haveDisposed { get; private set; } = false;

        //Tcp连接端口对象
        protected readonly System.Net.IPAddress iPAddress;

        //当前已经连接的从端的链表
        protected List<ISeverClient> TcpClients { get; } = new List<ISeverClient>();

        //依据刷新时间抽取客户端的线程
        private Thread checkClientsThread;

        //重启端口监听的锁
        private object reStartListenLocker = new object();

        /// <summary>
        /// 获取构造函数
        /// </summary>
        /// <param name="localIp">Tcp连接的IP地址</param>
        /// <param name="localPort">Tcp连接的端口地址</param>
        /// <param name="timerRefresh">是否定时刷新监听接口监听端口</param>
        public BaseTcpSocketServer(string localIp, int localPort, bool timerRefresh)
        {
            // IPAddress.Parse throws FormatException for an invalid address, so a bad localIp
            // fails construction before anything listens.
            TimedRefresh = timerRefresh;
            LocalPort = localPort;
            LocalIp = localIp;
            iPAddress = System.Net.IPAddress.Parse(localIp);
        }

        /// <summary>
        /// 停止连接
        /// </summary>
        public virtual void Stop()
        {
            // The flag is set first, so a repeated Stop returns at once, and the check thread
            // leaves its loop after its current sleep.
            if (haveDisposed) return;
            haveDisposed = true;
            disposeSeverAndClients();
            // The list is cleared without raising ClientRemoveEvent for the clients it held.
            TcpClients.Clear();
            InitiativeDisConnectClientsEvent = null;
            AcceptNewClientEvent = null;
            ClientRemoveEvent = null;
        }

        /// <summary>
        /// Returns the listen outcome; Start continues only when IsSuccess is true.
        /// </summary>
        protected abstract CommonExecuteResult StartListen();

        /// <summary>
        /// 服务端发送数据
        /// </summary>
        public abstract Task<CommonExecuteResult> WriteBytesAsync(string sessionKey, byte[] Content, int offset, int count);

        //关闭客户端会话
        protected abstract void CloseClient(string key);

        //释放本地连接端口
        private void disposeSeverAndClients()
        {
            // The listener goes first: a client that dials again as its session closes is refused.
            DisposeSever();
            foreach (var item in TcpClients.ToArray())
            {
                item.Dispose();
            }
        }
        //释放本地监听端口
        protected abstract void DisposeSever();

        /// <summary>
        /// 断开客户端的时间函数
        /// 可利用此方法实现延长断开时间
        /// </summary>
        public Func<BaseTcpSocketServer, DisConnectClientArgs, Task> InitiativeDisConnectClientsEvent { get; set; } = null;

        //信息交互事件
        public Action<string, bool> MsgBroadCast { get; set; } = null;
        /// <summary>
        /// 有新的客户端连接时发生
        /// </summary>
        public Func<BaseTcpSocketServer, ISeverClient, Task> AcceptNewClientEvent { get; set; } = null;
        /// <summary>
        /// 有客户端被移除时发生
        /// </summary>
        public Func<BaseTcpSocketServer, ISeverClient, Task> ClientRemoveEvent { get; set; } = null;

        /// <summary>
        /// 服务端重新开始监听端口时的通知
        /// 可用于延长重启动端口的时间
        /// </summary>
        public Func<BaseTcpSocketServer, DisConnectArgs, Task> OnSeverReStartListen { get; set; } = null;
        /// <summary>
        /// 开启与客户端链接的Tcp端口
        /// </summary>
        /// <returns>开启端口的结果</returns>
        public CommonExecuteResult Start()
        {
            // A failed listen is returned as it is, without starting the check thread or
            // broadcasting.
            var listenResult = StartListen();
            if (!listenResult.IsSuccess) return listenResult;

            if (TimedRefresh) StartCheckClientsCountThread();//定时检查客户端是否可用
            MsgBroadCast?.Invoke(FormatHelper.GetWord("WaitForClient"), false);
            return listenResult;
        }

        //开启检查客户端线程
        private void StartCheckClientsCountThread()
        {
            // As a background thread it does not keep the process alive on exit.
            checkClientsThread = new Thread(checkClientsThreadCallBack)
            { IsBackground = true };
            checkClientsThread.Start();
        }

        /// <summary>
        /// Async void: an exception thrown after an await cannot be caught by a caller, so the
        /// handlers' exceptions are broadcast here.
        /// </summary>
        private async void checkClientsThreadCallBack()
        {
            while (!haveDisposed)
            {
                // The thread sleeps before each check, so the first check comes 60 seconds after
                // Start, and Stop can take up to that long to end the loop.
                Thread.Sleep(ClientReceiveDataTimeOut);//每60s执行一次检查
                int liveClientCount = 0;
                lock (TcpClients)
                {
                    // Counted under the lock, because AddNewTcpClient changes the list from other
                    // threads.
                    liveClientCount = TcpClients.Count(s => !s.HaveDisposed);
                }
                // Example: with no live client and the last accept 90 seconds ago, the listener is
                // restarted. A single live client, or an accept 30 seconds ago, leads to the
                // idle-client branch instead.
                if (liveClientCount < 1 && (DateTime.Now - LastAccpetClientTime).TotalMilliseconds > ClientReceiveDataTimeOut)
                {
                    MsgBroadCast?.Invoke(FormatHelper.GetFormatString("NotClientConnectAndReStartListen", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), true);


                    DisConnectArgs args = new DisConnectArgs();
                    var reStartCall = OnSeverReStartListen;
                    // The handler can set CancelReConnect to skip the restart. If it throws, the
                    // message is broadcast and the restart still goes ahead unless it was
                    // cancelled.
                    if (reStartCall != null) { try { await reStartCall(this, args); } catch (Exception ex) { risMsgBroadCast(ex.Message, true); } }
                    if (!args.CancelReConnect) reNewTcpListenerAndStartListen();
                }
                else
                {
                    var disConnectClientsCall = InitiativeDisConnectClientsEvent;
                    if (disConnectClientsCall != null)
                    {
                        bool existTimeOutClient = false;
                        lock (TcpClients)
                        {
                            // Disposed clients still in the list are checked too, since they leave
                            // it only when AddNewTcpClient sweeps it.
                            existTimeOutClient = TcpClients.Exists(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut);
                        }

                        if (existTimeOutClient)
                        {
                            var disConnectArgs = new DisConnectClientArgs();
                            try { await disConnectClientsCall(this, disConnectArgs); } catch (Exception ex) { risMsgBroadCast(ex.Message, true); }
                            // haveDisposed is checked again because Stop may have run while the
                            // handler was awaited.
                            if (!haveDisposed && !disConnectArgs.CancelReConnect) disposeLongTimeNoResponeClients();
                        }
                    }
                }
            }
        }

        internal void reNewTcpListenerAndStartListen()
        {
            // TryEnter makes a restart that is already in progress skip this one instead of
            // waiting for it. The StartListen result is not checked here.
            if (Monitor.TryEnter(reStartListenLocker))
            {
                disposeSeverAndClients();
                StartListen();
                Monitor.Exit(reStartListenLocker);
            }
        }

        /// <summary>
        /// 断开长时间没有数据的客户端
        /// </summary>
        /// <param name="excludeIps">不需要断开的IP地址</param>
        public void DisposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            if (haveDisposed) return;
            else disposeLongTimeNoResponeClients(excludeIps);
        }
        private void disposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            // The capacity is only an initial size hint.
            List<string> timedOutClientInfos = new List<string>(MaxTcpClientCount);
            lock (TcpClients)
            {
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    // Excluded addresses are compared to the client's Ip as exact strings.
                    if (excludeIps.Contains(TcpClients[i].Ip)) continue;
                    if ((DateTime.Now - TcpClients[i].LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut)
                    {
                        timedOutClientInfos.Add(TcpClients[i].InterfaceInfo);
                        // Disposing does not remove the client from the list; AddNewTcpClient
                        // sweeps it out later.
                        TcpClients[i].Dispose();
                    }
                }
            }
            if (timedOutClientInfos.Count > 0)
            {
                // The message lists the timed-out clients' InterfaceInfo, one per line, followed
                // by the localized notice.
                MsgBroadCast?.Invoke(string.Join("\r\n", timedOutClientInfos) + "\r\n" + FormatHelper.GetWord("TheseClienNoDataReceiveAndBreak"), true);
            }
        }

        protected void risMsgBroadCast(string msg, bool isException)
        {
            this.MsgBroadCast?.Invoke(msg, isException);
        }

        /// <summary>
        /// 增加新的具备会话能力的客户端
        /// </summary>
        /// <param name="tcpClient"></param>
        internal async Task AddNewTcpClient(ISeverClient tcpClient)
        {
            // The accept time is stamped before the limit check; the check thread's restart test
            // reads it.
            this.LastAccpetClientTime = DateTime.Now;

            this.MsgBroadCast?.Invoke(FormatHelper.GetFormatString("RemoteClientOnLineFormat", tcpClient.InterfaceInfo), true);

            lock (TcpClients)
            {
                // At the limit, a live client with the same Ip is dropped first. Otherwise the
                // live client that has gone longest without receiving is dropped: ordering by
                // elapsed time puts it last. Example: with 5 as the limit, five live clients and a
                // new one from an Ip already present, that earlier client is disposed.
                if (TcpClients.Count(s => !s.HaveDisposed) >= MaxTcpClientCount)
                {
                    bool haveRemovedSameIpClient = false;
                    for (int i = 0; i < TcpClients.Count; i++)
                    {
                        if (!TcpClients[i].HaveDisposed && TcpClients[i].Ip == tcpClient.Ip)
                        {
                            TcpClients[i].Dispose();
                            haveRemovedSameIpClient = true;
                            break;
                        }
                    }
                    //为了安全
                    if (!haveRemovedSameIpClient)
                    {
                        var client = TcpClients.Where(s => !s.HaveDisposed).OrderBy(s => DateTime.Now - s.LastReceiveDataTime).Last();
                        client.Dispose();
                    }
                }

                // Every disposed client is removed and announced through ClientRemoveEvent, whose
                // task is not awaited inside the lock. The index advances only when nothing was
                // removed at that position.
                for (int i = 0; i < TcpClients.Count;)
                {
                    if (TcpClients[i].HaveDisposed)
                    {
                        ClientRemoveEvent?.Invoke(this, TcpClients[i]);
                        TcpClients.RemoveAt(i);
                        continue;
                    }
                    i++;
                }

                // The new client is added after the sweep, so it is never removed in the same
                // call.
                TcpClients.Add(tcpClient);
            }
            var acceptCall = this.AcceptNewClientEvent;
            // The accept handler runs after the lock is released and is awaited.
            if (acceptCall != null) await acceptCall(this, tcpClient);
        }

        /// <summary>
        /// 主动重启开启监听
        /// </summary>
        public void ReStartListen()
        {
            if (haveDisposed) return;
            else reNewTcpListenerAndStartListen();
        }

        /// <summary>
        /// 将收到的数据交给对应会话的客户端
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public async Task OnSessionDataReceived(string sessionKey, byte[] data, int offset, int count)
        {
            ISeverClient[] clients;
            lock (TcpClients)
            {
                // A snapshot lets the awaited processing run outside the lock without being
                // disturbed by list changes.
                clients = TcpClients.ToArray();
            }
            foreach (var client in clients)
            {
                if (client.SessionKey == sessionKey)
                {
                    // Only the first client with the key is considered, and only a
                    // BaseServerClient receives the data.
                    if (client is BaseServerClient serverClient)
                    {
                        await serverClient.ProcessBuffer(data, offset, count);
                    }
                    break;
                }
            }
        }

        //客户端关闭时的通知
        internal Func<BaseTcpSocketServer, string, Task> OnClientClose { get; set; }

        /// <summary>
        /// 会话关闭时释放对应的客户端
        /// </summary>
        /// <param name="sessionKey"></param>
        public async Task OnSessionClosed(string sessionKey)
        {
            var closeCall = OnClientClose;
            // The close notification is awaited before the client is disposed.
            if (closeCall != null) await closeCall(this, sessionKey);
            ISeverClient[] clients;
            lock (TcpClients)
            {
                clients = TcpClients.ToArray();
            }
            foreach (var client in clients)
            {
                if (client.SessionKey == sessionKey)
                {
                    // Disposing raises the client's invalid event first; the session is then
                    // closed by key. When no client matches, CloseClient is not called.
                    client.Dispose();
                    CloseClient(sessionKey);
                    break;
                }
            }
        }

        /// <summary>
        /// 向所有客户端发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void WriteToAllClients(byte[] data, int offset, int count)
        {
            // A copy is taken under the lock; the sends are not awaited, so the catch covers
            // only errors thrown synchronously.
            ISeverClient[] clients;
            lock (TcpClients)
            {
                clients = TcpClients.ToArray();
            }
            foreach (var item in clients)
            {
                try
                {
                    // Each returned task is discarded. This class's subclass handles a failed send
                    // inside WriteBytesAsync by closing that session.
                    WriteBytesAsync(item.SessionKey, data, offset, count);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Shared result with the "PortHaveClosed" message, returned by sends after Stop.
        /// </summary>
        protected static CommonExecuteResult connectionHaveClosedRes = new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("PortHaveClosed"));
    }
}

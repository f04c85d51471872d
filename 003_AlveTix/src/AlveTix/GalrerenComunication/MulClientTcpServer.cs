/*
 * Runs a TCP server on one local IPv4 address and port that accepts many clients, wraps each in a
 * MyTcpClient and keeps them in TcpClients under a lock. Start validates the port and address and
 * arms one asynchronous accept. Each AcceptClientCallBack adds the client and then arms the next
 * accept, so only one accept is pending at a time. When TimedRefresh is set, a background thread
 * wakes every 60 seconds. It rebuilds the listener when no client is live, or it disposes clients
 * that have been idle too long. Stop ends everything and clears all event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using QuariLor;
using AlveTix.GalrerenComunication.Tcp;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 创建一个端口服务器,接受多个TCP客户端连接
    /// </summary>
    public sealed class MulClientTcpServer
    {





        /// <summary>
        /// Raised by the monitor thread when any listed client has received nothing for at least
        /// ClientReceiveDataTimeOut; setting CancelReConnect in a handler keeps those clients.
        /// </summary>
        public event Action<MulClientTcpServer, DisConnectClientArgs> InitiativeDisConnectClientsEvent;
        /// <summary>
        /// 新客户端接入时引发
        /// </summary>
        public event Action<MulClientTcpServer, MyTcpClient> AcceptNewClientEvent;

        /// <summary>
        /// Raised for each disposed client when it is pruned from TcpClients, which happens only
        /// while a new client is being added.
        /// </summary>
        public event Action<MulClientTcpServer, MyTcpClient> ClientRemoveEvent;


        /// <summary>
        /// 获取本地IP
        /// </summary>
        public readonly string LocalIP;
        /// <summary>
        /// 获取本地侦听端口
        /// </summary>
        public readonly int LocalPort;


        /// <summary>
        /// 一段时间内没有等到客户端,强制断线重连 等待超时时间
        /// </summary>
        const int ClientReceiveDataTimeOut = 1000 * 60;
        /// <summary>
        /// Decides whether a successful Start launches the 60-second monitor thread.
        /// </summary>
        public readonly bool TimedRefresh;

        /// <summary>
        /// Null before the first listen and after disposeTcpListener; the accept callback compares
        /// its AsyncState against this field to ignore callbacks from a listener that has since
        /// been replaced.
        /// </summary>
        private TcpListener Tcplistener = null;
        /// <summary>
        /// Parsed from LocalIP in Start and used whenever a listener is (re)created.
        /// </summary>
        private IPAddress ip;
        /// <summary>
        /// 侦听器锁对象
        /// </summary>
        private readonly string TcpListenerKey;
        /// <summary>
        /// Both flags are only passed on to each MyTcpClient constructor.
        /// </summary>
        private readonly bool TcpClientUseIOThread;
        private readonly bool TcpClientUseThreadPool;//用于提高客户端分配速度
        /// <summary>
        /// Disposes clients idle for at least 60 seconds except those whose Ip is listed; does
        /// nothing after Stop.
        /// </summary>
        public void DisposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            if (haveDisposed == true)
                return;
            disposeLongTimeNoResponeClients(excludeIps);

        }
        /// <summary>
        /// Holds the monitoring loop thread started by StartCheckClientsCountThread, not an accept
        /// thread; Stop aborts it.
        /// </summary>
        private Thread acceptClientThread = null;


        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while clients are added
        /// or removed.
        /// </summary>
        public MyTcpClient[] GetTcpClients()
        {
            MyTcpClient[] s;
            lock (TcpClients)
                s = TcpClients.ToArray();
            return s;
        }

        /// <summary>
        /// Disposed clients stay in the list until the next accept prunes them, so only entries
        /// with HaveDisposed false are counted.
        /// </summary>
        public int UnDisposedClientsCount
        {
            get
            {
                lock (TcpClients)
                    return TcpClients.Count(s => s.HaveDisposed == false);
            }
        }
        /// <summary>
        /// 消息广播
        /// </summary>
        public event Action<string, bool> MsgBroadCast;
        /// <summary>
        /// Set only after the first listen succeeds, so a repeated Start returns success without
        /// listening again, while a failed Start can be retried.
        /// </summary>
        private bool haveStarted = false;

        /// <summary>
        /// When a new client arrives and the list already holds this many entries (disposed ones
        /// included), one existing client is disposed first.
        /// </summary>
        public int MaxTcpClientCount
        {
            get;
            set;
        } = 5;
        /// <summary>
        /// True while reNewTcpListenerAndStartListen rebuilds the listener; accept callbacks that
        /// fire during the rebuild, such as those from the stopped listener, return at once.
        /// </summary>
        private bool refreshing
        {
            get;
            set;
        } = false;
        private readonly List<MyTcpClient> TcpClients = new List<MyTcpClient>();
        /// <summary>
        /// Starts at construction time and is updated on every accept; the monitor thread compares
        /// it with ClientReceiveDataTimeOut to decide on a restart.
        /// </summary>
        public DateTime LastAccpetClientTime
        {
            get;
            private set;
        } = DateTime.Now;
        /// <summary>
        /// A single instance that every tcpListenterLoopListen call returns, so each call
        /// overwrites the IsSuccess and InnerException seen by the previous caller.
        /// </summary>
        QuariLor.CommonExecuteResult lopres = new QuariLor.CommonExecuteResult();
        /// <summary>
        /// 侦听Tcp客户端连接请求,侦听一次
        /// </summary>
        /// <returns></returns>
        private QuariLor.CommonExecuteResult tcpListenterLoopListen()
        {
            // IsSuccess is reset to false first, so every early exit reports failure.
            QuariLor.CommonExecuteResult result = lopres;
            result.IsSuccess = false;
            if (haveDisposed)
            {
                result.InnerException = new Exception("对象已释放");
                return result;
            }
            // Holding the same lock as disposeTcpListener and EndAcceptTcpClient keeps the
            // listener from being replaced or torn down while an accept is armed.
            lock (TcpListenerKey)
            {
                if (Tcplistener == null)
                {
                    Tcplistener = new TcpListener(ip, LocalPort);
                }
                try
                {
                    // Runs on every re-arm; calling Start on a listener that is already active has
                    // no effect. A failure here is only broadcast, and the BeginAcceptTcpClient
                    // below then fails and carries the error into the result.
                    Tcplistener.Start();
                }
                catch (SocketException sockex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},SocketException,发生在Start()", sockex.Message), true);
                }
                try
                {
                    // The listener instance is passed as state so the callback can tell whether it
                    // still belongs to the current listener.
                    Tcplistener.BeginAcceptTcpClient(new AsyncCallback(AcceptClientCallBack), Tcplistener);
                    result.IsSuccess = true;
                    return result;
                }
                catch (SocketException sockex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},SocketException,发生在Start()", sockex.Message), true);
                    result.InnerException = sockex;
                    return result;
                }
                catch (Exception ex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},发生在Start()", ex.Message), true);
                    result.InnerException = ex;
                    return result;
                }
            }
        }
        /// <summary>
        /// 客户端接入
        /// </summary> 
        /// <param name="iar"></param>
        private void AcceptClientCallBack(IAsyncResult iar)
        {
            // These early returns do not re-arm the accept; during a rebuild,
            // reNewTcpListenerAndStartListen arms the new listener itself.
            if (this.haveDisposed == true)
            {
                return;
            }
            if (refreshing == true)//重启中
            {
                return;
            }
            if (Tcplistener == null)
            {
                return;
            }
            TcpClient tcpclient = null;
            try
            {
                lock (TcpListenerKey)
                {
                    TcpListener listener = iar.AsyncState as TcpListener;
                    // A stale callback from a replaced listener is dropped, because the new
                    // listener already has its own accept pending.
                    if (listener != Tcplistener)
                        return;
                    // Throws if the listener was stopped under this pending accept; the catch then
                    // rebuilds the listener unless the server has been stopped.
                    tcpclient = listener.EndAcceptTcpClient(iar);
                }
            }
            catch (Exception ex)
            {
                if (haveDisposed == false)
                {
                    // Does nothing if a rebuild is already running, because
                    // reNewTcpListenerAndStartListen only proceeds when it obtains its lock
                    // without waiting.
                    reNewTcpListenerAndStartListen();
                    MsgBroadCast?.Invoke("重新启动监听，" + ex.Message, true);
                }
                return;
            }
            try
            {
                // Errors while adding a client are only broadcast, so the accept loop below still
                // continues.
                AddNewTcpClient(tcpclient);
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, true);
            }
            if (haveDisposed == true)
                return;
            // Re-arms the accept for the next client.
            if (Tcplistener != null)
                tcpListenterLoopListen();
        }

        /// <summary>
        /// 添加一个客户端连接
        /// </summary>
        /// <param name="Tcpclient"></param>
        private void AddNewTcpClient(TcpClient Tcpclient)
        {
            // Updated before anything can fail, so a client that is dropped because its read could
            // not begin still counts as a recent accept for the monitor.
            LastAccpetClientTime = System.DateTime.Now;
            string clientInfo = Tcpclient.Client.RemoteEndPoint.ToString();//获取客户端信息
            MsgBroadCast?.Invoke(string.Format("远程客户端{0}上线，网络已连接。", clientInfo), true);
            MyTcpClient cli = new MyTcpClient(Tcpclient, TcpClientUseIOThread, TcpClientUseThreadPool);
            cli.MsgBroadCast = (msg, s, isEx) =>
            {
                if (MsgBroadCast != null)
                {
                    MsgBroadCast(msg, isEx);
                }
            };
            // If reading cannot begin, the client is never added or announced; a thread start
            // failure additionally forces a garbage collection.
            MyTcpClient.BeginReadResult res = cli.NewClientBeginRead();
            if (res.IsSuccess == false)
            {
                if (res.IsThreadStartException == true)
                    System.GC.Collect();
                return;
            }
            lock (TcpClients)//处理同一IP
            {
                // Eviction example with MaxTcpClientCount 5 and five entries: if one entry has the
                // same Ip as the newcomer, that entry is disposed. Otherwise the entry with the
                // longest time since LastReceiveDataTime is disposed, because OrderBy sorts idle
                // time ascending and Last takes the largest.
                if (TcpClients.Count >= MaxTcpClientCount)
                {
                    bool process = false;
                    for (int j = 0; j < TcpClients.Count; j++)
                    {
                        if (TcpClients[j].Ip == cli.Ip)
                        {
                            TcpClients[j].Dispose();
                            process = true;
                            break;
                        }
                    }
                    if (process == false)
                    {
                        MyTcpClient outtimeclient = TcpClients.OrderBy(s => DateTime.Now - s.LastReceiveDataTime).Last();
                        outtimeclient.Dispose();
                    }
                }
                // Prunes disposed entries, including any just evicted, and raises
                // ClientRemoveEvent for each. The i-- keeps the element that shifts into index i
                // after RemoveAt from being skipped.
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    if (TcpClients[i].HaveDisposed == true)
                    {
                        ClientRemoveEvent?.Invoke(this, TcpClients[i]);
                        TcpClients.RemoveAt(i);
                        i--;
                    }
                }
                TcpClients.Add(cli);
            }
            // Raised after the lock is released, so handlers can call GetTcpClients or
            // UnDisposedClientsCount without blocking on TcpClients.
            AcceptNewClientEvent?.Invoke(this, cli);
        }



        /// <summary>
        /// Raised by the monitor thread before it rebuilds an idle listener; a handler that sets
        /// CancelReConnect skips the rebuild for that round.
        /// </summary>
        public event Action<MulClientTcpServer, DisConnectArgs> OnSeverReStartListen;
        private bool haveDisposed = false;
        /// <summary>
        /// 启动超时监控线程
        /// </summary>
        private void StartCheckClientsCountThread()
        {
            acceptClientThread = new Thread(acceptClientThreadCallBack);
            acceptClientThread.IsBackground = true;
            acceptClientThread.Start();
        }

        /// <summary>
        /// Each round sleeps 60 seconds first. Example: with zero live clients and the last accept
        /// 90 seconds ago, the listener is rebuilt. Otherwise idle clients are checked, but only
        /// when InitiativeDisConnectClientsEvent has a subscriber; without one, idle clients are
        /// never disposed here.
        /// </summary>
        private void acceptClientThreadCallBack()
        {
            while (haveDisposed == false)
            {
                System.Threading.Thread.Sleep(ClientReceiveDataTimeOut);

                int clientCount = 0;
                lock (TcpClients)
                    clientCount = TcpClients.Count(s => s.HaveDisposed == false);
                if (clientCount < 1 && (DateTime.Now - LastAccpetClientTime).TotalMilliseconds > ClientReceiveDataTimeOut)
                {
                    MsgBroadCast?.Invoke("一段时间后没有等到客户端，将重启监听", true);
                    DisConnectArgs args = new DisConnectArgs();
                    OnSeverReStartListen?.Invoke(this, args);
                    if (args.CancelReConnect == false)
                        reNewTcpListenerAndStartListen();
                }
                else
                {
                    if (InitiativeDisConnectClientsEvent != null)
                    {
                        bool havetimeout = false;
                        lock (TcpClients)
                            havetimeout = TcpClients.Exists(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut);
                        if (havetimeout)
                        {
                            DisConnectClientArgs args = new DisConnectClientArgs();
                            InitiativeDisConnectClientsEvent(this, args);
                            // Checks haveDisposed again because the handler may have called Stop.
                            if (haveDisposed == false)
                                if (args.CancelReConnect == false)
                                    disposeLongTimeNoResponeClients();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重启服务器
        /// </summary>
        readonly object reNewTcpListenerKey = new object();

        /// <summary>
        /// Concurrent callers do not wait: only the one that obtains the lock rebuilds, and the
        /// others return. disposeTcpListener also disposes every client, so a rebuild disconnects
        /// everyone before a fresh listener is armed.
        /// </summary>
        private void reNewTcpListenerAndStartListen()
        {
            if (Monitor.TryEnter(reNewTcpListenerKey))
            {
                refreshing = true;
                disposeTcpListener();
                tcpListenterLoopListen();
                refreshing = false;
                Monitor.Exit(reNewTcpListenerKey);
            }
        }

        /// <summary>
        /// Returns false only after Stop; true means a rebuild was requested, not that it ran or
        /// succeeded, since a rebuild already in progress makes this call do nothing.
        /// </summary>
        public bool ReStartListen()
        {
            if (haveDisposed)
                return false;
            reNewTcpListenerAndStartListen();
            return true;
        }

        /// <summary>
        /// 释放一段时间没有交互的客户端
        /// </summary>
        private void disposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            // The capacity is only a size hint; the list grows past it if needed.
            List<string> cliitf = new List<string>(MaxTcpClientCount);
            lock (TcpClients)
            {
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    // Exclusion needs an exact string match on the client's Ip.
                    if (excludeIps.Contains(TcpClients[i].Ip))
                        continue;
                    if ((DateTime.Now - TcpClients[i].LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut)
                    {
                        // The disposed client stays in TcpClients until the next accept prunes it.
                        cliitf.Add(TcpClients[i].InterfaceInfo);
                        TcpClients[i].Dispose();
                    }
                }
            }
            if (cliitf.Count > 0)
            {

                // All disposed clients are reported in one message, one interface per line.
                MsgBroadCast?.Invoke(string.Join("\r\n", cliitf) + "\r\n以上客户端一段时间没有数据交互，断开连接", true);
            }
        }


        readonly object disposedObj = new object();
        /// <summary>
        /// 释放TCP监听服务器
        /// </summary>
        public void Stop()
        {
            // A concurrent Stop returns at once instead of waiting, and a later Stop sees
            // haveDisposed and does nothing.
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposedObj);
                }
                else
                {
                    haveDisposed = true;
                    if (acceptClientThread != null)
                    {
                        try
                        {
                            acceptClientThread.Abort();
                        }
                        catch
                        { }
                    }
                    // MsgBroadCast is cleared only after disposeTcpListener, so its release
                    // message still reaches subscribers.
                    AcceptNewClientEvent = null;
                    disposeTcpListener();//释放端口

                    //清除事件绑定
                    MsgBroadCast = null;
                    InitiativeDisConnectClientsEvent = null;
                    OnSeverReStartListen = null;
                    ClientRemoveEvent = null;
                    Monitor.Exit(disposedObj);
                }
            }
        }

        /// <summary>
        /// 释放本地端口
        /// </summary>
        private void disposeTcpListener()
        {
            // Each teardown step has its own try so one failing call does not skip the rest;
            // nulling the field makes the next listen create a fresh TcpListener. All clients are
            // then disposed but left in the list.
            lock (TcpListenerKey)
            {
                if (Tcplistener != null)
                {
                    try
                    {
                        Tcplistener.Stop();
                    }
                    catch
                    { }
                    try
                    {
                        Tcplistener.Server.Disconnect(false);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Tcplistener.Server.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                    }
                    try
                    {
                        Tcplistener.Server.Close(0);
                    }
                    catch
                    { }
                    try
                    {
                        Tcplistener.Server.Dispose();
                    }
                    catch
                    { }
                    Tcplistener = null;

                }
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    TcpClients[i].Dispose();
                }
            }
            MsgBroadCast?.Invoke("释放本地端口，网络已断开。", true);
        }
        /// <summary>
        /// Opens nothing; IPAddress parsing and listening wait for Start. The Guid makes
        /// TcpListenerKey unique to this instance, so no other server shares its lock.
        /// </summary>
        public MulClientTcpServer(string LocalIP, int LocalPort, bool timerRefresh, bool tcpClientUseIOThread, bool tcpClientUseThreadPool)
        {
            this.TcpClientUseIOThread = tcpClientUseIOThread;
            this.TcpClientUseThreadPool = tcpClientUseThreadPool;
            TcpListenerKey = ip?.ToString() + ":" + LocalPort.ToString() + System.Guid.NewGuid().ToString();
            this.LocalIP = LocalIP;
            this.LocalPort = LocalPort;
            TimedRefresh = timerRefresh;
        }

        /// <summary>
        /// 开始侦听本机上的连接
        /// </summary>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult Start()
        {
            // A fresh result for each call, unlike the shared one used by tcpListenterLoopListen.
            CommonExecuteResult result = new CommonExecuteResult();
            if (haveStarted)
            {
                result.IsSuccess = true;
                return result;
            }
            // Rejects the port if any active TCP listener on any address already uses it; the port
            // is not reserved between this check and the listen.
            if (!IsPortCanUse(LocalPort))
            {
                MsgBroadCast?.Invoke("端口被占用", false);
                result.InnerException = new Exception("端口被占用");
                return result;
            }
            // LocalIP must match exactly one of the IPv4 strings returned by ListAllLocalIP.
            if (!ListAllLocalIP().Contains(LocalIP))
            {
                MsgBroadCast?.Invoke("本地IP设置无效", false);
                result.InnerException = new Exception("本地IP设置无效");
                return result;
            }
            try
            {
                ip = IPAddress.Parse(LocalIP);
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, true);
                result.InnerException = ex;
                return result;
            }
            MsgBroadCast?.Invoke("等待客户端", false);
            var res = tcpListenterLoopListen();

            if (res.IsSuccess)
            { //启动定时监控组件断开超时连接
                // The monitor thread starts only after a successful first listen and only once,
                // because haveStarted blocks later Start calls.
                haveStarted = true;
                if (TimedRefresh == true)
                    StartCheckClientsCountThread();
                result.IsSuccess = true;
                return result;
            }
            else
            {
                result.InnerException = res.InnerException;
                return result;
            }
        }

        /// <summary>
        /// 返回本机所有IP
        /// </summary>
        /// <returns></returns>
        public static List<string> ListAllLocalIP()
        {
            // Resolves the machine's own host name through DNS and keeps only the IPv4
            // (InterNetwork) addresses, as strings.
            List<string> list = new List<string>();
            IPAddress[] addrs = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress addr in addrs)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork)
                    list.Add(addr.ToString());
            }
            return list;
        }
        /// <summary>
        /// 检测端口是否可用
        /// </summary>
        /// <param name="LocalPort"></param>
        /// <returns></returns>
        public static bool IsPortCanUse(int LocalPort)
        {
            // Compares ports only, so a listener on any local address makes the port count as
            // taken.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();
            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == LocalPort)
                    return false;
            }
            return true;
        }


    }
}

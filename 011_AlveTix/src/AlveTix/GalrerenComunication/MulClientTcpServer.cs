/*
 * Listens for TCP connections on one local IPv4 address and keeps the accepted ones as MyTcpClient
 * wrappers, capped at MaxTcpClientCount. Start validates the port and address, then posts a single
 * asynchronous accept. Each accept callback wraps the client, adds it to the list and posts the
 * next accept. An optional background thread wakes once per timeout period. It rebuilds the
 * listener when no live client has arrived, or drops silent clients, after raising a cancellable
 * event. The client list has its own lock and the listener is guarded by TcpListenerKey. Stop ends
 * the server for good.
 */
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 一个接口监听多个客户端的服务端
    /// </summary>
    public sealed class MulClientTcpServer
    {
        #region 开放属性


        /// <summary>
        /// 本地端IP
        /// </summary>
        public readonly string LocalIP;

        /// <summary>
        /// 监听端口号
        /// </summary>
        public readonly int LocalPort;

        /// <summary>
        /// 客户端收发数据超时时间   单位：毫秒   注：1000==1s 默认1分钟
        /// </summary>
        private const int ClientReceiveDataTimeOut = 60000;

        /// <summary>
        /// 是否开启定时刷新，定时器一分钟检查一次客户端发送数据超时出现异常的客户端（四种情况：1.三十秒内没有发送数据，则最少过六十秒内发送数据才视为超时客户端，2.接收、发送数据时接口可用， 但当前时刻失去可用属性则视为超时客户端，3.客户端主动连接退出接口，则直接释放客户端， 4.客户端拒绝连接退出接口，同第二种情况）
        /// </summary>
        public readonly bool TimedRefresh;

        #endregion

        #region 私有变量

        /// <summary>
        /// 服务端具体接口
        /// </summary>
        private TcpListener Tcplistener = null;

        /// <summary>
        /// ip实体
        /// </summary>
        private IPAddress ip;

        /// <summary>
        /// 接口名字
        /// </summary>
        private readonly string TcpListenerKey;

        /// <summary>
        /// 是否支持为每个客户端创建一个独立接收线程
        /// </summary>
        private readonly bool TcpClientUseIOThread;

        /// <summary>
        /// 是否支持从线程池获取线程，用以接收数据。
        /// </summary>
        private readonly bool TcpClientUseThreadPool;

        #endregion

        #region 监听端口、接受客户端

        /// <summary>
        /// 最大客户端数量
        /// </summary>
        public int MaxTcpClientCount { get; set; } = 5;

        /// <summary>
        /// 自动刷新进程
        /// </summary>
        private Thread checkClientsThread;

        /// <summary>
        /// 是否在 刷新线程中 刷新接口
        /// </summary>
        private bool refreshing { get; set; } = false;

        /// <summary>
        /// 监听结果
        /// </summary>
        private CommonExecuteResult loopListenResult = new CommonExecuteResult();

        /// <summary>
        /// 楼中客户端
        /// </summary>
        private List<MyTcpClient> TcpClients { get; } = new List<MyTcpClient>();

        /// <summary>
        /// 最近一次接受客户端的时间
        /// </summary>
        public DateTime LastAccpetClientTime { get; private set; } = DateTime.Now;

        #region 主动断开客户端事件（客户端长时间没发送数据->服务端长时间接受不到客户端发送的数据/客户端失去可用属性）

        /// <summary>
        /// 服务端主动断开客户端（服务端长时间没收到客户端发送的数据），主动断开（可取消）事件
        /// </summary>
        public event Action<MulClientTcpServer, DisConnectClientArgs> InitiativeDisConnectClientsEvent;

        #endregion

        #region 丢失监听响应事件（一定时间未收到客户端连接）

        /// <summary>
        /// 主动重启监听（可取消）事件
        /// </summary>
        public event Action<MulClientTcpServer, DisConnectArgs> OnSeverReStartListen;

        #endregion

        #region 接收新的客户端

        /// <summary>
        /// 接口建立后新建TCP客户端
        /// </summary>
        public event Action<MulClientTcpServer, MyTcpClient> AcceptNewClientEvent;

        /// <summary>
        /// 客户端移除引发的事件
        /// </summary>
        public event Action<MulClientTcpServer, MyTcpClient> ClientRemoveEvent;


        /// <summary>
        /// 获取当前收发设备
        /// </summary>
        /// <returns></returns>
        public MyTcpClient[] GetTcpClients()
        {
            MyTcpClient[] array;
            // Copying under the lock gives callers a snapshot they can enumerate while the accept
            // callback and the check thread keep changing the list.
            lock (TcpClients)
            {
                array = TcpClients.ToArray();
            }
            return array;
        }

        /// <summary>
        /// 当前未被释放的客户端数量
        /// </summary>
        public int UnDisposedClientsCount
        {
            get
            {
                lock (TcpClients)
                {
                    // Entries that are disposed but not yet swept out by AddNewTcpClient are
                    // skipped, so this can be smaller than the list length.
                    return TcpClients.Count(s => !s.HaveDisposed);
                }
            }
        }
        #endregion

        #region 未能捕获的客户端与服务端的交互信息

        /// <summary>
        /// 状态信息
        /// </summary>
        public event Action<string, bool> MsgBroadCast;

        #endregion

        #endregion

        #region tcpserver状态属性

        /// <summary>
        /// 是否已经开始，调用start方法将此属性开启
        /// </summary>
        private bool haveStarted = false;

        #endregion

        #region 构造函数

        /// <summary>
        /// Only stores settings; nothing is bound or validated until Start.
        /// </summary>
        public MulClientTcpServer(string LocalIP, int LocalPort, bool timerRefresh, bool tcpClientUseIOThread, bool tcpClientUseThreadPool)
        {
            TcpClientUseIOThread = tcpClientUseIOThread;
            TcpClientUseThreadPool = tcpClientUseThreadPool;
            // The GUID makes this string unique to the instance so it can serve as the lock around
            // the listener; ip has not been assigned yet, so nothing comes before the colon.
            TcpListenerKey = ip?.ToString() + ":" + LocalPort.ToString() + Guid.NewGuid().ToString();
            this.LocalIP = LocalIP;
            this.LocalPort = LocalPort;
            this.TimedRefresh = timerRefresh;
        }
        #endregion 


        #region 启动并(重新)建立监听  为异步方法中obj引用变为null不会引发异常可赋值为null 可参考答案 https://bbs.csdn.net/topics/390084264

        /// <summary>
        /// 开始接受客户端
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult Start()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            #region 检查端口有效性
            // A second call reports success without doing anything once a call has succeeded.
            if (haveStarted)
            {
                res.IsSuccess = true;
                return res;
            }
            // IsPortCanUse rejects the port when any local address already has an active TCP
            // listener on it, not only LocalIP.
            if (!IsPortCanUse(LocalPort))
            {
                MsgBroadCast?.Invoke("端口被占用", false);
                res.InnerException = new Exception("端口被占用");
                return res;
            }
            // The loopback address is always a local address, though host-name resolution does not list it.
            if (LocalIP != IPAddress.Loopback.ToString() && !ListAllLocalIP().Contains(LocalIP))
            {
                MsgBroadCast?.Invoke("本地IP设置无效", false);
                res.InnerException = new Exception("本地IP设置无效");
                return res;
            }
            try
            {
                // By this point LocalIP is loopback or one of the host's IPv4 addresses, so the
                // catch only guards the parse itself.
                ip = IPAddress.Parse(LocalIP);
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, true);
                res.InnerException = ex;
                return res;
            }
            #endregion

            MsgBroadCast?.Invoke("等待客户端", false);
            // The returned object is the shared loopListenResult, which later restarts overwrite,
            // so its fields are read right away.
            CommonExecuteResult listenResult = tcpListenterLoopListen();
            if (listenResult.IsSuccess)
            {
                haveStarted = true;
                if (TimedRefresh)
                {
                    // The check thread starts only on the first success, because any later Start
                    // returns at the haveStarted test before reaching here.
                    StartCheckClientsCountThread();
                }
                res.IsSuccess = true;
                return res;
            }
            else
            {
                // haveStarted stays false, so a later Start repeats every check.
                res.InnerException = listenResult.InnerException;
                return res;
            }
        }
        
        /// <summary>
        /// 启动或重启接口的异步监听
        /// 为异步方法中obj引用变为null不会引发异常可赋值为null 可参考答案 https://bbs.csdn.net/topics/390084264
        /// </summary>
        private CommonExecuteResult tcpListenterLoopListen()
        {
            // Every call resets and returns this one instance instead of creating a new result.
            CommonExecuteResult res = loopListenResult;
            res.IsSuccess = false;
            //如果接口已被释放则退出
            if (haveDisposed)
            {
                // Once Stop has run no listener is created again, and Start then fails with this
                // message.
                res.InnerException = new Exception("对象已释放");
                return res;
            }
            // Creating, starting and posting the accept share one lock with disposeTcpListener and
            // EndAcceptTcpClient, so none of them sees a half-replaced listener.
            lock (TcpListenerKey)
            {
                // A null listener means either the first start or a rebuild in which
                // disposeTcpListener has just dropped the old one, so a fresh listener is bound to
                // ip and LocalPort.
                if (Tcplistener == null)
                {
                    Tcplistener = new TcpListener(ip, LocalPort);
                }
                try
                {
                    // A failure here is only broadcast; BeginAcceptTcpClient below then throws on
                    // a listener that is not listening, and that exception becomes the result.
                    Tcplistener.Start();
                }
                catch (SocketException ex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},SocketException,发生在Start()",ex.Message), true);
                }
                try
                {
                    // The listener itself is passed as the async state so the callback can tell
                    // whether it belongs to the current listener or to one replaced since.
                    Tcplistener.BeginAcceptTcpClient(new AsyncCallback(AcceptClientCallBack), Tcplistener);
                    res.IsSuccess = true;
                    return res;
                }
                catch (SocketException ex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},SocketException,发生在Start()",ex.Message), true);
                    res.InnerException = ex;
                    return res;
                }
                catch (Exception ex)
                {
                    MsgBroadCast?.Invoke(string.Format("{0},发生在Start()",ex.Message), true);
                    res.InnerException = ex;
                    return res;
                }
            }


        }
        #endregion

        #region 接受客户端的回调

        /// <summary>
        /// 异步接受客户端
        /// </summary>
        /// <param name="iar"></param>
        private void AcceptClientCallBack(IAsyncResult iar)
        {
            //如果接口资源已被释放则放弃回调
            if (haveDisposed)
            {
                return;
            }
            //如果定时器处于刷新状态则不进行操作
            if (refreshing)
            {
                // While a rebuild is running, the old listener's callback is dropped;
                // reNewTcpListenerAndStartListen posts the accept for the new listener itself.
                return;
            }
            //获取接口对象,如果不存在则退出
            if (Tcplistener == null)
            {
                return;
            }
            TcpClient tcpClient = null;
            try
            {
                //结束接收过程，返回一个tcpClient对象，如果在此出错，则视为释放tcpListener接口、释放arr数组
                lock (TcpListenerKey)
                {
                    TcpListener listener = iar.AsyncState as TcpListener;
                    // A callback from a replaced listener ends here without accepting or
                    // re-posting, since the current listener already has its own accept
                    // outstanding.
                    if (listener != Tcplistener)
                        return;
                    tcpClient = listener.EndAcceptTcpClient(iar);
                }
            }
            catch (Exception ex)
            {
                if (!haveDisposed)
                {
                    // A failed accept is treated as a broken listener. It is rebuilt, which also
                    // disposes every current client, and the rebuild posts the next accept, so
                    // this path returns without re-listening.
                    reNewTcpListenerAndStartListen();
                    MsgBroadCast?.Invoke("重新启动监听，" + ex.Message, true);
                }
                return;
            }
            //添加客户端
            try
            {
                // A failure while wrapping the client is only reported; listening continues below.
                AddNewTcpClient(tcpClient);
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, true);
            }

            //如果接口仍可用则继续监听
            if (!haveDisposed && Tcplistener != null)
            {
                // Posting the next accept only after this one is handled keeps a single accept
                // pending on the listener.
                tcpListenterLoopListen();
            }
        }
        #endregion

        #region 维护客户端 单独线程刷新客户端可用状态

        /// <summary>
        /// 添加监听客户端
        /// </summary>
        /// <param name="acceptedClient"></param>
        private void AddNewTcpClient(TcpClient acceptedClient)
        {
            // Set before the read is started, so even a connection that fails to start reading
            // counts as recent activity for the check thread's restart test.
            LastAccpetClientTime = DateTime.Now;


            string interfaceInfo = acceptedClient.Client.RemoteEndPoint.ToString();

            MsgBroadCast?.Invoke(string.Format("远程客户端{0}上线，网络已连接。", interfaceInfo), true);
            #region 初始化客户端的tcp通讯模块
            MyTcpClient tcpClient = new MyTcpClient(acceptedClient, TcpClientUseIOThread, TcpClientUseThreadPool);
            //每一个客户端启用单独一个线程监控收发状态
            tcpClient.MsgBroadCast += (msg, s, isEx) =>
            {
                // Client messages are forwarded without the client argument, so server subscribers
                // see only the text and the exception flag.
                MsgBroadCast?.Invoke(msg, isEx);
            };
            // Reading starts before the client joins the list.
            MyTcpClient.BeginReadResult beginReadResult = tcpClient.NewClientBeginRead();
            if (!beginReadResult.IsSuccess)
            {
                if (beginReadResult.IsThreadStartException)
                {
                    // A collection is forced only for a thread-start failure, as BeginReadResult
                    // describes.
                    GC.Collect();
                }
                // On any start failure the connection is neither added to the list nor announced.
                return;
            }
            #endregion

            lock (TcpClients)
            {
                #region 客户端超过5，检查客户端中是否存在相对应的IP客户端，如果有则释放并替换。如果没有则释放时间变长的那个。
                // At the cap, one existing client is disposed to make room, preferring one from
                // the newcomer's IP so that a device that reconnects replaces its own old
                // connection.
                if (TcpClients.Count >= MaxTcpClientCount)
                {
                    bool haveSameIPCient = false;
                    for (int i = 0; i < TcpClients.Count; i++)
                    {
                        // Only the first match is disposed, even if several clients share that IP.
                        if (TcpClients[i].Ip == tcpClient.Ip)
                        {
                            TcpClients[i].Dispose(); 
                            haveSameIPCient = true;
                            break;
                        }
                    }
                    if (!haveSameIPCient)
                    {
                        // Sorting by idle time ascending and taking the last element picks the
                        // client that has received nothing for longest; idle times of 5 s, 40 s
                        // and 12 s select the 40 s one.
                        MyTcpClient disposeTcpClient = TcpClients.OrderBy(s => DateTime.Now - s.LastReceiveDataTime).Last();
                        disposeTcpClient.Dispose();
                    }
                }
                #endregion
                // The sweep removes every disposed entry, including the one just disposed and any
                // that closed or timed out earlier, and raises ClientRemoveEvent for each while
                // the list lock is held; with a cap of 5 and a same-IP match the list goes 5, 4,
                // then 5 after the add.
                int index = 0;
                while (index < TcpClients.Count)
                {
                    if (TcpClients[index].HaveDisposed)
                    {
                        ClientRemoveEvent?.Invoke(this, TcpClients[index]);
                        // The index is not advanced after a removal, because the next entry has
                        // moved into this slot.
                        TcpClients.RemoveAt(index);
                    }
                    else
                        index++;
                }

                TcpClients.Add(tcpClient);
            }
            // Raised after the list lock is released.
            AcceptNewClientEvent?.Invoke(this, tcpClient);
        }

        /// <summary>
        /// 开启定时检查服务端超时客户端（客户端连接、发送、接收数据超时或异常视为超时，断开连接，
        /// 长时间收不到客户端发送的数据则主动断开连接，，每隔60秒检查一次长时间未接受客户端）
        /// </summary>
        private void StartCheckClientsCountThread()
        {
            checkClientsThread = new Thread(new ThreadStart(checkClientsThreadCallBack));
            // As a background thread it does not keep the process alive.
            checkClientsThread.IsBackground = true;
            checkClientsThread.Start();
        }

        /// <summary>
        /// 检查客户端，刷新客户端可用状态
        /// </summary>
        private void checkClientsThreadCallBack()
        {
            while (!haveDisposed)
            {
                // Sleeping first means the first check comes one full timeout after Start, and
                // later checks repeat about once per period plus the time each check takes.
                Thread.Sleep(ClientReceiveDataTimeOut);
                int currCount = 0;
                lock (TcpClients)
                {
                    currCount = TcpClients.Count(s => !s.HaveDisposed);
                }

                // A restart needs both no live client and no accepted connection within the
                // timeout. For example, if the last accept was 65 s before the check, 65000 ms
                // exceeds 60000 and a restart is offered.
                if (currCount < 1 && (DateTime.Now - LastAccpetClientTime).TotalMilliseconds > ClientReceiveDataTimeOut)
                {
                    MsgBroadCast?.Invoke("一段时间后没有等到客户端，将重启监听", true);
                    //重启接口监听
                    DisConnectArgs args = new DisConnectArgs();
                    //如果无人响应重启监听事件，则进行重启监听，无人侦听则重启监听。
                    OnSeverReStartListen?.Invoke(this, args);
                    // Handlers can set CancelReConnect to keep the current listener.
                    if (!args.CancelReConnect)
                    {
                        reNewTcpListenerAndStartListen();
                    }
                }
                else
                {
                    // Idle clients are dropped only when something has subscribed to
                    // InitiativeDisConnectClientsEvent; with no subscriber, silent clients stay
                    // connected.
                    if (InitiativeDisConnectClientsEvent is object)
                    {
                        bool haveTimeoutClient = false;
                        lock (TcpClients)
                        {
                            haveTimeoutClient = TcpClients.Exists(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut);
                        }
                        //如果有超时没有发送数据的客户端断开连接（服务端一定时间接受不到客户端发送的数据）
                        if (haveTimeoutClient)
                        {
                            DisConnectClientArgs disConnectArgs = new DisConnectClientArgs();
                            //检查客户端活动状态调用释放内存
                            //服务端主动断开连接客户端事件
                            InitiativeDisConnectClientsEvent(this, disConnectArgs);
                            // haveDisposed is checked again because a handler may have called
                            // Stop.
                            if (!haveDisposed && !disConnectArgs.CancelReConnect)
                            {
                                // No IPs are excluded, so every client idle for at least the
                                // timeout is disposed; the disposed clients leave the list only at
                                // the next accepted connection.
                                disposeLongTimeNoResponeClients();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 重建监听Tcp接口与主动释放无用客户端

        /// <summary>
        /// 重建监听的锁
        /// </summary>
        private object reNewTcpListenerKey = new object();

        /// <summary>
        /// 重新分配监听口并监听
        /// </summary>
        private void reNewTcpListenerAndStartListen()
        {
            // TryEnter makes a concurrent second rebuild return at once instead of queuing behind
            // the first and rebuilding again.
            if (Monitor.TryEnter(reNewTcpListenerKey))
            {
                // Setting refreshing first makes accept callbacks from the listener being torn
                // down return early.
                refreshing = true;
                // This also disposes every connected client, so a rebuild drops all current
                // connections.
                disposeTcpListener();
                tcpListenterLoopListen();
                refreshing = false;
                Monitor.Exit(reNewTcpListenerKey);
            }
        }

        /// <summary>
        /// 重启监听端口
        /// </summary>
        /// <returns></returns>
        public bool ReStartListen()
        {
            if (haveDisposed)
            {
                return false;
            }
            // Returns true whenever the server is not stopped, even when another rebuild was in
            // progress and this call did nothing.
            reNewTcpListenerAndStartListen();
            return true;
        }

        /// <summary>
        /// 释放长时没有通讯的客户端
        /// </summary>
        public void DisposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            if (haveDisposed)
                return;
            disposeLongTimeNoResponeClients(excludeIps);
        }

        /// <summary>
        /// 释放长时没有通讯的客户端
        /// </summary>
        private void disposeLongTimeNoResponeClients(params string[] excludeIps)
        {
            // The capacity is only a starting size.
            List<string> disposedClientInfos = new List<string>(MaxTcpClientCount);
            lock (TcpClients)
            {
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    // Exclusion compares the exact Ip text, so addresses must be given in the form
                    // IPAddress.ToString produces.
                    if (excludeIps.Contains(TcpClients[i].Ip))
                        continue;
                    //存在有客户端超过一分钟没有发送数据则释放客户端
                    if ((DateTime.Now - TcpClients[i].LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut)
                    {
                        // Disposed clients remain in the list until the sweep in AddNewTcpClient.
                        disposedClientInfos.Add(TcpClients[i].InterfaceInfo);
                        TcpClients[i].Dispose();
                    }
                }
            }
            if (disposedClientInfos.Count > 0)
                MsgBroadCast?.Invoke(string.Join(Environment.NewLine, disposedClientInfos) + Environment.NewLine + "以上客户端一段时间没有数据交互，断开连接", true);
        }
        #endregion

        #region 释放tcp资源
        
        private bool haveDisposed = false;
        private object disposedObj = new object();
        /// <summary>
        /// 释放接口与客户端资源
        /// </summary>
        public void Stop()
        {
            // With TryEnter, a Stop that races another Stop returns at once while the first one
            // finishes the teardown.
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposedObj);
                    return;
                }
                // Set before the teardown so that the accept callback, the check loop and
                // tcpListenterLoopListen all stop at their haveDisposed checks.
                haveDisposed = true;

                //如果刷新线程忙，则终止
                if (checkClientsThread is object)
                {
                    try
                    {
                        // Any exception from Abort is ignored so the teardown continues.
                        checkClientsThread.Abort();
                    }
                    catch { }
                }



                // Cleared before the listener is disposed so that no client accepted during
                // teardown is announced.
                AcceptNewClientEvent = null;

                disposeTcpListener();

                // MsgBroadCast is cleared only after disposeTcpListener, so its release message
                // still reaches subscribers.
                MsgBroadCast = null;
                InitiativeDisConnectClientsEvent = null;
                OnSeverReStartListen = null;
                ClientRemoveEvent = null;
                Monitor.Exit(disposedObj);
            }
        }

        /// <summary>
        /// 停止并清空
        /// </summary>
        private void disposeTcpListener()
        {
            lock (TcpListenerKey)
            {
                //释放接口
                if (Tcplistener is object)
                {
                    try
                    {
                        // Each close step has its own empty catch, so a step that fails on this
                        // listening socket does not skip the later ones.
                        Tcplistener.Stop();
                    }
                    catch
                    {
                    }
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
                    {
                    }
                    try
                    {
                        Tcplistener.Server.Dispose();
                    }
                    catch
                    {
                    }
                    // Setting the listener to null lets the next tcpListenterLoopListen create and
                    // bind a new one.
                    Tcplistener = null;
                }
                //释放所有客户端
                for (int i = 0; i < TcpClients.Count; i++)
                {
                    // Clients are disposed but left in the list, and this loop runs under the
                    // listener lock rather than the list lock.
                    TcpClients[i].Dispose();
                }
            }
            MsgBroadCast?.Invoke("释放本地端口，网络已断开。", true);
        }
        #endregion

        #region static方法

        /// <summary>
        /// 获取本地IPv4地址列表
        /// </summary>
        /// <returns></returns>
        public static List<string> ListAllLocalIP()
        {
            List<string> result = new List<string>();
            // Addresses come from resolving the host name, so they depend on name resolution; only
            // IPv4 entries are kept.
            IPAddress[] iPAddresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (var IPvx in iPAddresses)
            {
                if (IPvx.AddressFamily == AddressFamily.InterNetwork)
                {
                    result.Add(IPvx.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 监察端口是否可用
        /// </summary>
        /// <param name="LocalPort"></param>
        /// <returns></returns>
        public static bool IsPortCanUse(int LocalPort)
        {
            //获取本地计算机的网络连接和通信统计数据的信息
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            // Only listening TCP endpoints on every local address are checked; established
            // connections and UDP use of the port are not.
            IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();
            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == LocalPort)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}

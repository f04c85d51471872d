/*
 * Provides a TCP client that reconnects itself when the server goes quiet. VELVIVIKTcpClient wraps
 * a MyAsyncTcpSocketClient, relays its events with itself as sender, and tracks a text and code
 * connection state. A shared static monitor wakes every 30 s, takes a snapshot of the registered
 * clients and starts a reconnect for any client that has gone past its data timeout.
 * MyAsyncTcpSocketClient runs one background loop that waits on a ManualResetEvent and connects
 * whenever the event is set. Its socket callbacks and ReStartConnect set that event after a
 * disconnect. A client is built, then started once, and Stop disposes it for good.
 */
namespace TcpSocket.Client
{
    using Cowboy.Sockets;
    using AlveTix.GalrerenComunication;
    using AlveTix.GalrerenComunication.Tcp;
    using QuariLor;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// 测试专用Tcp客户端管理器
    /// </summary>
    public class VELVIVIKTcpClient : ISendReceiveController
    {
        /// <summary>
        /// 对象关联
        /// </summary>
        internal readonly MyAsyncTcpSocketClient ActTcpClient;              //具体tcp客户端对象

        #region 状态
        /// <summary>
        /// 解构设备对象
        /// </summary>
        private volatile bool haveDisposed;

        #endregion

        #region 构造函数等
        /// <summary>
        /// The inner client is always created with false as its refresh flag. This wrapper's own
        /// timeRefresh only decides, in Start, whether the instance joins the static monitor.
        /// </summary>
        public VELVIVIKTcpClient(string serverIp, int serverPort,bool timeRefresh)
        {
            TimeRefresh = timeRefresh;
            this.ActTcpClient = new MyAsyncTcpSocketClient(serverIp, serverPort, false);
            ActTcpClient.ConnectSeverSuccessEvent =ActTcpClient_ConnectSeverSuccessEvent;
            ActTcpClient.ConnectSeverBreakEvent = ActTcpClient_ConnectSeverBreakEvent;
            // Rewrites the sender to this wrapper so listeners see the VELVIVIKTcpClient, not the
            // inner socket client.
            ActTcpClient.MsgBroadCast = (msg, send, isError) => this.MsgBroadCast?.Invoke(msg,this,isError);
            // These relays read the public properties when each event fires, so handlers assigned
            // after construction are still called, and always with this wrapper as sender.
            ActTcpClient.OnInitiativeDisConnectClient = async (sender, e) =>
            {
                var call = OnInitiativeDisConnectClient;
                if (call != null)
                {
                    await call(this, e);
                }
            };
            ActTcpClient.UnBufferedReceiveDataEvent = async (buffer, count, sender) =>
            {
                var callBack = NewBytesReceive;
                if (callBack != null)
                {
                    await callBack(this, buffer, count);
                }
            };
        }

        /// <summary>
        /// 尝试建立连接之后的后续任务
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private async Task ActTcpClient_ConnectSeverSuccessEvent(IActClient client)
        {
            // Sets the state before running any callback, so handlers already see
            // HaveConnectedServer.
            this.State = FormatHelper.GetWord("HaveConnectSever");
            this.StateCode = ReceiverState.HaveConnectedServer;
            // The first successful connection goes to ReadyForConnetInstrEvent; every later one
            // goes to ReconnectServerEvent. For example, connect, drop, connect again gives one
            // ready call and then one reconnect call. The flag is set before awaiting, so a
            // reconnect that arrives while the ready handler is still running takes the reconnect
            // branch.
            if (!haveBroadcastLineOn)
            {
                haveBroadcastLineOn = true;
                var callBack = ReadyForConnetInstrEvent;
                if (callBack != null)
                {
                    await callBack(this);
                }
            }
            else 
            {
                var reconnectCall = ReconnectServerEvent;
                if (reconnectCall != null)
                {
                    await reconnectCall(this);
                }
            }
        }

        private async Task ActTcpClient_ConnectSeverBreakEvent(IActClient client)
        {
            // State and code are updated before ConnectSeverBreakEvent runs, so its handler sees
            // DisConnectedServer.
            this.State = FormatHelper.GetWord("ConnnectBreakToSever");
            this.StateCode = ReceiverState.DisConnectedServer;
            var call = ConnectSeverBreakEvent;
            if (call != null)
            {
                await call(this);
            }
        }
        #endregion

        #region 对外提供的属性
        public string State
        {
            get { return state; }
            protected set
            {
                state = value;
                // Reuses one static args object for every State change instead of allocating a new
                // one each time.
                this.PropertyChanged?.Invoke(this, StateArgs);
            }
        }
        private string state = FormatHelper.GetWord("UnConnectSever");
        private static PropertyChangedEventArgs StateArgs = new PropertyChangedEventArgs("State");

        public string InterfaceInfo { get { return this.ActTcpClient.InterfaceInfo; } }
        #endregion


        #region 接口实现
        /// <summary>
        /// These static results are shared by all instances and returned as they are, so callers
        /// must not change them.
        /// </summary>
        protected static CommonExecuteResult ObjNotReleaseRes { get; } = new CommonExecuteResult(new Exception(FormatHelper.GetWord("ConnectedObjectHaveNotRelease")));
        protected static CommonExecuteResult PortClosedRes { get; } = new CommonExecuteResult(new Exception(FormatHelper.GetWord("ConnectedObjectHaveNotRelease")));

        /// <summary>
        /// 消息播报
        /// </summary>
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }

        /// <summary>
        /// This explicit interface property shares storage with the public MsgBroadCast; a
        /// value set through ICommunicator is used by this class.
        /// </summary>
        Action<string, ICommunicator, bool> ICommunicator.MsgBroadCast { get { return MsgBroadCast; } set { MsgBroadCast = value; } }

        /// <summary>
        /// 可以开始接收指令的时间
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        /// <summary>
        /// 重连接服务器成功之后调用的事件
        /// </summary>
        public Func<VELVIVIKTcpClient, Task> ReconnectServerEvent { get; set; }
        /// <summary>
        /// 连接服务器失败是调用的事件
        /// </summary>
        public Func<VELVIVIKTcpClient, Task> ConnectSeverBreakEvent { get; set; }
        /// <summary>
        /// 主动关闭Tcp连接的事件
        /// </summary>
        public Func<VELVIVIKTcpClient, DisConnectClientArgs, Task>  OnInitiativeDisConnectClient{ get; set; }

        /// <summary>
        /// 属性变化事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Starts as DisConnectedServer and changes only from the connect and break handlers above
        /// or from outside.
        /// </summary>
        public ReceiverState StateCode { get; set; } = ReceiverState.DisConnectedServer;

        /// <summary>
        /// 数据接收
        /// </summary>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        /// <summary>
        /// 是否已经启动
        /// </summary>
        public bool HaveStarted { get; private set; } = false;

        public bool IsUseIOThread { get; set; }

        /// <summary>
        /// Start runs only once per instance. HaveStarted is set before the inner start, so a
        /// second call returns ObjNotReleaseRes even when the first call failed. Joining the
        /// monitor requires both a successful start and TimeRefresh.
        /// </summary>
        public CommonExecuteResult Start()
        {
            if (HaveStarted) { return ObjNotReleaseRes; } else { HaveStarted = true; }
            var res = ActTcpClient.Start();
            if (res.IsSuccess && TimeRefresh)
            {
                AddToMonitorList(this);
            }
            return res;
        }

        /// <summary>
        /// Idempotent. The instance stays in the monitor list, but the heartbeat loop skips
        /// disposed clients and AddToMonitorList prunes them.
        /// </summary>
        public void Stop()
        {
            if (haveDisposed)
            {
                return;
            }
            haveDisposed = true;
            ActTcpClient.Dispose();
            ClearAllEventBinding();
        }

        private void ClearAllEventBinding()
        {
            ReadyForConnetInstrEvent = null;
            MsgBroadCast = null;
            PropertyChanged = null;
        }

        public CommonExecuteResult WriteBytes(byte[] content, int contentLenght)
        {
            // After Stop, this returns a failed result without touching the disposed inner client.
            if (haveDisposed)
            {
                return PortClosedRes;
            }
            return ActTcpClient.WriteBytes(content, contentLenght);
        }
        #endregion


        /// <summary>
        /// 是否触发过广播连上的事件
        /// </summary>
        private bool haveBroadcastLineOn = false;  //是否触发过广播连上的事件

        #region 连接状态监控
        /// <summary>
        /// 心跳间隔
        /// </summary>
        private static int HeartBreakTimeSpan { get; set; } = 30000;

        /// <summary>
        /// 客户端列表
        /// </summary>
        private static readonly List<VELVIVIKTcpClient> _monitorClients = new List<VELVIVIKTcpClient>();

        /// <summary>
        /// 控制监控线程生命周期
        /// </summary>
        private static CancellationTokenSource _cts;

        /// <summary>
        /// 监控任务（静态单例）
        /// </summary>
        private static Task _heartbeatTask;

        /// <summary>
        /// 线程安全锁对象
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// 是否在刷新连接
        /// </summary>
        internal bool IsExcutingRefreshProcess
        {
            get { return isExcutingRefreshProcess; }
            set
            {
                isExcutingRefreshProcess = value;
                if (!value) { LastFinishExecuteRefreshTime = DateTime.Now; }
            }
        }
        private bool isExcutingRefreshProcess = false;

        /// <summary>
        /// 上一次完成刷新连接的时间
        /// </summary>
        internal DateTime LastFinishExecuteRefreshTime { get; private set; } = DateTime.Now;

        /// <summary>
        /// 是否开启掉线重连
        /// </summary>
        private bool TimeRefresh { get; set; } = true;

        /// <summary>
        /// ActTcpClient is readonly and set in the constructor, so this effectively forwards the
        /// inner client's last connect error.
        /// </summary>
        public Exception ConnectException => ActTcpClient != null ? ActTcpClient.ConnectException : null;
        //启动的标识
        private volatile bool IsExecutingRefreshProcess = false;//记录正在执行通讯重启的过程
        #endregion


        #region 静态方法
        /// <summary>
        /// Double-checked start: the outer check skips the lock once the task exists, and the inner
        /// check stops two racing callers from starting two loops. The token passed to Task.Run
        /// only prevents the loop from starting if cancellation comes before it runs.
        /// </summary>
        public static void StartHeartbeatMonitoring()
        {
            if (_heartbeatTask != null) return;

            lock (_lock)
            {
                if (_heartbeatTask != null) return;

                _cts = new CancellationTokenSource();
                _heartbeatTask = Task.Run(HeartbeatLoop, _cts.Token);
            }
        }

        public static void StopHeartbeatMonitoring()
        {
            // Waits at most 2 s for the loop to finish; after that it returns without knowing
            // whether the loop has ended.
            _cts?.Cancel();
            _heartbeatTask?.Wait(TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// 添加TMOSTcpClient到监控，开启掉线重连
        /// </summary>
        public static void AddToMonitorList(VELVIVIKTcpClient client)
        {
            // Starts the shared loop if needed, then, under the lock, drops disposed clients
            // before adding this one. Adding the same client twice leaves two entries.
            StartHeartbeatMonitoring();
            lock (_lock)
            {
                _monitorClients.RemoveAll(c => c.haveDisposed);
                _monitorClients.Add(client);
            }
        }
        private static async Task HeartbeatLoop()
        {
            List<VELVIVIKTcpClient> clientsSnapshot = new List<VELVIVIKTcpClient>();
            var token = _cts.Token;

            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The delay comes first, so the first check happens about 30 s after
                    // monitoring starts. Cancellation during the delay throws and ends the loop
                    // through the break below.
                    await Task.Delay(HeartBreakTimeSpan, token);

                    lock (_lock)
                    {
                        // One snapshot list is reused across rounds. The lock is held only while
                        // it is copied, so the reconnect work runs without blocking
                        // AddToMonitorList.
                        clientsSnapshot.Clear();
                        clientsSnapshot.AddRange(_monitorClients.Where(c => !c.haveDisposed));
                    }

                    //释放锁，不要挡住外面线程往里面添加TMOSTcpClient
                    foreach (var client in clientsSnapshot)
                    {
                        if (ShouldTriggerReconnect(client))
                        {
                            // Each reconnect runs without being awaited, so one slow client does
                            // not hold up the rest of the round; its failure is only written to
                            // the console.
                            HandleClientAsync(client).ContinueWith(t =>
                            {
                                if (t.Exception != null)
                                {
                                    Console.WriteLine($"Reconnect error: {t.Exception}");
                                }
                            }, TaskScheduler.Default);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Heartbeat loop error: {ex}");
                    // Adds a 1 s pause before the next 30 s wait after an unexpected error,
                    // instead of ending the loop.
                    await Task.Delay(1000, token);
                }
            }
        }
        /// <summary>
        /// All three checks use the inner client's DataHeartBreakTimeOut. A client is due only when
        /// it has received no data for that long, when it has not just started a connection while
        /// disconnected, and when no reconnect finished within that time. With an assumed timeout
        /// of 60000 ms: data last seen 90 s ago while connected, and the last refresh 120 s ago,
        /// returns true. The same case while disconnected, with the last connect 20 s ago, returns
        /// false.
        /// </summary>
        private static bool ShouldTriggerReconnect(VELVIVIKTcpClient client)
        {
            if (client.haveDisposed) return false;
            if (client.IsExecutingRefreshProcess) return false;
            var now = DateTime.Now;

            // OnServerDataReceived also updates LastConnectSeverTime, so steady data keeps both
            // this check and the one below from firing.
            var msSinceDataReceived =(now - client.ActTcpClient.LastReceiveDataTime).TotalMilliseconds;
            if (msSinceDataReceived < client.ActTcpClient.DataHeartBreakTimeOut)
            {
                return false;
            }
            //监测下一次，可能会是正在连接的过程中
            if (!client.ActTcpClient.HaveConnectServer)
            {
                var msSinceConnect = (now - client.ActTcpClient.LastConnectSeverTime).TotalMilliseconds;
                if (msSinceConnect < client.ActTcpClient.DataHeartBreakTimeOut)
                {
                    return false;
                }
            }

            //检测再下一次，可能会是正在执行重启流程
            var msSinceRefreshFinished = (now - client.LastFinishExecuteRefreshTime).TotalMilliseconds;
            if (msSinceRefreshFinished < client.ActTcpClient.DataHeartBreakTimeOut)
            {
                return false;
            }

            return true;
        }
        private static async Task HandleClientAsync(VELVIVIKTcpClient client)
        {
            // This volatile flag makes later heartbeat rounds skip the client until the finally
            // block clears it.
            client.IsExecutingRefreshProcess = true;
            try
            {
                client.MsgBroadCast?.Invoke(FormatHelper.GetFormatString("NotReceiveDataFromSeverForAWhileTipsFormat", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), client, true);

                // The handler can stop the reconnect by setting CancelReConnect. A Stop that
                // happens during the handler also stops it.
                if (client.OnInitiativeDisConnectClient != null)
                {
                    var disArgs = new DisConnectClientArgs();
                    await client.OnInitiativeDisConnectClient(client, disArgs);
                    if (disArgs.CancelReConnect || client.haveDisposed)
                    {
                        return;
                    }
                }

                if (!client.haveDisposed)
                {
                    client.MsgBroadCast?.Invoke(FormatHelper.GetWord("WillTryReconnectSever"), client, true);
                    client.ActTcpClient.ReStartConnect();
                }
            }
            finally
            {
                client.IsExecutingRefreshProcess = false;
                // Stamping the finish time makes ShouldTriggerReconnect wait one more full timeout
                // before trying this client again, even if the reconnect itself fails.
                client.LastFinishExecuteRefreshTime = DateTime.Now;
            }
        }

        #endregion
    }

    /// <summary>
    /// Concrete socket client behind VELVIVIKTcpClient. It receives connect, data and disconnect
    /// callbacks as the Cowboy.Sockets event dispatcher and keeps one long-running connect loop
    /// alive, driven by connectServerManual.
    /// </summary>
    public class MyAsyncTcpSocketClient : BaseActClient, IAsyncTcpSocketClientEventDispatcher
    {
        /// <summary>
        /// 创建TcpSocket客户端
        /// </summary>
        /// <param name="serverIp">服务器Ip地址</param>
        /// <param name="serverPort">服务器端口</param>
        public MyAsyncTcpSocketClient(string serverIp, int serverPort,bool timeRefresh):base(serverIp, serverPort, timeRefresh)
        {
        }

        #region 对外接口 1111
        /// <summary>
        /// 发送消息接口
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            // Sends from offset 0.
            return this.WriteBytes(Content, 0, count);
        }
        public CommonExecuteResult WriteBytes(byte[] Content, int offset, int count)
        {
            // Disposal and connection are checked before touching the socket, so a call before
            // connecting or after Dispose just returns the matching shared failure result.
            if (HaveDisposed) { return connectionHaveClosedRes; }
            if (!HaveConnectServer) { return notConnectedServerRes; }
            try
            {
                // The task from SendAsync is not awaited, so Success means only that the send was
                // started. Errors that appear later in that task are not seen here. Use
                // WriteBytesAsync when the outcome matters.
                this.client.SendAsync(Content, offset, count);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, this, true);
                return new CommonExecuteResult(ex);
            }
        }
        /// <summary>
        /// 异步发送消息
        /// </summary>
        /// <param name="Content">消息内容</param>
        /// <param name="count">要发送的长度</param>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> WriteBytesAsync(byte[] Content, int count)
        {
            if (HaveDisposed) { return connectionHaveClosedRes; }
            if (!HaveConnectServer)
            {
                return notConnectedServerRes;
            }
            try
            {
                // Awaiting means a failed send is caught below, broadcast and returned as a failed
                // result.
                await this.client.SendAsync(Content, 0, count);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, this, true);
                return new CommonExecuteResult(ex);
            }
        }

        /// <summary>
        /// 客户端连接对象
        /// </summary>
        AsyncTcpSocketClient client { get; set; }
       
        #endregion 对外接口

        #region Tcp连接相关的事件和字段
        /// <summary>
        /// 发起连接服务器
        /// </summary>
        protected override CommonExecuteResult StartConnect()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // Only the first call builds the configuration, with a 10 s connect timeout and raw
            // framing, creates the socket client and launches the connect loop; later calls just
            // report success. ReStartConnect reuses this config for every replacement client.
            if (this.config == null)
            {
                try
                {
                    this.config = new AsyncTcpSocketClientConfiguration().Apply(it => { it.ConnectTimeout = new TimeSpan(0, 0, 0, 10); });
                    this.config.FrameBuilder = new RawBufferFrameBuilder();
                    this.client = new AsyncTcpSocketClient(this.RemoteEP, this, config);
                    Task.Run(async () =>
                    {
                        await this.connectThreadCallBack();
                    }, cts.Token);
                }
                catch (Exception ex)
                {
                    this.MsgBroadCast?.Invoke(ex.Message, this, true);
                    res.InnerException = ex;
                    return res;
                }
            }
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 连接线程的方法
        /// </summary>
        private async Task connectThreadCallBack()
        {
            while (!cts.IsCancellationRequested)
            {
                // The 10 s timeout makes the loop recheck the client state at least that often,
                // even when nobody sets the event.
                connectServerManual.WaitOne(10*1000);
                if (cts.IsCancellationRequested)
                {
                    break;
                }
                AsyncTcpSocketClient currentClient = this.client;
                // Reads the current client once, because ReStartConnect may swap this.client at
                // any time; a client that is connected or still connecting is left alone.
                if (currentClient.State == TcpSocketConnectionState.Connected || currentClient.State == TcpSocketConnectionState.Connecting)
                {
                    continue;
                }

                bool isError = false;
                try
                {
                    Task task=null;
                    //异步连接方法
                    if (Monitor.TryEnter(reStartConnectLocker))
                    {
                        try
                        {
                            task=this.client.Connect();
                        }
                        finally
                        {
                            Monitor.Exit(reStartConnectLocker);
                        }
                    }
                    if (task != null)
                    {
                        await task.ConfigureAwait(false);
                    }
                    else 
                    {
                        isError= true;
                    }
                    task = null;
                }
                catch (Exception ex)
                {
                    isError = true;
                    connectException = ex;
                }
                if (cts.IsCancellationRequested)
                {
                    break;
                }
                // A failed or unfinished attempt waits 1 s and tries again. Cancelling the token
                // ends that wait with an exception, which leaves the loop.
                if (isError || this.client.State != TcpSocketConnectionState.Connected)
                {
                    try
                    {
                        await Task.Delay(1000, cts.Token).ConfigureAwait(false);
                    }
                    catch
                    {
                        break;
                    }
                    continue;
                }
                //如果有线程对该对象操作，那将该改对象设置为没有信号
                //让他在此等待，直到重连接之后再开启
                try 
                {
                    if (connectServerManual != null)
                    {
                        connectServerManual.Reset();
                        // A disconnect since the check above had its wake-up undone by the reset.
                        if (this.client.State != TcpSocketConnectionState.Connected) connectServerManual.Set();
                    }
                }
                catch 
                {
                    // Leaving the loop here covers the event having been disposed by Dispose.
                    break;
                }
            }
            // Whichever way the loop ends, the socket is closed.
            this.StopConnect();
        }

        /// <summary>
        /// 停止连接
        /// </summary>
        protected override void StopConnect()
        {
            // The flag is cleared first, so writes are refused while the socket is being closed.
            // Shutdown and Close each have their own try, so a failure in one does not skip the
            // other.
            this.HaveConnectServer = false;
            if (this.client != null)
            {
                try
                {
                    this.client.Shutdown();
                }
                catch { }
                try
                {
                    this.client.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// 重连接至服务器
        /// </summary>
        internal override void ReStartConnect()
        {
            if (this.HaveDisposed) { return; }
            // If the lock is busy, because another restart or the connect loop holds it, this
            // request is dropped. The loop's own retry or the next heartbeat covers it.
            if (Monitor.TryEnter(reStartConnectLocker))
            {
                this.StopConnect();
                // Replaces the socket instead of reconnecting the old one, then sets the event so
                // the waiting loop connects the new client.
                this.client = new AsyncTcpSocketClient(this.RemoteEP, this, config);
                connectServerManual.Set();
                Monitor.Exit(reStartConnectLocker);
            }
        }

        private readonly object reStartConnectLocker = new object();
        /// <summary>
        /// 开启用做连接线程的任务
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        #endregion Tcp连接相关的事件和字段

        #region Tcp相关的配置
        /// <summary>
        /// Tcp客户端配置
        /// </summary>
        private AsyncTcpSocketClientConfiguration config;

        /// <summary>
        /// 连接手动事件，控制是否重连
        /// </summary>
        private System.Threading.ManualResetEvent connectServerManual { get; set; } = new ManualResetEvent(true);
        /// <summary>
        /// 上次连接服务成功的时间
        /// </summary>
        public DateTime LastConnectSeverTime { get; private set; } = DateTime.Now;
        #endregion Tcp相关的配置


        /// <summary>
        /// Tcp协议相关的回调
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public async Task OnServerConnected(AsyncTcpSocketClient client)
        {
            this.LastConnectSeverTime = DateTime.Now;
            // The flag is set before the success event is raised, so handlers can write at once.
            this.HaveConnectServer = true;
            await this.risConnectSeverSuccessEvent();
        }

        public async Task OnServerDataReceived(AsyncTcpSocketClient client, byte[] data, int offset, int count)
        {
            // Data counts as proof of life for both timestamps that ShouldTriggerReconnect reads.
            this.LastConnectSeverTime = DateTime.Now;
            this.LastReceiveDataTime = DateTime.Now;
            await this.processBuffer(data, offset, count, this);
        }

        public async Task OnServerDisconnected(AsyncTcpSocketClient client)
        {
            // The break event fires only after a real connection; a failed attempt, which never
            // set the flag, raises nothing.
            if (HaveConnectServer)
            {
                await this.risConnectSeverBreakEvent();
            }
            this.HaveConnectServer = false;

            //设置为无信号时的进程将继续或开始接受指令重连
            if (Monitor.TryEnter(reStartConnectLocker))
            {
                if (this.connectServerManual != null)
                {
                    connectServerManual.Set();
                }
                Monitor.Exit(reStartConnectLocker);
            }
        }
        /// <summary>
        /// 尽可能的释放资源
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Setting the event releases the loop from WaitOne so it can see the cancellation and
            // stop.
            connectServerManual.Set();      //唤醒正在繁忙着的线程
            try 
            {
                cts.Cancel();
            }
            catch { }
            try
            {
                cts.Dispose();
            }
            catch { }
            // The event is disposed 1 s later rather than at once, so the loop can leave WaitOne
            // first. Setting the field to null afterwards makes the null checks in the loop and
            // OnServerDisconnected skip it.
            Task.Run(async () => 
            {
                await Task.Delay(1000).ConfigureAwait(false);
                try
                {
                    connectServerManual.Dispose();
                }
                catch { }
                connectServerManual = null; 
            });
        }
        /// <summary>
        /// 不推荐使用这个方法Tcp通信
        /// </summary>
        /// <returns></returns>
        public static void Test()
        {
            // Connects to the first address from ListAllLocalIP on a fixed port and prints
            // received bytes as UTF-8 text and every broadcast to the console.
            MyAsyncTcpSocketClient testClient = new MyAsyncTcpSocketClient(MulClientTcpServer.ListAllLocalIP().First(),  8111, true) 
            {
                UnBufferedReceiveDataEvent = (bytes, count, s) => 
                {
                    Console.WriteLine(Encoding.UTF8.GetString(bytes, 0, count));
                    return Task.CompletedTask;
                },
                MsgBroadCast = (msg, sender, isException) => 
                {
                    Console.WriteLine(msg);
                }
            };
            testClient.Start();
        }

        /// <summary>
        /// One static result is shared by every instance for writes made while no connection is up.
        /// </summary>
        private static CommonExecuteResult notConnectedServerRes = new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("UnConnectSever"));

    }
}

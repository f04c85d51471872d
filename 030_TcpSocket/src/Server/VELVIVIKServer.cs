/*
 * TCP server front end over MyAsyncTcpSocketServer. It forwards that server's events under its own
 * controller identity, keeps accepted clients in a locked list, sends writes to every client, and
 * passes each received chunk to NewBytesReceive in a pooled copy. Servers started with TimeRefresh
 * join a static list watched by one shared loop that runs every 60 s. With no live clients and no
 * accept for over 60 s, the loop raises OnSeverReStartListen and renews the listener. Otherwise,
 * if some client has been silent for 60 s and a disconnect handler exists, it raises that handler
 * and disposes long-silent clients. Per-server isExecutingRefreshProcess and
 * lastFinishExecuteRefreshTime allow one handling at a time and space handlings apart.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TcpSocket.Server
{
    public class VELVIVIKServer
         : ISendReceiveController
    {

        /// <summary>
        /// One 60,000 ms value serves as the client silence threshold, the listen-restart
        /// threshold, the minimum gap between handlings and, through CheckIntervalMs, the loop
        /// period.
        /// </summary>
        private const int ClientReceiveDataTimeOut = 60 * 1000;
        /// <summary>
        /// Static, so every instance shares one monitor loop and its cancellation source.
        /// </summary>
        static CancellationTokenSource _monitorCts;
        static Task _monitorTask;
        private void risMsgBroadCast(string msg, bool isException)
        {
            MsgBroadCast?.Invoke($"{msg}  {DateTime.Now}", this, isException);
        }

        #region SendReceiveUIController
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        public Func<ISendReceiveController, Task> AllClientDisposedEvent { get; set; }
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        public Func<ISendReceiveController, Task> NewClientConnectEvent { get; set; }
        public Func<ISendReceiveController, Task> ReLink { get; set; }
        public Func<ISendReceiveController, DisConnectClientArgs, Task> InitiativeDisConnectClientsEvent { get; set; }
        public Func<ISendReceiveController, DisConnectArgs, Task> OnSeverReStartListen { get; set; }
        #endregion
        internal MyAsyncTcpSocketServer Server { get; private set; }
        internal DateTime lastFinishExecuteRefreshTime { get; private set; } = DateTime.Now;
        /// <summary>
        /// Volatile because thread-pool tasks set it and the monitor loop reads it.
        /// </summary>
        private volatile bool isExecutingRefreshProcess = false;
        public bool TimeRefresh { get; private set; } = false;
        /// <summary>
        /// Counts accepts and is never decremented, so only the first accept sees the value 1.
        /// </summary>
        private volatile int haveBroadcastLineOn = 0;
        private List<ISeverClient> severClients { get; } = new List<ISeverClient>();
        private readonly object disposedObj = new object();
        private volatile bool haveDisposed = false;
        /// <summary>
        /// Never reset, so a second Start returns ObjNotReleaseRes even after Stop.
        /// </summary>
        private bool haveStart = false;
        public VELVIVIKServer(string localIp, int localPort, bool timerRefresh)
        {
            TimeRefresh = timerRefresh;
            Server = new MyAsyncTcpSocketServer(localIp, localPort, false);
            interfaceInfo = $"{localIp}:{localPort}";
            // Each forwarding handler re-raises the inner server's event with this controller as
            // sender.
            Server.AcceptNewClientEvent = OneClientTcpManager_AcceptNewClientEvent;
            Server.MsgBroadCast += Server_MsgBroadCast;
            Server.InitiativeDisConnectClientsEvent = Server_InitiativeDisConnectClientsEvent;
            Server.OnSeverReStartListen = Server_OnSeverReStartListen;
            Server.OnClientClose = Server_OnClientClose;
        }

        public ReceiverState StateCode { get; set; } = ReceiverState.Idle;

        private int UnDisposedClientsCount
        {
            get
            {
                lock (severClients)
                    return severClients.Count(s => !s.HaveDisposed);
            }
        }
        private int TimeOutClientCount
        {
            get
            {
                // A client counts once 60,000 ms or more have passed since its last receive: 61 s
                // counts, 59 s does not.
                lock (severClients)
                    return severClients.Count(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut);
            }
        }
        private async Task Server_OnClientClose(BaseTcpSocketServer arg1, string arg2)
        {
            // The count covers only undisposed clients, so taking it before the removal gives the
            // same number as after.
            int ii = UnDisposedClientsCount;
            lock (severClients) severClients.RemoveAll(s => s.HaveDisposed);

            State = FormatHelper.GetFormatString(FormatingStrID.ConnectedClientCountFormat, ii); ;
            StateCode = ii > 0 ? ReceiverState.Running : ReceiverState.Idle;
            // When no client remains, AllClientDisposedEvent fires after State and StateCode are
            // updated.
            if (ii < 1)
            {
                var call = AllClientDisposedEvent;
                if (call != null)
                    await call(this);
            }
        }

        private async Task Server_OnSeverReStartListen(BaseTcpSocketServer arg1, DisConnectArgs arg2)
        {
            if (OnSeverReStartListen != null)
                await OnSeverReStartListen(this, arg2);
        }
        private async Task Server_InitiativeDisConnectClientsEvent(BaseTcpSocketServer arg1, DisConnectClientArgs arg2)
        {
            if (InitiativeDisConnectClientsEvent != null)
                await InitiativeDisConnectClientsEvent(this, arg2);
        }

        private void Server_MsgBroadCast(string arg1, bool arg2)
        {
            risMsgBroadCast(arg1, arg2);
        }

        private async Task OneClientTcpManager_AcceptNewClientEvent(BaseTcpSocketServer sever, ISeverClient client)
        {
            lock (severClients)
            {
                // The new client is added and disposed ones are pruned within one lock.
                severClients.Add(client);
                severClients.RemoveAll(s => s.HaveDisposed);
            }
            // Raw received data from this client goes to enqueueBuffer.
            client.UnBufferedReceiveDataEvent = enqueueBuffer;
            int ii = UnDisposedClientsCount;
            State = FormatHelper.GetFormatString(FormatingStrID.ConnectedClientCountFormat, ii);
            StateCode = ii > 0 ? ReceiverState.Running : ReceiverState.Idle;
            // Interlocked.Increment lets exactly one caller see 1, even with concurrent accepts.
            // The first accept ever raises ReadyForConnetInstrEvent; every later accept, including
            // one after all clients left, raises ReLink. NewClientConnectEvent follows in both
            // cases.
            if (Interlocked.Increment(ref haveBroadcastLineOn) == 1)
            {
                risMsgBroadCast(client.InterfaceInfo + " " + FormatHelper.GetWord(WordID.OnLine),false);
                var call = ReadyForConnetInstrEvent;
                if (call != null)
                    await call(this);
            } 
            else
            {
                risMsgBroadCast(client.InterfaceInfo + FormatHelper.GetWord(WordID.OffLine),false);
                var call = ReLink;
                if (call != null)
                    await call(this);
            }
            var call2 = NewClientConnectEvent;
            if (call2 != null)
                await call2(this);
        }

        public void Stop()
        {
            // TryEnter does not wait: if another thread holds the lock, this call returns without
            // doing anything, and haveDisposed makes any later Stop a no-op.
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed) Monitor.Exit(disposedObj);
                else
                {
                    // Set before teardown so the monitor loop and pruning skip this server.
                    haveDisposed = true;
                    ClearAllEventBinding();
                    this.Server.Stop();
                    Monitor.Exit(disposedObj);
                }
            }
        }
        /// <summary>
        /// Drops the listed subscribers and unhooks the inner server, so late inner events are not
        /// forwarded.
        /// </summary>
        protected void ClearAllEventBinding()
        {
            AllClientDisposedEvent = null;
            PropertyChanged = null;
            NewClientConnectEvent = null;
            InitiativeDisConnectClientsEvent = null;
            MsgBroadCast = null;
            Server.AcceptNewClientEvent = null;
            Server.MsgBroadCast = null;
            Server.InitiativeDisConnectClientsEvent = null;
        }

        #region IDataSender

        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string prop) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop)); }
        #endregion
        public CommonExecuteResult Start()
        {
            if (haveStart) return ObjNotReleaseRes;
            haveStart = true;
            CommonExecuteResult res = this.Server.Start();
            // Joins the monitor only when the inner start succeeded and TimeRefresh is set.
            if (res.IsSuccess && TimeRefresh)
                AddToMonitorList(this);
            return res;
        }
        protected static CommonExecuteResult ObjNotReleaseRes { get; } = new CommonExecuteResult(new Exception(FormatHelper.GetWord(WordID.ConnectedObjectHaveNotRelease)));
        /// <summary>
        /// Shared success result, returned by WriteBytes when no client write fails.
        /// </summary>
        private static CommonExecuteResult defaultRes = new CommonExecuteResult();// 静态区读取的结果可以当常量看待，不用记录在类型中
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            // 此处是否要并发赋值，使用不同线程同时写入工作比较单一，不考虑这方面，有需求的用户不多，看特性
            CommonExecuteResult res = defaultRes;
            // Writes to each client under the list lock. The result is the last failure seen: if
            // clients two and three of three fail, client three's result is returned.
            lock (severClients)
                foreach (ISeverClient client in severClients)
                {
                    CommonExecuteResult thisRes = client.WriteBytes(Content, count);
                    if (!thisRes.IsSuccess) res = thisRes;
                }
            return res;
        }

        public CommonExecuteResult WriteLine(string Data)
        {
            Data += "\r\n";
            // Encoding.Default depends on the runtime and system, so the same text may yield
            // different bytes on different hosts.
            byte[] bs = System.Text.Encoding.Default.GetBytes(Data);
            return WriteBytes(bs, bs.Length);
        }

        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return 0;
        }

        #endregion



        string interfaceInfo = "<NULL>";
        public string InterfaceInfo
        {
            get
            {
                return interfaceInfo;

            }
            set
            {
                interfaceInfo = value;
                risPropertyChanged("InterfaceInfo");
            }
        }

        /// <summary>
        /// Starts with the text formatted for zero connected clients.
        /// </summary>
        string state = FormatHelper.GetFormatString(FormatingStrID.ConnectedClientCountFormat, 0);
        public string State
        {
            get
            {
                {
                    return state;
                }
            }

            protected set
            {
                state = value;
                risPropertyChanged("State");
            }
        }

        public bool IsUseIOThread { get; set; }

        private static List<VELVIVIKServer> _servers { get; } = new List<VELVIVIKServer>();
        private static readonly object _serversLock = new object();
        public static void AddToMonitorList(VELVIVIKServer server)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));
            lock (_serversLock)
            {//移除已经释放的对象引用
                // Disposed servers are pruned on each add, so stopped servers leave the list over
                // time.
                _servers.RemoveAll(s => s.haveDisposed);
                _servers.Add(server);
            }
            // Starts the shared loop if none is running.
            EnsureMonitorStarted();
        }
        public static void StopMonitoring()
        {
            // Cancels the loop, waits up to 5 s, then clears it; a later AddToMonitorList starts a
            // fresh loop.
            _monitorCts?.Cancel();
            _monitorTask?.Wait(TimeSpan.FromSeconds(5));
            _monitorCts?.Dispose();
            _monitorCts = null;
            _monitorTask = null;
        }

        private const int CheckIntervalMs = ClientReceiveDataTimeOut;
        static void EnsureMonitorStarted()
        {
            // A new loop starts only when none exists or the previous one has completed.
            if (_monitorTask == null || _monitorTask.IsCompleted)
            {
                _monitorCts?.Dispose();
                _monitorCts = new CancellationTokenSource();
                _monitorTask = MonitorLoop(_monitorCts.Token);
            }
        }
        static async Task MonitorLoop(CancellationToken ct)
        {
            // 复用列表缓冲区，避免每次循环分配
            var snapshot = new List<VELVIVIKServer>(100);
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    // The delay comes first, so the first check runs 60 s after the loop starts;
                    // cancellation during the delay ends the loop.
                    await Task.Delay(CheckIntervalMs, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException) { break; }
                // 关键：锁内只做拷贝，绝不执行任何 I/O 或业务逻辑
                lock (_serversLock)
                {
                    // The buffer is reused, and the lock covers only the copy, so registration
                    // never waits on handler work.
                    snapshot.Clear();
                    foreach (var s in _servers)
                    {
                        if (!s.haveDisposed)
                            snapshot.Add(s);
                    }
                }
                // 锁已释放，此时的处理不会阻塞 AddToMonitorList
                foreach (var server in snapshot)
                {
                    // Skips servers that are disposed or whose previous handling is still running.
                    if (server.haveDisposed || server.isExecutingRefreshProcess) continue;

                    DateTime now = DateTime.Now;
                    // ① 距上次检查是否过了 checkTime
                    if ((now - server.lastFinishExecuteRefreshTime).TotalMilliseconds
                        < ClientReceiveDataTimeOut)
                        continue;

                    int activeClientCount = server.UnDisposedClientsCount;

                    // ② 没有有效客户端 且 上次接受客户端时间超时 → 重新监听
                    if (activeClientCount < 1
                        && (now - server.Server.LastAccpetClientTime).TotalMilliseconds
                            > ClientReceiveDataTimeOut)
                    {
                        // Fire-and-forget on the thread pool; the loop does not wait for the
                        // handling to finish.
                        _ = Task.Run(() => HandleRestartListenAsync(server, ct), ct);
                    }
                    // ③ 有超时客户端 → 主动断连
                    else if (server.InitiativeDisConnectClientsEvent != null
                        && server.TimeOutClientCount > 0)
                    {
                        _ = Task.Run(() => HandleDisconnectTimeoutClientsAsync(server, ct), ct);
                    }
                }
            }
        }
        private static async Task HandleRestartListenAsync(VELVIVIKServer server, CancellationToken ct)
        {
            if (server.haveDisposed || ct.IsCancellationRequested) return;
            SetExecutingFlag(server, true);
            try
            {
                var args = new DisConnectArgs();
                // A null handler yields a completed task; the handler may set CancelReConnect to
                // veto renewing the listener.
                await (server.OnSeverReStartListen?.Invoke(server, args) ?? Task.CompletedTask);
                if (!args.CancelReConnect && !server.haveDisposed && !ct.IsCancellationRequested)
                {
                    server.MsgBroadCast?.Invoke(
                        FormatHelper.GetFormatString(FormatingStrID.NotClientConnectAndReStartListen,
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                        server, true);
                    server.Server.reNewTcpListenerAndStartListen();
                }
            }
            finally
            {
                // Runs even when the handler throws, so the finish time is stamped and the next
                // handling waits another 60 s.
                SetExecutingFlag(server, false);
            }
        }
        private static async Task HandleDisconnectTimeoutClientsAsync(VELVIVIKServer server, CancellationToken ct)
        {
            if (server.haveDisposed || ct.IsCancellationRequested) return;
            SetExecutingFlag(server, true);
            try
            {
                var args = new DisConnectClientArgs();
                await (server.InitiativeDisConnectClientsEvent?.Invoke(server, args) ?? Task.CompletedTask);
                if (!args.CancelReConnect && !server.haveDisposed && !ct.IsCancellationRequested)
                {
                    server.Server.DisposeLongTimeNoResponeClients();
                }
            }
            finally
            {
                SetExecutingFlag(server, false);
            }
        }
        /// <summary>
        /// Clearing the flag also records the finish time that the monitor uses for spacing.
        /// </summary>
        private static void SetExecutingFlag(VELVIVIKServer server, bool value)
        {
            server.isExecutingRefreshProcess = value;
            if (!value)
                server.lastFinishExecuteRefreshTime = DateTime.Now;
        }
        private static byte[] ACK = { 6 };
        private async Task enqueueBuffer(byte[] buffer, int count, ISeverClient sender)
        {
            // With no handler, or no pooled buffer for count bytes, the chunk is dropped.
            // Otherwise count bytes are copied, and the buffer goes back to BufferPool once the
            // handler's task completes.
            if (NewBytesReceive != null && BufferPool.TryGet(out var realBt, count))
            {
                Array.Copy(buffer, realBt, count);
                await NewBytesReceive(this, realBt, count);
                BufferPool.Restore(realBt);
            }
        }
    }
}

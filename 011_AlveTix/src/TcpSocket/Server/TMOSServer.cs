/*
 * Presents a listening TCP server to the application as a single send/receive controller. It wraps
 * `MyAsyncTcpSocketServer`, keeps a locked list of accepted clients, and turns accept, close and
 * restart notifications into its own events and state text. `WriteBytes` sends to every client,
 * and received chunks are passed to `NewBytesReceive` through pooled buffers. When `TimeRefresh`
 * is set, a successful `Start` registers the instance with one static monitor task shared by all
 * instances. Every 60 s, that task either restarts listening when nobody has connected or
 * disconnects idle clients, with the callbacks able to veto either step.
 */
using Cowboy.Sockets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using AlveTix;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;

namespace TcpSocket.Server
{
    public class VELVIVIKServer : ISendReceiveController, INotConntectedServerClient
    {
        #region <当前类中可用于应用程序交互的通信成员>
        /// <summary>
        /// 消息广播出来
        /// </summary>
        #region 接口实现
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        public Func<ISendReceiveController, Task> AllClientDisposedEvent { get; set; }
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        public Func<ISendReceiveController, Task> NewClientConnectEvent { get; set; }
        public Func<ISendReceiveController, Task> ReLink { get; set; }
        public Func<ISendReceiveController, DisConnectClientArgs, Task> InitiativeDisConnectClientsEvent { get; set; }
        public Func<ISendReceiveController, DisConnectArgs, Task> OnSeverReStartListen { get; set; }

        /// <summary>
        /// The inner server is built with timer refresh off; the idle checks are done by the static
        /// monitor in this class instead.
        /// </summary>
        internal MyAsyncTcpSocketServer Server { get; private set; }

        /// <summary>The end point of the client that connected last.</summary>
        public IPEndPoint RemoteEP { get; private set; }

        /// <summary>
        /// Starts at construction time. Because the monitor skips an instance for 60 s after this
        /// stamp, a fresh server is not refreshed at once.
        /// </summary>
        internal DateTime lastFinishExecuteRefreshTime { get; private set; } = DateTime.Now;
        /// <summary>
        /// Set while a monitor handler runs for this instance, so a second handler is not launched
        /// for it meanwhile.
        /// </summary>
        private volatile bool isExecutingRefreshProcess = false;
        #endregion
        /// <summary>
        /// Appends two spaces and the current time to every message.
        /// </summary>
        private void risMsgBroadCast(string msg, bool isException)
        {
            if (MsgBroadCast != null)
            {
                MsgBroadCast(msg + "  " + DateTime.Now, this, isException);
            }
        }
        public bool TimeRefresh { get; private set; } = false;
        private List<ISeverClient> severClients { get; } = new List<ISeverClient>();
        private readonly object disposedObj = new object();
        private volatile bool haveDisposed = false;
        private bool haveStart = false;
        private string interfaceInfo = "<NULL>";
        string state = FormatHelper.GetFormatString(TCPCONST.ConnectedClientCountFormat, 0);
        /// <summary>
        /// Counts accepted clients. Only the accept whose increment returns 1 reports on-line and
        /// raises `ReadyForConnetInstrEvent`; every later accept reports off-line and raises
        /// `ReLink`. The field is only incremented here.
        /// </summary>
        private volatile int haveBroadcastLineOn = 0;

        /// <summary>
        /// The handlers are wired once. Note that `MsgBroadCast` is added with `+=` while the
        /// others are assigned.
        /// </summary>
        public VELVIVIKServer(string localIp, int localPort, bool timerRefresh)
        {
            TimeRefresh = timerRefresh;
            Server = new MyAsyncTcpSocketServer(localIp, localPort, false);
            interfaceInfo = string.Format("{0}:{1}", localIp, localPort);
            Server.AcceptNewClientEvent = Server_AcceptNewClientEvent;
            Server.MsgBroadCast += Server_MsgBroadCast;
            Server.InitiativeDisConnectClientsEvent = Server_InitiativeDisConnectClientsEvent;
            Server.OnSeverReStartListen = Server_OnSeverReStartListen;
            Server.OnClientClose = Server_OnClientClose;
        }

        private int UnDisposedClientsCount { get { lock (severClients) { return severClients.Count(s => true != s.HaveDisposed); } } }
        /// <summary>
        /// Counts clients whose last receive is at least `ClientReceiveDataTimeOut` (60000 ms) old,
        /// whether disposed or not.
        /// </summary>
        private int TimeOutClientCount { get { lock (severClients) { return severClients.Count(t => (DateTime.Now - t.LastReceiveDataTime).TotalMilliseconds >= ClientReceiveDataTimeOut); } } }

        /// <summary>
        /// Disposed clients are pruned, and the state text is set from the count of those still
        /// undisposed. `AllClientDisposedEvent` fires only when that count is 0.
        /// </summary>
        private async Task Server_OnClientClose(BaseTcpSocketServer server, string sessionKey)
        {
            int clientCount = this.UnDisposedClientsCount;
            lock (severClients)
            {
                severClients.RemoveAll(s => s.HaveDisposed);
            }
            State = FormatHelper.GetFormatString(TCPCONST.ConnectedClientCountFormat, clientCount);
            StateCode = clientCount > 0 ? ReceiverState.ClientConnected : ReceiverState.NoClientsOnLine;
            if (clientCount < 1)
            {
                var allDisposed = AllClientDisposedEvent;
                if (allDisposed != null)
                {
                    await allDisposed(this);
                }
            }
        }

        private async Task Server_OnSeverReStartListen(BaseTcpSocketServer server, DisConnectArgs args)
        {
            if (OnSeverReStartListen != null)
            {
                await OnSeverReStartListen(this, args);
            }
        }

        private async Task Server_InitiativeDisConnectClientsEvent(BaseTcpSocketServer server, DisConnectClientArgs args)
        {
            if (InitiativeDisConnectClientsEvent != null)
            {
                await InitiativeDisConnectClientsEvent(this, args);
            }
        }
        private void Server_MsgBroadCast(string msg, bool isException)
        {
            risMsgBroadCast(msg, isException);
        }
        private static byte[] ACK = new byte[] { 0x06 };

        #region 接口实现
        /// <summary>
        /// 收到多个字节数据
        /// 异步方法；对于事件同步执行
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        #endregion

        /// <summary>
        /// Each new client is added, disposed ones are pruned, and `RemoteEP` is overwritten, so it
        /// always holds the latest client.
        /// </summary>
        private async Task Server_AcceptNewClientEvent(BaseTcpSocketServer sever, ISeverClient client)
        {

            lock (severClients)
            {
                severClients.Add(client);
                severClients.RemoveAll(it => it.HaveDisposed);
            }
            RemoteEP = client.EndPoint;

            // Each chunk is copied into a pooled array before the handler is awaited, and the
            // array is returned to the pool afterwards. A handler must therefore not keep the
            // array after its task completes. If no handler is set or no buffer is obtained, the
            // chunk is not forwarded.
            client.UnBufferedReceiveDataEvent = async (buffer, count, sender) =>
            {
                var receive = NewBytesReceive;
                if (receive != null && BufferPool.TryGet(out var bytesToReceive, count))
                {
                    Array.Copy(buffer, bytesToReceive, count);
                    await receive(this, bytesToReceive, count);
                    BufferPool.Restore(bytesToReceive);
                }
            };
            var clientCount = this.UnDisposedClientsCount;

            //将客户端上线广播出来
            if (Interlocked.Increment(ref haveBroadcastLineOn) == 1)
            {
                risMsgBroadCast(client.InterfaceInfo + " " + FormatHelper.GetWord(TCPCONST.OnLine), false);
                var ready = ReadyForConnetInstrEvent;
                if (ready != null)
                {
                    await ready(this);
                }
            }
            else
            {
                risMsgBroadCast(client.InterfaceInfo + FormatHelper.GetWord(TCPCONST.OffLine), false);
                var reLink = ReLink;
                if (reLink != null)
                {
                    await reLink(this);
                }
            }
            State = FormatHelper.GetFormatString(TCPCONST.ConnectedClientCountFormat, clientCount);
            StateCode = clientCount > 0 ? ReceiverState.ClientConnected : ReceiverState.NoClientsOnLine;
            var newClient = NewClientConnectEvent;
            if (newClient != null)
            {
                await newClient(this);
            }
        }

        #region 接口实现
        /// <summary>
        /// `TryEnter` means a call made while another thread holds the lock returns at once without
        /// stopping. `haveDisposed` is set before the events are cleared and the inner server is
        /// stopped, so the monitor skips this instance from then on.
        /// </summary>
        public void Stop()
        {
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposedObj);
                }
                else
                {
                    haveDisposed = true;
                    ClearAllEventBinding();
                    this.Server.Stop();
                    Monitor.Exit(disposedObj);
                }
            }
        }
        protected void ClearAllEventBinding()
        {
            this.AllClientDisposedEvent = null;
            this.PropertyChanged = null;
            this.NewClientConnectEvent = null;
            this.InitiativeDisConnectClientsEvent = null;
            MsgBroadCast = null;
            this.Server.AcceptNewClientEvent = null;
            this.Server.MsgBroadCast = null;
            this.Server.InitiativeDisConnectClientsEvent = null;
        }
        #endregion
        #endregion

        #region <ISendReceiver>
        #region INotify绑定
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// The guard allows one start per instance; any later call, even after `Stop`, returns
        /// `ObjNotReleaseRes`. Monitoring is registered only when the start succeeded and
        /// `TimeRefresh` is true.
        /// </summary>
        public CommonExecuteResult Start()
        {
            if (haveStart)
            {
                return ObjNotReleaseRes;
            }
            else
            {
                haveStart = true;
            }
            var startResult = Server.Start();
            if (startResult.IsSuccess && TimeRefresh)
            {
                AddToMonitorList(this);


            }

            return startResult;
        }

        /// <summary>
        /// 要求写入方法是同步的，调用方法后就要马上写入数据。
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            // With no clients, `defaultRes` is returned. Otherwise, each time the held result is
            // not successful it is replaced by the next client's result, so the first successful
            // result found is kept.
            CommonExecuteResult result = defaultRes;

            lock (severClients)
            {
                // Writes go to an array copy while the lock is held, so clients added or removed
                // by the accept and close handlers wait until the loop ends.
                foreach (var client in severClients.ToArray())
                {
                    var res = client.WriteBytes(Content, count);
                    if (!result.IsSuccess)
                    {
                        result = res;
                    }
                }
            }

            return result;
        }

        public CommonExecuteResult WriteLine(string Data)
        {
            Data += "\r\n";
            // `Encoding.Default` is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later.
            byte[] writeBytes = Encoding.Default.GetBytes(Data);
            return WriteBytes(writeBytes, writeBytes.Length);
        }


        /// <summary>
        /// Always returns 0; incoming data is delivered only through `NewBytesReceive`.
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return 0;
        }
        protected static CommonExecuteResult ObjNotReleaseRes { get; } = new CommonExecuteResult(new Exception(FormatHelper.GetWord(TCPCONST.ConnectedObjectHaveNotRelease)));
        private static CommonExecuteResult defaultRes = new CommonExecuteResult();
        #endregion

        #region 属性字段
        public string InterfaceInfo
        {
            get
            {
                return interfaceInfo;
            }
            set
            {
                interfaceInfo = value;
                risPropertyChanged(nameof(InterfaceInfo));
            }
        }

        public string State
        {
            get
            {
                return state;
            }

            protected set
            {
                state = value;
                risPropertyChanged(nameof(State));
            }
        }

        public ReceiverState StateCode { get; set; } = ReceiverState.NoClientsOnLine;

        public bool IsUseIOThread { get; set; }
        #endregion
        #endregion

        #region Monitor
        /// <summary>
        /// One value serves four purposes: the monitor's wake interval, the idle limit for clients,
        /// the time allowed without any accept, and the minimum gap between handler runs for one
        /// server.
        /// </summary>
        private const int ClientReceiveDataTimeOut = 60000;

        /// <summary>
        /// Shared by every instance; both adding and snapshotting go through `_serversLock`.
        /// </summary>
        private static List<VELVIVIKServer> _servers { get; } = new List<VELVIVIKServer>();
        private static readonly object _serversLock = new object();
        private static CancellationTokenSource _monitorCts;
        private static Task _monitorTask;

        /// <summary>
        /// 添加服务器到监控列表（调用时确保 server != null）
        /// </summary>
        public static void AddToMonitorList(VELVIVIKServer server)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            lock (_serversLock)
            {
                // 顺手清理已释放的对象，避免列表无限膨胀
                _servers.RemoveAll(s => s.haveDisposed);
                _servers.Add(server);
            }

            EnsureMonitorStarted();
        }

        /// <summary>
        /// 停止监控（当没有任何需要监控的服务器时可调用）
        /// </summary>
        public static void StopMonitoring()
        {
            _monitorCts?.Cancel();
            _monitorTask?.Wait(TimeSpan.FromSeconds(5));
            _monitorCts?.Dispose();
            _monitorCts = null;
            _monitorTask = null;
        }

        /// <summary>
        /// A new loop is started only when none exists or the previous one has completed, so
        /// normally one loop serves all servers.
        /// </summary>
        private static void EnsureMonitorStarted()
        {
            if (_monitorTask == null || _monitorTask.IsCompleted)
            {
                _monitorCts?.Dispose();
                _monitorCts = new CancellationTokenSource();
                _monitorTask = MonitorLoop(_monitorCts.Token);
            }
        }

        /// <summary>
        /// The loop delays before its first check, so nothing is examined until 60 s after it
        /// starts. The list is copied under the lock and processed outside it, so registering
        /// servers is not blocked by the checks.
        /// </summary>
        private static async Task MonitorLoop(CancellationToken ct)
        {
            // 快照列表，每轮重新获取只取需要的部分
            var snapshot = new List<VELVIVIKServer>(100);

            while (!ct.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(ClientReceiveDataTimeOut, ct).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                // 获取当前活跃的服务器快照
                lock (_serversLock)
                {
                    snapshot.Clear();
                    foreach (var s in _servers)
                    {
                        if (!s.haveDisposed)
                        {
                            snapshot.Add(s);
                        }
                    }
                }

                foreach (var server in snapshot)
                {
                    if (server.haveDisposed || server.isExecutingRefreshProcess)
                        continue;

                    var now = DateTime.Now;
                    // A server refreshed less than 60 s ago is skipped this round.
                    if ((now - server.lastFinishExecuteRefreshTime).TotalMilliseconds < ClientReceiveDataTimeOut)
                        continue;

                    int activeClientCount = server.UnDisposedClientsCount;
                    // Example: with 0 undisposed clients and the last accept 90 s ago, 90000 >
                    // 60000, so listening is restarted. If a client is still connected, the
                    // idle-client branch is tried instead, and it runs only when
                    // `InitiativeDisConnectClientsEvent` is set.
                    if (activeClientCount < 1 &&
                        (now - server.Server.LastAccpetClientTime).TotalMilliseconds > ClientReceiveDataTimeOut)
                    {
                        // Handlers run in the background and are not awaited, so one slow server
                        // does not delay the checks on the others.
                        _ = Task.Run(() => HandleRestartListenAsync(server, ct), ct);
                    }
                    else if (server.InitiativeDisConnectClientsEvent != null && server.TimeOutClientCount > 0)
                    {
                        _ = Task.Run(() => HandleDisconnectTimeoutClientsAsync(server, ct), ct);
                    }
                }
            }
        }

        /// <summary>
        /// The restart proceeds even without an `OnSeverReStartListen` handler. A handler can veto
        /// it through `CancelReConnect`, and disposal or cancellation during the callback also
        /// prevents it.
        /// </summary>
        private static async Task HandleRestartListenAsync(VELVIVIKServer server, CancellationToken ct)
        {
            if (server.haveDisposed || ct.IsCancellationRequested) return;

            SetExecutingFlag(server, true);
            try
            {
                var args = new DisConnectArgs();
                await (server.OnSeverReStartListen?.Invoke(server, args) ?? Task.CompletedTask);

                if (!args.CancelReConnect && !server.haveDisposed && !ct.IsCancellationRequested)
                {
                    server.MsgBroadCast?.Invoke(
                        FormatHelper.GetFormatString(TCPCONST.NotClientConnectAndReStartListen,
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                        server,
                        true);

                    server.Server.reNewTcpListenerAndStartListen();
                }
            }
            finally
            {
                SetExecutingFlag(server, false);
            }
        }

        /// <summary>
        /// Mirrors the restart handler: the callback can veto through `CancelReConnect` before the
        /// inner server drops its long-idle clients.
        /// </summary>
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
        /// Clearing the flag stamps the finish time, so the next refresh for this server is at
        /// least 60 s away.
        /// </summary>
        private static void SetExecutingFlag(VELVIVIKServer server, bool value)
        {
            server.isExecutingRefreshProcess = value;
            if (!value) server.lastFinishExecuteRefreshTime = DateTime.Now;
        }
        #endregion

    }
}

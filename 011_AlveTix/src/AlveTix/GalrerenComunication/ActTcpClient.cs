/*
 * Keeps one outgoing TCP connection alive by reconnecting automatically, wrapping a MyTcpClient
 * that is replaced each time the link breaks. A background connect thread loops on
 * connectServerManual: while the event is set it keeps trying to connect, and after a success it
 * resets the event and blocks. When the inner client reports that it is invalid, a fresh
 * MyTcpClient is built and the event is set, which sends the loop back to connecting. If Heartbeat
 * is on, a second thread compares the last receive time with DataHeartBreakTimeOut and drops an
 * idle link unless a subscriber cancels. Wire up the events, then call Start once; Dispose ends
 * both loops.
 */
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Threading;

namespace AlveTix.GalrerenComunication
{
    public class ActTcpClient : IDisposable
    {
        /// <summary>
        /// A single assignable callback, unlike the events below. Messages raised by this class
        /// pass true as the third argument. Messages from the inner client pass on its own flag.
        /// </summary>
        public Action<string, ActTcpClient, bool> MsgBroadCast { get; set; }

        /// <summary>
        /// Raised on the connect thread after each successful connection, including reconnects.
        /// </summary>
        public event Action<ActTcpClient> ConnectSeverSuccessEvent;
        public event Action<ActTcpClient> ConnectSeverBreakEvent;

        /// <summary>
        /// 当配置心跳包时，用户可以选择当服务器一段时间没有数据交互时要主动断开连接，并重连服务器。
        /// </summary>
        public event Action<ActTcpClient, DisConnectClientArgs> OnInitiativeDisConnectClient;

        /// <summary>
        /// 当本实例连接的服务器有数据发给该实例时，此事件被触发。
        /// </summary>
        public event Action<ActTcpClient, byte[], int> NewBytesReceive;


        // 当前连接对象，可以是客户端，也可以是服务。本例都作为客户端 
        private MyTcpClient TcpClient;
        /// <summary>
        /// 当设置心跳线的时候，需要TcpClient通过数据交互情况来调控自己的行为。需要实例自己读取数据。
        /// </summary>
        public readonly bool Heartbeat;
        public string HostName { get; private set; }
        public int SeverPort { get; private set; }
        public string InterfaceInfo { get; private set; }
        public bool IsUseIOThread { get; set; }
        private readonly bool UseThreadPool;

        // 连接状态，同一个object实例不能同时连接多个服务 
        private bool haveConnectServer { get; set; } = false;

        // 心跳数据超时时间 
        public const int DATA_HEART_BREAK_TIMEOUT = 50000;
        /// <summary>
        /// Default is 50000 ms, so a link with no incoming data for 50 s counts as idle.
        /// </summary>
        private int dataHeartBreakTimeOut = DATA_HEART_BREAK_TIMEOUT;
        /// <summary>
        /// Guards the invalid handler. TryEnter means a second notification that arrives at the
        /// same time is dropped instead of queued.
        /// </summary>
        private object clientKey = new object();
        private bool haveStart { get; set; } = false;
        // 连接服务线程 
        private Thread connectThread;
        // 没有连接成功服务的阻塞时间 
        protected int HeartBreakTimeSpan { get; set; } = 1000 * 30;


        /// <summary>
        /// After a thread-start failure, each following connect pass sleeps an extra second until
        /// waitTime reaches 30. Example: one failure adds up to 30 s of delay spread over the next
        /// passes.
        /// </summary>
        private bool waittingForSource = false;
        private int waitTime = 0;



        /// <summary>
        /// Starts signaled so the first pass of the connect loop connects right away.
        /// </summary>
        private ManualResetEvent connectServerManual { get; } = new ManualResetEvent(true);
        private object disposeKey { get; set; } = new object();
        /// <summary>
        /// The constructor only records the endpoint, builds InterfaceInfo as "ip:port" and creates
        /// the inner client. No connection is attempted until Start.
        /// </summary>
        bool HaveDisposed { get; set; } = false; public ActTcpClient(string ip,
             int port,
             bool heartBreak,
              bool useBuffer,
              bool useIOThread,
             bool useThreadPool)
        {
            UseThreadPool = useThreadPool;
            HostName = ip;
            SeverPort = port;
            InterfaceInfo = ip + ":" + port.ToString();
            Heartbeat = heartBreak;
            this.IsUseIOThread = useIOThread;
            CreateTcpClient();

        }
        /// <summary>
        /// Replaces the TcpClient field and subscribes this instance's handlers to the new client.
        /// IsUseIOThread is read here, so changing it only affects the next client that is created.
        /// </summary>
        private void CreateTcpClient()
        {
            TcpClient = new MyTcpClient(HostName, SeverPort, IsUseIOThread);
            TcpClient.MsgBroadCast += (string msg, MyTcpClient cli, bool isEx) =>
            {
                // Re-raises the message with this wrapper as the sender in place of the inner
                // client.
                MsgBroadCast?.Invoke(msg, this, isEx);
            };
            TcpClient.ClientInvalidEvent += TcpClient_ClientInvalidEvent;
            TcpClient.UnBufferedReceiveDataEvent += TcpClient_UnBufferedReceiveDataEvent;
        }
        /// <summary>
        /// Delegates to whichever inner client is current. That object changes on every reconnect.
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return TcpClient.Read(buffer, offset, bufferSize);
        }
        private void TcpClient_UnBufferedReceiveDataEvent(byte[] buffer, int count, MyTcpClient client)
        {
            // Once this wrapper is disposed, any client that still delivers data is disposed and
            // its data is dropped.
            if (HaveDisposed)
            {
                client.Dispose();
                return;
            }

            if (NewBytesReceive != null)
            {
                // The bytes are copied into a pooled buffer and restored as soon as the handlers
                // return, so subscribers must copy anything they keep. Data is dropped when no one
                // subscribes or TryGet fails.
                if (BufferPool.TryGet(out byte[] bufferPooled, count))
                {
                    Array.Copy(buffer, 0, bufferPooled, 0, count);
                    NewBytesReceive?.Invoke(this, bufferPooled, count);
                    BufferPool.Restore(bufferPooled);
                }
            }
        }

        private void TcpClient_ClientInvalidEvent(MyTcpClient client)
        {
            if (!Monitor.TryEnter(clientKey))
            {
                return;
            }

            if (HaveDisposed) return;

            // The order matters: notify, mark disconnected, build a fresh client, then set the
            // event. The connect thread must find the new client when it wakes.
            MsgBroadCast?.Invoke($"已断开服务器{ InterfaceInfo}，网络已断开。{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}", this, true);
            ConnectSeverBreakEvent?.Invoke(this);   //主动断开客户端时，要触发一些事件，比如button（connect状态显示等等）

            haveConnectServer = false;

            CreateTcpClient();

            connectServerManual.Set();

            Monitor.Exit(clientKey);

        }

        /// <summary>
        /// 此函数顾名思义， 此应该触发在读取数据出错的时候。这样才能
        /// 开始新一轮尝试连接服务器。
        /// </summary>
        public void ReConnectServer()
        {
            if (HaveDisposed)
            {
                return;
            }

            // A live inner client is only disposed here. The connect loop is woken directly only
            // when no live client exists.
            if (null != TcpClient && !TcpClient.HaveDisposed)
            {
                // 如果TcpClient不为空，并且没有释放掉，必定是正在连接或已连接
                TcpClient.Dispose();
            }
            else
            {
                // 置这句等于开启了 连接服务器线程的运行
                connectServerManual.Set();
            }
        }

        public int DataHeartBreakTimeOut
        {
            get
            {
                return dataHeartBreakTimeOut;
            }
            protected set
            {
                // Values under 1000 ms are ignored. For example, setting 500 keeps the previous
                // value.
                if (value < 1000) { return; }
                dataHeartBreakTimeOut = value;
            }
        }
        //在启用本实例之前建议实例化一个方法来绑定MsgBroadCast;
        public void Start()
        {
            // Runs only once, so repeated calls do nothing. Both worker threads are background
            // threads and do not keep the process alive.
            if (haveStart)
            {
                return;
            }

            haveStart = true;
            // 异步开启接受服务  
            connectThread = new Thread(connectThreadCallBack);
            connectThread.IsBackground = true;
            connectThread.Start();

            if (Heartbeat)
            {
                StartHeartBreak();
            }
        }

        private void connectThreadCallBack()
        {
            while (!HaveDisposed)
            {
                // This is the backoff that waittingForSource and waitTime drive after a
                // thread-start failure.
                if (waittingForSource && waitTime < 30)
                {
                    waitTime++;
                    Thread.Sleep(1000);
                }

                // 阻塞，如果有服务器断开事件发生，则继续 
                connectServerManual.WaitOne();

                // Checked again because disposal may have happened while the thread was blocked in
                // WaitOne.
                if (HaveDisposed)
                {
                    return;
                }

                // Covers a client that the heartbeat thread or ReConnectServer disposed without
                // going through the invalid handler.
                if (TcpClient == null || TcpClient.HaveDisposed)
                {
                    CreateTcpClient();
                }

                int connectThreadSleepTimeSpan = 1000;
                var result = TcpClient.ConnectServer();
                if (result.IsSuccess)
                {
                    // Resetting the event makes the next WaitOne block until a break sets it
                    // again. ObjectDisposedException means Dispose has already disposed the event,
                    // so the loop ends.
                    haveConnectServer = true;
                    // 置于阻塞 
                    try
                    {
                        connectServerManual.Reset();
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }

                    MsgBroadCast?.Invoke($"已连接服务器{ InterfaceInfo}，网络已连接。{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}", this, true);
                    ConnectSeverSuccessEvent?.Invoke(this);
                }
                else
                {
                    // A failure to start a thread triggers a collection and starts the 30-pass
                    // backoff.
                    if (result.IsThreadStartException)
                    {
                        //这样可以释放window.net.sockets的环境导致的线程内存紧张
                        GC.Collect();
                        waittingForSource = true;
                        waitTime = 0;
                    }
                    // 休眠是防止无意义大规模的重复消耗计算机资源，此处未作超时判定，实际产品中应该适当是要给出超时 
                    // 不触发事件，不置于阻塞 
                    try
                    {
                        // Leaving the event set lets the next pass skip the wait and retry after a
                        // 1 s pause.
                        connectServerManual.Set();
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }

                    Thread.Sleep(connectThreadSleepTimeSpan);
                }
            }
            // Whatever inner client remains is disposed when the loop exits.
            if (null != TcpClient)
            {
                TcpClient.Dispose();
            }
        }
        /// <summary>
        /// 发送心跳数据线程
        /// </summary>
        private Thread dataThread { get; set; } = null;

        /// <summary>
        /// 开启心跳线路
        /// </summary>
        private void StartHeartBreak()
        {
            dataThread = new Thread(heartBreakThreadCallBack);
            dataThread.IsBackground = true;
            dataThread.Start();
        }

        /// <summary>
        /// Idle detection is polled every HeartBreakTimeSpan. With a 50000 ms timeout and 30 s
        /// polls, a link can go silent for up to about 80 s before it is dropped.
        /// </summary>
        private void heartBreakThreadCallBack()
        {
            while (!HaveDisposed)
            {
                if (!haveConnectServer)
                {
                    Thread.Sleep(HeartBreakTimeSpan);
                    continue;
                }

                //定时读取数据
                if ((DateTime.Now - TcpClient.LastReceiveDataTime).TotalMilliseconds < DataHeartBreakTimeOut)
                {
                    Thread.Sleep(HeartBreakTimeSpan);
                    continue;
                }


                MsgBroadCast?.Invoke($"与服务器一段时间没有数据交互 {DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}", this, true);

                if (null != OnInitiativeDisConnectClient)
                {
                    DisConnectClientArgs arg = new DisConnectClientArgs();
                    OnInitiativeDisConnectClient(this, arg);

                    // When a subscriber sets CancelReConnect, the link is kept and the event is
                    // raised again on the next idle check.
                    if (HaveDisposed || arg.CancelReConnect)
                    {
                        Thread.Sleep(HeartBreakTimeSpan);
                        continue;
                    }
                }

                MsgBroadCast?.Invoke($"将重新尝试连接服务器", this, true);

                if (TcpClient != null &&
                        !TcpClient.HaveDisposed)
                {
                    // If Dispose reports true, the loop continues without setting the event.
                    // Otherwise the event is set so the connect thread retries.
                    if (TcpClient.Dispose())
                    {
                        continue;
                    }
                }

                connectServerManual.Set();
            }
            if (null != TcpClient)
            {
                TcpClient.Dispose();
            }
        }

        public void Dispose()
        {

            // A concurrent call returns immediately. The disposed flag is set first so both loops
            // stop at their next check, then the threads, the event and the inner client are torn
            // down. Of the events, only ConnectSeverSuccessEvent is cleared.
            if (!Monitor.TryEnter(disposeKey))
            {
                return;
            }

            if (HaveDisposed)
            {
                Monitor.Exit(disposeKey);
                return;
            }

            HaveDisposed = true;

            try
            {
                connectThread.Abort();
            }
            catch
            {
            }
            connectServerManual.Dispose();

            if (null != dataThread)
            {
                try
                {
                    dataThread.Abort();
                }
                catch
                {
                }
            }
            TcpClient.Dispose();
            TcpClient = null;

            ConnectSeverSuccessEvent = null;

            Monitor.Exit(disposeKey);
        }


        /// <summary>
        /// Fails with a descriptive result when disposed or not connected, and delegates to the
        /// inner client otherwise.
        /// </summary>
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            if (HaveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption("端口已关闭");
            }

            if (!haveConnectServer)
            {
                return new CommonExecuteResult().SetInnerExecption("未连接到服务器");
            }

            return TcpClient.WriteBytes(Content, count);
        }
    }
}

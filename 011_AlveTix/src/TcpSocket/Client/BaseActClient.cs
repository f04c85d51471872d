/*
 * Defines an abstract TCP client base that records where it connects, reports connect and break
 * events, and can run a background watchdog. `Start` calls the subclass's `StartConnect`. If that
 * succeeds and `TimeRefresh` is set, `Start` also launches a dedicated thread. The thread wakes
 * every `HeartBreakTimeSpan` and compares the time since `LastReceiveDataTime` with
 * `DataHeartBreakTimeOut`. When the limit is passed, it asks `OnInitiativeDisConnectClient`
 * whether to proceed and then calls `ReStartConnect`. `Dispose` stops the connection and the
 * thread and drops every callback.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;

namespace TcpSocket.Client
{
    public abstract class BaseActClient : BaseTcpClient<IActClient>, IActClient
    {
        public Func<IActClient, Task> ConnectSeverSuccessEvent { get; set; }
        [Description("不要在此做出阻塞的动作，否则会影响服务器重连")]
        public Func<IActClient, Task> ConnectSeverBreakEvent { get; set; }
        [Description("一段时间没有接受到数据时，依然是连接着服务器的，准备主动断开客户端重新连接前发生")]
        public Func<IActClient, DisConnectClientArgs, Task> OnInitiativeDisConnectClient { get; set; }
        /// <summary>
        /// Volatile because the watchdog thread writes it while other threads read it through
        /// `ConnectException`.
        /// </summary>
        protected volatile Exception connectException;


        [Description("单位为毫秒")]
        public const int DATA_HEART_BREAK_TIMEOUT = 1000 * 50;
        private int dataHeartBreakTimeOut = DATA_HEART_BREAK_TIMEOUT;
        /// <summary>
        /// The setter ignores values under 1000 ms, so setting 500 keeps the previous value (50000
        /// by default).
        /// </summary>
        [Description("最多多少秒没接收到数据，就重新链接服务器\r\n                       每n毫秒检查一下数据接收是否间断，以判断是否应该重新连接服务器")]
        public int DataHeartBreakTimeOut { get { return dataHeartBreakTimeOut; } protected set { if (value < 1000) return; dataHeartBreakTimeOut = value; } }

        /// <summary>
        /// The watchdog sleeps this long between checks. With the 50 s limit, a silent link is
        /// therefore noticed between 50 and 80 s after its last data.
        /// </summary>
        [Description(" 每次心跳间隔多长时间")]
        protected int HeartBreakTimeSpan { get; set; } = 1000 * 30;

        /// <summary>
        /// `InterfaceInfo` is built as "ip:port" and is used in the tip messages raised by the
        /// event helpers below.
        /// </summary>
        public BaseActClient(string serverIp, int serverPort, bool timeRefresh)
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
            TimeRefresh = timeRefresh;

            InterfaceInfo = string.Format("{0}:{1}", serverIp, serverPort);
        }

        /// <summary>
        /// The delegate is copied to a local so that the null check and the call both use the same
        /// value, even if another thread clears the property in between.
        /// </summary>
        protected async Task risConnectSeverSuccessEvent()
        {
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString(TCPCONST.ClientSuccessTipsFormat, InterfaceInfo, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), this, true);
            var successEvent = ConnectSeverSuccessEvent;
            if (successEvent != null)
            {
                await successEvent(this);
            }
        }

        protected async Task risConnectSeverBreakEvent()
        {
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString(TCPCONST.ClientBreakTipsFormat, InterfaceInfo, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), this, true);
            var breakEvent = ConnectSeverBreakEvent;
            if (breakEvent != null)
            {
                await breakEvent(this);
            }
        }
        /// <summary>
        /// A new endpoint is built on every read. `IPAddress.Parse` throws `FormatException` when
        /// `ServerIp` is not a literal IP address, such as a host name.
        /// </summary>
        protected IPEndPoint RemoteEP { get { return new IPEndPoint(IPAddress.Parse(ServerIp), ServerPort); } }

        [Description("开始链接服务器，返回true不代表已经链接，只是IP端口，本地网络条件没问题")]
        protected abstract CommonExecuteResult StartConnect();
        protected abstract void StopConnect();
        internal abstract void ReStartConnect();
        public bool HaveConnectServer { get; protected set; }

        public string ServerIp { get; private set; }
        public int ServerPort { get; private set; }

        public bool TimeRefresh { get; private set; }
        public Exception ConnectException { get { return connectException; } set { connectException = value; } }

        #region 接口实现
        /// <summary>
        /// The base cleanup and `StopConnect` run first. After that the watchdog thread is aborted,
        /// with any exception from the abort swallowed, and the callbacks are cleared so that no
        /// event fires after disposal.
        /// </summary>
        public virtual void Dispose()
        {
            dispose(this);
            StopConnect();
            if (dataThread != null)
            {
                try
                {
                    dataThread.Abort();
                }
                catch { }
            }
            dataThread = null;
            ConnectSeverSuccessEvent = null;
            ConnectSeverBreakEvent = null;
            OnInitiativeDisConnectClient = null;
        }

       

        /// <summary>
        /// A failed `StartConnect` result is returned as is, and no watchdog is started. Success
        /// only means the connection attempt could begin, as the `Description` on `StartConnect`
        /// notes.
        /// </summary>
        public CommonExecuteResult Start()
        {
            var connectResult = StartConnect();
            if (!connectResult.IsSuccess)
            {
                return connectResult;
            }

            if (TimeRefresh)
            {
                StartHeartBreak();
            }
            return connectResult;
        }
        #endregion


        private  Thread dataThread { get;  set; }
        private void StartHeartBreak()
        {
            dataThread = new Thread(heartBreakThreadCallBack);
            dataThread.IsBackground = true;
            dataThread.Start();
        }

        /// <summary>
        /// The loop ends only once `HaveDisposed` is true, and then calls `StopConnect`. Example:
        /// with data last received 55 s ago and a 50000 ms limit, 55000 is not below 50000, so the
        /// reconnect path runs.
        /// </summary>
        private async void heartBreakThreadCallBack()
        {
            while (!HaveDisposed)
            {
                if (!HaveConnectServer)
                {
                    Thread.Sleep(HeartBreakTimeSpan);
                    continue;
                }
                if ((DateTime.Now - LastReceiveDataTime).TotalMilliseconds < DataHeartBreakTimeOut)
                {
                    Thread.Sleep(HeartBreakTimeSpan);
                    continue;
                }
                MsgBroadCast?.Invoke(FormatHelper.GetFormatString(TCPCONST.NotReceiveDataFromSeverForAWhileTipsFormat, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")), this, true);
                //判断客户端即将主动断开连接，这个时候服务端缓冲区已经感知移除。但客户端的缓冲区可能检测不到。所以这里让用户重写一个方法。用来实现友好的断开链接
                try
                {
                var callBack = OnInitiativeDisConnectClient;
                if (callBack != null)
                {
                    DisConnectClientArgs disConnectArgs = new DisConnectClientArgs();
                    await callBack(this, disConnectArgs);
                    // If the callback set `CancelReConnect` or disposal happened during it, this
                    // round is skipped and the check repeats after the next sleep.
                    if (HaveDisposed || disConnectArgs.CancelReConnect)
                    {
                        Thread.Sleep(HeartBreakTimeSpan);
                        continue;
                    }
                }
                MsgBroadCast?.Invoke(FormatHelper.GetWord(TCPCONST.WillTryReconnectSever), this, true);
                if (HaveDisposed)
                {
                    break;
                }
                ReStartConnect();
                }
                catch (Exception ex)
                {
                    // Any failure in the callback or in `ReStartConnect` is stored for
                    // `ConnectException` and retried after a sleep, so the loop keeps running.
                    connectException = ex;
                    Thread.Sleep(HeartBreakTimeSpan);
                }
               
            }
            StopConnect();
        }

    }
}

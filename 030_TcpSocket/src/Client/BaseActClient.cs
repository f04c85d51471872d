/*
 * Abstract TCP client base that wraps a connection, supplied by subclasses through StartConnect,
 * StopConnect and ReStartConnect, with connect and break notifications and an optional watchdog
 * thread. Start runs StartConnect, and when TimeRefresh is set it launches a background thread.
 * Until disposal, that thread wakes every HeartBreakTimeSpan; while connected, if no data has
 * arrived for DataHeartBreakTimeOut it raises OnInitiativeDisConnectClient and, unless the handler
 * cancels, calls ReStartConnect. Exceptions from that handler or from the restart are kept in
 * ConnectException instead of being thrown. Dispose stops the connection, ends the thread and
 * drops the callback references.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication.Tcp;

namespace TcpSocket.Client
{
    public abstract class BaseActClient : BaseTcpClient<IActClient>
        , IActClient
    {
        /// <summary>
        ///Details：可能因为接收端拒绝阻塞数据，忽略正常数据，为了避免因此引起接近端重断线形成的死循环
        /// </summary>
        [Description("单位为毫秒")]
        public const int DATA_HEART_BREAK_TIMEOUT = 1000 * 50;
        /// <summary>
        /// Volatile because the watchdog thread writes it and other threads read it through
        /// ConnectException.
        /// </summary>
        protected volatile Exception connectException;
        /// <summary>
        /// 开始链接服务器，返回true不代表已经链接，只是IP端口，本地网络条件没问题
        /// </summary>
        /// <returns>本地无异常返回true而已，CommonExecuteResult.IsSuccess 仅代表本地未发生异常而已，不能代表客户端是否已经链接服务器，一般在重连接服务器之前应先释放之前的SOCKET</returns>
        [Description("开始链接服务器，返回true不代表已经链接，只是IP端口，本地网络条件没问题")]
        protected abstract CommonExecuteResult StartConnect();
        protected abstract void StopConnect();
        internal abstract void ReStartConnect();
        public Func<IActClient, Task> ConnectSeverSuccessEvent { get; set; }
        /// <summary>
        /// Broadcasts a timestamped tip, then awaits the handler. The handler is copied to a local
        /// first, so setting it to null after the check (as Dispose does) cannot cause a null
        /// invocation.
        /// </summary>
        protected async Task risConnectSeverSuccessEvent()
        {
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString(FormatingStrID.ClientSuccessTipsFormat, InterfaceInfo, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"))
                , this, true);
            var css = ConnectSeverSuccessEvent;
            if (css != null)
                await css(this);
        }
        [Description("不要在此做出阻塞的动作，否则会影响服务器重连")]
        public Func<IActClient, Task> ConnectSeverBreakEvent { get; set; }
        /// <summary>
        /// Same copy-then-await pattern; a slow handler delays whatever awaits this method.
        /// </summary>
        protected async Task risConnectSeverBreakEvent()
        {
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString(FormatingStrID.ClientBreakTipsFormat, InterfaceInfo, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                this, true);
            var css = ConnectSeverBreakEvent;
            if (css != null)
                await css(this);
        }
        /// <summary>
        /// 一段时间没有接受到数据时，依然是连接着服务器的，准备主动断开客户端重新连接前发生
        /// </summary>
        [Description("一段时间没有接受到数据时，依然是连接着服务器的，准备主动断开客户端重新连接前发生")]
        public Func<IActClient, DisConnectClientArgs, Task> OnInitiativeDisConnectClient { get; set; }
        [Description("最多多少秒没接收到数据，就重新链接服务器\r\n" +
                "                       每n毫秒检查一下数据接收是否间断，以判断是否应该重新连接服务器")]
        public int DataHeartBreakTimeOut
        {
            get => dataHeartBreakTimeOut;
            protected set
            {
                // Values below 1000 are silently ignored: setting 500 keeps the old value, while
                // setting 20000 stores it.
                if (value < 1000) return;
                dataHeartBreakTimeOut = value;
            }
        }
        private int dataHeartBreakTimeOut = DATA_HEART_BREAK_TIMEOUT;
        [Description(" 每次心跳间隔多长时间")]
        protected int HeartBreakTimeSpan { get; set; } = 1000 * 30;

        public BaseActClient(string serverIp, int serverPort, bool timeRefresh) : base()
        {
            ServerIp = serverIp; ServerPort = serverPort; TimeRefresh = timeRefresh;
            // InterfaceInfo holds the host:port text that appears in broadcast messages.
            InterfaceInfo = $"{serverIp}:{serverPort}";
        }
        public Exception ConnectException { get => connectException; set => connectException = value; }
        /// <summary>
        /// 已成功调用Start后，下次调用Start前不允许调用
        /// </summary>
        public bool HaveConnectServer { get; protected set; }
        public string ServerIp { get; private set; }
        public int ServerPort { get; private set; }
        public bool TimeRefresh { get; private set; }
        /// <summary>
        /// Parsed on every access; IPAddress.Parse throws FormatException for text that is not a
        /// numeric IP, such as a host name.
        /// </summary>
        protected IPEndPoint RemoteEP { get { return new IPEndPoint(IPAddress.Parse(ServerIp), ServerPort); } }
        public virtual void Dispose()
        {
            dispose(this);
            // The connection is stopped before the thread is ended, and the callbacks are cleared
            // last so later events reach no subscriber.
            StopConnect();
            if (dataThread != null)
                try { dataThread.Abort(); } catch { }
            dataThread = null;
            ConnectSeverSuccessEvent = null;
            ConnectSeverBreakEvent = null;
            OnInitiativeDisConnectClient = null;
        }
        /// <summary>
        /// 开始连接服务器
        /// </summary>
        /// <returns>网络是否正常，非链接服务器是否成功。
        /// </returns>
        public CommonExecuteResult Start()
        {
            CommonExecuteResult res = StartConnect();
            // When local setup fails, the watchdog is not started; success only means the local
            // side raised no error.
            if (!res.IsSuccess) return res;
            if (TimeRefresh) StartHeartBreak();
            return res;
        }

        private Thread dataThread { get; set; }
        private void StartHeartBreak()
        {
            // Each successful Start with TimeRefresh creates a new thread and replaces the
            // dataThread reference.
            dataThread = new Thread(new ThreadStart(heartBreakThreadCallBack));
            dataThread.IsBackground = true;
            dataThread.Start();
        }
        private async void heartBreakThreadCallBack()
        {
            // 每隔HeartBreakTimeSpan毫秒检查
            while (!HaveDisposed)
            {
                // While not connected, the thread only waits; it makes no reconnect attempt from
                // here.
                if (!HaveConnectServer)
                {
                    Thread.Sleep(HeartBreakTimeSpan); continue;
                }
                // Example: with the last receive 40 s ago and a 50 s timeout, it sleeps and checks
                // again.
                if ((DateTime.Now - LastReceiveDataTime).TotalMilliseconds < DataHeartBreakTimeOut)
                { Thread.Sleep(HeartBreakTimeSpan); continue; }
                //触发到之前： 客户端 一段时间没有接受到数据时，依然是连接着服务器的，准备主动断开客户端重新连接前发生
                //触发到之后主要是： 之前链接注册的Link()函数发出重新连接请求信息
                MsgBroadCast?.Invoke(FormatHelper.GetFormatString(FormatingStrID.NotReceiveDataFromSeverForAWhileTipsFormat, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")),
                    this, true);
                var callBack = OnInitiativeDisConnectClient;
                if (callBack != null)
                {
                    DisConnectClientArgs ee = new DisConnectClientArgs();
                    // A handler exception is stored and the restart still goes ahead; only
                    // CancelReConnect or disposal skips it.
                    try { await callBack(this, ee); } catch (Exception ex) { connectException = ex; }
                    // Skipping sleeps one span, but the silence check still holds next round, so
                    // the handler fires again every span until data arrives.
                    if (HaveDisposed || ee.CancelReConnect) { Thread.Sleep(HeartBreakTimeSpan); continue; }
                }
                MsgBroadCast?.Invoke(FormatHelper.GetWord(WordID.WillTryReconnectSever), this, true);
                // No sleep follows a reconnect that returns normally, so the next check runs at once and relies on
                // ReStartConnect refreshing LastReceiveDataTime or HaveConnectServer.
                if (!HaveDisposed)
                    try { ReStartConnect(); } catch (Exception ex) { connectException = ex; Thread.Sleep(HeartBreakTimeSpan); }
            }
            // Reached only after disposal ends the loop.
            StopConnect();
        }

    }
}

/*
 * Runs a TCP listener that accepts many clients and treats them as one channel.
 * AllClientTcpManager wraps MulClientTcpServer: it relays the server's events and attaches a
 * receive handler to each accepted client that passes data through a pooled buffer. It also writes
 * to every client and reads from the first one that has data. WebPortManager adapts it to
 * ISendReceiveController by timestamping messages, copying received bytes for subscribers and
 * tracking the client count in State and StateCode. It raises ReadyForConnetInstrEvent for the
 * first client ever and ReLink when the count climbs back to one. Start works once per instance,
 * and Stop runs only once.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public class WebPortManager : ISendReceiveController
    {
        readonly AllClientTcpManager Server;
        /// <summary>
        /// Appends DateTime.Now after four spaces before passing the message to MsgBroadCast.
        /// </summary>
        private void risMsgBroadCast(string msg, bool isException)
        {
            if (MsgBroadCast != null)
            {
                MsgBroadCast(string.Format("{0}    {1}", msg, DateTime.Now), this, isException);
            }
        }
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        /// <summary>
        /// 所有客户端都断开时发生
        /// </summary>
        public event Action<ISendReceiveController> AllClientDisposedEvent;
        /// <summary>
        /// 此处一定返回Task，否则出现dispose错误同时没有分配给disposeobject
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        /// <summary>
        /// 一台指定的机器接入
        /// </summary>
        public event Action<ICommunicator> NewClientConnectEvent;
        /// <summary>
        /// Raised when, after the first client, an accepted client leaves exactly one connected,
        /// for example when one reconnects after all had dropped.
        /// </summary>
        public event Action<WebPortManager> ReLink;
        /// <summary>
        /// 当心跳包启动的时候，
        /// 如果地位机器一段时间没收到数据，
        /// 那么判定连接已经出现了问题。
        /// 应该通过将此事件的arg2.CancelReConnect 设为true取消主动断开
        /// </summary>
        public event Action<WebPortManager, DisConnectClientArgs> InitiativeDisConnectClientsEvent;
        public event Action<WebPortManager, DisConnectArgs> OnSeverReStartListen;
        /// <summary>
        /// Distinguishes the first client ever accepted from later ones and is never reset.
        /// </summary>
        private bool haveBroadcastLineOn = false;
        private object disposedObj = new object();
        private bool haveDisposed = false;
        private bool haveStart = false;
        /// <summary>
        /// Replaced by "ip:port" in the constructor.
        /// </summary>
        private string interfaceInfo = "<NULL>";
        private string state = "已连接客户端数：0";
        public WebPortManager(string LocalIP,
                                     int LocalPort,
                                     bool timeRefresh,
                                     bool tcpClientUseIOThread,
                                     bool tcpClientUseThreadPool)
        {
            Server = new AllClientTcpManager(LocalIP, LocalPort,
                timeRefresh, tcpClientUseIOThread, tcpClientUseThreadPool)
            { };
            interfaceInfo = string.Format("{0}:{1}", LocalIP, LocalPort);

            Server.AcceptNewClientEvent += Server_AcceptNewClientEvent;
            Server.NewBytesReceive += Server_NewBytesReceive;
            Server.MsgBroadCast += Server_MsgBroadCast;

            Server.InitiativeDisConnectClientsEvent += Server_InitiativeDisConnectClientsEvent;
            Server.OnSeverReStartListen += Server_OnSeverReStartListen;
        }

        private void Server_NewBytesReceive(AllClientTcpManager server, byte[] bytes, int count)
        {
            // The incoming array is a pooled buffer restored once this handler returns, so
            // subscribers get their own copy.
            byte[] data = new byte[count];
            Array.Copy(bytes, data, count);
            NewBytesReceive?.Invoke(this, data, count);
        }

        private void Server_OnSeverReStartListen(AllClientTcpManager server, DisConnectArgs args)
        {
            OnSeverReStartListen?.Invoke(this, args);
        }

        private void Server_InitiativeDisConnectClientsEvent(AllClientTcpManager server, DisConnectClientArgs args)
        {
            InitiativeDisConnectClientsEvent?.Invoke(this, args);
        }

        private void Server_MsgBroadCast(string msg, bool isException)
        {
            risMsgBroadCast(msg, isException);
        }

        private void Server_AcceptNewClientEvent(AllClientTcpManager Sender,
            MyTcpClient Tcpclient)
        {
            // Each accepted client gets its own invalid handler so that the count is updated when
            // it leaves.
            Tcpclient.ClientInvalidEvent += Tcpclient_ClientInvalidEvent;
            risMsgBroadCast(Tcpclient.InterfaceInfo + "接入", false);
            if (!haveBroadcastLineOn)
            {
                haveBroadcastLineOn = true;
                ReadyForConnetInstrEvent?.Invoke(this);
            }
            else
            {
                // Example: clients A and B connect, both drop, then C connects. The count is 1, so
                // ReLink fires.
                if (Server.UnDisposedClientsCount == 1)
                {
                    ReLink?.Invoke(this);
                }
            }

            State = string.Format("已连接客户端数：{0}", Server.UnDisposedClientsCount);
            StateCode = ReceiverState.ClientsOnLine;
            // Passes this manager, not the new client, as the argument.
            NewClientConnectEvent?.Invoke(this);
        }

        private void Tcpclient_ClientInvalidEvent(MyTcpClient t)
        {
            State = string.Format("已连接客户端数：{0}", Server.UnDisposedClientsCount);
            // Any remaining client gives HaveConnectedServer, and zero gives DisConnectedServer.
            // Reaching zero also raises AllClientDisposedEvent.
            StateCode = Server.UnDisposedClientsCount > 0 ? ReceiverState.HaveConnectedServer : ReceiverState.DisConnectedServer;
            if (Server.UnDisposedClientsCount < 1)
            {
                AllClientDisposedEvent?.Invoke(this);
            }
        }

        public void Stop()
        {
            // A concurrent call returns without waiting. Bindings are cleared before the server
            // stops, so events raised during shutdown do not reach subscribers.
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposedObj);
                    return;
                }

                haveDisposed = true;

                ClearAllEventBinding();
                Server.Stop();

                Monitor.Exit(disposedObj);

            }
        }

        /// <summary>
        /// Nulls this class's callbacks and unhooks the handlers from Server, so
        /// AllClientTcpManager stops calling back into this instance.
        /// </summary>
        protected void ClearAllEventBinding()
        {
            AllClientDisposedEvent = null;

            PropertyChanged = null;

            NewClientConnectEvent = null;
            InitiativeDisConnectClientsEvent = null;
            MsgBroadCast = null;

            Server.AcceptNewClientEvent -= Server_AcceptNewClientEvent;
            Server.MsgBroadCast -= Server_MsgBroadCast;
            Server.NewBytesReceive -= Server_NewBytesReceive;
            Server.InitiativeDisConnectClientsEvent -= Server_InitiativeDisConnectClientsEvent;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 返回Task是为了做异步等待的。
        /// </summary>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }
        protected void risPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        /// <summary>
        /// A second call returns a failed result. Otherwise the result of Server.Start is returned.
        /// </summary>
        public CommonExecuteResult Start()
        {

            if (haveStart)
            {
                return new CommonExecuteResult() { InnerException = new Exception("没有释放已有的连接") };
            }
            haveStart = true;

            return Server.Start();
        }
        /// <summary>
        /// Sends to all connected clients; see AllClientTcpManager.WriteBytes.
        /// </summary>
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            return Server.WriteBytes(Content, count);
        }
        /// <summary>
        /// Adds a newline and encodes the text before broadcasting it.
        /// </summary>
        public CommonExecuteResult WriteLine(string Input)
        {
            return Server.WriteLine(Input);
        }
        /// <summary>
        /// Returns the first positive read from the clients, or -1.
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return Server.Read(buffer, offset, bufferSize);
        }
        public string InterfaceInfo
        {
            get
            {
                return interfaceInfo;
            }
            // Every assignment raises PropertyChanged for "InterfaceInfo".
            set
            {
                interfaceInfo = value;
                risPropertyChanged("InterfaceInfo");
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
                risPropertyChanged("State");
            }
        }
        /// <summary>
        /// Holds the enum's default value until the first client is accepted or lost.
        /// </summary>
        public ReceiverState StateCode { get; protected set; }

        public bool IsUseIOThread { get; set; }

    }

    /// <summary>
    /// Wraps MulClientTcpServer and re-raises its events with this manager as the sender.
    /// </summary>
    public sealed class AllClientTcpManager
    {
        readonly MulClientTcpServer Server;
        /// <summary>
        /// Read live from the server on each access, so consecutive reads can differ.
        /// </summary>
        public int UnDisposedClientsCount
        {
            get
            {
                return Server.UnDisposedClientsCount;
            }
        }

        public event Action<AllClientTcpManager, DisConnectClientArgs> InitiativeDisConnectClientsEvent;
        public event Action<AllClientTcpManager, DisConnectArgs> OnSeverReStartListen;
        
        private object disposedObj = new object();
        private bool haveDisposed = false;
        private bool haveStart = false;
        public AllClientTcpManager(string LocalIP,
                                     int LocalPort,
                                     bool timeRefresh,
                                     bool tcpClientUseIOThread,
                                     bool tcpClientUseThreadPool)
        {
            Server = new MulClientTcpServer(LocalIP, LocalPort, timeRefresh, tcpClientUseIOThread,tcpClientUseThreadPool);
            Server.MsgBroadCast += Server_MsgBroadCast;
            Server.AcceptNewClientEvent += Server_AcceptNewClientEvent;
            Server.InitiativeDisConnectClientsEvent += Server_InitiativeDisConnectClientsEvent;
            Server.OnSeverReStartListen += Server_OnSeverReStartListen;
        }

        private void Server_OnSeverReStartListen(MulClientTcpServer server, DisConnectArgs args)
        {
            OnSeverReStartListen?.Invoke(this, args);
        }

        private void Server_InitiativeDisConnectClientsEvent(MulClientTcpServer server, DisConnectClientArgs args)
        {
            InitiativeDisConnectClientsEvent?.Invoke(this, args);
        }

        private void Server_MsgBroadCast(string msg, bool isException)
        {
            MsgBroadCast?.Invoke(msg, isException);
        }

        public event Action<string, bool> MsgBroadCast;
        public event Action<AllClientTcpManager, byte[], int> NewBytesReceive;
        public event Action<AllClientTcpManager, MyTcpClient> AcceptNewClientEvent;

        private void Server_AcceptNewClientEvent(MulClientTcpServer Sender, MyTcpClient Tcpclient)
        {
            // The accept event is raised before the receive handler is attached, so subscribers
            // see the client first.
            AcceptNewClientEvent?.Invoke(this, Tcpclient);
            Tcpclient.UnBufferedReceiveDataEvent += (buffer, count, sender) =>
            {
                // Data is dropped when no one subscribes or TryGet fails. The pooled buffer is
                // restored right after the handlers return, so subscribers must copy anything they
                // keep.
                if (NewBytesReceive != null)
                {
                    if (BufferPool.TryGet(out byte[] bufferPooled, count))
                    {
                        Array.Copy(buffer, bufferPooled, count);
                        NewBytesReceive?.Invoke(this, bufferPooled, count);
                        BufferPool.Restore(bufferPooled); 
                    }
                }
            };
        }
        public CommonExecuteResult WriteLine(string Data)
        {
            // Encoding.Default depends on the runtime and the system settings, so the bytes sent
            // can differ between machines.
            Data += Environment.NewLine;
            byte[] bytes = Encoding.Default.GetBytes(Data);
            return WriteBytes(bytes, bytes.Length);
        }
        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            // The per-client results are ignored. Success is returned whenever at least one client
            // exists.
            var clients = Server.GetTcpClients();
            if (clients.Length > 0)
            {
                for (int index = 0; index < clients.Length; index++)
                {
                    clients[index].WriteBytes(Content, count);
                }
                return CommonExecuteResult.Success;
            }
            else
            {
                return new CommonExecuteResult().SetInnerExecption("没有客户端连接");
            }
        }

        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            var clients = Server.GetTcpClients();
            if (clients.Length > 0)
            {
                for (int index = 0; index < clients.Length; index++)
                {
                    // Clients are tried in the order that GetTcpClients returns them. Example: A
                    // returns 0 and B returns 12, so the result is 12.
                    int readCount = clients[index].Read(buffer, offset, bufferSize);
                    if (readCount > 0)
                    {
                        return readCount;
                    }
                }
                // -1 means that no client produced data or that no client is connected.
                return -1;
            }
            else
            {
                return -1;
            }
        }

        public CommonExecuteResult Start()
        {

            if (haveStart)
            {
                // Start works only once per instance.
                return new CommonExecuteResult() { InnerException = new Exception("没有释放已有的连接") };
            }
            haveStart = true;

            return Server.Start();
        }
        public void Stop()
        {
            // Unhooks from the server and clears this class's callbacks before stopping the
            // server, so shutdown messages go nowhere. A concurrent call returns immediately.
            if (Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposedObj);
                    return;
                }

                haveDisposed = true;

                Server.MsgBroadCast -= Server_MsgBroadCast;
                Server.AcceptNewClientEvent -= Server_AcceptNewClientEvent;
                Server.InitiativeDisConnectClientsEvent -= Server_InitiativeDisConnectClientsEvent;
                Server.OnSeverReStartListen -= Server_OnSeverReStartListen;

                MsgBroadCast = null;
                AcceptNewClientEvent = null;
                InitiativeDisConnectClientsEvent = null;

                Server.Stop();
                Monitor.Exit(disposedObj);
            }
        }

    }
}

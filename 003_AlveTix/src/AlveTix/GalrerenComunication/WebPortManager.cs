/*
 * Adapts an AllClientTcpManager server to the communicator, receiver and sender interfaces. It
 * forwards the server's messages, received bytes, restart and idle-disconnect events to its own
 * subscribers. It also tracks connected-client counts in State and StateCode for property-change
 * listeners. Start, WriteBytes, WriteLine and Read are delegated to the server, and Stop detaches
 * its handlers before stopping the server.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using QuariLor;
using AlveTix.GalrerenComunication.Tcp;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// Its fields are never assigned, so AsyncState is always null, CompletedSynchronously and
    /// IsCompleted are always false, and the wait handle is the MyWaitHandle created with the
    /// instance.
    /// </summary>
    public class MyAsyncResult : IAsyncResult
    {
        private object asyncState = null;

        public object AsyncState
        {
            get { return asyncState; }
        }

        private WaitHandle asyncWaitHandle = new MyWaitHandle();

        public WaitHandle AsyncWaitHandle
        {
            get { return asyncWaitHandle; }
        }

        private bool completedSynchronously = false;

        public bool CompletedSynchronously
        {
            get { return completedSynchronously; }
        }

        private bool isCompleted = false;
        public bool IsCompleted
        {
            get { return isCompleted; }
        }
    }

    /// <summary>
    /// Adds no members of its own to WaitHandle.
    /// </summary>
    public class MyWaitHandle : WaitHandle
    {


    }

    public class WebPortManager : ISendReceiveController, ICommunicator, IDataReceiver, IDataSender, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor; every network operation of this class goes through it.
        /// </summary>
        private readonly AllClientTcpManager Server;
        #region ICommunicator Implements
        /// <summary>
        /// Appends the current local time to each message before passing it on with this instance
        /// as sender.
        /// </summary>
        private void risMsgBroadCast(string msg, bool isException)
        {
            if (MsgBroadCast != null)
            {
                MsgBroadCast(string.Format("{0}    {1}", msg, System.DateTime.Now), this, isException);
            }
        }

        public Action<string, ICommunicator, bool> MsgBroadCast
        {
            get;
            set;
        }

        public event Action<ISendReceiveController> AllClientDisposedEvent;
        /// <summary>
        /// Invoked only for the first client ever accepted, tracked by haveBroadcastLineOn.
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        #endregion
        /// <summary>
        /// 准备就绪,等待信息生成
        /// </summary>
        public event Action<ICommunicator> NewClientConnectEvent;
        /// <summary>
        /// 强制重连
        /// </summary>
        public event Action<WebPortManager> ReLink;


        public event Action<WebPortManager, DisConnectClientArgs> InitiativeDisConnectClientsEvent;
        public event Action<WebPortManager, DisConnectArgs> OnSeverReStartListen;

        /// <summary>
        /// The server is created but not started; Start must be called to begin listening.
        /// InterfaceInfo starts as LocalIP:LocalPort.
        /// </summary>
        public WebPortManager(string LocalIP, int LocalPort, bool timeRefresh, bool tcpClientUseIOThread, bool tcpClientUseThreadPool)
        {
            Server = new AllClientTcpManager(LocalIP, LocalPort, timeRefresh, tcpClientUseIOThread, tcpClientUseThreadPool);
            interfaceInfo = string.Format("{0}:{1}", LocalIP, LocalPort);
            Server.AcceptNewClientEvent += OneClientTcpManager_AcceptNewClientEvent;
            Server.NewBytesReceive += Server_NewBytesReceive;
            Server.MsgBroadCast += Server_MsgBroadCast;
            Server.InitiativeDisConnectClientsEvent += Server_InitiativeDisConnectClientsEvent;
            Server.OnSeverReStartListen += Server_OnSeverReStartListen;
        }

        private void Server_NewBytesReceive(AllClientTcpManager arg1, byte[] arg2, int count)
        {
            // Copies exactly count bytes into a new array, so subscribers get an array whose
            // length equals count and which does not share the server's buffer.
            byte[] data = new byte[count];
            Array.Copy(arg2, data, count);
            NewBytesReceive?.Invoke(this, data, count);
        }

        private void Server_OnSeverReStartListen(AllClientTcpManager arg1, DisConnectArgs arg2)
        {
            OnSeverReStartListen?.Invoke(this, arg2);
        }

        private void Server_InitiativeDisConnectClientsEvent(AllClientTcpManager arg1, DisConnectClientArgs arg2)
        {
            InitiativeDisConnectClientsEvent?.Invoke(this, arg2);
        }

        private void Server_MsgBroadCast(string arg1, bool arg2)
        {
            risMsgBroadCast(arg1, arg2);
        }

        /// <summary>
        /// 用于指示是否已经广播过设备连线
        /// </summary> 
        private bool haveBroadcastLineOn = false;

        /// <summary>
        /// 当新客户端接入时
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Tcpclient"></param>
        private void OneClientTcpManager_AcceptNewClientEvent(AllClientTcpManager Sender, MyTcpClient Tcpclient)
        {
            // Subscribing to ClientInvalidEvent lets State and StateCode be updated when this
            // client drops.
            Tcpclient.ClientInvalidEvent += Tcpclient_ClientInvalidEvent;
            risMsgBroadCast(Tcpclient.InterfaceInfo + "接入", false);
            // The first client ever raises ReadyForConnetInstrEvent. Example: if later all clients
            // have dropped and one reconnects, the live count is 1, so ReLink is raised; a second
            // client joining a live one raises neither.
            if (haveBroadcastLineOn == false)
            {
                haveBroadcastLineOn = true;
                ReadyForConnetInstrEvent?.Invoke(this);
            }
            else
            {
                if (Server.UnDisposedClientsCount == 1)//只有一个客户端在线
                {
                    ReLink?.Invoke(this);
                }
            }
            // The count is read from the server each time, so disposed clients still in its list
            // are not counted.
            State = string.Format("已连接客户端数：{0}", Server.UnDisposedClientsCount);
            StateCode = ReceiverState.ClientsOnLine;
            NewClientConnectEvent?.Invoke(this);
        }

        private void Tcpclient_ClientInvalidEvent(MyTcpClient t)
        {
            State = string.Format("已连接客户端数：{0}", Server.UnDisposedClientsCount);
            // Any remaining live client gives LostClientsOnline; zero gives Remove and also raises
            // AllClientDisposedEvent below.
            StateCode = Server.UnDisposedClientsCount > 0 ? ReceiverState.LostClientsOnline : ReceiverState.Remove;

            if (Server.UnDisposedClientsCount < 1)
            {
                AllClientDisposedEvent?.Invoke(this);
            }
        }

        #region ICommunicator接口

        private object disposedObj = new object();
        private bool haveDisposed = false;

        /// <summary>
        /// 释放Tcp服务器和未未释放的客户端
        /// </summary>
        public void Stop()
        {
            // Uses the same TryEnter pattern as the server's Stop: a concurrent call returns at
            // once, and a later one finds haveDisposed set.
            if (System.Threading.Monitor.TryEnter(disposedObj))
            {
                if (haveDisposed)
                    System.Threading.Monitor.Exit(disposedObj);
                else
                {
                    haveDisposed = true;
                    ClearAllEventBinding();
                    Server.Stop();
                    System.Threading.Monitor.Exit(disposedObj);
                }
            }
        }

        /// <summary>
        /// Clears this object's own subscribers and detaches its handlers from Server, so server
        /// events stop reaching this instance.
        /// </summary>
        protected void ClearAllEventBinding()
        {
            AllClientDisposedEvent = null;
            PropertyChanged = null;
            NewClientConnectEvent = null;
            InitiativeDisConnectClientsEvent = null;
            MsgBroadCast = null;
            Server.AcceptNewClientEvent -= OneClientTcpManager_AcceptNewClientEvent;
            Server.MsgBroadCast -= Server_MsgBroadCast;
            Server.NewBytesReceive -= Server_NewBytesReceive;
            Server.InitiativeDisConnectClientsEvent -= Server_InitiativeDisConnectClientsEvent;
        }
        /// <summary>
        /// 对象属性更改事件,
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }

        protected void risPropertyChanged(string prop)
        {
            if (PropertyChanged != null)//顺序执行事件绑定函数
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        /// <summary>
        /// 标识是否已经开始侦听
        /// </summary>
        private bool haveStart = false;
        public QuariLor.CommonExecuteResult Start()
        {
            // haveStart is set before Server.Start runs, so every later call returns this failure
            // result, even when the first start failed.
            if (haveStart)
                return new CommonExecuteResult() { InnerException = new Exception("没有释放已有的连接") };
            haveStart = true;
            return Server.Start();
        }
        /// <summary>
        /// Sending is delegated directly to the server along with its result.
        /// </summary>
        public  CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            return Server.WriteBytes(Content, count);
        }

        public  CommonExecuteResult WriteLine(string Input)
        {
            return Server.WriteLine(Input);
        }
         
        private string interfaceInfo = "<NULL>";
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

        private string state = "已连接客户端数：0";
        /// <summary>
        /// 状态
        /// </summary>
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

        public ReceiverState StateCode { get; protected set; }

        public bool IsUseIOThread { get; set; }

        #endregion

        #region IDataReceiver Implements

        /// <summary>
        /// Reading is delegated directly to the server, which fills buffer from offset and returns
        /// its count.
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return Server.Read(buffer, offset, bufferSize);
        }
        #endregion
    }
}

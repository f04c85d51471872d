/*
 * Adapts ActTcpClient to ISendReceiveController. It forwards messages, idle-disconnect requests
 * and received bytes with this manager as the sender. Connect and break notifications are turned
 * into State text, StateCode and PropertyChanged. The first successful connection raises
 * ReadyForConnetInstrEvent and every later one raises ReconnectServerEvent. Start works once, and
 * Stop disposes the inner client before clearing the caller's callbacks.
 */
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public class ActTcpClientManager : ISendReceiveController
    {
        /// <summary>
        /// 内置断线重连的功能
        /// </summary>
        private readonly ActTcpClient ActTcpClient;
        /// <summary>
        /// Set by Stop so that a second Stop does nothing.
        /// </summary>
        private bool haveDisposed;
        /// <summary>
        /// 此处一定返回Task，否则出现dispose错误同时没有分配给disposeobject
        /// </summary>
        public Func<ISendReceiveController, Task> ReadyForConnetInstrEvent { get; set; }
        public event Action<ActTcpClientManager> ReconnectServerEvent;
        public event Action<ActTcpClientManager> ConnectSeverBreakEvent;
        /// <summary>
        /// 当配置心跳包时，用户可以选择当服务器一段时间没有数据交互时要主动断开连接，并重连服务器。
        /// </summary>
        public event Action<ActTcpClientManager, DisConnectClientArgs> OnInitiativeDisConnectClient;


        /// <summary>
        /// 返回Task是为了做异步等待的。
        /// </summary>
        public Func<IDataReceiver, byte[], int, Task> NewBytesReceive { get; set; }
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        /// <summary>
        /// test
        /// </summary>
        public static void Test()
        {
            // Connects to port 8113 on the first local IP reported by ListAllLocalIP, with
            // heartbeat, IO thread and thread pool on, and prints every message to the console.
            var localIps = MulClientTcpServer.ListAllLocalIP();
            ActTcpClientManager manager = new ActTcpClientManager(localIps[0], 8113, true, true, true);

            byte[] bytes = new byte[10240];

            manager.MsgBroadCast = (s, c, b) =>
            {
                Console.WriteLine(s);
            };
            manager.Start();
        }
        /// <summary>
        /// Starts as disconnected until the inner client reports its first connection.
        /// </summary>
        public ReceiverState StateCode { get; set; } = ReceiverState.DisConnectedServer;
        /// <summary>
        /// Never reset, so every connection after the first one, including those following a break,
        /// is reported as a reconnect.
        /// </summary>
        private bool haveBroadcastLineOn = false;
        private string state = "未连接服务器";
        /// <param name="isUseIOThread">防止异步await的时候丢失线程信息、无效信息的录入、ui刷新的时候容易崩溃这儿建议为true。但是false会提高性能。</param>
        public ActTcpClientManager(string serverIp, int serverPort, bool heartBreak, bool isUseIOThread, bool isUseThreadPool)
        {
            IsUseIOThread = isUseIOThread;
            // The inner client is always created with useBuffer set to true, and the heartbeat
            // flag is passed through.
            ActTcpClient = new ActTcpClient(serverIp, serverPort, heartBreak, true, isUseIOThread, isUseThreadPool);
            ActTcpClient.ConnectSeverSuccessEvent +=
                ActTcpClient_ConnectSeverSuccessEvent;

            ActTcpClient.ConnectSeverBreakEvent +=
                ActTcpClient_ConnectSeverBreakEvent;

            ActTcpClient.MsgBroadCast = (msg, send, isError) =>
            {
                MsgBroadCast?.Invoke(msg, this, isError);
            };
            ActTcpClient.OnInitiativeDisConnectClient += (sender, e) =>
                {
                    OnInitiativeDisConnectClient?.Invoke(this, e);
                };
            // The bytes buffer comes from a pool and goes back to it once the inner handler
            // returns, so a copy is passed on; an async subscriber may read it after that.
            ActTcpClient.NewBytesReceive += (send, bytes, count) =>
            {
               byte[] data = new byte[count];
               Array.Copy(bytes, data, count);
               NewBytesReceive?.Invoke(this, data, count);
            };
        }

        /// <summary>
        /// Runs on the inner client's invalid handler, before that handler starts the next connect
        /// attempt.
        /// </summary>
        private void ActTcpClient_ConnectSeverBreakEvent(ActTcpClient client)
        {
            State = "未连接服务器";
            StateCode = ReceiverState.DisConnectedServer;
            ConnectSeverBreakEvent?.Invoke(this);
        }

        private void ActTcpClient_ConnectSeverSuccessEvent(ActTcpClient client)
        {
            State = "已连接服务器";
            StateCode = ReceiverState.HaveConnectedServer;
            // Example: the first connection raises ReadyForConnetInstrEvent. A later break
            // followed by a successful reconnect raises ReconnectServerEvent instead.
            if (!haveBroadcastLineOn)
            {
                haveBroadcastLineOn = true;
                ReadyForConnetInstrEvent?.Invoke(this);
            }
            else
            {
                ReconnectServerEvent?.Invoke(this);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public string State
        {
            get
            {
                return state;
            }
            // Every assignment raises PropertyChanged for "State", even when the text is
            // unchanged.
            protected set
            {
                state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("State"));
            }
        }
        public bool HaveStarted { get; private set; }=false;

        /// <summary>
        /// Drops the caller-assigned callbacks so that nothing further reaches the owner after
        /// Stop.
        /// </summary>
        private void ClearAllEventBinding()
        {
            ReadyForConnetInstrEvent = null;
            MsgBroadCast = null;

            PropertyChanged = null;

            NewBytesReceive = null;
        }

        public CommonExecuteResult Start()
        {
            CommonExecuteResult result = new CommonExecuteResult();
            // HaveStarted is never cleared, so a second Start always fails, even after Stop.
            if (HaveStarted)
            {
                result.InnerException = new Exception("已连接的对象还没销毁");
                return result;
            }

            HaveStarted = true;
            ActTcpClient.Start();
            result.IsSuccess = true;
            return result;
        }

        public void Stop()
        {
            // The inner client is disposed before the bindings are cleared, so messages raised
            // during disposal can still reach subscribers.
            if (haveDisposed)
            {
                return;
            }

            haveDisposed = true;
            ActTcpClient.Dispose();

            ClearAllEventBinding();
        }
        public bool IsUseIOThread { get; set; } = true;

        public CommonExecuteResult WriteBytes(byte[] Content, int count)
        {
            return ActTcpClient.WriteBytes(Content, count);
        }

        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return ActTcpClient.Read(buffer, offset, bufferSize);
        }

        /// <summary>
        /// Returns the inner client's "ip:port" text.
        /// </summary>
        public string InterfaceInfo => ActTcpClient.InterfaceInfo;
    }
}

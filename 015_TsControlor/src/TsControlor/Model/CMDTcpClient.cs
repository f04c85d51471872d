/*
 * A TCP client that sends commands to a server and delivers replies by polling. Start connects
 * asynchronously; WriteBytes connects synchronously when there is no client, retries once through
 * a fresh connection when a write fails, and starts a one-second receive timer that reads
 * available bytes and passes them to NewBytesReceive in pooled buffers. An optional heartbeat
 * timer checks each minute for silence and raises InitiativeDisConnectClientEvent before
 * reconnecting. Connecting and disposing are serialized through setTcpClientKey, and Stop shuts
 * everything down for good.
 */
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Tcp;
using System;
using System.Net.Sockets;
using System.Timers;
using QuariLor;

namespace TsControlor.Model
{
    public class CMDTcpClient : ISendReceiveController, ICommunicator, IDataReceiver, IDataSender, System.ComponentModel.INotifyPropertyChanged
    {
        readonly int readTimeOut;
        System.Timers.Timer dateTimmer;
        private DateTime lastReceiveTime = DateTime.Now;
        /// <summary>
        /// One-shot timer restarted at the end of each tick, so polls never overlap and each starts
        /// about a second after the previous one ends.
        /// </summary>
        System.Timers.Timer receiveTimmer = new System.Timers.Timer(1000) { AutoReset = false };
        /// <summary>
        /// Set by a successful SetTcpClient; the heartbeat clears it before raising its event to
        /// see whether a handler reconnected meanwhile.
        /// </summary>
        private bool TcpClientJustConnect = false;
        private TcpClient TcpClient = null;
        public Action<string, ICommunicator, bool> MsgBroadCast { get; set; }
        bool isStarted = false;
        /// <summary>
        /// 接口
        /// </summary>
        public string InterfaceInfo { get; private set; }

        public Func<ISendReceiveController, System.Threading.Tasks.Task> ReadyForConnetInstrEvent { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private string state = "未连接服务器";
        public string State { get => state;
            set {
                state = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("State"));
            }

        }
        /// <summary>Running while the client is connected to the server, Idle otherwise.</summary>
        public ReceiverState StateCode => TcpClient != null && TcpClient.Connected ? ReceiverState.Running : ReceiverState.Idle;
        /// <summary>
        /// Set only by Stop; once true, writes fail and neither timer is restarted.
        /// </summary>
        bool haveDisposed = false;
        object clientObj = new object();
        public event Action<CMDTcpClient,DisConnectClientArgs> InitiativeDisConnectClientEvent;

        /// <summary>
        /// 新byte接收
        /// </summary>
        public Func<IDataReceiver, byte[], int, System.Threading.Tasks.Task> NewBytesReceive { get; set; }
        public string HostName { get; private set; }
        public int SeverPort { get; private set; }

        /// <summary>
        /// heartBreak turns on the silence check; readTimeOut in ms becomes the socket
        /// ReceiveTimeout on connections made by SetTcpClient.
        /// </summary>
        public CMDTcpClient(string ip, int port, bool heartBreak,  int readTimeOut = 30000)
        {
            HostName = ip;
            SeverPort = port;
            InterfaceInfo = ip + ":" + port;
            this.readTimeOut = readTimeOut;

            receiveTimmer.Elapsed += receiveTimmer_Elapsed;

            if (heartBreak)
            {
                dateTimmer = new System.Timers.Timer() { AutoReset = false, Interval = 60000 };
                dateTimmer.Elapsed += DateTimmer_Elapsed;
                dateTimmer.Start();
            }
        }

        private void DateTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (haveDisposed) return;
            // lastReceiveTime moves only when bytes arrive, so the first check can fire a minute
            // after construction if nothing has been received.
            if ((DateTime.Now - lastReceiveTime).TotalSeconds >= 60)
            {
                MsgBroadCast?.Invoke($"一段时间和服务器没有数据交互", this, false);

                // Cleared so that a SetTcpClient run by an event handler shows up in the check
                // below.
                TcpClientJustConnect = false;
                var args = new DisConnectClientArgs();
                InitiativeDisConnectClientEvent?.Invoke(this, args);
                if (TcpClientJustConnect)
                {
                    //设备主动断开连接的时候，此时信号是合格的，但是设备没有响应
                    return;
                }
                // A handler can set CancelReConnect to keep the current client; otherwise the
                // client is closed and reconnected synchronously.
                if (args.CancelReConnect) return;
                MsgBroadCast?.Invoke($"客户端重新连接服务器", this, false);
                DisposeTcpClient();
                SetTcpClient();
            }

            // The timer is one-shot, so it is rearmed here to check again a minute later.
            if (dateTimmer != null && !haveDisposed)
            {
                dateTimmer.Start();
            }
        }

        /// <summary>
        /// 数据接受
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void receiveTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var client = this.TcpClient;
            if (client == null) return;
            byte[] buff = new byte[1024];
            int length = -1;
            bool success = true;
            try
            {
                var stream = client.GetStream();
                // Reading only when DataAvailable keeps the tick from blocking on an idle socket;
                // at most 1024 bytes are taken per tick.
                if (stream.DataAvailable)
                {
                    length = client.GetStream().Read(buff, 0, buff.Length);
                }
            }
            catch (Exception er)
            {
                // A read failure closes the client and stops polling; the next WriteBytes
                // reconnects and restarts it.
                MsgBroadCast?.Invoke(er.Message, this, true);
                DisposeTcpClient();
                success = false;
            }
            if (length > 0)
            {
                lastReceiveTime = DateTime.Now;
                byte[] bytes;
                // Data is handed on only when a handler is set and BufferPool supplies a buffer
                // for length bytes; otherwise the bytes read in this tick go no further.
                if (NewBytesReceive != null && BufferPool.TryGet(out bytes, length))
                {
                    Array.Copy(buff, bytes, length);
                    var task = NewBytesReceive?.Invoke(this, bytes, length);
                    // The pooled buffer is returned once the handler's Task has finished.
                    if (task != null)
                    {
                        task.ContinueWith(_ => BufferPool.Restore(bytes));
                    }
                    else
                    {
                        BufferPool.Restore(bytes);
                    }
                }
            }
            if (success && (!haveDisposed))
            {
                receiveTimmer.Start();
            }
        }
        #region 开始、结束
       public CommonExecuteResult Start()
        {
            CommonExecuteResult result = new CommonExecuteResult();
            // Later calls report success without doing anything, also after Stop or after a failed
            // connect.
            if (isStarted)
            {
                result.IsSuccess = true;
                return result;
            }
            isStarted = true;
            // This path sets no ReceiveTimeout and starts no polling; polling begins with the
            // first successful write.
            TcpClient = new TcpClient();
            try
            {
                // The callback completes the connect with EndConnect; a failed asynchronous
                // connect is reported and the client is released.
                TcpClient.BeginConnect(HostName, SeverPort, (ar) =>
                {
                    var client = (TcpClient)ar.AsyncState;
                    try
                    {
                        client.EndConnect(ar);
                    }
                    catch (Exception ex)
                    {
                        MsgBroadCast?.Invoke(ex.Message, this, true);
                        // Only the client this call created is released, so a client made by
                        // SetTcpClient in the meantime is left alone.
                        if (ReferenceEquals(this.TcpClient, client)) DisposeTcpClient();
                        return;
                    }
                    State = "已连接服务器";
                    ReadyForConnetInstrEvent?.Invoke(this);
                }, TcpClient);
                result.IsSuccess = true;
            }
            catch (Exception er)
            {
                MsgBroadCast?.Invoke(er.Message, this, true);
                DisposeTcpClient();
                result.InnerException = er;
            }
            return result;
        }

        public void Stop()
        {
            if (haveDisposed) return;
            haveDisposed = true;
            // Timers are stopped and disposed before the client, and haveDisposed keeps a running
            // tick from rearming them.
            receiveTimmer.Stop();
            receiveTimmer.Dispose();
            if(dateTimmer!=null)
            {
                dateTimmer.Stop();
                dateTimmer.Dispose();
            }
            DisposeTcpClient();
        }
        #endregion
        #region
        /// <summary>
        /// 写数据，返回写数据是否成功
        /// </summary>
        /// <param name="Content"></param>
        /// <returns></returns>
        public CommonExecuteResult WriteBytes(byte[] Content,int count)
        {
            if (haveDisposed) return new CommonExecuteResult().SetInnerExecption("连接已关闭");
            // With no client, connect synchronously, write once and start polling only if the
            // write succeeded.
            if (this.TcpClient == null)
            {
                var result = SetTcpClient();
                if (!result.IsSuccess) return result;
                result = writeBytes(Content, count);
                if (result.IsSuccess) receiveTimmer.Start();  
                return result;
            }
            var msg = writeBytes(Content, count);
            // writeBytes has already disposed the failed client, so one fresh connection and one
            // retry are made; a second failure is returned as it is.
            if (!msg.IsSuccess)
            {
                msg = SetTcpClient();
                if (!msg.IsSuccess) return msg;
                msg = writeBytes(Content, count);
                if (msg.IsSuccess) receiveTimmer.Start();
                return msg;
            }
            receiveTimmer.Start();
            return msg;
        }
        private CommonExecuteResult SetTcpClient()
        {
            bool IsSuccess = false;
            Exception er=null;
            // TryEnter does not wait: if another thread is connecting or disposing, nothing is
            // connected and a failed result with a null exception comes back. Monitor is
            // reentrant, so DisposeTcpClient in the catch still runs on this thread.
            if (System.Threading.Monitor.TryEnter(setTcpClientKey))
            {
                receiveTimmer.Stop();
                TcpClient = new TcpClient();
                try
                {
                    TcpClient.Connect(HostName, SeverPort);
                    // ReceiveTimeout is applied only after Connect succeeds.
                    TcpClient.ReceiveTimeout = readTimeOut;
                    IsSuccess = true;
                }
                catch (Exception e)
                {
                    er = e;
                    MsgBroadCast?.Invoke(e.Message, this, true);
                    DisposeTcpClient();
                    IsSuccess = false;
                }
                System.Threading.Monitor.Exit(setTcpClientKey);
            }
            if (IsSuccess)
            {
                TcpClientJustConnect = true;
                State = "已连接服务器";
                return CommonExecuteResult.Success;
            }
            else
                return new CommonExecuteResult(er);
        }

        object setTcpClientKey = new object();
        /// <summary>
        ///断开TCP连接
        /// </summary>
        private void DisposeTcpClient()
        {
            // When another thread holds the key, for example during SetTcpClient, nothing is
            // closed.
            if (System.Threading.Monitor.TryEnter(setTcpClientKey))
            {
                receiveTimmer.Stop();
                if (this.TcpClient != null)
                {
                    MyTcpClient.CloseAndDisposeTcpClient(this.TcpClient);
                    this.TcpClient = null;
                }
                State = "未连接服务器";
                System.Threading.Monitor.Exit(setTcpClientKey);
            }
        }

        private CommonExecuteResult writeBytes(byte[] Content, int count)
        {
            try
            {
                NetworkStream stream = this.TcpClient.GetStream();
                stream.Write(Content, 0, count);
                stream.Flush();
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                MsgBroadCast?.Invoke(ex.Message, this, true);
                DisposeTcpClient();
                return new CommonExecuteResult(ex);
            }
        }
        /// <summary>
        /// 写带换行符的字符
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public CommonExecuteResult WriteLine(string Input)
        {
            // Encoding.Default depends on the platform: the system ANSI code page on .NET
            // Framework, UTF-8 on .NET Core and later.
            Input = Input + Environment.NewLine;
            byte[] msgData = System.Text.Encoding.Default.GetBytes(Input);
            return this.WriteBytes(msgData, msgData.Length);
        }
        #endregion
        /// <summary>
        /// Always returns -1 without touching the buffer; received data reaches callers only
        /// through NewBytesReceive.
        /// </summary>
        public int Read(byte[] buffer, int offset, int bufferSize)
        {
            return -1;
        }

        public bool IsUseIOThread { get; set; }
    }
}

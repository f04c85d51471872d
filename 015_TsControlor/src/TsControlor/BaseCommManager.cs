/*
 * Wraps one transport, chosen from the connection parameters (TCP client, TCP server, Bluetooth or
 * serial port), behind a common start, stop and write surface, and relays its callbacks. Received
 * bytes go from the transport into Comm_NewBytesReceive, which awaits OnNewBytesReceive and then
 * may echo them through CmdBroadCast. The transport's ready signal is passed on to
 * OnReadyForReadData. BaseFastDataReceiver puts its own decoder into OnNewBytesReceive: it
 * throttles incoming text, keeps it in a bounded queue, and has a worker thread drain that queue
 * through the subclass's GetModel, raising OnDataReceive for each parsed value.
 */
using InTheHand.Net.Sockets;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TsControlor
{
    public partial class TSCSTR
    {
      
    }
}
namespace TsControlor.Sensor
{
    #region BaseCommManager

    public abstract class BaseCommManager
    {
        /// <summary>
        /// Set once in the constructor; initialComm reads it to choose and configure the transport.
        /// </summary>
        readonly protected AlveTix.GalrerenComunication.CommunicationParam Param;

        /// <summary>
        /// Used only for the Bluetooth connect method; it stays null when the one-argument
        /// constructor is used.
        /// </summary>
        BluetoothDeviceInfo BluetoothDeviceInfo;

        /// <summary>
        /// Returns an empty string until a transport exists, so callers can read it at any time.
        /// </summary>
        public string InterfaceInfo
        {
            get
            {
                if (comm != null)
                {
                    return comm.InterfaceInfo;
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// Assigned only inside initialComm, so Write and WriteByte need a transport created
        /// through Start first.
        /// </summary>
        protected AlveTix.GalrerenComunication.ISendReceiveController comm { get; private set; }

        /// <summary>
        /// When false, Start creates no transport and only raises the ready callback, and Stop
        /// leaves the transport running, so the port is treated as shared.
        /// </summary>
        [Description("BaseCommManager对象关闭时，是否关闭通讯")]
        protected bool isEnableCloseComm { get; set; } = true;

        /// <summary>
        /// 是否广播下发的命令
        /// </summary>
        public bool BroadCastCmd { get; set; } = false;
        /// <summary>
        /// Makes Stop run once; after it is set, WriteByte returns a port-closed result.
        /// </summary>
        bool isStopped = false;

        public BaseCommManager(AlveTix.GalrerenComunication.CommunicationParam param)
        {
            this.Param = param;
        }

        public BaseCommManager(AlveTix.GalrerenComunication.CommunicationParam param, BluetoothDeviceInfo bluetoothDeviceInfo)
        {
            this.Param = param;
            this.BluetoothDeviceInfo = bluetoothDeviceInfo;
        }

        /// <summary>
        /// The transport calls this for each received chunk. The subscriber is awaited first, so
        /// the echo through BroadCmd happens only after OnNewBytesReceive finishes. Copying the
        /// delegate to a local keeps a concurrent reset to null from causing a call on null.
        /// </summary>
        async Task Comm_NewBytesReceive(AlveTix.GalrerenComunication.IDataReceiver receiver, byte[] bytes, int count)
        {
            var handler = OnNewBytesReceive;
            if (handler != null)
            {
                await handler.Invoke(bytes, count);
            }
            BroadCmd(bytes, count);
        }

        #region EventAddEntry

        /// <summary>
        /// 监控通信命令
        /// </summary>
        public Action<string> CmdBroadCast { get; set; }

        public Action<string> MsgBroadCast { get; set; }

        /// <summary>
        /// With isEnableCloseComm set, a fresh transport is built. Otherwise the ready callback is
        /// raised at once with the current comm, so OnReadyForReadData still fires.
        /// </summary>
        public virtual async Task<QuariLor.CommonExecuteResult> Start()
        {
            if (isEnableCloseComm)
            {
                return initialComm();
            }
            else
            {
                await CommReadyForConnetInstrEvent(comm);
                return QuariLor.CommonExecuteResult.Success;   //端口复用不需要重新启动
            }
        }

        /// <summary>
        /// Wraps StartAndWaitReady in a cancelable operation, so the task ends when the device
        /// signals ready, when startup fails, or when the token is cancelled.
        /// </summary>
        async public Task<QuariLor.CommonExecuteResult> StartAndReady(CancellationToken token) 
        {
            using (var opt = new QuataLor.Async.CancelableOperation<QuariLor.CommonExecuteResult>(StartAndWaitReady).WithToken(token))
            {
                return await opt.Start();
            }
        }

        /// <summary>
        /// Installs OnReadyForReadData before calling Start, so a ready signal raised during Start
        /// is not missed. This replaces any handler set earlier. A failed Start completes the
        /// pending task with its exception; otherwise the method waits for the transport's ready
        /// callback.
        /// </summary>
        async Task<QuariLor.CommonExecuteResult> StartAndWaitReady(QuataLor.Async.InnerToken token)
        {
            TaskCompletionSource<QuataLor.Async.TSExecuteResult<QuataLor.Async.Unit>> tcs = null;
            QuataLor.Async.Completation cmp = default(QuataLor.Async.Completation);
            using (token.RegistComplete<QuataLor.Async.Unit>(out tcs, out cmp))
            {
                OnReadyForReadData = () =>
                {
                    QuataLor.Async.CancelableOperationExtend.CommonSafeComplete<QuataLor.Async.Unit>(tcs, QuariLor.CommonExecuteResult.Success, cmp);
                    return Task.CompletedTask;
                };
                var res = await Start();
                if (!res.IsSuccess)
                {
                    QuataLor.Async.CancelableOperationExtend.CommonSafeComplete<QuataLor.Async.Unit>(tcs, res.InnerException, cmp);
                }
                return await tcs.Task;
            }
        }

        /// <summary>
        /// Builds the transport that matches Param.Connect_METHOD, hooks its ready callback and
        /// starts it. On failure it stops the transport and returns the failed result. In the TCP
        /// and Bluetooth branches comm is assigned only after a successful start. The serial branch
        /// assigns comm before starting.
        /// </summary>
        QuariLor.CommonExecuteResult initialComm()
        {
            QuariLor.CommonExecuteResult res = new QuariLor.CommonExecuteResult();
            if (Param.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.TcpClient)
            {
                var com = new TcpSocket.Client.VELVIVIKTcpClient(Param.RemoteIP, Param.RemotePort, Param.TimeRefresh);
                com.ReadyForConnetInstrEvent = CommReadyForConnetInstrEvent;
                res = com.Start();
                if (res.IsSuccess == false)
                {
                    com.Stop();
                    return res;
                }
                comm = com;
                // Adapts the transport's three-argument message callback to the single-string
                // MsgBroadCast and drops the other two arguments. The property is read at call
                // time, so a later reassignment still takes effect.
                com.MsgBroadCast = (s, c,b) => { MsgBroadCast?.Invoke(s); };

            }
            else if (Param.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.TcpServer)
            {
                var com = new TcpSocket.Server.VELVIVIKServer(Param.LocalIP, Param.Localport, Param.TimeRefresh);
                com.ReadyForConnetInstrEvent = CommReadyForConnetInstrEvent;
                res = com.Start();
                if (res.IsSuccess == false)
                {
                    com.Stop();
                    return res;
                }
                comm = com;
                com.MsgBroadCast = (s, c, b) => { MsgBroadCast?.Invoke(s); };
            }
            else if (Param.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.Bluetooth)
            {
                var com = new AlveTix.GalrerenComunication.BluetoothManager(BluetoothDeviceInfo, "0000");
                com.ReadyForConnetInstrEvent = CommReadyForConnetInstrEvent;
                res = com.Start();
                if (res.IsSuccess == false)
                {
                    com.Stop();
                    return res;
                }
                comm = com;
                com.MsgBroadCast = (s, c, b) => { MsgBroadCast?.Invoke(s); };
            }
            else if (Param.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.COM)
            {
                // Converts the parameter's parity and stop-bit values to the System.IO.Ports enums
                // by member name, so the names must match for the values to carry over.
                var parity = System.IO.Ports.Parity.None;
                var r = Enum.TryParse(Param.Parity.ToString(), out parity);
                System.IO.Ports.StopBits stopBits = System.IO.Ports.StopBits.One;
                Enum.TryParse(Param.StopBits.ToString(), out stopBits);
                var com = new AlveTix.GalrerenComunication.ComManager(Param.COM, Param.BaudRate, parity, Param.DataBits, stopBits);
                com.ReadyForConnetInstrEvent = CommReadyForConnetInstrEvent;
                com.MsgBroadCast = (s, c, b) => { MsgBroadCast?.Invoke(s); };
                comm = com;
                res = com.Start();
                if (res.IsSuccess == false)
                {
                    com.Stop();
                    return res;
                }
            }
            // The receive path is hooked only after the start checks pass, so bytes reach
            // Comm_NewBytesReceive only from a running transport.
            comm.NewBytesReceive = Comm_NewBytesReceive;  //通信数据回显到data界面
            return res;
        }

        /// <summary>
        /// 命令可下发的触发事件
        /// </summary>
        public Func<Task> OnReadyForReadData { get; set; }


        /// <summary>
        /// 新数据到达
        /// </summary>
        public Func<byte[], int, Task> OnNewBytesReceive { get; set; }


        /// <summary>
        /// Echo stays off unless BroadCastCmd is set. Received bytes are decoded as ASCII and
        /// prefixed with "&lt;&lt;". For example, bytes 0x4F 0x4B with count 2 give "&lt;&lt;OK".
        /// </summary>
        protected virtual void BroadCmd(byte[] cmd, int count)
        {
            if (BroadCastCmd == false) return;
            CmdBroadCast?.Invoke("<<" + Encoding.ASCII.GetString(cmd, 0, count));
        }


        /// <summary>
        /// 命令可下发的触发事件
        /// </summary>
        async Task CommReadyForConnetInstrEvent(AlveTix.GalrerenComunication.ISendReceiveController obj)
        {
            // A local copy guards against the handler being cleared between the null check and the
            // call.
            var handler = OnReadyForReadData;
            if (handler != null)
            {
                await handler.Invoke();
            }
        }

        /// <summary>
        /// Callbacks are cleared before stopping, so no data or ready events reach this object
        /// afterwards. When isEnableCloseComm is false, the transport itself keeps running.
        /// </summary>
        public virtual void Stop()
        {
            if (isStopped) return;
            isStopped = true;
            if (comm is null) return;
            comm.ReadyForConnetInstrEvent = null;
            comm.NewBytesReceive = null;
            if (isEnableCloseComm) comm.Stop();
        }

        /// <summary>
        /// Logs the text with "&gt;&gt;" before sending and encodes it as ASCII, which turns
        /// non-ASCII characters into '?'. A failed write is reported through MsgBroadCast as well
        /// as in the returned result.
        /// </summary>
        public QuariLor.CommonExecuteResult Write(string cmd)
        {
            CmdBroadCast?.Invoke(">>" + cmd);
            var bytes = Encoding.ASCII.GetBytes(cmd);
            var res = comm.WriteBytes(bytes, bytes.Length);
            if (res.IsSuccess == false)
            {
                MsgBroadCast?.Invoke(res.ErrorMessage);
            }
            return res;
        }

        /// <summary>
        /// Unlike Write, this returns a port-closed error once Stop has run. Bytes are logged as
        /// spaced hex, so {0x01, 0xAB} becomes "&gt;&gt;01 AB".
        /// </summary>
        public QuariLor.CommonExecuteResult WriteByte(byte[] bytes)
        {
            if (isStopped)
                return new QuariLor.CommonExecuteResult(new Exception(QuariLor.FormatHelper.GetWord("Port_closed")));
            CmdBroadCast?.Invoke(">>" + BitConverter.ToString(bytes).Replace("-", " "));

            return comm.WriteBytes(bytes, bytes.Length);
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// 通信数据转化为具体类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseFastDataReceiver<T> : BaseCommManager
    {
        /// <summary>
        /// Before each enqueue, CmdDecode drops the oldest item once Count+1 reaches this size.
        /// With the default of 30, a queue holding 29 items goes to 28 and then back to 29 after
        /// the enqueue, so it never exceeds 29 with a single producer.
        /// </summary>
        public int CoordinateBufferSize { get; set; } = 30;
        public ConcurrentQueue<KeyValuePair<DateTime, string>> cmdStringBuffer { get; set; } = new ConcurrentQueue<KeyValuePair<DateTime, string>>();
        Thread ProcessCoordinateThread;
        /// <summary>
        /// Measured in milliseconds. A chunk arriving sooner than this after the last accepted
        /// chunk is thrown away, not merged.
        /// </summary>
        public int MinReceiveInterval { get; set; } = 100;

        /// <summary>
        /// Time of the last accepted chunk. Starting at MinValue means the first chunk is always
        /// accepted.
        /// </summary>
        DateTime lastReceiveData = DateTime.MinValue;

        /// <summary>
        /// true线程暂停，队列为空时暂停
        /// </summary>
        ManualResetEvent manual = new ManualResetEvent(false);
        /// <summary>
        /// Set by Stop. The worker checks it around every blocking step so that it exits once the
        /// event is signalled.
        /// </summary>
        bool stop = false;
        public BaseFastDataReceiver(AlveTix.GalrerenComunication.CommunicationParam param) : base(param)
        {
            // Decoding depends on this handler; if OnNewBytesReceive is replaced later, nothing
            // reaches the queue.
            OnNewBytesReceive = CmdDecode;
        }
        public BaseFastDataReceiver(AlveTix.GalrerenComunication.CommunicationParam param, BluetoothDeviceInfo bluetoothDeviceInfo) : base(param, bluetoothDeviceInfo)
        {
            OnNewBytesReceive = CmdDecode;
        }

        /// <summary>
        /// Runs on the transport's receive callback. Example with MinReceiveInterval 100: chunks
        /// arrive at 0, 60 and 120 ms. The chunk at 60 ms is dropped, and the one at 120 ms is
        /// accepted because the gap is measured from the last accepted chunk. Text is decoded as
        /// UTF-8, unlike the ASCII echo, and stamped with its arrival time.
        /// </summary>
        Task CmdDecode(byte[] cmdStr, int count)
        {
            DateTime now = DateTime.Now;
            if ((now - lastReceiveData).TotalMilliseconds < MinReceiveInterval)
            {
                return Task.CompletedTask;
            }
            else
            {
                lastReceiveData = now;
            }
            if (cmdStringBuffer.Count + 1 >= CoordinateBufferSize)
            {
                cmdStringBuffer.TryDequeue(out KeyValuePair<DateTime, string> _);
            }
            cmdStringBuffer.Enqueue(new KeyValuePair<DateTime, string>(now, Encoding.UTF8.GetString(cmdStr, 0, count)));
            // Wakes the worker, which may be blocked on an empty queue.
            manual.Set();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes one item per pass. When the queue is found empty, it resets the event and blocks
        /// until the next Set. Items for which GetModel returns false are discarded, and
        /// OnDataReceive runs on this worker thread.
        /// </summary>
        void ProcessCoordiante()
        {
            while (true)
            {
                if (stop) return;
                manual.WaitOne();
                if (stop) return;
                if (cmdStringBuffer.TryDequeue(out KeyValuePair<DateTime, string> res) == false)
                {
                    if (stop) return;
                    manual.Reset();
                    continue;
                }
                if (stop) return;
                if (GetModel(res.Value, res.Key, out T coord))
                    OnDataReceive?.Invoke(coord);
            }

        }

        /// <summary>
        /// The decode thread is created only when the base start succeeds. A new Thread is a
        /// foreground thread by default, so Stop is needed for the process to let it end.
        /// </summary>
        public override async Task<QuariLor.CommonExecuteResult> Start()
        {
            QuariLor.CommonExecuteResult res = await base.Start();
            if (res.IsSuccess)
            {
                ProcessCoordinateThread = new Thread(ProcessCoordiante);
                ProcessCoordinateThread.Start();
            }
            return res;
        }

        /// <summary>
        /// The order matters. base.Stop detaches the transport callbacks, then the flag and Set
        /// wake the worker, and Join waits for it to exit before the event is disposed. The Join is
        /// skipped when Stop runs on the worker itself, such as from inside OnDataReceive. Items
        /// still queued are not processed.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            if (stop) return;
            stop = true;
            manual.Set();
            var worker = ProcessCoordinateThread;
            if (worker != null && worker != Thread.CurrentThread) worker.Join();
            manual.Dispose();
            ProcessCoordinateThread = null;
            OnDataReceive = null;
        }

        /// <summary>
        /// 数据转型
        /// </summary>
        /// <param name="cmdStr">原始字符串</param>
        /// <param name="time">原始字符串截取时间</param>
        /// <param name="coord"></param>
        /// <returns></returns>
        protected abstract bool GetModel(string cmdStr, DateTime time, out T coord);

        /// <summary>
        /// Raised on the worker thread and cleared by Stop.
        /// </summary>
        public Action<T> OnDataReceive { get; set; }
    }
}

/*
 * Turns a byte stream from an ICommunicator into CR/LF-terminated text lines, and sends text
 * commands back with CR LF appended. Incoming bytes go through processDataContainNewlineSymbols
 * into a semaphore-guarded frame buffer. Finished lines are queued on newLineProcessLoop, where
 * processNewLine logs them and checks CmdFilter before calling the string callback. Sent and
 * received lines are also pushed as pooled CmdLog entries into one static log loop shared by all
 * instances. SetCmdStringReceiveCallBack starts line processing, and Close stops it and detaches
 * the byte handler.
 */
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Sensor;

namespace TsControlor.Manager
{
    /// <summary>
    /// 指令处理类
    /// </summary>
    public abstract class BaseLineCmdSendReceiver : ICmdSendAndReceiver
    {
        #region 指令派发
        #region 一般处理
        /// <summary>
        /// Static, so one log queue and its single ProcessAction serve every instance;
        /// processCmdLog routes each entry back through its Owner.
        /// </summary>
        private static AlveTix.OtherModel.APPTool.CommonProcessLoop<CmdLog> LogProcesser = new CommonProcessLoop<CmdLog>();

        public DateTime LastGetCmdlineTime { get; private set; } = DateTime.Now;
        public DateTime LastSendCmdlineTime { get; private set; } = DateTime.Now;
        public bool IsLastCmdIsTsCmd { get; private set; } = true;
        /// <summary>
        /// Pooled send buffers for WriteLine; each goes back to the pool right after WriteBytes
        /// returns.
        /// </summary>
        readonly CMDSenderBytesPool CMDSenderBytesPool = new CMDSenderBytesPool(1024, 5);
        public Encoding Encoding { get; set; } = Encoding.ASCII;
        /// <summary>
        /// Set once by Close. It is volatile because the receive path, the line loop and the log
        /// loop read it.
        /// </summary>
        volatile bool isClosed = false;
        public BaseLineCmdSendReceiver(ICommunicator dataCommunitationer)
        {
            DataCommunicator = dataCommunitationer;
            CmdFilter = new DefaultCmdFilter(this);
        }
        public BaseLineCmdSendReceiver()
        {

        }
        /// <summary>
        /// Lets an instance built with the parameterless constructor attach a communicator later,
        /// and installs a fresh DefaultCmdFilter.
        /// </summary>
        public virtual void Initial(ICommunicator communicator)
        {
            DataCommunicator = communicator;
            CmdFilter= new DefaultCmdFilter(this);
        }
        /// <summary>
        /// 指令过滤
        /// </summary>
        public ICmdFilter CmdFilter { get; set; }
        private ICommunicator dataCommunicator;
        /// <summary>
        /// 数据接收，发送器
        /// </summary>
        [Description("数据接收，发送器")]
        protected ICommunicator DataCommunicator
        {
            get
            {
                return dataCommunicator;
            }
            set
            {
                dataCommunicator = value;
                // Assigning a communicator also turns on its IO thread, so the value must be
                // non-null.
                value.IsUseIOThread = true;
            }
        }

        /// <summary>
        /// Longest line held is 10240 bytes.
        /// </summary>
        const int bufferSize = 1024 * 10;

        CommonProcessLoop<string> newLineProcessLoop = new CommonProcessLoop<string>();
        /// <summary>
        /// Guards frameBuff and dataflag so byte batches and the reset in
        /// setOnReceiverBufferIncrease don't interleave.
        /// </summary>
        readonly System.Threading.SemaphoreSlim frameBuffLocker = new System.Threading.SemaphoreSlim(1, 1);
        byte[] frameBuff = new byte[bufferSize];
        /// <summary>
        /// Number of bytes of the current unfinished line held in frameBuff.
        /// </summary>
        volatile int dataflag = 0;
        /// <summary>
        /// CR or LF ends a line. For "OK\r\n", "OK" is queued on the CR, and the LF finds an empty
        /// frame and does nothing. Lines are decoded as ASCII and blank ones are dropped. Each kept
        /// line updates LastGetCmdlineTime before it is queued.
        /// </summary>
        protected async Task processDataContainNewlineSymbols(byte[] readBuff, int bytesRead)
        {
            // Zero or negative counts, and a closed instance, are ignored without taking the lock.
            if (bytesRead <= 0 || isClosed)
            {
                return;
            }
            await frameBuffLocker.WaitAsync();
            try
            {
                for (int j = 0; j < bytesRead; j++)
                {
                    byte asByte = readBuff[j];
                    // A line that reaches bufferSize without a terminator is logged as overflow
                    // and dropped; the current byte then starts a new line.
                    if (dataflag >= bufferSize)
                    {
                        Log(true, $"Buffer overflow, discarding {dataflag} bytes", true);
                        dataflag = 0;
                    }

                    switch (asByte)
                    {
                        case 0x0d:
                        case 0x0a:
                            if (dataflag > 0)
                            {
                                string str = Encoding.ASCII.GetString(frameBuff, 0, dataflag);
                                dataflag = 0;
                                if (!string.IsNullOrWhiteSpace(str))
                                {
                                    LastGetCmdlineTime = DateTime.Now;
                                    newLineProcessLoop.AddItemToProcessQueue(str);
                                }

                            }
                            break;
                        // NAK (0x15) throws away the partial line, and the byte itself is not
                        // stored.
                        case 0x15:

                            Log(true, "Received NAK, clearing buffer", true);
                            dataflag = 0;
                            break;
                        default:
                            if (dataflag < bufferSize)
                            {
                                frameBuff[dataflag] = asByte;
                                dataflag++;
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                frameBuffLocker.Release();
            }
        }


        /// <summary>
        /// Resets the partial frame and clears queued lines before swapping the communicator's byte
        /// handler, so leftover data from the previous handler is not mixed into the new one. A
        /// null handler detaches receiving. Being async void, it cannot be awaited by callers.
        /// </summary>
        async void setOnReceiverBufferIncrease(Func<byte[], int, Task> value)
        {
            await frameBuffLocker.WaitAsync();//互斥锁
            try
            {
                dataflag = 0;
            }
            catch
            {
            }
            finally
            {
                frameBuffLocker.Release();
            }
            newLineProcessLoop.CleanLoop();

            if (DataCommunicator == null)
                return;
            if (value != null)
            {
                DataCommunicator.NewBytesReceive = async (sender, bytes, count) => { await value(bytes, count); };
            }
            else
            {
                DataCommunicator.NewBytesReceive = null;
            }

        }

        [Description("接收到有回车换行的字符串后动作")]
        private Action<string> cmdStringReceiveCallBack { get; set; }

        private Action<CmdLog> onCmdLogReceiveCallBack { get; set; }
        /// <summary>
        /// 用于界面或日志记录，不要做其他事，不要耗时
        /// </summary>
        /// <param name="onCmdReceiveCallBack"></param>
        [Description("用于界面或日志记录，不要做其他事，不要耗时")]
        public void SetCmdLogReceiveCallBack(Action<CmdLog> onCmdReceiveCallBack)
        {
            onCmdLogReceiveCallBack = onCmdReceiveCallBack;
            if (!LogProcesser.IsStarted)
            {
                LogProcesser.Start(processCmdLog);
            }
            else
            {
                LogProcesser.ProcessAction = processCmdLog;
            }
        }
        /// <summary>
        /// Drops the line callback but keeps line parsing attached.
        /// </summary>
        public void NotifyCallBackCacnelled()
        {
            SetCmdStringReceiveCallBack(null);
        }

        /// <summary>
        /// Logs whose owner is missing or closed go back to the pool instead of reaching a
        /// callback.
        /// </summary>
        private static void processCmdLog(CmdLog cmdLog)
        {
            if (cmdLog.Owner != null && !cmdLog.Owner.isClosed)
            {
                cmdLog.Owner?.onCmdLogReceiveCallBack?.Invoke(cmdLog);
            }
            else
            {
                cmdLog.Free();
            }
        }

        protected void Log(bool isReceive, string log, bool isTsCmd = false)
        {
            // Received text is prefixed << and sent text >>, and the time is
            // minutes:seconds:milliseconds, e.g. ">> NF0003:get version [05:12:034]".
            var d = isReceive ? "<<" : ">>";
            var cl = CmdLog.Allocate();
            cl.Log = $"{d} {log} [{DateTime.Now:mm:ss:fff}]";
            cl.IsTsCmd = isTsCmd; cl.Owner = this;
            LogProcesser.AddItemToProcessQueue(cl);
        }
        protected void Log(string log)
        {
            var cl = CmdLog.Allocate();
            cl.Log = $" {log} [{DateTime.Now:mm:ss:fff}]";
            cl.IsTsCmd = false;
            cl.Owner = this;
            LogProcesser.AddItemToProcessQueue(cl);
        }

        /// <summary>
        /// 指定接收到串数据后的启事
        /// </summary>
        /// <param name="cmdStringReceiveCallBack"></param>
        /// <param name="shutDownReceiveIfCallBackNull"></param>
        public void SetCmdStringReceiveCallBack(Action<string> cmdStringReceiveCallBack, bool shutDownReceiveIfCallBackNull = false)
        {
            // When closed, it only detaches the byte handler. Otherwise it installs line parsing
            // as the byte handler, replacing any custom byte callback, and starts the line loop
            // once. The IO thread is switched off only when the callback is null and
            // shutDownReceiveIfCallBackNull is true.
            if (IsClosed)
            {
                setOnReceiverBufferIncrease(null);
                return;
            }
            this.cmdStringReceiveCallBack = cmdStringReceiveCallBack;
            setOnReceiverBufferIncrease(processDataContainNewlineSymbols);
            if (dataCommunicator != null)
            {
                dataCommunicator.IsUseIOThread = cmdStringReceiveCallBack == null && shutDownReceiveIfCallBackNull ? false : true;
            }
            if (!newLineProcessLoop.IsStarted)
            {
                newLineProcessLoop.Start(processNewLine);
            }
        }
        private void processNewLine(string str)
        {
            if (isClosed)
                return;
            ICmdFilter controler = CmdFilter;
            // Received lines are logged as Ts commands only when a filter exists. With a filter, a
            // line reaches the callback only if IsTsCmd returns true; with no filter, every line
            // does.
            Log(true, str, controler != null);
            if (controler == null || controler.IsTsCmd(str) == true)
            {
                cmdStringReceiveCallBack?.Invoke(str);
            }
        }


        /// <summary>
        /// 指定当收到字节后的动作
        /// </summary>
        /// <param name="doAfterBytesReceive"></param>
        [Description("获取到新的字节的动作")]
        public void SetBytesReceiveCallBack(Func<byte[], int, Task> doAfterBytesReceive)
        {
            // Null restores line parsing. Otherwise the given handler receives the raw bytes, and
            // nothing feeds the line loop.
            if (IsClosed)
                setOnReceiverBufferIncrease(null);
            else if (doAfterBytesReceive == null)
                setOnReceiverBufferIncrease(processDataContainNewlineSymbols);
            else
            {
                setOnReceiverBufferIncrease(doAfterBytesReceive);
            }
        }

        #endregion
        public double AvgResponseInv { get; protected set; }
       
        protected DateTime LastestSendTime { get; private set; }

        /// <summary>
        /// 发生字符串指令
        /// </summary>
        /// <param name="inputCmd"></param>
        /// <param name="isTsCmd"></param>
        /// <returns></returns>
        public CommonExecuteResult WriteLine(string inputCmd, bool isTsCmd = true)
        {
            // Returns CONNECT_BREAK_RESULT when closed, and Success without sending for null or
            // empty text.
            if (IsClosed)
            {
                return CommonExecuteResult.CONNECT_BREAK_RESULT;
            }
            if (string.IsNullOrEmpty(inputCmd))
            {
                return CommonExecuteResult.Success;
            }
            IsLastCmdIsTsCmd = isTsCmd;
            Log(false, inputCmd, isTsCmd);
            LastestSendTime = DateTime.Now;

            // The text is encoded with Encoding into a pooled buffer requested at text length plus
            // two. CR LF is appended only when more than two bytes remain after the encoded text.
            // LastestSendTime is set before sending, while LastSendCmdlineTime moves only after a
            // successful write.
            var bytes = CMDSenderBytesPool.GetBuffer(inputCmd.Length + 2);
            int cnt = Encoding.GetBytes(inputCmd, 0, inputCmd.Length, bytes, 0);
            if (cnt < bytes.Length - 2)
            {
                bytes[cnt++] = 0x0d;
                bytes[cnt++] = 0x0a;
            }
            var re = dataCommunicator.WriteBytes(bytes, cnt);

            CMDSenderBytesPool.ReturnBuf(bytes);
            if (re.IsSuccess)
                LastSendCmdlineTime = DateTime.Now;

            return re;

        }

        /// <summary>
        /// Sends the bytes exactly as given, with no line ending, and logs them decoded as ASCII.
        /// </summary>
        public CommonExecuteResult Write(byte[] bytes)
        {
            LastSendCmdlineTime = DateTime.Now;
            IsLastCmdIsTsCmd = true;
            Log(false, Encoding.ASCII.GetString(bytes), true);
            var re = dataCommunicator.WriteBytes(bytes, bytes.Length);
            if (re.IsSuccess)
                LastSendCmdlineTime = DateTime.Now;
            return re;
        }
        public bool IsClosed
        {
            get
            {
                return isClosed;
            }
        }

        #region 断开连接
        /// <summary>
        /// Idempotent. The first call stops and disposes the line loop, detaches the byte handler
        /// and drops the filter.
        /// </summary>
        public virtual void Close()
        {
            if (isClosed)
                return;
            isClosed = true;
            newLineProcessLoop.Stop();
            newLineProcessLoop.Dispose();
            setOnReceiverBufferIncrease(null);
            CmdFilter = null;
       
        }
        #endregion
        #endregion
    }
    /// <summary>
    /// Pooled log entry: Allocate takes one from a static pool and Free returns it.
    /// </summary>
    public class CmdLog: AlveTix.OtherModel.IPoolObject<CmdLog>
    {
        static ObjectPool<CmdLog> objectPool;
        public bool IsCollected { get; private set; } = false;
        CmdLog()
        {
        }
        static CmdLog()
        {
            objectPool = new ObjectPool<CmdLog>(() => new CmdLog(),600);
        }
        public static CmdLog Allocate()
        {
            return objectPool.Allocate();
        }
     

        /// <summary>
        /// Checked twice, the second time under a lock, so only one caller returns the entry to the
        /// pool. Owner is cleared so the pooled entry keeps no reference to its sender.
        /// </summary>
        public void Free()
        {
            if (IsCollected)
                return;
            lock(this)
            {
                if (IsCollected)
                    return;
                Owner = null;
                IsCollected = true;
                objectPool.Free(this);
            }
         
        }

        public BaseLineCmdSendReceiver Owner { get; set; }
        public string Log { get; set; }
        public bool IsTsCmd { get; set; }
    }
}

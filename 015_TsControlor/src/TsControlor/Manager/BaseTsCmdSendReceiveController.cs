/*
 * Base controller for a line-based command channel to an instrument: it holds the instrument
 * settings, installs a byte-receive handler, and wraps asynchronous exchanges in cancelable
 * operations with a timeout. Only the most recently started operation is tracked, and starting a
 * new one disposes the previous one. Power-on registers a string callback that completes once a
 * reply passes the caller's check, then resends the command in timed bursts read from Setting.
 * Execute applies the same completion pattern to any action that reports back through a callback.
 */
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public abstract class BaseTsCmdSendReceiveController : BaseLineCmdSendReceiver
    {
        #region Ctor
        public BaseTsCmdSendReceiveController(ICommunicator dataCommunitation, BaseInstrument setting) : base(dataCommunitation)
        {
            Instrument = setting;
            // Both constructors install the same byte handler that RecoveryByteProcess later
            // restores.
            SetBytesReceiveCallBack(processDataContainNewlineSymbols);
        }
        /// <summary>
        /// Instrument stays null here, so Setting is unusable until Initial supplies it.
        /// </summary>
        public BaseTsCmdSendReceiveController()
        {
            SetBytesReceiveCallBack(processDataContainNewlineSymbols);
        }
        public virtual void Initial(AlveTix.GalrerenComunication.ICommunicator dataCommunitation, BaseInstrument setting)
        {
            base.Initial(dataCommunitation);
            Instrument = setting;
        }
        #endregion

        #region 操作取消
        public void CancelPoon()
        {
            // Disposes the last started operation and drops the reference; does nothing when none
            // is tracked.
            currentOperating?.Dispose();
            currentOperating = null;
        }
        #endregion

        #region Operation控制
        protected IDisposable CurrentOperating
        {
            set
            {
                // The atomic swap lets each concurrent caller dispose exactly the operation it
                // replaced; reassigning the same instance disposes nothing.
                var org = Interlocked.Exchange(ref currentOperating, value);
                if (org != null && org != value)
                {
                    try
                    {

                        // Exceptions from disposing the old operation are swallowed so they cannot
                        // stop the new one from being recorded.
                        org.Dispose();
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region 基础开机命令
        /// <summary>
        /// 开机命令发送
        /// </summary>
        /// <param name="CMDPOON">开机命令</param>
        /// <param name="isPowerOn">处理收到返回命令</param>
        /// <param name="miniSecond">执行超时</param>
        [Description("开机命令发送")]
        protected CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> setPowerOn(string CMDPOON, Func<string, bool> isPowerOn, long miniSecond)
        {
            return getPowerOption(CMDPOON, isPowerOn, miniSecond);
        }

        /// <summary>
        /// 获取开机动作
        /// </summary>
        /// <param name="CMDPOON">开机命令</param>
        /// <param name="isPowerOn">检测开机动作是否生效的方法</param>
        /// <param name="miniSecond">获取动作超时</param>
        private CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> getPowerOption(string CMDPOON, Func<string, bool> isPowerOn, long miniSecond)
        {
            async Task<TSExecuteResult<QuataLor.Async.Unit>> action(InnerToken token)
            {
                // The registration is disposed when the action returns, and complete guards
                // against a second completion of tcs.
                using var registration = token.RegistComplete(out TaskCompletionSource<TSExecuteResult<QuataLor.Async.Unit>> tcs, out var complete);
                SetCmdStringReceiveCallBack(new Action<string>((cmd) =>
                {
                    if (isPowerOn(cmd))
                        tcs.CommonSafeComplete(QuataLor.Async.Unit.Value, complete);
                }), false);
                // For example, PONTimes 3 and PONTimesEach 2 allow up to six writes, two per
                // round, each round followed by a PONInterval delay; both loops stop as soon as a
                // reply or a failure completes the result.
                for (int i = 0; i < Setting.PONTimes && !complete.IsComplete; i++)
                {
                    for (int j = 0; j < Setting.PONTimesEach && !complete.IsComplete; j++)
                    {
                        var r = WriteLine(CMDPOON, true);
                        if (!r.IsSuccess)
                        {
                            // A failed write completes the result with that write's failure, which
                            // also ends both loops.
                            tcs.CommonSafeComplete(new TSExecuteResult<QuataLor.Async.Unit>(r), complete);
                        }
                    }
                    try
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(Setting.PONInterval), token.Token);
                    }
                    catch
                    {
                        // Any exception from the delay, including cancellation, returns the
                        // token's cancel reason as the result.
                        return token.CancelReson.ToTsExecuteResult<QuataLor.Async.Unit>();
                    }
                }
                // After the last round nothing is resent; the result comes from a later matching
                // reply or from the token's completion.
                return await tcs.Task;
            }
            var op = new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(action, miniSecond).SetName(FormatHelper.GetWord("PowerOn"));
            // Recording the operation here cancels any earlier operation before the caller
            // receives this one.
            CurrentOperating = op;
            return op;
        }

        #endregion

        #region 还原串口可能影响频谱帧头信息的操作
        [Description(" 恢复字节处理")]
        public void RecoveryByteProcess()
        {
            SetBytesReceiveCallBack(processDataContainNewlineSymbols);
        }
        #endregion

        /// <summary>
        /// Exposes the same instrument object through its power-setting interface, so Setting is
        /// null whenever instrument is.
        /// </summary>
        public ITsPowerSetting Setting { get { return instrument; } }
        private static byte[] ACK = new byte[] { 0x6 };

        [Description("开机控制参数")]
        public BaseInstrument Instrument
        {
            get
            {
                return instrument;
            }
            set
            {
                // Null is rejected with a localized message, so a non-null instrument is kept once
                // set.
                instrument = value ?? throw new Exception(FormatHelper.GetWord("SettingMustBeSetValue"));
            }
        }

        public void WriteACK()
        {
            // Sends the single ASCII ACK control byte 0x06.
            DataCommunicator.WriteBytes(ACK, 1);
        }
        #region ART

        [Description("ART是否关闭")]
        public bool IsATROpen
        {
            get => isATROpen; protected set
            {
                // ATRStateChanged fires only on a real change, never for a repeated value.
                if (isATROpen != value)
                {
                    isATROpen = value;
                    ATRStateChanged?.Invoke(value);
                }
            }
        }
        private bool isATROpen;

        public Action<bool> ATRStateChanged { get; set; }
        #endregion

        public override void Close()
        {
            base.Close();
            // Dropping the handler after closing keeps no subscriber referenced by a closed
            // controller.
            ATRStateChanged = null;
        }

        private BaseInstrument instrument;

        /// <summary>
        /// 当前操作
        /// </summary>
        private IDisposable currentOperating = null;

        public CancelableOperation<TSExecuteResult<T>> Execute<T>(Func<Action<T>, CommonExecuteResult> doSomethingWithCallBack, long timeOutMS)
        {
            async Task<TSExecuteResult<T>> action(InnerToken token)
            {
                using var doingResult = token.RegistComplete(out TaskCompletionSource<TSExecuteResult<T>> tcs, out var complete);
                var res = doSomethingWithCallBack(new Action<T>(it =>
                {
                    tcs.CommonSafeComplete(it, complete);
                }));
                // A failed immediate result ends the operation at once; a successful one waits for
                // the callback or the token.
                if (!res.IsSuccess)
                    tcs.CommonSafeComplete(res, complete);
                return await tcs.Task;
            }
            var co = new CancelableOperation<TSExecuteResult<T>>(action, timeOutMS);
            CurrentOperating = co;
            return co;
        }
    }
}

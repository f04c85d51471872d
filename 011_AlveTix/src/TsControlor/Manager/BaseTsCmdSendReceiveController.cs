/*
 * Adds power-on and generic callback operations to a line-oriented command sender. Each operation
 * is a CancelableOperation with a timeout. It finishes through a TaskCompletionSource paired with
 * a Completation, whose IsComplete flag also ends the send loops. Storing an operation in
 * CurrentOperating disposes the one it replaces. The instrument supplies the power-on retry counts
 * and interval, so it must be set before power-on runs.
 */
using AlveTix.GalrerenComunication;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor.Model;
using QuariLor;
using TsControlor.Event;

namespace TsControlor.Manager
{
    /// <summary>
    /// TS指令收发器基类，其实也应该提供发送接收等接口，主要区别是多了面向TS设备的beforeSend，beforeReceive,afterSend,afterReceive的入口函数
    /// </summary>
    public abstract class BaseTsCmdSendReceiveController : BaseLineCmdSendReceiver
    {
        /// <summary>
        /// Shared by every instance; WriteACK sends this one byte with a length of 1.
        /// </summary>
        static byte[] ACK = new byte[] { 0b0110 };

        private BaseInstrument instrument;
        /// <summary>
        /// 构造TS指令收发器
        /// </summary>
        /// <param name="dataCommunitation">数据交换层</param>
        /// <param name="setting">相关参数设置 部分指令需要参数设置 pon指令需要允许重发,PW指令需要发送间隔</param>
        public BaseTsCmdSendReceiveController(ICommunicator dataCommunitation, BaseInstrument setting) : base(dataCommunitation)
        {
            Instrument = setting;
            // Incoming bytes are routed through the newline-splitting handler; RecoveryByteProcess
            // reinstalls the same handler after it has been replaced.
            SetBytesReceiveCallBack(processDataContainNewlineSymbols);
        }

        /// <summary>
        /// Leaves Instrument unset, so Initial must run before power-on reads Setting, or
        /// Setting.PONTimes throws on a null instrument.
        /// </summary>
        public BaseTsCmdSendReceiveController() => SetBytesReceiveCallBack(processDataContainNewlineSymbols);

        public virtual void Initial(ICommunicator dataCommunitation, BaseInstrument setting)
        {
            base.Initial(dataCommunitation);
            Instrument = setting;
        }

        /// <summary>
        /// Disposes whichever operation is current, including one started by Execute, not only
        /// power-on.
        /// </summary>
        public void CancelPoon()
        {
            currentOperating?.Dispose();
            currentOperating = null;
        }

        IDisposable currentOperating = null;
        protected IDisposable CurrentOperating
        {
            set
            {
                // Swaps atomically and disposes the replaced operation. Reassigning the same
                // instance skips disposal, and dispose errors are swallowed so the new value still
                // stands.
                var _old = System.Threading.Interlocked.Exchange(ref currentOperating, value);
                if (_old != null)
                {
                    if (_old == value)
                        return;
                    try
                    {
                        _old.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }

        [Description("开机命令发送")]
        protected CancelableOperation<TSExecuteResult<Unit>> setPowerOn(string CMDPOON, Func<string, bool> isPowerOn, long miniSecond)
        {
            return getPowerOption(CMDPOON, isPowerOn, miniSecond);
        }

        
        private CancelableOperation<TSExecuteResult<Unit>> getPowerOption(string CMDPOON, Func<string, bool> isPowerOn, long miniSecond)
        {
            var complete = new Completation();
            // The miniSecond argument is passed to CancelableOperation as its time limit.
            var res = new CancelableOperation<TSExecuteResult<Unit>>(async token =>
            {
                var tcs = new TaskCompletionSource<TSExecuteResult<Unit>>();
                using (var r = token.RegistComplete(tcs, complete))
                {
                    //发送指令且开启动态接收响应等待
                    SetCmdStringReceiveCallBack(cmd =>
                    {
                        // Each received command string is tested by isPowerOn; a match completes
                        // the operation with Unit.Value.
                        if (isPowerOn(cmd))
                            tcs.CommonSafeComplete(Unit.Value, complete);
                    }, false);
                    //TP=0并开始计时，指令发送次数y<PON指令发送总次数z
                    for (int i = 0; i < Setting.PONTimes && !complete.IsComplete; i++)
                    {
                        for (int j = 0; j < Setting.PONTimesEach && !complete.IsComplete; j++)
                        {
                            var writeRes = WriteLine(CMDPOON, true);
                            if (!writeRes.IsSuccess)
                                tcs.CommonSafeComplete(new TSExecuteResult<Unit>(writeRes), complete);
                        }
                        try
                        {
                            // The wait is tied to the operation token. If it is cancelled, the
                            // cancel reason is returned as the result instead of an exception.
                            await Task.Delay(TimeSpan.FromMilliseconds((double)Setting.PONInterval),token.Token);
                        }
                        catch
                        {
                            return token.CancelReson.ToTsExecuteResult();
                        }
                    }
                    // After the last burst, waits for the power-on match, a write failure, or
                    // whatever the token registration completes.
                    return await tcs.Task;
                }
            },miniSecond).SetName(FormatHelper.GetWord("PowerOn"));
            // Registering the new operation disposes any earlier one still running.
            CurrentOperating = res;
            return res;
        }

        [Description(" 恢复字节处理")]
        public void RecoveryByteProcess()
        {
            SetBytesReceiveCallBack(processDataContainNewlineSymbols);
        }

        public ITsPowerSetting Setting
        {
            get
            {
                return this.instrument;
            }
        }
        [Description("开机控制参数")]
        public BaseInstrument Instrument
        {
            get
            {
                return this.instrument;
            }
            set
            {
                if (value == null)
                {
                    // A null instrument is rejected because Setting and power-on depend on it.
                    throw new Exception(FormatHelper.GetWord("SettingMustBeSetValue"));
                }
                instrument = value;
            }
        }

        public void WriteACK()
        {
            DataCommunicator.WriteBytes(ACK, 1);
        }

        bool isATROpen;
        [Description("ART是否关闭")]
        public bool IsATROpen
        {
            get => isATROpen;
            protected set
            {
                // ATRStateChanged fires only when the value actually changes.
                if (isATROpen != value)
                {
                    isATROpen = value;
                    ATRStateChanged?.Invoke(value);
                }
            }
        }

        public Action<bool> ATRStateChanged { get; set; }
        public override void Close()
        {
            base.Close();
            // Subscribers are dropped on Close so no callback outlives the connection.
            this.ATRStateChanged = null;
        }



        public CancelableOperation<TSExecuteResult<T>> Execute<T>(Func<Action<T>, CommonExecuteResult> doSomethingWithCallBack, long timeOutMS)
        {
            var complete = new Completation();
            var o = new CancelableOperation<TSExecuteResult<T>>(async token =>
            {
                var tcs = new TaskCompletionSource<TSExecuteResult<T>>();
                using (var r = token.RegistComplete(tcs, complete))
                {
                    // The caller starts its work and gets a callback to report a T. The first
                    // value reported completes the operation.
                    var res = doSomethingWithCallBack(it => tcs.CommonSafeComplete((T)it, complete));
                    // An immediately failed start completes the operation with that failure
                    // instead of waiting for the callback.
                    if (!res.IsSuccess)
                        tcs.CommonSafeComplete(res, complete);
                    return await tcs.Task;
                }
            },timeOutMS);
            CurrentOperating = o;
            return o;
        }
    }
}

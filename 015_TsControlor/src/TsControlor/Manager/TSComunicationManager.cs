/*
 * Wraps the callback-based commands of a total-station command executor in cancelable,
 * timeout-bound operations that return a TSExecuteResult. Each public method first checks whether
 * the manager has been disposed and, if so, returns an operation that completes with the
 * HaveDisposedRes failure without touching the executor. Otherwise it builds the operation through
 * an Execute helper, names it after the method and stores it in CurrentOperating. Storing a new
 * operation there disposes the one held before, so only the most recently started operation is
 * kept. Some results are also copied into shared state, such as the reflector, instrument ID and
 * name.
 */
using InTheHand.Net.Sockets;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using TsControlor.Model;
using QuataLor.Async;
using System.Runtime.CompilerServices;
using TsControlor.CMD;

namespace TsControlor.Manager
{
    public abstract partial class TSComunicationManager : INotifyPropertyChanged
    {
        #region Field Declare
        readonly BluetoothDeviceInfo BluetoothDeviceInfo;
        SigleFaceSdResult sigleFaceSdResult;
        /// <summary>
        /// Also supplies ReceiveTimeOutMs, which the one-argument AutoSetTempAndPressAsync overload
        /// uses as its timeout.
        /// </summary>
        public readonly BaseInstrument Instrument;
        string interfaceInfo = "NOT USED";
        /// <summary>
        /// Backing executor; GetInstrumentIDAsync and GetInstrumentNameAsync call it directly,
        /// while the other methods go through the CmdManager property.
        /// </summary>
        ITsFunctionExecutor cmdManager;
        bool isLightOn;
        double batteryRemainPercentage;
        bool isATROpen;
        Action<TSComunicationManager> doAfterTimmerTimeOut;
        #endregion

        #region Temperature

        /// <summary>
        /// 获卡仪器温度和气压(1.3.1)和(1.3.2)
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<TemperatureAndPressureResult>> GetInstrmentTempAndPressAsync(long timeOutTime = 10000)
        {
            // Once disposed, no command is sent. The returned operation yields HaveDisposedRes as
            // a failed result, and it still becomes CurrentOperating, which disposes any previous
            // operation. The same guard opens every command method below.
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<TemperatureAndPressureResult>>((tocken) =>
                {
                    return new TSExecuteResult<TemperatureAndPressureResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // Uses the five-argument Execute overload below. The two setter lambdas install
            // completion callbacks into DoAfterGetTemperatureAndPressureAbnormal and
            // DoAfterGetTemperatureAndPressure, while doAfterGetTemperatureAndPressure is handed
            // to the command itself. isAutoStop is true here, unlike the default.
            return this.Execute<TemperatureAndPressureResult>(() => CmdManager.GetTemperatureAndPressure(doAfterGetTemperatureAndPressure), (callBack) => DoAfterGetTemperatureAndPressureAbnormal = callBack,
                 (callBack) => DoAfterGetTemperatureAndPressure = callBack, timeOutTime , true).SetName(nameof(GetInstrmentTempAndPressAsync));
        }
        #endregion

        #region Hight Async API

        /// <summary>
        /// 设置寻找范围(1。1.6)
        /// </summary>
        /// <param name="Hz"></param>
        /// <param name="Hv"></param>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetSearchRangeAsync(double Hz, double Hv, long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // Hz and Hv are forwarded unchanged. The executor reports an ExecuteResult through
            // callBack, and that value completes the operation.
            return this.Execute<ExecuteResult, TSComunicationManager>(callBack => CmdManager.SetSearchRange(Hz, Hv, callBack), timeOutTime).SetName(nameof(SetSearchRangeAsync)).Apply(it => CurrentOperating = it);
        }

        /// <summary>
        /// (1.2.5)（1.2.6)
        /// </summary>
        /// <param name="haveRef"></param>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<SDdata>> GetRichSdAsync(bool haveRef, long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<SDdata>>((tocken) =>
                {
                    return new TSExecuteResult<SDdata>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // haveRef selects the reflector or no-reflector measurement.
            return this.Execute<SDdata, TSComunicationManager>(callBack => CmdManager.GetHightPrecSD(haveRef, callBack), timeOutTime)
                .SetName(nameof(GetRichSdAsync)).Apply(it => { CurrentOperating = it; });
        }

        /// <summary>
        /// Reads the instrument's angles through GetHVAngle and completes with the AngleData that
        /// the executor passes to the callback.
        /// </summary>
        public CancelableOperation<TSExecuteResult<AngleData>> GetAngleAsync(long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<AngleData>>((tocken) =>
                {
                    return new TSExecuteResult<AngleData>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            return this.Execute<AngleData, TSComunicationManager>(callBack => CmdManager.GetHVAngle(callBack), timeOutTime)
                .SetName(nameof(GetAngleAsync)).Apply(it => { CurrentOperating = it; });
        }

        /// <summary>
        /// 获取气泡数据
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<AngleData>> GetBubbleAsync(long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<AngleData>>((tocken) =>
                {
                    return new TSExecuteResult<AngleData>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // The bubble reading is returned in the same AngleData type as GetAngleAsync, taken
            // from GetBubleData.
            return this.Execute<AngleData, TSComunicationManager>(callBack => CmdManager.GetBubleData(callBack), timeOutTime)
                .SetName(nameof(GetBubbleAsync)).Apply(it => { CurrentOperating = it; });
        }
        #endregion

        #region Config

        /// <summary>
        /// （1.1.1）
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> TurnPositionAsync(
            double har,
            double var,
            long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // har and var are passed as given.
            return this.Execute <ExecuteResult>(callBack => CmdManager.SetTurnToPosition(har, var, callBack), timeOutTime)
                .SetName(nameof(TurnPositionAsync)).Apply(it => { CurrentOperating = it; });
        }

        /// <summary>
        /// (1.1.2)
        /// </summary>
        /// <param name="ON_OFF_TYPE"></param>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetUserAtrStateAsync(ON_OFF_TYPE ON_OFF_TYPE,
            long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            return this.Execute<ExecuteResult, TSComunicationManager>(callBack => CmdManager.SetUserAtrState(ON_OFF_TYPE, callBack), timeOutTime).SetName(nameof(SetUserAtrStateAsync)).Apply(it => { CurrentOperating = it; });
        }

        /// <summary>
        /// (1.1.3)
        /// </summary>
        /// <param name="reflector"></param>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetReflectorAsync(ReflectorDefine reflector, bool autoSetATR, long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // The executor reports both a result and a reflector value. The wrapper completes the
            // operation with the result first and only afterwards may record the reflector.
            return this.Execute<ExecuteResult, TSComunicationManager>(callBack => CmdManager.SetRefectorConst(reflector, autoSetATR, (es, b) =>
            {
                callBack(es);
                // CurrentReflector changes only on ExecuteResult.OK. On any other result it keeps
                // its earlier value, even though the command was sent.
                if (es == ExecuteResult.OK)
                {
                    CurrentReflector = b;
                }
            }), timeOutTime).SetName(nameof(SetReflectorAsync)).Apply(it => { CurrentOperating = it; });
        }

        /// <summary>
        /// （1.1.8）
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> ChangeFaceAsync
            (long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // The result goes to the turning handlers through doAfter_Turning and completes this
            // operation through the callBack supplied by Execute.
            return this.Execute<ExecuteResult>(callBack => CmdManager.SetChangeFace(er => { doAfter_Turning(er); callBack(er); }), timeOutTime).SetName(nameof(ChangeFaceAsync)).Apply(it => CurrentOperating = it);
        }

        /// <summary>
        /// （1.2.8）
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> FineAdjustAsync(long timeOutTime = 10000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<ExecuteResult>>((tocken) =>
                {
                    return new TSExecuteResult<ExecuteResult>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            // Sends the fine-adjust command and completes with whatever ExecuteResult the executor
            // reports.
            return this.Execute<ExecuteResult>(callBack => CmdManager.FineAdjust(callBack), timeOutTime).SetName(nameof(FineAdjustAsync)).Apply(it => CurrentOperating = it);

        }

        #endregion

        #region Get intrumet Info

        /// <summary>
        /// Collects chCount readings one after another, awaiting each GetOneChSdDataAsync call
        /// before starting the next. With chCount of zero or less, the loop never runs and an empty
        /// list is returned.
        /// </summary>
        public async Task<CommonExecuteResult<List<ChSdResult>>> GetMulChSdData(ReflectorDefine reflector, GetSdParmeter chSdParmeter,int chCount)
        {
            List<ChSdResult> chs = new List<ChSdResult>();
            while(chs.Count < chCount)
            {
                var res = await GetOneChSdDataAsync(reflector, chSdParmeter);
                // The first failure ends the loop and is returned as a failed result, discarding
                // the readings already gathered. For example, with chCount 3 and a failure on the
                // second call, the first reading is dropped.
                if (!res.IsSuccess)
                    return new CommonExecuteResult<List<ChSdResult>>(res);
                chs.Add(res.Content);
            }
            return new CommonExecuteResult<List<ChSdResult>>(chs);
        }

        public CancelableOperation<TSExecuteResult<string>> GetInstrumentIDAsync(long timeOutTime = 10 * 1000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<string>>((tocken) =>
                {
                    return new TSExecuteResult<string>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            return this.Execute<string>(callBack => cmdManager.GetInstrumentID((id) =>
            {
                // InstrumentID is assigned before callBack completes the operation, so the stored
                // ID already matches the returned one when the result is delivered.
                InstrumentID = id;
                callBack(id);
            }), timeOutTime).SetName(nameof(GetInstrumentIDAsync)).Apply(it => { CurrentOperating = it; });
        }
        public CancelableOperation<TSExecuteResult<string>> GetInstrumentNameAsync(long timeOutTime = 10 * 1000)
        {
            if (haveDisposed)
                return new CancelableOperation<TSExecuteResult<string>>((tocken) =>
                {
                    return new TSExecuteResult<string>(HaveDisposedRes).ToResult();
                }).Apply(it => { CurrentOperating = it; });
            return this.Execute<string>(callBack => cmdManager.GetInstrumentName((name) =>
            {
                // Same order as for the ID: TsName is updated before the operation completes with
                // the name.
                TsName = name;
                callBack(name);
            }), timeOutTime).SetName(nameof(GetInstrumentNameAsync)).Apply(it => { CurrentOperating = it; });
        }

        #endregion

        #region Temprature



        public CancelableOperation<TSExecuteResult<TempPressure>> AutoSetTempAndPressAsync(bool isSetToTS)
        {
            // Uses the instrument's receive timeout for each step. The overall limit is double
            // that value, as in the overload below.
            return AutoSetTempAndPressAsync(isSetToTS, Instrument.ReceiveTimeOutMs);
        }
        public CancelableOperation<TSExecuteResult<TempPressure>> AutoSetTempAndPressAsync(bool isSetToTS, long timeOutTime)
        {
            // Read once into a local, so the null check and the later GetValueAsync call use the
            // same provider instance.
            var sonsor = this.TempPresureProvider;
            if (sonsor == null)
                return new CancelableOperation<TSExecuteResult<TempPressure>>((tocken) =>
                {
                    // Without a provider, the operation fails at once with a localized message,
                    // and no instrument command is sent.
                    return new TSExecuteResult<TempPressure>(new Exception(FormatHelper.GetWord("NoTempPeecurProvidor"))).ToResult();
                }).Apply(it => CurrentOperating = it);
            // Runs up to three steps in sequence: read the sensor, optionally write the values to
            // the instrument, then read them back. The whole operation is limited to twice
            // timeOutTime; with 10000, the outer limit is 20000 ms, while each step keeps its own
            // 10000 ms limit.
            var c = new CancelableOperation<TSExecuteResult<TempPressure>>(async (tocken) =>
            {
                TSExecuteResult<TempPressure> res;
                // Each inner operation is linked to the outer token, so cancelling the outer
                // operation reaches the running step. The using block disposes the step as soon as
                // its result has been awaited.
                using (var read = sonsor.GetValueAsync((int)timeOutTime).WithToken(tocken.Token))
                {
                    res = await read.Start();
                }
                if (!res.IsSuccess)
                    return new TSExecuteResult<TempPressure>(res);
                // When isSetToTS is false, the sensor values are never written, and the result
                // simply reports what the instrument currently holds.
                if (isSetToTS)
                {
                    TSExecuteResult<TempPressure> getSentor;
                    // A failed write stops the sequence, and its failure is converted into the
                    // TempPressure result type.
                    using (var set = CmdManager.SetTemperatureAndPressure(res.Content.Temperature, res.Content.Pressure, timeOutTime).WithToken(tocken.Token))
                    {
                        getSentor = await set.Start();
                    }
                    if (!getSentor.IsSuccess)
                        return new TSExecuteResult<TempPressure>(getSentor);
                }
                // The returned temperature and pressure come from the instrument, not the sensor.
                TSExecuteResult<TemperatureAndPressureResult> temp;
                // This inner read is not assigned to CurrentOperating. Assigning it there would
                // make the setter dispose the outer operation that is still running this lambda.
                using (var get = CancelableOperationExtend.Execute<TemperatureAndPressureResult, TSComunicationManager>(this, callBack => CmdManager.GetTemperatureAndPressure(callBack), timeOutTime).WithToken(tocken.Token))
                {
                    temp = await get.Start();
                }
                if (!temp.IsSuccess)
                    return new TSExecuteResult<TempPressure>(temp);
                // Pressure and temperature come from the instrument read-back, but humidity comes
                // from the sensor reading, since only the sensor result supplies it here.
                TempPressure temps=new TempPressure
                {
                     Pressure = temp.Content.Pressure,
                     Temperature = temp.Content.Temperature,
                     Humidity = res.Content.Humidity
                };
                return new TSExecuteResult<TempPressure>(temps);
            }, timeOutTime * 2).SetName(nameof(AutoSetTempAndPressAsync));
            // Becoming CurrentOperating disposes whichever operation was current before.
            return c.Apply(it => CurrentOperating = it);
        }



        #endregion

        /// <summary>
        /// 一个很常用的方法
        /// </summary>
        /// <param name="doSomethingFunc"></param>
        /// <param name="setAbormalCallBack"></param>
        /// <param name="setSuccessCallBack"></param>
        /// <param name="timeOutTime"></param>
        /// <param name="isAutoStop"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<T>> Execute<T>(
            Func<CommonExecuteResult> doSomethingFunc,
            Action<Action<TSComunicationManager, ExecuteResult>> setAbormalCallBack,
            Action<Action<TSComunicationManager, T>> setSuccessCallBack,
            long timeOutTime = 10000,
            bool isAutoStop = false)
        {
            // Delegates to an Execute overload that takes a stop action and an error mapper.
            // Failed ExecuteResult values are turned into exceptions through ToException. The
            // resulting operation replaces CurrentOperating.
            return this.Execute(
                doSomethingFunc,
                setAbormalCallBack,
                setSuccessCallBack,
                (TSComunicationManager ts) =>
                {
                    // The stop action given to the underlying Execute together with isAutoStop. It
                    // masks the signal first and then stops measurement and motor on the manager
                    // it receives.
                    ts.MaskSignal();
                    ts.StopMeasureAndMotor();
                }, (exe) => exe.ToException(),
                timeOutTime, isAutoStop
                ).Apply(it => CurrentOperating = it);
        }
        #region Interface Info
        /// <summary>
        /// Write-only slot for the operation currently in progress. It keeps one IDisposable, and
        /// each assignment retires the one before it.
        /// </summary>
        protected IDisposable CurrentOperating
        {
            set
            {
                // The swap is atomic, so when two operations start at once, each replaced value is
                // returned to exactly one setter and is disposed by that setter only.
                var old = Interlocked.Exchange(ref currentOperating, value);
                // Assigning the same instance again leaves it alive; this matters because some
                // paths assign the same operation more than once. Assigning null disposes the
                // current operation and clears the slot.
                if (old != null && old != value)
                {
                    // Errors thrown while disposing the old operation are swallowed, so they never
                    // reach the caller that is starting the new operation.
                    try
                    {
                        old.Dispose();
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}

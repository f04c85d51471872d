/*
 * Drives a total station through a command manager: it measures slope distance and angles on one
 * or both faces, turns to an azimuth and confirms the turn by re-reading, and runs continuous
 * tracking. Many instrument commands are wrapped by Execute into CancelableOperation objects,
 * which are also stored as CurrentOperating. Callers run each one with Start() and dispose it in a
 * using block. The higher-level async methods build on each other: GetOneChSdDataAsync measures
 * one face, changes face and measures again, and SetAngleAsync reads, prepares the reflector, then
 * turns and re-checks. A transport failure (IsSuccess false) makes them return early with that
 * result.
 */
using InTheHand.Net.Sockets;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TMOS_TsControl.Manager;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 仪器通信管理器基类
    /// </summary>
    public abstract partial class TSComunicationManager : INotifyPropertyChanged
    {
        private IDisposable currentOperating = null;
        protected bool haveStarted { get; set; } = false;

        protected bool haveDisposed { get; set; } = false;
        public bool IsTimming { get; private set; } = false;


        public bool IsBroadCastCmd { get; set; } = false;

        private TsState tsState = TsState.WaitingForTsResponse;
        private string state = FormatHelper.GetWord("Waiting");
        public DateTime LastestStateUpdateTime { get; set; } = DateTime.Now;
        private List<ITsConnectStateListener> eventListeners = new List<ITsConnectStateListener>();
        private int getInstrumentIDTimes = 0;
        private int getInstrumentTypeTimes = 0;
        public bool IsConnected { get; protected set; } = false;
        public string GUID { get; set; } = Guid.NewGuid().ToString();
        public virtual bool IsAutoTS { get; set; } = true;
        private object timmerStartLocker = new object();
        private object timmerStopLocker = new object();
        /// <summary>
        /// Created once for each manager and readonly, so once it is cancelled it stays cancelled
        /// for the manager's whole lifetime.
        /// </summary>
        protected readonly CancellationTokenSource OptionTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The Bluetooth info is optional here, but GetBluetoothManager reads its DeviceName and
        /// DeviceAddress, so it must be non-null before that method is called.
        /// </summary>
        public TSComunicationManager(BaseInstrument baseInstrument, BluetoothDeviceInfo bluetoothDeviceInfo = null)
        {
            Instrument = baseInstrument;
            BluetoothDeviceInfo = bluetoothDeviceInfo;
            initialTimmer();
        }

        /// <summary>
        /// Builds the Bluetooth send/receive controller, records "DeviceName:DeviceAddress" as
        /// InterfaceInfo, and hooks link loss before the controller is handed back.
        /// </summary>
        protected ISendReceiveController GetBluetoothManager()
        {
            IBluetoothManager b = new BluetoothManager(BluetoothDeviceInfo, "0000");
            InterfaceInfo = string.Format("{0}:{1}", BluetoothDeviceInfo.DeviceName, BluetoothDeviceInfo.DeviceAddress);
            b.LinkBreakEvent += async s =>
            {
                // IsConnected is cleared before onLinkBreak is awaited, so any code run by
                // onLinkBreak already sees the link as down.
                IsConnected = false;
                await onLinkBreak();
            };
            CommonInitial(b);
            return b;
        }

        /// <summary>
        /// Two-face distance measurement: one face is averaged, the telescope changes face, and the
        /// other face is averaged, with each average added through SetSd. The first failure ends
        /// the method.
        /// </summary>
        public async Task<CommonExecuteResult<ChSdResult>> GetOneChSdDataAsync(ReflectorDefine reflector, GetSdParmeter chSdParmeter)
        {
            ChSdResult sdResult = new ChSdResult();
            CommonExecuteResult<SigleFaceSdResult> rs = await GetSingleFaceSdDatasAsync(reflector, chSdParmeter);
            if (!rs.IsSuccess)
            {
                return new CommonExecuteResult<ChSdResult>(rs);
            }
            sdResult.SetSd(rs.Content.AvgSdData);
            using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = ChangeFaceAsync())
            {
                TSExecuteResult<ExecuteResult> res = await opt.Start();
                if (!res.IsSuccess)
                {
                    // Only a transport failure of the face change stops measurement and motor
                    // here; a failed single-face read has already stopped them inside
                    // GetSingleFaceSdDatasAsync.
                    StopMeasureAndMotor();
                    return new CommonExecuteResult<ChSdResult>(res);
                }
                // A position that was not exactly reached is tolerated after the face change,
                // because the second face is still measured from wherever the instrument stopped.
                if (res.Content != ExecuteResult.OK && res.Content != ExecuteResult.Leica_Position_Not_Exactly_Reached)
                {
                    return new CommonExecuteResult<ChSdResult>(new Exception(FormatHelper.GetFormatString("AbnormalHappendOnTurnPosition", new object[] { ExecuteResultToString.ToFullExplainString(res.Content) })));
                }
            }
            rs = await GetSingleFaceSdDatasAsync(reflector, chSdParmeter);
            if (!rs.IsSuccess)
            {
                return new CommonExecuteResult<ChSdResult>(rs);
            }
            sdResult.SetSd(rs.Content.AvgSdData);
            return new CommonExecuteResult<ChSdResult>(sdResult);
        }

        /// <summary>
        /// The operation is returned unstarted with a fixed 10000 ms timeout and is recorded as
        /// CurrentOperating; the caller must Start and dispose it.
        /// </summary>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> ChangeFaceAsync()
        {
            return MathTool.Apply(Execute<ExecuteResult>(callBack => cmdManager.SetChangeFace(callBack), 10000L), it => CurrentOperating = it);
        }

        /// <summary>
        /// Sets the reflector, then collects readings until GetSdRepeatTime of them are buffered
        /// and checks their spread. The buffer lives in the instance field sigleFaceSdResult, which
        /// each call replaces.
        /// </summary>
        public async Task<CommonExecuteResult<SigleFaceSdResult>> GetSingleFaceSdDatasAsync(ReflectorDefine reflector, GetSdParmeter chSdParmeter)
        {
            sigleFaceSdResult = new SigleFaceSdResult();
            using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = SetReflectorAsync(reflector, chSdParmeter.AutoSetATR, Instrument.ReceiveTimeOutMs))
            {
                TSExecuteResult<ExecuteResult> res = await opt.Start();
                if (!res.IsSuccess)
                {
                    return new CommonExecuteResult<SigleFaceSdResult>(new Exception(FormatHelper.GetWord("SetReflectorAbormal") + "," + res.ErrorMessage));
                }
                // Unlike the face change, any non-OK code from setting the reflector is fatal
                // here.
                if (res.Content != ExecuteResult.OK)
                {
                    return new CommonExecuteResult<SigleFaceSdResult>(ExecuteResultToString.ToException(res.Content));
                }
            }
            // A reading is buffered only on OK or on an accepted ignorable code, so the loop runs
            // until enough readings are buffered or a reading fails.
            while (sigleFaceSdResult.OneFaceBuffers.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime)
            {
                TSExecuteResult<SDdata> rs;
                using (CancelableOperation<TSExecuteResult<SDdata>> opt = GetRichSdAsync(reflector.haveRefl, Instrument.ReceiveTimeOutMs))
                {
                    rs = await opt.Start();
                }
                if (!rs.IsSuccess)
                {
                    StopMeasureAndMotor();
                    return new CommonExecuteResult<SigleFaceSdResult>(rs);
                }
                switch (rs.Content.ER)
                {
                    case ExecuteResult.OK:
                        sigleFaceSdResult.OneFaceBuffers.Add(rs.Content);
                        // In a switch inside a while loop, continue moves on to the next loop
                        // iteration and requests another reading.
                        continue;
                    case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                    case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed:
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, ExecuteResultToString.ToFullExplainString(rs.Content.ER));
                        // The two warning codes are always logged, but they are kept only if a
                        // continue callback exists and returns true; with no callback they fail
                        // the measurement.
                        if (chSdParmeter.IsContinueWhileIgnorableErrorCallBack != null && await chSdParmeter.IsContinueWhileIgnorableErrorCallBack(this, rs.Content.ER))
                        {
                            sigleFaceSdResult.OneFaceBuffers.Add(rs.Content);
                            continue;
                        }
                        return new CommonExecuteResult<SigleFaceSdResult>(ExecuteResultToString.ToException(rs.Content.ER));
                    default:
                        return new CommonExecuteResult<SigleFaceSdResult>(ExecuteResultToString.ToException(rs.Content.ER));
                }
            }
            bool notOverFlow = OverFlowChecker.IsReadingDifferenceAvailable(sigleFaceSdResult.OneFaceBuffers, out AvgSdData avgSdData, chSdParmeter.CheckReadingDiffParam);
            // A difference between readings only exists with two or more readings, so with a
            // single reading the log line is skipped.
            if (sigleFaceSdResult.OneFaceBuffers.Count >= 2)
            {
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, readingDiffLog(avgSdData));
            }
            // The average is stored even when the spread check fails, so the instance field still
            // holds it after an error return.
            sigleFaceSdResult.AvgSdData = avgSdData;
            if (notOverFlow)
            {
                return new CommonExecuteResult<SigleFaceSdResult>(sigleFaceSdResult);
            }
            // The message shows the largest horizontal and vertical differences as arc seconds and
            // the largest distance difference in mm, each with one decimal; for example 2.345
            // becomes "2.3″".
            return new CommonExecuteResult<SigleFaceSdResult>(new Exception(FormatHelper.GetFormatString("ReadingDiffOverRunFormat", new object[]
            {
                string.Format("{0:F1}″", avgSdData.MaxHarDiff),
                string.Format("{0:F1}″", avgSdData.MaxVarDiff),
                string.Format("{0:F1}mm", avgSdData.MaxSdDiff)
            })));
        }

        /// <summary>
        /// Turns to parmeter.TargetAzimuth and confirms the turn, returning the remaining
        /// horizontal difference and, when the confirming read was a distance measurement, its
        /// average. It returns early if the manager is already disposed.
        /// </summary>
        public async Task<CommonExecuteResult<(double, AvgSdData)>> SetAngleAsync(SetAngleParmeter parmeter)
        {
            if (haveDisposed)
            {
                return new CommonExecuteResult<(double, AvgSdData)>(HaveDisposedRes);
            }
            TSExecuteResult<AngleData> getAngleRes;
            using (CancelableOperation<TSExecuteResult<AngleData>> opt = GetAngleAsync(Instrument.ReceiveTimeOutMs))
            {
                getAngleRes = await opt.Start();
                if (!getAngleRes.IsSuccess)
                {
                    return new CommonExecuteResult<(double, AvgSdData)>(getAngleRes);
                }
            }
            // Of the non-OK angle codes, only measurement without full correction can be
            // overridden, and only when the continue callback exists and returns true.
            if (getAngleRes.Content.ER != ExecuteResult.OK)
            {
                if (getAngleRes.Content.ER != ExecuteResult.Leica_Measurement_Without_Full_Correction)
                {
                    return new CommonExecuteResult<(double, AvgSdData)>(ExecuteResultToString.ToException(getAngleRes.Content.ER));
                }
                if (parmeter.IsContinueWhileIgnorableErrorCallBack == null || !await parmeter.IsContinueWhileIgnorableErrorCallBack(this, getAngleRes.Content.ER))
                {
                    return new CommonExecuteResult<(double, AvgSdData)>(ExecuteResultToString.ToException(getAngleRes.Content.ER));
                }
            }
            // With a vertical reading above 180, the target is moved by 180 before the turn, e.g.
            // a target of 350 is passed to CastAzimuth as 530. The change is written into the
            // caller's parmeter object and stays there.
            if (getAngleRes.Content.Var > 180d)
            {
                parmeter.TargetAzimuth = AngCoordCaculater.CastAzimuth(parmeter.TargetAzimuth + 180d);
            }
            // The reflector is set, and optionally fine-adjusted, only when a reflector is given
            // that has a prism; a reflectorless setup goes straight to turning.
            if (parmeter.Reflector != null && parmeter.Reflector.haveRefl)
            {
                using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = SetReflectorAsync(parmeter.Reflector, parmeter.AutoSetATR, Instrument.ReceiveTimeOutMs))
                {
                    TSExecuteResult<ExecuteResult> setReflRes = await opt.Start();
                    if (!setReflRes.IsSuccess)
                    {
                        return new CommonExecuteResult<(double, AvgSdData)>(setReflRes);
                    }
                }
                if (parmeter.IsSearchPrismAgain)
                {
                    using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = FineAdjustAsync(Instrument.ReceiveTimeOutMs))
                    {
                        TSExecuteResult<ExecuteResult> findRes = await opt.Start();
                        if (!findRes.IsSuccess)
                        {
                            return new CommonExecuteResult<(double, AvgSdData)>(findRes);
                        }
                        if (findRes.Content != ExecuteResult.OK)
                        {
                            return new CommonExecuteResult<(double, AvgSdData)>(ExecuteResultToString.ToException(findRes.Content));
                        }
                    }
                }
            }
            // The do-while checks trySetAngleTime++ < 3 after each pass, so the values 0, 1 and 2
            // allow a retry and 3 stops: up to four turn-and-check attempts.
            int trySetAngleTime = 0;
            SetAngleError setAngleError;
            do
            {
                // This is the same as SetAngleAsync(double), but it is written out inline so the
                // operation is awaited and disposed within this attempt.
                using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = MathTool.Apply(
                    CancelableOperationExtend.Execute<ExecuteResult, TSComunicationManager>(this, callBack => cmdManager.SetAngle(parmeter.TargetAzimuth, callBack), Instrument.ReceiveTimeOutMs),
                    it => CurrentOperating = it))
                {
                    TSExecuteResult<ExecuteResult> setRes = await opt.Start();
                    if (!setRes.IsSuccess)
                    {
                        return new CommonExecuteResult<(double, AvgSdData)>(setRes);
                    }
                }
                if (parmeter.IsCheckAngleByMsSd)
                {
                    // Confirming by distance measurement passes parmeter itself as the measurement
                    // settings and falls back to REFLECTOR_LESS when no reflector is set; the
                    // resulting average is then used as the angle data.
                    CommonExecuteResult<SigleFaceSdResult> sdRes = await GetSingleFaceSdDatasAsync(parmeter.Reflector ?? ReflectorDefine.REFLECTOR_LESS, parmeter);
                    if (!sdRes.IsSuccess)
                    {
                        return new CommonExecuteResult<(double, AvgSdData)>(sdRes);
                    }
                    getAngleRes = new TSExecuteResult<AngleData>(sdRes.Content.AvgSdData);
                }
                else
                {
                    using (CancelableOperation<TSExecuteResult<AngleData>> opt = GetAngleAsync(Instrument.ReceiveTimeOutMs))
                    {
                        getAngleRes = await opt.Start();
                        if (!getAngleRes.IsSuccess)
                        {
                            return new CommonExecuteResult<(double, AvgSdData)>(getAngleRes);
                        }
                        if (getAngleRes.Content.ER != ExecuteResult.OK)
                        {
                            if (getAngleRes.Content.ER != ExecuteResult.Leica_Measurement_Without_Full_Correction)
                            {
                                return new CommonExecuteResult<(double, AvgSdData)>(ExecuteResultToString.ToException(getAngleRes.Content.ER));
                            }
                            if (parmeter.IsContinueWhileIgnorableErrorCallBack == null || !await parmeter.IsContinueWhileIgnorableErrorCallBack(this, getAngleRes.Content.ER))
                            {
                                return new CommonExecuteResult<(double, AvgSdData)>(ExecuteResultToString.ToException(getAngleRes.Content.ER));
                            }
                        }
                    }
                }
                AngleData angle = getAngleRes.Content;
                // The absolute horizontal difference from the target is compared with
                // ReReadAngleDiff; above it, the error is kept and the turn is repeated.
                double angleDiff = OverFlowChecker.GetAbsdHar(angle.Har, parmeter.TargetAzimuth);
                if (angleDiff > parmeter.ReReadAngleDiff)
                {
                    setAngleError = new SetAngleError
                    {
                        ReReadAzimuth = angle.Har,
                        TargetAzimuth = parmeter.TargetAzimuth,
                        ResultCode = SetAngleErrorCode.ConfirmFail,
                        AngleDiff = angleDiff
                    };
                }
                else
                {
                    // When confirmation came from GetAngleAsync, the content is usually not an
                    // AvgSdData, and then the as-cast yields null in the second tuple item.
                    return new CommonExecuteResult<(double, AvgSdData)>((angleDiff, angle as AvgSdData));
                }
            } while (trySetAngleTime++ < 3);
            // The message is built only from the last failed attempt.
            return new CommonExecuteResult<(double, AvgSdData)>(new Exception(parmeter.GetErrorLog(setAngleError)));
        }

        /// <summary>
        /// A single unconfirmed turn command: it is unstarted, recorded as CurrentOperating, and
        /// left to the caller to Start and dispose.
        /// </summary>
        public CancelableOperation<TSExecuteResult<ExecuteResult>> SetAngleAsync(double angle)
        {
            return MathTool.Apply(Execute<ExecuteResult>(callBack => cmdManager.SetAngle(angle, callBack), Instrument.ReceiveTimeOutMs), it => CurrentOperating = it);
        }

        public virtual Task<TSExecuteResult> InitialTs()
        {
            // This timeout multiplies ReceiveTimeOut by 1000, while the other commands here use
            // ReceiveTimeOutMs directly.
            return CmdManager.InitialTs<TSComunicationManager>(this, Instrument.ReceiveTimeOut * 1000);
        }

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> StartAsync(int timeOut = 10000)
        {
            return MathTool.Apply(new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(connectInstrument, timeOut), setCurrentOperating);
        }

        /// <summary>
        /// Shared adapter that turns a callback-style command into a cancelable, timed operation.
        /// Each call replaces CurrentOperating with the new operation.
        /// </summary>
        public CancelableOperation<TSExecuteResult<T>> Execute<T>(Func<Action<T>, CommonExecuteResult> doSomethingWitchCallBack, long timeOutTime = 10000L)
        {
            return MathTool.Apply(CancelableOperationExtend.Execute<T, TSComunicationManager>(this, doSomethingWitchCallBack, timeOutTime), it => CurrentOperating = it);
        }

        private CancelableOperation<TSExecuteResult<ExecuteResult>> trackAsync(CancellationToken token)
        {
            return Execute<ExecuteResult>(callBack => CmdManager.Track(callBack), Instrument.ReceiveTimeOutMs).WithToken(token);
        }

        private CancelableOperation<TSExecuteResult<(ExecuteResult, double, double, double, long)>> getSdWhileTrackingAsync(CancellationToken token)
        {
            // The five values from the tracking callback are packed into a single tuple, because
            // Execute delivers only one result value; the timeout is fixed at 1000 ms.
            return Execute<(ExecuteResult, double, double, double, long)>(
                callBack => CmdManager.GetSdWhileTracking((er, har, @var, sd, time) => callBack((er, har, @var, sd, time))),
                1000L).WithToken(token);
        }

        /// <summary>
        /// Runs tracking until outterToken or the trackOption registered as CurrentOperating is
        /// cancelled, passing each reading to callBack. It returns Success on cancellation and
        /// returns the failure only when the Track command itself fails to run.
        /// </summary>
        public async Task<CommonExecuteResult> TrackAsync(CancellationToken outterToken, Action<ExecuteResult, double, double, double, long> callBack)
        {
            trackOption option = new trackOption();
            CurrentOperating = option;
            ExecuteResult es = ExecuteResult.OK;
            double har = 0d;
            double @var = 0d;
            double sd = 0d;
            long time = 0L;
            // The linked source means a cancel from either the caller or the current-operation
            // object stops both loops.
            using (CancellationTokenSource trackToken = CancellationTokenSource.CreateLinkedTokenSource(outterToken, option.Token))
            {
                do
                {
                    using (CancelableOperation<TSExecuteResult<ExecuteResult>> opt = CancelableOperationExtend.Execute<ExecuteResult, TSComunicationManager>(this, trackCallBack => CmdManager.Track(trackCallBack), Instrument.ReceiveTimeOutMs).WithToken(trackToken.Token))
                    {
                        TSExecuteResult<ExecuteResult> res = await opt.Start();
                        if (!res.IsSuccess)
                        {
                            return res;
                        }
                        if (res.Content != ExecuteResult.OK)
                        {
                            // Inside a do-while, continue jumps to the condition check, so a
                            // non-OK Track result simply re-issues Track at once while not
                            // cancelled.
                            continue;
                        }
                    }
                    while (!trackToken.IsCancellationRequested)
                    {
                        // A new source for each reading request acts as the "reading arrived"
                        // signal for the 45 s wait below; being linked, it also fires when
                        // tracking is cancelled.
                        using (CancellationTokenSource timeOutToken = CancellationTokenSource.CreateLinkedTokenSource(trackToken.Token))
                        {
                            CommonExecuteResult res = CmdManager.GetSdWhileTracking((er_, har_, var_, sd_, time_) =>
                            {
                                try
                                {
                                    // Any exception from Cancel is swallowed, such as
                                    // ObjectDisposedException when the reading arrives after the
                                    // using block has disposed this source.
                                    timeOutToken.Cancel();
                                }
                                catch
                                {
                                }
                                es = er_;
                                har = har_;
                                @var = var_;
                                sd = sd_;
                                time = time_;
                                // Readings are still stored after tracking is cancelled, but they
                                // are no longer forwarded to the caller.
                                if (!trackToken.IsCancellationRequested)
                                {
                                    callBack(es, har, @var, sd, time);
                                }
                            });
                            if (!res.IsSuccess)
                            {
                                // If the read request cannot be issued, the inner loop ends and
                                // the outer loop issues Track again.
                                break;
                            }
                            try
                            {
                                // If the callback already ran, the token is already cancelled and
                                // Delay throws at once. If no reading arrives within 45000 ms, the
                                // wait completes and tracking restarts.
                                await Task.Delay(45000, timeOutToken.Token);
                                break;
                            }
                            catch (OperationCanceledException)
                            {
                                // After a reading, a No_Target_Found code restarts Track; any
                                // other code goes on to request the next reading.
                                if (es == ExecuteResult.No_Target_Found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                } while (!trackToken.IsCancellationRequested);
                return CommonExecuteResult.Success;
            }
        }

        /// <summary>
        /// Measures chCount channels by chaining: each channel's callback adds its result and
        /// starts the next one. The return value reflects only the start of the first channel.
        /// </summary>
        [Obsolete]
        public CommonExecuteResult GetMulChSdData(ReflectorDefine reflector, GetSdParmeter<List<ChSdResult>> chSdParmeter, int chCount)
        {
            int currentCh = 0;
            List<ChSdResult> chs = new List<ChSdResult>();
            GetSdParmeter<ChSdResult> parmeter = new GetSdParmeter<ChSdResult>(chSdParmeter);
            parmeter.GetSdDataCallBack = (css, chSddatas) =>
            {
                chs.Add(chSddatas);
                currentCh++;
                // With chCount 3, the callbacks at currentCh 1 and 2 start the next channel and
                // the one at 3 delivers all three results. With chCount 0 or less, one channel is
                // still measured and delivered as a one-item list.
                if (currentCh < chCount)
                {
                    GetOneChSdData(reflector, parmeter);
                }
                else
                {
                    chSdParmeter.GetSdDataCallBack(this, chs);
                }
            };
            return GetOneChSdData(reflector, parmeter);
        }
    }
}

/*
 * Runs one total station through a single station's measuring cycle for deformation monitoring. It
 * turns the telescope, reads angles, sets the reflector and reads slope distance, and most
 * instrument commands are retried up to three times against one shared cancellation token. Control
 * passes TurnPosition → GetAngle → SetReflectorAfterCheckAng → SetReflectorOrGetSD →
 * doAfterSetReflector, while getSd ends in doAfterGetSd or one of the error hooks, which
 * subclasses supply and which are started without being awaited. Counters, buffers and the current
 * angles live in runingParameter and are shared by every step and quality check. A countdown timer
 * raises Monitor_TimingToGo for the next attempt, and Close cancels the shared token so every
 * pending step stops quietly.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using ErrorMsg = TsControlor.BLL.DeformationMonitoring.ErrorMsg;

namespace TsControlor.BLL.DeformationMonitoring
{
    public abstract class BaseSingleStManager
    {
        /// <summary>
        /// Mutable state shared by all steps: current angles, reflector, retry and overflow
        /// counters, and reading buffers. Close disposes it.
        /// </summary>
        protected readonly BaseRuningParameter runingParameter;
        /// <summary>
        /// The constructor assigns this instrument's callbacks, and every command below is issued
        /// through it.
        /// </summary>
        protected readonly ITS TS;
        /// <summary>
        /// Stamped just before each instrument command is sent, so it tells how long ago the
        /// instrument was last asked to act. It starts at construction time.
        /// </summary>
        public DateTime LastTsActionTime { get; private set; } = DateTime.Now;

        /// <summary>
        /// Volatile so that the flag set by Close is seen by continuations of pending commands
        /// running on other threads.
        /// </summary>
        private volatile bool haveDisposed = false;

        /// <summary>
        /// 当在监测的过程中出现错误，则直接调用Close方法清理资源并通知调用者
        /// 如果是在监测的过程中调用了Close方法，那么应该调用Token的Cancel方法来取消当前任务
        /// </summary>
        protected readonly CancellationTokenSource delayTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Read it only before Close. Close disposes the source, and the Token getter of a disposed
        /// CancellationTokenSource throws ObjectDisposedException.
        /// </summary>
        public CancellationToken RunningToken
        {
            get
            {
                return delayTokenSource.Token;
            }
        }
        /// <summary>
        /// Raised once, from inside Close, after the token is cancelled and before the instrument
        /// is released.
        /// </summary>
        public event Action<BaseSingleStManager> OnClosing;
        /// <summary>
        /// 调用Close方法后不能释放全站仪连接
        /// </summary>
        /// <param name="isTsShared"></param>
        public virtual async Task Close(bool isTsShared)
        {
            // The flag check makes Close idempotent, so a second call returns at once.
            if (haveDisposed) return;
            haveDisposed = true;
            // Cancelling first makes every retry loop and pending await see the cancellation and
            // return without calling any hook.
            delayTokenSource.Cancel();
            delayTokenSource.Dispose();
            OnClosing?.Invoke(this);
            // Passes the shared flag on, so the instrument wrapper decides whether the connection
            // itself is kept.
            if (TS != null) await TS.Release(isTsShared);
            if (runingParameter != null) runingParameter.Dispose();
            // The countdown's source is linked to the token that was just cancelled, so it has
            // already stopped; this only disposes it and clears the timing flag.
            stopReMeasureTimer();
            PropertyChanged = null;
            // Needs SetLogger to have been called earlier, because MsLogger is used here without a
            // null check.
            MsLogger.Close();
        }


        #region TS 动作完成时回调
        /// <summary>
        /// 当发生了某种类型的错误时处理该事件，即调用QuataLor.Async.DetectableAction的Cancel方法来取消阻塞性的全站仪动作
        /// 如果监测过程,有出现了不可忽略的错误，那就调用Close方法
        /// </summary>
        /// <param name="SR"></param>
        protected virtual async Task ProcessNotIgnorableUnProcessableError(ExecuteResult SR)
        {
            // Logs the full explanation of the code and then lets the monitor event handler decide
            // how to react, which may include closing.
            if (HaveDisposed) return;
            Log(FormatHelper.GetFormatString("ANonNegligibleErrorHasOccurredFormat", CMD.ExecuteResultToString.ToFullExplainString(SR), FormatHelper.GetWord("CheckTSWhenContinuous")));
            await MonitorEventHandler.Handle(MonitorEvent.OnTsHardWareNotIgnorableUnProcessableError);
        }
        /// <summary>
        /// 当棱镜值设置完成之后应该开始倒镜观测
        /// </summary>
        protected async Task GetSdAfterSetReflector(ReflectorDefine reflector)
        {
            if (HaveDisposed) return;
            // Recording the reflector lets a later SetReflectorOrGetSD with an equal reflector
            // skip the set command.
            runingParameter.CurrentReflector = reflector;
            // Passes true for the first-read flag and awaits the distance read, unlike most calls
            // in this class.
            await getSd(reflector.haveRefl, true);
        }


        /// <summary>
        /// Installed as the instrument's message broadcast callback, it writes raw instrument
        /// traffic as CommunicateMsg. It skips writing when no logger is set and returns a
        /// completed task because the callback must return a Task.
        /// </summary>
        private Task DisplayTsMsg(ITS sender, string msg)
        {
            if (HaveDisposed) return Task.CompletedTask;

            if (MsLogger != null)
            {
                MsLogger.WriteLogger(msg, LogType.CommunicateMsg);
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// 当方向余角计算通过之后进行
        /// </summary>
        /// <param name="angleData"></param>
        /// <param name="target"></param>
        protected void SetReflectorAfterCheckAng(AngleData angleData, Target target, bool forceSetReflector = false)
        {
            // Storing the angles and resetting the no-response counter records that the instrument
            // answered.
            if (HaveDisposed) return;
            runingParameter.Har = angleData.Har;
            runingParameter.Var = angleData.Var;
            runingParameter.InstrumentNoResponseTimes = 0;
            // Goes on to the reflector step when angle checking is off or the reading lies within
            // TurningAngleRegis of the target.
            if (!runingParameter.TMOSSetting.CheckAngle || OverFlowChecker.IsAngleNotOverFlow(target, angleData.Har, angleData.Var, runingParameter.TMOSSetting.TurningAngleRegis))
            {
                runingParameter.SetPositionTimes = 0;
                SetReflectorOrGetSD(target.StudyPoint.Reflector, forceSetReflector);
            }
            else
            {
                // Trace of the counter: first miss gives 1 and re-turns, second miss gives 2 and
                // re-turns, third miss gives 3, which resets it, logs the overrun and continues
                // anyway. The telescope is re-turned at most twice.
                runingParameter.SetPositionTimes++;
                if (runingParameter.SetPositionTimes == 3)
                {
                    runingParameter.SetPositionTimes = 0;
                    Log(FormatHelper.GetWord("SetTelescopeOrientationTimesOverRun"));
                    SetReflectorOrGetSD(target.StudyPoint.Reflector, forceSetReflector);
                }
                else
                {
                    // Not awaited, so this method returns as soon as the re-turn has started.
                    TurnPosition(target.Har, target.Var, target);
                }
            }
        }
        #endregion
        #region 日志
        public void SetLogger(IMsLogger msLogger)
        {
            // Must run before any Log call, because Log does not check for a null logger.
            MsLogger = msLogger;
        }
        private IMsLogger MsLogger { get; set; }
        public void Log(string msg)
        {
            Log(msg, LogType.MeasureMsg);
        }
        public void Log(string msg, LogType logType)
        {
            MsLogger.WriteLogger(msg, logType);
        }

        private string warningMsg;
        /// <summary>
        /// Setting it raises PropertyChanged so bound views refresh. The quality checks write their
        /// last failure message here.
        /// </summary>
        public string WarningMsg
        {
            get
            {
                return warningMsg;
            }
            set
            {
                warningMsg = value;
                risPropertyChanged(nameof(WarningMsg));
            }
        }
        private ErrorMsg errorMsg;
        /// <summary>
        /// Raises PropertyChanged on every set, like WarningMsg.
        /// </summary>
        public ErrorMsg ErrorMsg
        {
            get
            {
                return errorMsg;
            }
            set
            {
                errorMsg = value;
                risPropertyChanged(nameof(ErrorMsg));
            }
        }
        #endregion
        #region 提示前检查
        /// <summary>
        /// 检查一个测回的质量是否超限，如果超限则返回true,否则返回false
        /// </summary>
        /// <param name="oneChDatas"></param>
        /// <param name="msSetting"></param>
        /// <param name="chQulity"></param>
        /// <returns></returns>
        protected bool IsInnerChQualityOverFlow(List<BaseOriginalData> oneChDatas, IOneChDataRestrict msSetting, out OneChQuality chQulity)
        {
            // An empty list counts as not exceeded and returns a blank quality object without
            // logging anything.
            if (oneChDatas.Count < 1)
            {
                chQulity = new OneChQuality();
                return false;
            }
            chQulity = OverFlowChecker.OneStOneChQualityCheck(oneChDatas);
            Log(FormatHelper.GetFormatString("SigleLoofMax2cMutualDifferenceFormat", $"{chQulity.MaxDoubleCDiff:F1}″"));
            Log("\r\n");
            Log(FormatHelper.GetFormatString("SigleLoofMaxHDMutualDifferenceFormat", $"{chQulity.MaxHdDiff:F1}mm"));
            // The comparisons are strictly greater than, so a difference equal to its limit
            // passes.
            var doubleCDiffOverFlow = chQulity.MaxDoubleCDiff > msSetting.DoubleCDiffInnerCh;
            var hdDiffOverFlow = chQulity.MaxHdDiff > msSetting.HdReadingDiff;

            string msg;
            // When both limits are exceeded, WarningMsg ends up holding the HD message because it
            // is assigned second.
            if (doubleCDiffOverFlow)
            {
                // The station name is taken from the first record only.
                WarningMsg = msg = oneChDatas[0].StationName + " " + FormatHelper.GetWord("SigleLoofMax2cMutualDifferenceOverRun");
                Log(msg);
            }
            if (hdDiffOverFlow)
            {
                WarningMsg = msg = oneChDatas[0].StationName + FormatHelper.GetWord("SigleLoofMaxHdMutualDifferenceOverRun");
                Log(msg);
            }
            return doubleCDiffOverFlow || hdDiffOverFlow;
        }
        /// <summary>
        /// 多个测回之间的质量检查
        /// </summary>
        /// <param name="originalDatas"></param>
        protected bool IsMultChQualityOverFlow(List<BaseOriginalData> originalDatas, ITraverseRestrict msSetting)
        {
            Log(FormatHelper.GetWord("PleaseDonnotCloseWhileLoopStatistics"));
            BaseChStatisticsBLL bLL = new BaseChStatisticsBLL();
            // Averages the rounds of this station first. The multi-round check then compares those
            // averages, not the raw readings.
            var avgOptions = bLL.CalOneSt<BaseCh>(originalDatas, true);
            var mulChQ = OverFlowChecker.OneStMulChQuailtyCheck(avgOptions.ToList());
            // All four criteria use strictly greater than, and any single one exceeding makes the
            // result true.
            var hdDiffOverFlow = mulChQ.MaxHdDiff > msSetting.BetweenChHdDiff;
            var harDiffOverFlow = mulChQ.MaxZeroAngleDiff > msSetting.HarDiffBetweenCh;
            var indexErrorDiffOverFlow = mulChQ.MaxIndexErrorDiff > msSetting.BetweenChIndexErrorDiff;
            var varDiffOverFlow = mulChQ.MaxVarReadingDiff > msSetting.VarDiffBetweenCh;

            // Each line logs the largest difference, the point where it occurred and the OverRun
            // word only when that limit is exceeded.
            Log(FormatHelper.GetFormatString("MultiLoopMaxHdDiffFormat", mulChQ.MaxHdDiff.ToString("F1"), mulChQ.MaxHdDiffPoint, (hdDiffOverFlow ? FormatHelper.GetWord("OverRun") : string.Empty)));
            Log(FormatHelper.GetFormatString("MultiLoopMaxMakeZeroHarDiffFormat", mulChQ.MaxZeroAngleDiff.ToString("F1"), mulChQ.MaxZeroAngleDiffPoint, (harDiffOverFlow ? FormatHelper.GetWord("OverRun") : string.Empty)));
            Log(FormatHelper.GetFormatString("MultiLoopMaxIndexErrorDiffFormat", mulChQ.MaxIndexErrorDiff.ToString("F1"), mulChQ.MaxIndexErrorDiffPoint, (indexErrorDiffOverFlow ? FormatHelper.GetWord("OverRun") : string.Empty)));
            Log(FormatHelper.GetFormatString("MultiLoopMaxVarDiffFormat", mulChQ.MaxVarReadingDiff.ToString("F1"), mulChQ.MaxVarReadingDiffPoint, (varDiffOverFlow ? FormatHelper.GetWord("OverRun") : string.Empty)));

            return hdDiffOverFlow || harDiffOverFlow || indexErrorDiffOverFlow || varDiffOverFlow;
        }
        #endregion

        #region TS动作
        /// <summary>
        /// 用于设置棱镜类型，自动设置过一次之后，之后仅当需要设置时才设置
        /// </summary>
        /// <param name="reflector"></param>
        protected async Task SetReflectorOrGetSD(ReflectorDefine reflector, bool forceSetReflector = false)
        {
            if (HaveDisposed) return;
            if (TS == null)
            {
                Log(FormatHelper.GetWord("BUG_occurred_located_at_BaseSingleStManagerial_SetReflectorAndOnSD"));
                return;
            }
            // Skips the set command when a reflector is already set, it equals the requested one,
            // and neither the one-time flag nor the parameter forces a set.
            if (runingParameter.CurrentReflector != null && !runingParameter.CurrentReflector.IsDifferentFrom(reflector) && !runingParameter.ForceSetReflectorOneTime && !forceSetReflector)
            {
                // Not awaited, so the hook runs on after this method has returned.
                doAfterSetReflector(reflector);
                return;
            }
            // Cleared before the attempts, so the forced set happens once even when all attempts
            // fail.
            runingParameter.ForceSetReflectorOneTime = false;
            int setPrismConstTimes = 0;
            TSExecuteResult<ExecuteResult> rs = null;
            // Postfix increment: the counter is 1, 2 and 3 inside the body, and that number is
            // logged, then the test 3 < 3 ends the loop.
            while (setPrismConstTimes++ < 3 && !delayTokenSource.IsCancellationRequested)
            {
                LastTsActionTime = DateTime.Now;
                // WithToken ties each attempt to the shared token, so Close aborts a command in
                // flight. The using block disposes the operation after each attempt.
                using (var opt = TS.SetReflectorAsync(reflector).WithToken(this.delayTokenSource.Token))
                {

                    rs = await opt.Start();
                }
                // Cancelling from outside or through Close returns silently, with no hook called.
                if (rs.IsOutterCancel || delayTokenSource.Token.IsCancellationRequested) return;
                if (rs.IsSuccess)
                {
                    // Only OK ends the loop. Other result codes, timeouts and errors are logged
                    // and retried.
                    if (rs.Content == ExecuteResult.OK)
                        break;
                    else
                        Log(FormatHelper.GetFormatString("ExceptionOccurredWhileSetReflectorFormat", setPrismConstTimes.ToString(), CMD.ExecuteResultToString.ToFullExplainString(rs.Content)));
                }
                else
                {

                    if (rs.IsTimeOutCancel)
                    {
                        Log(FormatHelper.GetFormatString("SetReflectorTimeOutFormat", setPrismConstTimes.ToString()));
                    }
                    else
                    {
                        Log(FormatHelper.GetFormatString("ExceptionOccurredWhileSetReflectorFormat", setPrismConstTimes.ToString(), rs.ErrorMessage));
                    }
                }
            }

            // rs is null only when the token was already cancelled before the first attempt.
            if (rs == null || delayTokenSource.IsCancellationRequested) return;
            if (rs.IsSuccess && rs.Content == ExecuteResult.OK)
            {
                doAfterSetReflector(reflector);
            }
            else
            {
                // Three failed attempts are handed to the timeout hook, not to the hard-error
                // path.
                onTsTimeOutWhileMeasure();
            }
            return;
        }
        /// <summary>
        /// 获取当前方向值
        /// </summary>
        protected async Task GetAngle(Target target)
        {
            if (HaveDisposed) return;
            if (TS == null)
            {
                Log(FormatHelper.GetWord("BUG_occurred_located_at_BaseSingleStManagerial_GetAngle"));
                return;
            }
            // Uses the same three-attempt pattern as the reflector step.
            int getAngleTimes = 0;
            TSExecuteResult<AngleData> rs = null;
            while (getAngleTimes++ < 3 && !delayTokenSource.IsCancellationRequested)
            {
                LastTsActionTime = DateTime.Now;
                using (var opt = TS.GetAngleAsync().WithToken(this.delayTokenSource.Token))
                {
                    rs = await opt.Start();
                }
                if (rs.IsOutterCancel || delayTokenSource.Token.IsCancellationRequested) return;
                if (rs.IsSuccess)
                {
                    if (rs.Content.ER == ExecuteResult.OK)
                        break;
                    else
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnGetAngle", CMD.ExecuteResultToString.ToFullExplainString(rs.Content.ER)));
                }
                else
                {
                    if (rs.IsTimeOutCancel)
                    {
                        Log(FormatHelper.GetFormatString("GetAngleTimeOutFormat", getAngleTimes.ToString()));
                    }
                    else
                    {
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnGetAngle", rs.ErrorMessage));
                    }
                }
            }
            // When all three attempts return a non-OK code, the switch below acts on the last one.
            // For example, NAK three times leads to onTsTimeOutWhileMeasure.
            if (rs == null || delayTokenSource.IsCancellationRequested) return;
            // Three failed transport attempts go to the timeout hook.
            if (!rs.IsSuccess)
            {
                onTsTimeOutWhileMeasure(); return;
            }
            switch (rs.Content.ER)
            {
                case ExecuteResult.OK:
                    SetReflectorAfterCheckAng(rs.Content, target);
                    break;
                // The angles are still used after logging the reduced-correction warning. If this
                // code came on all three attempts, it was also logged once per attempt.
                case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                    Log(FormatHelper.GetFormatString("AbnormalHappendOnGetAngle", CMD.ExecuteResultToString.ToFullExplainString(rs.Content.ER)));
                    SetReflectorAfterCheckAng(rs.Content, target);
                    break;
                // SouthNS10Error and NAK both count as an instrument that did not answer, not as a
                // hard fault.
                case ExecuteResult.SouthNS10Error:

                    onTsTimeOutWhileMeasure();
                    break;
                case ExecuteResult.NAK:

                    onTsTimeOutWhileMeasure();
                    break;
                default:
                    // Any other code is a hard fault and goes to the monitor event handler,
                    // without awaiting.
                    ProcessNotIgnorableUnProcessableError(rs.Content.ER);
                    break;
            }
        }
        /// <summary>
        /// 当设置望远镜位置完成时调用,全站仪将自动执行放大地平背景等操作
        /// 此时应该播放叫声，提示测量人员“设置仪器方向完成”
        /// 放大地平背景完成之后应该进行倒镜观测
        /// </summary>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        protected async Task TurnPosition(double Har, double Var, Target target)
        {
            if (HaveDisposed) return;
            if (TS == null)
            {
                Log(FormatHelper.GetWord("BUG_occurred_located_at_BaseSingleStManagerial_SetReflectorAndOnSD"));
                return;
            }
            // Uses the same three-attempt retry pattern as GetAngle.
            int makePositionTimes = 0;
            TSExecuteResult<ExecuteResult> rs = null;
            while (makePositionTimes++ < 3 && !delayTokenSource.IsCancellationRequested)
            {
                LastTsActionTime = DateTime.Now;
                using (var opt = TS.TurnPositionAsync(Har, Var).WithToken(this.delayTokenSource.Token))
                {
                    rs = await opt.Start();
                }
                if (rs.IsOutterCancel || delayTokenSource.Token.IsCancellationRequested) return;
                if (rs.IsSuccess)
                {
                    if (rs.Content == ExecuteResult.OK)
                        break;
                    else
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnTurnPosition", CMD.ExecuteResultToString.ToFullExplainString(rs.Content)));
                }
                else
                {
                    if (rs.IsTimeOutCancel)
                    {
                        Log(FormatHelper.GetFormatString("TurnPositionTimeOutFormat", makePositionTimes.ToString()));
                    }
                    else
                    {
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnTurnPosition", rs.ErrorMessage));
                    }
                }
            }
            if (rs == null || delayTokenSource.IsCancellationRequested) return;
            if (!rs.IsSuccess)
            {
                onTsTimeOutWhileMeasure(); return;
            }
            switch (rs.Content)
            {
                case ExecuteResult.OK:
                case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                // 可忽略的：由于大气改正等原因，角度测量并不够准确，应该立刻重测一次，尽量测得准确
                case ExecuteResult.Leica_Position_Not_Reached:
                case ExecuteResult.Leica_Position_Not_Exactly_Reached:
                    // With auto ATR mode off, the angle is read straight away. Otherwise ATR is
                    // switched on first, and the method stops only when that switch was cancelled.
                    if (!runingParameter.TMOSSetting.AutoShutDowATRMode)
                    {
                        // GetAngle is started without awaiting, so TurnPosition finishes before
                        // the angle is read.
                        GetAngle(target);
                    }
                    else
                    {
                        if (!await setATR(true)) return;
                        if (delayTokenSource.IsCancellationRequested) return;
                        GetAngle(target);
                    }
                    break;
                case ExecuteResult.SouthNS10Error:
                    onTsTimeOutWhileMeasure();
                    break;
                case ExecuteResult.NAK:

                    onTsTimeOutWhileMeasure();
                    break;
                default:
                    ProcessNotIgnorableUnProcessableError(rs.Content);
                    break;
            }
        }
        /// <summary>
        /// 连接上测量单元、激光器和测距模块设置成功，读取空气温度，气压，藐视改正的画面出现之后调用,读取距离
        /// </summary>
        protected async Task getSd(bool isHaveReflector, bool isFirstRead)
        {
            if (HaveDisposed) return;
            if (TS == null)
            {
                Log(FormatHelper.GetWord("BUG_occurred_located_at_BaseSingleStManagerial_GetAngle"));
                return;
            }
            // Unlike the other commands, the distance read gets a single attempt with no retry
            // loop.
            LastTsActionTime = DateTime.Now;
            TSExecuteResult<SDdata> rs;
            using (var opt = TS.GetRichSDAsync(isHaveReflector, isFirstRead).WithToken(delayTokenSource.Token))
            {
                rs = await opt.Start();
            }
            if (rs.IsOutterCancel || delayTokenSource.Token.IsCancellationRequested) return;
            if (!rs.IsSuccess)
            {
                // A timeout stops measurement and motors before reporting. Both failure branches
                // pass CommunicationTimeout and differ only in the ErrorReason.
                if (rs.IsTimeOutCancel)
                {
                    TS.StopMeasureAndMotor();
                    Log(FormatHelper.GetWord("GetSdTimeOut"));
                    handleNotIgnorableError(TS.Ts, ExecuteResult.CommunicationTimeout, ErrorReason.GetSdTimeOut);
                }
                else
                {
                    //发生错误，该错误不能自动处理，需要停止监测任务，提示用户检查
                    Log(rs.ErrorMessage);
                    handleNotIgnorableError(TS.Ts, ExecuteResult.CommunicationTimeout, ErrorReason.HardWareError);
                }
                return;
            }
            ExecuteResult result = rs.Content.ER;
            switch (result)
            {
                // Only an OK reading reaches doAfterGetSd.
                case ExecuteResult.OK:
                    doAfterGetSd(rs.Content); break;
                case ExecuteResult.SouthNS10Error:
                    onTsTimeOutWhileMeasure();
                    break;
                // This group covers target-acquisition failures. The angles from the reply are
                // kept and the whole instrument wrapper, not its communication manager, is passed
                // to the subclass's not-found handler.
                case ExecuteResult.Leica_ATR_Not_Available:
                case ExecuteResult.Leica_Distance_Measure_Error: //目标靠近仪器
                case ExecuteResult.Leica_No_Signal_On_EDM://目标太远或者没有协作目标
                case ExecuteResult.Leica_Error_In_Target_Acquisition:
                case ExecuteResult.Leica_ATR_Calibration_Failed:
                case ExecuteResult.No_Target_Found:
                    //目标靠近仪器		在此种情况下，ATR 锁定弱信号(不够可靠）。如果可能，从靠近目的地移动并重试测量	
                    //No_Delta2c ；无反射面监测中，已经设置过一次，但是在下次监测过程中又测不到了
                    Log(FormatHelper.GetFormatString("ExceptionOccurredWhileGetSDFormat", CMD.ExecuteResultToString.ToFullExplainString(rs.Content.ER)));
                    //做记录，以便在下次连续监测过程中继续搜搜索
                    runingParameter.Har = rs.Content.Har;
                    runingParameter.Var = rs.Content.Var;
                    handleOnTargetNoFound(TS, rs.Content.ER);
                    break;
                // These two warnings pass the full reading to the subclass to decide whether to
                // keep it.
                case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed:
                    handleIgnorableWarning(TS.Ts, rs.Content);
                    break;
                case ExecuteResult.Leica_Only_angle_measurement_valid:// ：请再次测量距离 – 这应该不会发生，除非距离测量方法使得不可能进行，例如 EDM 的 TRK 测量
                case ExecuteResult.Leica_No_valid_angle_measurement:// ：请至少测量 2 次角度，而且距离非常短。
                case ExecuteResult.Leica_Wrong_setting_of_PPM:// ：请检查并设置 PPM
                case ExecuteResult.Leica_TMC_BUSY:// . TMC 功能正忙：请重试或终止 TMC
                case ExecuteResult.Leica_Angle_measurement_error:// ：自定义错误。尝试新的角度测量和距离测量。强烈建议在下一次测量
                case ExecuteResult.Leica_Multiple_targets_detected:// ：检查棱镜组，移动远离其它反射材料
                case ExecuteResult.Inadequate_environment_conditions:// ：警告，问题坏境，太亮或者退反射板积满灰尘
                case ExecuteResult.Dip_Angle_Gauge:
                // The listed codes and every unlisted one, NAK included, are treated as instrument
                // errors. This differs from GetAngle, where NAK goes to the timeout hook.
                default:
                    handleNotIgnorableError(TS.Ts, rs.Content.ER, ErrorReason.InstrumentError);
                    break;
            }
        }
        /// <summary>
        /// Switches ATR on or off with up to three attempts. It returns true on OK and false only
        /// when cancelled, so a caller otherwise continues to its next read.
        /// </summary>
        private async Task<bool> setATR(bool isOpenATR)
        {
            int setATRTimes = 0;
            TSExecuteResult<ExecuteResult> rs;
            while (setATRTimes++ < 3 && !delayTokenSource.IsCancellationRequested)
            {
                LastTsActionTime = DateTime.Now;
                using (var opt = TS.SetATRByUserAsync(isOpenATR).WithToken(this.delayTokenSource.Token))
                {

                    rs = await opt.Start();
                }
                if (rs.IsOutterCancel || delayTokenSource.Token.IsCancellationRequested) return false;
                if (rs.IsSuccess)
                {
                    if (rs.Content == ExecuteResult.OK)
                    {
                        Log(FormatHelper.GetWord("SetATROnSuccess"));
                        return true;
                    }
                    else
                    {
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnSetATR", CMD.ExecuteResultToString.ToFullExplainString(rs.Content)));
                    }
                }
                else
                {
                    if (rs.IsTimeOutCancel)
                    {
                        Log(FormatHelper.GetFormatString("SetATRTimeOutFormat", setATRTimes.ToString()));
                    }
                    else
                    {
                        Log(FormatHelper.GetFormatString("AbnormalHappendOnSetATR", rs.ErrorMessage));
                    }
                }
            }
            return true;
        }
        protected async Task getSdAfterShutDownATR()
        {
            // When ATR is already off, the distance is read straight away. Otherwise ATR is
            // switched off first. Both paths take the reflector flag from runingParameter.Target
            // and pass true for the first read.
            if (!TS.Ts.IsATROpen)
            {
                getSd(runingParameter.Target.Reflector.haveRefl, true);
                return;
            }
            if (!await setATR(false)) return;
            if (delayTokenSource.IsCancellationRequested) return;
            getSd(runingParameter.Target.Reflector.haveRefl, true);
        }
        #endregion
        #region 方法
        /// <summary>
        /// 当发生某种已知的错误时处理该事件
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="er"></param>
        protected abstract Task handleOnTargetNoFound(ITS ts, ExecuteResult er);
        /// <summary>
        /// 发生硬件错误，该错误不能自动处理，需要停止监测任务，提示用户检查
        /// </summary>
        protected abstract Task handleNotIgnorableError(TSComunicationManager ts, ExecuteResult exeCuteResult, ErrorReason errorReason);
        /// <summary>
        /// Called from getSd only for the two Leica warning codes that mean limited correction or
        /// accuracy.
        /// </summary>
        protected abstract Task handleIgnorableWarning(TSComunicationManager CSS, SDdata SDdata);
        /// <summary>
        /// Receives the reading only when its result code is OK.
        /// </summary>
        protected abstract Task doAfterGetSd(SDdata sdData);
        /// <summary>
        /// 处理读取测量数据之前
        /// </summary>
        protected abstract Task onTsTimeOutWhileMeasure();
        /// <summary>
        /// Reached both when the set command was skipped for an unchanged reflector and after a
        /// successful set.
        /// </summary>
        protected abstract Task doAfterSetReflector(ReflectorDefine reflector);
        #endregion



        /// <summary>
        /// Resets the not-found and no-response counters because a valid reading arrived, stores
        /// its angles and appends it. For example, with a target of 3 and two buffered readings,
        /// adding a third makes 3 &gt;= 3, so it returns true. The buffer is not cleared here.
        /// </summary>
        protected bool isBufferEnough(SDdata newSdData, int targetBufferCount)
        {
            runingParameter.TargetNotFoundTimes = 0;
            runingParameter.InstrumentNoResponseTimes = 0;
            runingParameter.Har = newSdData.Har;
            runingParameter.Var = newSdData.Var;
            runingParameter.SdDataBuffer.Add(newSdData);
            Log(FormatHelper.GetFormatString("HarFormat", FormatHelper.DegreeAngToStringAng(newSdData.Har, 1)));
            Log(FormatHelper.GetFormatString("VarFormat", FormatHelper.DegreeAngToStringAng(newSdData.Var, 1)));
            Log(FormatHelper.GetFormatString("SDFormat", $"{newSdData.SD:F4}m"));
            return runingParameter.SdDataBuffer.Count >= targetBufferCount;
        }

        protected bool HaveDisposed
        {
            get { return haveDisposed; }
            private set { haveDisposed = value; }
        }
        /// <summary>
        /// Must be assigned after construction. The instrument callbacks read this property only
        /// when an event fires, so a later assignment is picked up.
        /// </summary>
        protected IMonitorEventHandler MonitorEventHandler { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 该方法在构造参数中调用，构造完成之后就需要设置MonitorEventHandler指定监测类型
        /// </summary>
        /// <param name="css"></param>
        /// <param name="parmeter"></param>
        public BaseSingleStManager(ITS css, BaseRuningParameter parmeter)
        {
            runingParameter = parmeter;
            TS = css;
            // Callbacks installed here make the instrument report messages, relinks, link breaks
            // and reconnect attempts back into this manager.
            TS.TsMsgBroadCastEvent = DisplayTsMsg;
            // The lambdas read MonitorEventHandler when the event fires, not at construction.
            TS.ReLinkEvent = (it) => MonitorEventHandler.Handle(MonitorEvent.TsReLink);
            TS.LinkBreakEvent = (it) => MonitorEventHandler.Handle(MonitorEvent.TsLinkBreak);
            TS.OnReBuildConnection = defaultHandleTsOnReBuildConnection;
        }

        protected async Task defaultHandleTsOnReBuildConnection(ITS ts, AlveTix.GalrerenComunication.Tcp.DisConnectArgs e)
        {
            // Sets CancelReConnect to false before handing the args to the monitor handler as an
            // instrument no-response event. The handler receives the same args object.
            e.CancelReConnect = false;
            await MonitorEventHandler.Handle(MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE, e);
        }
        /// <summary>
        /// Raises PropertyChanged for the given property name when anything is subscribed.
        /// </summary>
        protected void risPropertyChanged(string Prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Prop));
            }
        }
        public TSComunicationManager GetTs()
        {
            // Exposes the instrument's underlying communication manager.
            return TS.Ts;
        }
        #region 判断是否超限的基础方法（复用方法）
        protected bool Is2cIndexErrorNotOverFlow(IOriginalData measuringPoint)
        {
            bool c2IsOverFlow = true;
            bool _2cIsOverFlow = true;
            bool LRSD_IsNotOverFlow = true;
            // Only a face-right reading (Var above 180) is checked. It is paired with the first
            // buffered face-left reading of the same point name. Face-left readings and unmatched
            // points return true.
            if (measuringPoint.Var > 180)
            {
                var LBuf = runingParameter.MeasurePointBuf.Find(p => p.POINT_NAME == measuringPoint.POINT_NAME && p.Var < 180);
                if (LBuf != null)
                {
                    measuringPoint.DoubleC = AngCoordCaculater.DoubleC(LBuf.Har, measuringPoint.Har);
                    measuringPoint.IndexError = AngCoordCaculater.IndexError(LBuf.Var, measuringPoint.Var);
                    // The left minus right slope distance is turned from metres into millimetres.
                    // For example, 100.0012 − 100.0004 gives 0.8 mm, which passes a 1.0 mm limit.
                    measuringPoint.LRdSd = (LBuf.SD - measuringPoint.SD) * 1000;
                    Log("\r\n");
                    Log(FormatHelper.GetWord("LRWheelDiff"));
                    Log(FormatHelper.GetFormatString("DoubleCFormat", $"{measuringPoint.DoubleC:F1}"));
                    Log(FormatHelper.GetFormatString("IndexErrorFormat", $"{measuringPoint.IndexError:F1}″"));
                    Log(FormatHelper.GetFormatString("SdDiffFormat", $"{measuringPoint.LRdSd:F1}mm"));
                    // All three limits compare the absolute value with a strict greater-than, and
                    // the computed values are written back onto measuringPoint.
                    if (Math.Abs(measuringPoint.DoubleC) > runingParameter.TMOSSetting.DoubleC)
                    {
                        _2cIsOverFlow = false;
                        Log(FormatHelper.GetWord("DoubleCOverRun"));
                    }
                    if (Math.Abs(measuringPoint.IndexError) > runingParameter.TMOSSetting.IndexError)
                    {
                        c2IsOverFlow = false;
                        Log(FormatHelper.GetWord("IndexErrorOverRun"));
                    }
                    // The SD counter counts consecutive failures: one exceeding reading adds one,
                    // and a passing pair resets it to zero.
                    if (Math.Abs(measuringPoint.LRdSd) > runingParameter.TMOSSetting.LRdSd)
                    {
                        c2IsOverFlow = false;
                        this.runingParameter.LRdSdOverFlowTimes++;
                        Log(FormatHelper.GetWord("LRSDdiffOverFlow"));
                    }
                    else
                    {
                        this.runingParameter.LRdSdOverFlowTimes = 0;
                    }
                }
            }
            // The combined counter resets on a pass and grows on each failure, including when only
            // the 2C or index error limit is exceeded.
            bool IsOverFlow = c2IsOverFlow && _2cIsOverFlow && LRSD_IsNotOverFlow;
            if (IsOverFlow)
            {
                this.runingParameter._2COverFlowTimes = 0;
            }
            else
            {
                this.runingParameter._2COverFlowTimes++;
            }
            return IsOverFlow;
        }
        protected virtual bool IsSdNotOverFlow(BaseTsMsSetting msSetting, ITMOSMeasurePoint target, SDdata sdData, IBaseStData stationInfo)
        {
            Coordinate measureCoord = new Coordinate();
            // Computes the measured coordinate from the raw reading and the station data.
            // Differences to the target are in millimetres. For example, a measured N of 1000.0032
            // against 1000.0000 gives dN 3.2, which exceeds a limit of 3.
            AngCoordCaculater.CulCoordinate(measureCoord, target.TargetHeight, sdData.SD, sdData.Har, sdData.Var, stationInfo);
            double dN = (measureCoord.N - target.N) * 1000;
            double dE = (measureCoord.E - target.E) * 1000;
            double dZ = (measureCoord.Z - target.Z) * 1000;
            double dSD = Math.Abs((sdData.SD - target.ExpectedSd) * 1000);//取绝对值
            Log("\r\n" + FormatHelper.GetWord("SingleMeasurement"));
            Log($"dN：{dN:F1}mm\r\ndE：{dE:F1}mm\r\ndZ：{dZ:F1}mm");
            var isN_IsNotOverFlow = true;
            var isE_IsNotOverFlow = true;
            var isZ_IsNotOverFlow = true;
            var isSdIsNotOverFlow = true;
            if (Math.Abs(dN) > msSetting.dN)
            {
                Log(FormatHelper.GetWord("NOverRun"));
                isN_IsNotOverFlow = false;
            }
            if (Math.Abs(dE) > msSetting.dE)
            {
                Log(FormatHelper.GetWord("EOverRun"));
                isE_IsNotOverFlow = false;
            }
            if (Math.Abs(dZ) > msSetting.dZ)
            {
                Log(FormatHelper.GetWord("ZOverRun"));
                isZ_IsNotOverFlow = false;
            }
            if (dSD > msSetting.dSD)
            {
                {
                    Log(FormatHelper.GetWord("SDOverRun"));
                    isSdIsNotOverFlow = false;
                }
            }
            if (msSetting.IsOnlyCheckSd) Log(FormatHelper.GetWord("OnlyCheckSdOverRun"));
            // With IsOnlyCheckSd set, only the SD difference decides the result, and the N, E and
            // Z results are logged but ignored.
            var IsOverFlow = msSetting.IsOnlyCheckSd ?
                isSdIsNotOverFlow :
                isSdIsNotOverFlow &&
                isN_IsNotOverFlow &&
                isE_IsNotOverFlow &&
                isZ_IsNotOverFlow;

            // SdOverFlowTimes is updated even when gross-error checking is off, although the
            // method then returns true in every case.
            if (IsOverFlow)
            {
                this.runingParameter.SdOverFlowTimes = 0;
            }
            else
            {
                this.runingParameter.SdOverFlowTimes++;
            }
            if (!runingParameter.TMOSSetting.IsGrossErrorCheck)
            {
                Log(FormatHelper.GetWord("Unrestricted_gross_margin"));
                return true;
            }
            else
            {
                return IsOverFlow;
            }
        }
        protected bool IsHalfChNotOverFlow<L>(IOriginalData mp, BaseMsPointList<L> msPointList) where L : class, ITMOSMeasurePoint
        {
            // Compares the half-round readings against the base direction's point name using the
            // HalfChRegZeroDiff limit. The maximum difference is logged only when the checker
            // could compute one.
            bool IsOverFlow = OverFlowChecker.IsHalfChNotOverFlow(runingParameter.MeasurePointBuf, mp, msPointList.BaseDir.POINT_NAME, runingParameter.TMOSSetting.HalfChRegZeroDiff, out double? MaxHarDiffFromMakeZero);
            if (MaxHarDiffFromMakeZero != null)
            {
                Log(FormatHelper.GetFormatString("HarHalfLoopMakeZeroDiffFormat", $"{MaxHarDiffFromMakeZero.Value:F1}″"));
            }
            // A pass resets both the overflow and re-measure counters, but a failure increments
            // only the overflow counter.
            if (IsOverFlow)
            {
                this.runingParameter.HalfChRegZeroOverFlowTimes = 0;
                this.runingParameter.ReMsHalfChTimes = 0;
            }
            else
            {
                Log(FormatHelper.GetWord("HarHalfLoopMakeZeroDiffOverRun"));
                this.runingParameter.HalfChRegZeroOverFlowTimes++;
            }
            return IsOverFlow;
        }
        /// <summary>
        /// 检查已经搜集到的SD数据的重复读数差，如果超出范围则返回false,否者返回true
        /// </summary>
        /// <param name="sdDates"></param>
        /// <param name="avgSdData"></param>
        protected bool IsReadingDifferenceAvailable(List<SDdata> sdDates, out AvgSdData avgSdData, int selectSdDataCount)
        {
            // The statistics below are logged only when more than two readings exist. The label
            // C(n,k) shows n readings with k selected.
            bool IsOverFlow = OverFlowChecker.IsReadingDifferenceAvailable(sdDates, out avgSdData, runingParameter.TMOSSetting.GetCheckReadingDiffParam(), selectSdDataCount);
            if (sdDates.Count > 2)
            {
                Log("\r\n" + FormatHelper.GetFormatString("RepeatReadingDifferenceFormat", $"C({sdDates.Count},{selectSdDataCount})"));
                Log(FormatHelper.GetFormatString("HarRepeatReadingDifferenceFormat", $"{avgSdData.MaxHarDiff:F1} ″"));
                Log(FormatHelper.GetFormatString("VarRepeatReadingDifferenceFormat", $"{avgSdData.MaxVarDiff:F1} ″"));
                Log(FormatHelper.GetFormatString("SdRepeatReadingDifferenceFormat", $"{avgSdData.MaxSdDiff:F1}mm"));
                Log(FormatHelper.GetFormatString("HdRepeatReadingDifferenceFormat", $"{avgSdData.MaxHdDiff:F1}mm"));
                Log("\r\n" + FormatHelper.GetWord("MeanSquareErrorEstimationFormat"));
                Log(FormatHelper.GetFormatString("HarFormat", $"{avgSdData.HarAcc:F1}″"));
                Log(FormatHelper.GetFormatString("VarFormat", $"{avgSdData.VarAcc:F1}″"));
                Log(FormatHelper.GetFormatString("SDFormat", $"{avgSdData.SDAcc:F1}mm"));
                Log(FormatHelper.GetFormatString("HDFormat", $"{avgSdData.HDAcc:F1}mm"));
            }
            if (IsOverFlow)
            {
                this.runingParameter.RDifOverFlowTimes = 0;
            }
            else
            {
                // Counts consecutive failures and logs the running count.
                this.runingParameter.RDifOverFlowTimes++;
                Log(FormatHelper.GetFormatString("RepeatReadingDifferenceOverRunFormat", this.runingParameter.RDifOverFlowTimes));
            }
            return IsOverFlow;
        }
        /// <summary>
        /// 该方法考虑了正倒镜合并出来计算dN、dE、dZ
        /// </summary>
        /// <param name="measuringPoint"></param>
        /// <param name="target"></param>
        /// <param name="stationInfo"></param>
        /// <returns></returns>
        protected virtual D measuringPointHandle<D>(IOriginalData measuringPoint, IMeasurePoint target, IBaseStData stationInfo, double angleOffset, AvgSdData sdData) where D : IOriginalData, new()
        {
            // A null measuringPoint is replaced by a new D. The final cast requires that a
            // supplied point is a D.
            if (measuringPoint == null)
            {
                measuringPoint = new D();
            }
            // The averaged reading is stored rounded to five decimals.
            measuringPoint.Har = Math.Round(sdData.Har, 5);
            measuringPoint.Var = Math.Round(sdData.Var, 5);
            measuringPoint.SD = Math.Round(sdData.SD, 5);
            measuringPoint.CrossIncl = Math.Round(sdData.CrossIncl, 5);
            measuringPoint.LenIncl = Math.Round(sdData.LenIncl, 5);
            measuringPoint.HarAcc = Math.Round(sdData.HarAcc, 5);
            measuringPoint.VarAcc = Math.Round(sdData.VarAcc, 5);
            measuringPoint.SdAcc = Math.Round(sdData.SDAcc, 5);
            measuringPoint.POINT_HAR = FormatHelper.DegreeAngToStringAng(sdData.Har, 1, AngleStrFormat.DegAndCM);
            measuringPoint.POINT_VAR = FormatHelper.DegreeAngToStringAng(sdData.Var, 1, AngleStrFormat.DegAndCM);
            measuringPoint.MaxHarDiff = Math.Round(sdData.MaxHarDiff, 5);
            measuringPoint.MaxVarDiff = Math.Round(sdData.MaxVarDiff, 5);
            measuringPoint.MaxSdDiff = Math.Round(sdData.MaxSdDiff, 5);
            measuringPoint.TimeSpent = sdData.TimeSpent;
            // angleOffset is applied only to the azimuth used for the coordinate. The stored Har
            // keeps the unoffset average.
            double har = AngCoordCaculater.CastAzimuth(measuringPoint.Har + angleOffset); var Var = measuringPoint.Var;

            AngCoordCaculater.CulCoordinate(measuringPoint, measuringPoint.TargetHeight, sdData.SD, har, Var, stationInfo);
            // Differences to the target are stored in millimetres, rounded to three decimals, and
            // dSD is stored as an absolute value.
            double dN = (measuringPoint.N - target.N) * 1000;
            double dE = (measuringPoint.E - target.E) * 1000;
            double dZ = (measuringPoint.Z - target.Z) * 1000;
            double dSD = Math.Abs((measuringPoint.SD - target.ExpectedSd) * 1000);//取绝对值
            measuringPoint.dN = Math.Round(dN, 3);
            measuringPoint.dE = Math.Round(dE, 3);
            measuringPoint.dZ = Math.Round(dZ, 3);
            measuringPoint.dSD = Math.Round(dSD, 3);
            // The heading says average when MaxVarDiff is non-zero, meaning more than one
            // differing reading was averaged.
            Log("\r\n" + (measuringPoint.MaxVarDiff != 0 ? FormatHelper.GetWord("AverageMeasuredValueFormat") : FormatHelper.GetWord("MeasuredValueFormat")));
            Log(FormatHelper.GetFormatString("HarFormat", FormatHelper.DegreeAngToStringAng(measuringPoint.Har, 1)));
            Log(FormatHelper.GetFormatString("VarFormat", FormatHelper.DegreeAngToStringAng(measuringPoint.Var, 1)));
            Log(FormatHelper.GetFormatString("SDFormat", $"{measuringPoint.SD:F4}m"));
            Log(FormatHelper.GetFormatString("HDFormat", $"{AngCoordCaculater.GetHD(sdData.SD, Var):F4}m"));
            Log(FormatHelper.GetFormatString("AverageRangingTimeFormat", $"{measuringPoint.TimeSpent:F1}ms"));
            Log("\r\n" + FormatHelper.GetWord("MeasuredValueToStudyFormat"));
            Log($"dN：{dN:F1}mm");
            Log($"dE：{dE:F1}mm");
            Log($"dZ：{dZ:F1}mm");
            return (D)measuringPoint;
        }
        public static double GetAvgInterval(IEnumerable<IOriginalData> orglDatas)
        {
            // Null entries are dropped, and intervals are taken in the given order without
            // sorting. For example, times t, t+30 s and t+90 s give intervals 30 and 60, so the
            // result is 45.
            var datas = orglDatas.Where(t => t != null).Select(t => t.SEARCH_TIME).ToList();
            // Fewer than two times give 0, because there is no interval.
            if (datas.Count < 2) return 0;
            var intervalTimes = new double[datas.Count - 1];
            for (int i = 1; i < datas.Count; i++)
            {
                intervalTimes[i - 1] = (datas[i] - datas[i - 1]).TotalSeconds;
            }
            return intervalTimes.Average();
        }
        #endregion

        #region 重测计时器
        /// <summary>
        /// Linked to the shared token when created, so Close also cancels a running countdown.
        /// </summary>
        private CancellationTokenSource reMeasureTimerTokenSource;
        /// <summary>
        /// Countdown length in seconds. It defaults to 5 and is replaced by each
        /// TsStopActionAndReMsTimerStart call.
        /// </summary>
        private int ReSearchInterval = 5;
        /// <summary>
        /// Serialises starting and stopping so that two callers cannot both create a token source.
        /// </summary>
        private readonly object reMeasureTimerLocker = new object();
        private volatile bool isReMeasureTiming = false;
        /// <summary>
        /// Stops the instrument's measuring and motors and masks its signal before counting down to
        /// the next attempt.
        /// </summary>
        protected void TsStopActionAndReMsTimerStart(int seconds)
        {
            if (HaveDisposed) return;
            // Assigned before the timer starts. A countdown already running reads this field on
            // every tick, so a repeated call only changes its length.
            this.ReSearchInterval = seconds;
            if (this.TS != null)
            {
                TS.StopMeasureAndMotor();
                TS.MaskSignal();
            }
            startReMeasureTimer();
        }
        private void startReMeasureTimer()
        {
            lock (reMeasureTimerLocker)
            {
                // A live countdown is left alone instead of being restarted.
                if (reMeasureTimerTokenSource != null && !reMeasureTimerTokenSource.IsCancellationRequested && isReMeasureTiming)
                    return;
                try
                {
                    // The old source may already be disposed, so exceptions from Cancel are
                    // swallowed and the source is disposed in any case.
                    reMeasureTimerTokenSource?.Cancel();
                }
                catch
                {
                }
                finally
                {
                    reMeasureTimerTokenSource?.Dispose();
                }

                // No countdown starts after Close has cancelled the shared token.
                if (delayTokenSource == null || delayTokenSource.IsCancellationRequested) return;
                reMeasureTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(delayTokenSource.Token);
                isReMeasureTiming = true;
            }
            // The loop keeps its own reference, so stopReMeasureTimer nulling the field does not
            // affect it.
            var tcs = reMeasureTimerTokenSource;
            Task.Run(async () =>
            {
                var startTime = DateTime.Now;
                while (!tcs.IsCancellationRequested)
                {
                    try
                    {
                        // Ticks once a second. Cancellation makes the delay throw, which clears
                        // the timing flag and ends the loop.
                        await Task.Delay(1000, tcs.Token);
                    }
                    catch
                    {
                        this.isReMeasureTiming = false;
                        break;
                    }
                    var secondsFromTargetNotFound = (DateTime.Now - startTime).TotalSeconds;
                    // Logs the whole seconds left before the elapsed-time check. With interval 5,
                    // a tick at 5.01 s logs 0 and then fires.
                    Log(FormatHelper.GetFormatString("RemainSecUntilNextMeasurementFormat", (int)(ReSearchInterval - secondsFromTargetNotFound)));

                    if (secondsFromTargetNotFound > ReSearchInterval)
                    {
                        this.isReMeasureTiming = false;
                        // Blocks the worker thread until the monitor handler has processed the
                        // event.
                        this.MonitorEventHandler.Handle(MonitorEvent.Monitor_TimingToGo).Wait();
                        return;
                    }
                }

            }, tcs.Token);

        }
        /// <summary>
        /// Cancels and forgets any countdown and clears the flag, so the next start creates a fresh
        /// linked source.
        /// </summary>
        protected void stopReMeasureTimer()
        {
            lock (reMeasureTimerLocker)
            {
                try
                {
                    reMeasureTimerTokenSource?.Cancel();
                }
                catch
                {
                }
                finally
                {
                    reMeasureTimerTokenSource?.Dispose();
                }
                reMeasureTimerTokenSource = null;
                this.isReMeasureTiming = false;
            }
        }
        #endregion
    }
}

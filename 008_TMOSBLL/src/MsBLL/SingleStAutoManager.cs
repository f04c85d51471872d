/*
 * Runs automatic observation at one instrument station, cycle after cycle. It finds the next
 * scheduled start and counts down to it. It then powers the instrument and reads temperature,
 * pressure, wind and tilt. It turns to each target, collects readings, checks them against the
 * setting limits, and saves each finished round to a file and the project database. Most steps end
 * by handing a MonitorEvent to MonitorEventHandler, the object assigned through
 * SingleStStateManager, rather than calling the next step directly, so whatever handles those
 * events sets the order of steps. Shared run state lives in RuningParameter and msPointList, and
 * several background loops linked to delayTokenSource act as timers. ReadyAsync must run before
 * measuring because it builds the power tools, target list and date task that later steps
 * dereference.
 */
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using AlveTix.GalrerenComunication;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using Unit = QuataLor.Async.Unit;
using TsControl.Manager.WindSpeedProvider;
using TsControlor;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.Sensor;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 一个测站上的自动测量逻辑实现类
    /// </summary>
    #region Auto测量的函数依赖项注入
    public class SingleStAutoManager : BaseSingleStManager
    {
        /// <summary>
        /// Backing field for SingleStStateManager; the property setter also points
        /// MonitorEventHandler at the same object, so assign it only through the property.
        /// </summary>
        private ISingleStStateManager singleStStateManager;
        protected readonly ICycInfoBLL cycInfoBLL;
        protected readonly IWarmData_BLL wbll;
        protected readonly ITeam_BLL teambll;
        protected readonly IReflectorDefine_BLL reflectBLL;
        protected readonly IStudyPointBLL spBLL;
        /// <summary>
        /// Wires one station's run: stores the instrument, project, task and station, builds the
        /// target list in the task's measure method, and opens every data-access object on the
        /// project database with its messages routed into Log.
        /// </summary>
        public SingleStAutoManager(TMOSTS css, StudyPoint station, TMOS_DAL.MODEL.TMOSTask task, TMOS_DAL.MODEL.TMOSProject project, TMOS_DAL.MODEL.TMOSSetting TMOSSetting)
            : base(new BaseTS(css), new RuningParameter(TMOSSetting))
        {
            TMOSTs = css;
            CurrentProject = project;
            Task = task;
            Station = station;
            msPointList = new MsPointList() { Method = Task.MeasureMethod };
            // The current-target event keeps RuningParameter.Target in step with msPointList;
            // without it, reading checks would compare against a stale target.
            msPointList.CurrentTargetChangeEvent += msPointList_CurrentTargetChangeEvent;
            msPointList.ReOrderMsListEvent += msPointList_ReOrderMsListEvent;
            ebll = new errorPoint_BLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            orldBLL = new originalDataBLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            cycInfoBLL = new CYCInfoBLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            wbll = new warmData_BLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            reflectBLL = new reflectorDefine_BLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            spBLL = new studyPointbBLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            teambll = new team_BLL(CurrentProject.DBName) { MsgBroadCast = DbErrorMsg };
            // Closing runs BaseSingleStManager_OnClosing, which detaches the instrument callbacks
            // installed here and in toAuthorStartTime and stops every timer loop.
            OnClosing += BaseSingleStManager_OnClosing;
            if (TMOSTs.CommunicationModule != null)
            {
                // When a heartbeat test finishes, its outcome is reported only as
                // FinishTestHeartBreak; the response flag passed in is not forwarded.
                TMOSTs.CommunicationModule.OnFinishTestHeartBreak = async (sender, isHeatBreakResponse) =>
                {
                    await MonitorEventHandler.Handle(MonitorEvent.FinishTestHeartBreak);
                };
            }
            // Lets setting ErrorMsg or WarningMsg push a matching UI message through
            // risMeasureMessageChangeEvent.
            PropertyChanged += SingleStAutoManager_PropertyChanged;
        }
        private void DbErrorMsg(string msg, object sender)
        {
            Log(msg);
        }
        public ISingleStStateManager SingleStStateManager
        {
            get { return singleStStateManager; }
            // MonitorEventHandler is replaced together with the state manager, so every Handle
            // call after this goes to the new object; this must be set before any step that raises
            // an event runs.
            set
            {
                singleStStateManager = value;
                MonitorEventHandler = singleStStateManager;
            }
        }
        /// <summary>
        /// Optional source of the instrument; Goon asks it for a possibly different instrument
        /// before resuming, and when it is null the current TMOSTs is kept.
        /// </summary>
        public ITsProvider TsProvider { get; set; }
        #region 测量准备步骤
        /// <summary>
        /// Entry point for waiting on the next cycle: it looks for a start time and, when none
        /// remains in the date task, ends the whole task and returns false.
        /// </summary>
        internal async Task<bool> CycTimingStart()
        {
            // The two notify delegates are copied from the state manager here, so the
            // round-quality and reading-difference notices in handleOneChFinish and
            // processOneDirReadingDiffOverFlow fire only after this call.
            OnNotifyOneStOneChQualityOverFlow = SingleStStateManager.NotifyOneStOneChQualityOverFlow;
            OnNotifyPointReadingDiffOverFlow = SingleStStateManager.NotifyPointReadingDiffOverFlow;
            bool haveStartTime = await toAuthorStartTime();
            if (!haveStartTime)
            {
                await FinishMeasure();
            }
            return haveStartTime;
        }
        #region 故障重启
        /// <summary>
        /// Counts consecutive no-response timeouts: with InstruMaxNoResponseTime 3, the first two
        /// raise the short pause event, and the third raises the power-off-and-on event and resets
        /// the counter to 0.
        /// </summary>
        protected override async Task onTsTimeOutWhileMeasure()
        {
            RuningParameter.InstrumentNoResponseTimes++;
            bool overTime = RuningParameter.InstrumentNoResponseTimes >= RuningParameter.TMOSSetting.InstruMaxNoResponseTime;
            if (overTime)
            {
                Log(FormatHelper.GetWord("TsNoResponeToManyTimes"));
                await MonitorEventHandler.Handle(MonitorEvent.OnTsNoResponesForALongTimeAndPauseForPowerOffAndOn);
                RuningParameter.InstrumentNoResponseTimes = 0;
            }
            else
            {
                await MonitorEventHandler.Handle(MonitorEvent.OnTsNoResponesForALongTimeAndPauseForSeconds);
            }
        }

        /// <summary>
        /// UI主动继续
        /// </summary>
        /// <returns></returns>
        internal async Task GoonByUser()
        {
            await Goon();
        }
        /// <summary>
        /// 继续
        /// </summary>
        /// <returns></returns>
        internal async Task Goon(bool setPosition = true)
        {
            // A disposed manager must not resume, because the lookups below would touch a closed
            // instrument and released state.
            if (HaveDisposed) return;
            if (TsProvider != null)
            {
                var cssRes = await TsProvider.GetTs(Station, CurrentProject, Task);
                if (cssRes.IsSuccess)
                {
                    // When the provider returns a different instrument, the old one is silenced
                    // and stopped first, so it no longer turns or sends readings while the new one
                    // takes over.
                    if (TMOSTs != null && TMOSTs != cssRes.Content)
                    {
                        TMOSTs.MaskSignal();
                        TMOSTs.StopMeasureAndMotor();
                    }
                    TMOSTs = cssRes.Content;
                }
            }
         
            // With no point in progress, the next target is started from scratch; otherwise the
            // current target is re-aimed, or, when setPosition is false, only the angle is read
            // again in the current pointing.
            if (RuningParameter.MeasuringPoint == null)
            {
                await Measure();
            }
            else if (setPosition)
            {
                await TurnPosition(msPointList.CurrentTarget.Har, msPointList.CurrentTarget.Var, msPointList.CurrentTarget);
            }
            else
            {
                await GetAngle(msPointList.CurrentTarget);
            }
        }

        #endregion
        #region 测量前开机

        /// <summary>
        /// Power is switched on only when the link is not Bluetooth and one of protect cover,
        /// power-on check or power-off between cycles is configured; otherwise the instrument is
        /// taken as already on and the search event is raised at once.
        /// </summary>
        internal async Task PowerOnBeforeCycStart(bool isStartNew)
        {
            bool isPowerOnMethod = TMOSTs.Instrument.Connect_METHOD != ConnectMethod.Bluetooth;
            bool isNeedPowerOn = TMOSTs.Instrument.IsUseProtectCover || this.RuningParameter.CheckPOON || this.RuningParameter.TMOSSetting.CloseInstrument;
            if (isPowerOnMethod && isNeedPowerOn)
            {
                await powerOnBeforeCycStartMeasure(isStartNew);
            }
            else
            {
                Log(FormatHelper.GetWord("NoSettingCheckPowerAndConsiderHasPoweredOn"));
                await MonitorEventHandler.Handle(MonitorEvent.ReplyComandForSearch);
            }
        }
        /// <summary>
        /// 准备开机用到的工具
        /// </summary>
        PowerOnTool BeforeCycStartPowerOnTool { get; set; }
        /// <summary>
        /// 仪器无响应时开机用到的工具
        /// </summary>
        PowerOnTool InstNoResponePoonTool { get; set; }
        /// <summary>
        /// The cycle-timing and abandon tools retry power control up to 5 times and the no-response
        /// tool up to 3; all three are built in createPowerOnTool and are null before ReadyAsync.
        /// </summary>
        private PowerOffTool cycTimingPowerOffTool { get; set; }
        private PowerOffTool cycAbandonPowerOffTool { get; set; }
        private PowerOffTool instrNoResponsePowerOffTool { get; set; }
        /// <summary>
        /// 仪器无响应时等待开机
        /// </summary>
        /// <returns></returns>
        internal async Task PoonWhileInstrumentNoResponse()
        {
            // CheckPOON is copied again before each use because RuningParameter may have changed
            // since the tool was created.
            InstNoResponePoonTool.CheckPOON = this.RuningParameter.CheckPOON;
            // On failure or cancellation the method returns without raising any event, so the run
            // waits until something else moves it on.
            if (!await InstNoResponePoonTool.PowerOn(delayTokenSource.Token))
            {
                return;
            }         
            if (delayTokenSource.Token.IsCancellationRequested)
            {
                return;
            }
            Log(FormatHelper.GetWord("TheTSMayPowerOnAndContinueToMeasure"));
            await MonitorEventHandler.Handle(MonitorEvent.EVENT_PERMISSION_CONTINUE);
        }
        /// <summary>
        /// Depends on createPowerOnTool having run; before ReadyAsync the tool is null.
        /// </summary>
        public void CancelPoonWhileInstrumentNoResponse()
        {
            Log(FormatHelper.GetWord("CancelSetTsPowerOn"));
            InstNoResponePoonTool.CancelPowerOn();
        }

        internal void CancelPoonOnBeforeCycStartMeasure()
        {
            Log(FormatHelper.GetWord("CancelSetTsPowerOn"));
            BeforeCycStartPowerOnTool.CancelPowerOn();
        }
        /// <summary>
        /// 执行机开机
        /// </summary>
        /// <returns></returns>
        async Task powerOnBeforeCycStartMeasure(bool isStartNew)
        {
            // Same refresh of CheckPOON as in PoonWhileInstrumentNoResponse; success is the only
            // path that raises ReplyComandForSearch.
            BeforeCycStartPowerOnTool.CheckPOON = this.RuningParameter.CheckPOON;
            if (!await BeforeCycStartPowerOnTool.PowerOn(delayTokenSource.Token))
            {
                return;
            }
            if (delayTokenSource.Token.IsCancellationRequested)
            {
                return;
            }
            Log(FormatHelper.GetWord("TheTSMayPowerOnAndStartMeasure"));
            await MonitorEventHandler.Handle(MonitorEvent.ReplyComandForSearch);
        }
        /// <summary>
        /// Builds the five power tools, each bound to the current TMOSTs and logging through Log;
        /// called once from getReady, so a later instrument swap in Goon does not rebind them.
        /// </summary>
        private void createPowerOnTool()
        {
            BeforeCycStartPowerOnTool = new PowerOnTool()
            {
                CheckPOON = this.RuningParameter.CheckPOON,
                TS = TMOSTs,
            };
            BeforeCycStartPowerOnTool.MsgBroadCastEvent = Log;
            InstNoResponePoonTool = new PowerOnTool()
            {
                CheckPOON = this.RuningParameter.CheckPOON,
                TS = TMOSTs
            };
            InstNoResponePoonTool.MsgBroadCastEvent = Log;
            cycTimingPowerOffTool = new PowerOffTool(true)
            {
                TS = TMOSTs
            };
            cycTimingPowerOffTool.MsgBroadCastEvent = Log;
            cycTimingPowerOffTool.MaxTryPowerControlTime = 5;

            cycAbandonPowerOffTool = new PowerOffTool(true)
            {
                TS = TMOSTs
            };
            cycAbandonPowerOffTool.MsgBroadCastEvent = Log;
            cycAbandonPowerOffTool.MaxTryPowerControlTime = 5;
            instrNoResponsePowerOffTool = new PowerOffTool(false);
            instrNoResponsePowerOffTool.TS = TMOSTs;
            instrNoResponsePowerOffTool.MsgBroadCastEvent = Log;
            instrNoResponsePowerOffTool.MaxTryPowerControlTime = 3;
        }
        #endregion
        #endregion
        #region 测量过程步骤(故障处理)
        /// <summary>
        /// 测量周期定时完成后关机
        /// </summary>
        /// <returns></returns>
        internal async Task PowOffOnCycTiming()
        {
            // The instrument is stopped and silenced, and then there is a one-second pause before
            // power-off; cancelling delayTokenSource during that pause abandons the shutdown
            // without any event.
            TS.StopMeasureAndMotor();
            TS.MaskSignal();
            try { await System.Threading.Tasks.Task.Delay(1000, delayTokenSource.Token).ConfigureAwait(false); } catch { return; }

            if (!await cycTimingPowerOffTool.PowerOff(this.delayTokenSource.Token))
            {
                return;
            }

            // The wording depends on whether the instrument uses a power control unit, which cuts
            // power, or only receives a shutdown command.
            Log(TS.Ts.Instrument.PowerControl ? FormatHelper.GetWord("TheTSHasPowerOff") : FormatHelper.GetWord("TheTSHasShutDown"));
            await MonitorEventHandler.Handle(MonitorEvent.OnFinishPowerOnWaittingTs);
        }
        /// <summary>
        /// 取消
        /// </summary>
        internal void CancelCycTimingPoff()
        {
            Log(FormatHelper.GetWord("CancelPoffBetweenPeriod"));
            cycTimingPowerOffTool.CancelPoff();
        }
        internal void CancelCycAbandonPoff()
        {
            Log(FormatHelper.GetWord("CancelPoffWhileAbandonCurrentPeriod"));
            cycAbandonPowerOffTool.CancelPoff();
        }
        internal void CancelInstrNoResponsePoff()
        {
            Log(FormatHelper.GetWord("CancelPoffWhileTSNotResponse"));
            instrNoResponsePowerOffTool.CancelPoff();
        }
        /// <summary>
        /// 废弃此周期
        /// </summary>
        /// <returns></returns>
        internal async Task PowerOffOnAbandonCurrentCyc()
        {
            // Same shutdown sequence as PowOffOnCycTiming, but it uses the abandon tool and, on
            // success, raises OnContinueWork instead of OnFinishPowerOnWaittingTs.
            TS.StopMeasureAndMotor();
            TS.MaskSignal();
            try { await System.Threading.Tasks.Task.Delay(1000, delayTokenSource.Token).ConfigureAwait(false); } catch { return; }

            if (!await cycAbandonPowerOffTool.PowerOff(this.delayTokenSource.Token))
            {
                return;
            }
            Log(TS.Ts.Instrument.PowerControl ? FormatHelper.GetWord("TheTSHasPowerOff") : FormatHelper.GetWord("TheTSHasShutDown"));
            await MonitorEventHandler.Handle(MonitorEvent.OnContinueWork).ConfigureAwait(false);
        }
        /// <summary>
        /// Switches the laser off, waits one second, then turns the telescope to horizontal 0 and
        /// vertical 180 with a 10000 timeout; the operation is disposed once it completes.
        /// </summary>
        internal async Task SetTelescopeDown()
        {
            if (TS != null)
            {
                TS.Ts.LaserLightOFF();
                try { await System.Threading.Tasks.Task.Delay(1000, delayTokenSource.Token); } catch { return; }
                var opt = TS.Ts.TurnPositionAsync(0, 180,10000);
                using (opt)
                {
                    await opt.Start();
                }
            }
        }
        /// <summary>
        /// Holds the single pending no-response wait so that CancelPoffWhileNoResponseTiming can
        /// end it from another thread.
        /// </summary>
        protected CancelableOperation WaitPoffWhileInstrumentNoRespone
        {
            get { return waitPoffWhileInstrumentNoRespone; }
            set
            {
                // The swap is atomic so that concurrent setters cannot both keep a reference; the
                // replaced operation is disposed, and any exception from disposing it is ignored.
                var tmp = Interlocked.Exchange(ref waitPoffWhileInstrumentNoRespone, value);
                if (tmp != null && tmp != value)
                {
                    try
                    {
                        tmp.Dispose();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// 无响应时Poff等待
        /// </summary>
        /// <returns></returns>
        internal async Task PoffWhileInstrumentNoRespone()
        {
            double waitSeconds = ((Math.Min(1, RuningParameter.TMOSSetting.PowerOffIntervalWhileNoResponse)) * 60);
            Log(FormatHelper.GetFormatString("WillPowerOffTimingFormat", waitSeconds / 60));
            // If the no-response power-off fails or is cancelled, no wait is started and no event
            // follows.
            if (!await instrNoResponsePowerOffTool.PowerOff(this.delayTokenSource.Token))
            {
                return;
            }

            Log(TS.Ts.Instrument.PowerControl ? FormatHelper.GetWord("TheTSHasPowerOff") : FormatHelper.GetWord("TheTSHasShutDown"));

            // Only one wait runs at a time; a second call while the previous operation is live
            // returns after the power-off and starts no new countdown.
            if (WaitPoffWhileInstrumentNoRespone != null && !WaitPoffWhileInstrumentNoRespone.IsDispose)
            {
                return;
            }
            // The wait length in seconds becomes the operation's timeout in milliseconds, and
            // delayTokenSource is attached so that closing the manager also ends it.
            var opt = new CancelableOperation<Unit>(waitForPoffWhileInstrumentNoResponse, (long)(waitSeconds * 1000))
                                .WithToken(this.delayTokenSource.Token);
            using (opt)
            {
                WaitPoffWhileInstrumentNoRespone = opt;
                await opt.Start();
            }
        }

        /// <summary>
        /// Logs the remaining seconds every 10 s until the operation's token is cancelled. Only a
        /// cancel caused by the inner timeout raises Monitor_stop_tsTiming; an outer cancel, a
        /// dispose or a cancelled delay returns quietly.
        /// </summary>
        async Task<Unit> waitForPoffWhileInstrumentNoResponse(InnerToken token)
        {
            double waitSeconds = ((Math.Min(1, RuningParameter.TMOSSetting.PowerOffIntervalWhileNoResponse)) * 60);
            DateTime startPoffTimeWhileNoResponse = DateTime.Now;
            while (!token.Token.IsCancellationRequested)
            {
                Log(FormatHelper.GetFormatString("ToTSReStartRemainFormat", (waitSeconds - (DateTime.Now - startPoffTimeWhileNoResponse).TotalSeconds).ToString("F0")));
                try { await System.Threading.Tasks.Task.Delay(10000, delayTokenSource.Token); } catch { return Unit.Value; }
            }
            if (token.CancelReson == CancelReson.InnerTimeOut)
            {
                await MonitorEventHandler.Handle(MonitorEvent.Monitor_stop_tsTiming);
            }
            return Unit.Value;
        }
        /// <summary>
        /// Clears the field directly instead of through the setter, then cancels the power-off
        /// tool, so both the countdown and any shutdown in progress stop.
        /// </summary>
        internal void CancelPoffWhileNoResponseTiming()
        {
            waitPoffWhileInstrumentNoRespone?.Dispose();
            waitPoffWhileInstrumentNoRespone = null;
            instrNoResponsePowerOffTool.CancelPoff();
        }
        #endregion
        #region 测量阶段步骤
        internal void StopWaitForAWhile()
        {
            stopReMeasureTimer();
        }
        /// <summary>
        /// The parameterless overload uses ReSearchInterval from the settings as the wait in
        /// seconds.
        /// </summary>
        internal void TsStopActionStartWaitForAWhile(int seconds)
        {
            TsStopActionAndReMsTimerStart(seconds);
        }

        internal void TsStopActionStartWaitForAWhile()
        {
            TsStopActionAndReMsTimerStart(this.RuningParameter.TMOSSetting.ReSearchInterval);
        }
        /// <summary>
        /// 暂停
        /// </summary>
        internal void Pause()
        {
            // Stops motion and readings, stops the re-measure timer and empties the reading
            // buffer, so readings taken before the pause never average with readings taken after
            // it.
            if (TS != null)
            {
                TS.StopMeasureAndMotor();
                TS.MaskSignal();
            }
            stopReMeasureTimer();
            this.RuningParameter.SdDataBuffer.Clear();
        }
        #endregion
        #region 后处理步骤
        internal void CancelPrepareMeasure()
        {
            Log(FormatHelper.GetWord("CancelPreparingMeasure"));
            stopPrepareStartMeasureTimer();
        }
        #endregion
        #region ATR过程
        /// <summary>
        /// 自动设置温度和气压
        /// </summary>
        /// <returns></returns>
        internal async Task AutoSetTempAndPress()
        {
            // Reads temperature and pressure from the instrument and, only when
            // IsAutoSetTempAndPress is set, also writes them to it; the setting is cast to the
            // concrete TMOSSetting type to reach that flag.
            if (TMOSTs == null)
            {
                return;
            }
            Log(FormatHelper.GetWord("SetTemperatureAndPressure"));
            bool isSetTempAndPress = ((TMOS_DAL.MODEL.TMOSSetting)(this.RuningParameter.TMOSSetting)).IsAutoSetTempAndPress;
            TSExecuteResult<TsControlor.Model.TempPressure> res;
            using (var cln = TMOSTs.AutoSetTempAndPressAsync(isSetTempAndPress).WithToken(this.delayTokenSource.Token))
            {
                res = await cln.Start();
            }

            // An outer cancel or a cancelled delayTokenSource ends the step with no event, so a
            // closing manager does not advance.
            if (res.IsOutterCancel || delayTokenSource.IsCancellationRequested)
            {
                return;
            }
            // On success the values are kept in TempPressure; AddCYCInfo later copies them into
            // the cycle record.
            if (res.IsSuccess)
            {
                var tp = res.Content;
                if (isSetTempAndPress)
                {
                    Log(FormatHelper.GetWord("SetTemperatureAndPressureSuccess"));
                }
                else
                {
                    Log(FormatHelper.GetWord("ReadTempAndPressureSuccessWithOutSetToTs"));
                }
                TempPressure = tp;
                Log(FormatHelper.GetFormatString("CurrentTemperatureFormat", string.Format("{0:F1}°C", tp.Temperature)));
                Log(FormatHelper.GetFormatString("CurrentPressureFormat", string.Format("{0:F1}hPa", tp.Pressure)));
                await MonitorEventHandler.Handle(MonitorEvent.SetTempAndPressSuccess).ConfigureAwait(false);
            }
            else
            {
                // A timeout and any other failure both log the error and still raise
                // SetTempAndPressSuccess, so the cycle continues without these values;
                // TempPressure keeps whatever it held before.
                if (res.IsTimeOutCancel)
                {
                    Log(FormatHelper.GetWord("SetTemperatureAndPressureFailAndSkipSetting") + " , " + res.ErrorMessage);
                    Log(FormatHelper.GetWord("CancelSetTemperatureAndPressure"));
                    await MonitorEventHandler.Handle(MonitorEvent.SetTempAndPressSuccess).ConfigureAwait(false);
                }
                else
                {
                    Log(FormatHelper.GetWord("SetTemperatureAndPressureFailAndSkipSetting") + " , " + res.ErrorMessage);
                    Log(FormatHelper.GetWord("CancelSetTemperatureAndPressure"));
                    await MonitorEventHandler.Handle(MonitorEvent.SetTempAndPressSuccess).ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// 获取风速
        /// </summary>
        /// <returns></returns>
        internal async Task GetWindSpeed()
        {
            // With no instrument or no wind sensor configured, the step returns without raising
            // GetWindSpeedSuccess.
            if (TMOSTs == null || TMOSTs.WindSpeedProvider == null)
            {
                return;
            }
            Log(FormatHelper.GetWord("GetWindSpeed"));
            TSExecuteResult<WindSpeed> res;
            // The sensor read is given 10000 as its timeout and is tied to delayTokenSource for
            // cancellation.
            using (var cln = TMOSTs.WindSpeedProvider.GetValueAsync(10000).WithToken(this.delayTokenSource.Token))
            {
                res = await cln.Start();
            }

            if (res.IsOutterCancel || delayTokenSource.IsCancellationRequested)
            {
                return;
            }
            if (res.IsSuccess)
            {
                var tp = res.Content;
                Log(FormatHelper.GetWord("GetWindSpeedSuccess"));
                WindSpeed = tp;
                Log(FormatHelper.GetFormatString("CurrentWindSpeedFormat", string.Format("{0:F1}", tp.Value)));
                await MonitorEventHandler.Handle(MonitorEvent.GetWindSpeedSuccess).ConfigureAwait(false);
            }
            else
            {
                // As with temperature, both a timeout and a plain failure raise
                // GetWindSpeedSuccess so the cycle moves on, and WindSpeed keeps its previous
                // value.
                if (res.IsTimeOutCancel)
                {
                    Log(FormatHelper.GetWord("GetWindSpeedTimeOutAndSkipSetting"));
                    Log(FormatHelper.GetWord("CancelGetWindSpeed"));
                    await MonitorEventHandler.Handle(MonitorEvent.GetWindSpeedSuccess).ConfigureAwait(false);

                }
                else
                {
                    Log(FormatHelper.GetWord("GetWindSpeedFailAndSkipSetting"));
                    Log(FormatHelper.GetWord("CancelGetWindSpeed"));
                    await MonitorEventHandler.Handle(MonitorEvent.GetWindSpeedSuccess).ConfigureAwait(false);

                }
            }
        }
        /// <summary>
        /// The tilt collector now running; a new collection stops the previous one first, so two
        /// never read at once.
        /// </summary>
        TsStatisticInclineManager inclineManager { get; set; }
        public double CrossIncline { get; set; }
        public double LengthIncline { get; set; }
        /// <summary>
        /// 开始采集仪器倾斜改正信息(使用统计滤波方法进行处理)
        /// </summary>
        /// <returns></returns>
        internal async Task StartCollectionInclineInfo()
        {
            if (TMOSTs == null )
            {
                return;
            }
            if (inclineManager != null)
            {
                inclineManager.Stop();
            }
            Log(FormatHelper.GetWord("StartGetInCline"));
            inclineManager = new TsStatisticInclineManager()
            {
                Ts = TMOSTs
            };
            inclineManager.OnWarningMsgBroadCast = msg => { Log(msg); };
            inclineManager.OnErrorMsgBroadCast = (msg) => { Log(msg); };
            inclineManager.OnMsgBroadCast = (msg) => { Log(msg); };
            TSExecuteResult<InclineData> res;
            using (var opt = inclineManager.GetInCline().WithToken(this.delayTokenSource.Token))
            {
                res = await opt.Start();
            }
            // Only an outer cancel skips the completion event; success and failure both raise
            // OnCollectionInclineFinished below.
            if (res.IsOutterCancel)
                return;
            if (res.IsSuccess)
            {
                var incline = res.Content;
                this.CrossIncline = incline.CrossIncline;
                this.LengthIncline = incline.LengthIncline;
                // The tilt values are multiplied by 60 to give minutes; whole minutes are
                // truncated and the remainder times 60 gives seconds. Example: 0.0125 becomes
                // 0.75, which is logged as 0′45″.
                var c1 = this.CrossIncline * 60;
                var c0 = Math.Truncate(c1);
                var l1 = this.LengthIncline * 60;
                var l0 = Math.Truncate(l1);
                string Y = string.Format("Y:{0}′{1}″", c0, (int)((c1 - c0) * 60));
                string X = string.Format("X:{0}′{1}″", l0, (int)((l1 - l0) * 60));
                Log(FormatHelper.GetWord("TsIncline") + "：\r\n" + X + "\r\n" + Y + " ");
                // A warning is set when either axis exceeds one minute after the conversion; the
                // cycle still continues.
                if (c1 > 1 || l1 > 1)
                {
                    Log(WarningMsg = (FormatHelper.GetWord("Warn") + " " + FormatHelper.GetWord("TiltAngleTooLarge")));
                }
            }
            else
            {
                Log(res.ErrorMessage);
            }
            await MonitorEventHandler.Handle(MonitorEvent.OnCollectionInclineFinished).ConfigureAwait(false);

        }

        internal void CancelCollectionInclineInfo()
        {
            if (inclineManager != null)
            {
                inclineManager.Stop();
            }
        }

        internal void CancelSetTempAndPress()
        {
            if (TMOSTs != null)
            {
                TMOSTs.CancelSetTempAndPress();
            }
        }

        internal void CancelGetWindSpeed()
        {
            if (TMOSTs != null)
            {
                TMOSTs.CancelGetWindSpeed();
            }
        }
        #endregion
        #region 内部转换步骤
        /// <summary>
        /// Starts the short countdown that raises EVENT_PERMISSION_INTIAL_TS; CancelPrepareMeasure
        /// stops it.
        /// </summary>
        internal void PrepareMeasure()
        {
            startPrepareStartMeasureTimer();
        }
        internal void PrepareGoon()
        {
            startPrepareGoonTimer();
        }
        internal void CancelPrepareGoon()
        {
            Log(FormatHelper.GetWord("CancelGoonMeasure"));
            stopPrepareGoonTimer();
        }
        #endregion
        #endregion
        #region Auto的完成时间选项的实现接口和具体成员实现
        /// <summary>
        /// 会检查站点测量周期复位测量周期开始时间
        /// </summary>
        protected async Task<bool> toAuthorStartTime()
        {
            // Every countdown loop except the no-data watchdog is stopped, and the instrument is
            // silenced before the search, so no leftover timer can start or resume measuring
            // during the wait.
            StopAllTimer();
            TMOSTs.MaskSignal();
            var ts = TMOSTs;
            if (ts != null && ts.CommunicationModule != null)
            {
                // A heartbeat with no response from now on goes to the reconnect handler; the
                // callback is removed again when the manager closes.
                TMOSTs.CommunicationModule.HeartBeatNoResponeCallBack = async (css, e) =>
                {
                    await defaultHandleTsOnReBuildConnection( TS, e);
                };
            }

            Log(FormatHelper.GetFormatString("FindNextPeriodStartTimeFormat", string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now)));
            // An injected CycStartTimeSetter takes over the search when present; otherwise
            // findStartTime consumes the date task.
            bool haveStartTime = CycStartTimeSetter != null ? CycStartTimeSetter.FindStartTime(this.RuningParameter) : findStartTime(this.RuningParameter);
            if (haveStartTime)
            {
                // The cycle index and buffers are set up before the cycle timer starts, because
                // the timer may call cycStartMeasure on its first tick.
                setParmetiesBeforeCycTimingStart();
                startCycTimer();
                await MonitorEventHandler.Handle(MonitorEvent.EVENT_ENABLE_POFF);
            }
            return haveStartTime;
        }
        /// <summary>
        /// 需要恢复任务时不设置此项
        /// </summary>
        bool isNeedSetParamDefultAndClearBuf { get; set; } = false;
        /// <summary>
        /// Skips the reset on the first call so that a state restored by Resume survives; every
        /// later cycle starts from defaults with empty buffers.
        /// </summary>
        protected void setParmetiesBeforeCycTimingStart()
        {
            if (isNeedSetParamDefultAndClearBuf)
            {
                RuningParameter.SetParamDefultAndClearBuf();
            }
            isNeedSetParamDefultAndClearBuf = true;
            if (this.CycIndexSetter == null)
            {
                SetCycIndexBeforeCycStart();
            }
            else
            {
                CycIndexSetter.SetCycIndexBeforeCycStart(this.RuningParameter);
            }
            Log(FormatHelper.GetFormatString("CurrentPeriodFormat", this.RuningParameter.MeasuringCYC));
        }

        protected void SetCycIndexBeforeCycStart()
        {
            // Continues numbering after the highest cycle stored for the task, so a database
            // holding cycle 12 makes this cycle 13; when no stored maximum is found, the in-memory
            // counter is incremented instead.
            if (orldBLL.getMaxCYC(Task.ID, out int maxCyc))
            {
                RuningParameter.MeasuringCYC = maxCyc + 1;
            }
            else
            {
                RuningParameter.MeasuringCYC++;
            }
        }
        #endregion
        #region 测量步骤实现
        /// <summary>
        /// Starts the current target, or ends the cycle when enough rounds are done; MeasuringCH
        /// counts finished rounds against TargetCH.
        /// </summary>
        internal async Task Measure()
        {
            if (HaveDisposed)
            {
                return;
            }
            if (this.RuningParameter.MeasuringCH >= this.RuningParameter.TargetCH)
            {
                await DefaultHandleOnCycFinish().ConfigureAwait(false);
                return;
            }
            // Targets already marked as errors in this round are passed over by advancing and
            // calling Measure again, once per consecutive error target; if advancing ends the
            // round, SetCurrentTargetAndCheckIndex saves it first.
            if (this.RuningParameter.ErrorPoints.Exists(p => p.PointId == ((StudyPoint)msPointList.CurrentTarget.StudyPoint).ID))
            {
                await SetCurrentTargetAndCheckIndex().ConfigureAwait(false);
                await Measure().ConfigureAwait(false);
                return;
            }
            // A fresh OriginalData record is created before turning, so later reading handlers
            // always have a MeasuringPoint for this target.
            createPoint((StudyPoint)msPointList.CurrentTarget.StudyPoint);
            risMeasureMessageChangeEvent(UIMeasureMessage.OnePointMsing);
            await TurnPosition(msPointList.CurrentTarget.Har, msPointList.CurrentTarget.Var, msPointList.CurrentTarget).ConfigureAwait(false);
        }
        /// <summary>
        /// Finishes a cycle. When a finish processor is set, its work is bracketed by the same
        /// Before and After save events used for saving data, and OnStMsSuccess is always raised
        /// last.
        /// </summary>
        private async Task DefaultHandleOnCycFinish()
        {
            risMeasureMessageChangeEvent(UIMeasureMessage.OneCycFinish);
            if (TMOSTs != null)
            {
                TMOSTs.MaskSignal();
            }
            if (OneStFinishTimeTaskProcesser != null)
            {
                await MonitorEventHandler.Handle(MonitorEvent.BeforeOneChFinishSave).ConfigureAwait(false);
                OneStFinishTimeTaskProcesser.ProcessOneStFinishTimeTask(CurrentProject, Task, Station, this.RuningParameter.MeasuringCYC);
                await MonitorEventHandler.Handle(MonitorEvent.AfterOneChFinishSave).ConfigureAwait(false);
            }
            await MonitorEventHandler.Handle(MonitorEvent.OnStMsSuccess).ConfigureAwait(false);
        }
        /// <summary>
        /// Unlike StopAllTimer, this also stops the no-data watchdog, because no further cycle will
        /// follow.
        /// </summary>
        private async Task FinishMeasure()
        {
            TMOSTs.MaskSignal();
            DesposeAllTimer();
            await MonitorEventHandler.Handle(MonitorEvent.TaskTerminateByNoTimeEffectTask);
            risMeasureMessageChangeEvent(UIMeasureMessage.FinishTotalMeasure);
            Log(FormatHelper.GetWord("FinishTotalMeasure"));
        }
        #region 设置接口和注入项
        /// <summary>
        /// The injected setters and processors below are optional; each null one falls back to the
        /// default method in this class.
        /// </summary>
        protected StudyPoint Station { get; private set; }
        public TMOS_DAL.MODEL.TMOSTask Task { get; private set; }
        protected ICycStartTimeSetter CycStartTimeSetter { get; set; }
        protected ICycIndexSetter CycIndexSetter { get; set; }
        protected IDateTaskSetter DateTaskSetter { get; set; }
        protected IProcessOneDirError OneDirErrorProcesser { get; set; }
        protected IMeasurePointsSetter MeasurePointsSetter { get; set; }
        #endregion
        #region 辅助工具属性
        protected MsPointList msPointList { get; private set; }
        protected IOriginalDataBLL orldBLL { get; set; }
        protected IErrorPoint_BLL ebll { get; set; }
        #endregion
        public TMOS_DAL.MODEL.TMOSProject CurrentProject { get; private set; }

        /// <summary>
        /// Typed view of the base runingParameter field; both names refer to the same object.
        /// </summary>
        protected RuningParameter RuningParameter
        {
            get { return (RuningParameter)base.runingParameter; }
        }
        #endregion
        #region 测量周期时间片相关成员
        /// <summary>
        /// Decides once per tick whether the scheduled cycle may start. It returns whether to
        /// start, whether to keep waiting, and the offset from the target time, which is negative
        /// while waiting.
        /// </summary>
        internal async Task<(bool isSuccess, bool isContinueTiming, TimeSpan lastTimeSpan)> isEnableCycStart()
        {
            bool isContinueTiming = false;
            TimeSpan timeSpan = TimeSpan.Zero;
            // After close, or with no time task chosen, both flags are false, so the cycle timer
            // stops looping.
            if (haveClosed)
            {
                return (false, isContinueTiming, timeSpan);
            }
            var tm = this.RuningParameter.MeasuringTimeTask;
            if (tm == null)
            {
                return (false, isContinueTiming, timeSpan);
            }
            timeSpan = DateTime.Now - ((BaseTimeTask)this.RuningParameter.MeasuringTimeTask).TargetExcuteTime;
            
            // Example: target 10:00:00 and now 09:59:30 give -30 s, so the timer keeps waiting and
            // reports 30 s to go.
            if (timeSpan.TotalMilliseconds < 0)
            {
                isContinueTiming = true;
                return (false, isContinueTiming, timeSpan);
            }
            var currentT=this.RuningParameter.MeasuringTimeTask;
            //安排任务
            if (currentT.StartTimeType == TimeTaskStartTime.Timing)
            {
                // A Timing task that is over an hour late, for example target 10:00 and now 11:05,
                // is reported as a PC sleep overrun and fails; any other late task starts at once.
                if (timeSpan.TotalHours > 1)
                {
                    risMeasureMessageChangeEvent(UIMeasureMessage.PcSleepOver);
                    await MonitorEventHandler.Handle(MonitorEvent.EVENT_MEASURE_FAIL);
                    return (false, isContinueTiming, timeSpan);
                }
            }
            return (true, isContinueTiming, timeSpan);
        }

        /// <summary>
        /// Starts the optional cycle time limit and the no-data watchdog, and records the start
        /// time that the remaining-time log in doAfterGetSd counts from.
        /// </summary>
        internal async Task cycStartMeasure()
        {
            risMeasureMessageChangeEvent(UIMeasureMessage.OneCycStart);
            startCycRestrictTimer();
            startDataTimer();
            this.RuningParameter.CurrentCycStartMeasureTime = DateTime.Now;
            await MonitorEventHandler.Handle(MonitorEvent.EVENT_ENABLE_POON);
        }
        #region 监测周期时间定时器
        /// <summary>
        /// Raised each second while waiting, with the seconds left before the cycle starts.
        /// </summary>
        public event Action<SingleStAutoManager, double> OnSecondsToStartMsChanged;
        private readonly object dataTimerLocker = new object();
        private CancellationTokenSource dataTimerTokenSource;
        /// <summary>
        /// Starts the no-data watchdog unless one is already live. Its token is linked to
        /// delayTokenSource, so cancelling that source stops the watchdog along with every other
        /// loop.
        /// </summary>
        private void startDataTimer()
        {
            lock (dataTimerLocker)
            {
                if (dataTimerTokenSource != null && !dataTimerTokenSource.IsCancellationRequested)
                {
                    return;
                }
                try
                {
                    dataTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    dataTimerTokenSource?.Dispose();
                }
                if (this.delayTokenSource == null || this.delayTokenSource.IsCancellationRequested)
                {
                    return;
                }
                // If delayTokenSource is gone or cancelled, the method returns with the old
                // watchdog disposed and no new one started.
                dataTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token);
            }
            var tcs = dataTimerTokenSource;
            // Runs on a long-running task and captures its own source, so a later restart that
            // replaces the field does not affect this loop.
            System.Threading.Tasks.Task.Factory.StartNew(async o =>
            {
                //原始数据最大超时时间
                while (!tcs.IsCancellationRequested)
                {
                    try
                    {
                        //延时
                        await System.Threading.Tasks.Task.Delay(1000, tcs.Token);
                    }
                    catch { break; }
                    var lastDt = RuningParameter.LastGetDataTime;
                    // After 120 s without a reading, EVENT_CYC_TIMING is raised on every 1 s
                    // tick until new data updates LastGetDataTime. The handler runs on a separate
                    // task, so the watchdog loop is never blocked by it.
                    if ((DateTime.Now - lastDt).TotalMilliseconds >= 120 * 1000)
                    {
                        Log(string.Format("{0} [{1:yyyy/MM/dd HH:mm:ss}]", FormatHelper.GetWord("LongTimeNoDataReceive"), DateTime.Now), LogType.Error);
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            await MonitorEventHandler.Handle(MonitorEvent.EVENT_CYC_TIMING);
                        });
                    }
                }
            }, TaskCreationOptions.LongRunning, tcs.Token);
        }
        /// <summary>
        /// Called only from DesposeAllTimer; the watchdog therefore keeps running between cycles
        /// while StopAllTimer clears the other loops.
        /// </summary>
        private void stopDataTimer()
        {
            lock (dataTimerLocker)
            {
                try
                {
                    dataTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    dataTimerTokenSource?.Dispose();
                }
                dataTimerTokenSource = null;
            }
        }
        #endregion
        #region 测量周期间隔定时器
        private readonly object cycRestrictTimerLocker = new object();
        /// <summary>
        /// Volatile so that the loop thread's reset of the flag is seen by a later start on another
        /// thread; together with a live token it means a limit timer is already running.
        /// </summary>
        private volatile bool isCycRestrictTiming = false;
        private CancellationTokenSource cycRestrictTimerTokenSource;
        private void startCycRestrictTimer()
        {
            // Does nothing unless RestrictCycMsTime is set, so no limit event is raised for
            // unlimited cycles.
            if (!this.RuningParameter.TMOSSetting.RestrictCycMsTime)
            {
                return;
            }
            Log(FormatHelper.GetWord("UseRestrictPeriodMeasureTime"));
            Log(FormatHelper.GetFormatString("RestrictPeriodMeasureTimeFormat", this.RuningParameter.TMOSSetting.MaxCycMsTime));
            lock (this.cycRestrictTimerLocker)
            {
                // A live source plus the running flag means a timer is already counting, and a
                // second start would count the same cycle twice.
                if (this.cycRestrictTimerTokenSource != null && !this.cycRestrictTimerTokenSource.IsCancellationRequested && isCycRestrictTiming)
                {
                    return;
                }
                try
                {
                    cycRestrictTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    cycRestrictTimerTokenSource?.Dispose();
                }
                if (this.delayTokenSource == null || this.delayTokenSource.IsCancellationRequested)
                {
                    return;
                }
                cycRestrictTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token);
                isCycRestrictTiming = true;
            }
            var tcs = cycRestrictTimerTokenSource;
            System.Threading.Tasks.Task.Run(async () =>
            {
                var startTime = DateTime.Now;
                while (!tcs.IsCancellationRequested)
                {
                    try
                    {
                        //延时
                        await System.Threading.Tasks.Task.Delay(1000, tcs.Token);
                    }
                    catch { isCycRestrictTiming = false; break; }
                    // Checked once per second. With MaxCycMsTime 30, the first tick after 30
                    // minutes fires CycMeasureOverTime and EVENT_START_MS; the setting is read
                    // again, so turning the limit off in the meantime suppresses the event.
                    if (((DateTime.Now - startTime).TotalMinutes > this.RuningParameter.TMOSSetting.MaxCycMsTime))
                    {
                        isCycRestrictTiming = false;
                        //如果是因为超过限定时间
                        if (this.RuningParameter.TMOSSetting.RestrictCycMsTime)
                        {
                            risMeasureMessageChangeEvent(UIMeasureMessage.CycMeasureOverTime);
                            MonitorEventHandler.Handle(MonitorEvent.EVENT_START_MS).Wait();
                        }
                        return;
                    }
                }
            }, tcs.Token);
        }
        private void stopCycRestrictTimer()
        {
            lock (cycRestrictTimerLocker)
            {
                try
                {
                    cycRestrictTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    cycRestrictTimerTokenSource?.Dispose();
                }
                cycRestrictTimerTokenSource = null;
                isCycRestrictTiming = false;
            }
        }
        #endregion
        #region 准备开始定时器

        private readonly object PrepareStartMeasureTimerLocker = new object();
        private volatile bool isPrepareStartMeasureTiming = false;
        private CancellationTokenSource PrepareStartMeasureTimerTokenSource;
        /// <summary>
        /// Counts down before the instrument is initialised and raises EVENT_PERMISSION_INTIAL_TS
        /// when it ends; it uses the same start guard as the other timers.
        /// </summary>
        private void startPrepareStartMeasureTimer()
        {
            lock (PrepareStartMeasureTimerLocker)
            {
                if (this.PrepareStartMeasureTimerTokenSource != null && !this.PrepareStartMeasureTimerTokenSource.IsCancellationRequested && isPrepareStartMeasureTiming)
                {
                    return;
                }
                try
                {
                    PrepareStartMeasureTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    PrepareStartMeasureTimerTokenSource?.Dispose();
                }
                if (this.delayTokenSource == null || this.delayTokenSource.IsCancellationRequested)
                {
                    return;
                }
                PrepareStartMeasureTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token);
                isPrepareStartMeasureTiming = true;
            }
            var tcs = PrepareStartMeasureTimerTokenSource;
            System.Threading.Tasks.Task.Run(async () =>
            {
                var startTime = DateTime.Now;
                while (!tcs.IsCancellationRequested)
                {
                    try
                    {
                        //延时
                        await System.Threading.Tasks.Task.Delay(1000, tcs.Token);
                    }
                    catch { isPrepareStartMeasureTiming = false; break; }
                    // The countdown is 10 s when the power-on check is set and 3 s otherwise. With
                    // 3 s, it fires on the first tick past 3 s, about four seconds after it
                    // starts.
                    int autoPauseSec = (runingParameter.TMOSSetting.CheckPOON ? 10 : 3);
                    double seconds = (DateTime.Now - startTime).TotalSeconds;
                    Log(FormatHelper.GetFormatString("ToStartMeasureRemainFormat", (autoPauseSec - seconds).ToString("F0")));
                    if (seconds > autoPauseSec)
                    {
                        isPrepareStartMeasureTiming = false;
                        // The handler is waited on synchronously inside the loop task, which then
                        // exits.
                        MonitorEventHandler.Handle(MonitorEvent.EVENT_PERMISSION_INTIAL_TS).Wait();
                        return;
                    }
                }
            }, tcs.Token);
        }
        private void stopPrepareStartMeasureTimer()
        {
            lock (PrepareStartMeasureTimerLocker)
            {
                try
                {
                    PrepareStartMeasureTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    PrepareStartMeasureTimerTokenSource?.Dispose();
                }
                PrepareStartMeasureTimerTokenSource = null;
                isPrepareStartMeasureTiming = false;
            }
        }
        #endregion
        #region 准备继续定时器
        private readonly object PrepareGoonTimerLocker = new object();
        private volatile bool isPrepareGoonTiming = false;
        /// <summary>
        /// Time of the last protect-cover lowering while waiting for a cycle; the cycle timer uses
        /// it to lower the cover at most once a minute.
        /// </summary>
        private DateTime lastDeclineTime = DateTime.Now;

        private CancellationTokenSource PrepareGoonTimerTokenSource;
        /// <summary>
        /// Counts down ReSearchInterval seconds before EVENT_PERMISSION_CONTINUE; the time shown is
        /// the interval minus the elapsed time.
        /// </summary>
        private void startPrepareGoonTimer()
        {
            lock (PrepareGoonTimerLocker)
            {
                if (this.PrepareGoonTimerTokenSource != null && !this.PrepareGoonTimerTokenSource.IsCancellationRequested && isPrepareGoonTiming)
                {
                    return;
                }
                try
                {
                    PrepareGoonTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    PrepareGoonTimerTokenSource?.Dispose();
                }
                if (this.delayTokenSource == null || this.delayTokenSource.IsCancellationRequested)
                {
                    return;
                }
                PrepareGoonTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token);
                isPrepareGoonTiming = true;
            }
            var tcs = PrepareGoonTimerTokenSource;
            //启动新的任务
            System.Threading.Tasks.Task.Run(async () =>
            {
                var startTime = DateTime.Now;
                while (!tcs.IsCancellationRequested)
                {
                    // Elapsed time is taken before each delay and compared after it. With an
                    // interval of 5, the last check passes when the value read before the delay
                    // exceeds 5, so the event comes about one tick after the logged countdown
                    // reaches zero.
                    double seconds = (DateTime.Now - startTime).TotalSeconds;
                    int inv = this.RuningParameter.TMOSSetting.ReSearchInterval;
                    Log(FormatHelper.GetFormatString("ToContinueMeasureRemainFormat", (inv - seconds).ToString("F0")));
                    try
                    {
                        await System.Threading.Tasks.Task.Delay(1000, tcs.Token);
                    }
                    catch
                    {
                        isPrepareGoonTiming = false;
                        break;
                    }
                    if (seconds > inv)
                    {
                        isPrepareGoonTiming = false;
                        MonitorEventHandler.Handle(MonitorEvent.EVENT_PERMISSION_CONTINUE).Wait();
                        return;
                    }
                }
            }, tcs.Token);
        }
        private void stopPrepareGoonTimer()
        {
            lock (PrepareGoonTimerLocker)
            {
                try
                {
                    PrepareGoonTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    PrepareGoonTimerTokenSource?.Dispose();
                }
                PrepareGoonTimerTokenSource = null;
                isPrepareGoonTiming = false;
            }
        }
        #endregion
        #region 测量周期定时器
        /// <summary>
        /// Cycle-start timer state, guarded by cycTimerLocker; isCycTiming marks a loop in
        /// progress.
        /// </summary>
        CancellationTokenSource cycTimerTokenSource = null;
        private readonly object cycTimerLocker = new object();
        private volatile bool isCycTiming = false;
        /// <summary>
        /// 执行测量周期
        /// </summary>
        protected void startCycTimer()
        {
            lock (cycTimerLocker)
            {
                if (cycTimerTokenSource != null && !cycTimerTokenSource.IsCancellationRequested && isCycTiming)
                {
                    return;
                }
                try
                {
                    cycTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    cycTimerTokenSource?.Dispose();
                }
                if (this.delayTokenSource == null || this.delayTokenSource.IsCancellationRequested)
                {
                    return;
                }
                cycTimerTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token);
                isCycTiming = true;
            }
            var tcs = cycTimerTokenSource;
            //启动新的任务
            System.Threading.Tasks.Task.Run(async () =>
            {
                //一直执行获取时间片
                while (!tcs.IsCancellationRequested)
                {
                    try
                    {
                        //延时
                        await System.Threading.Tasks.Task.Delay(1000, tcs.Token);
                    }
                    catch
                    {
                        isCycTiming = false;
                        break;
                    }

                    // The check is awaited synchronously on the loop thread, so each tick finishes
                    // before the next delay.
                    var (
                        isEnableCycStart,
                        isContinueTiming,
                        timeSpan )= this.isEnableCycStart().Result;

                    // Starting the cycle ends this loop, so cycStartMeasure runs exactly once per
                    // start time found.
                    if (isEnableCycStart)
                    {
                        isCycTiming = false;
                        cycStartMeasure().Wait();
                        return;
                    }
                    // Neither start nor wait means closed, no time task, or a failed overdue
                    // Timing task, and the loop exits.
                    if (!isContinueTiming)
                    {
                        isCycTiming = false;
                        return;
                    }
                    //等待一个小点时间间隔结束后计算
                    OnSecondsToStartMsChanged?.Invoke(this, -1 * timeSpan.TotalSeconds);

                    // While waiting, a protect cover, if present, is lowered again at most every
                    // 60 s, and failures are only logged; with no cover the tick ends here.
                    IProtectCover protectCover = ((TMOS_BLL.Model.TMOSTS)TS.Ts).ProtectCover;
                    if (protectCover == null)
                        continue;
                    if ((DateTime.Now - lastDeclineTime).TotalSeconds <= 60)
                        continue;
                    lastDeclineTime = DateTime.Now;
                    var res = protectCover.DeclineCoverAsync();
                    if (!res.IsSuccess)
                    {
                        Log(res.ErrorMessage);
                    }
                }
            }, tcs.Token);
        }
        private void stopCycTimer()
        {
            lock (cycTimerLocker)
            {
                try
                {
                    cycTimerTokenSource?.Cancel();
                }
                catch { }
                finally
                {
                    cycTimerTokenSource?.Dispose();
                }
                cycTimerTokenSource = null;
                isCycTiming = false;
            }
        }
        #endregion
        /// <summary>
        /// Full stop used at finish and close, which includes the no-data watchdog that
        /// StopAllTimer leaves running.
        /// </summary>
        private void DesposeAllTimer()
        {
            StopAllTimer();
            //stop data timer
            stopDataTimer();
        }

        /// <summary>
        /// Stops every per-step timer before a new start-time search; the order does not matter,
        /// because each stop takes its own lock.
        /// </summary>
        private void StopAllTimer()
        {
            //stop re measure
            this.stopReMeasureTimer();
            //stop cyc restrict
            stopCycRestrictTimer();
            //stop can start measure
            stopPrepareStartMeasureTimer();
            stopPrepareGoonTimer();
            //stop cyc timer check
            stopCycTimer();
        }
        #endregion
        /// <summary>
        /// Restarts the cycle time limit; the guard in startCycRestrictTimer prevents a duplicate
        /// when one is still counting.
        /// </summary>
        public void ResumeRestrictCycTimmer()
        {
            startCycRestrictTimer();
        }
        #region 测量步骤实现
        /// <summary>
        /// Same conversion as the base class, plus the temperature of the averaged reading copied
        /// onto the stored record.
        /// </summary>
        protected override model measuringPointHandle<model>(IOriginalData measuringPoint, IMeasurePoint Target, IBaseStData StationInfo, double angleOffset, AvgSdData SDdata)
        {
            var result = base.measuringPointHandle<model>(measuringPoint, Target, StationInfo, angleOffset, SDdata);
            OriginalData orgld = result as OriginalData;
            if (orgld != null)
            {
                orgld.Temperature = SDdata.Temperature;
            }
            return result;
        }

        #endregion
        #region 超时过程的参数和策略传递
        /// <summary>
        /// Core handling of one reading: it checks limits, collects enough readings to average,
        /// applies the 2C and half-round closure checks, then stores the point and moves to the
        /// next target. Every failure path returns early after routing to its error handler.
        /// </summary>
        protected override async Task doAfterGetSd(SDdata sdData)
        {
            if (HaveDisposed)
            {
                return;
            }
            // A good reading resets the count of base-direction switches and feeds the no-data
            // watchdog through LastGetDataTime.
            RuningParameter.SwitchBaseDirTime = 0; ;
            RuningParameter.LastGetDataTime = DateTime.Now;
            // With gross-error checking off, a reading outside the limits is still accepted and
            // continues down the normal path.
            var isNotOverFlow = IsSdNotOverFlow(this.RuningParameter.TMOSSetting, RuningParameter.Target, sdData, RuningParameter.Station);
            if (!isNotOverFlow && this.RuningParameter.TMOSSetting.IsGrossErrorCheck)
            {
                // The overflow counter is reset only when the error handler reports that the limit
                // was reached and the target was dealt with.
                bool isOneDirOverTime = await ProcessOneDirError(RuningParameter.SdOverFlowTimes, ErrorReason.SdOverFlow, sdData.ER).ConfigureAwait(false);
                if (isOneDirOverTime)
                {
                    RuningParameter.SdOverFlowTimes = 0;
                }
                return;
            }
            //判断是否进行处理该读数，判断缓存区的数据是否足够
            int targetNeedGetSdTimes = getCurrentTargetNecessaryMsTime();
            // Until the buffer holds enough readings for this target, another reading is requested
            // and this method runs again with the next one.
            if (!isBufferEnough(sdData, targetNeedGetSdTimes))
            {
                //取下一缓存的读数
                if (this.runingParameter.TMOSSetting.AutoShutDowATRMode)
                {
                    getSdAfterShutDownATR();
                }
                else
                {
                    getSd(RuningParameter.Target.Reflector.haveRefl, false);
                }
                return;
            }
            //对是否进行记录进行判断
            AvgSdData averageSD;
            // The buffered readings are averaged into averageSD; the check fails when they differ
            // by more than the setting allows.
            bool isRdfferenceNotOverflow = IsReadingDifferenceAvailable(RuningParameter.SdDataBuffer, out averageSD, targetNeedGetSdTimes);

            if (!isRdfferenceNotOverflow && this.RuningParameter.TMOSSetting.IsGrossErrorCheck)
            {
                processOneDirReadingDiffOverFlow(averageSD, targetNeedGetSdTimes);
                return;
            }
            // The buffer is emptied only after averaging, so the next target starts with no
            // readings.
            RuningParameter.SdDataBuffer.Clear();
            #region 保存到原始数据格式
            measuringPointHandle<OriginalData>(RuningParameter.MeasuringPoint, RuningParameter.Target, RuningParameter.Station, RuningParameter.AngleOffset, averageSD);
            #endregion
            #region  二倍照准差超限处理过程
            // Fills the 2C value of MeasuringPoint that the next lines test.
            Is2cIndexErrorNotOverFlow(RuningParameter.MeasuringPoint);
            var lrSd = Math.Abs(RuningParameter.MeasuringPoint.LRdSd);
            if (lrSd > (this.runingParameter.TMOSSetting.LRdSd))
            {
                //保证是一个新的数据进来
                RuningParameter.SdDataBuffer.Clear();
                // A 2C value above 2 also makes the next measurement set the reflector again; the
                // point is then retried like any other 2C overflow.
                if (lrSd > 2)//提示设置反射器的提示值
                {
                    RuningParameter.ForceSetReflectorOneTime = true;
                }
                bool isOneDirOverTime = await ProcessOneDirError(this.runingParameter.LRdSdOverFlowTimes, ErrorReason.SdOverFlow, sdData.ER).ConfigureAwait(false);
                if (isOneDirOverTime)
                {
                    this.runingParameter.LRdSdOverFlowTimes = 0;
                }
                return;
            }
            #endregion
            #region 半测回归零差检查
            // True here means within the limit; only the FullCircle method checks half-round
            // closure, so other methods always pass.
            bool haveHalfZeroOverFlow = true;
            if (msPointList.Method == MsMethod.FullCircle)
            {
                haveHalfZeroOverFlow = IsHalfChNotOverFlow(this.RuningParameter.MeasuringPoint, this.msPointList);
                if (!haveHalfZeroOverFlow)
                {
                    WarningMsg = FormatHelper.GetWord("The_zero_deviation_of_the_semi_measured_regression_in_the__cycle_of_station_exceeds_the_limit_format", Station.StationName, RuningParameter.MeasuringCYC);
                }
            }
            if (!haveHalfZeroOverFlow && this.RuningParameter.TMOSSetting.IsGrossErrorCheck)
            {
                //  超限防止过程
                doAfterHalfChRegZeroOverFlow();
                return;
            }
            #endregion
            #region 正常处理过程
            //测完一个点情况下需要的工作
            await MonitorEventHandler.Handle(MonitorEvent.BeforeOneChFinishSave).ConfigureAwait(false);
            // Storing the point is bracketed by the Before and After save events, so the state
            // handler sees each save.
            saveOriginalDataToBuff(RuningParameter.MeasuringPoint);//保存原始数据
            await MonitorEventHandler.Handle(MonitorEvent.AfterOneChFinishSave).ConfigureAwait(false);
            //更新目标点位置及测量状态
            msPointList.UpdataTagets(RuningParameter.MeasuringPoint.POINT_NAME, RuningParameter.MeasuringPoint.Har, RuningParameter.MeasuringPoint.Var);
            // Logs the minutes left in the cycle: for example, a start at 10:00 with a 30 minute
            // limit shows 12.0 at 10:18.
            if (this.RuningParameter.TMOSSetting.RestrictCycMsTime)
            {
                var cycDeadline = RuningParameter.CurrentCycStartMeasureTime.AddMinutes(this.RuningParameter.TMOSSetting.MaxCycMsTime);
                var remainingMinutes = (cycDeadline - DateTime.Now).TotalMinutes;
                Log(FormatHelper.GetFormatString("TimeLimitInThisPeriodRemainFormat", remainingMinutes.ToString("F1")));
            }
            //设置目标点
            await SetCurrentTargetAndCheckIndex().ConfigureAwait(false);
            //正常测量时开始下一个目标点测量
            Measure();
            #endregion
        }
        /// <summary>
        /// Keeps the chosen reflector, then either pauses on tape or reflectorless targets when the
        /// task asks for it and UI pause is allowed, or starts reading, passing whether the
        /// reflector is a prism.
        /// </summary>
        protected override async Task doAfterSetReflector(ReflectorDefine reflector)
        {
            if (HaveDisposed)
            {
                return;
            }
            runingParameter.CurrentReflector = reflector;
            bool isTapeOrReflectless = reflector.RefressType == ReflectorType.Tape || reflector.RefressType == ReflectorType.Reflectless;
            if (isTapeOrReflectless && Task.IsPauseIfReflectlessOrTape && IsEnableUiPauseAndGoon())
            {
                if (HaveDisposed)
                {
                    return;
                }
                Log(FormatHelper.GetWord("The_target_is_a_reflective_sheet_or_no_prism_automatically_paused"));
                await MonitorEventHandler.Handle(MonitorEvent.OnStMsImpossible);
                Pause();
                risMeasureMessageChangeEvent(UIMeasureMessage.AutoPauseWhileTargetIsTapeOrReflectless);
            }
            else
            {
                await getSd(reflector.haveRefl, true);
            }
        }
        /// <summary>
        /// Advances to the next target; when the list is used up, the round is saved first and
        /// false is returned.
        /// </summary>
        protected async Task<bool> SetCurrentTargetAndCheckIndex()
        {
            bool haveNext = msPointList.Next();
            if (haveNext)
            {
                return true;
            }
            await handleOneChFinish().ConfigureAwait(false);
            return false;
        }
        /// <summary>
        /// 主要进行一轮测量完成完成后的工作
        /// 保存测量数据(包括以文件方式备份和数据库)
        /// 重置测量坐标列表
        /// 设置目标点测量顺序,如果已经测量完成则报至外部
        /// </summary>
        private async Task handleOneChFinish()
        {
            // Resets the target order for the next round before the quality check, which reads the
            // whole round from MeasurePointBuf.
            msPointList.SetDefault();
            if ((this.RuningParameter.TMOSSetting as TMOS_DAL.MODEL.TMOSSetting).IsNotifyOneChOverflow &&
                OnNotifyOneStOneChQualityOverFlow != null &&
                IsInnerChQualityOverFlow(RuningParameter.MeasurePointBuf.Select(
                                                                    s => new BaseOriginalData(s))
                                                                .ToList(),
                                            (IOneChDataRestrict)this.RuningParameter.TMOSSetting, out var quality))
            {
                OnNotifyOneStOneChQualityOverFlow?.Invoke(new ChQualityOverFlowArgs()
                {
                    TMOSProject = this.CurrentProject,
                    Task = this.Task,
                    Station = RuningParameter.Station,
                    OneChQuality = quality,
                    CH = this.RuningParameter.MeasuringCH,
                    CYC = this.RuningParameter.MeasuringCYC
                });
            }
            // Saving also increments MeasuringCH, so the caller's next check against TargetCH sees
            // the finished round.
            await SetChIndexAndSaveChData().ConfigureAwait(false);
            risMeasureMessageChangeEvent(UIMeasureMessage.OneChFinish);//一轮测完
        }
        private async Task SetChIndexAndSaveChData()
        {
            //测量下一轮
            await MonitorEventHandler.Handle(MonitorEvent.BeforeOneChFinishSave).ConfigureAwait(false);
            // The round counter is raised before the save; records already created keep the CH
            // they were stamped with in createPoint.
            RuningParameter.MeasuringCH++;
            await SaveOneCHDataAndClearBuff().ConfigureAwait(false);
            await MonitorEventHandler.Handle(MonitorEvent.AfterOneChFinishSave).ConfigureAwait(false);
        }
        /// <summary>
        /// 获取当前目标点所需测量的个数
        /// </summary>
        /// <returns></returns>
        private int getCurrentTargetNecessaryMsTime()
        {
            // Readings to average per target: GetSdTimes, plus CpExtraMsTime for important or
            // control points, so 2 plus 2 gives 4.
            var target = msPointList.CurrentTarget.StudyPoint;
            int msTime = this.RuningParameter.TMOSSetting.GetSdTimes;
            StudyPoint sp = target as StudyPoint;
            if (sp.IsImportant || sp.IsControlPoint)
            {
                msTime += this.RuningParameter.TMOSSetting.CpExtraMsTime;
            }
            return msTime;
        }
        /// <summary>
        /// 读数差超限处理
        /// </summary>
        private async Task processOneDirReadingDiffOverFlow(AvgSdData sdData, int targetNeedGetSdTimes)
        {
            if (HaveDisposed)
            {
                return;
            }
            ITMOSMeasurePoint target = runingParameter.Target;
            // Readings allowed before giving up: for example, 4 per target times
            // MaxGrossErrorOverFlowTimes 3 gives 12; below that, the target is re-aimed and read
            // again, and readings keep adding to the buffer.
            int maxGetSdTimes = targetNeedGetSdTimes * this.RuningParameter.TMOSSetting.MaxGrossErrorOverFlowTimes;
            if (this.RuningParameter.SdDataBuffer.Count < maxGetSdTimes)
            {
                SetReflectorAfterCheckAng(sdData, msPointList.CurrentTarget, true);
                return;
            }
            int sdBufferCount = this.RuningParameter.SdDataBuffer.Count;
            this.RuningParameter.SdDataBuffer.Clear();
            this.RuningParameter.RDifOverFlowTimes = 0;
            // int.MaxValue as the count makes the error limit count as reached at once, so the
            // target is skipped or marked unless auto pause takes over.
            if (!await ProcessOneDirError(int.MaxValue, ErrorReason.ReadingDiffOverFlow, sdData.ER).ConfigureAwait(false))
            {
                return;
            }
            WarningMsg = FormatHelper.GetFormatString("ReadingDiffStillOverRunFormat", target.POINT_NAME, sdBufferCount);
            if ((this.RuningParameter.TMOSSetting as TMOS_DAL.MODEL.TMOSSetting).IsNotifyPointReadingDiffOverFlow && OnNotifyPointReadingDiffOverFlow != null)
            {
                int ch = this.RuningParameter.MeasuringCH;
                int cyc = this.RuningParameter.MeasuringCYC;
                OnNotifyPointReadingDiffOverFlow?.Invoke(new PointReadingDiffOverFlowArgs()
                {
                    TMOSProject = CurrentProject,
                    Task = Task,
                    Station = this.RuningParameter.Station,
                    AvgSdData = sdData,
                    CH = ch,
                    CYC = cyc,
                    Target = target.POINT_NAME
                });
            }
        }
        /// <summary>
        /// An injected processor takes over error handling when present; true means the limit was
        /// reached and the caller should reset its counter.
        /// </summary>
        private async Task<bool> ProcessOneDirError(int haveErrorHappenTimes, ErrorReason reason, ExecuteResult SR)
        {
            if (HaveDisposed)
            {
                return false;
            }
            if (OneDirErrorProcesser != null)
            {
                return await OneDirErrorProcesser.ProcessOneDirError(haveErrorHappenTimes, reason, SR);
            }
            return await defaultProcessOneDirError(haveErrorHappenTimes, reason, SR);
        }
        protected async Task risOnOneOverFlowAutoPause()
        {
            if (HaveDisposed)
            {
                return;
            }
            risMeasureMessageChangeEvent(UIMeasureMessage.AutoPauseOneDirAbornomal);
            await MonitorEventHandler.Handle(MonitorEvent.OnPauseByTargetBlocked);
        }
        /// <summary>
        /// Silences the instrument before deciding how to handle the error.
        /// </summary>
        private async Task<bool> defaultProcessOneDirError(int haveErrorHappenTimes, ErrorReason reason, ExecuteResult executeResult)
        {
            if (HaveDisposed)
            {
                return false;
            }
            if (TMOSTs != null)
            {
                TMOSTs.MaskSignal();
            }
            // Auto pause takes precedence: the run pauses, and false leaves the caller's counter
            // untouched.
            if (IsEnableUiPauseAndGoon() && this.RuningParameter.TMOSSetting.AutoPause)
            {
                await risOnOneOverFlowAutoPause();
                return false;
            }
            // Below the limit, the single-direction pause event is raised for a retry, and false
            // is returned.
            if (!isOneDirErrorTimeOverFlow(haveErrorHappenTimes, reason))
            {
                await risOnOneDirMeasureError();
                return false;
            }
            // At the limit, a failed base direction affects the whole round, while any other
            // target is only skipped or marked as an error.
            if (msPointList.IsCurrentTargetBaseDir)
            {
                await processBaseDirErrorTooManyTime(reason);
            }
            else
            {
                await processNormalDirErrorTooManyTime(reason, executeResult);
            }
            return true;
        }
        /// <summary>
        /// Decides whether a target has failed too often. The limit is ReSearchTime for not-found
        /// errors and MaxGrossErrorOverFlowTimes otherwise, plus CpExtraReSearchTime for control,
        /// important or already measured base-direction points.
        /// </summary>
        private bool isOneDirErrorTimeOverFlow(int haveErrorHappenTimes, ErrorReason reason)
        {
            ITMOSMeasurePoint target = msPointList.CurrentTarget.StudyPoint;
            bool isImportantTarget = false;
            StudyPoint sp = target as StudyPoint;
            if (sp.IsControlPoint || sp.IsImportant ||
                (target.POINT_NAME == msPointList.BaseDir.POINT_NAME && this.RuningParameter.MeasurePointBuf.Exists(s => s.POINT_NAME == target.POINT_NAME)))
            {
                isImportantTarget = true;
            }
            // Example: ReSearchTime 3 with CpExtraReSearchTime 2 lets a control point fail 5 times
            // and an ordinary point 3 times.
            int maxTimes = reason == ErrorReason.NotTargetFound ? this.RuningParameter.TMOSSetting.ReSearchTime : this.RuningParameter.TMOSSetting.MaxGrossErrorOverFlowTimes;
            int allowTimes = isImportantTarget ? maxTimes + this.RuningParameter.TMOSSetting.CpExtraReSearchTime : maxTimes;
            // In skip-at-first-error mode, an ordinary target that has not been skipped yet gets
            // only 2 attempts, or 1 under a debugger, before it moves to the end of the list.
            if (this.RuningParameter.TMOSSetting.IsSkipAtFirstError && !msPointList.IsCurrentTargetBaseDir && !msPointList.CurrentTarget.IsSkipOnce)
            {
                allowTimes = Debugger.IsAttached ? 1 : 2;
            }
            if (haveErrorHappenTimes >= allowTimes)
            {
                return true;
            }
            Log(FormatHelper.GetFormatString("ErrorHappenTimesFormat", this.RuningParameter.MeasuringPoint.POINT_NAME, haveErrorHappenTimes, ErrorResonToChn.ToStringChn(reason)));
            return false;
        }
        /// <summary>
        /// Handles an ordinary target that failed too often: it is moved to the tail once in skip
        /// mode and recorded as an ErrorPoint otherwise.
        /// </summary>
        private async Task processNormalDirErrorTooManyTime(ErrorReason reason, ExecuteResult executeResult)
        {
            if (HaveDisposed)
            {
                return;
            }
            Log(FormatHelper.GetFormatString("MeasureToMuchTimeAndSkipToNextTargetFormat", ErrorResonToChn.ToStringChn(reason)));
            string pointName = this.RuningParameter.MeasuringPoint.POINT_NAME;
            OriginalData orgld = this.RuningParameter.MeasuringPoint as OriginalData;
            bool isPointError = true;
            bool isSkipOnce = false;
            bool isSkipSuccess = false;
            if (this.RuningParameter.TMOSSetting.IsSkipAtFirstError && !msPointList.CurrentTarget.IsSkipOnce)
            {
                Log(FormatHelper.GetWord("SetCrrentTargetToTailOfMeasureList"));
                isSkipSuccess = msPointList.Skip();
                isPointError = false;
                isSkipOnce = true;
            }
            // Only a target that is not skipped goes into ErrorPoints, which Measure and
            // risOnOneDirMeasureErrorOverTime then pass over for the rest of the round.
            if (isPointError)
            {
                this.RuningParameter.ErrorPoints.Add(new ErrorPoint(orgld) { ErrorDetail = executeResult, ErrorReson = reason });
            }
            risMeasureMessageChangeEvent(UIMeasureMessage.ErrorPointAdd);
            if (executeResult != ExecuteResult.GRC_OK)
            {
                WarningMsg = FormatHelper.GetFormatString("NotIgnorableErrorHappenedWhileGetSDFormat", orgld.POINT_NAME, orgld.CYC, orgld.CH, ExecuteResultToString.ToFullExplainString(executeResult));
                ErrorMsg = new ErrorMsg() { Msg = WarningMsg, Target = orgld.StudyPoint };
            }
            else
            {
                WarningMsg = FormatHelper.GetFormatString("AbormalHappenedWhileGetSDFormat", orgld.POINT_NAME, orgld.CYC, orgld.CH, ExecuteResultToString.ToFullExplainString(executeResult));
            }
            // Removes readings already stored for this point in this round, on both faces,
            // together with any partial readings, so no half-measured point is saved.
            this.RuningParameter.MeasurePointBuf.RemoveAll(p => p.POINT_NAME == pointName);
            this.RuningParameter.SdDataBuffer.Clear();
            // In skip mode, the result of moving to the tail decides whether there is a next
            // target; otherwise the list advances normally.
            bool hasNextTarget = isSkipOnce ? isSkipSuccess : msPointList.Next();
            if (hasNextTarget)
            {
                await risOnOneDirMeasureErrorOverTime().ConfigureAwait(false);
                return;
            }
            // When the failed target was the last one, the round is saved; then the cycle either
            // finishes or continues with the first target of the next round.
            await handleOneChFinish().ConfigureAwait(false);
            if (this.RuningParameter.MeasuringCH >= this.RuningParameter.TargetCH)
            {
                await DefaultHandleOnCycFinish().ConfigureAwait(false);
            }
            else
            {
                createPoint((StudyPoint)msPointList.CurrentTarget.StudyPoint);
                await MonitorEventHandler.Handle(MonitorEvent.OnTsSingleDirectionOverRunOverTimesAndPause, true).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Moves past targets already marked as errors, finishing the round or cycle when the list
        /// runs out, then sets up the next target and raises the pause event with its extra
        /// argument true.
        /// </summary>
        protected async Task risOnOneDirMeasureErrorOverTime()
        {
            if (HaveDisposed)
            {
                return;
            }
            //跳过已经记录为错误的目标
            while (this.RuningParameter.ErrorPoints.Exists(p => p.PointId == ((StudyPoint)msPointList.CurrentTarget.StudyPoint).ID))
            {
                if (!msPointList.Next())
                {
                    await handleOneChFinish().ConfigureAwait(false);
                    if (this.RuningParameter.MeasuringCH >= this.RuningParameter.TargetCH)
                    {
                        await DefaultHandleOnCycFinish().ConfigureAwait(false);
                        return;
                    }
                    // After a finished round that is not the last, the reset list is used from its
                    // first target, even if that target is in ErrorPoints.
                    break;
                }
            }
            createPoint((StudyPoint)msPointList.CurrentTarget.StudyPoint);
            await MonitorEventHandler.Handle(MonitorEvent.OnTsSingleDirectionOverRunOverTimesAndPause, true).ConfigureAwait(false);
        }
        /// <summary>
        /// Handles a base direction that failed too often: before any point of the round is stored,
        /// another control point becomes the base direction; after that, the cycle fails.
        /// </summary>
        private async Task processBaseDirErrorTooManyTime(ErrorReason reson)
        {
            if (HaveDisposed)
            {
                return;
            }
            // Partial readings are discarded before the base direction is switched.
            this.RuningParameter.ClearBuffer();
            if (this.RuningParameter.MeasurePointBuf.Count == 0)
            {
                msPointList.SetEnotherCpAsBaseDir();
                this.RuningParameter.SwitchBaseDirTime++;
                risMeasureMessageChangeEvent(UIMeasureMessage.MeasureIndexChanged);
                // With 3 control points, the fourth switch in a row means all have failed and the
                // cycle fails; a good reading in doAfterGetSd resets the switch count.
                if (this.RuningParameter.SwitchBaseDirTime > msPointList.GetAllStudyPoints().Count(t => t.IsControlPoint))
                {
                    Log(FormatHelper.GetWord("CycMeasureFailBecasuseAllControlPointMeasureFail"));
                    risMeasureMessageChangeEvent(UIMeasureMessage.OneCycFail, FormatHelper.GetWord("CycMeasureFailBecasuseAllControlPointMeasureFail"));
                    await MonitorEventHandler.Handle(MonitorEvent.OnStMsFail, FormatHelper.GetWord("CycMeasureFailBecasuseAllControlPointMeasureFail"));
                }
                else
                {
                    createPoint((StudyPoint)msPointList.CurrentTarget.StudyPoint);
                    await MonitorEventHandler.Handle(MonitorEvent.OnTsSingleDirectionOverRunOverTimesAndPause, true).ConfigureAwait(false);
                }
            }
            else
            {
                // Once points are stored, the base direction cannot change without breaking the
                // round, so the cycle's data for this round is marked void and the cycle fails.
                Log(WarningMsg = FormatHelper.GetFormatString("CurrentPeriodTerminedFormat", Station.POINT_NAME, this.RuningParameter.MeasuringCYC, msPointList.CurrentTarget.StudyPoint.POINT_NAME, ErrorResonToChn.ToStringChn(reson)));
                risMeasureMessageChangeEvent(UIMeasureMessage.BaseDirOverFlowToMuchTimes);
                Log(WarningMsg = FormatHelper.GetFormatString("DataVoidingFormat", this.RuningParameter.MeasuringCYC, this.RuningParameter.MeasuringCH));
                risMeasureMessageChangeEvent(UIMeasureMessage.OneCycFail);
                await MonitorEventHandler.Handle(MonitorEvent.OnStMsFail);
            }
        }
        /// <summary>
        /// Raised for a failure below the retry limit; the handler decides when to try again.
        /// </summary>
        protected async Task risOnOneDirMeasureError()
        {
            if (HaveDisposed)
            {
                return;
            }
            await MonitorEventHandler.Handle(MonitorEvent.OnTsSingleDirectionOverRunAndPause);
        }
        /// <summary>
        /// 半测回归零差超限处理
        /// </summary>
        private async Task doAfterHalfChRegZeroOverFlow()
        {
            // Handles a half-round closure overflow: it re-reads the angle while under the limit,
            // then re-measures the failed half round, and fails the cycle when that too is
            // repeated too often.
            if (HaveDisposed)
            {
                return;
            }
            if (IsEnableUiPauseAndGoon() && this.RuningParameter.TMOSSetting.AutoPause)
            {
                await risOnOneOverFlowAutoPause();
                return;
            }
            if (this.RuningParameter.HalfChRegZeroOverFlowTimes < this.RuningParameter.TMOSSetting.MaxGrossErrorOverFlowTimes)
            {
                Log(FormatHelper.GetFormatString("MeasureAgainWhileHalfChRegZeroOverFlowFormat", this.RuningParameter.MeasuringPoint.POINT_NAME, this.RuningParameter.HalfChRegZeroOverFlowTimes));
                await GetAngle(msPointList.CurrentTarget);
                return;
            }
            this.RuningParameter.HalfChRegZeroOverFlowTimes = 0;
            // A vertical angle below 180 marks the first face, and only readings of that face are
            // removed before that half is measured again.
            bool isPanZuo = this.RuningParameter.MeasuringPoint.Var < 180;
            if (isPanZuo)
            {
                Log(FormatHelper.GetWord("HalfLoopHarMakeZeroOverRunToManyTimesFormat1"));
                this.RuningParameter.MeasurePointBuf.RemoveAll(p => p.Var < 180);
            }
            else
            {
                Log(FormatHelper.GetWord("HalfLoopHarMakeZeroOverRunToManyTimesFormat2"));
                this.RuningParameter.MeasurePointBuf.RemoveAll(p => p.Var > 180);
            }
            // Example: with MaxGrossErrorOverFlowTimes 3, a half round may be repeated three
            // times, and the fourth overflow voids the cycle and resets the repeat count.
            if (this.RuningParameter.ReMsHalfChTimes < this.RuningParameter.TMOSSetting.MaxGrossErrorOverFlowTimes)
            {
                this.RuningParameter.ReMsHalfChTimes++;
                Log(WarningMsg = FormatHelper.GetFormatString("MeasureHalfRoundAgainFormat", this.RuningParameter.ReMsHalfChTimes));
                risMeasureMessageChangeEvent(UIMeasureMessage.HalfSetZeroOverFlow);
                // The first face restarts the whole list, while the second face restarts only the
                // reverse half, so the first-face readings kept above are reused.
                if (isPanZuo)
                {
                    msPointList.SetDefault();
                }
                else
                {
                    msPointList.SetHalfDefault();
                }
                await Measure();
            }
            else
            {
                Log(FormatHelper.GetWord("HalfLoopMeasureToManyTimes"));
                risMeasureMessageChangeEvent(UIMeasureMessage.BaseDirOverFlowToMuchTimes);
                this.RuningParameter.ReMsHalfChTimes = 0;
                Log(WarningMsg = FormatHelper.GetFormatString("DataVoidingFormat", this.RuningParameter.MeasuringCYC, this.RuningParameter.MeasuringCH));
                risMeasureMessageChangeEvent(UIMeasureMessage.OneCycFail);
                await MonitorEventHandler.Handle(MonitorEvent.OnStMsFail);
            }
        }
        /// <summary>
        /// Counts a not-found or warning error only while the instrument is connected, so a dropped
        /// link does not use up the retry limit.
        /// </summary>
        protected override async Task handleNotIgnorableError(TSComunicationManager ts, ExecuteResult er, ErrorReason ee)
        {
            if (HaveDisposed)
            {
                return;
            }
            if (ts.IsConnected)
            {
                this.RuningParameter.TargetNotFoundTimes++;
            }
            else
            {
                Log(FormatHelper.GetWord("TsIsBreak"));
            }
            bool isOverTime = await ProcessOneDirError(this.RuningParameter.TargetNotFoundTimes, ee, er).ConfigureAwait(false);
            if (isOverTime)
            {
                this.RuningParameter.TargetNotFoundTimes = 0;
            }
        }
        /// <summary>
        /// Treats an instrument warning either as a usable reading, when IgnoreSomeTsWarning is set
        /// and a point is in progress, or as a not-ignorable error with reason Warning.
        /// </summary>
        protected override async Task handleIgnorableWarning(TSComunicationManager CSS, SDdata SDdata)
        {
            if (haveClosed)
            {
                return;
            }
            // Missing reading data cannot be checked, so the single-direction error event is
            // raised instead.
            if (SDdata == null)
            {
                WarningMsg = FormatHelper.GetWord("The_error_occurred_at_ProcessIgnorableWarning_location_0");
                await risOnOneDirMeasureError();
                return;
            }
            if (this.RuningParameter.TMOSSetting.IgnoreSomeTsWarning)
            {
                if (this.RuningParameter.MeasuringPoint == null)
                {
                    WarningMsg = FormatHelper.GetWord("The_error_occurred_at_ProcessIgnorableWarning_location_0");
                    return;
                }
                Log(FormatHelper.GetWord("IgnoredAWarningOccuredWhileMeasure"));
                WarningMsg = this.RuningParameter.MeasuringPoint.POINT_NAME + " : " + FormatHelper.GetWord("IgnorableWarningHappenedWhileGetSD") + " : " + ExecuteResultToString.ToFullExplainString(SDdata.ER) + "  ";
                await doAfterGetSd(SDdata);
            }
            else
            {
                await handleNotIgnorableError(CSS, SDdata.ER, ErrorReason.Warning).ConfigureAwait(false);
            }
        }
        #endregion
        /// <summary>
        /// 处理相应的目标找不到的情况
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        protected override async Task handleOnTargetNoFound(ITS ts, ExecuteResult ex)
        {
            // Handles the error against TMOSTs, not the ts argument, so the connection check and
            // counter use the managed instrument.
            await handleNotIgnorableError(TMOSTs, ex, ErrorReason.NotTargetFound);
        }
        #region 预计下一测站可以开始测量时间

        public bool IsEnablePowerOffWhileCycTiming()
        {
            // Power-off between cycles needs CloseInstrument and enough time to the next start:
            // with PowerOffAllowInterval 10, at least 600 seconds must remain.
            if (haveClosed)
            {
                return false;
            }
            //1.必须有开关机
            if (!this.RuningParameter.TMOSSetting.CloseInstrument)
            {
                return false;
            }
            //2.自动开关机间隔要大于一个周期消耗时间
            if (GetSecondsToNewCycStart() < (this.RuningParameter.TMOSSetting.PowerOffAllowInterval) * 60)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 周期关机
        /// </summary>
        public bool IsPoffWhileCycTimming => this.RuningParameter.TMOSSetting.CloseInstrument;
        #endregion
        #region 外部通过UI展现状态
        /// <summary>
        /// Only ErrorMsg and WarningMsg changes produce UI messages; other property changes are
        /// ignored.
        /// </summary>
        private void SingleStAutoManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ErrorMsg):
                    risMeasureMessageChangeEvent(UIMeasureMessage.ErrorMsgChange);
                    break;
                case nameof(WarningMsg):
                    risMeasureMessageChangeEvent(UIMeasureMessage.WarmingMsgChange);
                    break;
            }
        }
        /// <summary>
        /// Static, so one queue serves every station manager; each item carries its manager, and
        /// messages are delivered in the order they were queued.
        /// </summary>
        private static CommonProcessLoop<(SingleStAutoManager s1, (UIMeasureMessage state, string detailMsg) s2)> processUiMsgLoop = new CommonProcessLoop<(SingleStAutoManager s1, (UIMeasureMessage state, string detailMsg) s2)>();
        #region 测量状态回调
        public event Action<BaseSingleStManager, (UIMeasureMessage state, string detailMsg)> OnMeasureMessageChangeEvent;
        protected void risMeasureMessageChangeEvent(UIMeasureMessage message, string detailMsg = "")
        {
            // The queue is started lazily by the first message from any manager.
            if (!processUiMsgLoop.IsStarted)
            {
                processUiMsgLoop.Start((item) =>
                {
                    // Messages queued before a manager closed are dropped when they come up.
                    if (item.s1.haveClosed)
                    {
                        return;
                    }
                    item.s1.OnMeasureMessageChangeEvent?.Invoke(item.s1, item.s2);
                    // The state manager is told about every state as well, so SingleStStateManager
                    // must be set before any message is queued.
                    item.s1.SingleStStateManager.NotifyStateChanged(item.s2.state);
                });
            }
            processUiMsgLoop.AddItemToProcessQueue((this, (message, detailMsg)));
        }
        public void SetMeasureMessage(UIMeasureMessage message, string detailMsg)
        {
            risMeasureMessageChangeEvent(message, detailMsg);
        }
        #endregion
        #region 监测目标更改(暂时修改任务 观测目标更改)
        protected event Action<IOriginalData> OnAddNewDataToMeasurePointBuf;
        /// <summary>
        /// Appends a finished point to the round buffer, tells the UI and any listener, and logs
        /// the time; a null record is ignored.
        /// </summary>
        protected void saveOriginalDataToBuff(IOriginalData originalData)
        {
            if (originalData == null)
            {
                return;
            }
            RuningParameter.MeasurePointBuf.Add(originalData);
            risMeasureMessageChangeEvent(UIMeasureMessage.OnePointMsFinish);
            OnAddNewDataToMeasurePointBuf?.Invoke(originalData);
            Log(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));//测量时间
        }
        /// <summary>
        /// Saves a finished round to file and database on a background task, waits for it for a
        /// limited time, then empties the round buffers; an empty round saves nothing and clears
        /// nothing.
        /// </summary>
        protected async Task SaveOneCHDataAndClearBuff()
        {
            if (RuningParameter.MeasurePointBuf.Count==0)
            {
                return;
            }
            Log(FormatHelper.GetWord("IsSavingDataToDBPleaseDonnotClose"));
            //添加数据库和主界面显示
            var orglds = new List<OriginalData>(RuningParameter.MeasurePointBuf.Count);
            // The round is copied into new lists, so clearing the buffers below does not change
            // what the background save writes.
            RuningParameter.MeasurePointBuf.ForEach(c => orglds.Add(c as OriginalData));
            var errorPoints = new List<ErrorPoint>(RuningParameter.ErrorPoints);
            // Whether the cycle record still has to be created is read now, together with the
            // cycle number, because the save runs later on another thread.
            bool isNeedAddCycInfo = !RuningParameter.IsCurrentCycAddCycInfo;
            int currentCyc = this.RuningParameter.MeasuringCYC;
            using (var cancellationToken = CancellationTokenSource.CreateLinkedTokenSource(this.delayTokenSource.Token))
            {
                // The background task cancels the linked source when it finishes, which ends the
                // polling wait below.
                System.Threading.Tasks.Task.Run(() =>
               {
                   saveOrglDatasToFile(orglds);
                   saveOrgldDatasToDb(orglds, errorPoints, isNeedAddCycInfo, currentCyc);
                   cancellationToken.Cancel();
               });
                int tryTimes = 0;
                // Polls in 10 s steps for up to about 100 s; a cancelled delay means the save
                // finished or the manager closed.
                while (tryTimes++ < 10 && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        Log(FormatHelper.GetWord("WaittingForSaveData"));
                        await System.Threading.Tasks.Task.Delay(10000, cancellationToken.Token);
                    }
                    catch { break; }
                }
                if (tryTimes >= 10)
                {
                    Log(FormatHelper.GetWord("InsertToDBTimeout"));
                }
            }
            //对测量缓存进行清空操作
            RuningParameter.MeasurePointBuf.Clear();
            // Buffers are cleared whether or not the save finished within the wait.
            RuningParameter.ErrorPoints.Clear();
            RuningParameter.SdDataBuffer.Clear();

        }

        /// <summary>
        /// Rounds coordinates to 5 decimals and time spent to 1 decimal, then stores the points,
        /// any error points and the cycle record.
        /// </summary>
        private void saveOrgldDatasToDb(List<OriginalData> orglds, List<ErrorPoint> errorPoints, bool isNeedAddCycInfo, int currentCyc)
        {
            foreach (var orgld in orglds)
            {
                orgld.N = Math.Round(orgld.N, 5);
                orgld.E = Math.Round(orgld.E, 5);
                orgld.Z = Math.Round(orgld.Z, 5);
                orgld.TimeSpent = Math.Round(orgld.TimeSpent, 1);
            }
            if (!orldBLL.AddRange(orglds))
            {
                Log(WarningMsg = FormatHelper.GetFormatString("SaveOobservationDataFailFormat", orldBLL.LastException.Message));
            }
            else
            {
                Log(FormatHelper.GetWord("FinishSavingObservationData"));
            }
            if (errorPoints.Count > 0)
            {
                ebll.AddRange(errorPoints);
            }
            // The first saved round of a cycle creates the record, spanning the earliest to the
            // latest search time; later rounds only move its end time.
            if (isNeedAddCycInfo)
            {
                AddCYCInfo(orglds.Min(t => t.SEARCH_TIME), orglds.Max(t => t.SEARCH_TIME));
                // The flag is set only if the cycle has not moved on during the background save,
                // so a new cycle still gets its own record.
                if (currentCyc == RuningParameter.MeasuringCYC)
                {
                    RuningParameter.IsCurrentCycAddCycInfo = true;
                }
            }
            else
            {
                UpdateCycInfo(orglds.Max(t => t.SEARCH_TIME));
            }
        }

        /// <summary>
        /// Backs up the round to a file named from the project and task, and logs the path and
        /// size; a failed backup is logged and the database save still runs.
        /// </summary>
        private void saveOrglDatasToFile(List<OriginalData> orglds)
        {
            var res = AfterMsOneCycHandler.BackUpToFile(CurrentProject.ProjectName, Task.TaskName, orglds);
            if (!res.IsSuccess)
            {
                Log(res.ErrorMessage);
                return;
            }
            //记录文件的大小
            FileInfo fileInfo = new FileInfo(res.Content);
            Log(FormatHelper.GetFormatString("FinishBackUpObservationDataToFileFormat", res.Content, fileInfo.Length));
        }
        #endregion
        #region 监测工具状态获取
        /// <summary>
        /// 获取点位列表
        /// </summary>
        /// <returns></returns>
        private CommonExecuteResult<List<ITMOSMeasurePoint>> GetIndexedMeasurePoints(string defaultTeam, string baseDir)
        {
            // Loads the team's points and fails when the team lookup fails or no point has a
            // reflector.
            var cerSp = new CommonExecuteResult<List<ITMOSMeasurePoint>>();
            var cer = teambll.GetModel(defaultTeam);
            if (!cer.IsSuccess)
            {
                cerSp.InnerException = cer.InnerException;
                return cerSp;
            }
            var spList = new List<ITMOSMeasurePoint>();
            cerSp.Content = spList;
            spList.AddRange(GetMeasurePoints(cer.Content));
            if (spList.Count < 1)
            {
                cerSp.InnerException = new Exception(FormatHelper.GetWord("TargetCountCannotLessThanOne"));
                return cerSp;
            }

            //设置目标点方位角和盘位角
            AngCoordCaculater.SetPointsAngleSD(spList, RuningParameter.Station, true);
            // When the task's base direction is among the points, the list is reordered to start
            // from it; otherwise the team order is kept.
            var cp = spList.Find(s => s.POINT_NAME == baseDir);
            //将测量的点(自由设站的已知方向)设置为起始的观测目标;
            if (cp != null)
            {
                var cps = BaseMsPointList.SetPointIndex(spList, cp);
                spList.Clear();
                spList.AddRange(cps);
            }
            ShowStationInfo();
            ShowMeasurePointInfo(spList);
            cerSp.IsSuccess = true;
            return cerSp;
        }
        protected void ShowMeasurePointInfo(IEnumerable<ITMOSMeasurePoint> sps)
        {
            foreach (var point in sps)
            {
                Log(FormatHelper.GetFormatString("OrientationFormat", point.POINT_NAME, point.ExpectedLHar.ToString("F4"), point.ExpectedLVar.ToString("F4"), point.Reflector.Prism_Constant));
            }
        }
        protected void ShowStationInfo()
        {
            Log(FormatHelper.GetFormatString("StationCoordFormat", this.RuningParameter.Station.POINT_NAME));
            Log("N：" + string.Format("{0:F4}", this.RuningParameter.Station.N));
            Log("E：" + string.Format("{0:F4}", this.RuningParameter.Station.E));
            Log("Z：" + string.Format("{0:F4}", this.RuningParameter.Station.Z));
            Log("H：" + string.Format("{0:F4}", this.RuningParameter.Station.STATION_HIGHT));
        }

        /// <summary>
        /// 获取剩余的点的个数
        /// 包括
        /// 1.当前测量列表中还没有测量的
        /// 2.当前测量列表中已经测量
        /// 3.失败的被移动到最后的两倍
        /// </summary>
        /// <returns></returns>
        public int GetTheRestCount()
        {
            // Targets left to measure, counting each error point twice: 10 targets with 4 measured
            // and 1 error leave 10 - (4 + 2) = 4.
            int measuredCount = RuningParameter.MeasurePointBuf.Count;
            var errorPointCount = RuningParameter.ErrorPoints.Count * 2;
            int haveMeasuredCount = measuredCount + errorPointCount;
            return msPointList.TargetsCount - haveMeasuredCount;
        }
        /// <summary>
        /// 获取原始集合的数量
        /// </summary>
        /// <returns></returns>
        public int GetMsListCount()
        {
            return msPointList.TargetsCount;
        }
        /// <summary>
        /// 获取当前测量进度
        /// </summary>
        /// <returns></returns>
        public OneCycMsProgress GetProgress()
        {
            // Fills a shared progress object that is reused on every call.
            if (haveClosed)
            {
                oneCycMsProgress.Percentage = 0;
                return oneCycMsProgress;
            }
            // Before the first target of the first round, the finish time is estimated at 30 s per
            // target per remaining round: 2 rounds of 10 targets give 600 s.
            if (msPointList.IndexOfCurrentTarget <= 0 && RuningParameter.MeasuringCH <= 0)
            {
                oneCycMsProgress.Percentage = 0;
                oneCycMsProgress.TheCycExpectFinishTime = DateTime.Now.AddSeconds((RuningParameter.TargetCH - RuningParameter.MeasuringCH) * msPointList.TargetsCount * 30);
                return oneCycMsProgress;
            }
            else if (msPointList.IndexOfCurrentTarget >= msPointList.TargetsCount - 1 && RuningParameter.MeasuringCH >= RuningParameter.TargetCH)
            {
                oneCycMsProgress.Percentage = 100;
                oneCycMsProgress.TheCycExpectFinishTime = DateTime.Now;
                return oneCycMsProgress;
            }
            // Example: 2 rounds of 10 targets, 1 round done and 4 left give 1 × 10 + (10 - 4) = 16
            // of 20, which is 80%; the remaining 4 are multiplied by the average interval of the
            // stored points.
            var alltimes = RuningParameter.TargetCH * msPointList.TargetsCount;
            var getTimes = RuningParameter.MeasuringCH;
            var complitedTimes = getTimes * msPointList.TargetsCount + (msPointList.TargetsCount - GetTheRestCount());
            var restTimes = alltimes - complitedTimes;
            TimeSpan restTime = new TimeSpan(0, 0, (int)(restTimes * GetAvgInterval(RuningParameter.MeasurePointBuf.ToArray())));
            oneCycMsProgress.Percentage = complitedTimes * 1.0 / alltimes * 100;
            oneCycMsProgress.TheCycExpectFinishTime = DateTime.Now + restTime;
            return oneCycMsProgress;
        }

        /// <summary>
        /// Logs the reason every time, an empty line when pause is allowed.
        /// </summary>
        public bool IsEnableUiPauseAndGoon()
        {
            var res = IsEnableUiPauseAndGoon(out string unAbleReson);
            Log(unAbleReson);
            return res;
        }
        /// <summary>
        /// Pause and resume from the UI are refused under a cycle time limit, interval or timing
        /// schedules, restart on no response, power-off between cycles, power-on check, or a TCP
        /// link; the first matching condition gives the reason.
        /// </summary>
        public bool IsEnableUiPauseAndGoon(out string unAbleReson)
        {
            if (HaveDisposed)
            {
                unAbleReson = FormatHelper.GetWord("TaskHasFinished");
                return false;
            }
            var tmSetting = this.RuningParameter.TMOSSetting;
            if (tmSetting.RestrictCycMsTime)
            {
                unAbleReson = FormatHelper.GetWord("RestrictCycleMeasurementTimeHasSet")+"，"+ FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            if (this.RuningParameter.DateTask.TimeTasks.Exists(t => t.StartTimeType == TimeTaskStartTime.Interval || t.StartTimeType == TimeTaskStartTime.Timing))
            {
                unAbleReson = FormatHelper.GetWord("IntervalOrTimingMeasurementHasSet") + "，"+FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            if (tmSetting.RestartCycAndInstruWhileNoResponse)
            {
                unAbleReson = FormatHelper.GetWord("RestartTheTSAfterRepeatedNoResponseHasSet") + "，" + FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            if (tmSetting.CloseInstrument)
            {
                unAbleReson = FormatHelper.GetWord("TurnOffTheTsBetweenPeriodHasSet") + "，" + FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            if (this.RuningParameter.CheckPOON)
            {
                unAbleReson = FormatHelper.GetWord("CheckTSPowerOnHasSet") + "，" + FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            if (TMOSTs != null && (TMOSTs.Instrument.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.TcpServer ||
                TMOSTs.Instrument.Connect_METHOD == AlveTix.GalrerenComunication.ConnectMethod.TcpClient))
            {
                unAbleReson = FormatHelper.GetWord("UseNetworkCommunicationModeHasSet") + "，" + FormatHelper.GetWord("MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit");
                return false;
            }
            unAbleReson = string.Empty;
            return true;
        }

        /// <summary>
        /// Preparation runs synchronously and only its result is wrapped in a completed task.
        /// </summary>
        public Task<CommonExecuteResult> ReadyAsync()
        {
            return System.Threading.Tasks.Task.FromResult(getReady());
        }
        private ITaskStateRecorder taskStateRecorder;
        /// <summary>
        /// 开始任务状态记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void BeginRecordState<T>() where T : class, ITaskStateRecorder, new()
        {
            // Schedules with a Timing entry record no state, so Resume is used only for immediate
            // and interval tasks.
            if (RuningParameter.DateTask.TimeTasks.Exists(s => s.StartTimeType == TimeTaskStartTime.Timing))
            {
                //安排监测不需要设置状态读取功能 因为外部能够直接确定记录状态
                return;
            }
            taskStateRecorder = new T();
            taskStateRecorder.BeginRecorde(this);
        }
        /// <summary>
        /// 恢复任务状态
        /// </summary>
        public CommonExecuteResult Resume(StationTaskState stationTaskState, IEnumerable<OriginalData> orglds, IEnumerable<ErrorPoint> errorPoints)
        {
            // Refuses to resume when the target count or the station no longer matches the saved
            // state, because positions in the saved list would point to other targets.
            if (msPointList.TargetsCount != stationTaskState.TeamSize)
            {
                return new CommonExecuteResult() { InnerException = new Exception(FormatHelper.GetWord("PointTeamHasChanged")) };
            }
            if (stationTaskState.StationId != Station.ID)
            {
                return new CommonExecuteResult() { InnerException = new Exception(FormatHelper.GetWord("StationHasChanged")) };
            }
            // The target list is restored first; run parameters change only after that succeeds.
            var cer = msPointList.Resume(stationTaskState.CurrentPointId, stationTaskState.IsLeftSide, stationTaskState.UsedMsMethod, orglds.Count(), errorPoints.Count());
            if (!cer.IsSuccess)
            {
                return cer;
            }
            this.RuningParameter.Resume(stationTaskState, orglds, errorPoints);
            return cer;
        }
        public void UpdateSetting(TMOS_DAL.MODEL.TMOSSetting setting)
        {
            Log(FormatHelper.GetWord("MeasurementParameteiesHasChanged"));
            this.RuningParameter.TMOSSetting = setting;
        }
        public OriginalData GetMeasuringPoint()
        {
            return this.RuningParameter.MeasuringPoint as OriginalData;
        }
        public OriginalData GetLastestOrglData()
        {
            // Locks on the buffer list itself; other writers in this class add to it without this
            // lock.
            lock (this.RuningParameter.MeasurePointBuf)
            {
                if (this.RuningParameter.MeasurePointBuf.Count > 0)
                {
                    return this.RuningParameter.MeasurePointBuf[this.RuningParameter.MeasurePointBuf.Count - 1] as OriginalData;
                }
                return null;
            }
        }
        public List<OriginalData> GetLastOrglDataBuff()
        {
            lock (this.RuningParameter.MeasurePointBuf)
            {
                return this.RuningParameter.MeasurePointBuf.Select(s => s as OriginalData).ToList();
            }
        }
        public int OrglDataBuffCount
        {
            get
            {
                lock (this.RuningParameter.MeasurePointBuf)
                {
                    return this.RuningParameter.MeasurePointBuf.Count;
                }
            }
        }
        public DateTime GetFirstDataTime
        {
            get
            {
                lock (this.RuningParameter.MeasurePointBuf)
                {
                    if (this.RuningParameter.MeasurePointBuf.Count > 0)
                    {
                        return this.RuningParameter.MeasurePointBuf[0].SEARCH_TIME;
                    }
                    // An empty buffer reports the current time as the first data time.
                    return DateTime.Now;
                }
            }
        }
        public bool IsRestrictCycTime
        {
            get { return (this.RuningParameter.TMOSSetting as TMOS_DAL.MODEL.TMOSSetting).RestrictCycMsTime; }
        }
        public int RestrictCycTime
        {
            get { return (this.RuningParameter.TMOSSetting as TMOS_DAL.MODEL.TMOSSetting).MaxCycMsTime; }
        }
        public ErrorPoint GetLastErrorPoint()
        {
            if (this.RuningParameter.ErrorPoints.Count > 0)
            {
                return this.RuningParameter.ErrorPoints[this.RuningParameter.ErrorPoints.Count - 1];
            }
            return null;
        }
        public List<Target> GetMeasureList()
        {
            return msPointList.GetMsLists();
        }
        public virtual List<ITMOSMeasurePoint> GetStudyPoints()
        {
            return new List<ITMOSMeasurePoint>(this.RuningParameter.MeasurePoints);
        }
        public StudyPoint GetStation()
        {
            return this.RuningParameter.Station;
        }
        public Target GetCurrentTarget()
        {
            return msPointList.CurrentTarget;
        }
        public string GetCurrentTimeTaskStartTime()
        {
            if (this.RuningParameter != null && this.RuningParameter.MeasuringTimeTask != null)
            {
                return this.RuningParameter.MeasuringTimeTask.START_TIME;
            }
            return string.Empty;
        }
        public int GetCurrentChCount()
        {
            if (this.RuningParameter != null && this.RuningParameter.MeasuringTimeTask != null)
            {
                return this.RuningParameter.MeasuringTimeTask.CH;
            }
            return 0;
        }
        public int GetMeasuringCyc()
        {
            return this.RuningParameter.MeasuringCYC;
        }
        public DateTask GetDateTask()
        {
            return this.RuningParameter.DateTask;
        }
        public RuningParameter GetRunningParamter()
        {
            return this.RuningParameter;
        }
        public TMOS_DAL.MODEL.TMOSSetting GetTMOSSetting()
        {
            return this.RuningParameter.TMOSSetting as TMOS_DAL.MODEL.TMOSSetting;
        }
        public string GetInstrumentName()
        {
            return TMOSTs != null ? TMOSTs.Instrument.Name : string.Empty;
        }
        /// <summary>
        /// 获取点组中的测量点并设置反射器
        /// </summary>
        protected List<StudyPoint> GetMeasurePoints(Team team)
        {
            // Points missing from the database are skipped; a reflector is found by name first,
            // then by id, and a point with neither is left out.
            var points = new List<StudyPoint>();
            foreach (var member in team.PointMembers)
            {
                if (!spBLL.GetModel(member.PointId, out StudyPoint point))
                {
                    continue;
                }
                point.IsImportant = member.IsImportant;
                if (reflectBLL.GetModel(point.ReflectorName, out TMOSReflectorDefine reflector))
                {
                    point.Reflector = reflector;
                    points.Add(point);
                }
                else if (reflectBLL.GetModel(point.ReflectorId, out reflector))
                {
                    point.Reflector = reflector;
                    points.Add(point);
                }
            }
            return points;
        }
        /// <summary>
        /// Seconds until the current time task is due; negative once it has passed.
        /// </summary>
        public long GetSecondsToNewCycStart()
        {
            return (long)(this.RuningParameter.MeasuringTimeTask.TargetExcuteTime - DateTime.Now).TotalSeconds;
        }
        public void LogHangUp()
        {
            risMeasureMessageChangeEvent(UIMeasureMessage.HangUpBy);
        }
        /// <summary>
        /// Prepares a run in order: log the settings, attach the station, build the power tools,
        /// then load the targets and the date task, stopping at the first failure.
        /// </summary>
        private CommonExecuteResult getReady()
        {
            Log(FormatHelper.GetFormatString("StartExecuteTaskFormat", Task.TaskName, DateTime.Now.ToString("yyyy/MM/dd hh: mm:ss")));

            LogConfig();
            SetRuningParameter();
            createPowerOnTool();
            CommonExecuteResult cer = MeasurePointsSetter != null ? MeasurePointsSetter.InitialMeasurePoints() : InitialMeasurePoints();
            if (!cer.IsSuccess)
            {
                return cer;
            }
            cer = DateTaskSetter != null ? DateTaskSetter.InitialDateTask(RuningParameter) : initialDateTask(RuningParameter);
            if (!cer.IsSuccess)
            {
                return cer;
            }
            return cer;
        }

        private void LogConfig()
        {
            // Casts the instrument to the concrete Instrument type to read its power control and
            // protect cover settings.
            var ins = (Instrument)TMOSTs.Instrument;
            Log(FormatHelper.GetWord("AutoRunTaskFormat", Task.AutoRun ? FormatHelper.GetWord("Yes") : FormatHelper.GetWord("No")));
            Log(FormatHelper.GetWord("Enable_power_control_format", ins.PowerControl ? FormatHelper.GetWord("Yes") : FormatHelper.GetWord("No"), ins.PowerControl && TMOSTs.PowerControl != null ? ins.PowerControlName : FormatHelper.GetWord("Empty")));
            Log(FormatHelper.GetWord("ProtectCoverEnableFormat", ins.IsUseProtectCover ? FormatHelper.GetWord("Yes") : FormatHelper.GetWord("No"), ins.IsUseProtectCover && TMOSTs.ProtectCover != null ? TMOSTs.ProtectCover.Alias : FormatHelper.GetWord("Empty")));
            Log(FormatHelper.GetWord("Periodic_inspection_of_startup_fomrat", this.RuningParameter.TMOSSetting.CheckPOON ? FormatHelper.GetWord("Yes") : FormatHelper.GetWord("No")));
            Log(FormatHelper.GetWord("AutoUploadFormat", Task.AutoUpLoadToPlatform ? FormatHelper.GetWord("Yes") : FormatHelper.GetWord("No")));
        }
        /// <summary>
        /// Loads the indexed points into the run parameters and gives them to the target list,
        /// which then holds this round order.
        /// </summary>
        private CommonExecuteResult InitialMeasurePoints()
        {
            CommonExecuteResult<List<ITMOSMeasurePoint>> cer = GetIndexedMeasurePoints(Task.DefaultTeam, Task.BaseDir);
            if (!cer.IsSuccess)
            {
                return cer;
            }
            RuningParameter.MeasurePoints.AddRange(cer.Content);
            msPointList.Initial(RuningParameter.MeasurePoints);
            return cer;
        }

        protected CommonExecuteResult initialDateTask(RuningParameter runingParameter)
        {
            // A one-cycle task gets a single immediate time task with the task's round count,
            // instead of a stored schedule.
            if (Task.IsMeasureOneCyc)
            {
                runingParameter.DateTask = new DateTask();
                runingParameter.DateTask.TimeTasks.Add(new TimeTask() { StartTimeType = TimeTaskStartTime.Immediate, CH = Task.ChCount });
                return CommonExecuteResult.Success;
            }
            var cer = new CommonExecuteResult();
            // A task with more than one cycle needs a named date task loaded from the project
            // database.
            if (string.IsNullOrEmpty(Task.DateTaskName))
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("Time_setting_must_be_selected"));
                return cer;
            }
            dateTask_BLL bll = new dateTask_BLL(CurrentProject.DBName);
            bll.MsgBroadCast = (msg, sender) =>
            {
                Log(msg);
            };
            if (!bll.GetModel(Task.DateTaskName, out DateTask dtask))
            {
                cer.InnerException = bll.LastException;
                return cer;
            }
            else
            {
                runingParameter.DateTask = dtask;
                cer.IsSuccess = true;
                return cer;
            }
        }

        /// <summary>
        /// 设置运行情况参数
        /// </summary>
        protected void SetRuningParameter()
        {
            this.RuningParameter.Station = this.Station;
        }

        /// <summary>
        /// 测站所在的温度和气压参数
        /// </summary>
        protected TsControlor.Model.TempPressure TempPressure { get; set; }

        protected WindSpeed WindSpeed { get; set; }
        #endregion
        #region 保存周期信息相关
        private void UpdateCycInfo(DateTime endTime)
        {
            RuningParameter.CycInfo.EndTime = endTime;
            cycInfoBLL.Update(Task.ID, RuningParameter.MeasuringCYC, RuningParameter.Station.ID, RuningParameter.CycInfo);
        }

        /// <summary>
        /// Builds the cycle record from the station, instrument, tilt, temperature and the given
        /// time span, then inserts it or updates an existing one for the same task, cycle and
        /// station.
        /// </summary>
        private void AddCYCInfo(DateTime startTime, DateTime endTime)
        {
            RuningParameter.CycInfo = new StInfo()
            {
                STATION_NAME = RuningParameter.Station.POINT_NAME,
                N = RuningParameter.Station.N,
                E = RuningParameter.Station.E,
                Z = RuningParameter.Station.Z,
                STATION_HIGHT = RuningParameter.Station.STATION_HIGHT,
                BACKSIGNT_NAME = RuningParameter.Station.BACKSIGNT_NAME,
                BACKSIGNT_ANGLE = FormatHelper.ParseAngleToDegree(RuningParameter.Station.BACKSIGNT_ANGLE),
                Remark = RuningParameter.Station.REMARK,
                TsName = TMOSTs.TsName,
                BackSightId = RuningParameter.Station.BackSightId,
                Time = startTime,
                StartTime = startTime,
                EndTime = endTime,
                InstrumentType = TMOSTs.Instrument.InstrumentType,
                CYC = RuningParameter.MeasuringCYC,
                TaskId = Task.ID,
                PointId = RuningParameter.Station.ID,
                DirMethod = RuningParameter.Station.DirMethod,
                ResectionRecordId = RuningParameter.Station.ResectionRecordId,
                CrossIncline = this.CrossIncline * 60,
                LengthIncline = this.LengthIncline * 60,
                InstrumentId = TS.Ts.InstrumentID
            };
            // Temperature and pressure are added only when AutoSetTempAndPress obtained them.
            if (TempPressure != null)
            {
                RuningParameter.CycInfo.Temperature = TempPressure.Temperature;
                RuningParameter.CycInfo.Pressure = TempPressure.Pressure;
            }

            //后视坐标
            var bs = (StudyPoint)RuningParameter.MeasurePoints.Find(s => ((StudyPoint)s).ID == RuningParameter.CycInfo.BackSightId);
            // The backsight point is taken from the loaded targets, then from the database; if
            // neither has it, the backsight coordinates are left unset.
            if (bs != null ||
                spBLL.GetModel(RuningParameter.CycInfo.BackSightId, out bs))
            {
                RuningParameter.CycInfo.BackSightTargetHeight = bs.TargetHeight;
                RuningParameter.CycInfo.BackSightN = bs.N;
                RuningParameter.CycInfo.BackSightE = bs.E;
                RuningParameter.CycInfo.BackSightZ = bs.Z;
            }
            if (!cycInfoBLL.Exist(Task.ID, RuningParameter.MeasuringCYC, RuningParameter.Station.ID))
            {
                cycInfoBLL.Add(RuningParameter.CycInfo);
            }
            else
            {
                cycInfoBLL.Update(Task.ID, RuningParameter.MeasuringCYC, RuningParameter.Station.ID, RuningParameter.CycInfo);
            }
        }
        #endregion
        #region 任务结束后的回收和释放工作
        /// <summary>
        /// 是否已经释放
        /// </summary>
        private volatile bool haveClosed = false;
        /// <summary>
        /// 关闭管理器
        /// </summary>
        public override async Task Close(bool isTsShared)
        {
            // Timers are stopped before the base close, so no loop raises an event while the
            // instrument is being released.
            DesposeAllTimer();
            await base.Close(isTsShared);
        }
        #endregion
        CancelableOperation waitPoffWhileInstrumentNoRespone = null;

        /// <summary>
        /// Runs once; haveClosed blocks repeats and also makes later UI messages and cycle checks
        /// stop.
        /// </summary>
        private void BaseSingleStManager_OnClosing(BaseSingleStManager sender)
        {
            if (haveClosed)
            {
                return;
            }
            haveClosed = true;
            // Detaches both instrument callbacks, so a shared instrument stops calling into this
            // manager.
            if (TMOSTs != null && TMOSTs.CommunicationModule != null)
            {
                TMOSTs.CommunicationModule.OnFinishTestHeartBreak = null;
                TMOSTs.CommunicationModule.HeartBeatNoResponeCallBack = null;
            }
            DesposeAllTimer();
        }
        public TMOS_BLL.Model.TMOSTS TMOSTs { get; private set; }

        private readonly OneCycMsProgress oneCycMsProgress = new OneCycMsProgress();
        #endregion
        #region 超时后进入保护程序以及数据库自动更新工作
        /// <summary>
        /// Logs the new base direction and the new order after the target list is reordered.
        /// </summary>
        private void msPointList_ReOrderMsListEvent(List<Target> msStudyPoints)
        {
            Log(FormatHelper.GetFormatString("ResetAsBaseDirFormat", this.msPointList.BaseDir.POINT_NAME));
            var tList = new List<string>() { FormatHelper.GetWord("Empty") };
            foreach (var t in msStudyPoints)
            {
                tList.Add(t.PointName);
            }
            Log(FormatHelper.GetFormatString("MeasurementSequenceFormat", string.Join("\r\n", tList)));
        }
        /// <summary>
        /// 外部了解仪器状态
        /// </summary>
        /// <returns></returns>
        public TsControlor.Model.BaseInstrument GetInstrument()
        {
            return this.TMOSTs.Instrument;
        }

        /// <summary>
        /// Keeps the run parameters pointing at the target that msPointList has just selected.
        /// </summary>
        private void msPointList_CurrentTargetChangeEvent(StudyPoint Target)
        {
            RuningParameter.Target = Target;
        }
        #region 优化质量回调
        /// <summary>
        /// Set from the state manager in CycTimingStart; null until then, so no notices are sent.
        /// </summary>
        private Action<ChQualityOverFlowArgs> OnNotifyOneStOneChQualityOverFlow { get; set; }
        private Action<PointReadingDiffOverFlowArgs> OnNotifyPointReadingDiffOverFlow { get; set; }
        #endregion
        #region 测量项历程任务检索和指定
        /// <summary>
        /// Time task added by InsertTimeTask; findStartTime removes it from the schedule on its
        /// next search.
        /// </summary>
        private TimeTask timeTaskFromSetter { get; set; }
        public event Action<SingleStAutoManager, DateTask> OnDateTaskReset;
        /// <summary>
        /// 结束后的动作完成者
        /// </summary>
        public IOneStFinishTimeTaskProcesser OneStFinishTimeTaskProcesser { get; set; }
        #endregion
        #region 试验测量
        /// <summary>
        /// Runs a trial: it measures the current target, waits 3 s, then sets the round count to
        /// int.MaxValue so the next Measure call takes the cycle-finish path.
        /// </summary>
        public async Task Test()
        {
            stopCycTimer();
            await MonitorEventHandler.Handle(MonitorEvent.ReplyComandForSearch);
            await Measure();
            Log(FormatHelper.GetWord("Simulated_measurement_completed_in_3_seconds"));
            try { await System.Threading.Tasks.Task.Delay(3000, delayTokenSource.Token).ConfigureAwait(false); } catch { return; }

            this.RuningParameter.MeasuringCH = int.MaxValue;
            await Measure();
        }
        #endregion
        /// <summary>
        /// Picks the next time task from the schedule, passing the last cycle's duration, and
        /// reports it to the UI.
        /// </summary>
        protected bool findStartTime(RuningParameter runingParameter)
        {
            //如果是定时或者安排测量模式，首次找到之后，需要从历程中移除
            if (timeTaskFromSetter != null)
            {
                // An inserted task is removed before the search, so it is used for one cycle only,
                // and listeners get the updated schedule.
                runingParameter.DateTask.TimeTasks.Remove(timeTaskFromSetter);
                timeTaskFromSetter = null;
                OnDateTaskReset?.Invoke(this, runingParameter.DateTask);
            }
            if (runingParameter.DateTask.FindStartTime(out TimeTask tm, out int peroid, runingParameter.CycInfo?.PeroidTimeConsume ?? 0))
            {
                runingParameter.MeasuringTimeTask = tm;
                risMeasureMessageChangeEvent(UIMeasureMessage.MeasuringTimeTaskChange);
                return true;
            }
            return false;
        }

        public bool InsertTimeTask(int chCount)
        {
            return insertTimeTask(RuningParameter, chCount);
        }

        private bool insertTimeTask(RuningParameter runingParameter, int chCount)
        {
            Log(FormatHelper.GetWord("TaskControllerMeasureRoundsRightNowFormat", chCount));
            // Requires at least one whole minute before the next scheduled start: 119 s gives 1
            // and is allowed, while 45 s gives 0 and is refused.
            var dateSpan = GetSecondsToNewCycStart() / 60;
            if (dateSpan < 1)
            {
                Log(FormatHelper.GetFormatString("ProhibitSettingTimeFormat", dateSpan.ToString("00")));
                return false;
            }
            timeTaskFromSetter = runingParameter.InsertTimeTask(chCount);
            Log(FormatHelper.GetWord("Start_measuring_round_format", chCount));
            OnDateTaskReset?.Invoke(this, runingParameter.DateTask);
            risMeasureMessageChangeEvent(UIMeasureMessage.MeasuringTimeTaskChange);
            return true;
        }

        /// <summary>
        /// Creates the record for the target about to be measured, stamped with the current cycle,
        /// round, station and task, and makes it MeasuringPoint.
        /// </summary>
        protected virtual OriginalData createPoint(StudyPoint targetPoint)
        {
            Log(FormatHelper.GetFormatString("MeaurePointSignFormat", targetPoint.POINT_NAME));
            // A vertical angle below 180 gives face Normal and anything else gives Reverse.
            OriginalData orgl = new OriginalData()
            {
                POINT_NAME = targetPoint.POINT_NAME,
                PointId = targetPoint.ID,
                TargetHeight = targetPoint.TargetHeight,
                SEARCH_TIME = DateTime.Now,
                CYC = RuningParameter.MeasuringCYC,
                StationName = RuningParameter.Station.POINT_NAME,
                StationId = RuningParameter.Station.ID,
                CH = RuningParameter.MeasuringCH,
                TaskId = Task.ID,
                Face = msPointList.CurrentTarget.Var < 180 ? TsControlor.CMD.TMC_FACE.Normal : TsControlor.CMD.TMC_FACE.Reverse,
                StudyPoint = targetPoint
            };
            RuningParameter.MeasuringPoint = orgl;
            return orgl;
        }
        #endregion
    }
}

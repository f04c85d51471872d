/*
 * Runs an unattended learning session for one instrument at one station. It first sets the
 * reflector, then has the instrument scan the configured horizontal and vertical ranges, saving
 * each found direction as an angle-only study point. When the scan ends, it turns to each such
 * point in turn, measures its distance and saves the result. Each step is started from the
 * previous step's instrument callback rather than from a loop. StudyPoints and MeasuringPoint
 * carry the state between these callbacks, and Stop masks further signals and halts the
 * instrument.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControl.Manager;
using TsControlor;
using TsControlor.Manager;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 自动学习
    /// </summary>
    public class AutoStudyBLL : MsgBroadcaster
    {
        /// <summary>
        /// 学习仪器
        /// </summary>
        readonly TSComunicationManager SelectCss;
        /// <summary>
        /// 学习测站
        /// </summary>
        public readonly StudyPoint UsingStation;
        /// <summary>
        /// 水平角范围
        /// </summary>
        public double StartHar { get; set; } = 0;
        /// <summary>
        /// 竖直角范围
        /// </summary>
        public double StartVar { get; set; } = 45;
        /// <summary>
        /// 水平角范围
        /// </summary>
        public double FinishHar { get; set; } = 359.99999;
        /// <summary>
        /// 竖直角范围
        /// </summary>
        public double FinishVar { get; set; } = 115;

        /// <summary>
        /// 测回
        /// </summary>
        public int GetSdTimes { get; set; } = 2;

        /// <summary>
        /// 水平角重复超限
        /// </summary>
        public int HarReadingDiff { get; set; } = 5;
        /// <summary>
        /// 竖直角重复超限
        /// </summary>
        public int VarReadingDiff { get; set; } = 5;
        /// <summary>
        /// 测距重复超限
        /// </summary>
        public int SdReadingDiff { get; set; } = 5;
        /// <summary>
        /// Creates a study point for each found direction and later stores its measured distance;
        /// when AddNew returns null, that direction is dropped.
        /// </summary>
        IStudySaver StudySaver;
        private readonly TMOSReflectorDefine UsingReflector;
        /// <summary>
        /// The distance parameters are built here, while the tolerance properties still hold their
        /// defaults; measureNoSdStudyPoint copies the current values into them again before each
        /// point.
        /// </summary>
        public AutoStudyBLL(TMOSProject project, TSComunicationManager selectCss, StudyPoint station, TMOSReflectorDefine usingReflector, IStudySaver studySaver)
        {
            SelectCss = selectCss;
            UsingStation = station;
            UsingReflector = usingReflector;
            AutoStudyGetSdParmeter = GetAutoStudyGetSdParmeter(project);
            StudySaver = studySaver;
        }
        /// <summary>
        /// Set once by Stop and never cleared here, so a second Stop call does nothing.
        /// </summary>
        bool haveStop = false;
        /// <summary>
        /// 停止自动学习
        /// </summary>
        public void Stop()
        {
            if (haveStop)
                return;
            haveStop = true;
            // Clearing this makes any reflector callback that arrives after stopping return
            // without starting the scan.
            waitingReflector = false;
            SelectCss.MaskSignal();
            SelectCss.StopMeasureAndMotor();
        }
        DateTime startAutoStudyTime { get; set; }
        /// <summary>
        /// True only between the reflector request and the first success, timeout or abnormal
        /// callback; each handler clears it, so at most one of them acts per request.
        /// </summary>
        bool waitingReflector = false;
        public void AutoStudy(TMOSProject project)
        {
            // The handlers replace those of an earlier run and act only while a reflector change
            // requested here is pending.
            SelectCss.DoAfterSetReflectorSuccess = (css) =>
            {
                if (!waitingReflector)
                    return;
                waitingReflector = false;
                AutoStudy(project, css);
            };
            SelectCss.DoAfterSetReflectorTimeOut = (css) =>
            {
                if (!waitingReflector)
                    return;
                waitingReflector = false;
                risMsgBroadCast(FormatHelper.GetWord("SetReflectorTimeOut"));
            };
            SelectCss.DoAfterSetReflectorAbnormal = (css, er) =>
            {
                if (!waitingReflector)
                    return;
                waitingReflector = false;
                risMsgBroadCast(FormatHelper.GetFormatString("SetReflectorAbormalFormat", TsControlor.CMD.ExecuteResultToString.ToFullExplainString(er)));
            };
            // Set before SetReflector so that a callback raised during the call is not ignored.
            waitingReflector = true;
            var res = SelectCss.SetReflector(UsingReflector, true,true);
            if (res.IsSuccess == false)
            {
                // A request that fails at once raises no callback, so the wait is cancelled here.
                waitingReflector = false;
                risMsgBroadCast(FormatHelper.GetFormatString("OperationFailFormat", res.ErrorMessage));
                return;
            }
            // Reference for the elapsed time shown in the progress text of both the scan and the
            // measuring phase.
            startAutoStudyTime = DateTime.Now;
        }
        private void AutoStudy(TMOSProject project, TSComunicationManager css)
        {
            // With the defaults, the scan covers horizontal 0 to 359.99999 and vertical 45 to 115.
            AutoStudyParmeter autoStudyParmeter = new AutoStudyParmeter()
            {
                StartVar = StartVar,
                FinishVar = FinishVar,
                StartHar = StartHar,
                FinishHar = FinishHar,
                OnFinish = (ts, par) =>
                {
                    measureNoSdStudyPoint(ts);
                },
                OnGetPosition = (ts, pos) => OnGetPosition(project, ts, pos),
                OnProcessChange = (ts, max, value) =>
                {
                    // The instrument's max and value are replaced by the vertical span. With the
                    // defaults max is 70: a value of 80 becomes 35, 45 becomes 0 and then 1, and
                    // 115 becomes 70 and is clamped to 69, so the bar is never empty or full while
                    // scanning.
                    max = (int)(FinishVar - StartVar);
                    value = Math.Abs((int)(value - StartVar));
                    if (value <= 0)
                        value += 1;
                    if (max <= value)
                        value = max - 1;
                    risDisProcess(max, value
                        , string.Format(FormatHelper.GetWord("Automatically_searching_format"), DateTime.Now - startAutoStudyTime));
                },
                OnSendCmdFail = (ts) =>
                {
                    risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
                    risMsgBroadCast(FormatHelper.GetWord("Communication_interruption_automatic_learning_ends"));
                },

            };
            // Only the start of the scan is checked here; its results arrive through the callbacks
            // above.
            var res = css.AutoStudy(autoStudyParmeter);
            if (!res.IsSuccess)
                risMsgBroadCast(FormatHelper.GetWord("Communication_exception_please_try_again_later"));
        }
        private void OnGetPosition(TMOSProject project, TSComunicationManager ts, AngleData angle)
        {
            // The point is kept in StudyPoints only when AddNew returns a record, and it is marked
            // as having angles only.
            StudyPoint study = StudySaver.AddNew(project, UsingStation, angle);

            if (study == null)
                return;
            study.OnlyAngleUseful = true;
            StudyPoints.Add(study);
        }
        List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();
        StudyPoint MeasuringPoint { get; set; }

        /// <summary>
        /// Measures the next point that still has angles only. Every callback of the previous point
        /// calls this again, so each call handles one point, and the chain ends when no flagged
        /// point is left or a save fails.
        /// </summary>
        void measureNoSdStudyPoint(TSComunicationManager ts)
        {
            // Copies the current limits, since the properties may have changed after the
            // constructor built this parameter object.
            AutoStudyGetSdParmeter.CheckReadingDiffParam.GetSdRepeatTime = GetSdTimes;
            AutoStudyGetSdParmeter.CheckReadingDiffParam.HarReadingDiff = HarReadingDiff;
            AutoStudyGetSdParmeter.CheckReadingDiffParam.VarReadingDiff = VarReadingDiff;
            AutoStudyGetSdParmeter.CheckReadingDiffParam.SdReadingDiff = SdReadingDiff;
            // A point leaves this list only when its flag is cleared by a saved distance or a
            // measuring error; a point whose turn fails keeps its flag and is picked again.
            List<StudyPoint> needTurnPoints = StudyPoints.Where(s=> s.OnlyAngleUseful).ToList();
            if (needTurnPoints.Count == 0)
            {
                // Nothing is left to measure: stop the instrument, reset the bar and report the
                // end of learning.
                ts.StopMeasureAndMotor();
                ts.MaskSignal();
                risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
                risMsgBroadCast(FormatHelper.GetWord("EndAutoStudy"));
                return;
            }
            // With a single point the maximum is 2, so that the value 1 does not show a full bar.
            int progressMax = needTurnPoints.Count == 1 ? 2 : needTurnPoints.Count;
            risDisProcess(progressMax, 1
                , string.Format(FormatHelper.GetWord("StudyPointIngTotal7CBE6D4BFormat"), DateTime.Now - startAutoStudyTime));


            // Handlers are reassigned on every call. A failed turn retries, and a finished turn
            // starts the single-face distance measurement, whose result returns through
            // AutoStudyGetSdParmeter.
            ts.DoAfterTurnPositionAbnormal = (css, er) =>
            {
                measureNoSdStudyPoint(ts);
            };
            ts.DoAfterTurningTimeOut = (css) =>
            {
                measureNoSdStudyPoint(ts);
            };
            ts.DoAfterFinishTurning = (css) =>
            {
                css.GetSingleFaceSdDatas(UsingReflector, AutoStudyGetSdParmeter);
            };
            // The first flagged point is always taken, because points already measured have their
            // flag cleared.
            MeasuringPoint = needTurnPoints[0];

            var res = ts.TurnPosition(
                FormatHelper.ParseAngleToDegree(MeasuringPoint.orglHar),
                FormatHelper.ParseAngleToDegree(MeasuringPoint.orglVar), true);
            if (!res.IsSuccess)
            {
                risMsgBroadCast(FormatHelper.GetWord("Communication_exception_please_try_again_later"));
                return;
            }
        }
        /// <summary>
        /// Shared by every point of the run; its callbacks update MeasuringPoint and then continue
        /// with the next point.
        /// </summary>
        GetSdParmeter<SigleFaceSdResult> AutoStudyGetSdParmeter;
        private GetSdParmeter<SigleFaceSdResult> GetAutoStudyGetSdParmeter(TMOSProject project)
        {
            GetSdParmeter<SigleFaceSdResult> res = new GetSdParmeter<SigleFaceSdResult>(true)
            {
                GetSdDataCallBack = (c, avgsd) =>
                {
                    // A measured point becomes a full study point: its flag is cleared, its target
                    // height is set to 0 and it is not a control point, then it is saved with the
                    // averaged distance.
                    if (MeasuringPoint != null)
                    {
                        MeasuringPoint.OnlyAngleUseful = false;
                        MeasuringPoint.TargetHeight = 0;
                        MeasuringPoint.IsControlPoint = false;
                        // A failed save ends learning without continuing the chain.
                        if (!StudySaver.Update(project, MeasuringPoint, avgsd.AvgSdData))
                        {
                            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
                            risMsgBroadCast(FormatHelper.GetWord("Database_storage_error_automatic_learning_ends"));
                            return;
                        }
                    }
                    measureNoSdStudyPoint(c);
                },
                NotIgnorableErrorCallBack = (c, er) =>
                {
                    // Any error other than an unhandled turning error drops the point from further
                    // measuring; after an unhandled turning error the point stays flagged and is
                    // tried again.
                    if (er.ResultCode != SdErrorCode.UnHandleTurningError)
                    {
                        if (MeasuringPoint != null)
                        {
                            MeasuringPoint.OnlyAngleUseful = false;
                        }
                    }
                    measureNoSdStudyPoint(c);
                }
            };
            // These copies hold the property values at construction time.
            res.CheckReadingDiffParam.GetSdRepeatTime = GetSdTimes;
            res.CheckReadingDiffParam.HarReadingDiff = HarReadingDiff;
            res.CheckReadingDiffParam.VarReadingDiff = VarReadingDiff;
            res.CheckReadingDiffParam.SdReadingDiff = SdReadingDiff;
            return res;
        }
    }
}

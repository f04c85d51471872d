/*
 * Measures again the points stored as ErrorPoint records for cycle CYC of this task and station
 * that are not yet flagged IsBc. It plugs itself into the base automatic manager as the
 * cycle-index, start-time, measure-point, date-task and one-direction-error handler.
 * InitialDateTask builds a single immediate TimeTask, InitialMeasurePoints loads the points, and
 * FindStartTime starts the cycle once. As buffered readings arrive, a point's data are saved and
 * its error record is flagged IsBc, so later runs skip it.
 */
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    public class SingleStBcManager : SingleStAutoManager, ICycIndexSetter, ICycStartTimeSetter, IMeasurePointsSetter, IDateTaskSetter, IProcessOneDirError
    {
        /// <summary>
        /// Error records loaded by InitialMeasurePoints; they are looked up by point name when data
        /// for a point arrive.
        /// </summary>
        private readonly List<ErrorPoint> errorPoints = new List<ErrorPoint>();
        public int CYC { get; set; }
        private ErrorPointBLL errorPointBLL;
        /// <summary>
        /// Registers this instance for every setter role and subscribes to buffer additions, so the
        /// base manager's cycle uses the logic below instead of normal scheduling.
        /// </summary>
        public SingleStBcManager(int cyc, TMOSTS css, StudyPoint station, TMOSTask task, TMOSProject project, TMOSSetting TMOSSetting) : base(css, station, task, project, TMOSSetting)
        {
            errorPointBLL = new ErrorPointBLL(CurrentProject.DBName) { MsgBroadCast = (msg, s) => Log(msg) };

            CYC = cyc;
            this.CycIndexSetter = this;
            this.CycStartTimeSetter = this;
            this.MeasurePointsSetter = this;
            DateTaskSetter = this;
            OneDirErrorProcesser = this;

            orldBLL = new BcOrgldBLL(project.DBName) { MsgBroadCast = (msg, s) => Log(msg) };
            ebll = new BcErrordBLL(project.DBName) { MsgBroadCast = (msg, s) => Log(msg) };

            OnAddNewDataToMeasurePointBuf += SingleStBcManager_OnAddNewDataToMeasurePointBuf;
        }

        private void SingleStBcManager_OnAddNewDataToMeasurePointBuf(IOriginalData obj)
        {
            // Does nothing while obj.Var is below 180, which leaves the point's readings in the
            // buffer.
            if (obj.Var < 180)
                return;
            // Moves every buffered record for this point name into orldBLL and then removes them
            // from the buffer, so they are saved only once.
            orldBLL.AddRange(RuningParameter.MeasurePointBuf.Where(s => s.POINT_NAME == obj.POINT_NAME)
                     .Select(s => s as OriginalData).ToList());
            RuningParameter.MeasurePointBuf.RemoveAll(s => s.POINT_NAME == obj.POINT_NAME);
            var targetEroPt = errorPoints.Find(s => s.POINT_NAME == obj.POINT_NAME);
            if (targetEroPt != null)
            {
                // Flagging IsBc and saving it excludes the point from the IsBc == false query in
                // later InitialMeasurePoints calls.
                targetEroPt.IsBc = true;
                this.errorPointBLL.Update(targetEroPt);
            }
        }

        /// <summary>
        /// Uses only the first TimeTask, which InitialDateTask created, so DateTask must hold at
        /// least one. HaveMsToday makes the cycle start only once: it targets now + 5 s, starts the
        /// timer and returns true; later calls return false.
        /// </summary>
        public bool FindStartTime(RuningParameter runingParameter)
        {
            var tt = RuningParameter.DateTask.TimeTasks[0];
            if (tt.HaveMsToday)
                return false;
            tt.HaveMsToday = true;
            RuningParameter.MeasuringTimeTask = tt;
            tt.TargetExcuteTime = DateTime.Now.AddSeconds(5);

            startCycTimer();

            return true;
        }

        public CommonExecuteResult InitialMeasurePoints()
        {
            CommonExecuteResult CPRes = new CommonExecuteResult();
            var StudyPointBLL = new StudyPointBLL(CurrentProject.DBName) { MsgBroadCast = (msg, s) => Log(msg) };
            // On a query failure the result carries LastException, with IsSuccess left false.
            if (!this.errorPointBLL.List(s => s.CYC == CYC && s.TaskId == Task.ID && s.StationId == Station.ID && s.IsBc == false,
                out List<ErrorPoint> points))
            {
                CPRes.InnerException = this.errorPointBLL.LastException;
                return CPRes;
            }
            errorPoints.AddRange(points);
            List<StudyPoint> targets = new List<StudyPoint>();
            foreach (var item in errorPoints)
            {
                // Points whose StudyPoint or reflector can't be found are skipped silently.
                // IsImportant is forced false, so ProcessOneDirError grants the extra retries only
                // to control points.
                if (StudyPointBLL.GetModel(s => s.ID == item.PointId, out StudyPoint model))
                {
                    if (reflectBLL.GetModel(model.ReflectorName, out TMOSReflectorDefine r))
                    {
                        model.Reflector = r;
                        model.IsImportant = false;
                        targets.Add(model);
                    }

                }
            }

            // Fails when no error record could be resolved to a measurable point.
            if (targets.Count < 1)
            {
                CPRes.InnerException = new Exception(FormatHelper.GetWord("No_missed_measure_records"));
                return CPRes;
            }
            // Sets each target's angles and distance from the station before the targets become
            // the cycle's measure points.
            AngCoordCaculater.SetPointsAngleSD(targets, RuningParameter.Station, true);

            RuningParameter.MeasurePoints.AddRange(targets);

            ShowStationInfo();
            ShowMeasurePointInfo(targets);
            msPointList.Method = MsMethod.CH;
            msPointList.Initial(RuningParameter.MeasurePoints);
            CPRes.IsSuccess = true;
            return CPRes;
        }

        public void SetCycIndexBeforeCycStart(RuningParameter runingParameter)
        {
            runingParameter.MeasuringCYC = CYC;
        }

        public CommonExecuteResult InitialDateTask(RuningParameter runingParameter)
        {
            var res = new CommonExecuteResult();
            var orgbll = new OriginalDataBLL(CurrentProject.DBName);
            // Finds the highest CH stored for this cycle, task and station; the new TimeTask uses
            // the next one. For example, stored CH 1..3 gives CH 4, started immediately.
            if (!orgbll.Max(s => s.CH, s => s.CYC == CYC && s.TaskId == Task.ID && s.StationId == Station.ID,
                 out int ch))
            {
                res.InnerException = orgbll.LastException;
                return res;
            }
            runingParameter.DateTask = new DateTask();
            runingParameter.DateTask.TimeTasks.Add(new TimeTask() { CH = ch + 1, StartTimeType = AlveTix.OtherModel.TimeTaskStartTime.Immediate });
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Returns false when the same point is to be tried again (or the run is paused), and true
        /// when the point has been given up and the manager has moved to the next target.
        /// </summary>
        public async Task<bool> ProcessOneDirError(int OneDirOverFlowTimes, ErrorReason reson, TsControlor.CMD.ExecuteResult SR)
        {
            TMOSTs.MaskSignal();
            // With UI pause enabled and AutoPause set, pausing happens before any counting.
            if (IsEnableUiPauseAndGoon() && RuningParameter.TMOSSetting.AutoPause)
            {
                await risOnOneOverFlowAutoPause();
                return false;
            }
            // NotTargetFound counts against ReSearchTime and other reasons against
            // MaxGrossErrorOverFlowTimes. Control or important points get CpExtraReSearchTime
            // more. For example, ReSearchTime 3 plus an extra 2 gives 5 for a control point, so a
            // fourth failure is still retried.
            var timeThreshold = reson == ErrorReason.NotTargetFound ? RuningParameter.TMOSSetting.ReSearchTime : RuningParameter.TMOSSetting.MaxGrossErrorOverFlowTimes;
            var target = msPointList.CurrentTarget.StudyPoint;
            int maxOverFlowTime = (target as StudyPoint).IsControlPoint || (target as StudyPoint).IsImportant ? timeThreshold + RuningParameter.TMOSSetting.CpExtraReSearchTime : timeThreshold;
            if (OneDirOverFlowTimes < maxOverFlowTime)
            {
                Log(string.Format(FormatHelper.GetWord("MeasureReCountFormat"), RuningParameter.MeasuringPoint.POINT_NAME,
                    ErrorResonToChn.ToStringChn(reson), OneDirOverFlowTimes));
                await risOnOneDirMeasureError();
                return false;
            }
            Log(ErrorResonToChn.ToStringChn(reson) + FormatHelper.GetWord("Too_many_times_jump_to_the_next_point"));
            var orgld = RuningParameter.MeasuringPoint as OriginalData;
            // When the instrument reported an error, the warning explains the instrument result;
            // otherwise it names the reason.
            if (SR != TsControlor.CMD.ExecuteResult.NoErr)
                WarningMsg = string.Format(FormatHelper.GetWord("MeasureDistanceAtTheRoundOfPeroidFormat"), orgld.CYC, orgld.CH, orgld.POINT_NAME,
                   TsControlor.CMD.ExecuteResultToString.ToFullExplainString(SR));
            else
                WarningMsg = string.Format(FormatHelper.GetWord("LoopCycleRangingOccurred7B2C70B9Format"), orgld.CYC, orgld.CH, orgld.POINT_NAME,
                  ErrorResonToChn.ToStringChn(reson));


            // The point's partial readings are dropped and it is listed as an error point before
            // the target advances.
            RuningParameter.MeasurePointBuf.RemoveAll(p => p.POINT_NAME == RuningParameter.MeasuringPoint.POINT_NAME);
            RuningParameter.ErrorPoints.Add(new ErrorPoint()
            {
                PointId = orgld.PointId,
                POINT_NAME = orgld.POINT_NAME,
            });
            risMeasureMessageChangeEvent(UIMeasureMessage.ErrorPointAdd, "");
            // Moves to the next target first, then raises the over-time event.
            await this.SetCurrentTargetAndCheckIndex().ConfigureAwait(false);
            await risOnOneDirMeasureErrorOverTime().ConfigureAwait(false);
            return true;
        }
    }
}

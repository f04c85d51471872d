/*
 * Runs a quasi-stable adjustment for one observation cycle of a monitoring network and turns it
 * into per-point coordinates and change values. QuasiSteadyAdjustOneCycData splits the input into
 * station groups, can keep only the requested stations, and adjusts each group on its own pool
 * task, merging the results into one package under a lock. A group whose cycle is the base cycle
 * gets an ordinary direction-net adjustment. Any other group gets two concurrent quasi-stable
 * comparisons, one against the base cycle and one against the previous cycle, and ArrangeReuslts
 * folds their outputs into accumulated and this-time changes. Points known from the last
 * adjustment that appear in no result are carried over as history rows. Progress and log text go
 * out through events, raised from worker threads as well as from the caller's thread.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class TMOSQuasiSteadyAdjustor
    {
        /// <summary>
        /// Wraps QuasiSteadyAdjustOneCycData and always ends with a 1-of-1 progress report. On
        /// failure that report carries the cancel flag and the error message, and the returned
        /// result carries the inner exception. On success the package is converted to the
        /// total-result type.
        /// </summary>
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            CommonExecuteResult<TMOSQuasiSteadyPackage> baseRes = QuasiSteadyAdjustOneCycData(input);
            if (!baseRes.IsSuccess)
            {
                OnProgressChanged?.Invoke(new ProgressDescription(1, 1, string.Empty) { isCancel = true, MsgOfCancel = baseRes.ErrorMessage });
                return new CommonExecuteResult<TMOSTotalAdjResultPackage>(baseRes.InnerException);
            }
            OnProgressChanged?.Invoke(new ProgressDescription(1, 1, string.Empty));
            return new CommonExecuteResult<TMOSTotalAdjResultPackage>((TMOSTotalAdjResultPackage)baseRes.Content);
        }

        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// Protected raise helpers, so derived classes can fire the two events without touching the
        /// delegates directly.
        /// </summary>
        protected void risOnProgressChanged(ProgressDescription description) { OnProgressChanged?.Invoke(description); }

        public event Action<string, object> AdjustLogMsgEvent;
        protected void risAdjustLogMsgEvent(string msg) { AdjustLogMsgEvent?.Invoke(msg, this); }

        /// <summary>
        /// Copied onto every QuasiSteadyAdjustor built in AdjustCalThisVer and AdjustCalAccVer.
        /// </summary>
        public bool IsLogDetail { get; set; } = false;

        /// <summary>
        /// 进行一个周期的自动化计算,主要是在此基础上
        /// </summary>
        public CommonExecuteResult<TMOSQuasiSteadyPackage> QuasiSteadyAdjustOneCycData(AdjustInput input)
        {
            CommonExecuteResult<TMOSQuasiSteadyPackage> res = new CommonExecuteResult<TMOSQuasiSteadyPackage>();
            res.Content = new TMOSQuasiSteadyPackage(input);
            // One AdjustInput per station group. The words array is sized for all groups, but only
            // the groups kept below are given a buffer.
            List<AdjustInput> autoSplitAdjustor = AutoSplitStAdjustor.SplitStationDatas(input);
            var words = new StringBuilder[autoSplitAdjustor.Count];
            List<AdjustInput> autoSplitAdjustorNeedCal = new List<AdjustInput>();
            foreach (var oneInput in autoSplitAdjustor)
            {
                bool needAdd = true;
                // With IsJustCalSpecificStations set, a group is kept only if one of its stations
                // matches a requested id. An empty SpecificStations list therefore drops every
                // group.
                if (input.IsJustCalSpecificStations) needAdd = FindStInTheInput(input, oneInput);
                if (!needAdd) continue;
                autoSplitAdjustorNeedCal.Add(oneInput);
            }
            Task[] tasks = new Task[autoSplitAdjustorNeedCal.Count];
            Exception groupError = null;
            foreach (var oneInput in autoSplitAdjustorNeedCal)
            {
                // Each group gets its own 600000-character log buffer, so the concurrent tasks
                // never append to a shared StringBuilder. The index ties the buffer and the task
                // to the same slot.
                var logger = words[autoSplitAdjustorNeedCal.IndexOf(oneInput)] = new StringBuilder(600000);
                tasks[autoSplitAdjustorNeedCal.IndexOf(oneInput)] = Task.Run(() =>
                {
                    string stStr = string.Join(",", oneInput.StInfos.Select(s => s.STATION_NAME));
                    logger.Append(Environment.NewLine);
                    logger.Append($"计算组: {stStr}\r\n");
                    // Raised on a pool thread, so handlers must not assume the caller's thread.
                    OnProgressChanged?.Invoke(new ProgressDescription(2, 1, stStr).SetProperties(false, res.ErrorMessage));

                    // A group needs at least two control points. When the option allows it, spare
                    // control points are promoted first. If there are still fewer than two, the
                    // spares are demoted again and only a log line is written, and the computation
                    // below still runs.
                    if (oneInput.GetControlPointCount() < 2)
                    {
                        if (input.CalParam.IsUseSpareCpWhileCpNoEnough)
                        {
                            logger.Append("起算控制点不足，使用备选控制点作为起算\r\n");
                            oneInput.SetSpareControlPointAsControlPoint();
                        }
                        if (oneInput.GetControlPointCount() < 2)
                        {
                            oneInput.RecoverSpareControlPointAsStudyPoint();
                            string error = "控制点或候选控制点不足，或未开启使用备选控制点选项\r\n";
                            logger.Append(error);
                        }
                    }
                    var curCycRes = quasiSteadyAdjustOneCycData(oneInput, logger);
                    // Spares promoted above are always turned back into study points once the
                    // group is done, whether or not it succeeded.
                    oneInput.RecoverSpareControlPointAsStudyPoint();
                    if (curCycRes.IsSuccess)
                    {
                        // The package lists are shared by every group task, so merging is
                        // serialised on res. One successful group is enough to set IsSuccess.
                        lock (res)
                        {
                            res.IsSuccess = true;
                            res.Content.Results.AddRange(curCycRes.Content.Results);
                            res.Content.TotalAdjResultPackages.AddRange(curCycRes.Content.TotalAdjResultPackages);
                            res.Content.DetailPointsResults.AddRange(curCycRes.Content.DetailPointsResults);
                        }
                    }
                    else
                    {
                        logger.Append(curCycRes.ErrorMessage);
                        // Each failing group overwrites the previous value, so only the error of
                        // whichever group wrote last survives.
                        lock (res) groupError = curCycRes.InnerException ?? new Exception(curCycRes.ErrorMessage);
                    }
                    OnProgressChanged?.Invoke(new ProgressDescription(2, 2, stStr).SetProperties(false, res.ErrorMessage));
                    AdjustLogMsgEvent?.Invoke(logger.ToString(), this);
                });
            }
            // Waits for every group before the history rows and the final status are worked out.
            Task.WaitAll(tasks);
            if (res.Content == null) return res;
            // The cycle number is taken from the first unadjusted row, so UnAdjustCycData must not
            // be empty here.
            int currentCyc = input.UnAdjustCycData[0].CYC;
            // For every point of the last adjustment that matches no result by both PointId and
            // StationId, a history row is added for the current cycle. The filter here compares
            // StationId against SpecificStations.
            foreach (var d in input.LastAjustCoords)
            {
                if (input.IsJustCalSpecificStations)
                {
                    if (!input.SpecificStations.Contains(d.StationId))
                        continue;
                }
                CulCyc find = null;
                for (int i = 0; i < res.Content.Results.Count; i++)
                {
                    var cyc = res.Content.Results[i];
                    if (cyc.PointId == d.PointId && cyc.StationId == d.StationId)
                    {
                        find = cyc;
                        break;
                    }
                }
                if (find == null)
                {
                    CulCyc notCulCyc = GetResultByLastCoord(currentCyc, d);
                    res.Content.Results.Add(notCulCyc);
                }
            }
            // Failure is reported only when no group succeeded and an error was recorded. In every
            // other case, including when no groups ran at all, the result is marked successful.
            if (!res.IsSuccess && groupError != null) res.SetInnerExecption(groupError);
            else res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Returns true as soon as any requested id equals the PointId of any station in the group.
        /// Both loops stop at the first match.
        /// </summary>
        private static bool FindStInTheInput(AdjustInput input, AdjustInput oneInput)
        {
            bool find = false;
            foreach (var id in input.SpecificStations)
            {
                foreach (var st in oneInput.StInfos)
                {
                    if (id == st.PointId)
                    {
                        find = true;
                        break;
                    }
                }
                if (find) break;
            }

            return find;
        }

        /// <summary>
        /// Adjusts one station group. A base-cycle group takes the ordinary adjustment path. Any
        /// other group runs the base and previous-cycle comparisons in parallel and then arranges
        /// the results. Derived classes may override this.
        /// </summary>
        protected virtual CommonExecuteResult<TMOSQuasiSteadyPackage> quasiSteadyAdjustOneCycData(AdjustInput input, StringBuilder logger)
        {
            CommonExecuteResult<TMOSQuasiSteadyPackage> res = new CommonExecuteResult<TMOSQuasiSteadyPackage>();
            TMOSQuasiSteadyPackage resultPackage = new TMOSQuasiSteadyPackage(input);
            res.Content = resultPackage;
            // When the group's first unadjusted cycle is the base cycle there is nothing to
            // compare against yet, so the quasi-stable comparison is skipped.
            if (input.UnAdjustCycData[0].CYC == input.BaseCyc)
            {
                logger.AppendLine($"当前第{input.UnAdjustCycData[0].CYC}周期为基准周期，使用普通平差计算");
                var baseRes = AdjustCycWhileCurrentIsBaseCyc(input, logger);
                resultPackage.Results.AddRange(baseRes.Content);
                res.IsSuccess = baseRes.IsSuccess;
                res.InnerException = baseRes.InnerException;
                return res;
            }
            else
            {
                var sw = new Stopwatch();
                sw.Start();
                Task[] tasks = new Task[2];
                // Assigned inside the first task and read only after WaitAll, which guarantees the
                // write has finished.
                QuasiSteadyResult baseVerResults = null;
                // The base comparison and the previous-cycle comparison run concurrently. Each
                // writes to its own buffer and merges under a lock on resultPackage, so shared
                // lists and the logger are not appended to concurrently. The previous-cycle
                // comparison works on its own copy of the input, so the control flags each sets
                // for its quasi-stable points never reach the other.
                AdjustInput thisVerInput = input.Clone();
                tasks[0] = Task.Run(() =>
                {
                    StringBuilder words = new StringBuilder(300000);
                    baseVerResults = AdjustCalAccVer(input, words);
                    lock (resultPackage)
                    {
                        if (baseVerResults.IsAvaliable)
                        {
                            resultPackage.BaseSteadyResult = baseVerResults;
                            resultPackage.TotalAdjResultPackages.Add(baseVerResults.BaseCycResult);
                            resultPackage.TotalAdjResultPackages.Add(baseVerResults.ThisCycResult);
                        }
                        logger.Append(words.ToString());
                    }
                });
                tasks[1] = Task.Run(() =>
                {
                    StringBuilder words = new StringBuilder(300000);
                    QuasiSteadyResult lastVerResults = AdjustCalThisVer(thisVerInput, words);
                    lock (resultPackage)
                    {
                        if (lastVerResults.IsAvaliable)
                        {
                            resultPackage.LastSteadyResult = lastVerResults;
                            resultPackage.TotalAdjResultPackages.Add(lastVerResults.BaseCycResult);
                            resultPackage.TotalAdjResultPackages.Add(lastVerResults.ThisCycResult);
                        }
                        logger.Append(words.ToString());
                    }
                });
                Task.WaitAll(tasks);
                sw.Stop();
                resultPackage.TimeSpan = sw.ElapsedMilliseconds;
                logger.Append($"计算耗时(ms)：{sw.ElapsedMilliseconds}");
                // Only the base comparison is required. A previous-cycle comparison that is
                // unavailable leaves LastSteadyResult unset, but the group still succeeds.
                if (!baseVerResults.IsAvaliable) return res.SetInnerExecption(baseVerResults.InnerException);
                // The previous cycle as the previous-cycle comparison left it (its station names
                // matched to the control points), as setThsVer looks its rows up by station.
                input.LastCycData = thisVerInput.LastCycData;
                ArrangeReuslts(input, resultPackage);
                res.IsSuccess = true;
                return res;
            }
        }

        [Description("如果当前周期是基准周期，那么就直接平差")]
        protected static CommonExecuteResult<List<CulCyc>> AdjustCycWhileCurrentIsBaseCyc(AdjustInput input, StringBuilder logger)
        {
            // Fewer than two unadjusted rows gives an empty list plus an error naming the group's
            // stations, and no adjustment runs.
            if (input.UnAdjustCycData.Count < 2)
            {
                var emptyRes = new CommonExecuteResult<List<CulCyc>>() { Content = new List<CulCyc>() };
                var stStr = input.StInfos.Count > 0 ? string.Join(",", input.StInfos.Select(t => t.STATION_NAME)) : string.Empty;
                emptyRes.SetInnerExecption(new Exception("测站" + stStr + "数据不足2个"));
                return emptyRes;
            }
            DirectionNetAdjustor directionNetAdjustor = new DirectionNetAdjustor(input.CalParam);
            #region 将数据中点的坐标赋值上去
            // Before adjusting, each station-setup point takes the base reference coordinates and
            // control flag of the reference point with the same name. Points with no match keep
            // their current values.
            foreach (var baseRCoord in input.Csps)
            {
                var baseUnitCoord = input.BaseReferCoords.FirstOrDefault(t => t.POINT_NAME == baseRCoord.POINT_NAME);
                if (baseUnitCoord != null)
                {
                    baseRCoord.N = baseUnitCoord.N;
                    baseRCoord.E = baseUnitCoord.E;
                    baseRCoord.Z = baseUnitCoord.Z;
                    baseRCoord.IsControlPoint = baseUnitCoord.IsControlPoint;
                }
            }
            #endregion
            // The adjustor's log text is forwarded into the group's buffer. On this branch only
            // one thread writes to it.
            directionNetAdjustor.AdjustLogMsgEvent += (msg, sender) => { logger.Append(msg); };
            var resPack = directionNetAdjustor.CalOneCycDatas(input, out List<CulCyc> resultTMOS);
            CommonExecuteResult<List<CulCyc>> res;
            if (resPack.IsSuccess)
            {
                // The out list is used only on success. A failed adjustment gives an empty list
                // and the adjustor's exception.
                res = new CommonExecuteResult<List<CulCyc>>(resultTMOS);
            }
            else
                res = new CommonExecuteResult<List<CulCyc>>() { Content = new List<CulCyc>(), InnerException = resPack.InnerException };

            return res;
        }

        /// <summary>
        /// Compares this cycle with the previous cycle using the DvdToLast setting and
        /// LastReferCoords. In the preferred-control mode, points that were quasi-stable last time
        /// are first made control points.
        /// </summary>
        protected QuasiSteadyResult AdjustCalThisVer(AdjustInput input, StringBuilder logger)
        {
            string formStr = string.Join(",", input.StInfos.Select(s => s.STATION_NAME));
            string[] Event = ProgressCHangeEx.StringCombine(formStr, new string[] { FormatHelper.GetWord("Calculate_the_change_amount_for_this_instance") });
            QuasiSteadyAdjustor quasiSteadyAdjustor = new QuasiSteadyAdjustor(input.CalParam);
            quasiSteadyAdjustor.IsLogDetail = IsLogDetail;
            quasiSteadyAdjustor.AdjustLogMsgEvent += (msg, s) => { logger.Append(msg); };
            quasiSteadyAdjustor.OnProgressChanged += (arg) => OnProgressChanged?.Invoke(arg.SetProperties(ProgressCHangeEx.StringCombine(Event, arg.Events)));
            // True is passed, so the flag read is IsThQsControlPoint on each last-adjusted
            // coordinate.
            if (input.CalParam.SelectQsPointMode == SelectQsPointMode.全设控制点优选)
                SetAsControlPointIfIsQsControlPont(input, logger, true);
            var thisPkg = input.GetPackage();
            var lastPkg = input.LastCycData.GetPackage();
            // Previous-cycle rows whose mean slope distance is exactly 0 are removed. If no rows
            // are left, the comparison is skipped and an unavailable result with a warning is
            // returned.
            lastPkg.CycDatas.RemoveAll(t => t.dAvgSD == 0);
            if (lastPkg.CycDatas.Count > 0)
            {
                OnProgressChanged?.Invoke(new ProgressDescription(2, 2, Event));
                var res = quasiSteadyAdjustor.QuasiSteadyAdjust(lastPkg, thisPkg, input.DvdToLast, input.LastReferCoords);
                // The cancel flag mirrors whether the comparison produced a usable result.
                OnProgressChanged?.Invoke(new ProgressDescription(2, 2, formStr) { isCancel = !res.IsAvaliable, MsgOfCancel = res.ErrorMsg });
                return res;
            }
            else
            {
                string stName = string.Join(",", input.StInfos.Select(t => t.STATION_NAME));
                string msg = "[警告]上一周期没有" + stName + "原始数据，本次量设置为0";
                OnProgressChanged?.Invoke(new ProgressDescription(2, 2, Event) { isCancel = true, MsgOfCancel = msg });
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = new Exception(msg) };
            }
        }

        /// <summary>
        /// Marks points from the last adjustment as control and verification control points, both
        /// in this cycle's setup points and in the previous cycle's. Points at stations listed in
        /// SteadyPointNoUseLastSts are skipped. The isNeedThsQs flag chooses between the
        /// previous-cycle (Th) and the accumulated (Ac) quasi-stable flag.
        /// </summary>
        private static void SetAsControlPointIfIsQsControlPont(AdjustInput input, StringBuilder logger, bool isNeedThsQs)
        {
            List<string> points = new List<string>(10);
            foreach (var lstCoord in input.LastAjustCoords)
            {
                if (input.SteadyPointNoUseLastSts.Contains(lstCoord.StationName)) continue;
                if (isNeedThsQs && !lstCoord.IsThQsControlPoint) continue;
                if (!isNeedThsQs && !lstCoord.IsAcQsControlPoint) continue;
                var curConPoint = input.Csps.FirstOrDefault(t => t.POINT_NAME == lstCoord.POINT_NAME);
                var LastCycConPoint = input.LastCycData.Csps.FirstOrDefault(t => t.POINT_NAME == lstCoord.POINT_NAME);
                if (curConPoint != null)
                {
                    // Names are collected once each, only for the log line below. A point found
                    // only in the previous cycle is flagged there but not logged.
                    if (!points.Contains(lstCoord.POINT_NAME)) points.Add(lstCoord.POINT_NAME);
                    curConPoint.IsControlPoint = true;
                    curConPoint.IsVerControlPoint = true;
                }
                if (LastCycConPoint != null)
                {
                    LastCycConPoint.IsControlPoint = true;
                    LastCycConPoint.IsVerControlPoint = true;
                }
            }
            if (points.Count > 0)
            {
                logger.AppendLine("优先考虑与上周期相同的拟稳点：" + string.Join(",", points));
            }
        }

        [Description("拟稳平差累计变化量")]
        protected QuasiSteadyResult AdjustCalAccVer(AdjustInput input, StringBuilder logger)
        {
            string[] Event = ProgressCHangeEx.StringCombine(string.Join(",", input.StInfos.Select(s => s.STATION_NAME)), new string[] { "计算累计变化量" });
            QuasiSteadyAdjustor quasiSteadyAdjustor = new QuasiSteadyAdjustor(input.CalParam);
            quasiSteadyAdjustor.IsLogDetail = IsLogDetail;
            quasiSteadyAdjustor.AdjustLogMsgEvent += (msg, s) => { logger.Append(msg); };
            quasiSteadyAdjustor.OnProgressChanged += (arg) => OnProgressChanged?.Invoke(arg.SetProperties(ProgressCHangeEx.StringCombine(Event, arg.Events)));

            var thisPkg = input.GetPackage();
            var basePkg = input.BaseCycData.GetPackage();
            if (input.CalParam.SelectQsPointMode == SelectQsPointMode.全设控制点优选)
                SetAsControlPointIfIsQsControlPont(input, logger, false);
            // Without base-cycle rows the comparison cannot run, and the group fails with a
            // warning naming the base cycle and the stations.
            if (basePkg.CycDatas.Count > 0)
            {
                var res = quasiSteadyAdjustor.QuasiSteadyAdjust(basePkg, thisPkg, input.DvdToBase, input.BaseReferCoords);
                OnProgressChanged?.Invoke(new ProgressDescription(2, 2, Event));
                return res;
            }
            else
            {
                string stName = string.Join(",", input.StInfos.Select(t => t.STATION_NAME));
                string msg = $"[警告]基准周期{input.BaseCyc}没有{stName}原始数据，计算失败";
                OnProgressChanged?.Invoke(new ProgressDescription(2, 2, Event) { isCancel = true, MsgOfCancel = msg });
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = new Exception(msg) };
            }
        }

        [Description("整理变化量和坐标")]
        private void ArrangeReuslts(AdjustInput input, TMOSQuasiSteadyPackage package)
        {
            package.Results.AddRange(input.UnAdjustCycData);
            #region 整理坐标
            foreach (var findCoord in package.Results)
            {
                // Coordinates come from this cycle's result of the base-version comparison,
                // whichever of the parallel tasks added its packages first.
                var adjResult = package.BaseSteadyResult.ThisCycResult.AdjResults.FirstOrDefault(t => t.POINT_NAME == findCoord.POINT_NAME);
                if (adjResult != null)
                {
                    findCoord.N = adjResult.N;
                    findCoord.E = adjResult.E;
                    findCoord.Z = adjResult.Z;
                }
            }
            #endregion

            #region 设置变化量
            var baseVersOfAllPoints = package.BasePointVar;
            var curVersOfAllPoints = package.GetThisVer();

            // Each unadjusted row is matched by point name to its base and previous-cycle
            // variations. Either may be missing, and each setter then leaves its part unchanged.
            foreach (var baseSteadyPoints in input.UnAdjustCycData)
            {
                var basePointVer = baseVersOfAllPoints.FirstOrDefault(t => t.POINT_NAME == baseSteadyPoints.POINT_NAME);
                var thisPointVer = curVersOfAllPoints.FirstOrDefault(t => t.POINT_NAME == baseSteadyPoints.POINT_NAME);
                SetCoordAndVer(input, baseSteadyPoints, basePointVer, thisPointVer);
                // Records whether the base comparison judged this point relatively stable. The
                // same flag is what SetAsControlPointIfIsQsControlPont reads when its isNeedThsQs
                // argument is false.
                baseSteadyPoints.IsAcQsControlPoint = package.BaseSteadyResult.RelativeStablePoints.Contains(baseSteadyPoints.POINT_NAME);
            }

            // Stations already present among the unadjusted rows are skipped. A station also needs
            // a setup point of the same name, otherwise no row is made for it.
            foreach (var st in input.StInfos)
            {
                CulCyc isIn = input.UnAdjustCycData.FirstOrDefault(t => t.POINT_NAME == st.STATION_NAME);
                if (isIn != null) continue;
                var basePointVer = baseVersOfAllPoints.FirstOrDefault(t => t.POINT_NAME == st.STATION_NAME);
                var thisPointVer = curVersOfAllPoints.FirstOrDefault(t => t.POINT_NAME == st.STATION_NAME);

                var sitingPoi = input.Csps.FirstOrDefault(t => t.POINT_NAME == st.STATION_NAME);
                if (sitingPoi == null) continue;
                CulCyc culCyc = new CulCyc();
                culCyc.PointId = sitingPoi.ID;
                culCyc.POINT_NAME = sitingPoi.POINT_NAME;
                culCyc.IsStation = true;
                culCyc.IsControlPoint = sitingPoi.IsControlPoint;
                // Cycle and task are copied from the first unadjusted row, so the new station row
                // belongs to the same cycle as the rest.
                culCyc.CYC = input.UnAdjustCycData[0].CYC;
                culCyc.TaskId = input.UnAdjustCycData[0].TaskId;
                SetCoordAndVer(input, culCyc, basePointVer, thisPointVer);
                package.Results.Add(culCyc);
            }
            #endregion
        }

        [Description("设置坐标值和变化量")]
        private static void SetCoordAndVer(AdjustInput input, CulCyc d, PointVariation basePointVer, PointVariation thisPointVer)
        {
            SetAcVer(input, d, basePointVer);
            SetCycNEZ(input, d);
            setThsVer(input, d, thisPointVer);
        }

        [Description("设置坐标")]
        protected static bool SetCycNEZ(AdjustInput input, CulCyc d)
        {
            // Reference order: a unified base coordinate whose SourceCyc is greater than 0 comes
            // first, then the base adjusted coordinate, then the base reference coordinate, all
            // matched by point name.
            ICoordinate lastCoord = input.UniteCoordBase.Where(t => t.SourceCyc > 0).FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
            if (lastCoord == null)
            {
                lastCoord = input.BaseAjustCoords.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
                if (lastCoord == null)
                    lastCoord = input.BaseReferCoords.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
            }
            if (lastCoord != null)
            {
                d.N_NoProjection = d.N = lastCoord.N + d.Ac_dN_NoProjection / 1000;
                d.E_NoProjection = d.E = lastCoord.E + d.Ac_dE_NoProjection / 1000;
                d.Z_NoProjection = d.Z = lastCoord.Z + d.Ac_dZ_NoProjection / 1000;
            }

            return lastCoord != null;
        }

        [Description("设置累计变化量")]
        protected static void SetAcVer(AdjustInput input, CulCyc d, PointVariation basePointVer)
        {
            if (basePointVer != null)
            {
                d.Ac_dN = d.Ac_dN_NoProjection = basePointVer.dN;
                d.Ac_dE_NoProjection = d.Ac_dE = basePointVer.dE;
                d.Ac_dZ = d.Ac_dZ_NoProjection = basePointVer.dZ;

                var inheritVar = input.InheritedAcVariation.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
                if (inheritVar != null)
                {
                    d.Ac_dN = d.Ac_dN_NoProjection = d.Ac_dN_NoProjection + inheritVar.Ac_dN;
                    d.Ac_dE = d.Ac_dE_NoProjection = d.Ac_dE_NoProjection + inheritVar.Ac_dE;
                    d.Ac_dZ = d.Ac_dZ_NoProjection = d.Ac_dZ_NoProjection + inheritVar.Ac_dZ;
                }
                // The horizontal accumulated change is the planar length. For example, Ac_dN = 3
                // and Ac_dE = 4 give Ac_dNE = 5.
                d.Ac_dNE = Math.Sqrt(d.Ac_dN * d.Ac_dN + d.Ac_dE * d.Ac_dE);

                d.SpdN = basePointVer.dNSp;
                d.SpdE = basePointVer.dESp;
                d.SpdZ = basePointVer.dZSp;
            }
            // The base observation is matched by point and station. A unified base row comes
            // first, and the raw base-cycle row is the fallback. It is used even when basePointVer
            // is null.
            var lastData = input.UniteCoordBase.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME && t.StationName == d.StationName);
            if (lastData == null)
                lastData = input.BaseCycData.UnAdjustCycData.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME && t.StationName == d.StationName);
            SetAcObsVer(d, lastData);
        }

        [Description("设置观测值累计变化量、坐标累计变化速率")]
        public static void SetAcObsVer(Cyc thp, ICycCoordinateBase basePointData)
        {
            if (basePointData == null)
                return;
            double span = (thp.Time - basePointData.Time).TotalDays;
            // Spans below one day count as one day, which avoids dividing by zero or a tiny span.
            // For example, 0.25 days becomes 1, so a change of 2 gives a speed of 2.
            if (span < 1) span = 1;
            // The horizontal angle difference goes through GetdHar rather than a plain
            // subtraction.
            double har = AngCoordCaculater.GetdHar(basePointData.dAvgHar, thp.dAvgHar);
            thp.Ac_dAvgHar = Math.Round(har * 3600, 2);
            thp.Ac_dAvgVar = Math.Round((thp.dAvgVar - basePointData.dAvgVar) * 3600, 2);
            thp.Ac_dAvgSd = Math.Round((thp.dAvgSD - basePointData.dAvgSD) * 1000, 2);
            thp.Ac_dNspd = thp.Ac_dN_NoProjection / span; ;
            thp.Ac_dEspd = thp.Ac_dE_NoProjection / span;
            thp.Ac_dZspd = thp.Ac_dZ_NoProjection / span; ;
        }

        [Description("设置本次变化量")]
        protected static void setThsVer(AdjustInput input, CulCyc d, PointVariation thisPointVer)
        {
            if (thisPointVer != null)
            {
                d.This_dN = d.This_dN_NoProjection = thisPointVer.dN;
                d.This_dE = d.This_dE_NoProjection = thisPointVer.dE;
                d.This_dZ = d.This_dZ_NoProjection = thisPointVer.dZ;
                d.This_dNE = Math.Sqrt(d.This_dN * d.This_dN + d.This_dE * d.This_dE);
            }
            var lastData = input.LastCycData.UnAdjustCycData.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME && t.StationName == d.StationName);
            SetThsObsVer(d, lastData);
        }

        [Description("设置本次观测值变化量")]
        public static void SetThsObsVer(CulCyc thp, Cyc lastPointData)
        {
            if (lastPointData == null)
                return;
            double span = (thp.Time - lastPointData.Time).TotalDays;
            if (span < 1) span = 1;
            double har = AngCoordCaculater.GetdHar(lastPointData.dAvgHar, thp.dAvgHar);
            thp.This_dAvgHar = Math.Round(har * 3600, 2);
            thp.This_dAvgVar = Math.Round((thp.dAvgVar - lastPointData.dAvgVar) * 3600, 2);
            thp.This_dAvgSd = Math.Round((thp.dAvgSD - lastPointData.dAvgSD) * 1000, 2);
            thp.This_dNspd = thp.This_dN_NoProjection / span;
            thp.This_dEspd = thp.This_dE_NoProjection / span;
            thp.This_dZspd = thp.This_dZ_NoProjection / span;
        }

        [Description("将本周期没测到的数据，用上一周期的数据来代替，本次量为0，其余和之前的一样。")]
        protected static CulCyc GetResultByLastCoord(int currentCyc, Cyc lastCycCoord)
        {
            CulCyc res = new CulCyc();
            res.SetProperties(lastCycCoord);
            res.SetThisVerZero();
            res.CYC = currentCyc;
            res.IsHistoryData = true;
            return res;
        }

        /// <summary>
        /// Gives the point names present in both sets at the same station. Each group of cyc1 is
        /// compared only with the cyc2 rows of the same StationName.
        /// </summary>
        protected static List<string> GetPointInBothCycs(IEnumerable<IAdjData> cyc1, IEnumerable<IAdjData> cyc2)
        {
            List<string> commomNames = new List<string>(cyc1.Count());
            foreach (var cyc1PointsGroup in cyc1.GroupBy(t => t.StationName))
            {
                commomNames.AddRange(getPointInBothCycs(cyc1PointsGroup, cyc2.Where(t => t.StationName == cyc1PointsGroup.Key)));
            }

            return commomNames;
        }

        /// <summary>
        /// Plain nested scan. A cyc1 name is added once per occurrence if any cyc2 row shares it.
        /// For example, P1 and P2 against P2 and P3 give P2.
        /// </summary>
        private static List<string> getPointInBothCycs(IEnumerable<IAdjData> cyc1, IEnumerable<IAdjData> cyc2)
        {
            List<string> commomNames = new List<string>(cyc1.Count());
            foreach (var d in cyc1)
            {
                foreach (var thp in cyc2)
                {
                    if (d.POINT_NAME == thp.POINT_NAME)
                    {
                        commomNames.Add(thp.POINT_NAME);
                        break;
                    }
                }
            }
            return commomNames;
        }
    }
}

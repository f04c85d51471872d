/*
 * Computes control-point coordinates and adjusts one observation cycle at a time for a task.
 * ExhaustionCalCps solves each candidate control point from 3-point groups of the other points
 * seen from one station, keeping the group with the smallest planar offset and, separately, the
 * one with the smallest height offset. CalAndSaveCycsControlPoints walks a list of cycles, fetches
 * the previous study points, and hands each cycle to calAndSaveOneCycControlPoints, which
 * recomputes control-point coordinates, derives differences against the latest stored result from
 * the previous five cycles, and saves them. NormalAdjustOneCycData wraps AdjustOneCycData, which
 * validates input, builds an adjustor and its input, and runs the adjustment; the wrapper then
 * either computes variations itself or applies section, constant and rounding steps before saving
 * and buffering. UseLastCycDataAsCurrentData copies the previous cycle's stored records forward as
 * history data.
 */
using Newtonsoft.Json;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model.MathMethod.Adjust;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        #region 单点
        /// <summary>
        /// 每3个点进行组合，逐个解算第4个点最接近学习值的坐标值
        /// </summary>
        [Description("每3个点进行组合，逐个解算第4个点最接近学习值的坐标值")]
        public QuariLor.CommonExecuteResult<List<CpCulCyc>> ExhaustionCalCps(IEnumerable<IAdjIniPoint> csps, IEnumerable<CulCyc> oneStPoints, StInfo stInfo)
        {
            // First() throws if oneStPoints is empty; the cycle number is used here only to tag
            // log messages.
            int cyc = oneStPoints.First().CYC;
            List<CpCulCyc> result = new List<CpCulCyc>();
            // One adjustor instance serves every trial solve; each solve gets its own AdjustInput
            // built on a cloned task.
            DirectionNetAdjustor adjustor = new DirectionNetAdjustor(Task);
            AdjustLogMsgEvent?.Invoke(cyc, $"{stInfo.STATION_NAME}参与计算点：{string.Join(", ", csps.Select(t => t.POINT_NAME))}\r\n");
            var progress = new ProgressDescription("正在计算控制点坐标");
            // The station's own point must be among csps, because it is cloned into every trial
            // input below without a null check.
            var studyPoint = csps.FirstOrDefault(t => t.ID == stInfo.PointId);
            // calSuceess turns true once any trial for any candidate succeeds, while exception
            // keeps only the most recent failure.
            bool calSuceess = false;
            Exception exception = null;
            // newList is reused for each candidate; its capacity is one less than the station
            // records because the candidate itself is left out.
            List<CulCyc> newList = new List<CulCyc>(oneStPoints.Count() - 1);
            // Each point in csps becomes the unknown in turn, and the other observed points supply
            // its control.
            foreach (var cpid in csps.Select(t => t.ID))
            {
                newList.Clear();
                foreach (var item in oneStPoints)
                {
                    if (item.PointId != cpid)
                    {
                        newList.Add(item);
                    }
                }
                // A candidate with no observation from this station is skipped.
                var culCp = oneStPoints.FirstOrDefault(t => t.PointId == cpid);
                if (culCp == null)
                {
                    continue;
                }

                var dnez = QuariLor.TraverseNet.Adjust.BaseAdjustor.GetDnez(TsControl.Model.InstrumentPrecisionTool.GetInstrumentPrecision(stInfo.InstrumentType), culCp.dAvgHar, culCp.dAvgVar, culCp.dAvgSD, 1);
                // The diagonal of the 3x3 dnez result gives the acceptance limits: h is the root
                // of the sum of the first two entries and v the root of the third, e.g. entries 4
                // and 5 give h = 3.
                var h = Math.Sqrt(dnez[0, 0] + dnez[1, 1]);
                var v = Math.Sqrt(dnez[2, 2]);
                var cp = csps.FirstOrDefault(t => t.ID == cpid);
                // Each 3-point group returned by GetGroup is tried as the control set for the
                // current candidate.
                List<List<CulCyc>> group = QuariLor.MathTool.GetGroup(newList, 3);
                CpCulCyc hbest = null, vbest = null;
                foreach (List<CulCyc> item in group)
                {
                    // The progress total is the candidate count times this candidate's group
                    // count, e.g. 4 candidates and 10 groups give 40 steps.
                    OnProgressChanged?.Invoke(progress.SetProperties(csps.Count() * group.Count(), progress.Value + 1, false));
                    //计算
                    TMOSTask adjUseTask = Task.Clone();
                    // These flags are set on the clone from Task.Clone, so study-point
                    // recalculation and accuracy computation are off only for this trial solve.
                    adjUseTask.ReCalStudyPoint = false;
                    adjUseTask.CalAdjustAcc = false;
                    AdjustInput input = new AdjustInput(adjUseTask) { ExtralArgs = TaskExtend.GetAdjustorArgs(Task, OpeningDB) };
                    input.StInfos.Add(stInfo);
                    // Every group member enters both as an observation and as a coordinate record
                    // that is fixed in plan and height; the coordinate record is found by point
                    // name, so csps must hold that name.
                    foreach (var csp in item)
                    {
                        CulCyc target = csp.Clone();
                        target.IsControlPoint = true;
                        input.UnAdjustCycData.Add(target);
                        var csp2 = csps.FirstOrDefault(t => t.POINT_NAME == target.POINT_NAME).Clone();
                        csp2.IsControlPoint = true;
                        csp2.IsVerControlPoint = true;
                        input.Csps.Add(csp2);
                    }
                    // The station point and the candidate are added as free points, and the
                    // candidate's observation is included so the adjustor solves its coordinates.
                    var studyPoint2 = studyPoint.Clone();
                    studyPoint2.IsControlPoint = false;
                    studyPoint2.IsVerControlPoint = false;
                    input.Csps.Add(studyPoint2);

                    var cp2 = cp.Clone();
                    cp2.IsControlPoint = false;
                    input.Csps.Add(cp2);
                    var culCpat = culCp.Clone();
                    culCpat.IsControlPoint = false;
                    input.UnAdjustCycData.Add(culCpat);

                    // outCycData holds the adjusted records, of which only the candidate's is
                    // used.
                    var res = adjustor.CalOneCycDatas(input, out var outCycData);

                    // A failed trial does not stop the loop; its exception replaces any earlier
                    // one.
                    if (!res.IsSuccess)
                    {
                        exception = res.InnerException;
                    }
                    else
                    {
                        calSuceess = true;

                        string msg = string.Join(",", input.Csps.Where(s => s.IsControlPoint).Select(s => s.POINT_NAME));
                        // The candidate's adjusted record is copied; its SpdN/SpdE/SpdZ offsets
                        // from the initial value are also copied into the Ac_d fields.
                        var cpCul = CloneTool.Clone<CpCulCyc>(outCycData.FirstOrDefault(t => t.POINT_NAME == culCp.POINT_NAME));

                        cpCul.EquationsCount = 3;
                        cpCul.Ac_dN = cpCul.SpdN;
                        cpCul.Ac_dE = cpCul.SpdE;
                        cpCul.Ac_dZ = cpCul.SpdZ;

                        // Planar offset is the length of the N/E offset vector, e.g. SpdN 3 and
                        // SpdE 4 give 5 mm.
                        cpCul.dNEToSp = Math.Sqrt(cpCul.SpdN * cpCul.SpdN + cpCul.SpdE * cpCul.SpdE);
                        cpCul.CulByCps = msg;
                        cpCul.IsControlPoint = true;
                        // Results with NaN or infinite offsets take no part in best selection or
                        // logging, though calSuceess was already set for them.
                        if (double.IsNaN(cpCul.dNEToSp) || double.IsNaN(cpCul.SpdZ) || double.IsInfinity(cpCul.dNEToSp) || double.IsInfinity(cpCul.SpdZ))
                        {
                            continue;
                        }
                        // The first valid result seeds both bests; later ones replace hbest on a
                        // smaller planar offset and vbest on a smaller absolute height offset, so
                        // the two can come from different groups.
                        if (hbest == null)
                        {
                            hbest = cpCul;
                            vbest = cpCul;
                        }
                        else
                        {
                            if (cpCul.dNEToSp < hbest.dNEToSp)
                            {
                                hbest = cpCul;
                            }
                            if (Math.Abs(cpCul.SpdZ) < Math.Abs(vbest.SpdZ))
                            {
                                vbest = cpCul;
                            }
                        }

                        AdjustLogMsgEvent?.Invoke(cyc, $"以{msg}为控制点计算{cpCul.POINT_NAME}，对比初值平面位置差：{cpCul.dNEToSp:F2}mm  高程差：{cpCul.SpdZ:F2}mm\r\n");
                        //如果精度够
                        if (cpCul.dNEToSp < h && Math.Abs(cpCul.SpdZ) < v)
                        {
                            AdjustLogMsgEvent?.Invoke(cyc, $"精度足够，停止继续计算\r\n");
                            break;
                        }
                    }
                }
                //把垂直最优的赋值给水平的
                if (hbest != null)
                {
                    AdjustLogMsgEvent?.Invoke(cyc, $"以{hbest.CulByCps}为控制点计算{hbest.POINT_NAME}，对比初值平面位置差：{hbest.dNEToSp:F2}mm  高程差：{hbest.SpdZ:F2}mm（最佳）\r\n");
                    AdjustLogMsgEvent?.Invoke(cyc, $"以{vbest.CulByCps}为控制点计算{vbest.POINT_NAME}，对比初值高程差：{vbest.SpdZ:F2}mm（最佳）\r\n");
                    // hbest keeps its plan position but takes Z, Ac_dZ and SpdZ from vbest, and
                    // CulByCps names both groups; if hbest and vbest are the same object only the
                    // label changes. A candidate with no valid result adds nothing.
                    hbest.Z = vbest.Z;
                    hbest.Ac_dZ = vbest.Ac_dZ;
                    hbest.SpdZ = vbest.SpdZ;
                    hbest.CulByCps = $"Hor:{hbest.CulByCps},Ver:{vbest.CulByCps}";
                    result.Add(hbest);
                }
            }
            // IsSuccess is true if any trial succeeded, even when other trials failed; Content
            // holds one merged entry per candidate that had a valid solution.
            var res2 = new CommonExecuteResult<List<CpCulCyc>>(result)
            {
                IsSuccess = calSuceess,
                InnerException = exception
            };
            return res2;
        }
        #endregion

        #region 控制点、计算周期差，控制点与学习点查看
        [Description("计算并且保存控制点坐标")]
        public void CalAndSaveCycsControlPoints(List<int> cycs)
        {
            StudyPointUpDateRecordBLL spUpdateRecordBLL = new StudyPointUpDateRecordBLL(CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast };
            //计算控制点
            var prg = new QuariLor.ProgressDescription(1);
            foreach (var cyc in cycs)
            {
                //取一周期前的学习点
                if (!spUpdateRecordBLL.ListAllSpPrevious(Task.ID, cyc, out var previousCycSps))
                {
                    return;
                }
                var calResCps = calAndSaveOneCycControlPoints(cyc, previousCycSps);
                // A failed cycle is only logged, and the loop moves on to the next cycle.
                if (!calResCps.IsSuccess && !string.IsNullOrEmpty(calResCps.ErrorMessage))
                {
                    AdjustLogMsgEvent?.Invoke(cyc, calResCps.ErrorMessage + "\r\n");
                }
                OnProgressChanged?.Invoke(prg.SetProperties(cycs.Count, prg.Value++, false));
            }
        }
        /// <summary>
        /// 计算其周期分析结果并保存
        /// </summary>
        /// <param name="Cyc"></param>
        [Description("计算并保存控制点检查结果")]
        private QuariLor.CommonExecuteResult<List<CpCulCyc>> calAndSaveOneCycControlPoints(int Cyc, IEnumerable<IAdjIniPoint> studyPoints)
        {
            QuariLor.CommonExecuteResult<List<CpCulCyc>> res = new QuariLor.CommonExecuteResult<List<CpCulCyc>>();

            long taskId = Task.ID;
            // Loads this cycle's round records for the task; a failed query ends the method before
            // any calculation.
            if (!chBLL.List(t => t.CYC == Cyc && t.TaskId == taskId, out var culChs))
            {
                res.InnerException = new Exception("查询测回数据失败");
                return res;
            }

            var baseCyc = cycBindingbll.GetMostLikelyBaseCyc(Cyc, taskId);
            // A base cycle equal to the cycle itself is replaced by the one before, e.g. cycle 7
            // with base 7 uses base 6.
            if (baseCyc == Cyc)
            {
                baseCyc = Cyc - 1;
            }
            // Point-difference rows for this base/cycle pair must exist; this check runs before
            // the empty-rounds check, so its message takes precedence.
            if (!pointDvdBLL.List(t => t.TaskId == taskId && t.BaseCyc == baseCyc && t.CYC == Cyc, out var pointDvds) || pointDvds.Count == 0)
            {
                res.InnerException = new Exception($"第{Cyc}周期需要重新进行测回统计。");
                return res;
            }

            if (culChs.Count < 1)
            {
                res.InnerException = new Exception(($"第{Cyc}周期计算失败，原因：没有测回数据，请先进行测回统计。"));
                return res;
            }

            // Station info is gathered only for stations that appear in the round records.
            var culStation = culChs.Select(c => c.StationId).Distinct();

            var stInfos = GetStInfo(culStation, Cyc, taskId, CurrentProject.DBName);
            // res is replaced by the recalculated control points, and a failure returns before
            // anything is saved.
            res = RecalCpCoordinate(culChs, studyPoints, pointDvds, stInfos, false);

            if (!res.IsSuccess)
            {
                return res;
            }

            //计算周期差
            if (Cyc > 1)
            {
                //取前5个周期内的基准控制点结果
                var lstCyc = Cyc - 5;
                // The query covers cycles Cyc-5 to Cyc-1, e.g. cycle 8 reads cycles 3 to 7; for
                // cycles 2 to 5 the lower bound reaches zero or below and takes in every earlier
                // cycle.
                if (!cpCycbll.List(t => t.TaskId == Task.ID && t.CYC >= lstCyc && t.CYC < Cyc, out var cps))
                {
                    res.InnerException = new Exception("查询基准点计算数据失败");
                    return res;
                }
                // Descending order lets FirstOrDefault pick the most recent earlier result for
                // each point.
                var culCpsDesc = cps.OrderByDescending(c => c.CYC);
                //默认与最近周期对应的点做周期差
                foreach (var item in res.Content)
                {
                    var foundCp = culCpsDesc.FirstOrDefault(t => t.PointId == item.PointId);
                    if (foundCp == null)
                    {
                        // Points with no earlier result keep their This_d values unchanged.
                        continue;
                    }
                    // Differences are scaled by 1000, e.g. N 100.0023 against 100.0010 gives 1.3.
                    item.This_dN = (item.N - foundCp.N) * 1000.0;
                    item.This_dE = (item.E - foundCp.E) * 1000.0;
                    item.This_dZ = (item.Z - foundCp.Z) * 1000.0;
                }
            }

            //保存到数据库
            var cpcycs = new List<CpCyc>();
            cpcycs.AddRange(res.Content.Select(s =>
            {
                // SetMathRound is applied to each result before it is copied into a CpCyc row
                // carrying the control-point list, equation count and task ID.
                this.SetMathRound(s);
                var a = CloneTool.Clone<CpCyc>(s);
                a.CulByPoints = s.CulByCps;
                a.EquationsCount = s.EquationsCount;
                a.TaskId = Task.ID;
                return a;
            }));
            cpCycbll.AddRange(cpcycs);
            return res;
        }
        #endregion

        #region 计算循环、平差计算相关
        [Description("常规流程的自动计算")]
        async Task<AdjustOneCycDataRes> NormalAdjustOneCycData(IEnumerable<Ch> OneCycChs, IEnumerable<StInfo> OneCycInfos, bool calControlPoint)
        {
            // An empty round list is rejected before First() reads the cycle.
            if (OneCycChs.Count() == 0)
            {
                return (AdjustOneCycDataRes)new AdjustOneCycDataRes().SetInnerExecption(new Exception(FormatHelper.GetWord("NoRoundData")));
            }
            int currentCyc = OneCycChs.First().CYC;
            // Study-point names are copied onto the caller's Ch objects by point ID; rounds with
            // no matching point keep their own name.
            spupdateRecordBLL.ListALLSp(Task.ID, currentCyc, out var sps);
            foreach (Ch ch in OneCycChs)
            {
                Csp sp = sps.FirstOrDefault(t => t.ID == ch.PointId);
                if (sp != null)
                {
                    ch.POINT_NAME = sp.POINT_NAME;
                }
            }

            // AdjustOneCycData neither saves nor computes variations, so both happen here.
            var res = await AdjustOneCycData(OneCycChs, sps, OneCycInfos);
            if (!res.IsSuccess)//也许没有学习点，也许有站失败
            {
                return res;
            }
            var calDecrip = Task.GetCalDescription();
            // In this branch nothing is saved unless IsAutoCalVerAndSaveToDb is set, results are
            // buffered either way, and baseOrInheritCycs is not updated.
            if (!calDecrip.IsCalVerByAdjustor)//如果解算不自动计算方案值，则需要自己计算方案值
            {
                if (IsAutoCalVerAndSaveToDb)
                {
                    var calVerRes = CalVariation(res.Result, calControlPoint);
                    res.IsSuccess = calVerRes.IsSuccess;
                    res.InnerException = calVerRes.InnerException;
                    // The save result is combined with the success flag from CalVariation, so a
                    // failed variation computation is still reported as a failure.
                    res.IsSuccess = cycbll.AddRange(res.Result) && res.IsSuccess;
                }
                AddAdjustedDatasToBuffer(res.Result.ToList<Cyc>());
                return res;
            }
            // In this branch section handling, constant appending and rounding to the project's
            // precisions run before the save, and IsSuccess reflects only the save result.
            if (Task.CoordinateSetSection)
            {
                SetCoordinateDealWithSection(res.Result);
            }
            if (Task.VariationSetSection)
            {
                SetVariationDealWithSection(res.Result);
            }


            AccVarAppendConstValue(res.Result);
            SetMathRound(res.Result, CurrentProject.NVariationPre, CurrentProject.NCoordinatePre);
            res.IsSuccess = cycbll.AddRange(res.Result);

            // The cycle is recorded in baseOrInheritCycs when the adjustment used it as its own
            // base cycle.
            if (res.TotalAdjResultPackage.AdjustInput.BaseCyc == OneCycChs.First().CYC)
            {
                baseOrInheritCycs.Add(currentCyc);
            }
            AddAdjustedDatasToBuffer(res.Result.ToList<Cyc>());
            return res;
        }

        /// <summary>
        /// 非拟稳平差，平差单周期数据，平差方法由task确定。不存储数据，不计算变化量
        /// </summary>
        /// <param name="OneCycChs"></param>
        /// <param name="StudyPoints"></param>
        /// <param name="OneCycInfos"></param>
        /// <returns></returns>
        [Description("非拟稳平差，平差单周期数据，平差方法由task确定。不存储数据，不计算变化量")]
        public async Task<AdjustOneCycDataRes> AdjustOneCycData(IEnumerable<Ch> OneCycChs, IEnumerable<IAdjIniPoint> StudyPoints, IEnumerable<StInfo> OneCycInfos)
        {
            var calDecrip = Task.GetCalDescription();

            AdjustOneCycDataRes res = new AdjustOneCycDataRes();
            // Both emptiness checks run before First() is used to read the cycle.
            if (OneCycChs.Count() < 1)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NoRoundData"));
                return res;
            }
            if (OneCycInfos.Count() < 1)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NoStationRecord"));
                return res;
            }
            int ajustCyc = OneCycChs.First().CYC;
            res.Cyc = ajustCyc;
            //站数不够
            if (calDecrip.IsNeedCheckStCount && Task.IsOnlyCalEnoughStCyc && IsStCountNoEnought(OpeningDB, Task.ID, ajustCyc))
            {
                res.InnerException = new Exception($"第{ajustCyc}周期测站数不够，不进行平差。若需要测站数不够的情况下平差，需要修改【计算参数】");
                return res;
            }
            //平差一： 
            //和上边保持一致，各种前期准备
            CommonExecuteResult<IAdjust> adjustorRes = AdjustorFactory.GetAdjustor(Task.GetAdjustorName(), TaskExtend.GetAdjustorArgs(Task, OpeningDB));
            if (!adjustorRes.IsSuccess)
            {
                res.InnerException = adjustorRes.InnerException;
                return res;
            }
            IAdjust adjustor = adjustorRes.Content;
            adjustor.IsLogDetail = IsLogDetial;
            // The adjustor's log and progress are forwarded with this cycle number, and progress
            // is relabelled with the period and adjustment words.
            adjustor.AdjustLogMsgEvent += (string msg, object s) => { AdjustLogMsgEvent?.Invoke(ajustCyc, msg); };
            adjustor.OnProgressChanged += (ProgressDescription progress) => OnProgressChanged?.Invoke(progress.SetProperties(ProgressCHangeEx.StringCombine(new string[] { FormatHelper.GetWord("ThePeriodFormat", ajustCyc), FormatHelper.GetWord("Adjustment") }, progress.Events)));
            AdjustLogMsgEvent?.Invoke(ajustCyc, $"\r\n= = = {FormatHelper.GetWord("ThePeriodFormat", ajustCyc)} = = =\r\n");
            // OrglD replacement is requested only when the calculation description allows it and
            // the task enables it.
            bool userHistory = calDecrip.IsAllowUseOrglDReplacement && Task.IsUseOrglDReplacement;
            AdjustInput input = await GetTsInferInput<AdjustInput>(OneCycChs, StudyPoints, OneCycInfos, userHistory, TaskExtend.GetAdjustorArgs(Task, CurrentProject.DBName));
            // The instance's specific-station settings are copied into the input before
            // SetAdjustInput completes it.
            input.IsJustCalSpecificStations = IsJustCalSpecificStations;
            input.SpecificStations.AddRange(SpecificStations);
            var sAdjRes = await SetAdjustInput(input, StudyPoints);
            if (!sAdjRes.IsSuccess)
            {
                OnProgressChanged?.Invoke(new ProgressDescription(3, 1, FormatHelper.GetWord("ThePeriodFormat", ajustCyc), FormatHelper.GetWord("Adjustment")).SetProperties(true, sAdjRes.ErrorMessage));
                res.InnerException = sAdjRes.InnerException;
                return res;
            }
            //平差二： 平差计算，按方法计算，格式化输出规范。
            var adjExeResult = await System.Threading.Tasks.Task.Run(() => adjustor.CalOneCycDatas(input));
            if (!adjExeResult.IsSuccess)
            {

                OnProgressChanged?.Invoke(new ProgressDescription(3, 1, FormatHelper.GetWord("ThePeriodFormat", ajustCyc), FormatHelper.GetWord("Adjustment")).SetProperties(true, adjExeResult.ErrorMessage));
                OnImportantMsgEvent?.Invoke(ajustCyc, adjExeResult.ErrorMessage);
                res.InnerException = adjExeResult.InnerException;
                return res;
            }
            foreach (var item in adjExeResult.Content.Results)
            {
                // Results carrying TaskId -1 are given the current task ID; others keep theirs.
                if (item.TaskId == -1)
                {
                    item.TaskId = Task.ID;
                }
            }
            res.IsSuccess = true;
            res.Result.AddRange(adjExeResult.Content.Results);
            // The returned study points are input.Csps as prepared for the adjustment, not the
            // StudyPoints argument.
            res.StudyPoints.AddRange(input.Csps);
            res.TotalAdjResultPackage = adjExeResult.Content;
            return res;
        }

        #region 旧的第一步。
        /// <summary>
        /// 当前周期没有任何一个数据时，拿上周期的数据直接填充
        /// </summary>
        [Description("当前周期没有任何一个数据时，拿上周期的数据直接填充")]
        public void UseLastCycDataAsCurrentData(int currentCyc)
        {
            // Cycle 1 has no earlier cycle to copy from.
            if (currentCyc == 1)//第一个周期，没有之前的周期
            {
                return;
            }
            int lstCyc = currentCyc - 1;
            long taskId = Task.ID;
            // If the query fails nothing is copied; if it returns no rows, empty lists are saved
            // and buffered.
            if (cycbll.List(t => t.CYC == lstCyc && t.TaskId == taskId, out var lastTmosCycs))
            {
                //不知道为什么，直接read的数据，赋值竟然会修改，先在这里设置为History
                foreach (var item in lastTmosCycs)
                {
                    // Records are changed in place: moved to the current cycle, marked as history,
                    // and run through the projection check and this-cycle variation reset before
                    // the same objects are saved and buffered.
                    item.CYC = currentCyc;
                    item.IsHistoryData = true;
                    item.CheckNoProjectionCoord().SetThisVerZero();
                }
                cycbll.AddRange(lastTmosCycs);
                AddAdjustedDatasToBuffer(lastTmosCycs);
            }
        }
        #endregion
        #endregion
    }
}

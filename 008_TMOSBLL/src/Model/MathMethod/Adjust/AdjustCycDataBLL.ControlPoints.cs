/*
 * Checks whether a cycle's control points have moved and recomputes their coordinates station by
 * station. GetCycInfo runs the stability check. It finds an earlier cycle with the same number of
 * stations, gets point displacement records through GetPointDvds (stored ones, or newly computed
 * and saved), and marks every cycle-info record of the cycle as checked and stable or unstable.
 * resetIsSuspectedMove re-derives each record's suspected-move flag from the task's limits.
 * RecalCpCoordinate builds a point set for each station and hands it to AdjustControlPoints.
 * SetBaseCyc rebuilds cycle bindings around a new base cycle, and UpdateSps records study-point
 * updates from the change of each point in this cycle.
 */
using FreeSqlEx;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System.ComponentModel;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Threading.Tasks;
using TsControl.Model;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        [Description("获取周期信息，如果没有检查过稳定性(使用高差差)，那么就检查稳定性并返回")]
        private async Task<CommonExecuteResult<List<CycInfo>>> GetCycInfo(int cyc, IEnumerable<long> Cpids)
        {
            // Checks the stability of the cycle's control points once and stores the result on the
            // cycle-info records. The method returns early with success, without setting Content,
            // when the cycle was already checked, when it is cycle 1, or when no comparable
            // earlier cycle exists.
            long taskId = Task.ID;
            var isListed = cycinfobll.List(t => t.CYC == cyc && t.TaskId == taskId, out var cycInfo);
            if (!isListed)
            {
                return new CommonExecuteResult<List<CycInfo>> { InnerException = cycinfobll.LastException };
            }
            // Once any record of the cycle carries IsCheckedCp, the stability check is not
            // repeated.
            if (cycInfo.Exists(t => t.IsCheckedCp))
            {
                return new CommonExecuteResult<List<CycInfo>> { IsSuccess = true };
            }

            if (cyc == 1)
            {
                return new CommonExecuteResult<List<CycInfo>> { IsSuccess = true };
            }
            // Only observations that are not deleted count, both for the comparison and for the
            // station count used by isLastCycExist. isLastCycExist calls First on this list, so
            // the list must not be empty.
            chBLL.List(t => t.CYC == cyc && t.TaskId == taskId && t.IsDeleted == false, out var OneCycChs);

            var isLastCycExist = this.isLastCycExist(OneCycChs, out var lastCyc);
            if (!isLastCycExist)
            {
                return new CommonExecuteResult<List<CycInfo>> { IsSuccess = true };
            }

            var ress = await GetPointDvds(OneCycChs, lastCyc, Cpids);
            // The assignment both records and tests whether any displacement records came back.
            // With none, the records are not marked as checked, so a later call runs the check
            // again.
            if (ress.IsSuccess = ress.Content.Count > 0)
            {
                // A single suspected-moved control point makes the whole cycle unstable. Every
                // record is then flagged as checked, so later calls stop at the IsCheckedCp test.
                var unStableCps = ress.Content.Where(t => t.IsControlPoint && t.IsSuspectedMove);
                var isUnStable = unStableCps.Count() > 0;
                foreach (var c in cycInfo)
                {
                    c.IsCpUnStable = isUnStable;
                    c.IsCheckedCp = true;
                    cycinfobll.Update(c);
                }
            }
            return new CommonExecuteResult<List<CycInfo>>(cycInfo) { IsSuccess = true };
        }

        [Description("设置新的基准周期")]
        private CommonExecuteResult SetBaseCyc(long taskId, int baseCyc, CycInfoBLL cycinfobll, out CycInfo lastStableCycInfo)
        {
            lastStableCycInfo = null;
            // Bindings at and after baseCyc are deleted first, so the ones rebuilt for baseCyc are
            // the only bindings left in that range.
            cycBindingbll.Delete(t => t.TaskId == taskId && t.CYC >= baseCyc);
            if (!cycBindingbll.ListALL(baseCyc, taskId, pointIds, out var cycBindingBaseKeys))
            {
                return new CommonExecuteResult { InnerException = cycBindingbll.LastException };
            }
            // Each listed binding is restamped to belong to baseCyc, with its BaseKey set to the
            // cycle number as a string, before all of them are saved again.
            foreach (var cbk in cycBindingBaseKeys)
            {
                cbk.BaseKey = baseCyc.ToString();
                cbk.CYC = baseCyc;
            }
            var isSaved = cycBindingbll.AddRange(cycBindingBaseKeys);
            if (!isSaved)
            {
                return new CommonExecuteResult { InnerException = cycBindingbll.LastException };
            }
            // Finds the latest stable cycle before the base cycle. If none is found, a
            // message is raised and the base cycle stays set without inherited values.
            if (!cycinfobll.GetFristDesc(t => t.CYC, t => t.TaskId == taskId && t.CYC < baseCyc && t.IsCpUnStable == false, out lastStableCycInfo) || lastStableCycInfo == null)
            {
                OnImportantMsgEvent?.Invoke(baseCyc, $"{baseCyc}自动设置基准周期失败：{cycinfobll.LastException?.Message}");
                return new CommonExecuteResult { IsSuccess = true };
            }
            // Every binding from baseCyc on is set to inherit from the stable cycle. For example,
            // with baseCyc 8 and cycle 6 as the latest stable cycle, InheritAc becomes true and
            // InheritCyc becomes "6". If either update fails, only a message is raised and the
            // method still returns success.
            var lastStableCyc = lastStableCycInfo.CYC;
            isSaved = cycBindingbll.Update(t => t.InheritAc, true, t => t.TaskId == taskId && t.CYC >= baseCyc);
            if (!isSaved || !cycBindingbll.Update(t => t.InheritCyc, lastStableCyc.ToString(), t => t.TaskId == taskId && t.CYC >= baseCyc))
            {
                OnImportantMsgEvent?.Invoke(baseCyc, $"{baseCyc}自动设置基准周期失败：{cycBindingbll.LastException?.Message}");
            }
            return new CommonExecuteResult { IsSuccess = true };
        }

        public bool RecalCpCoordinate(IEnumerable<Ch> OneCycChs, IEnumerable<IAdjIniPoint> adjIniPoints, IEnumerable<PointDvd> pointDvds, IEnumerable<StInfo> stInfos, bool reConsiderPointIsSuspectedMove, out List<CpCulCyc> cPres)
        {
            // Wrapper over the result-returning overload for callers that use a bool and an out
            // list.
            var result = RecalCpCoordinate(OneCycChs, adjIniPoints, pointDvds, stInfos, reConsiderPointIsSuspectedMove);
            cPres = result.Content;
            return result.IsSuccess;
        }
        [Description(" 逐个测站计算控制点，因为测站内的相对精度非常高，而且联测的时候，最后一个测站的控制点往往是推算过去的，\r\n            相对于第一个测站的控制点，精度已经大大降低\r\n            为了重算后的变化量不会发生太大变化，因此要逐个测站来推算才行 ")]
        public CommonExecuteResult<List<CpCulCyc>> RecalCpCoordinate(IEnumerable<Ch> OneCycChs, IEnumerable<IAdjIniPoint> adjIniPoints, IEnumerable<PointDvd> pointDvds, IEnumerable<StInfo> stInfos, bool reConsiderPointIsSuspectedMove)
        {
            // IsSuccess stays false unless at least one station is adjusted successfully.
            // InnerException keeps the failure of the last station that failed.
            CommonExecuteResult<List<CpCulCyc>> res = new CommonExecuteResult<List<CpCulCyc>> { Content = new List<CpCulCyc>() };
            if (reConsiderPointIsSuspectedMove)//根据平差后的高差差判断，重新考量位移超限点
            {
                foreach (var item in pointDvds)
                {
                    Ch pointChData = OneCycChs.FirstOrDefault(t => t.StationId == item.StationId && t.PointId == item.PointId);
                    if (pointChData != null)
                    {
                        resetIsSuspectedMove(pointChData, item);
                    }
                }
            }
            // The cycle number comes from the first observation, so OneCycChs must not be empty.
            var cyc = OneCycChs.First().CYC;
            // A station is skipped when it has no StInfo, no initial point of its own, or no
            // observed control point.
            foreach (var oneSts in OneCycChs.GroupBy(t => t.StationId))
            {
                var si = stInfos.FirstOrDefault(t => t.PointId == oneSts.Key);
                if (si == null)
                {
                    continue;
                }
                var surP = adjIniPoints.FirstOrDefault(t => t.ID == oneSts.Key);//测站点
                if (surP == null)
                {
                    continue;
                }
                var cpids = new List<IAdjIniPoint>();
                foreach (var item in oneSts)
                {
                    var ap = adjIniPoints.FirstOrDefault(t => t.ID == item.PointId && t.IsControlPoint);
                    // A control point observed several times at the station is added to the set
                    // only once.
                    if (ap != null && !cpids.Contains(ap))
                    {
                        cpids.Add(ap);
                    }
                }
                if (cpids.Count == 0)
                {
                    continue;
                }

                var spids = new List<IAdjIniPoint>();
                // The candidates are taken from all of pointDvds, not only the records of this
                // station. They exclude control points and suspected movers, and they are ordered
                // by ascending dVdSubAvgdVd, so the most stable points come first.
                var pdvds = pointDvds.Where(t => !t.IsControlPoint && !t.IsSuspectedMove).OrderBy(t => t.dVdSubAvgdVd); //找出未参与平差的点,可以利用位移量最小的点们
                foreach (var item in pdvds)
                {
                    var cc = cpids.Count + spids.Count;
                    // A candidate is taken while the set holds fewer than 5 points, or while the
                    // study points number fewer than a third of the candidates (integer division).
                    // Example: 2 control points and 9 candidates. The first three candidates are
                    // added at totals 2, 3 and 4. At the fourth, the total is 5 and 3 < 9/3 is
                    // false, so no more are taken.
                    if (cc < 5 || (spids.Count < pdvds.Count() / 3))
                    {
                        var cp = adjIniPoints.FirstOrDefault(t => t.ID == item.PointId);
                        if (cp != null && !spids.Contains(cp))
                        {
                            spids.Add(cp);
                        }
                    }
                }
                var newDactorPoints = new List<IAdjIniPoint>(cpids.Count + spids.Count);
                newDactorPoints.AddRange(cpids);
                newDactorPoints.AddRange(spids);
                // The station point is added last, after the control points and the study points.
                newDactorPoints.Add(surP);
                var result = AdjustControlPoints(oneSts, newDactorPoints, si);
                // A failure at one station is reported and the loop goes on with the remaining
                // stations.
                if (!result.IsSuccess)
                {
                    res.InnerException = result.InnerException;
                    OnImportantMsgEvent?.Invoke(cyc, $"{cyc}周期重算控制点失败：{result.ErrorMessage} ");
                    continue;
                }
                res.IsSuccess = true;
                res.Content.AddRange(result.Content);
            }
            return res;
        }

        [Description("查找位移分析数据，如果没有就重新计算。会返回多个测站的比较")]
        private async Task<CommonExecuteResult<List<TMOS_DAL.MODEL.PointDvd>>> GetPointDvds(IEnumerable<Ch> OneCycChs, int compareCyc, IEnumerable<long> Cpids)
        {
            // Gets the displacement records comparing this cycle with compareCyc. Stored records
            // have their suspected-move flag re-evaluated. If there are none, or the query fails,
            // the records are computed from the observations of compareCyc and saved.
            var res = new CommonExecuteResult<List<TMOS_DAL.MODEL.PointDvd>>();
            long taskId = Task.ID;
            var PointDvds = new List<TMOS_DAL.MODEL.PointDvd>(OneCycChs.Count());
            var cyc = OneCycChs.First().CYC;
            var dvdBLL = new BaseDbManager<PointDvd>(OpeningDB, AlveTix.DBSetting.GetSetting());
            if (!dvdBLL.List(t => t.TaskId == taskId && t.CYC == cyc && t.BaseCyc == compareCyc, out var pointDvds) || pointDvds.Count == 0)
            {
                var lastChs = GetChDatas(compareCyc, false);
                if (lastChs.Count == 0)
                {
                    // When compareCyc has no observations, a message is raised and the result is
                    // returned with neither IsSuccess nor Content set.
                    OnImportantMsgEvent?.Invoke(cyc, dvdBLL.LastException != null ? dvdBLL.LastException.Message : string.Empty);
                    return res;
                }
                // The records are computed with the instrument precision for LeicaTSTM50 and, in
                // fixed-limit mode, the task's fixed limit. Only Item1 of the returned tuple is
                // used. These new records are not passed through resetIsSuspectedMove here.
                var pdvds = await ChStatisticsBLL.CalDifferentCycPointsdOrgldsAsync(lastChs, OneCycChs, InstrumentPrecisionTool.GetInstrumentPrecision(InstrumentType.LeicaTSTM50), Task.IsDVdToAvgdVdLimitUseFixValue ? new double?(Task.DVdToAvgdVdLimit) : null);

                //每次重新计算都更新数据库
                new PointDvdBLL(OpeningDB).AddRange(pdvds.Item1);
                PointDvds.AddRange(pdvds.Item1);
            }
            else
            {
                foreach (var t in pointDvds)
                {
                    Ch pointChData = OneCycChs.FirstOrDefault(p => p.StationId == t.StationId && p.PointId == t.PointId);
                    resetIsSuspectedMove(pointChData, t);
                }
                PointDvds.AddRange(pointDvds);
            }
            // IsControlPoint is overwritten from Cpids, whatever value was stored or computed.
            PointDvds.ForEach(t => t.IsControlPoint = Cpids.Contains(t.PointId));
            res.IsSuccess = true;
            res.Content = PointDvds;
            return res;
        }
        private void resetIsSuspectedMove(Ch pointChData, PointDvd t)
        {
            // When no matching observation exists, the record's flag is left as it is.
            if (pointChData != null)
            {
                resetIsSuspectedMove(pointChData.dAvgHar, pointChData.dAvgVar, pointChData.dAvgSD, t);
            }
        }
        private void resetIsSuspectedMove(double har, double var, double sd, PointDvd t)
        {
            // In fixed mode, the vertical limit is DVdToAvgdVdLimit and the horizontal limit is
            // three times that value; for example, 2 gives varLimit 2 and disLimit 6. Otherwise
            // both limits are 3 times the square root of diagonal entries of the GetDnez matrix:
            // the first two entries for the horizontal limit, the third for the vertical.
            double disLimit = Task.DVdToAvgdVdLimit * 3, varLimit = Task.DVdToAvgdVdLimit;
            if (!Task.IsDVdToAvgdVdLimitUseFixValue)
            {
                var dnez = BaseAdjustor.GetDnez(new QuariLor.TraverseNet.InstrumentPrecision(), har, var, sd, 1, null);
                disLimit = 3 * Math.Sqrt(dnez[0, 0] + dnez[1, 1]);
                varLimit = 3 * Math.Sqrt(dnez[2, 2]);
            }
            var tdMe = t.dVDMeanError * 2;
            // The flag is first assigned outright here. The horizontal test below can only turn it
            // on. Example: dVDMeanError 0.8 and varLimit 2 give thresholds of 1.6 and 2, so a
            // dVdSubAvgdVd of 1.9 is not flagged and 2.5 is.
            t.IsSuspectedMove = t.dVdSubAvgdVd > tdMe && t.dVdSubAvgdVd > varLimit;
            var Hlength = Math.Abs(t.HorizontalMovement);//>3mm不在学习点附近
            if (Hlength > disLimit && Hlength > 3)
            {
                t.IsSuspectedMove = true;
            }
        }

        [Description("获取上一个测站数和此周期测站数一样的周期")]
        private bool isLastCycExist(IEnumerable<Ch> OneCycChs, out int LastCyc)
        {
            // The search walks back from cyc-1 and takes the first cycle whose distinct station
            // count equals this cycle's. Example: cycle 5 has 3 stations, cycle 4 has 2 and cycle
            // 3 has 3, so LastCyc becomes 3. This query does not filter on IsDeleted.
            var cyc = OneCycChs.First().CYC;
            var taskId = Task.ID;
            var stCount = OneCycChs.Select(t => t.StationId).Distinct().Count();
            int lastCyc = cyc - 1;
            for (; lastCyc > 0; lastCyc--)
            {
                var f = chBLL.SelectDistinct(t => t.StationId, t => t.CYC == lastCyc && t.TaskId == taskId, out var stids);
                if (!f)
                {
                    LastCyc = -1;
                    return false;
                }
                if (stids.Count == stCount)//找到了合适的的上一个周期
                {
                    break;
                }
            }
            // lastCyc reaches 0 when no earlier cycle matches, and also for cycle 1, where the
            // loop never runs.
            if (lastCyc == 0)
            {
                LastCyc = -1;
                return false;
            }
            LastCyc = lastCyc;
            return true;
        }

        [Description("不更新控制点的情况下更新学习点")]
        public void UpdateSps(IEnumerable<CulCyc> culCycs)
        {
            if (!Task.IsAutoUpdateSp)
            {
                return;
            }
            // Nothing is done when automatic study-point updates are off or culCycs is empty.
            if (culCycs.Count() < 1)
            {
                return;
            }
            var cyc = culCycs.First().CYC;
            var overFlowCPs = GetThisVerOverFlowPoints(culCycs);
            var allPointCount = GetHaveCalThisNEZPoint(culCycs);
            // The update is refused when more than half of the points that have a change exceed
            // the limit. Example: with 10 such points, 6 over the limit is refused, while 5 goes
            // ahead.
            if (overFlowCPs.Count > allPointCount * 0.5)
            {
                OnImportantMsgEvent?.Invoke(cyc, $"第{cyc}周期， 本次变化量 > 阈值 的点数多于{50}%，不满足学习点更新条件");
                return;
            }
            // With no point over the limit, or no change at all, the method returns without saving
            // records or raising a message.
            if (overFlowCPs.Count == 0)
            {
                return;
            }
            // For each point over the limit, a record is saved with the new coordinates and target
            // height from that point's CulCyc.
            foreach (var item in overFlowCPs)         //更新学习点
            {
                spupdateRecordBLL.Add(new StudyPointUpdateInfo
                {
                    NewE = item.E,
                    NewN = item.N,
                    NewZ = item.Z,
                    NewTargetHeight = item.TargetHeight,
                    UpdateAtCyc = item.CYC,
                    PointId = item.PointId,
                    IsAutoUpdate = true,
                    TaskId = Task.ID
                });
            }
            OnImportantMsgEvent?.Invoke(cyc, $"第{cyc}周期学习点已更新");
        }

        [Description("获取本次变化量超限的点")]
        private List<CulCyc> GetThisVerOverFlowPoints(IEnumerable<CulCyc> culCycs)
        {
            // Control points and points with no change in this cycle are skipped, so the result
            // covers the same points that GetHaveCalThisNEZPoint counts.
            var list = new List<CulCyc>();
            foreach (var item in culCycs)
            {
                if (item.IsControlPoint || (item.This_dN == 0 && item.This_dE == 0 && item.This_dZ == 0))
                {
                    continue;
                }
                // The fixed setting uses AcceptDisToSp for both limits. Otherwise the limits are 2
                // sigma horizontally and 3 sigma vertically, derived from the point's average
                // observations.
                double horlimt = Task.AcceptDisToSp;
                double varlimt = Task.AcceptDisToSp;
                if (!Task.IsAcceptDisToSpFix)
                {
                    var dnez = BaseAdjustor.GetDnez(new QuariLor.TraverseNet.InstrumentPrecision(), item.dAvgHar, item.dAvgVar, item.dAvgSD, 1, null);
                    horlimt = 2 * Math.Sqrt(dnez[0, 0] + dnez[1, 1]);
                    varlimt = 3 * Math.Sqrt(dnez[2, 2]);
                }
                // The horizontal change is the planar length; for example, dN 3 and dE 4 give 5.
                // The vertical change is the absolute dZ. A point is listed if either change
                // exceeds its limit.
                var thisHOverflowDis = Math.Sqrt(item.This_dN * item.This_dN + item.This_dE * item.This_dE);
                var thisVOverflowDis = Math.Abs(item.This_dZ);
                if (thisHOverflowDis > horlimt || thisVOverflowDis > varlimt)
                {
                    list.Add(item);
                }
            }
            return list;
        }
        private static int GetHaveCalThisNEZPoint(IEnumerable<CulCyc> culCycs)
        {
            // The denominator for the 50% rule in UpdateSps: points that are not control points
            // and have a nonzero change in this cycle.
            return culCycs.Count(t => !t.IsControlPoint && (t.This_dN != 0 || t.This_dE != 0 || t.This_dZ != 0));
        }

        [Description("每3个点进行组合，逐个解算第4个点最接近学习值的坐标值")]
        private CommonExecuteResult<List<CpCulCyc>> AdjustControlPoints(IEnumerable<Ch> oneStPoints, IEnumerable<IAdjIniPoint> csps, StInfo stInfo)
        {
            // The station's observations are averaged for each point. The averaged records are
            // then kept in the order of csps (control points, study points, station point), and
            // points without an average are left out.
            var avgChDatas = CycStatistics.GetAvgCYCbyStGroup(oneStPoints, csps);
            var cpds = new List<CulCyc>();
            foreach (var item in csps)
            {
                var tmp = avgChDatas.FirstOrDefault(t => t.PointId == item.ID);
                if (tmp != null)
                {
                    cpds.Add(tmp);
                }
            }
            // Fewer than four averaged points cannot be adjusted, so the station's message is
            // logged and the failure is returned as an exception.
            if (cpds.Count < 4)
            {
                var result = new CommonExecuteResult<List<CpCulCyc>>();
                var msg = stInfo.STATION_NAME + $"所测点个数不少于4个才能计算\r\n";
                AdjustLogMsgEvent?.Invoke(oneStPoints.First().CYC, msg);
                result.InnerException = new Exception(msg);
                return result;
            }
            return ExhaustionCalCps(csps, cpds, stInfo);
        }
    }
}

/*
 * Adjusts one survey cycle's observation data and, on the automatic path, checks whether the
 * control points are stable before updating their coordinates. Initial must run first so that
 * maxCyc is cached. AdjustOneCycData always takes the normal adjustment. AdjustOneCycData_ checks
 * the current cycle against the last cycle that has the same stations, then recalculates the
 * control coordinates. It uses a second instance to adjust the last and current cycles again,
 * compares the variations, records the new coordinates and can reset the base cycle. Most declined
 * or failed steps fall back to NormalAdjustOneCycData. State shared across calls includes maxCyc,
 * haveReCover and the Sections cache.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using QuariLor;
using AlveTix;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using FreeSqlEx;
using TMOS_DAL.MODEL;
using TsControl.Model;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        /// <summary>
        /// 查找位移分析数据，如果没有就重新计算。会返回多个测站的比较
        /// </summary>
        [Description("查找位移分析数据，如果没有就重新计算。会返回多个测站的比较")]
        private List<PointDvd> GetPointDvds(List<CulCyc> currentCycDatas, List<CulCyc> compareCycData)
        {
            // The early return for empty input keeps ElementAt(0) below from throwing. Every
            // record in currentCycDatas is treated as belonging to the first element's cycle.
            if (currentCycDatas.Count() == 0)
            {
                return new List<PointDvd>();
            }
            // Each station is resolved in this order: results already fetched for this cycle, then
            // a database query, then a fresh calculation.
            var db = new BaseDbManager<PointDvd>(OpeningDB, AlveTix.DBSetting.GetSetting());
            var pdvds = new List<PointDvd>(currentCycDatas.Count());
            var taskId = Task.ID;
            var cyc = currentCycDatas.ElementAt(0).CYC;
            var DBpdvds = GetPointDvdsFromDB(cyc);

            // Stations are handled one at a time. A station with no records in compareCycData adds
            // nothing to the result.
            foreach (var oneStChs in currentCycDatas.GroupBy(t => t.StationId))
            {
                var oneStCompareCyc = compareCycData.Where(t => t.StationId == oneStChs.Key).ToList();
                if (oneStCompareCyc.Count == 0)
                {
                    continue;
                }
                var stId = oneStChs.Key;
                // The base cycle is taken from the first compare record of this station, so all of
                // this station's compare records are assumed to share one cycle.
                var compareCyc = oneStCompareCyc[0].CYC;
                var pdvdTemps = DBpdvds.Where(t => t.BaseCyc == compareCyc && t.StationId == stId).ToArray();
                if (pdvdTemps.Length != 0)
                {
                    pdvds.AddRange(pdvdTemps);
                    continue;
                }
                //数据库中查询
                List<PointDvd> temp;
                // List reports success through its return value and fills temp. Both success and a
                // non-empty result are needed to skip the calculation.
                if (db.List(t => t.TaskId == taskId && t.CYC == cyc && t.BaseCyc == compareCyc && t.StationId == stId, out temp)
                    && temp.Count > 0)
                {
                    pdvds.AddRange(temp);
                    continue;
                }

                //计算
                var chsBase = oneStCompareCyc;
                var chs = oneStChs.ToList();
                // The precision used is fixed to the Leica1200 instrument type, whatever the
                // task's settings are.
                InstrumentPrecision instrumentPrecision = InstrumentPrecisionTool.GetInstrumentPrecision(InstrumentType.Leica1200);
                // The stored limit is passed only when the task is set to use a fixed value;
                // otherwise null is passed.
                var AdjustDvdToAvgDvLimit = Task.IsDVdToAvgdVdLimitUseFixValue ? (double?)Task.DVdToAvgdVdLimit : null;
                var pdvs = ChStatisticsBLL.CalDifferentCycPointsdVD(chsBase, chs, instrumentPrecision, AdjustDvdToAvgDvLimit);
                pdvds.AddRange(pdvs);
                // Saving the new results lets the database branch above find them on the next call
                // for this cycle, base cycle and station.
                db.AddRange(pdvs);
            }
            // The suspected-move flag is reset on every result, cached or newly calculated, from
            // the matching point's average values. Results with no matching station and point keep
            // their flag.
            foreach (var pdvd in pdvds)
            {
                CulCyc c = currentCycDatas.FirstOrDefault(p => p.StationId == pdvd.StationId && p.PointId == pdvd.PointId);
                if (c != null)
                {
                    resetIsSuspectedMove(c.dAvgHar, c.dAvgVar, c.dAvgSD, pdvd);
                }
            }
            return pdvds;
        }

        /// <summary>
        /// Reads the summed variations between baseCyc and currentCyc and fills in point names by
        /// matching PointId to the ID in cspIds. Points with no match keep their existing name.
        /// </summary>
        private List<PointSumThisVer> GetPointSumThisVers(int currentCyc, int baseCyc, IEnumerable<IAdjIniPoint> cspIds)
        {
            var taskId = Task.ID;
            List<PointSumThisVer> result = new List<PointSumThisVer>();
            // The out parameter replaces the list created above.
            cycbll.ListSumThisVer(baseCyc, currentCyc, taskId, out  result);
            foreach (var p in result)
            {
                IAdjIniPoint temp = cspIds.FirstOrDefault(t => t.ID == p.PointId);
                if (temp != null)
                {
                    p.PointName = temp.POINT_NAME;
                }
            }
            return result;
        }

        /// <summary>
        /// 从数据库中读取
        /// </summary>
        private List<Section> GetSections()
        {

            // The lock lets only one caller load the sections. Once the list is non-empty, later
            // calls return the same cached list. A load that returns nothing leaves the list
            // empty, so the next call queries again.
            lock (sectionLocker)
            {
                if (Sections.Count > 0)
                {
                    return this.Sections;
                }
                var sectionBLL = new SectionBLL(CurrentProject.DBName);
                List<Section> data;
                sectionBLL.ListSectionsFillPointIds(Task.ID, out data);
                Sections.AddRange(data);
                return this.Sections;
            }
        }

        /// <summary>
        /// 在执行AdjustOneCycData前需要执行
        /// </summary>
        [Description("在执行AdjustOneCycData前需要执行")]
        public CommonExecuteResult Initial()
        {
            var res = new CommonExecuteResult();
            var taskId = Task.ID;
            // -1 marks maxCyc as not yet loaded. After one successful query the value is kept and
            // never refreshed by this method.
            if (maxCyc == -1)
            {
                int tempMaxCyc;
                // On failure the method returns early with the DAL's last exception, and IsSuccess
                // is never set to true.
                if (!cycinfobll.Max(t => t.CYC, t => t.TaskId == taskId, out tempMaxCyc))
                {
                    res.InnerException = cycinfobll.LastException;
                    return res;
                }
                maxCyc = tempMaxCyc;
            }
            res.IsSuccess = true;
            return res;
        }
        /// <summary>
        /// Always runs the normal adjustment with false, without the control-point update flow
        /// below.
        /// </summary>
        public async Task<AdjustOneCycDataRes> AdjustOneCycData(IEnumerable<Ch> OneCycChs, IEnumerable<StInfo> OneCycInfos)
        {
            return await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);
        }

        /// <summary>
        /// 自动更新学习点、控制点、基准周期，只能单线程使用。能自动计算变化量、并且将结果存储到数据库。
        /// </summary>
        [Description("自动更新学习点、控制点、基准周期，只能单线程使用。能自动计算变化量、并且将结果存储到数据库。"), Obsolete]
        public async Task<AdjustOneCycDataRes> AdjustOneCycData_(IEnumerable<Ch> OneCycChs, IEnumerable<StInfo> OneCycInfos)
        {

            TMOS_DAL.MODEL.CalMethodDescriptionAttribute culDecription = Task.GetCalDescription();
            var cyc = OneCycChs.First().CYC;
            var taskId = this.Task.ID;
            //判断是否自动更新学习点、控制点、基准周期
            if (culDecription.IsEnableAutoUpdateSp && Task.IsAutoUpdateSp == true && cyc != 1 && culDecription.MinControlPointCount != 0)
            {
            }
            else
            {
                return await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);
            }

            var updateCpProgress = new ProgressDescription($"第{cyc}周期", "稳定性检查");

            //需要回退到cyc状态
            if (cyc < maxCyc && !haveReCover)
            {
                spupdateRecordBLL.ReCover(taskId, cyc);
                haveReCover = true;
            }

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 1));
            //找到上个具有相同测站的周期，因为有控制点全网所以一定会存在
            int lastCyc;
            if (!isLastCycExist(OneCycChs, out lastCyc))
            {
                var errorMsg = $"没有找到{cyc}之前具有相同测站数的周期，取消学习点更新";
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 1, true).SetMsgOfCancel(errorMsg));
                OnImportantMsgEvent?.Invoke(cyc, errorMsg);
                return await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);
            }

            //从上个周期查找所有学习点（平差初始值）
            List<IAdjIniPoint> adjIniPoints;
            // The last cycle's initial points serve as starting values and are later overwritten
            // with recalculated control coordinates.
            if (!spupdateRecordBLL.ListAllSpPrevious(taskId, lastCyc, out adjIniPoints))
            {
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 4, false));
                return new AdjustOneCycDataRes
                {
                    InnerException = spupdateRecordBLL.LastException,
                };
            }
            var Cpids = adjIniPoints.Where(t => t.IsControlPoint == true).Select(t => t.ID).Distinct();
            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 2));
            //稳定性判断，取控制点变化量是否超出稳定范围
            var dvdRes = await GetPointDvds(OneCycChs, lastCyc, Cpids);
            // An empty stability result counts as a failure, the same as an unsuccessful call.
            if (!dvdRes.IsSuccess || dvdRes.Content.Count == 0)
            {

                var errorMsg = $"{cyc}周期与{lastCyc}周期稳定性分析失败，取消学习点更新/控制点更新/基准周期设置";
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 2, true).SetMsgOfCancel(errorMsg));
                OnImportantMsgEvent?.Invoke(cyc, errorMsg);
                return await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);
            }
            var pointDvds = dvdRes.Content;
            // A single control point flagged as a suspected move marks the whole cycle unstable.
            var unStableCps = pointDvds.Where(t => t.IsControlPoint && t.IsSuspectedMove);
            var isUnStable = unStableCps.Count() > 0;
            //保存稳定性记录到数据库
            cycinfobll.Update(t => t.IsCpUnStable, isUnStable, t => t.TaskId == taskId && t.CYC == cyc);
            cycinfobll.Update(t => t.IsCheckedCp, true, t => t.TaskId == taskId && t.CYC == cyc);

            //不稳定的话使用上一周期作为控制点，进行平差
            if (isUnStable)
            {
                var errorMsg = $"{cyc}周期控制点{string.Join(",", unStableCps.Select(t => t.POINT_NAME))}不稳定，取消学习点更新/控制点更新/基准周期设置";
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 3, true).SetMsgOfCancel(errorMsg));
                OnImportantMsgEvent?.Invoke(cyc, errorMsg);
                var res = await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);

                res.IsCheckedCp = true;
                res.IsCpUnStable = true;
                return res;
            }


            //自动计算学习点
            var adjbll = new AdjustCycDataBLL(CurrentProject, Task);
            adjbll.OnImportantMsgEvent += (int c, string msg) =>
            {
                OnImportantMsgEvent?.Invoke(cyc, msg);
            };
            adjbll.OnProgressChanged += (ProgressDescription p) =>
            {
                OnProgressChanged?.Invoke(p.SetProperties(ProgressCHangeEx.StringCombine(new[] { FormatHelper.GetWord("ThePeriodFormat", cyc) }, p.Events)));
            };
            var getCycInfoRes = await GetCycInfo(lastCyc, Cpids);
            List<CpCulCyc> cpResults;
            //计算自动更新学习点的结果，成功的话更新
            List<Ch> lastChs;
            // The conditions short-circuit. RecalCpCoordinate and the chBLL query run only if the
            // earlier checks pass. cpResults and lastChs are used after this block only because
            // the else branch always returns.
            if (Task.IsAutoUpdateCp && cyc >= 3 && getCycInfoRes.IsSuccess && getCycInfoRes.Content.Count(t => t.IsCpUnStable) != 0 &&
                adjbll.RecalCpCoordinate(OneCycChs, adjIniPoints, pointDvds, OneCycInfos, false, out cpResults) && chBLL.List(t => t.TaskId == taskId && t.CYC == lastCyc && t.IsDeleted == false, out lastChs))
            {

            }
            //否则以上一周期作为学习点进行平差
            else
            {
                // Fallback: normal adjustment. If it succeeds, the initial points are updated from
                // its result.
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 4, false));

                var res = await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);
                res.IsCheckedCp = true;
                res.IsCpUnStable = false;
                if (res.IsSuccess)
                {
                    UpdateSps(res.Result);
                }
                return res;
            }

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(4, 4, false));

            //更新或添加学习点
            foreach (var p in cpResults)
            {
                var cp = adjIniPoints.Find(t => t.ID == p.PointId);
                if (cp != null)
                {
                    cp.N = p.N;
                    cp.E = p.E;
                    cp.Z = p.Z;
                }
            }


            adjbll.ReSetOnProgressChanged();
            var events = new[] { FormatHelper.GetWord("ThePeriodFormat", cyc), "计算控制点坐标适用性" };
            updateCpProgress.SetProperties(events);
            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(ProgressCHangeEx.StringCombine(events, "新控制点坐标计算上周期")).SetProperties(2, 1));
            //用控制点计算上周期的坐标，用于计算变化量
            AdjustOneCycDataRes lastCycRes = await adjbll.AdjustOneCycData(lastChs, adjIniPoints, getCycInfoRes.Content.Select(t => t.Clone<StInfo>()).ToList());
            if (!lastCycRes.IsSuccess)
            {
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(true, lastCycRes.ErrorMessage));
                OnImportantMsgEvent?.Invoke(cyc, $"{lastCyc}周期平差失败，取消控制点更新/基准周期设置");
                var res = await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);

                res.IsCheckedCp = true;
                res.IsCpUnStable = false;
                if (res.IsSuccess)
                {
                    UpdateSps(res.Result);
                }
                return res;
            }

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(2, 2));


            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(events).SetProperties(4, 1, false));

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(ProgressCHangeEx.StringCombine(events, "新控制点坐标计算本周期")).SetProperties(2, 1));
            // On failure the current cycle's result is returned without the normal-adjustment
            // fallback used elsewhere.
            AdjustOneCycDataRes thisCycRes = await adjbll.AdjustOneCycData(OneCycChs, adjIniPoints, OneCycInfos);
            if (!thisCycRes.IsSuccess)
            {
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(events).SetProperties(4, 1, true).SetMsgOfCancel(thisCycRes.ErrorMessage));
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(ProgressCHangeEx.StringCombine(events, "新控制点坐标计算本周期")).SetProperties(2, 1).SetMsgOfCancel(thisCycRes.ErrorMessage));
                OnImportantMsgEvent?.Invoke(cyc, $"{cyc}周期平差失败，取消控制点更新");
                return thisCycRes;
            }

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(2, 2));

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(events).SetProperties(4, 2, false));

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(ProgressCHangeEx.StringCombine(events, "新控制点坐标计算变化量")).SetProperties(2, 1));
            //计算变化量
            CalVariationBLL.This_Subtraction(thisCycRes.Result.ToList<IThisVariation>(), lastCycRes.Result.ToList<IBaseVariationPoint>(), false);


            //判断是否有会造成严重应力问题的变化量
            var overFlowCount = GetThisVerOverFlowPoints(thisCycRes.Result);
            var pointCount = GetHaveCalThisNEZPoint(thisCycRes.Result);
            // Example: with 10 points calculated, 6 points over the threshold exceeds 5.0 and
            // cancels the update, while exactly 5 does not. The cycle is then marked unstable in
            // the database.
            if (overFlowCount.Count > pointCount * 0.50)
            {
                var cancelReson = $"{cyc}使用新控制点坐标计算本次变化量，大于阈值的超过{50d}%，取消控制点更新";
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(events).SetProperties(4, 3, true).SetMsgOfCancel(cancelReson));
                OnImportantMsgEvent?.Invoke(cyc, cancelReson);
                cycinfobll.Update(t => t.IsCpUnStable, true, t => t.TaskId == taskId && t.CYC == cyc);
                var res = await NormalAdjustOneCycData(OneCycChs, OneCycInfos, false);

                res.IsCheckedCp = true;
                res.IsCpUnStable = false;
                return res;
            }



            //添加学习点更新记录
            AddSpUpdateRecord(cyc, taskId, updateCpProgress, lastCyc, adjIniPoints, events);

            thisCycRes.IsCheckedCp = true;
            thisCycRes.IsCpUnStable = false;
            thisCycRes.IsUpDateCpSuccess = true;

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(events).SetProperties(4, 4));




            // When the method does not enable automatic base cycle setting, the code returns here,
            // before the stored cycle results below are replaced.
            if (!culDecription.IsEnableAutoSetBaseCyc)
            {
                return thisCycRes;
            }
            //自动设置基准周期
            if (Task.IsAutoSetBaseCyc)
            {
                AutoSetBaseCyc(cyc, taskId, updateCpProgress, lastCyc, lastCycRes);
            }


            // The last cycle's variations are recalculated on the new basis, and its stored rows
            // are deleted and then added again, which replaces them.
            adjbll.CalVariation(lastCycRes.Result, true);

            cycbll.Delete(t => t.TaskId == taskId && t.CYC == lastCyc);
            cycbll.AddRange(lastCycRes.Result);

            // If the current cycle's variation calculation fails, its rows are not added, but the
            // last cycle's rows have already been replaced.
            var thisVerRes = CalVariation(thisCycRes.Result, true);
            if (!thisVerRes.IsSuccess)
            {
                OnImportantMsgEvent?.Invoke(cyc, $"第{cyc}周期本次变计算失败，取消控制点更新");
                return thisCycRes;
            }
            cycbll.AddRange(thisCycRes.Result);
            return thisCycRes;
        }

        /// <summary>
        /// Writes one automatic update record per initial point, taking effect from lastCyc with
        /// the point's new coordinates and target height, and reports progress per point.
        /// </summary>
        private void AddSpUpdateRecord(int cyc, long taskId, ProgressDescription updateCpProgress, int lastCyc, List<IAdjIniPoint> adjIniPoints, string[] events)
        {
            OnImportantMsgEvent?.Invoke(cyc, $"第{cyc}周期更新控制点坐标，从{lastCyc}开始使用");
            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(2, 2));

            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(ProgressCHangeEx.StringCombine(events, "更新控制点坐标")).SetProperties(adjIniPoints.Count, 1));
            //添加学习点更新记录
            foreach (var p in adjIniPoints)
            {
                // The progress position is 1-based: the first point reports 1 of Count.
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(adjIniPoints.Count, adjIniPoints.IndexOf(p) + 1));

                spupdateRecordBLL.Add(new StudyPointUpdateInfo
                {
                    IsAutoUpdate = true,//表示自动更新学习点记录
                    NewN = p.N,
                    NewE = p.E,
                    NewZ = p.Z,
                    NewTargetHeight = p.TargetHeight,
                    PointId = p.ID,
                    TaskId = taskId,
                    UpdateAtCyc = lastCyc
                });
            }
        }

        /// <summary>
        /// Resets the base cycle to lastCyc only when enough points exceed the threshold under the
        /// new control coordinates. A failure is reported but does not stop the caller.
        /// </summary>
        private void AutoSetBaseCyc(int cyc, long taskId, ProgressDescription updateCpProgress, int lastCyc, AdjustOneCycDataRes lastCycRes)
        {
            bool setBaseCycAllow = true;
            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(FormatHelper.GetWord("ThePeriodFormat", cyc), "计算新基准下上周期本次量").SetProperties(2, 1));
            //设置基准周期之前先检查下，用新控制点计算上周期本次量，如果变化量超过阈值的有一般，那么就可以设置基准周期
            var cycDatas = GetMulCycDatas(lastCyc - 5, lastCyc);
            var calVariationBLL = new CalVariationBLL(Task, OpeningDB);
            calVariationBLL.ThisVariation(lastCycRes.Result.ToList<IThisVariation>(), cycDatas, false);
            var haveCalThisNEZPoints = GetHaveCalThisNEZPoint(lastCycRes.Result);
            var overFlowCount = GetThisVerOverFlowPoints(lastCycRes.Result);
            // Example: with 20 calculated points the bound is 6. Five points over the threshold
            // block the reset, while six allow it.
            if (overFlowCount.Count < haveCalThisNEZPoints * 0.3)
            {
                OnImportantMsgEvent?.Invoke(cyc, $"第{lastCyc}使用新的控制点坐标计算，本次量 > 阈值点少于30%，达不到重设基准周期条件");
                setBaseCycAllow = false;
            }
            else
            {
                OnImportantMsgEvent?.Invoke(cyc, $"第{lastCyc}使用新的控制点坐标计算，本次量 > 阈值点多于30%，需要重设基准周期");

            }
            OnProgressChanged?.Invoke(updateCpProgress.SetProperties(2, 2));

            if (setBaseCycAllow)
            {

                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(FormatHelper.GetWord("ThePeriodFormat", cyc), "自动设置基准周期").SetProperties(2, 1));
                CycInfo inheritCycInfo;
                // inheritCycInfo is non-null when the new base cycle inherits accumulated values
                // from an earlier cycle, and the message then names that cycle.
                var baseRes = SetBaseCyc(taskId, lastCyc, cycinfobll, out inheritCycInfo);
                if (!baseRes.IsSuccess)
                {
                    OnProgressChanged?.Invoke(updateCpProgress.SetProperties(FormatHelper.GetWord("ThePeriodFormat", cyc), "自动设置基准周期").SetProperties(2, 1, false).SetMsgOfCancel(baseRes.ErrorMessage));
                    OnImportantMsgEvent?.Invoke(cyc, $"第{cyc}自动设置基准周期失败：{baseRes.ErrorMessage}");
                }
                else
                {
                    if (inheritCycInfo != null)
                    {
                        OnImportantMsgEvent?.Invoke(cyc, $"重设基准周期完成，从{lastCyc}周期开始以{lastCyc}为基准周期，并继承第{inheritCycInfo.CYC}周期累计量");
                    }
                    else
                    {
                        OnImportantMsgEvent?.Invoke(cyc, $"重设基准周期完成，从{lastCyc}周期开始以{lastCyc}为基准周期");
                    }
                }
                OnProgressChanged?.Invoke(updateCpProgress.SetProperties(FormatHelper.GetWord("ThePeriodFormat", cyc), "自动设置基准周期").SetProperties(2, 2));
            }
        }
    }
}

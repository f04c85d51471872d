/*
 * Builds the adjustment input for one cycle of a monitoring task and supplies a previous cycle's
 * data for comparison. GetTsInferInput loads a cycle's rounds, study points and station infos, and
 * averages the rounds into unadjusted cycle data. It then adds the constraint and correction lists
 * that the task enables. GetLastCycData loads the previous cycle and checks each station group of
 * the current cycle. If a group's stations were not all measured in that cycle, their data is
 * replaced with averaged rounds from the nearest earlier cycle in which every station has rounds.
 * Two caches are shared across calls, each guarded by its own locker: TsInferInputBuffers holds
 * recent cycle inputs, and totalAccVarAppendConsts holds constant lists keyed by FromCyc.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        public const int BUFFERCONST = 2000;
        private const int checkStabilyProgressCount = 4;
        [Description("本次变化量超限占超n%时，本周期不稳定")]
        private const double MaxThisVerOverFlowPrecent = 0.5;

        /// <summary>
        /// CurrentProject supplies the database name passed to GetStInfo; Task supplies the ID that
        /// scopes every database query here and the calculation description that turns features on
        /// or off.
        /// </summary>
        public readonly TMOSProject CurrentProject;
        private readonly IEnumerable<PointId> pointIds;

        private readonly string OpeningDB;
        private readonly CycBindingBaseKeyBLL cycBindingbll;
        public readonly TMOSTask Task;
        private readonly CycBLL cycbll;
        private readonly CpCycBLL cpCycbll;
        private readonly ChBLL chBLL; private readonly StudyPointBLL spbll; private readonly StudyPointUpDateRecordBLL spupdateRecordBLL;
        private readonly ReferCoordBLL qsRefbll;
        private readonly QuasiSteadyAdjustorBaseBLL cycBasebll; private readonly CycFixCoordinateBaseBLL cycFixCoordinateBaseBLL;
        /// <summary>
        /// Counted per station to see whether a station has any CycInfo row up to a cycle before
        /// replacement rounds are searched for.
        /// </summary>
        private readonly CycInfoBLL cycinfobll;
        private readonly TMOSAppendConstrainBLL appendConstrainBLL;
        private readonly HdVdHarCorrectionBLL hdVdHarCorrectionBLL;
        private readonly AccVarAppendConstBLL accVarAppendConstBLL;
        private readonly TMOSCenteringCorrBLL centeringCorrBLL;
        private readonly OriglDataReplaceBLL origlDataReplaceBLL;
        private readonly OriginalDataBLL originalDataBLL;
        private readonly PointDvdBLL pointDvdBLL;
        /// <summary>
        /// Loads the previous cycle's input and, one station group of the current cycle at a time,
        /// replaces the previous data of groups that were not measured together in that cycle.
        /// Returns a default result early when lastCyc is 0 or the current cycle has no rows.
        /// </summary>
        private async Task<CommonExecuteResult<TsInferInput>> GetLastCycData(List<CulCyc> thisCycDatas, int lastCyc, bool userHistory, string base64ExtralArgs)
        {
            if (lastCyc == 0) return new CommonExecuteResult<TsInferInput>();
            if (thisCycDatas.Count == 0) return new CommonExecuteResult<TsInferInput>();

            // A failed lookup of the previous cycle does not abort; it becomes an empty input
            // whose Cyc is lastCyc. With lastCyc = 8 the search for replacement data then
            // starts at cycle 7.
            var getlastRes = await GetTsInferInput(lastCyc, false, userHistory, base64ExtralArgs);
            if (!getlastRes.IsSuccess)
            {
                getlastRes.IsSuccess = true;
                getlastRes.Content = new TsInferInput();
                getlastRes.Content.Cyc = lastCyc;
            }
            TsInferInput lstCycDatas = getlastRes.Content;
            int lstCyc = getlastRes.Content.Cyc;
            // Empty arrays are passed for centering corrections and appended constraints, so only
            // the current cycle's rows feed the split into station groups.
            var stationsGroups = AutoSplitStAdjustor.SplitStationDatas(thisCycDatas, new BaseCenteringCorr[0], new BaseAppendConstrain[0]);
            foreach (var stations in stationsGroups)
            {
                // With IsJustCalSpecificStations set, a group is handled only if at least one of
                // its stations is in SpecificStations; other groups keep the previous cycle's data
                // as loaded.
                if (this.IsJustCalSpecificStations)
                {
                    bool isCalThisGroup = false;
                    foreach (var st in stations.GroupBy(t => t.StationId))
                    {
                        if (this.SpecificStations.Contains(st.Key))
                        {
                            isCalThisGroup = true;
                            break;
                        }
                    }
                    if (!isCalThisGroup) continue; //只是计算制定的测站组
                }

                //这个测站组在上一周期中没有完全同步perSecVolState，说明不是一组同步测量的数据，使用上个周期的替换
                bool isOneStMissingAtLstCyc = false;
                // A group counts as incomplete as soon as one of its stations has no unadjusted
                // row in the previous cycle; checking stops at the first such station.
                var stIds = stations.Select(t => t.StationId).Distinct().ToArray();
                foreach (var st in stIds)
                {
                    if (null == lstCycDatas.UnAdjustCycData.FirstOrDefault(t => t.StationId == st))
                    {
                        isOneStMissingAtLstCyc = true;
                        break;
                    }
                    //如果需要参考上周期的平差结果，则必须该周期也要在上一个周期中计算出平差结果
                    if (Task.GetCalDescription().IsNeedLastCycAjustedData)
                    {
                        // The adjusted results are fetched again for each station checked; a
                        // station that has raw rows but no adjusted result in lstCyc also marks
                        // the group incomplete.
                        var lstCycData = GetCycAdjustedDatas(lstCyc);
                        if (null == lstCycData.FirstOrDefault(t => t.StationId == st))
                        {
                            isOneStMissingAtLstCyc = true;
                            break;
                        }
                    }
                }
                if (!isOneStMissingAtLstCyc)
                {
                    continue;//分组数据同步完整，不需要找历史周期
                }
                var replaceStationDatas = new List<CulCyc>();
                //为了防止cyc=1,从cycinfo里找所有以passnumber=1被忽略的测回，再用测回平均
                var getFromTsInputBufRes = getStationGroupReplaceDataFromDb(lstCyc - 1, stIds);
                if (getFromTsInputBufRes.IsSuccess && getFromTsInputBufRes.Content.Count > 0)
                {
                    // lstCycDatas is the same object as getlastRes.Content, so this changes the
                    // Cyc of the returned input; when several groups are replaced, the last
                    // replacement's cycle remains, while the local lstCyc used for the checks
                    // keeps the looked-up value.
                    getlastRes.Content.Cyc = getFromTsInputBufRes.Content[0].CYC;
                    replaceStationDatas = getFromTsInputBufRes.Content;
                }
                else
                {
                    List<string> stNames = new List<string>(stIds.Count());
                    foreach (var stid in stIds)
                    {
                        var target = stations.FirstOrDefault(t => t.StationId == stid);
                        if (target != null)
                        {
                            stNames.Add(target.StationName);
                        }
                    }
                    // The message is tagged with lastCyc + 1, the cycle being calculated; the
                    // group then keeps whatever the previous cycle had for it.
                    OnImportantMsgEvent?.Invoke(lastCyc + 1, $"{string.Join(",", stNames)}没有在{lastCyc}周期和之前的周期有数据");
                }
                if (replaceStationDatas.Count > 0)
                {
                    // Every row of the group's stations is removed before the replacements are
                    // added, so a station that the replacement does not cover no longer appears in
                    // the previous cycle's data.
                    foreach (var st in stIds)
                    {
                        lstCycDatas.UnAdjustCycData.RemoveAll(t => t.StationId == st);
                    }
                    lstCycDatas.UnAdjustCycData.AddRange(replaceStationDatas);
                    var stInfoNames = stations.Select(t => t.StationName).Distinct();
                    string stNamesStr = string.Join("、", stInfoNames);
                    OnImportantMsgEvent?.Invoke(thisCycDatas[0].CYC,
                        $"计算第{thisCycDatas[0].CYC}周期：没有在第{lstCyc}中同时找到测站{stNamesStr}数据，使用第{replaceStationDatas[0].CYC}周期数据作为上一周期数据");
                }
            }
            return getlastRes;
        }
        /// <summary>
        /// 获取上周期的平差结果
        /// </summary>
        /// <param name="lastCycDatas"></param>
        /// <returns></returns>
        private List<Cyc> GetLastCycAdjustedData(List<CulCyc> lastCycDatas)
        {
            List<Cyc> lstAdjedCycs = new List<Cyc>(500);
            foreach (var oneSt in lastCycDatas.GroupBy(t => t.StationId))
            {
                // Only the first row's CYC of each station chooses the adjusted results, so a
                // station filled from an older cycle gets that cycle's results. Example: station 3
                // with rows from cycle 7 and station 4 with rows from cycle 9 read adjusted data
                // of cycles 7 and 9.
                int cyc = oneSt.First().CYC;
                var adjedResults = GetCycAdjustedDatas(cyc);
                lstAdjedCycs.AddRange(adjedResults.Where(t => t.StationId == oneSt.Key));
            }
            return lstAdjedCycs;
        }
        /// <summary>
        /// 从数据库的CYCINFO，TsModel表中查找距离cyc最近的stIds测量数据,从最近的周期往之前周期回朔
        /// </summary>
        /// <param name="lstCyc"></param>
        /// <param name="stIds"></param>
        /// <returns></returns>
        private CommonExecuteResult<List<CulCyc>> getStationGroupReplaceDataFromDb(int lstCyc, IEnumerable<long> stIds)
        {
            // Only stations with at least one CycInfo row of this task at or before lstCyc are
            // searched for; a station without such a row, or whose count query fails, is left out
            // and cannot stop a cycle from matching.
            List<long> cycInfoExistsStIds = new List<long>(stIds.Count());
            var taskId = Task.ID;
            foreach (var stid in stIds)
            {
                if (cycinfobll.Count(t => t.PointId == stid && t.CYC <= lstCyc && t.TaskId==taskId, out long count) && count > 0)
                {
                    cycInfoExistsStIds.Add(stid);
                }
            }
            // Walks back one cycle at a time, skipping cycles without rounds or where any searched
            // station has none. Example: lstCyc = 7 with stations 11 and 12; cycle 7 has only 11,
            // cycle 6 has both, so cycle 6's rounds are averaged and returned. Cycle 0 is never
            // searched.
            while (lstCyc > 0)
            {
                var OneCycCHs = GetChDatas(lstCyc);
                if (OneCycCHs == null || OneCycCHs.Count == 0)
                {
                    lstCyc--;
                    continue;
                }
                var chRes = getStationGroupReplaceData(cycInfoExistsStIds, OneCycCHs);
                if (!chRes.IsSuccess)
                {
                    lstCyc--;
                    continue;
                }
                //平均后的周期数据没有重复的站点，最后只能是1个周期
                return new CommonExecuteResult<List<CulCyc>>( CycStatistics.GetAvgCYCbyStGroup(chRes.Content));
            }
            return new CommonExecuteResult<List<CulCyc>>();
        }

        /// <summary>
        /// Succeeds only if each station in stIds adds at least one round. At the first station
        /// that adds none it stops with IsSuccess false, leaving the rows gathered so far in
        /// Content. With an empty stIds it succeeds with an empty list.
        /// </summary>
        private static CommonExecuteResult<List<Ch>> getStationGroupReplaceData(IEnumerable<long> stIds, IEnumerable<Ch> lstCycUnAdjustCycData)
        {
            bool isSuccess = true;
            List<Ch> rtnStCycDatas = new List<Ch>(500);
            foreach (var st in stIds)
            {
                int oldCount = rtnStCycDatas.Count;
                rtnStCycDatas.AddRange(lstCycUnAdjustCycData.Where(t => t.StationId == st));
                if (oldCount == rtnStCycDatas.Count)
                {
                    //说明有测站在上一周期中没有找到对应的测量数据
                    isSuccess = false;
                    break;
                }
            }
            return new CommonExecuteResult<List<Ch>>()
            {
                IsSuccess = isSuccess,
                Content = rtnStCycDatas
            };
        }
        /// <summary>
        /// 获取周期的输入数据
        /// 注意：方法中G和卫星的XYZ会赋值，测站、X方向归零值，H加常数都会赋值
        /// </summary>
        /// <param name="cyc"></param>
        /// <returns></returns>
        private async Task<CommonExecuteResult<TsInferInput>> GetTsInferInput(int cyc, bool isBaseCyc, bool useHistoryData, string extralBase64Args)
        {
            // The buffer is keyed by cycle alone: isBaseCyc, useHistoryData and the extra
            // arguments are not compared, so a hit returns the input built by whichever call first
            // loaded that cycle. A clone is returned so the caller can change it without touching
            // the buffer.
            lock (TsInferInputBuffersLocker)
            {
                var buf = TsInferInputBuffers.FirstOrDefault(t => t.Cyc == cyc);
                if (buf != null) return new CommonExecuteResult<TsInferInput>(buf.Clone());
            }
            var res = new CommonExecuteResult<TsInferInput>();
            // A failed read returns at once, carrying the exception, without adding anything to
            // the buffer.
            if (!spupdateRecordBLL.ListALLSp(Task.ID, cyc, out List<Csp> sps))
            {
                res.InnerException = spbll.LastException;
                return res;
            }

            // The empty check also protects the generic overload, which takes the cycle number
            // from the first round and would fail on an empty sequence.
            List<Ch> OneCycCHs =GetChDatas(cyc, isBaseCyc);
            if (OneCycCHs.Count == 0)
            {
                return res.SetInnerExecption($"第{cyc}周期没有测回数据，在查找{(isBaseCyc ? "基准周期" : "上周期")}时发生!");
            }
            var taskId = Task.ID;
            var stinfos = GetStInfo(OneCycCHs.Select(t => t.StationId).Distinct(), cyc, taskId, CurrentProject.DBName);

            #region 读取周期的原始数据及加改正处理
            res.Content = await GetTsInferInput<TsInferInput>(OneCycCHs, sps, stinfos, useHistoryData, extralBase64Args);
            res.Content.Cyc = cyc;
            
            #endregion

            res.IsSuccess = true;
            lock (TsInferInputBuffersLocker)
            {
                // Eviction is oldest-first: index 0 holds the entry added earliest.
                if (TsInferInputBuffers.Count > 5)
                {
                    TsInferInputBuffers.RemoveAt(0); //始终保持5个缓存
                }
                // The stored object is a clone of the instance returned to this caller, so changes
                // made by this caller do not reach later buffer hits.
                TsInferInputBuffers.Add(res.Content.Clone());
            }
            return res;
        }

        /// <summary>
        /// Builds one cycle's input in a fixed order: parameters, averaging, history replacement,
        /// study-point filtering, then optional constraints. OneCycChs must not be empty, since the
        /// cycle number comes from its first round.
        /// </summary>
        public async Task<T> GetTsInferInput<T>(IEnumerable< Ch> OneCycChs,IEnumerable< IAdjIniPoint> StudyPoints,IEnumerable<StInfo> OneCycInfos, bool useHistoryData,string extralBase64Args) where T : TsInferInput, new()
        {
            T input = new T();
            input.ExtralArgs = extralBase64Args;
            //给周期平差参数赋值
            var taskClone = Task.Clone();
            var calDescription = Task.GetCalDescription();
            if (!calDescription.IsEnableCalErrorEllipse)
                taskClone.CalAdjustAcc = false;//不需要平差精度评定
            if (!calDescription.IsEnableReCalApproCoord)
            {
                taskClone.ReCalStudyPoint = false;//不需要再计算概略坐标
                taskClone.InferTraverFirst = false;//不需要推算尽量作为校核
            }
            #region 测站组数据拆分
            input.CalParam = taskClone;

            int ajustCyc = OneCycChs.First().CYC;
            input.Cyc = ajustCyc;
            // Log messages raised during averaging reach AdjustLogMsgEvent tagged with this cycle.
            var msgLogHandler = new Action<string>((string msg) => { this.AdjustLogMsgEvent?.Invoke(ajustCyc, msg); });
            (var unAdjustCycData, var chs) = CycStatistics.GetHaveSpAvgCycDatas(OneCycChs, StudyPoints, msgLogHandler);
            input.Chs.AddRange(chs);
            input.UnAdjustCycData.AddRange(unAdjustCycData);
            input.StInfos.AddRange(OneCycInfos);
            #endregion

            #region 历史缺失测站替换
            if (useHistoryData)
            {
                //最近的历史周期没有找到数据，则使用上N个周期的平均数据作为补漏数据
                await OrgldReplaceAsync(ajustCyc, OneCycChs, StudyPoints.Where(t => t.IsControlPoint).Select(t => t.ID).Distinct(), input);
            }
            #endregion

            // Filtering runs after the history step, so points of any rows that step leaves in
            // UnAdjustCycData are also kept.
            var usefulStudyPoints = getUsefulStudyPoints(input.UnAdjustCycData, StudyPoints);
            input.Csps.AddRange(usefulStudyPoints);

            #region 其他约束数据缓存
            // Each list is loaded for this cycle only when the matching switch on the cloned task
            // is set.
            if (taskClone.IsUseAppendConstrain) input.AppendConstrains.AddRange(GetTMOSAppendConstrains(ajustCyc));
            if (taskClone.IsUseCentralCorrection) input.CenteringCorrs.AddRange(GetCenteringCorrections(ajustCyc));
            if (taskClone.IsAdjObsdataAppCorrValue) input.HdVdHarCorrections.AddRange(GetHdVdHarCorrections(ajustCyc));
            #endregion


            return input;
        }


        /// <summary>
        /// Keeps a clone of each study point whose ID appears as a PointId or a StationId in the
        /// report; an empty report gives an empty list. Example: one row with station 5 and point
        /// 9, and points 5, 9 and 12, keep clones of 5 and 9 and drop 12.
        /// </summary>
        private List<IAdjIniPoint> getUsefulStudyPoints(IEnumerable<CulCyc> ChReport, IEnumerable<IAdjIniPoint> sps)
        {
            if (ChReport.Count() == 0)
                return new List<IAdjIniPoint>();
            List<IAdjIniPoint> IAdjIniPoints = new List<IAdjIniPoint>();
            var spIds = ChReport.Select(s => s.PointId).Distinct();
            var stationIds = ChReport.Select(s => s.StationId).Distinct();
            foreach (IAdjIniPoint sp in sps)
            {
                if (IAdjIniPoints.Contains(sp)) continue;
                //!!!精化概略坐标时，筛选点的标志不要用IsUse标志，因为后续需要前后视，测站会设置为不使用
                //这个地方其实要放置到精化概略坐标的LIST里，
                if (!spIds.Contains(sp.ID) && !stationIds.Contains(sp.ID))
                    continue;
                IAdjIniPoint spnew = sp.Clone();
                IAdjIniPoints.Add(spnew);
            }
            return IAdjIniPoints;
        }
        /// <summary>
        /// Returns the constants of the latest FromCyc not above currentCyc, with one row per
        /// PointId, and caches each such list under its FromCyc.
        /// </summary>
        private List<AccVarAppendConst> GetAccVarAppendConsts(int currentCyc)
        {
            // Every call reads the latest FromCyc at or before currentCyc from the database. The
            // rows are loaded only when that FromCyc is not cached yet.
            long taskId = Task.ID;
            bool hasMax = accVarAppendConstBLL.Max(t => t.FromCyc, t => t.FromCyc <= currentCyc && t.TaskId == taskId, out int maxCyc);
            bool isCached;
            lock (totalAccVarAppendConstsLocker)
            {
                isCached = totalAccVarAppendConsts.ContainsKey(maxCyc);
            }
            // A FromCyc of 0 is treated like no row at all. Example: rows with FromCyc 3 and 7 and
            // currentCyc 10 give maxCyc 7, and the first call loads the FromCyc 7 rows. A later
            // call with currentCyc 9 also gets 7 and uses the cache, while currentCyc 5 gives 3
            // and loads those rows.
            if (!hasMax || maxCyc == 0 || !isCached)
            {
                // When no row exists, or the query fails, an empty list is cached under the key
                // returned by the failed query. This entry does not stop later calls from reading
                // the database.
                if (!hasMax || maxCyc == 0)
                {
                    lock (totalAccVarAppendConstsLocker)
                    {
                        if (!totalAccVarAppendConsts.ContainsKey(maxCyc))
                        {
                            totalAccVarAppendConsts.Add(maxCyc, new List<AccVarAppendConst>());
                        }
                    }
                    return new List<AccVarAppendConst>();
                }
                accVarAppendConstBLL.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out var accVarAppendConsts);
                List<AccVarAppendConst> accVarAppendConstsForCyc = new List<AccVarAppendConst>(accVarAppendConsts.Count);
                // Duplicate PointIds keep only their first row in the order returned; two rows for
                // point 4 leave just the first.
                for (int i = 0; i < accVarAppendConsts.Count; i++)
                {
                    if (null != accVarAppendConstsForCyc.FirstOrDefault(t => t.PointId == accVarAppendConsts[i].PointId)) continue;
                    accVarAppendConstsForCyc.Add(accVarAppendConsts[i]);
                }
                lock (totalAccVarAppendConstsLocker)
                {
                    // Another call may have stored the same FromCyc meanwhile; the list stored
                    // first stays in the cache, and this call still returns its own list.
                    if (!totalAccVarAppendConsts.ContainsKey(maxCyc))
                    {
                        totalAccVarAppendConsts.Add(maxCyc, accVarAppendConstsForCyc);
                    }
                }

                return accVarAppendConstsForCyc;
            }
            else
            {
                lock (totalAccVarAppendConstsLocker)
                {
                    // Serves the largest cached key not above currentCyc, a set that includes
                    // maxCyc because it is cached and at most currentCyc.
                    var queryRes = totalAccVarAppendConsts.Where(t => t.Key <= currentCyc);
                    if (queryRes.Count() > 0)
                    {
                        int cyc = queryRes.Max(t => t.Key);
                        return totalAccVarAppendConsts.FirstOrDefault(t => t.Key == cyc).Value;
                    }
                    return new List<AccVarAppendConst>(0);
                }
            }
        }

    }
}

/*
 * Loads one task's cycle bindings, constraints, corrections, quasi-steady bases and fixed
 * coordinates into dictionaries keyed by cycle, and keeps per-cycle database data in
 * capacity-bounded, lock-guarded list caches. InitialBeforeCalMulCycs fills the dictionaries for
 * the current Task.ID, dropping duplicate rows and grouping the rest by cycle. Each Get method
 * first checks its cache under a lock, then reads the database, then stores the rows through an
 * Add...ToBuffer helper. That helper replaces the cycle's entry and, near capacity, evicts one
 * entry whose cycle is not listed in baseOrInheritCycs. Cache hits return a new list over the same
 * item objects.
 */
using FreeSqlEx;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 周期数据管理类
    /// </summary>
    public partial class AdjustCycDataBLL
    { 
        #region  初始化数据，超强加速

        /// <summary>
        /// Run this before a multi-cycle calculation so that the total... dictionaries and
        /// quasiSteadyAdjustorBases are filled. Nothing here clears them first, so each call
        /// appends rows to whatever is already there.
        /// </summary>
        [Description("计算多周期前初始化，加快速度")]
        public void InitialBeforeCalMulCycs()
        {
            long taskId = Task.ID;
            List<CycBindingBaseKey> cycInheritCycBindings;
            cycBindingbll.List(t => t.TaskId == taskId, out cycInheritCycBindings);
            int intResult;
            foreach (CycBindingBaseKey item in cycInheritCycBindings)
            {
                // BaseKey and InheritCyc are strings. A value that does not parse as an int leaves
                // BaseCyc or InheritCYC unchanged, because intResult is only assigned on success.
                if (int.TryParse(item.BaseKey, out intResult))
                {
                    item.BaseCyc = intResult;
                }
                if (int.TryParse(item.InheritCyc, out intResult))
                {
                    item.InheritCYC = intResult;
                }
            }

            List<CycBindingBaseKey> cycbinding;
            foreach (var item in cycInheritCycBindings)
            {
                // Groups the bindings by CYC. A cycle's list is created with BUFFERCONST capacity
                // the first time that cycle is seen.
                if (totalCycbindingBuffers.ContainsKey(item.CYC))
                {
                    cycbinding = totalCycbindingBuffers[item.CYC];
                }
                else
                {
                    cycbinding = new List<CycBindingBaseKey>(BUFFERCONST);
                    totalCycbindingBuffers.Add(item.CYC, cycbinding);
                }
                cycbinding.Add(item);
            }
            List<int> canNotCal;
            // A cycle with fewer than 3 bindings is dropped. For example, cycle 5 with two
            // bindings is removed and cycle 6 with three is kept. The keys are gathered in
            // canNotCal first, because removing from a Dictionary while enumerating it throws.
            if (totalCycbindingBuffers.Values.Count > 0)
            {
                canNotCal = new List<int>(10);
                foreach (var item in totalCycbindingBuffers)
                {
                    if (item.Value.Count < 3)
                    {
                        canNotCal.Add(item.Key);
                    }
                }
                foreach (var item in canNotCal)
                {
                    totalCycbindingBuffers.Remove(item);
                }
            }

            #region 记录现有的附合坐标情况
            List<TMOSAppendConstrain> appendConstrains;

            appendConstrainBLL.List(t => t.TaskId == taskId, out appendConstrains);
            List<TMOSAppendConstrain> allowAppConst = new List<TMOSAppendConstrain>(appendConstrains.Count);
            for (int i = 0; i < appendConstrains.Count; i++)
            {
                var constrain = appendConstrains[i];
                // The duplicate check scans the rows already kept, so the first row for each
                // (FromCyc, P1Id, P2Id) wins and later ones are skipped. The cost grows with the
                // square of the row count. Kept rows are then grouped by FromCyc.
                if (allowAppConst.FirstOrDefault(t => t.FromCyc == constrain.FromCyc
                            && t.P1Id == constrain.P1Id
                            && t.P2Id == constrain.P2Id) != null)
                {
                    continue;
                }
                allowAppConst.Add(constrain);
                List<TMOSAppendConstrain> subConstrain;
                if (totalAppendConstrains.ContainsKey(constrain.FromCyc))
                {
                    subConstrain = totalAppendConstrains[constrain.FromCyc];
                }
                else
                {
                    subConstrain = new List<TMOSAppendConstrain>(BUFFERCONST);
                    totalAppendConstrains.Add(constrain.FromCyc, subConstrain);
                }
                subConstrain.Add(constrain);
            }
            #endregion

            #region 缓存所有加入后符合情形
            List<HdVdHarCorrection> hdVdHarCorrected;

            hdVdHarCorrectionBLL.List(t => t.TaskId == taskId, out hdVdHarCorrected);
            List<HdVdHarCorrection> allowHarCorrect = new List<HdVdHarCorrection>(hdVdHarCorrected.Count);
            for (int i = 0; i < hdVdHarCorrected.Count; i++)
            {
                var constrain = hdVdHarCorrected[i];
                // This block follows the same first-wins pattern, with duplicates keyed on
                // (FromCyc, StationId, PointId) and groups keyed on FromCyc.
                if (allowHarCorrect.FirstOrDefault(t => t.FromCyc == constrain.FromCyc
                                                    && t.StationId == constrain.StationId
                                                    && t.PointId == constrain.PointId) != null)
                {
                    continue;
                }
                allowHarCorrect.Add(constrain);
                List<HdVdHarCorrection> subConstrains;
                if (totalHdVdHarCorrections.ContainsKey(constrain.FromCyc))
                {
                    subConstrains = totalHdVdHarCorrections[constrain.FromCyc];
                }
                else
                {
                    subConstrains = new List<HdVdHarCorrection>(BUFFERCONST);
                    totalHdVdHarCorrections.Add(constrain.FromCyc, subConstrains);
                }
                subConstrains.Add(constrain);
            }
            #endregion

            #region 缓存所有加入后符合情形
            List<TMOSCenteringCorr> tMOSCenteringCorrs;

            centeringCorrBLL.List(t => t.TaskId == taskId, out tMOSCenteringCorrs);
            List<TMOSCenteringCorr> allowCenterCorrect = new List<TMOSCenteringCorr>(tMOSCenteringCorrs.Count);
            for (int i = 0; i < tMOSCenteringCorrs.Count; i++)
            {
                var constrain = tMOSCenteringCorrs[i];
                // Centering corrections are deduplicated on (FromCyc, PointId) only, so two rows
                // for the same point and cycle keep just the first.
                if (allowCenterCorrect.FirstOrDefault(t => t.FromCyc == constrain.FromCyc
                                                    && t.PointId == constrain.PointId) != null)
                {
                    continue;
                }
                allowCenterCorrect.Add(constrain);
                List<TMOSCenteringCorr> subConstrains;
                if (totalTMOSCenteringCorrs.ContainsKey(constrain.FromCyc))
                {
                    subConstrains = totalTMOSCenteringCorrs[constrain.FromCyc];
                }
                else
                {
                    subConstrains = new List<TMOSCenteringCorr>(BUFFERCONST);
                    totalTMOSCenteringCorrs.Add(constrain.FromCyc, subConstrains);
                }
                subConstrains.Add(constrain);
            }
            #endregion

            List<QuasiSteadyAdjustorBase> quasiSteadyAdjustorBase;
            // All of the task's bases are cached here. Once this list is non-empty,
            // GetQuasiSteadyAdjustorBase answers from it and stops querying the database.
            cycBasebll.List(t => t.TaskId == taskId, t => t.CYC, out quasiSteadyAdjustorBase);//缓存什么时候用拟稳基线
            quasiSteadyAdjustorBases.AddRange(quasiSteadyAdjustorBase);//缓存基线信息            
            List<CycFixCoordinateBase> fixed_Coords;
            cycFixCoordinateBaseBLL.List(t => t.TaskId == taskId, out fixed_Coords);//缓存原始数据导入后修改的坐标
            List<CycFixCoordinateBase> subCycFixDatas;
            // Fixed coordinates are grouped by StartUseCyc with no duplicate check, unlike the
            // constraint lists above.
            foreach (var item in fixed_Coords)
            {
                if (totalCycFixCoordinateBases.ContainsKey(item.StartUseCyc))
                {
                    subCycFixDatas = totalCycFixCoordinateBases[item.StartUseCyc];
                }
                else
                {
                    subCycFixDatas = new List<CycFixCoordinateBase>(BUFFERCONST);
                    totalCycFixCoordinateBases.Add(item.StartUseCyc, subCycFixDatas);
                }
                subCycFixDatas.Add(item);
            }
            //整体平差附合坐标
            List<AccVarAppendConst> accvarAllowAppConstrain;
            accVarAppendConstBLL.List(t => t.TaskId == taskId, out accvarAllowAppConstrain);
            List<AccVarAppendConst> allowAccVarAppendConsts = new List<AccVarAppendConst>(accvarAllowAppConstrain.Count);
            AccVarAppendConst appConst;
            for (int i = 0; i < accvarAllowAppConstrain.Count; i++)
            {
                appConst = accvarAllowAppConstrain[i];
                // Whole-adjustment append constraints are deduplicated on (FromCyc, PointId). The
                // lambda reads appConst, which the loop reassigns, but FirstOrDefault runs the
                // lambda at once, so each check sees the current row.
                if (allowAccVarAppendConsts.FirstOrDefault(t => t.FromCyc == appConst.FromCyc && t.PointId == appConst.PointId) != null)
                {
                    continue;
                }
                allowAccVarAppendConsts.Add(appConst);
                List<AccVarAppendConst> subSubAccVar;
                if (totalAccVarAppendConsts.ContainsKey(appConst.FromCyc))
                {
                    subSubAccVar = totalAccVarAppendConsts[appConst.FromCyc];
                }
                else
                {
                    subSubAccVar = new List<AccVarAppendConst>(BUFFERCONST);
                    totalAccVarAppendConsts.Add(appConst.FromCyc, subSubAccVar);
                }
                subSubAccVar.Add(appConst);
            }
        }

        #endregion
        #region 作废


        /// <summary>
        /// 获取拟稳参考坐标
        /// </summary>
        /// <param name="Cyc"></param>
        /// <returns></returns>
        public CommonExecuteResult<List<IQusasiSteadyReferCoord>> GetReferCoords(int Cyc)
        {
            long taskId;

            CommonExecuteResult<List<IQusasiSteadyReferCoord>> result = new CommonExecuteResult<List<IQusasiSteadyReferCoord>>();
            // If no base applies, or its ReferCoord is empty, the method raises
            // OnImportantMsgEvent and returns a result that carries only InnerException. Content
            // and IsSuccess are not set.
            QuasiSteadyAdjustorBase referBase = GetQuasiSteadyAdjustorBase(Cyc);

            if (referBase == null || string.IsNullOrEmpty(referBase.ReferCoord))
            {
                string tipMsg = string.Format("第{0}周期，没有设置拟稳参考坐标", Cyc);
                OnImportantMsgEvent?.Invoke(Cyc, tipMsg);
                result.InnerException = new Exception(tipMsg);
                return result;
            }
            // The cache is keyed by reference name rather than by cycle, so every cycle whose base
            // names the same ReferCoord shares one cached list.
            lock (ReferCoordsBuffersLocker)
            {
                if (ReferCoordsBuffers.Exists(t => t.Key == referBase.ReferCoord))
                {
                    return new CommonExecuteResult<List<IQusasiSteadyReferCoord>>(new List<IQusasiSteadyReferCoord>(ReferCoordsBuffers.FirstOrDefault(t => t.Key == referBase.ReferCoord).Value));
                }
            }
            taskId = Task.ID;
            List<ReferCoord> refers;
            // The lookup fails both when List reports failure and when it returns no rows for that
            // name in this task.
            if (!qsRefbll.List(c => c.ReferName == referBase.ReferCoord && c.TaskId == taskId, out refers) || refers.Count < 1)
            {

                string tipMsg = "获取拟稳参考坐标失败。";
                OnImportantMsgEvent?.Invoke(Cyc, tipMsg);
                result.InnerException = new Exception(tipMsg);
                return result;
            }
            result.Content = refers.ToList<IQusasiSteadyReferCoord>();

            result.IsSuccess = true;
            // The database read happens outside the lock. Lookups use FirstOrDefault, so if a name
            // ends up cached more than once, the first entry is used.
            lock (ReferCoordsBuffersLocker)
            {
                ReferCoordsBuffers.Add(new KeyValuePair<string, List<IQusasiSteadyReferCoord>>(referBase.ReferCoord, result.Content));
            }
            return result;

        }
        /// <summary>
        /// 获取应设置的拟稳基线数据
        /// </summary>
        /// <param name="CYC"></param>
        /// <returns></returns>
        private QuasiSteadyAdjustorBase GetQuasiSteadyAdjustorBase(int CYC)
        {
            QuasiSteadyAdjustorBase resullt = null;
            long taskId;
            // With the cache filled, the scan starts from the first entry in CYC order whose CYC is
            // no greater than the requested cycle. It then
            // moves to later entries whose CYC is still no greater than the requested cycle. For
            // example, with bases at cycles 1, 4 and 9 and a request for 6, it returns the base of
            // cycle 4.
            if (quasiSteadyAdjustorBases.Count > 0)
            {
                for (int i = 0; i < quasiSteadyAdjustorBases.Count; i++)
                {
                    if (resullt == null)
                    {
                        if (quasiSteadyAdjustorBases[i].CYC <= CYC)
                        {
                            resullt = quasiSteadyAdjustorBases[i];
                        }
                        continue;
                    }
                    // Because an entry replaces the current result only when its CYC is larger and
                    // still within the request, the result is the largest CYC at or below the
                    // request whatever the list order. Among equal CYC values, the earliest entry
                    // wins.
                    if (quasiSteadyAdjustorBases[i].CYC > resullt.CYC && quasiSteadyAdjustorBases[i].CYC <= CYC)
                    {
                        resullt = quasiSteadyAdjustorBases[i];
                    }
                }
                // When the cache has entries but none is at or below the requested cycle, null is
                // returned without consulting the database.
                return resullt;
            }
            int maxCyc;
            taskId = Task.ID;
            // The database path uses the same rule: it takes the largest CYC at or below the
            // request, then loads that row. A maximum of 0 is treated as no base. For example,
            // with bases at 1, 4 and 9 and a request for 6, maxCyc is 4.
            if (!cycBasebll.Max(t => t.CYC, t => t.CYC <= CYC && t.TaskId == taskId, out maxCyc) || maxCyc == 0)
            {
                return null;
            }
            if (!cycBasebll.GetModel(p => p.CYC == maxCyc && p.TaskId == taskId, out resullt))
            {
                return null;
            }
            return resullt;
        }
        /// <summary>
        /// 获取周期继承的acCycs
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <param name="pointIds"></param>
        /// <returns></returns>
        private List<Cyc> GetInheritAcCyc(int currentCyc, List<PointId> pointIds)
        {
            long taskId = Task.ID;
            // Bindings for the cycle and points come from getCycBindingBase. Only those with
            // InheritAc set are used below.
            List<CycBindingBaseKey> dictCalWays = getCycBindingBase(currentCyc, pointIds);

            List<Cyc> temp = new List<Cyc>(6000);
            // Adjusted data is loaded once per distinct InheritCYC. Passing true marks those
            // cycles in baseOrInheritCycs, which protects them from eviction in the adjusted-data
            // cache.
            foreach (var theCyc in dictCalWays.Where(t => t.InheritAc).GroupBy(t => t.InheritCYC))
            {
                temp.AddRange(GetCycAdjustedDatas(theCyc.Key, true));
            }

            List<Cyc> st = new List<Cyc>(6000);
            foreach (var innCyc in dictCalWays)
            {
                if (!innCyc.InheritAc)
                {
                    continue;
                }
                // For each inheriting binding, the method picks the record for its point at its
                // inherited cycle. A binding with no match is skipped, so the result can be
                // shorter than the binding list.
                Cyc subst = temp.FirstOrDefault(t => t.PointId == innCyc.PointId && t.CYC == innCyc.InheritCYC);
                if (subst != null)
                {
                    st.Add(subst);
                }
            }
            return st;
        }

        #endregion
        #region 获取周期调整数据，初始调整
        /// <summary>
        /// 获取指定周期可以使用的数据
        /// </summary>
        /// <param name="cyc"></param>
        /// <returns></returns>
        public List<Ch> GetChDatas(int cyc, bool isBaseOrInheritCyc = false)
        {
            long taskId = Task.ID;
            // On a cache hit the caller gets a copy of the cached list, so adding or removing
            // items does not change the cache.
            lock (ChDatasBufferLocker)
            {
                //先从缓存中取出来
                if (ChDatasBuffer.Exists(t => t.Key == cyc))
                {
                    return new List<Ch>(ChDatasBuffer.FirstOrDefault(t => t.Key == cyc).Value);
                }
            }

            //获取该周期最新的一些数据
            List<Ch> chs;
            //如果数据库中没有中统类型，则中统原始数据
            if (!chBLL.List(t => t.CYC == cyc && t.TaskId == taskId && t.IsDeleted == false, out chs) || chs.Count < 1)
            {
                // When the cycle has no non-deleted Ch rows, the method rebuilds them from
                // non-excluded OriginalData with CulMulStChs. It returns an empty list when
                // neither source has rows, and that empty list is not cached, so the next call
                // queries again.
                List<OriginalData> originalDatas;
                if (!originalDataBLL.List(t => t.CYC == cyc && t.TaskId == taskId && t.IsExcluded == false, out originalDatas) || originalDatas.Count < 1)
                {
                    return new List<Ch>();
                }
                else
                {
                    chs = new ChStatisticsBLL().CulMulStChs(originalDatas);
                }
            }

            // The cycle is marked in baseOrInheritCycs before it is stored, so the eviction step
            // in AddChDatasToBuffer will skip it.
            if (isBaseOrInheritCyc)
            {
                baseOrInheritCycs.Add(cyc);
            }
            // On a miss, the returned list is the same instance that goes into the cache. Only
            // later hits return a copy.
            AddChDatasToBuffer(chs);
            return chs;
        }
        [Description("将已平差好的数据添加到缓存")]
        private void AddChDatasToBuffer(List<Ch> cycs)
        {
            // Empty lists are never cached. The cache key is the CYC of the first item, which
            // assumes every item in the list belongs to that cycle.
            if (cycs.Count < 1)
            {
                return;
            }
            lock (ChDatasBufferLocker)
            {
                // Removing any older entry for the cycle first ensures that each cycle appears at
                // most once in the cache.
                ChDatasBuffer.RemoveAll(t => t.Key == cycs[0].CYC);
                // Eviction uses the list's Capacity. With capacity 10 and 9 entries, the first
                // unprotected entry is removed and the new one is added, leaving 9. If every entry
                // is protected, nothing is removed, Add grows the list, and the capacity limit
                // rises with it.
                if (ChDatasBuffer.Count + 1 >= ChDatasBuffer.Capacity)
                {
                    for (int i = 0; i < ChDatasBuffer.Count; i++)
                    {
                        if (baseOrInheritCycs.Contains(ChDatasBuffer[i].Key))
                        {
                            continue;
                        }
                        ChDatasBuffer.RemoveAt(i);
                        break;
                    }
                }
                ChDatasBuffer.Add(new KeyValuePair<int, List<Ch>>(cycs[0].CYC, cycs));
            }

        }
        [Description("将已平差好的数据添加到缓存")]
        private void AddAdjustedDatasToBuffer(List<Cyc> cycs)
        {
            if (cycs.Count < 1)
            {
                return;
            }
            // The adjusted-data cache uses the same replace-then-evict policy, under its own lock,
            // as the Ch cache above.
            lock (cycAdjustedDatasBufferLocker)
            {
                CycAdjustedDatasBuffer.RemoveAll(t => t.Key == cycs[0].CYC);
                if (CycAdjustedDatasBuffer.Count + 1 >= CycAdjustedDatasBuffer.Capacity)
                {
                    for (int i = 0; i < CycAdjustedDatasBuffer.Count; i++)
                    {
                        if (baseOrInheritCycs.Contains(CycAdjustedDatasBuffer[i].Key))
                        {
                            continue;
                        }
                        CycAdjustedDatasBuffer.RemoveAt(i);
                        break;
                    }
                }
                CycAdjustedDatasBuffer.Add(new KeyValuePair<int, List<Cyc>>(cycs[0].CYC, cycs));

            }
        }
        private List<Cyc> GetCycAdjustedDatas(int cyc, bool isBaseOrInheritCyc = false)
        {
            long taskId;
            // A cycle below 1 returns an empty list without touching the cache or the database.
            if (cyc < 1)
            {
                return new List<Cyc>();
            }
            taskId = Task.ID;
            lock (cycAdjustedDatasBufferLocker)
            {
                if (CycAdjustedDatasBuffer.Exists(t => t.Key == cyc))
                {
                    return new List<Cyc>(CycAdjustedDatasBuffer.FirstOrDefault(t => t.Key == cyc).Value);
                }
            }
            List<Cyc> resultCycs;
            // When List reports failure, resultCycs is returned as the call left it and nothing is
            // cached.
            if (cycbll.List(t => t.CYC == cyc && t.TaskId == taskId, out resultCycs))
            {
                if (resultCycs.Count > 0)
                {
                    // CheckNoProjectionCoord is applied once, before caching. Cache hits return
                    // the already-checked objects and do not call it again.
                    resultCycs.ForEach(t => t.CheckNoProjectionCoord());
                    if (isBaseOrInheritCyc)
                    {
                        baseOrInheritCycs.Add(cyc);
                    }
                    AddAdjustedDatasToBuffer(resultCycs);
                }
            }
            return resultCycs;
        }

        /// <summary>
        /// 从数据库中获取转站点
        /// </summary>
        /// <param name="cyc"></param>
        /// <returns></returns>
        private List<PointDvd> GetPointDvdsFromDB(int cyc)
        {
            long taskId = Task.ID;

            lock (pointDvdBuffersLocker)
            {
                if (PointDvdBuffers.Exists(t => t.Key == cyc))
                {
                    return new List<PointDvd>(PointDvdBuffers.FirstOrDefault(t => t.Key == cyc).Value);
                }
            }
            // Each cache miss builds a new BaseDbManager over OpeningDB with the current
            // DBSetting.
            BaseDbManager<PointDvd> pointBLL = new BaseDbManager<PointDvd>(OpeningDB, DBSetting.GetSetting());
            List<PointDvd> result;
            // A failed query returns an empty list. A successful query with no rows is returned
            // but not cached, because AddPointDvdToBuffer ignores empty lists.
            if (!pointBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out result))
            {
                return new List<PointDvd>();
            }
            AddPointDvdToBuffer(result);
            return result;
        }
        [Description("将已平差好的数据添加到缓存")]
        private void AddPointDvdToBuffer(List<PointDvd> cycs)
        {
            if (cycs.Count < 1)
            {
                return;
            }
            lock (pointDvdBuffersLocker)
            {
                // This is the same replace-then-evict policy as the other caches. Cycles listed in
                // baseOrInheritCycs are skipped when choosing an entry to remove.
                PointDvdBuffers.RemoveAll(t => t.Key == cycs[0].CYC);
                if (PointDvdBuffers.Count + 1 >= PointDvdBuffers.Capacity)
                {
                    for (int i = 0; i < PointDvdBuffers.Count; i++)
                    {
                        if (baseOrInheritCycs.Contains(PointDvdBuffers[i].Key))
                        {
                            continue;
                        }
                        PointDvdBuffers.RemoveAt(i);
                        break;
                    }
                }
                PointDvdBuffers.Add(new KeyValuePair<int, List<PointDvd>>(cycs[0].CYC, cycs));

            }
        }
        #endregion
    }

}

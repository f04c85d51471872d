/*
 * Loads per-cycle correction, constraint, binding and fixed-coordinate data for the current task
 * and picks the set that applies to a given currentCyc, which is the newest set whose starting
 * cycle is not above it. Three of the lists (HdVdHarCorrection, TMOSCenteringCorr,
 * TMOSAppendConstrain) share one pattern: while their dictionary is empty they query the database
 * once and cache the result keyed by that starting cycle, and after that they read only from the
 * dictionary under its own lock. Binding keys are reduced to one per point. GetBaseCycAdjustedData
 * then uses those keys to collect each point's adjusted row from its bound base cycle.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using System.Linq;
using System.Linq.Expressions;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 从观测值到平差数据的类
    /// </summary>
    public partial class AdjustCycDataBLL
    {
        /// <summary>
        /// 获取更正列表
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <returns></returns>
        private List<HdVdHarCorrection> GetHdVdHarCorrections(int currentCyc)
        {
            // The method has two modes: while the dictionary is empty it loads from the database,
            // and while it holds any entry, even an empty list, calls take the else branch and
            // never query.
            if (totalHdVdHarCorrections.Count == 0)
            {
                long taskId = Task.ID;
                // This finds the newest FromCyc at or below currentCyc for this task. For example,
                // rows with FromCyc 1, 4 and 9 and a currentCyc of 6 give a maxCyc of 4. A failed
                // query or a result of 0 means no correction set applies.
                if (!hdVdHarCorrectionBLL.Max(t => t.FromCyc, t => t.FromCyc <= currentCyc && t.TaskId == taskId, out int maxCyc) || 0 == maxCyc)
                {
                    // An empty list is cached under maxCyc, which makes the dictionary non-empty,
                    // so later calls are answered from the cache.
                    lock (totalHdVdHarCorrectionsLocker)
                    {
                        // The emptiness test above runs outside the lock, so another thread may
                        // already have added this key; the ContainsKey check stops Add from
                        // throwing on a duplicate key.
                        if (!totalHdVdHarCorrections.ContainsKey(maxCyc))
                        {
                            totalHdVdHarCorrections.Add(maxCyc, new List<HdVdHarCorrection>());
                        }
                    }
                    return new List<HdVdHarCorrection> { };
                }

                // Only rows with exactly this FromCyc are loaded; older sets are not merged in.
                hdVdHarCorrectionBLL.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out List<HdVdHarCorrection> resultlist);
                var listall = new List<HdVdHarCorrection>(resultlist.Count);
                for (int i = 0; i < resultlist.Count; i++)
                {
                    // This keeps the first row read for each PointId and StationId pair and drops
                    // later duplicates.
                    if (listall.FirstOrDefault(t => t.PointId == resultlist[i].PointId && t.StationId == resultlist[i].StationId) == null)
                    {
                        listall.Add(resultlist[i]);
                    }
                }
                lock (totalHdVdHarCorrectionsLocker)
                {
                    // If another thread cached this key first, its list stays in the dictionary,
                    // but this call still returns its own list.
                    if (!totalHdVdHarCorrections.ContainsKey(maxCyc))
                    {
                        totalHdVdHarCorrections.Add(maxCyc, listall);
                    }
                }
                return listall;
            }
            else
            {
                lock (totalHdVdHarCorrectionsLocker)
                {
                    // Where is lazy and is evaluated by Count and Max, so the whole lookup stays
                    // inside the lock. For example, keys 0, 5 and 12 with a currentCyc of 10
                    // select key 5.
                    var results = totalHdVdHarCorrections.Where(t => t.Key <= currentCyc);
                    if (results.Count() > 0)
                    {
                        var key = results.Max(t => t.Key);
                        return totalHdVdHarCorrections.FirstOrDefault(t => t.Key == key).Value;
                    }
                    else
                    {
                        // When no key is at or below currentCyc, a new empty list is returned and
                        // nothing is cached.
                        return new List<HdVdHarCorrection>(0);
                    }
                }
            }
        }

        /// <summary>
        /// 获取对中改正列表
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <returns></returns>
        private List<TMOSCenteringCorr> GetCenteringCorrections(int currentCyc)
        {
            // This uses the same load-once, cache-by-cycle flow as GetHdVdHarCorrections, with its
            // own dictionary and lock.
            if (totalTMOSCenteringCorrs.Count == 0)
            {
                long taskId = Task.ID;
                if (!centeringCorrBLL.Max(t => t.FromCyc, t => t.FromCyc <= currentCyc && t.TaskId == taskId, out int maxCyc) || 0 == maxCyc)
                {
                    lock (totalTMOSCenteringCorrsLocker)
                    {
                        if (!totalTMOSCenteringCorrs.ContainsKey(maxCyc))
                        {
                            totalTMOSCenteringCorrs.Add(maxCyc, new List<TMOSCenteringCorr>());
                        }
                    }
                    return new List<TMOSCenteringCorr> { };
                }

                centeringCorrBLL.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out List<TMOSCenteringCorr> resultlist);
                var listall = new List<TMOSCenteringCorr>(resultlist.Count);
                for (int i = 0; i < resultlist.Count; i++)
                {
                    // Rows are deduplicated by PointId alone, and the first row read for each
                    // point is kept.
                    if (listall.FirstOrDefault(t => t.PointId == resultlist[i].PointId) == null)
                    {
                        listall.Add(resultlist[i]);
                    }
                }
                lock (totalTMOSCenteringCorrsLocker)
                {
                    if (!totalTMOSCenteringCorrs.ContainsKey(maxCyc))
                    {
                        totalTMOSCenteringCorrs.Add(maxCyc, listall);
                    }
                }
                return listall;
            }
            else
            {
                lock (totalTMOSCenteringCorrsLocker)
                {
                    // The selected key is the largest cached key not above currentCyc, found under
                    // the lock.
                    var results = totalTMOSCenteringCorrs.Where(t => t.Key <= currentCyc);
                    if (results.Count() > 0)
                    {
                        var key = results.Max(t => t.Key);
                        return totalTMOSCenteringCorrs.FirstOrDefault(t => t.Key == key).Value;
                    }
                    else
                    {
                        return new List<TMOSCenteringCorr>(0);
                    }
                }
            }
        }

        /// <summary>
        /// 获取额外约束列表
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <returns></returns>
        private List<TMOSAppendConstrain> GetTMOSAppendConstrains(int currentCyc)
        {
            // This uses the same load-once, cache-by-cycle flow, keyed by FromCyc, with its own
            // dictionary and lock.
            if (totalAppendConstrains.Count == 0)
            {
                long taskId = Task.ID;
                if (!appendConstrainBLL.Max(t => t.FromCyc, t => t.FromCyc <= currentCyc && t.TaskId == taskId, out int maxCyc) || 0 == maxCyc)
                {
                    lock (totalAppendConstrainsLocker)
                    {
                        if (!totalAppendConstrains.ContainsKey(maxCyc))
                        {
                            totalAppendConstrains.Add(maxCyc, new List<TMOSAppendConstrain>());
                        }
                    }
                    return new List<TMOSAppendConstrain> { };
                }

                appendConstrainBLL.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out List<TMOSAppendConstrain> resultlist);
                var listall = new List<TMOSAppendConstrain>(resultlist.Count);
                for (int i = 0; i < resultlist.Count; i++)
                {
                    // Rows are unique on the ordered pair P1Id, P2Id, so a row with the two ids
                    // swapped counts as a different constraint and is kept.
                    if (listall.FirstOrDefault(t => t.P1Id == resultlist[i].P1Id && t.P2Id == resultlist[i].P2Id) == null)
                    {
                        listall.Add(resultlist[i]);
                    }
                }
                lock (totalAppendConstrainsLocker)
                {
                    if (!totalAppendConstrains.ContainsKey(maxCyc))
                    {
                        totalAppendConstrains.Add(maxCyc, listall);
                    }
                }
                return listall;
            }
            else
            {
                lock (totalAppendConstrainsLocker)
                {
                    var results = totalAppendConstrains.Where(t => t.Key <= currentCyc);
                    if (results.Count() > 0)
                    {
                        var key = results.Max(t => t.Key);
                        return totalAppendConstrains.FirstOrDefault(t => t.Key == key).Value;
                    }
                    else
                    {
                        return new List<TMOSAppendConstrain>(0);
                    }
                }
            }
        }

        /// <summary>
        /// 获取具体的绑定基准列表
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <param name="pointIds"></param>
        /// <returns></returns>
        private List<CycBindingBaseKey> getCycBindingBase(int currentCyc, List<PointId> pointIds)
        {
            long taskId = Task.ID;
            List<CycBindingBaseKey> cycBindingBaseKeys;
            // Unlike the methods above, this method takes no lock and writes no cache; with an
            // empty buffer, cycBindingbll.ListALL supplies the keys for the given points.
            if (totalCycbindingBuffers.Count == 0)
            {
                cycBindingbll.ListALL(currentCyc, taskId, pointIds, out cycBindingBaseKeys);
            }
            else
            {
                var res = totalCycbindingBuffers.Where(t => t.Key <= currentCyc);
                if (res.Count() > 0)
                {
                    var key = res.Max(t => t.Key);
                    cycBindingBaseKeys = totalCycbindingBuffers.FirstOrDefault(t => t.Key == key).Value;
                }
                else
                {
                    // When every cached key is above currentCyc, the method falls back to the
                    // smallest key instead of returning nothing. For example, keys 8 and 15 with a
                    // currentCyc of 5 use key 8.
                    var key = totalCycbindingBuffers.Min(t => t.Key);
                    cycBindingBaseKeys = totalCycbindingBuffers.FirstOrDefault(t => t.Key == key).Value;
                }
            }

            // The keys are reduced to one per PointId, keeping the one with the largest ID. For
            // example, rows with ID 3 and ID 9 for the same point leave ID 9.
            var mds = new Dictionary<long, CycBindingBaseKey>(pointIds.Count);
            foreach (var item in cycBindingBaseKeys)
            {
                if (!mds.ContainsKey(item.PointId))
                {
                    mds.Add(item.PointId, item);
                }
                else
                {
                    if (mds[item.PointId].ID < item.ID)
                    {
                        mds[item.PointId] = item;
                    }
                }
            }
            return mds.Values.ToList();
        }

        /// <summary>
        /// 获取具体的固定坐标
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <returns></returns>
        private List<CycFixCoordinateBase> getCycFixCoordinateBase(int currentCyc)
        {
            long taskId = Task.ID;
            if (totalCycbindingBuffers.Count == 0)
            {
                // This takes the newest StartUseCyc at or below currentCyc for this task; a failed
                // query or a result of 0 gives an empty list.
                if (!cycFixCoordinateBaseBLL.Max(t => t.StartUseCyc, t => t.StartUseCyc <= currentCyc && t.TaskId == taskId, out int maxCyc) || 0 == maxCyc)
                {
                    return new List<CycFixCoordinateBase> { };
                }
                // Every row with that StartUseCyc is returned as read, with no deduplication and
                // no caching.
                cycFixCoordinateBaseBLL.List(t => t.StartUseCyc == maxCyc && t.TaskId == taskId, out List<CycFixCoordinateBase> cycFixCoordinateBaseList);
                return cycFixCoordinateBaseList;
            }
            else
            {
                // With no cached key at or below currentCyc, or an empty fixed coordinate buffer,
                // no fixed coordinates are returned.
                var fixRes = totalCycFixCoordinateBases.Where(t => t.Key <= currentCyc);
                if (fixRes.Count() == 0)
                {
                    return new List<CycFixCoordinateBase> { };
                }
                // The largest cached key not above currentCyc is used. For example, keys 2 and 7
                // with a currentCyc of 6 give key 2.
                var key = fixRes.Max(t => t.Key);
                return totalCycFixCoordinateBases.FirstOrDefault(t => t.Key == key).Value;
            }
        }

        /// <summary>
        /// 获取依赖的其他周期的平差数据
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <param name="pointIds"></param>
        /// <returns></returns>
        private List<Cyc> GetBaseCycAdjustedData(int currentCyc, List<PointId> pointIds)
        {
            // Cycle 1 and below have no earlier cycle to bind to, so only a message is raised.
            if (currentCyc <= 1)
            {
                OnImportantMsgEvent?.Invoke(currentCyc, "第一周期没有基准周期");
                return new List<Cyc>();
            }
            var cycList = new List<Cyc>(6000);
            var cycBindingBaseKeys = getCycBindingBase(currentCyc, pointIds);
            // Adjusted data is loaded once per distinct BaseCyc. For example, point A bound to
            // cycle 3, point B to cycle 3 and point C to cycle 5 means cycles 3 and 5 are each
            // loaded once.
            foreach (var item in cycBindingBaseKeys.Select(t => t.BaseCyc).Distinct())
            {
                cycList.AddRange(GetCycAdjustedDatas(item, true));
            }
            var cycs = new List<Cyc>(3000);
            foreach (var baseKey in cycBindingBaseKeys)
            {
                // cycList mixes rows from several base cycles, so the lookup matches on both
                // PointId and CYC and takes the first such row.
                var itemdata = cycList.FirstOrDefault(t => t.PointId == baseKey.PointId && t.CYC == baseKey.BaseCyc);
                if (itemdata != null)
                {
                    cycs.Add(itemdata);
                }
                else
                {
                    // A missing base row raises a message only for points in the requested list;
                    // keys for other points are skipped without a message.
                    if (pointIds.FirstOrDefault(t => t.ID == baseKey.PointId) != null)
                    {
                        OnImportantMsgEvent?.Invoke(currentCyc, $"没有在第{baseKey.BaseCyc}周期找到{baseKey.POINT_NAME}周期平差数据");
                    }
                }
            }
            // There is at most one row per binding key, and so at most one per point, because
            // getCycBindingBase already kept one key per point.
            return cycs;
        }
    }
}

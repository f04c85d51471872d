/*
 * Prepares and runs the adjustment of one cycle's direction observations. SetAdjustInput loads the
 * earlier-cycle data that the task's calculation description asks for into an AdjustInput:
 * previous and base cycle observations, reference and adjusted coordinates, coordinate base,
 * inherited accumulated variation and sections. It stops at the first failure. CalCycData then
 * drops observations of points missing from the input's point list and hands the input to
 * DirectionNetAdjustor. OrgldReplaceAsync patches a cycle's observations with records from a
 * configured source cycle, aligned to this cycle's orientation, and adds stations that were not
 * observed at all. Warnings and errors go out through the events at the end, keyed by cycle
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL.Model.MathMethod.Adjust;
using System.Threading.Tasks;
using System.ComponentModel;
using MathNet.Numerics.Statistics;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public partial class AdjustCycDataBLL
    {
        /// <summary>
        /// Every block below is gated by a flag of the calculation description. The first failed
        /// fetch returns IsSuccess false and leaves the input only partly filled, so callers must
        /// check the result before adjusting. UnAdjustCycData must hold at least one record,
        /// because the current cycle is taken from its first entry.
        /// </summary>
        [Description("完善AdjustInput")]
        private async Task<CommonExecuteResult> SetAdjustInput(AdjustInput input, IEnumerable<IAdjIniPoint> StudyPoints)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            res.IsSuccess = true;
            CalMethodDescriptionAttribute culDecription = Task.GetCalDescription();
            // Historical replacement is used only when the method allows it and the task also
            // enables it.
            bool userHistory = culDecription.IsAllowUseOrglDReplacement && Task.IsUseOrglDReplacement;
            int currentCyc = input.UnAdjustCycData[0].CYC;
            long taskId = Task.ID;
            int maxCyc = originalDataBLL.GetLastCyc(currentCyc, taskId);
            List<PointId> pids = input.GetPointIds();
            // getCycBindingBase is evaluated twice: once to pick one most likely base cycle for
            // the whole input, and once to store the per-point base information.
            int baseCyc = getCycBindingBase(currentCyc, pids).GetMostLikelyBaseCyc();
            input.BaseCyc = baseCyc;
            input.LastCyc = maxCyc;
            input.PointBaseCycInfos.AddRange(getCycBindingBase(currentCyc, pids));
            // The first cycle has nothing earlier to compare with, so previous-cycle data is
            // loaded only when input.Cyc > 1.
            if (culDecription.IsNeedLastCycOrglData && input.Cyc > 1)
            {
                var getlastres = await GetLastCycData(input.UnAdjustCycData, maxCyc, userHistory, input.ExtralArgs);

                // A failed fetch is tolerated when maxCyc is not positive. LastCycData then takes
                // whatever Content holds, and the null check below guards the displacement step.
                if (maxCyc > 0 && !getlastres.IsSuccess)
                {
                    res.IsSuccess = false;
                    res.InnerException = new Exception(getlastres.ErrorMessage);
                    return res;
                }

                input.LastCycData = getlastres.Content;
                // Displacements are skipped when the current cycle is itself the base cycle or
                // when the task uses only special points.
                if (input.LastCycData != null && culDecription.IsNeedDvd && input.Cyc != baseCyc && Task.SelectQsPointMode != SelectQsPointMode.AllUseSpecialPoints)
                {
                    input.DvdToLast = GetPointDvds(input.UnAdjustCycData, input.LastCycData.UnAdjustCycData);
                }
            }

            if (culDecription.IsNeedBaseCycOrglData && input.Cyc > 1)
            {
                var getlastres = await GetTsInferInput(baseCyc, true, userHistory, input.ExtralArgs);

                if (!getlastres.IsSuccess)
                {
                    // Before failing, listeners are told which base cycle was wanted, so the
                    // missing data can be traced.
                    OnImportantMsgEvent?.Invoke(input.Cyc, $"第{input.Cyc}周期的基准周期是{baseCyc}");
                    res.IsSuccess = false;
                    res.InnerException = getlastres.InnerException;
                    return res;
                }

                input.BaseCycData = getlastres.Content;
                if (culDecription.IsNeedDvd && input.Cyc != baseCyc && Task.SelectQsPointMode != SelectQsPointMode.AllUseSpecialPoints)
                {
                    input.DvdToBase = GetPointDvds(input.UnAdjustCycData, input.BaseCycData.UnAdjustCycData);
                }
            }

            // Reference coordinates are not gated on input.Cyc > 1, so they are requested even for
            // the first cycle.
            if (culDecription.IsNeedLastCycReferCoord)
            {
                var refRes = GetReferCoords(maxCyc);
                if (!refRes.IsSuccess)
                {
                    res.IsSuccess = false;
                    res.InnerException = refRes.InnerException;
                    return res;
                }

                input.LastReferCoords = refRes.Content;
            }

            if (culDecription.IsNeedBaseCycReferCoord)
            {
                var refRes = GetReferCoords(baseCyc);
                if (!refRes.IsSuccess)
                {
                    res.IsSuccess = false;
                    res.InnerException = refRes.InnerException;
                    return res;
                }

                input.BaseReferCoords = refRes.Content;
            }

            if (culDecription.IsNeedSumThisVer && input.Cyc > 1)
            {
                input.PointSumThisVers = GetPointSumThisVers(currentCyc, baseCyc, StudyPoints);
            }

            if (culDecription.IsNeedLastCycAjustedData && input.Cyc > 1)
            {
                // Without previous-cycle observations, adjusted coordinates are read for maxCyc
                // directly. Otherwise they are derived from the loaded previous-cycle records.
                if (input.LastCycData == null)
                {
                    input.LastAjustCoords = GetCycAdjustedDatas(maxCyc, false);
                }
                else
                {
                    input.LastAjustCoords = GetLastCycAdjustedData(input.LastCycData.UnAdjustCycData);
                }
            }

            if (culDecription.IsNeedBaseCycAjustedData && input.Cyc > 1)
            {
                input.BaseAjustCoords = GetBaseCycAdjustedData(currentCyc, pids);
            }

            if (culDecription.IsNeedUseCoordinateBase && Task.IsUseCoordinateBase)
            {
                var coorBase = getCycFixCoordinateBase(currentCyc);
                // When both the method and the task ask for a coordinate base, an empty result
                // ends preparation with an error.
                if (coorBase.Count == 0)
                {
                    res.IsSuccess = false;
                    return res.SetInnerExecption("没有找到坐标基");
                }

                input.UniteCoordBase = new List<ICycCoordinateBase>(coorBase);
            }

            if (culDecription.IsCalVerByAdjustor)
            {
                var inhCycs =   this.GetInheritAcCyc(currentCyc, pids);
                input.InheritedAcVariation = inhCycs;
            }

            if (culDecription.IsNeedSection)
            {
                input.Sections.AddRange(GetSections());
            }

            return res;
        }

        /// <summary>
        /// Resolves, for each binding with InheritAc set, the cycle record whose accumulated
        /// variation is inherited. It looks in InheritAcCycBuffers first and then queries the
        /// database through CycBLL. Bindings are cut into chunks of 100 that run on parallel tasks,
        /// so 250 bindings give chunks of 100, 100 and 50. Result order depends on task timing.
        /// Records loaded from the database are also returned through newExtralPoints. Misses are
        /// appended to the caller-owned unFinderableDatas.
        /// </summary>
        [Description("获取累积量继承值")]
        public static List<Cyc> GetInheritAcCyc(TMOSProject TMOSProject, TMOSTask TMOSTask, List<CycBindingBaseKey> bindInfos, List<Cyc> InheritAcCycBuffers, List<NotExistedAdjustedPoint> unFinderableDatas, out List<Cyc> newExtralPoints)
        {
          
            // One lock guards inhcycs, extralPoints and unFinderableDatas, which every worker
            // writes to.
            object notExistAdjustedPointLocker = new object();         
            long taskId = TMOSTask.ID;
            var cycbll = new CycBLL(TMOSTask.GetAdjustorName(), TMOSProject.DBName);
            List<Cyc> inhcycs = new List<Cyc>(bindInfos.Count);
       
            List<List<CycBindingBaseKey>> splitBinds = new List<List<CycBindingBaseKey>>();
            List<Task> tasks = new List<Task>();
            List<Cyc> extralPoints = new List<Cyc>(10);

            foreach (var item in bindInfos.Where(t => t.InheritAc))
            {
                // A chunk is full once its Count reaches the capacity of 100 given at creation,
                // and a new one is started.
                if (splitBinds.Count == 0 || !(splitBinds[splitBinds.Count - 1].Count < splitBinds[splitBinds.Count - 1].Capacity))
                {
                    splitBinds.Add(new List<CycBindingBaseKey>(100));
                }
                splitBinds[splitBinds.Count - 1].Add(item);
            }
            Task task;
            foreach (var binds in splitBinds)
            {
                task = System.Threading.Tasks.Task.Run(() =>
                 {
                     foreach (CycBindingBaseKey item in binds)
                     {
                         int inheritCyciCyc;
                         if (!int.TryParse(item.InheritCyc, out inheritCyciCyc) || inheritCyciCyc < 0) //不继承历史累积量
                         {
                             continue;
                         }
                         var pid = item.PointId;
                         // Workers only read InheritAcCycBuffers, so this lookup takes no lock.
                         var finds = InheritAcCycBuffers.FirstOrDefault(t => t.PointId == pid && t.CYC == inheritCyciCyc);
                         if (finds != null)
                         {
                             lock (notExistAdjustedPointLocker)
                             {
                                 inhcycs.Add(finds);
                             }
                             continue;
                         }
                         else
                         {
                             lock (notExistAdjustedPointLocker)
                             {
                                 // Point/cycle pairs already known to be missing are skipped, so
                                 // they are not queried again.
                                 if (unFinderableDatas.FirstOrDefault(t => t.PointId == pid && t.Cyc == inheritCyciCyc) != null)
                                 {
                                     continue;
                                 }
                             }
                             if (!cycbll.GetModel(t => t.CYC == inheritCyciCyc && t.TaskId == taskId && t.PointId == pid, out finds))
                             {
                                 lock (notExistAdjustedPointLocker)
                                 {
                                     // The miss is recorded together with the point name, so the
                                     // caller can report it and later calls can skip it.
                                     unFinderableDatas.Add(new NotExistedAdjustedPoint() { PointId = pid, Cyc = inheritCyciCyc ,PointName = item.POINT_NAME});
                                 }
                                 continue;
                             }
                             else
                             {
                                 lock (notExistAdjustedPointLocker)
                                 {
                                     inhcycs.Add(finds);
                                     // extralPoints collects only records loaded from the
                                     // database, not those already in the buffer.
                                     extralPoints.Add(finds);
                                 }
                             }
                         }
                     }
                 });
                tasks.Add(task);
            }
            // Blocks the calling thread until all chunks finish; the method itself stays
            // synchronous.
            System.Threading.Tasks.Task.WaitAll(tasks.ToArray());          
            newExtralPoints = extralPoints;
            return inhcycs;
        }

      

        [Description("根据测回统计数据，进行平差。不存储数据到数据库。")]
        public TotalAdjResultPackage CalCycData(AdjustInput input)
        {

            // Records whose point name is not in Csps are removed from input.UnAdjustCycData
            // itself, so the caller's input is changed by this call.
            List<IAdjIniPoint> StudyPoints = input.Csps;
          
            if (input.UnAdjustCycData.Count < 1)
            {
                // With no observation records, the returned package carries only an exception and
                // no adjustment runs.
                return new TotalAdjResultPackage() { InnerException = new Exception(FormatHelper.GetWord("NoRoundData")) };
              
            }



            int thisCyc = input.UnAdjustCycData[0].CYC;



            var usedPoints = input.UnAdjustCycData.Select(t => t.POINT_NAME).Distinct().ToList();
            // Set true as soon as any used point is missing; it triggers the closing notice.
            bool isFoundAll = false;
            foreach (var item in usedPoints)
            {
                if (!StudyPoints.Exists(p => p.POINT_NAME == item))
                { 
                    OnImportantMsgEvent?.Invoke(thisCyc, "没找到学习点或控制点" + item + "\r\n");
                    isFoundAll = true;
                    input.UnAdjustCycData.RemoveAll(p => p.POINT_NAME == item);
                }
            }
            if (isFoundAll)
            {
                OnImportantMsgEvent?.Invoke(thisCyc, "以上点将不会被计算");
            }
            DirectionNetAdjustor nodeAdjustor = new DirectionNetAdjustor(Task);
            var oneCycRes = nodeAdjustor.CalOneCycDatas(input);
            // A failure that carries no exception is returned without logging.
            if (!oneCycRes.IsSuccess && oneCycRes.InnerException != null)
            {
                AdjustLogMsgEvent?.Invoke(thisCyc, oneCycRes.InnerException.Message);
            }

            return oneCycRes;
        }


        /// <summary>
        /// Runs two passes over replacement settings. The first aligns source-cycle readings with
        /// each station observed in this cycle. The second adds stations that have settings but
        /// were not observed.
        /// </summary>
        private async Task OrgldReplaceAsync(int currentCyc, IEnumerable<Ch> OneCycChs, IEnumerable<long> cpids, TsInferInput adjustInput)
        {
            long taskId = Task.ID;
            var stations = OneCycChs.GroupBy(t => t.StationId);
            foreach (var station in stations)
            {
                long stid = station.Key;
                int maxCyc;
                string stationName = station.First().StationName;
               
                // Picks the latest setting for this station whose StartUseFromCyc is not after the
                // current cycle. A failed lookup or a value of 0 means no replacement for the
                // station.
                if (!origlDataReplaceBLL.Max<int>(t => t.StartUseFromCyc, t => t.StartUseFromCyc <= currentCyc && t.TaskId == taskId && t.StationId == stid, out maxCyc) || maxCyc == 0)
                {
                    continue;
                }
                List<OriglDataReplace> origlDataReplaces;
                if (!origlDataReplaceBLL.List(t => t.StartUseFromCyc == maxCyc && t.TaskId == taskId && t.StationId == stid, out origlDataReplaces) ||  origlDataReplaces.Count < 1)
                {
                    continue;
                }
                // All records of one setting are assumed to share the first record's source cycle.
                // A setting that points at the current cycle itself is skipped.
                int sourceCyc = origlDataReplaces.First().SourceCyc;
                if (sourceCyc == currentCyc)
                {
                    continue;
                } 


                var sourceCycReplacePoints = getOneStCycs(origlDataReplaces.Select(t => t.PointId), stid, sourceCyc);
                // Source-cycle records are relabelled as current-cycle records before they are
                // merged.
                sourceCycReplacePoints.ForEach(t => t.CYC = currentCyc);
                double? instrumentRotateAngle = null;

                var pdvdRes = await GetPointDvds(station, sourceCyc, cpids);

                if (pdvdRes.IsSuccess && pdvdRes.Content.Count > 0)
                {
                  var pointVds =  pdvdRes.Content.Where(t => t.StationId == stid);
                    int count = pointVds.Count();
                    // Warns when more than 70% of points have |dVD| above 3. With 10 points, 8
                    // exceed 7 and warn, while 7 do not.
                    if (pointVds.Count(t => Math.Abs(t.dVD) > 3) > (count * 0.7))
                    {
                        OnImportantMsgEvent?.Invoke(currentCyc, $"第{currentCyc}周期测站【{station.First().StationName}】相对第{sourceCyc}发生【垂直方向变动】，直接使用{sourceCyc}周期数据进行替代，可能会产生问题");
                    }

                    // The standard deviation of the horizontal-angle differences, times 3600, is
                    // the arc-second figure in the warning, which is raised above 3.
                    var(avgdHar, avgHarVar) = pointVds.Select(t => t.HarDiff).ToArray().MeanStandardDeviation();
                    var allowAvgdHar = avgHarVar*3600;
                    if (allowAvgdHar > 3)
                    {
                        OnImportantMsgEvent?.Invoke(currentCyc, $"第{currentCyc}周期测站【{station.First().StationName}】相对第{sourceCyc}【水平角变化量中误差】{allowAvgdHar:F1}″");
                    }

                    // The first displacement's BaseDirId names the stable direction. Instrument
                    // rotation is that direction's dAvgHar now minus its dAvgHar in the source
                    // cycle. For example, 10.5 now and 10.0 then give +0.5, moving a replaced
                    // reading from 40.0 to 40.5.
                    var baseStableDirId =  pointVds.First().BaseDirId;
                     var baseStableDirP = pointVds.FirstOrDefault(t => t.PointId == baseStableDirId);
                    if(baseStableDirP != null)
                    {
                        var thisStableDir = adjustInput.UnAdjustCycData.FirstOrDefault(t => t.PointId == baseStableDirId && t.StationName == stationName);
                        var sourceStableDir = getOneStCycs(new[] { baseStableDirId }, stid, sourceCyc);
                        if (thisStableDir != null && sourceStableDir.Count >0)
                        {
                            instrumentRotateAngle = thisStableDir.dAvgHar - sourceStableDir[0].dAvgHar;
                        }
                       
                    }
                    
                }

                // If no rotation could be found, replaced readings keep their source-cycle
                // horizontal angles.
                if (instrumentRotateAngle.HasValue)
                {
                    foreach (var item in sourceCycReplacePoints)
                    {
                        item.dAvgHar = AngCoordCaculater.CastAzimuth(item.dAvgHar + instrumentRotateAngle.Value);
                    }
                }

                // This cycle's zero direction is the station record with dAvgZeroAng 0. Without
                // one, zero angles cannot be rebuilt, so the station gets no replacement.
                var thisCycZeroDir = adjustInput.UnAdjustCycData.FirstOrDefault(t => t.StationName == stationName && t.dAvgZeroAng == 0);
                if (thisCycZeroDir == null)
                {
                    continue;
                }
                foreach (var item in sourceCycReplacePoints)
                {
                    // Zero angles are rebuilt against this cycle's zero direction, then passed
                    // through CastAzimuth. A reading of 40.5 with the zero direction at 5.0 gives
                    // 35.5.
                    item.dAvgZeroAng = AngCoordCaculater.CastAzimuth(item.dAvgHar - thisCycZeroDir.dAvgHar);

                    // In always mode a replaced record overrides this cycle's observation of the
                    // same point at the station. Otherwise it only fills points that this cycle
                    // lacks.
                    if (Task.IsAlwaysUseOrglDReplacement)
                    {
                        adjustInput.UnAdjustCycData.RemoveAll(t => t.StationName == stationName && t.POINT_NAME == item.POINT_NAME);
                        adjustInput.UnAdjustCycData.Add(item);
                    }
                    else
                    {
                        if (adjustInput.UnAdjustCycData.FirstOrDefault(t => t.StationName == stationName && t.POINT_NAME == item.POINT_NAME) == null)
                        {
                            adjustInput.UnAdjustCycData.Add(item);
                        }
                    }
                }
                origlDataReplaces = null;
            }
            // Second pass. It stops when the task-wide lookup of the latest StartUseFromCyc fails
            // or the class field maxCyc is 0.
            if (!origlDataReplaceBLL.Max<int>(t => t.StartUseFromCyc, t => t.StartUseFromCyc <= currentCyc && t.TaskId == taskId, out int totalMaxCyc) || this.maxCyc == 0)
            {
                return;
            }
            List<OriglDataReplace> totolReplacements;
            if (!origlDataReplaceBLL.List(t => t.StartUseFromCyc == totalMaxCyc && t.TaskId == taskId, out totolReplacements) || totolReplacements.Count <1 ) return;
           

            foreach (var item in totolReplacements.GroupBy(t => t.StationId))
            {

                // Stations observed in this cycle were already handled in the first pass.
                if (OneCycChs.FirstOrDefault(t => t.StationId == item.Key) != null)
                {
                    continue;
                }
                // Zero angles come from the source data itself, because there is no current-cycle
                // zero direction to align with.
                var sourceCycStDatas = getOneStCycs(item.Select(t => t.PointId), item.Key, item.First().SourceCyc, true);
                if (sourceCycStDatas.Count == 0)
                {
                    continue;
                }

                // A station already listed in StInfos under the same name is not added twice.
                if (adjustInput.StInfos.FirstOrDefault(t => t.STATION_NAME == sourceCycStDatas.First().StationName) != null)
                {
                    continue;
                }
                var stinfo = cycinfobll.ListEventIfNoExist(Task.ID, item.First().SourceCyc, new long[] { item.Key});
                if (stinfo.Count == 0)
                {
                    continue;
                }
                

                // The whole station enters unchanged apart from the cycle number, without rotation
                // correction, together with a copy of its station info from the source cycle.
                sourceCycStDatas.ForEach(t => t.CYC = currentCyc);
                adjustInput.StInfos.Add(stinfo[0].Clone<StInfo>());
                adjustInput.UnAdjustCycData.AddRange(sourceCycStDatas);
            }
        }
       
        /// <summary>
        /// Runs one query per point for the original observations at one station in one cycle of
        /// this task; points whose query fails are skipped. Returns an empty list when nothing is
        /// found. Otherwise ChStatisticsBLL computes station statistics, including zero angles when
        /// calZeroAngle is true, and CycStatistics averages them into CulCyc records.
        /// </summary>
        private List<CulCyc> getOneStCycs(IEnumerable<long> pids, long stid, int cyc,bool calZeroAngle = false)
        {
            long taskId = Task.ID;
            List<OriginalData> oriDatas = new List<OriginalData>(pids.Count() * 3);
            foreach (var item in pids)
            {
                long pid = item;
                List<OriginalData> oris;
                if (originalDataBLL.List(t => t.StationId == stid && t.PointId == pid && t.CYC == cyc && t.TaskId == taskId, out oris))
                {
                    oriDatas.AddRange(oris);
                }
              
            }
            if (oriDatas.Count == 0)
            {
                return new List<CulCyc>();
            }
          var thisStChs = new ChStatisticsBLL().CalOneSt<Ch>(oriDatas,calZeroAngle);
            return CycStatistics.GetAvgCYCbyStGroup(thisStChs, null);

        }

        /// <summary>
        /// Copies each result's current and accumulated N, E and Z variations into the NoProjection
        /// fields, overwriting any earlier values.
        /// </summary>
        private static void SetNoProjectionVer(IEnumerable<CulCyc> CycResults)
        {
            foreach (var item in CycResults)
            {

                item.This_dN_NoProjection = item.This_dN;
                item.This_dE_NoProjection = item.This_dE;
                item.This_dZ_NoProjection = item.This_dZ;

                item.Ac_dN_NoProjection = item.Ac_dN;
                item.Ac_dE_NoProjection = item.Ac_dE;
                item.Ac_dZ_NoProjection = item.Ac_dZ;
            }
        }

        public event Action<string, object> MsgBroadCastEvent;
        /// <summary>
        /// Ignores null or empty messages and raises MsgBroadCastEvent with this instance as the
        /// second argument.
        /// </summary>
        protected void risMsgBroadCast(string msg, object sender = null)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                MsgBroadCastEvent?.Invoke(msg, this);
            }
        }
        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// Drops every subscriber of OnProgressChanged.
        /// </summary>
        public void ReSetOnProgressChanged()
        {
            OnProgressChanged = null;
        }
        /// <summary>
        /// Both events pass the cycle number first. AdjustLogMsgEvent receives adjustment errors
        /// from CalCycData, and OnImportantMsgEvent receives the warnings from preparation and
        /// replacement.
        /// </summary>
        public event Action<int, string> AdjustLogMsgEvent;
        public event Action<int, string> OnImportantMsgEvent;
    }
}

/*
 * Assigns each incoming batch of original measurement rows and CycInfo period rows of one task to
 * a period number (CYC), then writes them through the BLL objects of the base class. SaveData
 * holds a lock while it finds the cached or stored period whose latest EndTime is not after the
 * batch's first SEARCH_TIME. From the time gap to that period and the stations already in it, it
 * picks that period, the next one, or a new one made by shifting higher period numbers up by one.
 * A list of CycInfo rows is a shared cache for these lookups: helpers fill it from the database on
 * a miss, AddData appends saved rows, and IntialAsync preloads recent periods. The returned result
 * says whether the batch was stored and which period may be calculated.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// Period placement runs entirely under saveLocker, and buffers is guarded by bufferLocker
    /// inside it, so the lock order is always saveLocker first, then bufferLocker.
    /// </summary>
    public class DefaultOrglDCollectionSaver: BaseOrglDCollectionSaver, IOrglDCollectionSaver
    {
 
        /// <summary>
        /// Row cap for buffers. Once an AddData pushes the count past it, every cached row of the
        /// lowest period number is dropped, which can remove more rows than the overflow.
        /// </summary>
        const int bufferSize = 50000;
        [Description("为了避免插入混乱，锁一下")]
        protected object saveLocker = new object();

        /// <summary>
        /// 缓存cycinfo数据，以弥补频繁访问数据库的开销
        /// </summary>
        List<CycInfo> buffers { get; } = new List<CycInfo>(bufferSize);

        /// <summary>
        /// Guards each read and write of buffers. It is held only around in-memory work and never
        /// around database calls, so a helper checks the cache, releases the lock, queries, and
        /// locks again to store the result.
        /// </summary>
        object bufferLocker = new object();
        public DefaultOrglDCollectionSaver(TMOSProject TMOSProject, TMOSTask TMOSTask) : base(TMOSProject, TMOSTask)
        {
       
        }

        /// <summary>
        /// 保存数据，返回： 是否成功， 是否需要计算，计算哪一期
        /// </summary>
        /// <param name="singleStTaskData"></param>
        /// <returns></returns>
        public SaveDataResult SaveData(BaseDataCollection singleStTaskData)
        {
            // Starts with default values: IsNeedCal stays false and CalCyc stays 0 unless a branch
            // below sets them.
            var re = new SaveDataResult();

            // An empty batch fails without any message.
            if (singleStTaskData.OriginalDatas.Count == 0)
            {
                re.IsSuccess = false;
                return re;
            }
            // A batch with measurement rows but no CycInfo rows fails here, because the message
            // below reads CycInfos[0].
            if (singleStTaskData.CycInfos.Count == 0 || singleStTaskData.OriginalDatas.Count == 0)
            {

                OnMsg?.Invoke(FormatHelper.GetWord("Received_raw_data_but_missing_station_information_storage_failed_format", singleStTaskData.OriginalDatas.Count));
                re.IsSuccess = false;
                return re;
            }
            //插入周期的判断： 1. 如果当前任务没有数据，则新建一期，2.如果当前任务有数据，则取结束时间早于首个数据时间的最近那期，按时间间隔决定插入该期或下一期
            //要避免多期插入混乱（先到的创建了一期，后到的以为没有被创建，又创建了一期）
            DateTime earliestTime = singleStTaskData.OriginalDatas.Min(t => t.SEARCH_TIME);

            // Task ids are stamped before placement; AddData stamps them again together with the
            // chosen period.
            singleStTaskData.OriginalDatas.ForEach((t) => t.TaskId = this.taskId);
            singleStTaskData.CycInfos.ForEach((t) => t.TaskId = this.taskId);

            // Receives the cached or stored CycInfo row whose EndTime is the latest at or before
            // earliestTime.
            CycInfo maxBeforePeroid = null;

            OnMsg?.Invoke(FormatHelper.GetWord("Complete_a_cycle_measurement_the_first_data_time_format", singleStTaskData.CycInfos[0].STATION_NAME, earliestTime));

            bool needCal = false;
            int calCyc = 0;
            bool isSuccess = false;

            lock (saveLocker)
            {
                // The test looks only at the cache. Until IntialAsync has filled it, a task that
                // already has stored periods is treated as empty, and its batch goes to period 1
                // without any shift.
                if (!isCurrentTaskHaveData())
                {
                    isSuccess = AddData(1, singleStTaskData);
                    calCyc = 1;
                }
                else
                {
                    // Nothing ends at or before the batch start, so the batch precedes all known
                    // periods. Every period number is moved up by one, and the batch becomes the
                    // new period 1.
                    if (!GetMaxTimeDataBeforeTime(earliestTime, out maxBeforePeroid))
                    {
                        OnMsg?.Invoke(FormatHelper.GetWord("No_period_found_that_is_less_than_the_first_data_time_data_is_stored_in_the_first_period_format", earliestTime));
                        SetCycIncrease(1);
                        isSuccess = AddData(1, singleStTaskData);
                        calCyc = 1;
                    }
                    else
                    {
                        // Gap between the batch start and the end of the found period. Example:
                        // with UniteCalTaskOneCycInterval 30 and period 5 ending at 10:00, a batch
                        // starting at 10:20 gives 20 minutes and is tried in period 5. A batch
                        // starting at 10:45 gives 45 minutes and goes to period 6.
                        var dis = earliestTime - maxBeforePeroid.EndTime;

                        if (dis.TotalMinutes < TMOSTask.UniteCalTaskOneCycInterval)
                        {
                            //只要maxBeforePeroid确定，那么有较早的周期
                            OnMsg?.Invoke(FormatHelper.GetWord("FindNearestPeriodFormat", maxBeforePeroid.CYC, maxBeforePeroid.EndTime, dis.TotalMinutes, TMOSTask.UniteCalTaskOneCycInterval));
                            var addToEarlierCycInvokeResult = AddToEarlierCyc(maxBeforePeroid.CYC, singleStTaskData);
                            isSuccess = addToEarlierCycInvokeResult.IsSuccess;
                            if (addToEarlierCycInvokeResult.IsSuccess)
                            {
                                // AddToEarlierCyc returns a higher number when the station already
                                // sits in the earlier period without time overlap and the batch
                                // moved on. Only then is the earlier period treated as finished
                                // and ready to calculate.
                                needCal = addToEarlierCycInvokeResult.Content > maxBeforePeroid.CYC;
                                calCyc = maxBeforePeroid.CYC;
                            }
                        }
                        else
                        {
                            OnMsg?.Invoke(FormatHelper.GetWord("FoundClosestPeroidDataFormat", maxBeforePeroid.CYC, maxBeforePeroid.EndTime, dis.TotalMinutes, TMOSTask.UniteCalTaskOneCycInterval));

                            // Opening or joining the following period means the found period is
                            // closed, so that period, not the new one, is reported in CalCyc.
                            // IsNeedCal follows the save outcome.
                            var addToLaterCycInvokeResult = AddToLaterCyc(maxBeforePeroid.CYC + 1, singleStTaskData);
                            needCal = addToLaterCycInvokeResult.IsSuccess;
                            isSuccess = addToLaterCycInvokeResult.IsSuccess;
                            calCyc = maxBeforePeroid.CYC;
                        }
                    }
                }
            }

            re.IsSuccess = isSuccess;
            re.IsNeedCal = needCal;
            re.CalCyc = calCyc;
            return re;
        }

        /// <summary>
        /// Returns the period the batch was stored in, either earlierCyc or, through AddToLaterCyc,
        /// a higher one. The station test compares the cached or stored PointId values with the
        /// batch's StationId.
        /// </summary>
        [Description("添加到较早的周期，已经能确定有较早的周期，不确定与较早的周期有时间重叠，或仅仅离得近")]
        private CommonExecuteResult<int> AddToEarlierCyc(int earlierCyc, BaseDataCollection singleStTaskData)
        {
            var stidsInvokeResult = GetStids(earlierCyc);
            var stids = stidsInvokeResult.Content;
            if (!stidsInvokeResult.IsSuccess)
            {
                return new CommonExecuteResult<int>(stidsInvokeResult.InnerException);
            }

            // Only the first row supplies the station id and name used by the checks and messages
            // below.
            var stationid = singleStTaskData.OriginalDatas[0].StationId;
            var stationName = singleStTaskData.OriginalDatas[0].StationName;

            //如果那一期没有这个测站的数据，判断通过
            if (!stids.Contains(stationid))
            {
                OnMsg?.Invoke(FormatHelper.GetWord("Station_data_is_not_available_for_the_cycle_please_add_it_to_the_earlier_cycle_format", earlierCyc, stationName, earlierCyc));
                return AddData(earlierCyc, singleStTaskData) ? new CommonExecuteResult<int>(earlierCyc) : new CommonExecuteResult<int>();
            }

            //否则继续判断： 时间是否重叠，如果重叠，那就返回异常，如果没有重叠，那就插入到下一期
            var maxTimeInvokResult = GetCycMaxTime(earlierCyc);
            var maxTime = maxTimeInvokResult.Content;
            if (!maxTimeInvokResult.IsSuccess)
            {
                return new CommonExecuteResult<int>(maxTimeInvokResult.InnerException);
            }

            // Earliest SEARCH_TIME of the batch. The stored period counts as overlapping when its
            // latest EndTime is at or after this value.
            var minTime = singleStTaskData.OriginalDatas.Min(t => t.SEARCH_TIME);

            //不重叠，可以插入
            if (maxTime < minTime)
            {
                //如果没有重叠，那就插入到下一期
                OnMsg?.Invoke(FormatHelper.GetWord("The_cycle_already_has_station_data_time_does_not_overlap_format", earlierCyc, stationName));
                // From here, earlierCyc + 1 is handled by AddToLaterCyc's rules, which may also
                // shift higher periods.
                return AddToLaterCyc(earlierCyc + 1, singleStTaskData);
            }
            //如果重叠，那就返回异常
            string msg = FormatHelper.GetWord("ThePeriodExsitTheStationDataFormat", earlierCyc, stationName);
            OnMsg?.Invoke(msg);
            // The batch is not saved, and the error travels back as the result's exception.
            return new CommonExecuteResult<int>(new Exception(msg));
        }

        [Description("添加到较晚的周期，已经能确定有较早的周期,但是时间离得太远，不确定有较晚的周期。")]
        private CommonExecuteResult<int> AddToLaterCyc(int laterCyc, BaseDataCollection singleStTaskData)
        {
            // GetMinTimeData also reports no rows when the whole cache is empty, without asking
            // the database, so an empty cache always opens laterCyc here.
            var minTimeInvokeResult = GetMinTimeData(laterCyc);
            var minData = minTimeInvokeResult.Content;
            if (!minTimeInvokeResult.IsSuccess)//如果较晚的周期都没有数据，那就直接把这次数据当做较晚的周期
            {
                OnMsg?.Invoke(FormatHelper.GetWord("There_is_no_data_for_the_th_cycle_and_this_data_is_stored_as_the_th_cycle_format", laterCyc, laterCyc));
                return AddData(laterCyc, singleStTaskData) ? new CommonExecuteResult<int>(laterCyc) : new CommonExecuteResult<int>();
            }

            DateTime maxTime = singleStTaskData.OriginalDatas.Max(t => t.SEARCH_TIME);
            // Start of the earliest row already stored in laterCyc, compared below with the
            // batch's latest SEARCH_TIME.
            DateTime minTimeD = minData.StartTime;

            var stationName = singleStTaskData.OriginalDatas[0].StationName;

            var stidsInvokeResult = GetStids(laterCyc);
            var stids = stidsInvokeResult.Content;
            if (!stidsInvokeResult.IsSuccess)
            {
                return new CommonExecuteResult<int>(orgldBLL.LastException);
            }

            var stationid = singleStTaskData.OriginalDatas[0].StationId;

            if (maxTime >= minTimeD)//如果这次数据的最大时间不早于下一期的最小时间，那这次数据只能并入下一期
            {
                //一个周期里有某些测站数据的时候，数据直接插入会发生混乱
                if (stids.Contains(stationid))
                {
                    string msg2 = FormatHelper.GetWord("ThePeriodExistStationDataAndNotSaveTheBanchOfDataFormat", laterCyc, stationName);
                    OnMsg?.Invoke(msg2);
                    return new CommonExecuteResult<int>(new Exception(msg2));
                }
                else
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("ThePeriodNoExistStationDataFormat", laterCyc, stationName, laterCyc));
                    return AddData(laterCyc, singleStTaskData) ? new CommonExecuteResult<int>(laterCyc) : new CommonExecuteResult<int>();
                }
            }
            else
            {
                // Example: with an interval of 30, a batch ending at 09:00 before a laterCyc that
                // starts at 09:50 leaves 50 minutes, so hasGap is true. A start at 09:20 leaves 20
                // minutes, and the batch can join laterCyc.
                bool hasGap = (minTimeD - maxTime).TotalMinutes > TMOSTask.UniteCalTaskOneCycInterval;

                if (stids.Contains(stationid))
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("ExistTheStationDataAtThePeroidFormat", laterCyc, stationName));
                }
                if (hasGap)
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("ThisPeroidTimeIsEarlyThanThePeroidFormat",laterCyc, TMOSTask.UniteCalTaskOneCycInterval));
                }

                // Inserting instead of merging moves laterCyc and every higher period up by one.
                // The batch then takes number laterCyc, and the former laterCyc follows it.
                if ((hasGap || stids.Contains(stationid)))
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("InsertThisBlanchDataToThePeroid", laterCyc));
                    SetCycIncrease(laterCyc);
                }
                else
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("SaveDataToThePeroidFormat", laterCyc));
                }

                // With neither a gap nor the station present, the batch merges into the existing
                // laterCyc.
                return AddData(laterCyc, singleStTaskData) ? new CommonExecuteResult<int>(laterCyc) : new CommonExecuteResult<int>();
            }
        }

        [Description("使得大于等于beginCyc周期的周期号 + 1")]
        private void SetCycIncrease(int beginCyc)
        { 
            //所有的其他表都递加
            orgldBLL.Update(t => t.CYC, t => (t.CYC + 1), t => t.TaskId == taskId && t.CYC >= beginCyc);
            // All five tables are moved with the same filter, so measurement rows, period rows and
            // other per-period rows keep matching period numbers for this task.
            cycInfoBLL.Update(t => t.CYC, t => (t.CYC + 1), t => t.TaskId == taskId && t.CYC >= beginCyc);
            chBLL.Update(t => t.CYC, t => (t.CYC + 1), t => t.TaskId == taskId && t.CYC >= beginCyc);
            cycBLL.Update(t => t.CYC, t => (t.CYC + 1), t => t.TaskId == taskId && t.CYC >= beginCyc);
            pointDvdBLL.Update(t => t.CYC, t => (t.CYC + 1), t => t.TaskId == taskId && t.CYC >= beginCyc);

            //缓存的递加
            var buffersTemp = new List<CycInfo>(0);
            // Cached CycInfo objects are shared by reference with buffers. Raising CYC on the
            // selected list therefore updates the cache, and only the selection itself runs under
            // the lock.
            lock (bufferLocker)
            {
                buffersTemp = buffers.Where(t => t.CYC >= beginCyc).ToList();
            }
            foreach (var item in buffersTemp)
            {
                item.CYC += 1;
            }
        }

        /// <summary>
        /// Stamps task and period onto every row, then saves the measurement rows. The CycInfo rows
        /// are saved only if that succeeds, because of the short-circuit &amp;&amp;, and are cached
        /// only when both saves succeed.
        /// </summary>
        private bool AddData(int targetCyc, BaseDataCollection singleStTaskData)
        {
            singleStTaskData.OriginalDatas.ForEach((t) => t.TaskId = this.taskId);
            singleStTaskData.OriginalDatas.ForEach((t) => t.CYC = targetCyc);
            singleStTaskData.CycInfos.ForEach((t) => t.TaskId = this.taskId);
            singleStTaskData.CycInfos.ForEach((t) => t.CYC = targetCyc);

            var re = orgldBLL.AddRange(singleStTaskData.OriginalDatas)
                && cycInfoBLL.AddRange(singleStTaskData.CycInfos);

            if (re)
            {
                lock (bufferLocker)
                {
                    buffers.AddRange(singleStTaskData.CycInfos);
                    //超过BufferSize时移除最早周期的缓存
                    if (buffers.Count > bufferSize)
                    {
                        // Example: at 50,010 cached rows covering periods 71 to 120, every row of
                        // period 71 is dropped, whatever its size.
                        int minCyc = buffers.Min(t => t.CYC);
                        buffers.RemoveAll(t => t.CYC == minCyc);
                    }
                }
            }
            return re;
        }

        /// <summary>
        /// Reads only the cache. An empty cache gives 1; otherwise it returns the highest cached
        /// period number, not necessarily the highest stored one.
        /// </summary>
        public int GetMaxCyc()
        {
            lock (bufferLocker)
            {
                if(buffers.Count == 0)
                {
                    return 1;
                }
                return buffers.Max(t => t.CYC);
            }
        }

        /// <summary>
        /// Looks for the period row with the latest EndTime at or before the given time, first in
        /// the cache and then in the database. On a database hit, the whole matching period is
        /// loaded into the cache. An empty cache returns false without any database query.
        /// </summary>
        private bool GetMaxTimeDataBeforeTime(DateTime time, out CycInfo font)
        {
            lock (bufferLocker)
            {
                if (buffers.Count == 0)
                {
                    font = null;
                    return false;
                }

                var candidates = buffers.Where(t => t.EndTime <= time).ToList();
                if (candidates.Count > 0)
                {
                    font = getMaxDate(candidates);
                    OnMsg?.Invoke(FormatHelper.GetWord("In_cache_period_data_format", font.CYC, font.StartTime, font.EndTime));
                    return true;
                }
            }

            OnMsg?.Invoke(FormatHelper.GetWord("Search_the_database_for_the_last_data_with_a_time_earlier_than_format", time));
            //如果没有找到，那么查数据库
            cycInfoBLL.GetFristDesc(t => t.EndTime, t => t.TaskId == taskId && t.EndTime <= time, out var cycfordb);
            font = cycfordb;
            List<CycInfo> periodRows = null;
            // font keeps the database row even when loading the rest of its period fails; in that
            // case only the cache refresh is skipped.
            if (cycfordb == null || !cycInfoBLL.List(t => t.TaskId == taskId && t.CYC == cycfordb.CYC, out periodRows))
            {
                periodRows = null;
            }
            //更新缓存
            lock (bufferLocker)
            {
                if (font != null)
                {
                    OnMsg?.Invoke(FormatHelper.GetWord("LastDataOfPeroidAtDataBaseFormat", font.CYC, font.StartTime, font.EndTime));
                    // All rows of the period found in the database are added to the cache, so the
                    // next lookup can be answered from memory.
                    if (periodRows != null)
                    {
                        // Rows of that period already in the cache are removed first, so the
                        // database copy does not sit there twice.
                        buffers.RemoveAll(t => t.CYC == cycfordb.CYC);
                        buffers.AddRange(periodRows);
                    }
                }
            }
            return font != null;
        }

        /// <summary>
        /// The strict comparison keeps the first of several rows with equal EndTime; an empty
        /// sequence yields null.
        /// </summary>
        private CycInfo getMaxDate(IEnumerable<CycInfo> cycInfos)
        {
            DateTime maxDate = DateTime.MinValue;
            CycInfo font = null;
            foreach (var item in cycInfos)
            {
                if (item.EndTime > maxDate)
                {
                    maxDate = item.EndTime;
                    font = item;
                }
            }
            return font;
        }

        /// <summary>
        /// Returns the earliest-starting row of period cyc, from the cache if any row of that
        /// period is cached, otherwise from the database. An empty cache or no stored rows gives a
        /// result without content, which AddToLaterCyc reads as a period that does not exist yet.
        /// </summary>
        private CommonExecuteResult<CycInfo> GetMinTimeData(int cyc)
        {
            //如果对应缓存还有数据，直接返回
            lock (bufferLocker)
            {
                if (buffers.Count == 0)
                {
                    return new CommonExecuteResult<CycInfo>();
                }

                var candidates = buffers.Where(t => t.CYC == cyc).ToList();
                if (candidates.Count > 0)
                {
                    return new CommonExecuteResult<CycInfo>(GetMinTimeData(candidates));
                }
            }

            //如果对应缓存没有相应的数据，搜索数据库，并更新缓存
            var re = cycInfoBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out var cycInfo);
            if (!re || cycInfo.Count == 0)
            {
                return new CommonExecuteResult<CycInfo>();
            }
            else
            {
                lock (bufferLocker)
                {
                    // The period was absent from the cache, so appending its stored rows adds no
                    // copies of cached ones.
                    buffers.AddRange(cycInfo);
                }
                return new CommonExecuteResult<CycInfo>(cycInfo.OrderBy(t => t.StartTime).First());
            }
        }

        /// <summary>
        /// The strict comparison keeps the first of several rows with equal StartTime; an empty
        /// sequence yields null.
        /// </summary>
        private CycInfo GetMinTimeData(IEnumerable<CycInfo> cycInfos)
        {
            DateTime minDate = DateTime.MaxValue;
            CycInfo font = null;
            foreach (var item in cycInfos)
            {
                if (item.StartTime < minDate)
                {
                    minDate = item.StartTime;
                    font = item;
                }
            }
            return font;
        }

        /// <summary>
        /// Returns the distinct PointId values of period cyc. An empty cache returns an empty list
        /// without querying, so the station-presence checks in the callers find nothing.
        /// </summary>
        private CommonExecuteResult<List<long>> GetStids(int cyc)
        {
            //如果对应缓存还有数据，直接返回
            lock (bufferLocker)
            {
                if (buffers.Count == 0)
                {
                    return new CommonExecuteResult<List<long>>(new List<long>());
                }

                var candidates = buffers.Where(t => t.CYC == cyc).ToList();
                if (candidates.Count > 0)
                {
                    return new CommonExecuteResult<List<long>>(candidates.Select(t => t.PointId).Distinct().ToList());
                }
            }

            //如果对应缓存没有相应的数据，搜索数据库，并更新缓存
            if (!cycInfoBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out var cycInfo))
            {
                return new CommonExecuteResult<List<long>>().SetInnerExecption(orgldBLL.LastException);
            }
            lock (bufferLocker)
            {
                buffers.AddRange(cycInfo);
            }
            return new CommonExecuteResult<List<long>>(cycInfo.Select(t => t.PointId).Distinct().ToList());
        }

        /// <summary>
        /// Returns the latest EndTime in period cyc. An empty cache gives DateTime.MaxValue, which
        /// the overlap test in AddToEarlierCyc counts as overlap.
        /// </summary>
        private CommonExecuteResult<DateTime> GetCycMaxTime(int cyc)
        {
            //如果对应缓存还有数据，直接返回
            lock (bufferLocker)
            {
                if (buffers.Count == 0)
                {
                    return new CommonExecuteResult<DateTime>(DateTime.MaxValue);
                }

                var candidates = buffers.Where(t => t.CYC == cyc).ToList();
                if (candidates.Count > 0)
                {
                    return new CommonExecuteResult<DateTime>(candidates.Max(t => t.EndTime));
                }
            }

            //如果对应缓存没有相应的数据，搜索数据库，并更新缓存
            if (!cycInfoBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out var cycInfo))
            {
                return new CommonExecuteResult<DateTime>().SetInnerExecption(orgldBLL.LastException);
            }
            lock (bufferLocker)
            {
                buffers.AddRange(cycInfo);
            }
            return new CommonExecuteResult<DateTime>(cycInfo.Max(t => t.EndTime));
        }

        /// <summary>
        /// 缓存中是否已有当前任务的数据
        /// </summary>
        /// <returns></returns>
        private bool isCurrentTaskHaveData()
        {
            lock (bufferLocker)
            {
                return buffers.Count > 0;
            }
        }

        /// <summary>
        /// Runs the preload on a thread-pool thread. SaveData and the lookups treat an unfilled
        /// cache as a task without periods, so placement depends on this preload having completed.
        /// </summary>
        public async Task IntialAsync()
        {
            await Task.Run(() =>
            {
                var taskCycInfoBLL = new CycInfoBLL(TMOSProject.DBName);
                
                long id = 0;
                // A maximum ID of zero or less is read as the task having no CycInfo rows, and the
                // cache is left empty.
                taskCycInfoBLL.Max(t => t.ID, t => t.TaskId == taskId, out id);

                if (id <= 0)
                {
                    return;
                }

                // The period of the row chosen here sets the upper bound of the preload range.
                taskCycInfoBLL.GetFristDesc(t => t.EndTime, t => t.TaskId == taskId, out CycInfo cycInfo);
                if (cycInfo == null)
                {
                    return;
                }

                int maxCyc = cycInfo.CYC;
                // The cache is preloaded with up to 50 periods ending at the period of the newest
                // CycInfo row (the latest end time). Example: newest period 120 loads periods 71 to
                // 120.
                int minCyc = cycInfo.CYC - 50;

                // The range query runs through the class's cycInfoBLL, while the checks above use
                // a separate CycInfoBLL created on the project database.
                cycInfoBLL.List(t => t.TaskId == taskId && t.CYC > minCyc && t.CYC <= maxCyc, out List<CycInfo> re);

                lock (bufferLocker)
                {
                    buffers.AddRange(re);
                }
                // The count in this message is the fixed window size, not the number of periods
                // actually found.
                OnMsg?.Invoke(FormatHelper.GetWord("Cache_cycles_of_data_format",50));
                OnMsg?.Invoke(string.Join("\r\n", re.Select(t => string.Join(",", new object[] { t.CYC, t.StartTime, t.EndTime }))));
                OnMsg?.Invoke(Environment.NewLine);

            });
        }
    }

    /// <summary>
    /// Outcome of SaveData. IsSuccess says whether the batch was stored. CalCyc names the period
    /// considered for calculation, which is the earlier period when the batch started or joined a
    /// following one.
    /// </summary>
    public class SaveDataResult
    {
        public bool IsSuccess { get; set; }
        [Description("上一周期是否结束，可以计算了")]
        public bool IsNeedCal { get; set; }
        /// <summary>
        /// It is 1 when the batch went to period 1. It stays 0 when the batch was rejected before
        /// placement or failed on the earlier-period path.
        /// </summary>
        public int CalCyc { get; set; }
    }
}

/*
 * Keeps the per-cycle station records of the selected project and task in a bindable list and can
 * rebuild them from the original observation data. GetDt loads the records within the selected
 * cycle range on a background thread and then fills the list. RepairAsync walks from a start cycle
 * to the highest cycle in the original data. It deletes records for stations without data,
 * refreshes start and end times, and adds records for stations that lack one. isRepairing blocks a
 * second run and lets StopRepair end the loop between cycles. DeleteCycInfo removes the selected
 * record together with its original data.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.DataBrowse;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class CycInfoController : BaseTableGetter
    {
        private CycInfo selectStInfo;

        /// <summary>
        /// 绑定到的页面列表
        /// </summary>
        public ObservableRangeCollection<CycInfo> CycInfoList { get; } = new ObservableRangeCollection<CycInfo>();

        /// <summary>
        /// Setting raises a change notification, including when DeleteCycInfo clears it.
        /// </summary>
        public CycInfo SelectStInfo
        {
            get => selectStInfo;
            set
            {
                selectStInfo = value;
                risPropertyChanged(nameof(SelectStInfo));
            }
        }
        /// <summary>
        /// Blocks a second repair. The background loop checks it before each cycle, so StopRepair
        /// takes effect at the next cycle and the records handled so far are still returned.
        /// </summary>
        bool isRepairing = false;
        /// <summary>
        /// Collects warnings from a repair run; they are shown once in a message box after the run
        /// and then cleared.
        /// </summary>
        StringBuilder repairLogger = new StringBuilder(10000);
        public CycInfoController()
        {
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
         
        }
        /// <summary>
        /// 终止修复
        /// </summary>
        public void StopRepair()
        {
            isRepairing = false;
        }
        /// <summary>
        /// 修复缺失
        /// </summary>
        public async Task RepairAsync(int startCyc)
        {
            if (CurrentProject == null || Task == null)
                return;
            if (isRepairing)
            {
                risMsgBroadCast(FormatHelper.GetWord("Repairing_please_wait"));
                return;
            }

            isRepairing = true;
            // Task here is the selected-task property, so the thread-pool type is written out in
            // full.
            List<CycInfo> sts = await System.Threading.Tasks.Task.Run(() => repairAsync(startCyc));
            isRepairing = false;
            // The list is replaced only if the repair returned records; an empty or failed run
            // leaves it unchanged.
            if (sts.Count > 0)
            {
                CycInfoList.Clear();
                CycInfoList.AddRange(sts.OrderBy(t => t.CYC));
            }
            if (repairLogger.Length > 0)
            {
                MessageBoxBroadCastEvent?.Invoke(repairLogger.ToString());
                repairLogger.Clear();
            }
        }
        List<CycInfo> repairAsync(int startCyc)
        {
            // Runs on a thread-pool thread and starts by discarding any log left from an earlier
            // run.
            repairLogger.Clear();
            var cycbll = new CycInfoBLL(CurrentProject.DBName);
            var taskId = Task.ID;
            var stbll = new StudyPointBLL(CurrentProject.DBName);
            if (!stbll.ListAll(out List<StudyPoint> sts))
            {
                risMsgBroadCast(stbll.LastException.Message);
                return new List<CycInfo>(0);
            }
            // Counts only newly added records, for the final message.
            int count = 0;
            var orbll = new OriginalDataBLL(CurrentProject.DBName);
            // Cycles run from startCyc up to and including this maximum.
            if (!orbll.Max(t => t.CYC, t => t.TaskId == taskId, out int ormaxcyc))
            {
                risMsgBroadCast(orbll.LastException.Message);
                return new List<CycInfo>(0);
            }

            List<CycInfo> sources = new List<CycInfo>(ormaxcyc * 10);
            // Holds the latest end time recorded at the previous addition, so a cycle whose data
            // end earlier can be logged.
            DateTime lastEndTime = DateTime.MinValue;
            for (int cyc = startCyc; cyc <= ormaxcyc && isRepairing; cyc++)
            {
                risDisProcess(ormaxcyc, cyc);
                // The stations that have original data in this cycle decide which records are kept
                // and which are missing.
                if (!orbll.SelectDistinct(t => t.StationId, t => t.TaskId == taskId && t.CYC == cyc, out List<long> StationIds))
                {
                    risMsgBroadCast(orbll.LastException.Message);
                    return new List<CycInfo>(0);
                }
                if (!cycbll.List(t => t.TaskId == taskId && t.CYC == cyc, out List<CycInfo> cycInfos))
                {
                    risMsgBroadCast(cycbll.LastException.Message);
                    return new List<CycInfo>(0);

                }
                // The index advances only when a record is kept, because a removal shifts the next
                // record into the current slot.
                for (int i = 0; i < cycInfos.Count;)
                {
                    var ci = cycInfos[i];
                    if(!StationIds.Contains(ci.PointId))
                    {
                        cycbll.Delete(ci);
                        cycInfos.Remove(ci);
                        continue;
                    }
                    i++;
                    long stId = ci.PointId;
                    // Start and end times are the earliest and latest SEARCH_TIME of that station
                    // in that cycle; if either query fails, the record stays unchanged.
                    if (!orbll.Max(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == cyc && t.StationId == stId, out DateTime endTime))
                        continue;
                    if (!orbll.Min(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == cyc && t.StationId == stId, out DateTime startTime))
                        continue;
                    ci.Time = startTime;
                    ci.StartTime = startTime;
                    ci.EndTime = endTime;
                    cycbll.Update(ci);
                }
                sources.AddRange(cycInfos);
                foreach (var st in StationIds)
                {
                    // Only stations without a record get one, and a station not found among the
                    // study points is skipped.
                    CycInfo db = cycInfos.FirstOrDefault(t => t.PointId == st);
                    if (db != null)
                        continue;
                    StudyPoint stdb = sts.FirstOrDefault(t => t.ID == st);
                    if (stdb == null)
                        continue;
                    db = new CycInfo(stdb)
                    {
                        TaskId = taskId,
                        CYC = cyc
                    };
                    if (!orbll.Max(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == cyc && t.StationId == st, out DateTime endTime))
                        continue;
                    if (!orbll.Min(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == cyc && t.StationId == st, out DateTime startTime))
                        continue;
                    db.Time = startTime;
                    db.StartTime = startTime;
                    db.EndTime = endTime;
                    // A record that fails to save is left out of both the result and the count.
                    if (!cycbll.Add(db))
                        continue;
                    count++;
                    sources.Add(db);
                    cycInfos.Add(db);
                    // Checked only after an addition. If the latest end time in cycle 5 is 09:00
                    // while the value saved at the previous addition was 10:00, the log names
                    // cycles 4 and 5; within one cycle the maximum cannot fall, because records
                    // are only added.
                    DateTime maxEndTime = cycInfos.Max(t=>t.EndTime);
                    if (maxEndTime < lastEndTime)
                    {
                        repairLogger.AppendLine(FormatHelper.GetWord("PeroidEndTimeErrorFormat",cyc-1,cyc));
                    }
                    lastEndTime = maxEndTime;
                }
            }
            // Marks the bar complete, including when the loop was stopped early.
            risDisProcess(1, 1);

            risMsgBroadCast(FormatHelper.GetWord("Add_missing_station_information_format", count));
            return sources;
        }

        /// <summary>
        /// 获取 DataTable
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetDt()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            var cycbll = new CycInfoBLL(CurrentProject.DBName);
            // Cleared before loading, so the list stays empty when the query fails.
            CycInfoList.Clear();

            List<CycInfo> list = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Both cycle bounds are inclusive.
                if (!cycbll.List(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == Task.ID, out list))
                {
                    res.InnerException = cycbll.LastException;
                    risMsgBroadCast(res.ErrorMessage);
                    res.IsSuccess = false;
                }
                else
                {
                    res.IsSuccess = true;
                }
            });

            if (res.IsSuccess == false)
                return res;

            // Filled after the await rather than inside the background work.
            CycInfoList.AddRange(list);
            res.IsSuccess = true;
            return res;
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetEntityList()
        {
            return await GetDt();
        }

        /// <summary>
        /// 删除周期数据
        /// </summary>
        public void DeleteCycInfo()
        {
            if (CurrentProject == null || Task == null)
                return;
            if (SelectStInfo == null)
                return;
            var orbll = new OriginalDataBLL(CurrentProject.DBName);
            // Key values are copied first because SelectStInfo is set to null at the end.
            long stid = SelectStInfo.PointId;
            long taskId = Task.ID;
            int cyc = SelectStInfo.CYC;
            // The original data of that station and cycle are deleted before the record itself.
            orbll.Delete(t => t.TaskId == taskId && t.StationId == stid && t.CYC == cyc);
            var cycbll = new CycInfoBLL(CurrentProject.DBName);
            cycbll.Delete(SelectStInfo);
            CycInfoList.Remove(SelectStInfo);
            SelectStInfo = null;

        }
    }
}

/*
 * Coordinates data browsing for one selected project and task: it holds the cycle and date range
 * the user picks, pushes each change to every registered table getter, and queries whichever
 * getter is currently selected. Setting CurrentProject and then calling SetTask loads the task's
 * cycle bounds through a CycInfoBLL built for the project's database, and picks the cycles of the
 * last recorded day as the starting range. Every query passes through IsEnableSearch, which checks
 * the range and skips getters already queried for the same task and cycle range. The
 * isEnableSearch flag holds queries back while a multi-step range update is still running.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.DataBrowse;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class DataBLL : MsgBroadcaster
    {
        public IStudyPointProvider StudyPointProvider { get; set; }
        private bool isSearchDt = false;
        [Description("查询数据的时候，是查datatable还是实例")]
        public bool IsSearchDt
        {
            // Switching mode replaces the GetData delegate, so later queries from the range
            // setters and SetDataProviderAndQuery fetch a table when true and an entity list when
            // false; the constructor starts in table mode while this flag still reads false.
            get => isSearchDt; set
            {
                isSearchDt = value;
                if (isSearchDt)
                {
                    GetData = getDt;
                }
                else
                {
                    GetData = getEntityList;
                }
            }
        }
        TMOSProject currentProject = null;
        public TMOSProject CurrentProject
        {
            get => currentProject; set
            {
                currentProject = value;
                // A null project is stored but not passed on, so the getters keep the last
                // non-null project.
                if (currentProject != null)
                    Refreshers.ForEach(p => p.CurrentProject = value);
            }
        }
        TMOSTask task = null;
        /// <summary>
        /// Assigning here only stores and notifies; unlike SetTask it does not reach the getters or
        /// reload the cycle bounds, and UpdateTaskList reselects a task through this setter.
        /// </summary>
        public TMOSTask Task { get => task; set { task = value; risPropertyChanged(nameof(Task)); } }
        /// <summary>
        /// With no project or a null task, the task is only stored and the record of
        /// already-queried getters is cleared. Otherwise each getter gets the task in registration
        /// order, a CycInfoBLL is built on the project's DBName, and the cycle and date bounds are
        /// loaded. Any failed lookup returns early and leaves searching disabled.
        /// </summary>
        public async Task SetTask(TMOSTask value)
        {
            this.task = value;
            if (this.task == null || this.CurrentProject == null)
            {
                risPropertyChanged(nameof(Task));
                refresherCollection.HaveUpdateRefreshers.Clear();

            }
            else
            {
                risPropertyChanged(nameof(Task));
                foreach (var refresher in Refreshers)
                {
                    await refresher.SetTask(value);
                }

                // Held off so that the queries fired by SetTheMaxCYC and SetSelectMinDate below
                // are refused while the range is only half set.
                isEnableSearch = false;
                cycInfoBll = new CycInfoBLL(this.CurrentProject.DBName);
                cycInfoBll.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
                if (!cycInfoBll.Max(p => p.CYC, p => p.TaskId == value.ID, out var maxCyc))
                {
                    return;
                }
                await SetTheMaxCYC(maxCyc);
                // Bounds are widened to the full DateTime range until the real first and last
                // start times are read below.
                Maxdt = DateTime.MaxValue;
                Mindt = DateTime.MinValue;
                if (!cycInfoBll.Max(p => p.StartTime, p => p.TaskId == value.ID, out var maxdt))
                {
                    return;
                }
                // Both ends of the date range are set to the latest start time, so the starting
                // selection is the cycles of the task's last recorded day.
                await SetSelectMinDate(maxdt);
                // Turned back on before the max date is set, so the SetSelectMaxCyc call inside it
                // runs the first real query on the finished range.
                isEnableSearch = true;
                await SetSelectMaxDate(maxdt);


                Maxdt = maxdt;
                if (!cycInfoBll.Min(p => p.StartTime, p => p.TaskId == value.ID, out var mindt))
                {
                    return;
                }
                Mindt = mindt;
            }
        }
        DateTime maxdt = DateTime.Now;
        public DateTime Maxdt
        {
            get
            {
                return maxdt;
            }
            set
            {
                Set(ref maxdt, value);
            }
        }
        DateTime mindt = DateTime.Now;
        public DateTime Mindt
        {
            get
            {
                return mindt;
            }
            set
            {
                Set(ref mindt, value);
            }
        }
        int maxCYC = 1;
        /// <summary>
        /// Assignments through this property are ignored; the value changes only through
        /// SetTheMaxCYC, which also passes it to every getter and then fires a query.
        /// </summary>
        public int TheMaxCYC { get => maxCYC; set { } }
        public async Task SetTheMaxCYC(int value)
        {
            maxCYC = value;
            risPropertyChanged(nameof(TheMaxCYC));
            foreach (var rf in Refreshers)
            {
                await rf.SetTheMaxCYC(value);
            }
            // The query runs only if IsEnableSearch allows it; during SetTask searching is off, so
            // this call is refused.
            GetData?.Invoke();
        }
        int minCYC = 1;
        public int MinCYC { get => minCYC; set => Set(ref minCYC, value); }
        int selectMinCyc = 1;
        /// <summary>
        /// As with the other cycle selections, assignments here are ignored and SetSelectMinCyc is
        /// the way to change the value.
        /// </summary>
        public int SelectMinCyc { get => selectMinCyc; set { } }
        public async Task SetSelectMinCyc(int value)
        {
            selectMinCyc = value;
            risPropertyChanged(nameof(SelectMinCyc));
            foreach (var rf in Refreshers)
            {
                await rf.SetSelectMinCyc(value);
            }

            GetData?.Invoke();
        }
        int selectMaxCyc = 1;
        public int SelectMaxCyc { get => selectMaxCyc; set { } }
        /// <summary>
        /// Unlike SetSelectMinCyc, this returns the query result, and it calls GetData without a
        /// null check, relying on the delegate the constructor assigns.
        /// </summary>
        public async Task<CommonExecuteResult> SetSelectMaxCyc(int value)
        {
            selectMaxCyc = value;
            risPropertyChanged(nameof(SelectMaxCyc));
            foreach (var rf in Refreshers)
            {
                await rf.SetSelectMaxCyc(value);
            }
            return await GetData();
        }
        DateTime selectMinDate = DateTime.Now;
        public DateTime SelectMinDate { get => selectMinDate; }
        public async Task SetSelectMinDate(DateTime value)
        {
            selectMinDate = value;
            risPropertyChanged(nameof(SelectMinDate));
            // Before SetTask has built cycInfoBll, or with no task, only the date is stored and
            // the cycle selection stays unchanged.
            if (cycInfoBll is null || Task is null)
            {
                return;
            }
            var TaskId = Task.ID;
            // The time of day is dropped, so a value at 15:30 searches from 00:00 of that day; the
            // smallest cycle whose start time is at or after that midnight becomes the minimum
            // cycle.
            DateTime date = new DateTime(value.Year, value.Month, value.Day);
            if (cycInfoBll.Min(p => p.CYC, p => p.StartTime >= date && p.TaskId == TaskId, out var cyc))
            {
                // A result of 0 leaves the minimum cycle as it was.
                if (cyc == 0)
                {
                    return;
                }
                await SetSelectMinCyc(cyc);
            }
        }
        DateTime selectMaxDate = DateTime.Now;
        public DateTime SelectMaxDate { get => selectMaxDate; }
        public async Task SetSelectMaxDate(DateTime value)
        {
            selectMaxDate = value;
            risPropertyChanged(nameof(SelectMaxDate));
            if (cycInfoBll is null || Task is null)
            {
                return;
            }
            var TaskId = Task.ID;
            DateTime date = new DateTime(value.Year, value.Month, value.Day);
            // Adding 86399 seconds moves midnight to 23:59:59 of the same day; with the strict
            // comparison below, the largest cycle that started before that second becomes the
            // maximum cycle.
            date = date.AddSeconds(24 * 60 * 60 - 1);
            if (cycInfoBll.Max(p => p.CYC, p => p.StartTime < date && p.TaskId == TaskId, out var cyc))
            {
                // A result of 0 leaves the maximum cycle as it was.
                if (cyc == 0)
                {
                    return;
                }
                await SetSelectMaxCyc(cyc);
            }
        }

        /// <summary>
        /// Remembers the task and cycle range of the last checked query and which getters have
        /// already been queried under them, so IsEnableSearch can skip repeats.
        /// </summary>
        private LastRefreshCondintion refresherCollection { get; set; } = new LastRefreshCondintion();
        public ObservableRangeCollection<TMOSTask> TaskList { get; } = new ObservableRangeCollection<TMOSTask>();




        public MsDataBLL MsDataBLL { get; private set; }
        public CycInfoController CycInfoBLL { get; private set; }
        public ErrorPointController ErrorPointBLL { get; private set; }
        public CycDeleteRecordController CycDeleteRecordBLL { get; private set; }
        public DataBrowse.ChViewBLL ChViewBLL { get; private set; }
        public DataBrowse.CycViewBLL CycViewBLL { get; private set; }



        /// <summary>
        /// Each controller's messages and progress reports are forwarded through this broadcaster,
        /// and all six are registered as getters in this order, which is the order in which
        /// project, task and range changes reach them.
        /// </summary>
        public DataBLL(IStudyPointProvider studyPointProvider)
        {
            this.StudyPointProvider = studyPointProvider;
            this.MsDataBLL = new MsDataBLL(studyPointProvider);
            this.MsDataBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            this.MsDataBLL.DisProcess += this.risDisProcess;
            this.CycInfoBLL = new CycInfoController();
            this.CycInfoBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            this.CycInfoBLL.DisProcess += this.risDisProcess;
            this.ErrorPointBLL = new ErrorPointController();
            this.ErrorPointBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            this.ErrorPointBLL.DisProcess += this.risDisProcess;
            this.CycDeleteRecordBLL = new CycDeleteRecordController();
            this.CycDeleteRecordBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            this.CycDeleteRecordBLL.DisProcess += this.risDisProcess;
            ChViewBLL = new DataBrowse.ChViewBLL();
            ChViewBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            ChViewBLL.DisProcess += this.risDisProcess;
            CycViewBLL = new DataBrowse.CycViewBLL();
            CycViewBLL.MsgBroadCastEvent += (msg, _) => risMsgBroadCast(msg);
            CycViewBLL.DisProcess += this.risDisProcess;
            Refreshers.Add(MsDataBLL);
            Refreshers.Add(CycInfoBLL);
            Refreshers.Add(ErrorPointBLL);
            Refreshers.Add(CycDeleteRecordBLL);
            Refreshers.Add(ChViewBLL);
            Refreshers.Add(CycViewBLL);
            GetData = getDt;
        }

        /// <summary>
        /// Every getter registered here receives project, task and range changes; only Refresher,
        /// the one picked through SetDataProviderAndQuery, is queried.
        /// </summary>
        List<BaseTableGetter> Refreshers { get; set; } = new List<BaseTableGetter>();
        BaseTableGetter refresher = null;
        [Description("设置的时候会触发默认的查询")]
        public BaseTableGetter Refresher { get => refresher; }
        public async Task SetDataProviderAndQuery(DataBrowse.BaseTableGetter baseTableGetter)
        {
            // Picking the getter that is already selected runs no query.
            if (this.refresher == baseTableGetter)
                return;
            this.refresher = baseTableGetter;
            await GetData();
        }
        public async Task SetDataProviderAndQueryAsync(DataBrowse.BaseTableGetter baseTableGetter)
        {
            await SetDataProviderAndQuery(baseTableGetter);
        }

        /// <summary>
        /// Built by SetTask for the current project's database; the date setters,
        /// GetTaskSelectableDates and RefreshTheMaxCyc read cycle data through it.
        /// </summary>
        CycInfoBLL cycInfoBll { get; set; } = null;
        public ITaskProvider TaskProvider { get; set; }
        /// <summary>
        /// 刷新任务列表
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void Refresh()
        {
            // Failures are reported as a broadcast message instead of a returned result.
            var res = UpdateTaskList();
            if (!res.IsSuccess)
            {
                risMsgBroadCast(res.ErrorMessage);
            }
        }
        /// <summary>
        /// 刷新任务列表
        /// </summary>
        /// <exception cref="Exception"></exception>
        public CommonExecuteResult UpdateTaskList()
        {
            if (this.CurrentProject == null)
            {
                return new CommonExecuteResult().SetInnerExecption(new Exception(FormatHelper.GetWord("ProjectMustBeSelected")));
            }
            var selectTask = this.Task;
            // TaskProvider supplies the task list for the project and must be assigned before
            // refreshing.
            var tasks = this.TaskProvider.ProvideTasks(this.CurrentProject);
            TaskList.Clear();
            TaskList.AddRange(tasks);
            if (selectTask != null)
            {
                // The previous selection is matched by TaskName; with no match Task becomes null.
                // This goes through the plain setter, so the getters are not told of the change.
                Task = TaskList.FirstOrDefault(t => t.TaskName == selectTask.TaskName);
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 获取Task所在的日期
        /// </summary>
        /// <returns>一个装着Task中所有日期的集合</returns>
        public List<DateTime> GetTaskSelectableDates()
        {
            if (this.CurrentProject == null)
            {
                return new List<DateTime>();
            }

            if (this.Task == null)
            {
                return new List<DateTime>();
            }
            // The distinct days come from the task's cycle records read through cycInfoBll.
            this.cycInfoBll.SelectDistinctDay(this.Task.ID, out var dts);
            return dts;
        }
        /// <summary>
        /// 刷新Task最大的循环数
        /// </summary>
        public async System.Threading.Tasks.Task RefreshTheMaxCyc()
        {
            if (this.CurrentProject == null)
            {
                return;
            }
            if (this.Task == null)
            {
                return;
            }
            // Re-reads the task's largest cycle; SetTheMaxCYC passes it on to the getters and
            // fires a query.
            if (cycInfoBll.Max(p => p.CYC, p => p.TaskId == this.Task.ID, out var maxCyc))
            {
                await SetTheMaxCYC(maxCyc);
            }
        }
        /// <summary>
        /// Queries the selected getter for a table only when IsEnableSearch passes; a refused
        /// search returns that result with IsSuccess false.
        /// </summary>
        private async Task<CommonExecuteResult> getDt()
        {
            //为了避免出现问题，首先会进行搜索条件的重复查询判断
            var res = IsEnableSearch();
            if (!res.IsSuccess)
            {
                return res;
            }
            return await Refresher.GetDt();
        }
        /// <summary>
        /// Same gate as getDt, but the selected getter returns entity lists.
        /// </summary>
        private async Task<CommonExecuteResult> getEntityList()
        {
            //为了避免出现问题，首先会进行搜索条件的重复查询判断
            var res = IsEnableSearch();
            if (!res.IsSuccess)
            {
                return res;
            }
            return await Refresher.GetEntityList();
        }
        /// <summary>
        /// 表示可是完成搜索
        /// </summary>
        /// <returns>IsSuccess为true表示可以进行查询，否则不能</returns>
        private CommonExecuteResult IsEnableSearch()
        {
            CommonExecuteResult commonExecuteResult = new CommonExecuteResult();
            if (this.CurrentProject == null || Task == null)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            if (Refresher == null)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("MustSelectTheQueryContent"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            // The task and cycle range are recorded before the isEnableSearch gate, so calls
            // refused while a range is being set still clear the refreshed-getter list when the
            // range or task changed, and the final query then finds every getter due again.
            if (refresherCollection.SelectedMaxCyc != SelectMaxCyc
                          || refresherCollection.SelectedMinCyc != SelectMinCyc)
            {
                refresherCollection.SelectedMaxCyc = SelectMaxCyc;
                refresherCollection.SelectedMinCyc = SelectMinCyc;
                refresherCollection.TaskId = Task.ID;
                refresherCollection.HaveUpdateRefreshers.Clear();
            }
            else
            {
                if (refresherCollection.TaskId != Task.ID)
                {
                    refresherCollection.SelectedMaxCyc = SelectMaxCyc;
                    refresherCollection.SelectedMinCyc = SelectMinCyc;
                    refresherCollection.TaskId = Task.ID;
                    refresherCollection.HaveUpdateRefreshers.Clear();
                }
            }

            // Refused quietly, with no broadcast message, while a range update holds searching
            // off.
            if (!isEnableSearch)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("PreviousQueryNotCompleted"));
                return commonExecuteResult;
            }

            // Checks run in this order: both ends at least 1, both ends no higher than TheMaxCYC,
            // then minimum not above maximum.
            if (SelectMinCyc < 1)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("TheQueryCycleMustBeGreaterThan1"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }

            if (SelectMaxCyc < 1)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("TheQueryCycleMustBeGreaterThan1"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            if (SelectMinCyc > TheMaxCYC)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("TheMinimumPeriodForQueryingMustBeLessThanTheMaximumPeriod"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            if (SelectMaxCyc > TheMaxCYC)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("TheMaximumPeriodForQueryingMustBeLessThanTheMaximumPeriod"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            if (SelectMinCyc > SelectMaxCyc)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetWord("TheMinimumPeriodForQueryingMustBeLessThanTheMaximumPeriod"));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }
            // The two ends may be at most 100 cycles apart: 1 to 101 passes, 1 to 102 is refused.
            if (SelectMaxCyc - SelectMinCyc > 100)
            {
                commonExecuteResult.InnerException = new Exception(FormatHelper.GetFormatString("QueryingPeriodRangeMustBeBetweenFormat", 100));
                risMsgBroadCast(commonExecuteResult.ErrorMessage);
                return commonExecuteResult;
            }

            // A getter already queried for this task and range gets a failed result with no
            // exception or message, so repeating the same query does nothing.
            if (refresherCollection.HaveUpdateRefreshers.Contains(Refresher))
            {
                return commonExecuteResult;
            }

            commonExecuteResult.IsSuccess = true;
            // Marked as done so the next identical request for this getter is skipped until the
            // task or range changes.
            refresherCollection.HaveUpdateRefreshers.Add(Refresher);
            return commonExecuteResult;
        }

        /// <summary>
        /// False while a task or range is being set, so the queries fired by the intermediate
        /// setters are refused; it starts false until SetTask or one of the range queries turns it
        /// on.
        /// </summary>
        bool isEnableSearch = false;
        /// <summary>
        /// Sets both cycle ends with searching held off, then re-enables it and fetches entity
        /// lists directly, whatever IsSearchDt says.
        /// </summary>
        public async Task<CommonExecuteResult> GetEntityList(int minCyc, int maxCyc)
        {
            isEnableSearch = false;
            await SetSelectMinCyc(minCyc);
            await SetSelectMaxCyc(maxCyc);
            isEnableSearch = true;
            return await getEntityList();
        }

        /// <summary>
        /// Points at getDt or getEntityList according to IsSearchDt; the cycle setters and
        /// SetDataProviderAndQuery query through it.
        /// </summary>
        private Func<Task<CommonExecuteResult>> GetData { get; set; }

        /// <summary>
        /// 获得制定日期范围内的起始日期对应循环的数据
        /// </summary>
        /// <param name="minDt">起始时间</param>
        /// <param name="maxDt">结束时间</param>
        /// <returns></returns>
        public async Task<CommonExecuteResult> GetDt(DateTime minDt, DateTime maxDt)
        {
            // The min date picks the minimum cycle and the max date the maximum cycle, both with
            // searching held off, then one table query runs for the resulting cycle range.
            isEnableSearch = false;
            await SetSelectMinDate(minDt);
            await SetSelectMaxDate(maxDt);
            isEnableSearch = true;
            return await getDt();
        }
        /// <summary>
        /// 获得制定日期范围内的起始日期对应循环的数据
        /// </summary>
        /// <param name="minDt">起始时间</param>
        /// <param name="maxDt">结束时间</param>
        /// <returns></returns>
        public async Task<CommonExecuteResult> GetEntityList(DateTime minDt, DateTime maxDt)
        {
            // Same steps as GetDt, but the final query returns entity lists.
            isEnableSearch = false;
            await SetSelectMinDate(minDt);
            await SetSelectMaxDate(maxDt);
            isEnableSearch = true;
            return await getEntityList();
        }
    }

    /// <summary>
    /// 电芯的站点时间信息
    /// </summary>
    public struct CycStationTime
    {
        /// <summary>
        /// 站点名称
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        /// 循环
        /// </summary>
        public int Cyc { get; set; }
        /// <summary>
        /// 持续时间(H)
        /// </summary>
        public double TimeSpend { get; set; }
    }
}

/*
 * Coordinates a data-browsing screen. It holds the selected project, task, cycle range and date
 * range, and passes each change to a list of child refreshers. After that it asks the single
 * active Refresher to reload. Date selections become cycle numbers through a CycInfoBLL built for
 * the selected project's database. Refresh checks that cycle range against record counts and
 * configured limits. LastRefreshCondintion remembers the last range and task, and which refreshers
 * already loaded them, so a view is not reloaded twice for the same range. The isEnableSearch flag
 * holds back the intermediate refreshes while several setters run in a row. Progress and messages
 * from the child components are re-raised through this object's own broadcast methods.
 */
using AlveTix;
using AlveTix.OtherModel;
using FreeSql;
using FreeSqlEx;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class TMOS_DATA_BLL : MsgBroadcaster, IRefresh
    {
        /// <summary>
        /// The view that is currently active. Refresh only ever reloads this one, and Refresh
        /// returns false while it is null.
        /// </summary>
        IRefresh refresher;
        /// <summary>
        /// While false, Refresh still updates the cached condition but returns before any query.
        /// Callers that chain several setters clear it, so only the final call loads data.
        /// </summary>
        private bool isEnableSearch { get; set; } = true;
        private bool isSearching;
        public IRefresh Refresher
        {
            get
            {
                return refresher;
            }
        }
        /// <summary>
        /// Reassigning the same refresher does nothing. A new one triggers Refresh, which skips the
        /// reload if that refresher is already recorded as loaded for the current cycle range and
        /// task.
        /// </summary>
        public async Task SetRefresherAsync(IRefresh value)
        {
            if (refresher != value)
            {
                refresher = value;
                risPropertyChanged(nameof(Refresher));
                await Refresh();
            }
        }
        public bool IsSearching
        {
            get
            {
                return isSearching;
            }
            set
            {
                isSearching = value;
                risPropertyChanged(nameof(IsSearching));
            }
        }
        public MsDataBLL OrglDBLL { get; }

        #region Refreshers
        /// <summary>
        /// Each of these receives the task, project, max cycle and selected cycle bounds. The
        /// active Refresher does not have to be in this list.
        /// </summary>
        List<IRefresh> Refreshers { get; } = new List<IRefresh>();
        public ReportBLL ReportBLL { get; }
        public DataSummyBLL SummyBLL { get; } = new DataSummyBLL();
        public CHViewBLL CHViewBLL { get; } = new CHViewBLL();
        public CYCViewBLL Cycbll { get; set; }
        public CYCVBLL CycVbll { get; set; }
        #endregion
        public ObservableRangeCollection<TMOSTask> TaskList { get; } = new ObservableRangeCollection<TMOSTask>();
        TMOSProject selectProj;
        /// <summary>
        /// Null assignments are ignored, so once a project is selected it cannot be cleared through
        /// this property.
        /// </summary>
        public TMOSProject SelectProj
        {
            get
            {
                return selectProj;
            }
            set
            {
                if (value == null)
                    return;
                selectProj = value;
            }
        }
        public ObservableRangeCollection<TMOSProject> ProjList { get; } = new ObservableRangeCollection<TMOSProject>();
        TMOS_BLL.OperationBLL.ProjBLL ProjBLL;
        /// <summary>
        /// Makes the selected project current in ProjBLL, clears the task list and then builds
        /// cycInfoBll for the project's database. Until this runs, cycInfoBll is null and the
        /// date-to-cycle lookups skip themselves. TaskList is refilled in
        /// ProjBLL_FinishCheckSelectedProjectEvent.
        /// </summary>
        public async Task SetSelectedProjectAsCurrentProjectAsyn()
        {
            if (SelectProj == null)
            {
                return;
            }
            ProjBLL.SelectProject = SelectProj;
            TaskList.Clear();
            await ProjBLL.SetSelectedProjectAsCurrentProjectAsyn(false);
            cycInfoBll = new CycInfoBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
        }
        /// <summary>
        /// Limits of the selectable date range. They stay at the extreme values until
        /// RefreshMaxCycAndDate loads the task's real first and last start times.
        /// </summary>
        DateTime maxdt = DateTime.MaxValue;

        public DateTime Maxdt
        {
            get
            {
                return maxdt;
            }
            set
            {
                maxdt = value;
                risPropertyChanged(nameof(Maxdt));
            }
        }
        DateTime mindt = DateTime.MinValue;

        public DateTime Mindt
        {
            get
            {
                return mindt;
            }
            set
            {
                mindt = value;
                risPropertyChanged(nameof(Mindt));
            }
        }
        DateTime selectMaxdt = DateTime.Now;

        public DateTime SelectMaxdt
        {
            get
            {
                return selectMaxdt;
            }
        }
        /// <summary>
        /// Uses the end of the chosen day: the date is cut to midnight and 86399 seconds are added,
        /// so 15:00 becomes 23:59:59 the same day. The highest cycle that started before that
        /// moment becomes SelectMaxCyc. A failed query or cycle 0 leaves the cycle range unchanged.
        /// </summary>
        private async Task SetSelectMaxdt(DateTime value)
        {
            selectMaxdt = value;
            if (cycInfoBll != null)
            {
                // Task here is the TMOSTask property, not System.Threading.Tasks.Task.
                long TaskId = Task.ID;
                DateTime vvdt = new DateTime(value.Year, value.Month, value.Day);
                vvdt = vvdt.AddSeconds(24 * 3600 - 1);
                if (cycInfoBll.Max<int>(c => c.CYC, c => c.StartTime < vvdt && c.TaskId == TaskId, out int cyc))
                {
                    if (cyc != 0)
                    {
                        await SetSelectMaxCyc(cyc);
                    }
                }
            }
            risPropertyChanged(nameof(SelectMaxdt));
        }

        DateTime selectMindt = DateTime.Now;

        public DateTime SelectMindt
        {
            get
            {
                return selectMindt;
            }
        }
        /// <summary>
        /// Cuts the date to midnight. The lowest cycle for the task that started on or after that
        /// moment becomes SelectMinCyc, unless the query fails or returns 0.
        /// </summary>
        public async Task SetSelectMindt(DateTime value)
        {
            selectMindt = value;
            if (cycInfoBll != null)
            {
                long TaskId = Task.ID;
                DateTime vvdt = new DateTime(value.Year, value.Month, value.Day);
                if (cycInfoBll.Min<int>(c => c.CYC, c => c.StartTime >= vvdt && c.TaskId == TaskId, out int cyc))
                {
                    if (cyc != 0)
                    {
                        await SetSelectMinCyc(cyc);
                    }
                }
            }
            risPropertyChanged(nameof(SelectMindt));
        }

        /// <summary>
        /// Highest cycle recorded for the current task. Refresh rejects a SelectMinCyc above it.
        /// </summary>
        int theMaxCYC = 0;

        public int TheMaxCYC
        {
            get
            {
                return theMaxCYC;
            }
            // Assignments through the property are discarded. The value changes only through
            // SetTheMaxCyc or SetTheMaxCYC.
            set
            { }
        }
        /// <summary>
        /// Unlike SetTheMaxCYC below, this also calls Refresh after pushing the value to every
        /// refresher.
        /// </summary>
        public async Task SetTheMaxCyc(int value)
        {
            theMaxCYC = value;
            foreach (var refresher2 in Refreshers)
            {
                await refresher2.SetTheMaxCYC(value);
            }
            risPropertyChanged(nameof(TheMaxCYC));
            await Refresh();
        }
        int selectMinCyc = 0;

        public int SelectMinCyc
        {
            get
            {
                return selectMinCyc;
            }
            set
            {
            }
        }
        /// <summary>
        /// Stores the bound, pushes it to every refresher, raises the notification and then calls
        /// Refresh. While isEnableSearch is false, that Refresh only updates the cached condition.
        /// </summary>
        public async Task SetSelectMinCyc(int value)
        {
            selectMinCyc = value;
            foreach (var refresher2 in Refreshers)
            {
                await refresher2.SetSelectMinCyc(value);
            }
            risPropertyChanged(nameof(SelectMinCyc));
            await Refresh();
        }
        int selectMaxCyc = 0;

        public int SelectMaxCyc
        {
            get
            {
                return selectMaxCyc;
            }
            set
            {
            }
        }
        public async Task SetSelectMaxCyc(int value)
        {
            selectMaxCyc = value;
            foreach (var refresher2 in Refreshers)
            {
                await refresher2.SetSelectMaxCyc(value);
            }
            risPropertyChanged(nameof(SelectMaxCyc));
            await Refresh();
        }
        TMOSTask task;

        public TMOSTask Task
        {
            get
            {
                return task;
            }
            // Null is ignored, so the previous task stays selected.
            set
            {
                if (value == null)
                    return;
                task = value;
                risPropertyChanged(nameof(Task));
            }
        }
        public async Task SetTask(TMOSTask task)
        {
            Task = task;
            await SetTaskAsync();
        }
        /// <summary>
        /// Needs both a project and a task. It pushes the task to every refresher, then loads the
        /// task's cycle and date range, and that is what finally triggers a data load.
        /// </summary>
        public async Task SetTaskAsync()
        {
            if (SelectProj == null)
            {
                return;
            }
            if (Task == null)
            {
                return;
            }
            foreach (var refresher2 in Refreshers)
            {
                await refresher2.SetTask(Task);
            }
            await RefreshMaxCycAndDate(Task);
        }

        /// <summary>
        /// Reads the task's highest cycle and its earliest and latest start time. If any of these
        /// queries fails, it returns with nothing changed.
        /// </summary>
        private async Task RefreshMaxCycAndDate(TMOSTask task)
        {
            if (Task == null)
            {
                return;
            }
            if (SelectProj == null || cycInfoBll == null)
            {
                return;
            }
            long taskid = task.ID;
            if (!cycInfoBll.Max<int>(c => c.CYC, c => c.TaskId == taskid, out int maxCyc))
            {
                return;
            }
            if (!cycInfoBll.Min<DateTime>(c => c.StartTime, c => c.TaskId == taskid, out DateTime mindt))
            {
                return;
            }
            if (!cycInfoBll.Max<DateTime>(c => c.StartTime, c => c.TaskId == taskid, out DateTime maxdt))
            {
                return;
            }
            // Searching is off while the max cycle is set and the date limits are widened to the
            // extremes. SetSelectMindt then puts the minimum cycle at the first cycle of the
            // latest start day. Searching is switched back on and the loaded-refresher record is
            // cleared, so the next Refresh reloads even for an unchanged range. The max date is
            // the day after the last start, so the max cycle becomes the task's last cycle, and
            // that call does the load. Example: if cycles 115 to 120 started on the last day, the
            // range becomes 115 to 120. Only then are the real date limits published.
            isEnableSearch = false;
            await SetTheMaxCYC(maxCyc);
            Maxdt = DateTime.MaxValue;
            Mindt = DateTime.MinValue;
            //这里的顺序不要变
            await SetSelectMindt(maxdt);
            isEnableSearch = true;
            refresherCollection.HaveUpdateRefreshers.Clear();
            await SetSelectMaxdt(maxdt.AddDays(1));
            Mindt = mindt;
            Maxdt = maxdt;
        }
        public TMOS_BLL.OperationBLL.SpBLL SpBLL { get; }
        public IReflectorProvider ReflectorBLL
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns an empty list when no project or task is selected. Otherwise it returns the
        /// distinct days that have cycles for the task.
        /// </summary>
        public List<DateTime> GetTaskSelectableDates()
        {
            if (SelectProj == null)
            {
                return new List<DateTime>();
            }
            if (Task == null)
            {
                return new List<DateTime>();
            }
            cycInfoBll.SelectDistinctDay(Task.ID, out var dt);
            return dt;
        }
        CycInfoBLL cycInfoBll;

        /// <summary>
        /// One CYCVBLL instance is shared by ReportBLL and Cycbll. SpBLL uses ReflectorBLL and
        /// feeds MsDataBLL. Four refreshers are registered. ReportBLL has its progress and messages
        /// forwarded but is not in Refreshers, so it never receives task or cycle updates from
        /// here.
        /// </summary>
        public TMOS_DATA_BLL()
        {
            ProjBLL = new OperationBLL.ProjBLL();
            CycVbll = new CYCVBLL();
            ReportBLL = new ReportBLL(CycVbll);
            ReflectorBLL = new ReflectorBLL();
            SpBLL = new TMOS_BLL.OperationBLL.SpBLL() { ReflectorProvider = ReflectorBLL };
            OrglDBLL = new MsDataBLL(SpBLL);
            ProjBLL.DisProcess += ProjBLL_DisProcess;
            ProjBLL.FinishCheckSelectedProjectEvent += ProjBLL_FinishCheckSelectedProjectEvent;
            Cycbll = CycVbll;
            Refreshers.Add(SummyBLL);
            Refreshers.Add(CHViewBLL);
            Refreshers.Add(Cycbll);
            Refreshers.Add(OrglDBLL);
            ReportBLL.DisProcess += Refresher_ProcessChange;
            CHViewBLL.DisProcess += Refresher_ProcessChange;
            SummyBLL.DisProcess += Refresher_ProcessChange;
            Cycbll.DisProcess += Refresher_ProcessChange;
            ReportBLL.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            CHViewBLL.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            SummyBLL.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            Cycbll.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            OrglDBLL.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            FreeSqlHelper.LogSql = Config.LogSql;
        }
        /// <summary>
        /// Cycle range and task of the last Refresh, plus the refreshers that have already loaded
        /// it.
        /// </summary>
        LastRefreshCondintion refresherCollection { get; set; } = new LastRefreshCondintion();

        private void Refresher_ProcessChange(int max, int value, string DoingWhat)
        {
            risDisProcess(max, value, DoingWhat);
        }
        bool haveIntial = false;
        /// <summary>
        /// Holds back searching while both dates are set, so the data is queried once for the final
        /// range.
        /// </summary>
        public async Task<bool> Refresh(DateTime minDt, DateTime maxDt)
        {
            isEnableSearch = false;
            await SetSelectMindt(minDt);
            await SetSelectMaxdt(maxDt);
            isEnableSearch = true;
            return await Refresh();
        }
        /// <summary>
        /// Same as the date overload, but it sets the cycle bounds directly.
        /// </summary>
        public async Task<bool> Refresh(int startCyc, int endCyc)
        {
            isEnableSearch = false;
            await SetSelectMinCyc(startCyc);
            await SetSelectMaxCyc(endCyc);
            isEnableSearch = true;
            return await Refresh();
        }
        /// <summary>
        /// On first use, it tests the database connection from the settings file and loads the
        /// project list. After a failure haveIntial stays false, so the next call tries again.
        /// </summary>
        public async Task<bool> Refresh()
        {
            if (!haveIntial)
            {
                var bll = new SelectDBBLL();
                if (!bll.TextConnectionBySettingFile())
                {
                    risMsgBroadCast(bll.LastException.Message);
                    return false;
                }
                bool scs = await ProjBLL.RefreshAsync();
                if (!scs)
                {
                    return false;
                }
                ProjList.AddRange(ProjBLL.ProjectList);
                haveIntial = true;
            }
            if (!haveIntial)
            {
                return false;
            }
            if (Task == null || SelectProj == null)
            {
                return false;
            }
            if (Refresher == null)
            {
                return false;
            }
            // Any change of cycle range or task empties the loaded-refresher record. This runs
            // before the isEnableSearch check, so suppressed calls still invalidate the cache.
            if (refresherCollection.SelectedMaxCyc != SelectMaxCyc || refresherCollection.SelectedMinCyc != SelectMinCyc || refresherCollection.TaskId != Task.ID)
            {
                refresherCollection.SelectedMaxCyc = SelectMaxCyc;
                refresherCollection.SelectedMinCyc = SelectMinCyc;
                refresherCollection.TaskId = Task.ID;
                refresherCollection.HaveUpdateRefreshers.Clear();
            }
            if (!isEnableSearch)
            {
                return false;
            }
            // Both bounds must be at least 1, the minimum must not exceed TheMaxCYC or the
            // maximum. Because both start at 0, nothing loads until a range is chosen.
            if (SelectMinCyc < 1)
            {
                return false;
            }
            if (SelectMaxCyc < 1)
            {
                return false;
            }
            if (SelectMinCyc > TheMaxCYC)
            {
                return false;
            }
            if (SelectMinCyc > SelectMaxCyc)
            {
                return false;
            }
            long taskId = Task.ID;
            var bll_hc = new ChBLL(SelectProj.DBName);
            // Counts rows whose cycle lies strictly between the bounds. If the count succeeds, it
            // is checked against MaxSearchDataCount. Otherwise the cycle span is limited: with a
            // limit of 300, the range 1 to 500 (span 499) is rejected.
            if (bll_hc.Count(t => t.TaskId == taskId && t.CYC > SelectMinCyc && t.CYC < SelectMaxCyc, out long count))
            {
                if (count > Config.MaxSearchDataCount)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("QueryDataCountMustLessThanFormat", Config.MaxSearchDataCount));
                    return false;
                }
            }
            else
            {
                if (SelectMaxCyc - SelectMinCyc > Config.MaxSearchCycCount)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("QueryPeriodCountMustLessThanFormat", Config.MaxSearchCycCount));
                    return false;
                }
            }
            // Each refresher loads a given range once. It is marked before its Refresh is awaited,
            // so a failed load stays marked until the range or task changes.
            if (refresherCollection.HaveUpdateRefreshers.Contains(Refresher))
            {
                return false;
            }
            refresherCollection.HaveUpdateRefreshers.Add(Refresher);
            return await Refresher.Refresh();
        }
        /// <summary>
        /// Acts only when the finished project is still the selected one. Tasks are added to
        /// TaskList on the app dispatcher, and then every refresher gets the project. It gets the
        /// project even if listing the tasks failed.
        /// </summary>
        private async Task ProjBLL_FinishCheckSelectedProjectEvent(TMOSProject TMOSProject)
        {
            if (SelectProj == TMOSProject)
            {

                TMOSTaskBLL tmostaskbll = new TMOSTaskBLL(TMOSProject.DBName)
                {
                    MsgBroadCast = risMsgBroadCast
                };
                if (tmostaskbll.ListAll(out List<TMOSTask> tasks))
                {
                    AppDispatcher(() =>
                    {
                        TaskList.AddRange(tasks);
                    });
                }
                foreach (var refresher2 in Refreshers)
                {
                    await refresher2.SetSelectProj(TMOSProject);
                }
            }
        }
        private void ProjBLL_DisProcess(int max, int value, string DoingWhat)
        {
            risDisProcess(max, value, DoingWhat);
        }

        /// <summary>
        /// Only assigns the project. A null value is ignored and no refresh follows.
        /// </summary>
        public async Task SetSelectProj(TMOSProject value)
        {
            SelectProj = value;
        }
        /// <summary>
        /// The IRefresh form: it updates and propagates the max cycle without calling Refresh.
        /// </summary>
        public async Task SetTheMaxCYC(int value)
        {
            theMaxCYC = value;
            foreach (var refresher2 in Refreshers)
            {
                await refresher2.SetTheMaxCYC(value);
            }
            risPropertyChanged(nameof(TheMaxCYC));
        }
    }
}

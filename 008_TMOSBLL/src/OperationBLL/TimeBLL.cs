/*
 * Manages scheduling plans for the current project: each DateTask holds a date range and a list of
 * TimeTasks, and the editor properties (name, dates, hour, minute, interval, channel) are bound to
 * one selected DateTask. A private cache of DateTasks mirrors the database for the current project
 * and is guarded by a lock. Setting CurrentProject marks that cache stale, ProvideDateTasks
 * reloads it, and Refresh copies it into the observable DateTaskList when it has changed. Methods
 * that take a project edit the cache only when it is the current one, and set TimeListChanged so
 * the next Refresh rebuilds the list. Time-task edits change the selected DateTask in memory, are
 * mirrored into TimeTasks, and are sent on through UpdateDateTask's UpdateDetail call.
 */
using FreeSqlEx;
using Newtonsoft.Json;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Raises property-change and message notifications through the base class and serves date
    /// tasks to other callers through the interface methods that take a project or database name.
    /// </summary>
    public class TimeBLL : MsgBroadcaster, IMsTimeController, IDateTaskProvider

    {
        private TMOSProject currentProject;

        public TMOSProject CurrentProject
        {
            get => currentProject;
            // A null value or one equal to the current project is ignored, so the cache is not
            // reloaded needlessly. Any other value flags a reload and builds a new DateTaskBLL for
            // that project's database, which forwards its messages through this instance.
            set
            {
                if (value == null || value.Equals(currentProject))
                    return;
                needRefreshDateTaskList = true;
                currentProject = value;
                dtBLL = new DateTaskBLL(value.DBName);
                dtBLL.MsgBroadCast = risMsgBroadCast;

            }
        }

        /// <summary>
        /// Start type applied to new time tasks. It defaults to a fixed time of day.
        /// </summary>
        private TimeTaskStartTime timeType = TimeTaskStartTime.Timing;
        public TimeTaskStartTime TimeType
        {
            get => timeType;
            set
            {
                if (timeType != value)
                {
                    timeType = value;
                    risPropertyChanged("TimeType");
                }
            }
        }

        private DateTask selectDT;
        public DateTask SelectDT
        {
            get => selectDT; set
            {
                selectDT = value;
                risPropertyChanged("SelectDT");
                TimeTasks.Clear();
                if (value == null)
                    return;
                // Loads the editor fields from the selection. UpdateDateTaskBasicInfo later writes
                // these fields back instead of reading the DateTask itself.
                DtName = value.DateTimeName;
                StartDt = value.START_DATE;
                EndDt = value.END_DATE;
                TimeTasks.Clear();
                foreach (var item in value.TimeTasks)
                {
                    TimeTasks.Add(item);
                }
            }
        }

        private string dtName;
        public string DtName { get => dtName; set => Set(ref dtName, value, "DtName"); }

        private DateTime startDt = DateTime.Now;
        public DateTime StartDt { get => startDt; set => Set(ref startDt, value, "StartDt"); }
        private DateTime endDt = DateTime.Now;
        public DateTime EndDt { get => endDt; set => Set(ref endDt, value, "EndDt"); }

        /// <summary>
        /// Channel number for new time tasks. The setter raises no change notification.
        /// </summary>
        private int cH = 1;
        public int CH { get => cH; set => cH = value; }


        private int hour = 0;

        /// <summary>
        /// Values of 24 or more are not stored. The notification is still raised so a bound view
        /// reads the old value back.
        /// </summary>
        public int Hour { get => hour; set { if (value < 24) Set(ref hour, value, "Hour"); else risPropertyChanged("Hour"); } }

        private int minute = 0;


        public int Minute { get => minute; set { if (value < 60) Set(ref minute, value, "Minute"); else risPropertyChanged("Minute"); } }

        /// <summary>
        /// Hours view of the minute Interval, rounded to two decimals, so 90 minutes reads as 1.5.
        /// Setting it truncates to whole minutes: 1.25 gives 75, and 0.51 gives 30, from 30.6.
        /// </summary>
        public double IntervalHour { get => Math.Round(Interval / 60.0, 2); set { Interval = (int)(value * 60); } }
        private int interval = 60;

        public int Interval
        {
            get => interval;
            set
            {
                // The notification for IntervalHour is raised too, because that value is computed
                // from this field.
                if (interval != value)
                {
                    interval = value;
                    risPropertyChanged("Interval");
                    risPropertyChanged("IntervalHour");
                }
            }
        }

        /// <summary>
        /// Total number of identical Interval tasks that AddTimeTask creates in one call. Values
        /// below 1 still produce one task.
        /// </summary>
        private int addIntervalCount = 1;

        public int AddIntervalCount { get => addIntervalCount; set => Set(ref addIntervalCount, value, "AddIntervalCount"); }

        private string remark;
        public string Remark { get => remark; set => Set(ref remark, value, "Remark"); }




        public ObservableRangeCollection<DateTask> DateTaskList { get; } = new ObservableRangeCollection<DateTask>();
        public ObservableRangeCollection<TimeTask> TimeTasks { get; } = new ObservableRangeCollection<TimeTask>();
        protected DateTaskBLL dtBLL;
        #region 暫時保存不直接走數據庫的補貨計畫
        /// <summary>
        /// Set when the project changes. ProvideDateTasks clears it once it has reloaded the cache
        /// from the database.
        /// </summary>
        private bool needRefreshDateTaskList = false;
        /// <summary>
        /// Set when the cache is edited for the current project, so that Refresh rebuilds
        /// DateTaskList on its next call.
        /// </summary>
        public bool TimeListChanged = false;
        /// <summary>
        /// In-memory copy of the current project's date tasks. Every read and write of it is
        /// wrapped in dateTaskListLocker.
        /// </summary>
        private List<DateTask> dateTaskList = new List<DateTask>();
        private object dateTaskListLocker = new object();
        #endregion
        public TimeBLL()
        {
            // Defaults the editor to two minutes from now. At 23:59 this gives 0:01, because
            // AddMinutes rolls over into the next day.
            var dt = DateTime.Now.AddMinutes(2);
            Hour = dt.Hour;
            Minute = dt.Minute;
        }


        public void Refresh()
        {

            var dt = DateTime.Now.AddMinutes(2);
            Hour = dt.Hour;
            Minute = dt.Minute;
            if (CurrentProject == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NoSelectProject"));
                return;
            }
            // The flag is captured before ProvideDateTasks runs, because that call resets it.
            // Without this copy, a project switch would not force the list to rebuild.
            bool old = needRefreshDateTaskList;
            List<DateTask> now = ProvideDateTasks(CurrentProject);
            // The UI list is rebuilt after a reload, after a cache edit, when it is empty while
            // the cache has items, or when the two counts differ.
            if ((old || TimeListChanged || DateTaskList.Count == 0 && now.Count > 0)
                || DateTaskList.Count != now.Count)
            {
                TimeListChanged = false;
                DateTaskList.Clear();
                DateTaskList.AddRange(now);
            }
            // Replaces the two-minutes-ahead default set at the top, so after a refresh the editor
            // shows one minute from now.
            var nextMinute = DateTime.Now.AddMinutes(1);
            Hour = nextMinute.Hour;
            Minute = nextMinute.Minute;
        }

        public List<DateTask> ProvideDateTasks(TMOSProject TMOSProject)
        {

            // Assigning the project here is what flags a reload when the caller passes a project
            // other than the current one.
            CurrentProject = TMOSProject;

            if (!needRefreshDateTaskList)
            {
                lock (dateTaskListLocker)
                {
                    // Returns a copy so callers can enumerate it without holding the lock.
                    return new List<DateTask>(dateTaskList);
                }
            }
            else
            {
                // The flag is cleared before loading. If ListALL fails, the cache stays empty and
                // later calls return that empty copy until the project changes again.
                needRefreshDateTaskList = false;
                lock (dateTaskListLocker)
                {
                    dateTaskList.Clear();
                }
                if (!dtBLL.ListALL(out List<DateTask> list))
                    return new List<DateTask>();
                lock (dateTaskListLocker)
                {
                    dateTaskList.AddRange(list);
                }
                // Makes sure a date task named after the project exists. It is created with one
                // Immediate time task on channel 1, and UpdateDetail saves that task as its
                // detail.
                if (!list.Exists(s => s.DateTimeName == CurrentProject.ProjectName))
                {
                    var newDt = new DateTask { DateTimeName = CurrentProject.ProjectName };

                    if (dtBLL.Add(newDt))
                    {
                        lock (dateTaskListLocker)
                        {
                            dateTaskList.Add(newDt);
                        }
                        newDt.TimeTasks.Add(new TimeTask { DateTaskName = newDt.DateTimeName, CH = 1, StartTimeType = TimeTaskStartTime.Immediate });
                        dtBLL.UpdateDetail(newDt);
                    }
                }
                lock (dateTaskListLocker)
                {

                    // The project's own date task becomes the selection after every reload, which
                    // also refills TimeTasks.
                    foreach (var item in dateTaskList)
                    {

                        if (item.DateTimeName == TMOSProject.ProjectName)
                        {
                            SelectDT = item;
                            break;
                        }
                    }
                    return new List<DateTask>(dateTaskList);
                }
            }


        }

        public CommonExecuteResult AddDateTasks(TMOSProject TMOSProject, DateTask dateTask)
        {
            CommonExecuteResult commonExecuteResult = new CommonExecuteResult();
            DateTaskBLL dtBLL;
            // The existing DateTaskBLL is reused for the current project. Other projects get a new
            // one bound to their database, and the cache is left untouched for them.
            if (TMOSProject == currentProject)
                dtBLL = this.dtBLL;
            else
                dtBLL = new DateTaskBLL(TMOSProject.DBName);
            commonExecuteResult.IsSuccess = dtBLL.Add(dateTask);
            if (commonExecuteResult.IsSuccess)
            {
                if (TMOSProject == currentProject)
                {
                    lock (dateTaskListLocker)
                    {
                        dateTaskList.Add(dateTask);
                        // Only the cache is updated here. DateTaskList catches up on the next
                        // Refresh, because this flag is set.
                        TimeListChanged = true;
                    }
                }
            }
            else
            {
                commonExecuteResult.InnerException = dtBLL.LastException;
            }


            return commonExecuteResult;
        }

        public void RemoveDateTask(TMOSProject TMOSProject, DateTask dateTask)
        {
            DateTaskBLL dtBLL;
            if (TMOSProject == currentProject)
                dtBLL = this.dtBLL;
            else
                dtBLL = new DateTaskBLL(TMOSProject.DBName);
            // The database delete runs whatever the result. The cache entry is then removed by
            // reference, so it must be the same DateTask object that is held there.
            dtBLL.Delete(dateTask);
            if (TMOSProject == currentProject)
            {
                lock (dateTaskListLocker)
                {
                    dateTaskList.Remove(dateTask);
                    TimeListChanged = true;
                }
            }
        }

        /// <summary>
        /// Returns the first cached date task whose name matches exactly, or null. The scan runs
        /// under the cache lock.
        /// </summary>
        private DateTask getDt(string Name)
        {
            lock (dateTaskListLocker)
            {
                foreach (var item in dateTaskList)
                {
                    if (item.DateTimeName == Name)
                        return item;
                }
                return null;
            }
        }


        public bool AddDateTask()
        {
            if (string.IsNullOrEmpty(DtName))
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedInputName"));
                return false;
            }
            // Exists appears to report in its return value whether the query ran and in re whether
            // a match was found, so the name is refused only when both are true. Unlike the rename
            // check, this one asks the database rather than the cache.
            if (dtBLL.Exists(t => t.DateTimeName == DtName, out bool re) && re)
            {
                risMsgBroadCast(FormatHelper.GetWord("CannotUseTheName"));
                return false;
            }
            var newdt = new DateTask { DateTimeName = DtName, REMARK = Remark };
            // Both the observable list and the cache get the new task directly, so no Refresh is
            // needed. Selecting it then loads it into the editor.
            newdt.SetDefault();

            if (dtBLL.Add(newdt))
            {
                DateTaskList.Add(newdt);
                lock (dateTaskListLocker)
                {
                    dateTaskList.Add(newdt);
                }
                SelectDT = newdt;
                return true;
            }

            return false;
        }

        public void UpdateDateTask()
        {
            // Basic info is saved first. If validation or that save fails, the time-task detail is
            // not written.
            CommonExecuteResult commonExecuteResult = UpdateDateTaskBasicInfo(selectDT);
            if (!commonExecuteResult.IsSuccess)
                return;
            if (dtBLL.UpdateDetail(selectDT))
            {
                SelectDT.RisPropertyChanged();
                risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"));
            }
        }

        public CommonExecuteResult UpdateDateTaskBasicInfo(DateTask dateTask)
        {
            if (dateTask == null)
                return risMsgBroadCast(new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedSelectTimePlans"))));
            if (string.IsNullOrEmpty(DtName))
                return risMsgBroadCast(new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedInputName"))));
            // A name is taken only when another task, one with a different ID, already uses it. A
            // task can therefore keep its own name.
            if (dateTaskList.FirstOrDefault(t => t.DateTimeName == DtName && t.ID != dateTask.ID) != null)
                return risMsgBroadCast(new CommonExecuteResult(new Exception(FormatHelper.GetWord("CannotUseTheName"))));
            // The check compares full DateTime values before they are cut to midnight. For
            // example, Start 10:00 and End 09:00 on the same day gives about -0.04 days and is
            // refused.
            if ((EndDt - StartDt).TotalDays < 0)
                return risMsgBroadCast(new CommonExecuteResult(new Exception(FormatHelper.GetWord("EndDateMustAfterStartDate"))));
            // Stored dates keep only the day part, with the time set to 00:00.
            dateTask.START_DATE = new DateTime(StartDt.Year, StartDt.Month, StartDt.Day, 0, 0, 0);
            dateTask.END_DATE = new DateTime(EndDt.Year, EndDt.Month, EndDt.Day, 0, 0, 0);
            dateTask.REMARK = Remark;
            dateTask.DateTimeName = DtName;
            if (dtBLL.Update(dateTask))
            {
                dateTask.RisPropertyChanged();
                return CommonExecuteResult.Success;
            }
            else
            {
                return new CommonExecuteResult(dtBLL.LastException);
            }
        }

        public void DeleteDateTask()
        {
            DeleteDateTask(SelectDT);
        }

        public void DeleteDateTask(DateTask dateTask)
        {
            if (dateTask == null)
                return;
            // The delete is by name. The same DateTask object is then removed from both lists
            // under the cache lock.
            if (dtBLL.Delete(dateTask.DateTimeName))
            {
                lock (dateTaskListLocker)
                {
                    DateTaskList.Remove(dateTask);
                    dateTaskList.Remove(dateTask);
                }
                // A property name that is not a real property, raised as a signal that a deletion
                // happened.
                risPropertyChanged("DeleteDateTask");
            }
        }


        public CommonExecuteResult AddTimeTask()
        {
            DateTask selectDateTask = SelectDT;
            if (selectDateTask == null)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord(TMOSBLLCONSTR.MustSelectOneDateTask)));
            if (Hour >= 24) Hour = 0;
            if (Minute >= 60) Minute = 0;
            // A LoopMeasure task may only be added to an empty list. This is checked against the
            // mirrored TimeTasks.
            if (TimeType == TimeTaskStartTime.LoopMeasure && TimeTasks.Count > 0)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord(TMOSBLLCONSTR.LoopTimeTaskMustOnlySetOne)));
            add();

            // For Interval tasks, the one added above plus AddIntervalCount - 1 more gives
            // AddIntervalCount identical entries.
            if (TimeType == TimeTaskStartTime.Interval)
            {
                for (int i = 1; i < AddIntervalCount; i++)
                {
                    add();
                }
            }
            ReOrderTimeTasks(selectDateTask);
            return CommonExecuteResult.Success;
        }
        public CommonExecuteResult<DateTask> AddOrUpdate(string db, DateTask dateTask)
        {
            DateTask dt = null;
            // The cache is searched only when the database is the current project's. Otherwise, or
            // when the name is not cached, the database is queried by name.
            if (CurrentProject != null && CurrentProject.DBName == db && dateTaskList.Count > 0)
            {
                lock (dateTaskListLocker)
                {
                    dt = dateTaskList.FirstOrDefault(t => t.DateTimeName == dateTask.DateTimeName);
                }
            }
            var dtBLL = new DateTaskBLL(db);
            var ttBLL = new TimeTaskBLL(db);
            var name = dateTask.DateTimeName;
            if (dt == null)
            {
                dtBLL.GetModel(t => t.DateTimeName == name, out dt);
                if (dt == null)
                {
                    // A task that is new is inserted whole, together with whatever time tasks it
                    // carries, and is returned as it is.
                    if (!dtBLL.Add(dateTask))
                        return new CommonExecuteResult<DateTask>(dtBLL.LastException);
                    if (CurrentProject != null && CurrentProject.DBName == db)
                    {
                        lock (dateTaskListLocker)
                        {
                            this.dateTaskList.Add(dateTask);
                        }
                    }

                    return new CommonExecuteResult<DateTask>(dateTask);
                }
            }

            // For an existing task, its time tasks are replaced in memory and in the database: all
            // rows with this DateTaskName are deleted, then the incoming ones are inserted. The
            // existing object is returned.
            dt.TimeTasks.Clear();
            dt.TimeTasks.AddRange(dateTask.TimeTasks);
            ttBLL.Delete(t => t.DateTaskName == name);
            if (!ttBLL.AddRange(dateTask.TimeTasks))
                return new CommonExecuteResult<DateTask>(ttBLL.LastException);

            return new CommonExecuteResult<DateTask>(dt);
        }
        private void add()
        {
            var tt = SelectDT.TimeTasks;
            // The new task is appended to the selected DateTask only. TimeTasks is not updated
            // until ReOrderTimeTasks copies it.
            TimeTask t = new TimeTask() { DateTaskName = DtName, CH = CH, StartTimeType = TimeType, TimingHour = hour, TimingMinute = Minute };
            // The interval is kept only for Interval tasks. Every other type stores 0.
            t.mInterval = TimeType == TimeTaskStartTime.Interval ? Interval : 0;

            t.Indx = TimeTasks.Count();
            tt.Add(t);
        }
        private void ReOrderTimeTasks(DateTask selectDateTask)
        {
            // Timing tasks come first, sorted by Mins. All other tasks follow in their current
            // relative order. The selected task's list is then rebuilt in that order and copied
            // into TimeTasks.
            var sortedList = selectDateTask.TimeTasks.Where(t => t.StartTimeType == TimeTaskStartTime.Timing).OrderBy(it => it.Mins).ToList();

            sortedList.AddRange(selectDateTask.TimeTasks.Where(t => t.StartTimeType != TimeTaskStartTime.Timing).OrderBy(it => selectDateTask.TimeTasks.IndexOf(it)));
            selectDateTask.TimeTasks.Clear(); selectDateTask.TimeTasks.AddRange(sortedList);

            TimeTasks.Clear();
            foreach (var item in selectDateTask.TimeTasks)
            {
                TimeTasks.Add(item);
            }
        }


        public void RemoveTimeTask(List<TimeTask> removeList)
        {
            DateTask selectDateTask = SelectDT;
            if (selectDateTask == null)
                return;
            foreach (var time in removeList)
            {
                // Removal happens in memory only. Nothing in this method writes to the database.
                SelectDT.TimeTasks.Remove(time);
            }
            TimeTasks.Clear();
            foreach (var item in SelectDT.TimeTasks)
            {
                TimeTasks.Add(item);
            }
        }



        public bool FastAddTimingTimes()
        {
            DateTask selectDateTask = SelectDT;
            if (selectDateTask == null)
                return false;
            // An interval of at least 1 minute guarantees that the loop below ends.
            if (Interval < 1)
            {
                risMsgBroadCast(FormatHelper.GetWord("The_time_interval_must_be_greater_than_1_minute"));
                return false;
            }
            // Refuses when the list holds Interval or Immediate tasks. It broadcasts a message and
            // still returns true.
            if (selectDateTask.TimeTasks.Exists(t => t.StartTimeType == TimeTaskStartTime.Interval || t.StartTimeType == TimeTaskStartTime.Immediate))
            {
                risMsgBroadCast(FormatHelper.GetWord("Quick_setting_of_time_points_must_start_at_a_scheduled_time"));
                return true;
            }
            // The two dates are only carriers for a 24-hour window, starting at hour:minute and
            // ending at the same time the next day, exclusive. For example, 08:00 with a
            // 360-minute interval yields 08:00, 14:00, 20:00 and 02:00.
            var end = new DateTime(1991, 1, 3, hour, minute, 0);
            var cur = new DateTime(1991, 1, 2, hour, minute, 0);
            if (Hour >= 24) Hour = 0;
            if (Minute >= 60) Minute = 0;
            do
            {
                var tt = selectDateTask.TimeTasks;
                TimeTask t = new TimeTask() { DateTaskName = DtName, CH = CH, StartTimeType = TimeTaskStartTime.Timing, TimingHour = cur.Hour, TimingMinute = cur.Minute };
                t.mInterval = 0;
                t.Indx = TimeTasks.Count();
                tt.Add(t);
                cur = cur.AddMinutes(Interval);
            } while (cur < end);

            // Sorting puts the generated Timing tasks into time order among any that were already
            // there.
            ReOrderTimeTasks(selectDateTask);
            return true;
        }





        public CommonExecuteResult UpdateDateTask(TMOSProject TMOSProject, DateTask dateTask)
        {
            CommonExecuteResult commonExecuteResult = new CommonExecuteResult();
            DateTaskBLL dtBLL;
            if (TMOSProject == currentProject)
                dtBLL = this.dtBLL;
            else
                dtBLL = new DateTaskBLL(TMOSProject.DBName);
            if (dtBLL.UpdateDetail(dateTask))
            {
                if (TMOSProject == currentProject)
                {
                    lock (dateTaskListLocker)
                    {
                        // The cached entry is matched by ID. If the object is not equal, the
                        // passed object takes its place at the same position; if no entry is
                        // found, the object is appended.
                        var odt = dateTaskList.FirstOrDefault(t => t.ID == dateTask.ID);
                        if (odt == null)
                        {
                            dateTaskList.Add(dateTask);
                        }
                        else
                        {
                            if (!odt.Equals(dateTask))
                            {
                                int index = dateTaskList.IndexOf(odt);
                                dateTaskList.RemoveAt(index); dateTaskList.Insert(index, dateTask);
                            }
                        }
                    }

                    TimeListChanged = true;
                }
                commonExecuteResult.IsSuccess = true;
                return commonExecuteResult;
            }
            else
            {
                commonExecuteResult.InnerException = dtBLL.LastException;
                return commonExecuteResult;
            }
        }
    }




    /// <summary>
    /// Carries a message and a flag that says whether processing should go on.
    /// </summary>
    public class CheckPubicPointEventArgs
    {
        public string Msg { get; set; }

        public bool IsContinue { get; set; }
    }
}

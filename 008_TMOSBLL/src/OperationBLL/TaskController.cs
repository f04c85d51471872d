/*
 * Acts as the view-model and in-memory cache for the tasks of one selected project. Setting a
 * project recreates the per-database BLL objects and marks the cache stale. Refresh then fills the
 * selectable stations, teams, time plans and settings, and rebuilds TaskList from ProvideTasks.
 * Selecting a task copies its values into the controller's properties; AddTask and UpdateTask do
 * the reverse through SetTaskProperties, then write to the database. tempList is the task cache
 * for the current project, guarded by taskListLocker, and GetTask and GetTasks read it only while
 * it is fresh.
 */
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using TMOS_BLL.MsBLL;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using AlveTix.OtherModel.APPTool;
using System.ComponentModel;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Holds both the editing state bound to the task form and the task cache served through
    /// ITaskProvider, so every cache change must go through taskListLocker.
    /// </summary>
    public class TaskController : MsgBroadcaster, ITaskController, ITaskProvider
    {
        /// <summary>
        /// Backing field for CurrentProject; while it is null, the BLL fields below are null too.
        /// </summary>
        private TMOSProject currentProject;

        /// <summary>
        /// 当前测站选择的项目
        /// </summary>
        public TMOSProject CurrentProject
        {
            get => currentProject;
            set
            {
                // Re-selecting the same project (by Equals) keeps the cache, the BLL objects and
                // the form state; a null project is ignored and leaves the previous one active.
                if (value == null || value.Equals(currentProject)) return;
                currentProject = value;
                // Marks tempList stale so the next ProvideTasks reloads it from the new project's
                // database and GetTask/GetTasks bypass it until then.
                needRefreshTaskList = true;

                // Every BLL is bound to the project's database name, so after a project switch all
                // reads and writes through these fields go to the new database.
                this.tabll = new TMOSTaskBLL(value.DBName) { MsgBroadCast = this.risMsgBroadCast };
                this.teamBll = new TeamBLL(value.DBName) { MsgBroadCast = this.risMsgBroadCast };
                this.instrbll = new InstrumentBLL(value.DBName) { MsgBroadCast = this.risMsgBroadCast };
                this.settingbll = new TMOSSettingBLL(value.DBName) { MsgBroadCast = this.risMsgBroadCast };
                this.dtbll = new DateTaskBLL(value.DBName) { MsgBroadCast = this.risMsgBroadCast };

                // Resets the form to the single-station type; if the type actually changes, the
                // TaskType setter also updates the description and localized name.
                this.TaskType = TaskType.SingleStFxdMs;
            }
        }

        /// <summary>
        /// Localized task type names shared by all instances, filled once by the static
        /// constructor.
        /// </summary>
        private static List<string> taskTypeNames = new List<string>();

        /// <summary>
        /// 中文的任务类型
        /// </summary>
        public List<string> TaskTypeNames => taskTypeNames;

        /// <summary>
        /// Maps each TaskType to its display name; the TaskType and SelectTaskTypeName setters use
        /// it in both directions to keep the two in step.
        /// </summary>
        private static Dictionary<TaskType, string> taskTypeNameDescription = new Dictionary<TaskType, string>();
        private string selectTaskTypeName;

        /// <summary>
        /// 中文的选择任务类型
        /// </summary>
        public string SelectTaskTypeName
        {
            get => selectTaskTypeName;
            set
            {
                // The equality guard here and the one in the TaskType setter stop the mutual calls
                // between the two setters after one round.
                if (selectTaskTypeName == value) return;
                selectTaskTypeName = value;
                this.risPropertyChanged(nameof(SelectTaskTypeName));
                // Reverse lookup from the display name to its TaskType; the first matching entry
                // wins, and an unknown name leaves TaskType unchanged.
                foreach (var p in taskTypeNameDescription)
                {
                    if (p.Value == value)
                    {
                        this.TaskType = p.Key;
                        break;
                    }
                }
            }
        }

        private string taskName;
        /// <summary>
        /// True after a project switch until ProvideTasks has reloaded tempList; Refresh and the
        /// cache readers both depend on it.
        /// </summary>
        private bool needRefreshTaskList = false;
        private TaskTypeDescriptionAttribute selectedTaskTypeDescription = null;

        /// <summary>
        /// When false, SetTaskProperties skips the time plan check entirely, whatever the task type
        /// asks for.
        /// </summary>
        public bool IsNeedSetTime { get; set; } = true;

        /// <summary>
        /// 选择的任务类型描述
        /// </summary>
        public TaskTypeDescriptionAttribute SelectedTaskTypeDescription
        {
            get => selectedTaskTypeDescription;
            set
            {
                selectedTaskTypeDescription = value;
                this.risPropertyChanged(nameof(SelectedTaskTypeDescription));
            }
        }

        /// <summary>
        /// 任务名
        /// </summary>
        public string TaskName
        {
            get => taskName;
            set
            {
                taskName = value;
                this.risPropertyChanged(nameof(TaskName));
            }
        }

        private TMOSTask selectTask;
        public bool IsDVdToAvgdVdLimitUseFixValue { get; set; } = false;
        public bool IsAutoUpdateSp { get; set; } = false;
        public bool IsAutoUpdateCp { get; set; } = false;
        public bool IsUseIndenpendProgressRunTask { get; set; } = false;
        public bool IsAutoSetBaseCyc { get; set; } = false;
        public bool IsAutoOutputReport { get; set; } = false;
        public bool IsUseAlarm { get; set; } = false;
        public double AcceptDisToSp { get; set; } = 3;
        public bool UseRemoteControl { get; set; } = false;
        public bool IsAcceptDisToSpFix { get; set; } = false;
        public bool AutoDeleteUseLessCyc { get; set; } = false;
        private bool autoUpLoadToPlatforml = false;
        private bool autoRun = false;
        public bool IsAutoSuppleData { get; set; } = false;
        public int SuppleDataCycSearchRange { get; set; } = 10;
        public bool DelCpCountNoEnoughtCyc { get; set; } = false;
        public int CpCountLimit { get; set; } = 2;
        public double DVdToAvgdVdLimit { get; set; } = 1;
        /// <summary>
        /// 任务列表
        /// </summary>
        public ObservableRangeCollection<TMOSTask> TaskList { get; } = new ObservableRangeCollection<TMOSTask>();

        /// <summary>
        /// 待选择的测站
        /// </summary>
        public ObservableRangeCollection<StudyPoint> Stations { get; } = new ObservableRangeCollection<StudyPoint>();
        /// <summary>
        /// 可选择的组
        /// </summary>
        public ObservableRangeCollection<Team> TeamList { get; } = new ObservableRangeCollection<Team>();
        /// <summary>
        /// 当前可选择的时间任务表
        /// </summary>
        public ObservableRangeCollection<DateTask> DateTimeList { get; } = new ObservableRangeCollection<DateTask>();

        /// <summary>
        /// 当前可选择的采集限差
        /// </summary>
        public ObservableRangeCollection<TMOSSetting> SettingList { get; } = new ObservableRangeCollection<TMOSSetting>();

        /// <summary>
        /// 远方基准点
        /// </summary>
        public ObservableRangeCollection<PointMember> Dirs { get; } = new ObservableRangeCollection<PointMember>();

        private DateTask selectDateTask = null;
        private int chCount = 2;
        private TaskType taskType = TaskType.SingleStFxdMs;
        private TsControlor.Model.MsMethod measureMethod = TsControlor.Model.MsMethod.FullCircle;
        private Team seletPointTeam = null;
        private PointMember baseDir = null;
        private string remark = null;

        /// <summary>
        /// Task cache for the current project; it is read and written under taskListLocker, and the
        /// readers hand out copies instead of this list.
        /// </summary>
        protected List<TMOSTask> tempList { get; } = new List<TMOSTask>(30);

        protected TMOSTaskBLL tabll;
        protected InstrumentBLL instrbll;
        protected TeamBLL teamBll;
        protected TMOSSettingBLL settingbll;
        protected DateTaskBLL dtbll;
        /// <summary>
        /// Guards tempList only; TaskList is changed outside this lock.
        /// </summary>
        protected object taskListLocker = new object();
        private StudyPoint selectedStation = null;
        private int taskPriority = 0;

        public TaskController()
        {
            // Needs the static constructor to have registered SingleStFxdMs, otherwise the indexer
            // throws.
            this.SelectedTaskTypeDescription = TaskTypeDescription[TaskType.SingleStFxdMs];
        }

        /// <summary>
        /// Filled by the static constructor with the attribute of each TaskType; NeedSetTeam,
        /// NeedSetTime and NeedSetStation drive the checks in SetTaskProperties.
        /// </summary>
        public static Dictionary<TaskType, TaskTypeDescriptionAttribute> TaskTypeDescription { get; } = new Dictionary<TaskType, TaskTypeDescriptionAttribute>();

        /// <summary>
        /// 选择的时间任务
        /// </summary>
        public DateTask SelectDateTask
        {
            get => selectDateTask;
            set
            {
                selectDateTask = value;
                base.risPropertyChanged(nameof(SelectDateTask));
                // Takes the channel count from the first time task: a plan whose first entry has
                // CH 3 sets ChCount to 3, while a null plan or one with no time tasks leaves
                // ChCount as it was.
                if (value?.TimeTasks.Count > 0) ChCount = value.TimeTasks[0].CH;
            }
        }

        /// <summary>
        /// 安卓端或平板端用到
        /// </summary>
        [Description("安卓端或平板端用到")]
        public int ChCount
        {
            get => chCount;
            set => Set(ref chCount, value);
        }


        /// <summary>
        /// 选择的任务
        /// </summary>
        public TMOSTask SelectTask
        {
            get => selectTask;
            set
            {
                // The field is assigned before the form is restored, because
                // UpdateSelectedPointTeamDirs (reached through SeletPointTeam) reads SelectTask to
                // re-pick BaseDir.
                selectTask = value;
                if (value != null)
                    SetSelectionBySelectedTask(value);
                this.risPropertyChanged(nameof(SelectTask));
            }
        }

        /// <summary>
        /// 将控件的状态恢复到选择的任务
        /// </summary>
        public void SetSelectionBySelectedTask()
        {
            if (SelectTask == null) return;
            SetSelectionBySelectedTask(SelectTask);
        }

        /// <summary>
        /// Copies a task into the form properties. The lookups match against TeamList, Dirs,
        /// SettingList, DateTimeList and Stations, so those must already be filled by Refresh; a
        /// missing match sets the selection to null.
        /// </summary>
        private void SetSelectionBySelectedTask(TMOSTask value)
        {
            if (value == null) return;
            AutoRun = value.AutoRun;
            TaskName = value.TaskName;
            TaskType = value.TaskType;
            // Writes the backing field directly, overriding the name set through TaskType a line
            // earlier without raising a change notification or doing the reverse lookup.
            selectTaskTypeName = FormatHelper.GetWord(TaskTypeDescription[value.TaskType].Description);
            MeasureMethod = value.MeasureMethod;
            // The team is set before BaseDir because its setter rebuilds Dirs from the team's
            // point members, and the BaseDir lookup searches that rebuilt list.
            SeletPointTeam = TeamList.FirstOrDefault(t => t.ID == value.TeamId);
            BaseDir = Dirs.FirstOrDefault(t => t.POINT_NAME == value.BaseDir);
            SelectSetting = SettingList.FirstOrDefault(t => t.Name == value.SettingName);
            // The SelectDateTask setter also derives ChCount from the plan's first time task.
            SelectDateTask = DateTimeList.FirstOrDefault(t => t.DateTimeName == value.DateTaskName);
            SelectedStation = Stations.FirstOrDefault(s => s.ID == value.StationId);
            this.Remark = value.REMARK;

            this.DelCpCountNoEnoughtCyc = value.DelCpCountNoEnoughtCyc;
            this.CpCountLimit = value.CpCountLimit;
            this.AutoDeleteUseLessCyc = value.AutoDeleteUseLessCyc;
            // The value equals SelectTask's own flag here, so the setter's database write is
            // skipped.
            AutoUpLoadToPlatform = value.AutoUpLoadToPlatform;
            IsAutoSuppleData = value.IsAutoSuppleData;
            SuppleDataCycSearchRange = value.SuppleDataCycSearchRange;
            DVdToAvgdVdLimit = value.DVdToAvgdVdLimit;
            TaskPriority = value.TaskPriority;
            IsAutoUpdateSp = value.IsAutoUpdateSp;
            IsAutoUpdateCp = value.IsAutoUpdateCp;
            IsAutoSetBaseCyc = value.IsAutoSetBaseCyc;
            AcceptDisToSp = value.AcceptDisToSp;
            IsAutoSetBaseCyc = value.IsAutoSetBaseCyc;
            this.IsDVdToAvgdVdLimitUseFixValue = value.IsDVdToAvgdVdLimitUseFixValue;
            this.IsAcceptDisToSpFix = value.IsAcceptDisToSpFix;
            this.UseRemoteControl = value.UseRemoteControl;
            this.IsAutoOutputReport = value.IsAutoReport;
            this.IsUseAlarm = value.IsUseAlarm;
            this.IsPauseIfReflectlessOrTape = value.IsPauseIfReflectlessOrTape;
            this.IsUseIndenpendProgressRunTask = value.IsUseIndenpendProgressRunTask;
        }

        public IInstrumentProvider InstrumentProvider { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType TaskType
        {
            get => taskType;
            set
            {
                if (taskType == value) return;
                taskType = value;
                this.risPropertyChanged(nameof(TaskType));
                this.SelectedTaskTypeDescription = TaskTypeDescription[value];
                SelectTaskTypeName = taskTypeNameDescription[value];
            }
        }

        public ITMOSTsProvider TMOSTsProvider { get; set; }

        /// <summary>
        /// 观测方式
        /// </summary>
        public TsControlor.Model.MsMethod MeasureMethod
        {
            get => measureMethod;
            set => Set(ref measureMethod, value);
        }

        private bool isPauseIfReflectlessOrTape = false;

        /// <summary>
        /// 无棱镜，能测不测时暂停
        /// </summary>
        public bool IsPauseIfReflectlessOrTape
        {
            get => isPauseIfReflectlessOrTape;
            set => Set(ref isPauseIfReflectlessOrTape, value);
        }

        /// <summary>
        /// 选择的测回组
        /// </summary>
        public Team SeletPointTeam
        {
            get => seletPointTeam;
            set
            {
                seletPointTeam = value;
                UpdateSelectedPointTeamDirs();
                risPropertyChanged(nameof(SeletPointTeam));
            }
        }

        /// <summary>
        /// Rebuilds Dirs from the selected team and re-selects the task's BaseDir in it. With no
        /// team, Dirs keeps its old contents; if the task's base point is not in Dirs, BaseDir
        /// keeps its previous value.
        /// </summary>
        public void UpdateSelectedPointTeamDirs()
        {
            if (SeletPointTeam != null)
            {
                // Clears before adding so Dirs holds only the current team's members.
                Dirs.Clear();
                Dirs.AddRange(SeletPointTeam.PointMembers);
            }
            // Restores the stored base direction by point name, so a team switch can still show
            // the task's base point when the new team contains it.
            if(SelectTask != null)
            {
                if(Dirs.Exists(p=>p.POINT_NAME == SelectTask.BaseDir))
                {
                    BaseDir = Dirs.Find(p => p.POINT_NAME == SelectTask.BaseDir);
                }
            }
        }

        /// <summary>
        /// 远方基准点
        /// </summary>
        public PointMember BaseDir
        {
            get => baseDir;
            set
            {
                baseDir = value;
                this.risPropertyChanged(nameof(BaseDir));
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get => remark;
            set => Set(ref remark, value);
        }

        /// <summary>
        /// 选择的测站
        /// </summary>
        public StudyPoint SelectedStation
        {
            get => selectedStation;
            set
            {
                if (value == selectedStation) return;
                selectedStation = value;
                this.risPropertyChanged(nameof(SelectedStation));
            }
        }

        /// <summary>
        /// 选择的限差配置
        /// </summary>
        public TMOSSetting SelectSetting
        {
            get => selectSetting;
            set
            {
                selectSetting = value;
                this.risPropertyChanged(nameof(SelectSetting));
            }
        }

        /// <summary>
        /// 优先级，里程驱动任务用到，指示使用哪个任务的限差
        /// </summary>
        public int TaskPriority
        {
            get => taskPriority;
            set => Set(ref taskPriority, value);
        }

        TMOSSetting selectSetting;

        public bool AutoUpLoadToPlatform
        {
            get => autoUpLoadToPlatforml;
            set
            {
                // Unlike the other flags, this one is written to the database at once. Only the
                // single column of the selected task is updated, and only when the value differs
                // from what the task already holds.
                Set(ref autoUpLoadToPlatforml, value);
                // This comparison stops the write when SetSelectionBySelectedTask copies the
                // task's own value back in.
                if (this.SelectTask != null
                    && SelectTask.AutoUpLoadToPlatform != value)
                {
                    long taskId = SelectTask.ID;
                    SelectTask.AutoUpLoadToPlatform = value;
                    if (tabll.Update(t => t.AutoUpLoadToPlatform, value, t => t.ID == taskId))
                    {
                        this.risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"));
                    }
                }
            }
        }



        public bool AutoRun
        {
            get => autoRun;
            set => Set(ref autoRun, value);
        }
        public void Refresh()
        {
            if (CurrentProject == null)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("NeedSelectProject"));
                return;
            }
            GetStations();
            GetTeams();
            GetDateTask();
            GetSettings();
            // ProvideTasks clears needRefreshTaskList, so the flag is read first to know whether
            // the list was reloaded from the database.
            bool isNeedRefreshTaskList = needRefreshTaskList;//避免调用须远程任务时
            var tasks = ProvideTasks(CurrentProject);//对方提供服务会将需要重新刷新改为false
            // Replaces TaskList when the cache was reloaded, when TaskList is empty or when the
            // counts differ. With 5 shown and 5 provided after no reload, TaskList is kept even if
            // the members differ.
            if (isNeedRefreshTaskList || TaskList.Count == 0 || TaskList.Count != tasks.Count)
            {
                TaskList.Clear();
                TaskList.AddRange(tasks);
            }
        }

        /// <summary>
        /// 刷新可选择的测回组。TSCFREE用到
        /// </summary>
        [Description("TSCFREE用到")]
        public void RefreshSelectablePointTeams()
        {
            GetTeams();
        }

        /// <summary>
        /// 刷新可选择的时间表。TSCFREE用到
        /// </summary>
        [Description("TSCFREE用到")]
        public void RefreshSelectableDataTask()
        {
            GetDateTask();
        }
        [Description("TSCFREE用到")]
        public void RefreshSelectableSetting()
        {
            GetSettings();
        }

        /// <summary>
        /// An injected settings provider takes priority over the database; whichever source is
        /// used, the whole SettingList is replaced.
        /// </summary>
        private void GetSettings()
        {
            List<TMOSSetting> settings;
            if (this.TMOSSettingProvider != null)
                settings = TMOSSettingProvider.ProviderSettings(CurrentProject);
            else
                settingbll.ListAll(out settings);
            SettingList.Clear();
            SettingList.AddRange(settings);
        }

        private void GetTeams()
        {
            List<Team> teams;
            if (TeamProvider != null)
                teams = TeamProvider.ProvideTeams(CurrentProject);
            else
                teamBll.ListAll(out teams);
            TeamList.Clear();
            TeamList.AddRange(teams);
        }

        private void GetStations()
        {
            Stations.Clear();
            // There is no database fallback here, so StudyPointProvider must be set before
            // Refresh; only points flagged as stations become selectable.
            var sts = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);
            Stations.AddRange(sts.Where(s => s.IsStation));
        }

        private void GetDateTask()
        {
            List<DateTask> dateTasks;
            if (DateTaskProvider != null)
                dateTasks = DateTaskProvider.ProvideDateTasks(CurrentProject);
            else
            {
                dtbll.ListALL(out dateTasks);
            }
            DateTimeList.Clear();
            DateTimeList.AddRange(dateTasks);
        }

        public ITeamProvider TeamProvider { get; set; }
        public IStudyPointProvider StudyPointProvider { get; set; }
        public IDateTaskProvider DateTaskProvider { get; set; }

        public ITMOSSettingProvider TMOSSettingProvider { get; set; }

        public CommonExecuteResult AddTask()
        {
            return AddTask(TaskName);
        }

        public CommonExecuteResult AddTask(string taskName)
        {
            // A blank name fails at once without any broadcast; the other failures below are also
            // broadcast.
            if (string.IsNullOrWhiteSpace(taskName))
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedInputName")));
            CommonExecuteResult res = new CommonExecuteResult();
            // Names must be unique among the tasks currently in TaskList, which the comparison
            // treats as case-sensitive.
            if (TaskList.Exists(t => t.TaskName == taskName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("CannotUseTheName"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            TaskName = taskName;
            TMOSTask task = new TMOSTask() {TaskName = taskName };
            // Copies the form state into the new task, including the flags that are forced off
            // right below.
            res = SetTaskProperties(task);
            // These resets run after SetTaskProperties, so a new task always starts with these
            // options off whatever the form holds; they take effect through UpdateTask later.
            task.IsAutoSuppleData = false;
            task.IsAutoSetBaseCyc = false;
            task.IsAutoUpdateCp = false;
            task.IsAutoUpdateSp = false;
            task.IsOnlyCalEnoughStCyc = false;
            task.IsUseAppendConstrain = false;
            task.IsUseCentralCorrection = false;
            task.IsUseCoordinateBase = false;
            task.IsUseExtraBsToCulAppSt = false;
            task.IsUseFullCmbToCulAppSt = false;
            task.IsUseOrglDReplacement = false;
            task.IsUseSpareCpWhileCpNoEnough = false;
            task.IsUseUpLoadFilter = false;
            task.IsAutoReport = false;
            task.IsAlwaysUseOrglDReplacement = false;
            task.IsAdjObsdataAppCorrValue = false;
            task.IsAcceptDisToSpFix = false;
            task.InferTraverFirst = false;
            // The validation result is checked only now, so the flag resets above also run on a
            // failed task object, which is then discarded.
            if (!res.IsSuccess) return res;
            if (!tabll.Add(task))
            {
                res.InnerException = tabll.LastException;
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // The task is shown and cached only after the insert succeeds; the ID used below is
            // the one the task carries after tabll.Add.
            TaskList.Add(task);
            lock (taskListLocker)
            {
                tempList.Add(task);
            }
            // Creates the task's platform record only when none exists for this ID, so a second
            // call does not create a duplicate.
            PlatformInfoBLL bll = new PlatformInfoBLL(CurrentProject.DBName);
            if (!bll.GetModel(P => P.TaskId == task.ID, out var platformInfo))
            {
                PlatformInfo newModel = new PlatformInfo
                {
                    TaskId = task.ID
                };
                bll.Add(newModel);
            }

            // Rows with TaskId -1 act as templates here: each one read is given the new task's ID
            // and passed to AddRange. The same pattern follows for centering corrections and point
            // name reset settings; their results do not affect the returned success.
            HdVdHarCorrectionBLL hdVdHarCorrectionBLL = new HdVdHarCorrectionBLL(CurrentProject.DBName);
            hdVdHarCorrectionBLL.List(t => t.TaskId == -1, out var hdVdHarCorrections);
            hdVdHarCorrections.ForEach(t => t.TaskId = task.ID);
            hdVdHarCorrectionBLL.AddRange(hdVdHarCorrections);


            TMOSCenteringCorrBLL centeringCorrBLL = new TMOSCenteringCorrBLL(CurrentProject.DBName);
            centeringCorrBLL.List(t => t.TaskId == -1, out var centeringCorrs);
            centeringCorrs.ForEach(t => t.TaskId = task.ID);
            centeringCorrBLL.AddRange(centeringCorrs);

            PointNameResetSettingBLL pointNameResetSettingBLL = new PointNameResetSettingBLL(CurrentProject.DBName);
            pointNameResetSettingBLL.List(t => t.TaskId == -1, out var pointNameResetSettings);
            pointNameResetSettings.ForEach(t => t.TaskId = task.ID);
            pointNameResetSettingBLL.AddRange(pointNameResetSettings);

            res.IsSuccess = true;
            return res;
        }

        public void DeleteTask()
        {
            DeleteTask(SelectTask);
        }

        public void DeleteTask(TMOSTask TMOSTask)
        {
            if (TMOSTask == null) return;
            // The task leaves TaskList and the cache only when the database delete succeeds; on
            // failure both stay unchanged.
            if (tabll.Delete(t => t.ID == TMOSTask.ID))
            {
                TaskList.Remove(TMOSTask);
                lock (taskListLocker)
                {
                    tempList.Remove(TMOSTask);
                }
                this.risPropertyChanged(nameof(TaskList));
            }
        }

        /// <summary>
        /// 测量过程中删除任务使用，这个时候没有对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taskId"></param>
        public void DeleteTask(string db, long taskId)
        {
            // The cache is touched only when the database belongs to the current project; TaskList
            // is not changed here, and the delete goes through a BLL created for that database.
            if (this.CurrentProject != null && this.CurrentProject.DBName == db)
            {
                lock (taskListLocker)
                {
                    tempList.RemoveAll(t => t.ID == taskId);
                }
            }
            TMOSTaskBLL bll = new TMOSTaskBLL(db);
            bll.Delete(t => t.ID == taskId);
        }

        public CommonExecuteResult UpdateTask()
        {
            return UpdateTask(selectTask);
        }

        /// <summary>
        /// 只更新任务中比值属性
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult UpdateTaskValueProperites()
        {
            return this.UpdateTaskValueProperites(selectTask);
        }
        /// <summary>
        /// 只更新任务中比值属性
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult UpdateTaskValueProperites(TMOSTask task)
        {
            var res = new CommonExecuteResult();
            if (task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Copies only the scalar options; the setting, team, station, time plan and base
            // direction are neither validated nor changed.
            setTaskValueProperties(task);
            if (!tabll.Update(task))
            {
                res.InnerException = tabll.LastException;
                return res;
            }
            this.risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"), this);
            task.RisPropertyChanged();

            res.IsSuccess = true;
            return res;
        }

        public CommonExecuteResult UpdateTask(TMOSTask task)
        {
            var res = new CommonExecuteResult();
            if (task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // Rejects renaming to a name another task already uses, but keeping the task's own
            // name passes.
            if (task.TaskName != TaskName && TaskList.Exists(t => t.TaskName == TaskName))
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", TaskName));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            res = SetTaskProperties(task);
            if (!res.IsSuccess) return res;

            // Failures here are not broadcast; the caller gets the database exception in the
            // result.
            if (!tabll.Update(task))
            {
                res.InnerException = tabll.LastException;
                return res;
            }
            this.risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"), this);
            // Runs only after the database update succeeded, so instrument auto-connect follows
            // the saved AutoRun.
            UpdateInstrument(task);
            task.RisPropertyChanged();
            res.IsSuccess = true;
            return res;
        }

        private void UpdateInstrument(TMOSTask task)
        {
            // Needs InstrumentProvider and CurrentProject to be set; each station ID below is
            // matched against the instrument list.
            var Instruments = InstrumentProvider.ProvideInstruments(CurrentProject);
            List<long> Sts = new List<long>();
            // Multi-station tasks take their station IDs from the task-instrument records; every
            // other type uses only the task's own station. If that query fails, no instrument is
            // touched.
            if (task.TaskType == TaskType.MultiStFxdMs)
            {
                TaskInstrumentBLL taskInstrumentBLL = new TaskInstrumentBLL(CurrentProject.DBName) { MsgBroadCast = this.risMsgBroadCast };
                if (!taskInstrumentBLL.Select(s => s.StationId, out Sts))
                    return;
            }
            else
            {
                Sts.Add(task.StationId);
            }
            foreach (var St in Sts)
            {
                // Stations not in the current station list, or with no matching instrument, are
                // skipped without error.
                var st = Stations.Find(s => s.ID == St);
                if (st == null) continue;
                // An instrument matches either by the station's instrument name or by its
                // instrument ID, and the first match in the list wins.
                var ins = Instruments.Find(s => s.Name == st.Instrument_Name || s.ID == st.InstrumentID);
                if (ins == null) continue;
                ins.AutoConnect = task.AutoRun;
                instrbll.Update(ins);
            }
        }

        /// <summary>
        /// Validates the form and then writes it into the task. The checks run in a fixed order
        /// (setting, team, time plan, station) and stop at the first failure; that failure is
        /// broadcast and leaves the task partly unchanged.
        /// </summary>
        private CommonExecuteResult SetTaskProperties(TMOSTask settingTask)
        {
            var res = new CommonExecuteResult();
            if (SelectSetting == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MustSelectSetting"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // SetTeam may already write a default BaseDir into the task; the explicit BaseDir at
            // the end overrides it.
            res = SetTeam(settingTask);
            if (!res.IsSuccess) return res;

            // Time plan validation can be switched off for the whole controller with
            // IsNeedSetTime.
            if (IsNeedSetTime)
            {
                res = IsSelectedDateTaskHaveTimeTask();
                if (!res.IsSuccess) return res;
            }

            // The station is required only for task types whose description sets NeedSetStation.
            if (SelectedTaskTypeDescription.NeedSetStation && SelectedStation == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectSt"));
                res.IsSuccess = false;
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            settingTask.TaskName = TaskName;
            if (SelectSetting != null)
                settingTask.SettingName = SelectSetting.Name;
            if (SelectedStation != null)
            {
                settingTask.StationName = SelectedStation.POINT_NAME;
                settingTask.StationId = SelectedStation.ID;
            }
            if (SeletPointTeam != null)
            {
                settingTask.DefaultTeam = SeletPointTeam.TEAM_NAME;
                settingTask.TeamId = SeletPointTeam.ID;
            }
            if (SelectDateTask != null)
                settingTask.DateTaskName = SelectDateTask.DateTimeName;

            setTaskValueProperties(settingTask);
            // Priority is stored only for single-station tasks; other types keep whatever priority
            // the task already had.
            if (settingTask.TaskType == TaskType.SingleStFxdMs)
            {
                settingTask.TaskPriority = TaskPriority;
            }
            // With no BaseDir selected, the task keeps the default chosen by SetTeam or its
            // previous base direction.
            if (this.BaseDir != null)
                settingTask.BaseDir = this.BaseDir.POINT_NAME;
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Copies the scalar options and the type from the controller into the task; it does no
        /// validation and is shared by SetTaskProperties and UpdateTaskValueProperites.
        /// </summary>
        private void setTaskValueProperties(TMOSTask settingTask)
        {

            settingTask.TaskType = TaskType;
            settingTask.REMARK = Remark;
            settingTask.MeasureMethod = MeasureMethod;
            settingTask.AutoRun = AutoRun;
            settingTask.AutoUpLoadToPlatform = AutoUpLoadToPlatform;

            settingTask.AutoDeleteUseLessCyc = AutoDeleteUseLessCyc;
            settingTask.DelCpCountNoEnoughtCyc = DelCpCountNoEnoughtCyc;
            settingTask.CpCountLimit = CpCountLimit;

            settingTask.IsAutoSuppleData = IsAutoSuppleData;
            settingTask.SuppleDataCycSearchRange = SuppleDataCycSearchRange;

            settingTask.IsAutoUpdateSp = IsAutoUpdateSp;
            // The options are chained: the control-point update is stored only when the
            // station-point update is on. For example, with IsAutoUpdateSp false and
            // IsAutoUpdateCp true, the task stores false.
            settingTask.IsAutoUpdateCp = IsAutoUpdateSp ? IsAutoUpdateCp : false;
            // This gate checks the controller's IsAutoUpdateCp, not the gated value stored on the
            // line above.
            settingTask.IsAutoSetBaseCyc = IsAutoUpdateCp ? IsAutoSetBaseCyc : false;

            settingTask.IsUseAlarm = IsUseAlarm;

            settingTask.IsDVdToAvgdVdLimitUseFixValue = IsDVdToAvgdVdLimitUseFixValue;
            settingTask.IsAcceptDisToSpFix = IsAcceptDisToSpFix;
            settingTask.AcceptDisToSp = AcceptDisToSp;
            settingTask.DVdToAvgdVdLimit = DVdToAvgdVdLimit;
            settingTask.UseRemoteControl = UseRemoteControl;
            settingTask.IsAutoReport = IsAutoOutputReport;
            settingTask.IsPauseIfReflectlessOrTape = IsPauseIfReflectlessOrTape;
            settingTask.ChCount = this.ChCount;
            settingTask.IsUseIndenpendProgressRunTask = this.IsUseIndenpendProgressRunTask;
        }

        private CommonExecuteResult SetTeam(TMOSTask task)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // Task types that do not need a team pass without checking SeletPointTeam.
            if (!SelectedTaskTypeDescription.NeedSetTeam)
            {
                res.IsSuccess = true; return res;
            }
            if (SeletPointTeam == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectPointTeam"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // Defaults the base direction to the team's first point member only when none is
            // selected and the team has members.
            if (BaseDir == null && SeletPointTeam.PointMembers.Count > 0)
            {
                task.BaseDir = SeletPointTeam.PointMembers[0].POINT_NAME;
            }

            res.IsSuccess = true;
            return res;
        }

        private CommonExecuteResult IsSelectedDateTaskHaveTimeTask()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (!SelectedTaskTypeDescription.NeedSetTime)
            {
                res.IsSuccess = true;
                return res;
            }
            // The time plan and its time tasks are checked only for types that enable remote
            // control; other time-based types pass without a plan.
            if (selectedTaskTypeDescription.IsEnableUseRemoveControl)
            {
                if (SelectDateTask == null)
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectTimePlans"));
                    this.risMsgBroadCast(res.ErrorMessage);
                    return res;
                }
                if (SelectDateTask.TimeTasks.Count < 1)
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("NeedSetRoundOfTimePlanes"));
                    this.risMsgBroadCast(res.ErrorMessage);
                    return res;
                }
            }
            res.IsSuccess = true;
            return res;
        }

        public ITaskRunningController TaskRunner { get; set; }

        public async Task<CommonExecuteResult> OpenTasks(List<TMOSTask> tasks)
        {
            CommonExecuteResult res = CommonExecuteResult.Success;
            // Opens tasks one after another, awaiting each. Null entries are skipped, a failure
            // does not stop the loop, and only the last failure is returned; an empty list returns
            // Success.
            foreach (var item in tasks)
            {
                if (item == null) continue;
                var opRes = await TaskRunner.OpenOneTaskAsync(this.CurrentProject, item.ID);
                if (!opRes.IsSuccess)
                {
                    res = opRes;
                }
            }
            return res;
        }

        public List<TMOSTask> ProvideTasks(TMOSProject TMOSProject)
        {
            // Assigning the project may switch the BLLs and set needRefreshTaskList, so a call for
            // another project reloads from that project's database.
            this.CurrentProject = TMOSProject;
            List<TMOSTask> res;
            // The flag is cleared before loading, so later calls serve the cache even if ListAll
            // fails here.
            if (needRefreshTaskList)
            {
                tempList.Clear();
                needRefreshTaskList = false;
                // Station names are filled from the study points by StationId, because the stored
                // tasks are matched to stations only by ID.
                var stations = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);

                if (tabll.ListAll(out var tasks))
                {
                    foreach (var t in tasks)
                    {
                        var st = stations.FirstOrDefault(s => s.ID == t.StationId);
                        if (st != null)
                            t.StationName = st.POINT_NAME;
                    }
                    // The loaded task objects go into the cache, and the caller receives a
                    // separate list holding the same objects.
                    lock (taskListLocker)
                    {
                        tempList.AddRange(tasks);
                    }
                }
                res = new List<TMOSTask>(tasks);
            }
            else
            {
                // Returns a copy so callers can enumerate it while other threads change tempList.
                lock (taskListLocker)
                {
                    res = new List<TMOSTask>(tempList);
                }
            }
            return res;
        }

        /// <summary>
        /// The cache is used only for the current project, only when it holds tasks and only when a
        /// project switch has not left it stale (it still holds the previous project's). Otherwise
        /// the project's database is queried directly, which also serves projects other than the
        /// current one.
        /// </summary>
        public TMOSTask GetTask(TMOSProject TMOSProject, string taskName)
        {
            if (this.CurrentProject != null
                && this.CurrentProject.DBName == TMOSProject.DBName
                && !needRefreshTaskList && tempList.Count > 0)
            {
                // Searches by name inside the lock and returns the first match.
                lock (taskListLocker)
                {
                    return tempList.FirstOrDefault(t => t.TaskName == taskName);
                }
            }
            else
            {
                TMOSTaskBLL bll = new TMOSTaskBLL(TMOSProject.DBName);
                // The result of GetModel is not checked; a missing task is returned as whatever
                // the out value holds.
                bll.GetModel(t => t.TaskName == taskName, out var task);
                return task;
            }
        }

        public List<TMOSTask> GetTasks(TMOSProject TMOSProject)
        {
            if (this.CurrentProject != null
                && this.CurrentProject.DBName == TMOSProject.DBName
                && !needRefreshTaskList && tempList.Count > 0)
            {
                lock (taskListLocker)
                {
                    return new List<TMOSTask>(tempList);//这里传回复制副本
                }
            }
            else
            {
                // Loading from the database does not fill StationName and does not update the
                // cache.
                TMOSTaskBLL bll = new TMOSTaskBLL(TMOSProject.DBName);
                bll.ListAll(out var tasks);
                return tasks;
            }
        }

        public CommonExecuteResult AddOrUpdate(TMOSProject TMOSProject, TMOSTask task)
        {
            TMOSTaskBLL bll = new TMOSTaskBLL(TMOSProject.DBName);
            // An ID above zero is taken as an existing row and updated; 0 or a negative ID inserts
            // a new one.
            var isupdate = task.ID > 0;

            if (isupdate)
            {
                if (!bll.Update(task))
                {
                    return new CommonExecuteResult(bll.LastException);
                }
            }
            else
            {
                if (!bll.Add(task))
                {
                    return new CommonExecuteResult(bll.LastException);
                }
            }
            if (CurrentProject != null && CurrentProject.DBName == TMOSProject.DBName)
            {
                // Only new tasks of the current project are added to the cache; TaskList is left
                // unchanged in both cases.
                if (!isupdate)
                {
                    lock (taskListLocker)
                    {
                        tempList.Add(task);
                    }
                }
            }
            return CommonExecuteResult.Success;
        }

        public bool AddTask(TMOSProject TMOSProject, TMOSTask task)
        {
            // ProvideTasks makes this project current and refreshes the cache, so the tabll.Add
            // below writes to this project's database.
            var tasks = ProvideTasks(TMOSProject);

            // An existing task with the same name counts as success, and nothing is inserted.
            if (tasks.Exists(t => t.TaskName == task.TaskName)) return true;
            // A new task is cached but not added to TaskList.
            if (tabll.Add(task))
            {
                lock (taskListLocker)
                {
                    tempList.Add(task);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs before any instance is created, so the TaskTypeDescription lookup in the instance
        /// constructor and the name maps used by the TaskType setters are already filled.
        /// </summary>
        static TaskController()
        {
            TaskTypeDescription = DescriptionHelper.GetDescriptionAttribute<TaskType, TaskTypeDescriptionAttribute>();
            DescriptionHelper.GetDescription<TaskType, TaskTypeDescriptionAttribute>(taskTypeNameDescription, taskTypeNames);
        }
    }
}

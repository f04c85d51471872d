/*
 * Manages scheduled upload entries and keeps one TaskUpLoader per entry; each entry ties a project
 * database, a task, a date schedule and an optional team. Do clears earlier state, loads the
 * project list, rebuilds entries from a JSON settings file beside the executable, then opens a
 * MainWindow on this object. Selection properties cascade: choosing an uploader selects its
 * parameter, and the parameter in turn selects its schedule, project, task and team. Selecting a
 * project fills the task, schedule and team lists from per-database caches that the file reader
 * also fills. Add, Delete and Update change the entries, rewrite the file, and then start, stop or
 * restart the matching uploader.
 */
using FreeSqlEx;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TMOS_BLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
namespace FShanghaiUpLoad
{
    /// <summary>
    /// Handed to MainWindow in Do. The observable collections and Select properties announce
    /// changes through risPropertyChanged, and status and error text goes out through
    /// risMsgBroadCast.
    /// </summary>
    public class SettingBLL : MsgBroadcaster, IDisposable, IPlugIn
    {
        public ObservableRangeCollection<TMOSProject> ProjectList { get; }=new ObservableRangeCollection<TMOSProject>();
        public ObservableRangeCollection<TMOSTask> TaskList { get; } = new ObservableRangeCollection<TMOSTask>();
        public ObservableRangeCollection<DateTask> DateTasks { get; } = new ObservableRangeCollection<DateTask>();
        public ObservableRangeCollection<Team> Teams { get; } = new ObservableRangeCollection<Team>();
        public ObservableRangeCollection<TaskUpLoadParam> TaskUpLoadParams { get; } = new ObservableRangeCollection<TaskUpLoadParam>();
        public ObservableRangeCollection<TaskUpLoader> TaskUpLoaders { get; } = new ObservableRangeCollection<TaskUpLoader>();
        TaskUpLoader selectTaskUpLoader = null;
        public TaskUpLoader SelectTaskUpLoader
        {
            get
            {
                return selectTaskUpLoader;
            }
            set
            {
                // Only a different, non-null uploader pushes its parameter into the selection
                // chain. Choosing the same uploader again, or clearing to null, leaves the current
                // project, task, schedule and team selections as they are.
                if (value!=null&&!value.Equals(selectTaskUpLoader))
                {
                    SelectTaskUpLoadParam = value.RuningParameter;
                }
                selectTaskUpLoader = value;
                risPropertyChanged("SelectTaskUpLoader");

            }
        }
        DateTask selectDateTask;
        public DateTask SelectDateTask
        {
            get
            {
                return selectDateTask;
            }
            set
            {
                selectDateTask = value;
                risPropertyChanged("SelectDateTask");
            }
        }
        TMOSProject selectedProject;
        public TMOSProject SelectedProject
        {
            get => selectedProject; set
            {
                selectedProject = value;
                // The field is stored before the null check, so clearing the project keeps the old
                // task, schedule and team lists on screen. Each of the three lists comes from its
                // per-database cache when present; otherwise it is queried and then cached. A
                // failed query caches nothing, so the next selection of that project queries
                // again.
                if (value == null) return; TaskList.Clear(); if (pjTasks.ContainsKey(value.DBName)) TaskList.AddRange(pjTasks[value.DBName]);
                else
                {
                    var taskBll = new TMOSTaskBLL(value.DBName); taskBll.MsgBroadCast = new Action<string, object>(risMsgBroadCast); List<TMOSTask> ts;
                    if (taskBll.ListAll(out ts)) { TaskList.AddRange(ts); pjTasks.Add(value.DBName, ts); }
                }
                DateTasks.Clear(); if (pjDts.ContainsKey(value.DBName)) DateTasks.AddRange(pjDts[value.DBName]); else
                {
                    var dtBll = new DateTaskBLL(value.DBName); dtBll.MsgBroadCast = new Action<string, object>(risMsgBroadCast); List<DateTask> dt;
                    if (dtBll.ListALL(out dt)) { DateTasks.AddRange(dt); pjDts.Add(value.DBName, dt); }
                }
                Teams.Clear(); if (pjTeams.ContainsKey(value.DBName)) Teams.AddRange(pjTeams[value.DBName]); else
                {
                    var teamBll = new TeamBLL(value.DBName); teamBll.MsgBroadCast = new Action<string, object>(risMsgBroadCast); List<Team> teams;
                    if (teamBll.ListAll(out teams)) { Teams.AddRange(teams); pjTeams.Add(value.DBName, teams); }
                }
                risPropertyChanged("SelectedProject");
            }
        }
        TMOSTask selectTask;
        public TMOSTask SelectTask
        {
            get => selectTask; set
            {
                selectTask = value;
                risPropertyChanged("SelectTask");
            }
        }
        Team selectTeam;
        public Team SelectTeam
        {
            get => selectTeam;
            set
            {
                selectTeam = value;
                risPropertyChanged("SelectTeam");
            }
        }

        /// <summary>
        /// These caches are keyed by DBName and filled by both SelectedProject and readSetting, so
        /// loaded entries and the selection lists share the same item objects. Only Dispose empties
        /// them, so database changes made elsewhere appear only after Do runs again.
        /// </summary>
        public Dictionary<string, List<DateTask>> pjDts { get; } = new Dictionary<string, List<DateTask>>();
        public Dictionary<string, List<Team>> pjTeams { get; } = new Dictionary<string, List<Team>>();
        public Dictionary<string, List<TMOSTask>> pjTasks { get; } = new Dictionary<string, List<TMOSTask>>();
        public string Name { get; } = "定时上传";

        TaskUpLoadParam selectTaskUpLoadParam;
        public TaskUpLoadParam SelectTaskUpLoadParam
        {
            get => selectTaskUpLoadParam;
            set
            {
                selectTaskUpLoadParam = value;
                risPropertyChanged("SelectTaskUpLoadParam");
                // Schedule, project, task and team are applied only for a non-null entry. Setting
                // the project here also reloads the three lists from the caches that supplied the
                // entry's objects.
                if (value != null)
                {
                    SelectDateTask = value.DateTask;
                    SelectedProject = value.TMOSProject;
                    SelectTask = value.Task;
                    SelectTeam = value.Team;
                }
            }
        }

        public readonly string TaskUpLoadSettingFile;
        public SettingBLL()
        {
            // readSetting and SaveSettingFile both use this fixed path in the application base
            // directory.
            TaskUpLoadSettingFile = AppDomain.CurrentDomain.BaseDirectory + @"ShanghaiUpLoadSetting.txt";
        }

        public void Initial()
        {

        }

        /// <summary>
        /// Expects empty collections, which Do ensures by calling Dispose first; without that,
        /// ProjectList would gain duplicates. If the project query fails, nothing else loads. If
        /// the file is missing, the project list is filled but no entries exist.
        /// </summary>
        void initial()
        {
            var pjBLL = new TMOSProjectBLL(); pjBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast); List<TMOSProject> ps;
            if (!pjBLL.ListAll(out ps)) return;
            ProjectList.AddRange(ps);
            if (!System.IO.File.Exists(TaskUpLoadSettingFile)) return;
            readSetting(); foreach (var item in TaskUpLoadParams)
            {
                // Uploaders are built here but not started; Start runs them. Each message is
                // prefixed with the project name and task name, and readSetting keeps only entries
                // that have a task.
                var uploader = new TaskUpLoader(item);
                uploader.MsgBroadCastEvent += (TaskUpLoadParam sender, string msg) =>
                  {
                      risMsgBroadCast(sender.TMOSProject.ProjectName + "/" + sender.Task.TaskName + " : " + msg);
                  };
                TaskUpLoaders.Add(uploader);
            }
        }
        public void Start()
        {
            // Calls Start on each uploader currently in the list, including any that Add has
            // already started.
            foreach (var item in TaskUpLoaders)
            {
                item.Start();
            }
        }
        void readSetting()
        {
            string str = string.Empty;
            // A read failure or an empty file leaves TaskUpLoadParams empty and broadcasts the
            // error text. The second try block handles a malformed file the same way.
            try
            {
                str = System.IO.File.ReadAllText(TaskUpLoadSettingFile);
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message);
                return;
            }
            if (string.IsNullOrEmpty(str)) return;
            List<TaskUpLoadSetting> settings = new List<TaskUpLoadSetting>();
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                List<TaskUpLoadSetting> readRes = js.Deserialize<List<TaskUpLoadSetting>>(str);
                settings.AddRange(readRes);
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message);
                return;
            }
            // A setting is skipped when its project is no longer listed, when any lookup query
            // fails, or when its schedule or task ID no longer matches. Skipped settings are
            // dropped from the file on the next save.
            foreach (var setting in settings)
            {
                var prj = ProjectList.FirstOrDefault(p => p.DBName == setting.ProjectDb);
                if (prj == null) continue;
                var taskBLL = new TMOSTaskBLL(setting.ProjectDb); taskBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
                List<TMOSTask> tasks;
                // Each lookup prefers the cache and queries the database only when the key is
                // absent; the result is then cached for later settings of the same project.
                // Example: two settings for one project cause one task query, one team query and
                // one schedule query.
                if (!pjTasks.TryGetValue(prj.DBName, out tasks) && !taskBLL.ListAll(out tasks)) continue;
                if (!pjTasks.ContainsKey(prj.DBName)) pjTasks.Add(prj.DBName, tasks);
                var teamBLL = new TeamBLL(setting.ProjectDb); teamBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
                List<Team> teams;
                if (!pjTeams.TryGetValue(prj.DBName, out teams) && !teamBLL.ListAll(out teams)) continue;
                if (!pjTeams.ContainsKey(prj.DBName)) pjTeams.Add(prj.DBName, teams);
                var dtBLL = new DateTaskBLL(setting.ProjectDb); dtBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
                List<DateTask> dts;
                if (!pjDts.TryGetValue(prj.DBName, out dts) && !dtBLL.ListALL(out dts)) continue;
                if (!pjDts.ContainsKey(prj.DBName)) pjDts.Add(prj.DBName, dts);
                // IDs from the file are matched against the cached lists, so the restored entry
                // holds the same objects the selection lists show later.
                var param = new TaskUpLoadParam(setting);
                param.DateTask = dts.FirstOrDefault(t => t.ID == setting.DateTaskId);
                param.Team = teams.FirstOrDefault(t => t.ID == setting.TeamId);
                param.Task = tasks.FirstOrDefault(t => t.ID == setting.TaskId);
                param.TMOSProject = prj;
                // A missing team does not drop the setting. Add and Update store -1 when no team is
                // chosen, and such an entry is restored without a team.
                if (param.DateTask == null || param.Task == null || param.TMOSProject == null) continue;
                TaskUpLoadParams.Add(param);
            }
        }
        public void Add()
        {
            // Project, task and schedule are required; team is optional. At most one entry exists
            // per project and task pair. A second Add for the same pair does nothing, even with a
            // different schedule, and only Update can change it.
            if (SelectDateTask == null || SelectedProject == null || SelectTask == null) return;
            if (TaskUpLoadParams.Exists(t => t.TMOSProject == SelectedProject && t.Task == SelectTask)) return;
            var setting = new TaskUpLoadSetting()
            {
                DateTaskId = SelectDateTask.ID,
                TaskId = SelectTask.ID,
                TeamId = SelectTeam == null ? -1 : SelectTeam.ID,
                ProjectDb = SelectedProject.DBName,
            };
            var p = new TaskUpLoadParam(setting)
            {
                Task = SelectTask,
                TMOSProject = SelectedProject,
                DateTask = SelectDateTask,
                Team = SelectTeam,
            };
            // The entry is saved before its uploader starts. A save failure is only broadcast, and
            // the entry still runs for this session.
            TaskUpLoadParams.Add(p);
            SaveSettingFile();
            var uploader = new TaskUpLoader(p);
            uploader.MsgBroadCastEvent += (TaskUpLoadParam s, string msg) =>
            {
                risMsgBroadCast(s.TMOSProject.ProjectName + "/" + s.Task.TaskName + " : " + msg);
            };
            uploader.Start();
            TaskUpLoaders.Add(uploader);
        }
        public void Delete()
        {
            if (SelectTaskUpLoadParam == null) return;
            // Removes the selected entry, rewrites the file without it, then stops and drops the
            // uploader whose RuningParameter is that same entry object.
            var param = SelectTaskUpLoadParam;
            TaskUpLoadParams.Remove(param);
            SaveSettingFile();
            var uploder = TaskUpLoaders.Find(t => t.RuningParameter == param);
            uploder.Stop();
            TaskUpLoaders.Remove(uploder);
        }
        public void Update()
        {
            // Only the schedule and team can change; project and task stay fixed because they
            // identify the entry. A missing team stores -1, as in Add. Both the stored IDs and the
            // object references are updated: the file is written from the IDs, while the running
            // uploader holds this same parameter object. That uploader is then restarted.
            if (SelectTaskUpLoadParam == null) return;
            if (SelectDateTask == null) return;
            SelectTaskUpLoadParam.TaskUpLoadSetting.TeamId = SelectTeam == null ? -1 : SelectTeam.ID; SelectTaskUpLoadParam.TaskUpLoadSetting.DateTaskId = SelectDateTask.ID;
            SelectTaskUpLoadParam.DateTask = SelectDateTask;
            SelectTaskUpLoadParam.Team = SelectTeam;
            SaveSettingFile();
            TaskUpLoader uploader = TaskUpLoaders.Find(t => t.RuningParameter == SelectTaskUpLoadParam);
            uploader.ReStart();
        }

        void SaveSettingFile()
        {
            try
            {
                // FileMode.Create truncates any existing file, so each save writes every current
                // entry as one JSON array of TaskUpLoadSetting, the shape readSetting expects.
                // Errors are broadcast, not thrown, and the in-memory entries stay changed.
                using (System.IO.FileStream stream = new System.IO.FileStream(TaskUpLoadSettingFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    List<TaskUpLoadSetting> settings = TaskUpLoadParams.Select(t => t.TaskUpLoadSetting).ToList();
                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    string json = js.Serialize(settings);
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                    {
                        writer.Write(json);
                    }
                }
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message);
            }
        }

        public void Test()
        {
            // Needs a project and a task. If no uploader exists for the pair yet, Add creates and
            // starts one, which also needs a selected schedule. Without a schedule, the method
            // stops at the second lookup.
            if (SelectedProject == null || SelectTask == null) return;
            var uploader = TaskUpLoaders.FirstOrDefault(t => t.RuningParameter.Task == SelectTask && t.RuningParameter.TMOSProject == SelectedProject);
            if (uploader == null) Add();
            uploader = TaskUpLoaders.FirstOrDefault(t => t.RuningParameter.Task == SelectTask && t.RuningParameter.TMOSProject == SelectedProject);
            if (uploader == null) return;
            var cycInfoBLL = new CycInfoBLL(SelectedProject.DBName); cycInfoBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast); long taskId = SelectTask.ID;
            var cyc = 0;
            // Takes the highest CYC recorded for the task; if that query fails, no cycle is
            // marked.
            if (!cycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out cyc)) return;
            var failRecordBLL = new SendDataFailRecordBLL(SelectedProject.DBName); failRecordBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
            // Marks the two newest cycles. cyc is reduced by i on each pass, so with a maximum of
            // 57 the passes use 57 and then 56. An existing failure record for the cycle gets
            // ReTryTime reset to 0; otherwise a new record with only TaskId and CYC is inserted.
            for (int i = 0; i < 2; i++)
            {
                cyc = cyc - i;
                if (failRecordBLL.Exists(t => t.CYC == cyc && t.TaskId == taskId, out bool exists) && exists)
                {
                    failRecordBLL.Update(t => t.ReTryTime, 0, t => t.CYC == cyc && t.TaskId == taskId);
                    risMsgBroadCast(string.Format("测试定时上传第{0}周期", cyc));
                }
                else
                {
                    var sendData = new SendDataFailRecord() { TaskId = taskId, CYC = cyc };
                    failRecordBLL.Add(sendData);
                    risMsgBroadCast(string.Format("测试定时上传第{0}周期", cyc));
                }
            }
        }

        /// <summary>
        /// Marks the two newest cycles the same way Test does. For the newest cycle only, it also
        /// moves that cycle's original data times forward.
        /// </summary>
        public void Test2()
        {
            if (SelectedProject == null || SelectTask == null) return;
            var uploader = TaskUpLoaders.FirstOrDefault(t => t.RuningParameter.Task == SelectTask && t.RuningParameter.TMOSProject == SelectedProject);
            if (uploader == null) Add();
            uploader = TaskUpLoaders.FirstOrDefault(t => t.RuningParameter.Task == SelectTask && t.RuningParameter.TMOSProject == SelectedProject);
            if (uploader == null) return;
            var cycInfoBLL = new CycInfoBLL(SelectedProject.DBName); cycInfoBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast); long taskId = SelectTask.ID;
            int cyc = 0;
            if (!cycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out cyc)) return;
            var failRecordBLL = new SendDataFailRecordBLL(SelectedProject.DBName); failRecordBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
            for (int i = 0; i < 2; i++)
            {
                cyc = cyc - i;
                if (failRecordBLL.Exists(t => t.CYC == cyc && t.TaskId == taskId, out bool exists) && exists)
                {
                    failRecordBLL.Update(t => t.ReTryTime, 0, t => t.CYC == cyc && t.TaskId == taskId);
                    risMsgBroadCast(string.Format("测试定时上传第{0}周期", cyc));
                }
                else
                {
                    var sendData = new SendDataFailRecord() { TaskId = taskId, CYC = cyc };
                    failRecordBLL.Add(sendData);
                    risMsgBroadCast(string.Format("测试定时上传第{0}周期", cyc));
                }
                if (i == 0)
                {
                    risMsgBroadCast(string.Format("修改第{0}周期数据时间", cyc));
                    var originalDataBLL = new OriginalDataBLL(SelectedProject.DBName); originalDataBLL.MsgBroadCast = new Action<string, object>(risMsgBroadCast);
                    DateTime dtMin;
                    if (!originalDataBLL.Min(t => t.SEARCH_TIME, t => t.TaskId == taskId && t.CYC == cyc, out dtMin)) return;
                    // The shift is the gap between now and the cycle's earliest SEARCH_TIME, added
                    // to every row so the spacing is kept. Example: earliest 08:00 and now 10:30
                    // give a shift of 2:30, so a row at 08:10 becomes 10:40. If the minimum query
                    // fails, the method returns before marking the second cycle.
                    TimeSpan shift = DateTime.Now - dtMin;
                    List<OriginalData> datas;
                    if (originalDataBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out datas))
                    {
                        datas.ForEach(t => { t.SEARCH_TIME += shift; });
                        // Rows are replaced by deleting and then re-inserting them with the
                        // shifted times, not updated in place.
                        originalDataBLL.Delete(t => t.TaskId == taskId && t.CYC == cyc);
                        originalDataBLL.AddRange(datas);
                    }
                }
            }
        }
        public void Dispose()
        {
            // Empties every cache and list and stops each uploader before clearing them, so a
            // later Do rebuilds everything from the database and the settings file. The settings
            // file itself is left untouched.
            pjDts.Clear();
            pjTasks.Clear();
            pjTeams.Clear();
            Teams.Clear();
            TaskUpLoadParams.Clear();
            Teams.Clear();
            ProjectList.Clear();
            TaskList.Clear();
            DateTasks.Clear();
            foreach (var item in TaskUpLoaders)
            {
                item.Stop();
            }
            TaskUpLoaders.Clear();
        }

        public bool Do()
        {
            // Each call resets and reloads state, then opens a new MainWindow on this object. It
            // always returns true.
            Dispose();
            initial();
            new MainWindow(this).Show();
            return true;
        }
        void broadcastUploaderMsg(TaskUpLoadParam sender, string msg)
        {
            risMsgBroadCast(sender.TMOSProject.ProjectName + "/" + sender.Task.TaskName + " : " + msg);
        }
    }
}

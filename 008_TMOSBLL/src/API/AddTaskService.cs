/*
 * Creates or updates a named measurement task inside a project from one JSON request, and stores
 * it together with its teams, time plan, settings and stations. Action parses the body into
 * TaskArgs and refuses to touch a task that is currently running. It then calls the AddOrUpdate
 * helpers in turn; each helper writes its own records, and a failed result ends the request with
 * that error message. The time plan and the setting are both stored under the task name, which is
 * how the saved task row finds them again. Stations and teams come back in request order, so the
 * first measure group supplies the task's main station and team.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Model;
using QuariLor;
namespace TMOS_BLL.API
{
    /// <summary>
    /// The nested TaskArgs, MeasureGroup and Time classes are also the output shape of
    /// ListTaskService, so a listed task's fields line up with what this route accepts.
    /// </summary>
    public class AddTaskService : BaseService, IService
    {
        /// <summary>
        /// The request body holds the project fields from ProjectInfoArgs plus the task definition
        /// under Task; Action rejects a body without Task.
        /// </summary>
        class Args : ProjectInfoArgs
        {
            public TaskArgs Task { get; set; }
        }
        /// <summary>
        /// Initialized values are kept for any property the JSON omits, so a request without
        /// GetSdTimes measures distance 3 times.
        /// </summary>
        public class TaskArgs
        {
            public string TaskName { get; set; }
            [Pro(DisplayName = "测距次数")]
            public int GetSdTimes { get; set; } = 3;
            [Pro(DisplayName = "重测时间间隔，单位s")]
            public int ReSearchInterval { get; set; } = 10;
            [Pro(DisplayName = "斜距两次度数差")]
            public int SdReadingDiff { get; set; } = 1;
            [Pro(DisplayName = "水平角两次度数差")]
            public int AngleReadingDiff { get; set; } = 2;
            /// <summary>
            /// dN, dE and dZ are copied to and from the TMOSSetting fields of the same names
            /// without conversion.
            /// </summary>
            public int dN { get; set; } = 50;
            public int dE { get; set; } = 50;
            public int dZ { get; set; } = 50;
            [Pro(DisplayName = "自动关闭仪器")]
            public bool CloseInstrument { get; set; } = false;
            /// <summary>
            /// Only the listing fills IsActive, from the task's AutoRun; Action does not read it.
            /// </summary>
            public bool IsActive { get; set; } = false;
            public List<MeasureGroup> MeasureGroups { get; set; } = new List<MeasureGroup>();
            public List<Time> Times { get; set; } = new List<Time>();

            /// <summary>
            /// Only ListTaskService sets ProjectName, and only for output.
            /// </summary>
            public string ProjectName { get; set; }
            /// <summary>
            /// Rebuilds the thresholds from a stored setting, the reverse of
            /// AddOrUpdateTMOSSetting.
            /// </summary>
            public void SetValue(TMOSSetting setting)
            {
                GetSdTimes = setting.GetSdTimes;
                ReSearchInterval = setting.ReSearchInterval;
                SdReadingDiff = setting.SdReadingDiff;
                AngleReadingDiff = setting.HarReadingDiff;
                AngleReadingDiff = setting.VarReadingDiff;
                GetSdTimes = setting.GetSdTimes;
                dN = setting.dN;
                dE = setting.dE;
                dZ = setting.dZ;
                CloseInstrument = setting.CloseInstrument;
            }
            /// <summary>
            /// Only time tasks started by timing are carried over; entries with any other start
            /// type are dropped and do not appear in Times.
            /// </summary>
            public void SetValue(List<TimeTask> timeTasks)
            {
                foreach (var item in timeTasks)
                {
                    if (item.StartTimeType == TimeTaskStartTime.Timing)
                    {
                        Times.Add(new Time(item));
                    }
                }
            }
        }
        public class MeasureGroup
        {
            public MeasureGroup()
            {
            }
            /// <summary>
            /// Converts a stored station and team back to request form, keeping only each member's
            /// point name.
            /// </summary>
            public MeasureGroup(StudyPoint st, List<PointMember> points)
            {
                this.Station = new StationArgs(st);
                 Points = points.Select(t => t.POINT_NAME).ToList();
            }
            public StationArgs Station { get; set; }
            public List<string> Points { get; set; }
        }
        /// <summary>
        /// One scheduled run at Hour:Minute; Ch is carried through to TimeTask.CH unchanged.
        /// </summary>
        public class Time
        {
            public Time()
            {
            }


            public Time(TimeTask t)
            {
                this.Hour = t.TimingHour;
                this.Minute = t.TimingMinute;
                this.Ch = t.CH;
            }


            public int Hour { get; set; }
            public int Minute { get; set; }
            public int Ch { get; set; }
        }
        public int ServiceId => 20;

        public string URL { get; } = "/Task/AddOrUpdate";

        /// <summary>
        /// The running check comes before anything is written. Each later step saves at once, so
        /// if, for example, the station step fails, the teams, time plan and setting from the
        /// earlier steps are already stored, and only the task row and instrument rows are missing.
        /// </summary>
        public Task<CommonHttpResponseData> Action(string content)
        {

            var args = GetModel<Args>(content, out var project);
            if (!args.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(args.ErrorMessage));
            }

           var task= args.Content.Task;
            if (task == null)
            {
                return new CommonHttpResponseData().SetErrorMsg("必须填写Task参数").ToResult();
            }

            string taskName = task.TaskName;


            // Lookup is by name within the project. A new task starts with AutoRun false, while an
            // existing one keeps its stored AutoRun and any field not set below.
            var dbTask = TaskController.GetTask(project, taskName);
            //判断任务是否存在
            if (dbTask == null)
            {
                dbTask = new TMOSTask()
                {
                    TaskName = taskName,
                    AutoRun = false
                };
            }
            else
            {
                // A running task is refused before any write.
                if (TaskRunningController.IsTaskRunning(project.DBName, taskName))
                {
                    return new CommonHttpResponseData().SetErrorMsg("任务正在运行，不能修改" + taskName).ToResult();

                }
            }


            #region 解析班组
            var teamResult = AddOrUpdateTeams(project.DBName, task);
            if (!teamResult.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(teamResult.ErrorMessage));
            }
            // With no measure groups, the team fields keep their previous values, or stay unset on
            // a new task. Otherwise the first group's team becomes the task, report and default
            // team.
            if (teamResult.Content.Count > 0)
            {
                dbTask.TeamId = teamResult.Content[0].ID;
                dbTask.ReportTeam = teamResult.Content[0].TEAM_NAME;
                dbTask.DefaultTeam = teamResult.Content[0].TEAM_NAME;
            }
            #endregion

            #region 解析时间计划
            // The time plan is saved under the task name, and the task records that name so
            // ListTaskService can load the plan through DateTaskName.
            dbTask.DateTaskName = taskName;
            var timeTaskResult = AddOrUpdateTimeTask(project.DBName, task);
            if (!timeTaskResult.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(timeTaskResult.ErrorMessage));
            }

            #endregion

            #region 解析参数设置

            // The setting is stored with Name equal to the task name, which is the key
            // ListTaskService searches by.
            dbTask.SettingName = taskName;
            var settingResult = AddOrUpdateTMOSSetting(project.DBName, task);
            if (!settingResult.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(settingResult.ErrorMessage));
            }

            #endregion

            #region 解析台站

            var stResult = AddOrUpdateStation(project.DBName, task);
            if (!stResult.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(stResult.ErrorMessage));
            }
            // Station count picks the task type: one group gives SingleStFxdMs, and two or more
            // give MultiStFxdMs. With zero groups, StationId, StationName and TaskType stay as
            // they were.
            if (stResult.Content.Count > 0)
            {
                dbTask.StationId = stResult.Content[0].ID;
                dbTask.StationName = stResult.Content[0].POINT_NAME;
                if (stResult.Content.Count > 1)
                {
                    dbTask.TaskType = TaskType.MultiStFxdMs;
                }
                else
                {
                    dbTask.TaskType = TaskType.SingleStFxdMs;
                }
            }

            #endregion

            #region 保存到数据库

            // The task row is saved before the instrument rows because those rows are keyed by
            // dbTask.ID, which is read after this save.
            var resultTask = TaskController.AddOrUpdate(project, dbTask);
            if (!resultTask.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(resultTask.ErrorMessage));

            }
            // Only multi-station tasks get per-station instrument rows. A single-station task is
            // described by StationId and TeamId on the task row alone, which is how
            // ListTaskService reads it back.
            if (stResult.Content.Count > 1)
            {
                var result = AddOrUpdateTaskInstrments(project.DBName, dbTask.ID, stResult.Content, teamResult.Content);
                if (!result.IsSuccess)
                {
                    return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(result.ErrorMessage));
                }
            }

            #endregion

            // On success the content is an empty string.
            return Task.FromResult(new CommonHttpResponseData().SetContent(String.Empty));
        }


        /// <summary>
        /// 添加或者更新时间计划
        /// </summary>
        /// <param name="db"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        CommonExecuteResult<DateTask> AddOrUpdateTimeTask(string db, TaskArgs args)
        {
            // The plan is named after the task; an empty Times list yields a plan with no time
            // tasks.
            DateTask dateTask = new DateTask();
            dateTask.DateTimeName = args.TaskName;
            int indx = 0;


            // Times are sorted by minutes since midnight before numbering. For example, 08:30
            // (510) comes before 09:05 (545), so they get Indx 0 and 1. Equal times keep request
            // order because OrderBy is stable.
            var orderedTime = args.Times.OrderBy(t => t.Hour * 60 + t.Minute);
            foreach (var item in orderedTime)
            {
                dateTask.TimeTasks.Add(new TimeTask()
                {
                    CH = item.Ch,
                    TimingHour = item.Hour,
                    TimingMinute = item.Minute,
                    DateTaskName = dateTask.DateTimeName,
                    StartTimeType = TimeTaskStartTime.Timing,
                    Indx = indx++
                });
            }
            return MsTimeController.AddOrUpdate(db, dateTask);
        }

        /// <summary>
        /// Keeps one TaskInstrument row per station of a multi-station task. Existing rows for the
        /// task are matched by station name and updated, and the others are added. The first failed
        /// add or update returns bLL.LastException and stops the loop.
        /// </summary>
        private static CommonExecuteResult<List<TaskInstrument>> AddOrUpdateTaskInstrments(string db, long taskId, List<StudyPoint> sts, List<Team> teams)
        {
            TaskInstrumentBLL bLL = new TaskInstrumentBLL(db);
            bLL.List(t => t.TaskId == taskId, out var instruments);
            var lists = new List<TaskInstrument>(sts.Count);
            foreach (var st in sts)
            {
                // Teams are paired with stations by name, so a station with no team of the same
                // name is skipped and gets no row.
                var team = teams.FirstOrDefault(t => t.TEAM_NAME == st.POINT_NAME);
                if (team == null)
                {
                    continue;
                }
                var inst = instruments.FirstOrDefault(t => t.StationName == st.POINT_NAME);
                bool isNew = inst == null;
                if (isNew)
                {
                    inst = new TaskInstrument()
                    {
                        TaskId = taskId,
                        StationName = st.POINT_NAME,
                    };
                }
                // These ids are set on both new and existing rows, so an update points each row at
                // the station and team records just saved.
                inst.StationId = st.ID;
                inst.TeamId = team.ID;
                inst.TeamName = team.TEAM_NAME;


                if (isNew)
                {
                    if (!bLL.Add(inst))
                    {
                        return new CommonExecuteResult<List<TaskInstrument>>(bLL.LastException);
                    }
                }
                else
                {
                    if (!bLL.Update(inst))
                    {
                        return new CommonExecuteResult<List<TaskInstrument>>(bLL.LastException);
                    }
                }
                lists.Add(inst);
            }
            return new CommonExecuteResult<List<TaskInstrument>>().SetContent(lists);

        }

        /// <summary>
        /// 添加或者更新台站
        /// </summary>
        /// <param name="db"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        CommonExecuteResult<List<StudyPoint>> AddOrUpdateStation(string db, TaskArgs args)
        {
            // Each measure group's station is added or updated by name with its coordinates,
            // height and TsName, always as DirMethod.Resection. The first failure returns its
            // InnerException, and stations saved before it stay stored. The list keeps request
            // order, which Action relies on for index 0.
            var lists = new List<StudyPoint>(args.MeasureGroups.Count);
            foreach (var item in args.MeasureGroups)
            {
                var arg = item.Station;
                var result = StudyPointController.AddOrUpdateStation(db, arg.Name, arg.N, arg.E, arg.Z, arg.StationHeight, arg.TsName, DirMethod.Resection);
                if (!result.IsSuccess)
                {
                    return new CommonExecuteResult<List<StudyPoint>>(result.InnerException);
                }
                lists.Add(result.Content);
            }
            return new CommonExecuteResult<List<StudyPoint>>().SetContent(lists);
        }

        /// <summary>
        /// 添加或者更新参数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        CommonExecuteResult<TMOSSetting> AddOrUpdateTMOSSetting(string db, TaskArgs args)
        {
            // One angle tolerance from the request is stored as both the horizontal and the
            // vertical reading difference. Name is the task name that links the setting to the
            // task.
            TMOSSetting setting = new TMOSSetting()
            {
                Name = args.TaskName,
                GetSdTimes = args.GetSdTimes,
                ReSearchInterval = args.ReSearchInterval,
                SdReadingDiff = args.SdReadingDiff,
                HarReadingDiff = args.AngleReadingDiff,
                VarReadingDiff = args.AngleReadingDiff,
                dN = args.dN,
                dE = args.dE,
                dZ = args.dZ,
                CloseInstrument = args.CloseInstrument
            };
            return SettingController.AddOrUpdate(db, setting);
        }

        /// <summary>
        /// 添加或者更新班组
        /// </summary>
        /// <param name="db"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        CommonExecuteResult<List<Team>> AddOrUpdateTeams(string db, TaskArgs args)
        {
            // Builds one team per measure group from the station name and the group's point names.
            // Results keep group order, and the first failure stops the loop with its
            // InnerException.
            var identityIds = new List<Team>();
            foreach (var item in args.MeasureGroups)
            {
                var result = TeamController.AddOrUpdate(db, item.Station.Name, item.Points);
                if (!result.IsSuccess)
                {
                    return new CommonExecuteResult<List<Team>>(result.InnerException);
                }
                identityIds.Add(result.Content);
            }
            return new CommonExecuteResult<List<Team>>().SetContent(identityIds);
        }
    }
}

/*
 * Lists stored tasks in the same TaskArgs shape that AddTaskService accepts. An empty body lists
 * every project; otherwise only the project named in the body is listed. For each task,
 * GetTaskArgs loads the setting by task name and the time plan by DateTaskName. It takes the
 * measure groups either from the task's own station and team or, for other task types, from its
 * TaskInstrument rows.
 */
using System.Collections.Generic;
using AlveTix.GalrerenComunication;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.API
{
    public class ListTaskService : BaseService, IService
    {
        public int ServiceId => 14;
     
        public const string ServiceURL = "/Task/ListAll";

        public string URL { get; } = "/Task/ListAll";

        public Task<CommonHttpResponseData> Action(string content)
        {
            List<TMOSProject> projects = new List<TMOSProject>();
            if (!string.IsNullOrEmpty(content))
            {
                var result = GetModel<ProjectInfoArgs>(content, out var project);
                if (!result.IsSuccess)
                {
                    return new CommonHttpResponseData().SetErrorMsg(result.ErrorMessage).ToResult();
                }
                projects.Add(project);
            }
            else
            {
                projects.AddRange(ProjectController.ProvideAllProjects());
            }
            // The capacity is only a size hint of three tasks per project.
            var lists = new List<AddTaskService.TaskArgs>(projects.Count * 3);
            foreach (var project in projects)
            {
                var tasks = TaskController.GetTasks(project);
                foreach (var task in tasks)
                {
                    var argTask = GetTaskArgs(project.DBName, task);
                    argTask.ProjectName = project.ProjectName;
                    lists.Add(argTask);
                }
            }
            return new CommonHttpResponseData().SetContent(lists).ToResult();
        }

        private static AddTaskService.TaskArgs GetTaskArgs(string db, TMOSTask task)
        {
            var args = new AddTaskService.TaskArgs()
            {
                TaskName = task.TaskName,
                IsActive = task.AutoRun
            };
            TMOSSettingBLL tmosSettingBLL = new TMOSSettingBLL(db);


            string taskName = args.TaskName;
            // A task without a stored setting keeps the TaskArgs defaults, such as 3 distance
            // readings.
            if (tmosSettingBLL.GetModel(t => t.Name == taskName, out var setting))
            {
                args.SetValue(setting);
            }



            var taskId = task.ID;
            DateTaskBLL dateTaskBLL = new DateTaskBLL(db);
            // Only timed entries of the plan reach Times; a missing plan leaves Times empty.
            if (dateTaskBLL.GetModel(task.DateTaskName, out var dateTask))
            {
                args.SetValue(dateTask.TimeTasks);
            }


            // Mirrors AddTaskService: SingleStFxdMs tasks hold their station and team on the task
            // row, and every other type is read from TaskInstrument rows.
            if (task.TaskType == TaskType.SingleStFxdMs)
            {
                AddMeasureGroup(db, args, task.StationId, task.TeamId);
            }
            else
            {
                TaskInstrumentBLL taskInstrumentBLL = new TaskInstrumentBLL(db);
                // If listing the instrument rows fails, the task is still returned, without
                // measure groups, instead of failing the whole list.
                if (!taskInstrumentBLL.List(t => t.TaskId == taskId, out var lists))
                {
                    return args;
                }
                AddMeasureGroups(db, args, lists);
            }

            return args;
        }

        /// <summary>
        /// Adds one measure group when both the station and the team still exist; if either lookup
        /// fails, the task is listed with no groups.
        /// </summary>
        private static void AddMeasureGroup(string db, AddTaskService.TaskArgs args, long stId, long teamId)
        {
            StudyPointBLL studyPointBLL = new StudyPointBLL(db);
            if (!studyPointBLL.GetModel(t => t.ID == stId, out var study))
            {
                return;
            }


            TeamBLL teamBLL = new TeamBLL(db);
            if (!teamBLL.GetModel(teamId, out var team))
            {
                return;
            }
            args.MeasureGroups.Add(new AddTaskService.MeasureGroup(study, team.PointMembers));
        }
        /// <summary>
        /// Adds one group per instrument row, in row order. Rows whose station or team is not found
        /// are skipped, so the list can hold fewer groups than rows.
        /// </summary>
        private static void AddMeasureGroups(string db, AddTaskService.TaskArgs args, List<TaskInstrument> taskInstruments)
        {
            StudyPointBLL studyPointBLL = new StudyPointBLL(db);
            TeamBLL teamBLL = new TeamBLL(db);
            foreach (var taskIns in taskInstruments)
            {
                long stid = taskIns.StationId;


                if (!studyPointBLL.GetModel(t => t.ID == stid, out var study))
                {
                    continue;
                }


                var teamId = taskIns.TeamId;
                if (!teamBLL.GetModel(t => t.ID == teamId, out var team))
                {
                    continue;
                }
                args.MeasureGroups.Add(new AddTaskService.MeasureGroup(study, team.PointMembers));
            }

        }

    }
}

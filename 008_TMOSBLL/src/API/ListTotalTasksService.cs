/*
 * Lists every task of every project with a running flag. It runs synchronously and wraps the
 * response through ToResult. The running-task list is read once and matched by project name and
 * task name. Every row carries the same user and computer name from the local Computer instance.
 */
using AlveTix;
using AlveTix.HardWare;
using AlveTix.GalrerenComunication;
using QuariLor;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.API
{
    public class ListTotalTasksService : BaseService, IService
    {
        public const string ServiceURL = "/Project/ListAllTasks";
        public string URL => ServiceURL;
        public int ServiceId => 37;
        public class ProjectTask
        {
            public string ProjectName { get; set; }
            public string TaskName { get; set; }
            public bool IsTaskRunning { get; set; }
            public string CmpName { get; set; }
            public string UserName { get; set; }
        }
        public Task<CommonHttpResponseData> Action(string content)
        {
            var computerIns = Computer.Instance();

            // 所有已經啟動的任務（清單）
            var runningTasks = TaskRunningController.GetRunningTasks();

            // 取得資料庫所有專案
            List<TMOSProject> existProject = ProjectController.ProvideAllProjects();

            // Capacity assumes about three tasks per project; the list grows beyond that as
            // needed.
            var prjTasks = new List<ProjectTask>(existProject.Count * 3);
            foreach (TMOSProject item in existProject)
            {
                var tasks = TaskController.GetTasks(item);
                foreach (TMOSTask task in tasks)
                {
                    prjTasks.Add(new ProjectTask
                    {
                        ProjectName = item.ProjectName,
                        TaskName = task.TaskName,
                        UserName = computerIns.LoginUserName,
                        CmpName = computerIns.ComputerName,
                        IsTaskRunning = runningTasks.Exists(t =>
                            t.Item1 == item.ProjectName &&
                            t.Item2 == task.TaskName),
                    });
                }
            }

            var res = new CommonHttpResponseData().SetContent(prjTasks);
            return res.ToResult();
        }
    }
}

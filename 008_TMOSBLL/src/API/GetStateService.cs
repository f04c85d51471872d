/*
 * Reports the live state of one running task. The body must name a project and a task, and a task
 * that is not running gets an error. GetTaskState returns a pair whose first item is the state and
 * second a message, which are sent back with the project and task names.
 */
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using QuariLor;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.API
{
    public class GetStateService : BaseService, IService
    {
        public int ServiceId => 18;
     
        public string URL { get; } = "/Task/GetState";
        public Task<CommonHttpResponseData> Action(string content)
        {
            var result = GetModel<ProjectTaskInfoArgs>(content, out var project,out var task);
            if (!result.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(result.ErrorMessage).ToResult();
            }

            string taskName = task.TaskName;
            if (!TaskRunningController.IsTaskRunning(project.DBName, taskName))
            {
                return new CommonHttpResponseData().SetErrorMsg( taskName + "不在运行").ToResult();
            }
            var state = TaskRunningController.GetTaskState(project, task.TaskName);
            // A null state gets the same not-running error as the check above.
            if (state==null)
            {
                return new CommonHttpResponseData().SetErrorMsg( taskName + "不在运行").ToResult();
            }

            return new CommonHttpResponseData().SetContent(new { ProjectName=project.ProjectName,TaskName=task.TaskName,state=state.Item1,msg=state.Item2}).ToResult();
        }
    }
}

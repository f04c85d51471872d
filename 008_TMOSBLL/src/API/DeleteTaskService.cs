/*
 * Deletes a task from a project on request unless it is currently running. GetModel resolves both
 * the project and the task from the body, and the running check comes first. After that check the
 * response is always an empty success, since the result of TaskController.DeleteTask is not
 * checked.
 */
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using System;
using QuariLor; 

using TMOS_DAL.MODEL;
namespace TMOS_BLL.API
{
    public class DeleteTaskService : BaseService, IService
    {
        public int ServiceId => 17;
      
        public string URL { get; } = "/Task/DeleteTemp";
        public Task<CommonHttpResponseData> Action(string content)
        {
            var result = GetModel<ProjectTaskInfoArgs>(content, out var project, out var task);
            if (!result.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(result.ErrorMessage).ToResult();
            }

            string taskName = task.TaskName;
            if (TaskRunningController.IsTaskRunning(project.DBName, taskName))
            {
                return new CommonHttpResponseData().SetErrorMsg("任务正在运行，不能删除" + taskName).ToResult();
            }


            TaskController.DeleteTask(project.DBName, task.ID);
            return new CommonHttpResponseData().SetContent("").ToResult();
        }
    }
}

/*
 * Parses the project and task, then asks RunningBLL to end the task by database name and task ID.
 * It returns empty content without checking whether the task was running, and there is no error
 * branch after the parse.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using System.Threading.Tasks;

namespace TMOS_BLL.API
{
    public class StopTaskService : BaseService, IService
    {
        public string URL { get; } = StopTaskServiceURL;
        public const string StopTaskServiceURL = "/Task/Stop";

        public int ServiceId => 13;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var res = TMOS_BLL.API.BaseService.
                GetModel<TMOS_BLL.API.ProjectTaskInfoArgs>(content, out var existProject, out var task);
            if (!res.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage);
            }

            await TMOS_BLL.OperationBLL.MainBLL.Instance
                .RunningBLL.EndATask(existProject.DBName, task.ID);
            return new CommonHttpResponseData().SetContent("");
        }
    }
}

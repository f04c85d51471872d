/*
 * Lists every running task across projects and ignores the request body; each tuple from
 * GetRunningTasks becomes an object with ProjectName, TaskName and State.
 */
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using QuariLor;
using TMOS_BLL;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.API
{
    public class ListRunningTaskService : BaseService, IService
    {
        public int ServiceId => 15;

        public string URL { get; } = "/Task/ListRunning";

        public Task<CommonHttpResponseData> Action(string content)
        {
            var taskList = TaskRunningController.GetRunningTasks();
            return new CommonHttpResponseData().SetContent(taskList.Select(t => new { ProjectName = t.Item1, TaskName = t.Item2, State = t.Item3 })).ToResult();
        }
    }
}

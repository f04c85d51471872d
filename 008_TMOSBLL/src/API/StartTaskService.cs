/*
 * Starts a task. It parses the project and task and rejects a task that is already running. It
 * connects the instruments the task needs, then opens the task through TaskRunningController. A
 * single fixed-station task gets its instrument from its own station. Other task types get theirs
 * from task-instrument links.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.API
{
    public class StartTaskService : BaseService, IService
    {
        public string URL { get; } = ServiceURL;
        public const string ServiceURL = "/Task/Start";

        public int ServiceId => 16;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var res = TMOS_BLL.API.BaseService.
                GetModel<TMOS_BLL.API.ProjectTaskInfoArgs>(content, out var existProject, out var task);
            if (!res.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage);
            }

            string taskName = task.TaskName;
            // The running check uses the project's database name together with the task name.
            if (TaskRunningController.IsTaskRunning(existProject.DBName, taskName))
            {
                return new CommonHttpResponseData().SetErrorMsg("任务已经在运行");
            }

            // 連接任務需要的全站儀
            await connectTaskNeedTS(existProject, task);

            // 啟動任務執行服務
            var openTaskRes = await TaskRunningController.OpenOneTaskAsync(existProject, task.ID);
            // Instrument connection failures do not stop the task from opening; only the open
            // result decides the response.
            if (!openTaskRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(openTaskRes.ErrorMessage);
            }
            else
            {
                return new CommonHttpResponseData().SetContent("");
            }
        }

        /// <summary>
        /// Connects each needed instrument and sets IsBroadCastCmd only on connections that
        /// succeed; failures are skipped silently.
        /// </summary>
        private async Task connectTaskNeedTS(TMOSProject existProject, TMOSTask task)
        {
            //1.获取相关全站仪
            var instruments = GetTaskNeedInstruments(existProject, task);
            foreach (var item in instruments)
            {
                var res = await TsConnController.CreateOrActiveTsAsync(item, null);
                if (res.IsSuccess)
                {
                    res.Content.IsBroadCastCmd = true;
                }
            }
        }

        /// <summary>
        /// Loads every instrument in the project and returns those linked to the task's station or
        /// stations. An instrument reached through two linked stations is added twice.
        /// </summary>
        public List<Instrument> GetTaskNeedInstruments(
            TMOSProject existProject, TMOSTask task)
        {
            var instrBLL = new InstrumentBLL(existProject.DBName);
            var stationBLL = new StudyPointBLL(existProject.DBName);
            var res = new List<Instrument>();
            // The boolean result of ListAll is not checked; instrLst is used as returned.
            instrBLL.ListAll(out List<Instrument> instrLst);
            foreach (var item in instrLst)
            {
                // Each instrument gets the project attached before it is used for connecting.
                item.TMOSProject = existProject;
            }
            // 关联的测站
            if (task.TaskType == TaskType.SingleStFxdMs)
            {
                // A SingleStFxdMs task names one station directly. Its instrument is added if both
                // the station and the instrument exist.
                long stid = task.StationId;
                if (stationBLL.GetModel(t => t.ID == stid, out StudyPoint st))
                {
                    var instrument = instrLst.FirstOrDefault(t => t.ID == st.InstrumentID);
                    if (instrument != null)
                    {
                        res.Add(instrument);
                    }
                }
            }
            // 关联的仪器
            else
            {
                // Other task types read the TaskInstrument rows for this task ID and resolve each
                // row's station to its instrument.
                var insTaskBLL = new TaskInstrumentBLL(existProject.DBName);
                long taskId = task.ID;
                insTaskBLL.List(t => t.TaskId == taskId, out var instrTasks);
                foreach (var cur in instrTasks)
                {
                    long stid = cur.StationId;
                    if (stationBLL.GetModel(t => t.ID == stid, out StudyPoint st))
                    {
                        var instrument = instrLst.FirstOrDefault(t => t.ID == st.InstrumentID);
                        if (instrument != null)
                        {
                            res.Add(instrument);
                        }
                    }
                }
            }

            return res;
        }
    }
}

/*
 * Starts a receive-data task. It requires the task's download platform record to exist, then
 * creates a receive-data manager for the task and project, readies it, and hands it back as the
 * operator or returns the first failure.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor;
using TMOS_BLL;

namespace TMOS_BLL.MsBLL
{
    public class ReceiceDataTaskStarter : BaseTaskStarter
    {

        public ReceiceDataTaskStarter(TMOSProject project, TMOSTask task, ITsProvider tsProvieder, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider)
        {
        }

        public async override Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            var downLoadPlatformInfoBLL = new DownLoadPlatformInfoBLL(TMOSProject.DBName);
            var taskId = Task.ID;
            // Without a DownLoadPlatformInfo row for this task, startup stops with the
            // network-settings message before any manager is built.
            if (!downLoadPlatformInfoBLL.GetModel(t => t.TaskId == taskId, out DownLoadPlatformInfo platinfo))
            {
                return new CommonExecuteResult<IMsOperator>(new Exception(FormatHelper.GetWord("Network_settings_must_be_done_first")));
            }
            var op = new UniteReceiveDataTaskManager(Task, TMOSProject);
            CommonExecuteResult res = await op.ReadyAsync();
            // A failed ReadyAsync yields its inner exception, and the manager is not returned.
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<IMsOperator>(res.InnerException);
            }
            return new CommonExecuteResult<IMsOperator>(op);
        }
    }
}

/*
 * Starts a traverse task at one station. After the task check, it loads the station and refuses a
 * station that already has any original data for this task. It then requires a connected and
 * unused instrument and builds a TraverseMsManager. The round count comes from the task's
 * TraverseSetting when one is stored, and the manager is readied and closed again on failure.
 */
using TMOS_BLL.OperationBLL;
using System;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TMOS_DAL;
using QuariLor;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 测回法任务开始器
    /// </summary>
    class TraverseTaskStarter : BaseTaskStarter
    {
        public TraverseTaskStarter(TMOSProject project, TMOSTask task,ITsProvider tsProvieder, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider)
        {
        }

        public override async Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            var res = new CommonExecuteResult<IMsOperator>();
            var checkRes = CheckTask();
            if (!checkRes.IsSuccess)
            {
                res.InnerException = checkRes.InnerException;
                return res;
            }

            var task = Task;
            var stid = task.StationId;
            var taskId = task.ID;
            StudyPoint Station = null;
            if (!spBLL.GetModel(s => s.ID == stid, out Station))
            {
                res.InnerException = spBLL.LastException;
                return res;
            }
            var orgldbll = new TMOS_BLL.OriginalDataBLL(TMOSProject.DBName);
            // Any stored data of this station in this task blocks the start, not just data from
            // the latest cycle. Because & needs both sides true, a failed query lets the start go
            // on.
            if (orgldbll.Exists(t => t.StationId == stid && t.TaskId == taskId, out bool isExist) & isExist)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("This_station_has_already_been_observed_Please_choose_another_station_or_delete_it_and_retes_format", Station.POINT_NAME));
                return res;
            }
            var getTsRes = await TsProvieder.GetTs(Station, TMOSProject, Task);
            if (!getTsRes.IsSuccess || TsProvieder.IsTsUsing(getTsRes.Content))//如果该仪器不是在线状态或有其他任务使用此仪器
            {
                res.InnerException = getTsRes.IsSuccess ? new Exception(FormatHelper.GetWord("The_instrument_is_not_connected_or_is_currently_occupied_format", Station.Instrument_Name)) : getTsRes.InnerException;
                return res;
            }


            // The manager is kept as its own type so that ChCount can still be set after it is
            // wrapped.
            TraverseMsManager traverseMsManager = new TraverseMsManager(getTsRes.Content, Station, task, TMOSProject, GetTMOSSetting());
            SingleStStateManager Manager = new SingleStStateManager(traverseMsManager);
            res.Content = Manager;
            var traverSettingbll = new TMOS_BLL.TraverseSettingBLL(TMOSProject.DBName);
            // ChCount is taken from the task's stored setting and set before ReadyAsync; without a
            // stored setting it keeps the manager's own value.
            if (traverSettingbll.GetModel(t => t.TaskId == taskId, out TraverseSetting traverseSetting))
            {
                traverseMsManager.ChCount = traverseSetting.CHCount;
            }
            var readyRes = await Manager.ReadyAsync();
            if (!readyRes.IsSuccess)
            {
                // A manager that fails to get ready is closed before the error is returned.
                await Manager.Close();
                res.InnerException = readyRes.InnerException;
                return res;
            }
            res.IsSuccess = true;
            return res;
        }
    }
}

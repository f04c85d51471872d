/*
 * Starts a single-station fixed task. It validates the task, point group and schedule, then
 * resolves the station and instrument and builds a state manager. It attaches remote control when
 * configured and readies the manager. Finally it chooses between a fresh start and resuming from
 * buffered data. A static list shared by all starters holds the running state managers, and tasks
 * using the same instrument in the same project database are chained master to slave by priority.
 * That chain is rebuilt whenever such a task starts or closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL.Running
{
    public abstract class BaseSingleStFixTaskStarter : BaseTaskStarter
    {
        /// <summary>
        /// When null, no resume decision is asked for and a non-auto task simply starts fresh.
        /// </summary>
        protected IResumeTaskProcesser ResumeTaskProcesser;
        protected IOneCycHandleNoticefyListener OneCycHandleNoticefyListener;




        /// <summary>
        /// Supplies the concrete manager for the resolved instrument and station.
        /// </summary>
        protected abstract SingleInstFixManager GetManager(TMOS_BLL.Model.TMOSTS ts, StudyPoint Station);
        public BaseSingleStFixTaskStarter(TMOSProject project, TMOSTask task, ITsProvider tsProvieder, IResumeTaskProcesser resumeTaskProcesser, IOneCycHandleNoticefyListener oneCycHandleNoticefyListener, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider) {
            this.ResumeTaskProcesser = resumeTaskProcesser;
            OneCycHandleNoticefyListener = oneCycHandleNoticefyListener;
        }

        /// <summary>
        /// 初始化MsOperator
        /// </summary>
        public override async Task<QuariLor.CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync() {

            var res=await startTaskAsync();
            if (res.IsSuccess==false)
            {
                // Only the exception is carried into the returned result.
                return new QuariLor.CommonExecuteResult<IMsOperator>(res.InnerException);
            }
            // On closing, the manager leaves the shared list and the chain for its instrument is
            // rebuilt; Wait blocks while the lock is held.
            res.Content.SingleStAutoManager.OnClosing += s => {
                lock (RunningTasks)
                {
                    RunningTasks.Remove(res.Content);
                    SetSlave(s.GetTs() as TMOS_BLL.Model.TMOSTS).Wait();


                }
            };
            // The closing handler is attached before the manager joins the list, and the chain is
            // rebuilt right after it joins.
            lock (RunningTasks)
            {
                RunningTasks.Add(res.Content);
                SetSlave(res.Content.GetTSs()[0]).Wait();
            }
            return new QuariLor.CommonExecuteResult<IMsOperator>(res.Content);


           
           

        }




        /// <summary>
        /// Static, so every starter instance and subclass shares it; InitialMsOperatorAsync locks
        /// on the list itself.
        /// </summary>
        protected static List<SingleStStateManager> RunningTasks { get; } = new List<SingleStStateManager>();


        /// <summary>
        /// Picks running managers with the same database name and instrument name, ordered by
        /// TaskPriority ascending. The first has no master and each later one is slave of the one
        /// before. Example: priorities 1, 3, 2 give 1 master, 2 under 1, 3 under 2.
        /// </summary>
        private static async Task SetSlave(TMOS_BLL.Model.TMOSTS tS) {
            List<SingleStStateManager> taskUseTs = new List<SingleStStateManager>(RunningTasks.Count);
            foreach (var item in RunningTasks.OrderBy(t => t.Task.TaskPriority))
            {
                var ts = item.GetTSs()[0];
                if (ts.TMOSProject.DBName == tS.TMOSProject.DBName && ts.InstrumentName == tS.InstrumentName)
                {
                    taskUseTs.Add(item);
                }
            }
            for (int i = 0; i < taskUseTs.Count; i++)
            {
                if (i == 0)
                {
                    taskUseTs[i].Master = null;
                }
                else
                {
                    await taskUseTs[i - 1].SetSlave(taskUseTs[i]);
                    taskUseTs[i].Master = taskUseTs[i - 1];
                }
            }

        }

        protected async Task<QuariLor.CommonExecuteResult<SingleStStateManager>> startTaskAsync() {
            QuariLor.CommonExecuteResult<SingleStStateManager> res = new QuariLor.CommonExecuteResult<SingleStStateManager>();
            var cres = CheckTask();
            if (cres.IsSuccess==false)
            {
                res.InnerException = cres.InnerException;
                return res;
            }
            if (spBLL.GetModel(s => s.ID == Task.StationId, out StudyPoint Station) == false)
            {
                res.InnerException = new Exception(QuariLor.FormatHelper.GetWord("Please_reset_the_measurement_station"));
                return res;
            }
           
            var getTsRes =await TsProvieder.GetTs(Station, TMOSProject, Task);
            if (getTsRes.IsSuccess == false)
            {
                res.InnerException = getTsRes.InnerException;
                return res;
            }
            TMOS_BLL.Model.TMOSTS tMOSTS = getTsRes.Content;
            if (TsProvieder.IsTsUsing(tMOSTS))
            {
                // Refused when a running task already uses this instrument with the same priority
                // value.
                if (RunningTasks.Exists(t => t.GetTSs().Contains(tMOSTS) && t.Task.TaskPriority == Task.TaskPriority))
                {
                    res.InnerException = new Exception(QuariLor.FormatHelper.GetWord("Exist_higher_priority_task_use_the_isntrument_format", Task.TaskPriority, tMOSTS.InstrumentName));
                    return res;

                }
            }

          
            SingleInstFixManager singleStAutoManager = GetManager(getTsRes.Content, Station);
            SingleStStateManager stStateManager = new SingleStStateManager(singleStAutoManager);
            singleStAutoManager.TsProvider = TsProvieder;

            res.Content = stStateManager;

            // Remote control is attached only when a platform record exists for the task; without
            // one this step is skipped.
            if (Task.UseRemoteControl)
            {
                var taskId = Task.ID;
                if (taskControlPlatformInfoBLL.GetModel(t => t.TaskId == taskId, out TMOS_DAL.MODEL.TaskControlPlatformInfo taskControlPlatformInfo))
                {
                    TaskRemoteController taskRemoteController = new TaskRemoteController() { SingleStStateManager = stStateManager };
                    var setPlatRes = taskRemoteController.SetPlatInfo(taskControlPlatformInfo);
                    if (setPlatRes.IsSuccess == false)
                    {
                        res.InnerException = setPlatRes.InnerException;
                        return res;
                    }
                    stStateManager.TaskRemoteController = taskRemoteController;
                }

            }

            var readyRes = await stStateManager.ReadyAsync();

            if (readyRes.IsSuccess==false)
            {
               


                // A manager that fails to get ready is closed before the error is returned.
                await stStateManager.Close();

                return new QuariLor.CommonExecuteResult<SingleStStateManager>(readyRes.InnerException);
            }

            TMOS_DAL.MODEL.StationTaskState stationTaskState;

            // Auto-run tasks discard this station's buffered data and start fresh without
            // recording state.
            if (Task.AutoRun)
            {
                ClearOrgldBuff(Station);
                res.IsSuccess=true;
                return res;
            }
            else
            {
                // State recording begins for manual tasks before the resume decision.
                singleStAutoManager.BeginRecordState<TaskStateRecorder>();
                if (ResumeTaskProcesser == null)
                {

                    res.IsSuccess = true;
                    return res;
                }

                var re = IsTaskResumable(Station, out stationTaskState);

                if (re.IsSuccess == false)
                {

                    res.InnerException = re.InnerException;
                    return res;
                }


                if (stationTaskState == null)
                {
                    res.IsSuccess = true;
                    return res;

                }

                // A state record with no buffered original data is not resumable, so the stale
                // buffers are cleared.
                if (re.Content == false)
                {
                    ClearOrgldBuff(Station);
                    res.IsSuccess = true;
                    return res;
                }


                // Blocks until the processor returns Cancel, StartNew or a resume choice.
                ResumeTaskOperation processResult = ResumeTaskProcesser.ProcessResumeableTask(stationTaskState).Result;
                if (processResult == ResumeTaskOperation.Cancel)
                {

                    await stStateManager.Close();
                    // Cancel returns a result that is neither successful nor carrying an
                    // exception.
                    return res;
                }
                else if (processResult == ResumeTaskOperation.StartNew)
                {
                    ClearOrgldBuff(Station);
                   
                    res.IsSuccess = true;
                    return res;
                }
                else
                {
                    // The buffered points and error points for this task and station are loaded
                    // and handed to Resume.
                    originalDataBuffBLL.List(s => s.TaskId == Task.ID && s.StationId == Station.ID, out List<OriginalDataBuff> orglBuff);
                    errorPointBuffBLL.List(s => s.TaskId == Task.ID && s.StationId == Station.ID, out List<ErrorPointBuff> errorPointBuffs);
                    var resumRes = singleStAutoManager.Resume(stationTaskState, orglBuff, errorPointBuffs);
                    if (resumRes.IsSuccess==false)
                    {
                        await stStateManager.Close();
                        res.InnerException = resumRes.InnerException;
                        return res;
                       
                    }

                    res.IsSuccess = true;
                    return res;
                }
            }
        }

        /// <summary>
        /// Without a state record, the buffers are deleted. Content is false when there is no
        /// record or CurrentPointId is -1. Otherwise it is true only when buffered original data
        /// exists for the task and station.
        /// </summary>
        private QuariLor.CommonExecuteResult<bool> IsTaskResumable(StudyPoint Station, out TMOS_DAL.MODEL.StationTaskState stationTaskState) {
            QuariLor.CommonExecuteResult<bool> b = new QuariLor.CommonExecuteResult<bool>();
            //获取命令状态，判断是能否恢复
            if (stationTaskStateBLL.GetModel(s => s.TaskId == Task.ID && s.StationId == Station.ID, out stationTaskState) == false)
            {
                //清空相关缓存
                originalDataBuffBLL.Delete(s => s.TaskId == Task.ID && s.StationId == Station.ID);
                errorPointBuffBLL.Delete(s => s.TaskId == Task.ID && s.StationId == Station.ID);
                if (stationTaskStateBLL.Count(s => s.TaskId == Task.ID && s.StationId == Station.ID, out long count) == false)
                {
                    b.InnerException = stationTaskStateBLL.LastException;
                    return b;
                }
            }
            if (stationTaskState == null || stationTaskState.CurrentPointId == -1)
            {
                b.IsSuccess = true;
                b.Content = false;
                return b;

            }
            if (originalDataBuffBLL.Count(s => s.TaskId == Task.ID && s.StationId == Station.ID, out long c) == false)
            {
                b.InnerException = stationTaskStateBLL.LastException;
                return b;
            }

            b.IsSuccess = true;
            b.Content = c != 0;
            return b;
        }

        /// <summary>
        /// The task needs a default point group, and that group must contain a row whose PointId is
        /// not -1.
        /// </summary>
        QuariLor.CommonExecuteResult CheckTeam() {
            QuariLor.CommonExecuteResult res = new QuariLor.CommonExecuteResult();
            if (string.IsNullOrEmpty(Task.DefaultTeam))
            {
                res.InnerException = new Exception(QuariLor.FormatHelper.GetWord("Point_group_setting_not_completed_startup_failed"));
                return res;
            }
            if (pteamBLL.Exists(t => t.TEAM_NAME == Task.DefaultTeam && t.PointId != -1, out bool result) == false)
            {
                res.InnerException = pteamBLL.LastException;
                return res;
            }
            if (result == false)
            {
                res.InnerException = new Exception(QuariLor.FormatHelper.GetWord("The_selected_point_group_did_not_select_any_observation_points_resulting_in_startup_failure_format", Task.DefaultTeam));
                return res;
            }
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Runs the base checks, then the point-group check, then the schedule check, which is
        /// skipped for single-cycle tasks; the first failure is returned.
        /// </summary>
        protected override QuariLor.CommonExecuteResult CheckTask() {
            var baseRes= base.CheckTask();
            if (baseRes.IsSuccess==false)
            {
                return baseRes;
            }
            baseRes = CheckTeam();
            if (baseRes.IsSuccess == false)
            {
                return baseRes;
            }


            if (Task.IsMeasureOneCyc == false)
            {
                baseRes= CheckDateTimeTask();
                if (baseRes.IsSuccess == false)
                {
                    return baseRes;
                }
            }
           
          
            return baseRes;
        }

      
    }
}

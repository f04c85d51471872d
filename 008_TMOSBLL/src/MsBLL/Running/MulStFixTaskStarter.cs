/*
 * Starts a fixed task that measures with several stations at once. After the base and schedule
 * checks, it gets the station-instrument list from the owner in manual runs, or from the database
 * in automatic runs, where every instrument resumes at the cycle after the highest stored one. For
 * each instrument it looks up the station and a free instrument connection, builds a
 * single-station manager on its own copy of the task, and collects failures. Failures abort
 * automatic runs, while manual runs may ask the user whether to continue. The remaining managers
 * are wrapped in one multi-station operator, which must become ready before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuariLor;
using TMOS_BLL;
using TMOS_DAL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 多测站固定任务开始器
    /// </summary>
    public class MulStFixTaskStarter : BaseTaskStarter
    {
        /// <summary>
        /// Supplies the callbacks that the shared after-cycle handler reports to.
        /// </summary>
        private readonly IOneCycHandleNoticefyListener OneCycHandleNoticefyListener;
        /// <summary>
        /// 获取设定多测站任务的任务
        /// </summary>
        private readonly IMulStFixTaskOwner Owner;
        private readonly OriginalDataBLL orglbll;
        private readonly TaskInstrumentBLL tbll;
        /// <summary>
        /// Asked in manual runs when some stations cannot be used; a false answer stops the start.
        /// </summary>
        public event Func<string, bool> MsgAskEvent;
        /// <summary>
        /// 创建多测站固定任务开始器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="owner"></param>
        /// <param name="oneCycHandleNoticefyListener"></param>
        /// <param name="TMOSSettingProvider"></param>
        public MulStFixTaskStarter(TMOSProject project, TMOSTask task,ITsProvider tsProvieder, IMulStFixTaskOwner owner, IOneCycHandleNoticefyListener oneCycHandleNoticefyListener, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider)
        {
            Owner = owner;
            tbll = new TaskInstrumentBLL(TMOSProject.DBName);
            orglbll = new OriginalDataBLL(TMOSProject.DBName);
            OneCycHandleNoticefyListener = oneCycHandleNoticefyListener;
        }

        /// <summary>
        /// Runs the base checks first, then the date-time check (not for a one-cycle task); the
        /// first failure is returned unchanged.
        /// </summary>
        protected override CommonExecuteResult CheckTask()
        {
            var checkresule = base.CheckTask();
            if (!checkresule.IsSuccess)
            {
                return checkresule;
            }
            // As for single-station tasks, a one-cycle task needs no date/time schedule.
            if (!Task.IsMeasureOneCyc)
                checkresule = CheckDateTimeTask();
            if (!checkresule.IsSuccess)
            {
                return checkresule;
            }
            return checkresule;
        }
        /// <summary>
        /// Builds one single-station manager per task instrument and wraps them in one
        /// multi-station operator. CheckTask is called first; a failed check aborts the start.
        /// </summary>
        public override async Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            var res = new CommonExecuteResult<IMsOperator>();
            var checkRes = CheckTask();
            if (!checkRes.IsSuccess)
            {
                res.InnerException = checkRes.InnerException;
                return res;
            }


            List<TaskInstrument> TaskInstruments;//仪器
            if (!Task.AutoRun)
            {
                //手动模式
                var setRes = await Owner.SetMulStFixTaskInstru(TMOSProject, Task);
                if (!setRes.IsSuccess)
                {
                    res.InnerException = setRes.InnerException;
                    return res;
                }
                TaskInstruments = setRes.Content;
            }
            else
            {
                //自动模式
                long taskId = Task.ID;
                // Automatic runs take every instrument stored for this task.
                if (!tbll.List(t => t.TaskId == taskId, out TaskInstruments))
                {
                    res.InnerException = tbll.LastException;
                    return res;
                }
                int maxCyc = 1;
                // E.g. a highest stored cycle of 7 gives NextCYC 8 for every instrument; if the
                // query fails, the stored NextCYC values stay.
                if (orglbll.Max(c => c.CYC, c => c.TaskId == taskId, out maxCyc))
                {
                    foreach (var tt in TaskInstruments)
                    {
                        tt.NextCYC = maxCyc + 1;
                    }
                }
            }

            List<string> FailStations = new List<string>();
            List<Exception> FailStationRes = new List<Exception>();
            List<SingleStStateManager> OneOperators = new List<SingleStStateManager>();

            // One handler instance is shared by all stations' managers and wired to the listener's
            // callbacks and message event.
            AfterMsOneCycHandler autoRunAfterMsManager = new AfterMsOneCycHandler(Task, TMOSProject) { OnCheckAndExcludeCp = OneCycHandleNoticefyListener.ListenCheckAndExcludeCp, OnCycCulFail = OneCycHandleNoticefyListener.ListenCycCulFail, OnNewestCycSendFail = OneCycHandleNoticefyListener.ListenNewestCycSendFail };
            autoRunAfterMsManager.OnImportanceMsgBroadCast += OneCycHandleNoticefyListener.ListenImportanceMsg;
            foreach (var TI in TaskInstruments)
            {
                StudyPoint ST = null;
                // A missing station is recorded and skipped so that the remaining stations are
                // still tried.
                if (!spBLL.GetModel(s => s.ID == TI.StationId, out ST))
                {
                    FailStations.Add(TI.StationName);
                    FailStationRes.Add(new Exception(FormatHelper.GetWord("Station_information_not_found_format",TI.StationName)));
                    continue;
                }

                var getTsRes = await TsProvieder.GetTs(ST, TMOSProject, Task);
                // An instrument that is offline or already used by another task counts as a failed
                // station. When GetTs fails, its own exception is kept; otherwise a localized one
                // is made.
                if (!getTsRes.IsSuccess || TsProvieder.IsTsUsing(getTsRes.Content))//如果该仪器不是在线状态或有其他任务使用此仪器
                {
                    FailStations.Add(TI.StationName);
                    FailStationRes.Add(getTsRes.IsSuccess ? new Exception(FormatHelper.GetWord("The_instrument_is_not_connected_or_is_currently_occupied_format", ST.Instrument_Name)) : getTsRes.InnerException);
                    continue;
                }
                else
                {
                    // Each station gets its own Clone of Task carrying that instrument's team,
                    // team id and base directory, and it starts at the instrument's NextCYC.
                    TMOSTask task = Task.Clone();
                    task.DefaultTeam = TI.TeamName;
                    task.BaseDir = TI.BaseDir;
                    task.TeamId = TI.TeamId;
                    SingleStStateManager OneManager = new SingleStStateManager(new MulStFixMemberManager(getTsRes.Content, ST, task, TMOSProject, TI.NextCYC, GetTMOSSetting(), autoRunAfterMsManager));
                    OneOperators.Add(OneManager);
                    ST = null;
                }
            }



            if (FailStations.Count > 0)
            {
                string msg = FormatHelper.GetWord("StationTitle") + string.Join(",", FailStations);
                msg += FormatHelper.GetWord("StationCannotUse");
                //手动模式下不可用的测站由用户选择是否继续，自动模式直接返回失败
                if (!Task.AutoRun)
                {
                    //出现异常直接返回问询
                    if (MsgAskEvent != null)
                    {
                        var isContinue = MsgAskEvent(msg + FormatHelper.GetWord("ConfirmContine"));
                        if (!isContinue)
                        {
                            // Declining returns a failed result with no exception set.
                            return res;
                        }
                    }
                }
                else
                {
                    // Automatic runs fail on any unusable station and report only the first
                    // collected error.
                    res.SetInnerExecption(FailStationRes[0]);
                    return res;
                }
            }
            // Reached when every station failed but the user chose to continue or was not asked;
            // it returns a failed result with no exception.
            if (OneOperators.Count < 1)
            {
                return res;
            }
            MulStFixOperator MulManager = new MulStFixOperator(Task, TMOSProject, OneOperators);
            var Manager = MulManager;
            // An operator that cannot get ready is closed before the failure is returned.
            var readyRes = await Manager.ReadyAsync();
            if (!readyRes.IsSuccess)
            {
                await Manager.Close();
                res.InnerException = readyRes.InnerException;
                return res;
            }
            res.IsSuccess = true;
            res.Content = Manager;
            return res;
        }
    }
}

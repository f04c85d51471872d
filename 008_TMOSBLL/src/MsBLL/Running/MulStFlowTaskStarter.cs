/*
 * Starts a task whose network changes between runs, measured from one station chosen per start.
 * After the task check, the owner sets up the task and the station is loaded. In continuing runs,
 * a station that already observed in the latest cycle is refused. The station's instrument must be
 * connected and unused; a single-station flow manager is then built and readied, and it is closed
 * again if readiness fails.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 多测站变网形任务开始器
    /// </summary>
    public class MulStFlowTaskStarter : BaseTaskStarter
    {
        private readonly IMutStFlowTaskOwner Owner;


        /// <summary>
        /// 创建多测站变网形任务开始器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="owner"></param>
        /// <param name="TMOSSettingProvider"></param>
        public MulStFlowTaskStarter(TMOSProject project, TMOSTask task,ITsProvider tsProvieder, IMutStFlowTaskOwner owner, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider)
        {
            Owner = owner;
        }

        public override async Task<QuariLor.CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            var res = new QuariLor.CommonExecuteResult<IMsOperator>();
            var checkRes = CheckTask();
            if (!checkRes.IsSuccess)
            {
                res.InnerException = checkRes.InnerException;
                return res;
            }

            var task = Task;
            // With no owner the start stops here with a failed result and no exception.
            if (Owner == null)
            {
                return res;
            }
            // task refers to Task itself, so the owner's changes to it are what the lookups below
            // read.
            checkRes = await Owner.SetMulStFlowTask(TMOSProject, task);
            if (!checkRes.IsSuccess)
            {
                res.InnerException = checkRes.InnerException;
                return res;
            }

            StudyPoint Station = null;
            if (!spBLL.GetModel(s => s.ID == task.StationId, out Station))
            {
                res.InnerException = spBLL.LastException;
                return res;
            }
            // Only continuing runs check for a repeat: the highest stored cycle is found, and the
            // start is refused if this station already has data in it, e.g. highest cycle 5 with
            // rows for this station in cycle 5.
            if (task.IsContinue)
            {
                int cyc;
                var orgldbll = new TMOS_BLL.OriginalDataBLL(TMOSProject.DBName);
                if (orgldbll.Max(s => s.CYC, s => s.TaskId == task.ID, out cyc))
                {
                    // The & evaluates both sides, so a refusal needs the query to succeed and a
                    // match to exist; a failed query lets the start proceed.
                    if (orgldbll.Exists(t => t.CYC == cyc && t.StationId == task.StationId && t.TaskId == task.ID, out bool isExist) & isExist)
                    {
                        res.InnerException = new Exception(FormatHelper.GetWord("TheSelectStationAlreadyObservePleaseChooseOtherSt"));
                        return res;
                    }

                }
            }
            var getTsRes = await TsProvieder.GetTs(Station, TMOSProject, Task);
            if (!getTsRes.IsSuccess || TsProvieder.IsTsUsing(getTsRes.Content))//如果该仪器不是在线状态或有其他任务使用此仪器
            {
                res.InnerException = getTsRes.IsSuccess ? new Exception(FormatHelper.GetWord("The_instrument_is_not_connected_or_is_currently_occupied_format", Station.Instrument_Name)) : getTsRes.InnerException;
                return res;
            }
            SingleStStateManager Manager = new SingleStStateManager(new SingleInstFlowManager(getTsRes.Content, Station, task, TMOSProject, GetTMOSSetting()));
            res.Content = Manager;

            var readyRes = await Manager.ReadyAsync();
            // A manager that cannot get ready is closed before its error is returned.
            if (!readyRes.IsSuccess)
            {
                await Manager.Close();
                res.InnerException = readyRes.InnerException;
                return res;
            }
            res.IsSuccess = true;
            return res;
        }
    }
}

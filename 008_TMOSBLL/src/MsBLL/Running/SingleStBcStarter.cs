/*
 * Starts a single-station task that re-measures a cycle chosen by the owner. After the task check
 * and station lookup, the result of Owner.SelectBCCyc and a connected, unused instrument go into a
 * SingleStBcManager. That manager is readied and closed again if readiness fails.
 */
using System;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL.Running
{
    /// <summary>
    /// 单测站补测任务开始器
    /// </summary>
    public class SingleStBcStarter : BaseTaskStarter
    {
        private readonly ISigleStBcOwner Owner;

        /// <summary>
        /// 单测站补测任务开始器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="Owner"></param>
        /// <param name="TMOSSettingProvider"></param>
        public SingleStBcStarter(TMOSProject project, TMOSTask task,ITsProvider tsProvieder, ISigleStBcOwner owner, ITMOSSettingProvider TMOSSettingProvider) : base(project, task, tsProvieder, TMOSSettingProvider)
        {
            Owner = owner;
        }

        public override async Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync()
        {
            var res = new CommonExecuteResult<IMsOperator>();
            // CheckTask runs before any owner prompt, so a task that fails the check never reaches
            // SelectBCCyc.
            var checkRes = CheckTask();
            if (!checkRes.IsSuccess)
            {
                res.InnerException = checkRes.InnerException;
                return res;
            }

            StudyPoint Station = null;
            if (!spBLL.GetModel(s => s.ID == Task.StationId, out Station))
            {
                res.InnerException = spBLL.LastException;
                return res;
            }


            // The owner's chosen cycle data is passed unchanged to the manager; a failure here
            // ends the start with the owner's exception.
            var bcRes = await Owner.SelectBCCyc(TMOSProject, Task, Station);
            if (!bcRes.IsSuccess)
            {
                res.InnerException = bcRes.InnerException;
                return res;
            }
            var getTsRes = await TsProvieder.GetTs(Station, TMOSProject, Task);
            // Unlike the other starters, a failed lookup and a null or busy instrument are checked
            // separately, so a successful lookup with null content still gets the localized error.
            if (!getTsRes.IsSuccess)
            {
                res.InnerException = getTsRes.InnerException;
                return res;
            }
            if (getTsRes.Content == null || TsProvieder.IsTsUsing(getTsRes.Content))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("The_instrument_is_not_connected_or_is_currently_occupied_format", Station.Instrument_Name));
                return res;
            }

            // Content is set before readiness is known, so a failed result from this point can
            // still carry the closed manager while IsSuccess stays false.
            SingleStStateManager Manager = new SingleStStateManager(new SingleStBcManager(bcRes.Content, getTsRes.Content, Station, Task, TMOSProject, GetTMOSSetting()));
            res.Content = Manager;
            var readyRs = await Manager.ReadyAsync();
            if (!readyRs.IsSuccess)
            {
                await Manager.Close();
                res.InnerException = readyRs.InnerException;
                return res;
            }
            res.IsSuccess = true;
            return res;
        }

    }
}

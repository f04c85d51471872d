/*
 * Controls one monitoring task run: start, pause by the user or by a system suspend, resume by the
 * user, and close. It also offers a readiness check, settings updates, the list of TSs in use, and
 * callbacks for over-limit notifications. ITaskRunningController.OpenOneTaskAsync returns one, and
 * IMutiStMsOperator extends it.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public interface IMsOperator
    {
        TMOSProject CurrentProject { get; }

        TMOSTask Task { get; }

        /// <summary>
        /// 任务描述
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 开始监控
        /// </summary>
        /// <returns></returns>
        Task StartMeasure();//先运行状态管理器

        /// <summary>
        /// 暂停监控，暂停状态管理器
        /// </summary>
        [Description("通过UI被用户暂停")]
        Task<CommonExecuteResult> PauseByUser();

        /// <summary>
        /// Unlike PauseByUser, this is synchronous and returns no result. By its description,
        /// IsPauseByUserState covers only user pauses, so a system suspend is tracked separately
        /// from it.
        /// </summary>
        void PauseBySysSuspend();

        /// <summary>
        /// 继续监控
        /// </summary>
        [Description("通过UI被用户暂停")]
        Task<CommonExecuteResult> GoonByUser();

        /// <summary>
        /// 是否往后继续
        /// </summary>
        [Description("是否处于被用户手动暂停的状态")]
        bool IsPauseByUserState { get; }

        /// <summary>
        /// 是否完成所有测量
        /// </summary>
        [Description("是否完成所有测量")]
        bool IsFinishTotalMeasure { get; }

        /// <summary>
        /// 关闭任务
        /// </summary>
        /// <returns></returns>
        Task Close();

        Task<CommonExecuteResult> ReadyAsync();

        /// <summary>
        /// The argument type matches ISingleStStateManager.NotifyOneStOneChQualityOverFlow, so a
        /// manager's notification can be passed straight to this callback.
        /// </summary>
        Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack { set; get; }

        /// <summary>
        /// The argument type matches ISingleStStateManager.NotifyPointReadingDiffOverFlow, so the
        /// two can be chained the same way.
        /// </summary>
        Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack { set; get; }

        /// <summary>
        /// 更新设置
        /// </summary>
        void UpdateSetting(TMOSSetting TMOSSetting);

        /// <summary>
        /// 获取任务使用的TS
        /// </summary>
        List<TMOS_BLL.Model.TMOSTS> GetTSs();

        [Description("调试的时候用")]
        Task Test();
    }
}

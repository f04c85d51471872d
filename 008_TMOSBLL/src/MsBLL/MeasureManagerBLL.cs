/*
 * Defines the choice made when a measurement task could be resumed, and the codes of
 * measurement-progress messages; ISingleStTaskControlPlatform.GetStatusJson takes one of these
 * codes together with its SingleStStateManager sender and returns a string.
 */
using Newtonsoft.Json;
using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 测量状态
    /// </summary>
    public enum ResumeTaskOperation
    {
         ResumeTask,
         StartNew,
         Cancel

    }

    public enum UIMeasureMessage
    {
        /// <summary>
        /// 上观测
        /// </summary>
        HangUpBy = 17, 

        /// <summary>
        /// Implicit numbering restarts at 0 here, so the members that follow run 1 to 15, ending
        /// with ErrorPointAdd = 15, until the explicit 99.
        /// </summary>
        OnePointMsing = 0,

        OnePointMsFinish,

        OneCycFinish,

        BaseDirOverFlowToMuchTimes,

        HalfSetZeroOverFlow,
        /// <summary>
        ///  某个点当前的测量状态发生改变
        /// </summary>
        MeasureIndexChanged,

        CycMeasureOverTime,
        /// <summary>
        /// 开始新的测量循环
        /// </summary>
        OneCycStart,

        BaseDirNotFoundToMuchTimes,

        PcSleepOver,

        OneCycFail,

        MeasuringTimeTaskChange,

        WarmingMsgChange,

        ErrorMsgChange,
        /// <summary>
        /// 非反射片模式不支持。
        /// </summary>
        AutoPauseWhileTargetIsTapeOrReflectless,

        ErrorPointAdd,
        /// <summary>
        /// 暂时不加改消息了，采用测量过程消息框显示
        /// </summary>
        NormalTimeTaskMsg = 99,
       

        /// <summary>
        /// FinishTotalMeasure is pinned to 18 next to HangUpBy's 17, and the two members after it
        /// take 19 and 20, so no two members share a value.
        /// </summary>
        OneChFinish = 16,

        FinishTotalMeasure = 18,

        AutoPauseOneDirAbornomal,

        AbandonCurrentCyc
    }
}

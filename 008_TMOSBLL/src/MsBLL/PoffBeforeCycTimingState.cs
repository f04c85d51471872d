/*
 * Keeps the instrument powered off while the time between cycles runs, as an event-driven state.
 * No-data and power-off-finished events both call PowOffOnCycTiming again. A start-clock or
 * enable-power-on event leads to the power-on state, the end of the post-power-on wait leads to
 * the cycle-timing state, and cycle end leads to the finish state. Timed tasks can be inserted
 * without leaving the state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 执行周期间关机状态
    /// </summary>
    [Description("执行周期间关机")]
    public class PoffBeforeCycTimingState : BaseState, IState
    {
        public PoffBeforeCycTimingState(SingleStStateManager m)
            : base(m)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("ExecuteTSShutdownBetweenPeriodsState");
        }
    

        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {

            switch (action)
            {
                #region :收到全站仪长时间无数据

                case MonitorEvent.LongTimeNoDataReceive:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "...");
                    await manager.SingleStAutoManager.PowOffOnCycTiming();
                    break;

                #endregion

                #region :全站仪關機結束

                // Even a completed power-off triggers another PowOffOnCycTiming call, so the
                // shutdown is repeated until some other event moves the state on.
                case MonitorEvent.OnC5PoffFinish:

                    manager.Log(Description + " : " + FormatHelper.GetWord("FinishHeartBreakAndShutdownTS") + "...");
                    await manager.SingleStAutoManager.PowOffOnCycTiming(); //直接重复关机
                    break;

                #endregion

                #region :收到周期開啟指令

                // Here CancelCycTimingPoff runs inside the delegate given to Invoke, not before
                // Invoke as in the setup states, and PowerOnBeforeCycStart is passed true.
                case MonitorEvent.OnStartClock:
                case MonitorEvent.EVENT_ENABLE_POON:
                    Invoke(manager.TSPOON_BEFORE_START, async delegate
                    {
                        manager.SingleStAutoManager.CancelCycTimingPoff();
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTimingBetweenPeriodsAndStartupTS") + "...");
                        await manager.SingleStAutoManager.PowerOnBeforeCycStart(true);
                    }); //完成周期间计时，全站仪开机   
                    break;

                #endregion

                #region :開機后的計時結束

                // Moves to CYC_TIMING_STATE with a delegate that only cancels the between-cycles
                // power-off.
                case MonitorEvent.OnFinishPowerOnWaittingTs:

                    Invoke(manager.CYC_TIMING_STATE, delegate
                    {
                        manager.SingleStAutoManager.CancelCycTimingPoff();
                    }); //完成周期间计时
                    break;

                #endregion


                #region :周期結束

                case MonitorEvent.OnCycEndAuto:
                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.SingleStAutoManager.CancelCycTimingPoff();
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    break;

                #endregion

                #region :;收到插入任務指令

                // args goes through Convert.ToInt32, so null gives 0 and a non-numeric string
                // throws FormatException; the state itself does not change.
                case MonitorEvent.OnInsertTask:
                    manager.SingleStAutoManager.CancelCycTimingPoff();
                    manager.SingleStAutoManager.InsertTimeTask(Convert.ToInt32(args));
                    break;

                #endregion
                default:
                    return await DefaultProcess(action);
            }

            return CommonExecuteResult.Success;
        }
    }
}

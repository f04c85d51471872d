/*
 * Powers the instrument off after the current cycle is abandoned, and decides when to move on. On
 * missing data it retries power-off up to a limit, and it repeats the power-off after each
 * completed shutdown. It powers on at the start clock, and it resumes the next cycle on
 * OnContinueWork or after inserting a timed task.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 放弃当前周期，并关机
    /// </summary>
    [Description("放弃当前周期并关机")]
    public class PoffOnCycAbandonState : BaseState, IState
    {
        /// <summary>
        /// Counts no-data events for this instance, and nothing in this class resets it.
        /// </summary>
        private int powerOffTryTime = 0;

        public PoffOnCycAbandonState(SingleStStateManager m)
            : base(m)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("AbandonCurrentPeriodAndShutDownTSState");
        }

        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {

            switch (action)
            {
                #region :收到全站仪长时间无数据

                case MonitorEvent.LongTimeNoDataReceive:
                    // The post-increment compares the old value: counts 0, 1 and 2 retry
                    // power-off, giving three retries. The fourth and every later no-data event
                    // sees 3 or more and is redirected to the OnContinueWork case.
                    if (powerOffTryTime++ < 3)
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "...");
                        await manager.SingleStAutoManager.PowOffOnCycTiming();
                    }
                    else
                    {
                        await Handle(MonitorEvent.OnContinueWork);
                    }
                    break;

                #endregion
                #region        //全站仪關機結束

                case MonitorEvent.OnC5PoffFinish:

                    manager.Log(Description + " : " + FormatHelper.GetWord("FinishHeartBreakAndShutdownTS") + "...");
                    await manager.SingleStAutoManager.PowOffOnCycTiming(); //直接重复关机
                    break;

                #endregion

                #region :收到周期開啟指令

                // Unlike the between-cycles power-off state, no cancel call is made before
                // powering on.
                case MonitorEvent.OnStartClock:
                    Invoke(manager.TSPOON_BEFORE_START, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTimingBetweenPeriodsAndStartupTS") + "...");
                        await manager.SingleStAutoManager.PowerOnBeforeCycStart(true);
                    }); ; //完成周期间计时
                    break;

                #endregion

                #region :開機后的計時結束

                // Resumes measurement with the next cycle instead of waiting for the start clock.
                case MonitorEvent.OnContinueWork:
                    await MeasureNextCyc(action);
                    break;

                #endregion

                #region:周期結束

                case MonitorEvent.OnCycEndAuto:
                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    break;

                #endregion

                #region :;收到插入任務指令

                // After cancelling the abandon power-off and inserting the task, this state also
                // starts the next cycle, whereas the between-cycles state stays where it is after
                // inserting.
                case MonitorEvent.OnInsertTask:
                    manager.SingleStAutoManager.CancelCycAbandonPoff();
                    manager.SingleStAutoManager.InsertTimeTask(Convert.ToInt32(args));
                  await  MeasureNextCyc(action);
                    break;

                #endregion

                default:
                    return await DefaultProcess(action);
            }

            return CommonExecuteResult.Success;
        }
    }
}

/*
 * Runs the temperature-and-pressure setting step before a cycle's measurement, as one state driven
 * by the monitor events passed to Handle. No-data and recovery events call AutoSetTempAndPress
 * again, and interruption events cancel the setting and stay in this state. Success, the timeout
 * and abnormal events and a manual start all cancel the setting and continue through StartMeasure.
 * StartMeasure goes to the wind-speed state when the instrument object reports a
 * WindSpeedProvider, and otherwise goes straight to the measure state. Cycle end goes to the
 * finish state with Close, a master pause goes to PauseByMasterState, and everything else goes to
 * DefaultProcess.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 周期开始前设置温度和气压
    /// </summary>
    [Description("周期开始前设置温度气压")]
    public class AutoSetTempPressBeforeCycStartMsState : BaseState, IState
    {
        public AutoSetTempPressBeforeCycStartMsState(SingleStStateManager m)
            : base(m)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("AutoSetTempTemperatureAndPressure");
        }
        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {

            switch (action)
            {
                #region :收到全站仪长时间无数据

                // The setting is repeated in place, with no state change until success or another
                // listed event arrives.
                case MonitorEvent.LongTimeNoDataReceive:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "," + FormatHelper.GetWord("AutoSetTempTemperatureAndPressure"));
                    await manager.SingleStAutoManager.AutoSetTempAndPress(); //重新设置温度和气压
                    break;

                #endregion

                #region :收到下一周期测量指令(進入自動處理)

                // Cancelling first stops the pending temperature/pressure call before
                // MeasureNextCyc starts the next cycle.
                case MonitorEvent.OnMeasureNextCyc:
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    await MeasureNextCyc(action);

                    break;

                #endregion
                case MonitorEvent.OnAbandomCurrentCyc:
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    await AbandonCurrentCyc(action, args as string);
                    break;

                #region        //通讯中断

                // This case only logs and cancels, and the recovery events below restart the
                // setting from this same state.
                case MonitorEvent.CommunicationInterrupted:
                case MonitorEvent.SwitchCommunicationInterruptedByHand:
                case MonitorEvent.OnTsTimeout:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    break;

                #endregion

                #region        //通讯恢复

                case MonitorEvent.CommunicationRecovery:
                case MonitorEvent.OnCommunicationRecoveryByHand:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationRecovery"));
                    await manager.SingleStAutoManager.AutoSetTempAndPress();
                    break;

                #endregion

                #region :开始测量

                // A failed or timed-out setting leads on the same way as success, so a missing
                // reading does not hold the cycle here.
                case MonitorEvent.OnStarttMeasureAuto:
                case MonitorEvent.SetTempAndPressSuccess:
                case MonitorEvent.OnStartMeasureByHand:
                case MonitorEvent.OnBackgourndMonitorTimeOut:
                case MonitorEvent.OnContinueTsAbnormal:
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    StartMeasure(action);
                    break;

                #endregion

                #region :周期已结束

                // The cancel runs before Invoke is called, and Close receives the manager's
                // IsTsShared flag.
                case MonitorEvent.OnCycEndAuto:
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    break;

                #endregion

                #region :收到被上级任务挂起指令

                case MonitorEvent.OnPasueByMaster:
                    manager.SingleStAutoManager.CancelSetTempAndPress();
                    Invoke(new PauseByMasterState(manager, this), delegate
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(FormatHelper.GetWord("Higher_level_tasks_need_to_be_executed_this_task_is_paused_format", Description));
                    }); //打印等待信息
                    break;

                #endregion


                #region :执行上级任务后继续

                case MonitorEvent.OnReturntBackByMaster:
                default:

                    return await DefaultProcess(action);
                    #endregion
            }

            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Chooses the step that follows by checking GetTs().WindSpeedProvider at call time. When
        /// it is non-null, a new AutoGetWindSpeedBeforeCycStartMsState is created, and its start
        /// work logs and calls GetWindSpeed. When it is null, the wind step is skipped and the
        /// cycle goes to MEASURE_STATE with Measure. For example, an instrument with a wind
        /// provider goes from here to the wind state, and reaches measurement only after that
        /// state's success, timeout or abnormal events.
        /// </summary>
        protected void StartMeasure(MonitorEvent action)
        {
            if (manager.SingleStAutoManager.GetTs().WindSpeedProvider != null)
            {
                Invoke(new AutoGetWindSpeedBeforeCycStartMsState(manager), async delegate
                {
                    manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" + FormatHelper.GetWord("GetWindSpeed"));
                    await manager.SingleStAutoManager.GetWindSpeed().ConfigureAwait(false);
                }); //获取风速
            }
            else
            {
                Invoke(manager.MEASURE_STATE, async delegate
                {
                    manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" + FormatHelper.GetWord("StartMeasure"));
                    await manager.SingleStAutoManager.Measure().ConfigureAwait(false);
                });//开始测量
            }
        }
    }
}

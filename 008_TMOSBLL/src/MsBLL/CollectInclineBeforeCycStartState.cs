/*
 * Runs incline collection at the head of a cycle's pre-measurement chain, as an event-driven state
 * of the single-station manager. No-data and recovery events restart StartCollectionInclineInfo,
 * and interruption events cancel it and stay in this state. OnCollectionInclineFinished cancels
 * the collection and calls StartMeasure, which chains on through the optional setup states. Unlike
 * the later setup states, cycle end, background-monitor timeout and continued abnormal events here
 * all lead to the finish state and Close, not to measurement. A master pause goes to
 * PauseByMasterState, and other events go to DefaultProcess.
 */
using System;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 周期开始前总测流程
    /// </summary>
    public class CollectInclineBeforeCycStartState : BaseState, IState
    {
        public CollectInclineBeforeCycStartState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("CollectInclineBeforeCycStartState");
        }

        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                #region :收到全站仪长时间无数据

                // Collection is restarted without leaving the state.
                case MonitorEvent.LongTimeNoDataReceive:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive"));
                    await manager.SingleStAutoManager.StartCollectionInclineInfo();
                    break; //重新开始采集

                #endregion

                #region :收到下一周期测量指令(進入自動處理)

                // The running collection is cancelled first, before MeasureNextCyc starts the next
                // cycle.
                case MonitorEvent.OnMeasureNextCyc:
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();
                    await MeasureNextCyc(action);
                    break;


                #endregion
                case MonitorEvent.OnAbandomCurrentCyc:
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();

                    // A non-string args reaches AbandonCurrentCyc as null.
                    await AbandonCurrentCyc(action, args as string);

                    break;

                #region        //通讯中断

                case MonitorEvent.CommunicationInterrupted:
                case MonitorEvent.SwitchCommunicationInterruptedByHand:
                case MonitorEvent.OnTsTimeout:
                    // The state does not change here, and the recovery events below restart
                    // collection.
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();
                    break;

                #endregion

                #region        //通讯恢复

                case MonitorEvent.CommunicationRecovery:
                case MonitorEvent.OnCommunicationRecoveryByHand:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationRecovery"));
                    await manager.SingleStAutoManager.StartCollectionInclineInfo();
                    break;

                #endregion

                #region :周期结束

                // At this early step, a timeout or a continuing instrument fault ends the task
                // through FINISH_MS_STATE instead of skipping ahead to measurement.
                case MonitorEvent.OnCycEndAuto:
                case MonitorEvent.OnBackgourndMonitorTimeOut:
                case MonitorEvent.OnContinueTsAbnormal:
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();

                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    }); //完成总测任务

                    break;

                #endregion

                #region :收到被上级任务挂起指令

                case MonitorEvent.OnPasueByMaster:
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();
                    Invoke(new PauseByMasterState(manager, this),
                        delegate
                        {
                            manager.SingleStAutoManager.LogHangUp();
                            manager.Log(FormatHelper.GetWord("Higher_level_tasks_need_to_be_executed_this_task_is_paused_format", Description));
                        }); //打印等待信息
                    break;

                #endregion

                #region :收到开始测量指令
                // This is the only event that moves on toward measurement from this state.
                case MonitorEvent.OnCollectionInclineFinished:
                    manager.SingleStAutoManager.CancelCollectionInclineInfo();
                    StartMeasure(action);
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
        /// Builds the rest of the setup chain from the instrument object that GetTs returns,
        /// checking in a fixed order. A TempPresureProvider leads to the temperature/pressure
        /// state; failing that, a WindSpeedProvider leads to the wind-speed state; failing both,
        /// measurement starts at once. Each branch creates a new state instance. For example, with
        /// both providers present the temperature/pressure state comes next, and its own
        /// StartMeasure then sends the cycle to the wind-speed state before measuring. With neither
        /// provider present, MEASURE_STATE and Measure follow directly.
        /// </summary>
        protected void StartMeasure(MonitorEvent action)
        {
            if (manager.SingleStAutoManager.GetTs().TempPresureProvider != null)
            {
                Invoke(new AutoSetTempPressBeforeCycStartMsState(manager),
                    async delegate
                    {
                        manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" +
                                    FormatHelper.GetWord("SetTemperatureAndPressure"));
                        await manager.SingleStAutoManager.AutoSetTempAndPress().ConfigureAwait(false);
                    }); //设置温度和气压
            }
            else if (manager.SingleStAutoManager.GetTs().WindSpeedProvider != null)
            {
                Invoke(new AutoGetWindSpeedBeforeCycStartMsState(manager),
                    async delegate
                    {
                        manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" +
                                    FormatHelper.GetWord("GetWindSpeed"));
                        await manager.SingleStAutoManager.GetWindSpeed().ConfigureAwait(false);
                    }); //获取风速
            }
            else
            {
                Invoke(manager.MEASURE_STATE, async delegate
                {
                    manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" +
                                FormatHelper.GetWord("StartMeasure"));
                    await manager.SingleStAutoManager.Measure().ConfigureAwait(false);
                }); //开始测量
            }
        }
    }
}

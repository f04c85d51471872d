/*
 * Runs the wind-speed step that comes before a cycle's measurement, as one event-driven state of
 * the single-station manager. Handle takes each monitor event and does one of three things: it
 * reissues the read through SingleStAutoManager.GetWindSpeed, it cancels the read, or it calls
 * Invoke with a next state and the work to start there. No-data and recovery events issue the read
 * again, and interruption events cancel it but stay in this state. Success and several timeout or
 * abnormal events lead on to measurement, cycle end leads to the finish state, and a master pause
 * leads to PauseByMasterState. All other events go to DefaultProcess.
 */
using System;
using QuariLor;
using System.ComponentModel;
using System.Threading.Tasks;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 周期开始前获取风速
    /// </summary>
    [Description("周期开始前获取风速")]
    public class AutoGetWindSpeedBeforeCycStartMsState : BaseState, IState
    {
        public AutoGetWindSpeedBeforeCycStartMsState(SingleStStateManager m)
            : base(m)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("AutoGetWindSpeed");
        }


        /// <summary>
        /// Returns Success after any case that breaks out of the switch, and returns whatever
        /// DefaultProcess gives for OnReturntBackByMaster and all unlisted events.
        /// </summary>
        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {

            switch (action)
            {
                #region :收到全站仪长时间无数据

                // A silent instrument only restarts the read in place, so the cycle stays in this
                // state until a later event moves it on.
                case MonitorEvent.LongTimeNoDataReceive:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "," + FormatHelper.GetWord("AutoGetWindSpeed"));
                    await manager.SingleStAutoManager.GetWindSpeed(); //重新获取风速
                    break;
                #endregion
                #region :收到下一周期测量指令(進入自動處理)

                // The pending read is cancelled before MeasureNextCyc starts the next cycle, and
                // the same cancel-first order repeats in the cases below.
                case MonitorEvent.OnMeasureNextCyc:
                    manager.SingleStAutoManager.CancelGetWindSpeed();
                    await MeasureNextCyc(action);
                    break;


                #endregion
                case MonitorEvent.OnAbandomCurrentCyc:
                    manager.SingleStAutoManager.CancelGetWindSpeed();

                    // args is cast with as, so any non-string value, or null, reaches
                    // AbandonCurrentCyc as null.
                    await AbandonCurrentCyc(action, args as string);

                    break;


                #region        //通讯中断

                // Interruption only logs and stops the read without changing state, and the
                // recovery case below issues the read again.
                case MonitorEvent.CommunicationInterrupted:
                case MonitorEvent.SwitchCommunicationInterruptedByHand:
                case MonitorEvent.OnTsTimeout:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    manager.SingleStAutoManager.CancelGetWindSpeed();
                    break;

                #endregion

                #region        //通讯恢复

                case MonitorEvent.CommunicationRecovery:
                case MonitorEvent.OnCommunicationRecoveryByHand:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationRecovery"));

                    await manager.SingleStAutoManager.GetWindSpeed();
                    break;

                #endregion

                #region :开始测量

                // Success and the timeout or abnormal events share one path, so a failed or
                // timed-out wind read still lets measurement go ahead.
                case MonitorEvent.OnStarttMeasureAuto:
                case MonitorEvent.GetWindSpeedSuccess:
                case MonitorEvent.OnWindOverStart:
                case MonitorEvent.OnBackgourndMonitorTimeOut:
                case MonitorEvent.OnContinueTsAbnormal:
                    manager.SingleStAutoManager.CancelGetWindSpeed();

                    Invoke(manager.MEASURE_STATE,
                        async delegate
                        {
                            manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" +
                                        FormatHelper.GetWord("StartMeasure"));
                            await manager.SingleStAutoManager.Measure();
                        }); //开始测量
                    break;

                #endregion

                #region :周期已结束
                case MonitorEvent.OnCycEndAuto:
                    manager.SingleStAutoManager.CancelGetWindSpeed();

                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    }); //完成总测任务

                    break;

                #endregion

                #region :收到被上级任务挂起指令

                case MonitorEvent.OnPasueByMaster:
                    manager.SingleStAutoManager.CancelGetWindSpeed();
                    Invoke(new PauseByMasterState(manager, this), delegate
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(FormatHelper.GetWord("Higher_level_tasks_need_to_be_executed_this_task_is_paused_format", Description));
                    });
                    break; //打印等待信息

                #endregion

                #region :执行上级任务后继续

                case MonitorEvent.OnReturntBackByMaster: //執行上級任務後繼續
                default: //默認
                    return await DefaultProcess(action);
                    #endregion
            }
            return CommonExecuteResult.Success;
        }

    }
}

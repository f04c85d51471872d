/*
 * One state of a single-station state machine, reached once the cycle interval timer has run out.
 * Heartbeat, long-silence and communication-recovery events log a message and ask the auto manager
 * to power on before the cycle starts. Finishing, continuing, ending the task and pausing each
 * first cancel that pending power-on measurement before they act. A reply to the search command
 * moves the machine to the preparing-measure state, and communication loss only cancels and stays
 * here to wait. Any other event goes to the base class's DefaultProcess.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    [Description("当周期间隔计时完毕后，需要例行检查开机的状态")]
    public class PoonAfterCycTimingFinishState : BaseState, IState
    {
        public PoonAfterCycTimingFinishState(SingleStStateManager manager) : base(manager)
        {
            // The state is flagged as one in which the TS is working; the constructor sets this
            // before any event is handled.
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PowerOnBeforePeriodStartState");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.No1HeartBeatRecognised:
                    manager.Log(Description + " : " + FormatHelper.GetWord("HeartBeatTestComplete") + "，" + FormatHelper.GetWord("WaitForTSPowerON") + "...");
                    // Passes false; only the power-status-change case passes true.
                    await manager.SingleStAutoManager.PowerOnBeforeCycStart(false);
                    return CommonExecuteResult.Success;

                case MonitorEvent.TimePassButNoDataReceive:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "，" + FormatHelper.GetWord("WaitForTSPowerON") + "...");
                    await manager.SingleStAutoManager.PowerOnBeforeCycStart(false);
                    return CommonExecuteResult.Success;

                case MonitorEvent.FinishMeasureNextCyc:
                    // Cancelling first stops the pending power-on measurement before the cycle is
                    // dropped; a non-string args becomes null through the as cast.
                    manager.SingleStAutoManager.CancelPoonOnBeforeCycStartMeasure();
                    await this.AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;

                case MonitorEvent.KeepMeasuring:
                    manager.SingleStAutoManager.CancelPoonOnBeforeCycStartMeasure();
                    await this.MeasureNextCyc(action);
                    return CommonExecuteResult.Success;

                case MonitorEvent.TsPowerStatusChange:
                    // A power status change repeats the power-on call with true and writes no log
                    // line.
                    await manager.SingleStAutoManager.PowerOnBeforeCycStart(true);
                    return CommonExecuteResult.Success;

                //上一个周期中断后，重新开始测试
                case MonitorEvent.No1HeartBeatRecognisedAfterWaiting:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationRecovery") + "，" + FormatHelper.GetWord("WaitForTSPowerON") + "...");
                    await manager.SingleStAutoManager.PowerOnBeforeCycStart(false);
                    return CommonExecuteResult.Success;

                case MonitorEvent.CommException:
                case MonitorEvent.No2Station5SecNoBeat:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted") + "，" + FormatHelper.GetWord("WaitingForCommunicationRecovery") + "...");
                    // No transition happens, so the machine stays in this state until an event
                    // such as No1HeartBeatRecognisedAfterWaiting triggers power-on again.
                    manager.SingleStAutoManager.CancelPoonOnBeforeCycStartMeasure();
                    return CommonExecuteResult.Success;

                case MonitorEvent.ReplyComandForSearch:
                        // Unlike the other transitions, this one cancels nothing; the action logs
                        // and starts measurement preparation under the new state.
                        Invoke(new PreparingMeasureState(manager), () =>
                        {
                            manager.Log(Description + " : " + FormatHelper.GetWord("ReadyToStartMeasurement") + "...");
                            manager.SingleStAutoManager.PrepareMeasure();
                        });

                    return CommonExecuteResult.Success;

                case MonitorEvent.OneStTaskFinish:
                    manager.SingleStAutoManager.CancelPoonOnBeforeCycStartMeasure();
                    // Moves to the manager's shared finish state, then logs and closes the auto
                    // manager, passing whether the TS is shared.
                    Invoke(this.manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;

                case MonitorEvent.TaskPausedbyMaster:
                    manager.SingleStAutoManager.CancelPoonOnBeforeCycStartMeasure();
                    // The current state is handed to the pause state alongside the manager.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(Description + " : " + FormatHelper.GetWord("PauseByHigherGrandTask"));
                    });
                    return CommonExecuteResult.Success;
                default:
                    // Events not listed above return whatever DefaultProcess returns.
                    return await DefaultProcess(action);
            }
        }
    }
}

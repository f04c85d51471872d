/*
 * Handles events while the instrument is being initialised before measurement, and has no running
 * operation of its own to cancel. Recovery, no-data, background-monitor timeout and
 * continued-abnormal events all call initialTs again, while interruption events only log.
 * OnStartCollectionInclineInfo moves to a new CollectInclineBeforeCycStartState that starts
 * incline collection, which opens the pre-measurement chain. Cycle end goes to the finish state, a
 * master pause goes to PauseByMasterState, and the rest, including OnTsTimeout and
 * OnReturntBackByMaster, go to DefaultProcess.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    public class InitialTsBeforeMeasureState : BaseState, IState
    {
        public InitialTsBeforeMeasureState(SingleStStateManager m)
            : base(m)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("InitializationInstrument");
        }

        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                #region :收到下一周期测量指令(進入自動處理)

                case MonitorEvent.OnMeasureNextCyc:
                    await MeasureNextCyc(action); // //執行下一周期(倾角)
                    break; //执行测量前的一些状态

                #endregion
                #region :放弃当前周期

                case MonitorEvent.OnAbandomCurrentCyc:
                    await AbandonCurrentCyc(action, args as string);

                    break;

                #endregion

                #region        //通讯中断

                // OnTsTimeout is not listed here, unlike in the later setup states, so it falls
                // through to DefaultProcess.
                case MonitorEvent.CommunicationInterrupted:
                case MonitorEvent.SwitchCommunicationInterruptedByHand:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    break;

                #endregion

                #region        //通讯恢复

                // Four different conditions share one retry: each re-runs initialTs, and the state
                // stays the same.
                case MonitorEvent.CommunicationRecovery:
                case MonitorEvent.LongTimeNoDataReceive:
                case MonitorEvent.OnBackgourndMonitorTimeOut:
                case MonitorEvent.OnContinueTsAbnormal:

                    await initialTs();
                    break;

                #endregion

                #region :周期结束

                case MonitorEvent.OnCycEndAuto:
                    Invoke(manager.FINISH_MS_STATE, async delegate
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    }); //完成总任务，准备关机
                    break;

                #endregion

                #region :收到被上级任务挂起指令

                // The log line here uses the PauseByHigherGrandTask word with Description, a
                // different message from the format string used by the later states.
                case MonitorEvent.OnPasueByMaster: //收到被上级任务挂起指令
                    Invoke(new PauseByMasterState(manager, this), delegate
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(Description + " : " + FormatHelper.GetWord("PauseByHigherGrandTask"));
                    }); //打印等待信息
                    break;

                #endregion

                #region :收到开始采集倾角指令

                // This is the only path forward from initialisation, and a new collection state is
                // created each time this event arrives.
                case MonitorEvent.OnStartCollectionInclineInfo:
                    Invoke(new CollectInclineBeforeCycStartState(manager), async delegate
                    {
                        manager.Log(Description + " : " + StateDecription.GetDescription(action) + "，" +
                                    FormatHelper.GetWord("StartGetInCline"));
                        await manager.SingleStAutoManager.StartCollectionInclineInfo();
                    }); //进入预进行倾角采集
                    break;

                #endregion

                default:

                    return await DefaultProcess(action);
            }

            return CommonExecuteResult.Success;
        }
    }
}

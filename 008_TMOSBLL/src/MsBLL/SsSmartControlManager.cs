/*
 * Implements the states of a single-station measuring task as a state machine. Each state maps an
 * incoming MonitorEvent to an action on the station's auto manager and, usually, a switch to
 * another state through the shared SingleStStateManager. BaseState holds that manager and supplies
 * the common paths: logging unhandled events, abandoning the current cycle, moving on to the next
 * cycle, and reading the instrument's identity before incline collection starts. Each Handle
 * returns once the switch has been requested, without awaiting the transition action it passed to
 * Invoke. Some states keep a LastState, and PauseByMasterState uses it to choose how to resume
 * when the higher-level task ends.
 */
using System;
using System.Threading.Tasks;
using TsControlor.Manager;
using TMOS_DAL.MODEL;
using TsControlor.CMD;
using System.ComponentModel;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.Model;
using QuataLor.Async;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 单站任务状态基类
    /// </summary>
    public abstract class BaseState : IState
    {
        /// <summary>
        /// Owner of the state machine; every transition, log line and access to the auto manager in
        /// these states goes through it.
        /// </summary>
        protected SingleStStateManager manager;
        /// <summary>
        /// One failure result per state instance, reused by DefaultProcess: each unhandled event
        /// overwrites its InnerException before the same object is returned.
        /// </summary>
        protected CommonExecuteResult FailRes = new CommonExecuteResult() { IsSuccess = false };

        /// <summary>
        /// Defaults to true; of the states here, only ExecuteTimeConsumingOperationState sets it to
        /// false.
        /// </summary>
        public bool IsTsWorkingState { get; protected set; } = true;

        public BaseState(SingleStStateManager m)
        {
            manager = m;
        }

        /// <summary>
        /// Localized name set by each constructor and used as the prefix of log lines and error
        /// messages.
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// Fallback for events a state does not list: builds a message from the state's description
        /// and the event's description, logs the result's ErrorMessage at Info level and returns
        /// the shared failed result, with no transition.
        /// </summary>
        protected Task<CommonExecuteResult> DefaultProcess(MonitorEvent action)
        {
            FailRes.InnerException = new Exception($"{Description} : {FormatHelper.GetWord("NotHandled")} [{StateDecription.GetDescription(action)}]");
            manager.Log(FailRes.ErrorMessage, LogType.Info);
            return Task.FromResult(FailRes);
        }

        /// <summary>
        /// Single-argument entry point that forwards with args set to null, so cases that read args
        /// as a string get null. Subclasses override only the two-argument overload.
        /// </summary>
        public virtual Task<CommonExecuteResult> Handle(MonitorEvent action)
        {
            return Handle(action, null);
        }

        /// <summary>
        /// Asks the manager to move from this state to toState and run action as part of that
        /// switch; the overload below takes an async action.
        /// </summary>
        protected bool Invoke(IState toState, Action action)
        {
            return manager.StateInvoke(this, toState, action);
        }

        protected bool Invoke(IState toState, Func<Task> action)
        {
            return manager.StateInvoke(this, toState, action);
        }

        /// <summary>
        /// Refuses every event by default; each state overrides this and still routes the events it
        /// does not list to DefaultProcess.
        /// </summary>
        public virtual Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            return DefaultProcess(action);
        }

        /// <summary>
        /// Drops the cycle in progress. It first publishes AbandonCurrentCyc with msg, then either
        /// powers the instrument off through PoffOnCycAbandonState, when the auto manager is set to
        /// power off during cycle timing, or starts the wait for the next cycle.
        /// </summary>
        protected async Task AbandonCurrentCyc(MonitorEvent action, string msg)
        {
            manager.SingleStAutoManager.SetMeasureMessage(UIMeasureMessage.AbandonCurrentCyc, msg);
            if (manager.SingleStAutoManager.IsPoffWhileCycTimming)
            {
                // The power-off runs as the transition action, so this method returns without
                // waiting for it.
                Invoke(new PoffOnCycAbandonState(manager), async () =>
                {
                    manager.Log($"{Description} : {StateDecription.GetDescription(action)}，{FormatHelper.GetWord("SetTSPowerOff")}...", LogType.Info);
                    await manager.SingleStAutoManager.PowerOffOnAbandonCurrentCyc();
                });
            }
            else
            {
                await MeasureNextCyc(action);
            }
        }

        protected Task MeasureNextCyc(MonitorEvent action)
        {
            manager.Log($"{Description} : {StateDecription.GetDescription(action)}，{FormatHelper.GetWord("MeasureNextPeriod")}...", LogType.Info);
            // Switches to cycle timing first. If the timer cannot start, EVENT_FINISH_TOTAL_MEASURE
            // is raised from that new state. The returned task does not wait for the transition
            // action.
            Invoke(manager.CYC_TIMING_STATE, async () =>
            {
                if (!await manager.SingleStAutoManager.CycTimingStart())
                {
                    await manager.Handle(MonitorEvent.EVENT_FINISH_TOTAL_MEASURE);
                }
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Prepares the instrument before incline collection by filling in a missing instrument ID
        /// and name, then raises OnStartCollectionInclineInfo. It returns without raising the event
        /// when there is no instrument, when a query gives up, or when the run token is cancelled.
        /// </summary>
        protected async Task initialTs()
        {
            TSComunicationManager ts = manager.SingleStAutoManager.GetTs();
            if (ts == null)
            {
                return;
            }
            // Each query runs only while its value is still empty, so a call where both are
            // already known goes straight to the event.
            if (string.IsNullOrEmpty(ts.InstrumentID))
            {
                if (!await QueryInstrumentInfo(() => ts.GetInstrumentIDAsync(10000)))
                {
                    return;
                }
            }
            if (string.IsNullOrEmpty(ts.TsName))
            {
                if (!await QueryInstrumentInfo(() => ts.GetInstrumentNameAsync(10000)))
                {
                    return;
                }
            }
            // Checked again because QueryInstrumentInfo's loop ends with true once the token is
            // cancelled, and when both values are already known no query ran at all.
            if (manager.SingleStAutoManager.RunningToken.IsCancellationRequested)
            {
                return;
            }
            await manager.Handle(MonitorEvent.OnStartCollectionInclineInfo).ConfigureAwait(false);
        }

        /// <summary>
        /// 反复查询仪器信息直到成功，被外部取消时返回false
        /// </summary>
        private async Task<bool> QueryInstrumentInfo(Func<CancelableOperation<TSExecuteResult<string>>> createOperation)
        {
            // Each pass builds a fresh operation bound to the run token, so a cancel also stops a
            // query in flight; the result's IsOutterCancel then leads to false.
            while (!manager.SingleStAutoManager.RunningToken.IsCancellationRequested)
            {
                TSExecuteResult<string> res;
                // The using block disposes the operation before its result is examined; every
                // retry creates a new one.
                using (CancelableOperation<TSExecuteResult<string>> opt = createOperation().WithToken(manager.SingleStAutoManager.RunningToken))
                {
                    res = await opt.Start();
                }
                if (res.IsOutterCancel)
                {
                    return false;
                }
                if (res.IsSuccess)
                {
                    return true;
                }
                // Failed but not cancelled: wait 1000 ms and try again, so an instrument that
                // first answers on the third attempt adds about two seconds of delay. A cancel
                // during the delay makes Task.Delay throw, which ends the method with false.
                try
                {
                    await Task.Delay(1000, manager.SingleStAutoManager.RunningToken);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 当仪器多次没响应，处于重启时关机状态
    /// </summary>
    [Description("当仪器多次没响应，处于重启时关机状态")]
    public class PoffWhileNoResponeState : BaseState, IState
    {
        /// <summary>
        /// Entered while the instrument is kept off after repeated non-response. A power-off timing
        /// runs in this state, and every exit except the power-on path cancels it first.
        /// </summary>
        public PoffWhileNoResponeState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description =FormatHelper.GetWord("PoweroffWhileTSNoResponseState");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                // Timer fired: power the instrument off for the no-response case and stay in this
                // state until Monitor_stop_tsTiming arrives.
                case MonitorEvent.Monitor_TimingToGo:
                    manager.Log($"{Description} : {FormatHelper.GetWord("LongTimeNoDataReceive")}...", LogType.Info);
                    await manager.SingleStAutoManager.PoffWhileInstrumentNoRespone();
                    return CommonExecuteResult.Success;
                // The operator accepted the error, so the cycle is abandoned with args as the
                // message; args is null when the event came through the one-argument Handle.
                case MonitorEvent.ErrorFeedBack_Accept:
                    manager.SingleStAutoManager.CancelPoffWhileNoResponseTiming();
                    await AbandonCurrentCyc(action,args as string);
                    return CommonExecuteResult.Success;
                case MonitorEvent.Monitor_GivingUp:
                    manager.SingleStAutoManager.CancelPoffWhileNoResponseTiming();
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                case MonitorEvent.Monitor_stop_tsTiming:
                    // The off period is over: switch to PoonWhileNoResponeState and power the
                    // instrument back on as the transition action.
                    Invoke(new PoonWhileNoResponeState(manager),async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PowerOffTimeHasEndedReStartTS")}...", LogType.Info);
                        await manager.SingleStAutoManager.PoonWhileInstrumentNoResponse();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.MasterTaskState_Request:
                    manager.SingleStAutoManager.CancelPoffWhileNoResponseTiming();
                    manager.Log($"{Description} : {FormatHelper.GetWord("PauseByHigherGrandTask")}", LogType.Info);
                    // This state is handed over as the one to return to when the higher-level task
                    // ends.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                    });
                    return CommonExecuteResult.Success;
                // Stop ends the whole task; Close is told whether the instrument is shared.
                case MonitorEvent.OperatorCMD_Stop:
                    manager.SingleStAutoManager.CancelPoffWhileNoResponseTiming();
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
    /// 当全站仪连接断开时，等待通讯恢复的暂停状态
    /// </summary>
    [Description("当全站仪连接断开时")]
    public class PauseOnMeasureByTsBreakState : BaseState, IState
    {
        /// <summary>
        /// Waits for the connection to return. The operator's and the team master's continue
        /// requests both resume measuring with Goon(true), while a reported success or give-up
        /// moves on to the next cycle.
        /// </summary>
        public PauseOnMeasureByTsBreakState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("WaitingForCommunicationRecoveryState");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.Monitor_GivingUp:
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                case MonitorEvent.ErrorFeedBack_Accept:
                    await AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;
                case MonitorEvent.Monitor_Succeed:
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Goon:
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("CommunicationRecovery")},{FormatHelper.GetWord("ContinueMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.TeamMasterAsk_Goon:
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("CommunicationRecovery")},{FormatHelper.GetWord("ContinueMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Pause:
                    // The user pause takes over from the link pause, and pausing the instrument is
                    // the transition action.
                    Invoke(new PauseByUserState(manager), () =>
                    {
                        manager.SingleStAutoManager.Pause();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Stop:
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.MasterTaskState_Request:
                    // Passes itself as the previous state. PauseByMasterState only tests for cycle
                    // timing and user pause, so when the higher-level task ends this station
                    // resumes measuring or starts a new cycle.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByHigherGrandTask")}", LogType.Info);
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
    /// 正在处于暂停
    /// </summary>
    [Description("正在处于暂停")]
    public class PauseSecondsOnMeasureState : BaseState, IState
    {
        /// <summary>
        /// A timed pause during measurement. Every event handled below first calls
        /// StopWaitForAWhile, so the pending wait is ended before any transition; unhandled events
        /// leave the wait running.
        /// </summary>
        public PauseSecondsOnMeasureState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PauseSecondsWhileMeasureState");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.Monitor_TimingToGo:
                    // Monitor_TimingToGo arrives once, when the wait started with the pause has
                    // passed (ReSearchInterval seconds, or the shorter wait after a skipped point).
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(manager.MEASURE_STATE,async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("LongTimeNoDataReceive")},{FormatHelper.GetWord("EndPauseAndContinueMeasure")}...", LogType.Info);
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                // A hang-up timeout ends the pause the same way as the timer, with a different log
                // line.
                case MonitorEvent.Monitor_HangUpTimeOut:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("EndPauseAndContinueMeasure")}...", LogType.Info);
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Goon:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("CommunicationRecoveryAndContinueMeasure")}...", LogType.Info);
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                // Losing the link or the instrument falling silent during the pause hands over to
                // PauseOnMeasureByTsBreakState, which then waits for a continue request from the
                // operator or the team master.
                case MonitorEvent.Monitor_TsDisConnect:
                case MonitorEvent.MonitorException_InstrumentNoRespone:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(new PauseOnMeasureByTsBreakState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByConnectionInterrupted")}...", LogType.Info);
                        manager.SingleStAutoManager.Pause();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.ErrorFeedBack_Accept:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    await AbandonCurrentCyc(action,args as string);
                    return CommonExecuteResult.Success;
                case MonitorEvent.Monitor_GivingUp:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Pause:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(new PauseByUserState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByUser")}...", LogType.Info);
                        manager.SingleStAutoManager.Pause();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.MasterTaskState_Request:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    // Unlike the no-response power-off state, this case also pauses the instrument
                    // before the higher-level task takes it.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByHigherGrandTask")}", LogType.Info);
                        manager.SingleStAutoManager.Pause();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Stop:
                    manager.SingleStAutoManager.StopWaitForAWhile();
                    Invoke(manager.FINISH_MS_STATE,async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }


    /// <summary>
    /// 当正在测量耗时操作(如设置概略坐标)时，该类负责处理结束或暂停操作
    /// </summary>
    [Description("执行耗时操作，必须注意耗时操作的状态切换，只能够通过Execute.FinishExecuteTimeConsumingOperation")]
    public class ExecuteTimeConsumingOperationState : BaseState, IState
    {
        /// <summary>
        /// State to return to when the operation ends; it is also passed on as the resume target if
        /// a higher-level task interrupts.
        /// </summary>
        readonly IState LastState;
        public ExecuteTimeConsumingOperationState(SingleStStateManager manager, IState lastState) : base(manager)
        {
            // Marked as not a TS working state while the long operation runs, unlike the other
            // states here.
            IsTsWorkingState = false;
            LastState = lastState;
            Description = FormatHelper.GetWord("ExecutingTimeConsumingOperations");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.MasterTaskState_Request:
                    // LastState, not this state, is handed on, so the long operation is not
                    // resumed after the higher-level task; PauseByMasterState decides from
                    // LastState instead.
                    Invoke(new PauseByMasterState(manager, LastState), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(FormatHelper.GetWord("Higher_level_tasks_need_to_be_executed_this_task_is_paused_format",Description), LogType.Info);
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.Monitor_FinishTimeConsumingWork:
                    manager.Log($"{Description} : {FormatHelper.GetWord("FinishTimeConsumingOperations")}", LogType.Info);
                    // Return to the saved state with an empty action, so only the state changes.
                    this.Invoke(LastState, () =>
                    {
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Stop:
                    Invoke(manager.FINISH_MS_STATE,async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}", LogType.Info);
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
    /// 当更高一级的任务需要运行时，仪器要被占用，当前任务被迫暂停的状态
    /// </summary>
    [Description("当更高一级的任务需要运行时，仪器要被占用，当前任务被迫暂停的状态")]
    public class PauseByMasterState : BaseState, IState
    {
        /// <summary>
        /// State that was active when the higher-level task took the instrument; it drives the
        /// choice of resume path.
        /// </summary>
        readonly IState LastState;
        public PauseByMasterState(SingleStStateManager manager, IState lastState) : base(manager)
        {
            IsTsWorkingState = true;
            LastState = lastState;
            Description =FormatHelper.GetWord("DuringTheExecutionOfAdvancedTasks");
        }

        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                // Checks run in this order: back to cycle timing if time is left, back to a user
                // pause, a new cycle if the current one has run too long, otherwise resume
                // measuring.
                case MonitorEvent.MonitorResult_MasterTaskStateEnd:
                    //主任务结束
                    if (LastState is CycTimingState)
                    {
                        // Applies only while seconds remain before the next cycle; at zero or
                        // below it falls through to the checks below.
                        if (manager.SingleStAutoManager.GetSecondsToNewCycStart() > 0)
                        {
                            this.Invoke(LastState, async () =>
                            {
                                manager.Log(FormatHelper.GetWord("StartContinueWaitCycleFormat", Description), LogType.Info);
                                await manager.SlaveGoonMeasure();
                            });
                            return CommonExecuteResult.Success;
                        }
                    }
                    if (LastState is PauseByUserState)
                    {
                        // A fresh PauseByUserState with an empty action: the user's pause stays in
                        // force and the instrument is not restarted.
                        Invoke(new PauseByUserState(manager),() =>
                        {
                        });
                        return CommonExecuteResult.Success;
                    }
                    //判断前一状态是否已经超时
                    if(manager.SingleStAutoManager.IsRestrictCycTime
                        && manager.SingleStAutoManager.OrglDataBuffCount>0
                        && (DateTime.Now- manager.SingleStAutoManager.GetFirstDataTime).TotalMinutes > 2*manager.SingleStAutoManager.RestrictCycTime)
                    {
                        //如果启动下一周期成功则切换到时间等待状态
                        Invoke(manager.CYC_TIMING_STATE, async () =>
                         {
                             // Same path as MeasureNextCyc, but it also logs the reason once the
                             // new cycle timing has started.
                             if (!await manager.SingleStAutoManager.CycTimingStart())
                             {
                                 await manager.Handle(MonitorEvent.EVENT_FINISH_TOTAL_MEASURE);
                             }
                             else
                             {
                                 manager.Log(FormatHelper.GetWord("The_current_cycle_measurement_time_is_too_long_start_measuring_the_next_cycle_format", Description), LogType.Info);
                             }
                         });
                        return CommonExecuteResult.Success;

                    }
                    // Default resume: restart the cycle time limit timer, then measure again with
                    // Measure() rather than Goon.
                    Invoke(manager.MEASURE_STATE,async () =>
                    {
                        manager.SingleStAutoManager.ResumeRestrictCycTimmer();
                        manager.Log(FormatHelper.GetWord("Restore_measurement_format", Description), LogType.Info);
                        await manager.SingleStAutoManager.Measure();
                    });
                    return CommonExecuteResult.Success;
                case MonitorEvent.ErrorFeedBack_Accept:
                    // An accepted error during the higher-level task abandons the cycle here too,
                    // without waiting for that task to end.
                    await AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;
                case MonitorEvent.OperatorCMD_Stop:
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(FormatHelper.GetWord("MeasureStopFormat", Description), LogType.Info);
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }
}

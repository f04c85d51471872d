/*
 * Five states of a per-station measuring state machine, plus a lookup from events to text. Each
 * state's Handle switches on a MonitorEvent. It logs through manager.Log using phrases from
 * FormatHelper.GetWord and drives work on manager.SingleStAutoManager. To change state it hands
 * Invoke the next state and a callback to run, and events a state does not list go to the base
 * DefaultProcess. The three states that set IsTsWorkingState each own one pending operation, and
 * each branch that passes a next state to Invoke, or starts or abandons a cycle, cancels that
 * operation first. CycTimingState waits for a cycle to start, and FinishMeasureState answers
 * events after the run has ended.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
	/// 当仪器无响应时，处于关机，重启的状态
	/// </summary>
    [System.ComponentModel.Description("当仪器无响应时，处于关机，重启的状态")]
    public class PoonWhileNoResponeState : BaseState, IState
    {
        /// <summary>
        /// The manager passed in is used by every branch below for logging, for the
        /// SingleStAutoManager calls and for shared states such as FINISH_MS_STATE.
        /// </summary>
        public PoonWhileNoResponeState(SingleStStateManager manager) : base(manager)
        {
            // Marked as a state in which the instrument is in use, unlike CycTimingState and
            // FinishMeasureState, which set this to false.
            IsTsWorkingState = true;
            // Each log line written by this state starts with this text.
            Description = FormatHelper.GetWord("PowerOnWhileTSNoResponeState");
        }

        /// <summary>
        /// Losing communication only cancels the pending restart. Any event showing the link or the
        /// cycle timer is alive runs the restart again. Start, abandon, pause, permission and
        /// completion events cancel the restart and leave the state.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                // Both loss events cancel the pending restart and pass no next state, so the next
                // heartbeat success, handled here, can start the restart again.
                case MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE:
                case MonitorEvent.EVENT_HEART_BEAT_FAIL:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted") + "，" + FormatHelper.GetWord("WaitingForCommunicationRecovery") + "...");
                    manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                    return CommonExecuteResult.Success;
                // The restart is awaited, so Handle returns only after
                // PoonWhileInstrumentNoResponse has finished.
                case MonitorEvent.EVENT_HEART_BEAT_SUCCESS:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted") + "，" + FormatHelper.GetWord("ContinueToRestartTS") + "...");
                    await manager.SingleStAutoManager.PoonWhileInstrumentNoResponse();
                    return CommonExecuteResult.Success;
                // A finished heartbeat test ending in a safe power-off is treated like a heartbeat
                // success: the restart is run again.
                case MonitorEvent.EVENT_HEART_BEAT_COMPLETE_SAFE_POFF:
                    manager.Log(Description + " : " + FormatHelper.GetWord("HeartBeatTestComplete") + "，" + FormatHelper.GetWord("ContinueToRestartTS") + "...");
                    await manager.SingleStAutoManager.PoonWhileInstrumentNoResponse();
                    return CommonExecuteResult.Success;
                // A cycle timer tick in this state is logged as a long time without data, and the
                // restart is retried.
                case MonitorEvent.EVENT_CYC_TIMING:
                    manager.Log(Description + " : " + FormatHelper.GetWord("LongTimeNoDataReceive") + "，" + FormatHelper.GetWord("ContinueToRestartTS") + "...");
                    await manager.SingleStAutoManager.PoonWhileInstrumentNoResponse();
                    return CommonExecuteResult.Success;
                // The pending restart is cancelled before the base MeasureNextCyc starts the next
                // cycle.
                case MonitorEvent.EVENT_START_MS:
                    manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                // The cast uses "as string", so args of any other type reach AbandonCurrentCyc as
                // null.
                case MonitorEvent.EVENT_ABANDON_CURRENT_CYC:
                    manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                    await AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;
                // PauseByMasterState is given this state instance as well as the manager. The
                // callback records the hang-up first and then writes the pause message.
                case MonitorEvent.EVENT_TASK_PAUSE_BY_HIGHER_GRAND_TASK:
                    {
                        manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                        Invoke(new PauseByMasterState(manager, this), () =>
                        {
                            manager.SingleStAutoManager.LogHangUp();
                            manager.Log(Description + " : " + FormatHelper.GetWord("PauseByHigherGrandTask"));
                        });
                        return CommonExecuteResult.Success;
                    }
                // All three events lead to PreparingGoonState, and the callback starts
                // PrepareGoon, the pending operation that PreparingGoonState cancels on each of
                // its own exits.
                case MonitorEvent.EVENT_PERMISSION_START:
                case MonitorEvent.EVENT_CONTINUE_BY_CLIENT:
                case MonitorEvent.EVENT_PERMISSION_CONTINUE:
                    manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                    Invoke(new PreparingGoonState(manager), () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishRestartTS") + "，" + FormatHelper.GetWord("ContinueMeasure") + "...");
                        manager.SingleStAutoManager.PrepareGoon();
                    });
                    return CommonExecuteResult.Success;
                // As on the other exits, the pending restart is cancelled on this path before
                // the state moves to the finished state.
                case MonitorEvent.EVENT_TASK_COMPLETE:
                    manager.SingleStAutoManager.CancelPoonWhileInstrumentNoResponse();
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                // Events not listed here go to the base DefaultProcess, and its result is returned
                // unchanged.
                default:
                    return await DefaultProcess(action);
            }
        }
    }


    /// <summary>
	/// 当仪器重启后，需要等待10s才能重新开始，等待状态
	/// </summary>
    [System.ComponentModel.Description("当仪器重启后，需要等待10s才能重新开始，等待状态")]
    public class PreparingGoonState : BaseState, IState
    {
        /// <summary>
        /// The pending operation this state owns is the one started by
        /// SingleStAutoManager.PrepareGoon when PoonWhileNoResponeState moves here.
        /// </summary>
        public PreparingGoonState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PreparingContinueToMeasureState");
        }

        /// <summary>
        /// Every listed branch first cancels PrepareGoon. Heartbeat success and the permission
        /// events then continue measuring, and the other events start or abandon a cycle, pause, or
        /// finish.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.EVENT_ABANDON_CURRENT_CYC:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    await AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;
                case MonitorEvent.EVENT_START_MS:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                // Unlike PoonWhileNoResponeState, losing the link here cancels the wait and starts
                // no restart; no next state is passed, and the state only logs.
                case MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE:
                case MonitorEvent.EVENT_HEART_BEAT_FAIL:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    return CommonExecuteResult.Success;
                // Heartbeat success goes straight to MEASURE_STATE and calls Goon(true), the same
                // work as the permission events below; only the log text differs.
                case MonitorEvent.EVENT_HEART_BEAT_SUCCESS:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationRecovery"));
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                // These events also resume measurement through MEASURE_STATE and Goon(true).
                case MonitorEvent.EVENT_PERMISSION_START:
                case MonitorEvent.EVENT_CONTINUE_BY_CLIENT:
                case MonitorEvent.EVENT_PERMISSION_CONTINUE:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("ContinueMeasure"));
                        await manager.SingleStAutoManager.Goon(true);
                    });
                    return CommonExecuteResult.Success;
                // The run ends: the callback logs, then closes SingleStAutoManager, passing
                // manager.IsTsShared.
                case MonitorEvent.EVENT_TASK_COMPLETE:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                // Same pause handling as in PoonWhileNoResponeState, with PrepareGoon cancelled in
                // place of the restart.
                case MonitorEvent.EVENT_TASK_PAUSE_BY_HIGHER_GRAND_TASK:
                    manager.SingleStAutoManager.CancelPrepareGoon();
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(Description + " : " + FormatHelper.GetWord("PauseByHigherGrandTask"));
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
    /// 仪器初始化，准备测量的状态
    /// </summary>
    public class PreparingMeasureState : BaseState, IState
    {
        /// <summary>
        /// Working state whose pending operation is the one cancelled by CancelPrepareMeasure.
        /// </summary>
        public PreparingMeasureState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PreparingMeasureState");
        }

        /// <summary>
        /// Each listed branch cancels the preparation before acting, so it does not stay pending
        /// after the state is left.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.EVENT_START_MS:
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    await MeasureNextCyc(action);
                    return CommonExecuteResult.Success;
                case MonitorEvent.EVENT_ABANDON_CURRENT_CYC:
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    await AbandonCurrentCyc(action, args as string);
                    return CommonExecuteResult.Success;
                // Losing the link cancels the preparation and passes no next state; only a log
                // line is written.
                case MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE:
                case MonitorEvent.EVENT_HEART_BEAT_FAIL:
                    manager.Log(Description + " : " + FormatHelper.GetWord("CommunicationInterrupted"));
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    return CommonExecuteResult.Success;
                // Four events start initialisation. Heartbeat success is one of them, and
                // EVENT_PERMISSION_INTIAL_TS is accepted here in place of the
                // EVENT_PERMISSION_START handled by the other working states. The callback awaits
                // the base initialTs.
                case MonitorEvent.EVENT_HEART_BEAT_SUCCESS:
                case MonitorEvent.EVENT_PERMISSION_INTIAL_TS:
                case MonitorEvent.EVENT_CONTINUE_BY_CLIENT:
                case MonitorEvent.EVENT_PERMISSION_CONTINUE:
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    Invoke(new InitialTsBeforeMeasureState(manager), async () =>
                    {
                        await initialTs();
                    });
                    return CommonExecuteResult.Success;
                // Completion closes SingleStAutoManager after logging, in the same way as the
                // other working states.
                case MonitorEvent.EVENT_TASK_COMPLETE:
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                // Pause by a higher task: PauseByMasterState receives this instance, and the
                // callback records the hang-up, then logs.
                case MonitorEvent.EVENT_TASK_PAUSE_BY_HIGHER_GRAND_TASK:
                    manager.SingleStAutoManager.CancelPrepareMeasure();
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log(Description + " : " + FormatHelper.GetWord("PauseByHigherGrandTask"));
                    });
                    return CommonExecuteResult.Success;
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
	/// 处于等待周期开始的状态，这是最开始，默认的状态
	/// </summary>
    [System.ComponentModel.Description("处于等待周期开始的状态，这是最开始，默认的状态")]
    public class CycTimingState : BaseState, IState
    {
        /// <summary>
        /// Not a working state, so IsTsWorkingState is false. No pending operation is cancelled in
        /// any of its branches.
        /// </summary>
        public CycTimingState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = false;
            Description = FormatHelper.GetWord("PeriodTimingState");
        }

        /// <summary>
        /// Timer ticks may start a cycle, and a power-off request may lower the telescope and power
        /// the instrument off. Start or result events restart cycle timing, a power-on request
        /// moves to TSPOON_BEFORE_START, and completion closes the run.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                case MonitorEvent.EVENT_CYC_TIMING:
                    // Only the first element of the tuple decides anything here; isReStart and
                    // spanStart are read but not used.
                    var (isEnableCycStart, isReStart, spanStart) = await manager.SingleStAutoManager.isEnableCycStart();
                    // When starting is not yet allowed, the tick does nothing and Success is still
                    // returned.
                    if (isEnableCycStart)
                    {
                        await manager.SingleStAutoManager.cycStartMeasure();
                    }
                    return CommonExecuteResult.Success;
                // The order differs from the working states: the pause message is logged before
                // LogHangUp is called.
                case MonitorEvent.EVENT_TASK_PAUSE_BY_HIGHER_GRAND_TASK:
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.Log(FormatHelper.GetWord("Higher_level_tasks_need_to_be_executed_this_task_is_paused_format", Description));
                        manager.SingleStAutoManager.LogHangUp();
                    });
                    return CommonExecuteResult.Success;
                // Before a task starts, a no-response event is only logged; no restart is
                // attempted.
                case MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE:
                    manager.Log(Description + " : " + FormatHelper.GetWord("TaskhasNotstartedYetCancelRebuildCommunication"));
                    return CommonExecuteResult.Success;
                // A power-off request is refused, with a log line, unless the higher task allows
                // power-off and the lower tasks permit it.
                case MonitorEvent.EVENT_ENABLE_POFF:
                    {
                        if (!manager.IsMasterAllowPoff() || !manager.IsSlaveEnablePoff())
                        {
                            manager.Log(FormatHelper.GetWord("Superior_or_subordinate_tasks_are_being_executed_without_shutting_down_format", Description));
                            return CommonExecuteResult.Success;
                        }
                        // The telescope is lowered only when more than 180 seconds remain before
                        // the next cycle. For example, 200 lowers it and exactly 180 does not.
                        // This is decided apart from whether power-off follows.
                        if (manager.SingleStAutoManager.GetSecondsToNewCycStart() > 180)
                        {                            
                            await manager.SingleStAutoManager.SetTelescopeDown();
                        }

                        // Power-off depends on a separate check; when it fails, the state only
                        // logs and keeps waiting for the cycle start.
                        if (manager.SingleStAutoManager.IsEnablePowerOffWhileCycTiming())
                        {
                            Invoke(new PoffBeforeCycTimingState(manager), async () =>
                            {
                                manager.Log(Description + " : " + FormatHelper.GetWord("SetTSPowerOff") + "...");
                                await manager.SingleStAutoManager.PowOffOnCycTiming();
                            });
                        }
                        else
                        {
                            manager.Log(Description + " : " + FormatHelper.GetWord("TSShutdownConditionIsNotReachedWaitForPeriodStart") + "...");
                        }
                        return CommonExecuteResult.Success;
                    }
                // Start, measurement result and start-measure events all restart cycle timing.
                // When CycTimingStart returns false, EVENT_FINISH_TOTAL_MEASURE goes back through
                // manager.Handle; if this state is still current, that reaches the finish branch
                // below.
                case MonitorEvent.EVENT_START:
                case MonitorEvent.EVENT_MEASURE_FAIL:
                case MonitorEvent.EVENT_MEASURE_FINISH:
                case MonitorEvent.EVENT_START_MS:
                    {
                        if (!await manager.SingleStAutoManager.CycTimingStart())
                        {
                            await manager.Handle(MonitorEvent.EVENT_FINISH_TOTAL_MEASURE);
                        }
                        return CommonExecuteResult.Success;
                    }
                // A power-on request moves to manager.TSPOON_BEFORE_START, and the callback calls
                // PowerOnBeforeCycStart(true).
                case MonitorEvent.EVENT_ENABLE_POON:
                    Invoke(manager.TSPOON_BEFORE_START, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("TimeForPeriodStartSetTSPowerOn") + "...");
                        await manager.SingleStAutoManager.PowerOnBeforeCycStart(true);
                    });
                    return CommonExecuteResult.Success;
                // Both a user-stopped task and a finished total measurement close
                // SingleStAutoManager, passing manager.IsTsShared.
                case MonitorEvent.EVENT_TASK_COMPLETE:
                case MonitorEvent.EVENT_FINISH_TOTAL_MEASURE:
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log(Description + " : " + FormatHelper.GetWord("FinishTotalMeasure"));
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    return CommonExecuteResult.Success;
                // Convert.ToInt32 turns null args into 0 and throws FormatException for a
                // non-numeric string. The log line is written only when InsertTimeTask returns
                // true.
                case MonitorEvent.EVENT_INSERT_TIME_TASK:
                    {
                        if (manager.SingleStAutoManager.InsertTimeTask(Convert.ToInt32(args)))
                        {
                            manager.Log(Description + " : " + StateDecription.GetDescription(action) + " ");
                        }
                        return CommonExecuteResult.Success;
                    }
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
	/// 结束测量状态
	/// </summary>
    [System.ComponentModel.Description("结束测量状态")]
    public class FinishMeasureState : BaseState, IState
    {
        /// <summary>
        /// Final state with IsTsWorkingState false. Events it does not list go to the base
        /// DefaultProcess.
        /// </summary>
        public FinishMeasureState(SingleStStateManager manager) : base(manager)
        {
            IsTsWorkingState = false;
            Description = FormatHelper.GetWord("MeasurementHasFinished");
        }

        /// <summary>
        /// Only two events get their own handling here.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            switch (action)
            {
                // The telescope is lowered only when both power-off checks pass. Unlike
                // CycTimingState, there is no 180-second check.
                case MonitorEvent.EVENT_FINISH_TOTAL_MEASURE:
                    {
                        if (manager.IsMasterAllowPoff() && manager.IsSlaveEnablePoff())
                        {
                            await manager.SingleStAutoManager.SetTelescopeDown();
                        }
                        return CommonExecuteResult.Success;
                    }
                // Cycle timer ticks after the end only log that measurement has finished.
                case MonitorEvent.EVENT_CYC_TIMING:
                    {
                        manager.Log(FormatHelper.GetWord("MeasurementHasFinished"));
                        return CommonExecuteResult.Success;
                    }
                default:
                    return await DefaultProcess(action);
            }
        }
    }

    /// <summary>
    /// Maps events to localized text; StateDecription is used above for the log line after an
    /// inserted time task.
    /// </summary>
    public static class StateDecription
    {
        /// <summary>
        /// One switch looks up the phrase key for each listed event. Any event without a case falls
        /// through to string.Empty, so callers get empty text and no exception.
        /// </summary>
        public static string GetDescription(MonitorEvent execute)
        {
            switch (execute)
            {
                case MonitorEvent.EVENT_START: return FormatHelper.GetWord("PeriodStart");
                case MonitorEvent.EVENT_ENABLE_POFF: return FormatHelper.GetWord("StartPeriodTiming");
                case MonitorEvent.EVENT_MEASURE_FAIL: return FormatHelper.GetWord("PeriodMeasureFail");
                case MonitorEvent.EVENT_MEASURE_FINISH: return FormatHelper.GetWord("PeriodFinishMeasure");
                case MonitorEvent.EVENT_START_MS: return FormatHelper.GetWord("PeriodMeasureTimeTooLong");
                case MonitorEvent.EVENT_HEART_BEAT_COMPLETE_SAFE_POFF: return FormatHelper.GetWord("HeartBeatTestComplete");
                case MonitorEvent.EVENT_INSTRUMENT_NO_RESPONSE: return FormatHelper.GetWord("TSReBuildConnection");
                case MonitorEvent.EVENT_TASK_PAUSE_BY_CLIENT: return FormatHelper.GetWord("PauseByUser");
                case MonitorEvent.EVENT_TASK_PAUSE_BY_TARGET_NOT_READY: return FormatHelper.GetWord("PauseByTargetBlocked");
                case MonitorEvent.EVENT_TASK_PAUSE_BY_HIGHER_GRAND_TASK: return FormatHelper.GetWord("PauseByHigherGrandTask");
                case MonitorEvent.EVENT_TASK_COMPLETE: return FormatHelper.GetWord("TaskHasStopedByUser");
                case MonitorEvent.EVENT_ENABLE_POON: return FormatHelper.GetWord("TSPowerOnBeforePeriodStart");
                case MonitorEvent.EVENT_HEART_BEAT_SUCCESS: return FormatHelper.GetWord("TSCommunicationRecovery");
                case MonitorEvent.EVENT_HEART_BEAT_FAIL: return FormatHelper.GetWord("TSCommunicationInterrupted");
                // The cycle timer event uses the same phrase that PoonWhileNoResponeState logs
                // when a tick arrives during a restart.
                case MonitorEvent.EVENT_CYC_TIMING: return FormatHelper.GetWord("LongTimeNoDataReceive");
                case MonitorEvent.EVENT_PERMISSION_START: return FormatHelper.GetWord("StartMeasure");
                case MonitorEvent.EVENT_PERMISSION_INTIAL_TS: return FormatHelper.GetWord("FinishPrepareMeasure");
                case MonitorEvent.EVENT_PERMISSION_TEMPERATURE_AND_PRESSURE_SET: return FormatHelper.GetWord("FinishSetTemperatureAndPressure");
                case MonitorEvent.EVENT_PERMISSION_GET_VOICE: return FormatHelper.GetWord("FinishGetWindSpeed");
                case MonitorEvent.EVENT_CONTINUE_BY_CLIENT: return FormatHelper.GetWord("ContinueMeasureByUser");
                case MonitorEvent.EVENT_CONTINUE_BY_HIGHER_GRAND_TASK: return FormatHelper.GetWord("ContinueMeasureByHigherGrandTask");
                case MonitorEvent.EVENT_PERMISSION_CONTINUE: return FormatHelper.GetWord("ContinueMeasure");
                case MonitorEvent.EVENT_ONE_TARGET_MEASURE_FAIL_AND_NOT_OVER_TIME: return FormatHelper.GetWord("OneTargetMeasureFailAndNotOverTime");
                case MonitorEvent.EVENT_WAIT_SECONDS_FINISH: return FormatHelper.GetWord("WaitForSecondsFinish");
                case MonitorEvent.EVENT_NO_RESPONE_OVER_NORMAL_TIME: return FormatHelper.GetWord("TSNoResponseTooMuchTime");
                case MonitorEvent.EVENT_TS_NO_RESPONSE: return FormatHelper.GetWord("TSNoResponse");
                case MonitorEvent.EVENT_POWERON_TIMEOUT_BY_NO_RESPONSE: return FormatHelper.GetWord("PowerOffTimeExpireWhileTSRespone");
                case MonitorEvent.EVENT_FINISH_TOTAL_MEASURE: return FormatHelper.GetWord("FinishTotalMeasure");
                case MonitorEvent.EVENT_EXCUTE_HOUR_TASK: return FormatHelper.GetWord("ExecuteTimeConsumingOperations");
                case MonitorEvent.EVENT_HOUR_TASK_COMPLETE: return FormatHelper.GetWord("FinishTimeConsumingOperations");
                case MonitorEvent.EVENT_INSERT_TIME_TASK: return FormatHelper.GetWord("InsertTimeTask");
                case MonitorEvent.EVENT_ABANDON_CURRENT_CYC: return FormatHelper.GetWord("AbandonCurrentPeriod");
                case MonitorEvent.EVENT_POFF_BEFORE_CYC_TIMMING_FINISH: return FormatHelper.GetWord("FinishPoweroffBeforePeriodTimming");
                case MonitorEvent.EVENT_POFF_ON_ABANDON_CYC: return FormatHelper.GetWord("FinishPoweroffOnAbandonPeriod");
                case MonitorEvent.EVENT_AUTO_PAUSE_WHEN_REFLECTLESS_OR_TAPE_OFF: return FormatHelper.GetWord("AutoPauseWhileReflectlessOrTape");
                case MonitorEvent.EVENT_PERMISSION_GET_INCLINE: return FormatHelper.GetWord("FinishGetInCline");
                case MonitorEvent.EVENT_ONE_TARGET_MEASURE_FAIL_AND_NOT_OVER_TIMES: return FormatHelper.GetWord("HardWareNotIgnorableUnProcessableError");
                case MonitorEvent.EVENT_ALL_TARGET_MEASURE_FAIL_AND_NOT_OVER_TIME: return FormatHelper.GetWord("OneDirMeasureErrorOverTime");
                case MonitorEvent.EVENT_TASK_INITIAL_TS_SUCCESS: return FormatHelper.GetWord("InitialTsSuccess");
            }
            // Reached for every event not listed above.
            return string.Empty;
        }
    }
}

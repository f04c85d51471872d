/*
 * Runs one task's measurement as a state machine. SingleStStateManager holds the current state and
 * passes each monitor event to it. MeasureState and PauseByUserState choose, per event, the next
 * state and the work to run on the SingleStAutoManager. The manager's StateInvoke changes the
 * state under stateLocker only when the current state has the expected type, then raises change
 * notices and runs the entry action outside the lock. The manager routes three events itself,
 * ahead of or instead of the current state: finishing the total measure, the end of cycle timing
 * and the start of cycle timing. Managers can be chained as master and slave, and a master pauses
 * and resumes its slave chain around cycle timing so that slaves stop operating the shared
 * instrument.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.CMD;
using DeformationMonitoring = TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// Handles events while the instrument is measuring. Abnormal instrument events and pause
    /// requests move to a pause state. Results and resume events keep this state and carry on
    /// measuring.
    /// </summary>
    [Description("处于正常测的状态")]
    public class MeasureState : BaseState, IState
    {
        /// <summary>
        /// Marks this as a state in which the instrument works, which the manager's IsTsWorking
        /// reports.
        /// </summary>
        public MeasureState(SingleStStateManager manager) : base(manager)
        {
            base.IsTsWorkingState = true;
            Description = FormatHelper.GetWord("MeasurementState");
        }
        /// <summary>
        /// Each case passes Invoke the next state and the work to run on entering it; cases without
        /// Invoke stay in this state. Every handled case returns Success without looking at what
        /// Invoke did, and only unhandled events return DefaultProcess's result.
        /// </summary>
        public override async Task<CommonExecuteResult> Handle(DeformationMonitoring.MonitorEvent action, object args)
        {
            switch (action)
            {
                case DeformationMonitoring.MonitorEvent.OnTsHeartBeatTestComplete:
                    // Stays in this state and restarts measuring on the auto manager once the
                    // heartbeat check has completed.
                    manager.Log($"{Description} : {FormatHelper.GetWord("HeartBeatTestComplete")},{FormatHelper.GetWord("ContinueMeasure")}");
                    await manager.SingleStAutoManager.Measure();
                    break;
                case DeformationMonitoring.MonitorEvent.OnTsNoResponesForALongTimeAndPauseForSeconds:

                    // Moves to the seconds-pause state and stops instrument work with the default
                    // wait.
                    Invoke(new PauseSecondsOnMeasureState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("TSNoResponse")}");
                        manager.SingleStAutoManager.TsStopActionStartWaitForAWhile();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnTsNoResponesForALongTimeAndPauseForPowerOffAndOn:
                    // The setting chooses between power cycling the instrument through
                    // PoffWhileNoResponeState and the same seconds pause used for the previous
                    // event.
                    if (manager.SingleStAutoManager.GetTMOSSetting().RestartCycAndInstruWhileNoResponse)
                    {
                        Invoke(new PoffWhileNoResponeState(manager), async () =>
                        {
                            manager.Log($"{Description} : {FormatHelper.GetWord("TSNoResponesForALongTimeAndReStartTS")}");
                            await manager.SingleStAutoManager.PoffWhileInstrumentNoRespone();
                        });
                    }
                    else
                    {
                        Invoke(new PauseSecondsOnMeasureState(manager), () =>
                        {
                            manager.Log($"{Description} : {FormatHelper.GetWord("TSNoResponesForALongTimeAndPauseForSeconds")}");
                            manager.SingleStAutoManager.TsStopActionStartWaitForAWhile();
                        });
                    }

                    break;
                case DeformationMonitoring.MonitorEvent.OnTsSingleDirectionOverRunOverTimesAndPause:
                    // Enters the pause that follows a skipped point and passes 3 to the wait call
                    // instead of using the default.
                    Invoke(new PauseSecondsAfterSkipPointWhileMeasureState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("SingleDirectionOverRunOverTimesAndPause")}");
                        manager.SingleStAutoManager.TsStopActionStartWaitForAWhile(3);
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnTsSingleDirectionOverRunAndPause:
                    Invoke(new PauseSecondsOnMeasureState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("SingleDirectionOverRunAndPause")}");
                        manager.SingleStAutoManager.TsStopActionStartWaitForAWhile();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnTsHardWareNotIgnorableUnProcessableError:
                    // A hardware error that cannot be ignored enters the abnormal-instrument
                    // pause, with the same wait argument of 3.
                    Invoke(new PauseSecondsOnTsAbnormal(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("HardWareNotIgnorableUnProcessableError")}");
                        manager.SingleStAutoManager.TsStopActionStartWaitForAWhile(3);
                    });
                    break;
                // Fail, success and wrong results, and a cycle over its time limit, all advance to
                // the next cycle in the same way. The outcome is handed through as the action.
                case DeformationMonitoring.MonitorEvent.OnStMsFail:
                case DeformationMonitoring.MonitorEvent.OnStMsSuccess:
                case DeformationMonitoring.MonitorEvent.OnStMsWrong:
                case DeformationMonitoring.MonitorEvent.EVENT_START_MS:
                    // The event itself is passed on, so MeasureNextCyc receives the outcome that
                    // ended the current cycle.
                    await MeasureNextCyc(action);
                    break;
                case DeformationMonitoring.MonitorEvent.OnStMsAbandon:
                    // args is read with "as string", so any other type, or no argument, arrives as
                    // null.
                    await AbandonCurrentCyc(action, args as string);
                    break;
                case DeformationMonitoring.MonitorEvent.WhileCommunciationRecovery:
                    manager.Log($"{Description} : {FormatHelper.GetWord("CommunicationRecovery")}");
                    await manager.SingleStAutoManager.Measure();
                    break;
                case DeformationMonitoring.MonitorEvent.OnTimeConsumingOperations:
                    manager.Log($"{Description} : {FormatHelper.GetWord("ExecuteTimeConsumingOperations")}...");
                    // Only the state changes here. The new state receives this one, and the entry
                    // action is empty.
                    Invoke(new ExecuteTimeConsumingOperationState(manager, this), () =>
                    {
                    });
                    break;
                // Both events resume by keeping this state and calling Measure again.
                case DeformationMonitoring.MonitorEvent.WhenCalledGoon:
                case DeformationMonitoring.MonitorEvent.OnResumeMeasure:
                    await manager.SingleStAutoManager.Measure();
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByMeasureTaskMaster:
                    // Logs the hang-up and pauses the auto manager. PauseByMasterState receives
                    // this state as its second argument.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByHigherGrandTask")}");
                        manager.SingleStAutoManager.Pause();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByOtherTask:
                // A pause from another task or a colliding group, like a blocked target below,
                // lands in PauseByUserState. All three therefore resume through that state's
                // OnContine or WhenCalledGoon handling.
                case DeformationMonitoring.MonitorEvent.OnCollidingGroup:
                    Invoke(new PauseByUserState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByUser")}");
                        manager.SingleStAutoManager.Pause();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByTargetBlocked:
                    Invoke(new PauseByUserState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByTargetBlocked")}");
                        manager.SingleStAutoManager.Pause();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByTsBreak:
                case DeformationMonitoring.MonitorEvent.OnWhileTsConnectionFail:
                    // A broken or failed instrument connection pauses in its own state rather than
                    // the user pause.
                    Invoke(new PauseOnMeasureByTsBreakState(manager), () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByConnectionInterrupted")}");
                        manager.SingleStAutoManager.Pause();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnTsNoResponesForALongTimeAndWait:
                    // Pauses only when the time since the last instrument action exceeds
                    // ReceiveTimeOut, read as seconds. Example: with ReceiveTimeOut 30, a last
                    // action 45 s ago pauses, while one 10 s ago only logs and stays measuring.
                    if ((DateTime.Now - manager.SingleStAutoManager.LastTsActionTime).TotalSeconds > manager.SingleStAutoManager.GetInstrument().ReceiveTimeOut)
                    {
                        Invoke(new PauseSecondsOnMeasureState(manager), () =>
                        {
                            manager.Log($"{Description} : {FormatHelper.GetWord("TSNoResponesForALongTimeAndPauseForSeconds")}");
                            manager.SingleStAutoManager.TsStopActionStartWaitForAWhile();
                        });
                    }
                    else
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("TSNoResponesForALongTimeAndWait")}");
                    }
                    break;
                case DeformationMonitoring.MonitorEvent.OnNotifyStateManagerDispouse:
                    // Moves to the manager's shared FINISH_MS_STATE and closes the auto manager,
                    // telling it whether the instrument is shared with a master or slave.
                    Invoke(manager.FINISH_MS_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}");
                        await manager.SingleStAutoManager.Close(manager.IsTsShared);
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnStMsImpossible:
                    // Moves to the user-pause state without logging and without calling Pause.
                    Invoke(new PauseByUserState(manager), () =>
                    {
                    });
                    break;

                default:
                    return await DefaultProcess(action);
            }

            return CommonExecuteResult.Success;
        }
    }

    /// <summary>
    /// Waits while the instrument is not working. Continue, goon, pause, finish and abandon events
    /// are handled here, and all others go to DefaultProcess.
    /// </summary>
    [Description("被用户手动点击暂停时的状态")]
    public class PauseByUserState : BaseState, IState
    {
        public PauseByUserState(SingleStStateManager manager) : base(manager)
        {
            // False makes IsTsWorking report false while this state is current.
            base.IsTsWorkingState = false;
            Description = FormatHelper.GetWord("PauseByUserState");
        }

        public override async Task<CommonExecuteResult> Handle(DeformationMonitoring.MonitorEvent action, object args)
        {
            switch (action)
            {
                case DeformationMonitoring.MonitorEvent.OnContine:
                    // OnContine resumes through GoonByUser, while WhenCalledGoon below resumes
                    // through Measure. Both return to the shared MEASURE_STATE instance.
                    Invoke(manager.MEASURE_STATE, async () =>
                   {
                       manager.Log($"{Description} : {FormatHelper.GetWord("ContinueMeasure")}");
                       await manager.SingleStAutoManager.GoonByUser();
                   });
                    break;
                case DeformationMonitoring.MonitorEvent.WhenCalledGoon:
                    Invoke(manager.MEASURE_STATE, async () =>
                    {
                        manager.Log($"{Description} : {FormatHelper.GetWord("ContinueMeasure")}");
                        await manager.SingleStAutoManager.Measure();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByOtherTask:
                    // A repeated pause replaces this state with a fresh PauseByUserState and calls
                    // Pause again.
                    Invoke(new PauseByUserState(manager), () =>
                    {
                        manager.SingleStAutoManager.Pause();
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnPauseByMeasureTaskMaster:
                    // Unlike the same event in MeasureState, this path makes no Pause call; it
                    // only logs the hang-up.
                    Invoke(new PauseByMasterState(manager, this), () =>
                    {
                        manager.SingleStAutoManager.LogHangUp();
                        manager.Log($"{Description} : {FormatHelper.GetWord("PauseByHigherGrandTask")}");
                    });
                    break;
                case DeformationMonitoring.MonitorEvent.OnNotifyStateManagerDispouse:
                    Invoke(manager.FINISH_MS_STATE, async () =>
                   {
                       manager.Log($"{Description} : {FormatHelper.GetWord("FinishTotalMeasure")}");
                       await manager.SingleStAutoManager.Close(manager.IsTsShared);
                   });
                    break;
                case DeformationMonitoring.MonitorEvent.OnStMsAbandon:
                    // Abandoning is handled without a state change, with the same string reading
                    // of args as in MeasureState.
                    await AbandonCurrentCyc(action, args as string);
                    break;
                default:
                    return await DefaultProcess(action);
            }

            return CommonExecuteResult.Success;
        }
    }

    /// <summary>
    /// 测量状态管理器
    /// </summary>
    public class SingleStStateManager : IMsOperator, ISingleStStateManager, DeformationMonitoring.IMonitorEventHandler, INotifyPropertyChanged
    {
        #region log和状态机构造

        /// <summary>
        /// Does the instrument work. The constructor links it back to this manager.
        /// </summary>
        public readonly SingleStAutoManager SingleStAutoManager;
        /// <summary>
        /// Created in the constructor and handed to the auto manager through SetLogger, so both
        /// write through the same logger.
        /// </summary>
        public DeformationMonitoring.IMsLogger MsLogger { get; private set; }

        /// <summary>
        /// 本对象打印的日志
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="logType"></param>
        internal void Log(string msg, DeformationMonitoring.LogType logType = DeformationMonitoring.LogType.NORMAL)
        {
            // Appends the timestamp directly after the message with no separator. "/" in the
            // format is the current culture's date separator.
            MsLogger.WriteLogger($"{msg}{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}", logType);
        }

        /// <summary>
        /// 状态机构件过程
        /// </summary>
        protected virtual void InitialStates()
        {
            // Creates the shared state instances. The constructor must run this before it picks
            // CYC_TIMING_STATE as the start state. Because it is virtual and called from the
            // constructor, an override runs before a derived class's constructor body.
            CYC_TIMING_STATE = new CycTimingState(this);
            TSPOON_BEFORE_START = new PoonAfterCycTimingFinishState(this);
            FINISH_MS_STATE = new FinishMeasureState(this);
            MEASURE_STATE = new MeasureState(this);
        }

        /// <summary>
        /// 状态锁
        /// </summary>
        private readonly object stateLocker = new object();
        /// <summary>
        /// Set once by Close. It is volatile so that IsClosed sees the latest value from any
        /// thread.
        /// </summary>
        private volatile bool isClose = false;
        /// <summary>
        /// Close cancels and then disposes this, which stops the one-second wait in
        /// handleCycTimingFinish.
        /// </summary>
        protected readonly System.Threading.CancellationTokenSource delaySource = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// The order matters: states must exist before currentState is set, and the auto manager
        /// must be linked before the logger is built from its task, project and instrument names.
        /// </summary>
        public SingleStStateManager(SingleStAutoManager singleStAutoManager)
        {
            InitialStates();
            SingleStAutoManager = singleStAutoManager;
            singleStAutoManager.SingleStStateManager = this;
            // Every manager starts in cycle timing, so IsEnableAddTempPeriod starts true and
            // IsCycRunning starts false.
            currentState = CYC_TIMING_STATE;
            MsLogger = new DeformationMonitoring.BaseMsLogger(singleStAutoManager.Task.TaskName, singleStAutoManager.CurrentProject.ProjectName, this, singleStAutoManager.TMOSTs.InstrumentName);
            singleStAutoManager.SetLogger(MsLogger);
        }

        #endregion

        #region 属性变更通知
        /// <summary>
        /// True only while cycle timing is current.
        /// </summary>
        public bool IsEnableAddTempPeriod => currentState is CycTimingState;


        /// <summary>
        /// 测量循环计时状态(状态一)
        /// 超时将开始穿透
        /// </summary>
        public CycTimingState CYC_TIMING_STATE { get; protected set; }

        /// <summary>
        /// 测量结束状态(状态二)
        /// 标识测量过程成功结束
        /// </summary>
        public FinishMeasureState FINISH_MS_STATE { get; protected set; }

        /// <summary>
        /// 测量循环计时结束并完成穿透的状态(状态三)
        /// 保存了该循环的观测数据
        /// </summary>
        public PoonAfterCycTimingFinishState TSPOON_BEFORE_START { get; protected set; }

        /// <summary>
        /// 正常测的状态(状态四)
        /// </summary>
        public MeasureState MEASURE_STATE { get; protected set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        public IState CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// 置为null将断开事件
        /// </summary>
        public event System.Action<SingleStStateManager> OnClosing;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsClosed
        {
            get { return isClose; }
        }

        /// <summary>
        /// 一个状态机对应了一个TaskThread，要覆盖时，直接调用该事件即可
        /// </summary>
        public Action<SingleStStateManager> OnReadySuccess { get; set; }

        /// <summary>
        /// Raises the IsEnableAddTempPeriod and CurrentState notices on a thread-pool task.
        /// Handlers therefore run off the caller's thread and may run after the new state's entry
        /// action has started.
        /// </summary>
        private Task notifyCurrentStateChange()
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnableAddTempPeriod"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentState"));
            });
        }

        public TMOSProject CurrentProject
        {
            get { return SingleStAutoManager.CurrentProject; }
        }

        public TMOSTask Task
        {
            get { return SingleStAutoManager.Task; }
        }

        #endregion 属性变更通知

        /// <summary>
        /// 一个任务观测一个通道，通道精度出现问题
        /// 注意异步调用
        /// </summary>
        public Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack { get; set; }

        /// <summary>
        /// 一个任务中，存在一个点，两个通道的重合读数相差太大，详情查阅数组字段ChQualityOverFlowPointNames
        /// 以便手动或者计算框架原因进行问题修复
        /// </summary>
        [Description("一个点发生重合读数超限，回调必须不能操作仪器")]
        public Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack { get; set; }

        /// <summary>
        /// These read currentState without the lock and rely on it being volatile.
        /// </summary>
        public bool IsPauseByUserState => currentState is PauseByUserState;
        public bool IsFinishTotalMeasure => currentState is FinishMeasureState;
        /// <summary>
        /// False when no state is set, because a null current state does not compare equal to true.
        /// </summary>
        public bool IsTsWorking => currentState?.IsTsWorkingState == true;

        /// <summary>
        /// 修改state，用于断言执行后的状态，谨慎使用
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        /// <returns></returns>
        private bool setStateFromState(IState fromState, IState toState)
        {
            var isSet = true;
            // Compares runtime types, not instances, so a fresh PauseByUserState matches a current
            // PauseByUserState. On a mismatch the state is kept and false is returned. The current
            // state is logged either way.
            if (currentState.GetType() != fromState.GetType())
            {
                Log(FormatHelper.GetWord("SourceConflictToCurrentStateFormat", fromState.Description, currentState.Description));
                isSet = false;
            }
            else
            {
                currentState = toState;
            }

            Log($"{FormatHelper.GetWord("CurrentState")} : {currentState.Description}");
            return isSet;
        }

        /// <summary>
        /// 指定调用，需要确保执行上一个状态的必要功能，保证不掉线
        /// </summary>
        /// <param name="fromState"></param>
        /// <param name="toState"></param>
        public bool StateInvoke(IState fromState, IState toState, Action action)
        {
            // Only the swap runs under stateLocker; the notice and the action run outside it.
            bool result;

            lock (stateLocker)
            {
                result = setStateFromState(fromState, toState);
            }

            // currentState is read again after the lock is released. If another thread changed it
            // in between, the action is skipped even though true is returned.
            if (result && currentState.Equals(toState))
            {
                notifyCurrentStateChange();
                action();
            }

            return result;
        }

        /// <summary>
        /// Follows the same steps as the Action overload, for entry work that returns a Task.
        /// </summary>
        public bool StateInvoke(IState fromState, IState toState, Func<Task> action)
        {
            bool result;
            lock (stateLocker)
            {
                result = setStateFromState(fromState, toState);
            }
            if (result && currentState.Equals(toState))
            {
                notifyCurrentStateChange();
                action();
            }
            return result;
        }

        /// <summary>
        /// 调用当前状态，将事件Act传给当前状态进行处理
        /// 正常的状态转化仍然需要该函数来进行
        /// 异常的状态转化也需要本函数进行流程修正
        /// 由状态的Handle函数进行action值的解析和流转
        /// </summary>
        /// <param name="action"></param>
        public Task<CommonExecuteResult> Handle(DeformationMonitoring.MonitorEvent action)
        {
            // Passes null args, so handlers that read args see null.
            return Handle(action, null);
        }

        /// <summary>
        /// 带参数各形式调用
        /// </summary>
        /// <param name="action"></param>
        /// <param name="args">不同的调用可能有额外的参数</param>
        public async Task<CommonExecuteResult> Handle(DeformationMonitoring.MonitorEvent action, object args)
        {
            // These three events are handled by the manager's own methods before the current state
            // sees them. Every other event goes straight to the current state.
            switch (action)
            {
                case DeformationMonitoring.MonitorEvent.OnFinishTotalMeasure:
                    await handleFinishTotalMeasure();
                    return CommonExecuteResult.Success;
                case DeformationMonitoring.MonitorEvent.OnCycTimingFinish:
                    return await handleCycTimingFinish();
                case DeformationMonitoring.MonitorEvent.OnCycStartTiming:
                    await handleOnCycStartTiming();
                    return CommonExecuteResult.Success;
                default:
                    IState currentSnapState;

                    // Takes a snapshot under the lock, so the handler below works on one state
                    // object even if another thread switches states meanwhile.
                    lock (stateLocker)
                    {
                        currentSnapState = currentState;
                        if (currentSnapState == null)
                        {
                            // An empty state gives a failed result rather than an exception here.
                            return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Measurement_status_uncertain")));
                        }
                    }

                    //此调用为保障全局状态锁的情况下，可以让UI操作测量展示，但此时无线程硬件通信
                    return await currentSnapState.Handle(action, args);
            }
        }

        /// <summary>
        /// 开始测量
        /// 在Ready成功后调用
        /// </summary>
        /// <returns></returns>
        public async Task StartMeasure()
        {
            // Goes through the default branch, so the current state decides what starting means;
            // right after construction that is cycle timing.
            await Handle(DeformationMonitoring.MonitorEvent.EVENT_START);
        }

        /// <summary>
        /// 销毁对象，包括清理其指向
        /// </summary>
        [Description("必须由UI触发的调用")]
        public async Task Close()
        {
            // A second call returns at once, so the shutdown steps run at most once per manager.
            if (isClose)
            {
                return;
            }

            isClose = true;
            // Cancelling ends a pending delay. After Dispose, reading delaySource.Token throws
            // ObjectDisposedException, which handleCycTimingFinish catches and returns as a failed
            // result.
            delaySource.Cancel();
            delaySource.Dispose();
            // OnClosing runs once, then every event and callback reference is dropped so that
            // subscribers are no longer held.
            OnClosing?.Invoke(this);
            OnClosing = null;
            OnReadySuccess = null;
            PropertyChanged = null;

            // Lets the current state react to shutdown. MeasureState and PauseByUserState move to
            // FINISH_MS_STATE and close the auto manager there.
            await Handle(DeformationMonitoring.MonitorEvent.OnNotifyStateManagerDispouse);

            MsLogger.Close();

            // Resumes the direct slave before this manager's auto manager is closed.
            await SlaveGoonMeasure();

            await SingleStAutoManager.Close(IsTsShared);
            if (TaskRemoteController != null)
            {
                TaskRemoteController.Dispose();
                TaskRemoteController = null;
            }
        }

        /// <summary>
        /// Written under stateLocker, except in the constructor, but read without it by the Is...
        /// properties. Being volatile makes those reads see the latest write.
        /// </summary>
        private volatile IState currentState;
        /// <summary>
        /// 准备测量
        /// </summary>
        /// <returns></returns>
        [Description("准备，准备好了才能开始测量")]
        public async Task<CommonExecuteResult> ReadyAsync()
        {

            // Nothing else runs unless the auto manager reports a successful ready; a failed
            // result is returned unchanged.
            var res = await SingleStAutoManager.ReadyAsync();

            if (!res.IsSuccess)
            {
                return res;
            }

            OnReadySuccess?.Invoke(this);

            if (TaskRemoteController != null)
            {
                var startTaskControlRes = TaskRemoteController.Start();
                // A failed controller start is only logged, and the method still returns the ready
                // result.
                if (!startTaskControlRes.IsSuccess)
                {
                    Log(FormatHelper.GetWord("TaskControllerStartupFailFormat", TaskRemoteController.UsingPlatformName, startTaskControlRes.ErrorMessage));
                }
                else
                {
                    Log(FormatHelper.GetWord("TaskControllerStartupFormat", TaskRemoteController.UsingPlatformName));
                }
            }

            return res;
        }

        public void UpdateSetting(TMOSSetting TMOSSetting)
        {
            SingleStAutoManager.UpdateSetting(TMOSSetting);
        }

        #region 控制暂停和继续
        /// <summary>
        /// 暂停
        /// </summary>
        [Description("只能由UI来调用")]
        public Task<CommonExecuteResult> PauseByUser()
        {
            // Sends the same event used when another task pauses this one. MeasureState turns it
            // into PauseByUserState and calls Pause.
            return Handle(DeformationMonitoring.MonitorEvent.OnPauseByOtherTask);
        }

        /// <summary>
        /// 继续
        /// </summary>
        [Description("只能由UI来调用")]
        public Task<CommonExecuteResult> GoonByUser()
        {
            // MeasureState does not handle OnContine, so while measuring it goes to
            // DefaultProcess.
            return Handle(DeformationMonitoring.MonitorEvent.OnContine);
        }
        #endregion
        #region 各状态基于当前状态的转化处理

        private async Task handleOnCycStartTiming()
        {
            IState currentSnapState;

            lock (stateLocker)
            {
                // Reads through CurrentState and throws on null, whereas the default branch of
                // Handle returns a failed result instead.
                currentSnapState = CurrentState;
                if (currentSnapState == null)
                {
                    throw new Exception(FormatHelper.GetWord("The_current_status_is_unclear_at_Handle_OnCycStartTimming"));
                }
            }
            await currentSnapState.Handle(DeformationMonitoring.MonitorEvent.OnCycStartTiming);
            // Once the state has handled the start of timing, the direct slave is told that the
            // master's phase has ended.
            await SlaveGoonMeasure();
        }

        private async Task handleFinishTotalMeasure()
        {
            //上锁，优先转化状态
            lock (stateLocker)
            {
                // Sets the state without the type check that StateInvoke makes, so finishing takes
                // over from any state.
                currentState = FINISH_MS_STATE;
            }

            await FINISH_MS_STATE.Handle(DeformationMonitoring.MonitorEvent.OnFinishTotalMeasure);
            // Awaited here, unlike the fire-and-forget notice in StateInvoke.
            await notifyCurrentStateChange();
            await SlaveGoonMeasure();
        }

        /// <summary>
        /// 循环计时结束之后开始穿通
        /// </summary>
        /// <returns></returns>
        private async Task<CommonExecuteResult> handleCycTimingFinish()
        {
            //如果是总则，暂停从测，让出仪器
            await SlavePauseMeasure();

            // The slave chain is paused first, then this waits one second before dispatching. A
            // Close before or during the wait makes this return a failed result instead of passing
            // OnCycTimingFinish on.
            try
            {
                await System.Threading.Tasks.Task.Delay(1000, delaySource.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult(ex);
            }

            IState currentSnapState;

            lock (stateLocker)
            {
                currentSnapState = currentState;
                if (currentSnapState == null)
                {
                    // Unlike the default branch of Handle, a null state here throws.
                    throw new Exception(FormatHelper.GetWord("The_current_status_is_unclear_and_occurred_in_Handle_CycTimingFining"));
                }
            }

            return await currentSnapState.Handle(DeformationMonitoring.MonitorEvent.OnCycTimingFinish);
        }
        #endregion

        #region 数据变化通知


        /// <summary>
        /// 一个任务中，存在一个点，一台仪器的重合读数相差太大，详情查阅数组字段ChQualityOverFlowPointNames
        /// 以便手动或者计算框架原因进行问题修复
        /// </summary>
        public void NotifyOneStOneChQualityOverFlow(ChQualityOverFlowArgs args)
        {
            // Runs on the caller's thread. With no callback set, the notice is dropped.
            NotifyOneStOneChQualityOverFlowCallBack?.Invoke(args);
        }

        /// <summary>
        /// 一个任务中，存在一个点，两个通道的重合读数相差太大，详情查阅数组字段PointReadingDiffOverFlowRadioAndName
        /// </summary>
        public void NotifyPointReadingDiffOverFlow(PointReadingDiffOverFlowArgs args)
        {
            // Runs the same way: synchronously, and dropped when no callback is set.
            NotifyPointReadingDiffOverFlowCallBack?.Invoke(args);
        }

        #endregion

        #region 获取

        private List<TMOS_BLL.Model.TMOSTS> tss;
        /// <summary>
        /// 获取本任务所有的仪器
        /// </summary>
        /// <returns></returns>
        public List<TMOS_BLL.Model.TMOSTS> GetTSs()
        {
            // Built once on first call from the auto manager's single instrument. Later changes to
            // TMOSTs do not show in the cached list.
            return tss ?? (tss = new List<Model.TMOSTS>() { SingleStAutoManager.TMOSTs });
        }

        /// <summary>
        /// 获取默认的测量设备
        /// Master或者Slave任务均可用此接口获取到当前设备
        /// </summary>
        /// <returns></returns>
        public Model.TMOSTS GetDefaultTs()
        {
            return SingleStAutoManager.TMOSTs;
        }

        /// <summary>
        /// 获取准备测量测站 测回数
        /// </summary>
        /// <returns></returns>
        public int GetMeasuringCyc()
        {
            // Reads the cycle count from the auto manager's running parameters on every call.
            return SingleStAutoManager.GetRunningParamter().MeasuringCYC;
        }

        public StudyPoint GetStation()
        {
            return SingleStAutoManager.GetStation();
        }

        /// <summary>
        /// 获取测量点
        /// </summary>
        /// <returns></returns>
        public List<TsControlor.Model.ITMOSMeasurePoint> GetMsPoints()
        {
            return SingleStAutoManager.GetStudyPoints();
        }

        /// <summary>
        /// 获取当前正在测量的点的大组任务
        /// </summary>
        /// <returns></returns>
        public TsControlor.Model.Target GetCurrentTarget()
        {
            return SingleStAutoManager.GetCurrentTarget();
        }

        /// <summary>
        /// 获取测量大组排列顺序
        /// 不可更改集合元素，经常调用
        /// </summary>
        /// <returns></returns>
        [Description("获取测量列表顺序")]
        public List<TsControlor.Model.Target> GetMeasureList()
        {
            return SingleStAutoManager.GetMeasureList();
        }

        /// <summary>
        /// 测试自身功能
        /// </summary>
        /// <returns></returns>
        public async Task Test()
        {
            await SingleStAutoManager.Test();
        }
        public bool IsCycRunning
        {
            get
            {
                // A null state and cycle timing both count as not running. Every other state,
                // including finished and paused ones, counts as running.
                if (currentState == null)
                {
                    return false;
                }
                else if (currentState is CycTimingState)
                {
                    return false;
                }

                return true;
            }
        }

        public void NotifyStateChanged(UIMeasureMessage message)
        {
            // Without a remote controller, state messages are dropped.
            if (TaskRemoteController == null)
            {
                return;
            }

            TaskRemoteController.UpLoadState(message, this);
        }

        /// <summary>
        /// 直接单次测量，布尔用于反射
        /// 需要仪器可用，如果正在测量，则阻塞直到通讯完成
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult MeasureManual(bool haveReflector, Action<TsControlor.Model.AvgSdData> onGetSd, Action<string> onGetSdError)
        {
            // The instrument object comes from the auto manager, so this is the same instrument
            // the automatic measurement uses.
            var ts = GetDefaultTs();
            if (ts == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("InstrumentNotConnected")));
            }

            ts.MaskSignal();

            // These assignments replace any handlers already set on the instrument and stay in
            // place after this call returns.
            ts.DoAfterGetSD = (_, sd) =>
            {
                onGetSd?.Invoke(new TsControlor.Model.AvgSdData(sd));
            };
            ts.DoAfterGetSDTimeOut = _ =>
            {
                onGetSdError?.Invoke(FormatHelper.GetWord("GetSdTimeOut"));
            };
            // Readings without full correction, or with accuracy that cannot be guaranteed, reach
            // onGetSd in the same way as normal readings.
            ts.DoAfterWithOutFullCorrectionOnGetSD = ts.DoAfterAccuracyCannotBeGuaranteedOnGetSD = (_, sd) =>
            {
                onGetSd?.Invoke(new TsControlor.Model.AvgSdData(sd));
            };
            ts.DoAfterGetSDAbnormal = (_, er) =>
            {
                onGetSdError?.Invoke(er.ToFullExplainString());
            };

            // Reports through the callbacks above; the returned result is what GetRichSD gives
            // back.
            return ts.GetRichSD(haveReflector, true);
        }

        #endregion

        #region 其他继承实现

        /// <summary>
        /// 软件掉电时的处理
        /// 断网的时候不处理
        /// </summary>
        public void PauseBySysSuspend()
        {

        }

        public string Description
        {
            get
            {
                // Joins the project and task names with a space, or gives an empty string if
                // either is missing.
                if (CurrentProject != null && Task != null)
                {
                    return $"{CurrentProject.ProjectName} {Task.TaskName}";
                }
                return string.Empty;
            }
        }


        private ITaskRemoteController taskRemoteController;

        public ITaskRemoteController TaskRemoteController
        {
            get { return taskRemoteController; }
            set
            {
                // A non-null controller gets its broadcast messages written to this manager's log
                // as warnings.
                taskRemoteController = value;
                if (value != null)
                {
                    value.OnMsgBroadCast = msg =>
                    {
                        Log(FormatHelper.GetWord("TaskControllerTitle") + msg, DeformationMonitoring.LogType.WARNING);
                    };
                }
            }
        }
        #endregion

        #region 处理总则多测回对从测的影响操作

        /// <summary>
        /// Set only through SetSlave. SlavePauseMeasure and SlaveGoonMeasure act on it.
        /// </summary>
        private SingleStStateManager Slave
        {
            get; set;
        }

        public SingleStStateManager Master { get; set; }

        public bool IsMasterAllowPoff()
        {
            return isMasterAllowPoff(Master);
        }

        /// <summary>
        /// Walks up the Master links. It is true if there is no master, or if every master in the
        /// chain is in cycle timing with power-off enabled. Example: with A master of B and B
        /// master of C, C is allowed only when both B and A are.
        /// </summary>
        private bool isMasterAllowPoff(SingleStStateManager master)
        {
            if (master == null)//没有总则，则一定可以关机
            {
                return true;
            }

            if (master.isAllowPoffTs)//总则具备关机资格，确认总则的总则关机资格
            {
                return isMasterAllowPoff(master.Master);
            }

            return false;//总则不具备关机资格
        }

        /// <summary>
        /// A manager qualifies only while cycle timing and when its auto manager allows power-off
        /// during timing.
        /// </summary>
        private bool isAllowPoffTs => currentState is CycTimingState && SingleStAutoManager.IsEnablePowerOffWhileCycTiming();

        public bool IsSlaveEnablePoff()
        {
            return isSlaveEnablePoff(Slave);
        }

        /// <summary>
        /// Walks down the Slave links with the same rule as the master check: true at the end of
        /// the chain, false at the first slave that does not qualify.
        /// </summary>
        private bool isSlaveEnablePoff(SingleStStateManager slave)
        {
            if (slave == null)
            {
                return true;
            }

            if (slave.isAllowPoffTs)
            {
                // This passes slave.Slave to isSlaveEnablePoff, which walks Slave links.
                return isSlaveEnablePoff(slave.Slave);
            }

            return false;
        }

        /// <summary>
        /// Records the slave. If this manager is measuring or paused rather than timing or
        /// finished, it sends the slave the master-pause event so the slave stops operating the
        /// instrument.
        /// </summary>
        public async Task SetSlave(SingleStStateManager slave)
        {
            Slave = slave;
            if (currentState is CycTimingState || currentState is FinishMeasureState)
            {
                return;
            }
            await slave.Handle(DeformationMonitoring.MonitorEvent.OnPauseByMeasureTaskMaster);//模拟总则中断事件，从而让它停止对仪器进行操作
        }

        internal async Task SlaveGoonMeasure()
        {
            if (Slave != null)
            {
                // Only the direct slave is told; deeper slaves are not resumed here.
                await Slave.Handle(DeformationMonitoring.MonitorEvent.MonitorResult_MasterTaskStateEnd);
            }
        }

        private async Task SlavePauseMeasure()
        {
            await SlavePauseMeasure(Slave);
        }

        /// <summary>
        /// Recurses before handling, so the deepest slave pauses first. Example: for A→B→C, C gets
        /// OnPauseByMeasureTaskMaster, then B.
        /// </summary>
        private async Task SlavePauseMeasure(SingleStStateManager slave)
        {
            if (slave != null)
            {
                await slave.SlavePauseMeasure(slave.Slave);
                await slave.Handle(DeformationMonitoring.MonitorEvent.OnPauseByMeasureTaskMaster);
            }
        }
        public bool HaveSlave => Slave != null;

        #endregion 处理总则多测回对从测的影响操作

        /// <summary>
        /// True when linked either way. Close passes this to the auto manager.
        /// </summary>
        public bool IsTsShared => Slave != null || Master != null;
    }
}

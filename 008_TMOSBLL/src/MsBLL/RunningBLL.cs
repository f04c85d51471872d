/*
 * Tracks the measurement operators of open monitoring tasks and drives how they open, are queried
 * and close. opentATaskAsync opens a task in order: it checks the single-open flag, rejects a
 * duplicate task, checks the task-count limit, gets a starter for the task type, builds the
 * operator, wires its callbacks, registers it and starts measuring. Every close goes through
 * CloseOperator, which closes the operator, drops it from the working list and the integrated-task
 * lists, and raises NotifyTaskClose. operatorTempList, guarded by operatorLocker, is the working
 * set, and Operators is a bindable copy kept in step by Refresh and the End methods.
 * RunTaskWithTMOSWFTaskRunner instead hands a task to an external runner process through a request
 * file and a named memory map.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Input;
using TMOS_BLL.Model;
using TMOS_BLL.Model.ViewModel;
using TMOS_BLL.MsBLL.Running;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using static TMOS_BLL.MsBLL.Running.MulStFixTaskStarter;
using TMOS_BLL.API;
using System.IO.MemoryMappedFiles;
using System.IO;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 运行中任务处理模块
    /// </summary>
    public class RunningBLL : AlveTix.OtherModel.MsgBroadcaster, ITaskRunningController, ITsProvider, IOneCycHandleNoticefyListener, ICalTaskRelateProvider
    {
        /// <summary>
        /// Created on the first RunTaskWithTMOSWFTaskRunner call and then reused, so the named
        /// 1024-byte map is opened only once per instance.
        /// </summary>
        private MemoryMappedFile mmf;
        /// <summary>
        /// View over the whole 1024 bytes. Only offset 0 is written: an 8-byte long of DateTime
        /// ticks that changes on every hand-off.
        /// </summary>
        private MemoryMappedViewAccessor mmfWriter;
        /// <summary>
        /// Created in the same one-time block as the map, so it stays null until the first
        /// hand-off.
        /// </summary>
        private JavaScriptSerializer jss;
        /// <summary>
        /// Backing field of SelectOperator. Always assign through the property so the change
        /// notification fires.
        /// </summary>
        private IMsOperator selectOperator;

        /// <summary>
        /// Hands a task to the external runner. First it releases every instrument the task needs
        /// from this process. Then it writes the start request to FmosMmService.CallServiceFile,
        /// stamps the current time into the shared map, and launches the runner only if no process
        /// with that name is already running.
        /// </summary>
        public void RunTaskWithTMOSWFTaskRunner(TMOSTask TMOSTask, TMOSProject TMOSProject)
        {
            //1.断开所需全部仪器
            var tk = new TMOS_BLL.API.StartTaskService();
            // The starter service works out which instruments the given project and task need.
            // Each one is then disconnected through TMOSTsProvider, so TMOSTsProvider must be set
            // before this call.
            var ts = tk.GetTaskNeedInstruments(TMOSProject, TMOSTask);
            foreach (var item in ts)
            {
                TMOSTsProvider.DisConnectTs(TMOSProject, item);
            }
            #region //初始化
            // One-time setup. mmfWriter and jss are created together with mmf, so a non-null mmf
            // means all three are ready.
            if (mmf == null)
            {
                // 创建内存映射文件
                mmf = MemoryMappedFile.CreateOrOpen(
                    "FmosMemoryMappedFile",
                    1024 // 容量大小，单位：字节
                    );

            
                // 创建视图访问器
                mmfWriter = mmf.CreateViewAccessor(0, 1024);
                jss = new JavaScriptSerializer();

            }
            #endregion

            // The request names the API path and the project and task names. A new GUID msgid is
            // made on each call, so two hand-offs of the same task still carry different requests.
            var project = new TMOSServiceRequsetContent
            {
                API = "/Task/Start",
                msgid = Guid.NewGuid().ToString(),
                Content = new ProjectTaskInfoArgs
                {
                    ProjectName = TMOSProject.ProjectName,
                    TaskName = TMOSTask.TaskName
                }
            };
            
            //写入到硬盘
            File.WriteAllText(FmosMmService.CallServiceFile, jss.Serialize(project));

            // 写入数据（支持不同类型）
            var dataToWrite = DateTime.Now.Ticks;
            // Written after the request file, so a reader that watches this value finds the file
            // already in place when the value changes. Ticks always grow, so each call stores a
            // larger value than the last.
            mmfWriter.Write(0, ref dataToWrite);

            // The runner is looked up by process name, without the ".exe" that is appended when it
            // is launched from the application base directory.
            string DaemonProcessName = "FMOSWFTaskRunner";
            var processes = Process.GetProcessesByName(DaemonProcessName);
            // If a runner is already running, nothing is started; the request left in the file and
            // the map is all this method provides.
            if (processes.Length == 0)// 启动守护进程
            {
                // A failed launch is swallowed. The request and timestamp are already written, so
                // the method returns normally either way.
                try
                {

                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DaemonProcessName + ".exe"));
                }
                catch { }
            }
        }
        #region PNotifyMsger字段
        /// <summary>
        /// Callbacks for quality and reading-difference overruns. SetOperatorCallBack copies the
        /// current delegate into each operator when it opens, so reassigning one later does not
        /// reach operators that are already running.
        /// </summary>
        [Description("一个测站某个测回数据质量超限")]
        public Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack { get; set; }
        [Description("一个点重合读数差超限动作")]
        public Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack { get; set; }
        /// <summary>
        /// The next four Notify delegates are exposed read-only through the Listen* properties
        /// below.
        /// </summary>
        [Description("当最新的周期发送失败时发生")]
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> NotifyNewestCycSendFail { get; set; }
        [Description("当周期计算失败时发生")]
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> NotifyCycCulFail { get; set; }
        [Description("当使用高差比较法，计算出控制点可能有移动时发生")]
        public Action<TMOSProject, TMOSTask, int, List<HandleAfterMsOneCyc.AbNormalCpInfo>> NotifyCheckAndExcludeCp { get; set; }
        [Description("重要不得不显示的消息")]
        public Action<TMOSProject, TMOSTask, int, string> NotifyImportanceMsg { get; set; }
        /// <summary>
        /// Each Listen* property returns whatever the matching Notify* delegate holds at the moment
        /// it is read, so a listener always sees the current assignment.
        /// </summary>
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> ListenNewestCycSendFail => NotifyNewestCycSendFail;
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> ListenCycCulFail => NotifyCycCulFail;
        public Action<TMOSProject, TMOSTask, int, List<HandleAfterMsOneCyc.AbNormalCpInfo>> ListenCheckAndExcludeCp => NotifyCheckAndExcludeCp;
        public Action<TMOSProject, TMOSTask, int, string> ListenImportanceMsg => NotifyImportanceMsg;

        #endregion

        /// <summary>
        /// 仪器连接供应器
        /// </summary>
        public ITMOSTsProvider TMOSTsProvider { get; set; }
        /// <summary>
        /// 配置供应器
        /// </summary>
        public ITMOSSettingProvider TMOSSettingProvider { get; set; }

        /// <summary>
        /// Relays questions from a MulStFixTaskStarter (wired in GetTaskStarter); the handler's
        /// bool is returned to the starter as its answer.
        /// </summary>
        public event Func<string,bool> MsgAskEvent;

        /// <summary>
        /// 开启的一体化独立测站任务时发生
        /// </summary>
        public event Action<SingleStStateManager> OnUniteSingleStTaskStart;

        /// <summary>
        /// 开启的一体化接收数据任务时发生
        /// </summary>
        public event Action<UniteReceiveDataTaskManager> OnUniteReceiceDataTaskStart;

        /// <summary>
        /// Passed into most task starters in GetTaskStarter; the traverse, calculation and
        /// data-receive starters do not receive it.
        /// </summary>
        public IRunningBLLOwner Owner { get; set; }

        /// <summary>
        /// 正在打开任务吗
        /// </summary>
        private bool isOpenningTask { get; set; } = false;

        /// <summary>
        /// 依次执行操作的标志
        /// </summary>
        private object operatorLocker = new object();

        /// <summary>
        /// 正在执行的任务,不可用于界面显示
        /// </summary>
        private List<IMsOperator> operatorTempList { get; } = new List<IMsOperator>();

        /// <summary>
        /// 用于打开任务的线程锁，保证一次只打开一个任务,SingleStState
        /// </summary>
        private object openTaskLocker = new object();

        /// <summary>
        /// 正在执行的操作员,可以用于前端绑定
        /// </summary>
        public ObservableCollection<IMsOperator> Operators { get; } = new ObservableCollection<IMsOperator>();



        /// <summary>
        /// 一体化接收数据管理集合
        /// </summary>
        private List<UniteReceiveDataTaskManager> UniteReceiceDataTaskManagers { get; } = new List<UniteReceiveDataTaskManager>(10);

        /// <summary>
        /// 一体化独立测站测量控制器管理
        /// </summary>
        private List<SingleStStateManager> UniteSingleStMsManagers { get; } = new List<SingleStStateManager>(10);

        /// <summary>
        /// Per-station state entries. AddSingleStState adds them and prunes stale ones; EndATask
        /// and EndOneStTask remove them by task and project name.
        /// </summary>
        public ObservableCollection<SingleStState> SingleStStates { get; } = new ObservableCollection<SingleStState>();

        /// <summary>
        /// Does nothing. TMOSTsProvider, TMOSSettingProvider and Owner must be assigned afterwards,
        /// because the open and instrument paths read them.
        /// </summary>
        public RunningBLL()
        {

        }

        /// <summary>
        /// 刷新集合
        /// </summary>
        public void Refresh()
        {
            // First pass: adds every working-list operator that the bindable collection lacks.
            for (int i = 0; i < operatorTempList.Count; i++)
            {
                IMsOperator op = operatorTempList[i];
                if (!Operators.Contains(op))
                {
                    Operators.Add(op);
                }
            }
            // Second pass: drops bound operators no longer in the working list. i advances only
            // when nothing is removed, because a removal shifts the next item into slot i.
            // Example: with [A,B,C] and B stale, B is removed at index 1, C moves to index 1 and
            // is checked next.
            for (int i = 0; i < Operators.Count;)
            {
                if (!operatorTempList.Contains(Operators[i]))
                {
                    Operators.Remove(Operators[i]);
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// 在启动软件时，将标记为自动开启的任务开启
        /// </summary>
        [Description("在连接仪器后，开启需要用仪器的任务")]
        public async Task OpenAutoRunTask(TMOSProject TMOSProject)
        {
            // Without a project there is nothing to list, so the method returns without reporting
            // progress.
            if (TMOSProject == null)
            {
                return;
            }

            // Lists every task in the project's database. If the listing fails the method returns
            // quietly, with no progress reset.
            var taskbll = new TMOSTaskBLL(TMOSProject.DBName);
            if (!taskbll.ListAll(out var autoTs))
            {
                return;
            }
            // index counts only the tasks actually opened, but the total shown is all tasks.
            // Example: 5 tasks of which 2 auto-run report 0/5, then 1/5, then the (0,0) reset.
            int index = 0;
            foreach (var t in autoTs)
            {
                // Auto-run tasks of every type except MultiStFlowMs are opened. Each open is
                // awaited before the next, and this matters because opentATaskAsync refuses a new
                // open while another is in progress.
                if (t.AutoRun && t.TaskType != TaskType.MultiStFlowMs)
                {
                    risDisProcess(autoTs.Count, index, FormatHelper.GetWord("StartingTaskFormat", t.TaskName));
                    index++;
                    await opentATaskAsync(TMOSProject, t.ID);
                }
            }
            // Clears the progress display once the loop ends.
            risDisProcess(0, 0);
        }

        /// <summary>
        /// 开启自动任务，仅仅开启不需要仪器的任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        [Description("开启自动任务，仅仅开启不需要仪器的任务")]
        public async Task OpenAutoRunUnUseTsTaskAsycn(TMOSProject TMOSProject)
        {
            // Same flow as OpenAutoRunTask, but only for task types that need no instrument.
            if (TMOSProject == null)
            {
                return;
            }

            var taskbll = new TMOSTaskBLL(TMOSProject.DBName);
            if (!taskbll.ListAll(out var autoTs))
            {
                return;
            }
            int index = 0;
            foreach (var t in autoTs)
            {
                // Only data-receive and calculation tasks qualify, and only when AutoRun is set.
                if (t.AutoRun && (t.TaskType == TaskType.UniteSingleStDataReceiveTask || t.TaskType == TaskType.CalculationTask))
                {
                    risDisProcess(autoTs.Count, index, FormatHelper.GetWord("StartingTaskFormat", t.TaskName));
                    index++;
                    await opentATaskAsync(TMOSProject, t.ID);
                }
            }
            // Clears the progress display after the loop.
            risDisProcess(0, 0);
        }

        /// <summary>
        /// 结束某个数据库的全部任务
        /// </summary>
        /// <param name="project"></param>
        public async Task EndTasks(TMOSProject project)
        {
            // The matches are copied under the lock and closed outside it. An await cannot sit
            // inside a lock, and CloseOperator takes operatorLocker itself.
            List<IMsOperator> list;
            lock (operatorLocker)
            {
                // Matches on database name only, so every task of that project is closed.
                list = operatorTempList.Where(t => t.CurrentProject.DBName == project.DBName).ToList();
            }

            foreach (var op in list)
            {
                await CloseOperator(op);
            }
        }

        /// <summary>
        /// 结束使用了某个测量方案的任务
        /// </summary>
        /// <param name="oldTs"></param>
        public async Task EndTask(TMOS_BLL.Model.TMOSTS oldTs)
        {
            // A null instrument matches nothing, so the method returns at once.
            if (oldTs == null)
            {
                return;
            }
            #region 根据TsProvider拿到所有断开的仪器

            // Collects first and closes after the lock is released, for the same reason as in
            // EndTasks.
            List<IMsOperator> list = new List<IMsOperator>(10);
            //找到正在运行的操作员
            lock (operatorLocker)
            {
                // Nothing is removed inside this loop; i moves forward on every pass.
                for (int i = 0; i < operatorTempList.Count;)
                {
                    var op = operatorTempList[i];
                    //类型1.如果是单测站任务
                    if (op is SingleStStateManager oneOp && oneOp.GetTSs().Contains(oldTs))
                    {
                        // A single-station operator qualifies when its instrument list contains
                        // the instrument.
                        list.Add(op);
                    }
                    //类型2，如果是多测站测量任务
                    else if (op is MulStFixOperator mulOp)
                    {
                        // If any station of a multi-station fixed operator uses the instrument,
                        // all of its station managers and then the parent are queued. The whole
                        // task stops, not just the one station.
                        if (mulOp.StateManagers.Exists(m => m.SingleStAutoManager.TMOSTs.Equals(oldTs)))
                        {
                            foreach (var menber in mulOp.StateManagers)
                            {
                                list.Add(menber);
                            }
                            list.Add(op);
                        }
                    }
                    i++;
                }
            }

            // Closed in collection order: stations first, then their multi-station parent.
            foreach (var op in list)
            {
                await CloseOperator(op);
            }
            #endregion

        }

        /// <summary>
        /// Invoked only after StartMeasure has completed for the newly opened operator.
        /// </summary>
        public Action<IMsOperator> OnTaskStarted { get; set; }

        /// <summary>
        /// 打开一个任务，并加入到监测信息管理类中,支持需要仪器和不需要仪器的任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="taskId"></param>
        private async Task<CommonExecuteResult<IMsOperator>> opentATaskAsync(TMOSProject TMOSProject, long taskId)
        {
            // Resolves the ID to a task in the project's database before the shared open path
            // runs.
            var taskbll = new TMOSTaskBLL(TMOSProject.DBName);
            if (!taskbll.GetModel(t => t.ID == taskId, out TMOSTask selectTask))
            {
                // Clears the open-in-progress flag on this early failure as well.
                isOpenningTask = false;
                return new CommonExecuteResult<IMsOperator>(new Exception(FormatHelper.GetWord("NotFoundTask")));
            }
            return await opentATaskAsync(TMOSProject, selectTask);
        }

        /// <summary>
        /// Shared open path used by auto-start, open by ID and mobile open. Each failure sets
        /// progress to the final step, clears isOpenningTask and returns a result that carries an
        /// exception.
        /// </summary>
        private async Task<CommonExecuteResult<IMsOperator>> opentATaskAsync(TMOSProject TMOSProject, TMOSTask task)
        {
            #region STEP1.初始化
            // Progress is reported as step currentProcess of four; every failure jumps straight to
            // 4 of 4 to finish the display.
            int processCount = 4;
            int currentProcess = 1;
            risDisProcess(processCount, currentProcess++);
            // While another open is in progress the request is refused at once. This return leaves
            // isOpenningTask as the other open set it.
            lock (openTaskLocker)
            {
                if (isOpenningTask)
                {
                    risDisProcess(processCount, processCount);
                    return new CommonExecuteResult<IMsOperator>().SetInnerExecption(FormatHelper.GetWord("MustWaitStartTask4E0A4E00"));
                }
            }
            // From here on, every return path clears this flag before returning, success included.
            isOpenningTask = true;
            var res = new CommonExecuteResult<IMsOperator>();
            lock (operatorLocker)
            {
                // A task is a duplicate when an operator with the same database name and task ID
                // is already in the working list.
                if (operatorTempList.Exists(ts => ts.CurrentProject.DBName == TMOSProject.DBName && ts.Task.ID == task.ID))
                {
                    risDisProcess(processCount, processCount);
                    isOpenningTask = false;
                    res.InnerException = new Exception(FormatHelper.GetWord("The_task_has_been_Running"));
                    return res;
                }
            }

            // Refuses the open when one more task would exceed the authority's MaxTaskCount; see
            // IsOpenTaskCountOverFlow for how running tasks are weighted.
            if (IsOpenTaskCountOverFlow())
            {
                risDisProcess(processCount, processCount);
                isOpenningTask = false;
                res.InnerException = new Exception(FormatHelper.GetWord("MaxTask5DF28FBE"));
                return res;
            }
            #endregion

            #region STEP2.获取任务启动器
            risDisProcess(processCount, currentProcess++);

            // Picks a starter by task type. An unknown type comes back as a failed result and ends
            // the open here.
            CommonExecuteResult<BaseTaskStarter> taskStarterRes = GetTaskStarter(TMOSProject, task);
            if (!taskStarterRes.IsSuccess)
            {
                risDisProcess(processCount, processCount);
                isOpenningTask = false;
                res.InnerException = taskStarterRes.InnerException;
                return res;
            }

            #endregion

            #region STEP3.使用任务启动器，得到操作员
            risDisProcess(processCount, currentProcess++);

            var taskStarter = taskStarterRes.Content;
            // The starter builds the operator. A failed result is returned as is, so its exception
            // reaches the caller unchanged.
            CommonExecuteResult<IMsOperator> startRes = await taskStarter.InitialMsOperatorAsync();

            if (!startRes.IsSuccess)
            {
                risDisProcess(processCount, processCount);
                isOpenningTask = false;
                return startRes;
            }

            #endregion

            #region STEP4.设置回调，添加到操作员列表
            risDisProcess(processCount, currentProcess++);

            IMsOperator op = startRes.Content;

            // Wires callbacks and records integrated tasks before the operator becomes visible in
            // the working list.
            SetOperatorCallBack(op);

            lock (operatorLocker)
            {
                // Adding the operator to the list is what makes the task count as running for
                // duplicate checks, limits and queries.
                operatorTempList.Add(op);
            }

            // The newly opened operator becomes the selection and raises the property change.
            SelectOperator = op;

            // The flag is cleared before measuring starts, so another task can open while this one
            // is still starting.
            isOpenningTask = false;
            #endregion

            // Measurement starts only after registration. OnTaskStarted therefore sees an operator
            // that is already listed and selected.
            await op.StartMeasure();

            OnTaskStarted?.Invoke(op);
            risDisProcess(processCount, currentProcess++);

            // On success the returned result's Content is the running operator.
            return startRes;
        }

        /// <summary>
        /// 设置操作员的回调
        /// </summary>
        /// <param name="op"></param>
        [Description("设置回调")]
        private void SetOperatorCallBack(IMsOperator op)
        {
            #region 设置回调
            // Copies the current delegate values. Later reassignments on this class do not
            // propagate to this operator.
            op.NotifyOneStOneChQualityOverFlowCallBack = NotifyOneStOneChQualityOverFlowCallBack;
            op.NotifyPointReadingDiffOverFlowCallBack = NotifyPointReadingDiffOverFlowCallBack;

            #endregion


            // Integrated single-station tasks are tracked in their own list and announced;
            // CloseOperator removes them using the same task-type test.
            if (op.Task.TaskType == TaskType.UniteSingleStTask)
            {
                //一体化任务
                SingleStStateManager f = op as SingleStStateManager;
                UniteSingleStMsManagers.Add(f);
                //通知一体化任务开启
                OnUniteSingleStTaskStart?.Invoke(f);
            }
            else if (op.Task.TaskType == TaskType.UniteSingleStDataReceiveTask)
            {
                // Data-receive tasks are handled the same way, with their own list and event.
                var f = op as UniteReceiveDataTaskManager;
                UniteReceiceDataTaskManagers.Add(f);
                OnUniteReceiceDataTaskStart?.Invoke(f);
            }
        }

        /// <summary>
        /// 仪器是否被占用
        /// </summary>
        /// <param name="Station"></param>
        /// <param name="project"></param>
        /// <param name="TMOSTask"></param>
        /// <returns></returns>
        [Description("检查仪器是否被占用")]
        public async Task<CommonExecuteResult<TMOSTS>> GetTs(StudyPoint Station, TMOSProject project, TMOSTask TMOSTask)
        {
            // Asks the instrument provider for the station's named instrument. The third argument
            // is passed as false.
            CommonExecuteResult<Model.TMOSTS> tsRes = await TMOSTsProvider.ProviderTs(project, Station.Instrument_Name, false);
            var ts = tsRes.Content;

            //1.没有仪器连接
            if (ts == null)
            {
                // With no connected instrument the result is an error naming the station point and
                // the instrument.
                return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetWord("Instrument_corresponding_to_station_is_not_connected_format",Station.POINT_NAME,Station.Instrument_Name)));
            }
            //2.权限判断
            if (TMOSTask.TaskType != TaskType.MultiStFxdMs && AuthorityExtend.RestrictIntrumentTypeOrId(GetAuthorityBLL.Authority) && string.IsNullOrWhiteSpace(ts.InstrumentID))
            {
                // Blocks an instrument with a blank InstrumentID, but only when the authority
                // restricts instrument type or ID and the task is not MultiStFxdMs.
                return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetWord("The_instrument_has_not_been_initialized_please_initialize_it_first_format", Station.Instrument_Name)));
            }
            // Otherwise the provided instrument is returned as success.
            return  new CommonExecuteResult<TMOSTS>(ts);
        }
        /// <summary>
        /// True as soon as any operator's instrument list contains CSS, using that list's Contains
        /// equality.
        /// </summary>
        public bool IsTsUsing(Model.TMOSTS CSS)
        {
            lock (openTaskLocker)
            {
                foreach (var op in operatorTempList)
                {
                    if (op.GetTSs().Contains(CSS))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches an operator at the top level or as a station manager inside a multi-station
        /// fixed operator.
        /// </summary>
        public bool IsContianOperators(IMsOperator opt)
        {
            lock (operatorLocker)
            {
                foreach (var t in operatorTempList)
                {
                    if (t.Equals(opt))
                    {
                        return true;
                    }
                    //如果是多测站的
                    if (t is MulStFixOperator tm)
                    {
                        foreach (var i in tm.StateManagers)
                        {
                            if (i.Equals(opt))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 选中的操作员
        /// </summary>
        public IMsOperator SelectOperator
        {
            get { return selectOperator; }
            // Raises the change notification on every assignment, including one that sets the same
            // value again.
            set { selectOperator = value; risPropertyChanged("SelectOperator"); }
        }

        private CommonExecuteResult<BaseTaskStarter> GetTaskStarter(TMOSProject TMOSProject, TMOSTask selectTask)
        {
            // Maps each task type to its starter. This class is passed in one or two argument
            // positions because it implements several provider interfaces the starters take.
            switch (selectTask.TaskType)
            {
                case TaskType.SingleStFxdMs:
                    return new CommonExecuteResult<BaseTaskStarter>(new SingleStFixTaskStarter(TMOSProject, selectTask, this, Owner, this, TMOSSettingProvider));
                case TaskType.MultiStFlowMs:
                    return new CommonExecuteResult<BaseTaskStarter>(new MulStFlowTaskStarter(TMOSProject, selectTask, this, Owner, TMOSSettingProvider));
                case TaskType.MultiStFxdMs:
                    var mulStFixStarter = new MulStFixTaskStarter(TMOSProject, selectTask, this, Owner, this, TMOSSettingProvider);
                    // Forwards the starter's questions to this class's MsgAskEvent handler and
                    // returns its answer.
                    mulStFixStarter.MsgAskEvent += msg => MsgAskEvent.Invoke(msg);
                    return new CommonExecuteResult<BaseTaskStarter>(mulStFixStarter);
                case TaskType.SingleStBc:
                    return new CommonExecuteResult<BaseTaskStarter>(new SingleStBcStarter(TMOSProject, selectTask, this, Owner, TMOSSettingProvider));
                case TaskType.Traverse:
                    return new CommonExecuteResult<BaseTaskStarter>(new TraverseTaskStarter(TMOSProject, selectTask, this, TMOSSettingProvider));
                case TaskType.UniteSingleStTask:
                    return new CommonExecuteResult<BaseTaskStarter>(new UniteSingleStTaskStarter(TMOSProject, selectTask, this, Owner, this, TMOSSettingProvider));
                case TaskType.CalculationTask:
                    return new CommonExecuteResult<BaseTaskStarter>(new UniteCalTaskStarter(TMOSProject, selectTask, this, this, TMOSSettingProvider));
                case TaskType.UniteSingleStDataReceiveTask:
                    return new CommonExecuteResult<BaseTaskStarter>(new ReceiceDataTaskStarter(TMOSProject, selectTask, this, TMOSSettingProvider));
                // Any other task type yields a failed result asking for the task type to be set
                // again.
                default:
                    return new CommonExecuteResult<BaseTaskStarter>(new Exception(FormatHelper.GetWord("TypeReSetTaskPlease")));
            }
        }

        /// <summary>
        /// 当外部设置改变时
        /// 让指定项目名数据库名、设置名的 任务进行改变
        /// 如果在软件启动的那一刻运行的就不需要了
        /// </summary>
        public void UpDateSetting(TMOSSetting Fs, TMOSProject TMOSProject)
        {
            // A null setting changes nothing.
            if (Fs == null)
            {
                return;
            }
            List<IMsOperator> list;
            lock (operatorLocker)
            {
                // Selects operators in the same database whose task uses this setting name. They
                // are updated after the lock is released.
                list = operatorTempList.Where(t => t.CurrentProject.DBName == TMOSProject.DBName && t.Task.SettingName == Fs.Name).ToList();
            }
            foreach (var op in list)
            {
                op.UpdateSetting(Fs);
            }

        }



        /// <summary>
        /// 指定任务打开
        /// </summary>
        /// <param name="project"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<IMsOperator>> OpenOneTaskAsync(TMOSProject project, long taskId)
        {
            // Opens by ID, which includes the database lookup.
            return await opentATaskAsync(project, taskId);
        }

        public async Task<CommonExecuteResult<IMsOperator>> MoblieOpenOneTaskAsync(TMOSProject project, TMOSTask task)
        {
            // Opens with a task object already in hand, skipping the ID lookup.
            return await opentATaskAsync(project, task);
        }

        /// <summary>
        /// 依次在Operator移除，然后关闭该Operator
        /// 结束任务都调用这个
        /// </summary>
        /// <param name="msOperator"></param>
        public async Task EndATask(IMsOperator msOperator)
        {
            // A null operator is ignored.
            if (msOperator == null)
            {
                return;
            }
            // Closes first; the bound collection, station states and selection are cleaned up
            // afterwards.
            await CloseOperator(msOperator);

            Operators.Remove(msOperator);
            // Station states are matched by task name and project name, not by operator reference.
            SingleStStates.RemoveAll(t => t.TaskName == msOperator.Task.TaskName && t.ProjectName == msOperator.CurrentProject.ProjectName);
            if (msOperator == SelectOperator)
            {
                SelectOperator = null;
            }
        }

        /// <summary>
        /// 停止选择的任务
        /// </summary>
        public async Task EndSelectedTask()
        {
            // If nothing is selected, both the removal and the close do nothing, since
            // CloseOperator returns on null.
            var op = SelectOperator;
            Operators.Remove(op);
            await CloseOperator(op);
            lock (operatorLocker)
            {
                if (operatorTempList.Count > 0)
                {
                    // The selection moves to the first operator left in the working list, which is
                    // the earliest still open.
                    SelectOperator = operatorTempList[0];
                }
                else
                {
                    SelectOperator = null;
                }
            }
        }
        /// <summary>
        /// 停止一个任务，指定数据库名，任务ID
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taskId"></param>
        public async Task EndATask(string db, long taskId)
        {
            // Closes every operator with that database name and task ID. The bound Operators
            // collection is not changed here; a later Refresh drops the closed entries.
            List<IMsOperator> list;
            lock (operatorLocker)
            {
                list = operatorTempList.Where(t => t.CurrentProject.DBName == db && t.Task.ID == taskId).ToList();
            }
            foreach (var t in list)
            {
                await CloseOperator(t);
            }
        }

        /// <summary>
        /// 结束全部任务
        /// </summary>
        public async Task EndAllTask()
        {
            // Takes a snapshot so the closes run outside the lock while CloseOperator changes the
            // list.
            List<IMsOperator> list;
            lock (operatorLocker)
            {
                list = new List<IMsOperator>(operatorTempList);
            }
            foreach (var op in list)
            {
                await CloseOperator(op);
            }
            // Empties the bound collection once all closes finish. SingleStStates is left as it
            // is.
            Operators.Clear();
        }

        /// <summary>
        /// 主进程退出前，获取正在进行的任务，【项目名，任务名，进度】
        /// </summary>
        /// <returns></returns>
        public List<Tuple<string, string, int>> GetRunningTasks()
        {
            // Builds one row per distinct project and task name; later operators with the same
            // pair are skipped.
            List<Tuple<string, string, int>> list = new List<Tuple<string, string, int>>(operatorTempList.Count);
            lock (operatorLocker)
            {
                for (int i = 0; i < operatorTempList.Count; i++)
                {
                    IMsOperator op = operatorTempList[i];
                    if (list.FirstOrDefault(t => t.Item1 == op.CurrentProject.ProjectName && t.Item2 == op.Task.TaskName) != null)
                    {
                        continue;
                    }

                    // Defaults to 100. Operators that are neither single-station nor multi-station
                    // fixed report 100.
                    int minCycOP = 100;
                    if (op is SingleStStateManager)
                    {
                        var t = op as SingleStStateManager;
                        if (t.IsCycRunning)
                        {
                            // Rounds up, so a cycle at 42.1 percent reports 43. A station with no
                            // running cycle reports 0.
                            minCycOP = (int)Math.Ceiling(t.SingleStAutoManager.GetProgress().Percentage);
                        }
                        else
                        {
                            minCycOP = 0;
                        }
                    }
                    else if (op is MulStFixOperator)
                    {
                        var t = op as MulStFixOperator;
                        // A multi-station task reports its slowest station, and idle stations
                        // count as 0. Example: stations at 30.2 and 75 give 31. With no stations
                        // the value stays 100.
                        foreach (var item in t.GetSingleStStateManagers())
                        {
                            int midCycOp = 0;
                            if (item.IsCycRunning)
                            {
                                midCycOp = (int)Math.Ceiling(item.SingleStAutoManager.GetProgress().Percentage);
                            }
                            if (midCycOp < minCycOP)
                            {
                                minCycOP = midCycOp;
                            }
                        }
                    }

                    list.Add(new Tuple<string, string, int>(op.CurrentProject.ProjectName, op.Task.TaskName, minCycOP));
                }
            }
            return list;
        }

        /// <summary>
        /// 取出指定项目指定任务的进度
        /// </summary>
        /// <param name="pj"></param>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public Tuple<int, string> GetTaskState(TMOSProject pj, string taskName)
        {
            // Takes the first operator in the project's database whose task name matches.
            IMsOperator FoundOpt = null;
            lock (operatorLocker)
            {
                foreach (var op in operatorTempList.Where(t => t.CurrentProject.DBName == pj.DBName))
                {
                    if (op.Task.TaskName == taskName)
                    {
                        FoundOpt = op;
                        break;
                    }
                }
            }

            // Returns null when no such task is running.
            if (FoundOpt == null)
            {
                return null;
            }

            string log = string.Empty;
            int minCycOP = 0;
            if (FoundOpt is SingleStStateManager)
            {
                var t = FoundOpt as SingleStStateManager;
                if (t.IsCycRunning)
                {
                    minCycOP = (int)Math.Ceiling(t.SingleStAutoManager.GetProgress().Percentage);
                }
                else
                {
                    minCycOP = 0;
                }
                // Returns the rounded-up progress together with the station's buffered warning
                // log.
                log = t.MsLogger.GetBufferString(TsControlor.BLL.DeformationMonitoring.LogType.WARNING);
                return new Tuple<int, string>(minCycOP, log);
            }
            else if (FoundOpt is MulStFixOperator)
            {
                var t = FoundOpt as MulStFixOperator;
                SingleStStateManager lessCycStOper = null;
                // Starts at 100 and tracks the slowest station so its warnings are returned. If
                // every station is at 100, none is below the start value, so the log stays empty.
                minCycOP = 100;
                foreach (var item in t.GetSingleStStateManagers())
                {
                    int midCycOp = 0;
                    if (item.IsCycRunning)
                    {
                        midCycOp = (int)Math.Ceiling(item.SingleStAutoManager.GetProgress().Percentage);
                    }
                    if (midCycOp < minCycOP)
                    {
                        minCycOP = midCycOp;
                        lessCycStOper = item;
                    }
                }
                if (lessCycStOper != null)
                {
                    log = lessCycStOper.MsLogger.GetBufferString(TsControlor.BLL.DeformationMonitoring.LogType.WARNING);
                }
                return new Tuple<int, string>(minCycOP, log);
            }
            // Task types other than single-station and multi-station fixed return null.
            return null;
        }

        /// <summary>
        /// Invoked at the end of every CloseOperator, after the operator has left all lists.
        /// </summary>
        public Action<IMsOperator> NotifyTaskClose { get; set; }
        /// <summary>
        /// 关闭操作员,会释放其正在使用的仪器,最低层统一执行
        /// </summary>
        /// <param name="selectOperator"></param>
        private async Task CloseOperator(IMsOperator selectOperator)
        {
            // A null operator is ignored.
            if (selectOperator == null)
            {
                return;
            }
            // Until Close completes, the operator is still listed, so it still counts for
            // IsTaskRunning and the task limit.
            await selectOperator.Close();//关闭控制器，断开仪器

            lock (operatorLocker)
            {
                operatorTempList.Remove(selectOperator);
            }
            // Integrated-task bookkeeping mirrors SetOperatorCallBack, using the same task-type
            // tests.
            if (selectOperator.Task.TaskType == TaskType.UniteSingleStTask)
            {
                //移除一体化任务
                UniteSingleStMsManagers.Remove(selectOperator as SingleStStateManager);
            }
            else if (selectOperator.Task.TaskType == TaskType.UniteSingleStDataReceiveTask)
            {
                UniteReceiceDataTaskManagers.Remove(selectOperator as UniteReceiveDataTaskManager);
            }

            NotifyTaskClose?.Invoke(selectOperator);

        }

        /// <summary>
        /// 通过调用这个方法，给出去的东西，不可能通过这个集合，把里面的添加删除
        /// </summary>
        /// <returns></returns>
        public List<SingleStStateManager> ProvideUniteSingleStMsManagers()
        {
            // Returns a copy, so callers cannot add to or remove from the internal list.
            return new List<SingleStStateManager>(UniteSingleStMsManagers);
        }

        /// <summary>
        /// 通过调用这个方法，给出去的东西，不可能通过这个集合，把里面的添加删除
        /// </summary>
        /// <returns></returns>
        public List<UniteReceiveDataTaskManager> ProvideUniteReceiceDataTaskManagers()
        {
            // Returns a copy for the same reason.
            return new List<UniteReceiveDataTaskManager>(UniteReceiceDataTaskManagers);
        }

        /// <summary>
        /// 当前项目的指定任务是否正在开启
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taskName"></param>
        /// <returns></returns>
        public bool IsTaskRunning(string db, string taskName)
        {
            // Matches by database name and task name, not by task ID.
            lock (operatorLocker)
            {
                return operatorTempList.FirstOrDefault(t => t.CurrentProject.DBName == db && t.Task.TaskName == taskName) != null;
            }
        }


        /// <summary>
        /// 暂停所有的任务，但是不改变其暂停的状态
        /// </summary>
        public void PauseAllTaskWhileSysSuppend()
        {
            // Calls PauseByUser on every running operator while holding the lock.
            lock (operatorLocker)
            {
                for (int i = 0; i < operatorTempList.Count; i++)
                {
                    IMsOperator op = operatorTempList[i];
                    op.PauseByUser();
                }
            }
        }

        /// <summary>
        /// 结束一个测站持续测量任务
        /// </summary>
        public async Task EndOneStTask(SingleStState singleStState)
        {
            // Any other task type ends only its own operator and then drops its state entry.
            if (singleStState.Operator.Task.TaskType != TaskType.MultiStFxdMs)
            {
                await EndATask(singleStState.Operator);

                SingleStStates.Remove(singleStState);
            }
            else
            {
                // For a multi-station fixed task, every state with the same database and task ID
                // is collected first and removed afterwards. Changing SingleStStates while
                // enumerating it would throw.
                List<SingleStState> singleStStates = new List<SingleStState> { singleStState };
                foreach (var st in SingleStStates)
                {
                    if (st.Operator.CurrentProject.DBName == singleStState.Operator.CurrentProject.DBName
                        && st.Operator.Task.ID == singleStState.Operator.Task.ID)
                    {
                        singleStStates.Add(st);
                    }
                }
                foreach (var st in singleStStates)
                {
                    SingleStStates.Remove(st);

                    await EndATask(st.Operator);
                }

                // Finally ends the parent multi-station operator, found in the bound collection by
                // database and task ID, so the whole task stops.
                var mst = Operators.FirstOrDefault(t =>
                    t.CurrentProject.DBName == singleStState.Operator.CurrentProject.DBName
                    && t.Task.ID == singleStState.Operator.Task.ID);
                if (mst != null)
                {
                    await EndATask(mst);
                }
            }


        }

        /// <summary>
        /// 添加单测站的量测状态，先移除已经关闭的任务的状态
        /// 在开启任务的时候，就要添加
        /// </summary>
        public void AddSingleStState(SingleStState singleStState)
        {
            // Prunes states whose task and project names match no running operator, then appends
            // the new state.
            List<SingleStState> temList = new List<SingleStState>(SingleStStates.Count);
            lock (operatorLocker)
            {
                foreach (var item in SingleStStates)
                {
                    if (operatorTempList.FirstOrDefault(t =>
                        t.Task.TaskName == item.TaskName
                        && t.CurrentProject.ProjectName == item.ProjectName) == null)
                    {
                        //这些东西已经关闭了
                        temList.Add(item);
                    }
                }
            }

            // Removes only after enumeration finishes, because changing the collection inside the
            // foreach would throw.
            foreach (var item in temList)
            {
                SingleStStates.Remove(item);
            }

            //直接添加
            SingleStStates.Add(singleStState);
        }

        /// <summary>
        /// 当开启任务前，决定开启的任务是不是超限了，相关规则定义
        /// 所有任务任务类型按照
        /// 单测站算作1个
        /// 多测站任务按照其测站数目计算
        /// </summary>
        /// <returns></returns>
        private bool IsOpenTaskCountOverFlow()
        {
            // Single-station and integrated single-station tasks count 1 each, multi-station tasks
            // count their station managers, and any other type counts 0.
            int usedCount = 0;
            lock (operatorLocker)
            {
                for (int i = 0; i < operatorTempList.Count; i++)
                {
                    IMsOperator op = operatorTempList[i];
                    if (op.Task.TaskType == TaskType.SingleStFxdMs || op.Task.TaskType == TaskType.UniteSingleStTask)
                    {
                        usedCount += 1;
                    }
                    else if (op is IMutiStMsOperator)
                    {
                        usedCount += (op as IMutiStMsOperator).GetSingleStStateManagers().Count();
                    }

                }
            }

            // Adds 1 for the task being opened, whatever its station count. Example: with
            // MaxTaskCount 5, one single-station task plus a 3-station task gives 4; 4+1 is not
            // over 5, so the open is allowed, and the next open (5+1=6) is refused.
            return usedCount + 1 > GetAuthorityBLL.Authority.MaxTaskCount;

        }


        #region 命令集合
        /// <summary>
        /// UI command that ends a station's task after a confirmation callback.
        /// </summary>
        public class EndTaskCommand : ICommand
        {
            private RunningBLL RunningBLL { get; set; }
            private Func<SingleStState, bool> Confirm { get; set; }
            public EndTaskCommand(RunningBLL runningBll, Func<SingleStState, bool> confirm)
            {
                this.RunningBLL = runningBll;
                this.Confirm = confirm;
            }
            public event EventHandler CanExecuteChanged;
            /// <summary>
            /// The command is always enabled, and CanExecuteChanged is never raised.
            /// </summary>
            public bool CanExecute(object parameter) => true;
            /// <summary>
            /// Runs as async void, so a command binding can fire it without waiting. A parameter
            /// that is not a SingleStState reaches Confirm as null.
            /// </summary>
            public async void Execute(object parameter)
            {
                //结束所有任务
                SingleStState singleStState = parameter as SingleStState;
                // A false answer from Confirm cancels the command.
                if (!Confirm(singleStState)) return;
                await RunningBLL.EndOneStTask(singleStState);
            }
        }
        #endregion
    }
}

/*
 * Gathers station data collections from related single-station and data-receive tasks and saves
 * them one at a time on a processing loop. When a cycle is ready, it starts the whole-cycle
 * calculation. The constructor subscribes to the provider's task-start events and forwards log
 * messages. ReadyAsync must then run: it loads this task's relation rows, registers this object as
 * the data handler on each matching running task, initialises the saver and starts the loop. Close
 * cancels the token, unhooks the events and disposes the loop, after which incoming collections
 * are dropped.
 */
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;
using QuariLor;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 联合任务管理(一个or多个)
    /// </summary>
    public class UnitCalTaskManager : IMutiStMsOperator, IMsOperator, IDataCollectionHandler
    {
        /// <summary>
        /// Supplies the running single-station and data-receive managers and raises events when new
        /// ones start. It is subscribed in the constructor and unsubscribed in Close.
        /// </summary>
        private readonly ICalTaskRelateProvider CalTaskRelateProvider;
        /// <summary>
        /// Close cancels and disposes this source. Its token is passed to each cycle calculation,
        /// so closing can stop a calculation that is still running.
        /// </summary>
        private readonly CancellationTokenSource CancellationTokenSource
            = new CancellationTokenSource();
        /// <summary>
        /// The source's token, taken once: Close disposes the source while a collection may still
        /// be in hand, and reading Token from a disposed source throws.
        /// </summary>
        private readonly CancellationToken cancellationToken;

        /// <summary>
        /// 任务关联
        /// </summary>
        private List<UniteCalTaskRelate> uniteCalTaskRelates = new List<UniteCalTaskRelate>();

        /// <summary>
        /// Copy of Task.ID taken at construction. The database filters in handleDataCollection use
        /// it.
        /// </summary>
        private readonly long taskId;
        /// <summary>
        /// Stores each collection and reports which cycle it belongs to. It is created in the
        /// constructor and initialised in ReadyAsync before the loop starts, so the first queued
        /// item finds it ready.
        /// </summary>
        private readonly IOrglDCollectionSaver orglDCollectionSaver;

        [Description("发生在中途启动了新的测量任务")]
        public event Action<UnitCalTaskManager, UniteReceiveDataTaskManager> OnNewReceiveTaskStart;

        /// <summary>
        /// Re-raises the provider's event only when SetReceiveTaskCallBack accepts the task, so
        /// listeners hear only of receive tasks related to this one.
        /// </summary>
        private void CalTaskRelateProvider_OnUniteReceiceDataTaskStart(UniteReceiveDataTaskManager receiveTask)
        {
            if (SetReceiveTaskCallBack(receiveTask))
            {
                OnNewReceiveTaskStart?.Invoke(this, receiveTask);
            }
        }

        [Description("发生在中途启动了新的接收任务")]
        public event Action<UnitCalTaskManager, SingleStStateManager> OnNewSingleStTaskStart;

        /// <summary>
        /// Same rule as the receive-task handler: OnNewSingleStTaskStart fires only for
        /// single-station tasks that SetMsTaskCallBack registered with.
        /// </summary>
        private void CalTaskRelateProvider_OnUniteSingleStTaskStart(SingleStStateManager singleStTask)
        {
            if (SetMsTaskCallBack(singleStTask))
            {
                OnNewSingleStTaskStart?.Invoke(this, singleStTask);
            }
        }

        /// <summary>
        /// Passed straight to the saver. The same value goes to OnReceiveData after each save.
        /// </summary>
        public int GetMaxCyc()
        {
            return orglDCollectionSaver.GetMaxCyc();
        }

        /// <summary>
        /// Raised last in Close, after the loop has been disposed.
        /// </summary>
        public event Action<IMutiStMsOperator> OnClosing;

        public bool IsClosed { get; private set; } = false;
        public TsControlor.BLL.DeformationMonitoring.IMsLogger MsLogger { get; private set; }

        /// <summary>
        /// Runs the calculation for a complete cycle. The constructor routes both of its message
        /// events to MsLogger.
        /// </summary>
        private readonly AfterMsOneCycHandler AfterMsOneCycHandler;

        public TMOS_DAL.MODEL.TMOSProject CurrentProject { get; set; }

        /// <summary>
        /// Project "P1" with task "T1" gives "P1 T1". If either is null the result is empty.
        /// </summary>
        public string Description
        {
            get
            {
                if (CurrentProject != null && Task != null)
                {
                    return CurrentProject.ProjectName + " " + Task.TaskName;
                }
                else return string.Empty;
            }
        }

        public bool IsFinishTotalMeasure { get; set; }

        public bool IsPauseByUserState { get; set; }

        public Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack { get; set; }

        public Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack { get; set; }

        public TMOSTask Task { get; set; }

        public TMOSSetting TMOSSetting { get; set; }

        /// <summary>
        /// AddCollectionToProcessQueue enqueues work here and handleDataCollection handles each
        /// item. The loop is started in ReadyAsync and disposed in Close.
        /// </summary>
        private CommonProcessLoop<ProcessContent> CommonProcessLoop { get; set; } = new CommonProcessLoop<ProcessContent>();

        /// <summary>
        /// A second call returns at once because IsClosed is already true. Cancel runs before
        /// Dispose so a calculation holding cancellationToken sees the request. The provider
        /// handlers are removed so new task starts no longer reach this closed instance.
        /// </summary>
        public Task Close()
        {
            if (IsClosed)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
            IsClosed = true;
            this.CancellationTokenSource.Cancel();
            this.CancellationTokenSource.Dispose();

            this.CalTaskRelateProvider.OnUniteSingleStTaskStart -= CalTaskRelateProvider_OnUniteSingleStTaskStart;
            this.CalTaskRelateProvider.OnUniteReceiceDataTaskStart -= CalTaskRelateProvider_OnUniteReceiceDataTaskStart;
            this.OnNewReceiveTaskStart = null;
            this.OnNewSingleStTaskStart = null;
            this.OnReceiveData = null;
            IsClosed = true;
            CommonProcessLoop.Dispose();
            this.OnClosing?.Invoke(this);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Always an empty list, since the stations belong to the related tasks.
        /// </summary>
        public List<TMOSTS> GetTSs()
        {
            return new List<TMOSTS>();
        }

        /// <summary>
        /// Returns success without changing any state.
        /// </summary>
        public Task<CommonExecuteResult> GoonByUser()
        {
            return CommonExecuteResult.Success.ToResult();
        }

        /// <summary>
        /// Returns success without changing any state.
        /// </summary>
        public Task<CommonExecuteResult> PauseByUser()
        {
            return CommonExecuteResult.Success.ToResult();
        }

        /// <summary>
        /// 这个东西是单例的，所以不用担心重复注册
        /// 而且全部的任务都可以监听这东西的事件
        /// </summary>
        public async Task<CommonExecuteResult> ReadyAsync()
        {
            //1.获取跟随的任务类型
            var uniteCalTaskRelatesBLL = new UniteCalTaskRelateBLL(CurrentProject.DBName);
            // Copied into a local so the query lambda captures a plain value.
            var taskId = this.Task.ID;
            if (!uniteCalTaskRelatesBLL
                .List(t => t.TaskId == taskId, out List<UniteCalTaskRelate> list))
            {
                // A failed load ends ReadyAsync before any handler is registered or the loop is
                // started.
                return new CommonExecuteResult(uniteCalTaskRelatesBLL.LastException);
            }
            // Must be filled before the loops below, because both callback setters accept only
            // tasks whose ID appears as RelayTaskId in this list.
            this.uniteCalTaskRelates.AddRange(list);

            // Attaches to tasks that are already running. Tasks that start later arrive through
            // the provider events handled above.
            foreach (var singleStTask in this.CalTaskRelateProvider.ProvideUniteSingleStMsManagers())
            {
                SetMsTaskCallBack(singleStTask);
            }

            foreach (var receiveTask in this.CalTaskRelateProvider.ProvideUniteReceiceDataTaskManagers())
            {
                this.SetReceiveTaskCallBack(receiveTask);
            }

            await this.orglDCollectionSaver.IntialAsync();

            this.CommonProcessLoop.Start(this.handleDataCollection);
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Does nothing, because the work is driven by collections that arrive through the
        /// registered handlers.
        /// </summary>
        public Task StartMeasure()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void UpdateSetting(TMOSSetting TMOSSetting)
        {
        }

        /// <summary>
        /// 测试是否畅通的东西。
        /// 没有这个东西不会自动继续
        /// </summary>
        /// <returns></returns>
        public Task Test()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// The provider events are hooked here, but until ReadyAsync fills uniteCalTaskRelates,
        /// every newly started task fails the relation check and is ignored.
        /// </summary>
        public UnitCalTaskManager(TMOSTask task, TMOSProject project, TMOSSetting TMOSSetting, ICalTaskRelateProvider uniteSingleStMsManagerProvider, AfterMsOneCycHandler afterMsOneCycHandler)
        {
            this.Task = task;
            this.CurrentProject = project;
            this.TMOSSetting = TMOSSetting;
            this.CalTaskRelateProvider = uniteSingleStMsManagerProvider;
            MsLogger = new BaseMsLogger(task.TaskName, project.ProjectName, this, "");

            this.CalTaskRelateProvider.OnUniteSingleStTaskStart += CalTaskRelateProvider_OnUniteSingleStTaskStart;
            this.CalTaskRelateProvider.OnUniteReceiceDataTaskStart += CalTaskRelateProvider_OnUniteReceiceDataTaskStart;
            this.taskId = task.ID;
            this.cancellationToken = this.CancellationTokenSource.Token;

            AfterMsOneCycHandler = afterMsOneCycHandler;
            // Messages from both cycle-handler events and from the saver's OnMsg are all logged as
            // measure messages under this task.
            AfterMsOneCycHandler.OnImportanceMsgBroadCast += (pj, ts, cyc, msg) =>
            {
                MsLogger.WriteLogger(msg, TsControlor.BLL.DeformationMonitoring.LogType.MeasureMsg);
            };
            AfterMsOneCycHandler.MsgBroadCastEvent += (msg, sender) =>
            {
                MsLogger.WriteLogger(msg, TsControlor.BLL.DeformationMonitoring.LogType.MeasureMsg);
            };
            this.orglDCollectionSaver = new DefaultOrglDCollectionSaver(CurrentProject, Task);

            this.orglDCollectionSaver.OnMsg = (msg) =>
            {
                MsLogger.WriteLogger(msg, TsControlor.BLL.DeformationMonitoring.LogType.MeasureMsg);
            };
        }

        /// <summary>
        /// 仅仅用来显示UI的信息，不要干其他事
        /// </summary>
        [Description("仅仅用来显示UI的信息，不要干其他事")]
        public event Action<int> OnReceiveData;

        /// <summary>
        /// 下载到数据响应
        /// </summary>
        [Description("下载到数据响应")]
        public void AddCollectionToProcessQueue(BaseDataCollection dataCollection, Action<string> saveSuccessCallBack)
        {
            // Once closed, collections are dropped silently and saveSuccessCallBack is never
            // called.
            if (IsClosed)
            {
                return;
            }
            // Collections with no original data are not queued and get no callback.
            if (dataCollection.OriginalDatas.Count < 1)
            {
                return;
            }
            this.CommonProcessLoop.AddItemToProcessQueue(new ProcessContent()
            {
                DataCollection = dataCollection,
                ProcessCallBack = saveSuccessCallBack
            });
        }

        [Description("存储一个测站的数据")]
        private void handleDataCollection(ProcessContent processContent)
        {
            var singleStTaskData = processContent.DataCollection;
            // Checked again here so the handler never saves an empty collection.
            if (singleStTaskData.OriginalDatas.Count < 1)
            {
                return;
            }
            // The result carries the success flag, the cycle to calculate (CalCyc) and whether the
            // saver wants the calculation now (IsNeedCal).
            var suc = orglDCollectionSaver.SaveData(singleStTaskData);
            // Runs on the thread pool whether or not the save succeeded. The caller's callback
            // receives the collection's Guid, and UI listeners receive the current maximum cycle,
            // without holding up the loop.
            System.Threading.Tasks.Task.Run(() =>
            {
                processContent.ProcessCallBack?.Invoke(singleStTaskData.Guid);
                OnReceiveData?.Invoke(orglDCollectionSaver.GetMaxCyc());
            });
            if (!suc.IsSuccess) return;
            var calcCyc = suc.CalCyc;
            var isNeedCal = suc.IsNeedCal;
            CycBLL cycBLL = new CycBLL(TMOS_BLL.TaskExtend.GetAdjustorName(this.Task), this.CurrentProject.DBName);
            // If a cycle record already exists for this task and cycle, that cycle has been
            // calculated and nothing more is done.
            cycBLL.Count(t => t.TaskId == taskId && t.CYC == calcCyc, out long count);
            if (count > 0) return;

            if (isNeedCal)
            {
                // Wait blocks the loop until the calculation finishes, so the next queued
                // collection is handled only afterwards.
                this.AfterMsOneCycHandler.HandleWholeNewCycDatasAsync(calcCyc, this.TMOSSetting, this.cancellationToken).Wait();
                return;
            }

            //如果是联合自动测量，则要求全部测站在数据都有了该周期数据

            CYCInfoBLL isnInfoBLL = new CYCInfoBLL(CurrentProject.DBName);
            // Otherwise the cycle waits for all stations. Distinct PointId values in this task's
            // CYCInfo rows for the cycle are counted: with UniteMsStCount 3 and rows from two
            // point IDs the method returns, and the third one triggers the calculation.
            isnInfoBLL.SelectDistinct(t => t.PointId,
               t => t.TaskId == taskId && t.CYC == calcCyc, out List<long> pointIds);
            if (pointIds.Count < this.Task.UniteMsStCount) return;
            this.AfterMsOneCycHandler.HandleWholeNewCycDatasAsync(calcCyc, this.TMOSSetting, this.cancellationToken).Wait();
        }

        [Description("设置单站任务周期测量完成回调")]
        private bool SetMsTaskCallBack(SingleStStateManager singleStTask)
        {
            // All three must hold: the task is a unite single-station task, it uses the same
            // database, and a relation row names its ID.
            if (singleStTask.Task.TaskType != TaskType.UniteSingleStTask
                    || CurrentProject.DBName != singleStTask.CurrentProject.DBName
                    || this.uniteCalTaskRelates.FirstOrDefault(t => t.RelayTaskId == singleStTask.Task.ID) == null)
            {
                return false;
            }
            (singleStTask.SingleStAutoManager as UniteSingleStMsManager).AddDataCollectionHandler(this);
            return true;
        }

        [Description("设置数据接收任务周期测量完成回调")]
        public bool SetReceiveTaskCallBack(UniteReceiveDataTaskManager uniteReceiceDataTaskManager)
        {
            // Same three checks as for single-station tasks, but requiring the data-receive task
            // type.
            if (uniteReceiceDataTaskManager.Task.TaskType != TaskType.UniteSingleStDataReceiveTask
                    || CurrentProject.DBName != uniteReceiceDataTaskManager.CurrentProject.DBName
                    || this.uniteCalTaskRelates.FirstOrDefault(t => t.RelayTaskId == uniteReceiceDataTaskManager.Task.ID) == null)
            {
                return false;
            }
            uniteReceiceDataTaskManager.AddDataCollectionHandler(this);
            return true;
        }

        /// <summary>
        /// Applies the same filter as SetMsTaskCallBack without registering anything. It returns a
        /// new list on each call.
        /// </summary>
        public IEnumerable<SingleStStateManager> GetSingleStStateManagers()
        {
            var results = new List<SingleStStateManager>();

            foreach (var singleStTask in this.CalTaskRelateProvider.ProvideUniteSingleStMsManagers())
            {
                if (singleStTask.Task.TaskType != TaskType.UniteSingleStTask
                    || singleStTask.CurrentProject.DBName != this.CurrentProject.DBName
                    || this.uniteCalTaskRelates.FirstOrDefault(t => t.RelayTaskId == singleStTask.Task.ID) == null)
                {
                    continue;
                }
                results.Add(singleStTask);
            }
            return results;
        }

        /// <summary>
        /// Receive-task counterpart of GetSingleStStateManagers, using the same three checks.
        /// </summary>
        public IEnumerable<UniteReceiveDataTaskManager> GetReceiveTaskManagers()
        {
            var results = new List<UniteReceiveDataTaskManager>();

            foreach (var singleStTask in this.CalTaskRelateProvider.ProvideUniteReceiceDataTaskManagers())
            {
                if (singleStTask.Task.TaskType != TaskType.UniteSingleStDataReceiveTask
                    || singleStTask.CurrentProject.DBName != this.CurrentProject.DBName
                    || this.uniteCalTaskRelates.FirstOrDefault(t => t.RelayTaskId == singleStTask.Task.ID) == null)
                {
                    continue;
                }
                results.Add(singleStTask);
            }
            return results;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void PauseBySysSuspend()
        {
        }

        /// <summary>
        /// Pairs a queued collection with the caller's callback. The callback is given the
        /// collection's Guid once the save has been attempted.
        /// </summary>
        private class ProcessContent
        {
            public BaseDataCollection DataCollection { get; set; }

            public Action<string> ProcessCallBack { get; set; }
        }
    }
}

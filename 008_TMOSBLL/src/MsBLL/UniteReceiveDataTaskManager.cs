/*
 * Receives downloaded data collections for one task, cleans and saves them, and passes copies on
 * to other registered handlers. ReadyAsync reads the task's platform setting, picks a platform
 * plugin and a parser by name, and loads the project's study points into a shared list. It then
 * prepares the saver, registers this object as the platform's download handler, and starts the
 * process loop before starting the download. The platform queues collections through
 * AddCollectionToProcessQueue, and the loop hands each one to handleDataCollectionAsync. That
 * method renames points, assigns ids, drops unmatched rows, fills in heights and saves. It then
 * forwards deep clones to the open handlers and fires the caller's callback once all of them have
 * answered. Close stops the download, raises OnClosing, drops the events and disposes the loop.
 */
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.MsBLL;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// Acts both as a download handler and as a source for further IDataCollectionHandler
    /// instances, so one download can feed several tasks.
    /// </summary>
    public class UniteReceiveDataTaskManager : MsgBroadcaster, IMsOperator, IDataCollectionHandler
    {
        public bool IsClosed { get; private set; } = false;
        /// <summary>
        /// Guards DataCollectionHandlers, which is changed by AddDataCollectionHandler and read by
        /// the loop's worker on another thread.
        /// </summary>
        private readonly object locker = new object();
        public List<IDataCollectionHandler> DataCollectionHandlers { get; } = new List<IDataCollectionHandler>(10);
        [Description("仅仅用来显示UI的信息，不要干其他事")]
        public event Action<int> OnReceiveData;
        public event Action<UniteReceiveDataTaskManager> OnClosing;
        /// <summary>
        /// Empty until ReadyAsync appends the project's points; the worker reads it for id
        /// assignment and height lookup.
        /// </summary>
        private List<StudyPoint> studyPoints = new List<StudyPoint>(0);
        private readonly IOrglDCollectionSaver orglDCollectionSaver;
        /// <summary>
        /// Queues ProcessContent items; ReadyAsync starts it with handleDataCollectionAsync as its
        /// worker.
        /// </summary>
        private CommonProcessLoop<ProcessContent> CommonProcessLoop { get; set; } = new CommonProcessLoop<ProcessContent>();

        public TMOSProject CurrentProject { get; set; }
        public TMOSTask Task { get; set; }
        public IMsLogger MsLogger { get; private set; }

        public UniteReceiveDataTaskManager(TMOSTask task, TMOSProject project)
        {
            Task = task;
            CurrentProject = project;
            this.MsLogger = new BaseMsLogger(task.TaskName, project.ProjectName, this, "");
            this.orglDCollectionSaver = new DefaultOrglDCollectionSaver(project, task);
            // Routes the saver's messages into the real-time log of this task.
            this.orglDCollectionSaver.OnMsg = (msg) => { MsLogger.WriteLogger(msg, LogType.RealTime); };
            this.orgldBLL = new OriginalDataBLL(project.DBName);
        }

        private IAutoDownLoadFromPlatForm SelectedAutoDownLoadFromPlatForm { get; set; }
        private IDownLoadDataParser SelectedDownLoadDataParser { get; set; }
        private readonly OriginalDataBLL orgldBLL;

        /// <summary>
        /// Closed handlers are pruned on every add, and an instance already present is not added
        /// twice.
        /// </summary>
        public void AddDataCollectionHandler(IDataCollectionHandler handler)
        {
            lock (locker)
            {
                DataCollectionHandlers.RemoveAll(t => t.IsClosed);
                if (!DataCollectionHandlers.Contains(handler))
                {
                    DataCollectionHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// 关闭
        /// 这里不能有阻塞操作！
        /// </summary>
        /// <returns></returns>
        public Task Close()
        {
            // A second call returns at once, so stopping, OnClosing and disposal happen only on
            // the first call.
            if (IsClosed) { return System.Threading.Tasks.Task.CompletedTask; }
            IsClosed = true;
            // Stays null when ReadyAsync failed before choosing a platform, or was never called.
            if (SelectedAutoDownLoadFromPlatForm != null)
            {
                SelectedAutoDownLoadFromPlatForm.StopDownLoad();
            }
            // Subscribers run with IsClosed already true, so data arriving meanwhile is dropped by
            // AddCollectionToProcessQueue.
            OnClosing?.Invoke(this);
            OnClosing = null;
            OnReceiveData = null;//这里不用管UI了。
            this.CommonProcessLoop.Dispose();
            dispose();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// 下载到数据响应
        /// </summary>
        /// <param name="dataCollection"></param>
        [Description("下载到数据响应")]
        public void AddCollectionToProcessQueue(BaseDataCollection dataCollection, Action<string> onSaveSuccessCallBack)
        {
            // After Close, collections are dropped and their callback is never invoked.
            if (this.IsClosed) { return; }
            // A collection without original data rows is not queued, so its callback is never
            // invoked either.
            if (dataCollection.OriginalDatas.Count < 1)
            {
                return;
            }
            CommonProcessLoop.AddItemToProcessQueue(new ProcessContent() { DataCollection = dataCollection, ProcessCallBack = onSaveSuccessCallBack });
        }

        /// <summary>
        /// 异步处理下载过来的数据集
        /// </summary>
        /// <param name="dataCollection"></param>
        private void handleDataCollectionAsync(ProcessContent processContent)
        {
            //1 重设点名
            var dataCollection = processContent.DataCollection;
            // Renaming comes first so that the id assignment and SetHeight, which matches on
            // POINT_NAME, both see the target names.
            ReSetPointName(dataCollection);
            dataCollection.SetIds(studyPoints);
            // Station and target rows left with PointId -1 are removed here, so they are neither
            // saved nor forwarded.
            dataCollection.CycInfos.RemoveAll(t => t.PointId == -1);
            dataCollection.OriginalDatas.RemoveAll(t => t.PointId == -1);
            //2.给dc补充 测站高、目标高
            this.SetHeight(studyPoints, dataCollection);
            orglDCollectionSaver.SaveData(dataCollection);
            // The setter raises a property change, so bound views learn the time of the last saved
            // collection.
            this.LastDownLoadDate = DateTime.Now;
            // The UI event gets the highest cycle now stored for this task, which is read back
            // from the database after each save.
            OnReceiveData?.Invoke(this.GetMaxCyc());
            // Closed handlers never call back, so only the open ones are dispatched and counted.
            List<IDataCollectionHandler> handlers;
            // Taking a snapshot under the lock lets handlers be added while this collection is
            // being dispatched.
            lock (locker) { handlers = DataCollectionHandlers.Where(t => !t.IsClosed).ToList(); }
            // With no open handlers the caller's callback fires right after saving.
            if (handlers.Count == 0)
            {
                processContent.ProcessCallBack?.Invoke(dataCollection.Guid);
            }
            else
            {
                // HandleTimes starts at 1 to count this manager's own save. With two handlers the
                // count goes 1, 2, 3, and the callback fires when it reaches 1 + 2.
                ProcessDataCollection processDataCollection = new ProcessDataCollection() { DataCollection = dataCollection, HandleTimes = 1 };//这里默认 第一次就处理了、后面只是处理n-1次
                foreach (var handler in handlers)
                {
                    // Each handler gets its own deep clone, because its saver stamps its own task
                    // and cycle on the rows, and this task's saver keeps the original station rows
                    // in its cache.
                    handler.AddCollectionToProcessQueue(dataCollection.DeepClone(), (string guid) =>
                    {
                        // Handlers call back from their own threads, so the count is raised and
                        // read under a lock; otherwise two at once could lose a raise, or both see
                        // the total and fire the caller's callback twice.
                        lock (processDataCollection)
                        {
                            processDataCollection.HandleTimes++;
                            if (processDataCollection.HandleTimes >= 1 + handlers.Count)
                            {
                                // Reports the original collection's Guid, not the Guid of a
                                // handler's clone.
                                processContent.ProcessCallBack?.Invoke(dataCollection.Guid);
                            }
                        }
                    });
                }
            }
        }
        /// <summary>
        /// 准备下载
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult> ReadyAsync()
        {
            // Each failed lookup below returns an error result rather than throwing, which leaves
            // the loop unstarted and no download running.
            DownLoadPlatformInfoBLL downLoadPlatformInfoBLL = new DownLoadPlatformInfoBLL(CurrentProject.DBName)
            {
                MsgBroadCast = (msg, s) => { MsLogger.WriteLogger(msg, LogType.RealTime); }
            };
            long taskId = this.Task.ID;
            // The platform setting is keyed by task id; without a row for this task nothing can be
            // selected.
            if (!downLoadPlatformInfoBLL.GetModel(g => g.TaskId == taskId, out DownLoadPlatformInfo downLoadPlatformInfo))
            {
                return new CommonExecuteResult(new Exception("Please_reset_the_network_settings".GetWord()));
            }
            var AutoDownLoadFromPlatForms = GetPlatForms();
            // Takes the first plugin whose PlatformName equals the stored name; plugin instances
            // are created fresh on each call of GetPlatForms.
            SelectedAutoDownLoadFromPlatForm = AutoDownLoadFromPlatForms.FirstOrDefault(t => t.PlatformName == downLoadPlatformInfo.PlatformName);
            if (SelectedAutoDownLoadFromPlatForm == null)
            {
                return new CommonExecuteResult(new Exception("Unable_to_find_the_download_method_please_reset_format".GetWord(downLoadPlatformInfo.PlatformName)));
            }
            List<IDownLoadDataParser> DownLoadDataParsers = SetDownLoadPlatformInfoBLL.DOWNLOADPARSEIES;
            // The parser comes from the static list and is matched by its Name against the stored
            // original-data format.
            SelectedDownLoadDataParser = DownLoadDataParsers.FirstOrDefault(t => t.Name == downLoadPlatformInfo.OrglDFormat);
            if (SelectedDownLoadDataParser == null)
            {
                return new CommonExecuteResult(new Exception("NoFoundReportFormat".GetWord(downLoadPlatformInfo.OrglDFormat)));
            }
            {
                // The block scopes a local studyPoints list that hides the field; its rows are
                // appended to the field below.
                TMOSDbManager<StudyPoint> spbll = new TMOSDbManager<StudyPoint>(CurrentProject.DBName);
                var _res = spbll.ListAll(out List<StudyPoint> studyPoints);
                if (!_res)
                {
                    return new CommonExecuteResult(spbll.LastException);
                }
                this.studyPoints.AddRange(studyPoints);
            }
            // The saver is prepared before downloading starts, so it is ready when the first
            // collection is saved.
            await orglDCollectionSaver.IntialAsync();
            SelectedAutoDownLoadFromPlatForm.OnMsgBroadCast = OnPlatFormMsgBraodCast;
            // Registering this object as download handler makes the platform deliver its
            // collections to AddCollectionToProcessQueue.
            SelectedAutoDownLoadFromPlatForm.DownLoadDataHandler = this;
            SelectedAutoDownLoadFromPlatForm.SetDownLoadSetting(downLoadPlatformInfo);
            this.Description = SelectedAutoDownLoadFromPlatForm.GetDescription(downLoadPlatformInfo);
            // The worker is started before StartDownLoad, so collections that arrive at once are
            // processed.
            CommonProcessLoop.Start(this.handleDataCollectionAsync);
            // The platform's start result becomes the result of ReadyAsync.
            return SelectedAutoDownLoadFromPlatForm.StartDownLoad();
        }

        private DateTime? lastDownLoadDate = null;
        public DateTime? LastDownLoadDate
        {
            get
            {
                return lastDownLoadDate;
            }
            set
            {
                lastDownLoadDate = value;
                risPropertyChanged(nameof(LastDownLoadDate));
            }
        }
        public int GetMaxCyc()
        {
            long taskId = this.Task.ID;
            // Takes the largest CYC among the original-data rows of this task.
            orgldBLL.Max(t => t.CYC, t => t.TaskId == taskId, out int cyc);
            return cyc;
        }
        public string Description { get; private set; }


        [Description("重新设置点名")]
        private void ReSetPointName(BaseDataCollection dataCollection)
        {
            // Reset settings are reloaded from the database for every collection. If the list call
            // fails, names stay as they are.
            var pointnamereseetbl = new PointNameResetSettingBLL(CurrentProject.DBName)
            {
                MsgBroadCast = (msg, s) => { MsLogger.WriteLogger(msg, LogType.RealTime); }
            };
            long taskId = this.Task.ID;
            if (pointnamereseetbl.List(g => g.TaskId == taskId, out List<PointNameResetSetting> pointNameResetSettings))
            {
                foreach (var data in dataCollection.OriginalDatas)
                {
                    // The first setting whose source matches wins. For example, a setting A1→B1
                    // renames a row A1 to B1. The new name is not looked up again, so chains such
                    // as A1→B1→C1 take only one step.
                    var preset = pointNameResetSettings.FirstOrDefault(t => t.SourcePointName == data.POINT_NAME);
                    if (preset != null)
                    {
                        data.POINT_NAME = preset.TargetPointName;
                    }
                }
            }
        }



        [Description("根据本机库，设置一下测站高、目标高。")]
        private void SetHeight(List<StudyPoint> pointIds, BaseDataCollection dataCollection)
        {
            // Station rows take STATION_HIGHT from the study point named like the station, and
            // target rows take TargetHeight from the point of the same name. Rows without a match
            // keep their values.
            foreach (var data in dataCollection.CycInfos)
            {
                var p1 = pointIds.FirstOrDefault(t => t.POINT_NAME == data.STATION_NAME);
                if (p1 == null) { continue; }
                data.STATION_HIGHT = p1.STATION_HIGHT;
            }
            foreach (var data in dataCollection.OriginalDatas)
            {
                var p1 = pointIds.FirstOrDefault(t => t.POINT_NAME == data.POINT_NAME);
                if (p1 == null) { continue; }
                data.TargetHeight = p1.TargetHeight;
            }
        }

        private void OnPlatFormMsgBraodCast(IAutoDownLoadFromPlatForm platForm, string msg)
        {
            MsLogger.WriteLogger(msg, LogType.RealTime);
        }


        /// <summary>
        /// These operator members only report success or completion. A download-driven task has no
        /// measuring, pausing or instruments, and GetTSs returns an empty list.
        /// </summary>
        public Task<CommonExecuteResult> GoonByUser()
        {
            return CommonExecuteResult.Success.ToResult();
        }

        public Task<CommonExecuteResult> PauseByUser()
        {
            return CommonExecuteResult.Success.ToResult();
        }

        public Task StartMeasure()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public Task Test()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void PauseBySysSuspend()
        {

        }

        public void UpdateSetting(TMOSSetting TMOSSetting)
        {

        }

        public bool IsPauseByUserState { get; set; }

        public List<TMOSTS> GetTSs()
        {
            return new List<TMOSTS>();
        }

        public bool IsFinishTotalMeasure { get; set; }

        /// <summary>
        /// Creates instances of every platform plugin found in the plugin folder by the configured
        /// patterns.
        /// </summary>
        public static List<IAutoDownLoadFromPlatForm> GetPlatForms()
        {
            return PlugInTool.GetInstances<IAutoDownLoadFromPlatForm>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        public Action<ChQualityOverFlowArgs> NotifyOneStOneChQualityOverFlowCallBack { get; set; }
        public Action<PointReadingDiffOverFlowArgs> NotifyPointReadingDiffOverFlowCallBack { get; set; }

        /// <summary>
        /// Pairs a queued collection with the callback of whoever queued it.
        /// </summary>
        class ProcessContent
        {
            public BaseDataCollection DataCollection { get; set; }
            public Action<string> ProcessCallBack { get; set; }
        }

        /// <summary>
        /// Counts the answers for one collection and also serves as the lock object for that count.
        /// </summary>
        class ProcessDataCollection
        {
            public BaseDataCollection DataCollection { get; set; }
            public int HandleTimes { get; set; }
        }
    }
}

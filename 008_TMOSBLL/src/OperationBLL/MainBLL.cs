/*
 * Serves as the application's central business-logic hub. A static constructor starts a one-second
 * timer and a file-based watchdog, and each instance owns per-area BLL objects that InitialBLL
 * wires to one another as providers and event sinks. InitialAsync or SimpleInitialization runs
 * that wiring; InitialAsync also reads service tips, licensing and version data and loads
 * projects, while InitialBLL itself starts plugin loading in the background. When a project check
 * finishes, the project is pushed into the BLLs, auto tasks are opened and stations connected.
 * Traverse inference results come back through FinishInferHandle and AddSpToProject, which write
 * reflectors, points, teams, correction templates and tasks into a chosen project's database in a
 * fixed order.
 */
using FMOS_UPDATE;
using FreeSqlEx;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControl.Manager.RainGauge;
using TsControlor;
using TsControlor.BLL;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using QuariLor.TraverseNet;

using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Holds the project-wide BLL graph and the UI-bound status strings; Instance points at the
    /// most recently constructed object so other code can reach it statically.
    /// </summary>
    public class MainBLL : AlveTix.OtherModel.MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances; created and configured once in the static constructor, so
        /// StopWatchDog can rely on its TargetProgram.
        /// </summary>
        private static AlveTix.OtherModel.APPTool.WatchDog watchDog;

        /// <summary>
        /// Used as the watchdog's target program name, which StopWatchDog also passes to killApp.
        /// </summary>
        public const string WatchDogName = "T-MOS-WatchDog";

        /// <summary>
        /// Started once for the whole process in the static constructor and disposed at the end of
        /// Dispose.
        /// </summary>
        public static Timer HeartBreakTimmer { get; private set; }

        /// <summary>
        /// 服务维护电话
        /// </summary>
        private string severPhone;

        static string VersionFile;

        /// <summary>
        /// Runs once before first use of the type: resolves the version file beside the executable,
        /// starts the auto-resetting one-second timer, and configures the watchdog to use an
        /// activity file; the watchdog is started here only when Config.UseWatchdog is set.
        /// </summary>
        static MainBLL()
        {
            VersionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "版本信息.txt");

            HeartBreakTimmer = new Timer();
            HeartBreakTimmer.AutoReset = true;
            HeartBreakTimmer.Interval = 1000.0;
            HeartBreakTimmer.Start();

            watchDog = new AlveTix.OtherModel.APPTool.WatchDog();
            watchDog.UseFile = true;
            watchDog.TargetProgram = WatchDogName;
            watchDog.TargetProgramActiveFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "T-MOS-WatchDog_self_ActiveFile.txt");

            // Without this flag the watchdog stays configured but idle until StartWatchDog is
            // called from the UI.
            if (Config.UseWatchdog)
            {
                watchDog.StartWatchDog();
            }

        }

        /// <summary>
        /// Starts the already configured watchdog on request from the UI and passes its result
        /// through unchanged.
        /// </summary>
        public static async Task<QuariLor.CommonExecuteResult> StartWatchDog()
        {
            return (await watchDog.StartWatchDogFromUi());
        }

        /// <summary>
        /// Kills the watchdog's target process by name first, then stops watching, so the stopped
        /// watcher does not act on the process going away.
        /// </summary>
        public static void StopWatchDog()
        {
            if (watchDog != null)
            {
                AppTool.killApp(watchDog.TargetProgram);
                watchDog.StopWatchDog();
            }
        }


        /// <summary>
        /// 参数业务逻辑处理
        /// </summary>
        public SettingBLL SettingBLL { get; private set; }


        /// <summary>
        /// Looks up a reflector by exact name in the current project's database; returns false with
        /// a null reflectorDefine when no project is selected, otherwise the lookup's own result.
        /// </summary>
        public bool GetReflector(string reflectorName, out TMOSReflectorDefine reflectorDefine)
        {
            if (this.SpBLL.CurrentProject == null)
            {
                reflectorDefine = null;
                return false;
            }
            // A fresh reflector BLL per call, bound to the current project's database name and
            // forwarding its messages to this object's broadcaster.
            var reflectorBLL = new TMOSReflectorDefineBLL(this.SpBLL.CurrentProject.DBName) { MsgBroadCast = this.risMsgBroadCast };
            return reflectorBLL.GetModel(r => r.NAME == reflectorName, out reflectorDefine);
        }


        /// <summary>
        /// 数据业务逻辑处理
        /// </summary>
        public DataBLL DataBLL { get; private set; }

        /// <summary>
        /// 服务维护电话
        /// </summary>
        public string SeverPhone
        {
            get
            {
                return severPhone;
            }
            set
            {
                Set<string>(ref severPhone, value);
            }
        }
        /// <summary>
        /// 服务商
        /// </summary>
        private string severFirm = "ValsaVel";
        /// <summary>
        /// 服务商
        /// </summary>
        public string SeverFirm
        {
            get
            {
                return severFirm;
            }
            set
            {
                Set<string>(ref severFirm, value);
            }
        }


        /// <summary>
        /// 授权状态信息
        /// </summary>
        private string licenseInfo = QuariLor.FormatHelper.GetWord("Empty");
        /// <summary>
        /// 授权状态信息
        /// </summary>
        public string LicenseInfo
        {
            get
            {
                return licenseInfo;
            }
            set
            {
                Set<string>(ref licenseInfo, value);
            }
        }
        /// <summary>
        /// 最新版本信息
        /// </summary>
        private string newestVersion = QuariLor.FormatHelper.GetWord("Empty");
        /// <summary>
        /// 最新版本信息
        /// </summary>
        public string NewestVersion
        {
            get
            {
                return newestVersion;
            }
            set
            {
                Set<string>(ref newestVersion, value);
            }
        }
        /// <summary>
        /// 更新说明
        /// </summary>
        private string updateTips = QuariLor.FormatHelper.GetWord("Empty");
        /// <summary>
        /// 软件更新状态
        /// </summary>
        private string updateStatus = QuariLor.FormatHelper.GetWord("UpdateChecking");
        /// <summary>
        /// 软件更新状态
        /// </summary>
        public string UpdateStatus
        {
            get { return updateStatus; }
            private set
            {
                Set<string>(ref updateStatus, value);
            }
        }
        /// <summary>
        /// 更新说明
        /// </summary>
        public string UpdateTips
        {
            get
            {
                return updateTips;
            }
            set
            {
                Set<string>(ref updateTips, value);
            }
        }


        /// <summary>
        /// 当前版本信息
        /// </summary>
        private string currentVersion = QuariLor.FormatHelper.GetWord("Empty");
        /// <summary>
        /// Assigned in the instance constructor, so it stays null until a MainBLL is created and is
        /// replaced if another one is created.
        /// </summary>
        public static MainBLL Instance { get; private set; }

        /// <summary>
        /// 当前版本信息
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                return currentVersion;
            }
            set
            {
                Set<string>(ref currentVersion, value);
            }
        }



        /// <summary>
        /// These BLLs are created with the instance but have no providers until InitialBLL runs;
        /// SettingBLL and DataBLL stay null until then.
        /// </summary>
        public TimeBLL TimeBLL { get; private set; } = new TimeBLL();

        public TeamController TeamBLL { get; } = new TeamController();

        public StationBLL StationBLL { get; } = new StationBLL();

        public ProjBLL ProjBLL { get; } = new ProjBLL();

        public RunningBLL RunningBLL { get; } = new RunningBLL();

        public ConnectionBLL ConnectionBLL { get; } = new ConnectionBLL();

        /// <summary>
        /// A public field rather than a property; InitialBLL hands it to SpBLL and StationBLL as
        /// their reflector provider.
        /// </summary>
        public ReflectorBLL ReflectorBLL = new ReflectorBLL();

        public TaskController TaskBLL { get; } = new TaskController();

        public SpBLL SpBLL { get; } = new SpBLL();

        /// <summary>
        /// Filled by ReadLocalServicesTips with help file names followed by entries from the tips
        /// text file.
        /// </summary>
        public List<string> Tips { get; } = new List<string>();

        /// <summary>
        /// Its token is given to ProjBLL in InitialBLL and cancelled in Dispose, so project work
        /// started with it can stop on shutdown.
        /// </summary>
        private System.Threading.CancellationTokenSource CancellationTokenSource { get; } = new System.Threading.CancellationTokenSource();

        public MainBLL()
        {
            Instance = this;
        }

        /// <summary>
        /// Wires every BLL to the others: ConnectionBLL serves as the station and instrument
        /// provider, SpBLL as the study point provider, TeamBLL as the team provider, SettingBLL as
        /// the setting provider, and RunningBLL as the task runner. SimpleInitialization and
        /// InitialAsync both call this; handlers are added with +=, so each call adds another
        /// subscription.
        /// </summary>
        private void InitialBLL()
        {
            // When ProjBLL finishes checking a selected project, the handler below spreads the
            // project to the other BLLs and connects its stations.
            ProjBLL.FinishCheckSelectedProjectEvent += ProjBLL_FinishCheckSelectedProjectEventAsync;
            ProjBLL.DisProcess += this.risDisProcess;
            ProjBLL.MsgBroadCastEvent += risMsgBroadCast;
            ProjBLL.CancellationToken = CancellationTokenSource.Token;
            // Connection tips are re-broadcast through this object's message channel.
            ConnectionBLL.OnTipNoticEvent += (string msg) =>
            {
                risMsgBroadCast(msg);
            };
            // A station that connects opens the auto-run tasks of the project it belongs to; a
            // station that disconnects ends its task.
            ConnectionBLL.TsConnnectEvent = async (ts) =>
            {
                await this.RunningBLL.OpenAutoRunTask((ts as TMOSTS).TMOSProject);
            };
            ConnectionBLL.TsBreakConnectEvent = async (ts) =>
            {
                await this.RunningBLL.EndTask((ts as TMOSTS));
            };
            SpBLL.DisProcess += this.risDisProcess;
            SpBLL.MsgBroadCastEvent += risMsgBroadCast;
            SpBLL.TMOSTsProvider = ConnectionBLL;
            SpBLL.ReflectorProvider = ReflectorBLL;
            StationBLL.StudyPointProvider = SpBLL;
            StationBLL.InstrumentProvider = ConnectionBLL;
            StationBLL.TMOSTsProvider = ConnectionBLL;
            StationBLL.ReflectorProvider = ReflectorBLL;
            // SettingBLL and DataBLL are built here because their constructors take SpBLL, so they
            // exist only after this method has run.
            SettingBLL = new SettingBLL(SpBLL);
            SettingBLL.UpDateSettingEvent += SettingBLL_UpDateSettingEvent;
            RunningBLL.TMOSTsProvider = ConnectionBLL;
            RunningBLL.DisProcess += this.risDisProcess;
            RunningBLL.TMOSSettingProvider = SettingBLL;
            TeamBLL.StudyPointProvider = SpBLL;
            TaskBLL.DisProcess += this.risDisProcess;
            TaskBLL.TaskRunner = RunningBLL;
            TaskBLL.StudyPointProvider = SpBLL;
            TaskBLL.TeamProvider = TeamBLL;
            TaskBLL.DateTaskProvider = TimeBLL;
            TaskBLL.TMOSSettingProvider = SettingBLL;
            TaskBLL.InstrumentProvider = ConnectionBLL;
            TaskBLL.TMOSTsProvider = ConnectionBLL;
            SpBLL.TeamProvider = TeamBLL;
            ConnectionBLL.StudyPointProvider = SpBLL;
            ConnectionBLL.TeamProvider = TeamBLL;
            ConnectionBLL.TaskProvider = TaskBLL;
            // NotifyViewModelProjectSelected dereferences DataBLL and SettingBLL, so it must not
            // run before this point.
            DataBLL = new DataBLL(this.SpBLL);
            DataBLL.TaskProvider = TaskBLL;

            // The callback fires after wiring but before plugin loading, which runs on a
            // background task and may still be in progress when this method returns.
            BLLIntialFinishCallBack?.Invoke();
            //加载接口实现
            loadInterfaceImpl();
        }

        /// <summary>
        /// 加载接口实现
        /// </summary>
        private static void loadInterfaceImpl()
        {
            // Runs unawaited, so callers continue while plugin implementations load one interface
            // after another; exceptions inside this task do not reach the caller.
            Task.Run(() =>
            {
                //加载上传接口实现类
                PlugInTool.LoadInterfaceImpl<IUpLoadToPlatform>(Config.PlugInDllDir, Config.CoreDllPatterns);

                //设备保护罩接口
                PlugInTool.LoadInterfaceImpl<TsControlor.IProtectCover>(Config.PlugInDllDir, Config.CoreDllPatterns);
                PlugInTool.LoadInterfaceImpl<TsControlor.IProtectCoverProtocol>(Config.PlugInDllDir, Config.CoreDllPatterns);

                //加载通信模块接口实现类
                PlugInTool.LoadInterfaceImpl<ICommunicationModule>(Config.PlugInDllDir, Config.CoreDllPatterns);
                //加载雨量计接口实现类
                PlugInTool.LoadInterfaceImpl<IRainFallProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
                PlugInTool.LoadInterfaceImpl<IRainFallProtocol>(Config.PlugInDllDir, Config.CoreDllPatterns);
                //加载温压仪接口实现类
                PlugInTool.LoadInterfaceImpl<TsControlor.ITempPressureProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
                PlugInTool.LoadInterfaceImpl<TsControlor.ITempPresureProtocol>(Config.PlugInDllDir, Config.CoreDllPatterns);

                PlugInTool.LoadInterfaceImpl<ITaskControlPlatform>(Config.PlugInDllDir, Config.CoreDllPatterns);

                //加载平台文件保存接口实现类
                PlugInTool.LoadInterfaceImpl<IPlatFormOrglDSaveAs>(Config.PlugInDllDir, Config.CoreDllPatterns);
                //加载平台文件保存接口实现类
                PlugInTool.LoadInterfaceImpl<IPlatFromResultDSaveAs>(Config.PlugInDllDir, Config.CoreDllPatterns);
            });
        }

        /// <summary>
        /// bll初始化完成回调
        /// </summary>
        public Action BLLIntialFinishCallBack { get; set; }
        /// <summary>
        /// Raised only after connection work for a project finishes and only if that project is
        /// still ProjBLL's selection.
        /// </summary>
        public event Action<TMOSProject> CurrentProjectChangedEvent;

        /// <summary>
        /// Forwards setting changes to RunningBLL so running tasks receive the new setting together
        /// with its project.
        /// </summary>
        private void SettingBLL_UpDateSettingEvent(TMOSSetting Setting, TMOSProject TMOSProject)
        {
            RunningBLL.UpDateSetting(Setting, TMOSProject);
        }

        /// <summary>
        /// Order matters: the project is first pushed into the BLLs, then auto-run tasks for unused
        /// stations are opened, then auto stations are connected. The selection is compared by
        /// DBName after the awaits, so the event fires only when the selected project still
        /// matches.
        /// </summary>
        private async Task ProjBLL_FinishCheckSelectedProjectEventAsync(TMOSProject TMOSProject)
        {
            NotifyViewModelProjectSelected(TMOSProject);
            await this.RunningBLL.OpenAutoRunUnUseTsTaskAsycn(TMOSProject);
            await this.ConnectionBLL.ConnectAutoTsAsync(TMOSProject);
            if (ProjBLL.SelectProject != null && ProjBLL.SelectProject.DBName == TMOSProject.DBName)
            {
                CurrentProjectChangedEvent?.Invoke(TMOSProject);
            }
        }

        /// <summary>
        /// Sets the same project on nine BLLs; ProjBLL and RunningBLL are not updated here.
        /// </summary>
        public void NotifyViewModelProjectSelected(TMOSProject TMOSProject)
        {
            ConnectionBLL.CurrentProject = TMOSProject;
            StationBLL.CurrentProject = TMOSProject;
            SettingBLL.CurrentProject = TMOSProject;
            SpBLL.CurrentProject = TMOSProject;
            TeamBLL.CurrentProject = TMOSProject;
            TimeBLL.CurrentProject = TMOSProject;
            DataBLL.CurrentProject = TMOSProject;
            TaskBLL.CurrentProject = TMOSProject;
            ReflectorBLL.CurrentProject = TMOSProject;

        }

        /// <summary>
        /// Wires the BLLs and refreshes the project list without the progress, licensing, version
        /// and log steps of InitialAsync.
        /// </summary>
        public async Task SimpleInitialization()
        {
            InitialBLL();
            await this.ProjBLL.RefreshAsync();
        }

        /// <summary>
        /// Reports progress as value out of 6; value is captured by the lambda, so the four reports
        /// inside the task send 1 to 4 and the two after it send 5 and 6. A failed license check
        /// returns after the third report, skipping version reading and the rest of startup.
        /// </summary>
        public async Task<QuariLor.CommonExecuteResult> InitialAsync()
        {
            int max = 6;
            //bll初始化
            int value = 1;
            // Wiring, tips, licensing and version reading run on a thread-pool thread; their
            // property setters therefore run off the caller's thread.
            QuariLor.CommonExecuteResult iniRes = await Task.Run(() =>
            {
                InitialBLL();

                //提示初始化
                risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));
                ReadLocalServicesTips();
                risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));

                var authorityResult = ReadAuthority();

                risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));
                // The license result is returned unchanged, so the caller sees the exact failure
                // from GetAuthorityBLL.
                if (!authorityResult.IsSuccess)
                {
                    return authorityResult;
                }
                ReadCurrentVersion();

                risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));

                return QuariLor.CommonExecuteResult.Success;
            });



            // Projects are loaded only after a successful license check.
            if (!iniRes.IsSuccess)
            {
                return iniRes;
            }

            await ProjectBLLInitialAysnc();
            risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));
            // Old log folders are removed only after projects have loaded.
            ClearLog();
            risDisProcess(max, value++, QuariLor.FormatHelper.GetWord("Initializing"));
            // The SQL logging flag is copied from Config here, so changing Config afterwards has
            // no effect until the next call.
            FreeSqlHelper.LogSql = Config.LogSql;
            FileHelper.WriteString(StartCloseLogFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "启动软件\r\n");
            return QuariLor.CommonExecuteResult.Success;
        }

        /// <summary>
        /// 清理超过10天的日志文件
        /// </summary>
        private void ClearLog()
        {
            // Log folders are taken from the Log directory beside the executable; if that
            // directory cannot be listed, nothing is deleted.
            string logRootDir = AppDomain.CurrentDomain.BaseDirectory + "Log";
            List<FileInfo> files = new List<FileInfo>();
            try
            {

                // Each subfolder is wrapped in a FileInfo only to read its LastWriteTime; one bad
                // entry is skipped rather than ending the scan.
                foreach (var item in Directory.GetDirectories(logRootDir))
                {
                    try
                    {
                        files.Add(new FileInfo(item));
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                return;
            }
            // The test is strictly greater than 10 days: a folder last written 11 days ago is
            // deleted with its contents, one written 10 days ago is kept, and deletion failures
            // are ignored.
            foreach (var item in files.Where(t => (DateTime.Now - t.LastWriteTime).TotalDays > 10))
            {
                try
                {
                    Directory.Delete(item.FullName, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 预加载数据，主要是为了方便其他操作如测量等的时候能直接运行，节省正式作业时候打开项目的时间
        /// </summary>
        /// 
        public void PrepareDataInAdvance()
        {
            // With auto start on system start, projects are set up by ProjectBLLInitialAysnc
            // instead, so nothing is preloaded here.
            if (Config.AutoStartUpWhileSysStart)
            {
                return;
            }

            // Preloading needs a selected project; points are refreshed first, then stations, then
            // tasks.
            if (this.ProjBLL.SelectProject != null)
            {
                this.SpBLL.Refresh(true);
                this.StationBLL.Refresh();
                TaskBLL.Refresh();
            }
        }


        /// <summary>
        /// Always refreshes the project list first. Without auto start only the default project
        /// becomes current.
        /// </summary>
        public async Task ProjectBLLInitialAysnc()
        {
            await this.ProjBLL.RefreshAsync();

            if (!Config.AutoStartUpWhileSysStart)
            {
                await this.ProjBLL.SetDefaultProjectAsCurrentProject(true);
                return;
            }
            // With auto start, every project not flagged NotAllowAutoStartUp is set as current in
            // list order, each awaited before the next.
            foreach (var p in this.ProjBLL.ProjectList)
            {
                if (p.NotAllowAutoStartUp)
                {
                    continue;
                }
                await this.ProjBLL.SetProjectAsCurrentProject(p,true);
            }

        }
        /// <summary>
        /// Volatile so a Dispose call from another thread sees the flag without caching.
        /// </summary>
        private volatile bool isDisposed = false;

        /// <summary>
        /// Startup and shutdown lines are written to this file inside the Log folder.
        /// </summary>
        private string StartCloseLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "启动日志.txt");

        public bool IsDisposed
        {
            get { return isDisposed; }
            private set { isDisposed = value; }
        }
        /// <summary>
        /// Not IDisposable; the flag is set before any work, so a second call returns at once even
        /// while the first is still awaiting.
        /// </summary>
        public async Task Dispose(bool isLogOff = false)
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            // Cancelling first lets ProjBLL work using this token stop before connections are torn
            // down.
            this.CancellationTokenSource.Cancel();
            MainBLL.StopWatchDog();
            FileHelper.WriteString(StartCloseLogFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + QuariLor.FormatHelper.GetWord("ShutDownApplication"));
            // On log-off the database settings are not saved but the database helpers are still
            // released.
            if (!isLogOff)
            {
                DBSetting.GetSetting().SaveSetting();
            }
            FreeSqlHelper.ReleaseAllHelpers(DBSetting.GetSetting());
            // Running tasks are ended before stations are removed.
            await this.RunningBLL.EndAllTask();

            // Copies TsList to an array first, so the loop does not enumerate the live list while
            // RemoveTs runs; null entries are skipped.
            var ts = this.ConnectionBLL.TsList.ToArray();

            foreach (var item in ts)
            {
                if (item != null)
                {
                    await this.ConnectionBLL.RemoveTs(item);
                }
            }


            // Disposes the static timer, so it stays stopped for any later instance in the same
            // process.
            HeartBreakTimmer.Dispose();

        }

        /// <summary>
        /// Holds the first run of digits found in the first version line, such as 3 from a line
        /// V3.2.1.
        /// </summary>
        public static string VersionInfo { get; set; }

        /// <summary>
        /// Reads version text from the version file; if that file cannot be read or is blank, falls
        /// back to the entry assembly's embedded resource, and returns without changing anything
        /// when neither exists.
        /// </summary>
        private void ReadCurrentVersion()
        {
            //版本信息
            string version;
            string encode;

            if (!FileHelper.ReadString(VersionFile, out version, out encode) 
                || string.IsNullOrWhiteSpace(version))
            {
                var entry = Assembly.GetEntryAssembly();
                using (var sm = entry?.GetManifestResourceStream("TMOS.VersionInfo.txt"))
                {
                    if (sm == null) return;
                    using (var sr = new System.IO.StreamReader(sm))
                    {
                        version = sr.ReadToEnd();
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(version))
            {
                // Only the first non-empty line counts; for text V2.4.1 followed by release notes,
                // CurrentVersion gets the normalized first line and VersionInfo gets 2.
                var strs = version.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length < 1) return;
                // Without a digit in that line, neither CurrentVersion nor VersionInfo is changed.
                var m = Regex.Match(strs[0], @"(\d+)");
                if (m.Success)
                {
                    CurrentVersion = UpdateVersionComparer.Normalize(strs[0]);
                    VersionInfo = m.Groups[1].ToString();
                }
            }
        }


        /// <summary>
        /// The subscriber picks the target project and sets IsContinue; without a subscriber
        /// AddSpToProject does nothing.
        /// </summary>
        public event Action<FinishInferEventArgs> FinishInferTraverseEvent;
        /// <summary>
        /// Writes inference results into a project chosen by the event subscriber. The steps run in
        /// dependency order: reflectors resolve ReflectorId, points and instruments get database
        /// IDs, teams and point members use those IDs, correction and name-reset templates are
        /// stored with TaskId -1, and tasks copy the templates. Each failure clears the progress
        /// display and stops; earlier writes stay in the database.
        /// </summary>
        public void AddSpToProject(IEnumerable<InferApproCoord> coords, IEnumerable<BaseHdVdHarCorrection> hdVdHarCorrections, IEnumerable<BaseCenteringCorr> baseCenteringCorrs, IEnumerable<BasePointNameResetSetting> basePointNameResetSettings)
        {
            if (FinishInferTraverseEvent == null)
            {
                return;
            }

            // The subscriber receives a copy of the current project list to choose from.
            FinishInferEventArgs eventArgs = new FinishInferEventArgs();
            eventArgs.TMOSProjects.AddRange(this.ProjBLL.ProjectList);

            FinishInferTraverseEvent.Invoke(eventArgs);

            // Both a confirmation and a selected project are needed; IsContinue starts false, so a
            // subscriber that sets nothing cancels.
            if (!eventArgs.IsContinue || eventArgs.SelectedProject == null)
            {
                return;
            }

            if (!addReflectors(eventArgs.SelectedProject, coords))
            {
                risDisProcess(0, 0);
                return;
            }

            if (!addNewInstruAndSps(eventArgs.SelectedProject, coords))
            {
                risDisProcess(0, 0);
                return;
            }

            if (!addTeams(eventArgs.SelectedProject, coords, out var teams))
            {
                risDisProcess(0, 0);
                return;
            }
            // Correction and name-reset results are not checked, so a failed row does not stop
            // task creation.
            AddHdVdCorrections(coords, hdVdHarCorrections, eventArgs.SelectedProject);

            AddCenteringCoor(coords, baseCenteringCorrs, eventArgs.SelectedProject);

            AddPointNameResetSetting(basePointNameResetSettings, eventArgs.SelectedProject);


            if (!addTasks(eventArgs.SelectedProject, teams, coords))
            {
                risDisProcess(0, 0);
                return;
            }
            // Only reloads points in memory when the target project is the one currently selected,
            // compared by DBName.
            if (ProjBLL.SelectProject != null && ProjBLL.SelectProject.DBName == eventArgs.SelectedProject.DBName)
            {
                SpBLL.Refresh(true);
            }
            risDisProcess(0, 0);
            risMsgBroadCast(QuariLor.FormatHelper.GetWord("AddStudyPointToProjectTips"));
        }

        /// <summary>
        /// Stores each source-to-target name pair as a template row with TaskId -1; addTasks later
        /// copies every such row to each task.
        /// </summary>
        public static void AddPointNameResetSetting(IEnumerable<BasePointNameResetSetting> basePointNameResetSettings, TMOSProject pj)
        {
            PointNameResetSettingBLL pointNameResetSettingBLL = new PointNameResetSettingBLL(pj.DBName);
            foreach (BasePointNameResetSetting v in basePointNameResetSettings)
            {
                pointNameResetSettingBLL.Add(new TMOS_DAL.MODEL.PointNameResetSetting
                {
                    SourcePointName = v.SourcePointName,
                    TargetPointName = v.TargetPointName,
                    TaskId = -1,

                });
            }
        }

        /// <summary>
        /// Creates a template centering correction, TaskId -1 and FromCyc 1, for each input whose
        /// point, station and target names all exist among the new coordinates.
        /// </summary>
        private static void AddCenteringCoor(IEnumerable<InferApproCoord> coords, IEnumerable<QuariLor.TraverseNet.Adjust.BaseCenteringCorr> baseCenteringCorrs, TMOSProject pj)
        {
            TMOSCenteringCorrBLL tmosCenteringCorrBLL = new TMOSCenteringCorrBLL(pj.DBName);

            foreach (var item in baseCenteringCorrs)
            {
                var p = coords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                var st = coords.FirstOrDefault(t => t.POINT_NAME == item.StationName);
                var target = coords.FirstOrDefault(t => t.POINT_NAME == item.ToTarget);
                // An entry whose point, station or target is not among the new coordinates is
                // skipped without notice.
                if (p == null || st == null || target == null)
                {
                    continue;
                }

                // The IDs come from the coordinates, which were saved earlier, so they match the
                // point rows just added.
                tmosCenteringCorrBLL.Add(new TMOS_DAL.MODEL.TMOSCenteringCorr
                {
                    TaskId = -1,
                    POINT_NAME = item.POINT_NAME,
                    PointId = p.ID,
                    StationId = st.ID,
                    StationName = item.StationName,
                    FromCyc = 1,
                    ToTarget = item.ToTarget,
                    ToPointId = target.ID,
                    IsHorCorr = item.IsHorCorr,
                    IsVerCorr = item.IsVerCorr,
                    HarAppend = item.HarAppend,
                    VDAppend = item.VDAppend,
                    HdAppend = item.HdAppend

                });
            }
        }

        /// <summary>
        /// 新坐标添加反射器改正设置
        /// </summary>
        private static void AddHdVdCorrections(IEnumerable<InferApproCoord> coords, IEnumerable<BaseHdVdHarCorrection> hdVdHarCorrections, TMOSProject pj)
        {
            // Same pattern as AddCenteringCoor without a target point: each correction whose point
            // and station names are both found becomes a template row with TaskId -1 and FromCyc
            // 1.
            HdVdHarCorrectionBLL hdVdHarCorrectionBLL = new HdVdHarCorrectionBLL(pj.DBName);

            foreach (var item in hdVdHarCorrections)
            {
                var p = coords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                var st = coords.FirstOrDefault(t => t.POINT_NAME == item.StationName);

                if (p == null || st == null)
                {
                    continue;
                }
                hdVdHarCorrectionBLL.Add(new TMOS_DAL.MODEL.HdVdHarCorrection
                {
                    TaskId = -1,
                    POINT_NAME = item.POINT_NAME,
                    PointId = p.ID,
                    StationId = st.ID,
                    StationName = item.StationName,
                    FromCyc = 1,
                    HarAppend = item.HarAppend,
                    VDAppend = item.VDAppend,
                    HdAppend = item.HdAppend
                });
            }

        }

        /// <summary>
        /// Adds one instrument per distinct station name, then saves every coordinate as a study
        /// point, then fills StationId in a second pass once all IDs exist. For example, if point
        /// P1 lists station S1 and S1 comes later in the list, S1 has no ID yet during the first
        /// pass.
        /// </summary>
        private bool addNewInstruAndSps(TMOSProject SelectedProject, IEnumerable<InferApproCoord> coords)
        {
            risDisProcess(5, 1, QuariLor.FormatHelper.GetWord("ExecutingImportStudyPoints") + "...");
            // Distinct is deferred, so each later Contains call re-enumerates the coordinates.
            IEnumerable<string> stNames = coords.Select(s => s.StationName).Distinct();

            InstrumentBLL instrumentBLL = new InstrumentBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };
            StudyPointBLL spBLL = new StudyPointBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };
            foreach (var stName in stNames)
            {

                if (string.IsNullOrEmpty(stName))
                {
                    continue;
                }
                var newinstr = new Instrument { Name = stName };
                // Adds the instrument only when the existence query succeeded and reported no
                // match.
                if (instrumentBLL.Exists(s => s.Name == newinstr.Name, out var i) && !i)
                {
                    instrumentBLL.Add(newinstr);
                }

            }

            foreach (var sp in coords)
            {
                // Points without a reflector fall back to the mini prism name and id. Points with a
                // reflector keep the id that addReflectors resolved earlier.
                sp.ReflectorName = sp.Reflector != null ? sp.Reflector.NAME : ReflectorDefine.L_MINI_PRISM.NAME;
                if (sp.Reflector == null)
                {
                    sp.ReflectorId = TMOSReflectorDefineBLL.L_MINI_PRISM.ID;
                }
                // Input angles in degrees are stored as formatted angle strings; AddSpToTraverse
                // parses them back with ParseAngleToDegree.
                sp.orglHar = QuariLor.FormatHelper.DegreeAngToStringAng(sp.InputHar, 1, QuariLor.AngleStrFormat.NORMAL_ANGLE);
                sp.orglVar = QuariLor.FormatHelper.DegreeAngToStringAng(sp.InputVar, 1, QuariLor.AngleStrFormat.NORMAL_ANGLE);
                // A point that is itself a station gets its own name as instrument name.
                if (stNames.Contains(sp.POINT_NAME))
                {
                    sp.Instrument_Name = sp.POINT_NAME;

                }
                // Stops at the first point that fails to save; points already added stay.
                if (!spBLL.Add(sp))
                {
                    return false;
                }

            }

            // Each point's StationId is set to the ID of the coordinate named as its station, and
            // the point is saved again; points whose station is not among the coordinates keep
            // their StationId.
            foreach (var sp in coords)
            {
                var st = coords.FirstOrDefault(t => t.POINT_NAME == sp.StationName);
                if (st != null)
                {
                    sp.StationId = st.ID;
                    spBLL.Update(sp);
                }
            }

            return true;
        }


        /// <summary>
        /// Builds one team per station name listed in a point's MeasureBySts, reusing a team
        /// already gathered in this run, then one from the database, and creating it otherwise.
        /// Each point-station pair adds a point member, and the list of teams is returned for
        /// addTasks.
        /// </summary>
        private bool addTeams(TMOSProject SelectedProject, IEnumerable<InferApproCoord> coords, out List<Team> teams)
        {
            risDisProcess(5, 2, QuariLor.FormatHelper.GetWord("ExecutingAddPointTeam") + "...");
            TeamBLL teamBLL = new TeamBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };
            PointMemberBLL pmBLL = new PointMemberBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };
            teams = new List<Team>();
            foreach (var sp in coords)
            {
                foreach (var st in sp.MeasureBySts)
                {
                    // The local list avoids a database lookup and a duplicate insert when the same
                    // station measures several points.
                    var tm = teams.Find(te => te.TEAM_NAME == st);
                    if (tm == null)
                    {
                        teamBLL.GetModel(t => t.TEAM_NAME == st, out tm);
                        if (tm == null)
                        {
                            tm = new Team
                            {
                                TEAM_NAME = st
                            };

                            if (!teamBLL.Add(tm))
                            {
                                return false;
                            }
                        }

                        teams.Add(tm);
                    }
                    var n = coords.FirstOrDefault(s => s.POINT_NAME == sp.POINT_NAME);
                    if (n == null)
                    {
                        break;
                    }
                    // Newly added members are also attached to the team object, so addTasks can
                    // read the first member's point name as BaseDir.
                    var pointMember = new PointMember
                    {
                        POINT_NAME = sp.POINT_NAME,
                        TEAM_NAME = st,
                        PointId = n.ID,
                        TeamId = tm.ID,
                    };
                    if (pmBLL.Add(pointMember))
                    {
                        tm.PointMembers.Add(pointMember);
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            return true;
        }


        /// <summary>
        /// Ensures each distinct reflector on the coordinates exists in the project database,
        /// adding a prism with its constant when the name is not found, then gives each coordinate
        /// a ReflectorId and ReflectorName.
        /// </summary>
        private bool addReflectors(TMOSProject SelectedProject, IEnumerable<InferApproCoord> coords)
        {
            risDisProcess(5, 4, QuariLor.FormatHelper.GetWord("ExecutingAddReflectors") + "...");
            StudyPointBLL spBLL = new StudyPointBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };

            TMOSReflectorDefineBLL refBLL = new TMOSReflectorDefineBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // Distinct compares ReflectorDefine objects, so the dictionary below gets one entry
            // per distinct reflector object.
            var refs = coords.Where(s => s.Reflector != null).Select(s => s.Reflector).Distinct();
            var newRefDic = new Dictionary<ReflectorDefine, long>();
            foreach (var rf in refs)
            {
                if (!refBLL.GetModel(rf.NAME, out var reflectorDefine))
                {
                    reflectorDefine = new TMOSReflectorDefine { RefressType = TsControlor.CMD.ReflectorType.Prism, NAME = rf.NAME, Prism_Constant = rf.Prism_Constant }; ;
                    if (!refBLL.Add(reflectorDefine))
                    {
                        return false;
                    }
                }
                newRefDic.Add(rf, reflectorDefine.ID);
            }
            // Points are matched by their reflector's name against the project's reflectors first,
            // then the default reflectors.
            var _RefBylmineTemp = newRefDic.Keys;

            foreach (var item in coords)
            {
                // Uses the reflector's own name when present, otherwise the name already set on
                // the point.
                var rf = _RefBylmineTemp.FirstOrDefault(t => t.NAME == (item.Reflector?.NAME ?? item.ReflectorName));
                if (rf == null)
                {
                    rf = TMOSReflectorDefineBLL.DefaultReflectors.FirstOrDefault(t => t.NAME == item.ReflectorName);
                }

                if (rf != null)
                {
                    // Reflectors from this run use the database ID recorded above; default
                    // reflectors keep their own ID. A point matching neither is left unchanged.
                    item.ReflectorId = newRefDic.TryGetValue(rf, out var newId) ? newId : rf.ID;
                    item.ReflectorName = rf.NAME;
                }

            }

            return true;
        }
        /// <summary>
        /// Creates or reuses one task per team, named after the team, sets its type and names from
        /// the project, and copies every template row with TaskId -1 to it. For example, with two
        /// teams and three template corrections, six correction copies are added.
        /// </summary>
        private bool addTasks(TMOSProject SelectedProject, List<Team> teams, IEnumerable<StudyPoint> newSps)
        {
            List<TMOSTask> newTasks = new List<TMOSTask>();
            risDisProcess(5, 3, QuariLor.FormatHelper.GetWord("ExecutingAddTask") + "...");
            TMOSTaskBLL taskBLL = new TMOSTaskBLL(SelectedProject.DBName) { MsgBroadCast = risMsgBroadCast };



            // The templates are read once before the loop, so every team gets the same set.
            HdVdHarCorrectionBLL hdVdHarCorrectionBLL = new HdVdHarCorrectionBLL(SelectedProject.DBName);
            hdVdHarCorrectionBLL.List(t => t.TaskId == -1, out var hdVdHarCorrections);
            TMOSCenteringCorrBLL tmosCenteringCorrBLL = new TMOSCenteringCorrBLL(SelectedProject.DBName);

            tmosCenteringCorrBLL.List(t => t.TaskId == -1, out var centeringCorrs);

            PointNameResetSettingBLL pointNameResetSettingBLL = new PointNameResetSettingBLL(SelectedProject.DBName);

            pointNameResetSettingBLL.List(t => t.TaskId == -1, out var pointNameResetSettings);

            foreach (var team in teams)
            {
                TMOSTask task;
                // An existing task with the team's name is reused; otherwise a new one is added so
                // that task.ID can be used below.
                if (!taskBLL.GetModel(s => s.TaskName == team.TEAM_NAME, out task))
                {
                    task = new TMOSTask
                    {
                        TaskName = team.TEAM_NAME
                    };
                    newTasks.Add(task);
                    if (!taskBLL.Add(task))
                    {
                        
                        return false;
                    }
                }
                task.TeamId = team.ID;
                task.ReportTeam = team.TEAM_NAME;
                task.DefaultTeam = team.TEAM_NAME;
                // All tasks get the single-station fixed type, and both setting name and date task
                // name are set to the project name.
                task.TaskType = TaskType.SingleStFxdMs;
                task.SettingName = SelectedProject.ProjectName;
                task.DateTaskName = SelectedProject.ProjectName;
                // BaseDir is the name of the first point member; a team with no members keeps the
                // existing BaseDir.
                if (team.PointMembers.Count > 0)
                {
                    task.BaseDir = team.PointMembers[0].POINT_NAME;
                }
                // The station point is the new point whose name equals the team name, as teams are
                // named after stations in addTeams.
                var newStudyPoints = newSps.FirstOrDefault(s => s.POINT_NAME == team.TEAM_NAME);
                if (newStudyPoints != null)
                {
                    task.StationId = newStudyPoints.ID;

                }


                // Copies keep the template rows intact, so each task gets its own rows pointing to
                // its ID.
                var newHdVdHarCorrections = hdVdHarCorrections.Select(t => t.Clone()).ToList();
                newHdVdHarCorrections.ForEach(t => t.TaskId = task.ID);
                hdVdHarCorrectionBLL.AddRange(newHdVdHarCorrections);


                var newCenteringCorrs = centeringCorrs.Select(t => t.Clone() as TMOSCenteringCorr).ToList();
                newCenteringCorrs.ForEach(t => t.TaskId = task.ID);
                tmosCenteringCorrBLL.AddRange(newCenteringCorrs);

                var newPointNameResetSettings = pointNameResetSettings.Select(t => t.Clone()).ToList();
                newPointNameResetSettings.ForEach(t => t.TaskId = task.ID);
                pointNameResetSettingBLL.AddRange(newPointNameResetSettings);
                // The task row is saved with its new fields only after its templates are copied; a
                // failed update stops the remaining teams.
                if (!taskBLL.Update(task))
                {
                    
                    return false;
                }

                
            }

            return true;
        }

        /// <summary>
        /// Turns study points into traverse input and adds them to an inference object that is
        /// created on first call and returned through ref, so later calls add to the same one.
        /// </summary>
        public void AddSpToTraverse(IEnumerable<StudyPoint> sps, List<TsLineStation> stations, ref TsLineInferBLL tsLineInferBLL_)
        {
            List<InputData> stdPoints = new List<InputData>();
            foreach (var sp in sps)
            {
                // Points with zero slope distance are left out of the input.
                if (sp.orglSd == 0)
                {
                    continue;
                }
                InputData inputData = new InputData
                {
                    POINT_NAME = sp.POINT_NAME,
                    N = sp.N,
                    E = sp.E,
                    Z = sp.Z,
                    StationName = sp.StationName,
                    dAvgHar = QuariLor.FormatHelper.ParseAngleToDegree(sp.orglHar),
                    dAvgVar = QuariLor.FormatHelper.ParseAngleToDegree(sp.orglVar),
                    dAvgSD = sp.orglSd,
                    IsPreSetControlPoint = sp.IsControlPoint,
                    IsInitialPoint = sp.IsInitialPoint,
                    IsPublicPoint = sp.IsPublicPoint,
                    Time = sp.SEARCH_TIME
                };
                // A point listed as its own station is passed with an empty station name.
                if (inputData.StationName == inputData.POINT_NAME)
                {
                    inputData.StationName = string.Empty;
                }
                // The reflector is set only when the current project has one with the point's
                // reflector name.
                if (this.GetReflector(sp.ReflectorName, out var re))
                {
                    inputData.Reflector = re;
                }
                stdPoints.Add(inputData);
            }


            // The new object reports results to FinishInferHandle, which leads to AddSpToProject.
            if (tsLineInferBLL_ == null)
            {
                tsLineInferBLL_ = new TsLineInferBLL();
                tsLineInferBLL_.FinishInferHandle = FinishInferHandle;
            }
            // With no usable points, nothing is passed to the inference object, although a new one
            // may still have been created.
            if (stdPoints.Count > 0)
            {
                tsLineInferBLL_.AddInputDatasToStationDataList(stdPoints, stations.ToArray());
            }

        }


        /// <summary>
        /// Callback for finished inference; it passes the results directly to AddSpToProject.
        /// </summary>
        public void FinishInferHandle(IEnumerable<InferApproCoord> coords, IEnumerable<BaseHdVdHarCorrection> hdVdHarCorrections, IEnumerable<BaseCenteringCorr> baseCenteringCorrs, IEnumerable<BasePointNameResetSetting> basePointNameResetSettings)
        {
            AddSpToProject(coords, hdVdHarCorrections, baseCenteringCorrs, basePointNameResetSettings);
        }


        /// <summary>
        /// Sets UpdateStatus to checking, then on a background task rereads the local version and
        /// compares it with the latest published one.
        /// </summary>
        public async Task GetUpdateInfoAsync()
        {
            UpdateStatus = QuariLor.FormatHelper.GetWord("UpdateChecking");
            try
            {
                // Exceptions thrown inside this task come back through the await and are handled
                // by the catch below.
                await Task.Run(() =>
                {
                    ReadCurrentVersion();
                    UpdateBLL updateBLL = new UpdateBLL();

                    var latest = updateBLL.GetLatestVersion();

                    // Without a published version, NewestVersion is cleared and UpdateTips keeps
                    // its previous text.
                    if (!latest.Available)
                    {
                        NewestVersion = "";
                        UpdateStatus = QuariLor.FormatHelper.GetWord("UpdateNoPublishedVersion");
                        return;
                    }

                    NewestVersion = UpdateVersionComparer.Normalize(latest.Version);
                    UpdateTips = latest.Description;
                    // A positive comparison result means an update is available; zero or negative
                    // means none; if the versions cannot be compared, the status is uncertain.
                    if (UpdateVersionComparer.TryCompare(NewestVersion, CurrentVersion, out var compareResult))
                    {
                        UpdateStatus = QuariLor.FormatHelper.GetWord(compareResult > 0 ? "UpdateAvailable" : "UpdateNotAvailable");
                        return;
                    }

                    UpdateStatus = QuariLor.FormatHelper.GetWord("UpdateVersionUncertain");
                });
            }
            catch (Exception)
            {

                // On any failure NewestVersion is cleared and the status becomes check failed.
                NewestVersion = "";
                UpdateStatus = QuariLor.FormatHelper.GetWord("UpdateCheckFailed");
            }
        }

        /// <summary>
        /// Reads service phone and provider from an INI file beside the executable, then collects
        /// tips from the help folder's file names and a semicolon-separated text file.
        /// </summary>
        private void ReadLocalServicesTips()
        {
            //读取服务商电话等信息
            AlveTix.IINIHelper iniHelper = DIC.GetInstance<AlveTix.IINIHelper>();
            iniHelper.IniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "服务信息.ini");
            // The section is looked up by name; if it is missing, default values are written to
            // the file but the properties keep their field defaults for this run.
            System.Collections.ArrayList sections = iniHelper.ReadSections();
            if (sections.Contains("服务信息"))
            {
                SeverPhone = iniHelper.IniReadValue("服务信息", "服务电话");
                SeverFirm = iniHelper.IniReadValue("服务信息", QuariLor.FormatHelper.GetWord("Service_unit"));
            }
            else
            {
                iniHelper.IniWriteValue("服务信息", "服务电话", "0000-00000000");
                iniHelper.IniWriteValue("服务信息", QuariLor.FormatHelper.GetWord("Service_unit"), "dorverel");
            }

            //读取帮助文档信息
            string tipDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TMOS帮助文档");
            // Only file names are added, not paths; a missing folder adds nothing.
            if (Directory.Exists(tipDir))
            {
                var helps = Directory.GetFiles(tipDir);
                foreach (var h in helps)
                {
                    Tips.Add(Path.GetFileName(h));
                }
            }

            string infoFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "提示信息.txt");
            FileHelper.ReadString(infoFile, out string info, out _, FileHelper.GetFileEncodeType(infoFile));

            // Empty entries are dropped, so text a;b;;c adds a, b and c.
            Tips.AddRange(info.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

        }

        /// <summary>
        /// Runs license initialization and puts a short summary into LicenseInfo when it succeeds;
        /// the result is returned for InitialAsync to check.
        /// </summary>
        private QuariLor.CommonExecuteResult ReadAuthority()
        {
            //授权
            GetAuthorityBLL getAuthorityBLL = new GetAuthorityBLL();
            var authorityResult = getAuthorityBLL.Initial();
            if (authorityResult.IsSuccess)
            {
                // A summary longer than 30 characters, or one with line breaks, is shortened for
                // display and the full text is broadcast. For example, a 45-character summary
                // becomes its first 30 characters with breaks as | plus an ellipsis.
                if (GetAuthorityBLL.Summy != null && (GetAuthorityBLL.Summy.Length > 30 || GetAuthorityBLL.Summy.Contains("\n")))
                {
                    LicenseInfo = GetAuthorityBLL.Summy.Length > 30 ? GetAuthorityBLL.Summy.Substring(0, 30).Replace("\n", "|") + "..." : GetAuthorityBLL.Summy.Replace("\n", "|");
                    this.ConnectionBLL.risMsgBroadCast(GetAuthorityBLL.Summy);
                }
                else
                {
                    LicenseInfo = GetAuthorityBLL.Summy;
                }


            }
            return authorityResult;
        }
    }

    /// <summary>
    /// Passed to FinishInferTraverseEvent subscribers: they read TMOSProjects, set SelectedProject
    /// and set IsContinue to true to go on.
    /// </summary>
    public class FinishInferEventArgs
    {
        /// <summary>
        /// Filled by AddSpToProject with ProjBLL's project list before the event is raised.
        /// </summary>
        public List<TMOSProject> TMOSProjects { get; } = new List<TMOSProject>();

        public TMOSProject SelectedProject { get; set; }

        /// <summary>
        /// 是否继续
        /// </summary>
        public bool IsContinue { get; set; } = false;
    }
}

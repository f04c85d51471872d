/*
 * Manages instrument connections for the currently selected project by extending a base connection
 * manager. Instrument records are read from each project's database into a cached list guarded by
 * instruListLocker, and connected TMOSTS objects live in TsList guarded by TsListLocker. A new
 * connection goes through CreateTs, which attaches power control, sensor, protect cover and
 * communication module plugins, then ConnectTsAsync, and finally InitialTs through the ready
 * callback. Separate lock tables stop two operations from driving one TMOSTS at once, and written
 * commands are forwarded to plugin handlers on a background task.
 */
using InTheHand.Net.Sockets;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using Unit = QuataLor.Async.Unit;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager;
using TsControl.Manager.RainGauge;
using TsControl.Manager.WindSpeedProvider;
using TsControl.Model;
using TsControlor;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;
using AlveTix;
using QuariLor;
using QuariLor.TraverseNet;

namespace TMOS_BLL.OperationBLL
{
    public class ConnectionBLL : BaseConnectionBLL, ITsConnController, IInstrumentProvider, ITMOSTsProvider
    {
        /// <summary>
        /// Raised with localized prompt text when a user action cannot go ahead, for example when
        /// no project or no connected instrument is selected.
        /// </summary>
        public event Action<string> OnTipNoticEvent;

        /// <summary>
        /// Data access for the current project's instruments, rebuilt each time CurrentProject
        /// changes so that it points at that project's database.
        /// </summary>
        protected InstrumentBLL instBll;

        private TMOSProject currentProject;
        /// <summary>
        /// 当前显示的项目（所有的仪器连接都将和该项目相关联）
        /// </summary>
        public TMOSProject CurrentProject
        {
            get => currentProject;
            set
            {
                // Null and the project already shown are ignored, so reselecting a project keeps
                // both the cache and the existing InstrumentBLL.
                if (value == null || value.Equals(currentProject))
                    return;
                lock (instruListLocker)
                {
                    // The cache is emptied before the project is switched, and the flag set below
                    // makes the next ProvideInstruments call reload it from the new database.
                    tempInstrumentList.Clear();
                }
                currentProject = value;
                needRefreshInstrumentList = true;
                // The new data-access object shares the broadcast callback, so its messages reach
                // the same listeners as this class's messages.
                instBll = new InstrumentBLL(value.DBName)
                {
                    MsgBroadCast = risMsgBroadCast
                };

                risPropertyChanged(nameof(CurrentProject));
            }
        }

        public IStudyPointProvider StudyPointProvider { get; set; }

        public ITeamProvider TeamProvider { get; set; }

        public ITaskProvider TaskProvider { get; set; }

        /// <summary>
        /// Reloads the instrument list, lets the base class refresh, then tries to auto-connect
        /// each cached instrument. The method is async void, so callers cannot await it and do not
        /// see its exceptions.
        /// </summary>
        public override async void Refresh()
        {
            if (CurrentProject == null)
            {
                OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedSelectProject"));
                return;
            }
            // ProvideInstruments reloads from the database only when the project has changed since
            // the last load.
            ProvideInstruments(CurrentProject);
            base.Refresh();
            // The instruments are copied into a snapshot under the lock, so auto-connecting does
            // not iterate the shared cache while other calls change it.
            List<BaseInstrument> instrs = new List<BaseInstrument>(tempInstrumentList.Count);
            lock (instruListLocker)
            {
                instrs.AddRange(tempInstrumentList);
            }
            await connectAutoTsAsync(instrs);
        }

        private bool isSelectTsTestHeartBreak = false;
        /// <summary>
        /// 是否选择了某个支持心跳测试的对象
        /// </summary>
        public bool IsSelectTsTestHeartBreak
        {
            get => isSelectTsTestHeartBreak;
            set
            {
                isSelectTsTestHeartBreak = value;
                risPropertyChanged(nameof(IsSelectTsTestHeartBreak));
            }
        }

        /// <summary>
        /// Set by the CurrentProject setter and cleared by ProvideInstruments once the cache has
        /// been reloaded.
        /// </summary>
        private bool needRefreshInstrumentList = false;

        new public TMOS_DAL.MODEL.Instrument SelectInstr
        {
            get => selectInstr as TMOS_DAL.MODEL.Instrument;
            set => Set(ref selectInstr, value);
        }

        /// <summary>
        /// The getter casts the base field, so anything stored there must be a TMOSTS.
        /// </summary>
        new public TMOSTS SelectTs
        {
            get => (TMOSTS)selectTs; set
            {
                selectTs = value;
                if (value != null)
                {
                    TMOS_DAL.MODEL.Instrument ins = value.Instrument as TMOS_DAL.MODEL.Instrument;
                    // The heartbeat test is offered when the instrument sends heartbeats or has
                    // power control; clearing the selection turns the option off.
                    IsSelectTsTestHeartBreak = ins.SendHeartBreak || ins.PowerControl;
                }
                else
                {
                    IsSelectTsTestHeartBreak = false;
                }
                risPropertyChanged(nameof(SelectTs));
            }
        }

        public bool AddDefaultStTeamTask { get; set; } = false;

        /// <summary>
        /// The base class asks for its instrument list through this override, which loads the list
        /// for the current project.
        /// </summary>
        protected override void GetInstrumentsList()
        {
            ProvideInstruments(CurrentProject);
        }

        /// <summary>
        /// Holds one PowerOffTool per TMOSTS, created lazily by Poff. Tools whose TMOSTS has left
        /// TsList are disposed the next time a new tool is added.
        /// </summary>
        private Dictionary<TMOSTS, PowerOffTool> powerOffTools = new Dictionary<TMOSTS, PowerOffTool>();
        /// <summary>
        /// Makes ConnectAutoTsAsync scan IPs and COM ports only on its first call for this
        /// instance.
        /// </summary>
        private bool isAutoScaned = false;

        /// <summary>
        /// Decides whether an instrument may be connected automatically. It must be flagged
        /// AutoConnect and not already connected under the same name and project database. The
        /// service method always qualifies. TCP needs its LocalIP among the scanned addresses, and
        /// COM needs its port name, in upper or lower case, among the scanned ports.
        /// </summary>
        private bool CanAutoConnect(TMOS_DAL.MODEL.Instrument instrument)
        {
            lock (TsListLocker)
            {
                // 非自动连接的不允许 设置为自动连接
                if (!instrument.AutoConnect)
                    return false;
                // 如果存在直接返回
                if (TsList.Exists(t => t.Instrument.Name == instrument.Name && (t as TMOSTS).TMOSProject.DBName == instrument.TMOSProject.DBName)) return false;
                if (instrument.Connect_METHOD == ConnectMethod.AllavoService)
                {
                    return true;
                }
                else if (instrument.Connect_METHOD == ConnectMethod.TcpClient && IpList.Contains(instrument.LocalIP))
                {
                    return true;
                }
                else if (instrument.Connect_METHOD == ConnectMethod.COM && (
                    ComList.Contains(instrument.COM.ToUpper()) || ComList.Contains(instrument.COM.ToLower())
                    ))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every newly created TMOSTS gets the broadcast handler and the ready callback. When the
        /// base signals readiness, SetTsPoonOrInitial runs and either runs Poon or only
        /// initializes.
        /// </summary>
        protected override void SetNewTsConnectCallBack(TSComunicationManager newTs)
        {
            newTs.TsMsgBroadCastEvent += newTs_TsMsgBroadCastEvent;
            newTs.ReadyForConnetInstrEvent = SetTsPoonOrInitial;
        }

        #region 仪器操作
        /// <summary>
        /// Works on the selected TMOSTS. If nothing is selected it raises a tip and sends no
        /// command.
        /// </summary>
        public async Task Poon()
        {
            if (SelectTs == null)
            {
                OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedSelectConnectedInstrument"));
                return;
            }
            await Poon(SelectTs);
        }

        /// <summary>
        /// The base class's connection test is carried out as a full initialization.
        /// </summary>
        protected override async Task TestConnection(TSComunicationManager Ts)
        {
            await InitialTs(Ts);
        }

        /// <summary>
        /// Instruments with power control go through the longer SetTsSupperPowerPoon path. The
        /// others call PowerOnAsync directly. An outer cancel stops at once, while a failed
        /// power-on is only broadcast and initialization still runs.
        /// </summary>
        public async Task Poon(TSComunicationManager Ts)
        {
            if (Ts == null)
                return;
            if (Ts.Instrument.PowerControl)
            {
                await SetTsSupperPowerPoon(Ts as TMOSTS);
            }
            else
            {
                using (CancelableOperation<TSExecuteResult<Unit>> opt = Ts.PowerOnAsync())
                {
                    TSExecuteResult<Unit> powerOnRes = await opt.Start();
                    if (powerOnRes.IsOutterCancel)
                        return;
                    if (!powerOnRes.IsSuccess)
                    {
                        risMsgBroadCast(Ts.Instrument.Name + " : " + powerOnRes.ErrorMessage);
                    }
                }
                await InitialTs(Ts);
            }
        }

        /// <summary>
        /// Runs SupperPowerOnAsync with the argument 45000, reports through broadcast whether the
        /// power control answered, waits 500 ms, then calls PowerOnAsync and initializes. A cancel
        /// at either step ends the sequence before initialization.
        /// </summary>
        private async Task SetTsSupperPowerPoon(TMOSTS Ts)
        {
            using (CancelableOperation<TSExecuteResult<Unit>> cl = Ts.SupperPowerOnAsync(45000L))
            {
                TSExecuteResult<Unit> res = await cl.Start();
                if (res.IsOutterCancel)
                    return;
                if (!res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("TipsAfterPowerControlNoResponseFormat",Ts.InstrumentName));
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("TipsAfterPowerControlResponseFormat",Ts.InstrumentName));
                }
            }
            // Because of ConfigureAwait(false), the rest of this method may continue off the
            // caller's synchronization context.
            await Task.Delay(500).ConfigureAwait(false);
            using (CancelableOperation<TSExecuteResult<Unit>> opt = Ts.PowerOnAsync())
            {
                TSExecuteResult<Unit> powerOnRes = await opt.Start();
                if (powerOnRes.IsOutterCancel)
                    return;
                if (!powerOnRes.IsSuccess)
                {
                    risMsgBroadCast(Ts.Instrument.Name + " : " + powerOnRes.ErrorMessage);
                }
            }
            await InitialTs(Ts);
        }

        /// <summary>
        /// Wired as ReadyForConnetInstrEvent. When the instrument record has PoonWhileConnect set,
        /// connecting also runs Poon; otherwise it only initializes.
        /// </summary>
        protected async Task SetTsPoonOrInitial(TSComunicationManager Ts)
        {
            var ts = (TMOSTS)Ts;
            var instru = ts.Instrument as TMOS_DAL.MODEL.Instrument;
            if (instru.PoonWhileConnect)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("SetPowerOnWhileCommConnectFormat",Ts.Instrument.Name));
                await Poon(ts);
            }
            else
            {
                await InitialTs(ts);
            }
        }

        /// <summary>
        /// Runs the power-off sequence through the PowerOffTool cached for this TMOSTS. Only when a
        /// new tool is created is the table swept, under TsListLocker, for tools whose TMOSTS is no
        /// longer in TsList; those tools are disposed and removed.
        /// </summary>
        public async Task Poff(TMOSTS ts)
        {
            if (!powerOffTools.ContainsKey(ts))
            {
                powerOffTools.Add(ts, new PowerOffTool(true).Apply(it =>
                {
                    it.TS = ts;
                    it.MsgBroadCastEvent = risMsgBroadCast;
                }));
                lock (TsListLocker)
                {
                    //这里清理一下breakTs
                    List<(TMOSTS, PowerOffTool)> breakTs = new List<(TMOSTS, PowerOffTool)>();
                    foreach (var item in powerOffTools)
                    {
                        if (!TsList.Contains(item.Key))
                        {
                            breakTs.Add((item.Key, item.Value));
                        }
                    }
                    foreach (var bt in breakTs)
                    {
                        bt.Item2.Dispose();
                        powerOffTools.Remove(bt.Item1);
                    }
                }
            }
            var powerOffTool = powerOffTools[ts];
            await powerOffTool.PowerOff(CancellationToken.None);
        }

        /// <summary>
        /// Unlike Poon, a missing selection here is reported through the broadcast channel and not
        /// through OnTipNoticEvent.
        /// </summary>
        public async Task Poff()
        {
            TMOSTS ts = SelectTs;
            if (ts == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectConnectedInstrument"));
                return;
            }
            await Poff(ts);
        }
        #endregion

        #region 仪器的增删查改
        /// <summary>
        /// Adds an instrument created elsewhere to the cache, but only when its project name
        /// matches the project being shown. Nothing is written to the database here.
        /// </summary>
        public void NotifyAddIntrument(TMOSProject TMOSProject, TMOS_DAL.MODEL.Instrument newInstru)
        {
            if (CurrentProject == null)
                return;
            if (CurrentProject.ProjectName == TMOSProject.ProjectName)
            {
                lock (instruListLocker)
                {
                    tempInstrumentList.Add(newInstru);
                }
                risPropertyChanged(nameof(TsList));
            }
        }
        /// <summary>
        /// Checks that a project is selected, that the name is non-empty and that it is unique in
        /// the cache. The instrument is then bound to the project and added to the cache and
        /// InstruList before the database insert. If AddDefaultStTeamTask is set, a station point,
        /// a team and a task with the same name are also created.
        /// </summary>
        public bool AddInstrument(TMOS_DAL.MODEL.Instrument newInstru)
        {
            if (CurrentProject == null)
            {
                OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedSelectProject"));
                return false;
            }
            if (string.IsNullOrEmpty(newInstru.Name))
            {
                OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedInputName"));
                return false;
            }
            lock (instruListLocker)
            {
                if (tempInstrumentList.Exists(i => i.Name == newInstru.Name))
                {
                    OnTipNoticEvent?.Invoke(FormatHelper.GetWord("TheNameAlReadyExisted"));
                    return false;
                }
            }
            newInstru.TMOSProject = CurrentProject;
            lock (instruListLocker)
            {
                tempInstrumentList.Add(newInstru);
            }
            InstruList.Add(newInstru);

            if (!instBll.Add(newInstru))
            {
                return false;
            }

            if (!AddDefaultStTeamTask)
                return true;

            // The station gets fixed default coordinates, N 1000, E 1000 and Z 10, and is tied to
            // the instrument by name.
            var newStRes = StudyPointProvider.AddNewSt(CurrentProject, new StudyPoint()
            {
                POINT_NAME = newInstru.Name,
                IsStation = true,
                N = 1000, // 给个默认坐标
                E = 1000,
                Z = 10,
                Instrument_Name = newInstru.Name,
            });
            var teamRes = TeamProvider.AddTeam(CurrentProject, newInstru.Name);
            // If station or team creation failed, the task stores -1 for that id. For example, a
            // failed AddTeam with a successful AddNewSt gives a task with a valid StationId and
            // TeamId -1.
            TaskProvider.AddTask(CurrentProject, new TMOSTask
            {
                TaskName = newInstru.Name,
                DefaultTeam = newInstru.Name,
                StationId = newStRes.IsSuccess ? newStRes.Content : -1,
                TaskType = TaskType.SingleStFxdMs,
                TeamId = teamRes.IsSuccess ? teamRes.Content.ID : -1,
                SettingName = CurrentProject.DBName,
                DateTaskName = CurrentProject.DBName,
            });
            return true;
        }
        /// <summary>
        /// Saves an edited instrument and tells the user to reconnect, because a live connection
        /// keeps the settings it was created with. RisPropertyChanged lets bound views pick up the
        /// new values.
        /// </summary>
        public bool UpdataInstument(TMOS_DAL.MODEL.Instrument instrument)
        {
            if (CurrentProject == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectProject"));
                return false;
            }
            if (instrument == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectInstrument"));
                return false;
            }
            if (instBll.Update(instrument))
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedReconnectWhileUpdateInstr"));
                instrument.RisPropertyChanged();
                return true;
            }
            else
                return false;
        }
        public bool UpdataInstument()
        {
            return UpdataInstument(SelectInstr);
        }
        /// <summary>
        /// Deletion is refused while any connected TMOSTS uses an instrument of the same name, so
        /// the connection has to be broken first. After a successful database delete by name, the
        /// same object is removed from the cache and InstruList.
        /// </summary>
        public void DeleteInstrument(TMOS_DAL.MODEL.Instrument instrument)
        {
            if (instrument == null)
            {
                OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedSelectInstrument"));
                return;
            }
            lock (TsListLocker)
            {
                if (TsList.Exists(c => c != null && c.Instrument.Name == instrument.Name))
                {
                    OnTipNoticEvent?.Invoke(FormatHelper.GetWord("NeedBreakTsFrist"));
                    return;
                }
            }
            var instr = instrument;
            if (instBll.Delete(inst => inst.Name == instrument.Name))
            {
                lock (instruListLocker)
                {
                    tempInstrumentList.Remove(instr);
                }
                InstruList.Remove(instr);
                risPropertyChanged(nameof(InstruList));
            }
        }
        public void DeleteInstrument()
        {
            DeleteInstrument(SelectInstr);
        }
        #endregion

        public async Task InitialTs()
        {
            if (SelectTs == null)
                return;
            await InitialTs(SelectTs);
        }

        /// <summary>
        /// Auto-connects the instruments of any project, not only the one shown. Records are read
        /// fresh from that project's database and bound to it, so the project checks in
        /// CanAutoConnect and CreateTs can compare database names.
        /// </summary>
        public async Task ConnectAutoTsAsync(TMOSProject TMOSProject)
        {
            if (!isAutoScaned)
            {
                ScanIp();
                ScanCOM();
                isAutoScaned = true;
            }
            InstrumentBLL instruBLL = new InstrumentBLL(TMOSProject.DBName);
            if (instruBLL.ListAll(out List<TMOS_DAL.MODEL.Instrument> instru))
            {
                instru.ForEach(t => t.TMOSProject = TMOSProject);
                await connectAutoTsAsync(instru);
            }
        }

        /// <summary>
        /// Returns a new list cast from the cache, so callers can change it without touching
        /// tempInstrumentList. Setting CurrentProject first may flag a reload, which then runs
        /// inside the same lock as the read.
        /// </summary>
        public List<TMOS_DAL.MODEL.Instrument> ProvideInstruments(TMOSProject project)
        {
            if (project == null)
                return new List<TMOS_DAL.MODEL.Instrument>();
            CurrentProject = project;
            lock (instruListLocker)
            {
                if (needRefreshInstrumentList)
                {
                    needRefreshInstrumentList = false;
                    tempInstrumentList.Clear();
                    if (instBll.ListAll(out List<TMOS_DAL.MODEL.Instrument> ins))
                    {
                        ins.ForEach(s => s.TMOSProject = project);
                        tempInstrumentList.AddRange(ins);
                    }
                }
                return tempInstrumentList
                .Select(s => s as TMOS_DAL.MODEL.Instrument)
                .ToList();
            }
        }

        /// <summary>
        /// 进行心跳测试
        /// </summary>
        public async Task TestHeartBreak()
        {
            if (SelectTs == null)
                return;
            using (CancelableOperation<TSExecuteResult<Unit>> opt = SelectTs.TestHeartBeat())
            {
                await opt.Start();
            }
        }

        /// <summary>
        /// Prefers the selected TMOSTS. Otherwise it returns the most recently added entry of
        /// TsList, and it reports failure only when both are absent.
        /// </summary>
        [Description("不同项目都使用同一个连接了的仪器")]
        public CommonExecuteResult<TSComunicationManager> GetConnectedTs()
        {
            CommonExecuteResult<TSComunicationManager> res = new CommonExecuteResult<TSComunicationManager>();
            lock (TsListLocker)
            {
                if (TsList.Count > 0)
                {
                    res.Content = TsList[TsList.Count - 1];
                }
            }
            if (SelectTs != null)
            {
                res.Content = SelectTs;
            }
            res.IsSuccess = res.Content != null;
            return res;
        }

        /// <summary>
        /// Disconnects every TMOSTS bound to the given project database. The index moves on only
        /// when the entry at i is kept, so the loop depends on RemoveTs taking the entry out of
        /// TsList; the next entry then shifts into slot i.
        /// </summary>
        public void RemoveTs(TMOSProject project)
        {
            lock (TsListLocker)
            {
                for (int i = 0; i < TsList.Count;)
                {
                    var ts = TsList[i] as TMOSTS;
                    if (ts.TMOSProject != null && ts.TMOSProject.DBName == project.DBName)
                    {
                        RemoveTs(ts).Wait();
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects at most one TMOSTS, the first whose instrument ID and project database both
        /// match.
        /// </summary>
        public void DisConnectTs(TMOSProject project, TMOS_DAL.MODEL.Instrument instrument)
        {
            lock (TsListLocker)
            {
                for (int i = 0; i < TsList.Count; i++)
                {
                    var ts = TsList[i];
                    var instru = ts.Instrument as TMOS_DAL.MODEL.Instrument;
                    if (instru.ID == instrument.ID && instru.TMOSProject.DBName == project.DBName)
                    {
                        RemoveTs(ts).Wait();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the named instrument straight from the given project's database. The cache is
        /// updated only when that project is the one shown, and only the first entry with that name
        /// is removed.
        /// </summary>
        public void DeleteInstrument(TMOSProject project, string instrumentName)
        {
            new InstrumentBLL(project.DBName).Delete(t => t.Name == instrumentName);
            //刷新tempInstrumentList即可
            if (CurrentProject == null || CurrentProject.DBName != project.DBName)
                return;
            lock (instruListLocker)
            {
                for (int i = 0; i < tempInstrumentList.Count; i++)
                {
                    if (tempInstrumentList[i].Name == instrumentName)
                    {
                        tempInstrumentList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        #region 插件读取
        /// <summary>
        /// Each plugin getter loads fresh instances from the plugin directory on every call, so
        /// each new TMOSTS gets its own provider objects.
        /// </summary>
        private List<ICommunicationModule> GetCommunicationModules()
        {
            return PlugInTool.GetInstances<ICommunicationModule>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        private List<ITempPressureProvider> GetTempPresureProviders()
        {
            return PlugInTool.GetInstances<ITempPressureProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        private List<IRainFallProvider> GetRainFallProviders()
        {
            return PlugInTool.GetInstances<IRainFallProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        private List<IWindSpeedProvider> GetWindSpeedProviders()
        {
            return PlugInTool.GetInstances<IWindSpeedProvider>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        private List<IProtectCover> GetProtectCoverProviders()
        {
            return PlugInTool.GetInstances<IProtectCover>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        private List<IProtectCoverProtocol> GetProtectCoverProtocols()
        {
            return PlugInTool.GetInstances<IProtectCoverProtocol>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        /// <summary>
        /// Power control plugins are searched for in the application base directory, not in the
        /// plugin directory used by the other getters.
        /// </summary>
        private List<IPowerControl> GetPowerControls()
        {
            return PlugInTool.GetInstances<IPowerControl>(AppDomain.CurrentDomain.BaseDirectory, Config.CoreDllPatterns);
        }

        /// <summary>
        /// When a Bluetooth device is passed in, its address is stored on the instrument, marked as
        /// remembered and saved to the instrument's project database. Without one, a Bluetooth
        /// instrument must already have a saved address, which BluetoothManager turns back into
        /// device info. The base class then creates or activates the connection, and failures are
        /// broadcast with the instrument name.
        /// </summary>
        public async override Task<CommonExecuteResult<TSComunicationManager>> CreateOrActiveTsAsync(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            if (instrument == null)
            {
                return new CommonExecuteResult<TSComunicationManager>(new Exception(FormatHelper.GetWord("NeedSelectConnectedInstrument")));
            }
            if (BluetoothDeviceInfo != null)
            {
                instrument.BluetoothAddress = GetBluetoothAddress(BluetoothDeviceInfo);
                instrument.IsRememberBluetooth = true;

                var instr = instrument as TMOS_DAL.MODEL.Instrument;
                InstrumentBLL instbll = new InstrumentBLL(instr.TMOSProject.DBName);
                instbll.Update(instr);
            }
            else
            {
                if (instrument.Connect_METHOD == ConnectMethod.Bluetooth)
                {
                    if (string.IsNullOrEmpty(instrument.BluetoothAddress))
                    {
                        risMsgBroadCast(instrument.Name + " : " + FormatHelper.GetWord("NeedSelectBlueToothDevice"));
                        return new CommonExecuteResult<TSComunicationManager> { InnerException = new Exception(FormatHelper.GetWord("NeedSelectBlueToothDevice")) };
                    }

                    CommonExecuteResult<BluetoothDeviceInfo> blueres = BluetoothManager.GetBluetoothDeviceInfo(instrument.BluetoothAddress);
                    if (!blueres.IsSuccess)
                    {
                        return new CommonExecuteResult<TSComunicationManager> { InnerException = blueres.InnerException };
                    }
                    BluetoothDeviceInfo = blueres.Content;
                }
            }
            CommonExecuteResult<TSComunicationManager> res = await base.CreateOrActiveTsAsync(instrument, BluetoothDeviceInfo);
            if (!res.IsSuccess)
            {
                risMsgBroadCast(instrument.Name + " : " + res.ErrorMessage);
            }
            return res;
        }

        public async Task<CommonExecuteResult<TSComunicationManager>> CreateOrActiveTsAsync(BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            return await CreateOrActiveTsAsync(SelectInstr, BluetoothDeviceInfo);
        }

        /// <summary>
        /// Applies the licensed instrument ID list after MaskSignal. An empty list allows every
        /// instrument. Otherwise the connection is kept when any allowed ID, lower-cased, contains
        /// the instrument's ID as a substring; for example an allowed entry abc123 accepts ID c12.
        /// Refused instruments are removed from the connection list and false is returned.
        /// </summary>
        protected async Task<bool> BreakTsWhileInstrumentIDNoAllow(TMOSTS Ts)
        {
            Ts.MaskSignal();
            var ts = Ts;
            var ids = GetAuthorityBLL.Authority.AllowInstrumentIDs.Select(c => c.ToLower());
            if (GetAuthorityBLL.Authority.AllowInstrumentIDs.Count == 0)
                return true;
            foreach (var id in ids)
            {
                if (id.Contains(ts.InstrumentID.ToLower()))
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("TheInstrumentAllowConnectFormat",ts.InstrumentID));
                    return true;
                }
            }
            OnTipNoticEvent?.Invoke(FormatHelper.GetFormatString("TheInstrumentNotAllowConnectFormat", ts.InstrumentID));
            await base.RemoveTs(Ts);
            return false;
        }

        /// <summary>
        /// Builds a TMOSTS and adds it to TsList under the lock, so two calls cannot both pass the
        /// conflict check. The plugin setup after the lock does not hold TsListLocker. The result
        /// is marked successful even when a helper has stored an exception in InnerException.
        /// </summary>
        protected override CommonExecuteResult<TSComunicationManager> CreateTs(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo)
        {
            CommonExecuteResult<TSComunicationManager> res = new CommonExecuteResult<TSComunicationManager>();
            var instru = instrument as TMOS_DAL.MODEL.Instrument;
            TMOSTS newTs;
            lock (TsListLocker)
            {
                // Operator precedence makes this (same project database and same name) OR
                // IsSaveAs, so an instrument is refused when IsSaveAs reports a match with an
                // existing entry, even in another project.
                var exit = TsList.FirstOrDefault(t => (t as TMOSTS).TMOSProject.DBName == instru.TMOSProject.DBName && t.Instrument.Name == instru.Name || t.Instrument.IsSaveAs(instrument));
                if (exit != null)
                {
                    return new CommonExecuteResult<TSComunicationManager>(new Exception(FormatHelper.GetFormatString("InstrumentConnectAttrsConflictFormat", exit.Instrument.Name, instrument.Name, exit.Instrument.Name)));
                }
                newTs = new TMOSTS(instru, BluetoothDeviceInfo);
                res.Content = newTs;
                TsList.Add(newTs);
            }

            if (System.Diagnostics.Debugger.IsAttached)
            {
                // Only while a debugger is attached, and only when the new entry is the sole item
                // in TsList, does it have IsBroadCastCmd switched on.
                if (TsList.Count == 1)
                {
                    newTs.IsBroadCastCmd = true;
                }
            }

            // Each attachment step returns early when the instrument record does not enable that
            // feature, so the order only matters when several share the TMOSTS.
            setPowerControl(res, instru, newTs);

            setTempPressureProvider(res, instru, newTs);

            setRainFallProvider(res, instru, newTs);

            setWindSpeedProvider(res, instru, newTs);

            setProtectCover(res, instru, newTs);

            setCmnModule(res, instru, newTs);
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// An empty power control name or SouthPowerControl selects the built-in FPowerControl.
        /// Other names are matched against loaded plugins, and when none matches, PowerControl is
        /// set to null. A control that is found loads its settings by project database and
        /// instrument name and sends commands through this TMOSTS.
        /// </summary>
        private void setPowerControl(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (!instru.PowerControl)
                return;
            IPowerControl powerControl = null;
            if (string.IsNullOrEmpty(instru.PowerControlName) || instru.PowerControlName == "SouthPowerControl")
            {
                powerControl = new FPowerControl();
            }
            else
            {
                var all = GetPowerControls();
                powerControl = all.FirstOrDefault(t => t.Name == instru.PowerControlName);
            }
            if (powerControl != null)
            {
                powerControl.LoadConfig(instru.TMOSProject.DBName, instru.Name);
                powerControl.CmdManager = new TSCommManager(ts);
            }

            ts.PowerControl = powerControl;
        }

        /// <summary>
        /// Looks up the protect cover settings stored for this instrument ID and the plugin with
        /// the saved name. Covers that use a protocol also need a matching protocol plugin and
        /// Base64 UTF-8 user data. A missing plugin or undecodable data stops before attaching,
        /// while a SetUserData failure is only broadcast and the cover is still attached.
        /// </summary>
        private void setProtectCover(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (!instru.IsUseProtectCover)
                return;
            var insId = instru.ID;
            TMOSProtectCoverConnArgsBLL bll = new TMOSProtectCoverConnArgsBLL(instru.TMOSProject.DBName);
            // A failed settings read is recorded in res.InnerException without any broadcast.
            if (!bll.GetModel(t => t.InstrumentId == insId, out TMOSProtectCoverConnArgs protectCoverArgs))
            {
                res.InnerException = bll.LastException;
                return;
            }
            var all = GetProtectCoverProviders();
            var protectCover = all.FirstOrDefault(t => t.Name == protectCoverArgs.ProtectCoverName);
            if (protectCover == null)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("NotFoundProtectCoverProtocolFormat", protectCoverArgs.ProtectCoverName));
                return;
            }
            protectCover.Logger = risMsgBroadCast;
            if (protectCover is IProtocolProtectCover protocolProtectCover)
            {
                var all1 = GetProtectCoverProtocols();
                var protocol = all1.FirstOrDefault(t => t.Name == protectCoverArgs.Protocol);
                if (protocol == null)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("NotFoundProtectCoverProtocolFormat",protectCoverArgs.ProtectCoverName));
                    return;
                }
                string data = string.Empty;
                try
                {
                    data = Encoding.UTF8.GetString(Convert.FromBase64String(protectCoverArgs.UserData));
                }
                catch (Exception ex)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("ProtectCoverProtocolAttsInvalidFormat",ex.Message));
                    return;
                }
                var setRes = protocol.SetUserData(data);
                if (!setRes.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("ProtectCoverProtocolAttsInvalidFormat",setRes.ErrorMessage));
                }
                protocolProtectCover.ProtectCoverProtocol = protocol;
            }
            ts.SetProtectCover(protectCover, protectCoverArgs);
        }

        /// <summary>
        /// The rain, wind and temperature/pressure helpers follow the same pattern. They read the
        /// provider record for the instrument ID, match the plugin by ProviderName, and hand both
        /// the record and its UserData to the TMOSTS. A provider the TMOSTS rejects is broadcast
        /// but not removed.
        /// </summary>
        private void setRainFallProvider(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (!instru.IsUseRainFallSensor)
                return;
            RainFallProviderInfoBLL bll = new RainFallProviderInfoBLL(instru.TMOSProject.DBName);
            var insId = instru.ID;
            if (!bll.GetModel(t => t.InstrumentId == insId, out RainFallProviderInfo rainInfo))
            {
                res.InnerException = bll.LastException;
                return;
            }
            var providerName = rainInfo.ProviderName;
            var all = GetRainFallProviders();
            var rainFallProvider = all.FirstOrDefault(t => t.Name == providerName);
            if (rainFallProvider == null)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("TheInstrumentNotSetRainFallSensorTips",instru.Name));
                return;
            }
            var setRes = ts.SetRainFallProvider(rainFallProvider, rainInfo, rainInfo.UserData);

            if (!setRes.IsSuccess)
            {
                risMsgBroadCast(setRes.ErrorMessage);
            }
        }

        private void setWindSpeedProvider(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (!instru.IsUseWindSpeedSensor)
                return;
            WindSpeedProviderInfoBLL bll = new WindSpeedProviderInfoBLL(instru.TMOSProject.DBName);
            var insId = instru.ID;
            if (!bll.GetModel(t => t.InstrumentId == insId, out WindSpeedProviderInfo windColor))
            {
                res.InnerException = bll.LastException;
                return;
            }
            var providerName = windColor.ProviderName;
            var all = GetWindSpeedProviders();
            var windSpeedProvider = all.FirstOrDefault(t => t.Name == providerName);
            if (windSpeedProvider == null)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("TheInstrumentNotSetWindSpeedSensorTips",instru.Name));
                return;
            }
            var setRes = ts.SetWindSpeedProvider(windSpeedProvider, windColor, windColor.UserData);

            if (!setRes.IsSuccess)
            {
                risMsgBroadCast(setRes.ErrorMessage);
            }
        }

        private void setTempPressureProvider(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (!instru.IsUseTempPressureSensor)
                return;
            TempPressureProviderInfoBLL bll = new TempPressureProviderInfoBLL(instru.TMOSProject.DBName);
            var insId = instru.ID;
            if (!bll.GetModel(t => t.InstrumentId == insId, out TempPressureProviderInfo tempPressure))
            {
                res.InnerException = bll.LastException;
                return;
            }
            var providerName = tempPressure.ProviderName;

            var all = GetTempPresureProviders();
            var tempPressureProvider = all.FirstOrDefault(t => t.Name == providerName);
            if (tempPressureProvider == null)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("TheInstrumentNotSetTempPressSensorTips",instru.Name));
                return;
            }
            var setRes = ts.SetTempPresureProvider(tempPressureProvider, tempPressure, tempPressure.UserData);
            if (!setRes.IsSuccess)
            {
                risMsgBroadCast(setRes.ErrorMessage);
            }
        }

        /// <summary>
        /// A communication module is attached only to instruments that connect neither by COM nor
        /// Bluetooth and have IsUseCmnModule set. An unknown module name falls back to
        /// IControlCommunicationModule, so a qualifying instrument always ends up with a module.
        /// </summary>
        private void setCmnModule(CommonExecuteResult<TSComunicationManager> res, TMOS_DAL.MODEL.Instrument instru, TMOSTS ts)
        {
            if (instru.ConnectMethod == ConnectMethod.COM || instru.ConnectMethod == ConnectMethod.Bluetooth)
                return;
            if (!instru.IsUseCmnModule)
            {
                return;
            }
            var all = GetCommunicationModules();
            var cmnModule = all.FirstOrDefault(t => t.Name == instru.CmnModuleType);
            if (cmnModule == null)
            {
                cmnModule = new IControlCommunicationModule();
            }

            ts.SetCommunicationModule(cmnModule);
        }

        /// <summary>
        /// Connects eligible instruments one after another, awaiting each connection before the
        /// next. Bluetooth instruments are skipped because no device info is available here.
        /// CreateTs is called directly, so the Bluetooth and broadcast handling of
        /// CreateOrActiveTsAsync does not apply.
        /// </summary>
        async private Task connectAutoTsAsync(IEnumerable<BaseInstrument> InstruList)
        {
            foreach (var Instr in InstruList)
            {
                TMOS_DAL.MODEL.Instrument Instru = (TMOS_DAL.MODEL.Instrument)Instr;
                if (CanAutoConnect(Instru) && Instru.Connect_METHOD != ConnectMethod.Bluetooth)
                {
                    CommonExecuteResult<TSComunicationManager> res = CreateTs(Instru, null);
                    if (res.IsSuccess)
                    {
                        await ConnectTsAsync(res.Content);
                    }
                }
            }

        }

        /// <summary>
        /// After the base connection succeeds, the protect cover is connected and the wind speed
        /// provider is started. When either fails, the message is broadcast and that part is
        /// detached, but the result still reports the instrument connection as successful.
        /// </summary>
        protected async override Task<CommonExecuteResult> ConnectTsAsync(TSComunicationManager newTs)
        {
            var res = await base.ConnectTsAsync(newTs);
            if (!res.IsSuccess)
            {
                return res;
            }
            // 初始化保护罩
            TMOSTS ts = newTs as TMOSTS;
            if (ts.ProtectCover != null)
            {
                var cres = await ts.ProtectCover.Connect();
                if (!cres.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("TemperatureAndPressureSensorConnectionFailedFormat",newTs.Instrument.Name,cres.ErrorMessage));
                    ts.DisConnectProtectCover();
                }
            }
            if (newTs.WindSpeedProvider != null)
            {
                var startRes = await newTs.WindSpeedProvider.Start();
                if (!startRes.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("WindSpeedSensorConnectionFailedFormat",newTs.Instrument.Name,startRes.ErrorMessage));
                    newTs.DisConnectWindSpeedProvider();
                }
            }
            return res;
        }

        /// <summary>
        /// Lists the connected TMOSTS entries of one project, matched by database name.
        /// </summary>
        public List<TMOSTS> ProviderTs(TMOSProject project)
        {
            lock (TsListLocker)
            {
                return TsList.Where(t => (t as TMOSTS).TMOSProject.DBName == project.DBName).Select(s => s as TMOSTS).ToList();
            }
        }

        /// <summary>
        /// Returns an existing connection for the project and instrument name. When none exists and
        /// forceConnect is true, the record is loaded and a connection is created. A newly created
        /// TMOSTS has MaskSignal and StopMeasureAndMotor called before it is returned, so it starts
        /// idle.
        /// </summary>
        public async Task<CommonExecuteResult<TMOSTS>> ProviderTs(TMOSProject project, string instrumentName, bool forceConnect = true)
        {
            TMOSTS Ts;
            lock (TsListLocker)
            {
                Ts = TsList.FirstOrDefault(t =>
                {
                    var a = (TMOSTS)t;
                    return a.TMOSProject.DBName == project.DBName && a.InstrumentName == instrumentName;
                }) as TMOSTS;
            }
            if (Ts != null)
            {
                return new CommonExecuteResult<TMOSTS>(Ts);
            }
            if (!forceConnect)
            {
                return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetWord("InstrumentNotConnected")));
            }
            //不存在创建一个
            InstrumentBLL instrbll = new InstrumentBLL(project.DBName);
            if (!instrbll.GetModel(t => t.Name == instrumentName, out var instr))
            {
                return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetFormatString("InstrumentNotExistFormat", instrumentName)));
            }
            instr.TMOSProject = project;
            var res = await CreateOrActiveTsAsync(instr, null);
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<TMOSTS>(res.InnerException);
            }
            res.Content.MaskSignal();
            res.Content.StopMeasureAndMotor();
            return new CommonExecuteResult<TMOSTS>(res.Content as TMOSTS);
        }

        /// <summary>
        /// 更新一个设备
        /// </summary>
        public CommonExecuteResult<TMOS_DAL.MODEL.Instrument> UpdateInstrument(TMOSProject project, string oldTsName, string newName, string serverIp, int serverPort, InstrumentType type, bool isAutoConnect)
        {
            TMOS_DAL.MODEL.Instrument Instrument;
            InstrumentBLL bll = new InstrumentBLL(project.DBName);
            if (CurrentProject != null && CurrentProject.DBName == project.DBName)
            {
                Instrument = ProvideInstruments(project).FirstOrDefault(t => t.Name == oldTsName);
                if (Instrument == null)
                {
                    return new CommonExecuteResult<TMOS_DAL.MODEL.Instrument>(new Exception(FormatHelper.GetFormatString("NameNotExistFormat",oldTsName)));
                }
            }
            else
            {
                if (!bll.GetModel(t => t.Name == oldTsName, out Instrument))
                {
                    return new CommonExecuteResult<TMOS_DAL.MODEL.Instrument>(new Exception(FormatHelper.GetFormatString("NameNotExistFormat",oldTsName)));
                }
                Instrument.TMOSProject = project;
            }
            Instrument.Name = newName;
            Instrument.RemotePort = serverPort;
            Instrument.RemoteIP = serverIp;
            Instrument.InstrumentType = type;
            Instrument.AutoConnect = isAutoConnect;
            Instrument.TimeRefresh = true;
            Instrument.SendHeartBreak = true;
            if (bll.Update(Instrument))
            {
                return new CommonExecuteResult<TMOS_DAL.MODEL.Instrument>(Instrument);
            }
            else
                return new CommonExecuteResult<TMOS_DAL.MODEL.Instrument>(bll.LastException);
        }

        /// <summary>
        /// Returns the first connected TMOSTS whose instrument IsSaveAs the given one. With no
        /// match the result is unsuccessful and its content stays null.
        /// </summary>
        public override CommonExecuteResult<TSComunicationManager> GetConnectedTs(BaseInstrument baseInstrument)
        {
            CommonExecuteResult<TSComunicationManager> res = new CommonExecuteResult<TSComunicationManager>();
            lock (TsListLocker)
            {
                for (int i = 0; i < TsList.Count; i++)
                {
                    var ts = TsList[i];
                    if (ts.Instrument.IsSaveAs(baseInstrument))
                    {
                        res.IsSuccess = true;
                        res.Content = ts;
                        return res;
                    }
                }
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Calls MaskSignal, then initializes the instrument. A failed initialization is broadcast
        /// but still goes on to the allowed-ID check, and only an outer cancel stops early.
        /// Instruments that run Poon on connect then raise their protect cover using the timeout
        /// argument 30000 and a predicate that always returns true.
        /// </summary>
        [Description("初始化仪器")]
        async private Task InitialTs(TSComunicationManager Ts)
        {
            Ts.MaskSignal();
            var ts = (TMOSTS)Ts;
            risMsgBroadCast(FormatHelper.GetFormatString("IsInitializingFormat",(ts.Instrument.Name)));
            var res = await ts.InitialTs();
            if (!res.IsSuccess)
            {
                if (res.IsOutterCancel)
                    return;
                risMsgBroadCast(FormatHelper.GetFormatString("InitializationFailedFormat",ts.Instrument.Name));
            }
            bool allowConnect = await BreakTsWhileInstrumentIDNoAllow(ts);
            if (!allowConnect)
                return;
            // 连接时开机的仪器，升起保护罩
            if ((ts.Instrument as TMOS_DAL.MODEL.Instrument).PoonWhileConnect)
            {
                if (ts.ProtectCover != null)
                {
                    using (CancelableOperation<TSExecuteResult<Unit>> opt = ts.ProtectCover.RiseCoverAsync(30000, () => true))
                    {
                        await opt.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a TMOSTS through the MainBLL singleton, creating the connection if needed. The
        /// call is refused while RunningBLL reports the instrument busy with a task, or, when
        /// checkLock is true, while another operation holds its entry in TsLocks.
        /// </summary>
        public async Task<CommonExecuteResult<TMOSTS>> GetTs(TMOSProject project, string tsName, bool checkLock = true)
        {
            //使用仪器
            var tsRes = await MainBLL.Instance.ConnectionBLL.ProviderTs(project, tsName, true);
            if (!tsRes.IsSuccess)
            {
                return new CommonExecuteResult<TMOSTS>(tsRes);
            }
            var ts = tsRes.Content;
            if (MainBLL.Instance.RunningBLL.IsTsUsing(ts))
            {
                return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetFormatString("TsExecutingTaskFormat", tsName)));
            }
            if (checkLock)
            {
                // 因为测站和测量都会用到仪器，这里是为了防止测站和测量同时操作仪器
                lock (tslocker)
                {
                    if (TsLocks.ContainsKey(ts))
                    {
                        return new CommonExecuteResult<TMOSTS>(new Exception(FormatHelper.GetFormatString("TsExecutingOtherOperationFormat",tsName)));
                    }
                }
            }
            return new CommonExecuteResult<TMOSTS>(ts);
        }
        #region 仪器锁，防止"测站"和"测量"同时操作仪器
        /// <summary>
        /// Guards TsLocks only. It is separate from TsListLocker, so locking an instrument never
        /// waits on connection list changes.
        /// </summary>
        private readonly object tslocker = new object();
        /// <summary>
        /// Maps each locked TMOSTS to the action UnLockTs runs when it releases the lock; a null
        /// action is allowed.
        /// </summary>
        private Dictionary<TMOSTS, Action> TsLocks { get; set; } = new Dictionary<TMOSTS, Action>();
        /// <summary>
        /// Locking again replaces the stored unlock action, so only the latest one will run on
        /// UnLockTs.
        /// </summary>
        public void LockTs(TMOSTS ts, Action unLockAction)
        {
            lock (tslocker)
            {
                if (!TsLocks.ContainsKey(ts))
                {
                    TsLocks.Add(ts, unLockAction);
                }
                else
                {
                    TsLocks[ts] = unLockAction;
                }
            }
        }

        /// <summary>
        /// Runs the stored unlock action, then removes the entry; unlocking an instrument that is
        /// not locked does nothing. The action runs while tslocker is held, so it must not call
        /// LockTs or UnLockTs on another thread and wait for it.
        /// </summary>
        public void UnLockTs(TMOSTS ts)
        {
            lock (tslocker)
            {
                if (TsLocks.ContainsKey(ts))
                {
                    TsLocks[ts]?.Invoke();
                    TsLocks.Remove(ts);
                }
            }
        }
        #endregion
        #region 副作用
        /// <summary>
        /// Filled once, on first use, from ICmdHandler plugins. Until at least one is found, each
        /// WriteLine call retries the load.
        /// </summary>
        private List<ICmdHandler> cmdHandlers = new List<ICmdHandler>();
        /// <summary>
        /// After the base writes the content, a background task passes the same content and
        /// MainBLL.Instance to every command handler. The count is checked again inside the lock,
        /// so two concurrent first calls load the plugins only once.
        /// </summary>
        public override void WriteLine(List<TSComunicationManager> tss, string content)
        {
            base.WriteLine(tss, content);

            Task.Run(() =>
            {
                if (cmdHandlers.Count == 0)
                {
                    lock (cmdHandlers)
                    {
                        if (cmdHandlers.Count == 0)
                        {
                            var hs = PlugInTool.GetInstances<ICmdHandler>(Config.PlugInDllDir, Config.CoreDllPatterns);
                            cmdHandlers.AddRange(hs);
                        }
                    }
                }
                foreach (var h in cmdHandlers)
                {
                    h.Handle(content, MainBLL.Instance);
                }
            });
        }
        #endregion

        /// <summary>
        /// The explicit interface member forwards straight to the base RemoveTs, so callers using
        /// the interface bypass anything this class adds around removal.
        /// </summary>
        Task ITsConnController.RemoveTs(TSComunicationManager Ts)
        {
            return base.RemoveTs(Ts);
        }
    }
}

/*
 * Manages the named TMOSSetting schemes of the current project and the global options kept in
 * Config. Setting CurrentProject opens a TMOSSettingBLL on that project's DBName and marks the
 * cached list stale. ProviderSettings reloads tempSettingList from the database when it is stale,
 * and Refresh rebuilds SettingLists from that result. Field values on this object are copied into
 * a setting by SetValue before Save, AddNew or UpdateSetting persist it. Choosing a
 * SelectedSetting copies its fields back through the PropertyChanged handler. The shared
 * tempSettingList cache is guarded by listLocker.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;
using QuariLor.TraverseNet;

namespace TMOS_BLL.OperationBLL
{
    public class SettingBLL : BaseTsMsSettingBLL<TMOSSetting>, ISettingController, ITMOSSettingProvider
    {
        /// <summary>
        /// Data access for CurrentProject's database. It is replaced whenever CurrentProject
        /// changes and on every Refresh. Until one of those has run it is null, so the methods that
        /// use it need a project first.
        /// </summary>
        private TMOSSettingBLL TMOSSettingBLL;

        /// <summary>
        /// 最大粗差超限次数提示 
        /// </summary>
        public string MaxGrossErrorOverFlowTimesTips
        {
            // Looks up the localized text for the key on every read.
            get { return FormatHelper.GetWord("MaxGrossErrorOverFlowTimesTips"); }
        }


        /// <summary>
        /// 是否自动刷新视图
        /// </summary>
        public bool IsAutoRefreshView
        {
            // No backing field: the value lives in Config, and the setter notifies only when the
            // value actually changes.
            get { return Config.IsAutoRefreshView; }
            set
            {
                if (Config.IsAutoRefreshView != value)
                {
                    Config.IsAutoRefreshView = value;
                    risPropertyChanged(); 
                }
            }
        }

        /// <summary>
        /// 界面语言
        /// </summary>
        public string Language
        {
            get
            {
                return Config.Language;
            }
            set
            {
                if (Config.Language != value)
                {
                    SetLanguage(value);
                }
            }
        }
        /// <summary>
        /// Unlike the Language setter, this writes the value and notifies without comparing it with
        /// the current one.
        /// </summary>
        public void SetLanguage(string value)
        {
            Config.Language = value;
            risPropertyChanged();
            
        }

        /// <summary>
        /// 是否发送
        /// </summary>
        public bool SendErrorLog
        {
            get { return Config.SendErrorLog; }
            // Passes straight through to Config and raises no change notification.
            set { Config.SendErrorLog = value; }
        }

        /// <summary>
        /// 当前项目
        /// </summary>
        private TMOSProject currentProject;
        /// <summary>
        /// A null project or one equal to the current project is ignored, so the cache keeps its
        /// data. A different project marks the list stale and opens a TMOSSettingBLL on its DBName,
        /// with messages forwarded to this object's broadcaster.
        /// </summary>
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value.Equals(currentProject))
                {
                    return;
                }
                needRefreshSettingList = true;
                currentProject = value;
                this.TMOSSettingBLL = new TMOSSettingBLL(value.DBName) { MsgBroadCast = (i, j) => this.risMsgBroadCast(i, j) };
            }
        }
        /// <summary>
        /// 更新设置
        /// </summary>
        public event Action<TMOSSetting, TMOSProject> UpDateSettingEvent;

        /// <summary>
        /// Raised by Save only after the database update has succeeded.
        /// </summary>
        protected void risUpDateSettingEvent(TMOSSetting Setting, TMOSProject TMOSProject)
        {
            if (UpDateSettingEvent != null)
            {
                UpDateSettingEvent(Setting, TMOSProject);
            }
        }

        /// <summary>
        /// Supplies the points that AutoSetdNEZ compares. It is set once by the constructor.
        /// </summary>
        private IStudyPointProvider StudyPointProvider { get; set; }
        /// <summary>
        /// True when tempSettingList no longer matches CurrentProject's database. It is set by a
        /// project switch or a failed load, and cleared by ProviderSettings.
        /// </summary>
        private bool needRefreshSettingList = false;

        /// <summary>
        /// 设置列表是否发生变化
        /// </summary>
        public bool ListChanged { get; set; } = false;



        #region 属性成员
        /// <summary>
        /// 是否自动设置温度气压
        /// </summary>
        private bool isAutoSetTempAndPress = false;
        public bool IsAutoSetTempAndPress
        {
            get { return isAutoSetTempAndPress; }
            set { Set<bool>(ref isAutoSetTempAndPress, value); }
        }



        /// <summary>
        /// 自动上报报表
        /// </summary>
        private bool autoReport = false;
        public bool AutoReport
        {
            get { return autoReport; }
            set { Set<bool>(ref autoReport, value); }
        }
        /// <summary>
        /// 自动上报报表路径
        /// </summary>
        private string autoReportPath;
        public string AutoReportPath
        {
            get { return autoReportPath; }
            set { Set<string>(ref autoReportPath, value); }
        }



        /// <summary>
        /// 自动计算周期
        /// </summary>
        private bool autoCulCYC = true;
        public bool AutoCulCYC
        {
            get { return autoCulCYC; }
            set { Set<bool>(ref autoCulCYC, value); }
        }

        /// <summary>
        /// This flag and the other IsNotify flags, together with IsAutoSetTempAndPress, are written
        /// into a setting by SetValue. They are read back from SelectedSetting in
        /// SettingBLL_PropertyChanged.
        /// </summary>
        private bool isNotifyOneChOverflow = true;
        //检测序列内部参数

        /// <summary>
        /// 一测回限差超限时会发出提示
        /// </summary>
        public bool IsNotifyOneChOverflow
        {
            get { return isNotifyOneChOverflow; }
            set { Set<bool>(ref isNotifyOneChOverflow, value); }
        }

        /// <summary>
        /// 点间差限差超限会发出提示
        /// </summary>
        private bool isNotifyPointReadingDiffOverFlow = true;
        public bool IsNotifyPointReadingDiffOverFlow
        {
            get { return isNotifyPointReadingDiffOverFlow; }
            set { Set<bool>(ref isNotifyPointReadingDiffOverFlow, value); }
        }


        /// <summary>
        /// 一周回粗差超限是否会发出提示
        /// </summary>
        private bool isNotifyOneCycOrgldOverflow = true;
        public bool IsNotifyOneCycOrgldOverflow
        {
            get { return isNotifyOneCycOrgldOverflow; }
            set { Set<bool>(ref isNotifyOneCycOrgldOverflow, value); }
        }

        /// <summary>
        /// 发送最新一周期失败时是否发出提示
        /// </summary>
        private bool isNotifyNewestCycSendFail = true;
        public bool IsNotifyNewestCycSendFail
        {
            get { return isNotifyNewestCycSendFail; }
            set { Set<bool>(ref isNotifyNewestCycSendFail, value); }
        }

        /// <summary>
        /// 周期计算失败是否发出提示
        /// </summary>
        private bool isNotifyCycCalFail = true;
        public bool IsNotifyCycCalFail
        {
            get { return isNotifyCycCalFail; }
            set { Set<bool>(ref isNotifyCycCalFail, value); }
        }

        /// <summary>
        /// Name given to the scheme created by the parameterless AddNew. It is refreshed from
        /// SelectedSetting.Name whenever the selection changes.
        /// </summary>
        private string name;

        public string Name
        {
            get { return name; }
            set { Set<string>(ref name, value); }
        }
        #endregion

        protected override List<TMOSSetting> GetDefaultSettings()
        {
            // Depends on TMOSSettingBLL, so CurrentProject must have been set first.
            return TMOSSettingBLL.DefaultSettings;
        }

        public void Refresh()
        {
            // Without a project, the user is told to select one and the list is left as it is.
            if (CurrentProject == null)//如果项目为空的话直接报错返回即可
            {
                risMsgBroadCast(FormatHelper.GetWord("ProjectMustBeSelected"));
                return;
            }
            // A fresh data-access object is created on each call, even when the project has not
            // changed.
            this.TMOSSettingBLL = new TMOSSettingBLL(CurrentProject.DBName) { MsgBroadCast = (i, j) => this.risMsgBroadCast(i, j) };

            // The flag is read before ProviderSettings runs, because that call clears it.
            var changed = needRefreshSettingList;//if needRefreshSettingList == true, should provide new data, because at another database
            var ls = ProviderSettings(CurrentProject);
            var CurrentSetting = SelectedSetting;//remember the current Selected setting because the list should refresh
            // SettingLists is rebuilt when any of these holds. For example, if it holds 3 items
            // while the database returns 4, the counts differ and the list is replaced. If it
            // holds 3 and 3 come back with no flag set, it is kept as is.
            if (changed || ListChanged || SettingLists.Count == 0 || SettingLists.Count != ls.Count)//the list is outdated, should recreate
            {
                ListChanged = false;
                SettingLists.Clear();
                SettingLists.AddRange(ls);
            }
            // Contains relies on TMOSSetting.Equals. If the old selection is gone, whatever
            // selection ProviderSettings or the base class set is kept.
            if (ls.Contains(CurrentSetting))//if not  contained, should keep default
            {
                SelectedSetting = CurrentSetting;
            }
            return;
        }



        protected override CommonExecuteResult SetValue(TMOSSetting st)
        {
            // Fields of the base class are applied first. If that fails, the notify flags are not
            // copied and the base result is returned unchanged.
            var oprst = base.SetValue(st);
            if (oprst.IsSuccess == false)
            {
                return oprst;
            }
            st.IsNotifyCycCalFail = IsNotifyCycCalFail;
            st.IsNotifyNewestCycSendFail = IsNotifyNewestCycSendFail;
            st.IsNotifyOneChOverflow = IsNotifyOneChOverflow;
            st.IsNotifyOneCycOrgldOverflow = IsNotifyOneCycOrgldOverflow;
            st.IsNotifyPointReadingDiffOverFlow = IsNotifyPointReadingDiffOverFlow;
            st.IsAutoSetTempAndPress = IsAutoSetTempAndPress;
            return oprst;
        }


        /// <summary>
        /// Guards tempSettingList, which ProviderSettings, the add and remove methods and
        /// AddOrUpdate all touch. SettingLists is a separate list and is not guarded by this lock.
        /// </summary>
        private object listLocker = new object();//线程锁
        /// <summary>
        /// 临时储存的搜索设定缓冲区
        /// </summary>
        private List<TMOSSetting> tempSettingList = new List<TMOSSetting>(10);
        /// <summary>
        /// Setting CurrentProject first may mark the cache stale. Both return paths hand back a
        /// copy, so callers can change the returned list without touching the cache.
        /// </summary>
        public List<TMOSSetting> ProviderSettings(TMOSProject TMOSProject)
        {
            CurrentProject = TMOSProject;
            if (needRefreshSettingList == false)//if temp buffer is already read, get it directly
            {
                lock (listLocker)
                {
                    return new List<TMOSSetting>(tempSettingList);
                }
            }
            else
            {
                // Cleared before loading; a failed ListAll marks the cache stale again so the
                // next call reloads it.
                needRefreshSettingList = false;
                lock (listLocker)
                {
                    tempSettingList.Clear();
                }
                List<TMOSSetting> ls;
                // When the load fails the caller gets an empty list rather than a partial one.
                if (!TMOSSettingBLL.ListAll(out ls))
                {
                    needRefreshSettingList = true;
                    return new List<TMOSSetting>();
                }
                lock (listLocker)
                {
                    tempSettingList.AddRange(ls);
                }
                //添加一个与项目相应的默认设置
                if (!ls.Exists(s => s.Name == CurrentProject.ProjectName))
                {
                    // If no stored setting carries the project's name, a default one is created
                    // under that name. It is cached and selected only if the database add
                    // succeeds. Selecting it loads its fields into this object through the
                    // PropertyChanged handler.
                    TMOSSetting defSet = new TMOSSetting();
                    defSet.SetDefalultValue(CurrentProject.ProjectName);

                    if (TMOSSettingBLL.Add(defSet))
                    {
                        lock (listLocker)
                        {
                            tempSettingList.Add(defSet);
                        }
                        SelectedSetting = defSet;
                    }
                }
                lock (listLocker)
                {
                    return new List<TMOSSetting>(tempSettingList);
                }
            }
        }

        /// <summary>
        /// Persists the edits to the selected scheme. Order: check the project and selection, copy
        /// this object's fields into SelectedSetting with SetValue, update the database, then
        /// broadcast success and raise UpDateSettingEvent. The result carries the saved setting
        /// only when all of these steps succeed.
        /// </summary>
        public CommonExecuteResult<TMOSSetting> Save()
        {
            CommonExecuteResult<TMOSSetting> cer = new CommonExecuteResult<TMOSSetting>();
            if (CurrentProject == null)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("NeedSelectProject"));
                risMsgBroadCast(cer.ErrorMessage);
                return cer;
            }
            if (SelectedSetting == null)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("MustSelectSetting"));
                risMsgBroadCast(cer.ErrorMessage);
                return cer;
            }
            var iscs = SetValue(this.SelectedSetting);
            if (!iscs.IsSuccess)//如果设置失败
            {
                return cer;
            }

            // On failure the data-access error is returned as InnerException, and no event is
            // raised.
            if (!TMOSSettingBLL.Update(this.SelectedSetting))
            {
                cer.InnerException = TMOSSettingBLL.LastException;
                return cer;
            }
            risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"), this);
            risUpDateSettingEvent(SelectedSetting, CurrentProject);
            cer.IsSuccess = true;
            return cer.SetContent(this.SelectedSetting);
        }

        /// <summary>
        /// 新增一个设置方案
        /// </summary>
        public CommonExecuteResult AddNew()
        {
            // AddNew(name) sets ListChanged on success, which makes this method insert the new
            // scheme at index 0 of SettingLists. That matches its position in tempSettingList, and
            // the flag is then cleared so Refresh does not rebuild the list because of it.
            var addRes = AddNew(Name);
            if (addRes.IsSuccess && ListChanged == true)
            {
                ListChanged = false;
                SettingLists.Insert(0, addRes.Content);
            }
            return addRes;
        }
        /// <summary>
        /// Creates a scheme called name from this object's current field values, stores it, puts it
        /// first in the cache and selects it.
        /// </summary>
        public CommonExecuteResult<TMOSSetting> AddNew(string name)
        {
            var cer = new CommonExecuteResult<TMOSSetting>();
            if (CurrentProject == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectProject"));
                return cer.SetInnerExecption(new Exception(FormatHelper.GetWord("NeedSelectProject")));
            }
            // Duplicate names are checked against SettingLists, the displayed list, not against
            // the database. The ToList copy is the list searched.
            if (SettingLists.ToList().Exists(s => s.Name == name))
            {
                risMsgBroadCast(FormatHelper.GetWord("CannotUseTheName"));
                return cer.SetInnerExecption(new Exception(FormatHelper.GetWord("CannotUseTheName")));
            }
            // The new scheme starts with this object's current field values, copied by SetValue.
            TMOSSetting tmsStting = new TMOSSetting() { Name = name };
            var iscs = SetValue(tmsStting);
            if (!iscs.IsSuccess)//如果设置失败
            {
                return cer;
            }
            if (!TMOSSettingBLL.Add(tmsStting))
            {
                return cer.SetInnerExecption(TMOSSettingBLL.LastException);
            }
            lock (listLocker)
            {
                tempSettingList.Insert(0, tmsStting);
            }
            ListChanged = true;
            // Selecting the new scheme runs the PropertyChanged handler, which reloads this
            // object's fields from it.
            SelectedSetting = tmsStting;
            return new CommonExecuteResult<TMOSSetting>(tmsStting); ;
        }

        /// <summary>
        /// 删除没设置
        /// </summary>
        public void Delete()
        {
            // Removes every stored setting whose name equals the selected one. Only when the
            // database delete reports success is the setting also dropped from SettingLists and
            // the cache. SelectedSetting itself is not cleared here.
            if (CurrentProject == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectProject"));
                return;
            }
            if (SelectedSetting == null)
            {
                return;
            }
            if (TMOSSettingBLL.Delete(t => t.Name == this.SelectedSetting.Name))
            {
                SettingLists.Remove(SelectedSetting);
                lock (listLocker)
                {
                    tempSettingList.Remove(SelectedSetting);
                }
            }
        }

        /// <summary>
        /// 根据点之间的互差自动设定dnez
        /// </summary>
        public void AutoSetdNEZ()
        {
            if (CurrentProject == null)
            {
                return;
            }
            // Compares every ordered pair of points, so each pair is visited twice. The nearest
            // pair is kept, ignoring a point paired with itself and any pair whose distance is
            // 0.05 or less.
            var sdls = StudyPointProvider.ProvideStudyPoints(CurrentProject,false);
            StudyPoint closestA = null;
            StudyPoint closestB = null;
            double minDis = double.MaxValue;
            foreach (StudyPoint item in sdls)
            {
                foreach (StudyPoint other in sdls)
                {
                    if (item.Equals(other))
                    {
                        continue;
                    }
                    var curdis = VectorTool.GetTwoCoordinateDistance(item.N, item.E, item.Z, other.N, other.E, other.Z);
                    if (curdis > 0.05 && curdis < minDis)
                    {
                        minDis = curdis;
                        closestA = item;
                        closestB = other;
                    }
                }
            }
            // With fewer than two points, or no pair farther apart than 0.05, dN, dE and dZ keep
            // their current values.
            if (closestA == null || closestB == null)
            {
                return;
            }
            //第二部
            double diffN = Math.Abs(closestA.N - closestB.N) * 1000.0;
            double diffE = Math.Abs(closestA.E - closestB.E) * 1000.0;
            double diffZ = Math.Abs(closestA.Z - closestB.Z) * 1000.0;
            // maxDiff is the largest of the three axis differences.
            double maxDiff = diffN > diffE ? (diffN > diffZ ? diffN : diffZ) : (diffE > diffZ ? diffE : diffZ);
            // The tolerance is one third of that, truncated. For example, differences of 0.012,
            // 0.030 and 0.004 give maxDiff of 30 and a tolerance of 10 on every axis.
            var d = maxDiff / 3;
            var pointd = (int)d;
            // A truncated result of zero leaves the tolerances unchanged. For example, a maxDiff
            // of 2.5 gives 0.83, which truncates to 0.
            if (pointd > 0)
            {
                dN = pointd;
                dE = pointd;
                dZ = pointd;
            }
        }


        /// <summary>
        /// 添加或更新设置
        /// </summary>
        public CommonExecuteResult<TMOSSetting> AddOrUpdate(string db, TMOSSetting TMOSSetting)
        {
            // Adds the setting to database db if no setting there has its name, otherwise updates
            // the stored one. The cache is searched first, but only when db is CurrentProject's
            // database.
            TMOSSetting ts = null;
            if (CurrentProject != null)
            {
                if (CurrentProject.DBName == db)
                {
                    if (tempSettingList.Count > 0)
                    {
                        lock (listLocker)
                        {
                            ts = tempSettingList.FirstOrDefault(t => t.Name == TMOSSetting.Name);
                        }
                    }
                }
            }
            // A separate data-access object on db is used even when db belongs to the current
            // project.
            var tmosSet = new TMOSSettingBLL(db);
            if (ts == null)
            {
                // When the name is not in the cache, the database is asked. If it has no such
                // setting, the passed object itself is added. It is then cached if db is the
                // current project's database.
                tmosSet.GetModel(t => t.Name == TMOSSetting.Name, out ts);
                if (ts == null)//说明没有该设置
                {
                    if (!tmosSet.Add(TMOSSetting))
                    {
                        return new CommonExecuteResult<TMOSSetting>(tmosSet.LastException);
                    }
                    else
                    {
                        if (CurrentProject != null)
                        {
                            if (CurrentProject.DBName == db)
                            {
                                lock (listLocker)
                                {
                                    tempSettingList.Add(TMOSSetting);
                                }
                            }
                        }
                        return new CommonExecuteResult<TMOSSetting>(TMOSSetting);
                    }
                }
            }
            // Only the fields listed below are copied onto the stored setting, and its other
            // fields keep their stored values. The result takes IsSuccess from Update and
            // InnerException from LastException.
            TMOSSetting tmp = TMOSSetting;
            ts.GetSdTimes = tmp.GetSdTimes;
            ts.ReSearchInterval = tmp.ReSearchInterval;
            ts.SdReadingDiff = tmp.SdReadingDiff;
            ts.HarReadingDiff = tmp.HarReadingDiff;
            ts.VarReadingDiff = tmp.VarReadingDiff;
            ts.GetSdTimes = tmp.GetSdTimes;
            ts.dN = tmp.dN;
            ts.dE = tmp.dE;
            ts.dZ = tmp.dZ;
            ts.CloseInstrument = tmp.CloseInstrument;
            return new CommonExecuteResult<TMOSSetting>(ts)
            {
                IsSuccess = tmosSet.Update(ts),
                InnerException = tmosSet.LastException
            };
        }
        /// <summary>
        /// 向测站对应的工程中添加一个检测设置
        /// </summary>
        /// <param name="TMOSProject">测站对应的项目</param>
        /// <param name="TMOSSetting">检测设置</param>
        /// <returns>添加结果</returns>
        public CommonExecuteResult AddSettings(TMOSProject TMOSProject, TMOSSetting TMOSSetting)
        {
            // The current project's open data-access object is reused when the project is
            // CurrentProject (compared with ==). Any other project gets a new one on its DBName.
            TMOSSettingBLL tb;
            if (TMOSProject == CurrentProject)
            {
                tb = this.TMOSSettingBLL;
            }
            else
            {
                tb = new TMOSSettingBLL(TMOSProject.DBName);
            }
            if (!tb.Add(TMOSSetting))
            {
                return new CommonExecuteResult(tb.LastException);
            }
            // The cache changes only for the current project. ListChanged makes the next Refresh
            // rebuild SettingLists.
            if (TMOSProject == CurrentProject)
            {
                lock (listLocker)
                {
                    tempSettingList.Add(TMOSSetting);
                    ListChanged = true;
                }
            }
            return new CommonExecuteResult() { IsSuccess = true };
        }

        /// <summary>
        /// 从工程中移除一个检测设置
        /// </summary>
        /// <param name="TMOSProject">工程</param>
        /// <param name="TMOSSetting">检测设置</param>
        public void RemoveSetting(TMOSProject TMOSProject, TMOSSetting TMOSSetting)
        {
            // Same choice of data-access object as AddSettings.
            TMOSSettingBLL tb;
            if (TMOSProject == CurrentProject)
            {
                tb = this.TMOSSettingBLL;
            }
            else
            {
                tb = new TMOSSettingBLL(TMOSProject.DBName);
            }
            tb.Delete(TMOSSetting);
            // The cache and ListChanged are updated whatever Delete returned.
            if (TMOSProject == CurrentProject)
            {
                lock (listLocker)
                {
                    tempSettingList.Remove(TMOSSetting);
                    ListChanged = true;
                }
            }

        }

        /// <summary>
        /// 更新检测设置
        /// </summary>
        /// <param name="TMOSSetting">设置对象</param>
        /// <returns>保存结果</returns>
        public CommonExecuteResult UpdateSetting(TMOSProject TMOSProject, TMOSSetting TMOSSetting)
        {
            // Copies this object's field values into the passed setting, stores it, then brings
            // SettingLists in line with it when it belongs to the current project.
            CommonExecuteResult cer = new CommonExecuteResult();
            if (TMOSProject == null)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("ProjectMustBeSelected"));
                risMsgBroadCast(cer.ErrorMessage);
                return cer;
            }
            if (TMOSSetting == null)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("MustSelectSetting"));
                risMsgBroadCast(cer.ErrorMessage);
                return cer;
            }
            // The passed setting is overwritten with this object's current field values before it
            // is stored.
            cer = SetValue(TMOSSetting);
            if (!cer.IsSuccess)//如果设置失败
            {
                return cer;
            }
            TMOSSettingBLL tb;
            if (TMOSProject == currentProject)
            {
                tb = this.TMOSSettingBLL;
            }
            else
            {
                tb = new TMOSSettingBLL(TMOSProject.DBName);
            }

            if (!tb.Update(TMOSSetting))
            {
                cer.InnerException = tb.LastException;
                return cer;
            }
            else
            {
                if (TMOSProject == currentProject)
                {
                    // Entries are matched by ID, so a setting loaded separately with the same ID
                    // still finds its entry in the list.
                    var localSet = this.SettingLists.FirstOrDefault(t => t.ID == TMOSSetting.ID);
                    if (localSet == null)
                    {
                        this.SettingLists.Add(TMOSSetting);
                    }
                    else
                    {
                        if (!localSet.Equals(TMOSSetting))
                        {
                            // The new object takes the old entry's index, so the list order is
                            // kept. For example, a match at index 2 is removed and the new object
                            // is inserted back at index 2.
                            int index = SettingLists.IndexOf(localSet);
                            //删除本地旧的记录并用新的替代   
                            SettingLists.RemoveAt(index);
                            SettingLists.Insert(index, TMOSSetting);
                        }
                    }
                }
                cer.IsSuccess = true;
                return cer;
            }
        }

        #region 自动启动功能相关
        /// <summary>
        /// 系统启动时自动启动
        /// </summary>
        public bool AutoStartUpWhileSysStart
        {
            get
            {
                // Kept in Config, with no backing field in this object.
                return Config.AutoStartUpWhileSysStart;
            }
            set
            {
                if (Config.AutoStartUpWhileSysStart != value)
                {
                    Config.AutoStartUpWhileSysStart = value;
                    risPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 是否使用看门狗
        /// </summary>
        public bool UseWatchdog
        {
            get
            {
                return Config.UseWatchdog;
            }
            set
            {
                if (Config.UseWatchdog != value)
                {
                    // Writes Config only when the value changes, and raises no change
                    // notification.
                    Config.UseWatchdog = value;
                }
            }
        }

        /// <summary>
        /// 设置自动启动
        /// </summary>
        private void SetAutoStart()
        {
            AutoStartUpWhileSysStart = Config.AutoStartUpWhileSysStart;
        }

        #endregion
        /// <summary>
        /// The handler is subscribed in the constructor, so every later change of SelectedSetting
        /// reloads this object's fields.
        /// </summary>
        public SettingBLL(IStudyPointProvider studyPointProvider)
        {
            this.StudyPointProvider = studyPointProvider;
            PropertyChanged += SettingBLL_PropertyChanged;

            SetAutoStart();
        }

        /// <summary>
        /// The reverse of SetValue: when the selection changes, the selected scheme's values are
        /// copied into this object's properties so they can be edited. A null selection leaves the
        /// previous values in place.
        /// </summary>
        private void SettingBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedSetting))
            {
                if (SelectedSetting == null)
                {
                    return;
                }
                AutoReportPath = SelectedSetting.AutoReportPath;
                AutoUpdateStudyPoint = SelectedSetting.AutoUpdateStudyPoint;
                IsNotifyCycCalFail = SelectedSetting.IsNotifyCycCalFail;
                IsNotifyNewestCycSendFail = SelectedSetting.IsNotifyNewestCycSendFail;
                IsNotifyOneChOverflow = SelectedSetting.IsNotifyOneChOverflow;
                IsNotifyOneCycOrgldOverflow = SelectedSetting.IsNotifyOneCycOrgldOverflow;
                IsNotifyPointReadingDiffOverFlow = SelectedSetting.IsNotifyPointReadingDiffOverFlow;
                Name = SelectedSetting.Name;
                IsAutoSetTempAndPress = SelectedSetting.IsAutoSetTempAndPress;
            }
        }
    }
}

/*
 * Holds the editing state for how one task uploads its data to external platforms. Platform and
 * data-format plugins are loaded into observable lists. Refresh then reads the task's saved
 * platform rows from the project database, creating one if none exist, and selects the first.
 * Selecting a row copies its connection values into the inherited fields and picks the plugin with
 * the same platform name; that plugin's setter fills defaults and capability flags. Save writes
 * the edited values back into the selected row through setPlatFormInfoArgs, has the plugin
 * validate them, and updates the row and then the task's filter settings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;


using TMOS_BLL.UpLoadToPlatFrom;

using AlveTix.OtherModel;
using AlveTix;

using QuariLor;


namespace TMOS_BLL.OperationBLL
{
    public class SetPlatformInfoBLL : BaseSetPlatFormInfoBLL
    {
        /// <summary>
        /// Platform plugin instances, refilled by GetPlatFromAndDataFormates in build-date order;
        /// the constructor's Reset handler reselects from this list.
        /// </summary>
        ObservableRangeCollection<IUpLoadToPlatform> upLoadToPlatforms = new ObservableRangeCollection<IUpLoadToPlatform>();
        public ObservableRangeCollection<IUpLoadToPlatform> UpLoadToPlatforms { get { return upLoadToPlatforms; } }

        ObservableRangeCollection<IPlatFormOrglDSaveAs> platFormOrglDSaveAss = new ObservableRangeCollection<IPlatFormOrglDSaveAs>();
        public ObservableRangeCollection<IPlatFormOrglDSaveAs> PlatFormOrglDSaveAss { get { return platFormOrglDSaveAss; } }

        /// <summary>
        /// Chosen format for original data, matched to plugins by Name; the setter only stores and
        /// notifies.
        /// </summary>
        IPlatFormOrglDSaveAs selectedPlatFormOrglDSaveAs;
        public IPlatFormOrglDSaveAs SelectedPlatFormOrglDSaveAs
        {
            get { return selectedPlatFormOrglDSaveAs; }
            set
            {
                selectedPlatFormOrglDSaveAs = value;
                risPropertyChanged(nameof(SelectedPlatFormOrglDSaveAs));
            }
        }

        ObservableRangeCollection<IPlatFromResultDSaveAs> platFromResultDSaveAss = new ObservableRangeCollection<IPlatFromResultDSaveAs>();
        public ObservableRangeCollection<IPlatFromResultDSaveAs> PlatFromResultDSaveAss { get { return platFromResultDSaveAss; } }

        IPlatFromResultDSaveAs selectedPlatFromResultDSaveAs;
        public IPlatFromResultDSaveAs SelectedPlatFromResultDSaveAs
        {
            get { return selectedPlatFromResultDSaveAs; }
            set
            {
                selectedPlatFromResultDSaveAs = value;
                risPropertyChanged(nameof(SelectedPlatFromResultDSaveAs));
            }
        }

        /// <summary>
        /// Saved platform rows of the current task. After Refresh with a task and project set it
        /// holds at least one row, and Delete never removes the last one.
        /// </summary>
        public ObservableRangeCollection<TMOS_DAL.MODEL.PlatformInfo> TaskPlatForms { get; } = new ObservableRangeCollection<TMOS_DAL.MODEL.PlatformInfo>();

        /// <summary>
        /// These three capability flags are copied from the selected plugin; their setters raise no
        /// notification, so SelectUpLoadToPlatform raises it for them.
        /// </summary>
        public bool IsNeedUrl { get; set; }
        public bool IsEnableUpLoadOrglD { get; set; }
        public bool IsEnableUpLoadResultD { get; set; }

        IUpLoadToPlatform selectUpLoadToPlatform;
        /// <summary>
        /// Choosing a plugin first hands it the current row, then fills only empty connection
        /// fields from its defaults. Port is replaced only when negative, so a port of 0 is kept.
        /// If the plugin does not allow picking a format, the selection moves to its default
        /// format's name. Both upload toggles are forced to true here; the PlatformInfo setter
        /// overwrites them afterwards with the row's values.
        /// </summary>
        public IUpLoadToPlatform SelectUpLoadToPlatform
        {
            get { return selectUpLoadToPlatform; }
            set
            {
                selectUpLoadToPlatform = value;
                if (value == null)
                {
                    risPropertyChanged(nameof(SelectUpLoadToPlatform));
                    return;
                }
                if (PlatformInfo != null)
                    value.SetUpLoadSetting(PlatformInfo);

                if (string.IsNullOrEmpty(Ip))
                    Ip = value.DefaultIp;
                if (Port < 0)
                    Port = value.DefaultPort;
                if (string.IsNullOrEmpty(Url))
                    Url = value.Url;
                if (string.IsNullOrEmpty(CycDataUrl))
                    CycDataUrl = value.CycDataUrl;

                if (!value.IsEnableUpLoadOrglD)
                    SelectedPlatFormOrglDSaveAs = PlatFormOrglDSaveAss.Find(s => s.Name == value.DefaultOrglDFormat);
                if (!value.IsEnableUpLoadResultD)
                    SelectedPlatFromResultDSaveAs = PlatFromResultDSaveAss.Find(s => s.Name == value.DefaultResultDFormat);

                if (string.IsNullOrEmpty(UserName))
                    UserName = value.UserData;

                IsEnableUseUpLoadFilter = value.IsEnableUseUpLoadFilter;

                IsNeedUrl = value.IsNeedUrl;
                IsEnableUpLoadOrglD = value.IsEnableUpLoadOrglD;
                IsEnableUpLoadResultD = value.IsEnableUpLoadResultD;
                IsUpLoadOriginalData = true;
                IsUpLoadResltData = true;

                // The plugin receives the current project and task so it can act on them.
                value.SelectProject = TMOSProj;
                value.SelectTask = Task;

                risPropertyChanged(nameof(IsNeedUrl));
                risPropertyChanged(nameof(IsEnableUpLoadOrglD));
                risPropertyChanged(nameof(IsEnableUpLoadResultD));
                risPropertyChanged(nameof(IsEnableUseUpLoadFilter));
                risPropertyChanged(nameof(SelectUpLoadToPlatform));
            }
        }

        /// <summary>
        /// Currently selected saved row; read by SelectUpLoadToPlatform and written by Save.
        /// </summary>
        TMOS_DAL.MODEL.PlatformInfo platformInfo;
        bool isUpLoadAccordingToTeam = false;
        public TMOS_DAL.MODEL.PlatformInfo PlatformInfo
        {
            get { return platformInfo; }
            set
            {
                // A null or Equals-equal value is ignored, leaving the current row and every field
                // unchanged.
                if (value == null || value.Equals(platformInfo)) return;
                // The field is assigned before the plugin is chosen, so SelectUpLoadToPlatform
                // passes this new row to the plugin's SetUpLoadSetting.
                platformInfo = value;

                foreach (var val in UpLoadToPlatforms)
                {
                    if (val.PlatformName == value.PlatformName)
                    {
                        SelectUpLoadToPlatform = val;
                        break;
                    }
                }


                // Row values override plugin defaults only when present. For example, if Ip was
                // empty and the row's Ip is empty too, Ip keeps the plugin's DefaultIp set just
                // above.
                if (!string.IsNullOrEmpty(value.Ip))
                    Ip = value.Ip;

                if (value.Port > 0)
                    Port = value.Port;

                if (!string.IsNullOrEmpty(value.Url))
                    Url = value.Url;

                if (!string.IsNullOrEmpty(value.CycDataUrl))
                    CycDataUrl = value.CycDataUrl;

                // Account fields are copied unconditionally, even when empty, unlike the
                // connection fields above.
                UserName = value.UserName;
                PassWord = value.PassWord;

                UserData = value.UserData;
                IsUpLoadOriginalData = value.IsUpLoadOriginalData;
                IsUpLoadResltData = value.IsUpLoadResltData;
                IsUpLoadAccordingToTeam = value.IsUpLoadAccordingToTeam;

                risPropertyChanged(nameof(IsUpLoadOriginalData));
                risPropertyChanged(nameof(IsUpLoadAccordingToTeam));
                risPropertyChanged(nameof(IsUpLoadResltData));
                risPropertyChanged(nameof(PlatformInfo));

                // The row's stored format names are applied last, so they take precedence over any
                // plugin default chosen by SelectUpLoadToPlatform.
                SelectedPlatFormOrglDSaveAs = PlatFormOrglDSaveAss.Find(s => s.Name == value.OrglDFormat);
                SelectedPlatFromResultDSaveAs = PlatFromResultDSaveAss.Find(s => s.Name == value.ResultDFormat);
            }
        }

        /// <summary>
        /// Its setter raises no notification; the PlatformInfo setter raises it explicitly.
        /// </summary>
        public bool IsUpLoadAccordingToTeam
        {
            get { return isUpLoadAccordingToTeam; }
            set { isUpLoadAccordingToTeam = value; }
        }


        bool isUpLoadOriginalData = true;
        public bool IsUpLoadOriginalData
        {
            get { return isUpLoadOriginalData; }
            set { isUpLoadOriginalData = value; }
        }

        bool isUpLoadResltData = true;
        public bool IsUpLoadResltData
        {
            get { return isUpLoadResltData; }
            set { isUpLoadResltData = value; }
        }

        TMOS_DAL.MODEL.Team selectedTeam;
        public TMOS_DAL.MODEL.Team SelectedTeam
        {
            get { return selectedTeam; }
            set
            {
                selectedTeam = value;
                risPropertyChanged(nameof(SelectedTeam));
            }
        }

        /// <summary>
        /// The filter settings below mirror the current Task and are written back by
        /// SaveTaskUpLoadSetting.
        /// </summary>
        public bool IsUseUpLoadFilter { get; set; } = false;
        public bool IsEnableUseUpLoadFilter { get; set; } = false;
        public TMOS_DAL.MODEL.AlarmLeval FilterLeval { get; set; } = default(TMOS_DAL.MODEL.AlarmLeval);

        public TMOS_DAL.MODEL.CancelUpdLoadCondition CancelUpdLoadCondition { get; set; }

        /// <summary>
        /// Stays 30 until a task with its own value is assigned.
        /// </summary>
        public double MaxOverRatePercent { get; set; } = 30;

        TMOS_DAL.MODEL.TMOSTask task;
        /// <summary>
        /// Filter settings are copied, and a notification raised, only for a non-null task that
        /// differs from the current one. The final assignment still runs for null, so a null task
        /// clears the field silently.
        /// </summary>
        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get { return task; }
            set
            {
                if (value != null && !value.Equals(task))
                {
                    task = value;

                    IsUseUpLoadFilter = value.IsUseUpLoadFilter;
                    FilterLeval = value.FilterLeval;
                    CancelUpdLoadCondition = value.CancelUpdLoadCondition;
                    MaxOverRatePercent = value.MaxOverRatePercent;

                    risPropertyChanged(nameof(Task));
                }
                task = value;
            }
        }

        public TMOS_DAL.MODEL.TMOSProject TMOSProj { get; set; }
        /// <summary>
        /// Data-access object bound to the project database; created by Refresh and null until
        /// then, so Add, Delete and Save need Refresh first.
        /// </summary>
        PlatformInfoBLL platformInfoBLL { get; set; }

        /// <summary>
        /// Optional; when null, Refresh leaves SelectedTeam untouched.
        /// </summary>
        public ITeamProvider TeamProvider { get; set; }

        public SetPlatformInfoBLL() : base()
        {
            // Acts only on a Reset raised while the list has items and a row is selected,
            // reselecting the plugin whose name matches that row.
            UpLoadToPlatforms.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    if (PlatformInfo != null && UpLoadToPlatforms.Count > 0)
                    {
                        SelectUpLoadToPlatform =
                                    UpLoadToPlatforms.FirstOrDefault(t => t.PlatformName == PlatformInfo.PlatformName);
                    }
                }
            };
        }

        /// <summary>
        /// Discovers plugins in the configured directory on every call. Each list is cleared before
        /// AddRange, so repeated calls replace entries instead of duplicating them. Only platforms
        /// are sorted, by PlatFormBuildDate; the format lists keep discovery order.
        /// </summary>
        public void GetPlatFromAndDataFormates()
        {
            upLoadToPlatforms.Clear();
            upLoadToPlatforms.AddRange(PlugInTool.GetInstances<IUpLoadToPlatform>
                                        (Config.PlugInDllDir, Config.CoreDllPatterns).OrderBy(t => t.PlatFormBuildDate));

            platFromResultDSaveAss.Clear();
            platFromResultDSaveAss.AddRange(PlugInTool.GetInstances<IPlatFromResultDSaveAs>
                                                    (Config.PlugInDllDir, Config.CoreDllPatterns));

            platFormOrglDSaveAss.Clear();
            platFormOrglDSaveAss.AddRange(PlugInTool.GetInstances<IPlatFormOrglDSaveAs>
                                                    (Config.PlugInDllDir, Config.CoreDllPatterns));
        }

        /// <summary>
        /// Reloads plugins before reading rows, so display names and plugin selection below see the
        /// current plugin set. Without a task and project it stops after reloading.
        /// </summary>
        public void Refresh()
        {
            GetPlatFromAndDataFormates();

            if (Task == null || TMOSProj == null) return;
            long TaskId = Task.ID;
            // Messages from the data layer are routed through this class's broadcaster.
            platformInfoBLL = new PlatformInfoBLL(TMOSProj.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            var list = new List<TMOS_DAL.MODEL.PlatformInfo>();
            TaskPlatForms.Clear();
            // A failed query is handled like an empty result: a default row is created and saved.
            if (platformInfoBLL.List(P => P.TaskId == TaskId, out list) && list.Count > 0)
            {
                // TaskPlatForms is cleared first, so calling Refresh twice on the same
                // instance replaces the rows instead of appending them again.
                TaskPlatForms.AddRange(list);
            }
            else
            {
                // Assigning the new row runs the PlatformInfo setter before it is stored, so it
                // starts with no platform name and empty connection values.
                var plat = new TMOS_DAL.MODEL.PlatformInfo() { TaskId = Task.ID };
                PlatformInfo = plat;
                platformInfoBLL.Add(PlatformInfo);
                TaskPlatForms.Add(PlatformInfo);
            }

            // Only rows loaded from the database get plugin display names; in the else branch the
            // list holds no loaded rows.
            foreach (var platformInfo in list)
            {
                var upplat = upLoadToPlatforms.FirstOrDefault(t => t.PlatformName == platformInfo.PlatformName);
                if (upplat != null)
                {
                    platformInfo.PlatFormDisplayName = upplat.PlatformDisplayName;
                }
            }

            // Both branches above leave at least one row, so index 0 exists. If that row is
            // already selected, the setter does nothing.
            PlatformInfo = TaskPlatForms[0];

            // The team is matched by the selected row's TeamId; a TeamId of -1 or an unknown id
            // gives a null team.
            if (TeamProvider != null)
                SelectedTeam = this.TeamProvider.ProvideTeams(TMOSProj).FirstOrDefault(t => t.ID == PlatformInfo.TeamId);
        }


        /// <summary>
        /// Builds a new row for the current task from the values being edited and stores it. Only
        /// after a successful insert is it listed and selected. Task and platformInfoBLL must be
        /// set.
        /// </summary>
        public bool Add()
        {
            var plat = new TMOS_DAL.MODEL.PlatformInfo() { TaskId = Task.ID };
            setPlatFormInfoArgs(plat);

            if (platformInfoBLL.Add(plat))
            {
                TaskPlatForms.Add(plat);
                PlatformInfo = plat;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes only while more than one row exists, so the task always keeps a row. For
        /// example, with 2 rows the selected one is deleted and 1 remains; with 1 row nothing
        /// happens.
        /// </summary>
        public void Delete()
        {
            if (PlatformInfo == null) return;
            if (TaskPlatForms.Count > 1)
            {
                var plat = PlatformInfo;
                if (platformInfoBLL.Delete(plat))
                {
                    PlatformInfo = null;
                    TaskPlatForms.Remove(plat);
                }
            }
        }

        /// <summary>
        /// Checks run in order: a selected row, a selected plugin, a host if the plugin needs one,
        /// then a user name if it needs credentials. Each failure broadcasts a localized message
        /// and returns false.
        /// </summary>
        public bool Save()
        {
            if (PlatformInfo == null)
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("Must_select_a_task_to_upload_configuration"));
            }
            else if (SelectUpLoadToPlatform == null)
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("Must_choose_a_platform"));
            }
            else
            {
                if (SelectUpLoadToPlatform.IsNeedInputHost)
                {
                    if (string.IsNullOrEmpty(Ip))
                    {
                        risMsgBroadCast(QuariLor.FormatHelper.GetWord("MustSetIP"));
                        return false;
                    }
                }
                if (SelectUpLoadToPlatform.IsNeedUserNameAndPsw)
                {
                    // Only UserName is tested here; PassWord is not checked.
                    if (string.IsNullOrEmpty(UserName))
                    {
                        risMsgBroadCast(QuariLor.FormatHelper.GetWord("Login_account_and_password_must_be_set"));
                        return false;
                    }
                }


                // The in-memory row is modified before validation, so a failed check leaves it
                // changed but skips the database update.
                var backObj = setPlatFormInfoArgs(PlatformInfo);
                if (!backObj.IsSuccess)
                {
                    risMsgBroadCast(backObj.ErrorMessage);
                    return false;
                }
                else if (!platformInfoBLL.Update(PlatformInfo))
                {
                    risMsgBroadCast(QuariLor.FormatHelper.GetWord("UpdateFailFormat", platformInfoBLL.LastException.Message));
                    return false;
                }

                // Raises a change notification on the row under that name for any listeners.
                PlatformInfo.RisPropertyChanged("TaskPlatFormInfo");

                // The task's filter settings are saved only after the row update succeeds, and
                // their result decides Save's result.
                return SaveTaskUpLoadSetting();
            }

            return false;
        }

        /// <summary>
        /// Copies the four filter values onto Task and updates the whole task record in the project
        /// database. Task and TMOSProj must be non-null.
        /// </summary>
        public bool SaveTaskUpLoadSetting()
        {
            Task.IsUseUpLoadFilter = IsUseUpLoadFilter;
            Task.FilterLeval = FilterLeval;
            Task.CancelUpdLoadCondition = CancelUpdLoadCondition;
            Task.MaxOverRatePercent = MaxOverRatePercent;
            var taskBLL = new TMOSTaskBLL(TMOSProj.DBName);
            if (!taskBLL.Update(Task))
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("UpdateFailFormat", taskBLL.LastException.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the edited values into the given row and returns the plugin's validation result,
        /// or Success when no plugin is selected.
        /// </summary>
        QuariLor.CommonExecuteResult setPlatFormInfoArgs(TMOS_DAL.MODEL.PlatformInfo platformInfo_)
        {
            platformInfo_.Ip = Ip;
            platformInfo_.Port = Port;
            platformInfo_.UserName = UserName;
            platformInfo_.PassWord = PassWord;
            platformInfo_.IsUpLoadOriginalData = IsUpLoadOriginalData;
            platformInfo_.IsUpLoadResltData = IsUpLoadResltData;
            platformInfo_.IsUpLoadAccordingToTeam = IsUpLoadAccordingToTeam;
            // -1 marks a row without a team.
            platformInfo_.TeamId = SelectedTeam != null ? SelectedTeam.ID : -1L;

            // Backslashes become forward slashes, so a\b is stored as a/b. An empty Url leaves the
            // row's existing value untouched.
            if (!string.IsNullOrEmpty(Url))
                platformInfo_.Url = Url.Replace("\\", "/");
            if (!string.IsNullOrEmpty(CycDataUrl))
                platformInfo_.CycDataUrl = CycDataUrl.Replace("\\", "/");
            // The editor's UserData fills only an empty row value, and is then replaced by the
            // plugin's encoded data whenever a plugin is selected.
            if (string.IsNullOrEmpty(platformInfo_.UserData))
                platformInfo_.UserData = UserData;

            if (SelectUpLoadToPlatform != null)
            {
                platformInfo_.PlatformName = SelectUpLoadToPlatform.PlatformName;
                platformInfo_.UserData = SelectUpLoadToPlatform.GetBase64UserData();
                platformInfo_.PlatFormDisplayName = SelectUpLoadToPlatform.PlatformDisplayName;

                // When the plugin allows choosing formats, the selected names are stored, and a
                // missing selection keeps the row's old name; otherwise the plugin's defaults are
                // always written.
                if (SelectUpLoadToPlatform.IsEnableSelectFormat)
                {
                    if (SelectedPlatFormOrglDSaveAs != null)
                        platformInfo_.OrglDFormat = SelectedPlatFormOrglDSaveAs.Name;
                    if (SelectedPlatFromResultDSaveAs != null)
                        platformInfo_.ResultDFormat = SelectedPlatFromResultDSaveAs.Name;
                }
                else
                {
                    platformInfo_.OrglDFormat = SelectUpLoadToPlatform.DefaultOrglDFormat;
                    platformInfo_.ResultDFormat = SelectUpLoadToPlatform.DefaultResultDFormat;
                }

                var checkResult = SelectUpLoadToPlatform.IsUserDataStringCorrect(platformInfo_.UserData, platformInfo_);
                if (!checkResult.IsSuccess)
                    return checkResult;
            }
            return QuariLor.CommonExecuteResult.Success;
        }

        /// <summary>
        /// Sets the flag on the in-memory task and updates only the AutoUpLoadToPlatform column for
        /// this task's ID. Returns false without a task or project.
        /// </summary>
        public bool SaveTaskAutoUpload(bool isAutoUpLoad)
        {
            if (Task == null || TMOSProj == null) return false;

            Task.AutoUpLoadToPlatform = isAutoUpLoad;
            long taskId = Task.ID;
            return new TMOSTaskBLL(TMOSProj.DBName).Update<bool>(t => t.AutoUpLoadToPlatform, isAutoUpLoad, t => t.ID == taskId);
        }
    }
}

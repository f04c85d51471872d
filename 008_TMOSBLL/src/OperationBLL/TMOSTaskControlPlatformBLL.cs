/*
 * Backs a screen for choosing and configuring the control platform plug-in of one task, and loads
 * and saves that task's connection record. Refresh must run after Task and TMOSProj are set. It
 * binds the record store to the project's database, offers the plug-ins whose support type matches
 * the task type, then loads the task's stored record or inserts a blank one. Selecting a plug-in
 * fills the editable values with its defaults, while assigning PlatformInfo selects the plug-in
 * with the same name and then applies the stored values. Save validates the edited values and
 * writes them back into the record, and Test saves, hands the record to the selected plug-in and
 * broadcasts its result.
 */
using System.Linq;
using TMOS_DAL.MODEL;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using TMOS_BLL.OperationBLL;
using System.Threading.Tasks;
using QuataLor.Async;

namespace TMOS_BLL.OperationBLL
{
    public class TMOSTaskControlPlatformBLL : MsgBroadcaster
    {
        /// <summary>
        /// Filled once by the static constructor from the plug-in folder. Refresh does not offer
        /// these shared instances, because Dispose releases the selected platform.
        /// </summary>
        private static ObservableRangeCollection<ITaskControlPlatform> taskControllPlatForm;

        /// <summary>
        /// 支持当前任务类型的平台组件
        /// </summary>
        public ObservableRangeCollection<ITaskControlPlatform> TaskControlPlatForms { get; } =
            new ObservableRangeCollection<ITaskControlPlatform>();

        /// <summary>
        /// 当前工程
        /// </summary>
        public TMOSProject TMOSProj { get; set; }

        private TMOSTask task;
        /// <summary>
        /// 当前任务模式
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                // The change is raised only when a different task object is assigned; nothing is
                // reloaded here, so Refresh has to be called after changing Task or TMOSProj.
                if (task != value)
                {
                    task = value;
                    risPropertyChanged("Task");
                }
            }
        }

        /// <summary>
        /// 刷新本模块数据
        /// </summary>
        public void Refresh()
        {
            // The project supplies the database name and the task supplies the ID and type; if
            // either is missing, nothing is reset and the previous state stays.
            if (Task == null || TMOSProj == null)
                return;
            var TaskId = Task.ID;
            // A new record store for the current project's database is created on every refresh;
            // Save uses this instance and the PlatformInfo set below, so Save depends on a
            // completed Refresh.
            this.platformInfoBLL = new TaskControlPlatformInfoBLL(TMOSProj.DBName) { MsgBroadCast = risMsgBroadCast };
            TaskControlPlatForms.Clear();
            // Clearing through the setter raises the change, but Ip, Port, Url and the interval
            // keep their old contents until a record is applied below.
            SelectTaskControlPlatform = null;
            // Resetting the field directly makes the PlatformInfo setter treat the loaded record
            // as new, so its values are applied even if it equals the previous record.
            this.platformInfo = null;
            // Only platforms whose SupportType matches the task type are offered. They are fresh
            // instances, because Dispose releases the selected one.
            TaskControlPlatForms.AddRange(GetTaskControlPlatforms().Where(t => t.SupportType == Task.TaskType));
            // A stored record for this task is applied through the PlatformInfo setter, which also
            // selects the offered platform with the same name.
            if (this.platformInfoBLL.GetModel(P => P.TaskId == TaskId, out TaskControlPlatformInfo info))
            {
                this.PlatformInfo = info;
            }
            else
            {
                // With no stored record, a blank one keyed by the task ID is applied and inserted,
                // so a later Save updates an existing row instead of adding one.
                PlatformInfo = new TaskControlPlatformInfo() { TaskId = Task.ID };
                this.platformInfoBLL.Add(PlatformInfo);
            }
        }

        /// <summary>
        /// Runs once, before the class is first used, and discovers plug-ins with the same call
        /// that Refresh makes.
        /// </summary>
        static TMOSTaskControlPlatformBLL()
        {
            taskControllPlatForm = new ObservableRangeCollection<ITaskControlPlatform>();
            taskControllPlatForm.AddRange(GetTaskControlPlatforms());
        }

        private string ip;
        /// <summary>
        /// IP
        /// </summary>
        public string Ip
        {
            get { return ip; }
            set { Set(ref ip, value); }
        }

        private int port;

        /// <summary>
        /// 端口
        /// </summary>
        public int Port
        {
            get { return port; }
            set { Set(ref port, value); }
        }

        private string url;
        /// <summary>
        /// 测试地址
        /// </summary>
        public string Url
        {
            get { return url; }
            set { Set(ref url, value); }
        }

        private string userData;

        /// <summary>
        /// 用户数据
        /// </summary>
        public string UserData
        {
            get { return userData; }
            set { Set(ref userData, value); }
        }

        private int accessInterval;

        /// <summary>
        /// 访问间隔
        /// </summary>
        public int AccessInterval
        {
            get { return accessInterval; }
            set
            {
                // Set stores the value and notifies first; the clamp then raises it to the
                // selected platform's minimum and notifies again, so 2 with a minimum of 5 becomes
                // 5. With no platform selected, any value is kept.
                Set(ref accessInterval, value);
                if (SelectTaskControlPlatform != null)
                {
                    if (value < SelectTaskControlPlatform.MinAccessInterval)
                    {
                        accessInterval = SelectTaskControlPlatform.MinAccessInterval;
                        risPropertyChanged("AccessInterval");
                    }
                }
            }
        }

        private bool isAllowSetAccessInterval = true;
        /// <summary>
        /// 是否允许设置访问间隔
        /// </summary>
        public bool IsAllowSetAccessInterval
        {
            get { return isAllowSetAccessInterval; }
            set { Set(ref isAllowSetAccessInterval, value); }
        }

        private ITaskControlPlatform selectTaskControlPlatform;

        /// <summary>
        /// 当前选择的平台
        /// </summary>
        public ITaskControlPlatform SelectTaskControlPlatform
        {
            get { return selectTaskControlPlatform; }
            set
            {
                // A different non-null platform loads its defaults into the editable values; the
                // field is assigned before them so that the AccessInterval clamp uses this
                // platform's minimum.
                if (value != null && !value.Equals(this.selectTaskControlPlatform))
                {
                    this.selectTaskControlPlatform = value;
                    Ip = value.DefaultIp;
                    Port = value.DefaultPort;
                    Url = value.Url;
                    AccessInterval = value.AccessInterval;
                    IsAllowSetAccessInterval = value.IsAllowSetAccessInterval;
                }
                // Null clears the selection but leaves Ip, Port, Url and the interval as they
                // were; the change is raised even when the same platform is assigned again.
                this.selectTaskControlPlatform = value;
                risPropertyChanged("SelectTaskControlPlatform");
            }
        }

        private TaskControlPlatformInfo platformInfo;
        private TaskControlPlatformInfoBLL platformInfoBLL;

        /// <summary>
        /// 平台信息
        /// </summary>
        public TaskControlPlatformInfo PlatformInfo
        {
            get { return platformInfo; }
            set
            {
                // Null or an equal record is ignored.
                if (value != null && !value.Equals(platformInfo))
                {//初始化DataGrid 的值
                    // The platform is selected before the stored values are copied, because
                    // selecting loads the platform's defaults; in this order the stored values
                    // win. A stored interval below the new platform's minimum is still raised by
                    // the AccessInterval clamp.
                    foreach (var thing in TaskControlPlatForms)
                    {
                        if (thing.PlatformName == value.PlatformName)
                        {
                            SelectTaskControlPlatform = thing;
                            break;
                        }
                    }
                    this.platformInfo = value;
                    Ip = value.Ip;
                    Port = value.Port;
                    UserData = value.UserData;
                    Url = value.Url;
                    AccessInterval = value.AccessInterval;
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public bool Save()
        {
            // Save needs a selected platform, and it relies on Refresh having set PlatformInfo and
            // the record store.
            if (this.SelectTaskControlPlatform == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Must_choose_a_platform"));//必须先选择一个平台!
                return false;
            }
            if (SelectTaskControlPlatform.IsNeedInputHost)
            {
                if (string.IsNullOrEmpty(this.Ip))
                {
                    risMsgBroadCast(FormatHelper.GetWord("MustSetIP"));//必须设定IP地址
                    return false;
                }
            }
            // Values are copied into the shared record before validation, so when a later check
            // fails, the record in memory already holds them but the database does not.
            PlatformInfo.PlatformName = SelectTaskControlPlatform.PlatformName;
            PlatformInfo.Ip = this.Ip;
            PlatformInfo.Port = this.Port;
            // The platform's own Base64 user data is preferred; the UserData property is used only
            // when the platform returns null or an empty string.
            PlatformInfo.UserData = SelectTaskControlPlatform.GetBase64UserData();
            if (string.IsNullOrEmpty(PlatformInfo.UserData))
            {
                PlatformInfo.UserData = UserData;
            }
            // The stored interval is the larger of the edited value and the platform minimum: 3
            // with a minimum of 10 saves 10, and 12 saves 12.
            if (AccessInterval > SelectTaskControlPlatform.MinAccessInterval)
                PlatformInfo.AccessInterval = AccessInterval;
            else
                PlatformInfo.AccessInterval = SelectTaskControlPlatform.MinAccessInterval;
            // An empty Url leaves the record's previous Url in place; otherwise backslashes become
            // forward slashes, so a\b is stored as a/b.
            if (!string.IsNullOrEmpty(Url))
            {
                PlatformInfo.Url = Url.Replace("\\", "/");
            }
            var res = SelectTaskControlPlatform.IsUserDataStringCorrect(PlatformInfo.UserData);
            if (!res.IsSuccess)
            {
                this.risMsgBroadCast(res.ErrorMessage);
                return false;
            }
            // Updates the row that Refresh loaded or inserted; a failed update is broadcast and
            // returns false.
            if (!platformInfoBLL.Update(PlatformInfo))
            {
                this.risMsgBroadCast(FormatHelper.GetWord("FailedUpdate"));//更新失败
                return false;
            }
            // The platform instance gets the new interval only after the database update succeeds,
            // and only if it allows the interval to be set.
            if (SelectTaskControlPlatform.IsAllowSetAccessInterval)
            {
                SelectTaskControlPlatform.AccessInterval = this.AccessInterval;
            }
            return true;
        }

        /// <summary>
        /// 测试
        /// </summary>
        public async Task Test()
        {
            // Save's return value is not checked; unless no platform is selected, the test runs
            // with the record as Save left it, whether saved or not.
            this.Save();
            if (this.SelectTaskControlPlatform == null)
                return;
            // The platform takes its connection settings from this record before testing; the
            // outcome is only broadcast, never returned.
            this.SelectTaskControlPlatform.SetPlatformInfo(this.PlatformInfo);
            var res = await this.SelectTaskControlPlatform.Test();
            if (res.IsSuccess)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("Test_successful_format", res.Content));//测试成功:{0}
            }
            else
            {
                this.risMsgBroadCast(FormatHelper.GetWord("TestFailFormat", res.ErrorMessage));//测试失败:{0}
            }
        }

        public void Dispose()
        {
            // Only the selected platform is disposed; the selection itself stays assigned.
            if (SelectTaskControlPlatform != null)
                SelectTaskControlPlatform.Dispose();
        }

        /// <summary>
        /// 发现平台组件
        /// </summary>
        /// <returns></returns>
        static System.Collections.Generic.List<ITaskControlPlatform> GetTaskControlPlatforms()
        {
            // Asks PlugInTool for ITaskControlPlatform instances from the assemblies in
            // Config.PlugInDllDir that match Config.CoreDllPatterns.
            return PlugInTool.GetInstances<ITaskControlPlatform>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }
    }
}

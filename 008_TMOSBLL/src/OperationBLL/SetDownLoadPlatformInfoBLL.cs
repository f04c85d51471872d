/*
 * Backs the screen where a task's automatic data download source is chosen and configured.
 * Download platforms and data format parsers are loaded once from plugin DLLs into static lists
 * shared by every instance. Setting CurrentProject opens data access for that project's database.
 * Setting SelectedTask then loads or creates the task's stored platform record, and that record
 * fills the editable fields. UpdateDownLoadPlatformInfo checks the fields and writes them back,
 * and CurrentProject must be set before SelectedTask.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class SetDownLoadPlatformInfoBLL : BaseSetPlatFormInfoBLL
    {

        /// <summary>
        /// Local IP addresses offered to platforms that listen on a port; the list is filled once
        /// when the object is created.
        /// </summary>
        ObservableRangeCollection<string> _LocalIpList = new ObservableRangeCollection<string>();

        public ObservableRangeCollection<string> LocalIpList
        {
            get
            {
                return this._LocalIpList;
            }
        }
        private static List<IAutoDownLoadFromPlatForm> autoDownLoadFromPlatForms { get; } = new List<IAutoDownLoadFromPlatForm>();

        public static List<IDownLoadDataParser> DOWNLOADPARSEIES { get; } = new List<IDownLoadDataParser>();

        /// <summary>
        /// Runs once per process before first use, so plugins added to the directory later are not
        /// seen until the program restarts.
        /// </summary>
        static SetDownLoadPlatformInfoBLL()
        {
            autoDownLoadFromPlatForms.AddRange(GetPlatForms());
            DOWNLOADPARSEIES.AddRange(GetDownLoadDataParsers());
        }
        bool isNeedLocalIp;
        string localIp;
        /// <summary>
        /// 与外界通讯使用的IP，有些监听端口的服务需要知道该IP
        /// </summary>
        public bool IsNeedLocalIp
        {
            get
            {
                return this.isNeedLocalIp;
            }
            set
            {
                this.Set<bool>(ref this.isNeedLocalIp, value, "IsNeedLocalIp");
            }
        }

        public string LocalIp
        {
            get
            {
                return localIp;
            }
            set
            {
                this.Set<string>(ref this.localIp, value, "LocalIp");
            }
        }

        int localPort;
        public int LocalPort
        {
            get
            {
                return localPort;
            }
            set
            {
                this.Set<int>(ref this.localPort, value, "LocalPort");
            }
        }
        public SetDownLoadPlatformInfoBLL()
        {
            this.LocalIpList.AddRange(MulClientTcpServer.ListAllLocalIP());
        }
        TMOSProject currentProject;
        DownLoadPlatformInfoBLL downLoadPlatformInfoBLL;
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
                currentProject = value;
                // Each project gets its own data access object bound to its database name, and
                // that object's messages go to this object's broadcaster. value must not be null.
                downLoadPlatformInfoBLL = new DownLoadPlatformInfoBLL(value.DBName) { MsgBroadCast = base.risMsgBroadCast };
            }
        }

        TMOSTask selectedTask;
        /// <summary>
        /// 获取或设置选择的作业
        /// </summary>
        public new TMOSTask SelectedTask
        {
            get
            {
                return selectedTask;
            }
            // Declared with new, so code that holds this object as its base type reaches the base
            // class property instead of this one.
            set
            {
                selectedTask = value;
                // A task with no stored record gets one saved at once, with the TCP client
                // downloader as its platform, so every selected task ends up with a record. value
                // must not be null.
                long taskId = value.ID;
                if (!downLoadPlatformInfoBLL.GetModel(t => t.TaskId == taskId, out var plat))
                {
                    plat = new DownLoadPlatformInfo
                    {
                        TaskId = value.ID,
                        PlatformName = "TCP客户端下载器"
                    };
                    downLoadPlatformInfoBLL.Add(plat);
                }
                SelectedDownLoadPlatformInfo = plat;
            }
        }

        IAutoDownLoadFromPlatForm selectedAutoDownLoadFromPlatForm;
        /// <summary>
        /// 获取或设置选择的下载平台
        /// </summary>
        public IAutoDownLoadFromPlatForm SelectedAutoDownLoadFromPlatForm
        {
            get
            {
                return selectedAutoDownLoadFromPlatForm;
            }
            set
            {
                // Choosing a platform also selects the parser named by its DefaultOrglDFormat, or
                // none when no parser has that name.
                selectedAutoDownLoadFromPlatForm = value;
                risPropertyChanged(nameof(SelectedAutoDownLoadFromPlatForm));

                if (value != null)
                {
                    SelectedDownLoadDataParser = DownLoadDataParsers.FirstOrDefault(t => t.Name == value.DefaultOrglDFormat);
                }
            }
        }

        public List<IAutoDownLoadFromPlatForm> AutoDownLoadFromPlatForms { get { return autoDownLoadFromPlatForms; } }

        public List<IDownLoadDataParser> DownLoadDataParsers { get { return DOWNLOADPARSEIES; } }

        IDownLoadDataParser selectedDownLoadDataParser;
        /// <summary>
        /// 获取或设置选择的下载数据格式
        /// </summary>
        public IDownLoadDataParser SelectedDownLoadDataParser
        {
            get
            {
                return selectedDownLoadDataParser;
            }
            set
            {
                selectedDownLoadDataParser = value;
                this.risPropertyChanged(nameof(this.SelectedDownLoadDataParser));
            }
        }

        DownLoadPlatformInfo selectedDownLoadPlatformInfo;
        /// <summary>
        /// 获取或设置当前选择的接收平台
        /// </summary>
        public DownLoadPlatformInfo SelectedDownLoadPlatformInfo
        {
            get
            {
                return selectedDownLoadPlatformInfo;
            }
            set
            {
                // Null clears the selection but leaves the editing fields as they were.
                selectedDownLoadPlatformInfo = value;
                this.risPropertyChanged(nameof(this.SelectedDownLoadPlatformInfo));
                if (value == null)
                {
                    return;
                }
                Ip = value.Ip;
                Port = value.Port;
                UserName = value.UserName;
                PassWord = value.PassWord;
                UserData = value.UserData;
                Url = value.Url;
                LocalPort = value.LocalPort;
                LocalIp = value.LocalIp;


                // An empty cycle data URL falls back to the main Url, so the field is not left
                // blank when a Url exists.
                CycDataUrl = value.CycDataUrl;
                if (string.IsNullOrEmpty(CycDataUrl))
                {
                    CycDataUrl = value.Url;
                }
                // Order matters here. Choosing the platform first selects its default parser, and
                // the next line replaces it with the record's stored format, which is null when no
                // parser has that name.
                SelectedAutoDownLoadFromPlatForm = AutoDownLoadFromPlatForms.FirstOrDefault(t => t.PlatformName == value.PlatformName);
                SelectedDownLoadDataParser = DownLoadDataParsers.FirstOrDefault(t => t.Name == value.OrglDFormat);

                if (SelectedAutoDownLoadFromPlatForm != null)
                {
                    // The description is refreshed in memory only; nothing is saved here.
                    value.Description = this.SelectedAutoDownLoadFromPlatForm.GetDescription(value);
                }
            }
        }

        /// <summary>
        /// 保存平台信息
        /// </summary>
        /// <returns>成功时返回真</returns>
        private bool SetPlatFormInfo(DownLoadPlatformInfo info)
        {
            // Validates before copying. A platform is required, an IP only when the platform asks
            // for a host, and a user name (the password is not checked) only when it asks for
            // credentials. Each failure broadcasts a localized message and leaves info untouched.
            if (SelectedAutoDownLoadFromPlatForm == null)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("Must_choose_a_platform"));
                return false;
            }
            if (SelectedAutoDownLoadFromPlatForm.IsNeedInputHost)
            {
                if (string.IsNullOrEmpty(Ip))
                {
                    this.risMsgBroadCast(FormatHelper.GetWord("MustSetIP"));
                    return false;
                }
            }

            if (SelectedAutoDownLoadFromPlatForm.IsNeedUserNameAndPsw)
            {
                if (string.IsNullOrEmpty(UserName))
                {
                    this.risMsgBroadCast(FormatHelper.GetWord("Login_account_and_password_must_be_set"));
                    return false;
                }
            }
           
            info.TaskId = SelectedTask.ID;
            info.PlatformName = SelectedAutoDownLoadFromPlatForm.PlatformName;
            info.Ip = Ip;
            info.Port = Port;
            info.UserName = UserName;
            info.PassWord = PassWord;
            info.UserData = UserData;
            info.LocalIp = this.LocalIp;
            info.LocalPort = this.LocalPort;
            info.Url = Url;
            info.CycDataUrl = CycDataUrl;
            // With no parser selected, the stored format is kept as it was.
            if (SelectedDownLoadDataParser != null)
            {
                info.OrglDFormat = SelectedDownLoadDataParser.Name;
            }
            info.Description = this.SelectedAutoDownLoadFromPlatForm.GetDescription(info);
            return true;
        }


        /// <summary>
        /// 保存当前选择的下载平台的设置信息
        /// </summary>
        public new void UpdateDownLoadPlatformInfo()
        {
            // Declared with new, hiding the base method of the same name. Nothing is written when
            // no record is selected or validation fails; otherwise the edited record is updated in
            // the project database.
            if (this.SelectedDownLoadPlatformInfo == null)
            {
                return;
            }
            if (!SetPlatFormInfo(SelectedDownLoadPlatformInfo))
            {
                return;
            }


            downLoadPlatformInfoBLL.Update(SelectedDownLoadPlatformInfo);
        }

        /// <summary>
        /// 查找自动下载平台
        /// </summary>
        /// <returns>返回数据表</returns>
        public static List<IAutoDownLoadFromPlatForm> GetPlatForms()
        {
            string path = $"{Config.PlugInDllDir}";
            // Asks PlugInTool for instances of the interface from DLLs in the plugin directory
            // that match Config.CoreDllPatterns.
            List<IAutoDownLoadFromPlatForm> list = PlugInTool.GetInstances<IAutoDownLoadFromPlatForm>(path, Config.CoreDllPatterns);

            return list;
        }

        /// <summary>
        /// 查找下载格式
        /// </summary>
        /// <returns>返回数据表</returns>
        public static List<IDownLoadDataParser> GetDownLoadDataParsers()
        {
            string path = $"{Config.PlugInDllDir}";
            // Same plugin lookup as GetPlatForms, but for data format parsers.
            List<IDownLoadDataParser> list = PlugInTool.GetInstances<IDownLoadDataParser>(path, Config.CoreDllPatterns);

            return list;
        }
    }
}

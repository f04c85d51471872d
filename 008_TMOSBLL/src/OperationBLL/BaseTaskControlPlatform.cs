/*
 * Base for task control platforms. It holds the connection settings a platform uses (URL or IP and
 * port, user data, polling interval) and the flags that tell the settings screen which inputs to
 * show. SetPlatformInfo copies a stored configuration into these properties, and subclasses fetch
 * commands with them. GetStatusJson turns measurement progress messages into a small JSON status
 * text for reporting. The status values persist between calls, so a message that is not handled
 * repeats the last reported point.
 */
using System;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.OperationBLL
{
    public abstract class BaseTaskControlPlatform
    {
        /// <summary>
        /// 获取或设置是否需要使用IP地址
        /// </summary>
        public bool IsNeedIP
        {
            // IsNeedIP is another name for IsNeedInputHost; reading or setting either one touches
            // the same value.
            get
            {
                return this.IsNeedInputHost;
            }
            protected set
            {
                this.IsNeedInputHost = value;
            }
        }

        /// <summary>
        /// 是否需接入服务器并需要服务器服务提供上报访问
        /// </summary>
        public bool IsNeedUrl { get; protected set; } = true;
        /// <summary>
        /// 获取或设置访问URL
        /// </summary>
        public string Url { get; set; } = string.Empty;

        /// <summary>
        /// 获取或设置描述
        /// </summary>
        public string Introduce { get; protected set; }

        /// <summary>
        /// 获取或设置平台名称
        /// </summary>
        public string PlatformName
        {
            get
            {
                return platformName;
            }
            // Setting the name also overwrites PlatformDisplayName, so a subclass that wants a
            // different display name must set it after PlatformName.
            protected set
            {
                platformName = value;
                PlatformDisplayName = platformName;
            }
        }

        /// <summary>
        /// 获取或设置平台显示名称
        /// </summary>
        public string PlatformDisplayName { get; protected set; }
        /// <summary>
        /// 获取平台的状态
        /// </summary>
        public bool IsEnableUpLoadState { get; protected set; } = false;
        /// <summary>
        /// 获取或设置 是否需要使用用户数据
        /// </summary>
        public bool IsNeedUserData { get; protected set; }

        /// <summary>
        /// 获取或设置是否需要使用IP地址
        /// </summary>
        public bool IsNeedInputHost { get; protected set; }

        /// <summary>
        /// 获取或设置默认IP
        /// </summary>
        public string DefaultIp { get; protected set; }

        /// <summary>
        /// 获取或设置默认端口
        /// </summary>
        public int DefaultPort { get; protected set; }

        /// <summary>
        /// 获取或设置用户数据
        /// </summary>
        public string UserData { get; protected set; }
        /// <summary>
        /// 获取或设置IP
        /// </summary>
        public string Ip { get; protected set; }

        /// <summary>
        /// 获取或设置端口
        /// </summary>
        public int Port { get; protected set; }

        public IMsOperator MsOperator { get; set; } = null;

        /// <summary>
        /// 获取或设置自动重连间隔
        /// </summary>
        public int AccessInterval { get; set; } = 5000;
        /// <summary>
        /// 获取或设置是否允许设置访问间隔
        /// </summary>
        public bool IsAllowSetAccessInterval { get; protected set; } = true;
        /// <summary>
        /// 获取或设置最小访问间隔
        /// </summary>
        public int MinAccessInterval { get; protected set; } = 5000;
        /// <summary>
        /// 获取或设置是否需要用户名与密码
        /// </summary>
        public bool IsNeedUserNameAndPsw { get; protected set; }

        /// <summary>
        /// 获取或设置是否允许选择格式
        /// </summary>
        public bool IsEnableSelectFormat { get; protected set; }
        /// <summary>
        /// Backing field for PlatformName; it starts empty so the getter does not return null
        /// before a name is set.
        /// </summary>
        private string platformName = "";
        /// <summary>
        /// 获取当前的任务类型
        /// </summary>
        public TaskType SupportType { get; protected set; } = 0;
        /// <summary>
        /// 平台信息配置
        /// </summary>
        /// <param name="platformInfo">传入参数</param>
        public virtual void SetPlatformInfo(TaskControlPlatformInfo platformInfo)
        {
            // Keeps the whole configuration but copies only the connection values and the
            // interval. Flags and defaults such as DefaultIp keep what the subclass constructor
            // set.
            this.PlatformInfo = platformInfo;
            Url = platformInfo.Url;
            this.UserData = platformInfo.UserData;
            Ip = platformInfo.Ip;
            Port = platformInfo.Port;
            this.AccessInterval = platformInfo.AccessInterval;
        }

        /// <summary>
        /// 获取或设置平台信息
        /// </summary>
        private TaskControlPlatformInfo PlatformInfo;

        /// <summary>
        /// The default description is empty text; platforms that show a summary of their settings
        /// override this.
        /// </summary>
        public virtual string GetDescription(IPlatformSetting PlatformInfo)
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns no settings view unless a platform supplies its own.
        /// </summary>
        public virtual ISetTaskControlPlatformArgsView GetSetArgsView()
        {
            return null;
        }

        public virtual string GetBase64UserData()
        {
            return string.Empty;
        }
        /// <summary>
        /// 判断关联数据格式是否正确
        /// </summary>
        /// <param name="UserData">传入参数</param>
        public abstract CommonExecuteResult IsUserDataStringCorrect(string UserData);

        /// <summary>
        /// Start succeeds without doing anything unless a subclass overrides it.
        /// </summary>
        public virtual CommonExecuteResult Start()
        {
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Only marks the platform as disposed. Overrides that rely on IsDispose must call this
        /// base version.
        /// </summary>
        public virtual void Dispose()
        {
            this.IsDispose = true;
        }

        public System.Action<string> OnMsgBroadCast { get; set; }



        /// <summary>
        /// 任务器是否下线线程
        /// </summary>
        protected bool IsDispose { get; set; } = false;

        /// <summary>
        /// Body of the status JSON without the outer braces. Placeholders 0 and 2 are quoted
        /// strings and the rest are numbers written as they are. The braces are added outside
        /// because string.Format treats braces as placeholder markers.
        /// </summary>
        public const string JsonTemp = "\"State\":\"{0}\",\"Progress\":{1},\"PointName\":\"{2}\",\"HAngle\":{3},\"VAngle\":{4},\"Sd\":{5}";
        /// <summary>
        /// One instance is reused by every call, so values set for one message stay until another
        /// message overwrites them.
        /// </summary>
        private MsBLL.ReportingStatus ReportingStatus { get; set; } = new MsBLL.ReportingStatus();

        public virtual string GetStatusJson(TMOS_BLL.MsBLL.UIMeasureMessage message, TMOS_BLL.MsBLL.SingleStStateManager sender)
        {
            // State is the class name of the state object the manager is currently in.
            ReportingStatus.State = sender.CurrentState.GetType().Name;
            switch (message)
            {
                case MsBLL.UIMeasureMessage.OnePointMsing:
                case MsBLL.UIMeasureMessage.OnePointMsFinish:
                case MsBLL.UIMeasureMessage.ErrorPointAdd:
                    {
                        // Point messages report the newest original observation and the overall
                        // progress. When there is no observation yet, all values reset to empty
                        // and zero.
                        var last = sender.SingleStAutoManager.GetLastestOrglData();
                        if (last != null)
                        {
                            ReportingStatus.PointName = last.POINT_NAME;
                            ReportingStatus.HAngle = last.Har;
                            ReportingStatus.VAngle = last.Var;
                            ReportingStatus.Sd = last.SD;
                            ReportingStatus.Progress = sender.SingleStAutoManager.GetProgress().Percentage;
                        }
                        else
                        {
                            ReportingStatus.PointName = string.Empty;
                            ReportingStatus.HAngle =  0;
                            ReportingStatus.VAngle = 0;
                            ReportingStatus.Sd = 0;
                            ReportingStatus.Progress =  0;
                        }
                    }
                    break;
                case MsBLL.UIMeasureMessage.OneCycFinish:
                case MsBLL.UIMeasureMessage.CycMeasureOverTime:
                case MsBLL.UIMeasureMessage.OneCycFail:
                case MsBLL.UIMeasureMessage.OneChFinish:
                case MsBLL.UIMeasureMessage.AbandonCurrentCyc:
                    // Cycle and station end messages clear the point values so the report stops
                    // showing the last point.
                    ReportingStatus.PointName = string.Empty;
                    ReportingStatus.HAngle =  0;
                    ReportingStatus.VAngle = 0;
                    ReportingStatus.Sd =  0;
                    ReportingStatus.Progress = 0;
                    break;
                default:
                    break;
            }
            // Example: a state class named Waiting after OneCycFinish gives
            // {"State":"Waiting","Progress":0,"PointName":"","HAngle":0,"VAngle":0,"Sd":0}.
            return "{" + string.Format(JsonTemp,  ReportingStatus.State, ReportingStatus.Progress, ReportingStatus.PointName, ReportingStatus.HAngle, ReportingStatus.VAngle, ReportingStatus.Sd) + "}";
        }
    }
}

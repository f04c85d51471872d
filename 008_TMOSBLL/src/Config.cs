/*
 * Keeps the application's settings as static properties over static fields that carry built-in
 * defaults. The static constructor passes the Config type and a file path under the application
 * base directory to ConfigurationTool.Initial. Every field initializer runs before that
 * constructor body, so anything the call assigns replaces the defaults. Most setters compare the
 * new value with the stored one and, only when it differs, store it and write its text to the same
 * file through SetConfigValue, under a key spelled like the property. The plain get/set pairs
 * change the value in memory only and write nothing to the file.
 */
using AlveTix.OtherModel;
using System;
using System.Security.Cryptography;

namespace TMOS_BLL
{
    /// <summary>
    /// Every member is static, so one set of values is shared by all code in the application
    /// domain; there is no instance state.
    /// </summary>
    public class Config
    {
        #region 字段

        /// <summary>
        /// Each entry begins with "^", so when used as regular expressions they match only at the
        /// start of a name, for example "^FH" matches "FHx" but not "xFH".
        /// </summary>
        public static string[] CoreDllPatterns { get; set; } = new[] { "^T-MOS", "^TsControlor", "^FH", "^FS", "^FT", "^FG", "^Fu", "^FA" };

        /// <summary>
        /// Being a const, this value is copied into each assembly that references it, so changing
        /// it needs those callers rebuilt as well.
        /// </summary>
        public const string POST_PROCESS_APP_NAME = "TMOS_PostProcess";

        /// <summary>
        /// Default of 50, read and written through MaxOverFlowPrecentageWhileReCal, whose setter
        /// also stores the change in the config file.
        /// </summary>
        private static float maxOverFlowPrecentageWhileReCal = 50;
         /// <summary>
         /// Built once, when the class initializes, from the application base directory and
         /// TMOSBLLCONSTR.BackUpPath; changing it through AutoBackUpPath is not written to the
         /// file.
         /// </summary>
         static string autoBackUpPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, TMOSBLLCONSTR.BackUpPath);
         /// <summary>
         /// The single path used both for the initial call in the static constructor and by every
         /// persisting setter, so reads and writes go to one file.
         /// </summary>
         static string configFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, TMOSBLLCONSTR.ConfigFile);

         private static bool autoStartUpWhileSysStart = false;
         private static bool isAutoLogin = true;
         private static bool isUseHardWareRender = false;
        private static bool isAutoRefreshMsView = true;
        /// <summary>
        /// Runs once, before the first use of any member, and after all static field initializers,
        /// including the defaults declared at the end of the class.
        /// </summary>
        static Config()
        {
            try
            {
                // Fully qualified because, inside this class, the simple name ConfigurationTool
                // refers to the static field declared below. Any exception thrown here is
                // swallowed, leaving the fields with whatever values they hold at that moment.
                AlveTix.OtherModel.ConfigurationTool.Initial<Config>(configFile);
     
            }
            catch
            {



            }
        }

        #endregion 字段

        #region 属性

        /// <summary>
        /// Created by its initializer before the static constructor body runs, so it is already set
        /// for any setter that is called from then on.
        /// </summary>
        private static IConfigurationTool ConfigurationTool = new AlveTix.OtherModel.ConfigurationTool();
        /// <summary>
        /// 配置文件中的提示信息
        /// </summary>
        public static string ConfigTip
        {
            get { return configTip; }
            // Unlike most setters, this one only changes the in-memory text and writes nothing to
            // the config file.
            set
            {
                configTip = value;


            }
        }


        /// <summary>
        /// 通过运行状态实时刷新界面
        /// </summary>
        public static bool IsAutoRefreshView
        {
            get { return isAutoRefreshView; }
            set
            {
                // The equality check means that assigning the current value leaves the file
                // untouched; for example, setting true while the field is already true does
                // nothing. A bool is written as "True" or "False".
                if (value != isAutoRefreshView)
                {
                    isAutoRefreshView = value;
                    ConfigurationTool.SetConfigValue("IsAutoRefreshView", value.ToString(), configFile);
                }

            }
        }
        /// <summary>
        /// 是否打印Sql数据
        /// </summary>
        public static bool LogSql
        {
            get { return logSql; }
            set
            {
                if (value != logSql)
                {
                    logSql = value;
                    ConfigurationTool.SetConfigValue("LogSql", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 以兼容模式打开数据
        /// </summary>
        public static bool OpenTMOSDataByCompatMode
        {
            get { return openTMOSDataByCompatMode; }
            set
            {
                if (value != openTMOSDataByCompatMode)
                {
                    openTMOSDataByCompatMode = value;
                    ConfigurationTool.SetConfigValue("OpenTMOSDataByCompatMode", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 自动发送错误日志
        /// </summary>
        public static bool SendErrorLog
        {
            get { return sendErrorLog; }
            set
            {
                if (value != sendErrorLog)
                {
                    sendErrorLog = value;
                    ConfigurationTool.SetConfigValue("SendErrorLog", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 使用Npoi读取Excel
        /// </summary>
        public static bool UseNPOI { get => useNPOI; set => useNPOI = value; }

        /// <summary>
        /// Wcf响应超时时间
        /// </summary>
        public static int WcfResponseTimeOut
        {
            get { return wcfResponseTimeOut; }
            set
            {
                if (value != wcfResponseTimeOut)
                {
                    wcfResponseTimeOut = value;
                    // Reads the property back after the assignment above, so the text written is
                    // the same as value.
                    ConfigurationTool.SetConfigValue("WcfResponseTimeOut", WcfResponseTimeOut.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 是否使用看门狗
        /// </summary>
        public static bool UseWatchdog
        {
            get { return useWatchdog; }
            set
            {
                if (useWatchdog != value)
                {
                    useWatchdog = value;
                    ConfigurationTool.SetConfigValue("UseWatchdog", value.ToString(), configFile);
                }


            }
        }
        /// <summary>
        /// 是否是调试
        /// </summary>
        public static bool IsDebug
        {
            get { return isDebug; }
            set
            {
                if (isDebug != value)
                {
                    isDebug = value;
                    ConfigurationTool.SetConfigValue("IsDebug", value.ToString(), configFile);
                }

            }
        }

        public static bool HideWindow
        {
            get
            {
                return hideWindow;
            }
            set
            {
                // Only the in-memory field changes; hideWindow is never written to the config file
                // here.
                if (value != hideWindow)
                {
                    hideWindow = value;
                }
            }
        }
        /// <summary>
        /// 用户选择的语言
        /// </summary>
        public static string Language
        {
            get { return language; }
            set
            {
                if (language != value)
                {
                    language = value;
                    // The string is stored as given, with no conversion; the default is "简体中文"
                    // (Simplified Chinese).
                    ConfigurationTool.SetConfigValue("Language", value, configFile);
                }
            }
        }

        /// <summary>
        /// 显示人员面板图
        /// </summary>
        public static bool ShowFacePicture { get => showFacePicture; set => showFacePicture = value; }

        /// <summary>
        /// 备份数据文件夹
        /// </summary>
        public static string AutoBackUpPath { get => autoBackUpPath; set => autoBackUpPath = value; }

        /// <summary>
        /// 工艺规则dll文件目录
        /// </summary>
        public static string PlugInDllDir { get => plugInDllDir; set => plugInDllDir = value; }

        /// <summary>
        /// 校正切换的超时时间
        /// </summary>
        public static int AjdustTimeOut
        {
            // The file key at the write below uses the same spelling, "AjdustTimeOut", so the key
            // in the file has to match it letter for letter.
            get => ajdustTimeOut;
            set
            {
                if (ajdustTimeOut != value)
                {
                    ajdustTimeOut = value;
                    ConfigurationTool.SetConfigValue("AjdustTimeOut", value.ToString(), configFile);
                }
            }
        }

        /// <summary>
        /// Tcp客户端是否使用IO线程
        /// </summary>
        public static bool TcpClientUseIOThread { get => tcpClientUseIOThread; set => tcpClientUseIOThread = value; }

        /// <summary>
        /// Tcp客户端是否启用线程池
        /// </summary>
        public static bool TcpClientUseThreadPool { get => tcpClientUseThreadPool; set => tcpClientUseThreadPool = value; }

        /// <summary>
        /// 最大搜索循环次数
        /// </summary>
        public static int MaxSearchCycCount { get => maxSearchCycCount; set => maxSearchCycCount = value; }

        /// <summary>
        /// 最大搜索的数据数量
        /// </summary>
        public static int MaxSearchDataCount
        {
            get => maxSearchDataCount;
            set
            {
                if (maxSearchDataCount != value)
                {
                    maxSearchDataCount = value;
                    // value is already an int, so Convert.ToInt32 returns it unchanged and the
                    // text written is its ordinary decimal form.
                    ConfigurationTool.SetConfigValue("MaxSearchDataCount", Convert.ToInt32(value).ToString(), configFile);
                }

            }
        }

        /// <summary>
        /// 重算时是否暂停计算
        /// </summary>
        public static bool IsPauseWhileReCal
        {
            get { return isPauseWhileReCal; }
            set
            {
                if (value != isPauseWhileReCal)
                {
                    isPauseWhileReCal = value;
                    ConfigurationTool.SetConfigValue("IsPauseWhileReCal", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 重算时本机最大占用率
        /// </summary>
        public static float MaxThisVerWhileReCal
        {
            get { return maxThisVerWhileReCal; }
            set
            {
                if (value != maxThisVerWhileReCal)
                {
                    // Stored as a float and written with float.ToString, so a fractional setting
                    // such as 2.5 keeps its decimal part in the file.
                    maxThisVerWhileReCal = value;
                    ConfigurationTool.SetConfigValue("MaxThisVerWhileReCal", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 重算时最大占用超额百分比
        /// </summary>
        public static float MaxOverFlowPrecentageWhileReCal
        {
            get { return maxOverFlowPrecentageWhileReCal; }
            set
            {
                if (value != maxOverFlowPrecentageWhileReCal)
                {
                    maxOverFlowPrecentageWhileReCal = value;
                    ConfigurationTool.SetConfigValue("MaxOverFlowPrecentageWhileReCal", value.ToString(), configFile);
                }


            }
        }

        /// <summary>
        /// 系统启动时自动运行
        /// </summary>
        public static bool AutoStartUpWhileSysStart
        {
            get { return autoStartUpWhileSysStart; }
            set
            {
                if (autoStartUpWhileSysStart != value)
                {
                    autoStartUpWhileSysStart = value;
                    ConfigurationTool.SetConfigValue("AutoStartUpWhileSysStart", value.ToString(), configFile);
                }


            }
        }


        /// <summary>
        /// 是否自动登录
        /// </summary>
        public static bool IsAutoLogin
        {
            get { return isAutoLogin; }
            set
            {
                if (isAutoLogin != value)
                {
                    isAutoLogin = value;
                    ConfigurationTool.SetConfigValue("IsAutoLogin", value.ToString(), configFile);
                }


            }
        }

       

        /// <summary>
        /// 是否使用硬件加速
        /// </summary>
        public static bool IsUseHardWareRender
        {
            get
            {
                return isUseHardWareRender;
            }
            set
            {
                if (value != isUseHardWareRender)
                {
                    isUseHardWareRender = value;
                    ConfigurationTool.SetConfigValue("IsUseHardWareRender", value.ToString(), configFile);
                }
            }
        }
       
        /// <summary>
        /// 是否自动刷新主界面
        /// </summary>
        public static bool IsAutoRefreshMsView
        {
            get
            {
                return isAutoRefreshMsView;
            }

            set
            {
                if (value != isAutoRefreshMsView)
                {
                    isAutoRefreshMsView = value;
                  ConfigurationTool.SetConfigValue("IsAutoRefreshMsView", value.ToString(), configFile);
                }
            }
        }

        #endregion 属性

        /// <summary>
        /// Text telling the reader not to change parameters at will and, if an edit makes the
        /// software crash, to delete this file so the software regenerates the defaults; the
        /// ConfigTip setter never writes it to the file.
        /// </summary>
        private static string configTip = "不要乱改参数，如果因为改了导致软件崩溃，那么将这个文件删除，让软件重新生成默认的。";
        /// <summary>
        /// The defaults below are assigned by their initializers before the static constructor body
        /// runs, so they apply only where the initial configuration call leaves a field unchanged.
        /// </summary>
        private static bool isAutoRefreshView = true;
        private static bool logSql = false;
        private static bool openTMOSDataByCompatMode = false;
        private static bool sendErrorLog =false ;
        private static bool useNPOI =true ;
        private static int wcfResponseTimeOut =60 ;
        private static bool useWatchdog  = false;
        private static bool isDebug = false;
        private static bool hideWindow = true;
        private static string language = "简体中文";
        private static bool showFacePicture = true;
        private static string plugInDllDir = "";
        private static int ajdustTimeOut = 180000;
        private static bool tcpClientUseIOThread = false;
        private static bool tcpClientUseThreadPool = true;
        private static int maxSearchCycCount = 100;
        /// <summary>
        /// Default of 500000; the MaxSearchDataCount setter writes any change to the file, while
        /// MaxSearchCycCount above (default 100) changes in memory only.
        /// </summary>
        private static int maxSearchDataCount =500000;
        private static bool isPauseWhileReCal = false;
        /// <summary>
        /// Default of 2; MaxThisVerWhileReCal reads it and writes any change to the config file.
        /// </summary>
        private static float maxThisVerWhileReCal = 2;


    }
}

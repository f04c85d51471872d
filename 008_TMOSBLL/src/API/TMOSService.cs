/*
 * Runs the service layer from static state. ReadConfig fills the connection settings from the
 * MqttService section of ServiceInfo.ini and writes defaults back for missing or invalid keys.
 * StartAsync saves settings and loads the handlers once into the shared services list; each
 * handler is found by reflection and wired to MainBLL's controllers. It then registers every
 * handler's URL with a new MQTT client and retries the connection each second until it succeeds or
 * Stop clears keepOpenService. Stop closes whichever transport exists and resets the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using QuariLor;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.API
{
    /// <summary>
    /// 服务API
    /// </summary>
    public class TMOSService
    {
        #region 服务
        /// <summary>
        /// The ids run from 1 to 37 with no repeats; each service reads its own ServiceId from
        /// here, for example AddProjectService uses AddProjectServiceId, which is 6.
        /// </summary>
        public const int GetMaxCycServiceId = 1;
        public const int GetOrglDataServiceId = 2;
        public const int GetResultDataServiceId = 3;
        public const int UpdateProjectServiceId = 4;
        public const int DeleteProjectServiceId = 5;
        public const int AddProjectServiceId = 6;
        public const int GetProjectListServiceId = 7;
        public const int TurnToStudyServiceId = 8;
        public const int AddOrUpdateStudyPointsServiceId = 9;
        public const int DeleteStudyPointsServiceId = 10;
        public const int GetStudyPointsServiceId = 11;
        public const int StudyMeasureServiceId = 12;
        public const int StopTaskServiceId = 13;
        public const int ListTaskServiceId = 14;
        public const int ListRunningTaskServiceId = 15;
        public const int StartTaskServiceId = 16;
        public const int DeleteTaskServiceId = 17;
        public const int GetStateServiceId = 18;
        public const int UpdateTaskServiceId = 19;
        public const int AddTaskServiceId = 20;
        public const int AddStationServiceId = 21;
        public const int DeleteStationServiceId = 22;
        public const int SetAzimuthServiceId = 23;
        public const int SetAzimuthByBsServiceId = 24;
        public const int MeasurePointServiceId = 25;
        public const int GetTsListServiceId = 26;
        public const int AddTsServiceId = 27;
        public const int DeleteTsServiceId = 28;
        public const int UpdateTsServiceId = 29;
        public const int GetBubleServiceId = 30;
        public const int SearchServiceId = 31;
        public const int LaserLightServiceId = 32;
        public const int SetTsPowerServiceId = 33;
        public const int StopTsServiceId = 34;
        public const int GetStationServiceId = 35;
        public const int ResectionServiceId = 36;
        public const int ListTotalTasksServiceId = 37;
        #endregion
        /// <summary>
        /// Every ini key this class reads or writes lives under this section name.
        /// </summary>
        const string SECTION = "MqttService";
        static CommonHttpServer httpServer;
        static TMOSMqttClient TMOSMqttClient;
        /// <summary>
        /// 服务IP地址
        /// </summary>
        public static string ServiceIp { get; set; }
        /// <summary>
        /// 服务服务端口
        /// </summary>
        public static int ServicePort { get; set; } = 8080;
        /// <summary>
        /// Mqtt使用的用户名
        /// </summary>
        public static string Username { get; set; }
        /// <summary>
        /// Mqtt用户密码
        /// </summary>
        public static string Password { get; set; }
        /// <summary>
        /// 客户端ID
        /// </summary>
        public static string ClientId { get; set; } = string.Empty;
        /// <summary>
        /// 是否启用服务
        /// </summary>
        public static bool IsUseService { get; set; } = false;
        /// <summary>
        /// 心跳间隔单位：s
        /// </summary>
        public static int HeartBreakInv { get; set; } = 60;
        /// <summary>
        /// 读取Mqtt服务配置
        /// </summary>
        public static void ReadConfig()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // The ini file sits in the application base directory, so the settings belong to that
            // install.
            AlveTix.INIHelper ini = new AlveTix.INIHelper()
            {
                IniPath = System.IO.Path.Combine(path, "ServiceInfo.ini"),
            };
            ServiceIp = ini.IniReadValue(SECTION, "ServiceIp");
            if (string.IsNullOrEmpty(ServiceIp))
            {
                // When no IP is configured, the first local address becomes the default and is
                // written back, so later reads find it in the file.
                ServiceIp = MulClientTcpServer.ListAllLocalIP()[0];
                ini.IniWriteValue(SECTION, "ServiceIp", ServiceIp);
            }

            var Port = ini.IniReadValue(SECTION, "ServicePort");

            // A missing or non-numeric port keeps the current value (8080 unless set) and writes
            // it back; "abc" in the file becomes "8080".
            if (int.TryParse(Port, out var port))
                ServicePort = port;
            else
                ini.IniWriteValue(SECTION, "ServicePort", ServicePort.ToString());
            // ClientId gets no default here: an empty value stays empty and is not written back.
            ClientId = ini.IniReadValue(SECTION, "ClientId");
            var isUse = ini.IniReadValue(SECTION, "IsUseService");
            // bool.TryParse accepts "True" or "false" in any letter case; anything else keeps the
            // current flag and writes it back.
            if (bool.TryParse(isUse, out var de))
                IsUseService = de;
            else
                ini.IniWriteValue(SECTION, "IsUseService", IsUseService.ToString());
            Username = ini.IniReadValue(SECTION, "Username");
            if (string.IsNullOrEmpty(Username))
            {
                // An empty username or password is replaced by a built-in default, which is then
                // persisted to the file.
                Username = "admin";
                ini.IniWriteValue(SECTION, "Username", Username);
            }
            Password = ini.IniReadValue(SECTION, "Password");
            if (string.IsNullOrEmpty(Password))
            {
                Password = "123456";
                ini.IniWriteValue(SECTION, "Password", Password);
            }
            // The heartbeat interval is in seconds, with 60 as the default when the key is missing
            // or invalid.
            var hb = ini.IniReadValue(SECTION, "HeartBreakInv");
            if (int.TryParse(hb, out var v))
                HeartBreakInv = v;
            else
                ini.IniWriteValue(SECTION, "HeartBreakInv", HeartBreakInv.ToString());
        }
        /// <summary>
        /// 保存Mqtt服务配置
        /// </summary>
        public static void SaveConfig()
        {
            // Only the IP, port, ClientId and IsUseService are written; Username, Password and
            // HeartBreakInv reach the file only through ReadConfig's defaults.
            var path = AppDomain.CurrentDomain.BaseDirectory;
            AlveTix.INIHelper ini = new AlveTix.INIHelper()
            {
                IniPath = System.IO.Path.Combine(path, "ServiceInfo.ini"),
            };
            ini.IniWriteValue(SECTION, "ServiceIp", ServiceIp);
            ini.IniWriteValue(SECTION, "ServicePort", ServicePort.ToString());
            ini.IniWriteValue(SECTION, "ClientId", ClientId);
            ini.IniWriteValue(SECTION, "IsUseService", IsUseService.ToString());
        }
        /// <summary>
        /// 服务是否正在运行
        /// </summary>
        public static bool IsServiceRunning { get; set; }
        static bool isOpeningService = false;
        /// <summary>
        /// 开启服务
        /// </summary>
        /// <returns></returns>
        public static async Task<CommonExecuteResult> StartAsync()
        {
            // While a start is in progress, a second call returns a failed result at once instead
            // of starting another client.
            if (isOpeningService)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ConnectIng")));
            // The current in-memory settings are persisted before connecting; ReadConfig is not
            // called here, so the connection uses the properties as they stand.
            SaveConfig();
            isOpeningService = true;
            ReadAPIs();
            // Task.Run keeps the retry loop, which blocks with Thread.Sleep, off the caller's
            // thread.
            var res = await Task.Run(async () =>
            {
                return await UseMqttClient();
            });
            if (res.IsSuccess)
                IsServiceRunning = true;
            // The in-progress flag is cleared after both success and failure, but IsServiceRunning
            // is set only on success.
            isOpeningService = false;
            return res;
        }
        protected static List<IService> services = new List<IService>(20);
        /// <summary>
        /// 服务初始化
        /// </summary>
        protected static void ReadAPIs()
        {
            // Handlers are created once; later starts reuse the same instances and their
            // controller references.
            if (services.Count > 0)
                return;
            services.AddRange(GetService());
        }
        /// <summary>
        /// 获取所有服务
        /// </summary>
        /// <returns></returns>
        public static List<IService> GetService()
        {
            List<IService> res = new List<IService>(20);
            // Every type in this assembly that implements IService is instantiated by reflection,
            // so a new handler only needs to implement the interface.
            // Under Mono the assembly's WPF-derived types cannot load; the types that did load are
            // kept (on Windows this is GetTypes itself).
            Type[] types;
            try { types = typeof(TMOSService).Assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            foreach (var item in types)
            {
                // GetInterfaces includes interfaces inherited from base classes. A type that
                // Activator cannot build, such as an abstract class or one without a parameterless
                // constructor, throws, and the empty catch skips it.
                var infs = item.GetInterfaces().ToList();
                if (infs.Contains(typeof(IService)))
                {
                    try
                    {
                        IService service = (IService)Activator.CreateInstance(item);
                        // Every handler receives the same controller instances from
                        // MainBLL.Instance, so requests act on the application's live state.
                        service.ProjectController = MainBLL.Instance.ProjBLL;
                        service.TsConnController = MainBLL.Instance.ConnectionBLL;
                        service.TaskRunningController = MainBLL.Instance.RunningBLL;
                        service.StudyPointController = MainBLL.Instance.SpBLL;
                        service.ReflectorController = MainBLL.Instance.ReflectorBLL;
                        service.TaskController = MainBLL.Instance.TaskBLL;
                        service.MsTimeController = MainBLL.Instance.TimeBLL;
                        service.SettingController = MainBLL.Instance.SettingBLL;
                        service.TeamController = MainBLL.Instance.TeamBLL;
                        res.Add(service);
                        ServiceLogger.Log("interface：" + service.URL);
                    }
                    catch { }
                }
            }
            return res;
        }
        /// <summary>
        /// 使用Mqtt
        /// </summary>
        private static async Task<CommonExecuteResult> UseMqttClient()
        {
            // A new client is built on each start and kept in the static field so that Stop can
            // close it.
            TMOSMqttClient client = new TMOSMqttClient();
            client.Host = ServiceIp;
            client.Port = ServicePort;
            client.ClientID = ClientId;
            client.IsUseMqtt = true;
            client.UserName = Username;
            client.PassWord = Password;
            client.HeartBreakInv = HeartBreakInv;
            client.Logger = ServiceLogger.Log;
            client.MqttVersion = MqttVersion.V3_1_1;
            TMOSMqttClient = client;
            // All handlers are registered before Initial, so requests can be routed as soon as the
            // connection is up.
            services.ForEach(t => TMOSMqttClient.AddPrefixes(t.URL, t.Action));
            // Setting this to true lets the retry loop run; Stop sets it to false to end the loop.
            // IsServiceOpening returns this flag, so it also stays true after a successful
            // connect.
            keepOpenService = true;
            var res = await TMOSMqttClient.Initial();
            // After a failed Initial, TryConnectAsync is retried with a one-second sleep after
            // each attempt, including the successful one. Three failures followed by a success
            // take about four seconds.
            while (!res.IsSuccess && keepOpenService)
            {
                // 异常
                res = await TMOSMqttClient.TryConnectAsync();
                if (res.IsSuccess)
                    ServiceLogger.Log(FormatHelper.GetFormatString("HaveConnectMqttServerFormat", $"{ServiceIp}:{ServicePort}"));
                else
                    ServiceLogger.Log(FormatHelper.GetFormatString("DisConnectMqttServerFormat", $"{ServiceIp}:{ServicePort}", res.ErrorMessage));
                // 重连
                System.Threading.Thread.Sleep(1000);
            }
            return res;
        }
        /// <summary>
        /// 使用Http
        /// </summary>
        /// <returns></returns>
        private static CommonExecuteResult UseHttpService()
        {
            // Registers the same handlers with an HTTP server on the first local IP and
            // ServicePort, and logs the start result.
            httpServer = new CommonHttpServer();
            httpServer.Logger = ServiceLogger.Log;
            foreach (var item in services)
                httpServer.AddPrefixes(item.URL, item.Action);
            var ip = MulClientTcpServer.ListAllLocalIP()[0];
            CommonExecuteResult res = httpServer.Start(ip, ServicePort);
            if (res.IsSuccess)
                ServiceLogger.Log(FormatHelper.GetFormatString("ServiceHaveStartedFormat", $"{ip}:{ServicePort}"));
            else
                ServiceLogger.Log(FormatHelper.GetFormatString("ServiceStartFailFormat", $"{ip}:{ServicePort}", res.ErrorMessage));
            return res;
        }
        /// <summary>
        /// 服务正在开启中
        /// </summary>
        public static bool IsServiceOpening => keepOpenService;
        static bool keepOpenService = false;
        /// <summary>
        /// 关闭服务
        /// </summary>
        public static void Stop()
        {
            // Each transport that exists is closed and nulled; on a call with nothing open, only
            // the two flags are reset.
            if (httpServer != null)
            {
                ServiceLogger.Log(FormatHelper.GetWord("ServiceHaveStop"));
                httpServer.Stop();
                httpServer = null;
            }
            if (TMOSMqttClient != null)
            {
                ServiceLogger.Log(FormatHelper.GetFormatString("DisConnectMqttServerFormat", $"{ServiceIp}:{ServicePort}", FormatHelper.GetWord("Empty")));
                TMOSMqttClient.Close();
                TMOSMqttClient = null;
            }
            IsServiceRunning = false;
            keepOpenService = false;
        }
    }
}

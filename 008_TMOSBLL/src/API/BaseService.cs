/*
 * Turns JSON request text into typed argument objects, finds the named project, task or
 * instrument, and routes requests to handlers by API path. Requests arrive two ways. One is a
 * counter in shared memory, checked every 100 ms, together with a request file. The other is MQTT
 * messages on a per-client request topic. Both paths deserialize a TMOSServiceRequsetContent, find
 * the handler by its API string, and pass it the Content re-serialized to JSON. The reply is
 * stamped with the msgid (every "s" turned to "c"), the API and the system time, and only the MQTT
 * path publishes it. The MQTT client also sends heartbeats after a quiet period and reconnects in
 * a loop after a disconnect.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuariLor;
using System.Web.Script.Serialization;
using TsControlor.Manager;
using TsControl.Model;
using TMOS_BLL.MsBLL;
using TsControlor.BLL;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.Model;
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using System.IO.MemoryMappedFiles;
using System.Diagnostics.Contracts;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Holds controller references assigned from outside, plus static helpers shared by the service
    /// classes. Instance methods read TsConnController, so it must be set before GetProjTs or GetTs
    /// is called.
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// One serializer shared by every static GetModel overload.
        /// </summary>
        public static JavaScriptSerializer JavaScriptSerializer { get; } = new JavaScriptSerializer();


        public IProjectController ProjectController { get; set; }
        public ITsConnController TsConnController { get; set; }
        public ITaskRunningController TaskRunningController { get; set; }
        public IStudyPointController StudyPointController { get; set; }
        public IReflectorController ReflectorController { get; set; }

        public ITaskController TaskController { get; set; }
        public IMsTimeController MsTimeController {get;set;}

        public ISettingController  SettingController { get; set; }

        public ITeamController TeamController { get;set; }

        /// <summary>
        /// Parses the JSON, then compares ProjectName with == (exact and case-sensitive) against
        /// every known project and takes the first match. On success it returns the same result
        /// object the plain parse produced.
        /// </summary>
        public static CommonExecuteResult<T> GetModel<T>(string json, out TMOSProject TMOSProject) where T : ProjectInfoArgs, new()
        {
            // Set first, so every early return leaves the out project null.
            TMOSProject = null;
            var res = GetModel<T>(json);
            if (!res.IsSuccess) return res;
            var modelInfo = res.Content;
            string ProjectName = res.Content.ProjectName;
            var projects = MainBLL.Instance.ProjBLL.ProvideAllProjects();
            TMOSProject = projects.FirstOrDefault(t => t.ProjectName == ProjectName);
            if (TMOSProject == null)
            {
                // A fresh result is returned, so the caller gets only the not-found message and no
                // parsed arguments.
                return new CommonExecuteResult<T>().SetInnerExecption(FormatHelper.GetWord("NotExistsProjectFormat", ProjectName));
            }
            return res;
        }

        /// <summary>
        /// Two failure cases give different messages. A thrown parse error reports the JSON and the
        /// stack trace. A null result from the serializer reports the JSON alone.
        /// </summary>
        public static CommonExecuteResult<T> GetModel<T>(string json) where T : class, new()
        {
            T args = null;
            try
            {
                args = JavaScriptSerializer.Deserialize<T>(json);
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<T>(new Exception(FormatHelper.GetWord("Desialization_failed_format", json, ex.StackTrace)));
            }
            if (args == null)
            {
                return new CommonExecuteResult<T>(new Exception(FormatHelper.GetWord("Deserialization_error_format", json)));

            }
            return new CommonExecuteResult<T>(args);
        }

        /// <summary>
        /// Reached only after the project lookup succeeds, so the project is non-null when the task
        /// is looked up by TaskName.
        /// </summary>
        public static CommonExecuteResult<T> GetModel<T>(string json, out TMOSProject TMOSProject, out TMOSTask task) where T:ProjectTaskInfoArgs, new()
        {
            task = null;
            var getModelRes = GetModel<T>(json, out TMOSProject);

            if (!getModelRes.IsSuccess) return getModelRes;



            task = MainBLL.Instance.TaskBLL.GetTask(TMOSProject, getModelRes.Content.TaskName);
            if (task == null)
            {
                // The same result object is marked failed. Its Content still holds the parsed
                // arguments next to the error.
                getModelRes.IsSuccess = false;
                getModelRes.SetInnerExecption(new Exception(FormatHelper.GetWord("NotExistsTaskFormat", getModelRes.Content.TaskName)));
                return getModelRes;
            }
            return getModelRes;
        }

        /// <summary>
        /// The tuple's args stay null when parsing or the project lookup fails. When only the
        /// instrument lookup fails, they are returned filled.
        /// </summary>
        public async Task<(ProjectTsResult, T)> GetProjTs<T>(string content, bool checkLock = true) where T : ProjTsInfoArgs, new()
        {
            T args = null;
            TMOSProject existProject;
            var getModelRes = GetModel<T>(content, out existProject);
            // The string overload wraps the parse error message in a new Exception.
            if (!getModelRes.IsSuccess) return (new ProjectTsResult().SetInnerExecption(getModelRes.ErrorMessage), args);
            args = getModelRes.Content;
            var tsRes = await TsConnController.GetTs(existProject, args.TsName, true);

            if (!tsRes.IsSuccess)
            {
                // On a failed lookup the project is still returned in Content, so callers can say
                // which project was involved.
                return (new ProjectTsResult()
                {
                    IsSuccess = false,
                    InnerException = tsRes.InnerException,
                    Content = new ProjTs()
                    {
                        Project = existProject
                    }
                }, args);
            }
            var ts = tsRes.Content;
            return (new ProjectTsResult()
            {
                IsSuccess = ts != null,
                Content = new ProjTs()
                {
                    Project = existProject,
                    Ts = ts
                }
            }, args);
        }
        /// <summary>
        /// Instrument status returned to clients. State follows the codes from GetState, plus 0
        /// when GetTs finds no connection object.
        /// </summary>
        public class Ts
        {
            public string Name { get; set; }
            /// <summary>
            /// 1.正常 2.断开 3.关闭 4.连接
            /// </summary>
            public int State { set; get; }
            /// <summary>
            /// 连接状态时间
            /// </summary>
            public string StateTime { get; set; }
            //仪器类型
            public int TsType { set; get; }
            //仪器IP地址
            public string ServerIp { set; get; }
            //仪器端口号
            public int ServerPort { set; get; }
        }

        /// <summary>
        /// Scans the description table in order and returns the first type whose system type, as an
        /// int, equals the argument. If nothing matches, it returns Others. When several types
        /// share one system type, the first one enumerated wins, so converting back and forth can
        /// change the type.
        /// </summary>
        public static InstrumentType GetTsType(int instrumentType)
        {
            foreach (var item in InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions)
            {
                if ((int)item.Value.TsSystemType == instrumentType)
                {
                    return item.Key;
                }
            }
            return InstrumentType.Others;
        }

        /// <summary>
        /// Normal connection and a received response both map to 1. Any state not listed falls into
        /// 3, the same as PowerOff, so an unknown state reads as closed.
        /// </summary>
        public static int GetState(TsState tsState)
        {

            switch (tsState)
            {
                case TsState.CnnIsNormal:
                case TsState.TsHasResponsed:
                    return 1;
                case TsState.CnnIsAbnormal:
                    return 2;
                case TsState.PowerOff:
                    return 3;
                case TsState.WaitingForTsResponse:
                    return 4;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Overload that goes the other way, picked by the parameter type. It returns the system
        /// type as an int.
        /// </summary>
        public static int GetTsType(InstrumentType instrumentType)
        {
            return (int)InstrumentPrecisionTool.GetTsSystemType(instrumentType);
        }

        /// <summary>
        /// Name, type and address come from the configured instrument first. They are therefore
        /// filled even when no connection exists.
        /// </summary>
        public async Task<Ts> GetTs(Instrument instrument, TMOSProject project, bool forceConnect)
        {
            Ts instr = new Ts()
            {
                Name = instrument.Name,
                TsType = GetTsType(instrument.InstrumentType),
                ServerIp = instrument.RemoteIP,
                ServerPort = instrument.RemotePort,
            };
            // Casts the controller to ITMOSTsProvider. An InvalidCastException follows if the
            // assigned controller does not implement it.
            var connectTsRes = await ((ITMOSTsProvider)TsConnController).ProviderTs(project, instrument.Name, forceConnect);

            var connectTs = connectTsRes.Content;
            if (connectTs == null)
            {
                // 0 lies outside the 1–4 range of GetState and means no connection object.
                // StateTime stays null in this case.
                instr.State = 0;
                return instr;
            }
            instr.State = GetState(connectTs.TsState);
            // 24-hour format with slashes, the same format used for SysTime in replies.
            instr.StateTime = connectTs.LastestStateUpdateTime.ToString("yyyy/MM/dd HH:mm:ss");
            return instr;
        }

        /// <summary>
        /// Static variant for an instrument that is already connected. There are no null checks, so
        /// both connectTs and its Instrument must be non-null.
        /// </summary>
        public static Ts GetTs(TMOSTS connectTs)
        {
            BaseInstrument instrument = connectTs.Instrument;
            Ts instr = new Ts()
            {
                Name = instrument.Name,
                TsType = GetTsType(instrument.InstrumentType),
                ServerIp =instrument.RemoteIP,
                ServerPort = instrument.RemotePort,
            };
            instr.State = GetState(connectTs.TsState);
            instr.StateTime = connectTs.LastestStateUpdateTime.ToString("yyyy/MM/dd HH:mm:ss");
            return instr;
        }
    }
    /// <summary>
    /// Request envelope shared by both transports. API is the key used to find the handler. Content
    /// is an arbitrary object that is re-serialized for the handler. msgid comes back in the reply
    /// after its "s" characters are rewritten.
    /// </summary>
    public class TMOSServiceRequsetContent
    {
        public string msgid { get; set; }

        public object Content { get; set; }
        public string API { get; set; }
    }

    /// <summary>
    /// Base class for arguments, used as a constraint so GetModel can read ProjectName.
    /// </summary>
    public class ProjectInfoArgs
    {
        public string ProjectName { get; set; }
    }

    /// <summary>
    /// Adds TaskName for the overload that also looks up the task.
    /// </summary>
    public class ProjectTaskInfoArgs: ProjectInfoArgs
    {
        public string TaskName { get; set; }
    }

    /// <summary>
    /// 结果包含成功的仪器
    /// </summary>
    public class ProjectTsResult : CommonExecuteResult<ProjTs>
    {
        /// <summary>
        /// Returns this, so a failed result can be built and returned in a single expression, as
        /// GetProjTs does.
        /// </summary>
        public ProjectTsResult SetInnerExecption(Exception exception)
        {
            InnerException = exception;
            return this;
        }

        public ProjectTsResult SetInnerExecption(string exception)
        {
            InnerException = new Exception(exception);
            return this;
        }
    }

    /// <summary>
    /// Pairs a resolved instrument with its project. Ts is left null when the lookup fails.
    /// </summary>
    public class ProjTs
    {
        public TMOSTS Ts { get; set; }

        public TMOSProject Project { get; set; }
    }

    /// <summary>
    /// Adds TsName, the instrument name passed to TsConnController.GetTs.
    /// </summary>
    public class ProjTsInfoArgs : ProjectInfoArgs
    {
        public string TsName { get; set; }
    }

    public class ServiceLogger : BaseMsLogger
    {
        /// <summary>
        /// Process-wide logger backed by the static field below.
        /// </summary>
        public static ServiceLogger Instance =>instance;
        static ServiceLogger instance = new ServiceLogger();

        /// <summary>
        /// Passes a function rather than a fixed path, so the dated folder under Log is worked out
        /// each time the base class calls it.
        /// </summary>
        public ServiceLogger() : base(() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd"), "Service.log"))
        {

        }

        /// <summary>
        /// Writes the line to the service log file and echoes it to the console.
        /// </summary>
        public static void Log(string log)
        {
            instance.WriteLogger(log);
            Console.WriteLine(log);
        }
    }

    /// <summary>
    /// 内存映射服务
    /// </summary>
    public class FmosMmService : TMOSService
    {
        /// <summary>
        /// Filled once in the static constructor. Dictionary.Add throws on a duplicate URL, which
        /// would make the static constructor fail.
        /// </summary>
        private static Dictionary<string, Func<string, Task<CommonHttpResponseData>>> actionDict = new Dictionary<string, Func<string, Task<CommonHttpResponseData>>>();
        /// <summary>
        /// 内存映射文件名
        /// </summary>
        public const string FmosMMFileName = "FmosMemoryMappedFile";

        /// <summary>
        /// File holding the request body. The shared-memory counter only signals that the file has
        /// changed.
        /// </summary>
        public static string CallServiceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "fmosTaskFile.json");

        /// <summary>
        /// Runs before the first use of FmosMmService, so the handler table is already filled when
        /// polling or RunCmd starts.
        /// </summary>
        static FmosMmService()
        {
            TMOSService.ReadAPIs();
            services.ForEach(t => actionDict.Add(t.URL, t.Action));
        }

        /// <summary>
        /// 开始服务
        /// </summary>
        public static void StartMmService()
        {
            // The async lambda holds the long-running thread only until its first await. After
            // awaiting RunCmd it continues on a pool thread, where Thread.Sleep then blocks.
            Task.Factory.StartNew(async () => {
                // Another process must create the mapping first. Otherwise OpenExisting throws and
                // the polling task ends at once.
                using (var mmf = MemoryMappedFile.OpenExisting(FmosMMFileName))
                using (var accessor = mmf.CreateViewAccessor(0, 1024))
                {
                    // Starts at 0, so a counter still at 0 counts as no request. Example: the
                    // writer sets 1, the file is read and lastVersion becomes 1. While the counter
                    // stays 1, every poll skips.
                    long lastVersion = 0;
                    long currentVersion;
                    while (true)
                    {
                        Thread.Sleep(100);
                        accessor.Read(0, out currentVersion);
                        // Only inequality is tested, so any new value triggers a read, even a
                        // smaller one.
                        if(lastVersion == currentVersion)//数据未更新
                        {
                            continue;
                        }
                        byte[] payload;
                        try
                        {
                            // The whole file is read on each change. IOException also covers a
                            // missing file or directory.
                            payload = File.ReadAllBytes(CallServiceFile);
                        }
                        catch (IOException)
                        {
                            continue;
                        }
                        lastVersion = currentVersion;
                        // The returned result is discarded, so replies from memory-mapped calls
                        // are never sent anywhere. If the request file cannot be read, the counter
                        // is left unrecorded and the read is tried again on the next poll.
                        await RunCmd(payload);
                    }

                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 执行指令
        /// </summary>
        /// <param name="payload">json数据</param>
        /// <returns></returns>
        public static async Task<CommonExecuteResult<CommonHttpResponseData>> RunCmd(byte[] payload)
        {
            // Every failure, including one thrown by a handler, becomes a failed result instead of
            // an exception.
            try
            {
                TMOSServiceRequsetContent content = JavaScriptSerializer.Deserialize<TMOSServiceRequsetContent>(Encoding.UTF8.GetString(payload));
                if (content == null)
                {
                    // Returns one shared result instance, the same for every null envelope.
                    return DeserializeFailRes;
                }
                var url = content.API;
                CommonHttpResponseData acRes;
                // An unknown API still yields a successful wrapper whose content carries the error
                // message.
                if (!actionDict.ContainsKey(url))
                {
                    acRes = new CommonHttpResponseData();
                    acRes.SetErrorMsg(FormatHelper.GetWord("Unable_to_find_interface_format", url));
                }
                else
                {
                    var action = actionDict[url];
                    string json = string.Empty;
                    if (content.Content != null)
                    {
                        // Handlers always get JSON text. A missing Content reaches them as an
                        // empty string, which they must accept.
                        json = JavaScriptSerializer.Serialize(content.Content);
                    }
                    acRes = await action(json);
                }
                // Every "s" is replaced, not just a leading one: "s12" becomes "c12", but "sms5"
                // becomes "cmc5". A null msgid throws here and ends up as a failed result.
                acRes.MsgId = content.msgid.Replace("s", "c");
                acRes.API = content.API;
                acRes.SysTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                return new CommonExecuteResult<CommonHttpResponseData>(acRes);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return new CommonExecuteResult<CommonHttpResponseData>(e);
            }
        }

        public static JavaScriptSerializer JavaScriptSerializer { get; } = new JavaScriptSerializer();
        /// <summary>
        /// Built once at type initialization, so its message text is fixed at that moment.
        /// </summary>
        private static CommonExecuteResult<CommonHttpResponseData> DeserializeFailRes = new CommonExecuteResult<CommonHttpResponseData>(new Exception(FormatHelper.GetWord("Desialization_failed")));

    }

    /// <summary>
    /// MQTT client that dispatches requests on its request topic to handlers registered through
    /// AddPrefixes and publishes the replies on its response topic.
    /// </summary>
    public class TMOSMqttClient : BaseMQTTClient
    {
        private const string requestHeader = "request";
        private const string reponseHeader = "response";
        private const string heartbeatHeader = "heartbeat";

        /// <summary>
        /// Add throws on a duplicate URL. The dictionary is not synchronized, so handlers should be
        /// registered before messages arrive.
        /// </summary>
        public void AddPrefixes(string url, Func<string, Task<CommonHttpResponseData>> action)
        {
            actionDict.Add(url, action);
        }

        private Dictionary<string, Func<string, Task<CommonHttpResponseData>>> actionDict = new Dictionary<string, Func<string, Task<CommonHttpResponseData>>>();

        protected JavaScriptSerializer JavaScriptSerializer { get; } = new JavaScriptSerializer();

        /// <summary>
        /// One-shot timer, re-armed by hand in its own handler, so two ticks never overlap.
        /// </summary>
        private System.Timers.Timer timmer = new System.Timers.Timer(1000) { AutoReset = false };

        /// <summary>
        /// Default quiet period in seconds before a heartbeat is sent.
        /// </summary>
        private int heartBreakInv = 60;

        /// <summary>
        /// 日志输出
        /// </summary>
        public Action<string> Logger { get; set; }

        public TMOSMqttClient()
        {
            MqttVersion = MqttVersion.V311;
            // The receive, disconnect and connect callbacks are wired here. The heartbeat timer
            // starts only after the first successful connection.
            OnMessageReceive = HandleMessageReceive;
            AlivePeriod = TimeSpan.MaxValue;
            timmer.Elapsed += Timmer_Elapsed;
            OnDisconnected = Reconnect;

            OnConnectSeverSuccess = new Action(() =>
            {
                Logger?.Invoke(FormatHelper.GetWord("Connected_to_MQTT_server_format", Host, Port));
                timmer.Start();
                IsConnectSeverOnce = true;
            });
        }

        /// <summary>
        /// async void handler. It retries every second until the client is closed, missing or
        /// connected. Each failed try logs the reason string from the original disconnect.
        /// </summary>
        private async void Reconnect(MQTTnet.Client.MqttClientDisconnectedEventArgs args)
        {
            if (args.ClientWasConnected)
            {

                Logger?.Invoke(FormatHelper.GetFormatString("DisConnectMqttServerFormat", $"{Host}:{Port}", args.ReasonString));
            }
            while (true)
            {
                if (isClose) break;
                if (mqttClient == null) break;
                if (mqttClient.IsConnected) break;
                var res = await TryConnectAsync();
                if (res.IsSuccess)
                {
                    Logger?.Invoke(FormatHelper.GetFormatString("HaveConnectMqttServerFormat", $"{Host}:{Port}"));
                }
                else
                {
                    Logger?.Invoke(FormatHelper.GetFormatString("DisConnectMqttServerFormat", $"{Host}:{Port}", args.ReasonString));
                }
                Thread.Sleep(1000);
            }
        }

        private async void Timmer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Once a close has been requested, the next tick closes the base connection and stops
            // re-arming.
            if (isClose)
            {
                base.Close();
                return;
            }
            // Example with HeartBreakInv 60: 45 s since the last message re-arms the timer and
            // checks again in 1 s, while 61 s sends a heartbeat.
            if ((DateTime.Now - LastReceiveMsg).TotalSeconds < HeartBreakInv)
            {
                timmer.Start();
                return;
            }
            else
            {
                Logger?.Invoke($"No data interaction within {HeartBreakInv} seconds, sending heartbeat packets");
            }
            // If the send fails, the timer is still re-armed, so the heartbeat is tried again a
            // second later.
            if (await SendHeartBeatTopic()) LastReceiveMsg = DateTime.Now;
            if (isClose) return;
            // Null-conditional because Close may already have disposed and cleared the timer.
            timmer?.Start();
        }

        public override void Close()
        {
            // The base connection is closed first, then the timer is stopped, disposed and
            // cleared.
            base.Close();
            if (timmer != null)
            {
                timmer.Stop();
                timmer.Dispose();
                timmer = null;
            }
        }

        /// <summary>
        /// Heartbeat shaped like a reply: API "/heartbeat", MsgId "c" and localized empty content.
        /// Any exception counts as a failed send.
        /// </summary>
        public virtual async Task<bool> SendHeartBeatTopic()
        {
            CommonHttpResponseData acRes = new CommonHttpResponseData()
            {
                API = "/heartbeat",
            };
            acRes.SetContent(FormatHelper.GetWord("Empty"));
            acRes.MsgId = "c";
            try
            {
                var sendRes = await SendData(HeartbeatTopic, JavaScriptSerializer.Serialize(acRes));
                if (!sendRes.IsSuccess)
                {
                    Logger?.Invoke(sendRes.ErrorMessage);
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public int HeartBreakInv { 
            get => heartBreakInv; 
            set 
            {
                // Values under 10 are ignored without error. Setting 5 keeps the previous
                // interval.
                if (value < 10) { return; }//10秒
                heartBreakInv = value;
            } }

        /// <summary>
        /// 是否连接服务器
        /// </summary>
        public bool IsConnectSeverOnce { get; private set; }

        #region 接收消息

        protected string SubTopic { get; set; }
        protected string ResTopic { get; set; }
        protected string HeartbeatTopic { get; set; }

        protected override void SubscribeTopic(MQTTnet.Client.IMqttClient mqttClient)
        {
            // Topics are set before the handler is attached. The subscription is made on every
            // ConnectedAsync, so each reconnect subscribes again.
            SetTopic();
            mqttClient.ConnectedAsync += async (MQTTnet.Client.MqttClientConnectedEventArgs arg) =>
            {
                var mqttSubscribeOptions = new MQTTnet.Client.MqttClientSubscribeOptions()
                {
                    TopicFilters = new List<MQTTnet.Packets.MqttTopicFilter>()
                    {
                        new MQTTnet.Packets.MqttTopicFilter()
                        {
                            Topic = SubTopic,
                            QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce
                        },
                    }
                };
                await mqttClient.SubscribeAsync(mqttSubscribeOptions);
            };
        }

        /// <summary>
        /// Virtual so subclasses can change the naming. With ClientID "dev1" the topics are
        /// request/dev1, response/dev1 and heartbeat/dev1.
        /// </summary>
        protected virtual void SetTopic()
        {
            SubTopic = requestHeader + "/" + ClientID;
            ResTopic = reponseHeader + "/" + ClientID;
            HeartbeatTopic = heartbeatHeader + "/" + ClientID;
        }


        private async void HandleMessageReceive(MQTTnet.Client.MqttApplicationMessageReceivedEventArgs message)
        {
            var topic = message.ApplicationMessage.Topic;
            // A prefix test, so "request/dev1/x" passes, and so does "request/dev10" for client
            // dev1.
            if (!topic.StartsWith(SubTopic))
            {
                return;
            }
            try
            {
                TMOSServiceRequsetContent content = JavaScriptSerializer.Deserialize<TMOSServiceRequsetContent>(Encoding.UTF8.GetString(message.ApplicationMessage.Payload));
                if (content == null)
                {
                    // A null envelope is dropped with no reply.
                    return;
                }
                var url = content.API;
                CommonHttpResponseData acRes;
                if (!actionDict.ContainsKey(url))
                {
                    acRes = new CommonHttpResponseData();
                    acRes.SetErrorMsg(FormatHelper.GetWord("Unable_to_find_interface_format", url));  
                }
                else
                {
                    var action = actionDict[url];
                    // Only calls to known interfaces are logged, with the time of the call.
                    Logger?.Invoke(string.Format(" Invoke interface {0} {1:yyyy/MM/dd HH:mm:ss}", url, DateTime.Now));
                    string json = string.Empty;
                    if (content.Content != null)
                    {
                        json = JavaScriptSerializer.Serialize(content.Content);
                    }
                    acRes = await action(json);
                }
                // Same msgid rewrite as RunCmd. A null msgid throws and is only logged, so no
                // reply is sent.
                acRes.MsgId = content.msgid.Replace("s", "c");
                acRes.API = content.API;
                acRes.SysTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // The reply goes to this client's response topic. A failed send is only logged.
                var sendRes = await SendData(ResTopic, JavaScriptSerializer.Serialize(acRes));
                if (!sendRes.IsSuccess)
                {
                    Logger?.Invoke(sendRes.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Logger?.Invoke(e.Message);
            }

        }

        /// <summary>
        /// Publishes at QoS 1 with ResponseTopic set to the same topic. Each message carries the
        /// client id and a new GUID as user properties.
        /// </summary>
        protected virtual async Task<CommonExecuteResult> SendData(string topic, string data)
        {
            Logger?.Invoke("Broadcast topic：" + topic + " ");
            var message = new MQTTnet.MqttApplicationMessage
            {
                Topic = topic,
                Payload = Encoding.UTF8.GetBytes(data),
                QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce
            };
            message.ResponseTopic = topic;
            message.UserProperties = new List<MQTTnet.Packets.MqttUserProperty>()
            {
                new MQTTnet.Packets.MqttUserProperty("clientId", ClientID),
                new MQTTnet.Packets.MqttUserProperty("guid", Guid.NewGuid().ToString()),
            };
            return await base.SendData(message);
        }
        #endregion
    }
}

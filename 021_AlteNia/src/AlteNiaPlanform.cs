/*
 * Uploads monitoring data to a remote platform over two channels. Configuration, initial values
 * and raw data are published as file text over MQTT, and the code then waits for a reply on a
 * result topic. Result data is posted as JSON over HTTPS, after a token and the project's point
 * list are fetched. The token and its fetch time are static, so all instances share them. Raw data
 * uploads always send the configuration first, and each reply is turned into a message by Convert
 * with a code table.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using AlteNia;
using AlveTix;
using AlveTix.GalrerenComunication;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace AlteNia
{
    public class AlteNiaPlanform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// Platform addresses (MQTT broker and HTTPS api root); settings so they can point elsewhere (tests: this machine).
        /// </summary>
        public static string MqttHost = "monitoring-platform.example";
        public static int MqttPort = 8003;
        public static string ApiRoot = "https://monitoring-platform.example/prod-api";
        /// <summary>
        /// Shared by every instance and set only by GetTocken. While it is empty, GetPids fetches a
        /// token before calling the api.
        /// </summary>
        private static string Token = string.Empty;
        /// <summary>
        /// MinValue makes the first age check in GetPids exceed 15 minutes.
        /// </summary>
        private static DateTime LastGetTockenTime=DateTime.MinValue;

        private JavaScriptSerializer jss = new JavaScriptSerializer();
        /// <summary>
        /// Shape of the MQTT reply read by Convert; only Code decides success there, and 0 means
        /// success.
        /// </summary>
        public class Result
        {
            public string Time { get; set; }
            public int Code { get; set; }
            public string guid { get; set; }
        }

        /// <summary>
        /// One entry of the project's point list. pointCode is matched against a point name plus
        /// "_X", "_Y" or "_Z", and id must be numeric because GetPval converts it to int.
        /// </summary>
        public class Pid
        {
            public string id { get; set; }
            public string pointCode { get; set; }
        }

        /// <summary>
        /// One value posted to the addAll api; the serializer uses these property names as the JSON
        /// keys.
        /// </summary>
        public class PVal
        {
            public int pointId { get; set; }
            public string monitoringTime { get; set; }
            public double instantValue { get; set; }
            public int projectId { get; set; }

            public string remark { get; set; }
        }
        /// <summary>
        /// Common body of the HTTPS api replies, where code 200 means success.
        /// </summary>
        private class commonRes
        {
            public string msg { get; set; }
            public int code { get; set; }
        }

        private class tokenRes : commonRes
        {
            public string token { get; set; }
        }
        

        /// <summary>
        /// These flags tell the base class which settings the config view asks for; here only a
        /// user name and password are needed.
        /// </summary>
        public AlteNiaPlanform() : base()
        {
            IsNeedInputHost = false;//主机端口
            IsNeedUrl = false;
            IsNeedUserData = false;//ID
            IsNeedUserNameAndPsw = true; //账号密码

            IsEnableUseUpLoadFilter = true;

            UserName = "demo-user";
            PassWord = "<password>";
            PlatformName = "监测云平台";
        }



        public override ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            return new AlteNiaConfigView(this);
        }

        /// <summary>
        /// Builds the configuration file text, publishes it to the config topic suffixed with
        /// UserData, and returns a transport failure unchanged. A reply is translated with the
        /// configuration code table.
        /// </summary>
        public async Task<CommonExecuteResult<string>> UpLoadConfig(DataCollection dataCollection)
        {
            var configJson = BrataVelSaveAsConfig.GetFileContent(dataCollection);

            var res = await SendData("dalribex/cjpt/config/" + UserData,
                System.Text.Encoding.UTF8.GetBytes(configJson));

            if (!res.IsSuccess) return res;

            return Convert(res.Content, "配置文件", cnfCodeToChn);
        }

        /// <summary>
        /// Collects each point's base-cycle row for the given cycle and uploads them as initial
        /// values.
        /// </summary>
        public async Task<CommonExecuteResult<string>> UpLoadInitial(int cyc)
        {
            DataCollection dataCollection = new DataCollection()
            {
                Task = SelectTask,
                TMOSProject = SelectProject
            };
            var taskId = this.SelectTask.ID;

            // The point ids limit the base keys to points that exist in this project's database.
            TMOSDbManager<PointId> pointIdManager=new TMOSDbManager<PointId>(SelectProject.DBName);
            pointIdManager.ListAll(out var pids);
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            List<CycBindingBaseKey> baseKeys = null;
            cycBindingBaseKeyBLL.ListALL(cyc, taskId, pids, out baseKeys);
            
            CycBLL cycBLL = new CycBLL(TMOS_BLL.TaskExtend.GetAdjustorName(SelectTask), SelectProject.DBName);

            // One batch query loads the rows of the most likely base cycle. A key whose BaseCyc
            // differs, for example BaseCyc 5 when usingBaseCyc is 3, finds nothing here and takes
            // the per-point query below.
            int usingBaseCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(cyc, taskId);
            List<Cyc> cycADs = null;
            cycBLL.List(p => p.TaskId == taskId && p.CYC == usingBaseCyc, out cycADs);

            foreach (var key in baseKeys)
            {
                int baseCyc = key.BaseCyc;
                Cyc model = cycADs.FirstOrDefault(t => t.PointId == key.PointId && t.CYC == baseCyc);
                if (model != null)
                {
                    dataCollection.Cycs.Add(model);
                }
                else
                {
                    // This fallback reads the point's own row of its base cycle. Keys with no
                    // matching row at all are skipped silently.
                    if (cycBLL.GetModel(p => p.TaskId == taskId && p.PointId == key.PointId
                                             && p.CYC == baseCyc, out model))
                    {
                        dataCollection.Cycs.Add(model);
                    }
                }
            }

            // Uses the same reply topic and code table as the configuration upload.
            var fileContent = BrataVelSaveAsInitialData.GetFileContent(dataCollection);
            var res = await SendData("dalribex/cjpt/init/" + UserData, System.Text.Encoding.UTF8.GetBytes(fileContent));
            if (!res.IsSuccess) return res;
            return Convert(res.Content, "初始值", cnfCodeToChn);
        }


        /// <summary>
        /// Creates a new client on every call, publishes one payload and waits for one reply on the
        /// result topic for this UserData.
        /// </summary>
        private async Task<CommonExecuteResult<string>> SendData(string topic, byte[] fileContent)
        {
            TMqttClient client = new TMqttClient();
            client.UserName = "<mqtt-user>";
            client.PassWord = "<mqtt-password>";
            client.IsUseMqtt = true;
            client.ClientID = "fmos";
            client.Host = MqttHost;
            client.Port = MqttPort;
            client.MqttVersion = MqttVersion.MQTT5;
            client.ResponseTopic = "dalribex/cjpt/result/" + UserData;

            string responseMsg = string.Empty;
            // The callback runs outside this method's flow and only stores the last message. The
            // polling loop below reads that field to detect the reply.
            client.OnTopicReceive = (msg) => { responseMsg = msg; };
            try
            {
                var res = await client.Initial();
                // An initialisation failure returns its inner exception, so nothing is published.
                if (!res.IsSuccess) return new CommonExecuteResult<string>(res.InnerException);
                await client.SendData(topic, fileContent);
            }
            catch (System.Exception e)
            {
                return new CommonExecuteResult<string>(e);
            }

            // Polls every 300 ms for up to 30 seconds. A reply arriving after 1.1 s is seen by
            // about 1.2 s. If no reply comes, responseMsg stays empty.
            DateTime startWait = DateTime.Now;

            await Task.Run(() =>
            {
                while ((DateTime.Now - startWait).TotalSeconds < 30 && string.IsNullOrEmpty(responseMsg))
                {
                    Thread.Sleep(300);
                }
            });

            // The reply text becomes the content, and it is empty on timeout. Convert turns empty
            // content into a success message that points the user to the website.
            return new CommonExecuteResult<string>(responseMsg);
        }

        /// <summary>
        /// Maps configuration and initial-value reply codes to messages. Codes not listed are
        /// returned unchanged, so "-12" comes back as "-12".
        /// </summary>
        private static string cnfCodeToChn(string code)
        {
            switch (code)
            {
                case "0":
                    return "成功";
                case "-1":
                    return "读取文件失败";
                case "-2":
                    return "用户信息错误";
                case "-3":
                    return "获取项目失败";
                case "-4":
                    return "读取文件失败";
                case "-5":
                    return "添加监测类型失败";
                case "-6":
                    return "Point 测点信息有误";
                case "-7":
                    return "DeviceInfo TPSConfig 设备信息添加失败 ";
                case "-8":
                    return "PointGroup 点组信息添加失败 ";
                case "-9":
                    return "DeviceInfo PointGroup 设备与点组关联失败";
                case "-10":
                    return "PointGroupItems添加点组测点失败";
                case "-11":
                    return " MeasCycle 添加测量周期信息失败 ";
                case "-18":
                    return " DeviceInfo  更新设备信息失败 ";


            }

            return code;
        }

        /// <summary>
        /// Raw-data reply codes. The same number means different things than in cnfCodeToChn (for
        /// example "-5"), so each caller must pass the table matching its topic.
        /// </summary>
        private static string dataCodeToChn(string code)
        {
            switch (code)
            {
                case "0":
                    return "成功";
                case "-1":
                    return "读取文件失败";
                case "-2":
                    return "用户信息错误";
                case "-3":
                    return "获取项目失败";
                case "-4":
                    return "读取文件失败";
                case "-5":
                    return "文件为空";
                case "-6":
                    return "缺少设备信息";
                case "-7":
                    return "缺少测网信息";
                case "-8":
                    return "缺少点组信息";
                case "-9":
                    return "缺少测量周期信息";
                case "-10":
                    return "缺少测量周期配置";
                case "-11":
                    return "数据检查参数错误";
                case "-12":
                    return "写入测站错误";
                case "-13":
                    return "获取点组测点错误";
                case "-14":
                    return "获取测点错误";
                case "-15":
                    return "测量数据写入失败";
            }

            return code;
        }

        /// <summary>
        /// Configuration is uploaded first, and a failure there stops the raw data from being sent.
        /// Each step waits for its own reply, so this can take up to about 60 seconds.
        /// </summary>
        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection)
        {
            var upLoadConfigRes = await UpLoadConfig(dataCollection);
            if (!upLoadConfigRes.IsSuccess) return upLoadConfigRes;
            var fileContent = BrataVelSaveAsOrglData.GetFileContent(dataCollection);

            var res = await SendData("dalribex/cjpt/data/" + UserData, System.Text.Encoding.UTF8.GetBytes(fileContent));

            if (!res.IsSuccess) return res;

            return Convert(res.Content, "原始数据", dataCodeToChn);
        }


        /// <summary>
        /// Has three outcomes. Empty text means success without a server verdict. Text that parses
        /// as Result succeeds when Code is 0. Otherwise the code is taken from the raw text.
        /// </summary>
        private CommonExecuteResult<string> Convert(string json, string dataType, Func<string, string> codeConvert)
        {
            if (string.IsNullOrEmpty(json)) return new CommonExecuteResult<string>(dataType+"上传完成，需要登录到网站查看上传结果") {IsSuccess = true};
            Result res = null;
            try
            {
                 // A parse failure is swallowed on purpose and leaves res null, which selects the
                 // text fallback below.
                 res = jss.Deserialize<Result>(json);
            }
            catch (Exception)
            {
            }

            if (res == null)
            {
                // Takes everything after the last colon. "err:-2" gives "-2", which maps to the
                // user-information message and fails, while "x:0" succeeds. Text with no colon is
                // used whole, since LastIndexOf returns -1.
                var code = json.Substring(json.LastIndexOf(":") + 1).Replace(":", string.Empty);
                string codeStr = string.Empty;
                if (!string.IsNullOrEmpty(code))
                {
                    codeStr = codeConvert(code);
                }

                // Even when the code is "0" and IsSuccess is true, the result still carries this
                // exception text.
                return new CommonExecuteResult<string>(new Exception($"上传{dataType}时，反序列化失败，服务器返回：" + json + " " + codeStr))
                    {IsSuccess = code == "0"};
            }

            else
                return new CommonExecuteResult<string>("上传"+dataType+"时，服务器返回：" + json + " " + codeConvert(res.Code.ToString()))
                    {IsSuccess = res.Code == 0};
        }

        /// <summary>
        /// Rounds the value to 3 decimals, so 1.23456 becomes 1.235. Both pid and UserData are
        /// converted to int here, and a non-numeric value throws FormatException.
        /// </summary>
        private PVal GetPval(Cyc val, string pid, Func<Cyc, double> getValue)
        {
            return new PVal()
            {
                instantValue = Math.Round(getValue(val), 3),
                pointId = System.Convert.ToInt32(pid),
                monitoringTime = val.Time.ToString("yyyy-MM-dd HH:mm:ss"),
                projectId = System.Convert.ToInt32(UserData),
                remark = "f**k"
            };
        }

        /// <summary>
        /// Fetches the point list, refreshing the token if needed, on every result upload, then
        /// posts the values.
        /// </summary>
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            var getPidRes = await GetPids();

            if (!getPidRes.IsSuccess) return new CommonExecuteResult<string>(getPidRes.InnerException);
            var pids = getPidRes.Content;
            return await UpLoadResultData(DataCollection, pids);
        }

        /// <summary>
        /// Each cycle row yields up to three values: Ac_dE for "name_X", Ac_dN for "name_Y" and
        /// Ac_dZ for "name_Z". A row named P1 whose list has only P1_X and P1_Z yields two values.
        /// Rows with no match add nothing, and the list is still posted when empty.
        /// </summary>
        private async Task<CommonExecuteResult<string>> UpLoadResultData(DataCollection DataCollection, List<Pid> pids)
        {
            var pVals = new List<PVal>(DataCollection.Cycs.Count);
            foreach (var val in DataCollection.Cycs)
            {
                var pid = pids.FirstOrDefault(t => t.pointCode == val.POINT_NAME + "_X");

                if (pid != null)
                {
                    pVals.Add(GetPval(val, pid.id, c => c.Ac_dE));
                }


                pid = pids.FirstOrDefault(t => t.pointCode == val.POINT_NAME + "_Y");
                if (pid != null)
                {
                    pVals.Add(GetPval(val, pid.id, c => c.Ac_dN));
                }


                pid = pids.FirstOrDefault(t => t.pointCode == val.POINT_NAME + "_Z");
                if (pid != null)
                {
                    pVals.Add(GetPval(val, pid.id, c => c.Ac_dZ));
                }
                
            }


            var url = ApiRoot + "/api/data/addAll";


            string responseContent = string.Empty;
            try
            {
                using (var handler = new HttpClientHandler())
                {
                    using (var httpClient = new System.Net.Http.HttpClient(handler))
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, 30);
                        // The token is sent as the whole Authorization value, with no separate
                        // scheme word. This reads the static Token that GetPids has just
                        // refreshed.
                        httpClient.DefaultRequestHeaders.Authorization =
                            new System.Net.Http.Headers.AuthenticationHeaderValue(Token);
                        var request = new HttpRequestMessage(HttpMethod.Post, url);

                        var content =
                            new StringContent(jss.Serialize(pVals));
                        content.Headers.ContentType =
                            new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                        request.Content = content;


                        var res = await httpClient.SendAsync(request);
                        responseContent = await res.Content.ReadAsStringAsync();
                        var comRes = jss.Deserialize<commonRes>(responseContent);
                        // Success depends only on the body's code being 200. A body that
                        // deserializes to null also counts as failure.
                        if (comRes == null || comRes.code!=200)
                        {
                            return new CommonExecuteResult<string>(new Exception($"获取点ID失败，服务器返回：" + responseContent));
                        }

                        return CommonExecuteResult<string>.Success;
                    }
                }
            }
            catch (Exception e)
            {
                return new CommonExecuteResult<string>(new Exception($"获取点ID时发生：" + e.Message));

            }
        }

        /// <summary>
        /// Refreshes the token when it is empty or older than 15 minutes, so a token fetched at
        /// 10:00 is reused until 10:15.
        /// </summary>
        private async Task<CommonExecuteResult<List<Pid>>> GetPids()
        {
            if (string.IsNullOrEmpty(Token) || (DateTime.Now - LastGetTockenTime).TotalMinutes > 15)
            {
                var res = await GetTocken();
                if (!res.IsSuccess) return new CommonExecuteResult<List<Pid>>(res.InnerException);
            }
            var url = ApiRoot + "/api/point/listAll"; 
            string pidJson=string.Empty;
            List<Pid> pointIds;
            try
            {
                using (var handler = new HttpClientHandler())
                {
                    using (var httpClient = new System.Net.Http.HttpClient(handler))
                    {
                        httpClient.Timeout = new TimeSpan(0, 0, 30);
                        httpClient.DefaultRequestHeaders.Authorization =
                            new System.Net.Http.Headers.AuthenticationHeaderValue(Token);

                        // The project is selected by UserData as the projectId query value.
                        var res = await httpClient.GetAsync(url + "?projectId=" + UserData);

                        pidJson = await res.Content.ReadAsStringAsync();
                        // The body must be a JSON array of objects with id and pointCode for this
                        // to produce the list.
                        pointIds = jss.Deserialize<List<Pid>>(pidJson);
                    }
                }
            }
            catch (Exception e)
            {
                return new CommonExecuteResult<List<Pid>>(new Exception($"获取点ID时发生：" + e.Message));

            }

            // An empty list counts as failure, because UpLoadResultData would have no point ids to
            // match against.
            if (pointIds == null || pointIds.Count == 0)
            {
                return new CommonExecuteResult<List<Pid>>(new Exception($"获取点ID失败，服务器返回：" + pidJson));
            }

            return new CommonExecuteResult<List<Pid>>(pointIds);
        }

        /// <summary>
        /// Posts the user name and password as form fields and accepts the reply only when it
        /// parses with code 200.
        /// </summary>
        private async Task<CommonExecuteResult> GetTocken()
        {
            var url = ApiRoot + "/getToken";
            var res = await FHttpUpLoad.HttpsUpLoad.HttpPost2(url, new List<KeyValuePair<string, string>>()
                { new KeyValuePair<string, string>("username", UserName), new KeyValuePair<string, string>("password", PassWord) });
            if (!res.IsSuccess) return res;

            tokenRes commRes ;
            try
            {
                 commRes = jss.Deserialize<tokenRes>(res.Content);
            }
            catch (Exception)
            {
                return new  CommonExecuteResult(new Exception($"获取token时，反序列化失败，服务器返回：" + res.Content));
            }

            if (commRes == null || commRes.code!=200)
            {
                return new CommonExecuteResult<string>(new Exception($"获取token失败，服务器返回：" + res.Content));
            }

            // Both fields are static and are set only on success, so a failed fetch leaves the old
            // state and GetPids tries again on its next call.
            Token = commRes.token;
            LastGetTockenTime=DateTime.Now;
            
            // Returns the successful post result, whose content is the raw token reply.
            return res;
        }
    }
}

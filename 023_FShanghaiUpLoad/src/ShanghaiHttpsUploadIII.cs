/*
 * Uploads monitoring results to a Shanghai platform over HTTP form posts. SendResultD parses the
 * user data, does a handshake that stores a token, then sends point info, initial data and cycle
 * data in that order, and stops at the first failure. Every payload is serialized to JSON and
 * RSA-encrypted with the configured public key. It is then signed with an MD5 over appkey, cipher
 * text, appId and time, and posted to Url. A reply counts as success only when head.result is 0.
 * The instance fields filled by initial, and the Tocken property, are shared state, so initial and
 * GetTocken must run before any upload.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using FHttpUpLoad;
using QuariLor.TraverseNet.Adjust;
using System.Threading.Tasks;
using System.Linq.Expressions;
using TsControlor.Model;
using TMOS_BLL.MsBLL;
using AlveTix.OtherModel;

namespace FShanghaiUpLoad
{
    /// <summary>
    /// 上海平台新数据格式 Https
    /// </summary>
    public class ShanghaiHttpsUploadIII : BaseUpLoadPlatFormOperator
    {
        /// <summary>
        /// Display name, copied into PlatformName by the constructor.
        /// </summary>
        public const string PlatFormName = "上海平台(新)";
        /// <summary>
        /// Replaced by the second user-data entry in initial and sent as the appId form field and
        /// inside every signature.
        /// </summary>
        protected string appId { get; set; } = "YOUR_APP_ID";
        /// <summary>
        /// Replaced by the third user-data entry; it only ever goes into the MD5 signature text,
        /// never into a form field.
        /// </summary>
        protected string appkey { get; set; } = "YOUR_APP_KEY";
        /// <summary>
        /// Replaced by the first user-data entry and written as projectCode into every uploaded
        /// payload.
        /// </summary>
        protected string pjName { get; set; } = "YOUR_PROJECT_CODE";
        /// <summary>
        /// This and the next two codes go unchanged to AddDeviceInfo for every station group in
        /// UpLoadPointInfo.
        /// </summary>
        public int mainCatagory { get; set; } = 1;
        public int subCatagory { get; set; } = 99;
        public int railwayType { get; set; } = 99;
        /// <summary>
        /// Replaced by the fourth user-data entry; it encrypts the handshake payload and every
        /// later upload payload alike.
        /// </summary>
        [Description("获取Tocken的公钥")]
        protected string tockenPublicKey { get; set; } = "YOUR_PUBLIC_KEY";
        public ShanghaiHttpsUploadIII()
        {
            IsEnableUseUpLoadFilter = true;
            PlatformName = PlatFormName;
            IsNeedUrl = false;
            IsNeedInputHost = false;
            IsNeedUserData = true;
            IsNeedUserNameAndPsw = false;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;
            // Because this assignment comes after the earlier false one, IsNeedUrl ends up true.
            IsNeedUrl = true;
            Url = "http://monitor.example:8380/std_monitor/dataSwap";
            DefaultOrglDFormat = "上海平台(旧接口)";
            DefaultResultDFormat = "上海平台(新接口)";
            Introduce = "用户数据必填：[项目编号],[APP_ID],[APP_KEY],[密钥] 例如：P_DEMO01,DEMO01,0a1b2c3,MIGfMA0G.../QIDAQAB  中间用英文逗号";
            // Joined in the same order that initial splits back out: project code, appId, appkey,
            // public key.
            UserData = string.Join(",", new string[] { pjName, appId, appkey, tockenPublicKey });
        }
        /// <summary>
        /// Splits UserData on commas and drops empty entries, so blanks shift positions: "P1,,K1,X"
        /// yields three entries, giving pjName P1, appId K1, appkey X, with the key left as before.
        /// With fewer than three entries nothing changes.
        /// </summary>
        protected virtual void initial()
        {
            var attr = UserData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (attr.Length >= 3)
            {
                pjName = attr[0];
                appId = attr[1];
                appkey = attr[2];
            }

            if (attr.Length >= 4)
            {
                tockenPublicKey = attr[3];
            }

        }
        /// <summary>
        /// Writes to the console only while a debugger is attached, so these messages never appear
        /// in normal runs.
        /// </summary>
        static void Log(string str)
        {
            if (Debugger.IsAttached)
            {
                Console.WriteLine(str);
            }
        }
        /// <summary>
        /// Performs no network call and reports success, because original data is sent together
        /// with the result data.
        /// </summary>
        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            CommonExecuteResult<string> res = new CommonExecuteResult<string> { IsSuccess = true, Content = "与结果数据合并上传" };
            return res.ToResult<CommonExecuteResult<string>>();
        }
        /// <summary>
        /// Point info and initial data go before the cycle data, since the initial-data step can
        /// remove cycles from DataCollection.Cycs that the final step then reads.
        /// </summary>
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            initial();
            Log("初始化完成");
            // GetTocken also stores the token in the Tocken property, and that property is what
            // UpLoadData(object, string) sends.
            var res = await GetTocken();
            if (!res.IsSuccess)
            {
                Log("获取tocken失败");
                Log(res.ErrorMessage);
                // Wraps the existing inner exception so that the handshake stage shows up in the
                // error chain.
                res.InnerException = new Exception("获取tocken失败", res.InnerException);
                return res;
            }
            string tocken = res.Content;
            res = await UpLoadPointInfo(DataCollection);
            if (!res.IsSuccess)
            {
                return res;
            }

            res = await UpLoadPointInitialData(DataCollection);
            if (!res.IsSuccess)
            {
                return res;
            }

            return await UpLoadCycData(DataCollection);
        }

        [Description("上传周期数据")]
        protected Task<CommonExecuteResult<string>> UpLoadCycData(DataCollection DataCollection) => UpLoadCycData(DataCollection.Cycs, DataCollection.TMOSProject.DBName, DataCollection.Task.TeamId);
        /// <summary>
        /// Reorders the cycles by the team's PointMembers Idex. For example, with members B (Idex
        /// 1) and A (Idex 2) and cycles [A, C], the result is [A] and C is dropped. If no member
        /// matches, or the team can't be loaded, the original list is used unchanged.
        /// </summary>
        protected async Task<CommonExecuteResult<string>> UpLoadCycData(List<Cyc> cycs, string db, long teamId)
        {
            var temCycs = cycs;
            TeamBLL teamBLL = new TeamBLL(db);
            Team team;
            if (teamBLL.GetModel(teamId, out team))
            {
                List<Cyc> tem = new List<Cyc>(cycs.Count);
                //按后视点顺序排列周期集合，保证上传的顺序正确
                foreach (var item in team.PointMembers.OrderBy(t => t.Idex))
                {
                    // Only the first cycle for each point is kept, so duplicates for a point are
                    // ignored.
                    var cycItem = cycs.FirstOrDefault(t => t.PointId == item.PointId);
                    if (cycItem != null)
                    {
                        tem.Add(cycItem);
                    }
                }
                if (tem.Count > 0)
                {
                    temCycs = tem;
                }

            }

            // An empty list fails here, before any request is built.
            if (temCycs.Count < 1)
            {
                return new CommonExecuteResult<string>(new Exception("没有周期数据"));
            }

            // dataTime is milliseconds since the Unix epoch, and uid is the CYC number of the
            // first ordered cycle.
            var monitorData = new MonitorData { projectCode = pjName, dataTime = GetMiniSecond(DateTime.Now), uid = temCycs[0].CYC.ToString(), remark = "tmos" };
            monitorData.AddData(temCycs);
            return await UpLoadCycData(monitorData);
        }
        [Description("获取MD5签名")]
        private string GetSign(string data, string time)
        {
            string signText = appkey + data + appId + time;
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(signText));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }


        /// <summary>
        /// Posts the form fields and parses the reply as T. On an HTTP failure the result has no
        /// Content. Otherwise Content always holds the raw reply text, and the parsed T is present
        /// only when head.result is 0.
        /// </summary>
        private static async Task<CommonExecuteResult<Tuple<string, T>>> UpLoadData<T>(string url, List<KeyValuePair<string, string>> keyValue) where T : BaseExecuteRes
        {
            T exeRes = default;
            var httpResult = await HttpsUpLoad.HttpPost2(url, keyValue);

            if (!httpResult.IsSuccess)
            {
                Log("url：" + url);
                Log(" " + httpResult.ErrorMessage);
                return new CommonExecuteResult<Tuple<string, T>>(httpResult.InnerException);
            }
            // The action and sign values are read back from the fields only to add them to the
            // error message.
            string sign = string.Empty;
            if (keyValue.Exists(t => t.Key == "sign"))
                sign = keyValue.FirstOrDefault(t => t.Key == "sign").Value;
            string action = string.Empty;
            if (keyValue.Exists(t => t.Key == "action"))
                action = keyValue.FirstOrDefault(t => t.Key == "action").Value;
            try
            {
                T reply = new JavaScriptSerializer().Deserialize<T>(httpResult.Content);

                // A reply that deserializes to null throws here and is reported by the catch below
                // as a deserialization error.
                if (reply.head.result == 0)
                {
                    exeRes = reply;
                    httpResult.IsSuccess = true;
                }
                else
                {
                    string reson = CodeToReson(reply.head.result);
                    httpResult.IsSuccess = false;
                    httpResult.InnerException = new Exception($"服务器返回错误提示：{reply.head.reason}，代码：{reply.head.result}，代码解析：{reson}，返回原文：{httpResult.Content}，action：{action}，sign：{sign}");
                }
            }
            catch (Exception ex)
            {
                httpResult.IsSuccess = false;
                httpResult.InnerException = new Exception("反序列化错误，服务器返回：" + httpResult.Content, ex);
            }
            return new CommonExecuteResult<Tuple<string, T>>(new Tuple<string, T>(httpResult.Content, exeRes)) { IsSuccess = httpResult.IsSuccess, InnerException = httpResult.InnerException };
        }
        /// <summary>
        /// Set only by GetTocken; it stays null until a handshake succeeds, and every data upload
        /// sends it in the token field.
        /// </summary>
        protected string Tocken { get; set; }
        /// <summary>
        /// 获取tocken
        /// </summary>
        [Description("获取tocken")]
        protected async Task<CommonExecuteResult<string>> GetTocken()
        {
            // The handshake payload is JSON {"data": Url}, encrypted and signed like the data
            // uploads but posted without a token field. time is local time as yyyyMMddHHmmss, so
            // 14:05:09 ends in "140509", and the same string is both signed and sent.
            Log("准备获取tocken");
            string time = DateTime.Now.ToString("yyyyMMddHHmmss");
            var data = new JavaScriptSerializer().Serialize(new { data = Url });
            Log("RSA加密");
            Log("公钥:" + tockenPublicKey + ",内容:" + data);
            string encyptdata = RSAHelper.RSAEncrypt(tockenPublicKey, data);
            Log("RSA密文");
            Log(encyptdata);
            string sign = GetSign(encyptdata, time);
            List<KeyValuePair<string, string>> keyValue = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("action", "shakeHand_S"),
                new KeyValuePair<string, string>("appId", appId),
                new KeyValuePair<string, string>("time",time),
                new KeyValuePair<string, string>("sign",sign),
                new KeyValuePair<string, string>("dataType", "1"),
                new KeyValuePair<string, string>("data",encyptdata)
            };
            Log($"sign：{sign}");
            var tockenRes = await UpLoadData<TockenResult>(Url, keyValue);
            // Content is also null when the HTTP request itself failed, so both cases return the
            // inner exception.
            if (!tockenRes.IsSuccess || tockenRes.Content == null)
            {
                Log("获取tocken失败：" + tockenRes.ErrorMessage);
                return new CommonExecuteResult<string>(tockenRes.InnerException);
            }
            var exeRes = tockenRes.Content.Item2;

            Log("获取tocken成功：\r\n" + exeRes.body.token);
            Tocken = exeRes.body.token;
            return new CommonExecuteResult<string>(exeRes.body.token);
        }

        /// <summary>
        /// Turns a server result code into readable text for error messages; codes not listed give
        /// an empty string.
        /// </summary>
        private static string CodeToReson(int resultCode)
        {
            string reson = string.Empty;
            switch (resultCode)
            {
                case 1:
                    reson = "appId不存在";
                    break;
                case 2:
                    reson = "参数错误";
                    break;
                case 3:
                    reson = "签名错误";
                    break;
                case 4:
                    reson = "项目无访问权限";
                    break;
                case 5:
                    reson = "解密错误";
                    break;
                case 11:
                    reson = "初始数据未上报";
                    break;
                case 12:
                    reson = "未携带原始数据";
                    break;
                case 13:
                    reson = "token错误";
                    break;
                case 99:
                    reson = "平台内部错误";
                    break;
            }
            return reson;
        }

        /// <summary>
        /// Manual test: builds task 1 against a fixed project database, fills the collection for
        /// cycle 3 through CompleteDataCollection with console output, and runs the full
        /// SendResultD sequence.
        /// </summary>
        public static async Task TestUpLoadData()
        {
            TMOSTask task = new TMOSTask { ID = 1 };
            TMOSProject pj = new TMOSProject { DBName = "f20211214162619f" };
            AfterMsOneCycHandler atf = new AfterMsOneCycHandler(task, pj);
            atf.MsgBroadCastEvent += (msg, s) =>
            {
                Console.WriteLine(msg);
            };
            var collection = new DataCollection() { Task = task, TMOSProject = pj, DataCyc = 3 };
            AfterMsOneCycHandler.CompleteDataCollection(collection, null);
            ShanghaiHttpsUploadIII upbll = new ShanghaiHttpsUploadIII();
            await upbll.SendResultD(collection);
        }
        /// <summary>
        /// The epoch value has an unspecified Kind, so the subtraction is a plain tick difference.
        /// </summary>
        private static readonly DateTime orgdt = new DateTime(1970, 1, 1, 0, 0, 0);
        public static long GetMiniSecond(DateTime dt)
        {
            // Converts to UTC before subtracting, so one second past the epoch in UTC gives 1000.
            return (long)(dt.ToUniversalTime() - orgdt).TotalMilliseconds;
        }
        [Description("上传点信息")]
        public async Task<CommonExecuteResult<string>> UpLoadPointInfo(DataCollection dataCollection)
        {
            #region 获取上海上传点位
            // Reflector definitions are attached to study points first, because AddDeviceInfo
            // receives the points with their reflectors set.
            StudyPointBLL studyPointBLL = new StudyPointBLL(dataCollection.TMOSProject.DBName);
            studyPointBLL.ListAll(out List<StudyPoint> sps);
            TMOSReflectorDefineBLL reflectorBLL = new TMOSReflectorDefineBLL(dataCollection.TMOSProject.DBName);
            reflectorBLL.ListIncludingDefines(out var reflectors);

            foreach (var item in sps)
            {
                // Matches on ID or on name and takes the first such definition, so a name match
                // can win over a later ID match.
                var reflector = reflectors.FirstOrDefault(t => t.ID == item.ReflectorId || t.NAME == item.ReflectorName);
                if (reflector != null)
                {
                    item.Reflector = reflector;
                }
            }
            var info = new PointBasicInfo { projectCode = pjName };
            // One device entry per StationId group. The station's own cycle info is used when its
            // PointId equals the station id, and otherwise the first cycle info. A group is
            // skipped when there is no cycle info at all, or no study point has that PointId.
            foreach (var groupBySt in sps.GroupBy(t => t.StationId))
            {
                var st = dataCollection.CycInfos.FirstOrDefault(t => t.PointId == groupBySt.Key);
                if (st == null)
                {
                    st = dataCollection.CycInfos.FirstOrDefault();
                }

                if (st == null)
                {
                    continue;
                }

                var firstSp = sps.FirstOrDefault(t => t.ID == st.PointId);
                if (firstSp == null)
                {
                    continue;
                }

                info.AddDeviceInfo(firstSp, groupBySt, mainCatagory, subCatagory, railwayType);
            }
            return await UpLoadPointInfo(info);

            #endregion
        }

        /// <summary>
        /// The action string picks the platform operation, and all three data uploads share
        /// UpLoadData(object, string).
        /// </summary>
        protected async Task<CommonExecuteResult<string>> UpLoadCycData(MonitorData monitorData) => await UpLoadData(monitorData, "uploadMonitorData_S");
        protected async Task<CommonExecuteResult<string>> UpLoadPointInfo(PointBasicInfo pinfo) => await UpLoadData(pinfo, "uploadPointBasicInfo_S");

        [Description("上传点初始值")]
        public async Task<CommonExecuteResult<string>> UpLoadPointInitialData(DataCollection dataCollection)
        {
            #region 获取周期初始数据
            CycBindingBaseKeyBLL cBLL = new CycBindingBaseKeyBLL(dataCollection.TMOSProject.DBName);
            var taskId = dataCollection.Task.ID;
            var cycBLL = new CycBLL(dataCollection.Task.GetAdjustorName(), dataCollection.TMOSProject.DBName);

            // If the bindings can't be listed, the step reports success and uploads nothing.
            if (!cBLL.ListALL(dataCollection.DataCyc, dataCollection.Task.ID, dataCollection.Cycs.Select(new Func<Cyc, PointId>(t => new PointId { ID = t.PointId, POINT_NAME = t.POINT_NAME })), out var cycBindBaseKeys))
            {
                return CommonExecuteResult<string>.Success;
            }
            var initData = new InitData { projectCode = pjName };
            List<Cyc> willLog = new List<Cyc>();
            foreach (var item in dataCollection.Cycs)
            {
                var cInfo = cycBindBaseKeys.FirstOrDefault(t => t.PointId == item.PointId);
                if (cInfo == null)
                {
                    continue;
                }

                var val = cInfo.BaseKey;
                int bsCyc;
                // A BaseKey that isn't an integer, such as "", skips the cycle here, and the
                // fallback loop below then handles that point.
                if (!int.TryParse(val, out bsCyc))
                {
                    continue;
                }

                var bsPid = item.PointId;
                if (!cycBLL.GetModel(t => t.CYC == bsCyc && t.TaskId == taskId && t.PointId == bsPid, out var tcyc))
                {
                    continue;
                }

                willLog.Add(tcyc);
            }

            //是否存在未上传初始数据的周期
            var unExitInit = new List<Cyc>();
            foreach (var item in dataCollection.Cycs)
            {
                if (willLog.FirstOrDefault(t => t.PointId == item.PointId) != null)
                {
                    continue;
                }

                var pid = item.PointId;
                // Requires Min to succeed and to return an ID above 0; otherwise the cycle is
                // marked as having no initial data.
                if (cycBLL.Min(t => t.ID, t => t.PointId == pid && t.TaskId == taskId, out var minId) && minId > 0)
                {
                    if (!cycBLL.GetModel(t => t.ID == minId, out var minCyc))
                    {
                        unExitInit.Add(item);
                        continue;
                    }

                    willLog.Add(minCyc);
                }
                else
                {
                    unExitInit.Add(item);
                }
            }

            foreach (var item in willLog)
            {
                initData.AddPointInitInfo(item);
            }

            // Removal happens after both loops so that dataCollection.Cycs isn't changed while it
            // is being enumerated.
            foreach (var item in unExitInit)
            {
                dataCollection.Cycs.Remove(item);
            }

            // The upload runs even when no point was added to initData.
            return await UpLoadInitialData(initData);
            #endregion
        }
        protected async Task<CommonExecuteResult<string>> UpLoadInitialData(InitData initData) => await UpLoadData(initData, "uploadInitData_S");


        /// <summary>
        /// Serializes the payload to JSON, encrypts it with the public key, and signs the cipher
        /// text with the current time. It then posts these together with the stored token. Content
        /// holds the raw reply text whenever a response was parsed, even if the platform rejected
        /// it.
        /// </summary>
        protected async Task<CommonExecuteResult<string>> UpLoadData(object initData, string action)
        {
            CommonExecuteResult<string> res = new CommonExecuteResult<string>();
            string time = DateTime.Now.ToString("yyyyMMddHHmmss");
            var data = new JavaScriptSerializer().Serialize(initData);
            // Unlike Log, this prints the plain-text payload whether or not a debugger is
            // attached.
            Console.WriteLine(data);
            string encyptdata = RSAHelper.RSAEncrypt(tockenPublicKey, data);
            string sign = GetSign(encyptdata, time);

            List<KeyValuePair<string, string>> keyValue = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("action", action),
                new KeyValuePair<string, string>("appId", appId),
                new KeyValuePair<string, string>("time",time),
                new KeyValuePair<string, string>("sign",sign),
                new KeyValuePair<string, string>("dataType", "1"),
                new KeyValuePair<string, string>("token", Tocken),
                new KeyValuePair<string, string>("data",encyptdata)
            };

            var upRes = await UpLoadData<CommonResult>(Url, keyValue);
            res.IsSuccess = upRes.IsSuccess;
            res.InnerException = upRes.InnerException;
            if (upRes.Content != null)
            {
                res.Content = upRes.Content.Item1;
            }
            return res;
        }



    }
}

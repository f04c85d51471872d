/*
 * Uploads monitoring data to the Shanghai platform and shows a log from the SettingBLL object in a
 * WPF window. MainWindow forwards its Loaded event and button clicks to SettingBLL and appends the
 * messages that object broadcasts to a text box. On each result upload, ShanghaiHttpsUploadII
 * parses its comma-separated UserData and can filter and reorder cycle results by a team's point
 * list. It then merges the original and result data strings into one signed JSON payload. The
 * payload is posted over HTTP or through a serial-port relay, and the server's JSON reply decides
 * success.
 */
using FHttpUpLoad;
using Microsoft.Win32;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using TMOS_HELPER;

namespace FShanghaiUpLoad
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public SettingBLL BLL { get; set; }

        /// <summary>
        /// The subscription made here is removed when the window closes, so SettingBLL stops
        /// calling into a closed window.
        /// </summary>
        public MainWindow(SettingBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();

            this.Loaded += MainWindow_Loaded;

            BLL.MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            this.Closed += (s, e) =>
             {
                 BLL.MsgBroadCastEvent -= BLL_MsgBroadCastEvent;
             };
        }

        /// <summary>
        /// Messages can arrive on any thread. Dispatcher.Invoke runs the append on the UI thread
        /// and blocks the sender until it finishes.
        /// </summary>
        private void BLL_MsgBroadCastEvent(string msg, object sender)
        {
            //投放到UI线程--------------------
            this.Dispatcher.Invoke(() =>
            {
                // Messages that arrive while the window is not loaded are dropped.
                if (!this.IsLoaded)
                {
                    return;
                }

                txt_log.AppendText(msg);

                txt_log.AppendText(Environment.NewLine);
                // Once the log passes 1000 lines it is cleared completely; old lines are not
                // trimmed one by one.
                if (txt_log.LineCount > 1000)
                {
                    txt_log.Clear();
                }
            });
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 异步初始化数据
            BLL.Start();
        }

        /// <summary>
        /// Each button only calls the matching SettingBLL method and passes no UI state.
        /// </summary>
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            BLL.Add();
        }

        private void btn_update_Click(object sender, RoutedEventArgs e)
        {
            BLL.Update();
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            BLL.Delete();
        }

        private void btn_test_Click(object sender, RoutedEventArgs e)
        {
            BLL.Test2();
        }
    }

    /// <summary>
    /// 上海市平台
    /// </summary>
    public class ShanghaiHttpsUploadII : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        public const string PlatFormName = "上海平台(旧)";

        /// <summary>
        /// After the constructor runs, a URL and user data are required, while host, user name and
        /// password are not.
        /// </summary>
        public ShanghaiHttpsUploadII()
        {
            PlatformName = PlatFormName;
            IsNeedUrl = false;
            IsNeedInputHost = false;
            IsNeedUserData = true;
            IsNeedUserNameAndPsw = false;

            //原始
            IsEnableSelectFormat = false;
            IsNeedUrl = true;
            DefaultOrglDFormat = "上海平台(旧接口)";
            DefaultResultDFormat = "上海平台(新接口)";

            // Gives the field order that initial relies on. A sixth field may name a serial port.
            Introduce = $"用户数据必填：[项目编号],[APP_ID],[APP_KEY],[延迟上传],[点组] 例如：11111,22222,aaaaa,false,点组1 中间用英文逗号";
        }


        /// <summary>
        /// These fields are filled by initial and keep their values across uploads on the same
        /// instance.
        /// </summary>
        private string appId = string.Empty;
        private string appkey = string.Empty;
        private string pjName = string.Empty;
        private bool isUpLoadDelay = false;
        private string team = string.Empty;
        /// <summary>
        /// Empty unless user data sets a sixth field, so uploads go directly over HTTP; a sixth field
        /// names the serial port the relay sends through.
        /// </summary>
        private string com = string.Empty;

        /// <summary>
        /// A field is overwritten only when UserData has enough entries. With fewer than three
        /// entries, project code, APP_ID and APP_KEY keep their earlier values, which start out
        /// empty.
        /// </summary>
        private void initial()
        {
            // RemoveEmptyEntries drops blank entries, so "p1,,key" yields two fields and every
            // later entry shifts left one position.
            var fields = UserData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (fields.Length >= 3)
            {
                pjName = fields[0];
                appId = fields[1];
                appkey = fields[2];
            }

            // TryParse accepts "true" or "false" in any letter case. Any other text leaves the
            // delay flag unchanged.
            if (fields.Length >= 4 && bool.TryParse(fields[3], out bool delay))
            {
                isUpLoadDelay = delay;
            }

            if (fields.Length >= 5)
            {
                team = fields[4];
            }

            if (fields.Length >= 6)
            {
                com = fields[5];
            }
        }

        /// <summary>
        /// Nothing is sent here. SendResultD puts the original data string into the same request as
        /// the results.
        /// </summary>
        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            var result = new CommonExecuteResult<string>()
            {
                IsSuccess = true,
                Content = "与结果数据合并上传"
            };

            return result.ToResult();
        }

        protected async override Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // UserData is parsed again on every upload, so edits take effect without recreating
            // the operator. When the delay flag is set, nothing is sent and a failed result is
            // returned.
            initial();
            //延迟上传？
            if (isUpLoadDelay)
            {
                var delayMsg = new CommonExecuteResult<string>()
                {
                    IsSuccess = false,
                    InnerException = new Exception("启用延迟上传，当前时间不上传")
                };

                return delayMsg;
            }


            // 简易的权限过滤
            if (!string.IsNullOrEmpty(team))
            {
                var teamBLL = new TMOS_BLL.TeamBLL(DataCollection.TMOSProject.DBName);
                Team teamModel = null;
                // If the named group is not found, Cycs is left unchanged.
                if (teamBLL.GetModel(team, out teamModel))
                {
                    var cycs = new List<Cyc>(DataCollection.Cycs.Count);
                    // Example: Cycs holds points A, B and C, and the group lists C with Idex 1 and
                    // A with Idex 2. The new list is C, A, and B is dropped. Only the first cycle
                    // for each point is kept.
                    foreach (var m in teamModel.PointMembers.OrderBy(t => t.Idex))
                    {
                        var cyc = DataCollection.Cycs.FirstOrDefault(t => t.PointId == m.PointId);
                        if (cyc != null)
                        {
                            cycs.Add(cyc);
                        }
                    }


                    // Cycs is cleared only after the new list is built, because the lookup above
                    // reads its old contents.
                    DataCollection.Cycs.Clear();
                    DataCollection.Cycs.AddRange(cycs);
                }

            }


            ShangHaiResultDataUpLoad resultUpload = new ShangHaiResultDataUpLoad()
            {
                SelectTask = DataCollection.Task,
                SelectProject = DataCollection.TMOSProject,
            };
            ShangHaiOrgldDataUpLoad orglDUpLoad = new ShangHaiOrgldDataUpLoad()
            {
                SelectTask = DataCollection.Task,
                SelectProject = DataCollection.TMOSProject,
            };

            string orgldDataStr = orglDUpLoad.GetOrglDataString(DataCollection.AjdIniCsPoints, DataCollection.OriginalDatas, DataCollection.CycInfos);
            var resultDataStr = resultUpload.GetResultDataStr(DataCollection.Cycs, DataCollection.DataCyc);

            // The current time becomes the measurement time, and the first original record's
            // station name becomes the device number. OriginalDatas must not be empty, or First
            // throws.
            return await UpLoadString(this.Url, orgldDataStr, resultDataStr, DateTime.Now, DataCollection.OriginalDatas.First().StationName);
        }

        #region 上传

        /// <summary>
        /// 上传到服务器。成功，IsSuccess为true；失败，IsSuccess为false
        /// </summary>
        /// <param name="rootUrl"></param>
        /// <param name="orglStr"></param>
        /// <param name="resultStr"></param>
        /// <returns></returns>
        private async Task<CommonExecuteResult<string>> UpLoadString(string rootUrl, string orglStr, string resultStr, DateTime msTime, string stationName)
        {
            //创建一个实体
            var dataObj = new data
            {
                deviceNo = stationName,
                time = msTime.ToString("yyyyMMddHHmmss"),
                oriData = orglStr,
                resultData = resultStr,
                projectCode = pjName
            };
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var data = serializer.Serialize(dataObj);


            // This timestamp is taken separately from msTime, so the two can differ. The signature
            // uses this one.
            string time = DateTime.Now.ToString("yyyyMMddHHmmss");//时间戳
            // The signature covers appkey, the exact JSON text, appId and the timestamp, in that
            // order. Changing the serialized text after this point would break the signature.
            string md5Input = appkey + data + appId + time;//md5加密字符 
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(md5Input));
            // BitConverter produces hyphen-separated uppercase pairs; for example, bytes 0xAB 0x01
            // give "AB-01", which becomes "ab01". A full MD5 hash yields 32 characters.
            string sign = BitConverter.ToString(hash).Replace("-", "").ToLower();//md5加密  32位小写

            string action = "uploadFullMonitorData";//方法名
            string url = rootUrl ?? ""; //服务器地址

            var handleResult = new CommonExecuteResult<string>();

            var keyValue = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("action",action),
                    new KeyValuePair<string, string>("appId",appId),
                    new KeyValuePair<string, string>("time",time),
                    new KeyValuePair<string, string>("sign",sign),
                    new KeyValuePair<string, string>("data",data)
                };

            CommonExecuteResult<string> httpResult = null;

            // Both paths send the same form fields; only the transport differs.
            if (!string.IsNullOrEmpty(com))
            {
                // 通过串口转发
                httpResult = await TcpServerToCom.ComSendHttpRequest(url, com, keyValue);

            }
            else
            {
                // 直接通过HTTP上传
                httpResult = await HttpsUpLoad.HttpPost2(url, keyValue);
            }

            // Transport failures are returned unchanged, so the reply is parsed only after a
            // successful request.
            if (!httpResult.IsSuccess)
            {
                return httpResult;
            }


            try
            {
                // A reply that does not parse, or that has no head, raises an exception. That
                // exception becomes the InnerException and is not rethrown.
                var reply = serializer.Deserialize<Er>(httpResult.Content);

                // A result of 0 means the upload was accepted. Any other value turns the server's
                // reason into the error.
                if (reply.head.result == 0)
                {
                    handleResult.IsSuccess = true;
                }
                else
                {
                    handleResult.InnerException = new Exception("服务器返回错误提示：" + reply.head.reason);
                }
            }
            catch (Exception ex)
            {
                handleResult.InnerException = ex;
            }

            return handleResult;
        }


        /// <summary>
        /// Property names are the JSON keys. Five properties read through to env, so
        /// JavaScriptSerializer writes those values both at top level and under env. Temperature
        /// and pressure are not set in UpLoadString and go out as the env defaults.
        /// </summary>
        class data
        {
            public string projectCode { get => env.projectCode; set => env.projectCode = value; }
            public string deviceNo { get => env.deviceNo; set => env.deviceNo = value; }
            public string time { get => env.time; set => env.time = value; }
            public int temperature { get => env.temperature; set => env.temperature = value; }
            public int pressure { get => env.pressure; set => env.pressure = value; }
            public string resultData { get; set; }
            public string oriData { get; set; }

            public JSONObject env { get; set; } = new JSONObject();

            // 子类才是真的环境数据
            public class JSONObject
            {
                public string projectCode { get; set; }
                public string deviceNo { get; set; }
                public string time { get; set; }
                public int temperature { get; set; } = 2300;
                public int pressure { get; set; } = 1013250;
            }
        }

        private class Er
        {

            /// <summary>
            /// Only head.result and head.reason are read. Body has no properties, so any content in
            /// the reply body is ignored.
            /// </summary>
            public Head head { get; set; }
            public Body body { get; set; }


            public class Head
            {
                public int result { get; set; }
                public string reason { get; set; }
            }

            public class Body
            {
            }
        }

        #endregion
    }
}

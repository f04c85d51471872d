/*
 * Builds a monitoring task's configuration from the project database and posts it as JSON to a web
 * platform whose host is read from AppConfig.AllavoPlatFormHost; it also logs in to fetch a
 * project list and opens a page on that host in a browser. UpLoadTaskConfig loads the task's
 * records, maps them into PointInfo, Period and StationInfo objects, serializes them with the
 * shared JavaScriptSerializer and sends them through UploadJsonAsync with a bearer token.
 * GetProjects goes through PostAsync, which wraps the HTTP call in a CancelableOperation. Most
 * failures come back as a CommonExecuteResult holding an exception rather than as a thrown
 * exception.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuataLor.Async;

namespace TMOS_BLL
{
    public class AllaVoPlatform
    {
        #region 上传配置文件
        /// <summary>
        /// Each of the first three database lookups ends the upload with that manager's
        /// LastException when it fails, so nothing is sent unless point members, reflectors and
        /// study points all load.
        /// </summary>
        public static async Task<CommonExecuteResult> UpLoadTaskConfig(TMOSProject project, TMOSTask task, string projectCode, string token, CancellationToken cancellationToken)
        {
            var teamId = task.TeamId;

            #region 获取任务信息
            PointMemberBLL pointMememberManager = new PointMemberBLL(project.DBName);
            if (!pointMememberManager.List(t => t.TeamId == teamId, out List<PointMember> pointMembers))
                return new CommonExecuteResult(pointMememberManager.LastException);
            TMOSReflectorDefineBLL reflectorManager = new TMOSReflectorDefineBLL(project.DBName);
            if (!reflectorManager.ListIncludingDefines(out List<TMOSReflectorDefine> reflectors))
                return new CommonExecuteResult(reflectorManager.LastException);
            StudyPointBLL studyPointManager = new StudyPointBLL(project.DBName);
            if (!studyPointManager.ListAll(out List<StudyPoint> studyPoints))
                return new CommonExecuteResult(studyPointManager.LastException);
            var settingId = task.SettingName;
            TMOSSettingBLL settingManager = new TMOSSettingBLL(project.DBName);
            if (!settingManager.GetModel(t => t.Name == settingId, out TMOSSetting setting))
                setting = new TMOSSetting();
            var dataTaskId = task.DateTaskName;
            // Unlike the lookups above, a failed time task query does not return early, and the
            // upload goes on with whatever list the call leaves in timeTasks.
            new TimeTaskBLL(project.DBName).List(t => t.DateTaskName == dataTaskId, out List<TimeTask> timeTasks);
            #endregion

            #region 转换成web端的配置
            List<PointInfo> pointInfos = new List<PointInfo>();
            // A point member whose study point or reflector cannot be found is skipped, so the
            // uploaded list can be shorter than pointMembers. For example, five members with one
            // pointing at a missing study point give four PointInfo entries.
            foreach (var pm in pointMembers)
            {
                var sp = studyPoints.FirstOrDefault(t => t.ID == pm.PointId);
                if (sp == null) continue;
                TMOSReflectorDefine reflector = reflectors.FirstOrDefault(it => it.ID == sp.ReflectorId);

                if (reflector == null) continue;
                pointInfos.Add(new PointInfo
                {
                    N = sp.N,
                    E = sp.E,
                    Z = sp.Z,
                    IsControlPoint = sp.IsControlPoint,
                    PointName = sp.POINT_NAME,
                    PrismConst = reflector.Prism_Constant,
                    PrismType = (int)reflector.RefressType,
                    TargetHeight = sp.TargetHeight,

                });
            }
            List<Period> periods = new List<Period>();
            foreach (var timeTask in timeTasks)
            {
                // Interval is kept only for Timing tasks and is otherwise 0, and Type is 1 for
                // Immediate and 2 for any other start type. A Timing task with mInterval 30 gives
                // Interval 30 and Type 2, and an Immediate task gives Interval 0 and Type 1.
                periods.Add(new Period
                {
                    Interval = timeTask.StartTimeType == TimeTaskStartTime.Timing ? timeTask.mInterval : 0,
                    Round = timeTask.CH,
                    TimingHour = timeTask.TimingHour,
                    TimingMinute = timeTask.TimingMinute,
                    Type = timeTask.StartTimeType == TimeTaskStartTime.Immediate ? 1 : 2
                });
            }
            // The station is looked up among all study points by task.StationId. If it is not
            // found, the method returns before any network call.
            var station = studyPoints.FirstOrDefault(t => t.ID == task.StationId);
            if (station == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Measurement_station_must_be_set_up")));
            }
            StationInfo stationInfo = new StationInfo()
            {
                E = station.E,
                N = station.N,
                Z = station.Z,
                IsControlPoint = station.IsControlPoint,
                PointName = station.POINT_NAME,
                StationHeight = station.STATION_HIGHT
            };
            #endregion


            // IsActivated is always sent as true, and the remark is copied from the task.
            ProjectConfigs projectConfigs = new ProjectConfigs
            {
                ProjectCode = projectCode,
                Periods = periods,
                PointInfos = pointInfos,
                StationInfo = stationInfo,
                IsActivated = true,
                Setting = Setting.FromFmosSetting(setting),
                Remark = task.REMARK

            };
            // The wrapper's type field keeps its default value of 0.
            string json = jss.Serialize(new UpLoadConfig { configData = projectConfigs, projectCode = projectCode });

            // A transport or HTTP-status failure from UploadJsonAsync is returned unchanged, with
            // its error body in Content.
            var upLoadRes = await UploadJsonAsync("http://" + AppConfig.AllavoPlatFormHost + "/api/config_editor/save_by_token", json, token, cancellationToken);
            if (!upLoadRes.IsSuccess)
                return upLoadRes;
            var returnJson = upLoadRes.Content;
            // Even with a success status, the upload counts only if the body parses as a Response
            // with success true. A false flag reports the server's message, and a body that cannot
            // be parsed reports the raw text.
            try
            {
                Response response = jss.Deserialize<Response>(returnJson);
                if (response.success)
                    return CommonExecuteResult.Success;
                else
                    return new CommonExecuteResult(new Exception(FormatHelper.GetWord("UploadFailedFormat", response.message)));
            }
            catch (Exception)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("UpLoadFailSeverReponseFormat", returnJson)));
            }

        }
        /// <summary>
        /// JavaScriptSerializer writes property names as they stand, so these lowercase names
        /// become the JSON keys projectCode, configData and type.
        /// </summary>
        class UpLoadConfig
        {
            public string projectCode { get; set; }
            public ProjectConfigs configData { get; set; }
            public int type { get; set; } = 0;
        }
        class Response
        {
            public bool success { get; set; }
            public string message { get; set; }
        }

        #endregion

        #region 获取项目列表
        public static async Task<CommonExecuteResult<ListProjectResponse>> GetProjects(string userName, string passWord, CancellationToken token)
        {
            // The credentials are serialized from an anonymous object into the keys username and
            // password. The operation is disposed by the using block once Start has completed.
            using (var opt = PostAsync("http://" + AppConfig.AllavoPlatFormHost + "/api/config_editor/login_with_projects", jss.Serialize(new { username = userName, password = passWord })).WithToken(token))
            {
                var contentRes = await opt.Start();
                if (!contentRes.IsSuccess)
                    return new CommonExecuteResult<ListProjectResponse>(contentRes);
                var json = contentRes.Content;
                try
                {
                    ListProjectResponse model = jss.Deserialize<ListProjectResponse>(json);
                    // A body of JSON null deserializes to null and is reported as a format error
                    // that includes the raw text.
                    if (model == null)
                        return new CommonExecuteResult<ListProjectResponse>(new Exception(FormatHelper.GetWord("Server_return_format", json)));
                    return new CommonExecuteResult<ListProjectResponse>(model);
                }
                catch (Exception ex)
                {
                    // A deserialization exception is returned as the failure itself rather than
                    // wrapped in a formatted message.
                    return new CommonExecuteResult<ListProjectResponse>(ex            );
                }
            }

        }
        #endregion

        /// <summary>
        /// One static serializer instance is shared by every method in this class.
        /// </summary>
        static System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();

        #region post 函数
        /// <summary>
        /// Returns an operation that has not started yet. The caller attaches a token and calls
        /// Start, as GetProjects does, and the result is delivered through complete rather than
        /// returned directly.
        /// </summary>
        public static CancelableOperation<TSExecuteResult<string>> PostAsync(string url, string jsonData)
        {

            return new CancelableOperation<TSExecuteResult<string>>(async token =>
            {
                // The registration is disposed in the finally block, so it is released whether the
                // request succeeds, fails or is cancelled.
                CancellationTokenRegistration registration = token.RegistComplete<string>(out var complete, out var callback);
                try
                {
                    // 包含用户名密码的请求体
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    // 创建 HttpClient 实例
                    using (var httpClient = new HttpClient())
                    {
                        // 发送请求
                        try
                        {
                            // The operation's own token is passed to the request, so cancelling
                            // the operation also aborts the HTTP call.
                            var response = await httpClient.PostAsync(url, content, token.Token);

                            // 处理响应
                            if (response.IsSuccessStatusCode)
                            {
                                var res = complete;
                                // 登陆成功，处理返回的 JSON 数据
                                string responseBody = await response.Content.ReadAsStringAsync();
                                res.CommonSafeComplete(responseBody, callback);
                            }
                            else
                            {

                                // 登陆失败
                                complete.CommonSafeComplete(new Exception(FormatHelper.GetWord("LoginFailedFormat", response.StatusCode)), callback);

                            }
                        }
                        catch (Exception ex)
                        {
                            complete.CommonSafeComplete(ex, callback);
                        }
                    }
                    // Awaits whichever outcome was set on complete above, either the response body
                    // or the exception.
                    return await complete.Task;

                }
                finally
                {
                    registration.Dispose();
                }
            });

        }
        #endregion

        #region WebPost
        /// <summary>
        /// Uses a fresh HttpClient with a 30 second timeout for each call. Network errors, timeouts
        /// and cancellation all come back as a failed result rather than being thrown.
        /// </summary>
        public static async Task<CommonExecuteResult<string>> UploadJsonAsync(string url, string jsonBody, string authToken, CancellationToken token)
        {
            using (var client = new HttpClient())
            {
                // Optional: Set timeout
                client.Timeout = TimeSpan.FromSeconds(30);

                try
                {
                    var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = content
                    };

                    // Add headers after assigning the content
                    request.Headers.Add("Authorization", $"Bearer {authToken}");
                    // The headers go on the request message, not on the client defaults, so they
                    // apply to this one call only.
                    request.Headers.Add("Accept", "application/json");

                    var response = await client.SendAsync(request, token);

                    if (response.IsSuccessStatusCode)
                    {
                        var res = await response.Content.ReadAsStringAsync();
                        return new CommonExecuteResult<string>(res);
                    }
                    else
                    {
                        // If the error body cannot be read, the localized "Empty" word is used
                        // instead.
                        string errorContent = FormatHelper.GetWord("Empty");
                        try
                        {
                            errorContent = await response.Content.ReadAsStringAsync();
                        }
                        catch
                        {
                            // ignored
                        }

                        // For example, a 401 reply with the reason phrase Unauthorized and body X
                        // gives the message "Request failed: 401 Unauthorized X".
                        var exResult = new CommonExecuteResult<string>(new Exception($"Request failed: {(int)response.StatusCode} {response.ReasonPhrase} {errorContent}"));
                        // The failed result also carries the error body in Content, so callers can
                        // read it without parsing the message.
                        exResult.Content = errorContent;
                        return exResult;
                    }
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult<string>(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// 调用浏览器打开项目中设置的视图
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="projectCode"></param>
        public static void OpenConfigViewOnWebBrowser(string userName, string passWord, string projectCode)
        {
            // Each query value is escaped with Uri.EscapeDataString, and a null value becomes an
            // empty string. The fixed type=0 matches the default type sent with uploads.
            var str = "http://" + AppConfig.AllavoPlatFormHost + "/config_editor/deeplink?username=" + Uri.EscapeDataString(userName ?? "") + "&password=" + Uri.EscapeDataString(passWord ?? "") + "&projectCode=" + Uri.EscapeDataString(projectCode ?? "") + "&type=0";
            System.Diagnostics.Process.Start(str);
        }
    }
}

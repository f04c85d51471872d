/*
 * HTTP upload platform that posts collected data as a JSON body instead of a file. Original and
 * cycle data are each converted to simple JSON tagged with the task name, then posted as UTF-8
 * through JsonWebClient on a pool thread. The reply body is then interpreted: an integer is
 * matched against the server's known negative error codes, and any other text counts as success
 * only if it contains "success".
 */
using QuariLor;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;

using AlveTix.GalrerenComunication;
using System.Web.Script.Serialization;
using AlveTix;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.Model;

namespace FHttpUpLoad
{
    /// <summary>
    /// HTTP上传 application/json; charset=UTF-8 POST方式上传
    /// </summary>
    public class HttpJsonUpLoad:BaseUpLoadPlatFormOperator
    {
        /// <summary>
        /// The save format is fixed and no credentials are asked for, since only the JSON body is
        /// sent.
        /// </summary>
        public HttpJsonUpLoad() :base()
        {
            this.PlatformName = "HTTP上传application/json";

            this.IsNeedUrl = true;
            this.IsNeedInputHost = false;
            this.IsNeedUserData = false;

            this.IsNeedUserNameAndPsw = false;
            this.Introduce = "返回：\r\n" +
                "0 上传成功; -1 用户名或密码错误;\r\n" +
                "-2 项目没有登记; -3 文件与任务不对应;\r\n"+
                "-4 文件数据格式有误; -5 服务器繁忙;";

            this.IsEnableSelectFormat = false;

            this.DefaultOrglDFormat = FormatHelper.GetWord("StandardJson");
            this.DefaultResultDFormat = FormatHelper.GetWord("StandardJson");
        }

        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            var json = OrglDataSaveToSimpleJson.ConvertToJson(DataCollection.OriginalDatas, DataCollection.Task.TaskName);
            return await SendJsonString(json, base.Url);

        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            var dCycs = DataCollection.Cycs;
            var json = ResultDataSaveToSimpleJson.ConvertToJson(dCycs, DataCollection.Task.TaskName);
            // Cycle data is posted to CycDataUrl as it stands, with no fallback to Url.
            return await SendJsonString(json, this.CycDataUrl);
        }

        /// <summary>
        /// SetResult runs only when sendString reported success, and decides from the reply body
        /// whether the upload succeeded; a failed result is returned as it is.
        /// </summary>
        protected async Task<CommonExecuteResult<string>> SendJsonString(string json, string url)
        {
            var result = await sendString(url, json);
            if(!result.IsSuccess)
            {
                return result;
            }
            // Reset because sendString marks every completed HTTP exchange as successful;
            // SetResult sets it back to true only for an accepted reply.
            result.IsSuccess = false;
            SetResult(result, result.Content);
            return result; 
        }

        protected Task<CommonExecuteResult<string>> sendString(string url, string inputJson)
        {
            // The blocking WebClient call runs on a pool thread. Any exception, including timeouts
            // and the WebException WebClient throws for error status codes, becomes a failed
            // result instead of escaping the task.
            return Task.Run(() =>
            {
                using (var wb = new JsonWebClient())
                {
                    try
                    {
                        var r = wb.UploadData(url, System.Text.Encoding.UTF8.GetBytes(inputJson));
                        var rs = System.Text.Encoding.UTF8.GetString(r);
                        return new CommonExecuteResult<string>(rs);
                    }
                    catch (Exception ex)
                    {
                        return new CommonExecuteResult<string>(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Virtual so a derived platform can read its own reply format. Example: "-3" records the
        /// error that the file does not match the task and leaves IsSuccess false. "0" or "17" hit
        /// the default branch and succeed. "Upload SUCCESS" is not an integer and succeeds because
        /// its lower-cased text contains "success".
        /// </summary>
        protected virtual void SetResult(CommonExecuteResult<string> result, string receiveString)
        {
            int iResult;
            if (!int.TryParse(receiveString, out iResult))
            {
                result.IsSuccess = receiveString.ToLower().Contains("success");
            }
            else
            {
                switch (iResult)
                {
                    case -1:
                        result.InnerException = new Exception("服务器返回错误提示：用户名或密码错误");
                        break;
                    case -2:
                        result.InnerException = new Exception("服务器返回错误提示：项目没有登记");
                        break;
                    case -3:
                        result.InnerException = new Exception("服务器返回错误提示：文件与任务不对应");
                        break;
                    case -4:
                        result.InnerException = new Exception("服务器返回错误提示：文件数据格式有误");
                        break;
                    case -5:
                        result.InnerException = new Exception("服务器返回错误提示：服务器繁忙");
                        break;
                    case -20:
                        result.InnerException = new Exception("服务器返回错误提示：项目名设置不正确，请检查用户数据");
                        break;
                    default:
                        result.IsSuccess = true;
                        break;
                }
            }
        }
    }
}

/*
 * HTTP upload platform with preset addresses for one service. It sends the data file as a
 * multipart part named "files", together with form fields supplied by the caller. The reply body
 * is read as an integer status code: known negative codes become error messages and any other
 * integer counts as success. The header dictionaries for original and result data carry the user
 * name, password, project name, a file-type label and the instrument id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    public class PrideViaPlatForm : HttpUpLoadBLL
    {
        /// <summary>
        /// Unlike the base HTTP platform, credentials are required here, and both the original-data
        /// and cycle-data addresses are preset to the same endpoint.
        /// </summary>
        public PrideViaPlatForm() : base()
        {
            this.PlatformName = "示例科技";

            this.IsNeedUserData = false;
            this.IsNeedUserNameAndPsw = true;

            this.Url = "http://203.0.113.10:8000/api/v1/fmos/upload";
            this.CycDataUrl = "http://203.0.113.10:8000/api/v1/fmos/upload";
        }


        protected override string GetUrl(UrlParma SendFileParam)
        {
            // urlParameter is empty, so the address is chosen exactly as in HttpUpLoadBLL.GetUrl.
            var urlParameter = "";
            if (SendFileParam.FileType == TMOSFileType.OriginalData)
            {
                return this.Url + urlParameter;
            }
            else if (SendFileParam.FileType == TMOSFileType.CycData)
            {
                if (string.IsNullOrEmpty(this.CycDataUrl))
                {
                    return this.Url + urlParameter;
                }
                else
                {
                    return this.CycDataUrl + urlParameter;
                }
            }

            return this.Url + urlParameter;
        }

        protected override Dictionary<string, string> GetOrglDHeaders(UrlParma SendFileParam)
        {
            return new Dictionary<string, string>()
            {
                {"name", this.UserName}, {"pass",this.PassWord }, { "xmname", SendFileParam.ProjectName },
                { "filetype","原始数据"},{ "tsid",SendFileParam.IntrumentId}
            };
        }

        /// <summary>
        /// The two header sets differ only in the filetype value, which labels the data as original
        /// or result data.
        /// </summary>
        protected override Dictionary<string, string> GetResultDHeaders(UrlParma SendFileParam)
        {
            return new Dictionary<string, string>()
            {
                {"name", this.UserName}, {"pass",this.PassWord }, { "xmname", SendFileParam.ProjectName },
                { "filetype","结果数据"},{ "tsid",SendFileParam.IntrumentId}
            };
        }
        public override async Task<CommonExecuteResult<string>> SendFile(UrlParma SendFileParam, Dictionary<string,string> formDatas = null)
        {
            CommonExecuteResult<string> result = new CommonExecuteResult<string>() ;
            // Checked first so a missing file fails with its path in the message rather than with
            // an IO exception.
            if (!File.Exists(SendFileParam.TempFile))
            {
                result.InnerException = new Exception("没有可发送的数据文件：" + SendFileParam.TempFile);
                return result;
            }
            string url = GetUrl(SendFileParam);

            string stateCode = string.Empty;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    using (MultipartFormDataContent formData = new MultipartFormDataContent())
                    {
                        // formDatas must be a dictionary here; each entry becomes a text part
                        // keyed by its name.
                        foreach (var item in formDatas)
                        {
                            formData.Add(new StringContent(item.Value), item.Key);
                        }

                        //文件
                        byte[] fileBytes = File.ReadAllBytes(SendFileParam.TempFile);
                        // The whole file is read into memory and added as part "files" under its
                        // own file name.
                        formData.Add(new ByteArrayContent(fileBytes), "files", Path.GetFileName(SendFileParam.TempFile));

                        // 发送POST请求
                        HttpResponseMessage response = await httpClient.PostAsync(url, formData);
                        // A non-2xx status fails with the reason phrase; only a 2xx body is parsed
                        // below.
                        if (response.IsSuccessStatusCode)
                        {
                            stateCode = await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            result.InnerException = new Exception(response.ReasonPhrase);
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.InnerException = ex;
                return result;
            }

            int code;
            // Example: a body of "-2" records the error that the project is not registered, while
            // "0" reaches the default branch and succeeds.
            if (int.TryParse(stateCode,out code))
            {
                switch (code)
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

            return result;
        }
    }
}

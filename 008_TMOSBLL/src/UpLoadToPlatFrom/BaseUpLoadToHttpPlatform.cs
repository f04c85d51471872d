/*
 * Uploads data to an HTTP platform as files. BaseUpLoadToHttpPlatform.UpLoadToPlatform builds a
 * shared UrlParma from the operator's connection settings and the collection, then runs the base
 * upload flow. In that flow, SendOrglD and SendResultD export a temp file, record its path and
 * file type in the shared parameters, and post it with SendFile to the URL that a subclass builds
 * in GetUrl. SendFile reads the server's whole reply as an integer status code and maps known
 * negative codes to errors. UpLoadToSouthPlatform is one such subclass, and its URL carries the
 * user name, password and project name as query parameters.
 */
using QuariLor;
using AlveTix;
using System;
using AlveTix.GalrerenComunication;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 上传参数
    /// </summary>
    public class UrlParma
    {
        /// <summary>
        /// 0-追加模式，当文件不存在时创建新文件，当存在相同文件时覆盖原文件，否则追加模式
        /// <para>1- 测试模式，数据不保存到数据库中</para>
        /// <para>2-替换模式，先删除原有数据，再写入</para>
        /// </summary>
        public int Uploadmode { get; set; } = 0;

        public UrlParma() { }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 待报送文件
        /// </summary>
        public string TempFile { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        public TMOSFileType FileType { get; set; }

        /// <summary>
        /// 平台地址
        /// </summary>
        public string Server { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 用户数据
        /// </summary>
        public string UserData { get; set; }
        public string IntrumentId { get; set; }
    }

    /// <summary>
    /// Fixed settings for a platform that needs a user name, password and user data, with export
    /// formats locked to the JSON-named exporters.
    /// </summary>
    public class UpLoadToSouthPlatform : BaseUpLoadToHttpPlatform, IUpLoadToPlatform
    {
        public UpLoadToSouthPlatform()
        {
            PlatformName = DEFAULT_UPLOAD_PLATFORM;
            DefaultIp = "203.0.113.10";
            DefaultPort = 80;
            IsNeedUserNameAndPsw = true;
            IsNeedUserData = true;
            Introduce = "用户数据是指平台上的项目名";
            IsEnableSelectFormat = false;
            DefaultOrglDFormat = OperationBLL.SaveAs.OrglDataSaveToJson.NAME;
            DefaultResultDFormat = OperationBLL.SaveAs.ResultDataSaveToJson.NAME;
        }

        /// <summary>
        /// 获取构造URL的方式
        /// </summary>
        /// <param name="SendFileParam"></param>
        /// <returns></returns>
        protected override string GetUrl(UrlParma SendFileParam)
        {
            // xmname takes UserData when it is set, and the project name otherwise. resultMethod
            // is always 0, and uploadmode comes from Uploadmode, which is 0 unless it is changed.
            var url = $"http://{SendFileParam.Server}:{SendFileParam.Port}/数据文件上传接口/FileUploadAPI.ashx?name={SendFileParam.UserName}" +
                $"&pass={SendFileParam.PassWord}&xmname={(string.IsNullOrEmpty(SendFileParam.UserData) ? SendFileParam.ProjectName : SendFileParam.UserData)}&fileType={SendFileParam.FileType}&resultMethod=0&uploadmode={SendFileParam.Uploadmode}";

            return url;
        }
    }

    /// <summary>
    /// 基于Http通讯的上传平台
    /// </summary>
    public abstract class BaseUpLoadToHttpPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// 构造Http请求的参数
        /// </summary>
        UrlParma Parmeter;

        /// <summary>
        /// 获取构造URL的方式
        /// </summary>
        /// <param name="SendFileParam"></param>
        /// <returns></returns>
        protected abstract string GetUrl(UrlParma SendFileParam);

        public BaseUpLoadToHttpPlatform() { }

        /// <summary>
        /// 上传到平台
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        public override async Task<CommonExecuteResult<string>> UpLoadToPlatform(UpLoadDataCollection DataCollection)
        {
            // SendOrglD and SendResultD read and change Parmeter, so they rely on this method
            // having built it first on the same instance. CycInfos must hold at least one entry,
            // because its first item supplies the instrument id.
            Parmeter = new UrlParma()
            {
                ProjectName = DataCollection.TMOSProject.ProjectName,
                FileType = TMOSFileType.OriginalData,
                Server = Server,
                Port = Port,
                UserName = UserName,
                PassWord = PassWord,
                UserData = UserData,
                IntrumentId = DataCollection.CycInfos[0].InstrumentId,
            };
            if (string.IsNullOrEmpty(Parmeter.ProjectName))
            {
                Parmeter.ProjectName = DataCollection.TMOSProject.ProjectName;
            }


            // The base flow does the filtering, the auditing and both sends, which fill in
            // TempFile and FileType on Parmeter.
            return await base.UpLoadToPlatform(DataCollection);
        }


        /// <summary>
        /// 上传指定参数的文件
        /// </summary>
        /// <param name="SendFileParam"></param>
        /// <param name="headers"></param>
        /// <returns></returns>
        public virtual async Task<CommonExecuteResult<string>> SendFile(UrlParma SendFileParam, Dictionary<string, string> headers = null)
        {
            CommonExecuteResult<string> result = new CommonExecuteResult<string>();

            // A missing temp file fails before any request is made.
            if (!File.Exists(SendFileParam.TempFile))
            {
                result.InnerException = new Exception("没有可发送的数据文件：" + SendFileParam.TempFile);
                return result;
            }

            var url = GetUrl(SendFileParam);

            string stateCode = "";
            using (WebClientEx webClient = new WebClientEx())
            {
                try
                {
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            // A header that already exists is overwritten rather than added a
                            // second time.
                            if (webClient.Headers.AllKeys.Contains(header.Key))
                            {
                                webClient.Headers[header.Key] = header.Value;
                            }
                            else
                            {
                                webClient.Headers.Add(header.Key, header.Value);
                            }
                        }
                    }

                    // The blocking upload runs on a pool thread, and any exception it throws
                    // becomes the result's exception.
                    var bytes = await Task.Run(() =>
                    {
                        return webClient.UploadFile(url, SendFileParam.TempFile);
                    });

                    // The whole response body is taken as UTF-8 text and later parsed as a single
                    // integer.
                    stateCode = Encoding.UTF8.GetString(bytes);
                }
                catch (Exception ex)
                {
                    result.InnerException = ex;
                    return result;
                }
            }

            // A reply that does not parse as an integer leaves IsSuccess false with no exception.
            // Content is not set on any path of this method.
            if (int.TryParse(stateCode, out var code))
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
                    // Any integer not listed above, such as 0 or 1, counts as success.
                    default:
                        //正确
                        result.IsSuccess = true;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// 获取发送原始数据时的头
        /// </summary>
        /// <param name="SendFileParam"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, string> GetOrglDHeaders(UrlParma SendFileParam)
        {
            // Hook for subclasses. The base sends no extra headers for either kind of data.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// 获取发送结果数据时的头
        /// </summary>
        /// <param name="SendFileParam"></param>
        /// <returns></returns>
        protected virtual Dictionary<string, string> GetResultDHeaders(UrlParma SendFileParam)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// 发送结果数据
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            CommonExecuteResult<string> re = await SaveResultTempFile(DataCollection);

            if (!re.IsSuccess)
                return re;

            // Overwrites the path and type on the shared Parmeter, and both stay there after the
            // send.
            Parmeter.TempFile = re.Content;
            Parmeter.FileType = TMOSFileType.CycData;
            var result = await SendFile(Parmeter, GetResultDHeaders(Parmeter));

            // 删除临时文件
            try
            {
                // The temp file is removed whatever SendFile returned, and errors during the
                // delete are ignored.
                File.Delete(Parmeter.TempFile);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// 发送原始数据
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            // Mirrors SendResultD, but uses the observation exporter and the OriginalData file
            // type.
            CommonExecuteResult<string> re = await SaveOrglTempFile(DataCollection);

            if (!re.IsSuccess)
                return re;

            Parmeter.TempFile = re.Content;
            Parmeter.FileType = TMOSFileType.OriginalData;
            var result = await SendFile(Parmeter, GetOrglDHeaders(Parmeter));

            // 删除临时文件
            try
            {
                File.Delete(Parmeter.TempFile);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// 用户数据没有限制
        /// </summary>
        /// <param name="UserData"></param>
        /// <returns></returns>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            // Any user data string passes, including null or empty, because the value is not
            // examined.
            return CommonExecuteResult.Success;
        }
    }
}

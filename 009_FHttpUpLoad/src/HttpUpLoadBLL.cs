/*
 * Basic HTTP upload platform built on BaseUpLoadToHttpPlatform. It only sets which settings the
 * user must supply and the default JSON save formats, and picks the target address per file type.
 * The file sending itself comes from the base class; PlugIn uses this class directly and
 * PrideViaPlatForm derives from it.
 */
using QuariLor;
using System.Net.Http;
using System.Net.Http.Headers;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// 基本http上传业务逻辑
    /// </summary>
    public class HttpUpLoadBLL : BaseUpLoadToHttpPlatform
    {
        public HttpUpLoadBLL():base()
        {
            this.PlatformName = "HTTP上传";

            this.IsNeedUrl = true;
            this.IsNeedInputHost = false;
            this.IsNeedUserData = false;

            this.IsNeedUserNameAndPsw = false;
            this.Introduce = "返回：\r\n"+
                "0 上传成功; -1 用户名或密码错误;\r\n"+
                "-2 项目没有登记; -3 文件与任务不对应;\r\n"+
                "-4 文件数据格式有误; -5 服务器繁忙;";

            this.IsEnableSelectFormat = true;

            this.DefaultOrglDFormat = OrglDataSaveToJson.NAME;
            this.DefaultResultDFormat = ResultDataSaveToJson.NAME;
        }

        /// <summary>
        /// Any user data string is accepted, matching IsNeedUserData being false.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            return CommonExecuteResult.Success;
        }


        /// <summary>
        /// Original data and any unlisted file type go to Url; cycle data goes to CycDataUrl, or to
        /// Url when CycDataUrl is null or empty.
        /// </summary>
        protected override string GetUrl(UrlParma SendFileParam)
        {
            if (SendFileParam.FileType == TMOSFileType.OriginalData)
            {
                return this.Url;
            }
            else if (SendFileParam.FileType == TMOSFileType.CycData)
            {
                if (string.IsNullOrEmpty(this.CycDataUrl))
                {
                    return this.Url;
                }
                else
                {
                    return this.CycDataUrl;
                }
            }

            return this.Url;
        }
    }
}

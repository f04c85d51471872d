/*
 * FTP upload platform. For each kind of collected data it first saves a temporary file through the
 * base class, then pushes that file to the configured FTP address with the stored user name and
 * password. Original data goes to Url; cycle data goes to CycDataUrl when that is set and
 * otherwise to Url. The temporary file is removed after the transfer attempt, whatever its
 * outcome.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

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
    /// FTP上传业务逻辑
    /// </summary>
    public class FtpUpLoadBLL:BaseUpLoadPlatFormOperator,IUpLoadToPlatform
    {
        /// <summary>
        /// These flags tell the settings UI what to ask for: a URL and credentials, but no host or
        /// user data. They also offer a selectable save format, which defaults to the JSON savers
        /// for both data kinds.
        /// </summary>
        public FtpUpLoadBLL():base()
        {
            this.PlatformName = "Ftp上传";

            this.IsNeedUrl = true;
            this.IsNeedInputHost = false;
            this.IsNeedUserData = false;

            this.IsNeedUserNameAndPsw = true;
            this.Introduce = "Url例子: ftp://127.0.0.1:4998/eph/";

            this.IsEnableSelectFormat = true;

            this.DefaultOrglDFormat = OrglDataSaveToJson.NAME;
            this.DefaultResultDFormat = ResultDataSaveToJson.NAME;
        }

        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection)
        {
            // re.Content holds the temp file path used by SendFile; a failed save is returned as
            // it is and nothing is sent.
            var re = await this.SaveOrglTempFile(dataCollection);
            if(!re.IsSuccess)
            {
                return re;
            }
            return SendFile(GetUrl(TMOSFileType.OriginalData), re.Content);
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
        {
            var re = await this.SaveResultTempFile(dataCollection);
            if (!re.IsSuccess)
            {
                return re;
            }
            return SendFile(GetUrl(TMOSFileType.CycData), re.Content);
        }

        /// <summary>
        /// Cycle data falls back to Url when CycDataUrl is null or empty; every other file type
        /// uses Url.
        /// </summary>
        protected string GetUrl(TMOSFileType FileType)
        {
            if(FileType == TMOSFileType.OriginalData)
            {
                return this.Url;
            }
            else if(FileType == TMOSFileType.CycData)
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

        private CommonExecuteResult<string> SendFile(string url, string tempFile)
        {
            string uri = url.Replace("ftp://", "");
            if(uri.LastIndexOf("/") == (uri.Length-1))
            {
                uri = uri.Remove(uri.Length-1,1);
            }
            CommonExecuteResult<string> result = new CommonExecuteResult<string>();
            var r = FtpHelper.FTPUploadFile(uri, this.UserName, this.PassWord, tempFile);//发送文件到ftp
            try
            {
                // Deletion errors are swallowed so they cannot replace the upload outcome.
                System.IO.File.Delete(tempFile);
            }
            catch
            {

            }
            if (r.IsSuccess)
            {
                result.IsSuccess = true;
            }
            else
            {
                // The helper's exception becomes the failure reason; a success carries no content.
                result.InnerException = r.InnerException;
            }
            return result;

        }
    }
}

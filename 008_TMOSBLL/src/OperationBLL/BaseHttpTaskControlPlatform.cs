/*
 * Fetches a task's control data from an HTTP server. It POSTs an empty body to a URL and returns
 * the response bytes in a result object, so failures come back in the result rather than being
 * thrown.
 */
using QuariLor;
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TcpSocket;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class BaseHttpTaskControlPlatform : BaseTaskControlPlatform, IGetBytes
    {
        public BaseHttpTaskControlPlatform()
        {
            PlatformName = "Http任务控制器";
            Introduce = "通过访问Http服务器，获取控制指令";
            IsNeedUrl = true;
            IsNeedInputHost = false;
        }

        /// <summary>
        /// The response body becomes Content. Any exception, such as a network error or an HTTP
        /// error status, is stored in InnerException, and IsSuccess is left unset in that case.
        /// </summary>
        public async Task<CommonExecuteResult<byte[]>> GetBytes()
        {
            CommonExecuteResult<byte[]> res = new CommonExecuteResult<byte[]>();
            string url = this.GetUrl();
            using (WebClientEx webClient = new WebClientEx())
            {
                try
                {
                    res.Content = await webClient.UploadDataTaskAsync(url, "POST", new byte[0]);
                    res.IsSuccess = true;
                    return res;
                }
                catch (Exception ex)
                {
                    res.InnerException = ex;
                    return res;
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to build the request URL; by default the configured Url is
        /// used as it is.
        /// </summary>
        protected virtual string GetUrl()
        {
            return Url;
        }

        /// <summary>
        /// Every user data string is accepted.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            return CommonExecuteResult.Success;
        }
    }
}

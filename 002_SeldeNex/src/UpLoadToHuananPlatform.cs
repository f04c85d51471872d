/*
 * TCP uploader that turns a DataCollection into the same text the txt exporters write and sends it
 * through BaseTcpUpLoad. The constructor fixes the platform name and default endpoint. It also
 * records that no login, user data or format choice is needed, and sets both formats to
 * ResultDataSaveToTxt.NAME.
 */
using QuariLor;
using System;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;

namespace SeldeNex
{
    /// <summary>
    /// 平台上传服务
    /// </summary>
    public class UpLoadToHuananPlatform : BaseTcpUpLoad, IUpLoadToPlatform
    {
        public bool ShutDownSendAfterSend = true;

        public UpLoadToHuananPlatform()
        {
            PlatformName = "示例甲方";
            DefaultIp = "203.0.113.10";
            DefaultPort = 8091;
            IsNeedUserNameAndPsw = false;
            IsNeedUserData = false;
            IsEnableSelectFormat = false;
            DefaultOrglDFormat = ResultDataSaveToTxt.NAME;
            DefaultResultDFormat = ResultDataSaveToTxt.NAME;
        }


        protected async Task<CommonExecuteResult<string>> WriteData(string sb)
        {
            var str = sb.ToString();
            // Text is encoded as UTF-16 little-endian (Encoding.Unicode), the same encoding
            // OrgldSaveToTxt uses for its file output.
            byte[] Content = Encoding.Unicode.GetBytes(str);
            return await WriteData(Content);
        }

        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            var str = OrgldSaveToTxt.SaveString(DataCollection);
            return await WriteData(str);
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            var str = ResultDataSaveToTxt.SaveString(DataCollection);
            return await WriteData(str);
        }

    }
}

/*
 * Uploads results to a TCP platform as a series of binary frames. SendResultD first has the base
 * class save the results to a temporary file in the Hunan format, whose formatter receives the
 * station code through SetUserData. The file is read back as text, each non-empty line is treated
 * as one hex-encoded frame and written in turn, and the last non-empty reply is returned as spaced
 * hex.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using QuariLor;
using AlveTix;
using TMOS_BLL.OperationBLL.SaveAs;

namespace FTcpUpLoad
{
    /// <summary>
    /// 湖南长沙平台上传功能
    /// </summary>
    public class HunanUpLoadBLL : BaseTcpUpLoad
    {

        /// <summary>
        /// UserData starts with a ten-digit default, and Introduce tells the user to enter their
        /// own station code there.
        /// </summary>
        public HunanUpLoadBLL()
        {
            PlatformName = "湖南长沙";
            IsNeedUserNameAndPsw = false;
            IsNeedInputHost = true;
            IsNeedUrl = false;

            IsEnableSelectFormat = false;
            DefaultResultDFormat = ResultDataSaveToHunanFormat.NAME;

            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;

            IsNeedUserData = true;
            UserData = "1281646591";
            Introduce = "用户数据填写测站编码，为10位数字";
        }


        /// <summary>
        /// 发送结果T文件
        /// </summary>
        /// <param name="DataCollection"></param>
        /// <returns></returns>
        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            CommonExecuteResult<string> saveRes = await SaveResultTempFile(DataCollection);
            if (!saveRes.IsSuccess) { return saveRes; }

            string text;
            string msg;
            if (!FileHelper.ReadString(saveRes.Content, out text, out msg))
            {
                saveRes.InnerException = new Exception("读取字节错误：" + msg);
                return saveRes;
            }

            // Both CR and LF split lines and empty entries are dropped, so CRLF endings or blank
            // lines never produce empty frames.
            string[] arr = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            CommonExecuteResult < byte[] > resAll = new CommonExecuteResult<byte[]>();

            // Frames are sent one at a time in file order; a failed frame does not stop the loop.
            foreach (var bytesStr in arr)
            {
                byte[] bytes = ByteHelper.HexStringToBytes(bytesStr);
                CommonExecuteResult <byte[]> frameRes = await writeData(bytes);
                // resAll follows the latest successful frame result, and any non-empty reply
                // overwrites its Content, so a later empty reply keeps the earlier bytes.
                if (frameRes.IsSuccess) resAll = frameRes;
                if (frameRes.Content != null && frameRes.Content.Length != 0) resAll.Content = frameRes.Content;
            }

           // Reply bytes become uppercase two-digit hex joined by spaces, e.g. bytes 0x01 and 0xAB
           // give "01 AB"; no reply content gives an empty string.
           return new CommonExecuteResult<string> { IsSuccess = resAll.IsSuccess, InnerException = resAll.InnerException, Content = resAll.Content == null ? string.Empty : string.Join(" ", resAll.Content.Select(t => t.ToString("X2"))) };
        }

        /// <summary>
        /// Hands the station code held in UserData to the result formatter.
        /// </summary>
        protected override void SetUserData(IPlatFromResultDSaveAs platFromResultDSaveAs)
        {
            platFromResultDSaveAs.UserData = UserData;
        }
    }
}

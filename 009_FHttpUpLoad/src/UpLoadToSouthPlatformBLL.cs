/*
 * Uploads one chosen file to the platform by hand. Initial must be called first: it opens the
 * settings file 服务信息.ini in the program directory, sets the platform's default address and port,
 * and overrides them with the saved values if the SouthPlatform section exists. Send writes the
 * current address, login and user data back to that section, then sends the file and waits for the
 * result.
 */
using AlveTix;
using QuariLor;
using System;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// 手动把数据文件上传到南方平台（Frm_UpLoadToSouthPlatFrom 使用）
    /// </summary>
    public class UpLoadToSouthPlatformBLL
    {
        /// <summary>
        /// HTTP服务配置文件
        /// </summary>
        protected INIHelper iniHelper;
        /// <summary>
        /// 配置节名
        /// </summary>
        protected string section = "SouthPlatform";

        /// <summary>
        /// 上传所用的平台
        /// </summary>
        public UpLoadToSouthPlatform Platform { get; } = new UpLoadToSouthPlatform();

        /// <summary>
        /// 待上传的文件
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public TMOSFileType FileType { get; set; } = TMOSFileType.OriginalData;

        /// <summary>
        /// 加载之前保存的平台地址、用户名、密码和项目名
        /// </summary>
        public void Initial()
        {
            // The path is fixed to the application base directory, not the current working
            // directory.
            iniHelper = new INIHelper()
            {
                IniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "服务信息.ini")
            };
            Platform.Server = Platform.DefaultIp;
            Platform.Port = Platform.DefaultPort;
            if (iniHelper.ReadSections().Contains(section))
            {
                Platform.Server = iniHelper.IniReadValue(section, "Server");
                // A missing or non-numeric port keeps the default port set just above; the other
                // values are taken exactly as read.
                if (int.TryParse(iniHelper.IniReadValue(section, "Port"), out int port))
                {
                    Platform.Port = port;
                }
                Platform.UserName = iniHelper.IniReadValue(section, "UserName");
                Platform.PassWord = iniHelper.IniReadValue(section, "PassWord");
                Platform.UserData = iniHelper.IniReadValue(section, "UserData");
            }
        }

        /// <summary>
        /// 上传文件，Initial 必须先运行
        /// </summary>
        public CommonExecuteResult<string> Send()
        {
            // Settings are saved before sending, so they are kept even when the upload fails. If
            // Initial was never called, iniHelper is null and this line throws.
            iniHelper.IniWriteValue(section, "Server", Platform.Server);
            iniHelper.IniWriteValue(section, "Port", Platform.Port.ToString());
            iniHelper.IniWriteValue(section, "UserName", Platform.UserName);
            iniHelper.IniWriteValue(section, "PassWord", Platform.PassWord);
            iniHelper.IniWriteValue(section, "UserData", Platform.UserData);

            UrlParma par = new UrlParma()
            {
                TempFile = FileName,
                FileType = FileType,
                Server = Platform.Server,
                Port = Platform.Port,
                UserName = Platform.UserName,
                PassWord = Platform.PassWord,
                UserData = Platform.UserData,
            };
            // Blocks the calling thread until the upload task completes, then returns its result.
            return Platform.SendFile(par).Result;
        }
    }
}

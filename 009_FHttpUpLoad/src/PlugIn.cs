/*
 * Upload plugin entry point. Initial loads the last used URL from an INI file in the application
 * folder, and Do shows the upload dialog. Upload, called from that dialog, saves the current URL
 * back to the INI file and sends the chosen file through a new HttpUpLoadBLL. Initial must run
 * before Upload, because iniHelper is created only there.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Forms;
using QuariLor;
using AlveTix;
using TMOS_BLL.UpLoadToPlatFrom;

namespace FHttpUpLoad
{
    /// <summary>
    /// 上传插件
    /// </summary>
    public class PlugIn:IPlugIn
    {

        /// <summary>
        /// HTTP服务配置文件
        /// </summary>
        protected INIHelper iniHelper;
        /// <summary>
        /// 配置节名
        /// </summary>
        protected string section = "HttpUrl";
        public string Name
        {
            get
            {
                return "Http上传";
            }
        }

        public bool Do()
        {
            Frm_UpLoad upLoad = new Frm_UpLoad(this);
            // ShowDialog blocks until the dialog closes; Do returns true whatever the dialog
            // result was.
            upLoad.ShowDialog();
            return true;
        }

        /// <summary>
        /// 配置Url
        /// </summary>
        private string url = string.Empty;

       

        
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }


        /// <summary>
        /// TMOS 插件初始化方法
        /// </summary>
        public void Initial()
        {
            iniHelper = new INIHelper()
            {
                IniPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "服务信息.ini")
            };
            
            //加载之前的设置项
            var sections = iniHelper.ReadSections();
            // The URL is read only when the section already exists, so on a first run Url stays
            // empty.
            if (sections.Contains(section))
            {
                Url = iniHelper.IniReadValue(section, "Url");
            }
        }

        public async Task<CommonExecuteResult<string>> Upload(string fileName)
        {
            //存储设置项
            iniHelper.IniWriteValue(section, "Url", this.Url);

            // The URL is written before sending, so it is kept even when the upload fails.
            HttpUpLoadBLL http = new HttpUpLoadBLL();
            http.Url = this.Url;
            // The user's chosen file is passed as TempFile; no other send parameters are filled
            // in.
            UrlParma par = new UrlParma() { TempFile = fileName};
            return await http.SendFile( par);
        }
    }
}

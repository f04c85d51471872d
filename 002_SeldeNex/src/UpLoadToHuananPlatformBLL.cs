/*
 * Plugin that sends a chosen file to the platform over TCP and reports progress through
 * MsgBroadCastEvent. Initial must run first, because it creates the INI helper and loads the saved
 * server and port. Do then opens Frm_Send, whose upload button calls Send. Send saves or clears
 * the settings, reads the file and queues the upload on the thread pool.
 */
using QuariLor;
using AlveTix;
using System;
using System.Linq;
using System.Windows.Forms;
using TMOS_BLL.UpLoadToPlatFrom;
using System.IO;
using System.Threading;
using TMOS_BLL.OperationBLL;

namespace SeldeNex
{
    public class UpLoadToHuananPlatformBLL : BaseUpLoadPlugIn<UpLoadToHuananPlatform>, IPlugIn
    {
        protected INIHelper iniHelper;
        private string fileName;

        public string FileName
        {
            get
            {
                return fileName;
            }

            set { fileName = value; }
        }


        /// <summary>
        /// Raised with a user-facing message for validation errors, read errors and the final
        /// upload outcome; the dialogs use it to show the text and re-enable their button.
        /// </summary>
        public event Action<string, object> MsgBroadCastEvent;
        protected void risMsgBroadCastEvent(string msg)
        {
            if (MsgBroadCastEvent != null)
            {
                MsgBroadCastEvent(msg, this);
            }
        }
        /// <summary>
        /// INI section name; the subclass overrides it so each plugin keeps its own saved settings.
        /// </summary>
        protected string section = "示例甲方数据发送";


        public UpLoadToHuananPlatformBLL()
        {
        }

        public virtual void Send()
        {
            // When not remembering, the saved values are blanked. The next Initial then reads an
            // empty server, and because an empty port fails int.TryParse, it leaves Port
            // unchanged.
            if (Remenber)
            {
                iniHelper.IniWriteValue(section, "服务器IP", Server);
                iniHelper.IniWriteValue(section, "服务器端口", Port.ToString());
            }
            else
            {
                iniHelper.IniWriteValue(section, "服务器IP", "");
                iniHelper.IniWriteValue(section, "服务器端口", "");
            }
            byte[] Content;
            string err;
            if (string.IsNullOrEmpty(FileName))
            {
                risMsgBroadCastEvent("必须选择一个文件");
            }
            else if (!FileHelper.ReadBytes(FileName, out Content, out err))
            {
                risMsgBroadCastEvent(err);
            }
            else
            {
                // The upload runs off the calling thread, so Send returns at once and the result
                // arrives later via MsgBroadCastEvent.
                ThreadPool.QueueUserWorkItem(async (object o) =>
                 {
                     var re = await upLoadToPlatBLL.WriteData(Content);
                     if (re.IsSuccess)
                     {
                         risMsgBroadCastEvent($"上传成功");
                     }
                     else
                     {
                         risMsgBroadCastEvent($"上传失败，原因：{re.ErrorMessage}\r\n ");
                     }
                 });
            }
        }
        public bool Do()
        {
            Frm_Send frm = new Frm_Send(this);
            frm.ShowDialog();
            return true;
        }

        public void Initial()
        {
            iniHelper = new INIHelper();
            iniHelper.IniPath = Path.Combine(Application.StartupPath, @"服务信息.ini");
            System.Collections.ArrayList sections = iniHelper.ReadSections();
            if (sections.Contains(section))
            {
                Server = iniHelper.IniReadValue(section, "服务器IP");
                string port_str = iniHelper.IniReadValue(section, "服务器端口");
                if (int.TryParse(port_str, out var port))
                {
                    Port = port;
                }
            }
        }

        string IPlugIn.Name { get => base.Name; }
    }


    /// <summary>
    /// 数据上传插件
    /// </summary>
    public class UpLoadToHuananPlatformBLL2 : UpLoadToHuananPlatformBLL
    {
        public UpLoadToHuananPlatformBLL2()
        {
            Name = "示例乙方数据上传";
            section = "示例乙方数据上传";
        }
    }
}

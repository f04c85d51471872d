/*
 * Sets up an HTTP JSON upload platform. The constructor decides which settings the user must
 * supply and sets the default endpoint, user data and display text. GetSetArgsView returns the
 * EldaTor settings view bound to this instance.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Web.Script.Serialization;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using static System.Net.Mime.MediaTypeNames;

namespace FHttpUpLoad.EldaTor
{
    /// <summary>
    /// 自动化监测平台
    /// </summary>
    public class EldaTorPushDataPlatform : HttpJsonUpLoad
    {
        /// <summary>
        /// 设置获得值时的区分值
        /// <para>0:普通监测项目点，1:背景点，2:工作基点</para>
        /// </summary>
        public int GetSetArgsFlag { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public EldaTorPushDataPlatform()
        {
            IsNeedInputHost = false;
            IsNeedUserData = true;
            IsNeedUserNameAndPsw = false;
            IsNeedUrl = true;
            Url = "http://203.0.113.10:8080/Api/PushData";
            // Cycle data goes to the same endpoint as Url.
            CycDataUrl = "http://203.0.113.10:8080/Api/PushData";
            UserData = "ck0078";
            Introduce = "填写设备名称  如果设备无需确定身份，可不填，即服务器url为空";
            PlatformName = "示例科技自动化监测平台";
            IsEnableUpLoadOrglD = false;
            PlatFormBuildDate = new DateTime(2024, 6, 16);
        }

        public override ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            // The user data argument is not read, and each call builds a new view over this
            // platform.
            return new EldaTorPlatformView(this);
        }


    }
}

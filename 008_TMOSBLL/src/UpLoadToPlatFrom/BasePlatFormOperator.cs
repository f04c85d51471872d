/*
 * Describes one upload platform. Subclasses set its fixed traits through protected setters, such
 * as which inputs the user must give and the default formats; the connection values stay
 * user-editable. SetPlatformSetting copies a stored IPlatformSetting onto those values, keeping
 * the current values where the stored text is empty, and chooses the formats. In this base, the
 * virtual members offer no settings view and no user data, and accept any user-data string.
 * GetTestDataCollection builds a small sample data set.
 */
using System;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuariLor;
using System.ComponentModel;
using TMOS_DAL;
using Newtonsoft.Json;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 平台操作基类
    /// </summary>
    public class BasePlatFormOperator
    {

        #region 属性
        /// <summary>
        /// 平台名称
        /// </summary>
        [Description("平台名称")]
        public string PlatformName
        {
            get { return _PlatformName; }
            // Setting PlatformName also overwrites PlatformDisplayName, so a subclass that wants a
            // different display name must set it after PlatformName.
            protected set
            {
                _PlatformName = value;
                PlatformDisplayName = _PlatformName;
            }
        }
        /// <summary>
        /// 平台显示名称
        /// </summary>
        public string PlatformDisplayName { get; protected set; }
        /// <summary>
        /// 平台介绍
        /// </summary>
        [Description("介绍信息")]
        public string Introduce { get; protected set; } = "无需用户数据";
        /// <summary>
        /// 默认原始数据格式
        /// </summary>
        [Description("默认原始数据格式")]
        public string DefaultOrglDFormat { get; protected set; }
        /// <summary>
        /// 默认结果数据格式
        /// </summary>
        [Description("默认结果数据格式")]
        public string DefaultResultDFormat { get; protected set; }
        /// <summary>
        /// 是否允许格式选择，如果否，那么默认格式就是指定格式
        /// </summary>
        [Description("是否需要选择格式")]
        public bool IsEnableSelectFormat { get; protected set; } = false;

        /// <summary>
        /// 是否需要填写主机地址和端口
        /// </summary>
        [Description("是否需要输入IP和端口")]
        public bool IsNeedInputHost { get; protected set; } = true;

        /// <summary>
        /// 是否需要使用账号密码登录
        /// </summary>
        [Description("是否需要输入账号和秘密")]
        public bool IsNeedUserNameAndPsw { get; protected set; } = true;

        /// <summary>
        /// 是否需要用户数据
        /// </summary>
        [Description("是否需要用户数据")]
        public bool IsNeedUserData { get; protected set; } = false;

        /// <summary>
        /// 默认IP
        /// </summary>
        [Description("默认平台IP")]
        public string DefaultIp { get; protected set; } = "";

        /// <summary>
        /// 默认端口
        /// </summary>
        [Description("默认平台端口")]
        public int DefaultPort { get; protected set; } = 80;

        /// <summary>
        /// 是否需要填写基础的Url
        /// </summary>
        [Description("是否需要输入URL")]
        public bool IsNeedUrl { get; protected set; } = false;

        /// <summary>
        /// 原始数据的Url
        /// </summary>
        [Description("原始数据URL")]
        public string Url { get; set; } = string.Empty;

        /// <summary>
        /// 作为服务器IP
        /// </summary>
        [Description("服务器IP")]
        public string Server { get; set; } = "127.0.0.1";

        /// <summary>
        /// 作为服务器时的端口
        /// </summary>
        [Description("服务器端口")]
        public int Port { get; set; } = 80;

        /// <summary>
        /// 用户名
        /// </summary>
        [Description("用户名")]
        public string UserName { get; set; } = string.Empty;
        /// <summary>
        /// 密码
        /// </summary>
        [Description("密码")]
        public string PassWord { get; set; } = string.Empty;
        /// <summary>
        /// 用户数据
        /// </summary>
        [Description("用户数据")]
        public string UserData { get; set; } = string.Empty;

        /// <summary>
        /// 发送格式，有些平台格式是固定的，不能设置
        /// </summary>
        [Description("发送格式，有些平台格式是固定的，不能设置")]
        public string OrglDFormat { get; protected set; } = string.Empty;

        /// <summary>
        /// 结果数据格式
        /// </summary>
        [Description("结果数据格式")]
        public string ResultDFormat { get; protected set; } = string.Empty;


        /// <summary>
        /// Backs PlatformName; until a subclass sets it, PlatformName reads empty while
        /// PlatformDisplayName is still unset.
        /// </summary>
        private string _PlatformName = "";


        /// <summary>
        /// 平差数据URL，如果为空，那么使用原始数据URL
        /// </summary>
        [Description("平差数据URL，如果为空，那么使用原始数据URL")]
        public string CycDataUrl { get; set; } = string.Empty;

        /// <summary>
        /// 平台的构建时间，平台所有者不应该手动设置
        /// </summary>
        public DateTime PlatFormBuildDate { get; set; } = DateTime.MinValue;
        #endregion
        /// <summary>
        /// 设置平台的配置
        /// </summary>
        /// <param name="PlatformInfo"></param>
        protected void SetPlatformSetting(IPlatformSetting PlatformInfo)
        {
            // User name, password, IP, URL and cycle-data URL replace the current values only when
            // the stored text is non-empty, so an empty field keeps the earlier value; e.g. an
            // empty Ip leaves Server at 127.0.0.1.
            if (!string.IsNullOrEmpty(PlatformInfo.UserName))
            {
                this.UserName = PlatformInfo.UserName;
            }
            if (!string.IsNullOrEmpty(PlatformInfo.PassWord))
            {
                this.PassWord = PlatformInfo.PassWord;
            }

            if (!string.IsNullOrEmpty(PlatformInfo.Ip))
            {
                Server = PlatformInfo.Ip;
            }


            // Port and UserData are always copied, even when the stored port is 0 or the user data
            // is empty.
            Port = PlatformInfo.Port;

            this.UserData = PlatformInfo.UserData;
            if (!string.IsNullOrEmpty(PlatformInfo.Url))
            {
                Url = PlatformInfo.Url;
            }
            if (!string.IsNullOrEmpty(PlatformInfo.CycDataUrl))
            {
                CycDataUrl = PlatformInfo.CycDataUrl;
            }

            // With format selection allowed, a stored format wins and an empty one falls back to
            // the default; without it, stored formats are ignored. E.g. a stored empty format with
            // default X gives X either way.
            if (this.IsEnableSelectFormat)
            {
                OrglDFormat = string.IsNullOrEmpty(PlatformInfo.OrglDFormat) ? this.DefaultOrglDFormat : PlatformInfo.OrglDFormat;
                this.ResultDFormat = string.IsNullOrEmpty(PlatformInfo.ResultDFormat) ? this.DefaultResultDFormat : PlatformInfo.ResultDFormat;
            }
            else
            {
                OrglDFormat = this.DefaultOrglDFormat;
                this.ResultDFormat = this.DefaultResultDFormat;
            }

        }


        /// <summary>
        /// 获取基于当前选择和构建的用户数据的可视化界面
        /// </summary>
        /// <param name="userDataBase64String"></param>
        /// <returns></returns>
        public virtual ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            // The base offers no settings view, so callers get null.
            return null;
        }

        /// <summary>
        /// 获取基于当前选择构建的用户数据的base64字符串
        /// </summary>
        /// <returns></returns>
        public virtual string GetBase64UserData()
        {
            // The base builds no user data and returns null.
            return null;
        }


        /// <summary>
        /// 判断是否可用
        /// </summary>
        /// <param name="UserData"></param>
        /// <returns></returns>
        public virtual CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {

            // The base accepts any user-data string, including an empty one.
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 获取测试数据
        /// </summary>
        /// <returns></returns>
        public static DataCollection GetTestDataCollection()
        {
            // Builds a test task with two cycle records, P1 and P2, whose accumulated changes are
            // twice this cycle's, e.g. P1 has This 1,2,3 and Ac 2,4,6; both records carry the
            // current time.
            DataCollection dc = new DataCollection();
            dc.Task= new TMOSTask() { TaskName = "测试" };
            dc.Cycs.Add(new Cyc() { POINT_NAME = "P1" ,ID=100,This_dN=1,This_dE=2,This_dZ=3,Ac_dN=2,Ac_dE=4,Ac_dZ=6,dAvgHar=90,dAvgVar=91,dAvgSD=92,Time=DateTime.Now});
            dc.Cycs.Add(new Cyc() { POINT_NAME = "P2",ID=101, This_dN = 3, This_dE = 2, This_dZ = 1, Ac_dN = 6, Ac_dE = 4, Ac_dZ = 2, dAvgHar = 91, dAvgVar = 90, dAvgSD = 93,Time=DateTime.Now });

            return dc;
        }

    }
}

using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 通讯参数内容
    /// </summary>
    [Description("用于网络通讯的一般的参数")]
    public interface IPlatformSetting
    {
        /// <summary>
        /// ip
        /// </summary>
        string Ip { get;  }

        /// <summary>
        /// port
        /// </summary>
        int Port { get;}

        /// <summary>
        /// Login credentials are handled as plain strings in this interface.
        /// </summary>
        string UserName { get; set; }

        string PassWord { get; set; }


        /// <summary>
        /// Free-form extra settings whose meaning depends on the platform.
        /// </summary>
        string UserData { get; set; }


        
        /// <summary>
        /// 原始数据URL
        /// </summary>
        [Description("原始数据URL")]
        string Url { get; set; }

        /// <summary>
        /// 结果数据URL
        /// </summary>
        [Description("结果数据URL")]
        string CycDataUrl { get; set; }

        /// <summary>
        /// 发送格式，有些平台要固定格式，不用
        /// </summary>
        [Description("发送格式，有些平台要固定格式，不用")]
        string OrglDFormat { get; set; }

        /// <summary>
        /// 发送格式，有些平台要固定格式，不用
        /// </summary>
        [Description("发送格式，有些平台要固定格式，不用")]
        string ResultDFormat { get; set; }
    }

    
}

/*
 * Describes an upload/download platform to the settings screens: default host, display names,
 * which inputs are needed (URL, host, user data, credentials, format), and a validator for user
 * data. IPlatForm adds a description built from a platform setting.
 */
using System.ComponentModel;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// 最基础的接口
    /// </summary>
    public interface IBasePlatFrom
    {
        [Description("默认平台IP")]
        string DefaultIp { get; }

        [Description("默认平台端口")]
        int DefaultPort { get; }

        [Description("介绍信息，比如用户数据应该填什么")]
        string Introduce { get; }

        [Description("平台名称")]
        string PlatformName { get; }

        string PlatformDisplayName { get; }

        [Description(" 是否需要输入URL")]
        bool IsNeedUrl { get; }

        [Description("原始数据URL")]
        string Url { get; }

        /// <summary>
        /// Read-only here. The validator below takes the candidate string as a parameter and does
        /// not read this property.
        /// </summary>
        [Description(" 专用用户数据")]
        string UserData { get; }

        [Description("是否需要输入IP和端口")]
        bool IsNeedInputHost { get; }

        [Description("是否需要用户数据")]
        bool IsNeedUserData { get; }

        /// <summary>
        /// Returns a CommonExecuteResult rather than a bool, so a rejected string can carry its
        /// reason back to the caller.
        /// </summary>
        [Description(" 用户配置的用户数据格式是否正确")]
        CommonExecuteResult IsUserDataStringCorrect(string UserData);

        [Description("是否需要输入账号和秘密")]
        bool IsNeedUserNameAndPsw { get; }

        [Description("是否需要选择格式")]
        bool IsEnableSelectFormat { get; }
    }

    [Description("具体的平台接口，实现上传/下载的功能")]
    public interface IPlatForm: IBasePlatFrom
    {
        [Description("结合设置，获取简单的描述信息")]
        string GetDescription(IPlatformSetting PlatformInfo);
    }
}

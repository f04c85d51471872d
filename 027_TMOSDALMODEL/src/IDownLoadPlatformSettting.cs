namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 下载平台设置
    /// </summary>
    public interface IDownLoadPlatformSettting: IPlatformSetting
    {
        /// <summary>
        /// 设置下载的本机IP
        /// </summary>
        string LocalIp { get; }

        /// <summary>
        /// 监听本机的端口
        /// </summary>
        int LocalPort { get;  }
    }
}

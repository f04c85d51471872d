namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 上传平台设置
    /// </summary>
    public interface IUpLoadPlatformSetting : IPlatformSetting
    {
        /// <summary>
        /// 是否上传原始数据
        /// </summary>
        bool IsUpLoadOriginalData { get; }

        /// <summary>
        /// 是否上传计算结果
        /// </summary>
        bool IsUpLoadResltData { get; }

        /// <summary>
        /// 是否上传按照点组来
        /// </summary>
        bool IsUpLoadAccordingToTeam { get; set; }

        /// <summary>
        /// 点组Id
        /// </summary>
        long TeamId { get; set; }
    }
}

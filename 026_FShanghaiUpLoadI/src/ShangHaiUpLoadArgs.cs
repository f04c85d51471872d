/*
 * Holds the settings one user gives for uploading to the Shanghai platform: account credentials,
 * category codes, and two alarm levels, one that keeps points from being uploaded and one that
 * triggers warning emails.
 */
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    /// <summary>
    /// 上海平台的用户参数，保存为base64字符串的用户数据
    /// </summary>
    public class ShangHaiUpLoadArgs
    {
        /// <summary>
        /// 项目编号
        /// </summary>
        public string PjName { get; set; }
        /// <summary>
        /// AppId and AppKey have no default, so they stay null until they are set.
        /// </summary>
        public string AppId { get; set; }
        public string AppKey { get; set; }
        /// <summary>
        /// 获取Tocken的公钥
        /// </summary>
        public string TockenPublicKey { get; set; }

        /// <summary>
        /// The three category codes start at 1, 99 and 99 when an instance is created, and keep
        /// those values unless they are set.
        /// </summary>
        public int mainCatagory { get; set; } = 1;
        public int subCatagory { get; set; } = 99;
        public int railwayType { get; set; } = 99;

        /// <summary>
        /// 超过此等级预警值的点不上传
        /// </summary>
        public AlarmLeval PointAlarmThreshold { get; set; } = AlarmLeval.First;

        /// <summary>
        /// 是否发送超限警告邮件
        /// </summary>
        public bool IsSendEmail { get; set; }
        /// <summary>
        /// 超过此等级预警值时发送邮件
        /// </summary>
        public AlarmLeval SendEmailAlarmLevel { get; set; } = AlarmLeval.First;
        /// <summary>
        /// 警告邮件的接收地址
        /// </summary>
        public string Email { get; set; }
    }
}

/*
 * Stores a wind-speed reading setting as a row of fmos_WindSpeedProviderInfo. Each row carries a
 * provider name, an instrument ID that defaults to -1, and user data limited to a varchar(1000)
 * column.
 */
using TsControl.Manager.WindSpeedProvider;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 风速数据访问器信息
    /// </summary>
    [FreeSql.DataAnnotations.Table(Name = "fmos_WindSpeedProviderInfo")]
    public class WindSpeedProviderInfo : BaseWindSpeedReadSetting, IDentity
    {
        /// <summary>
        /// The primary key is an identity column, so the database assigns it when the row is
        /// inserted.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }
        /// <summary>
        /// 访问器名称
        /// </summary>
        public string ProviderName { get; set; } = string.Empty;

        /// <summary>
        /// 仪器Id
        /// </summary>
        public long InstrumentId { get; set; } = -1;

        /// <summary>
        /// 用户数据
        /// </summary>
        [FreeSql.DataAnnotations.Column(DbType = "varchar(1000)")]
        public string UserData { get; set; } = string.Empty;
    }
}

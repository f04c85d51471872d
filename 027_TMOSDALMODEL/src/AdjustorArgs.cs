/*
 * FreeSql entity with a database-generated ID, one row per task and named adjustor.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 计算参数：任务的平差器（按名称）保存的用户参数
    /// </summary>
    [Table(Name = "fmos_adjustorargs")]
    public class AdjustorArgs : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public long TaskId { get; set; } = -1;

        public string AdjustorName { get; set; } = string.Empty;

        /// <summary>
        /// Stored as varchar(1000), so longer user data does not fit the column.
        /// </summary>
        [Column(DbType = "varchar(1000)")]
        public string UserData { get; set; } = string.Empty;
    }
}

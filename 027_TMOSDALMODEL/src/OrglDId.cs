using System;
using FreeSql.DataAnnotations;
using FreeSqlEx;

namespace TMOS_DAL.MODEL
{

    /// <summary>
    /// 原始数据
    /// </summary>
    [SimplifiedTableAttribute]
    [Table(Name = "fmos_orgldata")]
    public class OrglDId : IDentity, IOrgldDataInfo, IOrgldId
    {
        /// <summary>
        /// 采集次序
        /// </summary>
        public int CYC { get; set; }
        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 测点ID
        /// </summary>
        public long PointId { get; set; }
        /// <summary>
        /// 测站ID
        /// </summary>
        public long StationId { get; set; }
        /// <summary>
        /// 采集时间
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime SEARCH_TIME { get; set; } = DateTime.Now;

        /// <summary>
        /// Identity primary key; the other columns index the raw data by cycle, task, point and
        /// station.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
    }
}

/*
 * Stores, per cycle and point, the largest 2C, index error, distance and MaxRegZeroDiff
 * differences in the fmos_chquailty table. Each row has an identity ID and is linked to its task,
 * point and station by ids that start at -1.
 */
using FreeSql.DataAnnotations;
using System;

namespace TMOS_DAL.MODEL
{

    [Table(Name = "fmos_chquailty")]
    public class ChDtQlyStc : IDentity
    {
        [Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        public int CYC { get; set; } = 0;
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; } = "";

        /// <summary>
        /// 2C较差的。
        /// </summary>
        public double Max2cDiff { get; set; } = 0;
        /// <summary>
        /// 指标差较差的最大值。
        /// </summary>
        public double MaxIndexErrorDiff { get; set; } = 0;

        /// <summary>
        /// 距离较差的最大值
        /// </summary>
        public double MaxSdDiff { get; set; } = 0;
        /// <summary>
        /// 归零差较差的最大值
        /// </summary>
        public double MaxRegZeroDiff { get; set; } = 0;

        public string StationName { get; set; } = string.Empty;
        /// <summary>
        /// Time defaults to the moment the object is constructed, not to when it is saved.
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; } = DateTime.Now;

        public long TaskId { get; set; } = -1;
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 测站ID
        /// </summary>
        public long StationId { get; set; } = -1;
        public ChDtQlyStc()
        {
        }
    }

}

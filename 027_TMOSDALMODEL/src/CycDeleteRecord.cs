/*
 * Logs the deletion of a cycle for a task in fmos_cycdeleterecord, with a free-text Remark.
 */
using FreeSql.DataAnnotations;
using System;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 周期删除记录
    /// </summary>
    [Table(Name = "fmos_cycdeleterecord")]
    public class CycDeleteRecord : IDentity
    {
        /// <summary>
        /// 自增“主键”
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public int CYC { get; set; } = 0;

        /// <summary>
        /// Time defaults to construction time, so build the record when the deletion happens.
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; } = DateTime.Now;
       
        /// <summary>
        /// 在删除周期的时候会记录周期中的总数据条数和总测站数。
        /// </summary>
        public string Remark { get; set; } = string.Empty;

        public long TaskId { get; set; } = -1;
        public CycDeleteRecord()
        {
        }
    }
}

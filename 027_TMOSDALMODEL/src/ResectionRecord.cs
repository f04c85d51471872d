/*
 * Persists a resection record in fmos_resectionrecord, adding an identity key, a datetime
 * measuring time that defaults to the moment of creation, and the ID of the measured point it
 * matches.
 */
using System;
using TsControlor.Model;
using QuariLor;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_resectionrecord")]
    public class ResectionRecord : BaseResectionRecord, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        [ProAttribute(DisplayName = "测量时间")]
        [Column (DbType ="datetime")]
        public DateTime SEARCH_TIME { get; set; } = DateTime.Now;

        /// <summary>
        /// 该后方交会点是被测量的点中的哪一个
        /// </summary>
        public long PointId { get; set; } = -1;
    }




}

/*
 * FreeSql entity whose identity key ID is generated by the database. TaskId and PointId default to
 * -1 and the N, E and Z offsets to 0 until set. A point is held both by name and by id.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 累积变化量附加常数：从FromCyc周期起，点的累积变化量加上的常数（整体平差附合坐标）
    /// </summary>
    [Table(Name = "fmos_accvarappendconst")]
    public class AccVarAppendConst : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public long TaskId { get; set; } = -1;

        /// <summary>
        /// 起始周期
        /// </summary>
        public int FromCyc { get; set; } = 0;

        public string POINT_NAME { get; set; } = string.Empty;

        public long PointId { get; set; } = -1;

        public double AccdNAppend { get; set; } = 0;

        public double AccdEAppend { get; set; } = 0;

        public double AccdZAppend { get; set; } = 0;
    }
}

/*
 * Stores one point's membership in a 3D section in fmos_pointsectionthreeD, keyed by task, point
 * and section IDs that default to -1. SectionThreeD holds these records in its unmapped Points
 * list.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_pointsectionthreeD")]
    public class PointSectionThreeD : IDentity
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 点ID
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; }= string.Empty;
        /// <summary>
        /// 自然数据，数据ID
        /// </summary>
        public long SectionId { get; set; }=-1;
    }
}

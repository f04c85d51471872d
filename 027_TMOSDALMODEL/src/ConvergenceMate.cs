/*
 * Stores a named pair of study points for a task in fmos_convergencemate, keeping each point's
 * name and id as columns. Point1 and Point2 are not mapped, so after a load they stay null until
 * code resolves them from Point1Id and Point2Id.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_convergencemate")]
    public class ConvergenceMate : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } =  string.Empty;

        /// <summary>
        /// 外键
        /// </summary>
        public long TaskId { get; set; } = -1;

        public string Point1Name { get; set; } = string.Empty;

        [Column(IsIgnore = true)]
        public  StudyPoint Point1 { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        public long Point1Id { get; set; } = -1;


        public string Point2Name { get; set; } = string.Empty;

        [Column(IsIgnore = true)]
        public StudyPoint Point2 { get; set; }
        /// <summary>
        /// 外键
        /// </summary>
        public long Point2Id { get; set; } = -1;
    }
}

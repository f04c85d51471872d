/*
 * Reuses the study-point table as adjustment start points; one shallow MemberwiseClone copy serves
 * both its own Clone and IAdjIniPoint's.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 平差用的测量点：测量点表(fmos_studypoint)的一行，作为平差起算数据
    /// </summary>
    [Table(Name = "fmos_studypoint")]
    public class Csp : StudyPoint, IAdjIniPoint
    {
        public new Csp Clone()
        {
            return this.MemberwiseClone() as Csp;
        }

        IAdjIniPoint IAdjIniPoint.Clone()
        {
            return this.Clone();
        }
    }
}

/*
 * Extends Cyc with an equation count and a CulByPoints string, stored in fmos_cpcycdirnet with a
 * CYC/TaskId index.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_cpcycdirnet")]
    [Index("selfdefineIndex1", "CYC,TaskId")]
    public class CpCyc : Cyc
    {

        /// <summary>
        /// 等式/方程 数量
        /// </summary>
        public int EquationsCount { get; set; }


        public string CulByPoints { get; set; } = string.Empty;
    }
}

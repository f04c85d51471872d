/*
 * Holds one point's check result for one cycle: cycle, station and point, flags for suspected
 * movement against the base and previous cycles, and flags for missing cycles.
 */
using TMOS_BLL.OperationBLL;
using QuariLor;
using TMOS_DAL;
using QuariLor.TraverseNet.Adjust;
using System.Linq.Expressions;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL.HandleAfterMsOneCyc
{
    public class AbNormalCpInfo
    {
        public int CYC { get; set; }

        public long StationId { get; set; }

        public long PointId { get; set; }

        public string POINT_NAME { get; set; }

        public bool IsToLastSuspectedMove { get; set; }

        public bool IsToBaseSuspectedMove { get; set; }

        public bool IsBaseCycMissing { get; set; }

        public bool IsLastCycMissing { get; set; }
        public bool IsThisCycMissing { get; set; }

        /// <summary>
        /// Prints only the two movement flags, each as localized text or an empty string; e.g. a
        /// point unstable only against the base gives "P1:&lt;text&gt; " with a trailing space.
        /// </summary>
        public override string ToString()
        {
            return $"{POINT_NAME}:{(IsToBaseSuspectedMove ? FormatHelper.GetWord("The_benchmark_period_is_unstable_compared_to_others"):string.Empty)} {(IsToLastSuspectedMove?FormatHelper.GetWord("Compared_to_the_previous_unstable_cycle"):string.Empty)}";
        }

    }
}

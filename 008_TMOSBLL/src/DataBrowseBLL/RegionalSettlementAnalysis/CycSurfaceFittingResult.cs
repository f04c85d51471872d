/*
 * Pairs a point name with a double AdjustN value that carries the Pro attribute.
 */
using QuariLor;

namespace TMOS_BLL.DataBrowseBLL.RegionalSettlementAnalysis
{
    public class CycSurfaceFittingResult   
    {
        /// <summary>
        /// 点名
        /// </summary>
        public string PointName { get; set; }
        [Pro]
        public double AdjustN { get; set; }
    }
}

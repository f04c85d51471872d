/*
 * Holds one point's summed north, east and height changes for the current period; the height sum
 * is marked as millimetres.
 */
using System.ComponentModel;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [Description("本次变化量总和")]
    public class PointSumThisVer
    {
        public long PointId { get; set; }
        public string PointName { get; set; }
        public decimal SumThisdN { get; set; }
        public decimal SumThisdE { get; set; }
        [Description("单位mm")]
        public decimal SumThisdZ { get; set; }
    }
}

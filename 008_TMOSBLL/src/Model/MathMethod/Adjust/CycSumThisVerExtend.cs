/*
 * Sums the per-cycle changes of each point over the cycles of one task that lie strictly between a
 * base cycle and the current cycle, giving one total per point.
 */
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 周期增量的累加
    /// </summary>
    public static class CycSumThisVerExtend
    {
        /// <summary>
        /// 各点在基准周期之后、当前周期之前各周期本期变化量之和(mm)
        /// </summary>
        public static bool ListSumThisVer(this CycBLL cycbll, int baseCyc, int currentCyc, long taskId, out List<PointSumThisVer> result)
        {
            result = new List<PointSumThisVer>();
            // Both bounds are exclusive: with baseCyc 3 and currentCyc 7 only cycles 4, 5 and 6
            // are summed, and adjacent cycles give an empty result with true. If the query fails,
            // result stays an empty list and is never null.
            if (!cycbll.List(t => t.TaskId == taskId && t.CYC > baseCyc && t.CYC < currentCyc, out List<Cyc> cycs))
            {
                return false;
            }
            // Records are grouped by PointId and the name comes from the group's first record.
            // Each double change is cast to decimal before summing, so a point with changes 1.2
            // and 0.3 gets 1.5.
            result.AddRange(cycs.GroupBy(t => t.PointId).Select(g => new PointSumThisVer
            {
                PointId = g.Key,
                PointName = g.First().POINT_NAME,
                SumThisdN = g.Sum(t => (decimal)t.This_dN),
                SumThisdE = g.Sum(t => (decimal)t.This_dE),
                SumThisdZ = g.Sum(t => (decimal)t.This_dZ)
            }));
            return true;
        }
    }
}

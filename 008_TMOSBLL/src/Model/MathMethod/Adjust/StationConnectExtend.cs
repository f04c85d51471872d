/*
 * Decides whether two groups of station observations belong to one network. It first looks for any
 * shared point or station name, then for a centering correction or appended constraint whose two
 * ends fall one in each group.
 */
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 判断测站数据之间是否相连
    /// </summary>
    public static class StationConnectExtend
    {
        /// <summary>
        /// 两组测站数据是否相连：有共同的点(照准点或测站)，或由归心改正、附加约束连到一起
        /// </summary>
        [Description("两组测站数据是否相连：有共同的点，或由归心改正、附加约束连到一起")]
        public static bool IsConnect(this IEnumerable<CulCyc> st, IEnumerable<CulCyc> others,
            IEnumerable<BaseCenteringCorr> centeringCorrs,
            IEnumerable<BaseAppendConstrain> constrains)
        {
            // Each set holds both the target names and the station names of its group, so a
            // station in one group that is sighted as a target in the other already counts as
            // shared.
            var names = PointNames(st);
            var otherNames = PointNames(others);
            if (names.Overlaps(otherNames))
            {
                return true;
            }
            // The link is symmetric: a correction from P to Q connects the groups whether P is in
            // the first group and Q in the second, or the other way round.
            bool links(string a, string b) => (names.Contains(a) && otherNames.Contains(b)) || (names.Contains(b) && otherNames.Contains(a));
            if (centeringCorrs != null && centeringCorrs.Any(c => links(c.POINT_NAME, c.ToTarget)))
            {
                return true;
            }
            // Null lists count as having no links. Constraints missing either point object are
            // skipped even when their names would match.
            return constrains != null && constrains.Any(c => c.Point1 != null && c.Point2 != null && links(c.P1Name, c.P2Name));
        }

        private static HashSet<string> PointNames(IEnumerable<CulCyc> datas)
        {
            var names = new HashSet<string>();
            foreach (var d in datas)
            {
                names.Add(d.POINT_NAME);
                names.Add(d.StationName);
            }
            return names;
        }
    }
}

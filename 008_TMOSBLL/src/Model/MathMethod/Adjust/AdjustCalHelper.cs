/*
 * Looks up a point by name in any sequence, reading the name through IPointInfo or IAdjData, so
 * one helper serves both kinds of point list.
 */
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 平差计算的辅助方法
    /// </summary>
    public static class AdjustCalHelper
    {
        /// <summary>
        /// 按点名查找点，没有时返回null
        /// </summary>
        public static T GetPoint<T>(this IEnumerable<T> points, string pointName) where T : class
        {
            // Items implementing neither interface give a null name. The comparison is ordinal and
            // case-sensitive, and when names are duplicated the first item in sequence order wins.
            return points.FirstOrDefault(p => (p is IPointInfo info ? info.POINT_NAME : (p as IAdjData)?.POINT_NAME) == pointName);
        }
    }
}

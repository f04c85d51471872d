/*
 * Intersects two plane segments in parametric form, and fails when they are parallel (collinear
 * overlaps included) or cross outside either segment.
 */
using System;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线网平差的几何工具
    /// </summary>
    public static class TraverseNetAdjustTool
    {
        /// <summary>
        /// 线段 a1-a2 与线段 b1-b2 的交点；两线段不相交（或平行）时返回失败
        /// </summary>
        public static CommonExecuteResult<XY> GetIntersectPoint(XY a1, XY a2, XY b1, XY b2)
        {
            double rx = a2.X - a1.X, ry = a2.Y - a1.Y;
            double sx = b2.X - b1.X, sy = b2.Y - b1.Y;
            double denom = rx * sy - ry * sx;
            if (denom == 0)
            {
                return new CommonExecuteResult<XY>(new Exception("两线段平行"));
            }
            double qx = b1.X - a1.X, qy = b1.Y - a1.Y;
            double t = (qx * sy - qy * sx) / denom;
            double u = (qx * ry - qy * rx) / denom;
            // t and u run from 0 to 1 along a1→a2 and b1→b2, endpoints included: (0,0)-(2,0) with
            // (1,-1)-(1,1) gives t = u = 0.5 and point (1,0).
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return new CommonExecuteResult<XY>(new Exception("两线段不相交"));
            }
            return new CommonExecuteResult<XY>(new XY(a1.X + t * rx, a1.Y + t * ry));
        }
    }
}

/*
 * Holds an X axis line and a Y axis line, returns their four endpoints as feature points, and
 * builds a coordinate frame from them.
 */
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 定义坐标系情况，一般来说，Y轴正方向为垂直方向
    /// </summary>
    public class FmosAxis : BaseFmosGeometry
    {
        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            return new List<GeoPoint>() { YAxis.P1, YAxis.P2, XAxis.P1, XAxis.P2 };
        }

        public TMOSCoorsSys GetCoorsSys()
        {
            // The Y axis start point is passed both as the origin and as the first Y point, so the
            // frame's origin sits at YAxis.P1.
            return new TMOSCoorsSys(YAxis.P1, YAxis.P1, YAxis.P2, XAxis.P1, XAxis.P2);
        }

        public FmosLine YAxis { set; get; }

        public FmosLine XAxis { set; get; }
    }
}

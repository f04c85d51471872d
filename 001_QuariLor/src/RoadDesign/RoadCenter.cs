/*
 * A coordinate on the road centre line that also carries its tangent azimuth and chainage, as
 * GetCenterPt builds it from a computed design point.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 道路中线点
    /// </summary>
    public class RoadCenter : Coordinate
    {
        public RoadCenter() {
        
        }
        public RoadCenter(XYZ pt) : base(pt)
        {

        }

       /// <summary>
       /// 中线方位角
       /// </summary>
        public double TangentAzimuth { get; set; }

        /// <summary>
        /// 中线里程
        /// </summary>
        public double Milliage { get; set; }
    }
}

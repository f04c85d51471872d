/*
 * Extension methods on Plane that derive angles and reference points from the fitted plane
 * equation (A, B, C, D) and its rectangle geometry. They use VectorTool and MathTool for the line
 * and vector operations. The angle method compares the direction of the plane's trace on the XY
 * plane with either the Y axis or a section's line. The two point methods place points half a
 * rectangle diagonal away from a base point, along a chosen direction.
 */
using QuariLor;
using QuariLor.SurfaceFitting;
using QuariLor.TraverseNet.Adjust;
using System;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.PlaneAnalysis
{
    public static class PlaneEx
    {
        /// <summary>
        /// 获取平面与XOY面的交线和Y轴的夹角
        /// </summary>
        public static double GetAngleBetweenSectionEAndGroundLine(this Plane plane, ICoordinate coordinate, Section section = null)
        {
            double result = 0;

            double Eline, groundline;
            // The two outputs describe the plane's trace line on the XY plane; the same pair is
            // passed to GetPointToLineDis below.
            VectorTool.GetLineOfPlaneOnXYPlane(plane.Parmeter, out Eline, out groundline);
            // v1 is a direction along that trace, formed by subtracting two points built from the
            // pair.
            Coordinate v1 = new Coordinate(0, -groundline / Eline, 0) - new Coordinate(groundline, 0, 0);
            Coordinate v2;
            double d1 = 0;
            if(section == null)
            {
                // Without a section the reference direction is the Y axis, and the sign test uses
                // |N| as the point's distance.
                v2  = new Coordinate(0, 1, 0);
                if (coordinate!=null) d1 = Math.Abs(coordinate.N);
            }
            else
            {
                var xAxis = section.GetCoordinateOfXAxis();
                double a, b;
                // With a section, the line coefficients are derived from its x-axis coordinate and
                // its start point, and the reference direction is built the same way as v1.
                MathTool.GetAB(xAxis.E, xAxis.N, section.BeginE, section.BeginN, out a, out b);
                v2 = new Coordinate(0, -b / a, 0) - new Coordinate(b, 0, 0);
                if (coordinate != null) d1 = MathTool.GetPointToLineDis(coordinate.E, coordinate.N, a, b);
            }
            double cosvalue = VectorTool.DotProduct(v1, v2) / (v1.GetLenght() * v2.GetLenght());
            // The normalised dot product gives the angle in degrees, from 0 to 180.
            result = Math.Acos(cosvalue) / Math.PI * 180;
            // The angle is folded so that lines are compared without regard to direction, e.g.
            // 120° becomes 60°.
            if (result > 90)
            {
                result = 180 - result;
            }
            if (coordinate != null)
            {
                double d2 = MathTool.GetPointToLineDis(coordinate.E, coordinate.N, Eline, groundline);
                // The angle is negated when the point is nearer the reference line than the
                // plane's trace line; without a coordinate it stays non-negative.
                if (d1 < d2)
                {
                    result = -1 * result;
                }
            }
            return result;
        }
        /// <summary>
        /// 获取用于计算测量坐标的坐标
        /// </summary>
        public static void GetGroundVector(this Plane plane, out Coordinate groundCenterPoint, out Coordinate groundDirPoint1, out Coordinate groundDirPoint2)
        {
            var NZPlane = VectorTool.GetNormalVectorXYProjectionVector(plane.Parmeter);
            var z0Point = plane.RectangleCenter;
            // Half the rectangle's diagonal sets how far the direction points lie from the centre.
            var radiu = (plane.DiagonalPoint1 - plane.DiagonalPoint2).GetLenght() / 2;
            var z = 0;

            // The centre point has Z=0 and the rectangle centre's E; N is solved from A·E + B·N +
            // C·Z + D = 0. Example: A=1, B=2, C=0, D=−4, E=2 gives N=1.
            groundCenterPoint = new Coordinate()
            {
                Z = z,
                E = z0Point.E,
                N = -1 * (plane.Parmeter.D + plane.Parmeter.A * z0Point.E + plane.Parmeter.C * z) / plane.Parmeter.B,
            };

            // The two direction points lie on either side of the centre along the XY projection of
            // the plane's normal.
            Coordinate[] groundDirection = VectorTool.GetCoordinatesAlongVector(NZPlane, groundCenterPoint, radiu);
            groundDirPoint1 = groundDirection[0];
            groundDirPoint2 = groundDirection[1];
        }
        /// <summary>
        /// 获取平面上过点和方向的向量
        /// </summary>
        public static void GetVectorOnPlane(this Plane plane,Coordinate vector,Coordinate pointOnPlane, out Coordinate point2)
        {
            var radiu = (plane.DiagonalPoint1 - plane.DiagonalPoint2).GetLenght() / 2;
            // The vector is projected onto the plane before the two candidate points are
            // generated.
            var vectorPlane = VectorTool.GetVectorProjection(plane.Parmeter, vector);
            Coordinate[] coordinate = VectorTool.GetCoordinatesAlongVector(vectorPlane, pointOnPlane, radiu);
            // The first candidate is taken when its Z is positive; otherwise the second is
            // returned.
            point2 = coordinate[0].Z > 0 ? coordinate[0] : coordinate[1];
        }
    }
}

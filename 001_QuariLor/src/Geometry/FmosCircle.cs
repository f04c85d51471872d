/*
 * A circle is a centre, a normal and a radius. Each transform deep-clones the circle and maps the
 * centre as a point. The normal is a direction, so it is handled in one of two ways. Rotate(R) and
 * LinearCombination map it directly. Rotate about a base point, Convert and GetLocalCoord map the
 * normal's tip at the centre and take off the mapped centre, so any shift cancels. Radius passes
 * through every transform as it is.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Text;

namespace QuariLor.Geometry
{
    public class FmosCircle : BaseFmosGeometry
    {
        public GeoPoint Origin { set; get; } = new GeoPoint();

        public XYZ Normal { set; get; } = new XYZ();

        public double Radius { set; get; }

        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            // Only the centre counts as a feature point, so a group's centre and its name-based
            // de-duplication see one point per circle.
            return new GeoPoint[] { this.Origin };
        }

        /// <summary>
        /// 平移
        /// </summary>
        public FmosCircle Move(XYZ vector)
        {
            var result = this.DeepClone();
            result.Origin = (GeoPoint)result.Origin.Move(vector);
            // Normal is a direction, so a move leaves the cloned normal as it was.
            return result;
        }

        public FmosCircle Rotate(XYZ basePoint, XYZ vector)
        {
            var result = this.DeepClone();

            GeoPoint point1 = new GeoPoint(this.Origin);
            // point2 is the tip of the normal placed at the centre. Rotating it together with the
            // centre and subtracting gives the rotated direction.
            GeoPoint point2 = this.Origin + this.Normal;

            result.Origin = (GeoPoint)this.Origin.Rotate(basePoint, vector);

            point1 = point1.Rotate(basePoint, vector);
            point2 = point2.Rotate(basePoint, vector);

            // The result is not normalised. It keeps whatever length the rotation leaves on the
            // original normal.
            result.Normal = point2 - point1;

            return result;
        }

        /// <summary>
        /// 对象深拷贝
        /// </summary>
        /// <returns></returns>
        public FmosCircle DeepClone()
        {
            // The copy gets Name, Radius, the ARGB channels, and Clone results for Origin and
            // Normal, so the transforms can reassign its members.
            var r = new FmosCircle()
            {
                Name = this.Name,
                Radius = this.Radius,
            };
            r.ARGB[0] = this.ARGB[0];
            r.ARGB[1] = this.ARGB[1];
            r.ARGB[2] = this.ARGB[2];
            r.ARGB[3] = this.ARGB[3];
            r.Origin = this.Origin.Clone();
            r.Normal = this.Normal.Clone();
            return r;
        }

        public FmosCircle Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var result = this.DeepClone();

            result.Origin = (GeoPoint)result.Origin.Convert(source, target);
            // The centre plus the normal is converted and the centre taken off again, as in
            // Rotate, so the origin offset cancels out.
            result.Normal = (this.Origin + this.Normal).Convert(source, target) - result.Origin;

            return result;
        }

        public FmosCircle GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            var result = this.DeepClone();

            result.Origin = (GeoPoint)result.Origin.GetLocalCoord(coorsSys);
            // The sum uses this.Origin, the untransformed centre, and the mapped centre is then
            // subtracted, as in Convert.
            result.Normal = (this.Origin + this.Normal).GetLocalCoord(coorsSys) - result.Origin;

            return result;
        }

        public FmosCircle Rotate(Matrix<double> R)
        {
            var result = this.DeepClone();

            result.Origin = (GeoPoint)result.Origin.Rotate(R);
            // This mapping takes no origin, so the normal can be rotated directly, with no
            // tip-minus-centre step.
            result.Normal = (XYZ)result.Normal.Rotate(R);

            return result;
        }

        public FmosCircle LinearCombination(CoordSysBasic coordSysBasic)
        {
            var result = this.DeepClone();

            // FmosGeometryGroup.Project calls this method for circles. The normal goes through the
            // same basis as the centre.
            result.Origin = (GeoPoint)result.Origin.LinearCombination(coordSysBasic);
            result.Normal = (XYZ)result.Normal.LinearCombination(coordSysBasic);

            return result;
        }
    }
}

/*
 * A cylinder is two axis end centres, P1 and P2, plus a radius. Each transform deep-clones the
 * cylinder, then puts both centres through the same point mapping. Radius is copied and never
 * transformed. The only feature points are the two centres.
 */
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    public class FmosCylinder : BaseFmosGeometry
    {
        /// <summary>
        /// 第一个中心点
        /// </summary>
        public GeoPoint P1 { set; get; } = new GeoPoint();

        /// <summary>
        /// 第二个中心点
        /// </summary>
        public GeoPoint P2 { set; get; } = new GeoPoint();

        /// <summary>
        /// The default is 0. DeepClone copies the radius, so moves, rotations and conversions keep
        /// it as set.
        /// </summary>
        public double Radius { set; get; } = 0;

        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            return new GeoPoint[] { this.P1, this.P2 };
        }

        public FmosCylinder Move(XYZ vector)
        {
            var result = this.DeepClone();
            // Move and Rotate read the endpoints from this rather than from the clone. That gives
            // the same result, because the clone's points start equal to these.
            result.P1 = (GeoPoint)this.P1.Move(vector);
            result.P2 = (GeoPoint)this.P2.Move(vector);
            return result;
        }

        public FmosCylinder Rotate(XYZ basePoint, XYZ vector)
        {
            var result = this.DeepClone();
            result.P1 = (GeoPoint)this.P1.Rotate(basePoint, vector);
            result.P2 = (GeoPoint)this.P2.Rotate(basePoint, vector);
            return result;
        }

        /// <summary>
        /// 对象深拷贝
        /// </summary>
        /// <returns></returns>
        public FmosCylinder DeepClone()
        {
            // The copy gets Name, Radius, the ARGB channels and Clone results for both centres.
            // Every transform reassigns P1 and P2 on this copy.
            var r = new FmosCylinder()
            {
                Name = this.Name,
                Radius=this.Radius,
            };
            r.ARGB[0] = this.ARGB[0];
            r.ARGB[1] = this.ARGB[1];
            r.ARGB[2] = this.ARGB[2];
            r.ARGB[3] = this.ARGB[3];
            r.P1 = this.P1.Clone();
            r.P2 = this.P2.Clone();
            return r;
        }

        public FmosCylinder GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            var result = this.DeepClone();

            result.P1 = (GeoPoint)result.P1.GetLocalCoord(coorsSys);
            result.P2 = (GeoPoint)result.P2.GetLocalCoord(coorsSys);

            return result;
        }

        public FmosCylinder Rotate(Matrix<double> R)
        {
            var result = this.DeepClone();

            result.P1 = (GeoPoint)result.P1.Rotate(R);
            result.P2 = (GeoPoint)result.P2.Rotate(R);

            return result;
        }

        /// <summary>
        /// Project maps both centres through LinearCombination with the basis alone. It is the
        /// cylinder counterpart of FmosCircle.LinearCombination.
        /// </summary>
        public FmosCylinder Project(CoordSysBasic coordSysBasic)
        {
            var result = this.DeepClone();

            result.P1 = (GeoPoint)result.P1.LinearCombination(coordSysBasic);
            result.P2 = (GeoPoint)result.P2.LinearCombination(coordSysBasic);

            return result;
        }

        public FmosCylinder Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var result = this.DeepClone();

            result.P1 = (GeoPoint)result.P1.Convert(source, target);
            result.P2 = (GeoPoint)result.P2.Convert(source, target);

            return result;
        }
    }
}

/*
 * An arrow is a line with an extra Diameter. Every transform works the same way: it deep-clones
 * the arrow, then applies one point mapping to both endpoints P1 and P2 of the clone. The arrow it
 * was called on is never changed. Name, colour and Diameter pass through each transform as they
 * are.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Text;

namespace QuariLor.Geometry
{
    public class FmosArrow : FmosLine
    {
        /// <summary>
        /// 对象深拷贝
        /// </summary>
        /// <returns></returns>
        public FmosArrow DeepClone()
        {
            // The copy gets Name, the four ARGB channels one by one, the results of Clone on both
            // endpoints, and Diameter. Every transform below starts from this copy.
            var r = new FmosArrow()
            {
                Name = this.Name,
            };
            r.ARGB[0] = this.ARGB[0];
            r.ARGB[1] = this.ARGB[1];
            r.ARGB[2] = this.ARGB[2];
            r.ARGB[3] = this.ARGB[3];
            r.P1 = this.P1.Clone();
            r.P2 = this.P2.Clone();
            r.Diameter = this.Diameter;
            return r;
        }

        public FmosArrow Rotate(XYZ basePoint, XYZ vector)
        {
            var result = this.DeepClone();
            result.P1 = result.P1.Rotate(basePoint, vector);
            result.P2 = result.P2.Rotate(basePoint, vector);
            return result;
        }

        public FmosArrow Move(XYZ vector)
        {
            var result = this.DeepClone();
            result.P1 = result.P1.Move(vector);
            result.P2 = result.P2.Move(vector);
            return result;
        }

        public FmosArrow GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            var result = this.DeepClone();

            result.P1 = result.P1.GetLocalCoord(coorsSys);
            result.P2 = result.P2.GetLocalCoord(coorsSys);
            return result;
        }

        /// <summary>
        /// Project maps each endpoint through LinearCombination with the basis alone. Unlike
        /// Convert, it takes no source or target origin.
        /// </summary>
        public FmosArrow Project(CoordSysBasic coordSysBasic)
        {
            var result = this.DeepClone();

            result.P1 = result.P1.LinearCombination(coordSysBasic);
            result.P2 = result.P2.LinearCombination(coordSysBasic);

            return result;
        }

        public FmosArrow Rotate(Matrix<double> R)
        {
            var result = this.DeepClone();
            result.P1 = result.P1.Rotate(R);
            result.P2 = result.P2.Rotate(R);
            return result;
        }

        public FmosArrow Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var result = this.DeepClone();

            result.P1 = result.P1.Convert(source, target);
            result.P2 = result.P2.Convert(source, target);

            return result;
        }

        /// <summary>
        /// The default of 0.01 is copied by DeepClone, so each transformed arrow keeps the same
        /// diameter.
        /// </summary>
        public double Diameter { set; get; } = 0.01;
    }
}

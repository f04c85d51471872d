/*
 * Extension helpers for points and vectors. Midpoints, distances, 2D differences and array forms
 * come back as plain double arrays or numbers. The XYZ overloads of conversion, linear combination
 * and rotation forward to the generic versions with XYZ as the type argument, so callers get an
 * XYZ back without naming the type.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using System;

namespace QuariLor
{
    /// <summary>
    /// 点与向量的扩展方法
    /// </summary>
    public static class XYExtend
    {
        /// <summary>
        /// 两点的中点 [X,Y,Z]
        /// </summary>
        public static double[] GetCenter(IXYZ p1, IXYZ p2)
        {
            // Each coordinate is averaged on its own, e.g. (0,0,0) and (2,4,6) give [1,2,3].
            return new double[] { (p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2 };
        }

        /// <summary>
        /// 两点的空间距离
        /// </summary>
        public static double DistanceTo(this ICoordinate p1, ICoordinate p2)
        {
            return VectorTool.GetTwoCoordinateDistance(p1, p2);
        }

        public static double DistanceTo(this XYZ p1, XYZ p2)
        {
            // The per-axis differences p2 minus p1 are passed to VectorTool.GetLenght, e.g.
            // (1,1,1) to (4,5,1) gives the components 3, 4 and 0.
            return VectorTool.GetLenght(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
        }

        /// <summary>
        /// 平面点减去数组点 [X,Y]
        /// </summary>
        public static double[] Reduce(this IXY p, double[] other)
        {
            // other must hold at least two values, and only its first two are used.
            return new double[] { p.X - other[0], p.Y - other[1] };
        }

        /// <summary>
        /// 平面点转数组 [X,Y]
        /// </summary>
        public static double[] ToArray(this IXY p)
        {
            return new double[] { p.X, p.Y };
        }

        public static XYZ ConvertBack(this XYZ pt, TMOSCoorsSys currentCoodSys)
        {
            return pt.ConvertBack<XYZ>(currentCoodSys);
        }

        public static XYZ Convert(this XYZ pt, TMOSCoorsSys source, TMOSCoorsSys target)
        {
            return pt.Convert<XYZ>(source, target);
        }

        public static XYZ LinearCombination(this XYZ pt, CoordSysBasic coordSysBasic)
        {
            return pt.LinearCombination<XYZ>(coordSysBasic);
        }

        public static XYZ Rotate(this XYZ pt, Matrix<double> R)
        {
            return pt.Rotate<XYZ>(R);
        }
    }
}

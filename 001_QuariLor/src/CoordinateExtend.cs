/*
 * Extension methods on Coordinate, ICoordinate, XYZ and IXYZ for conversion into a local system
 * through VectorTool, copying values, vector arithmetic, centroid, tolerant comparison, horizontal
 * distance and azimuth. Coordinate style inputs are handed on with E as x and N as y, matching how
 * XYZ keeps east in X. The arithmetic helpers each build a new Coordinate and leave their inputs
 * unchanged.
 */
using QuariLor.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    public static class CoordinateExtend
    {
        /// <summary>
        /// E, N, Z are passed as x, y, z, so the local conversion sees the same axes as an XYZ with
        /// X east and Y north.
        /// </summary>
        public static T GetLocalCoord<T>(this Coordinate coordinate, TMOSCoorsSys coorsSys) where T : XYZ, new()
        {
            return VectorTool.GetLocalCoord<T>(coordinate.E, coordinate.N, coordinate.Z, coorsSys);
        }
        public static T GetLocalCoord<T>(this ICoordinate coordinate, TMOSCoorsSys coorsSys) where T : XYZ, new()
        {
            return VectorTool.GetLocalCoord<T>(coordinate.E, coordinate.N, coordinate.Z, coorsSys);
        }

        public static T GetLocalCoord<T>(this XYZ coordinate, TMOSCoorsSys coorsSys) where T : IXYZ, new()
        {
            return VectorTool.GetLocalCoord<T>(coordinate.X, coordinate.Y, coordinate.Z, coorsSys);
        }

        public static T GetLocalCoord<T>(this IXYZ coordinate, TMOSCoorsSys coorsSys) where T : IXYZ, new()
        {
            return VectorTool.GetLocalCoord<T>(coordinate.X, coordinate.Y, coordinate.Z, coorsSys);
        }

        public static XYZ ToXYZ(this ICoordinate coordinate)
        {
            return new XYZ { X = coordinate.E, Y = coordinate.N, Z = coordinate.Z };
        }
        /// <summary>
        /// 给xyz对象赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static T SetValue<T>(this T source, double x, double y, double z) where T : XYZ
        {
            // Writes into source itself and returns it, so calls can be chained.
            source.X = x;
            source.Y = y;
            source.Z = z;
            return source;
        }

        /// <summary>
        /// If T is a struct, source is a copy, so the caller sees the new values only through the
        /// returned value.
        /// </summary>
        public static T SetValue<T>(this T source, ICoordinate target) where T : ICoordinate
        {
            source.N = target.N;
            source.E = target.E;
            source.Z = target.Z;
            return source;
        }

        #region 坐标向量运算
        /// <summary>
        /// 数除
        /// </summary>
        /// <param name="c"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static Coordinate Divide(this ICoordinate c, double k)
        {
            // Dividing by 0 follows IEEE rules: nonzero components become infinity and zero
            // components become NaN.
            return new Coordinate(c.N / k, c.E / k, c.Z / k);
        }
        /// <summary>
        /// 数乘
        /// </summary>
        /// <param name="c"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static Coordinate Multiply(this ICoordinate c, double k)
        {
            return new Coordinate(c.N * k, c.E * k, c.Z * k);
        }
        /// <summary>
        /// 坐标相加
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Coordinate Add(this ICoordinate p1, ICoordinate p2)
        {
            return new Coordinate { N = p1.N + p2.N, E = p1.E + p2.E, Z = p1.Z + p2.Z };
        }
        /// <summary>
        /// 坐标相减
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static ICoordinate Sub(this ICoordinate p1, ICoordinate p2)
        {
            // The result is a Coordinate typed as ICoordinate, so using Coordinate operators on it
            // needs a cast.
            return new Coordinate { N = p1.N - p2.N, E = p1.E - p2.E, Z = p1.Z - p2.Z };
        }
        /// <summary>
        /// 坐标的线长度
        /// </summary>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static double Len(this ICoordinate p1)
        {
            return Math.Sqrt(p1.N * p1.N + p1.E * p1.E + p1.Z * p1.Z);
        }
        /// <summary>
        /// 坐标的向量点乘
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double Dot(this ICoordinate p1, ICoordinate p2)
        {
            return p1.N * p2.N + p1.E * p2.E + p1.Z * p2.Z;
        }
        /// <summary>
        /// 距离
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double Dis(this ICoordinate p1, ICoordinate p2)
        {
            // Full 3D distance including height, unlike GetHDTo, which hands VectorTool only N and
            // E.
            var dn = p1.N - p2.N;
            var de = p1.E - p2.E;
            var dz = p1.Z - p2.Z;
            return Math.Sqrt(dn * dn + de * de + dz * dz);
        }
        #endregion

        /// <summary>
        /// 中心点
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public static Coordinate Center(this IEnumerable<ICoordinate> coordinates)
        {
            // Averages each axis on its own, enumerating the sequence three times; an empty
            // sequence makes Average throw InvalidOperationException. Example: (0, 0, 0) and (2,
            // 4, 6) give (1, 2, 3).
            return new Coordinate(coordinates.Average(t => t.N), coordinates.Average(t => t.E),
                coordinates.Average(t => t.Z));
        }

        public static bool IsCoordinateSame(this ICoordinate p1, ICoordinate p2)
        {
            // Each axis must differ by strictly less than 0.000001, so a gap of 0.0000005 counts
            // as the same and a gap of exactly 0.000001 does not.
            return Math.Abs(p1.N - p2.N) < 0.000001 && Math.Abs(p1.E - p2.E) < 0.000001
                && Math.Abs(p1.Z - p2.Z) < 0.000001;
        }

        public static double GetHDTo(this ICoordinate p1, ICoordinate p2)
        {
            // Only N and E are passed, so the heights play no part in the result.
            return VectorTool.GetHD(p1.N, p1.E, p2.N, p2.E);
        }
        public static double GetAzimuthTo(this ICoordinate p1, ICoordinate p2)
        {
            // Azimuth from p1 toward p2, requested in degrees.
            return AngCoordCaculater.GetAzimuth(p1.N, p1.E, p2.N, p2.E, QuariLor.OutPutFormat.Degree);
        }
    }
}

/*
 * Plane vector helpers on XY: a unit vector, a dot product, and the unsigned angle between two
 * vectors in degrees.
 */
using QuariLor;
using System;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// 平面向量运算
    /// </summary>
    public static class XYVectorExtend
    {
        /// <summary>
        /// 单位向量
        /// </summary>
        public static XY Unit(this XY v)
        {
            return v / v.GetLenght();
        }

        /// <summary>
        /// 点积
        /// </summary>
        public static double Dot(this XY v1, XY v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }

        /// <summary>
        /// 两向量夹角，单位：度(0~180)
        /// </summary>
        public static double Angle(this XY v1, XY v2)
        {
            var cos = v1.Dot(v2) / (v1.GetLenght() * v2.GetLenght());
            // Rounding can push the cosine just past ±1, where Math.Acos returns NaN, so it is
            // clamped first. For (1,0) and (0,1) the cosine is 0 and the result is 90.
            return Math.Acos(Math.Max(-1, Math.Min(1, cos))) / Math.PI * 180;
        }
    }
}

/*
 * Moves points between coordinate systems. A point is first expressed as local components in a
 * source system, then rebuilt as a combination of the target system's axis vectors, then shifted
 * by the target origin. ConvertBack runs only the last two steps.
 */
using System;
using QuariLor.Geometry;

namespace QuariLor
{
    public static class XYZExtend
    {
        /// <summary> 
        /// 把源坐标系下的点转换到目标坐标系下
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sourceCoord"></param>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static T Convert<T>(this IXYZ sourceCoord, TMOSCoorsSys source, TMOSCoorsSys target) where T : IXYZ, new()
        {
            var localPt = sourceCoord.GetLocalCoord<T>(source);
            var tmp = localPt.LinearCombination<T>(target);
            return tmp.Move<T>(target.Origin);
        }

        /// <summary>
        /// Adds the two vectors into a new T and changes neither input.
        /// </summary>
        public static T Move<T>(this IXYZ xyz1, IXYZ xyz2) where T : IXYZ, new()
        {
            return new T
            {
                X = xyz2.X + xyz1.X,
                Y = xyz2.Y + xyz1.Y,
                Z = xyz2.Z + xyz1.Z
            };
        }
        public static T LinearCombination<T>(this IXYZ pt, CoordSysBasic coordSysBasic) where T : IXYZ, new()
        {
            var vAxis = coordSysBasic.XAxisVector;
            var hAxis = coordSysBasic.YAxisVector;
            var zAxis = coordSysBasic.ZAxisVector;

            // Sums each axis vector scaled by one component; for pt (1, 2, 0) with X axis (0, 1,
            // 0) and Y axis (-1, 0, 0), the result is (-2, 1, 0).
            var vector = vAxis * pt.X + hAxis * pt.Y + zAxis * pt.Z;
            var result = new T()
            {
                X = vector.X,
                Y = vector.Y,
                Z = vector.Z
            };

            return result;
        }
        /// <summary>
        /// 把局部变换回自定义系
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pt"></param>
        /// <param name="currentCoodSys"></param>
        /// <returns></returns>
        public static T ConvertBack<T>(this IXYZ pt, TMOSCoorsSys currentCoodSys) where T : XYZ, new()
        {
            return pt.LinearCombination<T>(currentCoodSys)
    .Move<T>(currentCoodSys.Origin);
        }
    }
}

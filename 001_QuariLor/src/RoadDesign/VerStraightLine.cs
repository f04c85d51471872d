/*
 * A straight grade in the profile: height changes linearly from the start height at the start
 * mileage, with null returned outside the band's mileage range.
 */
using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 垂直平面上直线
    /// </summary>
    public class VerStraightLine : BaseVerLine
    {
        #region 属性

        /// <summary>
        /// 坡度
        /// </summary>
        public double Slope { get; set; }

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public override double this[int index]
        {
            get
            {
                // Slots 1 to 4 come from the base, where slot 4 reads as 0. Every index of 5 or
                // more returns Slope.
                if (index < 5)
                {
                    return base[index];
                }
                else
                {
                    return Slope;
                }
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 获取当前点的H值
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public override double? GetH(double mileage)
        {
            if (!IsMileageInRange(Math.Abs(mileage), RoadDesignAPI.IsUseNextWhileBreak(mileage)))
            {
                return null;
            }

            mileage = Math.Abs(mileage);

            double realS = this[1];
            double realH = this[3];
            double slope = this[5];

            // Height is start height plus distance times grade, on the absolute mileage. For
            // example, start 100 at height 50, grade 0.02 and mileage 150 or -150 give 51.
            double dMileage = mileage - realS;

            return realH + dMileage * slope;
        }

        #endregion
    }
}

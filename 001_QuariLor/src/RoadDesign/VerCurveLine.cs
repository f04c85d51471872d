/*
 * A vertical curve in the profile, defined by radius, front and rear grades and tangent length as
 * slots 4 to 7, on top of start mileage and start height from the base slots. GetH returns null
 * outside the mileage range. Inside it, GetH adds the grade line from the start to a parabolic
 * offset, distance squared over twice the radius, whose sign depends on which grade is larger.
 */
using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 垂直平面上的圆曲线
    /// </summary>
    public class VerCurveLine : BaseVerLine
    {
        #region 属性

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// 前坡度
        /// </summary>
        public double FrontSlope { get; set; }

        /// <summary>
        /// 后坡度
        /// </summary>
        public double AfterSlope { get; set; }

        /// <summary>
        /// 切线长度
        /// </summary>
        public double TangentLength { get; set; }

        #endregion

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public override double this[int index]
        {
            get
            {
                if (index <= 3)
                {
                    return base[index];
                }
                else
                {
                    switch (index)
                    {
                        case 4:
                            return this.Radius;
                        case 5:
                            return this.FrontSlope;
                        case 6:
                            return this.AfterSlope;
                        case 7:
                            return this.TangentLength;
                        default:
                            return 0;
                    }
                }
            }
        }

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

            // Despite its name, slope holds the radius from slot 4; realS is the start mileage and
            // realH the start height.
            double realS = this[1];
            double realH = this[3];
            double slope = this[4];
            double frontSlope = this[5];
            double afterSlope = this[6];
            double tl = this[7];

            double dMileage = mileage - realS;

            double diffSlope = frontSlope - afterSlope;

            // When the front grade is larger than the rear grade the offset is subtracted;
            // otherwise it is added.
            int direction = 1;
            if (diffSlope > 0)
            {
                direction = -1;
            }
            // Before the tangent point: R 1000, front 0.02, rear -0.01, tl 15, start height 100
            // and 5 m into the curve give 100 + 0.1 - 25 / 2000 = 100.0875.
            if (dMileage < tl)
            {
                var f = dMileage * frontSlope;
                var x1 = (dMileage * dMileage) / (2 * slope);
                return realH + f + direction * x1;
            }
            else
            {
                var v1 = tl * frontSlope;
                // Past the tangent point the offset is measured from the far end, 2 * tl -
                // dMileage, so the curve is taken as 2 * tl long. With the same numbers at 25 m:
                // 100 + 0.3 - 0.1 - 25 / 2000 = 100.1875.
                var v2 = 2 * tl - dMileage;
                var v3 = (v2 * v2) / (2 * slope);
                var v4 = (dMileage - tl) * afterSlope;
                return realH + v1 + v4 + direction * v3;
            }
        }

        #endregion
    }
}

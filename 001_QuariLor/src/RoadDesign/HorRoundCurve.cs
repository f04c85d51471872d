/*
 * A circular curve in plan with a radius and a turn direction. Its indexer adds the radius as slot
 * 4 and the direction as slot 7, and GetHorPoint delegates to RoadDesignAPI after a mileage range
 * check.
 */
using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 圆曲线平面
    /// </summary>
    public class HorRoundCurve : BaseHorLine
    {
        #region 属性

        /// <summary>
        /// 转角方向
        /// </summary>
        public TurnDirection TurnDirection { get; set; }

        /// <summary>
        /// 圆曲线对象的索引器
        /// </summary>
        public override double this[int index]
        {
            get
            {
                switch (index)
                {
                    // Any index other than 4 or 7 falls through to the base indexer.
                    case 7:
                        return TurnDirection.ToNum();
                    case 4:
                        return Radius;
                }

                return base[index];
            }
        }

        /// <summary>
        /// 半径
        /// </summary>
        public double Radius { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 获取X0Y0坐标系下的xy
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public override RoadXYPoint GetHorPoint(double mileage)
        {
            if (!IsMileageInRange(Math.Abs(mileage), RoadDesignAPI.IsUseNextWhileBreak(mileage)))
            {
                return null;
            }
            // Both the range test and RoadDesignAPI get the absolute mileage; out of range gives
            // null.
            mileage = Math.Abs(mileage);
            return RoadDesignAPI.getHorPoint(this, mileage);
        }

        #endregion
    }
}

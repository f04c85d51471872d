/*
 * A straight line in plan: GetHorPoint returns null outside its mileage range and otherwise asks
 * RoadDesignAPI for the point, passing the signed mileage.
 */
using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 直线平面
    /// </summary>
    public class HorStraightLine : BaseHorLine
    {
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
            return RoadDesignAPI.getHorPoint(this, mileage);
        }

        #endregion
    }
}

/*
 * A transition curve in plan with start and end radii, parameter A and turn direction, readable as
 * indexer slots 4 to 7 on top of the base slots. GetHorPoint checks the mileage range and hands
 * the point calculation to RoadDesignAPI.
 */
using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 缓和曲线
    /// </summary>
    public class HorEaseCurve : BaseHorLine
    {
        #region 属性

        /// <summary>
        /// 起始点半径
        /// </summary>
        public double StartPointRadius { get; set; }

        /// <summary>
        /// 结束点半径
        /// </summary>
        public double EndPointRadius { get; set; }

        /// <summary>
        /// 转角方向
        /// </summary>
        public TurnDirection TurnDirection { get; set; }

        /// <summary>
        /// 参数A
        /// </summary>
        public double A { get; set; }

        #endregion

        /// <summary>
        /// 当前缓和曲线的索引器
        /// </summary>
        public override double this[int index]
        {
            get
            {
                switch (index)
                {
                    // Slot 7 gives the turn direction as a number via ToNum; any other index falls
                    // back to the base indexer.
                    case 4: return this.StartPointRadius;
                    case 5: return this.EndPointRadius;
                    case 6: return this.A;
                    case 7: return this.TurnDirection.ToNum();
                    default: return base[index];
                }
            }
        }

        #region 方法

        /// <summary>
        /// 获取平面点
        /// </summary>
        /// <param name="mileage"></param>
        /// <returns></returns>
        public override RoadXYPoint GetHorPoint(double mileage)
        {
            // The range test gets the absolute mileage and a flag that RoadDesignAPI derives from
            // the signed mileage; outside the range the result is null.
            if (!IsMileageInRange(Math.Abs(mileage), RoadDesignAPI.IsUseNextWhileBreak(mileage)))
            {
                return null;
            }
            // The signed mileage is passed on unchanged, unlike in HorRoundCurve, which passes the
            // absolute value.
            return RoadDesignAPI.getHorPoint(this, mileage);
        }

        #endregion
    }
}

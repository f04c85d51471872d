using System;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 高度修正带
    /// </summary>
    public abstract class BaseVerCorrection : BaseLineElement
    {
        /// <summary>
        /// 获取某一里程处的高程修正值
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <returns>null：在修正带外 且 下一个不能完整</returns>
        protected abstract double? getHCorrection(double mileage, double bias);

        /// <summary>
        /// 获取某一里程处的高程修正值
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <param name="lastCorretion">上一次取到的对象（防止同一修正带，相连路线导致的重复）</param>
        /// <returns>null：在修正带外 且 下一个不能完整</returns>
        public double? GetHCorrection(double mileage, double bias, BaseVerCorrection lastCorretion = null)
        {
            // A previous correction of the same concrete type yields null, so one band is not
            // applied twice where two connected lines share it.
            if (lastCorretion != null && lastCorretion.GetType() == this.GetType())
            {
                return null;
            }
            // The sign of the mileage carries direction; the range test uses its absolute value
            // while the signed value picks the rule used at a break.
            if (!IsMileageInRange(Math.Abs(mileage), RoadDesignAPI.IsUseNextWhileBreak(mileage)))
            {
                return null;
            }

            // Subclasses always receive a non-negative mileage from here.
            mileage = Math.Abs(mileage);
            return getHCorrection(mileage, bias);
        }
    }
}

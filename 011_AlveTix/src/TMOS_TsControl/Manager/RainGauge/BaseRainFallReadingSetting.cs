/*
 * Rain gauge reading settings that extend the common sensor settings with a maximum mean error in
 * millimetres, 9999 by default.
 */
using QuariLor;
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.RainGauge
{
    public class BaseRainFallReadingSetting : BaseSensorReadingSetting
    {
        /// <summary>
        /// 允许的最大中误差, 单位毫米
        /// </summary>
        [System.ComponentModel.Description("最大允许温度中误差mm")]
        public double MaxMeanError { get; set; } = 9999;
    }
}

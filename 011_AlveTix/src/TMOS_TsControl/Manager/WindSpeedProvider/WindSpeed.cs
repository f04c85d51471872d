/*
 * Wind speed reading holding one average value.
 */
namespace TMOS_TsControl.Manager.WindSpeedProvider
{
    public class WindSpeed
    {
        /// <summary>
        /// i小时内平均风速
        /// </summary>
        public double Value { get; set; }
    }
}

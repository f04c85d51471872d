/*
 * Rainfall reading holding one value in millimetres.
 */
namespace TMOS_TsControl.Manager.RainGauge
{
    public class RainFall
    {
        /// <summary>
        /// 单位毫米
        /// </summary>
        public double Value { get; set; }
    }
}

/*
 * Rainfall reading setting that adds a limit on the spread of buffered readings.
 */
using System.ComponentModel;
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.RainGauge
{
   public class BaseRainFallReadingSetting : BaseSensorReadingSetting
   {
      /// <summary>
      /// Compared with the standard deviation in RainFallCalculator; the default of 9999 lets
      /// almost any spread pass.
      /// </summary>
      [Description("最大允许温度中误差mm")]
      public double MaxMeanError
      {
         get; set;
      } = 9999;
   }
}

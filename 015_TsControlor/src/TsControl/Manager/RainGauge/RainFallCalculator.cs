/*
 * Turns a buffer of rainfall readings into one averaged reading. It computes the sample standard
 * deviation and drops readings more than two standard deviations from the mean. The result is
 * accepted only if the spread is within MaxMeanError. Each step is reported through MsgBroadCast.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.TempPressureProvider;

namespace TsControl.Manager.RainGauge
{
   public class RainFallCalculator : BaseSensorValueCalculator<RainFall>
   {
      protected override RainFall getAvgValue(List<RainFall> buffer)
      {
         var len = buffer.Count;
         var temps = buffer.Select(t => t.Value).ToArray();
         // An empty buffer makes Average throw before any check runs.
         var meanTemp = buffer.Average(t => t.Value);
         // MathNet's sample standard deviation; with a single reading it is NaN, the comparison
         // below is false, and null is returned.
         var rainFallMeanError = MathNet.Numerics.Statistics.Statistics.StandardDeviation(temps);
         // Removes items from the caller's list in place. Example: values 1,1,1,1,1,10 give a mean
         // of 2.5 and a standard deviation of about 3.67; 10 is 7.5 from the mean, more than 7.35,
         // so it is removed and the result is 1.
         buffer.RemoveAll(t => Math.Abs(t.Value - meanTemp) > 2 * rainFallMeanError);
         MsgBroadCast?.Invoke(FormatHelper.GetFormatString("MeanSquareErrorRainfallFormat", rainFallMeanError));
         // The limit is tested against the standard deviation from before the removal.
         if (rainFallMeanError <= SensorReadingSetting.MaxMeanError && buffer.Count > 0)   
         { 
            var res = new RainFall { Value = buffer.Average(t => t.Value) };
            MsgBroadCast?.Invoke(FormatHelper.GetWord("The_rainfall_data_is_qualified_and_data_with_a_median_error_greater_than_2_times_have_been_removed_format", len - buffer.Count));
            MsgBroadCast?.Invoke(FormatHelper.GetFormatString("Mean_rainfall_format", res.Value));
            return res;
         }
         else
         {
            MsgBroadCast?.Invoke(FormatHelper.GetWord("RainfallMeanSquareErrorOverFlowFormat", len - buffer.Count));
            return null;
         }
      }

      protected override bool isDataOk(RainFall temp)
      { 
         return true;
      }

      public BaseRainFallReadingSetting SensorReadingSetting
      {
         get; set;
      } = new BaseRainFallReadingSetting();
   }
}

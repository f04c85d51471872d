/*
 * Averages buffered humidity readings and carries the reading setting used by
 * BaseHumidityProvider; every reading is accepted.
 */
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.HumidityProvider
{
   public class BaseHumidityCalculator : BaseSensorValueCalculator<Humidity>
   {
      protected override Humidity getAvgValue(List<Humidity> buffer)
      {
         // A plain arithmetic mean with no outlier removal; an empty buffer makes Average throw.
         return new Humidity { Value = buffer.Select(t => t.Value).Average() };
      }

      protected override bool isDataOk(Humidity temp)
      {
         return true;
      }

      public BaseHumidityReadSetting SensorReadingSetting
      {
         get; set;
      } = new BaseHumidityReadSetting();
   }
}

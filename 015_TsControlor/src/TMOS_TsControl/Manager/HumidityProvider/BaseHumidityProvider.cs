/*
 * A humidity sensor built on CommonBinarySensor that hands value averaging to its own
 * BaseHumidityCalculator. The reading setting is stored on that calculator, so the getter and
 * setter both go through it.
 */
using QuariLor;
using System.Windows.Controls;
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.HumidityProvider
{
   public class BaseHumidityProvider : CommonBinarySensor<Humidity>
   {
      private BaseHumidityCalculator valueCalculator = new BaseHumidityCalculator();
      protected override BaseSensorValueCalculator<Humidity> ValueCalculator => valueCalculator;

      public override ISensorReadingSetting SensorReadingSetting
      {
         get
         {
            return valueCalculator.SensorReadingSetting;
         }

         set
         {
            // A value that is not a BaseHumidityReadSetting, including null, is silently ignored
            // and the current setting is kept.
            BaseHumidityReadSetting setting = value as BaseHumidityReadSetting;
            if (setting != null)
            {
               this.valueCalculator.SensorReadingSetting = setting;
            }
         }
      }

      /// <summary>
      /// Always returns null.
      /// </summary>
      public virtual object GetUISetter(IHumidityUIController controller)
      {
         return null;
      }
   }
}

/*
 * A rain gauge sensor built on CommonBinarySensor that averages through a RainFallCalculator. The
 * calculator's status messages are sent out through the provider's own broadcaster. Reading
 * settings are stored on the calculator and accept only BaseRainFallReadingSetting.
 */
using QuariLor;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.TempPressureProvider;
using TsControlor;

namespace TsControl.Manager.RainGauge
{
   public class BaseRainFallProvider : CommonBinarySensor<RainFall>
   {
      private RainFallCalculator rainFallCalculator;
      public BaseRainFallProvider()
      {
         // The lambda forwards calculator messages to this provider's MsgBroadCast with this
         // provider as sender, so they appear to come from the sensor.
         rainFallCalculator = new RainFallCalculator
         {
            MsgBroadCast = (msg) => MsgBroadCast(msg, this)
         };
      }

      protected override BaseSensorValueCalculator<RainFall> ValueCalculator => rainFallCalculator;

      public override ISensorReadingSetting SensorReadingSetting
      {
         get
         {
            return rainFallCalculator.SensorReadingSetting;
         }

         set
         {
            // Settings of any other type, or null, are ignored and the current setting stays.
            BaseRainFallReadingSetting setting = value as BaseRainFallReadingSetting;
            if (setting != null)
            {
               this.rainFallCalculator.SensorReadingSetting = setting;
            }
         }
      }

      /// <summary>
      /// Always returns null.
      /// </summary>
      public virtual object GetUISetter(IRainFallUIController controller)
      {
         return null;
      }
   }

}

/*
 * Humidity-specific setting type with no members of its own.
 */
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.HumidityProvider
{
   public class BaseHumidityReadSetting : BaseSensorReadingSetting
   {
   }
}

/*
 * Wind speed reading settings that add nothing to the common sensor reading settings.
 */
using QuariLor;
using TsControl.Manager.TempPressureProvider;

namespace TMOS_TsControl.Manager.WindSpeedProvider
{
    public class BaseWindSpeedReadSetting : BaseSensorReadingSetting
    {
    }
}

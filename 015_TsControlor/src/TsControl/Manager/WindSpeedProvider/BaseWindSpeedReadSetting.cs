/*
 * Wind-speed reading setting with the base timing defaults, plus a holder for one wind-speed
 * value.
 */
using TsControl.Manager.TempPressureProvider;

namespace TsControl.Manager.WindSpeedProvider
{
    public class BaseWindSpeedReadSetting : BaseSensorReadingSetting
    { 
    }

    public class WindSpeed
    {
        public double Value { get; set; }
    }
}

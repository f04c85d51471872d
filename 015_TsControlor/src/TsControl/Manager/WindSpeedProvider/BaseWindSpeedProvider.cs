/*
 * Wind-speed sensor that owns one BaseWindSpeedCalculator, hands it to the base class as
 * ValueCalculator and exposes that calculator's read setting as its SensorReadingSetting.
 */
using TsControl.Manager.TempPressureProvider;
using TsControlor;

namespace TsControl.Manager.WindSpeedProvider
{
    public class BaseWindSpeedProvider : CommonBinarySensor<WindSpeed>
    {
        private BaseWindSpeedCalculator valueCalculator = new BaseWindSpeedCalculator();
        protected override BaseSensorValueCalculator<WindSpeed> ValueCalculator => valueCalculator;

        public override ISensorReadingSetting SensorReadingSetting 
        {
            get => valueCalculator.SensorReadingSetting;
            set
            {
                // Values of any other type, and null, are ignored silently, and the previous
                // setting stays in place.
                if (value is BaseWindSpeedReadSetting windSpeedReadSetting)
                {
                    valueCalculator.SensorReadingSetting = windSpeedReadSetting;
                }
            }
        }

        public virtual object GetUISetter(IWindSpeedUIController controller)
        { 
            return null;
        }
    }
}

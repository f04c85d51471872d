/*
 * Wind-speed calculator that keeps every reading and averages their Value fields.
 */
using System.Collections.Generic;
using System.Linq;
using TsControl.Manager.TempPressureProvider;

namespace TsControl.Manager.WindSpeedProvider
{
    public class BaseWindSpeedCalculator : BaseSensorValueCalculator<WindSpeed>
    {
        public BaseWindSpeedReadSetting SensorReadingSetting { get; set; } = new BaseWindSpeedReadSetting();
        protected override WindSpeed getAvgValue(List<WindSpeed> buffer)
        {
            // Enumerable.Average throws InvalidOperationException on an empty buffer; with 2.0 and
            // 4.0 buffered, the result is 3.0.
            return new WindSpeed { Value = buffer.Select(t => t.Value).Average() };
        }

        protected override bool isDataOk(WindSpeed temp)
        {
            return true;
        }
    }
}

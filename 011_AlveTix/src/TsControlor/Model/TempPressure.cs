/*
 * Holds weather values for a measurement, defaulting to 20.0, 1013.25 and zero humidity.
 */
namespace TsControlor.Model
{
    public class TempPressure
    {
        public double Temperature { get; set; } = 20.0;
        public double Pressure { get; set; } = 1013.25;
        public double Humidity { get; set; } = 0.00;
    }
}

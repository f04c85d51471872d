// Stand-in site sensors (not a vendor's firmware): the allavo sensor box, answering its ASCII
// requests — temperature/pressure ("Request,PT"), rain ("Request,rainfall"), wind ("Request,WSD"),
// the protective cover ("Request,coveron"/"coveroff") and the power relay ("Request,pon"/"poff") —
// with the values it is set to. It sits on the instrument's line (GeoComInstrument.Sensors), as the
// box does in the field.
using System.Collections.Generic;
using System.Globalization;

namespace TotalStation
{
    public class SensorBox
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        /// <summary>°C</summary>
        public double Temperature { get; set; } = 20;
        /// <summary>hPa; sent in Pa, as the sensor does</summary>
        public double Pressure { get; set; } = 1013.25;
        public double Humidity { get; set; } = 50;
        public double RainFall { get; set; }
        public double WindSpeed { get; set; }
        public bool CoverOpen { get; private set; }
        public bool PowerOn { get; private set; }

        /// <summary>The answer lines to one request; none for a line the box does not know.</summary>
        public IEnumerable<string> Answer(string line)
        {
            switch (line)
            {
                case "Request,PT":
                    return new[] { "Response,PT," + Temperature.ToString("0.##", inv) + "," + (Pressure * 100).ToString("0.##", inv) + "," + Humidity.ToString("0.##", inv) };
                case "Request,rainfall":
                    return new[] { "Response,rainfall," + RainFall.ToString("0.##", inv) };
                case "Request,WSD":
                    return new[] { "Response,WSD," + WindSpeed.ToString("0.##", inv) };
                case "Request,coveron":
                    CoverOpen = true;
                    return new[] { "Response,coveron" };
                case "Request,coveroff":
                    CoverOpen = false;
                    return new[] { "Response,coveroff" };
                case "Request,pon":
                    PowerOn = true;
                    return new[] { "Response,pon" };
                case "Request,poff":
                    PowerOn = false;
                    return new[] { "Response,poff" };
                default:
                    return new string[0];
            }
        }
    }
}

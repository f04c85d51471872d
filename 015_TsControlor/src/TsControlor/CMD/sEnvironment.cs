/*
 * Holds environment values as public fields, starting at 25, 1015 and 4.
 */
using System.Xml.Serialization;

namespace TsControlor.CMD
{
    public class sEnvironment
    {

		
		public double Temp = 25;

		public double preasure = 1015;

		public double ppm = 4;
    }


}

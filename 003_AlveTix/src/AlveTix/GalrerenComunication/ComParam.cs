/*
 * Holds serial-port settings, defaulting to 9600 baud, 8 data bits, one stop bit and no parity.
 * Static lists give candidate baud rates and data-bit counts.
 */
using System.Collections.Generic;

namespace AlveTix.GalrerenComunication
{
    public class ComParam : IComParam
    {
        public static List<int> BaudRates = new List<int>() { 300, 600, 1200, 4800, 9600, 19200, 38400, 115200 };
        public static List<int> DataBitses = new List<int>() { 8, 6, 7 };
        public string Name { get; set; }

        public string COM { get; set; }

        public int BaudRate { get; set; } = 9600;

        public int DataBits { get; set; } = 8;

        public StopBits StopBits { get; set; } = StopBits.One;

        public Parity Parity { get; set; } = Parity.None;

    }


}

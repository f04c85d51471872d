namespace SerialPortLib
{
    /// <summary>Texts shown for serial port settings.</summary>
    public static class SerialPortHelper
    {
        /// <summary>The baud rate as shown next to the port name, e.g. "9600bps".</summary>
        public static string _BaunRateDis(int baudRate)
        {
            return baudRate + "bps";
        }
    }
}

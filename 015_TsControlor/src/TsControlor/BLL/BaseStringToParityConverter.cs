using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlveTix.GalrerenComunication;

namespace TsControlor.BLL
{
    /// <summary>
    /// Shows a serial port's parity as its name and reads the name back; Parities lists the names
    /// offered in the settings.
    /// </summary>
    public class BaseStringToParityConverter
    {
        public static List<string> Parities { get; } = Enum.GetNames(typeof(Parity)).ToList();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Parity)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.TryParse(value?.ToString(), out Parity parity) ? parity : Parity.None;
        }
    }

    /// <summary>
    /// Shows a serial port's stop bits as their name and reads the name back; StopBitses lists the
    /// names offered in the settings.
    /// </summary>
    public class BaseStringToStopBitsConverter
    {
        public static List<string> StopBitses { get; } = Enum.GetNames(typeof(StopBits)).ToList();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((StopBits)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.TryParse(value?.ToString(), out StopBits stopBits) ? stopBits : StopBits.One;
        }
    }
}

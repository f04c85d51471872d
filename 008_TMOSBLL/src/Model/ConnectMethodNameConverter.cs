/*
 * WPF value converter that shows a ConnectMethod as its description from the
 * ConnMethodNamesDescriptions table of BaseConnArgsSettingBLL<BaseInstrument>, and turns a
 * description back into its ConnectMethod.
 */
namespace TMOS_BLL.Model
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using AlveTix;
    using AlveTix.GalrerenComunication;
    using TsControlor.BLL;
    using TsControlor.Model;

    public class ConnectMethodNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed ConnectMethod, otherwise the cast throws.
            return BaseConnArgsSettingBLL<BaseInstrument>.ConnMethodNamesDescriptions[(ConnectMethod)value];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be non-null for ToString().
            var s = value.ToString();
            // The first entry whose description equals the text gives the result. Unmatched text
            // falls back to ConnectMethod.Bluetooth rather than failing.
            foreach (var item in BaseConnArgsSettingBLL<BaseInstrument>.ConnMethodNamesDescriptions)
            {
                if (s == item.Value)
                {
                    return item.Key;
                }
            }

            return ConnectMethod.Bluetooth;
        }
    }
}

/*
 * Binding converter that divides a numeric value by four, so 200 becomes 50; it works one way
 * only, and ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MyUiLibrary.WPF
{
    public class DoubleDivideFourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // System.Convert turns null into 0.
            var size = System.Convert.ToDouble(value);

            return size / 4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}

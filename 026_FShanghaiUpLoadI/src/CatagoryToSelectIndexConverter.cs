/*
 * Maps category code 99 to selector index 0 and back, and passes every other integer through
 * unchanged, so 3 stays 3.
 */
using System;
using System.Windows.Data;
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    public class CatagoryToSelectIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var i = System.Convert.ToInt32(value);
            if (i == 99)
            {
                return 0;
            }
            else
                return i;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var i = System.Convert.ToInt32(value);
            // A source value of 0 shows as index 0 but is written back as 99. A null value
            // converts to 0, so ConvertBack gives 99.
            if (i == 0)
            {
                return 99;
            }
            else
                return i;
        }
    }
}

/*
 * WPF value converter that turns a PlaneAlarmLevel into a solid brush of its red, green and blue
 * values, for one-way bindings only.
 */
using QuariLor;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace TMOS_DATA.Frm.PlaneAnalysis
{
    public class PlaneAlarmLevelToBrushCoverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var alarmLevel = (TMOS_DAL.MODEL.PlaneAlarmLevel)value;
            // Each channel is cast to byte before Color.FromRgb builds an opaque colour.
            return new SolidColorBrush(Color.FromRgb((byte)alarmLevel.Red, (byte)alarmLevel.Green, (byte)alarmLevel.Blue));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a brush back to a level is not supported.
            throw new NotSupportedException();
        }
    }
}

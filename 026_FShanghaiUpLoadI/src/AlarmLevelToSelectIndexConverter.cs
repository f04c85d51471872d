/*
 * Maps AlarmLeval to a selector index and back: First is 0 and Second is 1. Every other level
 * shows as 2, and every other index converts back to Thrid.
 */
using System;
using System.Windows.Data;
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    /// <summary>
    /// 预警等级转索引转换器
    /// </summary>
    public class AlarmLevelToSelectIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if value is null or is not an AlarmLeval.
            var level = (AlarmLeval)value;
            switch (level)
            {
                case AlarmLeval.First:
                    return 0;
                case AlarmLeval.Second:
                    return 1;
                default:
                    return 2;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i = System.Convert.ToInt32(value);
            switch (i)
            {
                case 0:
                    return AlarmLeval.First;
                case 1:
                    return AlarmLeval.Second;
                // An out-of-range index such as 5 or -1 also falls here and becomes Thrid.
                default:
                    return AlarmLeval.Thrid;
            }
        }
    }
}

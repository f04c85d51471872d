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
            var level = (AlarmLeval)value;
            switch (level)
            {
                case AlarmLeval.一级预警:
                    return 0;
                case AlarmLeval.二级预警:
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
                    return AlarmLeval.一级预警;
                case 1:
                    return AlarmLeval.二级预警;
                default:
                    return AlarmLeval.最低级预警;
            }
        }
    }
}

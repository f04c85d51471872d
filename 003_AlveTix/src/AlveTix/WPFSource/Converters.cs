using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AlveTix.WPFSource
{
    // These converters carry the IValueConverter methods but not the WPF interface itself, so that
    // AlveTix's types load where WPF is absent (Mono), e.g. for the reflection scans of this assembly.

    /// <summary>
    /// 下拉框选中序号与枚举互转：序号为枚举值在Enum.GetValues中的位置
    /// </summary>
    public class SelectedIndexToEnumConverter<T> where T : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is T)
            {
                return Array.IndexOf(Enum.GetValues(typeof(T)), value);
            }
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var values = Enum.GetValues(typeof(T));
            if (value is int index && index >= 0 && index < values.Length)
            {
                return values.GetValue(index);
            }
            return null;
        }
    }

    /// <summary>
    /// 枚举名称与枚举值互转
    /// </summary>
    public class BaseStringToEnumConverter<T> where T : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s && Enum.TryParse(s, out T result))
            {
                return result;
            }
            return null;
        }
    }

    /// <summary>
    /// 校验位名称与Parity互转
    /// </summary>
    public class BaseStringToParityConverter : BaseStringToEnumConverter<Parity>
    {
        public static List<string> Parities { get; } = Enum.GetNames(typeof(Parity)).ToList();
    }

    /// <summary>
    /// 停止位名称与StopBits互转
    /// </summary>
    public class BaseStringToStopBitsConverter : BaseStringToEnumConverter<StopBits>
    {
        public static List<string> StopBitses { get; } = Enum.GetNames(typeof(StopBits)).ToList();
    }
}

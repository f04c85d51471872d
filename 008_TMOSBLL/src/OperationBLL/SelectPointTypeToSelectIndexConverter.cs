/*
 * Converts a SelectPointType enum value to its integer index and back for WPF bindings. The
 * derived class adds IValueConverter to the base methods so bindings can use it as a converter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TMOS_BLL.OperationBLL
{
    public class BaseSelectPointTypeToSelectIndexConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Diagnostics.Debug.Assert(value.GetType() == typeof(SelectPointType));
            // The assert checks the input type only in debug builds. The cast returns the enum's
            // underlying number.
            return (int)(SelectPointType)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SelectPointType)value;
        }
    }
    /// <summary>
    /// SelectPointType 枚举量转换
    /// </summary>
    public class SelectPointTypeToSelectIndexConverter : BaseSelectPointTypeToSelectIndexConverter, IValueConverter
    {

    }
}

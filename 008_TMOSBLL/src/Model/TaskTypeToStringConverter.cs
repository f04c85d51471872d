/*
 * One-way WPF converter that shows a TaskType as its description from
 * ColumnString.TaskTypeDescriptions.
 */
namespace TMOS_BLL.Model
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using TMOS_DAL;
    using TMOS_DAL.MODEL;

    public class TaskTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns an empty string instead of throwing when value is not a TaskType, the table
            // is null, or the key is absent.
            if (!(value is TaskType key && ColumnString.TaskTypeDescriptions != null && ColumnString.TaskTypeDescriptions.ContainsKey(key)))
            {
                return string.Empty;
            }

            return ColumnString.TaskTypeDescriptions[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always yields null, so bindings that use this converter should be
            // one-way.
            return null;
        }
    }
}

/*
 * Maps instrument types to display names and back through
 * BaseInstrumentSettingBLL.InstrumentTypeNames.
 */
using System;
using System.Globalization;
using TsControl.Model;
using TsControlor.BLL;

namespace TsControlor
{
    public class BaseStringToInstrumentTypeConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            InstrumentType it = (InstrumentType)value;
            return BaseInstrumentSettingBLL.InstrumentTypeNames[it];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string targetName = value.ToString();
            // Linear search; the first entry whose name equals the text wins.
            foreach (var h in BaseInstrumentSettingBLL.InstrumentTypeNames)
            {
                if (h.Value == targetName)
                {
                    return h.Key;
                }
            }
            // Text matching no name maps to SokiaNET.
            return InstrumentType.SokiaNET;
        }
    }
}

/*
 * Adds WPF's IValueConverter to the base converters, whose public Convert and ConvertBack already
 * match its signatures.
 */
namespace TsControlor
{
    using System.Windows.Data;
    public class TmFaceToStringConverter : BaseTmFaceToStringConverter, IValueConverter
    {
    }
    public class StringToInstrumentTypeConverter : BaseStringToInstrumentTypeConverter, IValueConverter
    {
    }
}

/*
 * Exposes the inherited instrument-type conversion as a WPF IValueConverter.
 */
using System.Windows.Data;
using TsControl.Model;
using TsControlor.BLL;

namespace TsControlor
{
    public class StringToInstrumentTypeConverter : BaseStringToInstrumentTypeConverter,IValueConverter
    {

    }
}

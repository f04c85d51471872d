/*
 * Exposes the inherited face conversion as a WPF IValueConverter.
 */
using System.Windows.Data;

namespace TsControlor
{
    public class TmFaceToStringConverter : BaseTmFaceToStringConverter, IValueConverter
    {

    }
}

/*
 * Exposes the base class's public Convert and ConvertBack as a WPF IValueConverter, adding no
 * logic.
 */
using System.Windows.Data;

namespace TMOS_BLL.DataBrowseBLL
{
    public class AppendConstrainTypeToStringCnvt : BaseAppendConstrainTypeToStringCnvt, IValueConverter
    {
        public AppendConstrainTypeToStringCnvt() { }
    }
}

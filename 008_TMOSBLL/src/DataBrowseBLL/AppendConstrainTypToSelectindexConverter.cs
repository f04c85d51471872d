/*
 * Binds AppendConstrainType through the generic SelectedIndexToEnumConverter base, adding no
 * members of its own.
 */
using AlveTix.WPFSource;
using System.Windows.Data;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class AppendConstrainTypToSelectindexConverter : SelectedIndexToEnumConverter<AppendConstrainType>, IValueConverter
    {
        
    }
}

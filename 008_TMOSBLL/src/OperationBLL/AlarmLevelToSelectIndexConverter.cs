/*
 * Closes the generic SelectedIndexToEnumConverter over AlarmLeval, adding no members of its own.
 */
using AlveTix.WPFSource;
using System.Windows;
using System.Windows.Controls.Primitives;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class AlarmLevelToSelectIndexConverter : SelectedIndexToEnumConverter<AlarmLeval>
    {
    }
}

/*
 * Ties MsMethod to the inherited SelectedIndexToEnumConverter and adds no members of its own.
 */
namespace TMOS_BLL.Model
{
    using AlveTix.WPFSource;
    using TsControlor.Model;

    public class MeasureMethodToSelectexIndexConverter : SelectedIndexToEnumConverter<MsMethod>
    {
    }
}

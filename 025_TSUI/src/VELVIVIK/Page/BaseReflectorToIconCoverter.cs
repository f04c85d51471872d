/*
 * Maps a ReflectorDefine to a fixed display string chosen by its reflector type, with TAPE further
 * split by ID.
 */
namespace VELVIVIK.Page
{
    public class BaseReflectorToIconCoverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ReflectorDefine, including null, gets the fallback string.
            if (!(value is TsControlor.Model.ReflectorDefine refDef))
            {
                return "\ue9b5";
            }
            switch (refDef.RefressType)
            {
                case TsControlor.CMD.ReflectorType.PRISM:
                    return "\ue674";
                case TsControlor.CMD.ReflectorType.TAPE:
                    // Within TAPE, the L_MINI_PRISM ID is tested before the predefined prism IDs,
                    // so it keeps its own string even if that list contains it; other tape IDs
                    // share the reflectorless string.
                    if (refDef.ID == TsControlor.Model.ReflectorDefine.L_MINI_PRISM.ID)
                    {
                        return "\ue63b";
                    }
                    if (TsControlor.Model.ReflectorDefine.PreDefinePrismIds.Contains(refDef.ID))
                    {
                        return "\ue6a8";
                    }
                    return "\ue6a6";
                case TsControlor.CMD.ReflectorType.REFLECTORLESS:
                    return "\ue6a6";
                case TsControlor.CMD.ReflectorType.MAGNETIC_BASE:
                    return "\ue676";
            }
            return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

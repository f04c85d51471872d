/*
 * Maps an AppendConstrainType value to localized display text through FormatHelper.GetWord. Only
 * the Convert direction is supported.
 */
using QuariLor;
using System;
using System.Globalization;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class BaseAppendConstrainTypeToStringCnvt
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on null or on any boxed value that is not this enum. Any
            // unlisted enum value gets the same text as DistanceRestrict.
            switch ((AppendConstrainType)value)
            {
                case AppendConstrainType.CoordDiffRestrict:
                    return FormatHelper.GetWord("Coordinate_difference_constraint");
                case AppendConstrainType.DistanceRestrict:
                    return FormatHelper.GetWord("Distance_difference_constraint");
                default:
                    return FormatHelper.GetWord("Distance_difference_constraint");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always throws, so bindings that use this converter must not write values back.
            throw new NotSupportedException();
        }
    }
}

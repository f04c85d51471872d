/*
 * Converts between FitType values and their localized display words for WPF bindings, using
 * FormatHelper.GetWord for each name. Convert maps each known value to its word and anything else
 * to the word for None. ConvertBack compares the text with the same words in the same order and
 * falls back to FitType.None.
 */
using QuariLor;
using System;
using System.Windows.Data;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public class FitTypeToChnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed FitType; a null throws on this unboxing cast.
            FitType fitType = (FitType)value;
            switch (fitType)
            {
                case FitType.None:
                    return  FormatHelper.GetWord ("None");
                case FitType.Circle:
                    return FormatHelper.GetWord("Circle");
                case FitType.Ellipse:
                    return FormatHelper. GetWord("Ellipse");
                case FitType.Plane:
                    return FormatHelper.GetWord("Plane");
                case FitType.Cylinder:
                    // Cylinder is shown with the Tunnel word, and ConvertBack maps that word back
                    // to Cylinder.
                    return FormatHelper.GetWord("Tunnel");
                case FitType.Line:
                    return FormatHelper.GetWord("Line");
                default:
                    return FormatHelper.GetWord("None");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // string.Equals is exact and case-sensitive, so text matching no word returns None; a
            // null value throws on ToString.
            if (value.ToString().Equals(FormatHelper.GetWord("None")))
            {
                return FitType.None;
            }
            else if (value.ToString().Equals(FormatHelper.GetWord("Circle")))
            {
                return FitType.Circle;
            }
            else if (value.ToString().Equals(FormatHelper.GetWord("Ellipse")))
            {
                return FitType.Ellipse;
            }
            else if (value.ToString().Equals(FormatHelper.GetWord("Plane")))
            {
                return FitType.Plane;
            }
            else if (value.ToString().Equals(FormatHelper.GetWord("Tunnel")))
            {
                return FitType.Cylinder;
            }
            else if (value.ToString().Equals(FormatHelper.GetWord("Line")))
            {
                return FitType.Line;
            }
            return FitType.None;
        }
    }
}

/*
 * Converts between a visibility and a grid row or column size: Hidden maps to zero length and
 * every other value, Collapsed included, to one star; back, zero gives Hidden and anything else
 * Visible, so Collapsed returns as Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MyUiLibrary.Model
{
    public class WidthToVisConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a Visibility; any other type fails the cast.
            Visibility sta = (Visibility)value;
            if (sta == Visibility.Hidden)
            {
                return new GridLength(0);
            }
            else 
            {
                 return new GridLength( 1, GridUnitType.Star);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          
            if (((GridLength)value).Value == 0)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }
    }
}

/*
 * Maps a ReflectorType to its description and back, using the
 * ReflectorBLL.ReflectorTypiesDescriptions table for both directions.
 */
namespace TMOS_BLL.Model
{
    using TsControlor.CMD;

    public class BaseReflessTypeConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a boxed ReflectorType. Any other type makes the cast throw.
            return ReflectorBLL.ReflectorTypiesDescriptions[(ReflectorType)value];
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value.ToString();
            // Reverse lookup by a linear scan that returns the key of the first entry whose
            // description equals the text. Text that matches nothing falls back to
            // ReflectorType.Refless.
            foreach (var item in ReflectorBLL.ReflectorTypiesDescriptions)
            {
                if (s == item.Value)
                {
                    return item.Key;
                }
            }
            return ReflectorType.Refless;
        }
    }
}

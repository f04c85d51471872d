/*
 * Converts telescope face values to localized Face Left or Face Right text and back. Comparisons
 * use the currently loaded wording.
 */
using QuariLor;
using System;
using System.Globalization;
using TsControlor.CMD;

namespace TsControlor
{   
    public class BaseTmFaceToStringConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TMC_FACE it = (TMC_FACE)value;
            switch (it)
            {
                case TMC_FACE.TMC_FACE_1:
                    return FormatHelper.GetWord("FaceLeft");

                case TMC_FACE.TMC_FACE_2:
                    return FormatHelper.GetWord("FaceRight");
            }
            // Any face value other than the two listed also shows as FaceLeft.
            return FormatHelper.GetWord("FaceLeft");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any text other than the localized FaceLeft word, including unrelated text, converts
            // to TMC_FACE_2.
            if (value.ToString() == FormatHelper.GetWord("FaceLeft"))
            {
                return TMC_FACE.TMC_FACE_1;
            }
            else
                return TMC_FACE.TMC_FACE_2;
        }
    }
}

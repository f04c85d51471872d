/*
 * SDdata extends AngleData with slope distance, tilt and accuracy values, and computes horizontal
 * and vertical distance from SD and Var on every read. The two converter classes carry WPF-style
 * signatures without an interface. One maps InstrumentType to and from the names in
 * BaseInstrumentSettingBLL.InstrumentTypeNames; the other maps TMC_FACE to and from localized
 * left/right words.
 */
using QuariLor;
using System;
using TsControl.Model;
using TsControlor.BLL;
 namespace TsControlor
{
    using TMC_FACE = TsControlor.CMD.TMC_FACE;

    public class SDdata : AngleData, ISd
    {
        public SDdata() { }

        /// <summary>
        /// 原始\斜距
        /// </summary>
        public double SD { get; set; }
        /// <summary>
        /// 横向倾角
        /// </summary>
        public double CrossIncl { get; set; }
        /// <summary>
        /// 纵向倾角
        /// </summary>
        public double LenIncl { get; set; }
        /// <summary>
        /// 角度测量综合精度
        /// </summary>
        public double AngleAcc { get; set; }
        /// <summary>
        /// 平距精度
        /// </summary>
        public double HarAcc { get; set; }
        /// <summary>
        /// 高差精度
        /// </summary>
        public double VarAcc { get; set; }
        /// <summary>
        /// 测距标准偏差
        /// </summary>
        public double SDAcc { get; set; }
        /// <summary>
        /// 平距最终精度 = 水平角精度 * 平距 + 测距标准偏差
        /// </summary>
        public double HDAcc { get; set; }
        /// <summary>
        /// 水平距离(Horizontal-Distance)
        /// </summary>
        public double HD { get => AngCoordCaculater.GetHD(SD, Var); }
        /// <summary>
        /// 垂直距离(Vertical-Distance)
        /// </summary>
        public double VD { get => AngCoordCaculater.GetVD(SD, Var); }

        public float Temperature { get; set; }
        /// <summary>
        /// 本次连续
        /// </summary>
        public double TimeSpent { get; set; }

        public override string ToString()
        {
            // Five comma-separated values: Har, Var, SD and both tilts; the accuracy values,
            // temperature and time are left out.
            return $"{Har},{Var},{SD},{CrossIncl},{LenIncl}";
        }

    }



    public class BaseStringToInstrumentTypeConverter
    {
 
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var objs = (InstrumentType)value;
            // Throws KeyNotFoundException for a type with no name in the table, and the cast
            // throws if value is not an InstrumentType.
            return BaseInstrumentSettingBLL.InstrumentTypeNames[objs];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string res = value.ToString();
            // Returns the first type whose name equals the text; unmatched text falls back to
            // SokiaNET.
            foreach (var curDes in BaseInstrumentSettingBLL.InstrumentTypeNames)
            {
                if (curDes.Value == res) return curDes.Key;
            }
            return InstrumentType.SokiaNET;
        }
    }

    public class BaseTmFaceToStringConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TMC_FACE face = (TMC_FACE)value;
            // Any face other than these two shows the left-face word.
            switch (face)
            {
                case TMC_FACE.TMC_FACE_1:return FormatHelper.GetWord("FaceLeft");
                case TMC_FACE.TMC_FACE_2:return FormatHelper.GetWord("FaceRight");
            }
            return FormatHelper.GetWord("FaceLeft");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any text other than the left-face word, including empty, maps to face 2.
            if(value.ToString()== FormatHelper.GetWord("FaceLeft"))
            {
                return TMC_FACE.TMC_FACE_1;
            }
            else
            {
                return TMC_FACE.TMC_FACE_2;
            }
        }
    }
}

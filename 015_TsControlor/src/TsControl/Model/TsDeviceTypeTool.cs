/*
 * Describes instrument models and looks up their properties. InstrumentTypeDescriptionAttribute
 * holds per-type settings such as the command sender type, system type, brand and four precision
 * figures. A static dictionary from InstrumentType to this attribute is filled once through
 * DescriptionHelper, and the extension methods in InstrumentPrecisionTool read that dictionary. A
 * separate static table maps model-name strings to brand strings for GetInstrumentBrandByTsName,
 * which adds keyword fallbacks for names that are not in the table. InstrumentTypeToChnConverter
 * turns an InstrumentType into text for WPF binding.
 */
using QuariLor.TraverseNet;
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using TsControlor.Manager;

namespace TsControl.Model
{
    public class InstrumentTypeDescriptionAttribute : DescriptionAttribute
    {
        public float ShowIndex { get; set; } = 99;

        /// <summary>
        /// 若不使用自动配置方法 那么该选项为false
        /// </summary>
        public bool IsEnableSetSDMode { get; set; } = false;

        /// <summary>
        /// Defaults to NS10CMDSender when an attribute does not set another sender type.
        /// </summary>
        public Type CmdSenderType { get; set; } = typeof(NS10CMDSender);

        public TsSystemType TsSystemType { get; set; } = TsSystemType.Allavo;

        /// <summary>
        /// 品牌 南方/博飞/全图/莱卡
        /// </summary>
        public string Brand { get; set; } = BRAND_ALLAVO;

        public const string BRAND_SOUTH = "SOUTH";
        public const string BRAND_ALLAVO = "ZALTADEX";
        public const string BRAND_QIANTU = "QIANTU";

        public const string BRAND_ZHONGXING = "ZHONGXING";
        /// <summary>
        /// Same value as BRAND_ALLAVO, so comparing brand strings can't tell these two apart.
        /// </summary>
        public const string BRAND_XINGRUIDA = "ZALTADEX";
        public const string BRAND_SOKIA = "SOKIA";
        public const string BRAND_LEICA = "LEICA";

        /// <summary>
        /// Returned by GetInstrumentBrandByTsName when neither a table entry nor a keyword fallback
        /// matches.
        /// </summary>
        public const string BRAND_UNKNOWN = "UNKNOWN";

        public const string BRAND_TOPCON="TOPCON";
        /// <summary>
        /// inst 角度偶然误差  例如5的精度为5，60的精度为60
        /// </summary>
        public double InstruHarAcc { get; set; } = 1;
        /// <summary>
        /// inst 角度偶然误差  例如5的精度为5，60的精度为60
        /// </summary>
        public double InstruVarAcc { get; set; } = 1;
        /// <summary>
        /// 平面位置测量中误差 单位为mm
        /// </summary>
        public double InstruFixSdError { get; set; } = 1;
        /// <summary>
        /// 高程位置测量中误差 单位为mm
        /// </summary>
        public double InstruProSdError { get; set; } = 1;
        /// <summary>
        /// The description text is passed on to DescriptionAttribute; every other setting comes
        /// from its property setter or its default.
        /// </summary>
        public InstrumentTypeDescriptionAttribute(string description) : base(description)
        {

        }

        public InstrumentPrecision InstrumentPrecision
        {
            get
            {
                // Built on first read and then cached, so later changes to the four precision
                // properties do not reach the returned object.
                if (instrumentPrecision != null) return instrumentPrecision;
                instrumentPrecision = new InstrumentPrecision { InstruHarAcc = InstruHarAcc, InstruVarAcc = InstruVarAcc, InstruFixSdError = InstruFixSdError, InstruProSdError = InstruProSdError };
                return instrumentPrecision;
            }
        }
        private InstrumentPrecision instrumentPrecision = null;

        /// <summary>
        /// 首个字符串为型号名称，第二个值为MANA中的仪器品牌配置
        /// </summary>
        public static Dictionary<string, string> TsNameBrand { get; }
            = new Dictionary<string, string>
            {
                { "NTS-A11R10S",BRAND_SOUTH},
                { "TTS-A61R10S",BRAND_ALLAVO},

                { "NS10(1\")",BRAND_SOUTH},
                { "TS10(1\")",BRAND_ALLAVO},
                { "NS10(0.5\")",BRAND_SOUTH},
                { "NS10-GD(1\")",BRAND_SOUTH},
                { "NS10-GD(0.5\")",BRAND_SOUTH},
                { "TS10(0.5\")",BRAND_ALLAVO},
                { "RS10(1\")",BRAND_ALLAVO},
                { "RS10(0.5\")",BRAND_ALLAVO},

                { "Q7(1\")",BRAND_QIANTU},
                { "TS10A(0.5\")",BRAND_ALLAVO},
                { "TS10A(1\")",BRAND_ALLAVO},
                { "AXIS10(1\")",BRAND_ZHONGXING},
                { "XS10(1\")",BRAND_ZHONGXING},
                { "XS10(0.5\")",BRAND_ZHONGXING},

                {"TS10N(0.5\")",BRAND_QIANTU},
                {"TS10N(1\")",BRAND_QIANTU},
                {"NTT-05S",BRAND_SOUTH},

                { "TS10X(0.5\")",BRAND_QIANTU},
                { "TS10X(1\")",BRAND_QIANTU},
                { "RX05(0.5\")","VEGA"},

                {"NS10(0.45\")",BRAND_SOUTH},

                {"GS10(1\")",BRAND_ZHONGXING },

                {"TS10 Ultra(0.5\")" ,BRAND_ALLAVO},
            };

        /// <summary>
        /// Filled once, when the class is first used. The lookups in InstrumentPrecisionTool index
        /// it directly, so a type without an entry throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<InstrumentType, InstrumentTypeDescriptionAttribute>
            InstrumentTypeDescriptions { get; private set; } = DescriptionHelper.GetDescriptionAttribute<InstrumentType, InstrumentTypeDescriptionAttribute>();

    }

    public static class InstrumentPrecisionTool
    {
        public static InstrumentPrecision GetInstrumentPrecision(this InstrumentType InstrumentType)
        {
            // Returns the cached shared instance, so a caller that changes it changes it for every
            // later caller asking about this type.
            return InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[InstrumentType].InstrumentPrecision;
        }

        public static TsSystemType GetTsSystemType(this InstrumentType instrumentType)
        {
            return InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[instrumentType].TsSystemType;
        }

        /// <summary>
        /// 获取仪器品牌
        /// </summary>
        /// <returns></returns>
        public static string GetInstrumentBrand(this InstrumentType instrumentType)
        {
            return InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[instrumentType].Brand;
        }

        /// <summary>
        /// Every brand returned comes from TsNameBrand or a BRAND_ constant, except "VEGA", which
        /// is written literally in the table for RX05(0.5").
        /// </summary>
        public static string GetInstrumentBrandByTsName(this string tsName)
        {
            // Upper-casing both sides makes the match ignore case. The test is whether a table key
            // contains the given name, not the reverse: "ns10" becomes "NS10", is first found in
            // the key NS10(1") and gives BRAND_SOUTH. An empty name is contained in every key, so
            // it returns the first entry enumerated; a null name throws on ToUpper.
            var replaceStr = tsName.ToUpper();
            foreach (var tsNameBrand in InstrumentTypeDescriptionAttribute.TsNameBrand)
            {
                if (tsNameBrand.Key.ToUpper().Contains(replaceStr))
                {
                    return tsNameBrand.Value;
                }
            }

            // Fallbacks run only when no key contains the name. Leica fragments may appear
            // anywhere in the name and are checked before the Sokia prefixes: "TS30" matches no
            // key, then contains "TS3" and gives BRAND_LEICA, while "IX1200" gives BRAND_SOKIA.
            if (replaceStr.Contains("TS3") || replaceStr.Contains("TS6") || replaceStr.Contains("TS5")
                ||replaceStr.Contains("TCA") ||replaceStr.Contains("TM3")
                ||replaceStr.Contains("TM5") || replaceStr.Contains("TM6"))
            {
                return InstrumentTypeDescriptionAttribute.BRAND_LEICA;
            }

            else if(replaceStr.StartsWith("IX") || replaceStr.StartsWith("NET"))
            {
                return InstrumentTypeDescriptionAttribute.BRAND_SOKIA;
            }

            return InstrumentTypeDescriptionAttribute.BRAND_UNKNOWN;
        }
    }

    public class InstrumentTypeToChnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Returns the enum member's name from ToString, with no translation; a value that is
            // not a boxed InstrumentType fails the unboxing cast.
            return ((InstrumentType)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only conversion to text is supported, and converting a value back throws.
            throw new NotImplementedException();
        }
    }
}

/*
 * Static helpers, mostly extension methods, shared by the program. One group converts between
 * decimal degrees and packed ddd.mmss angle strings in both directions. Another measures and pads
 * text for display where CJK characters take two columns, which ConsoleTable relies on through
 * IsChn. The Formats dictionary is the state the methods share: AddFormat fills it, and the
 * GetWord and GetFormatString methods look labels up in it. The rest splits delimited lines into
 * doubles, packs integers into BCD bytes and converts DateTime to Unix milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 格式化
    /// 转角度
    /// </summary>
    public static class FormatHelper
    {
        /// <summary>
        /// Pattern text for an optional signed decimal at the start of a string.
        /// </summary>
        public const string DoubleTypeStr = @"^(\-?\d+(\.\d+)?)?";
        /// <summary>
        /// Pattern text for a packed angle: an optional minus, the degrees, a dot, two minute
        /// digits, two second digits and an optional tenths digit.
        /// </summary>
        public const string AngleStr = @"(\-?)(\d+)\.(\d\d)(\d\d)(\d?)";

        #region Methods

        /// <summary>
        /// 度转DMS
        /// </summary>
        public static string ToDMS(this double deg, int secdigits = 1, AngleStrFormat angleFormat = AngleStrFormat.NORMAL_ANGLE)
        {
            return DegreeAngToStringAng(deg, secdigits, angleFormat);
        }

        /// <summary>
        /// 度转DMS
        /// </summary>
        public static string DegreeAngToStringAng(this double Deg, int secdigits = 1, AngleStrFormat angleFormat = AngleStrFormat.NORMAL_ANGLE)
        {
            // The sign is taken off first, so the truncations below work on a non-negative value
            // and every part comes out non-negative.
            var sign = Deg >= 0 ? string.Empty : "-";
            Deg = Math.Abs(Deg);
            double d = Math.Truncate(Deg);
            double f = Deg - d;
            double m = Math.Truncate(f * 60);
            // Seconds come from what is left after whole degrees and minutes, then are rounded to
            // tenths. The rounding can reach 60, for example 59.96 s becomes 60.0. That overflow
            // is carried into the minutes and, if the minutes then reach 60, into the degrees.
            double s = Deg - d - m / 60;//求秒数
            s = Math.Round(s * 3600, 1);//转为1位小数的秒
            if (s >= 60)
            {
                s -= 60;
                m++;
                if (m >= 60)
                {
                    m -= 60;
                    d++;
                }
            }
            var ms = Math.Truncate(s);
            // Tenths digit of the seconds. For example, 359.0659 gives d=359 and m=trunc(3.954)=3,
            // and its seconds are 0.0159*3600=57.24, rounded to 57.2, so ms=57 and dm="2".
            // NORMAL_ANGLE then yields "359.03572" and SPA_ANGLE yields "359°03′57.2″".
            string dm = (Math.Truncate(Math.Round(s - ms, 1) * 10)).ToString();
            string degreeChar = angleFormat == AngleStrFormat.NORMAL_ANGLE ? "." : "°";
            string mimChar = angleFormat == AngleStrFormat.NORMAL_ANGLE ? string.Empty : "′";
            string decimalSymbol = angleFormat == AngleStrFormat.NORMAL_ANGLE ? string.Empty : ".";
            string secChar = angleFormat == AngleStrFormat.NORMAL_ANGLE ? string.Empty : "″";
            // Only whether secdigits is positive matters: any positive value gives one decimal
            // digit of seconds, and zero or less gives none.
            if (!(secdigits > 0))
            {
                decimalSymbol = string.Empty;
                dm = string.Empty;
            }
            return string.Format($"{sign}{d}{degreeChar}{m:00}{mimChar}{ms:00}{decimalSymbol}{dm}{secChar}");
        }

        /// <summary>
        /// 度转度分秒字符
        /// </summary>
        public static string DegreeToString(this double Deg)
        {
            return DegreeAngToStringAng(Deg);
        }

        /// <summary>
        /// 角度分秒还原角度
        /// </summary>
        public static double ToDeg(this string Jiao)
        {
            return ParseAngleToDegree(Jiao);
        }


        /// <summary>
        /// 角度分秒转角度
        /// </summary>
        public static double ParseAngleToDegree(this string Jiao)
        {
            // Text that does not parse as a number yields -1.
            if (TryPaseAngleDouble(Jiao, out var val))
                return val;
            else
                return -1;



        }

        /// <summary>
        /// Self-check through Debug.Assert, which only runs in builds with DEBUG defined. The
        /// expected values show the round trip between packed strings and decimal degrees.
        /// </summary>
        public static void TestParseAngleToDegree()
        {
            var v2 = ParseAngleToDegree("124.59562");
            var v = ParseAngleToDegree("359.59599");
            var v3 = ParseAngleToDegree("-359.5959");
            var v4 = ParseAngleToDegree("359.0959");
            var v5 = ParseAngleToDegree("-359.0909");
            Debug.Assert(Math.Abs(v - 359.99997222) < 0.00001);
            Debug.Assert(Math.Abs(v3 - -359.9997222) < 0.00001);
            Debug.Assert(Math.Abs(v4 - 359.1663888) < 0.00001);
            Debug.Assert(Math.Abs(v5 - -359.1525) < 0.00001);
            Debug.Assert(v.DegreeAngToStringAng().StartsWith("359.5959"));
            Debug.Assert(v3.DegreeAngToStringAng().StartsWith("-359.5959"));
            Debug.Assert(v4.DegreeAngToStringAng().StartsWith("359.0959"));
            Debug.Assert(v5.DegreeAngToStringAng().StartsWith("-359.0909"));
            var fr = 359.0659.DegreeAngToStringAng();
            var fr2 = (-359.0606).DegreeAngToStringAng();
            Debug.Assert(fr == "359.03572");
            Debug.Assert(fr2 == "-359.03382");

            fr = 359.0659.DegreeAngToStringAng(0);
            fr2 = (-359.0606).DegreeAngToStringAng(0);
            Debug.Assert(fr == "359.0357");
            Debug.Assert(fr2 == "-359.0338");

            fr = 359.0659.DegreeAngToStringAng(1, AngleStrFormat.SPA_ANGLE);
            fr2 = (-359.0606).DegreeAngToStringAng(1, AngleStrFormat.SPA_ANGLE);
            Debug.Assert(fr == "359°03′57.2″");
            Debug.Assert(fr2 == "-359°03′38.2″");

            fr = 359.0659.DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE);
            fr2 = (-359.0606).DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE);
            Debug.Assert(fr == "359°03′57″");
            Debug.Assert(fr2 == "-359°03′38″");

            fr = 359.0659.DegreeAngToStringAng();
            fr2 = (-359.0606).DegreeAngToStringAng();
            Debug.Assert(Math.Abs(fr.ParseAngleToDegree() - 359.0659) < 0.00002);
            Debug.Assert(Math.Abs(fr2.ParseAngleToDegree() - -359.0606) < 0.00002);

            fr = 359.0659.DegreeAngToStringAng(1, AngleStrFormat.SPA_ANGLE);
            fr2 = (-359.0606).DegreeAngToStringAng(1, AngleStrFormat.SPA_ANGLE);
        }

        /// <summary>
        /// 角度分秒转角度
        /// 因为数字全是用字符串连接的方式表达出来，因此比较容易出现错误。
        /// </summary>
        public static bool TryPaseAngleDouble(this string har, out double dHar)
        {
            // Parsed with the invariant culture, so the dot is the decimal point and commas are
            // accepted as group separators.
            if (!double.TryParse(har, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double dVal0))
            {
                dHar = 0;
                return false;
            }
            double dVal = 0;
            // Reads the number as ddd.mmss: the integer part is degrees, the next two fractional
            // digits are minutes, and the rest are seconds including any further fraction. For
            // example, "359.0959" gives 359 + 9/60 + 59/3600, about 359.1663889.
            var v0 = Math.Truncate(dVal0);
            dVal += v0;
            var v1 = dVal0 - v0;
            v1 *= 100;
            // Rounding to 9 places before truncating keeps a binary artefact such as 5.9999999
            // from losing a whole minute.
            var v1_i = Math.Truncate(Math.Round(v1, 9));
            dVal += v1_i * minPerDegree;
            // Truncation goes toward zero, so for negative input every part stays negative and the
            // parts add up consistently: "-359.0606" gives -(359 + 6/60 + 6/3600). Minute and
            // second digits above 59 are not checked.
            var v2 = v1 - v1_i;
            v2 *= 100;
            dVal += v2 * secondPerDegree;
            dHar = dVal;
            return true;
        }

        /// <summary>
        /// 日志格式化，把汉字算作两个符号
        /// </summary>
        public static string SetString(object obj, int LogColumnWidth = 18)
        {
            if (obj == null)
                return string.Empty;
            var st = obj.ToString();
            for (int i = 0; i < st.Length; i++)
            {
                // Shrinks the pad width by one for every character above code 127, as long as the
                // width is not below the string length. For example, "中文" at width 18 is padded to
                // 16 characters, which fill 18 columns if each shows double width.
                if ((int)st[i] > 127)
                {
                    if (!(LogColumnWidth < st.Length))
                        LogColumnWidth--;
                }
            }
            // A negative alignment pads on the right, i.e. left-aligns, and strings longer than
            // the width are not cut.
            return string.Format("{0,-" + LogColumnWidth.ToString() + "}", st);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Full-width punctuation and symbols that IsChn also treats as double width.
        /// </summary>
        private static char[] chnSymbols = new[] { '）', '（', '°', '′', '″', '、', '》', '《', '∑', '【', '】', '：', '★' };
        /// <summary>
        /// Default separators for GetValues: ASCII comma, full-width comma and space.
        /// </summary>
        private static char[] Spliter = new[] { ',', '，', ' ' };

        #endregion

        private const double minPerDegree = 1 / 60.0;
        private const double secondPerDegree = 1.0 / 3600;

        #region Static Properties

        /// <summary>
        /// Process-wide table from label to composite format string, filled by AddFormat and read
        /// by the GetWord overloads. Nothing here synchronises access to it.
        /// </summary>
        public static Dictionary<string, string> Formats { get; } = new Dictionary<string, string>();

        #endregion

        #region Methods

        /// <summary>
        /// 根据标签返回对应的文字，如果没有则返回原标签
        /// </summary>
        public static string GetWord(this string key, params object[] args)
        {
            return GetFormatString(key, args);
        }

        public static string GetFormatString(this string key, params object[] args)
        {
            var format = GetFormat(key);
            string formatStr;
            // With no format registered, the key itself is not returned; only the arguments are
            // joined with spaces. A format that string.Format rejects, such as one referring to
            // more arguments than given, yields an empty string.
            if (string.IsNullOrEmpty(format))
                return string.Join(" ", args.Select(t => t.ToString()));
            try
            {
                formatStr = string.Format(format, args);
            }
            catch
            {
                formatStr = "";
            }
            return formatStr;
        }

        /// <summary>
        /// 根据标签返回对应的文字，如果没有则返回原标签
        /// </summary>
        public static string GetWord(this string key)
        {
            // A GetWord call with only a key binds to this overload. It returns the stored text
            // unformatted, or the key when none is stored.
            if (Formats.ContainsKey(key))
                return Formats[key];
            else
                return key;
        }

        private static string GetFormat(this string key)
        {
            string format = null;
            if (Formats.ContainsKey(key))
                format = Formats[key];
            return format;
        }

        /// <summary>
        /// 添加新标签
        /// </summary>
        public static void AddFormat(this string key, string value)
        {
            // Adding an existing key overwrites its value.
            if (Formats.ContainsKey(key))
                Formats[key] = value;
            else
                Formats.Add(key, value);
        }

        /// <summary>
        /// 判断char是否是中文或中文符号
        /// </summary>
        public static bool IsChn(char c)
        {
            // CJK Unified Ideographs from U+4E00 to U+9FA5, plus the listed symbols, count as two
            // columns in ConsoleTable.
            if (c >= '\u4e00' && c <= '\u9fa5')
                return true;
            if (chnSymbols.Contains(c))
                return true;
            return false;
        }

        public static double[] GetValues(string line, char[] spliter = null)
        {
            if (spliter == null)
                spliter = Spliter;
            // Empty tokens from adjacent separators and any non-numeric token fail TryParse and
            // are skipped, so the result can be shorter than the token count. Parsing uses the
            // current culture, unlike TryPaseAngleDouble.
            var strValue = line.Split(spliter);
            var data = new List<double>(strValue.Length);
            for (int i = 0; i < strValue.Length; i++)
            {
                if (double.TryParse(strValue[i], out var val))
                    data.Add(val);
            }
            return data.ToArray();
        }

        /// <summary>
        /// 转换成BCD编码。
        /// </summary>
        /// <param name="number">录井参数</param>
        /// <returns>BCD编码</returns>
        public static byte[] IntToBCD(int number)
        {
            // Produces packed BCD with two decimal digits per byte, most significant byte first.
            // Zero gives one zero byte, and a negative number never enters the loop and gives an
            // empty array.
            if (number == 0)
                return new byte[1];
            var lst = new List<byte>();
            while (number > 0)
            {
                int one = number % 10;//个位和十位
                number /= 10;
                int ten = number % 10;
                number /= 10;
                // The low digit goes in the low nibble. 1008600 is taken in pairs from the right
                // as 00, 86, 00 and 1, giving 0x01 0x00 0x86 0x00 after the reversal. An odd digit
                // count leaves a zero high nibble in the first byte.
                var value = (byte)((ten << 4) | one);
                lst.Add(value);
            }
            lst.Reverse();
            return lst.ToArray();
        }


        public static void TestIntToBCD()
        {
            var value = 1008600;
            var bcds = IntToBCD(value);
            foreach (var d in bcds)
            {
                Console.WriteLine("0x" + d.ToString("X2"));
            }
        }

        #endregion


        public static long ToUtcMilliseconds(this DateTime dateTime)
        {
            // DateTimeOffset takes the local zone's offset for the Local and Unspecified kinds and
            // zero for Utc, so an unspecified value is read as local time.
            var utcNow = new DateTimeOffset(dateTime);
            return utcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// As an extension method it can be called on a null reference.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

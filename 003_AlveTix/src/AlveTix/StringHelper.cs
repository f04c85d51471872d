/*
 * String utilities for numbering file and item names, finding common substrings, parsing hex text
 * and checking degree.minute-second angle strings; each method stands alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AlveTix
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 文件名加序号：a.jpg → a(1).jpg，a(1).jpg → a(2).jpg
        /// </summary>
        public static string GetFileNameIncrease(string fileFullName)
        {
            string dir = Path.GetDirectoryName(fileFullName);
            string name = Path.GetFileNameWithoutExtension(fileFullName);
            string ext = Path.GetExtension(fileFullName);
            // The greedy prefix means only a final (n) counts, e.g. a(1)(2) becomes a(1)(3) and
            // a(9).jpg becomes a(10).jpg.
            var m = Regex.Match(name, @"^(.*)\((\d+)\)$");
            string newName = m.Success
                ? $"{m.Groups[1].Value}({int.Parse(m.Groups[2].Value) + 1})"
                : $"{name}(1)";
            // Without a directory part, the bare file name is returned.
            return string.IsNullOrEmpty(dir) ? newName + ext : Path.Combine(dir, newName + ext);
        }

        /// <summary>
        /// 名称与已有名称重复时，末尾数字递增（无数字则加1），直到不重复：section1 → section2
        /// </summary>
        public static string SetNameIncreaseAndNotRepeat(string name, IEnumerable<string> existNames)
        {
            // Nulls are dropped, and the comparison is case-sensitive.
            var names = new HashSet<string>(existNames.Where(t => t != null));
            string result = name;
            while (names.Contains(result))
            {
                // The lazy prefix lets the digits take every trailing digit, and the width is
                // kept: sec009 becomes sec010 and sec99 becomes sec100. A name without digits goes
                // from a to a1 to a2.
                var m = Regex.Match(result, @"^(.*?)(\d+)$");
                result = m.Success
                    ? m.Groups[1].Value + (long.Parse(m.Groups[2].Value) + 1).ToString().PadLeft(m.Groups[2].Value.Length, '0')
                    : result + "1";
            }
            return result;
        }

        /// <summary>
        /// 两个字符串中长度不小于minLength的公共子串（各起点的最长匹配，去重）
        /// </summary>
        public static List<string> GetSameStrings(string str1, string str2, int minLength)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(str1) || string.IsNullOrEmpty(str2))
            {
                return result;
            }
            for (int i = 0; i < str1.Length; i++)
            {
                for (int j = 0; j < str2.Length; j++)
                {
                    int len = 0;
                    // Every pair of start positions takes its longest run, so shorter tails are
                    // listed too: "abc" against "abc" with minLength 2 gives "abc" and "bc".
                    while (i + len < str1.Length && j + len < str2.Length && str1[i + len] == str2[j + len])
                    {
                        len++;
                    }
                    if (len >= minLength)
                    {
                        string same = str1.Substring(i, len);
                        if (!result.Contains(same))
                        {
                            result.Add(same);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 十六进制字符串转字节："AA 0D 0a" → {0xAA,0x0D,0x0A}
        /// </summary>
        public static byte[] HexStrToBytes(string hexStr)
        {
            if (string.IsNullOrEmpty(hexStr))
            {
                return new byte[0];
            }
            // Whitespace and 0x prefixes are removed before the digits are paired; an odd leftover
            // digit is not read.
            string hex = Regex.Replace(hexStr, @"\s|0[xX]", string.Empty);
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// 角度字符串（度.分秒）是否正确
        /// </summary>
        public static bool IsAngleStringCorrect(string angle)
        {
            if (string.IsNullOrWhiteSpace(angle) || !double.TryParse(angle, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double val))
            {
                return false;
            }
            // 小数点后前两位为分，再两位为秒，均须小于60
            double minSec = Math.Abs(val - Math.Truncate(val)) * 100;
            // The small offset keeps a rounding result such as 29.9999999 from turning 30 minutes
            // into 29.
            double min = Math.Truncate(minSec + 1e-9);
            double sec = (minSec - min) * 100;
            return min < 60 && sec < 60 - 1e-9;
        }
    }
}

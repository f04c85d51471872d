/*
 * Compares two version strings after stripping a byte order mark and a trailing bracketed tag,
 * returning false when either cannot be parsed.
 */
using System;
using System.Text.RegularExpressions;

namespace TMOS_BLL.OperationBLL
{
    public static class UpdateVersionComparer
    {
        public static string Normalize(string value)
        {
            // Null becomes empty; a final tag in half- or full-width parentheses, taken from a
            // fixed word list, is removed before trimming.
            return Regex.Replace((value ?? "").Trim().TrimStart('\uFEFF'), "[（(](?:硬加密|软加密|明文|正式|测试)(?:包|版)?[）)]$", "").Trim();
        }

        public static bool TryCompare(string left, string right, out int result)
        {
            result = 0;
            // Accepts an optional v, numeric parts split by dots or underscores and an optional
            // dash suffix, e.g. v1.2_3-beta.2.
            Match a = Regex.Match(Normalize(left), @"^[vV]?(\d+(?:[._]\d+)*)(?:-([A-Za-z0-9.-]+))?$");
            Match b = Regex.Match(Normalize(right), @"^[vV]?(\d+(?:[._]\d+)*)(?:-([A-Za-z0-9.-]+))?$");
            if (!a.Success || !b.Success) return false;

            string[] x = a.Groups[1].Value.Split('.', '_');
            string[] y = b.Groups[1].Value.Split('.', '_');
            // Missing parts count as 0, so 1.2 equals 1.2.0.
            for (int index = 0; index < Math.Max(x.Length, y.Length); index++)
            {
                result = CompareNumber(index < x.Length ? x[index] : "0", index < y.Length ? y[index] : "0");
                if (result != 0) return true;
            }

            string suffixA = a.Groups[2].Value;
            string suffixB = b.Groups[2].Value;
            if (suffixA == suffixB) return true;
            if (suffixA.Length == 0 || suffixB.Length == 0)
            {
                // A version without a suffix ranks above one with a suffix, e.g. 1.0 is greater
                // than 1.0-rc.
                result = suffixA.Length == 0 ? 1 : -1;
                return true;
            }

            string[] partsA = suffixA.Split('.');
            string[] partsB = suffixB.Split('.');
            for (int index = 0; index < Math.Min(partsA.Length, partsB.Length); index++)
            {
                bool numberA = Regex.IsMatch(partsA[index], @"^\d+$");
                bool numberB = Regex.IsMatch(partsB[index], @"^\d+$");
                // Numeric suffix parts compare by value and rank below text parts, text compares
                // case-insensitively, and with equal common parts the longer suffix ranks higher.
                result = numberA && numberB ? CompareNumber(partsA[index], partsB[index])
                    : numberA != numberB ? (numberA ? -1 : 1)
                    : string.Compare(partsA[index], partsB[index], StringComparison.OrdinalIgnoreCase);
                if (result != 0) return true;
            }
            result = partsA.Length.CompareTo(partsB.Length);
            return true;
        }

        /// <summary>
        /// Compares digit strings of any length without parsing: leading zeros are dropped, the
        /// longer string wins, else ordinal order decides, e.g. 010 against 9 gives 1.
        /// </summary>
        private static int CompareNumber(string left, string right)
        {
            left = left.TrimStart('0');
            right = right.TrimStart('0');
            return left.Length != right.Length ? left.Length.CompareTo(right.Length) : string.Compare(left, right, StringComparison.Ordinal);
        }
    }
}

// Stand-in for DevExpress.Utils / DevExpress.Data (the grid vendor's library is not served):
// appearance, text options and display format as plain values that GridView applies to its
// DataGridView cells.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; } = HorzAlignment.Default;
    }

    public class AppearanceObject
    {
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; } = FormatType.None;
        public IFormatProvider Format { get; set; }

        /// <summary>Text of a cell value under this format; null when the format has nothing to say.</summary>
        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value)
                return null;
            if (FormatType == FormatType.Custom && Format != null)
            {
                var formatter = Format.GetFormat(typeof(ICustomFormatter)) as ICustomFormatter;
                if (formatter != null)
                    return formatter.Format(FormatString, value, Format);
            }
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return f.ToString(FormatString, Format);
            return null;
        }
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public static class CurrencyDataController
    {
        /// <summary>Kept for callers; the DataGridView underneath has no such detection.</summary>
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}

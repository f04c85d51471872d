/*
 * Builds a plain-text grid with + - | borders into a StringBuilder that ToString returns. The
 * expected order is an optional SetTitle, then SetColumns, which fixes ColumnCount from the header
 * count and writes the header, then one AddRow per data row. AppendLine adds full-width
 * left-aligned lines. Every width is measured in display columns, where characters accepted by
 * FormatHelper.IsChn count as two. Cells wider than ColumnWidth wrap onto extra lines within the
 * same row.
 */
using System;
using System.Text;

namespace QuariLor
{
    /// <summary>
    /// 方便在控制台输出表格
    /// </summary>
    public class ConsoleTable
    {
        #region Fields

        /// <summary>
        /// Accumulates every border, title and row as it is written; ToString returns its current
        /// contents.
        /// </summary>
        private StringBuilder sb;
        /// <summary>
        /// Per column, the index into the current cell string up to which characters have already
        /// been written. AddRow resets it for each row and advances it as wrapped lines are
        /// emitted.
        /// </summary>
        private int[] columnOutputIndex;

        #endregion

        #region Constructors

        public ConsoleTable(int rowCount, int columnCount)
        {
            ColumnCount = columnCount;
            // The capacity is only an initial size estimate. ColumnWidth still holds its default
            // 18 here, so 2 rows and 2 columns reserve 3*18*3*2 = 324 characters, and the builder
            // grows as needed.
            sb = new StringBuilder((columnCount + 1) * ColumnWidth * (rowCount + 1) * 2);
        }

        #endregion

        #region Properties

        public int ColumnCount { get; set; }

        /// <summary>
        /// Width of each cell in display columns. Changing it after rows are written leaves the
        /// earlier lines at the old width.
        /// </summary>
        public int ColumnWidth { get; set; } = 18;

        #endregion

        #region Methods

        /// <summary>
        /// Replaces ColumnCount with the number of header cells, so from here on the header count
        /// decides the layout regardless of the constructor argument. It writes the top border,
        /// then the header as an ordinary row followed by its border.
        /// </summary>
        public void SetColumns(params string[] columns)
        {
            columnOutputIndex = new int[columns.Length];
            ColumnCount = columns.Length;
            appendRowSplit();
            AddRow(columns);
        }

        /// <summary>
        /// Formats each number with the given delegate and uses the results as headers.
        /// </summary>
        public void SetColumns(Func<double, string> format, params double[] columns)
        {
            var xs = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                var x1 = format.Invoke(columns[i]);
                xs[i] = x1;
            }
            SetColumns(xs);
        }


        /// <summary>
        /// Writes a blank line, a border and a centered title line with no border after it, so a
        /// following SetColumns supplies the line underneath. The title width comes from
        /// ColumnCount as it stands at this call.
        /// </summary>
        public void SetTitle(string title)//设置
        {
            sb.AppendLine();//追加空白行
            appendRowSplit();//追加---
            appendLine(title, true);
        }

        /// <summary>
        /// Writes a left-aligned line across the full table width, then a border.
        /// </summary>
        public void AppendLine(string title)
        {
            appendLine(title);
            appendRowSplit();//追加---

        }

        private void appendLine(string title, bool isAlignCenter = false)
        {
            sb.Append("|");
            int titleLen = 0;//中文字符会占用2个
            foreach (var x in title)
            {
                if (FormatHelper.IsChn(x))
                    titleLen += 2;
                else
                    titleLen++;
            }
            // The inner width is all cells plus the ColumnCount-1 bars between them, so 3 columns
            // of 18 give 56. A title of display width 3 leaves 53, split as 26 spaces before and
            // 27 after when centered. A title wider than the table gets no padding and pushes the
            // closing bar out.
            var left = ColumnCount * ColumnWidth + ColumnCount - 1 - titleLen;
            if (!isAlignCenter)
            {
                sb.Append(title);
                if (left > 0)
                    sb.Append(new string(' ', left));
            }
            else
            {
                int left1 = left / 2;
                int left2 = left - left1;
                if (left1 > 0)
                    sb.Append(new string(' ', left1));
                sb.Append(title);
                if (left2 > 0)
                    sb.Append(new string(' ', left2));

            }
            sb.Append("|");
            sb.AppendLine();
        }

        /// <summary>
        /// Draws a border such as +---+---+ with ColumnWidth dashes per column, matching a row
        /// width of ColumnCount*(ColumnWidth+1)+1.
        /// </summary>
        private void appendRowSplit()
        {
            for (int i = 0; i < ColumnCount; i++)
            {
                sb.Append("+");
                sb.Append(new string('-', ColumnWidth));
            }
            sb.AppendLine("+");
        }

        /// <summary>
        /// Writes one logical row, wrapping any cell wider than ColumnWidth onto extra physical
        /// lines while cells already exhausted show blanks.
        /// </summary>
        public void AddRow(params string[] values_)
        {
            string[] values;
            // Shorter input is padded with single-space cells up to ColumnCount. When the length
            // matches, the caller's array is used directly, so null entries below are replaced
            // within it.
            if (values_.Length == ColumnCount)
                values = values_;
            else
            {
                values = new string[ColumnCount];
                Array.Copy(values_, values, values_.Length);
                for (int i = values_.Length; i < ColumnCount; i++)
                {
                    values[i] = " ";
                }
            }
            if (this.columnOutputIndex == null || this.columnOutputIndex.Length < values.Length)
                this.columnOutputIndex = new int[values.Length];
            var rowCount = 1;
            for (int i = 0; i < values.Length; i++)
            {
                var str = values[i];
                if (str == null)
                {
                    str = values[i] = " ";
                }
                this.columnOutputIndex[i] = 0;
                int len = 0;
                for (int j = 0; j < str.Length; j++)
                {
                    if (FormatHelper.IsChn(str[j]))
                        len += 2;
                    else
                        len += 1;
                }
                // The number of lines for the row is the largest per-cell ceiling of display width
                // over ColumnWidth, so a cell of 20 columns at width 18 needs 2.
                int temp = (int)Math.Ceiling(len * 1.0 / ColumnWidth);
                if (temp > rowCount)
                    rowCount = temp;
            }
            for (int j = 0; j < rowCount; j++)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    var str = values[i];
                    int currentLene = 0;
                    var startIndex = this.columnOutputIndex[i];
                    // Greedily takes characters from where the previous line stopped until the
                    // next one would exceed ColumnWidth, so a two-column character is never split
                    // across lines.
                    for (int b = columnOutputIndex[i]; b < str.Length; b++)
                    {
                        var charLen = FormatHelper.IsChn((char)str[b]) ? 2 : 1;
                        if (charLen + currentLene <= ColumnWidth)
                        {
                            currentLene += charLen;
                            this.columnOutputIndex[i]++;
                        }
                        else
                            break;
                    }

                    sb.Append("|");
                    var tlen = this.columnOutputIndex[i] - startIndex;
                    if (tlen > 0)
                    {
                        // Keeps the Substring range inside the string.
                        if (startIndex + tlen > str.Length)
                            tlen = str.Length - startIndex;
                        var cellPart = str.Substring(startIndex, tlen);

                        sb.Append(cellPart);
                    }
                    // Pads by display width rather than character count, so each cell occupies
                    // exactly ColumnWidth columns.
                    if (ColumnWidth - currentLene > 0)
                        sb.Append(new string(' ', ColumnWidth - currentLene));
                }
                sb.AppendLine("|");
            }
            appendRowSplit();//追加---
        }
        #endregion
        public override string ToString()
        {
            return sb.ToString();
        }

        /// <summary>
        /// Sample run that passes three headers to a table built for two columns; SetColumns
        /// switches the table to three, and the long first header wraps.
        /// </summary>
        public static void Test()
        {
            var t = new ConsoleTable(2, 2);
            t.SetColumns(new[] { "你好啊啊啊啊啊aaaaaaaaaaaaaaa哈啊哈（哈哈）°啊哈′哈″哈", "嘻嘻嘻嘻嘻我好", "大家好" });
            t.AddRow("1", "2", "3");
            Console.WriteLine(t.ToString());
        }
        /// <summary>
        /// Releases the builder and the index array. After this the instance has no builder, so
        /// later appends or ToString dereference null.
        /// </summary>
        public void Dispose()
        {
            if (sb != null)
            {
                sb.Clear();
                sb = null;
            }
            this.columnOutputIndex = null;
        }
    }
}

/*
 * Lays out the data rows of one table across one or more worksheets through EPPlusHelper, where
 * logical column i covers ColumnsWidth[i] physical columns. A caller runs StartTable, then
 * SetCellValue for each cell, then FinishTable, and passes the row and sheet indexes by ref so the
 * splitter can move them. When IsUserPrinter is set and a row would reach MaxRowOfEachSheet,
 * SetCellValue closes the current sheet by merging, styling and fitting it. It then moves to the
 * next sheet index and has the SetTableHeader delegate write the header again. FillRemark writes a
 * labelled remark block in the same paged way, and RemoveNullRow drops DataTable rows holding
 * DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace AlveTix.Excel
{
    /// <summary>
    /// Excel中的一个表，数据部分，可能跨多张表
    /// </summary>
    public class ExcelTableSplitter
    {
        private EPPlusHelper Excel;
        /// <summary>
        /// Physical column count of each logical column, in order. Their sum is ExcelColumnCount,
        /// and their running sums give each logical column's first physical index.
        /// </summary>
        private readonly int[] ColumnsWidth;

        /// <summary>
        /// Excel中列的总数
        /// </summary>
        public int ExcelColumnCount
        {
            get { return ColumnsWidth.Sum(); }
        }

        /// <summary>
        /// 每行数据占几行
        /// </summary>
        public int UseRowsCountPerData { get; set; } = 1;

        /// <summary>
        /// 表标头内容占几行
        /// </summary>
        public readonly int TitleRowsCount;
        /// <summary>
        /// 表头标题占几行
        /// </summary>
        public readonly int HeaderRowsCount;
        /// <summary>
        /// 每张表的行数
        /// </summary>
        public int MaxRowOfEachSheet { get; set; } = 34;

        /// <summary>
        /// 当前行超过了每张表的行数，则创建一张新的表并调用它
        /// </summary>
        public Func<int, int, EPPlusHelper, int> SetTableHeader;

        /// <summary>
        /// 每新创建一张表，触发该委托
        /// </summary>
        public Action<int, int> OnNewSheetCreate;

        /// <summary>
        /// 头部行是否需要复杂结构（影响填充内容的起始行，SetTableContent的调用）
        /// </summary>
        public bool IsComplexHeader { get; set; } = true;

        /// <summary>
        /// 表内容的起始行，在SetTableHeader之后获得
        /// </summary>
        private int TableContentStartRow { get; set; } = 1;

        /// <summary>
        /// 是否帮助自动换行、创建新表
        /// </summary>
        public bool IsUserPrinter { get; set; }

        /// <summary>
        /// SetTableHeader must be assigned before StartTable, because it is invoked without a null
        /// check.
        /// </summary>
        public ExcelTableSplitter(EPPlusHelper excel, int[] columnsWidth, int titleRowsCount = 1, int headerRowsCount = 1)
        {
            Excel = excel;
            ColumnsWidth = columnsWidth;
            TitleRowsCount = titleRowsCount;
            HeaderRowsCount = headerRowsCount;
        }

        public int GetAcutualColumnIndex(int columnIndex)
        {
            // Zero and negative indexes come back unchanged, so logical column 0 starts at
            // physical column 0.
            if (columnIndex < 1)
            {
                return columnIndex;
            }

            // Sums the widths of the columns before this one. With widths {2, 1, 3}, index 2 gives
            // 2 + 1 = 3.
            int column = 0;
            for (int i = 0; i < columnIndex; i++)
            {
                column += this.ColumnsWidth[i];
            }

            return column;
        }

        private void MergedRegion(int firstRow, int lastRow, int sheetIndex)
        {
            // Merges each row's span per logical column. With widths {2, 1, 3}, a row merges
            // columns 0–1, 2–2 and 3–5.
            for (int i = firstRow; i <= lastRow; i++)
            {
                for (int j = 0; j < ColumnsWidth.Length; j++)
                {
                    var col = GetAcutualColumnIndex(j);
                    Excel.MergedRegion(i, i, col, col + ColumnsWidth[j] - 1, sheetIndex);
                }
            }
        }

        public void StartTable(ref int currentRow, ref int sheet)
        {
            // Moves on when the title, the header and one data row would not fit. With 34 rows per
            // sheet and one title row and one header row, currentRow 31 gives 31 + 1 + 1 + 1 = 34,
            // so the table starts at row 0 of the next sheet.
            if (currentRow + 1 + TitleRowsCount + HeaderRowsCount >= MaxRowOfEachSheet && IsUserPrinter)
            {
                sheet++;
                currentRow = 0;
            }

            setTableHeader(ref currentRow, sheet);
        }

        private void setTableHeader(ref int currentRow, int sheet)
        {
            // The delegate gets the start row, the sheet index and the helper, and must return the
            // first row after the header. That row starts the merge, fit and style ranges.
            currentRow = SetTableHeader(currentRow, sheet, Excel);
            TableContentStartRow = currentRow;

            // Without a complex header, the content ranges start one row above the returned row.
            if (!IsComplexHeader)
            {
                TableContentStartRow -= 1;
            }
        }

        public void SetCellValue(ref int currentRow, int column, object value, ref int sheetIndex, string format = null)
        {
            if (IsUserPrinter)
            {
                // With one row per datum and 34 rows per sheet, row 33 gives 33 + 1 >= 34, so the
                // value goes to the next sheet.
                if (currentRow + UseRowsCountPerData >= MaxRowOfEachSheet)
                {
                    // Raised before anything changes, with the old row and the old sheet index.
                    OnNewSheetCreate?.Invoke(currentRow, sheetIndex);

                    //第一张表合并列
                    MergedRegion(TableContentStartRow, currentRow - 1, sheetIndex);
                    //第一张表设置样式
                    Excel.SetRangeCellStyle(TableContentStartRow, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex, 0);
                    // Fits the sheet being closed. From the second sheet on, this also gives every
                    // earlier sheet the widths of the widest one.
                    AutoFitCellSize(currentRow, sheetIndex);

                    // The ref arguments change here, so the caller continues on the new sheet
                    // after its rebuilt header.
                    sheetIndex += 1;
                    currentRow = 0;
                    //设置表头
                    setTableHeader(ref currentRow, sheetIndex);

                    //添加页面时，设置列宽与原页面相同
                    if (sheetIndex > 1)
                    {
                        Excel.SetColumnsWidth(sheetIndex - 1, sheetIndex, ColumnsWidth.Sum());
                    }
                }
            }


            // Uses the possibly moved row and sheet, so the value that caused the break lands on
            // the first content row of the new sheet.
            Excel.SetCellValue(currentRow, column, value, sheetIndex, format);
        }

        /// <summary>
        /// currentRow is the row after the last one written, because merge, fit and style all stop
        /// at currentRow − 1.
        /// </summary>
        public void FinishTable(int currentRow, int sheetIndex)
        {
            // When every width is 1, the sum equals the count, nothing spans several physical
            // columns and merging is skipped.
            if (ExcelColumnCount != ColumnsWidth.Length)
            {
                //合并列
                MergedRegion(TableContentStartRow, currentRow - 1, sheetIndex);
            }

            AutoFitCellSize(currentRow, sheetIndex);

            //设置样式
            Excel.SetRangeCellStyle(TableContentStartRow, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex, 0);

        }

        /// <summary>
        /// Fitting starts HeaderRowsCount rows above the content, so the header rows are fitted
        /// together with the data.
        /// </summary>
        private void AutoFitCellSize(int currentRow, int sheetIndex)
        {
            //设置行高/列宽
            Excel.AutoFitCellSize(TableContentStartRow - HeaderRowsCount, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex);

            if (sheetIndex == 0)
            {
                //仅有一张表，则返回（不需要将每个表设置相同的列宽）
                return;
            }

            // Picks the sheet with the largest total width over the table columns. Because the
            // comparison is strict, the first of several equal sheets wins.
            double sheetWidthMax = double.MinValue;
            int widthIndex = 0;

            for (int i = 0; i <= sheetIndex; i++)
            {
                var w = Excel.GetColumnsWidth(i, 0, ExcelColumnCount - 1);
                if (w > sheetWidthMax)
                {
                    sheetWidthMax = w;
                    widthIndex = i;
                }
            }

            // Every other sheet from 0 to sheetIndex then takes that sheet's widths, so all pages
            // of the table share one column layout.
            for (int i = 0; i <= sheetIndex; i++)
            {
                if (i == widthIndex)
                {
                    continue;
                }

                Excel.SetColumnsWidth(widthIndex, i, ColumnsWidth.Sum());
            }
        }

        /// <summary>
        /// Writes the lines as one remark block: column 0 is merged and labelled "备注", and columns
        /// 1 to ExcelColoumnCount − 1 are merged and hold the lines joined by CRLF, one row per
        /// line. With IsUserPrinter, the block is cut once the row reaches MaxRowOfEachSheet − 2,
        /// which is 32 with 34 rows per sheet, and it continues from row 0 of the next sheet. The
        /// list is shortened in place.
        /// </summary>
        public static void FillRemark(EPPlusHelper excel, ref int currentRowIndex, ref int sheetIndex, List<string> lines, bool IsUserPrinter, int MaxRowOfEachSheet, int ExcelColoumnCount)
        {
            // Leaves one empty row between the preceding content and the remark.
            currentRowIndex += 1;
            //合并单元格起始行
            int spacingStart = currentRowIndex;

            for (int i = 0; i < lines.Count; i++)
            {
                if (IsUserPrinter && currentRowIndex >= MaxRowOfEachSheet - 2)
                {
                    // 合并单元格
                    excel.SetCellValue(spacingStart, 1, string.Join("\r\n", lines.GetRange(0, i)), sheetIndex);
                    excel.MergedRegion(spacingStart, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex);
                    excel.SetRangeCellStyle(spacingStart, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex, excel.REMARK_CELL_STYLE);

                    excel.MergedRegion(spacingStart, currentRowIndex, 0, 0, sheetIndex);
                    excel.SetRangeCellStyle(spacingStart, currentRowIndex, 0, 0, sheetIndex, 0);

                    excel.SetCellValue(spacingStart, 0, "备注", sheetIndex);

                    spacingStart = 0;
                    currentRowIndex = 1;
                    sheetIndex += 1;

                    // Removing the written lines shortens the list and the index is moved back with
                    // it, so later break points refer to the shortened list.
                    lines.RemoveRange(0, i);
                    i = 0;
                }
                else
                {
                    currentRowIndex += 1;
                }

            }

            // Writes the remaining lines on the last sheet used, then copies the previous sheet's
            // column widths onto it.
            excel.SetCellValue(spacingStart, 1, string.Join("\r\n", lines), sheetIndex);
            excel.MergedRegion(spacingStart, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(spacingStart, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex, excel.REMARK_CELL_STYLE);

            excel.MergedRegion(spacingStart, currentRowIndex, 0, 0, sheetIndex);
            excel.SetRangeCellStyle(spacingStart, currentRowIndex, 0, 0, sheetIndex, 0);
            excel.SetCellValue(spacingStart, 0, "备注", sheetIndex);
            excel.SetColumnsWidth(sheetIndex - 1, sheetIndex, ExcelColoumnCount);
        }
    }

    public static class DataTableHelper
    {
        /// <summary>
        /// Extension that removes, in place, every row holding DBNull in any column.
        /// </summary>
        public static void RemoveNullRow(this DataTable dt)
        {
            // The index advances only when a row is kept, because RemoveAt moves the next row into
            // position i. Rows [ok, null, null, ok] visit i = 0, 1, 1, 1.
            for (int i = 0; i < dt.Rows.Count;)
            {
                bool isRemoved = false;
                //把该列中存在null的行，都删掉,columns.Count为数据表的列的数量
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dt.Rows[i][j] == System.DBNull.Value)
                    {
                        dt.Rows.RemoveAt(i);
                        isRemoved = true;
                        break;
                    }
                }
                if (!isRemoved)
                {
                    i++;
                }


            }
        }
    }
}

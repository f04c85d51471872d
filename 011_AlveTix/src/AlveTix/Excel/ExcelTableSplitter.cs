/*
 * Lays out tables on EPPlus worksheets where each logical column spans a set number of physical
 * columns, and, when paging is on, moves the table to a new sheet once rows reach
 * MaxRowOfEachSheet. A caller calls StartTable, which runs the SetTableHeader callback and records
 * where content starts, then writes cells through SetCellValue and ends with FinishTable. On a
 * page break SetCellValue merges, borders and auto-fits the old sheet, then repeats the header on
 * the next one. The row and sheet counters belong to the caller and are passed by ref, so any
 * method that can start a sheet updates them in place. AutoFitCellSize then spreads the widest
 * sheet's column widths to the other sheets, and the static FillRemark writes a remark block that
 * splits across sheets the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveTix.Excel
{
    /// <summary>
    /// 填入更改大小的表格至Excel
    /// </summary>
    public class ExcelTableSplitter
    {
        private EPPlusHelper Excel;

        /// <summary>
        /// 基础表格中，不同列分别占用的宽度
        /// </summary>
        private readonly int[] ColumnsWidth;

        /// <summary>
        /// 每条数据所有至少占用的行数
        /// </summary>
        public int UseRowsCountPerData { get; set; } = 1;

        /// <summary>
        /// 每个sheet最大行数
        /// </summary>
        public int MaxRowOfEachSheet { get; set; } = 34;

        /// <summary>
        /// 表格的标题行数
        /// </summary>
        public readonly int TitleRowsCount = 1;
        /// <summary>
        /// Number of header rows above the content; AutoFitCellSize starts that many rows above
        /// TableContentStartRow, so the header is auto-fitted together with the data.
        /// </summary>
        public readonly int HeaderRowsCount = 1;

        /// <summary>
        /// 设置表格头部
        /// </summary>
        public Func<int, int, EPPlusHelper, int> SetTableHeader;

        /// <summary>
        /// 是否使用分页
        /// </summary>
        public bool IsUserPrinter { get; set; }

        /// <summary>
        /// 表格的扩大后的列数
        /// </summary>
        public int ExcelColumnCount
        {
            // Total physical column count; widths {2,1,3} give 6, so borders and auto-fit run over
            // physical columns 0 to 5.
            get { return ColumnsWidth.Sum(); }
        }

        /// <summary>
        /// First content row, set by setTableHeader from the header callback's return value;
        /// merging, borders and auto-fit all start here, so StartTable must run before cells are
        /// written.
        /// </summary>
        private int TableContentStartRow { get; set; } = 1;

        /// <summary>
        /// 是否复杂表头
        /// </summary>
        public bool IsComplexHeader { get; set; } = true;


        /// <summary>
        /// Called on a page break with the row that triggered it and the sheet index before it is
        /// incremented, before the old sheet is merged and styled.
        /// </summary>
        public Action<int, int> OnNewSheetCreate;

        public ExcelTableSplitter(EPPlusHelper excel, int[] columnsWidth, int titleRowsCount = 1, int headerRowsCount = 1)
        {
            Excel = excel;
            // The array is stored as given, not copied, so later changes to its elements by the
            // caller change the layout.
            ColumnsWidth = columnsWidth;
            TitleRowsCount = titleRowsCount;
            HeaderRowsCount = headerRowsCount;
        }

        /// <summary>
        /// 得到真实的列顺序
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public int GetAcutualColumnIndex(int columnIndex)
        {
            // Index 0 and negative indexes come back unchanged; otherwise the widths of all
            // earlier logical columns are summed, so with widths {2,1,3} logical column 2 starts
            // at physical column 3. Valid indexes go up to ColumnsWidth.Length.
            if (columnIndex < 1)
                return columnIndex;
            int newInde = 0;
            for (int i = 0; i < columnIndex; i++)
            {
                newInde += ColumnsWidth[i];
            }
            return newInde;
        }

        /// <summary>
        /// 合并被换行后的单元格
        /// </summary>
        /// <param name="firstRow">开始行</param>
        /// <param name="lastRow">结束行</param>
        /// <param name="sheetIndex"></param>
        private void MergedRegion(int firstRow, int lastRow, int sheetIndex)
        {
            // Each row is merged column by column and never with other rows, so with widths
            // {2,1,3} every row gets spans 0–1, 2–2 and 3–5.
            for (int i = firstRow; i <= lastRow; i++)
            {
                //合并列
                for (int j = 0; j < ColumnsWidth.Length; j++)
                {
                    int realIndex = GetAcutualColumnIndex(j);
                    Excel.MergedRegion(i, i, realIndex, realIndex + ColumnsWidth[j] - 1, sheetIndex);
                }
            }
        }

        /// <summary>
        /// 开始一个表格
        /// </summary>
        public void StartTable(ref int currentRow, ref int sheet)
        {
            // The title rows, header rows and one spare row must fit below currentRow; with
            // MaxRowOfEachSheet 34 and one title and one header row, a table starting at row 31
            // gives 31+1+1+1 = 34 and moves to row 0 of the next sheet. With paging off the table
            // always stays on the current sheet.
            if(currentRow+1+TitleRowsCount+HeaderRowsCount>=MaxRowOfEachSheet && IsUserPrinter)
            {
                sheet++;
                currentRow = 0;
            }

            setTableHeader(ref currentRow, sheet);
        }

        /// <summary>
        /// 设置表格头部
        /// </summary>
        /// <param name="currentRow"></param>
        /// <param name="sheet"></param>
        private void setTableHeader(ref int currentRow,int sheet)
        {
            // The callback must be set; it writes the header starting at currentRow and returns
            // the row after it, which becomes both the caller's row and the content start.
            currentRow = SetTableHeader(currentRow, sheet, Excel);
            TableContentStartRow = currentRow;
            // With a simple header the content start moves up one row, so the last header row is
            // included in later merges and borders.
            if (!IsComplexHeader)
            {
                TableContentStartRow--;
            }
        }

        /// <summary>
        /// 设置单元格的值
        /// </summary>
        /// <param name="currentRow"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="format"></param>
        public void SetCellValue(ref int currentRow, int column, object value, ref int sheetIndex, string format = null)
        {
            // A break happens when the data would reach the sheet limit; with MaxRowOfEachSheet 34
            // and UseRowsCountPerData 1, writing at row 33 triggers it. Because currentRow is
            // reset and handed back by ref, only the first cell of a data row causes the break and
            // the remaining cells of that row follow it to the new sheet.
            if (IsUserPrinter && currentRow + UseRowsCountPerData >= MaxRowOfEachSheet)
            {
                OnNewSheetCreate?.Invoke(currentRow, sheetIndex);
                //合并单元格
                MergedRegion(TableContentStartRow, currentRow - 1, sheetIndex);
                //设置边框
                Excel.SetRangeCellStyle(TableContentStartRow, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex, 0);
                //设置底部表格为Auto
                AutoFitCellSize(currentRow, sheetIndex);

                //出现换页的逻辑
                sheetIndex++;
                // Resetting to 0 and calling setTableHeader repeats the header on the new sheet
                // and leaves currentRow on its first content row, where this cell's value is then
                // written.
                currentRow = 0;
                setTableHeader(ref currentRow,sheetIndex);

                //当前页面不是第一页
                if (sheetIndex > 1)
                {
                    //设置列宽
                    Excel.SetColumnsWidth(sheetIndex - 1, sheetIndex, ColumnsWidth.Sum());
                }
            }
            // The value goes to the possibly updated row and sheet, so callers must keep using the
            // ref values for the rest of the row.
            Excel.SetCellValue(currentRow, column, value, sheetIndex, format);
        }

        /// <summary>
        /// 完成现在的表格
        /// </summary>
        /// <param name="currentRow"></param>
        /// <param name="sheetIndex"></param>
        public void FinishTable(int currentRow,int sheetIndex)
        {
            // Merging is only needed when some logical column spans more than one physical column;
            // with every width 1 the sum equals the array length and merging is skipped.
            if(ExcelColumnCount!=ColumnsWidth.Length)
            {
                //合并单元格
                MergedRegion(TableContentStartRow, currentRow - 1, sheetIndex);
            }
            //设置顶部表格为Auto
            AutoFitCellSize(currentRow,sheetIndex);
            //设置边框
            Excel.SetRangeCellStyle(TableContentStartRow, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex, 0);
        }

        /// <summary>
        /// 自适应大小
        /// </summary>
        private void AutoFitCellSize(int currentRow,int sheetIndex)
        {
            // Auto-fit covers the header and content rows of the current sheet only; on sheet 0
            // nothing more is done.
            Excel.AutoFitCellSize(TableContentStartRow- HeaderRowsCount, currentRow - 1, 0, ExcelColumnCount - 1, sheetIndex);
            if (sheetIndex == 0)
            { 
                return;
            }
            // Every sheet from 0 to sheetIndex is measured; starting below any width makes the
            // first sheet the first candidate, and the strict comparison keeps the earliest sheet
            // on ties.
            double max = double.MinValue;
            int maxSheetIndex = 0;
            for (int i = 0; i <= sheetIndex; i++)
            {
                var t = Excel.GetColumnsWidth(i, 0, ExcelColumnCount - 1);
                if (t > max)
                {
                    max = t;
                    maxSheetIndex = i;
                }
            }
            // SetColumnsWidth is called from the widest sheet to each other sheet, so all pages
            // end up sharing one set of widths.
            for(int i = 0; i <= sheetIndex; i++)
            {
                if (i == maxSheetIndex)
                    continue;
                Excel.SetColumnsWidth(maxSheetIndex, i, ColumnsWidth.Sum());
            }
        }

        /// <summary>
        /// Writes remark lines into a block whose text is merged across columns 1 to
        /// ExcelColoumnCount-1 and whose label sits in a merged column 0, breaking to a new sheet
        /// two rows before MaxRowOfEachSheet when paging is on.
        /// </summary>
        public static void FillRemark(EPPlusHelper excel, ref int currentRowIndex,ref int sheetIndex, List<string> lines,
            bool IsUserPrinter, int MaxRowOfEachSheet,int ExcelColoumnCount)
        {
            /// 填写备注信息
            lines = new List<string>(lines);
            // The copy made just above lets written lines be removed without touching the caller's
            // list; the increment moves one row down before the block starts.
            currentRowIndex++;
            int RemarkStartRowIndex = currentRowIndex;
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsUserPrinter && currentRowIndex >= MaxRowOfEachSheet - 2)
                {
                    excel.SetCellValue(RemarkStartRowIndex, 1, string.Join("\r\n", lines.GetRange(0, i)), sheetIndex, null);
                    excel.MergedRegion(RemarkStartRowIndex, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex);
                    excel.SetRangeCellStyle(RemarkStartRowIndex, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex, excel.REMARK_CELL_STYLE);
                    excel.MergedRegion(RemarkStartRowIndex, currentRowIndex, 0, 0, sheetIndex);
                    excel.SetRangeCellStyle(RemarkStartRowIndex, currentRowIndex, 0, 0, sheetIndex, 0);
                    excel.SetCellValue(RemarkStartRowIndex, 0, "备注", sheetIndex, null);
                    // On the new sheet the block starts at row 0, and currentRowIndex 1 counts the
                    // current line as already placed there.
                    RemarkStartRowIndex = 0;
                    currentRowIndex = 1;
                    sheetIndex++;
                    // Removes the lines already written; the current line is now at index 0.
                    lines.RemoveRange(0, i);
                    // Setting i to 0 and continuing makes the loop resume at index 1, since the
                    // current line is now at index 0 and is already counted.
                    i = 0;
                    continue;
                }
                currentRowIndex++;
            }
            // The remaining lines are written the same way; with no lines at all an empty one-row
            // block with its label is still produced.
            excel.SetCellValue(RemarkStartRowIndex, 1, string.Join("\r\n", lines), sheetIndex, null);
            excel.MergedRegion(RemarkStartRowIndex, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(RemarkStartRowIndex, currentRowIndex, 1, ExcelColoumnCount - 1, sheetIndex, excel.REMARK_CELL_STYLE);
            excel.MergedRegion(RemarkStartRowIndex, currentRowIndex, 0, 0, sheetIndex);
            excel.SetRangeCellStyle(RemarkStartRowIndex, currentRowIndex, 0, 0, sheetIndex, 0);
            excel.SetCellValue(RemarkStartRowIndex, 0, "备注", sheetIndex, null);
            // Called with the sheet before the current one, the current sheet and the physical
            // column count.
            excel.SetColumnsWidth(sheetIndex - 1, sheetIndex, ExcelColoumnCount);
        }
    }
}

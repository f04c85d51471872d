/*
 * Builds and saves Excel workbooks through one EPPlus package held in a field. An Initial overload
 * creates or loads it, and the editing methods then write values, borders, fonts, colours, widths,
 * merges, charts and print settings. Save or Dispose releases the package, after which Initial
 * must run again. Public methods take zero-based row, column and sheet indexes and add one before
 * calling EPPlus, and every sheet lookup by index goes through getSheet, which appends a sheet
 * when the index is past the end. The static ReadLines opens a file on its own and returns its
 * first sheet as comma-joined lines.
 */
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Style;
using QuariLor;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace AlveTix.Excel
{
    /*
    /使用EPPIUS组件处理Excel文件助手类
      */
    public class EPPlusHelper : IDisposable
    {
        #region fields
        /// <summary>
        /// The package every instance method works on. It is null before Initial and after Dispose,
        /// and both Save overloads dispose it, so Initial must run again before further editing.
        /// </summary>
        private ExcelPackage excel;
        #endregion

        #region properties
        /// <summary>
        /// 最后一次发生的异常
        /// </summary>
        public Exception LastException { get; set; }

        /// <summary>
        /// 标题栏格式
        /// </summary>
        public int TITLE_CELL_STYLE { get; } = 2;
        /// <summary>
        /// 备注格式
        /// </summary>
        public int REMARK_CELL_STYLE { get; } = 1;
        /// <summary>
        /// 最小列宽
        /// </summary>
        public int MinColumnWidth { get; set; } = 15;
        #endregion

        #region functions
        /// <summary>
        /// Starts an empty package with no worksheets; sheets appear later through getSheet or
        /// CreateSheet. On failure the exception is kept in both LastException and the result, and
        /// IsSuccess is not set true.
        /// </summary>
        public CommonExecuteResult Initial()
        {
            var result = new CommonExecuteResult();
            try
            {

                excel = new ExcelPackage();
                result.IsSuccess = true;
                return result;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                result.InnerException = ex;
                return result;
            }
        }

        /// <summary>
        /// Writes to an A1-style address such as "B3" on the given sheet, then applies the default
        /// style: thin borders on all sides, centred, wrapped and indented. A null value leaves the
        /// cell content alone but the cell still gets the style, and the method always returns
        /// true.
        /// </summary>
        public bool SetCellValue(string cell, object Value, int sheetIndex = 0, string format = null)
        {
            var sheet = getSheet(sheetIndex);
            var Cell = sheet.Cells[cell];
            SetCellValue(Cell, Value, format);
            // 设置边框
            SetRangeCellStyle(0, Cell);
            return true;
        }

        /// <summary>
        /// 获取指定列宽度
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public double GetColumnWidth(int sheetIndex, int columnIndex)
        {
            var sheet = getSheet(sheetIndex);
            // Column(n) is one-based, so columnIndex 0 reads column A.
            return sheet.Column(columnIndex + 1).Width;
        }

        /// <summary>
        /// 设置指定列宽度
        /// </summary>
        /// <param name="columnIndex">指定列</param>
        /// <param name="width">宽度</param>
        /// <returns></returns>
        public void SetColumnWidth(int sheetIndex, int columnIndex, double width)
        {
            var sheet = getSheet(sheetIndex);
            sheet.Column(columnIndex + 1).Width = width;
        }

        /// <summary>
        /// Sums the widths of columns startCol through endCol inclusive and returns zero when
        /// endCol is below startCol. Each lookup goes through getSheet, so a missing sheet is
        /// appended.
        /// </summary>
        public double GetColumnsWidth(int sheetIndex, int startCol, int endCol)
        {
            double width = 0;
            for (var i = startCol; i <= endCol; i++)
            {
                width += GetColumnWidth(sheetIndex, i);
            }
            return width;
        }


        /// <summary>
        /// 设置指定范围的列宽度
        /// </summary>
        /// <param name="srcSheetIndex">数值源</param>
        /// <param name="destSheetIndex">宽度复制到</param>
        /// <param name="columnRange">列范围</param>
        /// <returns></returns>
        public void SetColumnsWidth(int srcSheetIndex, int destSheetIndex, int columnRange)
        {
            // Negative indexes, or identical source and destination sheets, do nothing. Otherwise
            // the widths of columns 0 to columnRange - 1 are copied one by one, so columnRange 3
            // copies A, B and C.
            if (srcSheetIndex < 0) return;
            if (destSheetIndex < 0) return;
            if (srcSheetIndex == destSheetIndex) return;
            for (int n = 0; n < columnRange; n++)
            {
                double w = GetColumnWidth(srcSheetIndex, n);
                SetColumnWidth(destSheetIndex, n, w);
            }
        }
        /// <summary>
        /// Zero-based counterpart of the address overload: rowIndex 0 with columnIndex 2 writes
        /// cell C1, and that single cell then receives the default style through the range
        /// overload.
        /// </summary>
        public bool SetCellValue(int rowIndex, int columnIndex, object Value, int sheetIndex, string format = null)
        {
            // rowIndex从0开始
            //  columnIndex从0开始
            var sheet = getSheet(sheetIndex);
            SetCellValue(sheet.Cells[rowIndex + 1, columnIndex + 1], Value, format);
            // 设置边框
            SetRangeCellStyle(rowIndex, rowIndex, columnIndex, columnIndex, sheetIndex);
            return true;
        }

        /// <summary>
        /// 为单元格赋值，如果是数值类型，还会应用文本格式
        /// </summary>
        /// <param name="Cell"></param>
        /// <param name="Value"></param>
        /// <param name="format"></param>
        private void SetCellValue(OfficeOpenXml.ExcelRange Cell, object Value, string format = null)
        {
            // A null value returns before anything is written, so the cell keeps its old value and
            // format.
            if (Value == null) return;
            Cell.Value = Value;
            if (format != null) // 设置指定格式
            {
                // A format is applied only to value-type values; a string passed with a format is
                // written without one.
                if (Value.GetType().IsValueType)
                {
                    Cell.Style.Numberformat.Format = format;
                }
            }
            else if (Value.GetType() == typeof(DateTime)) // 默认日期格式
            {
                // When no format is given, only DateTime values get this default pattern; other
                // values keep whatever format the cell already had.
                Cell.Style.Numberformat.Format = "yyyy/MM/dd HH:mm:ss";
            }
        }

        /// <summary>
        /// 自动调整焦点区域列宽度
        /// </summary>
        /// <param name="firstRow">起始行（从0开始）</param>
        /// <param name="lastRow">终止行索引</param>
        /// <param name="firstCol">起始列（从0开始）</param>
        /// <param name="lastCol">终止列</param>
        /// <param name="MinimumWidth"></param>
        /// <param name="sheetIndex"></param>
        public void AutoFitCellSize(int firstRow, int lastRow, int firstCol, int lastCol, double MinimumWidth, int sheetIndex = 0)
        {
            var sheet = getSheet(sheetIndex);
            // Converts the inclusive zero-based bounds to a one-based EPPlus range and lets EPPlus
            // fit those columns to their content, with MinimumWidth as the lower bound.
            var cells = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            cells.AutoFitColumns(MinimumWidth);
        }

        /// <summary>
        /// 合并单元格
        /// </summary>
        /// <param name="firstRow">起始行（从0开始）</param>
        /// <param name="lastRow">终止行索引</param>
        /// <param name="firstCol">起始列（从0开始）</param>
        /// <param name="lastCol">终止列（从0开始）</param>
        public void MergedRegion(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex = 0)
        {
            // A one-cell region is skipped because there is nothing to merge. Every other region
            // is merged, so rows 0-0 with columns 0-3 merge A1:D1.
            if (firstRow == lastRow && firstCol == lastCol)
            {
                return;
            }
            var sheet = getSheet(sheetIndex);
            var cells = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            cells.Merge = true;
        }

        /// <summary>
        /// Applies one of the cellStyle codes handled by the private overload to a zero-based
        /// inclusive block. TITLE_CELL_STYLE and REMARK_CELL_STYLE hold the codes 2 and 1.
        /// </summary>
        public void SetRangeCellStyle(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex, int cellStyle = 0)
        {
            // An inverted row range returns without touching the sheet; the column bounds are not
            // checked here.
            if (lastRow < firstRow) return;
            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            SetRangeCellStyle(cellStyle, excelRange);

        }

        /// <summary>
        /// Sets the font family of every cell in the block, using the same row guard and index
        /// conversion as SetRangeCellStyle.
        /// </summary>
        public void SetRangeCellFontStyle(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex, string fontName)
        {
            if (lastRow < firstRow) return;

            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            excelRange.Style.Font.Name = fontName;
        }

        /// <summary>
        /// 清除单元格样式
        /// </summary>
        public void CleanCellStyle(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex)
        {
            // Undoes the border and bold parts of what SetRangeCellStyle applies. Alignment, wrap,
            // indent and font size are left as they are.
            if (lastRow < firstRow) return;
            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            excelRange.Style.Border.Left.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Right.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Top.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Bottom.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Font.Bold = false; // 不加粗
        }

        /// <summary>
        /// 设置单元格样式
        /// </summary>
        /// <param name="cellStyle">0:默认，1:备注样式，2:标题样式</param>
        /// <param name="excelRange"></param>
        private static void SetRangeCellStyle(int cellStyle, OfficeOpenXml.ExcelRange excelRange)
        {
            // Every code starts from the same base: thin borders on all four sides, centred both
            // ways, wrapped text and an indent of 2.
            excelRange.Style.Border.Left.Style = ExcelBorderStyle.Thin;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Right.Style = ExcelBorderStyle.Thin;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Top.Style = ExcelBorderStyle.Thin;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; // 文字水平对齐方式
            excelRange.Style.VerticalAlignment = ExcelVerticalAlignment.Center;// 文字垂直对齐方式
            excelRange.Style.WrapText = true;   // 自动换行
            excelRange.Style.Indent = 2;    // 从边框缩进的空格数。
                                            // 设置样式
            switch (cellStyle)
            {
                // Code 1 (remark) only changes the horizontal alignment to left. Any code other
                // than 1 or 2 keeps the base style unchanged.
                case 1:
                    excelRange.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;// 文字水平对齐方式
                    excelRange.Style.WrapText = true;   // 自动换行
                    break;
                // Code 2 (title) adds bold at size 21 on top of the centred base.
                case 2:
                    excelRange.Style.Font.Bold = true; // 加粗
                    excelRange.Style.Font.Size = 21f;
                    break;
            }
        }

        /// <summary>
        /// 设置字体颜色
        /// </summary>
        /// <param name="firstRow"></param>
        /// <param name="lastRow"></param>
        /// <param name="firstCol"></param>
        /// <param name="lastCol"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="color"></param>
        public void SetRangeCellFontColor(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex, Color color)
        {
            // Uses the same row guard and one-based conversion as the other block setters, then
            // hands the colour to the private helper.
            if (lastRow < firstRow) return;
            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            SetRangeCellFontColor(excelRange, color);

        }
        /// <summary>
        /// 设置背景色
        /// </summary>
        /// <param name="firstRow"></param>
        /// <param name="lastRow"></param>
        /// <param name="firstCol"></param>
        /// <param name="lastCol"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="color"></param>
        public void SetRangeCellBackgroundColor(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex, Color color)
        {
            if (lastRow < firstRow) return;
            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            // Sets a solid pattern before the colour, the order EPPlus needs for a fill colour to
            // take effect.
            excelRange.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            excelRange.Style.Fill.BackgroundColor.SetColor(color);
        }
        /// <summary>
        /// 设置字体颜色
        /// </summary>
        /// <param name="excelRange"></param>
        /// <param name="color"></param>
        private static void SetRangeCellFontColor(OfficeOpenXml.ExcelRange excelRange, Color color)
        {
            excelRange.Style.Font.Color.SetColor(color);
        }

        public void SetFontSize(int sheetIndex, int row, int column, int size = 11)
        {
            var sheet = getSheet(sheetIndex);
            // Changes the font size of one cell only, given by zero-based row and column.
            var excelRange = sheet.Cells[row + 1, column + 1, row + 1, column + 1];
            excelRange.Style.Font.Size = size;
        }
        /// <summary>
        /// 移除边框
        /// </summary>
        /// <param name="firstRow"></param>
        /// <param name="lastRow"></param>
        /// <param name="firstCol"></param>
        /// <param name="lastCol"></param>
        /// <param name="sheetIndex"></param>
        public void RemoveBorder(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex)
        {
            // Unlike CleanCellStyle, this has no row-order guard and leaves bold alone; it clears
            // only the four borders.
            var sheet = getSheet(sheetIndex);
            var excelRange = sheet.Cells[firstRow + 1, firstCol + 1, lastRow + 1, lastCol + 1];
            excelRange.Style.Border.Left.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Right.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Top.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
            excelRange.Style.Border.Bottom.Style = ExcelBorderStyle.None;        // HairLime：实线    Dashed :虚线   none : 无格式
        }
        /// <summary>
        /// 创建指定数量的sheet
        /// </summary>
        /// <param name="sheetCount"></param>
        public void CreateSheet(int sheetCount)
        {
            // Adds only the shortfall between sheetCount and the sheets already present, so a
            // count at or below the current number adds nothing.
            var sheetsToAdd = sheetCount - excel.Workbook.Worksheets.Count;
            // 创建sheet
            for (var i = 0; i < sheetsToAdd; i++)
            {
                // Names follow the running count: with one sheet and sheetCount 3, the loop adds
                // "sheet2" and then "sheet3".
                excel.Workbook.Worksheets.Add("sheet" + (excel.Workbook.Worksheets.Count + 1).ToString());
            }
        }
        public void SetPrinter(bool ishorizontal, bool isColumnFillPage = true)
        {

            // Applies only to the worksheets that exist at call time; sheets added afterwards keep
            // their own print settings.
            foreach (var ws in excel.Workbook.Worksheets)
            {
                // 设置打印参数
                //设置Excel中的各个项
                ws.PrinterSettings.Orientation = ishorizontal ? eOrientation.Landscape : eOrientation.Portrait;//设置横向打印
                ws.PrinterSettings.PaperSize = ePaperSize.A4; //默认12号字体 适合导出最大字段数量 水平方向横跨A4纸4张
                // With isColumnFillPage, all columns are scaled onto one page width, while
                // FitToHeight 0 lets the rows run over as many pages as they need.
                if (isColumnFillPage)
                {
                    ws.PrinterSettings.FitToWidth = 1;//宽度为1页
                    ws.PrinterSettings.FitToHeight = 0;//长度为任意  
                }
                // FitToPage is switched on in both cases. When isColumnFillPage is false, the
                // scaling therefore uses whatever FitToWidth and FitToHeight the sheet already
                // had.
                ws.PrinterSettings.FitToPage = true;//自动断页

            }
        }
        public void SetSheetAlias(string name, int sheetIndex = 0)
        {
            // getSheet runs before the name check, so a missing sheet is appended even when the
            // rename is later skipped.
            var sheet = getSheet(sheetIndex);


            // 如果Sheet已有此别名，返回
            foreach (var ws in excel.Workbook.Worksheets)
            {
                // Sheet names must be unique in a workbook. If any sheet, including the target,
                // already has this name, the method returns without renaming.
                if (ws.Name == name) return;
            }

            if (name != sheet.Name)
            {
                sheet.Name = name;
            }
        }

        public CommonExecuteResult<string> Save(string fileName)
        {
            var result = new CommonExecuteResult<string>();

            try
            {
                // FileMode.Create overwrites an existing file. The finally block disposes the
                // package whether or not saving worked, so the helper cannot edit further until
                // Initial runs again.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    excel.SaveAs(fs);
                    excel.Dispose();
                }
                // On success the result carries the file name. On failure the exception is stored
                // in LastException and in the result, and IsSuccess is not set true.
                result.IsSuccess = true;
                return result.SetContent(fileName);

            }
            catch (Exception ex)
            {
                this.LastException = ex;
                result.InnerException = ex;
                return result;
            }
            finally
            {
                excel.Dispose();
            }
        }

        /// <summary>
        /// Writes to a stream the caller supplies. As with the file overload, the finally block
        /// disposes the package whether or not the write works.
        /// </summary>
        public CommonExecuteResult Save(Stream fileStream)
        {
            var result = new CommonExecuteResult();
            try
            {
                excel.SaveAs(fileStream);
                excel.Dispose();
                result.IsSuccess = true;
                return result;

            }
            catch (Exception ex)
            {
                this.LastException = ex;
                result.InnerException = ex;
                return result;
            }
            finally
            {
                excel.Dispose();
            }
        }

        /// <summary>
        /// 释放分配的资源
        /// </summary>
        public void Dispose()
        {
            // Any exception from disposing is swallowed, including the one thrown when excel is
            // already null. The field is then nulled so that a later Initial starts fresh.
            try
            {
                excel.Dispose();
            }
            catch
            {
            }
            excel = null;
        }

        /// <summary>
        /// 创建带数据标记的折线图
        /// </summary>
        /// <param name="sheetIndex"></param>
        /// <param name="positionRange"></param>
        /// <param name="dataRange"></param>
        /// <param name="valueColumnsIndex"></param>
        /// <param name="title"></param>
        /// <param name="CategoryTitle"></param>
        /// <param name="ValueTitle"></param>
        public void CreateLineMarkerChartByMultiColumn(int sheetIndex, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, string title, string CategoryTitle = null, string ValueTitle = null)
        {
            // Uses the first column of dataRange as the X values and LineMarkers as the chart
            // type.
            CreateChartByMultiColumn(sheetIndex, positionRange, dataRange, valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType.LineMarkers, title, CategoryTitle, ValueTitle, dataRange.FirstColumn);
        }

        public void CreateLineMarkerChartByMultiColumn(string sheetName, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, string title, string CategoryTitle = null, string ValueTitle = null)
        {
            // Same as the sheet-index overload, but finds the sheet by name. An unknown name is
            // not appended here, unlike on the index path through getSheet.
            CreateChartByMultiColumn(sheetName, positionRange, dataRange, valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType.LineMarkers, title, CategoryTitle, ValueTitle, xColumn: dataRange.FirstColumn);
        }

        /// <summary>
        /// Maps the public ChartType to EPPlus through ToChartType and takes the X values from the
        /// first column of dataRange.
        /// </summary>
        public void CreateChartByMultiColumn(ChartType chartType, int sheetIndex, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, string title,
            string CategoryTitle = null, string ValueTitle = null)
        {
            CreateChartByMultiColumn(sheetIndex, positionRange, dataRange, valueColumnsIndex, ToChartType(chartType), title, CategoryTitle, ValueTitle, xColumn: dataRange.FirstColumn);

        }
        /// <summary>
        /// 创建图表
        /// </summary>
        /// <param name="chartType"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="positionRange"></param>
        /// <param name="dataRange"></param>
        /// <param name="valueColumnsIndex"></param>
        /// <param name="title"></param>
        /// <param name="xColumnIndex"></param>
        /// <param name="CategoryTitle"></param>
        /// <param name="ValueTitle"></param>
        public void CreateChartByMultiColumn(ChartType chartType, int sheetIndex, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, string title,
            int xColumnIndex = 0, string CategoryTitle = null, string ValueTitle = null)
        {
            // Variant that takes the X column explicitly as a zero-based sheet column; it defaults
            // to 0, which is column A.
            CreateChartByMultiColumn(sheetIndex, positionRange, dataRange, valueColumnsIndex, ToChartType(chartType), title, CategoryTitle, ValueTitle, xColumnIndex);

        }

        /// <summary>
        /// 创建XY散点曲线图
        /// </summary>
        /// <param name="sheetIndex"></param>
        /// <param name="positionRange"></param>
        /// <param name="dataRange"></param>
        /// <param name="valueColumnsIndex"></param>
        /// <param name="title"></param>
        /// <param name="CategoryTitle"></param>
        /// <param name="ValueTitle"></param>
        public void CreateXYScatterSmoothChartByMultiColumn(int sheetIndex, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, string title, string CategoryTitle = null, string ValueTitle = null)
        {
            CreateChartByMultiColumn(sheetIndex, positionRange, dataRange, valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType.XYScatterSmooth, title, CategoryTitle, ValueTitle, dataRange.FirstColumn);
        }

        /// <summary>
        /// Resolves the sheet by index through getSheet, so charting onto a missing index appends a
        /// new sheet.
        /// </summary>
        private void CreateChartByMultiColumn(int sheetIndex, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType eChartType, string title, string CategoryTitle, string ValueTitle, int xColumn)
        {
            var sheet = getSheet(sheetIndex);
            CreateChartByMultiColumn(positionRange, dataRange, valueColumnsIndex, eChartType, title, CategoryTitle, ValueTitle, xColumn, sheet);
        }
        private void CreateChartByMultiColumn(string sheetName, ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType eChartType, string title, string CategoryTitle, string ValueTitle, int xColumn)
        {
            var sheet = this.excel.Workbook.Worksheets[sheetName];
            CreateChartByMultiColumn(positionRange, dataRange, valueColumnsIndex, eChartType, title, CategoryTitle, ValueTitle, xColumn, sheet);
        }
        /// <summary>
        /// Core chart builder. The first row of dataRange holds the series headers, and xColumn and
        /// each entry of valueColumnsIndex are zero-based sheet columns. Every value column becomes
        /// one series over the data rows, plotted against the X column, and the chart is then
        /// placed, sized, titled and styled.
        /// </summary>
        private static void CreateChartByMultiColumn(ExcelRange positionRange, ExcelRange dataRange, int[] valueColumnsIndex, OfficeOpenXml.Drawing.Chart.eChartType eChartType, string title, string CategoryTitle, string ValueTitle, int xColumn, ExcelWorksheet worksheet)
        {
            var xcol = xColumn + 1;
            var chart = (worksheet.Drawings.AddChart(title, eChartType));

            // FirstRow + 1 is the one-based header row, and one more skips it. For dataRange rows
            // 0-10, the series use sheet rows 2-11 and the headers sit in row 1.
            var sRow = dataRange.FirstRow + 2;        // 跳过值域行
            var eRow = dataRange.LastRow + 1;  // 跳过值域行
            // Every series shares these same X cells.
            var xSerieCells = worksheet.Cells[sRow, xcol, eRow, xcol];
            foreach (var vc in valueColumnsIndex)
            {
                var vcol = vc + 1;
                var serie = chart.Series.Add
                (
                worksheet.Cells[sRow, vcol, eRow, vcol],
                xSerieCells);
                serie.Header = CategoryTitle;   // 这个会影响Y轴标题
                // Each series takes its name from the header cell above its column, so the legend
                // shows the column headings.
                serie.HeaderAddress = worksheet.Cells[dataRange.FirstRow + 1, vcol];
            }


            // Placement scales range units by 21 pixels per row and per column, and the width by a
            // further factor of 5. For positionRange rows 12-32 and columns 0-8, that gives top
            // 252, left 0, height 420 and width 840.
            var rowOffset = positionRange.FirstRow * 21;
            var colOffset = positionRange.FirstColumn * 21;
            var cheight = (positionRange.LastRow - positionRange.FirstRow) * 21;
            var cwidth = (positionRange.LastColumn - positionRange.FirstColumn) * 21 * 5;
            chart.SetPosition(rowOffset, colOffset);
            chart.SetSize(cwidth, cheight);
            // Y坐标的标题。
            chart.YAxis.Title.Text = ValueTitle;
            // X坐标的最小值要从第一组行数据取得
            var firstVal = worksheet.Cells[sRow, xcol].Value;
            // Axis bounds are set only when the first X cell holds a value type that parses as a
            // number; text X values leave both bounds unset.
            if (firstVal != null && firstVal.GetType().IsValueType)
            {
                // 设置最小和最大值
                if (double.TryParse(firstVal.ToString(), out double minx))
                {
                    chart.XAxis.MinValue = minx;
                }
                // The maximum comes from the last data row. firstVal is reused for it, so the
                // integer check below looks at this last value.
                firstVal = worksheet.Cells[eRow, xcol].Value;  // 最后一行数据
                if (firstVal != null && double.TryParse(firstVal.ToString(), out double maxx))
                {
                    chart.XAxis.MaxValue = maxx;
                }
                // Integer X values get the format "0", so the axis labels show whole numbers.
                if (firstVal is int)
                { // 设置为整数显示，而不是科学计数格式
                    chart.XAxis.Format = "0";
                }
            }

            // X坐标的标题。
            chart.XAxis.Title.Text = CategoryTitle;
            // 坐标标题的字体大小
            chart.YAxis.Title.Font.Size = 12f;
            chart.XAxis.Title.Font.Size = 12f;
            // 图表标题
            chart.Title.Text = title;
            // 图表标题字体设置
            chart.Title.Font.Size = 15f;
            chart.Title.Font.Bold = true;
            chart.Style = eChartStyle.Style2;
            chart.Legend.Border.LineStyle = OfficeOpenXml.Drawing.eLineStyle.Solid;
        }

        /// <summary>
        /// 创建饼图
        /// </summary>
        /// <param name="dataRange"></param>
        /// <param name="positionRange"></param>
        /// <param name="typeColumn"></param>
        /// <param name="valueColumn"></param>
        /// <param name="title"></param>
        public void CreatePieChartByMultiColumn(int sheetIndex, ExcelRange dataRange, ExcelRange positionRange, int typeColumn, int valueColumn, string title)
        {
            var sheet = getSheet(sheetIndex);
            // The pie draws a single series: values from valueColumn and category labels from
            // typeColumn, both zero-based sheet columns.
            var chart = sheet.Drawings.AddChart(title, OfficeOpenXml.Drawing.Chart.eChartType.Pie) as ExcelPieChart;
            var rowOffset = positionRange.FirstRow * 21;
            // Here the left offset is also multiplied by 5, so positionRange column 2 gives a left
            // offset of 210 pixels.
            var colOffset = positionRange.FirstColumn * 21 * 5;
            // Unlike the line chart, rows start at dataRange.FirstRow + 1, so the first row of the
            // range is plotted as data rather than read as a header. Rows 0-4 map to sheet rows
            // 1-5.
            var s = chart.Series.Add(sheet.Cells[dataRange.FirstRow + 1, valueColumn + 1, dataRange.LastRow + 1, valueColumn + 1],
                sheet.Cells[dataRange.FirstRow + 1, typeColumn + 1, dataRange.LastRow + 1, typeColumn + 1]);
            var cheight = (positionRange.LastRow - positionRange.FirstRow) * 21;
            var cwidth = (positionRange.LastColumn - positionRange.FirstColumn) * 21 * 5;
            chart.SetPosition(rowOffset, colOffset);
            chart.SetSize(cwidth, cheight);
            // 显示大小百分比
            chart.DataLabel.ShowPercent = true;
            // 图表标题
            chart.Title.Text = title;
            // 图表标题字体设置
            chart.Title.Font.Size = 15f;
            chart.Title.Font.Bold = true;
            chart.Style = eChartStyle.Style2;
            chart.Legend.Border.LineStyle = OfficeOpenXml.Drawing.eLineStyle.Solid;
        }

        private static eChartType ToChartType(ChartType t)
        {
            // A plain numeric cast: each ChartType member maps to the eChartType member with the
            // same underlying value.
            return (eChartType)t;
        }

        /// <summary>
        /// 使用excel文件初始化
        /// </summary>
        /// <param name="existFileName">excel文件</param>
        /// <returns></returns>
        public CommonExecuteResult Initial(string existFileName)
        {
            // FileInfo is built outside the try, so an invalid path argument throws to the caller
            // instead of becoming a failed result.
            var file = new System.IO.FileInfo(existFileName);

            try
            {

                // Loads the file into a new package. Unlike the parameterless overload, a failure
                // here is returned in the result but is not copied to LastException.
                this.excel = new ExcelPackage(file);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult(ex);
            }
        }

        /// <summary>
        /// 快捷读操作，常用于一些列数据，不会读取空白行
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="ingoreColumnIndex"></param>
        /// <returns></returns>
        public static string[] ReadLines(string fileName, params int[] ingoreColumnIndex)
        {
            // Opens its own package in a using block, so it neither needs nor touches the instance
            // package.
            var file = new System.IO.FileInfo(fileName);
            using (var p = new ExcelPackage(file))
            {//只在使用的时候实例化，一定要记得Dispose .here i use the using
                // Worksheets[1] is the first sheet. Workbook indexing here is one-based, which
                // matches the sheetIndex + 1 used by getSheet.
                var ws = p.Workbook.Worksheets[1];

                if (ws == null) return new string[0];
                // Dimension is null for a sheet with no cells, and that case returns an empty
                // array.
                if (ws.Dimension == null) return new string[0];
                var startRow = ws.Dimension.Start.Row;
                var startCol = ws.Dimension.Start.Column;
                var endRow = ws.Dimension.End.Row;
                var endCol = ws.Dimension.End.Column;

                var rowCount = endRow - startRow + 1;
                if (rowCount <= 0) return new string[0];

                // ingoreColumnIndex holds one-based sheet column numbers, matching colIndex below.
                // Only entries at or below the last used column reduce the output width.
                var ingoreCount = ingoreColumnIndex.Count(c => c <= endCol);
                // For used columns A-C and an ignore list of {2}, colCount is 2, and a row holding
                // 1, x, 3 becomes "1,3".
                var colCount = endCol - startCol + 1 - ingoreCount;
                if (colCount <= 0)
                    return new string[0];

                var rowsText = new string[rowCount];
                // 索引还是从1开始
                for (int rowIndex = startRow, returnIndex = 0; rowIndex <= endRow; rowIndex++, returnIndex++)
                {
                    var cols = new string[colCount];
                    // 索引还是从1开始
                    for (int colIndex = startCol, _colIndex = 0; colIndex <= endCol; colIndex++)
                    {
                        if (ingoreColumnIndex.Contains(colIndex))
                        {
                            continue;
                        }
                        // An empty cell leaves its slot null, which string.Join writes as nothing.
                        // Every row in the used range therefore yields a line even when it is
                        // blank, such as "," for two empty columns.
                        if (ws.Cells[rowIndex, colIndex] != null && ws.Cells[rowIndex, colIndex].Value != null)
                        {
                            var cellValue = ws.Cells[rowIndex, colIndex].Value.ToString();
                            cols[_colIndex] = cellValue;
                        }
                        // _colIndex advances for every kept column, filled or not, so values stay
                        // aligned with their columns.
                        _colIndex++;
                    }
                    rowsText[returnIndex] = string.Join(",", cols);
                }
                return rowsText;
            }
        }

        /// <summary>
        /// 检查并创建sheet，如不存在则创建，默认按顺序sheetN
        /// </summary>
        /// <param name="sheetIndex"></param>
        /// <returns></returns>
        private ExcelWorksheet getSheet(int sheetIndex)
        {
            // Maps the zero-based sheetIndex onto the one-based collection, so index 0 returns the
            // first sheet.
            if (sheetIndex + 1 <= excel.Workbook.Worksheets.Count)
            {
                return excel.Workbook.Worksheets[sheetIndex + 1];
            }
            else
            {
                // Past the end, exactly one sheet is appended and returned, whatever the index.
                // With one sheet, index 5 appends and returns "sheet2", which afterwards sits at
                // index 1.
                return excel.Workbook.Worksheets.Add("sheet" + (excel.Workbook.Worksheets.Count + 1).ToString());
            }
        }

        /// <summary>
        /// Fits each column of the zero-based block cell by cell and keeps the widest result, never
        /// narrower than MinColumnWidth or the column's starting width. With MinColumnWidth 15, a
        /// starting width of 10 and cells fitting to 8 and then 22: usedWidth starts at 15, the
        /// first fit gives 8 so 15 is restored, the second gives 22, which becomes usedWidth, and
        /// the column ends at 22.
        /// </summary>
        public void AutoFitCellSize(int firstRow, int lastRow, int firstCol, int lastCol, int sheetIndex)
        {
            var sheet = getSheet(sheetIndex);
            for (int c = firstCol; c <= lastCol; c++)
            {
                // 已调整列宽
                var usedWidth = Math.Max(MinColumnWidth, GetColumnWidth(sheetIndex, c));
                for (int r = firstRow; r <= lastRow; r++)
                {
                    var range = sheet.Cells[r + 1, c + 1, r + 1, c + 1];
                    // 只会把宽度拓展，而不会缩小宽度
                    range.AutoFitColumns();
                    // 获取此时宽度
                    var currentWidth = GetColumnWidth(sheetIndex, c);
                    // A fit narrower than the widest width so far is undone, so a short cell later
                    // in the column cannot shrink it.
                    if (usedWidth > currentWidth)
                    { // 恢复原来的宽度
                        SetColumnWidth(sheetIndex, c, usedWidth);
                    }
                    else
                    {
                        // 记录调整之后的宽带
                        usedWidth = Math.Max(MinColumnWidth, currentWidth);
                    }

                }
            }
        }
        #endregion

    }

    /// <summary>
    /// 单元格范围结构体
    /// </summary>
    public class ExcelRange
    {
        /// <summary>
        /// Zero-based, inclusive bounds, as read by the chart methods. This class is distinct from
        /// OfficeOpenXml.ExcelRange, which the helper writes out in full wherever it means the
        /// EPPlus range.
        /// </summary>
        public int FirstRow { get; set; }
        public int LastRow { get; set; }
        public int FirstColumn { get; set; }
        public int LastColumn { get; set; }
    }

    public class ExcelColumnFormat
    {
        public string ColumnName { get; set; }
        public string ExcelFromat { get; set; }
    }
}

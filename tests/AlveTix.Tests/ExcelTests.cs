/*
 * Checks the Excel export helpers against real workbooks. The cases are a table that
 * ExcelTableSplitter splits over sheets with its header repeated, a long remark that FillRemark
 * splits over sheets, removal of DataTable rows with empty cells, and a save that fails. The
 * writing tests build content through EPPlusHelper and save it to a unique temp .xlsx. They read
 * it back with EPPlus or EPPlusHelper.ReadLines and then delete it. Row and sheet indexes are
 * passed by ref so the helpers can move them onto a new sheet.
 */
using System;
using System.Data;
using System.IO;
using AlveTix.Excel;
using OfficeOpenXml;
using Xunit;

namespace AlveTix.Tests
{
    public class ExcelTests
    {
        [Fact]
        public void TableSplitsOverSheetsWithRepeatedHeaderAndIsReadBack()
        {
            var excel = new EPPlusHelper();
            Assert.True(excel.Initial().IsSuccess);
            var table = new ExcelTableSplitter(excel, new[] { 1, 1 })
            {
                IsUserPrinter = true,
                MaxRowOfEachSheet = 5,
                SetTableHeader = (row, sheet, x) =>
                {
                    // The header writer fills one row of the given sheet and returns the next row,
                    // where the records go on.
                    x.SetCellValue(row, 0, "点名", sheet);
                    x.SetCellValue(row, 1, "沉降", sheet);
                    return row + 1;
                }
            };
            int currentRow = 0, sheetIndex = 0;
            table.StartTable(ref currentRow, ref sheetIndex);
            // With MaxRowOfEachSheet 5, the header and P1 to P3 take rows 0 to 3 of sheet one. P4
            // starts sheet two after a new header, so P4 to P6 sit on its rows 2 to 4 in EPPlus's
            // 1-based numbering.
            for (int i = 1; i <= 6; i++)
            {
                table.SetCellValue(ref currentRow, 0, "P" + i, ref sheetIndex);
                table.SetCellValue(ref currentRow, 1, i * 0.5, ref sheetIndex);
                currentRow++;
            }
            table.FinishTable(currentRow, sheetIndex);

            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var saved = excel.Save(file);
            Assert.True(saved.IsSuccess, saved.ErrorMessage);

            // a record that would reach the fifth row goes to a new sheet, which repeats the header
            Assert.Equal(new[] { "点名,沉降", "P1,0.5", "P2,1", "P3,1.5" }, EPPlusHelper.ReadLines(file));
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                Assert.Equal(2, package.Workbook.Worksheets.Count);
                var second = package.Workbook.Worksheets[2];
                Assert.Equal("点名", second.Cells[1, 1].Value);
                Assert.Equal("P4", second.Cells[2, 1].Value);
                Assert.Equal("P6", second.Cells[4, 1].Value);
                // The last value is 6 * 0.5, read back as a double.
                Assert.Equal(3.0, second.Cells[4, 2].Value);
            }
            // With the extra argument 2, the same first-sheet rows come back as their first cells
            // only.
            Assert.Equal(new[] { "点名", "P1", "P2", "P3" }, EPPlusHelper.ReadLines(file, 2));
            File.Delete(file);
        }

        [Fact]
        public void LongRemarkIsSplitAtEachSheetsRowLimit()
        {
            var excel = new EPPlusHelper();
            excel.Initial();
            var lines = new System.Collections.Generic.List<string>();
            for (int i = 1; i <= 12; i++)
                lines.Add("L" + i);
            int currentRow = 0, sheetIndex = 0;
            ExcelTableSplitter.FillRemark(excel, ref currentRow, ref sheetIndex, lines, true, 8, 3);
            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Assert.True(excel.Save(file).IsSuccess);

            // five lines fit on the first sheet, six on each later one
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                // The remark is read from column 2 with carriage returns removed, so line breaks
                // compare as bare \n whatever the writer used.
                string Text(int sheet, int row) => ((string)package.Workbook.Worksheets[sheet].Cells[row, 2].Value).Replace("\r", "");
                Assert.Equal(3, package.Workbook.Worksheets.Count);
                // Twelve lines split as 5 + 6 + 1, which gives three sheets; the first remark sits
                // on row 2 and the later ones on row 1.
                Assert.Equal("L1\nL2\nL3\nL4\nL5", Text(1, 2));
                Assert.Equal("L6\nL7\nL8\nL9\nL10\nL11", Text(2, 1));
                Assert.Equal("L12", Text(3, 1));
            }
            File.Delete(file);
        }

        [Fact]
        public void RowsWithAnEmptyCellAreRemoved()
        {
            var dt = new DataTable();
            dt.Columns.Add("a");
            dt.Columns.Add("b");
            dt.Rows.Add("1", DBNull.Value);
            dt.Rows.Add("2", "x");
            dt.Rows.Add(DBNull.Value, "y");
            dt.Rows.Add("3", "z");

            // The first and third rows each hold one DBNull and are dropped; the other two keep
            // their order.
            dt.RemoveNullRow();

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("2", dt.Rows[0]["a"]);
            Assert.Equal("3", dt.Rows[1]["a"]);
        }

        [Fact]
        public void SavingToAnUnwritablePathFails()
        {
            var excel = new EPPlusHelper();
            excel.Initial();
            excel.SetCellValue(0, 0, "x", 0);
            // The folder does not exist, so the save fails; the helper reports it through the
            // result and LastException instead of throwing.
            var res = excel.Save(Path.Combine(Path.GetTempPath(), "no-such-dir-" + Guid.NewGuid().ToString("N"), "a.xlsx"));
            Assert.False(res.IsSuccess);
            Assert.NotNull(excel.LastException);
        }
    }
}

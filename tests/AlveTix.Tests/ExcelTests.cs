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
                    x.SetCellValue(row, 0, "点名", sheet);
                    x.SetCellValue(row, 1, "沉降", sheet);
                    return row + 1;
                }
            };
            int currentRow = 0, sheetIndex = 0;
            table.StartTable(ref currentRow, ref sheetIndex);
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
                Assert.Equal(3.0, second.Cells[4, 2].Value);
            }
            Assert.Equal(new[] { "点名", "P1", "P2", "P3" }, EPPlusHelper.ReadLines(file, 2));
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
            var res = excel.Save(Path.Combine(Path.GetTempPath(), "no-such-dir-" + Guid.NewGuid().ToString("N"), "a.xlsx"));
            Assert.False(res.IsSuccess);
            Assert.NotNull(excel.LastException);
        }
    }
}

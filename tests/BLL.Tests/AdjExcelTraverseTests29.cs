using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using OfficeOpenXml;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using Xunit;

namespace BLL.Tests
{
    /// <summary>The classic adjustment report (AdjExcel) of an attached traverse, from the report window's job.</summary>
    public class AdjExcelTraverseTests29
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public async Task Classic_adjustment_report_of_an_attached_traverse_lists_the_known_sides_without_their_error()
        {
            var db = ProjectDb.CreateProject("i29f_blltest_adjexcel", account);
            var dir = Path.Combine(Path.GetTempPath(), "i29f_blltest_adjexcel");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                // from the known station A (backsight B) through ST1 and ST2 to the known station C (foresight D)
                var (project, task) = AdjustmentReportTests.Measure(db, account, "TraverseAdjustor",
                    new[] { ("B", 900.0, 900.0, 99.5, true), ("A", 1000.0, 1000.0, 100.0, true), ("ST1", 1030.0, 1100.0, 100.3, false),
                            ("ST2", 1060.0, 1180.0, 100.6, false), ("C", 1000.0, 1260.0, 101.0, true), ("D", 900.0, 1300.0, 100.2, true) },
                    ("A", new[] { "B", "ST1" }), ("ST1", new[] { "A", "ST2" }), ("ST2", new[] { "ST1", "C" }), ("C", new[] { "ST2", "D" }));
                var window = new OutPutReportBLL { SelectProj = project, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, SelectReportHandler = new AdjExcel() };
                var res = (CommonExecuteResult<System.Collections.Generic.List<string>>)await window.OutPutReport(dir);
                Assert.True(res.IsSuccess, res.InnerException?.ToString());
                using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
                {
                    // the side table's rows (the only ones with a numeric azimuth): No., station, target, azimuth, MA, S, MS, S/MS
                    var rows = pkg.Workbook.Worksheets.Where(ws => ws.Dimension != null).SelectMany(ws => Enumerable.Range(1, ws.Dimension.End.Row)
                        .Select(r => Enumerable.Range(1, 8).Select(col => ws.Cells[r, col]).ToList())).ToList();
                    var ab = rows.Single(r => r[1].Text == "A" && r[2].Text == "B" && r[3].Value is double);
                    Assert.Equal(Math.Sqrt(2) * 100, (double)ab[5].Value, 4);
                    Assert.Null(ab[6].Value);
                    var st2c = rows.Single(r => r[1].Text == "ST2" && r[2].Text == "C" && r[3].Value is double);
                    Assert.Equal(Math.Sqrt(60 * 60 + 80 * 80), (double)st2c[5].Value, 4);
                    Assert.NotNull(st2c[6].Value);
                }
            }
            finally
            {
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }
    }
}

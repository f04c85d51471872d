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
    public class AdjExcelTraverseTests
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public async Task Classic_adjustment_report_of_an_attached_traverse_lists_the_known_sides_without_their_error()
        {
            var db = ProjectDb.CreateProject("blltest_adjexcel", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_adjexcel");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                // from the known station A (backsight B) through ST1 and ST2 to the known station C (foresight D)
                var (project, task) = AdjustmentReportTests.Measure(db, account, "TraverseAdjustor",
                    new[] { ("B", 900.0, 900.0, 99.5, true), ("A", 1000.0, 1000.0, 100.0, true), ("ST1", 1050.0, 1080.0, 100.3, false),
                            ("ST2", 1020.0, 1160.0, 100.6, false), ("C", 1000.0, 1260.0, 101.0, true), ("D", 900.0, 1300.0, 100.2, true) },
                    ("A", new[] { "B", "ST1" }), ("ST1", new[] { "A", "ST2" }), ("ST2", new[] { "ST1", "C" }), ("C", new[] { "ST2", "D" }));
                // every distance read with a few millimetres of error, so that each side has its own MS
                foreach (var (st, target, mm) in new[] { ("A", "ST1", 4.0), ("ST1", "A", -3.0), ("ST1", "ST2", 0.5), ("ST2", "ST1", 1.0), ("ST2", "C", -6.0), ("C", "ST2", 5.0) })
                    Assert.True(new ChBLL(db, account).Update(c => c.dAvgSD, c => c.dAvgSD + mm / 1000, c => c.TaskId == task.ID && c.StationName == st && c.POINT_NAME == target));
                var window = new OutPutReportBLL { SelectProj = project, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, SelectReportHandler = new AdjExcel() };
                var res = (CommonExecuteResult<System.Collections.Generic.List<string>>)await window.OutPutReport(dir);
                Assert.True(res.IsSuccess, res.InnerException?.ToString());
                using (var pkg = new ExcelPackage(new FileInfo(res.Content.Single())))
                {
                    // the side table's rows (the only ones with a numeric azimuth): No., station, target, azimuth, MA, S, MS, S/MS
                    var rows = pkg.Workbook.Worksheets.Where(ws => ws.Dimension != null).SelectMany(ws => Enumerable.Range(1, ws.Dimension.End.Row)
                        .Select(r => Enumerable.Range(1, 8).Select(col => ws.Cells[r, col]).ToList())).ToList();
                    Func<string, string, System.Collections.Generic.List<ExcelRange>> row = (st, target) => rows.Single(r => r[1].Text == st && r[2].Text == target && r[3].Value is double);
                    var ab = row("A", "B");
                    Assert.Equal(Math.Sqrt(2) * 100, (double)ab[5].Value, 4);
                    Assert.Null(ab[6].Value);
                    var st2c = row("ST2", "C");
                    Assert.Equal(Math.Sqrt(20 * 20 + 100 * 100), (double)st2c[5].Value, 2);
                    Assert.NotNull(st2c[6].Value);
                    // a side's forward and reverse rows both show that side's MS
                    foreach (var (from, to) in new[] { ("A", "ST1"), ("ST1", "ST2"), ("ST2", "C") })
                        Assert.Equal((double)row(to, from)[6].Value, (double)row(from, to)[6].Value, 6);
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

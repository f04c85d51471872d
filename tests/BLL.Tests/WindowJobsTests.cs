/*
 * Drives two window jobs end to end against a scratch project database: the project page's repair
 * of a table that lost a column, and the Excel export window writing three traverse reports. Each
 * test gets a database name from ProjectDb.CreateProject with an account, makes the BLL calls in
 * the order the window makes them, and drops that database in a finally block, so a failed
 * assertion still cleans up. The export test also removes its temporary folder there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using QuariLor;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// Jobs of T-MOS-DATA windows run through the calls the windows make: the project page's repair button,
    /// the traverse reports of the Excel export window (Frm_OutputExcelChoose).
    /// </summary>
    public class WindowJobsTests
    {
        [Fact]
        public async Task Project_page_repair_brings_back_a_lost_column_of_a_project_opened_in_this_process()
        {
            // Uses the account of the current setting, while the export test below asks for the
            // MySQL account explicitly.
            var account = DBSetting.GetSetting();
            var db = ProjectDb.CreateProject("blltest_pagerepair", account);
            try
            {
                var pj = new TMOSProject { ProjectName = "R", DBName = db };
                var bll = new ProjBLL();
                // The project is made current before the column is dropped, so the repair has to
                // deal with damage done after the project was opened in this process.
                await bll.SetProjectAsCurrentProject(pj, true);
                // The column is removed with raw SQL, outside any BLL, on the table name
                // ProjectDb.Table returns for this database and account.
                ProjectDb.Query(db, account, "ALTER TABLE " + ProjectDb.Table(db, account, "fmos_studypoint") + " DROP COLUMN Mileage");

                await bll.RepairSelectedProjects(new List<TMOSProject> { pj });

                // The column list is read straight from the database rather than through the BLL,
                // so the assertion sees what the repair wrote.
                Assert.Contains("Mileage", ProjectDb.Columns(db, account, "fmos_studypoint"));
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public async Task Excel_export_window_writes_the_traverse_reports()
        {
            var account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);
            var db = ProjectDb.CreateProject("blltest_traverse_reports", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_traverse_reports");
            Directory.CreateDirectory(dir);
            try
            {
                ReportFamilyTests.ProgramStart();
                // Points laid out like AdjustCycleTests.Points, ST1 the only one flagged false; A
                // reads B and ST1, ST1 reads A and C, C reads ST1 and D, a line from B-A to C-D
                // through ST1.
                var (project, task) = AdjustmentReportTests.Measure(db, account, "TraverseAdjustor",
                    new[] { ("B", 900.0, 900.0, 99.5, true), ("A", 1000.0, 1000.0, 100.0, true), ("ST1", 1030.0, 1100.0, 100.3, false), ("C", 1000.0, 1200.0, 101.0, true), ("D", 900.0, 1300.0, 100.2, true) },
                    ("A", new[] { "B", "ST1" }), ("ST1", new[] { "A", "C" }), ("C", new[] { "ST1", "D" }));
                // the window: its BLL refreshed for the project and task, a report chosen, the folder given
                var window = new OutPutReportBLL { SelectProj = project, Task = task };
                // Refresh has to succeed before ReportHandlers is searched below.
                Assert.True(await window.Refresh());
                // Minimum and maximum cycle both 1, the single measured cycle.
                window.SelectMinCyc = window.SelectMaxCyc = 1;
                foreach (var report in new[] { typeof(ApproAdjExcel), typeof(ElevationReport), typeof(ChExcel) })
                {
                    // Single throws unless exactly one handler of this report type is offered.
                    window.SelectReportHandler = window.ReportHandlers.Single(h => h.GetType() == report);
                    // The result carries the paths of the written files; exactly one is expected
                    // per report.
                    var res = (CommonExecuteResult<List<string>>)await window.OutPutReport(dir);
                    Assert.True(res.IsSuccess, report.Name + ": " + res.ErrorMessage);
                    Assert.True(File.Exists(res.Content.Single()));
                }
            }
            finally
            {
                ProjectDb.Drop(db, account);
                // Recursive delete, since the reports are still in the folder.
                Directory.Delete(dir, true);
            }
        }
    }
}

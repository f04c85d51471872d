/*
 * Each test creates its own MySQL project database and stores Cyc rows through a CycBLL built from
 * the task's adjustor name. It then sets up a CalAccCheckExcel with the project, task, cycle
 * range, UserData and output folder, calls outPut, and opens the first file with EPPlus. The
 * finally block drops the database and deletes the folder even when an assertion fails, so a
 * failed run leaves no project database behind.
 */
using System;
using System.IO;
using System.Linq;
using AlveTix;
using OfficeOpenXml;
using TMOS_BLL;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// An Excel report handler (the calculation-accuracy check) writes a workbook from a project's cycle table:
    /// a point whose stated change differs from the one its raw observations give gets its own sheet.
    /// </summary>
    public class ExcelReportTests
    {
        /// <summary>
        /// MySQL account settings from ProjectDb, used both to create the database and to open it
        /// through the BLLs.
        /// </summary>
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public void Accuracy_check_writes_a_sheet_for_the_point_whose_change_the_raw_data_do_not_give()
        {
            // CreateProject returns the database name that the BLLs and the report's project use.
            var db = ProjectDb.CreateProject("blltest_calacc", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_calacc");
            Directory.CreateDirectory(dir);
            try
            {
                // The task is not stored; its ID is set by hand to 1 so it matches the rows'
                // TaskId = 1.
                var task = new TMOSTask { ID = 1, TaskName = "T1" };
                // 50 mm stated in N, while the raw angles and distance did not change
                var cycs = new CycBLL(task.GetAdjustorName(), db, account);
                // LastException as the message shows the storage error if AddRange fails. The raw
                // values (SD 100, Har 45, Var 90) stay unchanged while This_dN states 50.
                Assert.True(cycs.AddRange(new[] { new Cyc { TaskId = 1, CYC = 1, PointId = 7, POINT_NAME = "P1", StationName = "ST1",
                    dAvgSD = 100, dAvgHar = 45, dAvgVar = 90, This_dN = 50, Time = new DateTime(2024, 1, 1) } }), cycs.LastException?.ToString());

                // Only DBName is set on the project; the report reaches the data through that
                // name.
                var report = new CalAccCheckExcel { SelectProject = new TMOSProject { DBName = db } };
                report.SelectTask = task;
                report.SelectStartCyc = 1;
                report.SelectEndCyc = 1;
                report.UserData = "1";
                report.FileDir = dir;
                var res = report.outPut();

                Assert.True(res.IsSuccess, res.InnerException?.ToString());
                using (var pkg = new ExcelPackage(new FileInfo(res.Content[0])))
                {
                    // The first sheet is named after the point. A1 joins station and point as
                    // "ST1_P1", row 3 is cycle 1, and column 9 shows the stated change of 50.
                    var sheet = pkg.Workbook.Worksheets[1];
                    Assert.Equal("P1", sheet.Name);
                    Assert.Equal("ST1_P1", sheet.Cells[1, 1].Text);
                    Assert.Equal("1", sheet.Cells[3, 1].Text);
                    Assert.Equal(50.0, Convert.ToDouble(sheet.Cells[3, 9].Value));
                }
            }
            finally
            {
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Accuracy_check_sheet_keeps_the_epochs_before_the_batch_where_the_point_turns_abnormal()
        {
            // A database name of its own, different from the first test's, so the two tests never
            // share data.
            var db = ProjectDb.CreateProject("blltest_calacc2", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_calacc2");
            Directory.CreateDirectory(dir);
            try
            {
                var task = new TMOSTask { ID = 1, TaskName = "T1" };
                // epoch 1 agrees with its raw data; epoch 52, in the second batch of 51, states 50 mm in N
                var cycs = new CycBLL(task.GetAdjustorName(), db, account);
                // Both epochs carry the same raw values, so the stated change (0 in cycle 1, 50 in
                // cycle 52) is the only difference between them.
                Assert.True(cycs.AddRange(new[] { 1, 52 }.Select(c => new Cyc { TaskId = 1, CYC = c, PointId = 7, POINT_NAME = "P1", StationName = "ST1",
                    dAvgSD = 100, dAvgHar = 45, dAvgVar = 90, This_dN = c == 52 ? 50 : 0, Time = new DateTime(2024, 1, 1) })), cycs.LastException?.ToString());

                // The range 1 to 52 covers both epochs across the two batches.
                var report = new CalAccCheckExcel { SelectProject = new TMOSProject { DBName = db }, SelectTask = task, SelectStartCyc = 1, SelectEndCyc = 52, UserData = "1", FileDir = dir };
                var res = report.outPut();

                Assert.True(res.IsSuccess, res.InnerException?.ToString());
                using (var pkg = new ExcelPackage(new FileInfo(res.Content[0])))
                {
                    var sheet = pkg.Workbook.Worksheets[1];
                    // Row 3 holds the agreeing epoch 1 from the first batch, and row 4 holds epoch
                    // 52, where the point turns abnormal.
                    Assert.Equal("1", sheet.Cells[3, 1].Text);
                    Assert.Equal("52", sheet.Cells[4, 1].Text);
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

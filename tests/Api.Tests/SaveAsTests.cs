/*
 * Tests the raw-observation export through OrglDOutputBLL. Most tests store OriginalData rows, and
 * sometimes a CycInfo row, in the shared Measuring database. They then set the project, task,
 * cycle range and target folder on a new OrglDOutputBLL, pick one format from AllSaveAs, await
 * OutPutAsync and read the written file back. These tests do not remove the rows they add, so
 * tests that must not see other rows create a TMOSTask of their own. One test round-trips a row
 * through ToSimpleFormat and GetFromSimpleFormat without the database. Another checks that a
 * missing folder comes back as a failed result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using OfficeOpenXml;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Save-as of raw observations: OrglDOutputBLL finds the formats (IOrglDSaveAs) in the program's
    /// folder, the chosen one writes the task's cycles of the project database to a file.
    /// </summary>
    [Collection("measuring")]
    public class SaveAsTests
    {
        /// <summary>
        /// xUnit hands in the "measuring" collection fixture through the constructor; it supplies
        /// Db, Proj, Task and Main.SpBLL to every test here.
        /// </summary>
        readonly Measuring m;
        public SaveAsTests(Measuring m) { this.m = m; }

        [Fact]
        public async Task The_simple_format_writes_the_chosen_cycles_of_the_task()
        {
            var orgl = new OriginalDataBLL(Measuring.Db);
            // Cycle 1 holds P1 and P2 and cycle 2 repeats P1, so a range of 1 to 1 must write
            // exactly the first two rows and leave out the third.
            var rows = new[]
            {
                new OriginalData { TaskId = m.Task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.1234, POINT_HAR = "10.3000", POINT_VAR = "89.1500" },
                new OriginalData { TaskId = m.Task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 3, POINT_NAME = "P2", Har = 200.75, Var = 91.5, SD = 80.5, POINT_HAR = "200.4500", POINT_VAR = "91.3000" },
                new OriginalData { TaskId = m.Task.ID, CYC = 2, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.125 },
            };
            Assert.True(orgl.AddRange(rows));

            var dir = Path.Combine(Path.GetTempPath(), "apitest_saveas");
            Directory.CreateDirectory(dir);
            // SelectMinCyc and SelectMaxCyc are both 1, which is what keeps the cycle-2 row out of
            // the file.
            var bll = new OrglDOutputBLL(m.Main.SpBLL) { CurrentProject = m.Proj, Task = m.Task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
            // Single throws if no loaded format, or more than one, matches, so this also checks
            // that the simple format is found exactly once.
            bll.SelectSaveAs = bll.AllSaveAs.Single(s => s is OrglDataSaveToSimpleFormatBLL);
            var res = await bll.OutPutAsync();

            Assert.True(res.IsSuccess, res.ErrorMessage);
            var file = Assert.Single(res.Content);
            // The full path is pinned, so any change to how the file is named fails here.
            Assert.Equal(Path.Combine(dir, "ApiTest_T1_1-1.txt"), file);
            var lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Zip stops at the shorter sequence: the two lines pair with rows[0] and rows[1], and
            // rows[2] is never compared. The pairing assumes lines are written in insertion order.
            foreach (var (line, row) in lines.Zip(rows, (l, r) => (l, r)))
            {
                // Field 12 (zero-based, the 13th comma-separated value) carries the task name.
                Assert.Equal("T1", line.Split(',')[12]);
                var back = OrglDataSaveToSimpleFormat.GetFromSimpleFormat(line);
                Assert.Equal(row.POINT_NAME, back.POINT_NAME);
                Assert.Equal(row.POINT_HAR, back.POINT_HAR);
                // SD must come back to 6 decimals (50.1234) and Har to 5; a shorter number format
                // in the writer would fail these.
                Assert.Equal(row.SD, back.SD, 6);
                Assert.Equal(row.Har, back.Har, 5);
                // Every written line must read back as cycle 1 of the fixture's task.
                Assert.Equal(1, back.CYC);
                Assert.Equal(m.Task.ID, back.TaskId);
            }
        }

        [Fact]
        public async Task The_Shenzhen_format_writes_no_block_for_readings_whose_station_has_no_station_record()
        {
            // A task of its own keeps these readings apart from the fixture task's rows.
            var task = new TMOSTask { TaskName = "SZ" };
            Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
            // Station 1 (ST) gets a CycInfo record below; station 9 (ST9), which measured P2, gets
            // none.
            Assert.True(new OriginalDataBLL(Measuring.Db).AddRange(new[]
            {
                new OriginalData { TaskId = task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.1234 },
                new OriginalData { TaskId = task.ID, CYC = 1, CH = 1, StationId = 9, StationName = "ST9", PointId = 3, POINT_NAME = "P2", Har = 20.5, Var = 89.5, SD = 60.5 },
            }));
            // PointId 1 matches StationId 1 of the first reading, so only ST has a station record
            // for cycle 1.
            Assert.True(new CycInfoBLL(Measuring.Db).Add(new CycInfo { TaskId = task.ID, CYC = 1, PointId = 1, STATION_NAME = "ST" }));

            var dir = Path.Combine(Path.GetTempPath(), "apitest_saveas_sz");
            Directory.CreateDirectory(dir);
            var bll = new OrglDOutputBLL(m.Main.SpBLL) { CurrentProject = m.Proj, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
            bll.SelectSaveAs = bll.AllSaveAs.Single(s => s.GetType() == typeof(OrglDSaveToShenZhen));
            var res = await bll.OutPutAsync();

            Assert.True(res.IsSuccess, res.ErrorMessage);
            var lines = File.ReadAllLines(Assert.Single(res.Content));
            // Exactly one Start line followed by one End line means a single block, the one for
            // ST.
            Assert.Equal(new[] { "Start", "End" }, lines.Where(l => l == "Start" || l == "End"));
            Assert.DoesNotContain(lines, l => l.StartsWith("Measure,P2,"));
        }

        [Fact]
        public async Task The_Dongguan_and_Foshan_formats_write_each_observation_once()
        {
            // P1 on both faces from station ST in cycle 1, saved in the chosen format
            async Task<string> save(string name, Func<ISaveAs, bool> format)
            {
                var task = new TMOSTask { TaskName = name };
                Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
                // Both readings are P1 from ST in cycle 1, round 1, differing only in the angles
                // (Har 10.5 / Var 89.25 against 190.5 / 270.75). That makes two observations, and
                // the file must hold each once.
                Assert.True(new OriginalDataBLL(Measuring.Db).AddRange(new[]
                {
                    new OriginalData { TaskId = task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.1234 },
                    new OriginalData { TaskId = task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 190.5, Var = 270.75, SD = 50.1234 },
                }));
                Assert.True(new CycInfoBLL(Measuring.Db).Add(new CycInfo { TaskId = task.ID, CYC = 1, PointId = 1, STATION_NAME = "ST" }));

                var dir = Path.Combine(Path.GetTempPath(), "apitest_saveas_" + name);
                // Without this, a rerun would leave the earlier lines in the Foshan file and the
                // count below would reach four.
                if (Directory.Exists(dir)) Directory.Delete(dir, true); // the Foshan format appends to its file
                Directory.CreateDirectory(dir);
                var bll = new OrglDOutputBLL(m.Main.SpBLL) { CurrentProject = m.Proj, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
                bll.SelectSaveAs = bll.AllSaveAs.Single(format);
                var res = await bll.OutPutAsync();
                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Assert.Single fails unless exactly one file was written, and returns its path.
                return Assert.Single(res.Content);
            }

            // The Dongguan format writes an Excel workbook, opened here with EPPlus.
            using (var pkg = new ExcelPackage(new FileInfo(await save("dg", s => s is OrgldSaveToDongGuan))))
            {
                // EPPlus numbers worksheets from 1 here, so this is the first sheet.
                var sheet = pkg.Workbook.Worksheets[1];
                // The test counts the rows from 1 to the sheet's last used row whose column A
                // reads "Measure"; two means no face was dropped or doubled.
                Assert.Equal(2, Enumerable.Range(1, sheet.Dimension.End.Row).Count(r => sheet.Cells[r, 1].Text == "Measure"));
            }
            // The Foshan format writes text, so the check is on lines starting with "Measure,".
            Assert.Equal(2, File.ReadAllLines(await save("fs", s => s is OrgldSaveToFoshanleicaTM30)).Count(l => l.StartsWith("Measure,")));
        }

        [Fact]
        public async Task The_JSON_format_writes_in_the_chosen_encoding()
        {
            var task = new TMOSTask { TaskName = "JS" };
            Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
            Assert.True(new OriginalDataBLL(Measuring.Db).Add(new OriginalData { TaskId = task.ID, CYC = 1, CH = 1, StationId = 1, StationName = "ST", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.1234 }));

            var dir = Path.Combine(Path.GetTempPath(), "apitest_saveas_json");
            Directory.CreateDirectory(dir);
            var bll = new OrglDOutputBLL(m.Main.SpBLL) { CurrentProject = m.Proj, Task = task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
            bll.SelectSaveAs = bll.AllSaveAs.Single(s => s is OrglDataSaveToJson);
            // The encoding is set on the chosen format instance after selection and before
            // OutPutAsync, which is where the writer reads it.
            bll.SelectSaveAs.EnCoding = Encoding.Unicode;
            var res = await bll.OutPutAsync();

            Assert.True(res.IsSuccess, res.ErrorMessage);
            // The file is read back as UTF-16 (Encoding.Unicode); if it were written in another
            // encoding the property text would not match.
            Assert.Contains("\"POINT_NAME\":\"P1\"", File.ReadAllText(Assert.Single(res.Content), Encoding.Unicode));
        }

        [Fact]
        public void A_line_whose_station_name_is_empty_reads_back_into_its_own_columns()
        {
            // An empty StationName must not shift the later fields when the line is split again.
            var row = new OriginalData { TaskId = 7, CYC = 3, CH = 2, StationId = 1, StationName = "", PointId = 2, POINT_NAME = "P1", Har = 10.5, Var = 89.25, SD = 50.1234, POINT_HAR = "10.3000", POINT_VAR = "89.1500" };
            // The line is produced and parsed in memory; no database or file is involved.
            var back = OrglDataSaveToSimpleFormat.GetFromSimpleFormat(OrglDataSaveToSimpleFormat.ToSimpleFormat(row, "T1"));
            Assert.Equal("", back.StationName);
            // CYC, TaskId and Har sit after the station name on the line, so correct values here
            // prove the empty field kept its place.
            Assert.Equal(3, back.CYC);
            Assert.Equal(7, back.TaskId);
            Assert.Equal(10.5, back.Har, 5);
        }

        [Fact]
        public async Task A_folder_that_does_not_exist_fails_the_export()
        {
            // No test creates this folder, so the writer cannot open its output file.
            var bll = new OrglDOutputBLL(m.Main.SpBLL) { CurrentProject = m.Proj, Task = m.Task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = Path.Combine(Path.GetTempPath(), "apitest_none", "no") };
            bll.SelectSaveAs = bll.AllSaveAs.Single(s => s is OrglDataSaveToSimpleFormatBLL);
            var res = await bll.OutPutAsync();
            Assert.False(res.IsSuccess);
            // OutPutAsync reports the failure in the result instead of throwing, with the
            // DirectoryNotFoundException kept as InnerException; IsType requires that exact type.
            Assert.IsType<DirectoryNotFoundException>(res.InnerException);
        }
    }
}

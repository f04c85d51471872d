/*
 * Builds a project database with a station ST and a point P1. It writes three cycles of raw
 * readings on both faces: cycle 1 has two rounds, and cycles 2 and 3 have one round each. Each
 * cycle also gets a resection CycInfo record for ST. Both Guangzhou formats are then run through
 * OrglDOutputBLL over cycles 1 to 3, and the test checks the number of files and their Measure
 * lines. The database and folder are removed in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// The Guangzhou raw-data save-as (both observation methods) over cycles 1-3, from the raw-data
    /// output window's job: a file per cycle holding every round, and the answer is success.
    /// </summary>
    public class GuangZhouSaveAsTests
    {
        /// <summary>
        /// MySQL account settings used for every BLL and for creating and dropping the database.
        /// </summary>
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public async Task Guangzhou_save_as_over_a_range_of_cycles_succeeds_with_a_file_per_cycle()
        {
            var db = ProjectDb.CreateProject("blltest_guangzhou", account);
            var dir = Path.Combine(Path.GetTempPath(), "blltest_guangzhou");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            try
            {
                // ProgramStart registers the program's texts and sets Config.PlugInDllDir to the
                // bin folder at the root of the source tree.
                ReportFamilyTests.ProgramStart();
                var task = new TMOSTask { TaskName = "T1" };
                Assert.True(new TMOSTaskBLL(db, account).Add(task));
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                var p = new StudyPoint { POINT_NAME = "P1" };
                // The study points are stored first so their IDs can fill StationId and PointId in
                // the readings.
                Assert.True(new StudyPointBLL(db, account).Add(st));
                Assert.True(new StudyPointBLL(db, account).Add(p));
                // Cycle 1 gets 2 rounds × 2 faces = 4 readings, and cycles 2 and 3 get 2 readings
                // each. SEARCH_TIME minutes are ch*10 + v/90, giving 11 and 13 for round 1 and 21
                // and 23 for round 2, so readings in a cycle have distinct, increasing times.
                for (int cyc = 1; cyc <= 3; cyc++)
                {
                    // P1 face left and face right, in rounds 1 and 2 of cycle 1
                    foreach (var ch in cyc == 1 ? new[] { 1, 2 } : new[] { 1 })
                        foreach (var v in new[] { 90.0, 270.0 })
                            Assert.True(new OriginalDataBLL(db, account).Add(new OriginalData { TaskId = task.ID, CYC = cyc, CH = ch, StationId = st.ID, StationName = "ST",
                                PointId = p.ID, POINT_NAME = "P1", Har = 10, Var = v, SD = 50, SEARCH_TIME = new DateTime(2024, 1, cyc, 8, ch * 10 + (int)v / 90, 0) }));
                    // The station record carries the observation method; Resection is used for
                    // every cycle.
                    Assert.True(new CycInfoBLL(db, account).Add(new CycInfo { TaskId = task.ID, CYC = cyc, PointId = st.ID, STATION_NAME = "ST",
                        DirMethod = TsControlor.BLL.DirMethod.Resection }));
                }
                // The project is built only in memory; the format reaches the data through DBName.
                var project = new TMOSProject { DBName = db, ProjectName = "PRJ" };
                foreach (var format in new[] { typeof(OrglDSaveToGuangZhouCh), typeof(OrglDSaveToGuangZhouFillCircle) })
                {
                    // The same folder is reused for both formats, with a new OrglDOutputBLL each
                    // time.
                    var bll = new OrglDOutputBLL(null) { CurrentProject = project, Task = task, SelectMinCyc = 1, SelectMaxCyc = 3, DirPath = dir };
                    bll.SelectSaveAs = bll.AllSaveAs.Single(s => s.GetType() == format);
                    var res = await bll.OutPutAsync();
                    Assert.True(res.IsSuccess, format.Name + ": " + res.ErrorMessage);
                    // Three files for cycles 1 to 3 means one file per cycle.
                    Assert.Equal(3, res.Content.Count);
                    Assert.All(res.Content, f => Assert.Contains("Measure,P1", File.ReadAllText(f)));
                    // Four lines are 2 rounds × 2 faces; the check relies on Content[0] being
                    // cycle 1's file.
                    if (format == typeof(OrglDSaveToGuangZhouCh)) // every round of cycle 1 is written
                        Assert.Equal(4, File.ReadAllLines(res.Content[0]).Count(l => l.StartsWith("Measure,P1")));
                }
            }
            finally
            {
                // The cleanup runs even when an assertion fails.
                ProjectDb.Drop(db, account);
                Directory.Delete(dir, true);
            }
        }

    }
}

/*
 * Drives the result-output object with the Hunan format over stored cycle results and checks the
 * files it writes. Each test clears a temp directory, stores cycle rows with known times, selects
 * the format from the object's list and awaits the output. The first test checks for one file per
 * cycle, and the second checks that the answer names the file written.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The result-data output window's Hunan format over a range of cycles writes one file
    /// per cycle.
    /// </summary>
    public class ResultSaveAsTests
    {
        [Fact]
        public async Task Hunan_output_over_two_cycles_keeps_a_file_for_each_cycle()
        {
            using (var p = new Project("bll2test_hunan"))
            {
                var dir = Path.Combine(Path.GetTempPath(), "bll2test_hunan");
                // Cleared first so the file count below sees only this run's output.
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                // Cycle c is timed on day c, so each file can be told apart by the time it
                // contains.
                var cycs = new[] { 1, 2 }.Select(c => new Cyc { TaskId = p.Task.ID, CYC = c, PointId = 1, POINT_NAME = "P1", Z = 5, dAvgHar = 10, Ac_dZ = c, Time = new DateTime(2024, 1, c, 8, 0, 0) }).ToList();
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(cycs));

                var bll = new ResultDSaveAsBLL(null) { CurrentProject = p.Proj, Task = p.Task, SelectMinCyc = 1, SelectMaxCyc = 2, DirPath = dir };
                // Single also asserts that the list offers exactly one Hunan format.
                bll.SelectSaveAs = bll.AllSaveAs.Single(s => s is ResultDataSaveToHunanFormat);
                bll.SelectSaveAs.UserData = "1281646591";
                var res = await bll.OutPutAsync();

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Sorted by name, the first file is expected to hold cycle 1's time and the second
                // cycle 2's.
                var files = Directory.GetFiles(dir).OrderBy(f => f).ToList();
                Assert.Equal(2, files.Count);
                Assert.Contains("2024-01-01 08:00:00", File.ReadAllText(files[0]));
                Assert.Contains("2024-01-02 08:00:00", File.ReadAllText(files[1]));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public async Task Hunan_output_answers_the_path_of_the_file_it_wrote()
        {
            using (var p = new Project("bll2test_hunan_path"))
            {
                var dir = Path.Combine(Path.GetTempPath(), "bll2test_hunan_path");
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(new[] { new Cyc { TaskId = p.Task.ID, CYC = 1, PointId = 1, POINT_NAME = "P1", Z = 5, dAvgHar = 10, Time = new DateTime(2024, 1, 1, 8, 0, 0) } }));

                var bll = new ResultDSaveAsBLL(null) { CurrentProject = p.Proj, Task = p.Task, SelectMinCyc = 1, SelectMaxCyc = 1, DirPath = dir };
                bll.SelectSaveAs = bll.AllSaveAs.Single(s => s is ResultDataSaveToHunanFormat);
                var res = await bll.OutPutAsync();

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Content must list exactly one path, and that file must hold the cycle's time.
                Assert.Contains("2024-01-01 08:00:00", File.ReadAllText(Assert.Single(res.Content)));
                Directory.Delete(dir, true);
            }
        }
    }
}

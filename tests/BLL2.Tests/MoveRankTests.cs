using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The move ranks of the Ch tools window's dSd chart (CHViewBLL.GetMoveRanks) and of the
    /// AlarmPointDistanceDiff Excel report, on one station reading P1-P5 on both faces in three cycles.
    /// </summary>
    public class MoveRankTests
    {
        [Fact]
        public void Move_ranks_give_the_pair_distance_changes_of_a_point_that_moved()
        {
            using (var p = new Project("bll2test_moverank"))
            {
                var dir = Path.Combine(Path.GetTempPath(), "bll2test_moverank");
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                // station at N0 E0 Z0; P3 moved +12 mm N, +16 mm E, -10 mm Z by cycle 3
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                Assert.True(spbll.Add(st));
                var pts = new[] { ("P1", 50.0, 10.0, 2.0), ("P2", 20.0, 60.0, 1.0), ("P3", -40.0, 45.0, -1.0), ("P4", -35.0, -30.0, 3.0), ("P5", 30.0, -50.0, 0.0) }
                    .Select(t => new StudyPoint { POINT_NAME = t.Item1, N = t.Item2, E = t.Item3, Z = t.Item4 }).ToList();
                pts.ForEach(t => Assert.True(spbll.Add(t)));
                Func<string, int, double[]> xyz = (name, cyc) =>
                {
                    var t = pts.Single(s => s.POINT_NAME == name);
                    double m = name == "P3" && cyc == 3 ? 0.001 : 0;
                    return new[] { t.N + 12 * m, t.E + 16 * m, t.Z - 10 * m };
                };
                Func<string, int, double> sd = (name, cyc) => { var c = xyz(name, cyc); return Math.Sqrt(c[0] * c[0] + c[1] * c[1] + c[2] * c[2]); };
                var odbll = new OriginalDataBLL(p.Proj.DBName);
                for (int cyc = 1; cyc <= 3; cyc++)
                {
                    foreach (var t in pts)
                    {
                        var c = xyz(t.POINT_NAME, cyc);
                        double har = (Math.Atan2(c[1], c[0]) * 180 / Math.PI + 360) % 360, zen = 90 - Math.Atan2(c[2], Math.Sqrt(c[0] * c[0] + c[1] * c[1])) * 180 / Math.PI;
                        var time = new DateTime(2024, 1, cyc, 8, 0, 0);
                        foreach (var (h, v, s) in new[] { (har, zen, 0), ((har + 180) % 360, 360 - zen, 1) })
                        {
                            Assert.True(odbll.Add(new OriginalData { TaskId = p.Task.ID, CYC = cyc, CH = 1, StationId = st.ID, StationName = "ST", PointId = t.ID,
                                POINT_NAME = t.POINT_NAME, Har = h, Var = v, SD = sd(t.POINT_NAME, cyc), SEARCH_TIME = time.AddSeconds(s) }));
                        }
                    }
                }
                // the true changes of P3's horizontal distances to P1, P2, P4, P5 (mm)
                var expected = new[] { ("P1", -5.383), ("P2", -15.521), ("P4", 15.167), ("P5", 5.764) };

                // the Ch tools window's dSd chart: base cycle 1, this cycle 3
                var view = new CHViewBLL();
                view.SetSelectProj(p.Proj).Wait();
                view.SetTask(p.Task).Wait();
                var ranks = view.GetMoveRanks(1, 3);
                Assert.Equal(5, ranks.Count);
                var p3 = ranks.Single(r => r.POINT_NAME == "P3");
                foreach (var (name, diff) in expected)
                {
                    Assert.Equal(diff, p3.PointDisDiffs.Single(d => d.POINT_NAME == name).HdDiff, 3);
                }
                // each point's own distance in this cycle (P1's is 51.029)
                foreach (var r in ranks)
                {
                    Assert.Equal(sd(r.POINT_NAME, 3), r.AvgSd, 4);
                }

                // the AlarmPointDistanceDiff report of cycle 3 (with the texts the program registers at its start),
                // P3 over its accumulated N limit of 5 mm
                var texts = TsControlor.TSCSTR.Initial + TMOSBLLCONSTR.Initial;
                Assert.True(new AlarmValueBLL(p.Proj.DBName).Add(new AlarmValue { ALarmValueName = "L5", Ac_rN = 5 }));
                var sp3 = pts.Single(t => t.POINT_NAME == "P3");
                Assert.True(new PointAlarmValueBLL(p.Proj.DBName).Add(new PointAlarmValue { TaskId = p.Task.ID, PointId = sp3.ID, POINT_NAME = "P3", FirstAlarmName = "L5", SecondAlarmName = "L5", ThirdAlarmName = "L5" }));
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(new[] { new Cyc { TaskId = p.Task.ID, CYC = 3, PointId = sp3.ID, POINT_NAME = "P3", Ac_dN = 12, Ac_dE = 16, Ac_dZ = -10 } }.ToList()));
                var report = new AlarmPointDistanceDiff { SelectProject = p.Proj, FileDir = dir, UserData = "" };
                report.SelectTask = p.Task;
                report.SelectStartCyc = report.SelectEndCyc = 3;
                var res = report.OutPut().Result;
                Assert.True(res.IsSuccess, res.ErrorMessage);
                using (var pkg = new ExcelPackage(new FileInfo(Directory.GetFiles(dir).Single())))
                {
                    // P3's sheet: title, header, then a row per compared point; its columns 2 and 4 hold the changes
                    // against the last (2) and the base (1) cycle
                    var ws = pkg.Workbook.Worksheets[1];
                    foreach (var (name, diff) in expected)
                    {
                        int row = Enumerable.Range(3, 4).Single(r => ws.Cells[r, 1].Text == name);
                        Assert.Equal(Math.Abs(diff), Convert.ToDouble(ws.Cells[row, 2].Value), 3);
                        Assert.Equal(Math.Abs(diff), Convert.ToDouble(ws.Cells[row, 4].Value), 3);
                    }
                }
                Directory.Delete(dir, true);
            }
        }
    }
}

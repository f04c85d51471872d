/*
 * Each test drives a data-browse window's business class through the same calls its window makes.
 * It builds its own Project, named per test and disposed by the using block, and fills it with
 * points, cycles and raw readings through the AdjustCycleTests helpers or the BLLs' Add methods.
 * It then sets the window's inputs and checks the outputs against precomputed numbers. No test
 * shares state with another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_BLL.DataBrowseBLL.RegressionAnalysis;
using TMOS_BLL.DataBrowseBLL.ThreeDAnalyse;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The F test, the regression curves, space convergence, the raw-data replacement
    /// window and the multi-point view's alarm filter, each through its window's call; expected values from scipy/numpy or by hand.
    /// </summary>
    public class DataBrowseWindowTests
    {
        /// <summary>
        /// The verdict must not depend on which slot holds the larger error. F is the larger
        /// squared error over the smaller, tested with the larger one's freedom first: 4.405
        /// exceeds f(5, 7) = 3.972 but not f(7, 5) = 4.876, so a True result also shows the
        /// freedoms were taken in that order.
        /// </summary>
        [Fact]
        public void The_F_test_tests_big_over_small_with_the_big_ones_freedom_first()
        {
            // the window's test mode: two mean errors with their freedoms typed in, OK pressed.
            // F = (2.653 / 1.264)² = 4.405; scipy f.ppf(0.95, 5, 7) = 3.972 (f.ppf(0.95, 7, 5) = 4.876)
            var f = new FisherBLL(null, null) { MeanError1 = 1.264, Freedom1 = 7, MeanError2 = 2.653, Freedom2 = 5 };
            Assert.True(f.IsDiffObv());
            // The same two errors with the slots swapped must give the same significant result.
            f = new FisherBLL(null, null) { MeanError1 = 2.653, Freedom1 = 5, MeanError2 = 1.264, Freedom2 = 7 };
            Assert.True(f.IsDiffObv());
            // F = (2.3 / 1.264)² = 3.311 < 3.972: not significant
            f.MeanError1 = 2.3;
            Assert.False(f.IsDiffObv());
        }

        /// <summary>
        /// One predict array is reused for orders 1 to 3, so each order's values must match numpy's
        /// fit for that order alone, with nothing left over from the order before.
        /// </summary>
        [Fact]
        public void Regression_curves_of_order_1_2_3_are_each_their_own_fit()
        {
            using (var p = new Project("bll2test_lqorders"))
            {
                var sp = new StudyPoint { POINT_NAME = "P" };
                Assert.True(new StudyPointBLL(p.Proj.DBName).Add(sp));
                var ys = new[] { 0.0, 1.2, 1.9, 3.5, 4.1, 6.0 };
                // Readings are 12 hours apart, so the x values are 0, 12, ..., 60 hours.
                var t0 = new DateTime(2024, 1, 1);
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(Enumerable.Range(0, 6)
                    .Select(i => new Cyc { TaskId = p.Task.ID, CYC = i + 1, PointId = sp.ID, POINT_NAME = "P", Ac_dZ = ys[i], Time = t0.AddHours(12 * i) }).ToList()));

                // as Frm_LqLine: hours since the first row against the column, one array for the three orders
                var bll = new DataProviderBLL(p.Proj, p.Task);
                bll.SelectPoint = bll.Points.Single(t => t.POINT_NAME == "P");
                var rows = bll.SearchResult.Rows.Cast<DataRow>().ToList();
                // The array is named days but holds hours. rows[0] sets the time origin, and the
                // rows are not sorted, so the expected x values 0 to 84 hold only if the first row
                // is cycle 1.
                var days = rows.Select(r => (Convert.ToDateTime(r["Time"]) - Convert.ToDateTime(rows[0]["Time"])).TotalHours).ToArray();
                var y = rows.Select(r => Convert.ToDouble(r["Ac_dZ"])).ToArray();
                // With 6 rows, the length is 6 + 6 / 3 = 8: the six fitted values, then two
                // extrapolated ones at 72 and 84 hours.
                var predict = new double[rows.Count + rows.Count / 3];
                // numpy: polyval(polyfit(x, y, n), 0, 12, ..., 84)
                var expected = new[]
                {
                    new[] { -0.095238, 1.056190, 2.207619, 3.359048, 4.510476, 5.661905, 6.813333, 7.964762 },
                    new[] { 0.089286, 1.019286, 2.060000, 3.211429, 4.473571, 5.846429, 7.330000, 8.924286 },
                    new[] { -0.002381, 1.147619, 2.133333, 3.138095, 4.345238, 5.938095, 8.100000, 11.014286 },
                };
                for (int n = 1; n <= 3; n++)
                {
                    // The fit for order n overwrites predict through ref before the inner loop
                    // compares all eight values.
                    bll.ThreePowerCurve(days, y, ref predict, n);
                    for (int i = 0; i < predict.Length; i++)
                    {
                        Assert.Equal(expected[n - 1][i], predict[i], 4);
                    }
                }
            }
        }

        [Fact]
        public void Space_convergence_compares_every_pair_with_the_previous_cycle_or_with_the_base()
        {
            using (var p = new Project("bll2test_spaceconv"))
            {
                // P-Q and R-S 10 m apart east-west; Q moves west 3 then 5 mm, S 1 then 4 mm (cycles 2, 3)
                var sps = AdjustCycleTests.AddPoints(p, ("Q", 1050, 1070, 101.2, false), ("R", 1040, 1040, 100.8, false), ("S", 1040, 1050, 100.8, false));
                // Both arrays are indexed by cycle number, so index 0 is unused and cycle 1 stays
                // at zero. The values are east offsets in metres. Against cycle 2, Q has moved 5 -
                // 3 = 2 mm and S 4 - 1 = 3 mm; against cycle 1, they have moved 5 and 4 mm.
                var dq = new[] { 0, 0, -0.003, -0.005 };
                var ds = new[] { 0, 0, -0.001, -0.004 };
                for (int c = 1; c <= 3; c++)
                {
                    AdjustCycleTests.AddCycle(p, sps, c, move: sp => sp.POINT_NAME == "Q" ? (0, dq[c]) : sp.POINT_NAME == "S" ? (0, ds[c]) : (0, 0));
                }
                var pt = sps.ToDictionary(t => t.POINT_NAME);
                // The only raw reading is in cycle 3, and SetTask is then expected to select cycle
                // 3 as asserted below.
                Assert.True(new OriginalDataBLL(p.Proj.DBName).Add(new OriginalData { TaskId = p.Task.ID, CYC = 3, StationId = pt["ST"].ID, PointId = pt["Q"].ID, POINT_NAME = "Q", SD = 86 }));
                var conv = new SpaceConvergenceBLL(p.Proj, p.Task);
                Assert.True(conv.AddConvergenceMate("P-Q", pt["P"], pt["Q"]));
                Assert.True(conv.AddConvergenceMate("R-S", pt["R"], pt["S"]));

                var bll = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                bll.SetTask(p.Task).Wait();
                Assert.Equal(3, bll.SelectCyc);
                var vectors = new Dictionary<string, CoordinateVector>();
                // The dictionary is keyed by point name, so each VectorsUpdated call overwrites
                // the earlier arrows and run reads only the latest ones.
                bll.VectorsUpdated += v => { foreach (var t in v) vectors[t.StudyPoint.POINT_NAME] = t; };
                Func<bool, double[]> run = ac =>
                {
                    bll.SpaceConvergence(ac);
                    // P and R never move, so P's arrow carries the change of the P-Q pair, and S's
                    // arrow the change of R-S.
                    return new[] { vectors["P"].ProjectVector.GetLenght(), vectors["S"].ProjectVector.GetLenght() };
                };
                // this cycle against cycle 2: 2 and 3 mm, on every call; accumulated against cycle 1: 5 and 4 mm
                foreach (var res in new[] { run(false), run(false) })
                {
                    Assert.Equal(2, res[0], 2);
                    Assert.Equal(3, res[1], 2);
                }
                var acc = run(true);
                Assert.Equal(5, acc[0], 2);
                Assert.Equal(4, acc[1], 2);
            }
        }

        [Fact]
        public void Raw_data_replacement_pre_ticks_only_stations_set_up_in_the_cycle()
        {
            using (var p = new Project("bll2test_replace"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var sps = new[]
                {
                    new StudyPoint { POINT_NAME = "ST", IsStation = true, IsControlPoint = true },
                    new StudyPoint { POINT_NAME = "A", IsControlPoint = true },
                    new StudyPoint { POINT_NAME = "B", IsControlPoint = true },
                    new StudyPoint { POINT_NAME = "P" },
                    new StudyPoint { POINT_NAME = "ST2", IsStation = true },
                    new StudyPoint { POINT_NAME = "D" },
                }.ToDictionary(t => t.POINT_NAME, t => { Assert.True(spbll.Add(t)); return t; });
                // cycle 1: ST measures A, B, P and ST2; ST2 is set up and measures D
                var odbll = new OriginalDataBLL(p.Proj.DBName);
                // ST2 is a target of ST and also a station that measures D, so it is the only
                // station set up in cycle 1 besides ST.
                foreach (var (st, pt) in new[] { ("ST", "A"), ("ST", "B"), ("ST", "P"), ("ST", "ST2"), ("ST2", "D") })
                {
                    Assert.True(odbll.Add(new OriginalData { TaskId = p.Task.ID, CYC = 1, StationId = sps[st].ID, PointId = sps[pt].ID, POINT_NAME = pt, SD = 50 }));
                }

                // the window: opened (Refresh), Search, P ticked, Add
                var bll = new SetOrglDReplacementBLL(p.Task.ID, p.Proj.DBName);
                bll.Refresh();
                bll.Search();
                // There is one entry for each of the five targets read in cycle 1: A, B, P, ST2
                // and D.
                Assert.Equal(5, bll.OrgldIds.Count);
                Assert.Equal(new[] { "ST2" }, bll.OrgldIds.Where(t => t.IsChoose).Select(t => t.POINT_NAME));
                bll.OrgldIds.Single(t => t.POINT_NAME == "P").IsChoose = true;
                bll.Add();
                // Add takes every ticked entry: the pre-ticked ST2 and the hand-ticked P.
                Assert.Equal(new[] { "P", "ST2" }, bll.OriglDataReplaces.Select(t => t.POINT_NAME).OrderBy(t => t));
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task The_alarm_filter_leaves_only_the_points_over_their_limit_chosen()
        {
            using (var p = new Project("bll2test_alarmfilt"))
            {
                // cycle 1 holds P (12 mm) and Q (1 mm), both with an accumulated N limit of 5 mm, and no rows of A, B, C
                var sps = AdjustCycleTests.AddPoints(p, ("Q", 1040, 1040, 100.8, false)).ToDictionary(t => t.POINT_NAME);
                // The single limit L5 allows 5 mm of accumulated N. It is set as all three alarm
                // levels of P and Q.
                Assert.True(new AlarmValueBLL(p.Proj.DBName).Add(new AlarmValue { ALarmValueName = "L5", Ac_rN = 5 }));
                foreach (var (name, dn) in new[] { ("P", 12.0), ("Q", 1.0) })
                {
                    Assert.True(new PointAlarmValueBLL(p.Proj.DBName).Add(new PointAlarmValue { TaskId = p.Task.ID, PointId = sps[name].ID, POINT_NAME = name, FirstAlarmName = "L5", SecondAlarmName = "L5", ThirdAlarmName = "L5" }));
                    Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(new List<Cyc> { new Cyc { TaskId = p.Task.ID, CYC = 1, PointId = sps[name].ID, POINT_NAME = name, StationId = sps["ST"].ID, Ac_dN = dn } }));
                }

                // the multi-point view opened with every point chosen, then the alarm filter run
                var view = new CYCVBLL();
                // The project, task and the cycle range 1 to 1 are set before Refresh, and
                // ReportBLL reads its points from this view.
                await view.SetSelectProj(p.Proj);
                await view.SetTask(p.Task);
                await view.SetSelectMinCyc(1);
                await view.SetSelectMaxCyc(1);
                Assert.True(await view.Refresh());
                var bll = new ReportBLL(view);
                await bll.RefreshAsync();
                // With limit 5, P's 12 mm is over it and Q's 1 mm is not, so only P may stay
                // chosen.
                await bll.FiltPoint();
                Assert.Equal(new[] { "P" }, bll.SelectPoints.Where(t => t.IsChoosed).Select(t => t.POINT_NAME));
            }
        }
    }
}

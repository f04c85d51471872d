/*
 * Tests of cycle adjustment build a throwaway Project, add the study points and write one round of
 * synthetic readings per cycle, computed from the true coordinates. AdjustCycDataBLL then
 * recalculates coordinates, changes between cycles, per-day speed, distance corrections and
 * surface fitting. ChiSquareBLL, the in2 text reader, AdjustInput.Clone and CycBaseBLL range
 * binding are checked too. Each adjustment test calls Initial, then InitialBeforeCalMulCycs, then
 * AdjustOneCycData once per cycle, cycle 1 before cycle 2, whose changes are checked against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// Recalculating a cycle through AdjustCycDataBLL: one station with three control points of
    /// known coordinates and one new point; error-free readings made from the true coordinates.
    /// Also the binding of a cycle range to its base cycle (CycBaseBLL).
    /// </summary>
    public class AdjustCycleTests
    {
        /// <summary>Station, control points and the new point (N, E, Z).</summary>
        static readonly (string name, double n, double e, double z, bool cp)[] Points =
        {
            ("ST", 1000, 1000, 100, true),
            ("A", 1100, 1000, 100.5, true),
            ("B", 1000, 1120, 99.5, true),
            ("C", 930, 950, 101, true),
            ("P", 1050, 1060, 101.2, false),
        };

        /// <summary>The points (and any extra ones) as study points of the project.</summary>
        internal static List<StudyPoint> AddPoints(Project p, params (string name, double n, double e, double z, bool cp)[] extra)
        {
            // Each BLL is bound to the project's own database by name.
            var spbll = new StudyPointBLL(p.Proj.DBName);
            var sps = new List<StudyPoint>();
            foreach (var t in Points.Concat(extra))
            {
                // Only "ST" is marked as a station. It must stay first in Points, because AddCycle
                // takes sps[0] as the station.
                var sp = new StudyPoint { POINT_NAME = t.name, N = t.n, E = t.e, Z = t.z, IsControlPoint = t.cp, IsStation = t.name == "ST" };
                // AddCycle later uses the ID of these same objects as PointId and StationId.
                Assert.True(spbll.Add(sp));
                sps.Add(sp);
            }
            return sps;
        }

        /// <summary>
        /// One round of readings from ST to each target in a cycle (P moved pShiftN metres north, any target moved by move),
        /// with reading errors (direction in seconds, distance in metres) per target in order, saved with its station record.
        /// </summary>
        internal static (List<Ch> chs, StInfo st) AddCycle(Project p, List<StudyPoint> sps, int cyc, double pShiftN = 0,
            Func<StudyPoint, (double dn, double de)> move = null, (double har, double sd)[] errors = null)
        {
            // The station is the first point. All others, including any extra points, become
            // targets.
            var st = sps[0];
            var chs = new List<Ch>();
            foreach (var sp in sps.Skip(1))
            {
                // Without a move function every target stays at its stored position.
                var m = move?.Invoke(sp) ?? (0, 0);
                // Errors are indexed by the target's position among the targets: A=0, B=1, C=2,
                // P=3, then the extras. A given array needs an entry for each target.
                var err = errors?[chs.Count] ?? (0, 0);
                // The pShiftN shift applies to P's northing only. For example, cycle 2 with 0.005
                // gives dn = 1050.005 - 1000 = 50.005 and de = 60.
                double dn = sp.N + (sp.POINT_NAME == "P" ? pShiftN : 0) + m.dn - st.N, de = sp.E + m.de - st.E, dz = sp.Z - st.Z;
                double hd = Math.Sqrt(dn * dn + de * de);
                // Atan2(de, dn) gives the azimuth clockwise from north in degrees; the direction
                // error in seconds becomes degrees by /3600. For P this is atan2(60, 50), about
                // 50.194°.
                double az = Math.Atan2(de, dn) * 180 / Math.PI + err.har / 3600;
                // Atan2 returns values from -180 to 180°. For C (dn=-70, de=-50) it gives about
                // -144.46°, which this turns into 215.54°.
                if (az < 0) az += 360;
                // dAvgVar is the zenith angle, 90° minus the elevation, and dAvgSD is the slope
                // distance plus the distance error. For P, hd is about 78.102 and dz is 1.2, so
                // the SD is about 78.111. dAvgHar equals Azimuth, so the directions have their
                // zero at north.
                chs.Add(new Ch
                {
                    TaskId = p.Task.ID, CYC = cyc, CH = 1, PointId = sp.ID, StationId = st.ID, POINT_NAME = sp.POINT_NAME, StationName = "ST",
                    dAvgHar = az, Azimuth = az, dAvgVar = 90 - Math.Atan2(dz, hd) * 180 / Math.PI, dAvgSD = Math.Sqrt(hd * hd + dz * dz) + err.sd
                });
            }
            // The readings are stored first; the station record follows with ST's known
            // coordinates.
            Assert.True(new ChBLL(p.Proj.DBName).AddRange(chs));
            var info = new StInfo { TaskId = p.Task.ID, CYC = cyc, PointId = st.ID, STATION_NAME = "ST", N = st.N, E = st.E, Z = st.Z };
            Assert.True(new CycInfoBLL(p.Proj.DBName).Add(info));
            return (chs, info);
        }

        [Fact]
        public void A_cycle_recalculates_to_the_coordinates_the_readings_were_made_from()
        {
            using (var p = new Project("bll2test_adjust"))
            {
                var data = AddCycle(p, AddPoints(p), 1);
                var adjust = new AdjustCycDataBLL(p.Proj, p.Task);
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                // .Result blocks until the asynchronous adjustment finishes.
                var res = adjust.AdjustOneCycData(data.chs, new List<StInfo> { data.st }).Result;
                Assert.True(res.IsSuccess, res.ErrorMessage);
                var pRes = res.Result.Single(t => t.POINT_NAME == "P");
                // P is expected back at its true coordinates to the millimetre, since the readings
                // have no errors.
                Assert.Equal(1050, pRes.N, 3);
                Assert.Equal(1060, pRes.E, 3);
                Assert.Equal(101.2, pRes.Z, 3);
            }
        }

        [Fact]
        public void Directions_read_from_an_in2_text_count_from_the_first_direction_to_a_known_station()
        {
            // ST1 sights P1 first, then the other station ST2
            var input = new AdjustInput();
            // Station ST1 sights P1 at 10 and ST2 at 30, and station ST2 sights ST1 at 0.
            var res = input.ReadFromString(new TMOS_BLL.OperationBLL.SaveAs.ResultDataSaveToKeSha(), "ST1\nP1,L,10\nST2,L,30\nST2\nST1,L,0\n");
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var st1 = input.UnAdjustCycData.Where(t => t.StationName == "ST1").ToDictionary(t => t.POINT_NAME, t => t.dAvgZeroAng);
            Assert.Equal(0, st1["ST2"], 6);
            // The directions at ST1 are shifted so the known station ST2 reads 0. P1 becomes 10 -
            // 30 = -20, wrapped to 340.
            Assert.Equal(340, st1["P1"], 6);
        }

        [Fact]
        public void A_cloned_input_keeps_the_base_cycle_of_each_point()
        {
            var input = new AdjustInput(new CalParam());
            input.PointBaseCycInfos.Add(new AccVarBaseInfo { PointId = 5, BaseCyc = 2 });
            // Assert.Single requires the clone to hold exactly the one entry, with its base cycle
            // kept.
            Assert.Equal(2, Assert.Single(input.Clone().PointBaseCycInfos).BaseCyc);
        }

        [Fact]
        public void The_change_of_a_point_between_two_cycles_is_computed_and_browsed()
        {
            using (var p = new Project("bll2test_change"))
            {
                var sps = AddPoints(p);
                var c1 = AddCycle(p, sps, 1);
                // In cycle 2, P's readings are made 5 mm north of its true position.
                var c2 = AddCycle(p, sps, 2, 0.005);
                var adjust = new AdjustCycDataBLL(p.Proj, p.Task);
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                Assert.True(adjust.AdjustOneCycData(c1.chs, new List<StInfo> { c1.st }).Result.IsSuccess);
                Assert.True(adjust.AdjustOneCycData(c2.chs, new List<StInfo> { c2.st }).Result.IsSuccess);

                // The results are read back through the adjustor's CycBLL, so the adjustment must
                // have stored cycle 2.
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).List(t => t.TaskId == p.Task.ID && t.CYC == 2, out var cyc2));
                var pCyc = cyc2.Single(t => t.POINT_NAME == "P");
                Assert.Equal(1050.005, pCyc.N, 3);
                // This_dN is in millimetres: 0.005 m north gives 5, and the easting is unchanged.
                Assert.Equal(5, pCyc.This_dN, 0);
                Assert.Equal(0, pCyc.This_dE, 0);
            }
        }
    
        [Fact]
        public void The_change_speed_is_per_day_between_cycles_read_from_the_same_station()
        {
            using (var p = new Project("bll2test_speed"))
            {
                var sps = AddPoints(p);
                var c1 = AddCycle(p, sps, 1);
                var c2 = AddCycle(p, sps, 2, 0.008);
                // The times are set only on the in-memory readings passed to AdjustOneCycData,
                // four days apart.
                c1.chs.ForEach(t => t.Time = new DateTime(2024, 1, 1, 8, 0, 0));
                c2.chs.ForEach(t => t.Time = new DateTime(2024, 1, 5, 8, 0, 0));
                var adjust = new AdjustCycDataBLL(p.Proj, p.Task);
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                Assert.True(adjust.AdjustOneCycData(c1.chs, new List<StInfo> { c1.st }).Result.IsSuccess);
                var pRes = adjust.AdjustOneCycData(c2.chs, new List<StInfo> { c2.st }).Result.Result.Single(t => t.POINT_NAME == "P");
                // 8 mm north in 4 days
                Assert.Equal(8, pRes.This_dN, 1);
                // 8 mm divided by 4 days gives 2 mm per day.
                Assert.Equal(2, pRes.This_dNspd, 1);
            }
        }

        [Fact]
        public void A_distance_correction_set_for_a_target_moves_it_in_the_next_calculation()
        {
            using (var p = new Project("bll2test_corr"))
            {
                var sps = AddPoints(p);
                var c1 = AddCycle(p, sps, 1);
                var pt = sps.Single(t => t.POINT_NAME == "P");
                // This is an original-data row for the ST→P pair in cycle 1; its SD of 78 is near
                // the synthetic slope distance of about 78.111.
                Assert.True(new OriginalDataBLL(p.Proj.DBName).Add(new OriginalData { TaskId = p.Task.ID, CYC = 1, StationId = sps[0].ID, PointId = pt.ID, POINT_NAME = "P", SD = 78 }));

                // the setting window: station ST, target P, +10 mm horizontal distance from cycle 1 on
                var set = new HdVdHarCorrectBLL(p.Proj, p.Task);
                // Only one station exists, so Assert.Single picks ST.
                set.SelectedStation = Assert.Single(set.Stations);
                set.SelectStudyPoint = set.StudyPoints.Single(t => t.POINT_NAME == "P");
                set.HdAppend = 10;
                set.Add();
                // A fresh BLL reads the stored correction back, which shows Add persisted it.
                Assert.Single(new HdVdHarCorrectBLL(p.Proj, p.Task).HdVdHarCorrections);
                // the task's calculation setting that applies the corrections, saved and read back
                p.Task.IsAdjObsdataAppCorrValue = true;
                var taskBll = new TMOSTaskBLL(p.Proj.DBName);
                Assert.True(taskBll.Update(p.Task));
                // The task is read back so the adjustment uses the stored flag rather than the
                // in-memory object.
                Assert.True(taskBll.GetModel(t => t.ID == p.Task.ID, out var task));

                var adjust = new AdjustCycDataBLL(p.Proj, task);
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                var res = adjust.AdjustOneCycData(c1.chs, new List<StInfo> { c1.st }).Result;
                Assert.True(res.IsSuccess, res.ErrorMessage);
                var pRes = res.Result.Single(t => t.POINT_NAME == "P");
                // 10 mm along ST->P (50 m north, 60 m east)
                Assert.Equal(1050 + 0.010 * 50 / Math.Sqrt(50 * 50 + 60 * 60), pRes.N, 4);
                Assert.Equal(1060 + 0.010 * 60 / Math.Sqrt(50 * 50 + 60 * 60), pRes.E, 4);
            }
        }
    
        [Fact]
        public void Surface_fitting_keeps_a_raised_point_at_its_height_in_metres()
        {
            // The second argument names the adjustor the project uses.
            using (var p = new Project("bll2test_surface", "SurfaceFittingAdjustor"))
            {
                var sps = AddPoints(p);
                var c1 = AddCycle(p, sps, 1);
                // P is read 3 mm higher in cycle 2
                var pt = sps.Single(t => t.POINT_NAME == "P");
                Assert.True(new OriginalDataBLL(p.Proj.DBName).Add(new OriginalData { TaskId = p.Task.ID, CYC = 1, StationId = sps[0].ID, PointId = pt.ID, POINT_NAME = "P", SD = 78 }));
                // The height is raised after cycle 1 is stored, so only cycle 2's readings see dz
                // = 1.203.
                pt.Z += 0.003;
                var c2 = AddCycle(p, sps, 2);
                var adjust = new AdjustCycDataBLL(p.Proj, p.Task);
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                var res1 = adjust.AdjustOneCycData(c1.chs, new List<StInfo> { c1.st }).Result;
                Assert.True(res1.IsSuccess, res1.ErrorMessage);
                var res = adjust.AdjustOneCycData(c2.chs, new List<StInfo> { c2.st }).Result;
                Assert.True(res.IsSuccess, res.ErrorMessage);
                var pRes = res.Result.Single(t => t.POINT_NAME == "P");
                // the fitted change in mm, no larger than the 3 mm read, moves the height in metres
                Assert.InRange(pRes.This_dZ, 0.1, 3.001);
                // Z in metres is cycle 1's Z plus This_dZ/1000. For example, a 2 mm change adds
                // 0.002 m.
                Assert.Equal(res1.Result.Single(t => t.POINT_NAME == "P").Z + pRes.This_dZ / 1000, pRes.Z, 4);
            }
        }

        [Fact]
        public void The_chi_square_test_leaves_out_a_target_that_is_no_study_point()
        {
            using (var p = new Project("bll2test_chiq"))
            {
                var sps = AddPoints(p);
                // a reading of Q, a target that is no study point, stored before the others
                Assert.True(new ChBLL(p.Proj.DBName).Add(new Ch { TaskId = p.Task.ID, CYC = 1, CH = 1, PointId = 9999, StationId = sps[0].ID, POINT_NAME = "Q", StationName = "ST", dAvgHar = 10, Azimuth = 10, dAvgVar = 90, dAvgSD = 60 }));
                AddCycle(p, sps, 1);
                var chi = new TMOS_BLL.DataBrowseBLL.HypothesisTest.ChiSquareBLL(p.Proj, p.Task) { SelectedCyc = 1 };
                chi.AdjustCycDataAndSetProperties();
                // The same freedom as the test below without Q shows that Q is left out.
                Assert.Equal(5, chi.Freedom);
            }
        }

        [Fact]
        public void The_chi_square_test_takes_the_cycles_adjustment_mean_error_and_redundancy()
        {
            using (var p = new Project("bll2test_chi"))
            {
                AddCycle(p, AddPoints(p), 1);
                var chi = new TMOS_BLL.DataBrowseBLL.HypothesisTest.ChiSquareBLL(p.Proj, p.Task) { SelectedCyc = 1 };
                chi.AdjustCycDataAndSetProperties();
                // the redundancy of the adjustment of this cycle
                Assert.Equal(5, chi.Freedom);
                // Error-free readings leave an almost zero mean error.
                Assert.True(chi.MeanError < 1e-6);
                // error-free readings lie far below the known mean error of 1
                Assert.True(chi.IsDiffObv());
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Binding_a_cycle_range_rebinds_the_end_cycles_own_rows_and_clears_the_cycles_between()
        {
            using (var p = new Project("bll2test_rangebind"))
            {
                var sps = AddPoints(p);
                // cycles 1 to 3 measured, each with its own binding of every point: base cycle 1, inherit cycle 1
                var keys = new CycBindingBaseKeyBLL(p.Proj.DBName);
                // Each cycle gets a station record and one binding row per point, with base "1"
                // and inherit "1".
                foreach (var cyc in new[] { 1, 2, 3 })
                {
                    Assert.True(new CycInfoBLL(p.Proj.DBName).Add(new StInfo { TaskId = p.Task.ID, CYC = cyc, PointId = sps[0].ID, STATION_NAME = "ST" }));
                    Assert.True(keys.AddRange(sps.Select(sp => new CycBindingBaseKey { TaskId = p.Task.ID, CYC = cyc, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, BaseKey = "1", InheritCyc = "1" }).ToList()));
                }

                var bll = new CycBaseBLL(p.Proj, p.Task);
                // The refresh comes before the range and base cycle are set.
                await bll.RefreshAsync();
                bll.SelectMinCyc = 1;
                bll.SelectMaxCyc = 3;
                bll.SelectbaseKey = 2;
                await bll.SetRangeBinding();

                // one row per point in each end cycle, with the new base cycle and its own inherit cycle
                Assert.True(keys.List(t => t.TaskId == p.Task.ID, out var rows));
                // Only the end cycles 1 and 3 keep rows; cycle 2's rows are cleared.
                Assert.Equal(new[] { 1, 3 }, rows.Select(t => t.CYC).Distinct().OrderBy(c => c));
                // Two end cycles times five points gives 10 rows.
                Assert.Equal(2 * sps.Count, rows.Count);
                // Every row takes the new base cycle "2" and keeps its inherit cycle "1".
                Assert.All(rows, t => Assert.Equal(("2", "1"), (t.BaseKey, t.InheritCyc)));
            }
        }
    }
}

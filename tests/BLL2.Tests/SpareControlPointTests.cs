/*
 * Builds a two-station survey in a fresh project, writes error-free readings computed from the
 * true coordinates, and runs one cycle through the adjuster with the option to use spare control
 * points switched on. Every adjusted point must land on its true place, S2 included, even though
 * S2's stored start was moved. A second test checks on the adjuster's input object alone that
 * marking a spare control point as a control point and recovering it as a study point can be
 * repeated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// Recalculating a cycle (AdjustCycDataBLL) of two stations with one control point between them:
    /// S1 is a control point, S2 sights it; P1 is a spare control point, T1 a target. With the task's
    /// option to start from spare control points, P1 joins S1 as a control point.
    /// </summary>
    public class SpareControlPointTests
    {
        [Fact]
        public void A_group_with_one_control_point_starts_from_the_spare_control_point()
        {
            using (var p = new Project("bll2test_spare"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var s1 = new StudyPoint { POINT_NAME = "S1", N = 100, E = 100, Z = 10, IsControlPoint = true, IsStation = true };
                var s2 = new StudyPoint { POINT_NAME = "S2", N = 200, E = 100, Z = 10, IsStation = true };
                var p1 = new StudyPoint { POINT_NAME = "P1", N = 150, E = 180, Z = 10, IsSpareControlPoint = true };
                var t1 = new StudyPoint { POINT_NAME = "T1", N = 250, E = 150, Z = 10 };
                foreach (var sp in new[] { s1, s2, p1, t1 })
                    Assert.True(spbll.Add(sp));
                // S2 as first set up: 20 m off its true place (N 220, E 90)
                var trueS2 = (n: 200.0, e: 100.0);
                // Only S2's stored start is moved, 20 m in N and 10 m in E. Its readings below are
                // still computed from trueS2, so the adjustment has to carry S2 back about 22 m.
                s2.N = 220; s2.E = 90;
                Assert.True(spbll.Update(s2));
                // The option is saved before the adjuster is built from p.Task at the end of the
                // test. S1 alone fixes a position but no direction, and P1 taken as a control
                // point is what gives S1's circle a known direction.
                p.Task.IsUseSpareCpWhileCpNoEnough = true;
                Assert.True(new TMOSTaskBLL(p.Proj.DBName).Update(p.Task));

                // error-free readings, each station's circle turned by its own orientation
                var chs = new List<Ch>();
                var sts = new List<StInfo>();
                // Each tuple holds the station, the true N and E its readings are computed from,
                // its circle orientation in degrees, and the points it sights.
                foreach (var (st, n, e, orient, targets) in new[] { (s1, 100.0, 100.0, 30.0, new[] { p1, t1 }), (s2, trueS2.n, trueS2.e, 75.0, new[] { s1, p1, t1 }) })
                {
                    foreach (var sp in targets)
                    {
                        double dn = sp.N - n, de = sp.E - e;
                        // From the true S2 to T1, dn = 50 and de = 50 give 45°. Minus the
                        // orientation of 75 this is -30; adding 720 keeps the value positive
                        // before the modulo, so the result is 330.
                        double har = (Math.Atan2(de, dn) * 180 / Math.PI - orient + 720) % 360;
                        // With a zenith angle of 90 and all heights at 10, the slope distance
                        // equals the plane distance. The same value goes into dAvgHar and Azimuth.
                        chs.Add(new Ch { TaskId = p.Task.ID, CYC = 1, CH = 1, PointId = sp.ID, StationId = st.ID, POINT_NAME = sp.POINT_NAME, StationName = st.POINT_NAME, dAvgHar = har, Azimuth = har, dAvgVar = 90, dAvgSD = Math.Sqrt(dn * dn + de * de) });
                    }
                    // Station rows take st.N and st.E, which for S2 are the moved values, so the
                    // adjuster starts from the wrong place.
                    sts.Add(new StInfo { TaskId = p.Task.ID, CYC = 1, PointId = st.ID, STATION_NAME = st.POINT_NAME, N = st.N, E = st.E, Z = st.Z });
                }
                Assert.True(new ChBLL(p.Proj.DBName).AddRange(chs));
                Assert.True(new CycInfoBLL(p.Proj.DBName).AddRange(sts));

                var adjust = new TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL(p.Proj, p.Task);
                // Initial must succeed, and InitialBeforeCalMulCycs must run, before any cycle is
                // adjusted.
                Assert.True(adjust.Initial().IsSuccess);
                adjust.InitialBeforeCalMulCycs();
                var res = adjust.AdjustOneCycData(chs, sts).Result;
                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Single requires exactly one S2 entry, while P1 and T1 may appear more than once.
                // For T1, every entry must match.
                var s2Res = res.Result.Single(t => t.POINT_NAME == "S2");
                var p1Res = res.Result.First(t => t.POINT_NAME == "P1");
                Assert.Equal(150, p1Res.N, 3);
                Assert.Equal(180, p1Res.E, 3);
                Assert.Equal(trueS2.n, s2Res.N, 3);
                Assert.Equal(trueS2.e, s2Res.E, 3);
                Assert.All(res.Result.Where(t => t.POINT_NAME == "T1"), t => Assert.Equal((250.0, 150.0), (Math.Round(t.N, 3), Math.Round(t.E, 3))));
            }
        }

        [Fact]
        public void A_spare_control_point_recovered_after_a_calculation_is_a_study_point_and_can_be_set_again()
        {
            var input = new TMOS_BLL.Model.MathMethod.Adjust.AdjustInput();
            input.Csps.Add(new Csp { ID = 3, POINT_NAME = "P1", IsSpareControlPoint = true });
            // The first set-and-recover round trip leaves both control flags cleared. The second
            // set must raise them again.
            input.SetSpareControlPointAsControlPoint();
            input.RecoverSpareControlPointAsStudyPoint();
            Assert.False(input.Csps[0].IsControlPoint);
            Assert.False(input.Csps[0].IsVerControlPoint);
            input.SetSpareControlPointAsControlPoint();
            Assert.True(input.Csps[0].IsControlPoint && input.Csps[0].IsVerControlPoint);
        }
    }
}

/*
 * Checks ReCalCpBLL, which recalculates a cycle with chosen control points held and reports how
 * the other points moved. The data comes from AdjustCycleTests.AddPoints and AddCycle plus
 * original-data rows naming the station and targets of a cycle; the BLL is then driven as its
 * window would be: select a point, AddToCp or AddToSp, Cal, then read Results.
 */
using System.Linq;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The control-point stability check: a cycle recalculated with chosen control points shows how far
    /// a control point left out of them has moved.
    /// </summary>
    public class ControlPointTests
    {
        [Fact]
        public void A_control_point_that_moved_5_mm_north_shows_its_move()
        {
            using (var p = new Project("bll2test_cpcheck"))
            {
                var sps = AdjustCycleTests.AddPoints(p);
                AdjustCycleTests.AddCycle(p, sps, 1);
                // cycle 2: control point A has moved 5 mm north
                AdjustCycleTests.AddCycle(p, sps, 2, move: sp => sp.POINT_NAME == "A" ? (0.005, 0) : (0, 0));
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                // Original-data rows exist for cycle 2 only.
                foreach (var sp in sps.Skip(1))
                {
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 2, StationId = sps[0].ID, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, SD = 100 }));
                }

                var bll = new ReCalCpBLL(p.Proj, p.Task);
                // The cycle selected on opening is 2, the last stored cycle and the one with
                // original data.
                Assert.Equal(2, bll.SelectedCyc);
                // On opening, only the station ST is on the study-point side.
                Assert.Equal(new[] { "ST" }, bll.AsSpPoints.Select(t => t.POINT_NAME));
                // B and C hold, A is checked
                foreach (var name in new[] { "B", "C" })
                {
                    bll.SelectedPoint = bll.SelectablePoints.Single(t => t.POINT_NAME == name);
                    // B and C become the held control points; A is moved to the study-point side
                    // to be checked.
                    bll.AddToCp();
                }
                bll.SelectedPoint = bll.SelectablePoints.Single(t => t.POINT_NAME == "A");
                bll.AddToSp();
                bll.Cal();

                var a = bll.Results.Single(t => t.POINT_NAME == "A");
                // A's north value matches its 0.005 m move in millimetres, 5, with nothing east.
                Assert.Equal(5, a.This_dNspd, 2);
                Assert.Equal(0, a.This_dEspd, 2);
                // The station, not moved, must show no change.
                var st = bll.Results.Single(t => t.POINT_NAME == "ST");
                Assert.Equal(0, st.This_dNspd, 2);
                Assert.Equal(0, st.This_dEspd, 2);
            }
        }

        [Fact]
        public void A_task_with_only_its_first_cycle_offers_its_points_for_grouping()
        {
            using (var p = new Project("bll2test_cpcheck1"))
            {
                // No readings are stored here at all, only cycle-1 original data.
                var sps = AdjustCycleTests.AddPoints(p);
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                foreach (var sp in sps.Skip(1))
                {
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 1, StationId = sps[0].ID, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, SD = 100 }));
                }

                var bll = new ReCalCpBLL(p.Proj, p.Task);
                Assert.Equal(new[] { "ST" }, bll.AsSpPoints.Select(t => t.POINT_NAME));
                // Every target, in any order, can be put into either group.
                Assert.Equal(sps.Skip(1).Select(t => t.POINT_NAME).OrderBy(n => n), bll.SelectablePoints.Select(t => t.POINT_NAME).OrderBy(n => n));
            }
        }
    }
}

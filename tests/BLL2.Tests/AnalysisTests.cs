using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuariLor;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_BLL.DataBrowseBLL.PlaneAnalysis;
using TMOS_BLL.DataBrowseBLL.RegressionAnalysis;
using TMOS_BLL.DataBrowseBLL.ThreeDAnalyse;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The analysis windows' jobs on a project the test fills: F test, regression line,
    /// point-to-plane distances, space convergence and the 3D tunnel fit.
    /// </summary>
    public class AnalysisTests
    {
        [Fact]
        public void The_F_test_finds_a_cycle_read_ten_times_less_accurately()
        {
            using (var p = new Project("bll2test_f"))
            {
                var sps = AdjustCycleTests.AddPoints(p);
                var errors = new[] { (2.0, 0.001), (-1.0, -0.0005), (1.5, 0.0008), (-2.0, 0.0003) };
                AdjustCycleTests.AddCycle(p, sps, 1, errors: errors);
                AdjustCycleTests.AddCycle(p, sps, 2, errors: errors.Select(t => (t.Item1 * 10, t.Item2 * 10)).ToArray());

                var f = new FisherBLL(p.Proj, p.Task) { SelectedCyc1 = 1, SelectedCyc2 = 2 };
                f.AdjustCycDataAndSetProperties();
                Assert.Equal(5, f.Freedom1);
                Assert.Equal(5, f.Freedom2);
                // the same errors ten times larger give a mean error ten times larger
                Assert.InRange(f.MeanError2 / f.MeanError1, 9.8, 10.2);
                Assert.True(f.IsDiffObv());
            }
        }

        [Fact]
        public void The_regression_line_through_a_points_settlement_predicts_the_next_cycles()
        {
            using (var p = new Project("bll2test_lq"))
            {
                var sp = new StudyPoint { POINT_NAME = "P" };
                Assert.True(new StudyPointBLL(p.Proj.DBName).Add(sp));
                // accumulated settlement 1, 3, 5, 7 mm in cycles 1-4: Ac_dZ = 2 CYC - 1
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(Enumerable.Range(1, 4)
                    .Select(c => new Cyc { TaskId = p.Task.ID, CYC = c, PointId = sp.ID, POINT_NAME = "P", Ac_dZ = 2 * c - 1 }).ToList()));

                var bll = new DataProviderBLL(p.Proj, p.Task);
                bll.SelectPoint = bll.Points.Single(t => t.POINT_NAME == "P");
                var rows = bll.SearchResult.Rows.Cast<DataRow>().OrderBy(r => Convert.ToInt32(r["CYC"])).ToList();
                Assert.Equal(4, rows.Count);
                var xs = rows.Select(r => Convert.ToDouble(r["CYC"])).ToArray();
                var ys = rows.Select(r => Convert.ToDouble(r["Ac_dZ"])).ToArray();
                var predict = new double[6];
                bll.Lq(xs, ys, ref predict);
                Assert.Equal(1, predict[0], 6);
                Assert.Equal(7, predict[3], 6);
                Assert.Equal(9, predict[4], 6);
                Assert.Equal(11, predict[5], 6);
            }
        }

        [Fact]
        public void The_neural_network_learns_a_points_settlement_instead_of_diverging()
        {
            using (var p = new Project("bll2test_bp"))
            {
                var predict = new double[4];
                var bll = new DataProviderBLL(p.Proj, p.Task);
                Assert.True(bll.NeuralNetwork(new double[] { 1, 2, 3, 4 }, new double[] { 3, 3, 3, 3 }, ref predict, 1000, 3, out double loss));
                Assert.InRange(loss, 0, 1);
                Assert.InRange(predict[3], 1.6, 4.4);
            }
        }

        [Fact]
        public void Point_to_plane_distances_of_a_section_by_mileage()
        {
            using (var p = new Project("bll2test_plane"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                // four corners of a 10 m by 6 m rectangle at Z = 10 and its centre 5 mm above: the fitted plane lies
                // 1 mm above the corners, so the corners are 1 mm and the centre 4 mm off it
                // (the fitter solves ax + by + cz + 1 = 0 unreduced, so the rectangle is centred on the origin)
                var pts = new[] { ("K1", -3.0, -5.0, 10.0), ("K2", -3.0, 5.0, 10.0), ("K3", 3.0, -5.0, 10.0), ("K4", 3.0, 5.0, 10.0), ("M", 0.0, 0.0, 10.005) };
                foreach (var t in pts)
                {
                    Assert.True(spbll.Add(new StudyPoint { POINT_NAME = t.Item1, N = t.Item2, E = t.Item3, Z = t.Item4, Mileage = "DK1+200" }));
                }

                var bll = new PlaneAnalysisBLL { SelectProj = p.Proj, Task = p.Task };
                Assert.True(bll.GetPointToPlaneDisByStudyPointMill());
                var plane = Assert.Single(bll.Planes);
                Assert.Equal("DK1+200", plane.Name);
                var dis = plane.PlanePoints.ToDictionary(t => t.POINT_NAME, t => t.Dis);
                Assert.Equal(4.0, Math.Abs(dis["M"]), 3);
                foreach (var k in new[] { "K1", "K2", "K3", "K4" })
                {
                    Assert.Equal(1.0, Math.Abs(dis[k]), 3);
                }
            }
        }

        [Fact]
        public void Space_convergence_of_a_pair_that_came_3_mm_closer()
        {
            using (var p = new Project("bll2test_conv"))
            {
                // Q 10 m east of P; in cycle 2 Q has moved 3 mm west, towards P
                var sps = AdjustCycleTests.AddPoints(p, ("Q", 1050, 1070, 101.2, false));
                AdjustCycleTests.AddCycle(p, sps, 1);
                AdjustCycleTests.AddCycle(p, sps, 2, move: sp => sp.POINT_NAME == "Q" ? (0, -0.003) : (0, 0));
                var P = sps.Single(t => t.POINT_NAME == "P");
                var Q = sps.Single(t => t.POINT_NAME == "Q");
                Assert.True(new OriginalDataBLL(p.Proj.DBName).Add(new OriginalData { TaskId = p.Task.ID, CYC = 2, StationId = sps[0].ID, PointId = Q.ID, POINT_NAME = "Q", SD = 86 }));

                // the pair is set in the space convergence window
                Assert.True(new SpaceConvergenceBLL(p.Proj, p.Task).AddConvergenceMate("P-Q", P, Q));

                var bll = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                bll.SetTask(p.Task).Wait();
                Assert.Equal(2, bll.SelectCyc);
                Assert.Single(bll.Convergences);
                var vectors = new List<CoordinateVector>();
                bll.VectorsUpdated += v => vectors.AddRange(v);
                bll.SpaceConvergence(false);

                // each arrow is 3 (mm) long and points to the other point of the pair
                var vp = vectors.Single(t => t.StudyPoint.ID == P.ID).ProjectVector;
                var vq = vectors.Single(t => t.StudyPoint.ID == Q.ID).ProjectVector;
                Assert.Equal(3, vp.E, 3);
                Assert.Equal(0, vp.N, 3);
                Assert.Equal(-3, vq.E, 3);
                Assert.Equal(0, vq.N, 3);
            }
        }

        [Fact]
        public void The_3D_tunnel_fit_projects_each_points_move_towards_the_tunnel_axis()
        {
            using (var p = new Project("bll2test_tunnel"))
            {
                // two rings of six points, 2 m apart, on a tunnel of radius 3 m whose axis runs north through (E 200, Z 50)
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var ring = new List<StudyPoint>();
                foreach (var n in new[] { 500.0, 502.0 })
                {
                    for (int i = 0; i < 6; i++)
                    {
                        double a = i * Math.PI / 3;
                        var sp = new StudyPoint { POINT_NAME = $"R{n - 500}{i}", N = n, E = 200 + 3 * Math.Cos(a), Z = 50 + 3 * Math.Sin(a), Mileage = "DK0+500" };
                        Assert.True(spbll.Add(sp));
                        ring.Add(sp);
                    }
                }
                // cycle 2: the point on the right wall (E 203) moved 5 mm towards the axis and 4 mm up;
                // the point at 60° moved 2 mm along the wall
                var wall = ring[0];
                var upper = ring[1];
                Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(ring.Select(sp => new Cyc
                {
                    TaskId = p.Task.ID, CYC = 2, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, N = sp.N, E = sp.E, Z = sp.Z,
                    This_dE_NoProjection = sp == wall ? -5 : sp == upper ? -2 * Math.Sin(Math.PI / 3) : 0,
                    This_dZ_NoProjection = sp == wall ? 4 : sp == upper ? 2 * Math.Cos(Math.PI / 3) : 0,
                }).ToList()));
                Assert.True(new OriginalDataBLL(p.Proj.DBName).Add(new OriginalData { TaskId = p.Task.ID, CYC = 2, PointId = wall.ID, POINT_NAME = wall.POINT_NAME, SD = 10 }));

                var bll = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                bll.SetTask(p.Task).Wait();
                var section = bll.Sections.Single(s => s.Name == "DK0+500");
                Assert.Equal(12, section.PointMembers.Count);
                var fit = bll.GetTunnel(section.PointMembers.Select(m => (ICoordinate)m.StudyPoint).ToList());
                Assert.True(fit.IsSuccess);
                // the cylinder fit stops once the radius changes by less than 1 mm
                Assert.InRange(fit.Content.Radius, 2.99, 3.01);

                section.FitType = FitType.Tunnel;
                var vectors = new List<CoordinateVector>();
                bll.VectorsUpdated += v => vectors.AddRange(v);
                bll.TunnelCenterProj(false);
                Assert.Equal(12, vectors.Count);
                Assert.Equal(5, vectors.Single(t => t.StudyPoint.ID == wall.ID).ProjectVector.GetLenght(), 1);
                Assert.Equal(0, vectors.Single(t => t.StudyPoint.ID == upper.ID).ProjectVector.GetLenght(), 1);
            }
        }

        [Fact]
        public void The_ellipse_fit_of_a_section_moves_each_point_by_its_central_correction()
        {
            using (var p = new Project("bll2test_ellipsefit"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                // points made and removed first, so that the point ids differ from the section members' ids
                for (int i = 0; i < 10; i++)
                {
                    Assert.True(spbll.Add(new StudyPoint { POINT_NAME = $"X{i}" }));
                }
                Assert.True(spbll.Delete(t => t.POINT_NAME.StartsWith("X")));
                // eight points on an ellipse round (N 500, E 200), each with a central correction of 0.5 m east
                var ccbll = new SpCentralCorrectionBLL(p.Proj.DBName);
                for (int i = 0; i < 8; i++)
                {
                    double a = i * Math.PI / 4;
                    var sp = new StudyPoint { POINT_NAME = $"E{i}", N = 500 + 2 * Math.Sin(a), E = 200 + 3 * Math.Cos(a), Z = 10, Mileage = "DK0+300" };
                    Assert.True(spbll.Add(sp));
                    Assert.True(ccbll.Add(new SpCentralCorrection { PointId = sp.ID, POINT_NAME = sp.POINT_NAME, dE = 0.5 }));
                }

                var bll = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                bll.SetTask(p.Task).Wait();
                var section = bll.Sections.Single(s => s.Name == "DK0+300");
                section.FitType = FitType.Ellipse;
                section.IsChoosed = true;
                var center = bll.GetSpEllipse3DBySections()["DK0+300"].Center;
                Assert.Equal(200.5, center.E, 3);
                Assert.Equal(500, center.N, 3);
            }
        }

        [Fact]
        public void A_group_added_or_merged_in_the_3D_window_keeps_the_fit_type_set_on_it()
        {
            using (var p = new Project("bll2test_groupfit"))
            {
                var bll = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                bll.SetTask(p.Task).Wait();
                bll.AddGroup("G");
                bll.AddGroupByMultGroup(bll.Sections.ToList(), "M");
                foreach (var s in bll.Sections)
                {
                    s.FitType = FitType.Ellipse;
                }

                // the window opened again reads the groups back
                var again = new ThreeDAnalysisBLL { SelectProj = p.Proj };
                again.SetTask(p.Task).Wait();
                Assert.Equal(new[] { "Ellipse", "Ellipse" }, again.Sections.OrderBy(s => s.Name).Select(s => s.FitType.ToString()));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using AlveTix.Image;
using QuariLor;
using QuariLor.SurfaceFitting;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// Sections of a foundation pit (one per side of its outline) and the regional settlement heat map.
    /// </summary>
    public class SectionTests
    {
        /// <summary>A 30 m by 20 m pit: its four corners, and points 0.5 m inside each side.</summary>
        static readonly (string name, double e, double n)[] Pit =
        {
            ("A1", 0, 0), ("A2", 30, 0), ("A3", 30, 20), ("A4", 0, 20),
            ("S1", 10, 0.5), ("S2", 20, 0.5), ("R1", 29.5, 10), ("T1", 15, 19.5), ("L1", 0.5, 10),
        };

        [Fact]
        public void A_rectangular_pit_gets_one_section_per_side()
        {
            using (var p = new Project("bll2test_pit"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                foreach (var t in Pit)
                {
                    Assert.True(spbll.Add(new StudyPoint { POINT_NAME = t.name, E = t.e, N = t.n }));
                }

                var bll = new SetSectionBLL(p.Proj, p.Task);
                bll.AutoSetFoundationPitSection();

                // the outline runs A1 A2 A3 A4; a corner goes to the first side it lies on
                var sections = new SetSectionBLL(p.Proj, p.Task).SectionList
                    .Select(s => string.Join(",", s.StudyPoints.Select(t => t.POINT_NAME).OrderBy(n => n)))
                    .OrderBy(s => s).ToList();
                Assert.Equal(new[] { "A1,A2,S1,S2", "A3,R1", "A4,T1", "L1" }, sections);
            }
        }

        [Fact]
        public void A_north_south_section_fitted_to_its_points_lies_on_their_line()
        {
            using (var p = new Project("bll2test_nsfit"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                // three points on the line N = 2 E
                for (int e = 1; e <= 3; e++)
                {
                    Assert.True(spbll.Add(new StudyPoint { POINT_NAME = "P" + e, E = e, N = 2 * e }));
                }

                var bll = new SetSectionBLL(p.Proj, p.Task) { PickXAxis = false };
                Assert.True(bll.Add(0, 0.1, 8, 4.1));
                var section = bll.SectionList.Last();
                Assert.Equal(0, section.BeginE, 9);
                Assert.Equal(4, section.EndE, 9);
            }
        }

        [Fact]
        public void The_outline_of_points_with_a_level_top_edge_closes()
        {
            var pts = Pit.Select(t => (ICoordinate)new Coordinate(t.n, t.e)).ToList();
            var outline = Graham.GetOutLine(pts);
            Assert.Equal(new[] { (0.0, 0.0), (30, 0), (30, 20), (0, 20), (0, 0) }, outline.Select(t => (t.X, t.Y)).ToArray());
        }

        [Fact]
        public void The_regional_settlement_heat_map_tells_settling_from_heaving_ground()
        {
            // cycle 1 of the points settling by dZ(E, N) mm, fitted with the method as the regional settlement window does it
            (List<XYPoint> points, ICurveSurfaceFitter fit) Site(string db, LQSurfaceFitMethod method, IEnumerable<(double e, double n)> site, Func<double, double, double> dZ)
            {
                using (var p = new Project(db))
                {
                    var spbll = new StudyPointBLL(p.Proj.DBName);
                    var cycs = new List<Cyc>();
                    foreach (var (e, n) in site)
                    {
                        var sp = new StudyPoint { POINT_NAME = $"G{cycs.Count}", E = e, N = n, Z = 5 };
                        Assert.True(spbll.Add(sp));
                        cycs.Add(new Cyc { TaskId = p.Task.ID, CYC = 1, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, E = sp.E, N = sp.N, Z = sp.Z, dAvgSD = 50, Ac_dZ = dZ(sp.E, sp.N) });
                    }
                    Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).AddRange(cycs));
                    Assert.True(new CycInfoBLL(p.Proj.DBName).Add(new StInfo { TaskId = p.Task.ID, CYC = 1, STATION_NAME = "ST" }));

                    var bll = new RegionalSettlementAnalysisBLL { SelectProj = p.Proj, Task = p.Task };
                    bll.RefreshAsync().Wait();
                    Assert.Equal(1, bll.TheMaxCYC);
                    Assert.NotNull(bll.SelectedCurveSurfaceFitter);
                    bll.EffectiveRadius = 50;
                    bll.NearSamplePointCount = 8;
                    bll.LQSurfaceFitMethod = method;

                    // the window's "height difference" map: the cycle's rows measured at more than 1 m
                    Assert.True(new CycBLL(p.Task.GetAdjustorName(), p.Proj.DBName).List(t => t.TaskId == p.Task.ID && t.CYC == bll.TheMaxCYC, out var rows));
                    var points = HeatMapBLL.ConvertList(bll.StudyPoints, rows.Where(t => t.dAvgSD > 1), true);
                    Assert.Equal(cycs.Count, points.Count);
                    var fit = bll.SetFittor(points);
                    Assert.True(fit.IsSuccess, fit.ErrorMessage);
                    return (points, fit.Content);
                }
            }
            IEnumerable<(double e, double n)> Grid(double e0, double n0, double step) =>
                from i in Enumerable.Range(0, 4) from j in Enumerable.Range(0, 4) select (e0 + step * i, n0 + step * j);

            // the plane option on a 4 x 4 grid 20 m apart, on the plane Ac_dZ = -1 - 0.05 (E - 500) + 0.02 (N - 300) mm
            Func<double, double, double> tilted = (e, n) => -1 - 0.05 * (e - 500) + 0.02 * (n - 300);
            var plane = Site("bll2test_heat_plane", LQSurfaceFitMethod.OnePower, Grid(500, 300, 20), tilted).fit;
            Assert.Equal(-1.0, plane.GetZValue(500, 300), 3);
            Assert.Equal(-1.3, plane.GetZValue(510, 310), 3);
            Assert.Equal(-2.3, plane.GetZValue(530, 310), 3);
            Assert.Equal(-1.9, plane.GetZValue(530, 330), 3);
            // and with settlements of both signs, 0.05 (E - 530) - 0.02 (N - 330) mm: all 16 points lie within 50 m of
            // N 331 E 532, and their settlements average 0 there
            plane = Site("bll2test_heat_signs", LQSurfaceFitMethod.OnePower, Grid(500, 300, 20), (e, n) => 0.05 * (e - 530) - 0.02 * (n - 330)).fit;
            Assert.Equal(-0.9, plane.GetZValue(500, 300), 3);
            Assert.Equal(0.08, plane.GetZValue(532, 331), 3);
            // AUTO on a site of 5 points, too few for the square model, takes the plane
            plane = Site("bll2test_heat_five", LQSurfaceFitMethod.AUTO, new[] { (520.0, 320.0), (500, 320), (540, 320), (520, 300), (520, 340) }, tilted).fit;
            Assert.Equal(-1.0, plane.GetZValue(500, 300), 3);
            Assert.Equal(-1.3, plane.GetZValue(510, 310), 3);
            Assert.Equal(-2.3, plane.GetZValue(530, 310), 3);
            Assert.Equal(-1.9, plane.GetZValue(530, 330), 3);

            // a 4 x 4 grid, 10 m apart, settling in the west and heaving in the east: Ac_dZ = 0.2 (E - 15) mm
            var (points, fit) = Site("bll2test_heat", LQSurfaceFitMethod.AUTO, Grid(0, 0, 10), (e, n) => 0.2 * (e - 15));
            Assert.Equal(-1.5, fit.GetZValue(7.5, 15), 3);
            Assert.Equal(2.0, fit.GetZValue(25, 5), 3);

            var helper = new HeatMapHelper { DrawPointName = false, IsIgnoreOutRange = true, IsSeparatePosNag = true, MaxPositiveValue = 5, MinPositiveValue = 1 };
            using (var bitmap = helper.HeatMap(points, 300, 300, out var map))
            {
                Color At(double e, double n)
                {
                    var xy = map.GetScreenPoint(e, n);
                    return bitmap.GetPixel((int)xy[0], (int)xy[1]);
                }
                // next to the points settling and heaving 2.5 mm: settling is drawn in the negative palette's blue, heaving in the positive palette's yellow
                Color settling = At(1, 10), heaving = At(29, 10);
                Assert.True(settling.B > settling.G && heaving.B < heaving.G, $"{settling} {heaving}");
            }
        }
    }
}

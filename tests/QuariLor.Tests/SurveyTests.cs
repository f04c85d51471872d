/*
 * Checks survey computations against answers worked out by hand: polar sights in both faces,
 * face-left/right averaging, simulated observations, road alignments read from text, coordinate
 * transforms, scan grids clipped by a hole, and degree-minute-second angle text. Each test builds
 * its inputs so that the expected value has a closed form. It then compares only to a fixed number
 * of decimal places, which leaves room for floating-point rounding in the code under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariLor.CoorConvert;
using QuariLor.RoadDesign;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustDataSimulator;
using QuariLor.TraverseNet.Model;
using QuariLor.TsScan;
using Xunit;

namespace QuariLor.Tests
{
    public class SurveyTests
    {
        [Fact]
        public void PolarObservationToCoordinate()
        {
            // Station N=100, E=200, Z=10 with instrument height 1.5; prism height 1.5.
            var st = new BaseStData { N = 100, E = 200, Z = 10, STATION_HIGHT = 1.5 };
            var p = new Coordinate();
            // Due east, zenith 60°, slope 50 m: HD = 50·sin60, VD = 25.
            p.CulCoordinate(1.5, 50, 90, 60, st);
            // The sight runs due east, so N stays at 100 and E gains 50·sin60 ≈ 43.301. Z gains
            // only VD = 25, because the instrument height and the prism height are both 1.5 and
            // cancel.
            Assert.Equal(100, p.N, 9);
            Assert.Equal(200 + 50 * Math.Sin(Math.PI / 3), p.E, 9);
            Assert.Equal(10 + 25, p.Z, 9);
            // The same sight on face right (Hz + 180, V = 360 - V) gives the same point.
            var r = new Coordinate();
            // Face right adds 180 to Hz (90 → 270) and mirrors V (60 → 300). CulCoordinate must
            // reduce this to the same sight as face left.
            r.CulCoordinate(1.5, 50, 270, 300, st);
            Assert.Equal(p.N, r.N, 9);
            Assert.Equal(p.E, r.E, 9);
            Assert.Equal(p.Z, r.Z, 9);
        }

        [Fact]
        public void FaceLeftRightRound()
        {
            var t0 = new DateTime(2024, 1, 1, 8, 0, 0);
            var raw = new List<BaseOriginalData>
            {
                new BaseOriginalData { StationName = "S", CH = 1, POINT_NAME = "P", Har = 10.0, Var = 80.001, SD = 100, SEARCH_TIME = t0 },
                new BaseOriginalData { StationName = "S", CH = 1, POINT_NAME = "P", Har = 190.002, Var = 279.997, SD = 100.002, SEARCH_TIME = t0.AddSeconds(10) },
            };
            // Both readings share station, CH and point name, and the test expects them to be
            // merged into one BaseCh.
            var p = Assert.Single(new BaseChStatisticsBLL().CalOneSt<BaseCh>(raw, false));
            // The averages first reduce face right to face left: Hz (10.000 + 10.002) / 2 = 10.001
            // using R - 180, V (80.001 + 80.003) / 2 = 80.002 using 360 - R, and SD (100 +
            // 100.002) / 2 = 100.001.
            Assert.Equal(10.001, p.dAvgHar, 9);
            Assert.Equal(80.002, p.dAvgVar, 9);
            Assert.Equal(100.001, p.dAvgSD, 9);
            // 2C = L - (R - 180) = -0.002° = -7.2"; index error = (L + R - 360) / 2 = -0.001° = -3.6".
            Assert.Equal(-7.2, p.DoubleC, 6);
            Assert.Equal(-3.6, p.IndexError, 6);
            // An empty list of readings gives an empty result rather than an exception.
            Assert.Empty(new BaseChStatisticsBLL().CalOneSt<BaseCh>(new List<BaseOriginalData>()));
        }

        [Fact]
        public void SimulatedObservationOfADisplacedPoint()
        {
            // Error-free instrument; P (N=30, E=40) is displaced 30 mm north.
            var cps = new List<BaseCsPoint> { new BaseCsPoint { POINT_NAME = "P", N = 30, E = 40, Z = 0 } };
            var paths = new List<MyMeasurePath> { new MyMeasurePath { Point1 = "S", Point2 = "P", SdAcc = 0, AngleAcc = 0 } };
            var sts = new List<IStInfo> { new TsStInfo { STATION_NAME = "S" } };
            // SdAcc and AngleAcc of zero add no random error, so the result is exact geometry, and
            // the one path gives one datum.
            var d = Assert.Single(DataSimulatorBLL.GetSimulatorDatas<BaseSimulatorData>(paths, cps, sts,
                new List<PointDisplace> { new PointDisplace { POINT_NAME = "P", dN = 30 } }));
            Assert.True(d.IsAddCoordinteError);
            // The 30 mm shift moves P to N = 30.03. The expected values put S at the origin and at
            // P's height, giving HD = √(30.03² + 40²) ≈ 50.018 m, Hz = atan2(40, 30.03) ≈ 53.10°
            // and V = 90°.
            Assert.Equal(Math.Sqrt(30.03 * 30.03 + 1600), d.AvgHD, 9);
            Assert.Equal(Math.Atan2(40, 30.03) * 180 / Math.PI, d.dAvgHar, 9);
            Assert.Equal(90, d.dAvgVar, 9);
        }

        [Fact]
        public void RoadAlignmentFromDesignText()
        {
            // A straight line due north from K1+000 to K1+100, grade from 10 m to 20 m.
            var text = "[Config]\nStartMileage = 1000\n[JDTable]\nQD,1000,0,0,0,0,0,0,0\nZD,1100,100,0,0,0,0,0,0\n[VerElements]\n1000,10,0\n1100,20,0";
            // Each JDTable row holds a point type, a mileage and coordinates. QD at 1000 and ZD at
            // 1100, with its X 100 m further on, make a 100 m straight. The VerElements rows give
            // heights 10 and 20 at those two mileages.
            var road = RoadLineDesign.ReadFromString(text.Split('\n'));
            Assert.True(road.IsSuccess, road.ErrorMessage);
            // Mileage 1030 lies 30 m past the start, so X = 30. An offset of 2 lands at Y = 2, on
            // the +Y side of the line.
            var xy = RoadDesignAPI.GetXYPoint(1030, 2, road.Content.HorLines);
            Assert.Equal(30, xy.Content.X, 6);
            Assert.Equal(2, xy.Content.Y, 6);
            // The height at 1050 is interpolated halfway along the grade: 10 + (20 - 10) · 50 /
            // 100 = 15.
            var xyz = road.Content.GetXYZPoint(1050, 0);
            Assert.Equal(15, xyz.Content.H, 6);
            // GetMileageBias inverts GetXYPoint, mapping NE(30, 2) back to mileage 1030 and offset
            // 2.
            var back = RoadDesignAPI.GetMileageBias(new NE(30, 2), road.Content.HorLines);
            Assert.Equal(1030, back.Content.Mileage, 4);
            Assert.Equal(2, back.Content.Bias, 4);
        }

        [Fact]
        public void RoadAlignmentSavedAndReadBack()
        {
            // The straight line above, written out without its [Config] section and read back.
            var text = "[JDTable]\nQD,1000,0,0,0,0,0,0,0\nZD,1100,100,0,0,0,0,0,0\n[VerElements]\n1000,10,0\n1100,20,0";
            // GetFileString writes the parsed alignment back out as text. Reading that text again
            // must succeed and give the same geometry, even though the source text had no
            // StartMileage.
            var saved = RoadLineDesign.ReadFromString(text.Split('\n')).Content.GetFileString();
            var road = RoadLineDesign.ReadFromString(saved.Split('\n'));
            Assert.True(road.IsSuccess, road.ErrorMessage);
            var xy = RoadDesignAPI.GetXYPoint(1030, 2, road.Content.HorLines);
            Assert.Equal(30, xy.Content.X, 6);
            Assert.Equal(2, xy.Content.Y, 6);
        }

        [Fact]
        public void CoordinateTransforms()
        {
            // Seven parameters of a pure shift (+10, -20, +5).
            var src = new[] { new[] { 0.0, 0, 0 }, new[] { 100.0, 0, 0 }, new[] { 0.0, 100, 0 }, new[] { 0.0, 0, 100 }, new[] { 50.0, 60, 70 } };
            // Each target point is its source point moved by (+10, -20, +5). The five points do
            // not all lie in one plane, which gives the adjustment enough to solve.
            var common = src.Select(s => new CommonCoord { SourceX = s[0], SourceY = s[1], SourceZ = s[2], TargetX = s[0] + 10, TargetY = s[1] - 20, TargetZ = s[2] + 5 }).ToList();
            SevenParmeterTool.LargeAnlge_SevenParameter_Adjustment(common, out var seven);
            var q = new CommonCoord { SourceX = 1, SourceY = 2, SourceZ = 3 };
            // The fitted parameters move (1, 2, 3) to (11, -18, 8), written into q's target
            // fields.
            SevenParmeterTool.LargeAnlge_CulCoordBySevenParam(seven, q);
            Assert.Equal(11, q.TargetX, 6);
            Assert.Equal(-18, q.TargetY, 6);
            Assert.Equal(8, q.TargetZ, 6);

            // Six parameters: x' = 1 + 2x + 0.5y, y' = -3 + 0.1x + 1.5y.
            double[] xs = { 0, 10, 0, 7 }, ys = { 0, 0, 10, 3 };
            Assert.True(SixParmeterTool.GetSixParmeties(xs, ys, xs.Select((x, i) => 1 + 2 * x + 0.5 * ys[i]).ToArray(),
                xs.Select((x, i) => -3 + 0.1 * x + 1.5 * ys[i]).ToArray(), out var six));
            // At (2, 4): x' = 1 + 4 + 2 = 7 and y' = -3 + 0.2 + 6 = 3.2. Rounding to 9 places lets
            // the exact array comparison pass.
            Assert.Equal(new[] { 7, 3.2 }, SixParmeterTool.GetXy(2, 4, six).Select(v => Math.Round(v, 9)));

            // Four parameters: turn 90° and scale 2 about (5, 5).
            var four = FourParmeterTool.GetFourParmeties(new List<IXY> { new XY(0, 0), new XY(10, 0) }, new List<IXY> { new XY(5, 5), new XY(5, 25) });
            // The pairs (0,0)→(5,5) and (10,0)→(5,25) turn the x axis onto y and stretch length 10
            // to 20. So (3, 4) turns to (-4, 3), doubles to (-8, 6) and shifts to (-3, 11).
            Assert.Equal(new[] { -3.0, 11 }, FourParmeterTool.CulCoord(3, 4, four).Select(v => Math.Round(v, 9)));

            // Gauss: a point on the central meridian has easting 500 km; its northing is the
            // WGS84 meridian arc (3 320 113.398 m at 30°).
            var g = GaussConvert.GaussCal(117, 30, 117);
            Assert.Equal(500000, g[0], 6);
            Assert.Equal(3320113.398, g[1], 3);
            // Latitude, longitude and height all 0 give X equal to the WGS84 semi-major axis, 6
            // 378 137 m.
            Assert.Equal(6378137, GaussConvert.ToRectangularCoordinate(0, 0, 0)[0], 6);
        }

        [Fact]
        public void ScanGridOfAFlatAreaWithAHole()
        {
            var area = new ScanAreaDef();
            area.BorderPoints.AddRange(new[] { new Coordinate(0, 0, 5), new Coordinate(0, 10, 5), new Coordinate(10, 10, 5), new Coordinate(10, 0, 5) });
            // The border is a 10 × 10 square at height 5, and the grid spacing is 2.
            var all = new FullGridSurfaceSpProducter { GridOrienteWidth = 2 }.GetScanPoints(area);
            Assert.NotEmpty(all);
            Assert.All(all, p =>
            {
                // The -1e-9 lower bound absorbs rounding at the border edge.
                Assert.InRange(p.N, -1e-9, 10);
                Assert.InRange(p.E, -1e-9, 10);
                Assert.Equal(5, p.Z, 6);
                // A remainder near 0 after dividing by 2 shows that every node falls on a multiple
                // of 2 from the origin.
                Assert.Equal(0, Math.IEEERemainder(p.N, 2), 6);
                Assert.Equal(0, Math.IEEERemainder(p.E, 2), 6);
            });
            // The hole 1..4.5 removes the grid nodes (2,2), (2,4), (4,2), (4,4).
            var hole = new AreaDef(new[] { new Coordinate(1, 1, 5), new Coordinate(1, 4.5, 5), new Coordinate(4.5, 4.5, 5), new Coordinate(4.5, 1, 5) });
            var withHole = new FullGridSurfaceSpProducter { GridOrienteWidth = 2 }.GetScanPoints(area, hole);
            // Removed nodes are those in the full grid that are missing from the grid with the
            // hole, matched on exact N and E. Sorting makes the comparison independent of order.
            var removed = all.Where(p => !withHole.Any(w => w.N == p.N && w.E == p.E)).Select(p => (p.N, p.E)).OrderBy(t => t).ToList();
            Assert.Equal(new[] { (2.0, 2.0), (2.0, 4.0), (4.0, 2.0), (4.0, 4.0) }, removed.Select(t => (Math.Round(t.N, 6), Math.Round(t.E, 6))));
        }

        [Fact]
        public void HoleInASlopedScanArea()
        {
            // Border heights 0..10 m; the hole lies on that slope and still removes its nodes.
            var area = new ScanAreaDef();
            area.BorderPoints.AddRange(new[] { new Coordinate(0, 0, 0), new Coordinate(0, 10, 0), new Coordinate(10, 10, 10), new Coordinate(10, 0, 10) });
            var hole = new AreaDef(new[] { new Coordinate(1, 1, 1), new Coordinate(1, 4.5, 1), new Coordinate(4.5, 4.5, 4.5), new Coordinate(4.5, 1, 4.5) });
            var all = new FullGridSurfaceSpProducter { GridOrienteWidth = 2 }.GetScanPoints(area);
            var withHole = new FullGridSurfaceSpProducter { GridOrienteWidth = 2 }.GetScanPoints(area, hole);
            // On both the border and the hole, the height equals the first coordinate, so the hole
            // lies in the plane of the area. The count shows that four nodes are still cut even
            // though the area slopes.
            Assert.Equal(all.Count() - 4, withHole.Count());
        }

        [Fact]
        public void WholeScanStartsAtTheSetMinVar()
        {
            // Vertical range 30..120 at the default 0.5° resolution: the first angle is half a degree above MinVar.
            var scan = new DispersedScanProductor { MinVar = 30, MaxVar = 120 };
            Assert.Equal(30.5, scan.GetNext().Var, 9);
        }

        [Fact]
        public void DmsAngleText()
        {
            // 59.96" rounds to 60" and carries into the minutes and degrees.
            Assert.Equal("11.00000", 10.99999.DegreeAngToStringAng());
            // 359.57 is stored just below 359.57, yet it reads as 57 minutes.
            Assert.Equal(359.95, "359.57".ParseAngleToDegree(), 9);
            // The thread culture is saved here and restored in finally, so later tests on this
            // thread do not run under de-DE.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                // Under de-DE the decimal separator is a comma, yet the dotted text must still
                // parse: -(359 + 9/60 + 9/3600) = -359.1525.
                Assert.Equal(-359.1525, "-359.0909".ParseAngleToDegree(), 9);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}

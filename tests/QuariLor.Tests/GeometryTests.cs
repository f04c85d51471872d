using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Cluster;
using QuariLor.CoorConvert;
using QuariLor.Geometry;
using QuariLor.HypothesisTest;
using QuariLor.SurfaceFitting;
using Xunit;

namespace QuariLor.Tests
{
    public class GeometryTests
    {
        // Points on the circle of radius r around (cn, ce, cz) in the horizontal plane.
        static List<Coordinate> Circle(double cn, double ce, double cz, double r, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                double a = 2 * Math.PI * i / count;
                return new Coordinate(cn + r * Math.Cos(a), ce + r * Math.Sin(a), cz);
            }).ToList();
        }

        [Fact]
        public void PlaneFitWithOutlierRemoved()
        {
            // z = 0.1·E + 2 on a 5 x 5 grid, one point lifted by 1 m.
            var pts = new List<Coordinate>();
            for (int i = 0; i < 5; i++)
                for (int j = 0; j < 5; j++)
                    pts.Add(new Coordinate(i, j, 0.1 * j + 2));
            var outlier = pts[12];
            outlier.Z += 1;
            var res = FlatSurfaceFitterLS.GetPlaneParmeties(pts, new LQFitArgs { MaxIterationTimes = 5, TimesOfResidualMeanErrorFilt = 2 });
            Assert.True(res.IsSuccess);
            Assert.Equal(0.1 * 3 + 2, res.Content.GetZValue(3, 1), 6);
            Assert.Equal(1.0, res.Content.GetResidual(outlier) * Math.Sqrt(1.01), 6);
        }

        [Fact]
        public void CircleBallAndLineFits()
        {
            // Horizontal circle of radius 5 around N=10, E=20, Z=3.
            var circle = new CircleFittor().IterationSolve(Circle(10, 20, 3, 5, 12).Select(p => new XYZ(p)).ToList());
            Assert.True(circle.IsSuccess);
            Assert.Equal(10, circle.Content.Center.N, 6);
            Assert.Equal(20, circle.Content.Center.E, 6);
            Assert.Equal(3, circle.Content.Center.Z, 6);
            Assert.Equal(5, circle.Content.Radius, 6);

            // Sphere of radius 2 around (1,1,1): the six axis points plus two more.
            var c = new XYZ(1, 1, 1);
            var ball = new List<XYZ> { new XYZ(3, 1, 1), new XYZ(-1, 1, 1), new XYZ(1, 3, 1), new XYZ(1, -1, 1), new XYZ(1, 1, 3), new XYZ(1, 1, -1) };
            var b = new BallFittor().IterationSolve(ball);
            Assert.True(b.IsSuccess);
            Assert.Equal(2, b.Content.Radius, 6);
            Assert.Equal(0, b.Content.Center.DistanceTo(c), 6);

            // Points along X in the plane z = 1: the farthest pair is kept and Z comes from the plane.
            var line = LineFitting.GetLine(new double[] { 0, 1, 2, 3 }, new double[] { 0.01, -0.01, 0.01, -0.01 }, new double[] { 1, 1, 1, 1 });
            Assert.True(line.IsSuccess);
            Assert.Equal(3, Math.Abs(line.X2 - line.X1), 9);
            Assert.Equal(1, line.Z1, 9);
            Assert.Equal(1, line.Z2, 9);
        }

        [Fact]
        public void LineFitOfExactlyCollinearPoints()
        {
            // Four points exactly on the line (1, 2, 3) + t·(1, 2, 0.5): the fit runs through the outer two.
            var line = LineFitting.GetLine(new double[] { 1, 2, 3, 4 }, new double[] { 2, 4, 6, 8 }, new double[] { 3, 3.5, 4, 4.5 });
            Assert.True(line.IsSuccess);
            Assert.Equal(new[] { 1, 2, 3, 4, 8, 4.5 }, new[] { line.X1, line.Y1, line.Z1, line.X2, line.Y2, line.Z2 }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void EllipseAndCylinderFits()
        {
            // Horizontal ellipse at Z = 2 with semi-axes 4 (along E) and 2 (along N) around N=-1, E=1.
            var ring = Enumerable.Range(0, 16).Select(i => (ICoordinate)new Coordinate(-1 + 2 * Math.Sin(i * Math.PI / 8), 1 + 4 * Math.Cos(i * Math.PI / 8), 2)).ToList();
            var e = EllipseTool2.GetEllipse(ring, new LQFitArgs(), new LQFitArgs());
            Assert.True(e.IsSuccess, e.ErrorMessage);
            Assert.Equal(8, e.Content.LongAxisLenght, 6);
            Assert.Equal(4, e.Content.ShortAxisLenght, 6);
            Assert.Equal(-1, e.Content.GetCenter().N, 6);
            Assert.Equal(1, e.Content.GetCenter().E, 6);
            Assert.Equal(2, e.Content.GetCenter().Z, 6);

            // Tunnel: rings of radius 3 around the E axis (N = 0, Z = 0).
            var pts = new List<ICoordinate>();
            for (int k = 0; k < 5; k++)
                for (int i = 0; i < 12; i++)
                {
                    double a = 2 * Math.PI * i / 12 + k * 0.1;
                    pts.Add(new Coordinate(3 * Math.Cos(a), 2 * k, 3 * Math.Sin(a)));
                }
            var tunnel = CylinderFitter.TunnelLeastSquare<Tunnel>(pts);
            Assert.True(tunnel.IsSuccess);
            Assert.Equal(3, tunnel.Content.Radius, 4);
            Assert.All(tunnel.Content.GetdR(pts.ToArray()), d => Assert.True(Math.Abs(d) < 1e-4));
        }

        [Fact]
        public void LocalSurfaceFitRemovesNoise()
        {
            // The plane z = E - N + 10 sampled on a grid with one spike: the spike is returned as noise.
            var pts = new List<Coordinate>();
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 6; j++)
                    pts.Add(new Coordinate(i, j, j - i + 10));
            pts[14].Z += 5;
            var fitter = new BaseLQCurveSurfaceFitter { IsRmoveNoise = true, LQSurfaceFitMethod = LQSurfaceFitMethod.OnePower, MaxIterationTimes = 5 };
            var res = fitter.GetSurfaceParmeter(pts, out var noise);
            Assert.True(res.IsSuccess);
            Assert.Same(pts[14], Assert.Single(noise));
            Assert.Equal(8.5, res.Content.GetZValue(1.0, 2.5), 6);
        }

        [Fact]
        public void RefitWithTheReportedMethodKeepsTheCubicSurface()
        {
            // z = E³ on a grid: a second fit with the method the first fit reports, as the
            // surface-fitting adjustment does for the last cycle, is still the cubic surface.
            var pts = new List<Coordinate>();
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 6; j++)
                    pts.Add(new Coordinate(i, j, j * j * j));
            var fitter = new BaseLQCurveSurfaceFitter { LQSurfaceFitMethod = LQSurfaceFitMethod.Triple };
            fitter.LQSurfaceFitMethod = fitter.GetSurfaceParmeter(pts, out _).Content.LQSurfaceFitMethod;
            Assert.Equal(0.125, fitter.GetSurfaceParmeter(pts, out _).Content.GetZValue(0.5, 1), 6);
        }

        [Fact]
        public void ClusteringOutlineAndRectangle()
        {
            // Two groups of four points 100 m apart.
            var pts = new List<Coordinate>
            {
                new Coordinate(0, 0), new Coordinate(0, 1), new Coordinate(1, 0), new Coordinate(1, 1),
                new Coordinate(100, 100), new Coordinate(100, 101), new Coordinate(101, 100), new Coordinate(101, 101),
            };
            var groups = DBSCAN.Execute(pts, 2, 1.5, (a, b) => a.DistanceTo(b));
            Assert.Equal(2, groups.Count);
            Assert.All(groups, g => Assert.Equal(4, g.Count));

            // Convex quadrilateral with a point inside: the walk returns the four corners and
            // closes on the start point.
            var quad = new List<XY> { new XY(0, 0), new XY(4, 1), new XY(5, 5), new XY(1, 4), new XY(2, 2) };
            var hull = Graham.GetOutLine(quad);
            Assert.Equal(new[] { quad[0], quad[1], quad[2], quad[3], quad[0] }, hull);

            // Minimum rectangle of a square turned 45 degrees is the square itself (area 2).
            var diamond = new List<XY> { new XY(1, 0), new XY(2, 1), new XY(1, 2), new XY(0, 1) };
            var rect = MinRectangleFinder.GetMinRectangleConners(diamond);
            double w = (rect[1] - rect[0]).GetLenght(), h = (rect[2] - rect[1]).GetLenght();
            Assert.Equal(2, w * h, 6);
        }

        [Fact]
        public void OutlineOfARectangleStartingAtItsSouthEastCorner()
        {
            // The walk starts at the east end of the level bottom edge, comes down the west side
            // and closes by stepping east along the bottom edge.
            var rect = new List<XY> { new XY(10, 0), new XY(0, 0), new XY(10, 5), new XY(0, 5) };
            Assert.Equal(new[] { rect[0], rect[2], rect[3], rect[1], rect[0] }, Graham.GetOutLine(rect));
        }

        [Fact]
        public void ContourLinesOfAPlane()
        {
            // Height equals X on a 3 x 3 grid: the contour at 0.5 runs along X = 0.5.
            var pts = new List<XYZ>();
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    pts.Add(new XYZ(x, y, x));
            var tin = new TriangleContourLines();
            Assert.Equal(8, tin.Inital(pts).Count);
            var lines = tin.GetLines(0.5);
            Assert.NotEmpty(lines);
            Assert.All(lines, l => { Assert.Equal(0.5, l.Item1.X, 9); Assert.Equal(0.5, l.Item2.X, 9); });
        }

        [Fact]
        public void ElevationAnomalyFit()
        {
            // Height anomaly 2 + 0.01·N + 0.02·E known at five points; the point (5, 5) gets 2.15.
            var sources = new[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(0, 10), new Coordinate(10, 10), new Coordinate(3, 8) }
                .Select(c => new ElvaData(new Coordinate(c.N, c.E, 2 + 0.01 * c.N + 0.02 * c.E))).ToList();
            var target = new ElvaData(new Coordinate(5, 5, 0));
            new ElevationFittor().Calculate(sources, new List<ElvaData> { target });
            Assert.Equal(2.15, target.CalHeightAnomaly, 6);
        }

        [Fact]
        public void StatisticalTestsAndLeastSquares()
        {
            // Chi-square: sample spread 0.1 against a known 0.1 is not different; against 1.0 it is.
            var values = new[] { 9.9, 10.0, 10.1, 9.95, 10.05, 10.0 };
            double m = ChiSquare_.GetMeanError(values);
            Assert.False(ChiSquare_.IsDifferenceObvious(0.05, m, values));
            Assert.True(ChiSquare_.IsDifferenceObvious(0.05, 1.0, values));
            // F test: equal spreads pass, a tenfold spread does not. F(0.05; 10, 10) = 2.978.
            Assert.False(FisherSnedecor_.IsDifferenceObvious(0.05, 1.0, 10, 1.1, 10));
            Assert.True(FisherSnedecor_.IsDifferenceObvious(0.05, 1.0, 10, 10.0, 10));

            // Line y = 2x + 1 through three exact points.
            var B = Matrix<double>.Build.DenseOfArray(new double[,] { { 0, 1 }, { 1, 1 }, { 2, 1 } });
            var l = Matrix<double>.Build.DenseOfArray(new double[,] { { 1 }, { 3 }, { 5 } });
            var x = Matrix_Method.LQSolve(B, l);
            Assert.Equal(2, x[0, 0], 9);
            Assert.Equal(1, x[1, 0], 9);
        }
    }
}

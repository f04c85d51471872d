using System;
using System.Collections.Generic;
using System.Linq;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using Xunit;

namespace QuariLor.Tests
{
    /// <summary>
    /// Networks with known coordinates; every observation is computed exactly from them, so the
    /// adjusted coordinates must come back as the known ones.
    /// </summary>
    public class AdjustTests
    {
        // Exact observation from station s to target t ([N, E, Z]) with orientation zo (degrees).
        internal static BaseAdjData Obs(string st, string pt, double[] s, double[] t, double zo = 0)
        {
            double hd = Math.Sqrt((t[0] - s[0]) * (t[0] - s[0]) + (t[1] - s[1]) * (t[1] - s[1]));
            double dz = t[2] - s[2];
            double har = AngCoordCaculater.CastAzimuth(AngCoordCaculater.GetAzimuth(s[0], s[1], t[0], t[1]) - zo);
            return new BaseAdjData
            {
                StationName = st, POINT_NAME = pt, dAvgHar = har, AdjustAngle = har, dAvgZeroAng = har,
                dAvgVar = Math.Atan2(hd, dz) * 180 / Math.PI, dAvgSD = Math.Sqrt(hd * hd + dz * dz), AvgHD = hd, AvgVD = dz,
            };
        }

        static readonly Dictionary<string, double[]> Net = new Dictionary<string, double[]>
        {
            ["A"] = new double[] { 0, 0, 0 }, ["B"] = new double[] { 0, 100, 1 }, ["C"] = new double[] { 100, 0, 2 },
            ["S"] = new double[] { 50, 50, 0.5 }, ["P"] = new double[] { 80, 80, 3 },
        };

        // Station S (orientation 30°) sights control points A, B, C and the new point P; the
        // approximate coordinates of S and P are off by `offset` metres.
        static OneCycDataPackage FreeStation(double offset)
        {
            var pkg = new OneCycDataPackage();
            foreach (var cp in new[] { "A", "B", "C" })
                pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = cp, N = Net[cp][0], E = Net[cp][1], Z = Net[cp][2], IsControlPoint = true });
            pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = "S", N = 50 + offset, E = 50 - offset, Z = 0.5, IsStation = true });
            pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = "P", N = 80 - offset, E = 80 + offset, Z = 3 });
            foreach (var pt in new[] { "A", "B", "C", "P" })
                pkg.CycDatas.Add(Obs("S", pt, Net["S"], Net[pt], 30));
            return pkg;
        }

        static void AssertAt(ICoordinate c, double[] expected, int digits = 4)
        {
            Assert.Equal(expected[0], c.N, digits);
            Assert.Equal(expected[1], c.E, digits);
            Assert.Equal(expected[2], c.Z, digits);
        }

        [Fact]
        public void NetworkAdjustmentOfAFreeStation()
        {
            var res = new BaseAdjustor(new BaseCalParam()).NEZInDirectAdjust(FreeStation(1), true);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            AssertAt(res.AdjResults.Single(r => r.POINT_NAME == "S"), Net["S"]);
            AssertAt(res.AdjResults.Single(r => r.POINT_NAME == "P"), Net["P"]);
            Assert.Equal(30, res.StZos["S"], 6);
        }

        [Fact]
        public void PlaneThenHeightAdjustmentAndPerStation()
        {
            // Separate mode: plane adjustment, then a height adjustment of its own.
            var res = new BaseAdjustor(new BaseCalParam { NezCombAdj = false }).NEZInDirectAdjust(FreeStation(1), true);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.True(res.ZAdjResultPackage.IsAvaliable);
            Assert.Equal(0.5, res.ZAdjResultPackage.ZResult.Single(z => z.POINT_NAME == "S").Z, 4);
            Assert.Equal(3, res.ZAdjResultPackage.ZResult.Single(z => z.POINT_NAME == "P").Z, 4);

            // Station by station, starting from approximate values 5 mm off.
            var perSt = new BaseAdjustor(new BaseCalParam()).NEZAdjustPerSt(FreeStation(0.005));
            AssertAt(perSt.Single(r => r.POINT_NAME == "S"), Net["S"]);
            AssertAt(perSt.Single(r => r.POINT_NAME == "P"), Net["P"]);
        }

        [Fact]
        public void PlaneControlPointWithFreeHeightTakesItsAdjustedHeight()
        {
            // Separate mode; C is fixed in plane but free in height, its approximate height 5 mm off.
            var pkg = FreeStation(1);
            var c = pkg.CycApproValues.Single(a => a.POINT_NAME == "C");
            c.IsVerControlPoint = false;
            c.Z = 2.005;
            var res = new BaseAdjustor(new BaseCalParam { NezCombAdj = false }).NEZInDirectAdjust(pkg, true);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.Equal(2, res.AdjResults.Single(r => r.POINT_NAME == "C").Z, 4);
        }

        [Fact]
        public void PseudoInverseSolveGivesTheParameterCovariance()
        {
            // One unknown measured three times as 1, 2 and 3 with unit weights: x = 2, VPV = 2,
            // f = 2, so the unit variance is 1 and the variance of x is 1/3.
            var wm = new WokingMatrixs(3, 1);
            for (int i = 0; i < 3; i++) { wm.B[i, 0] = 1; wm.P[i, i] = 1; wm.l[i, 0] = i + 1; }
            Assert.True(wm.SolveByPseudo().IsSuccess);
            Assert.Equal(2, wm.X[0, 0], 9);
            Assert.Equal(1.0 / 3, wm.Dxx[0, 0], 9);
        }

        [Fact]
        public void ApproximateCoordinatesAndResection()
        {
            var pkg = FreeStation(0);
            foreach (var a in pkg.CycApproValues.Where(a => !a.IsControlPoint)) { a.N = 0; a.E = 0; a.Z = 0; }
            var tra = BaseAdjustor.GetTraverseDatas(pkg, m => { });
            var res = BaseAdjustor.InferApproximateValues(pkg, tra, new BaseCalParam(), false, m => { });
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var s = res.Content.ApproximateValues.Single(a => a.POINT_NAME == "S");
            var p = res.Content.ApproximateValues.Single(a => a.POINT_NAME == "P");
            AssertAt(s, Net["S"]);
            AssertAt(p, Net["P"]);
            Assert.Equal(InferMode.UseCpResection, s.InferMode);
            Assert.Equal(InferMode.BySt, p.InferMode);

            // Resection from two control points is solved in closed form.
            var datas = new List<IAdjData> { Obs("S", "A", Net["S"], Net["A"], 30), Obs("S", "B", Net["S"], Net["B"], 30) };
            var apps = new List<BaseApproximateValue>
            {
                new BaseApproximateValue { POINT_NAME = "A", N = 0, E = 0, Z = 0, IsControlPoint = true },
                new BaseApproximateValue { POINT_NAME = "B", N = 0, E = 100, Z = 1, IsControlPoint = true },
                new BaseApproximateValue { POINT_NAME = "S", IsStation = true },
            };
            var r = new BaseAdjustor(new BaseCalParam()).Resection(datas, apps, new StInstrPrecision());
            Assert.True(r.IsSuccess, r.ErrorMessage);
            AssertAt(r.St, Net["S"]);
        }

        [Fact]
        public void TraverseOrderAndClosure()
        {
            // Connecting traverse A-S1-S2-S3-S4-B; A, S1, S4 and B are known.
            var c = new Dictionary<string, double[]>
            {
                ["A"] = new double[] { 0, 0, 0 }, ["S1"] = new double[] { 0, 100, 0 }, ["S2"] = new double[] { 20, 200, 0 },
                ["S3"] = new double[] { -10, 300, 0 }, ["S4"] = new double[] { 0, 400, 0 }, ["B"] = new double[] { 0, 500, 0 },
            };
            var pkg = new OneCycDataPackage();
            foreach (var k in c.Keys)
                pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = k, N = c[k][0], E = c[k][1], IsControlPoint = k == "A" || k == "S1" || k == "S4" || k == "B", IsStation = k.StartsWith("S") });
            var legs = new[] { ("S3", "S2"), ("S3", "S4"), ("S1", "A"), ("S1", "S2"), ("S2", "S1"), ("S2", "S3"), ("S4", "S3"), ("S4", "B") };
            foreach (var (s, t) in legs) pkg.CycDatas.Add(Obs(s, t, c[s], c[t], s.Length * 7 + 11));

            var tra = BaseAdjustor.GetTraverseDatas(pkg, m => { });
            Assert.Equal(new[] { "S1", "S2", "S3", "S4" }, tra.OrderStDatas.Select(t => t.StationName));
            var closure = new TraverseClassicInferor().GetClosureError(tra, pkg.CycApproValues);
            Assert.True(closure.IsSuccess, closure.ErrorMessage);
            Assert.Equal(TraverseType.Connect, closure.Content.TraverseType);
            Assert.Equal(0, closure.Content.AngleClosureError, 9);
            Assert.Equal(0, closure.Content.dNClosureError, 9);
            Assert.Equal(0, closure.Content.dEClosureError, 9);
            // Legs A-S1, S1-S2, S2-S3, S3-S4, S4-B.
            Assert.Equal(100 + Math.Sqrt(10400) + Math.Sqrt(10900) + Math.Sqrt(10100) + 100, closure.Content.SumOfLenght, 6);
        }

        [Fact]
        public void StationThatOnlySightsThePreviousStationIsOrdered()
        {
            // S sights the control points; T sights S and the new point P only, and shares no
            // target with S.
            var pkg = FreeStation(0);
            pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = "T", N = 80, E = 50, Z = 1, IsStation = true });
            pkg.CycDatas.RemoveAll(d => d.POINT_NAME == "P");
            pkg.CycDatas.Add(Obs("T", "S", new double[] { 80, 50, 1 }, Net["S"]));
            pkg.CycDatas.Add(Obs("T", "P", new double[] { 80, 50, 1 }, Net["P"]));
            var tra = BaseAdjustor.GetTraverseDatas(pkg, m => { });
            Assert.Equal(new[] { "S", "T" }, tra.OrderStDatas.Select(t => t.StationName));
        }

        [Fact]
        public void TraverseClosingOnANorthAzimuth()
        {
            // As above, but B lies due north of S4 and the last direction reads 2" short, so the
            // carried end azimuth is 359°59'58" against a known 0°: the misclosure is -2", not 360°.
            var c = new Dictionary<string, double[]>
            {
                ["A"] = new double[] { 0, 0, 0 }, ["S1"] = new double[] { 0, 100, 0 }, ["S2"] = new double[] { 20, 200, 0 },
                ["S3"] = new double[] { -10, 300, 0 }, ["S4"] = new double[] { 0, 400, 0 }, ["B"] = new double[] { 100, 400, 0 },
            };
            var pkg = new OneCycDataPackage();
            foreach (var k in c.Keys)
                pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = k, N = c[k][0], E = c[k][1], IsControlPoint = k == "A" || k == "S1" || k == "S4" || k == "B", IsStation = k.StartsWith("S") });
            var legs = new[] { ("S3", "S2"), ("S3", "S4"), ("S1", "A"), ("S1", "S2"), ("S2", "S1"), ("S2", "S3"), ("S4", "S3"), ("S4", "B") };
            foreach (var (s, t) in legs) pkg.CycDatas.Add(Obs(s, t, c[s], c[t], 11));
            var b = pkg.CycDatas.Last();
            b.AdjustAngle = b.dAvgHar = b.dAvgZeroAng = b.AdjustAngle - 2 / 3600.0;
            var closure = new TraverseClassicInferor().GetClosureError(BaseAdjustor.GetTraverseDatas(pkg, m => { }), pkg.CycApproValues);
            Assert.True(closure.IsSuccess, closure.ErrorMessage);
            Assert.Equal(-2, closure.Content.AngleClosureError * 3600, 6);
        }

        [Fact]
        public void QuasiStableAdjustmentAndMovedPoint()
        {
            // Station S sights nine points with reference coordinates; in this cycle E rose by 20 mm.
            var c = new Dictionary<string, double[]>
            {
                ["A"] = new double[] { 0, 0, 0 }, ["B"] = new double[] { 0, 100, 1 }, ["C"] = new double[] { 100, 0, 2 },
                ["D"] = new double[] { 100, 100, 3 }, ["E"] = new double[] { 80, 20, 4 }, ["F"] = new double[] { 20, 80, 1.5 },
                ["G"] = new double[] { 0, 50, 2.5 }, ["H"] = new double[] { 50, 0, 1 }, ["I"] = new double[] { 100, 50, 0.2 },
                ["S"] = new double[] { 50, 50, 0.5 },
            };
            OneCycDataPackage Cycle(double dzE)
            {
                var pkg = new OneCycDataPackage();
                foreach (var k in c.Keys)
                    pkg.CycApproValues.Add(new BaseApproximateValue { POINT_NAME = k, N = c[k][0], E = c[k][1], Z = c[k][2], IsControlPoint = k != "S", IsStation = k == "S" });
                foreach (var k in c.Keys.Where(k => k != "S"))
                {
                    var t = (double[])c[k].Clone();
                    if (k == "E") t[2] += dzE;
                    pkg.CycDatas.Add(Obs("S", k, c["S"], t, 10));
                }
                return pkg;
            }
            var baseCyc = Cycle(0);
            var thisCyc = Cycle(0.02);

            // Height-difference changes: E moved 20 mm; the mean is 20/9 mm, E deviates by 160/9 mm.
            new RelativeVarAnalysor().CalOneStCpMoveLevel_dVD(baseCyc.CycDatas, thisCyc.CycDatas, new InstrumentPrecision(), out var ranks);
            Assert.Equal(160.0 / 9, ranks.Single(r => r.POINT_NAME == "E").Rank, 6);
            Assert.All(ranks.Where(r => r.POINT_NAME != "E"), r => Assert.Equal(20.0 / 9, r.Rank, 6));

            var dvds = RelativeVarAnalysor.CalSameStdVD<BasePointDvd>(thisCyc.CycDatas, baseCyc.CycDatas, new InstrumentPrecision(), 3);
            Assert.Equal(new[] { "E" }, dvds.Where(d => d.IsSuspectedMove).Select(d => d.POINT_NAME));
            var refs = c.Keys.Where(k => k != "S").Select(k => (ICoordinatePoint)new BaseCoordinatePoint { POINT_NAME = k, N = c[k][0], E = c[k][1], Z = c[k][2] }).ToList();

            var q = new QuasiSteadyAdjustor(new BaseCalParam { CoordAppIterateStepLen = 100 }).QuasiSteadyAdjust(baseCyc, thisCyc, dvds, refs);
            Assert.True(q.IsAvaliable, q.ErrorMsg);
            Assert.DoesNotContain("E", q.RelativeStablePoints);
            Assert.Equal(8, q.RelativeStablePoints.Count);
            AssertAt(q.ThisCycResult.AdjResults.Single(r => r.POINT_NAME == "S"), c["S"]);
            Assert.Equal(4.02, q.ThisCycResult.AdjResults.Single(r => r.POINT_NAME == "E").Z, 4);
        }

        [Fact]
        public void StationRadiiLeaveOutTheStationsTurn()
        {
            // Nothing moved, but the instrument's zero direction turned by 36": every radius is 0.
            var names = new List<string> { "A", "B", "C", "P" };
            var baseCyc = names.Select(k => (IAdjData)Obs("S", k, Net["S"], Net[k], 30)).ToList();
            var thisCyc = names.Select(k => (IAdjData)Obs("S", k, Net["S"], Net[k], 30.01)).ToList();
            var radii = RelativeVarAnalysor.CalSameStICPRadius(names, thisCyc, baseCyc, false, 3.0);
            Assert.All(names, k => Assert.Equal(0, radii[k], 6));

            // D added and P moved 20 mm east: P is left out of the refit, so the rest stay at 0
            // and P shows its whole 20 mm.
            names.Add("D");
            var d = new double[] { 100, 100, 3 };
            var p = new double[] { 80, 80.02, 3 };
            baseCyc.Add(Obs("S", "D", Net["S"], d, 30));
            thisCyc.Add(Obs("S", "D", Net["S"], d, 30.01));
            thisCyc[3] = Obs("S", "P", Net["S"], p, 30.01);
            radii = RelativeVarAnalysor.CalSameStICPRadius(names, thisCyc, baseCyc, false, 3.0);
            Assert.All(names.Where(k => k != "P"), k => Assert.Equal(0, radii[k], 6));
            Assert.Equal(20, radii["P"], 6);
        }

        [Fact]
        public void PrecisionOfAPolarPoint()
        {
            // A sight due north: N carries only the distance error, E only the angle error, which
            // grows with the distance (variance x4 for twice the distance).
            var precision = new InstrumentPrecision { InstruHarAcc = 1, InstruFixSdError = 1, InstruProSdError = 2 };
            var d100 = BaseAdjustor.GetDnez(precision, 0, 90, 0.1);
            var d200 = BaseAdjustor.GetDnez(precision, 0, 90, 0.2);
            Assert.Equal(Math.Pow(BaseAdjustor.GetSdAcc(0.1, 1, 2), 2), d100[0, 0], 9);
            Assert.Equal(4 * d100[1, 1], d200[1, 1], 9);
            Assert.True(d100[1, 1] > 0);
        }

        [Fact]
        public void ErrorPathsAndClosureLimits()
        {
            // Empty input: no traverse can be ordered.
            var empty = new BaseAdjustor(new BaseCalParam()).NEZInDirectAdjust(new OneCycDataPackage(), true);
            Assert.False(empty.IsSuccess);
            Assert.Equal("数据组织异常", empty.ErrorMessage);
            var q = new QuasiSteadyAdjustor(new BaseCalParam()).QuasiSteadyAdjust(new OneCycDataPackage(), new OneCycDataPackage(), new List<BasePointDvd>(), new List<ICoordinatePoint>());
            Assert.False(q.IsAvaliable);
            Assert.Contains("对比周期没有数据", q.ErrorMsg);

            // A single station cannot be closed.
            var one = new TraverseDatas();
            one.OrderStDatas.Add(new StDatas { StationName = "S1" });
            var res = new TraverseClassicInferor().GetClosureError(one, new List<BaseApproximateValue>());
            Assert.False(res.IsSuccess);
            Assert.Equal("测站数不能少于2", res.ErrorMessage);

            // Limits: 15 km total length is over the 14 km limit, 2.5 km mean leg is under 3 km.
            var limits = new BaseTraverseRestrict();
            var ce = new ClosureError { SumOfLenght = 15000, AvgLenght = 2500, AvgHdMeanError = 25 };
            Assert.True(ce.IsLenghtOverFlow(limits));
            Assert.False(ce.IsAvgLenghtOverFlow(limits));
            Assert.True(ce.IsAvgHdMeanErrorOverFlow(limits));
        }
    }
}

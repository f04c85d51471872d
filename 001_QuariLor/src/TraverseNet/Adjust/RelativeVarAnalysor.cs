/*
 * Ranks how likely each target seen from one instrument station moved between a base cycle and a
 * later cycle, using three separate approaches. The dVD path (CalSameStdVD and its helpers)
 * compares each point's change in vertical distance with the mean change of all points, then
 * estimates horizontal movement against the most stable reference direction. The pairwise path
 * (GetMoveRanks, CalCpMoveLevel_dHdDdZ) measures how the horizontal distance and height difference
 * between every pair of points changed. It counts the pairs that exceed their propagated tolerance
 * as the rank, and groups points whose difference profiles correlate. The correction path
 * (CalCpMoveLevel_Q) fits a seven-parameter transformation and recursively leaves points out until
 * the remaining subsets test stable; SetDescription turns ranks into star texts and results go out
 * through LogBroadCastEvent.
 */
using QuariLor.Cluster;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// Instance state is limited to LastError and LogBroadCastEvent; the static methods write their
    /// results into the fields of the list elements they are given, so later steps read what
    /// earlier steps stored on the same objects.
    /// </summary>
    public class RelativeVarAnalysor
    {
        #region 根据一个测站两个周期数据计算移动排行
        /// <summary>
        /// Runs the dVD comparison with a limit of three times the instrument's fixed distance
        /// error. A point is flagged vertically past that value and horizontally past nine times
        /// the error, because CalSameStdVD multiplies the limit by 3 again. It logs a table and
        /// reports each point's absolute dVD deviation from the mean as its Rank. baseCycCps fills
        /// CalSameStdVD's first slot, so dVD is the base-cycle VD minus the later-cycle VD, times
        /// 1000.
        /// </summary>
        public bool CalOneStCpMoveLevel_dVD(List<IAdjData> baseCycCps, List<IAdjData> calCycCps, InstrumentPrecision precision, out List<BaseMoveRank> MoveRanks)
        {
            if (baseCycCps.Count < 0 || calCycCps.Count < 0)
            {
                MoveRanks = new List<BaseMoveRank>();
                return false;
            }
            MoveRanks = new List<BaseMoveRank>();
            var dVDs = CalSameStdVD<BasePointDvd>(baseCycCps, calCycCps, precision, precision.InstruFixSdError * 3);
            // The table is built even when nobody subscribes to LogBroadCastEvent; in that case
            // Log drops it.
            Log(DisplayMoveRankSummy(dVDs));
            foreach (var item in dVDs)
            {
                MoveRanks.Add(new BaseMoveRank()
                {
                    POINT_NAME = item.POINT_NAME,
                    StationName = item.StationName,
                    Rank = item.dVdSubAvgdVd
                });
            }
            return true;
        }
        /// <summary>
        /// Builds one row per point with the two-cycle VD difference and its deviation from the
        /// mean to one decimal place, plus a yes/no column taken from IsSuspectedMove.
        /// </summary>
        private string DisplayMoveRankSummy(List<BasePointDvd> moveRanks)
        {
            var ct = new ConsoleTable(moveRanks.Count, 5);
            ct.SetTitle("高差差");
            ct.SetColumns(new string[] { "测站", "点名", "两期VD差值", "VD差值偏离均值", "是/否超限" });
            foreach (var item in moveRanks)
            {
                ct.AddRow(new string[] { item.StationName, item.POINT_NAME, item.dVD.ToString("F1"), item.dVdSubAvgdVd.ToString("F1"), item.IsSuspectedMove ? "是" : "否" });
            }
            return ct.ToString();
        }
        /// <summary>
        /// Packs the dVD results into one OneStPointDvds. Summary fields are read from the first
        /// entry, because CalSameStdVD writes the same dVDMean and dVDMeanError into every entry
        /// and calHorMovement writes the same BaseDirName. The default limit of 3 is never null
        /// here, so the vertical test uses 3 and the horizontal test 9 instead of the
        /// precision-based limits. An empty comparison returns the new object unfilled.
        /// </summary>
        public static OneStPointDvds CulOneStPointDvds(IEnumerable<IAdjData> thisOneSt, IEnumerable<IAdjData> baseOneSt, InstrumentPrecision precision, double dvdToAvgdvdLimit = 3d)
        {
            OneStPointDvds result = new OneStPointDvds();
            var dVDs = CalSameStdVD<BasePointDvd>(baseOneSt, thisOneSt, precision, dvdToAvgdvdLimit);
            if (dVDs.Count > 0)
            {
                result.DvdMean = dVDs[0].dVDMean;
                result.DVdMeanError = dVDs[0].dVDMeanError;
                result.Station = dVDs[0].StationName;
                result.BaseDirName = dVDs[0].BaseDirName;
                result.PointdVDs.AddRange(dVDs.Select(t => new PointDVdDisplace
                {
                    BaseVd = t.BaseVd,
                    dVD = t.dVD,
                    dVdSubAvgdVd = t.dVdSubAvgdVd,
                    HorizontalMovement = t.HorizontalMovement,
                    IsSuspectedMove = t.IsSuspectedMove,
                    POINT_NAME = t.POINT_NAME,
                    StationName = t.StationName,
                    ThisVd = t.ThisVd
                }));
            }
            return result;
        }
        /// <summary>
        /// Returns one entry per name in pvds, holding the coordinate-difference length between the
        /// cycles times 1000, after this cycle is fitted onto the base cycle by a rigid
        /// transformation. Names missing from either cycle stay 0, and they still count in the
        /// mean and standard deviation below.
        /// </summary>
        public static Dictionary<string, double> CalSameStICPRadius(IList<string> pvds, IEnumerable<IAdjData> thisOneSt, IEnumerable<IAdjData> baseOneSt, bool isUseIteration, double threshold = 1.5)
        {
            // Every requested name starts at 0, so names without a match in both cycles still
            // appear in the result; a name repeated in pvds collapses to one key.
            Dictionary<string, double> dvsDic = new Dictionary<string, double>(pvds.Count);
            foreach (var pvd in pvds)
            {
                if (!dvsDic.ContainsKey(pvd))
                {
                    dvsDic.Add(pvd, 0);
                }
            }
            var points = new List<Tuple<string, PXYZ, PXYZ>>();
            foreach (var pvd in pvds)
            {
                // Only the first record of each name in each cycle is used.
                var nowPoint = thisOneSt.FirstOrDefault(c => c.POINT_NAME == pvd);
                var basePoint = baseOneSt.FirstOrDefault(c => c.POINT_NAME == pvd);
                if (nowPoint == null || basePoint == null)
                {
                    continue;
                }
                // Coordinates include the target height, so a change of target height between
                // cycles shows up as displacement.
                var nowXYZ = AngCoordCaculater.GetCoordinate(nowPoint.TargetHeight, nowPoint.dAvgSD, nowPoint.dAvgHar, nowPoint.dAvgVar);
                var baseXYZ = AngCoordCaculater.GetCoordinate(basePoint.TargetHeight, basePoint.dAvgSD, basePoint.dAvgHar, basePoint.dAvgVar);
                points.Add(new Tuple<string, PXYZ, PXYZ>(pvd, new PXYZ(nowXYZ) { PointName = pvd }, new PXYZ(baseXYZ) { PointName = pvd }));
            }
            // nowPoints is the shrinking fitting set, while points keeps every matched pair so
            // residuals are refreshed for rejected points too. With three or fewer matched pairs
            // the loop never runs and every value stays 0.
            var nowPoints = new List<Tuple<string, PXYZ, PXYZ>>(points);
            // Hard cap on the deviation from the mean: with the default threshold 1.5, nothing
            // farther than 4.5 from the mean survives, however large the spread is.
            var outLimit = 3 * threshold;
            int i = 0;
            // Each pass fits only the points still kept. Repeats only while more than three points
            // are kept. It stops once a pass removes nothing, or after the second pass (the refit
            // without the points the first pass removed) when isUseIteration is false.
            while (nowPoints.Count > 3)
            {
                var sCoords = nowPoints.Select(t => t.Item2).ToArray();
                var tCoords = nowPoints.Select(t => t.Item3).ToArray();
                Matrix<double> pMatrix, tMatrix;
                // Fits the later cycle (source) onto the base cycle (target) using only the kept
                // points; the resulting pMatrix and tMatrix are then applied to every matched
                // point.
                CoorConverter.GetSVDKRT(sCoords, tCoords, out pMatrix, out tMatrix);
                foreach (var item in points)
                {
                    var nowConvCoord = CoorConverter.CulCoord(new double[] { item.Item2.X, item.Item2.Y, item.Item2.Z }, pMatrix, tMatrix);
                    var realvec = new XYZ(nowConvCoord) - item.Item3;
                    var displacement = realvec.GetLenght();
                    // Overwrites the value from the previous pass, so the result reflects the last
                    // fit only.
                    dvsDic[item.Item1] = displacement * 1000;
                }
                var countBefore = nowPoints.Count;
                // The mean and standard deviation cover all dictionary values, including the 0
                // entries of unmatched names and points already rejected, not only the fitting
                // set.
                var meanStdTuble = dvsDic.Values.MeanStandardDeviation();
                var mean = meanStdTuble.Item1;
                var meanError = 2 * meanStdTuble.Item2;
                int j = 0;
                while (j < nowPoints.Count)
                {
                    var vs = Math.Abs(dvsDic[nowPoints[j].Item1] - mean);
                    // A point stays when its deviation is within two standard deviations or within
                    // threshold, and in either case no more than 3 × threshold. Example with
                    // threshold 1.5 and standard deviation 0.8 (2σ = 1.6): a deviation of 1.4
                    // stays, 2.0 is removed, and 5.0 would be removed even if 2σ were 6.
                    if ((vs <= meanError || vs <= threshold) && vs <= outLimit)
                    {
                        j++;
                        continue;
                    }
                    // j is not advanced after RemoveAt because the next point has moved into slot
                    // j.
                    nowPoints.RemoveAt(j);
                }
                i++;
                // countBefore was taken after the fit, so equal counts mean this pass rejected
                // nothing.
                if (countBefore == nowPoints.Count || (!isUseIteration && i > 1))
                {
                    break;
                }
            }
            return dvsDic;
        }


        /// <summary>
        /// Pairs records by name, taking the first match in the second sequence for each record of
        /// the first, and skips any pair where either slope distance is 0. It turns the change in
        /// vertical distance into dVD times 1000, runs the mean-deviation test, stamps the shared
        /// mean and mean error on every entry, derives horizontal movement against the most stable
        /// direction and finally applies a horizontal test. The local names are crossed: basePoint
        /// walks thisOneSt and thisPoint walks baseOneSt, so dVD is VD(thisOneSt) minus
        /// VD(baseOneSt).
        /// </summary>
        public static List<T> CalSameStdVD<T>(IEnumerable<IAdjData> thisOneSt, IEnumerable<IAdjData> baseOneSt, InstrumentPrecision precision, double? dvdToAvgdvdLimit = null)
            where T : BasePointDvd, new()
        {
            List<T> dVds = new List<T>();
            foreach (var basePoint in thisOneSt)
            {
                foreach (var thisPoint in baseOneSt)
                {
                    if (basePoint.POINT_NAME != thisPoint.POINT_NAME)
                    {
                        continue;
                    }
                    if (basePoint.dAvgSD == 0 || thisPoint.dAvgSD == 0)
                    {
                        continue;
                    }
                    var thisvd = AngCoordCaculater.GetVD(basePoint.dAvgSD, basePoint.dAvgVar);
                    var basevd = AngCoordCaculater.GetVD(thisPoint.dAvgSD, thisPoint.dAvgVar);
                    // Har, Var, Sd and HarDiff come from the first-sequence record; AvgSd averages
                    // both slope distances and dSd is their absolute difference times 1000.
                    T dVD = new T
                    {
                        POINT_NAME = thisPoint.POINT_NAME,
                        StationName = thisPoint.StationName,
                        ThisVd = thisvd,
                        BaseVd = basevd,
                        AvgSd = (thisPoint.dAvgSD + basePoint.dAvgSD) / 2,
                        dSd = Math.Abs((basePoint.dAvgSD - thisPoint.dAvgSD) * 1000),
                        Har = basePoint.dAvgHar,
                        Var = basePoint.dAvgVar,
                        Sd = basePoint.dAvgSD,
                        HarDiff = basePoint.dAvgHar - thisPoint.dAvgHar,
                        dVD = (thisvd - basevd) * 1000
                    };

                    dVds.Add(dVD);
                    // Stops at the first matching name, so a duplicate in the second sequence adds
                    // no extra entry, while each duplicate in the first sequence adds one.
                    break;
                }
            }
            // ToList copies only the list, not the elements, so dVdSubAvgdVd, IsSuspectedMove,
            // AcXy and AcZ written by the test land on the objects in dVds.
            GetSuspectMovePointBydVD(dVds.ToList<BaseDvd>(), out double avgdVD, out double meamError, dvdToAvgdvdLimit);
            dVds.ForEach(t => t.dVDMean = avgdVD);
            dVds.ForEach(t => t.dVDMeanError = meamError);
            var pointdVDs = dVds.ToList<BasePointDvd>();
            // Needs dVdSubAvgdVd and dVDMean already set: the fallback stable direction is the
            // point with the smallest deviation, and each movement's sign follows dVD − dVDMean.
            calHorMovement(pointdVDs, thisOneSt, baseOneSt, precision);
            foreach (var item in dVds)
            {
                // With an explicit limit the horizontal bound is three times that limit, so 3
                // gives 9; without one it is twice the AcXy that GetSuspectMovePointBydVD computed
                // for the point.
                double limit = 3;
                if (dvdToAvgdvdLimit.HasValue)
                {
                    limit = dvdToAvgdvdLimit.Value * 3;
                }
                else
                {
                    limit = 2 * item.AcXy;
                }
                // This only ever sets the flag, so a point is suspected if either the vertical or
                // the horizontal test flagged it. The absolute value is needed because
                // calHorMovement makes movements negative for points below the mean dVD.
                if (Math.Abs(item.HorizontalMovement) > limit)
                {
                    item.IsSuspectedMove = true;
                }
            }
            return dVds;
        }

        /// <summary>
        /// Groups points by average slope distance only when fewer than a third of them changed
        /// slope distance by more than 3; for example, with 9 points, 2 such points allow grouping
        /// (2 &lt; 3) but 3 do not. It reads dZeroAngle from calHorMovement, so it must run after
        /// CalSameStdVD.
        /// </summary>
        public static void CulZeroAngleMeanErrorBySdGroup(List<BasePointDvd> pointdVDs, double tunnelMinDiameter)
        {
            bool isNeedGroupBySdIndex = pointdVDs.Count(s => s.dSd > 3) < pointdVDs.Count() * 1.0 / 3;
            if (isNeedGroupBySdIndex)
            {
                SetCroupBySdIndex(pointdVDs, tunnelMinDiameter);
                CulZeroAngleMeanErrorBySdGroup(pointdVDs);
            }

        }
        public static void SetCroupBySdIndex(List<BasePointDvd> pointdVDs, double tunnelMinDiameter)
        {
            if (pointdVDs.Count < 1)
            {
                return;
            }
            // Clusters by the absolute difference of AvgSd, with at least 3 points per cluster and
            // tunnelMinDiameter as the radius; each member's CroupBySdIndex receives its cluster's
            // Type.
            var group = DBSCAN.SimpleExecute(pointdVDs, 3, tunnelMinDiameter, (p1, p2) => Math.Abs(p1.AvgSd - p2.AvgSd));

            foreach (var g in group)
            {
                g.List.ForEach(s => s.CroupBySdIndex = g.Type);
            }
        }
        /// <summary>
        /// Expresses every point in a frame whose zero azimuth is the most stable direction,
        /// separately for each cycle, so a change of instrument orientation between cycles drops
        /// out. It fills dZeroAngle (the change of relative azimuth times 3600), VerticalMovement
        /// and HorizontalMovement, and signs both movements by whether the point's dVD lies below
        /// the mean. It returns without changes for an empty list or when no stable direction name
        /// comes back.
        /// </summary>
        private static void calHorMovement(List<BasePointDvd> pointdVDs, IEnumerable<IAdjData> thisOneSt, IEnumerable<IAdjData> baseOneSt, InstrumentPrecision precision)
        {
            if (pointdVDs.Count < 1)
            {
                return;
            }
            var stablebaseDirId = GetMostStableDir(pointdVDs, thisOneSt, baseOneSt, precision);
            if (string.IsNullOrEmpty(stablebaseDirId))
            {
                return;
            }
            // First finds these names because every entry from CalSameStdVD was matched in both
            // sequences.
            var stabledirThis = thisOneSt.First(s => s.POINT_NAME == stablebaseDirId);
            var stabledirBase = baseOneSt.First(s => s.POINT_NAME == stablebaseDirId);
            Coordinate basestaXYZ = new Coordinate();
            Coordinate thisStaXYZ = new Coordinate();
            // The reference target's position along azimuth 0 with zero target height. The names
            // are crossed: basestaXYZ comes from this-cycle observations and thisStaXYZ from
            // base-cycle ones, so each point below is still measured against the reference of its
            // own cycle.
            AngCoordCaculater.CulCoordinate(basestaXYZ, 0, stabledirThis.dAvgSD, 0, stabledirThis.dAvgVar);
            AngCoordCaculater.CulCoordinate(thisStaXYZ, 0, stabledirBase.dAvgSD, 0, stabledirBase.dAvgVar);
            for (int i = 0; i < pointdVDs.Count; i++)
            {
                var item = pointdVDs[i];
                item.BaseDirName = stabledirThis.POINT_NAME;
                var thisPoint = thisOneSt.First(t => t.POINT_NAME == item.POINT_NAME);
                var basePoint = baseOneSt.First(t => t.POINT_NAME == item.POINT_NAME);
                Coordinate thisXYZ = new Coordinate();
                Coordinate baseXYZ = new Coordinate();
                // Horizontal angles are taken relative to the reference direction of the same
                // cycle before CastAzimuth turns them into azimuths.
                var thisDirAzimuth = AngCoordCaculater.CastAzimuth(thisPoint.dAvgHar - stabledirThis.dAvgHar);
                var baseDirAzimuth = AngCoordCaculater.CastAzimuth(basePoint.dAvgHar - stabledirBase.dAvgHar);
                item.BaseCycBaseDirAngle = stabledirBase.dAvgHar;
                item.ThisCycBaseDirAngle = stabledirThis.dAvgHar;
                item.BaseHar = basePoint.dAvgHar;
                item.ThisHar = thisPoint.dAvgHar;
                item.dZeroAngle = (thisDirAzimuth - baseDirAzimuth) * 3600;
                AngCoordCaculater.CulCoordinate(thisXYZ, 0, thisPoint.dAvgSD, thisDirAzimuth, thisPoint.dAvgVar);
                AngCoordCaculater.CulCoordinate(baseXYZ, 0, basePoint.dAvgSD, baseDirAzimuth, basePoint.dAvgVar);
                // The horizontal distance from each point to its own cycle's reference target; the
                // change between cycles times 1000 is this estimate of horizontal movement.
                double basehd = AngCoordCaculater.GetHD(baseXYZ.N, baseXYZ.E, thisStaXYZ.N, thisStaXYZ.E);
                double thishd = AngCoordCaculater.GetHD(thisXYZ.N, thisXYZ.E, basestaXYZ.N, basestaXYZ.E);
                double hd = Math.Abs(thishd - basehd) * 1000;
                // The height of each point above its cycle's reference target; the absolute change
                // times 1000 becomes VerticalMovement.
                var thisdz = baseXYZ.Z - thisStaXYZ.Z;
                var basedz = thisXYZ.Z - basestaXYZ.Z;
                item.VerticalMovement = Math.Abs(basedz - thisdz) * 1000;
                // Keeps the larger of this distance change and any cluster estimate that
                // GetMostStableDir already stored, so the magnitude never drops here.
                if (hd > Math.Abs(item.HorizontalMovement))
                {
                    item.HorizontalMovement = hd;
                }
                // Points whose dVD lies below the mean get negative movements, which is why
                // CalSameStdVD compares |HorizontalMovement| against its limit.
                if (item.dVD - item.dVDMean < 0)
                {
                    item.HorizontalMovement *= -1;
                    item.VerticalMovement *= -1;
                }
            }
        }
        /// <summary>
        /// 找到竖直方向上稳定，水平方向上最稳定的点
        /// </summary>
        [Description("找到竖直方向上稳定，水平方向上最稳定的点")]
        private static string GetMostStableDir(List<BasePointDvd> pointdVDs, IEnumerable<IAdjData> thisOneSt, IEnumerable<IAdjData> baseOneSt, InstrumentPrecision precision)
        {

            // Starting at int.MaxValue makes the first candidate with a usable cluster win the
            // first comparison.
            int minPosDifNum = int.MaxValue;
            double mindvdSubAvg = pointdVDs.Min(t => t.dVdSubAvgdVd);
            // Fallback: the point with the smallest dVD deviation (the first one on ties),
            // returned when no candidate below yields a non-empty cluster.
            string mindiff = pointdVDs.First(t => t.dVdSubAvgdVd == mindvdSubAvg).POINT_NAME;
            string stabledirname = mindiff;


            // Runs the full pairwise comparison of GetMoveRanks over both cycles; below, only each
            // candidate's own differences are used.
            var ranks = GetMoveRanks<MoveRank>(baseOneSt, thisOneSt, precision);
            // Candidates are only points the vertical test did not flag, visited from smallest to
            // largest dVD deviation, so on equal overflow counts the earlier, vertically steadier
            // point is kept.
            foreach (var item in pointdVDs.Where(t => !t.IsSuspectedMove).OrderBy(t => t.dVdSubAvgdVd))
            {
                var rank = ranks.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // posDiffNum counts pairs whose horizontal distance change exceeds its propagated
                // threshold; fewer overflows means the point kept its distances to the others
                // better.
                var posDiffNum = rank.PointDisDiffs.Count(t => t.IsHdDiffOverFlow);
                var posDifss = rank.PointDisDiffs.Select(t => Math.Abs(t.HdDiff)).ToList();
                // Clusters the absolute distance changes to the other points with minPts 2 and
                // radius 2, then takes the largest group (the first one on ties) as the consensus
                // change.
                var dbPosDifss = DBSCAN.SimpleExecute(posDifss, 2, 2, (v1, v2) => Math.Abs(v1 - v2));
                var challenger = dbPosDifss[0];
                foreach (var gp in dbPosDifss)
                {
                    if (gp.List.Count > challenger.List.Count)
                    {
                        challenger = gp;
                    }
                }
                if (challenger.List.Count < 1)
                {
                    continue;
                }
                // Every visited candidate gets this consensus value as HorizontalMovement, whether
                // it is chosen or not; calHorMovement later keeps the larger of this value and its
                // own estimate.
                item.HorizontalMovement = challenger.List.Average();
                // Example: if A (smaller deviation) overflows on 2 pairs and B on 1, B is chosen;
                // if both overflow on 1, the strict comparison keeps A.
                if (posDiffNum < minPosDifNum)
                {
                    minPosDifNum = posDiffNum;
                    stabledirname = item.POINT_NAME;
                }
            }

            return stabledirname;
        }
        /// <summary>
        /// Works per CroupBySdIndex group of at least three points: it computes the mean
        /// dZeroAngle, each point's absolute deviation and a sample standard deviation shared by
        /// the group, and smaller groups keep their previous values. Example: 2, 4 and 6 give mean
        /// 4, deviations 2, 0 and 2, and an error of √(8/2) = 2.
        /// </summary>
        private static void CulZeroAngleMeanErrorBySdGroup(List<BasePointDvd> pointdVDs)
        {

            foreach (var groups in pointdVDs.GroupBy(s => s.CroupBySdIndex))
            {
                if (groups.Count() < 3)
                {
                    continue;
                }
                var zeroAngleMean = groups.Average(t => t.dZeroAngle);
                foreach (var item in groups)
                {
                    item.dZeroAngleMean = zeroAngleMean;
                    item.dZeroAngleSubAvg = Math.Abs(item.dZeroAngle - zeroAngleMean);
                }
                double dZeroAngleMeanError = Math.Sqrt(groups.Sum(t => Math.Pow(t.dZeroAngleSubAvg, 2)) / (groups.Count() - 1));
                foreach (var item in groups)
                {
                    item.dZeroAngleMeanError = dZeroAngleMeanError;
                }
            }
        }

        /// <summary>
        /// Vertical test: computes the mean dVD, each point's absolute deviation and the sample
        /// standard deviation (n − 1), then flags a point whose deviation exceeds both 2σ and a
        /// limit. With fewer than three points both outputs are 0 and no element is touched.
        /// Example: dVD values 1, 2, 3 and 10 give mean 4, deviations 3, 2, 1 and 6, and σ =
        /// √(50/3) ≈ 4.08, so 2σ ≈ 8.16 and even the point at 10 is not flagged.
        /// </summary>
        private static void GetSuspectMovePointBydVD(List<BaseDvd> pointdVDs, out double avgdVD, out double meamError, double? dvdToAvgdvdLimit = null)
        {
            avgdVD = 0;
            meamError = 0;
            if (pointdVDs.Count < 3)
            {
                return;
            }
            avgdVD = pointdVDs.Average(t => t.dVD);
            // Copied into a local because an out parameter cannot be used inside a lambda.
            var avgdvd = avgdVD;
            pointdVDs.ForEach(t => t.dVdSubAvgdVd = Math.Abs(t.dVD - avgdvd));
            var sumpow = pointdVDs.Sum(t => Math.Pow(t.dVdSubAvgdVd, 2));
            meamError = Math.Sqrt(sumpow / (pointdVDs.Count - 1));
            var testLimit = 2 * meamError;
            foreach (var item in pointdVDs)
            {
                double limit = 1;
                if (dvdToAvgdvdLimit.HasValue)
                {
                    limit = dvdToAvgdvdLimit.Value;
                }
                else
                {
                    // Without an explicit limit the per-point bound is 3 × AcZ. AcXy and AcZ come
                    // from GetDnez with a new InstrumentPrecision, not one passed in, and
                    // CalSameStdVD's horizontal test reuses AcXy.
                    var dnez = BaseAdjustor.GetDnez(new InstrumentPrecision(), item.Har, item.Var, item.Sd);
                    item.AcXy = Math.Sqrt(dnez[0, 0] + dnez[1, 1]);
                    item.AcZ = Math.Sqrt(dnez[2, 2]);
                    limit = 3 * item.AcZ;
                }
                item.IsSuspectedMove = (item.dVdSubAvgdVd > testLimit && item.dVdSubAvgdVd > limit);
            }
        }

        #endregion 根据一个测站两个周期数据计算移动排行

        #region 根据两个周期数据计算移动排行的聚类法

        /// <summary>
        /// 在一个测站内，使用距离差比较法，数据必须设置正确的目标高
        /// </summary>
        public CommonExecuteResult<List<MoveRank>> CalCpMoveLevel_dHdDdZ(IEnumerable<IAdjData> baseCycCps, IEnumerable<IAdjData> calCycCps, InstrumentPrecision precision)
        {
            // Runs the generic version with plain MoveRank elements.
            return CalCpMoveLevel_dHdDdZ<MoveRank>(baseCycCps, calCycCps, precision);
        }
        /// <summary>
        /// 在一个测站内，使用距离差比较法，数据必须设置正确的目标高
        /// </summary>
        [Description("在一个测站内，使用距离差比较法，数据必须设置正确的目标高 ")]
        public CommonExecuteResult<List<T>> CalCpMoveLevel_dHdDdZ<T>(IEnumerable<IAdjData> baseCycCps, IEnumerable<IAdjData> calCycCps, InstrumentPrecision precision) where T : MoveRank, new()
        {
            // Empty input returns with only InnerException set, leaving IsSuccess at its default.
            // Otherwise Rank is the number of other points whose horizontal distance to this point
            // changed beyond its threshold, descriptions are set from those ranks, and DBSCANbyCov
            // assigns VerGroup and HorGroup.
            CommonExecuteResult<List<T>> cer = new CommonExecuteResult<List<T>>();
            if (baseCycCps.Count() == 0 || calCycCps.Count() == 0)
            {
                cer.InnerException = new Exception("没有输入数据");
                return cer;
            }

            cer.Content = GetMoveRanks<T>(baseCycCps, calCycCps, precision);
            cer.Content.ForEach(m => m.Rank = m.PointDisDiffs.Where(s => s.IsHdDiffOverFlow).Count());
            SetDescription(cer.Content);
            DBSCANbyCov(cer.Content);
            cer.IsSuccess = true;
            return cer;
        }
        /// <summary>
        /// Builds one entry per point present in both cycles. For every ordered pair (p1, p2) with
        /// p1 ≠ p2 it adds to p1 a PointDisDiff named after p2, so with n points each entry holds n
        /// − 1 differences and every pair is computed in both directions. HdDiff is the change of
        /// horizontal distance and DdzDiff the change of height difference, both this cycle minus
        /// base cycle, times 1000.
        /// </summary>
        public static List<T> GetMoveRanks<T>(IEnumerable<IAdjData> baseCycCps, IEnumerable<IAdjData> calCycCps, InstrumentPrecision precision) where T : MoveRank, new()
        {
            List<T> MoveRanks = InitialPoint<T>(baseCycCps, calCycCps, precision);
            foreach (var p1 in MoveRanks)
            {
                foreach (var p2 in MoveRanks)
                {
                    if (p1.Equals(p2))
                    {
                        continue;
                    }
                    var baseHD = VectorTool.GetTwoCoordinateHD(p2.BaseCycPoint, p1.BaseCycPoint);
                    var thisHD = VectorTool.GetTwoCoordinateHD(p2.thisCycPoint, p1.thisCycPoint);
                    var hdDiff = (thisHD - baseHD) * 1000;
                    var baseCycdZ = p2.BaseCycPoint.Z - p1.BaseCycPoint.Z;
                    var thisCycdZ = p2.thisCycPoint.Z - p1.thisCycPoint.Z;
                    var dzDiff = (thisCycdZ - baseCycdZ) * 1000;
                    PointDisDiff pointDisDiff = new PointDisDiff { POINT_NAME = p2.POINT_NAME, HdDiff = hdDiff, DdzDiff = dzDiff };
                    // The base-cycle records go into the this-cycle parameters and the reverse,
                    // which leaves the result unchanged: both threshold methods combine the two
                    // cycles as √(this² + base²).
                    pointDisDiff.HdDiffThreshold = GetHdDiffThreshold(precision, p1.BaseCycCpAdj, p2.BaseCycCpAdj, p1.ThisCycCpAdj, p2.ThisCycCpAdj);
                    pointDisDiff.DdzDiffThreshold = GetdZDiffThreshold(precision, p1.BaseCycCpAdj, p2.BaseCycCpAdj, p1.ThisCycCpAdj, p2.ThisCycCpAdj);
                    p1.PointDisDiffs.Add(pointDisDiff);
                }
            }
            return MoveRanks;
        }
        /// <summary>
        /// 根据MoveRank中的PointDisDiffs的HdDiff或DdzDiff的协方差相关系数系数聚类分组，-1表示没分到组
        /// </summary>
        [Description("根据MoveRank中的PointDisDiffs的HdDiff或DdzDiff的协方差相关系数系数聚类分组，-1表示没分到组")]
        private static void DBSCANbyCov(IEnumerable<MoveRank> moveRanks)
        {
            // Vertical grouping treats points as neighbours when their DdzDiff profiles correlate
            // above 0.95 (distance 1 − R below 0.05) and needs 2 points; horizontal grouping uses
            // HdDiff profiles with 0.9 and 3 points.
            double threshold = 0.95;
            double minR = 1 - threshold;
            var ver = DBSCAN.SimpleExecute(moveRanks, 2, minR, (p1, p2) => GetDistance(p1, p2));
            threshold = 0.9;
            minR = 1 - threshold;
            var hor = DBSCAN.SimpleExecute(moveRanks, 3, minR, (p1, p2) => GetDistance(p1, p2, ClustDirection.Hor));
            foreach (var g in ver)
            {
                g.List.ForEach(t => t.VerGroup = g.Type);
            }
            foreach (var g in hor)
            {
                g.List.ForEach(t => t.HorGroup = g.Type);
            }
        }
        /// <summary>
        /// 获取两个MoveRank的间距
        /// </summary>
        private static double GetDistance(MoveRank p1, MoveRank p2, ClustDirection clustDirection = ClustDirection.Ver)
        {
            // Works on copies so the callers' lists keep their order. Each side drops its entry
            // for the other point, and sorting by name lines the remaining values up point by
            // point, since GetMoveRanks gives every point one entry per other point.
            List<PointDisDiff> pointDisDiffs1 = new List<PointDisDiff>(p1.PointDisDiffs);
            List<PointDisDiff> pointDisDiffs2 = new List<PointDisDiff>(p2.PointDisDiffs);

            pointDisDiffs1.RemoveAll(p => p.POINT_NAME == p2.POINT_NAME);
            pointDisDiffs2.RemoveAll(p => p.POINT_NAME == p1.POINT_NAME);
            pointDisDiffs1 = pointDisDiffs1.OrderBy(t => t.POINT_NAME).ToList();
            pointDisDiffs2 = pointDisDiffs2.OrderBy(t => t.POINT_NAME).ToList();
            double[] p1Array;
            double[] p2Array;
            if (clustDirection == ClustDirection.Ver)
            {
                p1Array = pointDisDiffs1.Select(t => t.DdzDiffAbs).ToArray();
                p2Array = pointDisDiffs2.Select(t => t.DdzDiffAbs).ToArray();
            }
            else
            {
                p1Array = pointDisDiffs1.Select(t => t.HdDiffAbs).ToArray();
                p2Array = pointDisDiffs2.Select(t => t.HdDiffAbs).ToArray();
            }
            var pMax = p1Array.Max();
            var pMin = p1Array.Min();
            var pMax2 = p2Array.Max();
            var pMin2 = p2Array.Min();
            // Profiles whose value ranges do not overlap are never neighbours, whatever their
            // correlation.
            if (pMax < pMin2 || pMin > pMax2)
            {
                return double.MaxValue;
            }
            var cov = MathNet.Numerics.Statistics.ArrayStatistics.Covariance(p1Array, p2Array);
            var p1Varia = MathNet.Numerics.Statistics.ArrayStatistics.Variance(p1Array);
            var p2Varia = MathNet.Numerics.Statistics.ArrayStatistics.Variance(p2Array);
            double correlation = cov / (Math.Sqrt(p1Varia) * Math.Sqrt(p2Varia));
            // Pearson R of the aligned absolute differences; a NaN result, for example from a
            // constant profile, is treated as infinitely far.
            var pearsonR = MathNet.Numerics.GoodnessOfFit.R(p1Array, p2Array);
            if (double.IsNaN(pearsonR))
            {
                return double.MaxValue;
            }
            // The distance ranges from 0 to 2: R = 0.97 gives 0.03, inside the vertical radius
            // 0.05, while R = 0.93 gives 0.07, inside only the horizontal radius 0.1.
            return 1 - pearsonR;
        }
        /// <summary>
        /// 移动排行聚类方法，minpts往往设置为2或3,组小于minpts，中心点就设置为没分组，其余点加入分组.分组评判不满足minpts规则，全部点设置为没分组。
        /// </summary>
        /// <param name="inputs">输入对象</param>
        /// <param name="minPts">minpts往往设置为2或3,组小于minpts，中心点就设置为没分组，其余点加入分组.</param>
        /// <param name="minR">聚类范围</param>
        /// <param name="getRadiusMethod">获取两个对象的距离方法</param>
        [Description("线条紧密聚类，要互相非常接近的才能聚成一类")]
        public static List<Group<T>> Cluste<T>(List<T> inputs, int minPts, double minR, Func<T, T, double> getRadiusMethod)
        {
            // Runs the tight clustering once, then re-clusters with DBSCAN (minPts 2) every member
            // of a group that has Type −1 or fewer than minPts members, leaving Type −2 groups
            // out. Re-clustered Type −2 members join the existing Type −2 group or are added as a
            // new one; other new groups are numbered above the current highest Type. The groups
            // from the first pass remain in the returned list alongside the new ones.
            var groups = cluste<T>(inputs, minPts, minR, getRadiusMethod);
            List<T> noGroups = new List<T>(inputs.Count / 3);
            foreach (var group in groups.Where(t => t.Type != -2 && (t.Type == -1 || t.List.Count() < minPts)))
            {
                noGroups.AddRange(group.List);
            }
            var coreGroup = groups.FirstOrDefault(t => t.Type == -2);
            var maxType = groups.Max(t => t.Type);
            if (noGroups.Count > 0)
            {
                var ngroups = DBSCAN.SimpleExecute(noGroups, 2, minR, getRadiusMethod);
                foreach (var g in ngroups)
                {
                    if (g.Type == -2)
                    {
                        if (coreGroup != null)
                        {
                            coreGroup.List.AddRange(g.List);

                        }
                        else
                        {
                            groups.Add(g);
                        }
                        continue;
                    }
                    maxType++;
                    g.Type = maxType;
                    groups.Add(g);
                }
            }
            return groups;
        }
        [Description("聚类一次")]
        private static List<Group<T>> cluste<T>(List<T> inputs, int minPts, double minR, Func<T, T, double> getRadiusMethod)
        {
            // Wraps each input so its visit state, Type and distance to its cluster center can be
            // tracked; each pairwise distance is computed once and stored on both objects.
            List<ObjEx<T>> objExs = new List<ObjEx<T>>();
            foreach (var item in inputs)
            {
                objExs.Add(new ObjEx<T>(item) { DistanceTos = new List<DistanceTo<T>>(inputs.Count - 1) });
            }

            for (int i = 0; i < objExs.Count; i++)
            {
                for (int j = i + 1; j < objExs.Count; j++)
                {
                    var dist = getRadiusMethod(objExs[i].InputObj, objExs[j].InputObj);
                    objExs[i].DistanceTos.Add(new DistanceTo<T>(objExs[j].InputObj, dist));
                    objExs[j].DistanceTos.Add(new DistanceTo<T>(objExs[i].InputObj, dist));
                }
            }
            int clusterNum = 0;
            List<ObjEx<T>> neighbor = new List<ObjEx<T>>(inputs.Count - 1);
            do
            {
                // Each pass takes the first unvisited object as the center. Neighbours are all
                // other objects within minR of it and nearer than the center's own
                // DistanceToCenter, including objects already numbered, so a later center can take
                // them over.
                ObjEx<T> center = objExs.First(t => !t.IsVisited);
                center.IsVisited = true;
                neighbor.Clear();
                foreach (var dist in objExs)
                {
                    if (dist.Equals(center))
                    {
                        continue;
                    }
                    var distTocenter = dist.DistanceTo(center);
                    if (distTocenter < minR)
                    {
                        if (distTocenter < center.DistanceToCenter)
                        {
                            neighbor.Add(dist);
                        }
                    }
                }
                // With too few neighbours the center stays visited with its Type unchanged, so it
                // is not tried again.
                if (neighbor.Count + 1 < minPts)
                {
                    continue;
                }
                // Pruning makes the cluster tight: whenever two neighbours are more than minR
                // apart, the one farther from the center (neighbor[i] on a tie) is marked −1 and
                // unvisited so it can later seed its own cluster. Afterwards every remaining pair
                // lies within minR.
                int i = 0;
                while (i < neighbor.Count())
                {
                    bool remove = false;
                    int j = i + 1;
                    while (j < neighbor.Count())
                    {
                        var ddist = neighbor[j].DistanceTo(neighbor[i]);
                        if (ddist > minR)
                        {
                            if (neighbor[i].DistanceTo(center) < neighbor[j].DistanceTo(center))
                            {
                                neighbor[j].Type = -1;
                                neighbor[j].IsVisited = false;
                                neighbor.RemoveAt(j);
                                continue;
                            }
                            neighbor[i].Type = -1;
                            neighbor[i].IsVisited = false;
                            neighbor.RemoveAt(i);
                            remove = true;
                            break;
                        }
                        j++;
                    }
                    if (!remove)
                    {
                        i++;
                    }
                }

                // The cluster is numbered even if pruning left fewer than minPts members; Cluste
                // handles such small groups.
                clusterNum++;
                center.Type = clusterNum;
                foreach (var item in neighbor)
                {
                    item.Type = clusterNum;
                    item.IsVisited = true;
                    item.DistanceToCenter = item.DistanceTo(center);
                }
                center.DistanceToCenter = neighbor.Min(t => t.DistanceTo(center));
            } while (objExs.Exists(t => t.IsVisited == false));

            // Groups by final Type, so objects evicted as −1 and never renumbered share one −1
            // group.
            var ClusterPoints = objExs.GroupBy(t => t.Type);
            List<Group<T>> groups = new List<Group<T>>();
            foreach (var cluster in ClusterPoints)
            {
                Group<T> rankGroup = new Group<T>();
                rankGroup.List.AddRange(cluster.Select(t => t.InputObj));
                rankGroup.Type = cluster.Key;
                groups.Add(rankGroup);
            }
            return groups;
        }
        /// <summary>
        /// 两点的平距允许误差，当HD的精度为M时，较差的精度是√2M，限差是2√2M
        ///                       由于测站可能会移动，每次的HD不是同精度的M1、M2
        /// </summary>
        [Description("两点的平距允许误差，当HD的精度为M时，较差的精度是√2M，限差是2√2M\r\n" +
                               "                       由于测站可能会移动，每次的HD不是同精度的M1、M2")]
        private static double GetHdDiffThreshold(InstrumentPrecision Precision, IAdjData thisCycP1, IAdjData thisCycP2, IAdjData baseCycP1, IAdjData baseCycP2)
        {
            // The horizontal distance accuracy of the pair in each cycle uses AdjustAngle rather
            // than dAvgHar; the two cycles are then combined and doubled. Example: 0.5 in both
            // cycles gives 2√0.5 ≈ 1.41.
            var this1 = BaseAdjustor.GetTwoPointDistAcc2D(Precision, thisCycP1.AdjustAngle, thisCycP1.dAvgVar, thisCycP1.dAvgSD, thisCycP2.AdjustAngle, thisCycP2.dAvgVar, thisCycP2.dAvgSD);

            var base1 = BaseAdjustor.GetTwoPointDistAcc2D(Precision, baseCycP1.AdjustAngle, baseCycP1.dAvgVar, baseCycP1.dAvgSD, baseCycP2.AdjustAngle, baseCycP2.dAvgVar, baseCycP2.dAvgSD);
            var threshold = 2 * Math.Sqrt(this1 * this1 + base1 * base1);
            return threshold;
        }
        /// <summary>
        /// 两点的平距允许误差，当HD的精度为M时，较差的精度是√2M，限差是2√2M
        ///                       由于测站可能会移动，每次的HD不是同精度的M1、M2
        /// </summary>
        [Description("两点的平距允许误差，当HD的精度为M时，较差的精度是√2M，限差是2√2M\r\n" +
                               "                       由于测站可能会移动，每次的HD不是同精度的M1、M2")]
        private static double GetHorPositionDiffMeanError(InstrumentPrecision Precision, IAdjData thisCycP1)
        {
            // Combines the N and E variances of one position from GetDnez and scales the result by
            // √2; variances of 0.5 and 0.5 give √2 × 1 ≈ 1.41.
            var this1 = BaseAdjustor.GetDnez(Precision, thisCycP1.AdjustAngle, thisCycP1.dAvgVar, thisCycP1.dAvgSD)[0, 0];
            var this2 = BaseAdjustor.GetDnez(Precision, thisCycP1.AdjustAngle, thisCycP1.dAvgVar, thisCycP1.dAvgSD)[1, 1];
            var threshold = Math.Sqrt(2) * Math.Sqrt(this1 + this2);
            return threshold;
        }
        /// <summary>
        /// 两点的dZ允许误差
        /// </summary>
        [Description("两点的dZ允许误差")]
        private static double GetdZDiffThreshold(InstrumentPrecision Precision, IAdjData thisCycP1, IAdjData thisCycP2, IAdjData baseCycP1, IAdjData baseCycP2)
        {
            var this1 = BaseAdjustor.GetDnez(Precision, thisCycP1.AdjustAngle, thisCycP1.dAvgVar, thisCycP1.dAvgSD)[2, 2];
            var this2 = BaseAdjustor.GetDnez(Precision, thisCycP2.AdjustAngle, thisCycP2.dAvgVar, thisCycP2.dAvgSD)[2, 2];
            var base1 = BaseAdjustor.GetDnez(Precision, baseCycP1.AdjustAngle, baseCycP1.dAvgVar, baseCycP1.dAvgSD)[2, 2];
            var base2 = BaseAdjustor.GetDnez(Precision, baseCycP2.AdjustAngle, baseCycP2.dAvgVar, baseCycP2.dAvgSD)[2, 2];
            // Adds the two points' Z variances per cycle, then takes twice the root over both
            // cycles, which equals 2√(sum of all four variances); four variances of 0.25 give 2.
            var this0 = Math.Sqrt(this1 + this2);
            var base0 = Math.Sqrt(base1 + base2);
            var threshold = 2 * Math.Sqrt(this0 * this0 + base0 * base0);
            return threshold;
        }
        /// <summary>
        /// 两点的空间距离允许误差
        /// </summary>
        [Description("两点的空间距离允许误差")]
        private static double GetdDistanceThreshold(InstrumentPrecision Precision, IAdjData thisCycP1, IAdjData thisCycP2, IAdjData baseCycP1, IAdjData baseCycP2)
        {
            // Propagates the variances of all four points through a 1 × 12 Jacobian into a
            // tolerance for the change in spatial distance between the two points across the
            // cycles.
            Coordinate basePoint1 = new Coordinate();
            Coordinate basePoint2 = new Coordinate();
            Coordinate thisPoint1 = new Coordinate();
            Coordinate thisPoint2 = new Coordinate();
            AngCoordCaculater.CulCoordinate(basePoint1, baseCycP1.TargetHeight, baseCycP1.dAvgSD, baseCycP1.AdjustAngle, baseCycP1.dAvgVar);
            AngCoordCaculater.CulCoordinate(basePoint2, baseCycP2.TargetHeight, baseCycP2.dAvgSD, baseCycP2.AdjustAngle, baseCycP2.dAvgVar);
            AngCoordCaculater.CulCoordinate(thisPoint1, thisCycP1.TargetHeight, thisCycP1.dAvgSD, thisCycP1.AdjustAngle, thisCycP1.dAvgVar);
            AngCoordCaculater.CulCoordinate(thisPoint2, thisCycP2.TargetHeight, thisCycP2.dAvgSD, thisCycP2.AdjustAngle, thisCycP2.dAvgVar);

            double baseHD = VectorTool.GetTwoCoordinateHD(basePoint1, basePoint2);
            double thiseHD = VectorTool.GetTwoCoordinateHD(thisPoint1, thisPoint2);

            double tm = basePoint1.N, tn = basePoint1.E, tq = basePoint1.Z;
            double td = basePoint2.N, te = basePoint2.E, tp = basePoint2.Z;
            double om = thisPoint1.N, on = thisPoint1.E, oq = thisPoint1.Z;
            double od = thisPoint2.N, oe = thisPoint2.E, op = thisPoint2.Z;
            double tz = tq - tp, oz = oq - op;
            // Columns 0–2, 3–5, 6–8 and 9–11 belong to base point 1, base point 2, this point 1
            // and this point 2, matching the covariance blocks set below; each second point's
            // partials are the first point's negated.
            var Jacobian = Matrix<double>.Build.Sparse(1, 12);
            Jacobian[0, 0] = 2 * (tm - td) * (1 - thiseHD / baseHD);
            Jacobian[0, 1] = 2 * (tn - te) * (1 - thiseHD / baseHD);
            Jacobian[0, 2] = 2 * (tz) - 2 * (oz);

            Jacobian[0, 3] = -(Jacobian[0, 0]);
            Jacobian[0, 4] = -(Jacobian[0, 1]);
            Jacobian[0, 5] = -(Jacobian[0, 2]);

            Jacobian[0, 6] = 2 * (om - od) * (1 - baseHD / thiseHD);
            Jacobian[0, 7] = 2 * (on - oe) * (1 - baseHD / thiseHD);
            Jacobian[0, 8] = 2 * (oz) - 2 * (tz);

            Jacobian[0, 9] = (-1) * (Jacobian[0, 6]);
            Jacobian[0, 10] = (-1) * (Jacobian[0, 7]);
            Jacobian[0, 11] = (-1) * (Jacobian[0, 8]);

            // Scaling the partials by 1000 puts the propagated variance on the same ×1000 scale as
            // the distance differences.
            for (int i = 0; i < Jacobian.RowCount; i++)
            {
                for (int j = 0; j < Jacobian.ColumnCount; j++)
                {
                    Jacobian[i, j] *= 1000;
                }
            }

            Matrix<double> Cov = Matrix<double>.Build.Sparse(12, 12);

            var Q1 = BaseAdjustor.GetDnez(Precision, baseCycP1.AdjustAngle, baseCycP1.dAvgVar, baseCycP1.dAvgSD);
            var Q2 = BaseAdjustor.GetDnez(Precision, baseCycP2.AdjustAngle, baseCycP2.dAvgVar, baseCycP2.dAvgSD);
            var Q3 = BaseAdjustor.GetDnez(Precision, thisCycP1.AdjustAngle, thisCycP1.dAvgVar, thisCycP1.dAvgSD);
            var Q4 = BaseAdjustor.GetDnez(Precision, thisCycP2.AdjustAngle, thisCycP2.dAvgVar, thisCycP2.dAvgSD);
            Cov.SetSubMatrix(0, 0, Q1);
            Cov.SetSubMatrix(3, 3, Q2);
            Cov.SetSubMatrix(6, 6, Q3);
            Cov.SetSubMatrix(9, 9, Q4);
            // J·Cov·Jᵀ collapses the 12 × 12 block-diagonal covariance into a single variance.
            double var = (Jacobian * Cov * Jacobian.Transpose())[0, 0];

            double baseHD2 = VectorTool.GetTwoCoordinateDistance(basePoint1, basePoint2);
            double thiseHD2 = VectorTool.GetTwoCoordinateDistance(thisPoint1, thisPoint2);
            double difHD = Math.Abs(baseHD2 - thiseHD2) * 1000;
            // The observed change difHD sits in the denominator, so the threshold shrinks as the
            // spatial distance change grows.
            double Threshold = 2 * Math.Sqrt((var / (2 * difHD)));
            return Threshold;
        }

        /// <summary>
        /// Uses each name from the base cycle once (its first record) and skips names missing from
        /// the this cycle. StationName is taken from the first element of the base cycle, so every
        /// entry shares it; AvgSd is the point's own distance in the this cycle.
        /// </summary>
        private static List<T> InitialPoint<T>(IEnumerable<IAdjData> baseCycPoints, IEnumerable<IAdjData> thisCycPoints, InstrumentPrecision precision) where T : MoveRank, new()
        {
            List<T> pointDVs = new List<T>();
            var dVPoints = baseCycPoints.Select(p => p.POINT_NAME).Distinct();
            foreach (var dVp in dVPoints)
            {
                var bp = baseCycPoints.FirstOrDefault(pn => pn.POINT_NAME == dVp);
                var tp = thisCycPoints.FirstOrDefault(pn => pn.POINT_NAME == dVp);
                if (bp == null || tp == null)
                {
                    continue;
                }
                T d = new T
                {
                    POINT_NAME = dVp,
                    BaseCycPoint = new Coordinate(),
                    thisCycPoint = new Coordinate(),
                    BaseCycCpChCount = bp.ChCount,
                    StationName = baseCycPoints.First().StationName,
                    BaseCycCpAdj = bp,
                    ThisCycCpAdj = tp,
                    AvgSd = tp.dAvgSD,
                    HorPositionDiffAcc = GetHorPositionDiffMeanError(precision, tp),
                };
                // Both coordinates are built from target height, slope distance, AdjustAngle and
                // vertical angle; GetMoveRanks compares them directly across the cycles.
                AngCoordCaculater.CulCoordinate(d.BaseCycPoint, bp.TargetHeight, bp.dAvgSD, bp.AdjustAngle, bp.dAvgVar);
                AngCoordCaculater.CulCoordinate(d.thisCycPoint, tp.TargetHeight, tp.dAvgSD, tp.AdjustAngle, tp.dAvgVar);
                pointDVs.Add(d);
            }
            return pointDVs;
        }
        /// <summary>
        /// 获取带权平均值
        /// </summary>
        [Description("获取带权平均值")]
        public static void GetMean(string pointName, IEnumerable<MoveRank> oneGroup, out double dHdMean, out double dHdPMean, out double ddZMean, out double ddZPMean)
        {
            // Collects, for each group member, its difference to pointName and the matching
            // threshold. Members without such an entry are skipped, including pointName itself,
            // because GetMoveRanks adds no entry for a point to itself.
            List<double> HdVariable = new List<double>(oneGroup.Count()), HdDifAbs = new List<double>(oneGroup.Count()), ddzVariable = new List<double>(oneGroup.Count()), ddzdifAbs = new List<double>(oneGroup.Count());
            foreach (var item in oneGroup)
            {
                var ddif = item.PointDisDiffs.Find(t => t.POINT_NAME == pointName);
                if (ddif == null)
                {
                    continue;
                }
                ddzVariable.Add(ddif.DdzDiffThreshold);
                ddzdifAbs.Add(ddif.DdzDiffAbs);
                HdVariable.Add(ddif.HdDiffThreshold);
                HdDifAbs.Add(ddif.HdDiffAbs);
            }
            dHdPMean = 0;
            ddZPMean = 0;
            // Weights are 1/threshold², normalised by their sum. Example: thresholds 1 and 2 give
            // normalised weights 0.8 and 0.2, so absolute differences 3 and 8 yield 0.8 × 3 + 0.2
            // × 8 = 4.0.
            var dVariableSum = ddzVariable.Sum(v => 1 / (v * v));
            var dHdVarSum = HdVariable.Sum(v => 1 / (v * v));
            for (int i = 0; i < ddzVariable.Count(); i++)
            {
                ddZPMean += (1 / (ddzVariable[i] * ddzVariable[i]) / dVariableSum) * ddzdifAbs[i];
                dHdPMean += (1 / (HdVariable[i] * HdVariable[i]) / dHdVarSum) * HdDifAbs[i];
            }
            // Tests the group size, not the number of entries collected; a single-member group
            // returns that member's entry directly as both plain means.
            if (oneGroup.Count() < 2)
            {
                dHdMean = HdDifAbs[0];
                ddZMean = ddzdifAbs[0];
                return;
            }
            dHdMean = HdDifAbs.Average();
            ddZMean = ddzdifAbs.Average();
        }

        #endregion 根据两个周期数据计算移动排行的聚类法

        #region 根据两个周期数据计算移动排行的修正法

        #region 广播日志

        public event Action<string, Object> LogBroadCastEvent = null;
        private void Log(string str)
        {
            // Appends CRLF and passes this instance as the second argument; without a subscriber
            // the message is dropped.
            if (LogBroadCastEvent != null)
            {
                LogBroadCastEvent(str + "\r\n", this);
            }
        }
        #endregion 广播日志
        /// <summary>
        /// CalCpMoveLevel_Q sets this to a reason text when it rejects its input; nothing here
        /// clears it on success.
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// An XYZ with the point name attached, so fitted coordinates stay tied to their names.
        /// </summary>
        private class PXYZ : XYZ
        {
            public PXYZ(ICoordinate coordinate) : base(coordinate)
            {
            }
            public string PointName { get; set; }
        }

        #region 警告条件
        /// <summary>
        /// Entry point of the correction method. It needs at least three points per cycle, equal
        /// counts and every base name present in the later cycle; otherwise it sets LastError and
        /// returns false with an empty list. It converts both cycles to coordinates and weights,
        /// pairs the points by name, runs the recursive stability check and returns each point's
        /// accumulated Rank with star descriptions.
        /// </summary>
        public bool CalCpMoveLevel_Q(List<BaseAdjData> baseCycCps, List<BaseAdjData> calCycCps, double allowError, out List<MoveRank> MoveRanks)
        {
            MoveRanks = new List<MoveRank>();
            if (baseCycCps.Count < 3 || calCycCps.Count < 3)
            {
                LastError = "控制点个数不足3，不能解算";
                return false;
            }
            if (baseCycCps.Count != calCycCps.Count)
            {
                LastError = "基准周期和待求周期基准点个数不同，不能解算";
                return false;
            }
            foreach (var cp in baseCycCps)
            {
                if (!calCycCps.Exists(p => p.POINT_NAME == cp.POINT_NAME))
                {
                    LastError = "基准周期和待求周期基准点点号不同，不能解算";
                    return false; ;
                }
            }
            List<Data> baseCp = new List<Data>();
            foreach (var item in baseCycCps)
            {
                baseCp.Add(ToData(item));
            }
            List<Data> calCp = new List<Data>();
            foreach (var item in calCycCps)
            {
                calCp.Add(ToData(item));
            }
            // Fixed error model: a distance error of a + b × SD / 1,000,000 with a = 1 and b = 1,
            // and an angle error of AngleP = 0.5 divided by BaseAdjustor.UnitParam.
            InstrumentParmeter instrumentParmeter = new InstrumentParmeter { a = 1, b = 1, AngleP = .5 };
            InitialData(baseCp, instrumentParmeter);
            InitialData(calCp, instrumentParmeter);
            List<point> Points = InitialPoint(baseCp, calCp);
            // The tolerance is divided by 1000 to match the coordinate scale, so allowError 2
            // becomes 0.002.
            calControlMoveLevel(Points, allowError / 1000);
            foreach (var item in Points)
            {
                MoveRanks.Add(new MoveRank { POINT_NAME = item.POINT_NAME, Rank = item.Rank });
            }
            SetDescription(MoveRanks);
            return true;
        }
        private Data ToData(BaseAdjData cp)
        {
            return new Data { Name = cp.POINT_NAME, Har = cp.dAvgHar, Var = cp.dAvgVar, SD = cp.dAvgSD, TargetHeight = cp.TargetHeight };
        }
        /// <summary>
        /// Error model read by InitialData: a and b form the distance error and AngleP the angle
        /// error.
        /// </summary>
        private class InstrumentParmeter
        {
            public double a { get; set; }
            public double b { get; set; }
            public double AngleP { get; set; }
        }
        /// <summary>
        /// One observation plus derived values: InitialData fills X from E, Y from N and Z, and
        /// stores px, py and pz as the reciprocal standard errors used as weights.
        /// </summary>
        private class Data //控制点基本信息
        {

            public string Name { get; set; }

            public double Har { get; set; }

            public double Var { get; set; }

            public double SD { get; set; }

            public double TargetHeight { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Z { get; set; }
            public double px { get; set; }
            public double py { get; set; }
            public double pz { get; set; }
        }
        #endregion 警告条件
        #region 计算单个点的移动情况
        /// <summary>
        /// A pair of base-cycle (Source) and later-cycle (Target) coordinates, with the later
        /// cycle's weights in PtX, PtY and PtZ; SetPtMoveLevel accumulates suspicion counts in
        /// Rank.
        /// </summary>
        private class point//控制点由观测值计算的固定数据
        {
            public Data SourceP { get; set; }
            public Data TargetP { get; set; }
            public point()
            {
            }
            public point(Data SourceP, Data TargetP)
            {
                this.SourceP = SourceP;
                this.TargetP = TargetP;
                // The values are copied, so later changes to the Data objects do not reach the
                // point.
                SourceX = SourceP.X; SourceY = SourceP.Y; SourceZ = SourceP.Z; TargetX = TargetP.X; TargetY = TargetP.Y; TargetZ = TargetP.Z;
                PtX = TargetP.px;
                PtY = TargetP.py;
                PtZ = TargetP.pz;
            }
            public string POINT_NAME => SourceP.Name;
            public double SourceX { get; set; }

            public double SourceY { get; set; }

            public double SourceZ { get; set; }

            public double TargetX { get; set; }
            public double TargetY { get; set; }
            public double TargetZ { get; set; }
            public double PtX { get; set; }
            public double PtY { get; set; }
            public double PtZ { get; set; }
            /// <summary>
            /// 等级
            /// </summary>
            public int Rank { get; set; }

        }
        /// <summary>
        /// 大角法七参数解算
        /// </summary>
        [Description("大角法七参数解算")]
        private double LargeAnlge_SevenParameter_Adjustment(List<point> Point)
        {
            // Iteratively solves Target = t + (1 + k)·M·N·K·Source, with rotation angles a, b and
            // c about the x, y and z axes, scale k and translation tx, ty, tz, by linearised least
            // squares starting from zero. It returns the unit-weight error √(VᵀPV / (3n − 7)) of
            // the last iteration. Example: four points give 12 equations and 5 degrees of freedom.
            double tx = 0, ty = 0, tz = 0, k = 0, a = 0, b = 0, c = 0;
            int iterations = 0;
            int count = Point.Count;
            double[,] cov = new double[Point.Count * 3, Point.Count * 3];
            double mb = 0;

            var dX = Matrix<double>.Build.Sparse(7, 1);

            var V = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
            var P = Matrix<double>.Build.Sparse(Point.Count * 3, Point.Count * 3);
            for (int i = 0; i < Point.Count; i++)
            {
                P[i * 3, i * 3] = Point[i].PtX;
                P[i * 3 + 1, i * 3 + 1] = Point[i].PtY;
                P[i * 3 + 2, i * 3 + 2] = Point[i].PtZ;
            }
            int cycleNum = 0;
            // Stops once every correction is below 1e−7 for the translations and 1e−9 for scale
            // and angles, or after 10,000 iterations.
            while (iterations < Math.Pow(10, 4))
            {
                iterations++;
                var B = Matrix<double>.Build.Sparse(Point.Count * 3, 7);
                var W = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
                Matrix<double> CurrPoint = Matrix<double>.Build.Sparse(3, 1);
                for (int i = 0; i < Point.Count; i++)
                {
                    var S = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { Point[i].SourceX }, { Point[i].SourceY }, { Point[i].SourceZ } }));
                    var T = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { Point[i].TargetX }, { Point[i].TargetY }, { Point[i].TargetZ } }));
                    var dL = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { tx }, { ty }, { tz } }));
                    var sita = Math.Sin(a);
                    var omiga = Math.Cos(a);
                    var M = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { 1, 0, 0 }, { 0, omiga, sita }, { 0, -(sita), omiga } }));
                    var MD = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { 0, 0, 0 }, { 0, -(sita), omiga }, { 0, -(omiga), -(sita) } }));
                    var phi = Math.Sin(b);
                    var psi = Math.Cos(b);
                    var N = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { psi, 0, -(phi) }, { 0, 1, 0 }, { phi, 0, psi } }));
                    var ND = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { -(phi), 0, -(psi) }, { 0, 0, 0 }, { psi, 0, -(phi) } }));
                    var kappa = Math.Sin(c);
                    var fai = Math.Cos(c);
                    var K = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { fai, kappa, 0 }, { -(kappa), fai, 0 }, { 0, 0, 1 } }));
                    var KD = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { -(kappa), fai, 0 }, { -(fai), -(kappa), 0 }, { 0, 0, 0 } }));
                    // Partial derivative columns: M·N·K·S for the scale, and for each angle the
                    // model with that angle's rotation matrix replaced by its derivative (MD, ND
                    // or KD), scaled by 1 + k.
                    var matrix_B13 = M * N * K * S;
                    var matrix_B23 = (1 + k) * MD * N * K * S;
                    var matrix_B43 = (1 + k) * M * ND * K * S;
                    var matrix_B53 = (1 + k) * M * N * KD * S;
                    // W is this point's misclosure under the current parameters and goes into V as
                    // the right-hand side.
                    W = T - dL - (1 + k) * M * N * K * S;
                    var index = i * 3;
                    var row1 = index + 0;
                    var row2 = index + 1;
                    var row3 = index + 2;
                    //B矩阵第1行
                    B[row1, 0] = 1; B[row1, 3] = matrix_B13[0, 0]; B[row1, 4] = matrix_B23[0, 0]; B[row1, 5] = matrix_B43[0, 0]; B[row1, 6] = matrix_B53[0, 0];
                    //B矩阵第2行
                    B[row2, 1] = 1; B[row2, 3] = matrix_B13[1, 0]; B[row2, 4] = matrix_B23[1, 0]; B[row2, 5] = matrix_B43[1, 0]; B[row2, 6] = matrix_B53[1, 0];
                    //B矩阵第3行
                    B[row3, 2] = 1; B[row3, 3] = matrix_B13[2, 0]; B[row3, 4] = matrix_B23[2, 0]; B[row3, 5] = matrix_B43[2, 0]; B[row3, 6] = matrix_B53[2, 0];
                    //W
                    V[row1, 0] = W[0, 0];
                    V[row2, 0] = W[1, 0];
                    V[row3, 0] = W[2, 0];
                    P[row1, row1] = 1;
                    P[row2, row2] = 1;
                    P[row3, row3] = 1;
                }

                var BT = B.Transpose();
                var BTPB = BT * P * B;
                var BTPW = BT * P * V;

                var inv = BTPB.Inverse();
                var curr3 = BTPW.ToArray();
                var b2 = 0d;
                for (int i = 0; i < 7; i++)
                {
                    b2 += inv[4, i] * curr3[i, 0];
                }
                // Parameter corrections from the normal equations; they are added to the running
                // parameters below.
                dX = (BT * P * B).Inverse() * (BT * P * V);
                cycleNum = (V - B * dX).RowCount - 1;
                var VT = (V - B * dX).Transpose();
                var VTPV = VT * P * (V - B * dX);
                // 3n − 7 is the redundancy, and the residuals are those remaining after this
                // step's correction.
                mb = Math.Sqrt(VTPV[0, 0] / (3 * Point.Count - 7));
                tx += dX[0, 0];
                ty += dX[1, 0];
                tz += dX[2, 0];
                k += dX[3, 0];
                a += dX[4, 0];
                b += dX[5, 0];
                c += dX[6, 0];
                if (Math.Abs(dX[0, 0]) < (0.0000001) && Math.Abs(dX[1, 0]) < (0.0000001) && Math.Abs(dX[2, 0]) < (0.0000001) && Math.Abs(dX[3, 0]) < (0.000000001) && Math.Abs(dX[4, 0]) < (0.000000001) && Math.Abs(dX[5, 0]) < (0.000000001) && Math.Abs(dX[6, 0]) < (0.000000001))
                {
                    break;
                }
            }
            return mb;
        }
        /// <summary>
        /// 检验一个点是否为移动点
        /// </summary>
        [Description("检验一个点是否为移动点")]
        private bool CheckIsStable(List<point> Point, double error)
        {
            var arr = Point.Select(m => m.POINT_NAME);

            Log(string.Format("检查{0}是否稳定", string.Join(",", arr)));
            List<double> mbList = new List<double>();
            // allMb is the fit error of the real data. Each trial below is synthetic: every Target
            // equals its Source and exactly one point is shifted by error along one axis, giving
            // 3n trials for n points (9 for three points).
            var allMb = LargeAnlge_SevenParameter_Adjustment(Point);
            foreach (var item in Point)
            {
                for (int i = 0; i < 3; i++)
                {
                    List<point> List = new List<point>();
                    foreach (var m in Point)
                    {
                        // New point objects are built so the trials never change the caller's
                        // points or their Rank.
                        point mp = new point { SourceX = m.SourceX, SourceY = m.SourceY, SourceZ = m.SourceZ, TargetX = m.SourceX, TargetY = m.SourceY, TargetZ = m.SourceZ, PtX = m.PtX, PtY = m.PtY, PtZ = m.PtZ };
                        if (m.Equals(item))
                        {
                            if (i == 0)
                            {
                                mp.TargetX += error;
                            }
                            else if (i == 1)
                            {
                                mp.TargetY += error;
                            }
                            else
                            {
                                mp.TargetZ += error;
                            }
                        }
                        List.Add(mp);
                    }
                    var mb = LargeAnlge_SevenParameter_Adjustment(List);
                    mbList.Add(mb);
                }
            }
            // Stable means the real data fit better than the smallest error that a single known
            // shift of size error produces in the trials.
            var mbMin = mbList.Min();
            var result = allMb < mbMin;
            Log(result ? "稳定" : "不稳定");
            return result;
        }
        /// <summary>
        /// 设置点的不信赖度
        /// </summary>
        /// <param name="pt">要设置不信赖度的点</param>
        /// <param name="Point">输入的稳定数据合集</param>
        /// <param name="error">拟定限差</param>
        [Description("设置点的不信赖度")]
        private void SetPtMoveLevel(point pt, List<point> Point, double error)
        {
            // pt is the point left out of Point. With three or more points remaining, a stable
            // subset adds its size to pt.Rank, while an unstable subset recurses, leaving each
            // member out in turn. Example: if calControlMoveLevel leaves A out of A, B, C and D,
            // and B, C, D test stable, A.Rank rises by 3.
            if (Point.Count >= 3)//此时设为稳定，且不信赖计数+1（指数）
            {
                bool check = CheckIsStable(Point, error);
                if (!check)//此时设为移动
                {
                    foreach (var item in Point)
                    {
                        var GPList = Point.Where(m => !m.Equals(item)).ToList();
                        SetPtMoveLevel(item, GPList, error);
                    }
                }
                else
                {
                    pt.Rank += Point.Count;
                }
            }
            else if (Point.Count == 2)
            {
                // With two points left, the distance between them is compared across the cycles:
                // if it is unchanged within error, pt.Rank rises by 2; otherwise each of the two
                // whose own Source-to-Target shift is at least error gets +1. With one point or
                // none, nothing is counted.
                var First = Point[0]; var Second = Point[1];
                double Ds_X_LongDiff = First.SourceX - Second.SourceX;
                double Ds_Y_LongDiff = First.SourceY - Second.SourceY;
                double Ds_Z_LongDiff = First.SourceZ - Second.SourceZ;

                double LaTestX_LongDiff = First.TargetX - Second.TargetX;
                double LaTestY_LongDiff = First.TargetY - Second.TargetY;
                double LaTestZ_LongDiff = First.TargetZ - Second.TargetZ;
                double Ds = Math.Sqrt(Ds_X_LongDiff * Ds_X_LongDiff + Ds_Y_LongDiff * Ds_Y_LongDiff + Ds_Z_LongDiff * Ds_Z_LongDiff);
                double La = Math.Sqrt(LaTestX_LongDiff * LaTestX_LongDiff + LaTestY_LongDiff * LaTestY_LongDiff + LaTestZ_LongDiff * LaTestZ_LongDiff);
                if (Math.Abs(Ds - La) <= error)
                {
                    pt.Rank += Point.Count;
                }
                else
                {
                    double D_X_LongDiff = First.SourceX - First.TargetX;
                    double D_Y_LongDiff = First.SourceY - First.TargetY;
                    double D_Z_LongDiff = First.SourceZ - First.TargetZ;

                    double L_X_LongDiff = Second.SourceX - Second.TargetX;
                    double L_Y_LongDiff = Second.SourceY - Second.TargetY;
                    double L_Z_LongDiff = Second.SourceZ - Second.TargetZ;
                    double D = Math.Sqrt(D_X_LongDiff * D_X_LongDiff + D_Y_LongDiff * D_Y_LongDiff + D_Z_LongDiff * D_Z_LongDiff);
                    double L = Math.Sqrt(L_X_LongDiff * L_X_LongDiff + L_Y_LongDiff * L_Y_LongDiff + L_Z_LongDiff * L_Z_LongDiff);
                    if (D >= error)
                    {
                        First.Rank += 1;
                    }
                    if (L >= error)
                    {
                        Second.Rank += 1;
                    }
                }
            }
        }
        /// <summary>
        ///  监测网点变化检查函数
        /// </summary>
        [Description("监测网点变化检查函数")]
        private void calControlMoveLevel(List<point> Point, double error)
        {
            // If the whole set tests stable every Rank stays 0; otherwise each point is left out
            // in turn and SetPtMoveLevel checks the rest.
            bool Check = CheckIsStable(Point, error);
            if (!Check)
            {
                foreach (var P in Point)
                {
                    List<point> GPList = Point.Where(m => !m.Equals(P)).ToList();
                    SetPtMoveLevel(P, GPList, error);
                }
            }
        }
        #endregion 计算单个点的移动情况

        #region 初始化数据
        /// <summary>
        /// Converts each observation to X (from E), Y (from N) and Z including its target height.
        /// It derives per-axis weights px, py and pz as one over the square root of a sum of
        /// squared terms, each pairing a trigonometric factor of the angles with either the
        /// distance error a + b × SD / 1,000,000 or the angle error AngleP /
        /// BaseAdjustor.UnitParam. Example: with a = b = 1 and SD = 100, the distance error is
        /// 1.0001.
        /// </summary>
        private static void InitialData(List<Data> Data, InstrumentParmeter e)
        {
            foreach (var item in Data)
            {
                double RAngle = 1.745329251994329E-2;
                BaseStData Bst = new BaseStData { };
                Coordinate Cord = new Coordinate();
                AngCoordCaculater.CulCoordinate(Cord, item.TargetHeight, item.SD, item.Har, item.Var, Bst);
                item.X = Cord.E;
                item.Y = Cord.N;
                item.Z = Cord.Z;
                double SumPX = Math.Pow((Math.Sin(item.Var * RAngle) * Math.Cos(item.Har * RAngle)), 2) * Math.Pow((e.a + e.b * item.SD / 1 / 1000000), 2);
                SumPX += Math.Pow((item.SD * Math.Cos(item.Har * RAngle) * Math.Cos(item.Var * RAngle)), 2) * Math.Pow(e.AngleP / BaseAdjustor.UnitParam, 2);
                SumPX += Math.Pow((item.SD * Math.Sin(item.Var * RAngle) * Math.Sin(item.Har * RAngle)), 2) * Math.Pow(e.AngleP / BaseAdjustor.UnitParam, 2);
                SumPX = 1 / Math.Sqrt(SumPX);
                double SumPY = Math.Pow((Math.Sin(item.Var * RAngle) * Math.Sin(item.Var * RAngle)), 2) * Math.Pow((e.a + e.b * item.SD / 1 / 1000000), 2);
                SumPY += Math.Pow((item.SD * Math.Cos(item.Var * RAngle) * Math.Sin(item.Var * RAngle)), 2) * Math.Pow(e.AngleP / BaseAdjustor.UnitParam, 2);
                SumPY += Math.Pow((item.SD * Math.Sin(item.Var * RAngle) * Math.Cos(item.Var * RAngle)), 2) * Math.Pow(e.AngleP / BaseAdjustor.UnitParam, 2);
                SumPY = 1 / Math.Sqrt(SumPY);
                double SumPZ = Math.Pow((Math.Cos(item.Var * RAngle)), 2) * Math.Pow((e.a + e.b * item.SD / 1 / 1000000), 2);
                SumPZ += Math.Pow((item.SD * Math.Sin(item.Var * RAngle)), 2) * Math.Pow(e.AngleP / BaseAdjustor.UnitParam, 2);
                SumPZ = 1 / Math.Sqrt(SumPZ);
                item.px = SumPX;
                item.py = SumPY;
                item.pz = SumPZ;
            }
        }
        #endregion 初始化数据

        #region 初始化点集
        private List<point> InitialPoint(List<Data> StableCyc, List<Data> MoveCyc)
        {
            // Keeps only names present in both cycles, in MoveCyc order, pairing each with the
            // first StableCyc record of that name.
            List<point> Points = new List<point>();
            foreach (var mP in MoveCyc)
            {
                if (StableCyc.Exists(t => t.Name == mP.Name))
                {
                    var bp = StableCyc.Find(t => t.Name == mP.Name);
                    var newPoint = new point(bp, mP);
                    Points.Add(newPoint);
                }
            }
            return Points;
        }
        #endregion 初始化点集

        #endregion 根据两个周期数据计算移动排行的修正法

        #region 设置排行的等级描述
        public static void SetDescription(IEnumerable<MoveRank> MoveRanks)
        {
            // Rank 0 gets the text saying movement is very unlikely.
            foreach (var rank in MoveRanks)
            {
                if (rank.Rank == 0)
                {
                    rank.Description = "极少可能发生移动";
                }
            }
            // Positive ranks are scaled by the smallest positive rank: Level is Rank divided by
            // it, plus one when the remainder is more than half of it. Example with lowest rank 4:
            // rank 7 leaves 3, which is more than 2, so its Level is raised; rank 6 leaves 2 and
            // is not.
            var Points = MoveRanks.Where(m => m.Rank > 0).OrderBy(m => m.Rank);
            if (Points.Count() == 0)
            {
                return;
            }
            var lowestLevel = Points.ElementAt(0).Rank;//最低级别
            foreach (var item in Points)
            {
                item.Level = item.Rank / lowestLevel;
                double yushu = item.Rank % lowestLevel;
                if (yushu > 0 && yushu > lowestLevel / 2)
                {
                    item.Level += 1;
                }
            }
            // Adds one star per Level up to ten; Levels above ten get ten stars followed by "以上".
            // The stars are appended to any Description the item already holds.
            foreach (var item in Points)
            {
                for (int i = 0; i < item.Level && i < 10; i++)
                {
                    item.Description += "☆";
                }
                if (item.Level > 10)
                {
                    item.Description += "以上";
                }
            }
        }
        #endregion 设置排行的等级描述
        /// <summary>
        /// Selects which difference GetDistance correlates: HdDiffAbs for Hor, and DdzDiffAbs for
        /// Ver, the default.
        /// </summary>
        private enum ClustDirection
        {
            Hor = 0,
            Ver = 1
        }
    }
}

/*
 * Compares two survey cycles of station observations (a base cycle and the current cycle) to pick
 * reference points that can be treated as stable, then adjusts both cycles on that shared datum.
 * QuasiSteadyAdjust first prunes observations that the two cycles do not share and orders each
 * cycle's stations. It then chooses the stable set, either control points only or through a rough
 * general adjustment plus a per-station selection. Next it writes reference coordinates and
 * control flags into both cycles' approximate values, and finally runs BaseAdjustor's indirect
 * adjustment on the base cycle and then on the current one. RankDeficitAdjust instead runs a
 * free-network adjustment of both cycles and applies a global F test, followed by a greedy
 * partition, to name moved points. Every adjustor created here shares CalParam, and log text and
 * progress reach callers through the two events.
 */
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class QuasiSteadyAdjustor
    {
        /// <summary>
        /// Settings passed to every BaseAdjustor created in this class; GetStationInferDiffs
        /// changes only a clone of it, so the flag it sets never reaches the later adjustments.
        /// </summary>
        private BaseCalParam CalParam;
        /// <summary>
        /// 测站下测点数阈值
        /// </summary>
        private readonly int CpCountPerSt = 3;

        public QuasiSteadyAdjustor(BaseCalParam calParam)
        {
            this.CalParam = calParam;

        }

        /// <summary>
        /// For each start index i (every station when isStRoundInfer is true, otherwise only 0),
        /// both cycles' station lists are rotated: stations i to the end, then i-1 back down to 0.
        /// With 4 stations and i = 2 the order is 2, 3, 1, 0. Both cycles are inferred from the
        /// same reference coordinates, and per-point differences are gathered under the start
        /// station's name.
        /// </summary>
        [Description("如果是2站以上，从开头或中间的不同测站开始起算，推算")]
        private List<StationInferDiffs> GetStationInferDiffs(TraverseDatas baseTra, IEnumerable<BaseApproximateValue> baseApproximateValues,
            TraverseDatas thisTra, IEnumerable<BaseApproximateValue> thisApproximateValues, IEnumerable<ICoordinatePoint> referBaseCoords, bool isStRoundInfer = true)
        {
            TraverseNetInferor inferor = new TraverseNetInferor();

            // Cloned so that setting IsUseFullCmbToCulAppSt affects only these inference runs and
            // not the shared CalParam.
            var baseCalParam = CalParam.Clone();
            baseCalParam.IsUseFullCmbToCulAppSt = true;

            List<StationInferDiffs> stationInferDiffs = new List<StationInferDiffs>();
            int loopCount = isStRoundInfer ? baseTra.OrderStDatas.Count : 1;
            for (int i = 0; i < loopCount; i++)
            {
                // Fresh clones on every pass, because SetAppValues and the inference write into
                // the values; reusing them would seed the next start with the previous start's
                // inferred coordinates.
                var baseApp = SetAppValues(referBaseCoords, baseApproximateValues.Select(t => t.Clone()).ToList());
                var thisApp = SetAppValues(referBaseCoords, thisApproximateValues.Select(t => t.Clone()).ToList());

                TraverseDatas _baseTra = new TraverseDatas();
                TraverseDatas _thisTra = new TraverseDatas();
                // Stations from i onward come first, so station i is the starting station of this
                // inference run.
                for (int j = i; j < baseTra.OrderStDatas.Count; j++)
                    _baseTra.OrderStDatas.Add(baseTra.OrderStDatas[j]);
                for (int j = i - 1; j >= 0; j--)
                    _baseTra.OrderStDatas.Add(baseTra.OrderStDatas[j]);

                for (int j = i; j < thisTra.OrderStDatas.Count; j++)
                    _thisTra.OrderStDatas.Add(thisTra.OrderStDatas[j]);
                for (int j = i - 1; j >= 0; j--)
                    _thisTra.OrderStDatas.Add(thisTra.OrderStDatas[j]);
                var baseResult = inferor.InferApproximateValues(new TraverseInferInput(_baseTra, baseApp) { TraverseInferParmeter = baseCalParam });
                var thisResult = inferor.InferApproximateValues(new TraverseInferInput(_thisTra, thisApp) { TraverseInferParmeter = baseCalParam });
                if (i == 0)
                {
                    // Written only on the first pass, so the coordinate inference report appears
                    // once rather than once per start station.
                    AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogCoordInferInfo(_baseTra, thisResult.Content.ApproximateValues), this);
                }
                // If either cycle fails to infer, this start station contributes no differences,
                // and its name never appears in the counts built by FindUnStableStations.
                if (!baseResult.IsSuccess || !thisResult.IsSuccess)
                    continue;

                // baseTra.OrderStDatas[i] is the first station of the rotated lists, so each
                // difference is tagged with the station its run started from.
                GetStationInfers(baseResult.Content.ApproximateValues, thisResult.Content.ApproximateValues, stationInferDiffs, baseTra.OrderStDatas[i].StationName);
            }
            return stationInferDiffs;
        }

        /// <summary>
        /// Works in three passes. First it counts, per start station, how many point differences
        /// are flagged IsOverFlow. Next it reduces each point to its smallest plane difference.
        /// Last it marks start stations whose share of all overflows exceeds 30%, then tops the
        /// list up by descending count. Stations holding at least two control points are never
        /// marked.
        /// </summary>
        [Description("通过统计推算结果，找出不稳定测站")]
        private List<string> FindUnStableStations(List<StationInferDiffs> stationInferDiffs)
        {
            Dictionary<string, int> stationInferDiffCounts = new Dictionary<string, int>();
            int OverFlowCount = 0;
            foreach (var sts in stationInferDiffs)
            {
                foreach (var pt in sts.PointInferDiffs)
                {
                    foreach (var inferDiff in pt.InferDiffs)
                    {
                        if (!stationInferDiffCounts.ContainsKey(inferDiff.StartInferSt))
                            stationInferDiffCounts.Add(inferDiff.StartInferSt, 0);
                        if (inferDiff.IsOverFlow)
                        {
                            stationInferDiffCounts[inferDiff.StartInferSt] += 1;
                            OverFlowCount++;
                        }
                    }
                }
            }

            List<string> unstableSts = new List<string>();
            foreach (var sts in stationInferDiffs)
            {
                foreach (var pt in sts.PointInferDiffs)
                {
                    if (pt.InferDiffs.Count == 0)
                        continue;
                    // Seeds the search with the first difference. Because the test is <=, the last
                    // of several equal minima wins, and its accuracies, dZ, start station and
                    // overflow flag are copied onto the point.
                    pt.dNE = pt.InferDiffs[0].dNE;
                    foreach (var inferdiff in pt.InferDiffs)
                    {
                        if (inferdiff.dNE <= pt.dNE)
                        {
                            pt.dNE = inferdiff.dNE;
                            pt.dNEAcc = inferdiff.dNEAcc;
                            pt.NE1Acc = inferdiff.line1NEAcc;
                            pt.NE2Acc = inferdiff.line2NEAcc;
                            pt.dZ = inferdiff.dZ;
                            pt.FirstSt = inferdiff.StartInferSt;
                            pt.IsOverFlow = inferdiff.IsOverFlow;
                        }
                    }
                }
            }

            // Stations with CpCount of 2 or more are exempt from both marking steps below.
            List<string> cpSts = new List<string>();
            foreach (var sts in stationInferDiffs)
            {
                if (sts.CpCount >= 2)
                {
                    cpSts.Add(sts.StationName);
                }
            }
            foreach (var sts in stationInferDiffCounts)
            {
                // Worked case: 12 overflows in total, 5 of them from runs started at S3, gives
                // 41.7%, so S3 is marked unless it is a control-point station. If OverFlowCount is
                // 0 the division is 0.0/0, which yields NaN; NaN > 30 is false, so no station is
                // marked here.
                double rate = sts.Value * 100.0 / OverFlowCount;
                AdjustLogMsgEvent?.Invoke(string.Format("由{0}起算，造成坐标差超限点数占:{1:F0}%\r\n", sts.Key, rate), this);
                if (rate > 30 && !cpSts.Contains(sts.Key))
                    unstableSts.Add(sts.Key);
            }

            AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogTraverseInferDiff(stationInferDiffs), this);

            // The summary line is logged only when two or more stations were marked by rate.
            if (unstableSts.Count > 1)
                AdjustLogMsgEvent?.Invoke(string.Join(",", unstableSts) + "测站为起算，两期坐标推算较差，大于阈值点数 > 1 / 3，认为测站局部不稳定\r\n", this);

            // Goes from the most overflow-causing station down and keeps adding eligible stations
            // while the list is shorter than 30% of the station entries, whatever their counts.
            // With 10 entries it stops once 3 are listed.
            foreach (var sts in stationInferDiffCounts.OrderByDescending(t => t.Value))
            {
                if (!cpSts.Contains(sts.Key) && !unstableSts.Contains(sts.Key) &&
                    unstableSts.Count < 0.3 * stationInferDiffs.Count)
                    unstableSts.Add(sts.Key);
            }

            return unstableSts;
        }

        /// <summary>
        /// Base approximate values are grouped by InferBySt, the station that inferred them; empty
        /// keys are dropped. Each group is paired with the current-cycle group that has the same
        /// key. For every non-control point found in both groups with a Dxyz matrix, one difference
        /// entry is added to that station's record in stationInfers, which is shared across all
        /// start stations.
        /// </summary>
        [Description("计算两期导线推算的坐标差值")]
        private static List<StationInferDiffs> GetStationInfers(IEnumerable<BaseApproximateValue> baseApp, IEnumerable<BaseApproximateValue> thisApp, List<StationInferDiffs> stationInfers, string startStation)
        {
            var line1StApps = baseApp.Where(t => !string.IsNullOrEmpty(t.InferBySt)).GroupBy(t => t.InferBySt);
            foreach (var line1St in line1StApps)
            {
                IEnumerable<BaseApproximateValue> StDataOfApp2 = null;
                // The current-cycle grouping is rebuilt for each base group, and the first group
                // with a matching key is used.
                foreach (var line2St in thisApp.GroupBy(t => t.InferBySt))
                {
                    if (line1St.Key == line2St.Key)
                    {
                        StDataOfApp2 = line2St;
                        break;
                    }
                }

                if (StDataOfApp2 == null)
                    continue;

                // Station records persist across calls. CpCount grows only when the record is
                // created in this call, so it reflects the control points of the first start that
                // produced the station.
                StationInferDiffs stationInfer = stationInfers.FirstOrDefault(t => t.StationName == line1St.Key);
                bool isNewStation = false;
                if (stationInfer == null)
                {
                    stationInfer = new StationInferDiffs { StationName = line1St.Key };
                    stationInfers.Add(stationInfer);
                    isNewStation = true;
                }

                foreach (var line1P in line1St)
                {
                    if (line1P.IsControlPoint)
                    {
                        if (isNewStation)
                            stationInfer.CpCount++;
                        continue;
                    }

                    var line2P = StDataOfApp2.FirstOrDefault(t => t.POINT_NAME == line1P.POINT_NAME);
                    if (line2P == null)
                        continue;
                    if (line1P.Dxyz == null || line2P.Dxyz == null)
                        continue;

                    // Plane difference scaled by 1000 (the unit logged here as mm). Example: dN =
                    // 0.002 and dE = 0.0015 give sqrt(4e-6 + 2.25e-6) = 0.0025, stored as 2.5.
                    double dNE = Math.Sqrt(Math.Pow(line2P.N - line1P.N, 2) + Math.Pow(line2P.E - line1P.E, 2)) * 1000;
                    double dZ = Math.Abs(line2P.Z - line1P.Z) * 1000;
                    // The [0,0] and [1,1] entries of this matrix are summed below to form the
                    // accuracy of the combined plane difference.
                    var dNEZAcc = BaseAdjustor.GetdNEZAcc(line1P.Dxyz, line2P.Dxyz);

                    var preInferDiff = stationInfer.PointInferDiffs.FirstOrDefault(t => t.PointName == line1P.POINT_NAME);
                    if (preInferDiff == null)
                    {
                        preInferDiff = new PointInferDiff { PointName = line1P.POINT_NAME };
                        stationInfer.PointInferDiffs.Add(preInferDiff);
                    }

                    // Each successful start station appends one entry per point, so a point's list
                    // holds at most one entry per start that inferred it from this station.
                    preInferDiff.InferDiffs.Add(new PointInferDiff.InferDiff()
                    {
                        dNE = dNE,
                        dZ = dZ,
                        dNEAcc = Math.Sqrt(dNEZAcc[0, 0] + dNEZAcc[1, 1]),//总坐标差中误差
                        line1NEAcc = Math.Sqrt(line1P.Dxyz[0, 0] + line1P.Dxyz[1, 1]),//期1坐标差中误差
                        line2NEAcc = Math.Sqrt(line2P.Dxyz[0, 0] + line2P.Dxyz[1, 1]),//期2坐标差中误差
                        StartInferSt = startStation
                    });
                }
            }

            // Runs over every accumulated record on each call: stations with three or more control
            // points get their own name as FirstSt on all their points.
            foreach (var line1St in stationInfers)
            {
                if (line1St.CpCount <= 2)
                    continue;
                foreach (var line1P in line1St.PointInferDiffs)
                {
                    line1P.FirstSt = line1St.StationName;
                }
            }

            return stationInfers;
        }

        /// <summary>
        /// Overwrites N, E and Z on each item that has a reference coordinate of the same name;
        /// items without one keep their values. The callers pass a materialized List, so the
        /// changes persist in the returned sequence.
        /// </summary>
        private static IEnumerable<BaseApproximateValue> SetAppValues(IEnumerable<ICoordinatePoint> referBaseCoords, IEnumerable<BaseApproximateValue> bsapp)
        {
            foreach (var item in bsapp)
            {
                var refer = referBaseCoords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (refer != null)
                {
                    item.N = refer.N;
                    item.E = refer.E;
                    item.Z = refer.Z;
                }
            }

            return bsapp;
        }


        /// <summary>
        /// Runs the per-station adjustment in both directions (isPositive true, then false) and
        /// keeps each point's smaller horizontal difference. Points whose minimum exceeds maxdNE
        /// are flagged. Example: 2.4 forward and 3.6 backward leave 2.4, which is not flagged at
        /// the default of 3.
        /// </summary>
        [Description("逐站平差两个周期的数据，后一测站将前一测站的数据作为控制点，并找出平面位移量大于阈值的点")]
        private List<string> GetUnStablePointsByAdjustPerStation(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage, double maxdNE = 3)
        {
            Dictionary<string, double> pointDiffs = new Dictionary<string, double>();
            Dictionary<string, string> pointSts = new Dictionary<string, string>();
            GetPointDiffByAdjustPerSt(baseCycPackage, thisCycPackage, pointDiffs, pointSts, true);
            GetPointDiffByAdjustPerSt(baseCycPackage, thisCycPackage, pointDiffs, pointSts, false);

            AdjustLogMsgEvent?.Invoke("逐站平差结果：\r\n", this);
            List<string> notStablePoint = new List<string>();
            foreach (var pd in pointDiffs)
            {
                bool isOver = pd.Value > maxdNE;
                string flag = isOver ? "*" : string.Empty;
                // pointSts holds the station from the run that gave the kept minimum, so the
                // logged station matches the logged value.
                AdjustLogMsgEvent?.Invoke(string.Format("{0}，{1}水平位移：{2:F2}mm {3}\r\n", pointSts[pd.Key], pd.Key, pd.Value, flag), this);
                if (isOver && !notStablePoint.Contains(pd.Key))
                    notStablePoint.Add(pd.Key);
            }
            return notStablePoint;
        }

        /// <summary>
        /// Deep clones keep NEZAdjustPerSt from changing the caller's packages. Results are matched
        /// by point name, and a point's entry is replaced only by a strictly smaller difference,
        /// with its station name updated alongside.
        /// </summary>
        [Description("通过逐个测站平差，后一测站将前一测站的数据作为控制点，计算两个周期平面的最小位移")]
        private void GetPointDiffByAdjustPerSt(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage, Dictionary<string, double> pointDiffs, Dictionary<string, string> pointSts, bool isPositive)
        {
            BaseAdjustor adjustor = new BaseAdjustor(CalParam);
            var rlts = adjustor.NEZAdjustPerSt(baseCycPackage.DeepClone(), isPositive);
            var thisRlts = adjustor.NEZAdjustPerSt(thisCycPackage.DeepClone(), isPositive);
            foreach (var r in rlts)
            {
                var thisR = thisRlts.FirstOrDefault(t => t.POINT_NAME == r.POINT_NAME);
                if (thisR == null)
                    continue;
                // Horizontal distance between the two cycles' results for the point, scaled by
                // 1000.
                var pd = AngCoordCaculater.GetHD(r, thisR) * 1000;
                if (!pointDiffs.ContainsKey(r.POINT_NAME))
                {
                    pointDiffs.Add(r.POINT_NAME, pd);
                    pointSts.Add(r.POINT_NAME, r.StationName);
                }
                else
                {
                    if (pointDiffs[r.POINT_NAME] > pd)
                    {
                        pointDiffs[r.POINT_NAME] = pd;
                        pointSts[r.POINT_NAME] = r.StationName;
                    }
                }
            }
        }

        #region property
        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// Carries this class's log text and, during QuasiSteadyAdjust, the messages forwarded from
        /// its BaseAdjustor.
        /// </summary>
        public event Action<string, QuasiSteadyAdjustor> AdjustLogMsgEvent;
        public bool IsLogDetail { get; set; }
        #endregion

        #region 拟稳平差相关的方法

        /// <summary>
        /// The steps run in order: prune unshared observations, order stations, choose the stable
        /// set, set control flags and reference coordinates, then adjust the base cycle and the
        /// current cycle. RemoveDefectPoints removes entries from both packages' CycDatas. A failed
        /// adjustment returns IsAvaliable = false carrying that adjustment's exception.
        /// </summary>
        [Description("拟稳平差，TargetHeight必须设置对。不修改BaseAdjData列表的值，但会修改BaseApproximateValue列表的值")]
        public virtual QuasiSteadyResult QuasiSteadyAdjust(OneCycDataPackage baseCycPackage,
            OneCycDataPackage thisCycPackage,
            IEnumerable<BasePointDvd> pointDvds,
            IEnumerable<ICoordinatePoint> referBaseCoords)
        {
            string progressInfo = "平差基准周期";
            // The returned names are points that lack a same-station counterpart in the other
            // cycle; they are kept out of the stable set and reported as DefectPoints.
            var removema = RemoveDefectPoints(baseCycPackage, thisCycPackage);
            // Only the base cycle is checked for emptiness after pruning.
            if (baseCycPackage.CycDatas.Count == 0)
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = new Exception("对比周期没有数据") };

            TraverseDatas baseTra = new TraverseDatas();
            baseTra.OrderStDatas.AddRange(CTraverseSorter.GetDisOrderList(baseCycPackage.CycDatas, baseCycPackage.CycApproValues));
            TraverseDatas thisTra = new TraverseDatas();
            thisTra.OrderStDatas.AddRange(CTraverseSorter.GetDisOrderList(thisCycPackage.CycDatas, thisCycPackage.CycApproValues));

            List<string> stablePointCoords;
            // Control-point-only mode: the stable set is the current cycle's control points, minus
            // defect points and the package's own UnstablePoints.
            if (CalParam.IsOnlyUseControlPointAsQsp)
            {
                stablePointCoords = new List<string>(10);
                foreach (var point in thisCycPackage.CycApproValues.Where(t => t.IsControlPoint).Select(t => t.POINT_NAME))
                {
                    if (removema.Contains(point) || thisCycPackage.UnstablePoints.Contains(point))
                        continue;
                    stablePointCoords.Add(point);
                }
            }
            else
            {
                // Otherwise the exclusion list holds points that moved more than QsAdjdNEThreshold
                // in the rough general adjustment, plus defect points and known unstable points.
                // Points seen from more than one base station are passed separately as public
                // points.
                var cannotSetAsCpPoints = GetUnStablePointsByGeneralAdjust(baseCycPackage, thisCycPackage, pointDvds, CalParam.QsAdjdNEThreshold).ToList();
                cannotSetAsCpPoints.AddRange(removema);
                cannotSetAsCpPoints.AddRange(thisCycPackage.UnstablePoints);

                var publicPts = GetPublicPoints(baseCycPackage.CycDatas);
                stablePointCoords = FindRelativeStablePoints(pointDvds,
                thisCycPackage.CycApproValues.Where(t => t.IsControlPoint).Select(t => t.POINT_NAME),
                publicPts, cannotSetAsCpPoints, referBaseCoords);
                AdjustLogMsgEvent?.Invoke("稳定点：" + string.Join(",", stablePointCoords) + "\r\n", this);
            }

            // Both cycles receive the same stable set and reference coordinates, so the two
            // adjustments share one datum.
            UpdateApproValues(stablePointCoords, baseCycPackage.CycApproValues, referBaseCoords);
            UpdateApproValues(stablePointCoords, thisCycPackage.CycApproValues, referBaseCoords);
            #region 进行拟稳平差
            BaseAdjustor baseAdustor = new BaseAdjustor(CalParam) { IsLogDetail = IsLogDetail };
            // Forwards the inner adjustor's log to this class's subscribers with this instance as
            // sender.
            baseAdustor.AdjustLogMsgEvent += (msg, s) =>
            {
                AdjustLogMsgEvent?.Invoke(msg, this);
            };
            // The handler captures progressInfo, so progress reports switch to the second label
            // once it is reassigned before the current cycle is adjusted.
            baseAdustor.ProcessChangeEvent += (max, value, msg) =>
              {
                  OnProgressChanged?.Invoke(new ProgressDescription(max, value, progressInfo));
              };
            AdjustLogMsgEvent?.Invoke("<-----计算基准周期坐标----->\r\n", this);
            // The base cycle is adjusted first; if it fails, the current cycle is never adjusted.
            var baseAdjResult = baseAdustor.NEZInDirectAdjust(baseCycPackage, baseTra);
            if (!baseAdjResult.IsSuccess)
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = baseAdjResult.InnerException };

            progressInfo = "平差本周期";
            AdjustLogMsgEvent?.Invoke("<-----计算本周期坐标----->\r\n", this);

            var thisAdjCulResult = baseAdustor.NEZInDirectAdjust(thisCycPackage, thisTra);
            if (!thisAdjCulResult.IsSuccess)
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = thisAdjCulResult.InnerException };
            #endregion
            var qsResult = new QuasiSteadyResult() { IsAvaliable = true };
            qsResult.BaseCycResult = baseAdjResult;
            qsResult.ThisCycResult = thisAdjCulResult;
            qsResult.ReferBaseCoords.AddRange(referBaseCoords);
            qsResult.RelativeStablePoints.AddRange(stablePointCoords);
            qsResult.DefectPoints.AddRange(removema);
            return qsResult;
        }

        /// <summary>
        /// Builds a datum of at least three points where possible. It starts from base control
        /// points that are present in pointDvds and not suspected of moving, then, if fewer than 3,
        /// adds non-suspected points in ascending dVdSubAvgdVd until 3 are held. Both cycles are
        /// adjusted on that datum, and points whose horizontal shift exceeds maxdNE are returned.
        /// If either adjustment fails, the list comes back empty, so no point is excluded.
        /// </summary>
        private List<string> GetUnStablePointsByGeneralAdjust(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage,
            IEnumerable<BasePointDvd> pointDvds, double maxdNE = 3)
        {
            var controlPoints = baseCycPackage.CycApproValues.Where(p => p.IsControlPoint).Select(t => t.POINT_NAME);
            List<string> cannotSetUnStable = new List<string>(4);
            foreach (var ocp in controlPoints)
            {
                var point = pointDvds.FirstOrDefault(t => t.POINT_NAME == ocp);
                if (point == null || point.IsSuspectedMove)
                    continue;

                cannotSetUnStable.Add(point.POINT_NAME);
            }

            if (cannotSetUnStable.Count < 3)
            {
                foreach (var pt in pointDvds.Where(t => !t.IsSuspectedMove).OrderBy(t => t.dVdSubAvgdVd))
                {
                    if (pt.IsSuspectedMove)
                        continue;
                    if (cannotSetUnStable.Contains(pt.POINT_NAME))
                        continue;
                    cannotSetUnStable.Add(pt.POINT_NAME);
                    if (cannotSetUnStable.Count >= 3)
                        break;
                }
            }

            BaseAdjustor adjustor = new BaseAdjustor(CalParam);
            var baseCyc = baseCycPackage.DeepClone();
            var thisCyc = thisCycPackage.DeepClone();

            List<string> timeUnStables=new List<string>();
            
            // Control flags are set only on the deep clones; the caller's packages keep their own
            // flags. Datum points become both plane and vertical control.
            foreach (var apV in baseCyc.CycApproValues)
                apV.IsControlPoint = apV.IsVerControlPoint = cannotSetUnStable.Contains(apV.POINT_NAME);
            foreach (var apV in thisCyc.CycApproValues)
                apV.IsControlPoint = apV.IsVerControlPoint = cannotSetUnStable.Contains(apV.POINT_NAME);
            var baseResult = adjustor.NEZInDirectAdjust(baseCyc, false);
            if (!baseResult.IsSuccess)
                return timeUnStables;

            var thisResult = adjustor.NEZInDirectAdjust(thisCyc, false);
            if (!thisResult.IsSuccess)
                return timeUnStables;

            foreach (var bsp in baseResult.AdjResults)
            {
                var thisp = thisResult.AdjResults.FirstOrDefault(t => t.POINT_NAME == bsp.POINT_NAME);
                if (thisp == null)
                    continue;
                var hd = AngCoordCaculater.GetHD(bsp, thisp) * 1000;
                if (hd > maxdNE && !timeUnStables.Contains(bsp.POINT_NAME))
                    timeUnStables.Add(bsp.POINT_NAME);
            }

            // The table uses the original base observations for station names, so the log shows
            // the pre-clone data.
            AdjustLogMsgEvent?.Invoke(LogGeneralAdjust(baseResult.AdjResults, thisResult.AdjResults, baseCycPackage.CycDatas, maxdNE), this);
            return timeUnStables;
        }

        /// <summary>
        /// Builds a three-column table of station, point and horizontal shift (×1000, two
        /// decimals). The station is taken from the first base observation of that point, or a
        /// blank if none exists. Points missing from the current cycle get no row; addValue is
        /// refilled for every row.
        /// </summary>
        private static string LogGeneralAdjust(List<BaseAdjResult> baseRsults, List<BaseAdjResult> thisRsults, List<IAdjData> baseCycPackage, double maxdNE = 3)
        {
            ConsoleTable dataGridView = new ConsoleTable(baseRsults.Count, 3);
            dataGridView.SetTitle("概略整体平差变化量");
            dataGridView.SetColumns(new string[] { "测站", "测点", "水平位移(mm)" });
            var addValue = new string[3];
            int i = 0;
            foreach (var bsp in baseRsults)
            {
                i = 0;
                var thisp = thisRsults.FirstOrDefault(t => t.POINT_NAME == bsp.POINT_NAME);
                if (thisp == null)
                    continue;
                var hd = AngCoordCaculater.GetHD(bsp, thisp) * 1000;
                string s = hd > maxdNE ? "*" : string.Empty;
                var child = baseCycPackage.FirstOrDefault(t => t.POINT_NAME == bsp.POINT_NAME);
                if (child != null)
                {
                    addValue[i++] = child.StationName;
                }
                else
                    addValue[i++] = " ";
                addValue[i++] = bsp.POINT_NAME;
                addValue[i++] = hd.ToString("F2");
                dataGridView.AddRow(addValue);
            }

            return dataGridView.ToString();
        }

        /// <summary>
        /// Points with no reference coordinate lose control status. Points with one take its N, E
        /// and Z and are made control only if they are in stablePointCoords, so an existing control
        /// point stays control only when it is listed there.
        /// </summary>
        [Description("更新作为学习点，而且也作为拟稳点的近似值坐标，并设置为控制点。原来的控制点也是作为控制点。\r\n                      为了起算基准统一，那么如果基准周期测到，而当前周期没测到的点，不能当控制点，反之亦然。")]
        private void UpdateApproValues(List<string> stablePointCoords, List<BaseApproximateValue> thisCycApproValues, IEnumerable<ICoordinatePoint> referBaseCoords)
        {
            foreach (var bsAppv in thisCycApproValues)
            {
                var refer = referBaseCoords.FirstOrDefault(c => c.POINT_NAME == bsAppv.POINT_NAME);
                if (refer == null)
                    bsAppv.IsControlPoint = false;
                else
                {
                    bsAppv.IsControlPoint = stablePointCoords.Contains(bsAppv.POINT_NAME);
                    bsAppv.N = refer.N;
                    bsAppv.E = refer.E;
                    bsAppv.Z = refer.Z;
                }
            }
        }

        /// <summary>
        /// Collects the union of both cycles' public points and the union of both cycles' station
        /// names. A base observation with no (point, station) match in the current cycle has its
        /// point recorded in removema. The observation itself is deleted only when that point is a
        /// station or a public point. The current cycle is then checked against the pruned base
        /// list in the same way.
        /// </summary>
        [Description("查找有哪些点（公共点、测站点）是基准周期测到的，而当前周期没测到的，去除。目的是尽可能保持网形一致")]
        private List<string> RemoveDefectPoints(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage)
        {
            List<string> unStablePoints = new List<string>();
            var baseGongPoints = GetPublicPoints(baseCycPackage.CycDatas);
            var thisGongPoints = GetPublicPoints(thisCycPackage.CycDatas);

            foreach (var p in baseGongPoints)
            {
                if (!unStablePoints.Contains(p))
                    unStablePoints.Add(p);
            }
            foreach (var p in thisGongPoints)
            {
                if (!unStablePoints.Contains(p))
                    unStablePoints.Add(p);
            }

            var baseStations = baseCycPackage.CycDatas.Select(t => t.StationName).Distinct().ToList();
            foreach (var sts in thisCycPackage.CycDatas.Select(t => t.StationName).Distinct())
            {
                if (!baseStations.Contains(sts))
                    baseStations.Add(sts);
            }


            List<string> removema = new List<string>();
            // The index does not advance after a Remove, so the element that shifts into position
            // i is examined next.
            for (int i = 0; i < baseCycPackage.CycDatas.Count;)
            {
                var bsData = baseCycPackage.CycDatas[i];
                bool isContain = false;
                for (int j = 0; j < thisCycPackage.CycDatas.Count; j++)
                {
                    var thisData = thisCycPackage.CycDatas[j];
                    if (bsData.POINT_NAME == thisData.POINT_NAME && bsData.StationName == thisData.StationName)
                    {
                        isContain = true;
                        break;
                    }
                }
                // Example: base has S1→P5 and the current cycle does not. If P5 is seen only from
                // S1 and is no station, P5 is recorded but its observation stays. If S2 also sees
                // P5, the observation is removed.
                if (!isContain)
                {
                    if (!removema.Contains(bsData.POINT_NAME))
                        removema.Add(bsData.POINT_NAME);
                    if (baseStations.Contains(bsData.POINT_NAME) || unStablePoints.Contains(bsData.POINT_NAME))
                    {
                        baseCycPackage.CycDatas.Remove(bsData);
                        continue;
                    }
                }
                i++;
            }

            // Only base observations with no match were removed above, so this pass finds the same
            // matches it would have found before pruning.
            for (int i = 0; i < thisCycPackage.CycDatas.Count;)
            {
                var thisData = thisCycPackage.CycDatas[i];
                bool isContain = false;
                for (int j = 0; j < baseCycPackage.CycDatas.Count; j++)
                {
                    var bsData = baseCycPackage.CycDatas[j];
                    if (bsData.POINT_NAME == thisData.POINT_NAME && bsData.StationName == thisData.StationName)
                    {
                        isContain = true;
                        break;
                    }
                }
                if (!isContain)
                {
                    if (!removema.Contains(thisData.POINT_NAME))
                        removema.Add(thisData.POINT_NAME);
                    if (baseStations.Contains(thisData.POINT_NAME) || unStablePoints.Contains(thisData.POINT_NAME))
                    {
                        thisCycPackage.CycDatas.Remove(thisData);
                        continue;
                    }
                }
                i++;
            }

            return removema;
        }

        /// <summary>
        /// Works station by station. Non-suspected control points seen at the station come first,
        /// then non-suspected points in ascending HorizontalMovement until the list holds
        /// CpCountPerSt; if control points already fill it, none are added. When a station ends
        /// with fewer than 4 and there are several stations, one extra point may be added to widen
        /// the spread. Lists are merged without duplicates, and the exclusion list is consulted
        /// only for that extra point.
        /// </summary>
        public List<string> FindRelativeStablePoints(IEnumerable<BasePointDvd> pointDvds, IEnumerable<string> cpNames,
            IEnumerable<string> publicPoints, IEnumerable<string> knownUnStablePoints, IEnumerable<ICoordinatePoint> referBaseCoords)
        {
            List<string> qsps = new List<string>(16);
            List<string> CannotSetAsCpPoints = new List<string>();
            CannotSetAsCpPoints.AddRange(publicPoints);
            CannotSetAsCpPoints.AddRange(knownUnStablePoints);
            var stDatas = pointDvds.GroupBy(t => t.StationName).ToList();

            foreach (var stDgs in stDatas)
            {
                List<string> qspStd = new List<string>(10);
                qspStd.AddRange(stDgs.Where(t => !t.IsSuspectedMove && cpNames.Contains(t.POINT_NAME)).Select(t => t.POINT_NAME).Distinct());

                // The loop stops at the first point that would exceed the cap, because the
                // candidates are sorted and later ones move more.
                foreach (var p in stDgs.Where(t => !t.IsSuspectedMove).OrderBy(t => t.HorizontalMovement))
                {
                    if (qspStd.Contains(p.POINT_NAME))
                        continue;

                    else if (qspStd.Count < CpCountPerSt)
                        qspStd.Add(p.POINT_NAME);
                    else
                        break;
                }

                // The station spread is measured over the reference coordinates of every point
                // observed at the station that has one, not just the selected points.
                var qspPoints = GetRefPoints(referBaseCoords, stDgs.Select(t => t.POINT_NAME));
                var dispersion = GetDispersion(qspPoints);
                if (qspStd.Count < 4 && stDatas.Count > 1)
                {
                    AddExtralPointToSetDispersionOk(referBaseCoords, qspStd, CannotSetAsCpPoints, stDgs, dispersion);
                }



                foreach (var pn in qspStd)
                {
                    if (!qsps.Contains(pn))
                        qsps.Add(pn);
                }
            }

            return qsps;
        }

        /// <summary>
        /// The alarm level is 0.5 × the station spread. If the chosen points already spread wider
        /// than that, nothing is added. Otherwise non-suspected candidates are tried in ascending
        /// |HorizontalMovement|, skipping chosen, excluded and unreferenced points, and those with
        /// |dSd| &lt; 1 while |HarDiff × 3600| &gt; 1. The first candidate that lifts the spread to
        /// the alarm level is added; if none does, the one giving the widest spread is added.
        /// </summary>
        private static void AddExtralPointToSetDispersionOk(IEnumerable<ICoordinatePoint> referBaseCoords, List<string> stablePoints, List<string> CannotSetAsCpPoints, IEnumerable<BasePointDvd> stDatas, double stPointAcc)
        {
            List<ICoordinatePoint> qspPointDeltaRefers = GetRefPoints(referBaseCoords, stablePoints);
            var serialDis = GetDispersion(qspPointDeltaRefers);
            const double adjustedDesign = 0.5;
            double alaramDis = adjustedDesign * stPointAcc;

            const double hardOutlierThreshold = 1.0;

            // Example: a station spread of 10 gives an alarm of 5. A current spread of 3.2
            // continues; candidate A reaching 4.1 is remembered, and candidate B reaching 5.6 is
            // added at once.
            if (serialDis > alaramDis)
                return;

            string pn = null;
            // Starting at double.MinValue makes the first eligible candidate the fallback, so at
            // most one point is ever added per call.
            double loopMinDis = double.MinValue;
            foreach (var dataStd in stDatas.Where(t => !t.IsSuspectedMove).OrderBy(t => Math.Abs(t.HorizontalMovement)))
            {
                if (stablePoints.Contains(dataStd.POINT_NAME) || CannotSetAsCpPoints.Contains(dataStd.POINT_NAME))
                    continue;

                var refer = referBaseCoords.FirstOrDefault(t => t.POINT_NAME == dataStd.POINT_NAME);
                if (refer == null)
                    continue;
                if (Math.Abs(dataStd.dSd) < hardOutlierThreshold && Math.Abs(dataStd.HarDiff * 3600) > hardOutlierThreshold)
                    continue;
                List<ICoordinatePoint> qspPointDeltaRefers1 = new List<ICoordinatePoint>(qspPointDeltaRefers.Count + 2);
                qspPointDeltaRefers1.AddRange(qspPointDeltaRefers);
                qspPointDeltaRefers1.Add(refer);
                serialDis = GetDispersion(qspPointDeltaRefers1);
                if (serialDis >= alaramDis)
                {
                    stablePoints.Add(dataStd.POINT_NAME);
                    return;
                }
                if (serialDis > loopMinDis)
                {
                    loopMinDis = serialDis;
                    pn = dataStd.POINT_NAME;
                }
            }
            if (!string.IsNullOrEmpty(pn))
                stablePoints.Add(pn);
        }

        /// <summary>
        /// Returns reference coordinates in the order of the given names; names without a reference
        /// coordinate are skipped.
        /// </summary>
        private static List<ICoordinatePoint> GetRefPoints(IEnumerable<ICoordinatePoint> referBaseCoords, IEnumerable<string> points)
        {
            List<ICoordinatePoint> refPoints = new List<ICoordinatePoint>();
            foreach (var stp in points)
            {
                var refer = referBaseCoords.FirstOrDefault(t => t.POINT_NAME == stp);
                if (refer != null)
                    refPoints.Add(refer);
            }
            return refPoints;
        }

        /// <summary>
        /// Passes the N and E sequences to BaseAdjustor.GetPointAcc; the input is enumerated once
        /// for each sequence.
        /// </summary>
        private static double GetDispersion(IEnumerable<ICoordinatePoint> stablePoints)
        {
            return BaseAdjustor.GetPointAcc(stablePoints.Select(t => t.N), stablePoints.Select(t => t.E));
        }


        /// <summary>
        /// A point is public when at least one observation of it comes from a different station.
        /// Names are kept in order of first appearance, without duplicates.
        /// </summary>
        [Description("获取公共点")]
        private List<string> GetPublicPoints(IEnumerable<IAdjData> datas)
        {
            List<string> result = new List<string>(30);
            foreach (var item in datas)
            {
                if (datas.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME && t.StationName != item.StationName) != null)
                {
                    if (!result.Contains(item.POINT_NAME))
                        result.Add(item.POINT_NAME);
                }
            }
            return result;
        }


        #endregion
        #region 秩亏平差判断粗差选权迭代
        /// <summary>
        /// 秩亏平差
        /// </summary>
        public QuasiSteadyResult RankDeficitAdjust(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage)
        {
            // Deferred query over the base list: it reads whatever the list holds when enumerated,
            // not what it holds at this line.
            IEnumerable<BaseApproximateValue> freePoints = baseCycPackage.CycApproValues.Where(p => p.IsControlPoint);

            // Replacing list entries with clones makes the flag clearing and adjustment below
            // write to the clones rather than to the objects the caller passed in.
            for (int i = 0; i < baseCycPackage.CycApproValues.Count; i++)
                baseCycPackage.CycApproValues[i] = baseCycPackage.CycApproValues[i].Clone();
            for (int i = 0; i < thisCycPackage.CycApproValues.Count; i++)
                thisCycPackage.CycApproValues[i] = thisCycPackage.CycApproValues[i].Clone();

            RemovePoint(baseCycPackage, thisCycPackage);

            var sorter = new CTraverseSorter();
            // Observations are ordered by point name, and only twoDCoordDiffConstrain constraints
            // are passed on.
            var baseTra = sorter.GetTraverseDatas(baseCycPackage.CycDatas.OrderBy(t => t.POINT_NAME), freePoints, baseCycPackage.StPrecisions, baseCycPackage.AppendConstrains.Where(t => t is twoDCoordDiffConstrain).Select(t => t as twoDCoordDiffConstrain), baseCycPackage.CenteringCorrections);
            var thisTra = sorter.GetTraverseDatas(thisCycPackage.CycDatas.OrderBy(t => t.POINT_NAME), freePoints, thisCycPackage.StPrecisions, thisCycPackage.AppendConstrains.Where(t => t is twoDCoordDiffConstrain).Select(t => t as twoDCoordDiffConstrain), thisCycPackage.CenteringCorrections);

            // Clearing every control flag leaves the rank-deficit adjustment without fixed points.
            baseCycPackage.CycApproValues.ForEach((t) => t.IsControlPoint = false);
            thisCycPackage.CycApproValues.ForEach((t) => t.IsControlPoint = false);

            BaseAdjustor baseAdjustor = new BaseAdjustor(CalParam);
            var baseRsult = baseAdjustor.RankDeficitNEZIndirectAdjuste(baseCycPackage, baseTra);
            if (!baseRsult.IsSuccess)
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = baseRsult.InnerException };
            var thisRsult = baseAdjustor.RankDeficitNEZIndirectAdjuste(thisCycPackage, thisTra);
            if (!thisRsult.IsSuccess)
                return new QuasiSteadyResult() { IsAvaliable = false, InnerException = thisRsult.InnerException };
            // The stability result is only logged; it is not stored in the returned
            // QuasiSteadyResult.
            var unStablePoints = IsEntiretyStable(baseRsult.ApproximateValues, thisRsult.ApproximateValues, baseRsult.WokingMatrixs, thisRsult.WokingMatrixs);
            this.AdjustLogMsgEvent?.Invoke("不稳定定点：" + string.Join(",", unStablePoints), this);

            QuasiSteadyResult qsResult = new QuasiSteadyResult() { IsAvaliable = true };
            qsResult.BaseCycResult = baseRsult;
            qsResult.ThisCycResult = thisRsult;

            return qsResult;
        }

        /// <summary>
        /// Pools the two variance factors as (VPV_base + VPV_this) / (F_base + F_this). The data
        /// are treated as 3D unless some base value has IndexOfZ == -1. The global statistic on the
        /// coordinate differences of common points is tested against an F quantile. If it passes,
        /// an empty list is returned. Otherwise points are moved out one at a time, and the moved
        /// points are returned; the caller logs them as unstable.
        /// </summary>
        private List<string> IsEntiretyStable(IEnumerable<BaseApproximateValue> bsApps, IEnumerable<BaseApproximateValue> thApps, WokingMatrixs bsMatrixs, WokingMatrixs thMatrixs)
        {
            //计算总的f和V'PV
            int Total_F = bsMatrixs.F + thMatrixs.F;
            double Total_VPV = (bsMatrixs.VPV + thMatrixs.VPV) / Total_F;
            #region 判断2d还是3d
            int dim = (bsApps.FirstOrDefault(t => t.IndexOfZ == -1) == null) ? 3 : 2;
            #endregion
            #region 选取所有期计算的共同点
            // Common points follow the base order, and that order fixes each point's row block in
            // Qdx_t and L_d.
            List<string> commonPointNames = new List<string>(bsApps.Count());
            foreach (var bs in bsApps)
            {
                if (thApps.FirstOrDefault(t => t.POINT_NAME == bs.POINT_NAME) == null)
                    continue;
                if (!commonPointNames.Contains(bs.POINT_NAME))
                    commonPointNames.Add(bs.POINT_NAME);
            }
            #endregion
            #region 计算两期较差的协因数阵Qdx及较差向量
            // Each point's block is the sum of its dim × dim cofactor blocks from both cycles'
            // Qxx; cross-point terms are not filled, so Qdx_t is block diagonal.
            MathNet.Numerics.LinearAlgebra.Matrix<double> Qdx_t = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(dim * commonPointNames.Count, dim * commonPointNames.Count);
            MathNet.Numerics.LinearAlgebra.Matrix<double> L_d = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Sparse(dim * commonPointNames.Count, 1);
            for (int index = 0; index < commonPointNames.Count; index++)
            {
                string pnames = commonPointNames[index];
                int curIndex = index * dim;
                var bsApp = bsApps.FirstOrDefault(t => t.POINT_NAME == pnames);
                var thApp = thApps.FirstOrDefault(t => t.POINT_NAME == pnames);
                Qdx_t[curIndex, curIndex] = bsMatrixs.Qxx[bsApp.IndexOfX, bsApp.IndexOfX] + thMatrixs.Qxx[thApp.IndexOfX, thApp.IndexOfX];
                Qdx_t[curIndex + 1, curIndex + 1] = bsMatrixs.Qxx[bsApp.IndexOfY, bsApp.IndexOfY] + thMatrixs.Qxx[thApp.IndexOfY, thApp.IndexOfY];
                Qdx_t[curIndex, curIndex + 1] = bsMatrixs.Qxx[bsApp.IndexOfX, bsApp.IndexOfY] + thMatrixs.Qxx[thApp.IndexOfX, thApp.IndexOfY];
                Qdx_t[curIndex + 1, curIndex] = bsMatrixs.Qxx[bsApp.IndexOfY, bsApp.IndexOfX] + thMatrixs.Qxx[thApp.IndexOfY, thApp.IndexOfX];
                if (dim == 3)
                {
                    Qdx_t[curIndex + 2, curIndex + 2] = bsMatrixs.Qxx[bsApp.IndexOfZ, bsApp.IndexOfZ] + thMatrixs.Qxx[thApp.IndexOfZ, thApp.IndexOfZ];

                    Qdx_t[curIndex, curIndex + 2] = bsMatrixs.Qxx[bsApp.IndexOfX, bsApp.IndexOfZ] + thMatrixs.Qxx[thApp.IndexOfX, thApp.IndexOfZ];
                    Qdx_t[curIndex + 2, curIndex] = bsMatrixs.Qxx[bsApp.IndexOfZ, bsApp.IndexOfX] + thMatrixs.Qxx[thApp.IndexOfZ, thApp.IndexOfX];

                    Qdx_t[curIndex + 1, curIndex + 2] = bsMatrixs.Qxx[bsApp.IndexOfY, bsApp.IndexOfZ] + thMatrixs.Qxx[thApp.IndexOfY, thApp.IndexOfZ];
                    Qdx_t[curIndex + 2, curIndex + 1] = bsMatrixs.Qxx[bsApp.IndexOfZ, bsApp.IndexOfY] + thMatrixs.Qxx[thApp.IndexOfZ, thApp.IndexOfY];
                }
                L_d[curIndex, 0] = (thApp.N - bsApp.N) * 1000;
                L_d[curIndex + 1, 0] = (thApp.E - bsApp.E) * 1000;
                if (dim == 3)
                    L_d[curIndex + 2, 0] = (thApp.Z - bsApp.Z) * 1000;
            }
            #endregion
            // A pseudo-inverse is used because the free-network cofactor matrix can be singular;
            // rank serves as the numerator degrees of freedom.
            var Qdx_tPs = Qdx_t.PseudoInverse();//Qdx_t的伪逆
            int rank = Qdx_t.Rank();
            //计算出Td值和假设检验的F值
            double td = (L_d.Transpose() * Qdx_tPs * L_d)[0, 0] / rank / Total_VPV;
            // One significance level is used for both the global test and every group test in the
            // loop below.
            double alpha = 0.31;
            double lookTableValue = FisherSnedecor.InvCDF(rank, Total_F, 1 - alpha);
            List<string> RemoveingPoint = new List<string>();
            if (td < lookTableValue)
            {
                return RemoveingPoint;
            }
            else
            {
                List<string> commonTempPointNames = new List<string>(commonPointNames);
                List<string> stableNames = new List<string>();
                // Each round tries every remaining point. The remaining points minus the candidate
                // go in as the tested block (the Stables parameter), and the points already moved
                // plus the candidate go in as the eliminated block. The candidate with the largest
                // dXmPdXm is moved, and the loop ends when the rest pass the group test.
                while (commonTempPointNames.Count > 0)
                {
                    bool isStable = false;
                    Dictionary<string, double> dic = new Dictionary<string, double>(commonTempPointNames.Count);
                    for (int index = 0; index < commonTempPointNames.Count; index++)
                    {
                        string pnames = commonTempPointNames[index];
                        //得到判断块
                        List<string> ulstalesNames = new List<string>(commonTempPointNames);
                        ulstalesNames.Remove(commonTempPointNames[index]);
                        //超参数赋值  pns==commonPointNames，Pdx==Qdx_tPs，dx==L_d，
                        List<string> lstalesNames = new List<string>(stableNames);
                        lstalesNames.Add(commonTempPointNames[index]);
                        double dXmPdXm;
                        //是否是稳定
                        isStable = IsGroupStable(ulstalesNames, lstalesNames, commonPointNames, Qdx_tPs, L_d, dim, Total_VPV, Total_F, alpha, out dXmPdXm);
                        dic.Add(pnames, dXmPdXm);
                    }
                    //没有跳出，需要选出一个点，点的选取方案应是：（d_x-m)'P_x(d_x-m)最大
                    double max = double.MinValue;
                    string removePoint = string.Empty;
                    foreach (var item in dic)
                    {
                        // The strict > keeps the first point when values tie.
                        if (item.Value > max)
                        {
                            max = item.Value;
                            removePoint = item.Key;
                        }
                    }
                    commonTempPointNames.Remove(removePoint);
                    stableNames.Add(removePoint);
                    if (IsGroupStable(commonTempPointNames, stableNames, commonPointNames, Qdx_tPs, L_d, dim, Total_VPV, Total_F, alpha, out double xxx))
                        break;
                }//while循环
                return stableNames;
            }
        }
        /// <summary>
        /// Splits the weight matrix and difference vector by point name into block 1 (unStables)
        /// and block 2 (Stables). It computes dXm = d1 + P1⁻¹·P21·d2 and the reduced weight of
        /// block 2 as P2 − P12·P1⁻¹·P21. The test value d2'·(reduced)·d2 / rank(P2) / Usq is
        /// compared with the F quantile at (rank, f, 1 − a); the group passes when the value is
        /// below the quantile.
        /// </summary>
        private static bool IsGroupStable(List<string> Stables, List<string> unStables, 
            List<string> pns, Matrix<double> Pdx, Matrix<double> dx, 
            int dm, double Usq, int f, double a, out double dXmPdXm)
        {
            Matrix<double> P1xx = Matrix<double>.Build.Sparse(unStables.Count * dm, unStables.Count * dm);
            Matrix<double> P2xx = Matrix<double>.Build.Sparse(Stables.Count * dm, Stables.Count * dm);
            Matrix<double> P12 = Matrix<double>.Build.Sparse(P2xx.RowCount, P1xx.ColumnCount);
            Matrix<double> P21 = Matrix<double>.Build.Sparse(P1xx.RowCount, P2xx.ColumnCount);
            Matrix<double> d2xm = Matrix<double>.Build.Sparse(P2xx.ColumnCount, 1);
            Matrix<double> d1xm = Matrix<double>.Build.Sparse(P1xx.ColumnCount, 1);
            // P1xx and P2xx receive only each point's own dm × dm block, while P12 and P21 take
            // the entries for every pair across the two groups; k gives the point's row block in
            // Pdx.
            for (int i = 0; i < dm; i++)
            {
                for (int j = 0; j < dm; j++)
                {
                    for (int m = 0; m < unStables.Count; m++)
                    {
                        int k = pns.IndexOf(unStables[m]);
                        P1xx[dm * m + i, dm * m + j] = Pdx[dm * k + i, dm * k + j];
                        d1xm[dm * m + i, 0] = dx[dm * k + i, 0];
                    }
                    for (int m = 0; m < Stables.Count; m++)
                    {
                        int k = pns.IndexOf(Stables[m]);
                        P2xx[dm * m + i, dm * m + j] = Pdx[dm * k + i, dm * k + j];
                        d2xm[dm * m + i, 0] = dx[dm * k + i, 0];
                    }
                    for (int m = 0; m < Stables.Count; m++)
                    {
                        int k1 = pns.IndexOf(Stables[m]) * dm + i;
                        for (int n = 0; n < unStables.Count; n++)
                        {
                            int k2 = pns.IndexOf(unStables[n]) * dm + j;
                            P12[m * dm + i, n * dm + j] = Pdx[k1, k2];
                        }
                    }
                    for (int m = 0; m < unStables.Count; m++)
                    {
                        int k1 = pns.IndexOf(unStables[m]) * dm + i;
                        for (int n = 0; n < Stables.Count; n++)
                        {
                            int k2 = pns.IndexOf(Stables[n]) * dm + j;
                            P21[m * dm + i, n * dm + j] = Pdx[k1, k2];
                        }
                    }
                }
            }
            // P1xx must be invertible; it holds at least one point's block in every call made
            // here.
            var P1xxInver = P1xx.Inverse();
            var dXm = d1xm + P1xxInver * P21 * d2xm;
            var sigmaP = P2xx - P12 * P1xxInver * P21;
            int rank = P2xx.Rank();
            double sigma = (d2xm.Transpose() * sigmaP * d2xm)[0, 0] / rank;
            // Weighted size of the block-1 shift; IsEntiretyStable uses it to choose which point
            // to move.
            dXmPdXm = (dXm.Transpose() * P1xx * dXm)[0, 0];
            double F_Test = sigma / Usq;
            double flimit = MathNet.Numerics.Distributions.FisherSnedecor.InvCDF(rank, f, 1 - a);
            if (F_Test < flimit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each package is first pruned on its own. Then only observations with the same station
        /// and point in the other package are kept, base against current and then current against
        /// the pruned base, so the two lists end up holding matching pairs.
        /// </summary>
        private static void RemovePoint(OneCycDataPackage baseCycPackage, OneCycDataPackage thisCycPackage)
        {
            RemovePoint(baseCycPackage);
            RemovePoint(thisCycPackage);

            for (int i = 0; i < baseCycPackage.CycDatas.Count;)
            {
                var data = baseCycPackage.CycDatas[i];
                bool isContain = thisCycPackage.CycDatas.FirstOrDefault(p => p.StationName == data.StationName && p.POINT_NAME == data.POINT_NAME) != null;
                if (isContain)
                    i++;
                else
                    baseCycPackage.CycDatas.RemoveAt(i);
            }
            for (int i = 0; i < thisCycPackage.CycDatas.Count;)
            {
                var data = thisCycPackage.CycDatas[i];
                bool isContain = baseCycPackage.CycDatas.FirstOrDefault(p => p.StationName == data.StationName && p.POINT_NAME == data.POINT_NAME) != null;
                if (isContain)
                    i++;
                else
                    thisCycPackage.CycDatas.RemoveAt(i);
            }
        }

        /// <summary>
        /// An observation is removed only when its point is not a control point, is not itself a
        /// station, and is not seen from another station. A point tied to another by a centering
        /// correction or a constraint is also kept when that other point is a station or is seen
        /// from another station. The index advances only when an entry is kept.
        /// </summary>
        private static void RemovePoint(OneCycDataPackage baseCycPackage)
        {
            for (int i = 0; i < baseCycPackage.CycDatas.Count;)
            {
                var data = baseCycPackage.CycDatas[i];
                //控制点，保留
                bool isControl = baseCycPackage.CycApproValues.FirstOrDefault(appV => appV.IsControlPoint && appV.POINT_NAME == data.POINT_NAME) != null;
                if (isControl)
                {
                    i++;
                    continue;
                }
                //该点自己做测站，保留
                bool isStation = baseCycPackage.CycDatas.FirstOrDefault(p => p.StationName == data.POINT_NAME) != null;
                if (isStation)
                {
                    i++;
                    continue;
                }
                //其他测站也测到该点，保留
                bool isShared = baseCycPackage.CycDatas.FirstOrDefault(p => p.POINT_NAME == data.POINT_NAME && p.StationName != data.StationName) != null;
                if (isShared)
                {
                    i++;
                    continue;
                }

                //归心改正关联的点
                var centralCorr = baseCycPackage.CenteringCorrections.FirstOrDefault(t => t.POINT_NAME == data.POINT_NAME);
                if (centralCorr != null)
                {
                    //关联点自己做测站，保留
                    bool targetIsStation = baseCycPackage.CycDatas.FirstOrDefault(p => p.StationName == centralCorr.ToTarget) != null;
                    if (targetIsStation)
                    {
                        i++;
                        continue;
                    }
                    //关联点被其他测站测到，保留
                    bool targetIsShared = baseCycPackage.CycDatas.FirstOrDefault(p => p.POINT_NAME == centralCorr.ToTarget && p.StationName != data.StationName) != null;
                    if (targetIsShared)
                    {
                        i++;
                        continue;
                    }
                }

                //附加约束关联的点
                var constrain = baseCycPackage.AppendConstrains.FirstOrDefault(t => t.P1.POINT_NAME == data.POINT_NAME || t.P2.POINT_NAME == data.POINT_NAME);
                if (constrain != null)
                {
                    //约束点自己做测站，保留
                    bool constrainIsStation = baseCycPackage.CycDatas.FirstOrDefault(p => p.StationName == constrain.P1.POINT_NAME || p.StationName == constrain.P2.POINT_NAME) != null;
                    if (constrainIsStation)
                    {
                        i++;
                        continue;
                    }
                    //约束点被其他测站测到，保留
                    bool constrainIsShared = baseCycPackage.CycDatas.FirstOrDefault(p => (p.POINT_NAME == constrain.P1.POINT_NAME || p.POINT_NAME == constrain.P2.POINT_NAME) && p.StationName != data.StationName) != null;
                    if (constrainIsShared)
                    {
                        i++;
                        continue;
                    }
                }

                // Not advancing i lets the next observation, shifted into position i, be examined.
                baseCycPackage.CycDatas.RemoveAt(i);
            }
        }
        #endregion
    }
}

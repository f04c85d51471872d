/*
 * Computes one cycle of a quasi-stable network adjustment and turns it into per-point result
 * records with coordinates, this-cycle variations and accumulated variations. The base cycle, or
 * cycle 1, gets an ordinary adjustment. A later cycle is split into station groups taken from last
 * cycle's data. In each group, gaps in last cycle's raw observations are first patched from last
 * cycle's adjusted coordinates. Reference coordinates are then set from last, base or starting
 * coordinates before the quasi-stable adjustment runs. Stations no group covered fall back to
 * last, base or freshly adjusted coordinates, and setAcVer builds the accumulated variations here
 * and again in ReCalAcVer.
 */
namespace TMOS_BLL.Model.MathMethod.Adjust
{
    using MathNet.Numerics.Statistics;
    using QuariLor;
    using QuariLor.TraverseNet.Adjust;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using TMOS_DAL.MODEL;
    using static TMOS_BLL.Model.MathMethod.Adjust.AdjustCalHelper;

    /// <summary>
    /// Most helpers assign directly to the CulCyc and Cyc records held in the AdjustInput lists
    /// they receive, so the order of the calls below matters.
    /// </summary>
    public class TMOSQuasiSteadyAdjustorSigma : TMOSQuasiSteadyAdjustor
    {
        #region 
        /// <summary>
        /// Only the first record of UnAdjustCycData decides whether this is the base cycle, so the
        /// list must not be empty. The non-base path reports success even when some groups fail,
        /// because the fallback loop below fills in the stations of failed groups.
        /// </summary>
        protected override CommonExecuteResult<TMOSQuasiSteadyPackage> quasiSteadyAdjustOneCycData(
            AdjustInput thisCycConnInput,
            StringBuilder logger)
        {
            // Collects results from every successful group and every fallback station; the
            // base-cycle branch returns its own package instead.
            TMOSQuasiSteadyPackage package = new TMOSQuasiSteadyPackage(thisCycConnInput);
            if (thisCycConnInput.UnAdjustCycData[0].CYC == thisCycConnInput.BaseCyc ||
                thisCycConnInput.UnAdjustCycData[0].CYC == 1) // 当前为基准周期先普通平差计算
            {
                return adjustCycWhileCurrentIsBaseCyc_(thisCycConnInput, logger);
            }
            else
            {
                // Groups are built from last cycle's raw observations, centering corrections and
                // extra constraints, so a station measured only in this cycle falls in no group
                // and is handled by the fallback loop.
                List<List<CulCyc>> groups = AutoSplitStAdjustor.SplitStationDatas(thisCycConnInput.LastCycData.UnAdjustCycData,
                                                                                  thisCycConnInput.LastCycData.CenteringCorrs,
                                                                                  thisCycConnInput.LastCycData.AppendConstrains);
                // Station ids whose group adjusted successfully; the fallback loop skips them.
                List<long> joinedStations = new List<long>();
                foreach (List<CulCyc> group in groups)
                {
                    var stationIds = group.Select(t => t.StationId).Distinct();
                    // Restricts the input to this group's stations, so each group is checked and
                    // adjusted on its own.
                    AdjustInput splitInput = AdjustInput.SplitAjustInput(stationIds, thisCycConnInput);
                    // 检测上周期原始数据是否缺失起算数据
                    CheckLstCycOrgldMssingPoint(splitInput, logger);
                    // A group whose calculation fails does not count as joined, so the fallback
                    // loop below picks up its stations.
                    CommonExecuteResult<TMOSQuasiSteadyPackage> result = CalCoordAndSetVer(splitInput, logger);
                    if (result.IsSuccess)
                    {
                        joinedStations.AddRange(stationIds);
                        package.Results.AddRange(result.Content.Results);
                        package.TotalAdjResultPackages.AddRange(result.Content.TotalAdjResultPackages);
                    }
                }

                // Each current-cycle station outside a successful group gets its result by one of
                // three routes, tried in order: last cycle's adjusted coordinates, then a
                // standalone ordinary adjustment when the base cycle never had the station, then
                // the base cycle's coordinates.
                foreach (var stGroup in thisCycConnInput.UnAdjustCycData.GroupBy(t => t.StationId))
                {
                    if (joinedStations.Contains(stGroup.Key))
                    {
                        continue;
                    }

                    // Logged for every station that was not joined, including stations whose group
                    // calculation failed.
                    string info = $"[警告]上一周期没有测站{stGroup.First().StationName}数据，本次量设置为0";
                    logger.AppendLine(info);

                    // A station with last-cycle adjusted coordinates carries those coordinates and
                    // their accumulated variations over unchanged.
                    if (thisCycConnInput.LastAjustCoords.Count(t => t.StationId == stGroup.Key) > 0)
                    {
                        package.Results.AddRange(AddResultByLastReferCoord(thisCycConnInput, stGroup));
                        continue;
                    }
                    else if (thisCycConnInput.BaseAjustCoords.Count(t => t.StationId == stGroup.Key) == 0)
                    {
                        // Neither last nor base coordinates exist for this station, so it is
                        // adjusted alone as if this were the base cycle; if that fails, its points
                        // are left out of the results.
                        var splitInput = AdjustInput.SplitAjustInput(stGroup, thisCycConnInput);
                        var coordPack = adjustCycWhileCurrentIsBaseCyc(splitInput, logger);
                        if (coordPack.IsSuccess)
                        {
                            package.Results.AddRange(coordPack.Content);
                        }
                        continue;
                    }

                    // The station is known only from the base cycle: each point takes base
                    // coordinates where they exist, and the base cycle's raw record at the same
                    // station sets its accumulated observation variations.
                    foreach (var thp in stGroup)
                    {
                        // Matched by PointId only, so a point seen from several stations gets the
                        // same base coordinates in each record.
                        var ba = thisCycConnInput.BaseAjustCoords.FirstOrDefault(t => t.PointId == thp.PointId);
                        if (ba != null)
                        {
                            thp.N_NoProjection = ba.N_NoProjection;
                            thp.E_NoProjection = ba.E_NoProjection;
                            thp.Z_NoProjection = ba.Z_NoProjection;

                            thp.N = ba.N;
                            thp.E = ba.E;
                            thp.Z = ba.Z;
                        }

                        var bp = thisCycConnInput.BaseCycData.UnAdjustCycData.FirstOrDefault(t => t.PointId == thp.PointId &&
                                                                                                  t.StationId == thp.StationId);
                        if (bp != null)
                        {
                            SetAcObsVer(thp, bp);
                        }

                        package.Results.Add(thp);
                    }
                }
            }

            return new CommonExecuteResult<TMOSQuasiSteadyPackage>()
            {
                IsSuccess = true,
                Content = package
            };
        }

        /// <summary>
        /// 检测上周期原始数据是否缺失起算数据
        /// </summary>
        /// <param name="input"></param>
        /// <param name="logger"></param>
        private void CheckLstCycOrgldMssingPoint(AdjustInput input, StringBuilder logger)
        {

            // Set only when a substitute point also had to be copied into last cycle's starting
            // points; it gates the recomputation at the end.
            bool findStPoint = false;

            // Per current-cycle station, a point missing from last cycle's raw data may be
            // replaced by a record built from last cycle's adjusted coordinate. This happens only
            // when the station's points seen in both cycles show the substitutes agree with them.
            foreach (var stGroup in input.UnAdjustCycData.GroupBy(t => t.StationId))
            {
                // Parallel lists: index i pairs a substitute built from last cycle's adjusted
                // coordinate with the current-cycle point it stands in for.
                List<CulCyc> missingCulCycs = new List<CulCyc>();
                List<CulCyc> missingInLastCycData = new List<CulCyc>();
                // Differences for points present in both cycles: the GetdHar direction difference
                // scaled by 3600 and the vertical-distance difference scaled by 1000, both taken
                // as current minus last.
                List<double> dHars = new List<double>();
                List<double> dVds = new List<double>();
                foreach (var thp in stGroup)
                {
                    var lsp = input.LastCycData.UnAdjustCycData.FirstOrDefault(t => t.StationId == thp.StationId && t.PointId == thp.PointId);
                    if (lsp != null)
                    {
                        dHars.Add(AngCoordCaculater.GetdHar(lsp.dAvgHar, thp.dAvgHar) * 3600);
                        dVds.Add((thp.AvgVD - lsp.AvgVD) * 1000);
                        continue;
                    }

                    // A point that is itself a station, or that another station observes this
                    // cycle, is never substituted.
                    bool findSt = input.StInfos.FirstOrDefault(t => t.PointId == thp.PointId) != null ||
                                   input.UnAdjustCycData.FirstOrDefault(t => t.PointId == thp.PointId && t.StationId != thp.StationId) != null;
                    if (findSt)
                    {
                        continue;
                    }

                    logger.AppendLine("上周期沒有" + thp.POINT_NAME + "点原始数据");
                    // The substitute comes from last cycle's adjusted result for the same station
                    // and point; without one the point stays missing.
                    Cyc lastCoord = input.LastAjustCoords.FirstOrDefault(t => t.StationId == thp.StationId && t.PointId == thp.PointId);
                    if (lastCoord == null)
                    {
                        continue;
                    }

                    var tp = new CulCyc(lastCoord);
                    missingCulCycs.Add(tp);
                    missingInLastCycData.Add(thp);
                }

                List<CulCyc> goodInJoinCycs = new List<CulCyc>(missingCulCycs.Count);

                // Average throws on an empty list, so a station with no point that was also in
                // last cycle's raw data is skipped.
                if (dHars.Count == 0)
                {
                    continue;
                }
                var dHarAverage = dHars.Average();
                var avgdVd = dVds.Average();
                // 求第一次方差
                var dHarVari = ArrayStatistics.Variance(dHars.ToArray());
                // MathNet's ArrayStatistics.Variance is the sample variance and yields NaN for a
                // single value. With only one common point, every comparison against it is false
                // and no candidate is rejected.
                var dVdVari = ArrayStatistics.Variance(dVds.ToArray());

                // The rejection thresholds are three times the variance of the differences, not
                // three times the standard deviation.
                var dHarVari3 = 3 * dHarVari;
                var dVdVari3 = 3 * dVdVari;
                for (int i = 0; i < missingCulCycs.Count; i++)
                {
                    var culCycOfJoin = missingCulCycs[i];
                    var culCycOfLastCyc = missingInLastCycData[i];
                    // Same direction and vertical-distance differences as above, in the same order
                    // (current against substitute), so they can be compared with the averages.
                    var dHar = AngCoordCaculater.GetdHar(culCycOfJoin.dAvgHar, culCycOfLastCyc.dAvgHar) * 3600;
                    var dVd = (culCycOfLastCyc.AvgVD - culCycOfJoin.AvgVD) * 1000;
                    var dHarErrr = Math.Abs(dHar - dHarAverage);
                    var dVdErrr = Math.Abs(dVd - avgdVd);
                    // A candidate is rejected when its direction deviation exceeds both 2 and
                    // three variances, or its vertical deviation exceeds both DVdToAvgdVdLimit and
                    // three variances; && binds before ||. Example: average 1.0, variance 0.5,
                    // candidate 4.0 gives a deviation of 3.0, which is above 2 and above 1.5, so
                    // it is rejected.
                    if ((dHarErrr > 2 && dHarErrr > dHarVari3) ||
                        dVdErrr > input.CalParam.DVdToAvgdVdLimit && dVdErrr > dVdVari3)
                    {
                        logger.AppendLine($"找到{culCycOfJoin.POINT_NAME}点第{culCycOfJoin.CYC}周期成果数据：");

                        logger.AppendLine($"    dHar - dHar均值 = {dHarErrr:F1} > 3 * {dHarVari:F1}");
                        logger.AppendLine($"     dVd - dVd均值  = {dVdErrr:F1} > 3 * {dVdVari:F1}");
                        logger.AppendLine("可能由本周期测站" + culCycOfJoin.StationName + "挪动引起，");
                        continue;
                    }

                    goodInJoinCycs.Add(culCycOfJoin);
                }

                // 大于一半时
                if (goodInJoinCycs.Count < 0.5 * missingCulCycs.Count)
                {
                    // Substitutes are used only if at least half the candidates pass. With 5
                    // candidates, 3 kept proceeds, but 2 kept (2 < 2.5) drops them all for this
                    // station. With no candidates, 0 < 0 is false and the loop below does nothing.
                    continue;
                }
                foreach (var cyc in goodInJoinCycs)
                {
                    // The substitute is appended to the split input's last-cycle raw data, so the
                    // later adjustment treats it as a last-cycle observation, and its name is
                    // recorded once among the unstable points.
                    input.LastCycData.UnAdjustCycData.Add(cyc);
                    if (!input.UnStablePoints.Contains(cyc.POINT_NAME))
                    {
                        input.UnStablePoints.Add(cyc.POINT_NAME);
                    }
                    logger.AppendLine($"找到{cyc.POINT_NAME}点第{cyc.CYC}周期成果数据代替原始数据");
                    // Last cycle also needs the point among its starting points; it is copied from
                    // this input's Csps when available.
                    if (input.LastCycData.Csps.GetPoint(cyc.POINT_NAME) == null)
                    {
                        var adjIniPoint = input.Csps.GetPoint(cyc.POINT_NAME);
                        if (adjIniPoint != null)
                        {
                            input.LastCycData.Csps.Add(adjIniPoint);

                            findStPoint = true;
                        }
                    }

                }
            }

            if (!findStPoint)
            {
                return;
            }
            // Recomputes zero directions, adjustment angles and HD/VD for all of last cycle's raw
            // data, which now includes the substitutes.
            ResetCulCyc(input.LastCycData.UnAdjustCycData, input.CalParam.UseZeroAngle);
        }

        /// <summary>
        ///  重算局部归零方向 、方向角、HD VD
        /// </summary>
        /// <param name="culCycs"></param>
        public static void ResetCulCyc(IEnumerable<CulCyc> culCycs, bool useZeroAngle)
        {
            // Per station, the record with the smallest dAvgZeroAng becomes the reference
            // direction; the comparison is strict, so on a tie the first record is kept.
            foreach (var stGroup in culCycs.GroupBy(t => t.StationId))
            {
                CulCyc refrence = null;
                var minZeroAngle = double.MaxValue;
                foreach (var cyc in stGroup)
                {
                    if (refrence == null || cyc.dAvgZeroAng < minZeroAngle)
                    {
                        refrence = cyc;
                        minZeroAngle = cyc.dAvgZeroAng;
                    }
                }

                if (refrence == null)
                {
                    continue;
                }

                // Every direction is re-expressed relative to the reference's dAvgHar and cast by
                // CastAzimuth, so the reference itself gets CastAzimuth(0). Overwriting
                // dAvgZeroAng inside the loop does no harm because only the reference's dAvgHar is
                // read.
                foreach (var cyc in stGroup)
                {
                    cyc.dAvgZeroAng = AngCoordCaculater.CastAzimuth((cyc.dAvgHar - refrence.dAvgHar));
                    // AdjustAngle is the direction handed to the adjustment; the flag chooses
                    // between the zero direction and the raw direction.
                    cyc.AdjustAngle = useZeroAngle ? cyc.dAvgZeroAng : cyc.dAvgHar;
                    // Both horizontal and vertical distance are derived from the averaged slope
                    // distance and vertical angle.
                    cyc.AvgHD = AngCoordCaculater.GetHD(cyc.dAvgSD, cyc.dAvgVar);
                    cyc.AvgVD = AngCoordCaculater.GetVD(cyc.dAvgSD, cyc.dAvgVar);
                }
            }
        }

        /// <summary>
        /// Fills a fallback station's points from last cycle's adjusted coordinates, matched by
        /// PointId alone, copying the no-projection accumulated variations and the rest through
        /// SetAcVer. Points with no match keep their current values but are still returned.
        /// </summary>
        private static List<CulCyc> AddResultByLastReferCoord(AdjustInput thisCycConnInput, IEnumerable<CulCyc> stGroup)
        {
            List<CulCyc> results = new List<CulCyc>(stGroup.Count());
            foreach (var thp in stGroup)
            {
                var lsp = thisCycConnInput.LastAjustCoords.FirstOrDefault(t => t.PointId == thp.PointId);
                if (lsp != null)
                {
                    thp.N_NoProjection = lsp.N_NoProjection;
                    thp.E_NoProjection = lsp.E_NoProjection;
                    thp.Z_NoProjection = lsp.Z_NoProjection;

                    thp.N = lsp.N;
                    thp.E = lsp.E;
                    thp.Z = lsp.Z;

                    thp.Ac_dN_NoProjection = lsp.Ac_dN_NoProjection;
                    thp.Ac_dE_NoProjection = lsp.Ac_dE_NoProjection;
                    thp.Ac_dZ_NoProjection = lsp.Ac_dZ_NoProjection;
                    thp.SetAcVer(lsp);
                }

                // Accumulated observation variations come from the base cycle's raw record at the
                // same station and point, when one exists.
                var bp = thisCycConnInput.BaseCycData.UnAdjustCycData.FirstOrDefault(t => t.PointId == thp.PointId &&
                                                                                          t.StationId == thp.StationId);
                if (bp != null)
                {
                    SetAcObsVer(thp, bp);
                }

                results.Add(thp);
            }
            return results;
        }

        #endregion

        /// <summary>
        /// Repeats the base-cycle test on the split input; otherwise reference coordinates are set
        /// first, and only then does Cal run the quasi-stable adjustment.
        /// </summary>
        private CommonExecuteResult<TMOSQuasiSteadyPackage> CalCoordAndSetVer(AdjustInput input, StringBuilder logger)
        {
            if (input.UnAdjustCycData[0].CYC == input.BaseCyc ||
                input.UnAdjustCycData[0].CYC == 1) // 当前为基准周期先普通平差计算
            {
                return adjustCycWhileCurrentIsBaseCyc_(input, logger);
            }
            else
            {
                SetThsQsReferCoordByLstCoord(input);
                return Cal(input, logger);
            }
        }

        #region 当前为基准周期
        /// <summary>
        /// Wraps the list returned by adjustCycWhileCurrentIsBaseCyc in a package, passing on its
        /// success flag and exception; the log line is written whether or not it succeeded.
        /// </summary>
        private CommonExecuteResult<TMOSQuasiSteadyPackage> adjustCycWhileCurrentIsBaseCyc_(
            AdjustInput input,
            StringBuilder logger)
        {
            CommonExecuteResult<TMOSQuasiSteadyPackage> result = new CommonExecuteResult<TMOSQuasiSteadyPackage>();
            TMOSQuasiSteadyPackage package = new TMOSQuasiSteadyPackage(input);
            result.Content = package;

            var tp = adjustCycWhileCurrentIsBaseCyc(input, logger);

            result.IsSuccess = tp.IsSuccess;
            result.InnerException = tp.InnerException;
            package.Results.AddRange(tp.Content);

            logger.AppendLine($"当前周期{input.UnAdjustCycData[0].CYC}为基准周期，使用普通平差计算");

            return result;
        }
        #endregion

        #region 设置参考点

        /// <summary>
        /// 根据上周期的结果数据坐标，设为起算数据的坐标
        /// </summary>
        /// <param name="input"></param>
        [Description("根据上周期的结果数据坐标，设为起算数据的坐标")]
        private void SetThsQsReferCoordByLstCoord(AdjustInput input)
        {
            // Reference source priority: last cycle's adjusted coordinates, then the base cycle's,
            // then records built from every starting point in Csps.
            if (input.LastAjustCoords.Count == 0)
            {
                risAdjustLogMsgEvent($"[警告] 上周期没有计算，参考坐标使用学习值或基准周期坐标");

                if (input.BaseAjustCoords.Count > 0)
                {
                    SetReferCoord(input.BaseAjustCoords, input.Csps, input.LastReferCoords);
                    return;
                }

                var all = input.Csps.Select(t => new CulCyc(t));
                SetReferCoord(all, input.Csps, input.LastReferCoords);
                return;
            }

            SetReferCoord(input.LastAjustCoords, input.Csps, input.LastReferCoords);
            return;
        }

        /// <summary>
        /// 设置参考坐标
        /// </summary>
        /// <param name="lastAdjustCoords"></param>
        /// <param name="csps"></param>
        /// <param name="existReferCoords"></param>
        private void SetReferCoord(IEnumerable<Cyc> lastAdjustCoords,
                                   List<IAdjIniPoint> csps,
                                   List<IQusasiSteadyReferCoord> existReferCoords)
        {
            // Adds a reference coordinate, built from no-projection values, for each point name
            // not yet in existReferCoords; existing entries keep their values unless the check
            // below replaces them.
            foreach (Cyc lastCoord in lastAdjustCoords)
            {
                var tmpReferCoord = existReferCoords.FirstOrDefault(t => t.POINT_NAME == lastCoord.POINT_NAME);
                if (tmpReferCoord == null)
                {
                    tmpReferCoord = new BaseQusasiSteadyReferCoord()
                    {
                        POINT_NAME = lastCoord.POINT_NAME,
                        N = lastCoord.N_NoProjection,
                        E = lastCoord.E_NoProjection,
                        Z = lastCoord.Z_NoProjection,
                        IsControlPoint = lastCoord.IsThQsControlPoint
                    };
                    existReferCoords.Add(tmpReferCoord);
                }
                var csp = csps.GetPoint(lastCoord.POINT_NAME);
                if (csp != null)
                {
                    // When the reference lies more than 1 coordinate unit from the starting point,
                    // the starting point wins. Reference, projected and no-projection coordinates
                    // of the source record are all overwritten. Example: 1.5 units away moves to
                    // csp, while 0.8 stays.
                    var distance = MathTool.GetDistanceBetweenTwoPoint(tmpReferCoord, csp);
                    if (distance > 1)
                    {
                        lastCoord.N = lastCoord.N_NoProjection = tmpReferCoord.N = csp.N;
                        lastCoord.E = lastCoord.E_NoProjection = tmpReferCoord.E = csp.E;
                        lastCoord.Z = lastCoord.Z_NoProjection = tmpReferCoord.Z = csp.Z;
                    }
                }
            }
        }
        #endregion

        #region 平差
        /// <summary>
        /// Runs the quasi-stable adjustment and arranges its results. If the outcome is not
        /// available, the empty package is returned without IsSuccess being set, so the caller does
        /// not count the group as joined.
        /// </summary>
        private CommonExecuteResult<TMOSQuasiSteadyPackage> Cal(AdjustInput input, StringBuilder logger)
        {
            CommonExecuteResult<TMOSQuasiSteadyPackage> result = new CommonExecuteResult<TMOSQuasiSteadyPackage>();
            TMOSQuasiSteadyPackage package = new TMOSQuasiSteadyPackage(input);
            result.Content = package;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            var adjRst = AdjustCalThisVer(input, logger);
            if (!adjRst.IsAvaliable)
            {
                return result;
            }

            stopwatch.Stop();
            logger.Append($"计算耗时(ms)：{stopwatch.ElapsedMilliseconds}\r\n");
            package.LastSteadyResult = adjRst;
            package.TotalAdjResultPackages.Add(adjRst.BaseCycResult);
            package.TotalAdjResultPackages.Add(adjRst.ThisCycResult);

            // Must follow the two Add calls: the base-cycle package sits at index 0 and this
            // cycle's NEAdjResultPackage at index 1, which ArrangeReusltsII and AddStationToResult
            // read by index.
            ArrangeReusltsII(input, package);

            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 局部归零法中本次量检验跟踪
        /// </summary>
        /// <param name="results"></param>
        /// <param name="calParam"></param>
        [Description("本次变化量是否整体偏大")]
        private List<string> GetThisVerOverallLargeSts(List<CulCyc> results, CalParam calParam)
        {
            // Returns the names of stations where at least half of the points move beyond
            // DVdToAvgdVdLimit in N, E or Z this cycle.
            List<string> thisVerOverallLargeSts = new List<string>();
            foreach (var stGroup in results.GroupBy(t => t.StationName))
            {
                // The denominator counts only points whose three this-cycle components are all
                // nonzero, while the numerators count any point over the limit. Example: 4 such
                // points with 2 over the limit in N gives 2 / 4 * 100 = 50, not below 50, so the
                // station is listed. The float denominator keeps the division from truncating.
                float totalCount = stGroup.Count(t => t.This_dN != 0 && t.This_dE != 0 && t.This_dZ != 0);
                if (totalCount == 0)
                {
                    continue;
                }
                float dnCount = stGroup.Count(t => Math.Abs(t.This_dN) > calParam.DVdToAvgdVdLimit) / totalCount * 100;
                float deCount = stGroup.Count(t => Math.Abs(t.This_dE) > calParam.DVdToAvgdVdLimit) / totalCount * 100;
                float dzCount = stGroup.Count(t => Math.Abs(t.This_dZ) > calParam.DVdToAvgdVdLimit) / totalCount * 100;
                if (dnCount < 50 && deCount < 50 && dzCount < 50)
                {
                    continue;
                }
                thisVerOverallLargeSts.Add(stGroup.Key);
            }
            return thisVerOverallLargeSts;
        }

        #endregion

        #region 当前为基准周期
        private CommonExecuteResult<List<CulCyc>> adjustCycWhileCurrentIsBaseCyc(AdjustInput input,
                                                                                 StringBuilder logger)
        {
            // Ordinary adjustment of the whole input; on failure its result is returned unchanged.
            CommonExecuteResult<List<CulCyc>> result = AdjustCycWhileCurrentIsBaseCyc(input, logger);
            if (!result.IsSuccess)
            {
                return result;
            }
            // 叠加继承变化量
            foreach (var thp in result.Content)
            {
                // Inherited accumulated variations, matched by point name, are added on top of the
                // accumulated values from the ordinary adjustment.
                var inheritedAcVariation = input.InheritedAcVariation.GetPoint(thp.POINT_NAME);
                if (inheritedAcVariation != null)
                {
                    thp.Ac_dN += inheritedAcVariation.Ac_dN;
                    thp.Ac_dE += inheritedAcVariation.Ac_dE;
                    thp.Ac_dZ += inheritedAcVariation.Ac_dZ;
                }

                // A TaskId of -1 is filled from the station info with the same PointId, if there
                // is one.
                if (thp.TaskId == -1)
                {
                    var st = input.StInfos.FirstOrDefault(t => t.PointId == thp.PointId);
                    if (st != null)
                    {
                        thp.TaskId = st.TaskId;
                    }
                }
            }

            return result;
        }
        #endregion   	
        #region 设置变化量&坐标

        /// <summary>
        /// 整理变化量和坐标
        /// </summary>
        /// <param name="input"></param>
        /// <param name="package"></param>
        [Description("整理变化量和坐标")]
        private void ArrangeReusltsII(AdjustInput input, TMOSQuasiSteadyPackage package)
        {
            //圈内点、本次量、坐标以及测站添加到结果
            package.Results.AddRange(input.UnAdjustCycData); //圈内点添加到结果集中
            // Current-cycle points plus stations make up the base result set; a station already
            // present by PointId is not added twice.
            AddStationToResult(input, package);

            //设置本次量以及坐标
            List<PointVariation> thisVerPointVaris = package.GetThisVer();
            // Per result the order is: control flag, this-cycle variation, coordinates,
            // accumulated variation, speed. The coordinates use the this-cycle variation, and
            // setAcVer and the speed read the coordinates set just before them.
            foreach (var thp in package.Results)
            {
                // The control-point flag is true only for names the adjustment kept as relatively
                // stable.
                thp.IsThQsControlPoint = package.LastSteadyResult.RelativeStablePoints.Contains(thp.POINT_NAME);
                var tmpPointVari = thisVerPointVaris.FirstOrDefault(t => t.PointId == thp.PointId);

                var lsp = input.LastAjustCoords.GetPoint(thp.POINT_NAME);
                if (tmpPointVari != null)
                {
                    setThsVer(input, thp, tmpPointVari);
                }
                if (lsp != null)
                {
                    // Coordinate = last cycle's no-projection value plus the this-cycle variation
                    // divided by 1000, so N 100.000 with This_dN 2.5 gives 100.0025; projected and
                    // no-projection values are set equal.
                    thp.N_NoProjection = thp.N = lsp.N_NoProjection + thp.This_dN_NoProjection / 1000;
                    thp.E_NoProjection = thp.E = lsp.E_NoProjection + thp.This_dE_NoProjection / 1000;
                    thp.Z_NoProjection = thp.Z = lsp.Z_NoProjection + thp.This_dZ_NoProjection / 1000;
                }
                else
                {
                    // Without last coordinates, base coordinates are used, and failing those, this
                    // cycle's adjustment result at index 1.
                    var bsp = input.BaseAjustCoords.GetPoint(thp.POINT_NAME);
                    if (bsp != null)
                    {
                        thp.N_NoProjection = thp.N = bsp.N_NoProjection;
                        thp.E_NoProjection = thp.E = bsp.E_NoProjection;
                        thp.Z_NoProjection = thp.Z = bsp.Z_NoProjection;
                    }
                    else
                    {
                        var thChadjRst = ((NEAdjResultPackage)package.TotalAdjResultPackages[1]).AdjResults.GetPoint(thp.POINT_NAME);
                        if (thChadjRst != null)
                        {
                            thp.N_NoProjection = thp.N = thChadjRst.N;
                            thp.E_NoProjection = thp.E = thChadjRst.E;
                            thp.Z_NoProjection = thp.Z = thChadjRst.Z;
                        }
                    }
                }

                //设置累积变化量
                setAcVer(input.PointBaseCycInfos,
                         input.InheritedAcVariation,
                         input.BaseCycData.UnAdjustCycData,
                         thp,
                         lsp,
                         input.BaseAjustCoords.GetPoint(thp.POINT_NAME));

                //点速度（相对起算数据位移速度）mm/周期
                var csp = input.Csps.GetPoint(thp.POINT_NAME);
                if (csp != null)
                {
                    // Speed is the offset from the starting point times 1000, on the same scale as
                    // the variations: N 100.0025 against csp 100.0000 gives 2.5.
                    thp.SpdN = (thp.N - csp.N) * 1000;
                    thp.SpdE = (thp.E - csp.E) * 1000;
                    thp.SpdZ = (thp.Z - csp.Z) * 1000;
                }
            }
            //添加多余点                                       
            foreach (var lsp in input.LastAjustCoords)
            {
                // Points in last or base adjusted coordinates but absent from the results, by
                // station and point, are added from those coordinates. Last cycle is checked
                // first, so a point present in both comes from last cycle.
                var tmpCycs = package.Results.Where(t => t.StationId == lsp.StationId &&
                                                         t.PointId == lsp.PointId);
                if (!tmpCycs.Any())
                {
                    CulCyc culCyc = GetResultByLastCoord(input.Cyc, lsp);
                    package.Results.Add(culCyc);
                }
            }
            foreach (var bsp in input.BaseAjustCoords)
            {
                var tmpCycs = package.Results.Where(t => t.StationId == bsp.StationId &&
                                                         t.PointId == bsp.PointId);
                if (!tmpCycs.Any())
                {
                    CulCyc culCyc = GetResultByLastCoord(input.Cyc, bsp);
                    package.Results.Add(culCyc);
                }
            }
        }
        #endregion

        #region 加测站

        /// <summary>
        /// 添加测站
        /// </summary>
        /// <param name="input"></param>
        /// <param name="package"></param>
        private static void AddStationToResult(AdjustInput input, TMOSQuasiSteadyPackage package)
        {
            foreach (var st in input.StInfos)
            {
                if (package.Results.FirstOrDefault(t => t.PointId == st.PointId) != null)
                {//已经是返回结果的一部分，如已编辑上周期数据中编辑过测站数据，对其作为杆高首选依据
                    continue;
                }

                // Station record for this cycle; its coordinates come from this cycle's adjustment
                // result, looked up by station name, when present.
                CulCyc culCyc = new CulCyc()
                {
                    PointId = st.PointId,
                    POINT_NAME = st.STATION_NAME,
                    Time = st.Time,
                    CYC = input.Cyc,
                    IsStation = true,
                    TaskId = st.TaskId
                };
                var thChadjRst = ((NEAdjResultPackage)package.TotalAdjResultPackages[1]).AdjResults.GetPoint(culCyc.POINT_NAME);
                if (thChadjRst != null)
                {
                    culCyc.N = thChadjRst.N;
                    culCyc.E = thChadjRst.E;
                    culCyc.Z = thChadjRst.Z;
                }
                package.Results.Add(culCyc);
            }
        }
        #endregion
     
        #region 设置累积变化量

        /// <summary>
        /// Accumulated variation has three cases. If the point's own base cycle is this cycle, the
        /// inherited values are copied. Otherwise, with base coordinates it is the difference times
        /// 1000 plus the inherited values; else it is the this-cycle value plus last cycle's
        /// accumulated value. With neither base nor last coordinates, the values are left as they
        /// were.
        /// </summary>
        private static void setAcVer(List<IPointBaseCycInfo> pointBaseCycInfos,
                                     List<Cyc> inheritedAcVariations,
                                     IEnumerable<Cyc> baseCycUnAdjustCycData,
                                     Cyc thp,
                                     Cyc lsp,
                                     Cyc bsp)
        {
            var tmpBaseCycInfo = pointBaseCycInfos.FirstOrDefault(t => t.PointId == thp.PointId);

            // When accumulation restarts at this cycle and there is no inherited entry, the Ac
            // values are not touched, and SetObsAcVer is skipped for this branch.
            if (tmpBaseCycInfo != null && tmpBaseCycInfo.BaseCyc == thp.CYC)
            {
                var inheritedAcVariation = inheritedAcVariations.GetPoint(thp.POINT_NAME);
                if (inheritedAcVariation != null)
                {
                    thp.Ac_dN = thp.Ac_dN_NoProjection = inheritedAcVariation.Ac_dN_NoProjection;
                    thp.Ac_dE = thp.Ac_dE_NoProjection = inheritedAcVariation.Ac_dE_NoProjection;
                    thp.Ac_dZ = thp.Ac_dZ_NoProjection = inheritedAcVariation.Ac_dZ_NoProjection;
                }
            }
            else
            {
                if (bsp != null)
                {
                    //基准周期也有此点取基准坐标变化量
                    thp.Ac_dN = thp.Ac_dN_NoProjection = (thp.N_NoProjection - bsp.N_NoProjection) * 1000;
                    thp.Ac_dE = thp.Ac_dE_NoProjection = (thp.E_NoProjection - bsp.E_NoProjection) * 1000;
                    thp.Ac_dZ = thp.Ac_dZ_NoProjection = (thp.Z_NoProjection - bsp.Z_NoProjection) * 1000;
                    var inheritedAcVariation = inheritedAcVariations.GetPoint(thp.POINT_NAME);
                    if (inheritedAcVariation != null)
                    {
                        thp.Ac_dN = thp.Ac_dN_NoProjection = thp.Ac_dN_NoProjection + inheritedAcVariation.Ac_dN_NoProjection;
                        thp.Ac_dE = thp.Ac_dE_NoProjection = thp.Ac_dE_NoProjection + inheritedAcVariation.Ac_dE_NoProjection;
                        thp.Ac_dZ = thp.Ac_dZ_NoProjection = thp.Ac_dZ_NoProjection + inheritedAcVariation.Ac_dZ_NoProjection;
                    }
                }
                else if (lsp != null)
                {
                    // Example: this-cycle 0.8 plus last accumulated 2.7 gives 3.5.
                    thp.Ac_dN = thp.Ac_dN_NoProjection = thp.This_dN_NoProjection + lsp.Ac_dN_NoProjection;
                    thp.Ac_dE = thp.Ac_dE_NoProjection = thp.This_dE_NoProjection + lsp.Ac_dE_NoProjection;
                    thp.Ac_dZ = thp.Ac_dZ_NoProjection = thp.This_dZ_NoProjection + lsp.Ac_dZ_NoProjection;
                }

                SetObsAcVer(baseCycUnAdjustCycData, thp, lsp);
            }
        }

        /// <summary>
        /// 设置观测值样本数据累积变化量
        /// </summary>
        /// <param name="baseAdjustedCyc"></param>
        /// <param name="thp"></param>
        /// <param name="lsp"></param>
        private static void SetObsAcVer(IEnumerable<Cyc> baseAdjustedCyc,
                                        Cyc thp,
                                        Cyc lsp)
        {
            // Horizontal accumulated magnitude from N and E: 3 and 4 give 5.
            thp.Ac_dNE = Math.Sqrt(thp.Ac_dN * thp.Ac_dN + thp.Ac_dE * thp.Ac_dE);
            // Uses the base cycle's raw record at the same station and point when there is one;
            // otherwise this-cycle observation variations are added to last cycle's accumulated
            // ones.
            var bp = baseAdjustedCyc.FirstOrDefault(t => t.PointId == thp.PointId &&
                                                         t.StationId == thp.StationId);
            if (bp != null)
            {
                SetAcObsVer(thp, bp);
            }
            else
            {
                // With no last-cycle record, the accumulated observation variations equal this
                // cycle's.
                thp.Ac_dAvgHar = thp.This_dAvgHar;
                thp.Ac_dAvgVar = thp.This_dAvgVar;
                thp.Ac_dAvgSd = thp.This_dAvgSd;
                if (lsp != null)
                {
                    thp.Ac_dAvgHar += lsp.Ac_dAvgHar;
                    thp.Ac_dAvgVar += lsp.Ac_dAvgVar;
                    thp.Ac_dAvgSd += lsp.Ac_dAvgSd;
                }
            }
        }
        #endregion

        /// <summary>
        /// 重新计算累积变化量
        /// </summary>
        /// <param name="input">当期、上期、基准期平差结果及继承的累积变化量</param>
        /// <returns>累积变化量</returns>
        public CommonExecuteResult<List<Cyc>> ReCalAcVer(RecalAcVerInput input)
        {
            // Recomputes coordinates and accumulated variations for already-adjusted current
            // records in place and returns the same list.
            foreach (var tp in input.CurrentCycAdjustedData)
            {
                // Coordinates are rebuilt only for points with a last-cycle record; the others
                // keep their coordinates going into setAcVer.
                var lsp = input.LastCycAdjustedData.GetPoint(tp.POINT_NAME);
                if (lsp != null)
                {
                    tp.N = tp.N_NoProjection = lsp.N_NoProjection + tp.This_dN_NoProjection / 1000;
                    tp.E = tp.E_NoProjection = lsp.E_NoProjection + tp.This_dE_NoProjection / 1000;
                    tp.Z = tp.Z_NoProjection = lsp.Z_NoProjection + tp.This_dZ_NoProjection / 1000;
                }

                //设置累积变化量
                setAcVer(input.PointBaseCycInfos,
                         input.InheritedAcVariation,
                         input.BaseCycAdjustedData,
                         tp,
                         lsp,
                         input.BaseCycAdjustedData.GetPoint(tp.POINT_NAME));
            }
            // Base-cycle adjusted data served above both as the base coordinates and as the source
            // of accumulated observation variations.
            return new CommonExecuteResult<List<Cyc>>(input.CurrentCycAdjustedData);
        }
    }
}

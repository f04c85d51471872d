/*
 * Computes approximate station coordinates and orientation from observed horizontal directions and
 * horizontal distances to points with known coordinates. GetdAngle picks a backsight and returns
 * the station orientation as the known azimuth minus the adjusted observed angle. CountST is the
 * main entry for coordinates: with two targets it intersects the two distance circles through
 * countStation and picks one intersection by a reference station or by ChooseStation; with more
 * targets it intersects every usable pair and keeps the candidate whose implied target positions
 * best match the known ones. countST and resectionTwoPoint refine a two-target solution by
 * iterative least squares on one angle and two distances. CountSTII solves the two-target case
 * directly with the law of cosines, and CalculateStation feeds raw reading arrays into countST.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using QuariLor;
using QuariLor.Cluster;
using QuariLor.TraverseNet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{

    public sealed partial class BaseAdjustor
    {
        /// <summary>
        /// 由后视方向计算测站的定向角（度），无法确定后视时返回null
        /// </summary>
        /// <param name="adjDatas"></param>
        /// <param name="approximateValues"></param>
        /// <param name="corrections"></param>
        /// <param name="centeringCorrs"></param>
        /// <param name="specifiedBaseDirs"></param>
        /// <returns></returns>
        public static double? GetdAngle(IEnumerable<IAdjData> adjDatas,
             IEnumerable<BaseApproximateValue> approximateValues,
            IEnumerable<BaseHdVdHarCorrection> corrections,
            IEnumerable<BaseCenteringCorr> centeringCorrs,
            IEnumerable<string> specifiedBaseDirs)
        {
            // An empty observation set gives null; otherwise every observation is taken to come
            // from the station named by the first one.
            if (adjDatas.Count() == 0)
            {
                return null;
            }
            // Points flagged InfferedInternal; their names with PointType above 1 later let
            // centering corrections stand in as backsights when no direct backsight is found.
            IEnumerable<BaseApproximateValue> inferredPoints = approximateValues.Where(t => t.InfferedInternal == true);
            var haveInferPoints = inferredPoints.Select(t => t.POINT_NAME).ToList();

            // PointType 1 marks the points treated as control points in the distance-matching
            // search below.
            var cpNames = approximateValues.Where(t => t.PointType == 1).Select(t => t.POINT_NAME).ToList();
            var haveInferSts = inferredPoints.Where(t => t.PointType > 1).Select(t => t.POINT_NAME).ToList();
            var stationName = adjDatas.First().StationName;
            // The station's own approximate coordinate is the start point of every azimuth and
            // distance computed below.
            var stCP = approximateValues.FirstOrDefault(t => t.POINT_NAME == stationName);
            IAdjData backSight = null;

            // First choice: the first name in specifiedBaseDirs, in its given order, that appears
            // among the observed targets.
            foreach (var baseDir in specifiedBaseDirs)
            {
                backSight = adjDatas.FirstOrDefault(p => p.PtObjName == baseDir);
                if (backSight != null)
                {
                    break;
                }
            }
            // Second choice: among observed control points, the one whose coordinate distance from
            // the station differs least from its observed AvgHD; e.g. computed 100.02 against
            // observed 100.00 (diff 0.02) beats computed 50.10 against 50.00 (diff 0.10).
            if (backSight == null)
            {
                double minHD = double.MaxValue;
                foreach (var cp in adjDatas.Where(p => cpNames.Contains(p.PtObjName)))
                {
                    var cpCoord = approximateValues.FirstOrDefault(p => p.POINT_NAME == cp.PtObjName);
                    double hd = AngCoordCaculater.GetHD(stCP.N, stCP.E, cpCoord.N, cpCoord.E);
                    var change = Math.Abs(hd - cp.AvgHD);
                    if (change < minHD)
                    {
                        minHD = change;
                        backSight = cp;
                    }
                }
            }
            // Third and fourth choices: the first observation flagged GPSBase, then the first
            // flagged IsBase.
            if (backSight == null)
            {
                backSight = adjDatas.FirstOrDefault(p => p.GPSBase);
            }
            if (backSight == null)
            {
                backSight = adjDatas.FirstOrDefault(p => p.IsBase);
            }

            if (backSight != null)
            {
                var btCorrd = approximateValues.FirstOrDefault(p => p.POINT_NAME == backSight.PtObjName);
                // A backsight without an approximate coordinate ends the search with null instead
                // of falling through to the centering corrections.
                if (btCorrd == null)
                {
                    return null;
                }
                double harAppend = 0.0;
                var correction = corrections.FirstOrDefault(t => t.BaseCPName == btCorrd.POINT_NAME);
                if (correction != null)
                {
                    // HarAppend is divided by 3600, treating it as seconds added to the
                    // degree-valued angle, so 36 becomes 0.01.
                    harAppend = correction.HarAppend / 3600;
                }
                // Orientation is the azimuth from station to backsight minus the backsight's
                // adjusted direction; e.g. azimuth 120 with adjusted angle 45 and no correction
                // gives 75.
                var tem = AngCoordCaculater.GetAzimuth(stCP.N, stCP.E,
                    btCorrd.N, btCorrd.E, OutPutFormat.Degree)
                    - (backSight.AdjustAngle + harAppend);

                return tem;
            }
            // Fallback when no backsight was found: use a base centering correction whose
            // reference station is an inferred station, taking the azimuth to that station and the
            // direction observed to the correction's target.
            if (backSight == null)
            {
                var csts = centeringCorrs.Where(t => haveInferSts.Contains(t.RefSTName) && t.IsBase == true);
                foreach (var item in csts)
                {
                    var csCoord = approximateValues.FirstOrDefault(p => p.POINT_NAME == item.RefSTName);
                    if (csCoord == null)
                    {
                        continue;
                    }
                    var backObs = adjDatas.FirstOrDefault(t => t.PtObjName == item.PtObjName);
                    if (backObs == null)
                    {
                        continue;
                    }
                    var tem = AngCoordCaculater.GetAzimuth(stCP.N, stCP.E,
                        csCoord.N, csCoord.E, OutPutFormat.Degree)
                        - (backObs.AdjustAngle + item.HarAppend / 3600);
                    // The first usable correction decides; later ones are not examined.
                    return tem;
                }
            }
            return null;
        }


        #region 测站计算

        /// <summary>
        /// Two-point station solution by the law of cosines: the two points with smallest E become
        /// A and B, the triangle angle at one of them comes from the baseline and the two observed
        /// distances, and the station is set off from that point along the resulting azimuth.
        /// </summary>
        public static CommonExecuteResult<Coordinate> CountSTII(
            double stHight,
            List<BaseApproximateValue> ControlPonts, params IAdjData[] AdjDatas)
        {
            BaseApproximateValue Acp;
            BaseApproximateValue Bcp;
            CommonExecuteResult<Coordinate> result = new CommonExecuteResult<Coordinate>();

            // Fewer than two observations return the result unfilled, with IsSuccess not set.
            if (AdjDatas.Length < 2)
            {
                return result;
            }

            // Only the two lowest-E control points are used; each must have an observation with
            // the same POINT_NAME or First throws.
            var order = ControlPonts.OrderBy(cp => cp.E);
            Acp = order.ElementAt(0);
            Bcp = order.ElementAt(1);

            // 坐标计算的两个顺序，必须是按照<左<右的顺序来计算
            var obsA = AdjDatas.First(p => p.POINT_NAME == Acp.POINT_NAME);
            var obsB = AdjDatas.First(p => p.POINT_NAME == Bcp.POINT_NAME);
            double ar = obsA.dAvgHar;
            double br = obsB.dAvgHar;
            double L = Math.Sqrt((Acp.N - Bcp.N) * (Acp.N - Bcp.N) + (Acp.E - Bcp.E) * (Acp.E - Bcp.E));
            // Law of cosines with baseline L and observed distances a, b: cos A = (L² + a² − b²) /
            // (2·L·a); e.g. L 100, a 60, b 80 gives 0.6, about 53.13°. Inconsistent distances push
            // the value outside [-1, 1] and Acos returns NaN.
            double cosA = (L * L + obsA.AvgHD * obsA.AvgHD - obsB.AvgHD * obsB.AvgHD) / (2 * L * obsA.AvgHD);
            double Ab = Math.Acos(cosA);
            //弧度
            double cosB = (L * L + obsB.AvgHD * obsB.AvgHD - obsA.AvgHD * obsA.AvgHD) / (2 * L * obsB.AvgHD);
            double Ba = Math.Acos(cosB);

            double AToB = AngCoordCaculater.GetAzimuth(Acp.N, Acp.E, Bcp.N, Bcp.E, OutPutFormat.Degree);
            double BToA = AngCoordCaculater.GetAzimuth(Bcp.N, Bcp.E, Acp.N, Acp.E, OutPutFormat.Degree);

            double NA, EA, ZA, HDA, outDegree;

            // The direction readings decide on which side of the baseline the station lies: the A
            // branch is taken when B is read less than 180° clockwise before A, e.g. ar 100, br
            // 30, or ar 10, br 300; the station is then reached from A at AToB minus the angle at
            // A, otherwise from B at BToA minus the angle at B.
            if ((br < ar && ar - br < 180) || (br > ar && br - ar > 180))
            {
                outDegree = AToB -
                    Ab / Math.PI * 180;

                NA = Acp.N;
                EA = Acp.E;
                ZA = Acp.Z;
                HDA = obsA.AvgHD;
            }
            else
            {
                outDegree = BToA - Ba / Math.PI * 180;

                NA = Bcp.N;
                EA = Bcp.E;
                ZA = Bcp.Z;
                HDA = obsB.AvgHD;
            }

            result.Content = new Coordinate();
            // Polar set-out: N grows with cos and E with sin of the azimuth, so azimuths are
            // measured from north.
            result.Content.N = NA + HDA * Math.Cos(MathTool.DegToRad(outDegree));
            result.Content.E = EA + HDA * Math.Sin(MathTool.DegToRad(outDegree));
            // Height always comes from A, whichever branch fixed the plan position: known height
            // plus target height minus observed vertical difference minus instrument height.
            result.Content.Z = Acp.Z + obsA.TargetHeight - obsA.AvgVD - stHight;

            // NaN from Acos above surfaces here and is returned as a failed result carrying an
            // error message.
            if (double.IsNaN(result.Content.N) || double.IsNaN(result.Content.E))
            {
                result.InnerException = new Exception("近似坐标计算错误");
                return result;
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Runs CountST on two fixed control points that set only AvgHD, with no reference station;
        /// the result is discarded.
        /// </summary>
        public static void TestCountST()
        {
            var cps = new List<KeyValuePair<Coordinate, IAdjData>>(){
                new KeyValuePair<Coordinate, IAdjData>(
                new Coordinate(1942.043605, 5078.010863, 98.444835),
                 new BaseAdjData(){
                     AvgHD= 110.546550727369
                 }),
                       new KeyValuePair<Coordinate, IAdjData>(
                new Coordinate(1934.01838, 5132.921483, 95.70944),
                 new BaseAdjData(){
                     AvgHD= 33.5585443510139
                 })};
            CountST<Coordinate>(cps);
        }

        /// <summary>
        /// 由控制点的观测值计算测站坐标
        /// </summary>
        /// <param name="cpDatas"></param>
        /// <param name="referSt"></param>
        /// <param name="stHight"></param>
        /// <returns></returns>
        public static CommonExecuteResult<Coordinate> CountST<T>(List<KeyValuePair<T, IAdjData>> cpDatas, ICoordinate referSt = null, double stHight = 0) where T : ICoordinate
        {
            // Targets are sorted by dAvgHar and paired with the results of CloneAdjData; the
            // rotation below writes dAvgHar on those results.
            var cps = cpDatas.OrderBy(t => t.Value.dAvgHar).Select(t => new KeyValuePair<T, IAdjData>(t.Key, t.Value.CloneAdjData())).ToList();

            if (cps.Count == 2)
            {
                // Sorted directions more than 180° apart mean the short clockwise arc runs from
                // the second to the first through zero, so both are rebased on the second
                // direction and the pair is swapped; e.g. 10 and 350 become 0 for the former 350,
                // now listed first, and CastAzimuth(−340) for the former 10.
                if (cps[1].Value.dAvgHar - cps[0].Value.dAvgHar > 180)
                {
                    var secondHar = cps[1].Value.dAvgHar;
                    foreach (var item in cps)
                    {
                        item.Value.dAvgHar = AngCoordCaculater.CastAzimuth(item.Value.dAvgHar - secondHar);
                    }
                    cps = new List<KeyValuePair<T, IAdjData>>()
                    {
                        cps[1],cps[0]
                    };
                }

                // Without a reference station the two-point case goes to countST, which
                // intersects, picks a side and refines.
                if (referSt == null)
                {
                    return countST(cps, stHight);
                }

                // countStation returns two candidates in Content; if the given order fails, the
                // reversed order is tried before an error is reported.
                var twoSolutions = countStation<T>(cps[0], cps[1], stHight);

                if (!twoSolutions.IsSuccess)
                {
                    twoSolutions = countStation<T>(cps[1], cps[0], stHight);
                }
                if (!twoSolutions.IsSuccess)
                {
                    return new CommonExecuteResult<Coordinate>
                    {
                        InnerException = new Exception(FormatHelper.GetWord("Approximate_coordinate_calculation_error_format", new object[] { twoSolutions.ErrorMessage }))
                    };
                }
                var hd1 = AngCoordCaculater.GetHD(twoSolutions.Content[0], referSt);
                var hd2 = AngCoordCaculater.GetHD(twoSolutions.Content[1], referSt);
                // A candidate within 1 of the reference station wins outright, the first candidate
                // being checked first; otherwise ChooseStation decides between them.
                if (hd1 < 1) return new CommonExecuteResult<Coordinate>(twoSolutions.Content[0]);
                if (hd2 < 1) return new CommonExecuteResult<Coordinate>(twoSolutions.Content[1]);

                return new CommonExecuteResult<Coordinate>(ChooseStation<T>(cps, twoSolutions.Content));
            }
            else
            {
                // Three or more targets go here, and so do fewer than two, which yield no pairs
                // and thus the error below; every pair is intersected and the candidates are
                // pooled.
                List<Coordinate> stations = new List<Coordinate>();
                for (int i = 0; i < cps.Count; i++)
                {
                    for (int j = i + 1; j < cps.Count; j++)
                    {
                        // Each target's local offset from the station comes from its direction and
                        // distance; a pair whose separation, times 1000, is below 0.5 lies too
                        // close together to give a usable intersection and is skipped.
                        var dN = AngCoordCaculater.CaldN(cps[i].Value.dAvgHar, cps[i].Value.AvgHD) -
                                AngCoordCaculater.CaldN(cps[j].Value.dAvgHar, cps[j].Value.AvgHD);
                        var dE = AngCoordCaculater.CaldE(cps[i].Value.dAvgHar, cps[i].Value.AvgHD) -
                                AngCoordCaculater.CaldE(cps[j].Value.dAvgHar, cps[j].Value.AvgHD);
                        var dist = Math.Sqrt(Math.Pow(dN, 2) + Math.Pow(dE, 2)) * 1000;
                        if (dist < 0.5)//足够近就不交会
                        {
                            continue;
                        }
                        var res = countStation<T>(cps[i], cps[j], stHight);

                        if (!res.IsSuccess)
                        {
                            continue;
                        }
                        // With a reference station only candidates within 0.1 of it are kept, a
                        // tighter bound than the 1 used in the two-target case; without one, both
                        // candidates of every pair go into the pool.
                        if (referSt != null)
                        {
                            //距离参考测站足够近，认为测站正确
                            var l1 = AngCoordCaculater.GetHD(res.Content[0], referSt);
                            var l2 = AngCoordCaculater.GetHD(res.Content[1], referSt);
                            if (l1 < 0.1)
                            {
                                stations.Add(res.Content[0]);
                            }
                            if (l2 < 0.1)
                            {
                                stations.Add(res.Content[1]);
                            }
                        }
                        else
                        {
                            stations.AddRange(res.Content);
                        }

                    }
                }
                if (stations.Count == 0)
                {
                    return new CommonExecuteResult<Coordinate>()
                    {
                        InnerException = new Exception(FormatHelper.GetWord("Approximate_coordinate_calculation_error"))
                    };
                }
                // The pool is ranked by chooseStation<T> using the original cpDatas with their
                // AdjustAngle values and known coordinates.
                return chooseStation<T>(stations, cpDatas);
            }
        }

        /// <summary>
        /// Scores each candidate by orienting it on the target with the smallest AdjustAngle,
        /// projecting every target from the candidate with that orientation and its observed
        /// distance, and averaging the misfits to the known coordinates; the lowest average wins,
        /// and stations[0] stays when every score is NaN.
        /// </summary>
        static CommonExecuteResult<Coordinate> chooseStation<T>(List<Coordinate> stations, List<KeyValuePair<T, IAdjData>> cpDatas) where T : ICoordinate
        {
            var head = cpDatas.OrderBy(t => t.Value.AdjustAngle).First();
            Coordinate coord = stations[0];
            double minDiff = double.MaxValue;
            foreach (var item in stations)
            {
                // Orientation from this candidate: e.g. azimuth 200 to the head target with
                // AdjustAngle 30 gives 170, which is added to each target's AdjustAngle below.
                double ori = AngCoordCaculater.GetAzimuth(item.N, item.E,
                      head.Key.N, head.Key.E, OutPutFormat.Degree) - head.Value.AdjustAngle;

                double avgDiff = 0;
                foreach (var cp in cpDatas)
                {
                    double dir = AngCoordCaculater.CastAzimuth(cp.Value.AdjustAngle + ori);
                    double dN = item.N + AngCoordCaculater.CaldN(dir, cp.Value.AvgHD) - cp.Key.N;
                    double dE = item.E + AngCoordCaculater.CaldE(dir, cp.Value.AvgHD) - cp.Key.E;
                    // Adding distance divided by count gives the mean misfit over all targets; one
                    // target off by 0.3 and another by 0.1 average 0.2.
                    avgDiff += Math.Sqrt(dE * dE + dN * dN) / cpDatas.Count;
                }
                if (avgDiff < minDiff)
                {
                    minDiff = avgDiff;
                    coord = item;
                }
            }
            return new CommonExecuteResult<Coordinate>(coord);
        }
        /// <summary>
        /// Clusters candidate stations with DBSCAN (2 as the minimum count, 0.50 as the radius,
        /// horizontal distance as the metric) and averages the largest group of positive Type.
        /// </summary>
        static CommonExecuteResult<Coordinate> chooseStation(List<Coordinate> stations)
        {

            var groups = DBSCAN.SimpleExecute<Coordinate>(stations, 2, 0.50,
                (t1, t2) => AngCoordCaculater.GetHD(t1, t2));
            var occur = groups.Where(t => t.Type > 0).ToList();
            // No positive-Type group, or none with two or more members, returns an error result.
            if (occur.Count == 0)
                return new CommonExecuteResult<Coordinate>
                {
                    InnerException = new Exception(FormatHelper.GetWord("Approximate_coordinate_calculation_error"))
                };
            var maxCount = occur.Max(t => t.List.Count);
            if (maxCount < 2)
                return new CommonExecuteResult<Coordinate>
                {
                    InnerException = new Exception(FormatHelper.GetWord("Approximate_coordinate_calculation_error"))
                };
            Coordinate coordinate;
            // A tie is flagged when two groups share the same Count value; the tie branch then
            // compares only groups whose Count equals the largest List.Count.
            var hasSizeTie = occur.Count > occur.Select(t => t.Count).Distinct().Count();

            if (!hasSizeTie)//出现重复的数量
            {
                // Without a tie, the first group with the largest membership is averaged in N, E
                // and Z.
                var target = occur.FirstOrDefault(t => t.List.Count == maxCount).List;
                coordinate = new Coordinate()
                {
                    E = target.Average(t => t.E),
                    N = target.Average(t => t.N),
                    Z = target.Average(t => t.Z)
                };
            }
            else
            {
                double minSum = double.MaxValue;
                var groupMin = occur[0];
                foreach (var item in occur)
                {
                    if (maxCount != item.Count)
                    {
                        continue;
                    }
                    // Among equal-size groups the tighter one wins, measured by the larger of its
                    // E and N variances.
                    double currentSum = Math.Max(
                            item.List.Select(t => t.E).Variance(),
                            item.List.Select(t => t.N).Variance());

                    if (currentSum < minSum)
                    {
                        minSum = currentSum;
                        groupMin = item;
                    }
                }
                coordinate = new Coordinate()
                {
                    E = groupMin.List.Average(t => t.E),
                    N = groupMin.List.Average(t => t.N),
                    Z = groupMin.List.Average(t => t.Z)
                };
            }
            return new CommonExecuteResult<Coordinate>()
            {
                Content = coordinate,
                IsSuccess = true
            };
        }


        #endregion
        /// <summary>
        /// Feeds two fixed observation arrays through CalculateStation and prints the station N, E
        /// and Z.
        /// </summary>
        public static void CalculateStationTest()
        {
            double[] ptdata = CalculateStation(new double[] { 3613517.4967, 607105.7662, 79.5468, FormatHelper.ParseAngleToDegree("108.55247"), FormatHelper.ParseAngleToDegree("92.03256”"), 16.6223 }, new double[] { 3613531.1646, 607110.9510, 79.7019, FormatHelper.ParseAngleToDegree("49.25012"), FormatHelper.ParseAngleToDegree("88.42189"), 11.4538 });

            Console.WriteLine(string.Join(",", ptdata[0], ptdata[1], ptdata[2]));
        }

        //临测使用
        public static double[] CalculateStation(double[] pt1, double[] pt2)
        {

            // Each array is read as N, E, Z at indexes 0 to 2, indexes 3 and 4 passed to
            // GetLeftHar, and indexes 5 and 4 passed to GetHD and GetVD; the same GetLeftHar value
            // fills both dAvgHar and AdjustAngle.
            KeyValuePair<Coordinate, IAdjData> cpDatas1 = new KeyValuePair<Coordinate, IAdjData>(
                new Coordinate() { N = pt1[0], E = pt1[1], Z = pt1[2] },
                 new BaseAdjData()
                 {
                     AvgHD = AngCoordCaculater.GetHD(pt1[5], pt1[4]),
                     AvgVD = AngCoordCaculater.GetVD(pt1[5], pt1[4]),
                     dAvgHar = AngCoordCaculater.GetLeftHar(pt1[3], pt1[4]),
                     AdjustAngle = AngCoordCaculater.GetLeftHar(pt1[3], pt1[4])
                 });
            KeyValuePair<Coordinate, IAdjData> cpDatas2 = new KeyValuePair<Coordinate, IAdjData>(
                new Coordinate() { N = pt2[0], E = pt2[1], Z = pt2[2] },
                 new BaseAdjData()
                 {
                     AvgHD = AngCoordCaculater.GetHD(pt2[5], pt2[4]),
                     AvgVD = AngCoordCaculater.GetVD(pt2[5], pt2[4]),
                     dAvgHar = AngCoordCaculater.GetLeftHar(pt2[3], pt2[4]),
                     AdjustAngle = AngCoordCaculater.GetLeftHar(pt2[3], pt2[4])
                 });


            // Solves with instrument height 0; a failed solution is rethrown as its
            // InnerException, so callers get an exception rather than a result flag.
            var res = countST(new List<KeyValuePair<Coordinate, IAdjData>>() { cpDatas1, cpDatas2 });
            if (!res.IsSuccess)
            {
                throw res.InnerException;
            }
            // ToNEZArray supplies the N, E, Z order that CalculateStationTest prints.
            return res.Content.ToNEZArray();
        }
        /// <summary>
        /// 测站计算函数 1 2 测回必须为WAz SAz
        /// </summary>
        /// <param name="cpObss"></param>
        /// <returns></returns>
        [System.ComponentModel.Description("使用距离交会计算测站坐标")]
        private static CommonExecuteResult<Coordinate> countST<T>(List<KeyValuePair<T, IAdjData>> cpObss, double stHight = 0) where T : ICoordinate
        {
            // The distance circles around the two targets cannot meet when the observed distances
            // add up to less than the baseline, e.g. 40 + 50 against 100.
            var hds1 = cpObss[0].Value.AvgHD;
            var hds2 = cpObss[1].Value.AvgHD;

            if (hds1 + hds2 < cpObss[0].Key.GetHDTo(cpObss[1].Key))
            {
                return new CommonExecuteResult<Coordinate>(new Exception("两测量平距相加，小于两点坐标距离"));
            }
            if (cpObss.Count < 2)
            {
                return new CommonExecuteResult<Coordinate>();
            }

            // A failure in the given order is retried reversed; only a second failure passes
            // countStation's exception on.
            var coordResult = countStation<T>(cpObss[0], cpObss[1], stHight);
            if (!coordResult.IsSuccess)
            {
                coordResult = countStation<T>(cpObss[1], cpObss[0], stHight);
            }
            if (!coordResult.IsSuccess)
            {
                return new CommonExecuteResult<Coordinate>()
                {
                    InnerException = coordResult.InnerException
                };
            }

            // The two intersections are passed to ChooseStation in swapped order, and the chosen
            // coordinate is then refined in place by resectionTwoPoint before its N, E and Z are
            // copied into the result.
            var stCoord = ChooseStation(cpObss, new Coordinate[] { coordResult.Content[1], coordResult.Content[0] });
            resectionTwoPoint<T>(cpObss, stCoord);

            CommonExecuteResult<Coordinate> res = new CommonExecuteResult<Coordinate>();
            res.Content = new Coordinate();
            res.Content.N = stCoord.N;
            res.Content.E = stCoord.E;
            res.Content.Z = stCoord.Z;
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 经验公式求近似坐标，适用于范围交会 极坐标 已知三角形的坐标，和一个角度，求第四个点坐标
        /// </summary>
        /// <param name="cpObss"></param>
        private static void resectionTwoPoint<T>(List<KeyValuePair<T, IAdjData>> cpObss, ICoordinate st) where T : ICoordinate
        {
            // The target with the smaller AdjustAngle comes first unless the other lies more than
            // 180 beyond it, in which case they swap, so the clockwise turn from first to second
            // is under 180; e.g. 350 and 20 give first 350, second 20.
            var first = cpObss[0].Value.AdjustAngle < cpObss[1].Value.AdjustAngle ? 0 : 1;
            var second = first == 0 ? 1 : 0;

            if (cpObss[second].Value.AdjustAngle - cpObss[first].Value.AdjustAngle > 180)
            {
                var temp = second;
                second = first;
                first = temp;
            }

            var obsA = cpObss[first];
            var obsB = cpObss[second];

            var da = obsA.Value;
            var db = obsB.Value;
            var ap = obsA.Key;
            var bp = obsB.Key;
            var L = Matrix<double>.Build.Dense(3, 2);
            var V = Matrix<double>.Build.Dense(3, 1);

            // Observed included angle between the two targets, normalised by CastAzimuth; it stays
            // fixed while the computed angle changes each iteration.
            double omiga = AngCoordCaculater.CastAzimuth(db.AdjustAngle - da.AdjustAngle);

            double ha = da.AvgHD;
            double hb = db.AvgHD;
            // Up to 10 Gauss–Newton steps on three observations, the included angle and the two
            // distances, each linearised about the current station position.
            for (int i = 0; i < 10; i++)
            {
                double dXA = ap.E - st.E;
                double dYA = ap.N - st.N;
                double dXB = bp.E - st.E;
                double dYB = bp.N - st.N;

                double s21 = dXA * dXA + dYA * dYA;
                double s22 = dXB * dXB + dYB * dYB;
                double s1 = Math.Sqrt(s21);
                double s2 = Math.Sqrt(s22);

                double seta1 = CoordinateExtend.GetAzimuthTo(st, ap);
                double seta2 = CoordinateExtend.GetAzimuthTo(st, bp);
                double obg = AngCoordCaculater.CastAzimuth(seta2 - seta1);

                // Row 0 is the angle equation, scaled by UnitParam to match the seconds in V[0];
                // rows 1 and 2 are the partial derivatives of each distance with respect to the
                // station's N (column 0) and E (column 1).
                L[0, 0] = UnitParam * (dXB / s22 - dXA / s21);
                L[0, 1] = -1 * UnitParam * (dYB / s22 - dYA / s21);


                L[1, 0] = -1 * dYA / s1;
                L[1, 1] = -1 * dXA / s1;


                L[2, 0] = -1 * dYB / s2;
                L[2, 1] = -1 * dXB / s2;

                // Misclosures are observed minus computed: the angle difference in seconds
                // (×3600), then each observed distance minus the current computed one.
                V[0, 0] = (omiga - obg) * 3600;
                V[1, 0] = ha - s1;
                V[2, 0] = hb - s2;


                // Least-squares correction; a step shorter than 0.00001 counts as converged and
                // leaves st unchanged.
                Matrix<double> X = Matrix_Method.LQSolve(L, V);
                var t1 = X[0, 0];
                var t2 = X[1, 0];
                if (Math.Sqrt(t1 * t1 + t2 * t2) < 0.00001)
                {
                    return;
                }
                else
                {
                    // Corrections are applied to st in place, N then E; Z is never adjusted here,
                    // and after 10 steps the last position stands even if not converged.
                    st.N = st.N + X[0, 0];
                    st.E = st.E + X[1, 0];
                }
            }
        }


        /// <summary>
        /// 从距离交会的两个测站中，选取一个测站，cpObss要先排顺，按照har从小到大
        /// </summary>
        /// <param name="cpObss"></param>
        /// <param name="coordRes"></param>
        /// <returns></returns>
        [System.ComponentModel.Description("从距离交会的两个测站中，选取一个测站，cpObss要先排顺，按照har从小到大")]
        private static Coordinate ChooseStation_<T>(List<KeyValuePair<T, IAdjData>> cpObss, Coordinate[] coordRes) where T : ICoordinate
        {
            // sustion1 is tested by the azimuths it would give to the two points, while the values
            // named for sustion2 hold the observed directions, which set the turning sense the
            // answer must follow.
            var sustion1 = coordRes[0];
            var sustion2 = coordRes[1];
            var cpiObs = cpObss[0].Key;
            var cpjObs = cpObss[1].Key;

            Coordinate result = sustion1;

            double sustion1_WAz_Az = AngCoordCaculater.GetAzimuth(sustion1, cpiObs, OutPutFormat.Degree);
            double sustion1_SAz_Az = AngCoordCaculater.GetAzimuth(sustion1, cpjObs, OutPutFormat.Degree);

            double sustion2_WAz_Az = cpObss[0].Value.dAvgHar;
            double sustion2_SAz_Az = cpObss[1].Value.dAvgHar;



            // sustion2 与两测点为顺时针旋转的关系
            if ((sustion2_SAz_Az > sustion2_WAz_Az && sustion2_SAz_Az - sustion2_WAz_Az < 180) || (sustion2_WAz_Az - sustion2_SAz_Az > 180))
            {
                //sustion1 与两测点为顺时针旋转的关系
                if ((sustion1_SAz_Az > sustion1_WAz_Az && sustion1_SAz_Az - sustion1_WAz_Az < 180) || (sustion1_WAz_Az - sustion1_SAz_Az > 180))
                {
                    // Observed and sustion1 directions both turn clockwise within 180 from the
                    // first point to the second, e.g. 350 then 20, so sustion1 matches.
                    result = sustion1;
                }
                else
                {
                    result = sustion2;
                }
            }
            else
            {
                // When the observed directions do not turn clockwise, sustion2 is returned without
                // testing sustion1.
                result = sustion2;
            }
            return result;
        }

    }
}

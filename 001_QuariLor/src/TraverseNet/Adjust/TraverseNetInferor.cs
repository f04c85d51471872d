/*
 * Derives approximate N/E/Z coordinates for a traverse network without adjusting it, by walking
 * the station records in their given order. The first station, when it has no coordinates yet, is
 * placed by resection from control points or already-inferred points. A later non-control station
 * that sees at least two known targets is also resected, or only re-heighted if a centering
 * correction placed it. Each station is then oriented through BaseAdjustor.GetdAngle and every
 * target gets a polar coordinate. A new point takes that coordinate directly; a known point is
 * averaged or gets a logged difference. Centering corrections and 3D coordinate-difference
 * constraints carry coordinates on to further points, and all results are written into the shared
 * point objects of input.AllPoints.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

#endregion

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    ///     导线网推算(不进行导线网平差)
    /// </summary>
    public class TraverseNetInferor : IApproximateInfer
    {
        #region Fields and Constructors

        /// <summary>
        /// Base settings for every resection. resection() clones them, so per-call changes never
        /// reach this field.
        /// </summary>
        private readonly BaseCalParam resectionParam;

        public TraverseNetInferor()
        {
            this.resectionParam = new BaseCalParam
            {
                CalAdjustAcc = true,
                ReCalStudyPoint = false,
                UseZeroAngle = true,
                UseIteration = true
            };
            // These assignments run after the initializer and override it: UseIteration ends up
            // false even though the initializer sets it true, while ReCalStudyPoint stays false
            // and CalAdjustAcc stays true.
            this.resectionParam.ReCalStudyPoint = false;
            this.resectionParam.UseIteration = false;
            this.resectionParam.CalAdjustAcc = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     是否输出详细日志
        /// </summary>
        public bool LogDetail { get; set; }

        #endregion

        #region Public Events

        /// <summary>
        /// Receives warnings and formatted tables. Every raise uses a null-conditional call, so no
        /// subscriber is required, and the table loggers return early when nobody listens.
        /// </summary>
        public event Action<string> AdjustLogMsgEvent;

        #endregion

        #region Methods and Operators

        /// <summary>
        ///     推算近似坐标
        /// </summary>
        [Description("推算近似坐标")]
        public CommonExecuteResult<InferApproximateResult> InferApproximateValues(TraverseInferInput input)
        {
            #region 数据准备

            // The lookups below are lazy LINQ queries over these collections, so they see every
            // coordinate change made later in this method.
            var TraverseData = input.TraverseDatas;
            var allPoints = input.AllPoints;
            var corrections = input.HdVdHarCorrections;
            var centeringCorrs = input.CenteringCorrionts;
            var coordDiffConstrains = input.CoordDiffConstrains;
            // When true, SetStCoord also adds inferred non-control points to the resection even if
            // two control points are already visible.
            var IsUseExtraBsToCulAppSt = input.TraverseInferParmeter.IsUseExtraBsToCulAppSt;

            var inferAppResult = new CommonExecuteResult<InferApproximateResult>();
            inferAppResult.Content = new InferApproximateResult();
            // controlPointName is materialized once; later membership tests count a target as
            // control only by its name in this list.
            var cpApps = allPoints.Where(p => p.IsControlPoint);
            var controlPointName = cpApps.Select(t => t.POINT_NAME).ToList();
            // Points placed through a centering correction during this call. Later centering
            // corrections skip them, and if one is later reached as a station only its height is
            // recomputed.
            var CorrectedVerCorrPoints = new List<BaseApproximateValue>();

            #endregion 数据准备

            #region 推算近似坐标

            // 首站应该被平差，我们首先归算首站
            var st0 = allPoints.FirstOrDefault(p => p.POINT_NAME == TraverseData.OrderStDatas[0].StationName);
            // The first station is resected up front when it has no record or is still UnInfer. If
            // the record is missing, SetStCoord fails with a missing-station message and both
            // warnings are logged. An empty OrderStDatas makes the [0] index throw.
            if (st0 == null || st0.InferMode == InferMode.UnInfer)
            {
                var currnetSt = allPoints.FirstOrDefault(s => s.POINT_NAME == TraverseData.OrderStDatas[0].StationName);
                // Only points whose InferMode is not UnInfer may serve as resection references,
                // and only corrections recorded at this station are passed.
                var res = SetStCoord(TraverseData.OrderStDatas[0],
                    currnetSt,
                    allPoints.Where(t => t.InferMode != InferMode.UnInfer),
                    corrections.Where(t => t.StationName == TraverseData.OrderStDatas[0].StationName),
                    centeringCorrs.Where(t => t.StationName == TraverseData.OrderStDatas[0].StationName),
                    IsUseExtraBsToCulAppSt);
                // A failed resection only logs a warning; the loop still runs, and the station
                // keeps whatever coordinates it already had.
                if (res.IsSuccess)
                    inferAppResult.Content.ResectionResults.Add(res.Content);
                else
                    this.AdjustLogMsgEvent?.Invoke(string.Format("警告：{0}", res.ErrorMessage));
                if (currnetSt == null)
                    this.AdjustLogMsgEvent?.Invoke(string.Format("警告：没有找测站{0}信息", TraverseData.OrderStDatas[0].StationName));
            }

            // Stations are processed in list order. haveInfers is re-queried on every pass, so
            // points placed at earlier stations serve as references for later ones.
            for (var iStDatasIndex = 0; iStDatasIndex < TraverseData.OrderStDatas.Count; iStDatasIndex++)
            {
                var StDatas = TraverseData.OrderStDatas[iStDatasIndex];
                var currnetSt = allPoints.FirstOrDefault(a => a.POINT_NAME == StDatas.StationName);
                // A station without a point record is skipped completely, including all of its
                // targets.
                if (currnetSt == null) continue;

                var centerCorrections = centeringCorrs.Where(t => t.StationName == StDatas.StationName);
                var appStCorrections = corrections.Where(t => t.StationName == StDatas.StationName);
                // Counts targets that are control points. If fewer than two, it recounts using any
                // target whose point is already inferred. For example, one control target plus two
                // inferred non-control targets gives 1, then 2 or 3 on the recount.
                var someDatas = StDatas.Datas.Count(t => controlPointName.Contains(t.POINT_NAME));
                var haveInfers = allPoints.Where(t => t.InferMode != InferMode.UnInfer);
                if (someDatas < 2)
                {
                    someDatas = StDatas.Datas.Count(t => haveInfers.FirstOrDefault(h => h.POINT_NAME == t.POINT_NAME) != null);
                }
                // Resection is only attempted for stations after the first that are not control
                // points and have at least two known targets; the first station was handled before
                // the loop.
                if (someDatas > 1 && iStDatasIndex != 0 && !currnetSt.IsControlPoint)
                {
                    currnetSt = allPoints.FirstOrDefault(s => s.POINT_NAME == StDatas.StationName);
                    if (currnetSt == null)
                    {
                        inferAppResult.InnerException =
                            new Exception(string.Format("在近似坐标推算中发生错误，没有找到点{0}的信息", StDatas.StationName));

                        return inferAppResult;
                    }
                    // A station that a centering correction placed during this call keeps its
                    // plane position; SetStZ only rebuilds its height from vertical centering
                    // corrections and known targets.
                    if (CorrectedVerCorrPoints.Contains(currnetSt))
                    {
                        this.SetStZ(StDatas, currnetSt, haveInfers, appStCorrections, centerCorrections.Where(t => t.IsVerCorr));
                    }
                    else
                    {
                        // Records whether the station had coordinates before this pass. The
                        // resection runs on a clone so an existing value is not overwritten: a
                        // known station only gets the difference (clone minus current, in mm)
                        // logged, and a new one copies the clone's values.
                        var inferMode = currnetSt.InferMode != InferMode.UnInfer;
                        var cloneApproSt = currnetSt.Clone();
                        var res = this.SetStCoord(StDatas, cloneApproSt, haveInfers, appStCorrections, centerCorrections, IsUseExtraBsToCulAppSt);
                        // 设置测站坐标
                        if (res.IsSuccess)
                        {
                            inferAppResult.Content.ResectionResults.Add(res.Content);
                            if (inferMode)
                            {
                                // A remark is passed here, so GetAppCoordinateDiff never touches
                                // its null inferBySt argument.
                                currnetSt.InferDiffs.Add(GetAppCoordinateDiff(currnetSt, cloneApproSt, remark: "★前站推算 - 后方交会 较差"));
                            }
                            else
                            {
                                currnetSt.SetValue(cloneApproSt);
                            }
                        }
                    }
                }

                // Orientation added to each adjusted direction to turn it into an azimuth. It is
                // null when the station cannot be tied to data from other stations.
                var avgBase = BaseAdjustor.GetdAngle(StDatas.Datas, allPoints, appStCorrections,
                    centerCorrections.Where(t => t.IsHorCorr), input.SpecifiedBaseDirs);
                if (avgBase == null)
                {
                    this.AdjustLogMsgEvent?.Invoke(string.Format("警告：{0}站数据不能与其他测站数据接边\r\n",
                        StDatas.StationName));
                }
                // 计算未平差的点位近似坐标
                foreach (var d in StDatas.Datas)
                {
                    var app = allPoints.FirstOrDefault(r => r.POINT_NAME == d.POINT_NAME);
                    var cor = corrections.FirstOrDefault(t => t.StationName == d.StationName && t.POINT_NAME == d.POINT_NAME);

                    ICoordinate coord;
                    // The value from GetAvgHD for this target and station pair is passed as the hd
                    // argument of CalTargetApproCoord, while d.TargetHeight is passed as the
                    // target height.
                    double TargetHigh = input.TraverseDatas.GetAvgHD(d.POINT_NAME, d.StationName);
                    if (avgBase != null)
                    {
                        // Azimuth = adjusted direction + station orientation, normalized by
                        // CastAzimuth.
                        var b = AngCoordCaculater.CastAzimuth(d.AdjustAngle + avgBase.Value);
                        coord = CalTargetApproCoord(currnetSt, d, d.TargetHeight, b, TargetHigh, cor);
                    }
                    else
                    {
                        // Without an orientation, the averaged direction dAvgHar is used as the
                        // azimuth as it is.
                        coord = CalTargetApproCoord(currnetSt, d, d.TargetHeight, d.dAvgHar, TargetHigh, cor);
                    }
                    // 记录状态
                    var orglInferMode = app.InferMode;
                    var clonedApp = app.Clone();
                    // isEnableUpdateAppro decides whether the new coordinate overwrites the point
                    // or only enters its average.
                    if (isEnableUpdateAppro(app, currnetSt))
                    {
                        // A point set from a control station is marked UseCtpCulWithoutAdj;
                        // otherwise it is marked BySt.
                        app.InferMode = currnetSt.IsControlPoint ? InferMode.UseCtpCulWithoutAdj : InferMode.BySt;
                        SetAppCoordinate(currnetSt, app, coord);
                        SetAcc(StDatas.InstruPrecision, currnetSt, d, app);
                        // SetAppCoordinate has just replaced InferBySt; if the point already named
                        // a station, that earlier name is restored so the first inferring station
                        // is kept.
                        app.InferBySt = string.IsNullOrEmpty(clonedApp.InferBySt) ? app.InferBySt : clonedApp.InferBySt;
                    }
                    else
                    {
                        // Averaging skips control and vertical-control points, and the target
                        // whose name equals the current station's InferBySt.
                        if (!app.IsControlPoint && !app.IsVerControlPoint && currnetSt.InferBySt != app.POINT_NAME)
                        {
                            SetAppAvgCoordinate(app, coord);
                        }
                    }
                    // 如果不是首次计算，则需要与前次结果进行较差
                    if (orglInferMode != InferMode.UnInfer)
                    {
                        app.InferDiffs.Add(GetAppCoordinateDiff(clonedApp, coord, currnetSt));
                    }

                    //如果 与app有坐标差约束的其他点， 根据坐标差重新计算出现的坐标，而不是根据方向测站和距离重新计算的坐标
                    CulAppByCoordinateDiff(allPoints, coordDiffConstrains, StDatas.InstruPrecision, currnetSt, d, app);
                }
                //计算未平差的归心改正点近似坐标
                foreach (var centeringCorr in centerCorrections.Where(t => t.IsHorCorr))
                {
                    // Each horizontal centering correction places the ToTarget point from this
                    // station's observation of POINT_NAME, with the angle and distance offsets
                    // added.
                    var toApp = allPoints.FirstOrDefault(t => t.POINT_NAME == centeringCorr.ToTarget);
                    if (toApp == null ||
                        CorrectedVerCorrPoints.Contains(toApp))
                    {
                        continue;
                    }
                    if (!centeringCorr.IsHorCorr) continue;
                    var fromTarget = StDatas.Datas.FirstOrDefault(t => t.POINT_NAME == centeringCorr.POINT_NAME);
                    if (fromTarget == null) continue;

                    // HarAppend is divided by 3600 and added to AdjustAngle, which is in degrees,
                    // so 36 becomes 0.01°. HdAppend is divided by 1000, so 5 becomes 0.005 added
                    // to AvgHD.
                    var azimuth = fromTarget.AdjustAngle + centeringCorr.HarAppend / 3600;
                    if (avgBase != null)
                    {
                        azimuth += avgBase.Value;
                    }
                    azimuth = AngCoordCaculater.CastAzimuth(azimuth);
                    var hd = fromTarget.AvgHD + centeringCorr.HdAppend / 1000;
                    // Polar step from the station: the offsets for this azimuth and distance are
                    // added to the station's N and E. No height is computed here.
                    var n = currnetSt.N + AngCoordCaculater.CaldN(azimuth, hd);
                    var e = currnetSt.E + AngCoordCaculater.CaldE(azimuth, hd);

                    // An already-inferred target keeps its coordinates and only gets an N/E
                    // difference in mm. A new target is overwritten, marked BySt and tracked.
                    if (toApp.InferMode != InferMode.UnInfer)
                    {
                        toApp.InferDiffs.Add(new InferDiff
                        {
                            InferNDiff = (n - toApp.N) * 1000,
                            InferEDiff = (e - toApp.E) * 1000,
                            InferByPoint = currnetSt.POINT_NAME,
                            Remark = "归心改正推算较差"
                        });
                    }
                    else
                    {
                        // SpdN and SpdE are taken before N and E are replaced, so they hold the
                        // shift from the previous value in mm.
                        toApp.SpdN = (n - toApp.N) * 1000;
                        toApp.SpdE = (e - toApp.E) * 1000;
                        toApp.N = n;
                        toApp.E = e;
                        toApp.InferMode = InferMode.BySt;
                        toApp.InferBySt = currnetSt.POINT_NAME;
                        CorrectedVerCorrPoints.Add(toApp);
                    }
                }
            }
            #endregion

            #region 记录日志及输出结果

            var orglDatas = new List<IAdjData>();
            TraverseData.OrderStDatas.ForEach(d => orglDatas.AddRange(d.Datas));
            // The opposite-distance groups and the known edges feed the logs below, and the groups
            // are also returned in the result.
            var hdOppTeams = TraverseData.GetHdTeams(centeringCorrs, corrections);
            var knowEdges = TraverseData.GetKnowEdges(input.AllPoints);

            inferAppResult.Content.HdOppTeams.AddRange(hdOppTeams);
            // The result holds clones of every point, taken after all stations were processed.
            inferAppResult.Content.ApproximateValues.AddRange(allPoints.Select(t => t.Clone()));

            AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogKnowEdge(knowEdges));
            AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogTraverseOppHdDiff(hdOppTeams));
            AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogCoordInferInfo(input.TraverseDatas, allPoints));
            // Success is reported even when some resections failed; those failures appear only as
            // logged warnings.
            inferAppResult.IsSuccess = true;

            #endregion

            return inferAppResult;
        }

        // 如果信任近似坐标，又有控制点可以计算该测站，则重新计算该测站近似坐标
        // 未经推算的点或者未平差的已知点（存在已知点在未被推算前测站控制点的情形）
        private static bool isEnableUpdateAppro(BaseApproximateValue app, BaseApproximateValue currentSt)
        {
            // 已经平差过的点不能被更新坐标
            if (app.IsControlPoint && app.IsVerControlPoint) return false;
            // A point that is both a plane and a vertical control point is never updated, and an
            // uninferred point is always updated. Any other point is overwritten only when the
            // current station is a control point and the point was not inferred ByKnownSt;
            // otherwise the caller averages instead.
            if (app.InferMode == InferMode.UnInfer) return true;
            if (app.InferMode != InferMode.ByKnownSt && currentSt.IsControlPoint) return true;
            return false;
        }

        /// <summary>
        /// Computes the point's Dxyz from instrument precision, mean angles, slope distance,
        /// observation count and the station's Dxyz, then copies the point's N/E/Z prior accuracies
        /// onto the observation.
        /// </summary>
        [Description("计算点位的推算精度")]
        private static void SetAcc(InstrumentPrecision InstruPrecision, BaseApproximateValue stAppro, IAdjData d, BaseApproximateValue app)
        {
            app.Dxyz = BaseAdjustor.GetDnez(InstruPrecision, d.dAvgHar, d.dAvgVar, d.dAvgSD, d.ChCount, stAppro.Dxyz);
            d.NPrioriAccuracy = app.NPrioriAccuracy;
            d.EPrioriAccuracy = app.EPrioriAccuracy;
            d.ZPrioriAccuracy = app.ZPrioriAccuracy;
        }

        /// <summary>
        /// For each constraint naming app, the other end is placed by app's coordinate plus or
        /// minus the constraint offsets. With app as P1 at N 100 and dNRestrict 2.5, P2 gets N
        /// 102.5; with app as P2, P1 gets N 97.5.
        /// </summary>
        [Description("根据和app有坐标差约束的其他点，求坐标差")]
        private static void CulAppByCoordinateDiff(IEnumerable<BaseApproximateValue> allPoints, IEnumerable<ThreeDCoordDiffConstrain> threeDCoordDiffConstrains, InstrumentPrecision instruPrecision, BaseApproximateValue stAppro, IAdjData d, BaseApproximateValue app)
        {
            foreach (var constrain in threeDCoordDiffConstrains)
            {
                //存在差分约束时的情况
                if (constrain.P1.POINT_NAME == app.POINT_NAME)
                {
                    var to = allPoints.FirstOrDefault(t => t.POINT_NAME == constrain.P2.POINT_NAME);
                    if (to == null) continue;
                    // Only a still-uninferred counterpart is placed, so a point keeps the first
                    // coordinate it got, whether from a constraint or a station.
                    if (to.InferMode != InferMode.UnInfer) continue;

                    var constCoord = new Coordinate(app.N + constrain.dNRestrict,
                                    app.E + constrain.dERestrict,
                                    app.Z + constrain.dZRestrict);
                    SetAppCoordinate(app, to, constCoord);
                    SetAcc(instruPrecision, stAppro, d, app);
                    to.InferMode = InferMode.UseCoordContrain;
                    continue;
                }
                if (constrain.P2.POINT_NAME == app.POINT_NAME)
                {
                    var to = allPoints.FirstOrDefault(t => t.POINT_NAME == constrain.P1.POINT_NAME);
                    if (to == null) continue;
                    if (to.InferMode != InferMode.UnInfer) continue;

                    var constCoord = new Coordinate(app.N - constrain.dNRestrict,
                                    app.E - constrain.dERestrict,
                                    app.Z - constrain.dZRestrict);
                    SetAppCoordinate(app, to, constCoord);
                    SetAcc(instruPrecision, stAppro, d, app);
                    to.InferMode = InferMode.UseCoordContrain;
                    continue;
                }

            }
        }

        /// <summary>
        ///  /如果临时表中已经存在，证明：1. 是作为公共点；2.作为测站被对测的；3. 作为控制点
        /// </summary>
        [Description(" /如果临时表中已经存在，证明：1. 是作为公共点；2.作为测站被对测的；3. 作为控制点")]
        private static InferDiff GetAppCoordinateDiff(BaseApproximateValue app, ICoordinate Coord, BaseApproximateValue inferBySt = null, string remark = null)
        {
            // Without a remark, one is chosen from the control flags of the point and the station,
            // and inferBySt is dereferenced, so those callers must pass a station.
            if (string.IsNullOrEmpty(remark))
            {
                remark = string.Empty;
                if (app.IsControlPoint)
                {
                    if (inferBySt.IsControlPoint)
                        remark = "已知边坐标 vs 测量较差";
                    else
                        remark = "已知点闭合差";
                }
                else
                {
                    if (inferBySt.IsControlPoint)
                        remark = "控制点测站推算较差";
                    else
                        remark = "非控制点测站推算较差";
                }

            }

            // Differences are new minus existing, scaled by 1000 to mm: Coord.N 100.0123 against N
            // 100.0100 gives 2.3.
            var inferDiff = new InferDiff
            {
                InferNDiff = (Coord.N - app.N) * 1000,
                InferEDiff = (Coord.E - app.E) * 1000,
                InferZDiff = (Coord.Z - app.Z) * 1000,
                InferByPoint = inferBySt != null ? inferBySt.POINT_NAME + (inferBySt.IsControlPoint ? "(控制点)" : "") : string.Empty,
                Remark = remark
            };
            return inferDiff;
        }

        /// <summary>
        /// Overwrites a point with a fresh coordinate. Control points keep N and E, and vertical
        /// control points keep Z.
        /// </summary>
        private static void SetAppCoordinate(BaseApproximateValue inferBySt, BaseApproximateValue app, ICoordinate Coord)
        {
            // A control station is stored with the "(控制点)" suffix, so InferBySt does not always
            // equal a plain point name.
            app.InferBySt = inferBySt.IsControlPoint ? inferBySt.POINT_NAME + "(控制点)" : inferBySt.POINT_NAME;
            // The previous values become the baseline for the Spd shifts here and in both
            // averaging overloads.
            app.OrglN = app.N;
            app.OrglE = app.E;
            app.OrglZ = app.Z;
            app.IsReferable = true;
            if (!app.IsControlPoint)
            {
                app.N = Coord.N;
                app.E = Coord.E;
                app.SpdN = (Coord.N - app.OrglN) * 1000;
                app.SpdE = (Coord.E - app.OrglE) * 1000;
            }

            if (!app.IsVerControlPoint)
            {
                app.Z = Coord.Z;
                app.SpdZ = (Coord.Z - app.OrglZ) * 1000;
            }
            // The averaging count restarts at one, so SetAppAvgCoordinate's first merge passes 2.
            app.InferTimes = 1;
        }

        public static void SetAppAvgCoordinate(BaseApproximateValue app, ICoordinate Coord)
        {
            // An identical coordinate adds nothing and would only raise InferTimes, so it is
            // ignored.
            if (app.N == Coord.N && app.E == Coord.E && app.Z == Coord.Z) return;

            // InferTimes is raised before MathTool.GetAvg gets it as the count for the N, E and Z
            // merges.
            app.InferTimes += 1;
            if (!app.IsControlPoint)
            {
                app.N = MathTool.GetAvg(app.N, Coord.N, app.InferTimes);
                app.E = MathTool.GetAvg(app.E, Coord.E, app.InferTimes);
                app.SpdN = (app.N - app.OrglN) * 1000;
                app.SpdE = (app.E - app.OrglE) * 1000;
            }

            if (!app.IsVerControlPoint)
            {
                app.Z = MathTool.GetAvg(app.Z, Coord.Z, app.InferTimes);
                app.SpdZ = (app.Z - app.OrglZ) * 1000;
            }
        }

        /// <summary>
        /// Merges a coordinate using accuracy-based weights instead of a count, and writes N, E and
        /// Z without checking control flags.
        /// </summary>
        public static void SetAppAvgCoordinate(InstrumentPrecision InstruPrecision, BaseApproximateValue stAppro, IAdjData d, BaseApproximateValue app, ICoordinate Coord)
        {
            if (app.N == Coord.N && app.E == Coord.E && app.Z == Coord.Z) return;

            // The new observation's accuracies are the square roots of the diagonal of the
            // covariance from GetDnez.
            var dnez = BaseAdjustor.GetDnez(InstruPrecision, d.dAvgHar, d.dAvgVar, d.dAvgSD, d.ChCount, stAppro.Dxyz);
            var appaccn = Math.Sqrt(dnez[0, 0]);
            var appacce = Math.Sqrt(dnez[1, 1]);
            var appaccz = Math.Sqrt(dnez[2, 2]);

            // Factor = old accuracy / (old + new). Old 4 and new 1 give 0.8, which is passed to
            // GetAvg as its third argument.
            var factorN = app.NPrioriAccuracy / (app.NPrioriAccuracy + appaccn);
            var factorE = app.EPrioriAccuracy / (app.EPrioriAccuracy + appacce);
            var factorZ = app.ZPrioriAccuracy / (app.ZPrioriAccuracy + appaccz);
            app.N = MathTool.GetAvg(app.N, Coord.N, factorN);
            app.E = MathTool.GetAvg(app.E, Coord.E, factorE);
            app.Z = MathTool.GetAvg(app.Z, Coord.Z, factorZ);

            //计算完后，重新设置计算精度
            appaccn = (1 - factorN) * app.NPrioriAccuracy;
            appacce = (1 - factorE) * app.EPrioriAccuracy;
            appaccz = (1 - factorZ) * app.ZPrioriAccuracy;
            app.SetDxyz(appaccn, appacce, appaccz);

            app.SpdN = (app.N - app.OrglN) * 1000;
            app.SpdE = (app.E - app.OrglE) * 1000;
            app.SpdZ = (app.Z - app.OrglZ) * 1000;
        }

        /// <summary>
        ///     计算首个测站坐标
        /// </summary>
        [Description("计算首个测站坐标")]
        private CommonExecuteResult<ResectionResult> SetStCoord(StDatas StData,
                                                                BaseApproximateValue St,
                                                                IEnumerable<BaseApproximateValue> haveCalApproximateValues,
                                                                IEnumerable<BaseHdVdHarCorrection> corrections,
                                                                IEnumerable<BaseCenteringCorr> centeringCorrs,
                                                                bool IsUseExtraBsToCulAppSt)
        {

            // Resects St in place from known targets. On success it fills St's coordinates,
            // InferMode and Dxyz; on failure it restores the old coordinates.
            var result = new CommonExecuteResult<ResectionResult>();
            if (St == null || StData == null)
            {
                return result.SetInnerExecption("计算首个测站坐标时，找不到测站信息");
            }
            var cpDatas = new List<IAdjData>();
            var cps = new List<BaseApproximateValue>();

            // Control points that are not stations are collected first; cps holds clones, so the
            // shared point objects are not changed by the marking below.
            foreach (var item in StData.Datas)
            {
                var app = haveCalApproximateValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (app != null && app.IsControlPoint && !app.IsStation)
                {
                    cps.Add(app.Clone());
                }
            }
            // Whether a true control pair exists is fixed before public points are added, and this
            // decides between UseCpResection and UsePublicPointResection.
            var hasControlPoint = cps.Count > 1;
            // Non-short-circuit OR: both operands are plain booleans, so behavior matches ||.
            // Public points are added when fewer than two control points exist, or when the flag
            // asks for them.
            if (cps.Count < 2 | IsUseExtraBsToCulAppSt)
            {
                // 分离选取公共点
                foreach (var item in StData.Datas)
                {
                    var app = haveCalApproximateValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                    if (app != null && !app.IsControlPoint && !app.IsStation)
                    {
                        cps.Add(app.Clone());
                    }
                }
            }
            // cpDatas is built in the same order as cps, and each name comes from StData.Datas, so
            // each lookup finds its observation.
            cps.ForEach(t => cpDatas.Add(StData.Datas.Find(p => p.POINT_NAME == t.POINT_NAME)));
            // The clones are flagged as control points so the resection treats all references
            // alike.
            cps.ForEach(t => t.IsControlPoint = true);
            // 点位不足
            if (cpDatas.Count < 2)
            {
                return result.SetInnerExecption("后视控制点不足");
            }
            
            // Kept to restore the station on failure and to log its shift.
            var orgnN = St.N;
            var orgnE = St.E;
            var orgnZ = St.Z;

            var culStResult = culMostNearSpSt(StData, St, cpDatas, cps, corrections, centeringCorrs);
            var res = new ResectionResult();
            result.Content = res;
            // On failure the station is restored and the error text is taken from St.InferRemark.
            if (!culStResult.IsSuccess)
            {
                St.N = orgnN;
                St.E = orgnE;
                St.Z = orgnZ;
                result.InnerException = new Exception(St.InferRemark);
                return result;
            }

            St.N = culStResult.Content.StN;
            St.E = culStResult.Content.StE;
            St.Z = culStResult.Content.StZ;
            if (hasControlPoint)
                St.InferMode = InferMode.UseCpResection;
            else
                St.InferMode = InferMode.UsePublicPointResection;
            var Resection = culStResult.Content.Res;
            // A 3×3 Dxx is taken as it is. Otherwise the 2×2 plane block is copied into a sparse
            // 3×3 matrix, and Dzz[0,0] fills the height variance when present.
            if (Resection != null && Resection.Dxx != null)
            {
                Matrix<double> dxyz;
                if (Resection.Dxx.ColumnCount == 3 && Resection.Dxx.RowCount == 3)
                {
                    dxyz = Resection.Dxx;
                }
                else
                {
                    dxyz = Matrix<double>.Build.Sparse(3, 3);
                    dxyz[0, 0] = Resection.Dxx[0, 0];
                    dxyz[0, 1] = Resection.Dxx[0, 1];
                    dxyz[1, 0] = Resection.Dxx[1, 0];
                    dxyz[1, 1] = Resection.Dxx[1, 1];
                    if (Resection.Dzz != null)
                        dxyz[2, 2] = Resection.Dzz[0, 0];
                }
                St.Dxyz = dxyz;
            }

            // Back-calculates the reference points from the new station and logs them, then logs
            // the station coordinates and their shift in mm.
            BaseAdjustor.InverseNEZ(cps, cpDatas, St);
            this.AdjustLogMsgEvent?.Invoke(BaseAdjustor.LogInversedNEZ(cps, St.POINT_NAME));

            LogStNEZ(St);
            LogStToSpdNEZ(St, orgnN, orgnE, orgnZ);
            // Replaces the empty content set earlier with the full result: a station clone, its
            // original coordinate and the references used.
            var resection = new ResectionResult();
            resection.Station = St.Clone();
            resection.StOrglCoord = new Coordinate(orgnN, orgnE, orgnZ);
            resection.Cps.AddRange(cps);
            result.Content = resection;
            result.IsSuccess = true;



            return result;
        }

        /// <summary>
        ///     设置测站Z
        /// </summary>
        [Description("设置测站Z")]
        private void SetStZ(StDatas StData,
                            BaseApproximateValue St,
                            IEnumerable<BaseApproximateValue> haveCalApproximateValues,
                            IEnumerable<BaseHdVdHarCorrection> corrections,
                            IEnumerable<BaseCenteringCorr> centeringCorrs)
        {
            // Each known target gives Z = target Z + target height − vd − instrument height. With
            // Z 50.000, target height 1.5, vd 2.3 and instrument height 1.6, that is 47.6. The
            // mean becomes St.Z, and Average throws InvalidOperationException when no target
            // qualifies.
            var Zs = new List<double>(haveCalApproximateValues.Count());
            var orgnZ = St.Z;
            foreach (var item in StData.Datas)
            {
                var app = haveCalApproximateValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (app == null)
                    continue;
                // The VDAppend correction is divided by 1000 before it is added to the averaged
                // height difference.
                var vd = item.AvgVD;
                var cor = corrections.FirstOrDefault(t => t.StationName == StData.StationName && t.POINT_NAME == item.POINT_NAME);
                if (cor != null)
                    vd += (cor.VDAppend / 1000);
                // 待归算测站的高 = 已知点的高 + 观测目标高 - 高差 - 归算的测站的仪器高
                Zs.Add(app.Z + item.TargetHeight - vd - St.StationHeight);
            }
            // 垂直角归心改正只能用于后视计算高程
            foreach (var centeringCorr in centeringCorrs.Where(t => t.StationName == StData.StationName))
            {
                var fromApp = StData.Datas.FirstOrDefault(t => t.POINT_NAME == centeringCorr.POINT_NAME);
                if (fromApp == null)
                    continue;
                var toApp = haveCalApproximateValues.FirstOrDefault(t => t.POINT_NAME == centeringCorr.ToTarget);
                if (toApp == null)
                    continue;
                // A vertical centering correction gives a height through ToTarget: its Z minus the
                // corrected height difference minus the instrument height, with no target height
                // term.
                var targetvd = fromApp.AvgVD + centeringCorr.VDAppend / 1000;
                Zs.Add(toApp.Z - targetvd - St.StationHeight);
            }
            St.Z = Zs.Average();
            // SpdZ is the height shift in mm from the value before this call.
            St.SpdZ = (St.Z - orgnZ) * 1000;
        }

        public static string SetString(object obj)
        {
            // Delegates to FormatHelper.SetString with 18 as the second argument.
            return FormatHelper.SetString(obj,18);
        }

        private void LogStNEZ(BaseApproximateValue St)
        {
            // Building the table is skipped when nobody listens.
            if (AdjustLogMsgEvent == null)
                return;
            var table = new ConsoleTable(1, 6);
            table.SetTitle(String.Format("测站{0}近似坐标", St.POINT_NAME));
            table.SetColumns(new[] { "N", "E", "Z", "N计算精度", "E计算精度", "Z计算精度" });
            table.AddRow(new[]
                             {
                                 St.N.ToString("F5"),
                                 St.E.ToString("F5"),
                                 St.Z.ToString("F5"),
                                St.NPrioriAccuracy.ToString("F1"),
                                St.EPrioriAccuracy.ToString("F1"),
                                St.ZPrioriAccuracy.ToString("F1"),
                             });
            AdjustLogMsgEvent?.Invoke(table.ToString());
        }

        private void LogStToSpdNEZ(BaseApproximateValue St, double orgnN, double orgnE, double orgnZ)
        {
            if (AdjustLogMsgEvent == null)
                return;
            // The table shows the station's shift from its pre-resection coordinates, in mm with
            // two decimals.
            var table = new ConsoleTable(2, 3);
            table.SetTitle(String.Format("测站{0}近似坐标对比学习值", St.POINT_NAME));
            table.SetColumns(new[] { "dN(mm)", "dE(mm)", "dZ(mm)", });
            table.AddRow(new[]
                       {
                           ((St.N - orgnN) * 1000).ToString("F2"),
                           ((St.E - orgnE) * 1000).ToString("F2"),
                           ((St.Z - orgnZ) * 1000).ToString("F2"),
                       });
            AdjustLogMsgEvent?.Invoke(table.ToString());
        }

        /// <summary>
        ///     计算测站坐标
        /// </summary>
        [Description("计算测站坐标")]
        private CommonExecuteResult<CulStResult> culMostNearSpSt(StDatas StData,
                                                                 BaseApproximateValue st,
                                                                 List<IAdjData> allCpDatas,
                                                                 List<BaseApproximateValue> cps,
                                                                 IEnumerable<BaseHdVdHarCorrection> hdvdharcorrections,
                                                                 IEnumerable<BaseCenteringCorr> centeringCorrs)
        {
            // Resects one station. With exactly two references it solves directly; with more it
            // runs a full indirect adjustment.
            var result = new CommonExecuteResult<CulStResult>();
            if (allCpDatas.Count < 2)
            {
                result.InnerException = new Exception(string.Format("{0}少于2个公共点或控制点", st.POINT_NAME));
                return result;
            }
            if (allCpDatas.Count == 2)// 两个点计算，不需要整体的平差模型计算
            {
                // Both observations are looked up by the names of cps[0] and cps[1], so the
                // key/value pairs match.
                var ad1 = allCpDatas.FirstOrDefault(s => s.POINT_NAME == cps[0].POINT_NAME);
                var ad2 = allCpDatas.FirstOrDefault(s => s.POINT_NAME == cps[1].POINT_NAME);
                var cpObservations = new List<KeyValuePair<ICoordinate, IAdjData>>
                                     {
                                         new KeyValuePair<ICoordinate,
                                             IAdjData>(
                                             cps
                                                 [0],
                                             ad1),
                                         new KeyValuePair<ICoordinate,
                                             IAdjData>(
                                             cps
                                                 [1],
                                             ad2)
                                     };
                var coordResult = BaseAdjustor.CountST(cpObservations, st, st.StationHeight);
                if (coordResult.IsSuccess)
                {
                    result.Content = new CulStResult
                    {
                        StN = coordResult.Content.N,
                        StE = coordResult.Content.E,
                        StZ = coordResult.Content.Z,
                    };
                    result.IsSuccess = true;
                }
                else
                {
                    // The solver's message is passed on with a note, and the result stays
                    // unsuccessful.
                    result.InnerException = new Exception(coordResult.InnerException.Message + "，使用其他控制点代替");
                }
                return result;
            }
            // The adjustment works on a clone. The result defaults to the current coordinates and
            // takes the clone's values only on success.
            var cloneSt = st.Clone();
            var culStResult = new CulStResult { StN = st.N, StE = st.E, StZ = st.Z };
            result.Content = culStResult;
            var stPres = new List<StInstrPrecision>
                             {
                                 new StInstrPrecision
                                     {
                                         StationName = StData.StationName,
                                         Precision = StData.InstruPrecision
                                     }
                             };
            var kvs = new KeyValuePair<BaseApproximateValue, IAdjData>[cps.Count];
            for (int i = 0; i < cps.Count; i++)
            {
                // Each reference point is paired with a copy of its observation made by
                // CloneAdjData.
                kvs[i] = new KeyValuePair<BaseApproximateValue, IAdjData>(cps[i], allCpDatas.Find(s => s.POINT_NAME == cps[i].POINT_NAME).CloneAdjData());
            }
            var res = resection(cloneSt, st, kvs, stPres, hdvdharcorrections, centeringCorrs);
            if (res.IsSuccess)
            {
                result.IsSuccess = true;
                culStResult.StN = cloneSt.N;
                culStResult.StE = cloneSt.E;
                culStResult.StZ = cloneSt.Z;
                culStResult.Res = res;
            }
            else
            {
                result.InnerException = res.InnerException;
            }
            return result;
        }

        [Description("后方交会")]
        private TotalAdjResultPackage resection(BaseApproximateValue St, ICoordinate st,
                                                IEnumerable<KeyValuePair<BaseApproximateValue, IAdjData>>
                                                    cpDatas,
                                                IEnumerable<StInstrPrecision> stPres,
                                                IEnumerable<BaseHdVdHarCorrection> hdvdharcorrections,
                                                IEnumerable<BaseCenteringCorr> centeringCorrs)
        {
            // Packs the reference points and observations, then adds the station, the corrections
            // and the instrument precision in this order.
            var pkg = new OneCycDataPackage();
            foreach (var x in cpDatas)
            {
                pkg.CycDatas.Add(x.Value);
                pkg.CycApproValues.Add(x.Key);
            }

            // St's coordinates serve as a reference for CountST only when St is IsReferable. If
            // that attempt fails, CountST is retried without a reference.
            var refCoord = St.IsReferable ? st : null;
            var approResult = BaseAdjustor.CountST(cpDatas.ToList(), refCoord, St.StationHeight);
            if (!approResult.IsSuccess && refCoord != null)
            {
                approResult = BaseAdjustor.CountST(cpDatas.ToList(), null, St.StationHeight);
            }
            // 计算测站近似坐标
            if (approResult.IsSuccess)
            {
                St.N = approResult.Content.N;
                St.E = approResult.Content.E;
                St.Z = approResult.Content.Z;
                St.IsReferable = true;
            }
            else
            {
                // When neither attempt succeeds, the adjustment starts from the caller's
                // coordinates.
                St.N = st.N;
                St.E = st.E;
                St.Z = st.Z;
            }
            pkg.CycApproValues.Add(St);
            pkg.HdVdHarCorrections.AddRange(hdvdharcorrections);
            pkg.CenteringCorrections.AddRange(centeringCorrs);
            pkg.StPrecisions.AddRange(stPres);

            // A clone keeps the shared settings unchanged; CalAdjustAcc is set again on the copy.
            var rescParam = resectionParam.Clone();
            rescParam.CalAdjustAcc = true;
            var adjustor = new BaseAdjustor(rescParam);
            // The inner adjustor's messages are forwarded only when LogDetail is set.
            adjustor.AdjustLogMsgEvent += (msg, s) =>
                                              {
                                                  if (!LogDetail) return;
                                                  AdjustLogMsgEvent?.Invoke(msg);
                                              };
            return adjustor.NEZInDirectAdjust(pkg, false);
        }

        /// <summary>
        /// Carries a resection result: the station coordinates and, for the full adjustment, the
        /// result package whose Dxx and Dzz give the station covariance.
        /// </summary>
        private class CulStResult
        {
            public double StE { get; internal set; }

            public double StN { get; internal set; }

            public double StZ { get; internal set; }

            public TotalAdjResultPackage Res { get; set; }
        }
        #endregion

        #region  ///求目标点近似坐标
        /// <summary>
        /// Computes a target coordinate from a copy of the station's coordinates and instrument
        /// height. vd comes from the slope distance and the converted vertical angle, and any
        /// per-target correction is added before CulCoordinate runs.
        /// </summary>
        private static ICoordinate CalTargetApproCoord(
            BaseApproximateValue stAppro,
            IAdjData d,
            double TargetHeight,
            double azimuth,
            double hd,
            BaseHdVdHarCorrection baseHdVdHar = null)
        {
            ICoordinate coordinate = new Coordinate();
            var StCoord =
                new BaseStData
                {
                    N = stAppro.N,
                    E = stAppro.E,
                    Z = stAppro.Z,
                    STATION_HIGHT = stAppro.StationHeight,
                };

            var leftVar = AngCoordCaculater.GetLeftVar(d.dAvgVar);
            var sd = d.dAvgSD;
            var vd = AngCoordCaculater.GetVD(sd, leftVar);
            if (baseHdVdHar == null)
            {

                AngCoordCaculater.CulCoordinate(StCoord,
                                                coordinate,
                                                TargetHeight,
                                                azimuth,
                                                hd,
                                                vd);
            }
            else
            {
                // Corrections are added with the same scaling as the centering step: seconds
                // divided by 3600 into degrees, and the distance and height offsets divided by
                // 1000.
                azimuth = AngCoordCaculater.CastAzimuth(azimuth + baseHdVdHar.HarAppend / 3600);
                hd += baseHdVdHar.HdAppend / 1000;
                vd += baseHdVdHar.VDAppend / 1000;
                AngCoordCaculater.CulCoordinate(StCoord,
                               coordinate,
                               TargetHeight,
                               azimuth,
                               hd,
                               vd);
            }

            return coordinate;
        }


        #region TraverseTool

        /// <summary>
        /// Orients one station on a named backsight and fails when no observation has that name.
        /// </summary>
        public static CommonExecuteResult InferOneStData(IEnumerable<BaseAdjData> datas, IBaseStData station, ICoordinate baseDir, string baseDirName)
        {
            var basedata = datas.FirstOrDefault(t => t.POINT_NAME == baseDirName);
            if (basedata == null)
            {
                return new CommonExecuteResult(new Exception("后视方向没有测量"));
            }
            InferOneStData(datas, station, baseDir, basedata);
            return CommonExecuteResult.Success;
        }

        public static void InferOneStData(IEnumerable<BaseAdjData> datas, IBaseStData station, ICoordinate baseDir, BaseAdjData dirData)
        {
            // Orientation = azimuth to the backsight − the backsight's direction. For example, 45°
            // − 10° = 35°, so a target read at 100° gets an azimuth of 135°.
            var azimuth0 = AngCoordCaculater.GetAzimuth(station.N, station.E, baseDir.N, baseDir.E, OutPutFormat.Degree);
            var avgBase = azimuth0 - dirData.AdjustAngle;
            foreach (var d in datas)
            {
                var azimuth = AngCoordCaculater.CastAzimuth(d.AdjustAngle + avgBase);
                AngCoordCaculater.CulCoordinate(d, d.TargetHeight, d.dAvgSD,
                    azimuth, d.dAvgVar, station);
                // Accuracies use a default InstrumentPrecision and a count of 1. AccX, AccY and
                // AccZ are the square roots of the covariance diagonal.
                var dnez = BaseAdjustor.GetDnez(new InstrumentPrecision(), azimuth, d.dAvgVar, d.dAvgSD, 1);
                d.dCorrectAzimuth = azimuth;
                d.AccX = Math.Sqrt(dnez[0, 0]);
                d.AccY = Math.Sqrt(dnez[1, 1]);
                d.AccZ = Math.Sqrt(dnez[2, 2]);
            }
        }
        #endregion
        #endregion       
    }
}

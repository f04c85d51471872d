/*
 * Adjusts one cycle of traverse observations by comparing two rigorous NEZ adjustments and keeping
 * the one that suits the data better. CalOneCycDatas builds a pure traverse and a whole-network
 * traverse. GetTraverseAndAppro then takes the classic closure error and pushes approximate
 * coordinates out to side points through inferSubWeb. CalOne runs BaseAdjustor on a cloned
 * package, once with the snapshot approximations and once with the package's own, and keeps the
 * run whose non-control points moved less. CalDetailPointValues and, for networks, CalAll then
 * fill in the remaining points. Logs go to the event and to two optional sinks, which CalTraverse
 * writes to two files.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using TMOS_DAL.MODEL;
using TMOS_BLL.OperationBLL.SaveAs;
using System.Text;
using System.IO;
using AlveTix;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [CalMethodDescription("TraverseAdjustment", IsCalVerByAdjustor = true, IsEnableCulVerByCoordDirectly = true,
       IsNeedLastCycOrglData = false, IsNeedBaseCycOrglData = false, IsAllowUseOrglDReplacement = false, AjdustorClass = typeof(TraverseAdjustor))]
    public class TraverseAdjustor : IAdjust
    {
        /// <summary>
        /// Copied onto every BaseAdjustor created here, so detail logging follows this adjustor's
        /// setting.
        /// </summary>
        public bool IsLogDetail { get; set; }

        public event Action<string, object> AdjustLogMsgEvent;
        /// <summary>
        /// Sends a message to event subscribers only, without the two inference sinks that AllLog
        /// also feeds.
        /// </summary>
        void AdjustLogMsgBroadCast(string str)
        {
            AdjustLogMsgEvent?.Invoke(str, this);
        }

        /// <summary>
        /// Shared template for the traverse adjustments. CalOne and CalAll each pass their own
        /// Clone() of it to BaseAdjustor rather than this instance. CalDetailPointValues uses
        /// input.CalParam instead.
        /// </summary>
        static CalParam TraverseCalArgs = new CalParam()
        {
            DVPV = 0.001,
            ReCalStudyPoint = false,
            SetWeightMethod = SetWeightMethod.ReadOldW,
            NezCombAdj = false,
            MaxIterationTimes = 15,
            CoordAppIterateStepLen = 100,
            CalAdjustAcc = true,
            UseZeroAngle = true,
            IsUseInterationSolveMatrix = true,
            IsUseUniqueHdObs = false
        };

        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// Optional sink for messages from the first CalOne run and from AllLog. CalTraverse
        /// collects it into its first log file.
        /// </summary>
        Action<string> logSimpleInferCal { get; set; }
        /// <summary>
        /// Optional sink for messages from the second CalOne run, whose starting values come from
        /// the closure inference, and from AllLog. CalTraverse collects it into its second log
        /// file.
        /// </summary>
        Action<string> logClosureInferCal { get; set; }
        /// <summary>
        /// Fans one message out to the event and to both sinks, so text logged here appears in both
        /// CalTraverse log files.
        /// </summary>
        void AllLog(string log)
        {
            AdjustLogMsgEvent?.Invoke(log, this);
            logSimpleInferCal?.Invoke(log);
            logClosureInferCal?.Invoke(log);
        }

        [Description("导线近似平差+严密平差")]
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var re = new CommonExecuteResult<TMOSTotalAdjResultPackage>();
            re.Content = new TMOSTotalAdjResultPackage(input);
            // Cycs is not read again; the method works on input.UnAdjustCycData directly.
            var Cycs = input.UnAdjustCycData;
            var Csps = input.Csps;
            var StInstrPrecisions = input.GetStInstrPrecisions();
            var package = input.GetPackage();

            //主坐标推算导线
            var pureTraverseSorter = new CTraverseSorter();
            // CTraverseSorter reports through a two-argument callback. The sender argument is
            // dropped and the text is forwarded to event subscribers only.
            pureTraverseSorter.MsgBroadCast = (msg, s) => { AdjustLogMsgBroadCast(msg); };
            var traverseDatas = pureTraverseSorter.GetPureTraverseDatas(input.UnAdjustCycData, Csps, StInstrPrecisions, input.HarExcludeDatas, input.HDExcludeDatas, PathChooseRule.IterationForLenth);
            //整体推算导线
            var WholetraverseDatas = BaseAdjustor.GetTraverseDatas(package, msg => AdjustLogMsgBroadCast(msg));
            // When no pure traverse can be sorted out, the whole-network traverse stands in. The
            // closure computation then runs on it too.
            if (traverseDatas is null) traverseDatas = WholetraverseDatas;

            var getCul = new List<CulCyc>(0);
            System.Collections.Generic.List<BaseApproximateValue> useApps;
            // useApps receives copies of the package approximations, taken after the network
            // inference and before the closure-based coordinates are written back by inferSubWeb.
            var closureError = GetTraverseAndAppro(package.CycApproValues, input.UnAdjustCycData,
                traverseDatas, WholetraverseDatas, out useApps);
            //能得到导线坐标，使用导线坐标为严密迭代的初差,闭合差才有意义
            TraverseDatas adjustTraverse = WholetraverseDatas;
            // The closure error is only meaningful when the traverse coordinates could be
            // computed. In that case the closure is stored and logged. Side and detail
            // observations are removed from the package, and the pure traverse becomes the
            // adjustment traverse.
            if (closureError.IsSuccess)
            { 
                re.Content.ClosureError = closureError.Content;
                AllLog(closureError.Content.ToString());
                // pickUpDetailPoint removes entries from package.CycDatas in place, so both CalOne
                // runs below see only control and traverse observations.
                getCul = pickUpDetailPoint(Csps, package, traverseDatas);
                adjustTraverse = traverseDatas;
            }

            // First run: non-control approximations are overwritten with the useApps snapshot. Its
            // messages go to the event and the first sink.
            var adjsResult = CalOne(input, package, adjustTraverse, useApps, msg => 
            {
                AdjustLogMsgEvent?.Invoke(msg, this);
                logSimpleInferCal?.Invoke(msg);
            });
            // A failure of the first run aborts the whole cycle, even though the second run might
            // have succeeded.
            if (!adjsResult.IsSuccess) 
                return new CommonExecuteResult<TMOSTotalAdjResultPackage>(adjsResult.InnerException);

            if (closureError.IsSuccess)
            {
                // Second run: the empty list leaves the package's current approximations
                // untouched. These come from the closure inference, and their messages go to the
                // second sink.
                var algAdjsResult = CalOne(input, package,adjustTraverse,
                new List<BaseApproximateValue>(0), msg =>
                {
                    AdjustLogMsgEvent?.Invoke(msg, this);
                    logClosureInferCal?.Invoke(msg);
                });
                // The closure-based run is kept only if it succeeded and its average coordinate
                // movement is strictly smaller. On a tie the first run stays.
                if(algAdjsResult.IsSuccess && algAdjsResult.AvgHorCoordCorrection < adjsResult.AvgHorCoordCorrection)
                {
                    Console.WriteLine($"{nameof(TraverseAdjustor)}.{nameof(CalOneCycDatas)}：使用近似平差结果为迭代初始值");
                    adjsResult = algAdjsResult;
                }
                else
                {
                    Console.WriteLine($"{nameof(TraverseAdjustor)}.{nameof(CalOneCycDatas)}：使用普通推算为迭代初始值");
                }
            }
            else
            {
                Console.WriteLine($"{nameof(TraverseAdjustor)}.{nameof(CalOneCycDatas)}：使用普通推算为迭代初始值");
            }

            re.IsSuccess = true;
            // Fixes the adjusted points and infers the remaining detail points from them. The
            // inferred coordinates are also written back into input.UnAdjustCycData.
            var detailPoints = CalDetailPointValues(input, adjsResult.AdjResults);
            AllLog(DisplayNEResultLog(adjsResult.AdjResults, detailPoints));
            // A second, wider adjustment is only attempted for a closed network that is not a
            // single traverse, and only when fewer points were adjusted than approximations exist.
            // That means some points were left out of the traverse adjustment.
            if (closureError.IsSuccess && closureError.Content.TraverseType != TraverseType.SingleTraverse && 
                adjsResult.AdjResults.Count < useApps.Count)
            {
                adjsResult = CalAll(input, adjsResult.AdjResults, detailPoints, AllLog);
            }

            // getCul stays empty unless the closure succeeded, because only then were detail
            // observations picked out of the package.
            re.Content.DetailPointsResults.AddRange(getCul);
            re.Content.Results.AddRange(input.UnAdjustCycData);
            re.Content.TotalAdjResultPackages.Add(adjsResult);

            return re;
        }

        /// <summary>
        /// Runs one NEZ indirect adjustment and scores it by the average displacement of
        /// non-control points from their starting coordinates. CalOneCycDatas compares this score
        /// across its two runs.
        /// </summary>
        TotalAdjResultPackage CalOne(AdjustInput input,OneCycDataPackage oneCycDataPackage,TraverseDatas adjustTraverse,
             List<BaseApproximateValue> useApps,Action<string> log)
        {
            // The work is done on the DeepClone of the package and a Clone of the traverse. Both
            // runs therefore start from the same package and traverse objects, which are left
            // unchanged.
            var newOneCycDataPackage = oneCycDataPackage.DeepClone();
            var newtraverse = adjustTraverse.Clone();

            // Only non-control points take the supplied coordinates, so control coordinates are
            // never replaced. With an empty useApps list nothing changes.
            foreach (var item in newOneCycDataPackage.CycApproValues)
            {
                var app = useApps.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if(app is not null && !app.IsControlPoint)
                {
                    item.N = app.N;
                    item.E = app.E;
                    item.Z = app.Z;
                }
            }
            // Snapshot of the starting coordinates, taken before adjustment, so the movement
            // caused by the adjustment can be measured afterwards.
            var startApps = newOneCycDataPackage.CycApproValues.Select(t => t.Clone()).ToList();

            var tmpTraverseCalArgs = TraverseCalArgs.Clone();
            var nezAdjustor = new BaseAdjustor(tmpTraverseCalArgs);
            nezAdjustor.IsLogDetail = this.IsLogDetail;
            nezAdjustor.AdjustLogMsgEvent += (msg, s) =>
            {
                Console.WriteLine("TraverseAdjustor.CalOne:");
                log?.Invoke(msg);
            };

            // 平差
            var adjsResult = nezAdjustor.NEZInDirectAdjust(newOneCycDataPackage, newtraverse);
            DirectionNetAdjustor.ArrangeResults(input, adjsResult);

            // count starts at 1, so the first contributing point is passed to GetAvg as index 1.
            // If every point is skipped, the score stays 0.
            double avgHorCoordChange = 0;
            int count = 1;
            foreach (var orglApps in startApps)
            {
                var adj = adjsResult.AdjResults.FirstOrDefault(t => t.POINT_NAME == orglApps.POINT_NAME);
                // Points with no adjusted result and control points are skipped, so only unknown
                // points affect the score.
                if(adj is null || adj.IsControlPoint)
                {
                    continue;
                }

                // The length includes the Z difference, not just N and E. For example, a point
                // that moves by 0.003 in N and 0.004 in E with no change in Z contributes a vector
                // length of 0.005.
                avgHorCoordChange = MathTool.GetAvg(avgHorCoordChange,
                    VectorTool.GetLenght(orglApps.N - adj.N, orglApps.E - adj.E, orglApps.Z - adj.Z), count++);
            }
            adjsResult.AvgHorCoordCorrection = avgHorCoordChange;

            return adjsResult;
        }

        /// <summary>
        /// 未知点验后，再次平差
        /// </summary>
        /// <param name="input"></param>
        /// <param name="cps"></param>
        /// <param name="detailPoints"></param>
        /// <returns></returns>
        TotalAdjResultPackage CalAll(AdjustInput input, List<BaseAdjResult> cps, List<BaseApproximateValue> detailPoints, Action<string> log)
        {
            // Starts from input.GetPackage() rather than the package trimmed in CalOneCycDatas, so
            // detail observations take part in this adjustment.
            var package = input.GetPackage();

            var tmpTraverseCalArgs = TraverseCalArgs.Clone();
            var nezAdjustor = new BaseAdjustor(tmpTraverseCalArgs);
            nezAdjustor.IsLogDetail = this.IsLogDetail;

            var traverseDatas = BaseAdjustor.GetTraverseDatas(package, msg => AdjustLogMsgBroadCast(msg));

            var haveInferPoints = new List<string>(cps.Count);
            // Points already adjusted are held fixed as horizontal and vertical control at their
            // adjusted values. Of these, the points that were not control originally are recorded
            // in haveInferPoints so their flags can be reset afterwards. Other points only receive
            // the detail-point approximations as starting values.
            foreach (var msp in package.CycApproValues)
            {
                var eAdj = cps.FirstOrDefault(t => t.POINT_NAME == msp.POINT_NAME);

                if (eAdj is not null)
                {
                    msp.IsControlPoint = true;
                    msp.IsVerControlPoint = true;
                    msp.SetValue(eAdj);
                    if (!eAdj.IsControlPoint)
                    {
                        haveInferPoints.Add(eAdj.POINT_NAME);
                    }
                }
                else
                {
                    var app = detailPoints.FirstOrDefault(t => t.POINT_NAME == msp.POINT_NAME);

                    if(app is not null)
                    {
                        msp.SetValue(app);
                    }
                }
            }

            nezAdjustor.AdjustLogMsgEvent += (msg, s) =>
            {
                log?.Invoke(msg);
            };

            // The event handler is attached before this call, so its messages reach the log
            // callback.
            var adjsResult = nezAdjustor.NEZInDirectAdjust(package, traverseDatas);
            // Flags and coordinates are only pushed back to the observations when the adjustment
            // succeeds. On failure the temporary control flags remain on the package points.
            if (adjsResult.IsSuccess)
            {
                foreach (var msp in package.CycApproValues)
                {
                    // Reverts the temporary control status so that only real control points are
                    // reported as control. The coordinates are then copied to every observation
                    // that targets the point.
                    if (haveInferPoints.Contains(msp.POINT_NAME))
                    {
                        msp.IsControlPoint = false;
                        msp.IsVerControlPoint = false;
                    }

                    foreach (var obv in input.UnAdjustCycData.Where(t => t.POINT_NAME == msp.POINT_NAME))
                    {
                        obv.SetValue(msp);
                        obv.IsControlPoint = msp.IsControlPoint;
                    }
                }
            }

            // Points in haveInferPoints carry the "(网点)" tag in the table, which sets them apart
            // from real control points.
            AllLog(DisplayNEResultLog(adjsResult.AdjResults, package.CycApproValues, haveInferPoints.ToArray()));
            return adjsResult;
        }

        /// <summary>
        /// Builds a text table of the adjusted results with control points first. It then appends
        /// the approximations that have no result, showing their a priori accuracies in place of
        /// posterior ones. The traverseNetPts tag takes precedence over the control tag.
        /// </summary>
        static string DisplayNEResultLog(List<BaseAdjResult> Results, List<BaseApproximateValue> apps,params string[] traverseNetPts)
        {
            var table = new ConsoleTable(Results.Count, 5);
            table.ColumnWidth = 18;
            table.SetTitle("平差坐标及其后验精度");
            table.SetColumns(new string[] {
                    "点名",
                    "N(m)",
                    "E(m)",
                    "N精度(mm)",
                    "E精度(mm)"});

            List<string> pointNames = new List<string>(Results.Count);

            string[] row = new string[5];
            int i = 0;
            // Convert.ToInt32 maps true to 1, so descending order places control points before
            // unknown points.
            foreach (var item in Results.OrderByDescending(t=>Convert.ToInt32(t.IsControlPoint)))
            {
                pointNames.Add(item.POINT_NAME);
                i = 0;
                row[i++] = item.POINT_NAME + (traverseNetPts.Contains(item.POINT_NAME) ? "(网点)" : (item.IsControlPoint ? "(控制点)" : string.Empty));
                row[i++] = item.N.ToString("F4");
                row[i++] = item.E.ToString("F4");
                // Control points have no posterior accuracy, so their accuracy cells are left
                // blank.
                if (!item.IsControlPoint)
                {
                    row[i++] = item.AccX.ToString("F3");
                    row[i++] = item.AccY.ToString("F3");
                }
                else
                {
                    row[i++] = " ";
                    row[i++] = " ";
                }
                table.AddRow(row);
            }


            // Only points absent from Results are added here, so each point name appears at most
            // once across both parts of the table.
            foreach (var item in apps)
            {
                if(pointNames.Contains(item.POINT_NAME))
                {
                    continue;
                }

                table.AddRow( new string[] {
                    item.POINT_NAME + (traverseNetPts.Contains(item.POINT_NAME) ? "(网点)" : (item.IsControlPoint ? "(控制点)" : string.Empty)),
                    item.N.ToString( "F4"),
                    item.E.ToString("F4"),
                    item.NPrioriAccuracy.ToString( "F3"),
                    item.EPrioriAccuracy.ToString("F3")});
            }
            return table.ToString();
        }

        [Description("从包中，取走碎步点，或者非导线点，保留控制点，导线点")]
        static List<CulCyc> pickUpDetailPoint(List<IAdjIniPoint> msps, OneCycDataPackage oneCycDataPackage,TraverseDatas pureTraverse)
        {
            var getCul = new List<CulCyc>(100);
            // This is a deferred query, so the detail-point names are re-read from msps on every
            // Contains call.
            var cpoint = msps.Where(c => c.IsDetailPoint).Select(t => t.POINT_NAME);
            // The index only advances when an entry is kept. After RemoveAt, the next entry shifts
            // into the same index, so no entry is skipped.
            for (var countpoint = 0; countpoint < oneCycDataPackage.CycDatas.Count;)
            {
                var Cy = oneCycDataPackage.CycDatas[countpoint] as CulCyc;
                var msp = msps.FirstOrDefault(t => t.POINT_NAME == Cy.POINT_NAME);
                if (msp is not null && msp.IsControlPoint)
                {
                    countpoint++;
                    continue;
                }

                if (cpoint.Contains(Cy.POINT_NAME) || !pureTraverse.TraverseNetPoints.Contains(Cy.POINT_NAME))
                {
                    getCul.Add(Cy);
                    oneCycDataPackage.CycDatas.RemoveAt(countpoint);
                    continue;
                }

                countpoint++;
            }
            return getCul;
        }

        /// <summary>
        /// 导线近似平差，输入纯导线数据
        /// </summary>
        /// <param name="allApps"></param> 近似点，近似平差的点，包含了导线点+控制点+部分人工输入的点
        /// <param name="allPoints"></param>全数据，包含了碎步点的数据
        /// <param name="pureTraverse"></param> 纯导线的点和观测，且是提取排序的点方案
        /// <param name="wholeTraverse"></param> 将全部观测值当作一个整体的包
        /// <returns></returns>
        [Description("导线近似平差，输入纯导线数据")]
        public CommonExecuteResult<ClosureError> GetTraverseAndAppro(IEnumerable<BaseApproximateValue> allApps,
            List<CulCyc> allPoints, TraverseDatas pureTraverse, TraverseDatas wholeTraverse, out List<BaseApproximateValue> simpleApps)
        {
            // Collects the approximations for every station and target in traverse order, with no
            // duplicates. These are the only points that GetClosureError is given.
            var helpPointss = new List<BaseApproximateValue>(pureTraverse.OrderStDatas.Count + 2);
            foreach (var std in pureTraverse.OrderStDatas)
            {
                var k = allApps.FirstOrDefault(t => t.POINT_NAME == std.StationName);
                if (k is not null && !helpPointss.Contains(k))
                {
                    helpPointss.Add(k);
                }

                foreach (var p in std.Datas)
                {
                    k = allApps.FirstOrDefault(t => t.POINT_NAME == p.POINT_NAME);
                    if (k is not null && !helpPointss.Contains(k))
                    {
                        helpPointss.Add(k);
                    }
                }
            }

            
            // The whole-network inference always runs. Its result is only used for the side-point
            // pass when the closure computation fails.
            var tInferInput = new TraverseInferInput(wholeTraverse, allApps);
            var infor = new TraverseNetInferor();
            infor.AdjustLogMsgEvent += msg =>
            {
                Console.WriteLine("TraverseAdjustor.GetTraverseAndAppro.InferApproximateValues:");
                Console.WriteLine(msg);
                AllLog(msg);
            };
            var tinferResult = infor.InferApproximateValues(tInferInput);


            // The copies are taken here, after the network inference but before inferSubWeb writes
            // side-point coordinates into allApps.
            simpleApps = allApps.Select(t => t.Clone()).ToList();

            var offclosureInferor = new TraverseClassicInferor();
            offclosureInferor.AdjustLogMsgEvent += msg =>
            {
                Console.WriteLine("TraverseAdjustor.GetTraverseAndAppro.GetClosureError:");
                Console.WriteLine(msg);
                AllLog(msg);
            };

            List<BaseApproximateValue> closureInferedPoints;
            var re = offclosureInferor.GetClosureError(pureTraverse, helpPointss, out closureInferedPoints);

            // Control points missing from the closure output are appended, so inferSubWeb can use
            // them as stations or backsights.
            foreach (var p in allApps.Where(p => p.IsControlPoint))
            {
                if (closureInferedPoints.FirstOrDefault(t => t.POINT_NAME == p.POINT_NAME) is null)
                {
                    closureInferedPoints.Add(p);
                }
            }

            // On success, side points are inferred from the closure-adjusted coordinates.
            // Otherwise the network-inferred approximations are the base.
            if (re.IsSuccess)
            {
                Console.WriteLine("TraverseAdjustor.GetTraverseAndAppro.GetClosureError:");
                Console.WriteLine(re.Content.ToString());
                inferSubWeb(allApps, closureInferedPoints, allPoints);
                AllLog(LogApp(closureInferedPoints));
            }
            else
            {
                inferSubWeb(allApps, tinferResult.Content.ApproximateValues, allPoints);
            }
            
            
            return re;
        }

        /// <summary>
        /// Lists approximations grouped by the station that inferred them. The groups follow the
        /// order in which each InferBySt value first appears.
        /// </summary>
        static string LogApp(IEnumerable<BaseApproximateValue> apps)
        {
            var table = new ConsoleTable(apps.Count(), 5);
            table.ColumnWidth = 18;
            table.SetTitle("导线近似平差坐标值");
            table.SetColumns(new string[] {
                    "点名",
                    "N(m)",
                    "E(m)",
                    "Z(m)",
                    ""});

            // sts lists the distinct InferBySt values, which sets the group order in the loop
            // below.
            var sts = BaseAdjustor.SelectDistinct(apps, t => t.InferBySt);
            foreach (var bg in apps.GroupBy(t => t.InferBySt).OrderBy(t => sts.IndexOf(t.Key)))
            {
                foreach (var item in bg)
                {
                    // Only four cells are supplied, so the fifth column, whose header is empty, is
                    // not filled.
                    table.AddRow(new string[] {
                        item.POINT_NAME + (item.IsControlPoint ? "(控制点)" : ""),
                        item.N.ToString( "F4"),
                        item.E.ToString("F4"),
                        item.Z.ToString("F4")});
                }
            }
            return table.ToString();
        }

        /// <summary>
        /// Extends the set of known points by one observation step at a time. A new point is added
        /// to haveInferPoints and later serves as a station within this same loop, because the loop
        /// re-reads Count on every pass. Coordinates are written into the allApps objects.
        /// </summary>
        void inferSubWeb(IEnumerable<BaseApproximateValue> allApps, List<BaseApproximateValue> haveInferPoints, List<CulCyc> allPoints)
        {
            for (int i = 0; i < haveInferPoints.Count; i++)
            {
                var st = haveInferPoints[i];
                var busObvs = allPoints.Where(t => t.StationName == st.POINT_NAME);
                foreach (var subObv in busObvs)
                {
                    // Targets that already have coordinates are left alone, so a point is only
                    // inferred once.
                    if (haveInferPoints.FirstOrDefault(t => t.POINT_NAME == subObv.POINT_NAME) is not null)
                    {
                        continue;
                    }

                    var app = allApps.FirstOrDefault(t => t.POINT_NAME == subObv.POINT_NAME);
                    // Points fixed in both position and height are not overwritten, and targets
                    // with no approximation cannot receive a value.
                    if (app is null || (app.IsControlPoint && app.IsVerControlPoint))
                    {
                        continue;
                    }

                    foreach (var bsObv in busObvs)
                    {
                        if (bsObv.POINT_NAME == subObv.POINT_NAME)
                        {
                            continue;
                        }

                        var bsApp = haveInferPoints.FirstOrDefault(t => t.POINT_NAME == bsObv.POINT_NAME);
                        if (bsApp is null)
                        {
                            continue;
                        }

                        // The station orientation is the azimuth to a known backsight minus that
                        // backsight's observed direction. Adding the target's direction gives the
                        // target's azimuth. For example, with angles in degrees: an azimuth of 30,
                        // a backsight reading of 10 and a target reading of 350 give 370, which
                        // CastAzimuth brings back into azimuth range.
                        var bstStApAng = AngCoordCaculater.GetAzimuth(st.N, st.E, bsApp.N, bsApp.E);
                        var lenKtAng = bstStApAng - bsObv.AdjustAngle;
                        var ktSubAppAng = AngCoordCaculater.CastAzimuth(subObv.AdjustAngle + lenKtAng);

                        Coordinate appsub = new Coordinate();
                        // The target coordinate is computed from the station's coordinates, the
                        // averaged slope distance, the vertical value and the target height.
                        AngCoordCaculater.CulCoordinate(appsub, subObv.TargetHeight,
                            subObv.dAvgSD, ktSubAppAng, subObv.dAvgVar, new BaseStData(st));

                        TraverseNetInferor.SetAppAvgCoordinate(app, appsub);
                        haveInferPoints.Add(app);
                        // Only the first usable backsight is used for each target. Later
                        // backsights at the same station are not tried.
                        break;
                    }
                }
            }
        }

        [Description("计算碎步点")]
        List<BaseApproximateValue> CalDetailPointValues(AdjustInput input, List<BaseAdjResult> adjResults)
        {
            var package = input.GetPackage();

            var approAndNehAdjPoints = new List<BaseApproximateValue>(adjResults.Count);
            foreach (var pro in adjResults)
            {
                var app = package.CycApproValues.FirstOrDefault(t => t.POINT_NAME == pro.POINT_NAME);
                if(app is null)
                {
                    continue;
                }
                // Only points that were not control already are recorded, so their flags are the
                // ones reverted after inference.
                if (!app.IsControlPoint)
                { 
                    approAndNehAdjPoints.Add(app); 
                }

                app.IsControlPoint = true;
                app.IsVerControlPoint = true;
                app.N = pro.N;
                app.E = pro.E;
                app.Z = pro.Z;
                // Adjusted points become full control points with their adjusted coordinates and
                // accuracies, so inference treats them as fixed.
                app.SetDxyz(pro.AccX, pro.AccY, pro.AccZ);
            }

            package.CycApproValues.ForEach(t => t.InferTimes = 0);

            var adjustor = new BaseAdjustor(input.CalParam);
            adjustor.IsLogDetail = this.IsLogDetail;

            // The traverse comes from the package after the control flags have been set.
            var traverse = adjustor.GetTraverseDatas(package);

            //碎步点推算的几何路线越多越好
            var inferResult = adjustor.InferApproximateValues(package, traverse);

            // The flags are reverted before the success check, so they are restored whichever way
            // inference goes.
            approAndNehAdjPoints.ForEach(t =>
            {
                t.IsControlPoint = false;
                t.IsVerControlPoint = false;
            });

            if (!inferResult.IsSuccess)
            {
                // On failure, the package approximations are returned as they stand, including the
                // adjusted coordinates written above.
                return package.CycApproValues;
            }

            // Each inferred coordinate is copied to every observation that targets that point.
            foreach (var ine in inferResult.Content.ApproximateValues)
            {
                foreach (var ap in input.UnAdjustCycData.Where(t => t.POINT_NAME == ine.POINT_NAME))
                {
                    ap.N = ine.N;
                    ap.E = ine.E;
                    ap.Z = ine.Z;
                }
            }

            return inferResult.Content.ApproximateValues;
        }

        public static TraverseApiResult Test()
        {
            var file1Path = @"E:\D\sample\T-MOS\ConsoleText\导线测试数据\";
            var testFile = @"第8个较差大，第10和第11不算\8.0第八个测试\1731915675801.in2";
            return CalTraverse(File.ReadAllText(Path.Combine(file1Path, testFile)), Path.Combine(file1Path, Path.GetDirectoryName(testFile), Path.GetFileNameWithoutExtension(testFile) + "_南方结果.txt"));
        }
        /// <summary>
        /// Parses the input text and runs CalOneCycDatas with both sinks enabled. It writes the two
        /// logs to files derived from logFile, and the result then carries the closure error and
        /// the observation coordinates. The log files are written even when the adjustment fails.
        /// </summary>
        public static TraverseApiResult CalTraverse(string content, string logFile)
        {
            var re = new TraverseApiResult();
            var adjInput = new AdjustInput();
            var cr = adjInput.ReadFromString(new ResultDataSaveToKeSha(), content);
            if (!cr.IsSuccess)
            {
                re.isSuccess = false;
                re.errorMsg = cr.ErrorMessage;
                return re;
            }

            var logger1 = new StringBuilder(10000);
            var logger2 = new StringBuilder(10000);
            var adjustor = new TraverseAdjustor();
            adjustor.IsLogDetail = true;
            adjustor.logSimpleInferCal = msg =>
            {
                logger1.Append(msg);
            };
            adjustor.logClosureInferCal = msg => 
            {
                logger2.Append(msg);
            };
            var result = adjustor.CalOneCycDatas(adjInput);

            var dir = Path.GetDirectoryName(logFile);
            var fileWithoutExt = Path.GetFileNameWithoutExtension(logFile);
            var fileExt = Path.GetExtension(logFile);
            // For example, a log path of result.txt produces result(1).txt for the first sink and
            // result(2).txt for the second.
            var logFile1 = Path.Combine(dir, fileWithoutExt + "(1)" + fileExt);
            var logFile2 = Path.Combine(dir, fileWithoutExt + "(2)" + fileExt);
            // re.log holds the two log file paths joined by CRLF, not the log text.
            re.log = string.Join("\r\n", logFile1,logFile2);


            var writeResult = AlveTix.FileHelper.CreateFile(logFile1, logger1.ToString());
            if (!writeResult.IsSuccess)
            {
                re.errorMsg = "写日志错误：" + writeResult.ErrorMessage;
            }
            // If both writes fail, the second error message replaces the first. Neither failure
            // changes isSuccess.
            writeResult = AlveTix.FileHelper.CreateFile(logFile2, logger2.ToString());
            if (!writeResult.IsSuccess)
            {
                re.errorMsg = "写日志错误：" + writeResult.ErrorMessage;
            }


            if (!result.IsSuccess)
            {
                re.isSuccess = false;
                re.errorMsg = result.ErrorMessage;
                return re;
            }

            if (result.Content.ClosureError is not null)
            {
                re.SetValue(result.Content.ClosureError);
            }

            re.SetValue(result.Content.Results);
            re.isSuccess = true;

            // The serialized result is only printed to the console when a debugger is attached.
            if (Debugger.IsAttached)
            {
                var jsSerializer = new JavaScriptSerializer();
                var json = jsSerializer.Serialize(re);
                Console.WriteLine(json);
            }

            return re;
        }

        /// <summary>
        /// Does no further processing of the cycles and always returns Success.
        /// </summary>
        public QuariLor.CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            return QuariLor.CommonExecuteResult.Success;
        }
    }
}

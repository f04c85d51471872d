/*
 * Runs a least-squares adjustment of a traverse network from one cycle of observations. Stations
 * are ordered first, and approximate coordinates can optionally be re-inferred. Each point and
 * station is then given unknown-parameter columns, and each observation and constraint is given
 * matrix rows. Lengths are scaled by 1000 before the working matrices are formed. A plane or
 * combined iteration follows, and the heights can then be adjusted separately. The
 * approximate-value objects hold the index fields that every later step reads, so column
 * assignment must come before constraint pruning, row numbering, scaling and matrix building, in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线网的平差程序 
    /// </summary>
    public sealed partial class BaseAdjustor
    {
        /// <summary>
        /// 单位权中误差
        /// </summary>
        public const double UnitSigma = 1d;
        /// <summary>
        /// 弧度换算秒
        /// </summary>
        public const double UnitParam = 206264.80624709636;

        /// <summary>
        /// Prepares the plane or combined adjustment by editing the passed lists and objects in
        /// place. Multipy scales the shared objects each time it runs, so a second call on the same
        /// inputs scales them by 1000 again.
        /// </summary>
        private CommonExecuteResult<WokingMatrixs> InitialWorkingMatrix(
        List<HDData> hdDatas,
        List<HarData> harDatas,
        List<VDData> vdDatas,
        List<BaseApproximateValue> msps,
        List<TNAppendConstrain> appendConstrains)
        {
            #region 排除不属于平差范围内的水平约束条件、及高程约束条件
            // A constraint between two points that are fixed in both plane and height touches no
            // unknown, so it is dropped before any index work.
            appendConstrains.RemoveAll(d => d.P1.IsControlPoint && d.P1.IsVerControlPoint && d.P2.IsControlPoint && d.P2.IsVerControlPoint);
            // This is a deferred query, so it is re-enumerated on each Contains call below and
            // reflects msps at that moment.
            var pns = msps.Select(t => t.POINT_NAME);
            // A constraint whose endpoint has no approximate value cannot be linearised, so it is
            // dropped.
            appendConstrains.RemoveAll(d => !pns.Contains(d.P1.POINT_NAME) || !pns.Contains(d.P2.POINT_NAME));
            #endregion
            SetApproximateValueIndex(msps, harDatas, hdDatas, vdDatas);
            // This runs after the columns are assigned and tests only IndexOfX. A constraint is
            // kept when at least one endpoint has plane unknowns, and a pair with only height
            // unknowns is also removed here.
            appendConstrains.RemoveAll(d => d.P1.IndexOfX == -1 && d.P2.IndexOfX == -1);
            // Rows are numbered only after pruning, so that constraint rows follow the observation
            // rows without gaps.
            SetDataValueIndex(harDatas, hdDatas, vdDatas, appendConstrains);
            // Every length, coordinate and height is multiplied by 1000; for example, a distance
            // of 12.345 becomes 12345. Directions and angles are not scaled.
            Multipy(hdDatas, vdDatas, msps, appendConstrains, 1000);
            return GetWokingMatrixs(hdDatas, harDatas, vdDatas, msps, appendConstrains);
        }


        [Description("设置近似值序号")]
        private static void SetApproximateValueIndex(List<BaseApproximateValue> msps, List<HarData> harDatas, List<HDData> hDDatas, List<VDData> vDDatas)
        {
            //设置测站定向角参数序号
            int index = 0;
            // Orientation columns come first, one per station that has at least one horizontal
            // direction, numbered 0, 1, 2 in msps order.
            foreach (var v in msps)
            {
                if (v.IsStation && harDatas.Exists(t => t.StationName == v.POINT_NAME))
                {
                    v.IndexOfAng = index++;
                }
                else
                {
                    v.IndexOfAng = -1;
                }
            }
            // Coordinate and height columns continue after the last orientation column. For
            // example, station A (free, with directions, distances and vertical data) and station
            // B (plane control, with directions and vertical data) give A Ang=0, B Ang=1, A X=2,
            // Y=3, Z=4, and B Z=5.
            var nextColumn = index;
            #region //设置参数序号
            foreach (var v in msps)
            {
                #region 两个方向
                // Plane control points are held fixed and get no X/Y columns, whatever
                // observations they have.
                if (v.IsControlPoint)
                {
                    v.IndexOfX = -1;
                    v.IndexOfY = -1;
                }
                else
                {
                    // A free point gets its X and Y columns, always as an adjacent pair, only if
                    // it appears as station or target in a direction or a distance.
                    if (harDatas.Exists(t => t.StationName == v.POINT_NAME || t.TargetName == v.POINT_NAME) || hDDatas.Exists(t => t.StationName == v.POINT_NAME || t.TargetName == v.POINT_NAME))
                    {
                        v.IndexOfX = nextColumn++;
                        v.IndexOfY = nextColumn++;
                    }
                    else
                    {
                        v.IndexOfX = -1;
                        v.IndexOfY = -1;
                    }
                }
                #endregion
                #region 一个方向
                // Height unknowns are decided independently of plane status, so a plane control
                // point can still get a Z column.
                if (v.IsVerControlPoint)
                {
                    v.IndexOfZ = -1;
                }
                else
                {
                    if (vDDatas.Exists(t => t.StationName == v.POINT_NAME || t.TargetName == v.POINT_NAME))
                    {
                        v.IndexOfZ = nextColumn++;
                    }
                    else
                    {
                        v.IndexOfZ = -1;
                    }
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Builds weight, misclosure and design matrices sized from the indexes set earlier. Each
        /// observation object counts as one row, while each constraint adds its FuncCount rows.
        /// </summary>
        private CommonExecuteResult<WokingMatrixs> GetWokingMatrixs(List<HDData> hdDatas, List<HarData> harDatas, List<VDData> vdDatas, List<BaseApproximateValue> msps, List<TNAppendConstrain> appendConstraints)
        {
            #region //参数初始化-
            var functionCount = hdDatas.Count + harDatas.Count + vdDatas.Count;
            foreach (var constrain in appendConstraints) functionCount += constrain.FuncCount;
            // The parameter count mirrors SetApproximateValueIndex: one column per orientation,
            // two per free plane point and one per free height point.
            int sitaCount = msps.Count(t => t.IndexOfAng != -1),
                xyCount = 2 * msps.Count(t => t.IndexOfX != -1),
                zCount = msps.Count(t => t.IndexOfZ != -1),
                paramCount = sitaCount + xyCount + zCount;
            var workingMatrixs = new WokingMatrixs(functionCount, paramCount);
            // The matrices are created before this check, but with no unknowns the method returns
            // a failed result carrying the message instead of them.
            if (paramCount == 0) return new CommonExecuteResult<WokingMatrixs>(new Exception("参数个数为0"));
            #endregion
            setPowerMartrix(hdDatas, harDatas, vdDatas, workingMatrixs.P, appendConstraints);
            this.SetlB(hdDatas, harDatas, vdDatas, workingMatrixs, 0, appendConstraints);
            return new CommonExecuteResult<WokingMatrixs>(workingMatrixs);
        }

        /// <summary>
        /// 高程平差松弛法迭代 
        /// </summary>
        /// <param name="vdDatas"></param>
        /// <param name="msps"></param>
        /// <param name="appendConstrains"></param>
        /// <returns></returns>
        private static WokingMatrixs InitialWorkingMatrix(
            List<VDData> vdDatas,
            List<BaseApproximateValue> msps,
            List<TNAppendConstrain> appendConstrains)
        {
            #region 排除不属于平差范围内的约束
            // Here only height fixity matters: a constraint is dropped when both endpoints are
            // height control points.
            appendConstrains.RemoveAll(d => d.P1.IsVerControlPoint && d.P2.IsVerControlPoint);
            var pns = msps.Select(t => t.POINT_NAME);
            appendConstrains.RemoveAll(d => !pns.Contains(d.P1.POINT_NAME) || !pns.Contains(d.P2.POINT_NAME));
            #endregion
            SetApproximateValueIndex(msps, new List<HarData>(), new List<HDData>(), vdDatas);
            // After indexing, constraints with no height unknown at either end are removed.
            appendConstrains.RemoveAll(d => d.P1.IndexOfZ == -1 && d.P2.IndexOfZ == -1);
            SetDataValueIndex(new List<HarData>(), new List<HDData>(), vdDatas, appendConstrains);
            // Scaling still multiplies N, E, Z and station heights of every approximate value and
            // the constraint lengths, not only the vertical data.
            Multipy(new List<HDData>(), vdDatas, msps, appendConstrains, 1000);
            return GetWokingMatrixs(vdDatas, msps, appendConstrains);
        }
        /// <summary>
        /// Unlike the plane version, this returns the matrices directly and does not check for a
        /// zero parameter count.
        /// </summary>
        private static WokingMatrixs GetWokingMatrixs(List<VDData> vdDatas, List<BaseApproximateValue> msps, List<TNAppendConstrain> appendConstraints)
        {
            #region //参数初始化-
            var functionCount = vdDatas.Count;
            foreach (var constrain in appendConstraints) functionCount += constrain.FuncCount;
            var paramCount = msps.Count(t => t.IndexOfZ != -1);
            var workingMatrixs = new WokingMatrixs(functionCount, paramCount);
            #endregion
            setPowerMartrix(vdDatas, workingMatrixs.P, appendConstraints);
            SetlB(vdDatas, workingMatrixs, appendConstraints);
            return workingMatrixs;
        }


        /// <summary>
        /// 平差前，设置数据序号 
        /// </summary>
        /// <param name="Hars"></param>
        /// <param name="HDs"></param>
        /// <param name="VDs"></param>
        /// <param name="distanceConstraints"></param>
        private static void SetDataValueIndex(
            List<HarData> Hars, 
            List<HDData> HDs, 
            List<VDData> VDs, 
            List<TNAppendConstrain> distanceConstraints)
        {
            // Rows are laid out in a fixed order: directions, then distances, then vertical data,
            // then constraints. Each item takes Index as its first row and reserves FuncCount
            // rows. For example, 3 directions and 2 distances of one row each put the next
            // constraint at Index 5.
            List<TsMeasureData> dt = new List<TsMeasureData>();
            dt.AddRange(Hars); dt.AddRange(HDs); dt.AddRange(VDs);
            int nextRow = 0;
            foreach (var d in dt)
            {
                d.Index = nextRow;
                nextRow += d.FuncCount;
            }
            foreach (var d in distanceConstraints)
            {
                d.Index = nextRow;
                nextRow += d.FuncCount;
            }
        }

        #region 放大参与平差数据值--初平差  计算F值时  所有的值累加会出现溢出现象   放大以后就减小溢出现象
        /// <summary>
        ///放大参与平差数据值 
        /// 计算F值时  所有的值累加会出现溢出现象   放大以后就减小溢出现象
        /// </summary>
        /// <param name="hdDatas"></param>
        /// <param name="vdDatas"></param>
        /// <param name="msps"></param>
        /// <param name="distanceConstraints"></param>
        /// <param name="k"></param>
        private static void Multipy(List<HDData> hdDatas, List<VDData> vdDatas, List<BaseApproximateValue> msps, List<TNAppendConstrain> distanceConstraints, double k)
        {
            // Distances are scaled together with their approximate values, so their difference
            // stays consistent.
            foreach (var d in hdDatas)
            {
                d.AvgHD *= k;
                d.HDApproximate *= k;
            }
            foreach (var d in msps)
            {
                d.N *= k;
                d.E *= k;
            }
            foreach (var d in distanceConstraints)
            {
                // Constraints scale their own length values through LenghtMultipy.
                d.LenghtMultipy(k);
            }
            foreach (var d in vdDatas)
            {
                d.AvgVD *= k;
                d.TargetHeight *= k;
                d.VDApproximate *= k;
            }
            // Heights are scaled in a separate pass after the plane coordinates, with the same
            // factor k.
            foreach (var d in msps)
            {
                d.Z *= k;
                d.StationHeight *= k;
            }
        }
        #endregion

        #region NEZ间接平差三维平差

        [Description("平差NEZ，ReCalStudyPoint = true  修改近似值")]
        public TotalAdjResultPackage NEZInDirectAdjust(OneCycDataPackage oneCycData, bool ReCalStudyPoint)
        {
            // Orders the station data, then stops with an error package if there are no stations
            // or the first station has no data.
            var tra = this.GetTraverseDatas(oneCycData);
            if (tra.OrderStDatas.Count == 0 || tra.OrderStDatas[0].Datas.Count == 0)
                return new TotalAdjResultPackage { InnerException = new Exception("数据组织异常") };
            InferApproximateResult inferResult = null;
            // The inference runs before the adjustment, and its result is attached to the returned
            // package. It stays null when ReCalStudyPoint is false.
            if (ReCalStudyPoint)
            {
                inferResult = this.InferApproximateValues(oneCycData, tra).Content;
            }
            var ret = NEZInDirectAdjust(oneCycData, tra);
            ret.InferApproximateResult = inferResult;
            return ret;
        }
        #endregion

        /// <summary>
        /// Raised with two integers and a message while NEZInDirectAdjust and ZAjdust progress.
        /// </summary>
        public event Action<int, int, string> ProcessChangeEvent;
        /// <summary>
        /// 平差中间信息是否显示详情
        /// </summary>
        public bool IsLogDetail { get; set; } = false;
        #region 基础
        /// <summary>
        /// 是否暂停广播信息
        /// </summary>
        bool PauseBroadCastLog { get; set; } = false;
        /// <summary>
        /// The calculation parameters given here decide combined or separate height adjustment,
        /// horizontal-only mode and the matrix solver choice used later.
        /// </summary>
        public BaseAdjustor(BaseCalParam calParam)
        {
            CalParam = calParam;
        }
        BaseCalParam CalParam { get; set; }
        #endregion

        [Description("测站排序")]
        public TraverseDatas GetTraverseDatas(OneCycDataPackage oneCycData)
        {
            return GetTraverseDatas(oneCycData, AdjustLogMsgBroadCast);
        }

        /// <summary>
        /// Only control points are passed to the sorter. The sorter's two-argument callback is
        /// reduced to the single-message broadcaster, and its second argument is ignored.
        /// </summary>
        [Description("测站排序")]
        public static TraverseDatas GetTraverseDatas(OneCycDataPackage oneCycData, Action<string> msgBroadCast)
        {
            CTraverseSorter traverseSorter = new CTraverseSorter()
            {
                MsgBroadCast = (msg, _) => msgBroadCast(msg),
            };
            return traverseSorter.GetTraverseDatas(oneCycData.CycDatas, oneCycData.CycApproValues.Where(m => m.IsControlPoint), oneCycData.StPrecisions, oneCycData.AppendConstrains, oneCycData.CenteringCorrections);
        }
        [Description("重算近似值")]
        public static CommonExecuteResult<InferApproximateResult> InferApproximateValues(OneCycDataPackage oneCycData, TraverseDatas tra, BaseCalParam calParam, bool isLogDetail, Action<string> msgBroadCast)
        {
            // The inference input uses the ordered traverse and all approximate values. Of the
            // constraints, only ThreeDCoordDiffConstrain instances are passed on.
            var inferData = new TraverseInferInput(tra, oneCycData.CycApproValues) { TraverseInferParmeter = calParam };
            inferData.HdVdHarCorrections.AddRange(oneCycData.HdVdHarCorrections);
            inferData.CenteringCorrionts.AddRange(oneCycData.CenteringCorrections);
            inferData.CoordDiffConstrains.AddRange(oneCycData.AppendConstrains.Where(t => t is ThreeDCoordDiffConstrain).Select(t => t as ThreeDCoordDiffConstrain));
            var inferrer = new TraverseNetInferor()
            {
                LogDetail = isLogDetail,
            };
            // The null-conditional call lets a null msgBroadCast pass without error.
            inferrer.AdjustLogMsgEvent += msg => msgBroadCast?.Invoke(msg);
            return inferrer.InferApproximateValues(inferData);
        }


        [Description("重算近似值")]
        public CommonExecuteResult<InferApproximateResult> InferApproximateValues(OneCycDataPackage oneCycData, TraverseDatas tra)
        {
            // Instance overload that supplies this adjustor's parameters, log-detail flag and
            // broadcaster.
            return InferApproximateValues(oneCycData, tra, CalParam, IsLogDetail, AdjustLogMsgBroadCast);
        }

        #region Parame

        /// <summary>
        /// Adjusts one cycle. It prunes approximate values, builds the observation lists and runs
        /// the plane or combined iteration. Unless the run is combined or horizontal-only, it then
        /// adjusts heights, fills the result package and writes the log.
        /// </summary>
        public TotalAdjResultPackage NEZInDirectAdjust(OneCycDataPackage oneCycData, TraverseDatas tra)
        {
            var ret = new TotalAdjResultPackage();
            ret.BaseCalParam = CalParam;
            var approximateValues = oneCycData.CycApproValues;
            var corrections = oneCycData.HdVdHarCorrections;
            var appendCostrains = oneCycData.AppendConstrains;
            var centeringCorrs = oneCycData.CenteringCorrections;
            var harExcludeDatas = oneCycData.HarExcludeDatas;
            var hdExcludeDatas = oneCycData.HDExcludeDatas;
            // The approximate-value list of oneCycData is pruned in place, so the caller sees the
            // removals.
            RemoveUnNecessaryApproValues(approximateValues, tra);//去除无用的近似坐标值，防止扰乱平差时的矩阵建立
            List<IAdjData> unAdjustCycData = new List<IAdjData>();
            tra.OrderStDatas.ForEach(li => unAdjustCycData.AddRange(li.Datas));
            List<StInstrPrecision> stPrecisions = oneCycData.StPrecisions;
            // Splits the ordered observations into distance, direction and vertical lists,
            // applying station precisions, corrections, centering corrections and the
            // excluded-data sets.
            InitialHarHdDatas(unAdjustCycData, stPrecisions, approximateValues, corrections, centeringCorrs, harExcludeDatas, hdExcludeDatas, out var hdDatas, out var harDatas, out var vdDatas);
            // Only the distance list is checked, so a cycle with directions but no usable
            // distances is rejected here.
            if (hdDatas.Count == 0)
            {
                ret.SetInnerExecption(new Exception("有效数据个数为0"));
                return ret;
            }
            ret.ApproximateValues.AddRange(approximateValues);
            ProcessChangeEvent?.Invoke(3, 2, string.Empty);
            // Pre-adjustment coordinates are copied into the NoAdj fields before the iteration
            // changes N, E and Z.
            approximateValues.ForEach(p =>
            {
                p.NNoAdj = p.N;
                p.ENoAdj = p.E;
                p.ZNoAdj = p.Z;
            });
            List<TNAppendConstrain> appendConstraints = appendCostrains;
            // In combined mode, vertical data and the full constraints enter the single iteration.
            // Otherwise vertical data are withheld, and each 3D constraint is reduced to its 2D
            // part.
            var tmpVds = CalParam.NezCombAdj ? vdDatas : new List<VDData>();
            if(!CalParam.NezCombAdj) appendConstraints = GetTwoDConstrains(appendCostrains);
            var adjResult = GaussNewtonIteration(hdDatas, harDatas, tmpVds, approximateValues, appendConstraints, CalParam.IsUseInterationSolveMatrix);//二维平差
            ProcessChangeEvent?.Invoke(3, 3, string.Empty);
            // On failure, the detail log is written and a fresh package carrying only the
            // exception is returned, without the data collected so far.
            if (!adjResult.IsSuccess)
            {
                showDetailLog(hdDatas, harDatas, appendCostrains, 0);
                return new TotalAdjResultPackage() { IsSuccess = false, InnerException = adjResult.InnerException };
            }
            ret.SetProperites(adjResult);
            ret.IsSuccess = true;
            ret.Dxx = adjResult.Dxx;
            ret.BaseCalParam = CalParam;
            ret.Traverse = tra;
            ret.AppendConstrains.AddRange(appendConstraints);
            ret.CenteringCorrs.AddRange(centeringCorrs);
            ret.Corrections.AddRange(corrections);
            ret.HdDatas.AddRange(hdDatas);
            ret.HarDatas.AddRange(harDatas);
            ret.VdDatas.AddRange(vdDatas);
            // Heights get their own adjustment only when they were not already in the combined run
            // and horizontal-only mode is off.
            if (!CalParam.NezCombAdj && !CalParam.IsOnlyAdjustHor)//三维平差，高程平差
            {
                ZAjdust(vdDatas, approximateValues, appendCostrains, ret);
            }
            ShowTotalLog(ret);
            return ret;
        }
        /// <summary>
        /// Only constraints implementing IThreeDConstrain are carried over, as their 2D part. Any
        /// other constraint is left out of the plane run.
        /// </summary>
        private static List<TNAppendConstrain> GetTwoDConstrains(List<TNAppendConstrain> appendCostrains)
        {
            List<TNAppendConstrain> TwoDconstrains = new List<TNAppendConstrain>(appendCostrains.Count);
            foreach (var constrain in appendCostrains)
            {
                var threeDConstrain = constrain as IThreeDConstrain;
                if (threeDConstrain != null) TwoDconstrains.Add(threeDConstrain.GetTowDConstrain());
            }
            return TwoDconstrains;
        }
        /// <summary>
        /// Collects the vertical part of each IThreeDConstrain. Other constraints are not included.
        /// </summary>
        private static List<TNAppendConstrain> GetVerConstrains(List<TNAppendConstrain> appendCostrains)
        {
            List<TNAppendConstrain> vertionConstrains = new List<TNAppendConstrain>(appendCostrains.Count);
            foreach (var constrain in appendCostrains)
            {
                var threeDConstrain = constrain as IThreeDConstrain;
                if (threeDConstrain != null) vertionConstrains.Add(threeDConstrain.GetVerConstrain());
            }
            return vertionConstrains;
        }
        /// <summary>
        /// Adjusts heights on clones of the approximate values, with every index reset to -1, so
        /// the height column numbering cannot disturb the plane indexes. It then copies the height
        /// results into the plane results.
        /// </summary>
        private void ZAjdust(List<VDData> vdDatas, List<BaseApproximateValue> approximateValues, List<TNAppendConstrain> appConstrains, TotalAdjResultPackage package)
        {
            var verAppConstrains = GetVerConstrains(appConstrains);
            package.AppendConstrains.AddRange(verAppConstrains);
            var approValues = new List<BaseApproximateValue>();
            foreach (var m in approximateValues)
            {
                // Each clone starts with no columns, so SetApproximateValueIndex in the height
                // path assigns Z columns from scratch.
                var approValue = m.Clone();
                approValue.IndexOfX = -1; approValue.IndexOfY = -1; approValue.IndexOfZ = -1;
                approValue.IndexOfAng = -1;
                approValues.Add(approValue);
            }
            foreach (var con in verAppConstrains)
            {
                // Constraint endpoints are rebound to the clones by point name. FirstOrDefault
                // leaves null when a name is missing.
                con.P1 = approValues.FirstOrDefault(t => t.POINT_NAME == con.P1.POINT_NAME);
                con.P2 = approValues.FirstOrDefault(t => t.POINT_NAME == con.P2.POINT_NAME);
            }
            foreach (var vd in vdDatas)
            {
                // The shared vertical observation objects themselves are rebound to the clones, so
                // after this call they point at the height-adjustment copies.
                vd.Target = approValues.FirstOrDefault(t => t.POINT_NAME == vd.Target.POINT_NAME);
                vd.Station = approValues.FirstOrDefault(t => t.POINT_NAME == vd.Station.POINT_NAME);
            }
            var ze = ElevationAd(vdDatas, approValues, verAppConstrains);
            package.ZAdjResultPackage = ze;
            // A failed height run marks the whole package as failed and copies no height values.
            if (!ze.IsAvaliable)
            {
                package.InnerException = ze.InnerException;
                package.IsSuccess = false;
                return;
            }
            // Height results are merged into the plane result entries by point name. Entries with
            // no matching height result keep their existing values.
            foreach (var z in package.AdjResults)
            {
                var pvv = approximateValues.FirstOrDefault(t => t.POINT_NAME == z.POINT_NAME);
                // Points fixed in both plane and height keep their results unchanged; height
                // results are copied for the other points.
                if (pvv.IsControlPoint && pvv.IsVerControlPoint) continue;
                var p = approximateValues.FirstOrDefault(t => t.POINT_NAME == z.POINT_NAME);
                var zResult = ze.ZResult.FirstOrDefault(m => m.POINT_NAME == z.POINT_NAME);
                if (zResult != null)
                {
                    z.Xz = zResult.Xz;
                    z.Z = zResult.Z;
                    z.AccZ = zResult.AccZ;
                    z.dZToNoInteration = zResult.dZToNoInteration;
                }
                pvv.IndexOfZ = p.IndexOfZ;
            }
            // Raised after the height values have been merged.
            ProcessChangeEvent?.Invoke(3, 3, "正在进行高程平差...");
        }
        /// <summary>
        /// Assembles the log text only when something listens to AdjustLogMsgEvent. With a separate
        /// height result, the height sections are written first and then the plane sections.
        /// Otherwise one plane or 3D layout is written, chosen by the horizontal-only flag.
        /// </summary>
        private void ShowTotalLog(TotalAdjResultPackage package)
        {
            if (AdjustLogMsgEvent == null) return;
            StringBuilder sb = new StringBuilder();
            sb.Append(DisplayAppendConstrian(package.AppendConstrains));
            if (package.ZAdjResultPackage != null)
            {
                sb.Append(DisplaySummy(package.ZAdjResultPackage.FunctionCount, package.ZAdjResultPackage.ParameterCount, package.ZAdjResultPackage.F, package.ZAdjResultPackage.Sigma, package.ZAdjResultPackage.IterationTimes));

                sb.Append(DisplayPointZApproximate(package.ApproximateValues));
                sb.Append(DisplayVDResidual(package.VdDatas));
                sb.Append(DisplayDisConstrainResidual(package.ZAdjResultPackage.AppendConstrains, package.ZAdjResultPackage.IterationTimes));
                sb.Append(DisplayIntorationdZ(package.ZAdjResultPackage.ApproximateValues, package.ZAdjResultPackage.FirstIntX, package.ZAdjResultPackage.X, package.ZAdjResultPackage.IterationTimes));
                sb.Append(DisplayResultLog(package.VdDatas, package.ZAdjResultPackage.ZResult));
                sb.Append(DisplayResultLog(package.VdDatas));
                sb.Append(DisplayZResultLog(package.AdjResults));

                sb.Append(DisplaySummy(package.FunctionCount, package.ParameterCount, package.F, package.PlaneMeanError, package.PlaneIterationTimes));
                sb.Append(DisplayCpsNEInfo(package.ApproximateValues));
                sb.Append(DisplayZoApproximate(package.HarDatas, package.PlaneIterationTimes));
                sb.Append(DisplayHDResidual(package.HdDatas, package.PlaneIterationTimes));
                sb.Append(DisplayHarResidual(package.HarDatas, package.PlaneIterationTimes));
                // Vertical constraints were already shown in the height section, so they are
                // filtered out of the plane constraint residuals.
                sb.Append(DisplayDisConstrainResidual(package.AppendConstrains.Where(t => !(t is IVerConstrain)), package.PlaneIterationTimes));
                sb.Append(DisplayIntorationdNE(package.ApproximateValues, package.FirstIntX, package.X, package.PlaneIterationTimes));
                sb.Append(DisplayResultLog(package.HarDatas));
                sb.Append(DisplayResultLog(package.HdDatas));
                sb.Append(DisplayNEResultLog(package.AdjResults));
            }
            else
            {
                sb.Append(DisplaySummy(package.FunctionCount, package.ParameterCount, package.F, package.PlaneMeanError, package.PlaneIterationTimes));
                if (CalParam.IsOnlyAdjustHor)
                    sb.Append(DisplayCpsNEInfo(package.ApproximateValues));
                else
                    sb.Append(DisplayCpsInfo(package.ApproximateValues));
                sb.Append(DisplayZoApproximate(package.HarDatas, package.PlaneIterationTimes));
                sb.Append(DisplayHDResidual(package.HdDatas, package.PlaneIterationTimes));
                sb.Append(DisplayHarResidual(package.HarDatas, package.PlaneIterationTimes));
                if (!CalParam.IsOnlyAdjustHor)
                    sb.Append(DisplayVDResidual(package.VdDatas));
                sb.Append(DisplayDisConstrainResidual(package.AppendConstrains, package.PlaneIterationTimes));
                sb.Append(DisplayIntorationdNEZ(package.ApproximateValues, package.FirstIntX, package.X, package.PlaneIterationTimes));
                sb.Append(DisplayResultLog(package.HarDatas));
                sb.Append(DisplayResultLog(package.HdDatas));
                if (!CalParam.IsOnlyAdjustHor)
                    sb.Append(DisplayResultLog(package.VdDatas));
                if (CalParam.IsOnlyAdjustHor)
                    sb.Append(DisplayNEResultLog(package.AdjResults));
                else
                    sb.Append(DisplayNEZResultLog(package.AdjResults));
            }
            AdjustLogMsgBroadCast(sb.ToString());
            sb.Clear();
        }
        #endregion

        [Description("移除没用的近似值，在观测数据中没有的，就是没有用的")]
        public static void RemoveUnNecessaryApproValues(List<IAdjData> UnAdjustCycData, List<BaseApproximateValue> ApproximateValues)
        {
            for (int i = 0; i < ApproximateValues.Count;)
                if (!UnAdjustCycData.Exists(d => d.StationName == ApproximateValues[i].POINT_NAME || d.POINT_NAME == ApproximateValues[i].POINT_NAME))
                    ApproximateValues.RemoveAt(i);//如果观测数据中没有，但是在近似值坐标里面有的点，移除
                else i++;
        }
        [Description("去除无用的近似坐标值，防止扰乱平差时的矩阵建立")]
        private static void RemoveUnNecessaryApproValues(List<BaseApproximateValue> approximateValues, TraverseDatas tra)
        {
            List<string> names = new List<string>();
            foreach (var st in tra.OrderStDatas)
            {
                foreach (var data in st.Datas)
                {
                    if (!names.Contains(data.POINT_NAME)) names.Add(data.POINT_NAME);
                    if (!names.Contains(data.StationName)) names.Add(data.StationName);
                }
            }
            for (int i = 0; i < approximateValues.Count;)
            {
                if (!names.Contains(approximateValues[i].POINT_NAME))
                {
                    approximateValues.Remove(approximateValues[i]);
                }
                else i++;
            }
        }
        /// <summary>
        /// Adjusts station by station. Each call receives the results gathered so far, so earlier
        /// stations' coordinates serve as known points for the next one.
        /// </summary>
        [Description("导线逐站平差，平差完前一站，第二站测站坐标、公共点作为控制点平差第二站")]
        public List<BaseAdjResult> NEZAdjustPerSt(OneCycDataPackage oneCycData, bool isPositive = true)
        {
            List<BaseAdjResult> ret = new List<BaseAdjResult>();
            var tra = this.GetTraverseDatas(oneCycData);
            // The forward order is used only when isPositive is set and the first ordered station
            // reports more than one control point. Otherwise stations are processed from last to
            // first.
            if (isPositive && tra.OrderStDatas[0].GetCpCount(oneCycData.CycApproValues) > 1)
            {
                for (int i = 0; i < tra.OrderStDatas.Count; i++)
                {
                    var adjResult = AdjustOneSt(oneCycData, ret, tra.OrderStDatas[i].StationName);
                    // In the forward order, the station name is stamped on the results even when
                    // the step failed, but only successful results are kept.
                    adjResult.AdjResults.ForEach(t => t.StationName = tra.OrderStDatas[i].StationName);
                    if (adjResult.IsSuccess) ret.AddRange(adjResult.AdjResults);
                }
            }
            else
            {
                for (int i = tra.OrderStDatas.Count - 1; i >= 0; i--)
                {
                    // In the reverse order, the station name is stamped only on successful results
                    // before they are kept.
                    var adjResult = AdjustOneSt(oneCycData, ret, tra.OrderStDatas[i].StationName);
                    if (adjResult.IsSuccess)
                    {
                        adjResult.AdjResults.ForEach(t => t.StationName = tra.OrderStDatas[i].StationName);
                        ret.AddRange(adjResult.AdjResults);
                    }
                }
            }
            return ret;
        }
    }
}

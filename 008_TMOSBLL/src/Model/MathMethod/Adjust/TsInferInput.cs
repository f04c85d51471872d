/*
 * Prepares the input for one traverse-net adjustment. TsInferInput gathers observation rows,
 * station info, known points, corrections, constraints and exclusion lists. getAdjustInput cuts a
 * full input down to what a given set of rows touches. GetPackage turns an input into a
 * OneCycDataPackage. While doing so it changes the input itself: it removes rows whose target has
 * no known point, renames stations and sets angles, corrections and target heights on the shared
 * objects. Clone makes a copy by cloning each element through cloneTo.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControl.Model;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public static class TsInferInputExtend
    {
        /// <summary>
        /// 从观测值中获得所有的点
        /// </summary>
        public static List<PointId> GetPointIds(this IEnumerable<Cyc> cycs)
        {
            // The sequence is enumerated three times (Count and two loops), so a lazy query is
            // evaluated again each time. Targets come first in row order, then stations not yet
            // seen, deduplicated by ID; the first name met for an ID wins. Example: rows (target 5
            // "A", station 1 "S") and (target 6 "B", station -1) give A(5), B(6), S(1).
            var count = cycs.Count();
            var ids = new List<long>(count);
            var points = new List<PointId>(count);
            foreach (var c in cycs)
            {
                if (ids.Contains(c.PointId))
                    continue;
                points.Add(new PointId() { POINT_NAME = c.POINT_NAME, ID = c.PointId });
                ids.Add(c.PointId);
            }
            foreach (var c in cycs)
            {
                // Negative station IDs are skipped, so rows without a real station add no station
                // entry.
                if (c.StationId >= 0 && !ids.Contains(c.StationId))
                {
                    points.Add(new PointId() { POINT_NAME = c.StationName, ID = c.StationId });
                    ids.Add(c.StationId);
                }

            }
            return points;
        }
    }
    /// <summary>
    /// 平差计算的输入
    /// </summary>
    public class TsInferInput
    {
        /// <summary>
        /// 缓冲区大小
        /// </summary>
        public const int BUFFERSIZE = 3000;
        /// <summary>
        /// 测站数据
        /// </summary>
        public List<CulCyc> UnAdjustCycData { get; set; } = new List<CulCyc>(BUFFERSIZE);

        /// <summary>
        /// chs
        /// </summary>
        public List<TMOS_DAL.MODEL.Ch> Chs { get; set; } = new List<TMOS_DAL.MODEL.Ch>();

        /// <summary>
        /// 测站信息
        /// </summary>
        public List<StInfo> StInfos { get; } = new List<StInfo>(BUFFERSIZE);

        /// <summary>
        /// 已知点
        /// </summary>
        public List<IAdjIniPoint> Csps { get; } = new List<IAdjIniPoint>(BUFFERSIZE);
        /// <summary>
        /// 水平方向网值改正
        /// </summary>
        public List<HdVdHarCorrection> HdVdHarCorrections { get; } = new List<HdVdHarCorrection>(BUFFERSIZE);

        /// <summary>
        /// 水平方向对中改正
        /// </summary>
        public List<BaseCenteringCorr> CenteringCorrs { get; } = new List<BaseCenteringCorr>(BUFFERSIZE);

        /// <summary>
        /// 附加约束
        /// </summary>
        public List<BaseAppendConstrain> AppendConstrains { get; } = new List<BaseAppendConstrain>(BUFFERSIZE);
        /// <summary>
        /// 方向粗差剔除
        /// </summary>
        public List<ExcludeData> HarExcludeDatas { get; set; } = new List<ExcludeData>();
        /// <summary>
        /// 水平边粗差剔除
        /// </summary>
        public List<ExcludeData> HDExcludeDatas { get; set; } = new List<ExcludeData>();

        /// <summary>
        /// 不稳定点
        /// </summary>
        public List<string> UnStablePoints { get; } = new List<string>(100);
        /// <summary>
        /// 额外参数
        /// </summary>
        public string ExtralArgs { get; set; }
        /// <summary>
        /// 平差参数
        /// </summary>
        public CalParam CalParam { get; set; }
        /// <summary>
        /// 测回数
        /// </summary>
        public int Cyc { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        public virtual TsInferInput Clone()
        {
            // Copies what cloneTo copies plus UnStablePoints; Chs and ExtralArgs are not carried
            // over to the copy.
            var sic = new TsInferInput();
            cloneTo(sic);
            sic.UnStablePoints.AddRange(UnStablePoints);
            return sic;
        }
        /// <summary>
        /// 克隆数据to
        /// </summary>
        /// <param name="tsInferInput"></param>
        protected void cloneTo(TsInferInput tsInferInput)
        {
            // Each element is copied through its own Clone and appended. The target's lists are
            // never cleared, so calling this on a non-empty input adds to what is already there.
            foreach (var c in UnAdjustCycData)
            {
                tsInferInput.UnAdjustCycData.Add(c.Clone());
            }
            foreach (var s in StInfos)
            {
                tsInferInput.StInfos.Add(s.Clone());
            }
            foreach (var ip in Csps)
            {
                tsInferInput.Csps.Add(ip.Clone());
            }
            foreach (var hv in HdVdHarCorrections)
            {
                tsInferInput.HdVdHarCorrections.Add(hv.Clone());
            }
            foreach (var cc in CenteringCorrs)
            {
                tsInferInput.CenteringCorrs.Add(cc.Clone());
            }
            foreach (var ac in AppendConstrains)
            {
                tsInferInput.AppendConstrains.Add(ac.Clone());
            }
            foreach (var hd in HDExcludeDatas)
            {
                tsInferInput.HDExcludeDatas.Add(hd.Clone());
            }
            foreach (var hd in HarExcludeDatas)
            {
                tsInferInput.HarExcludeDatas.Add(hd.Clone());
            }

            // Cyc is an int and is copied as a value.
            tsInferInput.Cyc = Cyc;
            // An input without CalParam (an empty previous cycle) gives a copy without it.
            tsInferInput.CalParam = CalParam?.Clone();
        }
        /// <summary>
        /// 获取所有的点和ID
        /// </summary>
        /// <returns></returns>
        public List<PointId> GetPointIds()
        {
            // Works like the extension method, but stations come from StInfos by PointId and
            // STATION_NAME. Every StInfo is included, even ones no row refers to and ones with
            // negative IDs.
            var ids = new List<long>(UnAdjustCycData.Count);
            var points = new List<PointId>(UnAdjustCycData.Count);
            foreach (var c in UnAdjustCycData)
            {
                if (ids.Contains(c.PointId))
                    continue;
                points.Add(new PointId() { POINT_NAME = c.POINT_NAME, ID = c.PointId });
                ids.Add(c.PointId);
            }
            foreach (var s in StInfos)
            {
                if (ids.Contains(s.PointId))
                    continue;
                points.Add(new PointId() { POINT_NAME = s.STATION_NAME, ID = s.PointId });
                ids.Add(s.PointId);
            }
            return points;
        }
        /// <summary>
        /// 通过现有数据获取PackageInput
        /// </summary>
        public virtual OneCycDataPackage GetPackage()
        {
            // The order of steps matters. GetApproValueByCsp runs first, and it prunes and renames
            // rows in UnAdjustCycData. Every later loop and the package therefore see only the
            // pruned rows, and the constraints need the approximate values it returns. A second
            // call works on rows that are already pruned.
            var input = this;
            #region 近似坐标
            List<ApproximateValue> apps = GetApproValueByCsp(input);
            #endregion
            #region 仪器精度
            // Adds one precision entry per StInfo, looked up by instrument type, including
            // stations whose rows were removed.
            List<StInstrPrecision> stPrecs = new List<StInstrPrecision>();
            input.StInfos.ForEach(t =>
            {
                stPrecs.Add(new StInstrPrecision()
                {
                    StationName = t.STATION_NAME,
                    Precision = InstrumentPrecisionTool.GetInstrumentPrecision(t.InstrumentType)
                });
            });
            #endregion

            #region 附加约束

            List<TNAppendConstrain> constrains = GetAppendConstrains(input.AppendConstrains, apps);
            #endregion
            #region 根据零方向平差
            // When any rows remain, CalParam must be set; a null CalParam throws
            // NullReferenceException here.
            foreach (var c in input.UnAdjustCycData)
            {
                // UseZeroAngle picks the zero-direction-reduced mean angle; otherwise the plain
                // mean horizontal direction is used.
                c.AdjustAngle = input.CalParam.UseZeroAngle ? c.dAvgZeroAng : c.dAvgHar;
            }
            #endregion
            #region 设置已知点的目标高
            foreach (var Sp in input.Csps)
            {
                // The first row that sights the known point supplies its target height. A known
                // point that no row sights keeps the height it already had.
                var cyc = input.UnAdjustCycData.FirstOrDefault(c => c.PointId == Sp.ID);
                if (cyc != null)
                {
                    Sp.TargetHeight = cyc.TargetHeight;
                }
            }
            #endregion
            #region 设置曲率归心改正数
            foreach (var c in input.UnAdjustCycData)
            {
                var avgHd = c.AvgHD;
                // Rows whose station has no StInfo keep whatever CurvatureReftCorrection they
                // already carried.
                var stinput = input.StInfos.FirstOrDefault(t => t.PointId == c.StationId);
                if (stinput != null)
                {
                    // The correction is computed from the row's mean horizontal distance and the
                    // station's earth radius and refraction coefficient K.
                    c.CurvatureReftCorrection = AngCoordCaculater.GetCurvatureReftCorrection(
                        avgHd, stinput.EarthR, stinput.AtmosphRfrtIndexK);
                }
            }
            #endregion
            // CulCyc is a class, so the package holds the same row objects as this input. Later
            // changes to a row show in both.
            OneCycDataPackage adjustInput = new OneCycDataPackage();
            adjustInput.HDExcludeDatas.AddRange(input.HDExcludeDatas);
            adjustInput.HarExcludeDatas.AddRange(input.HarExcludeDatas);
            adjustInput.UnstablePoints.AddRange(input.UnStablePoints);
            adjustInput.CycDatas.AddRange(input.UnAdjustCycData);
            adjustInput.CycApproValues.AddRange(apps);
            adjustInput.StPrecisions.AddRange(stPrecs);
            adjustInput.AppendConstrains.AddRange(constrains);
            adjustInput.HdVdHarCorrections.AddRange(input.HdVdHarCorrections);
            adjustInput.CenteringCorrections.AddRange(input.CenteringCorrs);

            return adjustInput;
        }
        /// <summary>
        /// 根据已知点坐标和观测值信息获取近似坐标
        /// </summary>
        private static List<ApproximateValue> GetApproValueByCsp(TsInferInput input)
        {
            // Works in two passes. The first builds one approximate value per target name that has
            // a known point, matched by ID or name. The second adds stations that rows use but
            // that are not yet present. Rows whose target has no known point are removed
            // afterwards, so both passes still see them.
            List<CulCyc> unAdjustCycData = input.UnAdjustCycData;
            List<IAdjIniPoint> csps = input.Csps;
            List<StInfo> stInfos = input.StInfos;
            var appValues = new List<ApproximateValue>();
            var removeIds = new List<long>();
            foreach (var c in unAdjustCycData)
            {
                // Deduplicated by name, not by ID: two rows with the same ID but different names
                // can produce two entries that share one known point.
                if (appValues.Exists(p => p.POINT_NAME == c.POINT_NAME))
                    continue;
                var csp = csps.FirstOrDefault(p => p.ID == c.PointId || p.POINT_NAME == c.POINT_NAME);
                if (csp == null)
                {
                    // Removal is deferred and done by ID, and each ID is recorded once.
                    if (!removeIds.Contains(c.PointId))
                        removeIds.Add(c.PointId);
                    continue;
                }
                // IsStation is set when any row uses this point as its station, matched by name or
                // by ID.
                var app = new ApproximateValue(csp)
                {
                    POINT_NAME = c.POINT_NAME,
                    N = csp.N,
                    E = csp.E,
                    Z = csp.Z,
                    IsControlPoint = csp.IsControlPoint,
                    IsStation = unAdjustCycData.Exists(p => p.StationName == c.POINT_NAME || p.StationId == c.PointId),
                    IsInitialPoint = csp != null && csp.IsInitialPoint,
                    IsVerControlPoint = csp.IsVerControlPoint
                };
                // Station height is filled only when a StInfo matches the point by ID or name.
                var stInfo = stInfos.FirstOrDefault(p => p.PointId == c.PointId || p.STATION_NAME == c.POINT_NAME);
                if (stInfo != null)
                {
                    app.StationHeight = stInfo.STATION_HIGHT;
                }

                appValues.Add(app);

            }
            foreach (var s in stInfos)
            {
                if (appValues.Exists(p => p.POINT_NAME == s.STATION_NAME))
                    continue;
                // Stations that no row refers to, by name or ID, get no approximate value.
                if (!unAdjustCycData.Exists(p => (p.StationName == s.STATION_NAME || p.StationId == s.PointId)))
                    continue;
                var csp = csps.FirstOrDefault(p => p.ID == s.PointId || p.POINT_NAME == s.STATION_NAME);
                // With no matching known point, the station's own StInfo coordinates are used, and
                // the point is marked as a non-control station.
                if (csp == null)
                    csp = new Csp() { ID = s.PointId, N = s.N, E = s.E, Z = s.Z, POINT_NAME = s.STATION_NAME,IsControlPoint = false,  IsStation = true };
                var name = s.STATION_NAME;
                // If the known point's name differs from the station name, every row using the old
                // station name is renamed to the known point's name. This keeps row station names
                // and approximate-value names the same.
                if (name != csp.POINT_NAME)
                {
                    foreach (var cc in unAdjustCycData.Where(t => t.StationName == name))
                        cc.StationName = csp.POINT_NAME;
                    name = csp.POINT_NAME;
                }
                var app = new ApproximateValue(csp)
                {
                    POINT_NAME = name,
                    E = csp.E,
                    N = csp.N,
                    Z = csp.Z,
                    IsControlPoint = csp.IsControlPoint,
                    IsVerControlPoint = csp.IsVerControlPoint,
                    IsStation = true,
                    StationHeight = s.STATION_HIGHT,
                };
                app.IsVerControlPoint = csp.IsVerControlPoint;
                appValues.Add(app);
            }
            foreach (var pid in removeIds)
            {
                // Removes every row whose target ID found no known point, including rows with the
                // same ID under another name.
                unAdjustCycData.RemoveAll(s => s.PointId == pid);
            }
            // Fallback: when no point is a vertical control point, every horizontal control point
            // becomes one. Example: A is a control point and B is not, and neither is vertical;
            // afterwards A has IsVerControlPoint set and B is unchanged.
            if (appValues.Count(t => t.IsVerControlPoint) == 0)
            {
                foreach (var item in appValues)
                {
                    if (item.IsControlPoint == true)
                    {
                        item.IsVerControlPoint = true;
                    }
                }
            }
            return appValues;
        }
        /// <summary>
        /// 获取附加约束
        /// </summary>
        private static List<TNAppendConstrain> GetAppendConstrains(IEnumerable<BaseAppendConstrain> dcs, IEnumerable<ApproximateValue> apps)
        {
            // Keeps a constraint only when both endpoint IDs match an approximate value's source
            // ID. Any other constraint is dropped without notice.
            List<TNAppendConstrain> constrains = new List<TNAppendConstrain>();
            foreach (var c in dcs)
            {
                // Endpoints are looked up by the ID of the source control point; a station built
                // from StInfo alone has a Csp carrying the station's point ID.
                var p1 = apps.FirstOrDefault(s => s.Source.ID == c.P1Id);
                var p2 = apps.FirstOrDefault(s => s.Source.ID == c.P2Id);
                if (p1 == null || p2 == null)
                {
                    continue;
                }
                var ac = GetAppendConstrain(p1, p2, c);
                if (ac != null)
                    constrains.Add(ac);
            }
            return constrains;
        }
        /// <summary>
        /// 根据lenght约束获取平差中的附加约束
        /// </summary>
        private static TNAppendConstrain GetAppendConstrain(BaseApproximateValue p1, BaseApproximateValue p2, BaseAppendConstrain appendConstrain)
        {
            // Initial is called only after P1, P2 and the source constraint are assigned on the
            // object returned by GetConstrain.
            var a = appendConstrain.GetConstrain();
            a.P1 = p1;
            a.P2 = p2;
            a.Constrain = appendConstrain;
            a.Initial();
            return a;
        }
        /// <summary>
        /// 透过数据获取输入数据
        /// </summary>
        /// <returns></returns>
        protected static T getAdjustInput<T>(IEnumerable<CulCyc> unAdjustCycData, TsInferInput allInput) where T : TsInferInput, new()
        {
            // Builds an input of type T for a subset of rows, taken from a full input. CalParam is
            // the same reference, not a copy. Rows, StInfos and constraints are the same objects,
            // so running GetPackage on the result also changes the rows in allInput.
            // unAdjustCycData is enumerated many times.
            List<StInfo> stInfos = allInput.StInfos;
            List<IAdjIniPoint> csps = allInput.Csps;
            List<BaseAppendConstrain> deltalenDatas = allInput.AppendConstrains;
            List<HdVdHarCorrection> hdVdHarCorrections = allInput.HdVdHarCorrections;
            List<BaseCenteringCorr> centeringCorrections = allInput.CenteringCorrs;
            var adjustInput = new T() { CalParam = allInput.CalParam };
            var usfulStInfos = new List<StInfo>();
            #region 测站信息

            // Keeps one StInfo for each distinct station ID in the rows; station IDs with no
            // StInfo are skipped.
            foreach (var stationId in unAdjustCycData.Select(t => t.StationId).Distinct())
            {
                var stInfo = stInfos.FirstOrDefault(s => s.PointId == stationId);
                if (stInfo != null)
                    usfulStInfos.Add(stInfo);
            }
            #endregion

            #region 附加条件

            // A constraint is kept when each endpoint ID appears in the rows as a target or as a
            // station. Example: with P1Id 3 and P2Id 9, rows sighting 3 from station 9 keep it;
            // with no row mentioning 9 it is dropped.
            foreach (var dc in deltalenDatas)
            {
                bool p1InC, p2InC;
                bool p1Id, p2Id;
                p1InC = unAdjustCycData.FirstOrDefault(s => s.PointId == dc.P1Id) != null;
                p2InC = unAdjustCycData.FirstOrDefault(s => s.PointId == dc.P2Id) != null;
                p1Id = unAdjustCycData.FirstOrDefault(s => s.StationId == dc.P1Id) != null;
                p2Id = unAdjustCycData.FirstOrDefault(s => s.StationId == dc.P2Id) != null;
                var p1 = p1InC || p1Id;
                var p2 = p2InC || p2Id;
                if (p1 && p2)
                    adjustInput.AppendConstrains.Add(dc);
            }
            #endregion
            // Exclusions, unstable points and both correction lists are copied whole, without
            // filtering them to the subset.
            adjustInput.HDExcludeDatas.AddRange(allInput.HDExcludeDatas);
            adjustInput.HarExcludeDatas.AddRange(allInput.HarExcludeDatas);
            adjustInput.UnStablePoints.AddRange(allInput.UnStablePoints);
            adjustInput.UnAdjustCycData.AddRange(unAdjustCycData);
            // Known points are filtered and cloned, unlike stations and constraints, which are
            // shared.
            adjustInput.Csps.AddRange(GetUsefulCsps(unAdjustCycData, csps));
            adjustInput.StInfos.AddRange(usfulStInfos);
            adjustInput.HdVdHarCorrections.AddRange(hdVdHarCorrections);
            adjustInput.CenteringCorrs.AddRange(centeringCorrections);
            return adjustInput;
        }

        /// <summary>
        /// 透过数据获取输入数据可用的已知点
        /// </summary>
        /// <returns></returns>
        public static List<IAdjIniPoint> GetUsefulCsps(IEnumerable<CulCyc> unAdjustCycData, IEnumerable<IAdjIniPoint> allCsps)
        {
            var pts = new List<IAdjIniPoint>();
            foreach (var item in allCsps)
            {
                // A known point is kept when any row uses its ID as a target or as a station. The
                // result follows the order of allCsps, and duplicates in allCsps stay duplicated.
                var c = unAdjustCycData.FirstOrDefault(t => t.PointId == item.ID || t.StationId == item.ID);
                if (c != null)
                {
                    pts.Add(item.Clone());
                }
            }
            return pts;
        }
    }
}

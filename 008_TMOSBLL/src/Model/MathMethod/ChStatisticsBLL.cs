/*
 * Turns raw per-station observations into per-point Ch records, measures how far repeated sets of
 * the same point disagree, and compares a base cycle with the current cycle. CulMulStChs splits
 * observations by station and passes each group to the inherited CalOneSt. The overridden
 * averaging hooks then copy identifying fields onto each averaged result.
 * CalDifferentCycPointsdOrgldsAsync averages both cycles per station and runs the
 * direction-difference and radius calculations in parallel. It then attaches each radius to the
 * difference record with the same station and point name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    ///     统计方法实现
    /// </summary>
    public class ChStatisticsBLL : BaseChStatisticsBLL
    {
        public const double TunnelMinDiameter = 8.0;

        /// <summary>
        ///     计算批量测站
        /// </summary>
        /// <param name="OneCycData"></param>
        /// <returns></returns>
        public List<Ch> CulMulStChs(List<OriginalData> OneCycData)
        {
            // The capacity is only a sizing hint; the list grows if the stations return more
            // records.
            var ret = new List<Ch>(OneCycData.Count / 2);
            var stGroups = OneCycData.GroupBy(m => m.StationId);
            foreach (var oneObsSt in stGroups)
            {
                // Each station is processed on its own, and its results are appended in the order
                // the groups first appear in the input.
                var Allchs = CalOneSt<Ch>(oneObsSt, true);
                ret.AddRange(Allchs);
            }

            return ret;
        }

        public List<ChDtQlyStc> ChDtQlyStcStatic(List<Ch> OneCycChs)
        {
            var stcChD = new List<ChDtQlyStc>();

            // If every set number is below 1, an empty list is returned. An empty input makes Max
            // throw instead.
            if (OneCycChs.Max(c => c.CH) < 1) return stcChD;

            var chsGroups = OneCycChs.GroupBy(m => m.StationId);
            foreach (var OneObsSt in chsGroups)
            {
                var chgGroups = OneObsSt.GroupBy(m => m.PointId);
                foreach (var OneObsCh in chgGroups)
                {
                    // Identifying fields come from the first record of the point's group. The four
                    // maximum fields start at their defaults and only ever increase, so a point
                    // with a single set keeps the defaults.
                    var maxDdiff = new ChDtQlyStc
                    {
                        CYC = OneObsCh.ElementAt(0).CYC,
                        POINT_NAME = OneObsCh.ElementAt(0).POINT_NAME,
                        TaskId = OneObsCh.ElementAt(0).TaskId,
                        PointId = OneObsCh.ElementAt(0).PointId,
                        StationId = OneObsCh.ElementAt(0).StationId,
                        StationName = OneObsCh.ElementAt(0).StationName,
                        Time = OneObsCh.ElementAt(0).Time
                    };
                    stcChD.Add(maxDdiff);
                    // Every ordered pair is visited, so each pair is compared twice, and pairs
                    // sharing a set number (including a record with itself) are skipped. For
                    // example, 2C values 10, 12 and 15 in three different sets give Max2cDiff = 5.
                    foreach (var chi in OneObsCh)
                    foreach (var chj in OneObsCh)
                    {
                        var cdiff = Math.Abs(chi.DoubleC - chj.DoubleC);
                        var indexErrDiff = Math.Abs(chi.IndexError - chj.IndexError);
                        var sdDiff =
                            Math.Abs(chi.dAvgSD - chj.dAvgSD) * 1000; //sd值较小所以我们换算成mm再在进行大小比较
                        // For example, azimuths differing by 0.001 give 3.6.
                        var regZeroDiff = Math.Abs(chi.Azimuth - chj.Azimuth) * 3600; //换算成秒
                        if (chi.CH == chj.CH) continue;
                        if (cdiff > maxDdiff.Max2cDiff) maxDdiff.Max2cDiff = cdiff;
                        if (indexErrDiff > maxDdiff.MaxIndexErrorDiff) maxDdiff.MaxIndexErrorDiff = indexErrDiff;
                        if (sdDiff > maxDdiff.MaxSdDiff) maxDdiff.MaxSdDiff = sdDiff;
                        if (regZeroDiff > maxDdiff.MaxRegZeroDiff) maxDdiff.MaxRegZeroDiff = regZeroDiff;
                    }
                }
            }

            return stcChD;
        }

        /// <summary>
        ///     设置父类对象中本类特有的成员的值
        /// </summary>
        /// <param name="l"></param>
        /// <param name="ch"></param>
        private static void SetExtraProperties(BaseOriginalData l, Ch ch)
        {
            // The parameter must actually be an OriginalData; otherwise item is null and the next
            // line throws.
            var item = l as OriginalData;
            ch.PointId = item.PointId;
            ch.TaskId = item.TaskId;
            ch.StationId = item.StationId;
            ch.StationName = item.StationName;
            ch.TargetHeight = item.TargetHeight;
            ch.CYC = item.CYC;
        }

        protected override T OnePointAvg<T>(IEnumerable<BaseOriginalData> L)
        {
            // The base class computes the average, and the identifying fields are then copied from
            // the first observation of the group.
            var ret = base.OnePointAvg<T>(L);
            SetExtraProperties(L.First(), ret as Ch);
            return ret;
        }

        protected override T TowPointAvg<T>(BaseOriginalData L, BaseOriginalData R)
        {
            // For a two-observation average, identity is taken from the left-hand observation.
            var ret = base.TowPointAvg<T>(L, R);
            SetExtraProperties(L, ret as Ch);
            return ret;
        }

        /// <summary>
        ///     方便调试
        /// </summary>
        /// <param name="OneStOneChPoint"></param>
        /// <returns></returns>
        public Ch[] GetOnePointCh(IEnumerable<BaseOriginalData> OneStOneChPoint)
        {
            return base.GetOnePointCh<Ch>(OneStOneChPoint);
        }

        public static async Task<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>> CalDifferentCycPointsdOrgldsAsync(
            IEnumerable<Ch> baseChs, IEnumerable<Ch> thisChs, InstrumentPrecision precision,
            double? dvdToAvgdvdLimit = null)
        {
            // Both cycles are averaged per station with the same call, so the two lists are
            // directly comparable by station and point.
            var thisGroupBySt = CycStatistics.GetAvgCYCbyStGroup(thisChs, null);
            var baseGroupBySt = CycStatistics.GetAvgCYCbyStGroup(baseChs, null);
            // The two computations only read the averaged lists, so they run concurrently. The
            // method awaits both before combining the results.
            var pointdOrglds = Task.Run(() => { return CalDifferentCycPointsdVD(baseGroupBySt, thisGroupBySt, precision, dvdToAvgdvdLimit); });
            var pRadius = Task.Run(() => { return GalICPRadius(baseGroupBySt, thisGroupBySt); });
            await Task.WhenAll(pointdOrglds, pRadius);

            // Radii are matched to difference records by station id and point name. A radius
            // without a matching record is dropped, and a record without a radius keeps its
            // existing ICPRadius.
            foreach (var stPRadius in pRadius.Result)
            {
                var pdvd = pointdOrglds.Result.FirstOrDefault(t => t.StationId == stPRadius.Item1 && t.POINT_NAME == stPRadius.Item2);
                if (pdvd != null)
                    pdvd.ICPRadius = stPRadius.Item3;
            }

            return new Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>(pointdOrglds.Result, baseGroupBySt, thisGroupBySt);
        }

        /// <summary>
        ///     获取一个测站中 ,每一个点对应的基准点的垂线偏差, 测站Id，垂线偏差
        /// </summary>
        /// <param name="baseChs"></param>
        /// <param name="thisChs"></param>
        /// <returns></returns>
        public static List<Tuple<long, string, double>> GalICPRadius(IEnumerable<CulCyc> baseChs, IEnumerable<CulCyc> thisChs)
        {
            // Each tuple holds the station id, the point name and the computed radius.
            var ret = new List<Tuple<long, string, double>>(baseChs.Count());

            var thisGroupBySt = thisChs.GroupBy(m => m.StationId);
            var baseChsGroupBySt = baseChs.GroupBy(m => m.StationId);
            // Only stations present in both cycles produce results.
            foreach (var thisOneSt in thisGroupBySt)
            foreach (var bg in baseChsGroupBySt.Where(t => t.Key == thisOneSt.Key))
            {
                var g = new List<Tuple<CulCyc, CulCyc>>(200);
                foreach (var bo in thisOneSt)
                {
                    // Points are paired by PointId. A current-cycle point absent from the base
                    // cycle is left out of the calculation.
                    var match = bg.FirstOrDefault(t => t.PointId == bo.PointId);
                    if (match != null) g.Add(new Tuple<CulCyc, CulCyc>(bo, match));
                }

                // The base-cycle point names label the results, so each returned key is a point
                // name within this station.
                var radius = RelativeVarAnalysor.CalSameStICPRadius(g.Select(t => t.Item2.POINT_NAME).ToList(), g.Select(t => t.Item1), g.Select(t => t.Item2), false, 3.0);
                foreach (var s in radius) ret.Add(new Tuple<long, string, double>(thisOneSt.Key, s.Key, s.Value));
            }

            return ret;
        }

        /// <summary>
        ///     计算不同期中的公共点的相对精度
        /// </summary>
        /// <param name="baseChs">基准期</param>
        /// <param name="thisChs">本期</param>
        /// <param name="precision"></param>
        /// <param name="dvdToAvgdvdLimit"></param>
        /// <returns>方向值中误差</returns>
        public static List<PointdOrgld> CalDifferentCycPointsdVD(List<CulCyc> baseChs, List<CulCyc> thisChs, InstrumentPrecision precision, double? dvdToAvgdvdLimit)
        {
            var ret = new List<PointdOrgld>();
            var thisGroupBySt = thisChs.GroupBy(m => m.StationId);
            var baseChsGroupBySt = baseChs.GroupBy(m => m.StationId);
            foreach (var thisOneSt in thisGroupBySt)
            foreach (var bg in baseChsGroupBySt)
            {
                // Stations found in only one cycle are skipped.
                if (thisOneSt.Key != bg.Key) continue;

                var t = thisOneSt.ToList();
                var b = bg.ToList();
                ret.AddRange(CalSameStdVD(t, b, precision, dvdToAvgdvdLimit));
            }

            // A point is public when the same PointId also appears under a different station. For
            // example, point 7 measured from stations 1 and 2 is marked public in both records.
            foreach (var p in ret)
                p.IsPublicPoint = ret.Exists(t => t.PointId == p.PointId && t.StationId != p.StationId);
            return ret;
        }

        private static List<PointdOrgld> CalSameStdVD(List<CulCyc> thisOneSt, List<CulCyc> baseOneSt, InstrumentPrecision precision, double? dvdToAvgdvdLimit = null)
        {
            var ret = RelativeVarAnalysor.CalSameStdVD<PointdOrgld>(thisOneSt, baseOneSt, precision, dvdToAvgdvdLimit);
            // ToList creates a new list holding the same objects, so changes made through it are
            // visible in ret.
            RelativeVarAnalysor.CulZeroAngleMeanErrorBySdGroup(ret.ToList<BasePointDvd>(), 8.0);
            foreach (var point in ret)
            {
                // Index 0 is valid because each group built by GroupBy has at least one element.
                point.TaskId = thisOneSt[0].TaskId;
                // The base direction name must be one of this station's points, or Find returns
                // null and the property access throws.
                if (!string.IsNullOrEmpty(point.BaseDirName))
                    point.BaseDirId = thisOneSt.Find(s => s.POINT_NAME == point.BaseDirName).PointId;

                // Every result's point name is expected to exist in the current cycle, for the
                // same reason.
                var t = thisOneSt.Find(s => s.POINT_NAME == point.POINT_NAME);
                point.PointId = t.PointId;
                point.CYC = thisOneSt[0].CYC;
                point.BaseCyc = baseOneSt[0].CYC;
                point.StationId = thisOneSt[0].StationId;
                point.IsControlPoint = t.IsControlPoint;
            }

            return ret;
        }
    }
}

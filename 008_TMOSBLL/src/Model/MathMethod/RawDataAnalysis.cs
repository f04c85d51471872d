/*
 * Estimates how far each point moved between the previous and the current cycle, per station, and
 * writes vertical and horizontal changes onto the current cycle's unadjusted rows. CalOneCycDatas
 * builds move ranks with one analyser task per station, attaches control-point coordinates, then
 * CalVer splits the ranks by station. For each station it turns GetGroupPower's normalised weights
 * and each group's mean difference into a signed dZ and a dN/dE vector. The vertical sign comes
 * from weighted votes. The horizontal direction comes from each group's oriented major axis, and
 * adjustGroupPower reshapes the weights first.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// Holds no state besides the logging switch and events, so each CalOneCycDatas call depends
    /// only on its input.
    /// </summary>
    public class RawDataAnalysis : IAdjust
    {
        /// <summary>
        /// When false, LogDetail drops every message, including those the analyser forwards through
        /// GetMoveRanks.
        /// </summary>
        public bool IsLogDetail { get; set; } = false;
        public event Action<string, object> AdjustLogMsgEvent;
        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// Move rank plus its matched control point and plan coordinates; XY is filled as (E, N),
        /// so X is east and Y is north throughout the horizontal math.
        /// </summary>
        private class MoveRankEx : MoveRank
        {
            public IAdjIniPoint Point { get; set; }
            public XY XY { get; set; }
        }
        /// <summary>
        /// Passed as the log callback to GetMoveRanks, so it runs on worker tasks and
        /// AdjustLogMsgEvent handlers may be called from several threads at once.
        /// </summary>
        private void LogDetail(string log)
        {
            if (IsLogDetail)
            {
                this.AdjustLogMsgEvent?.Invoke(log, this);
            }
        }
        /// <summary>
        /// Returns success without reading cycs; all per-cycle work happens in CalOneCycDatas.
        /// </summary>
        public CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            return CommonExecuteResult.Success;
        }
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var r = new CommonExecuteResult<TMOSTotalAdjResultPackage>
            {
                Content = new TMOSTotalAdjResultPackage(input)
            };
            // First pass ranks the previous cycle's unadjusted data against this cycle's and fills
            // the This_ fields.
            var moves_this = GetMoveRanks(input.LastCycData.UnAdjustCycData, input.UnAdjustCycData, input.Csps, LogDetail);
            CalVer(moves_this, true, input);
            // Second pass builds its own rank list and fills the Ac_ fields instead.
            var moves_ac = GetMoveRanks(input.LastCycData.UnAdjustCycData, input.UnAdjustCycData, input.Csps, LogDetail);
            CalVer(moves_ac, false, input);
            // CalVer changed these rows in place, so the package returns the same objects with
            // their movement fields set.
            r.Content.Results.AddRange(input.UnAdjustCycData);
            r.IsSuccess = true;
            return r;
        }
        /// <summary>
        /// Rows of a station with no ranks are left untouched; rows whose point has no rank get
        /// zeros from the helpers.
        /// </summary>
        [Description("计算变化量")]
        private void CalVer(List<MoveRankEx> moveRanks, bool isThis, AdjustInput input)
        {
            foreach (var oneSt in moveRanks.GroupBy(t => t.StationName))
            {
                Dictionary<int, double> powersAboutVer = GetGroupPower(oneSt, true, input.Csps);
                foreach (var itemData in input.UnAdjustCycData.Where(t => t.StationName == oneSt.Key))
                {
                    var d = getVerMovementOfP(oneSt, powersAboutVer, itemData.POINT_NAME);
                    if (isThis) itemData.This_dZ = d;
                    else itemData.Ac_dZ = d;
                }

                #region 水平
                // When there are fewer distinct positive HorGroup ids than VerGroup ids, weights
                // are rebuilt from HorGroup and the helper selects members by HorGroup. Otherwise
                // the vertical weights and VerGroup membership are reused for the horizontal pass.
                bool useVerGroup = false;
                var hGCount = oneSt.Select(t => t.HorGroup).Where(t => t > 0).Distinct().Count();
                var vGCount = oneSt.Select(t => t.VerGroup).Where(t => t > 0).Distinct().Count();
                if (hGCount < vGCount)
                {
                    useVerGroup = true;
                    powersAboutVer = GetGroupPower(oneSt, false, input.Csps);
                }
                // Station-wide direction that adjustGroupPower compares with each group's
                // direction.
                XY oneStMajorVector = GetMajorVectorOfGroup(oneSt);
                foreach (var itemData in input.UnAdjustCycData.Where(t => t.StationName == oneSt.Key))
                {
                    getHorMovementOfP(oneSt, oneStMajorVector, powersAboutVer, useVerGroup, itemData.POINT_NAME, out double dN, out double dE);
                    if (isThis)
                    {
                        itemData.This_dN = dN;
                        itemData.This_dE = dE;
                        // Plan magnitude, e.g. dN 3 and dE 4 give 5.
                        itemData.This_dNE = Math.Sqrt(dN * dN + dE * dE);
                    }
                    else
                    {
                        itemData.Ac_dN = dN;
                        itemData.Ac_dE = dE;
                        itemData.Ac_dNE = Math.Sqrt(dN * dN + dE * dE);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Sums each weighted group's mean absolute dZ difference into a non-negative magnitude,
        /// then flips it negative when weighted good votes beat bad ones. Every weighted group of
        /// the station contributes, whether or not the point belongs to it.
        /// </summary>
        [Description("对每个移动组，求某一点的移动值 = 某组对此点的均值 * 权")]
        static double getVerMovementOfP(IEnumerable<MoveRank> oneSt, Dictionary<int, double> powersOfRankGroup, string pointName)
        {
            double r = 0;
            double goodSwitchThrottle = 0;
            double badSwitchThrottle = 0;
            var thisRank = oneSt.FirstOrDefault(d => d.POINT_NAME == pointName);
            if (thisRank == null) return 0;
            foreach (var rankGroup in powersOfRankGroup)
            {
                int goodSwitchThrottle_one = 0, badSwitchThrottle_one = 0;
                var thisGroupMembers = oneSt.Where(t => t.VerGroup == rankGroup.Key);
                List<double> abs = new List<double>(thisGroupMembers.Count());
                foreach (var member in thisGroupMembers)
                {
                    // Looks up the member inside the analysed point's diff list; the horizontal
                    // helper looks the other way round.
                    var diffOfOneMemberBetweenTwoCyc = thisRank.PointDisDiffs.Find(t => t.POINT_NAME == member.POINT_NAME);
                    if (diffOfOneMemberBetweenTwoCyc == null) continue;
                    abs.Add(diffOfOneMemberBetweenTwoCyc.DdzDiffAbs);
                    // Changes at or under their threshold still enter the average but cast no sign
                    // vote.
                    if (diffOfOneMemberBetweenTwoCyc.DdzDiffAbs <= diffOfOneMemberBetweenTwoCyc.DdzDiffThreshold) continue;
                    // Good when the change sign matches the member's height relative to the point;
                    // equal heights count as bad.
                    if ((member.thisCycPoint.Z > thisRank.thisCycPoint.Z && diffOfOneMemberBetweenTwoCyc.DdzDiff > 0) ||
                        (member.thisCycPoint.Z < thisRank.thisCycPoint.Z && diffOfOneMemberBetweenTwoCyc.DdzDiff < 0))
                    {
                        goodSwitchThrottle_one++;
                    }
                    else
                    {
                        badSwitchThrottle_one++;
                    }
                }
                // Each weighted group needs at least one member with a diff entry, since Average
                // on an empty list throws. Example: weights 0.6 and 0.4 with means 2 and 3 give
                // 2.4; votes 0.6×1 good vs 0.4×2 bad keep it positive.
                r += abs.Average() * rankGroup.Value;
                goodSwitchThrottle += (rankGroup.Value * goodSwitchThrottle_one);
                badSwitchThrottle += (rankGroup.Value * badSwitchThrottle_one);
            }
            if (goodSwitchThrottle > badSwitchThrottle) r = -1 * r;
            return r;
        }

        /// <summary>
        /// Each group contributes its mean absolute horizontal difference times its weight along
        /// its unit major axis; the summed vector's Y and X become dN and dE.
        /// </summary>
        [Description("对每个移动组，求某一点的移动值 = 某组对此点的均值 * 权")]
        static void getHorMovementOfP(IEnumerable<MoveRankEx> oneSt, XY oneStMajorVector, Dictionary<int, double> powersOfRankGroup, bool useHorGroup, string pointName, out double dN, out double dE)
        {
            // adjustGroupPower rewrites weights, and the caller reuses its dictionary for every
            // point of the station, so the changes must stay on this copy.
            powersOfRankGroup = new Dictionary<int, double>(powersOfRankGroup);
            Dictionary<int, double> grouppers = new Dictionary<int, double>(powersOfRankGroup.Count);
            Dictionary<int, XY> major = new Dictionary<int, XY>(powersOfRankGroup.Count);
            var thisRank = oneSt.FirstOrDefault(d => d.POINT_NAME == pointName);
            if (thisRank == null)
            {
                dN = 0;
                dE = 0;
                return;
            }
            var thisXY = thisRank.XY;
            foreach (var rankGroup in powersOfRankGroup)
            {
                IEnumerable<MoveRankEx> thisGroupMembers = null;
                if (useHorGroup)
                {
                    thisGroupMembers = oneSt.Where(t => t.HorGroup == rankGroup.Key);
                }
                else
                {
                    thisGroupMembers = oneSt.Where(t => t.VerGroup == rankGroup.Key);
                }
                List<XY> posives = new List<XY>(thisGroupMembers.Count());
                List<XY> negives = new List<XY>(thisGroupMembers.Count());
                List<double> abs = new List<double>(thisGroupMembers.Count());
                foreach (MoveRankEx membeRank in thisGroupMembers)
                {
                    // Reads the point's entry from each member's diff list.
                    var diffOfOneMemberBetweenTwoCyc = membeRank.PointDisDiffs.Find(t => t.POINT_NAME == pointName);
                    if (diffOfOneMemberBetweenTwoCyc == null) continue;
                    abs.Add(diffOfOneMemberBetweenTwoCyc.HdDiffAbs);
                    // A zero HdDiff is grouped with the negatives.
                    if (diffOfOneMemberBetweenTwoCyc.HdDiff > 0)
                    {
                        posives.Add(membeRank.XY);
                    }
                    else
                    {
                        negives.Add(membeRank.XY);
                    }
                }
                grouppers.Add(rankGroup.Key, abs.Average());
                #region 取权范围内的板块均值心
                XY posiveMeanCore = null;
                if (posives.Count > 0) posiveMeanCore = new XY(posives.Average(t => t.X), posives.Average(t => t.Y));
                XY negivatieMeanCore = null;
                if (negives.Count > 0) negivatieMeanCore = new XY(negives.Average(t => t.X), negives.Average(t => t.Y));
                #endregion
                // Without members on one side, the point's own position stands in, so the
                // orientation test still has two ends.
                if (posiveMeanCore == null) posiveMeanCore = thisXY;
                if (negivatieMeanCore == null) negivatieMeanCore = thisXY;
                XY thisGroupMajorVector = GetMajorVectorOfGroup(thisGroupMembers).Unit();
                // Orients the axis from the mean of positive-change members toward the mean of the
                // others; if both centres fall back to the point, the dot product is zero and the
                // axis is kept.
                XY preViT = negivatieMeanCore - posiveMeanCore;
                if (preViT.Dot(thisGroupMajorVector) < 0) thisGroupMajorVector = thisGroupMajorVector * -1;
                major.Add(rankGroup.Key, thisGroupMajorVector);
            }
            adjustGroupPower(oneSt, oneStMajorVector, powersOfRankGroup, grouppers, major, thisRank);
            XY r = new XY();
            foreach (var item in grouppers)
            {
                // Uses the possibly adjusted weights; the keys match because both dictionaries
                // were filled from the same groups.
                var v = item.Value * powersOfRankGroup[item.Key] * major[item.Key];
                r += v;
            }
            dN = r.Y;
            dE = r.X;
        }
        /// <summary>
        /// Returns the vector from the first to the second of the two XY values MathTool gives for
        /// the members' coordinates; callers normalise it where needed.
        /// </summary>
        static XY GetMajorVectorOfGroup(IEnumerable<MoveRankEx> membersOfGroup)
        {
            var mx = membersOfGroup.Select(t => t.XY.X).ToArray();
            var my = membersOfGroup.Select(t => t.XY.Y).ToArray();
            var vs = MathTool.GetMajorBaseVector(mx, my);
            return vs[1] - vs[0];
        }

        /// <summary>
        /// Only acts when the heaviest group's mean change reaches twice the point's
        /// HorPositionDiffAcc and the point has no positive HorGroup. Each group whose axis lies
        /// within a tolerance of perpendicular to the station axis is lifted to the maximum weight,
        /// and the remaining groups are rescaled to keep the total.
        /// </summary>
        [Description("调整权")]
        static void adjustGroupPower(IEnumerable<MoveRank> oneSt, XY oneStMajorVector, Dictionary<int, double> powersOfRankGroup, Dictionary<int, double> valueOfRankGroup, Dictionary<int, XY> majorVectorOfRankGroup, MoveRank culPointRank)
        {
            if (powersOfRankGroup.Count == 0) return;
            double maxPower = double.MinValue;
            int maxGroup = 0;
            foreach (var item in powersOfRankGroup)
            {
                // Strict comparison keeps the first group met on ties.
                if (item.Value > maxPower)
                {
                    maxPower = item.Value;
                    maxGroup = item.Key;
                }
            }
            var group_val_of_maxpower = valueOfRankGroup[maxGroup];
            if (group_val_of_maxpower < 2 * culPointRank.HorPositionDiffAcc) return;
            foreach (var item in valueOfRankGroup)
            {
                if (item.Key < 0) continue;
                if (culPointRank.HorGroup > 0) continue;
                var membersOfGroup = oneSt.Where(t => t.HorGroup == item.Key);
                var angle = oneStMajorVector.Angle(majorVectorOfRankGroup[item.Key]);
                // Tolerance in degrees shrinks as the group's change grows, e.g. acc 1 with mean 2
                // gives 45°, with mean 20 about 5.71°.
                var threshold = Math.Atan(2 * culPointRank.HorPositionDiffAcc / item.Value) / Math.PI * 180;
                if (Math.Abs(90 - angle) < threshold)
                {
                    double sumOfPoewrs = powersOfRankGroup.Sum(t => t.Value);
                    powersOfRankGroup[item.Key] = maxPower;
                    // Example: weights {1:0.4, 2:0.35, 3:0.25}, group 3 qualifies. Sum is 1, group
                    // 3 becomes 0.4, alfa = 1−0.4−0.4 = 0.2, bender = 0.35, so group 2 becomes 0.2
                    // and the total stays 1. If the qualifying group is the heaviest, alfa equals
                    // bender and nothing changes.
                    double alfaPower = sumOfPoewrs - powersOfRankGroup[item.Key] - (item.Key == maxGroup ? 0 : maxPower);
                    double benderPower = powersOfRankGroup.Where(t => t.Key != item.Key && t.Key != maxGroup).Sum(t => t.Value);
                    foreach (var group in valueOfRankGroup)
                    {
                        if (group.Key == item.Key || group.Key == maxGroup) continue;
                        powersOfRankGroup[group.Key] = (alfaPower * powersOfRankGroup[group.Key] / benderPower);
                    }

                }
            }
        }

        #region 计算移动权
        /// <summary>
        /// Works for either group kind per isVer: keeps groups with a positive id and at least two
        /// ranks, scores each by GetPointAcc over the matched control points' N and E, then
        /// normalises the scores to sum to 1.
        /// </summary>
        [Description("计算垂直权")]
        public static Dictionary<int, double> GetGroupPower(IEnumerable<MoveRank> oneStRanks, bool isVer, List<IAdjIniPoint> Csps)
        {
            Dictionary<int, double> r = new Dictionary<int, double>(oneStRanks.Count());
            IEnumerable<IGrouping<int, MoveRank>> valuableGroups;
            if (isVer)
            {
                valuableGroups = oneStRanks.GroupBy(t => t.VerGroup).Where(t => t.Key > 0 && t.Count() > 1);
            }
            else
            {
                valuableGroups = oneStRanks.GroupBy(t => t.HorGroup).Where(t => t.Key > 0 && t.Count() > 1);
            }

            foreach (var group in valuableGroups)
            {

                List<IAdjIniPoint> spcs = new List<IAdjIniPoint>(group.Count());
                foreach (var p in group)
                {
                    var csp = Csps.Find(t => t.POINT_NAME == p.POINT_NAME);
                    if (csp == null) continue;
                    spcs.Add(csp);
                }
                // Groups with fewer than two matched control points get no weight.
                if (spcs.Count < 2) continue;
                r.Add(group.Key, BaseAdjustor.GetPointAcc(spcs.Select(t => t.N), spcs.Select(t => t.E)));
            }

            Dictionary<int, double> r2 = new Dictionary<int, double>(r.Count());
            // Example: scores 2 and 6 become 0.25 and 0.75; with no scores the result is empty.
            double overPower = r.Sum(t => t.Value);
            foreach (var group in r)
            {
                r2.Add(group.Key, group.Value / overPower);
            }
            return r2;
        }
        static List<MoveRankEx> GetMoveRanks(
          IEnumerable<IAdjData> basOrglds,
           IEnumerable<IAdjData> thsOrglds,
           IEnumerable<IAdjIniPoint> csps,
            Action<string> OnLogCallBack = null)
        {
            var moveRanks = GetMoveRanks<MoveRankEx>(basOrglds, thsOrglds, OnLogCallBack);
            foreach (var item in moveRanks)
            {
                item.Point = csps.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // Every ranked point must have a control point in csps, since item.Point is
                // dereferenced here.
                item.XY = new XY(item.Point.E, item.Point.N);
            }
            return moveRanks;
        }
        public static List<MoveRank> GetMoveRanks(
            IEnumerable<IAdjData> basOrglds,
             IEnumerable<IAdjData> thsOrglds,
              Action<string> OnLogCallBack = null)
        {
            return GetMoveRanks<MoveRank>(basOrglds, thsOrglds, OnLogCallBack);

        }
        /// <summary>
        /// Pairs each station of the base data with the same station in the current data and runs
        /// the analyser on one task per station. Stations missing from the current data, or whose
        /// analysis fails, add nothing, and the list order follows task completion.
        /// </summary>
        public static List<T> GetMoveRanks<T>(
            IEnumerable<IAdjData> basOrglds,
             IEnumerable<IAdjData> thsOrglds,
              Action<string> OnLogCallBack = null)
            where T : MoveRank, new()
        {
            List<T> moveRanks = new List<T>(basOrglds.Count());
            var basGroupBySt = basOrglds.GroupBy(t => t.StationName);
            var thisGroupBySt = thsOrglds.GroupBy(t => t.StationName);
            RelativeVarAnalysor asyor = new RelativeVarAnalysor();
            // One analyser and its log forwarding are shared by all station tasks.
            asyor.LogBroadCastEvent += (s, e) => OnLogCallBack?.Invoke(s);
            var tasks = new Task[basGroupBySt.Count()];
            int i = 0;
            object locker = new object();
            foreach (var stGroup in basGroupBySt)
            {
                tasks[i++] = Task.Run(() =>
                {
                    var thatSt = thisGroupBySt.FirstOrDefault(t => t.Key == stGroup.Key);
                    if (thatSt != null)
                    {
                        var rsver = asyor.CalCpMoveLevel_dHdDdZ<T>(stGroup, thatSt, new InstrumentPrecision());
                        if (rsver.IsSuccess)
                        {
                            // List is not thread-safe, so concurrent AddRange calls are
                            // serialised.
                            lock (locker)
                            {
                                moveRanks.AddRange(rsver.Content);
                            }
                        }

                    }
                });
            }
            // Blocks until every station finishes; a task exception surfaces here as an
            // AggregateException.
            Task.WaitAll(tasks);
            return moveRanks;
        }
        #endregion
    }
}

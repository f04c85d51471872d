/*
 * Turns the raw readings of one station into per-round, per-target averages. CalOneSt groups
 * readings by round and point name and passes each group to GetOnePointCh. That method pairs
 * face-left readings (Var below 180) with face-right ones and averages each pair in TowPointAvg,
 * or merges the group in OnePointAvg when no pair can be made. When asked, GetBaseDir then picks a
 * reference target and CalZeroAngle expresses every direction in a round relative to it. The
 * results are sorted by Time and numbered in that order.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet
{
    public class BaseChStatisticsBLL
    {
        /// <summary>
        /// Returns an empty list when there is no input, which also keeps GetBaseDir from running
        /// on an empty set. With calZeroAngle false, Azimuth is left as the averaging code set it.
        /// </summary>
        public List<T> CalOneSt<T>(IEnumerable<BaseOriginalData> OneStData, bool calZeroAngle = true) where T : BaseCh, new()
        {
            List<T> Result;
            if (OneStData.Count() == 0)
            {
                return new List<T>(0);
            }
            List<T> All = new List<T>();
            foreach (var chs in OneStData.GroupBy(s => s.CH))//这步是每个测回下的每个点有多个测量值，每2个同号为一组，计算平均值。2的原因计算出来的平均值才符合规律，一正一倒      
            {
                foreach (var onePointObsrData in chs.GroupBy(s => s.POINT_NAME))
                {
                    var chPart = GetOnePointCh<T>(onePointObsrData);
                    All.AddRange(chPart);
                }
            }
            if (calZeroAngle)
            {
                string BaseDir = GetBaseDir(OneStData);
                CalZeroAngle(All, BaseDir);
            }
            Result = All.OrderBy(c => c.Time).ToList();
            // MsOrder becomes each result's zero-based position after sorting, so the earliest
            // result gets 0.
            Result.ForEach(t => t.MsOrder = Result.IndexOf(t));
            return Result;
        }


        /// <summary>
        /// 获得一个点一个测回的观测均值
        /// </summary>
        /// <param name="OnePoint">一个点可能有2（或4，或8,有的白痴可能是6或更多）的偶数个观测值</param>
        protected T[] GetOnePointCh<T>(IEnumerable<BaseOriginalData> OnePoint) where T : BaseCh, new()
        {
            int count = OnePoint.Count();
            T[] Result;
            if (count < 2)//一般不可能会有一个观测值，当点名相同时
            {
                Result = new T[] { OnePointAvg<T>(OnePoint) };
            }
            else if (count == 2)//两个的时候，观察是不是属于不同盘位（RemoteDate会保存竖直角靠近180的为右盘），同一盘位的数据不能平均
            {
                BaseOriginalData L = null, R = null;
                foreach (var o in OnePoint)
                {
                    // A reading with Var exactly 180 goes to R in this two-reading case.
                    if (o.Var < 180)
                    {
                        L = o;
                    }
                    else
                    {
                        R = o;
                    }
                }
                if (L != null && R != null)
                {
                    Result = new T[] { TowPointAvg<T>(L, R) };
                }
                else//如果出现了2个盘左的数据，把2个当成一个，反正你是高度老手，你需要补测的话，把补测的数据测了就可以了
                {
                    Result = new T[] { OnePointAvg<T>(OnePoint) };
                }
            }
            else//有2n个值的时候，只有当左右盘都到齐时，才平均，没到齐的值会退出来
            {
                // In this branch a reading with Var exactly 180 falls into neither list.
                var Ls = OnePoint.Where(t => t.Var < 180).OrderBy(t => t.SEARCH_TIME);
                var Rs = OnePoint.Where(t => t.Var > 180).OrderBy(t => t.SEARCH_TIME);
                // Pairs are formed only up to the smaller count. For example, 3 left and 2 right
                // readings give 2 results, pairing the i-th earliest left with the i-th earliest
                // right, and the third left reading is dropped.
                int max = Ls.Count() < Rs.Count() ? Ls.Count() : Rs.Count();
                if (max > 0)
                {
                    Result = new T[max];
                    for (int i = 0; i < max; i++)
                    {
                        Result[i] = TowPointAvg<T>(Ls.ElementAt(i), Rs.ElementAt(i));
                    }
                }
                else//都是盘右没有盘左...            
                {
                    // Reached when one face has no readings, for example four face-right readings,
                    // which are merged into one result.
                    Result = new T[] { OnePointAvg<T>(OnePoint) };
                }
            }
            return Result;
        }

        /// <summary>
        /// 当一个点只有一次有效观测的时候
        /// </summary>
        /// <param name="orglds"></param>
        protected virtual T OnePointAvg<T>(IEnumerable<BaseOriginalData> orglds) where T : BaseCh, new()
        {
            // Point name, round, station and time come from the first reading only. Distances are
            // averaged over all readings. Each vertical angle passes through GetLeftVar and each
            // direction through GetLeftHar before averaging, and directions use AvgHar rather than
            // a plain mean. Left and right fields get identical values, and DoubleC, IndexError
            // and dSD stay at 0.
            BaseOriginalData OrgData = orglds.First();
            T cm = new T();
            cm.POINT_NAME = OrgData.POINT_NAME;
            cm.CH = OrgData.CH;
            cm.StationName = OrgData.StationName;
            cm.Time = OrgData.SEARCH_TIME;
            cm.L_SD = orglds.Average(t => t.SD);
            cm.R_SD = cm.L_SD;
            cm.dAvgSD = cm.L_SD;
            cm.dAvgVar = orglds.Average(t => AngCoordCaculater.GetLeftVar(t.Var));
            cm.dAvgHar = AngCoordCaculater.AvgHar(orglds.Select(t => AngCoordCaculater.GetLeftHar(t.Har, t.Var)).ToArray());
            cm.LHar = cm.dAvgHar;
            cm.RHar = cm.dAvgHar;
            cm.L_Har = FormatHelper.DegreeAngToStringAng(cm.dAvgHar, 1);
            cm.R_Har = cm.L_Har;
            cm.L_Var = FormatHelper.DegreeAngToStringAng(cm.dAvgVar, 1);
            cm.R_Var = cm.L_Var;
            cm.AvgHar = cm.L_Har;
            cm.AvgVar = cm.L_Var;
            return cm;
        }

        protected virtual T TowPointAvg<T>(BaseOriginalData L, BaseOriginalData R) where T : BaseCh, new()
        {
            // Names, round and station come from L, while Time is taken from R.
            T cm = new T();
            cm.POINT_NAME = L.POINT_NAME;
            cm.CH = L.CH;
            cm.L_SD = L.SD;
            cm.R_SD = R.SD;
            cm.dAvgSD = (cm.L_SD + cm.R_SD) / 2;
            // Absolute left-right slant distance difference scaled by 1000, so metres become
            // millimetres: 100.0012 and 100.0004 give 0.8.
            cm.dSD = Math.Abs((cm.L_SD - cm.R_SD) * 1000);
            cm.StationName = L.StationName;
            cm.L_Har = FormatHelper.DegreeAngToStringAng(L.Har, 1);
            cm.R_Har = FormatHelper.DegreeAngToStringAng(R.Har, 1);
            cm.LHar = L.Har;
            cm.RHar = R.Har;
            cm.L_Var = FormatHelper.DegreeAngToStringAng(L.Var, 1);
            cm.R_Var = FormatHelper.DegreeAngToStringAng(R.Var, 1);
            var dLVar = L.Var;
            // The face-right vertical angle is reduced as 360 − R.Var: L 88° with R 272° gives 88°
            // and 88°, which average to 88°.
            var dRVar = 360 - R.Var;
            var dAvgVar = (dRVar + dLVar) / 2;
            cm.dAvgVar = dAvgVar;
            cm.AvgVar = FormatHelper.DegreeAngToStringAng(dAvgVar, 1);
            cm.IndexError = AngCoordCaculater.IndexError(L.Var, R.Var);
            cm.CrossInclinationZero = (L.CrossIncl + R.CrossIncl) / 2.0;
            cm.LengthInclinationZero = (L.LenIncl + R.LenIncl) / 2.0;
            var Ldir = L.Har;
            // The face-right direction is shifted by 180 and passed through CastAzimuth before
            // averaging. For example, R 190.0010° becomes 10.0010°, which AvgHar then combines
            // with L 10.0000°.
            var Rdir = AngCoordCaculater.CastAzimuth(R.Har - 180);
            var dAvgHar = AngCoordCaculater.AvgHar(new double[] { Ldir, Rdir });
            cm.DoubleC = AngCoordCaculater.DoubleC(L.Har, R.Har);
            cm.dAvgHar = dAvgHar;
            cm.AvgHar = FormatHelper.DegreeAngToStringAng(dAvgHar, 1);
            cm.Time = R.SEARCH_TIME;
            return cm;
        }


        /// <summary>
        /// 计算方向，拿一个视准点方向作为零，计算每个方向的角值，存到零方向属性中
        /// 为什么可以在这计算零方向，并且覆盖一个测站上的全部目标的零方向角度？
        /// 后面在观测组中计算目标就不需要再对一个测站下的零方向计算处理，但是在观测组的基准边的时候，角度也可以被重新计算调整
        /// </summary>
        protected void CalZeroAngle<T>(List<T> OneStChs, string baseDir) where T : BaseCh
        {
            // Works round by round, so each round is referenced to its own mean base direction.
            foreach (var groups in OneStChs.GroupBy(c => c.CH))
            {
                var zeroVals = groups.Where(c => c.POINT_NAME == baseDir).Select(c => c.dAvgHar).ToArray();
                var zeroAvg = AngCoordCaculater.AvgHar(zeroVals);
                foreach (var dirch in groups)
                {
                    if (dirch.POINT_NAME == baseDir)
                    {
                        dirch.Azimuth = 0;
                    }
                    else
                    {
                        // For example, base 30° and target 10° give −20°, which CastAzimuth then
                        // receives.
                        var diff = dirch.dAvgHar - zeroAvg;
                        dirch.Azimuth = AngCoordCaculater.CastAzimuth(diff);
                    }
                }
            }
        }

        /// <summary>
        /// For each point name, tracks the distinct rounds it appears in and how many raw readings
        /// it has.
        /// </summary>
        class Pc//PointCount
        {
            public List<int> Chs { get; } = new List<int>(5);

            public int OrglDataCount { get; set; } = 0;
        }


        /// <summary>
        /// Picks the target seen in the most rounds and breaks ties by the most raw readings. For
        /// example, A in rounds 1 and 2 with 4 readings, B in rounds 1 and 2 with 6, and C in round
        /// 1 only with 8 gives B. With equal reading counts, the entry met first during dictionary
        /// iteration keeps the choice, because the comparison is strict.
        /// </summary>
        protected string GetBaseDir(IEnumerable<BaseOriginalData> OneStData)
        {
            Dictionary<string, Pc> PCount = new Dictionary<string, Pc>(OneStData.Count() / 2);
            foreach (var o in OneStData)
            {
                if (!PCount.ContainsKey(o.POINT_NAME))
                {
                    PCount.Add(o.POINT_NAME, new Pc());
                }
                PCount[o.POINT_NAME].OrglDataCount++;
                if (!PCount[o.POINT_NAME].Chs.Contains(o.CH))
                {
                    PCount[o.POINT_NAME].Chs.Add(o.CH);
                }
            }
            //计算出出现测回数最多的测回数,用来限制零方向
            var n = PCount.Max(t => t.Value.Chs.Count);
            string BaseDir = string.Empty;
            // Starting at int.MinValue means the first entry that reaches n is always taken.
            int max = int.MinValue;
            foreach (var item in PCount)
            {
                if (item.Value.Chs.Count < n)
                {
                    continue;
                }
                if (item.Value.OrglDataCount > max)
                {
                    max = item.Value.OrglDataCount;
                    BaseDir = item.Key;
                }
            }
            return BaseDir;
        }
    }
}

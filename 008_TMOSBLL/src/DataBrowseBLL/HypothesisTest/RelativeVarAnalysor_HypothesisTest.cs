/*
 * Ranks each point that has both base and check data by counting how many of its pairings with the
 * other such points show a significant change in distance. CalCpMoveLevel_Chi first builds
 * per-point records through InitialPointChs: the base observations plus one averaged check-period
 * coordinate. For each pair, GetBaseDataTwoCpDistance turns every base cycle into a distance and
 * checks the spread of those distances against the instrument's theoretical error with a
 * chi-square test. A Student t test then compares the check distance with those base distances.
 * Each significant pair raises both points' Rank, and the final counts become MoveRank objects.
 * Messages reach subscribers through LogBroadCastEvent.
 */
using AlveTix;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.HypothesisTest
{
    /// <summary>
    /// 相对变形分析方法（假设检验法）
    /// </summary>
    public class RelativeVarAnalysor_HypothesisTest 
    {
        /// <summary>
        ///  日志广播器
        /// </summary>
        public event Action<string, object> LogBroadCastEvent;

        private void Log(string str)
        {
            // A CRLF is appended so that subscribers can join the messages straight into a
            // multi-line log; the sender is this analyser.
            LogBroadCastEvent?.Invoke(str + "\r\n", this);
        }

        /// <summary>
        /// 假设检验法 计算期变形等级
        /// </summary>
        /// <param name="baseCycCps">若干个周期，每个周期若干个点</param>
        /// <param name="calCycCps">若干个点</param>
        /// <param name="a1">中误差的显著性检验的显著性水平</param>
        /// <param name="a2">距离差异的显著性检验的显著性水平</param>
        /// <param name="prec">仪器精度对象</param>
        /// <param name="MoveRanks">输出的点变形等级</param>
        /// <returns>是否成功</returns>
        public bool CalCpMoveLevel_Chi(List<Ch> baseCycCps, List<Ch> calCycCps    
            ,double a1
            ,double a2
            , InstrumentPrecision prec, out List<MoveRank> MoveRanks)
        {
            // The out list is created before any early return, and ranks are added only after
            // every pair has passed, so each false return leaves it empty.
            MoveRanks = new List<MoveRank>();
            if (baseCycCps.Count == 0 || calCycCps.Count == 0)
            { return false; }

            // Points that appear only in the base data or only in the check data are dropped here,
            // so every pair below has both kinds of data.
            var OnePointChs = InitialPointChs(baseCycCps, calCycCps);

            Dictionary<string, double> distanceBiasSum = new Dictionary<string, double>();//公共点偏差值总和
            foreach (var ch in OnePointChs)
            { distanceBiasSum.Add(ch.Name, 0); }

            //计算变形等级
            for (int m = 0; m < OnePointChs.Count - 1; m++)
            {
                // Each pair m<n is visited once, so k points give k(k-1)/2 tests and a point's
                // Rank can run from 0 to k-1; for example, 4 points give 6 tests.
                for (int n = m + 1; n < OnePointChs.Count; n++)
                {
                    //基准期
                    var bychsf = OnePointChs[n].BaseCycCp;
                    var bychsb = OnePointChs[m].BaseCycCp;
                    //各期的距离   理论误差  
                    double baseknownMeanError; double[] baseConvergenceDis;
                    // One pair whose base data is too short or doubtful aborts the whole analysis
                    // with false, not just that pair.
                    if (!GetBaseDataTwoCpDistance(prec, a1, bychsf, bychsb, out baseknownMeanError, out baseConvergenceDis)) { return false; }
                    //计算值
                    Coordinate calxyf = OnePointChs[n].CalCycCp;
                    Coordinate calxyb = OnePointChs[m].CalCycCp;
                    // The base reference is the mean of the per-cycle base distances, while calDis
                    // is a single distance between the two averaged check coordinates.
                    double calAvgDis = baseConvergenceDis.Average();
                    double calDis = VectorTool.GetTwoCoordinateDistance(calxyf, calxyb);

                    // For example, a base mean of 12.345 m and a check distance of 12.350 m give a
                    // bias of 0.005 m, which is added to both points' sums.
                    double everyBias = Math.Abs(calAvgDis - calDis);
                    distanceBiasSum[OnePointChs[m].Name] += everyBias;
                    distanceBiasSum[OnePointChs[n].Name] += everyBias;

                    string log = string.Format(FormatHelper.GetWord("Distances_between_point_at_base_peroid_and_check_period_format")
                          , OnePointChs[m].Name, OnePointChs[n].Name, calAvgDis, calDis, everyBias);

                    //假设形变量R为零  即测试期某点间距等于基准期
                    //备选假设 形变量R不为零  即测试期某点间距不等于基准期 说明此对测试点发生了变化

                    //要检验的对象是测试点间的距离
                    var testDistancies = baseConvergenceDis;

                    // This is the theoretical error converted to metres, not the sample error of
                    // testDistancies.
                    var testKnownMeanError = baseknownMeanError;

                    // The degrees of freedom are the base-distance count minus one; for example,
                    // five matched base cycles give 4.
                    if (QuariLor.HypothesisTest.StudentT_.IsDifferenceObvious(a2, calDis
                        , testDistancies.Length - 1
                        , testDistancies.Average(), testKnownMeanError))
                    {
                        //测试期距离发生了显著变化
                        OnePointChs[n].Rank++;
                        OnePointChs[m].Rank++;

                        //测试期到期距离不等于基准期到期距离，因此认为测试期中的某点存在变化。
                        log += FormatHelper.GetWord("There_is_a_difference_compared_to_the_benchmark_data_indicating_that_one_of_the_points_has_undergone_deformation_format", a2, (testDistancies.Length - 1));
                    }
                    // One log line is written for every pair, whether or not the pair tested
                    // significant.
                    Log(log);
                }
            }
            //设置Rank
            foreach (var ch in OnePointChs)
            {
                var moveRank = new MoveRank();
                moveRank.POINT_NAME = ch.Name;
                moveRank.Rank = ch.Rank;

                // Every rank takes the station name of the first base record.
                moveRank.StationName = baseCycCps[0].StationName;
                var mr = moveRank;
                MoveRanks.Add(mr);
            }

            RelativeVarAnalysor.SetDescription(MoveRanks);

            return true;
        }

        /// <summary>
        /// 获取基准期 任意两点永久坐标距离  并计算理论误差
        /// </summary>
        private bool GetBaseDataTwoCpDistance(InstrumentPrecision prec, double a1
            , List<Ch> baseCycCpfont, List<Ch> baseCycCpback
           , out double knownMeanError, out double[] distancies)
        {
            knownMeanError = 0;
            distancies = null;
            // These names are used only in log messages; both lists are non-empty because
            // InitialPointChs keeps only points that have base records.
            string ch = baseCycCpfont[0].POINT_NAME;
            string cl = baseCycCpback[0].POINT_NAME;

            List<double> dises = new List<double>();
            double? defaultdw = null;

            //多少个周期
            var chsCyc = baseCycCpback.GroupBy(c => c.CYC);
            foreach (var bychs in chsCyc)
            {
                //多少个点
                foreach (var jjCh in bychs)
                {
                    //对应的两端观测值
                    Ch jjChf = null;
                    foreach (var jizhundianChf in baseCycCpfont)
                    {
                        // A back-point record is paired with the front-point record that has the
                        // same CH and CYC; a record with no such partner is skipped.
                        if (jizhundianChf.CH == jjCh.CH && jizhundianChf.CYC == jjCh.CYC)
                        {
                            jjChf = jizhundianChf;
                            break;
                        }
                    }
                    if (jjChf == null) { continue; }
                    {
                        // The theoretical distance error is computed once, from the first matched
                        // pair, and reused for all cycles; its square root gives a value in
                        // millimetres, as the /1000 conversions below show.
                        if (defaultdw == null)
                        {
                            //基准数据
                            defaultdw = BaseAdjustor.GetTwoPointDistAcc(prec
                            , jjCh.dAvgHar, jjCh.dAvgVar, jjCh.dAvgSD
                            , jjChf.dAvgHar, jjChf.dAvgVar, jjChf.dAvgSD);
                            defaultdw = Math.Sqrt(defaultdw.Value);//误差传播
                        }
                        double Distance;

                        Coordinate ch0 = new Coordinate();
                        // Each averaged observation (slant distance, horizontal and vertical
                        // angle, target height) becomes a coordinate, and the base sample is the
                        // distance between the two coordinates.
                        AngCoordCaculater.CulCoordinate(ch0, jjCh.TargetHeight, jjCh.dAvgSD, jjCh.dAvgHar, jjCh.dAvgVar);

                        Coordinate cl0 = new Coordinate();
                        AngCoordCaculater.CulCoordinate(cl0, jjChf.TargetHeight, jjChf.dAvgSD, jjChf.dAvgHar, jjChf.dAvgVar);

                        //制作检验数据
                        Distance = VectorTool.GetTwoCoordinateDistance(ch0, cl0);
                        dises.Add(Distance);
                    }
                }
            }
            // At least two distances are needed so that the tests have one or more degrees of
            // freedom.
            if (dises.Count < 2)
            {
                Log(string.Format(FormatHelper.GetWord("DataNotEnoughtAndUseMultRoundPeroidData"), ch, cl));
                return false;
            }

            distancies = dises.ToArray();
            //求样本方差（中误差）
            double knownMeanErrorS = QuariLor.HypothesisTest.ChiSquare_.GetMeanError(distancies);

            //中误差的显著性检验
            bool issigni
                = QuariLor.HypothesisTest.ChiSquare_.IsDifferenceObvious(distancies.Length - 1, a1
                    , defaultdw.Value / 1000, knownMeanErrorS//样本方差（中误差）
                   );
            Log(string.Format(FormatHelper.GetWord("Mean_square_error_in_prior_spatial_distance_format"), ch, cl, defaultdw, knownMeanErrorS * 1000));
            // Rejection needs both conditions, so a sample error that is significantly smaller
            // than the theoretical one still passes; for example, a theoretical 1.0 mm against a
            // significant sample 1.8 mm returns false.
            if (knownMeanErrorS * 1000 > defaultdw.Value
                && issigni)
            {
                //样本方差大于理论方差 且 样本方差与理论方差差异显著 出现问题
                Log(string.Format(FormatHelper.GetWord("BasePeriodMayExistProblemOnTheTestConditionFormat"), ch, cl, a1, distancies.Length - 1, (1 - a1) * 100));
                return false;
            }
            //没有出现特别数据
            knownMeanError = defaultdw.Value / 1000;//转米
            return true;
        }

        /// <summary>
        /// 初始化对象
        /// </summary>
        /// <param name="baseCycCps"></param>
        /// <param name="calCycCps"></param>
        /// <returns></returns>
        private List<OnePointChs> InitialPointChs(List<Ch> baseCycCps, List<Ch> calCycCps)
        {
            List<OnePointChs> result = new List<OnePointChs>();

            // Point names keep the order in which they first appear in the base list, and that
            // order sets the pair order above.
            var pns = baseCycCps.Select(p => p.POINT_NAME).Distinct();
            foreach (var pn in pns)
            {
                OnePointChs ch = new OnePointChs() { Name = pn };

                var bybaseCps = baseCycCps.Where(c => c.POINT_NAME == pn).ToList();
                var bycalCps = calCycCps.Where(c => c.POINT_NAME == pn).ToList();

                if (bybaseCps.Count > 0 && bycalCps.Count > 0)
                {
                    ch.BaseCycCp.AddRange(bybaseCps);
                    // All check-period records of the point are averaged, and only the first
                    // element of the result becomes the check coordinate.
                    var ca = CycStatistics.GetAvgCYCbyStGroup(bycalCps, null)[0];
                    Coordinate cal = new Coordinate();
                    AngCoordCaculater.CulCoordinate(cal, ca.TargetHeight, ca.dAvgSD, ca.dAvgHar, ca.dAvgVar);
                    ch.CalCycCp = cal;
                    result.Add(ch);
                }
            }

            return result;
        }

        /// <summary>
        /// Holds one point's base records, its check coordinate and Rank, the count of significant
        /// pairs that include the point.
        /// </summary>
        private class OnePointChs
        {
            public string Name { get; set; }
            private List<Ch> baseCycCp = new List<Ch>();
            public List<Ch> BaseCycCp { get { return baseCycCp; } }
            public Coordinate CalCycCp { get; set; }
            public int Rank { get; set; }
        }
    }
}

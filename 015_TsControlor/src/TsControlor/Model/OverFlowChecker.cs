/*
 * Quality checks for total-station observations, working in arc seconds for angle differences and
 * millimetres for distance differences. They compare measured angles with a target's expected
 * angles, screen repeated distance readings for spread, check the closing reading of a base
 * direction, and find the worst spreads within one round and across rounds at a station.
 * Horizontal differences go through GetAbsdHar, which scales the AngCoordCaculater.GetdHar result
 * by 3600 (degrees to seconds); zenith differences are also scaled by 3600 and metre distances by
 * 1000. The station checks first build BaseCh rounds from raw data with BaseChStatisticsBLL, then
 * scan pairs and keep the largest value with the points or rounds that produced it. All members
 * are static and share no state.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TsControlor.Model
{
    public class OverFlowChecker
    {
        /// <summary>
        /// 检查角度值是否在限差内
        /// </summary>
        /// <param name="target"></param>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <param name="TurningAngleRegis"></param>
        /// <returns></returns>
        public static bool IsAngleNotOverFlow(Target target, double Har, double Var, double TurningAngleRegis)
        {
            // The expected angles come from the target, and the tolerance is passed on unchanged,
            // so it must be in the same unit as the angles.
            double expectedHar = target.Har;
            double expectedVar = target.Var;
          return  IsAngleNotOverFlow( Har,  Var,  expectedHar,  expectedVar, TurningAngleRegis);

        }
        /// <summary>
        /// Compares in the angles' own unit rather than seconds, so the default tolerance of 2
        /// applies to raw differences. The horizontal offset wraps across 0/360: measured 359.5
        /// against expected 0.5 gives 359, reduced to 1, which passes a tolerance of 2. The zenith
        /// offset is not wrapped. Both offsets must be strictly below the tolerance.
        /// </summary>
        public static bool IsAngleNotOverFlow(double mshar, double msVar, double expectedHar, double expectedVar, double turningAngleRegis = 2)
        {
            double OffsetHar = Math.Abs(mshar - expectedHar);
            double OffsetVar = Math.Abs(msVar - expectedVar);
            if (OffsetHar > 180)
            {
                OffsetHar = 360 - OffsetHar;
            }
            if (OffsetHar < turningAngleRegis && OffsetVar < turningAngleRegis)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only when there are more readings than selectSdCount does this split them with
        /// MathTool.GetGroup and check each group. Otherwise, including an exact match of counts,
        /// it delegates straight to the three-argument overload. The return value is true only if
        /// at least one group passes.
        /// </summary>
        public static bool IsReadingDifferenceAvailable(List<SDdata> SdDates, out AvgSdData avgSdData, CheckReadingDiffParam Param, int selectSdCount)
        {
            if (SdDates.Count > selectSdCount)
            {
                var sdGroups = MathTool.GetGroup(SdDates, selectSdCount);
                List<AvgSdData> allAvgSdData = new List<AvgSdData>();
                foreach (var group in sdGroups)
                {
                    AvgSdData tempAvgSdData;
                    // The return value is dropped here because each result already carries it in
                    // IsAvaliable.
                    IsReadingDifferenceAvailable(group, out tempAvgSdData, Param);
                    allAvgSdData.Add(tempAvgSdData);
                }
                var available = allAvgSdData.Where(s => s.IsAvaliable).ToList();
                if (available.Count > 0)
                {
                    // Among the passing groups, the one with the smallest HarAcc + VarAcc sum is
                    // chosen.
                    avgSdData = available.OrderBy(s => s.HarAcc + s.VarAcc).First();
                }
                else
                {
                    // When no group passes, the group with the smallest combined horizontal and
                    // vertical spread is still returned, so avgSdData is always set for the
                    // caller.
                    avgSdData = allAvgSdData.OrderBy(s => s.MaxHarDiff + s.MaxVarDiff).First();
                }
                return available.Count > 0;
            }
            else
            {
                return IsReadingDifferenceAvailable(SdDates, out avgSdData, Param);
            }


        }
        /// <summary>
        /// 获取一组距离测量数据的平均Data，并检查读数差是否超限，距离单位：m
        /// </summary>
        /// <param name="SdDates"></param>
        /// <param name="AvgSdData"></param>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static bool IsReadingDifferenceAvailable(List<SDdata> SdDates, out AvgSdData AvgSdData, CheckReadingDiffParam Param)
        {
            // A single reading has no spread to test, so it passes with an average built from that
            // reading alone. Callers must pass at least one reading, since element 0 is read.
            if (SdDates.Count < 2)
            {
                AvgSdData = new AvgSdData(SdDates[0]);
                return true;
            }
            // The average comes from SDDataExtend.GetSaveFaceAvgSd. The loops below only add limit
            // flags and the spread statistics to it.
            AvgSdData = SDDataExtend.GetSaveFaceAvgSd<AvgSdData>(SdDates);
            double MaxHardiff = 0, MaxVardiff = 0, MaxSddiff = 0, MaxHddiff = 0;
            // Every unordered pair is compared once, so 3 readings give 3 pairs. Each maximum
            // starts at 0. For example, slope distances of 12.3456 m and 12.3468 m give a dSd of
            // 1.2 mm.
            for (int i = 0; i < SdDates.Count; i++)
            {
                for (int j = i + 1; j < SdDates.Count; j++)
                {

                    double dHar = GetAbsdHar(SdDates[i].Har, SdDates[j].Har);
                    MaxHardiff = dHar > MaxHardiff ? dHar : MaxHardiff;//Har差值

                    double dVar = Math.Abs(SdDates[i].Var - SdDates[j].Var) * 3600;//Var差值
                    MaxVardiff = dVar > MaxVardiff ? dVar : MaxVardiff;

                    double dSd = Math.Abs(SdDates[i].SD - SdDates[j].SD) * 1000;//sd差值
                    MaxSddiff = dSd > MaxSddiff ? dSd : MaxSddiff;

                    double dHd = Math.Abs(AngCoordCaculater.GetHD(SdDates[i].SD, SdDates[i].Var) - AngCoordCaculater.GetHD(SdDates[j].SD, SdDates[j].Var)) * 1000;//hd差值
                    MaxHddiff = dHd > MaxHddiff ? dHd : MaxHddiff;
                }
            }
            // The limits are strict, so a spread equal to its limit fails. The Param values must
            // be in seconds for angles and in millimetres for distances.
            AvgSdData.IsHarDiffAvaliable = MaxHardiff < Param.HarReadingDiff;
            AvgSdData.IsVarDiffAvaliable = MaxVardiff < Param.VarReadingDiff;
            AvgSdData.IsSdDiffAvaliable = MaxSddiff < Param.SdReadingDiff;
            AvgSdData.GetSdTimes = SdDates.Count;
            bool bres = AvgSdData.IsHarDiffAvaliable && AvgSdData.IsVarDiffAvaliable && AvgSdData.IsSdDiffAvaliable;
            // The horizontal-distance spread only affects the result when Param.CheckHddiff is
            // set. MaxHdDiff is stored in either case, and no separate HD flag is set.
            if (MaxHddiff > Param.HdReadingDiff)
            {
                if (Param.CheckHddiff)
                {
                    bres = false;
                }
            }
            AvgSdData.MaxHarDiff = MaxHardiff;
            AvgSdData.MaxVarDiff = MaxVardiff;
            AvgSdData.MaxSdDiff = MaxSddiff;
            AvgSdData.MaxHdDiff = MaxHddiff;
            // The temperature is averaged over every reading, not taken from the averaging helper.
            AvgSdData.Temperature = SdDates.Average(d => d.Temperature);

            AvgSdData.IsAvaliable = bres;
            return AvgSdData.IsAvaliable;
        }

        /// <summary>
        /// 检查镜站方向角限差 含方向角检查点
        /// </summary>
        /// <param name="MeasurePointBuf"></param>
        /// <param name="mp"></param>
        /// <param name="baseDirName"></param>
        /// <param name="HalfChRegZeroDiff"></param>
        /// <param name="dAng"></param>
        /// <returns></returns>
        public static bool IsHalfChNotOverFlow(List<IOriginalData> MeasurePointBuf, IOriginalData mp, string baseDirName, double HalfChRegZeroDiff, out double? dAng)
        {
            // Only a reading of the base direction is checked, and any other point passes with
            // dAng left null. An empty buffer also passes, because there is nothing to close
            // against.
            dAng = null;
            if (mp.POINT_NAME != baseDirName)
            {
                return true;
            }
            if (MeasurePointBuf.Count < 1)
            {
                return true;
            }
            IOriginalData otherSide;
            // The first buffered reading of the same point on the same face half is used: zenith
            // below 180 for one face, above 180 for the other. A buffered reading with a zenith of
            // exactly 180 matches on neither side.
            if (mp.Var < 180)
            {
                otherSide = MeasurePointBuf.Find(p => p.POINT_NAME == mp.POINT_NAME && p.Var < 180);
            }
            else
            {
                otherSide = MeasurePointBuf.Find(p => p.POINT_NAME == mp.POINT_NAME && p.Var > 180);
            }
            if (otherSide != null)
            {
                // dAng is in seconds, and the test is inclusive (<=), unlike the strict limits in
                // the distance checks.
                dAng = GetAbsdHar(mp.Har, otherSide.Har);
                return dAng <= HalfChRegZeroDiff;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The rounds are built from the raw readings, checked by OneChQualityCheck, and then
        /// MaxHdDiff and its point are overwritten with the spread among raw readings of the same
        /// point.
        /// </summary>
        public static OneChQuality OneStOneChQualityCheck(List<BaseOriginalData> originalDatas)
        {
            List<BaseCh> allChs = new BaseChStatisticsBLL().CalOneSt<BaseCh>(originalDatas, true);
            OneChQuality oneChQuality = OneChQualityCheck(allChs);


            double MaxHdDiff;
            string point;
            GetOneChOneStMaxHdDiff(originalDatas, out MaxHdDiff, out point);
            oneChQuality.MaxHdDiff = MaxHdDiff;
            oneChQuality.MaxHdDiffPoint = point;
            return oneChQuality;

        }

        /// <summary>
        /// MaxHdDiff starts at double.MinValue. If no point name has two or more readings, it stays
        /// at that value and point stays empty. Differences are in millimetres.
        /// </summary>
        private static void GetOneChOneStMaxHdDiff(List<BaseOriginalData> originalDatas, out double MaxHdDiff, out string point)
        {
            MaxHdDiff = double.MinValue;
            point = string.Empty;
            var groups = originalDatas.GroupBy(s => s.POINT_NAME);
            foreach (var groupByPoint in groups)
            {
                var datas = groupByPoint.ToList();
                for (int i = 0; i < datas.Count; i++)
                {
                    double hd1 = AngCoordCaculater.GetHD(datas[i].SD, datas[i].Var);
                    for (int j = i + 1; j < datas.Count; j++)
                    {
                        double hd2 = AngCoordCaculater.GetHD(datas[j].SD, datas[j].Var);
                        double tempHdDiff = Math.Abs(hd1 - hd2) * 1000;
                        if (tempHdDiff > MaxHdDiff)
                        {
                            MaxHdDiff = tempHdDiff;//平距差值
                            point = groupByPoint.Key;
                        }
                    }
                }
            }



        }

        /// <summary>
        /// 一测回数据质量检查
        /// </summary>
        /// <param name="chs"></param>
        /// <returns></returns>
        public static OneChQuality OneChQualityCheck(List<BaseCh> chs)
        {
            // The round number and station name are taken from the first entry, so chs must not be
            // empty.
            OneChQuality chQuality = new OneChQuality()
            {
                Ch = chs[0].CH,
                StationName = chs[0].StationName
            };

            for (int i = 0; i < chs.Count; i++)
            {
                // For each entry, the two horizontal distances from its L_SD and R_SD values are
                // compared in millimetres, and the largest disagreement and its point are kept.
                double tempHdDiff = Math.Abs(AngCoordCaculater.GetHD(chs[i].L_SD, chs[i].LHar) - AngCoordCaculater.GetHD(chs[i].R_SD, chs[i].RHar)) * 1000;
                if (tempHdDiff > chQuality.MaxHdDiff)
                {
                    chQuality.MaxHdDiff = tempHdDiff;//平距差值
                    chQuality.MaxHdDiffPoint = chs[i].POINT_NAME;

                }
            }
            // The first point name that appears exactly twice, such as a direction observed at
            // both the opening and the close of the round, gives the left- and right-face closure
            // in seconds. If no name appears twice, these fields keep their initial values.
            var group = chs.GroupBy(s => s.POINT_NAME);
            foreach (var item in group)
            {
                if (item.Count() == 2)
                {
                    chQuality.LeftZeroDirDiff = GetAbsdHar(item.ElementAt(0).LHar, item.ElementAt(1).LHar);
                    chQuality.RightZeroDirDiff = GetAbsdHar(item.ElementAt(0).RHar, item.ElementAt(1).RHar);
                    break;
                }
            }
            // The magnitudes of 2C and index error are compared, not the signed values, so +10 and
            // -12 differ by 2. The signed values of both points are stored for display.
            for (int i = 0; i < chs.Count; i++)
            {
                for (int j = i + 1; j < chs.Count; j++)
                {
                    var doubleCDiff = Math.Abs(Math.Abs(chs[i].DoubleC) - Math.Abs(chs[j].DoubleC));
                    if (doubleCDiff > chQuality.MaxDoubleCDiff)
                    {
                        chQuality.MaxDoubleCDiff = doubleCDiff;
                        chQuality.DoubleCPoint1 = chs[i].POINT_NAME;
                        chQuality.DoubleCPoint2 = chs[j].POINT_NAME;
                        chQuality.Point1_2C = chs[i].DoubleC;
                        chQuality.Point2_2C = chs[j].DoubleC;
                    }

                    var indexErrorDiff = Math.Abs(Math.Abs(chs[i].IndexError) - Math.Abs(chs[j].IndexError));//指标差差值

                    if (indexErrorDiff > chQuality.MaxIndexErrorDiff)
                    {
                        chQuality.MaxIndexErrorDiff = indexErrorDiff;
                        chQuality.IndexErrorPoint1 = chs[i].POINT_NAME;
                        chQuality.IndexErrorPoint2 = chs[j].POINT_NAME;
                        chQuality.Point1_IndexError = chs[i].IndexError;

                        chQuality.Point2_IndexError = chs[j].IndexError;
                    }
                }

            }
            return chQuality;
        }
        public static double GetAbsdHar(double har1, double har2)
        {
            return AngCoordCaculater.GetdHar(har1, har2) * 3600;
        }

        public static void TestGetAbsdHar()
        {
            OverFlowChecker.GetAbsdHar(FormatHelper.ParseAngleToDegree("279.5959"), FormatHelper.ParseAngleToDegree("280.0000"));
        }
        /// <summary>
        /// 一测站多测回数据质量检查
        /// </summary>
        /// <param name="ontStMulChOriginalDatas"></param>
        /// <returns></returns>
        public static MulChQuailty OneStMulChQuailtyCheck(List<BaseOriginalData> ontStMulChOriginalDatas)
        {
            // This uses the same round-building step as OneStOneChQualityCheck, then checks the
            // rounds across one another.
            List<BaseCh> chs = new BaseChStatisticsBLL().CalOneSt<BaseCh>(ontStMulChOriginalDatas, true);
            return OneStMulChQuailtyCheck(chs);
        }

        /// <summary>
        /// Rounds are grouped by point name, and each pair of rounds for the same point is
        /// compared. A point observed in only one round adds nothing.
        /// </summary>
        public static MulChQuailty OneStMulChQuailtyCheck(List<BaseCh> chs)
        {
            MulChQuailty mulChQuality = new MulChQuailty();

            var group = chs.GroupBy(s => s.POINT_NAME);
            foreach (var item in group)
            {
                var pointDatas = item.ToList();

                for (int i = 0; i < pointDatas.Count; i++)
                {
                    // The horizontal distance uses the round's averaged slope distance and zenith.
                    // Unlike the single-round check, index errors here are compared as signed
                    // values.
                    double hd1 = AngCoordCaculater.GetHD(pointDatas[i].dAvgSD, pointDatas[i].dAvgVar);
                    var indexError1 = pointDatas[i].IndexError;
                    var Var1 = pointDatas[i].dAvgVar;
                    var A1 = pointDatas[i].Azimuth;
                    for (int j = i + 1; j < pointDatas.Count; j++)
                    {
                        double hd2 = AngCoordCaculater.GetHD(pointDatas[j].dAvgSD, pointDatas[j].dAvgVar);
                        var indexError2 = pointDatas[j].IndexError;
                        var Var2 = pointDatas[j].dAvgVar;
                        var A2 = pointDatas[j].Azimuth;
                        double tempHdDiff = Math.Abs(hd1 - hd2) * 1000;
                        var tempIndexError = Math.Abs(indexError1 - indexError2);
                        var tempVarReadDiff = Math.Abs((Var1 - Var2) * 3600);
                        // The magnitude of this difference is taken, so the pair order does not
                        // decide whether a spread is recorded.
                        var tempZeroAngleDiff = Math.Abs((A1 - A2) * 3600);
                        // The comparisons are strict, so when two pairs tie, the first pair found
                        // keeps the record.
                        if (tempHdDiff > mulChQuality.MaxHdDiff)
                        {
                            mulChQuality.MaxHdDiff = tempHdDiff;
                            mulChQuality.MaxHdDiffPoint = item.Key;
                            mulChQuality.MaxHdDiffCh1 = pointDatas[i].CH;
                            mulChQuality.MaxHdDiffCh2 = pointDatas[j].CH;
                        }
                        if (tempZeroAngleDiff > mulChQuality.MaxZeroAngleDiff)
                        {
                            mulChQuality.MaxZeroAngleDiff = tempZeroAngleDiff;
                            mulChQuality.MaxZeroAngleDiffPoint = item.Key;
                            mulChQuality.MaxZeroAngleDiffCh1 = pointDatas[i].CH;
                            mulChQuality.MaxZeroAngleDiffCh2 = pointDatas[j].CH;
                        }

                        if (tempIndexError > mulChQuality.MaxIndexErrorDiff)
                        {
                            mulChQuality.MaxIndexErrorDiff = tempIndexError;
                            mulChQuality.MaxIndexErrorDiffPoint = item.Key;
                            mulChQuality.MaxIndexErrorDiffPointCh1 = pointDatas[i].CH;
                            mulChQuality.MaxIndexErrorDiffPointCh2 = pointDatas[j].CH;
                        }
                        if (tempVarReadDiff > mulChQuality.MaxVarReadingDiff)
                        {
                            mulChQuality.MaxVarReadingDiff = tempVarReadDiff;
                            mulChQuality.MaxVarReadingDiffPoint = item.Key;
                            mulChQuality.MaxVarReadingDiffCh1 = pointDatas[i].CH;
                            mulChQuality.MaxVarReadingDiffCh2 = pointDatas[j].CH;
                        }
                    }
                }
            }
            return mulChQuality;
        }

    }
}

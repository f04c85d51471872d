/*
 * Gathers distance results per target by telescope face and averages them. ChSdResult sorts each
 * AvgSdData into left or right face by its vertical angle, and its GetAvg merges both faces into
 * one ChAvgSdData, letting a lone face stand in for the missing one. SdResultTool flattens face
 * results into a list and merges many ChAvgSdData into one. In that merge, angles and distance are
 * averaged, accuracies are scaled down by the entry count, and the spread and face-check figures
 * take their largest value. SigleFaceSdResult keeps one face's buffers and their average.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class ChSdResult
    {

        AvgSdData lSd = null;
        AvgSdData rSd = null;
        /// <summary>
        /// 获取或设置左镜距离
        /// </summary>
        public AvgSdData LSd
        {
            get { return lSd; }
            set
            {
                // Setting either face also sets FinalFaceSd, so it holds whichever face was set
                // last.
                lSd = value;
                FinalFaceSd = value;
            }
        }

        /// <summary>
        /// 获取或设置右镜距离
        /// </summary>
        public AvgSdData RSd
        {
            get { return rSd; }
            set
            {
                rSd = value;
                FinalFaceSd = value;
            }
        }


        /// <summary>
        /// 根据垂直度设置距离参数
        /// </summary>
        /// <param name="sd"></param>
        public void SetSd(AvgSdData sd)
        {
            // Values above 180 go to the right face and 180 itself to the left; e.g. Var 270 goes
            // to RSd and Var 90 to LSd. A null sd throws here.
            if (sd.Var > 180)
            {
                RSd = sd;
            }
            else
            {
                LSd = sd;
            }
        }

        /// <summary>
        /// 获取几何中心值
        /// </summary>
        /// <returns></returns>
        public ChAvgSdData GetAvg()
        {
            // A face measured alone stands in for the other one here, in locals, so the result
            // keeps its faces as measured.
            AvgSdData LSd = this.LSd, RSd = this.RSd;
            // If both faces are null, both locals stay null and the first LSd.Har read throws.
            if (LSd == null)
            {
                LSd = RSd;
            }

            if (RSd == null)
            {
                RSd = LSd;
            }


            var avgSdData = new ChAvgSdData();

            // Both faces are reduced with GetLeftHar and GetLeftVar before averaging, so a
            // right-face reading joins the average in left-face terms.
            var phiLeft = AngCoordCaculater.GetLeftHar(LSd.Har, LSd.Var);
            var ttLeft = AngCoordCaculater.GetLeftVar(LSd.Var);

            var phiRight = AngCoordCaculater.GetLeftHar(RSd.Har, RSd.Var);
            var ttRight = AngCoordCaculater.GetLeftVar(RSd.Var);

            // The horizontal angle goes through AvgHar rather than a plain mean, while the
            // vertical angle and distance are plain means of two values.
            avgSdData.Har = AngCoordCaculater.AvgHar(new double[] { phiLeft, phiRight });
            avgSdData.Var = (ttLeft + ttRight) / 2.0;
            avgSdData.SD = (LSd.SD + RSd.SD) / 2.0;
            // Accuracies combine as a root mean square; e.g. 1 and 3 give sqrt((1+9)/2) ≈ 2.236.
            avgSdData.AngleAcc = Math.Sqrt((LSd.AngleAcc * LSd.AngleAcc + RSd.AngleAcc * RSd.AngleAcc) / 2.0);
            avgSdData.HarAcc = Math.Sqrt((LSd.HarAcc * LSd.HarAcc + RSd.HarAcc * RSd.HarAcc) / 2.0);
            avgSdData.VarAcc = Math.Sqrt((LSd.VarAcc * LSd.VarAcc + RSd.VarAcc * RSd.VarAcc) / 2.0);
            avgSdData.SDAcc = Math.Sqrt((LSd.SDAcc * LSd.SDAcc + RSd.SDAcc * RSd.SDAcc) / 2.0);

            avgSdData.CrossIncl = (LSd.CrossIncl + RSd.CrossIncl) / 2.0; ;
            avgSdData.LenIncl = (LSd.LenIncl + RSd.LenIncl) / 2.0; ;
            // When one face stands in for both, LSd == RSd and its count is not doubled; e.g. a
            // lone face with 3 readings gives 3, not 6.
            avgSdData.GetSdTimes = LSd == RSd ? LSd.GetSdTimes : LSd.GetSdTimes + RSd.GetSdTimes;

            avgSdData.MaxHarDiff = LSd.MaxHarDiff > RSd.MaxHarDiff ? LSd.MaxHarDiff : RSd.MaxHarDiff;
            avgSdData.MaxVarDiff = LSd.MaxVarDiff > RSd.MaxVarDiff ? LSd.MaxVarDiff : RSd.MaxVarDiff;
            avgSdData.MaxSdDiff = LSd.MaxSdDiff > RSd.MaxSdDiff ? LSd.MaxSdDiff : RSd.MaxSdDiff;

            // These use raw Har from both faces and the reduced left Var with the raw right Var.
            // With a lone face, they compare that face with itself.
            avgSdData.DoubleC = AngCoordCaculater.DoubleC(LSd.Har, RSd.Har);
            avgSdData.IndexError = AngCoordCaculater.IndexError(ttLeft, RSd.Var);
            // Scaled by 1000; e.g. face distances 10.0012 and 10.0000 give about 1.2.
            avgSdData.TwoFaceSdDiff = Math.Abs(LSd.SD - RSd.SD) * 1000;

            return avgSdData;
        }



        /// <summary>
        /// The 3 is only an initial capacity, not a limit.
        /// </summary>
        public List<SDdata> Face1Sds { get; } = new List<SDdata>(3);
        public List<SDdata> Face2Sds { get; } = new List<SDdata>(3);

        /// <summary>
        /// 最终的测量结果。一般等于LSd或RSd。
        /// </summary>
        public AvgSdData FinalFaceSd { get; private set; } = null;
    }

    public static class SdResultTool
    {
        /// <summary>
        /// For each entry, the left face goes in before the right, and missing faces are skipped;
        /// an entry with no faces adds nothing.
        /// </summary>
        public static List<SDdata> GetSdDatas(this List<ChSdResult> chs)
        {
            List<SDdata> sdavgs = new List<SDdata>();
            foreach (var ch in chs)
            {
                if (ch.LSd != null)
                {
                    sdavgs.Add(ch.LSd);
                }

                if (ch.RSd != null)
                {
                    sdavgs.Add(ch.RSd);
                }
            }

            return sdavgs;
        }

        /// <summary>
        /// Combines per-target averages. With an empty list, nothing averages: Average and Max
        /// throw on empty sequences.
        /// </summary>
        public static ChAvgSdData GetAvg(this List<ChAvgSdData> chs)
        {
            double[] phis = new double[chs.Count];
            double[] tts = new double[chs.Count];
            double[] dds = new double[chs.Count];

            double[] MaxSdDiffs = new double[chs.Count];
            double[] MaxHarDiffs = new double[chs.Count];
            double[] MaxVarDiffs = new double[chs.Count];
            double[] MaxHdDiffs = new double[chs.Count];
            double[] HarAccs = new double[chs.Count];
            double[] VarAccs = new double[chs.Count];
            double[] SDAccs = new double[chs.Count];
            double[] HDAccs = new double[chs.Count];

            double[] CrossInclds = new double[chs.Count];
            double[] LenInclds = new double[chs.Count];
            double[] AngleAccs = new double[chs.Count];

            double[] DoubleCs = new double[chs.Count];
            double[] IndexErrors = new double[chs.Count];
            double[] TwoFaceSdDiffs = new double[chs.Count];

            for (int i = 0; i < chs.Count; i++)
            {
                phis[i] = chs[i].Har;
                tts[i] = chs[i].Var;
                dds[i] = chs[i].SD;
                MaxSdDiffs[i] = chs[i].MaxSdDiff;
                MaxHarDiffs[i] = chs[i].MaxHarDiff;
                MaxVarDiffs[i] = chs[i].MaxVarDiff;
                MaxHdDiffs[i] = chs[i].MaxHdDiff;
                HarAccs[i] = chs[i].HarAcc;
                VarAccs[i] = chs[i].VarAcc;
                SDAccs[i] = chs[i].SDAcc;
                HDAccs[i] = chs[i].HDAcc;
                CrossInclds[i] = chs[i].CrossIncl;
                LenInclds[i] = chs[i].LenIncl;
                AngleAccs[i] = chs[i].AngleAcc;

                DoubleCs[i] = chs[i].DoubleC;
                IndexErrors[i] = chs[i].IndexError;
                TwoFaceSdDiffs[i] = chs[i].TwoFaceSdDiff;
            }

            // length2 is the count squared, so each accuracy is sqrt(sum of squares)/n; e.g.
            // values 1 and 3 give sqrt(10/4) ≈ 1.58, tighter than either alone.
            var length2 = HDAccs.Length * HDAccs.Length;

            ChAvgSdData data = new ChAvgSdData();

            data.Har = AngCoordCaculater.AvgHar(phis);
            data.Var = tts.Average();
            data.SD = dds.Average();
            // Reading counts are summed over entries, not averaged.
            data.GetSdTimes = chs.Sum(t => t.GetSdTimes);

            data.HDAcc = Math.Sqrt(HDAccs.Sum(s => s * s) / length2);
            data.HarAcc = Math.Sqrt(HarAccs.Sum(s => s * s) / length2);
            data.VarAcc = Math.Sqrt(VarAccs.Sum(s => s * s) / length2);
            data.SDAcc = Math.Sqrt(SDAccs.Sum(s => s * s) / length2);
            data.AngleAcc = Math.Sqrt(AngleAccs.Sum(s => s * s) / length2);

            // From here on, each field takes the largest value over entries rather than the mean.
            data.CrossIncl = CrossInclds.Max();
            data.LenIncl = LenInclds.Max();
            data.MaxHdDiff = MaxHdDiffs.Max();
            data.MaxSdDiff = MaxSdDiffs.Max();
            data.MaxHarDiff = MaxHarDiffs.Max();
            data.MaxVarDiff = MaxVarDiffs.Max();
            data.DoubleC = DoubleCs.Max();
            data.IndexError = IndexErrors.Max();
            data.TwoFaceSdDiff = TwoFaceSdDiffs.Max();
            return data;
        }

        /// <summary>
        /// Each target is reduced to one ChAvgSdData first, so every target weighs the same in the
        /// final result whether it has one face or two.
        /// </summary>
        public static ChAvgSdData GetAvg(this List<ChSdResult> chs)
        {
            List<ChAvgSdData> avgs = new List<ChAvgSdData>(chs.Count);

            foreach (var ch in chs)
            {
                var avg = ch.GetAvg();
                avgs.Add(avg);
            }

            return GetAvg(avgs);
        }

    }



    /// <summary>
    /// AvgSdData can be set only within this assembly, while OneFaceBuffers is filled through its
    /// list.
    /// </summary>
    public class SigleFaceSdResult
    {
        public List<SDdata> OneFaceBuffers { get; } = new List<SDdata>(3);
        public AvgSdData AvgSdData { get; internal set; }
    }
}

/*
 * Runs a rank-deficient network indirect adjustment for one cycle, with helpers for the design
 * matrix and for station zero directions. RankDeficitNEZIndirectAdjuste takes approximate values,
 * corrections and append constraints from the cycle package, builds distance, direction and
 * vertical observation lists, records the unadjusted coordinates and packages what RankDeficit
 * returns. RankDeficit solves the working matrices, writes the solution back into the shared
 * approximate values and observations, and scales the results by 0.001. SetlB refreshes residuals
 * before writing B and L entries, and UpdateHarResidual gives each station one averaged
 * zero-direction azimuth.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Cluster;
using QuariLor.TraverseNet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 基础平差器
    /// </summary>
    public sealed partial class BaseAdjustor
    {
        private static int logColumnWidth = 18;

        /// <summary>
        /// 秩亏网水平间接平差，并根据平差结果改正仪器参数
        /// </summary>
        internal TotalAdjResultPackage RankDeficitNEZIndirectAdjuste(OneCycDataPackage baseCycPackage, TraverseDatas tra)
        {
            List<BaseApproximateValue> approValues = baseCycPackage.CycApproValues;
            List<BaseHdVdHarCorrection> corrections = baseCycPackage.HdVdHarCorrections;
            List<BaseCenteringCorr> centerCorrections = baseCycPackage.CenteringCorrections;
            List<TNAppendConstrain> distanceConstraints = baseCycPackage.AppendConstrains;
            // This runs before InitialHarHdDatas, which receives the same list.
            RemoveUnNecessaryApproValues(approValues, tra);

            List<ExcludeData> HarExcludeDatas = baseCycPackage.HarExcludeDatas;
            List<ExcludeData> HDExcludeDatas = baseCycPackage.HDExcludeDatas;

            List<IAdjData> UnAdjustCycData = new List<IAdjData>();
            // Flattens every station's data, in OrderStDatas order, into one list.
            tra.OrderStDatas.ForEach(li => UnAdjustCycData.AddRange(li.Datas));

            List<HDData> HDDatas;
            List<HarData> HarDatas;
            List<VDData> VDDatas;

            List<StInstrPrecision> stInstrPrecs = tra.GetStInstrPrecisions();
            // A fresh BaseAdjustor with the same CalParam fills the three observation lists
            // through out parameters.
            new BaseAdjustor(this.CalParam).InitialHarHdDatas(UnAdjustCycData, stInstrPrecs, approValues, corrections, centerCorrections,
                HarExcludeDatas, HDExcludeDatas, out HDDatas, out HarDatas, out VDDatas);
            // Copies N, E and Z into the NoAdj fields before RankDeficit passes these same objects
            // to UpdateApproximateValue.
            approValues.ForEach(p =>
            {
                p.NNoAdj = p.N;
                p.ENoAdj = p.E;
                p.ZNoAdj = p.Z;
            });

            NEAdjResultPackage adjustResult = this.RankDeficit(HDDatas, HarDatas, VDDatas, approValues, distanceConstraints);
            TotalAdjResultPackage result = new TotalAdjResultPackage();
            result.SetProperites(adjustResult);
            result.IsSuccess = adjustResult.IsSuccess;
            result.InnerException = adjustResult.InnerException;
            result.Traverse = tra;
            result.ApproximateValues.AddRange(approValues);
            result.AppendConstrains.AddRange(distanceConstraints);
            result.Corrections.AddRange(corrections);
            result.CenteringCorrs.AddRange(centerCorrections);
            result.HdDatas.AddRange(HDDatas);
            result.HarDatas.AddRange(HarDatas);
            result.VdDatas.AddRange(VDDatas);

            return result;
        }

        /// <summary>
        /// 秩亏网水平间接平差
        /// </summary>
        /// <param name="Msps">近似值列表</param>
        private NEAdjResultPackage RankDeficit(List<HDData> HDDatas, List<HarData> HarDatas, List<VDData> VDDatas,
             List<BaseApproximateValue> Msps, List<TNAppendConstrain> distanceConstraints)
        {
            var initialRst = InitialWorkingMatrix(HDDatas, HarDatas, VDDatas, Msps, distanceConstraints);
            // A failed setup returns at once, before the solve and the updates below.
            if (!initialRst.IsSuccess)
            {
                return new NEAdjResultPackage
                {
                    IsSuccess = false,
                    InnerException = initialRst.InnerException
                };
            }
            var wm = initialRst.Content;
            // Solving fills wm.X and wm.V, which the next two calls consume.
            wm.SolveByPseudo();
            UpdateApproximateValue(Msps, wm.X, this.CalParam.CoordAppIterateStepLen);
            CorrectObservedValue(HarDatas, HDDatas, VDDatas, wm.V);

            // The results are built before the 0.001 scaling below, so they are scaled separately.
            List<BaseAdjResult> result = GetAdjResults(Msps, wm.X);

            // 转换为千米计算结果
            Multipy(HDDatas, VDDatas, Msps, distanceConstraints, 0.001);

            // E.g. N 1234.5 becomes 1.2345.
            result.ForEach(v =>
            {
                v.N *= 0.001;
                v.E *= 0.001;
                v.Z *= 0.001;
            });

            NEAdjResultPackage tem = new NEAdjResultPackage()
            {
                WokingMatrixs = wm,
                IsSuccess = true
            };
            // Only the first direction of each station is read, because UpdateHarResidual gives
            // all directions of a station the same ZeroDirAzimuth.
            foreach (var item in HarDatas)
            {
                if (!tem.StZos.Keys.Contains(item.StationName))
                {
                    tem.StZos.Add(item.StationName, item.ZeroDirAzimuth);
                }
            }
            tem.AdjResults.AddRange(result);
            return tem;
        }

        /// <summary>
        /// Writes the partial derivatives of one equation into row FuncIndex. An index of -1 means
        /// that parameter has no column, and cells that are not named keep their previous value.
        /// E.g. a coordinate-difference N row writes -1 at P1's X column and +1 at P2's.
        /// </summary>
        internal static void SetB(Matrix<double> B, TaylorFullyPartialDerivative p)
        {
            if (p.IndexOfX1 != -1)
            {
                B[p.FuncIndex, p.IndexOfX1] = p.fdX1;
            }

            if (p.IndexOfY1 != -1)
            {
                B[p.FuncIndex, p.IndexOfY1] = p.fdY1;
            }

            if (p.IndexOfZ1 != -1)
            {
                B[p.FuncIndex, p.IndexOfZ1] = p.fdZ1;
            }

            if (p.IndexOfX2 != -1)
            {
                B[p.FuncIndex, p.IndexOfX2] = p.fdX2;
            }

            if (p.IndexOfY2 != -1)
            {
                B[p.FuncIndex, p.IndexOfY2] = p.fdY2;
            }

            if (p.IndexOfZ2 != -1)
            {
                B[p.FuncIndex, p.IndexOfZ2] = p.fdZ2;
            }

            if (p.IndexOfAngP != -1)
            {
                B[p.FuncIndex, p.IndexOfAngP] = p.fdAngP;
            }
        }
        /// <summary>
        /// 设置逼近值矩阵,残差矩阵不重置，用来记录首次逼近后的残差
        /// </summary>
        private void SetlB(List<HDData> hdDatas, List<HarData> harDatas, List<VDData> vdDatas, WokingMatrixs workingMatrixs, int IterationTimes,
            List<TNAppendConstrain> appendConstrains)
        {
            // Directions first get a station-wide zero direction from UpdateHarResidual, and only
            // then are their B and L entries written.
            this.UpdateHarResidual(harDatas, IterationTimes);
            harDatas.ForEach(t => workingMatrixs.SetB(t));
            harDatas.ForEach(t => workingMatrixs.SetL(t));

            // Each residual is refreshed before SetL is called for it.
            hdDatas.ForEach(t => t.UpdateResidual());
            hdDatas.ForEach(t => workingMatrixs.SetL(t));
            hdDatas.ForEach(t => workingMatrixs.SetB(t));

            SetlB(vdDatas, workingMatrixs, appendConstrains);
        }

        /// <summary>
        /// Vertical data and append constraints follow the same refresh-then-write order, with the
        /// constraints last.
        /// </summary>
        private static void SetlB(List<VDData> vdDatas, WokingMatrixs workingMatrixs, List<TNAppendConstrain> appendConstrains)
        {
            vdDatas.ForEach(t => t.UpdateResidual());
            vdDatas.ForEach(t => workingMatrixs.SetL(t));
            vdDatas.ForEach(t => workingMatrixs.SetB(t));

            appendConstrains.ForEach(t => t.UpdateResidual());
            appendConstrains.ForEach(t => workingMatrixs.SetL(t));
            appendConstrains.ForEach(t => workingMatrixs.SetB(t));
        }

        /// <summary>
        /// 将0方向置为0度，计算0方向改正数及残差
        /// </summary>
        private void UpdateHarResidual(List<HarData> harDatas, int iterationTimes)
        {
            // Each station is handled on its own: first the approximations, then the averaged zero
            // direction, then the residuals against it.
            foreach (var stGroup in harDatas.GroupBy(t => t.StationName))
            {
                foreach (var item in stGroup)
                {
                    item.UpdateApproximate();
                }

                double avgZo = 0;
                avgZo = GetAvgZo(stGroup, iterationTimes);
                foreach (var item in stGroup)
                {
                    item.ZeroDirAzimuth = avgZo;
                    // On the first iteration the initial zero direction is also kept, and below,
                    // the initial residual.
                    if (iterationTimes == 0)
                        item.FristZeroDirAzimuth = avgZo;
                }

                foreach (var item in stGroup)
                {
                    item.UpdateResidual();
                    if (iterationTimes == 0)
                        item.FirstIterationResidual = item.HarResidual;
                }
            }
        }

        /// <summary>
        /// Sets HarPar from GetZo on each visited item and averages the values. On iteration 0, the
        /// first direction that is a known edge or targets a station decides the result alone, and
        /// the items after it are not visited. With four or more values, any value farther from the
        /// mean than twice the RMS deviation is dropped before the final average. An empty group
        /// makes GetAvgZeroAzimuth read zos[0] and throw.
        /// </summary>
        public static double GetAvgZo(IEnumerable<HarData> oneStPoints, int iterationTimes)
        {
            List<double> zos = new List<double>();
            foreach (var item in oneStPoints)
            {
                item.HarPar = item.GetZo();
                if (iterationTimes == 0)
                {
                    if (item.IsKnowEdge) return item.HarPar;
                    if (item.Target.IsStation) return item.HarPar;
                }
                zos.Add(item.HarPar);
            }
            if (zos.Count >= 4)
            {
                double zosavg = GetAvgZeroAzimuth(zos);
                double m = meanSquareError(zos, zosavg) * 2;
                List<double> dls = new List<double>(zos.Count);
                for (int i = 0; i < zos.Count; i++)
                {
                    if (Math.Abs(AngCoordCaculater.GetdHar(zos[i], zosavg)) > m)
                    {
                        dls.Add(zos[i]);
                    }
                }
                for (int i = 0; i < dls.Count; i++)
                {
                    // List.Remove drops one matching value per call, so each flagged duplicate is
                    // removed once.
                    zos.Remove(dls[i]);
                }
            }

            double avg = GetAvgZeroAzimuth(zos);
            return avg;
        }

        // 计算均方误差
        private static double meanSquareError(List<double> zos, double avg)
        {
            double m = 0;
            // Divides by the count minus one; GetAvgZo calls this only with four or more values,
            // so n is at least 3.
            int n = zos.Count - 1;
            for (int i = 0; i < zos.Count; i++)
            {
                m += (Math.Pow(AngCoordCaculater.GetdHar(zos[i], avg), 2)) / n;
            }
            return Math.Sqrt(m);
        }

        // 计算平均零方向

        private static double GetAvgZeroAzimuth(List<double> zos)
        {
            // Keeps a running average over the list, folding each value to within 180 degrees of
            // the current mean. E.g. s 359 and s2 1 differ by 358 and s is larger, so s2 becomes
            // 361 and 359 and 361 are averaged instead of 359 and 1; the result then passes
            // through CastAzimuth.
            double s = zos[0];
            for (int i = 1; i < zos.Count; i++)
            {
                double s2 = zos[i];
                if (Math.Abs(s - s2) > 180)
                {
                    if (s > s2)
                    {
                        s2 = s2 + 360;
                    }
                    else
                    {
                        s2 = s2 - 360;
                    }
                }
                s = AngCoordCaculater.CastAzimuth(MathTool.GetAvg(s, s2, i + 1));
            }
            return s;
        }
    }
}

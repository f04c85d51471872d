/*
 * Computes per-cycle settlement results in two stages: it first runs the split-station adjustment,
 * then replaces the measured height change of ordinary points with a value derived from local
 * surface fits over neighbouring points. CalOneCycDatas is the entry point and stores the parsed
 * fitting settings in the SurfaceFittingArgs property. GetNearestSamples and CalBaseCyc read that
 * property, so it must be set before either of them runs. For the base cycle, CalBaseCyc fits each
 * point's height once. For later cycles, the current and previous cycles are both fitted over
 * matched neighbours, and the smaller-magnitude change of fitted versus observed is kept; angle
 * and distance changes are then accumulated, and previous-cycle points absent from this cycle are
 * carried forward as history rows.
 */
using QuariLor;
using QuariLor.SurfaceFitting;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// Registers this adjustor under the "SettlementFitting" key. Among the flags, it asks for the
    /// previous cycle's adjusted data and the inherited accumulated variations, which
    /// CalOneCycDatas and CalBaseCyc read from AdjustInput.
    /// </summary>
    [CalMethodDescription("SettlementFitting", 
        IsCalVerByAdjustor = true,
        IsNeedSection = false,
        IsCanUseMulThread = false,
        IsEnableCulVerByCoordDirectly = false,
        IsNeedLastCycOrglData = false,
        IsNeedBaseCycOrglData = false,
        IsNeedLastCycAjustedData = true,
        IsNeedBaseCycAjustedData = false,
        IsEnableCalErrorEllipse = false,
        IsEnableReCalApproCoord = false,
        IsCalAcVerNeedInheritedCycAdjustData = true,
        IsEnableUseSectionCalVar = false,
        IsUseLSAdjust = false,
        IsAllowUseOrglDReplacement = false,
        AjdustorClass = typeof(SurfaceFittingAdjustor),
        Index = 5)]
    public class SurfaceFittingAdjustor : IAdjust
    {

        /// <summary>
        /// Handed to the inner split-station adjustor created in CalOneCycDatas.
        /// </summary>
        public bool IsLogDetail { get; set; }

        /// <summary>
        /// Raised by Log and relayed from the inner adjustor; GetZValue builds its residual table
        /// only when this event has a subscriber.
        /// </summary>
        public event Action<string, object> AdjustLogMsgEvent;

        public event QuariLor.ProgressChange OnProgressChanged;
        /// <summary>
        /// Overwritten on every CalOneCycDatas call, either with the arguments parsed from the
        /// input's extra arguments or, if parsing fails, with a default instance.
        /// </summary>
        public SurfaceFittingArgs SurfaceFittingArgs { get; set; }

#pragma warning disable CS1591
        public SurfaceFittingAdjustor()
        {

        }

#pragma warning restore CS1591
        /// <summary>
        /// 目前对成果具体数据进行后处理
        /// </summary>
        /// <param name="cycs">当前周期的平差结果</param>
        /// <returns></returns>
        public CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            // Returns success without touching the results.
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Each message is followed by a separate line-break message, so subscribers receive two
        /// invocations per call.
        /// </summary>
        private void Log(string log)
        {
            AdjustLogMsgEvent?.Invoke(log, this);
            AdjustLogMsgEvent?.Invoke("\r\n", this);
        }
        /// <summary>
        /// 计算测量数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var fittingArgsObj = SurfaceFittingArgs.GetArgs(input.ExtralArgs);
            SurfaceFittingArgs = fittingArgsObj.IsSuccess ? fittingArgsObj.Content : new SurfaceFittingArgs();


            // The inner adjustor runs with station recomputation forced on, and its log messages
            // are relayed through this class's own event.
            var autoSplitAdjustor = new AutoSplitStAdjustor() { IsLogDetail = IsLogDetail };
            autoSplitAdjustor.AdjustLogMsgEvent += (msg, sender) =>
            {
                AdjustLogMsgEvent?.Invoke(msg, sender);
            };
            //强制重算测站
            input.CalParam.ReCalStudyPoint = true;
            //拆分测站平差，计算实际已知点非测站的数据
            var result = autoSplitAdjustor.CalOneCycDatas(input);

            // A failed inner adjustment is returned unchanged, so no fitting is attempted.
            if (!result.IsSuccess)
            {
                return result;
            }

            Log(string.Empty);


            // currentCycs is the same list object as result.Content.Results, so history rows
            // appended later appear both here and in the returned result.
            var currentCycs = result.Content.Results;

            //先计算每个实际已知点的三维坐标
            foreach (var culRes in currentCycs)
            {
                // The adjusted coordinates are saved in the NoProjection fields before N and E are
                // overwritten with the initial point's values; Z is not overwritten at this step.
                culRes.N_NoProjection = culRes.N;
                culRes.E_NoProjection = culRes.E;
                culRes.Z_NoProjection = culRes.Z;


                var csp = input.Csps.FirstOrDefault(t => t.POINT_NAME == culRes.POINT_NAME);
                if (csp == null)
                    continue;

                //变形值都是相对起算基准的
                culRes.N = csp.N;
                culRes.E = csp.E;
                // Offsets from the initial point are stored in millimetres; for example, an
                // adjusted N of 100.0032 m against an initial N of 100.0000 m gives SpdN 3.2.
                culRes.SpdN = (culRes.N_NoProjection - csp.N) * 1000;
                culRes.SpdE = (culRes.E_NoProjection - csp.E) * 1000;
                culRes.SpdZ = (culRes.Z_NoProjection - csp.Z) * 1000;
                culRes.IsStation = csp.IsStation;
                culRes.IsControlPoint = csp.IsControlPoint;

                //可能存在项目中途添加的点，lastCoords不存在这一条数据的
                var lastCycCoord = input.LastAjustCoords.FirstOrDefault(t => t.POINT_NAME == culRes.POINT_NAME);
                // Points added after earlier cycles have no previous record, so they get no
                // per-cycle or accumulated change here.
                if (lastCycCoord == null)
                {
                    continue;
                }

                culRes.This_dN_NoProjection = (culRes.N_NoProjection - lastCycCoord.N_NoProjection) * 1000;
                culRes.This_dE_NoProjection = (culRes.E_NoProjection - lastCycCoord.E_NoProjection) * 1000;
                culRes.This_dZ_NoProjection = (culRes.Z_NoProjection - lastCycCoord.Z_NoProjection) * 1000;

                // The accumulated change is this cycle's change plus the previous accumulation;
                // for example, 1.5 mm now after 4.0 mm before gives 5.5 mm.
                culRes.Ac_dN_NoProjection = culRes.This_dN_NoProjection + lastCycCoord.Ac_dN_NoProjection;
                culRes.Ac_dE_NoProjection = culRes.This_dE_NoProjection + lastCycCoord.Ac_dE_NoProjection;
                culRes.Ac_dZ_NoProjection = culRes.This_dZ_NoProjection + lastCycCoord.Ac_dZ_NoProjection;

                // The projected change fields are copied from the unprojected ones only when the
                // previous record is a station; ordinary points get This_dZ and Ac_dZ from the
                // fitting loop below.
                if (lastCycCoord.IsStation)
                {
                    culRes.This_dN = culRes.This_dN_NoProjection;
                    culRes.This_dE = culRes.This_dE_NoProjection;
                    culRes.This_dZ = culRes.This_dZ_NoProjection;

                    culRes.Ac_dN = culRes.Ac_dN_NoProjection;
                    culRes.Ac_dE = culRes.Ac_dE_NoProjection;
                    culRes.Ac_dZ = culRes.Ac_dZ_NoProjection;
                }
            }

            //基准周期不计算变形，但要按此方法计算
            if (input.BaseCyc == input.Cyc)
            {
                // The base cycle returns right after CalBaseCyc, which skips change fitting, angle
                // changes and the history carry-forward.
                CalBaseCyc(input, currentCycs);
                return result;
            }

            // Pairs each current result with its previous-cycle record; the two lists built from
            // these pairs are the sample pools for the current and previous fits.
            var actualObsCycs = CycListExtend.GetActualObsPointBothTwoCyc(currentCycs, input.LastAjustCoords);

            var currentActualObsCycs = new List<CulCyc>(actualObsCycs.Select(t => t.Item1));
            var lastActualObsCycs = new List<TMOS_DAL.MODEL.Cyc>(actualObsCycs.Select(t => t.Item2));

            var lastArgs = SurfaceFittingArgs;
            var surfaceFitting = new BaseLQCurveSurfaceFitter(lastArgs);
            surfaceFitting.EffectiveRadius = SurfaceFittingArgs.EffectiveRadius;
            surfaceFitting.NearSamplePointCount = SurfaceFittingArgs.MinNearSamplePointCount;
            surfaceFitting.IsRmoveNoise = SurfaceFittingArgs.IsRmoveNoise;
            // ResidualThresHold is divided by 1000, the same factor this method uses between
            // metres and millimetres, so the fitter receives it on the metre scale of the
            // coordinates.
            surfaceFitting.ResidualThresHold = SurfaceFittingArgs.ResidualThresHold / 1000;


            //不存在梯度比的概念，它不许要收敛或者迭代。
            var progressDescriptor = new ProgressDescription("拟合高程");
            var progressCount = 1;
            foreach (var currentAndLastObsCycs in actualObsCycs)
            {
                // Progress is reported before the skip checks, so skipped points still advance the
                // count.
                OnProgressChanged?.Invoke(progressDescriptor.SetProperties(actualObsCycs.Count, progressCount++));
                var csp = input.Csps.FirstOrDefault(t => t.POINT_NAME == currentAndLastObsCycs.Item1.POINT_NAME);
                if (csp == null)
                    continue;

                // Control points and stations keep the changes produced by the adjustment and are
                // not fitted.
                if (currentAndLastObsCycs.Item1.IsControlPoint || currentAndLastObsCycs.Item1.IsStation)
                {
                    continue;
                }

                // Points whose own observed height change in millimetres exceeds the gross-error
                // threshold keep their unfitted values.
                if (Math.Abs(currentAndLastObsCycs.Item1.This_dZ_NoProjection) > SurfaceFittingArgs.DZGrossErrorThreshold)
                {
                    continue;
                }

                #region 拟合高程值
                var currentCyc = currentAndLastObsCycs.Item1;
                var lastCyc = currentAndLastObsCycs.Item2;

                // Neighbours are chosen separately from each cycle's pool, around the same initial
                // position.
                var actual2DSamples = GetNearestSamples(csp, currentActualObsCycs);
                var lastActual2DSamples = GetNearestSamples(csp, lastActualObsCycs);
                //约束跳站优化限差
                //增加高程的限差数值约束，抑制常规方法拟合高程所造成的跳站优化现象
                for (int i = 0; i < actual2DSamples.Count;)
                {
                    // The index advances only when a sample is kept, because Remove shifts the
                    // following items down. A current sample with no previous counterpart is
                    // dropped. A pair whose heights differ by more than the threshold is dropped
                    // from both lists, for example a 0.004 m difference, which gives 4 mm against
                    // a 3 mm limit.
                    var culSp = actual2DSamples[i];
                    var lastSp = lastActual2DSamples.FirstOrDefault(t => t.PointName == culSp.PointName);
                    if (lastSp == null)
                    {
                        actual2DSamples.Remove(culSp);
                        continue;
                    }
                    var cha = Math.Abs((culSp.Z - lastSp.Z) * 1000);
                    if (cha > SurfaceFittingArgs.DZGrossErrorThreshold)
                    {
                        actual2DSamples.Remove(culSp);
                        lastActual2DSamples.Remove(lastSp);
                    }
                    else
                        i++;
                }

                // Each cycle needs at least three samples for a fit, otherwise the point keeps its
                // unfitted values; the non-short-circuit operator evaluates both counts.
                if (actual2DSamples.Count < 3 | lastActual2DSamples.Count < 3)
                {
                    continue;
                }

                Log($"计算{currentCyc.POINT_NAME}第{currentCyc.CYC}周期");
                // The current cycle is fitted with the 柱面 method. The previous cycle is then
                // fitted with whatever method the current fit reports, with the current fit's
                // noise points forced out, so both heights come from the same kind of surface.
                surfaceFitting.LQSurfaceFitMethod = LQSurfaceFitMethod.柱面;
                var newZ = GetZValue(csp, surfaceFitting, actual2DSamples, out var noise, out var accZ);


                Log($"计算{lastCyc.POINT_NAME}第{lastCyc.CYC}周期");
                surfaceFitting.LQSurfaceFitMethod = newZ.Item2.LQSurfaceFitMethod;
                var lastZ = GetZValue(csp, surfaceFitting, lastActual2DSamples, out var lastNoise, out var lastAccZ, noise.Select(t => t.PointName).ToArray());
                // If the previous fit finds further noise, both cycles are refitted with the union
                // of both noise lists excluded, so the two surfaces are built from matching
                // samples.
                if (lastNoise.Count > 0)
                {
                    var specifyNoisePts = new List<string>(10);
                    specifyNoisePts.AddRange(noise.Select(t => t.PointName));
                    specifyNoisePts.AddRange(lastNoise.Select(t => t.PointName));
                    var newSNoisePts = specifyNoisePts.ToArray();

                    Log($"重算{currentCyc.POINT_NAME}第{currentCyc.CYC}周期");
                    surfaceFitting.LQSurfaceFitMethod = LQSurfaceFitMethod.柱面;
                    newZ = GetZValue(csp, surfaceFitting, actual2DSamples, out noise, out accZ, newSNoisePts);

                    Log($"重算{currentCyc.POINT_NAME}第{lastCyc.CYC}周期");
                    surfaceFitting.LQSurfaceFitMethod = newZ.Item2.LQSurfaceFitMethod;
                    lastZ = GetZValue(csp, surfaceFitting, lastActual2DSamples, out lastNoise, out lastAccZ, newSNoisePts);
                }

                double This_dZspd;
                // Both changes are in millimetres: one is the difference of the two fitted
                // heights, the other the difference of the two observed heights.
                var accdZCal = (newZ.Item1 - lastZ.Item1) * 1000;
                var accdZObs = (currentCyc.Z_NoProjection - lastCyc.Z_NoProjection) * 1000;

                // The change with the smaller magnitude is kept; for example, observed 3.2 mm and
                // fitted -1.5 mm gives -1.5 mm. AccZ takes that observed change when it wins,
                // otherwise the current fit's back-calculated residual.
                var initThis_dZ = Math.Abs(accdZObs) < Math.Abs(accdZCal) ? accdZObs : accdZCal;

                currentCyc.AccZ = Math.Abs(accdZObs) < Math.Abs(accdZCal) ? initThis_dZ : accZ;
                currentCyc.This_dZ = initThis_dZ;
                // The new height is the previous height plus the chosen change converted back to
                // metres, and the accumulated change continues from the previous Ac_dZ.
                currentCyc.Z = lastCyc.Z + currentCyc.This_dZ / 1000;
                currentCyc.Ac_dZ = currentCyc.This_dZ + lastCyc.Ac_dZ;

                var days = (currentCyc.Time - lastCyc.Time).TotalDays;
                // Intervals under one day count as one day, so a 6-hour gap with a 2 mm change
                // gives 2 mm per day rather than 8.
                if (days < 1)
                {
                    days = 1;
                }
                This_dZspd = currentCyc.This_dZ / days;
                currentCyc.This_dZspd = This_dZspd;

                Log($"dZ拟合值：{accdZCal.ToString("F2")} mm  ");
                Log($"dZ测量值：{accdZObs.ToString("F2")} mm  ");
                Log($"dZ本次量：{currentCyc.This_dZ.ToString("F2")} mm  ");

                Log(string.Empty);
                #endregion

            }
            // A final report marks progress as complete even when points were skipped or there
            // were none.
            OnProgressChanged?.Invoke(progressDescriptor.SetProperties(actualObsCycs.Count, actualObsCycs.Count));

            #region 角度
            foreach (var thisCyc in currentCycs)
            {
                var lstCyc = input.LastAjustCoords.FirstOrDefault(t => t.POINT_NAME == thisCyc.POINT_NAME);
                if (lstCyc == null)
                    continue;

                // The horizontal angle change comes from GetdHar, while the vertical angle change
                // is a plain difference. Both are multiplied by 3600 and the slope distance change
                // by 1000, and all three are rounded to two decimals.
                var dHar = AngCoordCaculater.GetdHar(lstCyc.dAvgHar, thisCyc.dAvgHar);

                thisCyc.This_dAvgHar = Math.Round(dHar * 3600, 2);
                thisCyc.This_dAvgVar = Math.Round((thisCyc.dAvgVar - lstCyc.dAvgVar) * 3600, 2);
                thisCyc.This_dAvgSd = Math.Round((thisCyc.dAvgSD - lstCyc.dAvgSD) * 1000, 2);


                thisCyc.Ac_dAvgHar = thisCyc.This_dAvgHar + lstCyc.Ac_dAvgHar;
                thisCyc.Ac_dAvgVar = thisCyc.This_dAvgVar + lstCyc.Ac_dAvgVar;
                thisCyc.Ac_dAvgSd = thisCyc.This_dAvgSd + lstCyc.Ac_dAvgSd;

                // When the previous record is a carried-forward history row, the height and
                // accumulated change are taken from it and this cycle's height change is set to
                // zero.
                if (lstCyc.IsHistoryData)
                {
                    thisCyc.Ac_dZ = lstCyc.Ac_dZ;
                    thisCyc.Z = lstCyc.Z;
                    thisCyc.This_dZ = 0;
                }
            }
            #endregion

            //这里需要,将最近的历史数据带进来，这样在画图中就可以直接用这一周期的变形了
            foreach (var lstCyc in input.LastAjustCoords)
            {
                // Previous-cycle points missing from this cycle are copied with the current cycle
                // number and flagged as history, so the result still covers every point of the
                // previous cycle.
                if (currentCycs.FirstOrDefault(t => t.POINT_NAME == lstCyc.POINT_NAME) != null)
                {
                    continue;
                }

                var newLstCyc = new CulCyc(lstCyc);
                newLstCyc.CYC = input.Cyc;
                newLstCyc.IsHistoryData = true;
                result.Content.Results.Add(newLstCyc);
            }

            return result;
        }


        /// <summary>
        /// 基准周期也要进行基本平差及变形计算
        /// </summary>
        /// <param name="input"></param>
        /// <param name="currentCycs"></param>
        private void CalBaseCyc(AdjustInput input, List<CulCyc> currentCycs)
        {
            // Configures the fitter the same way as CalOneCycDatas does, then fits each eligible
            // point's height from neighbours within the same cycle.
            var iniArgs = SurfaceFittingArgs;
            var surfaceFitting = new BaseLQCurveSurfaceFitter(iniArgs);
            surfaceFitting.EffectiveRadius = SurfaceFittingArgs.EffectiveRadius;
            surfaceFitting.NearSamplePointCount = SurfaceFittingArgs.MinNearSamplePointCount;
            surfaceFitting.IsRmoveNoise = SurfaceFittingArgs.IsRmoveNoise;
            surfaceFitting.ResidualThresHold = SurfaceFittingArgs.ResidualThresHold / 1000;
            //不存在梯度比的概念，它不许要收敛或者迭代。
            var progressDescriptor = new ProgressDescription("拟合高程");
            var progressCount = 1;
            foreach (var currentAndLastObsCycs in currentCycs)
            {
                OnProgressChanged?.Invoke(progressDescriptor.SetProperties(currentCycs.Count, progressCount++));
                var csp = input.Csps.FirstOrDefault(t => t.POINT_NAME == currentAndLastObsCycs.POINT_NAME);
                if (csp == null)
                    continue;

                if (currentAndLastObsCycs.IsControlPoint || currentAndLastObsCycs.IsStation)
                {
                    continue;
                }

                // With no previous cycle, the gross-error check uses SpdZ instead, which is the
                // millimetre offset of the adjusted height from the initial point's height.
                if (Math.Abs(currentAndLastObsCycs.SpdZ) > SurfaceFittingArgs.DZGrossErrorThreshold)
                {
                    continue;
                }

                #region 拟合高程值

                Log("拟合" + currentAndLastObsCycs.POINT_NAME + "处高程");

                var currentNearSamples = GetNearestSamples(csp, currentCycs);
                var iniZ = GetZValue(csp, surfaceFitting, currentNearSamples, out var noise, out var accZ);
                // Z becomes the fitted height, and AccZ becomes the fit residual in millimetres.
                currentAndLastObsCycs.Z = iniZ.Item1;
                currentAndLastObsCycs.AccZ = accZ;
                // Accumulated changes are copied from an inherited record with the same point name
                // when one exists; otherwise the accumulations are left as they are.
                var originCurCyc = input.InheritedAcVariation.FirstOrDefault(t => t.POINT_NAME == currentAndLastObsCycs.POINT_NAME);
                if (originCurCyc != null)
                {
                    currentAndLastObsCycs.Ac_dN = originCurCyc.Ac_dN;
                    currentAndLastObsCycs.Ac_dE = originCurCyc.Ac_dE;
                    currentAndLastObsCycs.Ac_dZ = originCurCyc.Ac_dZ;

                    currentAndLastObsCycs.Ac_dN_NoProjection = originCurCyc.Ac_dN_NoProjection;
                    currentAndLastObsCycs.Ac_dE_NoProjection = originCurCyc.Ac_dE_NoProjection;
                    currentAndLastObsCycs.Ac_dZ_NoProjection = originCurCyc.Ac_dZ_NoProjection;
                }

                #endregion

            }
        }

        /// <summary>
        /// Returns the fitted height at the initial point's position together with the surface
        /// parameters, and reports the fitter's noise samples and the target's back-calculated
        /// residual in millimetres. All samples are shifted by their centroid before fitting, and
        /// every height is shifted back by the centroid height before it is returned or logged.
        /// </summary>
        private (double, ISurfaceParmeter) GetZValue(TMOS_DAL.MODEL.IAdjIniPoint csp
            , BaseLQCurveSurfaceFitter lqFittor
            , List<PCoordinate> acturalCoordSamples
            , out List<PCoordinate> noise
            , out double residualZ
            , params string[] specifyNoisePts)
        {
            //坐标相对归化是为了使得整个算法可以更加容易迭代收敛
            var N = acturalCoordSamples.Average(t => t.N);
            var E = acturalCoordSamples.Average(t => t.E);
            var Z = acturalCoordSamples.Average(t => t.Z);

            PCoordinate targetSample = null;
            PCoordinate obsTargetSample = null;
            List<PCoordinate> numericalCoordSamples = new List<PCoordinate>();
            List<PCoordinate> specifyNoisePoints = new List<PCoordinate>();
            foreach (var sample in acturalCoordSamples)
            {
                var pTargetSample = new PCoordinate()
                {
                    PointName = sample.PointName,
                    N = sample.N - N,
                    E = sample.E - E,
                    Z = sample.Z - Z
                };
                // Samples named in specifyNoisePts are kept out of the fit but are still shifted,
                // so they appear in the log table. When no names are passed, the params array is
                // empty and every sample is fitted.
                if (!specifyNoisePts.Contains(sample.PointName))
                {
                    numericalCoordSamples.Add(pTargetSample);
                }
                else
                {
                    specifyNoisePoints.Add(pTargetSample);
                }


                // The target sample is found by name and stays in the fit set unless its name is
                // listed as noise.
                if (sample.PointName == csp.POINT_NAME)
                {
                    targetSample = pTargetSample;
                    obsTargetSample = sample;
                }
            }

            //拟合高程
            var surfaceResult = lqFittor.GetSurfaceParmeter(numericalCoordSamples, out noise, targetSample);
            // On a failed fit the target sample's own absolute height is returned, and the
            // residual is zero; targetSample is null if csp is not among the
            // samples.
            if (!surfaceResult.IsSuccess)
            {
                residualZ = 0;
                return (targetSample.Z + Z, surfaceResult.Content);
            }
            var surfacePargent = surfaceResult.Content;


            //以样本点回代逆算值作为起算点值
            var newZ = surfacePargent.GetZValue(csp.E - E, csp.N - N, csp.Z - Z) + Z;

            // newZ evaluates the surface at the initial point's shifted position, while backZ
            // evaluates it at the target sample's own position. The residual is backZ minus the
            // observed height, so 12.3456 m against 12.3441 m gives 1.5 mm.
            var backZ = surfacePargent.GetZValue(targetSample.E, targetSample.N, targetSample.Z) + Z;
            //返回计拟合残差
            residualZ = (backZ - obsTargetSample.Z) * 1000;

            // The table lists fitted and forced-out samples with their heights restored. The
            // distance column uses GetHD from the initial point to the shifted-back sample
            // position, and the noise column is true for points the fitter flagged or that were
            // forced out.
            if (AdjustLogMsgEvent != null)
            {
                Log("模型：" + surfacePargent.Description);
                Log($"拟合值：{newZ.ToString("F4")}m");

                var noisePts = new List<PCoordinate>(numericalCoordSamples.Count + specifyNoisePoints.Count);
                noisePts.AddRange(numericalCoordSamples);
                noisePts.AddRange(specifyNoisePoints);

                var table = new ConsoleTable(noisePts.Count, 6);
                table.SetColumns("样本点", "距离拟合点(m)", "Z测量值", "Z回代值", "残差(mm)", "是否噪点");
                foreach (var noisePt in noisePts)
                {
                    var obsZ = noisePt.Z + Z;

                    var caculatedZ = surfacePargent.GetZValue(noisePt.E, noisePt.N, noisePt.Z) + Z;

                    var residual = (caculatedZ - obsZ) * 1000;

                    table.AddRow(noisePt.PointName
                                , AngCoordCaculater.GetHD(csp.N, csp.E, noisePt.N + N, noisePt.E + E).ToString("F2")
                                , obsZ.ToString("F4")
                                , caculatedZ.ToString("F4")
                                , residual.ToString("F2")
                                , (noise.Contains(noisePt) || specifyNoisePoints.Contains(noisePt)).ToString());
                }
                Log(table.ToString());
            }

            return (newZ, surfaceResult.Content);
        }

        private List<PCoordinate> GetNearestSamples<T>(TMOS_DAL.MODEL.IAdjIniPoint csp, IEnumerable<T> culCycs)
           where T : TMOS_DAL.MODEL.Cyc
        {
            // Collects every point within EffectiveRadius in plan, then tops up with the nearest
            // remaining points until MinNearSamplePointCount is reached.
            var nears = new List<T>(SurfaceFittingArgs.MinNearSamplePointCount * 2);
            foreach (var sp in culCycs)
            {
                var dE = sp.E - csp.E;
                var dN = sp.N - csp.N;
                var dD = Math.Sqrt(dE * dE + dN * dN);

                if (dD > SurfaceFittingArgs.EffectiveRadius)
                {
                    continue;
                }

                // The name lookup returns the first record with that name; for a list with unique
                // names, that record is the item itself.
                var curSp = culCycs.FirstOrDefault(t => t.POINT_NAME == sp.POINT_NAME);
                if (curSp == null)
                {
                    continue;
                }

                nears.Add(curSp);
            }

            //注：总是取最近的样本点作为插值样本点
            foreach (var sp in culCycs.OrderBy(t =>
            {
                var dE = t.E - csp.E;
                var dN = t.N - csp.N;
                return Math.Sqrt(dE * dE + dN * dN);
            }))
            {
                // Points are added in order of plan distance, skipping ones already taken. For
                // example, with a 50 m radius, a minimum of 5 and three points inside the radius,
                // the two nearest outside are added; with eight points inside, all eight are kept.
                if (nears.Count >= SurfaceFittingArgs.MinNearSamplePointCount)
                {
                    break;
                }


                var curSp = culCycs.FirstOrDefault(t => t.POINT_NAME == sp.POINT_NAME);
                if (curSp == null)
                {
                    continue;
                }
                if (!nears.Contains(curSp))
                {
                    nears.Add(curSp);
                }
            }

            // Samples carry the unprojected coordinates from GetNoProjectCoord, tagged with the
            // point name used to match samples across cycles and against noise lists.
            return nears.Select(t => new PCoordinate(t.GetNoProjectCoord()) { PointName = t.POINT_NAME }).ToList();
        }

        /// <summary>
        /// A coordinate tagged with its point name, so samples from two cycles and the noise lists
        /// can be matched by name.
        /// </summary>
        class PCoordinate : Coordinate
        {
            public PCoordinate(ICoordinate coordinate) : base(coordinate)
            {
            }

            public PCoordinate()
            {
            }

            public string PointName { get; set; }
        }
    }
}

/*
 * Computes single-station solutions and prepares observations for the traverse adjustment.
 * Resection fixes a station from sights to known points: with exactly two observations it solves
 * directly through CountST, otherwise it runs NEZInDirectAdjust on a one-station package, and both
 * paths then call InverseNEZ. InitialHarHdDatas calls GetBasicHVD to turn raw readings into
 * HarData, HDData and VDData, each carrying a 3x3 covariance and weight matrix, and then adds
 * per-observation and centering corrections. setPowerMartrix copies those weights into the global
 * weight matrix at each observation's Index. The BaseApproximateValue objects are shared and
 * changed in place; for example, the two-point resection writes the solved station coordinates
 * into the caller's list.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线平差计算器
    /// </summary>
    public sealed partial class BaseAdjustor
    {
        /// <summary>
        /// 对单个测站进行平差计算
        /// </summary>
        /// <param name="oneCycData">单测站的数据</param>
        /// <param name="adjResults">网中总体平差计算成果，获取该测站的已知控制点坐标</param>
        /// <param name="stationName">测站名</param>
        private TotalAdjResultPackage AdjustOneSt(OneCycDataPackage oneCycData, List<BaseAdjResult> adjResults, string stationName)
        {
            // All later steps read and change oneCopy, the package CloneSt returns for
            // stationName.
            OneCycDataPackage oneCopy = oneCycData.CloneSt(stationName);
            //获取当前测站包含的已知控制点个数
            int knownControlPointsNum = oneCopy.CycApproValues.Count(t => t.IsControlPoint == true);
            //如果已知点个数小于2，则将数据包内未分配已知点设置成已知点，并获取已知点坐标
            if (knownControlPointsNum < 2)
            {
                // Each approximate value whose POINT_NAME appears in adjResults takes the first
                // matching result's N, E and Z and becomes a control point. Points missing from
                // adjResults stay unknown, and the station is fixed too if it has a result.
                foreach (var item in oneCopy.CycApproValues)
                {
                    var sourcePoint = adjResults.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                    if (sourcePoint != null)
                    {
                        item.N = sourcePoint.N;
                        item.E = sourcePoint.E;
                        item.Z = sourcePoint.Z;
                        item.IsControlPoint = true;
                    }
                }
            }
            // The same adjustment call, with false as the second argument, that Resection uses for
            // any count other than two.
            return NEZInDirectAdjust(oneCopy, false);
        }
        /// <summary>
        /// 后方交会测试
        /// </summary>
        static public void ResectionTest()
        {
            // Two sights from st1 to p1 and p2, whose N, E and Z are known. Angles are parsed from
            // text by FormatHelper.ParseAngleToDegree, and AdjustAngle repeats the horizontal
            // reading.
            List<BaseAdjData> datas = new List<BaseAdjData>(){
                new BaseAdjData (){ N =   -25.4693 , E =   -31.8094      ,Z = 0.7603,POINT_NAME ="p1",   dAvgHar = FormatHelper.ParseAngleToDegree("231.18584"),dAvgVar = FormatHelper.ParseAngleToDegree("88.55518"),  dAvgSD = 40.7566, AdjustAngle = FormatHelper.ParseAngleToDegree("231.18584"),  IsControlPoint = true,StationName ="st1"},
                new BaseAdjData (){ N =   15.8354  , E =   -36.882       ,Z = 0.3844,POINT_NAME ="p2",    dAvgHar = FormatHelper.ParseAngleToDegree("293.14109"),dAvgVar = FormatHelper.ParseAngleToDegree("89.27047"),  dAvgSD = 40.1396, AdjustAngle = FormatHelper.ParseAngleToDegree("293.14109"),  IsControlPoint = true,StationName ="st1"}
            };
            BaseAdjData d1 =datas[0];
            BaseAdjData d2 =  datas[1];
            // A second setup is built from d1 and d2 through the BaseAdjData constructor, with new
            // readings set on top.
            List<IAdjData> datas2 = new List<IAdjData>()
            {
                new BaseAdjData(d1){ dAvgHar = FormatHelper.ParseAngleToDegree("5.17223"),dAvgVar =FormatHelper.ParseAngleToDegree("88.3400"), dAvgSD =27.0346, AdjustAngle = FormatHelper.ParseAngleToDegree("5.17223"),  IsControlPoint = true},
                new BaseAdjData(d2){ dAvgHar = FormatHelper.ParseAngleToDegree("263.08138"),dAvgVar =FormatHelper.ParseAngleToDegree("89.20596"),  dAvgSD =26.4656, AdjustAngle = FormatHelper.ParseAngleToDegree("263.08138"),  IsControlPoint = true}
            };

            // Each set is solved on its own; the dashed line separates the two console outputs.
            TestResection(new List<IAdjData>(datas));
            Console.WriteLine("----------------------------------------------------------------");
            TestResection(datas2);
        }

        private static void TestResection(List<IAdjData> adjDatas)
        {
            // The station starts without coordinates and gets them only if CountST succeeds.
            BaseApproximateValue st = new BaseApproximateValue() { POINT_NAME = "st1", IsStation = true };

            foreach (var item in adjDatas)
            {
                // AvgHD and AvgVD are filled in place from the slope distance and vertical angle,
                // so the adjDatas items themselves are changed.
                item.AvgHD = AngCoordCaculater.GetHD(item.dAvgSD, item.dAvgVar);
                item.AvgVD = AngCoordCaculater.GetVD(item.dAvgSD, item.dAvgVar);
            }

            List<BaseApproximateValue> msps = new List<BaseApproximateValue>();
            // Only the first two observations become target approximate values; the as-cast yields
            // null for an item that is not a BaseAdjData.
            msps.Add(new BaseApproximateValue(adjDatas[0] as BaseAdjData));
            msps.Add(new BaseApproximateValue(adjDatas[1] as BaseAdjData));
            msps.Add(st);
            // ReCalStudyPoint is off and IsLogDetail is on; the handler below prints each log
            // message the adjustor raises.
            BaseAdjustor adjustor = new BaseAdjustor(new BaseCalParam() { ReCalStudyPoint = false }) { IsLogDetail = true };

            adjustor.AdjustLogMsgEvent += (msg, s) =>
            {
                Console.Write(msg);
            };
            // The two-point CountST gives the station's starting coordinates, using a fresh
            // BaseStInfo and a zero station height.
            CommonExecuteResult<Coordinate> stNdasda = CountST(new List<KeyValuePair<BaseApproximateValue, IAdjData>>() {
                                                                                    new KeyValuePair<BaseApproximateValue,IAdjData>( msps[0],adjDatas[0]),
                                                                                    new KeyValuePair<BaseApproximateValue,IAdjData>( msps[1],adjDatas[1]),
                                                                                         }, new BaseStInfo(), 0d);

            if (stNdasda.IsSuccess)
            {
                st.N = stNdasda.Content.N;
                st.E = stNdasda.Content.E;
                st.Z = stNdasda.Content.Z;
                // With two observations, Resection takes the two-point path and solves again from
                // the pairs. The StInstrPrecision passed here is not used on that path.
                adjustor.Resection(adjDatas, msps, new StInstrPrecision());

                Console.WriteLine("残差：");
                // The station entry is skipped. Each target's Inversed values are printed after
                // Resection has run.
                foreach (var item in msps)
                {
                    if (item.IsStation)
                        continue;
                    Console.WriteLine(item.POINT_NAME);
                    Console.WriteLine(string.Format("dN：{0}",item.InversedN));
                    Console.WriteLine(string.Format("dE：{0}",item.InversedE));
                    Console.WriteLine(string.Format("dZ：{0}",item.InversedZ));
                    Console.WriteLine();
                }
            }
            else
            {
                // On failure no adjustment runs, and only the error message is printed.
                Console.Write(stNdasda.ErrorMessage);
            }
        }
        /// <summary>
        /// 后方交会
        /// </summary>
        /// <param name="OrglDatas">只包含测站和已知点之间的数据</param>
        public SimpleResectionResult Resection(List<IAdjData> OrglDatas, List<BaseApproximateValue> AppValues,StInstrPrecision precision)
        {
            AdjustLogMsgBroadCast("后方交会计算测站坐标");
            // Exactly two observations take the direct solution in resection, which ignores
            // precision. Any other count goes through the general indirect adjustment.
            if (OrglDatas.Count == 2)
            {
                return resection(OrglDatas, AppValues);
            }
            else
            {
                SimpleResectionResult result = new SimpleResectionResult();

                TotalAdjResultPackage oneStResult;
                // The one-station package holds all observations, all approximate values and the
                // single station precision.
                OneCycDataPackage oneStPackage=new OneCycDataPackage();
                oneStPackage.CycDatas.AddRange(OrglDatas);
                oneStPackage.CycApproValues.AddRange(AppValues);
                oneStPackage.StPrecisions.Add(precision);
                oneStResult = NEZInDirectAdjust(oneStPackage, false);
                // On failure, IsSuccess keeps the result's default value and only InnerException
                // is copied over.
                if (!oneStResult.IsSuccess)
                {
                    AdjustLogMsgBroadCast(oneStResult.ErrorMessage);
                    result.InnerException = oneStResult.InnerException;
                    return result;
                }
                else
                {
                    // The station is taken to be the first adjusted point that is not a control
                    // point. AppValues therefore needs its known points flagged IsControlPoint and
                    // the station left unflagged.
                    var stRresult = oneStResult.AdjResults.Find(p => p.IsControlPoint == false);
                    result.St = stRresult;
                    // HarPar is the StZos entry keyed by the station's name.
                    result.HarPar = oneStResult.StZos[stRresult.POINT_NAME];
                    if (oneStResult.Dxx != null)
                    {
                        // The N, E, Z covariance takes the upper-left 2x2 block of Dxx, which
                        // assumes the station's N and E are the first unknowns. The N–Z and E–Z
                        // cross terms stay zero.
                        Matrix<double> dxyzMatrix = Matrix<double>.Build.Sparse(3, 3);
                        dxyzMatrix[0, 0] = oneStResult.Dxx[0, 0];
                        dxyzMatrix[0, 1] = oneStResult.Dxx[0, 1];
                        dxyzMatrix[1, 0] = oneStResult.Dxx[1, 0];
                        dxyzMatrix[1, 1] = oneStResult.Dxx[1, 1];
                        // With NezCombAdj off, the height variance comes from the separate
                        // Dzz[0,0]; with it on, Z is the third unknown of Dxx.
                        if (!CalParam.NezCombAdj)
                            dxyzMatrix[2, 2] = oneStResult.Dzz[0, 0];
                        else
                            dxyzMatrix[2, 2] = oneStResult.Dxx[2, 2];
                        result.Dxyz = dxyzMatrix;
                    }
                    // Residuals are computed against the AppValues entry flagged IsStation,
                    // passing HarPar along.
                    InverseNEZ(AppValues, OrglDatas.ToList(), AppValues.Find(s => s.IsStation == true), result.HarPar);
                    AdjustLogMsgBroadCast(String.Format("后方交会计算结果： 测站{0} N：{1:F4} E：{2:F4} Z：{3:F4}", stRresult.POINT_NAME, stRresult.N, stRresult.E, stRresult.Z));
                    result.IsSuccess = true;

                    return result;
                }
            }
        }
        private SimpleResectionResult resection(List<IAdjData> orglDatas, List<BaseApproximateValue> AppValues)
        {

            // Each observation is paired, in observation order, with the approximate value of the
            // same POINT_NAME; a name missing from AppValues pairs with null.
            List<KeyValuePair<BaseApproximateValue, IAdjData>> appDatas = new List<KeyValuePair<BaseApproximateValue, IAdjData>>(2);
            foreach (var item in orglDatas)
            {
                appDatas.Add(new KeyValuePair<BaseApproximateValue, IAdjData>(AppValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME), item));
            }
            var sstIAD = AppValues.FirstOrDefault(t => t.IsStation == true);
            // CountST gets no BaseStInfo here, plus the station height of the IsStation entry.
            // AppValues must hold such an entry, or sstIAD is null.
            CommonExecuteResult<Coordinate> stNdasda = CountST(appDatas, null, sstIAD.StationHeight);

            if (!stNdasda.IsSuccess)
            {
                return new SimpleResectionResult() { InnerException = stNdasda.InnerException, IsSuccess = false };
            }
            else
            {
                // The solved coordinates go into the shared station entry, so the caller's
                // AppValues list sees them.
                sstIAD.N = stNdasda.Content.N;
                sstIAD.E = stNdasda.Content.E;
                sstIAD.Z = stNdasda.Content.Z;
                List<HarData> hars = new List<HarData>();
                // One HarData is built per known target, pairing its approximate value with the
                // positioned station and carrying the observation's horizontal readings. Each
                // non-station entry needs an observation with the same POINT_NAME.
                foreach (var item in AppValues)
                {
                    if (item.IsStation)
                        continue;
                    var data = orglDatas.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                    hars.Add(new HarData(item, sstIAD) { AdjustAngle = data.AdjustAngle, dAvgHar = data.dAvgHar, dAvgZeroAng = data.dAvgZeroAng });
                }
                // UpdateApproximate is called only after sstIAD holds the solved coordinates.
                hars.ForEach(t => t.UpdateApproximate());
                // GetAvgZo reduces the directions to a single value, which is returned as HarPar.
                double avgZo = GetAvgZo(hars, 1);

                // InverseNEZ receives a new approximate value built from the CountST coordinate,
                // not the sstIAD entry.
                InverseNEZ(AppValues, orglDatas.ToList(), new BaseApproximateValue(stNdasda.Content), avgZo);
                AdjustLogMsgBroadCast(String.Format("后方交会计算结果： 测站{0} N：{1:F4} E：{2:F4} Z：{3:F4}", sstIAD.POINT_NAME, sstIAD.N, sstIAD.E, sstIAD.Z));
                // The two-point result has no Dxyz; only St, HarPar and IsSuccess are set.
                return new SimpleResectionResult()
                {
                    St = new BaseAdjResult() { N = sstIAD.N, E = sstIAD.E, Z = sstIAD.Z, POINT_NAME = sstIAD.POINT_NAME, IsStation = true },
                    HarPar = avgZo,
                    IsSuccess = true
                };
            }
        }
        /// <summary>
        /// Builds the three observation lists, then applies corrections in two passes. Both passes
        /// match observations by station and target name and use only the first matching
        /// observation. Corrections with no matching observation, for example one dropped by an
        /// exclusion list, are passed over without error.
        /// </summary>
        public void InitialHarHdDatas(List<IAdjData> datas,
                                     List<StInstrPrecision> stInstrPrecisions,
                                     List<BaseApproximateValue> msps,
                                     List<BaseHdVdHarCorrection> corrections,
                                     List<BaseCenteringCorr> centeringCorrs,
                                     List<ExcludeData> harExeclude,
                                     List<ExcludeData> hdExeclude,
                                     out List<HDData> hdDatas,
                                     out List<HarData> harDatas,
                                     out List<VDData> vdDatas)
        {
            GetBasicHVD(datas,
               stInstrPrecisions,
                 msps,
                  harExeclude,
                  hdExeclude,
                 out hdDatas,
                 out harDatas,
                  out vdDatas);
            #region 进行改正数加入
            // tempCorrs records the pairs already handled, so duplicates are ignored: two
            // corrections for st1→p1 apply only the first. Each correction adds to the matching
            // direction, distance and vertical difference in place.
            var tempCorrs = new List<BaseHdVdHarCorrection>();
            foreach (var item in corrections)
            {
                if (tempCorrs.FirstOrDefault(t => t.StationName == item.StationName && t.POINT_NAME == item.POINT_NAME) != null)
                    continue;
                tempCorrs.Add(item);
                #region 方向添加
                foreach (var har in harDatas)
                {
                    if (har.StationName == item.StationName && har.TargetName == item.POINT_NAME)
                    {
                        har.OrglAppendValue(item.HarAppend);
                        break;
                    }
                }

                #endregion

                #region 边长添加
                foreach (var hd in hdDatas)
                {
                    if (hd.StationName == item.StationName && hd.TargetName == item.POINT_NAME)
                    {
                        hd.OrglAppendValue(item.HdAppend);
                        break;
                    }
                }
                #endregion
                #region 边长中垂距添加
                foreach (var vd in vdDatas)
                {
                    if (vd.StationName == item.StationName && vd.TargetName == item.POINT_NAME)
                    {
                        vd.OrglAppendValue(item.VDAppend);
                        break;
                    }
                }
                #endregion
            }
            #endregion
            #region 进行归心改正数加入
            // Centering corrections never change existing observations. Each one clones the
            // matching observation, points the clone at ToTarget and adds the correction to the
            // clone. Clones are held here and appended after the loop, so later corrections search
            // only originals and never clone a clone.
            var tempHds = new List<HDData>(datas.Count);
            var tempHars = new List<HarData>(datas.Count);
            var tempVds = new List<VDData>(datas.Count);
            foreach (var cc in centeringCorrs)
            {
                // A centering correction whose ToTarget is not among the approximate values is
                // skipped.
                var msp = msps.FirstOrDefault(t => t.POINT_NAME == cc.ToTarget);
                if (msp == null)
                    continue;
                // A horizontal correction clones both the direction and the distance, while a
                // vertical one clones only the vertical difference; one correction can do both.
                if (cc.IsHorCorr)
                {
                    foreach (var har in harDatas)
                    {
                        if (har.StationName == cc.StationName && har.TargetName == cc.POINT_NAME)
                        {
                            var newHar = har.Clone();
                            newHar.Target = msp;
                            newHar.OrglAppendValue(cc.HarAppend);
                            tempHars.Add(newHar);
                            break;
                        }
                    }
                    foreach (var hd in hdDatas)
                    {
                        if (hd.StationName == cc.StationName && hd.TargetName == cc.POINT_NAME)
                        {
                            var newHd = hd.Clone();
                            newHd.Target = msp;
                            newHd.OrglAppendValue(cc.HdAppend);
                            tempHds.Add(newHd);
                            break;
                        }
                    }
                }
                if (cc.IsVerCorr)
                {
                    foreach (var vd in vdDatas)
                    {
                        if (vd.StationName == cc.StationName && vd.TargetName == cc.POINT_NAME)
                        {
                            var newVd = vd.Clone();
                            newVd.Target = msp;
                            newVd.OrglAppendValue(cc.VDAppend);
                            tempVds.Add(newVd);
                            break;
                        }
                    }
                }
            }
            #endregion
            // The clones go to the end of each list, after the originals they came from.
            hdDatas.AddRange(tempHds);
            vdDatas.AddRange(tempVds);
            harDatas.AddRange(tempHars);
        }

        /// <summary>
        /// Returns the distinct selected strings in order of first appearance: st2, st1, st2, st3
        /// gives st2, st1, st3. Empty input gives an empty list, and a null selection is kept once
        /// like any other value.
        /// </summary>
        public static List<string> SelectDistinct<T>(IEnumerable<T> list, Func<T, string> selector)
        {
            List<string> result = new List<string>(10);
            foreach (var item in list)
            {
                var sel = selector.Invoke(item);
                if (!result.Contains(sel))
                    result.Add(sel);
            }
            return result;
        }
        /// <summary>
        /// For each usable observation, creates one vertical difference, at most one direction and
        /// at most one distance. All three share the same covariance Dhdvdhar and weight P, whose
        /// diagonal order is distance, vertical, direction. Stations are handled in the order they
        /// first appear, and an observation whose target or station is missing from msps yields
        /// nothing.
        /// </summary>
        private void GetBasicHVD(List<IAdjData> datas,
                                 List<StInstrPrecision> stInstrPrecisions,
                                 List<BaseApproximateValue> msps,
                                 List<ExcludeData> harExeclude,
                                 List<ExcludeData> hdExeclude,
                                 out List<HDData> hdDatas,
                                 out List<HarData> harDatas,
                                 out List<VDData> vdDatas)
        {
            hdDatas = new List<HDData>(datas.Count);
            harDatas = new List<HarData>(datas.Count);
            vdDatas = new List<VDData>(datas.Count);
            var sts = SelectDistinct(datas, t => t.StationName);
            foreach (var stGroup in datas.GroupBy(t => t.StationName).OrderBy(t => sts.IndexOf(t.Key)))
            {
                foreach (var item in stGroup)
                {
                    // A station without a precision entry uses a default InstrumentPrecision; if a
                    // station has several entries, the first one is used.
                    InstrumentPrecision pn = new InstrumentPrecision();
                    if (stInstrPrecisions.Exists(s => s.StationName == item.StationName))
                    {
                        pn = stInstrPrecisions.FirstOrDefault(s => s.StationName == item.StationName).Precision;
                    }
                    var target = msps.FirstOrDefault(p => p.POINT_NAME == item.POINT_NAME);
                    if (target == null)
                        continue;
                    var station = msps.FirstOrDefault(p => p.POINT_NAME == item.StationName);
                    if (station == null)
                        continue;
                    Matrix<double> dHdVdHar;
                    Matrix<double> P;
                    double hdAcc, varAcc, harMsAcc;
                    switch (CalParam.SetWeightMethod)
                    {
                        // Independent accuracies: distance and vertical both get the squared
                        // accuracy from GetSdAcc, using the slope distance and the fixed and
                        // proportional distance errors. The direction gets InstruHarAcc squared,
                        // and P is the diagonal of reciprocals with no cross terms.
                        case SetWeightMethod.AccuracyIndepend:
                            dHdVdHar = Matrix<double>.Build.Sparse(3, 3);
                            var sdACC = GetSdAcc(item.dAvgSD, pn.InstruFixSdError, pn.InstruProSdError);
                            dHdVdHar[0, 0] = sdACC * sdACC;
                            dHdVdHar[1, 1] = sdACC * sdACC;
                            dHdVdHar[2, 2] = pn.InstruHarAcc * pn.InstruHarAcc;
                            P = Matrix<double>.Build.Dense(3, 3);
                            P[0, 0] = 1 / dHdVdHar[0, 0];
                            P[1, 1] = 1 / dHdVdHar[1, 1];
                            P[2, 2] = 1 / dHdVdHar[2, 2];
                            break;
                        // Equal weights: unit covariance and identity weight, so every observation
                        // counts the same.
                        case SetWeightMethod.EqualRights:
                            dHdVdHar = Matrix<double>.Build.Sparse(3, 3);
                            dHdVdHar[0, 0] = 1;
                            dHdVdHar[1, 1] = 1;
                            dHdVdHar[2, 2] = 1;

                            P = Matrix<double>.Build.DenseIdentity(3, 3);
                            break;
                        default:
                            // Any other method builds a full covariance from the readings and
                            // ChCount and then inverts it, so P can hold cross terms that
                            // setPowerMartrix later copies.
                            var therPn = pn;
                            // With UseInstrmentAcc, a precision built from the observation's own
                            // SdAcc, HarAcc and VarAcc replaces pn. InstruProSdError is not set in
                            // that object.
                            if (CalParam.PrioriAccuracyCulMethod == PrioriAccuracyCulMethod.UseInstrmentAcc)
                            {
                                therPn = new InstrumentPrecision()
                                {
                                    InstruFixSdError = item.SdAcc,
                                    InstruHarAcc = item.HarAcc,
                                    InstruVarAcc = item.VarAcc
                                };
                            }
                            dHdVdHar = GetDHdVdHar(therPn, item.dAvgHar, item.dAvgVar, item.dAvgSD, item.ChCount);
                            // qx is dHdVdHar scaled by a unit factor, and P is its inverse.
                            Matrix<double> qx = dHdVdHar / 1;
                            P = qx.Inverse();
                            break;
                    }
                    // Standard deviations are the square roots of the diagonal: index 0 is
                    // distance, 1 is vertical, 2 is direction. For example, a direction variance
                    // of 4 gives Har_MsAcc 2.
                    hdAcc = Math.Sqrt(dHdVdHar[0, 0]);
                    varAcc = Math.Sqrt(dHdVdHar[1, 1]);
                    harMsAcc = Math.Sqrt(dHdVdHar[2, 2]);
                    // A direction is added unless its station/target pair appears in harExeclude.
                    if (harExeclude.FirstOrDefault(t => t.StationName == item.StationName && t.TargetName == item.POINT_NAME) == null)
                    {
                        harDatas.Add(new HarData(target, station)
                        {
                            AdjustAngle = item.AdjustAngle,
                            dAvgHar = item.dAvgHar,
                            dAvgZeroAng = item.dAvgZeroAng,
                            Har_MsAcc = harMsAcc,
                            Dhdvdhar = dHdVdHar,
                            P = P
                        });
                    }
                    if (hdExeclude.FirstOrDefault(t => t.StationName == item.StationName && t.TargetName == item.POINT_NAME) == null)
                    {
                        // A distance between two control points is not added, since both ends are
                        // fixed; one unknown end is enough.
                        if (!target.IsControlPoint || !station.IsControlPoint)
                        {
                            // With IsUseUniqueHdObs, a reverse sight (target to station) on a line
                            // already recorded is merged into that HDData. ChCount is raised
                            // before AvgHD is re-averaged, and the accuracy and weights stay those
                            // of the first sight. Otherwise a separate HDData is added.
                            var minorHd = hdDatas.FirstOrDefault(t => t.TargetName == station.POINT_NAME && t.StationName == target.POINT_NAME);
                            if (minorHd != null && this.CalParam.IsUseUniqueHdObs)
                            {
                                minorHd.AvgHD = MathTool.GetAvg(minorHd.AvgHD, item.AvgHD, ++minorHd.ChCount);
                            }
                            else
                            {
                                hdDatas.Add(new HDData(target, station)
                                {
                                    AvgHD = item.AvgHD,
                                    HD_MsAcc = hdAcc,
                                    Dhdvdhar = dHdVdHar,
                                    P = P
                                });
                            }
                        }
                    }
                    // A vertical difference is added for every usable observation, even between
                    // control points and whatever the exclusion lists hold. The curvature and
                    // refraction term is added only when UseCurvatureReftCorrection is on.
                    double zPReflactSdCorr = 0;
                    if (CalParam.UseCurvatureReftCorrection)
                    {
                        zPReflactSdCorr = item.CurvatureReftCorrection;
                    }
                    vdDatas.Add(new VDData(target, station, item.TargetHeight)
                    {
                        AvgVD = item.AvgVD + zPReflactSdCorr,
                        VD_MsAcc = varAcc,
                        Dhdvdhar = dHdVdHar,
                        P = P
                    });
                }
            }
        }

        /// <summary>
        /// Fills the global weight matrix from the observation weights; an Index below zero means
        /// the observation has no row and is skipped. For each direction, P[2,2] goes on the
        /// diagonal. The distance and vertical difference with the same station and target supply
        /// symmetric cross terms, each written only when both rows exist.
        /// </summary>
        private static void setPowerMartrix(List<HDData> hdDatas, List<HarData> harDatas, List<VDData> vdDatas, Matrix<double> powerMatrix, List<TNAppendConstrain> distanceConstraints)
        {
            foreach (var item in harDatas)
            {
                var han = item.Index;
                if (han >= 0)
                    powerMatrix[han, han] = item.P[2, 2];


                // Only a distance recorded in the same station-to-target direction is paired; a
                // distance merged from a reverse sight gives no cross term here.
                var hdD = hdDatas.FirstOrDefault(t => t.TargetName == item.TargetName && t.StationName == item.StationName);
                int hdn = hdD != null ? hdD.Index : -1;
                if (hdn >= 0 && han >= 0)
                {
                    // The direction–distance weight, P[0,2], is written on both sides so the
                    // matrix stays symmetric.
                    double v = powerMatrix[han, hdn] = powerMatrix[hdn, han] = hdD.P[0, 2];
                }

                var vdD = vdDatas.FirstOrDefault(t => t.TargetName == item.TargetName && t.StationName == item.StationName);
                int vdn = vdD != null ? vdD.Index : -1;

                if (vdn >= 0)
                {
                    if (hdn >= 0)
                    {
                        // The distance–vertical term comes from P[0,1]; it needs the distance row
                        // but not the direction row.
                        double v = powerMatrix[hdn, vdn] = powerMatrix[vdn, hdn] = vdD.P[0, 1];


                    }
                    if (han >= 0)
                    {
                        // The vertical–direction term comes from P[1,2].
                        double v = powerMatrix[vdn, han] = powerMatrix[han, vdn] = vdD.P[1, 2];


                    }
                }
            }

            // Every distance and vertical observation has its row, sighted with a direction or not,
            // so the diagonal weights are set for all of them here.
            foreach (var hd in hdDatas)
            {
                if (hd.Index >= 0)
                    powerMatrix[hd.Index, hd.Index] = hd.P[0, 0];
            }
            foreach (var vd in vdDatas)
            {
                if (vd.Index >= 0)
                    powerMatrix[vd.Index, vd.Index] = vd.P[1, 1];
            }

            // The largest diagonal weight is read only after every diagonal above is set; reading
            // it earlier would miss the distance and vertical weights.
            if (distanceConstraints.Count > 0)
            {
                double maxPower = GetMaxPower(powerMatrix);
                foreach (var constrain in distanceConstraints)
                {
                    constrain.SetP(powerMatrix, maxPower);
                }
            }

        }

        /// <summary>
        /// Returns the largest diagonal entry, with 1 as a floor: diagonals 0.2 and 0.5 give 1,
        /// diagonals 4 and 9 give 9, and a matrix with no rows gives 1.
        /// </summary>
        private static double GetMaxPower(Matrix<double> powerMatrix)
        {
            double maxPower = 1;
            for (int i = 0; i < powerMatrix.RowCount; i++)
            {
                if (powerMatrix[i, i] > maxPower)
                    maxPower = powerMatrix[i, i];
            }
            return maxPower;
        }

        /// <summary>
        /// Height-only variant: each vertical difference's P[1,1] goes on its own diagonal. It does
        /// not check Index, so every item needs a valid row. Constraints are then weighted the same
        /// way.
        /// </summary>
        private static void setPowerMartrix(IEnumerable<VDData> vds, Matrix<double> powerMatrix, List<TNAppendConstrain> distanceConstraints)
        {
            foreach (var item in vds)
            {
                powerMatrix[item.Index, item.Index] = item.P[1, 1];
            }
            if (distanceConstraints.Count > 0)
            {
                double maxPower = GetMaxPower(powerMatrix);
                foreach (var constrain in distanceConstraints)
                {
                    constrain.SetP(powerMatrix, maxPower);
                }
            }
        }

        /// <summary>
        /// Computes the second partial derivatives of the bearing whose tangent is dEo/dNo, with N
        /// as X and E as Y, against station (st) and target (p) coordinates. Terms are filled only
        /// for points that are not control points, and station–target terms only when both are
        /// unknown. All terms are then multiplied by one fixed factor.
        /// </summary>
        private static void calSecondFullyPartialDerivative(TaylorFullyPartialDerivative p, HarData data)
        {
            double dNo = data.dNo;
            double dEo = data.dEo;
            double dSo = data.HDApproximate;
            //dEo*dEo
            double dEoPow2 = dEo * dEo;
            //dNo*dNo
            double dNoPow2 = dNo * dNo;
            //dNo*dEo
            double dNoMulE = dNo * dEo;
            //So*So
            double dSoPow2 = dSo * dSo;
            //dSo*dSo*dSo*dSo
            double dSoPow4 = dSo * dSo * dSo * dSo;
            // Station–station terms use the same formulas as target–target terms, because a second
            // derivative keeps its sign when the difference is measured from the other end.
            if (!data.Station.IsControlPoint)
            {
                p.fdXstdXst = (2) * dNoMulE / dSoPow4;
                p.fdYstdYst = (-1) * p.fdXstdXst;
                p.fdXstdYst = (2) * dEoPow2 / dSoPow4 - 1 / dSoPow2;
                p.fdYstdXst = (1) / dSoPow2 - 2 * dNoPow2 / dSoPow4;
                if (!data.Target.IsControlPoint)
                {
                    // Station–target cross terms negate the matching pure terms, e.g. fdXstdXp =
                    // −fdXstdXst and fdYstdYp = fdXstdXst = −fdYstdYst.
                    p.fdXstdXp = (-1) * p.fdXstdXst;

                    p.fdXstdYp = (1) / dSoPow2 - 2 * dEoPow2 / dSoPow4;
                    p.fdYstdXp = p.fdXstdYp;
                    p.fdYstdYp = p.fdXstdXst;

                }
            }
            if (!data.Target.IsControlPoint)
            {
                // With dNo=3, dEo=4 and HDApproximate=5: fdXpdXp = 24/625 = 0.0384 and fdYpdYp =
                // −0.0384. Also fdXpdYp = 32/625 − 1/25 = 0.0112 and fdYpdXp = 1/25 − 18/625 =
                // 0.0112, so the mixed forms agree when HDApproximate is the length of (dNo, dEo).
                p.fdXpdXp = (2) * dNoMulE / dSoPow4;
                p.fdYpdYp = (-1) * p.fdXpdXp;
                p.fdXpdYp = (2) * dEoPow2 / dSoPow4 - 1 / dSoPow2;
                p.fdYpdXp = (1) / dSoPow2 - 2 * dNoPow2 / dSoPow4;
                if (!data.Station.IsControlPoint)
                {
                    p.fdXpdXst = (-1) * p.fdXpdXp;
                    p.fdYpdXst = (1) / dSoPow2 - 2 * dEoPow2 / dSoPow4;
                    p.fdXpdYst = (1) / dSoPow2 - 2 * dEoPow2 / dSoPow4;
                    p.fdYpdYst = p.fdXpdXp;
                }
            }
            // One factor scales all sixteen fields; fields skipped above keep their earlier value,
            // multiplied by the factor.
            double scale = 103132.40312354818;
            p.fdXstdXst *= scale;
            p.fdYstdYst *= scale;
            p.fdYstdXst *= scale;
            p.fdXstdYst *= scale;
            p.fdXpdXp *= scale;
            p.fdYpdYp *= scale;
            p.fdXpdYp *= scale;
            p.fdYpdXp *= scale;
            p.fdXstdXp *= scale;
            p.fdXstdYp *= scale;
            p.fdYstdXp *= scale;
            p.fdYstdYp *= scale;
            p.fdXpdXst *= scale;
            p.fdYpdXst *= scale;
            p.fdXpdYst *= scale;
            p.fdYpdYst *= scale;
        }

        /// <summary>
        /// Computes the second partial derivatives of the horizontal distance sqrt(dNo²+dEo²)
        /// against station and target coordinates, following the same control-point rules as the
        /// direction version. Every term is then halved.
        /// </summary>
        private static void calSecondFullyPartialDerivative(TaylorFullyPartialDerivative p, HDData data)
        {
            double dNo = data.dNo;
            double dEo = data.dEo;

            //dEo*dEo
            double dEoPow2 = dEo * dEo;
            //dNo*dNo
            double dNoPow2 = dNo * dNo;
            //dNo*dEo
            double dNoMulE = dNo * dEo;
            //So*So
            double dSoPow2 = data.HDApproximate * data.HDApproximate;
            //So*So*So
            double dSoPow3 = dSoPow2 * data.HDApproximate;
            if (!data.Station.IsControlPoint)
            {
                // For the station, d²S/dN² = 1/S − dN²/S³ and the mixed term is −dN·dE/S³, the
                // same as the target's terms.
                p.fdXstdXst = (1) / data.HDApproximate - dNoPow2 / dSoPow3;
                p.fdYstdYst = (1) / data.HDApproximate - dEoPow2 / dSoPow3;
                p.fdXstdYst = (-1) * dNoMulE / dSoPow3;
                p.fdYstdXst = (-1) * dNoMulE / dSoPow3;

                if (!data.Target.IsControlPoint)
                {
                    // Station–target cross terms are the negatives of the pure terms, e.g.
                    // fdXstdXp = −fdXstdXst and fdYstdYp = −fdYstdYst.
                    p.fdXstdXp = (-1) * p.fdXstdXst;

                    p.fdXstdYp = dNoMulE / dSoPow3;
                    p.fdYstdXp = p.fdXstdYp;
                    p.fdYstdYp = (-1) * p.fdYstdYst;

                }
            }
            if (!data.Target.IsControlPoint)
            {
                // With dNo=3, dEo=4 and HDApproximate=5, before halving: fdXpdXp = 1/5 − 9/125 =
                // 0.128, fdYpdYp = 0.2 − 16/125 = 0.072 and fdXpdYp = −12/125 = −0.096.
                p.fdXpdXp = (1) / data.HDApproximate - dNoPow2 / dSoPow3;
                p.fdYpdYp = (1) / data.HDApproximate - dEoPow2 / dSoPow3;
                p.fdXpdYp = (-1) * dNoMulE / dSoPow3;
                p.fdYpdXp = (-1) * dNoMulE / dSoPow3;

                if (!data.Station.IsControlPoint)
                {
                    p.fdXpdXst = (-1) * p.fdXpdXp;
                    p.fdXpdYst = dNoMulE / dSoPow3;
                    p.fdYpdXst = dNoMulE / dSoPow3;
                    p.fdYpdYst = (-1) * p.fdYpdYp;
                }
            }
            // All sixteen fields are halved, so each stored value is half the second derivative;
            // the example becomes 0.064, 0.036 and −0.048.
            p.fdXstdXst *= 0.5;
            p.fdYstdYst *= 0.5;
            p.fdXstdYst *= 0.5;
            p.fdYstdXst *= 0.5;
            p.fdXpdXp *= 0.5;
            p.fdYpdYp *= 0.5;
            p.fdXpdYp *= 0.5;
            p.fdYpdXp *= 0.5;
            p.fdXstdXp *= 0.5;
            p.fdXstdYp *= 0.5;
            p.fdYstdXp *= 0.5;
            p.fdYstdYp *= 0.5;
            p.fdXpdXst *= 0.5;
            p.fdXpdYst *= 0.5;
            p.fdYpdXst *= 0.5;
            p.fdYpdYst *= 0.5;
        }
    }
}

#region Head
//
// BaseAdjustor.cs
// 灵活后视定向的广义平差计算模型
//
// 主要用于：灵活后视定向的任意测站，通过后视方向标或者已知点坐标，  
// 进而确定测站的平面坐标；同时任意前方交会的其他待定点平面坐标，  
// 进行天顶距和边长观测。  
// 其中高差误差的存在可以将其拆分并入到垂直角和距离误差中  
// 高差的误差来源全部由垂直角和天顶距等引起  
// 由于测距高差是作业员转动望远镜测定，条件允许可视为高精度在此忽略      
#endregion

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 基本平差计算器！
    /// </summary>
    public sealed partial class BaseAdjustor
    {
        /// <summary>
        /// Picks which of the two distance-intersection solutions is the station by comparing the
        /// order of the two targets in the observed horizontal directions with their order in
        /// azimuths seen from candidate coordRes[0]. cpObss needs at least two entries, and
        /// coordRes needs two entries whenever it does not hold exactly one.
        /// </summary>
        static Coordinate ChooseStation<T>(List<KeyValuePair<T, IAdjData>> cpObss, Coordinate[] coordRes) where T : ICoordinate
        {
            //仅1个解的情况！

            if (coordRes.Length == 1)
            {
                // A single solution needs no choice.
                return coordRes[0];
            }
            //与前面方向相同的方向测回
            //距离交会两个解！
            var angle0 = cpObss[0].Value.dAvgHar;
            var angle1 = cpObss[1].Value.dAvgHar;
            // obsFirst is the target with the smaller direction reading. The swap below then makes
            // it the target from which the other one lies less than 180° clockwise. Example:
            // readings 10° and 300° give obsFirst = 0 and t = 290 > 180, so the indices swap and
            // the order becomes 300° then 10°, which are 70° apart.
            var obsFirst = angle0 < angle1 ? 0 : 1;
            var obsSecond = obsFirst == 0 ? 1 : 0;
            var t = cpObss[obsSecond].Value.dAvgHar - cpObss[obsFirst].Value.dAvgHar;
            if (t > 180.0)
            {
                var tq = obsSecond;
                obsSecond = obsFirst;
                obsFirst = tq;
            }

            // Candidate 0 is tested. Coordinates mirrored across the baseline see the two targets
            // in the opposite clockwise order.
            var CFang = coordRes[0];

            //目标前后
            var TargetAngle01 = CoordinateExtend.GetAzimuthTo(CFang, cpObss[0].Key);
            var TargetAngle11 = CoordinateExtend.GetAzimuthTo(CFang, cpObss[1].Key);
            // Same ordering rule as for the observed directions, applied to the azimuths from the
            // candidate to each known point.
            var targetFirst = TargetAngle01 < TargetAngle11 ? 0 : 1;
            var targetSecond = targetFirst == 0 ? 1 : 0;
            var TargeingA = CoordinateExtend.GetAzimuthTo(CFang, cpObss[targetFirst].Key);
            var TargeingAngle2 = CoordinateExtend.GetAzimuthTo(CFang, cpObss[targetSecond].Key);
            var minusT = TargeingAngle2 - TargeingA;
            if (minusT > 180.0)
            {
                var tq = targetSecond;
                targetSecond = targetFirst;
                targetFirst = tq;
            }
            // If the observed order and the computed order disagree, candidate 0 is the mirror
            // image, so the other solution is returned.
            if (!(obsFirst == targetFirst))
            {
                CFang = coordRes[1];
            }
            return CFang;
        }

        /// <summary>
        /// Delegates to the law-of-cosines solver. countStationHDRes and countStationEquations
        /// solve the same two-circle intersection by other means and are not called here.
        /// </summary>
        static CommonExecuteResult<Coordinate[]> countStation<T>(KeyValuePair<T, IAdjData> cpObss0, KeyValuePair<T, IAdjData> cpObss1, double stHeight) where T : ICoordinate
        {
            return countStationCos(cpObss0, cpObss1, stHeight);
        }
        #region 直接距离交会测站点坐标
        /// <summary>
        /// 直接距离交会测站点坐标
        /// </summary>
        /// <param name="cpObss0"></param>
        /// <param name="cpObss1"></param>
        /// <param name="stHeight"></param>
        /// <returns></returns>
        static CommonExecuteResult<Coordinate[]> countStationCos<T>(KeyValuePair<T, IAdjData> cpObss0, KeyValuePair<T, IAdjData> cpObss1, double stHeight) where T : ICoordinate
        {
            var cp0 = cpObss0.Key;
            var cp1 = cpObss1.Key;
            // cl is the baseline between the two known points. Sl and Sr are the measured
            // horizontal distances from the station to cp0 and to cp1.
            var cl = cp0.GetHDTo(cp1);
            var Sl = cpObss0.Value.AvgHD;
            var Sr = cpObss1.Value.AvgHD;
            var angFangWei = cp0.GetAzimuthTo(cp1);

            // Law of cosines gives the angle at cp0 between the baseline and the line to the
            // station. Example: cl = 100, Sl = 60, Sr = 80 gives (10000 + 3600 − 6400) / 12000 =
            // 0.6, so the angle is 53.13°.
            var cosFang = Math.Acos((cl * cl + Sl * Sl - Sr * Sr) / (2 * cl * Sl));
            // Acos returns NaN when its argument falls outside [-1, 1], which happens when the
            // three lengths cannot form a triangle. The method then reports failure instead of
            // coordinates.
            if (double.IsNaN(cosFang))
            {
                return new CommonExecuteResult<Coordinate[]> { InnerException = new Exception(FormatHelper.GetWord("Distance_intersection_calculation_error")) };
            }

            cosFang = MathTool.RadToDeg(cosFang);

            // Both solutions share one height, because the height formula uses only the
            // observations and not the plane position.
            var Z = GetStZ(cpObss0, cpObss1, stHeight);

            // Rotating the baseline azimuth by +angle and by −angle gives the two mirrored station
            // positions. Each is placed at distance Sl from cp0. c1 (the + side) is always index 0
            // and c2 is index 1, which is the order ChooseStation indexes.
            var a = AngCoordCaculater.CastAzimuth(angFangWei + cosFang);
            var c1 = new Coordinate()
            {
                N = cp0.N + AngCoordCaculater.CaldN(a, Sl),
                E = cp0.E + AngCoordCaculater.CaldE(a, Sl),
                Z = Z
            };

            var d = AngCoordCaculater.CastAzimuth(angFangWei - cosFang);
            var c2 = new Coordinate()
            {
                N = cp0.N + AngCoordCaculater.CaldN(d, Sl),
                E = cp0.E + AngCoordCaculater.CaldE(d, Sl),
                Z = Z
            };
            return new CommonExecuteResult<Coordinate[]>(new Coordinate[] { c1, c2 });
        }
        /// <summary>
        /// 獲取測站點高程
        /// </summary>
        /// <param name="cpObss0"></param>
        /// <param name="cpObss1"></param>
        /// <param name="stHight"></param>
        /// <returns></returns>
        private static double GetStZ<T>(KeyValuePair<T, IAdjData> cpObss0, KeyValuePair<T, IAdjData> cpObss1, double stHight) where T : ICoordinate
        {
            //測量高-偏心分量高-垂直角-偏心量高=====測站點高程
            var ihight0 = cpObss0.Value.TargetHeight;
            // Each target yields one station height: known Z + TargetHeight − AvgVD − station
            // height. AvgVD is used here as the height difference from the station to the target.
            var ihight1 = cpObss1.Value.TargetHeight;
            var zhiJiao0 = cpObss0.Value.AvgVD;
            var zhiJiao1 = cpObss1.Value.AvgVD;
            var cp0 = cpObss0.Key;
            var cp1 = cpObss1.Key;

            // Example: Z = 50, target height 1.5, AvgVD = 3, station height 1.6 gives 46.9. The
            // two per-target heights are then averaged.
            var Z0 = cp0.Z + ihight0 - zhiJiao0 - stHight;
            var Z1 = cp1.Z + ihight1 - zhiJiao1 - stHight;
            var Z = (Z0 + Z1) / 2;
            return Z;
        }
        /// <summary>
        /// 单纯距离交会，有两个解
        /// </summary>
        /// <param name="cpObss0"></param>
        /// <param name="cpObss1"></param>
        /// <param name="stHight"></param>
        /// <returns></returns>
        [Description("单纯距离交会，有两个解")]
        static CommonExecuteResult<Coordinate[]> countStationHDRes<T>(KeyValuePair<T, IAdjData> cpObss0, KeyValuePair<T, IAdjData> cpObss1, double stHight = 0) where T : ICoordinate
        {
            CommonExecuteResult<Coordinate[]> result = new CommonExecuteResult<Coordinate[]>();

            var cpObj0 = cpObss0.Key;
            var cpObj1 = cpObss1.Key;
            var jl0 = cpObss0.Value.AvgHD;
            var jl1 = cpObss1.Value.AvgHD;
            // The origin sits at cp1, with the axis running toward cp0. xx = (D² − jl0² + jl1²) /
            // (2D) is the distance from cp1 to the foot of the perpendicular dropped from the
            // station onto the baseline.
            var IJL = jl0 * jl0 - jl1 * jl1;
            var Dis2 = AngCoordCaculater.GetHD(cpObj0, cpObj1);
            var xx = (IJL - Dis2 * Dis2) / (-2 * Dis2);
            // Y2 is the squared perpendicular offset. A negative value means the two distance
            // circles do not meet. Example: D = 100, jl0 = 60, jl1 = 80 gives xx = (−2800 − 10000)
            // / −200 = 64, Y2 = 6400 − 4096 = 2304, and an offset of 48. Check: √(64² + 48²) = 80
            // and √(36² + 48²) = 60.
            var Y2 = jl1 * jl1 - xx * xx;
            if (Y2 < 0)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("Distance_intersection_calculation_error"));
                return result;
            }
            Y2 = Math.Sqrt(Y2);
            // A starts as a copy of cp1's plane position. AddDisAlongVector is given the cp1→cp0
            // vector and xx, so that A becomes the foot point on the baseline.
            var A = new Coordinate(cpObj1.N, cpObj1.E);
            VectorTool.AddDisAlongVector(A, new Coordinate(cpObj0.N, cpObj0.E) - new Coordinate(cpObj1.N, cpObj1.E), xx);
            // The azimuth from A back toward cp1 is the baseline direction. Turning it by −90° and
            // +90° gives the two mirrored positions, each at distance Y2 from A.
            var Angel = AngCoordCaculater.GetAzimuth(A, cpObj1, OutPutFormat.Degree);
            var ihight0 = cpObss0.Value.TargetHeight;
            var ihight1 = cpObss1.Value.TargetHeight;
            var zhiJiao0 = cpObss0.Value.AvgVD;
            var zhiJiao1 = cpObss1.Value.AvgVD;

            // Height uses the same formula as countStationCos, so all solvers agree on Z.
            var Z = GetStZ(cpObss0, cpObss1, stHight);
            var P1 = new Coordinate()
            {
                N = A.N + AngCoordCaculater.CaldN(AngCoordCaculater.CastAzimuth(Angel - 90), Y2),
                E = A.E + AngCoordCaculater.CaldE(AngCoordCaculater.CastAzimuth(Angel - 90), Y2),
                Z = Z
            };

            var P2 = new Coordinate()
            {
                N = A.N + AngCoordCaculater.CaldN(AngCoordCaculater.CastAzimuth(Angel + 90), Y2),
                E = A.E + AngCoordCaculater.CaldE(AngCoordCaculater.CastAzimuth(Angel + 90), Y2),
                Z = Z
            };

            result.SetContent(new Coordinate[] { P1, P2 });
            return result;
        }
        #endregion
        /// <summary>
        /// 单纯距离交会，有两个解
        /// </summary>
        /// <param name="cpObss0"></param>
        /// <param name="cpObss1"></param>
        /// <param name="stHight"></param>
        /// <returns></returns>
        [Description("单纯距离交会，有两个解")]
        static CommonExecuteResult<Coordinate[]> countStationEquations<T>(KeyValuePair<T, IAdjData> cpObss0, KeyValuePair<T, IAdjData> cpObss1, double stHight = 0) where T : ICoordinate
        {
            var result = new CommonExecuteResult<Coordinate[]>();
            //构造方程组，求出参数
            var jl0 = cpObss0.Value.AvgHD;
            var jl1 = cpObss1.Value.AvgHD;
            var zhiJiao0 = cpObss0.Value.AvgVD;
            var zhiJiao1 = cpObss1.Value.AvgVD;
            var ihight0 = cpObss0.Value.TargetHeight;
            var ihight1 = cpObss1.Value.TargetHeight;

            var cp0 = cpObss0.Key;
            var cp1 = cpObss1.Key;

            // Coordinates are shifted to the baseline midpoint (e0, n0), which keeps the squared
            // terms small. Because of the shift, e2 = −e1 and n2 = −n1.
            var e0 = (cp0.E + cp1.E) / 2;
            var n0 = (cp0.N + cp1.N) / 2;
            var e1 = cp0.E - e0;
            var n1 = cp0.N - n0;
            var e2 = cp1.E - e0;
            var n2 = cp1.N - n0;
            // Each circle (E − ei)² + (N − ni)² = jl² is rewritten as E² + N² − 2eiE − 2niN = ld,
            // where ld = jl² − ei² − ni².
            var ld0 = jl0 * jl0 - e1 * e1 - n1 * n1;
            var ld1 = jl1 * jl1 - e2 * e2 - n2 * n2;
            // Subtracting the two circle equations removes the squares and leaves the line E = k +
            // A·N. e1 − e2 equals cp0.E − cp1.E, so a baseline with equal eastings divides by zero
            // here. The resulting NaN or infinity is caught by the checks at the end.
            var c = (ld1 - ld0) / 2;
            var k = c / (e1 - e2);

            var A = -1 * (n1 - n2) / (e1 - e2);
            // Substituting E = k + A·N into the first circle gives the quadratic (A² + 1)N² + (2kA
            // − 2e1A − 2n1)N + (k² − 2e1k − ld0) = 0. Its coefficients are passed to SolveX.
            var A2 = A * A + 1;
            var a = 2 * k * A - 2 * e1 * A - 2 * n1;
            var b = k * k - 2 * e1 * k - 1 * ld0;
            var resInter = MathTool.SolveX(A2, a, b);
            if (!resInter.IsSuccess)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("Approximate_coordinate_calculation_error"));
                return result;
            }

            //①高程计算
            var Z0 = cp0.Z + ihight0 - zhiJiao0 - stHight;
            var Z1 = cp1.Z + ihight1 - zhiJiao1 - stHight;

            //②平面近似坐标获取！
            var c1 = new Coordinate()
            {
                N = resInter.Content[0] + n0,
                E = k + A * resInter.Content[0] + e0,
                Z = (Z0 + Z1) / 2
            };

            var c2 = new Coordinate()
            {
                N = resInter.Content[1] + n0,
                E = k + A * resInter.Content[1] + e0,
                Z = (Z0 + Z1) / 2
            };
            result.SetContent(new Coordinate[] { c1, c2 });

            //无效控制
            if (double.IsNaN(c1.N) || double.IsNaN(c2.N))
            {
                result.IsSuccess = false;
            }
            if (double.IsInfinity(c1.N) || double.IsInfinity(c2.N))
            {
                result.IsSuccess = false;
            }
            return result;
        }

        #region 坐标反算
        /// <summary>
        /// 最后统一计算一遍坐标，并更新权值 
        /// 坐标反算（包括已知方向标坐标，依附点作为已知点的点位，已经独立的单纯边角的点位）
        /// </summary>
        /// <param name="controlPoints"></param>
        /// <param name="controlPointDatas"></param>
        /// <param name="station"></param>
        /// <param name="zo"></param>
        public static void InverseNEZ(List<BaseApproximateValue> controlPoints, List<IAdjData> controlPointDatas, BaseApproximateValue station, double? zo = null)
        {
            // Only points flagged IsControlPoint are recomputed. Each one is expected to have an
            // observation record with the same POINT_NAME.
            foreach (var cp in controlPoints)
            {
                if (!cp.IsControlPoint)
                {
                    continue;
                }
                var data = controlPointDatas.FirstOrDefault(t => t.POINT_NAME == cp.POINT_NAME);

                double fangweijiao;
                // With a known orientation zo, the azimuth is zo plus the adjusted direction
                // reading. Without one, the azimuth is the grid azimuth from the station to the
                // point's own coordinates, so only distance and vertical angle then affect the
                // plane difference.
                if (zo.HasValue)
                {
                    fangweijiao = AngCoordCaculater.CastAzimuth(zo.Value + data.AdjustAngle);
                }
                else
                {
                    fangweijiao = AngCoordCaculater.GetAzimuth(station.N, station.E, cp.N, cp.E, OutPutFormat.Degree);
                }
                calInverseNEZ(station, data, cp, fangweijiao);
            }
        }

        /// <summary>
        /// 坐标反算
        /// </summary>
        /// <param name="station"></param>
        /// <param name="data"></param>
        /// <param name="Cp"></param>
        /// <param name="fangweijiao"></param>
        static void calInverseNEZ(BaseApproximateValue station, IAdjData data, BaseApproximateValue Cp, double fangweijiao)
        {
            // CulCoordinate fills Point from the station, target height, slope distance, azimuth
            // and vertical angle.
            Coordinate Point = new Coordinate();

            AngCoordCaculater.CulCoordinate(Point, data.TargetHeight,
                data.dAvgSD, fangweijiao,data.dAvgVar, new BaseStInfo
                {
                    N = station.N,
                    E = station.E,
                    Z = station.Z,
                    STATION_HIGHT = station.StationHeight
                });

            // Results are stored as recomputed minus known coordinates, scaled by 1000.
            Cp.InversedN = (Point.N - Cp.N) * 1000;
            Cp.InversedE = (Point.E - Cp.E) * 1000;
            Cp.InversedZ = (Point.Z - Cp.Z) * 1000;
        }

        #endregion
        /// <summary>
        /// 高程平差！
        /// </summary>
        /// <param name="vdDatas"></param>
        /// <param name="msps"></param>
        /// <param name="appendConstrains"></param>
        /// <returns></returns>
        public ZAdjResultPackage ElevationAd(List<VDData> vdDatas, List<BaseApproximateValue> msps, List<TNAppendConstrain> appendConstrains)
        {
            //把约束点先录进来，便于算高差和工作基矩阵录入
            msps.ForEach(p => p.ZNoAdj = p.Z);

            // ZNoAdj is captured before the working matrix is built, so it keeps the height as it
            // was before adjustment.
            var mat = InitialWorkingMatrix(vdDatas, msps, appendConstrains);

            //迭代计算
            var interRes = Interation(new List<HDData>(), new List<HarData>(), vdDatas, msps, mat, appendConstrains, false);
            if (!interRes.IsSuccess)
            {
                // Multipy(…, 0.001) is also applied on failure, matching the final step, so the
                // caller always gets the data back scaled by the same factor.
                Multipy(new List<HDData>(), vdDatas, msps, appendConstrains, 0.001);
                return new ZAdjResultPackage { IsAvaliable = false, InnerException = interRes.InnerException };
            }
            var iterationTimes = interRes.Content;

            //精度计算
            if (CalParam.CalAdjustAcc)
            {
                // Sigma and Qxx, used below for AccZ, are only read when this accuracy pass has
                // run under the same flag.
                mat.CulAdjustAcc();
            }
            //改正观测值计算
            CorrectObservedValue(vdDatas, mat.V);

            var packs = new ZAdjResultPackage();

            foreach (var item in msps)
            {
                var z = new ElevationAdjustResult(item.POINT_NAME)
                {
                    Z = item.Z,
                    IndexOfZ = item.IndexOfZ,
                    IsControlPoint = item.IsVerControlPoint,
                    IsStation = item.IsStation
                };
                packs.ZResult.Add(z);
                // Points without a height unknown, such as fixed vertical control, are reported
                // with their Z only.
                if (item.IndexOfZ == -1)
                {
                    continue;
                }
                else
                {
                    z.Xz = mat.X[item.IndexOfZ, 0];
                    if (CalParam.CalAdjustAcc)
                    {
                        z.AccZ = mat.Sigma * Math.Sqrt(mat.Qxx[item.IndexOfZ, item.IndexOfZ]);
                    }
                    // item.Z is still in the working scale that the later Multipy(…, 0.001)
                    // divides back, so ZNoAdj, captured before scaling, is multiplied by 1000 to
                    // be comparable.
                    z.dZToNoInteration = item.Z - item.ZNoAdj * 1000;
                }
            }


            int ControlPCount = msps.Where(t => !t.IsVerControlPoint).Count();
            int heightAngErrorCount = vdDatas.Count;


            //最终解算出来的结果，反算成单位米
            Multipy(new List<HDData>(), vdDatas, msps, appendConstrains, 0.001);

            foreach (var item in packs.ZResult)
            {
                // The result objects copied Z before Multipy rescaled msps, so they need the same
                // 0.001 factor themselves.
                item.Z *= 0.001;
            }

            packs.IsAvaliable = true;
            packs.WokingMatrixs = mat;
            packs.IterationTimes = iterationTimes;
            packs.ApproximateValues.AddRange(msps);
            packs.AppendConstrains.AddRange(appendConstrains);

            return packs;
        }

        /// <summary>
        /// 改正计算垂直角
        /// </summary>
        /// <param name="vds"></param>
        /// <param name="v"></param>
        private static void CorrectObservedValue(IEnumerable<VDData> vds, Matrix<double> v)
        {
            // Each residual is read from the row given by the observation's Index, and the
            // observation is corrected in place.
            foreach (var item in vds)
            {
                item.Vvd = v[item.Index, 0];
                item.AvgVD = item.AvgVD + item.Vvd;
            }
        }

        #region 高斯.牛顿逐次迭代计算算法【作废算法】
        /// <summary>
        /// 高斯.牛顿逐次迭代计算算法，理论上最为稳定，但是收敛速度较慢
        /// </summary>
        /// <param name="hDDatas"></param>
        /// <param name="harDatas"></param>
        /// <param name="vDDatas"></param>
        /// <param name="apps"></param>
        /// <param name="appendConstrains"></param>
        /// <param name="userInterationSolveMatrix"></param>
        /// <returns></returns>
        NEAdjResultPackage GaussNewtonIteration(List<HDData> hDDatas, List<HarData> harDatas, List<VDData> vDDatas, List<BaseApproximateValue> apps, List<TNAppendConstrain> appendConstrains, bool userInterationSolveMatrix)
        {
            //0.组装工作基Matrix
            var matrixRes = this.InitialWorkingMatrix(hDDatas, harDatas, vDDatas, apps, appendConstrains);
            // Steps follow a fixed order. The matrix is built, the iteration runs, residuals are
            // applied, results are read from X, accuracy is derived, and the final rescale by
            // 0.001 comes last, because GetAdjResults and SetAccuracy work in the working scale.
            if (!matrixRes.IsSuccess)
            {
                return new NEAdjResultPackage { IsSuccess = false, InnerException = matrixRes.InnerException };
            }
            var mat = matrixRes.Content;

            //1.迭代解算
            var interRes = Interation(hDDatas, harDatas, vDDatas, apps, mat, appendConstrains, userInterationSolveMatrix);
            if (!interRes.IsSuccess)
            {
                // On failure the inputs are still rescaled by 0.001, as in the success path.
                Multipy(hDDatas, vDDatas, apps, appendConstrains, 0.001);
                return new NEAdjResultPackage { IsSuccess = false, InnerException = interRes.InnerException };
            }
            //2.改正数计算
            var iterationTimes = interRes.Content;
            // This overload updates direction, distance and, when present, vertical observations
            // from the residual vector V.
            CorrectObservedValue(harDatas, hDDatas, vDDatas, mat.V);

            //4.解析结果
            var ajdResults = GetAdjResults(apps, mat.X);

            //5.精度计算
            var accRes = CommonExecuteResult.Success;

            if (CalParam.CalAdjustAcc)
            {
                // Accuracy is optional. If it fails, the package still succeeds, but Dxx is left
                // unset.
                accRes = SetAccuracy(hDDatas, harDatas, vDDatas, appendConstrains, mat, ajdResults);
            }

            //最终解算出来的结果，反算成单位米
            Multipy(hDDatas, vDDatas, apps, appendConstrains, 0.001);

            // Result coordinates were copied before Multipy and are rescaled separately.
            ajdResults.ForEach(v =>
            {
                v.N *= 0.001;
                v.E *= 0.001;
                v.Z *= 0.001;
            });

            var packs = new NEAdjResultPackage
            {
                PlaneIterationTimes = iterationTimes,
                WokingMatrixs = mat,
                IsSuccess = true
            };
            if (CalParam.CalAdjustAcc && accRes.IsSuccess)
            {
                // Dxx keeps only the coordinate part of the covariance matrix, dropping the
                // per-station orientation unknowns.
                packs.Dxx = GetDxx(apps, mat.ParameterCount, mat.Dxx);
            }
            foreach (var item in harDatas)
            {
                // One zero-direction azimuth is kept per station name. The first HarData seen for
                // a station wins.
                if (!packs.StZos.Keys.Contains(item.StationName))
                {
                    packs.StZos.Add(item.StationName, item.ZeroDirAzimuth);
                }
            }
            packs.AdjResults.AddRange(ajdResults);

            return packs;
        }
        /// <summary>
        /// 设置结果列表精度属性值
        /// </summary>
        /// <param name="hdDatas"></param>
        /// <param name="harDatas"></param>
        /// <param name="vdDatas"></param>
        /// <param name="distanceConstraints"></param>
        /// <param name="workingMatrixs"></param>
        /// <param name="adjResults"></param>
        [Description("设置结果列表精度属性值")]
        static CommonExecuteResult SetAccuracy(List<HDData> hdDatas, List<HarData> harDatas, List<VDData> vdDatas, List<TNAppendConstrain> distanceConstraints, WokingMatrixs workingMatrixs, List<BaseAdjResult> adjResults)
        {
            var mat = workingMatrixs;
            // CulAdjustAcc must succeed first, because Qxx, Sigma and Dll are read right after it.
            var accRes = mat.CulAdjustAcc();
            if (!accRes.IsSuccess)
            {
                return accRes;
            }

            //分价！
            SetAdjustResultCoordAcc(adjResults, mat.Qxx, mat.Sigma);

            // Each observation's accuracy is the square root of its diagonal entry in Dll, at the
            // row given by its Index.
            harDatas.ForEach(t => t.Acc = Math.Sqrt(mat.Dll[t.Index, t.Index]));
            hdDatas.ForEach(t => t.Acc = Math.Sqrt(mat.Dll[t.Index, t.Index]));
            vdDatas.ForEach(t => t.Acc = Math.Sqrt(mat.Dll[t.Index, t.Index]));

            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 迭代计算
        /// </summary>
        /// <param name="hdDatas"></param>
        /// <param name="harDatas"></param>
        /// <param name="vdDatas"></param>
        /// <param name="msps"></param>
        /// <param name="workingMatrixs"></param>
        /// <param name="distanceConstraints"></param>
        /// <param name="userInterationSolveMatrix"></param>
        /// <returns></returns>
        [Description("迭代计算")]
        CommonExecuteResult<int> Interation(List<HDData> hdDatas, List<HarData> harDatas, List<VDData> vdDatas, List<BaseApproximateValue> msps, WokingMatrixs workingMatrixs, List<TNAppendConstrain> distanceConstraints, bool userInterationSolveMatrix)
        {
            var result = new CommonExecuteResult<int>();
            double firstVPV = 0.0;
            var iterationTimes = 0;
            while (true)
            {
                // The first pass solves the matrix as initialised. Every later pass rebuilds l and
                // B from the updated approximate coordinates through SetlB.
                if (iterationTimes > 0)
                {
                    SetlB(hdDatas, harDatas, vdDatas, workingMatrixs, iterationTimes, distanceConstraints);
                }
                //逐次平差计算解算量
                iterationTimes++;//解算量加1
                // Any failed solve ends the iteration immediately with that solve's exception.
                var executeRes = workingMatrixs.SolveXV(userInterationSolveMatrix);
                if (!executeRes.IsSuccess)
                {
                    result.InnerException = executeRes.InnerException;
                    return result;
                }
                // FirstX keeps the solution of the first pass. It is only set when still null, so
                // a reused matrix keeps its earlier first solution.
                if (workingMatrixs.FirstX == null)
                {
                    workingMatrixs.FirstX = workingMatrixs.X.Clone();
                }

                // Corrections are applied with each component limited to CoordAppIterateStepLen.
                UpdateApproximateValue(msps, workingMatrixs.X, CalParam.CoordAppIterateStepLen);//坐标改正计算
                // The loop continues only when VPV changed by at least DVPV from the previous
                // pass, UseIteration is on, and fewer than MaxIterationTimes solves have run.
                // Example: with UseIteration false, exactly one solve is made. firstVPV starts at
                // 0, so the first comparison is against zero.
                if (!(!(Math.Abs(workingMatrixs.VPV - firstVPV) < CalParam.DVPV) &&
                    CalParam.UseIteration && iterationTimes < CalParam.MaxIterationTimes))
                {
                    break;
                }
                firstVPV = workingMatrixs.VPV;
            }
            // Content is the number of solves performed, counting the first one.
            result.Content = iterationTimes;
            result.IsSuccess = true;
            return result;
        }
        void showDetailLog(List<HDData> HDDatas, List<HarData> HarDatas, List<TNAppendConstrain> distanceConstraints, int iterationTimes)
        {
            // Residual and orientation tables are broadcast only when IsLogDetail is set.
            if (IsLogDetail)
            {
                AdjustLogMsgBroadCast(DisplayHDResidual(HDDatas, iterationTimes));
                AdjustLogMsgBroadCast(DisplayHarResidual(HarDatas, iterationTimes));
                AdjustLogMsgBroadCast(DisplayDisConstrainResidual(distanceConstraints, iterationTimes));
                AdjustLogMsgBroadCast(DisplayZoApproximate(HarDatas, iterationTimes));
            }
        }
        #endregion


        #region 大地网附加其他平面工具方法
        /// <summary>
        /// 获取条件值，方便计算其他膜型的计算方法
        /// </summary>
        /// <param name="HDDatas"></param>
        /// <param name="HarDatas"></param>
        /// <param name="VDDatas"></param>
        /// <param name="Msps"></param>
        /// <returns></returns>
        public double GetConditionNumber(List<HDData> HDDatas, List<HarData> HarDatas, List<VDData> VDDatas, List<BaseApproximateValue> Msps)
        {
            // The working matrix is built with no extra constraints, only to read its condition
            // number.
            var mat = this.InitialWorkingMatrix(HDDatas, HarDatas, VDDatas, Msps, new List<TNAppendConstrain>());
            if (!mat.IsSuccess)
            {
                // double.MaxValue stands for an unusable network when the matrix cannot be built.
                return double.MaxValue;
            }
            var matv = mat.Content;
            var condition = matv.GetConditionNumber();
            // Building the matrix scaled the inputs, so they are divided back by 1000 before
            // returning.
            Multipy(HDDatas, VDDatas, Msps, new List<TNAppendConstrain>(), 0.001);
            return condition;
        }

        /// <summary>
        /// 获取NEZ协方差阵, 去掉角度参数，仅仅留下坐标参数，《误差理论与测量平差基础》P136
        /// </summary>
        /// <param name="msps"></param>
        /// <param name="parameterCount"></param>
        /// <param name="dpp"></param>
        /// <returns></returns>
        [Description("获取NEZ协方差阵, 去掉角度参数，仅仅留下坐标参数，《误差理论与测量平差基础》P136")]
        Matrix<double> GetDxx(List<BaseApproximateValue> msps, int parameterCount, Matrix<double> dpp)
        {
            // The orientation unknowns, one per station, are taken to occupy the first stCount
            // parameter indices. Example: 9 parameters and 1 station give an 8×8 matrix copied
            // from dpp[1..8, 1..8].
            var stCount = msps.Count(s => s.IsStation);
            Matrix<double> newDxx = Matrix<double>.Build.Sparse(parameterCount - stCount, parameterCount - stCount);
            for (int i = 0; i < newDxx.RowCount; i++)
            {
                for (int j = 0; j < newDxx.ColumnCount; j++)
                {
                    newDxx[i, j] = dpp[stCount + i, stCount + j];//仅保留非方位角未知数的协因数阵！
                }
            }
            return newDxx;
        }
        #endregion

        #region 大地网平面分析工具

        /// <summary>
        /// 改正计算水平方向值、水平方向平差计算结果！
        /// </summary>
        /// <param name="hars"></param>
        /// <param name="hdDatas"></param>
        /// <param name="vdDatas"></param>
        /// <param name="v"></param>
        private static void CorrectObservedValue(List<HarData> hars, List<HDData> hdDatas, List<VDData> vdDatas, Matrix<double> v)
        {
            foreach (var item in hars)
            {
                // Direction residuals are in arcseconds, so dividing by 3600 turns them into
                // degrees before they are added to AdjustAngle.
                item.Vhar = v[item.Index, 0];
                item.AdjustAngle = item.AdjustAngle + item.Vhar / 3600;
            }
            foreach (var item in hdDatas)
            {
                // Distance residuals are added directly to the horizontal distance.
                item.Vhd = v[item.Index, 0];
                item.AvgHD = item.AvgHD + item.Vhd;
            }
            // Vertical residuals are applied only when V has rows beyond the direction and
            // distance rows. Example: 4 directions, 3 distances and 10 rows in V means vertical
            // rows are present.
            if (v.RowCount > (hars.Count + hdDatas.Count))
            {
                CorrectObservedValue(vdDatas, v);
            }
        }

        /// <summary>
        /// 设置坐标后验精度
        /// </summary>
        [Description("设置坐标后验精度")]
        static void SetAdjustResultCoordAcc(List<BaseAdjResult> ajdResults, Matrix<double> qxx, double sqrtDo)
        {
            // Points without plane or height unknowns are left without posterior accuracy values.
            foreach (var item in ajdResults)
            {
                if (item.IndexOfX != -1)
                {
                    var indexOfX = item.IndexOfX;
                    var indexOfY = item.IndexOfY;
                    // If a cofactor entry is NaN or not positive, the accuracy falls back to the
                    // unit-weight error sqrtDo instead of taking a root.
                    double mx = sqrtDo; //初始化值填充
                    double my = sqrtDo;
                    if (!double.IsNaN(qxx[indexOfX, indexOfX]) && qxx[indexOfX, indexOfX] > 0)
                    {
                        mx = sqrtDo * Math.Sqrt(qxx[indexOfX, indexOfX]);
                    }
                    if (!double.IsNaN(qxx[indexOfY, indexOfY]) && qxx[indexOfY, indexOfY] > 0)
                    {
                        my = sqrtDo * Math.Sqrt(qxx[indexOfY, indexOfY]);
                    }

                    item.AccX = mx;
                    item.AccY = my;
                    // The point error is the root-sum-square of the two coordinate errors.
                    // Example: 3 and 4 give 5.
                    item.AccXy = Math.Sqrt(item.AccX * item.AccX + item.AccY * item.AccY);

                    //计算误差椭圆相关参数
                    CalEllipse(item, qxx[indexOfX, indexOfX], qxx[indexOfY, indexOfY], qxx[indexOfX, indexOfY], sqrtDo);
                }
                if (item.IndexOfZ != -1)
                {
                    var indexZ = item.IndexOfZ;
                    double mz = sqrtDo;
                    if (!double.IsNaN(qxx[indexZ, indexZ]) && qxx[indexZ, indexZ] > 0)
                    {
                        mz = sqrtDo * Math.Sqrt(qxx[indexZ, indexZ]);
                    }
                    item.AccZ = mz;
                }
            }
        }

        /// <summary>
        /// 求误差椭圆，书本P188，《误差理论与测量平差基础》P199
        /// </summary>
        /// <param name="target"></param>
        /// <param name="qxx"></param>
        /// <param name="qyy"></param>
        /// <param name="qxy"></param>
        /// <param name="sqrtDo"></param>
        [Description("求误差椭圆，书本P188，《误差理论与测量平差基础》P199")]
        static void CalEllipse(IErrorEllipse target, double qxx, double qyy, double qxy, double sqrtDo)
        {
            double X, Y, Alp;
            // The eigenvalues of the 2×2 cofactor matrix give the squared semi-axes: saq for the
            // major axis and saf for the minor one. Both are scaled by sqrtDo.
            var qrt = Math.Sqrt((qxx - qyy) * (qxx - qyy) + 4 * qxy * qxy);
            var saq = 0.5 * (qxx + qyy + qrt);
            var saf = 0.5 * (qxx + qyy - qrt);
            X = sqrtDo * Math.Sqrt(saq);
            Y = sqrtDo * Math.Sqrt(saf);
            // The major-axis direction satisfies tan α = (saq − qxx) / qxy. Example: qxx = 2, qyy
            // = 1, qxy = 0.5 gives qrt ≈ 1.414, saq ≈ 2.207, t2 ≈ 0.414 and α = 22.5°.
            var t2 = (saq - qxx) / qxy;
            Alp = Math.Atan(t2) / Math.PI * 180;
            // Atan yields (−90°, 90°). Adding 360 to negatives and then subtracting 180 maps the
            // result into [0°, 180°). Example: −30° becomes 330° and then 150°.
            if (Alp < 0)
            {
                Alp += 360;
            }
            if (Alp > 180)
            {
                Alp -= 180;
            }

            target.EllipseE = X;
            target.EllipseF = Y;
            target.EllipseAzimuth = Alp;
        }

        /// <summary>
        /// 结果生成
        /// </summary>
        /// <param name="msps"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        [Description("结果生成")]
        static List<BaseAdjResult> GetAdjResults(List<BaseApproximateValue> msps, Matrix<double> x)
        {
            List<BaseAdjResult> ajdResults = new List<BaseAdjResult>();
            foreach (var item in msps)
            { //给平差结果中，存在未知数的参数，赋值初始坐标，比如附点！
                // Every approximate point gets a result, including fixed points. The coordinates
                // copied are the already updated approximations, still in the working scale.
                var res = new BaseAdjResult()
                {
                    POINT_NAME = item.POINT_NAME,
                    IsControlPoint = item.IsControlPoint,
                    IsVerControlPoint = item.IsVerControlPoint,
                    IsStation = item.IsStation,
                    N = item.N,
                    E = item.E,
                    Z = item.Z,
                    NPrioriAccuracy = item.NPrioriAccuracy,
                    ZPrioriAccuracy = item.ZPrioriAccuracy,
                    EPrioriAccuracy = item.EPrioriAccuracy,
                    IndexOfX = item.IndexOfX,
                    IndexOfY = item.IndexOfY,
                    IndexOfZ = item.IndexOfZ,
                };
                ajdResults.Add(res);
                if (item.IndexOfX != -1)
                {
                    var indX = item.IndexOfX;
                    var indY = item.IndexOfY;
                    double x2 = x[indX, 0], y2 = x[indY, 0];
                    // Xn, Xe and Xz hold the corrections from the last solve, not the total shift.
                    res.Xn = x2;
                    res.Xe = y2;
                    // NNoAdj and ENoAdj are in the unscaled unit, so multiplying by 1000 compares
                    // them with the working-scale N and E to give the total movement.
                    res.dNToNoInteration = res.N - item.NNoAdj * 1000;
                    res.dEToNoInteration = res.E - item.ENoAdj * 1000;
                }
                if (item.IndexOfZ != -1)
                {
                    var indZ = item.IndexOfZ;
                    double z2 = x[indZ, 0];
                    res.Xz = z2;
                    res.dZToNoInteration = res.Z - item.ZNoAdj * 1000;
                }
            }
            return ajdResults;
        }

        /// <summary>
        /// 更新近似值
        /// </summary>
        /// <param name="apps"></param>
        /// <param name="x"></param>
        /// <param name="threshold"></param>
        [Description("更新近似值")]
        static void UpdateApproximateValue(List<BaseApproximateValue> apps, Matrix<double> x, double threshold = double.MaxValue)
        {
            foreach (var item in apps)
            { //给平差结果中，存在未知数的参数，赋值初始坐标，比如附点！
                // When a point inferred from a known station is reached, the threshold becomes 1
                // for that point and for every point after it in the list, since the parameter
                // itself is overwritten.
                if (item.InferMode == InferMode.ByKnownSt)
                {
                    threshold = 1;
                }
                if (item.IndexOfX != -1)
                {
                    var indX = item.IndexOfX;
                    var indY = item.IndexOfY;
                    double x2 = x[indX, 0], y2 = x[indY, 0];
                    if (!double.IsNaN(x2))
                    {
                        // Each correction is clamped to ±threshold. Example: threshold 0.5 turns
                        // −2 into −0.5. Y is only applied when the X correction is not NaN.
                        x2 = Math.Abs(x2) > threshold ? Math.Sign(x2) * threshold : x2;
                        y2 = Math.Abs(y2) > threshold ? Math.Sign(y2) * threshold : y2;
                        item.N += x2;
                        item.E += y2;
                    }
                }
                if (item.IndexOfZ != -1)
                {
                    var indZ = item.IndexOfZ;
                    double z2 = x[indZ, 0];
                    if (!double.IsNaN(z2))
                    {
                        z2 = Math.Abs(z2) > threshold ? Math.Sign(z2) * threshold : z2;
                        item.Z += z2;
                    }
                }
                if (item.IndexOfAng != -1)
                {
                    double deltaAng = x[item.IndexOfAng, 0];
                    deltaAng = x[item.IndexOfAng, 0] / 3600;
                }
            }
        }

        #endregion

        /// <summary>
        /// 计算点位精度，其中Har的单位为度
        /// </summary>
        /// <param name="Precision">仪器精度</param>
        /// <param name="Har">角度，单位度</param>
        /// <param name="Var">角度，单位度</param>
        /// <param name="SD">距离，单位：千米</param>
        /// <param name="Time">观测测回数</param>
        /// <param name="Dstxyz"></param>
        /// <returns></returns>
        public static Matrix<double> GetDnez(InstrumentPrecision Precision, double Har, double Var, double SD, int Time = 1, Matrix<double> Dstxyz = null)
        {
            // F is the Jacobian of N = SD·sinV·cosH, E = SD·sinV·sinH and Z = SD·cosV. Its columns
            // are, in order, the horizontal angle, the zenith angle Var and the distance. Var is
            // treated as a zenith angle.
            Matrix<double> F;
            int i = 0;
            if (Dstxyz == null)
            {
                F = Matrix<double>.Build.Sparse(3, 3);
            }
            else
            {
                // With station covariance given, F gains a leading 3×3 identity and D becomes
                // block-diagonal. The result is then Dstxyz plus the propagated observation
                // covariance.
                i = 3;
                F = Matrix<double>.Build.Sparse(3, 6);
                F[0, 0] = 1;
                F[0, 1] = 0;
                F[0, 2] = 0;
                F[1, 0] = 0;
                F[1, 1] = 1;
                F[1, 2] = 0;
                F[2, 0] = 0;
                F[2, 1] = 0;
                F[2, 2] = 1;
            }
            var D = Matrix<double>.Build.Sparse(3, 3);
            // Both angle variances use InstruHarAcc² divided by the number of rounds, so more
            // rounds reduce the variance.
            D[0, 0] = Precision.InstruHarAcc * Precision.InstruHarAcc / Time;
            D[1, 1] = Precision.InstruHarAcc * Precision.InstruHarAcc / Time;
            // GetSdAcc receives SD while it is still in the kilometres of the parameter, before
            // the ×1000 below.
            D[2, 2] = Math.Pow(GetSdAcc(SD, Precision.InstruFixSdError, Precision.InstruProSdError), 2);

            Har = MathTool.DegToRad(Har);
            Var = MathTool.DegToRad(Var);
            SD = SD * 1000;

            // The angle partials are divided by UnitParam. The distance partials are plain
            // direction cosines with no such factor.
            F[0, 0 + i] = SD * Math.Sin(Var) * -1 * Math.Sin(Har) / UnitParam;
            F[0, 1 + i] = SD * Math.Cos(Var) * Math.Cos(Har) / UnitParam;
            F[0, 2 + i] = Math.Sin(Var) * Math.Cos(Har);
            F[1, 0 + i] = SD * Math.Sin(Var) * Math.Cos(Har) / UnitParam;
            F[1, 1 + i] = SD * Math.Cos(Var) * Math.Sin(Har) / UnitParam;
            F[1, 2 + i] = Math.Sin(Var) * Math.Sin(Har);
            F[2, 0 + i] = 0;
            F[2, 1 + i] = SD * -1 * Math.Sin(Var) / UnitParam;
            F[2, 2 + i] = Math.Cos(Var);
            if (!(Dstxyz == null))
            {
                var stSp3x3 = Matrix<double>.Build.Sparse(6, 6);
                for (int m = 0; m < 3; m++)
                {
                    for (int n = 0; n < 3; n++)
                    {
                        stSp3x3[m, n] = Dstxyz[m, n];
                        stSp3x3[m + 3, n + 3] = D[m, n];
                    }
                }
                D = stSp3x3;
            }
            // Standard variance propagation F·D·Fᵀ gives the 3×3 covariance of N, E and Z.
            return F * D * F.Transpose();
        }

        /// <summary>
        /// Spread of repeated positions: √(var X + var Y) using population variances. Example: Xs
        /// {1, 3} and Ys {2, 2} give √(1 + 0) = 1.
        /// </summary>
        [Description("计算点位的离散程度")]
        public static double GetPointAcc(IEnumerable<double> Xs, IEnumerable<double> Ys)
        {
            var XV = Statistics.PopulationVariance(Xs);
            var YV = Statistics.PopulationVariance(Ys);
            return Math.Sqrt(XV + YV);
        }
    }
}

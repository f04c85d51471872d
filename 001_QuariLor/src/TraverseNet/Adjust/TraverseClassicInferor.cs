/*
 * Computes traverse misclosures and approximate coordinates for an ordered list of stations. It
 * first classifies the traverse from which stations and sightings are control points. It then
 * links each station to its back and front sights, turns observed directions into horizontal
 * angles, spreads any angular misclosure evenly, and carries azimuths forward. From these it forms
 * coordinate and height increments and spreads the misclosure against the closing control point in
 * proportion to edge length. All steps share one ClosureError object, and the approximate
 * coordinates of non-control front points are overwritten in place and returned as inferred
 * points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class TraverseClassicInferor 
    {
        /// <summary>
        /// 概算日志输出
        /// </summary>
        public event Action<string> AdjustLogMsgEvent;
        /// <summary>
        /// With no subscriber the message is silently dropped.
        /// </summary>
        private void AdjustLogMsgBroadCast(string log)
        {
            AdjustLogMsgEvent?.Invoke(log);
        }


        /// <summary>
        /// 求导线网近似坐标，在ApproImproved中调用。测量时联测控制点过少
        /// </summary>
        public void InferApproximateValues(TraverseDatas tra,  IEnumerable< BaseApproximateValue> allPoints)
        {
            // The list of inferred points is not used here, but the objects inside allPoints are
            // still updated in place by the coordinate step.
            var result = GetClosureError(tra, allPoints.ToList());

            AdjustLogMsgBroadCast("闭合差：\r\n" + result.ToString() + "\r\n");
        }


        /// <summary>
        /// 求近似坐标
        /// </summary>
        public CommonExecuteResult<ClosureError> GetClosureError(TraverseDatas tra, IEnumerable<BaseApproximateValue> approValues)
        {
            // Convenience overload that discards the list of inferred points.
            return GetClosureError(tra, approValues, out var haveInfersPoints);
        }

        /// <summary>
        /// 求闭合差，并且求每个测站的坐标； 必须算好各个点的近似坐标先，因为里面左角的判断，需要用近似坐标
        ///           支导线、不完整导线都不能求闭合差。
        /// </summary>
        [Description("求闭合差，并且求每个测站的坐标； 必须算好各个点的近似坐标先，因为里面左角的判断，需要用近似坐标\r\n" +
            "          支导线、不完整导线都不能求闭合差。")]
        public CommonExecuteResult<ClosureError> GetClosureError(TraverseDatas tra, IEnumerable<BaseApproximateValue> approValues, out List<BaseApproximateValue> haveInfersPoints)
        {

            // An out parameter must be assigned before any return, so the early failure also hands
            // back an empty list.
            if (tra.OrderStDatas.Count < 2)
            {
                haveInfersPoints = new List<BaseApproximateValue>();
                return new CommonExecuteResult< ClosureError> (new Exception("测站数不能少于2"));
            }
            CommonExecuteResult< ClosureError> result = new CommonExecuteResult<ClosureError>();
            haveInfersPoints = new List<BaseApproximateValue>(tra.OrderStDatas.Count + 5);
            // Control names come only from the IsControlPoint flag; they are used here just to
            // classify the traverse.
            var allControlNames = approValues.Where(s => s.IsControlPoint).Select(s => s.POINT_NAME).ToList();

            bool IsClosed = true;        //是否闭合导线。
            var closureError = new ClosureError();
            // Classification runs before SetBackFront, so it relies only on station order and raw
            // observation names.
            var traType = GetTraverseType(tra.OrderStDatas, allControlNames);
            closureError.TraverseType = traType;    //导线类型。分支导线、附合导线、闭合导线
            result.Content = closureError;   //返回每条导线的错误信息
            // For Branch and NotDefine, frontAppro stays null in the loop below, so GetAngle
            // yields 0 and the angle correction is skipped; any list of fewer than three stations
            // lands here as NotDefine.
            if (closureError.TraverseType == TraverseType.Branch || closureError.TraverseType == TraverseType.NotDefine)
            {
                IsClosed = false;    //如果支导线和不完整导线，前视近似值是单向测量计算的。不用闭合后改正公式。
            }
            // SetBackFront writes FrontSt, BackStOrCp and FirstBackCp onto the shared StDatas
            // objects; everything below reads those links, so this call must come first.
            var setBackFrontRes = SetBackFront(tra, approValues);        //先给每个测站附上后视测站和前视测站。用于之后的计算。
            if (!setBackFrontRes.IsSuccess)
            {
                return result.SetInnerExecption( setBackFrontRes.InnerException);
            }
            List<StDatas> orderStDatas = tra.OrderStDatas;
            // Includes the first station's back-sight edge unless that edge leads to the last
            // station, which is already counted through the last station's FrontSt.
            closureError.SumOfLenght = GetLenght(orderStDatas);            //计算导线总边长
            #region 循环计算平距，高差，角度误差，以及一些信息
            for (int i = 0; i < orderStDatas.Count; i++)
            {
                StDatas st = orderStDatas[i];
                // Matching is by name and the first match wins, so a duplicated POINT_NAME
                // resolves to its first entry.
                var stAppro = approValues.FirstOrDefault(s => s.POINT_NAME == st.StationName);  //测站的近似坐标  

                BaseApproximateValue frontAppro = null;
                if (IsClosed)           //如果是后向闭合导线测量，就要获取前视测站的近似坐标
                {
                    frontAppro = approValues.FirstOrDefault(s => s.POINT_NAME == st.FrontSt.POINT_NAME); //前视测站的近似坐标  
                }

                var backAppro = approValues.FirstOrDefault(s => s.POINT_NAME == st.BackStOrCp.POINT_NAME);  //后视点的近似坐标  
                if (st.FrontSt != null)
                {
                    // Only edges starting at a non-control station, or at the first station,
                    // count. In a connect traverse A(cp)→P1→P2→B(cp) sighting C(cp), the edges
                    // A‑P1, P1‑P2 and P2‑B count, but B‑C does not.
                    if (!stAppro.IsControlPoint || i == 0)
                    {
                        closureError.SumOfUnknownEdgeLength += st.FrontSt.AvgHD;           //统计两端都不是控制点的边长。用于按边分配边长改正数
                    }
                }

                // AngleMs uses the current IsAngleLeft; for closed traverses
                // GetCloseTraverseAngleClosureError may later flip both this angle and the flag.
                TraverSt ts = new TraverSt
                {
                    StAppro = stAppro,
                    BackAppro = backAppro,
                    FrontAppro = frontAppro,
                    St = st,
                    AngleMs = GetAngle(st.FrontSt, st.BackStOrCp, stAppro, frontAppro, backAppro, closureError.IsAngleLeft),          //求角度
                };
                closureError.TraverSts.Add(ts);
                // The first station also gets its turn from the first back control point to the
                // front, because its BackStOrCp may be the closing station rather than a known
                // point.
                if (i == 0)
                {
                    var fstBkCp = approValues.FirstOrDefault(s => s.POINT_NAME == st.FirstBackCp.POINT_NAME);  //首站后视已知点的近似坐标  
                    closureError.AzmOfFstBkCpToFstSt = i == 0 ? AngCoordCaculater.GetAzimuth(fstBkCp.N, fstBkCp.E, stAppro.N, stAppro.E, OutPutFormat.Degree) : 0;
                    closureError.AngBtwFstBkCpAndFntStMs = GetAngle(st.FrontSt, st.FirstBackCp, stAppro, frontAppro, fstBkCp, closureError.IsAngleLeft);     //FirstBkCp切换成FrontSt的角度。前提要已经计算过控制点近似坐标。支导线函数内传入前视为null即可
                    closureError.FirstStBackCp = fstBkCp;
                }
            }
            #endregion

            // This also fills each edge's HdToFrontSt, which CaldNEZ reads, so it must run first;
            // the first station's instrument precision is used for every edge.
            GetAvgHdMeanError(closureError, tra.OrderStDatas[0].InstruPrecision);       //计算平局边长相对精度

            // Divides by the station count, not the edge count: 4 stations with 600 m of unknown
            // edges give 150 m.
            closureError.AvgLenght = closureError.SumOfUnknownEdgeLength / orderStDatas.Count;  //求平均边长.测站数越小，平均边长相对越大，近似dn de越不精确

            // Only traverses with a closing condition get an evenly spread angle correction and a
            // propagated azimuth chain.
            if (IsClosed)      //如果是闭合导线测量，需要改正角度闷合差
            {
                CorrectAngle(closureError);
            }

            // The list is reassigned here, replacing the one created above.
            var CaldNEZRes = CaldNEZ(closureError, out haveInfersPoints);

            if (!CaldNEZRes.IsSuccess)
            {
                return result.SetInnerExecption( CaldNEZRes.InnerException);
            }
            // Example: dN misclosure 0.03 and dE misclosure 0.04 give a linear misclosure of 0.05;
            // over 1000 m that is 5e-5.
            double totalLength = closureError.TraverseType == TraverseType.Close ? closureError.SumOfLenght : closureError.SumOfUnknownEdgeLength;        //导线总边长，用外界测边代替
            closureError.TotalLenRelaCloErr = Math.Sqrt(closureError.dNClosureError * closureError.dNClosureError + closureError.dEClosureError * closureError.dEClosureError) / totalLength;
            result.IsSuccess = true;

            // Records only whether the traverse type allowed closure, not whether the closure is
            // small.
            closureError.IsTraverseClose = IsClosed;

            return result;
        }

        #region 计算dn de dz dazimuth
        /// <summary>
        /// 角度闭合差
        /// </summary>
        private  static void CorrectAngle(ClosureError closureError)
        {
            // Connect traverses use an azimuth check and closed ones use a polygon angle sum;
            // CorrectAngle is only reached for these types and Branch.
            if (closureError.TraverseType == TraverseType.Connect)
            {
                closureError.AngleClosureError = GetConnectTraverseAngleClosureError(closureError);
            }
            else if (closureError.TraverseType == TraverseType.Close || closureError.TraverseType == TraverseType.CloseThree)
            {
                closureError.AngleClosureError = GetCloseTraverseAngleClosureError(closureError);
            }
            // The misclosure is spread evenly with the opposite sign: +0.004° over 5 stations
            // gives −0.0008° per station.
            double dangle = -1 * (closureError.AngleClosureError / closureError.TraverSts.Count);
            closureError.TraverSts.ForEach(s => s.AngleCorrection = dangle);

            closureError.AngleCorrection = dangle;
            // Azimuths are propagated only after every station's correction is set, so
            // GetAzimuthToFront works from corrected angles.
            GetAzimuthToFront(closureError);

        }

        /// <summary>
        /// 自己推导的附合导线角度闭合差是对的
        /// </summary>
        private static double GetConnectTraverseAngleClosureError(ClosureError closureError)
        {
            var firStPoint = closureError[0].StAppro;        //首站计算出的近似坐标  
            var fstBackCp = closureError.FirstStBackCp;         //首站后视已知点的近似坐标  
            // The starting azimuth is fixed by the coordinates of two known points.
            double firstAC = AngCoordCaculater.GetAzimuth(fstBackCp.N, fstBackCp.E, firStPoint.N, firStPoint.E, OutPutFormat.Degree);   //已知点到首站的方位

            double endAC;

            if (closureError.IsAngleLeft)
            {
                // Left angles transfer azimuth as end = start + n·180 + Σβ. For start 30°, 3
                // stations and Σβ = 370°, end = 940°, which the loops below reduce to 220°.
                endAC = firstAC + closureError.TraverSts.Count * 180 + closureError.TraverSts.Sum(s => s.Angle);
            }
            else
            {
                endAC = firstAC + closureError.TraverSts.Count * 180 - closureError.TraverSts.Sum(s => s.Angle);
            }
            //调整角度！
            while (endAC > 360) { endAC -= 360; }
            // These loops bring the value into the 0–360 range before it is compared with the
            // coordinate azimuth.
            while (endAC < 0) { endAC += 360; }


            // The reference end azimuth comes from the last station's coordinates toward its front
            // control point.
            var eStPoint = closureError[closureError.StationCount - 1].StAppro;
            var eFrontPoint = closureError[closureError.StationCount - 1].FrontAppro;
            double endBC = AngCoordCaculater.GetAzimuth(eStPoint.N, eStPoint.E, eFrontPoint.N, eFrontPoint.E, OutPutFormat.Degree);   //末站到前视点的方位

            // The difference is reduced into -180–180, so a wrap across 0/360 gives the small real
            // misclosure.
            double dAngleClosureError = AngCoordCaculater.GetdAzimuth(endAC, endBC);
            return dAngleClosureError;
        }
        #endregion 计算dn de dz dazimuth

        /// <summary>
        /// 计算测量角度改正后的方位
        /// </summary>
        private static void GetAzimuthToFront(ClosureError closureError)
        {
            // The chain starts from the known azimuth between the first back control point and the
            // first station.
            double azFstBackCpToFirSt = AngCoordCaculater.GetAzimuth(closureError.FirstStBackCp.N, closureError.FirstStBackCp.E, closureError[0].StAppro.N,
                closureError[0].StAppro.E, OutPutFormat.Degree);           //已知边的方位角
            double az = azFstBackCpToFirSt;
            for (int i = 0; i < closureError.StationCount; i++)
            {
                var ts = closureError[i];
                if (i == 0)
                {
                    // The first station turns from the back control point, so it uses
                    // AngBtwFstBkCpAndFntSt instead of its own Angle.
                    az = GetFrontAzmith(az, closureError.AngBtwFstBkCpAndFntSt, closureError.IsAngleLeft);
                }
                else
                {
                    az = GetFrontAzmith(az, ts.Angle, closureError.IsAngleLeft);      //计算本测站到下一测站的方位，用于近似坐标升级
                }

                // Every edge except the last takes the propagated azimuth.
                if (i < closureError.StationCount - 1)
                {
                    ts.AzToNext = az;
                }
                else       //如果是最后一站，如果两端都是控制点，计算最后边的方位，用于检核近似坐标。     如果不是，剩下的边直接照搬，执行循环算出来地最后一条边方位
                {
                    var stAp = ts.StAppro;
                    var frontAp = ts.FrontAppro;
                    // When the last edge joins two control points, its azimuth comes from their
                    // coordinates, so the propagated error does not leak into it.
                    if (stAp.IsControlPoint && frontAp.IsControlPoint)
                    {
                        ts.AzToNext = AngCoordCaculater.GetAzimuth(stAp.N, stAp.E, frontAp.N, frontAp.E, OutPutFormat.Degree);
                    }
                    else
                    {
                        ts.AzToNext = az;
                    }

                }
            }
        }


        /// <summary>
        /// First forms each edge's dN, dE and dZ and sums them. It then compares the sums with the
        /// closing known point and spreads that misclosure by length. Finally it rebuilds the
        /// coordinates of non-control front points station by station.
        /// </summary>
        private CommonExecuteResult CaldNEZ(ClosureError closureError, out List<BaseApproximateValue> haveInfersPoints)
        {
            haveInfersPoints = new List<BaseApproximateValue>(closureError.StationCount + 5);
            for (int i = 0; i < closureError.StationCount; i++)
            {
                var st = closureError[i].St;     //当前测站
                var tsCell = closureError[i];     //当前TraverSt
                var curSt = tsCell.StAppro;     //当前测站的近似坐标
                var frontSt = tsCell.FrontAppro;   //当前测站的前视点的近似坐标
                var backSt = tsCell.BackAppro;     //当前测站后视点的近似坐标
                // This is the same cell as tsCell as long as station names are unique.
                var ts = closureError.TraverSts.FirstOrDefault(s => s.StationName == st.StationName);   //当前TraverSt
                if (i >= closureError.StationCount - 1)      //如果是最后一站，没有前视测站。直接赋值前视点的已知坐标
                {
                    // A last edge between two control points takes its increments from the known
                    // coordinates, and the continue keeps it out of the sums used for the
                    // misclosure.
                    if ((frontSt != null && frontSt.IsControlPoint && curSt.IsControlPoint))
                    {
                        ts.dNToNextNc = frontSt.N - curSt.N;        //如果是支导线或不完整导线，由于缺少终止条件（前视已知高程），这里会出错。
                        ts.dEToNextNc = frontSt.E - curSt.E;        //如果两个端点都是控制点，就不检测高程。两个控制点，
                        ts.dZAvgToNextNc = frontSt.Z - curSt.Z;
                        continue;
                    }
                }
                double az = ts.AzToNext;

                // HdToFrontSt is the forward/reverse mean set by GetAvgHdMeanError.
                double hd = closureError[i].HdToFrontSt;    //测站到下个测站左右测距的平均值
                double vd = closureError[i].VdToFrontSt;    //测站到下个测站左右垂直角的差的绝对值除以测回数

                double dn = AngCoordCaculater.CaldN(az, hd);
                double de = AngCoordCaculater.CaldE(az, hd);

                if (st.FrontSt != null)
                {
                    // The forward height difference comes from station height, mean vertical value
                    // and target height.
                    closureError[i].dZToNextNc = AngCoordCaculater.GetdZ(closureError[i].StationHeight, st.FrontSt.AvgVD, st.FrontSt.TargetHeight);     //测站与前视测站的高差
                }
                if (i < closureError.StationCount - 1)
                {
                    var nextSt = closureError[i + 1].St;   //测站
                    // A reverse height is used only when the two stations sight each other in both
                    // directions.
                    if ((nextSt.BackStOrCp.POINT_NAME == st.StationName && st.FrontSt.POINT_NAME == nextSt.StationName))             //这里进行判断，对应后视和前视相同
                    {
                        closureError[i + 1].dZToBackNc = AngCoordCaculater.GetdZ(closureError[i + 1].StationHeight, nextSt.BackStOrCp.AvgVD, nextSt.BackStOrCp.TargetHeight);
                        // The reverse quantity is measured from the next station, so it is stored
                        // on the next cell as its back value and on this cell as the return value.
                        closureError[i].dZFromNextNc = AngCoordCaculater.GetdZ(closureError[i + 1].StationHeight, nextSt.BackStOrCp.AvgVD, nextSt.BackStOrCp.TargetHeight);
                    }
                }
                // The reverse value has the opposite sign, so the mean is (forward − reverse)/2:
                // +1.204 forward and −1.198 reverse give +1.201.
                var dz = closureError[i].dZFromNextNc == null ? closureError[i].dZToNextNc : (closureError[i].dZToNextNc - closureError[i].dZFromNextNc.Value) / 2;
                ts.dNToNextNc = dn;
                ts.dEToNextNc = de;
                ts.dZAvgToNextNc = dz;
                closureError.dNSumNc += dn;
                closureError.dESumNc += de;
                closureError.dZSumNc += dz;
            }
            var PointC = closureError[0].StAppro;       //首站的近似坐标
            double? sumN = null; double? sumE = null; double? sumZ = null;
            // Only the last two cells are checked, and the first one whose front is a control
            // point supplies the known closing coordinates.
            foreach (var s in closureError.TraverSts)           //支导线没有下面的过程
            {
                int index = closureError.TraverSts.IndexOf(s);       //获取闭合差
                if (index >= closureError.TraverSts.Count - 2)      //取倒数第二个，因为倒数第一个是已知点
                {
                    if (s.FrontAppro != null && s.FrontAppro.IsControlPoint)
                    {
                        sumN = s.FrontAppro.N;          //已知坐标
                        sumE = s.FrontAppro.E;
                        sumZ = s.FrontAppro.Z;
                        break;
                    }
                }
            }
            if (sumN != null)
            {
                // Misclosure = known end − start − Σ increments. In a closed traverse the end
                // point is the first station, so the misclosure is the negated sums, e.g. ΣdN =
                // 0.02 gives −0.02.
                closureError.dNClosureError = sumN.Value - PointC.N - closureError.dNSumNc;
                closureError.dEClosureError = sumE.Value - PointC.E - closureError.dESumNc;
                closureError.dZClosureError = sumZ.Value - PointC.Z - closureError.dZSumNc;
            }
            for (int i = 0; i < closureError.TraverSts.Count; i++)
            {
                var ts = closureError[i];
                if (ts.FrontAppro == null)   //如果是支导线，处理上就不同。直接计算下一站
                {
                    continue;
                }
                // An edge fixed by two known points takes no correction and no coordinate update.
                if (ts.StAppro.IsControlPoint && ts.FrontAppro.IsControlPoint)   //如果是两边都是控制点。不进行闭合差改正
                {
                    continue;
                }
                if (sumN != null)       //为null是支导线的情况
                {
                    // The correction is proportional to edge length: a 200 m edge out of 800 m
                    // takes a quarter, so a dN misclosure of 0.04 gives 0.01.
                    double s1 = ts.HdToFrontSt / closureError.SumOfUnknownEdgeLength;
                    ts.dNCorrenction = closureError.dNClosureError * s1;
                    ts.dECorrenction = closureError.dEClosureError * s1;
                    ts.dZCorrenction = closureError.dZClosureError * s1;
                }
                if (ts.FrontAppro != null)
                {
                    if (!ts.FrontAppro.IsControlPoint)        //避免高级控制点退化为普通点
                    {
                        // StAppro of the next cell is normally the same object as this FrontAppro,
                        // because both are looked up from approValues, so updated coordinates
                        // chain forward from station to station.
                        ts.FrontAppro.N = ts.StAppro.N + ts.dNToNext;
                        ts.FrontAppro.E = ts.StAppro.E + ts.dEToNext;
                        ts.FrontAppro.Z = ts.StAppro.Z + ts.dZToNext;
                        if (!haveInfersPoints.Contains(ts.FrontAppro))     //避免重复。因为第二站，和倒数第二站有可能引用相同的对象。
                        {
                            haveInfersPoints.Add(ts.FrontAppro);        //修改，导致修改了控制点的坐标。
                        }
                    }
                }
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 获取导线的类型，(闭合导线，附合导线，支导线）
        /// </summary>
        private static TraverseType GetTraverseType(List<StDatas> OrderStDatas, List<string> Cps)
        {
            // With fewer than three stations there is not enough geometry to close a traverse.
            if (OrderStDatas.Count < 3)
            {
                return TraverseType.NotDefine;
            }
            var fst = OrderStDatas[0];
            var lst = OrderStDatas[OrderStDatas.Count - 1];
            // The first station must be a control point and must sight at least one control point;
            // otherwise the type stays undefined.
            if ((!Cps.Contains(fst.StationName) || !fst.Datas.Exists(t => Cps.Contains(t.POINT_NAME))))
            {
                return TraverseType.NotDefine;
            }
            // If the last station sights the first, the traverse is closed; it counts as
            // CloseThree when the last station is unknown and the first station has three or more
            // observations.
            if (lst.Datas.Exists(s => s.POINT_NAME == fst.StationName))
            {
                if (!Cps.Contains(lst.StationName) && fst.Datas.Count >= 3)
                {
                    return TraverseType.CloseThree;
                }
                return TraverseType.Close;
            }
            else if (Cps.Contains(fst.StationName) && fst.Datas.Exists(t => Cps.Contains(t.POINT_NAME)))
            {
                // A connect traverse also needs the last station to be a control point that sights
                // another control point; otherwise it is a branch.
                if (Cps.Contains(lst.StationName) && lst.Datas.Exists(t => Cps.Contains(t.POINT_NAME)))
                {
                    return TraverseType.Connect;
                }
                else
                {
                    return TraverseType.Branch;
                }
            }

            return TraverseType.NotDefine;
        }

        /// <summary>
        /// 每个观测顺序计算后视和前视
        /// </summary>
        private static CommonExecuteResult SetBackFront(TraverseDatas tra, IEnumerable<BaseApproximateValue> approValues)
        {
            // Only the list is copied; the StDatas objects are shared, so the links written below
            // change the caller's stations.
            var OrderStDatas = new List<StDatas>(tra.OrderStDatas);
            var Cps = approValues.Where(s => s.IsControlPoint).Select(s => s.POINT_NAME);
            var IsCps = OrderStDatas.Select(s => s.StationName);
            var result = CommonExecuteResult.Success;
            bool success = true;
            for (int i = 0; i < OrderStDatas.Count; i++)
            {
                var st = OrderStDatas[i];
                if (i < OrderStDatas.Count - 1)    //如果是最后一组不用寻找前视
                {
                    var frontSt = OrderStDatas[i + 1];
                    // Each station must observe the next one; the first gap stops processing and
                    // is reported by station name.
                    if (!st.Datas.Exists(s => s.POINT_NAME == frontSt.StationName))
                    {
                        return new CommonExecuteResult().SetInnerExecption("导线在" + st.StationName + "处断开");
                    }
                    else
                    {
                        st.FrontSt = st.Datas.FirstOrDefault(s => s.POINT_NAME == frontSt.StationName);   //先用后视点还是测站? 后视点坐标是近似的,而测站的近似坐标是已知的
                    }
                }
                else
                {
                    // For the last station, the point that came from the previous station is
                    // removed, leaving only candidates for its front sight.
                    var ds = st.Datas.Where(d => d.POINT_NAME != OrderStDatas[i - 1].StationName).ToList(); //除去上一测站来的那个点
                    // With no candidate left, the last station keeps no new front link, which is
                    // the branch case.
                    if (ds.Count < 1)             //这种情况属于支导线
                    {
                        success = false;
                    }
                    if (success)
                    {
                        // Closing back onto the first station is preferred over ending on any
                        // control point.
                        var control = ds.FirstOrDefault(d => d.POINT_NAME == OrderStDatas[0].StationName);  //看有没有闭合的点
                        if (control == null)
                        {
                            control = ds.FirstOrDefault(d => Cps.Contains(d.POINT_NAME));    //看有没有已知点
                        }
                        if (control == null)
                        {
                            return new CommonExecuteResult().SetInnerExecption("导线在" + st.StationName + "处没有闭合测站或控制点");
                        }
                        st.FrontSt = control;       //最后一个测站
                    }

                }
                if (i > 0)
                {
                    var backSt = OrderStDatas[i - 1]; //上一个测站是后视点
                    // Every station after the first must have observed the previous station, which
                    // becomes its back sight.
                    if (!st.Datas.Exists(s => s.POINT_NAME == backSt.StationName))
                    {
                        return new CommonExecuteResult().SetInnerExecption("导线在" + st.StationName + "处没有后视观测" + backSt.StationName);
                    }
                    else
                    {
                        st.BackStOrCp = st.Datas.FirstOrDefault(s => s.POINT_NAME == backSt.StationName);
                    }
                }
                else        //计算第一个测站的后视
                {
                    // For the first station the next station is removed; the back sight is then
                    // the last station if it was observed (closure), or else a control point.
                    var ds = st.Datas.Where(d => d.POINT_NAME != OrderStDatas[i + 1].StationName).ToList();         //除去向下一个点观测的
                    if (ds.Count < 1)
                    {
                        return new CommonExecuteResult().SetInnerExecption("导线在" + st.StationName + "处没有后视测站或控制点");
                    }
                    var backStD = ds.FirstOrDefault(t => t.POINT_NAME == OrderStDatas[OrderStDatas.Count - 1].StationName);     //优先选闭合点作为第一个测站的后视点。附合导线的第一个测站只有这一种情况
                    if (backStD == null)
                    {
                        backStD = ds.FirstOrDefault(d => Cps.Contains(d.POINT_NAME));  //没闭合点时，就选控制点
                    }
                    if (backStD == null)
                    {
                        return new CommonExecuteResult().SetInnerExecption("导线在" + st.StationName + "处没有后视测站或控制点");
                    }
                    st.BackStOrCp = backStD;
                    // FirstBackCp is the back sight itself when that is a control point; otherwise
                    // it is another control point observed from the first station. The azimuth
                    // chain cannot start without it.
                    if (Cps.Contains(backStD.POINT_NAME))
                    {
                        st.FirstBackCp = backStD;
                    }
                    else
                    {
                        var firstBackCp = st.Datas.FirstOrDefault(s => s != backStD && Cps.Contains(s.POINT_NAME));     //寻找后视点以外的第一个控制点
                        st.FirstBackCp = firstBackCp;
                    }
                    if (st.FirstBackCp == null)
                    {
                        return new CommonExecuteResult().SetInnerExecption("导线在首站没有已知后视控制点");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 求前方位 
        /// </summary>
        private static double GetFrontAzmith(double lastAmz, double Angle, bool IsLeftAngle)
        {
            // Example: last azimuth 45° with a left angle of 100° gives 325°; with a right angle
            // of 100° it gives 125°.
            double front = 0;
            if (IsLeftAngle)
            {
                front = lastAmz + 180 + Angle;
            }
            else
            {
                front = lastAmz + 180 - Angle;
            }
            while (front > 360)
            {
                front -= 360;
            }
            while (front < 0)
            {
                front += 360;
            }
            return front;
        }

        /// <summary>
        /// 角度计算，st1为测站，后视点和前视点在方向之间的夹角，返回值为角度制
        /// </summary>   
        private static double GetAngle(IAdjData Front, IAdjData Back, ICoordinate st, ICoordinate front, ICoordinate back, bool IsLeftAngle)
        {
            // Without a front sight or its coordinates there is no angle, and 0 is returned.
            if (Front == null || front == null) { return 0; }
            double dAngle = GetLeftAngle(Front, Back, st, front, back);
            // A right angle is the 360° complement of the left angle.
            return IsLeftAngle ? dAngle : (360 - dAngle);
        }
        /// <summary>
        /// 角度计算为左角
        /// </summary>
        private static double GetLeftAngle(IAdjData Front, IAdjData Back, ICoordinate st, ICoordinate front, ICoordinate back)
        {
            // The direction difference is folded into 0–180°, leaving the inner angle without its
            // side.
            double dlAngle = Back.AdjustAngle - Front.AdjustAngle;    //左角
            if (dlAngle < 0)
            {
                dlAngle += 360;      //保证第一个角度为左角
            }
            if (dlAngle > 180)
            {
                dlAngle = 360 - dlAngle;	//保证角度为左角
            }
            double bc = AngCoordCaculater.GetAzimuth(st.N, st.E, back.N, back.E, OutPutFormat.Degree);		//本站到后视点的方位角
            double fc = AngCoordCaculater.GetAzimuth(st.N, st.E, front.N, front.E, OutPutFormat.Degree);		//本站到前视点的方位角
            // Approximate azimuths then pick the side. With back 10° and front 100°, the gap of
            // 90° is under 180° and the folded angle is returned; with back 300° and front 100°,
            // the gap of 200° also returns it; otherwise its 360° complement is returned.
            if (bc > fc)		//大的方位角方向角度成为左角
            {
                if ((bc - fc) < 180)
                    return 360 - dlAngle;
                else
                    return dlAngle;
            }
            else
            {
                if ((fc - bc) < 180)
                {
                    return dlAngle;
                }
                else
                {
                    return 360 - dlAngle;
                }
            }
        }

        /// <summary>
        /// 边长计算
        /// </summary>
        private static double GetLenght(List<StDatas> OrderStDatas)
        {
            var distances = new List<double>();
            for (int i = 0; i < OrderStDatas.Count; i++)
            {
                var st = OrderStDatas[i];
                if (st.FrontSt != null)
                {
                    distances.Add(st.FrontSt.AvgHD);
                }
            }
            // The first back-sight edge is added only when it is not the edge to the last station,
            // so a closing edge is not counted twice.
            if (OrderStDatas[0].BackStOrCp != null && OrderStDatas[OrderStDatas.Count - 1].FrontSt != null)    //结束工作之后不进行后视
            {
                if (OrderStDatas[0].BackStOrCp.POINT_NAME != OrderStDatas[OrderStDatas.Count - 1].StationName)
                {
                    distances.Add(OrderStDatas[0].BackStOrCp.AvgHD);
                }
            }

            return distances.Sum();
        }
        /// <summary>
        /// 求闭合导线的角度闭合差
        /// </summary>
        private static double GetCloseTraverseAngleClosureError(ClosureError closureError)
        {
            double sumAngles = closureError.TraverSts.Sum(s => s.AngleMs);
            // A polygon with n stations has interior angles summing to (n−2)·180, e.g. 540° for 5
            // stations.
            double theoryAngleSum = (180 * (closureError.TraverSts.Count - 2));

            double dAngleClosureError = sumAngles - theoryAngleSum;

            // If exterior angles were taken, the sum for 5 stations is 1260° and the gap is 720°.
            // Complementing every angle brings it back to 540°, and the angle flag and
            // first-station angle are flipped to match.
            if (Math.Abs(dAngleClosureError) > 180)    //取算出的角度闭合差大于180，变换角度试试
            {
                closureError.TraverSts.ForEach(s => s.AngleMs = 360 - s.AngleMs);
                closureError.IsAngleLeft = !closureError.IsAngleLeft;
                sumAngles = closureError.TraverSts.Sum(s => s.AngleMs);
                dAngleClosureError = sumAngles - theoryAngleSum;
                closureError.AngBtwFstBkCpAndFntStMs = 360 - closureError.AngBtwFstBkCpAndFntStMs;
            }
            return dAngleClosureError;
        }

        #region 求边长相对中误差

        /// <summary>
        /// 计算每权观测值中误差、观测值中误差
        /// </summary>
        private static void GetAvgHdMeanError(ClosureError closureError, InstrumentPrecision instrumentPrecision)
        {
            List<double> allPs = new List<double>();
            List<double> allHdResidual = new List<double>();
            List<double> allHd = new List<double>();
            List<IAdjData> stDatas = new List<IAdjData>();
            // Observations from every station are pooled so the reverse measurement of each edge
            // can be found.
            closureError.TraverSts.ForEach(s => stDatas.AddRange(s.St.Datas));
            for (int i = 0; i < closureError.StationCount; i++)
            {
                var st = closureError[i].St;
                if (st.FrontSt == null)
                {
                    continue;
                }
                var front = st.FrontSt.AvgHD;       //测站会有多个外界测边，使用的外界测边是计算聚合KSG时的外界测边。可能一个测站（1-3-4）左右测距数量不同
                // The reverse record is the one taken at the front station that sights this
                // station.
                var stFrontData = stDatas.FirstOrDefault(s => s.POINT_NAME == st.StationName && s.StationName == st.FrontSt.POINT_NAME);
                if (stFrontData != null)
                {
                    // f is the forward minus reverse difference of the same edge.
                    var f = front - stFrontData.AvgHD;	//左右距之差
                    // The a priori error depends on the distance and on the instrument's fixed and
                    // proportional parts.
                    double ms = BaseAdjustor.GetSdAcc(front, instrumentPrecision.InstruFixSdError, instrumentPrecision.InstruProSdError);        //先验单位权中误差合理值P.S13
                    allHd.Add(front);
                    allPs.Add(1 / (ms * ms) * f * f);
                    allHdResidual.Add(f * f);
                    // The edge length used later is the mean of the forward and reverse distances.
                    closureError[i].HdToFrontSt = (front + stFrontData.AvgHD) / 2;        //计算一个测站到下一个测站的左右测平均值
                }
            }
            // This is the mean error from double observations, √(Σpd²/2n). With no matched pairs
            // both sums and counts are zero, giving NaN.
            closureError.UnitPHdMeanError = Math.Sqrt(allPs.Sum() / (2 * allPs.Count));
            closureError.AvgHdMeanError = Math.Sqrt(allHdResidual.Sum() / (2 * allHdResidual.Count));
            // The relative error divides by the sum of forward distances of the matched edges.
            closureError.RelativeHdMeanError = closureError.AvgHdMeanError / allHd.Sum();
        }

        #endregion 求边长相对中误差

    }


   
}

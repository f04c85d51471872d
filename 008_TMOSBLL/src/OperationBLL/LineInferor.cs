/*
 * Works out approximate coordinates for the stations and points of a traverse, and logs each step
 * as text through AdjustLogMsgEvent. InferNEZ passes the points and centering corrections to
 * TraverseNetInferor, then copies the inferred N, E, Z and mode back onto the caller's points.
 * InferHeight carries heights along the ordered stations in three stages: it resets unknown
 * heights, resects station Z from control points, then pushes Z forward from the first station and
 * from each later station that is tied to an earlier one. GetPbReverseZ and calCurrentStHeight
 * fill in a station's Z or its instrument height from shared points. Every lookup matches points
 * by POINT_NAME and takes the first match.
 */
using QuariLor.TraverseNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using QuariLor.TraverseNet.Adjust;
using QuariLor;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// The only state kept between calls is the log pause flag and the event subscribers, so
    /// InferNEZ and InferHeight do not depend on each other's results.
    /// </summary>
    public class LineInferor
    {
        /// <summary>
        /// While this is true, AdjustLogMsgBroadCast drops every message. It starts false and is
        /// private, so only this class can silence the log.
        /// </summary>
        private bool PauseBroadCastLog { get; set; } = false;

        public LineInferor()
        {
        }

        public event Action<string, object> AdjustLogMsgEvent;
        /// <summary>
        /// The sender argument is not used. Subscribers always receive this instance as the sender.
        /// </summary>
        private void AdjustLogMsgBroadCast(string str, object sender = null)
        {
            if (this.PauseBroadCastLog) return;
            AdjustLogMsgEvent?.Invoke(str, this);
        }

        #region 已知高程，推算平面坐标
        /// <summary>
        /// 已知高程，推算平面坐标
        /// </summary>
        /// <param name="tra"></param>
        /// <param name="noCalApproxiValues"></param>
        /// <param name="centeringCorrs"></param>
        /// <returns></returns>
        public List<BaseApproximateValue> InferNEZ(TraverseDatas tra,IEnumerable<InferApproCoord> noCalApproxiValues, IEnumerable<BaseCenteringCorr> centeringCorrs)
        {
            //参数设置==============================================================================
            BaseCalParam p = new BaseCalParam ();
            p.UseZeroAngle = false;
            p.ReCalStudyPoint = false;

            TraverseNetInferor adj = new TraverseNetInferor();
            adj.LogDetail = true;
            // Routes the inferor's messages through this class's broadcast, so the pause flag also
            // silences them.
            adj.AdjustLogMsgEvent += new Action<string>(s => this.AdjustLogMsgBroadCast(s));

            //推前配置初始像控点坐标值
            List<BaseApproximateValue> approValues = new List<BaseApproximateValue>();
            // Copies each input point into a new BaseApproximateValue, mapping STATION_HIGHT to
            // StationHeight and marking it not referable. The caller's points are only updated
            // after inference.
            foreach (InferApproCoord point in noCalApproxiValues)
                approValues.Add(new BaseApproximateValue()
                {
                    IsStation = point.IsStation,
                    POINT_NAME = point.POINT_NAME,
                    N = point.N,
                    E = point.E,
                    Z = point.Z,
                    IsReferable = false,
                    StationHeight = point.STATION_HIGHT,
                    IsControlPoint = point.IsControlPoint,
                    IsVerControlPoint = point.IsVerControlPoint
                });
            // Centering corrections are appended to the input before inference runs.
            TraverseInferInput input = new TraverseInferInput(tra, approValues);
            input.CenteringCorrionts.AddRange(centeringCorrs);


            //推算==================================================================================
            adj.InferApproximateValues(input);

            //转化给出的近似值============================================================
            foreach (var item in noCalApproxiValues)
            {
                // Each approValues entry was built from a point in this same sequence, so a match
                // exists. If names are duplicated, every duplicate takes the values of the first
                // entry.
                var pace = approValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                item.N = pace.N;
                item.E = pace.E;
                item.Z = pace.Z;
                item.InferMode = pace.InferMode;
            }

            // Returns the same list the inference ran on, not a fresh copy.
            return approValues;
        }
        #endregion



        #region 高程推算
        /// <summary>
        /// 高程推算平差
        /// </summary>
        /// <param name="tra"></param>
        /// <param name="ApproxiValues"></param>
        [Description("推算各点Z和仪器高、棱镜高")]
        public void InferHeight(TraverseDatas tra, List<InferApproCoord> ApproxiValues)
        {
            // Control points keep their Z. Control points that are not stations count as having a
            // known target height, while control stations still need theirs derived. Every other
            // point has its Z, target height and instrument height cleared to 0, so later steps
            // treat them as unknown.
            foreach (var item in ApproxiValues)
            {
                if (item.IsControlPoint)
                {
                    if (item.IsStation)
                    {
                        item.IsTargetHeightSet = false;
                    }
                    else
                        item.IsTargetHeightSet = true;
                }
                else
                {
                    item.TargetHeight = 0;
                    item.Z = 0;
                    item.STATION_HIGHT = 0;
                    item.IsTargetHeightSet = false;
                }
            }

            // The first ordered station's Z is the base that the forward step adds height
            // differences to.
            var initStation = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == tra.OrderStDatas[0].StationName);

            AdjustLogMsgBroadCast("\r\n======================[使用已知点推算测站仪器中心Z]======================\r\n");
            // Control resection runs for all stations before any propagation. This lets the later
            // steps see UseCpResection and derive target heights for those stations instead of
            // overwriting their Z.
            foreach (var item in tra.OrderStDatas)
            {
                GetCpReverseZ(item, ApproxiValues);
            }

            AdjustLogMsgBroadCast("\r\n====================首个测站[" + tra.OrderStDatas[0].StationName + "]往后推算====================\r\n");
            var orderDatas = tra.OrderStDatas[0].Datas;
            //首个测站往后推算
            foreach (var item in orderDatas)
            {
                // Every observed point name must have an entry in ApproxiValues, because p is
                // dereferenced without a null check.
                var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                if (tra.OrderStDatas.Count > 1 && p.POINT_NAME == tra.OrderStDatas[1].StationName)
                {
                    if (p.VerInferMode == VerInferMode.IsControlPoint || p.VerInferMode == VerInferMode.UseCpResection)
                    {
                        // Worked example: initStation.Z 10.0000 and AvgVD 1.5000 give a prism Z of
                        // 11.5000. With the second station's fixed Z at 11.3000, its target height
                        // becomes 0.2000. No instrument height term is added at the first station.
                        var z = initStation.Z + item.AvgVD;
                        var th = z - p.Z;
                        p.IsTargetHeightSet = true;
                        p.TargetHeight = th;
                        item.TargetHeight = th;
                        AdjustLogMsgBroadCast($"{p.POINT_NAME}：推算测站同轴棱镜Z = {z:F4}m\r\n");
                        string type = p.VerInferMode == VerInferMode.IsControlPoint ? "已知" : "由控制点后交";
                        AdjustLogMsgBroadCast($"{p.POINT_NAME} : {type}，Z = {p.Z:F4}m\r\n");
                        AdjustLogMsgBroadCast($"{p.POINT_NAME}：令棱镜高 ={z:F4}m - {p.Z:F4}m = {th:F4}m\r\n");
                        continue;
                    }
                }

                // Control points keep their known Z. Any other point seen from the first station
                // takes the first station's Z plus the height difference.
                var z1 = initStation.Z + item.AvgVD;
                if (p.IsControlPoint) continue;

                p.VerInferMode = VerInferMode.BySt;
                p.Z = z1;

                // The target height stays 0 from the reset, so the second station's stored Z is
                // its coaxial prism Z. The main loop later derives its instrument height through
                // calCurrentStHeight.
                if (tra.OrderStDatas.Count > 1 && p.POINT_NAME == tra.OrderStDatas[1].StationName)
                {
                    {
                        p.IsTargetHeightSet = true;
                        AdjustLogMsgBroadCast($"{p.POINT_NAME}：推算测站的同轴棱镜Z = {z1:F4}m\r\n");
                    }
                }
            }

            AdjustLogMsgBroadCast("\r\n=========================[其余测站推算]=========================\r\n");
            //计算各个测站的帕点
            int i = 0;
            // i tracks the position of thisStDatas and has to be incremented on every path,
            // including each continue.
            foreach (var thisStDatas in tra.OrderStDatas)
            {
                if (i == 0)
                {
                    i++;
                    continue;
                }
                StDatas lastStDatas = tra.OrderStDatas[i - 1];

                //计算两个测站的公共点
                var pubp = GetPublicPoints(lastStDatas, thisStDatas);

                // A station tied to the previous one by fewer than two shared points, and with no
                // mutual sighting, is instead tied to the first earlier station that has two or
                // more shared points or a mutual sighting.
                if (pubp.Count < 2 && !isMeasureOpp(thisStDatas, lastStDatas)) //若连续本测站和上一测站没有直接公共测定点，
                {
                    bool pubp_chk = false;
                    //寻找最近的公共测定点，用于计算
                    foreach (var stDatas in tra.OrderStDatas)
                    {
                        if (thisStDatas.StationName == stDatas.StationName) continue;
                        // Only stations before the current one are searched, so every link points
                        // backwards to a station that has already been processed.
                        if (tra.OrderStDatas.IndexOf(stDatas) >= i)
                            break;
                        pubp = GetPublicPoints(stDatas, thisStDatas);
                        if (pubp.Count >= 2 || isMeasureOpp(thisStDatas, stDatas)) //存在两个或两个公共点时
                        {
                            lastStDatas = stDatas;
                            pubp_chk = true;
                            break;
                        }
                    }
                    // A station with no usable link is skipped, and its Z, instrument height and
                    // observed points stay as they were.
                    if (!pubp_chk)
                    {
                        i++;
                        continue;
                    }
                }

                AdjustLogMsgBroadCast("\r\n\r\n[" + thisStDatas.StationName + "]\r\n");

                //由除已知点外的控制点后交或已知点直接计算仪高
                var lst = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == lastStDatas.StationName);
                var ths = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == thisStDatas.StationName);

                // A station whose Z came from a prism (BySt or ByKnowSt) only needs its instrument
                // height. Control stations and control-resected stations already have a Z. Any
                // other mode gets its Z from the shared points.
                switch (ths.VerInferMode)
                {
                    case VerInferMode.BySt:
                    case VerInferMode.ByKnowSt:
                        calCurrentStHeight(thisStDatas, lastStDatas, ApproxiValues);
                        break;
                    case VerInferMode.UseCpResection:
                    case VerInferMode.IsControlPoint:
                        break;
                    default:
                        GetPbReverseZ(thisStDatas, lastStDatas, ApproxiValues);
                        break;
                }

                // Observations are handled in name order, which gives a repeatable order for
                // updates and log lines.
                foreach (var item in from t in thisStDatas.Datas orderby t.POINT_NAME select t)
                {
                    var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                    // th is the observed point's ground Z seen from this station. Example: Z
                    // 100.000, instrument height 1.500, AvgVD -2.300 and target height 0.200 give
                    // 99.000.
                    var th = ths.Z + ths.STATION_HIGHT + item.AvgVD - p.TargetHeight;

                    #region 已知测站中环
                    if (p.IsControlPoint)
                    {
                        // A control station with no target height yet gets one equal to th minus
                        // its known Z, and later sightings reuse that value.
                        if (!p.IsTargetHeightSet && p.IsStation) //点为控制点且是测站，未推算过镜高，则用中环反算
                        {
                            AdjustLogMsgBroadCast($"{thisStDatas.StationName}：推算{p.POINT_NAME}同轴棱镜Z = {th:F4}m\r\n");
                            AdjustLogMsgBroadCast($"{thisStDatas.StationName} : {p.POINT_NAME}已知点位中心Z = {p.Z:F4}m\r\n");
                            p.IsTargetHeightSet = true;
                            p.TargetHeight = (th - p.Z);
                            AdjustLogMsgBroadCast($"{thisStDatas.StationName} : {p.POINT_NAME} 同轴棱镜高 = {p.TargetHeight:F4} \r\n");
                        }
                    }
                    #endregion

                    else
                    {
                        // The linked earlier station, seen back from this one, gets its target
                        // height from the difference between th and its stored Z, but only the
                        // first time.
                        if (item.POINT_NAME == lst.POINT_NAME && !lst.IsTargetHeightSet)                     ////公共点推站心z、镜高===========================================================================
                        {
                            var z2 = th;
                            var th1 = z2 - lst.Z;

                            lst.TargetHeight = th1;
                            lst.IsTargetHeightSet = true;
                            item.TargetHeight = th1;

                            AdjustLogMsgBroadCast($"{lst.POINT_NAME}：推算测站同轴棱镜Z = {z2:F4}m\r\n");
                            string type = p.VerInferMode == VerInferMode.IsControlPoint ? "已知" : p.VerInferMode == VerInferMode.UseCpResection ? "由控制点后交" : "由后交";
                            AdjustLogMsgBroadCast($"{lst.POINT_NAME}：点位的Z值，{type}，为{lst.Z:F4}m\r\n");
                            AdjustLogMsgBroadCast($"{lst.POINT_NAME}：令棱镜高 ={z2:F4}m -{lst.Z:F4}m = {th1:F4}m\r\n");
                        }
                        else
                        {

                            // 测点是下一个测站
                            if (i + 1 < tra.OrderStDatas.Count && p.POINT_NAME == tra.OrderStDatas[i + 1].StationName)
                            {
                                // When the next station has a fixed Z, its target height is
                                // derived from this sighting instead of its Z being overwritten.
                                AdjustLogMsgBroadCast($"{thisStDatas.StationName}：推算测站{p.POINT_NAME}同轴棱镜Z  = {th:F4}m\r\n");
                                if (p.VerInferMode == VerInferMode.IsControlPoint || p.VerInferMode == VerInferMode.UseCpResection)
                                {
                                    var z1 = th;
                                    var th1 = z1 - p.Z;
                                    p.TargetHeight = th1;
                                    item.TargetHeight = th1;

                                    // The target height is marked as set only when this station is
                                    // itself anchored by control points. Otherwise a later station
                                    // may derive it again.
                                    p.IsTargetHeightSet = ths.VerInferMode == VerInferMode.IsControlPoint || ths.VerInferMode == VerInferMode.UseCpResection;
                                    string type = p.VerInferMode == VerInferMode.IsControlPoint ? "已知" : p.VerInferMode == VerInferMode.UseCpResection ? "由控制点后交" : "由后交";
                                    AdjustLogMsgBroadCast($"{p.POINT_NAME}：点位的Z值，{type}，为{p.Z:F4}m\r\n");
                                    AdjustLogMsgBroadCast($"{p.POINT_NAME}：令棱镜高 ={z1:F4}m -{p.Z:F4}m = {th1:F4}m\r\n");
                                    continue;
                                }
                            }

                            // A point already tied to the earlier station only has its discrepancy
                            // logged in millimetres. Its Z is left unchanged.
                            if (item.POINT_NAME == lst.POINT_NAME && lst.IsTargetHeightSet)
                                //如果是公共点且公共点设置过目标高，则把测站中环反算Z，用于观察高差情况
                                AdjustLogMsgBroadCast($"{item.POINT_NAME}： 测站{ths.POINT_NAME} 测量 Z 较差 {(p.Z - th) * 1000:F2}mm\r\n");
                            else
                            {
                                // A point that the linked station also observed keeps the Z it
                                // has, and only the difference from this station's value is
                                // logged.
                                if (lastStDatas.Datas.Exists(a => a.POINT_NAME == item.POINT_NAME))
                                    AdjustLogMsgBroadCast($"{item.POINT_NAME}： 测站{ths.POINT_NAME} - 测站{lst.POINT_NAME} 公共点测量 Z 较差 {(p.Z - th) * 1000:F2}mm\r\n");
                                else
                                {
                                    // A point seen for the first time takes this station's value.
                                    // If it is the next station, the next iteration then resolves
                                    // its instrument height through calCurrentStHeight.
                                    p.VerInferMode = VerInferMode.BySt;
                                    p.Z = th;
                                }
                            }
                        }
                    }
                }
                i++;
            }
        }
        #endregion

        #region 推算Z
        /// <summary>
        /// 后方交会计算测站Z
        /// </summary>
        /// <param name="thisStDatas"></param>
        /// <param name="ApproxiValues"></param>
        [Description("后方交会计算测站Z")]
        private void GetCpReverseZ(StDatas thisStDatas, List<InferApproCoord> ApproxiValues)
        {
            // The loop stops at the first control point it finds, so the count is only ever 0 or
            // 1. It works as a flag for whether this station observed any control point at all.
            int controlPointCount = 0;
            foreach (var item in thisStDatas.Datas)
            {
                var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                if (p.IsControlPoint)
                {
                    controlPointCount++;
                    break;
                }
            }

            if (controlPointCount == 0)
                return;

            AdjustLogMsgBroadCast("\r\n\r\n[" + thisStDatas.StationName + "]\r\n");

            InferApproCoord station = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == thisStDatas.StationName);
            List<double> zs = new List<double>();
            foreach (var item in thisStDatas.Datas)
            {                 
                var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                // The station's instrument-centre Z implied by this point is the point's Z minus
                // the measured height difference.
                var zConict = p.Z - item.AvgVD;

                // Only control points that are not stations contribute, since a control station's
                // target height may still be unknown.
                if (p.IsControlPoint && !p.IsStation)
                {
                    AdjustLogMsgBroadCast($"{item.POINT_NAME}：已知控制点推算{station.POINT_NAME}仪器中心 Z = {zConict:F4}m\r\n");
                    zs.Add(zConict);
                    if (station.IsControlPoint)
                    {
                        AdjustLogMsgBroadCast($"{item.POINT_NAME}：已知控制点推算已知测站{station.POINT_NAME} Z 较差 = {(zConict - station.Z) * 1000:F2}mm\r\n");
                    }

                }
            }
            // If the only control points observed are stations, a message is logged and the
            // station is left untouched.
            if (zs.Count == 0)
            {
                AdjustLogMsgBroadCast("未有后视非测站控制点");
                return;
            }

            // Worked example: control A at 50.000 with AvgVD 2.000 gives 48.000, and control B at
            // 52.010 with AvgVD 4.000 gives 48.010, for a mean of 48.005.
            double zAvg = zs.Average();

            // A control station keeps its known Z. For it, the loop above only logs the
            // discrepancies.
            if (station.IsControlPoint)
                return;

            // The averaged instrument-centre Z is stored as the station's Z, and its instrument
            // height stays 0 from the reset.
            station.VerInferMode = VerInferMode.UseCpResection;
            station.Z = zAvg;

            AdjustLogMsgBroadCast($"{station.POINT_NAME}：测站仪器中心为点位中心，后交Z均值 = {station.Z:F4}m\r\n");
            foreach (var item in thisStDatas.Datas)
            {
                var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                // Residuals are logged for every control point observed, control stations
                // included.
                var zConict = station.Z + item.AvgVD;
                if (p.IsControlPoint)
                {
                    AdjustLogMsgBroadCast($"{item.POINT_NAME}：反算 Z 残差 = {(zConict - p.Z) * 1000:F2}mm\r\n");
                }
            }
        }

        /// <summary>
        /// 计算非后交测站的仪器高
        /// </summary>
        /// <param name="thisStDatas"></param>
        /// <param name="lastStDatas"></param>
        /// <param name="ApproxiValues"></param>
        [Description("计算非后交测站的仪器高")]
        private void calCurrentStHeight(StDatas thisStDatas, StDatas lastStDatas, IEnumerable<InferApproCoord> ApproxiValues)
        {
            // The station's stored Z is its prism Z, so it is taken as the instrument centre with
            // height 0. The mean offset to the earlier station's readings of the shared points
            // then becomes the instrument height.
            AdjustLogMsgBroadCast(thisStDatas.StationName + "：同轴棱镜 Z 已被推算，测站仪器中心高未知，假设为0\r\n");
            InferApproCoord approxiTh = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == thisStDatas.StationName);
            InferApproCoord approxiLs = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == lastStDatas.StationName);

            var pbs = GetPublicPoints(thisStDatas, lastStDatas);

            double height_sum = 0;
            foreach (var item in pbs)
            {
                var lst = lastStDatas.Datas.FirstOrDefault(t => t.POINT_NAME == item);
                var ths = thisStDatas.Datas.FirstOrDefault(t => t.POINT_NAME == item);
                // Example: earlier station Z 100.000, instrument height 1.500 and AvgVD -2.000
                // give 99.500. This station's Z 98.000 plus AvgVD 0.900 gives 98.900, so the
                // height is 0.600.
                var zConict = approxiLs.Z + approxiLs.STATION_HIGHT + lst.AvgVD;
                var th = approxiTh.Z + 0 + ths.AvgVD;
                var height = zConict - th;
                height_sum += height;
                AdjustLogMsgBroadCast($"{item} : {approxiTh.POINT_NAME}仪器中心测得的Z - {approxiLs.POINT_NAME}仪器中心测得的Z = {th:F4} - {zConict:F4}  = {height:F4}m\r\n");
            }
            // Divides by the shared-point count. When there are no shared points, as on the
            // opposite-sighting path, the instrument height is left as it is.
            if (pbs.Count == 0) return;
            // Setting the mode moves the station off BySt, and the main loop then adds
            // STATION_HIGHT to this station's Z for every later sighting.
            approxiTh.STATION_HIGHT = height_sum / pbs.Count;
            approxiTh.VerInferMode = VerInferMode.UsePublicPointResection;
            AdjustLogMsgBroadCast($"{approxiTh.POINT_NAME}：仪器高 = 仪器中心垂直高 - 棱镜中心垂直高 = 均值{approxiTh.STATION_HIGHT:F4}m\r\n");

        }

        /// <summary>
        /// Pairs the same point's observation from the previous station and from the current one.
        /// Its name is read from the previous-station side.
        /// </summary>
        private class PubPointPair
        {
            public string POINT_NAME { get { return this.LastStP.POINT_NAME; } }
            public IAdjData LastStP { set; get; }
            public IAdjData ThisStP { set; get; }
        }

        /// <summary>
        /// 公共点交会计算测站Z
        /// </summary>
        /// <param name="thisStDatas"></param>
        /// <param name="lastStDatas"></param>
        /// <param name="ApproxiValues"></param>
        [Description("公共点交会计算测站Z")]
        private void GetPbReverseZ(StDatas thisStDatas, StDatas lastStDatas, List<InferApproCoord> ApproxiValues)
        {
            // This uses the shared points' Z as it stands at call time, that is, values fixed by
            // control points or set by earlier stations.
            InferApproCoord station = ApproxiValues.FirstOrDefault(s => s.POINT_NAME == thisStDatas.StationName);
            var pbs = GetPublicPoints(thisStDatas, lastStDatas);
            List<double> zs = new List<double>();
            foreach (var item in pbs)
            {
                var ck = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item);
                var pa = thisStDatas.Datas.FirstOrDefault(t => t.POINT_NAME == item);
                // Example: a shared point at 99.000 observed with AvgVD -1.000 gives a station Z
                // of 100.000.
                double z = ck.Z - pa.AvgVD;
                AdjustLogMsgBroadCast($"{item}：公共点推算测站仪器中心{station.POINT_NAME} Z = {z:F4}m\r\n");
                zs.Add(z);
            }
            // With no shared points, such as a link made only by mutual sighting, the station's Z
            // is left unchanged.
            if (zs.Count == 0) return;
            double zAvg = zs.Average();

            // A control station keeps its known Z, and only the per-point values above are logged.
            if (station.IsControlPoint)
                return;

            // Tagged as a shared-point resection, so the main loop does not treat this station
            // as anchored by control points.
            station.VerInferMode = VerInferMode.UsePublicPointResection;
            station.Z = zAvg;

            AdjustLogMsgBroadCast($"{station.POINT_NAME}：测站仪器中心 Z 均值 = {station.Z:F4}m\r\n");
            foreach (var item in thisStDatas.Datas)
            {
                var p = ApproxiValues.FirstOrDefault(a => a.POINT_NAME == item.POINT_NAME);
                // Residuals compare the new station Z plus the height difference with each
                // observed control point's known Z.
                var zConict = station.Z + item.AvgVD;
                if (p.IsControlPoint)
                {
                    AdjustLogMsgBroadCast($"{item.POINT_NAME}：反算 Z 残差 = {(zConict - p.Z) * 1000:F2}mm\r\n");
                }
            }
        }

        /// <summary>
        /// 是否对向观测
        /// </summary>
        /// <param name="thisStDatas"></param>
        /// <param name="stDatas"></param>
        /// <returns></returns>
        [Description("是否对向观测")]
        private bool isMeasureOpp(StDatas thisStDatas, StDatas stDatas)
        {
            // Returns true when either station has an observation named after the other station,
            // that is, when one sighted the other.
            return thisStDatas.Datas.FirstOrDefault(t => t.POINT_NAME == stDatas.StationName) != null ||
                            stDatas.Datas.FirstOrDefault(t => t.POINT_NAME == thisStDatas.StationName) != null;
        }
        #endregion

        #region 计算测站公共点
        /// <summary>
        /// Returns distinct names observed from both stations, in order of first appearance in
        /// lastStDatas. The list is empty when there is no overlap.
        /// </summary>
        private List<string> GetPublicPoints(StDatas lastStDatas, StDatas thisStDatas)
        {
            List<string> pbs = new List<string>();
            foreach (var l in lastStDatas.Datas)
            {
                foreach (var t in thisStDatas.Datas)
                {
                    // The Contains check stops a name that appears more than once in either
                    // station from being added twice.
                    if (l.POINT_NAME == t.POINT_NAME && !pbs.Contains(l.POINT_NAME))
                        pbs.Add(l.POINT_NAME);
                }
            }
            return pbs;
        }
        #endregion
    }

}

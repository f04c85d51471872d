/*
 * Runs one cycle's network adjustment through BaseAdjustor and writes the adjusted values back
 * onto the raw CulCyc observation records. The public CalOneCycDatas logs the settings and calls
 * its overload, which relays BaseAdjustor's progress and log events and runs NEZInDirectAdjust on
 * input.GetPackage(). On success, ArrangeResults copies distances, angles and coordinates onto
 * each record, then recomputes azimuths per station. It then measures each record against its
 * study point and appends one record per station. SetAdjustResultToCycData has to run before
 * CorrectAng, because CorrectAng reads the AdjustAngle it fills in. GetGetConditionNumber builds
 * the same package separately, only to report a condition number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class DirectionNetAdjustor
    {
        /// <summary>
        /// Read by ShowAdjMsg and the instance CalOneCycDatas; the parameterless constructor leaves
        /// it unset, so those methods need an instance built with a CalParam.
        /// </summary>
        private readonly CalParam CalParam;

        /// <summary>
        /// Carries a message plus this adjustor as sender; BaseAdjustor's own log messages are
        /// forwarded through it as well.
        /// </summary>
        public event Action<string, object> AdjustLogMsgEvent;
        public event ProgressChange OnProgressChanged;
        public bool IsLogDetail { get; set; }
        private void AdjustLogMsgBroadCast(string str)
        {
            AdjustLogMsgEvent?.Invoke(str, this);
        }

        public DirectionNetAdjustor(TMOS_DAL.MODEL.CalParam task)
        {
            CalParam = task;
        }

        public DirectionNetAdjustor()
        {
        }

        /// <summary>
        /// 根据平差结果设置未平差的测量数据，从而计算点位高差
        /// 设置每个原始测站、测量点的平差后平面和高程气象数据
        /// </summary>
        /// <param name="UnAdjustCycData">未平差数据源</param>
        /// <param name="Package">观测数据打包</param>
        public static void SetAdjustResultToCycData(List<CulCyc> UnAdjustCycData, TotalAdjResultPackage Package)
        {
            // Coordinates are matched by point name only, while distance and angle data are
            // matched by both target and station name; the first match wins and a missing match
            // leaves those properties untouched.
            foreach (var c in UnAdjustCycData)
            {
                /*---------------------获取观测值和改正值-----------------------*/
                //获取平差nez结果
                var p1 = Package.AdjResults.FirstOrDefault(a => a.POINT_NAME == c.POINT_NAME);
                //获取测站点的hd vd
                var hd = Package.HdDatas.FirstOrDefault(h => h.TargetName == c.POINT_NAME && h.StationName == c.StationName);
                var har = Package.HarDatas.FirstOrDefault(h => h.TargetName == c.POINT_NAME && h.StationName == c.StationName);
                var vd = Package.VdDatas.FirstOrDefault(h => h.TargetName == c.POINT_NAME && h.StationName == c.StationName);
                /*---------------------  设置属性  -----------------------*/
                if (hd != null)
                {
                    c.AvgHD = hd.AvgHD;
                    c.Vhd = hd.Vhd;
                }

                if (har != null)
                {
                    c.AdjustAngle = har.AdjustAngle;
                    c.Vhar = har.Vhar;
                }

                if (vd != null)
                {
                    c.AvgVD = vd.AvgVD;
                    c.Vvd = vd.Vvd;
                }

                if (p1 != null)
                {
                    c.N = p1.N;
                    c.E = p1.E;
                    c.Xn = p1.Xn;
                    c.Xe = p1.Xe;
                    c.AccX = p1.AccX;
                    c.AccY = p1.AccY;
                    c.AccXy = p1.AccXy;
                    c.Z = p1.Z;
                    c.Xz = p1.Xz;
                    c.AccZ = p1.AccZ;
                    // The NoProjection fields receive the same adjusted N, E and Z as the
                    // projected ones.
                    c.N_NoProjection = p1.N;
                    c.E_NoProjection = p1.E;
                    c.Z_NoProjection = p1.Z;
                }
            }
        }
        /// <summary>
        /// 设置 真值 测量角，测站点只计算了所有测量角度的平均值，并没有根据计算后的方位角来归零测量角
        /// </summary>
        /// <param name="OneCYCPoints"></param>
        /// <param name="AdjDatas"></param>
        public static void CorrectAng(List<CulCyc> OneCYCPoints, List<BaseApproximateValue> AdjDatas)
        {
            // Each station group is handled only if the station itself has an adjusted position in
            // AdjDatas, since every azimuth is measured from it.
            foreach (var stDatas in OneCYCPoints.GroupBy(t => t.StationName)) //遍历每一站
            {
                var p = AdjDatas.FirstOrDefault(a => a.POINT_NAME == stDatas.Key);
                if (p == null)
                {
                    continue;
                }

                // The orientation offset is derived from this station's control-point observations
                // alone; empty correction and exclusion lists are passed, so no extra corrections
                // apply here.
                var dAng = BaseAdjustor.GetdAngle(stDatas.Where(c => c.IsControlPoint).ToList<IAdjData>(), AdjDatas,
                    new List<BaseHdVdHarCorrection>(), new List<BaseCenteringCorr>(),
                    new List<string>());

                // First pass: every target with an adjusted position gets the azimuth computed
                // from station coordinates to target coordinates.
                foreach (var d in stDatas)
                {
                    var t = AdjDatas.FirstOrDefault(a => a.POINT_NAME == d.POINT_NAME);
                    if (t == null)
                    {
                        continue;
                    }

                    d.dCorrectAzimuth = AngCoordCaculater.GetAzimuth(p.N, p.E, t.N, t.E);
                }

                // When an offset exists, non-control targets are overwritten with their adjusted
                // angle plus the offset, passed through CastAzimuth, while control targets keep
                // the coordinate azimuth.
                if (dAng != null)
                {
                    foreach (var d in stDatas)
                    {
                        if (!d.IsControlPoint)
                        {
                            d.dCorrectAzimuth = AngCoordCaculater.CastAzimuth(d.AdjustAngle + dAng.Value);
                        }
                    }
                }

                // Every record in the group gets the string form, including targets skipped above,
                // which keep whatever dCorrectAzimuth they already held.
                foreach (var d in stDatas)
                {
                    d.CorrectAzimuth = FormatHelper.DegreeAngToStringAng(d.dCorrectAzimuth);
                }
            }
        }

        /// <summary>
        /// Logs a table of the adjustment settings plus point and observation counts; the weighting
        /// column picks covariance, equal weights or independent precision.
        /// </summary>
        protected void ShowAdjMsg(AdjustInput input)
        {
            var msg = new ConsoleTable(2, 8);
            msg.SetTitle("平差设置");
            msg.SetColumns("归零角", "近似坐标", "平差模式", "附加约束条件", "定权方式", "计算后验精度", "总点数", "总数据量");
            msg.AddRow(CalParam.UseZeroAngle ? "使用" : "不使用",
                CalParam.ReCalStudyPoint ? "重新推算" : "不重新推算",
                CalParam.NezCombAdj ? "三维联合平差" : "平面高程分离平差",
                CalParam.IsUseAppendConstrain ? "使用" : "不使用",
                CalParam.SetWeightMethod == SetWeightMethod.Covariance ? "协方差定权" :
                CalParam.SetWeightMethod == SetWeightMethod.EqualRights ? "等权" : "独立精度定权",
                CalParam.CalAdjustAcc ? "计算" : "不计算", input.Csps.Count.ToString(),
                input.UnAdjustCycData.Count.ToString());
            AdjustLogMsgBroadCast(msg.ToString());
        }

        #region 平差    测试完成不动！！！！

        #region 计算一个周期内的数据

        /// <summary>
        /// 计算单站项目、多站有公共点或对测的项目
        /// </summary>
        /// <param name="input"></param>
        /// <param name="Result"></param>
        /// <returns></returns>
        [Description("计算单站项目、多站有公共点或对测的项目")]
        public QuariLor.CommonExecuteResult<TotalAdjResultPackage> CalOneCycDatas(AdjustInput input, out List<CulCyc> Result)
        {
            // The stopwatch spans logging, adjustment and arrangement, but the elapsed time is
            // only logged on success.
            var comRest = new CommonExecuteResult<TotalAdjResultPackage>();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            ShowAdjMsg(input);
            comRest.Content = CalOneCycDatas(input);
            // On failure Result is an empty list, the inner exception is copied up and IsSuccess
            // stays at its default.
            if (!comRest.Content.IsSuccess)
            {
                sw.Stop();
                Result = new List<CulCyc>();
                comRest.InnerException = comRest.Content.InnerException;
                return comRest;
            }

            // Result is built only from a successful package, so ArrangeResults never sees a
            // failed adjustment.
            Result = ArrangeResults(input, comRest.Content);
            sw.Stop();
            AdjustLogMsgBroadCast($"计算耗时(ms)：{sw.ElapsedMilliseconds}\r\n");
            comRest.IsSuccess = true;
            return comRest;
        }

        /// <summary>
        /// 整理数据，赋修改后值，对比学习点值
        /// </summary>
        /// <param name="input"></param>
        /// <param name="totalAdjResultPackage"></param>
        /// <returns></returns>
        [Description("整理数据，赋修改后值，对比学习点值")]
        public static List<CulCyc> ArrangeResults(AdjustInput input, TotalAdjResultPackage totalAdjResultPackage)
        {
            var tOneCycInfos = input.StInfos;
            var UnAdjustCycData = input.UnAdjustCycData;
            var csps = input.Csps;

            #region 将整理后的平差结果赋到原始数据库读出来未平差的数据表

            //设置未平差数据的属性
            SetAdjustResultToCycData(UnAdjustCycData, totalAdjResultPackage);
            //修改所有未平差数据的值，使人工观测值与视准轴改正后值一致
            CorrectAng(UnAdjustCycData,
                totalAdjResultPackage.AdjResults.Select(c => new BaseApproximateValue(c)
                    { POINT_NAME = c.POINT_NAME }).ToList());

            #endregion

            //为UnAdjustCycData设置其他属性
            AdjustorTool.ContractToSp(UnAdjustCycData, csps);
            return SetCulCycProperties(UnAdjustCycData, tOneCycInfos, csps, totalAdjResultPackage);
        }

        public TotalAdjResultPackage CalOneCycDatas(AdjustInput input)
        {
            // A new BaseAdjustor is created per call and the handlers are attached to it, so
            // repeated calls do not stack handlers on this class.
            BaseAdjustor baseAdjustor = new BaseAdjustor(CalParam)
            {
                IsLogDetail = IsLogDetail
            };
            baseAdjustor.ProcessChangeEvent += (max, value, msg) =>
            {
                OnProgressChanged?.Invoke(new ProgressDescription(max, value, msg));
            };
            baseAdjustor.AdjustLogMsgEvent += (msg, obj) => { AdjustLogMsgBroadCast(msg); };
            var package = input.GetPackage();
            // ReCalStudyPoint is passed through; ShowAdjMsg reports it as whether approximate
            // coordinates are recomputed.
            return baseAdjustor.NEZInDirectAdjust(package, CalParam.ReCalStudyPoint);
        }

        /// <summary>
        /// 设置 CulCyc 的一系列属性
        /// </summary>
        /// <param name="UnAdjustCycData"></param>
        /// <param name="tOneCycInfos"></param>
        /// <param name="csps"></param>
        /// <param name="adjRsult"></param>
        /// <returns></returns>
        public static List<CulCyc> SetCulCycProperties(List<CulCyc> UnAdjustCycData, List<StInfo> tOneCycInfos,
            List<IAdjIniPoint> csps, TotalAdjResultPackage adjRsult)
        {
            // Only records whose point name matches a study point enter Result; the others are
            // still updated below but are not returned.
            List<CulCyc> Result = new List<CulCyc>();

            //判断是否为控制点
            foreach (var c in UnAdjustCycData)
            {
                var sp = csps.FirstOrDefault(s => s.POINT_NAME == c.POINT_NAME);
                if (sp != null)
                {
                    c.IsControlPoint = sp.IsControlPoint;
                    c.IsVerControlPoint = sp.IsVerControlPoint;
                    Result.Add(c);
                }
            }

            //赋无投影数据
            foreach (var a in adjRsult.AdjResults)
            {
                // Unlike the first-match lookups elsewhere, this writes the adjusted N, E and Z to
                // every record carrying that point name.
                foreach (var o in UnAdjustCycData)
                {
                    if (a.POINT_NAME == o.POINT_NAME)
                    {
                        o.N_NoProjection = o.N = a.N;
                        o.E_NoProjection = o.E = a.E;
                        o.Z_NoProjection = o.Z = a.Z;
                    }
                }
            }

            //加入测站数据
            foreach (var oneCycPoint in tOneCycInfos)
            {
                // One station record is made per StInfo whose station has an adjusted position;
                // stations without one are omitted.
                var stResul = adjRsult.AdjResults.FirstOrDefault(b => b.POINT_NAME == oneCycPoint.STATION_NAME);
                if (stResul == null)
                {
                    continue;
                }

                var p = new CulCyc(stResul);
                p.N_NoProjection = stResul.N;
                p.E_NoProjection = stResul.E;
                p.Z_NoProjection = stResul.Z;
                p.PointId = oneCycPoint.PointId;
                p.TaskId = oneCycPoint.TaskId;
                // Offsets are in thousandths of the coordinate unit: adjusted N 100.0123 against
                // StInfo N 100.0100 gives SpdN 2.3.
                p.SpdN = (p.N - oneCycPoint.N) * 1000;
                p.SpdE = (p.E - oneCycPoint.E) * 1000;
                p.SpdZ = (p.Z - oneCycPoint.Z) * 1000;
                p.IsStationPoint = true;
                // The cycle number comes from the first observation record, so this line requires
                // UnAdjustCycData to be non-empty whenever a station matched.
                p.CYC = UnAdjustCycData[0].CYC;
                p.Time = oneCycPoint.Time;
                Result.Add(p);
            }

            return Result;
        }
        #endregion


        public static string SetString(object obj)
        {
            return FormatHelper.SetString(obj);
        }

        /// <summary>
        /// Prepares the observations the same way as an adjustment (pruning approximate values,
        /// building distance, angle and vertical task lists) and returns the condition number in
        /// the result's Content.
        /// </summary>
        public static CommonExecuteResult<double> GetGetConditionNumber(AdjustInput input)
        {
            var comRest = new CommonExecuteResult<double>();
            var p = input.GetPackage();
            BaseAdjustor.RemoveUnNecessaryApproValues(input.UnAdjustCycData.ToList<IAdjData>(), p.CycApproValues);
            // These preparation steps run outside the try block, so exceptions from them reach the
            // caller instead of being stored in InnerException.
            new BaseAdjustor(input.CalParam).InitialHarHdDatas(input.UnAdjustCycData.ToList<IAdjData>(), p.StPrecisions,
                p.CycApproValues, p.HdVdHarCorrections, p.CenteringCorrections, p.HarExcludeDatas, p.HDExcludeDatas,
                out var hTasks, out var hartask, out var vTask);
            try
            {
                // The condition number is computed with a default BaseCalParam, not with
                // input.CalParam used for preparation.
                var adjustor = new BaseAdjustor(new BaseCalParam());
                comRest.Content = adjustor.GetConditionNumber(hTasks, hartask, vTask, p.CycApproValues);
                comRest.IsSuccess = true;
                return comRest;
            }
            catch (Exception e)
            {
                comRest.InnerException = e;
                return comRest;
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds nothing to the base class; it only forwards the CalParam to the base constructor.
    /// </summary>
    public class DirectionNetAdjustor_NT : DirectionNetAdjustor
    {
        public DirectionNetAdjustor_NT(CalParam task) : base(task)
        {
        }
    }

    public static class AdjustorTool
    {
        /// <summary>
        /// Extension method: for each record whose PointId equals a study point's ID, stores the N,
        /// E and Z differences times 1000, e.g. Z 5.004 against 5.000 gives SpdZ 4. Unmatched
        /// records keep their previous values.
        /// </summary>
        public static void ContractToSp<T>(this List<T> datas, List<IAdjIniPoint> studyPoits) where T : Cyc
        {
            foreach (var d in datas)
            {
                var pSp = studyPoits.FirstOrDefault(p => p.ID == d.PointId);
                if (pSp != null)
                {
                    d.SpdN = (d.N - pSp.N) * 1000;
                    d.SpdE = (d.E - pSp.E) * 1000;
                    d.SpdZ = (d.Z - pSp.Z) * 1000;
                }
            }
        }
    }
}

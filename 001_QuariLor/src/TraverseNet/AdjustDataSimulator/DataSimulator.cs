/*
 * Generates simulated total-station observations for a traverse network from known point
 * coordinates, a per-path accuracy design and optional per-point displacements. GetSimulatorDatas
 * walks the stations and shifts each station's coordinates by that point's displacement.
 * GetTargets then supplies the displaced targets reached by that station's paths, and
 * AngCoordCaculater.SetPointsAngleSD is run on them. getSimulatorDatas adds random errors and any
 * path appends, then reduces the directions to the smallest one. Displacements and distance
 * appends are in millimeters, angle errors and appends in seconds; they are divided down to meters
 * and degrees before use.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustAdjutor;

namespace QuariLor.TraverseNet.AdjustDataSimulator
{
    public class DataSimulatorBLL
    {
        /// <summary>
        /// 从导线的观测关系中推算得到所有的目标点坐标
        /// </summary>
        /// <param name="StationName"></param>
        /// <param name="MeasurePaths"></param>
        /// <param name="CsPoints"></param>
        /// <param name="oneCycPointDisplaces"></param>
        /// <returns></returns>
        public static List<ApproMsp> GetTargets(string StationName
            , List<MyMeasurePath> MeasurePaths
            , List<BaseCsPoint> CsPoints, List<PointDisplace> oneCycPointDisplaces)
        {
            // Point1 is the station end of a path; MyMeasurePath.StationName returns the same
            // value.
            var stationPaths = MeasurePaths.FindAll(p => p.Point1 == StationName);
            var targets = new List<ApproMsp>();
            foreach (var stPath in stationPaths)
            {
                var csp = CsPoints.Find(p => p.POINT_NAME == stPath.Point2);
                // Targets missing from CsPoints are skipped, and a second path to the same target
                // adds nothing, so each target appears once per station.
                if (csp != null&&!targets.Exists(p=>p.POINT_NAME==csp.POINT_NAME))
                {
                    // A new point is built so the displacement below changes only this copy, not
                    // the CsPoints entry that other stations also read.
                    BaseCsPoint tempCp = new BaseCsPoint()
                    {
                        POINT_NAME = csp.POINT_NAME
                       ,
                        N = csp.N
                      ,
                        E = csp.E
                      ,
                        Z = csp.Z
                      ,
                        TargetHeight = csp.TargetHeight
                      ,
                        IsStation = csp.IsStation
                      ,
                        IsControlPoint = csp.IsControlPoint
                    };
                    bool hasMove = false;
                    // Only the first displacement entry with this name is applied; dN = 5 (mm)
                    // moves N by 0.005.
                    foreach (var item in oneCycPointDisplaces)
                    {
                        if (item.POINT_NAME==stPath.Point2)
                        {
                            tempCp.N += item.dN / 1000;
                            tempCp.E += item.dE / 1000;
                            tempCp.Z += item.dZ / 1000;
                            hasMove = true;
                            break;
                        }
                    }
                    // IsAddCoordinteError marks targets whose coordinates were shifted.
                    targets.Add(new ApproMsp(tempCp, StationName) { IsAddCoordinteError = hasMove });
                }
            }
            return targets;
        }

        /// <summary>
        /// 模拟观测数据,仅用于典型的近似导线，即没有超短边控制，且每个环至少有一个测站(如果坐标比较远，可能会模拟失败)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="measurePaths">单期观测的精度设计</param>
        /// <param name="baseCsPoints">单期控制点成果</param>
        /// <param name="StInfos">网中所有的测站信息</param>
        /// <param name="oneCycPointDisplaces">单期点位移参数</param>
        /// <returns></returns>
        public static List<T> GetSimulatorDatas<T>(List<MyMeasurePath> measurePaths
            , List<BaseCsPoint> baseCsPoints, List<IStInfo> StInfos
            , List<PointDisplace> oneCycPointDisplaces) where T : BaseSimulatorData, new()
        {
            var allSourceDatas = new List<T>();
            foreach (var st in StInfos)
            {
                var msps = GetTargets(st.STATION_NAME, measurePaths, baseCsPoints, oneCycPointDisplaces);
            
                // The station position is copied and displaced the same way as targets, leaving
                // the StInfos entry unchanged.
                TsStInfo stinfo1 = new TsStInfo()
                {
                    N = st.N,
                    E = st.E,
                    Z = st.Z,
                    STATION_HIGHT = st.STATION_HIGHT,

                };
                foreach (var item in oneCycPointDisplaces)
                {
                    if (item.POINT_NAME==st.STATION_NAME)
                    {
                        stinfo1.N+=item.dN/1000;
                        stinfo1.E+=item.dE/1000;
                        stinfo1.Z+=item.dZ/1000;
                        break;
                    }
                }
                // Called before getSimulatorDatas reads the expected angles and distance from
                // msps.
                AngCoordCaculater.SetPointsAngleSD(stinfo1, msps.ToArray());
                // Only this station's paths are passed on; results are appended in StInfos order.
                var sourceData = getSimulatorDatas<T>(msps, measurePaths.Where(s => s.StationName == st.STATION_NAME));
                allSourceDatas.AddRange(sourceData);
            }
            return allSourceDatas;

        }
        /// <summary>
        /// 模拟观测的原始数据，若观测路径上有附加改正，则加上
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="msps"></param>
        /// <param name="measurePaths"></param>
        /// <returns></returns>
        public static List<T> getSimulatorDatas<T>(List<ApproMsp> msps
           , IEnumerable<MyMeasurePath> measurePaths) where T : BaseSimulatorData, new()
        {
            var result = new List<T>();
            // The early return is needed because Min further down throws on an empty sequence.
            if (msps.Count == 0)
            {
                return result;
            }
            foreach (var msp in msps)
            {
                T tempSd = new T()
                {
                    POINT_NAME = msp.POINT_NAME,
                    TargetHeight = msp.TargetHeight,
                    StationName = msp.StationName,
                    IsControlPoint = msp.IsControlPoint,
                    IsAddCoordinteError = msp.IsAddCoordinteError
                };
                var path = measurePaths.FirstOrDefault(s => s.POINT_NAME == msp.POINT_NAME && s.StationName == msp.StationName);
                var harAccYe = path.AngleAcc;
                var sdAcc = path.SdAcc;
                tempSd.NoErrorHar = msp.ExpectedLHar;
                tempSd.NoErrorVar = msp.ExpectedLVar;
                tempSd.NoErrorSd = msp.ExpectedSd;
                tempSd.NoErrorHd = AngCoordCaculater.GetHD(tempSd.NoErrorSd, tempSd.NoErrorVar);
                tempSd.NoErrorVd = AngCoordCaculater.GetVD(tempSd.NoErrorSd, tempSd.NoErrorVar);

                // The vertical angle error uses the same angle accuracy as the horizontal one; the
                // distance error uses the path's SdAcc.
                tempSd.HarError = MathTool.GetRandomError(harAccYe);
                tempSd.VarError = MathTool.GetRandomError(harAccYe);
                tempSd.SdError = MathTool.GetRandomError(sdAcc);
                // Errors are converted before adding: seconds / 3600 to degrees, millimeters /
                // 1000 to meters. Example: VarError = 1.8 adds 0.0005°, and SdError = 2 adds
                // 0.002. AvgHD and AvgVD are derived from the noisy distance and vertical angle,
                // so both carry both errors.
                tempSd.dAvgVar = tempSd.NoErrorVar + tempSd.VarError / 3600;
                tempSd.dAvgSD = tempSd.NoErrorSd + tempSd.SdError / 1000;
                tempSd.AvgHD = AngCoordCaculater.GetHD(tempSd.dAvgSD, tempSd.dAvgVar);
                tempSd.AvgVD = AngCoordCaculater.GetVD(tempSd.dAvgSD, tempSd.dAvgVar);
                tempSd.dAvgHar = tempSd.NoErrorHar + tempSd.HarError / 3600;
                // Appends go onto the derived distances, not the slope distance. CastAzimuth is
                // applied only in this branch.
                if (path!=null)
                {
                    tempSd.AvgHD += path.HdAppend / 1000;
                    tempSd.AvgVD += path.VdAppend / 1000;
                    tempSd.dAvgHar += path.HarAppend / 3600;
                    tempSd.dAvgHar = AngCoordCaculater.CastAzimuth(tempSd.dAvgHar);
                }

                tempSd.dAvgZeroAng = tempSd.dAvgHar;
                tempSd.ChCount = 1;
                result.Add(tempSd);
            }
            // Each direction is reduced by the smallest one, so that target reads 0; directions
            // 30°, 100° and 250° become 0°, 70° and 220°.
            double minZeroHar = result.Min(s => s.dAvgHar);
            foreach (var item in result)
            {
                var tempSd = item;
                tempSd.dAvgZeroAng = tempSd.dAvgZeroAng - minZeroHar;
                if (tempSd.dAvgZeroAng < 0)
                {
                    tempSd.dAvgZeroAng = tempSd.dAvgZeroAng + 360;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 用于模拟数据的导线观测
    /// </summary>
    public class MyMeasurePath : IMeasurePath,IPointObsParmeters,INotifyPropertyChanged
    {

        /// <summary>
        /// 测站名
        /// </summary>
        public string Point1 { get; set; }
        /// <summary>
        /// 目标点名
        /// </summary>
        public string Point2 { get; set; }

        /// <summary>
        /// 水平距离附加改正，单位：mm
        /// </summary>
        public double HdAppend { get; set; } = 0;
        /// <summary>
        /// 垂直距离附加改正，单位：mm
        /// </summary>
        public double VdAppend { get; set; } = 0;
        /// <summary>
        /// 水平角附加改正，单位：秒
        /// </summary>
        public double HarAppend { get; set; } = 0;

        /// <summary>
        /// Aliases of Point1 and Point2, so filters on either name see the same values.
        /// </summary>
        public string StationName => Point1;

        public string POINT_NAME =>Point2;

        /// <summary>
        /// 全站仪测相应目标的测距标准差，单位：mm
        /// </summary>
        public double SdAcc { get; set; } = 1;
        /// <summary>
        /// 全站仪测相应目标的测角标准差，单位：秒
        /// </summary>
        public double AngleAcc { get; set; } = 1;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The auto-property setters raise nothing, so callers raise these five notifications after
        /// changing accuracies or appends.
        /// </summary>
        public void RisPropertyChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SdAcc"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AngleAcc"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HdAppend"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VdAppend"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HarAppend"));
        }
    }
    /// <summary>
    /// 用于数据模拟点位移参数
    /// </summary>
    public class PointDisplace : INotifyPropertyChanged
    {
        /// <summary>
        /// dN, dE and dZ are in millimeters; the simulator divides them by 1000 before adding them
        /// to N, E and Z.
        /// </summary>
        public string POINT_NAME { get; set; }
        public double dN { get; set; }
        public double dE { get; set; }
        public double dZ { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
        public void RisPropertyChanged()
        {
            // Reflection lists every public property, so one notification goes out per property,
            // including POINT_NAME.
            System.Reflection.PropertyInfo[] pinfo = this.GetType().GetProperties();
            foreach (var item in pinfo)
            {
                risPropertyChanged(item.Name);
            }
        }
    }
}

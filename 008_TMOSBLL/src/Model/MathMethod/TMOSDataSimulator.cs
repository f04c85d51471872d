/*
 * Simulates direction-net observations from known point coordinates, packages them as adjustment
 * input, and measures how much each control or station point affects the adjustment.
 * GetSimulatorDatas turns measure paths into station infos, simulated observations and the list of
 * points they touch. ConvertList and ConvertToOrgldList map simulated records to two observation
 * formats by matching point names. GetCpEffectValues runs one baseline adjustment through
 * SimulatorDatasPackage.ToInput and DirectionNetAdjustor, then re-adjusts cloned inputs with one
 * point left out at a time and summarises the shifts with MidValue medians.
 */
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustDataSimulator;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using QuariLor;
using TMOS_BLL.Model.MathMethod.Adjust;
using QuariLor.TraverseNet.Model;
using System.Threading.Tasks;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// 观测数据模拟器
    /// </summary>
    public static class TMOSDataSimulator
    {
        /// <summary>
        /// Only Point1 names that match a CsPoints entry by POINT_NAME become stations; unmatched
        /// station names are silently dropped.
        /// </summary>
        public static SimulatorDatasPackage GetSimulatorDatas
            (List<MyMeasurePath> measurePaths,
             List<StudyPoint> CsPoints,
             List<PointDisplace> oneCycPointDisplaces)
        {
            SimulatorDatasPackage result = new SimulatorDatasPackage();

            List<TsStInfo> StInfos = new List<TsStInfo>();

            var ste1s = measurePaths.Select(s => s.Point1).Distinct();

            List<StudyPoint> HasStationPoints = new List<StudyPoint>();

            //配置测站信息
            foreach (string st in ste1s)
            {
                StudyPoint sp = CsPoints.Find(s => s.POINT_NAME == st);

                if (sp != null)
                {
                    StInfos.Add(new TsStInfo(sp) { PointId = sp.ID });
                    HasStationPoints.Add(sp);
                }
            }
            // The station infos are passed to the simulator as the IStInfo interface; the concrete
            // TsStInfo list is kept for building StInfo records at the end.
            var baseStinfos = StInfos.ToList<IStInfo>();

            //根据定向网坐标计算原始观测数据集
            var SimuDatas = DataSimulatorBLL.GetSimulatorDatas<BaseSimulatorData>(measurePaths, CsPoints.ToList<BaseCsPoint>(), baseStinfos, oneCycPointDisplaces);

            // Station points go in first, then every target point the simulator actually produced
            // data for, so the list holds no duplicates and keeps stations at the front.
            List<StudyPoint> HasCsPoints = new List<StudyPoint>();

            foreach (StudyPoint sp in HasStationPoints)
            {
                if (!HasCsPoints.Contains(sp))
                {
                    HasCsPoints.Add(sp);
                }
            }

            var point1s = SimuDatas.Select(p => p.POINT_NAME).Distinct();
            foreach (string pn in point1s)
            {
                // The target is looked up in the full CsPoints list by name.
                var findp = CsPoints.Find(p => p.POINT_NAME == pn);
                if (!HasCsPoints.Contains(findp))
                {
                    HasCsPoints.Add(findp);
                }
            }

            // Only points that appear as a station or as a simulated target are kept as starting
            // coordinates for the adjustment.
            result.UsefulCsps.AddRange(HasCsPoints.Select(t => ConvertSpTool.GetAdjIniPoint(t)));//有效坐标点

            // The station names let ConvertList flag observations whose target is itself a
            // station.
            result.ApproximateDatas.AddRange(ConvertList(SimuDatas, result.UsefulCsps, HasStationPoints.Select(s => s.POINT_NAME).ToList()));

            result.StInfos.AddRange(StInfos.Select(p => new StInfo(p)));//测站信息

            return result;
        }

        /// <summary>
        /// 将模拟器格式数据转换为通用格式数据
        /// </summary>
        /// <param name="Datas"></param>
        /// <param name="csPoints"></param>
        /// <param name="sts"></param>
        /// <returns></returns>
        public static List<CulCyc> ConvertList(IEnumerable<BaseSimulatorData> Datas, IEnumerable<IAdjIniPoint> csPoints, IEnumerable<string> sts)
        {
            // Produces one CulCyc per simulated record, in input order.
            List<CulCyc> result = new List<CulCyc>();
            foreach (var t in Datas)
            {
                // Horizontal distance and vertical difference are both derived from the averaged
                // slope distance and vertical angle.
                double hd = AngCoordCaculater.GetHD(t.dAvgSD, t.dAvgVar);
                double vd = AngCoordCaculater.GetVD(t.dAvgSD, t.dAvgVar);
                // Each target and station name must appear in csPoints, because the ID is read
                // straight from the FirstOrDefault match.
                CulCyc cyc = new CulCyc
                {
                    POINT_NAME = t.POINT_NAME,
                    StationName = t.StationName,
                    PointId = csPoints.FirstOrDefault(p => p.POINT_NAME == t.POINT_NAME).ID,
                    StationId = csPoints.FirstOrDefault(p => p.POINT_NAME == t.StationName).ID,

                    IsStationPoint = sts.Contains(t.POINT_NAME),
                    IsControlPoint = t.IsControlPoint,
                    TargetHeight = t.TargetHeight,
                    ChCount = t.ChCount,

                    HDApproximate = t.HDApproximate,
                    HDResidual = t.HDResidual,
                    AvgHD = hd,

                    VDApproximate = t.VDApproximate,
                    VDResidual = t.VDResidual,
                    AvgVD = vd,

                    HarResidual = t.HarResidual,
                    dAvgHar = t.dAvgHar,
                    AvgHar = t.dAvgHar.DegreeAngToStringAng(),
                    AzimuthApproximate = t.AzimuthApproximate,
                    AdjustAngle = t.dAvgHar,

                    dAvgZeroAng = t.dAvgZeroAng,

                    dAvgVar = t.dAvgVar,
                    dAvgSD = t.dAvgSD,
                };
                result.Add(cyc);
            }
            return result;
        }

        /// <summary>
        /// A leaner conversion than ConvertList: only names, IDs, target height and the raw
        /// averaged horizontal angle, vertical angle and slope distance are kept, with no derived
        /// distances.
        /// </summary>
        public static List<OriginalData> ConvertToOrgldList(IEnumerable<BaseSimulatorData> Datas, List<IAdjIniPoint> csPoints, List<string> sts)
        {
            List<OriginalData> result = new List<OriginalData>();
            foreach (var t in Datas)
            {
                OriginalData cyc = new OriginalData
                {
                    POINT_NAME = t.POINT_NAME,
                    StationName = t.StationName,
                    PointId = csPoints.Find(p => p.POINT_NAME == t.POINT_NAME).ID,
                    StationId = csPoints.Find(p => p.POINT_NAME == t.StationName).ID,
                    TargetHeight = t.TargetHeight,
                    Har = t.dAvgHar,
                    Var = t.dAvgVar,
                    SD = t.dAvgSD,
                };
                result.Add(cyc);
            }
            return result;
        }

        /// <summary>
        /// 获取C级方向网局部独立点影响值的方法
        /// </summary>
        /// <param name="MeasurePaths"></param>
        /// <param name="CsPoints"></param>
        /// <param name="onAdjustOneTime"></param>
        /// <returns></returns>
        public static LackingTest GetCpEffectValues(List<MyMeasurePath> MeasurePaths, List<StudyPoint> CsPoints, Action onAdjustOneTime)
        {
            // An empty result is returned if the baseline adjustment fails.
            LackingTest LackingTest = new LackingTest();

            // One CalParam instance is shared by the baseline run and every leave-one-out task.
            CalParam calParam = new CalParam()
            {
                UseIteration = true,
                CalAdjustAcc = false,
                ReCalStudyPoint = false,
                UseZeroAngle = false,
                NezCombAdj = true
            };
            // No point displacements are applied, so the simulated data describe the undisturbed
            // net that serves as the baseline.
            AdjustInput inputOrg = TMOSDataSimulator.GetSimulatorDatas(MeasurePaths, CsPoints, new List<PointDisplace>()).ToInput();
            DirectionNetAdjustor adjustor = new DirectionNetAdjustor(calParam);
            // Replaces the default CalParam that ToInput created.
            inputOrg.CalParam = calParam;
            var resultOrg = adjustor.CalOneCycDatas(inputOrg, out List<CulCyc> baseCycResults);
            if (!resultOrg.IsSuccess)
            {
                return LackingTest;
            }

            // Median of each point's 3D shift from its known position in the baseline adjustment.
            LackingTest.MedianWholePointToKnow = MidValue(baseCycResults.Select(t => Math.Sqrt(t.SpdN * t.SpdN + t.SpdE * t.SpdE + t.SpdZ * t.SpdZ)));

            // Only control points and station points are tested, once per distinct name.
            List<string> needPointNames = CsPoints.Where(s => s.IsControlPoint || s.IsStation).Select(s => s.POINT_NAME).Distinct().ToList();
            int perCount = 0;
            List<Task> tasks = new List<Task>();
            foreach (var s in needPointNames)
            {
                perCount++;
                // Each task adjusts its own copy of the data, so tasks never change inputOrg or
                // one another's input.
                tasks.Add(Task.Run(() =>
                {
                    AdjustInput input = new AdjustInput(calParam);
                    //构造算法输入（方向观测数据和起算点数据）
                    input.Csps.AddRange(inputOrg.Csps.Select(t => t.Clone()).ToList());
                    // Observations and station infos are cloned as well, because this task removes
                    // items from its lists.
                    input.UnAdjustCycData.AddRange(inputOrg.UnAdjustCycData.Select(t => t.Clone()).ToList());
                    input.StInfos.AddRange(inputOrg.StInfos.Select(t => CloneTool.Clone<StInfo>(t)).ToList());
                    input.CalParam = calParam;

                    // A point that is not a starting coordinate in the baseline input yields no
                    // LackingPoint.
                    var needPoint = input.Csps.Find(t => t.POINT_NAME == s);
                    if (needPoint == null)
                    {
                        return;
                    }

                    //如果该点不是测站点，将该点从起算数据中移除
                    if (!needPoint.IsStation)
                    {
                        // Station points stay as starting coordinates; only their observations as
                        // a target are removed below.
                        input.Csps.Remove(needPoint);
                    }

                    //将所有以改点作为目标点的方向值去除
                    var wantDeletes = input.UnAdjustCycData.Where(t => t.POINT_NAME == s).ToList();
                    // A point never observed as a target is skipped, since removing nothing would
                    // only repeat the baseline.
                    if (wantDeletes.Count < 1)
                    {
                        return;
                    }
                    foreach (var d in wantDeletes)
                    {
                        input.UnAdjustCycData.Remove(d);
                    }


                    //条件平差，获取改变结果值
                    DirectionNetAdjustor adjustor2 = new DirectionNetAdjustor(calParam);
                    var newResult = adjustor2.CalOneCycDatas(input, out List<CulCyc> cycs);
                    if (!newResult.IsSuccess)
                    {
                        return;
                    }

                    //差异计算
                    CalVariationBLL.This_Subtraction(cycs.ToList<IThisVariation>(),
                        baseCycResults.Select(t => new BaseVariationPoint(t)).ToList<IBaseVariationPoint>(), false);

                    // Points whose horizontal shift from the baseline is exactly zero are left out
                    // of both medians.
                    var nedCycs = cycs.Where(t => t.This_dNE != 0).ToList();

                    var lackingPoint = new LackingPoint()
                    {
                        PointName = s,
                        MediandNeToBase = MidValue(nedCycs.Select(t => Math.Abs(t.This_dNE))),
                        MediandNeToSp = MidValue(nedCycs.Select(t => Math.Sqrt(t.SpdN * t.SpdN + t.SpdE * t.SpdE)))
                    };
                    // Tasks add results concurrently, so the shared list is locked; the final
                    // order of LackingPoints follows task completion, not needPointNames.
                    lock (LackingTest.LackingPoints)
                    {
                        LackingTest.LackingPoints.Add(lackingPoint);
                    }
                }));

                // At most ten adjustments are queued before the loop blocks on them, keeping the
                // number running at once bounded.
                if (perCount >= 10)
                {
                    foreach (var task in tasks)
                    {
                        // The callback fires once per task, just before waiting on it, so a caller
                        // can count progress up to the number of tested points.
                        onAdjustOneTime?.Invoke();
                        task.Wait();
                    }

                    tasks.Clear();
                    perCount = 0;
                }

            }

            // Waits on the final partial batch, for example the last 3 tasks when 23 points are
            // tested.
            foreach (var task in tasks)
            {
                onAdjustOneTime?.Invoke();
                task.Wait();
            }

            return LackingTest;
        }

        /// <summary>
        /// Duplicates are removed before sorting, and the upper middle element is taken with no
        /// averaging: {3,1,2,2} becomes {1,2,3}, index 3/2 = 1, giving 2; {4,1,3,2} gives index 2,
        /// value 3.
        /// </summary>
        static double MidValue(this IEnumerable<double> valuse)
        {
            var _lst = valuse.Distinct();
            int _count = (int)(_lst.Count() / 2d);
            return _lst.OrderBy(t => t).ElementAt(_count);
        }
    }

    /// <summary>
    /// Result of GetCpEffectValues: the baseline median shift plus one entry per tested point that
    /// was re-adjusted successfully.
    /// </summary>
    public class LackingTest
    {
        /// <summary>
        /// Median of the 3D shifts of the baseline adjustment from the known coordinates.
        /// </summary>
        public double MedianWholePointToKnow { get; set; }
        public List<LackingPoint> LackingPoints { get; private set; } = new List<LackingPoint>();
    }

    public class LackingPoint
    {
        public string PointName { get; set; }

        /// <summary>
        /// 到基础方案的差异值的中位数
        /// </summary>
        public double MediandNeToBase { get; set; }

        /// <summary>
        /// 到对应点的偏差量的中位数
        /// </summary>
        public double MediandNeToSp { get; set; }
    }

    /// <summary>
    /// 构造器数据包
    /// </summary>
    public class SimulatorDatasPackage
    {
        public AdjustInput ToInput()
        {
            // A default CalParam is attached here; GetCpEffectValues overwrites it before
            // adjusting.
            AdjustInput result = new AdjustInput(new CalParam());
            result.StInfos.AddRange(StInfos);
            result.UnAdjustCycData.AddRange(ApproximateDatas);
            result.Csps.AddRange(UsefulCsps);
            return result;
        }

        /// <summary>
        /// 模拟器每测站点数据（用以测试录入集成测站数据的功能）
        /// </summary>
        public List<StInfo> StInfos { get; private set; } = new List<StInfo>();

        /// <summary>
        /// 模拟器近似值数据（用以测试观测数据统计界面、平差计算功能）
        /// </summary>
        public List<CulCyc> ApproximateDatas { get; private set; } = new List<CulCyc>();

        /// <summary>
        /// 在近似值条件下有效的坐标数据（用以测试数据的椭球大地坐标计算）
        /// </summary>
        public List<IAdjIniPoint> UsefulCsps { get; private set; } = new List<IAdjIniPoint>();
    }
}

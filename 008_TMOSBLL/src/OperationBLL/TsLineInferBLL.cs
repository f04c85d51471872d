/*
 * Parses total-station observation lines into per-station records, matches point names between
 * stations, and drives the inference of coordinates and heights. Records are grouped into
 * StationsData by station name, and the add, delete, rename and apply methods recompute the common
 * points each station shares with the others. Renames are proposed into ChangePointNamesData by
 * stripping ReplaceString, by longest shared substring, by distance geometry chained from a begin
 * station, or from an imported file. They take effect only through UpdateAutoPointNamePoints.
 * InferCoordAndHeight builds approximate coordinates, has control coordinates confirmed, and
 * passes averaged observations to CTraverseSorter and LineInferor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using TMOS_DAL.MODEL;
using System.ComponentModel;
using System.Text;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Holds the observation data, control-point choice and name-matching state of one inference
    /// session. Observers are told of changes through the observable collections and
    /// risPropertyChanged.
    /// </summary>
    public class TsLineInferBLL : AlveTix.OtherModel.MsgBroadcaster
    {
        /// <summary>
        /// Raised by InferCoordAndHeight with the approximate coordinates of the chosen control
        /// points. Whatever list the handler leaves in the args is used as the control coordinates,
        /// and setting IsCancel stops the inference before any traverse work.
        /// </summary>
        public Action<ConfirmCpCoordArgs> ConfirmCpCoordEvent;

        private OneStationData selectedStation;

        /// <summary>
        /// One entry per distinct station name; each entry's Datas holds every record observed from
        /// that station. Throughout the class a point counts as a station when an entry here
        /// carries its name.
        /// </summary>
        public ObservableRangeCollection<OneStationData> StationsData { get; } = new ObservableRangeCollection<OneStationData>();

        /// <summary>
        /// RisFinishInferHandle appends these to the corrections and point-name resets it passes to
        /// FinishInferHandle.
        /// </summary>
        [Description("同轴棱镜改正数")]
        public List<CoaxialPrismHdVdHarCorrection> CoaxialPrismHdVdHarCorrections { get; } = new List<CoaxialPrismHdVdHarCorrection>();

        /// <summary>
        /// Cleared at the start of InferCoordAndHeight and filled only when the whole inference
        /// succeeds; OutputSp, OutputSt and FinishInferHandle read it.
        /// </summary>
        public ObservableRangeCollection<InferApproCoord> InferResults { get; } = new ObservableRangeCollection<InferApproCoord>();

        /// <summary>
        /// Sorted union of station and point names, rebuilt by ArrangePointName;
        /// AutoAddControlPoint only accepts names listed here.
        /// </summary>
        public ObservableRangeCollection<string> PointNames { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// Names of the starting control points. InferCoordAndHeight refuses to run with none, and
        /// GetBaseApproximateValues sets IsControlPoint on every approximate coordinate whose name
        /// is listed.
        /// </summary>
        public ObservableRangeCollection<string> ControlPoints { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// Stations with known N, E and Z handed to AddInputDatasToStationDataList, kept once per
        /// station name with the first one winning. GetBaseApproximateValues copies them onto
        /// stations that are control points.
        /// </summary>
        private List<TsLineStation> referStations { get; } = new List<TsLineStation>();

        /// <summary>
        /// Records set aside during import: parsed lines with a zero vertical angle or no station
        /// name, and grouped records with a blank station. One record per point name is kept, with
        /// the newest replacing the older. GetBaseApproximateValues uses them as coordinates for
        /// stations that have no other source.
        /// </summary>
        private List<InputData> retainInputDatas { get; } = new List<InputData>();

        /// <summary>
        /// 替换字符串位于点名末尾
        /// </summary>
        public bool IsBackWard { get; set; } = true;

        /// <summary>
        /// 最大差异个字符
        /// </summary>
        public int MaxDiffChars { get; set; } = 2;

        /// <summary>
        /// 替换字符串
        /// </summary>
        public string ReplaceString { get; set; } = "#";

        /// <summary>
        /// true 代表使用点名精确匹配，false 采用字符串匹配
        /// </summary>
        public bool IsUseMatchPointName1 { get; set; } = false;

        /// <summary>
        /// When true, AutoUpdatePointName runs the distance-geometry chain from a begin station
        /// instead of either string-based matcher.
        /// </summary>
        public bool IsTotalAutoMatch { get; set; } = true;

        public bool IsImportMatch { get; set; } = false;

        /// <summary>
        /// 改名数据
        /// </summary>
        public ObservableRangeCollection<InputData> ChangePointNamesData { get; } = new ObservableRangeCollection<InputData>();

        /// <summary>
        /// Used by GetStationPublicPoints as the tolerance for every distance comparison between
        /// two stations. GetPointDistances uses it as the lower bound below which a pair of records
        /// is dropped. Distance differences are multiplied by 1000 before being compared with it.
        /// </summary>
        [Description("公共点之间的距离，两个测站之间的较差最大值，mm")]
        public double MaxPublicPointDisDiff { get; set; } = 5.0;

        /// <summary>
        /// Largest accepted difference, after the same ×1000 scaling, between the two GetHD values
        /// when FindNext looks for the records where two stations sighted each other.
        /// </summary>
        [Description("对向观测较差最大值，mm")]
        public double OppHdDiff { get; set; } = 5.0;

        /// <summary>
        /// selectInputData and the four fields below back the selection and editing properties. The
        /// edited name and corrections reach the selected record only through UpdateInputData.
        /// </summary>
        private InputData selectInputData;

        private string pointName;

        private double harCorrection;

        private double hdCorrection;

        private double vdCorrection;
        /// <summary>
        /// GetStationPublicPoints checks this after each candidate, so a running match can end
        /// early with the best result found so far. AutoUpdatePointName resets it to false before
        /// matching.
        /// </summary>
        public bool IsMatchStop { get; set; } = false;

        /// <summary>
        /// 初始化
        /// </summary>
        public TsLineInferBLL()
        {
            // The three providers wired here let TsLineCenterCorrectionBLL pull data from
            // StationsData on demand, so they see every edit made before it calls them.
            TsLineCenterCorrectionBLL = new TsLineCenterCorrectionBLL();
            TsLineCenterCorrectionBLL.StudyPointProvider = () =>
            {
                // The bool result is ignored. If a control station's coordinates are refused, the
                // partly built list is still returned.
                GetBaseApproximateValues(out List<InferApproCoord> apps);
                return apps;
            };

            // Given a station name and a point name, returns the averaged CulCyc of that point's
            // records at that station, or null when either the station or the point is missing.
            TsLineCenterCorrectionBLL.InputDataProvider = (st, pn) =>
            {
                var oneslines = StationsData.FirstOrDefault(t => t.StationName == st);
                if (oneslines == null)
                {
                    return null;
                }
                var inputData = oneslines.Datas.Where(t => t.POINT_NAME == pn);
                if (inputData.Count() > 0)
                {
                    return GetCulCyc(inputData);
                }
                return null;
            };


            // Builds candidate centering pairs within each station. Every grouped point is paired
            // with its nearest other point by AngCoordCaculater.GetHD, and the pair is kept only
            // when that distance is below maxDis.
            TsLineCenterCorrectionBLL.CenteringPairProvider = maxDis =>
            {
                var datas = new List<KeyValuePair<CulCyc, CulCyc>>();
                // stnames is a deferred LINQ query, so each Contains call below scans StationsData
                // again.
                var stnames = StationsData.Select(t => t.StationName);
                foreach (var stdata in StationsData)
                {
                    var pointGroups = stdata.Datas.GroupBy(t => t.POINT_NAME);
                    // One CulCyc per point name in this station, so repeated observations of a
                    // point take part once.
                    var pps = pointGroups.Select(t => GetCulCyc(t)).ToList();
                    foreach (var cp in pps)
                    {
                        var mindis = double.MaxValue;
                        CulCyc mincp = null;
                        //获取离自己最近的点
                        foreach (var ocp in pps)
                        {
                            if (cp.Equals(ocp))
                            {
                                continue;
                            }
                            double hd = AngCoordCaculater.GetHD(cp, ocp);
                            if (hd < mindis || mincp == null)
                            {
                                mindis = hd;
                                mincp = ocp;
                            }
                        }
                        // A station with a single grouped point has no neighbour; the break then
                        // leaves that station's loop and moves on to the next station.
                        if (mincp == null)
                        {
                            break;
                        }
                        KeyValuePair<CulCyc, CulCyc> newPair;
                        // When one side is a station name, the station becomes the Value and its
                        // neighbour the Key. If both are stations, cp is the Value.
                        if (stnames.Contains(cp.POINT_NAME))
                        {
                            newPair = new KeyValuePair<CulCyc, CulCyc>(mincp, cp);
                        }
                        else if (stnames.Contains(mincp.POINT_NAME))
                        {
                            newPair = new KeyValuePair<CulCyc, CulCyc>(cp, mincp);
                        }
                        else
                        {
                            //两个都不是测站，那么成对的时候采用标准差较大的，不确定性更高一些的
                            var C1Hd = AngCoordCaculater.GetHD(cp.dAvgSD, cp.dAvgVar);
                            var C2Hd = AngCoordCaculater.GetHD(mincp.dAvgSD, mincp.dAvgVar);
                            // Example: C1Hd 150.2 against C2Hd 80.5 gives the pair (mincp, cp), so
                            // the point with the larger GetHD result becomes the Value. On equal
                            // values cp is the Key.
                            if (C1Hd > C2Hd)
                            {
                                newPair = new KeyValuePair<CulCyc, CulCyc>(mincp, cp);
                            }
                            else
                            {
                                newPair = new KeyValuePair<CulCyc, CulCyc>(cp, mincp);
                            }
                        }
                        var pairHd = AngCoordCaculater.GetHD(newPair.Key, newPair.Value);
                        // Only pairs closer than maxDis are returned. With maxDis 0.01, a
                        // neighbour at 0.004 is kept and one at 0.02 is dropped.
                        if (pairHd < maxDis)
                        {
                            datas.Add(newPair);
                        }
                    }
                }
                return datas;
            };
        }

        /// <summary>
        /// Receives, in order, the inferred coordinates, the record and coaxial-prism corrections,
        /// the centering corrections held by TsLineCenterCorrectionBLL, and the point-name resets.
        /// Only RisFinishInferHandle raises it.
        /// </summary>
        public Action<IEnumerable<InferApproCoord>, IEnumerable<BaseHdVdHarCorrection>, IEnumerable<BaseCenteringCorr>, IEnumerable<BasePointNameResetSetting>> FinishInferHandle { get; set; }

        /// <summary>
        /// 引发完整的推断点信息
        /// </summary>
        public void RisFinishInferHandle()
        {
            // Collects one correction per station and point name from records with any nonzero
            // correction. For a point observed several times at a station, the first such record's
            // values are used.
            List<BaseHdVdHarCorrection> hdVdHarCorrections = new List<BaseHdVdHarCorrection>();
            List<BasePointNameResetSetting> pointNameResetSettings = new List<BasePointNameResetSetting>();

            foreach (var sl in StationsData)
            {
                foreach (var inputdata in sl.Datas)
                {
                    if (inputdata.HDCorrection == 0 && inputdata.VDCorrection == 0 && inputdata.HarCorrection == 0)
                    {
                        continue;
                    }
                    if (hdVdHarCorrections.Exists(t => t.StationName == inputdata.StationName && t.POINT_NAME == inputdata.POINT_NAME))
                    {
                        continue;
                    }
                    var hdvdhar = new BaseHdVdHarCorrection
                    {
                        POINT_NAME = inputdata.POINT_NAME,
                        StationName = inputdata.StationName,
                        HarAppend = inputdata.HarCorrection,
                        HdAppend = inputdata.HDCorrection,
                        VDAppend = inputdata.VDCorrection
                    };
                    hdVdHarCorrections.Add(hdvdhar);
                }
            }

            //修正点名
            foreach (var sl in StationsData)
            {
                // A record whose OrglPointName is set and differs from its current name becomes a
                // reset from the old name to the new one. When one old name was renamed
                // differently in two stations, only the first target found is reported.
                foreach (var inputdata in sl.Datas)
                {
                    if (string.IsNullOrEmpty(inputdata.OrglPointName) || inputdata.OrglPointName == inputdata.POINT_NAME)
                    {
                        continue;
                    }
                    var pointNameReset = pointNameResetSettings.FirstOrDefault(t => t.SourcePointName == inputdata.OrglPointName);
                    if (pointNameReset == null)
                    {
                        pointNameResetSettings.Add(new BasePointNameResetSetting()
                        {
                            SourcePointName = inputdata.OrglPointName,
                            TargetPointName = inputdata.POINT_NAME
                        });
                    }
                }
            }

            // Every coaxial prism correction is appended, even if a record correction for the same
            // station and point was already collected. Each one also adds a reset from
            // FaceToStPrism to POINT_NAME, unless that source name already has a reset.
            foreach (var item in CoaxialPrismHdVdHarCorrections)
            {
                hdVdHarCorrections.Add(item);
                var oneItem = pointNameResetSettings.FirstOrDefault(t => t.SourcePointName == item.FaceToStPrism);
                if (oneItem != null)
                {
                    continue;
                }
                pointNameResetSettings.Add(new BasePointNameResetSetting()
                {
                    SourcePointName = item.FaceToStPrism,
                    TargetPointName = item.POINT_NAME
                });
            }

            // CenteringCorrections is read from TsLineCenterCorrectionBLL as it stands at this
            // call. InferResults is empty unless InferCoordAndHeight completed.
            FinishInferHandle?.Invoke(InferResults, hdVdHarCorrections, TsLineCenterCorrectionBLL.CenteringCorrections, pointNameResetSettings);

        }

        /// <summary>
        /// GetBaseApproximateValues asks this handler for a control station's coordinates when
        /// neither retained data nor referStations supply them.
        /// </summary>
        public Action<InputCoordEventArgs> InputCoordHandle { get; set; }
        /// <summary>
        /// Returns false when no handler is attached or the handler clears IsContinue. Only on true
        /// are the handler's N, E and Z copied onto newApp.
        /// </summary>
        private bool risInputCoordHandle(InferApproCoord newApp)
        {
            if (InputCoordHandle != null)
            {
                InputCoordEventArgs args = new InputCoordEventArgs() { POINT_NAME = newApp.POINT_NAME };
                InputCoordHandle(args);
                if (args.IsContinue == false)
                {
                    return false;
                }
                newApp.N = args.N;
                newApp.E = args.E;
                newApp.Z = args.Z;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 如果算法推断过程中需要的公共点少于三个时，则会引发该事件
        /// </summary>
        public Action<CheckPubicPointEventArgs> PublicPointNoEnoughtHandle { get; set; }
        /// <summary>
        /// The handler must set IsContinue to true to let CheckStPublicPoint go on. With no handler
        /// attached, IsContinue stays false and the inference stops.
        /// </summary>
        private void risPublicPointNoEnoughtEvent(CheckPubicPointEventArgs e)
        {
            PublicPointNoEnoughtHandle?.Invoke(e);
        }

        /// <summary>
        /// Receives log messages from CTraverseSorter and LineInferor during InferCoordAndHeight,
        /// with this instance as the sender.
        /// </summary>
        public event Action<string, object> LogBroadCastEvent;//基类也有MsgBrocast方法，进行事件属性改名

        /// <summary>
        /// Returns the live collection itself, so callers see later changes to it.
        /// </summary>
        public IEnumerable<OneStationData> GetStations()
        {
            return StationsData;
        }

        public IEnumerable<CoaxialPrismHdVdHarCorrection> GetCoaxialPrismHdVdHarCorrections()
        {
            return CoaxialPrismHdVdHarCorrections;
        }

        public string SelectNormalPoint { get; set; }
        public string SelectControlPoint { get; set; }

        public OneStationData SelectedStation
        {
            get => selectedStation;
            // The setter has no equality check, so re-assigning the same station still raises the
            // notification. UpdateStDataConnectState relies on this to refresh observers.
            set
            {
                selectedStation = value;
                risPropertyChanged(nameof(SelectedStation));
            }
        }

        public InputData SelectInputData
        {
            get => selectInputData;
            // Setting a record copies its name and three corrections into the editing properties.
            // Setting null leaves the previous editing values in place, and SelectInputData itself
            // raises no change notification.
            set
            {
                selectInputData = value;
                if (value != null)
                {
                    PointName = value.POINT_NAME;
                    HDCorrection = value.HDCorrection;
                    VDCorrection = value.VDCorrection;
                    HarCorrection = value.HarCorrection;
                }
            }
        }

        public string PointName
        {
            get => pointName;
            // UpdateInputData refuses an empty name and treats an unchanged name as nothing to do.
            set
            {
                pointName = value;
                risPropertyChanged(nameof(PointName));
            }
        }

        public double HarCorrection
        {
            get => harCorrection;
            set
            {
                harCorrection = value;
                risPropertyChanged(nameof(HarCorrection));
            }
        }

        public double HDCorrection
        {
            get => hdCorrection;
            set
            {
                hdCorrection = value;
                risPropertyChanged(nameof(HDCorrection));
            }
        }

        public double VDCorrection
        {
            get => vdCorrection;
            set
            {
                vdCorrection = value;
                risPropertyChanged(nameof(VDCorrection));
            }
        }

        /// <summary>
        /// 数据格式展示
        /// </summary>
        public string DataTemple
        {
            get
            {
                // GetInputData reads fields in this order. A line with exactly nine fields has its
                // angles read as plain decimal degrees instead.
                return "测站学习数据格式：[点名],[水平角(°.′ ″)],[竖直角(°.′ ″)],[斜距],[N],[E],[Z],[测站名]<LF><CR>";
            }

        }

        /// <summary>
        /// 数据格式展示
        /// </summary>
        public string SpOutputTemple
        {
            get
            {
                // Column order written by OutputSp, with four decimals per number.
                return "学习数据导出格式：[点名],[N],[E],[Z],[目标高],[测站名]<LF><CR>";
            }

        }

        public string DirectOutputTemple
        {
            get
            {
                // Column order written by OutputSt; only results whose name is a station are
                // written.
                return "测站导出格式：[点名],[N],[E],[Z],[测站高]<LF><CR>";
            }

        }

        /// <summary>
        /// 输入学习点测量数据
        /// </summary>
        public void InputFile(string FileName)
        {
            // A failed read returns silently, and exceptionInfo is not passed on.
            if (!FileHelper.ReadString(FileName, out string rawcontent, out string exceptionInfo))
            {
                return;
            }
            // Splitting on both CR and LF and removing empty entries handles either line-ending
            // style and skips blank lines.
            string[] lines = rawcontent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<InputData> datas = new List<InputData>();
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                // Lines that GetInputData rejects are skipped here, though some of them are still
                // kept in retainInputDatas as a side effect of parsing.
                if (GetInputData(line, out InputData singleData))
                {
                    datas.Add(singleData);
                }
            }
            // A file import passes no reference stations, so referStations is left unchanged.
            AddInputDatasToStationDataList(datas);
        }

        /// <summary>
        /// Merges records into StationsData by station name, then recomputes PointId values and
        /// station links. Records are appended to an existing station without any check for
        /// duplicates.
        /// </summary>
        public void AddInputDatasToStationDataList(IEnumerable<InputData> inputDatas, params TsLineStation[] stations)
        {
            foreach (var st in stations)
            {//学习测站数据
                // Only the first station object for each name is kept; a later one with different
                // coordinates is ignored.
                if (!referStations.Exists(s => s.StationName == st.StationName))
                {
                    referStations.Add(st);
                }
            }

            foreach (var g in inputDatas.GroupBy(t => t.StationName))
            {
                // Records with a blank or null station name cannot belong to a station. Each
                // replaces any retained record of the same point name.
                if (g.Key == null || string.IsNullOrEmpty(g.Key.Trim()))
                {
                    foreach (var item in g)
                    {
                        retainInputDatas.RemoveAll(t => t.POINT_NAME == item.POINT_NAME);
                        retainInputDatas.Add(item);
                    }
                    continue;
                }
                if (ExObservableCollection.Exists(StationsData, p => p.StationName == g.Key))
                {
                    OneStationData sdata = ExObservableCollection.Find(StationsData, p => p.StationName == g.Key);
                    sdata.Datas.AddRange(g);
                }
                else
                {
                    OneStationData sdata = new OneStationData();
                    sdata.StationName = g.Key;
                    sdata.Datas.AddRange(g);
                    StationsData.Add(sdata);
                }
            }
            //设置每个点的编号
            SetAllPointId();
            UpdateStDataConnectState();
        }

        /// <summary>
        /// Gives every distinct station and point name one index, in order of first appearance, and
        /// stamps each record with the index of its point name. Example: S1 observing A and B, then
        /// S2 observing B and C, gives S1=0, A=1, B=2, S2=3, C=4. B then carries 2 in both
        /// stations, and a point named like a station shares that station's index.
        /// </summary>
        private void SetAllPointId()
        {
            List<string> names = new List<string>();
            foreach (OneStationData stdata in StationsData)
            {
                if (!names.Contains(stdata.StationName))
                {
                    names.Add(stdata.StationName);
                }
                foreach (var data in stdata.Datas)
                {
                    if (!names.Contains(data.POINT_NAME))
                    {
                        names.Add(data.POINT_NAME);
                    }
                }
            }

            foreach (OneStationData stdata in StationsData)
            {
                foreach (var data in stdata.Datas)
                {
                    data.PointId = names.IndexOf(data.POINT_NAME);
                }
            }
        }

        /// <summary>
        /// Rebuilds PointNames as the sorted set of all station and point names. It must run before
        /// AutoAddControlPoint can accept any name.
        /// </summary>
        public void ArrangePointName()
        {
            PointNames.Clear();
            List<string> stfnames = new List<string>();
            foreach (OneStationData stdata in StationsData)
            {
                foreach (var data in stdata.Datas)
                {
                    if (!stfnames.Contains(data.StationName))
                    {
                        stfnames.Add(data.StationName);
                        data.PointId = stfnames.IndexOf(data.StationName);
                    }
                    if (!stfnames.Contains(data.POINT_NAME))
                    {
                        stfnames.Add(data.POINT_NAME);
                        data.PointId = stfnames.IndexOf(data.POINT_NAME);
                    }
                }
            }
            PointNames.AddRange(stfnames.OrderBy(t => t));
        }
        /// <summary>
        /// 点号，水平角，竖直角，斜距，测站名
        /// </summary>
        /// <param name="line"></param>
        /// <param name="inputData"></param>
        /// <returns></returns>
        private bool GetInputData(string line, out InputData inputData)
        {
            // The out record is created before any check, so it is never null even when false is
            // returned. Because empty entries are removed, consecutive commas collapse and an
            // empty field shifts later fields one place left.
            inputData = new InputData();
            var parts = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Fewer than eight fields fail; fields beyond the eighth are accepted and ignored,
            // apart from the nine-field case below.
            if (parts.Length < 8)
            {
                return false;
            }
            else
            {
                inputData.POINT_NAME = parts[0];

                if (string.IsNullOrEmpty(inputData.POINT_NAME))
                {
                    return false;
                }

                var strHar = parts[1];
                var strVar = parts[2];
                // Exactly nine fields mean decimal-degree angles. Eight fields, or ten or more, go
                // through FormatHelper.ParseAngleToDegree in the template's angle format.
                if (parts.Length == 9)
                {
                    if (!double.TryParse(strHar, out double dtmp21))
                    {
                        return false;
                    }
                    if (!double.TryParse(strVar, out double dtmp22))
                    {
                        return false;
                    }
                    inputData.dAvgHar = dtmp21;
                    inputData.dAvgVar = dtmp22;
                }
                else
                {
                    inputData.dAvgHar = FormatHelper.ParseAngleToDegree(strHar);
                    inputData.dAvgVar = FormatHelper.ParseAngleToDegree(strVar);
                }
                // A vertical angle over 180 is folded to the other face. A vertical 270 becomes
                // 90, and a horizontal 100 becomes -80, wrapped to 280.
                if (inputData.dAvgVar > 180)
                {
                    inputData.dAvgVar = 360 - inputData.dAvgVar;
                    inputData.dAvgHar = inputData.dAvgHar - 180;
                    if (inputData.dAvgHar < 0)
                    {
                        inputData.dAvgHar += 360;
                    }
                }
                //斜距排查
                if (!double.TryParse(parts[3], out double dtmp2))
                {
                    return false;
                }
                inputData.dAvgSD = dtmp2;
                //N
                if (!double.TryParse(parts[4], out double dtmp3))
                {
                    return false;
                }
                inputData.N = dtmp3;

                //E
                if (!double.TryParse(parts[5], out double dtmp4))
                {
                    return false;
                }
                inputData.E = dtmp4;
                //Z
                if (!double.TryParse(parts[6], out double dtmp5))
                {
                    return false;
                }
                inputData.Z = dtmp5;

                // Semicolons are stripped and the name trimmed, so "S1;" and " S1 " both read as
                // S1.
                inputData.StationName = parts[7].Replace(";", "").Trim();

                if (inputData.dAvgVar == 0 || string.IsNullOrEmpty(inputData.StationName))
                {//垂直角不可能为0
                    // Such a record is kept in retainInputDatas, replacing any earlier one of the
                    // same point name, and is not returned as an observation. Its N, E and Z can
                    // later seed a station's coordinates.
                    string marName = inputData.POINT_NAME;
                    retainInputDatas.RemoveAll(p => p.POINT_NAME == marName);
                    retainInputDatas.Add(inputData);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// For each ordered pair of stations, collects the distinct point names both observe. Each
        /// station's ConnectSts and Remark are rebuilt from scratch on every call, so links always
        /// follow the current names.
        /// </summary>
        [Description("更新提示公共点信息")]
        private void UpdateStDataConnectState()
        {
            for (int f1 = 0; f1 < StationsData.Count; f1++)
            {
                //关联
                StationsData[f1].ConnectSts.Clear();
                for (int f2 = 0; f2 < StationsData.Count; f2++)
                {
                    if (f1 == f2)
                    {
                        continue;
                    }

                    List<string> commonlyPoint = new List<string>();
                    foreach (var poi in StationsData[f1].Datas)
                    {
                        foreach (var lss in StationsData[f2].Datas)
                        {
                            if (!commonlyPoint.Contains(poi.POINT_NAME) && poi.POINT_NAME == lss.POINT_NAME)
                            {
                                commonlyPoint.Add(poi.POINT_NAME);
                            }
                        }
                    }
                    if (commonlyPoint.Count > 0)
                    {
                        ConnectStation sttmp = new ConnectStation();
                        sttmp.Station = StationsData[f2];
                        sttmp.ConnectionPoints.AddRange(commonlyPoint);
                        StationsData[f1].ConnectSts.Add(sttmp);
                    }
                }

                // Remark lists each linked station with its shared names, or a fixed text when the
                // station shares nothing.
                StationsData[f1].Remark = "";
                if (StationsData[f1].ConnectSts.Count > 0)
                {//有公共点的
                    foreach (var constmp in StationsData[f1].ConnectSts)
                    {
                        StationsData[f1].Remark += $@"与测站{constmp.Station.StationName}有公共点{string.Join("、", constmp.ConnectionPoints)};";
                    }
                }
                else
                {
                    StationsData[f1].Remark = "没有与其他测站有公共点";
                }
            }

            //更换导致SelectedStation需要更新
            var tmp = SelectedStation;
            // Each station raises its property change, and SelectedStation is re-assigned, so
            // observers pick up the new ConnectSts and Remark.
            for (int f1 = 0; f1 < StationsData.Count; f1++)
            {
                StationsData[f1].RisPropertyChanged();
            }
            SelectedStation = tmp;
        }

        /// <summary>
        /// 添加计算用到的控制点
        /// </summary>
        [Description("添加计算用到的控制点")]
        public void AddControlPoint()
        {
            // With no selected point nothing happens, and a name already listed is not added
            // twice.
            if (SelectNormalPoint == null)
            {
                return;
            }
            //点名存在才加入到起始坐标控制点列表；
            if (!ControlPoints.Contains(SelectNormalPoint))
            {
                ControlPoints.Add(SelectNormalPoint);
            }
        }

        /// <summary>
        /// 添加计算用到的控制点
        /// </summary>
        [Description("添加计算用到的控制点")]
        public void AddControlPoint(IEnumerable<string> cps)
        {
            foreach (var cp in cps)
            {
                if (!ControlPoints.Contains(cp))
                {
                    ControlPoints.Add(cp);
                }
            }
        }


        public void RemoveControlPoint()
        {
            if (SelectControlPoint == null)
            {
                return;
            }
            // Removing a name that is not listed leaves the list unchanged.
            ControlPoints.Remove(SelectControlPoint);
        }

        /// <summary>
        /// Runs only while ControlPoints is empty, so it never mixes with a manual choice. It adds
        /// preset control points that PointNames also lists.
        /// </summary>
        public void AutoAddControlPoint()
        {
            if (ControlPoints.Count > 0)
            {
                return;
            }
            foreach (OneStationData data in StationsData)
            {
                foreach (var oneData in data.Datas)
                {
                    if (oneData.IsPreSetControlPoint)
                    {
                        if (!ControlPoints.Contains(oneData.POINT_NAME))
                        {
                            if (PointNames.Contains(oneData.POINT_NAME))
                            {
                                ControlPoints.Add(oneData.POINT_NAME);
                            }
                        }

                    }
                }
            }
        }


        public CommonExecuteResult OutputSp(string fileName)
        {
            StringBuilder result = new StringBuilder();
            foreach (var data in InferResults)
            {
                // One line per inferred point with four decimals. An empty InferResults passes an
                // empty string to FileHelper.AppendString.
                result.AppendLine($@"{data.POINT_NAME},{data.N:f4},{data.E:f4},{data.Z:f4},{data.TargetHeight:f4},{data.StationName}");
            }
            return FileHelper.AppendString(fileName, result.ToString(), true);
        }

        public CommonExecuteResult OutputSt(string fileName)
        {
            StringBuilder result = new StringBuilder();
            foreach (var data in InferResults)
            {
                // A result is written only when a StationsData entry has the same name as the
                // result.
                if (ExObservableCollection.Exists(StationsData, s => s.StationName == data.POINT_NAME))
                {
                    result.AppendLine($@"{data.POINT_NAME},{data.N:f4},{data.E:f4},{data.Z:f4},{data.STATION_HIGHT:f4}");
                }
            }
            return FileHelper.AppendString(fileName, result.ToString(), true);
        }



        /// <summary>
        /// 从站中删除输入数据
        /// </summary>
        public void DeleteInputData()
        {
            // Removes only the selected record from the selected station. Station links are then
            // recomputed, so a removed shared point drops out of ConnectSts.
            if (SelectInputData == null || SelectedStation == null)
            {
                return;
            }

            SelectedStation.Datas.Remove(SelectInputData);
            UpdateStDataConnectState();
        }

        public void UpdateInputData()
        {
            if (string.IsNullOrEmpty(PointName))
            {
                risMsgBroadCast("点名不能为空");
                return;
            }
            // An unchanged name returns here, so the correction fields are only saved together
            // with a rename.
            if (SelectedStation == null || SelectInputData == null || SelectInputData.POINT_NAME == PointName)
            {
                return;
            }

            // SetAllPointId gives each distinct name one PointId, so another record in this
            // station already named PointName has a different PointId and blocks the rename. The
            // same name in other stations is allowed.
            if (ExObservableCollection.Exists(SelectedStation.Datas, p => p.POINT_NAME == PointName && p.PointId != SelectInputData.PointId))
            {
                risMsgBroadCast("此点名已被占用");
                return;
            }

            var orglName = SelectInputData.POINT_NAME;
            SelectInputData.POINT_NAME = this.PointName;
            SelectInputData.HDCorrection = this.HDCorrection;
            SelectInputData.VDCorrection = this.VDCorrection;
            SelectInputData.HarCorrection = this.HarCorrection;

            // OrglPointName keeps only the name from just before this edit. RecoverPointName
            // restores it, and RisFinishInferHandle reports it as a reset.
            SelectInputData.OrglPointName = orglName;

            SelectInputData.RisPropertyChanged();

            SetAllPointId();
            //更换导致SelectedStation需要更新
            var tmp = SelectedStation;
            UpdateStDataConnectState();
            SelectedStation = tmp;
        }

        public void RecoverPointName()
        {
            // Restores the name saved in OrglPointName and clears that field, refusing when
            // another record in the station already uses the name. The corrections are left as
            // they are.
            if (SelectedStation == null || SelectInputData == null || string.IsNullOrEmpty(SelectInputData.OrglPointName))
            {
                return;
            }

            if (ExObservableCollection.Exists(SelectedStation.Datas, p => p.POINT_NAME == SelectInputData.OrglPointName && p.PointId != SelectInputData.PointId))
            {
                risMsgBroadCast("此点名已被占用");
                return;
            }
            SelectInputData.POINT_NAME = SelectInputData.OrglPointName;
            SelectInputData.OrglPointName = string.Empty;
            SelectInputData.RisPropertyChanged();

            SetAllPointId();
            //更换导致SelectedStation需要更新
            var tmp = SelectedStation;
            UpdateStDataConnectState();
            SelectedStation = tmp;
        }






        [Description("自动设置点名")]
        public async Task AutoUpdatePointName(List<OneStationData> oneSts, string beginStation = null)
        {
            // Clears the pending renames and the stop flag, then runs one matcher. Only the
            // distance-geometry chain runs off the calling thread, and it needs a non-blank
            // beginStation or nothing happens. oneSts is used only by that chain; the string
            // matchers scan StationsData.
            ChangePointNamesData.Clear();
            IsMatchStop = false;
            if (IsTotalAutoMatch)
            {
                if (string.IsNullOrWhiteSpace(beginStation))
                {
                    return;
                }
                await Task.Run(() =>
                {
                    AutoSetPointName(oneSts, beginStation);
                });
                return;
            }

            //强行匹配
            if (IsUseMatchPointName1)
            {
                matchPointName1();
            }
            else
            {

                matchPointName2();
            }


        }


        [Description("导入点名匹配信息，测站,原点名,匹配点名")]
        public void ImportNameMatchs(string fileName)
        {
            ChangePointNamesData.Clear();
            string content = File.ReadAllText(fileName);
            // Splitting on CR and LF leaves empty lines, which the three-field check then skips.
            // Fields are compared as written, without trimming.
            string[] lines = content.Split(new char[] { '\n', '\r' });
            foreach (var cline in lines)
            {
                var parts = cline.Split(new char[] { ',' });
                if (parts.Length < 3)
                {
                    continue;
                }

                var stationName = parts[0];
                var orglPointName = parts[1];
                var expectPointName = parts[2];


                foreach (var station in StationsData)
                {
                    if (station.StationName != stationName)
                    {
                        continue;
                    }
                    foreach (var singleData in station.Datas)
                    {
                        if (singleData.POINT_NAME != orglPointName)
                        {
                            continue;
                        }
                        // The current name becomes OrglPointName, so the proposal can later be
                        // applied and undone. ExpectStationName becomes the first station holding
                        // a record with the target name, and stays as it was when none does.
                        singleData.OrglPointName = singleData.POINT_NAME;
                        singleData.ExpectPointName = expectPointName;
                        OneStationData onest = StationsData.FirstOrDefault(t => t.Datas.FirstOrDefault(td => td.POINT_NAME == expectPointName) != null);
                        if (onest != null)
                        {
                            singleData.ExpectStationName = onest.StationName;
                        }
                        ChangePointNamesData.Add(singleData);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only chosen proposals, in the same station, old name, new name layout that
        /// ImportNameMatchs reads, and overwrites the file.
        /// </summary>
        [Description("导出点名匹配信息，测站,原点名,匹配点名")]
        public void OutputtNameMatchs(string fileName)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var p in from t in ChangePointNamesData
                              where t.IsChoosed
                              select t)
            {
                builder.AppendLine(string.Join(",", p.StationName, p.OrglPointName, p.ExpectPointName));
            }
            File.WriteAllText(fileName, builder.ToString());
        }





        /// <summary>
        /// Proposes renames by stripping ReplaceString from the end of each name (IsBackWard) or
        /// from its start; "P12#" becomes "P12". A proposal is kept when the stripped name is a
        /// station or occurs in another station. Names restored from OrglPointName are used before
        /// stripping.
        /// </summary>
        private void matchPointName2()
        {
            foreach (var st in StationsData)
            {
                foreach (InputData oneData in st.Datas)
                {
                    // Reaching a record that is already proposed ends the scan of that station's
                    // remaining records.
                    if (ChangePointNamesData.Contains(oneData))
                    {
                        break;
                    }
                    oneData.ExpectStationName = string.Empty;
                    oneData.ExpectPointName = string.Empty;
                    if (!string.IsNullOrEmpty(oneData.OrglPointName))
                    {
                        oneData.POINT_NAME = oneData.OrglPointName;
                        oneData.OrglPointName = string.Empty;
                    }

                    string ExpectPointName = string.Empty;
                    if (IsBackWard && oneData.POINT_NAME.EndsWith(ReplaceString))
                    {
                        ExpectPointName = oneData.POINT_NAME.Remove(oneData.POINT_NAME.Length - ReplaceString.Length, ReplaceString.Length);

                    }
                    if (!IsBackWard && oneData.POINT_NAME.StartsWith(ReplaceString))
                    {
                        ExpectPointName = oneData.POINT_NAME.Remove(0, ReplaceString.Length);
                    }
                    if (string.IsNullOrEmpty(ExpectPointName))
                    {
                        continue;
                    }

                    // When the stripped name is itself a station, ExpectStationName is the station
                    // that holds the record.
                    var oneSt = StationsData.FirstOrDefault(t => t.StationName == ExpectPointName);
                    if (oneSt != null)
                    {
                        oneData.ExpectPointName = ExpectPointName;
                        oneData.ExpectStationName = st.StationName;
                        ChangePointNamesData.Add(oneData);
                        continue;
                    }
                    // Otherwise the first other station containing a record with the stripped name
                    // supplies ExpectStationName, and the search ends there.
                    foreach (var otherSt in StationsData.Where(t => t != st))
                    {
                        if (ChangePointNamesData.Contains(oneData))
                        {
                            break;
                        }
                        foreach (var otherData in otherSt.Datas)
                        {
                            if (otherData.POINT_NAME == ExpectPointName)
                            {
                                oneData.ExpectPointName = ExpectPointName;
                                oneData.ExpectStationName = otherSt.StationName;
                                ChangePointNamesData.Add(oneData);
                                break;
                            }
                        }
                    }
                }
            }
        }


        private void matchPointName1()
        {
            //清除之前的数据
            foreach (var st in StationsData)
            {
                foreach (InputData oneData in st.Datas)
                {
                    oneData.ExpectStationName = string.Empty;
                    oneData.ExpectPointName = string.Empty;
                    if (!string.IsNullOrEmpty(oneData.OrglPointName))
                    {
                        oneData.POINT_NAME = oneData.OrglPointName;
                        oneData.OrglPointName = string.Empty;
                    }
                }
            }

            for (int i = 0; i < StationsData.Count; i++)
            {
                for (int j = i + 1; j < StationsData.Count; j++)
                {
                    OneStationData onest = StationsData[i];
                    OneStationData twost = StationsData[j];
                    foreach (var p2 in twost.Datas)
                    {
                        foreach (var p1 in onest.Datas)
                        {
                            // The later station's record goes first. With equal-length names, the
                            // earlier station's record is the one returned.
                            InputData wrongData = CompareAndUpdatePointName(p2, p1, out string ExpectPointName, out string ExpectStationName);
                            if (wrongData != null)
                            {
                                // A record proposed more than once keeps the target whose longest
                                // shared substring with its current name is longer, and a tie
                                // keeps the earlier target.
                                if (!ChangePointNamesData.Contains(wrongData))
                                {
                                    wrongData.ExpectPointName = ExpectPointName;
                                    wrongData.ExpectStationName = ExpectStationName;
                                    ChangePointNamesData.Add(wrongData);
                                }
                                else
                                {
                                    //起始方向与结束方向公共字符长较小的那个，采用较长的那个
                                    int biggestMatchChars = 0;//预定的
                                    int biggestMatchChars2 = 0;//新增加的
                                    //计算上下文的2个字符
                                    var charsByMatched = StringHelper.GetSameStrings(wrongData.POINT_NAME, wrongData.ExpectPointName, 2);
                                    var charsByNew = StringHelper.GetSameStrings(wrongData.POINT_NAME, ExpectPointName, 2);
                                    if (charsByMatched.Count > 0)
                                    {
                                        biggestMatchChars = charsByMatched.Max(s => s.Length);
                                    }
                                    if (charsByNew.Count > 0)
                                    {
                                        biggestMatchChars2 = charsByNew.Max(s => s.Length);
                                    }

                                    if (biggestMatchChars2 > biggestMatchChars)
                                    {
                                        wrongData.ExpectPointName = ExpectPointName;
                                        wrongData.ExpectStationName = ExpectStationName;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 从两个点名中获取最大相近的字符串
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="ExpectPointName"></param>
        /// <param name="ExpectStationName"></param>
        /// <returns></returns>
        private InputData CompareAndUpdatePointName(InputData p1, InputData p2, out string ExpectPointName, out string ExpectStationName)
        {
            // Decides whether two names differ only by up to MaxDiffChars characters at the end
            // (IsBackWard) or at the start, judged from their longest shared string. The longer
            // name's record is returned to be renamed to the shorter, unless it already carries an
            // OrglPointName. Example: with IsBackWard and MaxDiffChars 2, if the longest shared
            // string of "A10" and "A10x" is "A10", the remainders after it are 0 and 1, so the
            // "A10x" record is returned with "A10" as its target.
            ExpectPointName = null;
            ExpectStationName = null;
            var matchStrs = StringHelper.GetSameStrings(p1.POINT_NAME, p2.POINT_NAME, 2);
            if (matchStrs.Count < 1)
            {
                return null;
            }
            //由大到小排列
            string maxchars = matchStrs.OrderByDescending(s => s.Length).ElementAt(0);
            //起始位置
            int begin1 = p1.POINT_NAME.IndexOf(maxchars);
            int begin2 = p2.POINT_NAME.IndexOf(maxchars);

            bool isReplace = false;

            // In backward mode the begin indices move past the shared string, so what is measured
            // is the length left after it. In forward mode the index itself is the count of
            // characters before it.
            if (IsBackWard)
            {
                begin1 = begin1 + maxchars.Length;
                begin2 = begin2 + maxchars.Length;
                if (p1.POINT_NAME.Length - begin1 <= MaxDiffChars && p2.POINT_NAME.Length - begin2 <= MaxDiffChars)
                {
                    isReplace = true;
                }
            }
            else
            {
                if (begin1 <= MaxDiffChars && begin2 <= MaxDiffChars)
                {
                    isReplace = true;
                }
            }

            if (!isReplace)
            {
                return null;
            }
            // Equal lengths fall to the else branch, so the second argument is the one returned.
            if (p1.POINT_NAME.Length > p2.POINT_NAME.Length)
            {
                if (string.IsNullOrEmpty(p1.OrglPointName))
                {
                    ExpectPointName = p2.POINT_NAME;
                    ExpectStationName = p2.StationName;
                    return p1;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(p2.OrglPointName))
                {
                    ExpectPointName = p1.POINT_NAME;
                    ExpectStationName = p1.StationName;
                    return p2;
                }
            }


            return null;




        }

        /// <summary>
        /// 匹配的点名情况
        /// </summary>
        public class MatchParmeter
        {
            /// <summary>
            /// 基础点
            /// </summary>
            public InputData P1 = null;//基础点

            public InputData P2 = null;//基础点

            /// <summary>
            /// Filled by GetStationPublicPoints with the third last-station point, the far end of a
            /// distance from P1.
            /// </summary>
            public InputData P3 = null;

            /// <summary>
            /// 对向点
            /// </summary>
            public InputData A = null;//对向点

            public InputData B = null;//对向点

            /// <summary>
            /// C and D are the ends of the current-station distance matched to the P1–P3 distance.
            /// Whichever of them equals A or B shows which current point corresponds to P1.
            /// </summary>
            public InputData C = null;//对向点

            public InputData D = null;//对向点
        }


        /// <summary>
        /// Applies every chosen proposal, keeping the old name in OrglPointName, then recomputes
        /// PointId values and station links. Unchosen proposals stay listed and untouched.
        /// </summary>
        [Description("更新提示公共点信息")]
        public void UpdateAutoPointNamePoints()
        {
            foreach (var p in ChangePointNamesData)
            {
                if (p.IsChoosed)
                {
                    p.OrglPointName = p.POINT_NAME;
                    p.POINT_NAME = p.ExpectPointName;
                }
            }
            SetAllPointId();
            UpdateStDataConnectState();
        }

        public void DeleteOnStData()
        {
            // Removes the whole selected station and recomputes links. Records in other stations
            // that use its name as a point name remain.
            if (SelectedStation == null)
            {
                return;
            }

            StationsData.Remove(SelectedStation);
            UpdateStDataConnectState();
        }


        /// <summary>
        /// Precomputes pairwise distances between each station's public points and stations, then
        /// grows a chain from beginStation. beginStation must be a station name in oneSts, since
        /// the distance table is keyed by those names. Dictionary.Add throws if two entries share a
        /// name.
        /// </summary>
        [Description("全自动匹配点名")]
        public void AutoSetPointName(List<OneStationData> oneSts, string beginStation)
        {

            Dictionary<string, List<PointDistance>> stationDistances = new Dictionary<string, List<PointDistance>>();

            foreach (var st in oneSts)
            {
                var list = GetPointDistances(st.Datas);
                stationDistances.Add(st.StationName, list);
            }



            var haveInferStations = new List<string>() { beginStation };
            //从第一个测站开始往后排查，直到全部测站已经匹配完毕;
            while (true)
            {
                // Each step adds the first unvisited station that FindNext links to the chain's
                // last station. The loop ends when none has three public points with that station,
                // so stations linked only to earlier chain members are not reached.
                string nextStation = FindNext(oneSts, haveInferStations, stationDistances);
                if (nextStation == null)
                {
                    break;
                }
                haveInferStations.Add(nextStation);
            }
        }


        [Description("查找下一个测站，必须有3个公共点才认为是下一个测站")]
        private string FindNext(List<OneStationData> oneSts, List<string> haveInferStations, Dictionary<string, List<PointDistance>> stationDistances)
        {

            // Looks for the first unvisited station sharing at least three public points with the
            // last visited one and records name proposals for those points. It then looks for the
            // pair of records where each station sighted the other. Returns that station's name,
            // or null after reporting zero progress.
            foreach (OneStationData item in oneSts)
            {
                if (haveInferStations.Contains(item.StationName))
                {
                    continue;
                }
                //到这一步，代表当前测站没有完成推断
                string lastStationName = haveInferStations[haveInferStations.Count - 1];
                string nextStationName = item.StationName;

                var lastStation = oneSts.FirstOrDefault(t => t.StationName == lastStationName);
                var nextStation = oneSts.FirstOrDefault(t => t.StationName == nextStationName);

                var stationPublicPoints = GetStationPublicPoints(stationDistances[lastStationName], stationDistances[nextStationName]);
                if (stationPublicPoints.Count < 3)
                {
                    continue;
                }

                foreach (var p in stationPublicPoints)
                {//lastStation
                    // Either way the new station's record gets the last station's name as its
                    // target. Only a differing name also saves OrglPointName.
                    if (p.Key.POINT_NAME != p.Value.POINT_NAME)
                    {
                        p.Value.ExpectPointName = p.Key.POINT_NAME;
                        p.Value.OrglPointName = p.Value.POINT_NAME;
                        p.Value.ExpectStationName = lastStationName;
                        ChangePointNamesData.Add(p.Value);
                    }
                    else
                    {
                        p.Value.ExpectPointName = p.Key.POINT_NAME;
                        p.Value.ExpectStationName = lastStationName;
                        ChangePointNamesData.Add(p.Value);
                    }
                }

                //下面开始进行找对向点，仅仅采用公共点之中的较大值进行对向点匹配排查.
                double maxDist = double.MaxValue;
                InputData result1 = null;
                InputData result2 = null;
                //找到较差最小值
                double settingStDis = stationPublicPoints.Max(t => AngCoordCaculater.GetHD(t.Key.dAvgSD, t.Key.dAvgVar));
                // Only records at least as far as the farthest public point of their own station
                // are tried as sightings of the other station. If public points lie at up to 85.3
                // from the last station, a record at 60.0 is skipped.
                double aimStDis = stationPublicPoints.Max(t => AngCoordCaculater.GetHD(t.Value.dAvgSD, t.Value.dAvgVar));
                //光是采用公共点，点之间距离较大值还是不够，所有的点都要与对方的点再次匹配一次
                foreach (var p1 in lastStation.Datas)
                {
                    var dis1 = AngCoordCaculater.GetHD(p1.dAvgSD, p1.dAvgVar);
                    if (dis1 < settingStDis)
                    {
                        continue;
                    }
                    foreach (var p2 in nextStation.Datas)
                    {
                        var dis2 = AngCoordCaculater.GetHD(p2.dAvgSD, p2.dAvgVar);
                        if (dis2 < aimStDis)
                        {
                            continue;
                        }
                        //判断距离较差是否大于对向观测较差最大值
                        var nowHdDis = Math.Abs(dis1 - dis2) * 1000;
                        // Example: GetHD values 120.0021 and 120.0004 differ by 1.7 after scaling,
                        // within the default 5. Among accepted pairs, the smallest difference
                        // wins.
                        if (nowHdDis > OppHdDiff)
                        {
                            continue;
                        }
                        if (nowHdDis < maxDist)
                        {
                            result1 = p1;
                            result2 = p2;
                            maxDist = nowHdDis;
                        }
                    }
                }
                // The last station's record is proposed to take the new station's name, and the
                // other way round. A record whose name already equals its target is not listed.
                if (result1 != null)
                {
                    result1.OrglPointName = result1.POINT_NAME;
                    result1.ExpectPointName = nextStationName;
                    result2.OrglPointName = result2.POINT_NAME;
                    result2.ExpectPointName = lastStationName;
                    if (result1.OrglPointName != result1.ExpectPointName)
                    {
                        ChangePointNamesData.Add(result1);
                    }
                    if (result2.OrglPointName != result2.ExpectPointName)
                    {
                        ChangePointNamesData.Add(result2);
                    }
                }
                return nextStationName;
            }
            risDisProcess(0, 0);
            return null;
        }



        /// <summary>
        /// Finds corresponding points of two stations from distances alone. Each pair of
        /// equal-length distances, P1–P2 here and A–B there, gets a third point P3 tied to P1,
        /// whose distance best matches some current distance C–D. The endpoint shared by A–B and
        /// C–D fixes the pairing. The triangle is checked and extended with further matching
        /// points. The first set of four or more pairs is returned, else the largest set found.
        /// </summary>
        [Description("如果D(p1,p2) == D(A,B) ，那么 p1与A或B匹配，p2与A或B匹配。在加入第3点，可以确定。返回公共点")]
        private List<KeyValuePair<InputData, InputData>> GetStationPublicPoints(List<PointDistance> lastStation, List<PointDistance> currentStation)
        {
            // With no distances on either side there is nothing to match. This check also keeps
            // the progress text from indexing an empty list.
            if (lastStation.Count == 0 || currentStation.Count == 0)
            {
                return new List<KeyValuePair<InputData, InputData>>();
            }

            List<MatchParmeter> matchParmeters = new List<MatchParmeter>();

            foreach (var p1 in lastStation)
            {
                foreach (var p2 in currentStation)
                {
                    //筛选距离大致相同的点
                    var tmphd = Math.Abs(p1.Distance - p2.Distance) * 1000;
                    // Distances 45.213 and 45.216 differ by 3 after scaling and pass the default
                    // tolerance of 5.
                    if (tmphd > MaxPublicPointDisDiff)
                    {
                        continue;
                    }
                    matchParmeters.Add(new MatchParmeter()
                    {
                        P1 = p1.P1,
                        P2 = p1.P2,
                        A = p2.P1,
                        B = p2.P2
                    });

                }
            }
            var progressStr = "正在匹配" + lastStation[0].P1.StationName + "与" + currentStation[0].P1.StationName + "公共点";



            //返回的结果
            List<KeyValuePair<InputData, InputData>> result = new List<KeyValuePair<InputData, InputData>>();
            int nows = 0;
            foreach (MatchParmeter match in matchParmeters)
            {
                // Progress is reported once per candidate, with the total candidate count and the
                // running index.
                risDisProcess(matchParmeters.Count, nows++, progressStr);
                List<KeyValuePair<InputData, InputData>> onesch = new List<KeyValuePair<InputData, InputData>>();
                double minDis = double.MaxValue;
                // Only distances with P1 at one end are tried, so P3 is their other end. The P1–P2
                // distance itself, in either direction, is skipped.
                var P3tmps = from t in lastStation
                             where t.P1.POINT_NAME == match.P1.POINT_NAME || t.P2.POINT_NAME == match.P1.POINT_NAME
                             select t;
                foreach (var P3tmp in P3tmps)
                {
                    if (P3tmp.P1.POINT_NAME == match.P1.POINT_NAME && P3tmp.P2.POINT_NAME == match.P2.POINT_NAME)
                    {
                        continue;
                    }
                    if (P3tmp.P1.POINT_NAME == match.P2.POINT_NAME && P3tmp.P2.POINT_NAME == match.P1.POINT_NAME)
                    {
                        continue;
                    }
                    foreach (var lastPoint in currentStation)
                    {
                        double D2Dis = Math.Abs(P3tmp.Distance - lastPoint.Distance) * 1000;
                        if (D2Dis > MaxPublicPointDisDiff)
                        {
                            continue;
                        }
                        if (D2Dis < minDis)
                        {
                            minDis = D2Dis;
                            match.P3 = P3tmp.P1.POINT_NAME == match.P1.POINT_NAME ? P3tmp.P2 : P3tmp.P1;
                            match.C = lastPoint.P1;
                            match.D = lastPoint.P2;
                        }
                    }
                }
                // No third distance matched within tolerance, so this candidate is dropped.
                if (match.P3 == null)
                {
                    continue;
                }

                // If A equals C, A is the point shared by both current distances, so it
                // corresponds to P1, B to P2 and D to P3. The other branches apply the same
                // reasoning. When no endpoint is shared, the candidate is dropped.
                if (match.A.POINT_NAME == match.C.POINT_NAME)
                {
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P1, match.A));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P2, match.B));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P3, match.D));
                }
                else if (match.A.POINT_NAME == match.D.POINT_NAME)
                {
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P1, match.A));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P2, match.B));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P3, match.C));
                }
                else if (match.B.POINT_NAME == match.C.POINT_NAME)
                {
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P1, match.B));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P2, match.A));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P3, match.D));
                }
                else if (match.B.POINT_NAME == match.D.POINT_NAME)
                {
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P1, match.B));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P2, match.A));
                    onesch.Add(new KeyValuePair<InputData, InputData>(match.P3, match.C));
                }
                else
                {
                    continue;
                }

                // The three side lengths are recomputed from the matched records on each side, and
                // every side must agree within tolerance.
                var d11 = VectorTool.GetTwoCoordinateDistance(onesch[0].Key, onesch[1].Key);
                var d12 = VectorTool.GetTwoCoordinateDistance(onesch[1].Key, onesch[2].Key);
                var d13 = VectorTool.GetTwoCoordinateDistance(onesch[0].Key, onesch[2].Key);
                var d21 = VectorTool.GetTwoCoordinateDistance(onesch[0].Value, onesch[1].Value);
                var d22 = VectorTool.GetTwoCoordinateDistance(onesch[1].Value, onesch[2].Value);
                var d23 = VectorTool.GetTwoCoordinateDistance(onesch[0].Value, onesch[2].Value);

                if (Math.Abs(d11 - d21) * 1000 > MaxPublicPointDisDiff ||
                    Math.Abs(d12 - d22) * 1000 > MaxPublicPointDisDiff ||
                    Math.Abs(d13 - d23) * 1000 > MaxPublicPointDisDiff)
                {
                    continue;
                }
                // ps and ps1 gather every other record taking part in either station's distance
                // list, without the three matched ones.
                var ps = new List<InputData>();
                foreach (var p in lastStation)
                {
                    if (!ps.Contains(p.P1))
                    {
                        ps.Add(p.P1);
                    }
                    if (!ps.Contains(p.P2))
                    {
                        ps.Add(p.P2);
                    }
                }
                ps.Remove(onesch[0].Key);
                ps.Remove(onesch[1].Key);
                ps.Remove(onesch[2].Key);
                var ps1 = new List<InputData>();
                foreach (var p in currentStation)
                {
                    if (!ps1.Contains(p.P1))
                    {
                        ps1.Add(p.P1);
                    }
                    if (!ps1.Contains(p.P2))
                    {
                        ps1.Add(p.P2);
                    }
                }
                ps1.Remove(onesch[0].Value);
                ps1.Remove(onesch[1].Value);
                ps1.Remove(onesch[2].Value);

                // A further pair is accepted when its distances to all three matched points agree,
                // so one record can end up paired more than once.
                foreach (var p1 in ps)
                {
                    var d51 = VectorTool.GetTwoCoordinateDistance(p1, onesch[0].Key);
                    var d52 = VectorTool.GetTwoCoordinateDistance(p1, onesch[1].Key);
                    var d53 = VectorTool.GetTwoCoordinateDistance(p1, onesch[2].Key);
                    foreach (var p2 in ps1)
                    {
                        var d61 = VectorTool.GetTwoCoordinateDistance(p2, onesch[0].Value);
                        var d62 = VectorTool.GetTwoCoordinateDistance(p2, onesch[1].Value);
                        var d63 = VectorTool.GetTwoCoordinateDistance(p2, onesch[2].Value);
                        if (Math.Abs(d51 - d61) * 1000 < MaxPublicPointDisDiff &&
                            Math.Abs(d52 - d62) * 1000 < MaxPublicPointDisDiff &&
                            Math.Abs(d53 - d63) * 1000 < MaxPublicPointDisDiff)
                        {
                            onesch.Add(new KeyValuePair<InputData, InputData>(p1, p2));
                        }
                    }
                }
                // Four or more pairs end the search at once. Otherwise the largest set so far is
                // kept, and IsMatchStop returns it early.
                if (onesch.Count >= 4)
                {
                    return onesch;
                }
                if (onesch.Count > result.Count)
                {
                    result = onesch;
                }
                if (IsMatchStop)
                {
                    return result;
                }

            }

            return result;
        }


        private List<PointDistance> GetPointDistances(IList<InputData> inputDatas)
        {
            // Lists the distance between every unordered pair of records in one station where both
            // are public points or stations.
            List<PointDistance> result = new List<PointDistance>();
            for (int p1index = 0; p1index < inputDatas.Count; p1index++)
            {
                InputData p1 = inputDatas[p1index];
                if (p1.IsPublicPoint == false && StationsData.FirstOrDefault(t => t.StationName == p1.POINT_NAME) == null)
                {//不是公共点、也不是测站
                    continue;
                }
                for (int p2index = p1index + 1; p2index < inputDatas.Count; p2index++)
                {
                    InputData p2 = inputDatas[p2index];
                    if (p2.IsPublicPoint == false && StationsData.FirstOrDefault(t => t.StationName == p2.POINT_NAME) == null)
                    {//不是公共点、也不是测站
                        continue;
                    }
                    PointDistance newds = new PointDistance()
                    {
                        P1 = p1,
                        P2 = p2,
                        Distance = VectorTool.GetTwoCoordinateDistance(inputDatas[p1index], inputDatas[p2index])
                    };
                    // Pairs closer than the tolerance are dropped. With the default 5, two records
                    // 0.003 apart give 3 and are skipped.
                    if (newds.Distance * 1000 < this.MaxPublicPointDisDiff)
                    {//去掉测站与其下置镜站自身的记录
                        continue;
                    }
                    result.Add(newds);
                }
            }
            return result;
        }

        /// <summary>
        /// One unordered pair of records from the same station with the distance between them,
        /// computed once by GetPointDistances and reused by every match test.
        /// </summary>
        class PointDistance
        {
            public InputData P1 { get; set; }
            public InputData P2 { get; set; }
            public double Distance { get; set; }
        }



        [Description("推断三维坐标，以及目标高，测站高")]
        public void InferCoordAndHeight()
        {
            // Results are cleared first, so any early return leaves InferResults empty.
            InferResults.Clear();
            if (ControlPoints.Count < 1)
            {
                risMsgBroadCast("起始控制点个数不能少于1", this);
                return;
            }

            //点位检查
            if (!CheckStPublicPoint())
            {
                return;
            }
            //初步推断.除了控制点之外的所有点位都给一个近似坐标
            if (!GetBaseApproximateValues(out List<InferApproCoord> apps))
            {
                return;
            }

            // Only the control points' approximate coordinates go to the handler. The list it
            // leaves becomes CurrentCps and the fixed coordinates for the traverse.
            ConfirmCpCoordArgs exportEventArgs = new ConfirmCpCoordArgs();
            exportEventArgs.InferApproCoords.AddRange(apps.Where(s => ControlPoints.Contains(s.POINT_NAME)));
            ConfirmCpCoordEvent?.Invoke(exportEventArgs);
            if (exportEventArgs.IsCancel)
            {
                return;
            }
            // The sorter gets the averaged observations and control coordinates with empty
            // precision, constraint and centering lists. Centering corrections reach
            // LineInferor.InferNEZ instead.
            CTraverseSorter sorter = new CTraverseSorter();
            sorter.MsgBroadCast = (msg, _) => LogBroadCastEvent?.Invoke(msg, this);
            //开始采用一定精度的方向点进行平差计算
            List<IAdjData> datas = GetAvgByInputDatas();

            CurrentCps = exportEventArgs.InferApproCoords;
            //开始进行导线排序
            CurrentTraverse = sorter.GetTraverseDatas(datas, CurrentCps, new List<StInstrPrecision>(), new List<twoDCoordDiffConstrain>(), new List<BaseCenteringCorr>());

            var lineInferor = new LineInferor();
            lineInferor.AdjustLogMsgEvent += (msg, s) => LogBroadCastEvent?.Invoke(msg, this);
            // Coordinates are inferred before heights, and both calls receive the same apps list
            // that is then added to InferResults.
            lineInferor.InferNEZ(CurrentTraverse, apps, TsLineCenterCorrectionBLL.CenteringCorrections);

            lineInferor.InferHeight(CurrentTraverse, apps);


            //平差方式进行坐标推断
            apps.Where(t => t.IsControlPoint).ToList().ForEach(t => t.IsInitialPoint = true);
            InferResults.AddRange(apps);
        }


        public void OutputKesa(string fileName)
        {
            // There is a traverse to write only after a successful InferCoordAndHeight; the file
            // is overwritten.
            if (CurrentTraverse == null)
            {
                return;
            }
            File.WriteAllText(fileName, CurrentTraverse.ToKeSa(CurrentCps));
        }


        /// <summary>
        /// Created in the constructor with providers that read this instance's data. Its
        /// CenteringCorrections feed InferNEZ and FinishInferHandle.
        /// </summary>
        public TsLineCenterCorrectionBLL TsLineCenterCorrectionBLL { get; private set; }

        /// <summary>
        /// Set by InferCoordAndHeight and read by OutputKesa together with CurrentCps.
        /// </summary>
        public TraverseDatas CurrentTraverse { get; set; }

        /// <summary>
        /// The control coordinates confirmed through ConfirmCpCoordEvent in the last inference.
        /// </summary>
        public List<InferApproCoord> CurrentCps { get; set; }

        /// <summary>
        /// 对向观测的平均值
        /// </summary>
        /// <returns></returns>
        [Description("获取用于进行导线计算的数据")]
        private List<IAdjData> GetAvgByInputDatas()
        {
            // One averaged CulCyc per station and point name, so repeated observations of a point
            // from the same station become one observation.
            List<IAdjData> result = new List<IAdjData>();
            foreach (OneStationData stData in StationsData)
            {//测站
                var pointGroups = stData.Datas.GroupBy(m => m.POINT_NAME);
                foreach (var pg in pointGroups)
                {
                    CulCyc data = GetCulCyc(pg);
                    result.Add(data);
                }
            }
            return result;
        }





        /// <summary>
        /// Averages a group of records. The horizontal angle goes through AngCoordCaculater.AvgHar
        /// plus the first record's HarCorrection; dAvgVar and dAvgSD are plain means. GetHD and
        /// GetVD of those means get the first record's corrections, and CaldN and CaldE use the
        /// angle and AvgHD. Later records' corrections are not used, and GroupBy never yields an
        /// empty group.
        /// </summary>
        private static CulCyc GetCulCyc(IEnumerable<InputData> pointsTeam)
        {
            CulCyc result = new CulCyc()
            {
                POINT_NAME = pointsTeam.First().POINT_NAME,
                StationName = pointsTeam.First().StationName,
                dAvgHar = AngCoordCaculater.AvgHar(pointsTeam.Select(p => p.dAvgHar).ToArray()) + pointsTeam.First().HarCorrection,
                dAvgVar = pointsTeam.Select(p => p.dAvgVar).Average(),
                dAvgSD = pointsTeam.Select(p => p.dAvgSD).Average(),
            };
            // The zero angle and the adjusted angle both start equal to the averaged horizontal
            // angle.
            result.dAvgZeroAng = result.dAvgHar;
            result.AdjustAngle = result.dAvgHar;
            //改正数的斜距只能是增量，不能增加斜距
            result.AvgHD = AngCoordCaculater.GetHD(result.dAvgSD, result.dAvgVar) + pointsTeam.First().HDCorrection;
            result.AvgVD = AngCoordCaculater.GetVD(result.dAvgSD, result.dAvgVar) + pointsTeam.First().VDCorrection;
            result.ChCount = pointsTeam.Count();
            result.N = AngCoordCaculater.CaldN(result.AdjustAngle, result.AvgHD);
            result.E = AngCoordCaculater.CaldE(result.AdjustAngle, result.AvgHD);
            return result;
        }


        /// <summary>
        /// 允许计算的点的的条件
        /// </summary>
        /// <returns></returns>
        private bool CheckStPublicPoint()
        {
            // Each station with no linked station asks the handler whether to go on, with
            // IsContinue reset before each question. With no handler, the first such station
            // returns false. ConnectSts reflects the last UpdateStDataConnectState call.
            var arg = new CheckPubicPointEventArgs();
            foreach (OneStationData tlo in StationsData)
            {
                arg.IsContinue = false;
                if (tlo.ConnectSts.Count == 0)
                {
                    arg.Msg = "没有从其他测站中，找到测站" + tlo.StationName + "的公共点，是否继续？";
                    risPublicPointNoEnoughtEvent(arg);
                    if (arg.IsContinue == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取基础近似坐标值
        /// </summary>
        /// <param name="apps"></param>
        /// <returns></returns>
        private bool GetBaseApproximateValues(out List<InferApproCoord> apps)
        {
            // Builds one approximate coordinate per distinct point name. The first station
            // observing a point sets its N, E and Z, averaged over that station's records only,
            // along with its StationName and input observation. Every observing station is added
            // to MeasureBySts.
            apps = new List<InferApproCoord>();
            foreach (var data in StationsData)
            {
                var pointGroups = data.Datas.GroupBy(d => d.POINT_NAME);
                foreach (var pgp in pointGroups)
                {
                    InferApproCoord app = apps.Find(p => p.POINT_NAME == pgp.Key);
                    InputData firstData = null;
                    if (app == null)
                    {
                        firstData = pgp.First();
                        app = new InferApproCoord()
                        {
                            POINT_NAME = pgp.Key,
                            N = pgp.Select(c => c.N).Average(),
                            E = pgp.Select(c => c.E).Average(),
                            Z = pgp.Select(c => c.Z).Average(),
                            StationName = data.StationName,
                            IsControlPoint = ControlPoints.Contains(pgp.Key),
                            IsStation = false,
                            Reflector = firstData.Reflector,
                            InputHar = firstData.dAvgHar,
                            InputVar = firstData.dAvgVar,
                            InputSd = firstData.dAvgSD,
                        };
                        //如果是起始控制点，则置为初始观测点
                        if (app.IsControlPoint && firstData.IsInitialPoint)
                        {
                            app.IsInitialPoint = true;
                        }
                        apps.Add(app);
                    }
                    if (!app.MeasureBySts.Contains(data.StationName))
                    {
                        app.MeasureBySts.Add(data.StationName);
                    }
                }
            }


            //添加测站点
            foreach (var st in StationsData)
            {
                // A station that no record names as a point takes coordinates from
                // retainInputDatas first. A control station can also take them from referStations,
                // and finally from InputCoordHandle. A non-control station without retained data
                // gets none assigned. A refused prompt returns false with apps partly built.
                if (!apps.Exists(p => p.POINT_NAME == st.StationName))
                {
                    InferApproCoord newApp = new InferApproCoord()
                    {
                        POINT_NAME = st.StationName,
                        IsControlPoint = ControlPoints.Contains(st.StationName),
                        IsStation = true
                    };

                    if (retainInputDatas.Exists(p => p.POINT_NAME == newApp.POINT_NAME))
                    {
                        InputData tmpIn = retainInputDatas.Find(p => p.POINT_NAME == newApp.POINT_NAME);
                        newApp.N = tmpIn.N;
                        newApp.E = tmpIn.E;
                        newApp.Z = tmpIn.Z;

                        newApp.Reflector = tmpIn.Reflector;
                        newApp.InputHar = tmpIn.dAvgHar;
                        newApp.InputVar = tmpIn.dAvgVar;
                        newApp.InputSd = tmpIn.dAvgSD;
                    }
                    else if (ControlPoints.Contains(newApp.POINT_NAME))
                    {
                        var referStation = referStations.Find(s => s.StationName == newApp.POINT_NAME);
                        if (referStation != null)
                        {
                            newApp.N = referStation.N;
                            newApp.E = referStation.E;
                            newApp.Z = referStation.Z;
                        }
                        else
                        {
                            if (!risInputCoordHandle(newApp))
                            {
                                return false;
                            }
                        }
                    }
                    apps.Add(newApp);
                }
                else
                {
                    // A station also observed as a point keeps its averaged coordinates. If it is
                    // a control point with a referStations entry, that entry's N, E, Z and
                    // StationHeight replace them.
                    InferApproCoord app = apps.Find(p => p.POINT_NAME == st.StationName);
                    app.IsStation = true;
                    if (ControlPoints.Contains(app.POINT_NAME))
                    {
                        if (referStations.Exists(s => s.StationName == st.StationName))
                        {
                            var tmp = referStations.Find(s => s.StationName == st.StationName);
                            app.N = tmp.N;
                            app.E = tmp.E;
                            app.Z = tmp.Z;
                            app.STATION_HIGHT = tmp.StationHeight;
                        }
                    }
                }
            }

            return true;
        }

    }
}

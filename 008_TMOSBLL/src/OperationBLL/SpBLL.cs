/*
 * Keeps a project's study points and stations in step across the database, a locked in-memory
 * cache and the observable lists the UI binds to, and drives the instrument to measure points,
 * turn to them and learn new ones. Reads go through ProvideStudyPoints, which fills TempList from
 * the database when the project has changed or a query is forced; Refresh then copies that cache
 * into StudyPoints and Stations. Writes go through StudyPointBLL or AddSpToDb, which also appends
 * to TempList and sets listChanged so the next Refresh rebuilds the lists. A new measured point is
 * built from the editor fields (SpName, TargetHeight, flags), gets its coordinates from
 * SetStudyPointSdAndCulCoord using its station looked up in Stations, and is stored as a clone by
 * SaveNewSpToDB. Other paths cluster points into mileage groups, import and export point tables,
 * keep centre corrections, and restore coordinates from update records; CurrentProject must be set
 * before most of them.
 */
using FreeSql;
using MathNet.Numerics.LinearAlgebra.Double;
using Newtonsoft.Json;
using AlveTix;
using AlveTix.IO;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.Cluster;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControl.Model;
using TsControlor;
using TsControlor.BLL;
using TsControlor.BLL.MeasureSection;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.Sensor;

namespace TMOS_BLL.OperationBLL
{
    public partial class SpBLL : BaseStudyBLL<StudyPoint>, IStudySaver, IStudyPointController, IStudyPointProvider
    {
        /// <summary>
        /// Both tip texts are looked up through FormatHelper.GetWord on every read and never
        /// cached, so they follow whatever word table is active at that moment.
        /// </summary>
        public string SpAsHorControlPointTips => FormatHelper.GetWord("SpAsHorControlPointTips");
        public string SpAsVerControlPointTips => FormatHelper.GetWord("SpAsVerControlPointTips");

        /// <summary>
        /// Starts with the reflector-less reflector selected and wires the measure-section helper.
        /// Its messages and progress are forwarded to this object's broadcast events, and each
        /// position it measures becomes a new study point.
        /// </summary>
        public SpBLL()
        {
            SelectedReflctor = TMOSReflectorDefineBLL.REFLECTOR_LESS;
            MsSectionBLL.MsgBroadCastEvent += (msg, sender) => risMsgBroadCast(msg);
            MsSectionBLL.DisProcess += (max, value, msg) => risDisProcess(max, value, msg);
            // Runs for each measured position. The angle strings come from the raw readings, but
            // N, E and Z are copied from the position's actual coordinates rather than computed
            // here. The point is written to the database first and added to StudyPoints on the UI
            // dispatcher only if that insert succeeds.
            MsSectionBLL.OnGetSdData = position =>
            {
                SDdata sdData = position.LSDdata;
                StudyPoint ssp = new StudyPoint();
                ssp.orglHar = FormatHelper.DegreeAngToStringAng(sdData.Har);
                ssp.orglVar = FormatHelper.DegreeAngToStringAng(sdData.Var);
                ssp.orglSd = sdData.SD;
                ssp.Mileage = Mileage;
                ssp.N = position.ActualN;
                ssp.E = position.ActualE;
                ssp.Z = position.ActualZ;
                // The name is the current Mileage plus the position index padded to three digits.
                // For example, Mileage "K1+0200" and Index 7 give "K1+0200_007". Indexes of 1000
                // or more simply produce longer numbers.
                ssp.POINT_NAME = string.Format("{0}_{1:D3}", Mileage, position.Index);
                if (AddSpToDb(CurrentProject, ssp).IsSuccess)
                {
                    AppDispatcher(() =>
                    {
                        StudyPoints.Add(ssp);
                    });
                }
            };
        }

        #region 测量提示

        /// <summary>
        /// A reading-difference overflow shows the largest horizontal, vertical and distance
        /// differences with one decimal each. Any other code shows its explanation text, followed
        /// by the inner instrument error when there is one.
        /// </summary>
        private void ShowMeasureMsg(SdError sdError)
        {
            if (sdError.ResultCode == SdErrorCode.ReadDiffOverFlow)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("ReadingDiffOverFlowFormat",
                    sdError.AvgSdData.MaxHarDiff.ToString("F1"),
                    sdError.AvgSdData.MaxVarDiff.ToString("F1"),
                    sdError.AvgSdData.MaxSdDiff.ToString("F1")));
            }
            else
            {
                // When there is no inner result the extra part is an empty string, so the
                // broadcast message is the code explanation followed only by a line break.
                string innerMsg = sdError.InnerErrorResult.HasValue
                    ? FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", sdError.InnerErrorResult.Value.ToFullExplainString())
                    : "";
                risMsgBroadCast(CodeToStringConverter.ToExplianString(sdError.ResultCode) + "\r\n" + innerMsg);
            }
        }

        /// <summary>
        /// Overrides the base-class hook so that every message the base measuring code produces is
        /// sent through this object's broadcast event.
        /// </summary>
        protected override void ShowMeasureMsg(string msg)
        {
            risMsgBroadCast(msg);
        }

        #endregion

        #region 检查学习点

        /// <summary>
        /// Prepares a control-point check for the selected station. Each measured point of that
        /// station becomes a CulCyc holding its averaged readings and known coordinates, and the
        /// whole set is passed with the station's coordinates to AdjustCycDataBLL.ExhaustionCalCps.
        /// Without a selected station, the result carries the NeedSelectSt message instead.
        /// </summary>
        public CommonExecuteResult<List<CpCulCyc>> CheckSp()
        {
            CommonExecuteResult<List<CpCulCyc>> res = new CommonExecuteResult<List<CpCulCyc>>();
            if (SelectStation == null)
            {
                return res.SetInnerExecption(FormatHelper.GetWord("NeedSelectSt"));
            }

            List<StudyPoint> stationSps = new List<StudyPoint>();
            // Only points taken from the selected station that have a slope distance are used.
            // Angle-only points, with orglSd equal to 0, cannot give horizontal or vertical
            // distances, so they are left out.
            stationSps.AddRange(StudyPoints.Where(t => t.StationId == SelectStation.ID && t.orglSd != 0));
            List<CulCyc> culCycs = new List<CulCyc>();
            foreach (StudyPoint sp in stationSps)
            {
                CulCyc culCyc = new CulCyc()
                {
                    PointId = sp.ID,
                    POINT_NAME = sp.POINT_NAME,
                    dAvgHar = FormatHelper.ParseAngleToDegree(sp.orglHar),
                    dAvgVar = FormatHelper.ParseAngleToDegree(sp.orglVar),
                    dAvgSD = sp.orglSd,
                    N = sp.N,
                    E = sp.E,
                    Z = sp.Z,
                    TargetHeight = sp.TargetHeight,
                };
                // Horizontal and vertical distances are derived from the averaged slope distance
                // and the vertical angle in degrees. The horizontal reading itself is also used as
                // the starting adjustment angle.
                culCyc.AvgHD = AngCoordCaculater.GetHD(culCyc.dAvgSD, culCyc.dAvgVar);
                culCyc.AvgVD = AngCoordCaculater.GetVD(culCyc.dAvgSD, culCyc.dAvgVar);
                culCyc.AdjustAngle = culCyc.dAvgHar;
                culCycs.Add(culCyc);
            }

            // A new, empty TMOSTask is created for each check, and the adjuster's progress events
            // are passed on to the progress display.
            AdjustCycDataBLL adjustBLL = new AdjustCycDataBLL(CurrentProject, new TMOSTask());
            adjustBLL.OnProgressChanged += arg =>
            {
                risDisProcess(arg.Max, arg.Value);
            };
            StInfo stInfo = new StInfo()
            {
                N = SelectStation.N,
                E = SelectStation.E,
                Z = SelectStation.Z,
                PointId = SelectStation.ID,
                STATION_NAME = SelectStation.POINT_NAME,
                STATION_HIGHT = SelectStation.STATION_HIGHT,
            };
            // The initial points and the CulCyc list are both built from stationSps in the same
            // order, so the nth initial point belongs to the nth set of readings.
            return adjustBLL.ExhaustionCalCps(stationSps.Select(t => ConvertSpTool.GetAdjIniPoint(t)), culCycs, stInfo);
        }

        #endregion

        #region 自动学习点


        /// <summary>
        /// 起始水平角
        /// </summary>
        public double StartHar { get; set; } = 0;
        /// <summary>
        /// 起始垂直角
        /// </summary>
        public double StartVar { get; set; } = 45;
        /// <summary>
        /// 自动学习停止水平角
        /// </summary>
        public double FinishHar { get; set; } = 359.99999;
        /// <summary>
        /// 自动学习停止垂直角
        /// </summary>
        public double FinishVar { get; set; } = 115;

        /// <summary>
        /// The prefix is used only to seed SpName as prefix plus "1" (by default "p1") when SpName
        /// is empty. Later names come from incrementing SpName.
        /// </summary>
        public string PointNamePrefix { get; set; } = "p";

        /// <summary>
        /// Holds the running automatic study so that a new AutoStudy call can stop it first. It is
        /// replaced on every successful start.
        /// </summary>
        AutoStudyBLL autoStudyBLL;
        /// <summary>
        /// 自动学习点
        /// </summary>
        /// <param name="project"></param>
        /// <param name="reflector"></param>
        public void AutoStudy(TMOSProject project, TMOSReflectorDefine reflector)
        {
            // Each check stops at the first missing item and broadcasts why. The order is:
            // station, connected instrument, reflector, then instrument busy. Every read of
            // SelectCss asks the instrument provider again.
            if (SelectStation == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Station_selection_is_required"));
                return;
            }

            if (SelectCss == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_bound_to_the_station_is_not_connected"));
                return;
            }

            if (reflector == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectReflector"));
                return;
            }

            if (SelectCss.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("TsBusyTips"));
                return;
            }

            // A run still in progress is stopped and dropped. The method then waits one second
            // before the new run takes over the same instrument.
            if (autoStudyBLL != null)
            {
                autoStudyBLL.Stop();
                autoStudyBLL = null;
                Thread.Sleep(1000);
            }

            // The reading tolerances and the start and finish angle window are copied once, when
            // the run starts. Changing StartHar or the other window properties afterwards does not
            // affect a study that is already running.
            autoStudyBLL = new AutoStudyBLL(CurrentProject, SelectCss, SelectStation, reflector, this);
            autoStudyBLL.GetSdTimes = this.GetSdTimes;
            autoStudyBLL.HarReadingDiff = HarReadingDiff;
            autoStudyBLL.SdReadingDiff = SdReadingDiff;
            autoStudyBLL.VarReadingDiff = VarReadingDiff;
            autoStudyBLL.StartHar = StartHar;
            autoStudyBLL.StartVar = StartVar;
            autoStudyBLL.FinishHar = FinishHar;
            autoStudyBLL.FinishVar = FinishVar;
            autoStudyBLL.MsgBroadCastEvent += risMsgBroadCast ;
            autoStudyBLL.DisProcess += risDisProcess;
            autoStudyBLL.AutoStudy(project);
        }

        /// <summary>
        /// 根据角度添加一个只有角度的新学习点，已有相近角度的点时返回null
        /// </summary>
        public StudyPoint AddNew(TMOSProject project, StudyPoint station, AngleData angle)
        {
            // The allowed difference is 5 arcseconds. Angle differences in degrees are multiplied
            // by 3600 before comparing. For example, an existing point at 10.0000° and a new one
            // at 10.0010° differ by 3.6", so the new angle counts as existing and null is
            // returned.
            int allowAngleDiff = 5;
            double har = AngCoordCaculater.GetLeftHar(angle.Har, angle.Var);
            double leftVar = AngCoordCaculater.GetLeftVar(angle.Var);
            // The incoming angle is first converted to face-left values, the same form stored in
            // orglHar and orglVar. A face-right reading of an existing target is therefore still
            // recognised. Both the horizontal and the vertical difference must be within the
            // limit.
            bool isExisted = StudyPoints.Exists(s =>
                Math.Abs((FormatHelper.ParseAngleToDegree(s.orglHar) - har) * 3600) < allowAngleDiff
                && Math.Abs((FormatHelper.ParseAngleToDegree(s.orglVar) - leftVar) * 3600) < allowAngleDiff);
            if (isExisted)
            {
                return null;
            }

            // Points created this way are named from SpName. When no name has been entered, naming
            // starts at the prefix plus "1". SpName is then advanced so it does not repeat a name
            // already in StudyPoints.
            if (string.IsNullOrEmpty(SpName)) SpName = PointNamePrefix + "1";
            SetSpNameIncreaseAndNotRepeat();
            // Angle-only points always use the last entry of the default reflector list, whatever
            // reflector is selected in the editor.
            StudyPoint studyPoint = GetNewMeasuringPoint(TMOSReflectorDefineBLL.DefaultReflectors[TMOSReflectorDefineBLL.DefaultReflectors.Count - 1], station);
            SaveNewAutoMeasureStudyPoint(project, studyPoint, angle);
            return studyPoint;
        }

        /// <summary>
        /// Stores a point that has only directions: readings converted to face-left, no slope
        /// distance and no computed coordinates. OnlyAngleUseful marks it that way before it is
        /// saved through SaveNewSpToDB.
        /// </summary>
        private void SaveNewAutoMeasureStudyPoint(TMOSProject project, StudyPoint msStudyPoint, AngleData avgSdData)
        {
            double har = avgSdData.Har;
            double var = avgSdData.Var;
            msStudyPoint.orglHar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftHar(har, var));
            msStudyPoint.orglVar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftVar(var));
            msStudyPoint.OnlyAngleUseful = true;
            SaveNewSpToDB(project, msStudyPoint);
        }

        #endregion


        #region 学习假设点

        /// <summary>
        /// 当辅助学习，进而学习了一个假设点,参数1为用于学习的测站
        /// </summary>
        public event Action<StudyPoint, ICoordinate> OnStudySupposePoint;
        /// <summary>
        /// Raised when the assisted study of a supposed point stops. StopHelpStudyPoint removes all
        /// of its subscribers.
        /// </summary>
        public event Action OnStopStudySupposePoint;

        /// <summary>
        /// Created by the first HelpStudy call and reused by later calls until StopHelpStudyPoint
        /// clears it. The instrument, station and reflector it was built with therefore stay fixed
        /// for that whole session.
        /// </summary>
        StudySuppsePointBLL sspbll;
        /// <summary>
        /// 辅助学习点
        /// </summary>
        /// <param name="station">用于学习的测站</param>
        /// <param name="suposeSp"></param>
        public void HelpStudy(TMOSProject project, StudyPoint station, ICoordinate suposeSp)
        {
            //验证测站和仪器是否正确
            if (station == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Station_selection_is_required"));
                return;
            }

            // The station comes from the parameter, but the instrument comes from SelectCss, which
            // is resolved from SelectStation. The two must refer to the same set-up for the
            // measurement to make sense.
            if (SelectCss == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_bound_to_the_station_is_not_connected"));
                return;
            }

            // The handlers capture the project passed to this first call. Every point learnt
            // during the session is saved to that project, even if later calls pass a different
            // one.
            if (sspbll == null)
            {
                sspbll = new StudySuppsePointBLL(SelectCss, station, TMOSReflectorDefineBLL.DefaultReflectors[TMOSReflectorDefineBLL.DefaultReflectors.Count - 1]);
                sspbll.GetSdTimes = GetSdTimes;
                sspbll.HarReadingDiff = HarReadingDiff;
                sspbll.SdReadingDiff = SdReadingDiff;
                sspbll.VarReadingDiff = VarReadingDiff;
                sspbll.DisProcess += risDisProcess;
                sspbll.MsgBroadCastEvent += risMsgBroadCast;
                sspbll.OnMeasurePoint += (s, p) =>
                {
                    OnStudySupposePoint?.Invoke(s.UsingStation, p);
                };
                sspbll.OnStopMeasure += (s) =>
                {
                    OnStopStudySupposePoint?.Invoke();
                };
                sspbll.OnGetNewStudyPointSd += (s, sd) =>
                {
                    AddSp(project, sd, s.UsingStation);
                };
            }

            // Each call asks the shared helper to measure towards the given supposed coordinate.
            // Results arrive through the handlers wired above, not as a return value.
            sspbll.HelpStudyPoint(suposeSp);
        }

        /// <summary>
        /// 辅助学习时，停止学习
        /// </summary>
        public void StopHelpStudyPoint()
        {
            // Stops the helper and discards it, so the next HelpStudy builds a fresh one. Both
            // events are then set to null, which drops every subscriber; callers must subscribe
            // again before the next session.
            if (sspbll != null)
            {
                sspbll.StopHelpStudyPoint();
                sspbll = null;
            }

            OnStudySupposePoint = null;
            OnStopStudySupposePoint = null;
        }

        /// <summary>
        /// 学习一个假设点
        /// </summary>
        /// <param name="project"></param>
        /// <param name="avgSdData"></param>
        /// <param name="station"></param>
        /// <returns></returns>
        public StudyPoint AddSp(TMOSProject project, AvgSdData avgSdData, StudyPoint station)
        {
            // Builds a plain study point from averaged readings. The target height is 0 and it is
            // not a control point. Its coordinates are computed from the given station and
            // readings before it is saved as a clone through SaveNewSpToDB.
            if (string.IsNullOrEmpty(SpName)) SpName = PointNamePrefix + "1";
            SetSpNameIncreaseAndNotRepeat();
            StudyPoint studyPoint = GetNewMeasuringPoint(TMOSReflectorDefineBLL.DefaultReflectors[TMOSReflectorDefineBLL.DefaultReflectors.Count - 1], station);
            studyPoint.TargetHeight = 0;
            studyPoint.IsControlPoint = false;
            SetStudyPointSdAndCulCoord(studyPoint, station, avgSdData);
            SaveNewSpToDB(project, studyPoint);
            return studyPoint;
        }

        #region 分类

        /// <summary>
        /// 自动分类并设置里程，保存到数据库
        /// </summary>
        public Task AutoSetSession()
        {
            // Clustering, mileage assignment and the database updates run on a worker thread,
            // always against the project that is current when the task starts.
            return Task.Run(() =>
            {
                autoSetSession(CurrentProject);
            });
        }

        private void autoSetSession(TMOSProject project)
        {
            // The returned list holds the same instances as the cache, so setting Mileage on them
            // also changes what StudyPoints shows. That is why change notifications are raised
            // when the project is current.
            List<StudyPoint> sps = ProvideStudyPoints(project, false);
            List<Group<StudyPoint>> types = Clust(sps, Radius);
            SetMill(types, StartMileage);
            // Notifications are raised only for the current project, because only its points are
            // bound to the UI lists.
            if (project.Equals(currentProject))
            {
                AppDispatcher(() =>
                {
                    for (int i = 0; i < StudyPoints.Count; i++)
                    {
                        StudyPoints[i].RisPropertyChanged();
                    }
                });
            }

            // Every point is written back one by one with its new Mileage, reporting progress
            // after each write.
            int current = 1;
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            foreach (StudyPoint sp in sps)
            {
                spBLL.Update(sp);
                risDisProcess(sps.Count, ++current);
            }
        }

        /// <summary>
        /// Dbscan聚类
        /// </summary>
        /// <param name="studyPoints"></param>
        /// <param name="Radius"></param>
        /// <returns></returns>
        public static List<Group<StudyPoint>> Clust(List<StudyPoint> studyPoints, double Radius = 6)
        {
            // Points are grouped with the DBSCAN routine using GetDistance and the given Radius.
            // The group whose Type is -2 holds the points left unclustered, and ClustTheRestByLq
            // then tries to move those into a cluster they line up with.
            List<Group<StudyPoint>> Types = DBSCAN.SimpleExecute(studyPoints, 2, Radius, GetDistance);
            ClustTheRestByLq(Types);
            return Types;
        }

        /// <summary>
        /// Straight 3-D distance in the same units as N, E and Z, so Radius uses those units too.
        /// For example, differences of 3, 4 and 0 give a distance of 5.
        /// </summary>
        static double GetDistance(StudyPoint p1, StudyPoint p2)
        {
            double dN = p1.N - p2.N;
            double dE = p1.E - p2.E;
            double dZ = p1.Z - p2.Z;
            return Math.Sqrt(dN * dN + dE * dE + dZ * dZ);
        }

        /// <summary>
        /// Gives every point a mileage label. Each cluster's horizontal centre is measured from a
        /// start centre, which is one end of the longest centre-to-centre pair, and the distance is
        /// written as "K{StartMileage}+dddd". Unclustered points get a plain running number
        /// instead.
        /// </summary>
        public static void SetMill(List<Group<StudyPoint>> Types, int StartMileage = 0)
        {
            Dictionary<int, Coordinate> tCenter = new Dictionary<int, Coordinate>();
            // Numbering for unclustered points continues after the largest cluster type. If the
            // largest type is 3, the first isolated point becomes "4", the next "5", and so on.
            int maxType = Types.Max(t => t.Type);

            //排除孤立点
            foreach (Group<StudyPoint> item in Types)
            {
                // Isolated points each get their own label and take no part in the centre
                // calculation.
                if (item.Type == -2)
                {
                    //孤立点统一独立一组命名
                    foreach (StudyPoint p in item.List)
                    {
                        maxType++;
                        p.Mileage = maxType.ToString();
                    }

                    continue;
                }
                // Centres use only the mean N and E of each cluster. Heights are ignored for
                // mileage.
                double cN = item.List.Average(c => c.N);
                double cE = item.List.Average(c => c.E);
                tCenter.Add(item.Type, new Coordinate() { N = cN, E = cE });
            }

            // Every unordered pair of cluster centres is listed once with its horizontal distance.
            // Three clusters give three pairs.
            List<Pair> pairs = new List<Pair>();
            for (int i = 0; i < tCenter.Count; i++)
            {
                var current = tCenter.ElementAt(i);
                for (int j = i + 1; j < tCenter.Count; j++) {
                    var tNext = tCenter.ElementAt(j);
                    pairs.Add(new Pair() { type1 = current.Key, type2 = tNext.Key, Center1 = current.Value, Center2 = tNext.Value, 
                        Dir = Math.Sqrt(Math.Pow(current.Value.N - tNext.Value.N, 2) + Math.Pow(current.Value.E - tNext.Value.E,2))
                    });
                }
            }
            // 最长的边
            var topPair = pairs.OrderBy(c => c.Dir).LastOrDefault();
            //当两个点在一个方位角45度之内，心细视为x方向
            Coordinate startCenter;
            // The longest pair fixes the direction of the layout. If its N spread is larger than
            // its E spread, the centre with the smaller N is the start; otherwise the one with the
            // smaller E is. With a single cluster there is no pair, and its own centre is the
            // start, so its points get "+0000".
            if (topPair == null)
            {
                startCenter = tCenter.Values.FirstOrDefault();
            }
            else if (Math.Abs(topPair.Center2.N - topPair.Center1.N) > Math.Abs(topPair.Center2.E - topPair.Center1.E))
            {
                //视为x
                if (topPair.Center2.N > topPair.Center1.N)
                {
                    startCenter = topPair.Center1;
                }
                else {
                    startCenter = topPair.Center2;
                }
            }
            else
            {
                if (topPair.Center2.E > topPair.Center1.E)
                {
                    startCenter = topPair.Center1;
                }
                else
                {
                    startCenter = topPair.Center2;
                }
            }

            //按照开始序列
            foreach (var typeCenter in tCenter)
            {
                // The label is the rounded distance from the start centre, padded to four digits.
                // For example, start (0, 0) and centre N 30, E 100 give √(900+10000) ≈ 104.4,
                // which becomes "K0+0104" when StartMileage is 0.
                double Dir = Math.Sqrt(Math.Pow(typeCenter.Value.N - startCenter.N, 2) + Math.Pow(typeCenter.Value.E - startCenter.E, 2));
                Group<StudyPoint> Type = Types.Find(p => p.Type == typeCenter.Key);
                foreach (StudyPoint p in Type.List)
                {
                    p.Mileage = string.Format("K{0}+{1:0000}", StartMileage, Dir);
                }
            }
        }
        /// <summary>
        /// Holds one pair of cluster centres with their types and the horizontal distance between
        /// them (Dir). It is used only to find the longest pair.
        /// </summary>
        class Pair {
            public int type1 { get; set; }
            public int type2 { get; set; }
            public Coordinate Center1 { get; set; }
            public Coordinate Center2 { get; set; }
            public double Dir { get; set; }
        }
        /// <summary>
        /// Moves isolated points into an existing cluster when they lie close to that cluster's
        /// fitted line. It does nothing when there is no group with Type -2.
        /// </summary>
        static void ClustTheRestByLq(List<Group<StudyPoint>> Types)
        {
            ///没有孤立的点，则返回
            if (!Types.Exists(t => t.Type == -2))
            {
                return;
            }

            Group<StudyPoint> restGroup = Types.Find(t => t.Type == -2);
            // The index moves on only when the point stays. Removing a point shifts the next one
            // into the same index, so it must not be skipped.
            for (int i = 0; i < restGroup.List.Count;)
            {
                StudyPoint p = restGroup.List[i];
                bool findClassType = false;
                ///孤立点到其它分类的拟合直线在2米以内时，归入该分类
                foreach (Group<StudyPoint> item in Types)
                {
                    if (item.Type == -2)
                    {
                        continue;
                    }

                    // A line is fitted through the cluster's E and N values with MathTool.GetKb.
                    // Clusters where the fit fails are skipped. Clusters grow as points join, so
                    // later fits include the points already moved.
                    double[] ns = item.List.Select(c => c.N).ToArray();
                    double[] es = item.List.Select(c => c.E).ToArray();
                    double k, b;
                    bool isSuccess = MathTool.GetKb(es, ns, out k, out b);
                    if (!isSuccess) continue;

                    double dis = MathTool.GetPointToLineDis(p.E, p.N, k, b);
                    // The point joins the first cluster whose line is within 2 coordinate units,
                    // measured with GetPointToLineDis. Later clusters are not tried.
                    if (Math.Abs(dis) <= 2)
                    {
                        item.List.Add(p);
                        findClassType = true;
                        break;
                    }
                }

                if (findClassType)
                {
                    restGroup.List.Remove(p);
                }
                else
                {
                    i++;
                }
            }
        }

        #endregion

        #endregion

        #region 点属性

        /// <summary>
        /// The observable list the UI shows. It is replaced from the cache by Refresh and extended
        /// on the UI dispatcher when points are saved.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> StudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();
        private bool isSpareControlPoint = false;
        private bool isPublicPoint = false;
        private bool isInitialPoint = false;
        private bool isControlPoint = false;
        private bool isStation = false;
        private bool isVerControlPoint = false;
        /// <summary>
        /// Default clustering radius, in coordinate units, used by AutoSetSession. It matches the
        /// default of Clust.
        /// </summary>
        private double radius = 6;
        private int startMileage = 0;

        /// <summary>
        /// The subset of points whose IsStation is true. Coordinate calculations look up a point's
        /// station here by StationId.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> Stations { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// Editor flags. They are copied into new points by SetNewSpProperties and into selected
        /// points by UpdateSp when the matching IsUpdate flag is set.
        /// </summary>
        public bool IsSpareControlPoint { get => isSpareControlPoint; set => Set(ref isSpareControlPoint, value); }
        public bool IsPublicPoint { get => isPublicPoint; set => Set(ref isPublicPoint, value); }
        public bool IsInitialPoint { get => isInitialPoint; set => Set(ref isInitialPoint, value); }
        /// <summary>
        /// Turning the control-point flag on also clears the spare flag and turns the
        /// vertical-control flag on. Turning it off leaves both as they were.
        /// </summary>
        public bool IsControlPoint
        {
            get => isControlPoint; set
            {
                if (value)
                {
                    IsSpareControlPoint = false;
                    IsVerControlPoint = true;
                }
                Set(ref isControlPoint, value);
            }
        }
        public bool IsStation { get => isStation; set => Set(ref isStation, value); }
        public bool IsVerControlPoint { get => isVerControlPoint; set => Set(ref isVerControlPoint, value); }
        #endregion

        #region 学习点数据

        /// <summary>
        /// ID of the point loaded into the editor by SelectSp, or 0 after the selection is cleared.
        /// </summary>
        public long ID { set; get; }
        /// <summary>
        /// True by default, so that updating a point also rewrites its cycle-0 update records with
        /// the new coordinates.
        /// </summary>
        private bool isUpdateOrglRecord = true;
        /// <summary>
        /// 反射器提供器
        /// </summary>
        public IReflectorProvider ReflectorProvider { get; set; }

        /// <summary>
        /// 点备注
        /// </summary>
        public string Remark { get => remark; set => Set(ref remark, value); }
        /// <summary>
        /// 里程
        /// </summary>
        public string Mileage { get => mileage; set => Set(ref mileage, value); }
        /// <summary>
        /// 分类半径
        /// </summary>
        public double Radius { get => radius; set => Set(ref radius, value); }
        /// <summary>
        /// 起始里程
        /// </summary>
        public int StartMileage { get => startMileage; set => Set(ref startMileage, value); }

        /// <summary>
        /// 选中的学习测站
        /// </summary>
        public override StudyPoint SelectStation
        {
            get => base.SelectStation;
            set
            {
                // SelectCss is derived from the selected station's instrument, so a change of
                // station also notifies listeners that SelectCss changed.
                base.SelectStation = value;
                this.risPropertyChanged(nameof(SelectCss));
            }
        }

        string remark;
        string mileage;

        /// <summary>
        /// 选中的仪器
        /// </summary>
        public override TSComunicationManager SelectCss
        {
            // Resolved on every read. It needs a project, a station and a provider, and it
            // broadcasts a message when no project is set. The value passed to the setter is not
            // used by this getter.
            get
            {
                if (CurrentProject == null)
                {
                    risMsgBroadCast(FormatHelper.GetWord("ProjectMustBeSelected"));
                    return null;
                }

                if (SelectStation == null) return null;
                if (TMOSTsProvider == null) return null;

                // Waits synchronously for the provider, using the station's instrument name. The
                // boolean argument is false here, while TurnToPosition passes true.
                CommonExecuteResult<TMOSTS> res = TMOSTsProvider.ProviderTs(CurrentProject, SelectStation.Instrument_Name, false).Result;
                return res.Content;

            }
            set => base.SelectCss = value;
        }


        #endregion

        #region 基本操作

        #region 显示学习点

        public event Action<DeleteExitedDataSpArgs> DeleteExistedDataSpEvent;
        public event Action<TMOSProject, long> StudyPointDeletedEvent;

        /// <summary>
        /// Changing to a different project marks the cached list as stale, so the next
        /// ProvideStudyPoints call reloads from the database. Setting null or the same project does
        /// nothing.
        /// </summary>
        public TMOSProject CurrentProject
        {
            get => currentProject;
            set
            {
                if (value == null || value.Equals(currentProject))
                {
                    return;
                }


                currentProject = value;
                needRefreshStudyList = true;

                risPropertyChanged(nameof(CurrentProject));

            }
        }

        /// <summary>
        /// 用于指示是否需要刷新学习点列表（第一次置于显示学习点界面会刷新，之后只能手动刷新）
        /// </summary>
        protected bool needRefreshStudyList { get; private set; } = false;
        /// <summary>
        /// Sets up the import and export column choices once per object and subscribes their
        /// messages. Repeated calls return immediately because of haveInitial.
        /// </summary>
        protected void initial()
        {
            if (haveInitial) return;
            haveInitial = true;
            ///初始化输入输出设置界面
            InputSettingBLL.DisProcess += risDisProcess;
            InputSettingBLL.MsgBroadCastEvent += risMsgBroadCast;
            OutputSettingBLL.MsgBroadCastEvent += risMsgBroadCast;
            InputUpdateSettingBLL.MsgBroadCastEvent += risMsgBroadCast;
            InputUpdateSettingBLL.DisProcess += risDisProcess;
            // These nine StudyPoint properties are moved into the chosen columns for both plain
            // import and export.
            List<string> props = new List<string>() { "POINT_NAME", "N", "E", "Z", "TargetHeight", "ReflectorName", "orglHar", "orglVar", "orglSd" };
            foreach (string p in props)
            {
                InputSettingBLL.SelectedUnChoseProp = InputSettingBLL.UnChoseProp.Find(f => f.PropertyInfo.Name == p);
                InputSettingBLL.AddProp();
                OutputSettingBLL.SelectedUnChoseProp = OutputSettingBLL.UnChoseProp.Find(f => f.PropertyInfo.Name == p);
                OutputSettingBLL.AddProp();
            }
            // The update import takes only the first four properties: name, N, E and Z. The name
            // is used only to match an existing point.
            List<string> updateProps = props.GetRange(0, 4);
            foreach (string p in updateProps)
            {
                InputUpdateSettingBLL.SelectedUnChoseProp = InputUpdateSettingBLL.UnChoseProp.Find(f => f.PropertyInfo.Name == p);
                InputUpdateSettingBLL.AddProp();

            }
        }

        #region 变量
        StudyPoint selectSp;

        /// <summary>
        /// 列表中选中的学习/假设点
        /// </summary>
        public StudyPoint SelectSp
        {
            get => selectSp;
            // Loads the chosen point into the editor fields. ReflectorProvider must be set,
            // because the reflector is looked up by ID or name among the project's reflectors.
            set
            {
                selectSp = value;
                if (value != null)
                {
                    ID = value.ID;
                    SpName = value.POINT_NAME;
                    N = value.N;
                    E = value.E;
                    Z = value.Z;
                    TargetHeight = value.TargetHeight;
                    SelectedReflctor = ReflectorProvider.ProvideReflectors(CurrentProject).FirstOrDefault(t => t.ID == value.ReflectorId || t.NAME == value.ReflectorName);
                    Remark = value.REMARK;
                    Mileage = value.Mileage;
                    IsStation = value.IsStation;
                    // Order matters here. Setting IsControlPoint can switch the vertical and spare
                    // flags, so those two are set afterwards from the point's own values.
                    // IsInitialPoint is taken only for control points.
                    IsControlPoint = value.IsControlPoint;
                    IsVerControlPoint = value.IsVerControlPoint;
                    IsSpareControlPoint = value.IsSpareControlPoint;
                    IsPublicPoint = value.IsPublicPoint;
                    if (value.IsControlPoint)
                    {
                        IsInitialPoint = value.IsInitialPoint;
                    }
                    // The editor's station follows the point's station only when that station is
                    // in Stations. Otherwise the previous selection stays.
                    if (Stations.Exists(p => p.ID == value.StationId))
                    {
                        SelectStation = Stations.Find(p => p.ID == value.StationId);
                    }
                }
                else
                {
                    // Clearing resets the identity, coordinates, reflector, remark, mileage,
                    // control flag, spare flag and station. The station, vertical-control, public
                    // and initial flags keep their previous values.
                    ID = 0;
                    SpName = string.Empty;
                    N = 0;
                    E = 0;
                    Z = 0;
                    TargetHeight = 0;
                    SelectedReflctor = null;
                    Remark = string.Empty;
                    Mileage = string.Empty;
                    IsControlPoint = false;
                    IsSpareControlPoint = false;
                    SelectStation = null;
                }

                risPropertyChanged(nameof(SelectSp));
            }
        }


        /// <summary>
        /// Each IsUpdate flag decides whether UpdateSp copies the matching editor value into every
        /// point being updated. Flags left off keep the points' own values.
        /// </summary>
        public bool IsUpdateStation
        {
            get => isUpdateStation; set
            {
                Set(ref isUpdateStation, value);
            }
        }
        public bool IsUpdateRemark { get => isUpdateRemark; set => Set(ref isUpdateRemark, value); }
        public bool IsUpdateReflector { get => isUpdateReflector; set => Set(ref isUpdateReflector, value); }
        public bool IsUpdateTargetHeight { get => isUpdateTargetHeight; set => Set(ref isUpdateTargetHeight, value); }
        public bool IsUpdateMileage { get => isUpdateMileage; set => Set(ref isUpdateMileage, value); }
        public bool IsUpdateIsControlPoint { get => isUpdateIsControlPoint; set => Set(ref isUpdateIsControlPoint, value); }
        public bool IsUpdatePublicPoint { get => isUpdatePublicPoint; set => Set(ref isUpdatePublicPoint, value); }
        public bool IsUpdateIsInitialPoint { get => isUpdateIsInitialPoint; set => Set(ref isUpdateIsInitialPoint, value); }
        public bool IsUpdateOrglRecord { get => isUpdateOrglRecord; set => Set(ref isUpdateOrglRecord, value); }

        bool isUpdateStation;
        bool isUpdateRemark;
        bool isUpdateReflector;
        bool isUpdateTargetHeight;
        bool isUpdateMileage;
        bool isUpdateIsControlPoint;
        bool isUpdatePublicPoint;
        bool isUpdateIsInitialPoint;

        /// <summary>
        /// 上次操作时间
        /// </summary>
        DateTime lastMesureTime = DateTime.Now;


        /// <summary>
        /// 代表当前正在使用的学习用测站
        /// </summary>
        StudyPoint usingStation { get; set; } = null;
        /// <summary>
        /// 代表正在测量的学习点
        /// </summary>
        StudyPoint measuringThPoint { get; set; } = null;

        /// <summary>
        /// 代表正在使用的反射器
        /// </summary>
        TMOSReflectorDefine usingReflector { get; set; } = null;
        /// <summary>
        /// The measure-section helper, created with this object. Its events are wired once in the
        /// constructor.
        /// </summary>
        MeasureSectionBLL msSectionBLL = new MeasureSectionBLL();

        public MeasureSectionBLL MsSectionBLL => msSectionBLL;
        #endregion

        #region 函数
        /// <summary>
        /// Guards initial() so that the column setup and event subscriptions happen only once.
        /// </summary>
        bool haveInitial = false;

        /// <summary>
        /// 在绑定界面前执行，或者同步执行。返回是否执行了刷新
        /// </summary>
        /// <returns></returns>
        [Description("在绑定界面前执行，或者同步执行。返回是否执行了刷新")]
        public CommonExecuteResult<List<StudyPoint>> Refresh(bool forceQueryDb)
        {
            // Loads the points for the current project and, when needed, replaces StudyPoints and
            // Stations with them. Without a project it broadcasts the error and returns a failed
            // result.
            initial();
            CommonExecuteResult<List<StudyPoint>> res = new CommonExecuteResult<List<StudyPoint>>();
            if (CurrentProject == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // The stale flag is read before ProvideStudyPoints runs, because that call clears the
            // flag after reloading.
            bool isRefrshStudyPoint = needRefreshStudyList;
            res.Content = ProvideStudyPoints(CurrentProject, forceQueryDb);
            res.IsSuccess = true;
            // The UI lists are rebuilt when the project changed, when they are empty, when the
            // cache was changed by a save or delete, or when a database query was forced.
            // Otherwise the existing list objects stay.
            if ((isRefrshStudyPoint  ||  StudyPoints.Count == 0 || listChanged ) || forceQueryDb)
            {
                listChanged = false;
                StudyPoints.Clear();
                Stations.Clear();
                StudyPoints.AddRange(res.Content);
                Stations.AddRange(res.Content.Where(t => t.IsStation));
            }


            //刷新测站信息
            if (Stations.Count > 0)
            {
                // When there are stations, the last one becomes the selected station on every
                // refresh.
                SelectStation = Stations[Stations.Count-1];
            }


            return res;
        }

        public Task DownLoadSpAsync()
        {
            return DownLoadSpAsync(currentProject);
        }

        /// <summary>
        /// Imports points from the configured input file into the project, on a worker thread.
        /// Names that already exist get '#' characters appended, and numeric reflector names are
        /// treated as prism constants. Saved points are added to StudyPoints only if the project is
        /// still current.
        /// </summary>
        public async Task DownLoadSpAsync(TMOSProject project)
        {
            if (project == null)
            {
                return;
            }
            List<StudyPoint> newSps = new List<StudyPoint>(1000);
            await Task.Run(() =>
            {
                TMOSReflectorDefineBLL reflectorBLL = new TMOSReflectorDefineBLL(project.DBName);
                List<TMOSReflectorDefine> reflectors = ReflectorProvider.ProvideReflectors(project);
                List<StudyPoint> Sps = InputSettingBLL.Invoke<StudyPoint>();
                StudyPointBLL spBLL = new StudyPointBLL(project.DBName);

                //获取反射器对应
                for (int i = 0; i < Sps.Count; i++)
                {
                    risDisProcess(Sps.Count, i + 1, FormatHelper.GetWord("SavingStudyPoints"));
                    StudyPoint p = Sps[i];
                    if (p == null) continue;
                    //防止重名
                    string pn = p.POINT_NAME;
                    int In = 1;
                    // The name is checked against the database. Each pass appends one '#', so an
                    // existing "A" becomes "A#", then "A##" if that also exists.
                    while (spBLL.Exists(s => s.POINT_NAME == pn, out bool exists) & exists)
                    {
                        string insertM = new string('#', In);
                        pn = pn + insertM;
                    }
                    p.POINT_NAME = pn;

                    // A numeric reflector name is read as a prism constant. The first reflector
                    // with that constant is used, or a new reflector named after the number is
                    // created and added to the local list so later rows can reuse it.
                    if (double.TryParse(p.ReflectorName, out double pc))
                    {
                        //如果是数据，代表输入的是反射器常数
                        TMOSReflectorDefine midelPh = reflectors.Find(s => s.Prism_Constant == pc);
                        if (midelPh == null)
                        {
                            //如果是空集，需要新创建反射器
                            midelPh = new TMOSReflectorDefine()
                            {
                                NAME = p.ReflectorName,
                                Prism_Constant = pc,
                            };
                            reflectorBLL.Add(midelPh);
                            reflectors.Add(midelPh);
                        }
                        p.ReflectorName = midelPh.NAME;
                        p.ReflectorId = midelPh.ID;
                        p.Reflector = midelPh;
                    }
                    else
                    {
                        // Any other name is matched exactly. When nothing matches, the point keeps
                        // its name and gets no reflector ID.
                        p.Reflector = reflectors.FirstOrDefault(t => t.NAME == p.ReflectorName);
                        if (p.Reflector != null)
                        {
                            p.ReflectorId = p.Reflector.ID;
                        }
                    }
                    //添加到列表里
                    CommonExecuteResult addRes = AddSpToDb(project, p);
                    if (addRes.IsSuccess)
                    {
                        newSps.Add(p);
                    }
                }
            });
            // StudyPoints is changed after the worker finishes, on the continuation of the await.
            if (project.Equals(CurrentProject))
            {
                StudyPoints.AddRange(newSps);
            }
        }

        public Task DownLoadUpdateSp()
        {
            return DownLoadUpdateSp(CurrentProject);
        }

        /// <summary>
        /// 导入文件，按点名更新已有学习点的选定属性
        /// </summary>
        public Task DownLoadUpdateSp(TMOSProject project)
        {
            // Updates existing points from the update-import file, matching by name. Every chosen
            // column except POINT_NAME is copied into the matching point by reflection, and then
            // the point is saved. Rows with unknown names are skipped.
            if (project == null)
            {
                return Task.CompletedTask;
            }

            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            return Task.Run(() =>
            {
                List<StudyPoint> importSps = InputUpdateSettingBLL.Invoke<StudyPoint>();
                foreach (StudyPoint sp in importSps)
                {
                    // Matching is done against StudyPoints in memory, so only points currently
                    // loaded in the list can be updated.
                    StudyPoint target = StudyPoints.FirstOrDefault(t => t.POINT_NAME == sp.POINT_NAME);
                    if (target == null)
                    {
                        continue;
                    }

                    foreach (PropertyAttr attr in InputUpdateSettingBLL.HaveChooseProp)
                    {
                        if (attr.PropertyInfo.Name == "POINT_NAME")
                        {
                            continue;
                        }

                        attr.PropertyInfo.SetValue(target, attr.PropertyInfo.GetValue(sp));
                    }

                    spBLL.Update(target);
                    target.RisPropertyChanged();
                    // Progress uses the zero-based index of the row, and a final report of 1 of 1
                    // marks the end.
                    risDisProcess(importSps.Count, importSps.IndexOf(sp), FormatHelper.GetWord("UpdatingStudyPoints"));
                }

                risDisProcess(1, 1);
            });
        }

        #endregion
        /// <summary>
        /// Set whenever the cache changes outside a full reload, so Refresh knows to rebuild
        /// StudyPoints. Refresh clears it when it rebuilds.
        /// </summary>
        protected bool listChanged { get; private set; } = false;

        /// <summary>
        /// 为了避免重新排序，使用临时列表。而且安卓中，AppDispatcher延迟十分严重，所以不用StudyPoints来显示
        /// </summary>
        [Description("为了避免重新排序，使用临时列表。而且安卓中，AppDispatcher延迟十分严重，所以不用StudyPoints来显示")]
        protected List<StudyPoint> TempList { get; } = new List<StudyPoint>(1000);
        /// <summary>
        /// Every read and write of TempList goes through this lock, because saves and reloads can
        /// run on worker threads.
        /// </summary>
        object tempListLocker = new object();

        /// <summary>
        /// Update records shown in the UI. They are filled by GetAllSpUpdateRecord or
        /// GetSpUpdateRecord and trimmed by recoverSp.
        /// </summary>
        public ObservableRangeCollection<StudyPointUpDateRecord> StudyPointUpDateRecords { get; } = new ObservableRangeCollection<StudyPointUpDateRecord>();

        #region 更新学习点
        /// <summary>
        /// 更新学习点
        /// </summary>
        /// <param name="reflector"></param>
        /// <param name="studyPoints"></param>
        /// <returns></returns>
        public Task UpDataSPs(TMOSReflectorDefine reflector, List<StudyPoint> studyPoints)
        {
            return UpDataSPs(CurrentProject, reflector, studyPoints);
        }
        /// <summary>
        /// Applies the chosen editor values to every listed point on a worker thread. It first
        /// rejects an empty list, a missing reflector when the reflector is being updated, and a
        /// missing station when the station is being updated.
        /// </summary>
        public Task UpDataSPs(TMOSProject project, TMOSReflectorDefine reflector, List<StudyPoint> studyPoints)
        {
            if (studyPoints.Count == 0)
            {
                risMsgBroadCast(FormatHelper.GetWord("PointMustBeSelected"));
                return Task.CompletedTask;
            }

            if (IsUpdateReflector && reflector == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectReflector"));
                return Task.CompletedTask;
            }


            if (IsUpdateStation && SelectStation == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NeedSelectSt"));
                return Task.CompletedTask;
            }

            // Points are updated one after another, and each one is notified after it is written.
            return Task.Run(() =>
            {
                int Current = 1;
                foreach (StudyPoint m in studyPoints)
                {
                    UpdateSp(project, m, reflector);
                    risDisProcess(studyPoints.Count, Current++, FormatHelper.GetWord("PerformingUpdateOperation"));
                    m.RisPropertyChanged();
                }
            });
        }

        /// <summary>
        /// When true, coordinates are computed again from the stored readings and the station
        /// during UpdateSp.
        /// </summary>
        public bool IsReCalWhileUpdate { get; set; }
        /// <summary>
        /// When true, changing a point's reflector also shifts its slope distance by the difference
        /// between the old and new prism constants.
        /// </summary>
        public bool IsUpdateSdWhileUpdateReflector { get; set; }
        /// <summary>
        /// 更新点位属性
        /// </summary>
        /// <param name="project"></param>
        /// <param name="m"></param>
        /// <param name="Reflector"></param>
        [Description("更新多个点的时候用")]
        void UpdateSp(TMOSProject project, StudyPoint m, TMOSReflectorDefine Reflector)
        {
            // Each call opens its own data-access objects for the project database.
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            TMOSReflectorDefineBLL reflectorBLL = new TMOSReflectorDefineBLL(project.DBName);
            reflectorBLL.MsgBroadCast = risMsgBroadCast;
            StudyPointUpDateRecordBLL upDateRecordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            upDateRecordBLL.MsgBroadCast = risMsgBroadCast;

            if (IsUpdateReflector)
            {
                // The old reflector is found by name or ID before it is replaced. This lets the
                // slope distance be corrected for the prism constant change.
                if (!string.IsNullOrEmpty(m.ReflectorName) && reflectorBLL.GetModel(t => t.NAME == m.ReflectorName || t.ID == m.ReflectorId, out TMOSReflectorDefine oldRef))
                {
                    if (IsUpdateSdWhileUpdateReflector && oldRef.Prism_Constant != Reflector.Prism_Constant)
                    {
                        // Constants are divided by 1000 before they are added. Going from an old
                        // constant of -30 to a new one of 0 adds 0.030 to orglSd.
                        m.orglSd += (Reflector.Prism_Constant - oldRef.Prism_Constant) / 1000.0;
                    }
                }
                m.Reflector = Reflector;
                m.ReflectorName = Reflector.NAME;
                m.ReflectorId = Reflector.ID;


            }

            // Both the horizontal and the vertical control flags come from the editor whenever
            // control flags are being updated.
            if (IsUpdateIsControlPoint)
            {
                m.IsControlPoint = IsControlPoint;
                m.IsVerControlPoint = IsVerControlPoint;
            }


            if (IsUpdateStation)
            {
                m.StationName = SelectStation.POINT_NAME;
                m.StationId = SelectStation.ID;
            }

            if (IsUpdateRemark)
            {
                m.REMARK = Remark;
            }

            if (IsUpdateMileage)
            {
                m.Mileage = Mileage;
            }

            if (IsUpdateTargetHeight)
            {
                m.TargetHeight = TargetHeight;
            }

            // A control point is never kept as a spare control point, whatever update flags are
            // set.
            if (m.IsControlPoint)
            {
                m.IsSpareControlPoint = false;
            }

            if (IsUpdatePublicPoint)
            {
                m.IsPublicPoint = IsPublicPoint;
            }

            if (IsUpdateIsInitialPoint)
            {
                m.IsInitialPoint = IsInitialPoint;
            }

            ///如果进行了重计算,必须存在测站
            ///
            if (IsReCalWhileUpdate && m.orglSd!=0)
            {
                // Recalculation needs a slope distance and the point's station in Stations.
                // Without either, the coordinates are left unchanged.
                StudyPoint station = Stations.Find(s => s.ID == m.StationId);
                if (station != null)
                {
                    AngCoordCaculater.CulCoordinate(m, m.TargetHeight, m.orglSd, m.orglHar, m.orglVar, station);
                }
            }

            if (IsUpdateOrglRecord)
            {
                // Cycle-0 update records of this point get its current name, and both their old
                // and new coordinates are set to its current coordinates.
                long pid = m.ID;

                List<StudyPointUpDateRecord> records = null;
                var getRecordsRes = upDateRecordBLL.List(t => t.PointId == pid && t.UpdateAtCyc == 0, out records);
                if(getRecordsRes)
                {
                    foreach(StudyPointUpDateRecord cp in records)
                    {
                        cp.POINT_NAME = m.POINT_NAME;
                        cp.NewN = cp.OldN = m.N;
                        cp.NewE = cp.OldE = m.E;
                        cp.NewZ = cp.OldZ = m.Z;
                        upDateRecordBLL.Update(cp);
                    }
                }
            }

            // The point is written last, so every change above is stored in one update.
            spBLL.Update(m);
        }

        /// <summary>
        /// Saves a point that may have been renamed. Points that refer to it by station ID or by
        /// its previous name get the new station name. If the name really changed, the rename is
        /// pushed into the related tables on a worker thread, and the old name is restored if that
        /// fails.
        /// </summary>
        protected Task updateSpWhilePointNameChange(TMOSProject project,StudyPoint studyPoint, string usePointName)
        {
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;

            if (!spBLL.Update(studyPoint))
            {
                return Task.CompletedTask;
            }

            studyPoint.RisPropertyChanged();
            // Points are found by station ID or by the old station name, so references that hold
            // only the name are updated too.
            List<StudyPoint> effectPoints = StudyPoints.Where(s => s.StationId == studyPoint.ID || s.StationName == usePointName).ToList();
            foreach (StudyPoint sp in effectPoints)
            {
                sp.StationName = studyPoint.POINT_NAME;
                sp.RisPropertyChanged();
            }

            ///一旦点名发生变化，进行大范围数据处理
            if (studyPoint.POINT_NAME != usePointName)
            {
                return Task.Run(() =>
                {
                    var identifyRes= updateSpNameTirgger(project, new IdName()
                    {
                        Id = studyPoint.ID,
                        NewName = studyPoint.POINT_NAME
                    });
                    if (!identifyRes )
                    {
                        // If the rename could not be applied to the related tables, the point gets
                        // its old name back, both in memory and in the database.
                        studyPoint.POINT_NAME = usePointName;
                        studyPoint.RisPropertyChanged();
                        spBLL.Update(s => s.POINT_NAME, usePointName, p => p.ID == studyPoint.ID);
                    }
                });
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Renames the point in the dependent tables through UpdateTriggers, then sets STATION_NAME
        /// in the cycle info rows of that point ID. It returns false without a project or when
        /// either step fails.
        /// </summary>
        private bool updateSpNameTirgger(TMOSProject project,IdName idnewName)
        {
            if (project == null)
            {
                return false;
            }
            string newName = idnewName.NewName;
            long id = idnewName.Id;
            if (!UpdateTriggers.UpdatePointNameII(project.DBName, DBSetting.GetSetting(), id, newName))
            {
                return false;
            }

            CycInfoBLL cycInfoBLL = new CycInfoBLL(project.DBName);
            var updateCycRes = cycInfoBLL.Update(s => s.STATION_NAME, newName, p => p.PointId == id);
           
            return updateCycRes;
        }

        [Description("更新单个学习点")]
        public Task<CommonExecuteResult> UpDataSp()
        {
            // Saves the editor values into the selected point, using the selected station and
            // reflector.
            return UpDataSp(CurrentProject, SelectSp, SelectStation, SelectedReflctor as TMOSReflectorDefine);
        }

        /// <summary>
        /// Checks the edited values, writes them into the point and saves it; a renamed point is
        /// renamed where stations refer to it. A given station becomes the point's station.
        /// </summary>
        public async Task<CommonExecuteResult> UpDataSp(TMOSProject project, StudyPoint sp, StudyPoint station, TMOSReflectorDefine reflector)
        {
            // Validation happens before anything is written, so a failed check leaves the point
            // untouched.
            var res = CheckUpdateSpProperties(project, sp, reflector);
            if (!res.IsSuccess)
            {
                return res;
            }
            // The old name is kept before the editor values are copied, so the rename step can
            // compare against it and restore it.
            string usePointName = sp.POINT_NAME;
            // The edited name, coordinates, reflector, target height, public flag and remark are
            // copied into SelectSp.
            setUpdateSpProperites(reflector);
            if (station != null)
            {
                sp.StationName = station.POINT_NAME;
                sp.StationId = station.ID;
            }
            await updateSpWhilePointNameChange(project, sp, usePointName);
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Copies the editor fields into SelectSp. The reflector must not be null, which
        /// CheckUpdateSpProperties ensures when it runs first.
        /// </summary>
        private void setUpdateSpProperites(TMOSReflectorDefine Reflector)
        {
            SelectSp.POINT_NAME = SpName;
            SelectSp.N = N;
            SelectSp.E = E;
            SelectSp.Z = Z;
            SelectSp.ReflectorName = Reflector.NAME;
            SelectSp.ReflectorId = Reflector.ID;
            SelectSp.Reflector = Reflector;
            SelectSp.TargetHeight = TargetHeight;
            SelectSp.IsPublicPoint = IsPublicPoint;
            SelectSp.REMARK = Remark;
        }

        /// <summary>
        /// Rejects a missing point, an empty name and a missing reflector, broadcasting the reason
        /// for each.
        /// </summary>
        private CommonExecuteResult CheckUpdateSpProperties(TMOSProject project, StudyPoint sp, TMOSReflectorDefine Reflector)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (sp == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("PointMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (string.IsNullOrEmpty(SpName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedInputName"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (Reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            string spName = SpName;
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            // The name must be unique across the database, apart from the point being edited.
            // Keeping its own name is therefore allowed.
            if (spBLL.Exists(p => p.POINT_NAME == spName && p.ID != sp.ID, out bool exists) & exists)
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", SpName));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 整体旋转学习点的水平角，可选重算坐标
        /// </summary>
        public void UpDataSPs(double dHar, bool ReCal, List<StudyPoint> studyPoints)
        {
            UpDataSPs(CurrentProject, dHar, ReCal, studyPoints);
        }

        /// <summary>
        /// Rotates the stored horizontal readings of the listed points by dHar degrees and saves
        /// them. When ReCal is true, coordinates are also computed again from the rotated readings
        /// for points that have a station and a slope distance.
        /// </summary>
        public void UpDataSPs(TMOSProject project, double dHar, bool ReCal, List<StudyPoint> studyPoints)
        {
            if (project == null)
            {
                return;
            }

            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            foreach (StudyPoint s in studyPoints)
            {
                double har = FormatHelper.ParseAngleToDegree(s.orglHar);
                double var = FormatHelper.ParseAngleToDegree(s.orglVar);
                //倒镜读数转为正镜
                if (var > 180)
                {
                    // Face-right readings are turned into face-left ones. For example, vertical
                    // 270 and horizontal 100 become vertical 90 and horizontal 280.
                    var = 360 - var;
                    har -= 180;
                    if (har < 0)
                    {
                        har += 360;
                    }
                }

                // After the rotation the angle is brought back into the azimuth range by
                // CastAzimuth.
                har += dHar;
                har = AngCoordCaculater.CastAzimuth(har);
                if (ReCal)
                {
                    if (Stations.Exists(p => p.ID == s.StationId))
                    {
                        StudyPoint station = Stations.Find(p => p.ID == s.StationId);
                        if (s.orglSd != 0)
                        {
                            AngCoordCaculater.CulCoordinate(s, s.TargetHeight, s.orglSd, har, var, station);
                        }
                    }
                }

                // The readings are stored in face-left form even when ReCal is false, so this call
                // can also normalise readings.
                s.orglHar = FormatHelper.DegreeAngToStringAng(har);
                s.orglVar = FormatHelper.DegreeAngToStringAng(var);
                spBLL.Update(s);
                s.RisPropertyChanged();
            }
        }

        #endregion


        #region 增加新点
        /// <summary>
        /// 增加新点到列表中
        /// </summary>
        /// <param name="project"></param>
        /// <param name="spName"></param>
        /// <param name="n"></param>
        /// <param name="e"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public CommonExecuteResult<StudyPoint> AddSp(TMOSProject project, string spName, double n, double e, double z)
        {
            // Adds a point from a name and coordinates only. The control, station and
            // vertical-control editor flags are cleared first and stay cleared afterwards.
            IsControlPoint = false;
            IsStation = false;
            IsVerControlPoint = false;
            N = n;
            E = e;
            Z = z;
            SpName = spName;
            return AddSp(project);
        }
        public CommonExecuteResult<StudyPoint> AddSp(TMOSProject project)
        {
            // Uses the reflector currently selected in the editor.
            return AddSp(project,this.SelectedReflctor);
        }
        public CommonExecuteResult<StudyPoint> AddSp(TMOSProject project, ReflectorDefine Reflector)
        {
            return AddSpAfterSetProperties(project, new StudyPoint(), Reflector);
        }
        /// <summary>
        /// 用于批量导入
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult<StudyPoint> AddSpAfterSetProperties(TMOSProject project, StudyPoint newSp, ReflectorDefine Reflector)
        {
            // Builds the point from the editor fields and saves it. The check is against
            // CurrentProject, while the point is saved to the given project.
            CommonExecuteResult<StudyPoint> res = new CommonExecuteResult<StudyPoint>();
            if (CurrentProject == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // When the properties fail validation, the result is returned without an exception;
            // the reason has already been broadcast.
            CommonExecuteResult checkUpdateSpProperties = SetNewSpProperties(newSp, Reflector);
            if (!checkUpdateSpProperties.IsSuccess)
            {
                return res;
            }

            CommonExecuteResult saveRes= SaveNewSpToDB(project,newSp);
            if(saveRes.IsSuccess)
            {
                res.Content = newSp;
                res.IsSuccess = true;
            }

            return res;

        }

        /// <summary>
        /// 根据当前输入设置新学习点属性
        /// </summary>
        /// <param name="m"></param>
        /// <param name="Reflector"></param>
        private CommonExecuteResult SetNewSpProperties(StudyPoint m, ReflectorDefine Reflector)
        {
            // Fills a new point from the editor fields. It fails on a name already used in
            // StudyPoints or Stations, or on an empty name. The reflector and station are set only
            // when present.
            CommonExecuteResult res = new CommonExecuteResult();
            if (StudyPoints.Exists(p => p.POINT_NAME == SpName) || Stations.Exists(p => p.POINT_NAME == SpName))
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", SpName));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (string.IsNullOrEmpty(SpName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedInputName"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (Reflector != null)
            {
                m.ReflectorName = Reflector.NAME;
                m.ReflectorId = Reflector.ID;
                m.Reflector = Reflector;
            }


            if (SelectStation != null)
            {
                m.StationName = SelectStation.POINT_NAME;
                m.StationId = SelectStation.ID;
            }


            m.POINT_NAME = SpName;
            m.REMARK = Remark;
            m.N = N;
            m.E = E;
            m.Z = Z;
            m.TargetHeight = TargetHeight;
            m.IsControlPoint = IsControlPoint;
            m.IsVerControlPoint = IsVerControlPoint;
            m.IsSpareControlPoint = IsSpareControlPoint;
            m.IsPublicPoint = IsPublicPoint;
            // The initial flag is taken only for control points, and a control point is never a
            // spare one.
            if (IsControlPoint)
            {
                m.IsInitialPoint = IsInitialPoint;
                m.IsSpareControlPoint = false;
            }

            res.IsSuccess = true;

            return res;
        }
        #endregion

        #region 重算坐标
        /// <summary>
        /// 点重新计算
        /// </summary>
        /// <param name="PointNames"></param>
        /// <returns></returns>
        public Task ReCal(List<StudyPoint> PointNames)
        {
            return ReCal(CurrentProject, PointNames);
        }

        /// <summary>
        /// Coordinates computed again from each point's readings and its station, angles unturned.
        /// </summary>
        public Task ReCal(TMOSProject project, List<StudyPoint> PointNames)
        {
            // Recalculation reuses the rotation routine with a rotation of 0, so any face-right
            // readings are also stored as face-left.
            return Task.Run(() => UpDataSPs(project, 0, true, PointNames));
        }

        #endregion

        #region 删除测点

        public StudyPointUpDateRecord SelectedStudyPointUpDateRecord { get; set; }
        /// <summary>
        /// 删除列表中选中的学习/假设点
        /// </summary>
        public async void DeleteSelectedSp()
        {
            // Deletes the selected point and then clears the editor selection. As an async void
            // method, its exceptions are not returned to the caller.
            if (SelectSp == null)
                return;
            await DeleteAsync(new List<StudyPoint>() { SelectSp });
            SelectSp = null;

        }
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="PointNames"></param>
        /// <returns></returns>
        public Task DeleteAsync(List<StudyPoint> PointNames)
        {
            return DeleteAsync(CurrentProject, PointNames);
        }

        /// <summary>
        /// Deletes each point with its raw data, rounds, team memberships and cycle rows.
        /// </summary>
        public async Task DeleteAsync(TMOSProject project, List<StudyPoint> PointNames)
        {
            // Points are deleted one at a time. StudyPointDeletedEvent is raised after each
            // database delete.
            int current = 1;
            foreach (var sp in PointNames)
            {
                risDisProcess(PointNames.Count, current++, FormatHelper.GetWord("PerformingUpdateOperation"));
                await DeleteStudyPointAsync(project, sp.POINT_NAME);
                StudyPointDeletedEvent?.Invoke(project, sp.ID);
            }
        }

        #endregion



        #region 界面方面

        #region  确定点属性

        /// <summary>
        /// 更新IsControlPoint值
        /// </summary>
        /// <param name="Cps"></param>
        public void UpdateIsControlPoint(List<StudyPoint> Cps)
        {
            UpdateIsControlPoint(CurrentProject, Cps);
        }
        /// <summary>
        /// Toggles the control state of each point. The horizontal and vertical flags are set to
        /// the same new value, and the spare flag is cleared on points that become control points.
        /// Each point is notified only when its save succeeds.
        /// </summary>
        public void UpdateIsControlPoint(TMOSProject project, List<StudyPoint> Cps)
        {
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;

            if (Cps.Count == 0)
            {
                return;
            }

            foreach (StudyPoint d in Cps)
            {
                //切换水平控制点
                d.IsVerControlPoint = d.IsControlPoint = !d.IsControlPoint;
                if (d.IsControlPoint)
                {
                    //控制点不能为备用控制点
                    d.IsSpareControlPoint = false;
                }

                if (spBLL.Update(d))
                {
                    d.RisPropertyChanged();
                }


            }

            // The editor flag follows the new state of the last point in the list.
            IsControlPoint = Cps[Cps.Count - 1].IsControlPoint;
        }

        #endregion

        #region 转向
        /// <summary>
        /// 仪器转向到选中的学习点坐标
        /// </summary>
        public Task<CommonExecuteResult> TurnToPosition()
        {
            return TurnToPosition(SelectSp);
        }

        /// <summary>
        /// Turns the point's station instrument towards it. The target directions are computed from
        /// the station and point coordinates, and success or timeout is reported through instrument
        /// callbacks.
        /// </summary>
        public async Task<CommonExecuteResult> TurnToPosition(StudyPoint sp)
        {
            if (sp == null)
            {
                string no = FormatHelper.GetWord("MustSelectOnTarget");
                risMsgBroadCast(no);
                return new CommonExecuteResult(new Exception(no));
            }

            // The station is looked up in StudyPoints by the point's StationId, not in Stations.
            StudyPoint st = StudyPoints.FirstOrDefault(t => t.ID == sp.StationId);
            if (st == null)
            {
                string msg = FormatHelper.GetWord("NeedSelectSt");
                risMsgBroadCast(msg);
                return new CommonExecuteResult(new Exception(msg));
            }

            CommonExecuteResult<TMOSTS> tsRes= await TMOSTsProvider.ProviderTs(CurrentProject, st.Instrument_Name, true);
            if(!tsRes.IsSuccess)
            {
                return tsRes;
            }

            StudyPoint msp = sp;

            // This fills ExpectedLHar and ExpectedLVar on the point from its coordinates relative
            // to the station.
            AngCoordCaculater.SetPointsAngleSD((IMeasurePoint)msp, st);


            TMOSTS CSS = tsRes.Content;
            if (CSS == null)
            {
                string msg = FormatHelper.GetWord("TsDonotConnected");
                risMsgBroadCast(msg);
                return new CommonExecuteResult(new Exception(msg));
            }
            // The rate check comes after the instrument is obtained, so a rejected call still asks
            // the provider for the instrument.
            if (IsOperationTooOften())
            {
                string msg = FormatHelper.GetWord("OperateTooFrequently");
                risMsgBroadCast(msg);
                return new CommonExecuteResult(new Exception(msg));
            }
            CSS.MaskSignal();
            #region 回调函数
            // Both callbacks are replaced on every turn, so only the latest caller's messages are
            // shown.
            CSS.DoAfterFinishTurning = (css) =>
            {
                risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));

            };

            CSS.DoAfterTurningTimeOut = (css) =>
            {
                risMsgBroadCast(FormatHelper.GetWord("MakePositionTimeOut"));

            };
            #endregion
            return CSS.TurnPosition(msp.ExpectedLHar, msp.ExpectedLVar, true);
        }
        #endregion

        #endregion

        /// <summary>
        /// 点亮激光
        /// </summary>
        /// <param name="on"></param>
        public void LightOn(bool on)
        {
            // Does nothing when no instrument can be resolved for the selected station.
            if (SelectCss != null)
            {
                if (on)
                    SelectCss.LaserLightON();
                else
                    SelectCss.LaserLightOFF();
            }

        }

        public void ReCalAngles(List<StudyPoint> studyPoints)
        {
            ReCalAngles(CurrentProject, studyPoints);
        }

        /// <summary>
        /// Fills in readings for points that have coordinates but no slope distance. Their station
        /// direction and distance are computed from the coordinates, and the computed values are
        /// stored as the readings.
        /// </summary>
        public void ReCalAngles(TMOSProject project, List<StudyPoint> studyPoints)
        {
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;

            int currentProcess = 1;


            foreach (StudyPoint sp in studyPoints)
            {
                risDisProcess(studyPoints.Count, currentProcess++, FormatHelper.GetWord("PerformingUpdateOperation"));
                // Points that already have a measured distance keep their readings.
                if (sp.orglSd != 0)
                {
                    continue;
                }
                // A StationId of -1 is skipped, as are points whose station is not in Stations.
                if (sp.StationId == -1)
                {
                    continue;
                }

                StudyPoint station = Stations.Find(t => t.ID == sp.StationId);
                if (station == null)
                {
                    continue;
                }

                AngCoordCaculater.SetPointsAngleSD((IMeasurePoint)sp, station);
                sp.orglHar = FormatHelper.DegreeAngToStringAng(sp.ExpectedLHar);
                sp.orglVar = FormatHelper.DegreeAngToStringAng(sp.ExpectedLVar);
                sp.orglSd = sp.ExpectedSd;
                // The loop stops at the first failed save, so the points after it are left
                // unchanged.
                if (!spBLL.Update(sp))
                {
                    break;
                }
            }

            // Notifications for all listed points are raised on the UI dispatcher, including
            // points that were skipped.
            AppDispatcher(new Action(() =>
            {
                studyPoints.ForEach(s => s.RisPropertyChanged());
            }));
            risDisProcess(1, 1, FormatHelper.GetWord("PerformingUpdateOperation"));
        }

        #endregion

        #region 设置D住哦

        /// <summary>
        /// Centre-correction values shown in the editor. SelectSpCentralCorrection loads them, and
        /// UpdateSelectSpCentralCorrection writes them back.
        /// </summary>
        public double CentralCorrectiondN { get => centralCorrectiondN; set => Set(ref centralCorrectiondN, value); }
        public double CentralCorrectiondE { get => centralCorrectiondE; set => Set(ref centralCorrectiondE, value); }
        public double CentralCorrectiondZ { get => centralCorrectiondZ; set => Set(ref centralCorrectiondZ, value); }

        private double centralCorrectiondN = 0;
        private double centralCorrectiondE = 0;
        private double centralCorrectiondZ = 0;
        /// <summary>
        /// Compared against distances multiplied by 1000, so the default of 30 means 0.030
        /// coordinate units.
        /// </summary>
        public double MaxDisOfMatchPoint { get; set; } = 30;
        /// <summary>
        /// Selecting a correction copies its dN, dE and dZ into the editor. Selecting null leaves
        /// the editor values unchanged.
        /// </summary>
        public SpCentralCorrection SelectSpCentralCorrection
        {
            get => selectSpCentralCorrection; set
            {
                selectSpCentralCorrection = value;
                if (value != null)
                {
                    this.CentralCorrectiondN = value.dN;
                    this.CentralCorrectiondE = value.dE;
                    this.CentralCorrectiondZ = value.dZ;
                }
            }
        }

        TMOSProject currentProject;
        SpCentralCorrection selectSpCentralCorrection;

        public ObservableRangeCollection<SpCentralCorrection> SpCentralCorrections { get; } = new ObservableRangeCollection<SpCentralCorrection>();

        /// <summary>
        /// For each correction, finds the nearest other corrected point within MaxDisOfMatchPoint.
        /// The correction becomes the coordinate difference to that point and is saved. Corrections
        /// whose point is not in StudyPoints, or that have no neighbour in range, are left
        /// unchanged.
        /// </summary>
        public void AutoSetSpCentralCorrections()
        {
            SpCentralCorrectionBLL spCsBLL = new SpCentralCorrectionBLL(CurrentProject.DBName);
            spCsBLL.MsgBroadCast = risMsgBroadCast;
            foreach (SpCentralCorrection p1 in SpCentralCorrections)
            {
                StudyPoint mainPoint = StudyPoints.Find(s => s.ID == p1.PointId);
                if (mainPoint == null)
                {
                    continue;
                }

                StudyPoint minPoint = null;
                double minDis = double.MaxValue;
                foreach (SpCentralCorrection p2 in SpCentralCorrections)
                {
                    StudyPoint pm1 = StudyPoints.Find(s => s.ID == p2.PointId);
                    if (pm1 == null || pm1 == mainPoint)
                    {
                        continue;
                    }

                    //极坐标
                    double dN = (pm1.N - mainPoint.N) * 1000;
                    double dE = (pm1.E - mainPoint.E) * 1000;
                    double dZ = (pm1.Z - mainPoint.Z) * 1000;
                    // The distance is scaled by 1000. For example, two points 0.010 apart give 10,
                    // which is under the default limit of 30, so they match.
                    double tdis = Math.Sqrt(dN * dN + dE * dE + dZ * dZ);
                    if (tdis < MaxDisOfMatchPoint && tdis < minDis)
                    {
                        minPoint = pm1;
                        minDis = tdis;
                    }
                }

                if (minPoint == null)
                {
                    continue;
                }

                // Stored unscaled, as the neighbour's coordinates minus this point's coordinates.
                p1.dN = minPoint.N - mainPoint.N;
                p1.dE = minPoint.E - mainPoint.E;
                p1.dZ = minPoint.Z - mainPoint.Z;
                // The first failed save ends the whole pass, so the corrections after it are not
                // processed.
                if (!spCsBLL.Update(p1))
                {
                    return;
                }

                p1.NoticUi();
            }
        }

        /// <summary>
        /// Rebuilds the correction list from the database, keeping only records whose point is in
        /// StudyPoints and filling in their names. Every point without a record then gets a new
        /// zero record, stored in the database.
        /// </summary>
        public void RefreshSpCentralCorrectionList()
        {
            SpCentralCorrections.Clear();
            SpCentralCorrectionBLL spCsBLL = new SpCentralCorrectionBLL(CurrentProject.DBName);
            spCsBLL.MsgBroadCast = risMsgBroadCast;

            List<SpCentralCorrection> spCs = null;
            if (!spCsBLL.ListAll(out spCs))
            {
                return;
            }

            foreach (SpCentralCorrection t in spCs)
            {
                StudyPoint sp = StudyPoints.Find(s => s.ID == t.PointId);
                if (null != sp)
                {
                    t.POINT_NAME = sp.POINT_NAME;
                    SpCentralCorrections.Add(t);
                }
            }

            foreach (StudyPoint sp in StudyPoints)
            {
                SpCentralCorrection spc = SpCentralCorrections.Find(s => s.PointId == sp.ID);
                if (spc == null)
                {
                    SpCentralCorrection copc = new SpCentralCorrection()
                    {
                        PointId = sp.ID,
                        POINT_NAME = sp.POINT_NAME,
                    };
                    spCsBLL.Add(copc);
                    SpCentralCorrections.Add(copc);
                }
            }
        }

        /// <summary>
        /// Writes the editor values into the selected correction and saves it. It returns false
        /// without a project, without a selection, or when the save fails.
        /// </summary>
        public bool UpdateSelectSpCentralCorrection()
        {
            if (CurrentProject == null)
            {
                return false;
            }

            if (SelectSpCentralCorrection == null)
            {
                return false;
            }

            SpCentralCorrectionBLL spCsBLL = new SpCentralCorrectionBLL(CurrentProject.DBName);
            spCsBLL.MsgBroadCast = risMsgBroadCast;
            SelectSpCentralCorrection.dN = CentralCorrectiondN;
            SelectSpCentralCorrection.dE = CentralCorrectiondE;
            SelectSpCentralCorrection.dZ = CentralCorrectiondZ;

            if (!spCsBLL.Update(SelectSpCentralCorrection))
            {
                return false;
            }

            SelectSpCentralCorrection.NoticUi();
            return true;
        }
        #endregion

        #region 附加属性

        /// <summary>
        /// Resolves the instrument for a station's instrument name. SelectCss returns null while it
        /// is not set.
        /// </summary>
        public ITMOSTsProvider TMOSTsProvider { get; set; }

        #endregion

        #endregion


        #region 外界获取测点添加到列表中

        /// <summary>
        /// The point currently being measured, built by IsMeasuringPointInitial. The save callbacks
        /// read it when the readings arrive.
        /// </summary>
        protected StudyPoint MeasuringPoint { get; set; }

        /// <summary>
        /// 每次存储学习点时使用
        /// </summary>
        public ITeamProvider TeamProvider { set; get; }

        /// <summary>
        /// 测量点坐标，但不用保存
        /// </summary>
        /// <param name="reflector"></param>
        /// <returns></returns>
        [Obsolete]
        public CommonExecuteResult MeasurePointNotSaveDb(TMOSReflectorDefine reflector)
        {
            // Starts a measurement whose readings only fill MeasuringPoint's coordinates. The
            // callbacks are chosen by the shape of the data: two-face results go to the
            // face-averaging overload, single-face results to the other.
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectProject"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }


            res = IsMeasuringPointInitial(reflector);
            if (!res.IsSuccess)
            {
                return res;
            }

            GetChSdDataCallBack = (ts, data) => CulStudyPointCoord(MeasuringPoint, ts, data);
            GetSdDataCallBack = (ts, data) => CulStudyPointCoord(MeasuringPoint, ts, data);
            return Measure(reflector, IsMeasureTwoFace);
        }
        /// <summary>
        /// Measures one point without saving it and returns it with computed coordinates. Both
        /// faces are measured only when the instrument is automatic and two-face measuring is on.
        /// </summary>
        public async Task<CommonExecuteResult<StudyPoint>> MeasurePointNotSaveDbAsync(TMOSReflectorDefine reflector)
        {
            if (CurrentProject == null)
            {
                var noeffic = new Exception(FormatHelper.GetWord("NeedSelectProject"));
                return new CommonExecuteResult<StudyPoint>(noeffic);
            }

            var inires = IsMeasuringPointInitial(reflector);
            if (!inires.IsSuccess)
            {
                // The failed validation result is returned as is; it already carries the error.
                return inires;
            }

            var msp = inires.Content;

            if (SelectCss == null)
            {
                var noSelectCss = new Exception(FormatHelper.GetWord("NeedSelectConnectedTs"));
                return new CommonExecuteResult<StudyPoint>(noSelectCss);
            }
            if (SelectCss.IsAutoTS && IsMeasureTwoFace)
            {
                var sdRes = await MeasureAsync(reflector, ChCount);
                if (sdRes.IsSuccess)
                {
                    CulStudyPointCoord(msp, SelectCss, sdRes.Content);
                    return new CommonExecuteResult<StudyPoint>(msp);
                }
                else
                    return new CommonExecuteResult<StudyPoint>(sdRes);
            }
            else
            {
                var sdRes = await MeasureAsync(reflector);
                if (sdRes.IsSuccess)
                {
                    CulStudyPointCoord(msp, SelectCss, sdRes.Content);
                    return new CommonExecuteResult<StudyPoint>(msp);
                }
                else
                    return new CommonExecuteResult<StudyPoint>(sdRes);

            }
        }

        /// <summary>
        /// 量点，学习并保存，用于仪器以设定值
        /// </summary>
        /// <param name="reflector"></param>
        /// <returns></returns>
        public CommonExecuteResult MeasurePoint(TMOSProject project, TMOSReflectorDefine reflector, bool measureTwoFace =false)
        {
            // Measures and stores a new point in the given project. Both callbacks save through
            // CulStudyPointCoordAndSaveToDb. Both faces are measured for horizontal or vertical
            // control points, or when requested.
            CommonExecuteResult res = new CommonExecuteResult();
            if (project == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectProject"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }


            res = IsMeasuringPointInitial(reflector);
            if (!res.IsSuccess)
            {
                return res;
            }

            GetChSdDataCallBack = (ts, chs) => CulStudyPointCoordAndSaveToDb(project, ts, chs);
            GetSdDataCallBack = (ts, sd) => CulStudyPointCoordAndSaveToDb(project, ts, sd);
            return Measure(reflector,IsControlPoint || measureTwoFace || IsVerControlPoint);
        }

        /// <summary>
        /// Adds the ignorable-error handler to the parameters the base class uses for each distance
        /// reading.
        /// </summary>
        protected override void SetGetSdParmeter(GetSdParmeter parmeter)
        {
            base.SetGetSdParmeter(parmeter);
            parmeter.IsContinueWhileIgnorableErrorCallBack = HandleIgnorableError;
        }

        /// <summary>
        /// Decides whether measuring goes on after an ignorable distance error. With a question
        /// handler, the user's answer decides, and a no stops the instrument. Without a handler, it
        /// shows the error, stops, and returns false.
        /// </summary>
        [Description("处理可忽略的测距错误")]
        private async Task<bool> HandleIgnorableError(TSComunicationManager css, TsControlor.CMD.ExecuteResult er)
        {

            if(AsynMsgAskEvent != null)
            {
                bool isContinue = await AsynMsgAskEvent(
                FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat",
                er.ToFullExplainString())
                + " "
                + FormatHelper.GetWord("IsContinueQus"));
                if (!isContinue)
                {

                    Stop(css);
                }
                return isContinue;
            }
            else
            {
                ShowMeasureMsg(FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", er.ToFullExplainString()));
                Stop(css);
                return false;
            }
        }

        /// <summary>
        /// 量学习点
        /// </summary>
        /// <param name="css"></param>
        /// <param name="chs"></param>
        [Description("处理SD")]
        private void CulStudyPointCoordAndSaveToDb(TMOSProject project, TSComunicationManager css, List<ChSdResult> chs)
        {
            // The instrument is stopped before the readings are processed, and the laser is
            // switched on again afterwards.
            Stop(css);
            ChAvgSdData avg = SdResultTool.GetAvg(chs);
            // When the remaining 2C value exceeds 20, a warning is shown, but the point is still
            // saved.
            if (avg.DoubleC > 20)
            {
                ShowMeasureMsg(FormatHelper.GetFormatString("Remain2COverFlowFormat", avg.DoubleC.ToString("F1")));
            }
            // The averaged readings of both faces are passed as a single set of readings to the
            // save routine.
            SaveNewMeasureStudyPoint(project, MeasuringPoint, avg);

            css.LaserLightON();
        }

        /// <summary>
        /// 量学习点
        /// </summary>
        /// <param name="css"></param>
        /// <param name="chs"></param>
        [Description("处理SD")]
        private void CulStudyPointCoord(StudyPoint msp,TSComunicationManager css, List<ChSdResult> chs)
        {
            // Same processing as the saving overload, except that the result goes into the given
            // point and is reported through OnMeasureNewSpSuccess instead of being stored.
            Stop(css);

            ChAvgSdData avg = SdResultTool.GetAvg(chs);
            if (avg.DoubleC > 20)
            {
                ShowMeasureMsg(FormatHelper.GetFormatString("Remain2COverFlowFormat", avg.DoubleC.ToString("F1")));
            }
            SetStudyPointSdAndCulCoord(msp, avg);

            css.LaserLightON();
            OnMeasureNewSpSuccess?.Invoke(msp);
        }

        /// <summary>
        /// The single-face counterpart of the saving routine. There is no 2C check, because only
        /// one face was read.
        /// </summary>
        private void CulStudyPointCoordAndSaveToDb(TMOSProject project, TSComunicationManager css, SigleFaceSdResult sdResult)
        {

            Stop(css);
            AvgSdData avg = sdResult.AvgSdData;
            SaveNewMeasureStudyPoint(project, MeasuringPoint, avg);

            css.LaserLightON();
        }

        /// <summary>
        /// 量单视竿
        /// </summary>
        /// <param name="css"></param>
        /// <param name="sdResult"></param>
        private void CulStudyPointCoord(StudyPoint msp, TSComunicationManager css, SigleFaceSdResult sdResult)
        {
            // Fills the given point from one face of readings and reports it without saving.
            Stop(css);

            AvgSdData avg = sdResult.AvgSdData;
            SetStudyPointSdAndCulCoord(msp, avg);
            
            css.LaserLightON();
            OnMeasureNewSpSuccess?.Invoke(msp);
        }
        /// <summary>
        /// Receives each point measured by this class, whether saved or not.
        /// </summary>
        [Description("安卓APP用")]
        public Action<StudyPoint> OnMeasureNewSpSuccess { get; set; }
        /// <summary>
        /// Computes coordinates and then saves. Without the point's station in Stations nothing is
        /// saved, and a message is shown. The success message and event follow only a successful
        /// save.
        /// </summary>
        [Description("保存新学的点")]
        private void SaveNewMeasureStudyPoint(TMOSProject project, StudyPoint msStudyPoint, AvgSdData avgSdData)
        {
            CommonExecuteResult setRes=SetStudyPointSdAndCulCoord(msStudyPoint, avgSdData);
            if (!setRes.IsSuccess)
            {
                return;
            }

            setRes= SaveNewSpToDB(project, msStudyPoint);
            if (setRes.IsSuccess)
            {
                ShowMeasureMsg(FormatHelper.GetWord("MeasureSuccess"));
                OnMeasureNewSpSuccess?.Invoke(msStudyPoint);
            }


        }

        /// <summary>
        /// Finds the point's station in Stations by StationId. A missing station gives a failure
        /// and a message, and the point is left unchanged.
        /// </summary>
        private CommonExecuteResult SetStudyPointSdAndCulCoord(StudyPoint msStudyPoint, AvgSdData avgSdData)
        {
            StudyPoint station = this.Stations.Find(s => s.ID == msStudyPoint.StationId);
            if (station == null)
            {
                ShowMeasureMsg(FormatHelper.GetWord("NeedSelectSt"));
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedSelectSt")));
            }
            SetStudyPointSdAndCulCoord(msStudyPoint, station, avgSdData);
            return CommonExecuteResult.Success;
        } 

        /// <summary>
        /// 根据新的读数重算学习点坐标并保存
        /// </summary>
        public bool Update(TMOSProject project, StudyPoint studyPoint, AvgSdData avgSdData)
        {
            // Recomputes an existing point from new readings and saves it. It returns false when
            // the station is not in Stations or the save fails. UI notification happens only for
            // the current project.
            StudyPoint station = Stations.Find(s => s.ID == studyPoint.StationId);
            if (station == null)
            {
                return false;
            }

            SetStudyPointSdAndCulCoord(studyPoint, station, avgSdData);
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            if (!spBLL.Update(studyPoint))
            {
                return false;
            }

            if (project.Equals(currentProject))
            {
                AppDispatcher(() =>
                {
                    studyPoint.RisPropertyChanged();
                });
            }
            return true;
        }


        #endregion

        /// <summary>
        /// Stops the instrument of the selected station, if any, and clears the progress display.
        /// </summary>
        public void Stop()
        {
            if (SelectCss != null)
            {
                Stop(SelectCss);

                risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
            }


        }


        [Obsolete]
        public Func<UpdateSpTargetHeightEventArgs, Task> MeasureTargetHeightHandler { get; set; }

        /// <summary>
        /// Measures the selected point as a target-height reading.
        /// </summary>
        public async Task<CommonExecuteResult<UpdateSpTargetHeightEventArgs>> MeasureStTargetHeight(TMOSReflectorDefine reflector)
        {
            return await MeasureStTargetHeight(SelectSp, reflector);
        }

        /// <summary>
        /// Measures the point once with the selected instrument from the selected station; the
        /// reading is what UpdatePointTargetHeight takes.
        /// </summary>
        public async Task<CommonExecuteResult<UpdateSpTargetHeightEventArgs>> MeasureStTargetHeight(StudyPoint sp, TMOSReflectorDefine reflector)
        {
            // Takes one single-face measurement and returns it without storing anything. The
            // editor's TargetHeight and SelectStation at this moment are packed into the result
            // for UpdatePointTargetHeight.
            if (SelectCss == null)
            {
                return new CommonExecuteResult<UpdateSpTargetHeightEventArgs>(new Exception(FormatHelper.GetWord("NeedSelectConnectedTs")));
            }
            var sdRes = await MeasureAsync(reflector);
            if (!sdRes.IsSuccess)
            {
                return new CommonExecuteResult<UpdateSpTargetHeightEventArgs>(sdRes.InnerException);
            }
            return new CommonExecuteResult<UpdateSpTargetHeightEventArgs>(new UpdateSpTargetHeightEventArgs
            {
                StudyPoint = sp,
                TargetHeight = TargetHeight,
                AvgSdData = sdRes.Content.AvgSdData,
                Station = SelectStation,
                ReflectorDefine = reflector,
            });
        }

        /// <summary>
        /// Stores a target-height measurement. The target height is always taken from the editor's
        /// current TargetHeight, not from the argument. N, E and Z are left as stored.
        /// </summary>
        public CommonExecuteResult UpdatePointTargetHeight(TMOSProject project, UpdateSpTargetHeightEventArgs e)
        {
            StudyPoint studyPoint = e.StudyPoint;
            AvgSdData avgSdData = e.AvgSdData;
            StudyPoint station = e.Station;
            TMOSReflectorDefine reflectorDefine = e.ReflectorDefine;


            studyPoint.TargetHeight = TargetHeight;
            // The readings, station and reflector are replaced only when the point has no station
            // yet or was taken from this same station. Otherwise only the target height changes.
            if (string.IsNullOrEmpty(studyPoint.StationName) || (studyPoint.StationId == station.ID))
            {
                studyPoint.orglHar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftHar(avgSdData.Har, avgSdData.Var));
                studyPoint.orglVar = FormatHelper.DegreeAngToStringAng(AngCoordCaculater.GetLeftVar(avgSdData.Var));
                studyPoint.orglSd = avgSdData.SD;
                studyPoint.StationName = station.POINT_NAME;
                studyPoint.StationId = station.ID;
                studyPoint.ReflectorName = reflectorDefine.NAME;
                studyPoint.ReflectorId = reflectorDefine.ID;
            }

            StudyPointBLL spbll = new StudyPointBLL(project.DBName);
            spbll.MsgBroadCast = risMsgBroadCast;

            if (spbll.Update(studyPoint))
            {
                if (project.Equals(CurrentProject))
                {
                    AppDispatcher(() =>
                    {
                        studyPoint.RisPropertyChanged();
                    });

                }
                return  CommonExecuteResult.Success;

            }
            else
            {
                return new CommonExecuteResult(spbll.LastException);

            }
        }

        #region 内部方法
        /// <summary>
        /// 检查量点是否符合条件，符合时生成待测学习点
        /// </summary>
        private CommonExecuteResult<StudyPoint> IsMeasuringPointInitial(TMOSReflectorDefine reflector)
        {
            // Checks, in order: measuring rate, selected station, name, reflector, instrument. The
            // first failure is broadcast and returned. On success it builds MeasuringPoint from
            // the editor fields and returns it.
            CommonExecuteResult<StudyPoint> res = new CommonExecuteResult<StudyPoint>();
            // The rate check comes first and also restarts the three-second window, even when a
            // later check fails.
            if (IsOperationTooOften())
            {
                res.InnerException = new Exception(FormatHelper.GetWord("OperateTooFrequently"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (SelectStation == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectSt"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (string.IsNullOrEmpty(SpName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedInputName"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if (reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // The instrument is read once into a local, because every read of SelectCss queries
            // the provider.
            TSComunicationManager css = SelectCss;
            if (css == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsDonotConnected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            usingStation = SelectStation;

            MeasuringPoint = GetNewMeasuringPoint(reflector, SelectStation);
            res.IsSuccess = true;
            return res.SetContent(MeasuringPoint);
        }




        /// <summary>
        /// 使用当前属性生成新的学习点,用于测量
        /// </summary>
        /// <param name="reflector"></param>
        /// <param name="station"></param>
        /// <returns></returns>
        private StudyPoint GetNewMeasuringPoint(TMOSReflectorDefine reflector, StudyPoint station)
        {
            // New points take the trimmed SpName, the editor's target height, remark and control
            // flags, and the given reflector and station. They are never stations.
            StudyPoint m = new StudyPoint();

            m.POINT_NAME = SpName.Trim();
            m.TargetHeight = TargetHeight;
            m.ReflectorName = reflector.NAME;
            m.ReflectorId = reflector.ID;
            m.StationName = station.POINT_NAME;
            m.StationId = station.ID;
            m.SEARCH_TIME = DateTime.Now;
            m.REMARK = Remark;
            m.IsControlPoint = IsControlPoint;
            m.IsStation = false;
            m.IsVerControlPoint = IsVerControlPoint;
            m.Reflector = reflector;
            return m;
        }

        /// <summary>
        /// 是否刷新操作过快
        /// </summary>
        /// <returns></returns>
        private bool IsOperationTooOften()
        {
            // A call within three seconds of the previous one is refused. The clock restarts even
            // on refusal, so calls at 0 s, 2 s and 4 s refuse both later calls. The timestamp
            // starts when the object is created, so a measurement within three seconds of that is
            // also refused.
            if ((DateTime.Now - lastMesureTime).TotalSeconds < 3)
            {
                risMsgBroadCast(FormatHelper.GetWord("OperateTooFrequently"), this);
                lastMesureTime = DateTime.Now;
                return true;
            }
            else
            {
                lastMesureTime = DateTime.Now;
                return false;
            }
        }

        #region 重量学习点
        /// <summary>
        /// 根据测站和平均读数，设置学习点的角度，斜距，实际坐标
        /// </summary>
        /// <param name="msStudyPoint"></param>
        /// <param name="station"></param>
        /// <param name="avgSdData"></param>
        public static void SetStudyPointSdAndCulCoord(StudyPoint msStudyPoint, StudyPoint station, AvgSdData avgSdData)
        {
            // The point computes its own angles, distance and coordinates from the readings and
            // station. The station ID is then set, and the coordinate errors are computed.
            msStudyPoint.CalCoordinate(avgSdData, station);

            msStudyPoint.StationId = station.ID;

            // The error estimate always uses this fixed instrument type, not the type of the
            // station's instrument.
            CalDxx(msStudyPoint, station, InstrumentType.LeicaTSTM30);
        }

        /// <summary>
        /// 根据仪器精度计算学习点的坐标中误差
        /// </summary>
        public static void CalDxx(StudyPoint p, StudyPoint station, InstrumentType instrumentType = InstrumentType.LeicaTSTM30)
        {
            // Points without a horizontal reading or a positive slope distance get no error
            // estimate.
            if (string.IsNullOrEmpty(p.orglHar))
            {
                return;
            }

            if (p.orglSd <= 0)
            {
                return;
            }

            InstrumentPrecision precision = InstrumentPrecisionTool.GetInstrumentPrecision(instrumentType);
            if (station != null)
            {
                // With a station, its own coordinate errors are passed in as well, so they add to
                // the point's errors.
                p.SetDxyz(BaseAdjustor.GetDnez(precision, FormatHelper.ParseAngleToDegree(p.orglHar), FormatHelper.ParseAngleToDegree(p.orglVar), p.orglSd, 1, station.GetDxyz()));
            }
            else
            {
                p.SetDxyz(BaseAdjustor.GetDnez(precision, FormatHelper.ParseAngleToDegree(p.orglHar), FormatHelper.ParseAngleToDegree(p.orglVar), p.orglSd, 1, null));
            }
        }

        #endregion


        #region 存储学习点
        /// <summary>
        /// 添加点到数据库
        /// </summary>
        /// <param name="project"></param>
        /// <param name="msStudyPoint"></param>
        /// <returns></returns>
        [Description("新存储一个学习点")]
        public CommonExecuteResult SaveNewSpToDB(TMOSProject project, StudyPoint msStudyPoint)
        {
            // A clone is stored, so AddSpToDb's cache entry and file line use the clone. The
            // original then receives the new ID and the name the database stored.
            StudyPoint cloneStudyPoint = msStudyPoint.Clone();
            var addres = AddSpToDb(project, cloneStudyPoint);
            if(!addres.IsSuccess)
            {
                return addres;
            }

            msStudyPoint.ID = cloneStudyPoint.ID;
            msStudyPoint.POINT_NAME = cloneStudyPoint.POINT_NAME;

            //如果还是当前项目
            if (project.Equals(CurrentProject))
            {
                // The original, not the clone, is added to StudyPoints, and also to Stations when
                // it is a station. This happens on the UI dispatcher.
                AppDispatcher(new Action(() =>
                {
                    StudyPoints.Add(msStudyPoint);
                    if (msStudyPoint.IsStation)
                    {
                        //安卓异步
                        Stations.Add(msStudyPoint);
                    }

                }));
                // The editor name moves on only after a save into the current project, so the next
                // measurement does not reuse the name.
                SetSpNameIncreaseAndNotRepeat();
            }


            AddToAppropriateTeam(project, msStudyPoint);
            return addres;
        }

        /// <summary>
        /// Adds the point to the "All" team and to the team named after its station, using the
        /// TeamProvider when one is set.
        /// </summary>
        [Description("将学习点添加到对应点组")]
        private void AddToAppropriateTeam(TMOSProject project, StudyPoint sp)
        {
            if (TeamProvider != null)
            {
                TeamProvider.AddPointMember(project, "All", sp.ID, sp.POINT_NAME);
                TeamProvider.AddPointMember(project, sp.StationName, sp.ID, sp.POINT_NAME);
            }
        }

        /// <summary>
        /// Replaces SpName, on the UI dispatcher, with the result of
        /// StringHelper.SetNameIncreaseAndNotRepeat over the names in StudyPoints.
        /// </summary>
        private void SetSpNameIncreaseAndNotRepeat()
        {
            AppDispatcher(() =>
            {
                SpName = StringHelper.SetNameIncreaseAndNotRepeat(SpName, StudyPoints.Select(s => s.POINT_NAME));
            });
        }

        /// <summary>
        /// 保存学习点到数据库，并在本地备份文件中追加一行记录
        /// </summary>
        [Description("学习点存储")]
        private CommonExecuteResult<long> AddSpToDb(TMOSProject project, StudyPoint sp)
        {
            // Inserts the point and returns its new ID. A failed insert returns the data layer's
            // last exception and touches neither the cache nor the backup file.
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            CommonExecuteResult<long> res = new CommonExecuteResult<long>();
            res.IsSuccess = spBLL.Add(sp);
            if (!res.IsSuccess)
            {
                res.InnerException = spBLL.LastException;
                return res;
            }

            res.Content = sp.ID;
            // Points of the current project also go into TempList, and listChanged is set so the
            // next Refresh shows them.
            if (project.Equals(CurrentProject))
            {
                lock (tempListLocker)
                {
                    TempList.Add(sp);
                    listChanged = true;
                }
            }

            // The backup line is written under the shared application data folder, in BackUpFiles
            // and then the project's name. If the folder check fails, the point stays saved and
            // only the backup is skipped.
            string backUpDir = Path.Combine(ExteralPath, "BackUpFiles", project.ProjectName);
            CommonExecuteResult dirRes = FileHelper.CheckDirectory(backUpDir);
            if (!dirRes.IsSuccess)
            {
                return res;
            }

            string backUpFile = Path.Combine(backUpDir, "StudyPoints.txt");
            // One comma-separated line per point: name, N, E, Z, target height, horizontal
            // reading, vertical reading, slope distance.
            FileHelper.WriteString(backUpFile, string.Format("{0},{1},{2},{3},{4},{5},{6},{7}\r\n",
                sp.POINT_NAME, sp.N, sp.E, sp.Z, sp.TargetHeight, sp.orglHar, sp.orglVar, sp.orglSd));
            return res;
        }

        #endregion

        #endregion

        #region 提供学习点

        /// <summary>
        /// Returns the project's points. This also makes that project current, so asking for
        /// another project switches CurrentProject and forces a reload. Without a project it
        /// returns an empty list.
        /// </summary>
        [Description("提供学习点")]
        public List<StudyPoint> ProvideStudyPoints(TMOSProject project, bool forceQueryDb = false)
        {
            if (project == null)
            {
                return new List<StudyPoint>(0);
            }

            CurrentProject = project;
            // The cached list is reused unless the project changed or a query is forced. Callers
            // get a copy of the list, but the point objects in it are shared.
            if (!needRefreshStudyList && !forceQueryDb)
            {
                lock (tempListLocker)
                {
                    return new List<StudyPoint>(TempList);
                }
            }

            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            List<StudyPoint> sps = new List<StudyPoint>(1);
            // If the query fails, the list from the data layer is returned without reflectors and
            // the cache is left as it was.
            if (!spBLL.ListAll(out sps))
            {
                return sps;
            }

            List<TMOSReflectorDefine> reflectors = ReflectorProvider.ProvideReflectors(project);
            foreach (StudyPoint sp in sps)
            {
                // A reflector is matched by ID or by name. Points with no matching reflector get
                // the reflector-less definition, so Reflector is never null here.
                TMOSReflectorDefine reflector = reflectors.FirstOrDefault(t => t.ID == sp.ReflectorId || t.NAME == sp.ReflectorName);
                if (reflector != null)
                {
                    sp.Reflector = reflector;
                }
                else
                {
                    sp.Reflector = ReflectorDefine.REFLECTOR_LESS;
                }
            }

            needRefreshStudyList = false;
            lock (tempListLocker)
            {
                TempList.Clear();
                // The cache is stored sorted by point name, so every later copy comes in that
                // order.
                TempList.AddRange(sps.OrderBy(t => t.POINT_NAME));
                return new List<StudyPoint>(TempList);
            }
        }

        /// <summary>
        /// Loads points straight from the named database, bypassing the cache. Default reflectors
        /// are listed before the database reflectors, so on a matching ID or name the default one
        /// wins. Points with no match keep a null reflector.
        /// </summary>
        public List<StudyPoint> GetStudyPoints(string dbName)
        {
            StudyPointBLL spBLL = new StudyPointBLL(dbName);
            if (!spBLL.ListAll(out List<StudyPoint> sps))
            {
                return sps;
            }

            TMOSReflectorDefineBLL reflectorBLL = new TMOSReflectorDefineBLL(dbName);
            List<TMOSReflectorDefine> reflectors = new List<TMOSReflectorDefine>(TMOSReflectorDefineBLL.DefaultReflectors);
            if (reflectorBLL.ListAll(out List<TMOSReflectorDefine> dbReflectors))
            {
                reflectors.AddRange(dbReflectors);
            }

            foreach (StudyPoint sp in sps)
            {
                sp.Reflector = reflectors.FirstOrDefault(t => t.ID == sp.ReflectorId || t.NAME == sp.ReflectorName);
            }

            return sps;
        }

        /// <summary>
        /// Reads only the station rows. An empty list is returned when the query fails.
        /// </summary>
        public List<StudyPoint> GetStations(TMOSProject project)
        {
            List<StudyPoint> emptyStations = new List<StudyPoint>(1);
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            if (!spBLL.List(t => t.IsStation, out List<StudyPoint> stations))
            {
                return emptyStations;
            }

            return stations;
        }

        #endregion

        #region 测站与学习点维护

        /// <summary>
        /// Creates or updates a station by name. It looks in the cache first when the database is
        /// the current project's, and otherwise in the database. A new station is added to the
        /// cache before it is saved. The result's IsSuccess comes from the insert or the update.
        /// </summary>
        public CommonExecuteResult<StudyPoint> AddOrUpdateStation(string db, string stName, double stN, double stE, double stZ, double stH, string tsName, DirMethod dirMethod = DirMethod.Resection)
        {
            StudyPoint st = null;
            // The cache is used only when it has entries and belongs to the same database.
            // Otherwise the lookup goes to the database.
            if (CurrentProject != null && CurrentProject.DBName == db && TempList.Count > 0)
            {
                lock (tempListLocker)
                {
                    st = TempList.FirstOrDefault(t => t.POINT_NAME == stName);
                }
            }

            StudyPointBLL spBLL = new StudyPointBLL(db);
            if (st == null)
            {
                spBLL.GetModel(t => t.POINT_NAME == stName, out st);
            }

            bool isNew = st == null;
            if (isNew)
            {
                st = new StudyPoint();
                if (CurrentProject != null && CurrentProject.DBName == db)
                {
                    lock (tempListLocker)
                    {
                        listChanged = true;
                        TempList.Add(st);
                    }
                }
            }

            st.N = stN;
            st.E = stE;
            st.Z = stZ;
            st.STATION_HIGHT = stH;
            st.Instrument_Name = tsName;
            st.POINT_NAME = stName;
            st.DirMethod = dirMethod;
            st.IsStation = true;
            // Existing stations are changed in place, so they notify their bindings. New ones are
            // not yet bound, so they need no notification.
            if (!isNew)
            {
                st.RisPropertyChanged();
            }

            // InnerException always holds the data layer's last exception, which can be set even
            // when the save succeeded.
            return new CommonExecuteResult<StudyPoint>()
            {
                Content = st,
                IsSuccess = isNew ? spBLL.Add(st) : spBLL.Update(st),
                InnerException = spBLL.LastException,
            };
        }

        /// <summary>
        /// Creates or updates a point found by its old name, then renames it when a new name is
        /// given. The horizontal and vertical control flags both follow isControlPoint.
        /// </summary>
        public CommonExecuteResult<StudyPoint> AddOrUpdateStudyPoint(string db, string newPointName, string oldPointName, double n, double e, double z, double targetHeight, double har, double va, double sd, bool isControlPoint, ReflectorDefine reflectorDefine)
        {
            StudyPoint sp = null;
            if (CurrentProject != null && CurrentProject.DBName == db && TempList.Count > 0)
            {
                lock (tempListLocker)
                {
                    sp = TempList.FirstOrDefault(t => t.POINT_NAME == oldPointName);
                }
            }

            StudyPointBLL spBLL = new StudyPointBLL(db);
            if (sp == null)
            {
                spBLL.GetModel(t => t.POINT_NAME == oldPointName, out sp);
            }

            bool isNew = sp == null;
            if (isNew)
            {
                // A point that does not exist yet is created under the old name, and a non-empty
                // new name then replaces it.
                sp = new StudyPoint()
                {
                    POINT_NAME = oldPointName,
                };
                if (CurrentProject != null && CurrentProject.DBName == db)
                {
                    lock (tempListLocker)
                    {
                        listChanged = true;
                        TempList.Add(sp);
                    }
                }
            }

            if (!string.IsNullOrEmpty(newPointName))
            {
                sp.POINT_NAME = newPointName;
            }

            sp.N = n;
            sp.E = e;
            sp.Z = z;
            sp.IsControlPoint = isControlPoint;
            sp.IsVerControlPoint = isControlPoint;
            sp.TargetHeight = targetHeight;
            sp.Reflector = reflectorDefine;
            sp.ReflectorName = reflectorDefine.NAME;
            sp.ReflectorId = reflectorDefine.ID;
            // Readings are stored only with a positive slope distance. Otherwise the existing
            // readings stay.
            if (sd > 0)
            {
                sp.orglHar = FormatHelper.DegreeAngToStringAng(har);
                sp.orglVar = FormatHelper.DegreeAngToStringAng(va);
                sp.orglSd = sd;
            }

            if (!isNew)
            {
                sp.RisPropertyChanged();
            }

            return new CommonExecuteResult<StudyPoint>()
            {
                Content = sp,
                IsSuccess = isNew ? spBLL.Add(sp) : spBLL.Update(sp),
                InnerException = spBLL.LastException,
            };
        }

        /// <summary>
        /// 按点名删除学习点及其原始数据、测回、点组成员和周期数据
        /// </summary>
        public async Task DeleteStudyPointAsync(TMOSProject project, string spName)
        {
            // Deletes the point named spName together with its raw data, rounds, team memberships
            // and direction-cycle rows, on a worker thread. Nothing happens if no point has that
            // name. The cache entry is removed afterwards when the project is current.
            StudyPointBLL spbll = new StudyPointBLL(project.DBName);
            await Task.Run(() =>
            {
                if (!spbll.GetModel(t => t.POINT_NAME == spName, out StudyPoint sp))
                {
                    return;
                }

                spbll.Delete(t => t.POINT_NAME == spName);
                OriginalDataBLL orgldBLL = new OriginalDataBLL(project.DBName);
                ChBLL chBLL = new ChBLL(project.DBName);
                PointMemberBLL pointMemberBLL = new PointMemberBLL(project.DBName);
                CycBLL cycBLL = new CycBLL(project.DBName) { TableName = "fmos_cycdirnet" };
                long pid = sp.ID;
                // Raw data is removed both where the point was the target and where it served as
                // the station.
                orgldBLL.Delete(op => op.PointId == pid || op.StationId == pid);
                chBLL.Delete(op => op.PointId == pid);
                pointMemberBLL.Delete(op => op.PointId == pid);
                cycBLL.Delete(op => op.PointId == pid);
            });

            // The cache is changed only when it belongs to the same database and is not empty.
            if (CurrentProject != null && CurrentProject.DBName == project.DBName && TempList.Count > 0)
            {
                listChanged = true;
                lock (tempListLocker)
                {
                    TempList.RemoveAll(t => t.POINT_NAME == spName);
                }
            }
        }

        /// <summary>
        /// With isDelete, the station row is removed from the database and from the cache. Without
        /// it, only IsStation is cleared, so the point stays as an ordinary study point.
        /// </summary>
        public void DeleteStation(string db, string stationName, bool isDelete)
        {
            StudyPointBLL spBLL = new StudyPointBLL(db);
            StudyPoint st = null;
            if (CurrentProject != null && CurrentProject.DBName == db && TempList.Count > 0)
            {
                lock (tempListLocker)
                {
                    st = TempList.FirstOrDefault(t => t.POINT_NAME == stationName);
                }
            }

            if (st == null)
            {
                if (!spBLL.GetModel(t => t.POINT_NAME == stationName, out st))
                {
                    return;
                }
            }

            if (isDelete)
            {
                spBLL.Delete(st);
                if (CurrentProject != null && CurrentProject.DBName == db && TempList.Count > 0)
                {
                    listChanged = true;
                    lock (tempListLocker)
                    {
                        TempList.RemoveAll(t => t.POINT_NAME == stationName);
                    }
                }
            }
            else
            {
                st.IsStation = false;
                long stid = st.ID;
                spBLL.Update(t => t.IsStation, false, t => t.ID == stid);
            }
        }

        /// <summary>
        /// Renames a point in the current list and sets the new name as the station name of points
        /// that use it as their station. The rename is then pushed into the related tables. The
        /// lists are changed only when the project is current.
        /// </summary>
        public void UpdateStName(TMOSProject project, long id, string newName)
        {
            if (project != null && project.Equals(CurrentProject))
            {
                for (int i = 0; i < StudyPoints.Count; i++)
                {
                    if (StudyPoints[i].ID == id)
                    {
                        StudyPoints[i].POINT_NAME = newName;
                        StudyPoints[i].RisPropertyChanged();
                    }

                    if (StudyPoints[i].StationId == id)
                    {
                        StudyPoints[i].StationName = newName;
                        StudyPoints[i].RisPropertyChanged();
                    }
                }
            }

            updateSpNameTirgger(project, new IdName() { Id = id, NewName = newName });
        }

        /// <summary>
        /// Saves a station. For the current project it is added to the cache if missing, and its
        /// bindings are notified.
        /// </summary>
        public CommonExecuteResult UpdateSt(TMOSProject TMOSProject, StudyPoint st)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            StudyPointBLL spBLL = new StudyPointBLL(TMOSProject.DBName);
            if (!spBLL.Update(st))
            {
                res.InnerException = spBLL.LastException;
                return res;
            }

            if (CurrentProject != null && TMOSProject == CurrentProject)
            {
                lock (tempListLocker)
                {
                    if (!TempList.Contains(st))
                    {
                        TempList.Add(st);
                        listChanged = true;
                    }
                }
                st.RisPropertyChanged();
            }

            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Saves a point. For the current project its bindings are notified on the UI dispatcher.
        /// </summary>
        public CommonExecuteResult UpdateSp(TMOSProject TMOSProject, StudyPoint sp)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            StudyPointBLL spBLL = new StudyPointBLL(TMOSProject.DBName);
            if (!spBLL.Update(sp))
            {
                res.InnerException = spBLL.LastException;
                return res;
            }

            if (TMOSProject == CurrentProject)
            {
                AppDispatcher(() =>
                {
                    sp.RisPropertyChanged();
                });
            }

            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Adds a station, or, when a point of the same name exists, takes that point's ID and
        /// overwrites it. The result in that case is always success with the existing ID, whatever
        /// the update returned.
        /// </summary>
        public CommonExecuteResult<long> AddNewSt(TMOSProject TMOSProject, StudyPoint st)
        {
            if (TMOSProject == null)
            {
                return new CommonExecuteResult<long>(new Exception(FormatHelper.GetWord("NoSelectProject")));
            }

            List<StudyPoint> sps = ProvideStudyPoints(TMOSProject, false);
            StudyPointBLL spBLL = new StudyPointBLL(TMOSProject.DBName);
            StudyPoint existed = sps.FirstOrDefault(t => t.POINT_NAME == st.POINT_NAME);
            if (existed != null)
            {
                st.ID = existed.ID;
                spBLL.Update(st);
                return new CommonExecuteResult<long>() { IsSuccess = true, Content = existed.ID };
            }

            CommonExecuteResult<long> addRes = AddSpToDb(TMOSProject, st);
            if (!addRes.IsSuccess)
            {
                return addRes;
            }

            listChanged = true;
            return addRes;
        }

        /// <summary>
        /// Adds a point to the current project unless the name is already in the cache, in which
        /// case it fails with a name-exists error.
        /// </summary>
        private CommonExecuteResult<StudyPoint> AddNewSP(StudyPoint sp)
        {
            List<StudyPoint> sps = ProvideStudyPoints(currentProject, false);
            StudyPoint existed = sps.FirstOrDefault(t => t.POINT_NAME == sp.POINT_NAME);
            if (existed != null)
            {
                return new CommonExecuteResult<StudyPoint>(new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", sp.POINT_NAME)));
            }

            CommonExecuteResult<long> addRes = AddSpToDb(currentProject, sp);
            if (!addRes.IsSuccess)
            {
                return new CommonExecuteResult<StudyPoint>(addRes);
            }

            listChanged = true;
            return new CommonExecuteResult<StudyPoint>(sp);
        }

        /// <summary>
        /// Like AddNewSt, but for any point. A name match overwrites the existing row under its ID.
        /// </summary>
        public CommonExecuteResult AddNewSP(TMOSProject TMOSProject, StudyPoint sp)
        {
            List<StudyPoint> sps = ProvideStudyPoints(TMOSProject, false);
            StudyPointBLL spBLL = new StudyPointBLL(TMOSProject.DBName);
            StudyPoint existed = sps.FirstOrDefault(t => t.POINT_NAME == sp.POINT_NAME);
            if (existed != null)
            {
                sp.ID = existed.ID;
                spBLL.Update(sp);
                return new CommonExecuteResult<long>() { IsSuccess = true, Content = existed.ID };
            }

            CommonExecuteResult<long> addRes = AddSpToDb(TMOSProject, sp);
            if (!addRes.IsSuccess)
            {
                return addRes;
            }

            listChanged = true;
            return addRes;
        }

        /// <summary>
        /// Inserts without any name check. listChanged is set even when the insert fails.
        /// </summary>
        public CommonExecuteResult AddSpWithOutCheck(TMOSProject TMOSProject, StudyPoint sp)
        {
            CommonExecuteResult<long> addRes = AddSpToDb(TMOSProject, sp);
            listChanged = true;
            return addRes;
        }

        /// <summary>
        /// Without isDelete, only IsStation is cleared and saved. With it, the point leaves the
        /// cache and StudyPointDeletedEvent is raised before the database delete runs, and the
        /// method returns the delete result.
        /// </summary>
        [Description("删除测站，不会真删除，只是将IsStation设置为false")]
        public bool RemoveSt(TMOSProject project, StudyPoint st, bool isDelete = false)
        {
            if (project == null)
            {
                return false;
            }

            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            if (!isDelete)
            {
                st.IsStation = false;
                if (!spBLL.Update(st))
                {
                    return false;
                }

                return true;
            }

            lock (tempListLocker)
            {
                TempList.Remove(st);
            }
            listChanged = true;
            StudyPointDeletedEvent?.Invoke(currentProject, st.ID);
            return spBLL.Delete(st);
        }

        #endregion

        #region 学习点更新记录

        /// <summary>
        /// Returns the highest UpdateAtCyc among the update records, or 0 without a project or when
        /// the query fails.
        /// </summary>
        public int GetMaxSpUpdateRecordCyc(TMOSProject project)
        {
            if (project == null)
            {
                return 0;
            }

            StudyPointUpDateRecordBLL recordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            if (recordBLL.Max(s => s.UpdateAtCyc, out int maxCyc))
            {
                return maxCyc;
            }

            return 0;
        }

        /// <summary>
        /// Replaces the shown records with all records of the project. The list is left as it was
        /// when the query fails.
        /// </summary>
        public void GetAllSpUpdateRecord(TMOSProject project)
        {
            if (project == null)
            {
                return;
            }

            StudyPointUpDateRecordBLL recordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            if (recordBLL.ListAll(out List<StudyPointUpDateRecord> records))
            {
                StudyPointUpDateRecords.Clear();
                StudyPointUpDateRecords.AddRange(records);
            }
        }

        /// <summary>
        /// Shows only the records of the selected point. It does nothing without a selection.
        /// </summary>
        public void GetSpUpdateRecord(TMOSProject project)
        {
            if (project == null)
            {
                return;
            }

            if (SelectSp == null)
            {
                return;
            }

            StudyPointUpDateRecordBLL recordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            if (recordBLL.List(s => s.PointId == SelectSp.ID, out List<StudyPointUpDateRecord> records))
            {
                StudyPointUpDateRecords.Clear();
                StudyPointUpDateRecords.AddRange(records);
            }
        }

        /// <summary>
        /// Restores one record and broadcasts success only when the restore worked.
        /// </summary>
        public bool RecoverSp(TMOSProject project, StudyPointUpDateRecord studyPointUpDateRecord)
        {
            if (project == null)
            {
                return false;
            }

            if (studyPointUpDateRecord == null)
            {
                return false;
            }

            if (recoverSp(project, studyPointUpDateRecord))
            {
                risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                return true;
            }

            return false;
        }

        /// <summary>
        /// 将学习点恢复为记录中的旧坐标，并删除该周期及之后的更新记录
        /// </summary>
        private bool recoverSp(TMOSProject project, StudyPointUpDateRecord rec)
        {
            if (project == null)
            {
                return false;
            }

            // The point is looked up in the cached list, so its in-memory instance is the one that
            // gets restored.
            List<StudyPoint> sps = ProvideStudyPoints(project, false);
            StudyPoint sp = sps.FirstOrDefault(s => s.ID == rec.PointId);
            if (sp == null)
            {
                return false;
            }

            sp.N = rec.OldN;
            sp.E = rec.OldE;
            sp.Z = rec.OldZ;
            StudyPointBLL spBLL = new StudyPointBLL(project.DBName);
            spBLL.MsgBroadCast = risMsgBroadCast;
            if (!spBLL.Update(sp))
            {
                return false;
            }

            sp.RisPropertyChanged();
            StudyPointUpDateRecordBLL recordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            recordBLL.MsgBroadCast = risMsgBroadCast;
            // Records of this cycle and of later cycles are deleted. For example, with records at
            // cycles 3, 4 and 5, restoring cycle 4 keeps only the record of cycle 3.
            recordBLL.Delete(s => s.UpdateAtCyc >= rec.UpdateAtCyc && s.PointId == sp.ID);
            if (project.Equals(currentProject))
            {
                StudyPointUpDateRecords.RemoveAll(s => s.UpdateAtCyc >= rec.UpdateAtCyc && s.PointId == sp.ID);
            }

            return true;
        }

        /// <summary>
        /// Restores every point that has a record at this cycle. Success is reported even if some
        /// points could not be restored.
        /// </summary>
        public bool RecoverSps(TMOSProject project, int cyc)
        {
            if (project == null)
            {
                return false;
            }

            StudyPointUpDateRecordBLL recordBLL = new StudyPointUpDateRecordBLL(project.DBName);
            recordBLL.MsgBroadCast = risMsgBroadCast;
            if (!recordBLL.List(s => s.UpdateAtCyc == cyc, out List<StudyPointUpDateRecord> records))
            {
                return false;
            }

            foreach (StudyPointUpDateRecord rec in records)
            {
                recoverSp(project, rec);
            }

            risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
            return true;
        }

        #endregion

        #region 对Excel的操作
        /// <summary>
        /// Column settings for plain import, export and update import. All of them map rows to
        /// StudyPoint, and initial() sets their default columns.
        /// </summary>
        public AlveTix.IO.InputSettingBLL InputSettingBLL { get; } = new InputSettingBLL(typeof(StudyPoint));
        public AlveTix.IO.OutputSettingBLL OutputSettingBLL { get; } = new OutputSettingBLL(typeof(StudyPoint));
        public AlveTix.IO.InputSettingBLL InputUpdateSettingBLL { get; } = new InputSettingBLL(typeof(StudyPoint));
        /// <summary>
        /// 输出学习点数据
        /// </summary>
        /// <param name="selectStudyPoints"></param>
        public void OutPutSpList(List<StudyPoint> selectStudyPoints)
        {
            // Exports the given points. An empty selection is refused.
            if (selectStudyPoints.Count == 0)
            {
                risMsgBroadCast(FormatHelper.GetWord("PointMustBeSelected"));
                return;
            }

            List<TMOSReflectorDefine> reflectors;
            TMOSReflectorDefineBLL refbll = new TMOSReflectorDefineBLL(CurrentProject.DBName);
            if (!refbll.ListIncludingDefines(out reflectors))
            {
                risMsgBroadCast(refbll.LastException.Message);
                return;
            }

            // Clones are exported, so replacing the reflector name with its prism constant does
            // not change the points shown in the UI.
            List<StudyPoint> selectedOutSps = selectStudyPoints.Select(s => s.Clone()).ToList();
            foreach (StudyPoint sp in selectedOutSps)
            {
                TMOSReflectorDefine midelPh = reflectors.Find(s => s.NAME == sp.ReflectorName);
                if (midelPh != null)
                {
                    // Points whose reflector is found by name are exported with the prism constant
                    // as text, which the numeric-name branch of DownLoadSpAsync can read back.
                    sp.ReflectorName = $"{midelPh.Prism_Constant}";
                }
            }


            OutputSettingBLL.Invoke(selectedOutSps);
        }

        #endregion 

        /// <summary>
        /// Root folder under the shared application data directory. Backup files go into its
        /// BackUpFiles subfolder.
        /// </summary>
        public static string ExteralPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TMOS");

        /// <summary>
        /// Fixes the generic measure-section helper to StudyPoint, so this class can hold and
        /// expose one instance.
        /// </summary>
        public class MeasureSectionBLL : TsControlor.BLL.MeasureSection.MeasureSectionBLL<StudyPoint>
        {
        }

        /// <summary>
        /// Pairs a point ID with its new name for the rename step in updateSpNameTirgger.
        /// </summary>
        private class IdName
        {
            public long Id { get; set; }
            public string NewName { get; set; }
        }
    }
}

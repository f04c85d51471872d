/*
 * Holds the state of a traverse station set-up (weather values, tolerances by grade, station,
 * backsight and orientation angle) and drives a connected instrument to measure the backsight and
 * set the horizontal angle. CurrentProject, TMOSSettingProvider and the other providers must be
 * assigned before Task, because the Task setter already uses them. Refresh then builds the
 * per-database access objects that the BackSight, CurrentPosition and SetBackSight paths use, and
 * restores the last station and backsight from stored observations. SetBackSight either saves a
 * set-station record and turns the instrument to a typed azimuth, or measures a known backsight
 * through CSS callbacks, checks its horizontal distance, and only then sets the angle.
 * SaveTraverseSetting writes the tolerances, the team of measured points and the task back to
 * storage.
 */
using System;
using QuariLor.TraverseNet;
using TMOS_DAL.MODEL;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TsControlor.Manager;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL;
using TsControlor.Model;
using TsControlor.BLL;
using TsControlor.CMD;
using TsControl.Model;
using TMOS_BLL.Model;
using AlveTix.OtherModel;
using SimpleInjector;
namespace TMOS_BLL.OperationBLL
{
    public class TraverseBLL:MsgBroadcaster
    {
        /// <summary>
        /// Readings outside -30..60 are not stored. A message is broadcast and a change
        /// notification is raised while the field keeps its old value, so a bound editor can show
        /// the stored value again.
        /// </summary>
        public double Temperature
        {
            get { return temperature; }
            set
            {
                // Both ends are accepted, because the comparison is strict. For example 61 is
                // rejected and the default 20.0 stays in place, while 60 is stored.
                if (value > 60 || value < -30)
                {
                    risMsgBroadCast(FormatHelper.GetWord("Temperature_exceeds_the_range"));
                    risPropertyChanged("Temperature");
                }
                else
                {
                    Set(ref temperature, value);
                }
            }
        }

        /// <summary>
        /// Uses the same reject-and-renotify pattern as Temperature, with an accepted range of
        /// 950..1050 inclusive and a default of 1013.
        /// </summary>
        public double Pressure
        {
            get { return pressure; }
            set
            {
                if (value > 1050 || value < 950)
                {
                    risMsgBroadCast(FormatHelper.GetWord("Air_pressure_exceeds_the_range"));
                    risPropertyChanged("Pressure");
                }
                else
                {
                    Set(ref pressure, value);
                }
            }
        }
        /// <summary>
        /// The setter discards the incoming value and stores false, and the field is assigned
        /// nowhere else in this class. The SetTempPress checks in SetAzimuthByInput and
        /// SetAzimuthByKnownPoint therefore take their false branch.
        /// </summary>
        public bool SetTempPress
        {
            get { return setTempPress; }
            set
            {
                Set(ref setTempPress, false); 
            }
        }

        /// <summary>
        /// Radius passed to GetCurvatureReftCorrection together with AtmosphRfrtIndexK. It defaults
        /// to 6371.
        /// </summary>
        public double EarthR
        {
            get { return earthR; }
            set { Set(ref earthR, value); }
        }

        public string PressureTip { get; } = FormatHelper.GetWord("PressureTips");

        /// <summary>
        /// The k of the formula in CurvatureReftCorrectionTip. It defaults to 0.14, the low end of
        /// the range shown in AtmosphRfrtIndexKTip.
        /// </summary>
        public double AtmosphRfrtIndexK
        {
            get { return atmosphRfrtIndexK; }
            set { Set(ref atmosphRfrtIndexK, value); }
        }

        public string AtmosphRfrtIndexKTip { get; } = "参考值:0.14-0.2";

        /// <summary>
        /// Recomputed in the BackSight setter from the backsight horizontal distance. The result is
        /// multiplied by 1000 and rounded to two decimals.
        /// </summary>
        public double CurvatureReftCorrection
        {
            get { return curvatureReftCorrection; }
            set { Set(ref curvatureReftCorrection, value); }
        }

        public string CurvatureReftCorrectionTip { get; } = "dVD = (1 - k) * HD²/ (2 * R)";

        #region//导线施测条件

        /// <summary>
        /// These tolerances come from Grade or from a stored TraverseSetting, and
        /// SaveTraverseSetting writes them back.
        /// </summary>
        public double MaxTraverseLenght
        {
            get { return maxTraverseLenght; }
            set { Set(ref maxTraverseLenght, value); }
        }
        public double AvgTraverseLenght
        {
            get { return avgTraverseLenght; }
            set { Set(ref avgTraverseLenght, value); }
        }
        public double HarMeanError
        {
            get { return harMeanError; }
            set { Set(ref harMeanError, value); }
        }
        public double AvgHdMeanError
        {
            get { return avgHdMeanError; }
            set { Set(ref avgHdMeanError, value); }
        }
        /// <summary>
        /// 相对边长中误
        /// </summary>
        public double RelativeHdMeanError
        {
            get { return relativeHdMeanError; }
            set { Set(ref relativeHdMeanError, value); }
        }

        /// <summary>
        /// 方位角闭合中误差
        /// </summary>
        public double AzimuthClosureError
        {
            get { return azimuthClosureError; }
            set { Set(ref azimuthClosureError, value); }
        }

        public double DoubleCDiffInnerCh
        {
            get { return doubleCDiffInnerCh; }
            set { Set(ref doubleCDiffInnerCh, value); }
        }
        /// <summary>
        /// 导线全长相对闭合差
        /// </summary>
        public double TraRelatClosureError
        {
            get { return traRelatClosureError; }
            set { Set(ref traRelatClosureError, value); }
        }

        /// <summary>
        /// 不同测段左右角之差限差
        /// </summary>
        public double HarDiffBetweenCh
        {
            get { return harDiffBetweenCh; }
            set { Set(ref harDiffBetweenCh, value); }
        }

        /// <summary>
        /// 不同测段边长之差限差
        /// </summary>
        public double BetweenChHdDiff
        {
            get { return betweenChHdDiff; }
            set { Set(ref betweenChHdDiff, value); }
        }
        /// <summary>
        /// 不同测段高差之差限差
        /// </summary>
        public double VarDiffBetweenCh
        {
            get { return varDiffBetweenCh; }
            set { Set(ref varDiffBetweenCh, value); }
        }
        #endregion

        #region//提示

        /// <summary>
        /// 自动关闭ATR模式的提示
        /// </summary>
        public string AutoShutDowATRModeTip { get; } = FormatHelper.GetWord("AutoCloseATRAtSecondMeasureDistanceFormat", 2);
        #endregion
        #region 自动关闭ATR模式
        /// <summary>
        /// 自动关闭ATR模式
        /// </summary>
        public bool AutoShutDowATRMode
        {
            get { return autoShutDowATRMode; }
            set { Set(ref autoShutDowATRMode, value); }
        }
        #endregion 

        /// <summary>
        /// Each grade sets this to a value from 6 down to 1, and it is saved with the other
        /// tolerances.
        /// </summary>
        public int CHCount
        {
            get { return cHCount; }
            set { Set(ref cHCount, value); }
        }
        /// <summary>
        /// The position of each name in this list picks the case in the Grade setter, so reordering
        /// the list changes which tolerance set each name gets.
        /// </summary>
        [Description("导线等级")]
        public List<string> Grades { get; } = new List<string> { FormatHelper.GetWord("Grade3"), FormatHelper.GetWord("Grade4"), FormatHelper.GetWord("Level1"), FormatHelper.GetWord("Secondary"), FormatHelper.GetWord("Level3") };
        /// <summary>
        /// Only an exact entry of Grades changes the tolerances. Any other string gives index -1,
        /// falls to default, and leaves every tolerance unchanged while still storing the string.
        /// </summary>
        public string Grade
        {
            get { return grade; }
            set {
                grade = value;
               // For example, selecting Grades[2] gives MaxTraverseLenght 4.0, CHCount 2,
               // AzimuthClosureError 10.0 and TraRelatClosureError 15000. Each value goes through
               // its property setter, so listeners are notified one by one.
               var index= Grades.IndexOf(value);
                switch (index)
                {
                    case 0:
                        MaxTraverseLenght = 14.0;
                        AvgTraverseLenght = 3.0;
                        HarMeanError = 1.8;
                        AvgHdMeanError = 20.0;
                        RelativeHdMeanError = 150000;
                        CHCount = 6;
                        AzimuthClosureError = 3.6;
                        TraRelatClosureError = 55000;
                        HarDiffBetweenCh = 6.0;
                        BetweenChHdDiff = 7.0;
                        VarDiffBetweenCh = 7.0;
                        break;
                    case 1:
                        MaxTraverseLenght = 9.0;
                        AvgTraverseLenght = 1.5;
                        HarMeanError = 2.5;
                        AvgHdMeanError = 18.0;
                        RelativeHdMeanError = 80000;
                        CHCount = 4;
                        AzimuthClosureError = 5.0;
                        TraRelatClosureError = 35000;
                        HarDiffBetweenCh = 6.0;
                        BetweenChHdDiff = 7.0;
                        VarDiffBetweenCh = 7.0;
                        break;
                    case 2:
                        MaxTraverseLenght = 4.0;
                        AvgTraverseLenght = 0.5;
                        HarMeanError = 5.0;
                        AvgHdMeanError = 15.0;
                        RelativeHdMeanError = 30000;
                        CHCount = 2;
                        AzimuthClosureError = 10.0;
                        TraRelatClosureError = 15000;
                        HarDiffBetweenCh = 12.0;
                        BetweenChHdDiff = 15.0;
                        VarDiffBetweenCh = 7.0;
                        break;
                    case 3:
                        MaxTraverseLenght = 2.4;
                        AvgTraverseLenght = 0.25;
                        HarMeanError = 8.0;
                        AvgHdMeanError = 15.0;
                        RelativeHdMeanError = 14000;
                        CHCount = 1;
                        AzimuthClosureError = 16.0;
                        TraRelatClosureError = 10000;
                        HarDiffBetweenCh = 12.0;
                        BetweenChHdDiff = 15.0;
                        VarDiffBetweenCh = 7.0;
                        break;
                    case 4:
                        MaxTraverseLenght = 1.2;
                        AvgTraverseLenght = 0.1;
                        HarMeanError = 12.0;
                        AvgHdMeanError = 15.0;
                        RelativeHdMeanError = 7000;
                        CHCount = 1;
                        AzimuthClosureError = 24.0;
                        TraRelatClosureError = 5000;
                        HarDiffBetweenCh = 12.0;
                        BetweenChHdDiff = 15.0;
                        VarDiffBetweenCh = 7.0;
                        break;
                    default:
                        break;
                }

            }
        }

        double doubleCDiffInnerCh;
        private string grade;


        #region 测站ID

        /// <summary>
        /// Assigned by the Task setter. Its reading-difference limits feed the distance measurement
        /// in SetAzimuthByKnownPoint, so that path needs a Task to have been set.
        /// </summary>
        public TMOSSetting TMOSSetting { get; set; }
        #endregion

        #region 导线控制参数
        TraverseSetting traverseSetting;
        /// <summary>
        /// Assigning copies the stored tolerances into the bound properties. A null is stored but
        /// leaves the tolerances unchanged. SaveTraverseSetting writes into this same object, so it
        /// needs a non-null value, which Refresh provides.
        /// </summary>
        public TMOS_DAL.MODEL.TraverseSetting TraverseSetting
        {
            get { return traverseSetting; }
            set
            {
                traverseSetting = value;
                if (value == null)
                {
                    return;
                }
                MaxTraverseLenght = value.MaxTraverseLenght ;
                AvgTraverseLenght = value.AvgTraverseLenght ;
                HarMeanError = value.HarMeanError ;
                AvgHdMeanError = value.AvgHdMeanError ;
                RelativeHdMeanError = value.RelativeHdMeanError;
                CHCount = value.CHCount;
                AzimuthClosureError = value.AzimuthClosureError ;
                TraRelatClosureError = value.TraRelatClosureError;
                HarDiffBetweenCh = value.HarDiffBetweenCh;
                BetweenChHdDiff = value.BetweenChHdDiff;
                VarDiffBetweenCh = value.VarDiffBetweenCh;

            }
        }
        #endregion

        #region 当前项目信息

        TMOSProject currentProject;
        /// <summary>
        /// Setting the project does not rebuild the database access objects. They keep pointing at
        /// the previous DBName until Refresh runs again.
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
                currentProject = value;
                risPropertyChanged("CurrentProject");
            }
        }
        #endregion

        #region 作业任务信息

        TMOSTask task;

        /// <summary>
        /// A non-null task clears MeasurePoints and selects the setting named by its SettingName.
        /// If no setting has that name, a new one named after TaskName is created and stored in the
        /// project. CurrentProject and TMOSSettingProvider must already be set.
        /// </summary>
        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                risPropertyChanged("Task");
                if (value == null)
                {
                    return;
                }
                MeasurePoints.Clear();
                // When several settings share the name, the first one returned by the provider is
                // used.
                TMOSSetting = TMOSSettingProvider.ProviderSettings(CurrentProject).FirstOrDefault(t => t.Name == value.SettingName);
                if (TMOSSetting == null)
                {
                    TMOSSetting = new TMOSSetting() { Name = value.TaskName };
                    TMOSSettingProvider.AddSettings(CurrentProject, TMOSSetting);
                }
            }
        }

        public ITMOSSettingProvider TMOSSettingProvider { get; set; }

        public IStudyPointProvider StudyPointProvider { get; set; }

        public ITeamProvider TeamProvider { get; set; }

        /// <summary>
        /// 刷新设站和后视
        /// </summary>
        public void Refresh()
        {
            if (CurrentProject==null)
            {
                return;
            }
            if (Task == null)
            {
                return;
            }
            var _currentProject = CurrentProject;
            // When an instrument is connected this only issues the request. The readings arrive
            // later through the callbacks that GetTempPressure installs.
            GetTempPressure();

            // Each access object is bound to the project database and reports errors through this
            // object's broadcaster.
            reflectorBLL = new TMOSReflectorDefineBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            orgldBLL = new OriginalDataBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };


            setStationRecordBLL = new CycInfoBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };


            traverseSettingBLL = new TraverseSettingBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            taskBLL = new TMOSTaskBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            var tbll = new TMOSSettingBLL(_currentProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };


            var plist = StudyPointProvider.ProvideStudyPoints(_currentProject, false);
            long taskId = 0;
            taskId = Task.ID;
            // Guarantees that the task has a TraverseSetting row, adding a default one the first
            // time.
            if (!traverseSettingBLL.GetModel(t => t.TaskId == taskId, out TraverseSetting trSetting))
            {
                trSetting = new TMOS_DAL.MODEL.TraverseSetting() { TaskId = taskId };
                traverseSettingBLL.Add(trSetting);
            }
            // Assigned through the property so that the stored tolerances replace whatever Grade
            // had set.
            TraverseSetting = trSetting;

            long maxId;
            // The highest ID among the task's observations is taken as the newest one. If the task
            // has no observations, the method stops here and the station and backsight stay as
            // they were.
            if (!orgldBLL.Max(p => p.ID, p => p.TaskId == taskId, out maxId))
            {
                return;
            }
            if (!orgldBLL.GetModel(p => p.ID == maxId, out OriginalData orgl))
            {
                return;
            }

            // In this class an observation pairs PointId = station with StationId = backsight. The
            // newest record's StationId therefore names the backsight.
            var lastStId = orgl.StationId;
            orgldBLL.SelectDistinct(t => t.PointId, t => t.TaskId == taskId && t.StationId == lastStId, out List<long> pids);
            foreach (var pid in pids)
            {
                // Assigns the field directly, bypassing the CurrentPosition setter. This keeps
                // that setter from clearing and looking up the backsight a second time, and no
                // change notification is raised for it.
                currentPosition = plist.FirstOrDefault(t => t.IsStation && t.ID == pid);
                if (currentPosition!=null)
                {
                    break;
                }
            }
            // The BackSight setter ignores a non-null value while no station is set. In that case
            // the previous backsight stays and is what the following check sees.
            BackSight = plist.FirstOrDefault(t => t.ID == lastStId);
            if (BackSight!=null)
            {
                AddMeasurePoint(BackSight);
            }
        }
        #endregion

        #region 后视设置

        /// <summary>
        /// Prism height at the backsight. It is filled from the point's TargetHeight and written
        /// back into the point when a set-up is recorded.
        /// </summary>
        double backSightHeight = 0.000;
        /// <summary>
        /// 后视棱镜高
        /// </summary>
        public double BackSightHeight
        {
            get => backSightHeight;
            set => Set(ref backSightHeight, value);
        }

        /// <summary>
        /// Tolerance on StBackSightHdOppDiff, on the same scale. It starts at 10 and is recomputed
        /// whenever a backsight is chosen.
        /// </summary>
        double allowOppDisDiff = 10;
        public double AllowOppDisDiff
        {
            get => allowOppDisDiff;
            set => Set(ref allowOppDisDiff, value);
        }
        /// <summary>
        /// Horizontal distance to the current backsight. Choosing a null backsight does not clear
        /// it. While it has no value, the distance check in IsOppositeHdNotOverFlow passes.
        /// </summary>
        double? backSightHd { get; set; }

        public string AllowOppDisDiffTips { get; } = FormatHelper.GetWord("Default") + "：2√2(a+b×D)";

        /// <summary>
        /// A null value is stored at once, and a non-null value is ignored while no station is set.
        /// Otherwise the setter derives the azimuth, horizontal distance, distance tolerance and
        /// curvature correction. It stores the point last, so listeners already see the derived
        /// values.
        /// </summary>
        public StudyPoint BackSight
        {
            get { return backSight; }
            set
            {
                if (value == null)
                {
                    Set(ref backSight, value);
                    return;
                }
                if (CurrentPosition == null)
                {
                    return;
                }
                AddMeasurePoint(value);
                // The azimuth runs from the station to the backsight and is computed from the N
                // and E coordinates. Setting it also refreshes BackSightAngleDms.
                BackSightAngle = AngCoordCaculater.GetAzimuth(CurrentPosition.N, CurrentPosition.E, value.N, value.E);
                double hd = 0;
                var stid = value.ID;
                var pid = CurrentPosition.ID;
                var tid = Task.ID;

                // A stored observation from this station to this backsight is preferred. The
                // coordinate distance is used only when no such observation exists.
                if (orgldBLL.GetModel(p => p.StationId == stid && p.PointId == pid && p.TaskId == tid, out OriginalData orgld))
                {
                    backSightHd = hd = AngCoordCaculater.GetHD(orgld.SD, orgld.Var);
                }
                else
                {
                    backSightHd = hd = AngCoordCaculater.GetHD(CurrentPosition, value);
                }
                InstrumentPrecision instrumentPrecision;
                // Without a connected instrument, the precision of a fixed default instrument type
                // is used.
                if (CSS != null)
                {
                    instrumentPrecision = InstrumentPrecisionTool.GetInstrumentPrecision(CSS.Instrument.InstrumentType);
                }
                else
                {
                    instrumentPrecision = InstrumentPrecisionTool.GetInstrumentPrecision(InstrumentType.LeicaTS16);
                }

                BackSightHeight = value.TargetHeight;
                // Applies the tip's 2√2(a+b×D) to the distance accuracy. For example, if GetSdAcc
                // gives 1.5, the tolerance is 2.828427 × 1.5 = 4.2426, stored as 4.24.
                AllowOppDisDiff = 2 * Math.Sqrt(2) * BaseAdjustor.GetSdAcc(hd, instrumentPrecision.InstruFixSdError, instrumentPrecision.InstruProSdError);
                AllowOppDisDiff = Math.Round(AllowOppDisDiff, 2);

                if (backSightHd.HasValue)
                {
                    // backSightHd was just assigned on both branches above, so this test always
                    // passes here.
                    CurvatureReftCorrection = AngCoordCaculater.GetCurvatureReftCorrection(backSightHd.Value, EarthR, AtmosphRfrtIndexK)*1000;
                    CurvatureReftCorrection = Math.Round(CurvatureReftCorrection, 2);
                }
                Set(ref backSight, value);
            }
        }

        StudyPoint currentPosition;
        /// <summary>
        /// The station is stored first, then the backsight is cleared. Any observation with this
        /// station as PointId then supplies the new backsight through the BackSight setter, which
        /// can now use the station. This needs Task and the access objects built by Refresh.
        /// </summary>
        public StudyPoint CurrentPosition
        {
            get => currentPosition;
            set
            {
                Set(ref currentPosition, value);
                if (value == null)
                {
                    return;
                }
                long pid = value.ID, taskId = Task.ID;
                BackSight = null;
                if (
               !orgldBLL.GetModel(t => t.PointId == pid && t.TaskId == taskId, out OriginalData model))
                {
                    return;
                }
                // The point list is fetched again from the provider, so the backsight is taken
                // from current data rather than from MeasurePoints.
                var plist = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);
                BackSight = plist.FirstOrDefault(t => t.ID == model.StationId);
                if (BackSight!=null)
                {
                    AddMeasurePoint(BackSight);
                }
            }
        }
        string backSightAngleDms = "0.0000";
        public string BackSightAngleDms
        {
            get => backSightAngleDms;
            set
            {
                if (value == backSightAngleDms)
                {
                    return;
                }
                // Change is signalled after the field is assigned. The equality guards here and
                // in BackSightAngle stop the two setters from calling each other endlessly.
                backSightAngleDms = value;
                risPropertyChanged("BackSightAngleDms");
                // Parses the typed text into decimal degrees. If the reformatted angle differs
                // from the typed text, the nested setter replaces it, so the field ends up holding
                // the formatted form.
                BackSightAngle = FormatHelper.ParseAngleToDegree(value);
            }
        }
        /// <summary>
        /// Decimal-degree azimuth that both orientation paths send as TargetAzimuth. It is saved on
        /// the station in one-decimal text form.
        /// </summary>
        public double BackSightAngle
        {
            get => backSightAngle;
            set
            {
                if (value == backSightAngle)
                {
                    return;
                }
                backSightAngle = value;
                risPropertyChanged("BackSightAngle");
                BackSightAngleDms = FormatHelper.DegreeAngToStringAng(value, 1);
            }
        }

        /// <summary>
        /// Connection to the instrument. A null value means not connected; SetBackSight refuses to
        /// run then and GetTempPressure does nothing.
        /// </summary>
        public TMOSTS CSS { get; set; }
        /// <summary>
        /// The callbacks are assigned rather than added, so repeated calls replace the earlier
        /// handlers instead of stacking them. Readings go through the Temperature and Pressure
        /// setters and are range-checked there.
        /// </summary>
        public void GetTempPressure()
        {
            if (CSS == null)
            {
                return;
            }
            CSS.DoAfterGetTemperatureAndPressureAbnormal = (css, es) =>
            {

                risMsgBroadCast(FormatHelper.GetWord("Failed_to_obtain_instrument_temperature_and_pressure"));
            };
            CSS.DoAfterGetTemperatureAndPressureTimeOut = css =>
            {
                risMsgBroadCast(FormatHelper.GetWord("Obtaining_instrument_temperature_and_pressure_timeout"));
            };

            CSS.DoAfterGetTemperatureAndPressure = (css, res) =>
            {
                Temperature = res.Temperature;
                Pressure = res.Pressure;
            };
            CSS.GetInstrmentTempAndPress(true);
        }

        /// <summary>
        /// Saved on the station and in the set-station record. With PredictStHeightByBackSight,
        /// OnGetSd overwrites it with a value derived from the backsight measurement.
        /// </summary>
        public double StationHeight
        {
            get { return stationHeight; }
            set { Set(ref stationHeight, value); }
        }
        /// <summary>
        /// Measured minus known horizontal distance, times 1000. It is reset to 0 at the start of
        /// each known-point set-up.
        /// </summary>
        public double StBackSightHdOppDiff
        {
            get { return stBackSightHdOppDiff; }
            set { Set(ref stBackSightHdOppDiff, value); }
        }

        /// <summary>
        /// OnSetAngleSuccess fires when the instrument reports the angle as set. OnSetAngleFail
        /// fires only when the backsight distance check fails. Instrument errors are reported as
        /// broadcast messages instead.
        /// </summary>
        public Action<SetAzimuthSummy> OnSetAngleSuccess { get; set; }
        public Action<SetAzimuthSummy> OnSetAngleFail { get; set; }

        /// <summary>
        /// When true, the backsight target height is saved before measuring and the station height
        /// is recomputed from the measurement.
        /// </summary>
        public bool PredictStHeightByBackSight
        {
            get { return predictStHeightByBackSight; }
            set { Set(ref predictStHeightByBackSight, value); }
        }
        public bool IsSetAzimuthByKnowPoint
        {
            get { return isSetAzimuthByKnowPoint; }
            set { Set(ref isSetAzimuthByKnowPoint, value); }
        }

        #endregion

        #region 私有部分

        /// <summary>
        /// Insertion-ordered list with duplicates skipped by AddMeasurePoint. The order becomes the
        /// member index in SaveTraverseSetting, and the list is cleared whenever a new task is set.
        /// </summary>
        public List<StudyPoint> MeasurePoints { get; } = new List<StudyPoint>();
        /// <summary>
        /// Stays at its default until a known-point set-up replaces it with the backsight point's
        /// reflector. The typed-azimuth path uses whatever value is current.
        /// </summary>
        ReflectorDefine BacksightReflector { get; set; } = ReflectorDefine.L_MINI_PRISM;

        TMOSReflectorDefineBLL reflectorBLL;
        double temperature = 20.0;
        double pressure= 1013;
        bool setTempPress = false;
        double earthR = 6371;
        double atmosphRfrtIndexK = 0.14;
        double curvatureReftCorrection = 0;
        double maxTraverseLenght = 14;
        double avgTraverseLenght = 3;
        double harMeanError = 1.8;
        double avgHdMeanError = 20;
        double relativeHdMeanError = 150000;
        double azimuthClosureError = 3.6;
        double traRelatClosureError = 55000;
        double harDiffBetweenCh = 6;
        double betweenChHdDiff = 7;
        double varDiffBetweenCh = 7;
        double backSightAngle;
        double stationHeight;

        bool autoShutDowATRMode = true;
        int cHCount = 3;
        StudyPoint backSight;
        OriginalDataBLL orgldBLL;
        TMOSTaskBLL taskBLL;
        CycInfoBLL setStationRecordBLL;
        TraverseSettingBLL traverseSettingBLL;
        double stBackSightHdOppDiff = 0;

        bool predictStHeightByBackSight = true;
        bool isSetAzimuthByKnowPoint = true;
        #endregion

        #region 设置后视

        /// <summary>
        /// Checks the instrument, busy state and station in that order and returns the first
        /// failure as a result rather than throwing. It then takes the known-point or typed-azimuth
        /// path.
        /// </summary>
        public CommonExecuteResult SetBackSight()
        {
            CommonExecuteResult executeResult = new CommonExecuteResult();
            if (CSS == null)
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("TheInstrumentIsNotConnected"));
            }
            if (CSS.IsBusy())
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("The_instrument_is_busy_or_click_Stop"));
            }
            if (CurrentPosition== null) 
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("MustSelectStation"));
            }

            if (IsSetAzimuthByKnowPoint)
            {
                return SetAzimuthByKnownPoint();
            }
            return SetAzimuthByInput();
        }
        /// <summary>
        /// The set-station record is saved before the instrument is turned, so the record exists
        /// even if setting the angle fails.
        /// </summary>
        CommonExecuteResult SetAzimuthByInput()
        {
            var r1 = AddSetStationRecord();
            if (!r1.IsSuccess)
            {
                return r1;
            }
            if (SetTempPress)
            {
                return r1;
            }

            return SetAngle();
        }

        /// <summary>
        /// Turns the instrument to the typed BackSightAngle with automatic target recognition
        /// switched on. Success passes an empty summary, since no distance was measured on this
        /// path.
        /// </summary>
        CommonExecuteResult SetAngle() {
            var ss = CSS;

            var setAngleParameter = new SetAngleParmeter()
            {
                Reflector = BacksightReflector,
                AutoSetATR = true,
                TargetAzimuth = BackSightAngle,
                IsCheckAngleByMsSd = false,
                SetAngleFailCallBack = (css, error) =>
                {
                    var resultStr = error.InnerErrorResult.HasValue ? error.InnerErrorResult.Value.ToFullExplainString() : FormatHelper.GetWord("Empty");
                    risMsgBroadCast(FormatHelper.GetWord("Setting_angle_failed_format", resultStr));
                },
                SetAngleSuccessCallBack = (css, angle) =>
                {
                    risMsgBroadCast(FormatHelper.GetWord("SuccessSet"));
                    OnSetAngleSuccess?.Invoke(new SetAzimuthSummy());
                },
            };
            return ss.SetAngle(setAngleParameter);
        }

        /// <summary>
        ///  设置后视
        /// </summary>
        [Description("设置后视")]
        CommonExecuteResult SetAzimuthByKnownPoint()
        {
            CommonExecuteResult executeResult = new CommonExecuteResult();
            if (BackSight==null) 
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("BacksightSelectPlease"));
            }
            // The height is saved before the reflector check, so it persists even when the method
            // then returns an error.
            if (PredictStHeightByBackSight)
            {
                BackSight.TargetHeight = BackSightHeight;
                StudyPointProvider.UpdateSp(CurrentProject, BackSight);
            }
            StBackSightHdOppDiff = 0;
            // The backsight's ReflectorName must match a row in the project reflector table.
            // Otherwise the user is asked to reset that point's reflector.
            if ((!reflectorBLL.GetModel(r => r.NAME == BackSight.ReflectorName, out TMOSReflectorDefine taskReflector)))
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("Please_reset_the_point_reflector_format", BackSight.POINT_NAME));
            }
            BacksightReflector = taskReflector;
            executeResult = AddSetStationRecord();
            if (!executeResult.IsSuccess)
            {
                return executeResult;
            }
            // Recomputed from coordinates, which overrides any angle typed into BackSightAngleDms.
            BackSightAngle = AngCoordCaculater.GetAzimuth(CurrentPosition.N, CurrentPosition.E, BackSight.N, BackSight.E);

            var getSdPara = InitialGetSdParmeter();
            // The reading-difference limits come from the task's TMOSSetting, so a task must have
            // been set beforehand.
            getSdPara.CheckReadingDiffParam.SdReadingDiff = TMOSSetting.SdReadingDiff;
            getSdPara.CheckReadingDiffParam.HarReadingDiff = TMOSSetting.HarReadingDiff;
            getSdPara.CheckReadingDiffParam.VarReadingDiff = TMOSSetting.VarReadingDiff;
            if (!SetTempPress)
            {
                // The result of GetOneChSdData is not examined. Success here only means the
                // request was issued.
                CSS.GetOneChSdData(taskReflector, getSdPara);
                return CommonExecuteResult.Success;
            }
            return executeResult;
        }
        [Description("添加设站纪录")]
        CommonExecuteResult AddSetStationRecord()
        {
            CommonExecuteResult executeResult = new CommonExecuteResult();
            long taskId = Task.ID;
            long pid = CurrentPosition.ID;
            if (IsSetAzimuthByKnowPoint)
            {
                if (BackSight != null)
                {
                    CurrentPosition.BackSightId = BackSight.ID;
                    CurrentPosition.BACKSIGNT_NAME =BackSight.POINT_NAME;
                    CurrentPosition.BACKSIGNT_ANGLE = FormatHelper.DegreeAngToStringAng(BackSightAngle, 1);
                    BackSight.TargetHeight = BackSightHeight;
                    executeResult = StudyPointProvider.UpdateSp(CurrentProject, BackSight);
                    if (!executeResult.IsSuccess)
                    {
                        return executeResult;
                    }
                }
            }
            else
            {
                CurrentPosition.BACKSIGNT_ANGLE = FormatHelper.DegreeAngToStringAng(BackSightAngle, 1);
            }
            CurrentPosition.STATION_HIGHT = StationHeight;
            executeResult = StudyPointProvider.UpdateSp(CurrentProject, CurrentPosition);
            if (!executeResult.IsSuccess)
            {
                return executeResult;
            }
            // Deleting before adding keeps a single record for the station and task as far as this
            // method is concerned.
            setStationRecordBLL.Delete(p => p.TaskId == taskId && p.PointId == pid);
            executeResult.IsSuccess = setStationRecordBLL.Add(
                new TMOS_DAL.MODEL.CycInfo(CurrentPosition) { 
                    TaskId = taskId,
                     STATION_HIGHT = StationHeight,
                      BackSightTargetHeight = BackSightHeight ,
                       Time=DateTime.Now,
                       Temperature = Temperature,
                       Pressure= Pressure,
                        IsSetTempPressInToTs = SetTempPress, 
                        EarthR = EarthR,
                        AtmosphRfrtIndexK = AtmosphRfrtIndexK});
            executeResult.InnerException = setStationRecordBLL.LastException;
            return executeResult;
        }
        /// <summary>
        /// Errors that can be ignored are broadcast, and true is returned so the measurement
        /// continues. Other errors go to OnGetSdError and data goes to OnGetSd, with readings
        /// repeated twice for the reading-difference check.
        /// </summary>
        GetSdParmeter<ChSdResult> InitialGetSdParmeter()
        {
            var getSdPara = new GetSdParmeter<ChSdResult>(true);
            getSdPara.IsContinueWhileIgnorableErrorCallBack = (css, er) =>
            {
                risMsgBroadCast(FormatHelper.GetWord("MeasureDistanceErrorFormat", er.ToFullExplainString()));
                return true.ToResult();
            };
            getSdPara.NotIgnorableErrorCallBack = OnGetSdError;
            getSdPara.GetSdDataCallBack = OnGetSd;
            return getSdPara.Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = 2);
        }

        [Description("保存导线设置")]
        public CommonExecuteResult SaveTraverseSetting()
        {
            CommonExecuteResult executeResult = new CommonExecuteResult();
            var ts = TraverseSetting;
            ts.MaxTraverseLenght = MaxTraverseLenght;
            ts.AvgTraverseLenght = AvgTraverseLenght;
            ts.HarMeanError = HarMeanError;
            ts.AvgHdMeanError = AvgHdMeanError;
            ts.RelativeHdMeanError = RelativeHdMeanError;
            ts.CHCount = CHCount;
            ts.AzimuthClosureError = AzimuthClosureError;
            ts.TraRelatClosureError = TraRelatClosureError;
            ts.HarDiffBetweenCh = HarDiffBetweenCh;
            ts.BetweenChHdDiff = BetweenChHdDiff;
            ts.VarDiffBetweenCh = VarDiffBetweenCh;
            executeResult.IsSuccess = traverseSettingBLL.Update(TraverseSetting);
            executeResult.InnerException = traverseSettingBLL.LastException;
            if (!executeResult.IsSuccess)
            {
                return executeResult;
            }
            if (CurrentPosition==null) 
            {
                return executeResult.SetInnerExecption(FormatHelper.GetWord("Must_select_a_measuring_station_to_start_measuring"));
            }
            // The team is found by the task's TeamId. If none is found, a new team named after the
            // task is added.
            var team = TeamProvider.ProvideTeams(CurrentProject).FirstOrDefault(t => t.ID == Task.TeamId);
            if (team == null)
            {
                team = new Team() { TEAM_NAME = Task.TaskName };
                TeamProvider.AddTeam(CurrentProject, team);
            }
            team.PointMembers.Clear();
            // Members follow the order of MeasurePoints with duplicates removed. For example, [A,
            // B] becomes A with Idex 0 and B with Idex 1.
            var dist = MeasurePoints.Distinct().ToList();
            team.PointMembers.AddRange(dist.Select(t => new PointMember()
            {
                PointId = t.ID,
                POINT_NAME = t.POINT_NAME,
                TeamId = team.ID,
                Idex = dist.IndexOf(t),
                TEAM_NAME=Task.TaskName,
                IsImportant =false,
            }));
            executeResult = TeamProvider.UpdateTeam(CurrentProject, team);
            if (!executeResult.IsSuccess) 
            {
                return executeResult;
            }
            // The team ID is copied to the task only after the team update succeeds.
            Task.TeamId = team.ID;
            Task.TaskType = TMOS_DAL.MODEL.TaskType.Traverse;
            Task.CalAdjustAcc = true;
            Task.AdjustorName = "TraverInferCalculator";
            Task.StationId = CurrentPosition.ID;
            executeResult.IsSuccess = taskBLL.Update(Task);
            executeResult.InnerException = taskBLL.LastException;
            if (!executeResult.IsSuccess)
            {
                return executeResult;
            }

            return executeResult;
        }

        /// <summary>
        /// Reports the error in one of three forms: the instrument's detailed explanation, the
        /// maximum horizontal, vertical and slope reading differences when they overflow, or the
        /// explanation of the result code. OnSetAngleFail is not invoked here.
        /// </summary>
        void OnGetSdError(TSComunicationManager css, SdError er)
        {
            if (er.InnerErrorResult.HasValue)
            {
                risMsgBroadCast(FormatHelper.GetWord("Occurred_during_distance_measurement_format", er.InnerErrorResult.Value.ToFullExplainString()));
            }
            else
            {

                if (er.ResultCode== SdErrorCode.ReadDiffOverFlow)
                {

                    risMsgBroadCast(FormatHelper.GetWord("Overlapping_reading_difference_exceeds_the_limit_format", er.AvgSdData.MaxHarDiff, er.AvgSdData.MaxVarDiff, er.AvgSdData.MaxSdDiff));
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetWord("Occurred_during_distance_measurement_format", er.ResultCode.ToExplianString()));
                }
            }
        }
        [Description("获取斜距后动作")]
        void OnGetSd(TSComunicationManager css, ChSdResult sd)
        {
            var setAzimuth = new SetAzimuthSummy();
            var avg = sd.GetAvg();
            setAzimuth.SetProperties(avg);
            setAzimuth.BackSight = BackSight;
            setAzimuth.AllowHdOppDisDiff = AllowOppDisDiff;

            if (PredictStHeightByBackSight)
            {
                setAzimuth.StationHeightOldValue = CurrentPosition.STATION_HIGHT;
                setAzimuth.IsStationHeightUpdated = true;
                // The station height comes from the backsight's Z, its target height, the measured
                // VD and the station's Z.
                var st = AngCoordCaculater.GetStationHeight(BackSight.Z, BackSight.TargetHeight, avg.VD, CurrentPosition.Z);

                setAzimuth.StationHeightNewValue = st;
                // StationHeight is rounded to 5 decimals, while the station point and the stored
                // record get the unrounded value. The point itself is not saved to the provider
                // here.
                StationHeight = Math.Round(st, 5);
                CurrentPosition.STATION_HIGHT = st;
                var id = CurrentPosition.ID;
                var taskId = Task.ID;
                setStationRecordBLL.Update(t => t.STATION_HIGHT, st, t => t.PointId == id && t.TaskId == taskId);
            }
            if (BackSight != null)
            {
                var c = new Coordinate();
                c.CulCoordinate(BackSight.TargetHeight, avg, new BaseStData(CurrentPosition) { STATION_HIGHT = CurrentPosition.STATION_HIGHT });
                setAzimuth.BsCompareCood = c;
            }

            // If the check fails, the instrument is not oriented, and the summary goes to
            // OnSetAngleFail.
            if (!IsOppositeHdNotOverFlow(avg, setAzimuth))
            {
                OnSetAngleFail?.Invoke(setAzimuth);
                return;
            }

            // The azimuth is captured before the asynchronous request, so the request uses the
            // value at this moment.
            var angle = BackSightAngle;
            css.SetAngle(new SetAngleParmeter()
            {
                TargetAzimuth = angle,
                Reflector = BacksightReflector,
                SetAngleFailCallBack = (c, e) =>
                {
                    if (e.InnerErrorResult.HasValue)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("SetAngleErrorFormat", e.InnerErrorResult.Value.ToFullExplainString()));
                    }
                    else
                    {
                        risMsgBroadCast(FormatHelper.GetWord("SetAngleErrorFormat"));
                    }
                },
                SetAngleSuccessCallBack = (c, dangle) =>
                {
                    risMsgBroadCast(FormatHelper.GetWord("SuccessSet"));
                    OnSetAngleSuccess?.Invoke(setAzimuth);
                },
            });
        }

        /// <summary>
        /// 已知点测站时判断测站和已知点的水平距离相近
        /// </summary>
        bool IsOppositeHdNotOverFlow(ChAvgSdData HVSD, SetAzimuthSummy setAzimuth)
        {

            if (!backSightHd.HasValue)
            {
                return true;
            }
            var hdNow = AngCoordCaculater.GetHD(HVSD.SD, HVSD.Var);
            var hdKnow = backSightHd.Value;
            StBackSightHdOppDiff = (hdNow - hdKnow) * 1000;
            setAzimuth.StBackSightHdOppDiff = StBackSightHdOppDiff;
            // A positive difference means the measured distance is longer than the known one.
            setAzimuth.IsCurrentStHdOppDiffLarger = StBackSightHdOppDiff > 0;
            return Math.Abs(StBackSightHdOppDiff) < AllowOppDisDiff;
        }

        /// <summary>
        /// Duplicates are detected with List.Contains, which uses StudyPoint's equality.
        /// </summary>
        public void AddMeasurePoint(StudyPoint msp)
        {
            if (!MeasurePoints.Contains(msp))
            {
                MeasurePoints.Add(msp);
            }
        }
        /// <summary>
        /// Removes the first matching entry. A point that is not in the list is ignored.
        /// </summary>
        public void RemoveMeasurePoint(StudyPoint msp)
        {
            MeasurePoints.Remove(msp);

        }

        /// <summary>
        /// Removing the station and backsight is a no-op for whichever of them is null or absent.
        /// </summary>
        public List<StudyPoint> GetSelectableMeasurePoints()
        {
            var all = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);
            all.Remove(CurrentPosition);
            all.Remove(BackSight);
            return all;
        }

        /// <summary>
        /// Returns the task's cycle-1 observation IDs, keeping only the first entry for each
        /// station and point pair. It returns an empty list when no task or project is set.
        /// </summary>
        public List<IOrgldId> GetOrglDId()
        {
            var lists = new List<IOrgldId>();
            if (Task == null || CurrentProject == null)
            {
                return lists;
            }
            var taskId = Task.ID;
            var dbm = new TMOSDbManager<OrglDId>(CurrentProject.DBName);
            dbm.List(t => t.TaskId == taskId && t.CYC == 1, out List<OrglDId> pids);
            foreach (var pid in pids)
            {
                if (lists.FirstOrDefault(t => t.PointId == pid.PointId && t.StationId == pid.StationId) == null)
                {
                    lists.Add(pid);
                }
            }
            return lists;
        }
        /// <summary>
        /// Points are listed first and stations after them, without repeats. For example, pairs
        /// (point 5, station 1) and (point 6, station 5) give points 5, 6, 1. IDs with no matching
        /// point are skipped.
        /// </summary>
        public List<StudyPoint> GetSps(IEnumerable<IOrgldId> orglDIds)
        {
            var sps = new List<StudyPoint>();
            if (Task == null || CurrentProject == null)
            {
                return sps;
            }
            var splist = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);
            foreach (var spId in orglDIds)
            {
                var sp = splist.FirstOrDefault(t => t.ID == spId.PointId);
                if (sp != null && !sps.Contains(sp))
                {
                    sps.Add(sp);
                }
            }
            foreach (var stId in orglDIds)
            {
                var st = splist.FirstOrDefault(t => t.ID == stId.StationId);
                if (st != null && !sps.Contains(st))
                {
                    sps.Add(st);
                }
            }

            return sps;
        }

        #endregion
    }
}

/*
 * Manages total-station setup for a project: it keeps observable lists of points, stations,
 * control points and instruments, turns values typed into its bindable properties into station
 * records, and orients the connected instrument. Refresh fills the lists from StudyPointProvider
 * and InstrumentProvider, and the SelectStation, SelectBsPoint and SelectInstrument setters load a
 * chosen point into the St*, Bs* and SelectCss state. UpdataSt, Add and SetStationParam later
 * write that state back. SetAngle(reflector) measures the backsight through SelectCss, sets the
 * azimuth and may recompute station height or Z. SetAngle() saves the resection result as a new or
 * updated station and records each chosen target in the resection record table. The providers must
 * be assigned before these calls, since the loading and saving paths read them without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.BLL.Resection;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using AlveTix.OtherModel;
using TsControlor.BLL;
using TMOS_TsControl.BLL.Resection;
using QuariLor.TraverseNet.AdjustDataSimulator;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Extends BaseResectionBLL with StudyPoint as the point type; SearchDates, ResultStation,
    /// SelectCss, SelectHjTargetPoint, EnableOpera, Set and the message delegates used below are
    /// inherited members.
    /// </summary>
    public class StationBLL : BaseResectionBLL<StudyPoint>
    {
        /// <summary>
        /// Points flagged IsStation; GetAllCSTps and UpdateCspList fill it, Add and AddOrUpdateSt
        /// add to it, and Delete and the provider's deletion event remove from it.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> StationList { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// Every point that is not a control point, stations included, as partitioned in
        /// GetAllCSTps.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> StudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// Points with IsControlPoint set; GetAllCSTps fills it and Delete adds a demoted
        /// control-point station back.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> ControlPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// All project points; name and ID lookups for backsights, stations and resection targets
        /// go through this list, so a point missing from it is ignored by those lookups.
        /// </summary>
        public ObservableRangeCollection<StudyPoint> AllPointNames { get; } = new ObservableRangeCollection<StudyPoint>();

        [Description("除了测站外的其他点")]
        public ObservableRangeCollection<StudyPoint> CsPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// Reloaded by GetAllInstrument, which selects its last entry; SetUiByPoint and
        /// AddStationMobile fall back to its first entry.
        /// </summary>
        public ObservableRangeCollection<Instrument> Instruments { get; } = new ObservableRangeCollection<Instrument>();

        private StudyPoint selectStPoint;
        /// <summary>
        /// Last station built by SetResectionNewStProperties during a resection orientation; it is
        /// the object later passed to AddOrUpdateSt.
        /// </summary>
        public StudyPoint NewSt { get; set; }

        private StudyPoint selectHoujiaoTarget;
        /// <summary>
        /// Target picked in the UI for the parameterless SearchDatesAdd.
        /// </summary>
        public StudyPoint SelectHoujiaoTarget
        {
            get { return selectHoujiaoTarget; }
            set
            {
                Set(ref selectHoujiaoTarget,value,"SelectHoujiaoTarget");
            }
        }

        /// <summary>
        /// Fails with a localized message when no target is selected; otherwise delegates and
        /// returns the typed result as a plain CommonExecuteResult.
        /// </summary>
        [Description("添加后视目标")]
        public CommonExecuteResult SearchDatesAdd()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            
            if (SelectHoujiaoTarget == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MustSelectOnTarget"));
                return res;
            }

            return SearchDatesAdd(SelectHoujiaoTarget);
        }

        /// <summary>
        /// Rejects a target whose POINT_NAME is already in SearchDates, so each point appears once
        /// per resection. The reflector is looked up among the project's reflectors; when none
        /// matches, the result carries an error naming the reflector. On success the new HoujiaoCyc
        /// is appended to SearchDates and returned as the content.
        /// </summary>
        [Description("添加后视目标")]
        public CommonExecuteResult<HoujiaoCyc> SearchDatesAdd(StudyPoint target)
        {
            if (AlveTix.ExObservableCollection.Exists(SearchDates,
                p => p.POINT_NAME == target.POINT_NAME))
            {
                CommonExecuteResult<HoujiaoCyc> errRes=new CommonExecuteResult<HoujiaoCyc>();
                errRes.InnerException = new Exception(FormatHelper.GetWord("TargetAlreadyExist"));
                return errRes;
            }

            var reflectorName = target.ReflectorName;
            long reflectorId = target.ReflectorId;

            var reflectors = ReflectorProvider.ProvideReflectors(CurrentProject);
            // Takes the first reflector matching either the name or the ID, so when the name
            // matches one reflector and the ID another, list order decides.
            TMOSReflectorDefine reflector = reflectors.FirstOrDefault(t => t.NAME == reflectorName || t.ID==reflectorId);

            CommonExecuteResult<HoujiaoCyc> res = new CommonExecuteResult<HoujiaoCyc>();
            if (reflector == null)
            {
                res.InnerException =
                    new Exception(FormatHelper.GetFormatString("ReflectorNotExistFormat",reflectorName)) ;
                return res;
            }
            res.IsSuccess = true;
           
            HoujiaoCyc target_cyc = new HoujiaoCyc(target, reflector);
            SearchDates.Add(target_cyc);
            res.SetContent(target_cyc);
            return res;
        }

        /// <summary>
        /// Reuses the targets of an earlier resection. It finds the first station in StationList
        /// set up with the connected instrument's ID, reads the point IDs recorded under that
        /// station's ResectionRecordId, and adds each one still present in AllPointNames. A missing
        /// project, connection, instrument or station, or a failed query, ends it without a
        /// message; duplicate or reflector errors stay in the discarded SearchDatesAdd results.
        /// </summary>
        [Description("根据以往的设站纪录，自动添加目标")]
        public void AutoAddTargets()
        {
            if (CurrentProject == null)
            {
                return;
            }
            if (SelectCss == null)
            {
                return;
            }

            var instru = SelectCss.Instrument;
            if (instru == null)
            {
                return;
            }

            var isntrId = (SelectCss.Instrument as Instrument).ID;

            var station = StationList.FirstOrDefault(t => t.InstrumentID == isntrId);
            if (station == null)
            {
                return;
            }
            string stid = station.ResectionRecordId;

            ResectionRecordBLL resectionRecordBll = new ResectionRecordBLL(CurrentProject.DBName);
            resectionRecordBll.MsgBroadCast = risMsgBroadCast;
            
            List<long> targetIds;

            // Collects the PointId of the records whose ResectionRecordId equals the station's
            // key; success false stops here.
            var success=resectionRecordBll.SelectDistinct(t => t.PointId, t => t.ResectionRecordId == stid, out targetIds);

            if (!success)
            {
                return;
            }

            foreach (long targetId in targetIds)
            {
                var tg = AllPointNames.FirstOrDefault(t => t.ID == targetId);
                    if (tg != null)
                    {
                        SearchDatesAdd(tg);
                    }
            }
        }

        /// <summary>
        /// Finishes a resection by storing the computed station and orienting the instrument. Name,
        /// project, instrument and ResultStation are copied to locals first, so the save uses the
        /// values from the start of the call even if the UI changes during the await. Without a
        /// connected instrument the coordinates are still saved, but the result carries an error
        /// saying the orientation was cancelled.
        /// </summary>
        public async Task <CommonExecuteResult> SetAngle()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (string.IsNullOrEmpty(StName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedInputStationName"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            var stName = this.stName;
            var project = CurrentProject;
            var instrument = SelectInstrument;
            var resection = ResultStation;

            if (SelectCss == null)
            {
                //没有连接仪器
                var st= getNewResectionSt(project, stName, resection, instrument);

                AddOrUpdateSt(project, st);
                res.InnerException = new Exception(FormatHelper.GetWord("Coordinates_have_been_updated_but_the_orientation_has_been_cancelled_due_to_the_instrument_not_being_connected"));
                return res;
            }

            var ts = SelectCss;

            // Runs the measurement and orientation on the instrument; a failed result is returned
            // unchanged and nothing is saved. The content's Target becomes the new station's
            // backsight.
            var setAngleRes = await SetAngleAftetGetSd(ts);
            if (!setAngleRes.IsSuccess)
            {
                return setAngleRes;
            }
            var target = setAngleRes.Content;

            var st1 = SetResectionNewStProperties(ts, target.Target, stName, project, resection, instrument);
            return AddOrUpdateSt(project, st1);
        }

        /// <summary>
        /// Builds the resection station and makes FinalPoint its backsight. The backsight angle is
        /// the azimuth from ResultStation to FinalPoint in degrees, formatted as an angle string.
        /// Instrument name and ID come from the connection, replacing the ID getNewResectionSt took
        /// from the selected instrument. FinalPoint must be a StudyPoint, since its ID is read
        /// through a cast.
        /// </summary>
        private StudyPoint SetResectionNewStProperties(TSComunicationManager css, BaseCsPoint FinalPoint,
            string stName, TMOSProject project, TsStInfo resectionSt, TMOS_DAL.MODEL.Instrument instrument)
        {
            NewSt = getNewResectionSt(project, stName, resectionSt, instrument);
            var tempSt = NewSt;

            tempSt.BACKSIGNT_NAME = FinalPoint.POINT_NAME;
            tempSt.BackSightId=(FinalPoint as StudyPoint).ID;

            var angle = AngCoordCaculater.GetAzimuth(ResultStation.N, ResultStation.E,
                    FinalPoint.N, FinalPoint.E,OutPutFormat.Degree);

            tempSt.BACKSIGNT_ANGLE = FormatHelper.DegreeAngToStringAng(angle);

            tempSt.Instrument_Name = css.Instrument.Name;
            tempSt.InstrumentID = (css.Instrument as Instrument).ID;
            return tempSt;
        }

        /// <summary>
        /// A point already named stName is reused; otherwise a new point with ID -1 is made, which
        /// AddOrUpdateSt later inserts. A fresh summary records the old coordinates only for an
        /// existing point, and the old Z and station height in both cases. ResectionRecordId is the
        /// current time as yyyyMMddHHmmss, one-second resolution; SaveResectionRecord stores it on
        /// each record and AutoAddTargets queries by it.
        /// </summary>
        [Description("获取一个测站实例，如果名字已经存在，就返回已经存在的测站。并使用ResultStation更新测站坐标")]
        private StudyPoint getNewResectionSt(TMOSProject project,string stName, TsStInfo resultStation,TMOS_DAL.MODEL.Instrument instrument)
        {
            resectionSetAzimuthSummy = new SetAzimuthSummy();

            var tempNewSt= 
                StudyPointProvider.ProvideStudyPoints(project,false).FirstOrDefault(p=>p.POINT_NAME==stName)
                ??new StudyPoint{ID=-1,POINT_NAME=stName};

            double oldZ = tempNewSt.Z;
            double oldH = tempNewSt.STATION_HIGHT;
            if (tempNewSt.ID!=-1)
            {
                resectionSetAzimuthSummy.ResectionOrglStCoord = new Coordinate(tempNewSt.N, tempNewSt.E, tempNewSt.Z);
            }
            resectionSetAzimuthSummy.StationZOldValue = oldZ;
            resectionSetAzimuthSummy.StationHeightOldValue = oldH;

            tempNewSt.N = resultStation.N;
            tempNewSt.E = resultStation.E;
            tempNewSt.Z = resultStation.Z;

            tempNewSt.IsStation = true;

            // The resection coordinates are recorded before the new-point branch below may change
            // Z.
            resectionSetAzimuthSummy.ResectionStCoord = new Coordinate(tempNewSt.N, tempNewSt.E, tempNewSt.Z);
            tempNewSt.DirMethod = DirMethod.Resection;
            tempNewSt.SetDxyz(resultStation.Dxyz);

            //将本次交会的时间换成为key
            tempNewSt.ResectionRecordId = DateTime.Now.ToString("yyyyMMddHHmmss");

            if (instrument!=null)
            {
                tempNewSt.InstrumentID = instrument.ID;
            }
           
            // For a new point the sum resultStation.Z + STATION_HIGHT is kept and only its split
            // changes. Example: result Z 12.000 and height 1.500 with old Z 0 and old height 0
            // give StH 13.500. With IsUpdateStZ, Z becomes 13.500 and the height stays 0.
            // Otherwise Z stays 0 and the height becomes 13.500. An existing point skips this: it
            // takes the resection Z and keeps its stored height.
            if (tempNewSt.ID == -1)
            {
                //新添加测站
                //应对需要置平的情况
                double StH = resultStation.STATION_HIGHT + resultStation.Z - (oldZ + oldH);


                //更新测站Z值，根据点的X、Y误差来迭代
                if (IsUpdateStZ)
                {
                    tempNewSt.Z = oldZ + StH;
                    tempNewSt.STATION_HIGHT = oldH;
                    resectionSetAzimuthSummy.IsStationZUpdated = true;
                    resectionSetAzimuthSummy.StationZNewValue = tempNewSt.Z;
                }
                else
                {
                    tempNewSt.Z = oldZ;
                    tempNewSt.STATION_HIGHT = oldH + StH;
                    resectionSetAzimuthSummy.IsStationZUpdated = false;
                    resectionSetAzimuthSummy.StationHeightNewValue = tempNewSt.STATION_HIGHT;
                }

            }

            return tempNewSt;
        }

        /// <summary>
        /// An ID of -1 inserts, any other ID updates. The resection record is written only after
        /// the database call succeeds, and list changes are posted through AppDispatcher. On update
        /// the station is added to StationList if missing; otherwise only its change notification
        /// is raised.
        /// </summary>
        [Description("设置完角度后，添加或者更新测站")]
        CommonExecuteResult AddOrUpdateSt(TMOSProject project,StudyPoint newSt)
        {
            if (project==null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NoSelectProject")));
            }

            //更新已有测站坐标
            if (newSt.ID!=-1)
            {
                CommonExecuteResult updateRes = StudyPointProvider.UpdateSt(project, newSt);
                if (updateRes.IsSuccess)
                {
                    SaveResectionRecord(project,newSt);
                    AppDispatcher(() =>
                    {
                        if (StationList.Contains(newSt))
                        {
                            newSt.RisPropertyChanged();
                            return;
                        }
                        StationList.Add(newSt);
                    });
                    ShowMeasureMsg(FormatHelper.GetWord("AboriginalStationHadUpdated"));
                }

                return updateRes;
            }

            //添加新测站
            CommonExecuteResult<long> addRes = StudyPointProvider.AddNewSt(project, newSt);
            if (addRes.IsSuccess)
            {
                SaveResectionRecord(project,newSt);

                      
                // The project was captured before the awaited orientation and may no longer be
                // current; the lists belong to CurrentProject, so a station of another project is
                // saved but not listed.
                if (project.Equals(CurrentProject))
                {
                    AppDispatcher(() =>
                         {
                             StationList.Add(newSt);
                             AllPointNames.Add(newSt);
                         });
                }
                ShowMeasureMsg(FormatHelper.GetWord("AddStationSuccess"));
            }

            return addRes;
        }

        /// <summary>
        /// Writes one record per chosen target in SearchDates into the project argument's database,
        /// all sharing the station's ResectionRecordId; unchosen targets are skipped. It returns
        /// without writing when CurrentProject is null.
        /// </summary>
        void SaveResectionRecord(TMOSProject project,StudyPoint station)
        {
            if (CurrentProject == null)
            {
                return;
            }
            
            List<ResectionTarget> targets = SearchDates.Where(c => c.IsChoosed).ToList();

            ResectionRecordBLL resectionRecordBll = new ResectionRecordBLL(project.DBName);
            resectionRecordBll.MsgBroadCast = risMsgBroadCast;

            foreach (var target in targets)
            {
                var sp=target.Target as StudyPoint;

                // Target coordinates come from the target point, observations from the averaged
                // measurement, and the inversed values are divided by 1000 before storage; for
                // example 1523.4 is stored as 1.5234. Target must be a StudyPoint, since its ID is
                // read through a cast.
                ResectionRecord record =
                    new ResectionRecord
                    {
                        PointId = sp.ID,

                        //从目标中获取到的值
                        POINT_NAME = target.Target.POINT_NAME,

                        N = target.Target.N,
                        E = target.Target.E,
                        Z = target.Target.Z,
                        TargetHeight = target.Target.TargetHeight,

                        //从测量结果中获取到的值
                        Har = target.OrglAdjustAngle,
                        Var = target.dAvgVar,
                        SD = target.dAvgSD,
                        HD = target.OrglHD,
                        VD = target.OrglVD,

                        //计算结果
                        InversedN = target.InversedN / 1000,
                        InversedE = target.InversedE / 1000,
                        InversedZ = target.InversedZ / 1000,

                        SEARCH_TIME = DateTime.Now,

                        ResectionRecordId = station.ResectionRecordId
                    };

                resectionRecordBll.Add(record);
            }
        }

        /// <summary>
        /// Manual observation inputs: Har and Var are angle strings, while Sd, Hd and Vd are
        /// doubles. SetSelectHjPointObs applies them to the selected resection target.
        /// </summary>
        [Description("测量值可更改")]
        string @var = "0.0000";

        public string Var
        {
            get { return @var; }
            set
            {
                Set(ref @var, value, "Var");
            }
        }

        double sd = 0;

        /// <summary>
        /// 单位：米
        /// </summary>
        public double Sd
        {
            get { return sd; }
            set
            {
                Set(ref sd, value, "Sd");
            }
        }


        double vd = 0;
        /// <summary>
        /// 单位：米
        /// </summary>
        public double Vd
        {
            get { return vd; }
            set
            {
                Set(ref vd, value, "Vd");
            }
        }

        double hd = 0;

        /// <summary>
        /// 单位：米
        /// </summary>
        public double Hd
        {
            get { return hd; }
            set
            {
                Set(ref hd, value, "Hd");
            }
        }

        public string Har
        {
            get { return har; }
            set
            {
                Set(ref har, value, "Har");
            }
        }

        string har = "0.0000";

        /// <summary>
        /// 使用用户输入的观测数据
        /// </summary>
        public CommonExecuteResult SetSelectHjPointObs()
        {
            // CheckInputHarVarHd validates the inputs and the selection first; a failed result is
            // returned as is.
            var res=CheckInputHarVarHd();
            if (!res.IsSuccess)
            {
                return res;
            }

            // The selection is cleared while SetPointOrglValue writes Har, Var and Sd into the
            // target, then restored, so the SelectHjTargetPoint setter runs again with the updated
            // target.
            var tempTarget = SelectHjTargetPoint;
            SelectHjTargetPoint = null;

            SetPointOrglValue(tempTarget, Har, Var, Sd);
            SelectHjTargetPoint = tempTarget;
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Seeds a resection target's observations from the learned values on its StudyPoint; a
        /// target whose point is not a StudyPoint is left unchanged.
        /// </summary>
        public void SetSearchTargetObsBySp(ResectionTarget tg)
        {
            var sp = tg.Target as StudyPoint;

            //设置所有学习值
            if (sp != null) SetPointOrglValue(tg, sp.orglHar, sp.orglVar, sp.orglSd);
        }

        //检查观测值的各种限制
        private CommonExecuteResult CheckInputHarVarHd()
        {
            // Checks run in order and stop at the first failure: a vertical angle parsing to
            // exactly 0 degrees, the hd field equal to 0, a malformed Har string, then no selected
            // target. IsSuccess is set only after all four pass.
            CommonExecuteResult res = new CommonExecuteResult();

            if ((FormatHelper.ParseAngleToDegree(Var) == 0))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("VerticalAngleError"));
                return res;
            }
            if (hd == 0)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("Horizontal_or_diagonal_distance_error"));
                return res;
            }
            if (!StringHelper.IsAngleStringCorrect(Har))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("HorizontalAngleError"));
                return res;
            }
            if (SelectHjTargetPoint == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MustSelectTarget"));
                return res;
            }
            res.IsSuccess = true;
            return res;
        }

        [Description("使用学习值设置观测值")]
        public void SetHarVarSdBySp()
        {
            // SelectHjTargetPoint is dereferenced directly, so a target must be selected; a target
            // without a name leaves the inputs unchanged.
            if (SelectHjTargetPoint.POINT_NAME == null)
            {
                return;
            }

            // The learned values are taken from the matching point in AllPointNames, found by
            // name, not from the target object; no match leaves the inputs unchanged.
            var sp=
                AllPointNames.Find(c=>c.POINT_NAME==SelectHjTargetPoint.POINT_NAME);

            if (sp != null)
            {
            Har = sp.orglHar;
            Var = sp.orglVar;
            Sd = sp.orglSd;
            UpdateUIHDVD();
            }
          
        }

        /// <summary>
        /// Derives Hd and Vd from Sd and the parsed vertical angle; a zero Sd leaves both at their
        /// previous values.
        /// </summary>
        public void UpdateUIHDVD()
        {
            if (Sd!=0)
            {
            var vertAngle = FormatHelper.ParseAngleToDegree(Var);
            Hd = AngCoordCaculater.GetHD(Sd, vertAngle);
            Vd = AngCoordCaculater.GetVD(Sd, vertAngle);
            }
        }

        /// <summary>
        /// Mobile orientation path. It binds the connected instrument and saves the form values
        /// into the selected station with UpdataSt, then picks a reflector: the backsight point's
        /// own reflector replaces SelectedReflctor when a backsight is in use and the provider
        /// returns it. CheckBacksight is turned on exactly when a reflector is available, and this
        /// decides whether SetAngle measures the backsight or only sets the azimuth.
        /// </summary>
        public async Task<CommonExecuteResult> SetAngleMobile()
        {
            if (SelectStation == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSelectStation")));
            }

            var getTsRes = TMOSTsProvider.GetConnectedTs(null);
            if (!getTsRes.IsSuccess)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("The_instrument_is_not_connected")));
            }
            SelectCss = getTsRes.Content as TMOSTS;

            UpdataSt();

            ReflectorDefine reflector = SelectedReflctor;
            if (IsUseBackSightPoint && SelectBsPoint != null)
            {
                var getReflectorRes = ReflectorProvider.GetReflector(SelectBsPoint.ReflectorId);
                if (getReflectorRes.IsSuccess)
                {
                    reflector = getReflectorRes.Content;
                }
            }
            CheckBacksight = reflector != null;
            return await SetAngle(reflector);
        }

        /// <summary>
        /// Uses the first loaded instrument when there is one, so Add does not stop for lack of a
        /// selection; with none loaded, Add reports NeedSelectTs.
        /// </summary>
        public CommonExecuteResult AddStationMobile()
        {
            if (Instruments.Count > 0)
            {
                SelectInstrument = Instruments[0];
            }
            return Add();
        }

        [Description("后方交会设置测站角度")]
        public async Task<CommonExecuteResult> SetHjAngleMobile()
        {
            // The name check gates the resection save; SetAngle() then reports its own errors.
            var res = CheckHjStPointName();
            if (!res.IsSuccess)
            {
                return res;
            }
            return await SetAngle();
        }

        /// <summary>
        /// In update mode a selected station is required and the name is not checked. Otherwise the
        /// name must be non-empty and not used by any point in AllPointNames, station or not.
        /// </summary>
        public CommonExecuteResult CheckHjStPointName()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (IsHjUpdateExistSt)
            {
                if (SelectStation == null)
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("Must_select_the_station_to_update"));
                    return res;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(StName))
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("Station_name_must_be_filled_in"));
                    return res;
                }
                if (AllPointNames.FirstOrDefault(t => t.POINT_NAME == StName) != null)
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("Cannot_use_this_station_name"));
                    return res;
                }
            }
            res.IsSuccess = true;
            return res;
        }

        private static void NotifyPointPropertiesChanged(HoujiaoCyc msp)
        {
            msp.RisHarVarSdChanged();
        }

        /// <summary>
        /// Recomputing the station's vertical value needs a backsight measurement, a station and a
        /// backsight point. The flag itself is forced to match the enablement, so each call
        /// overrides a choice made in the UI.
        /// </summary>
        private void IsReCalStVerticalDirectionEnable()
        {
            EnableReCalStVerticalDirection = CheckBacksight && SelectStation != null && SelectBsPoint != null;
            IsReCalStVerticalDirection = EnableReCalStVerticalDirection;
        }

        /// <summary>
        /// Re-applies the backsight inputs to the selected station and saves it without touching
        /// its coordinates or name, then refreshes the bindings and the recompute enablement.
        /// </summary>
        public void UpdateSelectStBackSight()
        {
            if (SelectStation == null)
            {
                return;
            }
            SetStBacksightProperties(SelectStation);
            StudyPointProvider.UpdateSt(CurrentProject, SelectStation);
            SelectStation.RisPropertyChanged();
            IsReCalStVerticalDirectionEnable();
        }

        /// <summary>
        /// Saves only the selected instrument's name and ID onto the selected station; does nothing
        /// when either selection is missing.
        /// </summary>
        public void UpdateSelectStTs()
        {
            if (SelectStation == null)
            {
                return;
            }
            if (SelectInstrument == null)
            {
                return;
            }
            SelectStation.InstrumentID = SelectInstrument.ID;
            SelectStation.Instrument_Name = SelectInstrument.Name;
            StudyPointProvider.UpdateSt(CurrentProject, SelectStation);
        }

        /// <summary>
        /// Passed into SetAngleParmeter only on the backsight-measuring branch of
        /// SetAngle(reflector).
        /// </summary>
        [Description("测站坐标是否与后视坐标一致来检查角度")]
        public bool IsCheckAngleByMsSd { get; set; } = false;

        /// <summary>
        /// Set-once: after a non-null value is stored, later assignments are ignored; assigning
        /// null leaves it open for the next assignment.
        /// </summary>
        public ITMOSTsProvider TMOSTsProvider
        {
            get { return tmosTsProvider; }
            set
            {
                if (tmosTsProvider!=null)
                {
                    return;
                }
                tmosTsProvider = value;
            }
        }

        ITMOSTsProvider tmosTsProvider;

        /// <summary>
        /// Each assignment subscribes a handler to the provider's deletion event. Deletions in
        /// other projects are ignored, and a deleted station is removed from StationList only. The
        /// value must be non-null, since the subscription dereferences it.
        /// </summary>
        public IStudyPointProvider StudyPointProvider
        {
            get { return studyPointProvider; }
            set
            {
                studyPointProvider = value;
                value.StudyPointDeletedEvent += (pj, id) =>
                {
                    if (CurrentProject!=pj)
                    {
                        return;
                    }
                    HandleDeleteSt(id);
                };
            }
        }

        IStudyPointProvider studyPointProvider;

        private void HandleDeleteSt(long id)
        {
            var st = StationList.FirstOrDefault(st1 => st1.ID == id);
            if (st != null)
            {
                StationList.Remove(st);
            }
        }

        /// <summary>
        /// Adds a point reported for the current project, once: it goes into AllPointNames, also
        /// into CsPoints when it is not a station, then into ControlPoints or StudyPoints by its
        /// control flag.
        /// </summary>
        private void HandleAddNewSp(TMOSProject pj, StudyPoint sp)
        {
            if (pj!=null && pj.Equals(CurrentProject) &&
                !AllPointNames.Contains(sp))
            {
                AllPointNames.Add(sp);
                if (!sp.IsStation)
                {
                    CsPoints.Add(sp);    
                }
                if (sp.IsControlPoint)
                {
                  ControlPoints.Add(sp);  
                    return;
                }
                    StudyPoints.Add(sp);
            }
           
        }

        /// <summary>
        /// Read by GetAllInstrument without a null check, so it must be set before Refresh.
        /// </summary>
        public IInstrumentProvider InstrumentProvider { get; set; }

        /// <summary>
        /// Resolves reflectors for SearchDatesAdd and SetAngleMobile.
        /// </summary>
        public IReflectorProvider ReflectorProvider { get; set; }
        

        private StudyPoint selectBsPoint = null;

        /// <summary>
        /// Selecting a backsight caches its N/E and reflector name and turns on
        /// IsUseBackSightPoint; clearing it turns that off. BsAngle is recomputed from the form's
        /// stN/stE, not from the stored station, and only when a station is selected that differs
        /// by ID. The enablement refresh comes after the value is stored because it reads
        /// SelectBsPoint.
        /// </summary>
        public StudyPoint SelectBsPoint
        {
            get { return selectBsPoint; }
            set
            {
                if (value!=null)
                {
                    bsN = value.N;
                    bsE = value.E;
                    BsReflectorName = value.ReflectorName;

                
                IsUseBackSightPoint = true;

                if (SelectStation!=null && SelectStation.ID!=value.ID)
                {
                BsAngle = FormatHelper.DegreeAngToStringAng(
                    AngCoordCaculater.GetAzimuth(stN, stE, bsN, bsE,OutPutFormat.Degree));
                }
                }
                else
                {
                    IsUseBackSightPoint = false;
                }
                Set(ref selectBsPoint, value, "SelectBsPoint");

                IsReCalStVerticalDirectionEnable();
            }
        }

        /// <summary>
        /// 可以不是测站，准备要设置为测站的
        /// </summary>
        [Description("可以不是测站，准备要设置为测站的")]
        public StudyPoint SelectStPoint
        {
            get { return selectStPoint; }
            set
            {
                // Does nothing when IsEqualOrNull returns true for the old and new value;
                // otherwise the point's values are loaded into the form, which needs a current
                // project.
                if (IsEqualOrNull(selectStPoint, value))
                {
                    return;
                }
                selectStPoint = value;
                if (CurrentProject!=null)
                {
                SetUiByPoint(CurrentProject,value);
                }              
            }
        }

        public InstrumentBLL Instrbll { get; set; }

        private TMOSProject currentProject;
        /// <summary>
        /// Assigning a project does not reload anything; Refresh must be called to fill the lists
        /// for it.
        /// </summary>
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
             if (IsEqualOrNull(currentProject, value))
	            {
                    return;
	            }
		         currentProject = value;
            }
        }


        /// <summary>
        /// Reloads the instruments, then the points and stations, of CurrentProject. The order
        /// matters: GetAllCSTps reselects a station, and SetUiByPoint then matches SelectInstrument
        /// against the freshly loaded Instruments. Afterwards each station is checked for an
        /// instrument matching by name or ID, and a warning naming a station without one is
        /// broadcast.
        /// </summary>
        public CommonExecuteResult Refresh()
        {
            CommonExecuteResult res=new CommonExecuteResult();
            if (CurrentProject==null)
            {
                res.InnerException=new Exception(FormatHelper.GetWord("ProjectMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            GetAllInstrument();
            GetAllCSTps();

            var unknowTpStations = string.Empty;
            var tempList=new List<StudyPoint>(StationList);
            foreach (var st in tempList)
            {
                var instrumentExist =
                    Instruments.Exists(s =>
                        s.Name == st.Instrument_Name || s.ID == st.InstrumentID);
                if (!instrumentExist)
                {
                    unknowTpStations = FormatHelper.GetFormatString("StationsInstrumentNoExistFormat",st.POINT_NAME, st.Instrument_Name);
                }
            }
            if (!string.IsNullOrEmpty(unknowTpStations))
            {
                risMsgBroadCast(unknowTpStations);
            }

            res.IsSuccess = true;
            return res;
        }

        [Description("必须是设置为测站的")]
        public override StudyPoint SelectStation
        {
            get
            {
                return base.SelectStation;
            }

            set
            {
                // Assigning the same reference is ignored. A new station fills the form from its
                // values, also becomes SelectStPoint, and takes the current backsight's ID; that
                // BackSightId stays in memory until a later save.
                if (value==base.SelectStation)
                {
                    return;
                }
                base.SelectStation = value;
                if (CurrentProject!=null&&value!=null)
                {
                    SetUiByPoint(CurrentProject,value);
                }
                SelectStPoint = value;
                if (value!=null && SelectBsPoint!=null)
                {
                    value.BackSightId = SelectBsPoint.ID;
                }
                risPropertyChanged("SelectStation");
            }
        }

        /// <summary>
        /// Replaces the instrument list and selects its last entry; the SelectInstrument setter
        /// then also rebinds SelectCss.
        /// </summary>
        void GetAllInstrument()
        {
            Instruments.Clear();
            Instruments.AddRange(InstrumentProvider.ProvideInstruments(CurrentProject));
            if (Instruments.Count > 0)
            {
                SelectInstrument = Instruments[Instruments.Count - 1];
            }
        }

        /// <summary>
        /// Rebuilds every list from one provider call. StudyPoints holds all non-control points,
        /// stations included, and CsPoints all non-stations, so one point can sit in several lists.
        /// The previous station is restored when StationList still contains it; otherwise the last
        /// station is selected. The previous backsight is restored only when StudyPoints or
        /// ControlPoints still contains it; otherwise it keeps whatever selecting the station gave
        /// it.
        /// </summary>
        void GetAllCSTps()
        {
            AllPointNames.Clear();
            ControlPoints.Clear();
            StudyPoints.Clear();
            StationList.Clear();
            CsPoints.Clear();

            var sps =
                StudyPointProvider.ProvideStudyPoints(CurrentProject,false);

            AllPointNames.AddRange(sps);

            //保存切换项目前已经选中的测站
            var preSt = SelectStation;
            var preBsPoint = SelectBsPoint;

            ControlPoints.AddRange(sps.Where(c => c.IsControlPoint));
            StudyPoints.AddRange(sps.Where(c => !c.IsControlPoint));
            StationList.AddRange(sps.Where(c => c.IsStation));
            CsPoints.AddRange(AllPointNames.Where(t => !t.IsStation));

            if (StationList.Contains(preSt))
            {
                SelectStation = preSt;
            }
            else
            {
                if (StationList.Count > 0)
                {
                    SelectStation = StationList[StationList.Count - 1];
                }
            }

            if (StudyPoints.Contains(preBsPoint) || ControlPoints.Contains(preBsPoint))
            {
                SelectBsPoint = preBsPoint;
            }
        }

        [Description("没有切换项目的情况下使用")]
        public void UpdateCspList()
        {
            // Merges a fresh provider list into the collections without clearing them: every point
            // is added where missing to AllPointNames, control points to CsPoints, non-control
            // points to StudyPoints and stations to StationList. Each list then drops entries
            // absent from the fresh list.
            if (CurrentProject==null)
            {
                return;
            }
            List<StudyPoint> sps =
                StudyPointProvider.ProvideStudyPoints(CurrentProject,false);

            foreach (var sp in sps)
            {
                if (!AllPointNames.Contains(sp))
                    AllPointNames.Add(sp);
                if (sp.IsControlPoint)
                    if (!CsPoints.Contains(sp))  CsPoints.Add(sp);
                if (!sp.IsControlPoint)
                    if (!StudyPoints.Contains(sp)) StudyPoints.Add(sp);
                if (sp.IsStation)
                    if (!StationList.Contains(sp)) StationList.Add(sp);
            }
            // The index only advances when an item stays, because RemoveAt shifts the next item
            // into the current slot; removing index 2 of 5 puts the old index 3 at index 2, which
            // is checked next.
            for (int i = 0; i < AllPointNames.Count; )
            {
                if (!sps.Contains(AllPointNames[i]))
                {
                    AllPointNames.RemoveAt(i);
                    continue;
                }
                i++;
            }
            for (int i = 0; i < CsPoints.Count; )
            {
                if (!sps.Contains(CsPoints[i]))
                {
                    CsPoints.RemoveAt(i);
                    continue;
                }
                i++;
            }
            for (int i = 0; i < StudyPoints.Count; )
            {
                if (!sps.Contains(StudyPoints[i]))
                {
                    StudyPoints.RemoveAt(i);
                    continue;
                }
                i++;
            }
            for (int i = 0; i < StationList.Count; )
            {
                if (!sps.Contains(StationList[i]))
                {
                    StationList.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        /// <summary>
        /// Copies a point into the form fields. Control points disable Z updating, and the
        /// IsEnableUpdateStZ setter also sets IsUpdateStZ to the same value. An unsaved point with
        /// ID -1 stops here, leaving the backsight and instrument selections as they were.
        /// </summary>
        void SetUiByPoint(TMOSProject project,StudyPoint value)
        {
            if (value==null)
            {
                return;
            }
            StName = value.POINT_NAME;
            StN = value.N;
            StE = value.E;
            StZ = value.Z;
            StH = value.STATION_HIGHT;
            IsControlPoint = value.IsControlPoint;
            IsEnableUpdateStZ = !IsControlPoint;
            Remark = value.REMARK;

            if (value.ID ==-1)
            {
                return;
            }

            var tss = TMOSTsProvider.ProviderTs(project);
            //设置后视点下拉框选中项            
            SelectBsPoint = AllPointNames.Find(p => p.POINT_NAME == value.BACKSIGNT_NAME);
            // Assigned after SelectBsPoint, so the stored angle replaces the one that setter
            // computes; an empty stored angle is dropped by the BsAngle setter, keeping the
            // computed one.
            BsAngle = value.BACKSIGNT_ANGLE;

            // Matches a connection by instrument name or ID. When a connection's instrument is not
            // an Instrument, the null-coalescing fallback compares value.InstrumentID with itself,
            // so that connection matches.
            SelectCss =
                tss.FirstOrDefault(c => c.Instrument.Name == value.Instrument_Name
                                        || ((c.Instrument as Instrument)?.ID ?? value.InstrumentID) == value.InstrumentID);

            IsReCalStVerticalDirectionEnable();

            //设置测站下拉框选中项
            SelectInstrument = Instruments.Find(i => i.Name == value.Instrument_Name || i.ID==value.InstrumentID);
            // If the instrument differs from the current one, the SelectInstrument setter replaces
            // the SelectCss chosen above with GetCSS's match; with no match by name or ID the
            // first instrument is used.
            if (SelectInstrument == null&&Instruments.Count>0)
            {
                SelectInstrument = Instruments[0];
            }
        }

        /// <summary>
        /// Re-selecting an equal non-null instrument is ignored; any other value rebinds SelectCss,
        /// which becomes null for a null instrument or one without a connection.
        /// </summary>
        public Instrument SelectInstrument
        {
            get { return selectInstrument; }
            set
            {
                if (value != null && value.Equals(selectInstrument))
                {
                    return;
                }


                selectInstrument = value;
                if (value!=null)
                {
                    SelectCss = GetCSS(value);
                }
                else
                {
                    SelectCss = null;
                }
                risPropertyChanged("SelectInstrument");
            }
        }
        private Instrument selectInstrument;

        /// <summary>
        /// Searches the connections of the instrument's own project and matches on InstrumentName,
        /// not ID; null input or no match yields null.
        /// </summary>
        public TMOSTS GetCSS(Instrument isntru)
        {
            if (isntru!=null)
            {
                List<TMOSTS> tss = TMOSTsProvider.ProviderTs(isntru.TMOSProject);
                return tss.FirstOrDefault(c => c.InstrumentName == isntru.Name);

            }
            return null;
        }

        /// <summary>
        /// Form station name, "st1" by default; Add, UpdataSt and the resection save use it as the
        /// station name.
        /// </summary>
        public string StName
        {
            get { return stName; }
            set
            {
                Set(ref stName, value, "StName");
            }
        }



        /// <summary>
        /// Selects which rule CheckHjStPointName applies: require a selected station, or require a
        /// new unused name.
        /// </summary>
        [Description("后方交会是否更新已有测站")]
        public bool IsHjUpdateExistSt { get; set; } = false;
        private string stName = "st1";

        public double StN
        {
            get { return stN; }
            set
            {
                Set(ref stN, value, "StN");
            }
        }

        public double StE
        {
            get { return stE; }
            set
            {
                Set(ref stE, value, "StE");
            }
        }

        public double StZ
        {
            get { return stZ; }
            set
            {
                Set(ref stZ, value, "StZ");
            }
        }

        public double StH
        {
            get { return stH; }
            set
            {
                Set(ref stH, value, "StH");
            }
        }

        public bool IsControlPoint
        {
            get { return isControlPoint; }
            set
            {
                Set(ref isControlPoint, value, "IsControlPoint");
            }
        }
        private bool isControlPoint = false;

        private string bsAngle = "0.0000";
        private string bsReflectorName = FormatHelper.GetWord("LMiniPrism");

        /// <summary>
        /// Null or empty assignments are dropped, so the field keeps its last value; whether the
        /// string is a valid angle is checked later in SetStBacksightProperties.
        /// </summary>
        public string BsAngle
        {
            get { return bsAngle; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                Set(ref bsAngle, value, "BsAngle");
            }
        }

        public string BsReflectorName
        {
            get { return bsReflectorName; }
            set
            {
                Set(ref bsReflectorName, value, "BsReflectorName");
            }
        }

        /// <summary>
        /// Raises the change notification on every assignment without comparing values.
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set
            {
                remark = value;
                risPropertyChanged("Remark");
            }
        }

        double stN;
        double stE;
        double stZ;
        double stH;
        /// <summary>
        /// Backsight N/E cached by the SelectBsPoint setter for its azimuth calculation.
        /// </summary>
        double bsN;
        double bsE;
        string remark;

        [Description("检查对向观测较差")]
        public bool IsCheckHdOppDiff { get; set; } = true;

        /// <summary>
        /// 毫米
        /// </summary>
        [Description("最大允许对向观测平距较差")]
        public int MaxHdOppDiff { get; set; } = 3;

        /// <summary>
        /// Chooses between measuring the backsight before orienting and setting the azimuth only;
        /// any change refreshes whether the vertical recompute is available.
        /// </summary>
        public bool CheckBacksight
        {
            get { return checkBacksight; }
            set
            {
                Set(ref checkBacksight, value, "CheckBacksight");
                IsReCalStVerticalDirectionEnable();
            }
        }

        public bool IsReCalStVerticalDirection
        {
            get { return isReCalStVerticalDirection; }
            set
            {
                Set(ref isReCalStVerticalDirection, value, "IsReCalStVerticalDirection");
            }
        }

        /// <summary>
        /// Also sets IsUpdateStZ to the same value, so a manual IsUpdateStZ choice lasts only until
        /// this is set again.
        /// </summary>
        public bool IsEnableUpdateStZ
        {
            get { return isEnableUpdateStZ; }
            set
            {
                Set(ref isEnableUpdateStZ, value, "IsEnableUpdateStZ");
                IsUpdateStZ = value;
            }
        }

        /// <summary>
        /// True makes the resection and the backsight recompute adjust the station Z; false makes
        /// them adjust the station height.
        /// </summary>
        public bool IsUpdateStZ
        {
            get { return isUpdateStZ; }
            set
            {
                Set(ref isUpdateStZ, value, "IsUpdateStZ");
            }
        }

        public bool EnableReCalStVerticalDirection
        {
            get { return enableReCalStVerticalDirection; }
            set
            {
                Set(ref enableReCalStVerticalDirection, value, "EnableReCalStVerticalDirection");
            }
        }

        /// <summary>
        /// Set by the SelectBsPoint setter; SetAngleMobile reads it to take the backsight's own
        /// reflector.
        /// </summary>
        [Description("使用已有后视坐标定向")]
        public bool IsUseBackSightPoint
        {
            get { return isUseBackSightPoint; }
            set
            {
                Set(ref isUseBackSightPoint, value, "IsUseBackSightPoint");
            }
        }

        public string CheckBackSightTips
        {
            get { return FormatHelper.GetWord("CheckBackSightTips"); }
        }

        public string AzimuthFormatTips
        {
            get { return FormatHelper.GetWord("AzimuthFormatTips"); }
        }
        public string ReCalVerDirectionTips
        {
            get { return FormatHelper.GetWord("ReCalVerDirectionTips"); } 
        }

        public string StationAsControlPointTips
        {
            get { return FormatHelper.GetWord("StationAsControlPointTips"); }
        }

        private bool checkBacksight = true;
        private bool isReCalStVerticalDirection = true;
        private bool isEnableUpdateStZ = true;
        private bool isUpdateStZ = false;
        private bool enableReCalStVerticalDirection = false;
        private bool isUseBackSightPoint = true;

        /// <summary>
        /// Station captured at the start of SetAngle(reflector); the steps after measurement update
        /// this object instead of SelectStation, which may change during the awaits.
        /// </summary>
        private StudyPoint settingStation { get; set; }

        /// <summary>
        /// Orients the connected instrument to the selected station's stored backsight azimuth. The
        /// instrument must be connected and idle. EnableOpera is cleared for the operation and set
        /// again on each later return path. With CheckBacksight the backsight is first measured on
        /// one face, the reading spreads are broadcast, and a successful orientation passes the
        /// averaged data into updateSetAzimuthSummy.
        /// </summary>
        public async Task<CommonExecuteResult<SetAzimuthSummy>> SetAngle(ReflectorDefine reflector)
        {
            CommonExecuteResult<SetAzimuthSummy> res = new CommonExecuteResult<SetAzimuthSummy>();
            if (SelectCss == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsDonotConnected"));
                return res;
            }
            if (SelectCss.IsBusy())
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsIsBusy"));
                return res;
            }
            // MaskSignal runs before the station and reflector checks, so it still happens when
            // those checks fail.
            SelectCss.MaskSignal();
            if (SelectStation == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectSt"));
                return res;
            }
            if (CheckBacksight&&reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                return res;
            }

            SelectedReflctor = reflector;

            settingStation = SelectStation;

            EnableOpera = false;

            if (CheckBacksight)
            {
                var sdParmeter = GetSimpleSetStParmeter();
                var sdRes = await SelectCss.GetSingleFaceSdDatasAsync(reflector, sdParmeter);
                if (!sdRes.IsSuccess)
                {
                    EnableOpera = true;
                    return new CommonExecuteResult<SetAzimuthSummy>(sdRes);
                }
                var sdResult = sdRes.Content;

                // Broadcasts the largest spreads of the averaged Har, Var and SD readings with one
                // decimal before orienting.
                risMsgBroadCast(
                    FormatHelper.GetFormatString("ReadingDiffFormat",
                    sdResult.AvgSdData.MaxHarDiff.ToString("F1"),
                    sdResult.AvgSdData.MaxVarDiff.ToString("F1"),
                    sdResult.AvgSdData.MaxSdDiff.ToString("F1")));

                var setAngleParmeter = GetSetAngleParmeter();
                // The target azimuth is the station's BACKSIGNT_ANGLE parsed to degrees, so the
                // station must already hold its backsight angle, as SetStationParam writes it.
                setAngleParmeter.TargetAzimuth = FormatHelper.ParseAngleToDegree(settingStation.BACKSIGNT_ANGLE);
                setAngleParmeter.IsCheckAngleByMsSd = IsCheckAngleByMsSd;

                setAngleParmeter.Reflector = SelectedReflctor;

                var setAngleRes = await SelectCss.SetAngleAsync(setAngleParmeter);
                EnableOpera = true;
                if (setAngleRes.IsSuccess)
                {
                    // Item1 of the orientation result is kept in the summary as the angle re-read
                    // difference.
                    var angleReReadDiff = setAngleRes.Content.Item1;

                    SetAzimuthSummy summy = new SetAzimuthSummy();
                    summy.SetProperties(sdResult.AvgSdData);
                    summy.AngleReReadDiff = angleReReadDiff;
                    settingStation.SetAzimuthSummy = summy;

                    //更新测站保存参数
                    updateSetAzimuthSummy(summy, sdResult.AvgSdData);

                    return new CommonExecuteResult<SetAzimuthSummy>(summy);
                }
                //定向失败提示
                return new CommonExecuteResult<SetAzimuthSummy>(setAngleRes);
            }
            else
            {
                // Without a backsight measurement only the re-read difference is recorded; no
                // vertical recompute or comparison coordinate is made.
                var setAngleParmeter = GetSetAngleParmeter();
                setAngleParmeter.TargetAzimuth = FormatHelper.ParseAngleToDegree(settingStation.BACKSIGNT_ANGLE);
                var setAngleRes = await SelectCss.SetAngleAsync(setAngleParmeter);

                EnableOpera = true;
                if (setAngleRes.IsSuccess)
                {
                    var angleReReadDiff = setAngleRes.Content.Item1;

                    SetAzimuthSummy summy = new SetAzimuthSummy();
                    summy.AngleReReadDiff = angleReReadDiff;
                    settingStation.SetAzimuthSummy = summy;

                   
                    return new CommonExecuteResult<SetAzimuthSummy>(summy);
                }
                //定向失败提示
                return new CommonExecuteResult<SetAzimuthSummy>(setAngleRes);
            }

        }

        /// <summary>
        /// Builds the single-face measurement settings on top of the base SetGetSdParmeter
        /// defaults. On an ignorable error the user is asked whether to continue, and without an
        /// AsynMsgAskEvent handler the callback answers false. The per-reading callback is empty;
        /// only the averaged result is used afterwards.
        /// </summary>
        private GetSdParmeter<SigleFaceSdResult> GetSimpleSetStParmeter()
        {
            
            var sdParmeter=new GetSdParmeter<SigleFaceSdResult>(false);

            SetGetSdParmeter(sdParmeter);

            sdParmeter.IsContinueWhileIgnorableErrorCallBack = async (css, er) =>
            {
                if (AsynMsgAskEvent != null)
                {
                    return
                        await AsynMsgAskEvent(FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat",er.ToFullExplainString()) +" "+ FormatHelper.GetWord("IsContinueQus"));
                }
                return false;
            };

            sdParmeter.NotIgnorableErrorCallBack = NotIgnorableErrorCallBack;
            sdParmeter.GetSdDataCallBack = (css, sdResult) =>
            {


            };

            return sdParmeter;
        }

        /// <summary>
        /// Azimuth-setting settings with the re-read tolerance taken from HVarReadingDiff. On
        /// failure the callback re-enables operations, masks the signal, broadcasts the error log
        /// for the code and raises OnSetAzimuthFail. Ignorable errors are put to the user the same
        /// way as during measurement.
        /// </summary>
        private SetAngleParmeter GetSetAngleParmeter()
        {
            SetAngleParmeter setAngleParmeter = new SetAngleParmeter();
            setAngleParmeter.ReReadAngleDiff = HVarReadingDiff;
            setAngleParmeter.SetAngleFailCallBack=(css,errorCode)=>
            {

                EnableOpera = true;
                css.MaskSignal();

                var log= setAngleParmeter.GetErrorLog(errorCode);
                risMsgBroadCast(log);

                OnSetAzimuthFail?.Invoke(log);
            };
            setAngleParmeter.IsContinueWhileIgnorableErrorCallBack = async (css, er) =>
            {
                if (AsynMsgAskEvent != null)
                {
                    return
                        await AsynMsgAskEvent(FormatHelper.GetFormatString("AbormalHappendWhileGetAngleFormat",er.ToFullExplainString())  + " " + FormatHelper.GetWord("IsContinueQus")) ;
                }
                return false;
            };
            return setAngleParmeter;
        }

        /// <summary>
        /// Same question as the measurement callback, as a method with the callback's signature;
        /// answers false without a handler.
        /// </summary>
        async Task<bool> AskIsContinueWhileMeasureError(TSComunicationManager css,ExecuteResult er)
        {
            if (AsynMsgAskEvent!=null)
            {
               return 
                    await AsynMsgAskEvent(FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat",er.ToFullExplainString())  + " " + FormatHelper.GetWord("IsContinueQus")) ;
            }
            return false;
        }


        /// <summary>
        /// Recomputes one vertical value of the station from the backsight's averaged SD and
        /// vertical angle. It recomputes the station height when the station is a vertical control
        /// point or Z updating is off, and the station Z otherwise. Old and new values go into the
        /// summary. Only after a successful save is the UI notified and the station reselected
        /// through the dispatcher.
        /// </summary>
        private void ReCalStVerticalDirection(SDdata HVSD, StudyPoint matchSp, SetAzimuthSummy summy)
        {
            double temp;
            if (settingStation.IsVerControlPoint || !IsUpdateStZ)
            {
                summy.IsStationHeightUpdated = true;
                summy.StationHeightOldValue = settingStation.STATION_HIGHT;
                summy.StationHeightNewValue =
                   settingStation.STATION_HIGHT = temp = GetStHeight(HVSD, matchSp, settingStation);
            }
            else
            {
                //重新设置测站Z值
                
                summy.IsStationZUpdated = true;
                summy.StationZOldValue = settingStation.Z;
                summy.StationZNewValue =
                    settingStation.Z = temp = GetStZ(HVSD, matchSp, settingStation);
            }
            //更新测站保存参数
            settingStation.SetAzimuthSummy = summy;
            if (StudyPointProvider.UpdateSt(CurrentProject, settingStation).IsSuccess)
            {
                AppDispatcher(() =>
                {
                    settingStation.RisPropertyChanged();
                    // Ignored when settingStation is still selected, since the setter skips the
                    // same reference; it only takes effect if the selection changed meanwhile.
                    SelectStation = settingStation;
                });
            }
        }

        /// <summary>
        /// Completes the summary after a successful backsight orientation. The backsight is looked
        /// up by BackSightId, and only when the station has a backsight name; without one the
        /// summary keeps only the measurement data. With one, the vertical recompute runs if
        /// enabled. Then the backsight position is computed from the station, the target height,
        /// the measured SD, the stored azimuth and the vertical angle from GetLeftVar, and stored
        /// as BsCompareCood.
        /// </summary>
        private void updateSetAzimuthSummy(SetAzimuthSummy summy,AvgSdData sdResult)
        {
                EnableOpera = true;

                var bsPoint = string.IsNullOrEmpty(settingStation.BACKSIGNT_NAME) ? null:
                 AllPointNames.Find(p => p.ID == settingStation.BackSightId);

                if (bsPoint == null)
                {
                    return ;
                }
                summy.BackSight = bsPoint;

                summy.IsReCalStVerticalDirection = IsReCalStVerticalDirection;
                if (IsReCalStVerticalDirection)
                {
                    ReCalStVerticalDirection(sdResult, bsPoint, summy);
                }

                //更新测站保存参数
                settingStation.SetAzimuthSummy = summy;


                Coordinate backSightCoord = new Coordinate();

                //设置测站数据结构参数

                AngCoordCaculater.CulCoordinate(backSightCoord,bsPoint.TargetHeight , sdResult.SD,
                    FormatHelper.ParseAngleToDegree(settingStation.BACKSIGNT_ANGLE),
                    AngCoordCaculater.GetLeftVar(sdResult.Var),
                    settingStation);
                summy.BsCompareCood = backSightCoord;
        }

        /// <summary>
        /// Saves the form into the selected station of the current project.
        /// </summary>
        public CommonExecuteResult UpdataSt()
        {
            CommonExecuteResult res = UpdataSt(CurrentProject,SelectStation);

            return res;
        }

        /// <summary>
        /// The form name must not belong to any other point in the project; points are compared by
        /// ID, so the station may keep its own name. The method ends with a change notification and
        /// a refresh of the recompute enablement.
        /// </summary>
        public CommonExecuteResult UpdataSt(TMOSProject project,StudyPoint station)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (station == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectSt"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            //检查该站名是否与所有测站名字的重复性
            var spList = StudyPointProvider.ProvideStudyPoints(project,false);
            if (spList.Exists(p => p.POINT_NAME == StName && p.ID != station.ID))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("CannotUseTheName"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Read before SetStationParam overwrites the name, so a rename is also passed on
            // through UpdateStName.
            var preName = station.POINT_NAME;
            //设置测站参数
            res = SetStationParam(station);
            if (!res.IsSuccess)
            {
                return res;
            }
            StudyPointProvider.UpdateSt(project,station);

            if (preName!=station.POINT_NAME)
            {
                StudyPointProvider.UpdateStName(project,station.ID,station.POINT_NAME);
            }


            station.RisPropertyChanged();

            IsReCalStVerticalDirectionEnable();
            return res;
        }

        /// <summary>
        /// Copies every form field into the station and marks it as a station. The instrument comes
        /// from SelectInstrument and is then overridden by SelectCss when a connection is bound, so
        /// the connected instrument wins. It fails only when BsAngle is empty.
        /// </summary>
        protected CommonExecuteResult SetStationParam(StudyPoint st)
        {
            CommonExecuteResult res = new CommonExecuteResult();

            if (string.IsNullOrEmpty(BsAngle))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("AngleFormatMustBeCorrect"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            st.POINT_NAME = StName;
            st.N = StN;
            st.E = StE;
            st.Z = StZ;
            st.STATION_HIGHT = StH;

            //设置后视信息
            SetStBacksightProperties(st);

            st.REMARK = Remark;
            if (SelectInstrument!=null)
            {
                st.Instrument_Name=SelectInstrument.Name;
                 st.InstrumentID = SelectInstrument.ID;
            }

            if (SelectCss!=null)
            {
                st.Instrument_Name=SelectCss.Instrument.Name;
                 st.InstrumentID = (SelectCss.Instrument as Instrument).ID;
            }
            st.IsStation = true;
            st.IsControlPoint = IsControlPoint;
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 选择了已有角度，无后视点
        /// 选择指定后视点，角度检查正确
        /// 选择指定后视点空角度
        /// 选择已有后视点，角度格式错误
        /// </summary>
        /// <param name="st"></param>
        private void SetStBacksightProperties(StudyPoint st)
        {
            //以某后视点为定向点
            if (SelectBsPoint!=null&&SelectBsPoint.ID!=-1 && AllPointNames.Contains(SelectBsPoint))
            {
                // A backsight is used only when it is selected, saved (ID not -1) and contained in
                // AllPointNames.
                st.BACKSIGNT_NAME = SelectBsPoint.POINT_NAME;
                st.BackSightId = SelectBsPoint.ID;

                //计算后视参考角度
                var angle = AngCoordCaculater.GetAzimuth(st.N, st.E,
                     SelectBsPoint.N, SelectBsPoint.E,OutPutFormat.Degree);

                //以已有角度为定向角
                if (StringHelper.IsAngleStringCorrect(BsAngle))
                {
                    // A valid typed angle is kept. If it differs from the computed azimuth by more
                    // than 2 arcseconds, the station counts as oriented by set azimuth, otherwise
                    // by known backsight. Example: computed 45.0000° and a typed angle parsing to
                    // 45.0010° give 0.001 × 3600 = 3.6″, so SetAzimuth.
                    st.BACKSIGNT_ANGLE = BsAngle;
                    //设置测站定向方法    
                    double angleDif = Math.Abs(angle-FormatHelper.ParseAngleToDegree(BsAngle)) * 3600;
                    //误差大于2″，就认为是号上设置的
                    if (angleDif>2)
                    {
                        st.DirMethod = DirMethod.SetAzimuth;
                    }
                    else
                    {
                        st.DirMethod = DirMethod.KnownBs;
                    }           
                }
                else //以参考角度为定向角
                {
                    // An invalid typed angle is replaced by the computed azimuth, formatted as an
                    // angle string.
                    st.BACKSIGNT_ANGLE = FormatHelper.DegreeAngToStringAng(angle);
                    st.DirMethod = DirMethod.KnownBs;
                }
            }
            else //不以某后视点为定向点
            {
                if (StringHelper.IsAngleStringCorrect(BsAngle))
                {
                    st.BACKSIGNT_ANGLE = BsAngle;
                }
                else
                {
                    // Without a backsight an invalid angle falls back to "0.0000", and the name
                    // and ID are cleared so no earlier backsight stays attached.
                    st.BACKSIGNT_ANGLE = "0.0000";     
                }
                st.BACKSIGNT_NAME = string.Empty;
                st.BackSightId = -1;
                st.DirMethod = DirMethod.SetAzimuth;
            }
        }


        /// <summary>
        /// Creates a station from the form. A name already used by a station is rejected. A name
        /// used by a plain point turns that point into the station, updated in place, instead of
        /// adding a duplicate; a brand-new point is also added to AllPointNames. The station is
        /// then selected and registered with the multi-station tasks.
        /// </summary>
        public CommonExecuteResult<StudyPoint> Add()
        {
            if (CurrentProject==null)
            {
                return new CommonExecuteResult<StudyPoint>(new Exception(FormatHelper.GetWord("UnselectedProject")));
            }
            CommonExecuteResult<StudyPoint> res = new CommonExecuteResult<StudyPoint>();
            if (SelectInstrument==null)
            {
                res.InnerException=new Exception(FormatHelper.GetWord("NeedSelectTs"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (string.IsNullOrEmpty(StName))
            {
                res.InnerException=new Exception(FormatHelper.GetWord("StationNameCannotBeNull"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (AlveTix.ExObservableCollection.Exists(StationList,p1=>p1.POINT_NAME==StName))
            {
                res.InnerException=new Exception(FormatHelper.GetWord("TheNameAlReadyExisted"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // Looked up by name in AllPointNames; a hit means an existing point becomes the
            // station.
            var target = AlveTix.ExObservableCollection.Find(AllPointNames, s => s.POINT_NAME == StName);
            bool updateStudyPoint = target != null;
            if (!updateStudyPoint)
            {
                target = new StudyPoint();
            }
            var setParamRes = SetStationParam(target);
            if (!setParamRes.IsSuccess)
            {
                return res.SetInnerExecption(setParamRes.InnerException);
            }


            if (updateStudyPoint)
            {
                StudyPointProvider.UpdateSt(CurrentProject,target);
            }
            else
            {
            StudyPointProvider.AddNewSt(CurrentProject, target);
            AllPointNames.Add(target);
            }
            StationList.Add(target);
            SelectStation = target;

            AddTaskIntrumentForUnionTask(target);

            return res.SetContent(target);
        }

        /// <summary>
        /// For each task of type MultiStFxdMs, rows whose station is no longer in StationList are
        /// deleted, then a row for newSt is added if the task lacks one, with the instrument name
        /// as TeamName. A task whose rows cannot be listed is skipped; a failed task listing ends
        /// the method.
        /// </summary>
        private void AddTaskIntrumentForUnionTask(StudyPoint newSt)
        {
            TMOSTaskBLL tmosTaskBll=new TMOSTaskBLL(CurrentProject.DBName);
            TaskInstrumentBLL taskInstrumentBll = new TaskInstrumentBLL(CurrentProject.DBName);

            List<TMOSTask> tasks;
            var success = tmosTaskBll.ListAll(out tasks);
            if (!success) return;
            foreach (var task in tasks)
            {
                if (task.TaskType!= TaskType.MultiStFxdMs)
                {
                    continue;
                }

                List<TaskInstrument> existInstruments;
                success=taskInstrumentBll.List(t => t.TaskId==task.ID, out existInstruments);
                if (!success)
                {
                    continue;
                }

                //去除已经不存在的测站
                for (int i = 0; i < existInstruments.Count;)
                {
                    // The index only advances when the row stays, since Remove shifts the next row
                    // into the current position.
                    var st = existInstruments[i];
                    var stationExist = AlveTix.ExObservableCollection.Exists(StationList, t => t.ID == st.StationId);
                    if (!stationExist)
                    {
                        taskInstrumentBll.Delete(t => t.ID==st.ID);
                        existInstruments.Remove(st);
                    }
                    else i++;
                }

                //添加新的测站
                if (!existInstruments.Exists(s => s.StationId == newSt.ID))
                {
                    taskInstrumentBll.Add(new TaskInstrument
                    {
                        StationName = newSt.POINT_NAME,
                        StationId = newSt.ID,
                        TeamName = newSt.Instrument_Name,
                        TaskId = task.ID
                    });
                }
            }
        }

        /// <summary>
        /// Removes the selected station and clears the selection; with no selection it only clears
        /// it.
        /// </summary>
        public void Delete()
        {
            Delete(CurrentProject,SelectStation);
            SelectStation = null;
        }

        /// <summary>
        /// Demotes a station back to a plain point. The flag is cleared first. When RemoveSt
        /// succeeds the point leaves StationList and is added to ControlPoints or StudyPoints by
        /// its control flag, and to CsPoints. It stays in AllPointNames.
        /// </summary>
        public void Delete(TMOSProject project,StudyPoint station)
        {
            if (station==null)
            {
                return ;
            }

            var target = station;
            target.IsStation = false;

            if (StudyPointProvider.RemoveSt(project, station,false))
            {
                StationList.Remove(station);
                if (target.IsControlPoint)
                {
                    ControlPoints.Add(target);
                }
                else
                {
                    StudyPoints.Add(target);
                }
                CsPoints.Add(target);
            }
        }

        /// <summary>
        /// Re-enables operations, masks the signal and stops measurement and motors; nothing
        /// happens without a connection.
        /// </summary>
        public void Stop()
        {
            if (SelectCss == null)
            {
                return;
            }

            EnableOpera = true;
            SelectCss.MaskSignal();
            SelectCss.StopMeasureAndMotor();
        }

        /// <summary>
        /// VD from the measured SD and vertical angle, then GetStationHeight with the backsight's Z
        /// and target height and the station Z held fixed, rounded to four decimals.
        /// </summary>
        private double GetStHeight(SDdata HVSD, StudyPoint matchSp, StudyPoint st)
        {
            double vd = AngCoordCaculater.GetVD(HVSD.SD, HVSD.Var);
            double stH = AngCoordCaculater.GetStationHeight(matchSp.Z, matchSp.TargetHeight,
                vd, st.Z);
            return Math.Round(stH,4);
        }

        /// <summary>
        /// Same as GetStHeight with the station height held fixed and the station Z solved instead,
        /// rounded to four decimals.
        /// </summary>
        private double GetStZ(SDdata HVSD, StudyPoint matchSp, StudyPoint st)
        {
            double vd = AngCoordCaculater.GetVD(HVSD.SD, HVSD.Var);
            double stZ = AngCoordCaculater.GetStationZ(matchSp.Z, matchSp.TargetHeight,
                vd, st.STATION_HIGHT);
            return Math.Round(stZ,4);
        }

        /// <summary>
        /// Measurement messages go to the same broadcast as all other messages.
        /// </summary>
        protected override void ShowMeasureMsg(string msg)
        {
            risMsgBroadCast(msg);
        }

        /// <summary>
        /// Searches a fresh provider list for the point whose ID equals the target's StationId;
        /// success means it was found. The target must be a StudyPoint.
        /// </summary>
        protected  override CommonExecuteResult<ICoordinate> GetReferSt(BaseCsPoint target)
        {
            var st = StudyPointProvider.ProvideStudyPoints(CurrentProject,false).FirstOrDefault(t => t.ID == ((target as StudyPoint).StationId));

            return new CommonExecuteResult<ICoordinate>
            {
                Content =st,
                IsSuccess = st!= null
        };
        }

        /// <summary>
        /// Returns the target's learned observation with the angles parsed to degrees; only a
        /// learned SD above 0 counts as history, so an unmeasured point reports failure. The target
        /// must be a StudyPoint.
        /// </summary>
        protected override CommonExecuteResult<SDdata> GetTargetHistoryData(BaseCsPoint target)
        {
            var sp = target as StudyPoint;
            var res=new CommonExecuteResult<SDdata>
            {
                Content = new SDdata
                {
                    Har = FormatHelper.ParseAngleToDegree(sp.orglHar),
                    Var = FormatHelper.ParseAngleToDegree(sp.orglVar),
                    SD = sp.orglSd
                },
                IsSuccess = sp.orglSd>0
            };
            return res;
        }

        /// <summary>
        /// Collections come from their initialisers; the providers are not set here and must be
        /// assigned before use.
        /// </summary>
        public StationBLL():base()
        {
            
        }
    }
}

/*
 * Loads a project's study points, user-designed points and designed measurement paths for one
 * task, lets a map view add or remove design points and paths, and runs a simulated network
 * adjustment with accuracy calculation switched on. Assigning Task does all the loading from the
 * project database, so Project must already be set, as the constructor ensures. Stations and their
 * team members form the existing station-to-point paths. Design paths join any two points by
 * object reference and are stored with ids telling which list each end came from. CulErrorEllipse
 * turns everything into name-based paths, simulates observations from the coordinates, and passes
 * them with the task's constraints and corrections to a direction-network adjustor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.OtherModel;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using QuariLor;
using System.Collections.Concurrent;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustDataSimulator;

namespace TMOS_BLL.DataBrowseBLL {
    /// <summary>
    /// 计算误差椭圆的　业务逻辑层
    /// </summary>
    public class ErrorEllipseBLL : MsgBroadcaster
    {
        private DesignStudyPointBLL dspbll;
        private DesignMeasurePathBLL measurePathBLL;
        public List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();
        public List<DesignStudyPoint> DesignSps { get; } = new List<DesignStudyPoint>();
        public ICoordinate SelectPoint1 { get; set; } = null;
        public ICoordinate SelectPoint2 { get; set; } = null;
        public List<DesignMeasurePath> DesignMeasurePaths { get; } = new List<DesignMeasurePath>();
        /// <summary>
        /// Maps each station study point to the study points of its team, filled by AddStPoint;
        /// AddPath uses it to reject a path that already exists as a station-to-member pair.
        /// </summary>
        public Dictionary<StudyPoint, List<StudyPoint>> StPoints { get; } = new Dictionary<StudyPoint, List<StudyPoint>>();

        private List<TMOSAppendConstrain> constrains = new List<TMOSAppendConstrain>();
        private List<HdVdHarCorrection> corrections = new List<HdVdHarCorrection>();

        public double SdError { get; set; } = 1;
        public double AngleError { get; set; } = 1;

        /// <summary>
        /// When true, CulErrorEllipse adds design points and design paths to the simulated network;
        /// otherwise only stations and their team members are used.
        /// </summary>
        public bool UseDesignPoint { get; set; } = true;
        /// <summary>
        /// Station-to-member paths by point name, built alongside StPoints and copied as the base
        /// path list in CulErrorEllipse.
        /// </summary>
        private List<MyMeasurePath> measurePaths { get; } = new List<MyMeasurePath>();
        /// <summary>
        /// Name for the next design point; the Task setter and AddDesignStudyPoint replace it with
        /// a result of StringHelper.SetNameIncreaseAndNotRepeat over all current study and design
        /// point names.
        /// </summary>
        public string POINT_NAME { get; set; } = "dSp1";
        public ErrorEllipseBLL(TMOSProject project, TMOSTask task)
        {
            // Project is assigned before Task because the Task setter reads Project.DBName.
            Project = project;
            Task = task;
        }

        public TMOSProject Project { get; private set; }
        private TMOSTask task;
        public TMOSTask Task {
            get { return task; }
            set {
                task = value;
                { StudyPointBLL spbll = new StudyPointBLL(Project.DBName);
                    List<StudyPoint> sp;
                    // If the study points cannot be listed, the setter returns here, so design
                    // points, paths, stations, constraints and corrections are not loaded and
                    // dspbll and measurePathBLL stay unset.
                    if (!spbll.ListAll(out sp))
                        return;
                    StudyPoints.AddRange(sp);
                    dspbll = new DesignStudyPointBLL(Project.DBName);
                    List<DesignStudyPoint> desd;
                    if (dspbll.ListAll(out desd))
                    {
                        foreach (var dd in desd)
                        {
                            if (StudyPoints.Exists(s=>s.POINT_NAME==dd.POINT_NAME))
                            {
                                // A design point whose name equals a study point name is renamed
                                // against the union of study and design names and written back,
                                // which keeps names unique across both lists for the name matching
                                // in CulErrorEllipse.
                                dd.POINT_NAME = StringHelper.SetNameIncreaseAndNotRepeat(dd.POINT_NAME, StudyPoints.Select(s => s.POINT_NAME).Concat(desd.Select(s => s.POINT_NAME)).ToList());
                                dspbll.Update(dd);
                            }
                        }
                        DesignSps.AddRange(desd);
                    }

                    measurePathBLL = new DesignMeasurePathBLL(Project.DBName);
                    List<DesignMeasurePath> mPs;
                    if (measurePathBLL.ListAll(out mPs))
                    {
                        foreach (var mP in mPs)
                        {
                            ICoordinate sp1 = null;
                            ICoordinate sp2 = null;
                            // An id of -1 marks an end that is not a study point; that end is
                            // looked up among design points by its design id instead, mirroring
                            // how AddPath stores the ids.
                            if (mP.SpId1 != -1)
                            { sp1 = StudyPoints.Find(s => s.ID == mP.SpId1); }
                            else
                            { sp1 = DesignSps.Find(s => s.ID == mP.DesignSpId1); }
                            if (mP.SpId2 != -1)
                            { sp2 = StudyPoints.Find(s => s.ID == mP.SpId2); }
                            else
                            { sp2 = DesignSps.Find(s => s.ID == mP.DesignSpId2); }
                            // Paths whose ends cannot be resolved, or resolve to the same object,
                            // are left out of DesignMeasurePaths but remain in the database.
                            if (sp1 != null && sp2 != null && sp1 != sp2)
                            {
                                mP.Point1 = sp1;
                                mP.Point2 =sp2;
                                DesignMeasurePaths.Add(mP);
                            }
                        }
                    }

                    // Single-station tasks use the task's own station and team; multi-station tasks add
                    // one station per instrument.
                    if (task.TaskType == TaskType.Traverse || task.TaskType == TaskType.SingleStFxdMs)
                    {
                        AddStPoint(task.StationId, task.DefaultTeam);
                    }
                    else if (task.TaskType == TaskType.MultiStFxdMs)
                    {
                        TaskInstrumentBLL tibll = new TaskInstrumentBLL(Project.DBName);
                        List<TaskInstrument> tis;
                        if (tibll.List(s => s.TaskId == value.ID, out tis))
                        {
                            foreach (var ti in tis)
                            {   AddStPoint(ti.StationId, ti.TeamName);   }
                        }
                    }

                    var allNames = StudyPoints.Select(s => s.POINT_NAME).ToList();
                    allNames.AddRange(DesignSps.Select(s => s.POINT_NAME));
                    // Picks the starting name for new design points so that it does not clash with
                    // any loaded point.
                    POINT_NAME = StringHelper.SetNameIncreaseAndNotRepeat(POINT_NAME, allNames);


                    var constBll = new TMOSAppendConstrainBLL(Project.DBName);
                    var taskid = value.ID;
                    // Constraints and corrections are always loaded here; CulErrorEllipse decides
                    // from the task flags whether to pass them on.
                    if (constBll.List(s => s.TaskId == taskid, out List<TMOSAppendConstrain> consts))
                    {
                        constrains.AddRange(consts);
                    }

                    HdVdHarCorrectionBLL corBll = new HdVdHarCorrectionBLL(Project.DBName);
                    if (corBll.List(s => s.TaskId == taskid, out List<HdVdHarCorrection> corrs))
                    {
                        corrections.AddRange(corrs);
                    }
                }
            }
        }
        /// <summary>
        /// Returns without change when the station id is not among the study points. Otherwise it
        /// ensures a key in StPoints, then for each team member found among the study points
        /// appends it to the station's list and adds a station-to-member name path. Members whose
        /// point id is not found are skipped.
        /// </summary>
        private void AddStPoint(long stId, string teamName)
        {
            var st = StudyPoints.Find(s => s.ID == stId);
            if (st != null)
            {
                if (!StPoints.ContainsKey(st))
                    StPoints.Add(st, new List<StudyPoint>());
            }
            else
                return;
            PointMemberBLL pmbll = new PointMemberBLL(Project.DBName);
            List<PointMember> pms;
            if (pmbll.List(s => s.TEAM_NAME == teamName, out pms))
            {
                foreach (var pm in pms)
                {
                    var sp = StudyPoints.Find(s => s.ID == pm.PointId);
                    if (sp != null)
                    {
                        StPoints[st].Add(sp);
                        measurePaths.Add(new MyMeasurePath { Point1 = st.POINT_NAME, Point2 = sp.POINT_NAME });
                    }
                }
            }
        }

        public TotalAdjResultPackage CulErrorEllipse()
        {
            // Works on copies so the additions below never alter measurePaths or StudyPoints.
            var mPaths = new List<MyMeasurePath>(measurePaths);
            var allStuPs = new List<StudyPoint>(StudyPoints);
            if (UseDesignPoint)
            {
                // Design points become StudyPoint objects with ID 10000 plus the design id (design
                // id 7 becomes 10007), copying name, flags, heights, coordinates and the D values.
                allStuPs.AddRange(DesignSps.Select(s=> {
                                                            StudyPoint sp = new StudyPoint
                                                            {
                                                                ID=10000+ s.ID,
                                                            };
                                                            sp.POINT_NAME = s.POINT_NAME;
                                                            sp.IsControlPoint = s.IsControlPoint;
                                                            sp.IsStation = s.IsStation;
                                                            sp.TargetHeight = s.TargetHeight;
                                                            sp.STATION_HIGHT = s.STATION_HIGHT;
                                                            sp.N = s.N;
                                                            sp.E = s.E;
                                                            sp.Z = s.Z;
                                                            sp.Dee = s.Dee;
                                                            sp.Dnn = s.Dnn;
                                                            sp.Dzz = s.Dzz;
                                                            sp.Dne = s.Dne;
                                                            sp.Dnz = s.Dnz;
                                                            sp.Dez = s.Dez;
                                                            return sp;
                                                        }));
                // Design paths are reduced to the names of their ends, so they match the converted
                // points by POINT_NAME.
                mPaths.AddRange(DesignMeasurePaths.Select(s => {
                    var mp = new MyMeasurePath();
                    mp.Point1 =(s.Point1 as BaseCsPoint).POINT_NAME;
                    mp.Point2 = (s.Point2 as BaseCsPoint).POINT_NAME;
                    return mp;
                }));
            }
            // Observations are simulated from the point coordinates along every path, with an
            // empty displacement list.
            var datas=TMOSDataSimulator.GetSimulatorDatas(mPaths, allStuPs,new List<PointDisplace>());
            CalParam calParam = new CalParam
            {
                UseIteration = true,
                CalAdjustAcc = true,
                ReCalStudyPoint = false,
                UseZeroAngle = false,
                NezCombAdj = true
            };
            DirectionNetAdjustor dirNA = new DirectionNetAdjustor(calParam);
            AdjustInput runParam = new AdjustInput(calParam) {
                ExtralArgs = TaskExtend.GetAdjustorArgs(Task, Project.DBName) ,
            };
            runParam.UnAdjustCycData.AddRange(datas.ApproximateDatas);
            runParam.StInfos.AddRange(datas.StInfos);
            runParam.Csps.AddRange(datas.UsefulCsps);

            // Constraints and corrections loaded in the Task setter are used only when the task
            // enables them.
            if (task.IsUseAppendConstrain)
            {
                runParam.AppendConstrains.AddRange(constrains);
            }
            if (task.IsAdjObsdataAppCorrValue)
            {
                runParam.HdVdHarCorrections.AddRange(corrections);
            }
            return dirNA.CalOneCycDatas(runParam);
        }

        public bool IsControlPoint { get; set; }
        /// <summary>
        /// Creates a design point at a map position, using map X as E, map Y as N, and the current
        /// POINT_NAME and IsControlPoint. It returns false with a broadcast message when the name
        /// is already taken, or when the database add fails. On success the point joins DesignSps
        /// and POINT_NAME advances for the next point.
        /// </summary>
        public bool AddDesignStudyPoint(double mapX, double mapY)
        {
            if (DesignSps.Exists(s => s.POINT_NAME == POINT_NAME) || StudyPoints.Exists(s=>s.POINT_NAME==POINT_NAME))
            {
                risMsgBroadCast(FormatHelper.GetWord("PointNameExists"));
                return false;
            }
            DesignStudyPoint ds =new DesignStudyPoint
            {
                E = mapX,
                N = mapY,
                POINT_NAME =POINT_NAME,
                IsControlPoint=this.IsControlPoint,
            };
            if (dspbll.Add(ds))
            {
                DesignSps.Add(ds);
                POINT_NAME = SetSpNameIncreaseAndNotRepeat(POINT_NAME);
                return true;
            }
            else
                return false;
        }

        private string SetSpNameIncreaseAndNotRepeat(string pn) {
            var allNames = StudyPoints.Select(s => s.POINT_NAME).ToList();
            allNames.AddRange(DesignSps.Select(s=>s.POINT_NAME));
            return StringHelper.SetNameIncreaseAndNotRepeat(pn, allNames);
        }

        /// <summary>
        /// The database delete comes first. Only when it succeeds are the design paths that
        /// reference this point by object identity deleted from the database and the list, and the
        /// point removed. ToList copies the matches so DesignMeasurePaths can change inside the
        /// loop.
        /// </summary>
        public bool DeleteDesignStudyPoint(DesignStudyPoint designStudyPoint)
        {
            if (designStudyPoint == null)
                return false;
            if (dspbll.Delete(designStudyPoint))
            {
                var relaPahts = DesignMeasurePaths.Where(s => s.Point1 == designStudyPoint || s.Point2 == designStudyPoint).ToList();
                foreach (var item in relaPahts)
                {
                    measurePathBLL.Delete(item);
                    DesignMeasurePaths.Remove(item);
                }
                DesignSps.Remove(designStudyPoint);
                return true;
            }
            else
                return false;
        }
        
        /// <summary>
        /// Returns false when either selection is null, when the pair already is a
        /// station-to-team-member path, when an identical path in the same direction exists, or
        /// when the database add fails; the reversed pair counts as a different path.
        /// </summary>
        public bool AddPath()
        {
            if (SelectPoint1 == null || SelectPoint2 == null)
                return false;
            foreach (var sp in StPoints)
            {
                if (sp.Key == SelectPoint1 && sp.Value.Contains(SelectPoint2))//为了不让主页面的路线加入
                {
                    return false;
                }
            }
            foreach (var path in DesignMeasurePaths)
            {
                if (path.Point1 == SelectPoint1 && path.Point2 == SelectPoint2)
                    return false;
            }
            // Each end stores its id in the field for its own kind and -1 in the other, which is
            // how the Task setter resolves the ends on reload.
            DesignMeasurePath path1 = new DesignMeasurePath()
            {
                Point1 = SelectPoint1,
                Point2 = SelectPoint2,
                SpId1 = SelectPoint1 is StudyPoint ? (SelectPoint1 as StudyPoint).ID : -1,
                SpId2 = SelectPoint2 is StudyPoint ? (SelectPoint2 as StudyPoint).ID : -1,
                DesignSpId1 = SelectPoint1 is DesignStudyPoint ? (SelectPoint1 as DesignStudyPoint).ID : -1,
                DesignSpId2 = SelectPoint2 is DesignStudyPoint ? (SelectPoint2 as DesignStudyPoint).ID : -1,
            };
            if (measurePathBLL.Add(path1))
            {
                DesignMeasurePaths.Add(path1);
                return true;
            }
            else
                return false;
        }

        public bool DeleteDesignPath(DesignMeasurePath path)
        {
            if (path == null)
                return false;
            if (measurePathBLL.Delete(path))
            {
                DesignMeasurePaths.Remove(path);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the study or design point closest to the coordinate by plane N/E distance, or
        /// null if none lies strictly within matchRange. A design point replaces the best only when
        /// strictly closer, so ties go to the study point. Example: dN 3 and dE 4 give 5, chosen
        /// only if matchRange exceeds 5 and nothing closer exists.
        /// </summary>
        public ICoordinate GetNearestPoint(ICoordinate coordinate,double matchRange)
        {
            double dis = double.MaxValue;
            ICoordinate nearest = null;
            foreach (var sp in StudyPoints)
            {
                var dN = sp.N - coordinate.N;
                var dE = sp.E - coordinate.E;
                double d = Math.Sqrt(dN * dN + dE * dE);
                if (d < dis && d < matchRange)
                {
                    dis = d;
                    nearest = sp;
                }
            }
            foreach (var sp in DesignSps)
            {
                var dN = sp.N - coordinate.N;
                var dE = sp.E - coordinate.E;
                double d = Math.Sqrt(dN * dN + dE * dE);
                if (d < dis && d < matchRange)
                {
                    dis = d;
                    nearest = sp;
                }
            }
            return nearest;
        }
    }
}

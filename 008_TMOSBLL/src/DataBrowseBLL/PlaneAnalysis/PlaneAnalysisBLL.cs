/*
 * Fits planes to groups of survey points and derives, for each plane, signed point distances,
 * angles to the other planes and angles to a section line, then passes the planes to
 * ExcelOutPutPlaneResult for output. Setting SelectProj loads alarm levels, stations, study points
 * and sections from the project database. Setting Task then builds the per-database services,
 * selects the highest cycle and loads the task's point-to-section links, so the project must be
 * set first. Each public GetPointToPlaneDis method groups points into candidate planes of at least
 * three points and hands them to calNewPlanes. calNewPlanes fits the planes, computes their angles
 * and applies distance signs relative to the selected main-direction point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.SurfaceFitting;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.PlaneAnalysis
{
   /// <summary>
   /// Holds the loaded project data as shared state: the collections filled by SelectProj and the
   /// services created by Task are read by the analysis methods, so both setters must run before
   /// any analysis.
   /// </summary>
   public class PlaneAnalysisBLL:MsgBroadcaster
    {
        /// <summary>
        /// 所选项目
        /// </summary>
        private TMOSProject selectProj;
        /// <summary>
        /// 所选项目
        /// </summary>
        public TMOSProject SelectProj
        {
            get
            {
                return this.selectProj;
            }
            set
            {
                // The collections are cleared and then refilled with AddRange for the new project.
                this.selectProj = value;
                // Planes is not among the cleared collections, so planes from an earlier analysis
                // stay until the next GetPointToPlaneDis call.
                this.PlaneAlarmLevels.Clear();
                this.stationInfos.Clear();
                this.MainDirs.Clear();
                this.spList.Clear();
                this.Sections.Clear();
                // value is dereferenced through SelectProj.DBName, so the setter needs a non-null
                // project; every service below is bound to this project's database.
                this.spBLL = new StudyPointBLL(this.SelectProj.DBName);
                this.planeAlarmbll = new PlaneAlarmLevelBLL(this.SelectProj.DBName);
                List<PlaneAlarmLevel> alarms;
                if (this.planeAlarmbll.ListAll(out alarms))
                {
                    this.PlaneAlarmLevels.AddRange(alarms);
                }
                List<StudyPoint> stationInfos;
                // Only points flagged IsStation go to stationInfos and MainDirs, so main-direction
                // choices are limited to stations.
                if(this.spBLL.List(s=>s.IsStation==true,out stationInfos))
                {
                    this.stationInfos.AddRange(stationInfos);
                    this.MainDirs.AddRange(stationInfos);
                    if (this.stationInfos.Count>0)
                    {
                        // Assigning through the property runs SetDirPosOrNevSign; with no stations
                        // the previous SelectMainDir is kept.
                        this.SelectMainDir = this.stationInfos[0];
                    }
                }
                List<StudyPoint> spList;
                // spList receives every study point of the project, not just control points;
                // CalChDatas filters it by IsControlPoint and GetPointToPlaneDisByStudyPointMill
                // groups all of it by Mileage.
                if (this.spBLL.ListAll(out spList))
                {
                    this.spList.AddRange(spList);
                }
                // A local SectionBLL is used here; the sectionBLL field is only created in the
                // Task setter.
                SectionBLL sectionBLL = new SectionBLL(this.SelectProj.DBName);
                List<Section> sectionList;
                if (sectionBLL.ListAll(out sectionList))
                {
                    this.Sections.AddRange(sectionList);
                }

            }
        }

        /// <summary>
        /// 控制点点位
        /// </summary>
        private List<StudyPoint> spList { get; } = new List<StudyPoint>();

        /// <summary>
        /// 测站点位
        /// </summary>
        private List<StudyPoint> stationInfos = new List<StudyPoint>();
        /// <summary>
        /// 断面
        /// </summary>
        public ObservableRangeCollection<Section> Sections { get; } = new ObservableRangeCollection<Section>();

        /// <summary>
        /// 所选断面
        /// </summary>
        private Section selectSection;
        /// <summary>
        /// 所选断面
        /// </summary>
        public Section SelectSection
        {
            get
            {
                return this.selectSection;
            }
            set
            {
                this.selectSection = value;
            }
        }

        /// <summary>
        /// 控制平面距离值
        /// </summary>
        private double distanceToPlaneLimit = 3.0;
        /// <summary>
        /// 控制平面距离值
        /// </summary>
        public double DistanceToPlaneLimit
        {
            get { return this.distanceToPlaneLimit; }
            set
            {
                // Only the magnitude is stored, e.g. -2.5 becomes 2.5; AddPlaneAlarmLevel copies
                // this value into each new alarm level.
                this.distanceToPlaneLimit = Math.Abs(value);
            }
        }

        /// <summary>
        /// 点到平面预警分级
        /// </summary>
        public ObservableRangeCollection<PlaneAlarmLevel> PlaneAlarmLevels { get; } = new ObservableRangeCollection<PlaneAlarmLevel>();

        /// <summary>
        /// 计算任务
        /// </summary>
        private TMOSTask task;
        /// <summary>
        /// 计算任务
        /// </summary>
        public TMOSTask Task
        {
            get { return this.task; }
            set
            {
                this.task = value;
                // A null task is stored but builds nothing and raises no notification; without a
                // project the services stay unset, so SelectProj must be assigned before Task for
                // the analysis methods to work.
                if (value == null) return;
                if (this.SelectProj == null) return;
                // The cycle service is bound to the adjustor name taken from the task as well as
                // to the database.
                this.cycbll = new CycBLL(value.GetAdjustorName(), this.SelectProj.DBName);
                this.sectionBLL = new SectionBLL(this.SelectProj.DBName);
                this.point_SectionBLL = new PointSectionBLL(this.SelectProj.DBName);
                this.cycinfoBLL = new CycInfoBLL(this.SelectProj.DBName);
                string DBName = this.SelectProj.DBName;
                this.chbll = new ChBLL(DBName);
                this.originalDataBLL = new OriginalDataBLL(DBName);
                int cyc;
              // Finds the highest CYC in the task's original data; TheMaxCYC then also moves
              // SelectCYC to it, so the latest cycle is analysed by default. If the lookup fails,
              // both keep their earlier values.
              if(this.originalDataBLL.Max(c=>c.CYC,c=>c.TaskId==task.ID,out cyc))
                {
                    this.TheMaxCYC = cyc;
                }
                List<PointSection> pSections;
              // Point-section links are cleared and reloaded on each task change.
              this.point_Sections.Clear();
              if(this.point_SectionBLL.List(t=>t.TaskId==value.ID,out pSections))
                {
                    this.point_Sections.AddRange(pSections);
                }
                // The notification is raised only after the services and links are ready.
                this.risPropertyChanged("Task");
            }
        }

        /// <summary>
        /// 原始数据操作
        /// </summary>
        private OriginalDataBLL originalDataBLL;

        /// <summary>
        /// 回合操作
        /// </summary>
        private CycBLL cycbll;
        /// <summary>
        /// 测回
        /// </summary>
        private ChBLL chbll;

        /// <summary>
        /// 断面
        /// </summary>
        private SectionBLL sectionBLL;
        /// <summary>
        /// 断面点连接
        /// </summary>
        private PointSectionBLL point_SectionBLL;
        /// <summary>
        /// 断面点连接
        /// </summary>
        private List<PointSection> point_Sections=new List<PointSection>();
        /// <summary>
        /// 点位
        /// </summary>
        private StudyPointBLL spBLL;
        /// <summary>
        /// 平面预警
        /// </summary>
        private PlaneAlarmLevelBLL planeAlarmbll;
        /// <summary>
        /// 点信息
        /// </summary>
        private CycInfoBLL cycinfoBLL;

        /// <summary>
        /// 平面集合
        /// </summary>
        public ObservableRangeCollection<QuariLor.SurfaceFitting.Plane> Planes { get; } = new ObservableRangeCollection<QuariLor.SurfaceFitting.Plane>();

        /// <summary>
        /// 主方向控制点
        /// </summary>
        public ObservableRangeCollection<StudyPoint> MainDirs { get; } = new ObservableRangeCollection<StudyPoint>();
        /// <summary>
        /// 选中控制点
        /// </summary>
        private StudyPoint selectMainDir;
        /// <summary>
        /// 选中控制点
        /// </summary>
        public StudyPoint SelectMainDir
        {
            get
            {
                return this.selectMainDir;
            }
            set
            {
                this.selectMainDir = value;
                if (value != null)
                {
                    // Reapplies distance signs to the current planes; the call returns at once
                    // when no planes exist, and assigning null leaves existing signs untouched.
                    this.SetDirPosOrNevSign();
                }
            }
        }

        /// <summary>
        /// 预警等级
        /// </summary>
        private PlaneAlarmLevel selectPlaneAlarmLevel;

        /// <summary>
        /// 预警等级
        /// </summary>
        public PlaneAlarmLevel SelectPlaneAlarmLevel
        {
            get
            {
                return this.selectPlaneAlarmLevel;
            }
            set
            {
                this.selectPlaneAlarmLevel = value;
                this.risPropertyChanged("SelectPlaneAlarmLevel");
            }
        }
        /// <summary>
        /// 选择回合
        /// </summary>
        private int selectCYC;
        /// <summary>
        /// 选择回合
        /// </summary>
        public int SelectCYC
        {
            get
            {
                return this.selectCYC;
            }
            set
            {
                this.selectCYC = value;
                this.risPropertyChanged("SelectCYC");
            }
        }
        /// <summary>
        /// 最大回合
        /// </summary>
        private int maxCyc;

        /// <summary>
        /// 最大回合数
        /// </summary>
        public int TheMaxCYC
        {
            get
            {
                return this.maxCyc;
            }
            set
            {
                this.maxCyc = value;
                // Assigning through SelectCYC rather than its field also raises that property's
                // change notification.
                this.SelectCYC = value;
            }
        }

        /// <summary>
        /// 通过分组解算数据—测回数据
        /// </summary>
        public bool GetPointToPlaneDisBySectionGroup_ChData()
        {
            // Returns false with no message when there is no task or a data read fails; only
            // missing links and missing round data are reported to the user.
            if (this.Task == null) return false;
            // Planes is cleared before the remaining checks, so a failed run leaves no planes from
            // the previous run.
            this.Planes.Clear();
            if (this.point_Sections.Count < 1)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("SectionMustBeSetFirst"));
                return false;
            }
            List<Ch> chShowDatas;
            // Only rows of the selected cycle are read; SelectCYC defaults to the task's highest
            // cycle through TheMaxCYC.
            if (!this.chbll.List(c => c.TaskId == this.task.ID && c.CYC == this.SelectCYC, out chShowDatas))
            {
                return false;
            }
            if (chShowDatas.Count < 1)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("RoundDataMustBeCalFirst"));
                return false;
            }
            List<CycInfo> stationDatas;
            // Station records of the same task and cycle give CalChDatas the station coordinates
            // and instrument heights.
            if (!this.cycinfoBLL.List(c => c.TaskId == this.task.ID && c.CYC == this.SelectCYC, out stationDatas))
            {
                return false;
            }
            List<StudyPoint> sps;
            if (!this.spBLL.ListAll(out sps))
            {
                return false;
            }
           // The averaged round observations are turned into coordinates first, so plane fitting
           // sees computed positions rather than stored cycle results.
           List<CulCyc> cycDatas= this.CalChDatas(chShowDatas, sps, stationDatas);

            // ToList<Cyc> views each CulCyc row as a Cyc, so the same grouping code serves both
            // the round and the cycle path.
            this.GetPlanesByCycDatas(cycDatas.ToList<Cyc>());

            return true;
        }

        /// <summary>
        /// Averages observations per station, orients each station on a backsight control point and
        /// writes the computed target coordinates into the returned rows.
        /// </summary>
        private List<CulCyc> CalChDatas(List<Ch> chs, List<StudyPoint> sps, List<CycInfo> sts)
        {
            // The rows are objects, so the coordinate updates made in the loop below are what the
            // caller receives through newList.
            List<CulCyc> newList = CycStatistics.GetAvgCYCbyStGroup(chs);

            var stGroups = from c in newList
                           group c by c.StationId;

            foreach (var oneStCycs in stGroups)
            {
                // The station record is matched by PointId against the group's StationId; if none
                // is found, stData stays as newly constructed and coordinates are computed from
                // it.
                CycInfo stInfo = sts.Find(p => p.PointId == oneStCycs.Key);
                BaseStData stData = new BaseStData();
                if (stInfo != null)
                {
                    stData.N = stInfo.N;
                    stData.E = stInfo.E;
                    stData.Z = stInfo.Z;
                    stData.STATION_HIGHT = stInfo.STATION_HIGHT;
                }
                // Rows are sorted by averaged zero-direction angle, so the backsight is the first
                // control point in that order.
                var order = from c in oneStCycs
                            orderby c.dAvgZeroAng
                            select c;
                var first = order.FirstOrDefault(s => this.spList.Exists(p => p.ID == s.PointId && p.IsControlPoint));
                var avgCoordZeroAzimMath = 0.0;
                // Without a control point the user is warned, with no station name if the station
                // record is missing, and the smallest-angle row is used instead; a group-by group
                // always has at least one row, so ElementAt(0) finds one.
                if (first == null)
                {
                    this.risMsgBroadCast(stInfo?.STATION_NAME + FormatHelper.GetWord("TheStationHaveNoBackSightControlPointTips"));
                    first = order.ElementAt(0);
                }
                // Orientation correction: a backsight with dAvgHar 120 and dAvgZeroAng 20 gives
                // 100, so a target read at 35 gets 135 before CastAzimuth.
                avgCoordZeroAzimMath = first.dAvgHar - first.dAvgZeroAng;
                foreach (var cycData in oneStCycs)
                {
                    // Coordinates are looked up by the row's PointId, as the backsight search above
                    // matches PointId against spList.
                    var sp = sps.Find(t => t.ID == cycData.PointId);
                    // Rows whose PointId matches no study point keep their own N, E, Z and
                    // IsControlPoint.
                    if (sp != null)
                    {
                        cycData.N = sp.N;
                        cycData.E = sp.E;
                        cycData.Z = sp.Z;
                        cycData.IsControlPoint = sp.IsControlPoint;
                    }
                    double retCoordMathTrueAz = cycData.dAvgZeroAng + avgCoordZeroAzimMath;
                    retCoordMathTrueAz = AngCoordCaculater.CastAzimuth(retCoordMathTrueAz);

                    // Coordinates are computed from the target height, the averaged slope
                    // distance, the oriented azimuth and the averaged vertical angle, relative to
                    // stData.
                    AngCoordCaculater.CulCoordinate(cycData, cycData.TargetHeight, cycData.dAvgSD, retCoordMathTrueAz, cycData.dAvgVar, stData);
                }
            }

            return newList;

        }

        /// <summary>
        /// 计算断面线对应各期数据的断面坐标--周期数据
        /// </summary>
        /// <returns></returns>
        public bool GetPointToPlaneDisBySectionGroup_CycData()
        {
            // Same flow as the round-data path, but it reads stored cycle results through cycbll,
            // so no coordinates are computed here.
            if (this.Task == null) return false ;
            //1.清空平面数据
            this.Planes.Clear();
            if (this.point_Sections.Count < 1)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("SectionMustBeSetFirst"));
                return false;
            }
            //2.读数据库
            List<Cyc> retList;
            if (!this.cycbll.List(t => t.TaskId == this.Task.ID && t.CYC == this.SelectCYC, out retList))
            {
                return false;
            }
            // An empty result means the cycle has not been computed and is reported to the user,
            // while a failed read returns silently.
            if (retList.Count < 1)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("PeroidDataMustBeCalFirst"));
                return false;
            }
            //4.通过分组算得新的平面数据
            this.GetPlanesByCycDatas(retList);
            return true;
        }

        /// <summary>
        /// 计算断面线对应各期数据的断面坐标
        /// </summary>
        /// <param name="cycs"></param>
        private void GetPlanesByCycDatas(List<Cyc> cycs)
        {
            //1.对平面数据进行分组                
            var groups = from t in this.point_Sections
                         group t by t.SectionName;

            // Each section name becomes one candidate plane whose points are the cycle rows
            // matched by POINT_NAME.
            List<QuariLor.SurfaceFitting.Plane> newPlanes = new List<QuariLor.SurfaceFitting.Plane>();

            foreach (var g in groups)
            {
                // Links without a section name are ignored.
                if (string.IsNullOrEmpty(g.Key)) continue;
                QuariLor.SurfaceFitting.Plane tPlane = new QuariLor.SurfaceFitting.Plane
                {
                    Name = g.Key
                };
                foreach (var sp in g)
                {
                    // Find takes the first row with that name; a linked point with no row in this
                    // cycle is skipped.
                    Cyc cycData = cycs.Find(p => p.POINT_NAME == sp.POINT_NAME);
                    if (cycData != null)
                    {
                        PlanePoint pp = new PlanePoint
                        {
                            PointData = cycData,
                        };
                        tPlane.PlanePoints.Add(pp);
                    }
                }
                // A plane needs at least three points to be fitted, so smaller groups are dropped;
                // e.g. a section with two matched points yields no plane.
                if (tPlane.PlanePoints.Count < 3) continue;
                newPlanes.Add(tPlane);
            }

            this.calNewPlanes(newPlanes);
        }

        /// <summary>
        /// Appends to Planes without clearing it, so each caller clears Planes beforehand.
        /// </summary>
        private void calNewPlanes(List<QuariLor.SurfaceFitting.Plane> tplanes)
        {
            //5.拟合平面计算平面参数
            foreach (var pl in tplanes)
            {
                // Planes whose fit fails are dropped and get no angles or distance signs.
                CommonExecuteResult fitResult = QuariLor.SurfaceFitting.Plane.CalPlane(pl);
                if (fitResult.IsSuccess)
                {
                    this.Planes.Add(pl);
                }
            }
            //6.计算平面间二面角
            CalInterAngles(this.Planes.ToList());

            /**计算当前断面与工程线夹角*/
            this.CalAngleBetweenSectionAndProjectLine();
            /**设置前后方向或左右方向符号*/
            this.SetDirPosOrNevSign();
        }
        /// <summary>
        /// 根据特征里程值分配平面值
        /// </summary>
        /// <returns></returns>
        public bool GetPointToPlaneDisByStudyPointMill()
        {
            // Unlike the section paths, this needs no task or cycle: it fits planes to the stored
            // coordinates of the project's study points grouped by Mileage, and it always returns
            // true.
            this.Planes.Clear();
            //1.根据特征设置值对平面数据进行分组            
            var groups = from c in this.spList
                         group c by c.Mileage;
            // Points with a null or empty Mileage form no plane.
            var removeNewEmpty = from c in groups
                                 where !string.IsNullOrEmpty(c.Key)
                                 select c;

            List<QuariLor.SurfaceFitting.Plane> newPlanes = new List<QuariLor.SurfaceFitting.Plane>();

            foreach (var g in removeNewEmpty)
            {
                var tPlane = new QuariLor.SurfaceFitting.Plane
                {
                    Name = g.Key,
                };
                foreach (var sp in g)
                {
                    PlanePoint pp = new PlanePoint
                    {
                        PointData = sp,
                    };
                    tPlane.PlanePoints.Add(pp);
                }
                // Applies the same three-point minimum as GetPlanesByCycDatas.
                if (tPlane.PlanePoints.Count < 3) continue;
                newPlanes.Add(tPlane);
            }

            this.calNewPlanes(newPlanes);

               return true;
        }
        /// <summary>
        /// 计算平面的夹角
        /// </summary>
        /// <param name="planes"></param>
        public static void CalInterAngles(List<QuariLor.SurfaceFitting.Plane> planes)
        {
            // Each unordered pair is computed once and stored on both planes; with 4 planes that
            // is 6 angle computations and 3 new InnerAngles entries per plane.
            for (int i = 0; i < planes.Count; i++)
            {
                for (int j = i + 1; j < planes.Count; j++)
                {
                    InnerAngle angle = new InnerAngle
                    {
                        AnotherPlane = planes[j],
                    };
                    // The points of both planes are passed to GetInnerAngle along with the two
                    // planes' parameters.
                    angle.Angle = VectorTool.GetInnerAngle(planes[i].Parmeter, planes[j].Parmeter, planes[i].PlanePoints.Select(c => c.PointData), planes[j].PlanePoints.Select(c => c.PointData));
                    planes[i].InnerAngles.Add(angle);
                    // The mirror entry reuses the same angle value and points back to planes[i].
                    planes[j].InnerAngles.Add(new InnerAngle
                    {
                        AnotherPlane = planes[i],
                        Angle = angle.Angle
                    });
                }
            }
        }

        /// <summary>
        /// 添加平面预警级别
        /// </summary>
        public void AddPlaneAlarmLevel(int R, int G, int B)
        {
            // The new level takes the current DistanceToPlaneLimit as its threshold along with the
            // colour.
            PlaneAlarmLevel alarm = new PlaneAlarmLevel()
            {
                Red = R, Green = G, Blue = B, DistanceToPlaneLimit = this.DistanceToPlaneLimit
            };
            //数据库增加数据
            if (this.planeAlarmbll.Add(alarm))
            {
                // The list changes only when the database insert succeeds, so the list and the
                // database stay in step.
                this.PlaneAlarmLevels.Add(alarm);
            }
        }

        /// <summary>
        /// 删除选定的预警级别
        /// </summary>
        public void DeleteSelectPlaneAlarmLevel()
        {
            if (this.SelectPlaneAlarmLevel == null) return;
            // The ID is copied to a local so the delete predicate does not read
            // SelectPlaneAlarmLevel.
            long id = this.SelectPlaneAlarmLevel.ID;
            if (this.planeAlarmbll.Delete(d => d.ID == id))
            {
                // The level is removed from the list only after the database delete reports
                // success.
                this.PlaneAlarmLevels.Remove(this.SelectPlaneAlarmLevel);
            }
        }


        /// <summary>
        /// 输出平面分析结果
        /// </summary>
        /// <param name="fileName"></param>
        public void OutputExcel(string fileName)
        {
            // Signs, section coordinates and angles are all recomputed just before writing, so the
            // export reflects the current main direction and selected section.
            this.SetDirPosOrNevSign();
            this.CoordinateDealWithSection();
            this.CalAngleBetweenSectionAndProjectLine();
            // Ground-angle folding runs last; repeating it gives the same result because a folded
            // angle no longer meets its own condition, e.g. 120 becomes 60 and then stays 60.
            this.SetAngleToGrond();

            // SelectSection is passed as it is and may be null.
            ExcelOutPutPlaneResult.Output(this.Planes.ToList<QuariLor.SurfaceFitting.Plane>(), fileName, this.SelectSection);
        }

        /// <summary>
        /// 设置点到平面的位置
        /// </summary>
        public void SetDirPosOrNevSign()
        {
            // Needs both a main-direction point and fitted planes; otherwise distances keep their
            // current signs.
            if (this.SelectMainDir == null) return;
            if (this.Planes.Count == 0) return;
            QuariLor.Coordinate mainCoord = new QuariLor.Coordinate()
            {
                N = this.selectMainDir.N,
                E = this.selectMainDir.E,
                Z = this.selectMainDir.Z,
            };

            for (int i = 0; i < this.Planes.Count; i++)
            {
                var t = this.Planes[i];
                foreach (var tPoint in t.PlanePoints)
                {
                    // These are the vectors from the point's plane projection to the
                    // main-direction point and to the point itself.
                    QuariLor.Coordinate dstCoord = mainCoord - tPoint.PlaneProjection;
                    QuariLor.Coordinate leftCoord = MathTool.ToCoordinate(tPoint.PointData) - tPoint.PlaneProjection;

                    // Only the sign is used: with the projection at N 2, the main point at N 10
                    // and the point at N 3, (8,0,0)·(1,0,0)=8 gives a positive Dis; a point at N 1
                    // gives -8 and a negative Dis. Zero counts as negative.
                    double cosVal = VectorTool.DotProduct(dstCoord, leftCoord);
                    //在两侧返回负值
                    if (cosVal > 0)
                    {
                        // Only the sign of Dis changes and its magnitude is kept, so repeated
                        // calls give the same result.
                        tPoint.Dis = Math.Abs(tPoint.Dis);
                    }
                    else
                    {
                        tPoint.Dis = -1 * Math.Abs(tPoint.Dis);
                    }
                }
                // Notifies once per plane, after all its points are updated.
                t.RisPropertyChanged();

            }
        }


        /// <summary>
        /// 计算ENZ指向断面YZ,XZ的占比
        /// </summary>
        public void CoordinateDealWithSection()
        {
            var section = this.SelectSection;
            // With no section selected, a default line from N 0, E 0 to N 1, E 0 is used.
            if (this.SelectSection == null)
            {
                section = new Section()
               {
                   BeginN = 0,
                   BeginE = 0,
                   EndN = 1,
                   EndE = 0
               };
            }
            foreach (var pl in this.Planes)
            {
                List<QuariLor.Coordinate> ptList = new List<QuariLor.Coordinate>();
                foreach (var pl1 in pl.PlanePoints)
                {
                    // A new coordinate is built, so PointData itself is not passed to the
                    // transform; the transformed value becomes SectionProjection.
                    QuariLor.Coordinate coordinate = new QuariLor.Coordinate
                    {
                        N = pl1.PointData.N,
                        E = pl1.PointData.E,
                        Z = pl1.PointData.Z,
                    };
                    AngCoordCaculater.CoordinateDealWithSection(coordinate, section);
                    pl1.SectionProjection = coordinate;
                    ptList.Add(coordinate);

                }
                // Noise removal is switched off for this fit.
                var surface = new QuariLor.SurfaceFitting.FlatSurfaceFitterLS
                {
                    RemoveNoise = false
                };
                var sectionPlResult = surface.GetFlatSurfaceParmeter(ptList);
                // On a failed fit the plane keeps its previous SectionParmeter, although its
                // points already hold the new SectionProjection values.
                if (!sectionPlResult.IsSuccess) continue;
                pl.SectionParmeter = sectionPlResult.Content;
                // Dividing by -C rewrites the fit as A'x+B'y-z+D'=0: e.g. A=2, B=4, C=-2, D=6
                // become 1, 2, -1, 3. C must be nonzero, and dValue holds C before C is
                // overwritten.
                var dValue = pl.SectionParmeter.C;
                pl.SectionParmeter.A = -1 * pl.SectionParmeter.A / dValue;
                pl.SectionParmeter.B = -1 * pl.SectionParmeter.B / dValue;
                pl.SectionParmeter.C = -1 * pl.SectionParmeter.C / dValue;
                pl.SectionParmeter.D = -1 * pl.SectionParmeter.D / dValue;
            }
        }
        /// <summary>
        /// 计算断面与工程线交角
        /// </summary>
        public void CalAngleBetweenSectionAndProjectLine()
        {
            QuariLor.Coordinate cd = new QuariLor.Coordinate();
            // Without a main-direction point, a default Coordinate is passed to PlaneEx.
            if (this.SelectMainDir != null)
            {
                cd.N = this.SelectMainDir.N;
                cd.E = this.SelectMainDir.E;
                cd.Z = this.SelectMainDir.Z;
            }

            foreach (QuariLor.SurfaceFitting.Plane pl in this.Planes)
            {
                // SelectSection may be null here and is passed to PlaneEx unchanged.
                double angle = PlaneEx.GetAngleBetweenSectionEAndGroundLine(pl, cd, this.SelectSection);
                pl.AngleBetweenSectionAndProjectLine = angle;
            }
        }

        /// <summary>
        /// 设置断面与主方向线路面正面夹角
        /// 与起始方向有关
        /// </summary>
        private void SetAngleToGrond()
        {
            // Does nothing without a main-direction point.
            if (this.SelectMainDir == null) return;
            foreach (QuariLor.SurfaceFitting.Plane tPlane in this.Planes)
            {
                //投影点
                QuariLor.Coordinate dstCoordinate = VectorTool.GetPointToPlaneProjection<QuariLor.Coordinate>(tPlane.Parmeter, this.SelectMainDir.GetCoordinate());
                // When the main-direction point projects onto the plane at Z above 0, the ground
                // angle is folded to at most 90 (e.g. 120 becomes 60); otherwise it is folded to
                // at least 90 (e.g. 30 becomes 150).
                if (dstCoordinate.Z > 0)
                {
                    if (tPlane.PlaneToGroundAngle > 90)
                    {
                        tPlane.PlaneToGroundAngle = 180 - tPlane.PlaneToGroundAngle;
                    }
                }
                else
                {
                    if (tPlane.PlaneToGroundAngle < 90)
                    {
                        tPlane.PlaneToGroundAngle = 180 - tPlane.PlaneToGroundAngle;
                    }
                }
            }
        }
    }
}

/*
 * Lets a user re-run a direction-net adjustment for one observation cycle of a task with a chosen
 * set of control points and study points, then shows the adjusted coordinates and can save one as
 * a new point record. Assigning Task creates the data-access helpers, loads every named point and
 * picks the task's latest cycle. Each change of cycle rebuilds AsCpPoints, AsSpPoints and
 * SelectablePoints from the points observed in that cycle, and AddToCp, RemoveCp, AddToSp and
 * RemoveSp move the selected point between them. Cal gathers the cycle's arc records, station
 * info, prior study-point coordinates and corrections, averages the arcs, adjusts them and fills
 * Results; AddNewCp copies a chosen result into a new study point.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    /// <summary>
    /// Holds the state bound to the recalculation view; every helper created in Task reports its
    /// messages through the base broadcaster.
    /// </summary>
    public class ReCalCpBLL:MsgBroadcaster
    {

        int maxCyc;
        TMOSProject project;
        /// <summary>
        /// Raised with each log message from the adjustor during Cal, with this instance as sender.
        /// </summary>
        public event Action<string, object> Log;
        void risLog(string msg)
        {
            if (Log != null)
            {
                Log(msg, this);
            }
        }

        /// <summary>
        /// Setting the maximum also selects that cycle, so the point lists are rebuilt for it.
        /// </summary>
        public int TheMaxCYC
        {
            get { return maxCyc; }
            set
            {
                maxCyc = value;
                SelectedCyc = value;
            }
        }

        int selectedCyc=1;
        /// <summary>
        /// 重算的周期
        /// </summary>
        public int SelectedCyc
        {
            get { return selectedCyc; }
            // Rebuilds only when the value differs; control and study points already chosen are
            // kept if they were observed in the new cycle.
            set
            {
                if (selectedCyc != value)
                {
                    selectedCyc = value;
                    // Snapshots are taken first because the observable collections are cleared in
                    // place below and refilled at the end.
                    List<PointNameID> cps = AsCpPoints.ToList();
                    List<PointNameID> sps = AsSpPoints.ToList();
                    List<PointNameID> Points = this.allPoints.ToList();
                    AsCpPoints.Clear();
                    AsSpPoints.Clear();
                    SelectablePoints.Clear();
                    List<long> cpPoints;
                    // Both the target point ids and the station ids recorded for this task and
                    // cycle count as observed points.
                    orglBLL.SelectDistinct(c => c.PointId, c => c.TaskId == Task.ID && c.CYC == value, out cpPoints);
                    List<long> spPonits;
                    orglBLL.SelectDistinct(c => c.StationId, c => c.TaskId == Task.ID && c.CYC == value, out spPonits);
                    List<long> allPoints = new List<long>();
                    allPoints.AddRange(cpPoints);
                    allPoints.AddRange(spPonits);
                    // Example: if the cycle observed points 10 and 11 from station 20, a control
                    // point with id 12 is dropped, while 10, 11 and 20 survive.
                    cps.RemoveAll(p => !(allPoints.Contains(p.ID)));
                    sps.RemoveAll(p => !(allPoints.Contains(p.ID)));
                    Points.RemoveAll(p => !(allPoints.Contains(p.ID)));
                    // List.Contains uses PointNameID's Equals, so a point already chosen as
                    // control or study point is not offered again.
                    Points.RemoveAll(p => cps.Contains(p));
                    Points.RemoveAll(p => sps.Contains(p));
                    // Any station left over becomes a study point; index only advances when
                    // nothing is removed, because RemoveAt shifts the next item into the same
                    // slot.
                    int index = 0;
                    while (index < Points.Count)
                    {
                        if (Points[index].IsStation && (!sps.Contains(Points[index])))
                        {
                            sps.Add(Points[index]);
                            Points.RemoveAt(index);
                        }
                        else
                        {
                            index++;
                        }
                    }
                    AsCpPoints.AddRange(cps);
                    AsSpPoints.AddRange(sps);
                    SelectablePoints.AddRange(Points);
                    this.risPropertyChanged(nameof(SelectedCyc));
                }
            }

        }

        /// <summary>
        /// Stays 1 until a successful Cal replaces it with the adjustment's plane mean error.
        /// </summary>
        double planeMeanError = 1;
        public double PlaneMeanError
        {
            get { return planeMeanError; }
            set
            {
                planeMeanError = value;
                this.risPropertyChanged(nameof(PlaneMeanError));
            }
        }
        public TMOSProject Project
        {
            get { return project; }
            set { project = value; }
        }
        /// <summary>
        /// Project must be set before Task, because the Task setter reads project.DBName.
        /// </summary>
        public ReCalCpBLL(TMOSProject proj, TMOSTask ts)
        {
            this.Project = proj;
            Task = ts;
        }
        /// <summary>
        /// Every point name record from the database; appended to on each Task assignment.
        /// </summary>
        List<PointNameID> allPoints = new List<PointNameID>();
        ObservableRangeCollection<PointNameID> selectablePoints = new ObservableRangeCollection<PointNameID>();
        /// <summary>
        /// 可选的箸点信息
        /// </summary>
        public ObservableRangeCollection<PointNameID> SelectablePoints
        {
            get { return selectablePoints; }
        }
        ObservableRangeCollection<PointNameID> asCpPoints = new ObservableRangeCollection<PointNameID>();

        List<Cyc> results = new List<Cyc>();
        PointNameID selectedPoint;
        public PointNameID SelectedPoint
        {
            get { return selectedPoint; }
            set { selectedPoint = value; }
        }
        /// <summary>
        /// 比作为控制点的点
        /// </summary>
        public ObservableRangeCollection<PointNameID> AsCpPoints
        {
            get { return asCpPoints; }
        }
        PointNameID selectedCp;
        public PointNameID SelectedCp
        {
            get { return selectedCp; }
            set { selectedCp = value; }
        }
        ObservableRangeCollection<PointNameID> asSpPoints = new ObservableRangeCollection<PointNameID>();
        /// <summary>
        /// 比作为箸点的点
        /// </summary>
        public ObservableRangeCollection<PointNameID> AsSpPoints
        {
            get { return asSpPoints; }
        }
        public List<Cyc> Results
        {
            get { return results; }
        }

        Cyc selectResult;
        /// <summary>
        /// 被选中的数据
        /// </summary>
        public Cyc SelectResult
        {
            get { return selectResult; }
            set { selectResult = value; }
        }
        PointNameID selectedSp;
        public PointNameID SelectedSp
        {
            get { return selectedSp; }
            set { selectedSp = value; }

        }

        OriginalDataBLL orglBLL;
        StudyPointBLL spbll;
        TMOSTask task;
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                // Each helper works on the project database and forwards its messages to the base
                // broadcaster.
                orglBLL = new OriginalDataBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
                chbll = new ChBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
                spbll = new StudyPointBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
                PointNameIDBLL nbll = new PointNameIDBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
                stBLL = new CycInfoBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
                List<PointNameID> pts ;
                // If listing fails, allPoints keeps its previous contents and the cycle lists get
                // no new candidates.
                if (nbll.ListAll(out pts))
                {
                    allPoints.AddRange(pts);
                }

                int tm;
                // When no maximum cycle is found for the task, the cycle and the lists are left as
                // they were.
                if (orglBLL.Max(c => c.CYC, c => c.TaskId == value.ID, out tm))
                {
                    // Makes the stored cycle differ from tm so the lists are always built for the task.
                    selectedCyc = tm - 1;
                    TheMaxCYC = tm;
                    SelectedCyc = tm;
                }
            }
        }

        /// <summary>
        /// 增加到控制点
        /// </summary>
        public void AddToCp()
        {
            // The Contains check keeps AsCpPoints free of duplicates; membership in AsSpPoints is
            // not checked.
            if (SelectedPoint != null
                && (!AsCpPoints.Contains(SelectedPoint)))
            {
                AsCpPoints.Add(SelectedPoint);
                SelectablePoints.Remove(SelectedPoint);
            }
        }

        /// <summary>
        /// 移除控制点
        /// </summary>
        public void RemoveCp()
        {
            // Guarding on SelectablePoints keeps the selectable list free of duplicates.
            if (SelectedCp != null
                && (!SelectablePoints.Contains(SelectedCp))
                )
            {
                SelectablePoints.Add(SelectedCp);
                AsCpPoints.Remove(SelectedCp);
            }

        }
        /// <summary>
        /// 增加到待定点
        /// </summary>
        public void AddToSp()
        {
            // Same pattern as AddToCp, but for the study point list.
            if (SelectedPoint != null
                && (!AsSpPoints.Contains(SelectedPoint)))
            {
                AsSpPoints.Add(SelectedPoint);
                SelectablePoints.Remove(SelectedPoint);
            }
        }
        /// <summary>
        /// 移除待定点
        /// </summary>
        public void RemoveSp()
        {
            if (SelectedSp != null
               && (!SelectablePoints.Contains(SelectedSp))
               )
            {
                SelectablePoints.Add(SelectedSp);
                AsSpPoints.Remove(SelectedSp);
            }
        }

        /// <summary>
        /// 计算
        /// </summary>
        public void Cal()
        {
            // Too few control points or no study point only broadcasts a message; the steps below
            // still run.
            if (this.AsCpPoints.Count < 2)
            {
                this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("MustSelectMoreThanTwoPointAsControlPoint"));
            }
            if (this.AsSpPoints.Count < 1)
            {
                this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("MustSelectAtLeaseOnePointToCal"));
            }
            Results.Clear();//清空数据
            //01、获取参与平差的弧段数据
            List<Ch> chs = this.GetChDatas();
            //02、获取平差的仪器的信息
            List<StInfo> sts = this.GetSts(chs);
            //03、获取待定点信息
            List<long> pointIds = new List<long>();
            // Ids come from both arc targets and stations, so both kinds of point get starting
            // coordinates.
            pointIds.AddRange(chs.Select(c => c.PointId).Distinct());
            pointIds.AddRange(sts.Select(c => c.PointId).Distinct());
            List<IAdjIniPoint> sps = this.GetStudyPoints(SelectedCyc, pointIds.Distinct().ToList());//获取平差的待定点的信息，待定点的不一定最近一次的计算，没必要
            //04、计算平均边
            List<CulCyc> AvgChdatas = CycStatistics.GetAvgCYCbyStGroup(chs);
            // The input carries the averaged arcs, station info, starting points and the task's
            // corrections, plus extra arguments from the task settings.
            AdjustInput input = new AdjustInput(Task) { ExtralArgs = TaskExtend.GetAdjustorArgs(Task, Project.DBName) };
            input.UnAdjustCycData.AddRange(AvgChdatas);
            input.StInfos.AddRange(sts);
            input.Csps.AddRange(sps);
            input.HdVdHarCorrections.AddRange(GetHdVdHarCorrections());
            // CalAdjustAcc and ReCalStudyPoint are switched on for this recalculation.
            DirectionNetAdjustor adjor = new DirectionNetAdjustor(new CalParam() { CalAdjustAcc = true, ReCalStudyPoint = true });
            adjor.AdjustLogMsgEvent += (msg, sender) =>
            {
                this.risLog(msg);
            };
            TotalAdjResultPackage result = adjor.CalOneCycDatas(input);
            // On failure Results stays empty and PlaneMeanError keeps its old value.
            if (!result.IsSuccess)
            {
                return;
            }
            PlaneMeanError = result.PlaneMeanError;
            #region 算结果数据
            // Only non-control points produce rows, and a name already in Results is skipped, so
            // each point appears once.
            foreach (var item in result.AdjResults)
            {
                if (!item.IsControlPoint)
                {
                    if (Results.Exists(t => t.POINT_NAME == item.POINT_NAME))
                    {
                        continue;
                    }
                    // Starting and adjusted points are matched by name, not id.
                    IAdjIniPoint point = sps.Find(t => t.POINT_NAME == item.POINT_NAME);
                    Cyc cyc = new Cyc();
                    cyc.PointId = sps.Find(t => t.POINT_NAME == item.POINT_NAME).ID;
                    cyc.POINT_NAME = item.POINT_NAME;
                    cyc.N = item.N;
                    cyc.E = item.E;
                    cyc.Z = item.Z;
                    // Differences are scaled by 1000; example: adjusted N 100.0123 against prior N
                    // 100.0100 gives This_dNspd 2.3.
                    cyc.This_dNspd = (item.N - point.N) * 1000;
                    cyc.This_dEspd = (item.E - point.E) * 1000;
                    cyc.This_dZspd = (item.Z - point.Z) * 1000;
                    Results.Add(cyc);
                }
            }
            #endregion
        }
        CycInfoBLL stBLL;
        /// <summary>
        /// 获取改正数表中的数据
        /// </summary>
        /// <returns></returns>
        private List<HdVdHarCorrection> GetHdVdHarCorrections()
        {
            // Returns all correction rows of the task, regardless of cycle.
            HdVdHarCorrectionBLL bLL = new HdVdHarCorrectionBLL(this.Project.DBName);
            long taskid = this.task.ID;
            List<HdVdHarCorrection> hdvd;
            bLL.List(s => s.TaskId == taskid, out hdvd);
            return hdvd;
        }
        ChBLL chbll;
        private List<Ch> GetChDatas()
        {
            List<Ch> dbChs = new List<Ch>();
            List<Ch> allChs;
            // On query failure the exception message is broadcast and the empty list is returned.
            if (!chbll.List(c => c.TaskId == Task.ID && c.CYC == this.SelectedCyc, out dbChs))
            {
                base.risMsgBroadCast(chbll.LastException.Message);
                return dbChs;
            }
            // No arcs only triggers a message; the empty list still flows through the loop below.
            if (dbChs.Count < 1)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("RoundDataMustBeCalFirst"));
            }
            allChs = new List<Ch>();
            // Keeps arcs whose target is a chosen control or study point; arcs to points still in
            // SelectablePoints are left out. The Contains checks stop an arc being added twice
            // when its point is in both lists.
            foreach (Ch item in dbChs)
            {
                if (AsCpPoints.Exists(p => p.ID == item.PointId) && (!allChs.Contains(item)))
                {
                    allChs.Add(item);
                }
                if (AsSpPoints.Exists(p => p.ID == item.PointId) && (!allChs.Contains(item)))
                {
                    allChs.Add(item);
                }
            }
            return allChs;
        }
        private List<StInfo> GetSts(List<Ch> chs)
        {
            // Station ids come only from the kept arcs, so stations of excluded arcs are not
            // fetched.
            List<long> dfds = chs.Select(c => c.StationId).Distinct().ToList();
            return stBLL.ListEventIfNoExist(Task.ID, this.SelectedCyc, dfds).Select(c => CloneTool.Clone<StInfo>(c)).ToList();
        }

        /// <summary>
        /// 获取指定周期之前的待定点信息，并标记其中的控制点
        /// </summary>
        /// <param name="cyc"></param>
        /// <param name="PointIds"></param>
        /// <returns></returns>

        private List<IAdjIniPoint> GetStudyPoints(int cyc, IEnumerable<long> PointIds)
        {
            // Loads the task's study point records up to the given cycle, as the summary
            // describes.
            StudyPointUpDateRecordBLL dataBll = new StudyPointUpDateRecordBLL(project.DBName) { MsgBroadCast = base.risMsgBroadCast };
            List<IAdjIniPoint> alldata;
            dataBll.ListAllSpPrevious(Task.ID, cyc, out alldata);
            List<IAdjIniPoint> results = new List<IAdjIniPoint>();
            foreach (long item in PointIds)
            {
                // Ids without a stored point are skipped, so the result can be shorter than
                // PointIds.
                IAdjIniPoint point = alldata.Find(t => t.ID == item);
                if (point != null)
                {
                    // Marks as control point exactly the ids chosen in AsCpPoints; all others are
                    // adjusted as study points.
                    point.IsControlPoint = AsCpPoints.Exists(c => c.ID == item);
                    results.Add(point);
                }
            }
            return results;
        }
        /// <summary>
        /// 添加新的控制点
        /// </summary>
        /// <param name="pointName"></param>
        public void AddNewCp(string pointName)
        {
            // Needs a selected result row; nothing happens otherwise.
            if (this.SelectResult == null)
            {
                return;
            }
            bool exists;
            // A name already used by a study point is rejected; if the Exists query itself fails,
            // the check is passed over and the method continues.
            if (spbll.Exists(p => p.POINT_NAME == pointName, out exists) && exists)
            {
                base.risMsgBroadCast(QuariLor.FormatHelper.GetWord("CannotUseTheName"));
                return;
            }
            StudyPoint cp;
            // The stored record of the result's point is used as a template; its id is set to -1
            // and its name and coordinates are replaced with the new name and adjusted values
            // before it is added.
            if (spbll.GetModel(p => p.ID == SelectResult.PointId, out cp))
            {
                cp.ID = -1;
                cp.POINT_NAME = pointName;
                cp.N = SelectResult.N;
                cp.E = SelectResult.E;
                cp.Z = SelectResult.Z;
            }
            spbll.Add(cp);
        }
    }

}

/*
 * Holds the state behind a screen that computes named sets of reference coordinates for one task
 * of a project and stores them. Initial loads the study points, the highest observation cycle and
 * the existing set names from the project database. The user then picks an algorithm, a cycle
 * range and a name. AddNewReferCoordAsync rejects a name already in ReferCoordNames, then
 * GetReferCoordsAsync validates the choices and has GetAdjustInput build an AdjustInput, runs the
 * chosen algorithm and stores the rows. Most members use the data-access objects that Initial
 * creates, so Initial must run first; errors go out through risMsgBroadCast and algorithm progress
 * through AdjustLogMsgEvent.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet.Model;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// Subclasses can extend Initial and AddNewReferCoordAsync, and can set ReferCoordsProvider to
    /// supply coordinates for the other-task algorithm.
    /// </summary>
    public abstract class BaseSetReferCoordBLL : MsgBroadcaster
    {

        public ObservableRangeCollection<ReferCoord> ReferCoords { get; }
        protected ReferCoordBLL qsRefbll { get; set; }

        /// <summary>
        /// Returns every stored row of the current task with this set name; qsRefbll exists only
        /// after Initial.
        /// </summary>
        public List<ReferCoord> ListReferCoord(string ReferName)
        {
            List<ReferCoord> referCoordsRes = new List<ReferCoord>();
            // The success flag of List is ignored; the result is whatever List writes to the out
            // argument, which replaces the empty list above.
            qsRefbll.List(d => d.ReferName == ReferName && d.TaskId == Task.ID, out referCoordsRes);
            return referCoordsRes;
        }

        public ObservableRangeCollection<string> ReferCoordNames { get; }

        public ObservableRangeCollection<ICalReferCoord> CalReferCoords { get; }

        #region 计算方法
        ICalReferCoord selectedCalReferCoord;
        /// <summary>
        /// Setting an algorithm shows its Tips in CalTips; clearing it to null keeps the previous
        /// tips text.
        /// </summary>
        public ICalReferCoord SelectedCalReferCoord
        {
            get { return selectedCalReferCoord; }
            set
            {
                selectedCalReferCoord = value;
                this.risPropertyChanged(nameof(SelectedCalReferCoord));
                if (value == null)
                    return;
                this.CalTips = value.Tips;
            }
        }

        string calTips;
        public string CalTips
        {
            get { return calTips; }
            set
            {
                calTips = value;
                this.risPropertyChanged(nameof(CalTips));
            }
        }
        #endregion

        string selectedReferCoord;
        public string SelectedReferCoord
        {
            get { return selectedReferCoord; }
            set { selectedReferCoord = value; }
        }


        protected TMOSProject TMOSProject { get; set; }

        /// <summary>
        /// The four algorithms are offered in this fixed order.
        /// </summary>
        public BaseSetReferCoordBLL(TMOSProject proj,TMOSTask task)
        {
            ReferCoords = new ObservableRangeCollection<ReferCoord>();
            ReferCoordNames = new ObservableRangeCollection<string>();
            ObservableRangeCollection<ICalReferCoord> calReferCoords = new ObservableRangeCollection<ICalReferCoord>();

            calReferCoords.Add(new TraverseCalReferCoord());
            calReferCoords.Add(new AdjustCalReferCoord());
            calReferCoords.Add(new SetSpAsReferCoord());
            calReferCoords.Add(new SelectOtherTaskReferCoords());

            CalReferCoords = calReferCoords;
            StudyPoints = new ObservableRangeCollection<StudyPoint>();

            // The backing fields are set directly because TheMaxCYC is still 0 here, and the
            // SelectedStartCyc and SelectedEndCyc setters would reject 1 and would also overwrite
            // RefCoordName.
            selectedStartCyc = 1;
            selectedEndCyc = 1;
            selectMinCyc = 1;
            selectMaxCyc = 1;

            this.TMOSProject = proj;
            this.Task = task;
        }


        public ObservableRangeCollection<StudyPoint> StudyPoints { get; }

        /// <summary>
        /// Each call appends to StudyPoints and ReferCoordNames, so a second call would list
        /// entries twice.
        /// </summary>
        public virtual void Initial()
        {
            var DbName = TMOSProject.DBName;
            long TaskId = this.Task.ID;

            this.orglBLL = new OriginalDataBLL(DbName) { MsgBroadCast = this.risMsgBroadCast };
            this.qsRefbll = new ReferCoordBLL(DbName) { MsgBroadCast = this.risMsgBroadCast };

            List<StudyPoint> pts;
            var spbll = new StudyPointBLL(DbName) { MsgBroadCast = this.risMsgBroadCast };
            // Study points that are control points start out chosen; GetAdjustInput later marks
            // every chosen point as a plane and vertical control point.
            if (spbll.ListAll(out pts))
            {
                this.StudyPoints.AddRange(pts);
                foreach (var item in pts)
                {
                    if (item.IsControlPoint)
                        item.IsChoosed = true;
                }
            }

            int max;
            // If the query fails, TheMaxCYC keeps its value (0 on a first call) and the cycle
            // setters then reject every value.
            if (orglBLL.Max<int>(t => t.CYC, t => t.TaskId == TaskId, out max))
            {
                TheMaxCYC = max;
            }


            List<string> names;
            if (qsRefbll.SelectDistinct(t => t.ReferName, t => t.TaskId == TaskId, out names))
            {
                this.ReferCoordNames.AddRange(names);
            }

            // The suggested window covers the last ten cycles, e.g. TheMaxCYC 25 gives 15 to 25;
            // at 10 or below the lower bound stays 1. The cycle setters check only 1..TheMaxCYC,
            // not this window.
            SelectMaxCyc = TheMaxCYC;

            if (TheMaxCYC > 10)
            {
                SelectMinCyc = TheMaxCYC - 10;
            }
        }

        public TMOSTask Task { get; set; }
        private OriginalDataBLL orglBLL { get; set; }



        public event Action<string, object> AdjustLogMsgEvent;
        /// <summary>
        /// The sender argument is not passed on; listeners always receive this instance as the
        /// sender.
        /// </summary>
        protected void AdjustLogMsgBroadCast(string str, object sender = null)
        {
            this.AdjustLogMsgEvent?.Invoke(str + Environment.NewLine, this);
        }

        int selectedStartCyc;
        /// <summary>
        /// Values outside 1..TheMaxCYC are ignored without notice. An accepted value rebuilds
        /// RefCoordName as "start-end", e.g. 3 and 7 give "3-7", which replaces any typed name.
        /// Start above end is allowed here and rejected later in GetReferCoordsAsync.
        /// </summary>
        public int SelectedStartCyc
        {
            get { return selectedStartCyc; }
            set
            {
                if (value <= TheMaxCYC && value >= 1)
                {
                    selectedStartCyc = value;
                    this.RefCoordName = string.Format("{0}-{1}", SelectedStartCyc, SelectedEndCyc);
                }
            }
        }


        int selectedEndCyc;
        public int SelectedEndCyc
        {
            get { return selectedEndCyc; }
            set
            {
                if (value <= TheMaxCYC && value >= 1)
                {
                    selectedEndCyc = value;
                    this.RefCoordName = string.Format("{0}-{1}", SelectedStartCyc, SelectedEndCyc);
                }
            }
        }

        string refCoordName;
        /// <summary>
        /// This name is the set name the algorithm writes into each computed row and the name
        /// checked for duplicates.
        /// </summary>
        public string RefCoordName { get { return refCoordName; } set { refCoordName = value; this.risPropertyChanged(nameof(RefCoordName)); } }

        int maxCyc;
        public int TheMaxCYC
        {
            get { return maxCyc; }
            set
            {
                maxCyc = value;
                this.risPropertyChanged(nameof(TheMaxCYC));
            }
        }

        int selectMinCyc;
        public int SelectMinCyc
        {
            get { return selectMinCyc; }
            set { selectMinCyc = value; this.risPropertyChanged(nameof(SelectMinCyc)); }
        }

        int selectMaxCyc;
        public int SelectMaxCyc
        {
            get { return selectMaxCyc; }
            set { selectMaxCyc = value; this.risPropertyChanged(nameof(SelectMaxCyc)); }
        }


        /// <summary>
        /// Checks run in order: an algorithm is chosen, the name is not empty, and the cycle range
        /// is ordered. The first failure is broadcast and returned with an empty Content list.
        /// After the checks pass, the result is whatever the algorithm returns.
        /// </summary>
        protected async Task<CommonExecuteResult<List<ReferCoord>>> GetReferCoordsAsync()
        {
            var res = new CommonExecuteResult<List<ReferCoord>>();

            List<ReferCoord> pointsReferCoords= new List<ReferCoord>();
            res.Content = pointsReferCoords;
            if (this.SelectedCalReferCoord == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MustSelectOneAlgorithm"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            if(string.IsNullOrEmpty(this.RefCoordName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NameCannotBeEmpty"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            // The start-not-after-end check applies only to algorithms that read cycle data.
            if (SelectedCalReferCoord.IsNeedCycData)
            {
                if (this.SelectedStartCyc > this.SelectedEndCyc)
                {
                    res.InnerException = new Exception(FormatHelper.GetWord("TheStartingPeriodCannotBeGreaterThanTheEndinPeriod"));
                    this.risMsgBroadCast(res.ErrorMessage);
                    return res;
                }
            }
            var adjInputRes = GetAdjustInput();
            if (!adjInputRes.IsSuccess)
            {
                this.risMsgBroadCast(adjInputRes.ErrorMessage);
                return res.SetInnerExecption(adjInputRes.InnerException);
            }

            // These assignments must come before the call, because an algorithm such as
            // SelectOtherTaskReferCoords reads Task to tag its rows.
            this.SelectedCalReferCoord.MsgBroadCast = msg => { this.AdjustLogMsgBroadCast(msg); };
            this.SelectedCalReferCoord.TMOSProject = this.TMOSProject;
            this.SelectedCalReferCoord.Task = this.Task;
            var adjRes = await this.SelectedCalReferCoord.CalReferCoordAsync(adjInputRes.Content, this.RefCoordName);
            if (!adjRes.IsSuccess)
            {
                this.risMsgBroadCast(adjRes.ErrorMessage);
            }
            return adjRes;
        }

        /// <summary>
        /// Read only when the chosen algorithm has IsOtherReferCoords set; if this is null,
        /// BaseReferCoords stays empty.
        /// </summary>
        public IGetOtherTaskReferCoord ReferCoordsProvider { get; set; }

        /// <summary>
        /// Builds the algorithm input in layers decided by the algorithm's flags: study points,
        /// coordinates from other tasks, and then, only if cycle data is needed, averaged
        /// observations, station info and the latest corrections.
        /// </summary>
        private CommonExecuteResult<AdjustInput> GetAdjustInput()
        {
            var res = new CommonExecuteResult<AdjustInput>();
            var adjInput = new AdjustInput(this.Task)
            {
                ExtralArgs = TaskExtend.GetAdjustorArgs(Task,this.TMOSProject.DBName)
            };

            if (this.SelectedCalReferCoord.IsNeedSp)
            {
                // Each study point becomes an adjustment start point; chosen ones are flagged as
                // both plane and vertical control.
                var sps = this.StudyPoints.Select(t => t.GetAdjIniPoint()).ToList();
                foreach (var inip in sps)
                {
                    var sp = this.StudyPoints.FirstOrDefault(t => t.ID == inip.ID);
                    if (sp.IsChoosed)
                    {
                        inip.IsControlPoint = true;
                        inip.IsVerControlPoint = true;
                    }
                }
                adjInput.Csps.AddRange(sps);
            }
            if (this.SelectedCalReferCoord.IsOtherReferCoords && ReferCoordsProvider != null)
            {
                adjInput.BaseReferCoords.AddRange(ReferCoordsProvider.GetReferCoords());
            }

            // Algorithms without cycle data get no observations, station info or corrections.
            if (!SelectedCalReferCoord.IsNeedCycData)
            {
                res.IsSuccess = true;
                return res.SetContent(adjInput);
            }


            List<Ch> chs;
            var chRes = GetChDatas(out chs);
            if (!chRes.IsSuccess)
            {
                return res.SetInnerExecption(chRes.InnerException);
            }
            // An empty range, or one whose records were all removed by the ignore settings, ends
            // here.
            if (chs.Count < 1)
            {
                return res.SetInnerExecption(new Exception(FormatHelper.GetWord("RoundDataMustBeCalFirst")));
            }

            // The cycle used for station info and correction lookups is the one on the first Ch,
            // built from records that GetChDatas relabels to SelectedStartCyc.
            var cyc = chs[0].CYC;
            var stInfos = AdjustCycDataBLL.GetStInfo(chs.Select(c => c.StationId).Distinct(), chs[0].CYC, Task.ID, this.TMOSProject.DBName);

            var avgChs = CycStatistics.GetAvgCYCbyStGroup(chs, adjInput.Csps);
            adjInput.UnAdjustCycData.AddRange(avgChs);
            adjInput.StInfos.AddRange(stInfos);


            var taskId = this.Task.ID;

            // Each of the three correction kinds loads the rows of the newest FromCyc at or below
            // the cycle. With FromCyc 1, 5 and 9 and cycle 7, the rows with FromCyc 5 are used. If
            // Max fails or yields 0, nothing is added.
            if (this.Task.IsUseAppendConstrain)
            {
                var appendConstrainCal = new TMOSAppendConstrainBLL(this.TMOSProject.DBName);
                int maxCyc;
                if (appendConstrainCal.Max(t => t.FromCyc, t => t.FromCyc <= cyc && t.TaskId == taskId, out maxCyc)
                    && maxCyc > 0)
                {
                    List<TMOSAppendConstrain> corrs;
                    appendConstrainCal.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out corrs);
                    adjInput.AppendConstrains.AddRange(corrs);
                }
            }
            if (this.Task.IsUseCentralCorrection)
            {
                var cp = new TMOSCenteringCorrBLL(this.TMOSProject.DBName);
                int maxCyc;
                if (cp.Max(t => t.FromCyc, t => t.FromCyc <= cyc && t.TaskId == taskId, out maxCyc)
                    && maxCyc > 0)
                {
                    List<TMOSCenteringCorr> corrs;
                    cp.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out corrs);
                    adjInput.CenteringCorrs.AddRange(corrs);
                }
            }
            if (this.Task.IsAdjObsdataAppCorrValue)
            {
                var dt = new HdVdHarCorrectionBLL(this.TMOSProject.DBName);
                int maxCyc;
                if (dt.Max(t => t.FromCyc, t => t.FromCyc <= cyc && t.TaskId == taskId, out maxCyc)
                    && maxCyc > 0)
                {
                    List<HdVdHarCorrection> corrs;
                    dt.List(t => t.FromCyc == maxCyc && t.TaskId == taskId, out corrs);
                    adjInput.HdVdHarCorrections.AddRange(corrs);
                }
            }

            return new CommonExecuteResult<AdjustInput>(adjInput);
        }

        /// <summary>
        /// The duplicate check compares with the in-memory list from Initial using exact string
        /// equality.
        /// </summary>
        public virtual async Task<CommonExecuteResult> AddNewReferCoordAsync()
        {

            if (this.ReferCoordNames.Contains(this.RefCoordName))
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("CannotUseTheName")));
            }
            var res = await this.GetReferCoordsAsync();
            var pointsReferCoords = res.Content;
            if (!res.IsSuccess)
            {
                return res;
            }
            // If saving fails, the returned result carries the computed coordinates in Content and
            // the store's last exception.
            var ok = qsRefbll.AddRange(pointsReferCoords);
            if (ok)
            {
                AppDispatcher(() =>
                {
                    // The names added are those the algorithm wrote into the rows, reduced to
                    // distinct values.
                    this.ReferCoordNames.AddRange(pointsReferCoords.Select(t => t.ReferName).Distinct());
                });
            }
            else
            {
                res.InnerException = qsRefbll.LastException;
                return res;
            }

            res.IsSuccess = true;
            return res;

        }



        /// <summary>
        /// Loads the raw observations of the task for the inclusive range
        /// SelectedStartCyc..SelectedEndCyc. It renumbers their CH per station so that sets from
        /// different cycles get distinct numbers, then treats them all as one cycle for the
        /// statistics. Finally it drops results for point-station pairs listed in the ignore
        /// settings.
        /// </summary>
        private CommonExecuteResult GetChDatas(out List<Ch> chs)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            chs = new List<Ch>();

            var taskId = this.Task.ID;

            List<OriginalData> normalValues;
            if (!this.orglBLL.List(t => t.TaskId == taskId && t.CYC >= SelectedStartCyc && t.CYC <= SelectedEndCyc, out normalValues))
            {
                res.InnerException = this.orglBLL.LastException;
                return res;
            }
            // The counter for each station carries across cycles. A station with CH 1 and 2 in
            // cycle 3 and CH 1 in cycle 4 ends up with CH 1, 2 and 3.
            var dicSt = new Dictionary<long, int>();
            var stGroup = normalValues.GroupBy(c => c.CYC);
            foreach (var points in stGroup)
            {
                var vvgourp = points.GroupBy(s => s.StationId);

                foreach (var vvDatas in vvgourp)
                {
                    if (!dicSt.Keys.Contains(vvDatas.Key))
                    {
                        dicSt.Add(vvDatas.Key, 0);
                    }
                    var chGourp = vvDatas.GroupBy(s => s.CH);


                    foreach (var collims in chGourp)
                    {

                        dicSt[vvDatas.Key]++;
                        foreach (var coll in collims)
                        {
                            coll.CH = dicSt[vvDatas.Key];
                        }

                    }
                }
            }

            // Relabelling every record to the start cycle makes the statistics treat the whole
            // range as one cycle.
            normalValues.ForEach(c => c.CYC = this.SelectedStartCyc);
            var chStatistics = new ChStatisticsBLL();

            var chDatas = chStatistics.CulMulStChs(normalValues);

            var chsNotCal = new CalcalationIgnoreDataSettingBLL(this.TMOSProject.DBName);
            chsNotCal.List(t => t.TaskId == taskId, out var cals);
            // The ignore settings match on point and station only, so they remove a pair in every
            // cycle.
            foreach (var item in cals)
            {
                chDatas.RemoveAll(t => t.PointId == item.PointId && t.StationId == item.StationId);
            }
            chs.AddRange(chDatas);
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Uses only the project database name and Task, so it works before Initial; the success
        /// flag of List is ignored.
        /// </summary>
        public List<TMOSTask> GetOtherTasks()
        {
            long taskId = this.Task.ID;
            List<TMOSTask> tasks;
            var bll = new TMOSTaskBLL(this.TMOSProject.DBName);
            bll.List(t => t.ID != taskId, out tasks);
            return tasks;
        }

        /// <summary>
        /// A null task gives an empty list; otherwise the distinct set names stored for that task.
        /// </summary>
        public List<string> GetReferNames(TMOSTask TMOSTask)
        {
            if (TMOSTask == null)
                return new List<string>();
            var taskId = TMOSTask.ID;
            List<string> names;
            this.qsRefbll.SelectDistinct(t => t.ReferName, t => t.TaskId == taskId, out names);
            return names;
        }

        public List<ReferCoord> GetReferCoords(TMOSTask TMOSTask, string referName)
        {
            // A null task or an empty name gives an empty list instead of a query.
            if (TMOSTask == null || string.IsNullOrEmpty(referName))
                return new List<ReferCoord>();
            var taskId = TMOSTask.ID;
            List<ReferCoord> referCoords;
            this.qsRefbll.List(t => t.ReferName == referName && t.TaskId == taskId, out referCoords);
            return referCoords;
        }
    }

    /// <summary>
    /// Algorithm that takes the coordinates from ReferCoordsProvider as they are, without cycle
    /// data or study points.
    /// </summary>
    public class SelectOtherTaskReferCoords : BaseCalReferCoord, ICalReferCoord
    {
        public SelectOtherTaskReferCoords()
        {
            this.Name = FormatHelper.GetWord("Use_reference_coordinates_from_other_tasks");
            this.IsNeedCycData = false;
            this.IsNeedSp = false;
            this.IsOtherReferCoords = true;
        }

        public Task<CommonExecuteResult<List<ReferCoord>>> CalReferCoordAsync(AdjustInput adjustInput, string referName)
        {

            // The as cast keeps the same objects, so the loop retags the rows received from the
            // provider with the current task and the new set name.
            var outRes = adjustInput.BaseReferCoords.Select(t => t as ReferCoord).ToList();
            foreach (var item in outRes)
            {
                item.TaskId = Task.ID;
                item.ReferName = referName;
            }
            // Task here means the property, which hides the type, so the type name is written out
            // in full.
            return System.Threading.Tasks.Task.FromResult(new CommonExecuteResult<List<ReferCoord>>(outRes));
        }
    }
}

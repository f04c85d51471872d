/*
 * Manages which survey stations a task measures, which team measures each one, from which
 * backsight point, and the cycle number each station continues from. Initial must run first: it
 * loads the teams and the task's station rows, creates the stores that Add, Delete and Updata use,
 * and computes the next cycle number. Selecting a row fills the team, backsight and cycle editors;
 * Add inserts a row for a station not yet in the task, and Updata writes the editors back.
 * Database rows change first, and the observable lists follow only when the write succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using AlveTix;
using AlveTix.OtherModel;
using TMOS_BLL.MsBLL;
using QuariLor;
using System.Threading.Tasks;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 施工单位与仪器分配设置
    /// </summary>
    public class TaskInstruBLL : MsgBroadcaster
    {
        /// <summary>
        /// 当前工程
        /// </summary>
        public TMOSProject CurrentProject { get; set; }

        /// <summary>
        /// 团队集合
        /// </summary>
        public ObservableRangeCollection<Team> AllTeams { get; } = new
            ObservableRangeCollection<Team>();

        /// <summary>
        /// 测量队管理的点
        /// </summary>
        public ObservableRangeCollection<PointMember> PointsInTeam { get; } = new
            ObservableRangeCollection<PointMember>();

        /// <summary>
        /// 待测系集合
        /// </summary>
        public ObservableRangeCollection<TaskInstrument> TaskInstrumentList { get; } =
            new ObservableRangeCollection<TaskInstrument>();

        /// <summary>
        /// 构建
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="task"></param>
        public TaskInstruBLL(TMOSProject proj, TMOSTask task)
        {
            CurrentProject = proj;
            // Task is set through its property, so a change is raised; the parameterless
            // constructor leaves project and task null, and Initial needs both.
            Task = task;
        }

        public TaskInstruBLL()
        {
        }

        private int theMaxNextCYC;

        /// <summary>
        /// 当前测段的CYC最大号
        /// </summary>
        public int TheMaxNextCYC
        {
            get { return theMaxNextCYC; }
            set { Set(ref theMaxNextCYC, value); }
        }

        private TaskInstrument selectTsInstr;

        public TaskInstrument SelectTsInstr
        {
            get
            { return selectTsInstr; }
            set
            {
                // Null or the same row is ignored, so the selection cannot be cleared here.
                if (value != null && !value.Equals(this.selectTsInstr))
                {//根据当前的测站序列找到组名
                    this.selectTsInstr = value;
                    // The team is set first because its setter refills PointsInTeam, which the
                    // backsight lookup searches; in the other order, the point would be looked up
                    // among the previous team's points.
                    this.SelectTeam = AllTeams.Find(s => s.ID == value.TeamId);
                    this.BaseDir = PointsInTeam.Find(p => p.POINT_NAME == value.BaseDir);
                    // MaxCyc also overwrites NextCYC, so NextCYC is assigned after it to keep the
                    // row's stored value.
                    this.MaxCyc = value.MaxCYC;
                    this.NextCYC = value.NextCYC;
                    risPropertyChanged("SelectTsInstr");
                }
            }
        }

        private PointMember baseDir;
        /// <summary>
        /// 后视点
        /// </summary>
        public PointMember BaseDir
        {
            get
            { return baseDir; }
            set { Set(ref baseDir, value); }
        }

        private Team selectTeam;

        /// <summary>
        /// 选中的测量队
        /// </summary>
        public Team SelectTeam
        {
            get
            { return selectTeam; }
            set
            {
                if (selectTeam != value)
                {
                    // The team's point members replace PointsInTeam; a null team leaves the list
                    // empty.
                    selectTeam = value;
                    //将TeamID点进行同步
                    PointsInTeam.Clear();
                    if (value != null)
                        PointsInTeam.AddRange(value.PointMembers);
                    risPropertyChanged("SelectTeam");
                }
            }
        }

        private int nextCYC;

        /// <summary>
        /// 下一个测回数
        /// </summary>
        public int NextCYC
        {
            get { return nextCYC; }
            set { Set(ref nextCYC, value); }
        }

        private TMOSTask task;
        /// <summary>
        /// 当前任务
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set { Set(ref task, value); }
        }

        private bool isEnableStart = false;

        /// <summary>
        /// 能否启动,基本功能组件
        /// </summary>
        public bool IsEnableStart
        {
            get { return isEnableStart; }
            set { Set(ref isEnableStart, value); }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initial()
        {
            var value = this.Task;
            var bllTeams = new TeamBLL(CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // Any failed query returns early and leaves IsEnableStart false; nothing is cleared
            // first, so a second call appends the teams and rows again.
            if (!bllTeams.ListAll(out List<Team> ts))
                return;
            AppDispatcher(() =>
            {
                AllTeams.AddRange(ts);
            });
            this.TaskInstrumentBLL = new TaskInstrumentBLL(CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast };
            if (!this.TaskInstrumentBLL.List(t => t.TaskId == value.ID, out List<TaskInstrument> taskInstrus))
                return;
            AppDispatcher(() =>
            {//带执行仪器
                this.TaskInstrumentList.AddRange(taskInstrus);
            });
            // Progress is reported as total and current step, together with the query message.
            risDisProcess(TaskInstrumentList.Count, 1, FormatHelper.GetWord("ExecutingQuery"));
            cycinfoBll = new CYCInfoBLL(CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // The highest cycle recorded for the task gives the next cycle for every station: a
            // maximum of 7 makes TheMaxNextCYC and NextCYC 8.
            if (!cycinfoBll.Max(p => p.CYC, p => p.TaskId == value.ID, out int maxCyc))
                return;
            this.TheMaxNextCYC = maxCyc + 1;
            this.NextCYC = this.TheMaxNextCYC;

            foreach (var thing in this.TaskInstrumentList)
            {
                // Steps are one-based, so three rows report 1, 2 and 3 of 3.
                risDisProcess(TaskInstrumentList.Count, TaskInstrumentList.IndexOf(thing) + 1, FormatHelper.GetWord("ExecutingQuery"));
                var stid = thing.StationId;
                var tid = value.ID;
                // Each row keeps its own station's highest cycle but takes the task-wide next
                // cycle, so a station last measured in cycle 4 of a task at 7 gets MaxCYC 4 and
                // NextCYC 8; the row is then saved and its change raised.
                if (!cycinfoBll.Max(p => p.CYC, p => p.TaskId == tid && p.PointId == stid, out maxCyc))
                    return;
                thing.MaxCYC = maxCyc;
                thing.NextCYC = (this.TheMaxNextCYC);
                this.TaskInstrumentBLL.Update(thing);
                thing.RisPropertyChanged();
            }
            // Reached only when every query succeeded.
            this.IsEnableStart = true;
        }

        /// <summary>
        /// 能够添加的测站
        /// </summary>
        public List<PointNameID> CanAddStationNames
        {
            get
            {//只有当次测试中包含的站点才能添加 
                // A new query runs on every read; all station points not yet in the task are
                // returned, or an empty list when the query fails.
                var thePointBLL = new PointNameIDBLL(CurrentProject.DBName);
                var res = new List<PointNameID>();
                // Rows already in the task are excluded by station ID.
                IEnumerable<long> haveAddStations = TaskInstrumentList.Select(m => m.StationId);

                if (thePointBLL.List(s => s.IsStation == true, out List<PointNameID> pns))
                {
                    pns.RemoveAll(s => haveAddStations.Contains(s.ID));
                    res.AddRange(pns);
                }
                return res;
            }
        }

        private PointNameID selectedAddStation;
        /// <summary>
        /// 要添加的测站
        /// </summary>
        public PointNameID SelectedAddStation
        {
            set { this.selectedAddStation = value; }
            get { return this.selectedAddStation; }
        }

        private TaskInstrumentBLL TaskInstrumentBLL;

        /// <summary>
        /// 添加一个测系到数据库中
        /// </summary>
        public void Add()
        {
            // Each guard returns without a message: no station, no team, a station already listed,
            // or a failed cycle query. cycinfoBll and TaskInstrumentBLL come from Initial, which
            // must have run.
            if (this.SelectedAddStation == null)
            {
                return;
            }
            if (SelectTeam == null)
            {
                return;
            }
            if (this.TaskInstrumentList.FirstOrDefault(t => t.StationId == this.SelectedAddStation.ID) != null)
                return;
            // A new row starts after the task's highest cycle: with a maximum of 7, it gets MaxCYC
            // 7 and NextCYC 8.
            if (!cycinfoBll.Max(m => m.CYC, p => p.TaskId == this.Task.ID, out var max))
                return;

            var thing = new TaskInstrument()
            {
                StationName = this.SelectedAddStation.POINT_NAME,
                StationId = SelectedAddStation.ID,
                BaseDir = this.BaseDir == null ? string.Empty : this.BaseDir.POINT_NAME,
                TaskId = Task.ID,
                MaxCYC = max,
                NextCYC = max + 1,
                TeamName = SelectTeam.TEAM_NAME,
                TeamId = SelectTeam.ID
            };

            if (this.BaseDir != null)
            {
                thing.BaseDir = this.BaseDir.POINT_NAME;
            }
            else
            {
                thing.BaseDir = string.Empty;
            }
            // The row joins the list only when the insert succeeds.
            if (TaskInstrumentBLL.Add(thing))
                this.TaskInstrumentList.Add(thing);
        }

        /// <summary>
        /// 删除选中的待测系
        /// </summary>
        public void Delete()
        {
            if (SelectTsInstr == null)
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("NeedSelectSt"));
            else
            {
                // The selected row leaves the list only when the database delete succeeds;
                // SelectTsInstr still refers to it afterwards.
                if (TaskInstrumentBLL.Delete(m => m.ID == SelectTsInstr.ID))
                    TaskInstrumentList.Remove(SelectTsInstr);
            }
        }

        /// <summary>
        /// 更新选中的测系
        /// </summary>
        public void Updata()
        {
            if (SelectTsInstr == null)
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("NeedSelectTs"));
                return;
            }
            if (SelectTeam == null)
            {
                return;
            }
            // The next cycle may not go below the station's highest: with MaxCyc 5, NextCYC 4 is
            // refused without a message and 5 is accepted.
            if (NextCYC < MaxCyc)
            {
                return;
            }
            SelectTsInstr.TeamName = SelectTeam.TEAM_NAME;
            SelectTsInstr.TeamId = SelectTeam.ID;
            SelectTsInstr.NextCYC = this.NextCYC;
            if (BaseDir != null)
            {
                SelectTsInstr.BaseDir = BaseDir.POINT_NAME;
            }
            else
            {
                SelectTsInstr.BaseDir = string.Empty;
            }
            if (TaskInstrumentBLL.Update(SelectTsInstr))
                SelectTsInstr.RisPropertyChanged();
        }

        private int maxCyc;
        /// <summary>
        /// 测站的最大CYC
        /// </summary>
        public int MaxCyc
        {
            get { return maxCyc; }
            set {
                // Setting MaxCyc resets NextCYC to the same value, so 6 gives NextCYC 6, before
                // the maximum itself is stored and notified.
                this.NextCYC = value;
                Set(ref maxCyc, value);
            }
        }

        private CYCInfoBLL cycinfoBll;

        /// <summary>
        /// 得到队下检核点
        /// </summary>
        /// <param name="TeamName"></param>
        /// <returns></returns>
        public List<PointMember> GetPointInTeam(string TeamName)
        {
            // A null or empty team name returns an empty list without a query.
            if (string.IsNullOrEmpty(TeamName))
                return new List<PointMember>();
            List<PointMember> res = new List<PointMember>();
            var bll = new PointMemberBLL(CurrentProject.DBName);
            // List's return value is not checked; whatever list the store passes back through out
            // is returned.
            bll.List(t => t.TEAM_NAME == TeamName, out res);
            return res;
        }
    }
}

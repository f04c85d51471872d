/*
 * Abstract view model behind report output: it offers report handlers supplied by a subclass and
 * collects the user's choices of project, task, cycles, points, team and filters. Selecting a
 * handler runs SetViewModelProperties, which copies its requirements into NeedSelectCyc,
 * NeedUserData and the other flags. SetPropertiesValue later copies the user's choices back into a
 * handler. Refresh needs SelectProj and Task to be set first, for example through SetSelectProj
 * and SetTask, and then loads the project's points, the task's highest cycle and the teams.
 * FilterLevel and AlarmName are kept in step through a static level-to-description table.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 报表输出的顶级视图模型类
    /// </summary>
    public abstract class BaseOutputReportBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// 报表类型
        /// </summary>
        public ObservableRangeCollection<IBaseReportHandler> ReportHandlers { get; } = new ObservableRangeCollection<IBaseReportHandler>();
        /// <summary>
        /// 预警状态
        /// </summary>
        protected static Dictionary<AlarmLeval, string> alarmDescription = new Dictionary<AlarmLeval, string>();
        /// <summary>
        /// Shared by all instances and filled once, together with alarmDescription, in the static
        /// constructor; AlarmNames exposes this same list.
        /// </summary>
        private static List<string> alarmNames { get; } = new List<string>();
        /// <summary>
        /// 预警状态描述
        /// </summary>
        public List<string> AlarmNames => alarmNames;

        /// <summary>
        /// Runs once for the type before first use, filling the static table of AlarmLeval values
        /// with their descriptions and the list of names for display.
        /// </summary>
        static BaseOutputReportBLL()
        {
            DescriptionHelper.GetDescription<AlarmLeval, DescriptionAttribute>(alarmDescription, alarmNames);
        }

        /// <summary>
        /// 选择的报表
        /// </summary>
        private IBaseReportHandler selectReportHandler;
        /// <summary>
        /// Setting null stores it without notification and leaves the flags from the previous
        /// handler; a non-null handler notifies and then has its options copied into the view
        /// model.
        /// </summary>
        public virtual IBaseReportHandler SelectReportHandler
        {
            get { return selectReportHandler; }
            set
            {
                selectReportHandler = value;
                if (value == null)
                {
                    return;
                }
                risPropertyChanged("SelectReportHandler");
                SetViewModelProperties(value);
            }
        }

        /// <summary>
        /// 需要显示点组框
        /// </summary>
        private bool needSelectPointTeam = false;
        public bool NeedSelectPointTeam
        {
            get { return needSelectPointTeam; }
            set
            {
                // Set from the selected handler by SetViewModelProperties, telling the view
                // whether a point team must be chosen.
                Set(ref needSelectPointTeam, value);
            }
        }

        /// <summary>
        /// 用点名代替点号
        /// </summary>
        private bool isUsePointNameReplace = false;

        /// <summary>
        /// 是否替换点号为点名
        /// </summary>
        public bool IsUsePointNameReplace
        {
            get { return isUsePointNameReplace; }
            set
            {
                Set(ref isUsePointNameReplace, value);
            }
        }

        /// <summary>
        /// 过滤级别
        /// </summary>
        private AlarmLeval filterLevel = AlarmLeval.Thrid;
        public AlarmLeval FilterLevel
        {
            get => filterLevel;
            set
            {
                // An unchanged level still raises the notification; this equality check is also
                // what ends the mutual calls with AlarmName.
                if (value == filterLevel)
                {
                    risPropertyChanged("FilterLevel");
                    return;
                }
                filterLevel = value;
                // The dictionary indexer throws KeyNotFoundException if the level has no
                // description. Trace for a new level L: filterLevel becomes L, AlarmName is set to
                // L's description, its setter finds L in the table and sets FilterLevel to L
                // again, which now takes the equal branch and returns.
                AlarmName = alarmDescription[value];
                risPropertyChanged("FilterLevel");
            }
        }

        private string alarmName;
        public string AlarmName
        {
            get => alarmName;
            set
            {
                if (value == alarmName)
                {
                    return;
                }
                alarmName = value;
                // The first level whose description matches becomes FilterLevel; an unknown name
                // changes the text but leaves FilterLevel as it was.
                foreach (var kv in alarmDescription)
                {
                    if (kv.Value == value)
                    {
                        FilterLevel = kv.Key;
                        break;
                    }
                }
                risPropertyChanged("AlarmName");
            }
        }

        /// <summary>
        /// 启用使用转换坐标
        /// </summary>
        private bool isEnableUseCoordinateBase = false;
        /// <summary>
        /// Unlike the Set-based properties, this setter and the one below store the value and raise
        /// the notification directly.
        /// </summary>
        public bool IsEnableUseCoordinateBase
        {
            get { return isEnableUseCoordinateBase; }
            set
            {
                isEnableUseCoordinateBase = value;
                risPropertyChanged("IsEnableUseCoordinateBase");
            }
        }

        /// <summary>
        /// 使用转换坐标
        /// </summary>
        private bool isUseCoordinateBase = false;
        public bool IsUseCoordinateBase
        {
            get { return isUseCoordinateBase; }
            set
            {
                isUseCoordinateBase = value;
                risPropertyChanged("IsUseCoordinateBase");
            }
        }

        /// <summary>
        /// 是否启用使用输出结果过滤
        /// </summary>
        private bool isEnableUseOutputFilter = false;
        public bool IsEnableUseOutputFilter
        {
            get { return isEnableUseOutputFilter; }
            set
            {
                Set(ref isEnableUseOutputFilter, value);
            }
        }

        /// <summary>
        /// 是否使用输出结果过滤
        /// </summary>
        private bool isUseOutputFilter = false;

        public bool IsUseOutputFilter
        {
            get { return isUseOutputFilter; }
            set
            {
                Set(ref isUseOutputFilter, value);
            }
        }

        /// <summary>
        /// 是否启用点名设置为点名
        /// </summary>
        private bool isEnableUsePointNameReplace = false;

        public bool IsEnableUsePointNameReplace
        {
            get { return isEnableUsePointNameReplace; }
            set
            {
                Set(ref isEnableUsePointNameReplace, value);
            }
        }

        /// <summary>
        /// 输出统计图
        /// </summary>
        private bool isOutPutChart = false;
        public bool IsOutPutChart
        {
            get { return isOutPutChart; }
            set
            {
                Set(ref isOutPutChart, value);
            }
        }

        /// <summary>
        /// 启用输出统计图
        /// </summary>
        private bool canOutPutChart = false;

        public bool CanOutPutChart
        {
            get { return canOutPutChart; }
            set
            {
                Set(ref canOutPutChart, value);
            }
        }

        private bool enableRemoveNullRow = false;
        public bool EnableRemoveNullRow
        {
            get => enableRemoveNullRow;
            set { Set(ref enableRemoveNullRow, value); }
        }


        /// <summary>
        /// Tip and UserData start from the localized "Empty" word and are overwritten from each
        /// selected handler.
        /// </summary>
        private string tip = FormatHelper.GetWord("Empty");
        public string Tip
        {
            get { return tip; }
            set
            {
                Set(ref tip, value);
            }
        }


        private bool needSelectCyc = true;
        /// <summary>
        /// 是否需要选择选择周期
        /// </summary>
        public bool NeedSelectCyc
        {
            get => needSelectCyc;
            set
            {
                Set(ref needSelectCyc, value);
            }
        }

        private bool needUserData = false;
        /// <summary>
        /// 需要用户输入的数据
        /// </summary>
        public bool NeedUserData
        {
            get => needUserData;
            set
            {
                Set(ref needUserData, value);
            }
        }

        private string userData = FormatHelper.GetWord("Empty");

        /// <summary>
        /// 用户输入的数据
        /// </summary>
        public string UserData
        {
            get => userData;
            set
            {
                Set(ref userData, value);
            }
        }

        /// <summary>
        /// Supplies the concrete report handlers; reached through GetReportHandlers, which caches
        /// the result.
        /// </summary>
        protected abstract List<IBaseReportHandler> GetHandlers();

        /// <summary>
        /// Cache behind GetReportHandlers; ReportHandlers is the bound copy shown to the user.
        /// </summary>
        protected List<IBaseReportHandler> Handlers = new List<IBaseReportHandler>();

        /// <summary>
        /// TheMaxCYC starts at 1 and the selected range at 0 until Refresh sets all three from the
        /// task's cycle records.
        /// </summary>
        private int maxCyc = 1;
        /// <summary>
        /// 最大周期
        /// </summary>
        public int TheMaxCYC
        {
            get => maxCyc;
            set { Set(ref maxCyc, value); }
        }

        private int selectBeginCyc = 0;
        /// <summary>
        /// 选择的起始周期
        /// </summary>
        public int SelectMinCyc
        {
            get => selectBeginCyc;
            set { Set(ref selectBeginCyc, value); }
        }

        private int selectEndCyc = 0;
        /// <summary>
        /// 选择的结束周期
        /// </summary>
        public int SelectMaxCyc
        {
            get => selectEndCyc;
            set { Set(ref selectEndCyc, value); }
        }

        /// <summary>
        /// 测量的类型
        /// </summary>
        private VarModel varModel;
        /// <summary>
        /// 测量的类型
        /// </summary>
        public VarModel VarModel
        {
            get => varModel; set { Set(ref varModel, value); }
        }

        /// <summary>
        /// 去除空行
        /// </summary>
        private bool removeNullRow = true;
        /// <summary>
        /// 去除空行
        /// </summary>
        public bool RemoveNullRow
        {
            get { return removeNullRow; }
            set
            {
                Set(ref removeNullRow, value);
            }
        }

        /// <summary>
        /// 需要选择剖面类型
        /// </summary>
        private bool needSelectVarModel = false;
        /// <summary>
        /// 需要选择剖面类型
        /// </summary>
        public bool NeedSelectVarModel
        {
            get { return needSelectVarModel; }
            set
            {
                Set(ref needSelectVarModel, value);
            }
        }

        /// <summary>
        /// 选择工程
        /// </summary>
        public TMOSProject SelectProj { get; set; }

        /// <summary>
        /// 点组类别
        /// </summary>
        public ObservableRangeCollection<Team> Teams { get; } = new ObservableRangeCollection<Team>();

        /// <summary>
        /// 选择的点组
        /// </summary>
        private Team selectedTeam;
        public Team SelectedTeam
        {
            get { return selectedTeam; }
            set
            {
                Set(ref selectedTeam, value);
            }
        }

        /// <summary>
        /// 选择的点
        /// </summary>
        private PointNameID[] selectPoints;

        public PointNameID[] SelectPoints
        {
            get { return selectPoints; }
            set
            {
                selectPoints = value;
                // The whole array is replaced at once; Refresh assigns every point of the project
                // here.
                risPropertyChanged("SelectPoints");
            }
        }

        private TMOSTask task;
        /// <summary>
        /// 选择的任务
        /// </summary>
        public TMOSTask Task
        {
            get => task;
            set
            {
                task = value;
                if (value == null)
                {
                    risPropertyChanged("Task");
                    return;
                }
                // A non-null task carries its own coordinate setting into IsUseCoordinateBase; a
                // null task keeps the current value.
                IsUseCoordinateBase = value.IsUseCoordinateBase;
                risPropertyChanged("Task");
            }
        }

        /// <summary>
        /// Sets the property synchronously and returns an already completed task so callers can
        /// await it; SetSelectProj and the cycle setters below follow the same pattern.
        /// </summary>
        public Task SetTask(TMOSTask task)
        {
            Task = task;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// 设置界面属性
        /// </summary>
        /// <param name="value"></param>
        protected virtual void SetViewModelProperties(IBaseReportHandler value)
        {
            // Tip takes the handler's UserDataTips, and UserData is reset to the handler's value,
            // replacing any earlier input; subclasses can override to copy more options.
            NeedSelectVarModel = value.NeedSelectVarModel;
            NeedSelectCyc = value.NeedSelectCyc;
            NeedUserData = value.NeedUserData;
            UserData = value.UserData;
            Tip = value.UserDataTips;
            CanOutPutChart = value.CanOutPutChart;
            IsOutPutChart = value.IsOutPutChart;
            NeedSelectPointTeam = value.NeedSelectPointTeam;
            IsEnableUsePointNameReplace = value.IsEnableUsePointNameReplace;
            IsEnableUseOutputFilter = value.IsEnableUseOutputFilter;
        }

        /// <summary>
        /// 设置传递给生成器的属性
        /// </summary>
        /// <param name="baseReportHandler"></param>
        /// <param name="outputDir"></param>
        protected virtual void SetPropertiesValue(IBaseReportHandler baseReportHandler, string outputDir)
        {
            // The point team comes from Task.TeamId, not from SelectedTeam; with no task, the
            // handler's SelectTask and SelectPointTeam keep their earlier values.
            baseReportHandler.SelectProject = SelectProj;
            if (Task != null)
            {
                baseReportHandler.SelectTask = Task;
                baseReportHandler.SelectPointTeam = Task.TeamId;
            }
            baseReportHandler.VarModel = VarModel;
            baseReportHandler.SelectPoints = SelectPoints;
            baseReportHandler.SelectStartCyc = SelectMinCyc;
            baseReportHandler.SelectEndCyc = SelectMaxCyc;
            baseReportHandler.UserData = UserData;
            baseReportHandler.IsOutPutChart = IsOutPutChart;
            baseReportHandler.IsUsePointNameReplace = IsUsePointNameReplace;
            baseReportHandler.IsUseOutputFilter = IsUseOutputFilter;
            baseReportHandler.FilterLevel = FilterLevel;
            baseReportHandler.IsUseCoordinateBase = IsUseCoordinateBase;
        }

        /// <summary>
        /// 获取报表生成器对象
        /// </summary>
        /// <returns></returns>
        protected List<IBaseReportHandler> GetReportHandlers()
        {
            // GetHandlers runs only while the cache is empty, so later calls return the same
            // handler instances; an empty result makes the next call try again.
            if (Handlers.Count == 0)
            {
                Handlers.AddRange(GetHandlers());
            }

            return Handlers;
        }

        /// <summary>
        /// 刷新指定工程,初始设置播放周期值
        /// </summary>
        public virtual Task<bool> Refresh()
        {
            // Without both a task and a project nothing is loaded and false is returned.
            if (Task == null || SelectProj == null)
            {
                return System.Threading.Tasks.Task.FromResult(false);
            }

            // Handlers join the bound list only while it is empty, so once filled it is not
            // refilled; each handler reports progress through risDisProcess.
            if (ReportHandlers.Count == 0)
            {
                var lstHandlers = GetReportHandlers();
                lstHandlers.ForEach(t => t.ProcessChangeEvent = risDisProcess);
                ReportHandlers.AddRange(lstHandlers);
            }

            //加载成员
            var pmBLL = new PointMemberBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            var pntBLL = new PointNameIDBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };

            // A missing default report team only produces a message; loading continues.
            if (string.IsNullOrEmpty(Task.DefaultReportTeam))
            {
                risMsgBroadCast(FormatHelper.GetWord("ReportPointTeamNoSet"));
            }
            else
            {
                // The warning appears only when the count query succeeds and finds no members; a
                // failed count gives no message.
                if (pmBLL.Count(s => s.TEAM_NAME == Task.DefaultReportTeam, out long co) && co < 1)
                {
                    risMsgBroadCast(FormatHelper.GetWord("The_list_of_report_point_groups_is_empty_please_reset_it"));
                }
            }

            if (!pntBLL.ListAll(out List<PointNameID> pnts))
            {
                risMsgBroadCast(pntBLL.LastException.Message);
                return System.Threading.Tasks.Task.FromResult(false);
            }
            // Every point in the project is selected by default, not only the team's members.
            SelectPoints = pnts.ToArray();

            var cycBLL = new CycInfoBLL(SelectProj.DBName);
            // Takes the highest CYC in the task's cycle records; a failed query broadcasts the
            // exception message and stops with false.
            if (!cycBLL.Max(p => p.CYC, p => p.TaskId == Task.ID, out int maxcyc))
            {
                risMsgBroadCast(cycBLL.LastException.Message);
                return System.Threading.Tasks.Task.FromResult(false);
            }
            TheMaxCYC = maxcyc;
            // The range defaults to the latest cycle only, e.g. a highest cycle of 12 gives start
            // 12 and end 12.
            SelectMinCyc = SelectMaxCyc = TheMaxCYC;

            //其他
            var teamBLL = new TeamBLL(SelectProj.DBName);
            // Teams are replaced only when listing succeeds; otherwise the previous list remains.
            if (teamBLL.ListAllNoFillMember(out List<Team> teams))
            {
                Teams.ReplaceRange(teams);
            }

            //将任务的点组设置为选择点组
            if (Task != null)
            {
                // The team whose name equals the task's DefaultReportTeam is preselected, or null
                // when none matches.
                SelectedTeam = teams.FirstOrDefault(t => t.TEAM_NAME == Task.DefaultReportTeam);
            }
            // All work above runs synchronously, so the returned task is already complete.
            return System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Only stores the project; Refresh must be called afterwards to load data for it.
        /// </summary>
        public Task SetSelectProj(TMOSProject value)
        {
            SelectProj = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// The value is stored as given, without comparing it to TheMaxCYC or SelectMinCyc.
        /// </summary>
        public Task SetSelectMaxCyc(int value)
        {
            SelectMaxCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public Task SetSelectMinCyc(int value)
        {
            SelectMinCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public Task SetTheMaxCYC(int value)
        {
            TheMaxCYC = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

    }
}

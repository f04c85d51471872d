/*
 * Backs a report view over the cycle results held by a shared CYCVBLL, mirroring its cycle range,
 * points, project and task and forwarding its change notifications. refresh builds the Groups
 * tree: first one node per station with the points that appear under it in CycData, then one node
 * per section read from the database. The Filt methods copy CycData and keep only the rows of
 * chosen or selected points, optionally reordered by the task's report team. The Selecte and
 * SelectPs methods set which points are chosen, and FiltPoint chooses points whose rows exceed
 * their alarm limits at FilterLevel. When FiltMulPointOneCyc narrows the cycle range, the next
 * FiltMulPoint re-queries the data first.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using APPTool = AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 报表业务
    /// </summary>
    public class ReportBLL : MsgBroadcaster
    {
        /// <summary>
        /// 计算周期管理器
        /// </summary>
        private readonly CYCVBLL CycVBLL;

        /// <summary>
        /// 计算方法
        /// </summary>
        public ObservableRangeCollection<CalMethodDescriptionAttribute> CalculationMethodDescriptions { get; } = new ObservableRangeCollection<CalMethodDescriptionAttribute>();

        /// <summary>
        /// 分组
        /// </summary>
        public ObservableRangeCollection<SectionName> SectionNames { get; } = new ObservableRangeCollection<SectionName>();

        /// <summary>
        /// 报警等级描述
        /// </summary>
        private static Dictionary<AlarmLeval, string> alarmDescription = new Dictionary<AlarmLeval, string>();

        /// <summary>
        /// 报警等级名称列表
        /// </summary>
        private static List<string> alarmNames { get; } = new List<string>();

        /// <summary>
        /// 报警等级名称列表
        /// </summary>
        public List<string> AlarmNames { get => alarmNames; }

        /// <summary>
        /// 分组
        /// </summary>
        public List<StationTreeNode> Groups { get; } = new List<StationTreeNode>();

        /// <summary>
        /// 分段
        /// </summary>
        private List<PointSection> pointSections { get; } = new List<PointSection>();

        /// <summary>
        /// 是否需要刷新
        /// </summary>
        private bool needRefresh = false;

        static ReportBLL()
        {
            // Runs once, before the class is first used, so the level-to-name map and the name
            // list are shared by every instance; FilterLevel and AlarmName look levels and names
            // up in this map.
            APPTool.DescriptionHelper.GetDescription<AlarmLeval, DescriptionAttribute>(alarmDescription, alarmNames);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cycVBLL"></param>
        public ReportBLL(CYCVBLL cycVBLL)
        {
            CycVBLL = cycVBLL;
            // Forwards calculation method and maximum cycle changes from the shared cycle manager;
            // see ReportBLL_PropertyChanged.
            cycVBLL.PropertyChanged += ReportBLL_PropertyChanged;
            CalculationMethodDescriptions.AddRange(TaskExtend.GetCalDescripitons());
        }

        /// <summary>
        /// 一键刷新报表页
        /// </summary>
        public async Task RefreshAsync()
        {
            // The tree is built on a pool thread, and the Groups notification is raised only after
            // that build has finished.
            await System.Threading.Tasks.Task.Run(() =>
            {
                refresh();
            });
            risPropertyChanged("Groups");
        }

        /// <summary>
        /// 一健刷新
        /// </summary>
        public void refresh()
        {
            // Groups is cleared before the null check, so with no cycle data the tree ends up
            // empty while SectionNames and pointSections keep their previous contents.
            Groups.Clear();
            if (CycData == null)
            {
                return;
            }
            //先按台站分
            List<long> pids = new List<long>(1000);
            OriginalDataBLL data = new OriginalDataBLL(SelectProj.DBName);
            data.MsgBroadCast = risMsgBroadCast;
            foreach (SelectedPoint item in SelectPoints)
            {
                if (!item.IsStation)
                {
                    continue;
                }
                StationTreeNode node = new StationTreeNode(item) { Description = item.POINT_NAME };
                Groups.Add(node);
                pids.Clear();
                // Collects the distinct PointId values of the rows that belong to this station, in
                // the order they first appear; for example, rows with PointIds 5, 7, 5 give [5,
                // 7].
                for (int i = 0; i < CycData.Rows.Count; i++)
                {
                    long sid = Convert.ToInt64(CycData.Rows[i]["StationId"]);
                    if (sid != item.ID)
                    {
                        continue;
                    }
                    long pid = Convert.ToInt64(CycData.Rows[i]["PointId"]);
                    if (!pids.Contains(pid))
                    {
                        pids.Add(pid);
                    }
                }
                foreach (long pi in pids)
                {
                    // Ids not found among SelectPoints are skipped, so a child appears only for a
                    // point that is both in the data and selectable.
                    SelectedPoint point = SelectPoints.Find(t => t.ID == pi);
                    if (point != null)
                    {
                        node.Nodes.Add(new StationTreeNode(point));
                    }
                }
            }

            //再按分组分
            SectionNames.Clear();
            TMOSDbManager<SectionName> dbm = new TMOSDbManager<SectionName>(SelectProj.DBName);
            // Both lookups keep only rows for the current task; when a List call returns false,
            // the collection stays empty after the Clear above.
            if (dbm.List(s => s.TaskId == Task.ID, out List<SectionName> sections))
            {
                SectionNames.AddRange(sections);
            }
            pointSections.Clear();
            PointSectionBLL psm = new PointSectionBLL(SelectProj.DBName);
            if (psm.List(s => s.TaskId == Task.ID, out List<PointSection> ps))
            {
                pointSections.AddRange(ps);
            }
            foreach (SectionName group in SectionNames)
            {
                // Section nodes wrap a placeholder point that carries only the section name, and
                // their children are matched by SectionName text, not by id.
                StationTreeNode node = new StationTreeNode(new SelectedPoint() { POINT_NAME = group.NAME });
                Groups.Add(node);
                foreach (PointSection item in pointSections.Where(s => s.SectionName == group.NAME))
                {
                    SelectedPoint point = SelectPoints.Find(t => t.ID == item.PointId);
                    if (point != null)
                    {
                        node.Nodes.Add(new StationTreeNode(point));
                    }
                }
            }
        }



        /// <summary>
        /// 绑定属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportBLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedCalMethod":
                    risPropertyChanged("SelectedCalMethod");
                    break;

                case "TheMaxCYC":
                    risPropertyChanged("TheMaxCYC");
                    // A new maximum cycle also becomes the selected cycle, which raises SelectCYC
                    // as well.
                    SelectCYC = CycVBLL.TheMaxCYC;
                    break;
            }
        }

        /// <summary>
        /// 可选择的点
        /// </summary>
        public List<SelectedPoint> SelectPoints { get => CycVBLL.SelectPoints; }

        /// <summary>
        /// 选择的计算方法
        /// </summary>
        public CalMethodDescriptionAttribute SelectedCalMethod
        {
            get => CycVBLL.SelectedCalMethod;
            set => CycVBLL.SelectedCalMethod = value;
        }
        private SelectedPoint selectPoint;
        /// <summary>
        /// 选择的点
        /// </summary>
        public SelectedPoint SelectPoint
        {
            get => selectPoint;
            set
            {
                selectPoint = value;
                risPropertyChanged("SelectPoint");
            }
        }

        private DataTable onePointResult;
        /// <summary>
        /// 单点结果
        /// </summary>
        public DataTable OnePointResult
        {
            get
            {
                return onePointResult;
            }
            set
            {
                // A null assignment is ignored, so the previous table and anything bound to it
                // stay in place.
                if (value != null)
                {
                    onePointResult = value;
                    risPropertyChanged("OnePointResult");
                }
            }
        }

        private DataTable mulPointReuslt;

        /// <summary>
        /// 多点结果
        /// </summary>
        public DataTable MulPointReuslt
        {
            get
            {
                return mulPointReuslt;
            }
            set
            {
                // As with OnePointResult, null is ignored and the last multi-point table is kept.
                if (value != null)
                {
                    mulPointReuslt = value;
                    risPropertyChanged("MulPointReuslt");
                }
            }
        }

        /// <summary>
        /// 计算结果
        /// </summary>
        public DataTable CycData => CycVBLL.CycData;

        /// <summary>
        /// 过滤多点结果
        /// </summary>
        [Description("过滤点")]
        public async Task<DataTable> FiltMulPoint()
        {
            // Set by FiltMulPointOneCyc after it narrowed the manager's range to one cycle, so the
            // data are re-queried before this filter runs.
            if (needRefresh)
            {
                await Refresh();
                needRefresh = false;
            }
            if (CycData == null)
            {
                return null;
            }
            // Works on a copy so CycData itself is never trimmed.
            DataTable result = CycData.Copy();
            // The index advances only when a row is kept, because RemoveAt shifts later rows down.
            // For rows A (keep), B (drop), C (keep): A is kept and i becomes 1; B is removed and C
            // moves to index 1, where it is kept; i becomes 2 and the loop ends.
            for (int i = 0; i < result.Rows.Count;)
            {
                // A row survives if any chosen point has the same POINT_NAME; matching is by name,
                // not by id.
                if (!SelectPoints.Exists(p => p.IsChoosed && p.POINT_NAME == result.Rows[i]["POINT_NAME"].ToString()))
                {
                    result.Rows.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            MulPointReuslt = SetOrderByTaskTeam(result);
            return MulPointReuslt;
        }

        /// <summary>
        /// 过滤只有一个周期的多点结果
        /// </summary>
        /// <remarks>
        ///当选择的周期比当前范围的周期大或者小，
        ///就重新按对应的周期查询数据
        /// </remarks>
        /// <returns></returns>
        public async Task<DataTable> FiltMulPointOneCyc()
        {
            DataTable result;
            // The loaded data are reused when the wanted cycle lies inside the current range; with
            // a range of 3..8, SelectCYC 5 reuses the data while SelectCYC 10 re-queries.
            if (CycData != null && SelectCYC >= SelectMinCyc && SelectCYC <= SelectMaxCyc)
            {
                result = CycData.Copy();
            }
            else
            {
                // Narrows the shared manager's range to just the wanted cycle, which changes
                // CycData for every user of CycVBLL; needRefresh makes the next FiltMulPoint
                // reload.
                CycVBLL.SelectMaxCyc = CycVBLL.SelectMinCyc = SelectCYC;
                await CycVBLL.Refresh();
                result = CycData?.Copy();
                needRefresh = true;
            }
            if (result == null)
            {
                return null;
            }

            // Keeps a row only when its point is chosen and its CYC equals SelectCYC, using the
            // same keep-or-remove indexing as FiltMulPoint.
            for (int i = 0; i < result.Rows.Count;)
            {
                if (!SelectPoints.Exists(p => p.IsChoosed && p.POINT_NAME == result.Rows[i]["POINT_NAME"].ToString()))
                {
                    result.Rows.RemoveAt(i);
                }
                else
                {
                    if (Convert.ToInt32(result.Rows[i]["CYC"]) != SelectCYC)
                    {
                        result.Rows.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            // Unlike FiltMulPoint, this result is returned without being stored in MulPointReuslt.
            result = SetOrderByTaskTeam(result);
            return result;
        }

        /// <summary>
        /// 按班组排序
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        private DataTable SetOrderByTaskTeam(DataTable dataTable)
        {
            // When the task has no default report team, or the member query fails, the table is
            // returned in its incoming order.
            if (!string.IsNullOrEmpty(Task.DefaultReportTeam))
            {
                PointMemberBLL bLL = new PointMemberBLL(SelectProj.DBName);
                if (bLL.ExecuteDt(t => t.TEAM_NAME == Task.DefaultReportTeam, out DataTable dt))
                {
                    dataTable = CycBLL.OrderByTeam(dataTable, dt, true);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// 过滤单点观测值
        /// </summary>
        public DataTable FiltOnePoint()
        {
            if (SelectPoint == null)
            {
                return null;
            }
            if (CycData == null)
            {
                return null;
            }
            DataTable result = CycData.Copy();
            for (int i = 0; i < result.Rows.Count;)
            {
                // Single-point filtering compares names with SelectPoint; the chosen flags play no
                // part here.
                if (result.Rows[i]["POINT_NAME"].ToString() != SelectPoint.POINT_NAME)
                {
                    result.Rows.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            OnePointResult = result;
            return OnePointResult;
        }

        private int selectCYC = 0;
        /// <summary>
        /// 选择周期
        /// </summary>
        public int SelectCYC
        {
            get => selectCYC;
            set
            {
                selectCYC = value;
                risPropertyChanged("SelectCYC");
            }
        }

        /// <summary>
        /// 最大周期
        /// </summary>
        public int TheMaxCYC => CycVBLL.TheMaxCYC;

        /// <summary>
        /// 最大周期
        /// </summary>
        public int SelectMaxCyc => CycVBLL.SelectMaxCyc;

        /// <summary>
        /// 最小周期
        /// </summary>
        public int SelectMinCyc => CycVBLL.SelectMinCyc;

        /// <summary>
        /// 项目
        /// </summary>
        public TMOSProject SelectProj => CycVBLL.SelectProj;

        /// <summary>
        /// 任务
        /// </summary>
        public TMOSTask Task => CycVBLL.Task;

        public void SelecteAll(bool isChoosed)
        {
            foreach (var item in SelectPoints)
            {
                item.IsChoosed = isChoosed;
            }
        }
        /// <summary>
        /// 选择关键点
        /// </summary>
        public void SelecteCps()
        {
            foreach (var item in SelectPoints)
            {
                // Overwrites every point's chosen flag, so earlier choices are discarded and only
                // control points end up chosen.
                item.IsChoosed = item.IsControlPoint;
            }
        }

        /// <summary>
        /// 选择监测点
        /// </summary>
        /// <param name="remark"></param>
        public void SelectPs(string remark)
        {
            foreach (var item in SelectPoints)
            {
                // Uses an exact string match on Remark; a null remark chooses the points whose
                // Remark is also null.
                item.IsChoosed = item.Remark == remark;
            }
        }

        /// <summary>
        /// 选择点
        /// </summary>
        /// <param name="section"></param>
        public void SelectPs(SectionName section)
        {
            // Reads pointSections as loaded by the last refresh, so before any refresh no point is
            // chosen; the deferred query is evaluated again for each point.
            IEnumerable<long> ids = pointSections.Where(s => s.SectionName == section.NAME).Select(s => s.PointId);
            foreach (var item in SelectPoints)
            {
                item.IsChoosed = ids.Contains(item.ID);
            }
        }

        /// <summary>
        /// 刷新，重新查询
        /// </summary>
        /// <returns></returns>
        public async Task<bool> Refresh()
        {
            // Re-queries through the shared cycle manager with its current range and returns that
            // call's result flag.
            return await CycVBLL.Refresh();
        }


        /// <summary>
        /// alarmName starts out null and is set only when FilterLevel changes, so AlarmName stays
        /// null until then.
        /// </summary>
        private AlarmLeval filterLevel = AlarmLeval.Thrid;//过滤限差

        /// <summary>
        /// 过滤等级
        /// </summary>
        public AlarmLeval FilterLevel
        {
            get => filterLevel;
            set
            {
                if (value != filterLevel)
                {
                    filterLevel = value;
                    // Setting AlarmName calls back into this setter, but filterLevel already
                    // equals the key it finds, so the inequality check ends the round trip.
                    AlarmName = alarmDescription[value];
                    risPropertyChanged("FilterLevel");
                }
            }
        }

        private string alarmName;
        /// <summary>
        /// 报警等级名称
        /// </summary>
        public string AlarmName
        {
            get => alarmName;
            set
            {
                if (value != alarmName)
                {
                    alarmName = value;
                    // Takes the first level whose name matches; a name with no match leaves
                    // FilterLevel unchanged while AlarmName still takes the new text.
                    foreach (var item in alarmDescription)
                    {
                        if (item.Value == value)
                        {
                            FilterLevel = item.Key;
                            break;
                        }
                    }
                    risPropertyChanged("AlarmName");
                }
            }
        }

        private StationTreeNode selectStation;

        /// <summary>
        /// 测站
        /// </summary>
        public StationTreeNode SelectStation
        {
            get => selectStation;
            set => selectStation = value;
        }

        /// <summary>
        /// 过滤监测点
        /// </summary>
        public async Task FiltPoint()
        {
            // Returns without clearing any choices when the project, task or data are missing.
            if (SelectProj == null || Task == null)
            {
                return;
            }
            if (CycData == null || CycData.Rows.Count == 0)
            {
                return;
            }
            // The group flags and every point's selection are cleared, so only the points found
            // over their limit below stay chosen.
            foreach (var item in Groups)
            {
                item.IsChoosed = false;
            }
            SelecteAll(false);
            // Runs on a pool thread, and the chosen flags of SelectPoints are changed from that
            // thread.
            await System.Threading.Tasks.Task.Run(() =>
            {
                List<DataRow> rows = new List<DataRow>(CycData.Rows.Count);
                for (int i = 0; i < CycData.Rows.Count; i++)
                {
                    rows.Add(CycData.Rows[i]);//副本
                }
                // With a station selected, only rows whose StationName equals that station node's
                // point name are checked.
                if (SelectStation != null)
                {
                    rows = rows.Where(t => t["StationName"].ToString() == SelectStation.Model.POINT_NAME).ToList();
                }
                PointAlarmValueBLL db = new PointAlarmValueBLL(SelectProj.DBName);
                // Loads the alarm limits for this task at the current FilterLevel; points without
                // an entry are never chosen.
                List<PointAlarmValue> pointAlarms = db.GetPointAlarmValue(Task.ID, FilterLevel);
                int rowIndex = 0;
                foreach (DataRow item in rows)
                {
                    long pid = Convert.ToInt64(item["PointId"]);
                    PointAlarmValue pointAlarm = pointAlarms.FirstOrDefault(t => t.PointId == pid);
                    // A point becomes chosen if any one of its rows exceeds its limit, and later
                    // rows never clear that choice.
                    if (pointAlarm != null && pointAlarm.IsCycOverFlow(item))
                    {
                        SelectedPoint point = SelectPoints.FirstOrDefault(t => t.ID == pid);
                        if (point != null)
                        {
                            point.IsChoosed = true;
                        }
                    }
                    // Progress is reported for each row against the filtered row count, then a
                    // final 1 of 1 marks completion.
                    risDisProcess(rows.Count, rowIndex++, FormatHelper.GetWord("ExecutingFilt"));
                }
                risDisProcess(1, 1);
            });
        }

    }
}

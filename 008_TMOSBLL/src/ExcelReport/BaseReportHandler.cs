/*
 * Holds the choices for one report (project, task, cycle range, point team, user data and option
 * flags) and provides the cycle-data helpers that derived report handlers build on. Assigning
 * SelectTask creates the shared cycBLL from the task and SelectProject.DBName, so SelectProject
 * must be set first, and every cycBLL query depends on that order. Data flows from cycBLL queries
 * into DataTables or Cyc lists, which are merged, limited to cycle ranges, reduced to one best row
 * per point, paired with earlier-cycle rows in parallel batches, ordered by point team, or split
 * by alarm limits. Long loops report progress through ProcessChangeEvent.
 */
using AlveTix;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class BaseReportHandler
    {
        public string FileExtend { get; protected set; } = "xlsx";

        private TMOSTask selectTask;

        public Action<int, int, string> ProcessChangeEvent { get; set; }
        /// <summary>
        /// Forwards progress to ProcessChangeEvent as (maximum, current value, message) and does
        /// nothing when no handler is attached.
        /// </summary>
        protected void risProcessChange(int max, int value, string msg)
        {
            if (ProcessChangeEvent != null)
                ProcessChangeEvent(max, value, msg);
        }

        public string FileDir { get; set; }
        public string Introduce { get; set; }
        /// <summary>
        /// 导出时移除空值行
        /// </summary>
        public bool RemoveDBNullRow { get; set; }
        public bool NeedSelectCalMethod { get; protected set; } = false;
        public VarModel VarModel { get; set; }
        public string UserData { get; set; }
        public bool EnableRemoveNullRow { get; protected set; } = false;
        public bool NeedUserData { get; protected set; } = false;
        public string Name { get; protected set; }
        public int SelectStartCyc { get; set; }
        public string Alias { get; set; }
        public AlarmLeval FilterLevel { get; set; }
        public int SelectEndCyc { get; set; }
        public bool NeedSelectCyc { get; protected set; } = true;
        public string UserDataTips { get; protected set; } = string.Empty;
        public bool NeedSelectVarModel { get; protected set; } = false;
        public bool NeedSelectPoints { get; protected set; }
        public bool NeedSelectPointTeam { get; protected set; } = true;
        public PointNameID[] SelectPoints { get; set; }
        public bool IsUseOutputFilter { get; set; }
        public bool IsEnableUseOutputFilter { get; set; }
        /// <summary>
        /// GetTheCycData orders by team only when this is greater than zero, so the default of -1
        /// means no team is selected.
        /// </summary>
        public long SelectPointTeam { get; set; } = -1;//清空点组设置为空值而不是0
        public List<long> NotOutputPoints { get; set; } = new List<long>();
        public bool EnableSelectNotOuputPoints { get; set; } = false;

        public bool IsEnableUsePointNameReplace { get; protected set; } = false;

        public bool IsUseCoordinateBase { get; set; } = false;
        public bool IsEnableUseCoordinateBase { get; set; } = false;

        /// <summary>
        /// 项目
        /// </summary>
        public TMOSProject SelectProject { get; set; }
        /// <summary>
        /// 主任务
        /// </summary>
        public TMOSTask SelectTask { get => selectTask; set { selectTask = value; cycBLL = new CycBLL(value.GetAdjustorName(), SelectProject.DBName); } }
        public bool CanOutPutChart { get; protected set; }
        public bool IsOutPutChart { get; set; }
        public bool IsUsePointNameReplace { get; set; }
        /// <summary>
        /// Created only in the SelectTask setter, so every helper that queries cycles requires
        /// SelectTask to have been assigned.
        /// </summary>
        protected CycBLL cycBLL;
        /// <summary>
        /// Joins the directory, the base name and FileExtend (for example "report" becomes
        /// "report.xlsx"), then lets FileHelper.SetFileNameNoRepeat produce the final path.
        /// </summary>
        protected string GetFileFullName(string FileDir, string FileNameWithOutExtend)
        {
            return FileHelper.SetFileNameNoRepeat(System.IO.Path.Combine(FileDir, FileNameWithOutExtend + "." + FileExtend));
        }
        [Description("获取固定坐标基")]
        private List<ICycCoordinateBase> GetCycCoordinateBase(long taskId, int currentCyc)
        {
            CycFixCoordinateBaseBLL fixBLL = new CycFixCoordinateBaseBLL(SelectProject.DBName);
            if (!fixBLL.Max(t => t.StartUseCyc, t => t.StartUseCyc <= currentCyc && t.TaskId == taskId, out int maxCyc) || maxCyc == 0)
                return new List<ICycCoordinateBase>();
            fixBLL.List(t => t.StartUseCyc == maxCyc && t.TaskId == taskId, out List<CycFixCoordinateBase> fixBases);
            return new List<ICycCoordinateBase>(fixBases);
        }
        /// <summary>
        /// 获取继承值
        /// </summary>
        /// <param name="bindInfos"></param>
        /// <returns></returns>
        [Description("获取继承值")]
        protected List<Cyc> GetInhCyc(List<CycBindingBaseKey> bindInfos)
        {
            int inheritC;
            // GetCountMax returns a string built from the InheritCyc values of the bindings that
            // have InheritAc set; it is only used when it parses as an integer.
            var inhC = bindInfos.Where(t => t.InheritAc).GetCountMax(t => t.InheritCyc);
            List<Cyc> lind = new List<Cyc>(6000);
            var taskId = SelectTask.ID;
            if (int.TryParse(inhC, out inheritC))
            {
                // Loads all records of the selected task at the inherited cycle, which become the
                // inherited input passed to GetInheritAcCyc.
                cycBLL.List(t => t.TaskId == taskId && t.CYC == inheritC, out List<Cyc> inheritCycs);
                lind.AddRange(inheritCycs);
            }
            List<NotExistedAdjustedPoint> notExistedP = new List<NotExistedAdjustedPoint>(1000);
            // The records that have no adjusted point and the eAcCycs output are thrown away; only
            // the returned list reaches the caller.
            return AdjustCycDataBLL.GetInheritAcCyc(SelectProject, SelectTask, bindInfos, lind, notExistedP, out List<Cyc> eAcCycs);
        }
        protected CommonExecuteResult<List<CycBindingBaseKey>> GetBaseCycKey(long taskId, int cyc)
        {
            CycBindingBaseKeyBLL keyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            PointIdBLL pointIdBLL = new PointIdBLL(SelectProject.DBName);
            if (!pointIdBLL.ListAll(out List<PointId> pointIds))
                return new CommonExecuteResult<List<CycBindingBaseKey>>(pointIdBLL.LastException);
            if (!keyBLL.ListALL(cyc, taskId, pointIds, out List<CycBindingBaseKey> keys))
                return new CommonExecuteResult<List<CycBindingBaseKey>>(keyBLL.LastException);
            return new CommonExecuteResult<List<CycBindingBaseKey>>(keys);
        }
        protected List<ICycCoordinateBase> GetBaseCycList(out List<ICycCoordinateBase> fixCoordinateBases, params KeyValuePair<long, int>[] taskCycs)
        {
            fixCoordinateBases = new List<ICycCoordinateBase>(3000);
            List<ICycCoordinateBase> baseCycs = new List<ICycCoordinateBase>(3000);
            foreach (var taskCyc in taskCycs)
            {
                var taskBaseCycs = GetBaseCycList(taskCyc.Key, taskCyc.Value, out List<ICycCoordinateBase> taskFixBases);
                baseCycs.AddRange(taskBaseCycs);
                fixCoordinateBases.AddRange(taskFixBases);
            }
            return baseCycs;
        }
        /// <summary>
        /// 获取基准周期数据
        /// </summary>
        /// <param name="taskId">子任务ID</param>
        /// <returns></returns>
        [Description("获取基准周期数据")]
        protected List<ICycCoordinateBase> GetBaseCycList(long taskId, int startCyc, out List<ICycCoordinateBase> fixCoordinateBases)
        {
            fixCoordinateBases = new List<ICycCoordinateBase>(0);
            List<ICycCoordinateBase> List = new List<ICycCoordinateBase>();
            // Fixed coordinate bases go first in the returned list and are also handed back
            // through the out parameter.
            if (IsUseCoordinateBase)
            {
                fixCoordinateBases = GetCycCoordinateBase(taskId, startCyc);
                List.AddRange(fixCoordinateBases);
            }
            CommonExecuteResult<List<CycBindingBaseKey>> accVars = GetBaseCycKey(taskId, startCyc);
            // If the key lookup fails, the caller still gets the fixed bases, if any, without
            // binding-based data.
            if (!accVars.IsSuccess)
                return List;
            // All candidate cycles are loaded at once, so the loop below only searches memory
            // instead of querying for each point.
            var recentCycDatas = GetBaseCycDatas(taskId, accVars.Content);
            foreach (var item in accVars.Content)
            {
                // Keys whose BaseKey is not numeric add nothing, even though GetBaseCycDatas
                // queried cycle 1 on their behalf.
                if (!int.TryParse(item.BaseKey, out int cyc))
                    continue;
                var baseCycData = recentCycDatas.FirstOrDefault(t => t.PointId == item.PointId && t.CYC == cyc);
                if (baseCycData != null)
                    List.Add(baseCycData);
            }
            return List;
        }
        [Description("获取有可能的基准周期数据")]
        List<Cyc> GetBaseCycDatas(long taskId, List<CycBindingBaseKey> cycBindingBaseKeys)
        {
            // Turns each BaseKey into a cycle number, with non-numeric keys counting as cycle 1,
            // and drops duplicates so each cycle is queried once. For example, keys "3", "3" and
            // "x" query cycles 3 and 1.
            var baseCycs = cycBindingBaseKeys.Select(t => { if (int.TryParse(t.BaseKey, out int c)) return c; else return 1; }).Distinct();
            List<Cyc> List = new List<Cyc>(2000);
            foreach (var baseCyc in baseCycs)
            {
                // A query that fails for one cycle is skipped, and the rest are still returned.
                if (cycBLL.List(t => t.CYC == baseCyc && t.TaskId == taskId, out List<Cyc> list))
                {
                    List.AddRange(list);
                }
            }
            return List;
        }

        /// <summary>
        /// 获取多个周期内数据最优值。recentCycData的数据范围必须大于SelectStartCyc ~ SelectEndCyc
        /// </summary>
        /// <param name="recentCycData"></param>
        /// <returns></returns>
        [Description("获取多个周期内数据最优值。recentCycData的数据范围必须大于SelectStartCyc ~ SelectEndCyc")]
        protected CommonExecuteResult<DataTable> GetMultCycSelectedDataTable(DataTable recentCycData)
        {
            bool isUsedNEMinimum, isUseAcMininum;
            // The flags pick which column is compared: both true gives Ac_dNE, only the NE flag
            // gives This_dNE, only the Ac flag gives Ac_dZ, and neither gives This_dZ.
            GetSelectSettingByUserData(out isUsedNEMinimum, out isUseAcMininum);
            DataTable tableClone = recentCycData.Clone();
            //选择范围内的值复制到选择表中
            for (int i = 0; i < recentCycData.Rows.Count; i++)
            {
                var cyc = Convert.ToInt32(recentCycData.Rows[i]["CYC"]);
                // Keeps rows whose cycle lies within SelectStartCyc to SelectEndCyc, with both
                // ends included.
                if (cyc > SelectEndCyc || cyc < SelectStartCyc)
                    continue;
                tableClone.ImportRow(recentCycData.Rows[i]);
            }
            //点为Key,行数据为value
            Dictionary<long, KeyValuePair<DataRow, double>> dictionary = new Dictionary<long, KeyValuePair<DataRow, double>>();
            for (int i = 0; i < tableClone.Rows.Count; i++)
            {
                DataRow newRow = tableClone.Rows[i];
                KeyValuePair<DataRow, double> oldRow;
                var key = Convert.ToInt64(newRow["PointId"]);
                double selectValue = double.MaxValue;
                if (isUsedNEMinimum && isUseAcMininum)
                    selectValue = Convert.ToDouble(newRow["Ac_dNE"]);
                else if (isUsedNEMinimum && !isUseAcMininum)
                    selectValue = Convert.ToDouble(newRow["This_dNE"]);
                else if (!isUsedNEMinimum && isUseAcMininum)
                    selectValue = Convert.ToDouble(newRow["Ac_dZ"]);
                else
                    selectValue = Convert.ToDouble(newRow["This_dZ"]);
                // Rows are compared by absolute value, so -0.4 beats 0.5.
                selectValue = Math.Abs(selectValue);
                // The first row seen for a point is kept until a later row replaces it.
                if (!dictionary.ContainsKey(key))
                {
                    oldRow = new KeyValuePair<DataRow, double>(newRow, selectValue);
                    dictionary.Add(key, oldRow);
                    continue;
                }
                oldRow = dictionary[key];
                //如果均值中误差为零还是要输出
                if (selectValue < oldRow.Value || Convert.ToDouble(oldRow.Key["dAvgSD"]) == 0)
                    dictionary[key] = new KeyValuePair<DataRow, double>(newRow, selectValue);
            }
            // The result has the schema of the source table and holds exactly one row per PointId
            // found in the selected range.
            DataTable resultTable = tableClone.Clone();
            foreach (var item in dictionary)
                resultTable.ImportRow(item.Value.Key);
            return new CommonExecuteResult<DataTable>(resultTable);
        }

        protected virtual void GetSelectSettingByUserData(out bool isUsedNEMinimum, out bool isUseAcMininum)
        {
            isUsedNEMinimum = true;
            isUseAcMininum = true;
            var spInfos = UserData.Split(new char[]{ ','}, StringSplitOptions.RemoveEmptyEntries);
            if (spInfos.Length > 1)
            {
                int acValue;
                if (int.TryParse(spInfos[0], out acValue))
                {
                    if (acValue == 0)
                        isUseAcMininum = false;
                }
                int neValue;
                if (int.TryParse(spInfos[1], out neValue))
                {
                    if (neValue == 1)
                        isUsedNEMinimum = false;
                }
            }
        }

        protected DataTable GetMultiTaskDataTable(List<TaskExcelSelection> selections, IEnumerable<BasePointNameResetSetting> pointNameResetSettings)
        {
            // The merged table is ordered by the selected point team through OrderByTeam, even
            // when SelectPointTeam still holds its default.
            DataTable messut = GetMultiTaskDataTable(selections);
            //按导出点组的顺序排序
            return OrderByTeam(messut, pointNameResetSettings);
        }
        protected DataTable GetMultiTaskDataTable(List<TaskExcelSelection> selections)
        {
            DataTable dataTable = null;
            foreach (var item in selections)
            {
                var tid = item.Task.ID;
                var cyc = item.OutPutCyc;
                if (!cycBLL.ExecuteDt(t => t.TaskId == tid && t.CYC == cyc, out DataTable tableT))
                    continue;
                if (dataTable == null)
                {
                    // The first table loaded becomes the result itself, and later tables' rows are
                    // imported into it, with columns matched by name.
                    dataTable = tableT;
                    continue;
                }
                for (int i = 0; i < tableT.Rows.Count; i++)
                {
                    dataTable.ImportRow(tableT.Rows[i]);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// 查询获取最近周期数据
        /// </summary>
        /// <param name="taskCycs">ID和周期</param>
        /// <returns></returns>
        protected DataTable GetRecentCycData(KeyValuePair<long, int> taskCycs)
        {
            return GetRecentCycData(new KeyValuePair<long, int>[] { taskCycs });
        }
        /// <summary>
        /// 查询获取最近周期数据
        /// </summary>
        /// <param name="taskCycs">ID和周期</param>
        /// <returns></returns>
        protected DataTable GetRecentCycData(KeyValuePair<long, int>[] taskCycs)
        {
            DataTable dataTable = null;
            foreach (var item in taskCycs)
            {
                var tid = item.Key;
                // Each pair covers six cycles, from the given cycle minus 5 up to and including
                // it. For example, cycle 12 loads cycles 7 to 12. The merged table is null when no
                // query succeeds.
                var minCyc = item.Value - 5;
                var maxCyc = item.Value;
                if (!cycBLL.ExecuteDt(t => t.TaskId == tid && t.CYC >= minCyc && t.CYC <= maxCyc, out DataTable tableT))
                    continue;
                if (dataTable == null)
                {
                    dataTable = tableT;
                    continue;
                }
                for (int i = 0; i < tableT.Rows.Count; i++)
                {
                    dataTable.ImportRow(tableT.Rows[i]);
                }
            }
            return dataTable;
        }
        /// <summary>
        /// 根据所选点组进行排序。点名替换的作用是，防止点组中的点在dt中是用了错误的点名的。
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="pointNameResetSettings"></param>
        /// <returns></returns>
        [Description("根据所选点组进行排序。点名替换的作用是，防止点组中的点在dt中是用了错误的点名的。")]
        protected DataTable OrderByTeam(DataTable dt, IEnumerable<BasePointNameResetSetting> pointNameResetSettings)
        {
            PointMemberBLL pmBLL = new PointMemberBLL(SelectProject.DBName);
            long tname = SelectPointTeam;
            if (pmBLL.ExecuteDt(t => t.TeamId == tname, out DataTable pms))
                return CycBLL.EmptableOrderByTeam(dt, pms, !RemoveDBNullRow, pointNameResetSettings);
            return dt;
        }
        [Description("根据所选点组进行排序。点名替换的作用是，防止点组中的点在dt中是用了错误的点名的。")]
        protected List<Cyc> OrderByTeam(List<Cyc> dt, IEnumerable<BasePointNameResetSetting> pointNameResetSettings)
        {
            PointMemberBLL pmBLL = new PointMemberBLL(SelectProject.DBName);
            long tname = SelectPointTeam;
            if (pmBLL.List(t => t.TeamId == tname, out List<PointMember> pms))
                return CycBLL.EmptableOrderByTeam(dt, pms, !RemoveDBNullRow, pointNameResetSettings);
            return dt;
        }

        protected DataTable GetTheCycData(DataTable recentCycDatas, List<ReportPointNameReplace> pnReplaces, params KeyValuePair<long, int>[] taskCycs)
        {
            DataTable theCycDatas = recentCycDatas.Clone();
            foreach (var item in taskCycs)
            {
                long t = item.Key;
                int c = item.Value;
                for (int i = 0; i < recentCycDatas.Rows.Count; i++)
                {
                    var cyc = Convert.ToInt32(recentCycDatas.Rows[i]["CYC"]);
                    var taskName = Convert.ToInt64(recentCycDatas.Rows[i]["TaskId"]);
                    if (c == cyc && t == taskName)
                        theCycDatas.ImportRow(recentCycDatas.Rows[i]);
                }
            }
            if (SelectPointTeam > 0)
                theCycDatas = OrderByTeam(theCycDatas, pnReplaces);
            return theCycDatas;
        }
        /// <summary>
        /// 查询获取上一周期数据
        /// </summary>
        /// <param name="dt">本周期数据</param>
        /// <param name="recentCycData">过去几个周期的数据</param>
        /// <returns></returns>
        [Description("查询获取上一周期数据")]
        protected Task<List<DataRow>>[] GetLastCycDataAsync(DataTable dt, DataTable recentCycData)
        {
            if (dt.Rows.Count == 0)
                return new Task<List<DataRow>>[0];
            List<List<KeyValuePair<long, int>>> points = new List<List<KeyValuePair<long, int>>>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A new batch starts when the last one has reached its initial capacity of 200.
                // Adding at most that many items never grows the capacity, so the check caps every
                // batch at 200.
                if (points.Count == 0 || points[points.Count - 1].Count >= points[points.Count - 1].Capacity)
                    points.Add(new List<KeyValuePair<long, int>>(200));
                points[points.Count - 1].Add(new KeyValuePair<long, int>(Convert.ToInt64(dt.Rows[i]["PointId"]), Convert.ToInt32(dt.Rows[i]["CYC"])));
            }
            Task<List<DataRow>>[] tasks = new Task<List<DataRow>>[points.Count];
            int k = 0;
            foreach (var cycs in points)
            {
                tasks[k++] = GetLastData(recentCycData, cycs);
            }
            return tasks;
        }
        protected async Task<List<DataRow>> GetLastData(DataTable recentCycData, List<KeyValuePair<long, int>> lastcycs)
        {
            List<DataRow> lastCycDatas = new List<DataRow>(lastcycs.Count);
            await Task.Run(() =>
            {
                foreach (var item in lastcycs)
                {
                    long p = item.Key;
                    int c = item.Value;
                    List<DataRow> tempRows = new List<DataRow>(5);

                    for (int i = 0; i < recentCycData.Rows.Count; i++)
                    {
                        var row = recentCycData.Rows[i];
                        var pid = Convert.ToInt64(row["PointId"]);
                        var cyc = Convert.ToInt32(row["CYC"]);
                        // Only strictly earlier cycles count; a row at the same cycle is never
                        // treated as its own previous value.
                        if (pid == p && cyc < c)
                        {
                            tempRows.Add(row);
                        }
                    }
                    if (tempRows.Count == 0)
                        continue;
                    // This starting value is always replaced on the first pass below, because any
                    // difference is smaller than int.MaxValue.
                    DataRow lastRow = tempRows[tempRows.Count - 1];
                    int minD = int.MaxValue;
                    foreach (var row in tempRows)
                    {
                        var cyc = Convert.ToInt32(row["CYC"]);
                        var d = c - cyc;
                        // The strict comparison keeps the first of several rows at equal distance.
                        // For example, a point at cycle 10 with earlier rows at cycles 7 and 9
                        // gets the row at cycle 9.
                        if (d < minD)
                        {
                            minD = d;
                            lastRow = row;
                        }
                    }
                    lastCycDatas.Add(lastRow);
                }
            });

            return lastCycDatas;
        }

        [Description("超过预警值得就移除该行")]
        protected DataTable GetOverFlowRows(List<PointAlarmValue> pointAlarmValues, DataTable cycTable, bool removeOverFlowRow)
        {
            DataTable overflowRows = cycTable.Clone();
            //限差超限处理
            for (int i = 0; i < cycTable.Rows.Count;)
            {
                // The maximum passed here shrinks as rows are removed, so progress is measured
                // against the current row count.
                risProcessChange(cycTable.Rows.Count, i, FormatHelper.GetWord("ExecutingFilt"));
                var newDataRow = cycTable.Rows[i];
                var pointName = newDataRow["POINT_NAME"].ToString();
                var pv = pointAlarmValues.FirstOrDefault(t => t.POINT_NAME == pointName);
                if (pv == null)
                {
                    i++;
                    continue;
                }
                if (pv.IsCycOverFlow(newDataRow))
                {
                    overflowRows.ImportRow(cycTable.Rows[i]);
                    if (removeOverFlowRow)
                    {
                        cycTable.Rows.RemoveAt(i);
                        continue;
                    }
                }
                i++;
            }
            return overflowRows;
        }
    }
}

/*
 * Builds and stores per-cycle summary statistics for a selected project and task, and maintains
 * that task's cycle numbering by deleting cycles, closing gaps in the numbering and merging
 * several cycles into one. SetSelectProj must run before SetTask, because SetTask reads the
 * project's DBName to create one data-access object per table, all wired to this instance's
 * broadcast callback. Long operations run on a thread-pool thread through Task.Run and report
 * progress through risDisProcess, while property setters raise change notifications through
 * risPropertyChanged. After cycle data changes, stored summary rows for the affected range are
 * deleted so that the next Refresh recomputes them.
 */
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.DataBrowseBLL
{
    public class DataSummyBLL : MsgBroadcaster, IRefresh
    {
        TMOS_DAL.MODEL.TMOSTask task;
        public TMOS_DAL.MODEL.TMOSTask Task { get => task; set { task = value;risPropertyChanged("Task"); } }
        /// <summary>
        /// Stores the task and, for a non-null task, rebuilds every data-access object against
        /// SelectProj.DBName, so SelectProj must already be set or this throws. A null task returns
        /// early and leaves the previous objects in place. The cycle selection for deletion is
        /// cleared so choices made for one task do not carry over to the next.
        /// </summary>
        public System.Threading.Tasks.Task SetTask(TMOSTask task)
        {
            Task = task;
            if (Task == null)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
            var dbname = SelectProj.DBName;
            summyBLL = new(dbname) { MsgBroadCast = risMsgBroadCast };
            mbll = new OriginalDataBLL(dbname) { MsgBroadCast = risMsgBroadCast };
            sbll = new StudyPointBLL(dbname) { MsgBroadCast = risMsgBroadCast };
            chbll = new ChBLL(dbname) { MsgBroadCast = risMsgBroadCast };
            // The five CycBLL instances share one type and differ only in TableName, so each one
            // reads and writes a different result table.
            dirCycbll = new CycBLL(dbname) { TableName = "TMOS_cycquasisteady", MsgBroadCast = risMsgBroadCast };
            OuasiCycbll = new CycBLL(dbname) { TableName = "TMOS_traverseinfer", MsgBroadCast = risMsgBroadCast };
            PoorCycbll = new CycBLL(dbname) { TableName = "TMOS_simplequasisteady", MsgBroadCast = risMsgBroadCast };
            sigmaCycbll = new CycBLL(dbname) { TableName = "TMOS_settlementfitting", MsgBroadCast = risMsgBroadCast };
            simpleCycbll = new CycBLL(dbname) { TableName = "TMOS_sigmaquasisteady", MsgBroadCast = risMsgBroadCast };
            CycInfobll = new CycInfoBLL(dbname) { MsgBroadCast = risMsgBroadCast };
            errorPointbll = new ErrorPointBLL(dbname) { MsgBroadCast = risMsgBroadCast };
            DeleteSpecificCycs.Clear();
            return System.Threading.Tasks.Task.CompletedTask;
        }
        /// <summary>
        /// These setters only assign a value and return a completed task, so callers can await them
        /// in the same way as the real operations.
        /// </summary>
        public System.Threading.Tasks.Task SetSelectProj(TMOSProject value)
        {
            SelectProj = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }
        public System.Threading.Tasks.Task SetSelectMaxCyc(int value)
        {
            SelectMaxCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }
        public System.Threading.Tasks.Task SetSelectMinCyc(int value)
        {
            SelectMinCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }
        public System.Threading.Tasks.Task SetTheMaxCYC(int value)
        {
            TheMaxCYC = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }
        //分部合并需要更新的数据的BLL


        #region  域属性
        private OriginalDataBLL mbll;
        private StudyPointBLL sbll;
        private ChBLL chbll;
        private CycBLL dirCycbll;
        private CycBLL PoorCycbll;
        private CycBLL OuasiCycbll;
        private CycBLL sigmaCycbll;
        private CycBLL simpleCycbll;
        private CycInfoBLL CycInfobll;
        private ErrorPointBLL errorPointbll;
        public DataTable SummyList { get => summyList; set { summyList = value; risPropertyChanged("SummyList"); } }

        private DataTable summyList;
        #region 统计的最大周期
        public TMOSProject SelectProj { get; set; }

        /// <summary>
        /// The inclusive cycle range that Refresh summarises and that the summary deletions after
        /// delete, merge and ReSummy clear.
        /// </summary>
        public int SelectMinCyc { get; set; } = 1;
        public int SelectMaxCyc { get; set; } = 10;
        #endregion
        /// <summary>
        /// Upper cycle bound for renumbering, and the progress total while checking control-point
        /// counts.
        /// </summary>
        public int TheMaxCYC { get => theMaxCYC; set { theMaxCYC = value; risPropertyChanged("TheMaxCYC"); } }
        private int theMaxCYC;
        /// <summary>
        /// Set while refresh runs, so a second call returns at once instead of recomputing the same
        /// summaries.
        /// </summary>
        private bool searching { get; set; } = false;

        #region 周期删除
        /// <summary>
        /// A cycle whose observed control points number fewer than this is deleted when
        /// DeleteCycWhileCpCountNotEnought is set.
        /// </summary>
        public int MinCpCount { get; set; } = 3;
        private bool deleteSpecificCyc = false;
        private bool deleteCycWhileCpCountNotEnought = false;
        /// <summary>
        /// When true, the numbering is closed up from the lowest chosen cycle after a deletion.
        /// </summary>
        public bool ArrangeCycAfterDel { get; set; } = true;

        #endregion
        private SummyBLL summyBLL;
        #endregion

        #region 属性

        /// <summary>
        /// Names of the Summy columns to display, in display order.
        /// </summary>
        public static List<string> SummyDisplayColumns { get; } =
            [nameof(Summy.CYC),
            nameof(Summy.StationCount),
            nameof(Summy.CH),
            nameof(Summy.count),
            nameof(Summy.pCount),
            nameof(Summy.CpCount),
            nameof(Summy.PublicPointCount),
            nameof(Summy.OppObsStationCount),
            nameof(Summy.SupplePointCount),
            nameof(Summy.Time)
            ];
        #endregion
        /// <summary>
        /// 刷新普通统计显示
        /// </summary>
        public async Task<bool> Refresh()
        {
            // Runs the synchronous refresh on a pool thread; the result is true even when refresh
            // returned early because of missing state or a running search.
            await System.Threading.Tasks.Task.Run(refresh);
            return true;
        }
        /// <summary>
        /// Gets the IDs of the control points, asks summyBLL to compute the summary for each cycle
        /// in the selected range, then reads the stored summary rows back in ascending CYC order
        /// into SummyList.
        /// </summary>
        void refresh()
        {
            if (SelectProj is null) return;
            if (Task is null) return;
            if (searching) return;
            searching = true;
            try
            {
            // If the control-point query fails, nothing is computed; the finally block still
            // clears searching.
            if (!sbll.SelectDistinct(c => c.ID, c => c.IsControlPoint == true, out var pointIDs)) return;//获取测站点ID
            int ch = 1;
            // The progress total is the difference of the bounds, and ch counts up from 1 once for
            // each cycle.
            int cp = SelectMaxCyc - SelectMinCyc;
            List<Task> ts = new();
            for (int i = SelectMinCyc; i <= SelectMaxCyc; i++)
            {
                risDisProcess(cp, ch++, FormatHelper.GetWord("ExecutingQuery"));
                // Keeps at most ten summary tasks pending at once. For cycles 1 to 25, tasks for
                // 1–10 start; at cycle 11 that batch is waited for and cleared, then 11–20 run,
                // and the last batch 21–25 is waited for after the loop.
                if (ts.Count < 10)
                {
                    ts.Add(summyBLL.CheckSumeryAsyn(i, Task.ID, pointIDs));
                }
                else
                {
                    ts.ForEach(t => t.Wait());
                    ts.Clear();
                    ts.Add(summyBLL.CheckSumeryAsyn(i, Task.ID, pointIDs));
                }
            }
            ts.ForEach(t => t.Wait());
            ts.Clear();
            var TaskId = Task.ID;
            // Reading the rows back only after every task has finished means SummyList shows the
            // whole range at once.
            if (summyBLL.ExecuteDtAsc(d => d.CYC >= SelectMinCyc && d.CYC <= SelectMaxCyc && d.TaskId == TaskId, t => t.CYC, out var dt))
                SummyList = dt;
            }
            finally { searching = false; }
        }
        /// <summary>
        /// Drops the stored summaries for the selected range of this task so that Refresh has to
        /// recompute them from the data.
        /// </summary>
        public async void ReSummy()
        {
            if (Task is null) return;
            var TaskId = Task.ID;
            summyBLL.Delete(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == TaskId);
            await Refresh();
        }
        /// <summary>
        /// 周期整理
        /// </summary>
        /// <returns></returns>
        public async Task ArrangementCycIndex(int beginCyc)
        {
            // Renumbers cycles from beginCyc up to TheMaxCYC on a pool thread, then refreshes the
            // summary.
            if (Task is null || SelectProj is null) { return; }
            await System.Threading.Tasks.Task.Run(() => arrangementCycIndex(beginCyc));

            #region 统计
            await Refresh();
            #endregion
        }
        /// <summary>
        /// Instance wrapper that passes the current bound, task, database and progress callback to
        /// the static method.
        /// </summary>
        void arrangementCycIndex(int beginCyc)
        {
            ArrangementCycIndex(beginCyc, TheMaxCYC, Task.ID, SelectProj.DBName, risDisProcess);
        }
        /// <summary>
        /// Closes gaps in the cycle numbering of one task. Cycle i is checked for original-data
        /// rows; if it has rows i advances, and if it is empty every table's cycles above i move
        /// down by one and i is checked again. Example: cycles 1, 2, 4, 5 with maxCyc 5 and
        /// beginCyc 1. Cycle 3 is empty, so 4 and 5 become 3 and 4 and MaxCYC drops to 4; cycle 3
        /// now has data, i becomes 4 and the loop ends.
        /// </summary>
        public static void ArrangementCycIndex(int beginCyc, int maxCyc, long taskId, string db, Action< int,int, string> processDis = null)
        {
            var cyc = beginCyc;
            var MaxCYC = maxCyc;
            var TaskID = taskId;
            OriginalDataBLL originalDataBLL = new(db);
            CycInfoBLL cycInfoBLL = new(db);
            ErrorPointBLL errorPointBLL = new(db);
            ChBLL chBLL = new(db);
            CycBLL quasiSteadyCycBLL = new(db) { TableName = "TMOS_cycquasisteady" };
            CycBLL traverseInferCycBLL = new(db) { TableName = "TMOS_traverseinfer" };
            CycBLL simpleQuasiSteadyCycBLL = new(db) { TableName = "TMOS_simplequasisteady" };
            CycBLL settlementFittingCycBLL = new(db) { TableName = "TMOS_settlementfitting" };
            CycBLL sigmaQuasiSteadyCycBLL = new(db) { TableName = "TMOS_sigmaquasisteady" };
            #region 整理周期
            int i = cyc;
            int step = 1;
            while (i < MaxCYC)
            {
                processDis?.Invoke(MaxCYC, step++, FormatHelper.GetWord("ExecutingSetPeriodIndex"));
                // A failed count query stops the renumbering at this cycle.
                if (!originalDataBLL.Count(d => d.CYC == i && d.TaskId == TaskID, out long count)) break;
                if (count != 0) { i++; continue; }
                // Cycle-info and error-point rows shift after the original-data shift succeeds,
                // and the five result tables shift only if the CH table shift also succeeds.
                if (originalDataBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID))
                {
                    cycInfoBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                    errorPointBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                    if (chBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID))
                    {
                        quasiSteadyCycBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                        traverseInferCycBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                        simpleQuasiSteadyCycBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                        settlementFittingCycBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                        sigmaQuasiSteadyCycBLL.Update(c => c.CYC, c => c.CYC - 1, c => c.CYC > i && c.TaskId == TaskID);
                    }
                }
                // Each empty cycle found shortens the range by one, so the loop ends even on
                // passes where i does not advance.
                MaxCYC = MaxCYC - 1;
            }
            // A 1 of 1 progress call with the "Empty" text resets the progress display.
            processDis?.Invoke(1,1, FormatHelper.GetWord("Empty"));
            #endregion
        }
        public bool DeleteSpecificCyc { get => deleteSpecificCyc; set { deleteSpecificCyc = value; risPropertyChanged("DeleteSpecificCyc"); } }
        public bool DeleteCycWhileCpCountNotEnought { get => deleteCycWhileCpCountNotEnought; set { deleteCycWhileCpCountNotEnought = value; risPropertyChanged("DeleteCycWhileCpCountNotEnought"); } }
        /// <summary>
        /// Cycles chosen for deletion; their minimum and maximum also bound the control-point
        /// check.
        /// </summary>
        public List<int> DeleteSpecificCycs { get; } = new List<int>();
        /// <summary>
        /// 删除周期
        /// </summary>
        public async Task DeleteCyc()
        {
            await System.Threading.Tasks.Task.Run(deleteCyc);
        }
        /// <summary>
        /// An empty selection does nothing. The control-point mode takes priority over the plain
        /// mode and checks every cycle from the minimum to the maximum of the list, not only the
        /// listed ones: the list {3, 7} checks cycles 3 to 7. Either mode can renumber from the
        /// lowest chosen cycle and then clears the summaries of the selected range.
        /// </summary>
        void deleteCyc()
        {
            if (DeleteSpecificCycs.Count == 0) { return; }
            var MinCyc = DeleteSpecificCycs.Min();
            var MaxCyc = DeleteSpecificCycs.Max();
            if (DeleteCycWhileCpCountNotEnought)
            {
                DeleteCyCWhileCpCountLessThan(MinCyc, MaxCyc, MinCpCount);
                if (ArrangeCycAfterDel)
                {
                    arrangementCycIndex(MinCyc);
                }
                // Task is read without a null check here, so a task must be set before deleting.
                var taskId = Task.ID;
                summyBLL.Delete(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == taskId);
            }
            else if (DeleteSpecificCyc)
            {
                DeleteSpecificCyC(DeleteSpecificCycs);
                if (ArrangeCycAfterDel)
                {
                    arrangementCycIndex(MinCyc);
                }
                var taskId = Task.ID;
                summyBLL.Delete(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == taskId);
            }
        }

        /// <summary>
        /// 删除控制点数量少于指定值周期的数据
        /// </summary>
        /// <param name="beginCyc">起始周期</param>
        /// <param name="endCyc">终止周期</param>
        /// <param name="MinCpCount">最小控制点数量</param>
        private void DeleteCyCWhileCpCountLessThan(int beginCyc, int endCyc, int MinCpCount)
        {
            if (Task is null) { return; }
            // Control-point names come from the study-point table and are not limited to one
            // cycle.
            if (!sbll.SelectDistinct(p => p.POINT_NAME, p => p.IsControlPoint == true, out var cps)) return;

            for (int cyc = beginCyc; cyc <= endCyc; cyc++)
            {
                // For each cycle, counts the distinct point names observed for this task that are
                // control points. With MinCpCount 3, a cycle that observed control points A and B
                // plus an ordinary point C counts 2 and is deleted. If the query fails, the cycle
                // is kept, but progress is still reported.
                if (mbll.SelectDistinct(P => P.POINT_NAME, P => P.CYC == cyc && P.TaskId == Task.ID, out var tcps))
                {
                    int count = 0;
                    foreach (var item in tcps)
                    {
                        if (cps.Contains(item))
                        {
                            count++;
                        }
                    }
                    if (count < MinCpCount)
                    {
                        DeleteCyc(cyc);
                    }
                }
                // Progress uses TheMaxCYC as the total and cyc + 1 as the position.
                risDisProcess(TheMaxCYC, cyc + 1, FormatHelper.GetFormatString(
                    "ExecutingCheckPeriodDatasFormat", cyc));
            }
            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
        }
        /// <summary>
        /// 删除指定周期
        /// </summary>
        /// <param name="Cycs"></param>
        private void DeleteSpecificCyC(List<int> Cycs)
        {
            // Deletes the cycles in list order; a duplicate entry only repeats deletes that match
            // nothing.
            if (Task is null) { return; }
            for (int i = 0; i < Cycs.Count; i++)
            {
                var cyc = Cycs[i];
                DeleteCyc(cyc);
                risDisProcess(Cycs.Count, i + 1, FormatHelper.GetFormatString(
               "ExecutingDeletePeriodDatasFormat", cyc));
            }
            risDisProcess(1, 1, FormatHelper.GetWord("Empty"));
        }
        /// <summary>
        /// Removes one cycle of the current task from the original, CH, cycle-info, error-point,
        /// result and summary tables. Later cycles keep their numbers; renumbering is a separate
        /// step.
        /// </summary>
        private void DeleteCyc(int cyc)
        {
            var TaskID = Task.ID;
            mbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            chbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            CycInfobll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            errorPointbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            OuasiCycbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            dirCycbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            PoorCycbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            simpleCycbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            sigmaCycbll.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
            summyBLL.Delete(d => d.CYC == cyc && d.TaskId == TaskID);
        }
        #region 分部合并

        /// <summary>
        /// 周期合并
        /// </summary>
        public async Task CombineCycData(List<int> cycs)
        {
            if (SelectProj is null || Task is null) { return; }
            // Only the list-based merge runs here; afterwards the summaries are cleared from the
            // lowest to the highest merged cycle.
            if (cycs.Count < 1) { return; }
            await System.Threading.Tasks.Task.Run(() => combineCycData(cycs));
            int maxCyc = cycs.Max();
            int minCyc = cycs.Min();
            var taskId = Task.ID;
            summyBLL.Delete(t => t.CYC >= minCyc && t.CYC <= maxCyc && t.TaskId == taskId);
        }
        /// <summary>
        /// Merges a contiguous range into its lowest cycle. For each station it raises the CH of
        /// each successive cycle by the number of distinct CH values counted so far, then moves the
        /// whole range to the lowest cycle and shifts later cycles down. Example: range 2–4 with CH
        /// 1, 2 in each cycle. Cycle 3 becomes 3, 4 and cycle 4 becomes 5, 6; all become cycle 2,
        /// and cycle 5 becomes 3.
        /// </summary>
        [Description("周期合并")]
        void combineCycData(int SelectMinCombineCyc, int SelectMaxCombineCyc)
        {
            if (!mbll.SelectDistinct(c => c.StationId, c => c.CYC >= SelectMinCombineCyc && c.CYC <= SelectMaxCombineCyc, out var stationIds))
            { return; }
            var cycRange = SelectMaxCombineCyc - SelectMinCombineCyc;
            int ch = 1;
            bool isSuc = false;
            foreach (long st in stationIds)
            {
                int stChCount = 0;
                for (int i = SelectMinCombineCyc; i <= SelectMaxCombineCyc; i++)
                {
                    isSuc = mbll.Update(c => c.CH, c => c.CH + stChCount, c => c.CYC == i && c.StationId == st && c.TaskId == Task.ID);
                    // A failed update moves on to the next cycle without adding this cycle's CH
                    // count.
                    if (!isSuc) continue;
                    isSuc = chbll.Update(c => c.CH, c => c.CH + stChCount, c => c.CYC == i && c.StationId == st && c.TaskId == Task.ID);
                    if (!isSuc) continue;
                    isSuc = errorPointbll.Update(c => c.CH, c => c.CH + stChCount, c => c.CYC == i && c.StationId == st && c.TaskId == Task.ID);
                    if (!isSuc) continue;
                    if (mbll.SelectDistinct(c => c.CH, c => c.CYC == i && c.StationId == st && c.TaskId == Task.ID, out var chs))
                        stChCount += chs.Count;
                    risDisProcess(stationIds.Count * cycRange, ch++, FormatHelper.GetWord("ExecutingSetRoundIndex"));
                }
            }
            // Each table update returns on failure, which leaves the later steps undone.
            isSuc = mbll.Update(c => c.CYC, SelectMinCombineCyc, c => c.CYC >= SelectMinCombineCyc && c.CYC <= SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = CycInfobll.Update(c => c.CYC, SelectMinCombineCyc, c => c.CYC >= SelectMinCombineCyc && c.CYC <= SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = chbll.Update(c => c.CYC, SelectMinCombineCyc, c => c.CYC >= SelectMinCombineCyc && c.CYC <= SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = errorPointbll.Update(c => c.CYC, SelectMinCombineCyc, c => c.CYC >= SelectMinCombineCyc && c.CYC <= SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }

            // cycRange is max minus min, which is the number of cycle numbers freed by the merge.
            isSuc = mbll.Update(c => c.CYC, c => c.CYC - cycRange, c => c.CYC > SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = CycInfobll.Update(c => c.CYC, c => c.CYC - cycRange, c => c.CYC > SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = chbll.Update(c => c.CYC, c => c.CYC - cycRange, c => c.CYC > SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }
            isSuc = errorPointbll.Update(c => c.CYC, c => c.CYC - cycRange, c => c.CYC > SelectMaxCombineCyc && c.TaskId == Task.ID);
            if (!isSuc) { return; }

            isSuc = summyBLL.Delete(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == Task.ID);
        }


        /// <summary>
        /// 合并周期以前后合并后的最大CH为准
        /// </summary>
        /// <param name="cycs"></param>
        void combineCycData(List<int> cycs)
        {
            // Merges the listed cycles into the highest listed cycle that has original data. Each
            // of the other cycles is renumbered so that its rounds continue above that station's
            // highest CH, then its rows are deleted and written back under the target cycle.
            if (cycs.Count == 0) { return; }
            List<CycData> datas = new(cycs.Count);
            var mcyc = int.MinValue;
            CycData combineToCycDatas = null;
            var taskId = Task.ID;
            foreach (var cyc in cycs)
            {
                CycData cycData = new() { Cyc = cyc };
                if (mbll.List(t => t.CYC == cyc && t.TaskId == taskId, out var list))
                {
                    cycData.OriginalDatas.AddRange(list);
                }
                if (CycInfobll.List(t => t.CYC == cyc && t.TaskId == taskId, out var cycInfoList))
                {
                    cycData.CycInfos.AddRange(cycInfoList);
                }
                // Only cycles with original data take part; the highest of these becomes the
                // target.
                if (list.Count > 0 && cyc > mcyc)
                {
                    mcyc = cyc;
                    combineToCycDatas = cycData;
                }
                if (list.Count > 0) datas.Add(cycData);
            }
            // If no listed cycle has original data, nothing is changed.
            if (combineToCycDatas == null) { return; }
            //求每个测站的最大CH
            Dictionary<long, int> StCh = new();
            // Seeds each station's running CH with its highest CH in the target cycle.
            foreach (var c in combineToCycDatas.OriginalDatas.GroupBy(t => t.StationId))
            {
                StCh.Add(c.Key, c.Max(t => t.CH));
            }
            List<OriginalData> originalDatas = new List<OriginalData>(datas.Sum(t => t.OriginalDatas.Count));
            List<CycInfo> cycInfos = new List<CycInfo>(datas.Sum(t => t.CycInfos.Count));
            foreach (var item in datas)
            {
                // The target's rows stay as they are; only the rows of the other cycles are
                // changed and moved.
                if (item == combineToCycDatas) continue;
                foreach (var oneStOrgld in item.OriginalDatas.GroupBy(t => t.StationId))
                {

                    //从StCh中查找是否存在，如果不存在则把其观测数据的CH之最大值更新到StCh中
                    //如果存在，则在其最大CH之上顺序更新到这个测站观测数据的CH上
                    if (!StCh.ContainsKey(oneStOrgld.Key))
                    {
                        // A station not in the target keeps its CH values, and its maximum is
                        // recorded so that later cycles for it continue above that value.
                        StCh.Add(oneStOrgld.Key, oneStOrgld.Max(t => t.CH));
                    }
                    else
                    {
                        // Each distinct CH becomes the next number above the station's running
                        // maximum, in order of first appearance. With target maximum 4 and rows
                        // with CH 1, 1, 2, the CH 1 rows become 5, the CH 2 row becomes 6, and the
                        // maximum becomes 6. Cycles are handled in the order of the cycs list.
                        var groups = oneStOrgld.GroupBy(t => t.CH).ToList();
                        foreach (var group in groups)
                        {
                            var ch = StCh[oneStOrgld.Key];
                            StCh[oneStOrgld.Key] = ++ch;
                            foreach (var ot in group)
                            {
                                ot.CH = ch;
                            }
                        }
                    }
                    // The target's cycle info for the station is preferred. Because that record is
                    // already in the target it is not added; otherwise this cycle's record is
                    // queued.
                    var cycinfo = combineToCycDatas.CycInfos.FirstOrDefault(t => t.PointId == oneStOrgld.Key);
                    if (cycinfo is null)
                    {
                        cycinfo = item.CycInfos.FirstOrDefault(t => t.PointId == oneStOrgld.Key);
                    }
                    if (cycinfo != null && !combineToCycDatas.CycInfos.Contains(cycinfo))
                    {
                        cycInfos.Add(cycinfo);
                    }
                }
                originalDatas.AddRange(item.OriginalDatas);
            }
            // Sets the target cycle number on the in-memory objects before they are written back.
            originalDatas.ForEach(t => t.CYC = combineToCycDatas.Cyc);
            cycInfos.ForEach(t => t.CYC = combineToCycDatas.Cyc);
            // Deletes the original-data rows of each merged cycle so that the re-added, renumbered
            // rows replace them; the queued cycle info is then inserted as well.
            foreach (var item in datas.Where(d => d != combineToCycDatas)) mbll.Delete(t => t.CYC == item.Cyc && t.TaskId == taskId);
            mbll.AddRange(originalDatas);
            CycInfobll.AddRange(cycInfos);
        }

        #endregion
        /// <summary>
        /// Holds the original data and cycle info loaded for one cycle during a merge, each list
        /// starting with a capacity of 1000.
        /// </summary>
        private class CycData
        {
            public List<OriginalData> OriginalDatas { get; set; } = new List<OriginalData>(1000);
            public List<CycInfo> CycInfos { get; set; } = new List<CycInfo>(1000);
            public int Cyc { get; set; }
        }
    }
}

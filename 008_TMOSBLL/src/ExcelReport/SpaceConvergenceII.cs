/*
 * Builds an Excel report of tunnel clearance convergence, with one table row pair per configured
 * point pair. Each point pair gets its first, previous and current observation records, and the
 * plane distance between the two points is computed for each. `initial` resets state, loads the
 * point pairs sorted by name and preloads the cycle before the start cycle. `GetConvergence` then
 * builds one cycle's rows and passes its records on through `lastCycs`. `SetHeader`, `FillTable`
 * and `SetChart` then write a sheet in that order, sharing a running row index and the three
 * header dates.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;


namespace TMOS_BLL.ExcelReport
{
    public class SpaceConvergenceII : ExcelReportHandler, IMultiTaskExcelReport, ISpaceConvergenceExcel
    {
        /// <summary>
        /// Record access used by `GetConvergence`. It is built in `initial` and replaced in
        /// `OutPutMultTask` with one built from the first selected task's adjustor name.
        /// </summary>
        private CycBLL CycBLL;
        /// <summary>
        /// Assigned in `initial`; `GetConvergence` creates its own separate instance for its
        /// base-key query.
        /// </summary>
        private CycBindingBaseKeyBLL cycBindingBaseKeyBLL;
        /// <summary>
        /// Configures the report so that only a cycle selection is required, charts may be
        /// produced, and empty rows are kept.
        /// </summary>
        public SpaceConvergenceII()
        {
            PreviewPicturePath = RootDir + "\\Picture\\净空收敛II.png";
            Name = "SpaceConvergenceII".GetWord();
            Alias = "Convergence51C07A7A2".GetWord();
            NeedSelectVarModel = false;
            NeedSelectPointTeam = false;
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            CanOutPutChart = true;
            EnableRemoveNullRow = false;
        }

        /// <summary>
        /// Point pairs to report. `initial` fills this list sorted by `Name`, and every
        /// `GetConvergence` call emits one `Convergence` per entry, in that order.
        /// </summary>
        private List<ConvergenceMate> ConvergenceMates
        {
            get;
        } = new List<ConvergenceMate>();

        /// <summary>
        /// Records of the cycle before the one being built. `initial` loads cycle `SelectStartCyc -
        /// 1`, and each `GetConvergence` call replaces the contents with its own cycle's records,
        /// so the next consecutive cycle finds its previous data here first.
        /// </summary>
        private List<Cyc> lastCycs { get; set; } = new List<Cyc>();

        /// <summary>
        /// Header dates set by `SetHeader` and read by `FillTable` for the rate column; `initial`
        /// resets all three to null.
        /// </summary>
        DateTime? firstDate = null;
        DateTime? lastDate = null;
        DateTime? thisData = null;
        /// <summary>
        /// Exports the chosen cycle of each selected task into a single sheet. An empty selection
        /// is rejected before any state is touched. `initial` must run first because it loads the
        /// point pairs and resets the dates.
        /// </summary>
        public QuariLor.CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections)
        {
            if (selections.Count==0)
            {
                return new QuariLor.CommonExecuteResult<string>(new Exception("No_task_selected_for_export".GetWord()));
            }
            var init = initial();
            if (!init.IsSuccess)
            {
                return new QuariLor.CommonExecuteResult<string>(init.InnerException);
            }
            // Record access is rebuilt from the first selection's task only, and every selection
            // is then read through it.
            cycBLL = new CycBLL(selections[0].Task.GetAdjustorName(), SelectProject.DBName);
            this.CycBLL = cycBLL;
            // Rows from all selections are concatenated, so the header dates come from the
            // earliest records across every task.
            List<Convergence> cnns = new List<Convergence>();
            foreach (var item in selections)
            {
                long taskId = item.Task.ID;
                cnns.AddRange(GetConvergence(taskId, item.OutPutCyc));
            }
            var res = new QuariLor.CommonExecuteResult<string>();
            // The helper is disposed by the using block on every return path, including the early
            // failure returns.
            using (var excel=new AlveTix.Excel.EPPlusHelper())
            {
                var re= excel.Initial();
                if (!re.IsSuccess)
                {
                    res.InnerException = re.InnerException;
                    return res;
                }
                int sheetIndex = 0;
                int rowIndex = 0;
                // The order of these calls matters: each one advances `rowIndex` past what it
                // wrote, and the chart reads the table rows that `FillTable` just filled.
                SetHeader(cnns, excel, sheetIndex, ref rowIndex);
                FillTable(cnns, excel, sheetIndex, ref rowIndex);
                if (CanOutPutChart&&IsOutPutChart)
                {
                    SetChart(cnns, excel, sheetIndex, ref rowIndex);
                }
                var fileName = GetFileFullName(this.FileDir, "Monitoring_Results_of_Tunnel_Clearance_Convergence_report_format".GetWord(SelectProject.ProjectName));
                var re2 = excel.Save(fileName);
                if (!re2.IsSuccess)
                {
                    res.InnerException = re2.InnerException;
                    return res;
                }
                res.Content = fileName;
                res.IsSuccess = true;
                return res;
            }
        }

        /// <summary>
        /// Exports one sheet per cycle from `SelectStartCyc` to `SelectEndCyc` for the selected
        /// task into a single workbook, and returns the file path in a one-element list.
        /// </summary>
        private QuariLor.CommonExecuteResult<List<string>> outPut()
        {
            var res = new QuariLor.CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            var re = initial();
            if (!re.IsSuccess)
            {
                res.InnerException = re.InnerException;
                return res;
            }

            int sheetIndex = 0;
            var fileName = GetFileFullName(this.FileDir, "The_Task_Peroid_Range_format".GetWord(SelectTask.TaskName, SelectStartCyc, SelectEndCyc) + " " + "Monitoring_Results_of_Tunnel_Clearance_Convergence".GetWord());
            using (var excel=new AlveTix.Excel.EPPlusHelper())
            {
                re = excel.Initial();
                if (!re.IsSuccess)
                {
                    res.InnerException = re.InnerException;
                    return res;
                }
                // `sheetIndex` advances together with `i`, including when cycle 1 is skipped. With
                // a start cycle of 1, sheet 0 is left unused and cycle 2 is written to sheet 1.
                for (int i = SelectStartCyc; i <= SelectEndCyc; i++, sheetIndex++)
                {
                    // Cycle 1 gets no sheet.
                    if (i==1)
                    {
                        continue;
                    }
                    // Progress is reported as (total span, offset of this cycle). For example,
                    // start 2, end 6 and `i` = 4 report (4, 2).
                    risProcessChange(SelectEndCyc - SelectStartCyc, i - SelectStartCyc, "ExportIngThePeroidDataFormat".GetWord(i));
                    // Cycles are visited in ascending order, so `lastCycs` left by the previous
                    // call already holds cycle `i - 1`.
                    var cnns = GetConvergence(SelectTask.ID, i);
                    int rowIndex = 0;
                    excel.SetSheetAlias("ThePeriodFormat".GetWord(i),sheetIndex);
                    SetHeader(cnns, excel, sheetIndex, ref rowIndex);
                    FillTable(cnns, excel, sheetIndex, ref rowIndex);
                    if (CanOutPutChart && IsOutPutChart)
                    {
                        SetChart(cnns, excel, sheetIndex, ref rowIndex);
                    }
                }
                var re2 = excel.Save(fileName);
                // Completion is reported before the save result is checked, so it is reported even
                // when saving fails.
                risProcessChange(1, 1, "CompletedExport".GetWord());
                if (!re2.IsSuccess)
                {
                    res.InnerException = re2.InnerException;
                    return res;
                }
                res.Content.Add(fileName);
                res.IsSuccess = true;
                return res;
            }
        }

        /// <summary>
        /// Runs the synchronous export on a thread-pool thread so the caller can await it.
        /// </summary>
        public async Task<QuariLor.CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        /// <summary>
        /// Writes the title, project row and a three-row column header, leaving `rowIndex` on the
        /// first data row. Starting from 0, the title is row 0, the project row is row 1 and the
        /// header is rows 2 to 4, so `rowIndex` ends at 5.
        /// </summary>
        private void SetHeader(List<Convergence> cnns, AlveTix.Excel.EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            //实例化最早最晚观测日期
            IEnumerable<Cyc> firstDateCycs = from s in cnns.Select(s => s.FirstP1) where s != null select s;
            // Each date is taken as the earliest `Time` among the non-null records of that kind.
            // When a list has no records, the field keeps its earlier value, which in `outPut` can
            // be a previous sheet's date.
            if (firstDateCycs.Count() > 0)
            {
                this.firstDate = firstDateCycs.OrderBy(s => s.Time).First().Time;
            }
            IEnumerable<Cyc> lastDateCycs = from s in cnns.Select(s => s.LastP1) where s != null select s;
            if (lastDateCycs.Count() > 0)
            {
                this.lastDate = lastDateCycs.OrderBy(s => s.Time).First().Time;
            }
            //这个周期
            IEnumerable<Cyc> thisDateCycs = from s in cnns.Select(s => s.ThisP1) where s != null select s;
            if (thisDateCycs.Count() > 0)
            {
                thisData = thisDateCycs.OrderBy(s => s.Time).First().Time;
            }
            // The title cell spans columns 0–12, the full table width.
            excel.MergedRegion(0, 0, 0, 12, sheetIndex);
            excel.SetCellValue(0, 0, "Monitoring_Results_of_Tunnel_Clearance_Convergence".GetWord(), sheetIndex);
            excel.SetRangeCellStyle(0, 0, 0, 12, sheetIndex, excel.TITLE_CELL_STYLE);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, "ProjectName".GetWord(), sheetIndex);
            excel.MergedRegion(rowIndex, rowIndex, 1, 12, sheetIndex);
            excel.SetCellValue(rowIndex, 1, SelectTask.TaskName, sheetIndex);
            rowIndex++;
            // The section and point-name headings span all three header rows. Each observation
            // group spans two columns over an X/Y row and a date row.
            excel.MergedRegion(rowIndex, rowIndex + 2, 0, 0, sheetIndex);
            excel.SetCellValue(rowIndex, 0, "MonitorSection".GetWord(), sheetIndex);
            excel.MergedRegion(rowIndex, rowIndex + 2, 1, 1, sheetIndex);
            excel.SetCellValue(rowIndex, 1, "Net_clearance_convergence_point".GetWord(), sheetIndex);
            excel.MergedRegion(rowIndex, rowIndex, 2, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 2, "The_first_observation".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 2, "X(m)", sheetIndex);
            excel.SetCellValue(rowIndex + 1, 3, "Y(m)", sheetIndex);
            excel.MergedRegion(rowIndex + 2, rowIndex + 2, 2, 3, sheetIndex);
            // Without a date, a placeholder text from the word table is written instead.
            if (firstDate.HasValue)
            {
                excel.SetCellValue(rowIndex + 2, 2, firstDate.Value.ToString("MonthYearDayFormat".GetWord()), sheetIndex);
            }
            else
            {
                excel.SetCellValue(rowIndex + 2, 2, "MonthYearDay3".GetWord(), sheetIndex);
            }
            excel.MergedRegion(rowIndex, rowIndex, 4, 5, sheetIndex);
            excel.SetCellValue(rowIndex, 4, "PreviousObserve".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 4, "X(m)", sheetIndex);
            excel.SetCellValue(rowIndex + 1, 5, "Y(m)", sheetIndex);
            excel.MergedRegion(rowIndex + 2, rowIndex + 2, 4, 5, sheetIndex);
            if (lastDate.HasValue)
            {
                excel.SetCellValue(rowIndex + 2, 4, lastDate.Value.ToString("MonthYearDayFormat".GetWord()), sheetIndex);
            }
            else
            {
                excel.SetCellValue(rowIndex + 2, 4, "MonthYearDay3".GetWord(), sheetIndex);
            }
            excel.MergedRegion(rowIndex, rowIndex, 6, 7, sheetIndex);
            excel.SetCellValue(rowIndex, 6, "CurrentObservation".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 6, "X(m)", sheetIndex);
            excel.SetCellValue(rowIndex + 1, 7, "Y(m)", sheetIndex);
            excel.MergedRegion(rowIndex + 2, rowIndex + 2, 6, 7, sheetIndex);
            if (thisData.HasValue)
            {
                excel.SetCellValue(rowIndex + 2, 6, thisData.Value.ToString("MonthYearDayFormat".GetWord()), sheetIndex);
            }
            else
            {
                excel.SetCellValue(rowIndex + 2, 6, "MonthYearDay3".GetWord(), sheetIndex);
            }
            // Distance is labelled in metres, while the changes are labelled in millimetres,
            // matching the `* 1000` in `Convergence`.
            excel.SetCellValue(rowIndex, 8, "HorizontalDistance".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 8, "（m）", sheetIndex);
            excel.SetCellValue(rowIndex, 9, "This_convergence".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 9, "（mm）", sheetIndex);
            excel.SetCellValue(rowIndex, 10, "The_convergence_rate_this_time".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 10, "（mm/d）", sheetIndex);
            excel.SetCellValue(rowIndex, 11, "CumulativeConvergence".GetWord(), sheetIndex);
            excel.SetCellValue(rowIndex + 1, 11, "（mm）", sheetIndex);
            excel.MergedRegion(rowIndex, rowIndex + 2, 12, 12, sheetIndex);
            excel.SetCellValue(rowIndex, 12, "RemarkHeader".GetWord(), sheetIndex);
            // Applies the default style (style 0) to the project row and the header rows, rows 1
            // to 4, across all 13 columns.
            excel.SetRangeCellStyle(1, 4, 0, 12, sheetIndex, 0);
            rowIndex += 3;
        }

        /// <summary>
        /// Writes two rows per point pair: the first point's coordinates on the top row and the
        /// second point's on the row below. The section name and the distance, change, rate,
        /// cumulative and remark columns (8–12) are merged across both rows.
        /// </summary>
        private void FillTable(List<Convergence> cnns, AlveTix.Excel.EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            int tableFisrtRow = rowIndex;
            // Number formats come from the project's precision settings: `cPre` for coordinates
            // and distance, and `vPre` for the millimetre changes and the rate.
            var cPre = ExcelReportHandler.GetExcelFormat(SelectProject.NCoordinatePre);
            var vPre = ExcelReportHandler.GetExcelFormat(SelectProject.NVariationPre);
            foreach (var item in cnns)
            {
                excel.MergedRegion(rowIndex, rowIndex + 1, 0, 0, sheetIndex);
                excel.SetCellValue(rowIndex, 0, item.ConvergenceMate.Name, sheetIndex);
                excel.SetCellValue(rowIndex, 1, item.ConvergenceMate.Point1Name, sheetIndex);
                excel.SetCellValue(rowIndex + 1, 1, item.ConvergenceMate.Point2Name, sheetIndex);
                // N is written under the X(m) heading and E under Y(m). A missing record leaves
                // its cells blank rather than writing zero.
                if (item.FirstP1 != null)
                {
                    excel.SetCellValue(rowIndex, 2, item.FirstP1.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex, 3, item.FirstP1.E, sheetIndex, cPre);
                }
                if (item.LastP1 != null)
                {
                    excel.SetCellValue(rowIndex, 4, item.LastP1.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex, 5, item.LastP1.E, sheetIndex, cPre);
                }
                if (item.ThisP1 != null)
                {
                    excel.SetCellValue(rowIndex, 6, item.ThisP1.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex, 7, item.ThisP1.E, sheetIndex, cPre);
                }
                if (item.FirstP2 != null)
                {
                    excel.SetCellValue(rowIndex + 1, 2, item.FirstP2.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex + 1, 3, item.FirstP2.E, sheetIndex, cPre);
                }
                if (item.LastP2 != null)
                {
                    excel.SetCellValue(rowIndex + 1, 4, item.LastP2.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex + 1, 5, item.LastP2.E, sheetIndex, cPre);
                }
                if (item.ThisP2 != null)
                {
                    excel.SetCellValue(rowIndex + 1, 6, item.ThisP2.N, sheetIndex, cPre);
                    excel.SetCellValue(rowIndex + 1, 7, item.ThisP2.E, sheetIndex, cPre);
                }
                excel.MergedRegion(rowIndex, rowIndex + 1, 8, 8, sheetIndex);
                excel.SetRangeCellStyle(rowIndex, rowIndex + 1, 8, 8, sheetIndex);
                if (item.ThisDis.HasValue)
                {
                    excel.SetCellValue(rowIndex, 8, item.ThisDis.Value, sheetIndex, cPre);
                }
                excel.MergedRegion(rowIndex, rowIndex + 1, 9, 9, sheetIndex);
                excel.SetRangeCellStyle(rowIndex, rowIndex + 1, 9, 9, sheetIndex);
                if (item.ThisDisDiff.HasValue)
                {
                    excel.SetCellValue(rowIndex, 9, item.ThisDisDiff.Value, sheetIndex, vPre);
                }
                excel.MergedRegion(rowIndex, rowIndex + 1, 10, 10, sheetIndex);
                excel.SetRangeCellStyle(rowIndex, rowIndex + 1, 10, 10, sheetIndex);
                // Rate is this cycle's change divided by the days between the current and previous
                // header dates, with a floor of one day. For example, 2.1 mm over 3 days gives 0.7
                // mm/d, while 2.1 mm over 0.5 days is treated as 1 day and gives 2.1 mm/d.
                if (item.ThisDisDiff.HasValue && thisData.HasValue && lastDate.HasValue)
                {
                    var day = (thisData.Value - lastDate.Value).TotalDays;
                    if (day < 1)
                    {
                        day = 1;
                    }
                    var ratio = item.ThisDisDiff.Value / day;
                    excel.SetCellValue(rowIndex, 10, ratio, sheetIndex, vPre);
                }
                excel.MergedRegion(rowIndex, rowIndex + 1, 11, 11, sheetIndex);
                excel.SetRangeCellStyle(rowIndex, rowIndex + 1, 11, 11, sheetIndex);
                if (item.AcDisDiff.HasValue)
                {
                    excel.SetCellValue(rowIndex, 11, item.AcDisDiff, sheetIndex, vPre);
                }
                excel.MergedRegion(rowIndex, rowIndex + 1, 12, 12, sheetIndex);
                // Restyles the whole two-row block, columns 0–12, after all of its cells have been
                // written.
                excel.SetRangeCellStyle(rowIndex, rowIndex + 1, 0, 12, sheetIndex);
                rowIndex = rowIndex + 2;
            }
            // Auto-fits only the table rows, from the first data row to just past the last pair.
            excel.AutoFitCellSize(tableFisrtRow, rowIndex, 0, 12, sheetIndex);
        }

        /// <summary>
        /// Adds a line-with-markers chart of column 11, the cumulative convergence, across the
        /// table rows. It reads rows 4 to `rowIndex - 1` and places the chart from two rows below
        /// the table down to `rowIndex + 10`. It then advances `rowIndex` by 12 so any later
        /// content starts below it.
        /// </summary>
        private void SetChart(List<Convergence> cnns, AlveTix.Excel.EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.CreateChartByMultiColumn(AlveTix.Excel.ChartType.LineMarkers, sheetIndex,
                new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 12, FirstRow = rowIndex + 2, LastRow = rowIndex + 10 },
                new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 11, FirstRow = 4, LastRow = rowIndex - 1 }, new int[] { 11 }, 
                "Cumulative_net_clearance_convergence_curve".GetWord(), "Section".GetWord(), "mm");
            rowIndex += 12;
        }

        /// <summary>
        /// Resets the shared state, opens the data access objects for the selected project, loads
        /// every point pair sorted by name and preloads the records of the cycle before the start
        /// cycle. It fails only when listing the point pairs fails. A failed preload just leaves
        /// `lastCycs` empty, so `GetConvergence` falls back to per-point queries.
        /// </summary>
        private QuariLor.CommonExecuteResult initial()
        {
            var res = new QuariLor.CommonExecuteResult();
            lastCycs.Clear();
            this.ConvergenceMates.Clear();
            //实例化最早最晚观测日期
            firstDate = null;
            lastDate = null;
            thisData = null;
            this.CycBLL = new CycBLL(SelectTask.GetAdjustorName(), SelectProject.DBName);
            cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            ConvergenceMateBLL convergenceMateBLL = new ConvergenceMateBLL(SelectProject.DBName);
            List<ConvergenceMate> ConvergenceMates;
            var re_ = convergenceMateBLL.ListAll(out ConvergenceMates);
            if (!re_)
            {
                res.InnerException = convergenceMateBLL.LastException;
                return res;
            }
            // With `SelectStartCyc` = 5, this loads cycle 4's records for the selected task into
            // `lastCycs`.
            var lastCyc = this.SelectStartCyc - 1;
            List<Cyc> cycs;
            if (cycBLL.List(s => s.TaskId == SelectTask.ID && s.CYC == lastCyc, out cycs))
            {
                lastCycs.AddRange(cycs);
            }
            this.ConvergenceMates.AddRange(ConvergenceMates.OrderBy(s => s.Name));
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Point-pair setup is optional: without a setter this succeeds and does nothing.
        /// </summary>
        public override QuariLor.CommonExecuteResult ExtraSet()
        {
            if (SpaceConvergenceSetter == null)
            {
                return QuariLor.CommonExecuteResult.Success;
            }
            SpaceConvergenceSetter.SetSpaceConvergencMate();
            return QuariLor.CommonExecuteResult.Success;
        }

        public ISpaceConvergenceSetter SpaceConvergenceSetter { get; set; }

        /// <summary>
        /// Builds one `Convergence` per point pair for the given task and cycle, then replaces
        /// `lastCycs` with this cycle's records. For each point it looks up the first, previous and
        /// current records, first in the preloaded lists and then by a single-record query.
        /// Distances are computed only for the pairs where both records exist.
        /// </summary>
        private List<Convergence> GetConvergence(long taskId, int cyc)
        {
            var lastCyc = cyc - 1;
            List<Cyc> thisCycs;
            this.CycBLL.List(s => s.TaskId == taskId && s.CYC == cyc, out thisCycs);
            var res = GetBaseCycKey(taskId, cyc);
            var cycKeys = res.Content;
            if (cycKeys == null)
            {
                cycKeys = new List<CycBindingBaseKey>();
            }
            List<PointId> pointIds;
            PointIdBLL pointIdBLL = new PointIdBLL(SelectProject.DBName);
            pointIdBLL.ListAll(out pointIds);
            List<CycBindingBaseKey> baseCycKeys;
            // Returns an empty list when the base-key query succeeds but finds no keys for this
            // cycle.
            var b = new CycBindingBaseKeyBLL(SelectProject.DBName).ListALL(cyc, taskId, pointIds, out baseCycKeys);
            if (b && baseCycKeys.Count <= 0)
            {
                return new List<Convergence>();
            }
            List<Cyc> baseCycs = new List<Cyc>();
            // Groups the keys by the key objects' own equality and takes the `BaseKey` of the
            // largest group as the shared base cycle. A non-numeric value falls back to cycle 1.
            var baseCyc = baseCycKeys.GroupBy(s => s).OrderByDescending(s => s.Count()).First().Key.BaseKey;
            int baseCycI = 1;
            if (!int.TryParse(baseCyc, out baseCycI))
            {
                baseCycI = 1;
            }
            List<Cyc> baseCycs_;
            // All records of that base cycle are loaded once, so most first-observation lookups
            // avoid a query per point.
            if (cycBLL.List(s => s.TaskId == taskId && s.CYC == baseCycI, out baseCycs_))
            {
                baseCycs.AddRange(baseCycs_);
            }
            List<Convergence> convergenceList = new List<Convergence>(ConvergenceMates.Count);
            foreach (var item in ConvergenceMates)
            {
                var convergence = new Convergence() { ConvergenceMate = item };
                convergenceList.Add(convergence);
                var p1Base = cycKeys.Find(s => s.PointId == item.Point1Id);
                var p2Base = cycKeys.Find(s => s.PointId == item.Point2Id);
                int p1FirstCyc = 1;
                // Each point uses its own base key. If that key is missing or non-numeric, it uses
                // its partner's key. A failed `int.TryParse` sets the value to 0, not 1, so a
                // non-numeric key with no usable partner key yields cycle 0.
                if (((p1Base != null && !int.TryParse(p1Base.BaseKey, out p1FirstCyc)) || p1Base == null) && p2Base != null)
                {
                    int.TryParse(p2Base.BaseKey, out p1FirstCyc);
                }
                int p2FirstCyc = 1;
                if (((p2Base != null && !int.TryParse(p2Base.BaseKey, out p2FirstCyc)) || p2Base == null) && p1Base != null)
                {
                    int.TryParse(p1Base.BaseKey, out p2FirstCyc);
                }

                //起始数据
                convergence.FirstP1 = baseCycs.Find(s => s.CYC == p1FirstCyc && s.PointId == item.Point1Id);
                if (convergence.FirstP1 == null)
                {
                    Cyc cyc1;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == p1FirstCyc && s.PointId == item.Point1Id, out cyc1))
                    {
                        convergence.FirstP1 = cyc1;
                        // The pair's point names are overwritten with the name stored on whichever
                        // record a query returns. Queries for the current cycle run last, so their
                        // name wins when several queries succeed. These `ConvergenceMate` objects
                        // are shared across calls, so the names persist.
                        convergence.ConvergenceMate.Point1Name = cyc1.POINT_NAME;
                    }
                }
                convergence.FirstP2 = baseCycs.Find(s => s.CYC == p2FirstCyc && s.PointId == item.Point2Id);

                if (convergence.FirstP2 == null)
                {
                    Cyc cyc2;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == p2FirstCyc && s.PointId == item.Point2Id, out cyc2))
                    {
                        convergence.FirstP2 = cyc2;
                        convergence.ConvergenceMate.Point2Name = cyc2.POINT_NAME;
                    }
                }

                //上次数据
                convergence.LastP1 = lastCycs.Find(s => s.CYC == lastCyc && s.PointId == item.Point1Id);
                if (convergence.LastP1 == null)
                {
                    Cyc cyc4;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == lastCyc && s.PointId == item.Point1Id, out cyc4))
                    {
                        convergence.ConvergenceMate.Point1Name = cyc4.POINT_NAME;
                        convergence.LastP1 = cyc4;
                    }
                }
                convergence.LastP2 = lastCycs.Find(s => s.CYC == lastCyc && s.PointId == item.Point2Id);
                if (convergence.LastP2 == null)
                {
                    Cyc cyc5;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == lastCyc && s.PointId == item.Point2Id, out cyc5))
                    {
                        convergence.ConvergenceMate.Point2Name = cyc5.POINT_NAME;
                        convergence.LastP2 = cyc5;
                    }
                }

                //本次数据
                convergence.ThisP1 = thisCycs.Find(s => s.PointId == item.Point1Id);

                if (convergence.ThisP1 == null)
                {
                    Cyc cyc7;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == cyc && s.PointId == item.Point1Id, out cyc7))
                    {
                        convergence.ConvergenceMate.Point1Name = cyc7.POINT_NAME;
                        convergence.ThisP1 = cyc7;
                    }

                }
                convergence.ThisP2 = thisCycs.Find(s => s.PointId == item.Point2Id);
                if (convergence.ThisP2 == null)
                {
                    Cyc cyc8;
                    if (cycBLL.GetModel(s => s.TaskId == taskId && s.CYC == cyc && s.PointId == item.Point2Id, out cyc8))
                    {
                        convergence.ConvergenceMate.Point2Name = cyc8.POINT_NAME;
                        convergence.ThisP2 = cyc8;
                    }
                }
                // Each distance needs both points of the pair. A missing point leaves that
                // distance null, which blanks the change columns that depend on it.
                if (convergence.ThisP1 != null && convergence.ThisP2 != null)
                {
                    convergence.ThisDis = GetPlaneDis(convergence.ThisP1, convergence.ThisP2);
                }
                if (convergence.LastP1 != null && convergence.LastP2 != null)
                {
                    convergence.LastDis = GetPlaneDis(convergence.LastP1, convergence.LastP2);
                }
                if (convergence.FirstP1 != null && convergence.FirstP2 != null)
                {
                    convergence.FirstDis = GetPlaneDis(convergence.FirstP1, convergence.FirstP2);
                }
            }
            // This hands the current cycle to the next call. A call for a cycle that does not
            // immediately follow will miss the cache and query each point instead.
            lastCycs.Clear();
            lastCycs.AddRange(thisCycs);
            return convergenceList;
        }

        /// <summary>
        /// Plane distance from N and E only, ignoring height. For example, differences of 3 in N
        /// and 4 in E give 5.
        /// </summary>
        private double GetPlaneDis(Cyc p1, Cyc p2)
        {
            var disN = p1.N - p2.N;
            var disE = p1.E - p2.E;
            return Math.Sqrt(disN * disN + disE * disE);
        }

        /// <summary>
        /// One row pair of the report: the point pair, the first, previous and current records of
        /// each point, and the distances between the two points in metres.
        /// </summary>
        private class Convergence
        {
            public ConvergenceMate ConvergenceMate { get; set; }
            public Cyc FirstP1 { get; set; }
            public Cyc LastP1 { get; set; }
            public Cyc ThisP1 { get; set; }
            public Cyc FirstP2 { get; set; }
            public Cyc LastP2 { get; set; }
            public Cyc ThisP2 { get; set; }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private double? thisDis = null;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private double? lastDis = null;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private double? firstDis = null;

            public double? ThisDis
            {
                get
                {
                    return thisDis;
                }
                set
                {
                    thisDis = value;
                }
            }
            public double? LastDis
            {
                get
                {
                    return lastDis;
                }

                set
                {
                    lastDis = value;
                }
            }
            public double? FirstDis
            {
                get
                {
                    return firstDis;
                }

                set
                {
                    firstDis = value;
                }
            }

            /// <summary>
            /// Change since the previous cycle, in millimetres. For example, 5.4321 m now and
            /// 5.4300 m before give about 2.1 mm; the result is null if either distance is missing.
            /// </summary>
            public double? ThisDisDiff
            {
                get
                {
                    if (ThisDis != null && LastDis != null)
                    {
                        return (ThisDis.Value - LastDis.Value) * 1000;
                    }
                    return null;
                }
            }
            /// <summary>
            /// Cumulative change since the first observation, in millimetres, computed the same way
            /// but from `FirstDis`.
            /// </summary>
            public double? AcDisDiff
            {
                get
                {
                    if (ThisDis != null && FirstDis != null)
                    {
                        return (ThisDis.Value - FirstDis.Value) * 1000;
                    }
                    return null;
                }
            }
        }
    }
}

/*
 * Writes Excel workbooks that set each monitoring point's base, previous and current N/E/Z
 * coordinates beside its change and rate of change for the current cycle and in total, with rows
 * over an alarm value in red. OutPut runs outPut on a worker thread, and outPut hands off to
 * OutputMultiCycs, which saves one workbook per cycle from SelectStartCyc to SelectEndCyc;
 * OutPutMultTask instead saves a single workbook for a list of task/cycle pairs. Both paths get
 * their data from GetThisAndLastCycData and then call SetHeader, fillTable (which calls FillRow
 * for each point), SetSummy on sheet 1 and, if chosen, SetChart. The row index passed by ref is
 * the shared state tying these together: SetHeader moves it to the first data row, fillTable moves
 * it past the data, and SetChart places the chart from the value fillTable leaves.
 */
using AlveTix.Excel;

using QuariLor;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class MulPSglCyc : ExcelReportHandler, IMultiTaskExcelReport, IExcelReportHandler, IBaseReportHandler, IAutoOutExcel, OperationBLL.SaveAs.ISaveAs
    {
        /// <summary>
        /// Sets the picture, names and options the report choices use: the user selects a point
        /// team rather than single points, charts can be written, and point-name replacement and
        /// output filtering are enabled.
        /// </summary>
        public MulPSglCyc()
        {
            PreviewPicturePath = System.IO.Path.Combine(RootDir, "Picture", "多点单周期I.png");
            this.Name = FormatHelper.GetWord("MultiPointSinglePeriodI");
            this.Alias = FormatHelper.GetWord("MultPointMultPeroidReportI");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;

            FileNameFormat = FormatHelper.GetWord("TaskMultPointSignlePeroidReport");

            CanOutPutChart = true;
            IsEnableUsePointNameReplace = true;
            IsEnableUseOutputFilter = true;
        }
        /// <summary>
        /// 输出报表
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // Runs the synchronous export on the thread pool so the awaiting caller is not blocked
            // while the workbooks are built and saved.
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        /// <summary>
        /// 输出报表
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult<List<string>> outPut()
        {
            // Loads the point-name replacements and alarm values for the selected task only, at
            // FilterLevel, and passes them to the per-cycle export.
            long taskId = SelectTask.ID;

            List<ReportPointNameReplace> pnReplaces;
            new ReportPointNameReplaceBLL(SelectProject.DBName).List(t => t.TaskId == taskId, out pnReplaces);


            List<PointAlarmValue> pointAlarmValues = new PointAlarmValueBLL(SelectProject.DBName).GetPointAlarmValue(SelectTask.ID, FilterLevel);
            return OutputMultiCycs(pnReplaces, pointAlarmValues);
        }

        /// <summary>
        /// 输出多任务统计
        /// </summary>
        /// <param name="selections"></param>
        /// <returns></returns>
        public CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections)
        {
            // An empty selection returns an error result at once, before any database work;
            // selections[0] below relies on this guard.
            if (selections.Count == 0) return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("No_task_selected_for_export"))); ;

            // The cycle data access object is built from the adjustor name of the first selected
            // task only and is then used for every selection.
            cycBLL = new CycBLL(TaskExtend.GetAdjustorName(selections[0].Task), SelectProject.DBName);

            var pnReplaceBLL = new ReportPointNameReplaceBLL(SelectProject.DBName);

            List<ReportPointNameReplace> pnReplaces;
            // Unlike outPut, the replacements here are not filtered by task: every row with a
            // positive ID is loaded, so names from all tasks in the project can apply.
            pnReplaceBLL.List(t => t.ID > 0, out pnReplaces);

            // Each pair holds a task ID and the cycle chosen for output from that task, for
            // example task 7 with cycle 12 gives the pair (7, 12).
            KeyValuePair<long, int>[] taskCycs = selections.Select(t => new KeyValuePair<long, int>(t.Task.ID, t.OutPutCyc)).ToArray();

            DataTable recentCycDt = GetRecentCycData(taskCycs);

            // 获取本期数据
            GetThisAndLastCycData(pnReplaces, recentCycDt, taskCycs
                , out DateTime? lastT
                , out DateTime? thisT
                , out DataTable thisCycDt
                , out List<DataRow> lastCycDatas);


            // With no rows for the current cycle nothing is written and an error result is
            // returned; the previous-cycle rows and times are ignored.
            if (thisCycDt.Rows.Count == 0) return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("No_data_found")));

            // Alarm values here are loaded for FilterLevel without a task filter, whereas outPut
            // loads them for one task.
            List<PointAlarmValue> pointAlarmValues = new PointAlarmValueBLL(SelectProject.DBName).GetPointAlarmValue(FilterLevel);

            // The returned list gives the base-cycle values that fill columns 1–3, and the out
            // list gives the fixed base coordinates FillRow uses to rebuild N/E/Z from the
            // cumulative changes.
            List<ICycCoordinateBase> alarmDatas = GetBaseCycList(out List<ICycCoordinateBase> fixCoordinateBase, taskCycs);

            CommonExecuteResult<string> result = new CommonExecuteResult<string>();

            // The helper is disposed when the block ends, on the early return after a failed
            // Initial as well as on the normal path.
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                var excelResult = excel.Initial();
                if (!excelResult.IsSuccess)
                {
                    return new CommonExecuteResult<string>(excelResult.InnerException);
                }

                int rowIndex = 0;
                // Sheet 0 takes the main table; the base time passed is null, so the base-period
                // time cell under the header stays empty.
                SetHeader(excel, 0, FormatHelper.GetWord("The_project_Single_point_multi_cycle_variation", SelectProject.ProjectName), null, lastT, thisT, ref rowIndex);

                // The returned table holds the over-limit rows; it is null when thisCycDt has no
                // rows, which cannot happen here because of the check above.
                DataTable overTable = fillTable(excel, 0, alarmDatas, lastCycDatas, thisCycDt, pnReplaces, pointAlarmValues, ref rowIndex, fixCoordinateBase);


                // 填充统计
                SetSummy(excel, 1, thisCycDt, overTable, pnReplaces, recentCycDt);

                if (IsOutPutChart)
                {
                    // After fillTable the row index is 4 plus the number of points plus 1;
                    // subtracting 4 gives the point count plus one, the number SetChart uses to
                    // size its ranges.
                    SetChart(excel, rowIndex - 4);
                }

                string filePath = GetFileFullName(FileDir, FormatHelper.GetWord("Single_point_multi_cycle_variation_format", SelectProject.ProjectName));
                excel.SetPrinter(true, true);
                var saveResult = excel.Save(filePath);

                // If the save fails, result keeps its defaults, so IsSuccess stays false, Content
                // stays null and no exception is attached.
                if (saveResult.IsSuccess)
                {
                    result.Content = filePath;
                    result.IsSuccess = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 输出每个周期的文件
        /// </summary>
        /// <returns></returns>
        protected virtual CommonExecuteResult<List<string>> OutputMultiCycs(List<ReportPointNameReplace> pnReplaces, List<PointAlarmValue> pointAlarmValues)
        {
            // Content starts as an empty list so saved paths can be added; IsSuccess becomes true
            // once any single file saves.
            var reResult = new CommonExecuteResult<List<string>>() { Content = new List<string>() };

            // 获取第一周期基础数据
            List<ICycCoordinateBase> baseN;
            // Base-cycle values are read once for SelectStartCyc and shared by every workbook in
            // the loop, so all files compare against the same base values.
            var firstCycDatas = GetBaseCycList(SelectTask.ID, SelectStartCyc, out baseN);

            // Cycle rows are read once for the whole range, reaching down to five cycles below the
            // start, for example cycles 5 to 20 for a start of 10 and an end of 20, so the earlier
            // rows are in the table that the previous-cycle lookup searches for every exported
            // cycle.
            int minCyc = SelectStartCyc - 5; int maxCyc = SelectEndCyc; long taskID = SelectTask.ID;
            // If the query fails, an error result carrying the data layer's last exception is
            // returned and no file is written.
            if (!cycBLL.ExecuteDt(t => t.TaskId == taskID && t.CYC <= maxCyc && t.CYC >= minCyc, out DataTable dt))
            {
                return new CommonExecuteResult<List<string>>(cycBLL.LastException);
            }

            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                // Progress is reported as the step within a total of end minus start cycles; for
                // cycles 3 to 8 the total is 5 and cycle 5 reports step 2.
                risProcessChange(SelectEndCyc - SelectStartCyc, i - SelectStartCyc, FormatHelper.GetWord("Exporting_cycle_cyc_format", i));

                // Cycle 1 is always skipped, so no workbook is written for it even when it lies in
                // the selected range.
                if (i == 1) continue;

                // Each pass asks for a single task/cycle pair, so thisCycDt holds only cycle i
                // while dt stays the shared source table.
                KeyValuePair<long, int>[] taskCycs = new KeyValuePair<long, int>[] { new KeyValuePair<long, int>(taskID, i) };

                // 获取本期数据
                GetThisAndLastCycData(pnReplaces, dt, taskCycs
                    , out DateTime? lastT, out DateTime? thisT
                    , out DataTable thisCycDt, out List<DataRow> lastCycDatas);

                // The format receives the task as argument 0 and the cycle number as argument 1,
                // and the result is both the file name and the base name for the path.
                string sheetName = string.Format(FileNameFormat, SelectTask, i);
                string filePath = GetFileFullName(FileDir, sheetName);

                using (EPPlusHelper excel = new EPPlusHelper())
                {
                    var excelResult = excel.Initial();
                    if (!excelResult.IsSuccess)
                    {
                        // A workbook that fails to initialise skips this cycle without recording
                        // any error, and the loop goes on to the next cycle.
                        continue;
                    }

                    int rowIndex = 0;
                    SetHeader(excel, 0, FormatHelper.GetWord("ThePeroidOfTaskVar", SelectTask, i), null, lastT, thisT, ref rowIndex);

                    DataTable overTable = fillTable(excel, 0, firstCycDatas, lastCycDatas, thisCycDt, pnReplaces, pointAlarmValues, ref rowIndex, baseN);

                    // 填充统计
                    SetSummy(excel, 1, thisCycDt, overTable, pnReplaces, dt);

                    if (IsOutPutChart)
                    {
                        SetChart(excel, rowIndex - 4);
                    }

                    excel.SetPrinter(true, true);
                    var saveResult = excel.Save(filePath);

                    if (saveResult.IsSuccess)
                    {
                        reResult.Content.Add(filePath);
                        reResult.IsSuccess = true;
                    }
                }
            }
            // Progress is reset to zero with an empty message after the loop, including when no
            // file was saved.
            risProcessChange(0, 0, FormatHelper.GetWord("Empty"));
            return reResult;
        }

        #region --  ---

        /// <summary>
        /// 获取本周期和上周期的数据
        /// </summary>
        /// <param name="recentCycDt"></param>
        /// <param name="taskCycs"></param>
        /// <param name="lastCycDatas">上周期数据</param>
        /// <param name="thisCycDt">本周期数据</param>
        private void GetThisAndLastCycData(List<ReportPointNameReplace> pnReplaces, DataTable recentCycDt, KeyValuePair<long, int>[] taskCycs, out DateTime? lastT, out DateTime? thisT, out DataTable thisCycDt, out List<DataRow> lastCycDatas)
        {
            // Both times start as null and stay null when the matching data set is empty, which
            // leaves the header's time cell blank.
            lastT = null; thisT = null;
            // 获取本期数据
            thisCycDt = GetTheCycData(recentCycDt, pnReplaces, taskCycs);
            // The previous-cycle lookup is based on the rows found for the current cycle and
            // searches the same source table.
            var lastTasks = GetLastCycDataAsync(thisCycDt, recentCycDt);

            // 合并所有需要的上期数据行
            lastCycDatas = new List<DataRow>(3000);
            foreach (var item in lastTasks)
            {
                // Reading Result blocks until each lookup task finishes, so the merged list is
                // complete before any time is read from it.
                lastCycDatas.AddRange(item.Result);
            }

            if (lastCycDatas.Count > 0)
            {
                // The previous time is taken from the first merged row only, so with several tasks
                // it is the time of whichever task's rows come first.
                lastT = Convert.ToDateTime(lastCycDatas[0]["Time"]);
            }

            if (thisCycDt.Rows.Count > 0)
            {
                // Likewise the current time shown is the first row's time even when rows from
                // several tasks have different times.
                thisT = Convert.ToDateTime(thisCycDt.Rows[0]["Time"]);
            }
        }

        /// <summary>
        /// 设置头部
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="title">标题</param>
        /// <param name="firstTime"></param>
        /// <param name="lastTime"></param>
        /// <param name="thisTime"></param>
        /// <param name="currentRow"></param>
        protected void SetHeader(EPPlusHelper excel, int sheetIndex, string title, DateTime? firstTime, DateTime? lastTime, DateTime? thisTime, ref int currentRow)
        {
            // 第一行：标题
            excel.MergedRegion(currentRow, currentRow, 0, 22, sheetIndex);
            // The title row is merged over columns 0–22, the full width of the table that FillRow
            // writes.
            excel.SetRangeCellStyle(currentRow, currentRow, 0, 22, sheetIndex, 0);
            excel.SetCellValue(0, 0, title, sheetIndex, null);

            // The header below takes three rows: group captions, then times or units, then the
            // N/E/Z or dN/dE/dZ labels.
            currentRow += 1;
            // 第二行：Nothing Easting Updown
            excel.MergedRegion(currentRow, currentRow + 2, 0, 0, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow + 2, 0, 0, sheetIndex, 0);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName5"), sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 0, FormatHelper.GetWord("PointName5"), sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 1, 3, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 1, 3, sheetIndex, 0);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("BasePeroidObsValue"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 1, 3, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 1, 3, sheetIndex, 0);
            // A time is written only when supplied; both callers pass null for the base time, so
            // that cell stays empty.
            if (firstTime.HasValue)
                excel.SetCellValue(currentRow + 1, 1, (DateTime)firstTime, sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 1, "    N    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 2, "    E    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 3, "    Z    ", sheetIndex, null);

            // Each group after the point name is three columns wide: 1–3 base, 4–6 previous, 7–9
            // current, 10–12 this change, 13–15 cumulative change, 16–18 this rate, 19–21
            // cumulative rate, and 22 is time.
            excel.MergedRegion(currentRow, currentRow, 4, 6, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 4, 6, sheetIndex, 0);
            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("PreviousObserveHeader"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 4, 6, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 4, 6, sheetIndex, 0);
            if (lastTime.HasValue)
                excel.SetCellValue(currentRow + 1, 4, (DateTime)lastTime, sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 4, "    N    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 5, "    E    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 6, "    Z    ", sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 7, 9, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 7, 9, sheetIndex, 0);
            excel.SetCellValue(currentRow, 7, FormatHelper.GetWord("This_observation_header"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 7, 9, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow + 1, 7, 9, sheetIndex, 0);
            if (thisTime.HasValue)
                excel.SetCellValue(currentRow + 1, 7, (DateTime)thisTime, sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 7, "    N    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 8, "    E    ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 9, "    Z    ", sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 10, 12, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 10, 12, sheetIndex, 0);
            excel.SetCellValue(currentRow, 10, FormatHelper.GetWord("This_change_amount_header"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 10, 12, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 10, 12, sheetIndex, 0);
            // The change groups show mm as their unit row, where the coordinate groups show a
            // time.
            excel.SetCellValue(currentRow + 1, 10, "  mm  ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 10, "   dN   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 11, "   dE   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 12, "   dZ   ", sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 13, 15, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 13, 15, sheetIndex, 0);
            excel.SetCellValue(currentRow, 13, FormatHelper.GetWord("Cumulative_change_amount_header"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 13, 15, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 13, 15, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 13, "  mm  ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 13, "   dN   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 14, "   dE   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 15, "   dZ   ", sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 16, 18, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 16, 18, sheetIndex, 0);
            excel.SetCellValue(currentRow, 16, FormatHelper.GetWord("The_rate_of_change_this_time_header"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 16, 18, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 16, 18, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 16, "  mm/d  ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 16, "   dN   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 17, "   dE   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 18, "   dZ   ", sheetIndex, null);

            excel.MergedRegion(currentRow, currentRow, 19, 21, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 19, 21, sheetIndex, 0);
            excel.SetCellValue(currentRow, 19, FormatHelper.GetWord("Cumulative_rate_of_change_header"), sheetIndex, null);
            excel.MergedRegion(currentRow + 1, currentRow + 1, 19, 21, sheetIndex);
            excel.SetRangeCellStyle(currentRow + 1, currentRow + 1, 19, 21, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 19, "  mm/d  ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 19, "   dN   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 20, "   dE   ", sheetIndex, null);
            excel.SetCellValue(currentRow + 2, 21, "   dZ   ", sheetIndex, null);

            // The time column is merged down all three header rows, like the point-name column.
            excel.MergedRegion(currentRow, currentRow + 2, 22, 22, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow + 2, 22, 22, sheetIndex, 0);
            excel.SetCellValue(currentRow, 22, FormatHelper.GetWord("TimeHeader"), sheetIndex, null);

            // Columns are auto-fitted from the short label row, and the time column from its
            // caption row.
            excel.AutoFitCellSize(currentRow + 2, currentRow + 2, 0, 22, sheetIndex);
            excel.AutoFitCellSize(currentRow, currentRow, 22, 22, sheetIndex);
            // Moves the row index past the three header rows, so with a header starting at row 1
            // the first data row is 4.
            currentRow = currentRow + 3;
        }

        /// <summary>
        /// 填充表格
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="firstCycDatas"></param>
        /// <param name="lastCycDatas"></param>
        /// <param name="thisCycDatas"></param>
        /// <param name="pointAlarmValues"></param>
        /// <param name="fixCoordinateBase"></param>
        /// <returns></returns>
        private DataTable fillTable(EPPlusHelper excel, int sheetIndex, List<ICycCoordinateBase> firstCycDatas, List<DataRow> lastCycDatas, DataTable thisCycDatas, List<ReportPointNameReplace> reportPointNameReplaces, List<PointAlarmValue> pointAlarmValues, ref int currentRowIndex, List<ICycCoordinateBase> fixCoordinateBase)
        {
            // An empty current cycle writes no rows, leaves the row index unchanged and returns
            // null instead of an over-limit table.
            if (thisCycDatas.Rows.Count == 0)
            {
                return null;
            }

            // The over-limit rows are taken from the current cycle's rows, checked against the
            // alarm values and, if enabled, the output filter.
            DataTable overFlows = GetOverFlowRows(pointAlarmValues, thisCycDatas, IsUseOutputFilter);

            // Coordinates and change values each get an Excel number format built from the
            // project's own precision settings.
            string coordFormat = ExcelReportHandler.GetExcelFormat(SelectProject.NCoordinatePre);
            string dnezFormat = ExcelReportHandler.GetExcelFormat(SelectProject.NVariationPre);

            int startRowIndex = currentRowIndex;
            for (int i = 0; i < thisCycDatas.Rows.Count; i++)
            {
                DataRow lastCyc = null;
                // Every current row is matched to other data by its PointId value.
                long pid = Convert.ToInt64(thisCycDatas.Rows[i]["PointId"]);

                // 查找上期数据
                for (int j = 0; j < lastCycDatas.Count; j++)
                {
                    long lastpid = Convert.ToInt64(lastCycDatas[j]["PointId"]);
                    if (lastpid == pid)
                    {
                        lastCyc = lastCycDatas[j];
                        break;
                    }
                }

                // 查找第一周期数据
                var firstCyc = firstCycDatas.Find(p => p.PointId == pid);

                // The fixed base for the point is passed when one exists, so FillRow rebuilds
                // N/E/Z from it instead of reading the stored coordinates.
                FillRow(excel, sheetIndex, reportPointNameReplaces, currentRowIndex, firstCyc, lastCyc, thisCycDatas.Rows[i], coordFormat, dnezFormat, fixCoordinateBase.FirstOrDefault(t => t.PointId == pid));

                //超限表格行改改变颜色
                for (int j = 0; j < overFlows.Rows.Count; j++)
                {
                    // The static Equals compares the boxed ID cells, so a match needs both columns
                    // to hold the same value and the same type.
                    if (Equals(overFlows.Rows[j]["ID"], thisCycDatas.Rows[i]["ID"]))
                    {
                        // A row found in the over-limit table gets red font across all 23 columns;
                        // checking stops after the first match.
                        excel.SetRangeCellFontColor(currentRowIndex, currentRowIndex, 0, 22, sheetIndex, Color.Red);
                        break;
                    }
                }
                currentRowIndex++;
                // Progress here is reported per row, for example step 4 of 10 rows.
                risProcessChange(thisCycDatas.Rows.Count, i, FormatHelper.GetWord("ExeutingOutputMainReport"));
            }

            // The auto-fit range includes the row just after the data, as the index has already
            // moved past the last row.
            excel.AutoFitCellSize(startRowIndex, currentRowIndex, 0, 22, sheetIndex);

            excel.SetSheetAlias(FormatHelper.GetWord("Periodic_Report"), 0);

            // Leaves one blank row after the data; the row count SetChart gets depends on this
            // extra step.
            currentRowIndex++;

            return overFlows;
        }

        /// <summary>
        /// 填充一行
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="currentRowIndex"></param>
        /// <param name="firstCyc">第一周期数据</param>
        /// <param name="lastCyc">上周期数据</param>
        /// <param name="thisCyc">本周期数据</param>
        /// <param name="coordFormat"></param>
        /// <param name="dnezFormat"></param>
        protected void FillRow(EPPlusHelper excel, int sheetIndex, List<ReportPointNameReplace> reportPointNameReplaces, int currentRowIndex, ICycCoordinateBase firstCyc, DataRow lastCyc, DataRow thisCyc, string coordFormat, string dnezFormat, ICycCoordinateBase fixCoordinateBase = null)
        {
            // The displayed name is the first replacement whose source name matches; if there is
            // none, the raw point name is used.
            string pointName = thisCyc["POINT_NAME"].ToString();
            ReportPointNameReplace pnReplace = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == pointName);

            excel.SetCellValue(currentRowIndex, 0, pnReplace == null ? pointName : pnReplace.TargetPointName, sheetIndex, null);

            // 后部分数据：当套本周期和累积变化
            double T_thisDN = Convert.ToDouble(thisCyc["Ac_dN"]);
            double T_thisDE = Convert.ToDouble(thisCyc["Ac_dE"]);
            double T_thisDZ = Convert.ToDouble(thisCyc["Ac_dZ"]);

            bool IsHistory;
            // Any value TryParse cannot read as a boolean leaves IsHistory false, so such rows are
            // written as normal rows.
            bool.TryParse(thisCyc["IsHistoryData"].ToString(), out IsHistory);

            if (fixCoordinateBase == null)
            {
                excel.SetCellValue(currentRowIndex, 7, Convert.ToDouble(thisCyc["N"]), sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 8, Convert.ToDouble(thisCyc["E"]), sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 9, Convert.ToDouble(thisCyc["Z"]), sheetIndex, coordFormat);
            }
            else
            {
                // With a fixed base, the coordinate is the base plus the cumulative change divided
                // by 1000; for base N 2500.0000 and Ac_dN 3.2 the cell shows 2500.0032.
                excel.SetCellValue(currentRowIndex, 7, fixCoordinateBase.N + T_thisDN / 1000.0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 8, fixCoordinateBase.E + T_thisDE / 1000.0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 9, fixCoordinateBase.Z + T_thisDZ / 1000.0, sheetIndex, coordFormat);
            }

            // History rows show zero for the current change and current rate, while the cumulative
            // columns below are still filled from the row.
            if (IsHistory)
            {
                excel.SetCellValue(currentRowIndex, 10, 0, sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 11, 0, sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 12, 0, sheetIndex, dnezFormat);

                excel.SetCellValue(currentRowIndex, 16, 0, sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 17, 0, sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 18, 0, sheetIndex, dnezFormat);
            }
            else
            {
                excel.SetCellValue(currentRowIndex, 10, Convert.ToDouble(thisCyc["This_dN"]), sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 11, Convert.ToDouble(thisCyc["This_dE"]), sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 12, Convert.ToDouble(thisCyc["This_dZ"]), sheetIndex, dnezFormat);

                excel.SetCellValue(currentRowIndex, 16, Convert.ToDouble(thisCyc["This_dNspd"]), sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 17, Convert.ToDouble(thisCyc["This_dEspd"]), sheetIndex, dnezFormat);
                excel.SetCellValue(currentRowIndex, 18, Convert.ToDouble(thisCyc["This_dZspd"]), sheetIndex, dnezFormat);
            }
            excel.SetCellValue(currentRowIndex, 13, T_thisDN, sheetIndex, dnezFormat);
            excel.SetCellValue(currentRowIndex, 14, T_thisDE, sheetIndex, dnezFormat);
            excel.SetCellValue(currentRowIndex, 15, T_thisDZ, sheetIndex, dnezFormat);

            excel.SetCellValue(currentRowIndex, 19, Convert.ToDouble(thisCyc["Ac_dNspd"]), sheetIndex, dnezFormat);
            excel.SetCellValue(currentRowIndex, 20, Convert.ToDouble(thisCyc["Ac_dEspd"]), sheetIndex, dnezFormat);
            excel.SetCellValue(currentRowIndex, 21, Convert.ToDouble(thisCyc["Ac_dZspd"]), sheetIndex, dnezFormat);

            // The time cell is written from the raw row value with no number format.
            excel.SetCellValue(currentRowIndex, 22, thisCyc["Time"], sheetIndex, null);

            // With no base-cycle entry for the point, zeros are written to columns 1–3 instead of
            // leaving them blank.
            if (firstCyc != null)
            {
                excel.SetCellValue(currentRowIndex, 1, firstCyc.N, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 2, firstCyc.E, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 3, firstCyc.Z, sheetIndex, coordFormat);
            }
            else
            {
                excel.SetCellValue(currentRowIndex, 1, 0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 2, 0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 3, 0, sheetIndex, coordFormat);
            }

            if (lastCyc != null)
            {
                // The previous cumulative changes are needed only for rebuilding coordinates from
                // a fixed base, the same way as for the current cycle.
                double L_thisDN = Convert.ToDouble(lastCyc["Ac_dN"]);
                double L_thisDE = Convert.ToDouble(lastCyc["Ac_dE"]);
                double L_thisDZ = Convert.ToDouble(lastCyc["Ac_dZ"]);

                if (fixCoordinateBase == null)
                {
                    excel.SetCellValue(currentRowIndex, 4, Convert.ToDouble(lastCyc["N"]), sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 5, Convert.ToDouble(lastCyc["E"]), sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 6, Convert.ToDouble(lastCyc["Z"]), sheetIndex, coordFormat);
                }
                else
                {
                    excel.SetCellValue(currentRowIndex, 4, fixCoordinateBase.N + L_thisDN / 1000.0, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 5, fixCoordinateBase.E + L_thisDE / 1000.0, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 6, fixCoordinateBase.Z + L_thisDZ / 1000.0, sheetIndex, coordFormat);
                }
            }
            else
            {
                excel.SetCellValue(currentRowIndex, 4, 0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 5, 0, sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 6, 0, sheetIndex, coordFormat);
            }

            // The same cell style is applied across all 23 columns of the row once every value is
            // in place.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 22, sheetIndex, 0);
        }

        /// <summary>
        /// 设置图表
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="rowCount"></param>
        protected void SetChart(EPPlusHelper excel, int rowCount)
        {
            // With ten points fillTable leaves the row index at 15, so rowCount is 11 and the
            // chart spans rows 16 to 31 beside columns 0–13, starting below the data.
            var targetCells = new ExcelRange
            {
                FirstRow = 5 + rowCount,
                LastRow = 20 + rowCount,
                FirstColumn = 0,
                LastColumn = 13
            };
            // For the same ten points the source runs from row 3, the dN/dE/dZ label row, to row
            // 14, the blank row after the data, across columns 0–16.
            var sourceCells = new ExcelRange
            {
                FirstRow = 3,
                LastRow = 3 + rowCount,
                FirstColumn = 0,
                LastColumn = 16
            };

            // One line with markers is drawn for each of columns 13, 14 and 15, the cumulative dN,
            // dE and dZ, with point names on the category axis and mm as the value unit.
            excel.CreateLineMarkerChartByMultiColumn(0, targetCells, sourceCells, new int[] { 13, 14, 15 }
            , FormatHelper.GetWord("Cumulative_change_curve"), FormatHelper.GetWord("PointName"), "mm");
        }
        #endregion
    }
}

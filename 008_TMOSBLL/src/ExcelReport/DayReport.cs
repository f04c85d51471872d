/*
 * Builds daily deformation reports as Excel workbooks, either one file per cycle of a single task
 * (OutPut) or one combined file for several tasks (OutPutMultTask). Both paths load every study
 * point for mileage lookups, get a DataTable of per-point change values, and pass it to
 * SetDayReport. SetDayReport writes a fixed layout in order: the title and observation-time
 * header, one row per point with a description block, a summary header, then the per-column
 * maxima. A running row index is passed by ref through SetHeader, FillData1 and SetHeader2, and
 * FillData2 writes back into rows above it, so these four calls must keep their order. Each
 * workbook is initialised, printed, set up and saved inside its own using block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AlveTix.Excel;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using QuariLor;
using System.Linq;
using System.Threading.Tasks;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 日报
    /// </summary>
    public class DayReport : ExcelReportHandler, IMultiTaskExcelReport, ISaveAs
    {
        /// <summary>
        /// Sets the report's metadata on the base handler: a point team must be chosen, single
        /// points and variable models are not, and user data is required because it becomes the
        /// text of the description block.
        /// </summary>
        public DayReport()
        {
            PreviewPicturePath = System.IO.Path.Combine(RootDir, "Picture", "日报.png");
            Name = FormatHelper.GetWord("DayReport");
            FileNameFormat = FileFormat;
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            NeedUserData = true;
            Alias = FormatHelper.GetWord("Daily_report");
            UserDataTips = FormatHelper.GetWord("Input_remark_content");
        }

        /// <summary>
        /// Writes one workbook for all selected tasks and returns its path in Content. An empty
        /// selection list returns an error at once, and no file is created.
        /// </summary>
        public CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections)
        {
            if (selections.Count == 0)
            {
                return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("No_task_selected_for_export")));
            }
            // Assigns the shared cycBLL field, which outPut also reads. The adjustor name comes
            // from the first selection only, and that name is used for every task in the list.
            cycBLL = new CycBLL(TaskExtend.GetAdjustorName(selections[0].Task), SelectProject.DBName);
            var result = new CommonExecuteResult<string>();
            var dt = GetMultiTaskDataTable(selections);
            DateTime lastDate, thistime;
            // Unlike outPut, which asks cycBLL for the times, the previous and current observation
            // times here are taken from the combined table.
            GetLastAndThisCycTime(dt, out lastDate, out thistime);
            dt = OrderByTeam(dt, new List<BasePointNameResetSetting>());
            //读取测点数据
            if (!new StudyPointBLL(SelectProject.DBName).ExecuteDt(s => s.ID > 0, out DataTable SpDt))
            {
                // A failure to read study points stops the export before any workbook is created.
                result.InnerException = new Exception(FormatHelper.GetWord("StudyPointFailedGet"));
                return result;
            }
            using (var excel = new EPPlusHelper())
            {
                var initializationResult = excel.Initial();//excel初始化
                // If initialisation fails, the method returns with the error, and nothing is
                // written or saved.
                if (!initializationResult.IsSuccess)
                {
                    return result.SetInnerExecption(new Exception(FormatHelper.GetWord("InitializationExcelFailed")));
                }
                //获取Excel文件路径
                var filePath = this.GetFileFullName(FileDir,FormatHelper.GetWord("MulTaskDailyReportFormat", SelectProject.ProjectName));
                //写表头
                //写内容
                SetDayReport(dt, SpDt, SelectProject.ProjectName, lastDate, thistime, excel, SelectProject.NVariationPre, UserData);
                excel.SetPrinter(true, true);
                //保存Excel
                var saveResult = excel.Save(filePath);
                // On a failed save, the save's own exception is passed on and Content stays unset.
                // Only a successful save fills in the path and sets IsSuccess.
                if (!saveResult.IsSuccess)
                {
                    result.SetInnerExecption(saveResult.InnerException);
                }
                else
                {
                    result.Content = filePath;
                    result.IsSuccess = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the synchronous per-cycle export on a thread-pool thread so callers can await it
        /// without blocking.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });

        }
        /// <summary>
        /// Exports each cycle from SelectStartCyc to SelectEndCyc to its own file. A cycle that
        /// fails adds a message and is skipped. The result counts as successful when at least one
        /// file was saved, and Content lists every saved path.
        /// </summary>
        private CommonExecuteResult<List<string>> outPut()
        {
            var result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            // A negative SelectPointTeam means no point group was set, and the export stops before
            // any cycle is read.
            if (SelectPointTeam < 0)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("No_report_point_group_has_been_specified_Please_specify_a_point_group_in_More_and_ReportSettings"));
                return result;
            }
            //没有数据的周期
            var emptyExceptionMsg = FormatHelper.GetWord("Empty");
            var formats = this.GetDefaultExcelFormats().ToArray();
            //读取测点数据
            if (!new StudyPointBLL(SelectProject.DBName).ExecuteDt(s => s.ID > 0, out DataTable SpDt))
            {
                result.InnerException = new Exception(FormatHelper.GetWord("StudyPointFailedGet"));
                return result;
            }
            // Both ends of the range are included, so a start of 3 and an end of 7 give five
            // cycles.
            for (int SelectCyc = SelectStartCyc; SelectCyc <= SelectEndCyc; SelectCyc++)
            {
                // Reports progress as offset against span. With a start of 3 and an end of 7, the
                // total is 4 and the current value runs from 0 to 4.
                this.risProcessChange(SelectEndCyc - SelectStartCyc, SelectCyc - SelectStartCyc, FormatHelper.GetWord("OutputingThePeriodFormat", SelectCyc));
                //当第一个周期时不导出
                if (SelectCyc <= 1)
                {
                    // Cycles 1 and below produce no file. Cycle 2 is the first one exported, and
                    // it compares against cycle 1 below.
                    continue;
                }
                //获取数据
                if (!cycBLL.ListCycOrderByTeam(SelectCyc, SelectPointTeam, SelectTask.ID, out DataTable dt, true))
                {
                    // Messages are added onto the localized "Empty" text, so the final error lists
                    // every cycle that failed, in order.
                    emptyExceptionMsg += FormatHelper.GetWord("Data_acquisition_failed_for_cycle_format", SelectCyc);
                    continue;
                }
                // A cycle that returns no rows is reported as having no adjusted data, and no
                // empty workbook is written for it.
                if (dt.Rows.Count < 1)//没有数据
                {
                    emptyExceptionMsg += FormatHelper.GetWord("NoAdjustDataAtThePeroidFormat", SelectCyc);
                    continue;
                }
                // Uses the static three-argument overload. Files for the same task and cycle get
                // the same path each time.
                var filePath = GetFileFullName(SelectTask.TaskName, SelectCyc, FileDir);
                // Copies the task ID into a local variable that the two predicate lambdas below
                // capture.
                var taskID = SelectTask.ID;
                // Takes the latest time of the previous cycle. If the query fails, lastT is set to
                // null, and SetHeader then leaves the previous-observation cell blank.
                if (!cycBLL.Max(P => P.Time, P => P.TaskId == taskID && (P.CYC == SelectCyc - 1), out DateTime? lastT)) { lastT = null; };
                // Same as above for the current cycle. A null value leaves the this-observation
                // cell empty.
                if (!cycBLL.Max(P => P.Time, P => P.TaskId == taskID && (P.CYC == SelectCyc), out DateTime? thisT)) { thisT = null; };
                using (var excel = new EPPlusHelper())
                {
                    var initializationResult = excel.Initial();//excel初始化
                    if (!initializationResult.IsSuccess)
                    {
                        // The continue leaves the using block, so the helper is still disposed
                        // before the next cycle.
                        emptyExceptionMsg += FormatHelper.GetWord("InitializationFailedExeclFormat", SelectCyc);
                        continue;
                    }
                    //写表头
                    //写内容
                    SetDayReport(dt, SpDt, FormatHelper.GetWord("ThePeroidOfTask",SelectTask.TaskName,SelectCyc), lastT, thisT, excel, SelectProject.NVariationPre, UserData);
                    excel.SetPrinter(true, true);
                    var saveResult = excel.Save(filePath);
                    if (!saveResult.IsSuccess)
                    {
                        emptyExceptionMsg += FormatHelper.GetWord("SaveExcelOfPeroidFailFormat", SelectCyc);
                        continue;
                    }
                    // Saved paths are added in cycle order, and the first success marks the whole
                    // result as successful.
                    result.Content.Add(filePath);
                    result.IsSuccess = true;
                }
            }
            // After the loop, a zero progress call with the "Empty" text forces a final progress
            // update.
            this.risProcessChange(0, 0, FormatHelper.GetWord("Empty"));//强制更新
            // The collected messages become the error only when no cycle succeeded. If some cycles
            // succeeded, the messages about failed cycles are dropped.
            if (!result.IsSuccess) result.InnerException = new Exception(emptyExceptionMsg);
            return result;
        }
        /// <summary>
        /// Fills FileFormat with the task name as the first argument and the cycle as the second,
        /// then appends ".xlsx" inside FileDir.
        /// </summary>
        static string GetFileFullName(string taskName, int SelectCyc, string FileDir)
        {
            var fileName = string.Format(FileFormat, taskName, SelectCyc);
            return System.IO.Path.Combine(FileDir, fileName + ".xlsx");
        }
            
        /// <summary>
        /// 日报计算
        /// </summary>
        public static void SetDayReport(DataTable dt, DataTable SpDt, string Title, DateTime? lastT, DateTime? thisT, EPPlusHelper exp, int NVariationPre, string remark)
        {
            // A null data table or study-point table returns without writing anything. The caller
            // still saves the workbook, which is then empty.
            if (dt == null)
            {
                return;
            }
            if (SpDt == null)
            {
                return;
            }
            // Rows are zero-based. With three data rows, the layout is: title on row 0, times on
            // row 1, column headers on rows 2–3, data on rows 4–6, description on rows 7–8, blank
            // row 9, summary headers on rows 10–11, and North/East/Height maxima on rows 12–14.
            int currentRowIndex = 0;
            SetHeader(exp, Title, lastT, thisT, ref currentRowIndex);
            FillData1(exp, dt, SpDt, ref currentRowIndex, remark, NVariationPre);
            SetHeader2(exp, ref currentRowIndex);
            FillData2(exp, dt, currentRowIndex, NVariationPre);
        }

        /// <summary>
        /// Adds the summary header after the description block. The first of its two rows labels
        /// four two-column groups, the second row holds point-name and value labels, and column 0
        /// gets North, East and Height labels for the three rows that FillData2 fills.
        /// </summary>
        private static void SetHeader2(EPPlusHelper excel, ref int currentRowIndex, int sheetIndex = 0)
        {
            // Moving the index forward first leaves one blank row between the description block
            // and this header.
            currentRowIndex++;
            excel.MergedRegion(currentRowIndex, currentRowIndex, 1, 2, sheetIndex);
            excel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("The_maximum_value_of_this_change_header"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 3, 4, sheetIndex);
            excel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("Maximum_cumulative_change_header"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 5, 6, sheetIndex);
            excel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("The_maximum_rate_of_change_this_time_header"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 7, 8, sheetIndex);
            excel.SetCellValue(currentRowIndex, 7, FormatHelper.GetWord("Maximum_cumulative_rate_of_change_header"), sheetIndex);

            excel.SetCellValue(currentRowIndex + 1, 1, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 2, FormatHelper.GetWord("ValueMm"), sheetIndex);

            excel.SetCellValue(currentRowIndex + 1, 3, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 4, FormatHelper.GetWord("ValueMm"), sheetIndex);

            excel.SetCellValue(currentRowIndex + 1, 5, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 6, FormatHelper.GetWord("ValueMmPerDay"), sheetIndex);

            excel.SetCellValue(currentRowIndex + 1, 7, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 8, FormatHelper.GetWord("ValueMmPerDay"), sheetIndex);

            excel.SetCellValue(currentRowIndex + 2, 0, FormatHelper.GetWord("North"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 3, 0, FormatHelper.GetWord("East"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 4, 0, FormatHelper.GetWord("Height"), sheetIndex);

            // Borders and styles the header rows together with the three empty value rows that
            // FillData2 will fill.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 4, 0, 8, sheetIndex);

            // Leaves the index one row past the Height row. FillData2 depends on this position
            // when it subtracts 3.
            currentRowIndex = currentRowIndex + 5;
        }

        /// <summary>
        /// Writes, for each of the twelve change and rate columns, the name of the point with the
        /// largest value and that value. Rows follow North, East and Height, and columns follow
        /// this change, cumulative change, this rate and cumulative rate. The index is taken by
        /// value, so nothing after this call can use it.
        /// </summary>
        private static void FillData2(EPPlusHelper exp, DataTable dt, int currentRowIndex, int varPre = 2, int sheetIndex = 0)
        {
            // Number format built from the decimal precision. The same format is also passed with
            // the point-name cells.
            string excelFormat = GetExcelFormat(varPre);
            // Going back three rows from the index SetHeader2 left behind lands on the North row.
            // With three data points, the index is 15 and RowIndex is 12.
            int RowIndex = currentRowIndex - 3;
            MaxValue m = Max("This_dN", dt);
            exp.SetCellValue(RowIndex, 1, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex, 2, m.Value, sheetIndex, excelFormat);
            m = Max("This_dE", dt);
            exp.SetCellValue(RowIndex + 1, 1, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 1, 2, m.Value, sheetIndex, excelFormat);
            m = Max("This_dZ", dt);
            exp.SetCellValue(RowIndex + 2, 1, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 2, 2, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dN", dt);
            exp.SetCellValue(RowIndex, 3, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex, 4, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dE", dt);
            exp.SetCellValue(RowIndex + 1, 3, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 1, 4, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dZ", dt);
            exp.SetCellValue(RowIndex + 2, 3, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 2, 4, m.Value, sheetIndex, excelFormat);

            m = Max("This_dNspd", dt);
            exp.SetCellValue(RowIndex, 5, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex, 6, m.Value, sheetIndex, excelFormat);
            m = Max("This_dEspd", dt);
            exp.SetCellValue(RowIndex + 1, 5, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 1, 6, m.Value, sheetIndex, excelFormat);
            m = Max("This_dZspd", dt);
            exp.SetCellValue(RowIndex + 2, 5, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 2, 6, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dNspd", dt);
            exp.SetCellValue(RowIndex, 7, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex, 8, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dEspd", dt);
            exp.SetCellValue(RowIndex + 1, 7, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 1, 8, m.Value, sheetIndex, excelFormat);
            m = Max("Ac_dZspd", dt);
            exp.SetCellValue(RowIndex + 2, 7, m.POINT_NAME, sheetIndex, excelFormat);
            exp.SetCellValue(RowIndex + 2, 8, m.Value, sheetIndex, excelFormat);
        }

        /// <summary>
        /// Pairs the point name with its value for one summary cell.
        /// </summary>
        public class MaxValue
        {
            public string POINT_NAME { get; set; }
            public double Value { get; set; }
        }

        /// <summary>
        /// Scans all rows in a linear pass and keeps the first row with the strictly largest value,
        /// so ties go to the earlier row. The comparison is signed: for -5 and 3 the result is 3.
        /// An empty table gives double.MinValue and an empty name.
        /// </summary>
        public static MaxValue Max(string Column, DataTable dt)
        {
            MaxValue mv = new MaxValue() { Value = double.MinValue, POINT_NAME = string.Empty };
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                double value = Convert.ToDouble(dt.Rows[i][Column]);
                if (value > mv.Value)
                {
                    mv.POINT_NAME = dt.Rows[i]["POINT_NAME"].ToString();
                    mv.Value = value;
                }
            }
            return mv;
        }
        /// <summary>
        /// Writes the top header. Row one is the title merged across columns 0–13. Row two holds
        /// the previous and this observation labels with their times, each in a three-column merge.
        /// The next two rows hold point name and mileage, each spanning both rows, then four groups
        /// of North/East/Height headers.
        /// </summary>
        private static void SetHeader(EPPlusHelper excel, string title, DateTime? lastCycDate, DateTime? thisCycDate, ref int currentRowIndex, int sheetIndex = 0)
        {
            excel.MergedRegion(currentRowIndex, currentRowIndex, 0, 13, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, title, sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 13, sheetIndex);

            currentRowIndex++;
            excel.MergedRegion(currentRowIndex, currentRowIndex, 2, 4, sheetIndex);
            excel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("Previous_peroid_observation"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 5, 7, sheetIndex);
            // A missing time leaves the merged cell empty rather than writing a default date.
            if (lastCycDate.HasValue)
            {
                excel.SetCellValue(currentRowIndex, 5, lastCycDate.Value, sheetIndex);
            }
            excel.MergedRegion(currentRowIndex, currentRowIndex, 8, 10, sheetIndex);
            excel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("This_observation_period"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 11, 13, sheetIndex);
            if (thisCycDate.HasValue)
            {
                excel.SetCellValue(currentRowIndex, 11, thisCycDate.Value, sheetIndex);
            }
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 13, sheetIndex);

            currentRowIndex++;
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 0, 0, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 1, 1, sheetIndex);
            excel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("Mileage"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 2, 4, sheetIndex);
            excel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("This_change_amount_MM"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 2, FormatHelper.GetWord("North"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 3, FormatHelper.GetWord("East"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 4, FormatHelper.GetWord("Height"), sheetIndex);


            excel.MergedRegion(currentRowIndex, currentRowIndex, 5, 7, sheetIndex);
            excel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("Cumulative_change_amount_mm"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 5, FormatHelper.GetWord("North"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 6, FormatHelper.GetWord("East"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 7, FormatHelper.GetWord("Height"), sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex, 8, 10, sheetIndex);
            excel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("Change_rate_this_time_mm_per_day"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 8, FormatHelper.GetWord("North"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 9, FormatHelper.GetWord("East"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 10, FormatHelper.GetWord("Height"), sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex, 11, 13, sheetIndex);
            excel.SetCellValue(currentRowIndex, 11, FormatHelper.GetWord("CumulativeRateOfChange"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 11, FormatHelper.GetWord("North"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 12, FormatHelper.GetWord("East"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 13, FormatHelper.GetWord("Height"), sheetIndex);

            // Styles the two column-header rows. The title and time rows are styled separately
            // above.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 1, 0, 13, sheetIndex);
            // Leaves the index on the first data row, which is 4 when starting from 0.
            currentRowIndex = currentRowIndex + 2;
        }

        /// <summary>
        /// Writes one row per point. Each row holds the point name, the mileage found in the
        /// study-point table, and twelve formatted values in the same column order as the header.
        /// The description block follows the data rows.
        /// </summary>
        private static void FillData1(EPPlusHelper excel, DataTable dt, DataTable SpDt, ref int currentRowIndex, string remark, int varPre = 2, int sheetIndex = 0)
        {
            string excelFormat = GetExcelFormat(varPre);
            // The row index moves forward with i, so after the loop it points at the first row
            // past the data.
            for (int i = 0; i < dt.Rows.Count; i++, currentRowIndex++)
            {
                DataRow row = null;
                // Linear search by point name, and the first match wins. Every data row scans the
                // whole study-point table.
                for (int j = 0; j < SpDt.Rows.Count; j++)
                {
                    DataRow r = SpDt.Rows[j];
                    if (r["POINT_NAME"].ToString() == dt.Rows[i]["POINT_NAME"].ToString())
                    {
                        row = r;
                        break;
                    }
                }
                // Points missing from the study-point table show the fixed mileage "0+00".
                var mileage = row != null ? row["Mileage"].ToString() : "0+00";
                excel.SetCellValue(currentRowIndex, 0, dt.Rows[i]["POINT_NAME"].ToString(), sheetIndex);
                excel.SetCellValue(currentRowIndex, 1, mileage, sheetIndex);
                excel.SetCellValue(currentRowIndex, 2, Convert.ToDouble(dt.Rows[i]["This_dN"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 3, Convert.ToDouble(dt.Rows[i]["This_dE"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 4, Convert.ToDouble(dt.Rows[i]["This_dZ"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 5, Convert.ToDouble(dt.Rows[i]["Ac_dN"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 6, Convert.ToDouble(dt.Rows[i]["Ac_dE"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 7, Convert.ToDouble(dt.Rows[i]["Ac_dZ"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 8, Convert.ToDouble(dt.Rows[i]["This_dNspd"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 9, Convert.ToDouble(dt.Rows[i]["This_dEspd"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 10, Convert.ToDouble(dt.Rows[i]["This_dZspd"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 11, Convert.ToDouble(dt.Rows[i]["Ac_dNspd"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 12, Convert.ToDouble(dt.Rows[i]["Ac_dEspd"]), sheetIndex, excelFormat);
                excel.SetCellValue(currentRowIndex, 13, Convert.ToDouble(dt.Rows[i]["Ac_dZspd"]), sheetIndex, excelFormat);
            }
            // The description label and the remark are each merged over two rows, and the remark
            // also spans columns 1–13.
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 0, 0, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 1, 13, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Description"), sheetIndex);
            excel.SetCellValue(currentRowIndex, 1, remark, sheetIndex);

            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 1, 0, 13, sheetIndex);

            // Moves past the two description rows, so SetHeader2 starts from the row right after
            // them.
            currentRowIndex = currentRowIndex + 2;
        }
        /// <summary>
        /// Hides the inherited NAME member with the localized report name.
        /// </summary>
        public static new string NAME { get; } = FormatHelper.GetWord("DayReport");
        /// <summary>
        /// Looked up once, when the type is first used. It serves as FileNameFormat in the
        /// constructor and as the format in GetFileFullName.
        /// </summary>
        static readonly string FileFormat = FormatHelper.GetWord("TaskPeroidReportFormat");
    }
}

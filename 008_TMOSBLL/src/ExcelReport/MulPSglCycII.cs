/*
 * Builds multi-point single-cycle Excel workbooks from point tables, either one per cycle in a
 * selected range or one for several task/cycle pairs. Each workbook gets a merged title row, a
 * twelve-column header, one row per point and optionally a dN/dE/dZ line chart. OutPut runs outPut
 * on a thread-pool thread, and both export paths share SetHeader, SetTable and SetChart, which
 * advance a row counter passed by ref so data starts right below the header. outPut uses
 * this.cycBLL as it stands, while OutPutMultTask replaces it with one built from the first
 * selection.
 */
using AlveTix.Excel;
using QuariLor;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using System.IO;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 多点单周期报表II
    /// </summary>
    public class MulPSglCycII : ExcelReportHandler, IMultiTaskExcelReport, OperationBLL.SaveAs.ISaveAs
    {
        /// <summary>
        /// 构造函数，初始化一些参数
        /// </summary>
        public MulPSglCycII()
        {
            this.Name = FormatHelper.GetWord("MultiPointSinglePeriodII");
            this.Alias = FormatHelper.GetWord("Multiple_point_single_cycle_report_2");
            // These flags say what the report needs from the caller: a variation model and a point
            // group, but no individual point list; SetTable and SetChart read VarModel to choose
            // the This_ or Ac_ columns.
            this.NeedSelectVarModel = true;
            this.NeedSelectPointTeam = true;
            this.NeedSelectPoints = false;
            this.PreviewPicturePath = Path.Combine(RootDir, "Picture", "多点单周期II.png");
            this.FileNameFormat = FormatHelper.GetWord("MulPSglCycIIReportFormat");
            this.CanOutPutChart = true;
            this.IsEnableUsePointNameReplace = true;
        }
        /// <summary>
        /// 外界接口函数，直接导出报表文件，并返回导出的文件的完整路径列表集合
        /// </summary>
        /// <returns>成功生成的文件列表</returns>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // The synchronous workbook generation runs off the calling thread, and its result is
            // passed back unchanged.
            return await Task.Run(() =>
            {
                return this.outPut();
            });
        }

        /// <summary>
        /// 导出多任务联合平差的结果
        /// </summary>
        /// <param name="selections">选择的任务，注意，只能选择一个周期</param>
        /// <returns></returns>
        public CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections)
        {
            // An empty selection gives a failed result carrying an exception instead of throwing.
            if (selections.Count == 0)
            {
                return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("No_task_selected_for_export")));
            }
            // Only the first selection's adjustor name chooses the CycBLL, and it overwrites the
            // instance field for later calls too.
            this.cycBLL = new CycBLL(selections[0].Task.GetAdjustorName(), this.SelectProject.DBName);
            ReportPointNameReplaceBLL pointNameReplaceBLL = new ReportPointNameReplaceBLL(this.SelectProject.DBName);
            List<ReportPointNameReplace> replaceList;
            // Unlike outPut, which filters by task, this loads every replacement record with a
            // positive ID, so renames from all tasks apply.
            pointNameReplaceBLL.List(t => t.ID > 0, out replaceList);
            var excelFmt = this.GetDefaultExcelFormats().ToArray();
            // Each task ID is paired with the cycle chosen for it, and these pairs drive both the
            // recent-data lookup and the table assembly.
            var taskCyc = selections.Select(t => new KeyValuePair<long, int>(t.Task.ID, t.OutPutCyc)).ToArray();
            var recentCycData = this.GetRecentCycData(taskCyc);
            //获取最近周期数据
            var excelData = this.GetTheCycData(recentCycData, replaceList, taskCyc);
            string excelFileName = FormatHelper.GetWord("MulPointSinglePeroidFormat", this.SelectProject.ProjectName);
            // VarModel.This appends the this-change label, and any other model appends the
            // cumulative label; the title below follows the same rule.
            excelFileName += this.VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation");
            excelFileName += FormatHelper.GetWord("MultiTask");
            var fullName = this.GetFileFullName(this.FileDir, excelFileName);
            string title = FormatHelper.GetWord("MulPointSinglePeroidFormat") + (this.VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation"));
            var result = new CommonExecuteResult<string>();
            // The using block disposes the workbook on every exit, including the early return
            // after a failed Initial.
            using (EPPlusHelper npoiExcel = new EPPlusHelper())
            {
                CommonExecuteResult initialResult = npoiExcel.Initial();
                if (!initialResult.IsSuccess)
                {
                    return new CommonExecuteResult<string>(initialResult.InnerException);
                }
                // The row counter starts at 0; SetHeader leaves it at 2, and SetTable then
                // advances it by one per data row.
                int cRow = 0;
                SetHeader(npoiExcel, title, 0, ref cRow);
                SetTable(npoiExcel, excelData, 0, replaceList, ref cRow);
                if (this.IsOutPutChart)
                {
                    SetChart(npoiExcel, fullName, excelData.Rows.Count, 0);
                }
                npoiExcel.SetPrinter(true, true);
                CommonExecuteResult<string> saveResult = npoiExcel.Save(fullName);
                // If saving fails, the result is returned without Content or IsSuccess being set
                // here, so callers get no path.
                if (saveResult.IsSuccess)
                {
                    result.Content = fullName;
                    result.IsSuccess = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one workbook per cycle from SelectStartCyc to SelectEndCyc inclusive, so start 3
        /// and end 5 try three files. The result counts as successful once any file saves, and
        /// cycles that fail to load or initialise are skipped without an error entry.
        /// </summary>
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            // A negative point group means none was chosen, so the method returns at once with an
            // exception and an empty list.
            if (this.SelectPointTeam < 0)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("No_report_point_group_has_been_specified_Please_specify_a_point_group_in_More_and_ReportSettings"));
                return result;
            }
            var taskId = this.SelectTask.ID;
            //获取重命名列表
            ReportPointNameReplaceBLL pointNameReplaceBLL = new ReportPointNameReplaceBLL(this.SelectProject.DBName);
            List<ReportPointNameReplace> replaceList;
            // Only renames for the current task are loaded here.
            pointNameReplaceBLL.List(t => t.TaskId == taskId, out replaceList);
            var excelFmt = this.GetDefaultExcelFormats().ToArray();
            // Progress is reported as (End−Start, i−Start); for cycles 3 to 5 that gives (2,0),
            // (2,1) and (2,2).
            for (int i = this.SelectStartCyc; i <= this.SelectEndCyc; i++)
            {
                //进度条提示
                this.risProcessChange(this.SelectEndCyc - this.SelectStartCyc, i - this.SelectStartCyc,
                    FormatHelper.GetWord("ExportIngThePeroidDataFormat", i));

                //获取周期数据
                System.Data.DataTable dt = null;
                //读取失败则继续，避免因为单周期读取失败，导致出不了后面的周期数据
                if (!this.cycBLL.ListCycOrderByTeam(i, this.SelectPointTeam, this.SelectTask.ID, out dt, true)) continue;
                var txtTitle = FormatHelper.GetWord("Empty");
                txtTitle = string.Format(FormatHelper.GetWord("TaskSelectPeriodVerModeFormat"),
                this.SelectTask.TaskName, i, this.VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation"));
                // The file name format receives the task object and the cycle number, and the
                // variation label is appended after it.
                var txtFileName = string.Format(this.FileNameFormat, this.SelectTask, i);
                txtFileName += this.VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation");
                string fullName = this.GetFileFullName(this.FileDir, txtFileName);
                using (EPPlusHelper npoiasasExcel = new EPPlusHelper())
                {
                    CommonExecuteResult initialResult = npoiasasExcel.Initial();
                    if (!initialResult.IsSuccess)
                    {
                        // A failed initialisation skips this cycle only, and the loop continues
                        // with the next one.
                        continue;
                    }
                    int cRow = 0;
                    this.SetHeader(npoiasasExcel, txtTitle, 0, ref cRow);
                    this.SetTable(npoiasasExcel, dt, 0, replaceList, ref cRow);
                    if (this.IsOutPutChart)
                    {
                        this.SetChart(npoiasasExcel, fullName, dt.Rows.Count, 0);
                    }
                    npoiasasExcel.SetPrinter(true, true);
                    var saveResult = npoiasasExcel.Save(fullName);
                    if (saveResult.IsSuccess)
                    {
                        result.Content.Add(fullName);
                        result.IsSuccess = true;
                    }
                }
            }
            // Resets the progress display once all cycles are processed.
            this.risProcessChange(0, 0, FormatHelper.GetWord("Empty"));
            return result;
        }
        /// <summary>
        /// Writes the title into the row at currentRow, merged over columns 0–11, and the column
        /// headings into the next row, then styles both. It leaves currentRow two rows further on,
        /// so a start of 0 gives the title in row 0, headings in row 1 and currentRow 2.
        /// </summary>
        private void SetHeader(EPPlusHelper npoiExcel, string title, int index, ref int currentRow)
        {
            npoiExcel.MergedRegion(currentRow, currentRow, 0, 11, index);
            npoiExcel.SetCellValue(currentRow, 0, title, index); currentRow++;
            npoiExcel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PeroidHeader"), index);
            npoiExcel.SetCellValue(currentRow, 1, FormatHelper.GetWord("PointName5"), index);
            npoiExcel.SetCellValue(currentRow, 2, FormatHelper.GetWord("Horizontal_angle_header"), index);
            npoiExcel.SetCellValue(currentRow, 3, FormatHelper.GetWord("ZenithAngleHeader"), index);
            npoiExcel.SetCellValue(currentRow, 4, FormatHelper.GetWord("SlopeDistanceHeader"), index);
            npoiExcel.SetCellValue(currentRow, 5, "    N    ", index);
            npoiExcel.SetCellValue(currentRow, 6, "    E    ", index);
            npoiExcel.SetCellValue(currentRow, 7, "    Z    ", index);
            npoiExcel.SetCellValue(currentRow, 8, "   dN   ", index);
            npoiExcel.SetCellValue(currentRow, 9, "   dE   ", index);
            npoiExcel.SetCellValue(currentRow, 10, "   dZ   ", index);
            npoiExcel.SetCellValue(currentRow, 11, FormatHelper.GetWord("TimeHeader"), index);
            // currentRow was already incremented, so currentRow−1 is the title row and the style
            // covers both header rows.
            npoiExcel.SetRangeCellStyle(currentRow - 1, currentRow, 0, 11, index);
            currentRow++;
        }
        private void SetTable(EPPlusHelper npoiExcel, System.Data.DataTable dt, int index,
            List<ReportPointNameReplace> reportPointNameReplaces, ref int currentRow)
        {
            // Slope distance and N/E/Z use the coordinate precision, and the dN/dE/dZ deltas use
            // the variation precision.
            var deltaExcelFmt = GetExcelFormat(this.SelectProject.NCoordinatePre);
            var dcExcelFmt = GetExcelFormat(this.SelectProject.NVariationPre);
            var startRow = currentRow;
            for (int i = 0; i < dt.Rows.Count; i++, currentRow++)
            {
                var oriPointName = dt.Rows[i]["POINT_NAME"].ToString();
                // If several rename records share a source name, the first one wins; with no match
                // the original name is kept.
                var mapPoint = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == oriPointName);

                npoiExcel.SetCellValue(currentRow, 0, Convert.ToInt32(dt.Rows[i]["CYC"]), index);
                npoiExcel.SetCellValue(currentRow, 1, mapPoint == null ? oriPointName : mapPoint.TargetPointName, index);
                // Horizontal and zenith angles are written as text, not as numbers.
                npoiExcel.SetCellValue(currentRow, 2, Convert.ToString(dt.Rows[i]["AvgHar"]), index);
                npoiExcel.SetCellValue(currentRow, 3, Convert.ToString(dt.Rows[i]["AvgVar"]), index);
                npoiExcel.SetCellValue(currentRow, 4, Convert.ToDouble(dt.Rows[i]["dAvgSD"]), index, deltaExcelFmt);
                npoiExcel.SetCellValue(currentRow, 5, Convert.ToDouble(dt.Rows[i]["N"]), index, deltaExcelFmt);
                npoiExcel.SetCellValue(currentRow, 6, Convert.ToDouble(dt.Rows[i]["E"]), index, deltaExcelFmt);
                npoiExcel.SetCellValue(currentRow, 7, Convert.ToDouble(dt.Rows[i]["Z"]), index, deltaExcelFmt);
                // VarModel.This reads the This_ delta columns, and every other model reads the Ac_
                // cumulative columns.
                if (this.VarModel == VarModel.This)
                {
                    npoiExcel.SetCellValue(currentRow, 8, Convert.ToDouble(dt.Rows[i]["This_dN"]), index, dcExcelFmt);
                    npoiExcel.SetCellValue(currentRow, 9, Convert.ToDouble(dt.Rows[i]["This_dE"]), index, dcExcelFmt);
                    npoiExcel.SetCellValue(currentRow, 10, Convert.ToDouble(dt.Rows[i]["This_dZ"]), index, dcExcelFmt);
                }
                else
                {
                    npoiExcel.SetCellValue(currentRow, 8, Convert.ToDouble(dt.Rows[i]["Ac_dN"]), index, dcExcelFmt);
                    npoiExcel.SetCellValue(currentRow, 9, Convert.ToDouble(dt.Rows[i]["Ac_dE"]), index, dcExcelFmt);
                    npoiExcel.SetCellValue(currentRow, 10, Convert.ToDouble(dt.Rows[i]["Ac_dZ"]), index, dcExcelFmt);
                }
                npoiExcel.SetCellValue(currentRow, 11, Convert.ToDateTime(dt.Rows[i]["Time"]), index);
            }
            // Autofit spans from the first data row to currentRow, which is now one past the last
            // data row.
            npoiExcel.AutoFitCellSize(startRow, currentRow, 0, 11, index);
        }
        /// <summary>
        /// Places the chart below the table, in rows 5+rowCount to 20+rowCount and columns 0–9. The
        /// data range covers the heading row plus the data rows, with columns 8, 9 and 10 (dN, dE,
        /// dZ) as series. With 10 points the data range is rows 1–11, matching the heading at row 1
        /// and data in rows 2–11, and the chart fills rows 15–30. VarModel.Ac selects the
        /// cumulative curve title, and any other model selects the this-change title.
        /// </summary>
        private void SetChart(EPPlusHelper excel, string fileName, int rowCount, int index)
        {
            excel.CreateLineMarkerChartByMultiColumn(0, new ExcelRange()
            {
                FirstRow = 5 + rowCount,
                LastRow = 20 + rowCount,
                FirstColumn = 0,
                LastColumn = 9
            },
                new ExcelRange()
                {
                    FirstRow = 1,
                    LastRow = 1 + rowCount,
                    FirstColumn = 1,
                    LastColumn = 11
                }, new int[] { 8, 9, 10 }, this.VarModel == VarModel.Ac ?
                FormatHelper.GetWord("Cumulative_change_curve") :
            FormatHelper.GetWord("This_change_curve"), FormatHelper.GetWord("PointName"), "mm");

        }
    }
}

/*
 * Produces a coordinate report for a task. It reads cycle rows from five cycles before the
 * selected start up to the selected end, extracts the selected rows, sorts them by team, and
 * writes point name, N, E, Z and cycle onto the first sheet. Alarm values at the chosen filter
 * level become an overflow table that, with the sorted and original data, feeds a summary on the
 * second sheet. OutPut runs the whole export on a thread-pool task.
 */
using QuariLor;
using AlveTix.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using static TMOS_BLL.ExcelReport.ExcelReportHandler;

namespace TMOS_BLL.ExcelReport
{
    public class SimpleCoordOuputBest : ExcelReportHandler,IExcelReportHandler, IBaseReportHandler
    {

        public SimpleCoordOuputBest()
        {
            this.Name = FormatHelper.GetWord("MultPointMultPeroidBestData");
            this.NeedSelectVarModel = false;
            this.NeedSelectPointTeam = true;
            this.NeedSelectPoints = false;
            this.CanOutPutChart = false;
            this.IsEnableUsePointNameReplace = true;
            this.EnableRemoveNullRow = true;
            this.NeedUserData = true;
            UserData = "1,0";
            UserDataTips = FormatHelper.GetWord("SimpleCoordOuputBestReportUseDataTips");
            this.IsEnableUseOutputFilter = true;
        }

        /// <summary>
        /// Runs the synchronous export on the thread pool so callers can await it without blocking.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            long taskId = this.SelectTask.ID;
            ReportPointNameReplaceBLL reportPointNameReplaceBLL = new ReportPointNameReplaceBLL(this.SelectProject.DBName);
            reportPointNameReplaceBLL.List(t => t.TaskId == taskId, out List<ReportPointNameReplace> reportPointNameReplaces);
            // The query window starts five cycles early: with start 10 and end 20 it loads cycles
            // 5 to 20, and GetMultCycSelectedDataTable then picks the report rows from that
            // window.
            int minCyc = this.SelectStartCyc - 5;
            int maxCyc = this.SelectEndCyc;
            long taskID = this.SelectTask.ID;
            // A failed query returns the BLL's last exception instead of a file list.
            if (!cycBLL.ExecuteDt(t => t.TaskId == taskID && t.CYC <= maxCyc && t.CYC >= minCyc, out DataTable originDt))
            {
                return new CommonExecuteResult<List<string>>(cycBLL.LastException);
            }
            var extractGood = GetMultCycSelectedDataTable(originDt);
            if (!extractGood.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(extractGood.InnerException);
            }

            List<PointAlarmValue> filterRows = new PointAlarmValueBLL(SelectProject.DBName).GetPointAlarmValue(SelectTask.ID, this.FilterLevel);

            // The overflow table is built from the alarm values, the extracted rows and the
            // IsUseOutputFilter switch, and is passed only to the summary.
            DataTable filterDt = GetOverFlowRows(filterRows, extractGood.Content, this.IsUseOutputFilter);

            var thisCycDt = OrderByTeam(extractGood.Content, reportPointNameReplaces);

            string coordFormat = GetExcelFormat(SelectProject.NCoordinatePre);

            string varFormat = GetExcelFormat(SelectProject.NVariationPre);

            var filename = GetFileFullName(FileDir, FormatHelper.GetWord("SimpleCoordOuputBestReportNameFormat", SelectTask.TaskName, SelectStartCyc, SelectEndCyc));
            using (EPPlusHelper helper = new EPPlusHelper())
            {
                var helperState = helper.Initial();
                if (!helperState.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(helperState.InnerException);
                }
                int currentRow = 0;
                int currentSheetIndex = 0;
                // Sheet 0 gets a five-column header (point name, N, E, Z, cycle), and data rows
                // start at row 1.
                helper.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName"), currentSheetIndex);
                helper.SetCellValue(currentRow, 1, "N", currentSheetIndex);
                helper.SetCellValue(currentRow, 2, "E", currentSheetIndex);
                helper.SetCellValue(currentRow, 3, "Z", currentSheetIndex);
                
                helper.SetCellValue(currentRow, 4, FormatHelper.GetWord("Peroid"), currentSheetIndex);
                currentRow++;
                for (int i = 0; i < thisCycDt.Rows.Count; i++, currentRow++)
                {
                    DataRow thisCyc = thisCycDt.Rows[i];
                    var pi = thisCyc["POINT_NAME"].ToString();


                    // The first replacement whose SourcePointName equals the raw name supplies the
                    // displayed name; otherwise the raw name is used.
                    var replaceItem = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == pi);

                    helper.SetCellValue(currentRow, 0, replaceItem == null ? pi : replaceItem.TargetPointName, currentSheetIndex);

                    helper.SetCellValue(currentRow, 1, Convert.ToDouble(thisCyc["N"]), currentSheetIndex, coordFormat);

                    helper.SetCellValue(currentRow, 2, Convert.ToDouble(thisCyc["E"]), currentSheetIndex, coordFormat);

                    helper.SetCellValue(currentRow, 3, Convert.ToDouble(thisCyc["Z"]), currentSheetIndex, coordFormat);
                    // The cycle is written as the raw cell object, without conversion or a number
                    // format.
                    helper.SetCellValue(currentRow, 4, thisCyc["CYC"], currentSheetIndex);
                }

                // Auto-fit covers data rows 1 to currentRow and columns 0 to 4.
                helper.AutoFitCellSize(1, currentRow, 0, 4, currentSheetIndex);

                // The summary goes on sheet 1 and receives the sorted rows, the overflow rows, the
                // name replacements and the unextracted query table.
                SetSummy(helper, 1, thisCycDt, filterDt, reportPointNameReplaces, originDt);


                // Only a successful save returns the file name; otherwise the save's inner
                // exception is returned.
                var saveState = helper.Save(filename);
                if (saveState.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(new List<string>() { filename });
                }
                else
                {
                    return new CommonExecuteResult<List<string>>(saveState.InnerException);
                }

            }
        }

    }
}

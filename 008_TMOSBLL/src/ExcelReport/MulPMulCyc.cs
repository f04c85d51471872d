/*
 * Builds one Excel workbook with a sheet for each cycle in the selected range. Each sheet lists
 * the selected point team's observations with coordinates and either this-period or accumulated
 * displacements. OutPut runs the synchronous outPut on a worker task. outPut loops from
 * SelectStartCyc to SelectEndCyc and, for each cycle whose data loads, writes a title and header
 * with SetHeader and then data rows with FillTable, both advancing a row counter passed by ref.
 * After the loop it sets print options, saves to a single path and returns that path in the result
 * list.
 */
using QuariLor;
using AlveTix.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.Model;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 多点多周期
    /// </summary>
    public class MulPMulCyc : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler, ISaveAs
    {
        #region 构造函数
        /// <summary>
        /// Sets the preview picture, display name and file-name format, and flags that the user
        /// must choose a variation mode and a point team but not individual points.
        /// </summary>
        public MulPMulCyc()
        {
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "多点多周期.png");
            this.Name = FormatHelper.GetWord("MultiPointMultiPeriod");
            NeedSelectVarModel = true;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            FileNameFormat = FormatHelper.GetWord("TaskPeroidRangeFormat");
        }
        #endregion

        #region Helper
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // Runs the blocking work of loading data, writing sheets and saving the file inside
            // Task.Run, so an awaiting caller is not held while it runs.
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            // Content is created up front, so on failure callers get an empty list rather than
            // null; IsSuccess stays at its default unless the save succeeds.
            res.Content = new List<string>();
            string excelTabTitle = string.Format(
                FormatHelper.GetWord("TaskVarFormat"),
                SelectTask
                , VarModel == VarModel.This ? FormatHelper.GetWord("Current3") : FormatHelper.GetWord("Accumulation"));
            // FileNameFormat receives the task, start cycle and end cycle as arguments 0 to 2. A
            // suffix naming the variation mode is then appended, so the two modes produce
            // different file names for the same range.
            string fileName = string.Format(FileNameFormat, SelectTask, SelectStartCyc, SelectEndCyc);
            fileName += VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation");
            string filePath = GetFileFullName(FileDir, fileName);
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                CommonExecuteResult initialRes = excel.Initial();
                // If initialization fails, the result carries the inner exception and no path is
                // added.
                if (!initialRes.IsSuccess)
                {
                    res.InnerException = initialRes.InnerException;
                    return res;
                }
                // The sheet index only advances for cycles whose data loaded, so skipped cycles
                // leave no gap; for cycles 3 to 5 with cycle 4 failing, cycles 3 and 5 go to
                // sheets 0 and 1.
                int currentSheetIndex = 0;
                #region 获取数据
                for (int cycIndex = SelectStartCyc; cycIndex <= SelectEndCyc; cycIndex++)
                {
                    DataTable cycData = null;
                    // When the load returns false, nothing is written for that cycle and the loop
                    // moves on.
                    if (!cycBLL.ListCycOrderByTeam(cycIndex, SelectPointTeam, SelectTask.ID, out cycData,true))
                    {
                        continue;
                    }
                    // Row counting restarts at 0 for each sheet; SetHeader leaves it at 2, so data
                    // begins on the third row.
                    int currentRow = 0;
                    excel.SetSheetAlias(FormatHelper.GetFormatString("ThePeriodFormat", cycIndex.ToString()), currentSheetIndex);
                    SetHeader(excel, currentSheetIndex, FormatHelper.GetWord("ThePeroidOfTaskFormat", SelectTask.TaskName, cycIndex), ref currentRow);
                    FillTable(excel, currentSheetIndex, cycData, ref currentRow);

                    currentSheetIndex++;
                }
                #endregion
                // Print settings are applied once, after every sheet has been written.
                excel.SetPrinter(true, true);
                CommonExecuteResult saveRes = excel.Save(filePath);
                // If the save fails, the inner exception is passed back and no path is returned.
                if (!saveRes.IsSuccess)
                {
                    res.InnerException = saveRes.InnerException;
                    return res;
                }
                res.IsSuccess = true;
                res.Content.Add(filePath);
                return res;
            }
        }

        /// <summary>
        /// 设置表头
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="tilte"></param>
        /// <param name="currentRow"></param>
        private void SetHeader(EPPlusHelper excel, int sheetIndex, string tilte, ref int currentRow)
        {
            // The title spans columns 0 through 11, the same twelve columns that the header and
            // FillTable write.
            excel.MergedRegion(currentRow, currentRow, 0, 11, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 0, 11, sheetIndex, excel.TITLE_CELL_STYLE);
            excel.SetCellValue(currentRow, currentRow, tilte, sheetIndex);
            currentRow++;

            // This column order must match the order in which FillTable writes the fields of each
            // row.
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PeroidHeader"), sheetIndex);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("PointName5"), sheetIndex);
            excel.SetCellValue(currentRow, 2, FormatHelper.GetWord("AzimuthHeader"), sheetIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("Vertical_angle_header"), sheetIndex);
            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("SlopeDistanceHeader"), sheetIndex);
            excel.SetCellValue(currentRow, 5, "     N     ", sheetIndex);
            excel.SetCellValue(currentRow, 6, "     E     ", sheetIndex);
            excel.SetCellValue(currentRow, 7, "     Z     ", sheetIndex);
            excel.SetCellValue(currentRow, 8, "     dN     ", sheetIndex);
            excel.SetCellValue(currentRow, 9, "     dE     ", sheetIndex);
            excel.SetCellValue(currentRow, 10, "     dZ     ", sheetIndex);
            excel.SetCellValue(currentRow, 11, FormatHelper.GetWord("TimeHeader"), sheetIndex);
            currentRow++;
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="dt"></param>
        /// <param name="currentRow"></param>
        private void FillTable(EPPlusHelper excel, int sheetIndex, DataTable dt, ref int currentRow)
        {
            // The coordinate precision formats slope distance and N, E and Z. The variation
            // precision formats the three displacement columns. The remaining columns are written
            // without a format argument.
            string exlN = GetExcelFormat(this.SelectProject.NCoordinatePre);
            string exlVar = GetExcelFormat(this.SelectProject.NVariationPre);
            int fillStart = currentRow;
            for (int index = 0; index < dt.Rows.Count; index++)
            {
                DataRow row = dt.Rows[index];
                excel.SetCellValue(currentRow, 0, row["CYC"], sheetIndex);
                excel.SetCellValue(currentRow, 1, row["POINT_NAME"], sheetIndex);
                excel.SetCellValue(currentRow, 2, row["CorrectAzimuth"], sheetIndex);
                excel.SetCellValue(currentRow, 3, row["AvgVar"], sheetIndex);
                excel.SetCellValue(currentRow, 4, row["dAvgSD"], sheetIndex, exlN);
                excel.SetCellValue(currentRow, 5, row["N"], sheetIndex, exlN);
                excel.SetCellValue(currentRow, 6, row["E"], sheetIndex, exlN);
                excel.SetCellValue(currentRow, 7, row["Z"], sheetIndex, exlN);
                //根据偏移量字段获取含义
                excel.SetCellValue(currentRow, 8, row[this.VarModel == VarModel.This ? "This_dN" : "Ac_dN"], sheetIndex, exlVar);
                excel.SetCellValue(currentRow, 9, row[this.VarModel == VarModel.This ? "This_dE" : "Ac_dE"], sheetIndex, exlVar);
                excel.SetCellValue(currentRow, 10, row[this.VarModel == VarModel.This ? "This_dZ" : "Ac_dZ"], sheetIndex, exlVar);
                excel.SetCellValue(currentRow, 11, row["Time"], sheetIndex);
                currentRow++;
            }
            // The autofit range runs from the first data row to currentRow, which is one past the
            // last data row after the loop. The two header rows are outside this range.
            excel.AutoFitCellSize(fillStart, currentRow, 0, 11, sheetIndex);
        }
        #endregion
    }
}

/*
 * Exports an Excel workbook with one sheet per selected monitoring point, listing that point's
 * cycle records between the start and end cycle of the chosen task. OutPut moves the work off the
 * calling thread. For each point, outPut queries the records, skips points with no data, and lets
 * FillData write a title, headers and rows on the next free sheet. The number of rows on each
 * sheet is kept by point position so that SetChart can afterwards put a scatter chart of dN, dE
 * and dZ under each sheet's data. The workbook is then given print settings and saved under a name
 * built from the task, the cycle range and the variation mode.
 */
using AlveTix.Excel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// Single-point, multi-cycle report: the user must pick the points, the task, the cycle range
    /// and whether the variation columns show this-cycle or cumulative change.
    /// </summary>
    public class SglPMulCycTest : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler, ISaveAs
    {
        /// <summary>
        /// Sets NeedSelectPoints twice and NeedSelectPointTeam to false, so the points are picked
        /// one by one rather than by team; CanOutPutChart only offers the chart, and IsOutPutChart
        /// decides whether it is drawn.
        /// </summary>
        public SglPMulCycTest()
        {
            this.Name = FormatHelper.GetWord("SinglePointMultPeroids");
            this.PreviewPicturePath = Path.Combine(RootDir, "Picture", "单点多周期.png");
            this.NeedSelectPoints = true;
            this.FileNameFormat = FormatHelper.GetWord("PointOfPeriodRangeOfTheTaskFormat");
            this.NeedSelectVarModel = true;
            this.NeedSelectPointTeam = false;
            NeedSelectPoints = true;
            CanOutPutChart = true;
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
          // Runs the whole export on a thread-pool task so that a UI caller can await it while
          // progress is reported through risProcessChange.
          return  await Task.Run(new Func<CommonExecuteResult<List<string>>>(() => { return outPut(); }));
        }
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> ceResult = new CommonExecuteResult<List<string>>();
            ceResult.Content = new List<string>();
            ExcelColumnFormat[] columeformats = GetDefaultExcelFormats().ToArray();
            // FileNameFormat receives the task, the start cycle and the end cycle as arguments 0,
            // 1 and 2.
            string fileName = string.Format(FileNameFormat, SelectTask, SelectStartCyc, SelectEndCyc);
            // The suffix tells the two variation modes apart, so exporting both modes for the same
            // range gives two different file names.
            fileName += VarModel == VarModel.This ? FormatHelper.GetWord("This_change_amount") : FormatHelper.GetWord("CumulativeVariation");
            string filepath = GetFileFullName(FileDir, fileName);
            // Indexed by point, not by sheet. Points that are skipped keep a zero entry, which
            // SetChart passes over.
            int[] PointsRowCount = new int[SelectPoints.Length];
            using (EPPlusHelper npoiExcel = new EPPlusHelper())
            {
                CommonExecuteResult ceCreateBook = npoiExcel.Initial();
                // This early return leaves the using block before the progress reset at the end of
                // the method, and Content stays empty.
                if (!ceCreateBook.IsSuccess)
                {
                    ceResult.InnerException = ceCreateBook.InnerException;
                    return ceResult;
                }
                int sheetIndex = 0;
                int pointIndex = -1;
                foreach (PointNameID OnePoint in SelectPoints)
                {
                    // pointIndex is advanced before any skip, so it always matches the point's
                    // position in SelectPoints, while sheetIndex only counts points that produced
                    // a sheet.
                    pointIndex++;
                    //单个点数据获取
                    DataTable dt;
                    // The filter includes both ends of the cycle range; a failed query or an empty
                    // result skips the point without reporting an error.
                    bool queryIsSuccess = cycBLL.ExecuteDt(d => d.CYC >= SelectStartCyc && d.CYC <= SelectEndCyc && d.TaskId == SelectTask.ID && d.PointId == OnePoint.ID, out dt);
                    if (!queryIsSuccess)
                        continue;
                    if (dt.Rows.Count < 1)
                        continue;
                    // The row count is stored per point so SetChart can place each chart directly
                    // below that point's data.
                    PointsRowCount[pointIndex] = dt.Rows.Count;
                    // The project's coordinate and variation precisions control the number
                    // formats; the sheet is addressed by sheetIndex, so sheets are filled with no
                    // gaps.
                    FillData(npoiExcel, dt, VarModel, SelectProject.NCoordinatePre, SelectProject.NVariationPre, sheetIndex);
                    sheetIndex++;
                    // Progress is measured against all selected points, so if some are skipped the
                    // bar may not reach the total.
                    risProcessChange(SelectPoints.Length, sheetIndex, FormatHelper.GetWord("OutputDataIng"));
                }
                if (IsOutPutChart)
                {
                    // Charts are added only after every sheet is filled, because each chart's
                    // position depends on the row count recorded for its sheet.
                    this.SetChart(npoiExcel, PointsRowCount);
                }
                npoiExcel.SetPrinter(true, true);
                // If the save fails, Content stays empty and IsSuccess is not set, but no
                // exception is copied into the result.
                CommonExecuteResult ceSaveFile = npoiExcel.Save(filepath);
                if (ceSaveFile.IsSuccess)
                {
                    ceResult.Content.Add(filepath);
                    ceResult.IsSuccess = true;
                }
            }
            // Clears the progress display once the export has ended, whether or not the save
            // succeeded.
            risProcessChange(0, 0, FormatHelper.GetWord("Empty"));
            return ceResult;
        }
        private void SetChart(EPPlusHelper excel, int[] pointsRowCount)
        {
            // Iterates over every point, passing over entries left at zero for skipped points,
            // which have no sheet. The title uses SelectPoints[i], the point of that sheet.
            int sheet = 0;
            for (int i = 0; i < pointsRowCount.Length; i++)
            {
                if (pointsRowCount[i] < 1)
                    continue;
                risProcessChange(SelectPoints.Length, i, FormatHelper.GetWord("OutputChartIng"));
                // The data range starts at header row 1, so the column titles become the series
                // names, and series columns 8, 9 and 10 are dN, dE and dZ. With 10 rows the data
                // fills rows 2–11 and the chart takes rows 13–38 across columns 0–11.
                excel.CreateXYScatterSmoothChartByMultiColumn(sheet++, new ExcelRange() { FirstRow = pointsRowCount[i] + 3, LastRow = pointsRowCount[i] + 3 + 25, FirstColumn = 0, LastColumn = 11 },
                    new ExcelRange() { FirstRow = 1, LastRow = 1 + pointsRowCount[i], FirstColumn = 0, LastColumn = 11 },
                    new int[] { 8, 9, 10 }, this.SelectPoints[i].POINT_NAME + FormatHelper.GetWord("Variation"), FormatHelper.GetWord("Peroid"), "mm");
            }
        }
        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="npoiExcel"></param>
        /// <param name="dt"></param>
        private void FillData(EPPlusHelper npoiExcel, DataTable dt, VarModel varModel, int coordPre = 4, int varPre = 2, int index = 0)
        {
            // An empty table writes nothing, so the caller must not move to the next sheet index
            // for it; outPut already filters these out.
            if (dt.Rows.Count < 1)
                return;
            // Every row comes from the same point, so the first row's name titles the sheet and
            // later becomes its alias.
            string pointname = dt.Rows[0]["POINT_NAME"].ToString();

            //设置标题栏
            npoiExcel.MergedRegion(0, 0, 0, 11, index);
            // Row 0 is the merged title over columns 0–11, and row 1 holds the headers; SetChart
            // relies on this layout.
            npoiExcel.SetCellValue(0, 0, pointname, index);
            npoiExcel.SetCellValue(1, 0, FormatHelper.GetWord("PeroidHeader"), index);
            npoiExcel.SetCellValue(1, 1, FormatHelper.GetWord("PointName5"), index);
            npoiExcel.SetCellValue(1, 2, FormatHelper.GetWord("HorizontalAngleHeader"), index);
            npoiExcel.SetCellValue(1, 3, FormatHelper.GetWord("ZenithAngleHeader"), index);
            npoiExcel.SetCellValue(1, 4, FormatHelper.GetWord("SlopeDistanceHeader"), index);
            // The spaces pad these short headers so that autofit gives the coordinate columns a
            // usable width.
            npoiExcel.SetCellValue(1, 5, "    N    ", index);
            npoiExcel.SetCellValue(1, 6, "    E    ", index);
            npoiExcel.SetCellValue(1, 7, "    Z    ", index);
            npoiExcel.SetCellValue(1, 8, "   dN   ", index);
            npoiExcel.SetCellValue(1, 9, "   dE   ", index);
            npoiExcel.SetCellValue(1, 10, "   dZ   ", index);
            npoiExcel.SetCellValue(1, 11, FormatHelper.GetWord("TimeHeader"), index);
            npoiExcel.AutoFitCellSize(1, 1, 0, 11, index);
            //标题栏设置样式
            npoiExcel.SetRangeCellStyle(0, 1, 0, 11, index, 0);
            //坐标格式
            string coordFormate = ExcelReportHandler.GetExcelFormat(coordPre);
            // coordFormate is applied to the slope distance and to N, E and Z; varFormate is
            // applied only to the three variation columns.
            string varFormate = ExcelReportHandler.GetExcelFormat(varPre);
            //表格数据填充
            for (int i = 0, j = 2; i < dt.Rows.Count; i++, j++)
            {
                // Data rows start at row 2, with j running two ahead of i. The row's stored
                // columns must be convertible by Convert into the given types.
                npoiExcel.SetCellValue(j, 0, Convert.ToInt32(dt.Rows[i]["CYC"]), index);
                npoiExcel.SetCellValue(j, 1, Convert.ToString(dt.Rows[i]["POINT_NAME"]), index);
                npoiExcel.SetCellValue(j, 2, Convert.ToString(dt.Rows[i]["AvgHar"]), index);
                npoiExcel.SetCellValue(j, 3, Convert.ToString(dt.Rows[i]["AvgVar"]), index);
                npoiExcel.SetCellValue(j, 4, Convert.ToDouble(dt.Rows[i]["dAvgSD"]), index, coordFormate);
                npoiExcel.SetCellValue(j, 5, Convert.ToDouble(dt.Rows[i]["N"]), index, coordFormate);
                npoiExcel.SetCellValue(j, 6, Convert.ToDouble(dt.Rows[i]["E"]), index, coordFormate);
                npoiExcel.SetCellValue(j, 7, Convert.ToDouble(dt.Rows[i]["Z"]), index, coordFormate);
                // The mode picks the database columns: This_ gives the change since the previous
                // cycle, and Ac_ gives the accumulated change, under the same dN, dE and dZ
                // headers.
                if (varModel == VarModel.This)
                {
                    npoiExcel.SetCellValue(j, 8, Convert.ToDouble(dt.Rows[i]["This_dN"]), index, varFormate);
                    npoiExcel.SetCellValue(j, 9, Convert.ToDouble(dt.Rows[i]["This_dE"]), index, varFormate);
                    npoiExcel.SetCellValue(j, 10, Convert.ToDouble(dt.Rows[i]["This_dZ"]), index, varFormate);
                }
                else
                {
                    npoiExcel.SetCellValue(j, 8, Convert.ToDouble(dt.Rows[i]["Ac_dN"]), index, varFormate);
                    npoiExcel.SetCellValue(j, 9, Convert.ToDouble(dt.Rows[i]["Ac_dE"]), index, varFormate);
                    npoiExcel.SetCellValue(j, 10, Convert.ToDouble(dt.Rows[i]["Ac_dZ"]), index, varFormate);
                }
                // The time is written as a DateTime with no format string, so its display depends
                // on how the helper styles date cells.
                npoiExcel.SetCellValue(j, 11, Convert.ToDateTime(dt.Rows[i]["Time"]), index);
            }
            // Autofits from row 2 over the data rows, after the header row was fitted on its own
            // earlier.
            npoiExcel.AutoFitCellSize(2, dt.Rows.Count + 2, 0, 11, index);
            // The sheet is renamed last, using the point name that was read from the data.
            npoiExcel.SetSheetAlias(pointname, index);
        }
    }
}

/*
 * Builds an Excel report of approximate trigonometric-levelling adjustment along a traverse: it
 * takes the closure-error result and per-station info from DataProvider, then writes a title, a
 * two-row header, the per-station computation table, a closure summary and formula remarks into
 * one EPPlus workbook. A single row cursor, currentRowIndex, is passed by ref through each step,
 * so every step starts where the previous one ended. The steps must run in the order Output calls
 * them. The summary and remarks use ExcelTableSplitter, which can move output to a new sheet and
 * updates the sheet index they share.
 */
using AlveTix.Excel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// Report object that the traverse report and save-as flows drive through Output or OutPut;
    /// DataProvider has to be assigned before either is called.
    /// </summary>
    public class ElevationReport : ExcelReportHandler, ITraverseReport, OperationBLL.SaveAs.ISaveAs
    {
        public ElevationReport()
        {
            Name = FormatHelper.GetWord("Approximate_adjustment_of_the_elevation_of_the_conductor_triangle");
            Introduce = FormatHelper.GetWord("Can_only_calculate_closed_wires_and_attached_wires_not_applicable_to_wire_networks");
        }
        /// <summary>
        /// Passed on to every ExcelTableSplitter this report creates, for both the summary and the
        /// remarks.
        /// </summary>
        public bool IsUserPrinter { get; set; } = true;

        /// <summary>
        /// 每个Excel sheet 最大行数
        /// </summary>
        public int MaxRowOfEachSheet { get; set; } = 34;

        /// <summary>
        /// Source of the closure error and the station info; Output dereferences it without a null
        /// check.
        /// </summary>
        public ITraverseDataProvider DataProvider { get; set; }

        public async Task<CommonExecuteResult> Output(string fileName)
        {
            // The closure error is computed first; on failure the method returns its exception
            // before any workbook is created.
            var closureErrorRes = await DataProvider.GetClosureError();

            if (!closureErrorRes.IsSuccess)
            {
                return new CommonExecuteResult(closureErrorRes.InnerException);
            }

            // Used only to look up the atmospheric refraction index K for each printed station,
            // matched by station name.
            var stationInfos = DataProvider.GetStationInfos();


            var excel = new EPPlusHelper();

            // The Initial result is not checked; res is overwritten by the Save result, which is
            // what the caller gets.
            var res = excel.Initial();
            // Shared cursors: the row advances through every step, while only the summary and
            // remark steps can advance sheetIndex.
            int currentRowIndex = 0;
            int sheetIndex = 0;

            //创建Title
            SetTitle(ref excel, ref currentRowIndex);
            //创建表头
            SetHeader(ref excel, ref currentRowIndex);

            //计算结果表格
            FillMainTable(excel, closureErrorRes.Content, stationInfos, ref currentRowIndex);

            //概算结果表格
            FillSummy(excel, closureErrorRes.Content, ref currentRowIndex, ref sheetIndex);

            // Remarks continue from the row and sheet left by the summary, so they may land on a
            // later sheet.
            FillRemark(excel, ref currentRowIndex, ref sheetIndex);


            excel.SetPrinter(true, true);

            res = excel.Save(fileName);

            return res;
        }

        /// <summary>
        /// Writes to the fixed cell A1 and merges row 0 across columns 0–11 no matter what the
        /// cursor holds, so this must be the first write; afterwards the cursor is 1.
        /// </summary>
        private void SetTitle(ref EPPlusHelper excel, ref int currentRowIndex)
        {
            //创建Title
            excel.SetCellValue("A1", FormatHelper.GetWord("Calculation_Table_for_Triangular_Elevation_of_Wires"));
            excel.MergedRegion(0, 0, 0, 11);
            excel.SetRangeCellStyle(0, 0, 0, 11, 0);
            currentRowIndex = currentRowIndex + 1;
        }

        /// <summary>
        /// Header rows always go to sheet 0 and take two rows: a caption row and a unit row below
        /// it. Columns without a unit (station, target, station name) are merged vertically.
        /// </summary>
        private void SetHeader(ref EPPlusHelper excel, ref int currentRowIndex)
        {
            int sheetIndex = 0;
            var originalIndex = currentRowIndex;

            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 0, 0, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Station3"), sheetIndex);
            // Column 1 stacks station height over refraction index K, the same stacking the main
            // table uses for each station block.
            excel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("Station_height_m_header"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 1, FormatHelper.GetWord("Atmospheric_refractive_index"), sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 2, 2, sheetIndex);
            excel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("Target"), sheetIndex);

            excel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("TargetHegiht"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 3, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 4, "HD", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 4, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 5, "VD", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 5, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 6, FormatHelper.GetWord("Correction_of_spherical_aberration"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 6, "mm", sheetIndex);

            excel.SetCellValue(currentRowIndex, 7, "dh", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 7, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("Opposite_DH_mean"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 8, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 9, FormatHelper.GetWord("CorrectedElevationDifference"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 9, "m", sheetIndex);

            excel.SetCellValue(currentRowIndex, 10, FormatHelper.GetWord("HeightValue"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 10, "m", sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 11, 11, sheetIndex);
            excel.SetCellValue(currentRowIndex, 11, FormatHelper.GetWord("StationTitle"), sheetIndex);
            // Two header rows were written, so the cursor moves by 2. From an empty sheet the data
            // starts at row 3.
            currentRowIndex = currentRowIndex + 2;

            // The range ends at currentRowIndex - 1 because the cursor already points past the
            // header.
            excel.AutoFitCellSize(originalIndex, currentRowIndex - 1, 0, 11, sheetIndex);
            excel.SetRangeCellStyle(originalIndex, currentRowIndex - 1, 0, 11, sheetIndex);
        }
        /// <summary>
        /// Writes one 4-row block per traverse station on sheet 0, then a row of totals. Leg values
        /// (mean dh, correction, corrected dh, height) span rows +2..+5 of a block, so they
        /// straddle the boundary with the next block. Starting at row 3, station 0 fills rows 3–6,
        /// its leg cells fill rows 5–8, and station 1 starts at row 7.
        /// </summary>
        private void FillMainTable(EPPlusHelper excel, ClosureError closureError, List<CycInfo> stationInfos, ref int currentRowIndex)
        {
            int sheetIndex = 0;
            var traverSts = closureError.TraverSts;
            var originalIndex = currentRowIndex;
            //填充计算结果表
            for (int i = 0; i < traverSts.Count; i++)
            {
                // stationInfo is dereferenced below for every printed station, so each printed
                // station needs a CycInfo with the same STATION_NAME.
                var stationInfo = stationInfos.Find(s => s.STATION_NAME == traverSts[i].StationName);
                //附合闭合点时结束
                if (i > 0 && traverSts[i].StAppro.IsControlPoint)
                {
                    // Station 0 is printed even if it is a control point. The first later control
                    // point (the closing or attached point) ends the table, and any station after
                    // it is not shown.
                    break;
                }
                // Block layout: rows +0..+1 hold the backsight to the previous point, rows +2..+3
                // the foresight to the next one. Column 0 spans all four rows.
                excel.MergedRegion(currentRowIndex, currentRowIndex + 3, 0, 0, sheetIndex);
                excel.SetCellValue(currentRowIndex, 0, traverSts[i].StationName, sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 1, 1, sheetIndex);
                excel.SetCellValue(currentRowIndex, 1, traverSts[i].StationHeight, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 1, 1, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 1, stationInfo.AtmosphRfrtIndexK, sheetIndex);
                // The starting station has no backsight row, so columns 2–7 of its top half stay
                // empty.
                if (i > 0)
                {
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 2, 2, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 2, traverSts[i].St.BackStOrCp.POINT_NAME, sheetIndex);
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 3, 3, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 3, (traverSts[i].St.BackStOrCp as IVDAdjData).TargetHeight, sheetIndex, "0.0000");
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 4, 4, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 4, (traverSts[i].St.BackStOrCp as IHDAdjData).OrglHD, sheetIndex, "0.0000");
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 5, 5, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 5, (traverSts[i].St.BackStOrCp as IVDAdjData).OrglVD, sheetIndex, "0.0000");
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 6, 6, sheetIndex);
                    // The curvature and refraction correction is stored in metres and shown in
                    // millimetres; 0.0123 becomes 12.3 with the 0.0 format.
                    excel.SetCellValue(currentRowIndex, 6, (traverSts[i].St.BackStOrCp as IVDAdjData).CurvatureReftCorrection * 1000, sheetIndex, "0.0");
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 7, 7, sheetIndex);

                    //主点的ToBack为空
                    if (traverSts[i].dZToBackNc != null)
                        excel.SetCellValue(currentRowIndex, 7, traverSts[i].dZToBackNc.Value, sheetIndex, "0.0000");
                }

                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 2, 2, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 2, traverSts[i].St.FrontSt.POINT_NAME, sheetIndex);
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 3, 3, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 3, (traverSts[i].St.FrontSt as IVDAdjData).TargetHeight, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 4, 4, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 4, (traverSts[i].St.FrontSt as IHDAdjData).OrglHD, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 5, 5, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 5, (traverSts[i].St.FrontSt as IVDAdjData).OrglVD, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 6, 6, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 6, (traverSts[i].St.FrontSt as IVDAdjData).CurvatureReftCorrection * 1000, sheetIndex, "0.0");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 3, 7, 7, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 7, traverSts[i].dZToNextNc, sheetIndex, "0.0000");
                // The mean opposite dh spans rows +2..+4, and row +5 beneath it takes the
                // distributed correction in mm. Rows +4..+5 are the next block's backsight rows,
                // which never write columns 8–11.
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 4, 8, 8, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 8, traverSts[i].dZAvgToNextNc, sheetIndex, "0.0000");

                excel.SetCellValue(currentRowIndex + 5, 8, traverSts[i].dZCorrenction * 1000, sheetIndex, "0.0");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 5, 9, 9, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 9, traverSts[i].dZToNext, sheetIndex, "0.0000");
                // Only the starting station writes its own known height and name in the top half;
                // every other height comes from the previous leg's FrontAppro.
                if (i == 0)
                {
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 10, 10, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 10, traverSts[i].StAppro.Z, sheetIndex, "0.0000");
                    excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 11, 11, sheetIndex);
                    excel.SetCellValue(currentRowIndex, 11, traverSts[i].StationName, sheetIndex);
                }
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 5, 10, 10, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 10, traverSts[i].FrontAppro.Z, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex + 2, currentRowIndex + 5, 11, 11, sheetIndex);
                excel.SetCellValue(currentRowIndex + 2, 11, traverSts[i].FrontAppro.POINT_NAME, sheetIndex, "0.0000");
                // The cursor advances by 4 rather than 6, which produces the overlap between each
                // leg and the following block.
                currentRowIndex = currentRowIndex + 4;
            }


            // After the last block the cursor sits at its row +4, but that block's leg cells reach
            // +5. Adding 2 moves to the first free row for the totals.
            currentRowIndex = currentRowIndex + 2;
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 0, 0, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, "∑", sheetIndex);


            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 4, 4, sheetIndex);
            // The horizontal-distance total goes under HD (column 4), the uncorrected dh sum under
            // the mean column (8), and the corrected sum under column 9.
            excel.SetCellValue(currentRowIndex, 4, closureError.SumOfUnknownEdgeLength, sheetIndex, "0.0000");
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 8, 8, sheetIndex);
            excel.SetCellValue(currentRowIndex, 8, closureError.dZSumNc, sheetIndex, "0.0000");
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 9, 9, sheetIndex);
            excel.SetCellValue(currentRowIndex, 9, closureError.dZSum, sheetIndex, "0.0000");


            currentRowIndex = currentRowIndex + 2;
            // Styles everything from the first station block to the totals row, which is two rows
            // tall.
            excel.SetRangeCellStyle(originalIndex, currentRowIndex - 1, 0, 11, sheetIndex);
        }

        /// <summary>
        /// Writes a five-row closure summary: start point, end point, known height difference,
        /// inferred difference and closure error in mm. An ExcelTableSplitter places each row, and
        /// its header callback repeats the caption whenever the table starts on a sheet.
        /// </summary>
        private void FillSummy(EPPlusHelper excel, ClosureError closureError, ref int currentRowIndex, ref int sheetIndex)
        {

            // Leaves one empty row between the main table and the summary.
            currentRowIndex = currentRowIndex + 1;
            var traverSts = closureError.TraverSts;
            // Each data item takes one row; MaxRowOfEachSheet limits how many rows a sheet holds
            // before the splitter moves on.
            var splitTable = new ExcelTableSplitter(excel, new int[] { 6, 6 }, 1, 0)
            {
                IsUserPrinter = IsUserPrinter,
                MaxRowOfEachSheet = MaxRowOfEachSheet,
                UseRowsCountPerData = 1
            };

            // The callback receives the starting row and sheet, writes a caption row and an H
            // label row, and must return the next free row, which the splitter uses for the data.
            splitTable.SetTableHeader = (row, shtIndex, exl) =>
              {
                  //配置生成表格时的表格头操作
                  excel.MergedRegion(row, row, 0, 11, shtIndex);
                  excel.SetCellValue(row, 0, FormatHelper.GetWord("Closure_Error_Calculation_Table"), shtIndex);
                  row++;
                  excel.SetCellValue(row, splitTable.GetAcutualColumnIndex(1), "  H   ", shtIndex);
                  row++;
                  excel.SetRangeCellStyle(row - 2, row - 1, 0, 11, shtIndex);
                  //支持循环赋值行号
                  return row;
              };
            //开始输出
            splitTable.StartTable(ref currentRowIndex, ref sheetIndex);

            // End point of the check: the last station's own approximate value if it is a control
            // point, otherwise the point it sights forward to.
            BaseApproximateValue backStSurvey = traverSts[traverSts.Count - 1].StAppro;
            if (!backStSurvey.IsControlPoint)
                backStSurvey = traverSts[traverSts.Count - 1].FrontAppro;
            // The label goes through the splitter first because that call can move the row or
            // sheet by ref; the value written right after then lands in the same row on the same
            // sheet.
            splitTable.SetCellValue(ref currentRowIndex, splitTable.GetAcutualColumnIndex(0), traverSts[0].StationName, ref sheetIndex);
            excel.SetCellValue(currentRowIndex, splitTable.GetAcutualColumnIndex(1), traverSts[0].StAppro.Z, sheetIndex, "0.0000");
            currentRowIndex = currentRowIndex + 1;

            splitTable.SetCellValue(ref currentRowIndex, splitTable.GetAcutualColumnIndex(0), backStSurvey.POINT_NAME, ref sheetIndex);
            excel.SetCellValue(currentRowIndex, splitTable.GetAcutualColumnIndex(1), backStSurvey.Z, sheetIndex, "0.0000");
            currentRowIndex = currentRowIndex + 1;

            splitTable.SetCellValue(ref currentRowIndex, splitTable.GetAcutualColumnIndex(0), FormatHelper.GetWord("KnownDiffM"), ref sheetIndex);
            // Known difference is end height minus start height; for example 101.2500 − 100.0000
            // gives 1.2500.
            excel.SetCellValue(currentRowIndex, splitTable.GetAcutualColumnIndex(1), backStSurvey.Z - traverSts[0].StAppro.Z, sheetIndex, "0.0000");
            currentRowIndex = currentRowIndex + 1;

            splitTable.SetCellValue(ref currentRowIndex, splitTable.GetAcutualColumnIndex(0), FormatHelper.GetWord("Infer_delta_m"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, splitTable.GetAcutualColumnIndex(1), closureError.dZSumNc, sheetIndex, "0.0000");
            currentRowIndex = currentRowIndex + 1;

            splitTable.SetCellValue(ref currentRowIndex, splitTable.GetAcutualColumnIndex(0), FormatHelper.GetWord("ClosureErrorMm"), ref sheetIndex);
            // Closure error is stored in metres and shown in mm with one decimal; 0.0042 becomes
            // 4.2.
            excel.SetCellValue(currentRowIndex, splitTable.GetAcutualColumnIndex(1), closureError.dZClosureError * 1000, sheetIndex, "0.0");
            currentRowIndex = currentRowIndex + 1;

            //完成表格输出
            splitTable.FinishTable(currentRowIndex, sheetIndex);

        }

        /// <summary>
        /// Appends the dh formula with its symbol legend and the rule for distributing the closure
        /// error, continuing from the summary's row and sheet.
        /// </summary>
        private void FillRemark(EPPlusHelper excel, ref int currentRowIndex, ref int sheetIndex)
        {
            List<string> remarks = new List<string>()
            {
                "1. dh = VD + (1 - K)* HD²/(2 * R) + StH - TarH ；",
                "VD：垂直距离；",
                "K：大气折光系数；",
                "HD：平距；",
                "R：地球半径；",
                "StH：测站高；",
                "TarH：觇标高；",
                "2. 高差闭合差按平距分配"

            };
          // The splitter handles the page layout of the remarks using the same printer flag and
          // per-sheet row limit as the summary; the last argument is the 12-column table width.
          ExcelTableSplitter.FillRemark(excel,ref currentRowIndex,ref sheetIndex,remarks, IsUserPrinter, MaxRowOfEachSheet,12);
        }

        /// <summary>
        /// Runs Output with the inherited FileName and repackages its outcome as a list result for
        /// the save-as flow.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            var res = new CommonExecuteResult<List<string>>() { Content = new List<string>() };
            var outputRes = await this.Output(FileName);
            res.IsSuccess = outputRes.IsSuccess;
            res.InnerException = outputRes.InnerException;
            // The file name is added whether or not the export succeeded, so callers should check
            // IsSuccess first.
            res.Content.Add(FileName);

            return res;
        }
    }
}

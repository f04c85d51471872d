/*
 * Writes a traverse coordinate calculation report into an Excel workbook through EPPlusHelper, as
 * a main station table, a closure-error summary, a quality-limit table and a block of remarks.
 * Each Fill method builds an ExcelTableSplitter, registers a header callback, calls StartTable,
 * writes rows and then calls FinishTable. Every writer takes the row and sheet counters by ref and
 * leaves them just past its own output, so consecutive calls stack their tables down the sheets.
 * Inside each table, the splitter's own SetCellValue is called before the plain excel calls for
 * the same row, because it may move the row or sheet that those calls then use.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.ExcelReport.Traverse
{
    /// <summary>
    /// Static helpers only; all layout state lives in the row and sheet counters passed in, so
    /// nothing here keeps state between calls.
    /// </summary>
    public class ApproAjdExcelMethod
    {
        /// <summary>
        /// Always writes the title to the sheet's first row (cell A1, merged over row 0, columns 0
        /// to 12), whatever currentRowIndex holds, and then advances the counter by one.
        /// </summary>
        public static void SetTitle(AlveTix.Excel.EPPlusHelper excel, ref int currentRowIndex, int sheetIndex)
        {
            excel.SetCellValue("A1", FormatHelper.GetWord("TraverseCoordCulReport"), sheetIndex);
            excel.MergedRegion(0, 0, 0, 12, sheetIndex);
            excel.SetRangeCellStyle(0, 0, 0, 12, sheetIndex);

            currentRowIndex++;
        }

        /// <summary>
        /// Lays out the title and a two-row column header for the 13-column main table; starting at
        /// row 0 it uses rows 0 to 2 and leaves currentRowIndex at 3.
        /// </summary>
        public static void SetHeader(AlveTix.Excel.EPPlusHelper excel, bool isLeftAngle, ref int currentRowIndex, int sheetIndex)
        {
            SetTitle(excel, ref currentRowIndex, sheetIndex);

            // Point name has no unit line, so its cell spans both header rows; column 12 repeats
            // this at the right edge.
            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 0, 0, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("PointName"), sheetIndex);

            excel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("Observation_angle_format", (isLeftAngle ? FormatHelper.GetWord("Left") : FormatHelper.GetWord("Right"))), sheetIndex);
            // The second header row carries the unit or display format under each caption in the
            // row above.
            excel.SetCellValue(currentRowIndex + 1, 1, @"\xxx°.xx′xx″", sheetIndex);

            excel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("Correction"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 2, @"\″", sheetIndex);

            excel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("Corrected_angle_value"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 3, @"\xxx°.xx′xx″", sheetIndex);

            excel.SetCellValue(currentRowIndex, 4, FormatHelper.GetWord("Azimuth_of_coordinate"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 4, @"\xxx°.xx′xx″", sheetIndex);

            excel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("EdgeLenght"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 5, @"m", sheetIndex);

            // Coordinate increments, corrected increments and coordinates each group two columns
            // under one merged caption, with N and E beneath.
            excel.MergedRegion(currentRowIndex, currentRowIndex, 6, 7, sheetIndex);
            excel.SetCellValue(currentRowIndex, 6, FormatHelper.GetWord("Coordinate_increment"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 6, "dN (m)", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 7, "dE (m)", sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex, 8, 9, sheetIndex);
            excel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("Coordinate_increment_after_correction"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 8, "dN (m)", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 9, "dE (m)", sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex, 10, 11, sheetIndex);
            excel.SetCellValue(currentRowIndex, 10, FormatHelper.GetWord("CoordinateValue"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 10, "   N   (m)  ", sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 11, "   E   (m)  ", sheetIndex);

            excel.MergedRegion(currentRowIndex, currentRowIndex + 1, 12, 12, sheetIndex);
            excel.SetCellValue(currentRowIndex, 12, FormatHelper.GetWord("PointName"), sheetIndex);

            // currentRowIndex - 1 is the title row, so the style covers the title and both header
            // rows.
            excel.SetRangeCellStyle(currentRowIndex - 1, currentRowIndex + 1, 0, 12, sheetIndex);
            currentRowIndex += 2;
        }

        /// <summary>
        /// Fills the station table from a ClosureError, with each station taking three rows and the
        /// edge values (azimuth, length, increments) set one row lower so they sit between two
        /// station rows; it ends with a sum row.
        /// </summary>
        public static void FillMainTable(AlveTix.Excel.EPPlusHelper excel, ClosureError closureError, ref int currentRowIndex, ref int sheetIndex, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // Thirteen single-width columns, matching columns 0 to 12 used by SetHeader; four rows
            // per data item cover a station's three rows plus the shifted edge row below them.
            var splitter = new AlveTix.Excel.ExcelTableSplitter(excel, Enumerable.Repeat(1, 13).ToArray(), 1, 1)
            {
                UseRowsCountPerData = 4,
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };
            // The splitter passes in the row and sheet to use; SetHeader advances the local row
            // through ref and the lambda hands the advanced value back as the first free row.
            splitter.SetTableHeader = (row, sindex, exl) =>
            {
                SetHeader(exl, closureError.IsAngleLeft, ref row, sindex);
                return row;
            };
            // StartTable may move both counters, so every write below uses the updated values.
            splitter.StartTable(ref currentRowIndex, ref sheetIndex);

            var ts = closureError.TraverSts;
            //起始点
            var fstStName = closureError.TraverSts[0].St.FirstBackCp != null ? closureError.TraverSts[0].St.FirstBackCp.POINT_NAME : FormatHelper.GetWord("Empty");
            // The starting block names the first back control point, or the localized empty word
            // when there is none; columns 4 to 9 merge only its lower two rows, leaving room for
            // the edge values.
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 0, 0, sheetIndex);
            excel.SetCellValue(currentRowIndex, 0, fstStName, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 1, 1, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 2, 2, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 3, 3, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 4, 4, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 5, 5, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 6, 6, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 7, 7, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 8, 8, sheetIndex);
            excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 9, 9, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 10, 10, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 11, 11, sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 12, 12, sheetIndex);
            // The style spans four rows (r to r+3) while the counter moves three, so each block's
            // style also reaches the first row of the next block.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 3, 0, 12, sheetIndex);
            currentRowIndex += 3;

            // For each station, rows r..r+2 hold the point values and rows r+1..r+3 hold the edge
            // to the next point.
            for (int n = 0; n < ts.Count; n++)
            {
                var st = ts[n];
                // Only for the first station: column 4 from the starting block's second row down
                // to this station's first row gets the azimuth from the first back control point
                // to the first station.
                if (n == 0)//首行
                {
                    excel.MergedRegion(currentRowIndex - 2, currentRowIndex, 4, 4, sheetIndex);
                    excel.SetCellValue(currentRowIndex - 2, 4, FormatHelper.DegreeAngToStringAng(closureError.AzmOfFstBkCpToFstSt), sheetIndex);
                }
                if (currentRowIndex >= 44)
                {
                    Console.WriteLine(FormatHelper.GetWord("Empty"));
                }

                // The station name goes through the splitter first, since it may open a new sheet
                // and change currentRowIndex and sheetIndex before the merges below.
                splitter.SetCellValue(ref currentRowIndex, 0, st.StationName, ref sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 0, 0, sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 1, 1, sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 2, 2, sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 3, 3, sheetIndex);

                excel.SetCellValue(currentRowIndex, 1, FormatHelper.DegreeAngToStringAng(st.AngleMs), sheetIndex);//角度
                // The angle correction is multiplied by 3600 for the seconds unit in the header;
                // for example 0.0005 gives 1.8 shown as "1.8".
                excel.SetCellValue(currentRowIndex, 2, st.AngleCorrection * 3600, sheetIndex, "0.0");
                excel.SetCellValue(currentRowIndex, 3, FormatHelper.DegreeAngToStringAng(st.Angle), sheetIndex);//改正后角度

                // Azimuth and edge length start one row down and run three rows, spanning into the
                // next station's block.
                excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 3, 4, 4, sheetIndex);
                excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 3, 5, 5, sheetIndex);
                excel.SetCellValue(currentRowIndex + 1, 4, FormatHelper.DegreeAngToStringAng(st.AzToNext), sheetIndex);

                // Edge values are written for the first station and for every later station that
                // is not a control point; later control points get only angle, azimuth and
                // coordinate cells.
                if (!st.StAppro.IsControlPoint || n == 0)
                {
                    excel.SetCellValue(currentRowIndex + 1, 5, st.HdToFrontSt, sheetIndex, "0.0000");
                    excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 6, 6, sheetIndex);
                    excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 7, 7, sheetIndex);
                    excel.SetCellValue(currentRowIndex + 1, 6, st.dNToNextNc, sheetIndex, "0.0000");
                    excel.SetCellValue(currentRowIndex + 1, 7, st.dEToNextNc, sheetIndex, "0.0000");

                    //表格需要显示毫米

                    var dn = st.dNCorrenction * 1000;
                    var de = st.dECorrenction * 1000;
                    // Corrections are scaled by 1000 to millimetres and written in the row under
                    // the uncorrected increments; for example a dN correction of 0.0023 appears as
                    // "2.3".
                    excel.SetCellValue(currentRowIndex + 3, 6, dn, sheetIndex, "0.0");
                    excel.SetCellValue(currentRowIndex + 3, 7, de, sheetIndex, "0.0");

                    // Corrected increments fill the whole three-row span of the edge, beside the
                    // uncorrected value and its correction.
                    excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 3, 8, 8, sheetIndex);
                    excel.MergedRegion(currentRowIndex + 1, currentRowIndex + 3, 9, 9, sheetIndex);
                    excel.SetCellValue(currentRowIndex + 1, 8, st.dNToNext, sheetIndex, "0.0000");
                    excel.SetCellValue(currentRowIndex + 1, 9, st.dEToNext, sheetIndex, "0.0000");
                }

                // Approximate N and E coordinates and the name again on the right edge, each
                // merged over the station's three rows.
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 10, 10, sheetIndex);
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 11, 11, sheetIndex);
                excel.SetCellValue(currentRowIndex, 10, st.StAppro.N, sheetIndex, "0.0000");
                excel.SetCellValue(currentRowIndex, 11, st.StAppro.E, sheetIndex, "0.0000");
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 12, 12, sheetIndex);
                excel.SetCellValue(currentRowIndex, 12, st.StationName, sheetIndex);

                excel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 3, 0, 12, sheetIndex);
                currentRowIndex += 3;
            }
            // When the last station is not a control point, one more three-row block names its
            // front station so the final edge ends at a named point.
            if (!ts[ts.Count - 1].StAppro.IsControlPoint)
            {
                excel.MergedRegion(currentRowIndex, currentRowIndex + 2, 0, 0, sheetIndex);
                excel.SetCellValue(currentRowIndex, 0, ts[ts.Count - 1].St.FrontSt.POINT_NAME, sheetIndex);
                currentRowIndex += 3;

            }
            // Skips one row and writes the sum row: observed angles, corrections in seconds,
            // corrected angles, total length of unknown edges and the increment sums before and
            // after correction.
            currentRowIndex += 1;
            excel.SetCellValue(currentRowIndex, 0, "∑", sheetIndex);
            // Sums are formatted with DegreeToString, unlike the per-station angles, which use
            // DegreeAngToStringAng.
            excel.SetCellValue(currentRowIndex, 1, FormatHelper.DegreeToString(ts.Sum(s => s.AngleMs)), sheetIndex);
            excel.SetCellValue(currentRowIndex, 2, ts.Sum(s => s.AngleCorrection * 3600), sheetIndex, "0.0");
            excel.SetCellValue(currentRowIndex, 3, FormatHelper.DegreeToString(ts.Sum(s => s.Angle)), sheetIndex);
            excel.SetCellValue(currentRowIndex, 5, closureError.SumOfUnknownEdgeLength, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, 6, closureError.dNSumNc, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, 7, closureError.dESumNc, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, 8, closureError.dNSum, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, 9, closureError.dESum, sheetIndex, "0.0000");

            currentRowIndex++;
            // The counter has already moved past the sum row when the table is closed.
            splitter.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// summy
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="currentRowIndex"></param>
        /// <param name="sheetIndex"></param>
        public static void FillSummy(AlveTix.Excel.EPPlusHelper excel, ClosureError closureError, ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // Leaves one blank row before the summary; the table then has a title, an N/E caption
            // row and five data rows, each row taking one counter step.
            currentRowIndex++;
            // The widths 3, 5, 5 add up to 13, the same width as the main table; with the flag off
            // each logical column is one cell wide.
            int[] cccs = isUseSameColumnCount ? new int[] { 3, 5, 5 } : new int[] { 1, 1, 1 };
            var cult = new AlveTix.Excel.ExcelTableSplitter(excel
                  , cccs, 1, 1)
            {
                IsUserPrinter = isUserPrinter,
                UseRowsCountPerData = 1,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };
            // The header callback writes the closure-error title merged across every sheet column
            // of the table and returns the next row.
            cult.SetTableHeader = (row, shindex, exl) =>
            {
                exl.SetCellValue(row, 0, FormatHelper.GetWord("ClosureErrorTable"), shindex);
                exl.MergedRegion(row, row, 0, cult.ExcelColumnCount - 1, shindex);

                exl.SetRangeCellStyle(row, row, 0, cult.ExcelColumnCount - 1, shindex);
                return ++row;
            };

            cult.StartTable(ref currentRowIndex, ref sheetIndex);
            // The caption row leaves logical column 0 empty and labels columns 1 and 2 with N and
            // E.
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(1), "  N   ", ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), "  E   ", sheetIndex);

            currentRowIndex++;
            // GetAcutualColumnIndex turns logical columns 0 to 2 into the sheet columns given to
            // excel.SetCellValue, so the same code works for both width settings.
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), closureError.FirstKnowStation.POINT_NAME, ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.FirstKnowStation.N, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), closureError.FirstKnowStation.E, sheetIndex, "0.0000");

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), closureError.FinalKnowPoint.POINT_NAME, ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.FinalKnowPoint.N, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), closureError.FinalKnowPoint.E, sheetIndex, "0.0000");

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("KnownDiffM"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.TotalKnowdN, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), closureError.TotalKnowdE, sheetIndex, "0.0000");

            currentRowIndex++;
            // The inferred row shows the uncorrected increment sums (the Nc values), the same
            // figures as in the main table's sum row.
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Infer_delta_m"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.dNSumNc, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), closureError.dESumNc, sheetIndex, "0.0000");


            currentRowIndex++;
            // Closure errors are scaled by 1000 to millimetres; for example 0.0125 m shows as
            // "12.5".
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("ClosureErrorMm"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.dNClosureError * 1000, sheetIndex, "0.0");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), closureError.dEClosureError * 1000, sheetIndex, "0.0");
            currentRowIndex++;

            cult.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Writes seven checks, each with measured value, tolerance from msSetting and a pass or
        /// fail word; the word is UnPass whenever the matching ClosureError overflow test returns
        /// true.
        /// </summary>
        public static void FillLimit(AlveTix.Excel.EPPlusHelper excel, ClosureError closureError, ITraverseRestrict msSetting, ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            currentRowIndex++;
            // Widths 3, 4, 4, 2 also add up to 13.
            int[] cccs = isUseSameColumnCount ? new int[] { 3, 4, 4, 2 } : new int[] { 1, 1, 1, 1 };
            var cult = new AlveTix.Excel.ExcelTableSplitter(excel
                , cccs, 1, 1)
            {
                IsUserPrinter = isUserPrinter,
                UseRowsCountPerData = 1,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };
            // The header takes two rows, a merged title and then the four captions, and returns
            // the row after them.
            cult.SetTableHeader = (row, shindex, exl) =>
              {
                  exl.SetCellValue(row, 0, FormatHelper.GetWord("Data_Quality_Statistics_Table"), shindex);
                  exl.MergedRegion(row, row, 0, cult.ExcelColumnCount - 1, shindex);
                  row++;
                  excel.SetCellValue(row, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("ProjectCalculate"), shindex);
                  excel.SetCellValue(row, cult.GetAcutualColumnIndex(1), FormatHelper.GetWord("Value"), shindex);
                  excel.SetCellValue(row, cult.GetAcutualColumnIndex(2), FormatHelper.GetWord("Tolerance"), shindex);
                  excel.SetCellValue(row, cult.GetAcutualColumnIndex(3), FormatHelper.GetWord("Pass_or_fail"), shindex);

                  exl.SetRangeCellStyle(row - 1, row, 0, cult.ExcelColumnCount - 1, shindex);
                  return ++row;
              };
            cult.StartTable(ref currentRowIndex, ref sheetIndex);
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Total_length_of_traverse_km"), ref sheetIndex);
            // Lengths are divided by 1000 to show kilometres; for example 2350 becomes "2.3500".
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.SumOfLenght / 1000, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), msSetting.MaxTraverseLenght, sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsLenghtOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("AverageEdgeLenghtKm"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.AvgLenght / 1000, sheetIndex, "0.0000");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), msSetting.AvgTraverseLenght, sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsAvgLenghtOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Mean_square_error_in_angle_measurement_sec"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.HarMeanError * 3600, sheetIndex, "0.0");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), msSetting.HarMeanError, sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsHarMeanErrorOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Mean_square_error_in_distance_measurement_mm"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.AvgHdMeanError * 1000, sheetIndex, "0.0");
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), msSetting.AvgHdMeanError, sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsAvgHdMeanErrorOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Relative_mean_square_error_in_distance_measurement"), ref sheetIndex);
            // The relative error is shown as a ratio by truncating its reciprocal; for example
            // 0.00004 gives 25000 and the text "1/25000".
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), string.Format("1/{0}", (int)(1 / closureError.RelativeHdMeanError)), sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), string.Format("1/{0}", msSetting.RelativeHdMeanError), sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsRelativeHdMeanErrorOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("AzimuthClosureErrorSec"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), closureError.AngleClosureError * 3600, sheetIndex, "0.0");
            // The tolerance text shows how the limit is formed; with AzimuthClosureError 5 and
            // StationCount 4 it reads "5√4=10.0".
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), string.Format("{0}√{1}={2:F1}", msSetting.AzimuthClosureError, closureError.StationCount, msSetting.AzimuthClosureError * Math.Sqrt(closureError.StationCount)), sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsAngleClosureErrorOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);

            currentRowIndex++;
            cult.SetCellValue(ref currentRowIndex, cult.GetAcutualColumnIndex(0), FormatHelper.GetWord("Overall_relative_closure_error"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(1), string.Format("1/{0}", (int)(1 / closureError.TotalLenRelaCloErr)), sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(2), string.Format("1/{0}", msSetting.TraRelatClosureError), sheetIndex);
            excel.SetCellValue(currentRowIndex, cult.GetAcutualColumnIndex(3), closureError.IsRelatCoordErrorOverFlow(msSetting) ? FormatHelper.GetWord("UnPass") : FormatHelper.GetWord("Pass"), sheetIndex);
            currentRowIndex++;
            cult.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Adds the fixed numbered notes under the tables, using the same 13-column width as the
        /// other tables.
        /// </summary>
        public static void FillRemark(AlveTix.Excel.EPPlusHelper excel, ref int currentRowIndex, ref int sheetIndex, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // Five note lines in the report's language, covering the basis of the calculation, the
            // formulas for angle and distance mean errors, averaged edge lengths and how the
            // coordinate closure error is distributed.
            var remarks = new List<string>() {"1. 参照《GB50026-2007工程测量规范》3.3导线测量；","2. 测角中误差 = sqrt[1 / N * ( ff / n )]；f：闭合环角度闭合差或附合导线方位角闭合差；n：测站数；N：闭合环或附合导线的总数，此处为1；"
            ,"3. 测距中误差 = sqrt(∑ dd / 2n)；d：各边往返测距离较差；n：测距边数；","4. 边长采用对向观测平均均值","5. 坐标闭合差按平距分配"};

            // The shared splitter routine places the notes and advances both counters, using the
            // same printer flag and row limit as the other tables.
            AlveTix.Excel.ExcelTableSplitter.FillRemark(excel, ref currentRowIndex, ref sheetIndex, remarks, isUserPrinter, maxRowOfEachSheet, 13);
        }
    }
}

/*
 * Writes the printed report of a plane control network adjustment into an Excel workbook through
 * EPPlusHelper. The report has these sections: algorithm settings, adjusted directions, adjusted
 * horizontal distances, adjusted coordinates with their accuracy, azimuth and side-length
 * accuracy, overall statistics, and remarks. Each table section does the same steps in order. It
 * builds an ExcelTableSplitter from a column-width array and installs a header callback that
 * writes the merged title row and captions and returns the next free row. It then calls
 * StartTable, fills its rows and calls FinishTable. Row and sheet indexes are passed by reference,
 * so sections called one after another continue where the previous one stopped. Records from
 * TotalAdjResultPackage are joined to adjusted points by matching point names.
 */
#pragma warning disable 1591

namespace TMOS_BLL.ExcelReport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AlveTix.Excel;
    using QuariLor.TraverseNet;
    using QuariLor.TraverseNet.Adjust;
    using QuariLor;

    /// <summary>
    /// 平面控制网Excel打印类
    /// </summary>
    public class AdjExcelMethod
    {
        #region 算法设置


        /// <summary>
        /// 算法设置
        /// </summary>
        public static void SetAdjustSettingTable(EPPlusHelper excel, InstrumentPrecision precision,
            ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // With the same-count option the entries 5 and 6 add to 11, as do the width arrays of
            // the other tables in this class and the 11 given to FillRemark. Without the option,
            // each of the two columns is given 1.
            int[] tableColumns = isUseSameColumnCount ? new[] { 5, 6 } : new[] { 1, 1 };

            // The splitter is configured before any cell is written; IsUserPrinter and
            // MaxRowOfEachSheet carry the caller's print choices, with 34 rows per sheet by
            // default.
            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };

            // The header callback merges the title row from column 0 to ExcelColumnCount - 1,
            // styles it, writes the title and returns the row after it, so the data rows start
            // below the title.
            cexcel.SetTableHeader = (int row, int sheet, EPPlusHelper exc) =>
            {
                excel.MergedRegion(row, row, 0, cexcel.ExcelColumnCount - 1, sheet);
                excel.SetRangeCellStyle(row, row, 0, cexcel.ExcelColumnCount - 1, sheet, 0);
                excel.SetCellValue(row, 0, FormatHelper.GetWord("AdjustmentSet"), sheet);
                row++;

                return row;
            };

            // StartTable takes the row and sheet indexes by reference and may change them; every
            // write below uses the values it leaves.
            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);

            // Four labels go in column 0 on the current row and the three rows after it, and their
            // values go on the same rows at logical column 1.
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Unit_Weight_method_title"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 1, 0, FormatHelper.GetWord("Side_length_weighting_method"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 2, 0,FormatHelper.GetWord("Maximum_number_of_iterations_Title"), sheetIndex);
            excel.SetCellValue(currentRowIndex + 3, 0,FormatHelper.GetWord("Prior_accuracy_Title"), sheetIndex);

            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), FormatHelper.GetWord("Prior_unit_weight"), sheetIndex);
            // The weighting formula is written as literal text, not computed.
            excel.SetCellValue(currentRowIndex + 1, cexcel.GetAcutualColumnIndex(1), "SQRT(A*A+B*B*S*S)", sheetIndex);
            // The iteration limit is written as a fixed text value here; it is not read from
            // precision or from any other input.
            excel.SetCellValue(currentRowIndex + 2, cexcel.GetAcutualColumnIndex(1), "15", sheetIndex);
            // The prior-accuracy cell joins InstruHarAcc, InstruFixSdError and InstruProSdError
            // with commas, in that order.
            excel.SetCellValue(currentRowIndex + 3, cexcel.GetAcutualColumnIndex(1), precision.InstruHarAcc + "," + precision.InstruFixSdError + "," + precision.InstruProSdError, sheetIndex);

            // One style call covers all four rows. The index then moves 4 rows past them, so
            // FinishTable receives the row just after the table.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex+3, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 4;
            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }
        #endregion

        #region 方向表头
        public static void SetAngleTable(EPPlusHelper excel, TotalAdjResultPackage adjustResults, InstrumentPrecision precision,
            ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // This leaves one empty row between this table and whatever was written before it; the
            // settings table starts without this gap.
            currentRowIndex += 1;
            // The widths 1+1+1+2+1+3+2 add to 11, the same total as the settings table.
            int[] tableColumns = isUseSameColumnCount ? new[] { 1, 1, 1, 2, 1, 3, 2 } : Enumerable.Repeat(1, 7).ToArray(); 

            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet,
                IsComplexHeader = false
            };

            // The callback delegates to SetAngleHeader, which moves the row by reference past the
            // title and caption rows; the returned value, two rows past the start, is where the
            // data begins.
            cexcel.SetTableHeader = (int row, int sindex, EPPlusHelper exl) =>
            {
                SetAngleHeader(excel, cexcel, ref row, sindex);

                return row;
            };
            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);
            // Serial numbers start at 1 and increase by one per record written.
            int count = 1;

            foreach (var c in adjustResults.HarDatas)
            {
                // The serial cell goes through the splitter with row and sheet by reference, so
                // the remaining cells of this record follow whatever row and sheet it leaves. This
                // write must stay ahead of the others.
                cexcel.SetCellValue(ref currentRowIndex, cexcel.GetAcutualColumnIndex(0), count++, ref sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), c.StationName, sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), c.TargetName, sheetIndex);
                // The unadjusted value comes from the nullable OrglAdjustAngle and the adjusted
                // value from AdjustAngle; both pass through DegreeAngToStringAng for display.
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), FormatHelper.DegreeAngToStringAng(c.OrglAdjustAngle.Value), sheetIndex);
                // The error column repeats the single instrument value InstruHarAcc on every row
                // rather than a value from each observation.
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), precision.InstruHarAcc, sheetIndex);
                // The correction Vhar is written as text rounded to two decimals.
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), c.Vhar.ToString("F2"), sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), FormatHelper.DegreeAngToStringAng(c.AdjustAngle), sheetIndex);
     
                // The style covers the full row width before the index moves down one row to the
                // next record.
                excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);

                currentRowIndex += 1;
            }

            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Writes two rows starting at currentRowIndex, the merged and styled section title and
        /// then the seven column captions, and leaves currentRowIndex two rows further down. The
        /// captions go through GetAcutualColumnIndex, so they line up with the data cells, which
        /// are placed the same way.
        /// </summary>
        private static void SetAngleHeader(EPPlusHelper excel, ExcelTableSplitter cexcel, ref int currentRowIndex, int sheetIndex)
        {
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("AdjustmentResultDirection"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;

            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(0), FormatHelper.GetWord("Serial_number"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), FormatHelper.GetWord("Starting_point"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), FormatHelper.GetWord("EndPoint"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), FormatHelper.GetWord("ObserveValueDms"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), FormatHelper.GetWord("ErrorSecond"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), FormatHelper.GetWord("CorrectionSecond"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), FormatHelper.GetWord("AdjustmentValueDMS"), sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;
        }
        #endregion

        #region 平距表头
        // HD
        public static void SetHDTable(EPPlusHelper excel, TotalAdjResultPackage adjustResults,
            ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // One empty row separates this table from the one before it.
            currentRowIndex += 1;
            // These are the same widths as the direction table, adding to 11.
            int[] tableColumns = isUseSameColumnCount ? new[] { 1, 1, 1, 2, 1, 3, 2 } : Enumerable.Repeat(1, 7).ToArray(); ;
            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet,
                IsComplexHeader = false
            };

            cexcel.SetTableHeader = (int row, int sindex, EPPlusHelper exl) =>
            {
                // Builds the header with SetHdHeader, which moves the row by reference; the
                // returned row is where the data starts.
                SetHdHeader(excel, cexcel, ref row, sindex);

                return row;
            };
            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);
            int count = 1;

            foreach (var c in adjustResults.HdDatas)
            {
                // As in the direction table, the serial cell goes first through the splitter so
                // that the rest of the record follows any row or sheet change it makes.
                cexcel.SetCellValue(ref currentRowIndex, cexcel.GetAcutualColumnIndex(0), count++, ref sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), c.StationName, sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), c.TargetName, sheetIndex);
                // The observed and adjusted distances use four decimals and the accuracy and
                // correction use two, matching the metre and millimetre captions of SetHdHeader.
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), c.OrglHD.ToString("F4"), sheetIndex);
                // Unlike the direction table, the accuracy here is taken from each record's own
                // HD_MsAcc.
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), c.HD_MsAcc.ToString("F2"), sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), c.Vhd.ToString("F2"), sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), c.AvgHD.ToString("F4"), sheetIndex);

                excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);

                currentRowIndex += 1;
            }

            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Uses the same two-row layout as SetAngleHeader, with distance captions: a merged title
        /// row, then seven captions. It leaves currentRowIndex two rows past where it started.
        /// </summary>
        public static void SetHdHeader(EPPlusHelper excel, ExcelTableSplitter cexcel, ref int currentRowIndex, int sheetIndex)
        {
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("HorizontalDistanceAdjustmentResult"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;

            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(0), FormatHelper.GetWord("Serial_number"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), FormatHelper.GetWord("Starting_point"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), FormatHelper.GetWord("EndPoint"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), FormatHelper.GetWord("ObserveValueM"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), FormatHelper.GetWord("ErrorMm"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), FormatHelper.GetWord("CorrectionMm"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), FormatHelper.GetWord("AdjustmentValueMm"), sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;
        }

        #endregion

        #region 坐标平差结果

        public static void SetCoordinateTable(EPPlusHelper excel, TotalAdjResultPackage adjustResults,
           ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // One empty row separates this table from the one before it.
            currentRowIndex += 1;
            // Nine widths of 1 and a final 2 add to 11; the last column, which holds the ellipse
            // azimuth, gets 2.
            int[] tableColumns = isUseSameColumnCount ? new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1,2 } : Enumerable.Repeat(1, 10).ToArray();
            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };

            // The header comes from SetXYHeader, which moves the row past its title and caption
            // rows.
            cexcel.SetTableHeader = (int row, int sindex, EPPlusHelper exl) =>
            {
                SetXYHeader(excel, cexcel, ref row, sindex);

                return row;
            };

            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);
            int count = 1;

            foreach (var c in adjustResults.AdjResults)
            {
                // The serial cell is written through the splitter first so that the remaining
                // cells follow its row and sheet.
                cexcel.SetCellValue(ref currentRowIndex, cexcel.GetAcutualColumnIndex(0), count++, ref sheetIndex);
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), c.POINT_NAME, sheetIndex);
                // N goes under the X(m) caption and E under Y(m), matching the first remark line.
                // Both are written with the format "0.0000".
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), c.N, sheetIndex,"0.0000");
                excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), c.E, sheetIndex,"0.0000");
                // For control points the six accuracy and ellipse cells are left empty. The style
                // still covers the whole row, so the row keeps the same look.
                if (!c.IsControlPoint)
                {
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), c.AccX, sheetIndex,"0.00");
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), c.AccY, sheetIndex,"0.00");
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), c.AccXy, sheetIndex,"0.00");
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(7), c.EllipseE, sheetIndex, "0.00");
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(8), c.EllipseF, sheetIndex, "0.00");
                    excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(9), c.EllipseAzimuth, sheetIndex, "0.00000");
                }
                excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);

                currentRowIndex += 1;
            }

            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Writes the merged title row, then ten captions, and moves currentRowIndex two rows down.
        /// The unit captions are literal strings; only the title, serial number and point name are
        /// looked up through GetWord.
        /// </summary>
        private static void SetXYHeader(EPPlusHelper excel, ExcelTableSplitter cexcel, ref int currentRowIndex, int sheetIndex)
        {
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Adjustment_coordinates_and_their_accuracy"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);

            currentRowIndex += 1;

            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(0), FormatHelper.GetWord("Serial_number"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), "X(m)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), "Y(m)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), "MX(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), "MY(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), "MP(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(7), "E(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(8), "F(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(9), "I(mm)", sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;
        }
        #endregion

        #region 边长平差

        //边长精度计算
        public static void SetRelativePreTable(EPPlusHelper excel, TotalAdjResultPackage adjustResults,
            ref int currentRowIndex, ref int sheetIndex, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // One empty row separates this table from the one before it.
            currentRowIndex += 1;
            // This table has eleven columns of width 1 and no same-count option; the data cells
            // below address columns 0 to 10 directly.
            int[] tableColumns = Enumerable.Repeat(1, 11).ToArray();
            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };

            cexcel.SetTableHeader = (int row, int sindex, EPPlusHelper exl) =>
            {
                SetPreHeader(excel, cexcel, ref row, sindex);

                return row;
            };

            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);
            int count = 1;

            // Each direction record gives one row, and its station and target form the side being
            // reported.
            foreach (var c in adjustResults.HarDatas)
            {
                // The serial cell goes through the splitter first so that the following cells
                // share its row and sheet.
                cexcel.SetCellValue(ref currentRowIndex, 0, count++, ref sheetIndex);
                excel.SetCellValue(currentRowIndex, 1, c.StationName, sheetIndex);
                excel.SetCellValue(currentRowIndex, 2, c.TargetName, sheetIndex);

                // 方位角和方位角中误差
                var p0 = adjustResults.AdjResults.Find(p => p.POINT_NAME == c.StationName);
                // Both ends are looked up by name in AdjResults; their adjusted N and E feed the
                // azimuth and side-length columns.
                var p1 = adjustResults.AdjResults.Find(p => p.POINT_NAME == c.TargetName);
                // The azimuth from station to target is computed from the adjusted coordinates,
                // not taken from the observation, and is written with five decimals.
                double r121 = AngCoordCaculater.GetAzimuth(p0.N, p0.E, p1.N, p1.E);
                excel.SetCellValue(currentRowIndex, 3, r121, sheetIndex,"0.00000");
                // The MA column takes the Acc of the direction record itself, with one decimal.
                excel.SetCellValue(currentRowIndex, 4, c.Acc, sheetIndex,"0.0");

                // 边长 和边长中误差
                // The side is found by both ends, or read the other way when only its reverse is kept.
                var hd = adjustResults.HdDatas.Find(p => p.TargetName == c.TargetName && p.StationName == c.StationName)
                    ?? adjustResults.HdDatas.Find(p => p.TargetName == c.StationName && p.StationName == c.TargetName);
                // The side length is computed from the adjusted coordinates; the distance record
                // found above supplies only its accuracy, not its length.
                double s121 = AngCoordCaculater.GetHD(p0.N, p0.E, p1.N, p1.E);

                excel.SetCellValue(currentRowIndex, 5, s121, sheetIndex,"0.00000");
                // A side between two known points (an attached traverse's backsight or foresight)
                // has no distance observation, the adjustment drops it: its MS and S/MS stay empty.
                if (hd != null)
                excel.SetCellValue(currentRowIndex, 6, hd.Acc, sheetIndex,"0.0");
                // S/MS converts the length from metres to millimetres and divides it by MS in
                // millimetres. For example, 500 m with MS 5 mm gives 500*1000/5 = 100000. A zero
                // Acc is skipped, so the division never runs on it and the cell stays empty.
                if(hd != null && hd.Acc!=0)
                excel.SetCellValue(currentRowIndex, 7, s121 * 1000 / hd.Acc , sheetIndex,"0.0");

                //相对点位误差
                if (!p1.IsControlPoint)
                {
                    // Only the target point's error ellipse is shown, and it is left empty when
                    // the target is a control point; the station's ellipse is not used.
                    excel.SetCellValue(currentRowIndex, 8, p1.EllipseE, sheetIndex, "0.00");
                    excel.SetCellValue(currentRowIndex, 9, p1.EllipseF, sheetIndex, "0.00");
                    excel.SetCellValue(currentRowIndex, 10, p1.EllipseAzimuth, sheetIndex, "0.00000");
                }

                excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);

                currentRowIndex += 1;
            }

            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }

        /// <summary>
        /// Writes the merged title row and the eleven captions that match the data columns, then
        /// leaves currentRowIndex two rows further down.
        /// </summary>
        private static void SetPreHeader(EPPlusHelper excel, ExcelTableSplitter cexcel, ref int currentRowIndex, int sheetIndex)
        {
            excel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Azimuth_side_length_and_their_relative_accuracy"), sheetIndex);
            excel.MergedRegion(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;

            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(0), FormatHelper.GetWord("Serial_number"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), FormatHelper.GetWord("Starting_point"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(2), FormatHelper.GetWord("EndPoint"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(3), FormatHelper.GetWord("Azimuth"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(4), FormatHelper.GetWord("MASecond"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(5), FormatHelper.GetWord("Edge_length_m"), sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(6), "MS(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(7), "S/MS", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(8), "E(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(9), "F(mm)", sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(10), "I(dms)", sheetIndex);
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, cexcel.ExcelColumnCount - 1, sheetIndex, 0);
            currentRowIndex += 1;
        }
        #endregion

        #region 总体信息

        // 总体信息
        public static void SetTotalInfoTable(EPPlusHelper excel, TotalAdjResultPackage adjustResults,
           ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // One empty row separates this table from the one before it.
            currentRowIndex += 1;
            // These are the same widths as the settings table: 5 and 6, adding to 11, or two
            // columns of 1.
            int[] tableColumns = isUseSameColumnCount ? new[] { 5, 6 } : new[] { 1, 1 };
            ExcelTableSplitter cexcel = new ExcelTableSplitter(excel, tableColumns)
            {
                IsUserPrinter = isUserPrinter,
                MaxRowOfEachSheet = maxRowOfEachSheet
            };

            // This header sizes the merge from tableColumns.Sum() instead of ExcelColumnCount. For
            // example, {5,6} gives 11 and merges columns 0 to 10, while {1,1} gives 2 and merges
            // columns 0 to 1.
            cexcel.SetTableHeader = (int row, int sindex, EPPlusHelper exl) =>
            {
                excel.SetCellValue(row, 0, FormatHelper.GetWord("Overall_information_of_the_planar_control_network"), sindex);
                excel.MergedRegion(row, row, 0, tableColumns.Sum() - 1, sindex);
                excel.SetRangeCellStyle(row, row, 0, tableColumns.Sum() - 1, sindex, 0);
                row++;

                return row;
            };

            cexcel.StartTable(ref currentRowIndex, ref sheetIndex);
            
            // 已知点个数
            cexcel.SetCellValue(ref currentRowIndex, 0, FormatHelper.GetWord("KnownPointCountTitle"), ref sheetIndex);
            // The known and unknown counts split AdjResults by IsControlPoint, so the two always
            // add up to AdjResults.Count.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1),adjustResults.AdjResults.Count(c=>c.IsControlPoint), sheetIndex);
            currentRowIndex += 1;
            // 未知点个数
            cexcel.SetCellValue(ref currentRowIndex, 0,FormatHelper.GetWord("UnknownPointCountTitle"), ref sheetIndex);
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), adjustResults.AdjResults.Count(c=>!c.IsControlPoint), sheetIndex);
            currentRowIndex += 1;
            // 已知边数
            cexcel.SetCellValue(ref currentRowIndex, 0, FormatHelper.GetWord("Fixed_direction_and_distance_Title"), ref sheetIndex);
            // This counts each distinct pair of control points joined by a distance record once;
            // see GetBaselineCount.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), GetBaselineCount(adjustResults), sheetIndex);
            currentRowIndex += 1;
            // 观测方向及观测边数
            cexcel.SetCellValue(ref currentRowIndex, 0,FormatHelper.GetWord("DirectionObserveDistance6570"), ref sheetIndex);
            // Writes twice the number of distance records; for example, 12 records print 24.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1),adjustResults.HdDatas.Count*2, sheetIndex);
            currentRowIndex += 1;
            // PVV
            cexcel.SetCellValue(ref currentRowIndex, 0, "PVV：", ref sheetIndex);
            // The VPV value is printed under the PVV label with two decimals, matching the fifth
            // remark line.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), adjustResults.VPV, sheetIndex,"0.00");
            currentRowIndex += 1;
            // 自由度
            cexcel.SetCellValue(ref currentRowIndex, 0, FormatHelper.GetWord("FreedomTitle"), ref sheetIndex);
            // The degrees of freedom F is written without a number format.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), adjustResults.F, sheetIndex);
            currentRowIndex += 1;
            // 平面(单位权)中误差
            cexcel.SetCellValue(ref currentRowIndex, 0, FormatHelper.GetWord("Mean_square_error_of_posterior_unit_weight"),ref sheetIndex);
            // PlaneMeanError is written with two decimals.
            excel.SetCellValue(currentRowIndex, cexcel.GetAcutualColumnIndex(1), adjustResults.PlaneMeanError, sheetIndex,"0.00");
            currentRowIndex += 1;

            cexcel.FinishTable(currentRowIndex, sheetIndex);
        }
        
        /// <summary>
        /// A pair of point names; GetBaselineCount matches pairs in either order, so P1 and P2 are
        /// not ranked.
        /// </summary>
        private class FixLine
        {
            public string P1 { get; set; }

            public string P2 { get; set; }
        }

        // 计算基线数
        private static int GetBaselineCount(TotalAdjResultPackage adjustResults)
        {
            // For each distance record both ends are looked up by name. A side is kept only when
            // both ends are control points, and each unordered pair is kept once. For example,
            // records A→B, B→A and A→C between control points give 2. The result is 0 when no
            // distance joins two control points.
            List<FixLine> lines = new List<FixLine>();
            foreach (var c in adjustResults.HdDatas)
            {
                var p1 = adjustResults.AdjResults.Find(p => p.POINT_NAME == c.TargetName);
                var p2 = adjustResults.AdjResults.Find(p => p.POINT_NAME == c.StationName);
                if(p1.IsControlPoint&&p2.IsControlPoint)
                {
                    // Checking both orientations stops a reversed record of the same side from
                    // being counted again.
                    if (!lines.Exists(l => l.P1 == p1.POINT_NAME && l.P2 == p2.POINT_NAME)&&
                        !lines.Exists(l => l.P1 == p2.POINT_NAME && l.P2 == p1.POINT_NAME))
                    {
                        lines.Add(new FixLine(){P1 = p1.POINT_NAME,P2=p2.POINT_NAME});
                    }
                }
            }

            return lines.Count;
        }
        #endregion

        #region 备注

        public static void SetRemark(EPPlusHelper excel, TotalAdjResultPackage adjustResults,
              ref int currentRowIndex, ref int sheetIndex, bool isUseSameColumnCount = true, bool isUserPrinter = true, int maxRowOfEachSheet = 34)
        {
            // The fixed remark lines state that X is north and Y is east, and define the
            // abbreviations MX, MY, MP, E, F, I, MA, MS and PVV used in the captions.
            List<string> remarks = new List<string>();
            remarks.Add("1. X方向是N方向，Y方向是E方向；");
            remarks.Add("2. MX、MY：X、Y方向后验精度；MP：点位后验精度；");
            remarks.Add("3. E、F：误差椭圆长短轴；I：误差椭圆长轴方位角；");
            remarks.Add("4. MA：测角后验精度；MS：测距后验精度；");
            remarks.Add("5. PVV：观测值改正数加权平方和");
            // The last remark names the weighting method: Covariance and EqualRights have their
            // own wording, and any other value falls to the slant-distance-accuracy wording.
            remarks.Add(FormatHelper.GetWord("SetWeightMethodTitle") + (adjustResults.BaseCalParam.SetWeightMethod == SetWeightMethod.Covariance
                         ? FormatHelper.GetWord("Covariance")
                         : (adjustResults.BaseCalParam.SetWeightMethod == SetWeightMethod.EqualRights
                             ? FormatHelper.GetWord("Equal_rights")
                             : FormatHelper.GetWord("Slant_distance_accuracy"))));

            // FillRemark is a static splitter method that receives row and sheet by reference; the
            // width 11 matches the width of the tables above.
            ExcelTableSplitter.FillRemark(excel, ref currentRowIndex,ref sheetIndex, remarks,isUserPrinter, maxRowOfEachSheet, 11);
        }
        #endregion
    }

}
#pragma warning restore 1591

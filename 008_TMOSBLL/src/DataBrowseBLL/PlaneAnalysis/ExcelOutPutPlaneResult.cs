/*
 * Writes an Excel workbook that reports plane-fitting results, one sheet per plane, through an
 * EPPlusHelper that is initialised first and disposed at the end. For each plane the section
 * writers run in a fixed order and share a row cursor passed by ref: header, point table, remark,
 * plane coefficients, vertical angle, then horizontal angle. Each writer starts at the cursor and
 * leaves it on the first row after what it wrote. Localised labels come from FormatHelper.GetWord.
 * Values are read from the Plane without any computation here.
 */
using AlveTix.Excel;
using QuariLor;
using QuariLor.SurfaceFitting;
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.PlaneAnalysis
{
    public static class ExcelOutPutPlaneResult
    {
        /// <summary>
        /// Builds the whole workbook and returns the result of Initial if it fails, otherwise the
        /// result of Save. Sheet i holds planes[i] and is aliased with that plane's name. Example
        /// for a plane with 3 points: the header is rows 0–1, the points are rows 2–4, the remark
        /// is row 5, the coefficients are rows 7–10 with the equation row at 11, the vertical angle
        /// is rows 13–15, the horizontal angle is rows 17–19 with its remark at 20–21, and the
        /// cursor ends at 22.
        /// </summary>
        public static CommonExecuteResult Output(List<Plane> planes, string FileName, Section section)
        {
            var result = new CommonExecuteResult();
            // A missing section is replaced by one running from the origin to N=1, so SetRemark1
            // always receives a non-null instance.
            if (section == null)
            {
                section = new Section() { BeginN = 0, BeginE = 0, EndN = 1, EndE = 0 };
            }
            using (var excel = new EPPlusHelper())
            {
                // Nothing is written when initialisation fails; the using block still disposes the
                // helper on this early return.
                result = excel.Initial();
                if (!result.IsSuccess)
                {
                    return result;
                }

                for (int i = 0; i < planes.Count; i++)
                {
                    // The row cursor restarts at 0 for every plane because each plane has its own
                    // sheet.
                    var row = 0;
                    SetHeader(excel, i, 0, ref row);
                    excel.SetSheetAlias(planes[i].Name, i);
                    FillTable(excel, planes[i], i, 0, ref row);
                    SetRemark1(excel, section, i, 0, ref row);
                    SetTable2(excel, planes[i], i, 0, ref row);
                    SetTable3(excel, planes[i], i, 0, ref row);
                    SetTable4(excel, planes[i], i, 0, ref row);
                }


                // Saving happens inside the using block, so the workbook is written before the
                // helper is disposed.
                return excel.Save(FileName);
            }
        }
        /// <summary>
        /// Writes a two-row header over columns start..start+8. Single-column titles are merged
        /// across both rows. The two coordinate groups span three columns each and put their X(E),
        /// Y(N) and Z sub-titles on the second row. Advances the cursor by 2.
        /// </summary>
        private static void SetHeader(EPPlusHelper excel,int sheetIndex,int startColumn,ref int CurrentRow)
        {
            excel.MergedRegion(CurrentRow, CurrentRow + 1, startColumn, startColumn, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn, FormatHelper.GetWord("Serial_number"), sheetIndex);

            excel.MergedRegion(CurrentRow, CurrentRow + 1, startColumn + 1, startColumn + 1, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn + 1, FormatHelper.GetWord("PointName"), sheetIndex);

            excel.MergedRegion(CurrentRow, CurrentRow, startColumn + 2, startColumn + 4, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn + 2, FormatHelper.GetWord("MeasureCoordinate"), sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 2, "  X（E） ", sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 3, "  Y（N） ", sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 4, "    Z    ", sheetIndex);

            excel.MergedRegion(CurrentRow, CurrentRow, startColumn + 5, startColumn + 7, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn + 5, FormatHelper.GetWord("Naturalized_coordinates"), sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 5, "  X（E） ", sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 6, "  Y（N） ", sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 7, "    Z    ", sheetIndex);

            excel.MergedRegion(CurrentRow, CurrentRow + 1, startColumn + 8, startColumn + 8, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn + 8, FormatHelper.GetWord("Fitting_difference_mm"), sheetIndex);

            // The style covers the full 2×9 header block, including merged cells; only the last
            // column is auto-fitted here.
            excel.SetRangeCellStyle(CurrentRow, CurrentRow + 1, startColumn, startColumn + 8, sheetIndex);
            excel.AutoFitCellSize(CurrentRow, CurrentRow + 1, startColumn + 8, startColumn + 8, sheetIndex);
            CurrentRow += 2;
        }
        /// <summary>
        /// Writes one row per point with a 1-based serial number, the measured E/N/Z, the projected
        /// E/N/Z (four decimals) and Dis (one decimal). Column order matches SetHeader. The cursor
        /// advances by the number of points.
        /// </summary>
        private static void FillTable(EPPlusHelper excel, Plane plane, int sheetIndex, int startColumn, ref int CurrentRow)
        {
            var startRow = CurrentRow;
            int index = 1;
            foreach (var point in plane.PlanePoints)
            {
                excel.SetCellValue(CurrentRow, startColumn, index, sheetIndex);
                excel.SetCellValue(CurrentRow, startColumn + 1, point.POINT_NAME, sheetIndex);
                excel.SetCellValue(CurrentRow, startColumn + 2, point.PointData.E, sheetIndex, "0.0000");
                excel.SetCellValue(CurrentRow, startColumn + 3, point.PointData.N, sheetIndex, "0.0000");
                excel.SetCellValue(CurrentRow, startColumn + 4, point.PointData.Z, sheetIndex, "0.0000");

                excel.SetCellValue(CurrentRow, startColumn + 5, point.SectionProjection.E, sheetIndex, "0.0000");
                excel.SetCellValue(CurrentRow, startColumn + 6, point.SectionProjection.N, sheetIndex, "0.0000");
                excel.SetCellValue(CurrentRow, startColumn + 7, point.SectionProjection.Z, sheetIndex, "0.0000");

                excel.SetCellValue(CurrentRow, startColumn + 8, point.Dis, sheetIndex, "0.0");
                index++;
                CurrentRow++;
            }
            // Starting one row above the data includes the header's sub-title row in the auto-fit.
            // With no points the range is only that header row.
            excel.AutoFitCellSize(startRow - 1, CurrentRow - 1, startColumn, startColumn + 7, sheetIndex);
        }

        /// <summary>
        /// Writes a single remark row: the label in the first column, and the localised "Empty"
        /// text merged across columns 1–8. The section argument is not read. Advances the cursor by
        /// 1.
        /// </summary>
        private static void SetRemark1(EPPlusHelper excel,Section section, int sheetIndex, int startColumn, ref int CurrentRow)
        {
            excel.SetCellValue(CurrentRow, startColumn, FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            excel.MergedRegion(CurrentRow, CurrentRow, startColumn + 1, startColumn + 8, sheetIndex);
            var remark = FormatHelper.GetWord("Empty");
            excel.SetCellValue(CurrentRow, startColumn + 1, remark, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow, CurrentRow, startColumn, startColumn + 8, sheetIndex);
            CurrentRow += 1;
        }
        /// <summary>
        /// Leaves one blank row, then lists the coefficients A–D of plane.SectionParmeter under a
        /// title merged over two columns and four rows. Adds a remark row that states the equation
        /// form. Advances the cursor by 6 in total.
        /// </summary>
        private static void SetTable2(EPPlusHelper excel, Plane plane, int sheetIndex, int startColumn, ref int CurrentRow)
        {
            CurrentRow += 1;
            excel.MergedRegion(CurrentRow, CurrentRow + 3, startColumn, startColumn + 1, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow, CurrentRow + 3, startColumn, startColumn + 1, sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn, FormatHelper.GetWord("Plane_equation_coefficient"), sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn + 2, "A", sheetIndex);
            excel.SetCellValue(CurrentRow+1, startColumn + 2, "B", sheetIndex);
            excel.SetCellValue(CurrentRow + 2, startColumn + 2, "C", sheetIndex);
            excel.SetCellValue(CurrentRow + 3, startColumn + 2, "D", sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn + 3, plane.SectionParmeter.A, sheetIndex, "0.0000");
            excel.SetCellValue(CurrentRow+1, startColumn + 3, plane.SectionParmeter.B, sheetIndex, "0.0000");
            excel.SetCellValue(CurrentRow + 2, startColumn + 3, plane.SectionParmeter.C, sheetIndex, "0.0000");
            excel.SetCellValue(CurrentRow + 3, startColumn + 3, plane.SectionParmeter.D, sheetIndex, "0.0000");

            excel.SetCellValue(CurrentRow + 4, startColumn, FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            // The equation text tells the reader how the four values above are meant to be
            // combined.
            excel.SetCellValue(CurrentRow + 4, startColumn + 2, "Ax + By + Cz + D = 0", sheetIndex);
            excel.SetRangeCellStyle(CurrentRow + 4, CurrentRow + 4, startColumn, startColumn + 3, sheetIndex);
            CurrentRow += 5;
        }
        /// <summary>
        /// Leaves one blank row, then writes design, measured and difference rows for
        /// PlaneToGroundAngle. Advances the cursor by 4.
        /// </summary>
        private static void SetTable3(EPPlusHelper excel, Plane plane, int sheetIndex, int startColumn, ref int CurrentRow)
        {
            CurrentRow += 1;
            excel.MergedRegion(CurrentRow, CurrentRow + 2, startColumn, startColumn + 1, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow, CurrentRow + 2, startColumn, startColumn + 1, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn, FormatHelper.GetWord("VerticalDeviationAngleDeg"), sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn + 2, FormatHelper.GetWord("Design"), sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 2, FormatHelper.GetWord("Actual_measurement"), sheetIndex);
            excel.SetCellValue(CurrentRow + 2, startColumn + 2, FormatHelper.GetWord("Difference"), sheetIndex);

            // The design and difference cells hold the constant 0; only the measured value comes
            // from the plane.
            excel.SetCellValue(CurrentRow, startColumn + 3,0, sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 3, plane.PlaneToGroundAngle, sheetIndex, "0.00000");
            excel.SetCellValue(CurrentRow + 2, startColumn + 3, 0, sheetIndex);
            CurrentRow += 3;
        }
        /// <summary>
        /// Same layout as SetTable3 for AngleBetweenSectionAndProjectLine, followed by a two-row
        /// remark block. Advances the cursor by 6.
        /// </summary>
        private static void SetTable4(EPPlusHelper excel, Plane plane, int sheetIndex, int startColumn, ref int CurrentRow)
        {
            CurrentRow += 1;
            excel.MergedRegion(CurrentRow, CurrentRow + 2, startColumn, startColumn + 1, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow, CurrentRow + 2, startColumn, startColumn + 1, sheetIndex);
            excel.SetCellValue(CurrentRow, startColumn, FormatHelper.GetWord("Horizontal_deviation_angle_deg"), sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn + 2, FormatHelper.GetWord("Design"), sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 2, FormatHelper.GetWord("Actual_measurement"), sheetIndex);
            excel.SetCellValue(CurrentRow + 2, startColumn + 2, FormatHelper.GetWord("Difference"), sheetIndex);

            excel.SetCellValue(CurrentRow, startColumn + 3, 0, sheetIndex);
            excel.SetCellValue(CurrentRow + 1, startColumn + 3, plane.AngleBetweenSectionAndProjectLine, sheetIndex, "0.00000");
            excel.SetCellValue(CurrentRow + 2, startColumn + 3, 0, sheetIndex);
            // The remark label and its description are each merged across two rows, so the block
            // fills rows +3 and +4.
            excel.MergedRegion(CurrentRow + 3, CurrentRow + 4, startColumn, startColumn, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow + 3, CurrentRow + 4, startColumn, startColumn, sheetIndex);

            excel.SetCellValue(CurrentRow + 3, startColumn, FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            excel.MergedRegion(CurrentRow + 3, CurrentRow + 4, startColumn + 1, startColumn + 3, sheetIndex);
            excel.SetRangeCellStyle(CurrentRow + 3, CurrentRow + 4, startColumn + 1, startColumn + 3, sheetIndex);
            excel.SetCellValue(CurrentRow + 3, startColumn + 1, FormatHelper.GetWord("Actual_measured_horizontal_deviation_angle_description"), sheetIndex);
            CurrentRow += 5;
        }

    }
}

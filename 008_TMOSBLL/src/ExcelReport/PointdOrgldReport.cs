/*
 * Exports per-point vertical and horizontal-angle comparison results to a workbook with one sheet
 * per station. Save groups the input by station name and, on each sheet, writes a title row, a
 * header row from SetHeader and the data rows from FillData. FillData then adds a line chart below
 * the data, whose ranges are computed from the number of rows written. The OrderBy property sets
 * how rows are sorted on every sheet, and the file is written only after all sheets are filled.
 */
using QuariLor;
using AlveTix.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMOS_BLL.Model;

namespace TMOS_BLL.ExcelReport
{
    public class PointdOrgldReport:ExcelReportHandler
    {
        /// <summary>
        /// 0为按点名排序，其他按斜距均值排序
        /// </summary>
        public int OrderBy { get; set; }
        public PointdOrgldReport()
        {
   
        }
        /// <summary>
        /// Returns the helper's initialisation result unchanged when it fails, before any sheet is
        /// touched; otherwise the result of saving the file.
        /// </summary>
        public CommonExecuteResult Save(IEnumerable<PointdOrgld> pointdOrglds)
        {
            EPPlusHelper excel = new EPPlusHelper();
          var res=  excel.Initial();
            if (!res.IsSuccess)
            {
                return res;
            }
            // Grouping by station assigns one sheet per station, in the order stations first
            // appear in the input, with sheetIndex counting from 0.
            var dt=pointdOrglds.GroupBy(s => s.StationName);
            int sheetIndex = 0;
            foreach (var dvdReport in dt)
            {
                // The row cursor restarts for each sheet: row 0 holds the merged station title,
                // row 1 the header, and data starts at row 2.
                int rowIndex = 0;
                excel.MergedRegion(rowIndex, rowIndex, 0, 14, sheetIndex);
                excel.SetCellValue(rowIndex,0,dvdReport.Key,sheetIndex);
                excel.SetRangeCellStyle(rowIndex,rowIndex,0,14,sheetIndex,excel.TITLE_CELL_STYLE);
                rowIndex++;
                SetHeader(excel,sheetIndex,ref rowIndex);
                IEnumerable<PointdOrgld> pointdOrgldsOrdered;
                // Zero sorts by point name; any other value sorts by mean slope distance, both
                // ascending.
                if (OrderBy == 0)
                {
                    pointdOrgldsOrdered = dvdReport.OrderBy(s=>s.POINT_NAME);
                }
                else
                {
                    pointdOrgldsOrdered = dvdReport.OrderBy(s =>s.AvgSd);
                }
                
                excel.SetSheetAlias(dvdReport.Key.ToString(), sheetIndex);
                FillData(pointdOrgldsOrdered, excel, sheetIndex, dvdReport.Key.ToString(), ref rowIndex);
                sheetIndex++;
                // Progress is reported with equal current and total values after each sheet.
                risProcessChange(sheetIndex, sheetIndex, FormatHelper.GetWord("ExportIng"));
            }
            risProcessChange(1, 1, FormatHelper.GetWord("Empty"));
            // The output path is rebuilt from the directory and base name of FileName, so any
            // extension already on FileName is dropped before GetFileFullName is called.
            return excel.Save(GetFileFullName(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName)));
        }

        private void SetHeader(EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.SetCellValue(rowIndex, 0, FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, FormatHelper.GetWord("This_cycle_Vd"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, FormatHelper.GetWord("Reference_period_Vd"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, "dVd(mm)", sheetIndex);
            excel.SetCellValue(rowIndex, 5, FormatHelper.GetWord("AvgVDDiffereceMm"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, FormatHelper.GetWord("HeightDifferenceValueDeviateAvg"), sheetIndex);
            excel.SetCellValue(rowIndex, 7, FormatHelper.GetWord("Displacement_reference_quantity_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 8, FormatHelper.GetWord("This_period_Har"), sheetIndex);
            excel.SetCellValue(rowIndex, 9, FormatHelper.GetWord("ThisPeriodBaseDirHar"), sheetIndex);
            excel.SetCellValue(rowIndex, 10, FormatHelper.GetWord("Reference_period_Har"), sheetIndex);
            excel.SetCellValue(rowIndex, 11, FormatHelper.GetWord("Reference_period_reference_direction_Har"), sheetIndex);
            excel.SetCellValue(rowIndex, 12, FormatHelper.GetWord("Zero_angle_difference_sec"), sheetIndex);
            excel.SetCellValue(rowIndex, 13, FormatHelper.GetWord("SlopeDistanceHeader"), sheetIndex);
            excel.SetCellValue(rowIndex, 14, FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            rowIndex++;
        }
        /// <summary>
        /// Writes 15 columns per point: distances with four decimals, differences in millimetres
        /// with two, and the four horizontal angles converted from degrees to angle text. The
        /// cursor ends two rows past the last data row.
        /// </summary>
        private void FillData(IEnumerable<PointdOrgld> pointdOrglds, EPPlusHelper excel, int sheetIndex,string sheetName, ref int rowIndex)
        {
            int startRowIndex = rowIndex;
            foreach (var pointdOrgld in pointdOrglds)
            {
                excel.SetCellValue(rowIndex, 0, pointdOrgld.StationName, sheetIndex);
                excel.SetCellValue(rowIndex, 1, pointdOrgld.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 2, pointdOrgld.ThisVd, sheetIndex,"0.0000");
                excel.SetCellValue(rowIndex, 3, pointdOrgld.BaseVd, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 4, pointdOrgld.dVD,  sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 5,  pointdOrgld.dVDMean, sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 6, pointdOrgld.dVdSubAvgdVd,  sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 7, pointdOrgld.HorizontalMovement,sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 8, FormatHelper.DegreeAngToStringAng(pointdOrgld.ThisHar,1,AngleStrFormat.DDDxFF_SS), sheetIndex);
                excel.SetCellValue(rowIndex, 9, FormatHelper.DegreeAngToStringAng(pointdOrgld.ThisCycBaseDirAngle, 1, AngleStrFormat.DDDxFF_SS), sheetIndex);
                excel.SetCellValue(rowIndex, 10, FormatHelper.DegreeAngToStringAng(pointdOrgld.BaseHar, 1, AngleStrFormat.DDDxFF_SS), sheetIndex);
                excel.SetCellValue(rowIndex, 11, FormatHelper.DegreeAngToStringAng(pointdOrgld.BaseCycBaseDirAngle, 1, AngleStrFormat.DDDxFF_SS), sheetIndex);
                excel.SetCellValue(rowIndex, 12, pointdOrgld.dZeroAngle, sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 13, pointdOrgld.AvgSd, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 14, pointdOrgld.Remark, sheetIndex);
                rowIndex++;
            }
            excel.AutoFitCellSize(startRowIndex, rowIndex, 0, 14, sheetIndex);
            rowIndex++;
            rowIndex++;
            // The chart is placed from row 5 + count to 20 + count across columns 0 to 16, and its
            // data range runs from the header row to one row past the data, over columns 1 to 7,
            // with columns 4, 5 and 7 passed as the series. For example, with 10 points and data
            // starting at row 2, the data range is rows 1 to 12 and the chart occupies rows 15 to
            // 30.
            excel.CreateLineMarkerChartByMultiColumn(sheetName, new ExcelRange() { FirstRow = 5 + pointdOrglds.Count(), LastRow = 20 + pointdOrglds.Count(), FirstColumn = 0, LastColumn = 16 },  new ExcelRange() { FirstRow=startRowIndex-1,LastRow=startRowIndex+pointdOrglds.Count(),FirstColumn=1,LastColumn=7}, new[] { 4, 5, 7 },FormatHelper.GetWord("Difference_of_vd_between_Peroids"),FormatHelper.GetWord("PointName"),"mm");
        }
    }
}

/*
 * Builds a multi-sheet Excel workbook for a multi-cycle report. The first sheet lists the filtered
 * rows, and after it comes one sheet per cycle run, each sorted by OrderByTeam; every sheet uses
 * the same header and row writers. A row whose ID also appears in the recent filtered table is
 * painted red and given a remark naming its dominant overrun direction. When a base coordinate
 * exists for the point, coordinates are rebuilt from the start cycle's base coordinates plus
 * accumulated changes. The sheet index is passed by reference so each writer continues on the
 * sheet after the previous one.
 */
using QuariLor;

using AlveTix.Excel;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using TMOS_DAL.MODEL;
using static TMOS_BLL.ExcelReport.ExcelReportHandler;

namespace TMOS_BLL.ExcelReport
{
    public class SeltebexExcel : MulPointMulCycBest
    {
        public SeltebexExcel()
        {
            this.Name = "示例单位定制报表";
            this.CanOutPutChart = false;
            this.EnableRemoveNullRow = false;
            this.RemoveDBNullRow = false;
        }
        /// <summary>
        /// Selects the filtered, recent filtered and recent-cycle tables, then writes the filter
        /// sheet followed by the per-cycle sheets into one workbook. A selection or helper start-up
        /// failure returns the inner exception. A failed save returns the result with no file name
        /// and without setting IsSuccess.
        /// </summary>
        protected override CommonExecuteResult<List<string>> OutputMultiCycs(List<ReportPointNameReplace> reportPointNameReplaces, List<TMOS_DAL.MODEL.PointAlarmValue> pointAlarmValues)
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            var selectRes = GetMultCycSelectedDataTable(reportPointNameReplaces,
                 pointAlarmValues,
            out DataTable filterDt,
            out DataTable recentFilterDt,
            out DataTable recentCycDt);
            if (!selectRes.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(selectRes.InnerException);
            }
            string fileFullName = GetFileFullName(FileDir, FormatHelper.GetWord("Multi_point_single_cycle_filtering_format", this.SelectTask.TaskName, this.SelectStartCyc, this.SelectEndCyc));

            // Base coordinates come from the selected start cycle only, and FillRow adds each
            // row's accumulated change to them.
            GetBaseCycList(SelectTask.ID, SelectStartCyc, out List<ICycCoordinateBase> baseCyc);

            using (EPPlusHelper helper = new EPPlusHelper())
            {
                var helperState = helper.Initial();
                if (!helperState.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(helperState.InnerException);
                }

                // Both writers share this through ref: the filter sheet uses index 0 and bumps it,
                // so the first cycle sheet lands on index 1.
                int currentSheetIndex = 0;

                // Mind the argument order: filterDt supplies the rows of this sheet, and
                // recentFilterDt is the table their IDs are matched against for highlighting.
                fillFiltTable(reportPointNameReplaces, filterDt, recentFilterDt, baseCyc, helper, ref currentSheetIndex);
                FillRecentTable(helper, recentCycDt, recentFilterDt, reportPointNameReplaces, baseCyc, ref currentSheetIndex);

                var saveState = helper.Save(fileFullName);
                if (saveState.IsSuccess)
                {
                    result.Content.Add(fileFullName);
                    result.IsSuccess = true;
                }
                return result;
            }
        }


        /// <summary>
        /// Writes the header and one row per record of thisCycDt onto the current sheet,
        /// highlighting rows whose ID appears in filtDt, then advances sheetIndex for the next
        /// writer.
        /// </summary>
        private void fillFiltTable(List<ReportPointNameReplace> reportPointNameReplaces, DataTable thisCycDt, DataTable filtDt, List<ICycCoordinateBase> fixCoordinateBases, EPPlusHelper excel, ref int sheetIndex)
        {

            string coordFormat = GetExcelFormat(SelectProject.NCoordinatePre);

            int currentRow = 0;

            SetHeader(excel, sheetIndex, ref currentRow);

            // Data starts at row 1 because SetHeader has already moved currentRow past the header;
            // when the loop ends, currentRow is one past the last data row.
            for (int i = 0; i < thisCycDt.Rows.Count; i++, currentRow++)
            {
                DataRow rowi = thisCycDt.Rows[i];

                FillRow(excel, reportPointNameReplaces, currentRow, rowi, coordFormat, fixCoordinateBases, sheetIndex);


                heightLightRow(filtDt, excel, sheetIndex, coordFormat, currentRow, rowi);
            }

            // Auto-fit covers rows 1 to currentRow and columns 0 to 4, so the cycle column 5 is
            // not resized.
            excel.AutoFitCellSize(1, currentRow, 0, 4, sheetIndex);

            // The alias is applied to sheet 0, the position this writer fills when it is called
            // first.
            excel.SetSheetAlias(FormatHelper.GetWord("Filter_Table"), 0);

            sheetIndex++;

        }

        /// <summary>
        /// Scans filtDt for the first row with a non-negative ID equal to this row's ID. On a match
        /// it paints columns 0 to 4 red, overwrites the remark in column 4, and stops scanning;
        /// rows with ID -1 therefore never match.
        /// </summary>
        private static void heightLightRow(DataTable filtDt, EPPlusHelper excel, int sheetIndex, string coordFormat, int currentRow, DataRow rowi)
        {
            for (int filti = 0; filti < filtDt.Rows.Count; filti++)
            {
                var filtidid = Convert.ToInt64(filtDt.Rows[filti]["ID"]);
                var dtid = Convert.ToInt64(rowi["ID"]);
                if (filtidid >= 0 && filtidid == dtid)
                {
                    //直接高亮显示吧
                    excel.SetRangeCellFontColor(currentRow, currentRow, 0, 4, sheetIndex, Color.Red);

                    var ac_dN = Convert.ToDouble(rowi["Ac_dN"]);
                    var ac_dE = Convert.ToDouble(rowi["Ac_dE"]);
                    var ac_dZ = Convert.ToDouble(rowi["Ac_dZ"]);
                    var absN = Math.Abs(ac_dN);
                    var absE = Math.Abs(ac_dE);
                    var absZ = Math.Abs(ac_dZ);

                    // History rows get the UnMeasure remark instead of a direction, the same text
                    // FillRow already wrote there.
                    if (rowi["IsHistoryData"].ToString() == "1")
                    {
                        excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("UnMeasure"), sheetIndex, coordFormat);
                    }
                    else
                    {
                        // The remark names the axis with the strictly largest absolute accumulated
                        // change, and ties fall through to Z. Example: dN = 3, dE = -3, dZ = 1
                        // gives absN = absE = 3, so neither N nor E wins and the Z overrun text is
                        // written with 1.
                        if (absN > absE && absN > absZ)
                        {
                            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("NdirectionOverflowFormat", ac_dN), sheetIndex, coordFormat);
                        }
                        else if (absE > absZ && absE > absN)
                        {
                            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("EastOverrunFormat", ac_dE), sheetIndex, coordFormat);

                        }
                        else
                        {
                            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("Z_Overrun_format", ac_dZ), sheetIndex, coordFormat);

                        }
                    }


                    // Only the first matching filter row is applied.
                    break;
                }
            }
        }

        /// <summary>
        /// Splits recentCycDt into one table per run of equal CYC values. Each table goes to its
        /// own sheet, named after the cycle and sorted by OrderByTeam, with the same header, row
        /// filling and highlighting as the filter sheet.
        /// </summary>
        private void FillRecentTable(EPPlusHelper excel, DataTable recentCycDt, DataTable filtRows, List<ReportPointNameReplace> reportPointNameReplaces, List<ICycCoordinateBase> fixCoordinateBases, ref int sheetIndex)
        {
            string coordFormat = GetExcelFormat(SelectProject.NCoordinatePre);

            int currentRowIndex = 0;

            List<DataTable> tables = new List<DataTable>(SelectEndCyc - SelectStartCyc);
            // Grouping only compares each row's CYC with the previous one, so rows must arrive
            // grouped by cycle. For example, CYC 5, 5, 6, 6, 5 yields three tables and three
            // sheets, two of them named 5.
            for (int i = 0; i < recentCycDt.Rows.Count; i++)
            {
                DataTable table = null;
                DataRow rowi = recentCycDt.Rows[i];
                int cyc = Convert.ToInt32(rowi["CYC"]);
                if (cyc == currentRowIndex)
                {
                    table = tables.Last();
                }
                else
                {
                    // Clone copies the column schema without rows, so ImportRow can add rows with
                    // matching columns.
                    table = recentCycDt.Clone();
                    tables.Add(table);
                    currentRowIndex = cyc;
                }

                table.ImportRow(rowi);
            }

            foreach (var table in tables)
            {
                var orderdTable = OrderByTeam(table, reportPointNameReplaces);

                int currenttableRowIndex = 0;

                // Every table holds at least one row, since a row is imported as soon as the table
                // is created, so Rows[0] exists.
                int cyc = Convert.ToInt32(orderdTable.Rows[0]["CYC"]);

                SetHeader(excel, sheetIndex, ref currenttableRowIndex);

                excel.SetSheetAlias(cyc.ToString(), sheetIndex);
                for (int i = 0; i < orderdTable.Rows.Count; i++)
                {
                    DataRow rowi = orderdTable.Rows[i];

                    FillRow(excel, reportPointNameReplaces, currenttableRowIndex, rowi, coordFormat, fixCoordinateBases, sheetIndex);

                    heightLightRow(filtRows, excel, sheetIndex, coordFormat, currenttableRowIndex, rowi);

                    currenttableRowIndex++;
                }

                excel.AutoFitCellSize(1, currenttableRowIndex, 0, 4, sheetIndex);

                sheetIndex++;
            }







        }
        /// <summary>
        /// Writes the six column titles on currentRow (point name, N, E, Z, remark, source cycle)
        /// and advances currentRow so callers put data one row below.
        /// </summary>
        protected void SetHeader(EPPlusHelper excel, int sheetIndex, ref int currentRow)
        {
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName5"), sheetIndex);

            excel.SetCellValue(currentRow, 1, "    N    ", sheetIndex);

            excel.SetCellValue(currentRow, 2, "    E    ", sheetIndex);

            excel.SetCellValue(currentRow, 3, "    Z    ", sheetIndex);

            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("RemarkHeader"), sheetIndex);

            excel.SetCellValue(currentRow, 5, FormatHelper.GetWord("SourcePeriod"), sheetIndex);

            currentRow++;
        }

        /// <summary>
        /// Writes one data row: the display name, then either an unmeasured remark for history rows
        /// or N, E, Z and the source cycle. When the point has a base coordinate, each coordinate
        /// is the base value plus the accumulated change divided by 1000; otherwise the row's own
        /// N, E and Z are used.
        /// </summary>
        protected void FillRow(EPPlusHelper excel, List<ReportPointNameReplace> reportPointNameReplaces, int currentRowIndex, DataRow thisCyc, string coordFormat, List<ICycCoordinateBase> cycCoordinateBases, int sheetIndex)
        {
            var pi = thisCyc["POINT_NAME"].ToString();

            // The first replacement whose SourcePointName equals the raw name wins; without one,
            // the raw name is shown.
            var replaceItem = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == pi);

            excel.SetCellValue(currentRowIndex, 0, replaceItem == null ? pi : replaceItem.TargetPointName, sheetIndex);



            var n = Convert.ToDouble(thisCyc["N"]);
            var e = Convert.ToDouble(thisCyc["E"]);
            var z = Convert.ToDouble(thisCyc["Z"]);
            var pid = Convert.ToInt64(thisCyc["PointId"]);

            var fixCoordinate = cycCoordinateBases.FirstOrDefault(t => t.PointId == pid);

            // Resets the style of columns 0 to 4 before heightLightRow may recolour them.
            excel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 4, sheetIndex, (int)GalrerenPublicModel.Excel.ExcelCellStyleTypeEnum.NONE);

            // A row counts as unmeasured when its ID is -1 or it is flagged as history data, and
            // such rows get no coordinates.
            bool isHistoryData = thisCyc["ID"].ToString() == "-1" || thisCyc["IsHistoryData"].ToString() == "1";
            if (isHistoryData)
            {
                excel.SetCellValue(currentRowIndex, 4, FormatHelper.GetWord("UnMeasure"), sheetIndex, coordFormat);
                excel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("Empty"), sheetIndex);
            }
            else
            {
                if (fixCoordinate != null)
                {
                    var ac_dN = Convert.ToDouble(thisCyc["Ac_dN"]);
                    var ac_dE = Convert.ToDouble(thisCyc["Ac_dE"]);
                    var ac_dZ = Convert.ToDouble(thisCyc["Ac_dZ"]);
                    // Example: base N 1000.000 with Ac_dN 2.5 writes 1000.0025, displayed through
                    // coordFormat.
                    excel.SetCellValue(currentRowIndex, 1, fixCoordinate.N + ac_dN / 1000.0, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 2, fixCoordinate.E + ac_dE / 1000.0, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 3, fixCoordinate.Z + ac_dZ / 1000.0, sheetIndex, coordFormat);
                }
                else
                {
                    excel.SetCellValue(currentRowIndex, 1, n, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 2, e, sheetIndex, coordFormat);
                    excel.SetCellValue(currentRowIndex, 3, z, sheetIndex, coordFormat);
                }

                excel.SetCellValue(currentRowIndex, 5, thisCyc["CYC"].ToString(), sheetIndex);
            }




        }
    }
}

/*
 * Writes monitoring results into Excel workbooks through EPPlusHelper, as a base for concrete
 * report classes. GetExcelFormat and GetDefaultExcelFormats turn the project's coordinate and
 * variation precision into number formats for named columns. SetSummy builds one sheet in two
 * sections, control-point coordinates and then per-point history of flagged points; both write at
 * a shared row cursor passed by ref, so each section starts where the previous one stopped. Point
 * names can pass through GetPointName, and GetMinCyc and GetLastAndThisCycTime reduce a table to
 * its lowest cycle and to its time bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using AlveTix.Excel;
using QuariLor;
using TMOS_DAL.MODEL;
using System.Windows.Forms;

namespace TMOS_BLL.ExcelReport
{
    public class ExcelReportHandler : BaseReportHandler
    {
        /// <summary>
        /// Combines the report name with the fixed "xlsx" extension, for example "Summary/xlsx"
        /// when Name is "Summary".
        /// </summary>
        public string LongName => Name + "/" + FileType;
        public string FileNameFormat { get; set; }

        /// <summary>
        /// Builds an Excel number format with mathRound decimals by appending that many zeros after
        /// "0.", so 3 gives "0.000".
        /// </summary>
        public static string GetExcelFormat(int mathRound)
        {
            // Zero decimals returns an empty string rather than "0.", leaving the column's format
            // to whatever the caller or helper applies to an empty format.
            if (mathRound == 0)
            {
                return string.Empty;
            }

            var format = "0.";
            for (int i = 0; i < mathRound; i++)
            {
                format += "0";
            }

            return format;
        }

        /// <summary>
        /// Hook for subclasses that need extra configuration before export; the base version does
        /// nothing and reports success.
        /// </summary>
        public virtual CommonExecuteResult ExtraSet()
        {
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Maps data column names to number formats: N, E and Z take the project's coordinate
        /// precision, and every displacement and displacement-rate column (This_ and Ac_ prefixes)
        /// takes the variation precision.
        /// </summary>
        protected List<ExcelColumnFormat> GetDefaultExcelFormats()
        {
            return new List<ExcelColumnFormat>()
            {

                new ExcelColumnFormat() {ColumnName = "N", ExcelFromat = GetExcelFormat(SelectProject.NCoordinatePre)},
                new ExcelColumnFormat() {ColumnName = "E", ExcelFromat = GetExcelFormat(SelectProject.NCoordinatePre)},
                new ExcelColumnFormat() {ColumnName = "Z", ExcelFromat = GetExcelFormat(SelectProject.NCoordinatePre)},
                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dN",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dE",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dZ",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },


                new ExcelColumnFormat()
                {
                    ColumnName = "This_dN",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "This_dE",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "This_dZ",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "This_dNspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "This_dEspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "This_dZspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },


                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dNspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dEspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                },
                new ExcelColumnFormat()
                {
                    ColumnName = "Ac_dZspd",
                    ExcelFromat = GetExcelFormat(SelectProject.NVariationPre)
                }

            };
        }

        public string FileName { get; set; }


        public Encoding EnCoding { get; set; }

        /// <summary>
        /// Application base directory, resolved once when the handler is constructed.
        /// </summary>
        protected string RootDir { get; } = AppDomain.CurrentDomain.BaseDirectory;
        public string FileType { get; } = "xlsx";

        public string PreviewPicturePath { get; protected set; } = string.Empty;
        /// <summary>
        /// 是否需要额外的设置
        /// </summary>
        [Description("是否需要额外的设置")]
        public bool IsNeedExtraSetting { get; protected set; } = false;
        public bool EnableSelectEncoding { get; set; } = false;

        /// <summary>
        /// 输出控制点坐标，过滤日志
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="thisCycData"></param>
        /// <param name="overFlowPointsData"></param>
        /// <param name="reportPointNameReplaces"></param>
        /// <param name="recentCycDt"></param>
        [Description("输出控制点坐标，过滤日志")]
        protected void SetSummy(EPPlusHelper excel, int sheetIndex, DataTable thisCycData,
            DataTable overFlowPointsData, List<ReportPointNameReplace> reportPointNameReplaces, DataTable recentCycDt)
        {
            // Both sections share this cursor by ref, so the overflow table begins right below the
            // control-point block, or at row 0 when that block is skipped.
            int currentRow = 0;
            FillQsControlPoint(excel, sheetIndex, thisCycData, reportPointNameReplaces, ref currentRow);
            FillOverFlowPointsTable(excel, sheetIndex, overFlowPointsData, reportPointNameReplaces, ref currentRow, recentCycDt);
            // Auto-fits columns 0 to 15 over every row written by the two sections, which use at
            // most columns 0 to 14.
            excel.AutoFitCellSize(0, currentRow, 0, 15, sheetIndex);
            excel.SetSheetAlias(FormatHelper.GetWord("Appendix"), 1);
        }

        /// <summary>
        /// 输出控制点坐标
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="thisDT"></param>
        /// <param name="reportPointNameReplaces"></param>
        /// <param name="currentRow"></param>
        [Description("输出控制点坐标")]
        protected void FillQsControlPoint(EPPlusHelper excel, int sheetIndex, DataTable thisDT, List<ReportPointNameReplace> reportPointNameReplaces, ref int currentRow)
        {
            // An empty table writes nothing and leaves currentRow unchanged, so the next section
            // starts at the same row.
            if (thisDT.Rows.Count == 0)
            {
                return;
            }

            // The section title spans columns 0 to 3, matching the four columns of the coordinate
            // table below it.
            excel.MergedRegion(currentRow, currentRow, 0, 3, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 0, 3, sheetIndex, 0);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("Proposed_stable_adjustment_control_points"), sheetIndex);

            // The title and header rows are written whenever the table has rows, even if none of
            // them turns out to be a control point.
            currentRow++;
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRow, 1, "N", sheetIndex);
            excel.SetCellValue(currentRow, 2, "E", sheetIndex);
            excel.SetCellValue(currentRow, 3, "Z", sheetIndex);
            currentRow++;

            Dictionary<string, long> lockedCooordPoints = new Dictionary<string, long>();
            for (int i = 0; i < thisDT.Rows.Count; i++)
            {
                var row = thisDT.Rows[i];
                int isAcQs,
                    isThQs;
                // A row qualifies when either IsAcQsControlPoint or IsThQsControlPoint parses as
                // the integer 1; empty or non-numeric values fail TryParse and count as not set.
                if ((int.TryParse(row["IsAcQsControlPoint"].ToString(), out isAcQs) && isAcQs == 1) ||
                    (int.TryParse(row["IsThQsControlPoint"].ToString(), out isThQs) && isThQs == 1))
                {
                    if (lockedCooordPoints.ContainsKey(row["POINT_NAME"].ToString()))
                    {
                        continue;
                    }

                    excel.SetCellValue(currentRow, 0, row["POINT_NAME"].ToString(), sheetIndex);
                    // Coordinates are always written with four decimals here, independent of the
                    // project precision used by GetDefaultExcelFormats.
                    excel.SetCellValue(currentRow, 1, Convert.ToDouble(row["N"]), sheetIndex, "0.0000");
                    excel.SetCellValue(currentRow, 2, Convert.ToDouble(row["E"]), sheetIndex, "0.0000");
                    excel.SetCellValue(currentRow, 3, Convert.ToDouble(row["Z"]), sheetIndex, "0.0000");
                    currentRow++;
                }
            }

            // Leaves one blank row between this block and the next section.
            currentRow++;
        }

        /// <summary>
        /// 输出超限点近5周期的数据
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="filtDt"></param>
        /// <param name="reportPointNameReplaces"></param>
        /// <param name="currentRow"></param>
        /// <param name="adjacentCycData"></param>
        [Description("输出超限点近5周期的数据")]
        protected void FillOverFlowPointsTable(EPPlusHelper excel, int sheetIndex, DataTable filtDt, List<ReportPointNameReplace> reportPointNameReplaces, ref int currentRow, DataTable adjacentCycData)
        {
            // A null or empty table writes nothing and leaves currentRow where it was.
            if (filtDt == null || filtDt.Rows.Count == 0)
            {
                return;
            }

            if (filtDt.Rows.Count < 1)
            {
                return;
            }

            // Section title spans columns 0 to 14, the full width of the per-point table.
            excel.MergedRegion(currentRow, currentRow, 0, 14, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 0, 14, sheetIndex, 0);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("Filt_point"), sheetIndex);
            currentRow++;

            for (int i = 0; i < filtDt.Rows.Count; i++)
            {
                // Reports progress once per flagged row, before knowing whether that point has
                // history to write.
                risProcessChange(i, filtDt.Rows.Count, FormatHelper.GetWord("Filtering_table"));
                var adjacentCycPointsData = GetPointAdjacentCycData(filtDt.Rows[i], adjacentCycData);
                // Points with no matching rows in the history table are skipped, so they get no
                // header and use no rows.
                if (adjacentCycPointsData.Count == 0)
                {
                    continue;
                }

                // Each point gets its own header row followed by its data rows. For example,
                // starting at row 10 with three rows at station A and two at station B: header at
                // row 10, data at rows 11 to 15, column 0 merged over 11 to 15, column 1 merged
                // over 11 to 13 for A and 14 to 15 for B, and the next point starts at row 17.
                SetFiltTableHeader(excel, sheetIndex, ref currentRow);
                // The name comes from the first history row, which matches the flagged row's
                // PointId.
                var pn = adjacentCycPointsData[0]["POINT_NAME"].ToString();
                excel.SetCellValue(currentRow, 0, GetPointName(pn, reportPointNameReplaces), sheetIndex);
                excel.MergedRegion(currentRow, currentRow + adjacentCycPointsData.Count - 1, 0, 0, sheetIndex);
                excel.SetRangeCellStyle(currentRow, currentRow + adjacentCycPointsData.Count - 1, 0, 0, sheetIndex);

                // Rows are grouped by station name so each station's name cell can be merged
                // across its own rows; groups come out in the order their station first appears in
                // the history.
                var stationGp = adjacentCycPointsData.GroupBy(t => t["StationName"].ToString());
                foreach (var gp in stationGp)
                {
                    var stationPointCount = gp.Count();
                    excel.MergedRegion(currentRow, currentRow + stationPointCount - 1, 1, 1, sheetIndex);
                    excel.SetRangeCellStyle(currentRow, currentRow + stationPointCount - 1, 1, 1, sheetIndex);
                    excel.SetCellValue(currentRow, 1, gp.Key, sheetIndex);
                    // Within one station, rows are written in ascending cycle order, comparing the
                    // raw CYC values.
                    foreach (var pointData in gp.OrderBy(t => t["CYC"]))
                    {
                        excel.SetCellValue(currentRow, 2, pointData["CYC"], sheetIndex);
                        excel.SetCellValue(currentRow, 3, Convert.ToDouble(pointData["This_dN"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 4, Convert.ToDouble(pointData["This_dE"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 5, Convert.ToDouble(pointData["This_dZ"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 6, Convert.ToDouble(pointData["This_dAvgHar"]), sheetIndex,
                            "0.00");
                        excel.SetCellValue(currentRow, 7, Convert.ToDouble(pointData["This_dAvgVar"]), sheetIndex,
                            "0.00");
                        excel.SetCellValue(currentRow, 8, Convert.ToDouble(pointData["This_dAvgSd"]), sheetIndex,
                            "0.00");
                        excel.SetCellValue(currentRow, 9, Convert.ToDouble(pointData["Ac_dN"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 10, Convert.ToDouble(pointData["Ac_dE"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 11, Convert.ToDouble(pointData["Ac_dZ"]), sheetIndex, "0.00");
                        excel.SetCellValue(currentRow, 12, Convert.ToDouble(pointData["Ac_dAvgHar"]), sheetIndex,
                            "0.00");
                        excel.SetCellValue(currentRow, 13, Convert.ToDouble(pointData["Ac_dAvgVar"]), sheetIndex,
                            "0.00");
                        excel.SetCellValue(currentRow, 14, Convert.ToDouble(pointData["Ac_dAvgSd"]), sheetIndex,
                            "0.00");
                        currentRow++;
                    }
                }

                // Blank row separating this point's block from the next point's header.
                currentRow++;
            }
        }
        /// <summary>
        /// 查找该点最近5个周期的数据
        /// </summary>
        /// <param name="point"></param>
        /// <param name="adjacentCycData"></param>
        /// <returns></returns>
        [Description("查找该点最近5个周期的数据")]
        List<DataRow> GetPointAdjacentCycData(DataRow point,DataTable adjacentCycData)
        {
            // Collects every history row with the same PointId whose cycle lies between the
            // point's cycle minus five and its cycle, both ends included; for CYC 12 that is
            // cycles 7 to 12. The capacity of 10 is only an initial size.
            List<DataRow> list = new List<DataRow>(10);
            int curCyc = Convert.ToInt32(point["CYC"]);
            long pId = Convert.ToInt64(point["PointId"]);
            int minCyc = curCyc - 5;
            for (int i = 0; i < adjacentCycData.Rows.Count; i++)
            {
                var row = adjacentCycData.Rows[i];
                int pCyc = Convert.ToInt32(row["CYC"]);
                long pointId = Convert.ToInt64(row["PointId"]);
                // PointId and CYC are converted on every row, so a null or non-numeric value in
                // either column throws instead of being skipped.
                if (pId!= pointId || pCyc < minCyc || pCyc > curCyc)
                {
                    continue;
                }

                list.Add(row);
            }

            return list;
        }

        /// <summary>
        /// Writes the 15 column titles in the same order as the value columns filled by
        /// FillOverFlowPointsTable, then moves the cursor to the first data row.
        /// </summary>
        private static void SetFiltTableHeader(EPPlusHelper excel, int sheetIndex, ref int currentRow)
        {
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(currentRow, 2, FormatHelper.GetWord("Peroid"), sheetIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("This_time_dN_mm"), sheetIndex);
            excel.SetCellValue(currentRow, 4, FormatHelper.GetWord("Current_dn_mm"), sheetIndex);
            excel.SetCellValue(currentRow, 5, FormatHelper.GetWord("ThisDZMm"), sheetIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("This_time_Har_Sec"), sheetIndex);
            excel.SetCellValue(currentRow, 7, FormatHelper.GetWord("ThisVarSec"), sheetIndex);
            excel.SetCellValue(currentRow, 8, FormatHelper.GetWord("ThisSDMm"), sheetIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("DNCumulativeMn"), sheetIndex);
            excel.SetCellValue(currentRow, 10, FormatHelper.GetWord("CumulativedEMm"), sheetIndex);
            excel.SetCellValue(currentRow, 11, FormatHelper.GetWord("DZCumulativeMn"), sheetIndex);
            excel.SetCellValue(currentRow, 12, FormatHelper.GetWord("CumulativeHarSec"), sheetIndex);
            excel.SetCellValue(currentRow, 13, FormatHelper.GetWord("CumulativeVarSec"), sheetIndex);
            excel.SetCellValue(currentRow, 14, FormatHelper.GetWord("CumulativeSdmm"), sheetIndex);
            currentRow++;
        }

        /// <summary>
        /// 获取替换后的点名
        /// </summary>
        /// <param name="pn"></param>
        /// <param name="pnReplaces"></param>
        /// <returns></returns>
        [Description("获取替换后的点名")]
        protected string GetPointName(string pn, List<ReportPointNameReplace> pnReplaces)
        {
            // Replacement applies only when both flags inherited from the base class are true;
            // otherwise the name is returned unchanged.
            if (!IsEnableUsePointNameReplace || !IsUsePointNameReplace)
            {
                return pn;
            }

            // Matching is an exact, case-sensitive comparison on the source name, and the first
            // match wins when several entries share a source name.
            var find = pnReplaces.FirstOrDefault(t => t.SourcePointName == pn);
            if (find == null)
            {
                return pn;
            }

            return find.TargetPointName;
        }

        /// <summary>
        /// Scans every row's CYC and keeps the smallest; an empty table returns int.MaxValue, so
        /// callers should check for rows first.
        /// </summary>
        protected int GetMinCyc(DataTable dt)
        {
            int minCyc = int.MaxValue;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int cyc = Convert.ToInt32(dt.Rows[i]["CYC"]);
                if (cyc < minCyc)
                {
                    minCyc = cyc;
                }
            }

            return minCyc;
        }
        
        /// <summary>
        /// Finds the earliest and latest parseable Time values in the table; rows whose Time does
        /// not parse are ignored. With no parseable rows, lastCycTime stays DateTime.MaxValue and
        /// thisCycTime stays DateTime.MinValue.
        /// </summary>
        protected void GetLastAndThisCycTime(DataTable dt, out DateTime lastCycTime, out DateTime thisCycTime)
        {
            lastCycTime = DateTime.MaxValue;
            thisCycTime = DateTime.MinValue;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DateTime cycTime;
                if (DateTime.TryParse(dt.Rows[i]["Time"].ToString(), out cycTime))
                {
                    if (cycTime < lastCycTime)
                    {
                        lastCycTime = cycTime;
                    }

                    if (cycTime > thisCycTime)
                    {
                        thisCycTime = cycTime;
                    }
                }
            }

            // The earliest time is copied into a local because C# does not allow an out parameter
            // to be captured by a lambda.
            DateTime lst = lastCycTime;
            // lastCycTime is passed as the out argument, so its final value is whatever cycBLL.Max
            // assigns, using Time values earlier than the earliest time found in the table.
            cycBLL.Max(P=>P.Time, t=>t.Time<lst, out lastCycTime);
        }
    }
}

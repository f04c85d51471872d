/*
 * Builds a calculation-accuracy self-check workbook for the selected task. It reads epoch records
 * in batches, finds the points with any abnormal epoch, and writes one sheet per station-and-point
 * pair holding every read epoch of that point, with abnormal rows in red and two line charts below
 * the table. outPut drives the sequence: the batches fill errorPointCycs and a combined list, then
 * FillTable creates sheets through FillHeader and writes rows through FillRow. DrawChart then
 * reads each sheet's row counter in pointSheetRows to size the table and place the charts. Both
 * dictionaries are instance state cleared at the start of each run, so overlapping runs on one
 * instance would share them.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model.MathMethod.Adjust;
using System.Threading.Tasks;
using System.Drawing;

namespace TMOS_BLL.ExcelReport
{
    public class CalAccCheckExcel :  ExcelReportHandler
    {
        /// <summary>
        /// 出现异常的点与周期
        /// </summary>
        private Dictionary<long, List<int>> errorPointCycs = new Dictionary<long, List<int>>();
        /// <summary>
        /// 点与sheet的关系
        /// </summary>
        private Dictionary<string, KeyValuePair<int,int>> pointSheetRows = new Dictionary<string, KeyValuePair<int,int>>();
        /// <summary>
        /// Marks the report as needing an epoch range and user data; outPut reads UserData as an
        /// optional float threshold.
        /// </summary>
        public CalAccCheckExcel():base()
        {
            Name = FormatHelper.GetWord("Calculation_accuracy_check");
            NeedSelectCyc = true;
            NeedUserData = true;
            UserDataTips = "用户数据：[阈值]，单位:mm，如果是自动计算阈值，就不填";
        }
        /// <summary>
        /// Runs the synchronous export on the thread pool so callers can await it.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task<CommonExecuteResult<List<string>>>.Run(() => {
                return outPut();
            });
        }
        /// <summary>
        /// 计算精度自检表
        /// </summary>
        public CommonExecuteResult<List<string>> outPut()
        {
            //step1 构造路径
            var fileName = GetFileFullName(FileDir, FormatHelper.GetWord("Task_Calculation_accuracy_check_format", SelectTask.TaskName));
            //step2 检查周期完整性
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            // Equal start and end epochs pass this check and export a single epoch.
            if ((SelectEndCyc - SelectStartCyc) < 0)
            {
                result.SetInnerExecption( FormatHelper.GetWord("The_query_cycle_is_incorrect"));
                return result;
            }
            errorPointCycs.Clear();
            pointSheetRows.Clear();
            // If UserData does not parse as a float, autoCorrectVal stays null and
            // IsCalAccAbornomal receives null, the case the user tip describes as an automatic
            // threshold.
            float? autoCorrectVal = null;
            float correct = 0;
            if (float.TryParse(UserData, out correct))
            {
                autoCorrectVal = correct;
            }
            //step3 数据输出
            using (AlveTix.Excel.EPPlusHelper excel = new AlveTix.Excel.EPPlusHelper())
            {
                CommonExecuteResult excelInitResult = excel.Initial();
                if (!excelInitResult.IsSuccess)
                {
                    result.InnerException = (excelInitResult.InnerException);
                    return result;
                }
                // Batch span, capped at 50. Example: epochs 1..120 give takeNum 50 and the batches
                // 1–51, 52–102 and 103–120.
                int takeNum = SelectEndCyc - SelectStartCyc;
                if (takeNum > 50)
                {
                    takeNum = 50;
                }
                long taskId = SelectTask.ID;
                var allCycs = new List<Cyc>();
                // Stepping by takeNum + 1 makes the inclusive batches contiguous with no overlap.
                // When start equals end, takeNum is 0 and exactly one batch runs.
                for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc += takeNum + 1)
                {
                    int endCyc = cyc + takeNum;
                    if (endCyc > SelectEndCyc)
                    {
                        endCyc = SelectEndCyc;
                    }
                    // If a query fails, the remaining batches are skipped, but whatever was read
                    // so far is still written, charted and saved.
                    if (!cycBLL.List(t => t.TaskId == taskId && t.CYC >= cyc && t.CYC <= endCyc, out List<Cyc> cycs))
                    {
                        break;
                    }
                    // Abnormal epochs of every batch are recorded before FillTable, which runs once
                    // after the last batch, so a point first found abnormal in a later batch still
                    // gets its epochs from the earlier batches.
                    foreach (var item in cycs)
                    {
                        bool isOverFlow = item.IsCalAccAbornomal(autoCorrectVal);
                        if (!isOverFlow)
                        {
                            continue;
                        }
                        if (!errorPointCycs.ContainsKey(item.PointId))
                        {
                            // Initial capacity is the full selected span, which is non-negative
                            // after the range check.
                            errorPointCycs.Add(item.PointId, new List<int>(SelectEndCyc - SelectStartCyc));
                        }
                        errorPointCycs[item.PointId].Add(item.CYC);
                    }
                    allCycs.AddRange(cycs);
                    // Progress is reported as the offset of the batch start within the whole span.
                    risProcessChange(SelectEndCyc - SelectStartCyc, cyc - SelectStartCyc, FormatHelper.GetWord("ExportIng"));

                }
                // FillTable must run before DrawChart, because DrawChart only walks the sheets
                // that FillTable recorded in pointSheetRows.
                FillTable(allCycs, excel);
                DrawChart(excel);
                //保存文档
                var saveResult = excel.Save(fileName);
                //重置进度条
                risProcessChange(1, 1, string.Empty);
                if (!saveResult.IsSuccess)
                {
                    result.InnerException = (saveResult.InnerException);
                    return result;
                }
                result.IsSuccess = true;
                result.Content.Add(fileName);
            }
            return result;
        }
        private void DrawChart(AlveTix.Excel.EPPlusHelper excel)
        {
            //制作图形
            foreach (var item in pointSheetRows)
            {
                // Bounds follow the same row, row, column, column, sheet order used by
                // SetRangeCellFontColor. Data rows run from 2 to the last written row, Value - 1,
                // over columns 0–20.
                excel.AutoFitCellSize(2, item.Value.Value - 1, 0, 20, item.Value.Key);
                excel.AutoFitCellSize( 1, item.Value.Value - 1, 5, 10,item.Value.Key);
                excel.SetRangeCellStyle( 1, item.Value.Value - 1, 0, 20, item.Value.Key, 0);
                // The first chart sits two rows below the table across 11 rows and plots columns
                // 11–13, the cumulative horizontal-angle, zenith-angle and slant-distance changes.
                // Example: with 10 data rows (rows 2–11), Value is 12 and the chart covers rows
                // 14–24.
                excel.CreateLineMarkerChartByMultiColumn(item.Value.Key, new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 15, FirstRow = item.Value.Value + 2, LastRow = item.Value.Value + 2 + 10 }, new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 20, FirstRow = 1, LastRow = item.Value.Value - 1},new int[] { 11, 12, 13 }, FormatHelper.GetWord("RawDataCumulativeVarValue"), FormatHelper.GetWord("Peroid"), "mm/″");
                // The second chart is 15 rows further down and plots columns 14–16, the cumulative
                // dN, dE and dZ. With Value 12 it covers rows 29–39, leaving a four-row gap below
                // the first chart.
                excel.CreateLineMarkerChartByMultiColumn(item.Value.Key, new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 15, FirstRow = item.Value.Value + 2+15, LastRow = item.Value.Value + 2 + 10+15 }, new AlveTix.Excel.ExcelRange() { FirstColumn = 0, LastColumn = 15, FirstRow = 1, LastRow = item.Value.Value - 1}, new int[] { 14, 15, 16 }, FormatHelper.GetWord("CumulativeVariation"), FormatHelper.GetWord("Peroid"), "mm");
            }
        }

        private void FillTable(List<Cyc> cycs, AlveTix.Excel.EPPlusHelper excel)
        {

            // Grouping by station and then ordering by epoch writes each sheet's rows in ascending
            // epoch order.
            var group = cycs.GroupBy(t => t.StationName);
            foreach (var subgroup in group)
            {
                // Epochs are ordered ascending within each station, so every point sheet receives
                // its rows in ascending epoch order.
                var cyGroup = subgroup.GroupBy(t => t.CYC).OrderBy(t => t.Key);
                foreach (var item in cyGroup)
                {
                    foreach (var cyc in item)
                    {
                        // Points with no abnormal epoch get no sheet. A point that has any
                        // abnormal epoch has all of its read epochs written, with only the
                        // abnormal ones highlighted.
                        if (!errorPointCycs.ContainsKey(cyc.PointId))
                        {
                            continue;
                        }
                        string header = subgroup.Key + "_" + cyc.POINT_NAME;
                        if (!pointSheetRows.ContainsKey(header))
                        {
                            // pointSheetRows.Count is read before the Add, so the header, alias
                            // and stored index all use the same new sheet index.
                            FillHeader(excel, pointSheetRows.Count, header);
                            excel.SetSheetAlias( cyc.POINT_NAME, pointSheetRows.Count);
                            pointSheetRows.Add(header, new KeyValuePair<int, int>( pointSheetRows.Count, 2));
                        }
                        // The flag is true only for epochs recorded as abnormal for this point id,
                        // and FillRow uses it to colour the row.
                        FillRow(excel, cyc, pointSheetRows[header].Key, pointSheetRows[header].Value, errorPointCycs[cyc.PointId].Contains( cyc.CYC)); 
                        // KeyValuePair is immutable, so advancing the row counter means storing a
                        // new pair.
                        pointSheetRows[header] = new KeyValuePair<int, int>(pointSheetRows[header].Key, pointSheetRows[header].Value + 1);
                    }
                    
                }
               
            }
        }

        /// <summary>
        /// Writes 21 column titles on row 1 in the exact column order FillRow uses, then puts the
        /// station_point title above them.
        /// </summary>
        private void FillHeader(AlveTix.Excel.EPPlusHelper excel, int sheetIndex, string header)
        {
            int c = 0;
            int r = 1;
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Peroid"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Har_avg_dms"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Mean_zeroing_angle_dms"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("ZenithAngleAvgValue"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("AvageSlopeDistanceM"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("The_horizontal_angle_change_this_time"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("The_change_in_zenith_angle_this_time_sec"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("The_change_in_slant_distance_this_time_mm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("This_change_amount_dN_mm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("CurrentDEVarMm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("DZThisTimeMm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Cumulative_horizontal_angle_change_sec"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Cumulative_zenith_angle_change"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Cumulative_change_in_slant_distance_mm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Cumulative_change_dN_mm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("DECumulativeMm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Cumulative_change_dZ_mm"), sheetIndex);
            excel.SetCellValue(r, c++, FormatHelper.GetWord("Time"), sheetIndex);
            excel.SetCellValue(r, c++, "N", sheetIndex);
            excel.SetCellValue(r, c++, "E", sheetIndex);
            excel.SetCellValue(r, c++, "Z", sheetIndex);
            // c has advanced to 21, so the title row merges columns 0–20 to span the whole table.
            excel.MergedRegion( r - 1, r - 1, 0, c - 1, sheetIndex);
            excel.SetCellValue(r-1, 0, header,sheetIndex);
        }

        /// <summary>
        /// Writes one epoch on rowIndex in columns 0–20 in header order. Per-epoch and cumulative
        /// changes use two decimals, and slope distance and N/E/Z use four.
        /// </summary>
        private void FillRow(AlveTix.Excel.EPPlusHelper excel, Cyc cyc, int sheetIndex, int rowIndex, bool isOverFlow)
        {
            int c = 0;
            excel.SetCellValue(rowIndex, c++, cyc.CYC.ToString(), sheetIndex);
            excel.SetCellValue(rowIndex, c++, cyc.AvgHar, sheetIndex);
            excel.SetCellValue(rowIndex, c++, cyc.dAvgZeroAng.DegreeAngToStringAng(), sheetIndex);
            excel.SetCellValue(rowIndex, c++, cyc.AvgVar, sheetIndex);
            excel.SetCellValue(rowIndex, c++, cyc.dAvgSD, sheetIndex,"0.0000");
            excel.SetCellValue(rowIndex, c++, cyc.This_dAvgHar, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.This_dAvgVar, sheetIndex,"0.00");
            excel.SetCellValue(rowIndex, c++, cyc.This_dAvgSd, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.This_dN, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.This_dE, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.This_dZ, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dAvgHar, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dAvgVar, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dAvgSd, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dN, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dE, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Ac_dZ, sheetIndex, "0.00");
            excel.SetCellValue(rowIndex, c++, cyc.Time.ToString("yyyy/MM/dd HH:mm"), sheetIndex);
            excel.SetCellValue(rowIndex, c++, cyc.N, sheetIndex, "0.0000");
            excel.SetCellValue(rowIndex, c++, cyc.E, sheetIndex, "0.0000");
            excel.SetCellValue(rowIndex, c++, cyc.Z, sheetIndex, "0.0000");
            // Abnormal epochs are marked by turning the font of all 21 written cells red.
            if (isOverFlow)
            {
                excel.SetRangeCellFontColor(rowIndex, rowIndex, 0, c - 1, sheetIndex, Color.Red);
            }
        }
    }
}

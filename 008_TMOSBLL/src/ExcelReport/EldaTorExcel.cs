/*
 * Builds one Excel workbook of survey monitoring results, with one worksheet for each measurement
 * cycle in the selected range. OutPut starts a background getDt for every cycle. Each getDt reads
 * that cycle's rows in team order, the previous cycle's rows and the baseline coordinates. OutPut
 * then awaits the results in cycle order and writes a header block and data rows for each usable
 * cycle onto consecutive sheet indexes. fillRows writes coordinates and changes, uses setCellValue
 * to colour large changes, tracks the largest planar movements and ends with a description footer.
 * The file is saved once, after all cycles are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using AlveTix.Excel;
using System.Net.Http.Headers;
using MathNet.Numerics.LinearAlgebra;
using QuariLor;
using System.Drawing;
using System.Data;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// Groups a point's id, name and current cycle record with its previous-cycle N/E/Z, state,
    /// control-point flag and alarm values.
    /// </summary>
    class CycEx
    {
        public long PointId { get; set; }
        public string PointName { get; set; }
        public Cyc ThisCyc { get; set; }
        public double? LastN { get; set; }
        public double? LastE { get; set; }
        public double? LastZ { get; set; }
        public State State { get; set; }
        public int IsControlPoint { get; set; }

        public PointAlarmValue AlarmValue { get; set; }


    }
    /// <summary>
    /// 测量报告
    /// </summary>
    public class EldaTorExcel : ExcelReportHandler, IAutoOutExcel
    {
        /// <summary>
        /// Sets the selection options: a point team is required, while a variable model and
        /// individual points are not. The file name pattern comes from a localized format word.
        /// </summary>
        public EldaTorExcel() : base()
        {
            Name = "示例客户";
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            FileNameFormat = QuariLor.FormatHelper.GetWord("TaskPeroidRangeFormat");
        }

        /// <summary>
        /// Runs the per-cycle queries concurrently but writes sheets one at a time. A cycle that
        /// fails or has no usable first row is dropped without using up a sheet index.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            long taskId = SelectTask.ID;
            //获取替换表的数据
            ReportPointNameReplaceBLL pointNameReplaceBll = new ReportPointNameReplaceBLL(SelectProject.DBName);
            // The replacement list is loaded once and passed to every cycle's query.
            pointNameReplaceBll.List(t => t.TaskId == taskId, out var pnReplaces);

            //按测次创建异步操作
            var tasks = new List<Task<CommonExecuteResult<(DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> firstDt)>>>(Math.Max(1, SelectEndCyc - SelectStartCyc));
            // The range is inclusive, so start 3 and end 5 starts three queries, for cycles 3, 4
            // and 5.
            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                // Copies the loop variable so each lambda captures its own cycle number rather
                // than the final value of i.
                int cyc = i;
                tasks.Add(Task.Run(() => getDt(cyc, pnReplaces)));
            }

            //写入excel
            int sheetIndex = 0;
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                excel.Initial();
                // Awaiting in list order keeps the sheets in cycle order, whatever order the
                // queries finish in.
                foreach (var task in tasks)
                {
                    var res = await task;
                    if (!res.IsSuccess)
                    {
                        continue;
                    }
                    //获取数据
                    var (thisDt, lastDt, firstDt) = res.Content;
                    if (thisDt.Rows.Count == 0)
                    {
                        continue;
                    }
                    // The sheet title uses the cycle number and the observation time taken from
                    // the first data row, so a cycle whose first row cannot be parsed is skipped.
                    if (!int.TryParse(thisDt.Rows[0]["CYC"].ToString(), out int cyc))
                    {
                        continue;
                    }
                    if (!DateTime.TryParse(thisDt.Rows[0]["Time"].ToString(), out DateTime time))
                    {
                        continue;
                    }

                    //表头
                    int currentRow = 0;
                    //Excel文档名称栏(第0行数据文本标题)
                    setHeader(excel, QuariLor.FormatHelper.GetWord("Total_Station_Automatic_Monitoring_Report_Format", cyc), time, sheetIndex, ref currentRow);
                    //填入结果
                    fillRows(excel, sheetIndex, thisDt, lastDt, firstDt, ref currentRow);

                    // Increments only after a sheet has been fully written, so the sheet indexes
                    // stay contiguous even when cycles are skipped.
                    sheetIndex++;
                }

                // Fills FileNameFormat with the task name, the start cycle and the end cycle.
                string fileName = GetFileFullName(FileDir, string.Format(FileNameFormat, SelectTask.TaskName, SelectStartCyc, SelectEndCyc));
                excel.Save(fileName);
                // Returns the single saved path. The file is saved and returned even if every
                // cycle was skipped.
                return new CommonExecuteResult<List<string>>(new List<string>() { fileName });
            }
        }

        /// <summary>
        /// 设置excel表头
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="title"></param>
        /// <param name="dateTime"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="currentRow"></param>
        private void setHeader(EPPlusHelper excel, string title, DateTime dateTime, int sheetIndex, ref int currentRow)
        {

            // The title row is merged across columns 0–17 (A–R). The title text is written to cell
            // (0,0) whatever currentRow is, so callers must start with currentRow at 0.
            excel.MergedRegion(currentRow, currentRow, 0, 17, sheetIndex);
            excel.SetFontSize(sheetIndex, 0, 0, 18);
            excel.SetCellValue(0, 0, title, sheetIndex);//Excel文档标题
            excel.CleanCellStyle(currentRow, currentRow, 0, 17, sheetIndex);

            // Row 1 holds the project name and weather labels. The merged areas at columns 1–6 and
            // 8–10 are left empty as value fields.
            currentRow++;
            excel.SetCellValue(currentRow, 0, QuariLor.FormatHelper.GetWord("ProjectName"), sheetIndex);//"项目名称"
            excel.CleanCellStyle(currentRow, currentRow, 0, 0, sheetIndex);

            excel.MergedRegion(currentRow, currentRow, 1, 6, sheetIndex);
            excel.SetCellValue(currentRow, 7, QuariLor.FormatHelper.GetWord("Weather"), sheetIndex);//"天气"
            excel.CleanCellStyle(currentRow, currentRow, 7, 7, sheetIndex);
            excel.MergedRegion(currentRow, currentRow, 8, 10, sheetIndex);

            // Row 2 holds the inspector label, a second label with its merged value area, and the
            // observation date, formatted with a localized date pattern.
            currentRow++;
            excel.SetCellValue(currentRow, 0, QuariLor.FormatHelper.GetWord("Inspector"), sheetIndex);//"检测人员"
            excel.CleanCellStyle(currentRow, currentRow, 0, 0, sheetIndex);
            excel.MergedRegion(currentRow, currentRow, 1, 2, sheetIndex);
            excel.SetCellValue(currentRow, 3, QuariLor.FormatHelper.GetWord("Cn590D67E58005"), sheetIndex);
            excel.CleanCellStyle(currentRow, currentRow, 3, 3, sheetIndex);
            excel.MergedRegion(currentRow, currentRow, 4, 6, sheetIndex);
            excel.SetCellValue(currentRow, 7, QuariLor.FormatHelper.GetWord("ObservationDate"), sheetIndex);//"观测日期"
            excel.CleanCellStyle(currentRow, currentRow, 7, 7, sheetIndex);
            excel.MergedRegion(currentRow, currentRow, 8, 10, sheetIndex);
            excel.SetCellValue(currentRow, 8, dateTime.ToString(QuariLor.FormatHelper.GetWord("DateTimeToStringFormat")), sheetIndex);//"年 月 日"
            excel.CleanCellStyle(currentRow, currentRow, 8, 8, sheetIndex);

            // Rows 3 and 4 form a two-level column header: group titles are merged across their
            // columns in row 3, and the axis sub-labels go in row 4. Point name and remark are
            // merged down both rows.
            currentRow++;
            excel.MergedRegion(currentRow, currentRow + 1, 0, 0, sheetIndex);//合并第3,4行第A列 
            excel.SetCellValue(currentRow, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);//"点名"
            excel.SetRangeCellStyle(currentRow, currentRow + 1, 0, 0, sheetIndex, 0);

            excel.MergedRegion(currentRow, currentRow, 1, 3, sheetIndex);//合并第3行第B列到D列
            excel.SetCellValue(currentRow, 1, QuariLor.FormatHelper.GetWord("HD_observation_value_m"), sheetIndex);//"本次观测值(m)"
            excel.SetRangeCellStyle(currentRow, currentRow, 1, 3, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 1, "X(m)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 2, "Y(m)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 3, "Z(m)", sheetIndex);

            excel.MergedRegion(currentRow, currentRow, 4, 6, sheetIndex);//合并第3行第E列到G列
            excel.SetCellValue(currentRow, 4, QuariLor.FormatHelper.GetWord("Changes_in_this_period_Mn"), sheetIndex);//"本期变化量(mm)"
            excel.SetRangeCellStyle(currentRow, currentRow, 4, 6, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 4, "△X(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 5, "△Y(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 6, "△Z(mm)", sheetIndex);

            excel.MergedRegion(currentRow, currentRow, 7, 10, sheetIndex);//合并第3行第H列到第K列
            excel.SetCellValue(currentRow, 7, QuariLor.FormatHelper.GetWord("Cumulative_change_amount_mm"), sheetIndex);//"累计变化量(mm)"
            excel.SetRangeCellStyle(currentRow, currentRow, 7, 10, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 7, "∑△X(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 8, "∑△Y(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 9, "∑△Z(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 10, QuariLor.FormatHelper.GetWord("PlaneDisplacementMm"), sheetIndex);//"平面位移(mm)"

            excel.MergedRegion(currentRow, currentRow, 11, 13, sheetIndex);//合并第3行第L列到第N列
            excel.SetCellValue(currentRow, 11, QuariLor.FormatHelper.GetWord("Previous_observation_values"), sheetIndex);//"前次观测值(m)"
            excel.SetRangeCellStyle(currentRow, currentRow, 11, 13, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 11, "X(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 12, "Y(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 13, "Z(mm)", sheetIndex);

            excel.MergedRegion(currentRow, currentRow, 14, 16, sheetIndex);//合并第3行第O列到第Q列
            excel.SetCellValue(currentRow, 14, QuariLor.FormatHelper.GetWord("InitialValue"), sheetIndex);//"初始值(m)"
            excel.SetRangeCellStyle(currentRow, currentRow, 14, 16, sheetIndex, 0);
            excel.SetCellValue(currentRow + 1, 14, "X(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 15, "Y(mm)", sheetIndex);
            excel.SetCellValue(currentRow + 1, 16, "Z(mm)", sheetIndex);

            excel.MergedRegion(currentRow, currentRow + 1, 17, 17, sheetIndex);//合并第3，4行第R列
            excel.SetCellValue(currentRow, 17, QuariLor.FormatHelper.GetWord("RemarkHeader"), sheetIndex);//"备注"
            excel.SetRangeCellStyle(currentRow, currentRow + 1, 17, 17, sheetIndex, 0);
            // Leaves currentRow at 5, the first data row.
            currentRow += 2;
        }

        /// <summary>
        /// 填写内容
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="thisDt"></param>
        /// <param name="lastDt"></param>
        /// <param name="baseDt"></param>
        private void fillRows(EPPlusHelper excel, int sheetIndex, DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> baseDt, ref int currentRow)
        {
            // Number formats come from the project's coordinate and variation precision settings.
            string coordinatePre = GetExcelFormat(SelectProject.NCoordinatePre);
            string variationPre = GetExcelFormat(SelectProject.NVariationPre);
            // The trackers start with the localized empty word and zeros. If no point has a
            // positive planar displacement, the footer reports that placeholder with zero values.
            string maxPointThisName = QuariLor.FormatHelper.GetWord("Empty");
            double thisDn = 0;
            double thisDe = 0;
            double thisDz = 0;
            double thisDp = 0;
            string maxPointAcName = QuariLor.FormatHelper.GetWord("Empty");
            double acDp = 0;
            double acDn = 0;
            double acDe = 0;
            double acDz = 0;

            //所有上一次的数据
            var lastDataRows = lastDt.AsEnumerable();
            for (int i = 0; i < thisDt.Rows.Count; i++)
            {
                var row = thisDt.Rows[i];
                string pointName = row["POINT_NAME"].ToString();
                // A row whose PointId is not an integer is skipped entirely: no cells are written
                // and it does not count towards the maxima.
                if (!int.TryParse(row["PointId"].ToString(), out int pointId))
                {
                    continue;
                }

                // A failed parse leaves 0, so a null or DBNull cell, whose ToString gives an empty
                // string, is written as 0.
                double.TryParse(row["N"].ToString(), out double nResult);
                double.TryParse(row["E"].ToString(), out double eResult);
                double.TryParse(row["Z"].ToString(), out double zResult);

                double.TryParse(row["This_dN"].ToString(), out double thisdN);
                double.TryParse(row["This_dE"].ToString(), out double thisdE);
                double.TryParse(row["This_dZ"].ToString(), out double thisdZ);

                #region 比较最大本次数据
                // Planar displacement is sqrt(dN² + dE²); for example, dN 3 and dE 4 give 5. The
                // strict > keeps the first point when two points tie.
                double moveLenth = Math.Sqrt(thisdN * thisdN + thisdE * thisdE);
                if (moveLenth > thisDp)
                {
                    maxPointThisName = pointName;
                    thisDn = thisdN;
                    thisDe = thisdE;
                    thisDz = thisdZ;
                    thisDp = moveLenth;
                }
                #endregion

                #region 比较最大累积数据
                double.TryParse(row["Ac_dN"].ToString(), out double acdN);
                double.TryParse(row["Ac_dE"].ToString(), out double acdE);
                double.TryParse(row["Ac_dZ"].ToString(), out double acdZ);

                double moveLenthAc = Math.Sqrt(acdN * acdN + acdE * acdE);
                if (moveLenthAc > acDp)
                {
                    maxPointAcName = pointName;
                    acDn = acdN;
                    acDe = acdE;
                    acDz = acdZ;
                    acDp = moveLenthAc;
                }
                #endregion

                //向Excel中写入内容
                excel.SetRangeCellBackgroundColor(currentRow, currentRow, 4, 6, sheetIndex, Color.FromArgb(255, 255, 204));
                excel.SetRangeCellBackgroundColor(currentRow, currentRow, 7, 9, sheetIndex, Color.FromArgb(204, 255, 204));
                //点名
                excel.SetCellValue(currentRow, 0, pointName, sheetIndex);
                //本次
                excel.SetCellValue(currentRow, 1, nResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 2, eResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 3, zResult, sheetIndex, coordinatePre);
                //本次变化量
                setCellValue(excel, currentRow, 4, thisdN, sheetIndex, variationPre);
                setCellValue(excel, currentRow, 5, thisdE, sheetIndex, variationPre);
                setCellValue(excel, currentRow, 6, thisdZ, sheetIndex, variationPre);
                //总变化量
                setCellValue(excel, currentRow, 7, acdN, sheetIndex, variationPre);
                setCellValue(excel, currentRow, 8, acdE, sheetIndex, variationPre);
                setCellValue(excel, currentRow, 9, acdZ, sheetIndex, variationPre);
                // Column 10 holds the cumulative planar displacement, written directly without
                // alert colouring.
                excel.SetCellValue(currentRow, 10, moveLenthAc, sheetIndex, variationPre);

                //前次观测值
                var lastData = lastDataRows.FirstOrDefault(it => it["PointId"].ToString() == row["PointId"].ToString());
                double.TryParse(lastData?["N"].ToString(), out double lastNResult);
                double.TryParse(lastData?["E"].ToString(), out double lastEResult);
                double.TryParse(lastData?["Z"].ToString(), out double lastZResult);
                excel.SetCellValue(currentRow, 11, lastNResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 12, lastEResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 13, lastZResult, sheetIndex, coordinatePre);

                //初始值
                var firstData = baseDt.FirstOrDefault(t => t.PointId == pointId);

                double firstNResult = 0, firstEResult = 0, firstZResult = 0;
                if (firstData != null)
                {
                    firstNResult = firstData.N;
                    firstEResult = firstData.E;
                    firstZResult = firstData.Z;
                }
                excel.SetCellValue(currentRow, 14, firstNResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 15, firstEResult, sheetIndex, coordinatePre);
                excel.SetCellValue(currentRow, 16, firstZResult, sheetIndex, coordinatePre);

                excel.SetCellValue(currentRow, 17, QuariLor.FormatHelper.GetWord("Empty"), sheetIndex);

                currentRow++;
            }

            // Auto-fits from row 2 through the row after the last data row.
            excel.AutoFitCellSize(2, currentRow, 0, 17, sheetIndex);
            // The footer spans three rows: the description label is merged down column 0, and the
            // two summary lines, joined by CRLF, share a merged block over rows currentRow and
            // currentRow+1.
            excel.MergedRegion(currentRow, currentRow + 2, 0, 0, sheetIndex);
            excel.SetCellValue(currentRow, 0, QuariLor.FormatHelper.GetWord("Description"), sheetIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 1, 17, sheetIndex);
            excel.SetCellValue(currentRow, 1,
                string.Join("\r\n",
                QuariLor.FormatHelper.GetWord("The_point_of_maximum_displacement_this_time_format", maxPointThisName, thisDp, thisDn, thisDe, thisDz),
                QuariLor.FormatHelper.GetWord("MaxCumulativeDisplacementPointFormat", maxPointAcName, acDp, acDn, acDe, acDz)), sheetIndex);

            // The third footer row holds a fixed note on the sign convention for Z and on the
            // planar displacement formula.
            excel.MergedRegion(currentRow + 2, currentRow + 2, 1, 17, sheetIndex);
            excel.SetCellValue(currentRow + 2, 1, $"备注：Z-垂直位移 正号（+）向上抬升，负号（-）向下沉降;平面位移：d=√[(∑△X)²+(∑△Y)²]", sheetIndex);

            excel.SetRangeCellStyle(currentRow, currentRow + 2, 0, 17, sheetIndex, 0);
            // Applies Arial to every row from the title through the footer, across all 18 columns.
            excel.SetRangeCellFontStyle(0, currentRow + 2, 0, 17, sheetIndex, "Arial");
        }


        /// <summary>
        /// 根据数值大小设置单元格背景颜色提醒
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="format"></param>
        private void setCellValue(EPPlusHelper excel, int row, int column, double value, int sheetIndex, string format)
        {
            //设置单元格颜色以提示
            excel.SetCellValue(row, column, value, sheetIndex, format);
            //获取绝对值
            value = Math.Abs(value);
            // Colours by absolute value: below 1.5 there is no colour, [1.5, 2) is yellow, [2, 3)
            // is orange and 3 or more is red. For example, -2.4 becomes 2.4 and the cell turns
            // orange.
            if (value < 1.5)
            {
            }
            else
            {
                Color color = Color.Yellow;
                if (value >= 2 && value < 3)
                {
                    //橙色
                    color = Color.Orange;
                    excel.SetRangeCellBackgroundColor(row, row, column, column, sheetIndex, color);
                }
                else if (value >= 3)
                {
                    //红色
                    color = Color.Red;
                    excel.SetRangeCellBackgroundColor(row, row, column, column, sheetIndex, color);
                }
                else
                {
                    excel.SetRangeCellBackgroundColor(row, row, column, column, sheetIndex, color);
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool. If either cycle query fails, it returns a failed result
        /// carrying cycBLL.LastException.
        /// </summary>
        private CommonExecuteResult<(DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> firstDt)> getDt(int cyc, List<ReportPointNameReplace> pnReplaces)
        {
            long taskId = SelectTask.ID;
            //当期所有数据
            if (!cycBLL.ExecuteDt(it => it.TaskId == taskId && it.CYC == cyc, out var thisDt))
            {
                return new CommonExecuteResult<(DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> firstDt)>(cycBLL.LastException);
            }
            // Only the current cycle is put in team order, using the name replacements. The
            // previous cycle's table is used only for lookups by PointId.
            DataTable orderDt = OrderByTeam(thisDt, pnReplaces);

            //获取上一期所有数据
            int lastCyc = cyc - 1;
            // For cycle 1 this queries cycle 0. When the query returns no matching rows, fillRows
            // writes zeros for the previous values.
            if (!cycBLL.ExecuteDt(it => it.TaskId == taskId && it.CYC == lastCyc, out var lastDt))
            {
                return new CommonExecuteResult<(DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> firstDt)>(cycBLL.LastException);
            }

            //获取初始值数据
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            // The baseline coordinates for this cycle come from GetBaseCycList's return value.
            return new CommonExecuteResult<(DataTable thisDt, DataTable lastDt, List<ICycCoordinateBase> firstDt)>
                ((orderDt, lastDt, GetBaseCycList(taskId, cyc, out List<ICycCoordinateBase> firstDt)));
        }
    }
}

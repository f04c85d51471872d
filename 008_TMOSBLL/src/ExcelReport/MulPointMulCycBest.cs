/*
 * Writes a multi-point, multi-cycle Excel report for a task's cycle range. A selected record table
 * gives one row per record, and the first row of each point is kept in a dictionary. That row then
 * receives reference coordinates in columns 1–3 and previous-cycle coordinates in columns 4–6;
 * FillRow writes the record data. Previous-cycle rows are fetched by tasks started before the row
 * loop and collected after it. Records that match the alarm-filter table are coloured red. A
 * summary sheet and an optional chart are added before saving. GetMultCycSelectedDataTable loads
 * cycles from five before the start through the end, then derives the record, overflow and cycle
 * tables from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Web;
using System.Drawing;
using AlveTix.Excel;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class MulPointMulCycBest : MulPSglCyc
    {
        /// <summary>
        /// The point team must be selected; UserData defaults to "1,0", and empty rows, output
        /// filtering and coordinate bases are enabled.
        /// </summary>
        public MulPointMulCycBest()
        {
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "多点单周期I.png");
            Name = FormatHelper.GetWord("Multiple_point_single_cycle_best_report");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            FileNameFormat = FormatHelper.GetWord("TaskMultPointSignlePeroidReport");
            CanOutPutChart = true;
            IsEnableUsePointNameReplace = true;
            EnableRemoveNullRow = true;
            NeedUserData = true;
            IsEnableUseCoordinateBase = true;
            UserData = "1,0";
            UserDataTips =FormatHelper.GetWord("SimpleCoordOuputBestReportUseDataTips"); 
            IsEnableUseOutputFilter = true;
        }

        /// <summary>
        /// 执行多个周期的输出
        /// </summary>
        /// <param name="reportPointNameReplaces"></param>
        /// <param name="pointAlarmValues"></param>
        /// <returns></returns>
        protected override CommonExecuteResult<List<string>> OutputMultiCycs(List<ReportPointNameReplace> reportPointNameReplaces,List<PointAlarmValue> pointAlarmValues)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            long taskID = SelectTask.ID;
            //数据较大，直接读数据库，表格输出
            DataTable recordDt, filterDt, cycDt;
            // recordDt holds the rows to print, filterDt the rows that exceed alarm values, and
            // cycDt the loaded cycle window.
            var selectRes = GetMultCycSelectedDataTable(reportPointNameReplaces, pointAlarmValues, out recordDt, out filterDt, out cycDt);
            if (!selectRes.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(selectRes.InnerException);
            }
            OriginalDataBLL origBLL = new OriginalDataBLL(SelectProject.DBName);
            // lastCyc is used only to look up the previous cycle's time for the header.
            int lastCyc = origBLL.GetLastCyc(SelectStartCyc, taskID);
            List<ICycCoordinateBase> baseCyc = new List<ICycCoordinateBase>(0);
            List<ICycCoordinateBase> refList;
            baseCyc=GetBaseCycList(SelectTask.ID,SelectStartCyc,out refList);
            string nCoordinateFmt = GetExcelFormat(SelectProject.NCoordinatePre);
            string nVariationFmt = GetExcelFormat(SelectProject.NVariationPre);
            DateTime? lastCycTime = null, nowCycTime = null, refCycTime = null;
            // If the time lookup fails, the header is written without a previous time instead of
            // the report aborting.
            if (!cycBLL.Max<DateTime?>(p => p.Time, p => p.TaskId == taskID && p.CYC == lastCyc, out lastCycTime))
            {
                lastCycTime = null;
            }
            // The current-cycle time comes from the first record row; an empty table leaves it
            // null.
            if (recordDt.Rows.Count > 0)
            {
                nowCycTime = Convert.ToDateTime(recordDt.Rows[0]["Time"]);
            }
            string fileName = GetFileFullName(FileDir, FormatHelper.GetWord("Multi_point_single_cycle_filtering_format",SelectTask.TaskName,SelectStartCyc,SelectEndCyc));
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                var initRes = excel.Initial();
                if (!initRes.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(initRes.InnerException);
                }

                #region 设置Excel标题
                int rownum = 0, columnCount = 0;
                // columnCount comes back by ref and becomes the first data row; it is also the
                // starting row for auto-fit.
                SetHeader(excel, rownum, FormatHelper.GetWord("MulPointMulPeriodReportFormat",SelectTask,SelectStartCyc,SelectEndCyc), null, lastCycTime, nowCycTime, ref columnCount);
                #endregion
                int rowIdx = columnCount;
                #region 这里写Excel内容
                Dictionary<long, int> pointRowIdex = new Dictionary<long, int>();
                // The previous-cycle lookups start before the row loop so they overlap with
                // writing; each element is read through Result further down.
                var task = GetLastCycDataAsync(recordDt, cycDt);
                List<long> idList = new List<long>(100);
                for (int i = 0; i < recordDt.Rows.Count; i++)
                {
                    long pid = Convert.ToInt64(recordDt.Rows[i]["PointId"]);
                    // Only a point's first row is remembered, so the reference and previous-cycle
                    // values are written only to that row.
                    if (!pointRowIdex.ContainsKey(pid))
                    {
                        pointRowIdex.Add(pid, rowIdx);
                    }
                    // Placeholder rows (ID "-1") and history rows get only the point name and
                    // styling across columns 0–22; their row numbers are collected in idList.
                    if (recordDt.Rows[i]["ID"].ToString() == "-1" || recordDt.Rows[i]["IsHistoryData"].ToString()=="1")
                    {
                        string pointName = recordDt.Rows[i]["POINT_NAME"].ToString();
                        var rrecord = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == pointName);
                        excel.SetCellValue(rowIdx, 0, rrecord==null?pointName:rrecord.TargetPointName, 0);
                        excel.SetRangeCellStyle(rowIdx, rowIdx, 0, 22, 0, 0);
                        idList.Add(rowIdx);
                    }
                    else
                    {
                        // The matching reference record for this point is passed in, or null if
                        // refList has none.
                        FillRow(excel, 0, reportPointNameReplaces, rowIdx, null, null, recordDt.Rows[i], nCoordinateFmt, nVariationFmt,refList.FirstOrDefault(t=> t.PointId==pid));
                        // Each record is compared against every filter row by ID; one match is
                        // enough to turn the whole row red.
                        for (int j = 0; j < filterDt.Rows.Count; j++)
                        {
                            long filterID = Convert.ToInt64(filterDt.Rows[j]["ID"]);
                            long recordID = Convert.ToInt64(recordDt.Rows[i]["ID"]);
                            if (filterID == recordID)
                            {
                                excel.SetRangeCellFontColor(rowIdx, rowIdx, 0, 22, 0, Color.Red);
                                break;
                            }
                        }
                        // Progress is reported only for rows that were filled with data.
                        risProcessChange(recordDt.Rows.Count, i, FormatHelper.GetWord("ExeutingOutputMainReport"));
                    }
                    rowIdx++;
                }
                //异步话，取上周期数值
                List<DataRow> lastCycRows = new List<DataRow>(3000);
                int index=0;
                // Reading Result blocks on each task in array order, so all previous-cycle rows
                // are in memory before filling starts.
                foreach (var item in task)
                {
                    risProcessChange(task.Length, index++, FormatHelper.GetWord("Searching_for_the_previous_cycle"));
                    lastCycRows.AddRange(item.Result);
                }
                  index = 0;
                foreach (DataRow r in lastCycRows)
                {
                    risProcessChange(lastCycRows.Count, index++, FormatHelper.GetWord("FillLastPeriod"));
                    long pid = Convert.ToInt64(r["PointId"]);
                    // Previous-cycle rows for points that have no report row are skipped.
                    if (!pointRowIdex.ContainsKey(pid))
                    {
                        continue;
                    }
                    int idx = pointRowIdex[pid];
                    var recData = refList.FirstOrDefault(t => t.PointId == pid);
                    // With a reference record, the previous coordinate is the reference plus the
                    // accumulated change divided by 1000. For example, N 100.000 with Ac_dN 2.5
                    // gives 100.0025.
                    if(recData!=null)
                    {
                        double dN =Convert.ToDouble(r["Ac_dN"]), dE = Convert.ToDouble(r["Ac_dE"]), dZ = Convert.ToDouble(r["Ac_dZ"]);
                        excel.SetCellValue(idx, 4, recData.N + dN / 1000.0, 0, nCoordinateFmt);
                        excel.SetCellValue(idx, 5, recData.E + dE / 1000.0, 0, nCoordinateFmt);
                        excel.SetCellValue(idx, 6, recData.Z + dZ / 1000.0, 0, nCoordinateFmt);
                    }
                    else
                    {
                        // Without a reference record, the stored N/E/Z of the previous-cycle row
                        // are used directly.
                        excel.SetCellValue(idx, 4, Convert.ToDouble(r["N"]), 0, nCoordinateFmt);
                        excel.SetCellValue(idx, 5, Convert.ToDouble(r["E"]), 0, nCoordinateFmt);
                        excel.SetCellValue(idx, 6, Convert.ToDouble(r["Z"]), 0, nCoordinateFmt);
                    }
                };
                //填充参考点数据
                index=0;
                foreach (var item in baseCyc)
                {
                    risProcessChange(baseCyc.Count, index++, FormatHelper.GetWord("Fill_the_reference_period"));
                    long pid = item.PointId;
                    if (!pointRowIdex.ContainsKey(pid))
                    {
                        continue;
                    }
                    int idx = pointRowIdex[pid];
                    excel.SetCellValue(idx, 1, item.N, 0, nCoordinateFmt);
                    excel.SetCellValue(idx, 2, item.E, 0, nCoordinateFmt);
                    excel.SetCellValue(idx, 3, item.Z, 0, nCoordinateFmt);
                    // The first reference point that has a row sets the reference time in cell (2,
                    // 1); later points do not overwrite it.
                    if (refCycTime == null)
                    {
                        refCycTime = item.Time;
                        excel.SetCellValue(2, 1, refCycTime.Value, 0);
                    }
                }
                    #endregion

                    // Auto-fit runs from the first data row through rowIdx across columns 0–22.
                    excel.AutoFitCellSize(columnCount, rowIdx, 0, 22,0);
                excel.SetSheetAlias(FormatHelper.GetWord("Periodic_Report"));
                //处理概要sheet
                SetSummy(excel, 1, recordDt, filterDt, reportPointNameReplaces, cycDt);
                //处理完毕

                //处理chart
                if (IsOutPutChart)
                {
                    SetChart(excel, rowIdx - 4);
                }

                //处理chart end
                excel.SetPrinter(true, true);
                var saveRes = excel.Save(fileName);
                // When the save fails, the result comes back unflagged with an empty Content.
                if (saveRes.IsSuccess)
                {
                    res.Content.Add(fileName);
                    res.IsSuccess = true;
                }
                return res;   
            }
        }


        /// <summary>
        /// 行溢出处理
        /// </summary>
        /// <param name="reportPointNameReplaces"></param>
        /// <param name="pointAlarmValues"></param>
        /// <param name="thisCycDt"></param>
        /// <param name="overFlowRows"></param>
        /// <param name="recentCycDt"></param>
        /// <returns></returns>
        protected CommonExecuteResult GetMultCycSelectedDataTable(List<ReportPointNameReplace> reportPointNameReplaces, List<PointAlarmValue> pointAlarmValues, out DataTable thisCycDt, out DataTable overFlowRows, out DataTable recentCycDt)
        {
            thisCycDt = null;
            recentCycDt = null;
            overFlowRows = null;
            // The window opens five cycles before the start, so a start of 10 and an end of 12
            // loads cycles 5–12. The caller passes this table on to GetLastCycDataAsync as cycDt.
            int minCyc = SelectStartCyc - 5;
            int maxCyc = SelectEndCyc;
            long taskID = SelectTask.ID;
            if (!cycBLL.ExecuteDt(t => t.TaskId == taskID && t.CYC <= maxCyc && t.CYC >= minCyc, out recentCycDt))
            {
                return new CommonExecuteResult(cycBLL.LastException);
            }
            // The DataTable overload derives the selected record table from the loaded cycles.
            var dtRes = GetMultCycSelectedDataTable(recentCycDt);

            #region 行溢出处理
            if (!dtRes.IsSuccess)
            {
                return new CommonExecuteResult(dtRes.InnerException);
            }
            // Overflow rows are taken from the unordered selection against the alarm values, and
            // IsUseOutputFilter is honoured.
            overFlowRows = GetOverFlowRows(pointAlarmValues, dtRes.Content, IsUseOutputFilter);
            // The printed table is then ordered by team, using the point-name replacements.
            thisCycDt = OrderByTeam(dtRes.Content, reportPointNameReplaces);
            return CommonExecuteResult.Success;
            #endregion
        }
    }
}

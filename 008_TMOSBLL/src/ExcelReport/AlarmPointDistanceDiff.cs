/*
 * For every cycle in the selected range, the report finds the points whose cycle record exceeds
 * its alarm value, together with the control points. It then loads raw observations for the
 * current, previous and base cycle and reduces each set to per-station averages. From these it
 * derives move ranks, which pair each point with its distance differences to other points. Each
 * overflowing point gets its own worksheet with this-period differences (previous versus current)
 * and cumulative differences (base versus current) against the other points, followed by two line
 * charts. FiltPoints and GetOrglDatas feed OutPut. A cycle with no overflowing point, no previous
 * or base data, or a failed workbook initialisation writes no file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;
using AlveTix.Excel;
using TMOS_BLL.Model;
using System.Windows.Forms;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel.Design;
using MathNet.Numerics.LinearAlgebra.Factorization;
using MathNet.Numerics.Integration;
using QuariLor.TraverseNet;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 报警点距离差
    /// </summary>
    public class AlarmPointDistanceDiff : ExcelReportHandler, IExcelReportHandler, IBaseReportHandler
    {

        /// <summary>
        /// Name and Alias use the same localized word. Only a cycle range is requested, because the
        /// points come from the alarm check rather than from a user selection.
        /// </summary>
        public AlarmPointDistanceDiff()
        {
            Name = FormatHelper.GetWord("Spatial_convergence_difference");
            Alias = FormatHelper.GetWord("Spatial_convergence_difference");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = false;
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            IsEnableUsePointNameReplace = true;
            IsEnableUseOutputFilter = true;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // Alarm values are loaded once, filtered by FilterLevel, and reused for every cycle in
            // the loop below.
            var pointAlarmValues = new PointAlarmValueBLL(SelectProject.DBName).GetPointAlarmValue(SelectTask.ID, FilterLevel);
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>(new List<string>());
            // The work runs on the thread pool. Only IsSuccess is set at the end, so Content stays
            // the empty list created above.
            await Task.Run(() =>
            {
                long taskId = SelectTask.ID;

                #region 点名替换数据
                var pointReplaceBll = new ReportPointNameReplaceBLL(SelectProject.DBName);
                // Replacement rows for this task are passed to GetPointName for sheet titles,
                // sheet names and the compared-point column.
                pointReplaceBll.List(t => t.TaskId == taskId, out List<ReportPointNameReplace> pointReplace);
                #endregion

                for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
                {
                    // A failed query and an empty result both skip the cycle without producing a
                    // file.
                    if (!cycBLL.List(t => (t.TaskId == taskId && t.CYC == cyc), out List<TMOS_DAL.MODEL.Cyc> cycs))
                    {
                        continue;
                    }
                    if (cycs.Count == 0) continue;
                    // displayPoints holds control points plus overflowing points, and
                    // overFlowPoints only the overflowing ones. A cycle with nothing over its
                    // limit is skipped before any raw data is read.
                    FiltPoints(pointAlarmValues, cycs, out List<string> displayPoints, out List<string> overFlowPoints);
                    if (overFlowPoints.Count == 0)
                    { continue; ; }
                    // This fails when the previous cycle (cyc - 1) or the base cycle has no raw
                    // data, and the cycle is then skipped.
                    var oldDatasRes = GetOrglDatas(cyc, displayPoints);
                    if (!oldDatasRes.IsSuccess)
                    {
                        continue;
                    }
                    // The array order is fixed by GetOrglDatas: 0 is current, 1 is previous, 2 is
                    // base.
                    List<OriginalData>[] datas = oldDatasRes.Content;
                    List<CulCyc> culBaseCycs = CycStatistics.GetAvgCYCbyStGroup(new ChStatisticsBLL().CulMulStChs(datas[2]));
                    risProcessChange(5, 1, FormatHelper.GetWord("Counting_in_progress"));
                    List<CulCyc> culLastCycs = CycStatistics.GetAvgCYCbyStGroup(new ChStatisticsBLL().CulMulStChs(datas[1]));
                    risProcessChange(5, 2, FormatHelper.GetWord("Counting_in_progress"));
                    List<CulCyc> culCurCycs = CycStatistics.GetAvgCYCbyStGroup(new ChStatisticsBLL().CulMulStChs(datas[0]));
                    // dAvgHar is copied into AdjustAngle for every station average of all three
                    // cycles, so the GetMoveRanks calls below see the values.
                    foreach (var c in culBaseCycs.Concat(culLastCycs).Concat(culCurCycs)) c.AdjustAngle = c.dAvgHar;
                    risProcessChange(5, 3, FormatHelper.GetWord("Counting_in_progress"));

                    // lastMoveRanks compares the base cycle with the current one. Its differences
                    // are the cumulative ones written to columns 3 and 4.
                    var lastMoveRanks = RawDataAnalysis.GetMoveRanks(culBaseCycs.ToList(), culCurCycs.ToList());
                    risProcessChange(5, 4, FormatHelper.GetWord("Counting_in_progress"));
                    // baseMoveRanks compares the previous cycle with the current one. Its
                    // differences become the this-period values in columns 1 and 2.
                    var baseMoveRanks = RawDataAnalysis.GetMoveRanks(culLastCycs.ToList(), culCurCycs.ToList());

                    using (EPPlusHelper excel = new EPPlusHelper())
                    {
                        var iniRes = excel.Initial();
                        if (!iniRes.IsSuccess)
                        {
                            continue;
                        }
                        // sIndex is both the worksheet index and the count of sheets written. It
                        // only advances for overflowing points, while progress is reported against
                        // the full move-rank count.
                        int sIndex = 0;
                        foreach (MoveRank moveRank in lastMoveRanks)
                        {
                            int currow = 0;
                            risProcessChange(lastMoveRanks.Count, sIndex, FormatHelper.GetWord("ExportIng"));
                            if (!overFlowPoints.Contains(moveRank.POINT_NAME)) continue;
                            // Compared points are ordered with displayPoints first, in that list's
                            // order, then the remaining ones in their own order. Contains keeps
                            // entries unique. Example: displayPoints [A, B] with PointDisDiffs [C,
                            // B, D] gives [B, C, D]; A is absent and is skipped.
                            List<PointDisDiff> otherPDs = new List<PointDisDiff>();
                            {
                                foreach (var controlPoint in displayPoints)
                                {
                                    PointDisDiff pointDisDiff = moveRank.PointDisDiffs.FirstOrDefault(t => t.POINT_NAME == controlPoint);
                                    if (pointDisDiff != null)
                                    {
                                        otherPDs.Add(pointDisDiff);
                                    }
                                }

                                foreach (var pd in moveRank.PointDisDiffs)
                                {
                                    if (!otherPDs.Contains(pd))
                                    {
                                        otherPDs.Add(pd);
                                    }
                                }
                            }
                            string pn = GetPointName(moveRank.POINT_NAME, pointReplace);
                            // Row 0 is the title merged across columns 0 to 5, row 1 holds the
                            // headers, and data starts at row 2.
                            excel.MergedRegion(currow, currow, 0, 5, sIndex);
                            excel.SetCellValue(currow, currow, FormatHelper.GetWord("DifferenceCurrentCumulativeDistanceFormat", pn), sIndex);
                            excel.SetRangeCellStyle(currow, currow, 0, 5, sIndex);
                            currow++;
                            excel.SetCellValue(currow, 0, FormatHelper.GetWord("ComparePoint"), sIndex);

                            excel.SetCellValue(currow, 1, FormatHelper.GetWord("CurrentHorizontalDistanceDiff"), sIndex);
                            excel.SetCellValue(currow, 2, FormatHelper.GetWord("This_vertical_distance_difference"), sIndex);

                            excel.SetCellValue(currow, 3, FormatHelper.GetWord("DifferenceCumulativeHorizontalDistance"), sIndex);
                            excel.SetCellValue(currow, 4, FormatHelper.GetWord("Accumulated_vertical_distance_difference"), sIndex);
                            excel.SetCellValue(currow, 5, FormatHelper.GetWord("RemarkHeader"), sIndex);
                            currow++;
                            // Matching on both point name and station name pairs a point seen from
                            // several stations with the previous-cycle rank from the same station.
                            MoveRank baseMoveRank = baseMoveRanks.FirstOrDefault(t => t.POINT_NAME == moveRank.POINT_NAME &&
                                                                                      t.StationName == moveRank.StationName);
                            foreach (var otherp in otherPDs)
                            {
                                // The remark goes to any compared point found in displayPoints,
                                // which includes overflowing points as well as control points.
                                if (displayPoints.Contains(otherp.POINT_NAME))
                                {
                                    excel.SetCellValue(currow, 5, FormatHelper.GetWord("Control_point_or_quasi_stable_point"), sIndex, "0.00");
                                }
                                else
                                {
                                    excel.SetCellValue(currow, 5, FormatHelper.GetWord("Empty"), sIndex, "0.00");
                                }
                                excel.SetCellValue(currow, 0, GetPointName(otherp.POINT_NAME, pointReplace), sIndex);

                                excel.SetCellValue(currow, 3, otherp.HdDiffAbs, sIndex, "0.00");
                                excel.SetCellValue(currow, 4, otherp.DdzDiffAbs, sIndex, "0.00");

                                // With no previous-cycle rank, or no matching compared point in
                                // it, the this-period columns are written as 0.
                                if (baseMoveRank == null)
                                {
                                    excel.SetCellValue(currow, 1, 0, sIndex, "0.00");
                                    excel.SetCellValue(currow, 2, 0, sIndex, "0.00");
                                    currow++;
                                }
                                else
                                {
                                    PointDisDiff compareOtherP = baseMoveRank.PointDisDiffs.FirstOrDefault(t => t.POINT_NAME == otherp.POINT_NAME);
                                    if (compareOtherP == null)
                                    {
                                        excel.SetCellValue(currow, 1, 0, sIndex, "0.00");
                                        excel.SetCellValue(currow, 2, 0, sIndex, "0.00");
                                        currow++;
                                    }
                                    else
                                    {
                                        excel.SetCellValue(currow, 1, compareOtherP.HdDiffAbs, sIndex, "0.00");
                                        excel.SetCellValue(currow, 2, compareOtherP.DdzDiffAbs, sIndex, "0.00");
                                        currow++;
                                    }
                                }
                            }
                            #region 设置列宽
                            // Widths are fitted from the header row down to currow, so the merged
                            // title row is left out.
                            excel.AutoFitCellSize(1, currow, 0, 5, sIndex);
                            #endregion
                            excel.SetSheetAlias(pn, sIndex);
                            // currow - 1 is the last data row. With four compared points, data
                            // fills rows 2 to 5 and 5 is passed.
                            SetChart(excel, currow - 1, sIndex, pn);
                            sIndex++;
                        }
                        // One workbook is saved per cycle, named from the cycle number and the
                        // report Name.
                        excel.Save(GetFileFullName(FileDir, FormatHelper.GetWord("ThePeriodOverflowStablePointFormat", cyc, Name)));
                    }
                }
                // A final progress call of 1 of 1 marks completion after all cycles.
                risProcessChange(1, 1, FormatHelper.GetWord("Empty"));
                res.IsSuccess = true;
            });
            return res;
        }

        private static void SetChart(EPPlusHelper excel, int rowIndex, int sheetIndex, string pn)
        {
            // Charts sit below the table and use rows 1 to rowIndex as their source. The first
            // chart plots columns 1 and 2 and the second plots columns 3 and 4. With rowIndex 5,
            // the first chart spans rows 8 to 25 and the second rows 28 to 45.
            excel.CreateLineMarkerChartByMultiColumn(sheetIndex,
                new ExcelRange { FirstRow = rowIndex + 3, LastRow = rowIndex + 20, FirstColumn = 0, LastColumn = 10 },
                new ExcelRange { FirstRow = 1, LastRow = rowIndex, FirstColumn = 0, LastColumn = 4 }, new int[] { 1, 2 },
                FormatHelper.GetWord("DifferenceCurrentDistanceFormat", pn), FormatHelper.GetWord("PointName"), "mm");

            excel.CreateLineMarkerChartByMultiColumn(sheetIndex,
                new ExcelRange { FirstRow = rowIndex + 23, LastRow = rowIndex + 40, FirstColumn = 0, LastColumn = 10 },
                new ExcelRange { FirstRow = 1, LastRow = rowIndex, FirstColumn = 0, LastColumn = 4 }, new int[] { 3, 4 },
                FormatHelper.GetWord("Accumulated_distance_difference_of_point_format", pn), FormatHelper.GetWord("PointName"), "mm");
        }

        /// <summary>
        /// 筛选出显示的点和超限的点
        /// </summary>
        private static void FiltPoints(List<PointAlarmValue> pointAlarmValues, List<TMOS_DAL.MODEL.Cyc> cycs,
            out List<string> displayPoints, out List<string> overFlowPoints)
        {
            // Both lists keep first-seen order and contain no duplicate names, even when a point
            // has several cycle records.
            displayPoints = new List<string>();
            overFlowPoints = new List<string>();
            foreach (var cyc in cycs)
            {
                // Points with any of the three control flags are displayed without an alarm check,
                // so they never enter overFlowPoints.
                if (cyc.IsAcQsControlPoint || cyc.IsControlPoint || cyc.IsVerControlPoint) //筛选出所有的控制点
                {
                    if (!displayPoints.Contains(cyc.POINT_NAME))
                    {
                        displayPoints.Add(cyc.POINT_NAME);
                    }
                    continue;
                }
                var pointAlarm = pointAlarmValues.FirstOrDefault(t => t.PointId == cyc.PointId);
                // Points without an alarm value for this task are neither displayed nor checked.
                if (pointAlarm == null) { continue; }
                // An overflowing point goes into both lists, so it also appears as a compared
                // point on other overflowing points' sheets.
                if (pointAlarm.IsCycOverFlow(cyc))
                {

                    if (!displayPoints.Contains(cyc.POINT_NAME))
                    {
                        displayPoints.Add(cyc.POINT_NAME);
                    }
                    if (!overFlowPoints.Contains(cyc.POINT_NAME))
                    {
                        overFlowPoints.Add(cyc.POINT_NAME);
                    }
                }
                else { continue; }
            }
        }

        [Description("获取累计变化量超限、或者是拟稳点的原始数据。当前周期、上一周期、基准周期")]
        private CommonExecuteResult<List<OriginalData>[]> GetOrglDatas(int cyc, List<string> controlPoints)
        {
            long taskId = SelectTask.ID;
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProject.DBName);
            OriginalDataBLL oldBLL = new OriginalDataBLL(SelectProject.DBName);
            // The base cycle comes from GetMostLikelyBaseCyc, while the previous cycle is simply
            // cyc - 1. A gap in cycle numbers therefore leaves the previous data empty.
            int baseCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(cyc, taskId);
            int lastCyc = cyc - 1;
            oldBLL.List(t => t.TaskId == taskId && t.CYC == cyc, out List<OriginalData> curOrgData);
            oldBLL.List(t => t.TaskId == taskId && t.CYC == lastCyc, out List<OriginalData> lastOrgData);
            oldBLL.List(t => t.TaskId == taskId && t.CYC == baseCyc, out List<OriginalData> baseOrgData);
            // Only the previous and base data are required here. Empty current data is passed on
            // unchecked.
            if (lastOrgData.Count == 0 || baseOrgData.Count == 0)
            {
                return new CommonExecuteResult<List<OriginalData>[]>(new Exception(FormatHelper.GetWord("NoLastOrBasePeriodData")));
            }
            // The order is current, previous, base, and OutPut reads it by these indices.
            return new CommonExecuteResult<List<OriginalData>[]>(new List<OriginalData>[] { curOrgData, lastOrgData, baseOrgData });
        }
    }
}

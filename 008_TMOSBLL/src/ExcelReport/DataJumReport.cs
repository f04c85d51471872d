/*
 * Builds an Excel workbook that flags sudden jumps in repeated survey observations of each point
 * across a selected range of cycles. outPut reads the two tolerances from UserData, loads all
 * points and the selected task's observation rows, splits them by point and station, and asks
 * GetPointJump whether each cycle-ordered series holds a jump that persists. Each series that does
 * gets one summary row on sheet 0 from OutputPointJumps and its own detail sheet with three line
 * charts from outputOnePoints and addChart, on sheets 1 onward in the same order. horAcc and
 * varAcc are shared between parsing and detection, so parsing must come first in each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using AlveTix.Excel;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class DataJumReport : ExcelReportHandler, IExcelReportHandler
    {
        /// <summary>
        /// Horizontal tolerance in metres; replaced on each export by the first UserData value,
        /// which is given in millimetres.
        /// </summary>
        private double horAcc = 0.002;

        /// <summary>
        /// Vertical tolerance in metres; replaced on each export by the second UserData value, in
        /// millimetres.
        /// </summary>
        private double varAcc = 0.002;

        /// <summary>
        /// Chart titles; a title's position here picks both the detail-sheet column it plots
        /// (position + 1) and its vertical slot below the table.
        /// </summary>
        private string[] charts = new string[] { FormatHelper.GetWord("HorizontalDistance"), FormatHelper.GetWord("Perpendicular_distance"), FormatHelper.GetWord("HorizontalAngle") };

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataJumReport()
        {
            //报表分类
            Name = FormatHelper.GetWord("OriginalDataReportMutation");
            //报表名称
            Alias = FormatHelper.GetWord("OriginalDataReportMutation");
            //报表文件,编写文件的时候加上#指代变量
            FileNameFormat = FormatHelper.GetWord("The_Round_Handbook_Of_Peroid_format");
            //需要选择变形模型
            NeedSelectVarModel = false;
            //需要选择点组
            NeedSelectPointTeam = false;
            //需要选择点
            NeedSelectPoints = false;
            //需要选择周期
            NeedSelectCyc = true;
            //是否启用后缀
            IsEnableUsePointNameReplace = false;
            // Default user data is "horizontal mm,vertical mm", which outPut parses into horAcc
            // and varAcc.
            NeedUserData = true;
            UserData = "2,2";
            UserDataTips = "用户数据：水平允许偏差(mm),垂直允许偏差(mm)";
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() => { return outPut(); });
        }
        public CommonExecuteResult<List<string>> outPut()
        {
            if (!string.IsNullOrEmpty(UserData))
            {
                string[] arr = UserData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length >= 2)
                {
                    // A value that fails to parse becomes 0, so its threshold is zero and any
                    // positive change starts a check window. With fewer than two entries the
                    // previous tolerances are kept.
                    double.TryParse(arr[0], out horAcc);
                    double.TryParse(arr[1], out varAcc);
                    horAcc /= 1000;
                    varAcc /= 1000;
                }
            }
            TMOSDbManager<ChRe> manager = new TMOSDbManager<ChRe>(SelectProject.DBName);
            //获取点信息
            PointNameIDBLL pnDb = new PointNameIDBLL(SelectProject.DBName);
            if (!pnDb.ListAll(out var points))
            {
                return new CommonExecuteResult<List<string>>(pnDb.LastException);
            }
            //准备excel
            AlveTix.Excel.EPPlusHelper excel = new EPPlusHelper();
            var cr = excel.Initial();
            if (!cr.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(cr.InnerException);
            }

            var tid = SelectTask.ID;

            var pointJumps = new List<PointJump>(points.Count);
            // Loads the task's rows whose cycle lies in the inclusive range
            // SelectStartCyc..SelectEndCyc.
            if (!manager.List(t => t.TaskId == tid && t.CYC <= SelectEndCyc && t.CYC >= SelectStartCyc, out var chs))
            {
                return new CommonExecuteResult<List<string>>(cr.InnerException);
            }
            // Kept parallel to pointJumps: entry n here is the series behind summary row n and is
            // written to sheet n + 1.
            List<List<ChRe>> chss = new List<List<ChRe>>(points.Count);
            foreach (var point in points)
            {
                long pid = point.ID;
                var pchs = chs.Where(t => t.PointId == pid);
                // Rows are grouped by station so each checked series compares observations of one
                // point from one station only.
                foreach (var pcgs in pchs.GroupBy(t => t.StationId))
                {
                    var samePoints = pcgs.OrderBy(t => t.CYC).ToList();
                    PointJump pj = GetPointJump(samePoints);
                    if (pj != null)
                    {
                        //超限才输出
                        //输出详细
                        chss.Add(samePoints);
                        pointJumps.Add(pj);
                    }
                }
                // Reports progress once per point, after all its station series are checked.
                risProcessChange(points.Count, points.IndexOf(point) + 1, FormatHelper.GetWord("ExportIng"));
            }
            if (pointJumps.Count > 0)
            {
                OutputPointJumps(excel, pointJumps);
            }

            // Detail sheets start at 1 because sheet 0 holds the summary; when no jump is found
            // both lists are empty.
            int index = 1;
            foreach (var item in chss)
            {
                outputOnePoints(excel, index, item);
                index++;
            }
            string path = GetFileFullName(FileDir, FormatHelper.GetWord("Task_period_Data_mutation_statistics_format", new object[] { SelectTask.TaskName, SelectStartCyc, SelectEndCyc }));
            var sr = excel.Save(path);
            if (!sr.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(sr.InnerException);
            }
            risProcessChange(1, 1, string.Empty);
            return new CommonExecuteResult<List<string>>(new List<string> { path });
        }

        private void OutputPointJumps(EPPlusHelper excel, List<PointJump> pointJumps)
        {
            int index = 0;
            int rowIndex = 0, columnIndex = 0;
            excel.SetCellValue(rowIndex, columnIndex++, FormatHelper.GetWord("StationTitle"), index);
            excel.SetCellValue(rowIndex,columnIndex++,FormatHelper.GetWord("PointName"), index);
            excel.SetCellValue(rowIndex, columnIndex++, FormatHelper.GetWord("MutationHorizontalDistance"), index);
            excel.SetCellValue(rowIndex, columnIndex++, FormatHelper.GetWord("Vertical_distance_mutation"), index);
            excel.SetCellValue(rowIndex, columnIndex++, FormatHelper.GetWord("Horizontal_angle_mutation_deg"), index);
            excel.SetCellValue(rowIndex, columnIndex++, FormatHelper.GetWord("MutationCycle"), index);
            rowIndex++;
            foreach (var data in pointJumps)
            {
                excel.SetCellValue(rowIndex, 0, data.Station, index);
                excel.SetCellValue(rowIndex, 1, data.PointName, index);
                excel.SetCellValue(rowIndex, 2, data.HdJump, index);
                excel.SetCellValue(rowIndex, 3, data.VdJump, index);
                excel.SetCellValue(rowIndex, 4, data.HarJump, index);
                excel.SetCellValue(rowIndex, 5, data.Cyc, index);
                rowIndex++;
            }
        }


        /// <summary>
        /// Returns null unless a jump persists: a positive first difference over its threshold
        /// opens a window of four consecutive differences, and the series is flagged only if the
        /// mean of that window still exceeds a threshold in absolute value. Series with fewer than
        /// three rows are never checked.
        /// </summary>
        private PointJump GetPointJump(List<ChRe> samePointMulCycData)
        {
            if (samePointMulCycData.Count < 3)
            {
                return null;
            }
            bool ing = false;
            bool x = false;

            double[] hdArr = new double[4];
            double[] vdArr = new double[4];
            double[] harArr = new double[4];
            int tempsi = 0;
            int jumpIndex = 0;
            // Distance thresholds in millimetres are twice the tolerances, e.g. the default 0.002
            // m gives 4 mm.
            double thd = horAcc * 2 * 1000;
            double tvd = varAcc * 2 * 1000;

            for (int i = 1; i < samePointMulCycData.Count; i++)
            {
                double hd = AngCoordCaculater.GetHD(samePointMulCycData[i].dAvgSD, samePointMulCycData[i].dAvgVar);
                double hd1 = AngCoordCaculater.GetHD(samePointMulCycData[i - 1].dAvgSD, samePointMulCycData[i - 1].dAvgVar);
                // Differences between consecutive cycles, converted to millimetres.
                double _hd = (hd - hd1) * 1000;
                double vd = AngCoordCaculater.GetVD(samePointMulCycData[i].dAvgSD, samePointMulCycData[i].dAvgVar);
                double vd1 = AngCoordCaculater.GetVD(samePointMulCycData[i - 1].dAvgSD, samePointMulCycData[i - 1].dAvgVar);
                double _vd = (vd - vd1) * 1000;
                double har = AngCoordCaculater.GetdAzimuth(samePointMulCycData[i].dAvgHar, samePointMulCycData[i - 1].dAvgHar);
                // Angle subtended by the horizontal tolerance at distance hd, as a fraction of
                // 360; e.g. 0.002 / (2π·100) · 360 ≈ 0.00115.
                double corHar = horAcc / (2 * Math.PI * hd) * 360;
                // While a window is open, each new difference fills the next slot and the trigger
                // checks below are skipped until all four slots are filled.
                if (ing)
                {
                    //开始剔除错误
                    hdArr[tempsi] = har;
                    // hdArr holds angle differences, vdArr horizontal-distance differences and
                    // harArr vertical-distance differences, and the checks and the result read
                    // them in that order.
                    vdArr[tempsi] = _hd;
                    harArr[tempsi] = _vd;
                    tempsi++;
                    if (tempsi >= hdArr.Length)
                    {
                        //平均值仍超限则判定为突变
                        if (
                            Math.Abs(hdArr.Average()) > corHar ||
                            Math.Abs(vdArr.Average()) > thd ||
                            Math.Abs(harArr.Average()) > tvd)
                        {
                            x = true;
                            break;
                        }
                        else
                        {
                            // After an unconfirmed window, execution falls through so this same
                            // difference can open a new window.
                            ing = false;
                            tempsi = 0;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                // Only positive changes open a window; a drop past a threshold does not.
                if (har > corHar)
                {
                    ing = true;
                }
                if (_hd > thd)
                {
                    ing = true;
                }
                if (_vd > tvd)
                {
                    ing = true;
                }
                if (!ing)
                {
                    continue;
                }

                if (ing)
                {
                    //记录突变起始周期
                    jumpIndex = i;
                }
                hdArr[tempsi] = har;
                vdArr[tempsi] = _hd;
                harArr[tempsi] = _vd;
                tempsi++;
            }
            // A window still open when the data ends is not confirmed.
            if (!x)
            {
                return null;
            }
            // The reported jumps are the triggering differences with their sign flipped, with
            // distances converted back to metres.
            PointJump pj = new PointJump
            {
                Station = samePointMulCycData[jumpIndex].StationName,
                PointName = samePointMulCycData[jumpIndex].POINT_NAME,
                HarJump = -hdArr[0],
                HdJump = -vdArr[0] / 1000,
                VdJump = -harArr[0] / 1000,
                Cyc = samePointMulCycData[jumpIndex].CYC,
                PointId = samePointMulCycData[0].PointId
            };
            return pj;
        }

        private void outputOnePoints(EPPlusHelper excel, int sheetIndex, List<ChRe> chs)
        {
            int rowIndex = 0;
            // Row 0 is a merged title over columns 0–3 holding the point name, and row 1 holds the
            // headers, so data starts at row 2.
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, chs[0].POINT_NAME, sheetIndex);
            rowIndex++;

            //输出表头
            excel.SetCellValue(rowIndex, 0, FormatHelper.GetWord("Peroid"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, FormatHelper.GetWord("HorizontalDistanceMm"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, FormatHelper.GetWord("PerpendicularDistanceMn"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, FormatHelper.GetWord("HorizontalAngleSec"), sheetIndex);
            rowIndex++;

            ChRe temp = null;
            double step = 0;
            foreach (var item in chs)
            {
                //重设周期变化
                if (temp != null && temp.CYC == item.CYC)
                {
                    step += 0.1;
                }
                else
                {
                    step = 0;
                }
                double hd = AngCoordCaculater.GetHD(item.dAvgSD, item.dAvgVar);
                double vd = AngCoordCaculater.GetVD(item.dAvgSD, item.dAvgVar);
                excel.SetCellValue(rowIndex, 0, (item.CYC + step).ToString(), sheetIndex);
                excel.SetCellValue(rowIndex, 1, hd * 1000, sheetIndex, "0.0");
                excel.SetCellValue(rowIndex, 2, vd * 1000, sheetIndex, "0.0");
                // The angle is multiplied by 3600 to match the seconds column header.
                excel.SetCellValue(rowIndex, 3, item.dAvgHar * 3600, sheetIndex, "0.00000");
                temp = item;
                rowIndex++;
            }
            // Covers the header row and every data row, which end at row 1 + count.
            excel.AutoFitCellSize(1, 1 + chs.Count, 0, 3, sheetIndex);
            excel.SetSheetAlias(chs[0].POINT_NAME, sheetIndex);
            // Each call adds one chart for one column, stacked below the table in the order of the
            // charts array.
            addChart(charts[0], chs.Count, "mm", excel, sheetIndex);
            addChart(charts[1], chs.Count, "mm", excel, sheetIndex);
            addChart(charts[2], chs.Count, "″", excel, sheetIndex);
        }

        void addChart(string chart, int pointCount, string dw, EPPlusHelper excel, int sheetIndex)
        {
            // Each chart spans columns 0–13 and fifteen rows, starting four rows below the last
            // data row and moved down 15 rows per array position; e.g. with 10 rows the charts
            // start at rows 15, 30 and 45. The source range includes header row 1 along with the
            // data.
            excel.CreateLineMarkerChartByMultiColumn(sheetIndex,
                new ExcelRange
                {
                    FirstRow = 5 + pointCount + 15 * Array.IndexOf(charts, chart),
                    LastRow = 20 + pointCount + 15 * Array.IndexOf(charts, chart),
                    FirstColumn = 0, LastColumn = 13
                },
                new ExcelRange
                {
                    FirstRow = 1,
                    LastRow = 1 + pointCount,
                    FirstColumn = 0,
                    LastColumn = 3
                }, new int[] { Array.IndexOf(charts, chart) + 1 }, chart, FormatHelper.GetWord("Peroid"), dw
                );
        }

        /// <summary>
        /// One summary row: distance jumps in metres, angle jump as returned by the azimuth
        /// difference, and the cycle of the row that opened the window.
        /// </summary>
        private class PointJump
        {
            public string Station { get; set; }

            public long PointId { get; set; }

            public string PointName { get; set; }

            public double HdJump { get; set; }
            public double VdJump { get; set; }
            public double HarJump { get; set; }
            public int Cyc { get; set; }
        }
    }
}

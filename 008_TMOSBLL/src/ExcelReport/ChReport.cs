/*
 * Builds Excel workbooks of observation rounds, giving each station its own sheet with a three-row
 * header, a two-row column header and then its rounds in ascending round order. OutPut and outPut
 * write one file per cycle of the selected task within the chosen cycle range. OutPutMultTask
 * instead merges the chosen cycle of every selected task into a single file. Both paths load the
 * round records, station info and point-name replacements and pass them to Ouput. Ouput lays out
 * each sheet by passing a row cursor by reference through SetHeader, SetColumnHeader and FillData,
 * then saves.
 */
using AlveTix.Excel;
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 常规报告的处理类
    /// </summary>
    public class ChReport : ExcelReportHandler, IMultiTaskExcelReport
    {
        /// <summary>
        /// Sets the selection flags the export UI reads: no point, point team or variable model
        /// choice, but a cycle range is required because outPut loops from SelectStartCyc to
        /// SelectEndCyc.
        /// </summary>
        public ChReport() : base()
        {
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "日报.png");
            Name = FormatHelper.GetWord("ObservationReport");
            Alias = FormatHelper.GetWord("LoopObserve624B7C3F");
            FileNameFormat = FormatHelper.GetWord("The_Round_Handbook_Of_Peroid_format");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = false;
            //测回数表不需要选择点名
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            IsEnableUsePointNameReplace = true;
        }
        /// <summary>
        /// Exports the chosen cycle of every selection into one workbook; an empty list returns a
        /// failed result carrying an exception and writes nothing.
        /// </summary>
        public CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections)
        {
            if (selections.Count == 0) return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("No_task_selected_for_export")));
            // The base cycBLL is built from the first selection's adjustor name only, even when
            // later selections belong to other tasks.
            base.cycBLL = new CycBLL(selections[0].Task.GetAdjustorName(), SelectProject.DBName);
            List<Ch> chDatas = new List<Ch>(3000);
            List<CycInfo> stationInfos = new List<CycInfo>(3000);
            ChBLL chBLL = new ChBLL(SelectProject.DBName);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            foreach (var item in selections)
            {
                long taskId = item.Task.ID;
                int cyc = item.OutPutCyc;
                // Records from all selections are appended without de-duplication, so two
                // selections of the same task and cycle put every record in twice.
                chBLL.List(c => c.TaskId == taskId && c.CYC == cyc, out List<Ch> l);
                cycInfoBLL.List(c => c.TaskId == taskId && c.CYC == cyc, out List<CycInfo> info);
                chDatas.AddRange(l);
                stationInfos.AddRange(info);
            }
            ReportPointNameReplaceBLL pointNameReplaceBLL = new ReportPointNameReplaceBLL(SelectProject.DBName);
            // Loads every replacement with a positive ID regardless of task, since the merged file
            // can contain points from several tasks.
            pointNameReplaceBLL.List(t => t.ID > 0, out List<ReportPointNameReplace> thisPointNameReplaces);
            var path = GetFileFullName(FileDir, FormatHelper.GetWord("MultTaskRoundCalculateFormat", new object[] { SelectProject.ProjectName }));
            CommonExecuteResult<string> rs = new CommonExecuteResult<string>() { Content = path };
            // Content holds the path even when saving fails; callers must check IsSuccess before
            // using it.
            CommonExecuteResult result = Ouput(path, chDatas, stationInfos, thisPointNameReplaces);
            rs.IsSuccess = result.IsSuccess;
            rs.InnerException = result.InnerException;
            return rs;

        }
        /// <summary>
        /// Runs outPut on a thread-pool thread so the caller can await the export without blocking.
        /// </summary>
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() => outPut());
        }
        /// <summary>
        /// Writes one file per cycle in SelectStartCyc..SelectEndCyc; for cycles 3 to 5 the loop
        /// tries three files, each named by formatting FileNameFormat with the task name and cycle
        /// number.
        /// </summary>
        public CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            ChBLL chBLL = new ChBLL(SelectProject.DBName);
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);

            if (string.IsNullOrEmpty(FileDir))
            {//窗体没赋值,就自行指定
                FileDir = Path.Combine(RootDir, ("temp"));
            }
            long taskId = SelectTask.ID;
            ReportPointNameReplaceBLL pointNameReplaceBLL = new ReportPointNameReplaceBLL(SelectProject.DBName);
            // Unlike the multi-task path, only replacements belonging to this task are loaded.
            pointNameReplaceBLL.List(t => t.TaskId == taskId, out List<ReportPointNameReplace> thisPointNameReplaces);
            for (int cyc = SelectStartCyc; cyc <= SelectEndCyc; cyc++)
            {
                // A file is attempted only when both queries report success; otherwise the cycle
                // is skipped silently.
                if (chBLL.List(c => c.TaskId == taskId && c.CYC == cyc, out List<Ch> l) && cycInfoBLL.List(c => c.TaskId == taskId && c.CYC == cyc, out List<CycInfo> info))
                {
                    var path = GetFileFullName(FileDir, string.Format(FileNameFormat, SelectTask.TaskName, cyc));
                    CommonExecuteResult rsInner = Ouput(path, l, info, thisPointNameReplaces);
                    if (rsInner.IsSuccess)
                    {
                        // The overall result counts as successful once any cycle's file is saved,
                        // and Content lists only the paths that saved.
                        result.IsSuccess = true;
                        result.Content.Add(path);
                    }
                    else
                    {
                        // Only the most recent failure is kept; an earlier cycle's exception is
                        // overwritten by a later one.
                        result.InnerException = rsInner.InnerException;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Writes one workbook: any existing file at the path is deleted first, and if that delete
        /// throws, the exception is returned and no workbook is built.
        /// </summary>
        private CommonExecuteResult Ouput(string fileFullName, List<Ch> chDatas, List<CycInfo> stationInfos, List<ReportPointNameReplace> pnReplaces)
        {
            CommonExecuteResult result = new CommonExecuteResult();
            if (File.Exists(fileFullName))
            {
                try
                {
                    File.Delete(fileFullName);
                }
                catch (Exception ex)
                {
                    result.InnerException = ex;
                    return result;
                }
            }
            EPPlusHelper excel = new EPPlusHelper();
            // Stops here when the helper cannot start, returning its failed result unchanged.
            result = excel.Initial();
            if (!result.IsSuccess) return result;
            int startColumnIndex = 0;
            //循环数据,按台站名称分组
            var stGroup = chDatas.GroupBy(c => c.StationName);
            int sheelIndex = 0;
            foreach (var stDatas in stGroup)
            {
                // Takes the first station info with a matching name; if none matches, the header
                // shows a station height of 0.
                var stationInfo = stationInfos.Find(s => s.STATION_NAME == stDatas.Key);
                // Each sheet's row cursor starts again at 0, and the header, column header and
                // data each advance it past the rows they write.
                int currentRow = startColumnIndex;
                //设定表头
                SetHeader(excel, new HeaderInfo()
                {
                    stationName = stDatas.Key,
                    StartTime = stDatas.Min(t => t.Time),
                    EndTime = stDatas.Max(t => t.Time),
                    StationHeight = stationInfo?.STATION_HIGHT ?? 0
                }, sheelIndex, ref currentRow);
                SetColumnHeader(excel, sheelIndex, ref currentRow);
                //每一组中,按测回号进行循环
                var records = stDatas.GroupBy(c => c.CH).OrderBy(c => c.Key);
                foreach (var chs in records)
                {
                    // Round groups are written one after another, and FillData leaves the cursor
                    // on the row after the group.
                    FillData(excel, chs, chs.Key, sheelIndex, pnReplaces, ref currentRow);
                }
                currentRow += 1;
                // The sheet is named after the station so each station's rounds are found on its
                // own tab.
                excel.SetSheetAlias(stDatas.Key, sheelIndex);
                sheelIndex++;
            }
            // Printer settings are applied once for the whole workbook just before it is saved.
            excel.SetPrinter(true, true);
            return excel.Save(fileFullName);
        }

        //设定表头
        /// <summary>
        /// 路线表头
        /// </summary>
        /// <param name="currentRow">起始行数,返回除去表头之后的行数</param>
        private void SetHeader(EPPlusHelper excel, HeaderInfo headerInfo, int sheelIndex, ref int currentRow)
        {
            excel.SetRangeCellStyle(currentRow, currentRow + 3, 0, 11, sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 0, 11, sheelIndex);
            // The title is written to the fixed cell row 0, column 0, so this header lines up only
            // while each sheet starts at row 0.
            excel.SetCellValue(0, 0, FormatHelper.GetWord("TheStationOutDoorObsReport", new object[] { headerInfo.stationName }), sheelIndex);
            currentRow += 1;//第2行
            // The second and third rows are each split into four merged blocks of three columns
            // (0-2, 3-5, 6-8, 9-11); on this row the last block is merged but left empty.
            excel.MergedRegion(currentRow, currentRow, 0, 2, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("DateObserve") + headerInfo.StartTime.ToString("yyyy/MM/dd"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 3, 5, sheelIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("WeatherTitle"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 6, 8, sheelIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("TemperatureTitle"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 9, 11, sheelIndex);
            currentRow += 1;//第3行

            excel.MergedRegion(currentRow, currentRow, 0, 2, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("StationPointFormat", new object[] { headerInfo.stationName }), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 3, 5, sheelIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("StationHightTitle") + headerInfo.StationHeight.ToString(), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 6, 8, sheelIndex);
            // Start and end times come from the earliest and latest record times of the station,
            // formatted as hours and minutes.
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("StartTimeTitle") + headerInfo.StartTime.ToString("HH:mm"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 9, 11, sheelIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("EndTimeTitle") + headerInfo.EndTime.ToString("HH:mm"), sheelIndex);
            currentRow += 1;//第4行
        }
        //设定列标题
        private void SetColumnHeader(EPPlusHelper excel, int sheelIndex, ref int currentRow)
        {
            excel.SetRangeCellStyle(currentRow, currentRow + 2, 0, 11, sheelIndex);
            // Columns 0 to 2 span both header rows; columns 3 to 11 instead put a title on the
            // first row and its unit on the second.
            excel.MergedRegion(currentRow, currentRow + 1, 0, 0, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("Loop"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 1, 1, sheelIndex);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("TargetPointHeader"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 2, 2, sheelIndex);
            excel.SetCellValue(currentRow, 2, FormatHelper.GetWord("Drive_letter_header"), sheelIndex);

            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("Horizontal_dial_reading"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 3, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 4, " 2C ", sheelIndex);
            excel.SetCellValue(currentRow + 1, 4, "(″)", sheelIndex);
            excel.SetCellValue(currentRow, 5, FormatHelper.GetWord("Steering_value_of_the_dial_header"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 5, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("ZeroDirectionValue"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 6, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 7, FormatHelper.GetWord("Vertical_disk_reading"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 7, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 8, " i ", sheelIndex);
            excel.SetCellValue(currentRow + 1, 8, "(″)", sheelIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("ZenithAngleHeader"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 9, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 10, FormatHelper.GetWord("HorizontalDistanceHeader"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 10, "(m)", sheelIndex);
            excel.SetCellValue(currentRow, 11, FormatHelper.GetWord("HorizontalDistanceHeader"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 11, "(m)", sheelIndex);
            // Moves the cursor past the two header rows so data begins directly below them.
            currentRow += 2;
            excel.AutoFitCellSize(currentRow + 1, currentRow + 1, 0, 11, sheelIndex);
        }
        //写入数据
        private void FillData(EPPlusHelper excel, IEnumerable<Ch> chs, int chIndex, int sheelIndex, List<ReportPointNameReplace> reportPointNameReplaces, ref int currentRow)
        {
            //合并测回列
            excel.SetRangeCellStyle(currentRow, currentRow + chs.Count() * 2 - 1, 0, 11, sheelIndex);
            // Each record takes two rows (face L, then face R), so a round with 3 points merges
            // the round column over 6 rows, from currentRow to currentRow + 5.
            excel.MergedRegion(currentRow, currentRow + chs.Count() * 2 - 1, 0, 0, sheelIndex);
            // The round number shown is the CH key plus one, so CH 0 appears as round 1.
            excel.SetCellValue(currentRow, 0, chIndex + 1, sheelIndex);

            foreach (var item in chs)
            {
                // The first replacement whose source name matches is used; with no match the
                // original point name is printed.
                var replaceItem = reportPointNameReplaces.FirstOrDefault(t => t.SourcePointName == item.POINT_NAME);
                excel.MergedRegion(currentRow, currentRow + 1, 1, 1, sheelIndex);
                excel.SetCellValue(currentRow, 1, replaceItem == null ? item.POINT_NAME : replaceItem.TargetPointName, sheelIndex);
                excel.SetCellValue(currentRow, 2, "L", sheelIndex);
                excel.SetCellValue(currentRow, 3, item.L_Har, sheelIndex);
                excel.SetCellValue(currentRow + 1, 2, "R", sheelIndex);
                excel.SetCellValue(currentRow + 1, 3, item.R_Har, sheelIndex);
                // Columns 4, 5, 6, 8, 9 and 11 hold per-point values and are merged across the L
                // and R rows, while columns 3, 7 and 10 show a separate value per face.
                excel.MergedRegion(currentRow, currentRow + 1, 4, 4, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 5, 5, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 6, 6, sheelIndex);
                excel.SetCellValue(currentRow, 4, item.DoubleC, sheelIndex, "0.00");
                excel.SetCellValue(currentRow, 5, item.AvgHar, sheelIndex);
                // Only the zero-direction value is converted here from decimal degrees to an angle
                // string; the other angle fields are written as stored.
                excel.SetCellValue(currentRow, 6, FormatHelper.DegreeAngToStringAng(item.Azimuth), sheelIndex);
                excel.SetCellValue(currentRow, 7, item.L_Var, sheelIndex);
                excel.SetCellValue(currentRow + 1, 7, item.R_Var, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 8, 8, sheelIndex);
                excel.SetCellValue(currentRow, 8, item.IndexError, sheelIndex, "0.00");
                excel.MergedRegion(currentRow, currentRow + 1, 9, 9, sheelIndex);
                excel.SetCellValue(currentRow, 9, item.AvgVar, sheelIndex);
                // The per-face horizontal distance is derived from that face's slope distance and
                // its vertical reading parsed into degrees.
                excel.SetCellValue(currentRow, 10, item.L_SD.GetHD(item.L_Var.ParseAngleToDegree()), sheelIndex);
                excel.SetCellValue(currentRow + 1, 10, item.R_SD.GetHD(item.R_Var.ParseAngleToDegree()), sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 11, 11, sheelIndex);
                // The averaged horizontal distance uses the averaged slope distance and averaged
                // vertical angle and is shown to four decimals.
                excel.SetCellValue(currentRow, 11, item.dAvgSD.GetHD(item.dAvgVar), sheelIndex, "0.0000");
                // Advances past this point's two rows so the next point starts directly beneath
                // it.
                currentRow += 2;
            }
            // Column sizes are refit from row 3 to the current row after each round group.
            excel.AutoFitCellSize(3, currentRow, 0, 11, sheelIndex);
        }
        /// <summary>
        /// Carries the values SetHeader prints: station name, time span of the station's records
        /// and station height.
        /// </summary>
        class HeaderInfo
        {
            public string stationName { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public double StationHeight { get; set; }
        }
    }
    /// <summary>
    /// Inherits all of ChReport's export behaviour unchanged and adds only the ISaveAs interface.
    /// </summary>
    public class SaveAsChReport : ChReport, OperationBLL.SaveAs.ISaveAs
    {
    }
}

/*
 * Writes a traverse observation notebook to Excel. Observation records from the data provider are
 * grouped by station name, and each station, in name order, gets its own table starting at row 0
 * of a fresh sheet. A three-row station header and a two-row column header are handed to
 * ExcelTableSplitter as its SetTableHeader callback. Within a station, records are grouped by CH
 * into loops; each record fills two rows (faces L and R), and the loop number goes into a merged
 * first column spanning that loop's rows. currentRow and sheetIndex are shared by ref across all
 * these steps. OutPut runs Output on a worker thread and wraps the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.Excel;
using QuariLor;
using QuariLor.TraverseNet.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 导线观测手簿的报表
    /// </summary>
    public class ChExcel : ExcelReportHandler, ITraverseReport, OperationBLL.SaveAs.ISaveAs
    {
        #region Props

        /// <summary>
        /// 是否在方便打印的同时，节约纸张的消耗
        /// </summary>
        public bool IsUserPrinter { get; set; } = true;

        /// <summary>
        /// 每个Sheet的行数
        /// </summary>
        public int MaxRowOfEachSheet { get; set; } = 34;

        /// <summary>
        /// 导线数据提供器
        /// </summary>
        public ITraverseDataProvider DataProvider { get; set; }
        #endregion
        #region Constructor
        public ChExcel()
        {
            Name = FormatHelper.GetWord("Wire_measurement_observation_notebook");
            Introduce = FormatHelper.GetWord("Traverse_Observation_Handbook");
        }
        #endregion

        /// <summary>
        /// 输出导线观测手簿Excel报表
        /// </summary>
        /// <param name="fileFullName">输出文件的全文名</param>
        /// <returns></returns>
        public CommonExecuteResult Output(string fileFullName)
        {
            var chDatas = DataProvider.GetChDatas();
            var stationInfos = DataProvider.GetStationInfos();

            // An existing file is removed first; if the delete throws, the exception is returned
            // as a failed result before any workbook is created.
            if (File.Exists(fileFullName))//如果存在则先删除已有的文件
            {
                try
                {
                    File.Delete(fileFullName);
                }
                catch (Exception e)
                {
                    return new CommonExecuteResult(e);
                }
            }

            //调用EPPlus初始化Excel
            EPPlusHelper excel = new EPPlusHelper();
            var initRes = excel.Initial();
            if (!initRes.IsSuccess)
            {
                return initRes;
            }
            // One table per distinct StationName; each group holds every observation record of
            // that station.
            var stGroups = chDatas.GroupBy(c => c.StationName);
            int currentRow = 0;
            int sheetIndex = 0;

            foreach (var stDatas in stGroups.OrderBy(s => s.Key))
            {
                // Find yields null when the station has no info record, and the header then falls
                // back to a station height of 0 through ?. and ??.
                var st = stationInfos.Find(s => s.STATION_NAME == stDatas.Key);

                // Twelve columns of weight 1 match the twelve columns 0–11 used below.
                // UseRowsCountPerData is 2 because FillOneChData writes two rows per record.
                ExcelTableSplitter me = new ExcelTableSplitter(excel,
                    Enumerable.Repeat(1, 12).ToArray(), 1, 4)
                { IsUserPrinter = IsUserPrinter, MaxRowOfEachSheet = MaxRowOfEachSheet, UseRowsCountPerData = 2 };

                // The callback writes the station header (3 rows) and column header (2 rows) and
                // returns the next free row; starting at row 0 it returns 5. Start and end times
                // are the earliest and latest Time in this station's records.
                me.SetTableHeader = (row, shtIndex, exl) =>
                {
                    SetHeader(exl, new HeaderInfo() { stationName = stDatas.Key, StartTime = stDatas.Min(t => t.Time), EndTime = stDatas.Max(t => t.Time), StationHeight = st?.STATION_HIGHT ?? 0 }, shtIndex, ref row);
                    SetColumnHeader(exl, shtIndex, ref row);
                    return row;
                };
                me.StartTable(ref currentRow, ref sheetIndex);

                // Loops are written in ascending CH order.
                var chGroup = stDatas.GroupBy(c => c.CH).OrderBy(c => c.Key);

                foreach (var chData in chGroup)
                {
                    FillOneChData(excel, me, chData, chData.Key, ref sheetIndex, ref currentRow);
                }
                me.FinishTable(currentRow, sheetIndex);//只是设定一些边框和格式，不影响currentRow和sheetIndex的引用

                // Each station starts on the next sheet index at row 0, so stations never share a
                // sheet.
                ++sheetIndex;
                currentRow = 0;
            }

            excel.SetPrinter(true, true);//设置打印属性
            return excel.Save(fileFullName);
        }


        /// <summary>
        /// Values shown in one station's header block.
        /// </summary>
        private class HeaderInfo
        {
            public string stationName { get; set; }

            public DateTime StartTime { get; set; }

            public DateTime EndTime { get; set; }

            public double StationHeight { get; set; }
        }

        /// <summary>
        /// 填充表头部分
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="headerInfo"></param>
        /// <param name="sheelIndex"></param>
        /// <param name="currentRow"></param>
        private static void SetHeader(EPPlusHelper excel, HeaderInfo headerInfo, int sheelIndex, ref int currentRow)
        {
            excel.SetRangeCellStyle(currentRow, currentRow + 3, 0, 11, sheelIndex);

            // The title row is merged across all twelve columns, 0 to 11.
            excel.MergedRegion(currentRow, currentRow, 0, 11, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("TheStationOutDoorObsReport", headerInfo.stationName), sheelIndex);
            currentRow++;

            // The second row holds four blocks of three merged columns: date, weather label,
            // temperature label, and a last block that gets no value.
            excel.MergedRegion(currentRow, currentRow, 0, 2, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("DateObserve") + headerInfo.StartTime.ToString("yyyy/MM/dd"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 3, 5, sheelIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("WeatherTitle"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 6, 8, sheelIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("TemperatureTitle"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 9, 11, sheelIndex);
            currentRow++;

            // The third row shows station, instrument height, and the start and end times as
            // HH:mm.
            excel.MergedRegion(currentRow, currentRow, 0, 2, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("StationPointFormat", headerInfo.stationName), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 3, 5, sheelIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("StationHightTitle") + headerInfo.StationHeight.ToString(), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 6, 8, sheelIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("StartTimeTitle") + headerInfo.StartTime.ToString("HH:mm"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow, 9, 11, sheelIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("EndTimeTitle") + headerInfo.EndTime.ToString("HH:mm"), sheelIndex);
            // On return currentRow is three rows past its entry value.
            currentRow++;
        }

        /// <summary>
        /// 设置列标题
        /// </summary>
        /// <param name="excel"></param>
        /// <param name="sheelIndex"></param>
        /// <param name="currentRow"></param>
        private static void SetColumnHeader(EPPlusHelper excel, int sheelIndex, ref int currentRow)
        {
            excel.SetRangeCellStyle(currentRow, currentRow + 2, 0, 11, sheelIndex);

            //第一行标题
            excel.MergedRegion(currentRow, currentRow + 1, 0, 0, sheelIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("Loop"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 1, 1, sheelIndex);
            excel.SetCellValue(currentRow, 1, FormatHelper.GetWord("TargetPoint"), sheelIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 2, 2, sheelIndex);
            excel.SetCellValue(currentRow, 2, FormatHelper.GetWord("Drive_position"), sheelIndex);
            excel.SetCellValue(currentRow, 3, FormatHelper.GetWord("Horizontal_dial_reading"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 3, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 4, "2C", sheelIndex);
            excel.SetCellValue(currentRow + 1, 4, "(″)", sheelIndex);
            excel.SetCellValue(currentRow, 5, FormatHelper.GetWord("Value_of_the_degree_disk"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 5, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 6, FormatHelper.GetWord("ToZeroDirectionValue"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 6, "(° ′ ″)", sheelIndex);

            excel.SetCellValue(currentRow, 7, FormatHelper.GetWord("Vertical_disk_reading"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 7, "(° ′ ″)", sheelIndex);
            excel.SetCellValue(currentRow, 8, "i", sheelIndex);
            excel.SetCellValue(currentRow + 1, 8, "(″)", sheelIndex);
            excel.SetCellValue(currentRow, 9, FormatHelper.GetWord("ZenithAngle"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 9, "(° ′ ″)", sheelIndex);

            excel.SetCellValue(currentRow, 10, FormatHelper.GetWord("HorizontalDistanceReadData"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 10, "(m)", sheelIndex);
            excel.SetCellValue(currentRow, 11, FormatHelper.GetWord("HorizontalDistance"), sheelIndex);
            excel.SetCellValue(currentRow + 1, 11, "(m)", sheelIndex);

            excel.AutoFitCellSize(currentRow, currentRow, 0, 11, sheelIndex);
            // Leaves currentRow on the first data row below the two header rows.
            currentRow += 2;
        }


        /// <summary>
        /// Writes one loop's records, two rows each, then merges column 0 over the loop's rows and
        /// writes the loop number chIndex + 1, so CH 0 is shown as 1.
        /// </summary>
        private static void FillOneChData(EPPlusHelper excel, ExcelTableSplitter cexcel, IEnumerable<BaseCh> chs, int chIndex, ref int sheelIndex, ref int currentRow)
        {
            // Top row of this loop's merged column-0 block on the current sheet. It is moved when
            // the table continues on a new sheet.
            int firstRow = currentRow;

            // Runs when the splitter moves to a new sheet. If row still equals firstRow, nothing
            // of this loop was written on the old sheet, so only firstRow is moved. Otherwise the
            // part already written (firstRow to row − 1) is styled, merged in column 0 and
            // labelled with the loop number. In both cases firstRow becomes the first data row
            // below the repeated headers on the new sheet.
            cexcel.OnNewSheetCreate = (row, sheet) =>
                {
                    if (row == firstRow)//如果当前行和第一行一样，表示刚开始新的表；
                    {
                        //那么需要重新设定fristRow（针对第二三…… 新Sheet）
                        firstRow = cexcel.HeaderRowsCount + cexcel.TitleRowsCount;
                    }
                    else
                    {
                        //否则，表示已经填充过了数据，进入下一张新Sheet，需要设定格式
                        excel.SetRangeCellStyle(firstRow, row - 1, 0, 11, sheet);
                        excel.MergedRegion(firstRow, row - 1, 0, 0, sheet);
                        excel.SetCellValue(firstRow, 0, chIndex + 1, sheet);
                        //那么需要重新设定fristRow（针对第二三…… 新Sheet）
                        firstRow = cexcel.HeaderRowsCount + cexcel.TitleRowsCount;
                    }
                };
            foreach (var ch in chs)
            {
                // This write goes through the splitter first, taking row and sheet by ref. If the
                // splitter changes row or sheet, every later write of this record uses the updated
                // position.
                cexcel.SetCellValue(ref currentRow, 1, ch.POINT_NAME, ref sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 1, 1, sheelIndex);

                // Face L readings go on the record's first row and face R on the second.
                excel.SetCellValue(currentRow, 2, "L", sheelIndex);
                excel.SetCellValue(currentRow, 3, ch.L_Har, sheelIndex);

                excel.SetCellValue(currentRow + 1, 2, "R", sheelIndex);
                excel.SetCellValue(currentRow + 1, 3, ch.R_Har, sheelIndex);

                // 2C, mean reading and direction value apply to the pair, so each is merged over
                // both rows.
                excel.MergedRegion(currentRow, currentRow + 1, 4, 4, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 5, 5, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 6, 6, sheelIndex);

                excel.SetCellValue(currentRow, 4, ch.DoubleC, sheelIndex, "0.00");
                excel.SetCellValue(currentRow, 5, ch.AvgHar, sheelIndex);
                // Azimuth is held in degrees and converted to an angle string for display.
                excel.SetCellValue(currentRow, 6, FormatHelper.DegreeAngToStringAng(ch.Azimuth), sheelIndex);

                excel.SetCellValue(currentRow, 7, ch.L_Var, sheelIndex);
                excel.SetCellValue(currentRow + 1, 7, ch.R_Var, sheelIndex);

                excel.MergedRegion(currentRow, currentRow + 1, 8, 8, sheelIndex);
                excel.SetCellValue(currentRow, 8, ch.IndexError, sheelIndex, "0.00");
                excel.MergedRegion(currentRow, currentRow + 1, 9, 9, sheelIndex);
                excel.SetCellValue(currentRow, 9, ch.AvgVar, sheelIndex);

                // Each face's horizontal distance comes from its slope distance and its vertical
                // reading parsed to degrees. Column 11 shows their mean, e.g. l = 100.0010 and r =
                // 100.0030 give 100.0020.
                var l = AngCoordCaculater.GetHD(ch.L_SD, FormatHelper.ParseAngleToDegree(ch.L_Var));
                var r = AngCoordCaculater.GetHD(ch.R_SD, FormatHelper.ParseAngleToDegree(ch.R_Var));
                excel.SetCellValue(currentRow, 10, l, sheelIndex);
                excel.SetCellValue(currentRow + 1, 10, r, sheelIndex);
                excel.MergedRegion(currentRow, currentRow + 1, 11, 11, sheelIndex);
                excel.SetCellValue(currentRow, 11, (l + r) / 2, sheelIndex, "0.0000");

                // Moves on to the two rows of the next record.
                currentRow += 2;
            }

            // Closes the rows written on the final sheet. Any earlier part of this loop on a
            // previous sheet was already closed by the new-sheet callback.
            excel.SetRangeCellStyle(firstRow, currentRow - 1, 0, 11, sheelIndex);

            excel.MergedRegion(firstRow, currentRow - 1, 0, 0, sheelIndex);
            excel.SetCellValue(firstRow, 0, chIndex + 1, sheelIndex);

            // The range ends at currentRow, one row past the last record row.
            excel.AutoFitCellSize(firstRow, currentRow, 0, 11, sheelIndex);
        }


        /// <summary>
        /// Output is synchronous, so Task.Run keeps the workbook generation off the caller's
        /// thread.
        /// </summary>
        public async Task<CommonExecuteResult<System.Collections.Generic.List<string>>> OutPut()
        {
            return await Task.Run(() => outPut());
        }

        private CommonExecuteResult<System.Collections.Generic.List<string>> outPut()
        {
            CommonExecuteResult<System.Collections.Generic.List<string>> res = new CommonExecuteResult<System.Collections.Generic.List<string>>();
            res.Content = new System.Collections.Generic.List<string>();
            // FileName is added below whether or not Output succeeded. Callers must check
            // IsSuccess.
            var outputRes = Output(FileName);
            res.IsSuccess = outputRes.IsSuccess;
            res.InnerException = outputRes.InnerException;
            res.Content.Add(FileName);
            return res;
        }
    }
}

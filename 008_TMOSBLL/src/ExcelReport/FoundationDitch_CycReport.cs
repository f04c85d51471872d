/*
 * Builds one Excel workbook per monitoring cycle for a foundation-pit task, covering the cycles
 * from SelectStartCyc to SelectEndCyc, and saves each one to FileDir. Alarm limits are first
 * resolved once for every point in the task's report team. For each cycle, listCycEx then merges
 * that cycle's records with those limits, with the previous cycle's coordinates and with
 * control-point flags, producing a list of CycEx rows. outPut writes three stacked sections with
 * that list: coordinates and offsets, per-direction maxima with missing points and contact
 * details, and raw observations with operating condition and alarm thresholds. Every Set/Fill step
 * shares one running row index passed by ref, so the calls must run in the order shown. UserData
 * is loaded from a text file on construction and written back there when it parses into at least
 * three fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using QuariLor.TraverseNet.Adjust;
using QuariLor;
using TMOS_DAL.MODEL;
using TMOS_BLL;

namespace TMOS_BLL.ExcelReport
{
    public class FoundationDitch_CycReport : ExcelReportHandler, IExcelReportHandler, OperationBLL.SaveAs.ISaveAs
    {
        /// <summary>
        /// Path of the text file that holds UserData between runs. It is read in the constructor
        /// and rewritten by SetRemark2.
        /// </summary>
        private string userDataFile;
        /// <summary>
        /// Sets the report's display texts and base-class flags, then preloads UserData from
        /// userDataFile. If the read fails, UserData keeps whatever value the base class gave it.
        /// </summary>
        public FoundationDitch_CycReport()
        {
            userDataFile = Path.Combine(RootDir, "PReport", "FoundationReportUserData.txt");
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "基坑日报.png");

            Name = FormatHelper.GetWord("FoundationPeriodReport");
            Alias = FormatHelper.GetWord("FoundationPeriodReport");
            FileNameFormat = FormatHelper.GetWord("Foundation_report_filename_format");
            UserDataTips = FormatHelper.GetWord("FoundationDitchCycReportUserDataTips");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = true;
            NeedSelectPoints = false;
            NeedUserData = true;
            RemoveDBNullRow = false;
            EnableRemoveNullRow = true;
            string userData, wrongMsg;
            // wrongMsg is not used here. A missing or unreadable file only leaves UserData unset.
            var isSuccess = AlveTix.FileHelper.ReadString(userDataFile, out userData,out wrongMsg);
            if(isSuccess)
            {
                UserData = userData;
            }
        }
        /// <summary>
        /// Runs the synchronous outPut on a thread-pool task so the caller can await it without
        /// blocking.
        /// </summary>
        public async System.Threading.Tasks.Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await System.Threading.Tasks.Task.Run<CommonExecuteResult<List<string>>>(() =>
            {
                return outPut();
            });
        }
        /// <summary>
        /// Produces one workbook per cycle and returns the saved file paths. IsSuccess becomes true
        /// as soon as at least one file is saved. InnerException is set only when one of the two
        /// up-front lookups fails. Cycles that fail to load, that have no rows, or that fail to
        /// initialise or save are skipped silently.
        /// </summary>
        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            // Resolves the alarm limits, and with them the ordered point list, once for all
            // cycles, because listCycEx builds one CycEx per entry of this list.
            var status = listAllPointAlarmValues(out List<PointAlarmValue> pointAlarmValues);//对所有报警值数据进行二次加工
            if (!status.IsSuccess)
            {
                result.InnerException = status.InnerException;
                return result;
            }
            // The point name/ID table is loaded once and used by listCycEx to mark control points.
            PointNameIDBLL pointNameIDBLL = new PointNameIDBLL(SelectProject.DBName);
            if (!pointNameIDBLL.ListAll(out List<PointNameID> pointNameIDList))
            {
                result.InnerException = pointNameIDBLL.LastException;
                return result;
            }
            // The range is inclusive at both ends. For example, SelectStartCyc 3 and SelectEndCyc
            // 5 attempt cycles 3, 4 and 5, each producing its own file.
            for (int thisCyc = SelectStartCyc; thisCyc <= SelectEndCyc; thisCyc++)
            {
                if (!listCycEx(thisCyc, pointAlarmValues, pointNameIDList, out List<CycEx> Cycs))
                {
                    continue;
                }
                if (Cycs.Count < 1)
                {
                    continue;
                }
                DateTime thisTime;
                // The report date is the time of the first point measured in this cycle. If no
                // point has a record, there is no date to show, so the cycle is skipped.
                if (Cycs.Exists(s => s.ThisCyc != null))
                {
                    thisTime = Cycs.First(s => s.ThisCyc != null).ThisCyc.Time;
                }
                else
                {
                    continue;
                }
                // Each cycle gets a fresh workbook that is disposed at the end of the using block,
                // whether or not the save succeeded.
                using (AlveTix.Excel.EPPlusHelper npoiExcel = new AlveTix.Excel.EPPlusHelper())
                {
                    var status1 = npoiExcel.Initial();
                    if (!status1.IsSuccess)
                    {
                        continue;
                    }
                    // Running row cursor shared by all the section writers. Each one starts at the
                    // current value and leaves it on the row where the next section may start.
                    int currentRowIndex = 0;
                    SetHeader1(npoiExcel, thisCyc, thisTime, 0, ref currentRowIndex);
                    FillData1(npoiExcel, Cycs, 0, ref currentRowIndex);
                    SetRemark1(npoiExcel, 0, ref currentRowIndex);
                    SetHeader2(npoiExcel, 0, ref currentRowIndex);
                    FillData2(npoiExcel, Cycs, 0, ref currentRowIndex);
                    SetRemark2(npoiExcel, Cycs, 0, ref currentRowIndex);
                    SetHeader3(npoiExcel, 0, ref currentRowIndex);
                    FillData3(npoiExcel, Cycs, 0, ref currentRowIndex);
                    SetRemark3(npoiExcel, Cycs, 0, ref currentRowIndex);
                    // The file name comes from FileNameFormat with {0} as the task name and {1} as
                    // the cycle number, placed under FileDir.
                    string fileName = GetFileFullName(FileDir, string.Format(FileNameFormat, SelectTask.TaskName, thisCyc));
                    npoiExcel.SetPrinter(true, true);
                    var SaveStatus = npoiExcel.Save(fileName);
                    if (SaveStatus.IsSuccess)
                    {
                        result.Content.Add(fileName);
                        result.IsSuccess = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 设置表头1
        /// </summary>
        /// <param name="npoiExcel"></param>
        /// <param name="Cyc"></param>
        /// <param name="dateTime"></param>
        /// <param name="sheetIndex">sheet序号</param>
        /// <param name="currentRowIndex">当前行索引</param>
        private void SetHeader1(AlveTix.Excel.EPPlusHelper npoiExcel, int Cyc, DateTime dateTime, int sheetIndex, ref int currentRowIndex)
        {
            // Layout of this header block: the title sits on the current row, merged across
            // columns 0–13. A two-row header follows, with column 0 for the point name, 1–3 for
            // the previous XYZ, 4–6 for the current XYZ, 7–8 for the current offset, 9–10 for the
            // rate, 11–12 for the cumulative offset and 13 for the state.
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 0, 13, sheetIndex);
            // The title is the localized task/cycle text followed by the cycle date in yyyy/MM/dd
            // form.
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("ThePeroidOfTaskFormat",SelectTask.TaskName, Cyc) + dateTime.ToString("yyyy/MM/dd"), sheetIndex, null);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 13, sheetIndex, npoiExcel.TITLE_CELL_STYLE);
            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 0, 0, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 0, FormatHelper.GetWord("PointName"), sheetIndex, null);

            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 1, 1, 3, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 1, FormatHelper.GetWord("Last_time_coordinates_header"), sheetIndex, null);
            // FillData1 writes E under X and N under Y, matching the first remark line in
            // SetRemark1.
            npoiExcel.SetCellValue(currentRowIndex + 2, 1, "   X   ", sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 2, "   Y   ", sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 3, "   Z   ", sheetIndex, null);

            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 1, 4, 6, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 4, FormatHelper.GetWord("ThisCoordinateMHeader"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 4, "   X   ", sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 5, "   Y   ", sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 6, "   Z   ", sheetIndex, null);
            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 1, 7, 8, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 7, FormatHelper.GetWord("CurrentOffsetMmHeader"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 7, FormatHelper.GetWord("HorizontalHeader"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 8, FormatHelper.GetWord("SettlementHeader"), sheetIndex, null);
            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 1, 9, 10, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 9, FormatHelper.GetWord("Rate_of_change_mm_per_day"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 9, FormatHelper.GetWord("HorizontalHeader"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 10, FormatHelper.GetWord("SettlementHeader"), sheetIndex, null);
            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 1, 11, 12, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 11, FormatHelper.GetWord("CumulativeOffsetMm"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 11, FormatHelper.GetWord("HorizontalHeader"), sheetIndex, null);
            npoiExcel.SetCellValue(currentRowIndex + 2, 12, FormatHelper.GetWord("SettlementHeader"), sheetIndex, null);
            npoiExcel.MergedRegion(currentRowIndex + 1, currentRowIndex + 2, 13, 13, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex + 1, 13, FormatHelper.GetWord("MonitorPointStateHeader"), sheetIndex, null);

            npoiExcel.SetRangeCellStyle(currentRowIndex + 1, currentRowIndex + 2, 0, 13, sheetIndex, 0);
            // Skips the title row and both header rows. For example, starting at 0, data begins on
            // row 3.
            currentRowIndex = currentRowIndex + 3;
        }
        /// <summary>
        /// Writes one row per non-control point that has a record in this cycle. Control points and
        /// points without a record are left out, so the row count can be smaller than cycs.Count.
        /// </summary>
        private void FillData1(AlveTix.Excel.EPPlusHelper npoiExcel, List<CycEx> cycs, int sheetIndex, ref int currentRowIndex)
        {
            int beginRowIndex = currentRowIndex;
            // jzFormat applies the project's coordinate precision and bhFormat applies its
            // variation precision. Coordinates and offsets therefore round differently.
            string jzFormat = GetExcelFormat(SelectProject.NCoordinatePre);
            string bhFormat = GetExcelFormat(SelectProject.NVariationPre);
            foreach (var cyc in cycs)
            {
                if (cyc.IsControlPoint == 1)
                {
                    continue;
                }
                if (cyc.ThisCyc == null) continue;
                if (RemoveDBNullRow && cyc.State == State.Missing)
                {
                    continue;
                }
                npoiExcel.SetCellValue(currentRowIndex, 0, cyc.PointName, sheetIndex);
                // The previous coordinates exist only when listCycEx found the point in cycle
                // thisCyc−1. Otherwise columns 1–3 stay empty, which always happens for cycle 0.
                if (cyc.LastE != null)
                {
                    npoiExcel.SetCellValue(currentRowIndex, 1, cyc.LastE.Value, sheetIndex, jzFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 2, cyc.LastN.Value, sheetIndex, jzFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 3, cyc.LastZ.Value, sheetIndex, jzFormat);
                }
                if (cyc.State != State.Missing)
                {
                    npoiExcel.SetCellValue(currentRowIndex, 4, cyc.ThisCyc.E, sheetIndex, jzFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 5, cyc.ThisCyc.N, sheetIndex, jzFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 6, cyc.ThisCyc.Z, sheetIndex, jzFormat);

                    // The horizontal offset, rate and cumulative columns take only the N component
                    // (This_dN, This_dNspd, Ac_dN). E is not used here.
                    npoiExcel.SetCellValue(currentRowIndex, 7, cyc.ThisCyc.This_dN, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 8, cyc.ThisCyc.This_dZ, sheetIndex, bhFormat);

                    npoiExcel.SetCellValue(currentRowIndex, 9, cyc.ThisCyc.This_dNspd, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 10, cyc.ThisCyc.This_dZspd, sheetIndex, bhFormat);

                    npoiExcel.SetCellValue(currentRowIndex, 11, cyc.ThisCyc.Ac_dN, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 12, cyc.ThisCyc.Ac_dZ, sheetIndex, bhFormat);
                }
                else
                {
                    npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 1, 12, sheetIndex, 0);
                }
                // State text priority follows the enum value set by listCycEx. That code lets
                // AcOverFlow override ThisOverFlow, so only one label appears per row.
                string stateStr = cyc.State == State.Missing ? FormatHelper.GetWord("Cn88AB906E6321") :
                    cyc.State == State.AcOverFlow ? FormatHelper.GetWord("CumulativeOverrun") :
                    cyc.State == State.ThisOverFlow ? FormatHelper.GetWord("This_time_exceeding_the_limit") :
                    FormatHelper.GetWord("NormalHeader");
                npoiExcel.SetCellValue(currentRowIndex, 13, stateStr, sheetIndex);
                currentRowIndex++;
            }
            // Column widths are fitted only over the data rows just written, for columns 0–6 and
            // the state column 13.
            npoiExcel.AutoFitCellSize(beginRowIndex, currentRowIndex - 1, 0, 6, sheetIndex);
            npoiExcel.AutoFitCellSize(beginRowIndex, currentRowIndex - 1, 13, 13, sheetIndex);
        }

        /// <summary>
        /// Writes the first remark block. The label is merged vertically in column 0, and a
        /// three-line note is merged across columns 1–13 beside it.
        /// </summary>
        private void SetRemark1(AlveTix.Excel.EPPlusHelper npoiExcel, int sheetIndex, ref int currentRowIndex)
        {
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex + 3, 0, 0, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 3, 0, 0, sheetIndex, 0);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex + 3, 1, 13, sheetIndex);

            npoiExcel.SetCellValue(currentRowIndex, 1, string.Join(Environment.NewLine,
                "1.X方向对应E方向，Y方向对应N方向；",
                "2.平面偏移量取断面N方向；",
                "3.变化速率取本次变化速率；"), sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 3, 1, 13, sheetIndex, npoiExcel.REMARK_CELL_STYLE);
            // Moves the cursor forward before SetHeader2, which adds two more rows of spacing
            // before its own header.
            currentRowIndex += 3;
        }

        /// <summary>
        /// Starts two rows below the cursor. It writes a group header row with four merged column
        /// pairs, then a sub-header row of point name and value under each pair, and leaves the
        /// cursor on the first data row.
        /// </summary>
        private void SetHeader2(AlveTix.Excel.EPPlusHelper npoiExcel, int sheetIndex, ref int currentRowIndex)
        {
            currentRowIndex += 2;
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 1, 2, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("The_maximum_value_of_this_change_header"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 3, 4, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("Maximum_cumulative_change_header"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 5, 6, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("The_maximum_rate_of_change_this_time_header"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 7, 8, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 7, FormatHelper.GetWord("Maximum_cumulative_rate_of_change_header"), sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 8, sheetIndex, 0);
            currentRowIndex++;
            npoiExcel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("PointName"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("DistanceValueMm"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("PointName"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 4, FormatHelper.GetWord("DistanceValueMm"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("PointName"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 6, FormatHelper.GetWord("ValueOfMMperDay"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 7, FormatHelper.GetWord("PointName"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("ValueOfMMperDay"), sheetIndex);
            currentRowIndex++;
        }

        /// <summary>
        /// Writes two summary rows: horizontal (N) on the first and settlement (Z) on the second.
        /// Each row names the point with the largest absolute current change and the point with the
        /// largest absolute cumulative change. Every point with a record in this cycle is
        /// considered, including control points.
        /// </summary>
        private void FillData2(AlveTix.Excel.EPPlusHelper npoiExcel, List<CycEx> cycs, int sheetIndex, ref int currentRowIndex)
        {
            // If every value is 0, or no point has a record, these names stay as the localized
            // "Empty" word and the values stay 0.
            string dnName = FormatHelper.GetWord("Empty");
            string dzName = FormatHelper.GetWord("Empty");
            string acdnName = FormatHelper.GetWord("Empty");
            string acdzName = FormatHelper.GetWord("Empty");
            double dN = 0;
            double dZ = 0;
            double acdN = 0;
            double acdZ = 0;
            double dNspd = 0;
            double dZspd = 0;
            double acdNspd = 0;
            double acdZspd = 0;
            string bhFormat = GetExcelFormat(SelectProject.NVariationPre);
            foreach (var cyc in cycs)
            {
                if (cyc.ThisCyc == null) continue;
                // The comparison uses absolute values, but the stored value keeps its sign, and a
                // strict > keeps the first point on ties. For example, This_dN values of 2.5 and
                // then −3.2 give dN = −3.2 for the second point.
                if (Math.Abs(cyc.ThisCyc.This_dN) > Math.Abs(dN))
                {
                    dnName = cyc.PointName;
                    dN = cyc.ThisCyc.This_dN;
                    // The rate stored is the rate of the point that has the maximum change, not
                    // the largest rate overall. That is why the rate columns reuse dnName, dzName
                    // and so on.
                    dNspd = cyc.ThisCyc.This_dNspd;
                }
                if (Math.Abs(cyc.ThisCyc.Ac_dN) > Math.Abs(acdN))
                {
                    acdnName = cyc.PointName;
                    acdN = cyc.ThisCyc.Ac_dN;
                    acdNspd = cyc.ThisCyc.Ac_dNspd;
                }
                if (Math.Abs(cyc.ThisCyc.This_dZ) > Math.Abs(dZ))
                {
                    dzName = cyc.PointName;
                    dZ = cyc.ThisCyc.This_dZ;
                    dZspd = cyc.ThisCyc.This_dZspd;
                }
                if (Math.Abs(cyc.ThisCyc.Ac_dZ) > Math.Abs(acdZ))
                {
                    acdzName = cyc.PointName;
                    acdZ = cyc.ThisCyc.Ac_dZ;
                    acdZspd = cyc.ThisCyc.Ac_dZspd;
                }
            }
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Horizontal_displacement"), sheetIndex);

            npoiExcel.SetCellValue(currentRowIndex, 1, dnName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 2, dN, sheetIndex, bhFormat);

            npoiExcel.SetCellValue(currentRowIndex, 3, acdnName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 4, acdN, sheetIndex, bhFormat);

            // Columns 5–8 repeat the point names from columns 1–4 alongside the rates captured
            // with them.
            npoiExcel.SetCellValue(currentRowIndex, 5, dnName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 6, dNspd, sheetIndex, bhFormat);

            npoiExcel.SetCellValue(currentRowIndex, 7, acdnName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 8, acdNspd, sheetIndex, bhFormat);

            currentRowIndex += 1;

            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("SettlementHeader"), sheetIndex);


            npoiExcel.SetCellValue(currentRowIndex, 1, dzName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 2, dZ, sheetIndex, bhFormat);

            npoiExcel.SetCellValue(currentRowIndex, 3, acdzName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 4, acdZ, sheetIndex, bhFormat);

            npoiExcel.SetCellValue(currentRowIndex, 5, dzName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 6, dZspd, sheetIndex, bhFormat);

            npoiExcel.SetCellValue(currentRowIndex, 7, acdzName, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 8, acdZspd, sheetIndex, bhFormat);
            currentRowIndex += 1;

        }

        /// <summary>
        /// Writes two rows. The first lists missing points, joined by "、", or the "Empty" word when
        /// there are none. The second shows the monitoring person, phone and company parsed from
        /// UserData.
        /// </summary>
        private void SetRemark2(AlveTix.Excel.EPPlusHelper npoiExcel, List<CycEx> cycs, int sheetIndex, ref int currentRowIndex)
        {
            currentRowIndex += 2;
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Missing_measurement_points_title"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 1, 8, sheetIndex);
            var unExist = cycs.Where(c => c.State == State.Missing);
            string unExistStr = unExist.Count() > 0 ? string.Join("、", unExist.Select(p => p.PointName)) : FormatHelper.GetWord("Empty");
            npoiExcel.SetCellValue(currentRowIndex, 1, unExistStr, sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 8, sheetIndex, 0);
            currentRowIndex += 1;

            string dcName = FormatHelper.GetWord("Empty");
            string dcPhone = FormatHelper.GetWord("Empty");
            string dcCompany = FormatHelper.GetWord("Empty");
            if (!string.IsNullOrEmpty(UserData))
            {
                // UserData fields are separated by either an ASCII or a full-width comma, and
                // empty fields are dropped. For example, "A,B,C,D" gives name A, phone B, company
                // C, and a fourth field D that SetRemark3 uses.
                string[] users = UserData.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
                // With fewer than three fields, all three cells show "Empty" and the file is not
                // rewritten.
                if (users.Length >= 3)
                {
                    dcName = users[0];
                    dcPhone = users[1];
                    dcCompany = users[2];
                    try
                    {
                        // Any error from deleting the old file is swallowed, so the following
                        // write still runs. The value saved here is what the constructor reads for
                        // the next report instance.
                        File.Delete(userDataFile);
                    }
                    catch
                    {

                    }
                    AlveTix.FileHelper.WriteString(userDataFile, UserData);
                }
            }

            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Monitoring_personnel_title"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 1, 2, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 1, dcName, sheetIndex);

            npoiExcel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("Contact_Information_Title"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 4, 5, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 4, dcPhone, sheetIndex);

            npoiExcel.SetCellValue(currentRowIndex, 6, FormatHelper.GetWord("Monitoring_company_title"), sheetIndex);
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 7, 8, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 7, dcCompany, sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 8, sheetIndex, 0);
            currentRowIndex += 1;

        }

        /// <summary>
        /// Starts two rows below the cursor. It writes a merged title across columns 0–9, then the
        /// raw-data column headers, and leaves the cursor on the first data row.
        /// </summary>
        private void SetHeader3(AlveTix.Excel.EPPlusHelper npoiExcel, int sheetIndex, ref int currentRowIndex)
        {
            currentRowIndex += 2;
            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex, 0, 9, sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Raw_Data_Daily_Report"), sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 0, 9, sheetIndex, 0);
            currentRowIndex += 1;

            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("MonitorPointNameHeader"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 1, FormatHelper.GetWord("AzimuthHeader"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 2, FormatHelper.GetWord("VerticalAngleHeader"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 3, FormatHelper.GetWord("SlopeDistanceHeader"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 4, FormatHelper.GetWord("This_time_dN_mm_header"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 5, FormatHelper.GetWord("Current18"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 6, FormatHelper.GetWord("CurrentDZHeadermn"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 7, FormatHelper.GetWord("Accumulated_dN_mn_header"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 8, FormatHelper.GetWord("Accumulated_dE_mm_header"), sheetIndex);
            npoiExcel.SetCellValue(currentRowIndex, 9, FormatHelper.GetWord("Accumulated_dZ_header"), sheetIndex);
            npoiExcel.AutoFitCellSize(currentRowIndex, currentRowIndex, 4, 9, sheetIndex);
            currentRowIndex += 1;
        }
        /// <summary>
        /// Writes one row for every CycEx in list order, so control points, which listCycEx moved
        /// to the end, come last. Control points get a localized suffix on their name. Points
        /// without a record in this cycle show only the name, with styled blank cells.
        /// </summary>
        private void FillData3(AlveTix.Excel.EPPlusHelper npoiExcel, List<CycEx> cycs, int sheetIndex, ref int currentRowIndex)
        {

            string pre = GetExcelFormat(SelectProject.NCoordinatePre);
            string bhFormat = GetExcelFormat(SelectProject.NVariationPre);
            foreach (var cyc in cycs)
            {
                if (RemoveDBNullRow && cyc.State == State.Missing)
                {
                    continue;
                }
                string namestr = cyc.IsControlPoint == 1 ? cyc.PointName + FormatHelper.GetWord("ReferencePoint") : cyc.PointName;
                npoiExcel.SetCellValue(currentRowIndex, 0, namestr, sheetIndex);

                if (cyc.ThisCyc != null)
                {
                    // AvgHar and AvgVar are written without a number format. The slope distance
                    // uses the coordinate precision, and the change columns use the variation
                    // precision.
                    npoiExcel.SetCellValue(currentRowIndex, 1, cyc.ThisCyc.AvgHar, sheetIndex);
                    npoiExcel.SetCellValue(currentRowIndex, 2, cyc.ThisCyc.AvgVar, sheetIndex);
                    npoiExcel.SetCellValue(currentRowIndex, 3, cyc.ThisCyc.dAvgSD, sheetIndex, pre);
                    npoiExcel.SetCellValue(currentRowIndex, 4, cyc.ThisCyc.This_dN, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 5, cyc.ThisCyc.This_dE, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 6, cyc.ThisCyc.This_dZ, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 7, cyc.ThisCyc.Ac_dN, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 8, cyc.ThisCyc.Ac_dE, sheetIndex, bhFormat);
                    npoiExcel.SetCellValue(currentRowIndex, 9, cyc.ThisCyc.Ac_dZ, sheetIndex, bhFormat);
                }
                else
                {
                    npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex, 1, 9, sheetIndex, 0);
                }

                currentRowIndex += 1;
            }
            npoiExcel.AutoFitCellSize(currentRowIndex - cycs.Count - 1, currentRowIndex, 0, 0, sheetIndex);
        }

        /// <summary>
        /// Writes a five-row block. Column 0 holds the label, column 1 holds the operating
        /// condition, and columns 2–9 hold a notes text whose alarm thresholds come from the
        /// cycle's points.
        /// </summary>
        private void SetRemark3(AlveTix.Excel.EPPlusHelper npoiExcel, List<CycEx> cycs, int sheetIndex, ref int currentRowIndex)
        {

            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex + 4, 0, 0, sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 4, 0, 0, sheetIndex, 0);
            npoiExcel.SetCellValue(currentRowIndex, 0, FormatHelper.GetWord("Operating_condition_title"), sheetIndex);

            // The operating condition defaults to the localized "Excavated" word. It is replaced
            // only when UserData has a fourth comma-separated field.
            string state = FormatHelper.GetWord("Excavated");
            if (!string.IsNullOrEmpty(UserData))
            {
                string[] users = UserData.Split(new string[] { ",", "，" }, StringSplitOptions.RemoveEmptyEntries);
                if (users.Length >= 4)
                {
                    state = users[3];
                }
            }

            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex + 4, 1, 1, sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 4, 1, 1, sheetIndex, 0);
            npoiExcel.SetCellValue(currentRowIndex, 1, state, sheetIndex);

            npoiExcel.MergedRegion(currentRowIndex, currentRowIndex + 4, 2, 9, sheetIndex);
            // Takes the smallest absolute cumulative limit across every CycEx, including missing
            // and control points, since each one has AlarmValue set by listCycEx. For example,
            // limits of 99 and 30 give 30. cycs is non-empty here because outPut skips empty
            // cycles.
            double maxR18 = cycs.Min(c => Math.Abs(c.AlarmValue.Ac_rN));
            double maxRdZ = cycs.Min(c => Math.Abs(c.AlarmValue.Ac_rZ));

            npoiExcel.SetCellValue(currentRowIndex, 2, string.Join(Environment.NewLine,
                "说明：",
                "1.备注中注明监测点的状况（如被压、被毁）：注明该测点正常或超限状况;",
                $"2.竖向位移报警值如下：累计值大于{maxRdZ}mm时为报警值;",
                $"3.水平位移报警值如下：累计值大于{maxR18}mm时为报警值;",
                "4.测点详见附图;"), sheetIndex);
            npoiExcel.SetRangeCellStyle(currentRowIndex, currentRowIndex + 4, 2, 9, sheetIndex, npoiExcel.REMARK_CELL_STYLE);
            currentRowIndex += 4;
        }

        /// <summary>
        /// Builds one PointAlarmValue per member of the task's DefaultReportTeam, ordered by Idex,
        /// with per-point current and cumulative N/E/Z limits. It fails with a message when the
        /// team is unset, cannot be read, or has no members. The output order sets the row order of
        /// every later table.
        /// </summary>
        private CommonExecuteResult listAllPointAlarmValues(out List<PointAlarmValue> pointAlarmValues)
        {
            CommonExecuteResult result = new CommonExecuteResult();
            pointAlarmValues = new List<PointAlarmValue>();
            if (string.IsNullOrEmpty(SelectTask.DefaultReportTeam))
            {
                result.InnerException = new Exception(FormatHelper.GetWord("The_task_does_not_have_a_set_point_group"));
                return result;
            }
            PointMemberBLL pointmemberBLL = new PointMemberBLL(SelectProject.DBName);
            var status = pointmemberBLL.List(t => t.TEAM_NAME == SelectTask.DefaultReportTeam, out List<PointMember> pointMembers);
            if (!status)
            {
                result.InnerException = new Exception(pointmemberBLL.LastException.Message);
                return result;
            }
            if (pointMembers.Count < 1)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("The_task_does_not_have_a_set_point_group"));
                return result;
            }
            AlarmValueBLL alarmValueBLL = new AlarmValueBLL(SelectProject.DBName);
            // The alarm definitions are looked up by name to fill in each point's limits.
            alarmValueBLL.ListAll(out List<AlarmValue> alarmValues);
            PointAlarmValueBLL pointAlarmValueBLL = new PointAlarmValueBLL(SelectProject.DBName);
            if (!pointAlarmValueBLL.List(t => t.TaskId == SelectTask.ID, out List<PointAlarmValue> pointAlarmValuesNow))
            {
                result.InnerException = pointAlarmValueBLL.LastException;
                return result;
            }
            var minMemberlist = pointMembers.OrderBy(t => t.Idex);
            foreach (var pn in minMemberlist)
            {
                // A member is matched to the task's existing point alarm record by name or by ID,
                // and Find returns the first such match.
                if (pointAlarmValuesNow.Exists(a => a.POINT_NAME == pn.POINT_NAME || a.PointId == pn.PointId))
                {
                    var pA = pointAlarmValuesNow.Find(a => a.POINT_NAME == pn.POINT_NAME || a.PointId == pn.PointId);
                    // Limits are copied from the alarm definition named in ThirdAlarmName,
                    // overwriting the fields on the record loaded above.
                    if (alarmValues.Exists(a => a.ALarmValueName == pA.ThirdAlarmName))
                    {
                        var _warmV = alarmValues.Find(a => a.ALarmValueName == pA.ThirdAlarmName);
                        pA.This_rN = _warmV.This_rN;
                        pA.This_rE = _warmV.This_rE;
                        pA.This_rZ = _warmV.This_rZ;

                        pA.Ac_rN = _warmV.Ac_rN;
                        pA.Ac_rE = _warmV.Ac_rE;
                        pA.Ac_rZ = _warmV.Ac_rZ;
                    }
                    else
                    {
                        // When the named definition is absent, all six limits are set to 99. The
                        // same happens when the point has no alarm record at all.
                        pA.This_rN = 99;
                        pA.This_rE = 99;
                        pA.This_rZ = 99;

                        pA.Ac_rN = 99;
                        pA.Ac_rE = 99;
                        pA.Ac_rZ = 99;
                    }
                    pointAlarmValues.Add(pA);
                }
                else
                {
                    pointAlarmValues.Add(new PointAlarmValue()
                    {
                        PointId = pn.PointId,
                        POINT_NAME = pn.POINT_NAME,
                        This_rN = 99,
                        This_rE = 99,
                        This_rZ = 99,
                        Ac_rN = 99,
                        Ac_rE = 99,
                        Ac_rZ = 99
                    });
                }
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Builds the CycEx rows for one cycle. The result has one entry per alarm-value point, in
        /// that list's order, with the state set against its limits, the previous cycle's
        /// coordinates and the control-point flag, and with control points moved to the end.
        /// Records for points outside pointAlarmValues are dropped. The method returns false only
        /// when this cycle's records cannot be read.
        /// </summary>
        private bool listCycEx(int thisCyc, List<PointAlarmValue> pointAlarmValues,List<PointNameID> pointNameIds, out List<CycEx> cycExs)
        {
            List<CycEx> tempCycExs = new List<CycEx>();
            int lastCyc = thisCyc - 1;
            List<Cyc> lastCycs = new List<Cyc>();
            long taskId = SelectTask.ID;
            // Cycle 0 has no predecessor, so lastCycs stays empty and no Last coordinates are
            // filled. The result of reading the previous cycle is not checked.
            if(thisCyc>=1)
            {
                var _ = cycBLL.List(c => c.CYC == lastCyc && c.TaskId == taskId, out lastCycs);
            }

            if (!cycBLL.List(c => c.CYC == thisCyc&& c.TaskId==taskId,out List<Cyc> thisCycs))
            {
                cycExs = new List<CycEx>();
                return false;
            }
            foreach (var cyc in thisCycs)
            {
                CycEx tempCycEx = new CycEx { PointName = cyc.POINT_NAME, PointId=cyc.PointId, ThisCyc = cyc, State = State.Normal };
                tempCycExs.Add(tempCycEx);
            }
            cycExs = new List<CycEx>();

            foreach (var pa in pointAlarmValues)
            {
                CycEx tempcycEx;
                if (tempCycExs.Exists(t => t.ThisCyc.PointId == pa.PointId || t.ThisCyc.POINT_NAME == pa.POINT_NAME))
                {
                    tempcycEx = tempCycExs.Find(t => t.ThisCyc.PointId == pa.PointId|| t.ThisCyc.POINT_NAME== pa.POINT_NAME);
                    // The checks run in sequence and later ones overwrite earlier ones, so a
                    // cumulative overrun outranks a current one. For example, with This_dN 5
                    // against a limit of 3 and Ac_dN 40 against 30, the state ends as AcOverFlow.
                    if (Math.Abs(tempcycEx.ThisCyc.This_dN) > Math.Abs(pa.This_rN))
                    {
                        tempcycEx.State = State.ThisOverFlow;
                    }
                    if (Math.Abs(tempcycEx.ThisCyc.This_dZ) > Math.Abs(pa.This_rZ))
                    {
                        tempcycEx.State = State.ThisOverFlow;
                    }
                    if (Math.Abs(tempcycEx.ThisCyc.Ac_dN) > Math.Abs(pa.Ac_rN))
                    {
                        tempcycEx.State = State.AcOverFlow;
                    }
                    if (Math.Abs(tempcycEx.ThisCyc.Ac_dZ) > Math.Abs(pa.Ac_rZ))
                    {
                        tempcycEx.State = State.AcOverFlow;
                    }
                }
                else
                {
                    // A point with an alarm entry but no record in this cycle becomes a Missing
                    // row with ThisCyc null. FillData1 and FillData2 skip such rows, and
                    // SetRemark2 lists them.
                    tempcycEx = new CycEx { PointName = pa.POINT_NAME, State = State.Missing, PointId = pa.PointId, ThisCyc = null };
                }

                tempcycEx.AlarmValue = pa;
                cycExs.Add(tempcycEx);
            }
            foreach (var cycEx in cycExs)
            {
                // Previous coordinates are matched by ID or by name. For a Missing row, the ID
                // comes from the alarm entry.
                if (lastCycs.Exists(p => p.PointId == cycEx.PointId || p.POINT_NAME == cycEx.PointName))
                {
                    var _temp = lastCycs.Find(p => p.PointId == cycEx.PointId || p.POINT_NAME == cycEx.PointName);
                    cycEx.LastN = _temp.N;
                    cycEx.LastE = _temp.E;
                    cycEx.LastZ = _temp.Z;
                }

                if(pointNameIds.Exists(t=>t.ID==cycEx.PointId||t.POINT_NAME==cycEx.PointName))
                {
                    var cc = pointNameIds.Find(t => t.ID == cycEx.PointId || t.POINT_NAME == cycEx.PointName);
                    // Points not found in the name/ID table keep the default IsControlPoint value
                    // of CycEx.
                    cycEx.IsControlPoint = cc.IsControlPoint ? 1 : 0;
                }
            }
            // Moves control points to the end while keeping their relative order. FillData3
            // therefore lists them after the monitoring points.
            var list = cycExs.Where(c => c.IsControlPoint == 1).ToList();
            cycExs.RemoveAll(c => c.IsControlPoint == 1);
            cycExs.AddRange(list);
            return true;
        }
    }
}

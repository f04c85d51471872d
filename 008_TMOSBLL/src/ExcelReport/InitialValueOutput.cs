/*
 * Builds an Excel sheet of the starting values for one task. Each point in the base cycle for the
 * selected starting cycle gets one row with its averaged readings, N/E/Z coordinates and zeroed
 * accumulated-inheritance columns. Inherited cycle records load on a background task while those
 * rows are written. A point-ID-to-row dictionary then lets the loaded records overwrite the zeros.
 * OutPut runs the whole job off the caller's thread and returns the saved file's path in Content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using TMOS_DAL.MODEL;
using AlveTix.Excel;
using QuariLor;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 初始值报表输出
    /// </summary>
    public class InitialValueOutput : ExcelReportHandler,IExcelReportHandler, OperationBLL.SaveAs.ISaveAs
    {
        /// <summary>
        /// Only a cycle must be picked for this report; the variable model, point team and point
        /// list selectors are switched off.
        /// </summary>
        public InitialValueOutput()
        {
            PreviewPicturePath = Path.Combine(RootDir, "Picture", "初始值.png");
            Name = FormatHelper.GetWord("TheCycInitialCoord");
            Alias = FormatHelper.GetWord("Specify_the_initial_value_of_the_cycle");
            NeedSelectVarModel = false;
            NeedSelectPointTeam = false;
            NeedSelectPoints = false;
            NeedSelectCyc = true;
            UserDataTips = FormatHelper.GetWord("Output_according_to_default_period");
            IsEnableUsePointNameReplace = true;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            // The synchronous builder runs on a thread-pool thread, and its result is passed back
            // unchanged.
            return await Task.Run(() =>
            {
                return outPut();
            });
        }


        private CommonExecuteResult<List<string>> outPut()
        {
            // The result is marked successful only after the file saves; every earlier exit
            // returns the inner exception of the failing step instead.
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            string dbName = SelectProject.DBName;
            CycBLL cycBll = new CycBLL(SelectTask.GetAdjustorName(), dbName);
            string fileName = GetFileFullName(FileDir, SelectTask.TaskName + FormatHelper.GetWord("InitialValue"));
            //处理点名替换
            long taskId = SelectTask.ID;
            ReportPointNameReplaceBLL rPNameReplaceBLL = new ReportPointNameReplaceBLL(SelectProject.DBName);
            List<ReportPointNameReplace> replaceList;
            // Only replacements for the current task are loaded; GetPointName uses them when
            // writing column 0.
            rPNameReplaceBLL.List(t => t.TaskId == taskId, out replaceList);
            List<ICycCoordinateBase> baseCycData, selectCycData;
            baseCycData = GetBaseCycList(SelectTask.ID, SelectStartCyc,out selectCycData);
            CommonExecuteResult<List<CycBindingBaseKey>> baseKeysRes = GetBaseCycKey(SelectTask.ID, SelectStartCyc);
            Task<List<Cyc>> cycDataTask;

            // Exiting here happens before any workbook is created or the inheritance query is
            // started.
            if (!baseKeysRes.IsSuccess)
            {
                return new CommonExecuteResult<List<string>>(baseKeysRes.InnerException);
            }
            else
            {
                // The query is started before the sheet is written, so it overlaps with writing
                // the base rows; it is joined by the Wait after those rows.
                cycDataTask = Task.Run(() =>
                 {
                     return GetInhCyc(baseKeysRes.Content);
                 });

                // The format is derived from the project's N coordinate precision and is applied
                // to the N, E and Z columns.
                string nCoordinateFmt = GetExcelFormat(SelectProject.NCoordinatePre);
                using (var excel = new EPPlusHelper())
                {
                    var initRes = excel.Initial();
                    if (!initRes.IsSuccess)
                    {
                        res.InnerException = initRes.InnerException;
                        return res;
                    }
                    // The title is merged across columns 0 to 11, matching the twelve header
                    // columns below; headers go on row 1 and data starts on row 2.
                    excel.MergedRegion(0, 0, 0, 11);
                    excel.SetCellValue(0, 0, SelectTask.TaskName + FormatHelper.GetWord("InitialValue"),0);
                    excel.SetRangeCellStyle(0, 0, 0, 11, 0, excel.TITLE_CELL_STYLE);
                    int rownum = 1;
                    excel.SetCellValue(rownum, 0, FormatHelper.GetWord("PointNameHeader"), 0);
                    excel.SetCellValue(rownum, 1, FormatHelper.GetWord("AtPeroidHeader"), 0);
                    excel.SetCellValue(rownum, 2, FormatHelper.GetWord("HorizontalAngleReadding"), 0);
                    excel.SetCellValue(rownum, 3, FormatHelper.GetWord("Vertical_reading_dms"),0);
                    excel.SetCellValue(rownum, 4, FormatHelper.GetWord("SlopeDistanceHeader"), 0);
                    excel.SetCellValue(rownum, 5, "   N   ", 0);
                    excel.SetCellValue(rownum, 6, "   E   ", 0);
                    excel.SetCellValue(rownum, 7, "   Z   ", 0);
                    excel.SetCellValue(rownum, 8, FormatHelper.GetWord("Accumulated_inheritance_period_header"),0);
                    excel.SetCellValue(rownum, 9, FormatHelper.GetWord("Accumulated_inheritance_of_dN_header"), 0);
                    excel.SetCellValue(rownum, 10, FormatHelper.GetWord("DECumulative"),0);
                    excel.SetCellValue(rownum, 11, FormatHelper.GetWord("Accumulated_inheritance_dZ_header"), 0);
                    rownum++;
                    // Maps each PointId to its first data row; a repeated point keeps the earlier
                    // row, so inherited values are written there only.
                    Dictionary<long, int> pointRowIndex = new Dictionary<long, int>();
                    foreach (ICycCoordinateBase curSRecord in baseCycData)
                    {
                        excel.SetCellValue(rownum, 0, GetPointName(curSRecord.POINT_NAME, replaceList), 0);
                        excel.SetCellValue(rownum, 1, curSRecord.SourceCyc, 0);
                        // Averaged horizontal and vertical angles are stored in degrees and
                        // written as formatted angle text.
                        excel.SetCellValue(rownum, 2, FormatHelper.DegreeAngToStringAng(curSRecord.dAvgHar, 1, 0), 0);
                        excel.SetCellValue(rownum, 3, FormatHelper.DegreeAngToStringAng(curSRecord.dAvgVar, 1, 0), 0);
                        excel.SetCellValue(rownum, 4, curSRecord.dAvgSD, 0);
                        excel.SetCellValue(rownum, 5, curSRecord.N, 0, nCoordinateFmt);
                        excel.SetCellValue(rownum, 6, curSRecord.E, 0, nCoordinateFmt);
                        excel.SetCellValue(rownum, 7, curSRecord.Z, 0, nCoordinateFmt);
                        if (!pointRowIndex.ContainsKey(curSRecord.PointId))
                        {
                            pointRowIndex.Add(curSRecord.PointId, rownum);
                        }
                        // Zero placeholders make points with no inherited record show 0 instead of
                        // a blank cell.
                        excel.SetCellValue(rownum, 8, 0, 0);
                        excel.SetCellValue(rownum, 9, 0, 0, "0.00");
                        excel.SetCellValue(rownum, 10, 0, 0, "0.00");
                        excel.SetCellValue(rownum, 11, 0, 0, "0.00");
                        rownum++;
                    }
                    // Wait blocks until the background query and this fill have both finished, so
                    // the workbook is complete before the description rows are added. If GetInhCyc
                    // throws, reading ta.Result rethrows inside the continuation and Wait raises
                    // it as an AggregateException.
                    cycDataTask.ContinueWith(ta =>
                    {
                        foreach (var c in ta.Result)
                        {
                            // Inherited records for points that have no base row are ignored.
                            if (pointRowIndex.ContainsKey(c.PointId))
                            {
                                int curRow = pointRowIndex[c.PointId];
                                excel.SetCellValue(curRow, 8, c.CYC, 0);
                                excel.SetCellValue(curRow, 9, c.Ac_dN, 0, "0.00");
                                excel.SetCellValue(curRow, 10, c.Ac_dE, 0, "0.00");
                                excel.SetCellValue(curRow, 11, c.Ac_dZ, 0, "0.00");
                            }
                        }
                    }).Wait();
                    // A two-row description block follows the data: column 0 is merged for the
                    // label and columns 1–11 for the text. With three points, the data sits on
                    // rows 2–4 and the block on rows 5–6.
                    excel.MergedRegion(rownum, rownum + 1, 0, 0, 0);
                    excel.MergedRegion(rownum, rownum + 1, 1, 11, 0);
                    excel.SetCellValue(rownum, 0, FormatHelper.GetWord("Description"), 0);
                    // The styled range runs from the header row through the bottom of the
                    // description block.
                    excel.SetRangeCellStyle(1, rownum + 1, 0, 11, 0, 0);
                    // Auto-fit covers only the header and data rows, because rownum - 1 is still
                    // the last data row here.
                    excel.AutoFitCellSize(1, rownum - 1, 0, 11, 0);
                    rownum += 2;
                    excel.SetPrinter(false, true);
                    // On a failed save, the returned result carries the exception and an empty
                    // Content.
                    var saveRes = excel.Save(fileName);
                    if (!saveRes.IsSuccess)
                    {
                        res.InnerException = saveRes.InnerException;
                        return res;
                    }
                    res.Content.Add(fileName);
                    res.IsSuccess = true;
                    return res;
                }
            }
        }

    }
}

/*
 * Exports observations into one Excel workbook, one worksheet per cycle that has data. outPut
 * loads each selected cycle, and SaveFile writes a block of Start, Station, Backsight, Measure
 * rows and End, starting at row 0 of the sheet. The station and backsight come from database
 * lookups keyed by the first observation's cycle, station and task. The workbook is saved to
 * FileName once after all cycles. saveAs writes one supplied collection to sheet 0 of a workbook
 * saved to tempFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using AlveTix.Excel;
using QuariLor;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 保存为东莞平台要求的格式
    /// </summary>
    public class OrgldSaveToDongGuan : OrglDSaveAs, UpLoadToPlatFrom.IPlatFormOrglDSaveAs
    {
        public OrgldSaveToDongGuan() : base()
        {
            Name = "东莞平台";
            // Marks the output type as xlsx.
            FileType = "xlsx";
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() => outPut());
        }

        private CommonExecuteResult<List<string>> outPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();

            OriginalDataBLL originalDataBLL = new OriginalDataBLL(SelectProject.DBName);
            EPPlusHelper ePPlusHelper = new EPPlusHelper();
            ePPlusHelper.Initial();

            // Row counting restarts on each sheet, and sheetIndex advances only for cycles with
            // data. With cycles 1–3 where cycle 2 is empty, cycle 1 goes on sheet 0 and cycle 3 on
            // sheet 1.
            int currentRow = 0;
            int sheetIndex = 0;
            for (int i = SelectStartCyc; i <= SelectEndCyc; i++)
            {
                List<OriginalData> datas = null;
                if (!originalDataBLL.List(d => d.CYC == i && d.TaskId == SelectTask.ID, out datas))
                    continue;
                // Empty cycles are skipped here because SaveFile reads datas[0].
                if (datas.Count < 1)
                    continue;
                // SaveFile always returns true, so success here only shows that some cycle had
                // data; the save below decides the final result.
                res.IsSuccess = SaveFile(ePPlusHelper, datas, ref currentRow, sheetIndex);
                currentRow = 0;
                sheetIndex++;
            }
            // FileName is reported only when saving succeeds.
            CommonExecuteResult<string> r = ePPlusHelper.Save(FileName);
            // The workbook is saved and disposed even when no cycle had data.
            ePPlusHelper.Dispose();
            if (r.IsSuccess)
            {
                res.Content.Add(FileName);
            }
            else
            {
                res.InnerException = r.InnerException;
                res.IsSuccess = false;
            }
            return res;
        }

        /// <summary>
        /// 保存文档
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        private bool SaveFile(EPPlusHelper sb, List<OriginalData> datas, ref int currentRow, int sheetIndex)
        {
            // Observations are reordered first, so datas[0] after ArrangeByChMethod supplies the
            // cycle and station id for the lookups and serves as the backsight observation.
            datas = ArrangeByChMethod(datas);
            // startRow marks the Start row so border removal and auto-fit cover the whole block
            // through End, columns 0 to 8.
            int startRow = currentRow;
            sb.SetCellValue(currentRow, 0, "Start", sheetIndex);
            currentRow++;
            CycInfo st;
            // The station row and backsight are written only when the station lookup succeeds
            // and finds a station.
            if (AppendStInfo(sb, datas[0].CYC, datas[0].StationId, SelectTask.ID, ref currentRow, sheetIndex, out st) && st != null)
            {
                AppendBackSight(sb, st, datas[0], ref currentRow, sheetIndex);
            }
            AppendOneCycOrglData(sb, datas, ref currentRow, sheetIndex);
            sb.SetCellValue(currentRow, 0, "End", sheetIndex);
            sb.RemoveBorder(startRow, currentRow, 0, 8, sheetIndex);
            sb.AutoFitCellSize(startRow, currentRow, 0, 8, sheetIndex);
            currentRow++;
            return true;
        }

        //填充测站
        private bool AppendStInfo(EPPlusHelper sb, int Cyc, long StationId, long TaskId, ref int currentRow, int sheetIndex, out CycInfo st)
        {
            CycInfoBLL cycInfoBLL = new CycInfoBLL(SelectProject.DBName);
            if (!cycInfoBLL.GetModel(ss => ss.PointId == StationId && ss.CYC == Cyc && ss.TaskId == TaskId, out st))
                return false;
            if (st != null)
            {
                AppendStInfo(sb, st, ref currentRow, sheetIndex);
            }
            return true;
        }

        /// <summary>
        /// 填充测站其达
        /// </summary>
        /// <param name="sb"></param>
        public static void AppendStInfo(EPPlusHelper sb, CycInfo st, ref int currentRow, int sheetIndex)
        {
            sb.SetCellValue(currentRow, 0, "Station", sheetIndex);
            sb.SetCellValue(currentRow, 1, st.STATION_NAME, sheetIndex);
            sb.SetCellValue(currentRow, 2, st.N, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 3, st.E, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 4, st.Z, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 5, st.STATION_HIGHT, sheetIndex, "0.0000");
            currentRow++;
        }

        //填充后视
        private void AppendBackSight(EPPlusHelper sb, CycInfo st, OriginalData backSight, ref int currentRow, int sheetIndex)
        {
            if (backSight == null)
                return;
            StudyPointBLL studyPointBLL = new StudyPointBLL(SelectProject.DBName);
            StudyPoint sp;
            if (studyPointBLL.GetModel(s => s.ID == backSight.PointId, out sp))
            {
                sb.SetCellValue(currentRow, 0, "Backsight", sheetIndex);
                sb.SetCellValue(currentRow, 1, sp.POINT_NAME, sheetIndex);
                sb.SetCellValue(currentRow, 2, sp.N, sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 3, sp.E, sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 4, sp.Z, sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 5, AngCoordCaculater.GetAzimuth(st.N, st.E, sp.N, sp.E), sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 6, AngCoordCaculater.GetTargetVarPosition(st.Z, st.STATION_HIGHT,
                            sp.Z, sp.TargetHeight, AngCoordCaculater.GetHD(st.N, st.E, sp.N, sp.E)), sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 7, backSight.SD, sheetIndex, "0.0000");
                sb.SetCellValue(currentRow, 8, sp.TargetHeight, sheetIndex, "0.0000");
                currentRow++;
            }
        }

        //填充一个周期的数据
        public static void AppendOneCycOrglData(EPPlusHelper sb, List<OriginalData> datas, ref int currentRow, int sheetIndex)
        {
            foreach (var d in datas)
            {
                AppendOneOriginalData(sb, d, ref currentRow, sheetIndex);
            }
        }

        /// <summary>
        /// Har and Var get five decimals, the coordinates, distance and target height four.
        /// </summary>
        private static void AppendOneOriginalData(EPPlusHelper sb, OriginalData d, ref int currentRow, int sheetIndex)
        {
            sb.SetCellValue(currentRow, 0, "Measure", sheetIndex);
            sb.SetCellValue(currentRow, 1, d.POINT_NAME, sheetIndex);
            sb.SetCellValue(currentRow, 2, d.N, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 3, d.E, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 4, d.Z, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 5, d.Har, sheetIndex, "0.00000");
            sb.SetCellValue(currentRow, 6, d.Var, sheetIndex, "0.00000");
            sb.SetCellValue(currentRow, 7, d.SD, sheetIndex, "0.0000");
            sb.SetCellValue(currentRow, 8, d.TargetHeight, sheetIndex, "0.0000");
            currentRow++;
        }

        /// <summary>
        /// Project and task come from the collection, so the station and study-point lookups use
        /// its database and task id. Everything goes on sheet 0 starting at row 0.
        /// </summary>
        private CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            SelectProject = dataCollection.TMOSProject;
            SelectTask = dataCollection.Task;
            EPPlusHelper sb = new EPPlusHelper();
            sb.Initial();
            int currentRow = 0;
            int sheetIndex = 0;
            if (!SaveFile(sb, dataCollection.OriginalDatas, ref currentRow, sheetIndex))
            {
                return res;
            }
            CommonExecuteResult<string> r = sb.Save(tempFile);
            if (r.IsSuccess)
            {
                res.IsSuccess = true;
                res.Content.Add(tempFile);
            }
            else
            {
                res.InnerException = r.InnerException;
                res.IsSuccess = false;
            }
            // Disposed after the save in both the success and the failure branch.
            sb.Dispose();
            return res;
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() => saveAs(tempFile, dataCollection));
        }
    }
}

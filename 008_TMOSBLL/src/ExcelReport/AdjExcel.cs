/*
 * Builds an adjustment report workbook from the first adjustment result package that DataProvider
 * returns. Output fetches the results, stops early when none exist or the first one failed, and
 * picks the instrument precision from the first station's instrument type. It then writes a fixed
 * sequence of tables through AdjExcelMethod, saves the file and disposes the helper. OutPut wraps
 * Output to return the file name in a list result.
 */
using AlveTix;
using AlveTix.Excel;
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.OperationBLL.SaveAs;
using TsControl.Model;

namespace TMOS_BLL.ExcelReport
{
    public class AdjExcel : ExcelReportHandler, ITraverseReport, IExcelReportHandler, OperationBLL.SaveAs.ISaveAs
    {
        public AdjExcel()
        {
            Name = FormatHelper.GetWord("Classic_Adjustment");
            Introduce = FormatHelper.GetWord("AdjExcelIntroduce");
        }
        public ITraverseDataProvider DataProvider { get; set; }

        /// <summary>
        /// These fields are reassigned on every Output call, so concurrent calls on one instance
        /// would share them.
        /// </summary>
        EPPlusHelper excel;
        TotalAdjResultPackage adjustResults;
        InstrumentPrecision instrumentPrecision;
        public bool IsUseSameColumnCount { get; set; } = true;
        public bool IsUserPrinter { get; set; } = true;
        public int MaxRowOfEachSheet { get; set; } = 34;

        public async Task<CommonExecuteResult> Output(string fileName)
        {
            var res = new CommonExecuteResult();
            var fajdRes = await DataProvider.GetAdjResult();
            if (fajdRes.TotalAdjResultPackages.Count == 0)
            {
                return res.SetInnerExecption(new Exception(FormatHelper.GetWord("AdjustmentFailed")));
            }
            // Only the first package is reported; any further packages are ignored.
            adjustResults = fajdRes.TotalAdjResultPackages[0];
            if (!adjustResults.IsSuccess)
            {
                return res.SetInnerExecption(adjustResults.InnerException);
            }

            // Precision comes from the first station alone, so it assumes one instrument type for
            // the whole net.
            instrumentPrecision = InstrumentPrecisionTool.GetInstrumentPrecision(fajdRes.AdjustInput.StInfos[0].InstrumentType);
            excel = new EPPlusHelper();
            res = excel.Initial();
            if (!res.IsSuccess)
            {
                return res;
            }
            // Both indexes pass by ref through every table call, so each table starts where the
            // previous one ended; reordering the calls reorders the sheet layout.
            int currentRowIndex = 0;
            int sheetIndex = 0;
            AdjExcelMethod.SetAdjustSettingTable(excel, instrumentPrecision, ref currentRowIndex, ref sheetIndex, true, true, 34);
            AdjExcelMethod.SetAngleTable(excel, adjustResults, instrumentPrecision, ref currentRowIndex, ref sheetIndex, true, true, 34);
            AdjExcelMethod.SetHDTable(excel, adjustResults, ref currentRowIndex, ref sheetIndex, true, true, 34);
            AdjExcelMethod.SetCoordinateTable(excel, adjustResults, ref currentRowIndex, ref sheetIndex, true, true, 34);
            AdjExcelMethod.SetRelativePreTable(excel, adjustResults, ref currentRowIndex, ref sheetIndex, true, 34);
            AdjExcelMethod.SetTotalInfoTable(excel, adjustResults, ref currentRowIndex, ref sheetIndex, true, true, 34);
            AdjExcelMethod.SetRemark(excel, adjustResults, ref currentRowIndex, ref sheetIndex, true, true, 34);
            excel.SetPrinter(true, true);
            res = excel.Save(fileName);
            // Dispose is reached only after a successful Initial; the early returns happen before
            // the helper exists or is initialized.
            excel.Dispose();
            return res;
        }

        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>() { Content = new List<string>() };
            var outputRes = await Output(FileName);
            res.IsSuccess = outputRes.IsSuccess;
            res.InnerException = outputRes.InnerException;
            // The file name is added even when Output failed, so callers must check IsSuccess.
            res.Content.Add(FileName);
            return res;
        }
    }
}

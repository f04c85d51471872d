/*
 * Builds the approximate-adjustment Excel report. It first asks the data provider for closure
 * errors and returns that result unchanged if it failed. Otherwise it initializes an EPPlus
 * workbook and writes the main table, summary, limit statistics and remark in that fixed order. A
 * shared row index and sheet index are passed by reference, so each section continues where the
 * previous one stopped. OutPut runs Output with the inherited FileName and repackages the result
 * as a list holding that name.
 */
using System.Threading.Tasks;
using TMOS_BLL.ExcelReport.Traverse;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 近似平差報表
    /// </summary>
    public class ApproAdjExcel : ExcelReportHandler, ITraverseReport, OperationBLL.SaveAs.ISaveAs
    {
        #region Props
        /// <summary>
        /// 每个Sheet的行数
        /// </summary>
        public int MaxRowOfEachSheet { get; set; } = 34;
        /// <summary>
        /// 是否使用固定的列数
        /// </summary>
        public bool IsUseSameColumnCount { get; set; } = true;
        /// <summary>
        /// 是否在方便打印的同时，节约纸张的消耗
        /// </summary>
        public bool IsUserPrinter { get; set; } = true;
        /// <summary>
        /// 导线数据提供器
        /// </summary>
        public ITraverseDataProvider DataProvider { get; set; }
        #endregion

        #region Constructor
        public ApproAdjExcel()
        {
            Name = QuariLor.FormatHelper.GetWord("Approximate_adjustment");
            Introduce = QuariLor.FormatHelper.GetWord("Can_only_calculate_closed_wires_and_attached_wires_not_applicable_to_wire_networks");
        }
        #endregion

        /// <summary>
        /// 输出近似平差Excel报表
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public async Task<QuariLor.CommonExecuteResult> Output(string fileName)
        {

            // Closure errors are fetched before any workbook exists, so a failed computation
            // returns without creating Excel state.
            var closureErrorRes = await DataProvider.GetClosureError();
            if (!closureErrorRes.IsSuccess)
            {
                return closureErrorRes;
            }

            //调用EPPlus初始化Excel
            AlveTix.Excel.EPPlusHelper excel = new AlveTix.Excel.EPPlusHelper();
            var res = excel.Initial();
            if (!res.IsSuccess)
            { return res; }

            // Both counters start at the top of the first sheet and are threaded by ref through
            // every Fill call, which is why the four calls below must keep their order.
            int currentRowIndex = 0;//表格当前的行的索引
            int sheetIndex = 0;//表格默认从第1个开始

            var closureError = closureErrorRes.Content;
            //产生主表
            ApproAjdExcelMethod.FillMainTable(excel, closureError, ref currentRowIndex, ref sheetIndex, IsUserPrinter, MaxRowOfEachSheet);
            //产生总表
            ApproAjdExcelMethod.FillSummy(excel, closureError, ref currentRowIndex, ref sheetIndex, IsUseSameColumnCount, IsUserPrinter, MaxRowOfEachSheet);
            //产生限差统计表
            ApproAjdExcelMethod.FillLimit(excel, closureError, DataProvider.GetSetting(), ref currentRowIndex, ref sheetIndex, IsUseSameColumnCount, IsUserPrinter, MaxRowOfEachSheet);
            //产生Remark
            ApproAjdExcelMethod.FillRemark(excel, ref currentRowIndex, ref sheetIndex, IsUserPrinter, MaxRowOfEachSheet);

            // Print settings are applied after all sections are written, just before saving.
            excel.SetPrinter(true, true);//设置打印属性
            res = excel.Save(fileName);
            return res;
        }
        /// <summary>
        /// 输出信息
        /// </summary>
        /// <returns></returns>
        public async Task<QuariLor.CommonExecuteResult<System.Collections.Generic.List<string>>> OutPut()
        {
            QuariLor.CommonExecuteResult<System.Collections.Generic.List<string>> res = new QuariLor.CommonExecuteResult<System.Collections.Generic.List<string>>();
            res.Content = new System.Collections.Generic.List<string>();
            // FileName comes from the base class and is added to Content whatever IsSuccess is, so
            // callers must check IsSuccess before using the path.
            var outputRes = await Output(FileName);
            res.IsSuccess = outputRes.IsSuccess;
            res.InnerException = outputRes.InnerException;
            res.Content.Add(FileName);
            return res;
        }
    }
}

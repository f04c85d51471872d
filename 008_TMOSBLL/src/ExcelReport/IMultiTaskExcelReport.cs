/*
 * Extends the Excel report handler with an output that takes several task selections and returns a
 * string result.
 */
using System.Collections.Generic;
using QuariLor;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public interface IMultiTaskExcelReport: IExcelReportHandler
    {
        CommonExecuteResult<string> OutPutMultTask(List<TaskExcelSelection> selections);
    }
}

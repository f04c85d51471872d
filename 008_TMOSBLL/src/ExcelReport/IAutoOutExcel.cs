/*
 * Marks a report that can write Excel output automatically; the only thing it exposes is a Name.
 */
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuataLor;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 可以自动输出Excle
    /// </summary>
    public interface IAutoOutExcel 
    {
        string Name { get; }
    }
}

using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 得到导线成果
    /// </summary>
    public interface ITraverseReport:IExcelReportHandler,IBaseReportHandler
    {
        /// <summary>
        /// 数据提供
        /// </summary>
        ITraverseDataProvider DataProvider { get; set; }

        /// <summary>
        /// 是否使用打印机，如果使用所有Excel的Name首字母都不是小写
        /// </summary>
        bool IsUserPrinter { get; set; }

        /// <summary>
        /// 每张表最多放多少行观测值，多于该值就新建一张
        /// </summary>
        int MaxRowOfEachSheet { get; set; }
    }
}

using QuariLor;
using System.Threading.Tasks;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 简单excel输出参数
    /// </summary>
    public class SimpleOutExcelPar
    {
        /// <summary>
        /// 输出目录
        /// </summary>
        public string Dir { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// 任务
        /// </summary>
        public TMOS_DAL.MODEL.TMOSTask Task { get; set; }

        /// <summary>
        /// 项目
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject Project { get; set; }

        /// <summary>
        /// 选择输出循环数
        /// </summary>
        public int SelectCyc { get; set; }

        /// <summary>
        /// 移除空行
        /// </summary>
        public bool RemoveEmptyRow { get; set; }
    }

}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// Excel输出类接口
    /// </summary>
    public interface IExcelReportHandler : IBaseReportHandler
    {
        /// <summary>
        /// 输出
        /// </summary>
        /// <returns></returns>
        [Description("返回实际输出的文件")]
        Task<CommonExecuteResult<List<string>>> OutPut();

        /// <summary>
        /// 预览图
        /// </summary>
        string PreviewPicturePath { get; }

        /// <summary>
        /// 文件目录
        /// </summary>
        String FileDir { get; set; }

        /// <summary>
        /// 是否移除没有输出观测点信息的行
        /// </summary>
        bool RemoveDBNullRow { get; set; }

        /// <summary>
        /// Whether this report supports RemoveDBNullRow at all.
        /// </summary>
        bool EnableRemoveNullRow { get; }

        [Description("是否需要额外的设置")]
        bool IsNeedExtraSetting { get; }

        /// <summary>
        /// 需要额外做的设置
        /// </summary>
        CommonExecuteResult ExtraSet();
    }
}

/*
 * Extends IBaseReportHandler with a Word template file, a flag for replacing that template, and
 * InsertToWord, whose target file name is null when the caller omits it and whose result carries a
 * string.
 */
using System.ComponentModel;

namespace TMOS_BLL.WordReport
{
    public interface IWordReportHandler: IBaseReportHandler
    {

        /// <summary>
        /// 是否覆盖模板文件
        /// </summary>
        [Description("是否覆盖模板文件")]
        bool IsReplaceTempFile { get; set; }

        /// <summary>
        /// 模板文件
        /// </summary>
        [Description("模板文件")]
        string TemplateFile { get; set; }

        /// <summary>
        /// 自动插入word
        /// </summary>
        QuariLor.CommonExecuteResult<string> InsertToWord(string targetFileName = null);
    }
}

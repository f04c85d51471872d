/*
 * Prepares the output file of a Word report from a template: GetTargetFileName either reuses the
 * template itself or copies it to a new path built by the base handler.
 */
using System;
using System.IO;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.WordReport
{
    public class BaseWordReportHandler : BaseReportHandler
    {


        /// <summary>
        /// 替换模板文件
        /// 注意 需要先设置告知模板文件位置
        /// </summary>
        public bool IsReplaceTempFile { get; set; } = false;

        /// <summary>
        /// 模板文件
        /// </summary>
        public string TemplateFile { get; set; }


        protected QuariLor.CommonExecuteResult<string> GetTargetFileName(string targetFileName = null)
        {
            QuariLor.CommonExecuteResult<string> result = new QuariLor.CommonExecuteResult<string>();
            if (!File.Exists(TemplateFile))
            {
                result.InnerException = new Exception(QuariLor.FormatHelper.GetWord("Template_file_does_not_exist"));
                return result;
            }
            if (IsReplaceTempFile)
            {
                return result.SetContent(TemplateFile);
            }

            // FileExtend takes the template's extension with the dot replaced by the localized
            // "Empty" word, then the base GetFileFullName combines the directory and bare name of
            // targetFileName. File.Copy does not overwrite, so an existing file at that path makes
            // it throw.
            FileExtend = Path.GetExtension(TemplateFile).Replace(".", QuariLor.FormatHelper.GetWord("Empty"));
            targetFileName = GetFileFullName(Path.GetDirectoryName(targetFileName), Path.GetFileNameWithoutExtension(targetFileName));
            File.Copy(TemplateFile, targetFileName);
            return result.SetContent(targetFileName);
        }
    }
}

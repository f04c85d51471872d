/*
 * Runs the Word report handlers against one document built from a template whose path is kept in
 * ServiceInfo.ini under WordOutputSetting/TemplateFile. The constructor reads that path;
 * OutPutReport checks the file exists, writes the path back, records the selected team on the
 * task, then either copies the template to a fresh output file or keeps the template itself. Each
 * handler is then configured and told to insert into that file.
 */
using Xceed.Document.NET;
using Xceed.Words.NET;
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using TMOS_BLL.WordReport;
using TMOS_DAL.MODEL;
using QuariLor;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL;

namespace TMOS_BLL.WordReport
{
    public class OutPutWordReportBLL: BaseOutputReportBLL
    {
        public static string RootPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Two handlers are registered: the daily report and the multi-point single-cycle report.
        /// </summary>
        protected override List<IBaseReportHandler> GetHandlers()
        {
            return new List<IBaseReportHandler>()
            {
                new DayWordReport(),
                new MulPSglCycWordReport(),
            };
        }
        public OutPutWordReportBLL()
        {
            string iniPath = Path.Combine(RootPath, "ServiceInfo.ini");
            INIHelper helper = new INIHelper() { IniPath = iniPath };
            TemplateFile = helper.IniReadValue(SECTION, KEY);
        }
        public bool IsReplaceTempFile
        {
            get; set;
        }

        private const string SECTION = "WordOutputSetting";
        private const string KEY = "TemplateFile";

        string templateFile;
        public string TemplateFile
        {
            get { return templateFile; }
            set 
            { 
                templateFile = value;
                // Raises the change under KEY, whose text "TemplateFile" equals the property name.
                risPropertyChanged(KEY);
            }
        }

        public QuariLor.CommonExecuteResult OutPutReport(string outputFileName = null)
        {
            if (!File.Exists(TemplateFile))
            {
                return new QuariLor.CommonExecuteResult(new Exception(QuariLor.FormatHelper.GetWord("Template_file_does_not_exist")));
            }
            string iniPath = Path.Combine(RootPath, "ServiceInfo.ini");
            INIHelper helper = new INIHelper() { IniPath = iniPath };
            // The path is written back only after the existence check passes.
            helper.IniWriteValue(SECTION, KEY, TemplateFile);

            if (SelectedTeam != null)
            {
                //修改观测小组
                Task.ReportTeam = SelectedTeam.TEAM_NAME;
                new TMOSTaskBLL(SelectProj.DBName).Update(Task);
            }


            string realTemplateFile = TemplateFile;
            // When IsReplaceTempFile is true, no copy is made: handlers receive the template path
            // itself, and outputFileName is passed on unchanged.
            if (!IsReplaceTempFile)
            {
                // A "(n)" suffix is added, counting up until the name is free.
                outputFileName = FileHelper.SetFileNameNoRepeat(outputFileName);
                File.Copy(TemplateFile, outputFileName);
                realTemplateFile = outputFileName;
            }
            
            foreach (var rp in Handlers)
            {
                SetPropertiesValue(rp, outputFileName);
                // Every handler gets the same realTemplateFile, with IsReplaceTempFile forced true
                // regardless of this object's own setting.
                IWordReportHandler word = rp as IWordReportHandler;
                word.TemplateFile = realTemplateFile;
                word.IsReplaceTempFile = true;
                word.InsertToWord(outputFileName);
            }
            return QuariLor.CommonExecuteResult.Success;
        }



    }
}

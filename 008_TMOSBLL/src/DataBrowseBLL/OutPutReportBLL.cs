/*
 * Lists the Excel report handlers that are loaded as plugins, shows the chosen handler's preview
 * picture and extra-setting flag to the view, and runs the export. On the instance path, Refresh
 * reloads the handlers and keeps the ones that can run automatically. Setting SelectReportHandler
 * copies that handler's display values. OutPutReport saves the selected team on the task, pushes
 * the view's values into the handler and awaits its OutPut. The two static OutputReport overloads
 * create a throwaway instance only to get the handler list. Each finds the handler whose Name
 * matches, limits the points to those with data in the task, and exports with VarModel.This. When
 * the handler needs it, each exports a second time with VarModel.Ac and merges both result lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using AlveTix;
using TMOS_DAL.MODEL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.Model;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 询问要输出的文件类型列表的业务逻辑.
    /// </summary>
    public class OutPutReportBLL: BaseOutputReportBLL,IRefresh
    {
        /// <summary>
        /// Handed to the handler only at the moment one implementing ISpaceConvergenceExcel is
        /// selected, so changing this afterwards does not reach a handler that is already selected.
        /// </summary>
        public ISpaceConvergenceSetter SpaceConvergenceSetter { get; set; }
        private string picturePreviewPath;
        /// <summary>
        /// 获取或设置报表的示例截图
        /// </summary>
        public string PicturePreviewPath
        {
            get { return picturePreviewPath; }
            set { base.Set(ref picturePreviewPath, value, "PicturePreviewPath"); }
        }
        private bool isNeedExtralSetting = false;

        /// <summary>
        /// Get-only, so bindings keep the same instance; Refresh empties and refills it in place.
        /// </summary>
        public ObservableCollection<IAutoOutExcel> AutoOutExcels { get; } = new ObservableCollection<IAutoOutExcel>();
        public OutPutReportBLL()
           
        {

        }
        public bool IsNeedExtralSetting
        {
            get { return isNeedExtralSetting; }
            set
            {
                isNeedExtralSetting = value;
                risPropertyChanged("IsNeedExtralSetting");
            }
        }
        public override IBaseReportHandler SelectReportHandler
        {
            get => base.SelectReportHandler;
            set
            {
                // The base value is stored first; a null selection stops here, leaving the preview
                // path and extra-setting flag at their previous values and raising no
                // SelectReportHandler notification from this setter.
                base.SelectReportHandler = value;
                if (value != null)
                {
                    // Every selected handler is read as an IExcelReportHandler, since GetHandlers
                    // only loads that type.
                    PicturePreviewPath = (value as IExcelReportHandler).PreviewPicturePath;
                    IsNeedExtralSetting = (value as IExcelReportHandler).IsNeedExtraSetting;
                    if(value is ISpaceConvergenceExcel)
                    {
                        (value as ISpaceConvergenceExcel).SpaceConvergenceSetter = SpaceConvergenceSetter;
                    }
                    risPropertyChanged("SelectReportHandler");
                }

            }
        }

        protected override void SetViewModelProperties(IBaseReportHandler value)
        {
            IExcelReportHandler handler = value as IExcelReportHandler;
            // The base copies the common values, then the empty-row options are read from the
            // handler into the view.
            base.SetViewModelProperties(value);
            this.RemoveNullRow = handler.RemoveDBNullRow;
            this.EnableRemoveNullRow = handler.EnableRemoveNullRow;
        }

        public override async Task<bool> Refresh()
        {
            var res=await base.Refresh();
            // The list is rebuilt whatever the base refresh returned, and the base's result is
            // passed through unchanged.
            this.AutoOutExcels.Clear();

            // Only handlers that also implement IAutoOutExcel are kept; for example, five handlers
            // with two of them automatic leave two entries.
            foreach( IBaseReportHandler rh in ReportHandlers)
            {
                if(rh is IAutoOutExcel)
                {
                    this.AutoOutExcels.Add(rh as IAutoOutExcel);
                }
            }
            return res;
        }

        public async Task<CommonExecuteResult> OutPutReport(string Dir)
        {
            // A folder such as D:\out becomes D:\out\, and one that already ends in a backslash is
            // left as is.
            if (!Dir.EndsWith(@"\"))
            {
                Dir += @"\";
            }

            // The team is written to the in-memory task and to the task's database row by ID
            // before the handler check, so it is saved even when the call then fails for lack of a
            // selected format.
            if(SelectedTeam!=null)
            {
                var taskId=Task.ID;
                var teamName = SelectedTeam.TEAM_NAME;
                Task.ReportTeam =SelectedTeam.TEAM_NAME;
                TMOSTaskBLL bll = new TMOSTaskBLL(SelectProj.DBName);
                bll.Update(t => t.ReportTeam, teamName, t => t.ID == taskId);
            }

            if (SelectReportHandler == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NeedSelectOneFormat")));
            }

            // Pushes the view's selections and the folder into the handler before it runs.
            this.SetPropertiesValue(this.SelectReportHandler, Dir);

            var res = await ((SelectReportHandler as IExcelReportHandler).OutPut());


            SelectReportHandler.ProcessChangeEvent = risDisProcess;

            if (!res.IsSuccess)
            {
                // A failure is broadcast as a formatted message and the handler's own result is
                // returned; success reports progress as 1 of 1.
                risMsgBroadCast(FormatHelper.GetFormatString("OperationFailFormat", res.ErrorMessage));
                return res;
            }
            else
            {
                risDisProcess(1, 1, FormatHelper.GetWord("OperationSuccess"));
                return res;
            }
        }


        /// <summary>
        /// 辅助程序静态方法,方面其他地方调用
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public static async Task< CommonExecuteResult<List<string>>>  OutputReport(SimpleOutExcelPar par)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();


            // A fresh instance is created only for its handler list; the loop returns inside its
            // body, so at most one matching handler ever runs.
            List < IBaseReportHandler> handlers = new OutPutReportBLL().GetReportHandlers();
            foreach (IBaseReportHandler h in handlers)
            {
                IExcelReportHandler excelHandler = h as IExcelReportHandler;
                if (excelHandler.Name != par.ReportName)
                {//非选择的输出名
                    continue;
                }

                List<long> pids = new List<long>();
                OriginalDataBLL mbll = new OriginalDataBLL(par.Project.DBName);
                long taskId = par.Task.ID;
// The distinct point ids that have original data for this task; a failed query returns with the
// DAL's last exception.
if (!mbll.SelectDistinct(P => P.PointId, P => P.TaskId == taskId, out pids))
                {
                    res.InnerException = mbll.LastException;
                    return res;
                }

    PointNameIDBLL spbll = new PointNameIDBLL(par.Project.DBName);

                List<PointNameID> pns = new List<PointNameID>();
                if (!spbll.ListAll(out pns))
                {
                    res.InnerException = spbll.LastException;
                    return res;
                }
                // Point names are kept only when their id appears in the task's data, so a point
                // with no readings in this task is left out.
                pns.RemoveAll(p => !pids.Contains(p.ID));


                excelHandler.SelectProject = par.Project;
                excelHandler.SelectPoints = pns.ToArray();
                excelHandler.SelectTask = par.Task;
                // The same cycle is used for start and end, giving a single-cycle report.
                excelHandler.SelectStartCyc = par.SelectCyc;
                excelHandler.SelectEndCyc = par.SelectCyc;
                excelHandler.RemoveDBNullRow = par.RemoveEmptyRow;
                excelHandler.SelectPointTeam = par.Task.TeamId;
                excelHandler.FileDir = par.Dir;
                // The first pass always uses VarModel.This.
                excelHandler.VarModel = VarModel.This;
                var ores = await excelHandler.OutPut();
                if (!ores.IsSuccess)
                {
                    res.InnerException = ores.InnerException;
                    return res;
                }
                // A handler that does not need a var model choice is done after one pass, and its
                // result is returned as is.
                if(!excelHandler.NeedSelectVarModel)
                {
                    return ores;
                }

                excelHandler.VarModel = VarModel.Ac;
                var ores2 = await excelHandler.OutPut();
                if (!ores2.IsSuccess)
                {
                    // When the Ac pass fails, the This-pass result is returned, without the second
                    // pass's error.
                    return ores;
                }

                // Both passes' contents are merged in order, first This, then Ac, and success is
                // set on the combined result.
                res.Content.AddRange(ores.Content);
                res.Content.AddRange(ores2.Content);
                res.IsSuccess = true;
                return res;
            }

            // Reached only when no handler's Name equals the requested report name.
            res.InnerException = new Exception(FormatHelper.GetFormatString("CannotFindReportFormat", par.ReportName));
            return res;

        }

        /// <summary>
        /// Used for registered automatic reports: more options come from the registration, and the
        /// output folder comes from the task instead of the caller.
        /// </summary>
        public static async Task<CommonExecuteResult<List<string>>> OutputReport(AutoReportRegist reportReg, TMOSProject TMOSProject, TMOSTask task,int cyc)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();


            List<IBaseReportHandler> handlers = new OutPutReportBLL().GetReportHandlers();
            foreach (IBaseReportHandler h in handlers)
            {
                IExcelReportHandler excelHandler = h as IExcelReportHandler;
                if (excelHandler.Name != reportReg.ReportName)
                {//非选择的输出名
                    continue;
                }

                OriginalDataBLL mbll = new OriginalDataBLL(TMOSProject.DBName);
                long taskId = task.ID;
                // Point ids are read from the task's original data, as the manual export does.
                if (!mbll.SelectDistinct(P => P.PointId, P => P.TaskId == taskId, out List<long> pids))
                {
                    res.InnerException = mbll.LastException;
                    return res;
                }

    PointNameIDBLL spbll = new PointNameIDBLL(TMOSProject.DBName);

                List<PointNameID> pns = new List<PointNameID>();
                if (!spbll.ListAll(out pns))
                {
                    res.InnerException = spbll.LastException;
                    return res;
                }
                // Drops every point name whose id has no data in this task.
                pns.RemoveAll(p => !pids.Contains(p.ID));

                excelHandler.IsUseCoordinateBase = task.IsUseCoordinateBase;
                excelHandler.SelectProject = TMOSProject;
                excelHandler.SelectPoints = pns.ToArray();
                excelHandler.SelectTask = task;
                // Covers the last CycRange cycles ending at cyc; for example, cyc 10 with CycRange
                // 3 gives cycles 8 to 10.
                excelHandler.SelectStartCyc = cyc- reportReg.CycRange + 1;
                excelHandler.SelectEndCyc = cyc;
                excelHandler.RemoveDBNullRow = reportReg.RemoveDBNullRow;
                excelHandler.SelectPointTeam = reportReg.TeamId;
                excelHandler.IsOutPutChart = reportReg.IsOutPutChart;
                excelHandler.UserData = reportReg.UserData;
                excelHandler.IsUsePointNameReplace = reportReg.IsUsePointNameReplace;
                excelHandler.IsUseOutputFilter = reportReg.IsUseOutputFilter;
                excelHandler.FilterLevel = reportReg.FilterLevel;
                // Falls back to a temp folder under the application's base directory when the task
                // has no report folder or the folder does not exist.
                if (string.IsNullOrEmpty(task.ReportDir) || !Directory.Exists(task.ReportDir))
                {
                    excelHandler.FileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
                }
                else
                {
                    excelHandler.FileDir = task.ReportDir;
                }

                // A failed folder check is wrapped into the list result and returned before any
                // export runs.
                var ckRes = FileHelper.CheckDirectory(excelHandler.FileDir);
                if(!ckRes.IsSuccess)
                {
                    return new CommonExecuteResult<List<string>>(ckRes);
                }

                excelHandler.VarModel = VarModel.This;
                var ores = await excelHandler.OutPut();
                if (!ores.IsSuccess)
                {
                    // Unlike the other overload, a failed first pass returns the handler's own
                    // result directly.
                    return ores;
                }
                if(!excelHandler.NeedSelectVarModel)
                {
                    return ores;
                }
                excelHandler.VarModel = VarModel.Ac;
                var ores2 = await excelHandler.OutPut();
                if (!ores2.IsSuccess)
                {
                    return ores;
                }
                res.Content.AddRange(ores.Content);
                res.Content.AddRange(ores2.Content);
                res.IsSuccess = true;
                return res;
            }

            res.InnerException = new Exception(FormatHelper.GetFormatString("CannotFindReportFormat", reportReg.ReportName));
            return res;

        }

        /// <summary>
        /// Handlers are the IExcelReportHandler instances that PlugInTool finds in the plugin
        /// folder using the core DLL patterns; 20 is only the starting capacity.
        /// </summary>
        protected override List<IBaseReportHandler> GetHandlers()
        {
            List<IBaseReportHandler> res = new List<IBaseReportHandler>(20);
            res.AddRange( AlveTix.OtherModel.PlugInTool.GetInstances<IExcelReportHandler>(Config.PlugInDllDir, Config.CoreDllPatterns));


            return res;
        }


        /// <summary>
        /// The base values are set first, then this adds the folder, the empty-row option, if
        /// one is selected, the team, and a traverse report's data provider and file.
        /// </summary>
        protected override void SetPropertiesValue(IBaseReportHandler baseReportHandler, string outputDir)
        {
            IExcelReportHandler handler = baseReportHandler as IExcelReportHandler;
            base.SetPropertiesValue(baseReportHandler, outputDir);
            handler.FileDir = outputDir;
            handler.RemoveDBNullRow = this.RemoveNullRow;
            // Without a selected team, SelectPointTeam is left as it was.
            if (this.SelectedTeam != null)
            {
                baseReportHandler.SelectPointTeam = this.SelectedTeam.ID;
            }
            // the traverse reports read the project's traverse data through a provider for this project and task
            if (baseReportHandler is ExcelReport.ITraverseReport traverseReport)
            {
                traverseReport.DataProvider = new ExcelReport.TraverseDataProvider { SelectProject = SelectProj, SelectTask = Task };
                // and write to the file named as the save-as window names it by default, in the chosen folder
                if (traverseReport is OperationBLL.SaveAs.ISaveAs saveAs)
                {
                    // For example, Name "Report", project "P1", task "T1", cycles 3 to 7 and
                    // FileType "xlsx" give Report_P1_T1_3-7.xlsx inside outputDir.
                    saveAs.FileName = Path.Combine(outputDir, $"{saveAs.Name}_{SelectProj.ProjectName}_{Task.TaskName}_{SelectMinCyc}-{SelectMaxCyc}.{saveAs.FileType}");
                }
            }
        }
    }
}

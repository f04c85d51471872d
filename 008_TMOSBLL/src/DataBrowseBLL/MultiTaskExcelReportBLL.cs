/*
 * Exports one chosen Excel report format for several tasks of a project in one pass. Refresh loads
 * the project's point names, tasks and teams, builds one selection per task, and fills the handler
 * list on its first run. Setting SelectReportHandler copies the handler's extra-setting flag and
 * hands it the shared convergence setter. OutPutMultiTasksReport pushes the output settings into
 * that handler and gives it the ticked selections. TaskSelections is filled in Refresh, so Refresh
 * needs to have run before an export can cover any task.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.ExcelReport;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 一次性输出多个报表的bll
    /// </summary>
    public class MultiTaskExcelReportBLL : BaseOutputReportBLL, IRefresh
    {
        #region 实现完成


        /// <summary>
        /// 任务列表报表选择集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TaskExcelSelection> TaskSelections { get; } = new ObservableCollection<TaskExcelSelection>();


        /// <summary>
        /// 聚合设置器，该接口与表格报表算法有关，不同表格报表算法实现不同，主要是限制一些设置属性
        /// </summary>
        public ISpaceConvergenceSetter SpaceConvergenceSetter { get; set; }
        #endregion

        /// <summary>
        /// Backing field for IsNeedExtralSetting, whose setter raises a change notification on
        /// every assignment, even when the value does not change.
        /// </summary>
        private bool isNeedExtralSetting = false;

        /// <summary>
        /// 判断是否需要进行额外信息设置
        /// </summary>
       


        public bool IsNeedExtralSetting
        {
            get { return isNeedExtralSetting; }
            set
            {
                isNeedExtralSetting = value;
                risPropertyChanged(nameof(IsNeedExtralSetting));
            }
        }


       



        /// <summary>
        /// 选中的excel报表处理器
        /// </summary>
        public override IBaseReportHandler SelectReportHandler
        {
            get => base.SelectReportHandler;
            set
            {
                base.SelectReportHandler = value;

                // A null handler is still stored in the base, but IsNeedExtralSetting keeps its
                // old value and no change notification is raised.
                if (value == null)
                {
                }
                else
                {
                    // Every non-null handler assigned here is expected to implement
                    // IExcelReportHandler, because the cast result is used directly.
                    IsNeedExtralSetting = (value as IExcelReportHandler).IsNeedExtraSetting;

                    // The setter is copied at selection time, so assigning SpaceConvergenceSetter
                    // later does not reach a handler that is already selected.
                    if(value is ISpaceConvergenceExcel)
                    {
                        (value as ISpaceConvergenceExcel).SpaceConvergenceSetter = SpaceConvergenceSetter;
                    }

                    risPropertyChanged(nameof(SelectReportHandler));

                }
            }
        }

        /// <summary>
        /// Unlike IsNeedExtralSetting, this property raises no change notification when it is set.
        /// </summary>
        TaskExcelSelection selectedExcelSelection;

        /// <summary>
        /// 选中的单任务excel报表处理器
        /// </summary>
        public TaskExcelSelection SelectedExcelSelection
        {
            get { return selectedExcelSelection; }
            set { selectedExcelSelection = value; }
        }





        /// <summary>
        /// 输出报表
        /// </summary>
        /// <param name="outputDir">输出目录</param>
        /// <returns></returns>
        public CommonExecuteResult OutPutMultiTasksReport(string outputDir)
        {
            // A missing handler is reported as a failed result with a localized message rather
            // than as a thrown exception.
            if (SelectReportHandler == null)
            {
                return new CommonExecuteResult(new Exception( FormatHelper.GetWord("Must_choose_a_format")));
            }
            SetPropertiesValue(SelectReportHandler, outputDir);

            // Only selections with IsChoosed set are exported, and the handler must implement
            // IMultiTaskExcelReport.
            var stResult = (SelectReportHandler as IMultiTaskExcelReport)
                .OutPutMultTask(TaskSelections
                .Where(t => t.IsChoosed)
                .ToList());

            SelectReportHandler.ProcessChangeEvent = new Action<int, int, string>(risDisProcess);
            if (!stResult.IsSuccess)
            {
                // On failure the handler's error text is broadcast through the OutputFailFormat
                // wording, and the same result is returned.
                risMsgBroadCast(FormatHelper.GetWord("OutputFailFormat", stResult.ErrorMessage));
                return stResult;
            }
            else
            {
                // On success, progress is reported as 1 of 1 so that any progress display ends
                // full.
                risDisProcess(1, 1, FormatHelper.GetWord("Export_completed"));
                return stResult;
            }
        }


        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="baseReportHandler"></param>
        /// <param name="outputDir"></param>
        protected override void SetPropertiesValue(IBaseReportHandler baseReportHandler, string outputDir)
        {
            // The cast gives access to FileDir and RemoveDBNullRow, which the base setup does not
            // cover.
            var excelReportHandler = baseReportHandler as IExcelReportHandler;
            base.SetPropertiesValue(baseReportHandler, outputDir);
            excelReportHandler.FileDir = outputDir;
            excelReportHandler.RemoveDBNullRow = RemoveNullRow;
            // When no team is selected, SelectPointTeam is left at whatever value it already had.
            if (SelectedTeam != null)
            {
                baseReportHandler.SelectPointTeam = SelectedTeam.ID;
            }
        }

        /// <summary>
        /// 重写处理筛选条件方法
        /// </summary>
        /// <returns></returns>
        public override Task<bool> Refresh()
        {
            // Without a project there is no database name, so nothing is loaded and the task
            // resolves to false.
            if (SelectProj == null)
            {
                return System.Threading.Tasks.Task.FromResult(false);
            }
            //产生对应处理的工具类对象
            if (ReportHandlers.Count == 0)
            {
                // Handlers are created only while the list is empty, so repeated refreshes reuse
                // them; each one gets risDisProcess as its progress callback.
                var handlers = GetReportHandlers();
                handlers.ForEach(t => t.ProcessChangeEvent = new Action<int, int, string>(risDisProcess));
                ReportHandlers.AddRange(handlers);
            }
            PointMemberBLL memberDAL = new PointMemberBLL(SelectProj.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            PointNameIDBLL nameIDBLL = new PointNameIDBLL(SelectProj.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            //初始化点名记号号点列表列表
            if (!nameIDBLL.ListAll(out List<PointNameID> pointNameIDs))
            {
                // A failed point listing is broadcast, and the method stops before tasks or teams
                // are loaded.
                risMsgBroadCast(nameIDBLL.LastException.Message);
                return System.Threading.Tasks.Task.FromResult(false);
            }
            SelectPoints = pointNameIDs.ToArray();

            //初始化循环信息列表
            CycInfoBLL cycBLL = new CycInfoBLL(SelectProj.DBName);


            //初始化任务对象集合
            TMOSTaskBLL task = new TMOSTaskBLL(SelectProj.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            if (!task.ListAll(out List<TMOS_DAL.MODEL.TMOSTask> tmosTasks))
            {
                return System.Threading.Tasks.Task.FromResult(false);
            }

            // The old selections are cleared only after tasks were listed, but a cycle query
            // failure inside the loop leaves the list partly rebuilt.
            TaskSelections.Clear();
            foreach (var item in tmosTasks)
            {
                TaskExcelSelection excelSelection = new TaskExcelSelection
                {
                    Task = item,
                    IsChoosed = true
                };

                long taskId = item.ID;
                //获取最大的圈数
                int max;

                // If a task's highest CYC is 12, MaxCyc and OutPutCyc both become 12, so output
                // starts at the latest cycle.
                if (!cycBLL.Max(p => p.CYC, p => p.TaskId == taskId, out max))
                {
                    risMsgBroadCast(cycBLL.LastException.Message);
                    return System.Threading.Tasks.Task.FromResult(false);
                }
                excelSelection.MaxCyc = max;
                excelSelection.OutPutCyc = max;

                TaskSelections.Add(excelSelection);
            }


            //基于查询数据库获取团队列表
            TeamBLL team = new TeamBLL(SelectProj.DBName);
            // A failed team listing is ignored: Teams keeps its previous content and Refresh still
            // returns true.
            if (team.ListAllNoFillMember(out List<TMOS_DAL.MODEL.Team> teams))
            {
                Teams.ReplaceRange(teams);
            }


            return System.Threading.Tasks.Task.FromResult(true);
        }


        /// <summary>
        /// 获取可用的报表处理对象列表
        /// </summary>
        /// <returns></returns>
        protected override List<IBaseReportHandler> GetHandlers()
        {

            // The capacity of 20 is only a starting size, and the list grows if more types are
            // found.
            List<IBaseReportHandler> list = new List<IBaseReportHandler>(20);
            // Handlers are discovered only in T-MOS.BLL.dll next to the application, limited to
            // types implementing IMultiTaskExcelReport.
            list.AddRange(PlugInTool.GetInterfaceInstances<IMultiTaskExcelReport>(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "T-MOS.BLL.dll")));
            return list;
        }

    }
}

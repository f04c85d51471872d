using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 另存为的视图模型基类
    /// View model of a save-as window: the formats to choose from (AllSaveAs, filled by the derived
    /// class), the chosen format, the project, task and cycle range, and the output folder.
    /// </summary>
    public abstract class BaseSaveAsBLL : MsgBroadcaster
    {
        /// <summary>
        /// Supplies the project's points to the formats that let the user leave points out.
        /// </summary>
        protected IStudyPointProvider SpProvider { get; }

        protected BaseSaveAsBLL(IStudyPointProvider spProvider)
        {
            SpProvider = spProvider;
        }

        /// <summary>
        /// 所有输出格式
        /// </summary>
        public List<ISaveAs> AllSaveAs { get; } = new List<ISaveAs>();

        private ISaveAs selectSaveAs;
        /// <summary>
        /// 选择的输出格式
        /// </summary>
        public ISaveAs SelectSaveAs
        {
            get => selectSaveAs;
            set { Set(ref selectSaveAs, value); }
        }

        /// <summary>
        /// 当前工程
        /// </summary>
        public TMOSProject CurrentProject { get; set; }

        /// <summary>
        /// 当前任务
        /// </summary>
        public TMOSTask Task { get; set; }

        private int theMaxCYC;
        /// <summary>
        /// 最大周期
        /// </summary>
        public int TheMaxCYC
        {
            get => theMaxCYC;
            set { Set(ref theMaxCYC, value); }
        }

        private int selectMinCyc;
        /// <summary>
        /// 选择的起始周期
        /// </summary>
        public int SelectMinCyc
        {
            get => selectMinCyc;
            set { Set(ref selectMinCyc, value); }
        }

        private int selectMaxCyc;
        /// <summary>
        /// 选择的结束周期
        /// </summary>
        public int SelectMaxCyc
        {
            get => selectMaxCyc;
            set { Set(ref selectMaxCyc, value); }
        }

        /// <summary>
        /// 输出的文件夹
        /// </summary>
        public string DirPath { get; set; }

        /// <summary>
        /// 输出
        /// Hands the project, task, cycle range and folder to the chosen format and lets it write.
        /// Without a file name the file is named after the project, the task and the cycle range.
        /// </summary>
        public virtual async Task<CommonExecuteResult<List<string>>> OutPutAsync(string FileName = null)
        {
            if (SelectSaveAs == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("NoOutputFormatSelected"));
                return new CommonExecuteResult<List<string>>(new Exception(FormatHelper.GetWord("NoOutputFormatSelected")));
            }
            if (string.IsNullOrEmpty(FileName))
            {
                FileName = $"{CurrentProject.ProjectName}_{Task.TaskName}_{SelectMinCyc}-{SelectMaxCyc}";
            }
            SelectSaveAs.SelectProject = CurrentProject;
            SelectSaveAs.SelectTask = Task;
            SelectSaveAs.SelectStartCyc = SelectMinCyc;
            SelectSaveAs.SelectEndCyc = SelectMaxCyc;
            SelectSaveAs.FileDir = DirPath;
            SelectSaveAs.FileName = Path.Combine(DirPath, FileName + "." + SelectSaveAs.FileType);
            SelectSaveAs.ProcessChangeEvent = risDisProcess;
            // the traverse reports read the project's traverse data through a provider for this project and task
            if (SelectSaveAs is ExcelReport.ITraverseReport traverseReport)
            {
                traverseReport.DataProvider = new ExcelReport.TraverseDataProvider { SelectProject = CurrentProject, SelectTask = Task };
            }
            var res = await SelectSaveAs.OutPut();
            if (!res.IsSuccess)
            {
                risMsgBroadCast(res.ErrorMessage);
            }
            return res;
        }
    }
}

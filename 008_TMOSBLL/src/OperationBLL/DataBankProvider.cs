/*
 * Declares date-task access: IDateTaskProvider lists, adds, updates and removes DateTask entries
 * for a TMOSProject, and IMsTimeController adds an add-or-update keyed by a database name string
 * instead of a project.
 */
using System.Collections.Generic;
using TsControlor.BLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using TsControlor.Model;
using System.ComponentModel;
using QuariLor;
using TMOS_BLL.Model;
using MathNet.Numerics.LinearAlgebra;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 时间任务帮助类
    /// </summary>
    public interface IMsTimeController : IDateTaskProvider
    {

        /// <summary>
        /// Its result carries a DateTask, while AddDateTasks and UpdateDateTask return a bare
        /// CommonExecuteResult with no task in it.
        /// </summary>
        CommonExecuteResult<DateTask> AddOrUpdate(string db, DateTask dateTask);

    }
    /// <summary>
    /// 时间任务提供者
    /// </summary>
    public interface IDateTaskProvider
    {
       
        List<DateTask> ProvideDateTasks(TMOSProject TMOSProject);

      
        [Description("默认任务需要用")]
        CommonExecuteResult AddDateTasks(TMOSProject TMOSProject,DateTask dateTask);

  
        [Description("删除默认任务需要用")]
        void RemoveDateTask(TMOSProject TMOSProject,DateTask dateTask);

        [Description("默认任务需要用")]
        CommonExecuteResult UpdateDateTask(TMOSProject TMOSProject, DateTask dateTask);
    }
}

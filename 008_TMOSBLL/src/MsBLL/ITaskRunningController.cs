/*
 * Manages running measurement tasks: opens one by project and task id and returns its IMsOperator,
 * ends all of a project's tasks or a single task, and answers whether a task is running, which
 * tasks are running, and whether a TS is in use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor;

namespace TMOS_BLL.MsBLL
{ 
    /// <summary>
    /// 负责启动、关闭、暂停正在进行周内测量的任务
    /// </summary>
    public interface ITaskRunningController
    {
        Task<CommonExecuteResult<IMsOperator>> OpenOneTaskAsync(TMOSProject project, long taskId);

        Task EndTasks(TMOSProject project);

        bool IsTaskRunning(string db, string taskName);        

        Tuple<int, string> GetTaskState(TMOSProject pj,string taskName /*比如time_pointData*/);

        List<Tuple<string, string,int>> GetRunningTasks();

        Task EndATask(string db, long taskId);

        bool IsTsUsing(TMOSTS CSS);
    } 
}

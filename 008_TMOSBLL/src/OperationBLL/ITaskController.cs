using System.Collections.Generic;
using TsControlor.BLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using QuataLor.Async;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 任务控制者
    /// </summary>
    public interface ITaskController:ITaskProvider
    {
        /// <summary>
        /// 获取指定任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="taskName"></param>
        /// <returns></returns>
        TMOSTask GetTask(TMOSProject TMOSProject, string taskName);

        /// <summary>
        /// 增加或更新一个任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="task"></param>
        QuariLor.CommonExecuteResult AddOrUpdate(TMOSProject TMOSProject, TMOSTask task);

      
        /// <summary>
        /// 删除一个任务
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taskId"></param>
        void DeleteTask(string db,long taskId);

        /// <summary>
        /// 获取项目的所有任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <returns></returns>
        List<TMOSTask> GetTasks(TMOSProject TMOSProject);
    }

    /// <summary>
    /// 任务提供者
    /// </summary>
    public interface ITaskProvider
    {
        /// <summary>
        /// 获取所有的测量任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <returns></returns>
        List<TMOSTask> ProvideTasks(TMOSProject TMOSProject);

    
        /// <summary>
        /// 增加一个任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        bool AddTask(TMOSProject TMOSProject, TMOS_DAL.MODEL.TMOSTask task);
    }
}

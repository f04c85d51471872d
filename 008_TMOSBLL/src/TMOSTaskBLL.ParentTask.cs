/*
 * GetArgs lists a task's calculation argument rows, while TMOSTaskBLL holds an optional ParentId
 * that LoadParentTask fetches by key.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 计算参数
    /// </summary>
    public partial class AdjustorArgsBLL : TMOSDbManager<AdjustorArgs>
    {

        public List<AdjustorArgs> GetArgs(long taskId)
        {
            // The bool from List is ignored, so the caller gets whatever list List produced.
            this.List(t => t.TaskId == taskId, out var list);
            return list;
        }
    }


    /// <summary>
    /// 平差任务管理
    /// </summary>
    public partial class TMOSTaskBLL : TMOSDbManager<TMOSTask>
    {
        public long? ParentId { get; set; }

        public bool LoadParentTask(out TMOSTask parentTask)
        {
            // With no ParentId set, it returns false and a null task without querying.
            if (!ParentId.HasValue)
            {
                parentTask = null;
                return false;
            }
            return this.ByKey(this.ParentId.Value, out parentTask);
        }
    }
}

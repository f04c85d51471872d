/*
 * Groups a resumable-task processor, which maps a station task state to a resume operation, with
 * lookups of date tasks by name and of reflector definitions by name or ID.
 */
using QuariLor;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 处理可恢复的任务
    /// </summary>
    public interface IResumeTaskProcesser
    {
        Task<ResumeTaskOperation> ProcessResumeableTask(StationTaskState state);
    }

    public interface IDateTask_BLL
    {
        bool GetModel(string DateTaskName, out DateTask dt);
    }

    public interface IReflectorDefine_BLL
    {
        bool GetModel(string Name, out TMOSReflectorDefine reflect);

        /// <summary>
        /// This overload differs from the one above only in its key type.
        /// </summary>
        bool GetModel(long ID, out TMOSReflectorDefine reflect);
    }
}

/*
 * Reports the highest period number recorded for one task, with the task name and the end time of
 * that period. GetModel parses the request and also resolves the project and task it names. A
 * CycInfoBLL opened on the project's DBName makes two queries: the maximum CYC for the task, then
 * the record holding that CYC. When either query fails, the reply carries the message from
 * LastException.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using AlveTix.GalrerenComunication;
using QuariLor;
using Newtonsoft.Json;

namespace TMOS_BLL.API
{
    /// <summary>
    /// 获取最大的周期数
    /// </summary>
    public class GetMaxCycService : BaseService, IService
    {
        /// <summary>
        /// 服务URL
        /// </summary>
        public string URL { get; } = "/MeasureData/GetMaxPeriod";
        /// <summary>
        /// 服务ID
        /// </summary>
        public int ServiceId { get; } = TMOSService.GetMaxCycServiceId;

        public Task<CommonHttpResponseData> Action(string content)
        {
            // Besides parsing, this overload supplies the project and task through out parameters;
            // they are used only after a successful result.
            var getModelRes = GetModel<ProjectTaskInfoArgs>(content, out var project, out var task);
            if (!getModelRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage));
            }
            var taskId = task.ID;
            CycInfoBLL study = new CycInfoBLL(project.DBName);
            // The maximum is taken over this task's rows only, so other tasks in the same project
            // database do not affect it.
            if (!study.Max<int>(t => t.CYC, t => t.TaskId == taskId, out var cyc))
            {
                return new CommonHttpResponseData().SetErrorMsg(study.LastException.GetMessage()).ToResult();
            }
            // The second lookup loads the record whose CYC equals that maximum, so that its
            // EndTime can be read. For example, if periods 1 to 7 exist, cyc is 7 and record 7
            // supplies the time.
            if (!study.GetModel(t => t.TaskId == taskId && t.CYC == cyc, out var cc))
            {
                return new CommonHttpResponseData().SetErrorMsg(study.LastException.GetMessage()).ToResult();
            }
            // OperateTime is formatted to the minute, with no seconds, unlike the raw and solved
            // data services.
            return new CommonHttpResponseData().SetContent(new
            {
                TaskName = task.TaskName,
                Period = cyc,
                OperateTime = cc.EndTime.ToString("yyyy/MM/dd HH:mm")
            }).ToResult();
        }
    }
}

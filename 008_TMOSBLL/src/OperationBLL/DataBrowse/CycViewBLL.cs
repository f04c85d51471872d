/*
 * Loads monitoring cycle results for the current project and task into a bindable collection, and
 * recalculates chosen cycles. GetDt passes through to GetEntityList. GetEntityList checks that a
 * project and task are selected, clears CycList, and queries the inclusive range SelectMinCyc to
 * SelectMaxCyc on a worker thread. It then fills CycList and raises OnCycListReset. ReCalAsync
 * hands the work to a separate CYCViewBLL and sends that object's log and error events to
 * OnAdjustLogDisplay. On success, CycList is replaced with the results of the cycles that
 * succeeded.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.DataBrowse
{
    /// <summary>
    /// 监测成果显示BLL
    /// </summary>
    public class CycViewBLL : BaseTableGetter
    {
        /// <summary>
        /// Cyc 绑定的list
        /// </summary>
        public ObservableRangeCollection<Cyc> CycList { get; } = new ObservableRangeCollection<Cyc>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public CycViewBLL()
        {
        }

        /// <summary>
        /// 显示数据
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetDt()
        {
            return await GetEntityList();
        }

        /// <summary>
        /// 周期的监测值list，重新设置时触发
        /// </summary>
        public Action<List<TMOS_DAL.MODEL.Cyc>> OnCycListReset { get; set; }

        /// <summary>
        /// 获取数据并显示
        /// </summary>
        /// <returns></returns>
        public async override Task<CommonExecuteResult> GetEntityList()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Cleared before the query, so a failed query leaves the bound list empty.
            CycList.Clear();

            // The adjustor name comes from the task and the database from the project, and the
            // helper's messages go to the same broadcaster.
            CycBLL cycbll = new CycBLL(TaskExtend.GetAdjustorName(Task), CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // The task id is copied to a local before the worker starts, and the filter compares
            // against that copy.
            long taskId = Task.ID;
            List<Cyc> list = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Both bounds are inclusive: with SelectMinCyc 3 and SelectMaxCyc 5, rows for
                // cycles 3, 4 and 5 of this task are returned.
                if (!cycbll.List(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == taskId, out list))
                {
                    res.InnerException = cycbll.LastException;
                    risMsgBroadCast(res.ErrorMessage);
                    // Subscribers are notified even on failure, with whatever the failed call left
                    // in the out variable.
                    OnCycListReset?.Invoke(list);
                    res.IsSuccess = false;
                    return;
                }
                res.IsSuccess = true;
            });
            // IsSuccess is set inside the worker lambda, so it is read only after the await has
            // completed.
            if (!res.IsSuccess) return res;

            // The collection is filled after the await, on the context that called the method.
            CycList.AddRange(list);
            OnCycListReset?.Invoke(list);
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 监测重算，整个周期重新计算
        /// </summary>
        /// <param name="cycs">周期</param>
        /// <returns></returns>
        [Description("监测重算")]
        public async Task<CommonExecuteResult> ReCalAsync(List<int> cycs)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            CYCViewBLL cycViewBLL = new CYCViewBLL() { IsLogDetial = true, ShowAdjMsg = true };
            cycViewBLL.SelectProj = CurrentProject;
            cycViewBLL.Task = Task;
            // If no description's adjustor class matches the task's, FirstOrDefault leaves
            // SelectedCalMethod null.
            cycViewBLL.SelectedCalMethod = cycViewBLL.CalculationMethodDescriptions.FirstOrDefault(t => t.AdjustorClassName == Task.GetCalDescription().AdjustorClassName);
            cycViewBLL.OnAdjustErrorHappen += CycViewBLL_AdjustLogMsgEvent;
            cycViewBLL.AdjustLogMsgEvent += CycViewBLL_AdjustLogMsgEvent;
            cycViewBLL.DisProcess += risDisProcess;
            var result = await System.Threading.Tasks.Task.Run(() => cycViewBLL.ReCalTheCYC(cycs, true));
            if (result.IsSuccess)
            {
                CycList.Clear();
                // Each item in Content is one cycle's outcome. Cycles that failed are skipped, so
                // the list can hold fewer cycles than were requested while the call still reports
                // success.
                foreach (var item in result.Content)
                {
                    if (item.IsSuccess)
                        CycList.AddRange(item.Result);
                }
            }
            cycViewBLL.OnAdjustErrorHappen -= CycViewBLL_AdjustLogMsgEvent;
            cycViewBLL.AdjustLogMsgEvent -= CycViewBLL_AdjustLogMsgEvent;
            // The finish message is broadcast whether the recalculation succeeded or not.
            risMsgBroadCast(FormatHelper.GetWord("FinishCulculate"));
            // Failure is returned when the recalculation result failed or when the project or
            // task is missing.
            return result.IsSuccess ? CommonExecuteResult.Success : new CommonExecuteResult(result);
        }

        /// <summary>
        /// 平差log 显示事件
        /// </summary>
        public Action<string> OnAdjustLogDisplay { get; set; }

        /// <summary>
        /// 平差log 信息
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void CycViewBLL_AdjustLogMsgEvent(string arg1, object arg2)
        {
            // Only the message text is passed on; the second argument is discarded.
            OnAdjustLogDisplay?.Invoke(arg1);
        }
    }
}

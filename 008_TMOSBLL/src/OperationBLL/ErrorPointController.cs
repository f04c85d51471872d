/*
 * Loads the error points of the selected project and task within the selected cycle range into a
 * bindable list. The query runs on a background thread, and the results are added ordered by cycle
 * once it has finished.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.DataBrowse;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class ErrorPointController : BaseTableGetter
    {
        private ErrorPointBLL ebll;

        /// <summary>
        /// 绑定到的页面列表
        /// </summary>
        public ObservableRangeCollection<ErrorPoint> ErrorPointList => errorPointList;
        ObservableRangeCollection<ErrorPoint> errorPointList = new ObservableRangeCollection<ErrorPoint>();
        public ErrorPointController()
        {
        }

       

        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
          
        }

        /// <summary>
        /// 获取 DataTable
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetDt()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Cleared first, so a failed query leaves the list empty.
            ErrorPointList.Clear();
            // A new ErrorPointBLL is created on each load, for the current project's database.
            ebll = new ErrorPointBLL(CurrentProject.DBName);


            List<ErrorPoint> list = null;
            // The task ID is read before the background work starts, so the query uses the task
            // that was selected when loading began.
            var taskId = Task.ID;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Both cycle bounds are inclusive.
                if (!ebll.List(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == taskId, out list))
                {
                    res.InnerException = ebll.LastException;
                    risMsgBroadCast(res.ErrorMessage);
                    res.IsSuccess = false;
                }
                else
                {
                    res.IsSuccess = true;
                }
            });

            if (res.IsSuccess == false)
                return res;

            // The results are sorted by cycle only here, after the query has returned.
            ErrorPointList.AddRange(list.OrderBy(e => e.CYC));
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetEntityList()
        {
            return await GetDt();
        }
    }
}

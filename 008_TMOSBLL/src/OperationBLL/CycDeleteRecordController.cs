/*
 * Loads the deletion records of the selected project and task whose cycle lies in the chosen range
 * into one shared collection that callers read through CycDeleteRecords. GetDt checks the
 * selection, builds a data-access object for the project's database, runs the filtered query on a
 * background task and then copies the rows into the collection. GetEntityList gives the same
 * result.
 */
using AlveTix;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class CycDeleteRecordController : DataBrowse.BaseTableGetter
    {
        CycDeleteRecordBLL cycbll;
        /// <summary>
        /// Created once and only ever cleared and refilled, never replaced, so anyone holding the
        /// property's reference sees each new load.
        /// </summary>
        ObservableRangeCollection<CycDeleteRecord> cycDeleteRecords = new ObservableRangeCollection<CycDeleteRecord>();
        public CycDeleteRecordController()
        {
        }

        /// <summary>
        ///  删点记录
        /// </summary>
        public ObservableRangeCollection<CycDeleteRecord> CycDeleteRecords
        {
            get
            {
                return cycDeleteRecords;
            }
        }


        public void Refresh()
        {
        }

        public async override Task<CommonExecuteResult> GetDt()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // Without a project and task there is no database name or task id to query, so it
            // reports the message and stops before the collection is touched.
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord( "ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            cycbll = new CycDeleteRecordBLL(CurrentProject.DBName);
            // Cleared before the query, so on failure the collection stays empty rather than
            // showing rows from an earlier range.
            CycDeleteRecords.Clear();
            List<CycDeleteRecord> list=null;
            await Task<CommonExecuteResult>.Run(delegate ()
            {
                // Both bounds are inclusive: with a minimum of 3 and a maximum of 5, cycles 3, 4
                // and 5 match, and a minimum above the maximum matches nothing.
                if (!cycbll.List(t=>t.CYC>=SelectMinCyc&&t.CYC<=SelectMaxCyc&&t.TaskId==Task.ID,out list))
                {
                    res.InnerException = cycbll.LastException;
                    risMsgBroadCast(res.ErrorMessage);
                    res.IsSuccess = false;
                }
                else
                {
                    res.IsSuccess = true;
                }
            });
            if (!res.IsSuccess)
            {
                return res;
            }
            // Filled after the await, outside the background delegate, from the list that the
            // delegate assigned.
            CycDeleteRecords.AddRange(list);
            res.IsSuccess = true;
            return res;

        }
        public async override  Task<CommonExecuteResult> GetEntityList()
        {
            return await GetDt();
        }

    }
}

/*
 * Runs single-station measurement and fans each finished cycle out to registered data-collection
 * handlers. The constructor installs the manager as its own finish-time processor and empties the
 * handler list on closing. After a cycle ends, ProcessOneStFinishTimeTask runs the cycle-data
 * handler on a worker thread. On success, it gives each open handler its own deep clone of the
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;
using QuariLor;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.Model;

namespace TMOS_BLL.MsBLL
{
    [System.ComponentModel.Description("联测单机测量")]
    public class UniteSingleStMsManager : SingleInstFixManager, IOneStFinishTimeTaskProcesser
    {
        private readonly object locker = new object();
        public List<IDataCollectionHandler> DataCollectionHandlers { get; } = new List<IDataCollectionHandler>(10);

        public UniteSingleStMsManager(TMOSTS css, StudyPoint station, TMOSTask task, TMOSProject project
            , TMOSSetting TMOSSetting,IOneCycNewDataHandler oneCycNewDataHandler
            ) : base(css, station, task, project, TMOSSetting,oneCycNewDataHandler)
        {
            // Makes the base class call ProcessOneStFinishTimeTask below when a station cycle
            // finishes.
            this.OneStFinishTimeTaskProcesser = this;
            this.OnClosing += UniteSingleStMsManager_OnClosing;
        }

        /// <summary>
        /// On closing, handlers are dropped, so later cycles reach no one.
        /// </summary>
        private void UniteSingleStMsManager_OnClosing(BaseSingleStManager obj)
        {
            lock (locker)
            {
                DataCollectionHandlers.Clear();
            }
        }

        /// <summary>
        /// Closed handlers are pruned, and the same instance is not added twice.
        /// </summary>
        public void AddDataCollectionHandler(IDataCollectionHandler handler)
        {
            lock (locker)
            {
                DataCollectionHandlers.RemoveAll(t => t.IsClosed);
                if (!DataCollectionHandlers.Contains(handler))
                {
                    DataCollectionHandlers.Add(handler);
                }
            }
        }

        public override async void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc)
        {
            CommonExecuteResult<DataCollection> res = new CommonExecuteResult<DataCollection>();
            await System.Threading.Tasks.Task.Run(()=>
            {
                // Loading and upload run on the thread pool, and the worker thread waits for their
                // result.
                res = OneCycNewDataHandler.HandleWholeNewCycDatasAsync(currentCyc, this.RuningParameter.TMOSSetting as TMOSSetting, base.RunningToken).Result;
            });
            // A failed load or upload setup forwards nothing for this cycle.
            if(!res.IsSuccess)
            {
                return;
            }
            List<IDataCollectionHandler> handlers;
            lock (locker)
            {
                // Copies the list under the lock so handlers can be added or cleared during
                // dispatch.
                handlers = new List<IDataCollectionHandler>(this.DataCollectionHandlers);
            }
            foreach (var da in handlers)
            {
                if (da.IsClosed) { continue; }
                await System.Threading.Tasks.Task.Run(() =>
                   {
                       // Each handler gets its own clone and no callback, so nothing reports back
                       // when the handlers finish.
                       da.AddCollectionToProcessQueue(res.Content.DeepClone(), null);
                   });
            }
        }
    }
}

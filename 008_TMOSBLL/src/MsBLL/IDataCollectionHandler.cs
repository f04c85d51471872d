/*
 * Queues a data collection for processing and passes a string to the callback when saving
 * finishes. IsClosed reports whether the handler has ended.
 */
using QuariLor;
using System;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IDataCollectionHandler
    {
        void AddCollectionToProcessQueue(TMOS_BLL.Model.BaseDataCollection dataCollection, Action<string> onSaveFinishCallBack);

        /// <summary>
        /// 是否已经结束
        /// </summary>
        [System.ComponentModel.Description("是否已经结束")]
        bool IsClosed { get; }
    }
}

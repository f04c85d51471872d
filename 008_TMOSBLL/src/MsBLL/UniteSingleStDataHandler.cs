/*
 * Handles the data of one finished cycle for a single station in joint measurement.
 * HandleWholeNewCycDatasAsync loads the cycle's data collection. When the task allows it, the
 * method also uploads that cycle and any failed earlier cycles, and reports a failed upload of the
 * newest cycle through OnNewestCycSendFail. AutoSuppleData looks for points missing from a
 * collection and appends the rows found for them in earlier cycles.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.Model;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class UniteSingleStDataHandler : BaseOneCycNewDataHandler, IOneCycNewDataHandler
    {
        public UniteSingleStDataHandler(TMOSTask task, TMOSProject TMOSProject) : base(task, TMOSProject)
        {

        }

        /// <summary>
        /// Receives the project, the task, the cycle number and the failed upload result.
        /// </summary>
        [System.ComponentModel.Description("当最新的周期发送失败时发生")]
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> OnNewestCycSendFail { get; set; }

        /// <summary>
        ///  处理这期的测站数据。读取数据与上传数据。连测使用的。
        /// </summary>
        /// <param name="currentCyc"></param>
        /// <param name="TMOSSetting"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<DataCollection>> HandleWholeNewCycDatasAsync(int currentCyc, TMOSSetting TMOSSetting, System.Threading.CancellationToken token)
        {
            //1 加载数据
            var collRes = AfterMsOneCycHandler.InitialDataCollection(Task, TMOSProject, currentCyc);
            // A failed load is returned as it is, and no upload is attempted.
            if (!collRes.IsSuccess) { return collRes; }
            //2 上传数据
            if (Task.AutoUpLoadToPlatform)
            {
                var uploadRes = await AfterMsOneCycHandler.UpLoadCurrentAndFailCycData(collRes.Content, 5, true, (msg) => { risMsgBroadCast(msg); });
                // The callback fires only when the setting asks for it, the upload failed and a
                // subscriber is set.
                if (TMOSSetting.IsNotifyNewestCycSendFail)//如果通知上传不成功
                {
                    if ((!uploadRes.IsSuccess) && OnNewestCycSendFail != null)
                    {
                        OnNewestCycSendFail(TMOSProject, Task, currentCyc, uploadRes);//通知
                    }
                }
            }
            // The loaded collection is returned even when the upload failed. The upload outcome
            // reaches the caller only through OnNewestCycSendFail.
            return collRes;
        }

        /// <summary>
        /// 补全数据
        /// </summary>
        /// <param name="dc"></param>
        /// <returns></returns>
        [System.ComponentModel.Description("补全数据")]
        public CommonExecuteResult AutoSuppleData(DataCollection dc)
        {
            // Missing points are searched within the task's cycle range, using the rows already in
            // the collection.
            var ll = DataCompleteBLL.GetInFactMissingPoint(dc.TMOSProject.DBName, dc.Task.ID, dc.Task.SuppleDataCycSearchRange, dc.OriginalDatas);//点名必须处理完之后。
            CommonExecuteResult<List<OnePointSuppleResult>> res = AfterMsOneCycHandler.AutoSuppleData(dc.Task, dc.TMOSProject, ll, FindDataMode.OnlyFromPrevious);
            if (res.IsSuccess)
            {
                // Rows are appended only for points whose own search succeeded. When the overall
                // call fails, nothing is added, and the result is returned either way.
                foreach (var sr in res.Content)
                {
                    if (sr.IsSuccess)
                    {
                        dc.OriginalDatas.AddRange(sr.SuppleOrglDs);
                    }
                }
            }
            return res;
        }
    }
}

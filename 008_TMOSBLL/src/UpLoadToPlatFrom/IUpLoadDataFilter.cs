/*
 * Declares a filter that turns a DataCollection into an UpLoadDataCollection and also reports,
 * through out values, whether upload should still go ahead and which point names were flagged as
 * overflowing.
 */
using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using TMOS_BLL.Model;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    [Description("上传数据筛选器")]
    public interface IUpLoadDataFilter
    {
        /// <summary>
        /// 对数据进行筛选，不同的平台实现是不同的，测量结果只要一个观测值不符合要求，整体要打x
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <param name="isStillUpLoad"></param>
        /// <param name="overFlowPoints"></param>
        /// <returns></returns>
        CommonExecuteResult<UpLoadDataCollection> FiltDatas(DataCollection dataCollection, out bool isStillUpLoad, out List<string> overFlowPoints);
    }
}

/*
 * Async lookup of suspect moved points in a task's database, between a base cycle and the current
 * cycle. The result wraps a tuple of point records and two CulCyc lists. The last flag sets
 * whether rough measurement cycles are searched once anomalies are found.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// Both cycle numbers and the database name are passed on every call, so one instance can serve
    /// several projects.
    /// </summary>
    public interface ISuspectMovePointProvider
    {
        /// <summary>
        /// 获取异常点
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="task"></param>
        /// <param name="baseCyc"></param>
        /// <param name="thisCyc"></param>
        /// <param name="isSearchCulCycs">发现异常点之后，是否搜寻粗略测量周期</param>
        /// <returns></returns>
        Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>>
            GetSuspectMovePointAsync(string dbName, TMOSTask task, int baseCyc, int thisCyc, bool isSearchCulCycs);
    }
}

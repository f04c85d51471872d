/*
 * Supplies the data a traverse report needs: adjustment results and closure error asynchronously,
 * and observation records, station cycle info and traverse settings synchronously. ITraverseReport
 * holds one as its DataProvider.
 */
using MathNet.Numerics.Distributions;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public interface ITraverseDataProvider
    {
        /// <summary>
        /// 获取平差结果
        /// </summary>
        /// <returns></returns>
        Task<TMOSTotalAdjResultPackage> GetAdjResult();

        /// <summary>
        /// 获取闭合差
        /// </summary>
        /// <returns></returns>
        Task<CommonExecuteResult<ClosureError>> GetClosureError();

        IEnumerable<BaseCh> GetChDatas();

        List<CycInfo> GetStationInfos();

        /// <summary>
        /// Settings come back as a plain object with no result wrapper, so this call has no failure
        /// path.
        /// </summary>
        TraverseSetting GetSetting();
    }
}

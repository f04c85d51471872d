/*
 * Supplies reference coordinates taken directly from the current study-point values, without cycle
 * data. Each input point becomes one reference coordinate with zero SpdN/E/Z and StationId -1.
 * Each is tagged with the task and the given reference name.
 */
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 使用设置值作为参考坐标
    /// </summary>
    public class SetSpAsReferCoord : BaseCalReferCoord, ICalReferCoord
    {
        
        public SetSpAsReferCoord()
        {
            Name = FormatHelper.GetWord("UseCurrentStudyValue");
            IsNeedCycData = false;
        }
        
        /// <summary>
        /// 计算参考坐标的异步接口
        /// </summary>
        /// <param name="adjustInput"></param>
        /// <param name="referName"></param>
        /// <returns></returns>
        public Task<CommonExecuteResult<List<ReferCoord>>> CalReferCoordAsync(AdjustInput adjustInput, string referName)
        {
            // One ReferCoord is made per Csps entry, so an empty input gives an empty list.
            var referCoords = adjustInput.Csps.Select(t => new ReferCoord()
            {
                N = t.N,
                E = t.E,
                Z = t.Z,
                PointId = t.ID,
                IsControlPoint = t.IsControlPoint,
                StationId = -1,
                POINT_NAME = t.POINT_NAME,
                SpdN = 0,
                SpdE = 0,
                SpdZ = 0
            }).ToList();
            foreach (var refC in referCoords)
            {
                refC.TaskId = Task.ID;
                refC.ReferName = referName;
            }
            // The result is already complete; no work runs on another thread.
            return System.Threading.Tasks.Task.FromResult(new CommonExecuteResult<List<ReferCoord>>(referCoords));
        }
    }
}

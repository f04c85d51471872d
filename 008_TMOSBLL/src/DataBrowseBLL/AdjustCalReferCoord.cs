/*
 * Runs an adjustment for one cycle of input on a background thread and turns the results into
 * reference coordinates for a named reference set. Adjustor log messages are relayed through the
 * inherited MsgBroadCast callback. Each result is tagged with the current task's ID, so the Task
 * property must be set before calling.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 使用平差计算计算
    /// </summary>
    public class AdjustCalReferCoord : BaseCalReferCoord, ICalReferCoord
    {
        public AdjustCalReferCoord()
        {
            Name = FormatHelper.GetWord("AdjustmentCalculate");
            Tips = FormatHelper.GetWord("Requires_3_or_more_control_points");
        }

        /// <summary>
        /// 进行平差计算，并返回平差值
        /// </summary>
        /// <param name="adjustInput"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<ReferCoord>>> CalReferCoordAsync(AdjustInput adjustInput, string refCoordName)
        {
            var autoSplitAdjustor = new AutoSplitStAdjustor();
            // The sender argument is ignored. The message is dropped when no MsgBroadCast callback
            // is assigned.
            autoSplitAdjustor.AdjustLogMsgEvent += (msg, sender) =>
              {
                  MsgBroadCast?.Invoke(msg);
              };
            CommonExecuteResult<TMOSTotalAdjResultPackage> inferRes = null;
            // Fully qualified because the inherited Task property hides the Task type here.
            // Awaiting ensures inferRes is assigned before it is read.
            await System.Threading.Tasks.Task.Run(() =>
              {
                  inferRes = autoSplitAdjustor.CalOneCycDatas(adjustInput);

              });

            if (!inferRes.IsSuccess)
            {
                // On failure only the inner exception is passed on, and no coordinates are
                // returned.
                return new CommonExecuteResult<List<ReferCoord>>(inferRes.InnerException);
            }
            var referCoords = inferRes.Content.Results.Select(t => ToReferCoord(t)).ToList();
            foreach (var refC in referCoords)
            {
                refC.TaskId = Task.ID;
                refC.ReferName = refCoordName;
            }
            return new CommonExecuteResult<List<ReferCoord>>(referCoords);
        }
    }
}

/*
 * Computes reference coordinates by traverse inference over one cycle's data. The calculation runs
 * on a worker thread, and its log messages are forwarded to MsgBroadCast. On failure, the inner
 * exception is returned. On success, each result is converted to a reference coordinate tagged
 * with the task and the given name.
 */
using QuariLor;
using QuariLor.TraverseNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class TraverseCalReferCoord : BaseCalReferCoord, ICalReferCoord
    {
        
        public TraverseCalReferCoord()
        {
            Name = FormatHelper.GetWord("Traverse_infer");

            Tips =
            "1. 如果隧道首尾没有已知高精度控制点，就选择坐标推算，并且多次推算，较差满足后方可使用;\r\n2. 首站测站可作为控制点;";
        }


        public async Task<CommonExecuteResult<List<ReferCoord>>> CalReferCoordAsync(AdjustInput adjustInput, string refCoordName)
        {
            var traverserInferor = new TraverInferCalculator();
            // Messages are forwarded only when MsgBroadCast is set, and they arrive on the worker
            // thread.
            traverserInferor.AdjustLogMsgEvent += new Action<string, object>((msg, sender) =>
            {
                MsgBroadCast?.Invoke(msg);
            });
            CommonExecuteResult<TMOSTotalAdjResultPackage> inferRes = null;
            // The calculation runs on the thread pool so the caller is not blocked while awaiting
            // it.
            await System.Threading.Tasks.Task.Run(
                () =>
                {
                    inferRes = traverserInferor.CalOneCycDatas(adjustInput);
                }
                );

            // A failed inference is returned as a failed result carrying its inner exception, and
            // no coordinates are produced.
            if (!inferRes.IsSuccess)
            {
                return new CommonExecuteResult<List<ReferCoord>>(inferRes.InnerException);
            }
            // Each adjustment result becomes one ReferCoord through ToReferCoord.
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

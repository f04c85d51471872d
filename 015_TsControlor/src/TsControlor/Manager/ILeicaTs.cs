/*
 * Joins all the instrument interfaces into one type and adds a fine-adjust-mode query.
 */
using QuariLor;
using System;
using TsControlor.CMD;

namespace TsControlor.Manager
{

    public interface ILeicaTs:ITsFunctionExecutor,ICmdSendAndReceiver, ISetTsState, IGetTsData, ISetTsAction
    {
        CommonExecuteResult GetFineAdjustMode(Action<GetFineAdjustModeResult> DoAfterAnalyseDataReceive);
    }
}

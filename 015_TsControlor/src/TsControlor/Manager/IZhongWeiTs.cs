/*
 * Adds to the instrument executor an Initial overload that takes only a callback, which receives a
 * CommonExecuteResult besides the returned one.
 */
using QuariLor;
using System;
using TsControlor.CMD;

namespace TsControlor.Manager
{
    public interface IZhongWeiTs : ITsFunctionExecutor, ICmdSendAndReceiver, ISetTsState, IGetTsData, ISetTsAction
    {
        /// <summary>
        /// 对中微不支持由自己来初始化此方法默认返回初始化成功直接进入回调
        /// </summary>
        /// <param name="DoAfterAnalyseDataReceive"></param>
        /// <returns></returns>
        CommonExecuteResult Initial(Action<CommonExecuteResult> DoAfterAnalyseDataReceive);
    }
}

/*
 * Multi-station operator: adds access to its per-station state managers, and an event that passes
 * the operator itself when it closes.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuataLor;
using TsControlor;
using TsControlor.CMD;

using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 负责启动任务和上下线通信模块。
    /// </summary>
    public interface IMutiStMsOperator : IMsOperator
    {
        IEnumerable<SingleStStateManager> GetSingleStStateManagers();

        event Action<IMutiStMsOperator> OnClosing;
    }
}

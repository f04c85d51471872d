/*
 * Adjustment computation: CalOneCycDatas turns one cycle's input into a result package, and
 * FinnalProcess runs over a set of cycles. Events report log messages and progress.
 */
using System;
using System.Collections.Generic;
using QuariLor;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 平差计算接口
    /// </summary>
    public interface IAdjust
    {
        CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input);

        bool IsLogDetail { get; set; }

        event Action<string, object> AdjustLogMsgEvent;

        event ProgressChange OnProgressChanged;

        CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs);
    }
}

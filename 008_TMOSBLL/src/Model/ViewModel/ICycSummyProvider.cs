/*
 * Exposes a settable callback that receives a list of per-cycle adjustment summary views.
 */
using System;
using System.Collections.Generic;
using TMOS_BLL.Model;

namespace TMOS_BLL.Model.ViewModel
{
    public interface ICycSummyProvider
    {
        Action<List<OneCycDataView<CycAdjSummy>>> OnCycSummeriesChanged { set; get; }
    }
}

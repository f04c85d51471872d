/*
 * Pauses for a set number of seconds after a point is skipped during measurement, adding only its
 * own description and working flag to the inherited pause handling.
 */
using QuariLor;
using System.ComponentModel;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 跳點后暫停指定秒的動作
    /// </summary>
    public class PauseSecondsAfterSkipPointWhileMeasureState : PauseSecondsOnMeasureState
    {
        public PauseSecondsAfterSkipPointWhileMeasureState(SingleStStateManager manager)
            : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PauseSecondsWhileMeasureState");
        }
    }
}

/*
 * Pause-seconds state used while the instrument is abnormal. Its Handle override only awaits the
 * base PauseSecondsOnMeasureState handler, so event handling is inherited unchanged and only the
 * description differs.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    public class PauseSecondsOnTsAbnormal : PauseSecondsOnMeasureState
    {
        public PauseSecondsOnTsAbnormal(SingleStStateManager manager)
            : base(manager)
        {
            IsTsWorkingState = true;
            Description = FormatHelper.GetWord("PauseSecondsWhileTsAbnormal");
        }
        public async override Task<CommonExecuteResult> Handle(MonitorEvent action, object args)
        {
            return await base.Handle(action, args);
        }
    }
}

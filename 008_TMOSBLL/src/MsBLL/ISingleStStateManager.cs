/*
 * Single-station state manager contract. On top of monitor event handling, it receives
 * ChQualityOverFlow notifications, state changes, and point reading difference over-limit
 * notifications.
 */
using TsControlor.CMD;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.BLL.DeformationMonitoring;
using QuariLor;
using TMOS_TsControl.Manager;

namespace TMOS_BLL.MsBLL
{
    public interface ISingleStStateManager : TsControlor.BLL.DeformationMonitoring.IMonitorEventHandler
    {
        void NotifyOneStOneChQualityOverFlow(ChQualityOverFlowArgs args);

        void NotifyStateChanged(UIMeasureMessage message);

        void NotifyPointReadingDiffOverFlow(PointReadingDiffOverFlowArgs args);
    }
}

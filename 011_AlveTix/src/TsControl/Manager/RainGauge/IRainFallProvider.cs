/*
 * Rainfall sensor: an ISensor of RainFall that also returns a UI setter for a given controller.
 */
using QuariLor;
using QuataLor.Async;
using TMOS_TsControl.Manager.RainGauge;
using TsControlor;
namespace TsControl.Manager.RainGauge
{
    public interface IRainFallProvider : ISensor<RainFall>
    {
        object GetUISetter(IRainFallUIController controller);
    }
}

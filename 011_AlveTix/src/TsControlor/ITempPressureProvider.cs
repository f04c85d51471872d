/*
 * Temperature-pressure sensor: an ISensor of TempPressure that also returns a UI setter for a
 * controller.
 */
using QuariLor;
using QuataLor.Async;
using TsControl.Manager.TempPressureProvider;
using TsControlor.BLL;
using TsControlor.Model;

namespace TsControlor
{
    public interface ITempPressureProvider : ISensor<TempPressure>
    {
        object GetUISetter(ITempPressureUIController controller);
    }
}

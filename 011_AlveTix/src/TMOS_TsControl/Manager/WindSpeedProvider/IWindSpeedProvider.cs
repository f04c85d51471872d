/*
 * Wind-speed sensor: an ISensor of WindSpeed that also returns a UI setter for a given controller.
 */
using QuataLor.Async;
using TsControlor;
using TsControlor.Model;

namespace TMOS_TsControl.Manager.WindSpeedProvider
{
    public interface IWindSpeedProvider : ISensor<WindSpeed>
    {
        object GetUISetter(IWindSpeedUIController controller);
    }
}

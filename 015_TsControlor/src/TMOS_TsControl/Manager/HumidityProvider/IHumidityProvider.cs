/*
 * Extends ISensor of Humidity with a method returning an untyped UI setter for a controller.
 */
using TsControlor;

namespace TMOS_TsControl.Manager.HumidityProvider
{
    public interface IHumidityProvider : ISensor<Humidity>
    {
        object GetUISetter(IHumidityUIController controller);
    }
}

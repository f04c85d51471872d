/*
 * Extends ISensor of WindSpeed with a method returning an untyped UI setter for a controller.
 */
using TsControlor;

namespace TsControl.Manager.WindSpeedProvider
{
    public interface IWindSpeedProvider : ISensor<WindSpeed>
    {
        object GetUISetter(IWindSpeedUIController controller);


    }
}

/*
 * Extends ISensor of RainFall with a method that returns an untyped UI setter object for a given
 * controller.
 */
using TMOS_TsControl.Manager.RainGauge;
using TsControlor;

namespace TsControl.Manager.RainGauge
{

    public interface IRainFallProvider : ISensor<RainFall>
    {
        object GetUISetter(IRainFallUIController controller);
    }
}

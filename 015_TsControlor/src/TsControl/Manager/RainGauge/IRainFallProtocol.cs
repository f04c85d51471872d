using TMOS_TsControl.Manager.RainGauge;
using TsControlor;

namespace TsControl.Manager.RainGauge
{
    /// <summary>Protocol of a rain gauge; implementations are also loaded as plug-ins.</summary>
    public interface IRainFallProtocol : ISensorProtocol<RainFall>
    {
    }

    /// <summary>The settings page a rain gauge provider may hand its own setter to.</summary>
    public interface IRainFallUIController
    {
    }
}

using TsControlor;

namespace TsControl.Manager.WindSpeedProvider
{
    /// <summary>Protocol of an anemometer.</summary>
    public interface IWindSpeedProtocol : ISensorProtocol<WindSpeed>
    {
    }

    /// <summary>The settings page a wind speed provider may hand its own setter to.</summary>
    public interface IWindSpeedUIController
    {
    }
}

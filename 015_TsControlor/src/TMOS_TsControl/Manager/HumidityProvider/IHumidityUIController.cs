namespace TMOS_TsControl.Manager.HumidityProvider
{
    /// <summary>The settings page a humidity provider may hand its own setter to.</summary>
    public interface IHumidityUIController
    {
    }
}

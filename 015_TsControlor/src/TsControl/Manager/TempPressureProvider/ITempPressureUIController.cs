namespace TsControl.Manager.TempPressureProvider
{
    /// <summary>The settings page a temperature/pressure provider may hand its own setter to.</summary>
    public interface ITempPressureUIController
    {
    }
}

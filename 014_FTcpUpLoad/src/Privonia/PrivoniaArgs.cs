namespace FTcpUpLoad.Privonia
{
    /// <summary>
    /// Settings model for the Privonia platform.
    /// </summary>
    public class PrivoniaArgs
    {
        public string MonitoringStationAddress { get; set; } = "";
    }
}

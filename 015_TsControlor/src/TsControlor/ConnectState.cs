namespace TsControlor
{
    /// <summary>State of a device link such as the protective cover's command line.</summary>
    public enum ConnectState
    {
        Disconnected,
        Connecting,
        Connected,
    }

    /// <summary>Health of a device as last reported; Default until it reports anything.</summary>
    public enum HealthState
    {
        Default,
        Normal,
        Abnormal,
    }
}

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// Kind of a monitoring log line. BaseMsLogger keeps one buffer for measuring messages and one
    /// for communication messages; the *Log names read those same buffers.
    /// </summary>
    public enum LogType
    {
        MeasureMsg = 0,
        MeasureLog = MeasureMsg,
        roadLog = MeasureMsg,
        CommunicateMsg = 1,
        CommunicateLog = CommunicateMsg,
        RealTime = 2,
        Info = 3,
        NORMAL = 4,
        WARNING = 5,
        警告 = WARNING,
        Error = 6,
    }
}

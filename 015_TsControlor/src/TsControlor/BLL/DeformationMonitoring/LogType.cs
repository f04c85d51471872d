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
        // the task's own lines (state changes, warnings, errors, real-time data) go to the measuring buffer,
        // which the task views and RunningBLL.GetTaskState read
        RealTime = MeasureMsg,
        Info = MeasureMsg,
        NORMAL = MeasureMsg,
        WARNING = MeasureMsg,
        警告 = WARNING,
        Error = MeasureMsg,
    }
}

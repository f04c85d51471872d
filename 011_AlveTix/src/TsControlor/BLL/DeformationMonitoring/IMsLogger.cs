/*
 * Typed message logger with per-type buffered text, an append event, an owner object and a
 * delegate-supplied file name.
 */
using System;

namespace TsControlor.BLL.DeformationMonitoring
{
    public interface IMsLogger
    {
        void WriteLogger(string msg, LogType msgType);
        string GetBufferString(LogType logType);
        event Action<IMsLogger, string, LogType> LogAppendEvent;
        void Close();
        object Owner { get; set; }
        Func<string> GetLogFileName { get; set; }
    }
}

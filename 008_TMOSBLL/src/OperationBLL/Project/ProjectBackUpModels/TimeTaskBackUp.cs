/*
 * Holds a timed task's schedule fields for backup and has no behaviour of its own. Its defaults
 * give Ch 1, StartTimeType 0, a timing of hour 0 and minute 0, and DateTaskId -1.
 */
using System;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class TimeTaskBackUp
    {
        public int Ch { get; set; } = 1;
        public long Id { get; set; }
        public int Interval { get; set; }
        public int StartTimeType { get; set; } = 0;
        public DateTime TargetExcuteTime { get; set; }
        public int TimingHour { get; set; } = 0;
        public int TimingMinute { get; set; } = 0;
        public bool HaveMsToday { get; set; } = false;
        public long DateTaskId { get; set; } = -1;
    }
}

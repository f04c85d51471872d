/*
 * Event argument types that carry the project, task, station, CYC and CH of a single-station
 * measurement; subclasses add either a OneChQuality record or AvgSdData with a target string.
 */
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    public abstract class SingleStBaseNotifyArgs
    { 
        public TMOSProject TMOSProject { get; set; }
        public TMOSTask Task { get; set; }
        public StudyPoint Station { get; set; }
        public int CYC { get; set; }

        public int CH { get; set; }
    }

    public class ChQualityOverFlowArgs : SingleStBaseNotifyArgs
    {
        public OneChQuality OneChQuality { get; set; }
    }

    public class PointReadingDiffOverFlowArgs : SingleStBaseNotifyArgs
    {
        public AvgSdData AvgSdData { get; set; }
        public string Target { get; set; }
    }
}

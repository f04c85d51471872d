/*
 * Keeps a named set of measurement thresholds and switches (gross-error limits, reading and
 * between-round differences, search retries, instrument timeouts and power-off intervals) and
 * rebuilds a TMOSSetting from them in ToTMOSSetting. The conversion is a straight property copy
 * with no checks or rescaling. The defaults here therefore become the values of any setting
 * restored from a record that lacks them.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class MsSettingBackUp
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// IsGrossErrorCheck and IsHdGrossErrorCheck default to true and IsOnlyCheckSd to false, so
        /// a record built without these values restores with both checks enabled.
        /// </summary>
        public bool IsGrossErrorCheck { get;  set; } = true;
        public int MaxGrossErrorOverFlowTimes { get;  set; } = 3;
        /// <summary>
        /// DN, DE and DZ map to the lower-case dN, dE and dZ of TMOSSetting, and DSD maps to dSD; a
        /// rename on either side must keep these pairs lined up.
        /// </summary>
        public int DN { get;  set; } = 50;
        public int DE { get;  set; } = 50;
        public int DZ { get;  set; } = 50;
        public bool IsOnlyCheckSd { get;  set; } = false;
        /// <summary>
        /// The thresholds are whole numbers; TurningAngleRegis and LRdSd are the only doubles in
        /// this class, so a fractional value cannot be stored in the other limits.
        /// </summary>
        public int DoubleC { get;  set; } = 20;
        public int GetSdTimes { get;  set; } = 3;
        public int ReSearchInterval { get;  set; } = 10;
        public int HarReadingDiff { get;  set; } = 2;
        public int VarReadingDiff { get;  set; } = 2;
        public int SdReadingDiff { get;  set; } = 1;
        public int HdReadingDiff { get;  set; } = 1;
        public int IndexError { get;  set; } = 40;
        public int HalfChRegZeroDiff { get;  set; } = 5;
        public int BetweenChRegZeroDiff { get;  set; } = 2;
        public int BetweenCh2CDiff { get;  set; } = 9;
        public int BetweenChIndexErrorDiff { get;  set; } = 9;
        public int BetweenChSdDiff { get;  set; } = 2;
        public int DSD { get;  set; } = 60;
        public bool CloseInstrument { get;  set; } = false;
        public int InstruMaxNoResponseTime { get;  set; } = 4;
        public bool IgnoreSomeTsWarning { get;  set; } = true;
        public bool CheckPOON { get;  set; } = false;
        public int MaxCycMsTime { get;  set; } = 30;
        public bool RestrictCycMsTime { get;  set; } = false;
        public bool CheckAngle { get;  set; } = true;
        /// <summary>
        /// ReSearchTime and CpExtraReSearchTime both default to 3, and CpExtraMsTime defaults to 1;
        /// they are copied without any minimum, so a zero is passed on as zero.
        /// </summary>
        public int ReSearchTime { get;  set; } = 3;
        public int CpExtraReSearchTime { get;  set; } = 3;
        public bool AutoPause { get;  set; } = false;
        public bool AlwaysCW { get;  set; } = false;
        public bool AutoUpdateStudyPoint { get;  set; } = false;
        public double TurningAngleRegis { get;  set; } = 2;
        public int PowerOffAllowInterval { get;  set; } = 30;
        public bool IsHdGrossErrorCheck { get;  set; } = true;
        public bool RestartCycAndInstruWhileNoResponse { get;  set; } = false;
        public int PowerOffIntervalWhileNoResponse { get;  set; } = 1;
        public bool AutoShutDowATRMode { get;  set; } = false;
        public int CpExtraMsTime { get;  set; } = 1;
        public double LRdSd { get;  set; } = 1;
        public long Id { get; set; }

        /// <summary>
        /// Builds a fresh TMOSSetting on each call; every threshold and flag is taken over
        /// unchanged, and Name is copied as is, null included.
        /// </summary>
        public TMOSSetting ToTMOSSetting()
        {
            var a = new TMOSSetting
            {
                Name = Name,
                IsGrossErrorCheck = IsGrossErrorCheck,
                MaxGrossErrorOverFlowTimes = MaxGrossErrorOverFlowTimes,
                dN = DN,
                dE = DE,
                dZ = DZ,
                IsOnlyCheckSd = IsOnlyCheckSd,
                DoubleC = DoubleC,
                GetSdTimes = GetSdTimes,
                ReSearchInterval = ReSearchInterval,
                HarReadingDiff = HarReadingDiff,
                VarReadingDiff = VarReadingDiff,
                SdReadingDiff = SdReadingDiff,
                HdReadingDiff = HdReadingDiff,
                IndexError = IndexError,
                HalfChRegZeroDiff = HalfChRegZeroDiff,
                BetweenChRegZeroDiff = BetweenChRegZeroDiff,
                BetweenCh2CDiff = BetweenCh2CDiff,
                BetweenChIndexErrorDiff = BetweenChIndexErrorDiff,
                BetweenChSdDiff = BetweenChSdDiff,
                dSD = DSD,
                CloseInstrument = CloseInstrument,
                InstruMaxNoResponseTime = InstruMaxNoResponseTime,
                IgnoreSomeTsWarning = IgnoreSomeTsWarning,
                CheckPOON = CheckPOON,
                MaxCycMsTime = MaxCycMsTime,
                RestrictCycMsTime = RestrictCycMsTime,
                CheckAngle = CheckAngle,
                ReSearchTime = ReSearchTime,
                CpExtraReSearchTime = CpExtraReSearchTime,
                AutoPause = AutoPause,
                AlwaysCW = AlwaysCW,
                AutoUpdateStudyPoint = AutoUpdateStudyPoint,
                TurningAngleRegis = TurningAngleRegis,
                PowerOffAllowInterval = PowerOffAllowInterval,
                IsHdGrossErrorCheck = IsHdGrossErrorCheck,
                RestartCycAndInstruWhileNoResponse = RestartCycAndInstruWhileNoResponse,
                PowerOffIntervalWhileNoResponse = PowerOffIntervalWhileNoResponse,
                AutoShutDowATRMode = AutoShutDowATRMode,
                CpExtraMsTime = CpExtraMsTime,
                LRdSd = LRdSd,
            };
            // The new object shares nothing with this record except the Name string, so later
            // edits to either do not reach the other.
            return a;
        }
    }
}

/*
 * Holds the limits and switches that control a measurement round, each with a default, and
 * implements IOneChDataRestrict. Most members are plain auto-properties, and ProAttribute gives
 * them display names for editing. GetCheckReadingDiffParam gathers the four repeated-reading
 * limits into a CheckReadingDiffParam.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;

namespace TsControlor.Model
{
    public class BaseTsMsSetting : IOneChDataRestrict
    {
        /// <summary>
        ///两次测回的测回差限，理论上就是双倍的两个测回之间的限差
        /// </summary>
        public double DoubleCDiffInnerCh { get { return BetweenCh2CDiff; } }

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// IsGrossErrorCheck and IsHdGrossErrorCheck share the display text and both default to
        /// true.
        /// </summary>
        [ProAttribute(DisplayName = "超限检查 ")]
        public bool IsGrossErrorCheck { get; set; } = true;

        [ProAttribute(DisplayName = "最多允许超限次数")]
        public int MaxGrossErrorOverFlowTimes { get; set; } = 3;

        /// <summary>
        /// Virtual, so a derived setting can supply different reading limits.
        /// </summary>
        public virtual CheckReadingDiffParam GetCheckReadingDiffParam()
        {
            // The int limits widen to double. CheckHddiff and GetSdRepeatTime keep
            // CheckReadingDiffParam's own defaults, false and 2; they are not taken from
            // IsHdGrossErrorCheck or GetSdTimes.
            return new CheckReadingDiffParam
            {
                HarReadingDiff = HarReadingDiff,
                VarReadingDiff = VarReadingDiff,
                SdReadingDiff = SdReadingDiff,
                HdReadingDiff = HdReadingDiff,
            };
        }

        /// <summary>
        /// dN, dE and dZ all default to 50.
        /// </summary>
        public int dN { get; set; } = 50;
        public int dE { get; set; } = 50;
        public int dZ { get; set; } = 50;

        public bool IsOnlyCheckSd { get; set; } = false;

        public int DoubleC { get; set; } = 20;

        [ProAttribute(DisplayName = "测距次数")]
        public int GetSdTimes { get; set; } = 3;

        [ProAttribute(DisplayName = "重测时间间隔，单位s")]
        public int ReSearchInterval { get; set; } = 10;

        [ProAttribute(DisplayName = "水平角两次度数差")]
        public int HarReadingDiff { get; set; } = 2;

        [ProAttribute(DisplayName = "水平角两次度数差")]
        public int VarReadingDiff { get; set; } = 2;

        [ProAttribute(DisplayName = "斜距两次度数差")]
        public int SdReadingDiff { get; set; } = 1;

        public int HdReadingDiff { get; set; } = 1;

        [ProAttribute(DisplayName = "标准差")]
        public int IndexError { get; set; } = 40;

        public int HalfChRegZeroDiff { get; set; } = 5;

        [ProAttribute(DisplayName = "测回间归零差")]
        public int BetweenChRegZeroDiff { get; set; } = 2;

        /// <summary>
        /// DoubleCDiffInnerCh returns this value and has no setter, so the two always read the
        /// same.
        /// </summary>
        public int BetweenCh2CDiff { get; set; } = 9;
        public int BetweenChIndexErrorDiff { get; set; } = 9;

        [ProAttribute(DisplayName = "测回间斜距互差 ")]
        public int BetweenChSdDiff { get; set; } = 2;

        [ProAttribute(DisplayName = "斜距粗差限制")]
        public int dSD { get; set; } = 60;

        [ProAttribute(DisplayName = "自动关闭仪器")]
        public bool CloseInstrument { get; set; } = false;
        public int InstruMaxNoResponseTime { get; set; } = 4;

        [ProAttribute(DisplayName = "是否忽略部分仪器的警告")]
        public bool IgnoreSomeTsWarning { get; set; } = true;

        [ProAttribute(DisplayName = "每周期开始观测前检查开机")]
        public bool CheckPOON { get; set; } = false;

        [ProAttribute(DisplayName = "单周期测量时间，单位分钟")]
        public int MaxCycMsTime { get; set; } = 30;

        [ProAttribute(DisplayName = "限制单周期测量时间")]
        public bool RestrictCycMsTime { get; set; } = false;

        [ProAttribute(DisplayName = "检查角度")]
        public bool CheckAngle { get; set; } = true;

        /// <summary>
        /// ReSearchTime and CpExtraReSearchTime both default to 3.
        /// </summary>
        [ProAttribute(DisplayName = "重测次数")]
        public int ReSearchTime { get; set; } = 3;

        [ProAttribute(DisplayName = "基准点额外重测次数")]
        public int CpExtraReSearchTime { get; set; } = 3;

        [ProAttribute(DisplayName = "被挡自动暂停")]
        public bool AutoPause { get; set; } = false;

        [ProAttribute(DisplayName = "方向法旋转")]
        public bool AlwaysCW { get; set; } = false;
        /// <summary>
        /// 自动更新监测方案中的坐标信息
        /// </summary>
        [ProAttribute(DisplayName = "自动跟新学习点")]
        public bool AutoUpdateStudyPoint { get; set; } = false;

        /// <summary>
        /// A double in degrees, per its display name, unlike the integer limits around it.
        /// </summary>
        [ProAttribute(DisplayName = "旋转角度校验限差，单位：度")]
        public double TurningAngleRegis { get; set; } = 2;

        [ProAttribute(DisplayName = "关闭仪器允许时间间隔")]
        public int PowerOffAllowInterval { get; set; } = 30;

        [ProAttribute(DisplayName = "超限检查 ")]
        public bool IsHdGrossErrorCheck { get; set; } = true;

        public bool RestartCycAndInstruWhileNoResponse { get; set; } = false;
        [ProAttribute(DisplayName = "多次无响应后重启周期和仪器")]
        public int PowerOffIntervalWhileNoResponse { get; set; } = 1;
        /// <summary>
        /// Virtual, like IsSkipAtFirstError, so a derived setting can change its default.
        /// </summary>
        public virtual bool AutoShutDowATRMode { get; set; } = false;

        [ProAttribute(DisplayName = "控制点特别加测次数")]
        public int CpExtraMsTime { get; set; } = 1;

        /// <summary>
        /// A double in millimetres, per its display name.
        /// </summary>
        [ProAttribute(DisplayName = "盘左盘右斜距差，单位:mm")]
        public double LRdSd { get; set; } = 1;

        public virtual bool IsSkipAtFirstError { get; set; } = false;
    }
}

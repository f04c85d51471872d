/*
 * Holds reading tolerances and summary figures for repeated observing rounds; the classes only
 * carry data and compute nothing.
 */
namespace TsControlor.Model
{
    /// <summary>
    /// Allowed differences between repeated Har, Var, SD and HD readings; the HD check is off
    /// unless CheckHddiff is set, and GetSdRepeatTime defaults to 2.
    /// </summary>
    public class CheckReadingDiffParam
    {
        public double HarReadingDiff { get; set; } = 2;
        public double VarReadingDiff { get; set; } = 2;
        public double SdReadingDiff { get; set; } = 1;
        public double HdReadingDiff { get; set; } = 1;
        public bool CheckHddiff { get; set; } = false;
        public int GetSdRepeatTime { get; set; } = 2;
    }
    /// <summary>
    /// Across several rounds it keeps, for each of four quantities, the largest difference, the
    /// point where it occurred and the two round numbers compared.
    /// </summary>
    public class MulChQuailty
    {
        public double MaxZeroAngleDiff { get; set; }
        public string MaxZeroAngleDiffPoint { get; set; }
        public int MaxZeroAngleDiffCh1 { get; set; }
        public int MaxZeroAngleDiffCh2 { get; set; }
        public double MaxHdDiff { get;  set; }
        public string MaxHdDiffPoint { get;  set; }
        public int MaxHdDiffCh1 { get;  set; }
        public int MaxHdDiffCh2 { get;  set; }
        public double MaxIndexErrorDiff { get; set; }
        public string MaxIndexErrorDiffPoint { get;  set; }
        public int MaxIndexErrorDiffPointCh1 { get;  set; }
        public int MaxIndexErrorDiffPointCh2 { get; set; }
        public double MaxVarReadingDiff { get; set; }
        public string MaxVarReadingDiffPoint { get; set; }
        public int MaxVarReadingDiffCh1 { get;  set; }
        public int MaxVarReadingDiffCh2 { get;  set; }
    }
    /// <summary>
    /// Figures for one round at one station: the largest 2C and index-error differences with the
    /// two points and their values, the zero-direction differences on each face, and the largest HD
    /// difference.
    /// </summary>
    public class OneChQuality
    {
        public string StationName { get; set; }
        public int Ch { get; set; }
        /// <summary>
        /// 测回之间两倍照准差互差的
        /// </summary>
        public double MaxDoubleCDiff { get; set; }
        public string DoubleCPoint1 { get; set; }
        public double Point1_2C { get; set; }
        public string DoubleCPoint2 { get; set; }
        public double Point2_2C { get; set; }
        /// <summary>
        /// 测回之间指标差互差的最大值
        /// </summary>
        public double MaxIndexErrorDiff { get; set; }
        public string IndexErrorPoint1 { get; set; }
        public double Point1_IndexError { get; set; }
        public string IndexErrorPoint2 { get; set; }
        public double Point2_IndexError { get; set; }
        public double LeftZeroDirDiff { get; set; }
        public double RightZeroDirDiff { get; set; }
        public string MaxHdDiffPoint { get; set; }

        public double MaxHdDiff { get; set; } = 0;
    }

}

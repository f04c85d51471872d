/*
 * Plain data holders for quality checks. One holds the limits for repeated readings; the others
 * hold the largest differences found, each stored with the point and Ch values it came from.
 */
namespace TsControlor.Model
{
    /// <summary>
    /// Its four limit defaults match BaseTsMsSetting's. BaseTsMsSetting.GetCheckReadingDiffParam
    /// overwrites those four and leaves CheckHddiff and GetSdRepeatTime at these defaults.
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
    /// Each maximum comes as a group: the value, the name of the point where it occurred, and the
    /// two Ch numbers that were compared.
    /// </summary>
    public class MulChQuailty
    {
        public double MaxZeroAngleDiff { get; set; }

        public string MaxZeroAngleDiffPoint { get; set; }

        public int MaxZeroAngleDiffCh1 { get; set; }

        public int MaxZeroAngleDiffCh2 { get; set; }

        public double MaxHdDiff { get; set; }

        public string MaxHdDiffPoint { get; set; }

        public int MaxHdDiffCh1 { get; set; }

        public int MaxHdDiffCh2 { get; set; }

        public double MaxIndexErrorDiff { get; set; }

        public string MaxIndexErrorDiffPoint { get; set; }

        public int MaxIndexErrorDiffPointCh1 { get; set; }

        public int MaxIndexErrorDiffPointCh2 { get; set; }

        public double MaxVarReadingDiff { get; set; }

        public string MaxVarReadingDiffPoint { get; set; }

        public int MaxVarReadingDiffCh1 { get; set; }

        public int MaxVarReadingDiffCh2 { get; set; }
    }

    /// <summary>
    /// Results for one Ch at one station. Each maximum difference is stored with the two points
    /// that produced it and their separate values, next to the left and right zero-direction
    /// differences.
    /// </summary>
    public class OneChQuality
    {
        public string StationName { get; set; }

        public int Ch { get; set; }

        public double MaxDoubleCDiff { get; set; }

        public string DoubleCPoint1 { get; set; }
        public double Point1_2C { get; set; }


        public string DoubleCPoint2 { get; set; }

        public double Point2_2C { get; set; }

        public double MaxIndexErrorDiff { get; set; }

        public string IndexErrorPoint1 { get; set; }
        public double Point1_IndexError { get; set; }


        public string IndexErrorPoint2 { get; set; }
        public double Point2_IndexError { get; set; }

        public double LeftZeroDirDiff { get; set; }

        public double RightZeroDirDiff { get; set; }

        public double MaxHdDiff { get; set; } = 0;

        public string MaxHdDiffPoint { get; set; }
    }
}

/*
 * Holds one averaged distance measurement: the inherited SDdata readings, plus the largest
 * differences between repeated readings, a count, and availability flags for the record and for
 * three of the differences.
 */
namespace TsControlor.Model
{
    public class AvgSdData : SDdata
    {
        public double MaxHarDiff { get; set; }
        public double MaxVarDiff { get; set; }
        public double MaxSdDiff { get; set; }
        public double MaxHdDiff { get; set; }
        public int GetSdTimes { get; set; }

        public bool IsAvaliable { get; set; }
        public bool IsHarDiffAvaliable { get; set; }
        public bool IsVarDiffAvaliable { get; set; }
        public bool IsSdDiffAvaliable { get; set; }

        public AvgSdData() { }
        /// <summary>
        /// Copies the listed SDdata properties one at a time. The Max*Diff values, GetSdTimes and
        /// the flags keep their defaults (0 and false) for the caller to fill.
        /// </summary>
        public AvgSdData(SDdata sdData)
        {
            this.ER = sdData.ER;
            this.CrossIncl = sdData.CrossIncl;
            this.LenIncl = sdData.LenIncl;
            this.AngleAcc = sdData.AngleAcc;
            this.SDAcc = sdData.SDAcc;
            this.HarAcc = sdData.HarAcc;
            this.VarAcc = sdData.VarAcc;
            this.Har = sdData.Har;
            this.Var = sdData.Var;
            this.SD = sdData.SD;
            this.TimeSpent = sdData.TimeSpent;
            this.Temperature = sdData.Temperature;
        }
    }
}

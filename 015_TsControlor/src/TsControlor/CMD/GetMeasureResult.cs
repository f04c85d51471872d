/*
 * Holds one set of readings (Har, Var, CrossIncl, LenIncl, SD, AngleAcc, Temperature) with status
 * SR; with no constructor, all start at zero.
 */
namespace TsControlor.CMD
{
    public class GetMeasureResult
    {
        public double Har { get; set; }

        public double Var { get; set; }
        public double CrossIncl { get; set; }
        public double LenIncl { get; set; }

        public double SD { get; set; }

        public ExecuteResult SR { get; set; }

        public double AngleAcc { get; set; }

        public float Temperature { get; set; }
    }
}

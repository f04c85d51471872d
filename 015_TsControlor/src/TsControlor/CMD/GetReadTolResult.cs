/*
 * Bundles an ExecuteResult with the integer tolerances Hz_Tolerance and V_Tolerance; the
 * constructor sets all three, and all stay writable.
 */
namespace TsControlor.CMD
{
    public class GetReadTolResult
    {
        public GetReadTolResult(ExecuteResult ER, int Hz_Tolerance, int  V_Tolerance)
        {
            this.ER = ER;
            this.Hz_Tolerance = Hz_Tolerance;
            this.V_Tolerance = V_Tolerance;
        }
        public ExecuteResult ER { get; set; }

        public int Hz_Tolerance { get; set; }
        public int V_Tolerance { get; set; }
    }

        
}

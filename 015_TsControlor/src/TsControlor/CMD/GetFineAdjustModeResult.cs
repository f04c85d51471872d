/*
 * Bundles an ExecuteResult with an AUT_ADJMODE value; the constructor sets both, and both stay
 * writable.
 */
namespace TsControlor.CMD
{
    public class GetFineAdjustModeResult
    {
        public GetFineAdjustModeResult(ExecuteResult ER , AUT_ADJMODE AUT_ADJMODE)
        {
            this.ER = ER;
            this.AUT_ADJMODE=AUT_ADJMODE;
        }
        public ExecuteResult ER { get; set; }
        public AUT_ADJMODE AUT_ADJMODE { get; set; }

    }
}

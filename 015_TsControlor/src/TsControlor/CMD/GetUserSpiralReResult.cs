/*
 * Bundles an ExecuteResult with the ranges dRangeHz and dRangeV, exposed as public fields rather
 * than properties.
 */
namespace TsControlor.CMD
{
    public class GetUserSpiralReResult
    {
        public ExecuteResult ER;
        public double dRangeHz;
        public double dRangeV;

        public GetUserSpiralReResult(ExecuteResult ER , double dRangeHz,double dRangeV)
        {
            this.ER = ER;
            this.dRangeHz = dRangeHz;
            this.dRangeV = dRangeV;
        }
    }
}

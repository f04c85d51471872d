/*
 * Wraps an IAdjIniPoint as an approximate value by handing it to BaseApproximateValue, adding
 * nothing else.
 */
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class ApproximateValue : BaseApproximateValue<IAdjIniPoint>
    {
        public ApproximateValue(IAdjIniPoint source) : base(source)
        {


        }
    }
}

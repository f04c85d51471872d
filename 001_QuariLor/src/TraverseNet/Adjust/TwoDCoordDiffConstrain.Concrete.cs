/*
 * Adds detail text showing the dN and dE targets to three decimals.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public class TwoDCoordDiffConstrain : twoDCoordDiffConstrain
    {
        public override string GetDetail()
        {
            return $"dN：{this.dNRestrict:F3} dE：{this.dERestrict:F3} ";
        }
    }
}

/*
 * A named coordinate with a control-point flag, used as a quasi-steady reference. Clone returns a
 * shallow member copy.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public class BaseQusasiSteadyReferCoord: BaseCoordinatePoint, IQusasiSteadyReferCoord
    {
        public bool IsControlPoint { get; set; }

        public IQusasiSteadyReferCoord Clone()
        {
            return (BaseQusasiSteadyReferCoord)this.MemberwiseClone();
        }
    }
}

/*
 * Stores named reference coordinates in fmos_quasisteadyrefercoord.
 */
using QuariLor.TraverseNet.Adjust;
using QuariLor;
using TsControlor;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_quasisteadyrefercoord")]
    public class ReferCoord : BaseReferCoordinate,IDentity, IQusasiSteadyReferCoord
    {
        public IQusasiSteadyReferCoord Clone()
        {
            // Returns a shallow member copy, typed as the reference-coordinate interface.
            return (ReferCoord)this.MemberwiseClone();
        }
    }
}

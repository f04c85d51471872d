/*
 * Rotates a point's N/E displacement into the frame of a section line. The azimuth from the
 * section's begin point to its end point is computed, CulBySection converts either the
 * current-cycle or the accumulated deltas with it, and the results are written back in place.
 */
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class SetCoordBySectionBLL
    {
        public static void VariationDealWithSection(IThisVariation p, Section s)
        {
            var azi = AngCoordCaculater.GetAzimuth(s.BeginN, s.BeginE, s.EndN, s.EndE);

            double rdN, rdE;
            AngCoordCaculater.CulBySection(p.This_dN, p.This_dE, out rdN, out rdE, azi);

            // Only the N and E components are rewritten here.
            p.This_dN = rdN;
            p.This_dE = rdE;
        }

        public static void VariationDealWithSection(IAcVariation p, Section s)
        {
            var azi = AngCoordCaculater.GetAzimuth(s.BeginN, s.BeginE, s.EndN, s.EndE);

            double rdN, rdE;
            AngCoordCaculater.CulBySection(p.Ac_dN, p.Ac_dE, out rdN, out rdE, azi);

            p.Ac_dN = rdN;
            p.Ac_dE = rdE;
        }
    }
}

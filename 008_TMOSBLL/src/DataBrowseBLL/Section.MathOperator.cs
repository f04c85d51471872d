/*
 * Extends a section with one method that returns a point offset from the section's begin point,
 * turned 90 from the begin-to-end azimuth, at twice the begin-to-end distance.
 */
using QuariLor;
using TMOS_DAL;

namespace TMOS_BLL.DataBrowseBLL
{
    public static class SectionEx
    {
        public static Coordinate GetCoordinateOfXAxis(this TMOS_DAL.MODEL.Section section)
        {
            double azi1 = AngCoordCaculater.CastAzimuth(AngCoordCaculater.GetAzimuth(section.BeginN, section.BeginE, section.EndN, section.EndE) + 90);
            // The offset is double the GetHD value, so a section whose ends are 10 apart yields a
            // point 20 away from BeginN/BeginE.
            double hd = AngCoordCaculater.GetHD(section.BeginN, section.BeginE, section.EndN, section.EndE) * 2;
            return new Coordinate()
            {
                N = section.BeginN + AngCoordCaculater.CaldN(azi1, hd),
                E = section.BeginE + AngCoordCaculater.CaldE(azi1, hd)
            };
        }
    }
}

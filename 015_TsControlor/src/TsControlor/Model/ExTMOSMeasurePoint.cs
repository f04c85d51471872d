/*
 * Extension that turns one instrument reading into expected angles for both faces of a point.
 */
using QuariLor;

namespace TsControlor.Model
{
    public static class ExTMOSMeasurePoint
    {
        public static void SetMsPointMeasurePosition(this ITMOSMeasurePoint p, double CurrentHar, double CurrentVar)
        {
            // A Var below 180 counts as face left. The other face gets Har shifted by 180 and Var
            // as 360 minus it, each passed through CastAzimuth: Har 30 and Var 85 give 210 and 275
            // before that call.
            if (CurrentVar < 180)
            {
                p.ExpectedLHar = CurrentHar;
                p.ExpectedLVar = CurrentVar;
                p.ExpectedRHar = AngCoordCaculater.CastAzimuth(p.ExpectedLHar + 180);
                p.ExpectedRVar = AngCoordCaculater.CastAzimuth(360 - p.ExpectedLVar);
            }
            else
            {
                p.ExpectedRHar = CurrentHar;
                p.ExpectedRVar = CurrentVar;
                p.ExpectedLHar = AngCoordCaculater.CastAzimuth(p.ExpectedRHar - 180);
                p.ExpectedLVar = AngCoordCaculater.CastAzimuth(360 - p.ExpectedRVar);
            }
        }
    }
}

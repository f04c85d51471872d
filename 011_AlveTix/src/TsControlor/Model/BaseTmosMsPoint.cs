/*
 * Defines a measure point with a name and reflector, plus an extension that fills a point's
 * expected left and right face angles from one measured sighting.
 */
using QuariLor;

namespace TsControlor.Model
{
    public class BaseTMOSMeasurePoint :  BaseTargetPosition, ITMOSMeasurePoint,QuariLor.ICoordinate,QuariLor.INE, QuariLor.IMeasurePoint
    {
        public BaseTMOSMeasurePoint()
        {
        }

        public string POINT_NAME { get; set; }

        public ReflectorDefine Reflector { get; set; }
    }

    public static class ExTMOSMeasurePoint
    {
        /// <summary>
        /// 根据最佳测回方向设置测站点的期待方位
        /// </summary>
        /// <param name="point"></param>
        /// <param name="CurrentHar"></param>
        /// <param name="CurrentVar"></param>
        public static void SetMsPointMeasurePosition(this ITMOSMeasurePoint point, double CurrentHar, double CurrentVar)
        {
            // A Var under 180 counts as left face, otherwise right, and the other face is derived:
            // Har 30, Var 88 gives right Har CastAzimuth(210) and Var CastAzimuth(272), while Har
            // 210, Var 272 gives left Har CastAzimuth(30) and Var CastAzimuth(88).
            if (CurrentVar < 180)
            {
                point.ExpectedLHar = CurrentHar;
                point.ExpectedLVar = CurrentVar;
                point.ExpectedRHar = AngCoordCaculater.CastAzimuth(point.ExpectedLHar + 180);
                point.ExpectedRVar = AngCoordCaculater.CastAzimuth(360 - point.ExpectedLVar);
            }
            else
            {
                point.ExpectedRHar = CurrentHar;
                point.ExpectedRVar = CurrentVar;
                point.ExpectedLHar = AngCoordCaculater.CastAzimuth(point.ExpectedRHar - 180);
                point.ExpectedLVar = AngCoordCaculater.CastAzimuth(360 - point.ExpectedRVar);
            }
        }
    }
}

/*
 * A concrete measurement point: it adds a name and a reflector to the position data inherited from
 * BaseTargetPosition, and exposes that data through ITMOSMeasurePoint.
 */
using QuariLor;

namespace TsControlor.Model
{
    public class BaseTMOSMeasurePoint : BaseTargetPosition, ITMOSMeasurePoint
    {
        public BaseTMOSMeasurePoint()
        {
        }

        public string POINT_NAME { get; set; }
        public ReflectorDefine Reflector { get; set; }

        /// <summary>
        /// Each explicit IMeasurePoint member forwards to the inherited property, so reading or
        /// writing through the interface uses the same values as the base class.
        /// </summary>
        double IMeasurePoint.TargetHeight
        {
            get => base.TargetHeight;
            set => base.TargetHeight = value;
        }

        double IMeasurePoint.ExpectedSd
        {
            get => base.ExpectedSd;
            set => base.ExpectedSd = value;
        }

        double IMeasurePoint.ExpectedLHar
        {
            get => base.ExpectedLHar;
            set => base.ExpectedLHar = value;
        }

        double IMeasurePoint.ExpectedLVar
        {
            get => base.ExpectedLVar;
            set => base.ExpectedLVar = value;
        }

        double IMeasurePoint.ExpectedRHar
        {
            get => base.ExpectedRHar;
            set => base.ExpectedRHar = value;
        }

        double IMeasurePoint.ExpectedRVar
        {
            get => base.ExpectedRVar;
            set => base.ExpectedRVar = value;
        }
    }
}

/*
 * Base for temperature-and-pressure sensors that plugs a TempPressCalculator into
 * CommonBinarySensor as its value calculator. It forwards the calculator's messages through
 * MsgBroadCast with the provider as sender and exposes the calculator's reading settings.
 */
using System.Runtime.Remoting.Channels;
using QuariLor;
using TsControl.Manager.TempPressureProvider;
using TsControlor.Manager;


namespace TsControlor
{
    public abstract class BaseTempPresureProvider : CommonBinarySensor<Model.TempPressure>
    {
        public BaseTempPresureProvider()
        {
            valueCalculator = new TempPressCalculator()
            {
                MsgBroadCast = msg =>
                {
                    MsgBroadCast(msg, this);
                }
            };
        }

        private TempPressCalculator valueCalculator;
        protected override BaseSensorValueCalculator<Model.TempPressure> ValueCalculator => valueCalculator;

        public override ISensorReadingSetting SensorReadingSetting
        {
            get
            {
                return valueCalculator.SensorReadingSetting;
            }
            set
            {
                // A setting of any other type is ignored, and the current setting stays unchanged.
                if (value is BaseTempPressureProviderInfo s)
                {
                    valueCalculator.SensorReadingSetting = s;
                }
            }
        }
        /// <summary>
        /// Returns null unless a subclass supplies a UI setter.
        /// </summary>
        public virtual object GetUISetter(ITempPressureUIController controller)
        {
            return null;
        }
    }
}

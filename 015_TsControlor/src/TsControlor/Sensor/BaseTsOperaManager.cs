/*
 * Adds the total station connection Ts to the base manager, so pausing or stopping also stops the
 * instrument's measurement and motor.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using TsControlor.CMD;
using TsControlor.Manager;
namespace TsControlor.Sensor
{
    /// <summary>
    /// 基础测站管理器
    /// </summary>
    public class BaseTsOperaManager : BaseOperaManager
    {
        public TSComunicationManager Ts { get; set; }

        public BaseTsOperaManager()
        {
        }

        /// <summary>
        /// A separate once-only flag, so the instrument is stopped only on the first Stop, after
        /// base.Stop has cleared the message callbacks.
        /// </summary>
        private bool isStoped = false;
        public override void Pause()
        {
            base.Pause();
            if (Ts != null)
            {
                Ts.StopMeasureAndMotor();
                Ts.MaskSignal();
            }
        }
        public override void Stop()
        {
            if (isStoped)
            {
                return;
            }
            isStoped = true;
            base.Stop();
            if (Ts != null)
            {
                Ts.StopMeasureAndMotor();
                Ts.MaskSignal();
            }
        }
    }
}

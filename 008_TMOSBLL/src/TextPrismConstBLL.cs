/*
 * Measures a reflector's constant on the instrument in CSS against a known distance. StartMsSD
 * sets a zero-constant reflectorless test reflector and, once the instrument accepts it, asks for
 * a slope distance. DoAfterGetSD turns that reading into the constant and reports it through
 * FinishEvent, while failures go to ErrorEvent or to broadcast messages.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using TMOS_BLL.Model;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor;

namespace TMOS_BLL
{
    /// <summary>
    /// 检定加常数
    /// </summary>
    public class TextPrismConstBLL: MsgBroadcaster
    {
        /// <summary>
        /// Known distance kept for DoAfterGetSD, which runs later from the instrument callback.
        /// </summary>
        private double KnowHD;
        public TextPrismConstBLL()
        {

        }

        public TMOSTS CSS { get; set; }

        public event Action ErrorEvent;

        public event Action<double, double, double> FinishEvent;

        /// <summary>
        /// CSS must be assigned first. The handlers are installed before SetReflector so that its
        /// timeout or success callback finds them.
        /// </summary>
        public void StartMsSD(ReflectorType RefressType, double KnowHD)
        {
            this.KnowHD = KnowHD;
            var reflector = new ReflectorDefine(TsControlor.CMD.BAP_PRISMTYPE.Reflectorless)
            {
                Prism_Constant = 0,
                RefressType = RefressType,
                NAME = "TextPrism"
            };
            CSS.DoAfterSetReflectorTimeOut = (o) =>
            {
                if (ErrorEvent != null)
                {
                    ErrorEvent();
                }
            };
            CSS.DoAfterSetReflectorSuccess = (TSComunicationManager c) =>
            {
                c.DoAfterGetSDTimeOut = (cc) =>
                {
                    //测量超时
                    risMsgBroadCast(FormatHelper.GetWord("MeasureTimeOut"));
                };
                c.DoAfterGetSD = DoAfterGetSD;
                c.GetRichSD(true, true);
            };
            CSS.SetReflector(reflector, true, true);
        }
        private void DoAfterGetSD(TSComunicationManager CSS, SDdata HVSD)
        {
            switch (HVSD.ER)
            {
                case ExecuteResult.DATAISENABLE:
                    risMsgBroadCast(FormatHelper.GetWord("Distance_data_is_not_available_please_check_the_target_reflection_device"));
                    break;
                case ExecuteResult.HPB:
                    risMsgBroadCast(FormatHelper.GetWord("Accuracy_cannot_be_guaranteed_please_check_if_the_bubble_has_been_adjusted"));
                    break;
                case ExecuteResult.TILTEROVERRANGE:
                    risMsgBroadCast(FormatHelper.GetWord("Dip_Angle_Gauge"));
                    break;
                case ExecuteResult.RETREAT:
                    if (ErrorEvent != null)
                    {
                        ErrorEvent();
                    }
                    break;
                case ExecuteResult.DATATRANSFERTIMEOUT:
                    risMsgBroadCast(FormatHelper.GetWord("Target_blocked"));
                    //通讯超时
                    break;
                case ExecuteResult.DONE:
                    // Var is taken in degrees and converted to radians; the known distance divided
                    // by its sine gives the expected slope distance, and the difference from the
                    // measured SD is scaled by 1000. With KnowHD 10, Var 90 and SD 9.97, the sine
                    // is 1, resultHD is 10 and re is 30.
                    double EDM_VALUE = HVSD.Var / 180 * Math.PI;
                    double resultHD = Math.Abs(KnowHD / Math.Sin(EDM_VALUE));
                    double re = (resultHD - HVSD.SD) * 1000;
                    if (FinishEvent != null)
                    {
                        FinishEvent(re, resultHD, HVSD.SD);
                    }
                    break;
                default:
                    risMsgBroadCast(FormatHelper.GetWord("Unprocessed_exceptions_format", HVSD.ER));
                    break;
            }
        }
        /// <summary>
        /// Does nothing when CSS is not set.
        /// </summary>
        public void Stop()
        {
            if (CSS != null)
            {
                CSS.StopMeasureAndMotor();
            }

        }
    }
}

/*
 * Picks the SMS sender for the given parameters: the API route selects by Platform, the module
 * route selects by ComSmsHardwareType, and any other SendSMSMethod value yields null.
 */
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenSMS;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class SMSSenderFactory
    {
        public ISMSSender GetSmsSender(SMSModuleParam Param)
        {

            switch(Param.SendSMSMethod)
            {
                case SendSMSMethod.ByAPI:
                    return SMSPlatformInfoAtrtibute.GetAPISMSSender(Param.Platform, Param);
                case SendSMSMethod.BySMSModule:
                     return ComSmsHardwareTypeAtrribute.GetSender(Param.ComSmsHardwareType, Param);
                default:
                    break;
            }
            // Reached only when SendSMSMethod matches neither case above.
            return null;
        }
    }
}

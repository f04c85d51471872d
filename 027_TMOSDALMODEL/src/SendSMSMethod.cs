/*
 * Chooses whether SMS messages are sent through an SMS module or through an API.
 */
namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 短信发送方式
    /// </summary>
    public enum SendSMSMethod
    {
        BySMSModule = 0,
        ByAPI = 1,
    }
}

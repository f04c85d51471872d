/*
 * Defines an SMS message (target phone number and text) and the ISMSSender contract, whose SendSMS
 * returns success and leaves details in ExcuteResult.
 */
namespace AlveTix.GalrerenSMS
{
    public class SMS
    {
        public string TargetTel { get; set; }
        public string Msg { get; set; }


    }
    /// <summary>
    /// 短信发送器
    /// </summary>
    public interface ISMSSender
    {
        bool SendSMS(SMS sms);
        string ExcuteResult { get; }

    }

}

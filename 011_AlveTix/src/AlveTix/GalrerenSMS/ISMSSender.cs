/*
 * SMS contracts: a sender returning success and a result string, and an API variant adding id,
 * password, parameters and an introduction.
 */
using QuariLor;

namespace AlveTix.GalrerenSMS
{
    public interface ISMSSender
    {
        string ExcuteResult { get; }
        bool SendSMS(SMS sms);
    }

    public interface IAPISMSParam
    {
        string Uid { get; set; }
        string PassWord { get; set; }
        string Parmeters { get; set; }
    }

    public interface IAPISMSSender : ISMSSender, IAPISMSParam
    {
        string Introduce { get; }
    }
}

using AlveTix.GalrerenComunication;

namespace AlveTix.GalrerenSMS
{
    /// <summary>
    /// 通过串口硬件发送短信
    /// </summary>
    public interface ICOMSMSSender : ISMSSender, IComParam
    {
    }
}

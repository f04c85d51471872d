/*
 * Stores the settings for sending text messages as a FreeSql entity on fmos_smsmoduleparam,
 * covering both a serial-port modem and an API platform. The serial fields default to a COM
 * connection at 9600 baud, 8 data bits, one stop bit and no parity. API sending reads Platform,
 * Uid and PassWord, and SendSMSMethod defaults to ByAPI.
 */
using FreeSql.DataAnnotations;
using System;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenSMS;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 短信模块的参数
    /// </summary>
    [Table(Name = "fmos_smsmoduleparam")]

    public class SMSModuleParam : IComParam, IAPISMSParam, IDentity
    {


        /// <summary>
        /// 目前用不上
        /// </summary>
        public string ComSmsHardwareType { get; set; } = string.Empty;

        /// <summary>
        /// 当发送方式是短信猫时，选用的发送模式
        /// </summary>
        public SendSMSMethod SendSMSMethod { get; set; } = SendSMSMethod.ByAPI;

        public string COM { get; set; } = String.Empty;

        public ConnectMethod Connect_METHOD { get; set; } = ConnectMethod.COM;

        public int BaudRate { get; set; } = 9600;

        public int DataBits { get; set; } = 8;

        public StopBits StopBits { get; set; } = StopBits.One;

        public Parity Parity { get; set; } = Parity.None;

        public string Platform { get; set; } = string.Empty;

        public string Uid { get; set; } = string.Empty;

        public string PassWord { get; set; } = string.Empty;

        /// <summary>
        /// 传送和接收的短信参数，用json来记录
        /// </summary>
        public string Parmeters { get; set; } = string.Empty;

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// Name has no default, unlike the other text fields, so it stays null until set.
        /// </summary>
        public string Name { get; set; }
    }
}

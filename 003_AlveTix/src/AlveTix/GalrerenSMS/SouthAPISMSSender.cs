/*
 * SMS sender for the platform tagged "南方测绘": it fills the URL template with the escaped account
 * id, password, phone number and text, performs the GET, and reads a reply whose fields are
 * separated by '#'.
 */
using System;

namespace AlveTix.GalrerenSMS
{
    [SMSPlatformInfoAtrtibute(Platform = "南方测绘")]
    public class SouthAPISMSSender : BaseAPISMSSender, IAPISMSSender
    {
        public string Introduce
        {
            get
            {
                return " 南方生产监测管理平台短信转发服务";
            }
        }

        /// <summary>
        /// 平台接口地址（测试时可指向本机）
        /// </summary>
        public static string URL = "http://203.0.113.10:8082/短信接口/sms.ashx?name={0}&pass={1}&tel={2}&smstxt={3}";

        public SouthAPISMSSender()
        {
        }

        public bool SendSMS(SMS sms)
        {
            Msg = sms.Msg;
            TargetTel = sms.TargetTel;
            // Null values become empty strings first, so Uri.EscapeDataString never receives null.
            string url = String.Format(URL,
                Uri.EscapeDataString(Uid ?? string.Empty),
                Uri.EscapeDataString(PassWord ?? string.Empty),
                Uri.EscapeDataString(TargetTel ?? string.Empty),
                Uri.EscapeDataString(Msg ?? string.Empty));
            string srcString = GetHtmlFromUrl(url);
            if (String.IsNullOrEmpty(srcString))
            {
                ExcuteResult = "服务器没有返回正确的消息";
                return false;
            }
            // Empty pieces are dropped, so "1#ok" and "#1#ok" both give ["1", "ok"]. A first piece
            // of "1" means success and the second becomes ExcuteResult; "0#busy" returns false
            // with "busy".
            var parts = srcString.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                ExcuteResult = "服务器没有返回正确的消息";
                return false;
            }
            ExcuteResult = parts[1];
            return "1".Equals(parts[0]);
        }
    }
}

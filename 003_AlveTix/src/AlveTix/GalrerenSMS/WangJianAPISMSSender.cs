/*
 * SMS sender for the platform tagged "网建": it sends the account id, key, escaped number and text
 * in a GET request and maps the plain-text reply code to a result message.
 */
using System;

namespace AlveTix.GalrerenSMS
{
    [SMSPlatformInfoAtrtibute(Platform = "网建")]
    public class WangJianAPISMSSender : BaseAPISMSSender, IAPISMSSender
    {

        /// <summary>
        /// 平台接口地址（测试时可指向本机）
        /// </summary>
        public static string URL = "http://utf8.api.smschinese.cn/?Uid={0}&key={1}&smsMob={2}&smsText={3}";

        public WangJianAPISMSSender()
        {
        }

        public bool SendSMS(SMS sms)
        {
            Msg = sms.Msg;
            TargetTel = sms.TargetTel;
            string url = String.Format(URL,
                Uri.EscapeDataString(Uid ?? string.Empty),
                Uri.EscapeDataString(PassWord ?? string.Empty),
                Uri.EscapeDataString(TargetTel ?? string.Empty),
                Uri.EscapeDataString(Msg ?? string.Empty));
            string ExcuteCode = GetHtmlFromUrl(url);
            // A failed request returns false, with ExcuteResult holding the exception message from
            // GetHtmlFromUrl; an empty reply goes to the default branch.
            if (ExcuteCode == null)
            {
                return false;
            }
            // Known negative codes map to fixed messages. The match is on the raw reply, so a code
            // with surrounding whitespace skips these cases.
            switch (ExcuteCode)
            {
                case "-1":
                    ExcuteResult = "没有该用户账号";
                    return false;
                case "-2":
                    ExcuteResult = "接口密钥不正确";
                    return false;
                case "-21":
                    ExcuteResult = "MD5接口密钥加密不正确";
                    return false;
                case "-3":
                    ExcuteResult = "短信数量不足";
                    return false;
                case "-11":
                    ExcuteResult = "该用户被禁用";
                    return false;
                case "-14":
                    ExcuteResult = "短信内容出现非法字符";
                    return false;
                case "-4":
                    ExcuteResult = "手机号格式不正确";
                    return false;
                case "-41":
                    ExcuteResult = "手机号码为空";
                    return false;
                case "-42":
                    ExcuteResult = "短信内容为空";
                    return false;
                case "-51":
                    ExcuteResult = "短信签名格式不正确";
                    return false;
                case "-6":
                    ExcuteResult = "IP限制";
                    return false;

                // Any other reply succeeds only if, after trimming, it parses as an integer above
                // 0: "2" succeeds, while "0", " -1" or plain text fail with the raw reply
                // appended.
                default:
                    int sentCount;
                    if (int.TryParse(ExcuteCode.Trim(), out sentCount) && sentCount > 0)
                    {
                        ExcuteResult = "发送成功";
                        return true;
                    }
                    ExcuteResult = "发送失败：" + ExcuteCode;
                    return false;
            }
        }

        /// <summary>
        /// Tells users that PassWord must hold the account's SMS key, not its login password.
        /// </summary>
        public string Introduce
        {
            get
            {
                return "    密码并不是登录密码，而是短信秘钥，使用账号密码登录http://sms.webchinese.cn后，在“修改短信秘钥”处能查询";
            }
        }
    }
}

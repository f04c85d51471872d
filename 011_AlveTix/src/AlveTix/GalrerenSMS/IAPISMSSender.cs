/*
 * Defines the SMS message shape (target number and text) and an attribute that tags API-based
 * sender classes with a platform name. The attribute's static methods scan assembly types for
 * classes that implement an interface named IAPISMSSender and declare the attribute directly. One
 * method lists the platform names; the other creates the first class whose name matches, and its
 * two-argument overload then copies the account settings onto the new sender.
 */
using System;

using System.Collections.Generic;
using System.Reflection;

namespace AlveTix.GalrerenSMS
{
    /// <summary>
    /// 短信
    /// </summary>
    public class SMS
    {
        /// <summary>
        /// 要发送到的手机号码
        /// </summary>
        public string TargetTel { get; set; }
        /// <summary>
        /// 发送的内容
        /// </summary>
        public string Msg { get; set; }
    }

    /// <summary>
    /// 短信发送平台特性
    /// </summary>
    public class SMSPlatformInfoAtrtibute : Attribute
    {
        /// <summary>
        /// 平台名称
        /// </summary>
        public string Platform
        {
            get
            {
                return platform;
            }
            set
            {
                platform = value;
            }
        }

        protected static string RootDir { get; } = System.AppDomain.CurrentDomain.BaseDirectory;




        private string platform = string.Empty;


        /// <summary>
        /// 列出所有API短信平台类型
        /// </summary>
        /// <returns></returns>
        public static List<string> ListAllSMSAPIPlatforms()
        {
            // This scans the "AlveTix" assembly, while GetAPISMSSender loads AlveTix.dll, so a
            // listed platform may not be found when looked up.
            var asm = Assembly.Load("AlveTix");

            Type[] types = asm.GetTypes();

            List<string> platforms = new List<string>();
            foreach (Type type in types)
            {
                // The interface is matched by its simple name, and the attribute must sit on the
                // class itself; tags inherited from a base class are not counted.
                if (type.GetInterface("IAPISMSSender") != null)
                {
                    if (type.IsDefined(typeof(SMSPlatformInfoAtrtibute), false))
                    {
                        var platformAttribute = (SMSPlatformInfoAtrtibute)Attribute.GetCustomAttribute(type, typeof(SMSPlatformInfoAtrtibute));

                        platforms.Add(platformAttribute.Platform);
                    }
                }
            }
            return platforms;

        }
        /// <summary>
        /// 获取指定平台的短信发送器
        /// </summary>
        /// <param name="Platform"></param>
        /// <param name="Param"></param>
        /// <returns></returns>
        public static IAPISMSSender GetAPISMSSender(string Platform, IAPISMSParam Param)
        {
            // Looks the sender up by name first. PassWord, Uid and Parmeters are copied only when
            // a sender is found, so an unknown platform returns null without Param being read.
            var sender = GetAPISMSSender(Platform);
            if (sender != null)
            {
                sender.PassWord = Param.PassWord;
                sender.Uid = Param.Uid;
                sender.Parmeters = Param.Parmeters;
            }
            return sender;


        }
        /// <summary>
        /// 获取指定平台的短信发送器
        /// </summary>
        /// <param name="Platform"></param>
        /// <returns></returns>
        public static IAPISMSSender GetAPISMSSender(string Platform)
        {

            var asm = Assembly.LoadFrom(RootDir + @"\AlveTix.dll");

            Type[] types = asm.GetTypes();

            List<string> iplatforms = new List<string>();
            foreach (Type type in types)
            {
                if (type.GetInterface("IAPISMSSender") != null)
                {
                    if (type.IsDefined(typeof(SMSPlatformInfoAtrtibute), false))
                    {
                        var platformAttribute = (SMSPlatformInfoAtrtibute)Attribute.GetCustomAttribute(type, typeof(SMSPlatformInfoAtrtibute));
                        // Exact, case-sensitive match on the platform name. The first matching
                        // type in assembly order is created through its public parameterless
                        // constructor, and null is returned if none match.
                        if (platformAttribute.Platform == Platform)
                        {
                            return Activator.CreateInstance(type) as IAPISMSSender;
                        }
                    }
                }
            }
            return null;

        }


    }
}

/*
 * Attribute naming the platform an HTTP SMS sender class serves, with static lookups by reflection
 * over types that implement an interface named IAPISMSSender. ListAllSMSAPIPlatforms lists every
 * tagged platform name. GetAPISMSSender creates the first sender whose name matches, and one
 * overload also copies account settings into it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AlveTix.GalrerenSMS
{

    public class SMSPlatformInfoAtrtibute : Attribute
    {
        protected static string RootDir { get; } = AppDomain.CurrentDomain.BaseDirectory;

        private string platform = string.Empty;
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

        public static List<string> ListAllSMSAPIPlatforms()
        {
            // Resolves the assembly by its name "AlveTix", while GetAPISMSSender loads AlveTix.dll
            // by path from the base directory.
            Type[] _types = System.Reflection.Assembly.Load("AlveTix").GetTypes();
            List<string> _platforms = new List<string>();
            foreach (Type type in _types)
            {
                if (type.GetInterface("IAPISMSSender") != null)
                {
                    if (type.IsDefined(typeof(SMSPlatformInfoAtrtibute), false))
                    {
                        SMSPlatformInfoAtrtibute smsPlatformAll = (SMSPlatformInfoAtrtibute)Attribute.GetCustomAttribute(type, typeof(SMSPlatformInfoAtrtibute));
                        _platforms.Add(smsPlatformAll.Platform);
                    }
                }
            }
            return _platforms;
        }
        /// <summary>
        /// Returns null when no platform matches; otherwise it copies PassWord, Uid and Parmeters
        /// from Param before returning the sender.
        /// </summary>
        public static IAPISMSSender GetAPISMSSender(string Platform, IAPISMSParam Param)
        {
            IAPISMSSender ss = GetAPISMSSender(Platform);
            if (ss != null)
            {
                ss.PassWord = Param.PassWord;
                ss.Uid = Param.Uid;

                ss.Parmeters = Param.Parmeters;
            }
            return ss;
        }
        /// <summary>
        /// Matches by exact, case-sensitive string equality on Platform; the created type needs a
        /// public parameterless constructor.
        /// </summary>
        public static IAPISMSSender GetAPISMSSender(string Platform)
        {
            Type[] _types = System.Reflection.Assembly.LoadFrom(RootDir + "\\AlveTix.dll").GetTypes();
            List<string> _platforms = new List<string>();
            foreach (Type type in _types)
            {
                if (type.GetInterface("IAPISMSSender") != null)
                {
                    if (type.IsDefined(typeof(SMSPlatformInfoAtrtibute), false))
                    {
                        SMSPlatformInfoAtrtibute smsPlatformAll = (SMSPlatformInfoAtrtibute)Attribute.GetCustomAttribute(type, typeof(SMSPlatformInfoAtrtibute));
                        if (smsPlatformAll.Platform == Platform)
                        {
                            IAPISMSSender instance = Activator.CreateInstance(type) as IAPISMSSender;
                            return instance;
                        }
                    }
                }
            }
            return null;
        }
    }
}

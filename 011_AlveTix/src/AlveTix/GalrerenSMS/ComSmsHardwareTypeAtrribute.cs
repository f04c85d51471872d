/*
 * Tags serial-port SMS sender classes with a hardware type name and provides two static lookups
 * over that tag. Both lookups load AlveTix.dll from the application base directory, scan every
 * type, and keep those that implement an interface named ICOMSMSSender and declare this attribute
 * directly. ListAllSMSHardWareType returns their names in type order. GetSender instantiates the
 * first exact match and copies the serial settings onto it.
 */
using AlveTix.GalrerenComunication;
using System;

using System.Collections.Generic;
using System.Reflection;

namespace AlveTix.GalrerenSMS
{
    /// <summary>
    /// 短信硬件类型特性
    /// </summary>
    public class ComSmsHardwareTypeAtrribute : Attribute
    {
        /// <summary>
        /// 名字
        /// </summary>
        public string HardWareType
        {
            get
            {
                return hardWareType;
            }

            set
            {
                hardWareType = value;
            }
        }

        /// <summary>
        /// The base directory of the running application; both lookups append "\AlveTix.dll" to it.
        /// </summary>
        protected static string RootDir { get; } = System.AppDomain.CurrentDomain.BaseDirectory;



        private string hardWareType = string.Empty;


        /// <summary>
        /// 列出所有实现了该接口的类
        /// </summary>
        /// <returns></returns>
        public static List<string> ListAllSMSHardWareType()
        {
            var asm = Assembly.LoadFrom(RootDir + @"\AlveTix.dll");
            Type[] types = asm.GetTypes();

            List<string> ihardwaretypes = new List<string>();
            foreach (Type type in types)
            {
                // GetInterface with a string matches the interface by its simple name, so any
                // interface called ICOMSMSSender qualifies, whatever its namespace.
                if (type.GetInterface("ICOMSMSSender") != null)
                {
                    // IsDefined with inherit set to false requires the attribute on the class
                    // itself, so a subclass of a tagged class is skipped.
                    if (type.IsDefined(typeof(ComSmsHardwareTypeAtrribute), false))
                    {
                        var atr = (ComSmsHardwareTypeAtrribute)Attribute.GetCustomAttribute(type, typeof(ComSmsHardwareTypeAtrribute));

                        ihardwaretypes.Add(atr.HardWareType);
                    }
                }
            }
            return ihardwaretypes;

        }
        /// <summary>
        /// 获取一个指定硬件类型类型的实现
        /// </summary>
        /// <param name="HardWareType"></param>
        /// <returns></returns>
        public static ICOMSMSSender GetSender(string HardWareType, AlveTix.GalrerenComunication.IComParam Param)
        {
            var asm = Assembly.LoadFrom(RootDir + @"\AlveTix.dll");
            Type[] types = asm.GetTypes();

            foreach (Type type in types)
            {
                if (type.GetInterface("ICOMSMSSender") != null)
                {
                    if (type.IsDefined(typeof(ComSmsHardwareTypeAtrribute), false))
                    {
                        var atr = (ComSmsHardwareTypeAtrribute)Attribute.GetCustomAttribute(type, typeof(ComSmsHardwareTypeAtrribute));
                        // Names are compared with ordinal, case-sensitive string equality. The
                        // first matching type in assembly order wins, and null is returned when
                        // none match.
                        if (atr.HardWareType == HardWareType)
                        {
                            // Activator.CreateInstance needs a public parameterless constructor.
                            // Param must be non-null at this point, because all five serial
                            // settings are copied from it.
                            ICOMSMSSender newType = (Activator.CreateInstance(type) as ICOMSMSSender);
                            // 复制参数
                            newType.BaudRate = Param.BaudRate;
                            newType.COM = Param.COM;
                            newType.Parity = Param.Parity;
                            newType.StopBits = Param.StopBits;
                            newType.DataBits = Param.DataBits;
                            return newType;
                        }
                    }
                }
            }
            return null;
        }

    }
}

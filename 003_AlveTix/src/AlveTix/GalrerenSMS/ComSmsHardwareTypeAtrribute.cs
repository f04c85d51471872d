/*
 * Attribute that tags serial-port SMS sender classes with a hardware type name, plus static
 * helpers that find those classes by reflection. Both helpers load AlveTix.dll from the
 * application base directory and consider only types that implement an interface named
 * ICOMSMSSender and carry this attribute directly. ListAllSMSHardWareType collects the names, and
 * GetSender instantiates the matching type and copies the serial settings into it. MyCOMSMSSender
 * is the one tagged implementation here.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace AlveTix.GalrerenSMS
{

    public class ComSmsHardwareTypeAtrribute : Attribute
    {
        protected static string RootDir { get; } = AppDomain.CurrentDomain.BaseDirectory;

        private string hardWareType = string.Empty;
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

        public static List<string> ListAllSMSHardWareType()
        {

            // The interface is matched by name only, and IsDefined with inherit false ignores an
            // attribute placed only on a base class.
            Type[] _types = System.Reflection.Assembly.LoadFrom(RootDir + "\\AlveTix.dll").GetTypes();
            List<string> _hardWareTypes = new List<string>();
            foreach (Type type in _types)
            {
                if (type.GetInterface("ICOMSMSSender") != null)
                {
                    if (type.IsDefined(typeof(ComSmsHardwareTypeAtrribute), false))
                    {
                        ComSmsHardwareTypeAtrribute hardwareTypeAttribute = (ComSmsHardwareTypeAtrribute)Attribute.GetCustomAttribute(type, typeof(ComSmsHardwareTypeAtrribute));
                        _hardWareTypes.Add(hardwareTypeAttribute.HardWareType);
                    }
                }
            }
            return _hardWareTypes;
        }

        #region 根据硬件类型获取串口发送器

        /// <summary>
        /// 根据硬件类型获取串口发送器
        /// </summary>
        /// <param name="HardWareType"></param>
        /// <returns></returns>
        public static ICOMSMSSender GetSender(string HardWareType, IComParam Param)
        {
            // When several types share a name, the first in GetTypes order wins. The type needs a
            // public parameterless constructor for Activator.CreateInstance, and baud rate, port,
            // parity, stop bits and data bits are copied from Param; with no match the result is
            // null.
            Type[] _types = System.Reflection.Assembly.LoadFrom(RootDir + "\\AlveTix.dll").GetTypes();
            foreach (Type type in _types)
            {
                if (type.GetInterface("ICOMSMSSender") != null)
                {
                    if (type.IsDefined(typeof(ComSmsHardwareTypeAtrribute), false))
                    {
                        ComSmsHardwareTypeAtrribute hardwareTypeAttribute = (ComSmsHardwareTypeAtrribute)Attribute.GetCustomAttribute(type, typeof(ComSmsHardwareTypeAtrribute));
                        if (hardwareTypeAttribute.HardWareType == HardWareType)
                        {
                            ICOMSMSSender instance = Activator.CreateInstance(type) as ICOMSMSSender;
                            instance.BaudRate = Param.BaudRate;
                            instance.COM = Param.COM;
                            instance.Parity = Param.Parity;
                            instance.StopBits = Param.StopBits;
                            instance.DataBits = Param.DataBits;

                            return instance;
                        }
                    }
                }
            }

            return null;
        }
        #endregion
    }

    /// <summary>
    /// Registered under the hardware type "测试型号"; SendSMS always returns false and sets
    /// ExcuteResult to "没有实现".
    /// </summary>
    [ComSmsHardwareTypeAtrribute(HardWareType = "测试型号")]
    public class MyCOMSMSSender : ComParam, ICOMSMSSender
    {

        public MyCOMSMSSender()
        {
        }
        private string excuteResult;
        public string ExcuteResult
        {
            get
            {
                return excuteResult;
            }

            protected set
            {
                excuteResult = value;
            }
        }
        public virtual bool SendSMS(SMS sms)
        {
            ExcuteResult = "没有实现";
            return false;
        }
    }
}

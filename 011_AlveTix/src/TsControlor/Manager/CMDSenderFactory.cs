using AlveTix.GalrerenComunication;
using System;
using TsControl.Model;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 收发器工厂
    /// </summary>
    public static class CMDSenderFactory
    {
        /// <summary>
        /// 获取相关的指令收发器
        /// </summary>
        /// <param name="InstrumentType">仪器类型</param>
        /// <param name="PortStatusManager">底层端口连接器</param>
        /// <param name="Setting">具体仪器的控制设置</param>
        /// <returns>相关初始化后的指令收发器</returns>
        public static ITsFunctionExecutor GetCmdSender(InstrumentType InstrumentType, ISendReceiveController PortStatusManager, BaseInstrument Setting)
        {
            // A port manager that is IAllavoTs acts as its own executor and is returned as it is,
            // without Initial.
            if (PortStatusManager is IAllavoTs)
            {
                return PortStatusManager as ITsFunctionExecutor;
            }
            else
            {
                // Throws if the instrument type has no description entry; the sender type must
                // have a parameterless constructor.
                var instrumentTypeDescription = InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[InstrumentType];
                ITsFunctionExecutor res = (ITsFunctionExecutor)Activator.CreateInstance(instrumentTypeDescription.CmdSenderType);
                res.Initial(PortStatusManager, Setting);
                return res;
            }
        }
    }
}

using System;
using QuataLor.Async;
using TsControlor.Model;
using TsControl.Model;
using AlveTix.GalrerenComunication;

namespace TsControlor.Manager
{
    /// <summary>
    /// 获取命令收发者的工厂
    /// </summary>
    public static class CMDSenderFactory
    {

        /// <summary>
        /// 获取命令收发者
        /// </summary>
        /// <param name="InstrumentType"></param>
        /// <param name="PortStatusManager"></param>
        /// <param name="Setting"></param>
        /// <returns></returns>
        public static ITsFunctionExecutor GetCmdSender(InstrumentType InstrumentType, ISendReceiveController PortStatusManager, BaseInstrument Setting)
        {

            // Controllers that implement IAllavoTs already act as the executor and are returned as
            // is, without Initial.
            if(PortStatusManager is IAllavoTs)
            {
                return PortStatusManager as ITsFunctionExecutor;
            }
            else {
                
                // Any other type must be registered in the description table. The sender type must
                // have a parameterless constructor and is then bound to the given controller and
                // settings.
                var s = InstrumentTypeDescriptionAttribute.InstrumentTypeDescriptions[InstrumentType];

                var res = (ITsFunctionExecutor)Activator.CreateInstance(s.CmdSenderType);

                res.Initial(PortStatusManager, Setting);

                return res;

            }
        }
    }
}

/*
 * Communication manager that exposes its communicator and decides whether another parameter set
 * shares its link: equal parameters do, otherwise Param.IsSaveAs decides, and a null Param means
 * no.
 */
using System;
using AlveTix.GalrerenComunication;
using TsControlor.Sensor;

namespace TsControlor
{
    public class CommManager: BaseCommManager, ICommManager
    {
        public CommManager(CommunicationParam param):base(param)
        {
        }

        public ICommunicator GetCommunicator()
        {
            return comm;
        }

        public bool IsUseSameTunnel(CommunicationParam baseInstrument)
        {
            if (baseInstrument.Equals(Param))
            {
                return true;
            }
            else
            {
                return Param != null && Param.IsSaveAs(baseInstrument);
            }
        }
    }
}

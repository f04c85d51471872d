/*
 * Subclasses SokiaCMDSender without adding or overriding anything; both constructors only forward
 * to the base constructors, so all behaviour comes from the base class.
 */
using AlveTix.GalrerenComunication;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class SokiaNETCMDSender : SokiaCMDSender
    {
        public SokiaNETCMDSender(ICommunicator TSComunicationManager
   , BaseInstrument Setting) : base(TSComunicationManager, Setting)
        {
           
        }

        public SokiaNETCMDSender() : base()
        {
        }
    }
}

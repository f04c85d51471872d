/*
 * Communication parameters extended with a protocol name, otherwise the same as
 * CommunicationParam.
 */
using AlveTix.GalrerenComunication;
using QuariLor;
namespace TsControlor.Manager.TempPressureProvider
{
	public class CommonSensorCommArgs: CommunicationParam
    {
        public  string ProtocolName { get; set; }

        public CommonSensorCommArgs() : base()
        {

        }
    }
}

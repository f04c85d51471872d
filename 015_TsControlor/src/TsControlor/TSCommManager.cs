/*
 * Adapts a TSComunicationManager to ICommManager: writes and the byte-receive callback go through
 * its command sender, and the communicator handed out is its SendReceiveController.
 */
using AlveTix.GalrerenComunication;
using QuariLor;
using System.Threading.Tasks;
using TsControlor.Manager;

namespace TsControlor
{

    public class TSCommManager : ICommManager
    {
        private readonly TsControlor.Manager.TSComunicationManager ts;

        public TSCommManager(TsControlor.Manager.TSComunicationManager ts)
        {
            this.ts = ts;
        }

        /// <summary>
        /// Write-only; assigning registers the callback on the command sender, with no getter to
        /// read it back.
        /// </summary>
        public System.Func<byte[], int, Task> OnNewBytesReceive {
            set {
                Ts.GetCMDSender().SetBytesReceiveCallBack(value);
            }
        }

        public TSComunicationManager Ts => ts;

        /// <summary>
        /// 获取通讯器
        /// </summary>
        /// <returns></returns>
        public ICommunicator GetCommunicator() {
            return Ts.SendReceiveController;
        }

        /// <summary>
        /// False when no manager is wrapped; otherwise true if its instrument equals the given
        /// parameters or IsSaveAs matches them.
        /// </summary>
        public bool IsUseSameTunnel(CommunicationParam baseInstrument) {
            return this.Ts != null
                && (this.Ts.Instrument.Equals(baseInstrument)
                        || this.Ts.Instrument.IsSaveAs(baseInstrument));
        }

        public CommonExecuteResult WriteByte(byte[] bytes) {
            return Ts.GetCMDSender().Write(bytes);
        }

    }

}

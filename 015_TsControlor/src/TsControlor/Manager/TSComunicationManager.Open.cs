using System.Threading.Tasks;

namespace TsControlor.Manager
{
    public abstract partial class TSComunicationManager
    {
        /// <summary>
        /// Whether the link to the instrument is open; connectInstrument asks it when the link
        /// reports ready.
        /// </summary>
        public Task<bool> OpenAsync()
        {
            return Task.FromResult(IsConnected && SendReceiveController != null);
        }
    }
}

/*
 * Defines the connection event kinds and a listener contract: a settable TSComunicationManager
 * plus two async handlers, the second also receiving DisConnectArgs.
 */
using AlveTix.GalrerenComunication.Tcp;
using System.Threading.Tasks;
using TsControlor.Manager;

namespace TMOS_TsControl.Manager
{

    public enum TsConnectEvent
    {
        ReLink,

        LinkBreak,
        ReBuildConnection,
        OnActiveReBuildConnection,

    }

    public interface ITsConnectStateListener
    {
        TSComunicationManager Ts { get; set; }

        Task OnConnectEvent(TsConnectEvent happen);

        Task OnConnectEvent(TsConnectEvent happen, DisConnectArgs args);




    }



}

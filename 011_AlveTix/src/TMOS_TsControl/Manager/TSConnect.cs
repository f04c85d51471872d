/*
 * Connection events for an instrument link and a listener contract that receives them. Events
 * arrive either alone or with TCP disconnect arguments, and the listener is bound to a
 * TSComunicationManager through Ts.
 */
using System.Threading.Tasks;
using TsControlor.Model;
using TsControlor.Manager;

namespace TMOS_TsControl.Manager
{
    public enum TsConnectEvent { ReLink, LinkBreak, ReBuildConnection, OnActiveReBuildConnection }

    public interface ITsConnectStateListener 
    {
        Task OnConnectEvent(TsConnectEvent happen);
        Task OnConnectEvent(TsConnectEvent happen, AlveTix.GalrerenComunication.Tcp.DisConnectArgs args);
        TsControlor.Manager.TSComunicationManager Ts { get; set; }
    }
}

using System;
using System.Net.Sockets;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Model;
using QuariLor;
using System.Threading.Tasks;

namespace TsControlor.Manager
{
    /// <summary>
    /// Full instrument driver surface. Initial or InitialTs must run before commands are sent.
    /// </summary>
    public interface ITsFunctionExecutor : ICmdSendAndReceiver, ISetTsState, IGetTsData, ISetTsAction
    {
        /// <summary>
        /// Tells the executor that pending callbacks have been cancelled.
        /// </summary>
        void NotifyCallBackCacnelled();

        void SetCmdLogReceiveCallBack(Action<CmdLog> onCmdReceiveCallBack);

        ITsPowerSetting Setting { get; }

        /// <summary>
        /// Whether the most recent command sent was an instrument command.
        /// </summary>
        bool IsLastCmdIsTsCmd { get; }

        /// <summary>
        /// When the instrument last sent a line.
        /// </summary>
        DateTime LastGetCmdlineTime { get; }

        /// <summary>
        /// Decides which received lines are instrument answers (a communication module sets it).
        /// </summary>
        ICmdFilter CmdFilter { get; set; }

        void Initial(AlveTix.GalrerenComunication.ICommunicator dataCommunitation, BaseInstrument setting);

        /// <summary>
        /// Starts up the instrument through the given communication manager, with a timeout.
        /// </summary>
        Task<TSExecuteResult> InitialTs<T>(T ts,long timeOut) where T:TSComunicationManager;
    }
}

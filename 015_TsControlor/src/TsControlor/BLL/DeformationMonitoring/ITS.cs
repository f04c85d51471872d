/*
 * Contract for a total station as used by the deformation monitoring state machine: synchronous
 * and cancelable asynchronous commands for measuring and turning, plus link events.
 */
using System;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication.Tcp;
using QuataLor.Async;
using QuariLor;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// The instrument as the monitoring state machine sees it: the commands one station's cycle
    /// uses and the link events it reacts to.
    /// </summary>
    public interface ITS
    {
        TSComunicationManager Ts { get; set; }

        bool IsAutoSetATR { get; }

        /// <summary>
        /// These are delegate properties returning Task rather than C# events. Each holds one
        /// handler that the raiser can await, and assigning a new one replaces the previous
        /// handler.
        /// </summary>
        Func<ITS, string, Task> TsMsgBroadCastEvent { get; set; }
        Func<ITS, Task> ReLinkEvent { get; set; }
        Func<ITS, Task> LinkBreakEvent { get; set; }
        Func<ITS, DisConnectArgs, Task> OnReBuildConnection { get; set; }

        CommonExecuteResult GetRichSD(bool haveRef, bool isFirstRead);

        CancelableOperation<TSExecuteResult<SDdata>> GetRichSDAsync(bool haveRef, bool isFirstRead);

        void MaskSignal();

        Task Release(bool isTsShared);

        CancelableOperation<TSExecuteResult<ExecuteResult>> SetReflectorAsync(ReflectorDefine Reflector);

        void StopMeasureAndMotor();

        CancelableOperation<TSExecuteResult<AngleData>> GetAngleAsync();

        CancelableOperation<TSExecuteResult<ExecuteResult>> TurnPositionAsync(double har, double @var);

        CancelableOperation<TSExecuteResult<ExecuteResult>> SetATRByUserAsync(bool onoff);
    }
}

/*
 * Protective cover contract. RiseCoverAsync and DeclineCoverAsync return cancelable operations
 * bounded by a millisecond timeout and an isEnableWait predicate. A parameterless
 * DeclineCoverAsync overload returns CommonExecuteResult directly. Connect is async. SetArags and
 * SetTs supply connection arguments and the total-station manager, and IsConnectTunnelSameAs
 * compares the cover's link with an instrument.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using TMOS_TsControl.Manager;
using QuataLor.Async;
using TsControlor.Model;
using TsControlor.Manager;

namespace TsControlor
{
    public interface IProtectCover
    {
        string Name { get; }
        Action<string, IProtectCover> Logger { get; set; }
        string Alias { get; }
        bool IsConnectTunnelSameAs(BaseInstrument instrument);
        CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> RiseCoverAsync(int timeOutMs, Func<bool> isEnableWait);
        CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> DeclineCoverAsync(int timeOutMs, Func<bool> isEnableWait);
        CommonExecuteResult DeclineCoverAsync();
        Task<CommonExecuteResult> Connect();
        void Dispose();
        void SetArags(ProtectCoverConnArgs args);
        void SetTs(TSComunicationManager tSComunicationManager);
    }
}

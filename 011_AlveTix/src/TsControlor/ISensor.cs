/*
 * Generic sensor contract for a reading type T. InitialSensor takes read-timing settings, the
 * total-station manager and user data. Start returns a Task, and GetValueAsync returns a
 * cancelable operation bounded by waitTimeOut. LatestValue pairs the last reading with its time,
 * and IsUseTsCnnTunnel reports channel sharing.
 */
using QuariLor;
using System;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControl.Manager.TempPressureProvider;
using TsControlor.Manager;

namespace TsControlor
{
    public interface ISensor<T>
    {
        string Name { get; }
        Tuple<T, DateTime> LatestValue { get; }
        bool IsUseTsCnnTunnel { get; }
        CancelableOperation<TSExecuteResult<T>> GetValueAsync(int waitTimeOut);
        void StopGetValue();
        Action<string, ISensor<T>> MsgBroadCast { get; set; }
        void Dispose();
        Task<CommonExecuteResult> Start();
        string GetUserData();
        CommonExecuteResult InitialSensor(ISensorReadingSetting info, TSComunicationManager tSComunicationManager, string userData);
        CommonExecuteResult SetUserData(string userData);
    }
}

using System.Threading.Tasks;
using QuariLor;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// Receives the monitoring events of one station; args carries what the event needs (a
    /// message, a flag, the disconnect arguments).
    /// </summary>
    public interface IMonitorEventHandler
    {
        Task<CommonExecuteResult> Handle(MonitorEvent action);

        Task<CommonExecuteResult> Handle(MonitorEvent action, object args);
    }
}

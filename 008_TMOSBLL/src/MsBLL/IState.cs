/*
 * State contract for measurement. Each state handles a MonitorEvent, with or without an argument
 * object, and returns a result. It also reports its description and whether it is a Ts working
 * state.
 */
using AlveTix;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL.DeformationMonitoring;
using TMOS_TsControl.Manager;

namespace TMOS_BLL.MsBLL
{
    public interface IState
    {
        Task<CommonExecuteResult> Handle(MonitorEvent action);

        Task<CommonExecuteResult> Handle(MonitorEvent action, object args);

        /// <summary>
        /// 状态的描述
        /// </summary>
        string Description { get; }

        /// <summary>
        ///  处于Ts工作的状态 ,和TS建立测量通信连接后进入收首工作的状态
        /// </summary>
        bool IsTsWorkingState { get; }
    }  
}

/*
 * Three processors for finished measurement work. One handles a station finishing a time task, one
 * handles a whole new cycle's data asynchronously with cancellation, and one handles one station's
 * team for a target cycle synchronously. The two data handlers share the same event pair: a
 * general message with a payload, and an important message tagged with project, task and cycle
 * number.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 处理一个测站测量完一个时间节点
    /// </summary>
    [Description("处理一个测站测量完一个时间节点")]
    public interface IOneStFinishTimeTaskProcesser
    {
        void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc);
    }


    /// <summary>
    /// Its description requires one instance to be reused for every new cycle, so any per-cycle
    /// state must be reset inside HandleWholeNewCycDatasAsync.
    /// </summary>
    [Description("实现类必须能各个新的周期，都不需要重新实例化一个")]
    public interface IOneCycNewDataHandler
    {
        Task<CommonExecuteResult<DataCollection>> 
            HandleWholeNewCycDatasAsync(int currentCyc, TMOSSetting TMOSSetting, System.Threading.CancellationToken token);

        /// <summary>
        /// 附带项目，附带任务。附带消息类型
        /// </summary>
        event Action<string, object> MsgBroadCastEvent;

        event Action<TMOSProject, TMOSTask, int, string> OnImportanceMsgBroadCast;
    }


    /// <summary>
    /// 仅仅处理一个测站的一个班组
    /// </summary>
    public interface IOneStOneTeamDataHandler
    {
        event Action<string, object> MsgBroadCastEvent;

        event Action<TMOSProject, TMOSTask, int,string> OnImportanceMsgBroadCast;

        CommonExecuteResult HandleNewCycStTeamDatas(long stationId,long teamId,int targetCyc, TMOSSetting TMOSSetting);
    }
}

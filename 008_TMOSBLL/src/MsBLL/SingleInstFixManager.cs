/*
 * Single-station auto manager that acts as its own end-of-cycle processor. When a station finishes
 * a cycle, the cycle number and the current running setting go to the injected new-data handler,
 * and the handler's ordinary and important messages are written to this manager's log.
 */
using QuariLor;
using System.ComponentModel;
using TMOS_BLL.Model;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class SingleInstFixManager : SingleStAutoManager, IOneStFinishTimeTaskProcesser
    {
        protected readonly IOneCycNewDataHandler OneCycNewDataHandler;

        public SingleInstFixManager(TMOSTS css, StudyPoint station, TMOSTask task, TMOSProject project, TMOSSetting TMOSSetting, IOneCycNewDataHandler oneCycNewDataHandler) : base(css, station, task, project, TMOSSetting)
        {
            this.OneStFinishTimeTaskProcesser = this;
            this.OneCycNewDataHandler = oneCycNewDataHandler;
            this.OneCycNewDataHandler.MsgBroadCastEvent += (m, s) => Log(m);
            this.OneCycNewDataHandler.OnImportanceMsgBroadCast += (p, t, c, m) => Log(m);
        }
        [Description("处理测量完一个周期")]
        public virtual void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc)
        {
            // The running setting is cast with as, so a setting that isn't a TMOSSetting reaches
            // the handler as null.
            OneCycNewDataHandler.HandleWholeNewCycDatasAsync(currentCyc, RuningParameter.TMOSSetting as TMOSSetting, RunningToken);
        }
    }
}

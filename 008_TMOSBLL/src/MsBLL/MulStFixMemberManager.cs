using System.ComponentModel;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 多测站固定任务中的一个测站
    /// One station of a fixed multi-station task. Its cycle number follows the other stations
    /// (MulStFixOperator.GetMemberNextCyc), and a finished cycle is handed to the handler shared by
    /// all stations once every station has measured it.
    /// </summary>
    public class MulStFixMemberManager : SingleInstFixManager, ICycIndexSetter
    {
        /// <summary>
        /// The operator that groups the stations of the task; set by MulStFixOperator.
        /// </summary>
        public MulStFixOperator MulStFixManagerOperator { get; set; }

        public MulStFixMemberManager(TMOSTS css, StudyPoint station, TMOSTask task, TMOSProject project, int nextCyc, TMOSSetting TMOSSetting, IOneCycNewDataHandler oneCycNewDataHandler) : base(css, station, task, project, TMOSSetting, oneCycNewDataHandler)
        {
            this.CycIndexSetter = this;
            // The cycle before the next one, so the first cycle started is nextCyc.
            RuningParameter.MeasuringCYC = nextCyc - 1;
        }

        public void SetCycIndexBeforeCycStart(RuningParameter runingParameter)
        {
            runingParameter.MeasuringCYC = MulStFixManagerOperator.GetMemberNextCyc(this);
        }

        [Description("处理测量完一个周期")]
        public override void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc)
        {
            // The shared handler takes the cycle once, when the last station has finished it.
            if (MulStFixManagerOperator.IsAllStationFinishMeasure(currentCyc))
            {
                base.ProcessOneStFinishTimeTask(project, task, station, currentCyc);
            }
        }
    }
}

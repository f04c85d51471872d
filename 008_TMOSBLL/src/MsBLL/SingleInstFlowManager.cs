using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 多测站变网形任务中的一个测站
    /// One station of a flowing multi-station task, started by hand at the station the user chose.
    /// Like a traverse run it has no time plan: each start measures one cycle at once, here with the
    /// task's round count. A continued task adds this station to the newest cycle; otherwise a new
    /// cycle begins.
    /// </summary>
    public class SingleInstFlowManager : TraverseMsManager
    {
        public SingleInstFlowManager(TMOSTS CSS, StudyPoint Station, TMOSTask Task, TMOSProject TMOSProject, TMOSSetting runingParameter) : base(CSS, Station, Task, TMOSProject, runingParameter)
        {
            ChCount = Task.ChCount;
        }

        public override void SetCycIndexBeforeCycStart(RuningParameter runingParameter)
        {
            if (orldBLL.getMaxCYC(Task.ID, out int maxCyc))
            {
                runingParameter.MeasuringCYC = Task.IsContinue ? maxCyc : maxCyc + 1;
            }
            else
            {
                runingParameter.MeasuringCYC = 1;
            }
        }
    }
}

using QuariLor;
using System;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 多测站变网形任务中的一个测站
    /// One station of a flowing multi-station task, started by hand at the station the user chose.
    /// The task has no time plan: each start measures one cycle at once, with the task's round count.
    /// A continued task adds this station to the newest cycle; otherwise a new cycle begins.
    /// </summary>
    public class SingleInstFlowManager : SingleStAutoManager, ICycIndexSetter, ICycStartTimeSetter, IDateTaskSetter, IOneStFinishTimeTaskProcesser
    {
        public SingleInstFlowManager(TMOSTS CSS, StudyPoint Station, TMOSTask Task, TMOSProject TMOSProject, TMOSSetting runingParameter) : base(CSS, Station, Task, TMOSProject, runingParameter)
        {
            this.CycStartTimeSetter = this;
            this.CycIndexSetter = this;
            this.DateTaskSetter = this;
            this.OneStFinishTimeTaskProcesser = this;
        }

        public CommonExecuteResult InitialDateTask(RuningParameter runingParameter)
        {
            runingParameter.DateTask = new TMOS_DAL.MODEL.DateTask();
            runingParameter.DateTask.TimeTasks.Add(new TimeTask { CH = Task.ChCount, StartTimeType = AlveTix.OtherModel.TimeTaskStartTime.Immediate });
            return new CommonExecuteResult { IsSuccess = true };
        }

        public bool FindStartTime(RuningParameter runingParameter)
        {
            var timeTask = RuningParameter.DateTask.TimeTasks[0];
            // One cycle per start.
            if (timeTask.HaveMsToday) { return false; }
            timeTask.HaveMsToday = true;
            RuningParameter.MeasuringTimeTask = timeTask;
            timeTask.TargetExcuteTime = DateTime.Now.AddSeconds(5);
            this.startCycTimer();
            return true;
        }

        public void SetCycIndexBeforeCycStart(RuningParameter runingParameter)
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

        /// <summary>
        /// The cycle is adjusted by hand once every station has measured it.
        /// </summary>
        public void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc)
        {
        }
    }
}

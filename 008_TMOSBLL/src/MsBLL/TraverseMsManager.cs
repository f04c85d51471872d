/*
 * An automatic single-station manager that registers itself as its own cycle start time, cycle
 * index, date task and one-station-finish handlers. Its schedule is one immediate time task with
 * ChCount as CH, run at most once per day flag, started five seconds after FindStartTime and
 * always numbered cycle 1.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    public class TraverseMsManager : SingleStAutoManager, ICycIndexSetter, ICycStartTimeSetter, IDateTaskSetter, IOneStFinishTimeTaskProcesser
    {
        /// <summary>
        /// Defaults to 2; a new value only takes effect if set before InitialDateTask builds the
        /// time task.
        /// </summary>
        public int ChCount { get; set; } = 2;

        public TraverseMsManager(TMOSTS CSS, StudyPoint Station, TMOSTask Task, TMOSProject TMOSProject, TMOSSetting runingParameter) : base(CSS, Station, Task, TMOSProject, runingParameter)
        {
            this.CycStartTimeSetter = this;
            this.CycIndexSetter = this;
            this.DateTaskSetter = this;
            this.OneStFinishTimeTaskProcesser = this;
        }

        public CommonExecuteResult InitialDateTask(RuningParameter runingParameter)
        {
            // Any existing DateTask is replaced, so earlier time tasks are discarded.
            runingParameter.DateTask = new TMOS_DAL.MODEL.DateTask();
            runingParameter.DateTask.TimeTasks.Add(new TimeTask { CH = ChCount, StartTimeType = TimeTaskStartTime.Immediate });
            return new CommonExecuteResult { IsSuccess = true };
        }

        public bool FindStartTime(RuningParameter runingParameter)
        {
            // This reads the RuningParameter property, not the argument, and relies on the time
            // task that InitialDateTask added.
            var timeTask = RuningParameter.DateTask.TimeTasks[0];
            // The first call sets the target to now plus 5 seconds and starts the timer; once
            // HaveMsToday is set, later calls return false without restarting it.
            if (timeTask.HaveMsToday) { return false; }
            timeTask.HaveMsToday = true;
            RuningParameter.MeasuringTimeTask = timeTask;
            timeTask.TargetExcuteTime = DateTime.Now.AddSeconds(5);
            this.startCycTimer();
            return true;
        }

        public virtual void SetCycIndexBeforeCycStart(RuningParameter runingParameter)
        {
            // Every cycle is numbered 1; subclasses can override this.
            runingParameter.MeasuringCYC = 1;
        }

        public void ProcessOneStFinishTimeTask(TMOSProject project, TMOSTask task, StudyPoint station, int currentCyc)
        {
        }
    }
}

/*
 * Holds one station's running state: the current cycle and CH, retry and overflow counters,
 * buffers of measured and error points, and the day's time-task schedule. SetParamDefult resets
 * the counters and CH but keeps the cycle and buffers. ClearBuffer empties the buffers, and Resume
 * restores the cycle, CH and buffers from saved state. SetMultiFlowTaskBLL edits a task's continue
 * flag and round count and shows the highest cycle already stored for that task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class RuningParameter: TsControlor.BLL.DeformationMonitoring.BaseRuningParameter
    {
        /// <summary>
        /// The angle offset starts at 0 and the counters start from their defaults.
        /// </summary>
        public RuningParameter(TMOSSetting TMOSSetting) : base(TMOSSetting) {
            AngleOffset = 0;
            SetParamDefult();
        }

        public List<ErrorPoint> ErrorPoints { get; } = new List<ErrorPoint>();
        public bool IsCurrentCycAddCycInfo { get; set; } = false;
       public DateTime LastGetDataTime { get; set; } = DateTime.Now;
        public DateTime CurrentCycStartMeasureTime { get; set; } = DateTime.Now;
        /// <summary>
        /// MeasuringCYC is left alone here, so the cycle number survives a reset of the per-cycle
        /// counters.
        /// </summary>
        public void SetParamDefult() {
            IsCurrentCycAddCycInfo = false;
            BaseDirBuceChCount = 0;
            TargetNotFoundTimes = 0;
            _2COverFlowTimes = 0;
            RDifOverFlowTimes = 0;
            HalfChRegZeroOverFlowTimes = 0;
            MeasuringCH = 0;
            ReMsHalfChTimes = 0;
            SdOverFlowTimes = 0;
        }
        /// <summary>
        /// Appends to the buffers without clearing them, so any points already buffered remain
        /// alongside the restored ones.
        /// </summary>
        public void Resume(StationTaskState stationTaskState,IEnumerable<OriginalData> orglds,IEnumerable<ErrorPoint> errorPoints) {
            MeasuringCYC = stationTaskState.CYC;
            MeasuringCH = stationTaskState.CH;
            MeasurePointBuf.AddRange(orglds);
            ErrorPoints.AddRange(errorPoints);
        }

       
        public void SetParamDefultAndClearBuf(){ 

            SetParamDefult();
            ClearBuffer();
        }

        public void ClearBuffer() {
            
            ErrorPoints.Clear();
            MeasurePointBuf.Clear();
            SdDataBuffer.Clear();
        }

      

        public int BaseDirBuceChCount { get; set; }
        public double AngleOffset { get; set; }
        public int MeasuringCYC { get; set; } 
        public int SwitchBaseDirTime { get; set; }
        /// <summary>
        /// CH of the time task being measured, or 0 when none is set.
        /// </summary>
        public int TargetCH {
            get {
                if (MeasuringTimeTask != null)
                {
                    return MeasuringTimeTask.CH;
                }
                else
                {
                    return 0;
                }
            }
        }

        public TimeTask MeasuringTimeTask { get; set; }
        public StudyPoint Station { get; set; }
        public StInfo CycInfo { get; set; }
        public DateTask DateTask { get; set; }
        public bool CheckPOON => TMOSSetting.CheckPOON;

        /// <summary>
        /// 插入时间任务
        /// </summary>
        public TimeTask InsertTimeTask(int chCount) {

           
            // The new task is due ten seconds from now. Example: at 14:59:55 it gets 15:00:05,
            // with TimingHour 15 and TimingMinute 0.
            DateTime excuteTime = DateTime.Now.AddSeconds(10);
            var newTimeTask = new TimeTask() { CH = chCount ,TargetExcuteTime=excuteTime,TimingHour=excuteTime.Hour,TimingMinute=excuteTime.Minute, StartTimeType= AlveTix.OtherModel.TimeTaskStartTime.Timing };
            // Appended when the schedule is empty or nothing is being measured; otherwise placed
            // just before the current task so it runs first. Either way it becomes the measuring
            // task.
            if (DateTask.TimeTasks.Count == 0 || MeasuringTimeTask == null)
            {
                DateTask.TimeTasks.Add(newTimeTask);
            }
            else {
                DateTask.TimeTasks.Insert(DateTask.TimeTasks.IndexOf(MeasuringTimeTask), newTimeTask);
            }
            MeasuringTimeTask = newTimeTask;
            return newTimeTask;
        }
    }

    public class SetMultiFlowTaskBLL : AlveTix.OtherModel.MsgBroadcaster
    {
        TMOSProject TMOSProject;
        int maxCYC;
        public int MaxCYC { get => maxCYC; set => Set(ref maxCYC, value); }
        TMOSTask task;
        /// <summary>
        /// Assigning a task reads the highest stored CYC for that task from the project database;
        /// MaxCYC changes only when that query succeeds.
        /// </summary>
        public TMOSTask Task { get => task ;
            set {
                task = value;
                if (new OriginalDataBLL(TMOSProject.DBName).Max(p => p.CYC, p => p.TaskId == value.ID, out int c))
                {
                    MaxCYC = c;

                }
            }
            
        }
        public bool IsContinue { get; set; } = true;
        public int ChCount { get; set; } = 1;

        public SetMultiFlowTaskBLL(TMOSProject TMOSProject) {

            this.TMOSProject = TMOSProject;
        }
        /// <summary>
        /// Rejects a round count below 1 with a broadcast message; otherwise copies the flag and
        /// count onto the Task object and returns true.
        /// </summary>
        public bool Save() {

            if (ChCount < 1)
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("The_number_of_Round_must_be_greater_than_1"));
                return false;
            }
            Task.IsContinue = IsContinue;
            Task.ChCount = ChCount;

            return true;

        }
        public void Initial() {
            
        }

    }
}

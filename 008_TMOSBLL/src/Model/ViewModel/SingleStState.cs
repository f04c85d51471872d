/*
 * Keeps a bindable view of one station's automatic measurement run for a UI. It mirrors the state
 * raised by a SingleStStateManager: time-task rows, the current row's status text and progress,
 * the cycle number, recent original data, warning and error messages, and the two log streams. The
 * constructor subscribes to five manager and logger events and takes an initial snapshot. After
 * that, Manager_MeasureMessageChangeEvent turns each UIMeasureMessage into text and progress
 * updates and re-raises narrower callbacks. The manager's closing event clears the callbacks,
 * notifies OnClosing and disposes, which unsubscribes the same five handlers. TimeTaskState is one
 * row per TimeTask, matched to the running task by its START_TIME string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TMOS_BLL.Model.ViewModel
{
    using AlveTix.OtherModel;
    using QuariLor;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using TMOS_BLL.MsBLL;
    using TMOS_DAL.MODEL;
    using TsControlor.BLL.DeformationMonitoring;
    using QuariLor.TraverseNet;
    using System.Runtime.CompilerServices;
    using TsControlor.CMD;

    /// <summary>
    /// The buffer lists are bounded by clearing them rather than trimming. When an add would exceed
    /// the list's Capacity, the whole list is emptied first, so the UI sees a fresh list instead of
    /// a sliding window.
    /// </summary>
    public class SingleStState : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Every handler and property reaches the measurement engine through this manager. It is
        /// set once here and read again in Dispose to detach the handlers.
        /// </summary>
        public readonly SingleStStateManager Operator;

        public SingleStState(SingleStStateManager opera)
        {
            this.Operator = opera;
            // The handlers are attached before the initial snapshot is taken, so a message raised
            // during construction may arrive while the lists are still empty. Dispose detaches all
            // five handlers again.
            this.Operator.SingleStAutoManager.OnMeasureMessageChangeEvent += this.Manager_MeasureMessageChangeEvent;
            this.Operator.MsLogger.LogAppendEvent += this.MsLogger_LogAppendEvent;
            this.Operator.SingleStAutoManager.OnClosing += this.Operator_OnClosing;
            Operator.SingleStAutoManager.OnSecondsToStartMsChanged += SingleStAutoManager_OnSecondsToStartMsChanged;
            opera.SingleStAutoManager.OnDateTaskReset += this.OneStState_OnDateTaskReset;
            // The rows must exist before SetCurrentState runs, because it searches TimeTaskStates
            // for the running task's start time; with no date task the list stays empty and
            // CurrentState stays null.
            this.UpdateDisplayList();
            this.SetCurrentState();
            this.CurrentCyc = opera.GetMeasuringCyc();
            // Each buffer arrives as one string and is stored as a single entry, so the first log
            // entry can hold many lines.
            MesasureLogs.Add(opera.MsLogger.GetBufferString(LogType.MeasureLog));
            CommunicateLogs.Add(opera.MsLogger.GetBufferString(LogType.CommunicateLog));
        }

        /// <summary>
        /// The countdown is truncated to whole seconds and shown as hours, minutes and seconds. For
        /// 3725.9 s: Sec = 3725, 3725/3600 = 1, 3725%3600/60 = 2, 3725%60 = 5, giving "01:02:05".
        /// Progress is reset to 0 because no cycle is running yet. If no row is current, nothing
        /// changes.
        /// </summary>
        private void SingleStAutoManager_OnSecondsToStartMsChanged(SingleStAutoManager arg1, double seconds)
        {
            int Sec = (int)seconds;
            if (this.CurrentState != null)
            {
                this.CurrentState.ProgressPrecentage = 0;
                this.CurrentState.State = FormatHelper.GetFormatString("TimeToStartMeasureRemainFormat", string.Format("{0:00}:{1:00}:{2:00} ", Sec / 3600, Sec % 3600 / 60, (Sec % 3600) % 60));
                this.CurrentTimeTaskState = CurrentState.State;
            }
        }

        private void OneStState_OnDateTaskReset(SingleStAutoManager arg1, DateTask arg2)
        {
            // The task list is rebuilt from the new date task, and the current task is looked up
            // again in the new list.
            this.SetTimeTaskStates(arg2);
            // Clearing CurrentState first matters: SetCurrentState only assigns on a match, so
            // without this a row from the old list would stay current when the new list has no
            // matching start time.
            this.CurrentState = null;
            this.SetCurrentState();
            this.OnTimeTaskStatesChanged?.Invoke(this, this.TimeTaskStates);
        }

        public event Action<SingleStState> OnClosing;

        /// <summary>
        /// The three callbacks are nulled before OnClosing is raised, so no more data, log or
        /// warning callbacks reach the UI. OnClosing still fires before Dispose empties the lists,
        /// so its subscribers can read the final state.
        /// </summary>
        private void Operator_OnClosing(BaseSingleStManager obj)
        {
            this.OnAddOriginalData = null;
            this.OnAddLog = null;
            this.OnAddWarningMsgs = null;
            OnClosing?.Invoke(this);
            this.Dispose();
        }

        private double currentTimeTaskPrecentage = 0;

        public bool IsFinishTotalMeasure { get; private set; } = false;

        private void UpdateDisplayList()
        {
            var dt = this.Operator.SingleStAutoManager.GetDateTask();
            if (dt != null)
            {
                this.SetTimeTaskStates(dt);
            }
            this.OriginalDataBuffs.AddRange(this.Operator.SingleStAutoManager.GetLastOrglDataBuff());
        }

        /// <summary>
        /// One TimeTaskState is built per TimeTask, in the date task's order. Any previous rows,
        /// including the one CurrentState points at, are dropped from the list.
        /// </summary>
        private void SetTimeTaskStates(DateTask dts)
        {
            this.TimeTaskStates.Clear();
            foreach (var ts in dts.TimeTasks)
            {
                var dst = new TimeTaskState(ts);
                this.TimeTaskStates.Add(dst);
            }
        }

        /// <summary>
        /// Any log type other than the communication log goes to the measure list. With capacity
        /// 200, the 201st line clears the list, so it then holds just that one line.
        /// </summary>
        private void MsLogger_LogAppendEvent(IMsLogger arg1, string arg2, LogType logType)
        {
            List<string> logList = null;
            switch (logType)
            {
                case LogType.MeasureLog:
                    logList = this.MesasureLogs;
                    break;
                case LogType.CommunicateLog:
                    logList = this.CommunicateLogs;
                    break;
                default:
                    logList = this.MesasureLogs;
                    break;
            }
            if (logList.Count + 1 > logList.Capacity)
            {
                logList.Clear();
            }
            logList.Add(arg2);
            OnAddLog?.Invoke(this, arg2, logType);
        }

        public bool IsMeasuring { get; private set; }

        /// <summary>
        /// This is the main dispatcher. It lazily finds the current row and gives up silently while
        /// none matches, so messages arriving before a time task starts are ignored. Sender must be
        /// a SingleStAutoManager, or the cast throws InvalidCastException.
        /// </summary>
        private void Manager_MeasureMessageChangeEvent(BaseSingleStManager Sender, ValueTuple<UIMeasureMessage, string> measureMessage)
        {
            var mg = measureMessage.Item1;
            var arg = measureMessage.Item2;

            if (this.CurrentState == null)
            {
                this.SetCurrentState();
            }
            if (this.CurrentState == null)
            {
                return;
            }
            var stManager = (SingleStAutoManager)Sender;
            switch (mg)
            {
                case UIMeasureMessage.AutoPauseWhileTargetIsTapeOrReflectless:
                    this.CurrentState.State = FormatHelper.GetWord("AutoPauseWhileReflectlessOrTape");
                    OnAutoPause?.Invoke(this);
                    break;
                case UIMeasureMessage.AutoPauseOneDirAbornomal:
                    this.CurrentState.State = "目标测量异常，自动暂停";
                    OnAutoPause?.Invoke(this);
                    break;
                case UIMeasureMessage.HangUpBy:
                    // The prefix is added only once. "Measuring" becomes "[挂起]Measuring" and a
                    // second hang-up leaves it as is; a null State becomes just "[挂起]".
                    if (this.CurrentState.State == null || !this.CurrentState.State.Contains("[挂起]"))
                    {
                        this.CurrentState.State = "[挂起]" + this.CurrentState.State;
                        this.CurrentTimeTaskState = this.CurrentState.State;
                    }
                    break;
                case UIMeasureMessage.OneCycFail:
                    this.CurrentState.State = $"{stManager.GetMeasuringCyc()}周期测量失败 {(arg ?? "")}";
                    break;
                case UIMeasureMessage.AbandonCurrentCyc:
                    this.CurrentState.State = $"{stManager.GetMeasuringCyc()}周期放弃测量 {(arg ?? "")}";
                    break;
                case UIMeasureMessage.OnePointMsing:
                    var lorg = stManager.GetMeasuringPoint();
                    string _tipmsg = string.Empty;
                    // The face of the point being measured selects between the left-face and
                    // right-face format strings. Both receive the point name, cycle and CH.
                    if (lorg.Face == TMC_FACE.FACE_LEFT)
                    {
                        _tipmsg = FormatHelper.GetFormatString("LMeasuringFormat", lorg.POINT_NAME, lorg.CYC, lorg.CH);
                    }
                    else
                    {
                        _tipmsg = FormatHelper.GetFormatString("RMeasuringFormat", lorg.POINT_NAME, lorg.CYC, lorg.CH);
                    }
                    // IsMeasuring is set here and cleared only by OneCycFinish. Failure messages
                    // leave it as it is.
                    this.CurrentTimeTaskState = this.CurrentState.State = _tipmsg;
                    OnMeasuringPoint?.Invoke(this, lorg);
                    this.IsMeasuring = true;
                    break;
                case UIMeasureMessage.BaseDirNotFoundToMuchTimes:
                    this.CurrentState.State = FormatHelper.GetWord("BaseDirectionNotTargetFound") + $"，{FormatHelper.GetWord("PeriodMeasureFail")} {DateTime.Now}";
                    this.CurrentTimeTaskState = this.CurrentState.State;
                    break;
                case UIMeasureMessage.BaseDirOverFlowToMuchTimes:
                    this.CurrentState.State = FormatHelper.GetWord("BaseDirectionOverRunTooMuchTimes") + $"，{FormatHelper.GetWord("PeriodMeasureFail")} {DateTime.Now}";
                    this.CurrentTimeTaskState = this.CurrentState.State;
                    break;
                case UIMeasureMessage.PcSleepOver:
                    this.CurrentState.State = $"过期，测量失败 {DateTime.Now}";
                    this.CurrentTimeTaskState = this.CurrentState.State;
                    break;
                case UIMeasureMessage.CycMeasureOverTime:
                    this.CurrentState.State = FormatHelper.GetWord("NoDataReceiveLoogTime") + $"，{FormatHelper.GetWord("PeriodMeasureFail")} {DateTime.Now}";
                    this.CurrentTimeTaskState = this.CurrentState.State;
                    break;
                case UIMeasureMessage.OneCycFinish:
                    this.CurrentState.ProgressPrecentage = 100;
                    // The progress is forced to 100 rather than read from the manager. CurrentCyc
                    // is refreshed after the OnCycFinish subscribers run, so they still see the
                    // previous cycle value through the property.
                    this.CurrentState.State = $"第{stManager.GetMeasuringCyc()}周期测量完成 {DateTime.Now}";
                    this.CurrentTimeTaskState = this.CurrentState.State;
                    this.ProcessMsg = "";
                    this.OnCycFinish?.Invoke(this);
                    this.IsMeasuring = false;
                    this.CurrentCyc = stManager.GetMeasuringCyc();
                    break;
                case UIMeasureMessage.OneCycStart:
                    this.CurrentState.State = FormatHelper.GetWord("FinishTimingAndStartMeasure");
                    var progress = stManager.GetProgress();
                    // CurrentState was already dereferenced on the line above, so this check never
                    // changes the outcome.
                    if (this.CurrentState != null)
                    {
                        this.CurrentState.ProgressPrecentage = (int)progress.Percentage;
                    }
                    this.CurrentTimeTaskState = "";
                    OnCycStart?.Invoke(this);
                    // Errors are kept per cycle: the list is emptied at each cycle start, while
                    // warnings accumulate until their capacity bound.
                    ErrorMsgs.Clear();
                    break;
                case UIMeasureMessage.OnePointMsFinish:
                    // The bound is the list's Capacity, not a fixed 20. It starts at 20, but it
                    // can be larger if the constructor's AddRange brought in more items and grew
                    // the list.
                    if (OriginalDataBuffs.Count + 1 > OriginalDataBuffs.Capacity)
                    {
                        OriginalDataBuffs.Clear();
                    }
                    var lastorg = stManager.GetLastestOrglData();
                    if (lastorg != null)
                    {
                        OriginalDataBuffs.Add(lastorg);
                    }
                    var process = stManager.GetProgress();
                    if (lastorg != null)
                    {
                        OnAddOriginalData?.Invoke(this, lastorg, process);

                    }
                    if (this.CurrentState != null)
                    {
                        this.CurrentState.ProgressPrecentage = (int)process.Percentage;
                        this.CurrentTimeTaskPrecentage = this.CurrentState.ProgressPrecentage;
                    }
                    // "hh" is a 12-hour clock without AM/PM, so 14:05 shows as "02:05". F1 rounds
                    // the percentage to one decimal, so 42.36 shows as "42.4".
                    this.ProcessMsg = string.Format("本周期进度：{0:F1}%，预计于{1:hh:mm}完成", process.Percentage, process.TheCycExpectFinishTime);
                    break;
                case UIMeasureMessage.MeasuringTimeTaskChange:
                    // This re-searches the rows without clearing CurrentState, so if the new start
                    // time matches no row, the old row stays current.
                    this.SetCurrentState();
                    break;
                case UIMeasureMessage.WarmingMsgChange:
                    if (WarmingMsgs.Count + 1 > WarmingMsgs.Capacity)
                    {
                        this.WarmingMsgs.Clear();
                    }
                    this.WarmingMsgs.Add(stManager.WarningMsg);
                    OnAddWarningMsgs?.Invoke(this, stManager.WarningMsg);
                    break;
                case UIMeasureMessage.ErrorMsgChange:
                    if (this.ErrorMsgs.Count + 1 > this.ErrorMsgs.Capacity)
                    {
                        this.ErrorMsgs.Clear();
                    }
                    this.ErrorMsgs.Add(stManager.ErrorMsg);
                    OnAddErrorMsgs?.Invoke(this, stManager.ErrorMsg);
                    break;
                case UIMeasureMessage.FinishTotalMeasure:
                    // IsFinishTotalMeasure is never reset inside this class, and the row's State
                    // text is left as it was; only the summary text changes.
                    this.IsFinishTotalMeasure = true;
                    this.CurrentState.ProgressPrecentage = 100;
                    this.CurrentTimeTaskState = FormatHelper.GetWord("FinishTotalMeasure");
                    break;
                case UIMeasureMessage.ErrorPointAdd:
                    OnMeasurePointError?.Invoke(this, stManager.GetMeasuringPoint());
                    break;
                case UIMeasureMessage.HalfSetZeroOverFlow:
                    OnHalfSetZeroOverFlow?.Invoke(this);
                    break;
                case UIMeasureMessage.MeasureIndexChanged:
                    OnMeasureIndexChanged?.Invoke(this);
                    break;
                case UIMeasureMessage.OneChFinish:
                    OnOneChMeasureFinish?.Invoke(this);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The current row is the first row whose START_TIME string equals the manager's current
        /// time-task start time; the comparison is exact string equality. When a row is current,
        /// its progress is also refreshed from the manager.
        /// </summary>
        private void SetCurrentState()
        {
            if (this.Operator == null)
            {
                return;
            }
            foreach (var ItemState in this.TimeTaskStates)
            {
                if (ItemState.START_TIME == this.Operator.SingleStAutoManager.GetCurrentTimeTaskStartTime())
                {
                    this.CurrentState = ItemState;
                    break;
                }
            }
            if (this.CurrentState != null)
            {
                var pro = this.Operator.SingleStAutoManager.GetProgress();
                this.CurrentState.ProgressPrecentage = (int)pro.Percentage;
            }
        }

        #region Public file
        /// <summary>
        /// This is static, so turning it off silences ProcessMsg, CurrentTimeTaskPrecentage,
        /// CurrentTimeTaskState and CurrentCyc notifications on every instance at once.
        /// CurrentState and TimeTaskState notifications ignore it.
        /// </summary>
        public static bool NotifyStateUpdate { get; set; } = true;

        protected virtual void risPropertyChanged([CallerMemberName]string Prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Prop));
        }

        private string processMsg;

        #endregion
        #region public property
        public string ProcessMsg
        {
            get { return this.processMsg; }
            set
            {
                this.processMsg = value;
                if (NotifyStateUpdate)
                {
                    this.risPropertyChanged(nameof(this.ProcessMsg));
                }
            }
        }

        private string currentTimeTaskState;

        public double CurrentTimeTaskPrecentage
        {
            get { return this.currentTimeTaskPrecentage; }
            set
            {
                this.currentTimeTaskPrecentage = value;
                if (NotifyStateUpdate)
                {
                    this.risPropertyChanged(nameof(this.CurrentTimeTaskPrecentage));
                }
            }
        }

        public string CurrentTimeTaskState
        {
            get { return this.currentTimeTaskState; }
            set
            {
                this.currentTimeTaskState = value;
                if (NotifyStateUpdate)
                {
                    this.risPropertyChanged(nameof(this.CurrentTimeTaskState));
                }
            }
        }

        /// <summary>
        /// Raises all four gated properties unconditionally, so a UI can catch up after
        /// NotifyStateUpdate was off and the setters stored values without notifying.
        /// </summary>
        public void RisPropertiesChanged()
        {
            this.risPropertyChanged(nameof(this.CurrentTimeTaskState));
            this.risPropertyChanged(nameof(this.CurrentTimeTaskPrecentage));
            this.risPropertyChanged(nameof(this.ProcessMsg));
            this.risPropertyChanged(nameof(this.CurrentCyc));
        }

        public string ProjectName
        {
            // Operator.CurrentProject must be non-null, or reading this throws.
            get { return this.Operator.CurrentProject.ProjectName; }
        }

        public string TaskName
        {
            get
            {
                return this.Operator.Task.TaskName;
            }
        }
        public string StationName
        {
            get
            {
                // Falls back to an empty string when there is no running parameter or it has no
                // station, so bindings never receive null.
                var rp = this.Operator.SingleStAutoManager.GetRunningParamter();
                if (rp != null && rp.Station != null)
                {
                    return rp.Station.POINT_NAME;
                }
                return string.Empty;
            }
        }

        private int currentCyc;

        public int CurrentCyc
        {
            get { return this.currentCyc; }
            set
            {
                // Equal values are ignored, so repeated cycle reads from the manager raise no
                // redundant notifications.
                if (value == this.currentCyc)
                {
                    return;
                }
                this.currentCyc = value;
                if (NotifyStateUpdate)
                {
                    this.risPropertyChanged(nameof(this.CurrentCyc));
                }
            }
        }
        #endregion
        #region IDisposable Support
        #region Event
        /// <summary>
        /// Unlike the events below, these Action properties can be replaced with "=" by any caller,
        /// which drops all earlier subscribers. Operator_OnClosing and Dispose rely on that to null
        /// them from inside the class.
        /// </summary>
        public Action<SingleStState> OnCycStart { get; set; }

        public event Action<SingleStState> OnCycFinish;
        public event Action<SingleStState, IEnumerable<TimeTaskState>> OnTimeTaskStatesChanged;
        /// <summary>
        /// The progress argument is the manager's progress read right after the point's data was
        /// taken, and it is raised only when that data is non-null.
        /// </summary>
        [Description("测量完一个点后触发，最后的参数为该周期的完成的百分比")]
        public event Action<SingleStState, OriginalData, OneCycMsProgress> OnAddOriginalData;
        public Action<SingleStState, OriginalData> OnMeasuringPoint { get; set; }
        public Action<SingleStState, OriginalData> OnMeasurePointError { get; set; }
        public Action<SingleStState> OnMeasureIndexChanged { get; set; }
        public Action<SingleStState> OnHalfSetZeroOverFlow { get; set; }
        public Action<SingleStState> OnOneChMeasureFinish { get; set; }
        public Action<SingleStState> OnAutoPause { get; set; }
        public Action<SingleStState, string> OnAddWarningMsgs { get; set; }
        public Action<SingleStState, ErrorMsg> OnAddErrorMsgs { get; set; }
        public Action<SingleStState, string, LogType> OnAddLog { get; set; }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        private TimeTaskState currentState;

        /// <summary>
        /// The setter is private and always notifies, whatever NotifyStateUpdate says. Only
        /// SetCurrentState and the date-task reset change which row is current.
        /// </summary>
        public TimeTaskState CurrentState
        {
            get { return this.currentState; }
            private set
            {
                this.currentState = value;
                this.risPropertyChanged(nameof(this.CurrentState));
            }
        }

        public List<OriginalData> OriginalDataBuffs { get; } = new List<OriginalData>(20);
        public List<TimeTaskState> TimeTaskStates { get; } = new List<TimeTaskState>();
        /// <summary>
        /// The initial capacities are also the clear-on-overflow limits used by the handlers: 200
        /// warnings, 50 errors and 200 lines per log.
        /// </summary>
        public List<string> WarmingMsgs { get; } = new List<string>(200);
        public List<ErrorMsg> ErrorMsgs { get; } = new List<ErrorMsg>(50);
        public List<string> MesasureLogs { get; } = new List<string>(200);
        public List<string> CommunicateLogs { get; } = new List<string>(200);
        #endregion

        #region IDisposable Support

        /// <summary>
        /// The lists are emptied and PropertyChanged, OnAddLog and OnClosing are dropped before the
        /// five manager and logger handlers are removed. Calling it twice only repeats harmless
        /// clears and removals. Operator must still be non-null here.
        /// </summary>
        public void Dispose()
        {
            this.ErrorMsgs.Clear();
            this.MesasureLogs.Clear();
            this.WarmingMsgs.Clear();
            this.OriginalDataBuffs.Clear();
            this.TimeTaskStates.Clear();
            this.PropertyChanged = null;
            OnAddLog = null;
            OnClosing = null;
            this.Operator.SingleStAutoManager.OnMeasureMessageChangeEvent -= this.Manager_MeasureMessageChangeEvent;
            this.Operator.MsLogger.LogAppendEvent -= this.MsLogger_LogAppendEvent;
            this.Operator.SingleStAutoManager.OnClosing -= this.Operator_OnClosing;
            Operator.SingleStAutoManager.OnSecondsToStartMsChanged -= SingleStAutoManager_OnSecondsToStartMsChanged;
            this.Operator.SingleStAutoManager.OnDateTaskReset -= this.OneStState_OnDateTaskReset;
        }
        #endregion
    }

    /// <summary>
    /// One row of the time-task list, identified by the START_TIME and CH copied from its TimeTask.
    /// State and ProgressPrecentage are updated in place by SingleStState while that row is
    /// current.
    /// </summary>
    public class TimeTaskState : TMOSMsgBroadcaster
    {
        public TimeTaskState(TimeTask TS)
        {
            this.START_TIME = TS.START_TIME;
            this.CH = TS.CH;
        }
        public string START_TIME { get; set; }
        public int CH { get; set; }

        private string state;
        public string State
        {
            get { return this.state; }
            // Every assignment raises a change, even when the value is the same, so repeated
            // status messages still refresh a bound view.
            set
            {
                this.state = value;
                this.risPropertyChanged(nameof(this.State));
            }
        }
        private double progressPrecentage = 0;
        public double ProgressPrecentage
        {
            get { return this.progressPrecentage; }
            set
            {
                this.progressPrecentage = value;
                this.risPropertyChanged(nameof(this.ProgressPrecentage));
            }
        }

        /// <summary>
        /// Raises both mutable properties in one call through the base broadcaster, so a view can
        /// be refreshed without reassigning values.
        /// </summary>
        public override void RisAllPropertiesChanged()
        {
            this.risPropertiesChanged(new string[] { nameof(State), nameof(ProgressPrecentage) });
        }
    }
}

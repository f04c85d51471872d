/*
 * Keeps the view state for a multi-station measurement operator: one member state per
 * single-station manager, a capped list of log lines and a capped list of warnings. SetOperator
 * builds a OneStMemberState for each of the operator's managers, hooks that manager's
 * measurement-message and countdown events, and selects the first station; the operator
 * constructor runs SetOperator. Station events are matched back to member states by instrument
 * name and write progress and status text into them. Log lines reach Msgs and the AddMsgs callback
 * only from the selected station, so changing SelectCss changes whose log is shown. When the
 * operator raises OnClosing, OnClose empties the lists and drops both callbacks.
 */
using System;
using System.Collections.Generic;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    /// <summary>
    /// 基本的多测站状态
    /// </summary>
    public class BaseMulStState
    {
        /// <summary>
        /// Backing field for the selected station; LogAddEvent compares every sender against it to
        /// decide which station's lines are forwarded.
        /// </summary>
        private IOneStMemberState selectCss;

        public IOneStMemberState SelectCss
        {
            get { return selectCss; }
            set
            {
                // The field is assigned before any logging because LogAddEvent drops lines whose
                // sender is not the current selection; assigning null only clears the selection
                // and writes nothing.
                selectCss = value;
                if(value == null)
                {
                    return;
                }
                //将测站的Log输出到日志中
                LogAddEvent(selectCss, "\r\n\r\n", LogType.roadLog);
                LogAddEvent(selectCss, this.selectCss.Name, LogType.roadLog);
                // After the blank separator and the station name, the station's buffered road log
                // is replayed, so a newly selected station shows its history under a header.
                LogAddEvent(selectCss, selectCss.GetLogBuffer(LogType.roadLog), LogType.roadLog);
            }
        }

        /// <summary>
        /// 创建多测站状态类
        /// </summary>
        /// <param name="op">使用的多测站观测操作员</param>
        public BaseMulStState(IMutiStMsOperator op)
        {
            // SetOperator is virtual, so a derived override runs here, before the derived
            // constructor body.
            SetOperator(op);
        }
        /// <summary>
        /// Leaves Operator null and StationStates empty; nothing is wired to station events until
        /// SetOperator is called.
        /// </summary>
        public BaseMulStState()
        {

        }

        /// <summary>
        /// 获取操作员
        /// </summary>
        public IMutiStMsOperator Operator { get; private set; }

        /// <summary>
        /// 测站状态
        /// </summary>
        public List<IOneStMemberState> StationStates { get; } = new List<IOneStMemberState>();

        /// <summary>
        /// 预警信息
        /// </summary>
        public List<string> WarmingMsgs { get; } = new List<string>();


        /// <summary>
        /// 一般信息
        /// </summary>
        public List<string> Msgs { get; } = new List<string>();

        /// <summary>
        /// 设置操作员
        /// </summary>
        /// <param name="op"></param>
        public virtual void SetOperator(IMutiStMsOperator op)
        {
            this.Operator = op;
            //存储操作员内单测站状态集
            foreach (SingleStStateManager man in op.GetSingleStStateManagers())
            {
                // Each manager becomes one entry in StationStates, in the order the operator
                // returns them.
                AddOneStMsMemberState(man);
            }
            //如果有则加载第一个测站，并指定日志记录的测站
            if (StationStates.Count > 0)
            {
                // Selecting through the property writes the separator, name and buffer for the
                // first station; the next line pushes the buffer once more.
                SelectCss = StationStates[0];
                LogAddEvent(selectCss, selectCss.GetLogBuffer(LogType.roadLog), LogType.roadLog);
            }
            // Subscribing here ties the cleanup in OnClose to the operator's shutdown.
            op.OnClosing += Op_OnClosing;
        }
        /// <summary>
        /// 添加单测站的状态管理器
        /// </summary>
        /// <param name="Manager"></param>
        protected void AddOneStMsMemberState(SingleStStateManager Manager)
        {
            SingleStAutoManager singleStAutoManager = Manager.SingleStAutoManager;
            // Both events are later matched to StationStates by instrument name, not by the
            // manager reference.
            singleStAutoManager.OnMeasureMessageChangeEvent += M_OnMeasureMessageChangeEvent;
            singleStAutoManager.OnSecondsToStartMsChanged += M_OnSecondsToStartMsChanged;
            OneStMemberState oneStMemberState = new OneStMemberState(Manager);
            // The member state relays its manager's logger lines back into LogAddEvent, where they
            // pass the selection filter.
            oneStMemberState.OnLogAddEvent += LogAddEvent;
            StationStates.Add(oneStMemberState);

        }

        /// <summary>
        /// 操作员退出
        /// </summary>
        /// <param name="obj"></param>
        private void Op_OnClosing(IMutiStMsOperator obj)
        {
            OnClose();
        }
        /// <summary>
        /// 当任务关闭时执行
        /// </summary>
        protected virtual void OnClose()
        {
            StationStates.Clear();
            Msgs.Clear();
            WarmingMsgs.Clear();
            // Setting the callbacks to null stops the view from receiving lines or warnings after
            // the task is closed.
            this.AddWarmingMsgs = null;
            this.AddMsgs = null;
        }



        private void M_OnSecondsToStartMsChanged(SingleStAutoManager arg1, double arg2)
        {
            // Truncates to whole seconds; e.g. 3725.9 becomes 3725, shown as 1小时2分钟5秒
            // (3725/3600=1, 125/60=2, 125%60=5).
            int seconds = (int)arg2;
            string Name = arg1.GetInstrumentName();
            foreach (IOneStMemberState state in StationStates)
            {
                // Every state with this instrument name gets the countdown, whereas
                // DisplayMeasureMessage stops at the first match.
                if (state.Name != Name)
                {
                    continue;
                }
                state.State = $"{Name}：距离下一周期倒计时：{seconds / 3600}小时{seconds % 3600 / 60}分钟{seconds % 3600 % 60}秒";
            }
        }

        /// <summary>
        /// 显示当前的观测状态
        /// </summary>
        protected virtual void DisplayMeasureMessage(BaseSingleStManager arg1, (UIMeasureMessage, string) msg)
        {
            (UIMeasureMessage MSGcode, string MSG) = msg;
            // The sender must be a SingleStAutoManager; this cast throws for any other
            // BaseSingleStManager.
            SingleStAutoManager singleStAutoManager = (SingleStAutoManager)arg1;
            string Name = singleStAutoManager.GetInstrumentName();
            foreach (IOneStMemberState state in StationStates)
            {
                if (state.Name != Name)
                {
                    continue;
                }
                OneStMemberState memberState = state as OneStMemberState;
                // Every case of the switch returns, so only the first state whose name matches is
                // updated, and its progress is refreshed for every message code.
                memberState.ProgressPrecentage = (int)singleStAutoManager.GetProgress().Percentage;
                //
                switch (MSGcode)
                {
                    case UIMeasureMessage.OnePointMsing:
                        OriginalData data = singleStAutoManager.GetMeasuringPoint();
                        // A left face shows 左, any other face shows 右.
                        memberState.State =
                            $"{data.POINT_NAME}点-第{data.CYC}周期-第{data.CH}测回-盘{(data.Face == TsControlor.CMD.TMC_FACE.Left ? "左" : "右")}:正在测量...";
                        return;
                    case UIMeasureMessage.BaseDirOverFlowToMuchTimes:
                        memberState.State = "起始方向超限次数过多，测量失败";
                        return;
                    case UIMeasureMessage.OneCycFinish:
                        // A finished cycle forces 100 so the bar ends full whatever percentage the
                        // manager last reported.
                        memberState.ProgressPrecentage = 100;
                        memberState.State = $"{singleStAutoManager.GetMeasuringCyc()}周期测量完成";
                        return;
                    case UIMeasureMessage.AbandonCurrentCyc:
                        memberState.State = $"{singleStAutoManager.GetMeasuringCyc()}周期放弃测量 {MSG ?? ""}";
                        return;
                    case UIMeasureMessage.WarmingMsgChange:
                        // Warnings are stored and forwarded only for the selected station; other
                        // stations' warnings are dropped here.
                        if (SelectCss == null || SelectCss.Name != Name)
                        {
                            return;
                        }
                        // Clearing before the add keeps at most 101 entries: with 101 present the
                        // list empties and the new warning becomes the only one.
                        if (WarmingMsgs.Count > 100)
                        {
                            WarmingMsgs.Clear();
                        }
                        WarmingMsgs.Add(Name + " : " + singleStAutoManager.WarningMsg);
                        AddWarmingMsgs?.Invoke(this, SelectCss,
                            Name + "：" + singleStAutoManager.WarningMsg);
                        return;
                    default:
                        return;
                }

            }
        }


        private void M_OnMeasureMessageChangeEvent(BaseSingleStManager arg1, (UIMeasureMessage, string) arg2)
        {
            // Routing through the virtual method lets derived classes add handling after the base
            // updates.
            DisplayMeasureMessage(arg1, arg2);
        }

        /// <summary>
        /// Receives each forwarded log line together with this state and the selected station.
        /// </summary>
        public Action<BaseMulStState, IOneStMemberState, string> AddMsgs { get; set; }
        public Action<BaseMulStState, IOneStMemberState, string> AddWarmingMsgs { get; set; }

        /// <summary>
        /// Handler for member-state log events and for the selection replay.
        /// </summary>
        protected void LogAddEvent(IOneStMemberState Sender, string newLine, LogType logType)
        {
            if (SelectCss == null)
            {
                return;
            }
            if (!this.SelectCss.Equals(Sender))
            {
                return;
            }
            Msgs.Add(newLine);
            // The line is added before the cap check, so on the 200th line the list empties, yet
            // that line still reaches AddMsgs.
            if (Msgs.Count >= 200)
            {
                Msgs.Clear();
            }
            AddMsgs?.Invoke(this, SelectCss, newLine);
        }
    }
}

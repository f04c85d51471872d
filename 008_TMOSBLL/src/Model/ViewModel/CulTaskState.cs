/*
 * Extends the multi-station state for a calculation task manager that runs both single-station
 * tasks and data-receiving tasks. Both kinds become entries in StationStates: those present at
 * start are added by SetOperator, later ones through the manager's start events, and each is
 * removed when its own manager raises OnClosing. The manager's own logger lines are kept
 * separately in CulTaskMsgs and forwarded to OnCalMsgBroadCast, and the latest cycle number is
 * exposed as CurrentCyc with change notification. OnClose detaches manager events before running
 * the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class CulTaskState : BaseMulStState, INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned in the constructor body, after the base constructor has already called
        /// SetOperator, so it is still null inside SetOperator.
        /// </summary>
        private readonly UnitCalTaskManager Op;


        public string ProjectName => Op.CurrentProject.ProjectName;
        public string TaskName => Op.Task.TaskName;

        /// <summary>
        /// 构造经典状态
        /// </summary>
        /// <param name="op"></param>
        public CulTaskState(UnitCalTaskManager op) : base(op)
        {
            this.Op = op;
            //存储所有的日志信息
            op.MsLogger.LogAppendEvent += MsLogger_LogAppendEvent;
            //事件处理
            op.OnNewReceiveTaskStart += Op_OnNewReceiveTaskStart;
            op.OnNewSingleStTaskStart += Op_OnNewSingleStTaskStart;
            op.OnReceiveData += Op_OnReceiveData;
            //存储当前周期数
            CurrentCyc = op.GetMaxCyc();
        }

        private void Op_OnReceiveData(int cyc)
        {
            // Each received batch moves CurrentCyc to its cycle, which notifies bindings.
            CurrentCyc = cyc;
        }

        /// <summary>
        /// 处理新添加的单测站任务
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void Op_OnNewSingleStTaskStart(UnitCalTaskManager arg1, SingleStStateManager arg2)
        {
            //添加到基境状态中
            base.AddOneStMsMemberState(arg2);
            // The removal handler takes this station's state out of StationStates when its manager
            // closes.
            arg2.OnClosing += removeSingleStStateManager;
        }

        /// <summary>
        /// 处理新增的接收任务添加处理
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void Op_OnNewReceiveTaskStart(UnitCalTaskManager arg1, UniteReceiveDataTaskManager arg2)
        {
            addReceiveTaskMemberState(arg2);
        }

        /// <summary>
        /// 为此状态关联测量操作员
        /// </summary>
        /// <param name="op"></param>
        public override void SetOperator(IMutiStMsOperator op)
        {
            //调用基类方式
            base.SetOperator(op);
            //添加新的处理状态
            foreach (SingleStStateManager man in op.GetSingleStStateManagers())
            {
                // Managers present at start get the same removal hook that
                // Op_OnNewSingleStTaskStart gives later ones.
                man.OnClosing += removeSingleStStateManager;
            }
            // The operator must be a UnitCalTaskManager, since its receive-task managers are read
            // next; this runs from the base constructor, so it works from the parameter rather
            // than Op.
            UnitCalTaskManager TheOp = op as UnitCalTaskManager;
            foreach (UniteReceiveDataTaskManager man in TheOp.GetReceiveTaskManagers())
            {
                addReceiveTaskMemberState(man);
            }
        }

        /// <summary>
        /// 添加接收任务状态显示
        /// </summary>
        /// <param name="manager"></param>
        [Description("添加接收任务状态显示")]
        private void addReceiveTaskMemberState(UniteReceiveDataTaskManager manager)
        {
            // Hooking OnClosing first ensures the entry leaves StationStates when this receive
            // task closes.
            manager.OnClosing += removeReceiveTaskMemberState;
            ReceiveTaskMemberState receiveTaskMember = new ReceiveTaskMemberState(manager);
            // Receive-task log lines pass through the same selection filter as station logs.
            receiveTaskMember.OnLogAddEvent += LogAddEvent;
            StationStates.Add(receiveTaskMember);
        }
        /// <summary>
        /// 移除接收任务状态管理器的引用
        /// </summary>
        /// <param name="obj"></param>
        private void removeReceiveTaskMemberState(UniteReceiveDataTaskManager obj)
        {
            // Unsubscribing first keeps a repeated close from running the removal again; RemoveAll
            // drops every entry whose Operator equals the closing manager.
            obj.OnClosing -= removeReceiveTaskMemberState;
            StationStates.RemoveAll(t =>
            {
                return t.Operator.Equals(obj);
            });
        }

        /// <summary>
        /// 移除单测站状态管理器的引用
        /// </summary>
        /// <param name="obj"></param>
        private void removeSingleStStateManager(SingleStStateManager obj)
        {
            obj.OnClosing -= removeSingleStStateManager;
            // Matches by Operator, which OneStMemberState sets to its SingleStStateManager.
            StationStates.RemoveAll(t =>
            {
                return t.Operator.Equals(obj);
            });
        }

        protected override void OnClose()
        {
            // Manager events are detached before the base clears the shared lists and callbacks.
            Op.MsLogger.LogAppendEvent -= MsLogger_LogAppendEvent;
            Op.OnNewReceiveTaskStart -= Op_OnNewReceiveTaskStart;
            Op.OnReceiveData -= Op_OnReceiveData;
            OnCalMsgBroadCast = null;
            this.CulTaskMsgs.Clear();
            base.OnClose();
        }

        /// <summary>
        /// 通过日志记录器存储日志信息
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="logType"></param>
        private void MsLogger_LogAppendEvent(IMsLogger arg1, string arg2, LogType logType)
        {
            // Every log type is kept; the list empties on its 200th line, and that line is still
            // broadcast.
            this.CulTaskMsgs.Add(arg2);
            if (this.CulTaskMsgs.Count >= 200)
            {
                this.CulTaskMsgs.Clear();
            }
            OnCalMsgBroadCast?.Invoke(this, arg2);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private int currentCyc = 0;

        public int CurrentCyc
        {
            get { return currentCyc; }
            set { currentCyc = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentCyc))); }
        }

        /// <summary>
        /// 计算任务收到的消息广播回调
        /// </summary>
        public Action<CulTaskState, string> OnCalMsgBroadCast { get; set; }

        /// <summary>
        /// 取得单测站状态管理器对应的测站状态
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IOneStMemberState> GetOneStMemberStates()
        {
            // Filters by runtime type, so receive-task entries are left out.
            return this.StationStates.Where(t => t is OneStMemberState);
        }
        /// <summary>
        /// 取得接收任务对应的测站状态
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IOneStMemberState> GetReceiveTaskMemberStates()
        {
            return this.StationStates.Where(t => t is ReceiveTaskMemberState);
        }

        public List<string> CulTaskMsgs { get; } = new List<string>();
    }
}

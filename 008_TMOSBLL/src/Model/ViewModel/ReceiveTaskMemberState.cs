/*
 * Shows a data-receiving task as a station entry named by the task's description. Its status
 * starts as not yet received and is rewritten with the last download time whenever the manager
 * reports a LastDownLoadDate change; logger lines are re-raised through OnLogAddEvent.
 * ReceiveTaskState extends it for a stand-alone view with its own capped log list seeded from the
 * road-log buffer, a current cycle number and an AddMsgs callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TMOS_BLL.MsBLL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class ReceiveTaskMemberState : BaseOneStMemberState, IOneStMemberState
    {
        private readonly UniteReceiveDataTaskManager Op;

         public ReceiveTaskMemberState(UniteReceiveDataTaskManager op):base(op)
        {
            this.Op = op;
            Op.MsLogger.LogAppendEvent += MsLogger_LogAppendEvent;
            Op.OnClosing += Op_OnClosing;
            this.Name = op.Description;
            op.PropertyChanged += Op_PropertyChanged;
            State = "尚未接收到数据";
        }

        /// <summary>
        /// 当任务关闭时，清空事件
        /// </summary>
        /// <param name="obj"></param>
        private void Op_OnClosing(UniteReceiveDataTaskManager obj)
        {
            // Clearing the event detaches every outside subscriber, such as the owning
            // multi-station state, when the task closes.
            OnLogAddEvent = null;//自己关闭自己
            Op.OnClosing -= Op_OnClosing;
            if (Op.MsLogger != null)
            {
                Op.MsLogger.LogAppendEvent -= MsLogger_LogAppendEvent;
            }
        }

        public event Action<IOneStMemberState, string, LogType> OnLogAddEvent;
        private void MsLogger_LogAppendEvent(IMsLogger arg1, string msg, LogType logType)
        {
            OnLogAddEvent?.Invoke(this, msg, logType);
        }

        public string GetLogBuffer(LogType logType)
        {
            return Op.MsLogger.GetBufferString(logType);
        }


        private void Op_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the download-date property changes the status text; other manager properties
            // are ignored.
            if (e.PropertyName == nameof(Op.LastDownLoadDate))
            {
                SetState();
            }
        }

        private void SetState()
        {
            if (Op.LastDownLoadDate == null)
            {
                State = "尚未接收到数据";
            }
            else
            {
                // Formatted with a four-digit year and a 24-hour clock.
                string time = Op.LastDownLoadDate.Value.ToString("yyyy/MM/dd HH:mm:ss");
                this.State = "上次接收数据时间：" + time;
            }
        }
    }

    public class ReceiveTaskState : ReceiveTaskMemberState
    {
        private readonly UniteReceiveDataTaskManager Op;
        public List<string> Msgs { get; } = new List<string>();

        public ReceiveTaskState(UniteReceiveDataTaskManager op) : base(op)
        {
            this.Op = op;
            this.OnLogAddEvent += ReceiveTaskState_OnLogAddEvent;
            // The existing road-log buffer becomes one entry before new lines arrive.
            this.Msgs.Add(Op.MsLogger.GetBufferString(LogType.roadLog));
            CurrentCyc = op.GetMaxCyc();
            Op.OnReceiveData += Op_OnReceiveData;
        }

        private void Op_OnReceiveData(int cyc)
        {
            CurrentCyc = cyc;
        }

        protected override void dispose()
        {
            // Detaches this class's own handlers after the inherited cleanup.
            base.dispose();
            this.OnLogAddEvent -= ReceiveTaskState_OnLogAddEvent;
            Op.OnReceiveData -= Op_OnReceiveData;
        }

        private void ReceiveTaskState_OnLogAddEvent(IOneStMemberState arg1, string arg2, LogType logType)
        {
            Msgs.Add(arg2);
            // Emptied on the 200th line, and that line is still passed to AddMsgs.
            if (Msgs.Count >= 200)
            {
                Msgs.Clear();
            }
            AddMsgs?.Invoke(this, arg2);
        }
        

        private int currentCyc = 0;

        public int CurrentCyc
        {
            get { return currentCyc; }
            set { currentCyc = value; risPropertyChanged(nameof(CurrentCyc)); }
        }

        public Action<ReceiveTaskState, string> AddMsgs { get; set; }
    }
}

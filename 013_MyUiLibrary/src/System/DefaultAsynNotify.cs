using System.Threading;

namespace System
{
    /// <summary>
    /// 异步消息通知的基类: counts work done against a total and keeps a message for the view.
    /// With TimerEnable the message is refreshed once a second while work is under way.
    /// </summary>
    public class DefaultAsynNotify : BaseNotifyPropertyChanged
    {
        private Timer timer;
        private DateTime startTime = DateTime.Now;
        private string message = "";
        private double completed;

        /// <summary>
        /// 是否每秒刷新消息
        /// </summary>
        public bool TimerEnable { get; set; } = true;

        public virtual double Total { get; protected set; }

        public double Completed
        {
            get { return completed; }
            protected set { completed = value; OnPropertyChanged("Completed"); }
        }

        public string Message
        {
            get { return message; }
            protected set { message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 开始以来的整秒数
        /// </summary>
        public int UsedSecond
        {
            get { return (int)(DateTime.Now - startTime).TotalSeconds; }
        }

        /// <summary>
        /// 开始一项工作量为total的任务
        /// </summary>
        public virtual void Start(double total, string message = "")
        {
            startTime = DateTime.Now;
            Total = total;
            Completed = 0;
            SetMessage(message);
            timer?.Dispose();
            timer = TimerEnable ? new Timer(s => SetMessage(Message), null, 1000, 1000) : null;
        }

        /// <summary>
        /// 完成了work的工作量
        /// </summary>
        public virtual void Advance(double work, string message = "")
        {
            Completed += work;
            SetMessage(message);
            if (Total > 0 && Completed >= Total)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        protected virtual void SetMessage(string mes)
        {
            Message = mes;
        }
    }
}

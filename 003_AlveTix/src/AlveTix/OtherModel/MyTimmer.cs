/*
 * Counts elapsed time with a repeating System.Timers.Timer and calls DoAfterTimeOut once the wall
 * clock passes a target. StartTimming sets the target to now plus SecondToTimeOut. Each tick then
 * adds TickInterval milliseconds to a counter and raises a "SecondCount" change. Ticks fire on a
 * thread-pool thread, so listeners run off the UI thread.
 */
using System;
using System.Timers;
using System.ComponentModel;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// 这个定时器只能做一些短时间，不太精细的时钟提醒
    /// </summary>
    public class MyTimmer : IDisposable, INotifyPropertyChanged
    {
        public const string SECOND_COUNT ="SecondCount";
        public string TimmerName { get; set; }
        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void risPropertyChanged(string Prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            }
        }


        //定时器上次设置的时间
        DateTime targetTimeOutTime;
        /// <summary>
        /// 目标超时时间
        /// </summary>
        public DateTime TargetTimeOutTime
        {
            get { return targetTimeOutTime; }
            private set { targetTimeOutTime = value; }
        }
        public int TickInterval
        {
            get { return tickInterval; }
            // Also sets the running timer's interval, so the change applies from the next tick.
            set { tickInterval = value; tm.Interval = value; }
        }

        /// <summary>
        /// 定时计数器
        /// </summary>
        private long TimeCount = 0;
        private long TimeSpanToTimeOut = 30000;
        /// <summary>
        /// 定时器
        /// </summary>
        System.Timers.Timer tm;
        private int tickInterval = 1000;
        bool haveDesposed = false;
        public MyTimmer()
        {
            tm = new Timer();
            tm.AutoReset = true;
            tm.Elapsed += tm_Elapsed;
            tm.Interval = tickInterval;
        }


        private void tm_Elapsed(object sender, ElapsedEventArgs e)
        {
            TimeCount += TickInterval;
            risPropertyChanged(SECOND_COUNT);
            // The timeout is judged by the clock, while the count only adds up tick lengths. The
            // two can drift apart if ticks are late.
            if (DateTime.Now > TargetTimeOutTime)//达到超时，会引发事件
            {
                tm.Stop();
                TimeCount = 0;
                if (DoAfterTimeOut != null)
                    DoAfterTimeOut(this);
            }
        }


        /// <summary>
        /// 开始计时
        /// </summary>
        public void StartTimming()
        {
            if (haveDesposed) return;
            TimeCount = 0;//重置
            tm.Stop();
            // SecondToTimeOut is read here, so it must be set before starting. Changing it
            // afterwards does not move the current target.
            TargetTimeOutTime = DateTime.Now.AddSeconds(SecondToTimeOut);
            tm.Start();
        }


        public void StopTimming()
        {
            tm.Stop();
        }
        /// <summary>
        /// 资源释放
        /// </summary>
        public void Dispose()
        {
            // Runs only once. After that, StartTimming returns without doing anything.
            if (haveDesposed) return;
            haveDesposed = true;
            DoAfterTimeOut = null;
            tm.Stop();
            tm.Close();
            tm.Dispose();
        }

        /// <summary>
        /// 超时后回调
        /// </summary>
        public Action<MyTimmer> DoAfterTimeOut { get; set; }

        /// <summary>
        /// 已经计时的秒数（正计时）
        /// </summary>
        public long SecondCount
        {
            get
            {
                // Whole seconds, rounded down: 2500 ms gives 2.
                return (int)(TimeCount / 1000);
            }
        }

        long secondToTimeOut = 30;
        /// <summary>
        /// 超时时间（秒）,默认30秒
        /// </summary>
        public long SecondToTimeOut
        {
            get { return secondToTimeOut; }
            set { secondToTimeOut = value; TimeSpanToTimeOut = value * 1000; }
        }

        /// <summary>
        /// 距离超时的秒数（倒计时）
        /// </summary>
        public long SecondsRest
        {
            get
            {
                // With the default of 30 s and 2500 ms counted, this gives 28.
                return (int)(SecondToTimeOut - TimeCount / 1000);
            }
        }

    }
}

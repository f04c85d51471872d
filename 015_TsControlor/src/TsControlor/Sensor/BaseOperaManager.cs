/*
 * Base for measurement managers, holding the message callbacks, a stop flag and a one-second timer
 * that acts as a response watchdog. StartTimmer arms the timer with a callback, and Timer_Elapsed
 * calls that callback once SecondsOfTsResponseTimeOut seconds have passed, re-arming while it
 * returns true. Stop ends everything.
 */
using System;
using AlveTix;
using QuariLor;
using System.ComponentModel;
using System.Timers;
using TsControlor.CMD;

namespace TsControlor.Sensor
{
    /// <summary>
    /// 基础仪器管理器
    /// </summary>
    public class BaseOperaManager : IOperaManager
    {
        protected string Description { get; set; } = FormatHelper.GetWord("During_the_execution_of_measurement_tasks");

        public int SecondsOfTsResponseTimeOut { get; set; } = 30;

        private DateTime startTimerTime;

        public BaseOperaManager()
        {
            createTimer();
        }

        private void createTimer()
        {
            timer = new System.Timers.Timer();
            // AutoReset is off, so each tick re-arms by hand, and a tick stops the cycle simply by
            // not restarting.
            timer.Interval = 1000;
            timer.AutoReset = false;
            timer.Elapsed += Timer_Elapsed;
        }

        public Action<string> OnWarningMsgBroadCast { get; set; }
        public Action<string> OnErrorMsgBroadCast { get; set; }
        public Action<string> OnMsgBroadCast { get; set; }

        private Timer timer { get; set; }

        public Action DoAfterInstrumentAbnormal { get; set; }

        [Description("测站断开后，timmer也要中断")]
        protected void risDoAfterInstrumentConnectAbnormal()
        {
            // Read before Stop, because Stop sets DoAfterInstrumentAbnormal to null; the captured
            // copy still runs afterwards.
            var handler = DoAfterInstrumentAbnormal;
            this.Stop();
            handler?.Invoke();
        }



        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            if (IsStopped)
            {
                return;
            }
            if ((DateTime.Now - startTimerTime).TotalSeconds < SecondsOfTsResponseTimeOut)
            {
                timer?.Start();
                return;
            }

            // A null or false-returning callback leaves the timer stopped. A true result restarts
            // the timeout period from now.
            if (timeOutCallBack != null)
            {
                if (timeOutCallBack())
                {
                    startTimerTime = DateTime.Now;
                    timer?.Start();
                }
            }
        }

        private Func<bool> timeOutCallBack { get; set; }

        protected void StartTimmer(Func<bool> callBack)
        {
            startTimerTime = DateTime.Now;
            timer?.Start();
            timeOutCallBack = callBack;
        }
        protected void StopTimmer()
        {
            timer?.Stop();
            timeOutCallBack = null;
        }
        /// <summary>
        /// Recreates the timer if Stop disposed it and clears the stop flag. The callbacks that
        /// Stop cleared stay null until they are set again.
        /// </summary>
        protected virtual void ReStart()
        {
            if (timer == null)
            {
                createTimer();
            }
            this.IsStopped = false;
        }

        protected bool IsStopped { get; private set; }

        /// <summary>
        /// Builds the text from the result's full explanation plus a fixed hint; nothing is sent
        /// once stopped.
        /// </summary>
        protected void ShowErrorMsg(ExecuteResult er)
        {
            if (IsStopped)
            {
                return;
            }
            var msg = FormatHelper.GetFormatString("ANonNegligibleErrorHasOccurredFormat", ExecuteResultToString.ToFullExplainString(er), FormatHelper.GetWord("CheckTSWhenContinuous"));
            OnErrorMsgBroadCast?.Invoke(msg);
        }

        /// <summary>
        /// Runs only once. The message callbacks are cleared so late instrument replies tell the
        /// caller nothing, and the timer is disposed, so StartTimmer does nothing until ReStart.
        /// </summary>
        public virtual void Stop()
        {
            if (IsStopped)
            {
                return;
            }
            IsStopped = true;

            this.OnWarningMsgBroadCast = null;
            this.OnErrorMsgBroadCast = null;
            this.OnMsgBroadCast = null;
            this.DoAfterInstrumentAbnormal = null;
            timeOutCallBack = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

        }

        /// <summary>
        /// Only stops the timer and keeps the callback; a later StartTimmer restarts the timeout
        /// period.
        /// </summary>
        public virtual void Pause()
        {
            timer?.Stop();
        }
    }
}

/*
 * Describes one scheduled measurement step. Its start type selects how getSecondsCount turns the
 * step into a wait in seconds and how the display strings are formed. BaseDateTask reads and sets
 * HaveMsToday and TargetExcuteTime while it walks a list of these steps.
 */
using System;
using System.ComponentModel;
using QuariLor;
using AlveTix.OtherModel;
namespace AlveTix.OtherModel
{
    /// <summary>
    /// 测量任务原语
    /// </summary>
    public class BaseTimeTask
    {
        /// <summary>
        /// 测量间隔
        /// </summary>
        [Description("时间间隔")]
        public int mInterval { get; set; } = 0;
        /// <summary>
        /// 今天是否已经执行过
        /// </summary>
        public virtual bool HaveMsToday { get; set; } = false;

        public string DateTaskName { get; set; }

        /// <summary>
        /// 显示开始时间
        /// </summary>
        public string START_TIME
        {
            // A timed step shows zero-padded hours and minutes, so hour 7 and minute 5 give
            // "07:05". Any other type shows Indx.
            get
            {
                if (StartTimeType == TimeTaskStartTime.Timing)
                {
                    return $"{TimingHour:D2}:{TimingMinute:D2}";
                }
                return Indx.ToString();
            }
        }

        public int Indx { get; set; }

        /// <summary>
        /// 几点
        /// </summary>
        public int TimingHour { get; set; }
        /// <summary>
        ///几分
        /// </summary>
        public int TimingMinute { get; set; }

        /// <summary>
        /// 以秒为单位
        /// </summary>
        public int Mins
        {
            get
            {
                // Gives seconds since midnight for timed steps: 8:30 gives 30600. Every other type
                // gets int.MaxValue, so it compares later than any timed step.
                if (StartTimeType == TimeTaskStartTime.Timing)
                    return TimingHour * 3600 + TimingMinute * 60;
                return int.MaxValue;
            }
        }






        /// <summary>
        /// 开始时间类型
        ///        测量时间类型，是根据时序循环进行定时检测还是单次检测
        /// </summary>
        public TimeTaskStartTime StartTimeType { get; set; }
        /// <summary>
        /// 备注说明
        /// </summary>
        public string Remark
        {
            get
            {
                if (StartTimeType == TimeTaskStartTime.Immediate)
                {
                    return FormatHelper.GetWord("StartRightNow");
                }
                if (StartTimeType == TimeTaskStartTime.Timing)
                {
                    return FormatHelper.GetWord("TimingToStart");
                }
                if (StartTimeType == TimeTaskStartTime.Interval)
                {
                    return FormatHelper.GetFormatString("DelayoStartFormat", mInterval);
                }
                if (StartTimeType == TimeTaskStartTime.LoopMeasure)
                {
                    // Integer division turns mInterval into whole hours, so 90 gives 1 and 59
                    // gives 0.
                    return FormatHelper.GetWord("LoopExecuteFormat", mInterval / 60);
                }
                return "";
            }
        }

        [Description("执行任务时，真正要达到的时间")]
        public virtual DateTime TargetExcuteTime { get; set; }

        /// <summary>
        /// 获取距离执行还有多少秒
        /// </summary>
        /// <returns></returns>
        public int getSecondsCount()
        {
            // Immediate always waits 3 s, and Interval waits mInterval minutes converted to
            // seconds. Timing and LoopMeasure wait until today's hour and minute, and the result
            // goes negative once that time has passed. For example, at 10:00:00 a target of 09:30
            // gives -1800.
            switch (StartTimeType)
            {
                case TimeTaskStartTime.Immediate:
                    return 3;
                case TimeTaskStartTime.Interval:
                    return mInterval * 60;
                case TimeTaskStartTime.Timing:
                case TimeTaskStartTime.LoopMeasure:
                    //将时间完善
                    if (TimingHour == 24)
                        TimingHour = 0;
                    if (TimingMinute == 60)
                        TimingMinute = 0;

                    var n = DateTime.Now;
                    var targetTime = new DateTime(n.Year, n.Month, n.Day, TimingHour, TimingMinute, 0);
                    return (int)(targetTime - DateTime.Now).TotalSeconds;
            }
            // Any other start type falls back to the same 3 s wait as Immediate.
            return 3;

        }
    }





}

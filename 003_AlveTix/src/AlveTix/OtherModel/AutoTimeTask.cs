/*
 * Picks the next measurement task to run and the number of seconds to wait for it, and also writes
 * text log lines into a folder named by today's date. BaseDateTask<T> keeps an ordered list of
 * tasks. FindStartTime looks at the start types in that list and hands the work to one of three
 * search methods. Each search sets the chosen item's TargetExcuteTime. The HaveMsToday flags carry
 * state from one call to the next, so repeated calls move forward through the list, and some
 * searches wrap back to the first item on the next day. DBLog either appends straight to a named
 * file or collects lines in a shared buffer under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuariLor;
using AlveTix.OtherModel;
namespace AlveTix.OtherModel
{
    /// <summary>
    /// 时间任务
    /// </summary>
    public class BaseDateTask<T> where T : BaseTimeTask
    {
        /// <summary>
        /// 测量任务名称
        /// </summary>
        public string DateTimeName { get; set; } = string.Empty;


        /// <summary>
        /// 测量上任开始时间
        /// </summary>
        public virtual DateTime START_DATE { get; set; } = DateTime.Now;

        /// <summary>
        /// The list order is treated as the execution order, and every search reads TimeTasks[0],
        /// so the list must hold at least one item.
        /// </summary>
        private List<T> timeTasks = new List<T>();
        /// <summary>
        /// 测量任时序间列表
        /// </summary>
        public virtual List<T> TimeTasks { get { return timeTasks; } }
        /// <summary>
        /// 测量任务结束时间
        /// </summary>
        public virtual DateTime END_DATE { get; set; } = DateTime.Now.AddYears(99);

        /// <summary>
        /// 备注说明
        /// </summary>
        public string REMARK { get; set; } = string.Empty;


        /// <summary>
        /// 返回有效的开始时间任务项
        /// 方法返回值：找到返回true
        /// </summary>
        /// <param name="usefulTimeTask">有效的开始时间任务项</param>
        /// <param name="secondsToTimeOut">距离超时的秒数</param>
        /// <param name="peroidTimeConsume">一个等待周期所消耗的时间</param>
        /// <returns></returns>
        public bool FindStartTime(out T usefulTimeTask, out int secondsToTimeOut, int peroidTimeConsume)
        {

            // Looping is decided by the first item alone. On an empty list this index throws
            // ArgumentOutOfRangeException.
            if (TimeTasks[0].StartTimeType == TimeTaskStartTime.LoopMeasure)//如果是循环测量
            {
                if (TimeTasks[0].HaveMsToday)//如果已经执行过测量，距离下一次执行就是一个循环的时间问题
                {
                    // After the first run, the wait is one interval. For example, mInterval 5
                    // gives 300 s, and a peroidTimeConsume of 20 cuts it to 280. A consume of 400
                    // is larger than the interval, so the wait stays at 300.
                    secondsToTimeOut = TimeTasks[0].mInterval * 60;

                    if (secondsToTimeOut > peroidTimeConsume)
                    {
                        secondsToTimeOut = secondsToTimeOut - peroidTimeConsume;
                    }
                    // The wait is copied into a local because an out parameter cannot be captured
                    // inside a lambda.
                    int sec = secondsToTimeOut;
                    usefulTimeTask = MathTool.Apply(TimeTasks[0], (it) => { it.TargetExcuteTime = DateTime.Now.AddSeconds(sec); });
                    return true;

                }
                else//如果还没有进行过测量
                {
                    // The first loop run is placed by time of day. findSpecialStartTime always
                    // returns true, so the returned item is always marked as run.
                    var found = findSpecialStartTime(out usefulTimeTask, out secondsToTimeOut);

                    if (found)
                        usefulTimeTask.HaveMsToday = true;
                    return found;
                }
            }
            else if (TimeTasks.Exists(t => t.StartTimeType == TimeTaskStartTime.Timing))//如果是定时测量
            {
                // Fixed clock times mixed with Immediate or Interval items use the interval
                // search. A list of only timed items uses the special search.
                if (TimeTasks.Exists(t => t.StartTimeType == TimeTaskStartTime.Immediate || t.StartTimeType == TimeTaskStartTime.Interval))
                {
                    return findIntervalMeasureStartTime(out usefulTimeTask, out secondsToTimeOut);
                }
                else
                {
                    return findSpecialStartTime(out usefulTimeTask, out secondsToTimeOut);
                }
            }
            else
            {
                return findSingleMeasureStartTime(out usefulTimeTask, out secondsToTimeOut);
            }
        }

        /// <summary>
        /// Returns the first item not yet run today whose wait is zero or more. Immediate items
        /// wait 3 s, Interval items wait mInterval minutes, and timed items wait until their clock
        /// time today. When no item qualifies, the round restarts tomorrow at the first item's
        /// time, so this method always returns true.
        /// </summary>
        private bool findIntervalMeasureStartTime(out T usefulTimeTask, out int secondsToTimeOut)
        {
            usefulTimeTask = default(T);
            secondsToTimeOut = 0;//如果没有找到合适的项，那么默认就将超时时间设置为0
            bool haveFind = false;
            for (int i = 0; i < TimeTasks.Count; i++)
            {
                var task = TimeTasks[i];
                if (task.HaveMsToday)
                    continue;

                //找到第一个没有进行过测量的测量项，若是第一个测量项，它会动态计时
                var seconds = task.getSecondsCount();
                if (seconds < 0)
                {
                    // A first item whose time has already passed today ends the search at once,
                    // and control falls through to the next-day wrap. A later item that has passed
                    // is only skipped.
                    if (i == 0)
                    {
                        haveFind = false;
                        break;
                    }
                    continue;//如果当前时间已经过了设置的时间了
                }
                else
                {
                    secondsToTimeOut = seconds;
                    usefulTimeTask = task;
                    usefulTimeTask.TargetExcuteTime = DateTime.Now.AddSeconds(secondsToTimeOut);
                    task.HaveMsToday = true;
                    haveFind = true;
                    break;
                }
            }
            if (haveFind)
            {
                return true;
            }
            // Clearing every flag lets the next day's round start fresh. Only item 0 is then
            // marked run, as the one just scheduled.
            foreach (var task in TimeTasks)//把所有的haveMsToday=false。
            {
                task.HaveMsToday = false;
            }
            //如果一轮测量已经结束了,那么第二天来的时候就执行下一个任务
            usefulTimeTask = TimeTasks[0];
            var now = DateTime.Now;
            // Tomorrow at the first item's hour and minute. For example, at 22:00 with a first
            // item at 08:30 the wait is 37800 s. DateTime needs an hour of 0–23 and a minute of
            // 0–59.
            usefulTimeTask.TargetExcuteTime = new DateTime(now.Year, now.Month, now.Day, usefulTimeTask.TimingHour, usefulTimeTask.TimingMinute, 0).AddDays(1);
            secondsToTimeOut = (int)(usefulTimeTask.TargetExcuteTime - now).TotalSeconds;
            usefulTimeTask.HaveMsToday = true;
            return true;

        }

        /// <summary>
        /// Like the interval search, but with no wrap. If every item has run or has passed, it
        /// returns false, a default task and 0 seconds.
        /// </summary>
        private bool findSingleMeasureStartTime(out T usefulTimeTask, out int secondsToTimeOut)
        {
            usefulTimeTask = default(T);
            secondsToTimeOut = 0;//如果没有找到合适的项，那么默认就将超时时间设置为0
            bool haveFind = false;
            foreach (var task in TimeTasks)
            {
                var seconds = task.getSecondsCount();
                if (task.HaveMsToday)
                    continue;
                else if (seconds < 0)
                    continue;//如果当前时间已经过了设置的时间了
                else
                {
                    secondsToTimeOut = seconds;
                    usefulTimeTask = task;
                    usefulTimeTask.TargetExcuteTime = DateTime.Now.AddSeconds(secondsToTimeOut);
                    task.HaveMsToday = true;
                    haveFind = true;
                    break;
                }
            }
            return haveFind;
        }

        /// <summary>
        /// Takes the first item with a strictly positive wait, whether or not it has already run,
        /// so an item due in exactly 0 s is passed over. If none qualifies, it wraps to tomorrow's
        /// first item, so the result is always true.
        /// </summary>
        private bool findSpecialStartTime(out T usefulTimeTask, out int secondsToTimeOut)
        {
            bool haveFind = false;
            usefulTimeTask = default(T);
            secondsToTimeOut = 0;//如果没有找到合适的项，那么默认就将超时时间设置为0
            for (int i = 0; i < TimeTasks.Count; i++)
            {
                var task = TimeTasks[i];
                secondsToTimeOut = task.getSecondsCount();
                if (secondsToTimeOut > 0)
                {
                    usefulTimeTask = task;
                    usefulTimeTask.TargetExcuteTime = DateTime.Now.AddSeconds(secondsToTimeOut);
                    haveFind = true;
                    break;
                }
            }
            //如果一轮测量已经结束了,那么最终会停留在最后一项测量上，因此需要将超时时间设置到第二天第一个项的时间范围内，不停地重复，直到取消测量
            if (!haveFind)
            {
                usefulTimeTask = TimeTasks[0];
                var now = DateTime.Now;
                usefulTimeTask.TargetExcuteTime = new DateTime(now.Year, now.Month, now.Day, usefulTimeTask.TimingHour, usefulTimeTask.TimingMinute, 0).AddDays(1);
                secondsToTimeOut = (int)(usefulTimeTask.TargetExcuteTime - now).TotalSeconds;
                haveFind = true;
            }
            return true;
        }
    }


    /// <summary>
    /// Offers an instance writer that appends at once, and a static writer that buffers. Both write
    /// under DefaultDirc.
    /// </summary>
    public class DBLog
    {
        string fileName = "日志.txt";
        public string FileName
        {
            get { return fileName; }
            // The extension is added on set: "abc" is stored as "abc.txt". Assigning a value that
            // already ends in .txt gives ".txt.txt".
            set { fileName = value + ".txt"; }
        }
        /// <summary>
        /// 默认输出文件夹是应用程序文件夹下的log主目录
        /// </summary>
        /// <returns></returns>
        public static CommonExecuteResult CheckOrCreateDia()
        {
            // The flag is set before the directory check, so only the first call in the process
            // reaches FileHelper.CheckDirectory. Every later call returns Success.
            if (haveCheck)
                return CommonExecuteResult.Success;
            haveCheck = true;
            return FileHelper.CheckDirectory(DefaultDirc);

        }

        /// <summary>
        /// 将记录写入到默认日志文件夹下的FileName文件中
        /// </summary>
        /// <param name="str">日志记录条</param>
        /// <returns></returns>
        public CommonExecuteResult WriteString(string str)
        {

            CommonExecuteResult res = CheckOrCreateDia();
            if (!res.IsSuccess)
                return res;
            string finalName = Path.Combine(DefaultDirc, FileName);
            return FileHelper.AppendString(finalName, str, true);
        }

        const int sbCapacity = 5000;
        /// <summary>
        /// 将记录缓存，超过缓存容量时写入到默认日志文件夹下的fileName.txt中
        /// </summary>
        /// <param name="fileName">日志文件名</param>
        /// <param name="str">日志记录条</param>
        /// <returns></returns>
        public static CommonExecuteResult WriteString(string fileName, string str)
        {
            // Locking on the shared builder serialises all callers, whatever fileName they pass.
            // One buffer can therefore hold lines meant for different files, and they are flushed
            // to whichever name comes with the call that overflows it.
            lock (sb)
            {
                CheckOrCreateDia();
                sb.Append(str);
                // The timestamp is appended straight after str, on the same line, and ends that
                // line.
                sb.AppendLine(DateTime.Now.ToString());
                if (sb.Length > sbCapacity)
                {
                    var res = FileHelper.AppendString(Path.Combine(DefaultDirc, fileName + ".txt"), sb.ToString(), true);
                    // The buffer is cleared only after a successful append, so a failed write
                    // keeps its lines for the next flush.
                    if (res.IsSuccess)
                        sb.Clear();
                    return res;
                }
                return CommonExecuteResult.Success;
            }
        }

        /// <summary>
        /// 默认的日志文件输出文件夹
        /// </summary>
        public static string DefaultDirc
        {
            // Built again on every read from BaseDirectory\Log\ and today's date in yyyyMMdd form,
            // so the folder changes at midnight.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd")); }
        }
        static bool haveCheck = false;

        static StringBuilder sb = new StringBuilder(sbCapacity);
    }
}

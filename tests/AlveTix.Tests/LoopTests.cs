/*
 * Tests CommonProcessLoop, a queue drained in order by a handler, and BaseDateTask.FindStartTime,
 * which picks the next task and the seconds to wait for it. The scheduling cases cover the
 * LoopMeasure, Immediate, Interval and Timing start types.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using Xunit;

namespace AlveTix.Tests
{
    public class LoopTests
    {
        [Fact]
        public void ProcessLoopHandsItemsOnInOrderUntilStopped()
        {
            var loop = new CommonProcessLoop<int>();
            var seen = new List<int>();
            var done = new ManualResetEventSlim();
            // The handler runs apart from the test thread, so the list is locked and the event
            // fires at the hundredth item; the wait is capped at five seconds.
            loop.Start(i => { lock (seen) { seen.Add(i); if (seen.Count == 100) done.Set(); } });
            for (int i = 0; i < 100; i++) loop.AddItemToProcessQueue(i);

            Assert.True(done.Wait(5000));
            Assert.Equal(0, seen[0]);
            Assert.Equal(99, seen[99]);
            Assert.True(System.Linq.Enumerable.SequenceEqual(seen, System.Linq.Enumerable.Range(0, 100)));

            loop.Stop();
            Assert.True(loop.IsClosed);
            // After Stop the loop is closed and new items are dropped, so the queue stays empty.
            loop.AddItemToProcessQueue(100);
            Assert.Equal(0, loop.QueueCount);
        }

        [Fact]
        public void ItemsTakenByTheCallerAreNotProcessed()
        {
            var loop = new CommonProcessLoop<string>();
            // Without Start nothing drains the queue, so items wait until TryGetFrame takes the
            // oldest or CleanLoop empties them.
            loop.AddItemToProcessQueue("a");
            loop.AddItemToProcessQueue("b");
            Assert.Equal(2, loop.QueueCount);
            Assert.True(loop.TryGetFrame(out string first));
            Assert.Equal("a", first);
            loop.CleanLoop();
            Assert.False(loop.TryGetFrame(out _));
            loop.Dispose();
        }

        [Fact]
        public void LoopMeasureWaitsOneIntervalLessTheTimeUsed()
        {
            var day = new BaseDateTask<BaseTimeTask>();
            day.TimeTasks.Add(new BaseTimeTask { StartTimeType = TimeTaskStartTime.LoopMeasure, mInterval = 10, HaveMsToday = true });

            // The third argument is seconds already spent: an mInterval of 10 gives 600 s, and
            // less 30 that is 570. The range on the target time allows for the test's own run
            // time.
            Assert.True(day.FindStartTime(out var task, out int seconds, 30));

            Assert.Equal(570, seconds);
            Assert.Same(day.TimeTasks[0], task);
            Assert.InRange((task.TargetExcuteTime - DateTime.Now).TotalSeconds, 560, 571);
        }

        [Fact]
        public void SingleTasksRunOnceEachInTurn()
        {
            var day = new BaseDateTask<BaseTimeTask>();
            day.TimeTasks.Add(new BaseTimeTask { StartTimeType = TimeTaskStartTime.Immediate });
            day.TimeTasks.Add(new BaseTimeTask { StartTimeType = TimeTaskStartTime.Interval, mInterval = 2 });

            // Immediate waits 3 s and Interval with mInterval 2 waits 120 s. Each such task is
            // handed out once, so a third call finds nothing.
            Assert.True(day.FindStartTime(out var first, out int s1, 0));
            Assert.Equal(3, s1);
            Assert.True(day.FindStartTime(out var second, out int s2, 0));
            Assert.Equal(120, s2);
            Assert.Same(day.TimeTasks[1], second);
            Assert.False(day.FindStartTime(out _, out _, 0));
        }

        [Fact]
        public void TimedTaskPastTodayRollsOverToTomorrow()
        {
            var now = DateTime.Now;
            var past = now.AddMinutes(-5);
            if (past.Date != now.Date) return; // just after midnight there is no earlier time today
            var day = new BaseDateTask<BaseTimeTask>();
            day.TimeTasks.Add(new BaseTimeTask { StartTimeType = TimeTaskStartTime.Timing, TimingHour = past.Hour, TimingMinute = past.Minute });

            Assert.True(day.FindStartTime(out var task, out int seconds, 0));

            Assert.Equal(past.Date.AddDays(1).AddHours(past.Hour).AddMinutes(past.Minute), task.TargetExcuteTime);
            // The target is tomorrow at that hour and minute with zero seconds, so the wait is a
            // day less about five minutes, give or take the dropped seconds.
            Assert.InRange(seconds, 86400 - 6 * 60, 86400 - 4 * 60);
        }
    }
}

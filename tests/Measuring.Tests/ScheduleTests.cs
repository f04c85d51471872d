/*
 * Runs a single-station task end to end on TS1 through RunningBLL and watches the Station object
 * and the stored rounds. SetUpAsync builds station ST1, learns two points by aiming the Station at
 * each one, puts them in team T1, and stores a setting and a task. It also stores a schedule when
 * time tasks are given, and with none the task measures one cycle. WaitAsync polls the stored
 * rounds until a condition holds, and Count tallies the request lines the Station has received.
 * Each test ends its task in finally, so a failed assertion still stops the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TotalStation;
using TsControlor.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// A single-station task run by RunningBLL on the stand-in through its schedule: the task ends
    /// after its last cycle, the instrument is powered off and on between cycles, the temperature/pressure step
    /// leads on to the cycle, and a cycle with a point that cannot be found is stored.
    /// </summary>
    public class ScheduleTests : Site
    {
        /// <summary>Station ST1 with P1 (the base direction) and P2 learnt from it, team and task "T1"
        /// with the setting given and, unless null, a schedule of these time tasks.</summary>
        async Task<TMOSTask> SetUpAsync(TMOSSetting setting, params TimeTask[] times)
        {
            await OpenProjectAsync("mtest_schedule");
            var ts = await ConnectAsync("TS1");
            // The station's coordinates are 1000, 2000 and 50, with 1.5 as the last value, and it
            // is tied to instrument TS1. Refresh(true) reloads SpBLL's data so the new station is
            // known before points are added to it.
            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Main.SpBLL.Refresh(true);
            // A second target is added to the Station. The second learnt point relies on it, and
            // the last test removes it by index 1.
            Station.Targets.Add(new StandInTarget(-30, 30, 3.5));
            var team = Main.TeamBLL.AddTeam(Project, "T1");
            Assert.True(team.IsSuccess, team.ErrorMessage);
            var points = new List<StudyPoint>();
            // The second point is the mirror of the first, at 360 − TargetAzimuth. For example, a
            // TargetAzimuth of 30 would give 330.
            foreach (var azimuth in new[] { TargetAzimuth, 360 - TargetAzimuth })
            {
                Station.Azimuth = azimuth * Rad;
                Station.Zenith = TargetZenith * Rad;
                var angle = await ts.GetAngleAsync().Start();
                var sd = await ts.GetRichSdAsync(true).Start();
                Assert.True(sd.IsSuccess, sd.ErrorMessage);
                // The point is named by AddNew; the last test expects these rounds to be stored
                // under "p1" and "p2".
                var sp = Main.SpBLL.AddNew(Project, st.Content, angle.Content);
                sp.OnlyAngleUseful = false;
                Assert.True(Main.SpBLL.Update(Project, sp, new AvgSdData { Har = angle.Content.Har, Var = angle.Content.Var, SD = sd.Content.SD }));
                Assert.True(new PointMemberBLL(Project.DBName).Add(new PointMember { POINT_NAME = sp.POINT_NAME, TEAM_NAME = "T1", PointId = sp.ID, TeamId = team.Content.ID }));
                points.Add(sp);
            }
            // The Station's azimuth is reset to 0, so the task has to turn to each point itself
            // rather than find it already in view.
            Station.Azimuth = 0;

            setting.Name = "S20";
            Assert.True(Main.SettingBLL.AddSettings(Project, setting).IsSuccess);
            // With no time tasks, IsMeasureOneCyc is true and the task measures one cycle only;
            // with time tasks, the D20 schedule below drives the cycles.
            var task = new TMOSTask
            {
                TaskName = "T1",
                TaskType = TaskType.SingleStFxdMs,
                DefaultTeam = "T1",
                TeamId = team.Content.ID,
                StationId = st.Content.ID,
                BaseDir = points[0].POINT_NAME,
                SettingName = "S20",
                IsMeasureOneCyc = times.Length == 0,
                ChCount = 1,
            };
            if (times.Length > 0)
            {
                var dt = new DateTask { DateTimeName = "D20" };
                dt.SetDefault();
                // Every time task is tied to D20 and channel 1, matching the task's ChCount of 1.
                foreach (var t in times)
                {
                    t.DateTaskName = "D20";
                    t.CH = 1;
                    dt.TimeTasks.Add(t);
                }
                Assert.True(Main.TimeBLL.AddDateTasks(Project, dt).IsSuccess);
                task.DateTaskName = "D20";
            }
            Assert.True(Main.TaskBLL.AddTask(Project, task));
            return task;
        }

        /// <summary>Waits up to the seconds given for the condition; the cycles stored so far (by their rounds) are returned.</summary>
        async Task<List<int>> WaitAsync(TMOSTask task, int seconds, Func<List<int>, bool> done)
        {
            var cycles = new List<int>();
            // There are two polls a second, so a value of 150 for seconds means up to 300 polls.
            // The last list read is returned even if the condition never held, so the caller's
            // assertion reports what was actually stored.
            for (int i = 0; i < seconds * 2; i++)
            {
                Assert.True(new ChBLL(Project.DBName).List(t => t.TaskId == task.ID, out List<Ch> rounds));
                // A cycle has one round per point, so the cycle numbers are deduplicated and
                // sorted: rounds in cycles 1, 1 and 2 give [1, 2].
                cycles = rounds.Select(r => r.CYC).Distinct().OrderBy(c => c).ToList();
                if (done(cycles))
                    break;
                await Task.Delay(500);
            }
            return cycles;
        }

        int Count(string start)
        {
            // Every read of Station.Received takes a lock on the list itself, as the other reads
            // in these tests do.
            lock (Station.Received)
                return Station.Received.Count(l => l.StartsWith(start));
        }

        [Fact(Timeout = 200000)]
        public async Task The_task_ends_after_its_last_cycle()
        {
            var task = await SetUpAsync(new TMOSSetting());
            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            try
            {
                // The wait ends as soon as a cycle is stored and the task reports
                // IsFinishTotalMeasure; with one cycle, this must happen after cycle 1.
                var cycles = await WaitAsync(task, 150, c => c.Count > 0 && open.Content.IsFinishTotalMeasure);
                Assert.Equal(new[] { 1 }, cycles);
                // the schedule has no further cycle: the task has finished and no longer measures
                Assert.True(open.Content.IsFinishTotalMeasure);
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }

        [Fact(Timeout = 300000)]
        public async Task The_instrument_is_powered_off_and_on_between_cycles()
        {
            // the second cycle two minutes after the first (power-on is allowed once in 120 s)
            var task = await SetUpAsync(new TMOSSetting { CloseInstrument = true, PowerOffAllowInterval = 1, CheckPOON = true },
                new TimeTask { StartTimeType = AlveTix.OtherModel.TimeTaskStartTime.Immediate },
                new TimeTask { StartTimeType = AlveTix.OtherModel.TimeTaskStartTime.Interval, mInterval = 2 });
            // The first time task is Immediate, so cycle 1 starts at once; the second is an
            // Interval time task with mInterval 2.
            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            try
            {
                var cycles = await WaitAsync(task, 60, c => c.Count > 0);
                Assert.Equal(new[] { 1 }, cycles);
                // The count of lines starting with "%R1Q,111:" is taken after cycle 1, so the
                // check below needs at least one more such line before cycle 2.
                int ons = Count("%R1Q,111:");
                // switched off once the first cycle is done
                for (int i = 0; i < 40 && Station.PoweredOn; i++)
                    await Task.Delay(500);
                // The Station must be off within 20 s (40 × 500 ms), and a line starting with
                // "%R1Q,112:" must have been received.
                Assert.False(Station.PoweredOn);
                Assert.True(Count("%R1Q,112:") > 0);

                // Up to 180 s are allowed for cycle 2, which fits inside the test's 300 s timeout.
                cycles = await WaitAsync(task, 180, c => c.Count > 1);
                // switched on again for the second cycle, which is measured and stored
                Assert.True(Count("%R1Q,111:") > ons);
                Assert.Equal(new[] { 1, 2 }, cycles);
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }

        [Fact(Timeout = 200000)]
        public async Task The_cycle_starts_after_the_temperature_and_pressure_are_set()
        {
            var task = await SetUpAsync(new TMOSSetting { IsAutoSetTempAndPress = true });
            // These sensor values are set before the provider starts, so the cycle's temperature
            // and pressure step reads 12.5 and 1008.4.
            Station.Sensors = new SensorBox { Temperature = 12.5, Pressure = 1008.4 };
            var ts = (await Main.ConnectionBLL.GetTs(Project, "TS1")).Content;
            var provider = new TsControlor.Manager.AllaVoTempPresureProvider();
            // The provider reads with MinReadTime 2, MaxReadTime 4 and ReadInterval 0, the same
            // values the sensor test stores for its providers.
            Assert.True(ts.SetTempPresureProvider(provider, new TsControlor.BaseTempPressureProviderInfo { MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 }, string.Empty).IsSuccess);
            Assert.True((await provider.Start()).IsSuccess);

            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            try
            {
                var cycles = await WaitAsync(task, 150, c => c.Count > 0);
                // The sensor request "Request,PT" must have reached the Station, and the Station's
                // DryTemperature must then be 12.5, which shows the value read was set on the
                // instrument before cycle 1 was stored.
                Assert.Contains("Request,PT", Station.Received);
                Assert.Equal(12.5, Station.DryTemperature, 3);
                Assert.Equal(new[] { 1 }, cycles);
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }

        [Fact(Timeout = 200000)]
        public async Task A_cycle_with_a_point_that_cannot_be_found_is_stored()
        {
            // ReSearchInterval 5 and ReSearchTime 1 are set for this test only; the other tests
            // leave them at their defaults.
            var task = await SetUpAsync(new TMOSSetting { ReSearchInterval = 5, ReSearchTime = 1 });
            // P2 is gone from the field
            Station.Targets.RemoveAt(1);
            // The target removed above is gone before the task opens, so the point learnt from it
            // cannot be found in cycle 1.
            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            try
            {
                var cycles = await WaitAsync(task, 150, c => c.Count > 0);
                Assert.Equal(new[] { 1 }, cycles);
                Assert.True(new ChBLL(Project.DBName).List(t => t.TaskId == task.ID, out List<Ch> rounds));
                // Cycle 1 is still stored: p1 has a round and p2 has none.
                Assert.Contains(rounds, r => r.POINT_NAME == "p1");
                Assert.DoesNotContain(rounds, r => r.POINT_NAME == "p2");
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// A single-station task (SingleStFxdMs) opened by RunningBLL through its starter (SingleStFixTaskStarter →
    /// SingleStStateManager), as the mobile side opens a one-cycle task: its cycle runs through the state machine
    /// on the stand-in and is stored; a second start is refused.
    /// </summary>
    public class TaskTests : Site
    {
        /// <summary>The station ST1 (instrument TS1) at 1000/2000/50, point P1 learnt from it, team and task "T1".</summary>
        async Task<TMOSTask> SetUpTaskAsync()
        {
            await OpenProjectAsync("mtest_task");
            var ts = await ConnectAsync("TS1");
            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Main.SpBLL.Refresh(true);
            Station.Azimuth = TargetAzimuth * Rad;
            Station.Zenith = TargetZenith * Rad;
            var angle = await ts.GetAngleAsync().Start();
            var sp = Main.SpBLL.AddNew(Project, st.Content, angle.Content);
            var sd = await ts.GetRichSdAsync(true).Start();
            // As in StationTests, OnlyAngleUseful is cleared before Update, so the stored point is
            // not marked as angle-only.
            sp.OnlyAngleUseful = false;
            Assert.True(sd.IsSuccess, sd.ErrorMessage);
            Assert.True(Main.SpBLL.Update(Project, sp, new AvgSdData { Har = angle.Content.Har, Var = angle.Content.Var, SD = sd.Content.SD }));
            // the telescope somewhere else, so the task has to find the point
            Station.Azimuth = 0;

            var team = Main.TeamBLL.AddTeam(Project, "T1");
            Assert.True(team.IsSuccess, team.ErrorMessage);
            // This membership row ties the learnt point to team T1, which the task names below by
            // DefaultTeam and TeamId.
            Assert.True(new PointMemberBLL(Project.DBName).Add(new PointMember { POINT_NAME = sp.POINT_NAME, TEAM_NAME = "T1", PointId = sp.ID, TeamId = team.Content.ID }));
            // SingleStFxdMs is the only task type the licence set up in Site allows.
            var task = new TMOSTask
            {
                TaskName = "T1",
                TaskType = TaskType.SingleStFxdMs,
                DefaultTeam = "T1",
                TeamId = team.Content.ID,
                StationId = st.Content.ID,
                BaseDir = sp.POINT_NAME,
                SettingName = Project.DBName,
                IsMeasureOneCyc = true,
                ChCount = 1,
            };
            // The queries in the tests filter on task.ID of this same object once AddTask has run.
            Assert.True(Main.TaskBLL.AddTask(Project, task));
            return task;
        }

        [Fact(Timeout = 300000)]
        public async Task A_task_started_twice_is_refused_the_second_time()
        {
            var task = await SetUpTaskAsync();

            // first.Content is the running task that GetTSs, GoonByUser and EndATask act on.
            var first = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(first.IsSuccess, first.ErrorMessage);
            try
            {
                Assert.True(Main.RunningBLL.IsTaskRunning(Project.DBName, "T1"));
                Assert.True(Main.RunningBLL.IsTsUsing(first.Content.GetTSs()[0]));

                var second = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
                Assert.False(second.IsSuccess);
                // The expected message is fetched from the same word table the program uses, so
                // the check holds whichever text is registered for the key.
                Assert.Equal(QuariLor.FormatHelper.GetWord("The_task_has_been_Running"), second.ErrorMessage);
                // while the task holds the instrument, nothing else may take it
                var ts = await Main.ConnectionBLL.GetTs(Project, "TS1");
                // GetTs fails here because the task holds TS1; ResectionTests checks that it
                // succeeds once an operation has let go.
                Assert.False(ts.IsSuccess);
            }
            finally
            {
                // Ending the task in finally keeps TS1 from staying held if an assertion fails.
                await Main.RunningBLL.EndATask(first.Content);
            }
            Assert.False(Main.RunningBLL.IsTaskRunning(Project.DBName, "T1"));
        }

        [Fact(Timeout = 300000)]
        public async Task Continuing_a_task_that_is_not_paused_is_refused()
        {
            var task = await SetUpTaskAsync();

            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            try
            {
                // no state but the user pause takes a continue
                var goon = await open.Content.GoonByUser();
                // The task was opened but never paused by the user. The continue is refused, and
                // IsPauseByUserState stays false afterwards.
                Assert.False(goon.IsSuccess);
                Assert.False(open.Content.IsPauseByUserState);
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }

        [Fact(Timeout = 300000)]
        public async Task One_cycle_of_a_single_station_task_is_measured_and_stored()
        {
            var task = await SetUpTaskAsync();

            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            List<OriginalData> orgl = null;
            List<Ch> rounds = null;
            List<PointDvd> results = null;
            try
            {
                // the cycle's results: the point's round and its height record, written by the after-cycle handler
                for (int i = 0; i < 360; i++)
                {
                    // 360 polls of 500 ms wait up to 180 s, inside the 300 s timeout. The loop
                    // stops once cycle 1 has both a round and a result; otherwise it falls through
                    // and the assertions below fail.
                    await Task.Delay(500);
                    Assert.True(new ChBLL(Project.DBName).List(t => t.TaskId == task.ID && t.CYC == 1, out rounds));
                    Assert.True(new PointDvdBLL(Project.DBName).List(t => t.TaskId == task.ID && t.CYC == 1, out results));
                    if (rounds.Count > 0 && results.Count > 0)
                        break;
                }
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
            Assert.True(new OriginalDataBLL(Project.DBName).List(t => t.TaskId == task.ID, out orgl));
            Assert.NotEmpty(orgl);
            var first = orgl[0];
            Assert.Equal(1, first.CYC);
            Assert.Equal("p1", first.POINT_NAME);
            // TargetSd is sqrt(30² + 30² + 2²) = sqrt(1804) ≈ 42.473 m, compared to three
            // decimals.
            Assert.Equal(TargetSd, first.SD, 3);
            // readings in both faces
            Assert.Contains(orgl, o => o.CYC == 1 && o.Var < 180);
            Assert.Contains(orgl, o => o.CYC == 1 && o.Var > 180);
            Assert.Contains(rounds, r => r.PointId == first.PointId);
            var result = Assert.Single(results, r => r.PointId == first.PointId);
            // this cycle's height of the prism above the telescope
            Assert.Equal(2, result.ThisVd, 3);
        }

        [Fact(Timeout = 300000)]
        public async Task An_instrument_silent_during_the_cycle_pauses_it_and_the_cycle_ends_when_it_answers_again()
        {
            var task = await SetUpTaskAsync();
            int sent;
            // Requests already received are counted before the task opens. That way distances()
            // counts only this task's distance requests, not anything SetUpTaskAsync sent.
            lock (Station.Received) sent = Station.Received.Count;
            int distances() { lock (Station.Received) return Station.Received.Skip(sent).Count(l => l.StartsWith("%R1Q,2167:")); }

            // the instrument falls silent when the cycle asks it for the point's distance
            Station.FallSilentAt = "%R1Q,2167:";

            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            List<OriginalData> orgl = null;
            try
            {
                for (int i = 0; i < 600 && distances() == 0; i++)
                    await Task.Delay(100);
                Assert.Equal(1, distances());
                // no reading while it is silent
                await Task.Delay(8000);
                // Eight seconds is longer than the ReceiveTimeOut of 5 that ConnectAsync sets, yet
                // nothing has been stored for the task.
                Assert.True(new OriginalDataBLL(Project.DBName).List(t => t.TaskId == task.ID, out orgl));
                Assert.Empty(orgl);

                // FallSilentAt was cleared when it first matched, so once PoweredOn is true, the
                // repeated distance request is answered.
                Station.PoweredOn = true;
                for (int i = 0; i < 120; i++)
                {
                    await Task.Delay(500);
                    Assert.True(new OriginalDataBLL(Project.DBName).List(t => t.TaskId == task.ID, out orgl));
                    if (orgl.Count > 0)
                        break;
                }
                // the task paused (one direction failed) and, after the pause, asked again and measured the point
                Assert.True(distances() >= 2);
                Assert.NotEmpty(orgl);
                // Every reading is still cycle 1, so the pause resumed the same cycle rather than
                // starting a new one.
                Assert.All(orgl, o => Assert.Equal(1, o.CYC));
            }
            finally
            {
                await Main.RunningBLL.EndATask(open.Content);
            }
        }
    }
}

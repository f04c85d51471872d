/*
 * Opens a one-point single-station task on TS1 through RunningBLL, ends it, and expects the
 * instrument to be sent to a parking position afterwards. Only the requests the Station receives
 * after the task is ended are checked, and they are polled for a short time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>A single-station task ended through RunningBLL parks the instrument it held (BaseTS.Release).</summary>
    public class TurnAwayTests : Site
    {
        [Fact(Timeout = 300000)]
        public async Task The_instrument_is_turned_away_when_its_task_ends()
        {
            await OpenProjectAsync("mtest_turn");
            await ConnectAsync("TS1");
            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Main.SpBLL.Refresh(true);
            var team = Main.TeamBLL.AddTeam(Project, "T1");
            Assert.True(team.IsSuccess, team.ErrorMessage);
            // the stand-in's prism as the team's one point, with the direction and distance the stand-in answers
            var angle = new TsControlor.AngleData(TsControlor.CMD.ExecuteResult.OK, TargetAzimuth, TargetZenith, 0, 0);
            // The angle is built from TargetAzimuth and TargetZenith rather than read, and the
            // distance is TargetSd, so the point matches the direction and distance the Station
            // answers with.
            var sp = Main.SpBLL.AddNew(Project, st.Content, angle);
            sp.OnlyAngleUseful = false;
            Assert.True(Main.SpBLL.Update(Project, sp, new AvgSdData { Har = angle.Har, Var = angle.Var, SD = TargetSd }));
            Assert.True(new PointMemberBLL(Project.DBName).Add(new PointMember { POINT_NAME = sp.POINT_NAME, TEAM_NAME = "T1", PointId = sp.ID, TeamId = team.Content.ID }));
            // IsMeasureOneCyc limits the task to one cycle, and SettingName is set to the
            // project's DBName.
            var task = new TMOSTask { TaskName = "T1", TaskType = TaskType.SingleStFxdMs, DefaultTeam = "T1", TeamId = team.Content.ID, StationId = st.Content.ID, BaseDir = sp.POINT_NAME, SettingName = Project.DBName, IsMeasureOneCyc = true, ChCount = 1 };
            Assert.True(Main.TaskBLL.AddTask(Project, task));
            var open = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(open.IsSuccess, open.ErrorMessage);
            int sent;
            // The count of received lines is recorded before the task ends, so parked() only looks
            // at requests sent after EndATask.
            lock (Station.Received) sent = Station.Received.Count;

            await Main.RunningBLL.EndATask(open.Content);

            // the instrument is not shared: it is turned to Hz 0, V 180°
            bool parked()
            {
                // A line such as "%R1Q,9027:0,3.14159,…" matches: its second value after the
                // colon, 3.14159, is within 1e-4 of π, which is the 180° vertical angle the
                // comment above expects.
                lock (Station.Received)
                    return Station.Received.Skip(sent).Any(l => l.StartsWith("%R1Q,9027:")
                        && Math.Abs(double.Parse(l.Split(':')[1].Split(',')[1], CultureInfo.InvariantCulture) - Math.PI) < 1e-4);
            }
            // Polls for up to 5 s (50 × 100 ms); the final assertion calls parked() once more, so
            // a match on the last pass still counts.
            for (int i = 0; i < 50 && !parked(); i++)
                await Task.Delay(100);
            Assert.True(parked());
        }
    }
}

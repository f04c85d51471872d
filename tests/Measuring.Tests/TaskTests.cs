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
    /// SingleStStateManager), as the mobile side opens a one-cycle task.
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
            sp.OnlyAngleUseful = false;
            Assert.True(sd.IsSuccess, sd.ErrorMessage);
            Assert.True(Main.SpBLL.Update(Project, sp, new AvgSdData { Har = angle.Content.Har, Var = angle.Content.Var, SD = sd.Content.SD }));
            // the telescope somewhere else, so the task has to find the point
            Station.Azimuth = 0;

            var team = Main.TeamBLL.AddTeam(Project, "T1");
            Assert.True(team.IsSuccess, team.ErrorMessage);
            Assert.True(new PointMemberBLL(Project.DBName).Add(new PointMember { POINT_NAME = sp.POINT_NAME, TEAM_NAME = "T1", PointId = sp.ID, TeamId = team.Content.ID }));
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
            Assert.True(Main.TaskBLL.AddTask(Project, task));
            return task;
        }

        [Fact(Timeout = 300000)]
        public async Task A_task_started_twice_is_refused_the_second_time()
        {
            var task = await SetUpTaskAsync();

            var first = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
            Assert.True(first.IsSuccess, first.ErrorMessage);
            try
            {
                Assert.True(Main.RunningBLL.IsTaskRunning(Project.DBName, "T1"));
                Assert.True(Main.RunningBLL.IsTsUsing(first.Content.GetTSs()[0]));

                var second = await Main.RunningBLL.MoblieOpenOneTaskAsync(Project, task);
                Assert.False(second.IsSuccess);
                Assert.Equal(QuariLor.FormatHelper.GetWord("The_task_has_been_Running"), second.ErrorMessage);
                // while the task holds the instrument, nothing else may take it
                var ts = await Main.ConnectionBLL.GetTs(Project, "TS1");
                Assert.False(ts.IsSuccess);
            }
            finally
            {
                await Main.RunningBLL.EndATask(first.Content);
            }
            Assert.False(Main.RunningBLL.IsTaskRunning(Project.DBName, "T1"));
        }
    }
}

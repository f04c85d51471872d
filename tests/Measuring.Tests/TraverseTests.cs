using System;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// A traverse station set up on a known backsight (TraverseBLL.SetBackSight): the backsight is measured in both
    /// faces, its readings checked against the setting's reading-difference limits, and the azimuth set.
    /// </summary>
    public class TraverseTests : Site
    {
        [Fact(Timeout = 300000)]
        public async Task A_vertical_spread_within_the_vertical_limit_sets_the_backsight()
        {
            await OpenProjectAsync("mtest_traverse27");
            var ts = await ConnectAsync("TS1");
            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Main.SpBLL.Refresh(true);
            // the backsight: the prism learnt as a point of known coordinates
            Station.Azimuth = TargetAzimuth * Rad;
            Station.Zenith = TargetZenith * Rad;
            var angle = await ts.GetAngleAsync().Start();
            var bs = Main.SpBLL.AddNew(Project, st.Content, angle.Content);
            bs.OnlyAngleUseful = false;
            Assert.True(Main.SpBLL.Update(Project, bs, new AvgSdData { Har = angle.Content.Har, Var = angle.Content.Var, SD = TargetSd }));
            // the telescope left on the backsight, as the user aims it; the two readings of each face 6" apart in zenith
            Station.ZenithSpread = 6;

            var task = new TMOSTask { TaskName = "TR1", TaskType = TaskType.SingleStFxdMs };
            Assert.True(Main.TaskBLL.AddTask(Project, task));
            var bll = new TraverseBLL { CurrentProject = Project, TMOSSettingProvider = Main.SettingBLL, StudyPointProvider = Main.SpBLL };
            bll.Task = task;
            bll.Refresh();
            bll.CSS = ts;
            bll.CurrentPosition = st.Content;
            bll.BackSight = bs;
            // a strict horizontal limit, a vertical one the 6" spread keeps to
            bll.TMOSSetting.HarReadingDiff = 2;
            bll.TMOSSetting.VarReadingDiff = 10;
            bll.TMOSSetting.SdReadingDiff = 10;
            var done = new TaskCompletionSource<bool>();
            bll.OnSetAngleSuccess = s => done.TrySetResult(true);
            bll.OnSetAngleFail = s => done.TrySetResult(false);

            var res = bll.SetBackSight();
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var finished = await Task.WhenAny(done.Task, Task.Delay(30000));
            Assert.Same(done.Task, finished);
            Assert.True(done.Task.Result);
        }
    }
}

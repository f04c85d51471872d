using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TotalStation;
using TsControlor.BLL.MeasureSection;
using Xunit;

namespace TsControlor.Tests
{
    public class SectionProgressTests : StandInTest
    {
        class Section : MeasureSectionBLL<Coordinate> { }

        [Fact(Timeout = 60000)]
        public async Task SectionProgressCountsUpPointByPoint()
        {
            var texts = TSCSTR.Initial; // the program registers its texts at start
            await ConnectAsync();
            // wall line 10 m north of the station; a 90° step leaves four points outside the blind area
            // (the generated points carry no expected distance, so the distance check is widened)
            var bll = new Section { TS = Ts, StZ = 1.5, SectionPointVardAngle = 90, MaxHdAllowDifference = 100, LeftPoint = new Coordinate(10, 0, 1.5), RightPoint = new Coordinate(10, 5, 1.5) };
            foreach (var p in bll.GetCirclePointsByTwoPoint().Content)
                Station.Targets.Add(new StandInTarget(p.E, p.N, p.Z));
            var progress = new List<string>();
            bll.DisProcess += (max, value, msg) => { if (msg != "测量完成") progress.Add(value + "/" + max); };
            var done = new TaskCompletionSource<bool>();
            bll.OnFinishMeasure = () => done.TrySetResult(true);

            Assert.True(bll.StartByWaistline().IsSuccess);
            Assert.True(await done.Task);
            Assert.Equal(new[] { "1/4", "2/4", "3/4", "4/4" }, progress);
        }

        [Fact(Timeout = 60000)]
        public async Task SectionPointsAreAimedAtTheFootOnTheWallLine()
        {
            var texts = TSCSTR.Initial;
            await ConnectAsync();
            // wall line N12 from E-3 to E3: its foot from the station is 12 m due north; a 45° step gives eight points
            // (the stand-in sees the first point, straight overhead, only when aimed at azimuth 0: atan2(0, 0))
            var bll = new Section { TS = Ts, StZ = 1.5, SectionPointVardAngle = 45, MaxHdAllowDifference = 100, LeftPoint = new Coordinate(12, -3, 1.5), RightPoint = new Coordinate(12, 3, 1.5) };
            var points = bll.GetCirclePointsByTwoPoint().Content;
            Assert.Equal(8, points.Count);
            Assert.All(points, p => Assert.Equal(0, p.ExpectedLHar, 9));
            Assert.Equal(new[] { 12.0, 0, 1.5 }, new[] { points[2].N, points[2].E, points[2].Z }.Select(v => System.Math.Round(v, 9)));
            foreach (var p in points)
                Station.Targets.Add(new StandInTarget(p.E, p.N, p.Z));
            var progress = new List<string>();
            bll.DisProcess += (max, value, msg) => { if (msg != "测量完成") progress.Add(value + "/" + max); };
            var done = new TaskCompletionSource<bool>();
            bll.OnFinishMeasure = () => done.TrySetResult(true);

            Assert.True(bll.StartByWaistline().IsSuccess);
            Assert.True(await done.Task);
            Assert.Equal(Enumerable.Range(1, 8).Select(i => i + "/8"), progress);
        }

        [Fact]
        public void WallPointsAtOneSpotAskForThemAgain()
        {
            var bll = new Section { TS = Ts, StZ = 1.5, SectionPointVardAngle = 45, LeftPoint = new Coordinate(12, 3, 1.5), RightPoint = new Coordinate(12, 3, 2.5) };
            Assert.Equal("请重新测量左右点", bll.GetCirclePointsByTwoPoint().ErrorMessage);
        }
    }
}

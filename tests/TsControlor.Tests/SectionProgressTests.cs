using System.Collections.Generic;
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
    }
}

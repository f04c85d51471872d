using System;
using System.Threading.Tasks;
using TotalStation;
using TsControlor.Model;
using TsControlor.Sensor;
using Xunit;

namespace TsControlor.Tests
{
    public class TargetsTests : StandInTest
    {
        [Fact(Timeout = 60000)]
        public async Task MeasureTargetsManager_MeasuresEachTargetWhereItIsExpected()
        {
            // a second prism 20 m south of the station, level with the telescope
            Station.Targets.Add(new StandInTarget(0, -20, 1.5));
            await ConnectAsync();
            // TargetSd is sqrt(30² + 30² + 2²) = sqrt(1804), about 42.47 m, to the base class's
            // prism.
            var first = new PointPosition("P1") { ExpectedLHar = TargetAzimuth, ExpectedLVar = TargetZenith, ExpectedSd = TargetSd, ReflectorDefine = ReflectorDefine.LEICA_360_PRISM };
            var second = new PointPosition("P2") { ExpectedLHar = 180, ExpectedLVar = 90, ExpectedSd = 20, ReflectorDefine = ReflectorDefine.LEICA_360_PRISM };
            var manager = new BaseMeasureTargetsManager<PointPosition> { Ts = Ts };
            manager.TargetPositions.Add(first);
            manager.TargetPositions.Add(second);
            var done = new TaskCompletionSource<bool>();
            manager.OnFinishTotalMeasure = () => done.TrySetResult(true);
            // An abnormal measurement completes the wait with false, so the next assert fails at
            // once instead of waiting out the timeout.
            manager.OnTargetMsAbormal = a => done.TrySetResult(false);

            Assert.True(manager.Start().IsSuccess);
            Assert.True(await done.Task);
            // LSDdata holds the face-left reading each target got.
            Assert.Equal(TargetSd, first.LSDdata.SD, 4);
            Assert.Equal(TargetAzimuth, first.LSDdata.Har, 4);
            Assert.Equal(20, second.LSDdata.SD, 4);
            Assert.Equal(180, second.LSDdata.Har, 4);
        }

        [Fact(Timeout = 60000)]
        public async Task PrismSearch_FindsOnePrismInEachSearchArea()
        {
            Station.Targets.Add(new StandInTarget(0, -20, 1.5));
            await ConnectAsync();
            // The first area spans 30–60° and holds the prism at 45°; the second spans 170–190°
            // and holds the one at 180°. Zenith 80–100 covers both prisms, at about 87.3° and 90°.
            var areas = new[]
            {
                new QuariLor.SearchAreaDefine { SearchStartAz = 30, SearchEndAz = 60, SearchMinVar = 80, SearchMaxVar = 100 },
                new QuariLor.SearchAreaDefine { SearchStartAz = 170, SearchEndAz = 190, SearchMinVar = 80, SearchMaxVar = 100 },
            };
            var search = new TsControlor.PrismSearchManager(Ts, areas) { Reflector = ReflectorDefine.LEICA_360_PRISM, NeedPrismCount = 2 };
            var done = new TaskCompletionSource<bool>();
            search.OnFinishTotalSearch = s => done.TrySetResult(true);
            await search.StartSearch();
            Assert.True(await done.Task);
            // SdDatas lists the found prisms in the order of the areas.
            Assert.Equal(2, search.SdDatas.Count);
            Assert.Equal(TargetSd, search.SdDatas[0].SD, 4);
            Assert.Equal(20, search.SdDatas[1].SD, 4);
        }

        [Fact(Timeout = 30000)]
        public async Task PrismSearchState_RefusedChangeLogsTheCurrentState()
        {
            // Read so the program's texts are registered before state descriptions and the log
            // message are built.
            var texts = TSCSTR.Initial;
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PrismSearchStateTest", "log.txt");
            // Removing the directory first makes the logger start without a log file left by an
            // earlier run.
            if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(file)))
                System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(file), true);
            var logger = new TsControlor.BLL.DeformationMonitoring.BaseMsLogger(() => file);
            var logged = new TaskCompletionSource<string>();
            logger.LogAppendEvent += (l, msg, t) => logged.TrySetResult(msg);
            // The search manager gets no areas and is never started; only the state bookkeeping is
            // exercised.
            var states = new PrismSearchStateManager(new PrismSearchManager(Ts, new QuariLor.SearchAreaDefine[0]), logger);
            states.CurrentState = new SearchingState(states);
            // a paused search asks to resume, but the search is already running
            Assert.False(states.SetStateByState(new PauseByUserState(states), states.CurrentState));
            Assert.StartsWith("当前状态：" + states.CurrentState.Description, await logged.Task);
        }
    }
}

/*
 * Runs instrument operations against the station from StandInTest and checks the effect on the
 * station's state. The operations are target search, station coordinates and orientation, turning,
 * face change, laser, power, battery and error codes. Callback-style APIs are turned into
 * awaitable results with TaskCompletionSource, and TrySetResult makes a late or repeated callback
 * harmless. ScriptedStation answers the GeoCOM RPC numbers it is given with fixed text and passes
 * every other line to GeoComInstrument. The local ConnectAsync wires a TestTs to that station over
 * loopback TCP before the test sends anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TotalStation;
using TsControl.Model;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    public class OperationTests : StandInTest
    {
        [Fact(Timeout = 30000)]
        public async Task FineAdjust_FindsThePrismInTheSearchWindowOnly()
        {
            await ConnectAsync();
            var atr = await Ts.SetUserAtrStateAsync(ON_OFF_TYPE.ON).Start();
            Assert.Equal(ExecuteResult.OK, atr.Content);

            // Being 3° off in Hz and 2° off in V is inside the search window, so the search is
            // expected to lock onto the target.
            Station.Azimuth = (TargetAzimuth - 3) * Rad;
            Station.Zenith = (TargetZenith + 2) * Rad;
            var found = await Ts.FineAdjustAsync().Start();
            Assert.True(found.IsSuccess, found.ErrorMessage);
            Assert.Equal(ExecuteResult.OK, found.Content);
            var angle = await Ts.GetAngleAsync().Start();
            Assert.Equal(TargetAzimuth, angle.Content.Har, 4);
            Assert.Equal(TargetZenith, angle.Content.Var, 4);

            // 30° away is outside the 10° window the instrument is set to search
            Station.Azimuth = (TargetAzimuth + 30) * Rad;
            var missed = await Ts.FineAdjustAsync().Start();
            // A missed target still completes the call: the outcome is carried in Content, not in
            // IsSuccess.
            Assert.True(missed.IsSuccess, missed.ErrorMessage);
            Assert.Equal(ExecuteResult.No_Target_Found, missed.Content);
        }

        [Fact(Timeout = 30000)]
        public async Task StationAndOrientation_AreSetOnTheInstrument()
        {
            await ConnectAsync();
            var set = new TaskCompletionSource<bool>();
            // The handlers are set before the call, because SetInstrumentNEZH only starts the
            // exchange and reports its result through them.
            Ts.DoAfterSetInstrumentSuccess = t => set.TrySetResult(true);
            Ts.DoAfterSetInstrumentNEZHAbnormal = (t, er) => set.TrySetResult(false);
            // The arguments are N, E, Z and instrument height, in the order the checks below read
            // them back.
            Assert.True(Ts.SetInstrumentNEZH(3000.5, 500.25, 12.3, 1.6).IsSuccess);
            Assert.True(await set.Task);
            Assert.Equal(500.25, Station.StationE, 4);
            Assert.Equal(3000.5, Station.StationN, 4);
            Assert.Equal(12.3, Station.StationZ, 4);
            Assert.Equal(1.6, Station.StationHeight, 4);

            var read = new TaskCompletionSource<Tuple<QuariLor.Coordinate, double>>();
            Ts.DoAfterGetStationCoord = (t, c, h) => read.TrySetResult(Tuple.Create(c, h));
            Ts.GetStationCoord();
            var coord = await read.Task;
            Assert.Equal(3000.5, coord.Item1.N, 4);
            Assert.Equal(500.25, coord.Item1.E, 4);
            Assert.Equal(1.6, coord.Item2, 4);

            // orientation: the current direction reads 90° from now on
            Station.Azimuth = 200 * Rad;
            var orient = await Ts.SetAngleAsync(90).Start();
            Assert.Equal(ExecuteResult.OK, orient.Content);
            var angle = await Ts.GetAngleAsync().Start();
            Assert.Equal(90, angle.Content.Har, 3);
        }

        [Fact(Timeout = 30000)]
        public async Task TurnChangeFaceAndLaser_MoveAndSwitchTheInstrument()
        {
            await ConnectAsync();
            var turn = await Ts.TurnPositionAsync(100, 80).Start();
            Assert.Equal(ExecuteResult.OK, turn.Content);
            // HzReading is in radians, so it is divided by Rad to compare in degrees.
            Assert.Equal(100, Station.HzReading / Rad, 3);
            Assert.Equal(80, Station.Zenith / Rad, 3);

            var face = await Ts.ChangeFaceAsync(10000).Start();
            Assert.True(face.IsSuccess, face.ErrorMessage);
            var angle = await Ts.GetAngleAsync().Start();
            // Changing face from Hz 100 and V 80 gives Hz 100 + 180 = 280 and V 360 - 80 = 280.
            Assert.Equal(280, angle.Content.Har, 3);
            Assert.Equal(280, angle.Content.Var, 3);
            Assert.True(Station.IsFaceTwo);

            Assert.True(Ts.LaserLightON().IsSuccess);
            // The laser flag on the station can change after the call returns, so it is polled for
            // up to 40 × 50 ms = 2 s.
            for (int i = 0; i < 40 && !Station.LaserOn; i++)
                await Task.Delay(50);
            Assert.True(Station.LaserOn);
        }

        [Fact(Timeout = 30000)]
        public async Task TurnPositionSync_ReturnsATimeoutWhenTheInstrumentDoesNotAnswer()
        {
            await ConnectAsync();
            Station.PoweredOn = false;   // a powered-off instrument answers nothing but power-on
            // Task.Run moves the blocking call off the test's own flow while it waits for an
            // answer that never comes.
            var res = await Task.Run(() => Ts.TurnPositionSync("100", "80"));
            Assert.False(res.IsSuccess);
            // The turn request is still sent; only the answer is missing.
            Assert.Contains(Station.Received, l => l.StartsWith("%R1Q,9027:"));
        }

        [Fact(Timeout = 30000)]
        public async Task PowerOffOnAndBattery_OfTheInstrument()
        {
            await ConnectAsync();
            var off = await Ts.PowerOffAsync().Start();
            Assert.True(off.IsSuccess, off.ErrorMessage);
            Assert.False(Station.PoweredOn);
            var on = await Ts.PowerOnAsync().Start();
            Assert.True(on.IsSuccess, on.ErrorMessage);
            Assert.True(Station.PoweredOn);

            // The station reports 64 %, and this value must reach DoAfterGetPowerPercentage
            // unchanged.
            Station.BatteryPercent = 64;
            var battery = new TaskCompletionSource<double>();
            Ts.DoAfterGetPowerPercentage = (t, p) => battery.TrySetResult(p);
            Assert.True(Ts.GetBatteryInfo().IsSuccess);
            Assert.Equal(64, await battery.Task);
        }

        [Fact(Timeout = 30000)]
        public async Task InstrumentErrorCode_ReachesTheCallerAsExecuteResult()
        {
            await ConnectAsync();
            PointNearTarget(0);
            Station.ForcedReturnCodes[2167] = 1284;   // GRC_TMC_ACCURACY_GUARANTEE
            var sd = await Ts.GetRichSdAsync(true).Start();
            Assert.True(sd.IsSuccess, sd.ErrorMessage);
            // The forced return code on request 2167 maps to its ExecuteResult, while the call
            // itself still succeeds.
            Assert.Equal(ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed, sd.Content.ER);

            // in a measured face the warning is an error unless the caller accepts it
            var face = await Ts.GetSingleFaceSdDatasAsync(ReflectorDefine.LEICA_360_PRISM, new GetSdParmeter(false));
            Assert.False(face.IsSuccess);
            // The face measurement fails, and its message is the full explanation text of that
            // result.
            Assert.Equal(ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed.ToFullExplainString(), face.ErrorMessage);
        }

        /// <summary>The stand-in, answering the requests listed (by GeoCOM RPC number) with the reply given.</summary>
        class ScriptedStation : GeoComInstrument
        {
            /// <summary>
            /// Keyed by RPC number, each value is the reply text that goes after the prefix added
            /// below.
            /// </summary>
            internal readonly Dictionary<int, string> Replies = new Dictionary<int, string>();

            protected override IEnumerable<string> Answer(string line)
            {
                // FirstOrDefault returns 0 when no key matches, so 0 marks an unscripted line. The
                // trailing colon keeps a key such as 20 from matching a line for 2009.
                var rpc = Replies.Keys.FirstOrDefault(k => line.StartsWith("%R1Q," + k + ":"));
                // Scripted replies go out prefixed with %R1P,0,0:, and any unscripted line falls
                // back to the base answers.
                return rpc != 0 ? new[] { "%R1P,0,0:" + Replies[rpc] } : base.Answer(line);
            }
        }

        static async Task<TestTs> ConnectAsync(ScriptedStation station)
        {
            var ts = new TestTs(new BaseInstrument
            {
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpClient,
                RemoteIP = "127.0.0.1",
                RemotePort = station.Port,
                ReceiveTimeOut = 2,
            });
            // Start only begins connecting, so IsConnected is polled for up to 100 × 50 ms = 5 s.
            // The loop ends without asserting that the connection was made.
            Assert.True(ts.Start().IsSuccess);
            for (int i = 0; i < 100 && !ts.IsConnected; i++)
                await Task.Delay(50);
            return ts;
        }

        [Fact(Timeout = 30000)]
        public async Task StationCoord_AnErrorReplyIsNoCoordinate()
        {
            using (var station = new ScriptedStation())
            {
                // The reply text starts with an error code, so no coordinate may be reported, and
                // the test expects the timeout callback instead.
                station.Replies[2009] = "13,0,0,0,0";   // GRC_SYSBUSY
                var ts = await ConnectAsync(station);
                var read = new TaskCompletionSource<string>();
                ts.DoAfterGetStationCoord = (t, c, h) => read.TrySetResult("coordinate");
                ts.DoAfterGetStationCoordTimeOut = t => read.TrySetResult("timeout");
                ts.GetStationCoord();
                Assert.Equal("timeout", await read.Task);
                // Stop runs inside the using block, before the station is disposed.
                ts.Stop();
            }
        }

        [Fact(Timeout = 30000)]
        public async Task SlopeDistCorr_ReadsThePrismConstantAsGetPrismCorrDoes()
        {
            using (var station = new ScriptedStation())
            {
                station.Replies[2023] = "0,0.0344";     // TMC_GetPrismCorr: the 0 mm prism
                station.Replies[2126] = "0,0,0.0344";   // TMC_GetSlopeDistCorr: 0 ppm, the same prism
                var ts = await ConnectAsync(station);
                // The TM50 instrument type set in ConnectAsync is expected to give a
                // LeicaTCA2003CMDSender, which is the sender that has the two correction reads.
                var sender = (LeicaTCA2003CMDSender)ts.GetCMDSender();
                var prism = new TaskCompletionSource<double>();
                sender.GetPrismCorr(r => prism.TrySetResult(r.PrismCorr));
                Assert.Equal(0, await prism.Task, 6);
                var slope = new TaskCompletionSource<double>();
                sender.GetSlopeDistCorr(r => slope.TrySetResult(r.dPrismCorr));
                // Both replies carry the same prism value, so both readers must turn it into the
                // same 0.
                Assert.Equal(0, await slope.Task, 6);
                ts.Stop();
            }
        }
    }
}

/*
 * Runs measurement commands end to end against the station inherited from StandInTest. Each test
 * connects, then either points the station's telescope (degrees times Rad) or sets its inclines.
 * It sends requests through Ts and compares the replies with TargetAzimuth, TargetZenith and
 * TargetSd. Station.Received holds the request lines the station got, so the tests can also check
 * which commands went out and how often.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    public class MeasureTests : StandInTest
    {
        [Fact(Timeout = 30000)]
        public async Task AnglesBubbleAndSlopeDistance_ComeFromWhereTheTelescopePoints()
        {
            await ConnectAsync();
            PointNearTarget(0);
            // Inclines on the station are set in radians.
            Station.CrossIncline = 2e-5;
            Station.LengthIncline = -1e-5;

            var angle = await Ts.GetAngleAsync().Start();
            Assert.True(angle.IsSuccess, angle.ErrorMessage);
            Assert.Equal(ExecuteResult.OK, angle.Content.ER);
            Assert.Equal(TargetAzimuth, angle.Content.Har, 4);
            Assert.Equal(TargetZenith, angle.Content.Var, 4);

            var bubble = await Ts.GetBubbleAsync().Start();
            Assert.True(bubble.IsSuccess, bubble.ErrorMessage);
            // the bubble is shown with the sign of the compensator reversed, in degrees
            Assert.Equal(-2e-5 / Rad, bubble.Content.CrossIncline, 8);
            // 2e-5 rad is about 0.001146°, so the cross reading is about -0.001146° and the length
            // reading about +0.000573°.
            Assert.Equal(1e-5 / Rad, bubble.Content.LengthIncline, 8);

            var sd = await Ts.GetRichSdAsync(true).Start();
            Assert.True(sd.IsSuccess, sd.ErrorMessage);
            Assert.Equal(ExecuteResult.OK, sd.Content.ER);
            Assert.Equal(TargetSd, sd.Content.SD, 4);
            Assert.Contains("%R1Q,2167:7500,1", Station.Received);
        }

        [Fact(Timeout = 60000)]
        public async Task MulChSdData_MeasuresEachRoundInBothFaces()
        {
            await ConnectAsync();
            PointNearTarget(0.5);
            var parmeter = new GetSdParmeter(true);
            var res = await Ts.GetMulChSdData(ReflectorDefine.LEICA_360_PRISM, parmeter, 2);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            // Two rounds were requested, so two results come back, each holding a face-left
            // reading and a face-right reading.
            Assert.Equal(2, res.Content.Count);
            foreach (var ch in res.Content)
            {
                Assert.Equal(TargetAzimuth, ch.LSd.Har, 4);
                // Face right reads Hz + 180 and mirrors V to 360 - V.
                Assert.Equal(TargetAzimuth + 180, ch.RSd.Har, 4);
                Assert.Equal(360 - TargetZenith, ch.RSd.Var, 4);
                Assert.Equal(TargetSd, ch.RSd.SD, 4);
            }
            var avg = res.Content.GetAvg();
            Assert.Equal(TargetAzimuth, avg.Har, 4);
            Assert.Equal(TargetSd, avg.SD, 4);
            // the 360° prism is chosen by type, ATR is switched on, each face is fine-aimed first
            Assert.Contains("%R1Q,17008:3", Station.Received);
            Assert.Equal(2, Station.Received.Count(l => l.StartsWith("%R1Q,9028:")));
            // Two rounds of two faces each need at least four of these requests, while the other
            // request is counted twice.
            Assert.True(Station.Received.Count(l => l.StartsWith("%R1Q,9037:")) >= 4);
        }

        [Fact(Timeout = 30000)]
        public async Task ShortSight_IsAveragedFromTheOneFaceMeasured()
        {
            await ConnectAsync();
            // the telescope starts in face two, and a 42.5 m sight is under the 100 m limit
            Station.Azimuth = (TargetAzimuth + 180) * Rad;
            Station.Zenith = (360 - TargetZenith) * Rad;
            var done = new TaskCompletionSource<ChSdResult>();
            var parmeter = new GetSdParmeter<ChSdResult>(true)
            {
                GetSdDataCallBack = (ts, ch) => done.TrySetResult(ch),
                NotIgnorableErrorCallBack = (ts, er) => done.TrySetException(new Exception(er.ResultCode.ToString())),
            };
            // Two distance readings are taken per sight, and the average below reports GetSdTimes
            // = 2.
            parmeter.CheckReadingDiffParam.GetSdRepeatTime = 2;
            // The call only starts the work, and the result arrives through GetSdDataCallBack.
            // Using TrySet keeps a repeated callback from throwing.
            Assert.True(Ts.GetOneChSdWhileSdOverLenght(ReflectorDefine.LEICA_360_PRISM, parmeter).IsSuccess);
            var chs = new List<ChSdResult> { await done.Task };

            var avg = chs.GetAvg();
            Assert.Equal(TargetAzimuth, avg.Har, 4);
            Assert.Equal(TargetZenith, avg.Var, 4);
            Assert.Equal(TargetSd, avg.SD, 4);
            Assert.Equal(2, avg.GetSdTimes);
            // Only one face was measured, so the test expects both 2C and index error to be 0.
            Assert.Equal(0, avg.DoubleC, 4);
            Assert.Equal(0, avg.IndexError, 4);
            // Only face two was measured, so the face-left reading stays null.
            Assert.Null(chs[0].LSd);
            Assert.Single(chs.GetSdDatas());
        }

        [Fact(Timeout = 30000)]
        public async Task Zhongwei_NumbersEachRequest()
        {
            Ts.Instrument.InstrumentType = TsControl.Model.InstrumentType.ZhongWeiZoom95;
            await ConnectAsync();
            PointNearTarget(0);
            var angle = await Ts.GetAngleAsync().Start();
            Assert.True(angle.IsSuccess, angle.ErrorMessage);
            Assert.Equal(TargetAzimuth, angle.Content.Har, 4);
            // Each request carries a number between the RPC number and the colon.
            Assert.Matches(@"^%R1Q,2003,\d+:1$", Station.Received.Last());
        }
    }
}

using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TotalStation;
using TsControl.Manager.AllaVo;
using TsControl.Manager.RainGauge;
using TsControlor.Manager;
using TMOS_TsControl.Manager.RainGauge;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>The allavo sensor box sits on the instrument's line, as in the field.</summary>
    public class SensorTests : StandInTest
    {
        /// <summary>
        /// Every reading asserted below comes from here: 12.5 for temperature, 1008.4 for pressure,
        /// 3.2 for rain and 5.5 for wind.
        /// </summary>
        readonly SensorBox box = new SensorBox { Temperature = 12.5, Pressure = 1008.4, RainFall = 3.2, WindSpeed = 5.5 };

        public SensorTests()
        {
            Station.Sensors = box;
        }

        /// <summary>
        /// An expression-bodied property, so each access builds a fresh settings object and no test
        /// sees another's changes.
        /// </summary>
        static BaseTempPressureProviderInfo Reading => new BaseTempPressureProviderInfo { MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 };

        [Fact(Timeout = 30000)]
        public async Task AutoSetTempAndPress_ReadsTheSensorAndSetsTheInstrument()
        {
            await ConnectAsync();
            var provider = new AllaVoTempPresureProvider();
            // The provider is registered with the manager before it is started; the request then
            // travels over the instrument's own connection.
            Assert.True(Ts.SetTempPresureProvider(provider, Reading, string.Empty).IsSuccess);
            Assert.True((await provider.Start()).IsSuccess);

            var res = await Ts.AutoSetTempAndPressAsync(true, 5000).Start();
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.Equal(12.5, res.Content.Temperature, 3);
            Assert.Equal(1008.4, res.Content.Pressure, 3);
            Assert.Equal(12.5, Station.DryTemperature, 3);
            Assert.Equal(1008.4, Station.Pressure, 3);
            // Proves the request went out over the instrument's line in the sensor's text
            // protocol.
            Assert.Contains("Request,PT", Station.Received);
        }

        [Fact(Timeout = 30000)]
        public async Task RainAndWind_AreReadThroughTheirProtocols()
        {
            await ConnectAsync();
            var rain = new AllaVoRainFallProvider();
            Assert.True(Ts.SetRainFallProvider(rain, new BaseRainFallReadingSetting { MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 }, string.Empty).IsSuccess);
            Assert.True((await rain.Start()).IsSuccess);
            var r = await rain.GetValueAsync(5000).Start();
            Assert.True(r.IsSuccess, r.ErrorMessage);
            Assert.Equal(3.2, r.Content.Value, 3);

            var wind = new AllaVoWindSpeedProvider();
            // Unlike the rain provider, the wind provider takes the manager directly through
            // InitialSensor instead of being registered on it.
            Assert.True(wind.InitialSensor(new TsControl.Manager.WindSpeedProvider.BaseWindSpeedReadSetting { MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 }, Ts, string.Empty).IsSuccess);
            Assert.True((await wind.Start()).IsSuccess);
            var w = await wind.GetValueAsync(5000).Start();
            Assert.True(w.IsSuccess, w.ErrorMessage);
            Assert.Equal(5.5, w.Content.Value, 3);
        }

        [Fact]
        public void Replies_AreParsedOnlyUpToTheBytesReceived()
        {
            // a shorter reply lands on the buffer that still holds the tail of the one before
            var rain = new AllaVoRainFallProtocol();
            // The count passed is the reply's length: 24 with the trailing CR LF here, 19 without
            // it on the next line, where the value 7 ends exactly at the count.
            Assert.Equal(12.5, rain.GetValue(Encoding.ASCII.GetBytes("Response,rainfall,12.5\r\n"), 24).Value, 3);
            Assert.Equal(7, rain.GetValue(Encoding.ASCII.GetBytes("Response,rainfall,7"), 19).Value, 3);

            var pt = new AllaVoTempPressureProtocol();
            Assert.Equal(55, pt.GetValue(Encoding.ASCII.GetBytes("Response,PT,12.5,100840,55\r\n"), 28).Humidity, 3);
            // With the fourth field absent, humidity reads 0.
            Assert.Equal(0, pt.GetValue(Encoding.ASCII.GetBytes("Response,PT,12.5,100840\r\n"), 25).Humidity, 3);
        }

        [Fact(Timeout = 30000)]
        public async Task ProtectCover_RisesAndDeclines()
        {
            await ConnectAsync();
            var cover = new AllaVoProtectCover();
            // The cover must be given the manager before Connect, since its commands go over the
            // instrument's line.
            cover.SetTs(Ts);
            Assert.True((await cover.Connect()).IsSuccess);
            // The predicate always returns true, so only the 10 s timeout or a reply ends the
            // wait; the box's CoverOpen flag shows the command arrived.
            var rise = await cover.RiseCoverAsync(10000, () => true).Start();
            Assert.True(rise.IsSuccess, rise.ErrorMessage);
            Assert.True(box.CoverOpen);
            var decline = await cover.DeclineCoverAsync(10000, () => true).Start();
            Assert.True(decline.IsSuccess, decline.ErrorMessage);
            Assert.False(box.CoverOpen);
        }

        [Fact(Timeout = 30000)]
        public async Task ProtectCover_NoReplyToOpenIsNoSuccess()
        {
            await ConnectAsync();
            // the line's cover takes plain-text commands; the stand-in leaves "oonn" unanswered
            var cover = new ProtectCover((BaseLineCmdSendReceiver)Ts.GetCMDSender()) { ConnectState = ConnectState.Connected };
            // The predicate turns false after 3 s, which ends the unanswered wait well inside the
            // 30 s test timeout.
            var until = System.DateTime.Now.AddSeconds(3);
            var rise = await cover.RiseCoverAsync(() => System.DateTime.Now < until);
            Assert.False(rise.IsSuccess);
        }

        [Fact(Timeout = 30000)]
        public async Task PowerRelay_SwitchesOnAndOff()
        {
            await ConnectAsync();
            // The relay sends its commands through a TSCommManager wrapped around the connected
            // manager.
            var relay = new AllaVoPowerControl { CmdManager = new TSCommManager(Ts) };
            var on = await relay.PowerOnAsync(5000).Start();
            Assert.True(on.IsSuccess, on.ErrorMessage);
            Assert.True(box.PowerOn);
            var off = await relay.PowerOffAsync(5000).Start();
            Assert.True(off.IsSuccess, off.ErrorMessage);
            Assert.False(box.PowerOn);
        }
    }
}

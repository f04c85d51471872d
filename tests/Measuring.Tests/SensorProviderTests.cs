/*
 * Stores an instrument whose temperature/pressure and wind-speed providers are both named AllaVo,
 * connects it through GetTs, and reads both values from the Station's sensor box. The provider
 * rows are stored before GetTs, and the test then expects the connection to carry a
 * WindSpeedProvider. Sensor reads start only after InitialisedAsync, since the sensor shares the
 * instrument's line.
 */
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using TsControl.Model;
using AlveTix.GalrerenComunication;
using TotalStation;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>The allavo sensor box on the instrument's line, chosen for the instrument as its temperature/pressure and wind provider.</summary>
    public class SensorProviderTests : Site
    {
        [Fact(Timeout = 120000)]
        public async Task The_stored_sensor_providers_read_the_sensor_box()
        {
            await OpenProjectAsync("mtest_sensors");
            Station.Sensors = new SensorBox { Temperature = 12.5, Pressure = 1008.4, WindSpeed = 5.5 };
            var instrument = new Instrument
            {
                Name = "TS1",
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpClient,
                RemoteIP = "127.0.0.1",
                RemotePort = Station.Port,
                ReceiveTimeOut = 5,
                IsUseCmnModule = false,
                IsUseTempPressureSensor = true,
                IsUseWindSpeedSensor = true,
            };
            Assert.True(Main.ConnectionBLL.AddInstrument(instrument));
            // Each provider row is keyed by the InstrumentId that AddInstrument has just assigned,
            // so these Add calls must come after it.
            Assert.True(new TempPressureProviderInfoBLL(Project.DBName).Add(new TempPressureProviderInfo { InstrumentId = instrument.ID, ProviderName = "AllaVoTempPresureProvider", MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 }));
            Assert.True(new WindSpeedProviderInfoBLL(Project.DBName).Add(new WindSpeedProviderInfo { InstrumentId = instrument.ID, ProviderName = "AllaVoWindSpeedProvider", MinReadTime = 2, MaxReadTime = 4, ReadInterval = 0 }));
            var res = await Main.ConnectionBLL.GetTs(Project, "TS1");
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var ts = res.Content;
            // the sensor shares the instrument's line: it is read once the connection's initialisation is done
            await InitialisedAsync();

            // The values read must equal the sensor box values, 12.5 and 1008.4, to 3 decimals,
            // and the Station must have received "Request,PT".
            var tp = await ts.AutoSetTempAndPressAsync(true, 5000).Start();
            Assert.True(tp.IsSuccess, tp.ErrorMessage);
            Assert.Equal(12.5, tp.Content.Temperature, 3);
            Assert.Equal(1008.4, tp.Content.Pressure, 3);
            Assert.Contains("Request,PT", Station.Received);

            // The wind provider is read on its own and must return the box's WindSpeed, 5.5.
            Assert.NotNull(ts.WindSpeedProvider);
            var wind = await ts.WindSpeedProvider.GetValueAsync(5000).Start();
            Assert.True(wind.IsSuccess, wind.ErrorMessage);
            Assert.Equal(5.5, wind.Content.Value, 3);
        }
    }
}

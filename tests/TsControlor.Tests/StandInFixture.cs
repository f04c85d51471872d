using System;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TotalStation;
using TsControl.Model;
using TsControlor.Manager;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>The program's manager is abstract (008 derives TMOSTS from it); the tests use it as it is.</summary>
    class TestTs : TSComunicationManager
    {
        public TestTs(BaseInstrument instrument) : base(instrument)
        {
        }
    }

    /// <summary>A stand-in total station on loopback with one prism, and a manager connected to it.</summary>
    public abstract class StandInTest : IDisposable
    {
        internal readonly GeoComInstrument Station = new GeoComInstrument();
        internal readonly TestTs Ts;

        protected StandInTest()
        {
            // station at the origin, prism 30 m north-east and 2 m higher than the telescope
            Station.StationHeight = 1.5;
            Station.Targets.Add(new StandInTarget(30, 30, 3.5));
            Ts = new TestTs(new BaseInstrument
            {
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpClient,
                RemoteIP = "127.0.0.1",
                RemotePort = Station.Port,
                ReceiveTimeOut = 5,
            });
        }

        internal async Task ConnectAsync()
        {
            var res = Ts.Start();
            Assert.True(res.IsSuccess, res.ErrorMessage);
            for (int i = 0; i < 100 && !Ts.IsConnected; i++)
                await Task.Delay(50);
            Assert.True(Ts.IsConnected);
        }

        internal const double Rad = Math.PI / 180;

        /// <summary>Turns the telescope offDeg degrees right of and above the prism.</summary>
        internal void PointNearTarget(double offDeg)
        {
            Station.Azimuth = (TargetAzimuth + offDeg) * Rad;
            Station.Zenith = (TargetZenith - offDeg) * Rad;
        }

        /// <summary>Direction and distance from the telescope to the prism, for the assertions.</summary>
        internal static double TargetAzimuth => 45;
        internal static double TargetZenith => 90 - Math.Atan2(2, Math.Sqrt(1800)) * 180 / Math.PI;
        internal static double TargetSd => Math.Sqrt(1800 + 4);

        public void Dispose()
        {
            Ts.Stop();
            Station.Dispose();
        }
    }
}

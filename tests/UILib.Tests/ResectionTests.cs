using System;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using QuariLor.TraverseNet;
using TotalStation;
using TsControl.Model;
using TsControlor.Manager;
using TsControlor.Model;
using TSUI;
using Xunit;

namespace UILib.Tests
{
    /// <summary>The manager is abstract (008 derives its own from it); the test uses it as it is.</summary>
    class TestTs : TSComunicationManager
    {
        public TestTs(BaseInstrument instrument) : base(instrument)
        {
        }
    }

    /// <summary>
    /// The resection page's job (ResectionView → TSUI.ResectionBLL → TsControlor), against the
    /// stand-in total station on loopback: measure the targets, compute the station, orient.
    /// </summary>
    public class ResectionTests : IDisposable
    {
        readonly GeoComInstrument station = new GeoComInstrument
        {
            StationE = 100, StationN = 200, StationZ = 10, StationHeight = 0,
            // the circle is turned 30° against north
            Orientation = 30 * Math.PI / 180
        };
        readonly TestTs ts;

        static readonly BaseCsPoint A = new BaseCsPoint { POINT_NAME = "A", E = 140, N = 230, Z = 12 };
        static readonly BaseCsPoint B = new BaseCsPoint { POINT_NAME = "B", E = 60, N = 240, Z = 11 };
        static readonly BaseCsPoint C = new BaseCsPoint { POINT_NAME = "C", E = 110, N = 150, Z = 9 };

        public ResectionTests()
        {
            foreach (var p in new[] { A, B, C })
                station.Targets.Add(new StandInTarget(p.E, p.N, p.Z));
            ts = new TestTs(new BaseInstrument
            {
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpClient,
                RemoteIP = "127.0.0.1",
                RemotePort = station.Port,
                ReceiveTimeOut = 5,
            });
        }

        void aim(BaseCsPoint p)
        {
            double dE = p.E - station.StationE, dN = p.N - station.StationN, dZ = p.Z - station.StationZ - station.StationHeight;
            station.Azimuth = Math.Atan2(dE, dN);
            station.Zenith = Math.Atan2(Math.Sqrt(dE * dE + dN * dN), dZ);
        }

        [Fact(Timeout = 60000)]
        public async Task Resection_FindsTheStationFromTheMeasuredTargetsAndOrientsTheInstrument()
        {
            Assert.True(ts.Start().IsSuccess);
            for (int i = 0; i < 100 && !ts.IsConnected; i++)
                await Task.Delay(50);
            Assert.True((await ts.InitialTs()).IsSuccess);

            var bll = new ResectionBLL { SelectCss = ts };
            foreach (var p in new[] { A, B, C })
                Assert.True(bll.AddResectionTarget(p, ReflectorDefine.L_MINI_PRISM).IsSuccess);
            var targets = bll.SearchDates.ToList();

            // The first target is aimed at by hand; with no history the BLL cannot predict the next.
            aim(A);
            var first = await bll.MeasureResectionTarget(ts, targets[0]);
            Assert.False(first.IsSuccess);
            Assert.Equal(Math.Sqrt(40 * 40 + 30 * 30 + 2 * 2), targets[0].dAvgSD, 3);

            // After the second, the approximate station gives the third target's position.
            aim(B);
            var second = await bll.MeasureResectionTarget(ts, targets[1]);
            Assert.True(second.IsSuccess, second.ErrorMessage);
            Assert.Same(targets[2], second.Content);
            using (var opt = ts.TurnPositionAsync(second.Content.ApproHarPosition, second.Content.ApproVarPosition, 10000))
                Assert.True((await opt.Start()).IsSuccess);
            await bll.MeasureResectionTarget(ts, targets[2]);
            Assert.True(targets[2].dAvgSD > 0);

            var adjust = bll.AdjustCulStation();
            Assert.True(adjust.IsSuccess, adjust.ErrorMessage);
            Assert.Equal(200, bll.ResultStation.N, 2);
            Assert.Equal(100, bll.ResultStation.E, 2);

            var set = await bll.SetAngle();
            Assert.True(set.IsSuccess, set.ErrorMessage);
            // Oriented: the circle now reads azimuths.
            Assert.Equal(station.Azimuth, station.HzReading, 3);
        }

        public void Dispose()
        {
            ts.Stop();
            station.Dispose();
        }
    }
}

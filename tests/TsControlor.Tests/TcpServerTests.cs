/*
 * Runs the program as a TCP server. ListeningTs configures a TestTs to listen on a free loopback
 * port, a GeoComInstrument connects to that port, and the test checks the link, its endpoint
 * description and an angle read back. A second test starts listening with no client and expects a
 * time-out cancellation. Both tests stop the TestTs in finally, so the port is released even when
 * an assertion fails.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TotalStation;
using TsControl.Model;
using TsControlor.CMD;
using TsControlor.Model;
using Xunit;

namespace TsControlor.Tests
{
    /// <summary>TCP-server mode: the program listens and the instrument's serial-to-TCP box connects to it.</summary>
    public class TcpServerTests
    {
        static TestTs ListeningTs(out int port)
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // TestTs can bind that same port number.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return new TestTs(new BaseInstrument
            {
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpServer,
                LocalIP = "127.0.0.1",
                Localport = port,
                ReceiveTimeOut = 5,
            });
        }

        [Fact(Timeout = 30000)]
        public async Task InstrumentConnectsToTheListeningProgram_LinkNamesItsEndPoint_AndAnglesComeBack()
        {
            using (var station = new GeoComInstrument())
            {
                // Angles are set in radians through StandInTest.Rad, and GetAngleAsync is expected
                // to return them in degrees, 30 and 85.
                station.Azimuth = 30 * StandInTest.Rad;
                station.Zenith = 85 * StandInTest.Rad;
                var ts = ListeningTs(out int port);
                try
                {
                    using (var opt = ts.StartAsync(10000))
                    {
                        // StartAsync is started before the instrument connects because it waits
                        // for the incoming connection; awaiting it first would end in a time-out,
                        // as the second test shows.
                        var started = opt.Start();
                        var box = station.ConnectTo(port);
                        var res = await started;
                        Assert.True(res.IsSuccess, res.ErrorMessage);
                        Assert.True(ts.IsConnected);
                        // InterfaceInfo must end with a colon followed by the value ConnectTo
                        // returned.
                        Assert.EndsWith(":" + box, ts.InterfaceInfo);
                    }

                    var angle = await ts.GetAngleAsync().Start();
                    Assert.True(angle.IsSuccess, angle.ErrorMessage);
                    Assert.Equal(ExecuteResult.OK, angle.Content.ER);
                    Assert.Equal(30, angle.Content.Har, 4);
                    Assert.Equal(85, angle.Content.Var, 4);
                }
                finally
                {
                    ts.Stop();
                }
            }
        }

        [Fact(Timeout = 30000)]
        public async Task NoInstrumentConnects_StartTimesOut()
        {
            var ts = ListeningTs(out _);
            try
            {
                // Here 500 is passed instead of 10000, which keeps the expected time-out short.
                using (var opt = ts.StartAsync(500))
                {
                    var res = await opt.Start();
                    Assert.False(res.IsSuccess);
                    Assert.True(res.IsTimeOutCancel);
                    Assert.False(ts.IsConnected);
                }
            }
            finally
            {
                ts.Stop();
            }
        }
    }
}

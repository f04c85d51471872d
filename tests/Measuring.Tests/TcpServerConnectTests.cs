using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TMOS_DAL.MODEL;
using TsControl.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>An instrument linked in TCP-server mode: the program listens, the stand-in connects to it (as a DTU set up as a client does).</summary>
    public class TcpServerConnectTests : Site
    {
        [Fact(Timeout = 120000)]
        public async Task A_tcp_server_instrument_is_initialised_without_a_timeout()
        {
            await OpenProjectAsync("mtest_tcpserver");
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var instrument = new Instrument
            {
                Name = "TS1",
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpServer,
                LocalIP = "127.0.0.1",
                Localport = port,
                ReceiveTimeOut = 10,
                IsUseCmnModule = false,
            };
            Assert.True(Main.ConnectionBLL.AddInstrument(instrument));
            // GetTs returns once the program listens, after it has stopped the instrument's measuring and motors
            // (ProviderTs); a stop sent while the connect-time initialisation runs takes over its first answer
            var res = await Main.ConnectionBLL.GetTs(Project, "TS1");
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Station.ConnectTo(port);
            var start = DateTime.Now;
            // the connect-time initialisation ends with the EDM mode; each of its commands is answered at once,
            // none waits out the instrument's 10 s timeout
            for (int i = 0; i < 400 && !Received("%R1Q,2020:"); i++)
                await Task.Delay(50);
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(10), "initialisation took " + (DateTime.Now - start));
            Assert.True(res.Content.IsConnected);
        }
    }
}

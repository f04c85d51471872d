using System;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TotalStation;
using TsControl.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>The stand-in total station on loopback: at the origin, 1.5 m instrument height, one prism 30 m north-east, 2 m higher.</summary>
    public abstract partial class Site
    {
        protected const double Rad = Math.PI / 180;
        protected static double TargetAzimuth => 45;
        protected static double TargetZenith => 90 - Math.Atan2(2, Math.Sqrt(1800)) / Rad;
        protected static double TargetSd => Math.Sqrt(1800 + 4);

        /// <summary>The stand-in, which can fall silent at a given request (as if it had switched itself off).</summary>
        protected class StandIn : GeoComInstrument
        {
            /// <summary>The first request starting with this gets no answer, nor does any after it while PoweredOn is false.</summary>
            public string FallSilentAt { get; set; }

            /// <summary>Seconds by which every other distance measurement's zenith reading is higher.</summary>
            public double ZenithSpread { get; set; }

            int distances;

            protected override System.Collections.Generic.IEnumerable<string> Answer(string line)
            {
                if (FallSilentAt != null && line.StartsWith(FallSilentAt))
                {
                    FallSilentAt = null;
                    PoweredOn = false;
                }
                if (ZenithSpread == 0 || !line.StartsWith("%R1Q,2167:"))
                    return base.Answer(line);
                // "%R1P,0,0:RC,Hz,V,..."
                var parts = base.Answer(line).Single().Split(',');
                parts[4] = (double.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture) + distances++ % 2 * ZenithSpread / 3600 * Rad)
                    .ToString("0.##########", System.Globalization.CultureInfo.InvariantCulture);
                return new[] { string.Join(",", parts) };
            }
        }

        StandIn station;

        protected StandIn Station
        {
            get
            {
                if (station == null)
                {
                    station = new StandIn { StationHeight = 1.5 };
                    station.Targets.Add(new StandInTarget(30, 30, 3.5));
                }
                return station;
            }
        }

        protected bool Received(string start)
        {
            lock (Station.Received)
                return Station.Received.Any(l => l.StartsWith(start));
        }

        /// <summary>The instrument added to the current project (ConnectionBLL.AddInstrument) and connected (ConnectionBLL.GetTs).</summary>
        protected async Task<TMOSTS> ConnectAsync(string name)
        {
            var instrument = new Instrument
            {
                Name = name,
                InstrumentType = InstrumentType.LeicaTSTM50,
                Connect_METHOD = ConnectMethod.TcpClient,
                RemoteIP = "127.0.0.1",
                RemotePort = Station.Port,
                ReceiveTimeOut = 5,
                // the stand-in is the instrument itself on TCP, with no communication module (DTU) in front of it
                IsUseCmnModule = false,
            };
            Assert.True(Main.ConnectionBLL.AddInstrument(instrument));
            var res = await Main.ConnectionBLL.GetTs(Project, name);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var ts = res.Content;
            ts.TsMsgBroadCastEvent += (t, m, isCmd) => { lock (Messages) Messages.Add(DateTime.Now.ToString("HH:mm:ss.fff ") + (isCmd ? "CMD " : "") + m); };
            for (int i = 0; i < 100 && !ts.IsConnected; i++)
                await Task.Delay(50);
            Assert.True(ts.IsConnected);
            await InitialisedAsync();
            return ts;
        }

        /// <summary>ConnectionBLL initialises the instrument on connecting; its last setting is the EDM mode.</summary>
        protected async Task InitialisedAsync()
        {
            for (int i = 0; i < 200 && !Received("%R1Q,2020:"); i++)
                await Task.Delay(50);
            await Task.Delay(600);
        }
    }
}

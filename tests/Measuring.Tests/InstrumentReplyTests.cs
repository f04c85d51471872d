using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TMOS_BLL.API;
using TMOS_DAL.MODEL;
using TotalStation;
using TsControl.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>What the instrument's replies make of its connection: the heartbeat through its communication module, its state in the API.</summary>
    public class InstrumentReplyTests : Site
    {
        /// <summary>The stand-in behind a communication module (DTU) that answers its heartbeat "get ID" in two writes.</summary>
        class BehindModule : GeoComInstrument
        {
            protected override IEnumerable<string> Answer(string line) => line == "get ID" ? new[] { "ID", "IControl-0001" } : base.Answer(line);
        }

        [Fact(Timeout = 300000)]
        public async Task Heartbeat_reply_and_api_state_of_an_answering_instrument()
        {
            await OpenProjectAsync("mtest_reply");
            using (var station = new BehindModule())
            {
                // an instrument with its communication module in use (the default), connected through ConnectionBLL
                Assert.True(Main.ConnectionBLL.AddInstrument(new Instrument
                {
                    Name = "TS1", InstrumentType = InstrumentType.LeicaTSTM50, Connect_METHOD = ConnectMethod.TcpClient,
                    RemoteIP = "127.0.0.1", RemotePort = station.Port, ReceiveTimeOut = 5, IsUseCmnModule = true,
                }));
                var res = await Main.ConnectionBLL.GetTs(Project, "TS1");
                Assert.True(res.IsSuccess, res.ErrorMessage);
                var ts = res.Content;
                var said = new List<string>();
                ts.TsMsgBroadCastEvent += (t, m, isCmd) => { lock (said) said.Add(m); };
                // connected and initialised as ConnectAsync waits for it (its last setting is the EDM mode)
                for (int i = 0; i < 200 && !station.Received.ToArray().Any(l => l.StartsWith("%R1Q,2020:")); i++)
                    await Task.Delay(50);
                await Task.Delay(600);

                // the heartbeat test of the selected instrument: the module's whole reply, nothing more
                Main.ConnectionBLL.SelectTs = ts;
                await Main.ConnectionBLL.TestHeartBreak();
                bool Replied() { lock (said) return said.Any(m => m.Contains("通讯心跳响应")); }
                for (int i = 0; i < 50 && !Replied(); i++)
                    await Task.Delay(100);
                lock (said)
                    Assert.Contains("TS1 : 通讯心跳响应 ID\r\nIControl-0001\r\n", said);

                // the incline read through the API: the instrument has answered, /Device/List reports it connected (1)
                var args = "{\"ProjectName\":\"" + Project.ProjectName + "\",\"TsName\":\"TS1\"}";
                var incline = await new GetBubleService { TsConnController = Main.ConnectionBLL }.Action(args);
                Assert.True(incline.IsSuccess, incline.ErrorMsg);
                var list = await new GetTsListService { TsConnController = Main.ConnectionBLL }.Action(args);
                Assert.True(list.IsSuccess, list.ErrorMsg);
                Assert.Equal(1, Assert.Single((List<BaseService.Ts>)list.Content).State);
            }
        }
    }
}

using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// EvnoLinPlatform with nothing listening at its address must fail the upload (so the
    /// after-cycle handler writes a failure record and resends the cycle), not answer success.
    /// </summary>
    public class EvnoLinDownTests
    {
        [Fact]
        public async Task EvnoLinFailsWhenItsPlatformIsDown()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var dc = Cycle.Make();
            dc.AjdIniCsPoints.Add(new Csp { ID = 11, REMARK = "EV-1" });
            var info = new PlatformInfo { PlatformName = "示例测绘单位自动化监测平台", CycDataUrl = $"http://127.0.0.1:{port}/api", UserData = "IMEI-29" };

            var res = await AfterMsOneCycHandler.UpLoadOneCycData(info, dc, null, false);

            Assert.False(res.IsSuccess, res.Content.Item1);
            Assert.NotEmpty(res.ErrorMessage);
        }
    }
}

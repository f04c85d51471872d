/*
 * Exercises four upload targets, each against a local test server that records what arrives: an
 * FTP server, two HTTP platforms that take one JSON post per point, and an MQTT broker. Every test
 * first sends a cycle with matching credentials and checks the stored payload field by field. It
 * then breaks one credential, or removes the server, and expects a failed result that carries the
 * server's own reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using AlteNia.ZentaRen;
using Platforms;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// Platforms the host finds once they declare IUpLoadToPlatform: 009's FtpUpLoadBLL (the result file to an FTP
    /// folder), EvnoLinPlatform (one JSON post per point, by the point's REMARK), GalsaBexPlatform (one JSON post per
    /// point with the API token), 021's ALVILORUploadPlatform (one MQTT message per point on calc-data).
    /// </summary>
    public class NowFoundPlatformTests
    {
        /// <summary>
        /// Shared by the tests for reading payloads back. JavaScriptSerializer turns JSON integers
        /// into int and other numbers into decimal, which is why the asserts below compare with -3
        /// and with m-suffixed literals.
        /// </summary>
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        [Fact]
        public async Task FtpUploadStoresTheResultFileAndAWrongPasswordFails()
        {
            using (var server = new AlveTix.Tests.LoopbackFtpServer("ftp24", "pw24"))
            {
                var info = new PlatformInfo { PlatformName = "Ftp上传", Url = $"ftp://127.0.0.1:{server.Port}/eph/", UserName = "ftp24", PassWord = "pw24", IsUpLoadOriginalData = false, ResultDFormat = ResultDataSaveToJson.NAME };

                var res = await Cycle.Send(info);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // The server may store the file after the upload call has returned, so the test
                // waits up to 50 × 100 ms = 5 s for it before asserting.
                for (int i = 0; i < 50 && server.Files.IsEmpty; i++) Thread.Sleep(100);
                var file = Assert.Single(server.Files);
                Assert.EndsWith("result.json", file.Key);
                var cycs = Encoding.UTF8.GetString(file.Value).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => Json.Deserialize<Cyc>(l)).ToList();
                Assert.Equal(new[] { "P1", "P2" }, cycs.Select(c => c.POINT_NAME));
                Assert.Equal(-3, cycs[1].Ac_dZ);

                info.PassWord = "wrong";
                res = await Cycle.Send(info);

                Assert.False(res.IsSuccess);
                // 530 is the FTP reply for a refused login, so this checks that the server's
                // answer reaches the error message.
                Assert.Contains("530", res.ErrorMessage);
            }
        }

        [Fact]
        public async Task EvnoLinGetsEachPointUnderItsRemarkAndTellsAnUnknownDevice()
        {
            using (var platform = new EvnoLinDataPlatform { Imei = "IMEI-24" })
            {
                // Only ids registered here are known to the platform. The points below are tied to
                // them through their REMARK, not through their names.
                platform.PointIds.AddRange(new[] { "EV-1", "EV-2" });
                var dc = Cycle.Make();
                dc.AjdIniCsPoints.Add(new Csp { ID = 11, REMARK = "EV-1" });
                dc.AjdIniCsPoints.Add(new Csp { ID = 12, REMARK = "EV-2" });
                // UserData carries the IMEI that the platform compares with its own Imei. Changing
                // it below is what makes the second upload fail.
                var info = new PlatformInfo { PlatformName = "示例测绘单位自动化监测平台", CycDataUrl = platform.Root + "/api", UserData = "IMEI-24" };

                // the platform's answers are told in the upload's log lines
                var res = await AfterMsOneCycHandler.UpLoadOneCycData(info, dc, null, false);

                // This entry point takes the cycle directly, so the failure text is read from
                // Content.Item1 rather than from ErrorMessage.
                Assert.True(res.IsSuccess, res.Content.Item1);
                Assert.Equal(new[] { "EV-1", "EV-2" }, platform.Stored.Select(p => p["pointid"]));
                Assert.Equal("2026-05-01 13:07:00", platform.Stored[0]["MeasureTime"]);
                // Coordinates arrive as text and are compared as strings, so their number
                // formatting is part of what is checked.
                Assert.Equal(new[] { "2000.5678", "1000.1234", "10.25" }, new[] { platform.Stored[0]["x"], platform.Stored[0]["y"], platform.Stored[0]["z"] });
                Assert.Equal("2010.75", platform.Stored[1]["x"]);

                info.UserData = "IMEI-00";
                res = await AfterMsOneCycHandler.UpLoadOneCycData(info, dc, null, false);

                Assert.False(res.IsSuccess);
                Assert.Contains("设备imei错误", res.Content.Item1);
            }
        }

        [Fact]
        public async Task GalsaBexGetsEachPointWithTheTokenAndAWrongTokenFails()
        {
            using (var platform = new GalsaBexIotPlatform { Token = "tk24" })
            {
                // The token travels in UserData. The platform accepts only the value matching its
                // Token, so the value "expired" set below is refused.
                var info = new PlatformInfo { PlatformName = "GalsaBexPlatform", Url = platform.UploadUrl, UserData = "tk24" };

                var res = await Cycle.Send(info);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var posts = platform.Requests.Select(r => Json.Deserialize<Dictionary<string, object>>(r.BodyText)).ToList();
                Assert.Equal(new[] { "P1", "P2" }, posts.Select(p => p["mpid"]));
                Assert.Equal(1000.1234m, posts[0]["x_coord"]);
                Assert.Equal(-0.25m, posts[0]["zone_y"]);
                Assert.Equal(-3, posts[1]["cumu_z"]);
                Assert.Equal("2026-05-01 13:07:00", posts[1]["szp"]);

                info.UserData = "expired";
                res = await Cycle.Send(info);

                Assert.False(res.IsSuccess);
                Assert.Contains("token invalid", res.ErrorMessage);
            }
        }

        [Fact]
        public async Task AlvilorPublishesEachPointAndFailsWithoutItsBroker()
        {
            // Created outside the using block so that the same settings can be sent again after
            // the broker is gone.
            var info = new PlatformInfo { PlatformName = "示例水库平台", UserName = "res24", PassWord = "pw24" };
            using (var platform = new CommonMqttPlatform { UploadTopic = "calc-data" })
            {
                // MqttHost and MqttPort are static, so they stay pointed at this broker's port
                // after the test ends.
                ALVILORUploadPlatform.MqttHost = "127.0.0.1";
                ALVILORUploadPlatform.MqttPort = platform.Port;

                var res = await Cycle.Send(info);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Messages may arrive after Send returns, so the test waits up to 5 s for both
                // points to appear on calc-data.
                for (int i = 0; i < 50 && platform.Messages.Count(m => m.Topic == "calc-data") < 2; i++) Thread.Sleep(100);
                var points = platform.Messages.Where(m => m.Topic == "calc-data").Select(m => Json.Deserialize<Dictionary<string, object>>(m.Payload)).ToList();
                Assert.Equal(new[] { "P1", "P2" }, points.Select(p => p["deviceId"]));
                // calctime is the cycle time expressed in Unix milliseconds.
                Assert.Equal(new DateTimeOffset(Cycle.Time).ToUnixTimeMilliseconds(), Convert.ToInt64(points[0]["calctime"]));
                Assert.Equal(2.5m, points[0]["dn"]);
                Assert.Equal(3.5m, points[0]["du"]);
                Assert.Equal(1.5m, points[1]["de"]);
                Assert.Equal(11.5m, points[1]["alt"]);
            }

            // The broker has been disposed, so nothing answers on its port any more and the
            // publish must fail.
            var down = await Cycle.Send(info);

            Assert.False(down.IsSuccess);
        }
    }
}

/*
 * Runs one result cycle through the common MQTT upload against an in-process test broker, once
 * accepted and once refused. The broker records every published message, so the test reads the
 * result topic's payload back and checks the points in it. Setting Refuse then makes the platform
 * answer with a failure, and the same PlatformInfo must now give an unsuccessful result.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Platforms;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 021 AlteNia, the common MQTT platform: the result file published on the result topic (MQTT 3.1.1, the
    /// account from PlatformInfo); the platform's answer on the response topic decides: "success", or a failure.
    /// </summary>
    public class CommonMqttUploadTests
    {
        [Fact]
        public async Task ACycleIsPublishedAndTheResponseDecides()
        {
            using (var platform = new CommonMqttPlatform { UploadTopic = "site/result", ResponseTopic = "site/response" })
            {
                // UserData is base64 of a JSON object naming the topics and client id. Its
                // ResultTopic and ResponseTopic must match the broker's UploadTopic and
                // ResponseTopic, because the test looks up the published messages by topic.
                var userData = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"OrgldTopic\":\"site/orgl\",\"ClientId\":\"tmos01\",\"ResultTopic\":\"site/result\",\"ResponseTopic\":\"site/response\"}"));
                var info = new PlatformInfo { PlatformName = "通用MQTT平台", Ip = "127.0.0.1", Port = platform.Port, UserName = "u", PassWord = "p", UserData = userData, IsUpLoadOriginalData = false, ResultDFormat = ResultDataSaveToJson.NAME };

                var res = await Cycle.Send(info);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var sent = platform.Messages.Single(m => m.Topic == "site/result").Payload;
                // The result payload holds one JSON object per line. Both CRLF and LF are
                // accepted, and empty lines are dropped before each line becomes a Cyc.
                var cycs = sent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => new JavaScriptSerializer().Deserialize<Cyc>(l)).ToList();
                Assert.Equal(new[] { "P1", "P2" }, cycs.Select(c => c.POINT_NAME));
                Assert.Equal(1.5, cycs[0].This_dZ);

                platform.Refuse = true;
                res = await Cycle.Send(info);

                Assert.False(res.IsSuccess);
                Assert.Contains("fail", res.ErrorMessage);
            }
        }
    }
}

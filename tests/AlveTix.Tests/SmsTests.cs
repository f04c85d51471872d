/*
 * Tests the HTTP SMS senders against an HttpListener on a free loopback port. Each test points the
 * sender's static URL template at that listener, sends a message, and checks how the sender reads
 * the platform's answer. Platform answers exactly one request and returns the parsed query string,
 * so a test can also check what the sender put in the URL.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using AlveTix.GalrerenSMS;
using Xunit;

namespace AlveTix.Tests
{
    /// <summary>
    /// SMS platforms over HTTP against a small loopback listener standing in for the platform.
    /// </summary>
    public class SmsTests
    {
        private class Param : IAPISMSParam
        {
            public string Uid { get; set; }
            public string PassWord { get; set; }
            public string Parmeters { get; set; }
        }

        /// <summary>Answers one GET with the given text and hands back its query; stopped by the test when done.</summary>
        private static (string prefix, Task<NameValueCollection> query, HttpListener listener) Platform(string answer)
        {
            int port = TcpTests.FreePort();
            string prefix = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // GetContext blocks until one request arrives, so it runs on a pool thread while the
            // test sends. The task completes with the query after the reply is closed.
            var query = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                // The query is parsed as UTF-8, so Chinese text and escaped characters come back
                // decoded.
                var q = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                // The length is set before anything is written to the body.
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
                return q;
            });
            return (prefix, query, listener);
        }

        [Fact]
        public async Task SouthPlatformSendsTheMessageAndReadsTheAnswer()
        {
            var (prefix, query, listener) = Platform("1#发送成功");
            // The four placeholders receive the user, password, phone number and message text, in
            // that order.
            SouthAPISMSSender.URL = prefix + "sms.ashx?name={0}&pass={1}&tel={2}&smstxt={3}";

            // The sender is looked up by the platform name it is registered under.
            IAPISMSSender sender = SMSPlatformInfoAtrtibute.GetAPISMSSender("南方测绘", new Param { Uid = "user1", PassWord = "p&w" });
            Assert.IsType<SouthAPISMSSender>(sender);
            bool ok = sender.SendSMS(new SMS { TargetTel = "13800000000", Msg = "点位 P1 超限" });

            Assert.True(ok, sender.ExcuteResult);
            // For the answer "1#…" the test expects the text after "#" as ExcuteResult.
            Assert.Equal("发送成功", sender.ExcuteResult);
            var q = await query;
            Assert.Equal("user1", q["name"]);
            // The "&" in the password comes back intact, so the sender must escape it in the
            // query.
            Assert.Equal("p&w", q["pass"]);
            Assert.Equal("13800000000", q["tel"]);
            Assert.Equal("点位 P1 超限", q["smstxt"]);
            listener.Stop();
        }

        [Fact]
        public async Task SouthPlatformFailsOnAnswerWithoutSeparator()
        {
            var (prefix, query, listener) = Platform("error");
            SouthAPISMSSender.URL = prefix + "sms.ashx?name={0}&pass={1}&tel={2}&smstxt={3}";
            var sender = SMSPlatformInfoAtrtibute.GetAPISMSSender("南方测绘", new Param());
            Assert.False(sender.SendSMS(new SMS { TargetTel = "1", Msg = "m" }));
            Assert.Equal("服务器没有返回正确的消息", sender.ExcuteResult);
            // Awaiting the query ensures the listener has answered before it is stopped.
            await query;
            listener.Stop();
        }

        [Fact]
        public async Task WangJianPlatformMapsErrorCodes()
        {
            // The listener answers a bare code, which the sender maps to a message.
            var (prefix, query, listener) = Platform("-2");
            WangJianAPISMSSender.URL = prefix + "?Uid={0}&key={1}&smsMob={2}&smsText={3}";
            var sender = SMSPlatformInfoAtrtibute.GetAPISMSSender("网建", new Param { Uid = "u", PassWord = "wrongkey" });
            Assert.False(sender.SendSMS(new SMS { TargetTel = "13800000000", Msg = "m" }));
            Assert.Equal("接口密钥不正确", sender.ExcuteResult);
            Assert.Equal("wrongkey", (await query)["key"]);
            listener.Stop();
        }

        [Fact]
        public async Task WangJianPlatformPageWithoutACountIsNoSuccess()
        {
            // An HTML page contains no count, and the test expects it to count as a failure.
            var (prefix, query, listener) = Platform("<html>Service Unavailable</html>");
            WangJianAPISMSSender.URL = prefix + "?Uid={0}&key={1}&smsMob={2}&smsText={3}";
            var sender = SMSPlatformInfoAtrtibute.GetAPISMSSender("网建", new Param { Uid = "u", PassWord = "k" });
            Assert.False(sender.SendSMS(new SMS { TargetTel = "13800000000", Msg = "m" }));
            await query;
            listener.Stop();
        }

        [Fact]
        public void PlatformsAreListedAndUnknownOneGivesNull()
        {
            var platforms = SMSPlatformInfoAtrtibute.ListAllSMSAPIPlatforms();
            Assert.Contains("南方测绘", platforms);
            Assert.Contains("网建", platforms);
            // A name with no registered platform gives null.
            Assert.Null(SMSPlatformInfoAtrtibute.GetAPISMSSender("nobody", new Param()));
        }

        [Fact]
        public void UnreachablePlatformReportsTheError()
        {
            // Doubled braces keep literal placeholders in the interpolated URL. Nothing listens on
            // the port, so the request fails and the sender reports the same message as for a bad
            // answer.
            SouthAPISMSSender.URL = $"http://127.0.0.1:{TcpTests.FreePort()}/sms.ashx?name={{0}}&pass={{1}}&tel={{2}}&smstxt={{3}}";
            var sender = new SouthAPISMSSender();
            Assert.False(sender.SendSMS(new SMS { TargetTel = "1", Msg = "m" }));
            Assert.Equal("服务器没有返回正确的消息", sender.ExcuteResult);
        }
    }
}

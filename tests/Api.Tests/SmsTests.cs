/*
 * Checks the SMS test-message path end to end against a local HttpListener that plays the
 * platform. SouthAPISMSSender's static URL template is pointed at the listener, a settings row
 * naming API sending is stored, and SMSSettingBLL.Text is called. The listener task hands back the
 * query string it received, so the asserts can compare the account, key and phone number that went
 * out, and the messages broadcast after the reply.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using AlveTix.GalrerenSMS;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// SMS: SMSSettingBLL reads the project's SMS settings (SMSModuleParam), SMSSenderFactory picks the
    /// sender they name, and the test message goes to a loopback listener standing in for the platform.
    /// </summary>
    [Collection("measuring")]
    public class SmsTests
    {
        readonly Measuring m;
        public SmsTests(Measuring m) { this.m = m; }

        [Fact]
        public async Task The_test_message_goes_out_through_the_platform_the_settings_name()
        {
            // Binding a TcpListener to port 0 lets the system pick a free port; it is released at
            // once so the HttpListener can take the same number.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves exactly one request: GetContext blocks until the sender calls, the query is
            // decoded as UTF-8 so non-ASCII text survives, and the fixed reply body is what the
            // sender reads back.
            var query = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                var q = HttpUtility.ParseQueryString(ctx.Request.Url.Query, Encoding.UTF8);
                byte[] body = Encoding.UTF8.GetBytes("1#发送成功");
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
                return q;
            });
            // The doubled braces leave literal {0} to {3} placeholders for the sender to fill with
            // account, key, phone and text; being static, this value holds for the rest of the
            // process.
            SouthAPISMSSender.URL = $"http://127.0.0.1:{port}/sms.ashx?name={{0}}&pass={{1}}&tel={{2}}&smstxt={{3}}";
            try
            {
                var store = new SMSModuleParamBLL(Measuring.Db);
                // All earlier rows are removed so the settings class can only find the row added
                // below.
                store.Delete(t => t.ID > 0);
                Assert.True(store.Add(new SMSModuleParam { SendSMSMethod = SendSMSMethod.ByAPI, Platform = "南方测绘", Uid = "user1", PassWord = "key1" }));

                var bll = new SMSSettingBLL { TextTel = "13800000000" };
                var said = new List<string>();
                bll.MsgBroadCastEvent += (msg, s) => said.Add(msg);
                Assert.Equal("南方测绘", bll.Platform);
                bll.Text();

                // Awaiting the listener task waits until the sender's request has arrived and been
                // answered.
                var q = await query;
                Assert.Equal("user1", q["name"]);
                Assert.Equal("key1", q["pass"]);
                Assert.Equal("13800000000", q["tel"]);
                Assert.False(string.IsNullOrEmpty(q["smstxt"]));
                Assert.Contains("发送成功", said);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}

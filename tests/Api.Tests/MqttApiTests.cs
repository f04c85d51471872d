/*
 * Starts a loopback MQTT broker and points TMOSService at it through a config file written beside
 * the program. The test then acts as a remote client that publishes JSON requests and awaits
 * answers. Each request registers a TaskCompletionSource keyed by the message id its answer
 * carries, and the receive handler completes it. Each wait is bounded at 10 s. Four requests cover
 * a project listing, a task that is not running, an unknown task and an unknown interface.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using AlveTix.GalrerenComunication;
using MQTTnet.Client;
using QuariLor;
using TMOS_BLL.API;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// The remote API: TMOSService's services behind TMOSMqttClient, connected to a loopback broker
    /// (AlveTix BaseMqttSever over the MQTTnet stand-in); a remote client asks on request/&lt;ClientId&gt;
    /// and reads the answer on response/&lt;ClientId&gt;.
    /// The broker address is read from ServiceInfo.ini [MqttService] beside the program.
    /// </summary>
    [Collection("measuring")]
    public class MqttApiTests
    {
        readonly Measuring m;
        public MqttApiTests(Measuring m) { this.m = m; }

        class Remote : BaseMQTTClient
        {
            /// <summary>
            /// The subclass lets the test supply the receive handler at construction.
            /// </summary>
            public Remote(Action<MqttApplicationMessageReceivedEventArgs> onMessage) { OnMessageReceive = onMessage; }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// One JavaScriptSerializer parses every answer and builds every request body.
        /// </summary>
        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        [Fact]
        public async Task Remote_requests_are_answered_on_the_response_topic()
        {
            int port = FreePort();
            var broker = new BaseMqttSever { BoundIPAddress = IPAddress.Loopback, Port = port };
            broker.Initial();

            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceInfo.ini"),
                $"[MqttService]\nServiceIp=127.0.0.1\nServicePort={port}\nClientId=apitest\nIsUseService=True\n");
            TMOSService.ReadConfig();
            var started = await TMOSService.StartAsync();
            Assert.True(started.IsSuccess, started.ErrorMessage);

            var answers = new Dictionary<string, TaskCompletionSource<Dictionary<string, object>>>();
            var remote = new Remote(msg =>
            {
                // Every answer must arrive on the response topic named by the client id in the
                // config file.
                Assert.Equal("response/apitest", msg.ApplicationMessage.Topic);
                var reply = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(msg.ApplicationMessage.Payload));
                lock (answers)
                    if (answers.TryGetValue((string)reply["MsgId"], out var tcs)) tcs.TrySetResult(reply);
            })
            { Host = "127.0.0.1", Port = port, ClientID = "remote", IsUseMqtt = true, MqttVersion = MqttVersion.V311, ResponseTopic = "response/apitest" };
            try
            {
                Assert.True((await remote.Initial()).IsSuccess);
                await Task.Delay(300);

                async Task<Dictionary<string, object>> Ask(string id, string api, object content)
                {
                    var tcs = new TaskCompletionSource<Dictionary<string, object>>();
                    // The answer is expected under the request id with every 's' replaced by 'c',
                    // so request s1 is awaited as c1. The entry is added before sending so a fast
                    // answer is not missed.
                    lock (answers) answers[id.Replace("s", "c")] = tcs;
                    var body = Json.Serialize(new { msgid = id, API = api, Content = content });
                    Assert.True((await remote.SendData("request/apitest", Encoding.UTF8.GetBytes(body))).IsSuccess);
                    Assert.True(await Task.WhenAny(tcs.Task, Task.Delay(10000)) == tcs.Task, "no answer to " + api);
                    return await tcs.Task;
                }

                // every project of fmos, the test's among them, as {Name, ProjectId}
                var list = await Ask("s1", "/Project/ListAll", null);
                Assert.True((bool)list["IsSuccess"]);
                Assert.Equal("/Project/ListAll", list["API"]);
                Assert.Contains(((IEnumerable)list["Content"]).Cast<Dictionary<string, object>>(),
                    p => (string)p["ProjectId"] == Measuring.Db && (string)p["Name"] == "ApiTest");

                // a task that exists but is not running
                var state = await Ask("s2", "/Task/GetState", new { ProjectName = "ApiTest", TaskName = "T1" });
                Assert.False((bool)state["IsSuccess"]);
                // T1 exists in the test project but is not running, so the error names it as not
                // running.
                Assert.Equal("T1不在运行", state["ErrorMsg"]);

                // an unknown task, an unknown interface
                state = await Ask("s3", "/Task/GetState", new { ProjectName = "ApiTest", TaskName = "none" });
                Assert.False((bool)state["IsSuccess"]);
                var unknown = await Ask("s4", "/No/Such", null);
                Assert.False((bool)unknown["IsSuccess"]);
            }
            finally
            {
                // Closing the remote and stopping the service run even when an assertion fails.
                remote.Close();
                TMOSService.Stop();
            }
        }
    }
}

/*
 * Runs BaseMQTTClient instances against a BaseMqttSever broker bound to a free loopback port. One
 * client subscribes and another publishes, for each protocol version. The test then checks that a
 * topic wildcard match and the broker's own per-client request topic both deliver messages. A last
 * test expects a connection with no broker listening to fail.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using MQTTnet.Client;
using Xunit;

namespace AlveTix.Tests
{
    public class MqttTests
    {
        /// <summary>
        /// Subclassed only so that the message handler can be set through the constructor.
        /// </summary>
        private class TestClient : BaseMQTTClient
        {
            public TestClient(Action<MqttApplicationMessageReceivedEventArgs> onMessage)
            {
                OnMessageReceive = onMessage;
            }
        }

        private static TestClient NewClient(int port, string id, Action<MqttApplicationMessageReceivedEventArgs> onMessage = null, MqttVersion version = MqttVersion.V311)
        {
            // A no-op handler is used when none is given, so OnMessageReceive is never null.
            return new TestClient(onMessage ?? (m => { }))
            {
                Host = "127.0.0.1",
                Port = port,
                ClientID = id,
                IsUseMqtt = true,
                MqttVersion = version
            };
        }

        [Theory]
        [InlineData(MqttVersion.V311)]
        [InlineData(MqttVersion.V3)]
        [InlineData(MqttVersion.MQTT5)]
        public async Task ClientsExchangeMessagesThroughTheBroker(MqttVersion version)
        {
            int port = TcpTests.FreePort();
            var broker = new BaseMqttSever { BoundIPAddress = IPAddress.Loopback, Port = port };
            broker.Initial();

            var received = new TaskCompletionSource<string>();
            // Each delivery is reduced to "topic=payload", so one string assertion checks both the
            // topic and the payload.
            var receiver = NewClient(port, "receiver", m => received.TrySetResult(m.ApplicationMessage.Topic + "=" + Encoding.UTF8.GetString(m.ApplicationMessage.Payload)), version);
            // The "#" wildcard covers "news/today", the topic the sender publishes to.
            receiver.ResponseTopic = "news/#";
            var sender = NewClient(port, "sender", null, version);
            try
            {
                var res = await receiver.Initial();
                Assert.True(res.IsSuccess, res.ErrorMessage);
                res = await sender.Initial();
                Assert.True(res.IsSuccess, res.ErrorMessage);
                await Task.Delay(300); // subscription made on connect

                res = await sender.SendData("news/today", Encoding.UTF8.GetBytes("sunny"));
                Assert.True(res.IsSuccess, res.ErrorMessage);
                // Racing against a 5-second delay makes a lost message fail the test instead of
                // hanging it.
                Assert.True(await Task.WhenAny(received.Task, Task.Delay(5000)) == received.Task, "nothing received");
                Assert.Equal("news/today=sunny", await received.Task);

                // the broker subscribes every client to request/<clientId> itself
                received = new TaskCompletionSource<string>();
                res = await sender.SendData("request/receiver", Encoding.UTF8.GetBytes("cmd"));
                Assert.True(res.IsSuccess, res.ErrorMessage);
                Assert.True(await Task.WhenAny(received.Task, Task.Delay(5000)) == received.Task, "request not delivered");
                Assert.Equal("request/receiver=cmd", await received.Task);
            }
            finally
            {
                receiver.Close();
                sender.Close();
            }
        }

        [Fact]
        public async Task ConnectFailsWhenNoBrokerListens()
        {
            // Nothing listens on a freshly found free port, so the connection is expected to fail.
            var client = NewClient(TcpTests.FreePort(), "lonely");
            var res = await client.Initial();
            Assert.False(res.IsSuccess);
            client.Close();
        }
    }
}

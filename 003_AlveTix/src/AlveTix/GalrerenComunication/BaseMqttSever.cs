/*
 * Hosts an MQTT broker with MQTTnet on BoundIPAddress and Port (every interface and port 8080 by
 * default) and logs its activity to the console. Initial builds the server options, attaches the
 * event handlers, then starts the server, printing a start failure instead of throwing it. When a
 * client connects, the broker subscribes it on its behalf to request/ and response/ topics named
 * after its client id. Every publish a client acknowledges is printed with its topic, UTF-8
 * payload and user properties.
 */
using MQTTnet;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using MQTTnet.Server;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public class BaseMqttSever
    {
        /// <summary>
        /// Null until Initial runs; the connect handler uses it to add subscriptions for clients.
        /// </summary>
        private MqttServer mqttServer = null;

        /// <summary>
        /// 监听地址与端口
        /// </summary>
        public System.Net.IPAddress BoundIPAddress { get; set; } = System.Net.IPAddress.Any;

        public int Port { get; set; } = 8080;

        public async void Initial()
        {
            MqttServerOptionsBuilder optionBuilder = new MqttServerOptionsBuilder();
            // Allows a backlog of 100 pending connections and a 30 s communication timeout; both
            // certificate callbacks accept a peer certificate only when SSL policy validation
            // reported no errors.
            optionBuilder
                .WithConnectionBacklog(100)
                .WithDefaultCommunicationTimeout(new TimeSpan(0, 0, 30))

                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(BoundIPAddress)
                .WithDefaultEndpointPort(Port)
                .WithClientCertificate(new RemoteCertificateValidationCallback((sender,  certificate,  chain,  sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None),false)
                .WithRemoteCertificateValidationCallback(new RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None))
                ;
            mqttServer = new MqttFactory().CreateMqttServer(optionBuilder.Build());
            // The handlers are attached before StartAsync, so they are in place for the first
            // connection.
            mqttServer.ClientAcknowledgedPublishPacketAsync += MqttServer_ClientAcknowledgedPublishPacketAsync;
            mqttServer.ClientConnectedAsync += MqttServer_ClientConnectedAsync;
            mqttServer.ClientSubscribedTopicAsync += MqttServer_ClientSubscribedTopicAsync;
            mqttServer.InterceptingSubscriptionAsync += MqttServer_InterceptingSubscriptionAsync;


            try
            {
                await mqttServer.StartAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("MQTT服务启动失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Lets every subscription through unchanged.
        /// </summary>
        private Task MqttServer_InterceptingSubscriptionAsync(InterceptingSubscriptionEventArgs arg)
        {
            return Task.CompletedTask;
        }

        private Task MqttServer_ClientSubscribedTopicAsync(ClientSubscribedTopicEventArgs arg)
        {
            Console.WriteLine(arg.ClientId + "订阅主题：" + arg.TopicFilter.Topic);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Initial is async void, so Test returns without waiting for the server to finish
        /// starting.
        /// </summary>
        public static void Test()
        {
            BaseMqttSever mqttServer = new BaseMqttSever();
            mqttServer.Initial();
        }

        private async Task MqttServer_ClientConnectedAsync(ClientConnectedEventArgs arg)
        {
            Console.WriteLine("客户端连接：" + arg.Endpoint + "  clientId：" + arg.ClientId);

            // For client id "A" this adds QoS 1 subscriptions to "request/A" and "response/A";
            // NoLocal keeps the client from receiving its own publishes on those topics.
            await mqttServer.SubscribeAsync(arg.ClientId, new MqttTopicFilter() { NoLocal = true, Topic = "request/" + arg.ClientId, QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce });
            await mqttServer.SubscribeAsync(arg.ClientId, new MqttTopicFilter() { NoLocal = true, Topic = "response/" + arg.ClientId, QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce });
        }

        /// <summary>
        /// Runs when a client acknowledges a publish packet. The payload is decoded as UTF-8
        /// whatever it contains, and user properties are printed only when the packet carries a
        /// list.
        /// </summary>
        private Task MqttServer_ClientAcknowledgedPublishPacketAsync(ClientAcknowledgedPublishPacketEventArgs arg)
        {
            Console.WriteLine(String.Format("[{0}][{1:yyyy/MM/dd HH:mm:ss}]", arg.ClientId, DateTime.Now));
            Console.WriteLine("接收到topic：" + arg.PublishPacket.Topic);
            Console.WriteLine("接收到数据：" +Encoding.UTF8.GetString(arg.PublishPacket.Payload));
            if (arg.PublishPacket.UserProperties != null)
            {
                Console.WriteLine("接收到UserProperties： ");
                foreach (var v in arg.PublishPacket.UserProperties)
                {
                    Console.WriteLine(v.Name + "： " + v.Value);
                }

            }
            Console.WriteLine();
            return Task.CompletedTask;
        }
    }
}

// Stand-in MQTT upload platform: a loopback broker (the MQTTnet stand-in's MqttServer) with the
// platform's own client subscribed to every topic. It records every message that arrives and,
// for the topics its platform answers on, publishes the reply the plug-in waits for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Server;

namespace Platforms
{
    public abstract class MqttPlatform : IDisposable
    {
        private readonly MqttServer server;
        private readonly IMqttClient platformClient;
        private readonly List<(string Topic, string Payload)> messages = new List<(string, string)>();

        public int Port => server.LocalPort;
        public bool Refuse { get; set; }
        public List<(string Topic, string Payload)> Messages { get { lock (messages) return messages.ToList(); } }

        protected MqttPlatform()
        {
            var factory = new MqttFactory();
            server = factory.CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(0).Build());
            server.StartAsync().Wait();
            platformClient = factory.CreateMqttClient();
            platformClient.ApplicationMessageReceivedAsync += async e =>
            {
                var topic = e.ApplicationMessage.Topic;
                var payload = e.ApplicationMessage.Payload == null ? "" : Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
                lock (messages) messages.Add((topic, payload));
                var reply = Answer(topic, payload);
                if (reply.HasValue)
                {
                    await platformClient.PublishAsync(new MqttApplicationMessage { Topic = reply.Value.Topic, Payload = Encoding.UTF8.GetBytes(reply.Value.Payload) });
                }
            };
            platformClient.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", Port).WithClientId("platform").Build()).Wait();
            platformClient.SubscribeAsync("#").Wait();
        }

        /// <summary>
        /// Reply to publish for a message that arrived, or null when the platform does not answer it.
        /// </summary>
        protected abstract (string Topic, string Payload)? Answer(string topic, string payload);

        public void Dispose()
        {
            try { platformClient.DisconnectAsync().Wait(); } catch { }
            platformClient.Dispose();
            server.StopAsync().Wait();
            server.Dispose();
        }
    }

    /// <summary>
    /// AlteNia platform (AlteNiaPlanform): uploads arrive on dalribex/cjpt/{config|init|data}/{project};
    /// each is answered on dalribex/cjpt/result/{project} with {"Code":0}, or a non-zero Code when
    /// the payload is empty or refused.
    /// </summary>
    public class AlteNiaMqttPlatform : MqttPlatform
    {
        protected override (string, string)? Answer(string topic, string payload)
        {
            var parts = topic.Split('/');
            if (parts.Length != 4 || parts[0] != "dalribex" || parts[1] != "cjpt" || parts[2] == "result") return null;
            int code = Refuse ? 1 : string.IsNullOrWhiteSpace(payload) ? 2 : 0;
            return ("dalribex/cjpt/result/" + parts[3], "{\"Code\":" + code + "}");
        }
    }

    /// <summary>
    /// Common MQTT platform (CommonMqttUploadPlatform, ALVILORUploadPlatform): messages on
    /// UploadTopic (any topic when null) are answered on ResponseTopic with {"result":"success"},
    /// or {"result":"fail"} when refused; with no ResponseTopic nothing is answered.
    /// </summary>
    public class CommonMqttPlatform : MqttPlatform
    {
        public string UploadTopic { get; set; }
        public string ResponseTopic { get; set; }

        protected override (string, string)? Answer(string topic, string payload)
        {
            if (ResponseTopic == null || topic == ResponseTopic) return null;
            if (UploadTopic != null && topic != UploadTopic) return null;
            return (ResponseTopic, Refuse ? "{\"result\":\"fail\"}" : "{\"result\":\"success\"}");
        }
    }
}

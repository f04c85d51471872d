/*
 * Builds and connects the MQTT client. Under clientLocker the old client is disposed and
 * connection options are assembled from host, port, client ID, version, keep-alive, credentials
 * and TLS settings. A new client is then created with its receive and disconnect handlers and
 * subscriptions, and it is stored before the connection attempt starts outside the lock.
 */
using MQTTnet;
using MQTTnet.Client;
using QuariLor;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// MQTT协议版本；数值与MqttProtocolVersion一致（3为3.1，4为3.1.1，5为5.0）
    /// </summary>
    public enum MqttVersion
    {
        V3 = 3,
        V311 = 4,
        /// <summary>
        /// Shares the value 4 with V311, so both names select the same protocol version.
        /// </summary>
        V3_1_1 = 4,
        MQTT5 = 5
    }

    public abstract partial class BaseMQTTClient
    {
        /// <summary>
        /// 创建客户端、设置连接参数与事件，并连接服务器
        /// </summary>
        public Task<CommonExecuteResult> Initial()
        {
            lock (clientLocker)
            {
                // The previous client is released first, so a repeated call replaces the client
                // rather than adding another.
                disposeClient();
                var builder = new MqttClientOptionsBuilder()
                    .WithTcpServer(Host, Port)
                    .WithClientId(ClientID)
                    .WithProtocolVersion(mqttProtocolVersion)
                    .WithKeepAlivePeriod(AlivePeriod)
                    .WithCleanSession();
                if (!string.IsNullOrEmpty(UserName))
                {
                    builder.WithCredentials(UserName, PassWord);
                }
                if (IsUseMqtts)
                {
                    // MQTTS：服务器证书须能链到程序目录下的证书文件
                    builder.WithTls(tls =>
                    {
                        // When the file is absent, no certificate is added and TLS stays enabled.
                        if (File.Exists(PemFile))
                        {
                            tls.TrustedCertificates.Add(new X509Certificate2(PemFile));
                        }
                    });
                }
                mqttClientOptions = builder.Build();

                IMqttClient client = new MqttFactory().CreateMqttClient();
                client.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;
                client.DisconnectedAsync += MqttClient_DisconnectedAsync;
                SubscribeTopic(client);
                mqttClient = client;
                haveInitial = true;
            }
            // Connecting happens after the lock is released, and its task is returned so the
            // caller can await the outcome.
            return TryConnectAsync();
        }
    }
}

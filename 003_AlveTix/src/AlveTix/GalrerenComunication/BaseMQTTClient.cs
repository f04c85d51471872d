/*
 * Abstract MQTT client base that keeps connection settings, one IMqttClient guarded by
 * clientLocker, and hooks that subclasses set for a successful connect, incoming messages and
 * unexpected disconnects. TryConnectAsync takes the current client under the lock and connects
 * outside it, and SubscribeTopic makes every connect resubscribe ResponseTopic. Close marks the
 * client closed and disposes it, after which disconnect events are no longer forwarded. Incoming
 * messages and successful connects both refresh LastReceiveMsg before the subclass handler runs,
 * so it always holds the latest activity seen from the broker. SendData builds QoS 1 messages and
 * reports any failure as a CommonExecuteResult instead of throwing.
 */
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Formatter;
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AlveTix.GalrerenComunication
{
    public abstract partial class BaseMQTTClient
    {
        /// <summary>
        /// 包过期时间
        /// </summary>
        protected TimeSpan AlivePeriod { get; set; } = new TimeSpan(0, 0, 60);

        /// <summary>
        /// Recomputed on every read; the certificate file is looked for in the application base
        /// directory, not the working directory.
        /// </summary>
        public string PemFile { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MQTTS-certificate.pem"); } }

        /// <summary>
        /// 响应主题
        /// </summary>
        public virtual string ResponseTopic { get; set; }

        public string UserName { get; set; }

        public string PassWord { get; set; }

        protected IMqttClient mqttClient { get; private set; }

        private MqttProtocolVersion mqttProtocolVersion
        {
            get
            {
                // Casts through the integer value of MqttVersion, so each MqttVersion member must
                // share its numeric value with the matching MqttProtocolVersion member.
                return (MqttProtocolVersion)Convert.ToInt32(MqttVersion);
            }
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool IsUseMqtt { get; set; }
        /// <summary>
        /// Derived and never stored: TLS is assumed whenever IsUseMqtt is false.
        /// </summary>
        private bool IsUseMqtts { get { return !IsUseMqtt; } }

        public MqttVersion MqttVersion { get; set; } = MqttVersion.V311;

        public string ClientID { get; set; } = "VELVIVIK";

        protected MqttClientOptions mqttClientOptions { get; private set; }

        Action onConnectSeverSuccess;
        /// <summary>
        /// Subclasses can assign this but not read it. The setter wraps the given action so
        /// LastReceiveMsg is stamped first, and assigning null still leaves a non-null wrapper that
        /// only updates the timestamp.
        /// </summary>
        protected Action OnConnectSeverSuccess
        {
            private get
            {
                return onConnectSeverSuccess;
            }
            set
            {
                onConnectSeverSuccess = () =>
                {
                    LastReceiveMsg = DateTime.Now;
                    value?.Invoke();
                };
            }
        }

        private static CommonExecuteResult FailRes { get; set; } = new CommonExecuteResult();

        /// <summary>
        /// Hooks ConnectedAsync instead of subscribing at once, so the QoS 1 subscription to
        /// ResponseTopic is repeated after every connect or reconnect; with an empty ResponseTopic
        /// nothing is registered.
        /// </summary>
        protected virtual void SubscribeTopic(IMqttClient mqttClient)
        {
            if (!String.IsNullOrEmpty(ResponseTopic))
            {
                mqttClient.ConnectedAsync += async (arg) =>
                {
                    await mqttClient.SubscribeAsync(ResponseTopic, MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce);
                };
            }
        }


        Action<MqttApplicationMessageReceivedEventArgs> onMessageReceive;
        /// <summary>
        /// Wraps the handler the same way as OnConnectSeverSuccess, so every received message
        /// refreshes LastReceiveMsg before the subclass handler sees it.
        /// </summary>
        protected Action<MqttApplicationMessageReceivedEventArgs> OnMessageReceive
        {
            private get
            {
                return onMessageReceive;
            }
            set
            {
                onMessageReceive = new Action<MqttApplicationMessageReceivedEventArgs>(args =>
                  {
                      LastReceiveMsg = DateTime.Now;
                      value?.Invoke(args);
                  });
            }
        }
        /// <summary>
        /// Runs the handler on the thread pool and returns that task, so the receive event finishes
        /// when the handler does; before any handler is assigned it returns a completed task.
        /// </summary>
        private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs handle)
        {
            if (OnMessageReceive != null)
            {
                return Task.Run(() => OnMessageReceive?.Invoke(handle));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// 最后一次接收数据的时间
        /// </summary>
        protected DateTime LastReceiveMsg { get; set; } = DateTime.Now;

        /// <summary>
        /// Checked by MqttClient_DisconnectedAsync so that disconnects arriving after Close are not
        /// passed to OnDisconnected.
        /// </summary>
        protected bool isClose { get; private set; } = false;
        private bool haveInitial = false;

        private object clientLocker = new object();
        public virtual void Close()
        {
            // The flag is set before disposal, so a disconnect raised while the client is being
            // torn down already sees the client as closed.
            isClose = true;
            lock (clientLocker)
            {
                disposeClient();
            }

        }
        /// <summary>
        /// Caller must hold clientLocker. The field is cleared before Dispose so later lock holders
        /// see null, and any exception from Dispose is swallowed.
        /// </summary>
        private void disposeClient()
        {
            if (mqttClient != null)
            {
                IMqttClient temp = mqttClient;
                mqttClient = null;
                try
                {
                    temp.Dispose();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Reads the client under the lock but awaits ConnectAsync outside it, because await cannot
        /// appear inside a lock. A null client gives a failure result without any connect attempt;
        /// a non-Success code is returned as text, and exceptions become failure results.
        /// </summary>
        public async Task<CommonExecuteResult> TryConnectAsync()
        {
            IMqttClient client;
            lock (clientLocker)
            {
                client = mqttClient;

                if (client == null)
                {
                    return FailRes.SetInnerExecption("请先初始化");
                }
            }
            try
            {
                MqttClientConnectResult result = await client.ConnectAsync(mqttClientOptions);
                if (result.ResultCode == MqttClientConnectResultCode.Success)
                {
                    // Runs only on Success, and the setter's wrapper stamps LastReceiveMsg at the
                    // same time.
                    OnConnectSeverSuccess?.Invoke();
                    return CommonExecuteResult.Success;
                }
                return FailRes.SetInnerExecption(result.ResultCode.ToString());
            }
            catch (Exception ex)
            {
                return FailRes.SetInnerExecption(ex);
            }
        }
        /// <summary>
        /// Asks the current client to disconnect without awaiting it and ignores errors, then
        /// returns the task from Initial(); the lock covers only the read of mqttClient and the
        /// disconnect request.
        /// </summary>
        protected Task<CommonExecuteResult> ReConnect()
        {
            lock (clientLocker)
            {
                if (mqttClient != null)
                {
                    try
                    {
                        mqttClient.DisconnectAsync();
                    }
                    catch
                    {
                    }
                }
            }

            return Initial();
        }

        protected Action<MqttClientDisconnectedEventArgs> OnDisconnected { get; set; }

        /// <summary>
        /// Ignores events where the client was never connected, such as a failed connect attempt,
        /// and anything after Close; otherwise OnDisconnected runs on the thread pool.
        /// </summary>
        private async Task MqttClient_DisconnectedAsync(MqttClientDisconnectedEventArgs arg)
        {
            if (!arg.ClientWasConnected)
            {
                return;
            }
            if (!isClose)
            {
                await Task.Run(() =>
                {
                    OnDisconnected?.Invoke(arg);
                });
            }
        }

        /// <summary>
        /// Publishes with the current client. Any exception is caught and returned as a failure,
        /// including the one raised by a null client after Close, and a publish not reported as
        /// successful returns its reason string.
        /// </summary>
        protected async Task<CommonExecuteResult> SendData(MqttApplicationMessage message)
        {
            try
            {
                MqttClientPublishResult res = await mqttClient.PublishAsync(message);
                if (res.IsSuccess)
                {
                    return CommonExecuteResult.Success;
                }
                return FailRes.SetInnerExecption(res.ReasonString);
            }
            catch (Exception ex)
            {

                return FailRes.SetInnerExecption(ex);
            }




        }
        public async Task<CommonExecuteResult> SendData(string topic, byte[] fileContent)
        {
            MqttApplicationMessage message = new MqttApplicationMessage()
            {
                Topic = topic,
                Payload = fileContent,
                QualityOfServiceLevel = MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce,
            };
            // The response topic is set to the publish topic itself, and an empty user-property
            // list is attached.
            message.ResponseTopic = topic;
            message.UserProperties = new List<MQTTnet.Packets.MqttUserProperty>();

            return await SendData(message);
        }

    }
}

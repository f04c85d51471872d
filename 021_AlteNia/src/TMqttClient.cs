/*
 * Decodes every received MQTT payload as UTF-8 text and passes it to OnTopicReceive, which may be
 * left unset.
 */
using MQTTnet;
using System;
using System.Text;
using AlveTix.GalrerenComunication;
using MQTTnet.Client;

namespace AlteNia
{
    /// <summary>
    /// 使用已经实现的mqtt客户端
    /// </summary>
    public class TMqttClient
        : BaseMQTTClient
    {
        public Action<string> OnTopicReceive { get; set; }
        public TMqttClient()
        {
            OnMessageReceive = (handle) =>
            {
                var res = Encoding.UTF8.GetString(handle.ApplicationMessage.Payload);
                OnTopicReceive?.Invoke(res);
            };
        }
    }
}

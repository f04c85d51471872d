// Stand-in for MQTTnet 4.x (see MQTTnet.csproj): message, protocol and packet types the code uses.
using System.Collections.Generic;
using MQTTnet.Client;
using MQTTnet.Packets;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace MQTTnet
{
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }

        public byte[] Payload { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

        public bool Retain { get; set; }

        /// <summary>MQTT 5 only; not sent with 3.1/3.1.1.</summary>
        public string ResponseTopic { get; set; }

        /// <summary>MQTT 5 only; not sent with 3.1/3.1.1.</summary>
        public List<MqttUserProperty> UserProperties { get; set; }
    }

    public class MqttFactory
    {
        public IMqttClient CreateMqttClient()
        {
            return new MqttClient();
        }

        public MqttServer CreateMqttServer(MqttServerOptions options)
        {
            return new MqttServer(options);
        }
    }
}

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }
}

namespace MQTTnet.Formatter
{
    public enum MqttProtocolVersion
    {
        Unknown = 0,
        V310 = 3,
        V311 = 4,
        V500 = 5
    }
}

namespace MQTTnet.Packets
{
    public class MqttUserProperty
    {
        public MqttUserProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    public class MqttTopicFilter
    {
        public string Topic { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

        /// <summary>Messages published by the subscribing client itself are not sent back to it.</summary>
        public bool NoLocal { get; set; }
    }

    public class MqttPublishPacket
    {
        public ushort PacketIdentifier { get; set; }

        public string Topic { get; set; }

        public byte[] Payload { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

        public bool Retain { get; set; }

        public string ResponseTopic { get; set; }

        public List<MqttUserProperty> UserProperties { get; set; }
    }
}

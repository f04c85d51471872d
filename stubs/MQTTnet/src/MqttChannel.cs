// Stand-in for MQTTnet 4.x (see MQTTnet.csproj): MQTT packet framing and encoding over a stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Internal
{
    /// <summary>
    /// Only the packet types this client handles have members here; PUBREC, PUBREL, PUBCOMP and
    /// AUTH from the MQTT standard have none. ReadPacketAsync still reads such packets, with an
    /// unnamed type value, and the receive loop in Client.cs then ignores them.
    /// </summary>
    internal enum PacketType : byte
    {
        Connect = 1, ConnAck = 2, Publish = 3, PubAck = 4, Subscribe = 8, SubAck = 9,
        Unsubscribe = 10, UnsubAck = 11, PingReq = 12, PingResp = 13, Disconnect = 14
    }

    internal sealed class MqttPacket
    {
        public PacketType Type;
        public byte Flags;
        public byte[] Body;
    }

    /// <summary>
    /// One MQTT connection: reads and writes whole packets. ProtocolLevel 3/4 is MQTT 3.1/3.1.1,
    /// 5 adds the property blocks of MQTT 5.
    /// </summary>
    internal sealed class MqttChannel : IDisposable
    {
        private readonly Stream stream;
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);

        public MqttChannel(Stream stream)
        {
            this.stream = stream;
        }

        public int ProtocolLevel { get; set; } = 4;

        public bool IsV5 => ProtocolLevel >= 5;

        public async Task<MqttPacket> ReadPacketAsync(CancellationToken token)
        {
            byte[] one = new byte[1];
            await ReadExactAsync(one, 1, token).ConfigureAwait(false);
            var packet = new MqttPacket { Type = (PacketType)(one[0] >> 4), Flags = (byte)(one[0] & 0x0F) };
            int length = 0, multiplier = 1;
            while (true)
            {
                await ReadExactAsync(one, 1, token).ConfigureAwait(false);
                length += (one[0] & 0x7F) * multiplier;
                if ((one[0] & 0x80) == 0) break;
                multiplier *= 128;
                if (multiplier > 128 * 128 * 128) throw new InvalidDataException("MQTT: bad remaining length");
            }
            packet.Body = new byte[length];
            await ReadExactAsync(packet.Body, length, token).ConfigureAwait(false);
            return packet;
        }

        private async Task ReadExactAsync(byte[] buffer, int count, CancellationToken token)
        {
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read, token).ConfigureAwait(false);
                if (n == 0) throw new EndOfStreamException("MQTT: connection closed");
                read += n;
            }
        }

        public async Task WriteAsync(PacketType type, byte flags, byte[] body)
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)(((byte)type << 4) | flags));
            WriteVarInt(ms, body.Length);
            ms.Write(body, 0, body.Length);
            byte[] data = ms.ToArray();
            await writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
                await stream.FlushAsync().ConfigureAwait(false);
            }
            finally
            {
                writeLock.Release();
            }
        }

        public void Dispose()
        {
            try { stream.Dispose(); } catch { }
        }

        #region encoding

        public static void WriteVarInt(Stream s, int value)
        {
            do
            {
                byte b = (byte)(value % 128);
                value /= 128;
                if (value > 0) b |= 0x80;
                s.WriteByte(b);
            } while (value > 0);
        }

        public static int ReadVarInt(byte[] b, ref int pos)
        {
            int value = 0, multiplier = 1;
            while (true)
            {
                byte d = b[pos++];
                value += (d & 0x7F) * multiplier;
                if ((d & 0x80) == 0) return value;
                multiplier *= 128;
            }
        }

        public static void WriteUInt16(Stream s, int value)
        {
            s.WriteByte((byte)(value >> 8));
            s.WriteByte((byte)value);
        }

        public static ushort ReadUInt16(byte[] b, ref int pos)
        {
            ushort v = (ushort)((b[pos] << 8) | b[pos + 1]);
            pos += 2;
            return v;
        }

        public static void WriteString(Stream s, string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? string.Empty);
            WriteUInt16(s, data.Length);
            s.Write(data, 0, data.Length);
        }

        public static string ReadString(byte[] b, ref int pos)
        {
            int len = ReadUInt16(b, ref pos);
            string s = Encoding.UTF8.GetString(b, pos, len);
            pos += len;
            return s;
        }

        /// <summary>MQTT 5 property block holding the given properties (only those these packets use).</summary>
        public static void WriteProperties(Stream s, string responseTopic = null, List<MqttUserProperty> userProperties = null)
        {
            var ps = new MemoryStream();
            if (responseTopic != null)
            {
                ps.WriteByte(0x08);
                WriteString(ps, responseTopic);
            }
            if (userProperties != null)
            {
                foreach (var p in userProperties)
                {
                    ps.WriteByte(0x26);
                    WriteString(ps, p.Name);
                    WriteString(ps, p.Value);
                }
            }
            WriteVarInt(s, (int)ps.Length);
            ps.WriteTo(s);
        }

        /// <summary>Reads an MQTT 5 property block; keeps response topic, user properties and reason string.</summary>
        public static void ReadProperties(byte[] b, ref int pos, out string responseTopic, out List<MqttUserProperty> userProperties, out string reasonString)
        {
            responseTopic = null;
            userProperties = null;
            reasonString = null;
            int len = ReadVarInt(b, ref pos);
            int end = pos + len;
            while (pos < end)
            {
                byte id = b[pos++];
                switch (id)
                {
                    case 0x08: responseTopic = ReadString(b, ref pos); break;
                    case 0x1F: reasonString = ReadString(b, ref pos); break;
                    case 0x26:
                        if (userProperties == null) userProperties = new List<MqttUserProperty>();
                        userProperties.Add(new MqttUserProperty(ReadString(b, ref pos), ReadString(b, ref pos)));
                        break;
                    case 0x01: case 0x17: case 0x19: case 0x24: case 0x25: case 0x28: case 0x29: case 0x2A: pos += 1; break;
                    case 0x13: case 0x21: case 0x22: case 0x23: pos += 2; break;
                    case 0x02: case 0x11: case 0x18: case 0x27: pos += 4; break;
                    case 0x0B: ReadVarInt(b, ref pos); break;
                    case 0x03: case 0x12: case 0x15: case 0x1A: case 0x1C: case 0x09: case 0x16: ReadString(b, ref pos); break;
                    // An unknown property identifier makes the rest of the block be skipped, where
                    // the MQTT 5 standard treats the packet as malformed.
                    default: pos = end; break;
                }
            }
            pos = end;
        }

        public byte[] EncodePublish(MqttPublishPacket p)
        {
            var ms = new MemoryStream();
            WriteString(ms, p.Topic);
            if (p.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtMostOnce)
            {
                WriteUInt16(ms, p.PacketIdentifier);
            }
            if (IsV5)
            {
                WriteProperties(ms, p.ResponseTopic, p.UserProperties);
            }
            byte[] payload = p.Payload ?? new byte[0];
            ms.Write(payload, 0, payload.Length);
            return ms.ToArray();
        }

        public static byte PublishFlags(MqttPublishPacket p)
        {
            return (byte)(((int)p.QualityOfServiceLevel << 1) | (p.Retain ? 1 : 0));
        }

        public MqttPublishPacket DecodePublish(MqttPacket packet)
        {
            var b = packet.Body;
            int pos = 0;
            var p = new MqttPublishPacket
            {
                QualityOfServiceLevel = (MqttQualityOfServiceLevel)((packet.Flags >> 1) & 0x03),
                Retain = (packet.Flags & 1) == 1
            };
            p.Topic = ReadString(b, ref pos);
            if (p.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtMostOnce)
            {
                p.PacketIdentifier = ReadUInt16(b, ref pos);
            }
            if (IsV5)
            {
                ReadProperties(b, ref pos, out var responseTopic, out var userProperties, out _);
                p.ResponseTopic = responseTopic;
                p.UserProperties = userProperties;
            }
            p.Payload = new byte[b.Length - pos];
            Array.Copy(b, pos, p.Payload, 0, p.Payload.Length);
            return p;
        }

        public Task WritePubAckAsync(ushort packetId)
        {
            var ms = new MemoryStream();
            WriteUInt16(ms, packetId);
            return WriteAsync(PacketType.PubAck, 0, ms.ToArray());
        }

        #endregion

        /// <summary>MQTT topic filter match with the + and # wildcards.</summary>
        public static bool TopicMatches(string filter, string topic)
        {
            // A leading + or # here also matches topics that begin with $, which the MQTT standard
            // excludes from wildcard matches at the first level.
            string[] f = filter.Split('/');
            string[] t = topic.Split('/');
            for (int i = 0; i < f.Length; i++)
            {
                if (f[i] == "#") return true;
                if (i >= t.Length) return false;
                if (f[i] != "+" && f[i] != t[i]) return false;
            }
            return f.Length == t.Length;
        }
    }
}

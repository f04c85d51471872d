// Stand-in for MQTTnet 4.x (see MQTTnet.csproj): the MQTT client over TCP (optionally TLS).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Formatter;
using MQTTnet.Internal;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Client
{
    /// <summary>
    /// These numbers are the MQTT 3.1.1 CONNACK return codes plus 128. MQTTnet 4.x numbers this
    /// enum by the MQTT 5 reason codes instead (NotAuthorized is 135 there), so casting between
    /// numbers and members gives other results than with the library.
    /// </summary>
    public enum MqttClientConnectResultCode
    {
        Success = 0,
        UnacceptableProtocolVersion = 1,
        ClientIdentifierNotValid = 2,
        ServerUnavailable = 3,
        BadUserNameOrPassword = 4,
        NotAuthorized = 5,
        UnspecifiedError = 128
    }

    public class MqttClientConnectResult
    {
        public MqttClientConnectResultCode ResultCode { get; internal set; }
    }

    public class MqttClientPublishResult
    {
        public bool IsSuccess { get; internal set; }

        public string ReasonString { get; internal set; }
    }

    public class MqttClientSubscribeResult
    {
        public List<MqttQualityOfServiceLevel> GrantedQualityOfServiceLevels { get; } = new List<MqttQualityOfServiceLevel>();
    }

    public class MqttClientSubscribeOptions
    {
        public List<MqttTopicFilter> TopicFilters { get; set; } = new List<MqttTopicFilter>();
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
        public MqttClientConnectResult ConnectResult { get; internal set; }
    }

    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public bool ClientWasConnected { get; internal set; }

        public string ReasonString { get; internal set; }

        public Exception Exception { get; internal set; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }

        public MqttApplicationMessage ApplicationMessage { get; internal set; }
    }

    public class MqttClientTlsOptions
    {
        public bool UseTls { get; set; }

        /// <summary>Certificates the server's certificate may chain to, besides the system store.</summary>
        public List<X509Certificate> TrustedCertificates { get; set; } = new List<X509Certificate>();
    }

    public class MqttClientOptions
    {
        public string Server { get; set; }

        public int Port { get; set; } = 1883;

        public string ClientId { get; set; } = Guid.NewGuid().ToString("N");

        public string UserName { get; set; }

        public string Password { get; set; }

        public MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;

        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(10);

        public bool CleanSession { get; set; } = true;

        public MqttClientTlsOptions TlsOptions { get; set; } = new MqttClientTlsOptions();
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int? port = null)
        {
            options.Server = server;
            if (port.HasValue) options.Port = port.Value;
            return this;
        }

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            options.ClientId = clientId;
            return this;
        }

        public MqttClientOptionsBuilder WithCredentials(string userName, string password)
        {
            options.UserName = userName;
            options.Password = password;
            return this;
        }

        public MqttClientOptionsBuilder WithProtocolVersion(MqttProtocolVersion version)
        {
            options.ProtocolVersion = version;
            return this;
        }

        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan period)
        {
            options.KeepAlivePeriod = period;
            return this;
        }

        public MqttClientOptionsBuilder WithTimeout(TimeSpan timeout)
        {
            options.Timeout = timeout;
            return this;
        }

        public MqttClientOptionsBuilder WithCleanSession(bool value = true)
        {
            options.CleanSession = value;
            return this;
        }

        public MqttClientOptionsBuilder WithTls(Action<MqttClientTlsOptions> configure)
        {
            options.TlsOptions.UseTls = true;
            configure?.Invoke(options.TlsOptions);
            return this;
        }

        public MqttClientOptions Build()
        {
            if (string.IsNullOrEmpty(options.Server)) throw new ArgumentException("MQTT: no server set");
            return options;
        }
    }

    public interface IMqttClient : IDisposable
    {
        event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;

        event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;

        event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        bool IsConnected { get; }

        Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken = default);

        Task DisconnectAsync();

        Task<MqttClientPublishResult> PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default);

        Task<MqttClientSubscribeResult> SubscribeAsync(MqttClientSubscribeOptions options, CancellationToken cancellationToken = default);
    }

    public static class MqttClientExtensions
    {
        public static Task<MqttClientSubscribeResult> SubscribeAsync(this IMqttClient client, string topic,
            MqttQualityOfServiceLevel qualityOfServiceLevel = MqttQualityOfServiceLevel.AtMostOnce)
        {
            var options = new MqttClientSubscribeOptions();
            options.TopicFilters.Add(new MqttTopicFilter { Topic = topic, QualityOfServiceLevel = qualityOfServiceLevel });
            return client.SubscribeAsync(options);
        }
    }

    internal sealed class MqttClient : IMqttClient
    {
        private TcpClient tcp;
        private MqttChannel channel;
        private MqttClientOptions options;
        private CancellationTokenSource loopCts;
        private int nextPacketId;
        private readonly ConcurrentDictionary<ushort, TaskCompletionSource<MqttPacket>> pending = new ConcurrentDictionary<ushort, TaskCompletionSource<MqttPacket>>();
        private TaskCompletionSource<MqttPacket> connAck;
        private volatile bool connected;
        private Timer keepAliveTimer;

        public event Func<MqttClientConnectedEventArgs, Task> ConnectedAsync;
        public event Func<MqttClientDisconnectedEventArgs, Task> DisconnectedAsync;
        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public bool IsConnected => connected;

        public async Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options, CancellationToken cancellationToken = default)
        {
            if (connected) throw new InvalidOperationException("MQTT: already connected");
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            int level = (int)options.ProtocolVersion;
            if (level < 3 || level > 5) throw new NotSupportedException("MQTT: unknown protocol version " + options.ProtocolVersion);

            CleanUp();
            tcp = new TcpClient();
            var connectTask = tcp.ConnectAsync(options.Server, options.Port);
            if (await Task.WhenAny(connectTask, Task.Delay(options.Timeout, cancellationToken)).ConfigureAwait(false) != connectTask)
            {
                CleanUp();
                throw new TimeoutException("MQTT: connecting timed out");
            }
            await connectTask.ConfigureAwait(false);
            Stream stream = tcp.GetStream();
            if (options.TlsOptions.UseTls)
            {
                var ssl = new SslStream(stream, false, ValidateServerCertificate);
                await ssl.AuthenticateAsClientAsync(options.Server).ConfigureAwait(false);
                stream = ssl;
            }
            channel = new MqttChannel(stream) { ProtocolLevel = level };
            loopCts = new CancellationTokenSource();
            connAck = new TaskCompletionSource<MqttPacket>(TaskCreationOptions.RunContinuationsAsynchronously);
            var loopChannel = channel;
            _ = Task.Run(() => ReceiveLoop(loopChannel, loopCts.Token));

            await channel.WriteAsync(PacketType.Connect, 0, EncodeConnect()).ConfigureAwait(false);
            var ackTask = connAck.Task;
            if (await Task.WhenAny(ackTask, Task.Delay(options.Timeout, cancellationToken)).ConfigureAwait(false) != ackTask)
            {
                CleanUp();
                throw new TimeoutException("MQTT: no CONNACK");
            }
            MqttPacket ack = await ackTask.ConfigureAwait(false);
            byte code = ack.Body[1];
            var result = new MqttClientConnectResult { ResultCode = MapConnectCode(code, level) };
            // A refused CONNACK comes back as a result carrying its code, while MQTTnet 4.x throws
            // MqttConnectingFailedException for any code other than Success.
            if (result.ResultCode != MqttClientConnectResultCode.Success)
            {
                CleanUp();
                return result;
            }
            connected = true;
            StartKeepAlive();
            var handler = ConnectedAsync;
            if (handler != null)
            {
                await handler(new MqttClientConnectedEventArgs { ConnectResult = result }).ConfigureAwait(false);
            }
            return result;
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None) return true;
            if (chain == null) return false;
            foreach (var element in chain.ChainElements)
            {
                foreach (var trusted in options.TlsOptions.TrustedCertificates)
                {
                    if (element.Certificate.GetCertHashString() == trusted.GetCertHashString()) return true;
                }
            }
            return false;
        }

        private static MqttClientConnectResultCode MapConnectCode(byte code, int level)
        {
            if (code == 0) return MqttClientConnectResultCode.Success;
            if (level < 5 && code <= 5) return (MqttClientConnectResultCode)code;
            switch (code)
            {
                case 0x84: return MqttClientConnectResultCode.UnacceptableProtocolVersion;
                case 0x85: return MqttClientConnectResultCode.ClientIdentifierNotValid;
                case 0x86: return MqttClientConnectResultCode.BadUserNameOrPassword;
                case 0x87: return MqttClientConnectResultCode.NotAuthorized;
                case 0x88: return MqttClientConnectResultCode.ServerUnavailable;
                default: return MqttClientConnectResultCode.UnspecifiedError;
            }
        }

        private ushort KeepAliveSeconds
        {
            get
            {
                double s = options.KeepAlivePeriod.TotalSeconds;
                // Longer than the protocol can carry means no keep-alive.
                return s > ushort.MaxValue || s < 0 ? (ushort)0 : (ushort)s;
            }
        }

        private byte[] EncodeConnect()
        {
            var ms = new MemoryStream();
            int level = channel.ProtocolLevel;
            MqttChannel.WriteString(ms, level == 3 ? "MQIsdp" : "MQTT");
            ms.WriteByte((byte)level);
            byte flags = 0;
            if (options.CleanSession) flags |= 0x02;
            if (options.UserName != null) flags |= 0x80;
            if (options.Password != null) flags |= 0x40;
            ms.WriteByte(flags);
            MqttChannel.WriteUInt16(ms, KeepAliveSeconds);
            if (channel.IsV5) MqttChannel.WriteProperties(ms);
            MqttChannel.WriteString(ms, options.ClientId);
            if (options.UserName != null) MqttChannel.WriteString(ms, options.UserName);
            if (options.Password != null) MqttChannel.WriteString(ms, options.Password);
            return ms.ToArray();
        }

        private void StartKeepAlive()
        {
            int seconds = KeepAliveSeconds;
            if (seconds == 0) return;
            int period = Math.Max(1, seconds / 2) * 1000;
            keepAliveTimer = new Timer(async _ =>
            {
                try { await channel.WriteAsync(PacketType.PingReq, 0, new byte[0]).ConfigureAwait(false); }
                catch { }
            }, null, period, period);
        }

        private async Task ReceiveLoop(MqttChannel ch, CancellationToken token)
        {
            Exception error = null;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    MqttPacket packet = await ch.ReadPacketAsync(token).ConfigureAwait(false);
                    switch (packet.Type)
                    {
                        case PacketType.ConnAck:
                            connAck?.TrySetResult(packet);
                            break;
                        case PacketType.Publish:
                            var p = ch.DecodePublish(packet);
                            if (p.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtMostOnce)
                            {
                                await ch.WritePubAckAsync(p.PacketIdentifier).ConfigureAwait(false);
                            }
                            // An exception thrown by the handler reaches the catch below, ends the
                            // loop and drops the connection. MQTTnet catches handler exceptions
                            // and keeps receiving.
                            var handler = ApplicationMessageReceivedAsync;
                            if (handler != null)
                            {
                                await handler(new MqttApplicationMessageReceivedEventArgs
                                {
                                    ClientId = options.ClientId,
                                    ApplicationMessage = new MqttApplicationMessage
                                    {
                                        Topic = p.Topic,
                                        Payload = p.Payload,
                                        QualityOfServiceLevel = p.QualityOfServiceLevel,
                                        Retain = p.Retain,
                                        ResponseTopic = p.ResponseTopic,
                                        UserProperties = p.UserProperties
                                    }
                                }).ConfigureAwait(false);
                            }
                            break;
                        case PacketType.PubAck:
                        case PacketType.SubAck:
                        case PacketType.UnsubAck:
                            int pos = 0;
                            ushort id = MqttChannel.ReadUInt16(packet.Body, ref pos);
                            if (pending.TryRemove(id, out var tcs)) tcs.TrySetResult(packet);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            bool wasConnected = connected;
            connected = false;
            connAck?.TrySetException(error ?? new EndOfStreamException());
            foreach (var key in pending.Keys)
            {
                if (pending.TryRemove(key, out var tcs)) tcs.TrySetException(error ?? new EndOfStreamException());
            }
            // When DisconnectAsync or a failed connect cancels the loop, DisconnectedAsync is not
            // raised here. MQTTnet raises it for a client-side disconnect too.
            if (token.IsCancellationRequested) return;
            var disconnected = DisconnectedAsync;
            if (disconnected != null)
            {
                try
                {
                    await disconnected(new MqttClientDisconnectedEventArgs
                    {
                        ClientWasConnected = wasConnected,
                        ReasonString = error?.Message,
                        Exception = error
                    }).ConfigureAwait(false);
                }
                catch { }
            }
        }

        private ushort NewPacketId()
        {
            int id = Interlocked.Increment(ref nextPacketId) % 65535;
            return (ushort)(id == 0 ? 1 : id);
        }

        private async Task<MqttPacket> SendAndWait(PacketType type, byte flags, ushort id, byte[] body, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<MqttPacket>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = tcs;
            await channel.WriteAsync(type, flags, body).ConfigureAwait(false);
            if (await Task.WhenAny(tcs.Task, Task.Delay(options.Timeout, token)).ConfigureAwait(false) != tcs.Task)
            {
                pending.TryRemove(id, out _);
                throw new TimeoutException("MQTT: no answer to " + type);
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<MqttClientPublishResult> PublishAsync(MqttApplicationMessage applicationMessage, CancellationToken cancellationToken = default)
        {
            if (!connected) throw new InvalidOperationException("MQTT: not connected");
            // ExactlyOnce is sent as AtLeastOnce, so the broker sees QoS 1. MQTTnet 4.x publishes
            // QoS 2 with the full PUBREC/PUBREL/PUBCOMP exchange.
            var p = new MqttPublishPacket
            {
                Topic = applicationMessage.Topic,
                Payload = applicationMessage.Payload,
                QualityOfServiceLevel = applicationMessage.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtLeastOnce
                    ? MqttQualityOfServiceLevel.AtLeastOnce : applicationMessage.QualityOfServiceLevel,
                Retain = applicationMessage.Retain,
                ResponseTopic = applicationMessage.ResponseTopic,
                UserProperties = applicationMessage.UserProperties
            };
            if (p.QualityOfServiceLevel == MqttQualityOfServiceLevel.AtMostOnce)
            {
                await channel.WriteAsync(PacketType.Publish, MqttChannel.PublishFlags(p), channel.EncodePublish(p)).ConfigureAwait(false);
                return new MqttClientPublishResult { IsSuccess = true };
            }
            p.PacketIdentifier = NewPacketId();
            MqttPacket ack = await SendAndWait(PacketType.Publish, MqttChannel.PublishFlags(p), p.PacketIdentifier, channel.EncodePublish(p), cancellationToken).ConfigureAwait(false);
            byte reason = ack.Body.Length > 2 ? ack.Body[2] : (byte)0;
            string reasonString = null;
            if (channel.IsV5 && ack.Body.Length > 3)
            {
                int pos = 3;
                MqttChannel.ReadProperties(ack.Body, ref pos, out _, out _, out reasonString);
            }
            return new MqttClientPublishResult { IsSuccess = reason < 0x80, ReasonString = reasonString ?? (reason < 0x80 ? null : "reason code " + reason) };
        }

        public async Task<MqttClientSubscribeResult> SubscribeAsync(MqttClientSubscribeOptions options, CancellationToken cancellationToken = default)
        {
            if (!connected) throw new InvalidOperationException("MQTT: not connected");
            ushort id = NewPacketId();
            var ms = new MemoryStream();
            MqttChannel.WriteUInt16(ms, id);
            if (channel.IsV5) MqttChannel.WriteProperties(ms);
            foreach (var f in options.TopicFilters)
            {
                MqttChannel.WriteString(ms, f.Topic);
                byte opt = (byte)f.QualityOfServiceLevel;
                if (channel.IsV5 && f.NoLocal) opt |= 0x04;
                ms.WriteByte(opt);
            }
            MqttPacket ack = await SendAndWait(PacketType.Subscribe, 0x02, id, ms.ToArray(), cancellationToken).ConfigureAwait(false);
            int pos = 2;
            if (channel.IsV5) MqttChannel.ReadProperties(ack.Body, ref pos, out _, out _, out _);
            var result = new MqttClientSubscribeResult();
            for (; pos < ack.Body.Length; pos++)
            {
                result.GrantedQualityOfServiceLevels.Add((MqttQualityOfServiceLevel)ack.Body[pos]);
            }
            return result;
        }

        public async Task DisconnectAsync()
        {
            if (connected)
            {
                connected = false;
                try
                {
                    var body = channel.IsV5 ? new byte[] { 0, 0 } : new byte[0];
                    await channel.WriteAsync(PacketType.Disconnect, 0, body).ConfigureAwait(false);
                }
                catch { }
            }
            CleanUp();
        }

        private void CleanUp()
        {
            keepAliveTimer?.Dispose();
            keepAliveTimer = null;
            loopCts?.Cancel();
            channel?.Dispose();
            channel = null;
            try { tcp?.Close(); } catch { }
            tcp = null;
            connected = false;
        }

        public void Dispose()
        {
            if (connected)
            {
                DisconnectAsync().Wait(1000);
            }
            CleanUp();
        }
    }
}

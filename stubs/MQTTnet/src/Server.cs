// Stand-in for MQTTnet 4.x (see MQTTnet.csproj): a small MQTT broker over TCP (no TLS endpoint,
// no retained messages, no persistent sessions), with the options and events the code uses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Internal;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Server
{
    /// <summary>
    /// Imitates the MQTTnet broker over plain TCP. MqttServerOptionsBuilder fills one
    /// MqttServerOptions. MqttServer.StartAsync opens a single TcpListener whose accept loop starts
    /// HandleClient for each connection on a background task. HandleClient reads the CONNECT
    /// through MqttChannel and keeps one Session per client id in the shared sessions map; a second
    /// connect with the same id closes the first. It then loops over incoming packets: SUBSCRIBE
    /// passes through InterceptingSubscriptionAsync and then ClientSubscribedTopicAsync, PUBLISH is
    /// fanned out by Dispatch to every session with a matching filter, and a PUBACK for a tracked
    /// id raises ClientAcknowledgedPublishPacketAsync.
    /// </summary>
    public class MqttServerOptions
    {
        public int ConnectionBacklog { get; set; } = 10;

        /// <summary>
        /// Stored but never applied to any read or write in this stub, so a client that connects
        /// and then sends nothing keeps its handler waiting; MQTTnet uses this timeout for its
        /// communication with clients.
        /// </summary>
        public TimeSpan DefaultCommunicationTimeout { get; set; } = TimeSpan.FromSeconds(100);

        public bool DefaultEndpointEnabled { get; set; }

        public IPAddress DefaultEndpointBoundIPAddress { get; set; } = IPAddress.Any;

        public int DefaultEndpointPort { get; set; } = 1883;

        /// <summary>Kept for the TLS endpoint, which this stand-in does not open.</summary>
        public RemoteCertificateValidationCallback ClientCertificateValidationCallback { get; set; }

        public bool ClientCertificateRequired { get; set; }

        public bool CheckCertificateRevocation { get; set; }

        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; set; }
    }

    public class MqttServerOptionsBuilder
    {
        private readonly MqttServerOptions options = new MqttServerOptions();

        public MqttServerOptionsBuilder WithConnectionBacklog(int value)
        {
            options.ConnectionBacklog = value;
            return this;
        }

        public MqttServerOptionsBuilder WithDefaultCommunicationTimeout(TimeSpan value)
        {
            options.DefaultCommunicationTimeout = value;
            return this;
        }

        public MqttServerOptionsBuilder WithDefaultEndpoint()
        {
            options.DefaultEndpointEnabled = true;
            return this;
        }

        public MqttServerOptionsBuilder WithDefaultEndpointBoundIPAddress(IPAddress value)
        {
            options.DefaultEndpointBoundIPAddress = value;
            return this;
        }

        public MqttServerOptionsBuilder WithDefaultEndpointPort(int value)
        {
            options.DefaultEndpointPort = value;
            return this;
        }

        public MqttServerOptionsBuilder WithClientCertificate(RemoteCertificateValidationCallback validationCallback = null, bool checkCertificateRevocation = false)
        {
            options.ClientCertificateRequired = true;
            options.ClientCertificateValidationCallback = validationCallback;
            options.CheckCertificateRevocation = checkCertificateRevocation;
            return this;
        }

        public MqttServerOptionsBuilder WithRemoteCertificateValidationCallback(RemoteCertificateValidationCallback value)
        {
            options.RemoteCertificateValidationCallback = value;
            return this;
        }

        public MqttServerOptions Build()
        {
            return options;
        }
    }

    public class ClientConnectedEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }

        public string Endpoint { get; internal set; }

        public string UserName { get; internal set; }
    }

    public class ClientSubscribedTopicEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }

        public MqttTopicFilter TopicFilter { get; internal set; }
    }

    public class InterceptingSubscriptionEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }

        public MqttTopicFilter TopicFilter { get; set; }

        /// <summary>Set false to refuse the subscription.</summary>
        public bool ProcessSubscription { get; set; } = true;
    }

    public class ClientAcknowledgedPublishPacketEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }

        public MqttPublishPacket PublishPacket { get; internal set; }
    }

    public class MqttServer : IDisposable
    {
        private readonly MqttServerOptions options;
        private TcpListener listener;
        private CancellationTokenSource cts;
        private readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();

        public MqttServer(MqttServerOptions options)
        {
            this.options = options;
        }

        public event Func<ClientConnectedEventArgs, Task> ClientConnectedAsync;
        public event Func<ClientSubscribedTopicEventArgs, Task> ClientSubscribedTopicAsync;
        public event Func<InterceptingSubscriptionEventArgs, Task> InterceptingSubscriptionAsync;
        public event Func<ClientAcknowledgedPublishPacketEventArgs, Task> ClientAcknowledgedPublishPacketAsync;

        public bool IsStarted { get; private set; }

        /// <summary>The port the default endpoint listens on (useful when 0 was asked for).</summary>
        public int LocalPort => ((IPEndPoint)listener.LocalEndpoint).Port;

        public Task StartAsync()
        {
            if (IsStarted) throw new InvalidOperationException("MQTT server already started");
            if (!options.DefaultEndpointEnabled) throw new InvalidOperationException("MQTT server: no endpoint enabled");
            listener = new TcpListener(options.DefaultEndpointBoundIPAddress, options.DefaultEndpointPort);
            listener.Start(options.ConnectionBacklog);
            cts = new CancellationTokenSource();
            IsStarted = true;
            _ = Task.Run(() => AcceptLoop(cts.Token));
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            if (!IsStarted) return Task.CompletedTask;
            IsStarted = false;
            cts.Cancel();
            listener.Stop();
            foreach (var s in sessions.Values) s.Channel.Dispose();
            sessions.Clear();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            StopAsync().Wait();
        }

        /// <summary>Subscribes a connected client to a topic on the server side.</summary>
        public Task SubscribeAsync(string clientId, params MqttTopicFilter[] topicFilters)
        {
            if (sessions.TryGetValue(clientId, out var session))
            {
                lock (session.Subscriptions)
                {
                    foreach (var f in topicFilters)
                    {
                        session.Subscriptions.RemoveAll(t => t.Topic == f.Topic);
                        session.Subscriptions.Add(f);
                    }
                }
            }
            return Task.CompletedTask;
        }

        private async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch
                {
                    return;
                }
                _ = Task.Run(() => HandleClient(client, token));
            }
        }

        private sealed class Session
        {
            public string ClientId;
            public MqttChannel Channel;
            public readonly List<MqttTopicFilter> Subscriptions = new List<MqttTopicFilter>();
            public readonly ConcurrentDictionary<ushort, MqttPublishPacket> InFlight = new ConcurrentDictionary<ushort, MqttPublishPacket>();
            public int NextId;
        }

        private async Task HandleClient(TcpClient client, CancellationToken token)
        {
            var channel = new MqttChannel(client.GetStream());
            Session session = null;
            try
            {
                var first = await channel.ReadPacketAsync(token).ConfigureAwait(false);
                if (first.Type != PacketType.Connect) return;
                int pos = 0;
                string protocolName = MqttChannel.ReadString(first.Body, ref pos);
                byte level = first.Body[pos++];
                byte flags = first.Body[pos++];
                // The keep-alive interval is read past and never enforced here, so a silent client
                // stays connected until its socket fails; MQTTnet disconnects a client that stays
                // silent beyond its keep-alive period.
                MqttChannel.ReadUInt16(first.Body, ref pos); // keep alive
                if (level < 3 || level > 5 || (protocolName != "MQTT" && protocolName != "MQIsdp"))
                {
                    await channel.WriteAsync(PacketType.ConnAck, 0, new byte[] { 0, 1 }).ConfigureAwait(false);
                    return;
                }
                channel.ProtocolLevel = level;
                if (channel.IsV5) MqttChannel.ReadProperties(first.Body, ref pos, out _, out _, out _);
                string clientId = MqttChannel.ReadString(first.Body, ref pos);
                if (string.IsNullOrEmpty(clientId)) clientId = Guid.NewGuid().ToString("N");
                if ((flags & 0x04) != 0)
                {
                    // will topic/message are read over and not kept
                    if (channel.IsV5) MqttChannel.ReadProperties(first.Body, ref pos, out _, out _, out _);
                    MqttChannel.ReadString(first.Body, ref pos);
                    MqttChannel.ReadString(first.Body, ref pos);
                }
                string userName = (flags & 0x80) != 0 ? MqttChannel.ReadString(first.Body, ref pos) : null;

                session = new Session { ClientId = clientId, Channel = channel };
                if (sessions.TryRemove(clientId, out var old)) old.Channel.Dispose();
                sessions[clientId] = session;
                byte[] connAck = channel.IsV5 ? new byte[] { 0, 0, 0 } : new byte[] { 0, 0 };
                await channel.WriteAsync(PacketType.ConnAck, 0, connAck).ConfigureAwait(false);

                var connected = ClientConnectedAsync;
                if (connected != null)
                {
                    await connected(new ClientConnectedEventArgs { ClientId = clientId, Endpoint = client.Client.RemoteEndPoint?.ToString(), UserName = userName }).ConfigureAwait(false);
                }

                while (!token.IsCancellationRequested)
                {
                    var packet = await channel.ReadPacketAsync(token).ConfigureAwait(false);
                    switch (packet.Type)
                    {
                        case PacketType.Publish:
                            var p = channel.DecodePublish(packet);
                            if (p.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtMostOnce)
                            {
                                await channel.WritePubAckAsync(p.PacketIdentifier).ConfigureAwait(false);
                            }
                            await Dispatch(session, p).ConfigureAwait(false);
                            break;
                        case PacketType.PubAck:
                            int ackPos = 0;
                            ushort ackId = MqttChannel.ReadUInt16(packet.Body, ref ackPos);
                            if (session.InFlight.TryRemove(ackId, out var acked))
                            {
                                var ackHandler = ClientAcknowledgedPublishPacketAsync;
                                if (ackHandler != null)
                                {
                                    await ackHandler(new ClientAcknowledgedPublishPacketEventArgs { ClientId = clientId, PublishPacket = acked }).ConfigureAwait(false);
                                }
                            }
                            break;
                        case PacketType.Subscribe:
                            await HandleSubscribe(session, packet).ConfigureAwait(false);
                            break;
                        case PacketType.Unsubscribe:
                            int uPos = 0;
                            ushort uId = MqttChannel.ReadUInt16(packet.Body, ref uPos);
                            if (channel.IsV5) MqttChannel.ReadProperties(packet.Body, ref uPos, out _, out _, out _);
                            var ack = new MemoryStream();
                            MqttChannel.WriteUInt16(ack, uId);
                            if (channel.IsV5) MqttChannel.WriteProperties(ack);
                            while (uPos < packet.Body.Length)
                            {
                                string topic = MqttChannel.ReadString(packet.Body, ref uPos);
                                lock (session.Subscriptions) session.Subscriptions.RemoveAll(t => t.Topic == topic);
                                if (channel.IsV5) ack.WriteByte(0);
                            }
                            await channel.WriteAsync(PacketType.UnsubAck, 0, ack.ToArray()).ConfigureAwait(false);
                            break;
                        case PacketType.PingReq:
                            await channel.WriteAsync(PacketType.PingResp, 0, new byte[0]).ConfigureAwait(false);
                            break;
                        case PacketType.Disconnect:
                            return;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (session != null)
                {
                    ((ICollection<KeyValuePair<string, Session>>)sessions).Remove(new KeyValuePair<string, Session>(session.ClientId, session));
                }
                channel.Dispose();
                try { client.Close(); } catch { }
            }
        }

        private async Task HandleSubscribe(Session session, MqttPacket packet)
        {
            var channel = session.Channel;
            int pos = 0;
            ushort id = MqttChannel.ReadUInt16(packet.Body, ref pos);
            if (channel.IsV5) MqttChannel.ReadProperties(packet.Body, ref pos, out _, out _, out _);
            var ack = new MemoryStream();
            MqttChannel.WriteUInt16(ack, id);
            if (channel.IsV5) MqttChannel.WriteProperties(ack);
            while (pos < packet.Body.Length)
            {
                string topic = MqttChannel.ReadString(packet.Body, ref pos);
                byte opt = packet.Body[pos++];
                // QoS 2 requests are granted as QoS 1 in this stub (an option of 2 gives
                // Math.Min(2, 1) = 1), and no PUBREC, PUBREL or PUBCOMP is ever handled, whereas
                // MQTTnet supports exactly-once delivery.
                var filter = new MqttTopicFilter
                {
                    Topic = topic,
                    QualityOfServiceLevel = (MqttQualityOfServiceLevel)Math.Min(opt & 0x03, 1),
                    NoLocal = channel.IsV5 && (opt & 0x04) != 0
                };
                var intercept = new InterceptingSubscriptionEventArgs { ClientId = session.ClientId, TopicFilter = filter };
                var interceptHandler = InterceptingSubscriptionAsync;
                if (interceptHandler != null) await interceptHandler(intercept).ConfigureAwait(false);
                if (!intercept.ProcessSubscription)
                {
                    ack.WriteByte(0x80);
                    continue;
                }
                lock (session.Subscriptions)
                {
                    session.Subscriptions.RemoveAll(t => t.Topic == filter.Topic);
                    session.Subscriptions.Add(intercept.TopicFilter);
                }
                ack.WriteByte((byte)intercept.TopicFilter.QualityOfServiceLevel);
                var subscribed = ClientSubscribedTopicAsync;
                if (subscribed != null)
                {
                    await subscribed(new ClientSubscribedTopicEventArgs { ClientId = session.ClientId, TopicFilter = intercept.TopicFilter }).ConfigureAwait(false);
                }
            }
            await channel.WriteAsync(PacketType.SubAck, 0, ack.ToArray()).ConfigureAwait(false);
        }

        private async Task Dispatch(Session from, MqttPublishPacket p)
        {
            foreach (var target in sessions.Values.ToList())
            {
                MqttTopicFilter match;
                lock (target.Subscriptions)
                {
                    match = target.Subscriptions.FirstOrDefault(f => MqttChannel.TopicMatches(f.Topic, p.Topic) && !(f.NoLocal && target == from));
                }
                if (match == null) continue;
                var outPacket = new MqttPublishPacket
                {
                    Topic = p.Topic,
                    Payload = p.Payload,
                    QualityOfServiceLevel = (MqttQualityOfServiceLevel)Math.Min((int)p.QualityOfServiceLevel, (int)match.QualityOfServiceLevel),
                    ResponseTopic = p.ResponseTopic,
                    UserProperties = p.UserProperties
                };
                if (outPacket.QualityOfServiceLevel > MqttQualityOfServiceLevel.AtMostOnce)
                {
                    int id = Interlocked.Increment(ref target.NextId) % 65535;
                    outPacket.PacketIdentifier = (ushort)(id == 0 ? 1 : id);
                    target.InFlight[outPacket.PacketIdentifier] = outPacket;
                }
                try
                {
                    await target.Channel.WriteAsync(PacketType.Publish, MqttChannel.PublishFlags(outPacket), target.Channel.EncodePublish(outPacket)).ConfigureAwait(false);
                }
                catch
                {
                }
            }
        }
    }
}

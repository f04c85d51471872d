/*
 * Covers the server side with plain loopback sockets as peers, so the tests see exactly the bytes
 * on the wire. VELVIVIKServer accepts a peer, reports its bytes and writes a CRLF-terminated line
 * back. MyAsyncTcpSocketServer drops a client whose last data is older than the limit unless its
 * address is passed, and its listener can be restarted. MyTcpSocketSaeaServer passes each received
 * chunk on as its own frame. Lists filled from socket callbacks are only touched under lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TcpSocket.Server;
using Xunit;

namespace TcpSocket.Tests
{
    public class ServerTests
    {
        [Fact]
        public async Task VELVIVIKServer_accepts_a_client_receives_and_writes_back()
        {
            int port = Loopback.FreePort();
            var server = new VELVIVIKServer(Loopback.Ip, port, false);
            var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.ReadyForConnetInstrEvent = s => { ready.TrySetResult(true); return Task.CompletedTask; };
            server.NewBytesReceive = (r, bytes, count) => { received.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
            try
            {
                Assert.True(server.Start().IsSuccess);
                // The peer connects synchronously, but ready fires only once the server has
                // accepted it; waiting for that before sending makes sure the bytes reach the
                // hooked callback.
                using (var peer = Loopback.Connect(port))
                {
                    await ready.Within("client accepted");
                    peer.Send("%R1Q,5008:\r\n");
                    Assert.Equal("%R1Q,5008:\r\n", await received.Within("data received"));
                    Assert.Equal(ReceiverState.ClientConnected, server.StateCode);

                    // WriteLine appends CRLF: ten characters plus "\r\n" give the 12 bytes read
                    // back by the peer.
                    Assert.True(server.WriteLine("%R1P,0,0:0").IsSuccess);
                    Assert.Equal("%R1P,0,0:0\r\n", peer.Receive(12));
                }
                // One instance listens once.
                Assert.False(server.Start().IsSuccess);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task Server_drops_the_idle_client_but_not_a_fresh_or_excluded_one()
        {
            int port = Loopback.FreePort();
            var server = new MyAsyncTcpSocketServer(Loopback.Ip, port, false);
            // Both lists are written from server callbacks on other threads, so every access is
            // locked.
            var accepted = new List<ISeverClient>();
            var messages = new List<string>();
            var twoAccepted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.AcceptNewClientEvent = (s, c) =>
            {
                lock (accepted) { accepted.Add(c); if (accepted.Count == 2) twoAccepted.TrySetResult(true); }
                return Task.CompletedTask;
            };
            // MsgBroadCast collects the server's status messages; the test later looks for the
            // dropped client's InterfaceInfo among them.
            server.MsgBroadCast = (m, isException) => { lock (messages) messages.Add(m); };
            try
            {
                Assert.True(server.Start().IsSuccess);
                using (var idlePeer = Loopback.Connect(port))
                using (var freshPeer = Loopback.Connect(port))
                {
                    await twoAccepted.Within("two clients accepted");
                    // The two peers may be accepted in either order, so the idle one is found by
                    // matching its local port to the server-side client's Port.
                    var idlePort = ((System.Net.IPEndPoint)idlePeer.Client.LocalEndPoint).Port;
                    var idle = accepted.Single(c => c.Port == idlePort);
                    var fresh = accepted.Single(c => c != idle);
                    // Its last data came 61 s ago (the limit is 60 s).
                    typeof(BaseTcpClient<ISeverClient>).GetProperty("LastReceiveDataTime").GetSetMethod(true)
                        .Invoke(idle, new object[] { System.DateTime.Now.AddSeconds(-61) });

                    // With Loopback.Ip passed, the idle client is kept, which is the excluded
                    // case. The call without an argument then drops it.
                    server.DisposeLongTimeNoResponeClients(Loopback.Ip);
                    Assert.False(idle.HaveDisposed);

                    server.DisposeLongTimeNoResponeClients();
                    Assert.True(idle.HaveDisposed);
                    Assert.False(fresh.HaveDisposed);
                    // SeesClosed checks that the peer's socket actually observes the close, not
                    // just the server-side HaveDisposed flag.
                    Assert.True(idlePeer.SeesClosed());
                    lock (messages) Assert.Contains(messages, m => m.Contains(idle.InterfaceInfo));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task Server_restarts_listening_and_serves_a_new_client()
        {
            int port = Loopback.FreePort();
            var server = new MyAsyncTcpSocketServer(Loopback.Ip, port, false);
            var accepted = new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.AcceptNewClientEvent = (s, c) =>
            {
                // Echoes what the client sends, as 008's down-loader answers its platform.
                c.UnBufferedReceiveDataEvent = async (bytes, count, sender) => await sender.WriteBytesAsync(bytes, count);
                accepted.TrySetResult(c);
                return Task.CompletedTask;
            };
            try
            {
                Assert.True(server.Start().IsSuccess);
                using (var first = Loopback.Connect(port))
                {
                    var firstClient = await accepted.Within("first client");
                    // A new source is made before ReStartListen, because the first one is already
                    // completed and the next connection has to signal afresh.
                    accepted = new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously);

                    // Restarting the listener disposes the clients already held, so the first
                    // connection is closed and its peer sees it.
                    server.ReStartListen();

                    Assert.True(firstClient.HaveDisposed);
                    Assert.True(first.SeesClosed());
                }
                using (var second = Loopback.Connect(port))
                {
                    await accepted.Within("client after restart");
                    second.Send("ping");
                    // The echo handler writes back whatever arrives, so the four bytes sent must
                    // come back as the same four bytes.
                    Assert.Equal("ping", second.Receive(4));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public async Task Saea_server_hands_on_received_bytes_as_they_arrive()
        {
            int port = Loopback.FreePort();
            var server = new MyTcpSocketSaeaServer(Loopback.Ip, port, false);
            var frames = new List<string>();
            var oneFrame = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var twoFrames = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.AcceptNewClientEvent = (s, c) =>
            {
                c.UnBufferedReceiveDataEvent = (bytes, count, sender) =>
                {
                    // Each received chunk is recorded as its own frame. Completing oneFrame at
                    // count 1 lets the test send "F" only after "ABCDE" has arrived, so the two
                    // writes cannot merge into one chunk.
                    lock (frames) { frames.Add(Encoding.ASCII.GetString(bytes, 0, count)); if (frames.Count == 1) oneFrame.TrySetResult(true); if (frames.Count == 2) twoFrames.TrySetResult(true); }
                    return Task.CompletedTask;
                };
                return Task.CompletedTask;
            };
            try
            {
                Assert.True(server.Start().IsSuccess);
                using (var peer = Loopback.Connect(port))
                {
                    peer.Send("ABCDE");
                    await oneFrame.Within("first frame");
                    lock (frames) Assert.Equal(new[] { "ABCDE" }, frames);
                    peer.Send("F");
                    await twoFrames.Within("second frame");
                    Assert.Equal(new[] { "ABCDE", "F" }, frames);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

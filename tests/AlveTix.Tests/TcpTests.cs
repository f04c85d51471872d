/*
 * Exercises the TCP client and server managers over loopback. One test starts an
 * ActTcpClientManager before any WebPortManager listens, checks that it connects once the server
 * starts, and then exchanges bytes both ways. The other uses a plain TcpListener as the server and
 * checks that the client receives data and raises ConnectSeverBreakEvent when the server closes.
 * Callbacks complete TaskCompletionSources, and each wait races them against Task.Delay, so a
 * missed event fails with a message instead of hanging.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using Xunit;

namespace AlveTix.Tests
{
    public class TcpTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, which is read back and released
        /// so the test's own endpoint can bind to it.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public async Task ClientStartedBeforeServerConnectsAndExchangesBytes()
        {
            int port = FreePort();
            var client = new ActTcpClientManager("127.0.0.1", port, false, true, true);
            var connected = new TaskCompletionSource<bool>();
            var clientGot = new TaskCompletionSource<string>();
            // TrySetResult tolerates repeated callbacks, such as a reconnect firing the event
            // again, without throwing.
            client.ReadyForConnetInstrEvent = c => { connected.TrySetResult(true); return Task.CompletedTask; };
            client.NewBytesReceive = (r, bytes, count) => { clientGot.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
            Assert.True(client.Start().IsSuccess);

            // the client keeps retrying until the server is listening
            await Task.Delay(1500);
            // With nothing listening yet, the client has started but reports that it is not
            // connected.
            Assert.Equal(ReceiverState.DisConnectedServer, client.StateCode);

            var server = new WebPortManager("127.0.0.1", port, false, true, true);
            var serverGot = new TaskCompletionSource<string>();
            server.NewBytesReceive = (r, bytes, count) => { serverGot.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
            var accepted = new TaskCompletionSource<bool>();
            server.NewClientConnectEvent += c => accepted.TrySetResult(true);
            try
            {
                var startRes = server.Start();
                Assert.True(startRes.IsSuccess, startRes.ErrorMessage);
                Assert.True(await Task.WhenAny(connected.Task, Task.Delay(10000)) == connected.Task, "client did not connect");
                Assert.Equal(ReceiverState.HaveConnectedServer, client.StateCode);
                // the server hooks a client's receive after announcing it
                Assert.True(await Task.WhenAny(accepted.Task, Task.Delay(10000)) == accepted.Task, "server did not accept");
                // The short pause gives the server time to hook the client's receive before its
                // state is checked and the client writes.
                await Task.Delay(200);
                Assert.Equal(ReceiverState.ClientsOnLine, server.StateCode);

                byte[] hello = Encoding.ASCII.GetBytes("hello server");
                Assert.True(client.WriteBytes(hello, hello.Length).IsSuccess);
                Assert.True(await Task.WhenAny(serverGot.Task, Task.Delay(10000)) == serverGot.Task, "server got nothing");
                Assert.Equal("hello server", await serverGot.Task);

                // the server writes to every connected client
                byte[] reply = Encoding.ASCII.GetBytes("hello client");
                Assert.True(server.WriteBytes(reply, reply.Length).IsSuccess);
                Assert.True(await Task.WhenAny(clientGot.Task, Task.Delay(10000)) == clientGot.Task, "client got nothing");
                Assert.Equal("hello client", await clientGot.Task);
            }
            finally
            {
                // Stopping both ends in finally ends the client's retrying and frees the port even
                // when an assertion fails.
                client.Stop();
                server.Stop();
            }
        }

        [Fact]
        public async Task ClientWithoutIOThreadReceivesAndSeesServerClose()
        {
            int port = FreePort();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            // This client differs from the first test's client only in its fourth constructor
            // argument.
            var client = new ActTcpClientManager("127.0.0.1", port, false, false, true);
            var clientGot = new TaskCompletionSource<string>();
            var broken = new TaskCompletionSource<bool>();
            client.NewBytesReceive = (r, bytes, count) => { clientGot.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
            client.ConnectSeverBreakEvent += c => broken.TrySetResult(true);
            try
            {
                Assert.True(client.Start().IsSuccess);
                // Disposing the accepted connection at the end of this block closes it from the
                // server side, which the wait below observes.
                using (var accepted = await listener.AcceptTcpClientAsync())
                {
                    byte[] reply = Encoding.ASCII.GetBytes("hello client");
                    accepted.GetStream().Write(reply, 0, reply.Length);
                    Assert.True(await Task.WhenAny(clientGot.Task, Task.Delay(5000)) == clientGot.Task, "client got nothing");
                    Assert.Equal("hello client", await clientGot.Task);
                }
                // the server closing the link ends the client's receive, so it reconnects
                Assert.True(await Task.WhenAny(broken.Task, Task.Delay(5000)) == broken.Task, "client did not see the close");
            }
            finally
            {
                client.Stop();
                listener.Stop();
            }
        }
    }
}

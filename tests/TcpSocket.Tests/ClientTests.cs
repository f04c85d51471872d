/*
 * Exercises VELVIVIKTcpClient against a real loopback server. It covers connecting, ASCII frames
 * passing both ways, noticing that the server has gone, dialling back in once a new listener holds
 * the same port, and refusing writes when there is no connection or after Stop. Each test wires
 * TaskCompletionSource objects into the client and server callbacks and awaits them with Within,
 * so each assertion runs only after its asynchronous event has fired.
 * RunContinuationsAsynchronously keeps the awaiting test code off the socket callback thread.
 * Every test stops client and server in finally, so the port is freed even when an assertion
 * fails.
 */
using System.Text;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TcpSocket.Client;
using Xunit;

namespace TcpSocket.Tests
{
    public class ClientTests
    {
        /// <summary>A TcpSocket server standing for the instrument or platform the client dials.</summary>
        internal static MyAsyncTcpSocketServer StartServer(int port, TaskCompletionSource<ISeverClient> accepted, TaskCompletionSource<string> received)
        {
            var server = new MyAsyncTcpSocketServer(Loopback.Ip, port, false);
            // The receive callback is hooked before accepted completes, so no data from that
            // connection can arrive unobserved. Because TrySetResult is used, only the first
            // accepted connection and the first received chunk are reported; later ones are
            // ignored.
            server.AcceptNewClientEvent = (s, c) =>
            {
                c.UnBufferedReceiveDataEvent = (bytes, count, sender) => { received.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
                accepted.TrySetResult(c);
                return Task.CompletedTask;
            };
            // The test fails here if the listener cannot start, before any client dials. The
            // caller owns the returned server and must Stop it.
            Assert.True(server.Start().IsSuccess);
            return server;
        }

        [Fact]
        public async Task VELVIVIKTcpClient_connects_sends_and_receives()
        {
            int port = Loopback.FreePort();
            var accepted = new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously);
            var atServer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var server = StartServer(port, accepted, atServer);
            var client = new VELVIVIKTcpClient(Loopback.Ip, port, false);
            var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var atClient = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Ready fires once the background connect has succeeded; awaiting it before reading
            // StateCode avoids racing that connect.
            client.ReadyForConnetInstrEvent = c => { ready.TrySetResult(true); return Task.CompletedTask; };
            client.NewBytesReceive = (r, bytes, count) => { atClient.TrySetResult(Encoding.ASCII.GetString(bytes, 0, count)); return Task.CompletedTask; };
            try
            {
                Assert.True(client.Start().IsSuccess);
                await ready.Within("connected");
                Assert.Equal(ReceiverState.HaveConnectedServer, client.StateCode);

                // The command goes out raw with its CRLF, and the server must see exactly these
                // bytes in one received chunk.
                var cmd = Encoding.ASCII.GetBytes("%R1Q,0:\r\n");
                Assert.True(client.WriteBytes(cmd, cmd.Length).IsSuccess);
                Assert.Equal("%R1Q,0:\r\n", await atServer.Within("data at server"));

                var serverSide = await accepted.Within("accepted");
                var answer = Encoding.ASCII.GetBytes("%R1P,0,0:0\r\n");
                // The answer goes back through the server-side connection object and must reach
                // the client's NewBytesReceive unchanged.
                Assert.True((await serverSide.WriteBytesAsync(answer, answer.Length)).IsSuccess);
                Assert.Equal("%R1P,0,0:0\r\n", await atClient.Within("data at client"));
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }

        [Fact]
        public async Task VELVIVIKTcpClient_reconnects_after_the_server_restarts()
        {
            int port = Loopback.FreePort();
            var accepted = new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously);
            var server = StartServer(port, accepted, new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously));
            var client = new VELVIVIKTcpClient(Loopback.Ip, port, false);
            var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var broken = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var reconnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            client.ReadyForConnetInstrEvent = c => { ready.TrySetResult(true); return Task.CompletedTask; };
            // Break and reconnect are separate signals. The test first waits for the break, then
            // starts a new listener on the same port and waits for the reconnect, so the client
            // has to retry on its own.
            client.ConnectSeverBreakEvent = c => { broken.TrySetResult(true); return Task.CompletedTask; };
            client.ReconnectServerEvent = c => { reconnected.TrySetResult(true); return Task.CompletedTask; };
            try
            {
                Assert.True(client.Start().IsSuccess);
                await ready.Within("connected");
                // the server stops once it has taken the connection: stopped before, it can leave it open and no break comes
                await accepted.Within("accepted");

                server.Stop();
                await broken.Within("connection break noticed");
                Assert.Equal(ReceiverState.DisConnectedServer, client.StateCode);

                var atServer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                // The new server reuses the port and gets a fresh accepted source, because the
                // first one has already completed.
                server = StartServer(port, new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously), atServer);
                await reconnected.Within("reconnected");
                Assert.Equal(ReceiverState.HaveConnectedServer, client.StateCode);

                var cmd = Encoding.ASCII.GetBytes("again");
                // This write has to reach the new server, which shows the client now writes over
                // the new connection and not the broken one.
                Assert.True(client.WriteBytes(cmd, cmd.Length).IsSuccess);
                Assert.Equal("again", await atServer.Within("data after reconnect"));
            }
            finally
            {
                client.Stop();
                server.Stop();
            }
        }

        [Fact]
        public async Task VELVIVIKTcpClient_refuses_writes_without_a_connection_and_after_stop()
        {
            // Nobody listens on this port.
            var client = new VELVIVIKTcpClient(Loopback.Ip, Loopback.FreePort(), false);
            var cmd = new byte[] { 0x06 };
            try
            {
                Assert.True(client.Start().IsSuccess);
                // Start succeeds even though nothing listens, because the connect runs in the
                // background; a write before any connection must fail rather than block.
                Assert.False(client.WriteBytes(cmd, 1).IsSuccess);
                // The refused connect is kept for the caller (008 reports it).
                for (int i = 0; i < 50 && client.ConnectException == null; i++) await Task.Delay(100);
                // The loop above polls at most 50 times at 100 ms, about 5 s, for the refused
                // connect to be recorded in ConnectException.
                Assert.NotNull(client.ConnectException);
                Assert.Equal(ReceiverState.DisConnectedServer, client.StateCode);
            }
            finally
            {
                client.Stop();
            }
            // After Stop, writes fail and Start no longer succeeds, so a client instance cannot be
            // started again once stopped.
            Assert.False(client.WriteBytes(cmd, 1).IsSuccess);
            Assert.False(client.Start().IsSuccess);
        }
    }
}

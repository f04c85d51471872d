/*
 * Checks that VELVIVIKServer survives a write after its only peer has disconnected: the write
 * returns a failed result instead of throwing. A PropertyChanged handler signals that the server
 * noticed the close, and a short delay then lets the close handling finish before writing.
 */
using System.Threading.Tasks;
using TcpSocket.Server;
using Xunit;

namespace TcpSocket.Tests
{
    public class WriteAfterPeerLeftTests
    {
        [Fact]
        public async Task VELVIVIKServer_write_after_the_peer_left_fails_without_a_crash()
        {
            int port = Loopback.FreePort();
            var server = new VELVIVIKServer(Loopback.Ip, port, false);
            var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.ReadyForConnetInstrEvent = s => { ready.TrySetResult(true); return Task.CompletedTask; };
            try
            {
                Assert.True(server.Start().IsSuccess);
                using (var peer = Loopback.Connect(port))
                {
                    await ready.Within("client accepted");
                    // The subscription is added only after the accept, so only changes after the
                    // accept can complete closed.
                    server.PropertyChanged += (o, e) => closed.TrySetResult(true);
                }
                await closed.Within("client closed");
                await Task.Delay(300);

                // the write finds the session gone, which closes and removes its client
                server.WriteLine("%R1P,0,0:0");
                // The second WriteLine is the one asserted: once the first has met the gone
                // session and removed it, no client is left to write to.
                Assert.False(server.WriteLine("%R1P,0,0:0").IsSuccess);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}

/*
 * Checks that stopping a server closes the live session and refuses a connection made from inside
 * the session's ClientInvalidEvent, that is, while the session is being torn down. The handler
 * records whether its loopback connect got through; a SocketException means it was refused.
 */
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace TcpSocket.Tests
{
    public class StopTests
    {
        [Fact]
        public async Task Server_stop_refuses_a_client_that_dials_again_as_its_session_closes()
        {
            int port = Loopback.FreePort();
            var accepted = new TaskCompletionSource<ISeverClient>(TaskCreationOptions.RunContinuationsAsynchronously);
            var server = ClientTests.StartServer(port, accepted, new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously));
            try
            {
                using (var peer = Loopback.Connect(port))
                {
                    // The cast exposes ClientInvalidEvent, which is raised as the session closes.
                    var client = (BaseServerClient)await accepted.Within("client accepted");
                    bool dialledIn = false;
                    // The peer dials again the moment its session is closed, as VELVIVIKTcpClient does.
                    client.ClientInvalidEvent += c =>
                    {
                        try { Loopback.Connect(port).Close(); dialledIn = true; }
                        catch (SocketException) { }
                    };
                    server.Stop();
                    // dialledIn stays false when the connect inside the handler was refused with a
                    // SocketException.
                    Assert.False(dialledIn);
                    Assert.True(peer.SeesClosed());
                }
            }
            finally
            {
                // Stop is called a second time here; the test passes only if that second call does
                // not throw.
                server.Stop();
            }
        }
    }
}

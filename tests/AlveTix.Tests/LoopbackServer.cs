using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AlveTix.Tests
{
    /// <summary>
    /// A test server on 127.0.0.1 with one account: accepts clients on a free port and serves each
    /// on its own task until disposed.
    /// </summary>
    internal abstract class LoopbackServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        protected readonly string user, password;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        protected LoopbackServer(string user, string password)
        {
            this.user = user;
            this.password = password;
            listener.Start();
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        protected abstract Task Serve(TcpClient client);

        public void Dispose()
        {
            listener.Stop();
        }
    }
}

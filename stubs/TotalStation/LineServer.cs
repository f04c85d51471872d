// Stand-in device plumbing (not the vendor's code): a loopback TCP server that hands each
// received text line to the device and writes back what the device answers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TotalStation
{
    public abstract class LineServer : IDisposable
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>Listens on 127.0.0.1; port 0 picks a free port, see Port.</summary>
        protected LineServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(acceptLoop);
        }

        public int Port { get; }

        /// <summary>Every line received, in order, for a test to check what was sent.</summary>
        public List<string> Received { get; } = new List<string>();

        /// <summary>
        /// Connects out to a program listening on 127.0.0.1:port (a serial-to-TCP box set up as a
        /// client) and serves that line like an accepted one; returns this end's address.
        /// </summary>
        public IPEndPoint ConnectTo(int port)
        {
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            lock (clients) clients.Add(client);
            var _ = Task.Run(() => serve(client));
            return (IPEndPoint)client.Client.LocalEndPoint;
        }

        /// <summary>The answer lines for one request line; none when the device stays silent.</summary>
        protected abstract IEnumerable<string> Answer(string line);

        async Task acceptLoop()
        {
            while (!cts.IsCancellationRequested)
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
                lock (clients) clients.Add(client);
                var _ = Task.Run(() => serve(client));
            }
        }

        async Task serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new byte[4096];
            var line = new StringBuilder();
            try
            {
                while (!cts.IsCancellationRequested)
                {
                    int n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token).ConfigureAwait(false);
                    if (n <= 0)
                        break;
                    for (int i = 0; i < n; i++)
                    {
                        char c = (char)buffer[i];
                        if (c == '\r' || c == '\n')
                        {
                            if (line.Length == 0)
                                continue;
                            var request = line.ToString();
                            line.Clear();
                            IEnumerable<string> answers;
                            lock (Received)
                            {
                                Received.Add(request);
                            }
                            lock (this)
                            {
                                answers = Answer(request);
                            }
                            foreach (var a in answers)
                            {
                                var bytes = Encoding.ASCII.GetBytes(a + "\r\n");
                                await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                            }
                        }
                        else if (c >= ' ')
                        {
                            line.Append(c);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                client.Close();
            }
        }

        public virtual void Dispose()
        {
            cts.Cancel();
            listener.Stop();
            lock (clients)
            {
                foreach (var c in clients)
                    c.Close();
            }
        }
    }
}

// Stand-in upload platform over TCP (loopback): accepts connections, records every byte that
// arrives per connection, and answers once the bytes so far form a message the platform accepts
// (Answer decides). Refuse makes the platform answer failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Platforms
{
    public abstract class TcpPlatform : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<byte[]> received = new List<byte[]>();
        private volatile bool stopped;

        /// <summary>
        /// Port the platform listens on (chosen by the system).
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// When set, the platform answers each message with its failure reply.
        /// </summary>
        public bool Refuse { get; set; }

        /// <summary>
        /// Bytes received, one entry per connection (in arrival order).
        /// </summary>
        public List<byte[]> Received { get { lock (received) return new List<byte[]>(received); } }

        protected TcpPlatform()
        {
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(acceptLoop);
        }

        /// <summary>
        /// Given all bytes of the connection so far, returns the reply once they form a whole
        /// message, or null to wait for more.
        /// </summary>
        protected abstract byte[] Answer(byte[] message);

        private async Task acceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => serve(client));
            }
        }

        private void serve(TcpClient client)
        {
            int index;
            lock (received) { received.Add(new byte[0]); index = received.Count - 1; }
            var all = new MemoryStream();
            var buffer = new byte[4096];
            try
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        all.Write(buffer, 0, n);
                        var bytes = all.ToArray();
                        lock (received) received[index] = bytes;
                        var reply = Answer(bytes);
                        if (reply != null)
                        {
                            stream.Write(reply, 0, reply.Length);
                            all.SetLength(0);
                        }
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
        }
    }
}

using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TcpSocket.Tests
{
    /// <summary>Loopback helpers: a free port, bounded waits and a plain peer socket.</summary>
    internal static class Loopback
    {
        public const string Ip = "127.0.0.1";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static async Task<T> Within<T>(this TaskCompletionSource<T> tcs, string what)
        {
            if (await Task.WhenAny(tcs.Task, Task.Delay(Timeout)) != tcs.Task)
                throw new TimeoutException(what);
            return tcs.Task.Result;
        }

        public static TcpClient Connect(int port)
        {
            var c = new TcpClient();
            c.Connect(Ip, port);
            c.GetStream().ReadTimeout = (int)Timeout.TotalMilliseconds;
            return c;
        }

        public static void Send(this TcpClient c, string text)
        {
            var b = Encoding.ASCII.GetBytes(text);
            c.GetStream().Write(b, 0, b.Length);
        }

        /// <summary>Reads exactly count bytes as ASCII, or what came before the peer closed.</summary>
        public static string Receive(this TcpClient c, int count)
        {
            var b = new byte[count];
            int got = 0;
            while (got < count)
            {
                int n = c.GetStream().Read(b, got, count - got);
                if (n <= 0) break;
                got += n;
            }
            return Encoding.ASCII.GetString(b, 0, got);
        }

        /// <summary>True when the peer has closed the connection (read gives end of stream or a reset).</summary>
        public static bool SeesClosed(this TcpClient c)
        {
            try
            {
                return c.GetStream().Read(new byte[1], 0, 1) == 0;
            }
            catch (System.IO.IOException)
            {
                return true;
            }
        }
    }
}

// Stand-in for Cowboy.Sockets TcpSocketSaeaServer (not served): a TCP server over System.Net.Sockets.
// Written from its callers in TcpSocket (MyTcpSocketSaeaServer); only the members they call.
using System;
using System.Net;
using System.Threading.Tasks;

namespace Cowboy.Sockets
{
    public interface ITcpSocketSaeaServerEventDispatcher
    {
        Task OnSessionStarted(TcpSocketSaeaSession session);
        Task OnSessionDataReceived(TcpSocketSaeaSession session, byte[] data, int offset, int count);
        Task OnSessionClosed(TcpSocketSaeaSession session);
    }

    public class TcpSocketSaeaServerConfiguration
    {
        public bool NoDelay { get; set; } = true;
        public IFrameBuilder FrameBuilder { get; set; } = new RawBufferFrameBuilder();
    }

    public class TcpSocketSaeaSession
    {
        internal TcpSocketSaeaSession(string sessionKey, IPEndPoint remoteEndPoint)
        {
            SessionKey = sessionKey;
            RemoteEndPoint = remoteEndPoint;
        }

        public string SessionKey { get; }
        public IPEndPoint RemoteEndPoint { get; }
    }

    public class TcpSocketSaeaServer : IDisposable
    {
        private readonly TcpServerCore<TcpSocketSaeaSession> _core;

        public TcpSocketSaeaServer(IPAddress listenedAddress, int listenedPort, ITcpSocketSaeaServerEventDispatcher dispatcher, TcpSocketSaeaServerConfiguration configuration = null)
        {
            if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));
            configuration = configuration ?? new TcpSocketSaeaServerConfiguration();
            // Every session buffer here is a new 8192-byte array, and the callback that gives a
            // buffer back does nothing, whereas Cowboy.Sockets takes and returns its buffers
            // through a pooled buffer manager.
            _core = new TcpServerCore<TcpSocketSaeaSession>(new IPEndPoint(listenedAddress, listenedPort), configuration.FrameBuilder, configuration.NoDelay,
                () => new byte[8192], buffer => { },
                (key, remote) => new TcpSocketSaeaSession(key, remote),
                dispatcher.OnSessionStarted, dispatcher.OnSessionDataReceived, dispatcher.OnSessionClosed);
        }

        public void Listen() => _core.Listen();

        public void Dispose() => _core.Shutdown();

        public void CloseSession(string sessionKey) => _core.CloseSession(sessionKey);

        public Task SendToAsync(string sessionKey, byte[] data, int offset, int count) => _core.SendToAsync(sessionKey, data, offset, count);
    }
}

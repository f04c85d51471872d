// Stand-in for Cowboy.Sockets AsyncTcpSocketServer (not served): a TCP server over System.Net.Sockets.
// Written from its callers in TcpSocket (MyAsyncTcpSocketServer); only the members they call.
using System;
using System.Net;
using System.Threading.Tasks;
using Cowboy.Buffer;

namespace Cowboy.Sockets
{
    public interface IAsyncTcpSocketServerEventDispatcher
    {
        Task OnSessionStarted(AsyncTcpSocketSession session);
        Task OnSessionDataReceived(AsyncTcpSocketSession session, byte[] data, int offset, int count);
        Task OnSessionClosed(AsyncTcpSocketSession session);
    }

    public class AsyncTcpSocketServerConfiguration
    {
        public AsyncTcpSocketServerConfiguration(SegmentBufferManager bufferManager)
        {
            BufferManager = bufferManager ?? throw new ArgumentNullException(nameof(bufferManager));
        }

        public SegmentBufferManager BufferManager { get; }
        /// <summary>
        /// When left unset, this stub's default sends unframed bytes, unlike the Cowboy.Sockets
        /// default LengthPrefixedFrameBuilder, which prefixes each message with its length.
        /// </summary>
        public IFrameBuilder FrameBuilder { get; set; } = new RawBufferFrameBuilder();
    }

    public class AsyncTcpSocketSession
    {
        internal AsyncTcpSocketSession(string sessionKey, IPEndPoint remoteEndPoint)
        {
            SessionKey = sessionKey;
            RemoteEndPoint = remoteEndPoint;
        }

        public string SessionKey { get; }
        public IPEndPoint RemoteEndPoint { get; }
    }

    public class AsyncTcpSocketServer
    {
        private readonly TcpServerCore<AsyncTcpSocketSession> _core;

        public AsyncTcpSocketServer(IPAddress listenedAddress, int listenedPort, IAsyncTcpSocketServerEventDispatcher dispatcher, AsyncTcpSocketServerConfiguration configuration)
        {
            if (dispatcher == null) throw new ArgumentNullException(nameof(dispatcher));
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            var buffers = configuration.BufferManager;
            _core = new TcpServerCore<AsyncTcpSocketSession>(new IPEndPoint(listenedAddress, listenedPort), configuration.FrameBuilder, true,
                buffers.BorrowBuffer, buffers.ReturnBuffer,
                (key, remote) => new AsyncTcpSocketSession(key, remote),
                dispatcher.OnSessionStarted, dispatcher.OnSessionDataReceived, dispatcher.OnSessionClosed);
        }

        public void Listen() => _core.Listen();

        public void Shutdown() => _core.Shutdown();

        public void CloseSession(string sessionKey) => _core.CloseSession(sessionKey);

        public Task SendToAsync(string sessionKey, byte[] data, int offset, int count) => _core.SendToAsync(sessionKey, data, offset, count);
    }
}

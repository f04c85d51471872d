// Stand-in for Cowboy.Sockets (not served): the listening part shared by the two servers of this stub.
// Written from its callers in TcpSocket.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cowboy.Sockets
{
    internal sealed class TcpServerCore<TSession> where TSession : class
    {
        private sealed class Entry
        {
            public TSession Session;
            public TcpConnection Connection;
        }

        private readonly IPEndPoint _listenedEndPoint;
        private readonly IFrameBuilder _frameBuilder;
        private readonly bool _noDelay;
        private readonly Func<byte[]> _borrowBuffer;
        private readonly Action<byte[]> _returnBuffer;
        private readonly Func<string, IPEndPoint, TSession> _createSession;
        private readonly Func<TSession, Task> _started;
        private readonly Func<TSession, byte[], int, int, Task> _received;
        private readonly Func<TSession, Task> _closed;
        private readonly ConcurrentDictionary<string, Entry> _sessions = new ConcurrentDictionary<string, Entry>();
        private TcpListener _listener;
        private volatile bool _listening;

        public TcpServerCore(IPEndPoint listenedEndPoint, IFrameBuilder frameBuilder, bool noDelay,
            Func<byte[]> borrowBuffer, Action<byte[]> returnBuffer,
            Func<string, IPEndPoint, TSession> createSession,
            Func<TSession, Task> started, Func<TSession, byte[], int, int, Task> received, Func<TSession, Task> closed)
        {
            _listenedEndPoint = listenedEndPoint;
            _frameBuilder = frameBuilder;
            _noDelay = noDelay;
            _borrowBuffer = borrowBuffer;
            _returnBuffer = returnBuffer;
            _createSession = createSession;
            _started = started;
            _received = received;
            _closed = closed;
        }

        public void Listen()
        {
            if (_listening) throw new InvalidOperationException("The server is already listening.");
            var listener = new TcpListener(_listenedEndPoint);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            _listener = listener;
            _listening = true;
            Task.Run(() => AcceptLoop(listener));
        }

        private async Task AcceptLoop(TcpListener listener)
        {
            while (_listening && _listener == listener)
            {
                TcpClient tcp;
                try
                {
                    tcp = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    break;
                }
                tcp.NoDelay = _noDelay;
                var _ = Task.Run(() => Serve(tcp));
            }
        }

        private async Task Serve(TcpClient tcp)
        {
            TcpConnection connection;
            try
            {
                connection = new TcpConnection(tcp, _frameBuilder);
            }
            catch (Exception)
            {
                tcp.Close();
                return;
            }
            string key = Guid.NewGuid().ToString("N");
            var entry = new Entry { Connection = connection, Session = _createSession(key, connection.RemoteEndPoint) };
            _sessions[key] = entry;
            byte[] buffer = _borrowBuffer();
            try
            {
                await _started(entry.Session).ConfigureAwait(false);
                await connection.ReceiveLoop(buffer, (data, offset, count) => _received(entry.Session, data, offset, count)).ConfigureAwait(false);
            }
            catch (Exception)
            {
                connection.Close();
            }
            finally
            {
                _returnBuffer(buffer);
                _sessions.TryRemove(key, out _);
            }
            try
            {
                await _closed(entry.Session).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Stops listening and closes every session.</summary>
        public void Shutdown()
        {
            _listening = false;
            var listener = _listener;
            _listener = null;
            try { listener?.Stop(); } catch (Exception) { }
            foreach (var entry in _sessions.Values.ToArray())
            {
                entry.Connection.Close();
            }
        }

        public void CloseSession(string sessionKey)
        {
            if (sessionKey != null && _sessions.TryGetValue(sessionKey, out var entry))
            {
                entry.Connection.Close();
            }
        }

        public Task SendToAsync(string sessionKey, byte[] data, int offset, int count)
        {
            if (sessionKey == null || !_sessions.TryGetValue(sessionKey, out var entry))
            {
                throw new InvalidOperationException("No session with the key " + sessionKey + ".");
            }
            return entry.Connection.SendAsync(data, offset, count);
        }
    }
}

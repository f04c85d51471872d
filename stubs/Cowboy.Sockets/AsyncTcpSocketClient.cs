// Stand-in for Cowboy.Sockets AsyncTcpSocketClient (not served): a TCP client over System.Net.Sockets.
// Written from its callers in TcpSocket (MyAsyncTcpSocketClient); only the members they call.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cowboy.Sockets
{
    public enum TcpSocketConnectionState
    {
        None = 0,
        Connecting = 1,
        Connected = 2,
        Closed = 5,
    }

    public interface IAsyncTcpSocketClientEventDispatcher
    {
        Task OnServerConnected(AsyncTcpSocketClient client);
        Task OnServerDataReceived(AsyncTcpSocketClient client, byte[] data, int offset, int count);
        Task OnServerDisconnected(AsyncTcpSocketClient client);
    }

    public class AsyncTcpSocketClientConfiguration
    {
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(15);
        /// <summary>
        /// In this stub, a configuration whose FrameBuilder is left unset sends and delivers raw
        /// bytes with no framing. The Cowboy.Sockets configuration defaults to
        /// LengthPrefixedFrameBuilder, which puts a length header before each message, so a peer
        /// that relies on that default would see a different wire format here.
        /// </summary>
        public IFrameBuilder FrameBuilder { get; set; } = new RawBufferFrameBuilder();
    }

    public class AsyncTcpSocketClient
    {
        private const int ReceiveBufferSize = 8192;
        private readonly IPEndPoint _remoteEndPoint;
        private readonly IAsyncTcpSocketClientEventDispatcher _dispatcher;
        private readonly AsyncTcpSocketClientConfiguration _configuration;
        private readonly object _stateLock = new object();
        private TcpConnection _connection;
        private TcpClient _connecting;

        public AsyncTcpSocketClient(IPEndPoint remoteEP, IAsyncTcpSocketClientEventDispatcher dispatcher, AsyncTcpSocketClientConfiguration configuration = null)
        {
            _remoteEndPoint = remoteEP ?? throw new ArgumentNullException(nameof(remoteEP));
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _configuration = configuration ?? new AsyncTcpSocketClientConfiguration();
        }

        public TcpSocketConnectionState State { get; private set; } = TcpSocketConnectionState.None;

        /// <summary>
        /// Connects within ConnectTimeout, starts receiving and reports OnServerConnected; a failed or timed-out
        /// attempt throws and leaves the client Closed, so Connect may be called again.
        /// </summary>
        public async Task Connect()
        {
            TcpClient tcp;
            lock (_stateLock)
            {
                if (State == TcpSocketConnectionState.Connecting || State == TcpSocketConnectionState.Connected)
                    throw new InvalidOperationException("This client is already " + State + ".");
                State = TcpSocketConnectionState.Connecting;
                tcp = new TcpClient(_remoteEndPoint.AddressFamily) { NoDelay = true };
                _connecting = tcp;
            }

            TcpConnection connection;
            try
            {
                Task connect = tcp.ConnectAsync(_remoteEndPoint.Address, _remoteEndPoint.Port);
                if (await Task.WhenAny(connect, Task.Delay(_configuration.ConnectTimeout)).ConfigureAwait(false) != connect)
                {
                    connect.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
                    throw new TimeoutException("Connecting to " + _remoteEndPoint + " timed out.");
                }
                await connect.ConfigureAwait(false);
                connection = new TcpConnection(tcp, _configuration.FrameBuilder);
            }
            catch (Exception)
            {
                lock (_stateLock)
                {
                    if (_connecting == tcp) _connecting = null;
                    State = TcpSocketConnectionState.Closed;
                }
                try { tcp.Close(); } catch (Exception) { }
                throw;
            }

            lock (_stateLock)
            {
                if (_connecting != tcp)
                {
                    // Closed while connecting.
                    connection.Close();
                    throw new OperationCanceledException("The client was closed while connecting.");
                }
                _connecting = null;
                _connection = connection;
                State = TcpSocketConnectionState.Connected;
            }

            // Receiving starts before OnServerConnected is awaited: the callers' connected handlers
            // talk to the peer (TsControlor initialises the instrument there) and wait for its answers.
            var _ = Task.Run(() => Receive(connection));
            await _dispatcher.OnServerConnected(this).ConfigureAwait(false);
        }

        private async Task Receive(TcpConnection connection)
        {
            await connection.ReceiveLoop(new byte[ReceiveBufferSize], (data, offset, count) => _dispatcher.OnServerDataReceived(this, data, offset, count)).ConfigureAwait(false);
            lock (_stateLock)
            {
                // A connection closed by Shutdown/Close on this side is not reported.
                if (_connection != connection) return;
                _connection = null;
                State = TcpSocketConnectionState.Closed;
            }
            try
            {
                await _dispatcher.OnServerDisconnected(this).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        public Task SendAsync(byte[] data, int offset, int count)
        {
            var connection = _connection;
            if (State != TcpSocketConnectionState.Connected || connection == null)
                throw new InvalidOperationException("This client has not connected to server.");
            return connection.SendAsync(data, offset, count);
        }

        /// <summary>Ends the connection from this side, as Close does.</summary>
        public void Shutdown()
        {
            Close();
        }

        public void Close()
        {
            TcpConnection connection;
            TcpClient connecting;
            lock (_stateLock)
            {
                connection = _connection;
                connecting = _connecting;
                _connection = null;
                _connecting = null;
                State = TcpSocketConnectionState.Closed;
            }
            connection?.Close();
            try { connecting?.Close(); } catch (Exception) { }
        }
    }
}

// Stand-in for Cowboy.Sockets (not served): one TCP connection with framed receive and serialized sends.
// Written from its callers in TcpSocket; shared by the servers and the client of this stub.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Cowboy.Sockets
{
    internal sealed class TcpConnection
    {
        private readonly TcpClient _tcp;
        private readonly NetworkStream _stream;
        private readonly IFrameBuilder _frameBuilder;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private byte[] _pending = new byte[0];
        private int _pendingCount;
        private int _closed;

        public TcpConnection(TcpClient tcp, IFrameBuilder frameBuilder)
        {
            _tcp = tcp;
            _stream = tcp.GetStream();
            _frameBuilder = frameBuilder ?? new RawBufferFrameBuilder();
            RemoteEndPoint = (IPEndPoint)tcp.Client.RemoteEndPoint;
        }

        public IPEndPoint RemoteEndPoint { get; }
        public bool IsClosed => _closed != 0;

        /// <summary>Reads until the peer or this side closes; every whole frame goes to onFrame.</summary>
        public async Task ReceiveLoop(byte[] receiveBuffer, Func<byte[], int, int, Task> onFrame)
        {
            try
            {
                while (!IsClosed)
                {
                    int read = await _stream.ReadAsync(receiveBuffer, 0, receiveBuffer.Length).ConfigureAwait(false);
                    if (read <= 0) break;
                    await Dispatch(receiveBuffer, read, onFrame).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // A reset, a local close or a failing handler all end the connection.
            }
            finally
            {
                Close();
            }
        }

        private async Task Dispatch(byte[] received, int read, Func<byte[], int, int, Task> onFrame)
        {
            byte[] buffer;
            int count;
            if (_pendingCount == 0)
            {
                buffer = received;
                count = read;
            }
            else
            {
                Append(received, 0, read);
                buffer = _pending;
                count = _pendingCount;
            }

            int offset = 0;
            while (count > 0 && _frameBuilder.TryDecodeFrame(buffer, offset, count, out int frameLength, out byte[] payload, out int payloadOffset, out int payloadCount))
            {
                await onFrame(payload, payloadOffset, payloadCount).ConfigureAwait(false);
                offset += frameLength;
                count -= frameLength;
            }

            // What is left is the start of a frame still to come.
            if (buffer == _pending)
            {
                if (count > 0 && offset > 0) Array.Copy(_pending, offset, _pending, 0, count);
                _pendingCount = count;
            }
            else if (count > 0)
            {
                _pendingCount = 0;
                Append(received, offset, count);
            }
        }

        private void Append(byte[] data, int offset, int count)
        {
            if (_pendingCount + count > _pending.Length)
            {
                var grown = new byte[Math.Max(_pendingCount + count, _pending.Length * 2)];
                Array.Copy(_pending, grown, _pendingCount);
                _pending = grown;
            }
            Array.Copy(data, offset, _pending, _pendingCount, count);
            _pendingCount += count;
        }

        public async Task SendAsync(byte[] data, int offset, int count)
        {
            if (IsClosed) throw new InvalidOperationException("The connection is closed.");
            _frameBuilder.EncodeFrame(data, offset, count, out byte[] frame, out int frameOffset, out int frameLength);
            // The bytes are taken over now: callers reuse their buffer as soon as the call returns,
            // while this send may still wait for the one before it.
            frame = frame.Skip(frameOffset).Take(frameLength).ToArray();
            frameOffset = 0;
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await _stream.WriteAsync(frame, frameOffset, frameLength).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0) return;
            try { _tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            try { _tcp.Close(); } catch (Exception) { }
        }
    }
}

// Stand-in for Cowboy.Buffer (not served): a pool of fixed-size receive buffers.
// Written from its callers in TcpSocket; only what they need.
using System;
using System.Collections.Concurrent;

namespace Cowboy.Buffer
{
    /// <summary>
    /// Hands out buffers of chunkSize bytes. A segment is segmentChunks buffers; initialSegments
    /// segments are made at once, and more when the pool runs dry if allowedToCreateMemory.
    /// </summary>
    public class SegmentBufferManager
    {
        private readonly ConcurrentBag<byte[]> _buffers = new ConcurrentBag<byte[]>();
        private readonly int _segmentChunks;
        private readonly bool _allowedToCreateMemory;

        public SegmentBufferManager(int segmentChunks, int chunkSize, int initialSegments, bool allowedToCreateMemory)
        {
            if (segmentChunks <= 0) throw new ArgumentException("segmentChunks");
            if (chunkSize <= 0) throw new ArgumentException("chunkSize");
            _segmentChunks = segmentChunks;
            ChunkSize = chunkSize;
            _allowedToCreateMemory = allowedToCreateMemory;
            for (int i = 0; i < initialSegments; i++) CreateSegment();
        }

        public int ChunkSize { get; }

        private void CreateSegment()
        {
            for (int i = 0; i < _segmentChunks; i++) _buffers.Add(new byte[ChunkSize]);
        }

        public byte[] BorrowBuffer()
        {
            byte[] buffer;
            while (!_buffers.TryTake(out buffer))
            {
                if (!_allowedToCreateMemory) throw new InvalidOperationException("No buffer left in the pool.");
                CreateSegment();
            }
            return buffer;
        }

        public void ReturnBuffer(byte[] buffer)
        {
            if (buffer != null && buffer.Length == ChunkSize) _buffers.Add(buffer);
        }
    }
}

/*
 * Static, process-wide pool of byte arrays: TryGet hands out a pooled or newly allocated buffer
 * and Restore takes it back. BorrowedCount counts buffers handed out and not yet returned, and new
 * allocations stop once it would pass MaxSize, so each successful TryGet needs exactly one
 * Restore.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 数据缓存
    /// </summary>
    public class BufferPool
    {
        public static int MaxSize { get; set; } = 100;
        public static int BufferSize { get; set; } = 2048;
        private static ConcurrentQueue<byte[]> bufferPool = new ConcurrentQueue<byte[]>();

        private static volatile int BorrowedCount = 0;
        public static bool TryGet(out byte[] result, int needSize)
        {
            if (bufferPool.TryDequeue(out result))
            {
                Interlocked.Increment(ref BorrowedCount);
                // A pooled buffer smaller than needSize is dropped and replaced by a new array of
                // exactly needSize, for example 4096 when pooled buffers hold 2048.
                if (needSize > result.Length)
                {
                    result = new byte[needSize];
                }
                return true;
            }
            else
            {
                // The count is incremented before the check and undone on refusal, so concurrent
                // callers cannot all pass the limit together.
                if (Interlocked.Increment(ref BorrowedCount) <= MaxSize)
                {
                    result = new byte[Math.Max(BufferSize, needSize)];
                    return true;
                }
                else
                {
                    Interlocked.Decrement(ref BorrowedCount);
                    result = null;
                    return false;
                }
            }

        }
        public static void Restore(byte[] bytes)
        {
            Interlocked.Decrement(ref BorrowedCount);
            // The queue keeps at most MaxSize - 1 buffers: with MaxSize 100 and 99 queued, 100 <
            // 100 fails and the array is left to the garbage collector.
            if ((bufferPool.Count + 1) < MaxSize)
            {
                bufferPool.Enqueue(bytes);
            }
        }
    }
}

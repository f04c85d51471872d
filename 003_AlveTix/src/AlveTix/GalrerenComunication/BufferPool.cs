/*
 * Static, thread-safe pool of byte arrays that limits how many buffers can be lent out at once.
 * TryGet reuses a queued buffer or allocates a new one and counts each loan in BorrowedCount;
 * Restore ends the loan and requeues the buffer while the queue is below MaxSize.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;


namespace AlveTix.GalrerenComunication
{
    public class BufferPool
    {
        public static int MaxSize { get; set; } = 100;
        public static int BufferSize { get; set; } = 1024 * 2;
        /// <summary>
        /// 数据池
        /// </summary>
        static ConcurrentQueue<byte[]> bufferPool = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// 被借用次数
        /// </summary>
        volatile static int BorrowedCount = 0;
        /// <summary>
        /// With MaxSize 100, 100 buffers lent out and an empty queue, the count rises to 101, is
        /// rolled back, and the call returns false with null. A dequeued buffer smaller than
        /// needSize is replaced by a new array of exactly needSize, so callers must go by needSize,
        /// not result.Length.
        /// </summary>
        public static bool TryGet(out byte[] result, int needSize)
        {
            if (bufferPool.TryDequeue(out result))
            {
                Interlocked.Increment(ref BorrowedCount);
                if (needSize > result.Length)
                {
                    result = new byte[needSize];
                }
                return true;
            }
            else
            {
                if (Interlocked.Increment(ref BorrowedCount) > MaxSize)
                {
                    Interlocked.Decrement(ref BorrowedCount);
                    result = null;
                    return false;
                }
                else
                {
                    result = new byte[Math.Max(BufferSize, needSize)];
                    return true;
                }
            }
        }
        public static void Restore(byte[] bytes)
        {
            Interlocked.Decrement(ref BorrowedCount);
            // Keeps the queue below MaxSize; a surplus buffer is simply not queued and is left to
            // the garbage collector.
            if (bufferPool.Count + 1 < MaxSize)
            {
                bufferPool.Enqueue(bytes);
            }
        }
    }
}

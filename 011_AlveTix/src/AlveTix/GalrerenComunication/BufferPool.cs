using System;
using System.Collections.Concurrent;
using System.Linq;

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
        /// <summary>
        /// A dequeued buffer smaller than needSize is replaced by a new array, and the old one is
        /// dropped. New buffers have at least BufferSize bytes. Returns false when the pool is
        /// empty and MaxSize buffers are out.
        /// </summary>
        public static bool TryGet(out byte[] result, int needSize)
        {
            if (bufferPool.TryDequeue(out result))
            {
                BorrowedCount += 1;
                if (needSize > result.Length)
                {
                    result = new byte[needSize];
                }
                return true;
            }
            else
            {
                if ((BorrowedCount + 1) <= MaxSize)
                {
                    result = new byte[Math.Max(BufferSize, needSize)];
                    BorrowedCount += 1;
                    return true;
                }
                else
                {
                    result = null;
                    return false;
                }
            }

        }
        public static void Restore(byte[] bytes)
        {
            BorrowedCount -= 1;
            // The pool holds fewer than MaxSize idle buffers, and extras are left to the garbage
            // collector.
            if ((bufferPool.Count + 1) < MaxSize)
            {
                bufferPool.Enqueue(bytes);
            }
        }
    }
}

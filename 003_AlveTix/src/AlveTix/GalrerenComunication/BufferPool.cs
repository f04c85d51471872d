using System;
using System.Collections.Concurrent;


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
        public static bool TryGet(out byte[] result, int needSize)
        {
            if (bufferPool.TryDequeue(out result))
            {
                BorrowedCount++;
                if (needSize > result.Length)
                {
                    result = new byte[needSize];
                }
                return true;
            }
            else
            {
                if (BorrowedCount + 1 > MaxSize)
                {
                    result = null;
                    return false;
                }
                else
                {
                    result = new byte[Math.Max(BufferSize, needSize)];
                    BorrowedCount++;
                    return true;
                }
            }
        }
        public static void Restore(byte[] bytes)
        {
            BorrowedCount--;
            if (bufferPool.Count + 1 < MaxSize)
            {
                bufferPool.Enqueue(bytes);
            }
        }
    }
}

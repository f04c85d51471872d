/*
 * A thread-safe pool of byte arrays for command sending. GetBuffer removes and returns the first
 * pooled array that is large enough, or allocates a new one. ReturnBuf zeroes an array and puts it
 * back, and discards it once the list reaches its capacity.
 */
using System.Collections.Generic;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 命令发送器 缓冲池
    /// </summary>
    public class CMDSenderBytesPool
    {
        public CMDSenderBytesPool(int minBufSize, int intialCount)
        {
            // The capacity of 30 is the limit for returned arrays, unless intialCount grows the
            // list past 30.
            bytesArrayPool = new List<byte[]>(30);
            for (var i = 0; i < intialCount; i++)
            {
                bytesArrayPool.Add(new byte[minBufSize]);
            }
        }


        public byte[] GetBuffer(int size)
        {
            lock (poolLocker)
            {
                // Takes the first array that fits, not the best fit. For example, with a pool of
                // [16, 64] a request for 20 gets the 64-byte array, so callers should use size
                // rather than Length.
                for (var i = 0; i < bytesArrayPool.Count; i++)
                {
                    if (bytesArrayPool[i].Length >= size)
                    {
                        var resBytes = bytesArrayPool[i];
                        bytesArrayPool.RemoveAt(i);
                        return resBytes;
                    }
                }
                return new byte[size];
            }
        }

        /// <summary>
        /// 归还字节数组到缓冲池，并在归还对调里面丢弃最小的一个
        /// </summary>
        /// <param name="returnBuffer"></param>
        public void ReturnBuf(byte[] returnBuffer)
        {
            lock (poolLocker)
            {
                for (var i = 0; i < returnBuffer.Length; i++)
                    returnBuffer[i] = 0;

                if (bytesArrayPool.Count > 0)
                {
                    var firstBuffer = bytesArrayPool[0];

                    // A returned array longer than slot 0 takes its place, and the old slot-0
                    // array is re-added. For example, with a 16-byte slot 0, returning 64 bytes
                    // leaves 64 in slot 0 and appends 16.
                    if (returnBuffer.Length > firstBuffer.Length)
                    {
                        bytesArrayPool[0] = returnBuffer;
                        returnBuf(firstBuffer);
                        return;
                    }
                }

                returnBuf(returnBuffer);
            }
        }

        private void returnBuf(byte[] returnBuffer)
        {
            // When the list is full, the array is simply not kept.
            if (bytesArrayPool.Count >= bytesArrayPool.Capacity) return;
            bytesArrayPool.Add(returnBuffer);
        }


        /// <summary>
        /// 跨线程常驻 作用类似CLR堆
        /// </summary>
        private List<byte[]> bytesArrayPool;

        private readonly object poolLocker = new object();
    }


}

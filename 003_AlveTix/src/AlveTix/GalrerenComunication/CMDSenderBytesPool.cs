/*
 * Lock-protected pool of byte arrays for outgoing commands, filled at construction with
 * intialCount arrays of minBufSize bytes. GetBuffer hands out the first pooled array that is large
 * enough, and ReturnBuf zeroes an array before putting it back.
 */
using System;
using System.Collections.Generic;


namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 发送命令的对象池
    /// </summary>
    public class CMDSenderBytesPool
    {

        private List<byte[]> bytesArrayPool;
        private readonly object poolLocker = new object();
        public CMDSenderBytesPool(int minBufSize, int intialCount)
        {

            bytesArrayPool = new List<byte[]>(30);
            for (int i = 0; i < intialCount; i++)
            {
                bytesArrayPool.Add(new byte[minBufSize]);
            }

        }

        /// <summary>
        /// First-fit scan: with pooled sizes [64, 256], a request for 100 takes the 256-byte array.
        /// If nothing is large enough, a new array of exactly size bytes is created.
        /// </summary>
        public Byte[] GetBuffer(int size)
        {
            lock (poolLocker)
            {
                for (int i = 0; i < bytesArrayPool.Count; i++)
                {
                    if (bytesArrayPool[i].Length >= size)
                    {
                        byte[] result = bytesArrayPool[i];
                        bytesArrayPool.RemoveAt(i);
                        return result;
                    }
                }
                return new byte[size];

            }



        }
        /// <summary>
        /// Only slot 0 is compared: a returned array longer than the one in slot 0 takes that slot,
        /// and the previous occupant is appended. So pool [256, 64] plus a 512-byte return becomes
        /// [512, 64, 256], and GetBuffer's scan tries the larger array first.
        /// </summary>
        public void ReturnBuf(byte[] returnBuffer)
        {
            lock (poolLocker)
            {
                for (int i = 0; i < returnBuffer.Length; i++)
                {
                    returnBuffer[i] = 0;
                }
                if (bytesArrayPool.Count > 0)
                {
                    byte[] maxBuffer = bytesArrayPool[0];
                    if (returnBuffer.Length > maxBuffer.Length)
                    {
                        bytesArrayPool[0] = returnBuffer;
                        returnBuf(maxBuffer);
                        return;
                    }
                }
                returnBuf(returnBuffer);
            }

        }
        private void returnBuf(byte[] returnBuffer)
        {
            if (bytesArrayPool.Count <= bytesArrayPool.Capacity)
            {
                bytesArrayPool.Add(returnBuffer);
            }

        }



    }
}

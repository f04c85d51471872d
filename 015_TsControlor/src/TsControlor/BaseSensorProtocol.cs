/*
 * Gathers bytes from a sensor stream into a 1024-byte frame buffer under a lock, then asks the
 * subclass's getValue to parse the bytes held so far. A parsed value clears the buffer, while a
 * null result keeps the partial frame for the next call.
 */
using System.Runtime.Remoting.Messaging;
using QuariLor;


namespace TsControlor
{
    public abstract class BaseSensorProtocol<T>
    {
        public string Alias { get; protected set; }
        public string Name { get; protected set; }
        private const int bufferSize = 1024;
        
        private object frameBuffLocker = new object();
        private byte[] frameBuff = new byte[bufferSize];
        protected int bufferCount = 0;
        /// <summary>
        /// Bytes are appended only while the buffer has room. For example, calls of 6 and then 8
        /// bytes parse 6 bytes and then 14 bytes when the first parse yields null.
        /// </summary>
        public virtual T GetValue(byte[] bytes, int count)
        {
            lock (frameBuffLocker)
            {
                for (int i = 0; i < count; i++)
                {
                    if (bufferCount < bufferSize)
                    {
                        frameBuff[bufferCount++] = bytes[i];
                    }
                    else
                    {
                        bufferCount = 0;
                        var res = getValue(frameBuff, bufferCount);
                        if (res != null)
                        {
                            return res;
                        }
                    }
                }
               var  value = getValue(frameBuff, bufferCount);
               
                if (value != null)
                {
                    bufferCount = 0;
                }
                return value;
            }
        }
        /// <summary>
        /// Subclasses return null when the first bufferCount bytes hold no complete reading.
        /// </summary>
        protected abstract T getValue(byte[] buffers, int bufferCount);
    }
}

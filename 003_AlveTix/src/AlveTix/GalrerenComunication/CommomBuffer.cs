/*
 * A size-limited byte queue over a List<byte> whose initial capacity is the limit. EnQueue appends
 * and drops old data to stay within the limit, DeQueue removes bytes from the front, and the
 * changing methods lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Management;
using System.Net.Sockets;

namespace AlveTix.GalrerenComunication
{
    [Obsolete]
    public class CommomBuffer
    {
        private readonly List<byte> buffer;

        /// <summary>
        /// A read past the end returns 0 instead of throwing.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                if (index < buffer.Count)
                {
                    return buffer[index];
                }
                else
                {
                    return 0x00;
                }
            }
        }

        public int Count
        {
            get { return buffer.Count; }
        }

        public int MaxLenght { get { return buffer.Capacity; } }

        public CommomBuffer(int maxLenght)
        {
            buffer = new List<byte>(maxLenght);
        }

        /// <summary>
        /// Example with capacity 10 holding 8 bytes: adding 4 gives 12, so with pushForward the 2
        /// oldest bytes are removed and the buffer ends full; without it, all 8 old bytes are
        /// cleared first. A batch larger than the capacity clears the buffer and is itself dropped.
        /// Keeping Count at or below Capacity also stops the list from growing its Capacity.
        /// </summary>
        public void EnQueue(byte[] newBytes, int count, bool pushForward = true)
        {
            lock (buffer)
            {
                if (count > buffer.Capacity)//新buffer长度超过缓存长度，则直接丢弃原先的缓存
                {
                    buffer.Clear();
                    return;
                }

                var newCount = buffer.Count + count;

                if (newCount > buffer.Capacity)//新数据能插入buffer，但buffer中原来的数据需要处理
                {
                    if (pushForward)
                    {
                        var extraCount = newCount - buffer.Capacity;
                        buffer.RemoveRange(0, extraCount);
                    }
                    else
                    {
                        buffer.Clear();
                    }
                }

                for (int i = 0; i < count; i++)//入队
                {
                    buffer.Add(newBytes[i]);
                }

            }
        }

        public int DeQueue(byte[] bytesBuffer, int offset, int count)
        {
            if (count <= 0) return 0;

            // count is clamped to the number of bytes held and to the length of bytesBuffer.
            count = Math.Min(count, Math.Min(buffer.Count, bytesBuffer.Length));
            lock (buffer)//出队
            {
                buffer.CopyTo(0, bytesBuffer, offset, count);
                buffer.RemoveRange(0, count);
                return count;
            }
        }

        public IEnumerable<byte> GetRange(int startIndex, int count)
        {
            lock (buffer)
            {
                count = count <= buffer.Count ? count : buffer.Count;
                return buffer.GetRange(startIndex, count);
            }
        }

        public void Clear()
        {
            lock (buffer)
            {
                buffer.Clear();
            }
        }
    }
}

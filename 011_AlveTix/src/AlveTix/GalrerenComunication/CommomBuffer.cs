/*
 * A byte FIFO built on List<byte> whose initial capacity acts as a hard size limit. EnQueue makes
 * room when the limit would be exceeded, either by discarding the oldest bytes or by clearing the
 * buffer first. DeQueue copies bytes out from the front and removes them. Each operation locks on
 * the list.
 */
using AlveTix;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveTix.GalrerenComunication
{
    [Obsolete]
    public class CommomBuffer
    {
        private readonly List<byte> buffer;
        public byte this[int index]
        {
            get
            {
                // An index past the end returns 0 instead of throwing.
                if (index < buffer.Count)
                {
                    return buffer[index];
                }
                else
                {
                    return 0;
                }
            }
        }
        public int Count
        {
            get
            {
                return buffer.Count;
            }
        }
        public int MaxLenght
        {
            get
            {
                // Because EnQueue keeps Count at or below the capacity given at construction, the
                // list never grows and this value stays fixed.
                return buffer.Capacity;
            }
        }
        public CommomBuffer(int maxLenght)
        {
            buffer = new List<byte>(maxLenght);
        }

        public void EnQueue(byte[] newBytes, int count, bool pushForward = true)
        {
            lock (buffer)
            {
                // A batch larger than the whole buffer empties it, and the new bytes are not
                // added.
                if (count > buffer.Capacity) //如果一下增加的字节数目超过缓冲最大长度
                {
                    buffer.Clear(); //让缓冲区为非空的做法不可取

                    return;
                }

                int sum = buffer.Count + count; //想要添加后总长度
                if (sum > buffer.Capacity)  //如果总长度超过缓冲最大长度
                {
                    if (pushForward) //如果推出旧元素
                    {
                        // Example: capacity 10, 8 stored, 4 arriving makes sum 12. pushForward
                        // drops the 2 oldest, leaving 10 bytes; otherwise the buffer is cleared
                        // and holds only the new 4.
                        int shouldLoseCount = sum - buffer.Capacity; //应该放弃的元素数目

                        buffer.RemoveRange(0, shouldLoseCount);  //放弃相应数目的元素
                    }
                    else //如果清空旧元素
                    {
                        buffer.Clear();
                    }
                }

                for (int index = 0; index < count; index++) //将新元素加入
                {
                    buffer.Add(newBytes[index]);
                }
            }
        }

        public int DeQueue(byte[] bytesBuffer, int offset, int count)
        {
            if (count <= 0)
            {
                return 0;
            }

            // Clamps to the bytes stored and to the room left after offset. Example: 5 stored,
            // array length 8, offset 6, request 4 gives 2.
            count = Math.Min(count, Math.Min(buffer.Count, bytesBuffer.Length - offset)); //确保count为真实有效

            lock (buffer)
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
                // Only count is clamped. List.GetRange returns a copy, so later queue changes
                // don't affect the result.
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

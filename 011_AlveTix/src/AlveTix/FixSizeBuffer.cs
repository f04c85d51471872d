/*
 * Keeps the most recent values in a fixed-capacity ring. AddValue writes at the slot given by a
 * running write count modulo the capacity, overwriting the oldest value once the ring is full. The
 * indexer and ToArray read back in oldest-to-newest order, starting from that same slot. ReSize
 * rebuilds the array at a new capacity and reorders wrapped contents so the oldest kept value sits
 * at slot 0. One lock object guards the array and the count, so the methods that take it do not
 * interleave.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace AlveTix
{
    /// <summary>
    /// 固定长度的循环缓冲区
    /// </summary>
    public class FixSizeBuffer<T>
    {
        /// <summary>
        /// Threshold for folding the write count back; it is set to twice the array length each
        /// time the buffer property is assigned, and only AddValue reads it.
        /// </summary>
        private int dBufferSize = 0;
        /// <summary>
        /// Assigned directly rather than through the buffer property, so dBufferSize stays 0 until
        /// ReSize assigns a new array; a constructor size of 1 matches this array, and ReSize
        /// returns without assigning.
        /// </summary>
        private T[] _buffer = new T[1];
        /// <summary>
        /// 用于对共享变量加锁
        /// </summary>
        protected readonly object locker = new object();
        /// <summary>
        /// 缓存区大小
        /// </summary>
        private int totalLen { get; set; } = 0;
        /// <summary>
        /// 实例化备份器
        /// </summary>
        public FixSizeBuffer(int buffer)
        {
            //buffer初始化大小
            ReSize(buffer);
        }
        /// <summary>
        /// 数据储存的buffer
        /// </summary>
        protected T[] buffer
        {
            get { return _buffer; }
            private set
            {
                _buffer = value;
                if (value != null)
                {
                    // Twice the capacity lets the count run a full lap past the capacity before
                    // AddValue subtracts one capacity from it.
                    dBufferSize = value.Length * 2;
                }
            }
        }
        /// <summary>
        /// 缓存数组大小
        /// </summary>
        public int BufferSize
        {
            get { return buffer.Length; }
        }

        /// <summary>
        /// 缓存数据的长度
        /// </summary>
        public int Length
        {
            get
            {
                lock (locker)
                {
                    // Once the count reaches the capacity the buffer is full, so the length is
                    // capped: 7 writes into 5 slots report 5.
                    return totalLen > buffer.Length ? buffer.Length : totalLen;
                }
            }
        }
        /// <summary>
        /// 0为缓存数据的最开始数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public T this[int index]
        {
            get
            {
                lock (locker)
                {
                    // Only the upper bound is checked, so indices up to capacity minus one are
                    // accepted before the buffer fills; slots not yet written return their current
                    // contents.
                    if (index > buffer.Length - 1)
                    {
                        throw new Exception("索引超出界限");
                    }
                    else
                    {
                        // Not yet wrapped: values sit in write order from slot 0, so the index
                        // maps straight through.
                        if (totalLen < buffer.Length)
                        {
                            return buffer[index];
                        }
                        else
                        {
                            // Wrapped: the oldest value sits at the next write slot, totalLen %
                            // capacity, so the index is added to that slot and wrapped. With
                            // capacity 5 and totalLen 6, index 0 maps to slot 1 and index 4 to
                            // slot 0.
                            int lastIndex_forStartData = totalLen + index;//最前面index所对应的在buffer的索引
                            int cycIndex = lastIndex_forStartData % buffer.Length;
                            return buffer[cycIndex];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 转换为数组，从缓存区的最开始位置到最后
        /// </summary>
        /// <returns></returns>
        public T[] ToArray()
        {
            lock (locker)
            {
                var r = new T[buffer.Length];
                // The oldest item begins at the next write slot once wrapped, else at slot 0.
                // The result always has full capacity, so before wrapping the tail slots hold
                // default values.
                int t_index = totalLen < buffer.Length ? 0 : totalLen % buffer.Length;
                if (buffer.Length - t_index > 0)
                {
                    Array.Copy(buffer, t_index, r, 0, buffer.Length - t_index);
                }
                if (t_index > 0)
                {
                    Array.Copy(buffer, 0, r, buffer.Length - t_index, t_index);
                }
                return r;
            }
        }
        /// <summary>
        /// 调整缓存size
        /// </summary>
        /// <param name="newBufferSize"></param>
        public void ReSize(int newBufferSize)
        {

            // Resizing to the current capacity leaves both the contents and the count untouched.
            if (BufferSize == newBufferSize)
            {
                return;
            }
            lock (locker)
            {
                if (buffer == null)
                {
                    buffer = new T[newBufferSize];
                    totalLen = 0;
                    return;
                }
                else if (totalLen == 0)
                {
                    if (newBufferSize == buffer.Length)
                    {
                        return;
                    }
                    // With nothing stored, a fresh empty array at the new size is enough.
                    buffer = new T[newBufferSize];
                    totalLen = 0;
                    return;
                }

                //已经有数据存在了
                T[] newData = new T[newBufferSize];
                // Growing: the new array always has room for every stored value.
                if (newBufferSize > buffer.Length)//扩大了
                {
                    //直接将数据搬过去就行
                    if (totalLen <= buffer.Length)
                    {
                        // Not wrapped: values already run from slot 0, so the first totalLen slots
                        // copy across in place.
                        if (totalLen > 0)
                            Array.Copy(buffer, newData, totalLen);
                        buffer = newData;
                    }
                    else
                    {
                        // Wrapped: count_first is the write slot, which equals the number of
                        // newest values at the array front, and count_last counts the older values
                        // after them. Copying the tail first and then the front puts them in age
                        // order, so [10,6,7,8,9] with totalLen 6 gives count_first 1 and a new
                        // array starting 6,7,8,9,10.
                        int count_first = totalLen % buffer.Length;
                        int count_last = buffer.Length - count_first;
                        ///要注意先copy后面的，再copy前面的
                        ///[10,11,12,13,14,8,9]时，修改成
                        ///14,8,9,10,11,12,13
                        if (count_last > 0)
                            Array.Copy(buffer, count_first, newData, 0, count_last);
                        if (count_first > 0)
                            Array.Copy(buffer, 0, newData, count_last, count_first);
                        buffer = newData;
                        // The count becomes the old capacity, which is below the new one, so the
                        // buffer reads as not yet wrapped and the next write lands just past the
                        // copied values.
                        totalLen = count_last + count_first;
                    }
                }
                else//缩小了
                {
                    // Shrinking an unwrapped buffer keeps the newest values: 4 stored values
                    // resized to 2 keep the third and the fourth, since start is 4 - 2 = 2.
                    if (totalLen <= buffer.Length)
                    {
                        int copyCount = Math.Min(totalLen, newBufferSize);
                        int start = totalLen - copyCount;
                        Array.Copy(buffer, start, newData, 0, copyCount);
                        buffer = newData;
                        totalLen = copyCount;
                    }
                    else
                    {
                        // Wrapped: the count_first newest values sit at the array front, and
                        // count_last is how many older values from the end of the old array still
                        // fit in front of them.
                        int count_first = totalLen % buffer.Length;
                        int count_last = newBufferSize - count_first;
                        // Worked case: [10,6,7,8,9] with totalLen 6 resized to 3 gives count_first
                        // 1 and count_last 2, so 8 and 9 go to slots 0 and 1 and 10 goes to slot
                        // 2, giving [8,9,10]. When more newest values exist than fit, the other
                        // branch keeps only the last newBufferSize of them from the front.
                        if (count_first <= newBufferSize)
                        {
                            //先把前面的copy出来，再把后面的copy出来
                            ///[0,1,2,3,6,7,8]时，copy成
                            ///3,6,7,8,0
                            if (count_first > 0)
                                Array.Copy(buffer, 0, newData, count_last, count_first);
                            if (count_last > 0)
                                Array.Copy(buffer, buffer.Length - count_last, newData, 0, count_last);

                        }
                        else
                        {
                            ///当新的buffer比前面的大时
                            ///[0,1,2,3,4,5]
                            ///copy成
                            ///4,5,0,1
                            Array.Copy(buffer, count_first - newBufferSize, newData, 0, newBufferSize);

                        }
                        buffer = newData;
                        // Setting the count to the new capacity marks the buffer full, so the next
                        // AddValue overwrites slot 0, which now holds the oldest kept value.
                        totalLen = newBufferSize;
                    }
                }
            }
        }

        /// <summary>
        /// 尾部添加新值，头部的值会被覆盖
        /// </summary>
        /// <param name="value"></param>
        public void AddValue(T value)
        {
            lock (locker)
            {
                // totalLen counts writes, so totalLen % capacity is the next slot and, once the
                // buffer is full, also the slot of the oldest value being overwritten.
                buffer[totalLen % buffer.Length] = value;
                totalLen++;
                // Subtracting one capacity bounds the count while keeping its remainder and
                // keeping it above the capacity. With capacity 5, the 11th write takes the count
                // to 11, which drops to 6, still pointing at slot 1.
                if (totalLen > dBufferSize)
                {
                    totalLen -= buffer.Length;
                }
            }
        }

        /// <summary>
        /// 测试
        /// </summary>
        public static void Test()
        {
            // Self-check that fills, wraps and resizes a buffer of doubles and asserts raw slot
            // contents along the way; Debug.Assert only runs in builds that define DEBUG, and the
            // slot contents are printed to the console.
            FixSizeBuffer<double> a = new FixSizeBuffer<double>(5);

            int i = 0;
            for (i = 0; i < 11; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            Debug.Assert(a.buffer[0] == 10);

            a.ReSize(3);
            Debug.Assert(a.buffer[0] == 8);
            Console.WriteLine(string.Join(",", a.buffer));
            a.ReSize(6);
            for (; i < 12; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            a.ReSize(7);
            Console.WriteLine(string.Join(",", a.buffer));
            for (; i < 19; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            a.ReSize(2);
            Debug.Assert(a.buffer[0] == 17);
            Console.WriteLine(string.Join(",", a.buffer));
            a.ReSize(5);
            for (; i < 24; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            Debug.Assert(a.buffer[0] == 22);
            a.ReSize(6);
            Console.WriteLine(string.Join(",", a.buffer));
            Debug.Assert(a.buffer[0] == 19);
            for (; i < 26; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            Debug.Assert(a.buffer[0] == 25);
            a.ReSize(4);
            Console.WriteLine(string.Join(",", a.buffer));
            a.ReSize(3);
            Console.WriteLine(string.Join(",", a.buffer));
            for (; i < 27; i++)
            {
                a.AddValue(i);
            }
            Console.WriteLine(string.Join(",", a.buffer));
            Debug.Assert(a.buffer[0] == 26);
            // ToArray reorders from the oldest value, so its first element differs from raw slot
            // 0.
            var arr = a.ToArray();
            Console.WriteLine(string.Join(",", arr));
            Debug.Assert(arr[0] == 24);

        }
        /// <summary>
        /// 清除所有数据
        /// </summary>
        public void Clear()
        {

            lock (locker)
            {
                // Only the count is reset; the slots keep their old values, and the next AddValue
                // writes to slot 0.
                totalLen = 0;
            }
        }
    }
}

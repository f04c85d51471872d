/*
 * Keeps a buffer of readings whose public operations all take the same lock object. Subclasses
 * decide which readings to keep through isDataOk and how to combine the kept readings into one
 * value through getAvgValue.
 */
using System;
using System.Collections.Generic;

namespace TsControl.Manager.TempPressureProvider
{
    public abstract class BaseSensorValueCalculator<T>
    {
        /// <summary>
        /// 数据缓存集合  同时有读写操作的时候需要加锁来访问
        /// </summary>
        private List<T> buffer = new List<T>(10);
        private readonly object bufferLocker = new object();

        public void AddToBuffer(T temp)
        {
            lock (bufferLocker)
            {
                // Readings rejected by isDataOk are dropped without any notice, so BufferCount
                // counts only accepted readings.
                if(isDataOk(temp))
                buffer.Add(temp);
            }
        }

        public int BufferCount { get { lock (bufferLocker) { return buffer.Count; } } }

        public T GetAvgValue()
        {
            lock (bufferLocker)
            {
                // The subclass receives the live list, not a copy, and works on it while the lock
                // is held.
                return getAvgValue(buffer);
            }
        }

        public void ClearBuffer()
        {
            lock (bufferLocker) { buffer.Clear(); }
        }

        /// <summary>
        /// 用来配置哪些数据及格
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        protected abstract bool isDataOk(T temp);


        protected abstract T getAvgValue(List<T> buffer);

        public Action<string> MsgBroadCast { get; set; }
    }

}

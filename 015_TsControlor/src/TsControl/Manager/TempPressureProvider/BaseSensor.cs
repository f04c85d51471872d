/*
 * Abstract sensor base that keeps no readings itself. Buffering, counting, clearing and averaging
 * all pass straight to the calculator that a subclass returns from ValueCalculator, so any locking
 * and filtering of data happen there.
 */
using System;
using System.ComponentModel;
using TsControlor;

namespace TsControl.Manager.TempPressureProvider
{
    public abstract class BaseSensor<T>
    {
        private string name;

        /// <summary>
        /// 保存传感器值缓存与值获取的类
        /// </summary>
        protected abstract BaseSensorValueCalculator<T> ValueCalculator { get; }

        public abstract void Dispose();

        /// <summary>
        /// 传感器的简称 
        /// </summary>
        public string Name
        {
            get { return name; }
            // Setting Name also overwrites Description, so a different Description must be
            // assigned after Name.
            protected set { name = value; Description = value; }
        }

        public string Description { get; set; }

        public Action<string, ISensor<T>> MsgBroadCast { get; set; }

        [Description("统计数据，如果及格，就返回统计数据，如果不及格，就去除不及格的数据")]
        protected T GetAvgValue()
        {
            // Whatever the calculator's getAvgValue does with an empty buffer also happens here.
            return ValueCalculator.GetAvgValue();
        }

        protected void AddToBuffer(T temp)
        {
            ValueCalculator.AddToBuffer(temp);
        }

        protected void ClearBuffer()
        {
            ValueCalculator.ClearBuffer();
        }

        protected int BufferCount
        {
            get { return ValueCalculator.BufferCount; }
        }
    }

}

/*
 * Pooled record of one received CAN frame: ID, eight data bytes, frame and ID kinds, and receive
 * time. Instances come only from Allocate, since the constructor is private. They go back through
 * Free, which IsCollected guards, so a second Free on the same object does nothing.
 */
using AlveTix.OtherModel;

using System;
using System.Linq;
using System.Text;

namespace AlveTix.GalrerenComunication.CAN
{
    public class DataFrame : IPoolObject<DataFrame>
    { 
        static ObjectPool<DataFrame> pool = new ObjectPool<DataFrame>(() => new DataFrame(), 6000);//对象池
        private DataFrame()
        {
            
        }
        public uint DataLenght { get; set; }
        /// <summary>
        /// 数据帧
        /// </summary>
        public byte[] Frame { get; } = new byte[8];
        /// <summary>
        /// 消息ID
        /// </summary>
        public uint ID { get; set; }
        public FrameType FrameType { get; set; }
        public ExternType ExternType { get; set; }
        public bool IsCollected { get; set; }
        /// <summary>
        /// 接收时标
        /// </summary>
        public DateTime ReceiveTime { get; set; }

        public static DataFrame Allocate()
        {
            return pool.Allocate();
        }

        /// <summary>
        /// Same layout as the send log line, except that bytes are joined by single spaces. The
        /// first DataLenght bytes are decoded as UTF-8, with CR and LF escaped separately.
        /// </summary>
        public override string ToString()
        {
            return string.Join("  ",
                    $"0x{ID:x2}",
                    FrameType == FrameType.数据帧 ? "数据帧" : "远程帧",
                    ExternType == ExternType.标准帧 ? "标准帧" : "扩展帧",
                    string.Join(" ", Frame.Select(t=>t.ToString("x2"))),
                    Encoding.UTF8.GetString(Frame, 0, (int)DataLenght).Replace("\r", "\\r").Replace("\n", "\\n"),
                    $"[{ReceiveTime:mm:ss:fff}]"

                    );
        }
        public void Free()
        {
            if (IsCollected)
            {
                return;
            }
            IsCollected = true;
            pool.Free(this);
        }

    }
}

/*
 * Holds a received CAN frame in a shared static pool of DataFrame objects created by a factory
 * with size 6000. Instances come from Allocate and go back through Free, which sets IsCollected so
 * that a second Free does nothing.
 */
using AlveTix.OtherModel;
using System;
using System.Linq;
using System.Text;

namespace AlveTix.GalrerenComunication.CAN
{
    public class DataFrame : IPoolObject<DataFrame>
    {
        static ObjectPool<DataFrame> pool = new ObjectPool<DataFrame>(() => { return new DataFrame(); }, 6000);
        public UInt32 DataLenght { get; set; }
        /// <summary>
        /// Always 8 bytes; DataLenght says how many of them are valid.
        /// </summary>
        public byte[] Frame { get; } = new byte[8];
        public UInt32 ID { get; set; }
        public FrameType FrameType { get; set; }
        public ExternType ExternType { get; set; }


        /// <summary>
        /// The private constructor forces callers to get instances through Allocate and the pool.
        /// </summary>
        private DataFrame() { }
        public DateTime ReceiveTime { get; set; }
        public static DataFrame Allocate()
        {
            return pool.Allocate();
        }

        public override string ToString()
        {
            // All 8 bytes are shown in hex, but only the first DataLenght bytes are decoded as
            // UTF-8 text, with CR and LF escaped separately.
            return string.Join("  ", new string[] {
                        $"0x{ID:x2}",
                        FrameType == FrameType.DataFrame? "数据帧" : "远程帧",
                        ExternType == ExternType.Standard? "标准帧" : "扩展帧",
                        string.Join(" ",Frame.Select(t=>t.ToString("x2"))),
                        Encoding.UTF8.GetString(Frame,0,(int)DataLenght).Replace("\r","\\r").Replace("\n","\\n"),
                        $"[{ ReceiveTime:mm:ss:fff}]"});
        }

        public void Free()
        {
            if (IsCollected) return;
            IsCollected = true;
            pool.Free(this);
        }
        public bool IsCollected { get; set; }
    }
}

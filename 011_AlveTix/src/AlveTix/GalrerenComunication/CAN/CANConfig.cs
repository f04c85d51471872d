/*
 * Holds the device and channel settings that CANCommunicator passes to the native calls: device
 * type and index, channel, acceptance code and mask, filter, timing registers and mode. Baudrate
 * is not stored. It is looked up from the Timing0/Timing1 pair through the CANTOT1 table, and
 * setting it rewrites both registers. SetValue copies settings into an existing instance, Clone
 * makes an independent copy, and IsDefference compares the fields that go into channel
 * initialization.
 */
using System;
using System.Collections.Generic;
using AlveTix.GalrerenComunication.Interface;

namespace AlveTix.GalrerenComunication.CAN
{
    public class CANConfig 
    {
        #region 定义常量
        public const int DEV_USBCAN = 3;
        public const int DEV_USBCAN2 = 4;
        /// <summary>
        /// Maps each bit rate to its (Timing0, Timing1) register pair; Baudrate reads and writes
        /// through this table.
        /// </summary>
        static public Dictionary<double, Tuple<byte, byte>> CANTOT1 { get; } = new Dictionary<double, Tuple<byte, byte>>()
        {
            {20,new Tuple<byte, byte>(0x18,0x1C) },
            {40,new Tuple<byte, byte>(0x87,0xFF) },
            {50,new Tuple<byte, byte>(0x09,0x1C) },
            {80,new Tuple<byte, byte>(0x83,0xFF) },
            {100,new Tuple<byte, byte>(0x04,0x1C) },
            {125,new Tuple<byte, byte>(0x03,0x1C) },
            {200,new Tuple<byte, byte>(0x81,0xFA) },
            {250,new Tuple<byte, byte>(0x01,0x1C) },
            {400,new Tuple<byte, byte>(0x80,0xFA) },
            {500,new Tuple<byte, byte>(0x00,0x1C) },
            {666,new Tuple<byte, byte>(0x80,0xB6) },
            {800,new Tuple<byte, byte>(0x00,0x16) },
            {1000,new Tuple<byte, byte>(0x00,0x14) },
            {33.33,new Tuple<byte, byte>(0x09,0x6F) },
            {66.66,new Tuple<byte, byte>(0x04,0x6F) },
            {83.33,new Tuple<byte, byte>(0x03,0x6F) },
        };
        #endregion
        #region 常用属性
        /// <summary>
        /// 设备类型
        /// </summary>
        public uint m_devtype { get; set; } = CANConfig.DEV_USBCAN2;
        /// <summary>
        /// A view over m_canind. The cast goes both ways, so setting either one changes the other.
        /// </summary>
        public CANChannel CANChannel
        {
            get { return (CANChannel)(int)m_canind; }
            set { m_canind = Convert.ToUInt32(value); }
        }
        public double Baudrate
        {
            get
            {
                // Searches the table for the entry whose pair matches both registers; the defaults
                // 0x03 and 0x1C give 125.
                foreach (var aV in CANTOT1)
                {
                    if (aV.Value.Item1 == this.Timing0 && aV.Value.Item2 == this.Timing1)
                    {
                        return aV.Key;
                    }
                }
                // Register pairs not in the table also read back as 125, even though the registers
                // keep their own values.
                return 125;
            }
            set
            {
                // A rate missing from the table, such as 300, throws KeyNotFoundException. The
                // double key must match exactly, so 33.33 works but 33.3 does not.
                var aV = CANTOT1[value];
                this.Timing0 = aV.Item1;
                this.Timing1 = aV.Item2;
            }
        }
        /// <summary>
        /// 设备序号
        /// </summary>
        public uint m_devind { get; set; } = 0;
        /// <summary>
        /// CAN通道值索引:0,1
        /// </summary>
        public uint m_canind { get; set; } = 0;
        /// <summary>
        /// CAN串口是否启用
        /// </summary>
        public bool IsUse { get; set; } = true;
        #endregion

        #region CAN初始化配置项
        /// <summary>
        /// 验收码
        /// </summary>
        public uint AccCode { get; set; } = BitConverter.ToUInt32(new byte[4], 0);
        /// <summary>
        /// 屏蔽码
        /// </summary>
        public uint AccMask { get; set; } = BitConverter.ToUInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0);
        /// <summary>
        /// 滤波方式
        /// </summary>
        public int Filter { get; set; } = 1;
        /// <summary>
        /// 定时器0
        /// </summary>
        public int Timing0 { get; set; } = 0x03;
        /// <summary>
        /// 定时器1
        /// </summary>
        public int Timing1 { get; set; } = 0x1C;
        /// <summary>
        /// 工作模式
        /// </summary>
        public int Mode { get; set; } = 0;
        #endregion

        #region CAN启动配置项
        /// <summary>
        /// 启动后是否只接收数据帧
        /// </summary>
        public bool OnlyReceiveDataFrame { get; set; } = false;
        
        #endregion

        public void SetValue(CANConfig config)
        {
            this.m_devtype = config.m_devtype;
            this.m_devind = config.m_devind;
            this.m_canind = config.m_canind;

            // Timing0 and Timing1 are copied right after this, so the source's raw register values
            // win even when they are not in the table.
            this.Baudrate = config.Baudrate;

            this.AccCode = config.AccCode;
            this.AccMask = config.AccMask;
            this.Filter = config.Filter;
            this.Timing0 = config.Timing0;
            this.Timing1 = config.Timing1;
            this.Mode = config.Mode;
            this.OnlyReceiveDataFrame = config.OnlyReceiveDataFrame;
            this.IsUse = config.IsUse;
        }
        public CANConfig Clone()
        {
            // Every property is a value type, so the copy shares no state with the original.
            return MemberwiseClone() as CANConfig;
        }

        public bool IsDefference(CANConfig config)
        {
            // Only the fields used for opening and initializing the device are compared; Baudrate
            // is covered by Timing0 and Timing1. OnlyReceiveDataFrame, IsUse, MinDataLength and
            // IsOnlyReceiveDataFrame are ignored.
            if (m_devtype != config.m_devtype||
                m_devind != config.m_devind ||
                m_canind != config.m_canind ||
               
                this.AccCode != config.AccCode ||
                this.AccMask != config.AccMask ||
                this.Filter != config.Filter ||
                this.Timing0 != config.Timing0 ||
                this.Timing1 != config.Timing1 ||
                this.Mode != config.Mode)
            {
                return true;
            }
            return false;
        }
        public short MinDataLength { get; set; } = 1;
        public bool IsOnlyReceiveDataFrame { get; set; } = true;
    }


}

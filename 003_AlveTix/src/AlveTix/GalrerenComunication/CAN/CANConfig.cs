/*
 * Settings for one CAN channel: which device and channel to open, acceptance code and mask, filter
 * mode, work mode and the two bit-timing register values. Baudrate is derived from Timing0 and
 * Timing1 through the CANTOT1 table in both directions, so changing one changes the other.
 * SetValue copies another configuration into this one, and Clone makes an independent copy.
 * IsDefference tells whether any setting sent to the device differs.
 */
using AlveTix.GalrerenComunication.Interface;

using System;
using System.Collections.Generic;

namespace AlveTix.GalrerenComunication.CAN
{
    public class CANConfig
    {
        /// <summary>
        /// 1.CAN接口卡设备类型。 USBCAN：3 USBCAN2：4 USBCAN-2E-U：21 USBCAN-4E-U：33
        /// </summary>
        public uint m_devtype { get; set; } = DEV_USBCAN2;//USBCAN2
        /// <summary>
        /// 2.设备索引号，当只有1个CAN卡时，索引号为0，CAN卡数量为2时，索引号才分别为0和1
        /// </summary>
        public uint m_devind { get; set; } = 0;
        /// <summary>
        /// 3.CAN通道号。USBCAN-2E只有一个CAN通道，但需注意，使用USBCAN-2E时，CANInd必须设为0; CAN1 CAN0
        /// </summary>
        public uint m_canind { get; set; } = 0;
        /// <summary>
        /// CAN通道
        /// </summary>
        public CANChannel CANChannel
        {
            get
            {
                // The channel enum takes the numeric channel index: m_canind 0 gives enum value 0,
                // and setting the enum stores its number back into m_canind.
                return (CANChannel)(int)m_canind;
            }
            set
            {
                m_canind = Convert.ToUInt32(value);
            }
        }
        public bool IsUse { get; set; } = true;


        /// <summary>
        /// 过滤器，布尔逻辑为与 
        /// </summary>
        public uint AccCode { get; set; } = System.BitConverter.ToUInt32(new byte[4], 0);
        /// <summary>
        /// 0 接受,1 不接受
        /// </summary>
        public uint AccMask { get; set; } = System.BitConverter.ToUInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0);
        /// <summary>
        /// 滤波
        /// </summary>
        public int Filter { get; set; } = 1;
        /// <summary>
        /// 位速率
        /// </summary>
        public int Timing0 { get; set; } = 3;
        /// <summary>
        /// The default pair 3 and 28 (0x03, 0x1C) is the CANTOT1 entry for 125 kbps.
        /// </summary>
        public int Timing1 { get; set; } = 28;

        /// <summary>
        /// 具体见：
        /// CAN波特率与SJA1000寄存器BTR0/BTR1的速率参数表
        /// 
        /// </summary>
        public static Dictionary<double, Tuple<byte, byte>> CANTOT1 { get; } = new Dictionary<double, Tuple<byte, byte>>()
        {
            { 20,new Tuple<byte, byte>(0x18, 0x1C)},
            { 40,new Tuple<byte, byte>(0x87, 0xFF)},
            { 50,new Tuple<byte, byte>(0x09, 0x1C)},
            { 80,new Tuple<byte, byte>(0x83, 0xFF)},
            { 100,new Tuple<byte, byte>(0x04, 0x1C)},
            { 125,new Tuple<byte, byte>(0x03, 0x1C)},
            { 200,new Tuple<byte, byte>(0x81, 0xFA)},
            { 250,new Tuple<byte, byte>(0x01, 0x1C)},
            { 400,new Tuple<byte, byte>(0x80, 0xFA)},
            { 500,new Tuple<byte, byte>(0x00, 0x1C)},
            { 666,new Tuple<byte, byte>(0x80, 0xB6)},
            { 800,new Tuple<byte, byte>(0x00, 0x16)},
            { 1000,new Tuple<byte, byte>(0x00, 0x14)},
            { 33.33,new Tuple<byte, byte>(0x09, 0x6F)},
            { 66.66,new Tuple<byte, byte>(0x04, 0x6F)},
            { 83.33,new Tuple<byte, byte>(0x03, 0x6F)}
        };

        /// <summary>
        /// 获取或设置正在使用的波特率，单位kbps
        /// </summary>
        public double Baudrate
        {
            get
            {
                // Linear search for the entry whose pair equals the current timing; an unlisted
                // pair reports 125. Example: Timing0 1 and Timing1 28 match 0x01/0x1C and return
                // 250.
                foreach (var entry in CANTOT1)
                {
                    if (entry.Value.Item1 == Timing0 && entry.Value.Item2 == Timing1)
                    {
                        return entry.Key;
                    }
                }
                return 125;
            }
            set
            {
                // Only the sixteen listed rates are accepted, as exact double keys. 33.33 works,
                // but 33.3 or 300 throws KeyNotFoundException from the indexer.
                var item = CANTOT1[value];
                this.Timing0 = item.Item1;
                this.Timing1 = item.Item2;

            }
        }

        /// <summary>
        /// 模式
        /// </summary>
        public int Mode { get; set; } = 0;


        /// <summary>
        /// MinDataLength and IsOnlyReceiveDataFrame are not copied and keep this object's values.
        /// </summary>
        public void SetValue(CANConfig config)
        {
            this.m_devtype = config.m_devtype;
            this.m_devind = config.m_devind;
            this.m_canind = config.m_canind;
            // The source's Baudrate is always a table key or 125, so this never throws. Timing0
            // and Timing1 are then copied directly, which keeps even an unlisted timing pair.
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

        /// <summary>
        /// 克隆当前对象
        /// </summary>
        /// <returns>复制后的CANConfig</returns>
        public CANConfig Clone()
        {
            // 使用MemberwiseClone()方法创建当前对象的浅拷贝
            // Every field is a value type, so the clone shares no state with the original.
            return MemberwiseClone() as CANConfig;
        }
        /// <summary>
        /// 判断两个设备参数是否发生了变化，若发生了变化则表示参数发生了变化
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public bool IsDefference(CANConfig config)
        {
            // Only values used to open and initialize the channel are compared; IsUse,
            // OnlyReceiveDataFrame, MinDataLength and IsOnlyReceiveDataFrame are ignored. Baudrate
            // needs no check because it follows from Timing0 and Timing1.
            return m_devtype != config.m_devtype ||
                        m_devind != config.m_devind ||
                        m_canind != config.m_canind ||
                        AccCode != config.AccCode ||
                        AccMask != config.AccMask ||
                        Filter != config.Filter ||
                        Timing0 != config.Timing0 ||
                        Timing1 != config.Timing1 ||
                        Mode != config.Mode;
        }
        #region 静态变量部分
        /// <summary>
        /// Device type codes matching the list in the m_devtype comment; the CANCommunicator
        /// constructor stores both in m_arrdevtype.
        /// </summary>
        public const int DEV_USBCAN = 3;
        public const int DEV_USBCAN2 = 4;
        #endregion

        /// <summary>
        /// This flag is separate from IsOnlyReceiveDataFrame below and has the opposite default;
        /// SetValue copies only this one.
        /// </summary>
        public bool OnlyReceiveDataFrame { get; set; } = false;

        /// <summary>
        /// 最短数据长度
        /// </summary>
        public short MinDataLength { get; set; } = 1;

        /// <summary>
        /// 是否只接收数据帧
        /// </summary>
        public bool IsOnlyReceiveDataFrame { get; set; } = true;
    }
}

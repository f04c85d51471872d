/*
 * Declares P/Invoke bindings into the native controlcan.dll. They cover opening, closing and
 * resetting a USB-CAN device and initialising, starting, clearing, sending on and receiving from
 * its channels, plus the structs those calls read or fill. Most calls name the device by type and
 * index, and calls that work on a channel also take a channel index. Each call returns a UInt32.
 * The listener and sender interfaces take frames as DataFrame or as VCI_CAN_OBJ.
 */
using AlveTix.GalrerenComunication.Interface;
using AlveTix.GalrerenComunication.CAN;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using QuariLor;

namespace AlveTix.GalrerenComunication.CAN
{
    /// <summary>
    /// Each method binds to the export of the same name, since no EntryPoint is given, so renaming
    /// a method breaks its binding. Struct arguments marked ref are passed by address, so the
    /// native side reads or writes the caller's struct directly.
    /// </summary>
    public static class CPPApi
    {
        // 指定类型设备
        // DevType： 设备类型
        // DevIndex： 设备索引
        // Reserved： 保留（通常为0）
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_OpenDevice(UInt32 DeviceType, UInt32 DeviceInd, UInt32 Reserved);
        
        // 指定类型设备
        // DevType： 设备类型
        // DevIndex： 设备索引
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_CloseDevice(UInt32 DeviceType, UInt32 DeviceInd);
        
        // 指定类型设备
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        // pInitConfig： 初始化参数
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_InitCAN(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd, ref VCI_INIT_CONFIG pInitConfig);
        
        // 指定类型设备
        // DevType： 设备类型
        // DevIndex： 设备索引
        // pInfo： 指向用来保存设备信息的结构的指针。
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_ReadBoardInfo(UInt32 DeviceType, UInt32 DeviceInd, ref VCI_BOARD_INFO pInfo);

        // 指定类型设备，指定通道的接收数据缓冲区中 数据帧数量。
        // 该函数不等待，立即返回。
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_GetReceiveNum(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd);

        // 指定类型设备，指定通道，清空缓冲区
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_ClearBuffer(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd);

        // 指定类型设备，指定通道，启动通道CAN
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_StartCAN(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd);

        // 指定类型设备，指定通道，重启动指定通道CAN
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_ResetCAN(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd);

        // 指定类型设备，指定通道，发送数据帧
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        // pSend： 发送的数据缓存区
        // Len： 缓冲区中待发送数据的个数
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_Transmit(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd, ref VCI_CAN_OBJ pSend, UInt32 Len);

        // 指定类型设备，指定通道，读接收次数
        // DevType： 设备类型
        // DevIndex： 设备索引
        // CANInd： can通道
        // pReceive：存放读取数据的缓存区
        // Len： 读取的数据个数
        // WaitTime： 等待时间，以毫秒为单位。
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_Receive(UInt32 DeviceType, UInt32 DeviceInd, UInt32 CANInd, ref VCI_CAN_OBJ pReceive, UInt32 Len, Int32 WaitTime);

        // 当执行此函数后，系统会自动搜索当前与电脑连接的USB-CAN接口设备
        // 如果被打开了设备具有相同的设备类型号和设备索引号，
        // 本函数会自动关闭该设备（等效于VCI_CloseDevice）,然后再次尝试打开设备
        // DevType：设备类型。
        // DevIndex：设备索引。比如当只有一个USB-CAN设备与计算机连接时，索引号为0；
        // 有两个设备连接时，两设备的索引号分别为0和1。
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_ConnectDevice(UInt32 DevType, UInt32 DevIndex);

        //USBCAN-2A、USBCAN-2C、USBCAN-2、USBCAN-E-U设备复位函数；
        // DevType: 设备类型。收值范围参见“设备类型定义”。
        // DevIndex：用零表示第一个USBCAN接口
        // Reserved：保留参数，通常为0。
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_UsbDeviceReset(UInt32 DevType, UInt32 DevIndex, UInt32 Reserved);

        /// <summary>
        /// Unlike the other calls it takes no device type or index, only the VCI_BOARD_INFO it
        /// fills by ref.
        /// </summary>
        [DllImport("controlcan.dll")]
        public static extern UInt32 VCI_FindUsbDevice2(ref VCI_BOARD_INFO pInfo);
    }

    /// <summary>
    /// Standard and Normal are both 0, so they compare equal and ToString on 0 may yield either
    /// name.
    /// </summary>
    public enum ExternType
    {
        Standard = 0,
        Normal = 0,
        Extend = 1
    }

    /// <summary>
    /// DataFrame and DATA are both 0 and can be used interchangeably; RemoteFrame is 1.
    /// </summary>
    public enum FrameType
    {
        DataFrame = 0,
        DATA = 0,
        RemoteFrame = 1
    }

    public interface ICANFrameListener
    {
        /// <summary>
        /// The listener is given the communicator the frame came from. The in modifier passes the
        /// frame by read-only reference.
        /// </summary>
        void ProcessFrame(CANCommunicator can, in DataFrame frame);
    }

    public interface ICANSender
    {
        /// <summary>
        /// ref passes the frame without a copy, in the same form that VCI_Transmit takes.
        /// </summary>
        CommonExecuteResult Send(ref VCI_CAN_OBJ sendobj);
    }

    /// <summary>
    /// Filled by VCI_ReadBoardInfo and VCI_FindUsbDevice2. The fixed buffers keep the 20-byte
    /// serial and 40-byte type fields inline, so field order and sizes must match the native
    /// layout.
    /// </summary>
    public unsafe struct VCI_BOARD_INFO
    {
        public UInt16 hw_Version;
        public UInt16 fw_Version;
        public UInt16 dr_Version;
        public UInt16 in_Version;
        public UInt16 irq_Num;
        public byte can_Num;
        public fixed byte str_Serial_Num[20];
        public fixed byte str_hw_Type[40];
        public fixed byte Reserved[8];
    }

    /// <summary>
    /// Passed by ref to VCI_Transmit and VCI_Receive. When Len is above 1, the ref must be the
    /// first of Len consecutive frames. The inline 8-byte Data buffer and the declared field order
    /// must stay as they are.
    /// </summary>
    public unsafe struct VCI_CAN_OBJ
    {
        public UInt32 ID;
        public UInt32 TimeStamp;
        public byte TimeFlag;
        public byte SendType;
        public byte RemoteFlag;
        public byte ExternFlag;
        public byte DataLen;
        public fixed byte Data[8];
        public fixed byte Reserved[3];
    }

    /// <summary>
    /// Read by VCI_InitCAN. It needs no unsafe context, but its sequential field order and widths
    /// still have to match the native side.
    /// </summary>
    public struct VCI_INIT_CONFIG
    {
        public UInt32 AccCode;
        public UInt32 AccMask;
        public UInt32 Reserved;
        public byte Filter;
        public byte Timing0;
        public byte Timing1;
        public byte Mode;
    }
}

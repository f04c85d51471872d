/*
 * Wraps a native CAN library (the CPPApi VCI_* calls) to open, initialize, start and transmit on
 * one CAN channel, and to hand received frames to registered listeners. Connect claims the device
 * through a static, lock-guarded table of open states keyed by device type, index and channel, so
 * channels that share one physical device do not close it under each other. Connect then
 * initializes the channel, sets m_bOpen, starts the base processing loop and starts a one-shot
 * read timer. Frames that reach the base loop go to ProcessFrame, which passes each one to every
 * listener under a lock and then returns it to the pool. DisConnect and Dispose undo these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

namespace AlveTix.GalrerenComunication.CAN
{
    public partial class CANCommunicator : AlveTix.OtherModel.APPTool.CommonProcessLoop<DataFrame>, ICANSender
    {
        /// <summary>
        /// Each native call reads the device type, index and channel from here at the moment it
        /// runs, so Connect, Send and DisConnect use whatever values Config holds at that time.
        /// </summary>
        public CANConfig Config { get; set; } = new CANConfig();
        /// <summary>
        /// 已打开状态
        /// 1 打开
        /// 0 关闭
        /// </summary>
        public uint m_bOpen { get; private set; } = 0;
        public VCI_CAN_OBJ[] m_recobj { get; } = new VCI_CAN_OBJ[1000];
        /// <summary>
        /// 设备类型数组
        /// </summary>
        public uint[] m_arrdevtype { get; } = new uint[20];
        /// <summary>
        /// With AutoReset off, Elapsed fires only once, 100 ms after each Start call.
        /// </summary>
        private Timer readTimmer = new Timer(100) { AutoReset = false };
        /// <summary>
        /// 查找usb设备返回值
        /// </summary>
        private VCI_BOARD_INFO[] boardInfos = new VCI_BOARD_INFO[50];

        public string InterfaceInfo { get; } = "CAN";

        public CANCommunicator()
        {
            // Only slots 0 and 1 get a device type; the other 18 slots stay zero.
            m_arrdevtype[0] = CANConfig.DEV_USBCAN;
            m_arrdevtype[1] = CANConfig.DEV_USBCAN2;
            readTimmer.Elapsed += ReadTimmer_Elapsed;
            // ProcessFrame becomes the base loop's action for each queued frame, and Connect
            // passes it to Start.
            base.ProcessAction = ProcessFrame;
        }
        #region 公共接口
        public void ClearReceiveBuff()
        {
        }

        /// <summary>
        /// Does nothing unless open. It releases this channel's device slot, clears the flag, and
        /// stops the timer and the base loop.
        /// </summary>
        public void DisConnect()
        {
            if (m_bOpen != 1)
            { return; }
            CloseDevice(this.Config.m_devtype, this.Config.m_devind, this.Config.CANChannel);
            m_bOpen = 0;

            readTimmer.Stop();

            this.Stop();
        }

        public uint FindUsbDevice(out VCI_BOARD_INFO[] vbi)
        {
            vbi = boardInfos;
            // The native call fills the shared boardInfos array in place, and the caller gets that same
            // array, not a copy.
            return CPPApi.VCI_FindUsbDevice2(ref boardInfos[0]);
        }

        public bool IsOpened
        {
            // The flag value 1 reads as true; the setter stores true as 1 and false as 0.
            get => m_bOpen == 1; private set => m_bOpen = Convert.ToUInt32(value);
        }
        /// <summary>
        /// 接收到帧
        /// </summary>
        /// <param name="frame"></param>
        private void ProcessFrame(DataFrame frame)
        {
            // Once the base loop reports closed, the frame is skipped and is not returned to the
            // pool here.
            if (IsClosed) return;
            lock (listenerLocker)
            {
                for (int i = 0; i < listeners.Count; i++)
                {
                    // Listeners run synchronously while the lock is held, so Regist and UnRegist
                    // on other threads wait until the whole dispatch finishes.
                    listeners[i].ProcessFrame(this, frame);
                }
                // The frame goes back to the pool once every listener has run, so a listener must
                // copy any bytes it wants to keep.
                frame.Free();
            }
        }

        private object listenerLocker = new object();
        private List<ICANFrameListener> listeners = new List<ICANFrameListener>();

        public void Regist(ICANFrameListener listener)
        {
            lock (listenerLocker)
            {
                // Duplicates are ignored, so registering the same listener twice still leaves one
                // entry.
                if (listeners.Contains(listener))
                    return;
                listeners.Add(listener);
            }
        }

        public void UnRegist(ICANFrameListener listener)
        {
            lock (listenerLocker)
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// One entry per device type, index and channel, recording whether that channel currently
        /// holds the device open.
        /// </summary>
        private class DeviceOpenState
        {
            public uint DeviceType { get; set; }
            public uint DeviceInd { get; set; }
            public bool IsOpened { get; set; }
            public Interface.CANChannel CANChannel { get; set; }
        }

        /// <summary>
        /// Static, so it is shared by every communicator in the process; all access locks on the
        /// list itself.
        /// </summary>
        private static System.Collections.Generic.List<DeviceOpenState> deviceLists = new List<DeviceOpenState>(2);


        /// <summary>
        /// A new entry starts as open when another channel of the same device is already open. For
        /// example, channel 0 opens device 4/0; channel 1 then gets an entry marked open and
        /// returns success without calling VCI_OpenDevice.
        /// </summary>
        private static QuariLor.CommonExecuteResult OpenDevice(uint deviceType, uint deviceInd, Interface.CANChannel cANChannel)
        {
            lock (deviceLists)
            {
                var deviceState = getDeviceOpenState(deviceType, deviceInd, cANChannel);
                if (deviceState.IsOpened)
                {
                    return QuariLor.CommonExecuteResult.Success;
                }
                // When the open fails, VCI_CloseDevice runs before the error is returned, and the
                // entry stays marked closed.
                if (CPPApi.VCI_OpenDevice(deviceType, deviceInd, 0) == 0)
                {
                    CPPApi.VCI_CloseDevice(deviceType, deviceInd);
                    return new QuariLor.CommonExecuteResult(new Exception("打开设备失败,请检查设备类型和设备索引号是否正确"));
                }
                deviceState.IsOpened = true;
                return QuariLor.CommonExecuteResult.Success;
            }
        }

        /// <summary>
        /// Callers must hold the deviceLists lock. If no entry exists for the channel, this creates
        /// and adds one.
        /// </summary>
        private static DeviceOpenState getDeviceOpenState(uint deviceType, uint deviceInd, Interface.CANChannel cANChannel)
        {
            DeviceOpenState res = null;
            bool devicOpened = false;
            foreach (var curInst in deviceLists)
            {
                if (curInst.DeviceType == deviceType && curInst.DeviceInd == deviceInd)
                {
                    // The accumulated flag matters only when no entry for this channel exists,
                    // because a match breaks out and is returned unchanged.
                    devicOpened = devicOpened || curInst.IsOpened;
                    if (curInst.CANChannel == cANChannel)
                    {
                        res = curInst;
                        break;
                    }
                }
            }
            if (res == null)
            {
                res = new DeviceOpenState() { DeviceInd = deviceInd, DeviceType = deviceType, IsOpened = devicOpened, CANChannel = cANChannel };
                deviceLists.Add(res);
            }
            return res;
        }

        /// <summary>
        /// The device is closed natively only when no other channel of it is still marked open. For
        /// example, with channels 0 and 1 open, closing 0 returns early, and closing 1 then calls
        /// VCI_CloseDevice.
        /// </summary>
        private static void CloseDevice(uint deviceType, uint deviceInd, Interface.CANChannel cANChannel)
        {
            lock (deviceLists)
            {
                DeviceOpenState deviceState = getDeviceOpenState(deviceType, deviceInd, cANChannel);
                if (!deviceState.IsOpened)
                {
                    return;
                }
                deviceState.IsOpened = false;

                if (deviceLists.FirstOrDefault((t) => { return t.DeviceType == deviceType && t.DeviceInd == deviceInd && t.IsOpened; }) != null)
                {
                    return;
                }
                CPPApi.VCI_CloseDevice(deviceType, deviceInd);
            }
        }
        /// <summary>
        /// 重连
        /// </summary>
        public QuariLor.CommonExecuteResult Connect()
        {
            // Calling Connect again while open succeeds without touching the device.
            if (IsOpened) return QuariLor.CommonExecuteResult.Success;
            var res = OpenDevice(Config.m_devtype, Config.m_devind, Config.CANChannel);
            if (!res.IsSuccess) return res;
            // Timing0, Timing1, Filter and Mode are cast to byte, so any bits above 0xFF are
            // dropped.
            VCI_INIT_CONFIG cANInit = new VCI_INIT_CONFIG()
            {
                AccCode = Config.AccCode,
                AccMask = Config.AccMask,
                Timing0 = (byte)Config.Timing0,
                Timing1 = (byte)Config.Timing1,
                Filter = (byte)Config.Filter,
                Mode = (byte)Config.Mode
            };
            // The device slot is keyed by CANChannel while this call uses m_canind. Both come from
            // the same m_canind value in CANConfig.
            if (CPPApi.VCI_InitCAN(Config.m_devtype, Config.m_devind, Config.m_canind, ref cANInit) != 1)
            {
                // On failure, this channel's claim on the device is released, so a later Connect
                // starts over.
                CloseDevice(Config.m_devtype, Config.m_devind, Config.CANChannel);
                return new QuariLor.CommonExecuteResult(new Exception("初始化设备失败"));
            }
            m_bOpen = 1;

            this.Start(ProcessAction);

            readTimmer.Start();
            return QuariLor.CommonExecuteResult.Success;
        }

        public QuariLor.CommonExecuteResult StartCAN()
        {
            // StartCAN returns success without any native call while not open. The error text
            // numbers channels from 1, so m_canind 0 reports "CAN1".
            if (IsClosed) return new QuariLor.CommonExecuteResult(new Exception("不能启动已关闭的CAN"));
            if (m_bOpen == 0)
                return QuariLor.CommonExecuteResult.Success;
            if (CPPApi.VCI_StartCAN(Config.m_devtype, Config.m_devind, Config.m_canind) == 0)
            {
                return new QuariLor.CommonExecuteResult(new Exception($"CAN{Config.m_canind + 1}通道启动失败"));
            }
            return QuariLor.CommonExecuteResult.Success;
        }

        public void ResetCAN()
        {
            if (m_bOpen == 0)
                return;
            CPPApi.VCI_ResetCAN(Config.m_devtype, Config.m_devind, Config.m_canind);
        }

        /// <summary>
        /// Optional callback. The log text is built only when a callback is set.
        /// </summary>
        public System.Action<CANCommunicator, string> SendLog { get; set; } = null;
        /// <summary>
        /// These shared static results are returned on every matching failure.
        /// </summary>
        private static QuariLor.CommonExecuteResult instrumetNoConnRes = new QuariLor.CommonExecuteResult(new Exception("CAN发送器：设备未连接"));
        private static QuariLor.CommonExecuteResult sendFailRes = new QuariLor.CommonExecuteResult(new Exception("CAN发送器：发送失败"));

        public unsafe QuariLor.CommonExecuteResult Send(ref VCI_CAN_OBJ sendobj)
        {
            if (this.m_bOpen == 0)
                return instrumetNoConnRes;
            // Sends exactly one frame per call (count 1); a return of 0 counts as failure and
            // nothing is logged.
            if (CPPApi.VCI_Transmit(Config.m_devtype, Config.m_devind, Config.m_canind, ref sendobj, 1) == 0)
            {
                return sendFailRes;
            }
            if (SendLog != null)
            {
                // Copies the 8 fixed data bytes out through a pinned pointer so they can be
                // formatted.
                byte[] canDataWrap = new byte[8];
                fixed (byte* p = sendobj.Data)
                {
                    canDataWrap[0] = *p;
                    canDataWrap[1] = *(p + 1);
                    canDataWrap[2] = *(p + 2);
                    canDataWrap[3] = *(p + 3);
                    canDataWrap[4] = *(p + 4);
                    canDataWrap[5] = *(p + 5);
                    canDataWrap[6] = *(p + 6);
                    canDataWrap[7] = *(p + 7);
                }
                // The log line holds the hex ID, the frame kinds, all 8 data bytes in hex whatever
                // DataLen is, the ASCII text of the first DataLen bytes with CRLF escaped, and the
                // time.
                string info = string.Join("  ", new string[] {
                        $"0x{sendobj.ID:x2}",
                        sendobj.RemoteFlag > 0? "远程帧" : "数据帧",
                        sendobj.ExternFlag > 0? "扩展帧" : "标准帧",
                        canDataWrap[0].ToString("x2"),
                        canDataWrap[1].ToString("x2"),
                        canDataWrap[2].ToString("x2"),
                        canDataWrap[3].ToString("x2"),
                        canDataWrap[4].ToString("x2"),
                        canDataWrap[5].ToString("x2"),
                        canDataWrap[6].ToString("x2"),
                        canDataWrap[7].ToString("x2"),
                        Encoding.ASCII.GetString(canDataWrap,0,(int)sendobj.DataLen).Replace("\r\n","\\r\\n"),
                        $"[{ DateTime.Now:mm:ss:fff}]"});
                SendLog?.Invoke(this, info);
            }
            return QuariLor.CommonExecuteResult.Success;
        }

        /// <summary>
        /// Resets the channel and releases its device slot before disposing the base loop. It then
        /// stops and drops the timer and clears all listeners.
        /// </summary>
        public override void Dispose()
        {
            var resetResult = CPPApi.VCI_ResetCAN(Config.m_devtype, Config.m_devind, Config.m_canind);
            CloseDevice(Config.m_devtype, Config.m_devind, Config.CANChannel); 
            base.Dispose();
            if (readTimmer != null)
            {
                readTimmer.Stop();
                readTimmer.Dispose();
                readTimmer = null;
            }
            lock (listenerLocker)
            {
                listeners.Clear();
            }
        }
        #endregion

        /// <summary>
        /// A shared static instance, separate from each communicator's own Config.
        /// </summary>
        public static CANConfig DefaultConfig { get; } = new CANConfig();

    }
}

/*
 * Holds the state of one CAN channel: its Config, the m_bOpen flag, receive and board-info
 * buffers, a one-shot read timer and the frame listeners. Received DataFrame objects reach
 * ProcessFrame through the base processing loop. ProcessFrame passes each frame to every
 * registered listener under listenerLocker, then returns it to the frame pool. Regist, UnRegist
 * and Dispose take the same lock, so the listener list cannot change during a dispatch.
 */
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication.Interface;

using QuariLor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

using Timer = System.Timers.Timer;

namespace AlveTix.GalrerenComunication.CAN
{
    public partial class CANCommunicator : AlveTix.OtherModel.APPTool.CommonProcessLoop<DataFrame>, ICANSender
    { 
        public CANConfig Config { get; set; } = new CANConfig();
         
        /// <summary>
        /// 0 when disconnected, 1 after a successful Connect; IsOpened reads and writes this same
        /// value.
        /// </summary>
        public uint m_bOpen { get; private set; } = 0;
        /// <summary>
        /// 收到的帧
        /// </summary>
        public VCI_CAN_OBJ[] m_recobj { get; } = new VCI_CAN_OBJ[1000];
        /// <summary>
        /// 设备类型数组
        /// </summary>
        public uint[] m_arrdevtype { get; } = new uint[20];

        /// <summary>
        /// 默认配置
        /// </summary>
        public static CANConfig DefaultConfig { get; } = new CANConfig();

        /// <summary>
        /// 激活后100ms读取一次
        /// </summary>
        Timer readTimmer = new Timer(100) { AutoReset = false };
        /// <summary>
        /// Filled by FindUsbDevice. The same array is handed to every caller, so a later search
        /// overwrites earlier results.
        /// </summary>
        private VCI_BOARD_INFO[] vbi2 = new VCI_BOARD_INFO[50];//用户缓冲区

        object listenerLocker = new object();
        List<ICANFrameListener> listeners = new List<ICANFrameListener>();
        public string InterfaceInfo { get; } = "CAN";

        public CANCommunicator()
        {
            // 3 and 4 are the values of CANConfig.DEV_USBCAN and DEV_USBCAN2.
            this.m_arrdevtype[0] = 3;
            this.m_arrdevtype[1] = 4;
            readTimmer.Elapsed += ReadTimmer_Elapsed;
            this.ProcessAction = ProcessFrame;

        }

        /// <summary>
        /// 清除接收缓冲区
        /// </summary>
        public void ClearReceiveBuff()
        {
        }

        /// <summary>
        /// Acts only when connected. It releases this channel's device claim, then clears the flag
        /// and stops the timer and the base loop. Unlike Dispose, it does not reset the channel.
        /// </summary>
        public  void DisConnect()
        {
            if (m_bOpen != 1)
                return;
            CloseDevice(Config.m_devtype, Config.m_devind, Config.CANChannel); 
            m_bOpen = 0;
            readTimmer.Stop();
            Stop();
        }

        #region 寻找usb设备
        /// <summary>
        /// 获取usb设备数量
        /// </summary>
        /// <returns></returns>
        public uint FindUsbDevice(out VCI_BOARD_INFO[] vbi)
        {
            vbi = vbi2;
            // Passes the first element by reference so the native call writes into the 50-element
            // buffer starting there.
            return CPPApi.VCI_FindUsbDevice2(ref vbi2[0]);
        }
        #endregion

        public bool IsOpened
        {
            get { return m_bOpen == 1; }
            private set
            {
                this.m_bOpen = Convert.ToUInt32(value);
            }
        }
        void ProcessFrame(DataFrame frame)
        {
            if (IsClosed)
            {
                return;
            }
            // Listeners get the frame only for the length of their call. It goes back to the pool
            // after the last one returns, so they must copy anything they keep.
            lock (listenerLocker)
            {
                for (int i = 0; i < listeners.Count; i++)
                {
                    listeners[i].ProcessFrame(this, in frame); 

                }
                frame.Free();
            }

        }
        public void Regist(ICANFrameListener listener)
        {
            lock (listenerLocker)
            {
                // Registering the same listener twice has no effect.
                if (listeners.Contains(listener))
                {
                    return;
                }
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




    }

}

/*
 * Sends frames and drives the connection lifecycle of one CAN channel, using the settings in
 * Config and the shared bookkeeping of OpenDevice and CloseDevice. Connect claims the device,
 * initializes the channel from Config, sets m_bOpen, then starts the base processing loop and the
 * read timer. StartCAN, ResetCAN and Send touch the hardware only while m_bOpen is 1. Send
 * transmits one frame and, when SendLog is set, formats a text line for it. Dispose resets the
 * channel, releases the device claim, then stops the timer and drops all listeners.
 */
using System;
using System.Linq;
using System.Text;

using AlveTix.GalrerenComunication.Interface;

using QuariLor;

namespace AlveTix.GalrerenComunication.CAN
{
    /// <summary>
    /// CAN发送器
    /// </summary>
    public partial class CANCommunicator
    {
        /// <summary>
        /// Both failure results are single static objects, returned by every failing Send of every
        /// instance.
        /// </summary>
        static CommonExecuteResult instrumetNoConnRes = new CommonExecuteResult(new Exception("CAN发送器：设备未连接"));
        static CommonExecuteResult sendRailRes = new CommonExecuteResult(new Exception("CAN发送器：发送失败"));

        /// <summary>
        /// 发送一帧CAN报文
        /// </summary>
        /// <param name="sendobj">要发送的CAN帧</param>
        public CommonExecuteResult Send(ref VCI_CAN_OBJ sendobj)
        {
            if (m_bOpen == 0)
            {
                return instrumetNoConnRes;
            }
            // Transmits exactly one frame (count 1); a return of 0 means nothing was sent.
            uint res = CPPApi.VCI_Transmit(Config.m_devtype, Config.m_devind, Config.m_canind, ref sendobj, 1);
            if (res == 0)
            {
                return sendRailRes;
            }
            if (SendLog != null)
            {
                // Pins the frame's data and copies its eight bytes into a managed array so they
                // can be formatted.
                byte[] data8 = new byte[8];
                unsafe
                {
                    fixed (byte* pData = sendobj.Data)
                    {
                        data8[0] = *pData;
                        data8[1] = *(pData + 1);
                        data8[2] = *(pData + 2);
                        data8[3] = *(pData + 3);
                        data8[4] = *(pData + 4);
                        data8[5] = *(pData + 5);
                        data8[6] = *(pData + 6);
                        data8[7] = *(pData + 7);
                    }
                }
                // The line holds the ID in hex (ID 26 prints as 0x1a), frame kind, ID kind, all
                // eight bytes in hex, and the first DataLen bytes as ASCII with CR LF shown as
                // \r\n. It ends with minutes:seconds:milliseconds.
                string data = string.Join("  ",
                    $"0x{sendobj.ID:x2}",
                    sendobj.RemoteFlag>0 ? "远程帧" : "数据帧",
                    sendobj.ExternFlag > 0 ? "扩展帧" : "标准帧",
                    data8[0].ToString("x2"),
                    data8[1].ToString("x2"),
                    data8[2].ToString("x2"),
                    data8[3].ToString("x2"),
                    data8[4].ToString("x2"),
                    data8[5].ToString("x2"),
                    data8[6].ToString("x2"),
                    data8[7].ToString("x2"),
                    Encoding.ASCII.GetString(data8, 0, (int)sendobj.DataLen).Replace("\r\n", "\\r\\n"),
                    $"[{DateTime.Now:mm:ss:fff}]"

                    );
                SendLog?.Invoke(this, data);
            }

            return CommonExecuteResult.Success;



        }


        #region 接口

        /// <summary>
        /// 打开设备
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult Connect()
        {
            // Already open: no second device claim and no re-initialization.
            if (IsOpened) return CommonExecuteResult.Success;

            var res = OpenDevice(Config.m_devtype, Config.m_devind, Config.CANChannel);
            if (!res.IsSuccess)
            {
                return res;
            }
            var config = new VCI_INIT_CONFIG();
            config.AccCode = Config.AccCode;
            config.AccMask = Config.AccMask;
            // Timing values are stored as int, but the init structure takes bytes, so only the low
            // byte is kept; the defaults 3 and 28 pass unchanged.
            config.Timing0 = (byte)Config.Timing0;
            config.Timing1 = (byte)Config.Timing1;
            config.Filter = (byte)Config.Filter;
            config.Mode = (byte)Config.Mode;

            // Any init result other than 1 releases this channel's claim, so the shared record
            // does not keep it marked open.
            if (CPPApi.VCI_InitCAN(Config.m_devtype, Config.m_devind, Config.m_canind, ref config) != 1)
            {
                CloseDevice(Config.m_devtype, Config.m_devind, Config.CANChannel);
                return new CommonExecuteResult(new Exception("初始化设备失败"));
            }
            // Connect does not call VCI_StartCAN; starting the channel is left to StartCAN.
            m_bOpen = 1;

            // ProcessAction was set to ProcessFrame in the constructor. The timer does not
            // auto-reset, so one Start gives one Elapsed after 100 ms.
            this.Start(ProcessAction);
            readTimmer.Start();
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 不推荐使用StartCAN函数,如果需要进行参数变化，最好ResetCAN->StatCAN
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult StartCAN()
        {
            if (IsClosed)
                return new CommonExecuteResult(new Exception("不能启动已关闭的CAN"));

            // Not connected counts as success, and nothing is started.
            if (this.m_bOpen == 0)
                return CommonExecuteResult.Success;

            if (CPPApi.VCI_StartCAN(Config.m_devtype, Config.m_devind, Config.m_canind) == 0)
            {
                // The message numbers channels from 1, so m_canind 0 reads as CAN1.
                return new CommonExecuteResult(new Exception($"CAN{Config.m_canind + 1}通道启动失败"));
            }
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 复位CAN通道
        /// </summary>
        public void ResetCAN()
        {
            // Resets the channel only while connected; the device stays open and m_bOpen is
            // unchanged.
            if (m_bOpen == 0)
                return;
            CPPApi.VCI_ResetCAN(Config.m_devtype, Config.m_devind, Config.m_canind);
        }
        /// <summary>
        /// Invoked synchronously by Send after each successful transmit, with the formatted line.
        /// </summary>
        public Action<CANCommunicator, string> SendLog { get; set; }
        #endregion

        public override void Dispose()
        {
            // Reset and release happen without checking m_bOpen; CloseDevice itself returns early
            // if this channel is not marked open.
            var res = CPPApi.VCI_ResetCAN(Config.m_devtype, Config.m_devind, Config.m_canind);
            CloseDevice(Config.m_devtype, Config.m_devind, Config.CANChannel);
            base.Dispose();
            if (readTimmer != null)
            {
                readTimmer.Stop();
                readTimmer.Dispose();
                readTimmer = null;
            }

            // Uses the same lock as ProcessFrame, so a frame already being dispatched finishes
            // before the list is cleared.
            lock (listenerLocker)
            {
                listeners.Clear();
            }
        }

    }
}

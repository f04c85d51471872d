/*
 * Polls the CAN card on a timer. Each tick reads, in one call, up to as many received frames as
 * the buffer holds, turns each into a DataFrame and queues it for processing.
 */
using System;
using System.Timers;

namespace AlveTix.GalrerenComunication.CAN
{
    public partial class CANCommunicator
    {
        /// <summary>
        /// 定时从CAN卡读取已接收的帧，放入处理队列（由ProcessFrame分发给监听者）
        /// </summary>
        private unsafe void ReadTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // When m_bOpen is 0 or IsClosed is true, the timer is not restarted, so polling stops
            // until something starts the timer again.
            if (m_bOpen == 0 || IsClosed)
            {
                return;
            }
            uint count = CPPApi.VCI_Receive(Config.m_devtype, Config.m_devind, Config.m_canind, ref m_recobj[0], (uint)m_recobj.Length, 100);
            // 0xFFFFFFFF表示读取失败
            if (count != 0xFFFFFFFF)
            {
                for (uint i = 0; i < count; i++)
                {
                    VCI_CAN_OBJ obj = m_recobj[i];
                    DataFrame frame = DataFrame.Allocate();
                    frame.IsCollected = false;
                    frame.ID = obj.ID;
                    frame.DataLenght = obj.DataLen;
                    frame.FrameType = obj.RemoteFlag == 0 ? FrameType.DataFrame : FrameType.RemoteFrame;
                    frame.ExternType = obj.ExternFlag == 0 ? ExternType.Standard : ExternType.Extend;
                    // All eight data bytes are copied whatever DataLen says; DataLenght carries
                    // the count separately.
                    for (int j = 0; j < 8; j++)
                    {
                        frame.Frame[j] = obj.Data[j];
                    }
                    // The stamp is the local time at which this tick processed the frame.
                    frame.ReceiveTime = DateTime.Now;
                    AddItemToProcessQueue(frame);
                }
            }
            // 定时器不自动重复，读完再启动
            readTimmer?.Start();
        }
    }
}

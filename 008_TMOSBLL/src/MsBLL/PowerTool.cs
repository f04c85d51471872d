/*
 * Shared base for instrument power tools: it holds the instrument in use, a retry limit derived
 * from it, and a message sink. Subclasses report progress by assigning Msg, which is forwarded to
 * MsgBroadCastEvent when a listener is set. Dispose detaches that listener.
 */
using QuariLor;
using System;
using TMOS_BLL.Model;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using TsControlor.Model;
using static System.Math;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 基于仪器的操作工具
    /// </summary>
    public abstract class PowerTool : IDisposable
    {
        public Action<string> MsgBroadCastEvent { get; set; }
        /// <summary>
        /// 指示正在使用的仪器
        /// </summary>
        private TMOSTS ts;
        public TMOSTS TS
        {
            get { return ts; }
            set
            {
                ts = value;
                if (value != null)
                {
                    // The retry limit follows the instrument's own setting but never exceeds 5,
                    // e.g. 8 gives 5 and 2 gives 2. Assigning null keeps the previous limit.
                    MaxTryPowerControlTime = Min((value.Instrument as Instrument).MaxTrySetPoonTime, 5);
                }
            }
        }
        protected string Msg
        {
            set
            {
                // Write-only: with no listener attached the message is dropped.
                MsgBroadCastEvent?.Invoke(value);
            }
        }


        /// <summary>
        /// 最大的重试次数
        /// </summary>
        public int MaxTryPowerControlTime { get; set; } = 3;



        public void Dispose()
        {
            MsgBroadCastEvent = null;
        }

    }
}

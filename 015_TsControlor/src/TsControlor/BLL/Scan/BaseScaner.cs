/*
 * Holds what every scanner shares: the station manager, the list of distance readings, a message
 * callback and a finish event that passes that list on. Subclasses add readings and call
 * risFinishMeasureEvent and risMsgBroadCast. The EnableGoon flag and GridWidth spacing are only
 * stored here.
 */
using System;
using System.Collections.Generic;
using TsControlor.BLL.MeasurePoints;
using TsControlor.Model;

namespace TsControlor.BLL.Scan
{
    public class BaseScaner
    {
        /// <summary>
        /// 一个过程完成之后继续向下运行，主要用于防止用户长时间没有发送中断信号，使下一步操作被强行执行导致意外
        /// </summary>
        bool enableGoon;
        /*测光测距数据集*/
        protected List<TsControlor.SDdata> SDdatas = new List<TsControlor.SDdata>();
        //反射器间距
        double gridWidth = 0.05;
        protected TsControlor.Manager.TSComunicationManager Ts;

        /// <summary>
        /// 完成测量事件
        /// </summary>
        public event Action<List<TsControlor.SDdata>> FinishMeasureEvent;
        protected void risFinishMeasureEvent()
        {
            if (this.FinishMeasureEvent != null)
            {
                this.FinishMeasureEvent(this.SDdatas);
            }
        }

        /// <summary>
        /// 广播消息
        /// </summary>
        public Action<string,object> MsgBroadCast { get; set; }
        /// <summary>
        /// Sends the message with this scanner as sender, and does nothing if no callback is set.
        /// </summary>
        protected void risMsgBroadCast(string msg)
        {
            if (this.MsgBroadCast != null)
                this.MsgBroadCast(msg, this);
        }

        /// <summary>
        /// 一个过程完成之后继续向下运行，主要用于防止用户长时间没有发送中断信号，使下一步操作被强行执行导致意外
        /// </summary>
        public bool EnableGoon
        {
            get { return enableGoon; }
            set { enableGoon = value; }
        }
        /// <summary>
        /// 间距，0.5m或者0.05m的
        /// </summary>
        public double GridWidth
        {
            get { return this.gridWidth; }
            set { this.gridWidth = value; }
        }

        /// <summary>
        /// Ignores its argument and sets a reflectorless mode on the Ts field, so Ts must be
        /// assigned before this is called.
        /// </summary>
        protected void SetReflector(TsControlor.Manager.TSComunicationManager CSS)
        {
            Ts.SetReflector(ReflectorDefine.REFLECTOR_LESS, false, true);
        }
    }
}

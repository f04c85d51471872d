/*
 * Reads the instrument ID through Ts. GetInstrumentId installs a success handler and a timeout
 * handler, then sends the request. If the request is accepted, it starts a timer with a
 * three-second response timeout; each tick requests station coordinates while the manager runs and
 * IsEnableGoonGetInstrumentId allows it. The success handler broadcasts the ID, notifies
 * DoAfterGetTsIdSuccess, then clears callbacks and stops. Timeouts are retried a limited number of
 * times before DoAfterInstrumentAbnormal is raised.
 */
using QuariLor;
using System;
using System.Threading;
using TsControlor.Manager;

namespace TsControlor.Sensor
{
    public class TsGetIdManager : BaseTsOperaManager, IOperaManager
    {
        /// <summary>
        /// 获取仪器编号后触发的委托
        /// </summary>
        public Action<TsGetIdManager> DoAfterGetTsIdSuccess { get; set; }
        /// <summary>
        /// 为true时，将在获取仪器编号成功后继续获取测站坐标
        /// </summary>
        public Func<bool> IsEnableGoonGetInstrumentId { get; set; }

        /// <summary>
        /// 释放委托
        /// </summary>
        private void releaseCallBack()
        {
            this.DoAfterInstrumentAbnormal = null;
            this.DoAfterGetTsIdSuccess = null;
            this.OnErrorMsgBroadCast = null;
            this.OnMsgBroadCast = null;
            this.IsEnableGoonGetInstrumentId = null;
        }
        /// <summary>
        /// 在仪器正常情况下获取它的编号
        /// </summary>
        public void GetInstrumentId()
        {
            //如果Ts未能实例化
            if (Ts == null)
            {
                return;
            }
            #region 设置仪器正常对Ts编号的相关委托
            //当获取仪器编号成功后
            Ts.DoAfterGetInstrumentID = delegate (TSComunicationManager css, string Id)
            {
                // A reply after Stop is ignored. Notifying comes before releaseCallBack because
                // releaseCallBack nulls DoAfterGetTsIdSuccess.
                if (this.IsStopped) return;
                this.OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Instrument5F53524DFormat", Id));
                this.DoAfterGetTsIdSuccess?.Invoke(this);
                //释放
                this.releaseCallBack();
                //结束本次Ts获取编号
                base.Stop();
            };
            Ts.DoAfterGetInstrumentIDTimeOut = this.GetIDAbormal;
            #endregion
            var res = Ts.GetInstrumentID(true);
            // A rejected request raises the abnormal callback and clears the callbacks, unless the
            // manager was already stopped.
            if (!res.IsSuccess)
            {
                if (this.IsStopped) return;
                this.DoAfterInstrumentAbnormal?.Invoke();
                releaseCallBack();
            }
            else
            {
                this.SecondsOfTsResponseTimeOut = 3;
                StartTimmer(() =>
                {
                    if (this.IsStopped) return false;
                    // A null gate lets the requests continue. A gate that returns false makes the
                    // tick return false without reporting anything.
                    if (this.IsEnableGoonGetInstrumentId != null
                    && !this.IsEnableGoonGetInstrumentId())
                        return false;

                    if (!this.Ts.GetStationCoord(true).IsSuccess)
                    {
                        DoAfterInstrumentAbnormal?.Invoke();
                        this.releaseCallBack();
                        return false;
                    }
                    return true;
                });
            }
        }

        private int getTime { get; set; }

        private void GetIDAbormal(TSComunicationManager manager)
        {
            // The first three timeouts each block the current thread for one second and resend the
            // request. The fourth timeout raises the abnormal callback and stops.
            this.getTime++;
            if (this.getTime > 3)
            {
                this.DoAfterInstrumentAbnormal?.Invoke();
                releaseCallBack();
                base.Stop();
            }
            else
            {
                Thread.Sleep(1000);
                if (!this.Ts.GetInstrumentID(true).IsSuccess)
                {
                    this.DoAfterInstrumentAbnormal?.Invoke();
                    releaseCallBack();
                    base.Stop();
                }
            }

        }

        /// <summary>
        /// Pause is a no-op here.
        /// </summary>
        public override void Pause()
        {
        }
    }
}

/*
 * Reads the station coordinates and height through Ts. GetStationCoordinate installs a success
 * handler and a timeout handler, sends the request and returns its result. If the request is
 * accepted, a timer with a three-second response timeout resends it on each tick while the manager
 * runs and IsEnableGoonGetStCoordinate allows it. The success handler broadcasts the coordinates,
 * passes them to DoAfterGetStationCoordSuccess and stops. Timeouts are retried a few times before
 * DoAfterInstrumentAbnormal fires.
 */
using QuariLor;
using System;
using System.Threading;
using TsControlor.Manager;

namespace TsControlor.Sensor
{
    public class TsGetStationCoordManager : BaseTsOperaManager, IOperaManager
    {
        /// <summary>
        /// 获取测站坐标成功后触发的委托
        /// </summary>
        public Action<TsGetStationCoordManager, Coordinate, double> DoAfterGetStationCoordSuccess { get; set; }
        /// <summary>
        /// 返回true时，才能在获取测站坐标成功后继续获取测站坐标H
        /// </summary>
        public Func<bool> IsEnableGoonGetStCoordinate { get; set; }

        /// <summary>
        /// Clears only the two delegates declared here. The success handler invokes its delegate
        /// before calling Stop, so the delegate is still set at that point.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            this.DoAfterGetStationCoordSuccess = null;
            this.IsEnableGoonGetStCoordinate = null;
        }

        /// <summary>
        /// 在正常的情况下获取仪器的测站坐标
        /// </summary>
        public CommonExecuteResult GetStationCoordinate()
        {
            // Without Ts the call returns a failed result instead of throwing.
            if (this.Ts == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("InstrumentNotSet")));
            }
            #region 设置仪器正常的相关委托
            //当获取仪器测站坐标成功后触发的相关信息
            Ts.DoAfterGetStationCoord = delegate (TSComunicationManager css, Coordinate coord, double stH)
            {
                if (this.IsStopped) return;
                this.OnMsgBroadCast?.Invoke(FormatHelper.GetWord("CurrentStationCoordSettingFormat", coord.E, coord.N, coord.Z, stH));
                //获取测站坐标成功后触发
                this.DoAfterGetStationCoordSuccess?.Invoke(this, coord, stH);
                //结束本次获取测站坐标
                this.Stop();
            };
            //超时的处理方式
            Ts.DoAfterGetStationCoordTimeOut = GetStCoordAbormal;

            //执行获取仪器分站坐标
            var cer = Ts.GetStationCoord(false);

            #endregion
            if (!cer.IsSuccess)
            {
                // If the manager is already stopped, the caller gets an end-of-operation result in
                // place of cer. Otherwise the abnormal callback fires and the manager stops.
                if (this.IsStopped) return new CommonExecuteResult(new Exception(FormatHelper.GetWord("EndOperation")));
                DoAfterInstrumentAbnormal?.Invoke();
                this.Stop();
            }
            else
            {
                this.SecondsOfTsResponseTimeOut = 3;
                this.StartTimmer(() =>
                {
                    if (this.IsStopped) return false;
                    if (this.IsEnableGoonGetStCoordinate != null
                    && !this.IsEnableGoonGetStCoordinate())
                        return false;
                    if (!this.Ts.GetStationCoord(false).IsSuccess)
                    {
                        this.DoAfterInstrumentAbnormal?.Invoke();
                        this.Stop();
                        return false;
                    }
                    return true;
                });
            }
            return cer;
        }

        private int getTime { get; set; }

        private void GetStCoordAbormal(TSComunicationManager manager)
        {
            // Same retry rule as the ID reader: the first three timeouts wait one second and
            // resend with true, and the fourth gives up.
            this.getTime++;
            if (this.getTime > 3)
            {
                this.DoAfterInstrumentAbnormal?.Invoke();
                this.Stop();
            }
            else
            {
                Thread.Sleep(1000);
                if (!this.Ts.GetStationCoord(true).IsSuccess)
                {
                    this.DoAfterInstrumentAbnormal?.Invoke();
                    this.Stop();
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

/*
 * Drives a leveling loop that alternates between commanding the pedestal to level and reading the
 * instrument's tilt, until both axes are under MaxTiltThreshold or a retry limit is reached.
 * StartSet masks the signal, starts a no-response timer and wires the instrument's angle
 * callbacks, then calls SetPedestal. Every pedestal outcome triggers Ts.GetAngle, and each reading
 * arrives in doAfterGetAngle or in the abnormal callbacks. Those callbacks either finish, give up,
 * or call SetPedestal again. Pedestal must be assigned before StartSet, and IsStopped from the
 * base class ends every branch.
 */
using QuariLor;
using System;
using System.ComponentModel;
using TsControlor.Sensor;
using TsControlor.CMD;
using System.Threading;

namespace TsControlor.Manager
{
    public class AutoLevelManager:  BaseTsOperaManager, IOperaManager
    {
        #region 设置
        /// <summary>
        ///最大容许倾斜
        /// </summary>
        public double MaxTiltThreshold { get; set; } = 2;
        /// <summary>
        /// 两次重复自检，相间的秒数
        /// </summary>
        [Description("重测间隔")]
        public int SecontsToReMeasure { get; set; } = 10;
        #endregion
        public AutoLevelManager()
        {
            Description = FormatHelper.GetWord("During_the_automatic_leveling_period");
        }
        /// <summary>
        /// 开始设置
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult StartSet()
        {
            //开始计时，超时返回错误
            Ts.MaskSignal();
            // The timer runs onMeasureTimeOut. The dip-angle gauge handler below stops this timer
            // and starts it again each time it retries.
            StartTimmer(onMeasureTimeOut);
            return StartSetPedestal();
        }

        /// <summary>
        /// Runs when the instrument has not responded. Once the manager is stopped it returns
        /// false. Otherwise it broadcasts a message naming Description and probes the instrument
        /// with GetAngle. It returns true if the probe succeeds; if the probe fails, it runs the
        /// connection-abnormal routine and returns false.
        /// </summary>
        private bool onMeasureTimeOut()
        {
            if (IsStopped)
                return false;

            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("The_instrument_has_no_response_for_a_period_of_time_foramt",Description));

            var re = Ts.GetAngle(true);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 完成设定后执行
        /// </summary>
        public Action OnFinishSetLevel { get; set; }

        public SouthPedestal Pedestal { get; set; }

        #region 开始设置基座
        /// <summary>
        /// Wires the instrument's angle callbacks before the first Set, so every reading, timeout
        /// or error in the pedestal loop reaches this manager. Timeouts and errors share one
        /// handler.
        /// </summary>
        CommonExecuteResult StartSetPedestal()
        {
            
            //测量角度时的超时回调
            Ts.DoAfterGetAngleTimeOut = doAfterGetAngleAbnormal;
            //测量角度时的异常回调
            Ts.DoAfterGetAngleAbnormal = doAfterGetAngleAbnormal;
            Ts.DoAfterGetAngle = doAfterGetAngle;
            Ts.DoAfterDip_Angle_Gauge= (TSComunicationManager cs, ExecuteResult er) => {
                OnWarningMsgBroadCast?.Invoke(ExecuteResultToString.ToFullExplainString(er));
                StopTimmer();
                StartTimmer(onMeasureTimeOut);
                SetPedestal();
            };
            //开始设定基座水平
            return SetPedestal();
        }
        /// <summary>
        /// 测量角度完成后的回调
        /// </summary>
        /// <param name="css"></param>
        private void doAfterGetAngle(TSComunicationManager css, AngleData ang)
        {
            if (IsStopped)
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("The_pedestal_setting_process_has_ended_prematurely"));
                return;
            }
            setLevelTime++;
            // Inclines are multiplied by 60 and compared as absolute values. For example,
            // LengthIncline -0.02 and CrossIncline 0.03 give 1.2 and 1.8, both under the default
            // 2, so leveling ends. Both axes must be strictly below the threshold.
            double lengthTilt = Math.Abs(ang.LengthIncline*60), crossTilt = Math.Abs(ang.CrossIncline*60);
            if (lengthTilt < MaxTiltThreshold && crossTilt < MaxTiltThreshold)
            {
                // Pedestal callbacks are cleared and the instrument stopped before Stop() and
                // OnFinishSetLevel, so no late pedestal event re-enters this loop.
                Pedestal.StopSet();
                Ts.StopMeasureAndMotor();
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("GetTiltAngleFormat", lengthTilt, crossTilt,MaxTiltThreshold));
                Stop();
                OnFinishSetLevel?.Invoke();
            }
            else
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("TiltOverFlowFormat", lengthTilt, crossTilt,MaxTiltThreshold));
                // setLevelTime counts every reading handled here. Once more than three have been
                // taken, an out-of-tolerance reading ends the loop as abnormal; before that,
                // leveling is tried again.
                if (setLevelTime > 3)
                {
                    Pedestal.StopSet();
                    Ts.StopMeasureAndMotor();
                    // Read into a local before Stop(), so the call after stopping uses the handler
                    // that was set beforehand.
                    var ac = DoAfterInstrumentAbnormal;
                    Stop();
                    OnFinishSetLevel?.Invoke();
                    ac?.Invoke();
                }
                else
                {
                    SetPedestal();
                }
            }
        }

        /// <summary>
        /// Points all three pedestal outcomes (finish, fail and timeout) at one handler that asks
        /// the instrument for an angle. Whatever the pedestal reports, the next step is decided by
        /// the angle callbacks. A failed Set is reported, handed to DoAfterInstrumentAbnormal, and
        /// returned to the caller.
        /// </summary>
        private CommonExecuteResult SetPedestal()
        {
            if (IsStopped)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("The_setting_process_has_been_closed")));
            Pedestal.OnSetFail = Pedestal.OnSetFinish = Pedestal.OnSetTimeOut = (p) =>
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("The_total_station_has_successfully_checked_and_set_up_automatic_leveling"));
                var getAngleRes = Ts.GetAngle(true);
                if (!getAngleRes.IsSuccess)
                {
                    OnMsgBroadCast?.Invoke(getAngleRes.ErrorMessage);
                }
            };
            var re = Pedestal.Set();
            if (!re.IsSuccess)
            {
                OnErrorMsgBroadCast?.Invoke(FormatHelper.GetWord("Automatic_leveling_base_communication_error"));
                DoAfterInstrumentAbnormal?.Invoke();
            }
            return re;
        }

        /// <summary>
        /// Reading counter compared against 3 in doAfterGetAngle.
        /// </summary>
        private int setLevelTime = 0;
        /// <summary>
        /// 测量角度时的异常回调
        /// </summary>
        /// <param name="css"></param>
        private void doAfterGetAngleAbnormal(TSComunicationManager css, ExecuteResult er)
        {
            if (IsStopped)
                return;
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("AbnormalAngleMeasureFormat", ExecuteResultToString.ToFullExplainString(er)));
            // After warning with the error's full text, the error follows the same retry path as a
            // timeout.
            doAfterGetAngleAbnormal(css);
        }

        /// <summary>
        /// 测量角度时的超时回调
        /// </summary>
        /// <param name="css"></param>
        void doAfterGetAngleAbnormal(TSComunicationManager css)
        {
            if (IsStopped)
                return;
            // getAngleTime counts failed or timed-out readings. The fourth one stops the pedestal
            // and instrument and runs DoAfterInstrumentAbnormal.
            getAngleTime++;
            if (getAngleTime > 3)
            {
                Pedestal.StopSet();
                Ts.StopMeasureAndMotor();
                var ac = DoAfterInstrumentAbnormal;
                Stop();
                ac?.Invoke();
            }
            else
            {
                // Blocks the calling thread for up to SecontsToReMeasure seconds and broadcasts
                // the remaining count each second. With the default 10 it announces 10 down to 1,
                // then requests a new angle. It stops counting early if the manager stops.
                int countdown = SecontsToReMeasure;
                while (!IsStopped && countdown>0)
                {
                    OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Distance_re_measurement_in_seconds_format", countdown--));
                     Thread.Sleep(1000);
                }
                Ts.GetAngle(true);
            }
        }

        private int getAngleTime = 0;
        #endregion
    }
}

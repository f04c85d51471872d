/*
 * Sends total-station commands for turning, distance tracking, reflector, battery, ATR, fine
 * adjust, bubble data, power, angle setting, face, station coordinates and distance through
 * CmdManager, and turns each asynchronous reply into calls on caller-set Action properties. Most
 * public methods share one pattern: return a disposed result if haveDisposed is set, send through
 * CmdManager with a private reply handler, then arm a timer with StartTimming and a timeout
 * handler. Each reply handler returns at once after disposal, otherwise calls StopTimming and
 * dispatches on the ExecuteResult to success, timeout, abnormal or more specific handlers. Every
 * handler calls the same StopTimming, whichever command armed the timer. TurnPositionSync wraps
 * the asynchronous turn in a polling wait.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 全站仪通讯管理者，实现了委托调用，用于状态、姿态获取等操作，根据TS的类型的不同会进行相应的调整。
    /// </summary>
    public abstract partial class TSComunicationManager : INotifyPropertyChanged
    {
        #region Fine Adjust
        /// <summary>
        /// Reply handler of the continuous distance loop while tracking. An OK reply hands the
        /// angles, distance and time to DoAfterGetSdWhileTracking and immediately requests the next
        /// reading with this same method as callback, so readings keep coming until a send or reply
        /// fails or the manager is disposed. Any non-OK result, or a failed resend, goes to
        /// onGetSdAbnormalWhileTracking.
        /// </summary>
        private void doAftetGetSdWhileTracking(ExecuteResult er, double har, double var, double sd, long time)
        {
            if (this.haveDisposed)
            {
                return;
            }
            // The timer armed for the previous request is stopped before the next request re-arms
            // it, so each reading gets its own timeout window.
            this.StopTimming();
            switch (er)
            {
                case ExecuteResult.OK:
                    DoAfterGetSdWhileTracking?.Invoke(har, var, sd, time);
                    // The timer is re-armed only when the send succeeded; a failed send goes
                    // straight to recovery instead of waiting for a timeout.
                    if (CmdManager.GetSdWhileTracking(doAftetGetSdWhileTracking).IsSuccess)
                    {
                        this.StartTimming(onGetSdAbnormalWhileTracking);
                    }
                    else
                    {
                        this.onGetSdAbnormalWhileTracking(this);
                    }

                    return;
            }
            onGetSdAbnormalWhileTracking(this);
        }
        /// <summary>
        /// Recovery step for a lost lock, also used as the timer callback of the tracking loop.
        /// DoAfterLockFailWhileTracking decides whether to continue: a null handler or a false
        /// return ends the loop. On true it resends Track; an OK track reply restarts the distance
        /// loop, while a failed reply comes back here, so recovery repeats for as long as the
        /// handler keeps returning true.
        /// </summary>
        private void onGetSdAbnormalWhileTracking(TSComunicationManager css)
        {
            var func = DoAfterLockFailWhileTracking;
            if (DoAfterLockFailWhileTracking == null)
            {
                return;
            }

            if (!func(this))
            {
                return;
            }

            // The lambda runs when the instrument answers Track; its OK branch mirrors the OK
            // branch of doAftetGetSdWhileTracking, so distance requests resume in the same way.
            CmdManager.Track(res =>
            {
                if (res != ExecuteResult.OK)
                {
                    onGetSdAbnormalWhileTracking(this);
                }
                else
                {
                    if (CmdManager.GetSdWhileTracking(doAftetGetSdWhileTracking).IsSuccess)
                    {
                        this.StartTimming(onGetSdAbnormalWhileTracking);
                    }
                    else
                    {
                        this.onGetSdAbnormalWhileTracking(this);
                    }
                }
            });
            // The timer is armed without checking the Track send result, so if no reply arrives
            // the timer re-enters this method and the handler is asked again.
            this.StartTimming(onGetSdAbnormalWhileTracking);
        }
        #endregion

        #region SetTurnToPosition
        /// <summary>
        /// 设置转到某方位角竖直角
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// 
        /// <returns></returns>
        public CommonExecuteResult TurnPosition(string har, string var, bool startTimingEvenIfSendFail = true)
        {
            // Sends a turn to horizontal and vertical angles given as strings; the reply goes to
            // doAfter_Turning. The timer receives the DoAfterTurningTimeOut value held at the
            // moment of the call, so a handler assigned later does not affect a turn already sent.
            // With the default true the timer is armed even when the send failed; TurnPositionSync
            // passes false.
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            // A null CmdManager makes this call throw.
            CommonExecuteResult er = CmdManager.SetTurnToPosition(har, var, doAfter_Turning);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterTurningTimeOut);
            }
            return er;
        }
        /// <summary>
        /// 设置转到某个角度
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <returns></returns>
        public CommonExecuteResult TurnPositionSync(string har, string var)
        {
            // Blocking form of TurnPosition. It refuses with TsBusyExecuteResult when IsBusy
            // reports a running operation, installs three callbacks that write local flags, sends
            // the turn, then polls. A timeout yields TSExecutionTimeoutResult, an abnormal reply
            // yields the send result flipped to failure, and an OK finish returns the send result
            // unchanged.
            if (IsBusy())
            {
                return TsBusyExecuteResult;
            }
            // isWaiting is cleared by whichever of the three callbacks fires first; the flags are
            // captured locals written from the callbacks and read by the polling loop below.
            bool isWaiting = true;
            bool timedOut = false;
            ExecuteResult? abnormal = null;
            // These assignments replace any callbacks the caller set earlier, and they are not
            // restored after this method returns. They are set before sending so that the timer
            // and an early reply both use them.
            this.DoAfterTurningTimeOut = (ts) =>
            {
                timedOut = true;
                isWaiting = false;
            };

            this.DoAfterTurnPositionAbnormal = (ts, er) =>
            {
                abnormal = er;
                isWaiting = false;
            };

            this.DoAfterFinishTurning = (ts) =>
            {
                isWaiting = false;
            };
            // Passing false means a failed send arms no timer, and the method returns that failure
            // at once instead of waiting.
            CommonExecuteResult res = TurnPosition(har, var, false);
            if (!res.IsSuccess)
            {
                return res;
            }
            else
            {
                // Polling ends when a callback clears isWaiting or the manager is disposed; with
                // 300 ms sleeps, a turn that finishes after 1 s is noticed at most about 300 ms
                // later. If disposal ends the loop with no flag set, the successful send result is
                // returned as is.
                while (!haveDisposed && isWaiting)
                {
                    Thread.Sleep(300);
                }
                if (timedOut)
                {
                    // doAfter_Turning also routes NAK and the two position-not-reached results to
                    // DoAfterTurningTimeOut, so those replies end here as a timeout rather than as
                    // abnormal.
                    res = TSExecutionTimeoutResult;
                }
                else if (abnormal.HasValue)
                {
                    // The send result object is changed in place: it is marked failed and given an
                    // exception whose message is the full explanation of the abnormal
                    // ExecuteResult.
                    res.IsSuccess = false;
                    res.InnerException = new Exception(ExecuteResultToString.ToFullExplainString(abnormal.Value));
                }
                return res;
            }
        }
        /// <summary>
        /// 设置转到某方位角竖直角
        /// </summary>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <returns></returns>
        public CommonExecuteResult TurnPosition(Double har, Double var, bool startTimingEvenIfSendFail = true)
        {
            // Same as the string overload but with numeric angles; timing follows the same
            // startTimingEvenIfSendFail rule.
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            CommonExecuteResult er = CmdManager.SetTurnToPosition(har, var, doAfter_Turning);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterTurningTimeOut);
            }
            return er;
        }
        /// <summary>
        /// 设置顺时针时能够自动补偿的转到某方位角竖直角，这会避免掉Turn时可能会慢慢偏离的方向
        /// </summary>
        /// <param name="varCW"></param>
        /// <param name="targerHar"></param>
        /// <param name="targetVar"></param>
        /// <param name="nowHar"></param>
        /// <param name="nowVar"></param>
        /// <returns></returns>
        public CommonExecuteResult TurnPositionCW(bool varCW, double targerHar, double targetVar, double nowHar, double nowVar, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            // Both the target and the current angles are passed together with varCW, and
            // CmdManager builds the clockwise turn from them; replies and timeouts use the same
            // doAfter_Turning and DoAfterTurningTimeOut as a plain turn.
            CommonExecuteResult er = (CmdManager).SetHarCW(varCW, targerHar, targetVar, nowHar, nowVar, doAfter_Turning);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterTurningTimeOut);
            }
            return er;
        }
        /// <summary>
        /// 设置逆时针时能够自动补偿的转到某方位角竖直角，这会避免掉Turn时可能会慢慢偏离的方向
        /// </summary>
        /// <param name="varCW"></param>
        /// <param name="targerHar"></param>
        /// <param name="targetVar"></param>
        /// <param name="nowHar"></param>
        /// <param name="nowVar"></param>
        /// <returns></returns>
        public CommonExecuteResult TurnPositionAC(bool varCW, double targerHar, double targetVar, double nowHar, double nowVar, bool startTimingEvenIfSendFail = true)
        {
            // Counterpart of TurnPositionCW through SetHarAC; on disposal it returns
            // HaveDisposedRes instead of building a new result.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.SetHarAC(varCW, targerHar, targetVar, nowHar, nowVar, doAfter_Turning);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterTurningTimeOut);
            }
            return er;
        }
        /// <summary>
        /// 设置方向后执行
        /// </summary>
        /// <param name="ER"></param>
        private void doAfter_Turning(ExecuteResult ER)
        {
            // Shared reply handler of every turn command and of ChangeFace. After stopping the
            // timer, it maps NAK to the timeout handler and OK to DoAfterFinishTurning.
            // Dip_Angle_Gauge and the two Leica position results go to their own handlers when
            // set. Everything else goes to DoAfterTurnPositionAbnormal.
            if (this.haveDisposed)
            {
                return;
            }
            this.StopTimming();
            switch (ER)
            {
                case ExecuteResult.NAK:
                    this.DoAfterTurningTimeOut?.Invoke(this);
                    break;
                case ExecuteResult.OK:
                    if(DoAfterFinishTurning!=null)
                    {
                        this.DoAfterFinishTurning(this);
                    }
                    break;
                // When DoAfterDip_Angle_Gauge is set, DoAfterTurnPositionAbnormal is not called
                // for this result.
                case ExecuteResult.Dip_Angle_Gauge:
                    if(DoAfterDip_Angle_Gauge!=null)
                    {
                        DoAfterDip_Angle_Gauge(this, ER);
                    }
                    else
                    {
                        this.DoAfterTurnPositionAbnormal?.Invoke(this, ER);
                    }
                    break;
                // A position not reached is treated like a timeout when a timeout handler exists,
                // and falls back to the abnormal handler otherwise.
                case ExecuteResult.Leica_Position_Not_Exactly_Reached:
                case ExecuteResult.Leica_Position_Not_Reached:


                    if (this.DoAfterTurningTimeOut != null)
                    {
                        this.DoAfterTurningTimeOut(this);
                    }
                    else
                    {
                        this.DoAfterTurnPositionAbnormal?.Invoke(this, ER);
                    }
                    break;
                default:
                    this.DoAfterTurnPositionAbnormal?.Invoke(this, ER);
                    break;
            }
        }
        /// <summary>
        /// Called through the timer armed in the turn methods and by doAfter_Turning for NAK and
        /// position-not-reached replies.
        /// </summary>
        public Action<TSComunicationManager> DoAfterTurningTimeOut { get; set; }
        /// <summary>
        /// Called only on an OK reply to a turn or face change.
        /// </summary>
        public Action<TSComunicationManager> DoAfterFinishTurning { get; set;}

        /// <summary>
        /// 改变正倒镜
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult ChangeFace(bool startTimingEvenIfSendFail = true)
        {
            // Face change reuses doAfter_Turning and DoAfterTurningTimeOut, so handlers set for
            // turning also receive its outcome.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.SetChangeFace(doAfter_Turning);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterTurningTimeOut);
            }
            return er;
        }
        #endregion

        #region KeepTurn
        /// <summary>
        /// 持续左旋转
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult KeepTurningLeft(Action<ExecuteResult> onError)
        {
            // Continuous turns arm no timer and do not touch the turning callbacks; error results
            // are handed to CmdManager through onError, and the call returns CmdManager's result
            // directly.
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            return CmdManager.KeepTurningLeft(onError);
        }

        /// <summary>
        /// 持续右转
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult KeepTurningRight(Action<ExecuteResult> onError)
        {
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            return CmdManager.KeepTurningRight(onError);
        }
        /// <summary>
        /// 持续上转
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult KeepTurningUp(Action<ExecuteResult> onError)
        {
            if (haveDisposed)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));
            }
            return CmdManager.KeepTurningUp(onError);
        }
        /// <summary>
        /// 持续下转
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult KeepTurningDown(Action<ExecuteResult> onError)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            return CmdManager.KeepTurningDown(onError);
        }
        public CommonExecuteResult StopTurning()
        {
            // Sends the stop directly and returns CmdManager's result; no timer or callback is
            // involved.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            return CmdManager.StopTurning();
        }
        /// <summary>
        /// 在设置方位角竖直角出现异常后执行
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterTurnPositionAbnormal { get; set; }
        #endregion
        #region SetReflector
        /// <summary>
        /// 设置当前棱镜常数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetReflector(ReflectorDefine reflector, bool autoSetATR,bool startTimingEvenIfSendFail)
        {
            // CurrentReflector is assigned before the reply without raising PropertyChanged, so it
            // holds the requested reflector even if the instrument later rejects it.
            // doAfterSetReflector assigns it again and notifies only on OK.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }

            CurrentReflector = reflector;
            var er = CmdManager.SetRefectorConst(reflector, autoSetATR, doAfterSetReflector);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterSetReflectorTimeOut);
            }
            
            return er;
        }

        /// <summary>
        /// 设置无棱镜模式
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetRefletorless(bool startTimingEvenIfSendFail=true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }

            // Reflectorless mode always passes true for autoSetATR and leaves CurrentReflector
            // alone until an OK reply arrives.
            var er = CmdManager.SetRefectorConst(ReflectorDefine.REFLECTOR_LESS, true, doAfterSetReflector);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterSetReflectorTimeOut);
            }
            
            return er;
        }

        /// <summary>
        /// 在设置棱镜常数后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetReflectorSuccess { get; set; }
        /// <summary>
        /// 在设置棱镜常数出现失败后执行
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterSetReflectorAbnormal { get; set; }
        /// <summary>
        /// 设置棱镜常数超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetReflectorTimeOut { get; set; }

        /// <summary>
        /// 获取或设置当前棱镜常数
        /// </summary>
        public ReflectorDefine CurrentReflector { get; set; }
        /// <summary>
        /// 设置当前棱镜常数后执行
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="reflector"></param>
        private void doAfterSetReflector(ExecuteResult Data, TsControlor.Model.ReflectorDefine reflector)
        {
            // On OK, the reflector carried by the reply becomes CurrentReflector, followed by a
            // PropertyChanged notification and then DoAfterSetReflectorSuccess. NAK is treated as
            // a timeout; any other result goes to DoAfterSetReflectorAbnormal.
            if (haveDisposed)
            {
                return;
            }

            StopTimming();
            switch (Data)
            {
                case ExecuteResult.NAK:
                    this.DoAfterSetReflectorTimeOut?.Invoke(this);
                    break;
                case ExecuteResult.OK:
                    CurrentReflector = reflector;
                    risPropertyChanged(nameof(CurrentReflector));
                    if(DoAfterSetReflectorSuccess!=null)
                    {
                        DoAfterSetReflectorSuccess.Invoke(this);
                    }

                    break;
                default:
                    DoAfterSetReflectorAbnormal?.Invoke(this, Data);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// 获取或设置一个浮点数，代表当前电池剩余电量
        /// </summary>
        public double BatteryRemainPercentage
        {
            get
            {
                return batteryRemainPercentage;
            }
            // Because the setter is private, only a reply in this class changes the value; each
            // assignment raises PropertyChanged even when the number is unchanged.
            private set
            {
                batteryRemainPercentage = value;
                risPropertyChanged(nameof(BatteryRemainPercentage));
            }
        }


        /// <summary>
        /// Requests the battery level; the reply arrives in doAfterGetPowerPercentage, and the
        /// timer holds DoAfterGetPowerPercentageTimeOut as it was at send time.
        /// </summary>
        public CommonExecuteResult GetBatteryInfo(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetPowerPercentage(doAfterGetPowerPercentage);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterGetPowerPercentageTimeOut);
            }
            return er;
        }


        private void doAfterGetPowerPercentage(double precent, ExecuteResult Data)
        {
            if (haveDisposed)
            {
                return;
            }
            StopTimming();
            switch (Data)
            {
                case ExecuteResult.OK:
                    // The value is stored through the property, so listeners get a change
                    // notification before DoAfterGetPowerPercentage runs with the same number. A
                    // non-OK result leaves the last stored percentage unchanged.
                    BatteryRemainPercentage = precent;
                    if (DoAfterGetPowerPercentage != null)
                    {
                        DoAfterGetPowerPercentage.Invoke(this, precent);
                    }
                    break;
                default:
                    // This abnormal handler receives no ExecuteResult, unlike most abnormal
                    // handlers here.
                    DoAfterGetPowerPercentageAbormal?.Invoke(this);
                    break;
            }
        }

        /// <summary>
        /// 要求返回电量时，返回电量数据后执行
        /// </summary>
        public Action<TSComunicationManager, double> DoAfterGetPowerPercentage { get; set; }
        /// <summary>
        /// 要求返回电量时，超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetPowerPercentageTimeOut { get; set; }
        /// <summary>
        /// 要求返回电量时，出现异常后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetPowerPercentageAbormal { get; set; }

        /// <summary>
        /// Sends the ATR on/off state. Only OK reaches DoAfterSetUserAtrState; every other result
        /// goes to DoAfterSetUserAtrStateAbnormal with its code.
        /// </summary>
        public CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.SetUserAtrState(ON_OFF_TYPE, doAfterSetUserAtrState);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterSetUserAtrStateTimeOut);
            }
            return er;
        }
        private void doAfterSetUserAtrState(ExecuteResult Data)
        {
            if (haveDisposed)
            {
                return;
            }

            StopTimming();
            switch (Data)
            {
                case ExecuteResult.OK:
                    if(DoAfterSetUserAtrState!=null)
                    {
                        DoAfterSetUserAtrState.Invoke(this);
                    }
                    break;
                default:
                    DoAfterSetUserAtrStateAbnormal?.Invoke(this, Data);
                    break;
            }
        }
        /// <summary>
        /// 设置ATR后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetUserAtrState { get; set; }
        /// <summary>
        ///设置ATR后超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetUserAtrStateTimeOut { get; set; }
        /// <summary>
        /// 设置ATR后出现异常后执行
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterSetUserAtrStateAbnormal { get; set; }

        #region FineAdjust

        /// <summary>
        /// Starts fine adjustment; the timer and an ExecutionTimeOut reply from the instrument both
        /// end in DoAfterGetFineAdjustTimeOut.
        /// </summary>
        public CommonExecuteResult FineAdjust(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.FineAdjust(doAfterFineAdjust);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterGetFineAdjustTimeOut);
            }
            return er;
        }

        /// <summary>
        /// Specific handlers take precedence and fall back to DoAfterGetFineAdjustAbnormal when
        /// null, so a caller that sets only the abnormal handler still sees every failure. Example:
        /// a No_Target_Found reply with DoAfterFineAdjustTargetNoFound unset reaches
        /// DoAfterGetFineAdjustAbnormal with No_Target_Found.
        /// </summary>
        private void doAfterFineAdjust(ExecuteResult er)
        {
            if (this.haveDisposed)
            {
                return;
            }

            StopTimming();
            switch (er)
            {
                case ExecuteResult.Inadequate_environment_conditions:
                    if (DoAfterFindAdjustInadequateEnvironmentConditions != null)
                    {
                        DoAfterFindAdjustInadequateEnvironmentConditions.Invoke(this);
                    }
                    else
                    {
                        DoAfterGetFineAdjustAbnormal?.Invoke(this, er);
                    }
                    break;
                case ExecuteResult.ExecutionTimeOut:
                    if (DoAfterGetFineAdjustTimeOut != null)
                    {
                        DoAfterGetFineAdjustTimeOut.Invoke(this);
                    }
                    else
                    {
                        DoAfterGetFineAdjustAbnormal?.Invoke(this, er);
                    }
                    break;

                // Four ATR and target-acquisition failures share one handler, which receives the
                // exact result so the caller can tell them apart.
                case ExecuteResult.Leica_ATR_Not_Available:
                case ExecuteResult.No_Target_Found:
                case ExecuteResult.Leica_Error_In_Target_Acquisition:
                case ExecuteResult.Leica_ATR_Calibration_Failed:
                    if(DoAfterFineAdjustTargetNoFound!=null)
                    {
                        DoAfterFineAdjustTargetNoFound(this, er);
                    }
                    else
                    {
                        DoAfterGetFineAdjustAbnormal?.Invoke(this, er);
                    }
                    break;
                case ExecuteResult.OK:
                    if (DoAfterGetFineAdjust != null)
                    {
                        DoAfterGetFineAdjust.Invoke(this);
                    }
                    break;
                default:
                    DoAfterGetFineAdjustAbnormal?.Invoke(this, er);
                    break;
            }
        }

        /// <summary>
        /// A null handler means the result falls back to DoAfterGetFineAdjustAbnormal as in
        /// doAfterFineAdjust; a null DoAfterGetFineAdjust means nothing is called on OK.
        /// </summary>
        public Action<TSComunicationManager> DoAfterFindAdjustInadequateEnvironmentConditions { get; set; }
        public Action<TSComunicationManager,ExecuteResult> DoAfterFineAdjustTargetNoFound { get; set; }
        public Action<TSComunicationManager> DoAfterGetFineAdjust { get; set; }
        public Action<TSComunicationManager> DoAfterGetFineAdjustTimeOut { get; set; }
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetFineAdjustAbnormal { get; set; }
        #endregion


        #region  GetBubleData
        /// <summary>
        /// The reply goes to doAfterBubleData, and the timer holds DoAfterGetBubleDataTimeOut as it
        /// was at send time.
        /// </summary>
        public CommonExecuteResult GetBubleData(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetBubleData(doAfterBubleData);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterGetBubleDataTimeOut);
            }
            return er;
        }
        private void doAfterBubleData(AngleData Data)
        {
            if (haveDisposed)
            {
                return;
            }
            // The state is set to TsHasResponsed for any reply, including error results, before
            // the timer is stopped.
            this.SetState(FormatHelper.GetWord("TSHasResponsed"), TsState.TsHasResponsed);
            StopTimming();
            // The result code travels inside AngleData. On OK the whole AngleData is passed on;
            // otherwise only its ER is passed.
            switch (Data.ER)
            {
                case ExecuteResult.OK:
                    if(DoAfterGetBubleData!=null)
                    {
                        DoAfterGetBubleData.Invoke(this, Data);
                    }
                    break;
                default:
                    DoAfterGetBubleDataAbnormal?.Invoke(this, Data.ER);
                    break;
            }
        }
        public Action<TSComunicationManager, AngleData> DoAfterGetBubleData { get; set; }
        public Action<TSComunicationManager> DoAfterGetBubleDataTimeOut { get; set; }
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetBubleDataAbnormal { get; set; }
        #endregion

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOnAsync()
        {
            if (haveDisposed)
            {
                // After disposal no command is sent. Instead, an operation that yields
                // CONNECT_BREAK_RESULT is created and stored in CurrentOperating before being
                // returned.
                CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> res = new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(t => TSExecuteResult<QuataLor.Async.Unit>.CONNECT_BREAK_RESULT.ToResult());
                CurrentOperating = res;
                return res;
            }
            // ReceiveTimeOut is multiplied by 1000, so a value of 5 is passed as 5000.
            return CmdManager.SetPowerOn(Instrument.ReceiveTimeOut*1000);
        }
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOffAsync()
        {
            if (haveDisposed)
            {
                CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> res = new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(t => TSExecuteResult<QuataLor.Async.Unit>.CONNECT_BREAK_RESULT.ToResult());
                CurrentOperating = res;
                return res;
            }
            // Power off passes no timeout value to CmdManager.
            return CmdManager.SetPowerOFF();
        }

        public void CancelPoon()
        {
            // Only a null CmdManager is checked, not haveDisposed, so this also runs after
            // disposal.
            if (this.CmdManager != null)
            {
                this.CmdManager.CancelPoon();
            }
        }

        #region SetAngle
        /// <summary>
        /// 设置平盘值
        /// </summary>
        /// <param name="Angle"></param>
        /// <returns></returns>
        private CommonExecuteResult setAngle(double Angle, bool startTimingEvenIfSendFail = true)
        {
            // Sets the angle value through CmdManager.SetAngle; the reply goes to doAfterSetAngle,
            // and the timer holds DoAfterSetAngleTimeOut.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.SetAngle(Angle, doAfterSetAngle);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterSetAngleTimeOut);
            }
            return er;
        }
        /// <summary>
        /// 在设置平盘值后出现异常后执行
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterSetAngleAbnormal { get; set; }
        /// <summary>
        /// 在设置平盘值后出现超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetAngleTimeOut { get; set; }
        /// <summary>
        /// 在设置平盘值后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterSetAngle { set; get; }
        /// <summary>
        /// On OK it calls DoAfterSetAngle; every other result goes to DoAfterSetAngleAbnormal with
        /// its code.
        /// </summary>
        private void doAfterSetAngle(ExecuteResult Er)
        {
            if (haveDisposed)
            {
                return;
            }
            StopTimming();
            switch (Er)
            {
                case ExecuteResult.OK:
                    if(DoAfterSetAngle!=null)
                    {
                        DoAfterSetAngle.Invoke(this);
                    }
                    break;
                default:
                    DoAfterSetAngleAbnormal?.Invoke(this, Er);
                    break;
            }
        }
        #endregion

        #region GetFace
        public CommonExecuteResult GetFace(bool startTimingEvenIfSendFail = true)
        {
            // The reply goes to doAfterGetFace, which passes the reported TMC_FACE on; the timer
            // holds DoAfterGetFaceTimeOut.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetFace(doAfterGetFace);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterGetFaceTimeOut);
            }
            return er;
        }

        /// <summary>
        /// Stops the timer armed in GetFace, then reports the face or the abnormal result.
        /// </summary>
        private void doAfterGetFace(FaceData fd)
        {
            if (haveDisposed)
            {
                return;
            }
            StopTimming();
            if (fd.SR == ExecuteResult.OK)
            {
                DoAfterGetFace?.Invoke(this, fd.Face);
            }
            else
            {
                DoAfterGetFaceAbnormal?.Invoke(this, fd.SR);
            }
        }
        /// <summary>
        /// 在获取当前面时成功后执行
        /// </summary>
        public Action<TSComunicationManager, TMC_FACE> DoAfterGetFace { get; set; }
        /// <summary>
        /// 在获取当前面时异常后执行
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetFaceAbnormal { get; set; }
        /// <summary>
        ///获取当前面后超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetFaceTimeOut { get; set; }
        #endregion


        #region GetStationNEZH
        /// <summary>
        /// 获取STATION的实际空间坐标
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetStationCoord(bool startTimingEvenIfSendFail = true)
        {
            // This request has no abnormal handler, so DoAfterGetStationCoordTimeOut is its only
            // failure callback.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetStationNEZH(doAfterGetGetStationCoord);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterGetStationCoordTimeOut);
            }
            return er;
        }

        /// <summary>
        /// An OK reply stops the timer and is turned into a Coordinate built in N, E, H order, plus
        /// the instrument height dHi. An error reply is left to the timer, as one without values is.
        /// </summary>
        private void doAfterGetGetStationCoord(GetStationResult coord)
        {
            if (haveDisposed || coord.SR != ExecuteResult.OK)
            {
                return;
            }
            StopTimming();
            DoAfterGetStationCoord?.Invoke(this, new Coordinate(coord.dN0, coord.dE0, coord.dH0), coord.dHi);
        }
        /// <summary>
        /// 在获取STATION的实际空间坐标成功后执行，这会返回坐标和仪器高
        /// </summary>
        public Action<TSComunicationManager, Coordinate, double> DoAfterGetStationCoord { get; set; }
        /// <summary>
        ///获取STATION的实际空间坐标超时后执行
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetStationCoordTimeOut { get; set; }
        #endregion

        #region GetSD
        /// <summary>
        /// 获取距离，高精度模式
        /// </summary>
        /// <param name="haveRef"></param>
        /// <returns></returns>
        public CommonExecuteResult GetRichSD(bool haveRef, bool startTimingEvenIfSendFail = true)
        {
            // Requests a high-precision distance; the reply goes to doAfter_GetSD. Unlike most
            // methods here, the timer gets a lambda that first calls StopMeasureAndMotor and reads
            // DoAfterGetSDTimeOut only when it fires, so a handler set after this call is still
            // used.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetHightPrecSD(haveRef, doAfter_GetSD);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(css => { StopMeasureAndMotor(); DoAfterGetSDTimeOut?.Invoke(css); });
            }
            return er;
        }

        /// <summary>
        /// 获取距离，高精度模式
        /// </summary>
        /// <param name="haveRef"></param>
        /// <returns></returns>
        public CommonExecuteResult GetRichSD(bool haveRef, bool isFirstRead, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            // Same as the other overload, but isFirstRead is also forwarded to CmdManager.
            CommonExecuteResult er = CmdManager.GetHightPrecSD(haveRef, isFirstRead, doAfter_GetSD);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(css => { StopMeasureAndMotor(); DoAfterGetSDTimeOut?.Invoke(css); });
            }
            return er;
        }

        /// <summary>
        /// 获取距离，低精度模式
        /// </summary>
        /// <param name="haveRef"></param>
        /// <returns></returns>
        public CommonExecuteResult GetSD(bool haveRef, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            // Low-precision distance, sharing doAfter_GetSD and the same timeout lambda with
            // GetRichSD.
            CommonExecuteResult er = CmdManager.GetSD(doAfter_GetSD);
            if (er.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(css => { StopMeasureAndMotor(); DoAfterGetSDTimeOut?.Invoke(css); });
            }
            return er;
        }

        /// <summary>
        /// 快速测距
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetFastSd()
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            CommonExecuteResult er = CmdManager.GetFastSD(doAfter_GetSD);
            // The timer is armed whether or not the send succeeded, and there is no parameter to
            // turn that off.
            this.StartTimming(css => { StopMeasureAndMotor(); DoAfterGetSDTimeOut?.Invoke(css); });
            return er;
        }
        #endregion
    }
}

/*
 * Sequences total-station operations through replaceable handler properties, where each step's
 * result callback starts the next command. SetAngle reads the telescope face, optionally sets the
 * reflector and searches the prism, turns to the target azimuth, and re-reads the angle until it
 * is within tolerance. GetSingleFaceSdDatas repeats distance readings and averages them, and
 * AutoStudy sweeps the vertical range in fixed steps. Because every operation overwrites the same
 * handler properties, only one sequence should run at a time, and the handlers must be in place
 * before the first command is sent. The rest of the file builds the serial link, attaches
 * auxiliary sensors, publishes state and controls tracking, laser and stop commands.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using TMOS_TsControl.Manager;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager;
using TsControl.Manager.RainGauge;
using TsControl.Manager.WindSpeedProvider;
using QuariLor;
using TsControlor.Model;
using TsControlor.CMD;
using System.Threading;

namespace TsControlor.Manager
{
    /// <summary>
    /// Ts管理器
    /// </summary>
    public abstract partial class TSComunicationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// 设置回调函数
        /// </summary>
        /// <param name="NotIgnorableErrorCallBack"></param>
        /// <param name="InnerLogDisplayCallBack"></param>
        private void setCommoErrorCallBlack(Action<TSComunicationManager, SetAngleError> NotIgnorableErrorCallBack, Action<TSComunicationManager, string> InnerLogDisplayCallBack)
        {
            NotIgnorableErrorCallBack = NotIgnorableErrorCallBack ?? ((c, e) => { });
      
            // Each handler below logs a message looked up by key, then reports a SetAngleError.
            // Timeouts map to TimeOut, missed targets to TargetNotFound, a tilt over the limit to
            // DipAngleGauge, and most other failures to an UnHandle code that carries the raw
            // ExecuteResult.
            DoAfterTurningTimeOut = (css) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MakePositionTimeOut"));
                // A missing error callback was replaced by a no-op at the start of this method, so
                // callers may omit it.
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TimeOut, });
            };//转动仪器超时

            DoAfterGetAngleTimeOut = (css) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("AngleMeasureTimeout"));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TimeOut, });
            };//设置结果回来之后，获取角度超时

            DoAfterGetAngleAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("GetAngleAbormal"));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleAngleError });
            };//设置结果回来之后，获取角度结果异常

            DoAfterSetReflectorTimeOut = (css) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("ReflectorSetTimeout"));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TimeOut, });
            };//设置反射器超时

            DoAfterGetFineAdjustTimeOut = (css) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("GetSdTimeOut"));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TimeOut, });
            };//搜索目标超时

            DoAfterDip_Angle_Gauge = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Tilt_angle_exceeds_the_limit_format", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.DipAngleGauge, InnerErrorResult = er });
            };//倾斜角超限

            // This second assignment replaces the DoAfterGetAngleAbnormal handler set above, so
            // the handler in effect logs the formatted error detail and passes the ExecuteResult
            // through.
            DoAfterGetAngleAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("AngleMeasureErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleAngleError, InnerErrorResult = er });
            };//在转动之后获取角度超限异常,

            DoAfterTurnPositionAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("TurnErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleTurningError, InnerErrorResult = er, });
            };//转动异常

            DoAfterFineAdjustTargetNoFound = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("NoTargetFoundFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TargetNotFound, InnerErrorResult = er, });
            };//反射器设置完成，但当前并未瞄准目标

            DoAfterSetReflectorAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Setting_reflector_error_format", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleSetReflectorError, InnerErrorResult = er, });
            };//设置反射器异常

            DoAfterGetFineAdjustAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("SearchTargetErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TargetNotFound, InnerErrorResult = er, });
            };//反射器设置完成，但当前并未瞄准目标

            DoAfterGetFaceAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("GetAngleErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleAngleError, InnerErrorResult = er, });
            };//获取盘左盘右失败...

            DoAfterGetFaceTimeOut = (css) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Retrieve_disk_space_timeout"));
                // Unlike the other timeout handlers, this one fills InnerErrorResult, setting it
                // to CommunicationTimeout.
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TimeOut, InnerErrorResult = ExecuteResult.CommunicationTimeout });
            };//获取盘左盘右超时

            DoAfterNoTargetFoundOnGetSD = (css, er) =>
            {
                // This handler receives a reading object rather than a bare result, so the result
                // code is read from its ER field.
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("NoTargetFoundFormat", ExecuteResultToString.ToFullExplainString(er.ER)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.TargetNotFound, InnerErrorResult = er.ER });
            };//获取距离时未找到目标

            // The chained assignment gives both the general distance failure and the
            // poor-environment case the same handler.
            DoAfterGetSDAbnormal = DoAfterInadequateEnvironmentConditionsOnGetSD = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MeasureDistanceErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleAngleError, InnerErrorResult = er });
            };//测距失败

            DoAfterOnlyAngleMeasurementValidOnGetSD = (css, er) =>
            {
                // A distance reading that is valid only for angles still ends the sequence as an
                // angle error; it is not handed to the continue-or-stop callback.
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MeasureDistanceErrorFormat", ExecuteResultToString.ToFullExplainString(er.ER)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleAngleError, InnerErrorResult = er.ER });
            };//测距失败,但仅测角有效；

            // Assigning the reflector-error handler again replaces the earlier assignment with the
            // same behaviour. SetAngle later replaces it once more with a prism search.
            DoAfterSetReflectorAbnormal = (css, er) =>
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Setting_reflector_error_format", ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SetAngleError() { ResultCode = SetAngleErrorCode.UnHandleSetReflectorError, InnerErrorResult = er });
            };//设置反射器异常

        }

        #region 测距

        /// <summary>
        /// 获取单面测距数据
        /// </summary>
        /// <param name="reflector">反射器</param>
        /// <param name="chSdParmeter"></param>
        /// <returns></returns>
        [Obsolete]
        public CommonExecuteResult GetSingleFaceSdDatas(ReflectorDefine reflector, GetSdParmeter<SigleFaceSdResult> chSdParmeter)
        {
            // Returning before any handler is touched keeps a disposed manager's handlers
            // unchanged.
            if (haveDisposed) { return HaveDisposedRes; }
            setCommoErrorCallBlack(chSdParmeter.NotIgnorableErrorCallBack, chSdParmeter.InnerLogDisplayCallBack);
            // The result buffer is an instance field shared with the handlers, so starting another
            // measurement discards readings gathered so far.
            sigleFaceSdResult = new SigleFaceSdResult();

            // Control flow: SetReflector, then this handler, then the first getSd call (flag
            // true), then DoAfterGetSD for each reading. Later readings are requested with the
            // flag false.
            DoAfterSetReflectorSuccess = (css) => { getSd(css, reflector, true, chSdParmeter); };

            DoAfterGetSD = (css, sd) =>
            {
                sigleFaceSdResult.OneFaceBuffers.Add(sd);
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, singleReadLog(sd));
                // Worked example: with GetSdRepeatTime 3, the first reading comes from the
                // reflector handler and two more are requested here. The third reading reaches the
                // evaluation branch.
                if (sigleFaceSdResult.OneFaceBuffers.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime)
                {
                    getSd(css, reflector, false, chSdParmeter);
                }
                else
                {
                    // The averaged data is written out even when the reading-difference check
                    // fails, so the error report can include it.
                    var checkResult = OverFlowChecker.IsReadingDifferenceAvailable(sigleFaceSdResult.OneFaceBuffers, out AvgSdData sigleFaceData, chSdParmeter.CheckReadingDiffParam);
                    // A reading difference exists only with two or more readings, so a
                    // single-reading run skips this log.
                    if (sigleFaceSdResult.OneFaceBuffers.Count >= 2)
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, readingDiffLog(sigleFaceData));
                    }
                    sigleFaceSdResult.AvgSdData = sigleFaceData;
                    if (checkResult)
                    {
                        chSdParmeter.GetSdDataCallBack(css, sigleFaceSdResult);
                    }
                    else
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("ReadingDiffOverFlow"));
                        chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ReadDiffOverFlow, AvgSdData = sigleFaceData });
                    }
                }

            };

            // This copies the delegate value DoAfterGetAngle holds at this moment; reassigning
            // DoAfterGetAngle later does not change this handler.
            DoAfterWithOutFullCorrectionOnGetAngle = DoAfterGetAngle;

            // Both ignorable-error cases share one lambda. Because it is async, the command layer
            // that invokes it does not wait for the user's decision.
            DoAfterAccuracyCannotBeGuaranteedOnGetSD = DoAfterWithOutFullCorrectionOnGetSD = async (css, sd) =>
          {
              chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, ExecuteResultToString.ToFullExplainString(sd.ER));
              // With no decision callback the reading is accepted as-is. Otherwise a false answer
              // drops the reading and the sequence stops without any error callback.
              if (chSdParmeter.IsContinueWhileIgnorableErrorCallBack == null || await chSdParmeter.IsContinueWhileIgnorableErrorCallBack(css, sd.ER))
              {
                  DoAfterGetSD?.Invoke(css, sd);
              }
          };//精度无法保证或者实测值无完整改正数;当外界回调函数“允许接着测下去”的时候，则继续，否则直接中止.

            // Only this command is sent synchronously; its result reports whether sending
            // succeeded, not whether the measurement did.
            return SetReflector(reflector, chSdParmeter.AutoSetATR, false);
        }
        #endregion

        #region 设置角度
        /// <summary>
        /// 设置角度
        /// </summary>
        /// <param name="parmeter">设置角度参数</param>
        [Obsolete]
        public CommonExecuteResult SetAngle(SetAngleParmeter parmeter)
        {
            if (haveDisposed) { return HaveDisposedRes; }
            // The retry counter lives in this local and is captured by the callback below, so each
            // SetAngle call starts counting from zero.
            int trySetAngleTime = 0;
            setCommoErrorCallBlack(parmeter.SetAngleFailCallBack, parmeter.InnerLogDisplayCallBack);
            // Compares the horizontal angle read back with the target. A reading within
            // ReReadAngleDiff completes the operation; otherwise the turn is re-sent.
            Action<TSComunicationManager, AngleData> getAngleCallBack = (css, angle) =>
            {
                // GetAbsdHar yields the absolute horizontal difference, and the tolerance check is
                // strictly greater-than, so a difference equal to ReReadAngleDiff counts as
                // success.
                var angleDiff = OverFlowChecker.GetAbsdHar(angle.Har, parmeter.TargetAzimuth);
                if (angleDiff > parmeter.ReReadAngleDiff)
                {
                    trySetAngleTime++;
                    // Trace: the first three out-of-tolerance readings raise the counter to 1, 2
                    // and 3 and each re-sends the turn. The fourth raises it to 4 and reports
                    // ConfirmFail with both azimuths and the difference.
                    if (trySetAngleTime > 3)//最多重设3次, 3次之后返回;
                    {
                        parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ReReadAzimuth = angle.Har, TargetAzimuth = parmeter.TargetAzimuth, ResultCode = SetAngleErrorCode.ConfirmFail, AngleDiff = angleDiff });
                    }
                    else
                    {
                        // The 500 ms pause blocks whichever thread delivered the angle result
                        // before the next turn command goes out.
                        Thread.Sleep(500);
                        if (!setAngle(parmeter.TargetAzimuth, true).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode=SetAngleErrorCode.ComnAbnormal}); }
                    }

                }
                else
                {
                    parmeter.SetAngleSuccessCallBack(css, angleDiff);
                }
            };

            // Angles lacking full correction are routed through the continue-or-stop callback and
            // then into the current DoAfterGetAngle, which is set to the tolerance check just
            // below.
            Action<TSComunicationManager, AngleData> getAngleWithoutCorrectionCallBack = async (css, angle) =>
            {
                if (parmeter.IsContinueWhileIgnorableErrorCallBack == null || await parmeter.IsContinueWhileIgnorableErrorCallBack(css, angle.ER))
                {
                    DoAfterGetAngle?.Invoke(css, angle);
                }
            };

            // When the check is done by distance measurement, the distance reading is handed to
            // the same tolerance check, which uses only its horizontal angle.
            DoAfterGetSD = (css, sd) => { getAngleCallBack(css, sd); };

            DoAfterGetAngle = getAngleCallBack;
            DoAfterWithOutFullCorrectionOnGetAngle = getAngleWithoutCorrectionCallBack;
            DoAfterWithOutFullCorrectionOnGetSD = getAngleWithoutCorrectionCallBack;

            // After each turn the angle is confirmed by a full distance measurement or a plain
            // angle read, chosen by IsCheckAngleByMsSd. The first argument to GetRichSD is true
            // only when a reflector is defined and has one.
            DoAfterSetAngle = css =>
            {
                if (parmeter.IsCheckAngleByMsSd)
                {
                    if (!GetRichSD(parmeter.Reflector != null && parmeter.Reflector.haveRefl, true).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
                }
                else
                {
                    if (!GetAngle(true).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
                }
            };

            // The prism search finishing is what triggers the turn, so it is the point where the
            // sequence moves from aiming to setting the angle.
            DoAfterGetFineAdjust = (css) =>
            {
                Thread.Sleep(500);
                if (!setAngle(parmeter.TargetAzimuth, true).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
            };

            // With IsSearchPrismAgain off, the search step is skipped by calling its completion
            // handler directly.
            DoAfterSetReflectorSuccess = css =>
            {
                if (parmeter.IsSearchPrismAgain)
                {
                    if (!FineAdjust(false).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
                }
                else { DoAfterGetFineAdjust(css); }
            };

            // This replaces the reflector-error handler from setCommoErrorCallBlack, so a failed
            // reflector setting still goes on to the prism search instead of ending the sequence.
            DoAfterSetReflectorAbnormal = (css, er) =>
            {
                if (!FineAdjust(false).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
            };

            DoAfterGetFace = (css, fa) =>
              {
                  // On face two the instrument is turned half a circle, so 180 is added. For
                  // example, a target of 30 is passed to CastAzimuth as 210. This writes back into
                  // the parameter object, so reusing it for another call shifts the target again.
                  if (fa== TMC_FACE.TMC_FACE_2)
                  {
                      parmeter.TargetAzimuth = AngCoordCaculater.CastAzimuth(parmeter.TargetAzimuth + 180);
                  }
                  setAngle(parmeter, css);
              };
            // The sequence begins by reading the face; all later steps run from the handlers set
            // above.
            return GetFace(false);
        }


        private void setAngle(SetAngleParmeter parmeter, TSComunicationManager css)
        {
            // Without a usable reflector the turn is sent at once; with one, the reflector is set
            // first and the turn happens from DoAfterSetReflectorSuccess.
            if (parmeter.Reflector == null || !parmeter.Reflector.haveRefl)
            {
                if (!setAngle(parmeter.TargetAzimuth, true).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
            }
            else
            {
                if (!SetReflector(parmeter.Reflector, parmeter.AutoSetATR, false).IsSuccess) { parmeter.SetAngleFailCallBack?.Invoke(css, new SetAngleError() { ResultCode = SetAngleErrorCode.ComnAbnormal }); }
            }
        }


        #endregion

        #region 自动收集点位扩展方法

        /// <summary>
        /// 自动收集点位扩展方法
        /// </summary>
        /// <param name="parmeter"></param>
        public CommonExecuteResult AutoStudy(AutoStudyParmeter parmeter)
        {
            // CurrentVar is reset to StartVar, so calling AutoStudy again with the same parameter
            // restarts the sweep.
            parmeter.CurrentVar = parmeter.StartVar;
            DoAfterGetAutoStudyPointData = (css, angle) => { parmeter.Angledatas.Add(angle); parmeter.OnGetPosition?.Invoke(css, angle); };
            // A timeout or a NAK re-sends the same segment. After a NAK the motor is stopped and
            // the code waits two seconds first. Only a finished segment advances CurrentVar.
            DoAfetAutoStudyTimeOut = (css) => { if (!autoStudy(parmeter).IsSuccess) { parmeter.OnSendCmdFail?.Invoke(this); } };
            DoAfterNAKOnAutoStudy = (css) => { css.StopMeasureAndMotor(); Thread.Sleep(2000); if (!autoStudy(parmeter).IsSuccess) { parmeter.OnSendCmdFail?.Invoke(this); } };
            // This handler is replaced by the OnFinish handler once the last segment is issued, so
            // completing the last segment does not advance further.
            DoAfetAutoStudyFinish = (css) => { parmeter.CurrentVar += parmeter.VarInterval; if (!autoStudy(parmeter).IsSuccess) { parmeter.OnSendCmdFail?.Invoke(this); } };
            var er = autoStudy(parmeter);
            if (!er.IsSuccess)
            {
                parmeter.OnSendCmdFail?.Invoke(this);
                return er;
            }

            return er;
        }

        /// <summary>
        /// 自动收集瞄准点位
        /// </summary>
        /// <param name="parmeter">参数</param>
        private CommonExecuteResult autoStudy(AutoStudyParmeter parmeter)
        {
            // Progress is reported with both values cast to int, so fractional positions are
            // truncated.
            parmeter.OnProcessChange?.Invoke(this, (int)parmeter.FinishVar, (int)parmeter.CurrentVar);
            // Worked example: StartVar 30, VarInterval 20, FinishVar 80 gives segments 30 to 50
            // and 50 to 70. Then 70 plus 20 exceeds 80, so the last segment runs 70 to 80 and its
            // completion calls OnFinish. With a VarInterval of zero, CurrentVar never moves, and
            // this branch is reached only if CurrentVar already exceeds FinishVar.
            if (parmeter.CurrentVar + parmeter.VarInterval > parmeter.FinishVar)
            {
                DoAfetAutoStudyFinish = (css) => { parmeter.OnFinish(this, parmeter); };
                return AutoStudy(parmeter.StartHar, parmeter.CurrentVar, parmeter.FinishHar, parmeter.FinishVar, 90, true);
            }
            else
            {
                return AutoStudy(parmeter.StartHar, parmeter.CurrentVar, parmeter.FinishHar, parmeter.CurrentVar + parmeter.VarInterval, 90, true);
            }
        }



        #endregion

        #region 设置温度气压传感器,

        /// <summary>
        /// 获取温度气压传感器
        /// </summary>
        public ITempPressureProvider TempPresureProvider { get; protected set; }

        /// <summary>
        /// 设置温度气压传感器
        /// </summary>
        /// <param name="tempPresureProvider">温度气压传感器接口</param>
        /// <param name="info">温度气压串口信息</param>
        /// <param name="userData">用户信息</param>
        public CommonExecuteResult SetTempPresureProvider(ITempPressureProvider tempPresureProvider, BaseTempPressureProviderInfo info, string userData)
        {
            // The provider is stored before initialization and is left in place even when
            // InitialSensor reports failure. Its messages are forwarded to DisMsg with false.
            TempPresureProvider = tempPresureProvider;
            TempPresureProvider.SetUserData(userData);
            TempPresureProvider.MsgBroadCast = (msg, sender) => { DisMsg(msg, false); };
            return TempPresureProvider.InitialSensor(info, this, userData);
        }

        #endregion

        #region 设置雨量传感器

        /// <summary>
        /// 雨量传感器
        /// </summary>
        public IRainFallProvider RainFallProvider { get; private set; }

        /// <summary>
        /// 设置雨量传感器
        /// </summary>
        /// <param name="tempPresureProvider">雨量传感器接口</param>
        /// <param name="info">雨量传感器串口信息</param>
        /// <param name="userData">用户信息</param>
        public CommonExecuteResult SetRainFallProvider(IRainFallProvider tempPresureProvider, BaseRainFallReadingSetting info, string userData)
        {
            // Same order as the temperature-pressure setter: store, pass user data, route messages
            // to DisMsg, then initialize with this manager.
            RainFallProvider = tempPresureProvider;
            RainFallProvider.SetUserData(userData);
            RainFallProvider.MsgBroadCast = (msg, sender) => { DisMsg(msg, false); };
            return RainFallProvider.InitialSensor(info, this, userData);
        }

        #endregion

        #region 设置风速传感器

        /// <summary>
        /// 获取风速传感器
        /// </summary>
        public IWindSpeedProvider WindSpeedProvider { get; private set; }

        /// <summary>
        /// 设置风速传感器
        /// </summary>
        /// <param name="tempPresureProvider">风速传感器接口</param>
        /// <param name="info">风速传感器读取设置</param>
        /// <param name="userData">用户信息</param>
        public CommonExecuteResult SetWindSpeedProvider(IWindSpeedProvider tempPresureProvider, BaseWindSpeedReadSetting info, string userData)
        {
            // Same order as the other sensor setters; the returned result is InitialSensor's.
            WindSpeedProvider = tempPresureProvider;
            WindSpeedProvider.SetUserData(userData);
            WindSpeedProvider.MsgBroadCast = (msg, sender) => { DisMsg(msg, false); };
            return WindSpeedProvider.InitialSensor(info, this, userData);
        }

        #endregion

        #region 取消动作


        /// <summary>
        /// 取消温度气压传感器的读取动作
        /// </summary>
        public void CancelSetTempAndPress()
        {
            // Does nothing when no sensor has been set.
            if (TempPresureProvider != null)
            {
                TempPresureProvider.StopGetValue();
            }
        }

        /// <summary>
        /// 取消风速传感器的读取动作
        /// </summary>
        public void CancelGetWindSpeed()
        {
            if (WindSpeedProvider != null)
            {
                WindSpeedProvider.StopGetValue();
            }
        }

        #endregion

        #region 发送信息管理基类

        protected IComManager GetComManager()
        {
            // Serial settings are converted by enum name through ToString, so the instrument's
            // parity and stop-bit names must match the System.IO.Ports names.
            InterfaceInfo = Instrument.COM;
            System.IO.Ports.Parity parity = System.IO.Ports.Parity.None;
            Enum.TryParse<System.IO.Ports.Parity>(Instrument.Parity.ToString(), out parity);
            System.IO.Ports.StopBits stopBits = System.IO.Ports.StopBits.One;
            Enum.TryParse<System.IO.Ports.StopBits>(Instrument.StopBits.ToString(), out stopBits);
            var comManager = new ComManager(Instrument.COM, Instrument.BaudRate, parity, Instrument.DataBits, stopBits);
            // An I/O error on the port marks the manager disconnected before onLinkBreak runs, so
            // listeners notified there already see IsConnected false.
            comManager.OnIOError += async (cs, er) => { IsConnected = false; await onLinkBreak(); };
            return comManager;
        }

        /// <summary>
        /// 是否已经释放了资源
        /// 仪器机制：串口关闭并置空之后
        /// </summary>
        public bool HaveDisposed => haveDisposed;

        /// <summary>
        /// 定时器绑定的动作
        /// </summary>
        private System.Timers.Timer Timmer { get; set; }

        /// <summary>
        /// 端口描述
        /// </summary>
        public string InterfaceInfo
        {
            get { return interfaceInfo; }
            protected set
            {
                interfaceInfo = value;
                // The setter raises PropertyChanged, so bindings to the port description refresh
                // when GetComManager assigns it.
                risPropertyChanged("InterfaceInfo");
            }
        }

        /// <summary>
         /// Ts命令管理器
         /// </summary>
        public virtual ITsFunctionExecutor CmdManager
        {
            get { return cmdManager; }
            set { cmdManager = value; }
        }

        public TsState TsState
        {
            get { return tsState; }
            set
            {
                tsState = value;
                risPropertyChanged("State");
            }
        }

        /// <summary>
        /// Maps the receiver's state onto three coarse states. Activity within the permitted time
        /// counts as waiting, and outside it the connection is reported normal or abnormal by the
        /// last response. Unknown states fall back to waiting.
        /// </summary>
        private void SetTsState(ReceiverState receiverState)
        {
            switch (receiverState)
            {
                case ReceiverState.HaveReceive:
                case ReceiverState.WaitingForTsResponse:
                case ReceiverState.CnnNormalOnPermitTime:
                    TsState = TsState.WaitingForTsResponse;
                    break;
                case ReceiverState.ReceivNormalResponeOnNotPermitTime:
                case ReceiverState.CnnNormalOnNotPermitTime:
                    TsState = TsState.CnnIsNormal;
                    break;
                case ReceiverState.ReceivAbnormalResponeOnNotPermitTime:
                case ReceiverState.CnnAbnormalOnNotPermitTime:
                    TsState = TsState.CnnIsAbnormal;
                    break;
                default:
                    TsState = TsState.WaitingForTsResponse;
                    break;
            }
        }

        public string State => state;

        protected void SetState(string st, ReceiverState receiverState)
        {
            state = st;
            SetTsState(receiverState);
            // The timestamp records when the text state last changed, whichever overload set it.
            LastestStateUpdateTime = DateTime.Now;
            risPropertyChanged("State");
        }

        /// <summary>
        /// 手动设置状态
        /// </summary>
        public void SetState(string st, TsState stState)
        {
            state = st;
            TsState = stState;
            LastestStateUpdateTime = DateTime.Now;
            risPropertyChanged("State");
        }


        /// <summary>
        /// 注册连接
        /// </summary>
        /// <param name="tsConnectStateListener"></param>
        public void RegistConnectEventListener(ITsConnectStateListener tsConnectStateListener)
        {
            // Registering the same listener twice is ignored, so each listener is held at most
            // once.
            lock (eventListeners)//由于用户调试时会并发调用注册和反注册,故加锁;
            {
                if (eventListeners.Contains(tsConnectStateListener))
                {
                    return;
                }
                eventListeners.Add(tsConnectStateListener);
            }
        }

        /// <summary>
        /// 反注册连接
        /// </summary>
        /// <param name="tsConnectStateListener"></param>
        public void UnRegistConnectEventListener(ITsConnectStateListener tsConnectStateListener)
        {
            lock (eventListeners)
            {
                eventListeners.Remove(tsConnectStateListener);
            }
        }

        /// <summary>
        /// 继承INotifyPropertyChanged接口
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发PropertyChanged事件
        /// </summary>
        /// <param name="Prop"></param>
        protected virtual void risPropertyChanged(String Prop)
        {
            // Reading the event into a null check avoids raising it when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            }
        }

        /// <summary>
        /// 当需要连接时，触发该事件
        /// </summary>
        public Func<TSComunicationManager, Task> ReadyForConnetInstrEvent { get; set; }

        /// <summary>
        /// 显示窗体日志
        /// </summary>
        public event Action<TSComunicationManager, string, bool> TsMsgBroadCastEvent;
        #endregion

        #region Ts动作
        public Action<TSComunicationManager> DoAfterStopMeasureAndMotor { get; set; }

        /// <summary>
        /// 关闭测角和马达注视，重置测距模式
        /// </summary>
        public virtual void StopMeasureAndMotor()
        {
            if (haveDisposed) { return; }
            // The timer is stopped first so that no pending timeout handler fires while the stop
            // commands are being sent.
            StopTimming();
            if (CmdManager != null)
            {
                // DoAfterStopMeasureAndMotor is called only when the instrument's stop
                // acknowledgment arrives, not when this method returns.
                CmdManager.SetStopMeasureAndMotor(() => { DoAfterStopMeasureAndMotor?.Invoke(this); });
                CmdManager.TrackStop();
            }
            if (TempPresureProvider != null)
            {
                TempPresureProvider.StopGetValue();
            }
            // Disposal errors of the current operation are swallowed so the remaining stop steps
            // still run. The reference is cleared either way, unless disposal throws before it.
            try
            {
                currentOperating?.Dispose();
                CurrentOperating = null;
            }
            catch
            {
            }
            // The 100 ms pause comes before the temperature-pressure reading is cancelled through
            // CancelSetTempAndPress.
            Thread.Sleep(100);
            CancelSetTempAndPress();
        }

        public bool IsLightOn
        {
            get { return isLightOn; }
            set
            {
                isLightOn = value;
                risPropertyChanged("IsLightOn");
            }
        }

        /// <summary>
        /// 激光灯开
        /// </summary>
        public CommonExecuteResult LaserLightON()
        {
            if (haveDisposed) { return HaveDisposedRes; }
            var res = CmdManager.SetLaserLightON();
            // The light flag follows the command result, so a failed ON command marks the light
            // off even if it was on.
            IsLightOn = res.IsSuccess;
            return res;
        }

        /// <summary>
        /// 激光灯关
        /// </summary>
        public CommonExecuteResult LaserLightOFF()
        {
            if (haveDisposed) { return HaveDisposedRes; }
            var res = CmdManager.SetLaserLightOFF();
            // A failed OFF command leaves the flag unchanged.
            if (res.IsSuccess) { IsLightOn = false; }
            return res;
        }


        /// <summary>
        /// 设置测距模式
        /// </summary>
        /// <param name="mode"></param>
        public CommonExecuteResult SetMsSdMode(MeasureSdMode mode)
        {
            if (haveDisposed) { return HaveDisposedRes; }
            return CmdManager.SetMeasureSdMode(mode);
        }

        /// <summary>
        /// 倾斜角超限事件，处理程序
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterDip_Angle_Gauge { get; set; }
        /// <summary>
        /// 启动跟踪发送超时
        /// </summary>
        public virtual Action<TSComunicationManager> DoAfterStartTrackTimeOut { get; set; }

        /// <summary>
        /// 启动跟踪异常
        /// </summary>
        public virtual Action<TSComunicationManager, ExecuteResult> DoAfterStartTrackAbormal { get; set; }

        /// <summary>
        /// 启动跟踪
        /// </summary>
        public CommonExecuteResult Track(bool startTimingEvenIfSendFail = true)
        {
            // A disposed manager returns a port-closed error instead of the shared disposed
            // result.
            if (haveDisposed) { return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed")); }
            var ert = CmdManager.Track(doAfterGetTrackResult);
            // The non-short-circuit OR starts the timeout timer when either value is true. With
            // the default argument the timer starts even if sending failed, so
            // DoAfterStartTrackTimeOut still reports the failure.
            if (ert.IsSuccess | startTimingEvenIfSendFail) { StartTimming(DoAfterStartTrackTimeOut); }
            return ert;
        }

        /// <summary>
        /// 停止跟踪
        /// </summary>
        public CommonExecuteResult TrackStop()
        {
            if (haveDisposed) { return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed")); }
            // The timer is stopped before the stop command so that a tracking timeout cannot fire
            // afterwards.
            StopTimming();
            return CmdManager.TrackStop();
        }

        /// <summary>
        /// 获取跟踪状态下的距离
        /// </summary>
        public Action<double, double, double, long> DoAfterGetSdWhileTracking { get; set; }

        /// <summary>
        /// 处理启动跟踪完成之后的结果
        /// </summary>
        /// <param name="Data"></param>
        private void doAfterGetTrackResult(ExecuteResult Data)
        {
            if (haveDisposed) { return; }
            // Once tracking starts successfully, the timer is re-armed for the distance stream:
            // onGetSdAbnormalWhileTracking replaces the start-track timeout. If the distance
            // request cannot be sent, the start-track timeout handler reports it.
            if (Data == ExecuteResult.OK)
            {
                var ert = CmdManager.GetSdWhileTracking(doAftetGetSdWhileTracking);
                if (ert.IsSuccess) { StartTimming(onGetSdAbnormalWhileTracking); } else { DoAfterStartTrackTimeOut?.Invoke(this); }
            }
            else
            {
                // Any result other than OK is passed to the caller's handler unchanged.
                DoAfterStartTrackAbormal?.Invoke(this, Data);
            }
        }
        #endregion

        /// <summary>
        /// 当跟踪中仪器设置无法锁定时触发
        /// </summary>
        public virtual Func<TSComunicationManager, bool> DoAfterLockFailWhileTracking { get; set; }
    }
}

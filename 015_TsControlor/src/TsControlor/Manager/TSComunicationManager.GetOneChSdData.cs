/*
 * Runs one set of slope-distance readings on a total station, covering both faces. It first
 * installs handler fields on the shared manager and then sends only the reflector command; all
 * later steps run inside those handlers. Distances are read until the current face has the
 * configured count, checked against each other and averaged into the left or right result. The
 * telescope is then flipped to the opposite-face position, and each arrival is verified by reading
 * angles, with the turn retried up to three times before a turning error is reported. Results
 * reach the caller only through the parameter object's success, error and log callbacks, and the
 * second public method can stop after one face when its average distance is short.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public abstract partial class TSComunicationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// 通用的设置棱镜类型，测量斜距。并返回执行结果到回调
        /// 返回：ChSdResult或者SdError
        /// 该方法属于中层，但是没有任何优势。吧它判定为废弃方法
        /// </summary>
        /// <param name="reflector">棱镜类型</param>
        /// <param name="chSdParmeter">需要的回调参数</param>
        [Obsolete]
        public CommonExecuteResult GetOneChSdData(ReflectorDefine reflector, GetSdParmeter<ChSdResult> chSdParmeter)
        {
            // Once disposed, no handlers are installed and no command is sent; the stored disposed
            // result is returned at once.
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            // Captured by the handlers below. The distance handler fills them with the
            // opposite-face position before changing face, and the angle handler checks arrivals
            // against them and retries turns to them. They stay 0 until the first face is
            // finished.
            double targetHar = 0, targetVar = 0;
            // Counts consecutive arrivals outside the target. It is reset to 0 by a good arrival,
            // and the fourth consecutive miss ends the run.
            int angleOverFlowTimes = 0;
            // Holds the raw readings per face and the two face averages across every handler call
            // of this run; the same object is handed to GetSdDataCallBack.
            var sdResult = new ChSdResult();
            // Must run before the assignments below: it installs the generic timeout and failure
            // handlers, including a DoAfterTurnPositionAbnormal that this method then replaces.
            setCommoErrorCallBlack(chSdParmeter.NotIgnorableErrorCallBack, chSdParmeter.InnerLogDisplayCallBack);
            // Each time a face change or turn completes, the angles are read so that
            // DoAfterGetAngle can check the position; a failed GetAngle call is reported as a
            // communication fault.
            DoAfterFinishTurning = delegate (TSComunicationManager css)
            {
                //转向完成不代表测量完成，还需要更改测量模式。
                //那么这里也应该设置每次转向动作后，都应该更改一次测量模式
                var res = GetAngle(false);
                if (!res.IsSuccess)
                {
                    chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, FormatHelper.GetWord("Communication_anomaly"));
                    chSdParmeter.NotIgnorableErrorCallBack(this, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                }
            };
            // Replaces the generic turning-error handler: an abnormal turn still reads the angles,
            // so the overflow check in DoAfterGetAngle decides whether the telescope is close
            // enough.
            DoAfterTurnPositionAbnormal = delegate (TSComunicationManager c, CMD.ExecuteResult s)
            {
                //转向完成不代表测量完成，还需要更改测量模式。
                //那么这里也应该设置每次转向动作后，都应该更改一次测量模式
                var res = GetAngle(false);
                if (!res.IsSuccess)
                {
                    chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, FormatHelper.GetWord("Communication_anomaly"));
                    chSdParmeter.NotIgnorableErrorCallBack(this, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                }
            };
            DoAfterGetAngle = delegate (TSComunicationManager css, AngleData angle)
            {
                // Compares the arrival with the opposite-face target, passing a limit of 2 to
                // OverFlowChecker; a pass resets the miss counter and hands over to the
                // opposite-face check and distance reading.
                if (OverFlowChecker.IsAngleNotOverFlow(angle.Har, angle.Var, targetHar, targetVar, 2))
                {
                    angleOverFlowTimes = 0;
                    doAfterGetAngleOnGetSd(css, angle, reflector, sdResult, chSdParmeter);
                }
                else
                {
                    //转完了，到达的位置溢出了。
                    angleOverFlowTimes++;
                    // The counter is incremented first, so misses 1 to 3 retry the turn and the
                    // fourth reports UnHandleTurningError with a motorization error code.
                    if (angleOverFlowTimes > 3)
                    {
                        //超过三次溢出，报异常
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("RotateErrorAndPositionNotReachFormat", angleOverFlowTimes));
                        chSdParmeter.NotIgnorableErrorCallBack(css, new SdError()
                        {
                            ResultCode = SdErrorCode.UnHandleTurningError,
                            InnerErrorResult = CMD.ExecuteResult.Leica_Motorization_error
                        });
                    }
                    else
                    {
                        // Retries the same target; on success, the next arrival comes back through
                        // DoAfterFinishTurning and into this handler again.
                        var r = css.TurnPosition(targetHar, targetVar, false);
                        if (!r.IsSuccess)
                        {
                            chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Communication_anomaly"));
                            chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                        }
                        else
                        {
                            //到达回调在TurnPosition做的
                        }
                    }
                }
            };
            // Starts the measurement chain: the first distance of the first face is requested with
            // isFirstRead set to true.
            DoAfterSetReflectorSuccess = delegate (TSComunicationManager css)
            {
                getSd(css, reflector, true, chSdParmeter);
            };
            DoAfterGetSD = delegate (TSComunicationManager css, SDdata sd)
            {
                //Do1.按指定矩阵模式的角度取回来数据
                CMD.TMC_FACE face = (CMD.TMC_FACE)(sd.Var > 180 ? 1 : 0);
                // A vertical reading above 180 degrees casts to enum value 1 and anything else to
                // 0; readings matching TMC_FACE_1 go to Face1Sds, and all others go to Face2Sds.
                if (face == CMD.TMC_FACE.TMC_FACE_1)
                {
                    sdResult.Face1Sds.Add(sd);
                }
                else
                {
                    sdResult.Face2Sds.Add(sd);
                }
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, singleReadLog(sd));
                //Do.2如果数据个数不够，则再次测距
                if ((face == CMD.TMC_FACE.TMC_FACE_1 && sdResult.Face1Sds.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime) ||
                    (face == CMD.TMC_FACE.TMC_FACE_2 && sdResult.Face2Sds.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime))
                {
                    // Until the current face holds GetSdRepeatTime readings, another distance is
                    // requested with isFirstRead false. For example, with a repeat time of 2 the
                    // first reading triggers a second, and the second reaches the difference
                    // check.
                    getSd(css, reflector, false, chSdParmeter);
                }
                else
                {
                    //Do3：2个或者4个一组计算较差。
                    var sds = face == CMD.TMC_FACE.TMC_FACE_1 ? sdResult.Face1Sds : sdResult.Face2Sds;
                    // Averages this face's readings into avgSdData and reports whether their
                    // spread is within the limits in CheckReadingDiffParam.
                    var readingDIffResult = OverFlowChecker.IsReadingDifferenceAvailable(sds, out AvgSdData avgSdData, chSdParmeter.CheckReadingDiffParam);
                    // A single reading has no differences to show, so the difference log is
                    // written only when there are two or more readings.
                    if (sds.Count >= 2)
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, readingDiffLog(avgSdData));
                    }
                    //Do4.较差超限
                    if (!readingDIffResult)
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("ReadingDiffOverFlow"));
                        // A failed spread check ends the run with ReadDiffOverFlow, with the
                        // average attached; no further read or turn is started.
                        chSdParmeter.NotIgnorableErrorCallBack(css, new SdError()
                        {
                            ResultCode = SdErrorCode.ReadDiffOverFlow,
                            AvgSdData = avgSdData
                        });
                    }
                    else
                    {
                        //Do.5面赋值
                        if (face == CMD.TMC_FACE.TMC_FACE_1)
                        {
                            // Face 1 averages become the left result and face 2 averages the right
                            // one; the other face's slot keeps whatever it already held.
                            sdResult.LSd = avgSdData;
                        }
                        else
                        {
                            sdResult.RSd = avgSdData;
                        }
                        // Once both faces are averaged the set is complete, and the collected
                        // result goes to the success callback.
                        if (sdResult.LSd != null && sdResult.RSd != null)
                        {
                            chSdParmeter.GetSdDataCallBack(css, sdResult);
                        }
                        else
                        {
                            //需要测另一面
                            GetOtherFacePosition(sd, out targetHar, out targetVar);
                            chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Inverted_scope_measurement"));
                            // The opposite-face target is stored before ChangeFace, so the angle
                            // handler can use it when the flip finishes; a failed ChangeFace call
                            // is reported as a communication fault.
                            var r = ChangeFace(false);
                            if (!r.IsSuccess)
                            {
                                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Communication_anomaly"));
                                chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                            }
                        }
                    }
                }
            };
            //不完全改正的处理和架镜检测的处理
            DoAfterWithOutFullCorrectionOnGetAngle = DoAfterGetAngle;
            // Readings flagged with either condition are logged with their full explanation. They
            // are then treated as normal readings unless IsContinueWhileIgnorableErrorCallBack
            // returns false, and without that callback they are always accepted. DoAfterGetSD is
            // read when the handler runs, so it uses the handler assigned above.
            DoAfterAccuracyCannotBeGuaranteedOnGetSD = DoAfterWithOutFullCorrectionOnGetSD = async delegate (TSComunicationManager css, SDdata sd)
            {
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, CMD.ExecuteResultToString.ToFullExplainString(sd.ER));
                if (chSdParmeter.IsContinueWhileIgnorableErrorCallBack == null || await chSdParmeter.IsContinueWhileIgnorableErrorCallBack(css, sd.ER))
                {
                    DoAfterGetSD?.Invoke(css, sd);
                }
            };
            // Only the reflector command is sent here. The return value tells whether that command
            // succeeded, while the measurement outcome arrives later through the callbacks.
            return SetReflector(reflector, chSdParmeter.AutoSetATR, false);
        }

        /// <summary>
        /// 测量一测回斜距，平均斜距小于指定长度时只测一个盘位
        /// </summary>
        /// <param name="reflector"></param>
        /// <param name="chSdParmeter"></param>
        /// <param name="sdLenght">斜距长度阈值：一个盘位的平均斜距小于它时直接返回结果，小于等于0则始终测两个盘位</param>
        /// <returns></returns>
        public CommonExecuteResult GetOneChSdWhileSdOverLenght(ReflectorDefine reflector, GetSdParmeter<ChSdResult> chSdParmeter, double sdLenght = 100)
        {
            if (haveDisposed)
            {
                return HaveDisposedRes;
            }
            // Same captured opposite-face target as above, filled before each face change and
            // compared on each arrival.
            double targetHar = 0, targetVar = 0;
            int angleOverFlowTimes = 0;
            setCommoErrorCallBlack(chSdParmeter.NotIgnorableErrorCallBack, chSdParmeter.InnerLogDisplayCallBack);
            var sdResult = new ChSdResult();
            // Unlike GetOneChSdData, this method reads angles with true and sends its retry turns
            // with true.
            DoAfterFinishTurning = delegate (TSComunicationManager css)
            {
                // As in the other method, a failed angle request is reported as a communication fault.
                var res = GetAngle(true);
                if (!res.IsSuccess)
                {
                    chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, FormatHelper.GetWord("Communication_anomaly"));
                    chSdParmeter.NotIgnorableErrorCallBack(this, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                }
            };
            DoAfterGetAngle = delegate (TSComunicationManager css, AngleData angle)
            {
                if (OverFlowChecker.IsAngleNotOverFlow(angle.Har, angle.Var, targetHar, targetVar, 2))
                {
                    angleOverFlowTimes = 0;
                    doAfterGetAngleOnGetSd(css, angle, reflector, sdResult, chSdParmeter);
                }
                else
                {
                    //转完了，到达的位置溢出了。
                    angleOverFlowTimes++;
                    if (angleOverFlowTimes > 3)
                    {
                        //超过三次溢出，报异常
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("RotateErrorAndPositionNotReachFormat", angleOverFlowTimes));
                        chSdParmeter.NotIgnorableErrorCallBack(css, new SdError()
                        {
                            ResultCode = SdErrorCode.UnHandleTurningError,
                            InnerErrorResult = CMD.ExecuteResult.Leica_Motorization_error
                        });
                    }
                    else
                    {
                        // Retry turns pass true here, matching the true flag on GetAngle in this
                        // method.
                        var r = css.TurnPosition(targetHar, targetVar, true);
                        if (!r.IsSuccess)
                        {
                            chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Communication_anomaly"));
                            chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                        }
                        else
                        {
                            //到达回调在TurnPosition做的
                        }
                    }
                }
            };
            // Starts the chain after the reflector is set, exactly as in GetOneChSdData.
            DoAfterSetReflectorSuccess = delegate (TSComunicationManager css)
            {
                getSd(css, reflector, true, chSdParmeter);
            };
            // Assigned after setCommoErrorCallBlack, so an abnormal turn leads to an angle read
            // instead of ending the run.
            DoAfterTurnPositionAbnormal = delegate (TSComunicationManager c, CMD.ExecuteResult s)
            {
                //转向完成不代表测量完成，还需要更改测量模式。
                //那么这里也应该设置每次转向动作后，都应该更改一次测量模式
                var res = GetAngle(true);
                if (!res.IsSuccess)
                {
                    chSdParmeter.InnerLogDisplayCallBack?.Invoke(this, FormatHelper.GetWord("Communication_anomaly"));
                    chSdParmeter.NotIgnorableErrorCallBack(this, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                }
            };
            DoAfterGetSD = delegate (TSComunicationManager css, SDdata sd)
            {
                //Do1.按指定矩阵模式的角度取回来数据
                CMD.TMC_FACE face = (CMD.TMC_FACE)(sd.Var > 180 ? 1 : 0);
                if (face == CMD.TMC_FACE.TMC_FACE_1)
                {
                    sdResult.Face1Sds.Add(sd);
                }
                else
                {
                    sdResult.Face2Sds.Add(sd);
                }
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, singleReadLog(sd));
                //Do.2如果数据个数不够，则再次测距
                if ((face == CMD.TMC_FACE.TMC_FACE_1 && sdResult.Face1Sds.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime) ||
                    (face == CMD.TMC_FACE.TMC_FACE_2 && sdResult.Face2Sds.Count < chSdParmeter.CheckReadingDiffParam.GetSdRepeatTime))
                {
                    getSd(css, reflector, false, chSdParmeter);
                }
                else
                {
                    //Do3：2个或者4个一组计算较差。
                    var sds = face == CMD.TMC_FACE.TMC_FACE_1 ? sdResult.Face1Sds : sdResult.Face2Sds;
                    var readingDIffResult = OverFlowChecker.IsReadingDifferenceAvailable(sds, out AvgSdData avgSdData, chSdParmeter.CheckReadingDiffParam);
                    if (sds.Count >= 2)
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, readingDiffLog(avgSdData));
                    }
                    //Do4.较差超限
                    if (!readingDIffResult)
                    {
                        chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("ReadingDiffOverFlow"));
                        chSdParmeter.NotIgnorableErrorCallBack(css, new SdError()
                        {
                            ResultCode = SdErrorCode.ReadDiffOverFlow,
                            AvgSdData = avgSdData
                        });
                    }
                    else
                    {
                        //Do.5面赋值
                        if (face == CMD.TMC_FACE.TMC_FACE_1)
                        {
                            sdResult.LSd = avgSdData;
                        }
                        else
                        {
                            sdResult.RSd = avgSdData;
                        }
                        // A face whose average distance is under sdLenght finishes the set on its
                        // own. For example, with the default of 100, a face 1 average of 57.3 m
                        // calls GetSdDataCallBack with RSd still null, while 250 m goes on to the
                        // other face. After the second face both results are set, so the success
                        // call follows either way.
                        if ((avgSdData.SD<sdLenght)||(sdResult.LSd != null && sdResult.RSd != null))
                        {
                            chSdParmeter.GetSdDataCallBack(css, sdResult);
                        }
                        else
                        {
                            //需要测另一面
                            GetOtherFacePosition(sd, out targetHar, out targetVar);
                            chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Inverted_scope_measurement"));
                            var r = ChangeFace(false);
                            if (!r.IsSuccess)
                            {
                                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Communication_anomaly"));
                                chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                            }
                        }
                    }
                }
            };
            //不完全改正的处理和架镜检测的处理
            DoAfterWithOutFullCorrectionOnGetAngle = DoAfterGetAngle;
            DoAfterAccuracyCannotBeGuaranteedOnGetSD = DoAfterWithOutFullCorrectionOnGetSD = async delegate (TSComunicationManager css, SDdata sd)
            {
                chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, CMD.ExecuteResultToString.ToFullExplainString(sd.ER));
                if (chSdParmeter.IsContinueWhileIgnorableErrorCallBack == null || await chSdParmeter.IsContinueWhileIgnorableErrorCallBack(css, sd.ER))
                {
                    DoAfterGetSD?.Invoke(css, sd);
                }
            };
            // Starts the chain; the return value reflects only the reflector command.
            return SetReflector(reflector, chSdParmeter.AutoSetATR, false);
        }
        /// <summary>
        /// Requests one distance reading, using the reflector's haveRefl flag and the first-read
        /// flag. The reading arrives through DoAfterGetSD or one of the GetSD condition handlers. A
        /// failed request is reported as ComnAbnormal, and the result is also returned, though the
        /// calls above discard it.
        /// </summary>
        CommonExecuteResult getSd(TSComunicationManager css, ReflectorDefine reflector, bool isFirstRead, IGetSdErrorCallBack chSdParmeter)
        {
            var r = GetRichSD(reflector.haveRefl,
                isFirstRead, false);
            if (!r.IsSuccess)
            {
                chSdParmeter.NotIgnorableErrorCallBack?.Invoke(css, new SdError()
                {
                    ResultCode = SdErrorCode.ComnAbnormal
                });
            }
            return r;
        }
        /// <summary>
        /// 测角成功之后，判断另外一面数据是否正确，正确则测距，
        /// 不正确则再次转向到另一面的位置。
        /// </summary>
        /// <param name="css"></param>
        /// <param name="angle"></param>
        /// <param name="reflector"></param>
        /// <param name="sdResult"></param>
        /// <param name="chSdParmeter"></param>
        void doAfterGetAngleOnGetSd(TSComunicationManager css, AngleData angle, ReflectorDefine reflector, ChSdResult sdResult, IGetSdErrorCallBack chSdParmeter)
        {
            //Do1.判断另外一面数据是否正确，正确则测距，
            var riseData = sdResult.LSd != null ? sdResult.LSd : sdResult.RSd;
            // The reference is the face already averaged, LSd first and otherwise RSd, so one face
            // must have been completed. If the arrival lies within the allowance of that face's
            // opposite position, the new face's first distance is requested.
            if (isTurnOtherFaceCorrect(riseData, angle))
            {
                getSd(css, reflector, true, chSdParmeter);
            }
            else
            {
                //Do.1.1不正确则再次转向
                double targetHar, targetVar;
                // The target is recomputed here from the stored average rather than from the
                // single reading used before ChangeFace. The turn is sent with false whichever
                // public method started the run, and this retry does not add to the overflow
                // counter.
                GetOtherFacePosition(riseData, out targetHar, out targetVar);
                var r = TurnPosition(targetHar, targetVar, false);
                if (!r.IsSuccess)
                {
                    chSdParmeter.InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Communication_anomaly"));
                    chSdParmeter.NotIgnorableErrorCallBack(css, new SdError() { ResultCode = SdErrorCode.ComnAbnormal });
                }
                else
                {
                    //到达回调在TurnPosition做的
                }
            }
        }
        /// <summary>
        /// Angles are in degrees, so each difference is multiplied by 3600 and compared in arc
        /// seconds against the allowance, 100″ by default. For example, a target Har of 210.00° and
        /// a reading of 210.02° give 72″ and pass, while a Var difference of 0.03° gives 108″ and
        /// fails. The horizontal difference goes through GetdHar; the vertical one is a plain
        /// subtraction.
        /// </summary>
        static bool isTurnOtherFaceCorrect(AngleData lastFaceData, AngleData thisFaceData, double turnPositionAllowError = 100)
        {
            GetOtherFacePosition(lastFaceData, out double targetHar, out double targetVar);
            if (Math.Abs(AngCoordCaculater.GetdHar(targetHar, thisFaceData.Har)) * 3600 > turnPositionAllowError ||
                Math.Abs(thisFaceData.Var - targetVar) * 3600 > turnPositionAllowError)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The opposite face lies 180° away in azimuth and mirrored on the vertical circle. For
        /// example, Har 30.5° and Var 85.2° give CastAzimuth(210.5) and 274.8°, which the face rule
        /// in the distance handler classes as face 2.
        /// </summary>
        static void GetOtherFacePosition(AngleData lastFaceData, out double targetHar, out double targetVar)
        {
            targetHar = AngCoordCaculater.CastAzimuth(lastFaceData.Har + 180);
            targetVar = 360 - lastFaceData.Var;
        }
        /// <summary>
        /// Builds the multi-line log for a face average: first the largest differences between
        /// readings, then the accuracy estimates. Angle values are printed to one decimal in arc
        /// seconds and distances in millimetres.
        /// </summary>
        static string readingDiffLog(AvgSdData avgSdData)
        {
            var sb = new StringBuilder();
            sb.AppendLine(FormatHelper.GetWord("Maximum_difference_between_two_overlapping_readings_title"));
            sb.AppendLine(FormatHelper.GetWord("Horizontal_angle_reading_difference_title") + avgSdData.MaxHarDiff.ToString("F1") + "″");
            sb.AppendLine(FormatHelper.GetWord("Vertical_disk_reading_difference_Title") + avgSdData.MaxVarDiff.ToString("F1") + "″");
            sb.AppendLine(FormatHelper.GetWord("Difference_in_slant_distance_readings") + avgSdData.MaxSdDiff.ToString("F1") + "mm");
            sb.AppendLine(FormatHelper.GetWord("Horizontal_distance_reading_difference_title") + avgSdData.MaxHdDiff.ToString("F1") + "mm");
            sb.AppendLine(FormatHelper.GetWord("MeanSquareErrorEstimationFormat"));
            sb.AppendLine(FormatHelper.GetWord("HorizontalAngleTitle") + avgSdData.HarAcc.ToString("F1") + "″");
            sb.AppendLine(FormatHelper.GetWord("VerticalAngleTitle") + avgSdData.VarAcc.ToString("F1") + "″");
            sb.AppendLine(FormatHelper.GetWord("SlopeDistanceValueTitle") + avgSdData.SDAcc.ToString("F1") + "mm");
            sb.AppendLine(FormatHelper.GetWord("HorizontalDistanceValueFormat", avgSdData.HDAcc.ToString("F1")) + "mm");
            return sb.ToString();
        }
        /// <summary>
        /// Formats one reading as log text: angles in degrees to five decimals and the slope
        /// distance in metres to four, with each line ending in CRLF.
        /// </summary>
        static string singleReadLog(SDdata sd)
        {
            string log = FormatHelper.GetWord("Empty");
            log += FormatHelper.GetWord("Single_measurement_value_title");
            log += FormatHelper.GetWord("HorizontalAngleTitle") + sd.Har.ToString("F5") + "°\r\n";
            log += FormatHelper.GetWord("VerticalAngleTitle") + sd.Var.ToString("F5") + "°\r\n";
            log += FormatHelper.GetWord("SlopeDistanceValueTitle") + sd.SD.ToString("F4") + "m\r\n";
            return log;
        }

        /// <summary>
        /// Installs handlers that turn each timeout and instrument failure into a log line plus one
        /// non-ignorable SdError with the matching code. Both public methods call this before their
        /// own assignments, so any field they also set, such as DoAfterTurnPositionAbnormal, ends
        /// up with their version.
        /// </summary>
        void setCommoErrorCallBlack(Action<TSComunicationManager, SdError> NotIgnorableErrorCallBack, Action<TSComunicationManager, string> InnerLogDisplayCallBack)
        {
            //超时错误的处理
            DoAfterTurningTimeOut = delegate (TSComunicationManager css)
            {
                // Turning, angle, reflector and distance timeouts all report the same TimeOut code
                // and differ only in their log text.
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MakePositionTimeOut"));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.TimeOut
                });
            };
            DoAfterGetAngleTimeOut = delegate (TSComunicationManager css)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("AngleMeasureTimeout"));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.TimeOut
                });
            };
            DoAfterSetReflectorTimeOut = delegate (TSComunicationManager css)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("ReflectorSetTimeout"));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.TimeOut
                });
            };
            DoAfterGetSDTimeOut = delegate (TSComunicationManager css)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("GetSdTimeOut"));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.TimeOut
                });
            };
            // An exceeded tilt limit stops the run with DipAngleGauge, keeping the instrument's
            // code for the caller.
            DoAfterDip_Angle_Gauge = delegate (TSComunicationManager css, CMD.ExecuteResult er)
            {
                //出现倾角超限
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Tilt_angle_exceeds_the_limit_format", CMD.ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.DipAngleGauge,
                    InnerErrorResult = er
                });
            };
            DoAfterGetAngleAbnormal = delegate (TSComunicationManager css, CMD.ExecuteResult er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("AngleMeasureErrorFormat", CMD.ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.UnHandleAngleError,
                    InnerErrorResult = er
                });
            };
            // Generic turning-error handler; within the two public methods it is replaced right
            // after this call.
            DoAfterTurnPositionAbnormal = delegate (TSComunicationManager css, CMD.ExecuteResult er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("TurnErrorFormat", CMD.ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.UnHandleTurningError,
                    InnerErrorResult = er
                });
            };
            // A missing target is fatal here, and its code is taken from the ER field of the
            // AngleData passed in.
            DoAfterNoTargetFoundOnGetSD = delegate (TSComunicationManager css, AngleData er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("NoTargetFoundFormat", CMD.ExecuteResultToString.ToFullExplainString(er.ER)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.TargetNotFound,
                    InnerErrorResult = er.ER
                });
            };
            // Poor environmental conditions and a general distance failure share one handler, and
            // both report UnHandleGetSdError.
            DoAfterInadequateEnvironmentConditionsOnGetSD = DoAfterGetSDAbnormal = delegate (TSComunicationManager css, CMD.ExecuteResult er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MeasureDistanceErrorFormat", CMD.ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.UnHandleGetSdError,
                    InnerErrorResult = er
                });
            };
            // A reading where only the angles are valid is rejected like a distance failure, using
            // that reading's ER code.
            DoAfterOnlyAngleMeasurementValidOnGetSD = delegate (TSComunicationManager css, SDdata er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("MeasureDistanceErrorFormat", CMD.ExecuteResultToString.ToFullExplainString(er.ER)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.UnHandleGetSdError,
                    InnerErrorResult = er.ER
                });
            };
            // A reflector setting failure stops the chain before any distance is requested, since
            // only the success handler starts reading.
            DoAfterSetReflectorAbnormal = delegate (TSComunicationManager css, CMD.ExecuteResult er)
            {
                InnerLogDisplayCallBack?.Invoke(css, FormatHelper.GetWord("Setting_reflector_error_format", CMD.ExecuteResultToString.ToFullExplainString(er)));
                NotIgnorableErrorCallBack(css, new SdError()
                {
                    ResultCode = SdErrorCode.UnHandleSetReflectorError,
                    InnerErrorResult = er
                });
            };
        }
    }
}

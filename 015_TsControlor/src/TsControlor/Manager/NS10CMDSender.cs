/*
 * Extends the base TM command sender for the NS10 instrument, using CMD_NS10 to build command
 * strings. Most methods follow one pattern: install a reply handler through
 * SetCmdStringReceiveCallBack or Set_Default_OrginalDataReceive, then send a command with
 * WriteLine and return the write result. Answers therefore reach callers only through callbacks.
 * Chained operations send each next command from inside the previous reply handler. Shared state
 * is a stop event, which doubles as a lock against overlapping stop requests, and a cancellation
 * source that lets a new initialisation abort the delayed settings of the previous one.
 */
using System;
using QuariLor;
using TsControlor.Model;
using TsControlor.CMD;
using System.Threading;
using sp = AlveTix.StringHelper;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra;
using QuataLor.Async;

namespace TsControlor.Manager
{
    public class NS10CMDSender : LeicaTMCMDSender
    {
        /// <summary>
        /// Same object as CmdProductor, kept with its concrete type so NS10-only commands can be
        /// built; a subclass that swaps CmdProductor leaves this field unchanged.
        /// </summary>
        TsControlor.CMD.CMD_NS10 ns10Cmd;
        /// <summary>
        /// Used both as a Monitor lock in SetStopMeasureAndMotor and as the signal its reply
        /// handlers set; Close sets and then disposes it.
        /// </summary>
        private readonly AutoResetEvent stopAutoResetEvent = new AutoResetEvent(false);
        private bool isStoped = false;
        /// <summary>
        /// Belongs to the delayed settings sequence in InitialTs; each call cancels and replaces
        /// it.
        /// </summary>
        private volatile CancellationTokenSource CancellationTokenSource = null;

        public NS10CMDSender(AlveTix.GalrerenComunication.ICommunicator Owner, TsControlor.Model.BaseInstrument Setting) : base(Owner, Setting)
        {
            CmdProductor = ns10Cmd = new TsControlor.CMD.CMD_NS10();
        }
        /// <summary>
        /// Builds only the command producer; no communicator or instrument setting is passed to the
        /// base.
        /// </summary>
        public NS10CMDSender() {
            CmdProductor = ns10Cmd = new TsControlor.CMD.CMD_NS10();
        }

        public override CommonExecuteResult GetFastSD(Action<SDdata> callBack)
        {
            // Taken before the distance request, so TimeSpent is the milliseconds until the
            // DoMeasure reply arrives and does not include GetFullMea.
            DateTime sendSdTime = DateTime.Now;
            return DoMeasure(TsControlor.CMD.TMC_MEASURE_PRG.TMC_DEF_DIST, TsControlor.CMD.TMC_INCLINE_PRG.TMC_MEA_INC, (ER) =>
            {
                // A failed distance start is reported as an SDdata carrying only ER, and
                // GetFullMea is skipped.
                if (ER != TsControlor.CMD.ExecuteResult.OK)
                {
                    callBack?.Invoke(new TsControlor.SDdata() { ER = ER });
                    return;
                }
                double timeSpent = (DateTime.Now - sendSdTime).TotalMilliseconds;
                TsControlor.CMD.TMC_INCLINE_PRG c = Instrument.SdMode;
                // Reads the full measurement with the instrument's configured SdMode incline
                // program. The two inclines and AngleAcc are multiplied by 3600 and rounded to one
                // decimal: 0.0012 becomes 4.32, then 4.3.
                GetFullMea(2000, c, (GR) =>
                {
                    callBack?.Invoke(new TsControlor.SDdata()
                    {
                        Har = GR.Har,
                        Var = GR.Var,
                        SD = GR.SD,
                        ER = GR.SR,
                        CrossIncl = Math.Round(GR.CrossIncl * 3600, 1),
                        LenIncl = Math.Round(GR.LenIncl * 3600, 1),
                        AngleAcc = Math.Round(GR.AngleAcc * 3600, 1),
                        TimeSpent = timeSpent,
                        Temperature = GR.Temperature
                    });
                    return CommonExecuteResult.Success;
                });
            });
        }

        /// <summary>
        /// 停止测量和停止马达转动
        /// </summary>
        /// <param name="onStop"></param>
        /// <returns></returns>
        public override CommonExecuteResult SetStopMeasureAndMotor(Action onStop)
        {
            // If another call already holds the lock, this one returns Success at once without
            // sending anything.
            if (!Monitor.TryEnter(stopAutoResetEvent))
            {
                return CommonExecuteResult.Success;
            }
            try
            {
                // Clears any leftover signal so the 300 ms waits below only end on replies to
                // these commands.
                stopAutoResetEvent.Reset();
                Set_Default_OrginalDataReceive((re) =>
                {
                    stopAutoResetEvent.Set();
                });
                // First step: stop measurement and motor, then wait up to 300 ms for any reply; a
                // timeout does not stop the sequence.
                WriteLine(CmdProductor.CMDStopMeasureAndMotor);
                stopAutoResetEvent.WaitOne(300);
                // Second step: once DoMeasure with TMC_STOP replies, whatever its result, the
                // stop-controller command is sent. onStop runs only when a reply to that command
                // arrives, which may be after this method has returned.
                DoMeasure(TMC_MEASURE_PRG.TMC_STOP, TMC_INCLINE_PRG.TMC_AUTO_INC, (re) =>
                {
                    SetReceiveCallBack((data) =>
                    {
                        stopAutoResetEvent.Set();
                        onStop?.Invoke();
                    });
                    WriteCmdLine(CmdProductor.CMD_StopController(MOT_STOPMODE.MOT_NORMAL));
                });
                stopAutoResetEvent.WaitOne(300);

            }
            catch (Exception)
            {

            }
            finally
            {
                // Released in finally so an exception in the sequence never leaves later stop
                // calls locked out.
                Monitor.Exit(stopAutoResetEvent);
            }
            // The result is Success on every path, including timeouts and exceptions.
            return CommonExecuteResult.Success;
        }

        public CommonExecuteResult SetEdmModeForNTS(CMD_NS10.EdmMode edmMode, Action<ExecuteResult> onSet)
        {
            // onSet receives the instrument's result code for the EDM mode command; the return
            // value only reflects the write.
            Set_Default_OrginalDataReceive(onSet);
            return WriteLine(ns10Cmd.CMD_SetEdmModeForNTS(edmMode));
        }

        public override CommonExecuteResult TrackStop()
        {
            // Any reply line to the tracking-off command triggers a switch of the EDM mode to
            // NTimesAvg, sent without a callback.
            SetCmdStringReceiveCallBack((cmd) =>
            {
                SetEdmModeForNTS(CMD_NS10.EdmMode.NTimesAvg, null);
            });
            return WriteLine(CmdProductor.CMDAtuoTrackingOff);
        }
        public override CommonExecuteResult GetPrismCoordiante(string name, ReflectorDefine reflectorDefine, int escapeTime, Action<string, Coordinate, TsControlor.Model.ReflectorDefine, ExecuteResult> callBack)
        {
            string CMDSN = "100036";
            SetCmdStringReceiveCallBack((cmd) =>
            {
                // Groups in order are return code, E, N and Z values, reflector type number, prism
                // constant and point name; the numbers may carry a sign and decimals.
                string str = @"%R1P,0,0:(?<RC>\d+),(?<PE>\-?\d+(\.\d+)?),(?<PN>\-?\d+(\.\d+)?),(?<PZ>\-?\d+(\.\d+)?),(?<PT>\d+),(?<PC>\-?\d+(\.\d+)?),(?<NAME>[a-zA-Z0-9_]+)";
                Match aTR_KeepOnMatch = Regex.Match(cmd, str);
                if (!aTR_KeepOnMatch.Success)
                {
                    // An error reply carrying only a return code goes to callBack; other replies
                    // that do not match are ignored, and the caller sees no timeout here.
                    var result = ExecuteResult.OK;
                    if (CmdProductor.IsExecuteResult(cmd, ref result) && result != ExecuteResult.OK)
                    {
                        callBack?.Invoke(name, default(Coordinate), reflectorDefine, result);
                    }
                    return;
                }
                // %R1P, 0, 0: 0, 17.340, 27.162, 0.324, 2, 0.000, P0001

                int rc = Convert.ToInt32(aTR_KeepOnMatch.Groups["RC"].Value);
                // For a reply %R1P,0,0:0,17.340,27.162,0.324,2,0.000,P0001 this gives rc 0, pe
                // 17.340, pn 27.162, pz 0.324, type 2 and constant 0.000.
                double pe = Convert.ToDouble(aTR_KeepOnMatch.Groups["PE"].Value, CultureInfo.InvariantCulture);
                double pn = Convert.ToDouble(aTR_KeepOnMatch.Groups["PN"].Value, CultureInfo.InvariantCulture);
                double pz = Convert.ToDouble(aTR_KeepOnMatch.Groups["PZ"].Value, CultureInfo.InvariantCulture);
                var caName = Convert.ToString(aTR_KeepOnMatch.Groups["NAME"].Value);
                ReflectorType pt = (ReflectorType)Convert.ToInt32(aTR_KeepOnMatch.Groups["PT"].Value);
                double pc = Convert.ToDouble(aTR_KeepOnMatch.Groups["PC"].Value, CultureInfo.InvariantCulture);
                // Coordinate gets N first, then E and Z, and the name passed on comes from the
                // reply, not from the name argument.
                callBack?.Invoke(caName, new Coordinate(pn, pe, pz), new TsControlor.Model.ReflectorDefine()
                {
                    RefressType = pt,
                    Prism_Constant = pc,
                }, (ExecuteResult)rc);
            });
            // The prism constant is formatted with the invariant culture, so a dot is always the
            // decimal separator in the command.
            return WriteLine(string.Format("%R1Q,{0}:{1},{2},{3},{4}", CMDSN, name, (int)reflectorDefine.RefressType, reflectorDefine.Prism_Constant.ToString(CultureInfo.InvariantCulture), escapeTime));
        }

        public override void Close()
        {
            // The base is closed on every call; the flag only keeps the event from being set and
            // disposed twice.
            base.Close();
            if (isStoped)
            {
                return;
            }
            isStoped = true;
            if (stopAutoResetEvent != null)
            {
                // Setting before disposing releases a thread blocked in one of the 300 ms waits of
                // SetStopMeasureAndMotor.
                stopAutoResetEvent.Set();
                stopAutoResetEvent.Dispose();
            }
        }
        public override CommonExecuteResult SetRefectorConst(ReflectorDefine reflector, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            // Three branches. Reflectorless and tape each use a dedicated command and pass the
            // original reflector back. Every other type first sets the target type to BAP_REFL_USE
            // and then defines the prism from the converted type.
            BAP_REFLTYPE bAP_REFLTYPE = ConvertRefressTypeToBAP_REFLTYPE(reflector.RefressType);


            if (reflector.RefressType == ReflectorType.REFLECTORLESS)
            {
                return SetReflectLess((er) =>
                {
                    callBack?.Invoke(er, reflector);
                }, autoSetATR);
            }
            else if (reflector.RefressType == ReflectorType.TAPE)//检测到反射体为反射贴片时，切换为NTS模式
            {
                return SetTargetTypeForNTS(CMD_NS10.NTSTargetType.Tape, (er) =>
                {
                    callBack?.Invoke(er, reflector);
                }, autoSetATR);
            }
            else
                return SetTargetType(BAP_TARGET_TYPE.BAP_REFL_USE, ER2 =>
                {
                    // A failure setting the target type ends the chain, and SetSelfDefinePrism is
                    // not called.
                    if (ER2 != ExecuteResult.OK)
                    {
                        callBack?.Invoke(ER2, reflector);
                        return;
                    }
                    SetSelfDefinePrism(reflector, callBack, bAP_REFLTYPE, autoSetATR);
                });

        }
        /// <summary>
        /// 用于玛瑙仪器兼容
        /// </summary>
        /// <param name="bAP_REFLTYPE"></param>
        /// <param name="callback"></param>
        /// <param name="autoSetATR"></param>
        /// <returns></returns>
        public CommonExecuteResult SetTargetTypeForNTS(CMD_NS10.NTSTargetType bAP_REFLTYPE, Action<ExecuteResult> callback, bool autoSetATR)
        {
            // The callback gets the target-type result directly on failure or when autoSetATR is
            // false; otherwise it gets the result of switching user ATR on.
            Set_Default_OrginalDataReceive((res) =>
            {
                if (res != ExecuteResult.OK)
                {
                    callback?.Invoke(res);
                    return;
                }
                if (!autoSetATR)
                {
                    callback?.Invoke(res);
                    return;
                }
                SetUserAtrState(ON_OFF_TYPE.ON, ER5 =>
                {
                    callback?.Invoke(ER5);
                });
            });
            return WriteLine(ns10Cmd.CMD_SetTargetTypeForNTS(bAP_REFLTYPE));
        }

        public override async Task<TSExecuteResult> InitialTs<T>(T ts, long timeOutMS)
        {
            // Cancels and drops the previous initialisation's token, so its pending delays end and
            // its remaining settings are skipped.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = null;
            TSExecuteResult<string> idRes;
            // The ID request is registered as the current operation; if it was cancelled from
            // outside, the method returns before any setting is sent.
            using (var opt = ts.GetInstrumentIDAsync(10_000))
            {
                CurrentOperating = opt;
                idRes = await opt.Start().ConfigureAwait(false);
                if (idRes.IsOutterCancel)
                {
                    return idRes;
                }
            }
            // A failed ID read is only logged; the settings sequence still runs.
            if (idRes.IsSuccess)
            {
                ts.InstrumentID = idRes.Content;
                Log(QuariLor.FormatHelper.GetFormatString("InitializationFinishFormat", idRes.Content));
            }
            else
            {
                Log(idRes.ErrorMessage);
            }

            // A one-second delay precedes each setting, about four seconds in all. Cancelling the
            // token makes Task.Delay throw; the exception is caught, the remaining steps are
            // skipped and idRes is still returned.
            CancellationTokenSource = new CancellationTokenSource();
            var token = CancellationTokenSource.Token;
            try
            {
                await Task.Delay(1000, token).ConfigureAwait(false);
                ts.LaserLightOFF();//nts关闭指向光
                await Task.Delay(1000, token).ConfigureAwait(false);

                ts.SetUserAtrState(ON_OFF_TYPE.ON, false);//nts开启自动照准
                await Task.Delay(1000, token).ConfigureAwait(false);

                ts.SetInclineSwitch(true, false);//nts 开启双轴补偿
                await Task.Delay(1000, token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                ;
            }
            return idRes;
        }
        /// <summary>
        /// Private shortcuts marked DebuggerHidden so the debugger does not step into them; they
        /// only forward their arguments.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        private  void SetReceiveCallBack(Action<string> cmdStringReceiveCallBack, bool shutDownReceiveIfCallBackNull = false) => SetCmdStringReceiveCallBack(cmdStringReceiveCallBack, shutDownReceiveIfCallBackNull);
        [System.Diagnostics.DebuggerHidden]
        private  CommonExecuteResult WriteCmdLine(string inputCmd, bool isTsCmd = true) => WriteLine(inputCmd, isTsCmd);
        /// <summary>
        /// Speed is in degrees and is converted to radians. Left is a negative horizontal rate, so
        /// Speed 10 sends about -0.1745 and 0 vertical. The handler reports only non-OK result
        /// codes; OK replies and lines that are not result codes are ignored.
        /// </summary>
        public override CommonExecuteResult KeepTurningLeft(Action<ExecuteResult> onError)
        {
            SetCmdStringReceiveCallBack((cmd) =>
            {
                var result = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(cmd, ref result))
                {
                    if (result != ExecuteResult.OK)
                    {
                        onError?.Invoke(result);
                        return;
                    }
                }
            });
            return WriteLine(ns10Cmd.CMD_KeepTurning(-1 * MathTool.DegToRad(Speed), 0));
        }

        /// <summary>
        /// Same handling as KeepTurningLeft, with a positive horizontal rate.
        /// </summary>
        public override CommonExecuteResult KeepTurningRight(Action<ExecuteResult> onError)
        {
            SetCmdStringReceiveCallBack((cmd) =>
            {
                var result = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(cmd, ref result))
                {
                    if (result != ExecuteResult.OK)
                    {
                        onError?.Invoke(result);
                        return;
                    }
                }
            });
            return WriteLine(ns10Cmd.CMD_KeepTurning(MathTool.DegToRad(Speed), 0));
        }

        /// <summary>
        /// Vertical only: up is a positive rate in the second argument.
        /// </summary>
        public override CommonExecuteResult KeepTurningUp(Action<ExecuteResult> onError)
        {
            SetCmdStringReceiveCallBack((cmd) =>
            {
                var result = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(cmd, ref result))
                {
                    if (result != ExecuteResult.OK)
                    {
                        onError?.Invoke(result);
                        return;
                    }
                }
            });
            return WriteLine(ns10Cmd.CMD_KeepTurning(0, MathTool.DegToRad(Speed)));
        }

        /// <summary>
        /// Vertical only: down is a negative rate in the second argument.
        /// </summary>
        public override CommonExecuteResult KeepTurningDown(Action<ExecuteResult> onError)
        {
            SetCmdStringReceiveCallBack((cmd) =>
            {
                var result = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(cmd, ref result))
                {
                    if (result != ExecuteResult.OK)
                    {
                        onError?.Invoke(result);
                        return;
                    }
                }
            });
            return WriteLine(ns10Cmd.CMD_KeepTurning(0, -1 * MathTool.DegToRad(Speed)));
        }

        public override CommonExecuteResult StopTurning()
        {
            // The reply to the stop command is received and ignored.
            SetCmdStringReceiveCallBack((cmd) =>
            {
            });
            return WriteLine(ns10Cmd.CMD_StopKeepTurning());
        }
        /// <summary>
        /// Reads angles through GetAngle1 and repackages the result code, horizontal and vertical
        /// angles and both inclines, unchanged, into AngleData.
        /// </summary>
        public override CommonExecuteResult GetBubleData(Action<AngleData> callBack)
        {
            return GetAngle1((o) =>
            {
                var oo = o;
                oo.CrossIncline = oo.CrossIncline;
                oo.LengthIncline = oo.LengthIncline;
                callBack?.Invoke(new AngleData(oo.ER, oo.Har, oo.Var, oo.CrossIncline, oo.LengthIncline));
            });
        }
    }
}

/*
 * Controls a measuring instrument over a text command channel. Most methods register a reply
 * handler with SetCmdStringReceiveCallBack, then send a command with WriteLine and return only the
 * send result. The answer reaches the caller's callback later, and only when SokiaCMDJudger or a
 * parser recognises the reply. Setters usually write a value, pause, then send the matching read
 * command and compare the read-back before reporting success. Chained steps register the next
 * handler from inside the previous step's callback. Pre-scan timing, turning speed, the
 * search-range motor object and the initialisation token are instance state shared across calls.
 */
using InTheHand.Net.Sockets;
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Text.RegularExpressions;
using System.Web;
using System.Net.Sockets;
using System.IO.Ports;
using InTheHand.Net.Bluetooth;
using QuariLor;
using QuataLor.Async;
using TsControlor.Model;
using TsControlor.CMD;

namespace TsControlor.Manager
{
    public abstract class SokiaCMDSender : BaseTsCmdSendReceiveController, ITsFunctionExecutor
    {
        /// <summary>
        /// Separator used by GetSdWhileTracking to split comma-separated replies into fields.
        /// </summary>
        private static readonly char[] spliter = new[] { ',', };

        /// <summary>
        /// Builds the command strings that are written and tests incoming reply strings. Each
        /// handler that uses it invokes its callback only when the test succeeds, so replies of
        /// another kind are dropped silently.
        /// </summary>
        protected CMD_SokiaNet SokiaCMDJudger { get; set; } = new CMD_SokiaNet();
        /// <summary>
        /// Kept between calls: SetSearchRange overwrites only its two range fields, then writes
        /// this whole object through SetMotorConst.
        /// </summary>
        private motor motor = new motor();
        /// <summary>
        /// Time of the latest OK pre-scan reply. Null means no watcher has started for the current
        /// scan. The receive handler writes it, the thread-pool watcher reads it, and scan or stop
        /// calls reset it.
        /// </summary>
        private DateTime? lastGetSdTime = null;
        /// <summary>
        /// Pre-scan generation counter. ReflectorPreScan and SetStopMeasureAndMotor increment it,
        /// and a watcher started under an older value exits without reporting anything.
        /// </summary>
        private volatile int preScanGeneration = 0;
        /// <summary>
        /// Speed used by the KeepTurning direction methods. 16 is also the largest value
        /// SpeedToString emits.
        /// </summary>
        private int Speed = 16;
        /// <summary>
        /// 上次跟踪启动的时间
        /// </summary>
        private DateTime trackStart = DateTime.Now;

        /// <summary>
        /// 当前追踪SD返回指令的的取消token包
        /// </summary>
        private volatile CancellationTokenSource CancellationTokenSource = null;

        public SokiaCMDSender() { }

        /// <summary>
        /// Hands the communicator and settings to the base controller, which supplies WriteLine,
        /// SetCmdStringReceiveCallBack and the Instrument settings used below.
        /// </summary>
        public SokiaCMDSender(ICommunicator TSComunicationManager, BaseInstrument Setting)
            : base(TSComunicationManager, Setting)
        {

        }

        #region ITsFunctionExecutor 成员

        /// <summary>
        /// The return value tells only whether the ATR command was sent. The callback later reports
        /// OK when the motor settings read back show Search for ON or Default for OFF, and FailSet
        /// otherwise.
        /// </summary>
        public CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, Action<ExecuteResult> callBack)
        {
            // Set before the write, so the flag reflects the request even if the write fails.
            IsATROpen = ON_OFF_TYPE == ON_OFF_TYPE.ON;

            var res = WriteLine(SokiaCMDJudger.CMD_SetUserAtrState(ON_OFF_TYPE), true);
            if (!res.IsSuccess)
            {
                return res;
            }

            // Blocks the caller for 500 ms so the motor read-back is not sent straight after the
            // setting command.
            System.Threading.Thread.Sleep(500);
            return Get_GetMotorConst((m) =>
            {
                if (ON_OFF_TYPE == ON_OFF_TYPE.ON && m.Search_Method == Search_Method.Search
                ||
                ON_OFF_TYPE == ON_OFF_TYPE.OFF && m.Search_Method == Search_Method.Default)
                {
                    callBack?.Invoke(ExecuteResult.OK);
                }
                else
                {
                    callBack?.Invoke(ExecuteResult.FailSet);
                }
            });

        }

        /// <summary>
        /// Three steps run in order: write the coordinates, write the instrument height, then read
        /// both back through GetStationNEZH. OK is reported only when all four values match within
        /// 0.0001; for example, N 1000.00005 against 1000.0 passes.
        /// </summary>
        public CommonExecuteResult SetStationNEZ(double N, double E, double Z, double stationHight, Action<ExecuteResult> callBack)
        {
            var setNez = WriteLine(SokiaCMDJudger.CMD_SetStationNEZ(N, E, Z), true);
            if (!setNez.IsSuccess)
            {
                return setNez;
            }
            // Blocks 200 ms between the coordinate write and the height write, and again before
            // the read-back.
            System.Threading.Thread.Sleep(200);

            var res = SetStationHight(stationHight);
            if (!res.IsSuccess)
            {
                return res;
            }
            System.Threading.Thread.Sleep(200);

            return GetStationNEZH(nezh =>
            {
                if (Math.Abs(N - nezh.dN0) < 0.0001
                && Math.Abs(E - nezh.dE0) < 0.0001
                && Math.Abs(Z - nezh.dH0) < 0.0001
                && Math.Abs(stationHight - nezh.dHi) < 0.0001)
                {
                    callBack?.Invoke(ExecuteResult.OK);
                }
            });

        }

        public CommonExecuteResult SetBackSignNEZ(double N, double E, double Z)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetBackSignNEZ(N, E, Z), true);
        }

        public CommonExecuteResult SetTargetHeight(double TargetHeight)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetTargetHeight(TargetHeight), true);
        }

        /// <summary>
        /// Also used by SetStationNEZ as its second step.
        /// </summary>
        public CommonExecuteResult SetStationHight(double StationHight)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetInstrumentHight(StationHight), true);
        }

        /// <summary>
        /// The angle is formatted as a string without separators and split into three numeric
        /// groups for the command. The angles are then read back through GetHVAngle and compared
        /// with the request.
        /// </summary>
        public CommonExecuteResult SetAngle(double angle, Action<ExecuteResult> callBack)
        {
            var angStr = FormatHelper.DegreeAngToStringAng(angle, angleFormat: AngleStrFormat.NoSeperator);
            // Captures leading digits, skips any one character, then takes two digits and two
            // more; a string such as 123.3015 yields 123, 30 and 15.
            var res = Regex.Match(angStr, @"(\d+).(\d\d)(\d\d)");
            WriteLine(SokiaCMDJudger.CMD_SetTelescopeAngle(new[] { res.Groups[1].Value, res.Groups[2].Value, res.Groups[3].Value }), true);
            Action<AngleData> onSetAngleFinish = o =>
             {
                 var angDate = o;
                 if (angDate.ER == ExecuteResult.OK)
                 {
                     // Degrees are scaled to seconds and must be under 20. A 0.005° difference
                     // gives 18, which is OK; 0.006° gives 21.6, which is FailSet.
                     if (Math.Abs(angDate.Har - angle) * 3600 < 20)
                     {
                         callBack(ExecuteResult.OK);
                     }
                     else
                     {
                         callBack(ExecuteResult.FailSet);
                     }
                 }
                 else
                 {
                     // A failed angle read passes its own error through unchanged.
                     callBack(angDate.ER);
                 }
             };
            return GetHVAngle(onSetAngleFinish);
        }


        /// <summary>
        /// Without autoSetATR, or for a reflectorless target, the constant is written directly.
        /// Otherwise ATR is switched on first, and the constant is written only after ATR reports
        /// OK. A failed ATR step reports its error together with the unchanged reflector.
        /// </summary>
        public CommonExecuteResult SetRefectorConst(ReflectorDefine reflector, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            if (!autoSetATR || reflector.RefressType == ReflectorType.REFLECTORLESS)
            {
                return setRefectorConst(reflector, callBack);
            }
            return SetUserAtrState(ON_OFF_TYPE.ON, er =>
            {
                if (er != ExecuteResult.OK)
                {
                    callBack?.Invoke(er, reflector);
                }
                else
                {
                    setRefectorConst(reflector, callBack);
                }
            });
        }

        /// <summary>
        /// Reads the instrument constants with "B" and passes on only the prism constant.
        /// </summary>
        public CommonExecuteResult GetRefectorConst(Action<double> doAfterGetPrismConst)
        {
            #region Receive Handle

            Action<string> onReceivePrismConst = (string Data) =>
            {
                var bcommand = new BCommand();
                if (SokiaCMDJudger.IsInstrumentContant(Data, bcommand))
                {
                    doAfterGetPrismConst?.Invoke(bcommand.PrismConst);
                }
            };
            #endregion

            SetCmdStringReceiveCallBack(onReceivePrismConst);
            return WriteLine("B", true);

        }

        /// <summary>
        /// 检查是否发送成功并返回
        /// </summary>
        /// <param name="Reflector"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        protected virtual CommonExecuteResult setRefectorConst(ReflectorDefine Reflector, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            // Returns early if the write was not sent, then blocks for 1 s and reads the constants
            // with "B". The callback gets OK only when the read prism constant equals the
            // requested one exactly; any other value gives UnknownError.
            var setPresFunc = WriteLine(SokiaCMDJudger.CMD_SetRelectorConstant(Reflector.RefressType, Reflector.Prism_Constant, 30), true);
            if (!setPresFunc.IsSuccess) return setPresFunc;

            System.Threading.Thread.Sleep(1000);

            #region Receive Handle

            Action<string> onReceivePresConst = Data =>
            {
                var bcommand = new BCommand();
                if (SokiaCMDJudger.IsInstrumentContant(Data, bcommand))
                {
                    callBack?.Invoke(bcommand.PrismConst == Reflector.Prism_Constant ? ExecuteResult.OK : ExecuteResult.UnknownError, Reflector);
                }
            };

            #endregion
            SetCmdStringReceiveCallBack(onReceivePresConst);
            return WriteLine("B", true);

        }


        public CommonExecuteResult SetInstrumentConst(BCommand InstruConst)
        {
            // Writes all eleven BCommand fields in one command. Callers therefore read the set
            // with Get_InstrumentConst, change one field and write the whole set back, as
            // GetTemperatureAndPressure and SetInclineSwitch do.
            return WriteLine(SokiaCMDJudger.CMD_SetInstrumentConst(InstruConst.MeasureDistanceUnit, InstruConst.tempAndAirUnit, InstruConst.CRcorrect, InstruConst.PrismConst, InstruConst.AngleMesUnit, InstruConst.AngleResol,
                                                                                InstruConst.VangleDis, InstruConst.VcircelIndex, InstruConst.TiltAngCmp, InstruConst.HcircleIndex, InstruConst.CoorFormat), true);
        }

        public CommonExecuteResult SetMotorConst(motor motor, Action setSuccessCallBack)
        {
            var setMotorRes = WriteLine(SokiaCMDJudger.CMD_SetMotorSearchRange(motor), true);
            if (!setMotorRes.IsSuccess)
            {
                return setMotorRes;
            }
            // The read-back passes when both ranges differ from the request by less than 1. A
            // request of 10 read back as 10.5 passes; on a mismatch no callback is made.
            return Get_GetMotorConst((m2) =>
            {
                var hDel = Math.Abs(m2.HSearchRan - motor.HSearchRan);//小于1° 表示设备无法设置角度
                var vDel = Math.Abs(m2.VSearchRan - motor.VSearchRan);
                var isEq = (hDel < 1) && (vDel < 1);

                if (isEq)
                {
                    setSuccessCallBack?.Invoke();
                }
            });
        }

        public CommonExecuteResult SetEnvironment(double InstrumentHigh, double TargetHigh, double Temp, double Preasure, double Ppm)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetEnvironment(InstrumentHigh, TargetHigh, Temp, Preasure), true);
        }

        /// <summary>
        /// The horizontal and vertical angles come from the same "Ee" reply that GetBubleData
        /// parses, and that reply also carries the tilt values.
        /// </summary>
        public CommonExecuteResult GetHVAngle(Action<AngleData> callBack)
        {
            return GetBubleData(callBack);
        }

        /// <summary>
        /// Two chained reads: "Da" gives N, E and Z, then GetStationHight sends "De" for the
        /// instrument height. The result carries the height step's ER, and its constructor takes E
        /// before N.
        /// </summary>
        public CommonExecuteResult GetStationNEZH(Action<GetStationResult> callBack)
        {
            #region Receive Handle

            Action<string> onReceiveGetStation = Data =>
            {
                var stationN = 0.0;
                var stationE = 0.0;
                var stationZ = 0.0;
                if (SokiaCMDJudger.IsStationNEZ(Data, ref stationN, ref stationE, ref stationZ))
                {
                    GetStationHight((H, ER) =>
                    {
                        callBack?.Invoke(new GetStationResult(ER, stationE, stationN, stationZ, H));
                    });
                }
            };

            #endregion
            SetCmdStringReceiveCallBack(onReceiveGetStation);
            return WriteLine("Da", true);

        }

        /// <summary>
        /// The array is filled in N, E, Z order from the "Dd" reply.
        /// </summary>
        public CommonExecuteResult Get_BackSignNEZ(Action<double[]> callBack)
        {
            #region Receive Handle

            Action<string> onReceiveGetBackSign = Data =>
            {
                double BackSignN = 0;
                double BackSignE = 0;
                double BackSignZ = 0;
                if (SokiaCMDJudger.IsBacksignNEZ(Data, ref BackSignN, ref BackSignE, ref BackSignZ))
                {
                    callBack?.Invoke(new[] { BackSignN, BackSignE, BackSignZ });
                }
            };

            #endregion
            SetCmdStringReceiveCallBack(onReceiveGetBackSign);
            return WriteLine("Dd", true);

        }

        public CommonExecuteResult GetInclineSwitch(Action<GetInclineSwitchResult> callBack)
        {
            // TiltAngCmp.Yes maps to ON and any other value to OFF. SR is always OK once the
            // constants have parsed.
            return Get_InstrumentConst(bc =>
            {
                var rt = new GetInclineSwitchResult();
                rt.SR = ExecuteResult.OK;
                if (bc.TiltAngCmp == TiltAngCmp.Yes)
                {
                    rt.ON_OFF_TYPE = ON_OFF_TYPE.ON;
                }
                else
                {
                    rt.ON_OFF_TYPE = ON_OFF_TYPE.OFF;
                }
                callBack?.Invoke(rt);
            });
        }

        /// <summary>
        /// Shared reader of the "B" constants, used by GetInclineSwitch, SetInclineSwitch, both
        /// temperature/pressure paths and setTemperatureAndPressureAsync.
        /// </summary>
        public CommonExecuteResult Get_InstrumentConst(Action<BCommand> callBack)
        {
            #region Receive Handle

            Action<string> onInstruCD = Data =>
            {
                var bcmdSet = new BCommand();
                if (SokiaCMDJudger.IsInstrumentContant(Data, bcmdSet))
                {
                    callBack?.Invoke(bcmdSet);
                }

            };

            #endregion

            SetCmdStringReceiveCallBack(onInstruCD);
            return WriteLine("B", true);

        }

        /// <summary>
        /// The height is taken from the "De" environment reply, the same reply Get_EnvironmentParam
        /// parses.
        /// </summary>
        public CommonExecuteResult GetStationHight(Action<double, ExecuteResult> callBack)
        {
            #region Receive Handle

            Action<string> onParamReceive = Data =>
            {
                var DeData = new DeCommand();
                if (SokiaCMDJudger.IsEnvironmentParam(Data, DeData))
                {
                    callBack?.Invoke(DeData.InstrumentHigh, ExecuteResult.OK);
                }
            };

            #endregion
            SetCmdStringReceiveCallBack(onParamReceive);
            return WriteLine("De", true);

        }

        public CommonExecuteResult GetBubleData(Action<AngleData> callBack)
        {
            #region Receive Handle
            // The angle strings start as the localised "Empty" word and keep it unless the parser
            // writes them. IsBubbleDate is called on the class, not on SokiaCMDJudger.
            Action<string> onAngleReceive = Data =>
            {
                var har = 0.0; var var = 0.0;
                var strar = FormatHelper.GetWord("Empty");
                var strvar = FormatHelper.GetWord("Empty");
                var tSR = ExecuteResult.OK;
                if (CMD_SokiaNet.IsBubbleDate(Data, ref strar, ref strvar, ref har, ref var, ref tSR))
                {
                    callBack?.Invoke(new AngleData(tSR, strar, strvar, var, har));
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onAngleReceive);
            return WriteLine("Ee", true);

        }

        /// <summary>
        /// The "*PA" motor read is the verification step for SetUserAtrState and SetMotorConst, and
        /// Track uses it for a read-modify-write.
        /// </summary>
        public CommonExecuteResult Get_GetMotorConst(Action<motor> callBack)
        {
            #region Receive handle

            Action<string> onMotorReceive = Data =>
            {
                var motorCon = new motor();
                if (CMD_SokiaNet.IsMotorDate(Data, motorCon))
                {
                    callBack?.Invoke(motorCon);
                }
            };
            #endregion
            SetCmdStringReceiveCallBack(onMotorReceive);
            return WriteLine("*PA", true);

        }

        /// <summary>
        /// The Func's bool result is not used by the handler.
        /// </summary>
        public CommonExecuteResult Get_EnvironmentParam(Func<DeCommand, bool> callBack)
        {

            #region 接收函数

            Action<string> onEnvParReceive = Data =>
            {
                var deDate = new DeCommand();
                if (SokiaCMDJudger.IsEnvironmentParam(Data, deDate))
                {
                    callBack?.Invoke(deDate);
                }
            };
            #endregion

            SetCmdStringReceiveCallBack(onEnvParReceive);
            return WriteLine("De", true);

        }

        public CommonExecuteResult GetHightPrecSD(bool haveRefl, Action<SDdata> callBack)
        {
            return Get_HightPrecSD(callBack);
        }

        /// <summary>
        /// A second request reads tilt only when the distance came back OK. A tilt error replaces
        /// sd.ER, and tilt values are multiplied by 3600, so 0.01 becomes 36. A failed distance
        /// skips the tilt read and is passed on as is.
        /// </summary>
        public CommonExecuteResult Get_HightPrecSD(Action<SDdata> DoAfterTsAlysDataReceive)
        {
            return GetSD(sd =>
            {
                if (sd.ER == ExecuteResult.OK)
                {
                    GetBubleData(buble =>
                    {
                        sd.ER = buble.ER;
                        if (buble.ER == ExecuteResult.OK)
                        {
                            sd.CrossIncl = buble.CrossIncline * 3600;
                            sd.LenIncl = buble.LengthIncline * 3600;
                        }
                        DoAfterTsAlysDataReceive?.Invoke(sd);
                    });
                }
                else
                {
                    DoAfterTsAlysDataReceive?.Invoke(sd);
                }
            });
        }
        public CommonExecuteResult GetSD(Action<SDdata> DoAfterTsAlysDataReceive)
        {

            // TimeSpent is measured in milliseconds from this point to the parsed reply. On the
            // error path it includes the 200 ms pause.
            var sendSdTime = DateTime.Now;

            #region Handle Sd receive

            Action<string> onSDReceive = Data =>
            {
                var str_V = FormatHelper.GetWord("Empty");
                var str_H = FormatHelper.GetWord("Empty");
                double SD = new double();
                var TSR = ExecuteResult.OK;
                if (SokiaCMDJudger.IsSD(Data, ref str_H, ref str_V, ref SD, ref TSR))
                {
                    if (TSR != ExecuteResult.OK)
                    {
                        // A non-OK result stops measurement and motors (this also registers a null
                        // handler and bumps the pre-scan generation), waits 200 ms, and still
                        // delivers the error to the callback.
                        SetStopMeasureAndMotor(null);
                        Thread.Sleep(200);
                    }
                    DoAfterTsAlysDataReceive?.Invoke(new SDdata { Har = FormatHelper.ParseAngleToDegree(str_H), Var = FormatHelper.ParseAngleToDegree(str_V), SD = SD, ER = TSR, TimeSpent = (DateTime.Now - sendSdTime).TotalMilliseconds });
                }
            };

            #endregion
            SetCmdStringReceiveCallBack(onSDReceive);
            return WriteLine("*ST2", true);
        }


        /// <summary>
        /// Each parsed pre-scan reply, OK or not, is forwarded with its angles. The end of the scan
        /// is detected by the watcher and reported as Sokia_PreScanFinish.
        /// </summary>
        public CommonExecuteResult ReflectorPreScan(double startHar, double startVar, double finishHar, double finishVar, Action<AngleData> DoAfterTsAlysDataReceive)
        {
            #region Receive handle

            Action<string> onTrackAngleReceive = Data =>
            {
                var har = FormatHelper.GetWord("Empty");
                var var = FormatHelper.GetWord("Empty");
                var res = ExecuteResult.OK;
                if (SokiaCMDJudger.IsReflectorPreScan(Data, ref har, ref var, ref res))
                {
                    if (res == ExecuteResult.OK)
                    {
                        // Only the first OK reply of a scan starts the watcher; later OK replies
                        // just refresh the timestamp that the watcher polls.
                        if (!lastGetSdTime.HasValue)
                        {
                            lastGetSdTime = DateTime.Now;
                            OutPutNoPriamFoundAfterTwoSec(DoAfterTsAlysDataReceive);
                        }
                        else
                        {
                            lastGetSdTime = DateTime.Now;
                        }
                    }
                    DoAfterTsAlysDataReceive?.Invoke(new AngleData() { Har = FormatHelper.ParseAngleToDegree(har), Var = FormatHelper.ParseAngleToDegree(var), ER = res });
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onTrackAngleReceive);
            // Incremented after the handler is registered and before the command is sent. This
            // retires any watcher from an earlier scan, and the null timestamp lets the first OK
            // reply of this scan start a fresh one.
            preScanGeneration++;
            lastGetSdTime = null;
            return WriteLine(SokiaCMDJudger.CMD_ReflectorPreScan(startHar, startVar, finishHar, finishVar), true);

        }

        /// <summary>
        /// The watcher runs on the thread pool and polls every 100 ms while the generation is
        /// unchanged and the last OK reply is less than 2 s old. With OK replies at 0, 0.5 and 1.0
        /// s and none after, the finish is reported at roughly 3.0–3.1 s.
        /// </summary>
        private void OutPutNoPriamFoundAfterTwoSec(Action<AngleData> DoAfterTsAlysDataReceive)
        {
            int gen = preScanGeneration;
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                var last = lastGetSdTime;
                while (gen == preScanGeneration && last.HasValue && (DateTime.Now - last.Value).TotalSeconds < 2)
                {
                    System.Threading.Thread.Sleep(100);
                    last = lastGetSdTime;
                }
                // A stop or a new scan changes the generation, so the watcher ends silently.
                if (gen == preScanGeneration && last.HasValue)
                {
                    DoAfterTsAlysDataReceive?.Invoke(new AngleData { ER = ExecuteResult.Sokia_PreScanFinish });

                }
                // The timestamp is cleared only within the same generation, so a newer scan's
                // state is left alone. A later OK reply in the same scan then starts a new
                // watcher.
                if (gen == preScanGeneration)
                    lastGetSdTime = null;
            });
        }

        /// <summary>
        /// A vertical angle above 180 means FACE_2; exactly 180 or less means FACE_1. An angle read
        /// error is returned as SR with no face.
        /// </summary>
        public CommonExecuteResult GetFace(Action<FaceData> callBack)
        {
            return GetHVAngle(data =>
            {
                if (data.ER != ExecuteResult.OK)
                {
                    callBack?.Invoke(new FaceData() { SR = data.ER });
                    return;
                }
                var face = data.Var > 180 ? TMC_FACE.FACE_2 : TMC_FACE.FACE_1;
                var result = new FaceData();
                result.SR = ExecuteResult.OK;
                result.Face = face;
                callBack?.Invoke(result);
            });
        }

        /// <summary>
        /// Resets the pre-scan state, registers a null handler, then sends "*Q". This is also the
        /// path taken by StopTurning, TrackStop and GetSD's error branch.
        /// </summary>
        public CommonExecuteResult SetStopMeasureAndMotor(Action onStop)
        {
            preScanGeneration++;
            lastGetSdTime = null; SetCmdStringReceiveCallBack(null);
            var res = WriteLine("*Q", true);
            // onStop runs on a Task, so the method returns the "*Q" result at once. TrackStop's
            // delayed steps rely on this.
            if (onStop != null) Task.Run(() => { onStop(); });

            return res;
        }

        public CommonExecuteResult SetStopTurning()
        {
            return WriteLine("*R", true);
        }

        public CommonExecuteResult Do_StopDataOutput()
        {
            // Sends "*ST0", while GetSD and GetSdWhileTracking send "*ST2".
            return WriteLine("*ST0", true);
        }


        /// <summary>
        /// Absolute turn to angle strings. The callback gets the ER from the first reply that
        /// IsFinishTurning accepts.
        /// </summary>
        public CommonExecuteResult SetTurnToPosition(string Har, string Var, Action<ExecuteResult> callBack)
        {
            #region Receive handle

            Action<string> onTurnReceive = Data =>
            {
                var ER = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref ER))
                {
                    callBack?.Invoke(ER);
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onTurnReceive);
            return WriteLine(SokiaCMDJudger.CMD_TurnToPosition(Har, Var), true);
        }

        public CommonExecuteResult SetTurnToPosition(double Har, double Var, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            // Both angles use the same no-separator format as SetAngle.
            return SetTurnToPosition(FormatHelper.DegreeAngToStringAng(Har, angleFormat: AngleStrFormat.NoSeperator), FormatHelper.DegreeAngToStringAng(Var, angleFormat: AngleStrFormat.NoSeperator), DoAfterTsAlysDataReceive);
        }

        /// <summary>
        /// Relative turn by the given deltas, completed the same way as SetTurnToPosition. SetHarCW
        /// and SetHarAC compute the deltas for it.
        /// </summary>
        public CommonExecuteResult Do_TurnRange(double H_Range, double V_Range, Action<ExecuteResult> callBack)
        {
            #region Receive handle

            Action<string> onTurnRangeReceive = Data =>
            {
                var ER = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref ER))
                {
                    callBack?.Invoke(ER);
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onTurnRangeReceive);
            return WriteLine(SokiaCMDJudger.CMD_TurnRange(H_Range, V_Range), true);
        }

        /// <summary>
        /// Each axis gets a "+" or "-" sign and a speed string, "00" for an axis that should not
        /// move.
        /// </summary>
        public CommonExecuteResult Do_KeepTurn(string HDir, string HSpeed, string VDir, string VSpeed)
        {
            return WriteLine(SokiaCMDJudger.CMD_Turn(HDir, HSpeed, VDir, VSpeed), true);
        }

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOn(long miniSecond)
        {
            // Uses the base setPowerOn with "*PON", IsPoon as the reply test and the given
            // timeout.
            return setPowerOn("*PON", cmd => SokiaCMDJudger.IsPoon(cmd), miniSecond);
        }

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOFF()
        {
            // The callback fires from a 1 s delay started before "*POFF" is written, without
            // waiting for any reply. The timeout is Instrument.ReceiveTimeOut multiplied by 1000.
            return this.Execute<QuataLor.Async.Unit>(callBack =>
            {
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    callBack(QuataLor.Async.Unit.Value);
                });
                return WriteLine("*POFF", true);
            }, Instrument.ReceiveTimeOut * 1000);
        }

        public CommonExecuteResult SetLaserLightON()
        {
            return WriteLine("*GLON", true);
        }

        public CommonExecuteResult SetLaserLightOFF()
        {
            return WriteLine("*GLOFF", true);
        }

        /// <summary>
        /// Face change with "*DHF" completes through the same IsFinishTurning test as the turn
        /// commands.
        /// </summary>
        public CommonExecuteResult SetChangeFace(Action<ExecuteResult> callBack)
        {
            #region Receive handle

            Action<string> onFaceSetReceive = Data =>
            {
                var ER = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref ER))
                {
                    callBack?.Invoke(ER);
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onFaceSetReceive);
            return WriteLine("*DHF", true);
        }

        /// <summary>
        /// The horizontal delta is always non-negative and can reach 360. Target 90 from 30 gives
        /// 60; target 10 from 350 gives 360 − 350 + 10 = 20; an equal target gives a full 360.
        /// Vertically, target 80 from 100 gives 340 when varCW is set and −20 otherwise.
        /// </summary>
        public CommonExecuteResult SetHarCW(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            double harDel = 0;
            double varDel = 0;
            var Har2 = Har;
            var Var2 = Var;
            if (TargetHar > Har2)
            {
                harDel = TargetHar - Har2;
            }

            else
            {
                harDel = 360 - Har2 + TargetHar;
            }
            if (TargetVar > Var2)
            {
                varDel = TargetVar - Var2;
            }
            else
            {
                if (varCW)
                {
                    varDel = 360 - Var2 + TargetVar;
                }
                else
                {
                    varDel = TargetVar - Var2;
                }
            }
            return Do_TurnRange(harDel, varDel, callBack);

        }

        /// <summary>
        /// The horizontal delta is zero or negative. Target 90 from 30 gives −(360 − 90 + 30) =
        /// −300; target 10 from 350 gives −340; an equal target gives 0. The vertical rule is the
        /// same as in SetHarCW.
        /// </summary>
        public CommonExecuteResult SetHarAC(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            double harDel = 0;
            double varDel = 0;
            var Har2 = Har;
            var Var2 = Var;
            if (TargetHar > Har2)
            {
                harDel = -1 * (360 - TargetHar + Har2);
            }
            else
            {
                harDel = TargetHar - Har2;
            }

            if (TargetVar > Var2)
            {
                varDel = TargetVar - Var2;
            }
            else
            {
                if (varCW)
                {
                    varDel = 360 - Var2 + TargetVar;
                }
                else
                {
                    varDel = TargetVar - Var2;
                }
            }
            return Do_TurnRange(harDel, varDel, callBack);

        }

        /// <summary>
        /// "*SJ000000" is sent, and the first reply accepted by IsSearchResult completes the
        /// callback. Track uses this as its first step.
        /// </summary>
        public CommonExecuteResult FineAdjust(Action<ExecuteResult> callBack)
        {
            #region Receive Handle

            Action<string> onTsStop = Data =>
            {
                var ER = ExecuteResult.OK;
                if (SokiaCMDJudger.IsSearchResult(Data, ref ER))
                {
                    callBack?.Invoke(ER);
                }
            };
            #endregion
            SetCmdStringReceiveCallBack(onTsStop);
            return WriteLine("*SJ000000", true);
        }

        /// <summary>
        /// OK is reported only when SetMotorConst's read-back matches within 1; otherwise no
        /// callback is made.
        /// </summary>
        public CommonExecuteResult SetSearchRange(double srchHz, double srchV, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            motor.HSearchRan = srchHz;
            motor.VSearchRan = srchV;
            return SetMotorConst(motor, () => { DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK); });
        }

        /// <summary>
        /// The KeepTurning direction methods use the Speed field. Horizontally "-" turns left and
        /// "+" right; vertically "-" turns up and "+" down. The idle axis gets "+" with "00".
        /// </summary>
        public CommonExecuteResult KeepTurningLeft(Action<ExecuteResult> onError)
        {
            return Do_KeepTurn("-", SpeedToString(Speed), "+", "00");
        }

        public CommonExecuteResult KeepTurningRight(Action<ExecuteResult> onError)
        {
            return Do_KeepTurn("+", SpeedToString(Speed), "+", "00");
        }

        public CommonExecuteResult KeepTurningUp(Action<ExecuteResult> onError)
        {
            return Do_KeepTurn("+", "00", "-", SpeedToString(Speed));
        }

        public CommonExecuteResult KeepTurningDown(Action<ExecuteResult> onError)
        {
            return Do_KeepTurn("+", "00", "+", SpeedToString(Speed));
        }

        public CommonExecuteResult KeepTurning(KeepTurnParam ktp)
        {
            // InCrease maps to "+" and any other direction to "-". Each speed is clamped and
            // padded by SpeedToString.
            return Do_KeepTurn(ktp.HRotDir == RotationDirection.InCrease ? "+" : "-", SpeedToString(ktp.HorizontalSpeed),
                               ktp.VRotDir == RotationDirection.InCrease ? "+" : "-", SpeedToString(ktp.VerticalSpeed));
        }

        /// <summary>
        /// Clamps to 16 and pads 0–9 with a leading zero: 5 gives "05", 16 gives "16", 20 gives
        /// "16". A negative value is neither padded nor clamped, so −3 gives "-3".
        /// </summary>
        private string SpeedToString(int Speed)
        {
            var rt = (Speed > 16 ? 16 : Speed).ToString();

            if (Speed >= 0 && Speed < 10)
            {
                rt = "0" + rt;
            }
            return rt;
        }

        public CommonExecuteResult StopTurning()
        {
            // Stops through "*Q" (SetStopMeasureAndMotor), not through the "*R" command that
            // SetStopTurning sends.
            return SetStopMeasureAndMotor(null);
        }

        public CommonExecuteResult SetTuringSpeed(double Speed)
        {
            // Values above 16 are ignored, and the cast truncates, so 12.7 stores 12. Success is
            // returned either way.
            if (Speed <= 16)
            {
                this.Speed = (int)Speed;
            }
            return CommonExecuteResult.Success;
        }

        public double GetTurningSpeed()
        {
            return Speed;
        }


        #region Implement of IFunctionExecutor Pending

        /// <summary>
        /// "A" returns both name and ID; this overload passes on the ID, and GetInstrumentName
        /// passes on the name from the same reply.
        /// </summary>
        public CommonExecuteResult GetInstrumentID(Action<string> GetInstrumentID)
        {

            #region Receive

            Action<string> onIdReceive = Data =>
            {
                var id = FormatHelper.GetWord("Empty"); var name = FormatHelper.GetWord("Empty");
                if (SokiaCMDJudger.Is_GetIntrumentID(Data, ref name, ref id))
                {
                    GetInstrumentID?.Invoke(id);
                }
            };

            #endregion

            SetCmdStringReceiveCallBack(onIdReceive);
            return WriteLine("A", true);
        }

        public CommonExecuteResult GetInstrumentName(Action<string> callBack)
        {

            #region Get IDReceive

            Action<string> onIdReceive = Data =>
            {
                var id = FormatHelper.GetWord("Empty"); var name = FormatHelper.GetWord("Empty");
                if (SokiaCMDJudger.Is_GetIntrumentID(Data, ref name, ref id))
                {
                    callBack?.Invoke(name);
                }
            };

            #endregion


            SetCmdStringReceiveCallBack(onIdReceive);
            return WriteLine("A", true);

        }

        /// <summary>
        /// Sequence: FineAdjust must report OK, then "Xe" is sent, then the tracking handler is
        /// registered before "*TBON". Once tracking reports OK, the motor settings are read,
        /// AutoTracking is set and they are written back. OK reaches the caller only after
        /// SetMotorConst's range check.
        /// </summary>
        public CommonExecuteResult Track(Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            return FineAdjust(findEr =>
            {
                if (findEr != ExecuteResult.OK)
                {
                    DoAfterTsAlysDataReceive?.Invoke(findEr);
                    return;
                }

                #region Is_GetTrackIDReceiveHandle

                Action<string> onTrackIdReceive = cmd =>
                {
                    var trackEr = ExecuteResult.OK;
                    // Non-matching or failed tracking replies are dropped without any callback.
                    if (!SokiaCMDJudger.Is_GetTrackResult(cmd, ref trackEr))
                    {
                        return;
                    }
                    if (trackEr != ExecuteResult.OK)
                    {
                        return;
                    }


                    //设置搜寻模式为追踪
                    Get_GetMotorConst(mo =>
                    {
                        mo.AutoTrackingSetting = AutoTrackingSetting.AutoTracking;
                        SetMotorConst(mo, () => DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK));
                    });
                };

                #endregion



                WriteLine("Xe", true);
                // The 300 ms pause separates "Xe" from "*TBON". The handler is registered just
                // before "*TBON" so it is in place for that reply.
                Thread.Sleep(300);
                SetCmdStringReceiveCallBack(onTrackIdReceive);


                WriteLine("*TBON", true);
            });
        }

        public CommonExecuteResult TrackStop()
        {
            // After "*Q", a background task waits 1 s, sends "*TBSP", waits 300 ms and sends "Xa",
            // the command SetMeasureSdMode uses for Prec.
            return SetStopMeasureAndMotor(() =>
            {

                Thread.Sleep(1000);
                var cmd = "*TBSP";
                var res = WriteLine(cmd, true);
                Thread.Sleep(300);
                WriteLine("Xa", true);
            });
        }

        public CommonExecuteResult SetMeasureSdMode(MeasureSdMode mode)
        {
            var cmd = "Xa";
            // Prec and any unlisted mode both send "Xa".
            switch (mode)
            {
                case MeasureSdMode.Prec:
                default:
                    cmd = "Xa";
                    break;
                case MeasureSdMode.Fast:
                    cmd = "Xc";
                    break;
                case MeasureSdMode.RepidFast:
                    cmd = "Xd";
                    break;
                case MeasureSdMode.RepidPrec:
                    cmd = "Xb";
                    break;
            }
            return WriteLine(cmd, true);
        }

        #endregion

        public CancelableOperation<TSExecuteResult<TempPressure>> SetTemperatureAndPressure(double temp, double pres, long timeOutMs)
        {
            // The overall timeout is twice timeOutMs because the inner flow runs two operations,
            // each limited to timeOutMs.
            return new CancelableOperation<TSExecuteResult<TempPressure>>(async token =>
            {
                return await setTemperatureAndPressureAsync(temp, pres, timeOutMs, token);
            }, timeOutMs * 2L);
        }

        private async Task<TSExecuteResult<TempPressure>> setTemperatureAndPressureAsync(double temp, double pres, long timeOutMs, InnerToken token)
        {
            var tempPress = new TempPressure { Pressure = pres, Temperature = temp };

            TaskCompletionSource<TSExecuteResult<TempPressure>> tcs = null;
            var completation = default(Completation);
            // tcs is registered with the token. Every exit below either completes it through
            // CommonSafeComplete or, on cancellation, returns its task without completing it here.
            using (token.RegistComplete<TempPressure>(out tcs, out completation))
            {
                TSExecuteResult<BCommand> bcRes;
                using (var opt = this.Execute<BCommand>(callBack => Get_InstrumentConst(callBack), timeOutMs).SetName("Get_InstrumentConst").WithToken(token.Token))
                {
                    bcRes = await opt.Start();
                }

                // A failed or externally cancelled constants read becomes the final result.
                if (!bcRes.IsSuccess || bcRes.IsOutterCancel)
                {
                    CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<TempPressure>(bcRes), completation);
                    return await tcs.Task;
                }

                if (token.Token.IsCancellationRequested)
                {
                    return await tcs.Task;
                }

                var cmd = bcRes.Content;
                // If the unit is not C_hPa, it is switched and the whole constant set is
                // rewritten. A 1.5 s cancellable delay follows, and cancelling it ends the flow
                // with the pending tcs task.
                if (cmd.tempAndAirUnit != TsControlor.CMD.TempAndAirUnit.C_hPa)
                {
                    cmd.tempAndAirUnit = TsControlor.CMD.TempAndAirUnit.C_hPa;
                    var setRes = SetInstrumentConst(cmd);
                    if (!setRes.IsSuccess)
                    {
                        CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<TempPressure>(setRes), completation);
                        return await tcs.Task;
                    }

                    try
                    {
                        await Task.Delay(1500, token.Token).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        return await tcs.Task;
                    }
                }

                //一个温度压力一个PPM 不使用PPM先设置为0
                var res = WriteLine(SokiaCMDJudger.CMD_SetTempteratureAndPrasure(temp, pres, 0, 0), true);
                if (!res.IsSuccess)
                {
                    CancelableOperationExtend.CommonSafeComplete(tcs, new TSExecuteResult<TempPressure>(res), completation);
                    return await tcs.Task;
                }

                if (token.Token.IsCancellationRequested)
                {
                    return await tcs.Task;
                }

                // The final step registers a handler and sends "De". A reply only has to parse as
                // temperature/pressure; the completed result carries tempPress, the values that
                // were requested.
                using (var opt = this.Execute<TempPressure>(callBack =>
                {
                    SetCmdStringReceiveCallBack(Data =>
                    {
                        double temperature = 20;
                        double pressure = 1004;
                        if (SokiaCMDJudger.IsTempPressure(Data, ref temperature, ref pressure))
                        {
                            callBack(tempPress);
                        }
                    });
                    return WriteLine("De", true);
                }, timeOutMs).WithToken(token.Token).SetName("GetTemperatureAndPressure"))
                {
                    CancelableOperationExtend.CommonSafeComplete(tcs, await opt.Start(), completation);
                    return await tcs.Task;
                }
            }
        }

        public CommonExecuteResult GetTemperatureAndPressure(Action<TemperatureAndPressureResult> DoAfterTsAlysDataReceive)
        {
            #region Receive Handle

            Action<string> func = Data =>
            {
                double temperature = 20;
                double pressure = 1004;
                if (SokiaCMDJudger.IsTempPressure(Data, ref temperature, ref pressure))
                {
                    DoAfterTsAlysDataReceive?.Invoke(new TemperatureAndPressureResult { ExecuteResult = ExecuteResult.OK, Pressure = pressure, Temperature = temperature });
                }
            };

            #endregion

            // Same unit switch as the async path, but the 1.5 s wait blocks the thread running the
            // callback. A failed rewrite reports FailSet, and the read is then skipped.
            return Get_InstrumentConst(cmd =>
            {
                if (cmd.tempAndAirUnit != TsControlor.CMD.TempAndAirUnit.C_hPa)
                {
                    cmd.tempAndAirUnit = TsControlor.CMD.TempAndAirUnit.C_hPa;
                    if (!SetInstrumentConst(cmd).IsSuccess)
                    {
                        DoAfterTsAlysDataReceive?.Invoke(new TemperatureAndPressureResult { ExecuteResult = ExecuteResult.FailSet });
                        return;
                    }
                    Thread.Sleep(1500);
                }

                SetCmdStringReceiveCallBack(func);
                WriteLine("De", true);
            });
        }

        /// <summary>
        /// Read, compare, write, read again. OK is reported at once when the state already matches,
        /// or after the second read shows the requested state. FailSet is reported if the write
        /// fails; if the second read still differs, no callback is made.
        /// </summary>
        public CommonExecuteResult SetInclineSwitch(bool onoff, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            return Get_InstrumentConst(cmd =>
            {
                if (!isNeedSetTiltAngCmp(cmd.TiltAngCmp, onoff))
                {
                    // 不需要设置
                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK);
                    return;
                }

                cmd.TiltAngCmp = onoff ? TiltAngCmp.Yes : TiltAngCmp.No;


                var res = SetInstrumentConst(cmd);
                if (res.IsSuccess == false)
                {
                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.FailSet);
                    return;
                }

                Get_InstrumentConst(instrumentConst =>
                {
                    if (!isNeedSetTiltAngCmp(instrumentConst.TiltAngCmp, onoff))
                    {
                        DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK);
                    }
                });
            });
        }

        /// <summary>
        /// Returns true when a change is needed: Yes with on, or No with off, gives false; the
        /// other combinations give true.
        /// </summary>
        private static bool isNeedSetTiltAngCmp(TiltAngCmp tiltAngCmp, bool onoff)
        {
            return !(tiltAngCmp == TiltAngCmp.Yes && onoff)
                && !(tiltAngCmp == TiltAngCmp.No && !onoff);
        }

        public CommonExecuteResult GetPowerPercentage(Action<double, ExecuteResult> DoAfterTsAlysDataReceive)
        {

            #region Handle receive

            // Battery type, status and voltage are parsed but only the percentage and the result
            // are passed on.
            Action<string> onBatteryReceive = Data =>
            {
                var EResult = ExecuteResult.OK;
                var Type = BatteryType.Internal;
                var State = BatteryStatus.Normal;
                double percent = 100;
                double volt = 8.1;
                if (SokiaCMDJudger.IsBatteryInfo(Data, ref Type, ref State, ref percent, ref volt, ref EResult))
                {
                    DoAfterTsAlysDataReceive?.Invoke(percent, EResult);
                }
            };
            #endregion

            SetCmdStringReceiveCallBack(onBatteryReceive);
            return WriteLine("Ej", true);
        }

        public CommonExecuteResult GetFastSD(Action<SDdata> DoAfterTsAlysDataReceive)
        {
            // Takes the same SD-then-tilt path as GetHightPrecSD.
            return GetHightPrecSD(false, DoAfterTsAlysDataReceive);
        }

        public CommonExecuteResult GetSdWhileTracking(Action<ExecuteResult, double, double, double, long> DoAfterTsAlysDataReceive)
        {
            #region Receive Track

            Action<string> onTrackReceive = Data =>
            {
                // Any reply containing "E" is reported as No_Target_Found with zeros.
                if (Data.Contains("E"))
                {
                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.No_Target_Found, 0, 0, 0, 0);
                    return;
                }

                var result = Data.Split(spliter);
                // Replies with at least five comma fields give the angles from fields 2 and 3 and
                // the distance from field 4. Shorter replies are ignored, and the last argument is
                // always 0.
                if (result.Length > 4)
                {
                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK, FormatHelper.ParseAngleToDegree(result[2]), FormatHelper.ParseAngleToDegree(result[3]), Convert.ToDouble(result[4]), 0);
                }
            };

            #endregion
            // Calls within 1 s of the last send only re-register the handler. A call at 0.4 s
            // reuses the running output, while one at 1.2 s sends "*ST2" again and restarts the
            // timer. trackStart starts at construction time.
            if ((DateTime.Now - trackStart).TotalSeconds < 1)
            {
                SetCmdStringReceiveCallBack(onTrackReceive);
                return CommonExecuteResult.Success;
            }

            trackStart = DateTime.Now;
            SetCmdStringReceiveCallBack(onTrackReceive);
            return WriteLine("*ST2", true);
        }


        public CommonExecuteResult GetHightPrecSD(bool haveRef, bool isFirstRead, Action<SDdata> DoAfterTsAlysDataReceive)
        {
            return GetHightPrecSD(haveRef, DoAfterTsAlysDataReceive);
        }

        /// <summary>
        /// 无花费
        /// </summary>
        /// <param name="times"></param>
        /// <returns></returns>
        public CommonExecuteResult SetSdReadingTime(int times)
        {
            // Sends nothing and always returns Success.
            return CommonExecuteResult.Success;
        }

        public virtual CommonExecuteResult GetPrismCoordiante(string name, ReflectorDefine reflectorDefine, int escapeTime, Action<string, Coordinate, ReflectorDefine, ExecuteResult> DoAfterTsAlysDataReceive)
        {
            // Always returns a failure carrying a localised message. Being virtual, it can be
            // overridden.
            return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Sokia_does_not_support_GetPrismCoordiante")));
        }

        /// <summary>
        /// Cancels any earlier run's delays, sets Prec mode, waits 1 s and reads the instrument ID.
        /// An external cancel returns at once; otherwise a failed ID is only logged. Laser off, ATR
        /// on and tilt compensation on follow, 1 s apart. The ID result is returned in every case.
        /// </summary>
        public async Task<TSExecuteResult> InitialTs<T>(T ts, long timeOut) where T : TSComunicationManager
        {
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = null;

            //测试并不佳,如果不设置的话
            ts.SetMsSdMode(MeasureSdMode.Prec);

            await Task.Delay(1000).ConfigureAwait(false);//睡一会儿会好些

            var res = default(TSExecuteResult<string>);
            using (var opt = ts.GetInstrumentIDAsync(timeOut))
            {
                CurrentOperating = opt;
                res = await opt.Start().ConfigureAwait(false);
                if (res.IsOutterCancel) return res;
            }

            if (res.IsSuccess)
            {
                ts.InstrumentID = res.Content;
                Log(FormatHelper.GetFormatString("InitializationFinishFormat", res.Content));
            }
            else Log(res.ErrorMessage);//初始化失败依然需要继续初始化
            // A later InitialTs cancels this source; the Task.Delay exception is swallowed here,
            // so the remaining setup steps are skipped without an error.
            try
            {
                var cts = new CancellationTokenSource();
                CancellationTokenSource = cts;
                var token = cts.Token;

                ts.LaserLightOFF();

                await Task.Delay(1000, token).ConfigureAwait(false);
                ts.SetUserAtrState(TsControlor.CMD.ON_OFF_TYPE.ON, false);

                await Task.Delay(1000, token).ConfigureAwait(false);
                ts.SetInclineSwitch(true, false);

                await Task.Delay(1000, token).ConfigureAwait(false);
            }
            catch { }


            return res;
        }

        #endregion
    }

}

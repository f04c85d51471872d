/*
 * Controls a surveying instrument with motorized turning through a text command protocol. Each
 * public method builds a command with SokiaCMDJudger or uses a literal command, writes it with
 * WriteLine and, when a reply matters, first sets a parser lambda with SetCmdStringReceiveCallBack
 * that decodes the reply and hands it to the caller's callback. Multi-step operations are chained
 * inside those parsers, so one reply triggers the next request, as in the set-then-read-back
 * checks for station data, reflector constants, tilt compensation and motor settings. Fixed
 * Thread.Sleep or Task.Delay pauses separate writes from the queries that follow them. Prescan
 * watching shares preScanGeneration and lastGetSdTime with the stop command, and power,
 * temperature setup and initialization run as cancelable async operations.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using QuariLor;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Model;
using AlveTix.GalrerenComunication;

namespace TsControlor.Manager
{
    //Sokia tool
    public abstract class SokiaCMDSender : BaseTsCmdSendReceiveController, ITsFunctionExecutor, ICmdSendAndReceiver, ISetTsState, IGetTsData, ISetTsAction
    {
        /// <summary>
        /// Builds the parameterized command strings and parses replies; every handler in this class
        /// acts only when one of its Is... checks accepts the line and fills the ref or object
        /// arguments, so other lines pass through unused.
        /// </summary>
        protected CMD_SokiaNet SokiaCMDJudger { get; set; } = new CMD_SokiaNet();

        /// <summary>
        /// Search-range holder reused by SetSearchRange: each call overwrites its horizontal and
        /// vertical ranges and passes this same instance to SetMotorConst, so it keeps the last
        /// requested ranges between calls.
        /// </summary>
        motor motor = new motor();

        /// <summary>
        /// Time of the latest OK prescan reply, polled by the watcher thread; null makes the next
        /// OK reply start a new watcher. ReflectorPreScan, SetStopMeasureAndMotor and the watcher
        /// itself reset it.
        /// </summary>
        DateTime? lastGetSdTime = null;
        /// <summary>
        /// Bumped by each new prescan and each stop; a watcher captures it when it starts and, once
        /// it has changed, skips both its report and its reset, so a watcher from an earlier scan
        /// does not act on a later one.
        /// </summary>
        volatile int preScanGeneration = 0;

        /// <summary>
        /// Manual turning speed for the four KeepTurning direction methods; starts at 16, the same
        /// cap that SetTuringSpeed and SpeedToString apply.
        /// </summary>
        private int Speed = 16;
        /// <summary>
        /// Time of the last *ST2 sent by GetSdWhileTracking; because it starts at construction
        /// time, calls in the first second after creation only set the handler.
        /// </summary>
        private DateTime trackStart = DateTime.Now;
        /// <summary>
        /// Used by InitialTs: each run cancels and disposes the previous source, which ends an
        /// earlier run's remaining delays, then installs a new one for its own setup steps.
        /// </summary>
        volatile CancellationTokenSource CancellationTokenSource = null;
        public SokiaCMDSender() { }
      

        /// <summary>
        /// Passes the communicator and instrument settings to the base class, which provides
        /// WriteLine and SetCmdStringReceiveCallBack used throughout.
        /// </summary>
        public SokiaCMDSender(ICommunicator TSComunicationManager, Model.BaseInstrument Setting) :base (TSComunicationManager,Setting)
        {
            
        }






        #region IInstrument members

        /// <summary>
        /// Records the requested state in IsATROpen, sends the switch, waits 500 ms, then reads the
        /// motor constants to confirm it: ON must read back Search_Method.Search and OFF must read
        /// back Non_search, otherwise callBack gets FailSet. A failed write returns at once without
        /// the read.
        /// </summary>
        public CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, Action<ExecuteResult> callBack)
        {
            IsATROpen = ON_OFF_TYPE == ON_OFF_TYPE.ON;
            var ER = WriteLine(SokiaCMDJudger.CMD_SetUserAtrState(ON_OFF_TYPE), true);
            if (!ER.IsSuccess) return ER;
            Thread.Sleep(500);
            return Get_GetMotorConst(m =>
            {
                if ((m.Search_Method == Search_Method.Search && ON_OFF_TYPE == ON_OFF_TYPE.ON)
                || (m.Search_Method == Search_Method.Non_search&& ON_OFF_TYPE == ON_OFF_TYPE.OFF))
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
        /// Writes the coordinates, then the instrument height, with 200 ms after each write, then
        /// reads both back through GetStationNEZH; OK is reported when N, E, Z and height each
        /// match the read-back values within 0.0001. A failed write returns at once.
        /// </summary>
        public CommonExecuteResult SetStationNEZ(double N, double E, double Z,double stationHight, Action<ExecuteResult> callBack)
        {
            var ER = WriteLine(SokiaCMDJudger.CMD_SetStationNEZ(N, E, Z), true);
            if (!ER.IsSuccess) return ER;
            Thread.Sleep(200);
            ER= SetStationHight(stationHight);
            if (!ER.IsSuccess) return ER;
            Thread.Sleep(200);
            return GetStationNEZH(nezh =>
            {
                if(Math.Abs(N-nezh.dN0)<0.0001 && Math.Abs(E - nezh.dE0) < 0.0001 && Math.Abs(Z - nezh.dH0) < 0.0001 && Math.Abs(stationHight - nezh.dHi) < 0.0001)
                {
                    callBack?.Invoke(ExecuteResult.OK);
                }
            });
        }
        public CommonExecuteResult SetBackSignNEZ(double N, double E, double Z)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetBackSignNEZ(N, E, Z),true);
        }

        public CommonExecuteResult SetTargetHeight(double TargetHeight)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetTargetHeight(TargetHeight), true);
        }
        public CommonExecuteResult SetStationHight(double StationHight)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetInstrumentHight(StationHight), true);
        }

        public CommonExecuteResult SetAngle(double angle, Action<ExecuteResult> callBack)
        {
            string angleStr = angle.DegreeAngToStringAng(1, AngleStrFormat.NORMAL_ANGLE);
            // Splits the formatted angle into degrees, two-digit minutes and two-digit seconds;
            // the dot in the pattern matches any character, so a string like 123.4530 gives 123,
            // 45 and 30.
            var match=Regex.Match(angleStr, @"(\d+).(\d\d)(\d\d)");
            WriteLine(SokiaCMDJudger.CMD_SetTelescopeAngle(new string[] { match.Groups[1].Value, match.Groups[2].Value, match.Groups[3].Value }), true);
            Action<AngleData> af = o =>
            {
               var data = o;
                if(data.ER==ExecuteResult.OK)
                {
                    // The read-back horizontal angle must differ by less than 20 after scaling by
                    // 3600, so a target of 10.0 read back as 10.004 gives 14.4 and passes.
                    if(Math.Abs(data.Har-angle)*3600<20)
                    {
                        callBack.Invoke(ExecuteResult.OK);
                    }
                    else
                    {
                        callBack.Invoke(ExecuteResult.FailSet);
                    }
                }
                else
                {
                    callBack.Invoke(data.ER);
                }
            };
            // The horizontal angle is read through GetHVAngle, which shares the Ee reply with the
            // tilt readings.
            return GetHVAngle(af);
        }

        /// <summary>
        /// Reflectorless targets and calls with autoSetATR false go straight to setRefectorConst;
        /// otherwise ATR is switched on first and the constant is set only after that switch reads
        /// back OK, while any other result goes to callBack with the reflector.
        /// </summary>
        public CommonExecuteResult SetRefectorConst(ReflectorDefine reflector, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            if (!autoSetATR)
            {
                return setRefectorConst(reflector, callBack);
            }
            else if(reflector.RefressType==ReflectorType.REFLECTORLESS)
            {
                return setRefectorConst(reflector, callBack);
            }
            return SetUserAtrState(ON_OFF_TYPE.ON, er =>
            {
                if (er != ExecuteResult.OK)
                {
                    callBack?.Invoke(er, reflector);
                    return;
                }
                setRefectorConst(reflector, callBack);
            });
        }

        public CommonExecuteResult GetRefectorConst(Action<double> doAfterGetPrismConst)
        {
            // Parses the B reply into a full BCommand and passes on only its PrismConst.
            Action<string> act = Data =>
            {
                var res = new BCommand();

                if (SokiaCMDJudger.IsInstrumentContant(Data, res))
                {
                    doAfterGetPrismConst?.Invoke(res.PrismConst);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("B", true);
        }

        /// <summary>
        /// Writes the reflector type and constant, waits one second, then reads the constants back
        /// with B; the verdict is OK only when the read-back PrismConst equals the requested value
        /// exactly, otherwise FailSet. Virtual so derived senders can set it differently.
        /// </summary>
        protected virtual CommonExecuteResult setRefectorConst(ReflectorDefine Reflector, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            var er = WriteLine(SokiaCMDJudger.CMD_SetRelectorConstant(Reflector.RefressType, Reflector.Prism_Constant, 30), true);
            if (!er.IsSuccess) return er;
            Thread.Sleep(1000);
            Action<string> act = Data =>
            {
                var res = new BCommand();
                if (SokiaCMDJudger.IsInstrumentContant(Data, res))
                {
                    callBack?.Invoke(res.PrismConst == Reflector.Prism_Constant ? ExecuteResult.OK : ExecuteResult.FailSet, Reflector);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("B", true);
        }
        /// <summary>
        /// Writes a whole constants block field by field; SetInclineSwitch and both temperature
        /// methods in this class read the current block, change one field and write it back, which
        /// keeps the other settings as they were.
        /// </summary>
        public CommonExecuteResult SetInstrumentConst(BCommand InstruConst)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetInstrumentConst(InstruConst.MeasureDistanceUnit, InstruConst.tempAndAirUnit, InstruConst.CRcorrect, InstruConst.PrismConst, InstruConst.AngleMesUnit, InstruConst.AngleResol, InstruConst.VangleDis, InstruConst.VcircelIndex, InstruConst.TiltAngCmp, InstruConst.HcircleIndex, InstruConst.CoorFormat),true);
        }
        /// <summary>
        /// Writes the search ranges, then reads the motor constants back; setSuccessCallBack runs
        /// when both ranges read back within 1 of the requested ones, e.g. 10 requested and 10.5
        /// read passes.
        /// </summary>
        public CommonExecuteResult SetMotorConst(motor motor, Action setSuccessCallBack)
        {
            var er = WriteLine(SokiaCMDJudger.CMD_SetMotorSearchRange(motor), true);
            if (!er.IsSuccess) return er;
            return Get_GetMotorConst(m2 =>
            {
                var dvr = Math.Abs(m2.HSearchRan - motor.HSearchRan);
                var dhr = Math.Abs(m2.VSearchRan - motor.VSearchRan);

                bool success = dvr < 1 && dhr < 1;
                if (success)
                {
                    setSuccessCallBack?.Invoke();
                }
            });
        }
        public CommonExecuteResult SetEnvironment(double InstrumentHigh, double TargetHigh, double Temp, double Preasure, double Ppm)
        {
            return WriteLine(SokiaCMDJudger.CMD_SetEnvironment(InstrumentHigh, TargetHigh, Temp, Preasure),true);
        }



        /// <summary>
        /// Horizontal and vertical angles come from the same Ee reply as the tilt values, so this
        /// delegates to GetBubleData.
        /// </summary>
        public CommonExecuteResult GetHVAngle(Action<AngleData> callBack)
        {
            return GetBubleData(callBack);
        }

        /// <summary>
        /// Two-step read: the Da reply gives N, E and Z, and only after it parses is the instrument
        /// height requested through GetStationHight; the combined result carries the height read's
        /// status.
        /// </summary>
        public CommonExecuteResult GetStationNEZH(Action<GetStationResult> callBack)
        {
            Action<string> act = Data =>
             {
                 var stationN = 0d;
                 var stationE = 0d;
                 var stationZ = 0d;

                 if (SokiaCMDJudger.IsStationNEZ(Data, ref stationN, ref stationE, ref stationZ))
                 {
                     GetStationHight((H, ER) =>
                     {
                         callBack?.Invoke(new GetStationResult(ER, stationE, stationN, stationZ, H));
                     });
                 }
             };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("Da", true);

        }
        /// <summary>
        /// Reads the backsight coordinates with Dd and hands them over as an array in N, E, Z
        /// order.
        /// </summary>
        public CommonExecuteResult Get_BackSignNEZ(Action<double[]> callBack)
        {
            Action<string> act = Data =>
            {
                var n = 0d;
                var e = 0d;
                var z = 0d;

                if (SokiaCMDJudger.IsBacksignNEZ(Data, ref n, ref e, ref z))
                {
                    callBack?.Invoke(new double[] { n, e, z });
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("Dd",true);

        }
        /// <summary>
        /// Derived from the instrument constants: TiltAngCmp.Yes maps to ON and any other value to
        /// OFF, and the status is OK for every B reply that parses.
        /// </summary>
        public CommonExecuteResult GetInclineSwitch(Action<GetInclineSwitchResult> callBack)
        {
            return Get_InstrumentConst(bc =>
            {
                var res = new GetInclineSwitchResult();
                res.SR = ExecuteResult.OK;
                if (bc.TiltAngCmp == TiltAngCmp.Yes) res.ON_OFF_TYPE = ON_OFF_TYPE.ON;
                else res.ON_OFF_TYPE = ON_OFF_TYPE.OFF;
                callBack?.Invoke(res);
            });
        }
        /// <summary>
        /// Base read for the set-and-verify methods: sends B and delivers each reply that
        /// IsInstrumentContant accepts as a filled BCommand.
        /// </summary>
        public CommonExecuteResult Get_InstrumentConst(Action<BCommand> callBack)
        {
            Action<string> act = Data =>
            {
                var res = new BCommand();
                if (SokiaCMDJudger.IsInstrumentContant(Data, res))
                {
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("B", true);
        }
        /// <summary>
        /// Uses the De environment reply and passes on only InstrumentHigh, paired with OK.
        /// </summary>
        public CommonExecuteResult GetStationHight(Action<double, ExecuteResult> callBack)
        {
            Action<string> act = Data =>
            {
                var res = new DeCommand();
                if (SokiaCMDJudger.IsEnvironmentParam(Data, res))
                {
                    callBack?.Invoke(res.InstrumentHigh, ExecuteResult.OK);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("De", true);
        }
        /// <summary>
        /// Sends Ee and parses two angle strings and two incline values; er is passed by ref so the
        /// parser can set the status that AngleData carries.
        /// </summary>
        public CommonExecuteResult GetBubleData(Action<AngleData> callBack)
        {
            Action<string> act = Data =>
              {
                  var targetIncline = 0d;
                  var standIncline = 0d;
                  var DriseA = FormatHelper.GetWord("Empty");
                  var DriseB = FormatHelper.GetWord("Empty");

                  var er = ExecuteResult.OK;
                  if (CMD_SokiaNet.IsBubbleDate(Data, ref DriseA, ref DriseB, ref targetIncline, ref standIncline, ref er))
                  {
                      callBack?.Invoke(new AngleData(er, DriseA, DriseB, standIncline, targetIncline));
                  }
              };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("Ee",true);
        }
        /// <summary>
        /// Reads the motor settings with *PA into a fresh motor object; used to verify ATR
        /// switching, search ranges and the tracking setting.
        /// </summary>
        public CommonExecuteResult Get_GetMotorConst(Action<motor> callBack)
        {
            Action<string> act = Data =>
            {
                var res = new motor();
                if (CMD_SokiaNet.IsMotorDate(Data, res))
                {
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("*PA",true);

        }
        /// <summary>
        /// Same De query as GetStationHight, but hands over the whole parsed DeCommand.
        /// </summary>
        public CommonExecuteResult Get_EnvironmentParam(Func<DeCommand, bool> callBack)
        {
            Action<string> act = Data =>
            {
                var res = new DeCommand();
                if (SokiaCMDJudger.IsEnvironmentParam(Data, res))
                {
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("De", true);
        }

        /// <summary>
        /// Both GetHightPrecSD overloads and GetFastSD end up in Get_HightPrecSD.
        /// </summary>
        public CommonExecuteResult GetHightPrecSD(bool haveRefl, Action<SDdata> callBack)
        {
            return Get_HightPrecSD(callBack);
        }
        /// <summary>
        /// Measures distance, then on success reads tilt with a second request and merges the two:
        /// the tilt status replaces the distance status, and on OK cross and length incline are
        /// scaled by 3600, so 0.001 becomes 3.6. A failed distance reading is passed on without the
        /// tilt read.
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

            // Taken before the handler is set and *ST2 written, so TimeSpent in milliseconds
            // covers sending, measuring and parsing.
            var sendSdTime = DateTime.Now;
            Action<string> act = Data =>
            {
                var Har = FormatHelper.GetWord("Empty");
                var Var = FormatHelper.GetWord("Empty");
                var SD = 0d;
                var er = ExecuteResult.OK;

                if (SokiaCMDJudger.IsSD(Data, ref Har, ref Var, ref SD, ref er))
                {
                    // On a measuring error the instrument is stopped first, which also bumps the
                    // prescan generation and sets the reply handler to null; 200 ms later the
                    // error is reported with whatever angles and distance were parsed.
                    if (er != ExecuteResult.OK)
                    {
                        SetStopMeasureAndMotor(null);
                        Thread.Sleep(200);
                    }
                    DoAfterTsAlysDataReceive?.Invoke(new SDdata()
                    {
                        Har = FormatHelper.ParseAngleToDegree(Har),
                        Var = FormatHelper.ParseAngleToDegree(Var),
                        SD = SD,
                        ER = er,
                        TimeSpent = (DateTime.Now - sendSdTime).TotalMilliseconds
                    });
                }
            };
            
            SetCmdStringReceiveCallBack(act);
            return WriteLine("*ST2",true);
        }
        public CommonExecuteResult ReflectorPreScan(double startHar, double startVar, double finishHar, double finishVar, Action<AngleData> DoAfterTsAlysDataReceive)
        {
            Action<string> act = (Data) =>
            {
                var Har = FormatHelper.GetWord("Empty");
                var Var = FormatHelper.GetWord("Empty");
                var er = ExecuteResult.OK;
                if (SokiaCMDJudger.IsReflectorPreScan(Data, ref Har, ref Var, ref er))
                {
                    if (er == ExecuteResult.OK)
                    {
                        // The first OK reply of a scan starts the watcher; later ones only refresh
                        // the timestamp it polls. Every parsed reply, OK or not, is still
                        // forwarded with its angles.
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
                    DoAfterTsAlysDataReceive?.Invoke(new AngleData()
                    {
                        Har = Har.ParseAngleToDegree(),
                        Var = Var.ParseAngleToDegree(),
                        ER = er
                    });
                }
            };
            SetCmdStringReceiveCallBack(act);
            // Bumping the generation retires any watcher from an earlier scan, and clearing the
            // timestamp lets the first OK reply of this scan start a fresh one; both happen before
            // the command is written.
            preScanGeneration++;
            lastGetSdTime = null;
            return WriteLine(SokiaCMDJudger.CMD_ReflectorPreScan(startHar, startVar, finishHar, finishVar),true);
        }

        /// <summary>
        /// Reports Sokia_PreScanFinish once two seconds pass without a new OK reply, polling every
        /// 100 ms; replies at 0, 0.5 and 1.0 s make it leave the loop near 3.0 s and report. If the
        /// generation changed, through a new scan or a stop, it leaves without reporting and
        /// without touching lastGetSdTime. After reporting it clears the timestamp so a later OK
        /// reply starts a new watcher.
        /// </summary>
        private void OutPutNoPriamFoundAfterTwoSec(Action<AngleData> DoAfterTsAlysDataReceive)
        {
            int gen = preScanGeneration;
            ThreadPool.QueueUserWorkItem(o =>
            {
                var last = lastGetSdTime;
                while (gen == preScanGeneration && last.HasValue && (DateTime.Now - last.Value).TotalSeconds < 2)
                {
                    Thread.Sleep(100);
                    last = lastGetSdTime;
                }
                if (gen == preScanGeneration && last.HasValue)
                {
                    DoAfterTsAlysDataReceive?.Invoke(new AngleData() { ER = ExecuteResult.Sokia_PreScanFinish });
                }
                if (gen == preScanGeneration)
                    lastGetSdTime = null;
            });
        }
        /// <summary>
        /// The face follows the vertical angle: above 180 is FACE_2, so 270 gives FACE_2 while 90
        /// or exactly 180 gives FACE_1.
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
                var res = new FaceData();
                res.SR = ExecuteResult.OK;
                res.Face = face;
                callBack?.Invoke(res);
            });
        }
        /// <summary>
        /// Central stop used by StopTurning, TrackStop and the GetSD error path: retires any
        /// prescan watcher, sets the reply handler to null, writes *Q, and runs onStop on a pool
        /// task so the caller returns right after the write.
        /// </summary>
        public CommonExecuteResult SetStopMeasureAndMotor(Action onStop)
        {
            preScanGeneration++;
            lastGetSdTime = null;
            SetCmdStringReceiveCallBack(null);
            var res=WriteLine("*Q", true);
            if (onStop != null)
            {
                Task.Run(() => { onStop(); });
            }
            return res;

        }
        public CommonExecuteResult SetStopTurning()
        {
            return WriteLine("*R", true);
        }
        public CommonExecuteResult Do_StopDataOutput()
        {
            return WriteLine("*ST0",true);
        }

        /// <summary>
        /// Turning ends with a reply that IsFinishTurning recognizes, and its status goes to
        /// callBack; the double overload below formats degrees with DegreeAngToStringAng and calls
        /// this one.
        /// </summary>
        public CommonExecuteResult SetTurnToPosition(string Har, string Var, Action<ExecuteResult> callBack)
        {
            Action<string> act = Data =>
            {
                var er = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref er))
                {
                    callBack?.Invoke(er);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine(SokiaCMDJudger.CMD_TurnToPosition(Har, Var), true);
        }
        public CommonExecuteResult SetTurnToPosition(double Har, double Var, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            return SetTurnToPosition(Har.DegreeAngToStringAng(1, AngleStrFormat.NORMAL_ANGLE), Var.DegreeAngToStringAng(1, AngleStrFormat.NORMAL_ANGLE), DoAfterTsAlysDataReceive);
        }
        /// <summary>
        /// Relative turn by H_Range and V_Range, completed by the same finish-turning reply;
        /// SetHarCW and SetHarAC compute these deltas.
        /// </summary>
        public CommonExecuteResult Do_TurnRange(double H_Range, double V_Range, Action<ExecuteResult> callBack)
        {

            Action<string> act = Data =>
            {
                var er = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref er))
                {
                    callBack?.Invoke(er);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine(SokiaCMDJudger.CMD_TurnRange(H_Range, V_Range), true);
        }

        public CommonExecuteResult Do_KeepTurn(string HDir, string HSpeed, string VDir, string VSpeed)
        {
            return WriteLine(SokiaCMDJudger.CMD_Turn(HDir, HSpeed, VDir, VSpeed),true);
        }
        /// <summary>
        /// Delegates to the base power-on routine with *PON as the command and IsPoon as the reply
        /// check.
        /// </summary>
        public CancelableOperation<TSExecuteResult<Unit>> SetPowerOn(long miniSecond)
        {
            return setPowerOn("*PON",cmd=>  SokiaCMDJudger.IsPoon(cmd),miniSecond);
        }

        /// <summary>
        /// No reply is awaited: a task started just before *POFF is written fires the completion
        /// callback one second later, and the operation's limit is ReceiveTimeOut times 1000.
        /// </summary>
        public CancelableOperation<TSExecuteResult<Unit>> SetPowerOFF()
        {
            return this.Execute<Unit>(callBack =>
            {
                Task.Run(async () => { await Task.Delay(1000); callBack(Unit.Value); });
                return WriteLine("*POFF", true);
            }, Instrument.ReceiveTimeOut*1000);
        }
        public CommonExecuteResult SetLaserLightON()
        {
            return WriteLine("*GLON",true);
        }
        public CommonExecuteResult SetLaserLightOFF()
        {
            return WriteLine("*GLOFF", true);
        }

        /// <summary>
        /// Face change completes through the same finish-turning reply as the turn commands.
        /// </summary>
        public CommonExecuteResult SetChangeFace(Action<ExecuteResult> callBack)
        {
            Action<string> act = Data =>
            {
                var er = ExecuteResult.OK;
                if (SokiaCMDJudger.IsFinishTurning(Data, ref er))
                {
                    callBack?.Invoke(er);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("*DHF", true);
        }
        /// <summary>
        /// Horizontal delta is kept positive: when the target is not above the current angle it
        /// wraps past 360, e.g. current 350 and target 10 gives 360 - 350 + 10 = 20, and equal
        /// angles take the wrap branch and give 360.
        /// </summary>
        public CommonExecuteResult SetHarCW(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            double DeltHar;
            double DeltVar;
            var CurrentHar = Har;
            var CurrentVar = Var;

            if (TargetHar > CurrentHar)
            {
                DeltHar = TargetHar - CurrentHar;
            }
            else
            {
                DeltHar = 360 - CurrentHar + TargetHar;
            }

            // A higher vertical target gives a positive delta; otherwise varCW picks a positive
            // wrap or the direct negative delta, e.g. current 270 and target 80 gives 170 with
            // varCW and -190 without.
            if (TargetVar > CurrentVar)
            {
                DeltVar = TargetVar - CurrentVar;
            }
            else//二面1.12-350，垂直方向需要顺时针走
            {
                if (varCW)
                {
                    DeltVar = 360 - CurrentVar + TargetVar;
                }
                else
                {
                    DeltVar = TargetVar - CurrentVar;
                }
            }
            return Do_TurnRange(DeltHar, DeltVar, callBack);

        }
        /// <summary>
        /// Horizontal delta is kept negative or zero: current 350 and target 10 gives 10 - 350 =
        /// -340, while current 10 and target 20 wraps to -(360 - 20 + 10) = -350. The vertical rule
        /// matches SetHarCW.
        /// </summary>
        public CommonExecuteResult SetHarAC(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            double DeltHar;
            double DeltVar;
            var CurrentHar = Har;
            var CurrentVar = Var;
            //水平角
            if (TargetHar > CurrentHar)
            {
                DeltHar = -1 * (360 - TargetHar + CurrentHar);
            }
            else
            {
                DeltHar = TargetHar - CurrentHar;
            }

            //垂直角
            if (TargetVar > CurrentVar)
            {
                DeltVar = TargetVar - CurrentVar;
            }
            else//二面1.12-350，垂直方向需要顺时针走
            {
                if (varCW)
                {
                    DeltVar = 360 - CurrentVar + TargetVar;
                }
                else
                {
                    DeltVar = TargetVar - CurrentVar;
                }
            }

            return Do_TurnRange(DeltHar, DeltVar, callBack);

        }
        /// <summary>
        /// Sends a fixed search command and reports the status parsed by IsSearchResult; Track
        /// waits for an OK result from it before starting.
        /// </summary>
        public CommonExecuteResult FineAdjust(Action<ExecuteResult> callBack)
        {
            Action<string> act = Data =>
            {
                var er = ExecuteResult.OK;
                if (SokiaCMDJudger.IsSearchResult(Data, ref er))
                {
                    callBack?.Invoke(er);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("*SJ000000", true);
        }

        public CommonExecuteResult SetSearchRange(double srchHz, double srchV, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            motor.HSearchRan = srchHz;
            motor.VSearchRan = srchV;
            return SetMotorConst(motor, () => { DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK); });
        }

        /// <summary>
        /// Each direction method drives one axis at the current Speed and holds the other at 00;
        /// minus turns left or up, plus turns right or down.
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

        /// <summary>
        /// HRotDir.RIGHT and VRotDir.UP become plus, any other value minus, and each axis speed
        /// goes through SpeedToString.
        /// </summary>
        public CommonExecuteResult KeepTurning(KeepTurnParam ktp)
        {
            return Do_KeepTurn(ktp.HRotDir == HRotDir.RIGHT ? "+" : "-", SpeedToString(ktp.HorizontalSpeed),
                                ktp.VRotDir == VRotDir.UP ? "+" : "-", SpeedToString(ktp.VerticalSpeed));
        }

        /// <summary>
        /// Caps at 16 and pads one-digit values to two characters: 5 gives 05, 12 stays 12 and 20
        /// gives 16.
        /// </summary>
        private string SpeedToString(int Speed)
        {
            string speed = (Speed > 16 ? 16 : Speed).ToString();
            if (Speed >= 0 && Speed < 10)
            {
                speed = "0" + speed;
            }
            return speed;
        }

        public CommonExecuteResult StopTurning()
        {
            return SetStopMeasureAndMotor(null);
        }

        /// <summary>
        /// Values above 16 are ignored and the previous speed is kept; others are truncated, so 7.9
        /// stores 7. Success is returned in every case.
        /// </summary>
        public CommonExecuteResult SetTuringSpeed(double Speed)
        {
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
        /// <summary>
        /// ID and name come from the same A reply; GetInstrumentID and GetInstrumentName differ
        /// only in which parsed field they pass on.
        /// </summary>
        public CommonExecuteResult GetInstrumentID(Action<string> GetInstrumentID)
        {
            Action<string> act = Data =>
             {
                 string instrumentID = FormatHelper.GetWord("Empty");
                 string instrumentName = FormatHelper.GetWord("Empty");
                 if (SokiaCMDJudger.Is_GetIntrumentID(Data, ref instrumentName, ref instrumentID))
                 {
                     GetInstrumentID?.Invoke(instrumentID);
                 }
             };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("A", true);
        }

        public CommonExecuteResult GetInstrumentName(Action<string> callBack)
        {
            Action<string> act = Data =>
            {
                string instrumentID = FormatHelper.GetWord("Empty");
                string instrumentName = FormatHelper.GetWord("Empty");
                if (SokiaCMDJudger.Is_GetIntrumentID(Data, ref instrumentName, ref instrumentID))
                {
                    callBack?.Invoke(instrumentName);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("A", true);
        }


        /// <summary>
        /// Tracking starts only after FineAdjust reports OK. Then Xe is written, 300 ms pass, a
        /// handler is set for the tracking result and *TBON is written. On an OK result the motor
        /// constants are read, AutoTracking is set on them and written back, and the caller gets OK
        /// once the search-range check in SetMotorConst passes.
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
                base.WriteLine("Xe", true);
                Thread.Sleep(300);
                base.SetCmdStringReceiveCallBack(cmd =>
                {
                    var resultOfSet = ExecuteResult.OK;
                    if (!SokiaCMDJudger.Is_GetTrackResult(cmd, ref resultOfSet))
                        return;
                    if (resultOfSet != ExecuteResult.OK)
                        return;
                    Get_GetMotorConst(mo =>
                    {
                        mo.AutoTrackingSetting = AutoTrackingSetting.AutoTracking;
                        SetMotorConst(mo, () => { DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK); });
                    });
                }, false);
                base.WriteLine("*TBON", true);
            });
        }

        /// <summary>
        /// Stops through the central stop, then on its pool task waits one second, sends *TBSP,
        /// waits 300 ms and sends Xa, the same command SetMeasureSdMode uses for Prec.
        /// </summary>
        public CommonExecuteResult TrackStop()
        {
            return SetStopMeasureAndMotor(() =>
            {
                Thread.Sleep(1000);
                var cmd = "*TBSP";
                var res = WriteLine(cmd, true);
                Thread.Sleep(300);
                WriteLine("Xa", true);
            });
        }

        /// <summary>
        /// Any mode not listed keeps the Xa default, the Prec command.
        /// </summary>
        public CommonExecuteResult SetMeasureSdMode(MeasureSdMode mode)
        {
            var cmd = "Xa";
            switch (mode)
            {
                case MeasureSdMode.Prec:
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
        public CancelableOperation<TSExecuteResult<TempPressure>> SetTemperatureAndPressure(double temp, double pres, long timeOutMs)
        {
            // The outer limit is twice timeOutMs because the flow awaits two requests that each
            // get timeOutMs, plus a possible 1.5 s unit-switch pause.
            return new CancelableOperation<TSExecuteResult<TempPressure>>(async token => await setTemperatureAndPressureAsync(temp, pres, timeOutMs, token), timeOutMs*2);
        }
        /// <summary>
        /// Reads the constants, switches the temperature and pressure unit to C_hPa when needed,
        /// writes the new values, then waits for a De reply that parses as temperature and
        /// pressure. Every exit awaits tcs.Task, which is completed here through CommonSafeComplete
        /// or, on cancellation, through the completion registered with the token.
        /// </summary>
        async Task<TSExecuteResult<TempPressure>> setTemperatureAndPressureAsync(double temp, double pres, long timeOutMs, InnerToken token)
        {
            var tempPress = new TempPressure()
            {
                Pressure = pres,
                Temperature = temp
            };

            TaskCompletionSource<TSExecuteResult<TempPressure>> tcs = new TaskCompletionSource<TSExecuteResult<TempPressure>>();
            Completation complete = new Completation();
            using (token.RegistComplete(tcs, complete))
            {
                TSExecuteResult<BCommand> res;
                using (var opt1 = this.Execute(callBack => Get_InstrumentConst(callBack), timeOutMs).SetName(nameof(Get_InstrumentConst)).WithToken(token.Token))
                {
                    res = await opt1.Start();
                }
                // A failed or outer-cancelled constants read ends the operation with that result
                // converted.
                if (!res.IsSuccess || res.IsOutterCancel)
                {
                    tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>((CommonExecuteResult)res), complete);
                    return await tcs.Task;
                }
                if (token.Token.IsCancellationRequested)
                    return await tcs.Task;

                var instrumentCommand = res.Content;

                // The unit change is written only when the block is not already C_hPa, followed by
                // a cancellable 1.5 s pause; cancellation during the pause returns the task
                // completed through the token.
                if (instrumentCommand.tempAndAirUnit != TempAndAirUnit.C_hPa)
                {
                    instrumentCommand.tempAndAirUnit = TempAndAirUnit.C_hPa;
                    var sendRes = SetInstrumentConst(instrumentCommand);
                    if (!sendRes.IsSuccess)
                    {
                        tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(sendRes), complete);
                        return await tcs.Task;
                    }
                    try
                    {
                        await Task.Delay(1500, token.Token).ConfigureAwait(false);
                    }
                    catch
                    {
                        return await tcs.Task;
                    }
                }

                // This write result only reports whether the line went out; the De query below is
                // what completes the operation.
                var commandSendResult = WriteLine(SokiaCMDJudger.CMD_SetTempteratureAndPrasure(temp, pres, 0, 0));
                if (!commandSendResult.IsSuccess)
                {

                    tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(commandSendResult), complete);
                    return await tcs.Task;
                }

                if (token.Token.IsCancellationRequested)
                    return await tcs.Task;

                using (var opt = this.Execute<TempPressure>(callBack =>
            {
                // Once a De reply parses as temperature and pressure, the operation completes with
                // tempPress, which holds the values requested by the caller.
                base.SetCmdStringReceiveCallBack(Data =>
                {
                    var temp1 = 20.0;
                    var pres1 = 1004.0;
                    if (SokiaCMDJudger.IsTempPressure(Data, ref temp1, ref pres1))
                    {

                        callBack(tempPress);
                    }
                }, false);
                return base.WriteLine("De", true);
            }, timeOutMs).WithToken(token.Token).SetName(nameof(GetTemperatureAndPressure)))
                {
                    tcs.CommonSafeComplete(await opt.Start(), complete);
                    return await tcs.Task;
                }
            }
        }

        /// <summary>
        /// Callback form of the same flow: constants are read first, the unit is switched to C_hPa
        /// when needed with a 1.5 s pause, and only then is the De handler set and De written. The
        /// starting values 20.0 and 1004.0 are overwritten when the reply parses.
        /// </summary>
        public CommonExecuteResult GetTemperatureAndPressure(Action<TemperatureAndPressureResult> DoAfterTsAlysDataReceive)
        {
            Action<string> func = Data =>
            {
                var temp = 20.0;
                var pres = 1004.0;
                if (SokiaCMDJudger.IsTempPressure(Data, ref temp, ref pres))
                {
                    DoAfterTsAlysDataReceive?.Invoke(new TemperatureAndPressureResult()
                    {
                        ExecuteResult = ExecuteResult.OK,
                        Pressure = pres,
                        Temperature = temp
                    });
                    return;
                }
            };
            return Get_InstrumentConst(b =>
            {
                if (b.tempAndAirUnit != TempAndAirUnit.C_hPa)
                {
                    b.tempAndAirUnit = TempAndAirUnit.C_hPa;
                    var er = SetInstrumentConst(b);
                    if (!er.IsSuccess)
                    {
                        DoAfterTsAlysDataReceive?.Invoke(new TemperatureAndPressureResult() { ExecuteResult = ExecuteResult.FailSet });
                        return;
                    }
                    Thread.Sleep(1500);
                }
                base.SetCmdStringReceiveCallBack(func, false);
                base.WriteLine("De", true);
            });
        }
        /// <summary>
        /// Read, compare, write, verify: if the compensator already matches, OK is reported without
        /// writing; otherwise TiltAngCmp is changed in the read block and written back, and a
        /// second read reports OK when it now matches. A failed write gives FailSet.
        /// </summary>
        public CommonExecuteResult SetInclineSwitch(bool onoff, Action<ExecuteResult> DoAfterTsAlysDataReceive)
        {
            return Get_InstrumentConst(b =>
                {
                    if (!isNeedSetTiltAngCmp(b.TiltAngCmp, onoff))
                    {
                        DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK);
                        return;
                    }

                    b.TiltAngCmp = onoff ? TiltAngCmp.Yes : TiltAngCmp.No;
                    var s = SetInstrumentConst(b);

                    if (!s.IsSuccess)
                    {
                        DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.FailSet);
                    }
                    else
                        Get_InstrumentConst(b2 =>
                            {
                                if (!isNeedSetTiltAngCmp(b2.TiltAngCmp, onoff))
                                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK);
                            });
                });
        }

        /// <summary>
        /// True when the current state differs from the request: Yes with on or No with off gives
        /// false, and any other pairing, such as Yes with off, gives true.
        /// </summary>
        private static bool isNeedSetTiltAngCmp(TiltAngCmp tiltAngCmp, bool onoff)
        {
            return !(tiltAngCmp == TiltAngCmp.Yes && onoff) && !(tiltAngCmp == TiltAngCmp.No && !onoff);
        }

        /// <summary>
        /// Sends Ej and passes on only the parsed battery level together with the parser's status.
        /// </summary>
        public CommonExecuteResult GetPowerPercentage(Action<double, ExecuteResult> DoAfterTsAlysDataReceive)
        {
            Action<string> act = Data =>
            {
                ExecuteResult er = ExecuteResult.OK;
                BatteryType batteryType = BatteryType.Internal;
                BatteryStatus batteryStatus = BatteryStatus.Normal;
                double batteryElememt = 100;
                double batteryVoltage = 8.1;
                if (SokiaCMDJudger.IsBatteryInfo(Data, ref batteryType, ref batteryStatus, ref batteryElememt, ref batteryVoltage, ref er))
                {
                    DoAfterTsAlysDataReceive?.Invoke(batteryElememt, er);
                }
            };
            SetCmdStringReceiveCallBack(act);
            return WriteLine("Ej", true);
        }

        public CommonExecuteResult GetFastSD(Action<SDdata> DoAfterTsAlysDataReceive)
        {
            return GetHightPrecSD(false, DoAfterTsAlysDataReceive);

        }

        public CommonExecuteResult GetSdWhileTracking(Action<ExecuteResult, double, double, double, long> DoAfterTsAlysDataReceive)
        {
            Action<string> act = Data =>
            {
                // Any reply containing E is reported as no target found; otherwise comma-separated
                // fields 2, 3 and 4 give horizontal angle, vertical angle and distance, and lines
                // with fewer than five fields are ignored.
                if (Data.Contains("E"))
                {
                    DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.No_Target_Found, 0, 0, 0, 0);
                }
                else
                {
                    var vals = Data.Split(spliter);
                    if (vals.Length > 4)
                    {
                        DoAfterTsAlysDataReceive?.Invoke(ExecuteResult.OK, vals[2].ParseAngleToDegree(), vals[3].ParseAngleToDegree(), Convert.ToDouble(vals[4]), 0);
                    }
                }
            };
            // Within one second of the last *ST2 only the handler is set again, without resending;
            // after that the timer is reset and *ST2 is written again.
            if ((DateTime.Now - trackStart).TotalSeconds < 1)
            {
                SetCmdStringReceiveCallBack(act);
                return CommonExecuteResult.Success;
            }
            else
            {
                trackStart = DateTime.Now;
                SetCmdStringReceiveCallBack(act);
                return WriteLine("*ST2",true);
            }
        }

        public CommonExecuteResult GetHightPrecSD(bool haveRef, bool isFirstRead, Action<SDdata> DoAfterTsAlysDataReceive)
        {
            return GetHightPrecSD(haveRef, DoAfterTsAlysDataReceive);
        }

        public CommonExecuteResult SetSdReadingTime(int times)
        {
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Returns a failed result carrying a localized message, and the callback is not invoked;
        /// virtual so a derived sender can provide it.
        /// </summary>
        public virtual CommonExecuteResult GetPrismCoordiante(string name, ReflectorDefine reflectorDefine, int escapeTime, Action<string, Coordinate, ReflectorDefine, ExecuteResult> DoAfterTsAlysDataReceive)
        {
            return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Sokia_does_not_support_GetPrismCoordiante")));            
        }

        /// <summary>
        /// Setup run against ts: cancels any earlier run, sets Prec mode, waits one second, reads
        /// and logs the instrument ID, then turns the laser off, ATR on and tilt compensation on
        /// with one-second pauses. An outer cancel of the ID read returns at once; cancelling the
        /// later pauses, as a new InitialTs call does, ends the remaining steps quietly. The ID
        /// read result is returned in both cases.
        /// </summary>
        public async Task<TSExecuteResult> InitialTs<T>(T ts, long timeOut) where T : TSComunicationManager
        {
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = null;

            ts.SetMsSdMode(MeasureSdMode.Prec);

            await Task.Delay(1000).ConfigureAwait(false);

            TSExecuteResult<string> res;
            using (var opt = ts.GetInstrumentIDAsync(timeOut))
            {
                // The running ID read is exposed through CurrentOperating while it is awaited.
                CurrentOperating = opt;
                res = await opt.Start().ConfigureAwait(false);
                if (res.IsOutterCancel)
                    return res;
            }

            if (res.IsSuccess)
            {
                ts.InstrumentID = res.Content;
                Log(FormatHelper.GetFormatString("InitializationFinishFormat", res.Content));
            }
            else
            {
                Log(res.ErrorMessage);
            }
            try
            {
                var cts = new CancellationTokenSource();
                CancellationTokenSource = cts;
                var token = cts.Token;
                ts.LaserLightOFF();
                await Task.Delay(1000, token).ConfigureAwait(false);
                ts.SetUserAtrState(ON_OFF_TYPE.ON, false);
                await Task.Delay(1000, token).ConfigureAwait(false);
                ts.SetInclineSwitch(true, false);
                await Task.Delay(1000, token).ConfigureAwait(false);
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Comma separator for splitting GetSdWhileTracking replies.
        /// </summary>
        static readonly char[] spliter = new char[] { ',' };
        #endregion

    }
}

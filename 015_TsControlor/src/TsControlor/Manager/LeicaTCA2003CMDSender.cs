/*
 * Drives a Leica total station through text commands. Each operation builds a command with
 * CMD_Leica, installs a reply handler through SetCmdStringReceiveCallBack, writes the command with
 * WriteLine and reports the parsed reply through a callback. Setters share
 * Set_Default_OrginalDataReceive, which waits for a plain result code. Getters install their own
 * parser, which tries the specific reply form first and then falls back to a bare result code.
 * Multi-step work such as distance measurement, tracking, velocity control and continuous turning
 * is chained by starting the next command from inside the previous reply's callback. The state
 * these calls share is the turning flag, the target angles, the step size and a running reply-time
 * average.
 */
using AlveTix.GalrerenComunication;
using AlveTix;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using TsControlor.CMD;
using TsControlor.Model;
using QuariLor;
using QuataLor.Async;
using System.Threading;

namespace TsControlor.Manager
{
    /// <summary>
    /// Implements the instrument interfaces on top of the base send and receive controller. Public
    /// methods return the CommonExecuteResult of their write, and the instrument's answer arrives
    /// later through the callback they take. The first constructor hands the communicator and
    /// instrument settings to the base. The parameterless one relies on the base defaults. The
    /// command builder and turning step come from field initialisers.
    /// </summary>
    public class LeicaTCA2003CMDSender : BaseTsCmdSendReceiveController, ILeicaTs, ITsFunctionExecutor, ICmdSendAndReceiver, ISetTsState, IGetTsData, ISetTsAction
    {
        /// <summary>
        /// Reply prefix of this protocol; GetSdWhileTracking passes the same literal to
        /// MathTool.GetValues when it splits a tracking reply into numbers.
        /// </summary>
        protected const string header1 = "%R1P,0,0:";
        /// <summary>
        /// Builds every outgoing command string and parses every reply line; all handlers in this
        /// class go through this one instance, so replacing it changes both directions at once.
        /// </summary>
        protected CMD_Leica CmdProductor { get; set; } = new CMD_Leica();
        /// <summary>
        /// Step in degrees, the unit SetTurnToPosition takes, that each continuous-turning move
        /// adds to or subtracts from the target angle; SetTuringSpeed changes it and
        /// GetTurningSpeed returns it.
        /// </summary>
        protected double Speed { get; set; } = 1;
        /// <summary>
        /// Sample count passed to MathTool.GetAvg for the running reply-time average kept in
        /// GetSdWhileTracking; it starts at 1 and rises by one for each sample that is accepted.
        /// </summary>
        protected int responseTimes = 1;
        #region
        private CancelableOperation operation = null;
        /// <summary>
        /// Holds the source behind the delay sequence at the end of InitialTs. It is volatile
        /// because a second InitialTs may read and cancel it while the first is still awaiting
        /// after ConfigureAwait(false).
        /// </summary>
        private volatile CancellationTokenSource CancellationTokenSource = null;
        #endregion
        public LeicaTCA2003CMDSender(ICommunicator Owner, BaseInstrument Setting) : base(Owner, Setting)
        {
        }
        public LeicaTCA2003CMDSender()
        {
        }
        #region 初始化仪器
        /// <summary>
        /// 初始化仪器
        /// </summary>
        /// <returns></returns>
        public virtual async Task<TSExecuteResult> InitialTs<T>(T ts, long timeOutMS) where T : TSComunicationManager
        {
            // Cancels the delays of any earlier InitialTs, which makes its Task.Delay throw into
            // its empty catch and ends that sequence, before the field is reused below.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = null;
            //确认精测模式
            TSExecuteResult<GetFineAdjustModeResult> findAdjustModeRes;
            // Execute turns the callback-style GetFineAdjustMode into an awaitable operation
            // limited by timeOutMS, and the using block disposes it once the result is in.
            using (var opt = this.Execute<GetFineAdjustModeResult>(GetFineAdjustMode, timeOutMS).SetName("GetFineAdjustMode"))
            {
                findAdjustModeRes = await opt.Start();
                // An outer cancellation ends initialisation at once and is returned wrapped as a
                // non-generic result; any other outcome of the mode query only leads to logging
                // below.
                if (findAdjustModeRes.IsOutterCancel)
                {
                    return new TSExecuteResult(findAdjustModeRes);
                }
            }
            // The mode query is only a probe. A failed call logs its error, and a reply saying the
            // robotic licence key is not available logs the full explanation, but both cases
            // continue to the ID query.
            if (!findAdjustModeRes.IsSuccess)
            {
                Log(findAdjustModeRes.ErrorMessage);
            }
            else if (findAdjustModeRes.Content.ER == ExecuteResult.Leica_GeoCOM_Robotic_license_key_not_available)
            {
                Log(ExecuteResultToString.ToFullExplainString(findAdjustModeRes.Content.ER));
            }

            //确认仪器ID
            TSExecuteResult<string> res;
            // The ID query runs on the passed manager with a fixed 10000 ms limit instead of
            // timeOutMS, and is published as CurrentOperating while it runs so it can be reached
            // from outside.
            using (var opt = ts.GetInstrumentIDAsync(10000))
            {
                CurrentOperating = opt;
                res = await opt.Start().ConfigureAwait(false);
                if (res.IsOutterCancel)
                {
                    return res;
                }
            }

            // Only a successful reply updates ts.InstrumentID and logs the formatted completion
            // message; a failure is logged, and that failed result is still what the method
            // returns.
            if (res.IsSuccess)
            {
                ts.InstrumentID = res.Content;
                Log(FormatHelper.GetFormatString("InitializationFinishFormat", res.Content));
            }
            else
            {
                Log(res.ErrorMessage);
            }
            // Sets the start-up state: laser pointer off, user ATR on, incline switch on and
            // single standard EDM mode. None of these calls waits for a reply, and the fixed 500
            // ms delays are the only spacing between the writes. The empty catch swallows the
            // cancellation from a later InitialTs and any other exception here.
            try
            {
                var cts = new CancellationTokenSource();
                // The new source is stored in the field before the first delay, so that a
                // concurrent InitialTs can find and cancel it.
                CancellationTokenSource = cts;
                var token = cts.Token;
                await Task.Delay(500, token).ConfigureAwait(false);
                ts.LaserLightOFF();
                await Task.Delay(500, token).ConfigureAwait(false);
                ts.SetUserAtrState(ON_OFF_TYPE.ON, false);
                await Task.Delay(500, token).ConfigureAwait(false);
                ts.SetInclineSwitch(true, false);
                await Task.Delay(500, token).ConfigureAwait(false);
                SetEdmMode(EDM_MODE.EDM_SINGLE_STANDARD, er => { });
                await Task.Delay(500, token).ConfigureAwait(false);
            }
            catch { }
            // The returned result reflects only the instrument ID query; outcomes of the fixed
            // setup writes are never reported to the caller.
            return res;
        }
        #endregion
        #region 检索设置
        /// <summary>
        /// Sends nothing to the instrument. The ranges are kept in Setting, where FineAdjust reads
        /// them for its command. The callback gets OK on a thread-pool thread, so it may run before
        /// or after this method returns.
        /// </summary>
        public CommonExecuteResult SetSearchRange(double srchHz, double srchV, Action<ExecuteResult> callBack)
        {
            Setting.HarSRange = srchHz;
            Setting.VarSRange = srchV;
            Task.Run(() => { callBack?.Invoke(ExecuteResult.OK); });
            return CommonExecuteResult.Success;
        }
        #endregion

        #region 测站后视设置
        /// <summary>
        /// //设置测站点坐标
        /// </summary>
        /// <param name="N">N 值　全站仪测站点坐标 (GSI, m)</param>
        /// <param name="E">E 值　全站仪测站点坐标 (GSI, m)</param>
        /// <param name="Z">Z 值　测站点高程 (GSI, m)</param>
        /// <param name="stationHight">stationHight　测站仪器高 (GSI, m)</param>
        /// <returns></returns>
        public CommonExecuteResult SetStationNEZ(double N, double E, double Z, double stationHight, Action<ExecuteResult> callBack)
        {
            // The default handler is installed before the write, so the reply's result code
            // reaches callBack; the setters below use the same two-line pattern.
            Set_Default_OrginalDataReceive(callBack);
            var inputCmd = CmdProductor.CMD_SetStationNEZ(N, E, Z, stationHight);
            return WriteLine(inputCmd, true);
        }
        /// <summary>
        /// 设置定向
        /// </summary>
        /// <param name="N"></param>
        /// <param name="E"></param>
        /// <param name="Z"></param>
        /// <returns></returns>
        public CommonExecuteResult SetBackSignNEZ(double N, double E, double Z)
        {
            // Reports Success without sending any command to the instrument.
            return CommonExecuteResult.Success;
        }

        public CommonExecuteResult SetTargetHeight(double TargetHeight, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // The target height reply is reported through the default handler, so callBack sees
            // only the result code.
            return WriteLine(CmdProductor.CMD_SetHeight(TargetHeight), true);
        }

        public CommonExecuteResult SetStationHight(double StationHight)
        {
            // Reads the current station first; its callback writes the same coordinates back with
            // the new instrument height. No handler is installed for that second write, and the
            // returned result belongs to the read, not the write.
            return GetStationNEZH(res => { WriteLine(CmdProductor.CMD_SetStationNEZ(res.dN0, res.dE0, res.dH0, StationHight), true); });
        }

        //定向
        public CommonExecuteResult SetAngle(double angle, Action<ExecuteResult> callBack)
        {
            // Orientation takes two steps: a TMC_CLEAR measurement first, then the orientation
            // write once the clear replies, whatever its code. callBack receives only the
            // orientation's result.
            return DoMeasure(TMC_MEASURE_PRG.TMC_CLEAR, TMC_INCLINE_PRG.TMC_AUTO_INC, data => { SetOrientation(angle, callBack); });
        }
        /// <summary>
        /// 设置方位角
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        private CommonExecuteResult SetOrientation(double angle, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Private second half of SetAngle; it installs the caller's handler only after the
            // clear's handler has removed itself.
            return WriteLine(CmdProductor.CMD_SetOrientation(angle), true);
        }
        #endregion
        #region 全站仪常数设置
        /// <summary>
        /// 设置棱镜类型
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult SetRefectorConst(ReflectorDefine reflector, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> callBack)
        {
            // A user-defined prism is set through its constant alone, and every other type is set
            // by type. In both paths the same reflector object returns with the code, e.g.
            // callBack(OK, reflector).
            if (reflector.PrismType == BAP_PRISMTYPE.User_Defined_Prism)
            {
                return SetPrismConst(reflector.Prism_Constant, er => callBack?.Invoke(er, reflector));
            }
            else
            {
                return SetPrismType(reflector.PrismType, ER => { callBack?.Invoke(ER, reflector); });
            }
        }
        /// <summary>
        /// 设置仪器常数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetInstrumentConst(BCommand InstruConst)
        {
            // Reports Success without sending anything; the same holds for SetMotorConst below.
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 设置电机常数
        /// </summary>
        /// <param name="motor"></param>
        /// <returns></returns>
        public CommonExecuteResult SetMotorConst(TsControlor.CMD.motor motor)
        {
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 设置环境参数
        /// </summary>
        /// <param name="InstrumentHigh">仪器高度</param>
        /// <param name="TargetHigh">反射棱镜高度</param>
        /// <param name="Temp">气温(°C)</param>
        /// <param name="Preasure">气压(mbar)</param>
        /// <param name="Ppm">大气改正值处理模式
        /// >=1 选择大气参数+ 仪器参数来计算 ATR_PPM
        /// 0 选择预计算后的ATR_PPM</param>
        /// <returns></returns>
        public CommonExecuteResult SetEnvironment(double InstrumentHigh, double TargetHigh, double Temp, double Preasure, double Ppm)
        {
            // Of the arguments, only Ppm is written, as the atmospheric ppm value, and no reply
            // handler is installed before the write.
            return WriteLine(CmdProductor.CMD_SetAtmPpm(Ppm), true);
        }
        #endregion
        #region 设置固定参数
        /// <summary>
        /// 设置对准模式
        /// </summary>
        /// <param name="AdjMode"></param>
        /// <returns></returns>
        public CommonExecuteResult SetFineAdjustMode(AUT_ADJMODE AdjMode, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Writes the fine-adjust mode; GetFineAdjustMode reads it back, and InitialTs queries
            // it as its first step.
            return WriteLine(CmdProductor.CMD_SetFineAdjustMode(AdjMode), true);
        }

        /// <summary>
        /// 设置搜索半径
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetUserSpiral(double dRangeHz, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // The single range is used for both spiral extents, so 0.1 is sent as horizontal 0.1
            // and vertical 0.1.
            return WriteLine(CmdProductor.CMD_SetUserSpiral(dRangeHz, dRangeHz), true);
        }

        /// <summary>
        /// 设置启用范围
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public CommonExecuteResult SetEnableRange(bool enable, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Turns the power-search range on or off; the limits themselves are written by
            // SetPowerSearchRange.
            return WriteLine(CmdProductor.CMD_PowerSearchSetEnableRange(enable), true);
        }
        /// <summary>
        /// 设置超时时间
        /// </summary>
        /// <param name="TimeoutHz">设置搜索或锁定的时限</param>
        /// <param name="TimeoutV">设置搜索或锁定的时限</param>
        /// <returns></returns>
        public CommonExecuteResult SetTimeout(double TimeoutHz, double TimeoutV, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // GetReadTimeout reads both values back.
            return WriteLine(CmdProductor.CMD_SetTimeout(TimeoutHz, TimeoutV), true);
        }
        /// <summary>
        /// 设置容差
        /// </summary>
        /// <param name="ToleranceHz">ATR 容限设置时的水平角超限(0...12566 MGod)(1 Mgon =0.324'')</param>
        /// <param name="ToleranceV">ATR 容限设置时的垂直角超限(0...12566 MGod)(1 Mgon =0.324'')</param>
        /// <returns></returns>
        public CommonExecuteResult SetTol(int ToleranceHz, int ToleranceV, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // GetTurningTol reads both tolerances back, reporting 10 and 10 when the instrument
            // answers with a bare error code.
            return WriteLine(CmdProductor.CMD_SetTol(ToleranceHz, ToleranceV), true);
        }
        /// <summary>
        /// 设置棱镜类型
        /// </summary>
        /// <param name="ePrismType">
        /// 0-圆棱镜
        /// 1-小棱镜
        /// 2-360°棱镜
        /// 3-反射片</param>
        /// <returns></returns>
        protected CommonExecuteResult SetPrismType(BAP_PRISMTYPE ePrismType, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Protected; SetRefectorConst reaches it for every prism type except the user-defined
            // one.
            return WriteLine(CmdProductor.CMD_SetPrismType(ePrismType), true);
        }
        /// <summary>
        /// 设置棱镜类型
        /// </summary>
        /// <param name="ePrismType">棱镜类型
        /// 0-圆棱镜
        /// 1-小棱镜
        /// 2-360°棱镜
        /// 3-反射片
        /// 4-嵌在地上的棱镜
        /// 5-棱镜套筒
        /// 6-自定义</param>
        /// <param name="PrismName"></param>
        /// <returns></returns>
        public CommonExecuteResult SetPrismType2(BAP_PRISMTYPE ePrismType, string PrismName, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Unlike SetPrismType, this form also carries a prism name into the command.
            return WriteLine(CmdProductor.CMD_SetPrismType2(ePrismType, PrismName), true);
        }
        /// <summary>
        /// 设置用户棱镜参数
        /// </summary>
        /// <param name="PrismName">棱镜名字</param>
        /// <param name="prismConst">PrismCorr　棱镜常数值 (-0.1000 -+0.1000)</param>
        /// <param name="eReflType">反射棱镜类型
        /// 0=圆棱镜
        /// 1=360 选转棱镜
        /// 2=360 迷你棱镜
        /// 6=非全向的迷你棱镜
        /// 7=反射膜（如100 x100mm）</param>
        /// <param name="Creator">创建者</param>
        /// <returns></returns>
        public CommonExecuteResult SetUserPrismDef(string PrismName, double prismConst, BAP_REFLTYPE eReflType, string Creator, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Defines a user prism by name, constant, reflector type and creator; GetUserPrismDef
            // reads such a definition back by name.
            return WriteLine(CmdProductor.CMD_SetUserPrismDef(PrismName, prismConst, eReflType, Creator), true);
        }

        /// <summary>
        /// 设置红外光(IR）的发射输出功率
        /// </summary>
        /// <param name="EDM_EGLINTENSITY_TYPE"></param>
        /// <returns></returns>
        public CommonExecuteResult SetEglIntensity(EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // GetEglIntensity reads the level back, defaulting to the middle level on an error
            // reply.
            return WriteLine(CmdProductor.CMD_SetEglIntensity(EDM_EGLINTENSITY_TYPE), true);
        }
        #endregion
        #region 调节马达设置
        /// <summary>
        /// 设置旋转速度（不带模式选择）
        /// </summary>
        /// <param name="HZ_Speed">水平方向角速度值 （弧度/秒） 范围在-π～π之间</param>
        /// <param name="V_Speed">垂直方向度值 （弧度/秒） 范围在-π～π之间</param>
        /// <returns></returns>
        public CommonExecuteResult SetSetVelocity(double HZ_Speed, double V_Speed, Action<ExecuteResult> callBack)
        {
            // Stops the motor controller and then starts it in constant speed mode. The start is
            // sent only after the stop replies, whatever the stop's reply code is. The velocity
            // is written only after the start replies OK, and any other start result goes to the
            // caller.
            return SetStopController(MOT_STOPMODE.MOT_NORMAL, stopRes => SetStartController(MOT_MODE.MOT_OCONST, data =>
            {
                var SR = data;
                if (SR == ExecuteResult.OK)
                {
                    // The caller's handler is installed only here, after the start reply has been
                    // consumed, so callBack receives the velocity command's result and not the
                    // start's.
                    Set_Default_OrginalDataReceive(callBack);
                    WriteLine(CmdProductor.CMD_SetVelocity(HZ_Speed, V_Speed), true); //最大速度角度值
                }
                else
                {
                    callBack?.Invoke(SR);
                }
            }));
        }
        /// <summary>
        /// 启动马达控制
        /// </summary>
        /// <param name="ControlMode"></param>
        /// <returns></returns>
        public CommonExecuteResult SetStartController(MOT_MODE ControlMode, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Used by SetSetVelocity with constant-speed mode; on its own it just reports the
            // start's result code.
            return WriteLine(CmdProductor.CMD_StartController(ControlMode), true);
        }
        /// <summary>
        /// 停止条件下的马达控制
        /// </summary>
        /// <param name="StopMode"> 停止模式
        /// 0-正常
        /// 1-微动模式</param>
        /// <returns></returns>
        public CommonExecuteResult SetStopController(MOT_STOPMODE StopMode, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // SetSetVelocity calls this first and ignores its code; SetStopTurning sends the same
            // command without any handler.
            return WriteLine(CmdProductor.CMD_StopController(StopMode), true);
        }
        #endregion
        #region 测量设置
        /// <summary>
        /// 设置角度开关
        /// </summary>
        /// <param name="eInclineCorr">倾斜改正开关</param>
        /// <param name="eStandAxisCorr">立轴改正开关</param>
        /// <param name="eCollimationCorr">竖盘指标差改正 开关</param>
        /// <param name="eTiltAxisCorr">横轴倾斜改正开关</param>
        /// <returns></returns>
        public CommonExecuteResult SetAngleSwitch(ON_OFF_TYPE eInclineCorr, ON_OFF_TYPE eStandAxisCorr, ON_OFF_TYPE eCollimationCorr, ON_OFF_TYPE eTiltAxisCorr, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // The four switches are sent in the order incline, standing axis, collimation, tilt
            // axis, the same order GetAngleSwitch reports them in.
            return WriteLine(CmdProductor.CMD_SetAngSwitch(eInclineCorr, eStandAxisCorr, eCollimationCorr, eTiltAxisCorr), true);
        }
        /// <summary>
        /// 设置大气改正数(glam)
        /// 转换成ppm,并根据平均海平面300米和倾斜23米修正
        /// </summary>
        /// <param name="dLambda">绿光波长</param>
        /// <param name="dPressure">气压值pa</param>
        /// <param name="dDryTemperature">干温度值</param>
        /// <param name="dWetTemperature">凉温度值</param>
        /// <returns></returns>
        public CommonExecuteResult SetAtmCorr(double dLambda, double dPressure, double dDryTemperature, double dWetTemperature, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // setTemperatureAndPressure writes the same command, with values taken from a prior
            // read.
            return WriteLine(CmdProductor.CMD_SetAtmCorr(dLambda, dPressure, dDryTemperature, dWetTemperature), true);
        }
        /// <summary>
        /// 设置测量模式
        /// </summary>
        /// <param name="EDM_MODE"></param>
        /// <returns></returns>
        public CommonExecuteResult SetEdmMode(EDM_MODE EDM_MODE, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // InitialTs sets single standard mode and Track sets continuous fast mode through this
            // method.
            return WriteLine(CmdProductor.CMD_SetEdmMode(EDM_MODE), true);
        }
        /// <summary>
        /// 设置双轴补偿功能的开关
        /// </summary>
        /// <param name="onoff"></param>
        /// <returns></returns>
        public CommonExecuteResult SetInclineSwitch(bool onoff, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Maps the flag through the enum's integer values: true sends ON and false sends OFF.
            return WriteLine(CmdProductor.CMD_SetInclineSwitch((ON_OFF_TYPE)(onoff ? (int)ON_OFF_TYPE.ON : (int)ON_OFF_TYPE.OFF)), true);
        }

        /// <summary>
        /// 设置大气改正值
        /// </summary>
        /// <param name="AtmPpm"> 
        /// 72.7 – 通过：P =760mmHg, T =12℃，h =2% 用于高精度距离测量计算
        /// 0 – 无大气改正
        /// 999.999 –用于低精度距离测量计算直接用于距离输出</param>
        /// <returns></returns>
        public CommonExecuteResult SetAtmPpm(double AtmPpm, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // SetEnvironment writes the same command but installs no handler.
            return WriteLine(CmdProductor.CMD_SetAtmPpm(AtmPpm), true);
        }
        #endregion
       

        #region 部分内部测量指令
        //所有参数的GSI输出格式都是GSI_16，低精度单位米，高精度单位【0.1mm】单位采集单位米的数据时应当注意是否需要转换
        /// <summary>
        /// 设置测站坐标
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetStation(double stN, double stE, double stZ, double stH, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Sends the same command as SetStationNEZ, with stH as the instrument height.
            return WriteLine(CmdProductor.CMD_SetStationNEZ(stN, stE, stZ, stH), true);
        }
        /// <summary>
        /// 设置棱镜改正值
        /// </summary>
        /// <param name="PrismCorr">棱镜常数值 (-0.1000 -+0.1000)</param>
        /// <returns></returns>
        private CommonExecuteResult SetPrismConst(double PrismCorr, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Private; SetRefectorConst uses it for user-defined prisms only.
            return WriteLine(CmdProductor.CMD_SetPrismCorr(PrismCorr), true);
        }
        /// <summary>
        /// 设置搜索范围
        /// </summary>
        /// <param name="lMinDist"> 最小范围，存在 0..9999 范围</param>
        /// <param name="lMaxDist">最大范围 10..9999999 范围</param>
        /// <returns></returns>
        public CommonExecuteResult SetPowerSearchRange(double lMinDist, double lMaxDist, Action<ExecuteResult> callBack)
        {
            // Inline copy of the default handler: lines that are not a result code are ignored,
            // and the first code removes the handler and then reaches callBack.
            SetCmdStringReceiveCallBack(Data =>
            {
                ExecuteResult res = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(res);
                }
            });
            return WriteLine(CmdProductor.CMD_PowerSearchSetRange(lMinDist, lMaxDist), true);
        }
        /// <summary>
        /// 设置指令返回函数为默认
        /// </summary>
        /// <param name="callBack"></param>
        protected void Set_Default_OrginalDataReceive(Action<ExecuteResult> callBack)
        {
            // Lines that do not parse as a result code are ignored and the handler stays
            // installed; the first line that does parse removes the handler and then passes the
            // code on.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    // Removal happens before the callback, so a callback that starts the next
                    // command and installs its own handler is not undone here; every chained
                    // operation in this class relies on that order.
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
        }
        /// <summary>
        /// 设置用户精密度
        /// </summary>
        /// <param name="callBack"></param>
        public virtual CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, Action<ExecuteResult> callBack)
        {
            // Virtual and answers Success without sending anything. InitialTs calls the manager's
            // SetUserAtrState, not this one.
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 精细调整
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns> 
        public virtual CommonExecuteResult FineAdjust(Action<ExecuteResult> callBack)
        {
            // The wrapper only forwards the code; the search ranges sent come from Setting, as
            // stored by SetSearchRange.
            Set_Default_OrginalDataReceive(er =>
            {
                callBack?.Invoke(er);
            });
            return WriteLine(CmdProductor.CMD_FineAdjust(Setting.HarSRange, Setting.VarSRange), true);
        }
        /// <summary>
        /// //执行测量
        /// </summary>
        /// <param name="Command"></param>
        /// <param name="Mode"></param>
        /// <returns></returns>
        protected CommonExecuteResult DoMeasure(TMC_MEASURE_PRG Command, TMC_INCLINE_PRG Mode, Action<ExecuteResult> callBack)
        {
            // With a null callBack the default handler still consumes and removes itself on the
            // first result code and reports nothing; Do_StopDataOutput and get_HightPrecSD use it
            // that way.
            Set_Default_OrginalDataReceive(callBack);
            return WriteLine(CmdProductor.CMD_DoMeasure(Command, Mode), true);
        }
        /// <summary>
        /// //读取水平角和垂直角读数
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult GetHVAngle(Action<AngleData> callBack)
        {
            // Forwards straight to GetAngle1, so continuous turning reads its start angles with
            // the program in Instrument.SdMode.
            var res = GetAngle1((ER) => { callBack?.Invoke(ER); });
            return res;
        }
        /// <summary>
        /// GetAngle5（成像测距）无双轴影响
        /// </summary>
        /// <returns></returns>
        protected CommonExecuteResult GetAngle5(Func<GetAngleResult, bool> callBack)
        {
            // Parses both angles and a result code. The bool the callback returns is discarded,
            // and this handler does not remove itself after a match.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                double Angle_Horizontal = 0;
                double Angle_Vertical = 0;
                if (CmdProductor.Is_GetAngle5(Data, ref Angle_Horizontal, ref Angle_Vertical, ref res))
                {
                    // The callback fires for every line the parser accepts, not just the first.
                    callBack?.Invoke(new GetAngleResult(res, Angle_Horizontal, Angle_Vertical));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMD_GetAngle5(TMC_INCLINE_PRG.TMC_AUTO_INC), true);
        }
        /// <summary>
        /// 读取棱镜测量结果
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult GetHightPrecSD(bool haveRefl, Action<SDdata> callBack)
        {
            // Aims first with FineAdjust. Timeout, no target and inadequate environment end the
            // call with an SDdata that carries only that code. Any other result, including other
            // error codes, goes on to the distance measurement.
            return FineAdjust(D =>
            {
                switch (D)
                {
                    case ExecuteResult.ExecutionTimeOut:
                    case ExecuteResult.No_Target_Found:
                    case ExecuteResult.Inadequate_environment_conditions:
                        callBack?.Invoke(new SDdata { ER = D });
                        break;
                    default:
                        get_HightPrecSD(callBack);
                        break;
                }
            });
        }
        private CommonExecuteResult get_HightPrecSD(Action<SDdata> callBack)
        {
            // Runs three chained steps. It starts a default-distance measurement. When its code
            // arrives, it fetches one simple measurement with 7500. When that parses, it clears
            // the program, reads the inclination and merges both into one SDdata. The returned
            // result is that of the first write only.
            var res = DoMeasure(TMC_MEASURE_PRG.TMC_DEF_DIST, TMC_INCLINE_PRG.TMC_AUTO_INC, d =>
            {
                // Timing starts after the measurement program has answered, so TimeSpent covers
                // only the GetSimpleMea round trip, in milliseconds.
                var sendSdTime = DateTime.Now;
                GetSimpleMea(7500, TMC_INCLINE_PRG.TMC_AUTO_INC, GR =>
                {
                    var timeSpent = (DateTime.Now - sendSdTime).TotalMilliseconds;
                    // The clear is sent without a callback, and GetBubleData is written right
                    // after it, without waiting for the clear's reply.
                    DoMeasure(TMC_MEASURE_PRG.TMC_CLEAR, TMC_INCLINE_PRG.TMC_AUTO_INC, null);
                    GetBubleData(cmpAngle =>
                    {
                        // Angles, distance and code come from the measurement. The inclinations
                        // come from GetBubleData, already negated, then multiplied by 3600 and
                        // rounded to one decimal, e.g. 0.0012345 gives 4.4. AngleAcc is always 0.
                        callBack?.Invoke(new SDdata
                        {
                            Har = GR.Har,
                            Var = GR.Var,
                            SD = GR.SD,
                            ER = GR.SR,
                            CrossIncl = Math.Round(cmpAngle.CrossIncline * 3600, 1),
                            LenIncl = Math.Round(cmpAngle.LengthIncline * 3600, 1),
                            AngleAcc = 0,
                            TimeSpent = timeSpent
                        });
                    });
                });
            });
            return res;
        }
        /// <summary>
        /// 获取一个测量值
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetSD(Action<SDdata> callBack)
        {
            // Same as GetHightPrecSD with haveRefl true, so it also aims with FineAdjust before
            // measuring.
            return GetHightPrecSD(true, callBack);
        }
        /// <summary>
        /// //读取一个测量值,这个函数在不供外部调用,仅供内部调用区别内部外部调用顺序
        /// </summary>
        /// <param name="Time"></param>
        /// <param name="TMC_INCLINE_PRG"></param>
        /// <returns></returns>
        protected CommonExecuteResult GetSimpleMea(int Time, TMC_INCLINE_PRG TMC_INCLINE_PRG, Action<GetMeasureResult> callBack)
        {
            // Parses Hz, V and distance with a result code. Time goes into the command unchanged;
            // this class passes 7500 for a single measurement and 15000 while tracking.
            Action<String> inputfunc = (Data) =>
            {
                double Angle_Horizontal = 0;
                double Angle_Vertical = 0;
                double Distance = 0;
                ExecuteResult res = ExecuteResult.OK;
                if (CmdProductor.Is_GetSimpleMea(Data, ref Angle_Horizontal, ref Angle_Vertical, ref Distance, ref res))//将之后收到的消息放在这个先验函
                {
                    // The handler stays installed after a match, so each further matching line
                    // calls back again.
                    callBack?.Invoke(new GetMeasureResult() { SR = res, Har = Angle_Horizontal, Var = Angle_Vertical, SD = Distance });
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMD_GetSimpleMea(Time, TMC_INCLINE_PRG), true);
        }
        #endregion

        #region 读取仪器部分参数
        /// <summary>
        /// 读取测站坐标
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetStationNEZH(Action<GetStationResult> callBack)
        {
            // The status arrives as an int and is cast to ExecuteResult. The result constructor
            // receives dE0 before dN0, in that argument order.
            Action<String> inputfunc = (Data) =>
            {
                int SR = 0;
                double dN0 = 0;
                double dE0 = 0;
                double dH0 = 0;
                double f = 0;
                if (CmdProductor.IsStation(Data, ref SR, ref dN0, ref dE0, ref dH0, ref f))
                {
                    callBack?.Invoke(new GetStationResult((ExecuteResult)SR, dE0, dN0, dH0, f));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetStation, true);
        }
        /// <summary>
        /// 读取仪器常数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult Get_InstrumentConst(Action<string> callBack)
        {
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 读取设置测站点高程
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetStationHight(Action<double, ExecuteResult> callBack)
        {
            // Passes on the station result's dHi together with its status; SetStationHight uses
            // the same read.
            return GetStationNEZH(s => { callBack?.Invoke(s.dHi, s.SR); });
        }

        /// <summary>
        /// 读取角度及倾斜值
        /// </summary>
        /// <returns></returns>
        protected virtual CommonExecuteResult GetAngle1(Action<AngleData> callBack)
        {
            // Parses Hz, V, cross and length inclination with a status int; the handler does not
            // remove itself after a match.
            Action<string> cmdReceiveCallBack = Data =>
            {
                int SR = 0;
                double Hz = 0;
                double V = 0;
                double CrossIncl = 0;
                double LeftIncl = 0;
                if (CmdProductor.Is_GetAngle1(Data, ref Hz, ref V, ref CrossIncl, ref LeftIncl, ref SR))
                {
                    callBack?.Invoke(new AngleData((ExecuteResult)SR, Hz, V, CrossIncl, LeftIncl));
                }
            };
            SetCmdStringReceiveCallBack(cmdReceiveCallBack);
            // The program sent is Instrument.SdMode, so the instrument settings decide which TMC
            // program the angle read uses.
            var TmcProgram = Instrument.SdMode; ;
            return WriteLine(CmdProductor.CMD_GetAngle1(TmcProgram), true);
        }
        /// <summary>
        /// 获取气泡数据，与原数据符号相反
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult GetBubleData(Action<AngleData> callBack)
        {
            // Reads through GetAngle1 and negates both inclination parts, so a cross incline of
            // 0.002 is reported as -0.002; angles and code pass through unchanged.
            return GetAngle1(o =>
            {
                var a = o;
                a.CrossIncline = a.CrossIncline * -1;
                a.LengthIncline = a.LengthIncline * -1;
                callBack?.Invoke(new AngleData(a.ER, a.Har, a.Var, a.CrossIncline, a.LengthIncline));
            });
        }

        /// <summary>
        /// 读取用户精度
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetUserAtrState(Action<GetUserAtrStateResult> callBack)
        {
            // Tries the specific parser first. A reply carrying only a result code, such as an
            // error answer, is reported through the second branch with the default above, here
            // OFF. Both branches remove the handler before calling back, and the getters that
            // follow have the same shape.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                ON_OFF_TYPE eAtrState = ON_OFF_TYPE.OFF;
                if (CmdProductor.IsUserAtrState(Data, ref res, ref eAtrState))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserAtrStateResult(res, eAtrState));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserAtrStateResult(res, eAtrState));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetUserAtrState, true);

        }
        /// <summary>
        /// 获取精测模式
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetFineAdjustMode(Action<GetFineAdjustModeResult> callBack)
        {
            // An error reply is reported with AUT_NORM_MODE; InitialTs awaits this getter through
            // Execute and checks its ER for the licence code.
            Action<String> inputfunc = (Data) =>
            {
                int SR = 0;
                AUT_ADJMODE eMode = AUT_ADJMODE.AUT_NORM_MODE;
                if (CmdProductor.IsFineAdjustMode(Data, ref SR, ref eMode))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetFineAdjustModeResult((ExecuteResult)SR, eMode));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref SR))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetFineAdjustModeResult((ExecuteResult)SR, eMode));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetFineAdjustMode, true);
        }
        /// <summary>
        /// 获取搜索半径
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetUserSpiral(Action<GetUserSpiralReResult> callBack)
        {
            // Both ranges default to 0, so an error reply reports 0 for each.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                double dRangeHz = 0;
                double dRangeV = 0;
                if (CmdProductor.IsUserSpiral(Data, ref res, ref dRangeHz, ref dRangeV))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserSpiralReResult(res, dRangeHz, dRangeV));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserSpiralReResult(res, dRangeHz, dRangeV));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetUserSpiral, true);

        }
        /// <summary>
        /// 读取超时时间
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetReadTimeout(Action<GetReadTimeoutResult> callBack)
        {
            // Both timeouts default to 0 when the instrument answers with a bare code.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                double dTimeoutHz = 0;
                double dTimeoutV = 0;
                if (CmdProductor.IsReadTimeout(Data, ref res, ref dTimeoutHz, ref dTimeoutV))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadTimeoutResult(res, dTimeoutHz, dTimeoutV));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadTimeoutResult(res, dTimeoutHz, dTimeoutV));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetReadTimeout, true);

        }
        /// <summary>
        /// 读取容差
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetTurningTol(Action<GetReadTolResult> callBack)
        {
            // Tolerances start at 10, and an error reply reports 10 and 10.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                int Hztol = 10;
                int vtol = 10;
                if (CmdProductor.IsReadTol(Data, ref res, ref Hztol, ref vtol))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadTolResult(res, Hztol, vtol));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadTolResult(res, Hztol, vtol));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDReadTol, true);

        }
        /// <summary>
        /// 读取棱镜类型
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetPrismType(Action<GetPrismTypeResult> callBack)
        {

            // An error reply reports User_Defined_Prism as the type.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                BAP_PRISMTYPE ePrismType = BAP_PRISMTYPE.User_Defined_Prism;
                if (CmdProductor.IsGetPrismType(Data, ref res, ref ePrismType))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetPrismTypeResult(res, ePrismType));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetPrismTypeResult(res, ePrismType));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetPrismType, true);

        }
        /// <summary>
        /// 读取反射体类型
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetTargetType(Func<GetTargetTypeResult, bool> callBack)
        {
            // The bool returned by callBack is discarded; an error reply reports BAP_REFL_USE.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                BAP_TARGET_TYPE eTargetType = BAP_TARGET_TYPE.BAP_REFL_USE;
                if (CmdProductor.IsGetTargetType(Data, ref res, ref eTargetType))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetTargetTypeResult(res, eTargetType));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetTargetTypeResult(res, eTargetType));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetTargetType, true);


        }
        /// <summary>
        /// 读取用户棱镜参数
        /// </summary>
        /// <param name="PrismName">棱镜名字</param>
        /// <returns></returns>
        public CommonExecuteResult GetUserPrismDef(string PrismName, Func<GetUserPrismDefResult, bool> callBack)
        {

            // Creator starts as the localized Empty word; on an error reply the callback gets that
            // word, constant 0 and the prism reflector type.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                BAP_REFLTYPE eReflType = BAP_REFLTYPE.BAP_REFL_PRISM;
                double PrismCorr = 0;
                string Creator = FormatHelper.GetWord("Empty");
                if (CmdProductor.IsGetUserPrismDef(Data, ref res, ref PrismCorr, ref eReflType, ref Creator))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserPrismDefResult(res, eReflType, PrismCorr, Creator));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetUserPrismDefResult(res, eReflType, PrismCorr, Creator));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMD_GetUserPrismDef(PrismName), true);

        }
        /// <summary>
        /// 读取仪器内部温度
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetIntTemp(Func<GetIntTempResult, bool> callBack)
        {

            // An error reply reports 25 as the temperature.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                double Temp = 25;
                if (CmdProductor.IsGetIntTemp(Data, ref res, ref Temp))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetIntTempResult(res, Temp));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetIntTempResult(res, Temp));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetIntTemp, true);

        }
        /// <summary>
        /// 读取红外光(IR）的发射输出功率
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetEglIntensity(Func<GetEglIntensityResult, bool> callBack)
        {
            // The returned bool is discarded; an error reply reports the middle intensity level.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE = EDM_EGLINTENSITY_TYPE.EDM_EGLINTEN_MID;
                if (CmdProductor.IsGetEglIntensity(Data, ref res, ref EDM_EGLINTENSITY_TYPE))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetEglIntensityResult(res, EDM_EGLINTENSITY_TYPE));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetEglIntensityResult(res, EDM_EGLINTENSITY_TYPE));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetEglIntensity, true);
        }
        /// <summary>
        /// 读取锁定状态
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetLockStatus(Action<GetReadLockStatusResult> callBack)
        {
            // An error reply reports MOT_LOCKED_OUT. GetSdWhileTracking checks the code before the
            // lock state, so that default never counts as locked in.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                MOT_LOCK_STATUS eLock = MOT_LOCK_STATUS.MOT_LOCKED_OUT;
                if (CmdProductor.IsReadLockStatus(Data, ref res, ref eLock))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadLockStatusResult(res, eLock));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetReadLockStatusResult(res, eLock));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDReadLockStatus, true);
        }
        /// <summary>
        /// 读取角度开关
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetAngleSwitch(Action<GetAngSwitchResult> callBack)
        {
            // All four switches default to ON, which is what an error reply reports.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                ON_OFF_TYPE c_CorrForInclined = ON_OFF_TYPE.ON;
                ON_OFF_TYPE c_CorrForStandingPillar = ON_OFF_TYPE.ON;
                ON_OFF_TYPE c_CorrForCollimationError = ON_OFF_TYPE.ON;
                ON_OFF_TYPE c_CorrForTiltAxis = ON_OFF_TYPE.ON;
                if (CmdProductor.IsAngSwitch(Data, ref res, ref c_CorrForInclined, ref c_CorrForStandingPillar, ref c_CorrForCollimationError, ref c_CorrForTiltAxis))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetAngSwitchResult(res, c_CorrForInclined, c_CorrForStandingPillar, c_CorrForCollimationError, c_CorrForTiltAxis));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetAngSwitchResult(res, c_CorrForInclined, c_CorrForStandingPillar, c_CorrForCollimationError, c_CorrForTiltAxis));
                }

            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetAngSwitch, true);
        }
        /// <summary>
        /// 读取测量模式
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetEdmMode(Func<GetEdmModeResult, bool> callBack)
        {

            // An error reply reports EDM_SINGLE_STANDARD, and the callback's bool is discarded.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                EDM_MODE EDM_MODE = EDM_MODE.EDM_SINGLE_STANDARD;
                if (CmdProductor.IsEdmMode(Data, ref res, ref EDM_MODE))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetEdmModeResult(res, EDM_MODE));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetEdmModeResult(res, EDM_MODE));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetEdmMode, true);

        }
        /// <summary>
        /// 获取目标高
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetTargetHeight(Func<GetTargetHeightResult, bool> callBack)
        {
            // An error reply reports a target height of 0.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                double TargetHigh = 0;
                if (CmdProductor.IsTargetHeight(Data, ref res, ref TargetHigh))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetTargetHeightResult(res, TargetHigh));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetTargetHeightResult(res, TargetHigh));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetHeight, true);

        }
        /// <summary>
        /// 读取双轴补偿器开关
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetInclineSwitch(Action<GetInclineSwitchResult> callBack)
        {

            // An error reply reports the switch as ON.
            Action<String> inputfunc = (Data) =>
            {

                int SR = 0;
                ON_OFF_TYPE eInclineSwitch = ON_OFF_TYPE.ON;
                if (CmdProductor.IsInclineSwitch(Data, ref SR, ref eInclineSwitch))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetInclineSwitchResult((ExecuteResult)SR, eInclineSwitch));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref SR))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetInclineSwitchResult((ExecuteResult)SR, eInclineSwitch));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetInclineSwitch, true);

        }
        /// <summary>
        /// 读取棱镜常数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetPrismCorr(Action<GetPrismCorrResult> callBack)
        {

            // An error reply reports a constant of 0, which GetRefectorConst passes on as is.
            Action<String> inputfunc = (Data) =>
            {

                int SR = 0;
                double PrismCorr = 0;
                if (CmdProductor.IsPrismCorr(Data, ref SR, ref PrismCorr))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetPrismCorrResult((ExecuteResult)SR, PrismCorr));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref SR))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetPrismCorrResult((ExecuteResult)SR, PrismCorr));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetPrismCorr, true);

        }
        /// <summary>
        /// 获取气象预处理参数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetAtmPpm(Func<GetAtmPpmResult, bool> callBack)
        {
            // An error reply reports 0 ppm, and the callback's bool is discarded.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                double Ppm = 0;
                if (CmdProductor.IsAtmPpm(Data, ref res, ref Ppm))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetAtmPpmResult(res, Ppm));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetAtmPpmResult(res, Ppm));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetAtmPpm, true);

        }
        /// <summary>
        /// 读取距离改正值
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetSlopeDistCorr(Func<GetSlopeDistCorrResult, bool> callBack)
        {
            // Both correction values default to 0 when the instrument answers with a bare code.
            Action<String> inputfunc = (Data) =>
            {

                ExecuteResult res = ExecuteResult.OK;
                double Atmppm = 0;
                double Ppm = 0;
                if (CmdProductor.IsSlopeDistCorr(Data, ref res, ref Atmppm, ref Ppm))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetSlopeDistCorrResult(res, Atmppm, Ppm));
                }
                //返回错误
                else if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(new GetSlopeDistCorrResult(res, Atmppm, Ppm));
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetSlopeDistCorr, true);
        }
        /// <summary>
        /// 当前盘位
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetFace(Action<FaceData> callBack)
        {
            // Only a reply that Is_GetFace accepts removes the handler and reaches callBack; this
            // getter has no bare result-code branch.
            Action<String> inputfunc = (Data) =>
            {
                var fd = new FaceData();
                if (CmdProductor.Is_GetFace(Data, ref fd))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(fd);
                }

            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMDGetFace, true);
        }
        /// <summary>
        /// 获取棱镜常数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetRefectorConst(Action<double> callBack)
        {
            // Passes on only PrismCorr and drops the read status, so an error reply gives the
            // default 0.
            return GetPrismCorr(coor => { callBack?.Invoke(coor.PrismCorr); });
        }
        #endregion
        #region 操作动作执行

        public virtual CommonExecuteResult SetStopMeasureAndMotor(Action onStop)
        {
            // The stop is written first, and onStop is then queued to the thread pool without
            // waiting for the instrument's reply or installing a handler.
            var cmd = WriteLine(CmdProductor.CMDStopMeasureAndMotor, true);
            Task.Run(() => { onStop?.Invoke(); });
            return cmd;
        }
        /// <summary>
        /// 根据当前命令状态停止当前动作
        /// </summary>
        public CommonExecuteResult SetStopTurning()
        {
            // Stops the motor controller in normal mode, with no handler for the reply.
            return WriteLine(CmdProductor.CMD_StopController(MOT_STOPMODE.MOT_NORMAL), true);
        }
        /// <summary>
        /// 停止测量程序
        /// </summary>
        public CommonExecuteResult Do_StopDataOutput()
        {
            // Uses DoMeasure with TMC_STOP and no callback, so the reply is consumed silently.
            return DoMeasure(TMC_MEASURE_PRG.TMC_STOP, TMC_INCLINE_PRG.TMC_AUTO_INC, null);
        }

        /// <summary>
        /// 转到制定位置
        /// </summary>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public virtual CommonExecuteResult SetTurnToPosition(string Har, string Var, Action<ExecuteResult> callBack)
        {
            // Both strings go through FormatHelper.ParseAngleToDegree, so the numeric overload
            // always receives degrees.
            var har = FormatHelper.ParseAngleToDegree(Har);
            var var = FormatHelper.ParseAngleToDegree(Var);
            return SetTurnToPosition(har, var, callBack);
        }

        /// <summary>
        /// 转到制定位置
        /// </summary>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public virtual CommonExecuteResult SetTurnToPosition(double Har, double Var, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Positions in normal mode with ATR mode AUT_POSITION and the last flag false. This is
            // the one move used by the turning loops, SetHarCW and SetHarAC.
            return WriteLine(CmdProductor.CMD_MakePositioning(Har, Var, AUT_POSMODE.AUT_NORMAL, AUT_ATRMODE.AUT_POSITION, false), true);
        }



        /// <summary>
        /// 保持水平和垂直转动
        /// </summary>
        /// <param name="HDir">水平转动方向</param>
        /// <param name="HSpeed">水平速度</param>
        /// <param name="VDir">垂直转动方向</param>
        /// <param name="VSpeed">垂直方向</param>
        public CommonExecuteResult Do_KeepTurn(string HDir, string HSpeed, string VDir, string VSpeed)
        {
            // Reports Success without sending anything.
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 设置上电
        /// </summary>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOn(long miniSecond)
        {
            // Delegates to the base's setPowerOn with a fixed request line and a predicate that
            // accepts any reply line.
            return setPowerOn("%R1Q,111:1", cmd => { return true; }, miniSecond);
        }
        /// <summary>
        /// 设置断电
        /// </summary>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOFF()
        {
            // The operation completes with Unit one second after the power-off write, whatever the
            // reply. The timeout given to Execute is ReceiveTimeOut times 1000, so 5 becomes 5000.
            return this.Execute<QuataLor.Async.Unit>(callBack =>
            {
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    callBack(QuataLor.Async.Unit.Value);
                });
                return WriteLine(CmdProductor.CMDPowerOff, true);
            }, Instrument.ReceiveTimeOut * 1000);
        }
        /// <summary>
        /// Shared result whose inner exception carries the localized Port_closed message.
        /// </summary>
        protected static CommonExecuteResult HaveDisposedRes = new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Port_closed"));        
        /// <summary>
        /// /设置激光指向
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetLaserLightON()
        {
            return WriteLine(CmdProductor.CMD_SetLaserpointer(ON_OFF_TYPE.ON), true);
        }
        /// <summary>
        /// //关闭激光指向
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SetLaserLightOFF()
        {
            return WriteLine(CmdProductor.CMD_SetLaserpointer(ON_OFF_TYPE.OFF), true);
        }
        /// <summary>
        /// 自动切换盘位
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public CommonExecuteResult SetChangeFace(Action<ExecuteResult> callBack)
        {
            // Inline copy of the default handler: the first result code removes the handler and
            // then reaches callBack.
            Action<String> inputfunc = (Data) =>
            {
                ExecuteResult res = ExecuteResult.OK;
                if (CmdProductor.IsExecuteResult(Data, ref res))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(inputfunc);
            return WriteLine(CmdProductor.CMD_ChangeFace(AUT_POSMODE.AUT_NORMAL, AUT_ATRMODE.AUT_POSITION), true);
        }

        /// <summary>
        /// //顺时针水平转动
        /// </summary>
        /// <param name="Var"></param>
        /// <param name="Har"></param>
        public CommonExecuteResult SetHarCW(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            // Positions straight to TargetHar and TargetVar; varCW, Har and Var play no part in
            // the command, and SetHarAC does the same.
            return SetTurnToPosition(TargetHar, TargetVar, callBack);
        }
        /// <summary>
        /// //逆时针水平转动
        /// </summary>
        /// <param name="Var"></param>
        /// <param name="Har"></param>
        public CommonExecuteResult SetHarAC(bool varCW, double TargetHar, double TargetVar, double Har, double Var, Action<ExecuteResult> callBack)
        {
            return SetTurnToPosition(TargetHar, TargetVar, callBack);
        }

        #endregion

        #region  持续旋转函数
        /// <summary>
        /// 持续左转仪器
        /// </summary>
        /// <returns>函数开启状态</returns>
        public virtual CommonExecuteResult KeepTurningLeft(Action<ExecuteResult> onError)
        {
            // The flag is cleared before the first read, so an earlier StopTurning does not block
            // the new loop.
            stopTurning = false;
            return GetHVAngle(Angle =>
            {
                // A reading with accuracy not guaranteed is still enough to seed the loop; any
                // other code starts no movement and onError is not called.
                if (Angle.ER == ExecuteResult.OK || Angle.ER == ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed)
                {
                    // The read angles seed the shared target fields that every following step
                    // moves from.
                    currentHar = Angle.Har;
                    currentVar = Angle.Var;
                    keepTurningLeft();
                }
            });
        }
        private CommonExecuteResult keepTurningLeft()
        {
            // Each step shifts the target by Speed and positions there. The positioning reply,
            // whatever its code, starts the next step, so the loop runs until StopTurning sets the
            // flag. With Har 100 and Speed 1 the targets are 99, 98, 97 and so on, each passed
            // through CastAzimuth.
            if (!stopTurning)
            {
                currentHar = AngCoordCaculater.CastAzimuth(currentHar - Speed);
                return SetTurnToPosition(currentHar, currentVar, sr => keepTurningLeft());
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// Target angles of the turning loops, shared by all four directions; each KeepTurning*
        /// start overwrites both.
        /// </summary>
        private double currentHar;
        private double currentVar;

        /// <summary>
        /// 持续右转仪器
        /// </summary>
        /// <returns>函数开启状态</returns>
        public virtual CommonExecuteResult KeepTurningRight(Action<ExecuteResult> onError)
        {
            stopTurning = false;
            return GetHVAngle(Angle =>
            {
                if (Angle.ER == ExecuteResult.OK || Angle.ER == ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed)
                {
                    currentHar = Angle.Har;
                    currentVar = Angle.Var;
                    keepTurningRight();
                }

            });
        }
        private CommonExecuteResult keepTurningRight()
        {
            if (!stopTurning)
            {
                // Same loop as keepTurningLeft with Speed added, so Har 100 with Speed 1 gives
                // 101, 102 and so on.
                currentHar = AngCoordCaculater.CastAzimuth(currentHar + Speed);
                return SetTurnToPosition(currentHar, currentVar, sr => keepTurningRight());
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 持续向上转动仪器
        /// </summary>
        /// <returns>函数开启状态</returns>
        public virtual CommonExecuteResult KeepTurningUp(Action<ExecuteResult> onError)
        {
            stopTurning = false;
            return GetHVAngle(Angle =>
            {
                if (Angle.ER == ExecuteResult.OK || Angle.ER == ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed)
                {
                    currentHar = Angle.Har;
                    currentVar = Angle.Var;
                    keepTurningUp();
                }
            });
        }
        private CommonExecuteResult keepTurningUp()
        {
            if (!stopTurning)
            {
                // Up lowers the vertical target by Speed, so Var 90 with Speed 1 gives 89; the
                // vertical value also goes through CastAzimuth.
                currentVar = AngCoordCaculater.CastAzimuth(currentVar - Speed); ;
                return SetTurnToPosition(currentHar, currentVar, sr => keepTurningUp());
            }
            return CommonExecuteResult.Success;

        }
        /// <summary>
        /// 持续向下转动仪器
        /// </summary>
        /// <returns>函数开启状态</returns>
        public virtual CommonExecuteResult KeepTurningDown(Action<ExecuteResult> onError)
        {
            stopTurning = false;
            return GetHVAngle(Angle =>
            {
                if (Angle.ER == ExecuteResult.OK || Angle.ER == ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed)
                {
                    currentHar = Angle.Har;
                    currentVar = Angle.Var;
                    keepTurningDown();
                }
            });
        }
        private void keepTurningDown()
        {
            if (!stopTurning)
            {
                // Down adds Speed to the vertical target, so 90 becomes 91 with Speed 1; the
                // positioning reply starts the next step.
                currentVar = AngCoordCaculater.CastAzimuth(currentVar + Speed); ;
                SetTurnToPosition(currentHar, currentVar, sr => keepTurningDown());
            }

        }
        /// <summary>
        /// 停止持续转动仪器
        /// </summary>
        /// <returns>停止函数开启状态</returns>
        public virtual CommonExecuteResult StopTurning()
        {
            // Setting the flag first makes the next positioning reply end the loop instead of
            // sending another step; the stop command then halts the move in progress.
            stopTurning = true;
            SetStopMeasureAndMotor(() => { });
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 仪器旋转速度
        /// </summary>
        /// <param name="Speed">角度°/s</param>
        /// <returns>成功是否</returns>
        public CommonExecuteResult SetTuringSpeed(double Speed)
        {
            // Values above 180 leave Speed unchanged, yet Success is returned either way; 200, for
            // example, keeps the old step.
            if (Speed <= (180))
            {
                this.Speed = Speed;
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 获取旋转速度
        /// </summary>
        /// <returns>仪器速度</returns>
        public double GetTurningSpeed()
        {
            return Speed;
        }
        #endregion
        #region 通用
        /// <summary>
        /// Stop flag read by every turning step; StopTurning sets it and each KeepTurning* start
        /// clears it.
        /// </summary>
        private bool stopTurning = false;
        /// <summary>
        /// 获取仪器ID
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetInstrumentID(Action<string> GetInstrumentID)
        {
            Action<String> cmdReceiveCallBack = (Data) =>
            {
                // The result starts as the localized Empty word. Only a parsed ID line removes the
                // handler and reaches the callback, and its status int is not passed on.
                string res = FormatHelper.GetWord("Empty");
                int SR = 0;
                if (CmdProductor.Is_GetIntrumentID(Data, ref res, ref SR))
                {
                    SetCmdStringReceiveCallBack(null);
                    GetInstrumentID?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(cmdReceiveCallBack);
            var cmd = CmdProductor.CMDGetIntrumentID;
            return WriteLine(cmd, true);
        }
        /// <summary>
        /// 获取仪器名
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetInstrumentName(Action<string> callBack)
        {
            Action<String> cmdReceiveCallBack = (Data) =>
            {
                // Same handling as GetInstrumentID, with the name parser and name command.
                string res = FormatHelper.GetWord("Empty");
                int SR = 0;
                if (CmdProductor.Is_GetInstrumentName(Data, ref res, ref SR))
                {
                    SetCmdStringReceiveCallBack(null);
                    callBack?.Invoke(res);
                }
            };
            SetCmdStringReceiveCallBack(cmdReceiveCallBack);
            var cmd = CmdProductor.CMDGetInstrumentName;
            return WriteLine(cmd, true);
        }
        #endregion
        #region 追踪模式
        /// <summary>
        /// 进入追踪模式
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult Track(Action<ExecuteResult> callBack)
        {
            // Runs five steps strictly in order, each started from the previous reply: user lock
            // state on, FineAdjust, lock-in, continuous fast EDM, then the TRACK program. The
            // first non-OK code goes to callBack and stops the chain; otherwise callBack gets the
            // TRACK command's result.
            return AUS_SetUserLockState(SR =>
            {
                if (SR != ExecuteResult.OK)
                {
                    callBack?.Invoke(SR);
                    return;
                }
                FineAdjust(reFind =>
                {
                    if (reFind != ExecuteResult.OK)
                    {
                        callBack?.Invoke(reFind);
                        return;
                    }
                    AUT_LockIn(lockRe =>
                    {
                        if (lockRe != ExecuteResult.OK)
                        {
                            callBack?.Invoke(lockRe);
                        }
                        else
                        {
                            SetEdmMode(EDM_MODE.EDM_CONT_FAST, edmRe =>
                            {
                                if (edmRe != ExecuteResult.OK)
                                {
                                    callBack?.Invoke(edmRe);
                                }
                                else
                                {
                                    DoMeasure(TMC_MEASURE_PRG.TMC_TRACK, TMC_INCLINE_PRG.TMC_AUTO_INC, doRes =>
                                    {
                                        callBack?.Invoke(doRes);
                                    });
                                }
                            });
                        }
                    });
                    
                });
            });
           
        }
        /// <summary>
        /// 追踪获取距离
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public virtual CommonExecuteResult GetSdWhileTracking(Action<ExecuteResult, double, double, double, long> callBack)
        {
            // Checks the lock first. A failed status query reports its code with zeros, and a
            // state other than locked-in reports No_Target_Found, so a measurement is requested
            // only while locked in.
            return GetLockStatus(res =>
            {
                if (res.SR != ExecuteResult.OK)
                {
                    callBack?.Invoke(res.SR, 0, 0, 0, 0);
                    return;
                }
                if (res.MOT_LOCK_STATUS != MOT_LOCK_STATUS.MOT_LOCKED_IN)
                {
                    callBack?.Invoke(ExecuteResult.No_Target_Found, 0, 0, 0, 0);
                    return;
                }
                // The lock handler removed itself before calling back, so this handler survives;
                // it then stays installed and calls back on every matching line.
                Action<string> cmdReceiveCallBack = (cmdStr) =>
                {
                    // Time from the last send to the last received line; spans of 20000 ms or more
                    // are treated as timeouts and kept out of the average.
                    var deltTime = this.LastGetCmdlineTime - this.LastestSendTime;
                    //如果接受生成较长表示发生了超时
                    if (deltTime.TotalMilliseconds < 20000)
                    {
                        // Passes the current count to GetAvg and then increments it, so the third
                        // accepted sample is averaged in with count 3.
                        AvgResponseInv = MathTool.GetAvg(AvgResponseInv, deltTime.TotalMilliseconds, responseTimes++);
                    }
                    unsafe
                    {
                        // Reads up to five numbers after the prefix into a stack buffer: a result
                        // code, Hz and V in radians, then two further values passed on as they
                        // are, the last truncated to long.
                        double* values = stackalloc double[5];
                        int count = MathTool.GetValues(cmdStr, "%R1P,0,0:", values, 5);
                        // With at least three numbers the angles are converted to degrees, e.g.
                        // 1.5708 rad becomes about 90; with one or two numbers only the code is
                        // passed on, with zeros.
                        if (count >= 3)
                        {
                            callBack?.Invoke((ExecuteResult)(int)*(values), MathTool.RadToDeg(*(values + 1)), MathTool.RadToDeg(*(values + 2)), *(values + 3), (long)(*(values + 4)));
                        }
                        else if (count > 0)
                        {
                            callBack?.Invoke((ExecuteResult)(int)*(values), 0, 0, 0, 0);
                        }
                    }
                };
                SetCmdStringReceiveCallBack(cmdReceiveCallBack);
                // Requests a simple measurement with 15000; this write uses WriteLine's
                // single-argument form and is not returned.
                WriteLine(CmdProductor.CMD_GetSimpleMea(15000, TMC_INCLINE_PRG.TMC_AUTO_INC));
            });
        }
        /// <summary>
        /// 锁定进追踪模式（激活）
        /// </summary>
        /// <returns></returns>
        protected CommonExecuteResult AUS_SetUserLockState(Action<ExecuteResult> callBack)
        {
            // The first step of Track; its result code alone decides whether Track goes on.
            Set_Default_OrginalDataReceive(callBack);
            return WriteLine(CmdProductor.CMDAtuoTrackingOn, true);
        }
        /// <summary>
        /// AUT_LockIn追踪
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        protected CommonExecuteResult AUT_LockIn(Action<ExecuteResult> callBack)
        {
            // Track reaches this only after FineAdjust has answered OK.
            Set_Default_OrginalDataReceive(callBack);
            return WriteLine(CmdProductor.CMD_AUT_LockIn, true);
        }
        /// <summary>
        /// 结束追踪
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult TrackStop()
        {
            // A do-nothing default handler is installed so the tracking-off reply is consumed and
            // the handler removed, with nothing reported.
            Set_Default_OrginalDataReceive(it => { });
            var cmd = CmdProductor.CMDAtuoTrackingOff;
            return WriteLine(cmd, true);
        }
        /// <summary>
        /// Reports Success without sending anything; KeepTurning and ReflectorPreScan below do the
        /// same.
        /// </summary>
        public CommonExecuteResult SetMeasureSdMode(MeasureSdMode mode) => CommonExecuteResult.Success;
        #endregion
        #region 接口方法
        public CommonExecuteResult KeepTurning(KeepTurnParam KeepTurnParam) => CommonExecuteResult.Success;        
        #endregion
        #region 搜索范围
        public CommonExecuteResult ReflectorPreScan(double startHar, double startVar, double finishHar, double finishVar, Action<AngleData> callBack)
        {
            return CommonExecuteResult.Success;
        }
        #endregion
        #region 获取温度和压力
        public CancelableOperation<TSExecuteResult<TempPressure>> SetTemperatureAndPressure(double temp, double pres, long timeOutMs)
        {
            // Read-modify-write of the atmospheric correction. The current values are read, then
            // pressure and dry temperature are replaced by the arguments. Lambda and wet
            // temperature are written back as read. Each step and the whole operation are limited
            // by timeOutMS, and both steps share the token.
            var op = new CancelableOperation<TSExecuteResult<TempPressure>>(async token =>
            {
                TaskCompletionSource<TSExecuteResult<TempPressure>> tcs = null;
                Completation completation = default(Completation);
                // Registers a completion source on the token; every exit path below completes it
                // through CommonSafeComplete and then returns its awaited task.
                using (token.RegistComplete<TempPressure>(out tcs, out completation))
                {
                    TSExecuteResult<TemperatureAndPressureResult> getTempPressRes;
                    using (var getOpt = this.Execute<TemperatureAndPressureResult>(GetTemperatureAndPressure, timeOutMs).WithToken(token.Token).SetName("GetTemperatureAndPressure"))
                    {
                        getTempPressRes = await getOpt.Start();
                    }
                    // A failed or outer-cancelled read completes the operation with that read's
                    // own result.
                    if (!getTempPressRes.IsSuccess || getTempPressRes.IsOutterCancel)
                    {
                        tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(getTempPressRes), completation);
                        return await tcs.Task;
                    }
                    var tempPressRes = getTempPressRes.Content;
                    if (tempPressRes.ExecuteResult == ExecuteResult.OK)
                    {
                        // If cancellation was requested after a good read, nothing is written and
                        // the registered task is returned without being completed here.
                        if (token.Token.IsCancellationRequested)
                        {
                            return await tcs.Task;
                        }
                    }
                    else
                    {
                        // An error code from the instrument in the read is turned into an
                        // exception result.
                        tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(ExecuteResultToString.ToException(tempPressRes.ExecuteResult)), completation);
                        return await tcs.Task;
                    }
                    // GetTemperatureAndPressure always builds a LeicaTemperatureAndPressureResult,
                    // so the cast finds that type. The arguments overwrite the read values on the
                    // same object, which is also the success content.
                    var re = tempPressRes as LeicaTemperatureAndPressureResult;
                    re.Pressure = pres;
                    re.Temperature = temp;
                    using (var setOpt = this.Execute<ExecuteResult>(callBack => setTemperatureAndPressure(re, callBack), timeOutMs).WithToken(token.Token).SetName("setTemperatureAndPressure"))
                    {
                        var setTempPressRes = await setOpt.Start();
                        if (!setTempPressRes.IsSuccess)
                        {
                            tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(setTempPressRes), completation);
                            return await tcs.Task;
                        }
                        // Success needs both the operation and the instrument's code to be OK, and
                        // the TempPressure returned is the modified read result.
                        if (setTempPressRes.Content == ExecuteResult.OK)
                        {
                            tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(re), completation);
                            return await tcs.Task;
                        }
                        else
                        {
                            tcs.CommonSafeComplete(new TSExecuteResult<TempPressure>(ExecuteResultToString.ToException(setTempPressRes.Content)), completation);
                            return await tcs.Task;
                        }
                    }
                }
            }, timeOutMs);
            return op;
        }
        private CommonExecuteResult setTemperatureAndPressure(LeicaTemperatureAndPressureResult args, Action<ExecuteResult> callBack)
        {
            Set_Default_OrginalDataReceive(callBack);
            // Writes lambda, pressure, dry and wet temperature in the argument order SetAtmCorr
            // uses.
            return WriteLine(CmdProductor.CMD_SetAtmCorr(args.Lambda, args.Pressure, args.Temperature, args.WetTemperature), true);
        }
        /// <summary>
        /// 获取大气改正数
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult GetTemperatureAndPressure(Action<TemperatureAndPressureResult> callBack)
        {
            Action<string> cmdReceiveCallBack = cmdStr =>
            {
                double lambda = 0;
                // Defaults before parsing are 1000 pressure, 20 dry and 30 wet temperature, and 0
                // lambda. The callback fires only when IsAtmCorr accepts a line, and the handler
                // stays installed.
                double pressure = 1000;
                double dryTemp = 20;
                double wetTemp = 30;
                int ER = 0;
                if (CmdProductor.IsAtmCorr(cmdStr, ref ER, ref lambda, ref pressure, ref dryTemp, ref wetTemp))
                {
                    callBack?.Invoke(new LeicaTemperatureAndPressureResult { ExecuteResult = (ExecuteResult)ER, Pressure = pressure, Lambda = lambda, Temperature = dryTemp, WetTemperature = wetTemp });
                }
            };
            SetCmdStringReceiveCallBack(cmdReceiveCallBack);
            var cmd = CmdProductor.CMDGetATRCorr;
            return WriteLine(cmd, true);
        }
        /// <summary>
        /// 获取电池使用量
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public CommonExecuteResult GetPowerPercentage(Action<double, ExecuteResult> callBack)
        {
            Action<string> cmdReceiveCallBack = cmdStr =>
            {
                double dVoltage = 0;
                double dPowerMAh = 0;
                double dPercPower = 0;
                int ER = 0;
                // Only lines that Is_CheckPower accepts reach the callback, with the status int
                // cast to ExecuteResult; the handler is not removed afterwards.
                if (CmdProductor.Is_CheckPower(cmdStr, ref dVoltage, ref dPowerMAh, ref dPercPower, ref ER))
                {
                    // dVoltage is passed in Is_CheckPower's capacity slot, so it holds the percentage.
                    callBack?.Invoke(dVoltage, (ExecuteResult)ER);
                }
            };
            SetCmdStringReceiveCallBack(cmdReceiveCallBack);
            var cmd = CmdProductor.CMDCheckPower;
            return WriteLine(cmd, true);
        }
        #endregion
        #region 接口
        #region 测距设置


        /// <summary>
        /// 高精度测距获取距离
        /// </summary>
        /// <param name="callBack">SDdata</param>
        /// <returns></returns>
        public virtual CommonExecuteResult GetFastSD(Action<SDdata> callBack) => GetHightPrecSD(false, callBack);

        /// <summary>
        /// Forwards haveRef and callBack; isFirstRead has no effect on the call.
        /// </summary>
        public CommonExecuteResult GetHightPrecSD(bool haveRef, bool isFirstRead, Action<SDdata> callBack) => GetHightPrecSD(haveRef, callBack);

        /// <summary>
        /// Reports Success without changing anything.
        /// </summary>
        public CommonExecuteResult SetSdReadingTime(int times) => CommonExecuteResult.Success;

        /// <summary>
        /// Sends nothing; it always returns a result wrapping an exception with the localized
        /// not-supported message.
        /// </summary>
        public virtual CommonExecuteResult GetPrismCoordiante(string name, ReflectorDefine reflectorDefine, int escapeTime, Action<string, Coordinate, ReflectorDefine, ExecuteResult> callBack)
            => new CommonExecuteResult(new Exception(FormatHelper.GetWord("Leica_does_not_support_GetPrismCoordiante")));
        #endregion

        #endregion
    }
}

/*
 * Builds the text requests sent to a total station and parses the text replies that come back.
 * Most requests begin with %R1Q: either a fixed string or a format string filled in by a CMD_
 * method. Those methods convert angles from degrees to radians and write numbers with fixed
 * decimals. Each reply pattern begins with %R1P,0,0: followed by a return code. A protected
 * lower-case method runs Regex.Match and writes the parsed fields into ref parameters only on
 * success, and a public wrapper returns that match's Success. Request strings and patterns are
 * virtual properties, so a subclass can replace them without changing any build or parse method.
 */
using System;
using System.Text.RegularExpressions;
using QuariLor;
using System.ComponentModel;
namespace TsControlor.CMD
{
    /// <summary>
    /// The class has only get-only properties with initializers and no fields, so an instance
    /// carries no state between calls. One instance can build and parse any number of messages in
    /// any order.
    /// </summary>
    public class CMD_Leica
    {
        /// <summary>
        /// This request is a const rather than a virtual property, so unlike the others a subclass
        /// cannot replace it, and it can be read without an instance.
        /// </summary>
        public const string CMDPowerOn = "%R1Q,111:1";
        /// <summary>
        /// This request is a bare character with no %R1Q header, unlike every other request string
        /// here.
        /// </summary>
        public virtual string CMDStopMeasureAndMotor { get; } = "c";
        public virtual string CMDPowerOff { get; } = "%R1Q,112:0";
        /// <summary>
        /// Query requests end with a colon and carry no parameters. The reply to each is read by
        /// one of the Is methods further down.
        /// </summary>
        public virtual string CMDGetStation { get; } = "%R1Q,2009:";
        public virtual string CMDGetAtmCorr { get; } = "%R1Q,2029:";
        public virtual string CMDQuickDist { get; } = "%R1Q,2117:";
        public virtual string CMDGetUserAtrState { get; } = "%R1Q,18006:";
        public virtual string CMDGetFineAdjustMode { get; } = "%R1Q,9030:";
        public virtual string CMDGetUserSpiral { get; } = "%R1Q,9040:";
        public virtual string CMDGetReadTimeout { get; } = "%R1Q,9012:";
        public virtual string CMDReadTol { get; } = "%R1Q,9008:";
        public virtual string CMDGetPrismType { get; } = "%R1Q,17009:";
        public virtual string CMDGetPrismType_ { get; } = "%R1Q,17031:";
        public virtual string CMDGetTargetType { get; } = "%R1Q,17022:";
        public virtual string CMDGetIntTemp { get; } = "%R1Q,5011:";
        public virtual string CMDGetEglIntensity { get; } = "%R1Q,1058:";
        public virtual string CMDReadLockStatus { get; } = "%R1Q,6021:";
        public virtual string CMDGetAngSwitch { get; } = "%R1Q,2014:";
        public virtual string CMDGetEdmMode { get; } = "%R1Q,2021:";
        public virtual string CMDGetHeight { get; } = "%R1Q,2011:";
        public virtual string CMDGetInclineSwitch { get; } = "%R1Q,2007:";
        public virtual string CMDGetPrismCorr { get; } = "%R1Q,2023:";
        public virtual string CMDGetAtmPpm { get; } = "%R1Q,2151:";
        public virtual string CMDGetSlopeDistCorr { get; } = "%R1Q,2126:";
        public virtual string CMDGetFace { get; } = "%R1Q,2026:";
        public virtual string CMDGetInstrumentName { get; } = "%R1Q,5004:";
        public virtual string CMDGetIntrumentID { get; } = "%R1Q,5003:";
        /// <summary>
        /// The trailing 0 is part of the fixed string, so this request always carries that
        /// parameter.
        /// </summary>
        public virtual string CMDSearchTarget { get; } = "%R1Q,17020:0";
        public virtual string CMDGetATRCorr { get; } = "%R1Q,2029:";
        /// <summary>
        /// The tracking on and off requests differ only in their last digit: 1 here and 0 in
        /// CMDAtuoTrackingOff.
        /// </summary>
        public virtual string CMDAtuoTrackingOn { get; } = "%R1Q,18007:1";
        public virtual string CMD_AUT_LockIn { get; } = "%R1Q,9013:";
        public virtual string CMDAtuoTrackingOff { get; } = "%R1Q,18007:0";

        virtual protected string SetStationNEZFormat { get; } = "%R1Q,2010:{0},{1},{2},{3}";
        /// <summary>
        /// N comes before E in the parameters, but E is written first, then N, Z and the station
        /// height, each to four decimals. isStation reads E before N in the same way. For example,
        /// N=100, E=200, Z=10 and height 1.5 give %R1Q,2010:200.0000,100.0000,10.0000,1.5000.
        /// </summary>
        public string CMD_SetStationNEZ(double N, double E, double Z, double StationHight)
        {
            return string.Format(SetStationNEZFormat, E.ToString("F4"), N.ToString("F4"), Z.ToString("F4"), StationHight.ToString("F4"));
        }

        virtual protected string SetPrismTypeFormat { get; } = "%R1Q,17008:{0}";
        public string CMD_SetPrismType(BAP_PRISMTYPE RefressType)
        {
            // The enum's integer value is what gets sent, so the enum members must carry the
            // numbers the instrument expects.
            return string.Format(SetPrismTypeFormat, (int)RefressType);
        }

        virtual protected string SetTargetTypeFormat { get; } = "%R1Q,17021:{0}";
        public string CMD_SetTargetType(BAP_TARGET_TYPE eTargetType)
        {
            return string.Format(SetTargetTypeFormat, (int)eTargetType);
        }

        virtual protected string SetUserPrismDefFormat { get; } = "%R1Q,17032:\"{0}\",{1},{2},\"{3}\"";
        /// <summary>
        /// This offset is added before dividing by 1000 when a constant is sent, and subtracted
        /// after multiplying by 1000 when one is read back. Both PrismConstToLeicaPrismConst and
        /// LeicaPrismToPrismConst use it, so changing it shifts sending and reading alike.
        /// </summary>
        public const double LeicaPrismConst = 34.4;
        [Description("徕卡的仪器常数，在设置之前要加上34.4，改为徕卡的常数")]
        virtual public string CMD_SetUserPrismDef(string PrismName, double prismConst, BAP_REFLTYPE eReflType, string Creator)
        {
            // Name and creator are placed inside double quotes. The constant passes through
            // PrismConstToLeicaPrismConst, so 0 is sent as 0.0344 and -34.4 as 0.
            return string.Format(SetUserPrismDefFormat, PrismName, PrismConstToLeicaPrismConst(prismConst), (int)eReflType, Creator);
        }

        virtual protected string SetPrismType2Format { get; } = "%R1Q,17030:{0},\"{1}\"";
        virtual public string CMD_SetPrismType2(BAP_PRISMTYPE RefressType, string PrismName)
        {
            // The prism type goes out as its integer value and the name inside double quotes.
            return string.Format(SetPrismType2Format, (int)RefressType, PrismName);
        }

        virtual protected string SetOrientationFormat { get; } = "%R1Q,2113:{0}";
        public string CMD_SetOrientation(double Angle)
        {
            // The angle is taken in degrees and sent in radians to five decimals, so 90 becomes
            // 1.57080 and 180 becomes 3.14159.
            return string.Format(SetOrientationFormat, QuariLor.MathTool.DegToRad(Angle).ToString("f5"));
        }

        virtual protected string SetHeightFormat { get; } = "%R1Q,2012:{0}";
        public string CMD_SetHeight(double Height)
        {
            // The height is written to three decimals, so 1.5 becomes 1.500 and 1.23456 becomes
            // 1.235.
            return string.Format(SetHeightFormat, Height.ToString("f3"));
        }

        public virtual string CMDCheckPower { get; } = "%R1Q,5039:";
        virtual protected string SetAtmPpmFormat { get; } = "%R1Q,2148:{0}";
        public string CMD_SetAtmPpm(double dPpmA)
        {
            // One decimal only, so 12.34 is sent as 12.3 and 12.36 as 12.4.
            return string.Format(SetAtmPpmFormat, dPpmA.ToString("F1"));
        }

        virtual protected string CMDSearchFormat { get; } = "%R1Q,9029:{0},{1},0";
        public string CMD_Search(double Hz_Area, double V_Area)
        {
            // Both search ranges go from degrees to radians with five decimals, and the last
            // parameter is fixed at 0 in the format string.
            return string.Format(CMDSearchFormat, QuariLor.MathTool.DegToRad(Hz_Area).ToString("F5"), QuariLor.MathTool.DegToRad(V_Area).ToString("F5"));
        }

        virtual protected string CMDFineAdjustFormat { get; } = "%R1Q,9037:{0},{1},0";
        public string CMD_FineAdjust(double Hz_Area, double V_Area)
        {
            // This uses the same degree-to-radian conversion as CMD_Search, with the last
            // parameter likewise fixed at 0.
            return string.Format(CMDFineAdjustFormat, QuariLor.MathTool.DegToRad(Hz_Area).ToString("F5"), QuariLor.MathTool.DegToRad(V_Area).ToString("F5"));
        }

        virtual protected string CMDSetTolFormat { get; } = "%R1Q,9007:{0},{1}";
        public string CMD_SetTol(int ToleranceHz, int ToleranceV)
        {
            // The tolerances are taken in whole arc-seconds and converted to radians by
            // multiplying by pi and dividing by 3600 and 180. One second gives about 0.00000485.
            // No fixed format is given, so the default double text is written. isReadTol performs
            // the reverse conversion.
            return string.Format(CMDSetTolFormat, ToleranceHz * Math.PI / 3600 / 180, ToleranceV * Math.PI / 3600 / 180);
        }

        virtual protected string CMDMakePositioningFormat { get; } = "%R1Q,9027:{0},{1},{2},{3},0";
        public string CMD_MakePositioning(double Hz, double V, AUT_POSMODE POSMode, AUT_ATRMODE ATRMode, bool bDummy)
        {
            // Hz and V are converted from degrees to radians with five decimals, the two modes are
            // sent as integers, and the final parameter is always 0.
            return string.Format(CMDMakePositioningFormat, QuariLor.MathTool.DegToRad(Hz).ToString("F5"), QuariLor.MathTool.DegToRad(V).ToString("F5"), (int)POSMode, (int)ATRMode);
        }

        virtual protected string CMDSetUserSpiralFormat { get; } = "%R1Q,9041:{0},{1}";
        public string CMD_SetUserSpiral(double dRangeHz, double dRangeV)
        {
            // Both ranges are sent in radians; IsUserSpiral converts a reply back to degrees.
            return string.Format(CMDSetUserSpiralFormat, QuariLor.MathTool.DegToRad(dRangeHz).ToString("F5"), QuariLor.MathTool.DegToRad(dRangeV).ToString("F5"));
        }

        virtual protected string CMDSetUserAtrStateFormat { get; } = "%R1Q,18005:{0}";
        public string CMD_SetUserAtrState(ON_OFF_TYPE On)
        {
            // The ON_OFF_TYPE member is sent as its integer value.
            return string.Format(CMDSetUserAtrStateFormat, (int)On);
        }

        virtual protected string CMDMeasDistanceAngleFormat { get; } = "%R1Q,17017:{0}";
        public string CMD_MeasDistanceAngle(BAP_MEASURE_PRG p)
        {
            return string.Format(CMDMeasDistanceAngleFormat, (int)p);
        }

        virtual protected string CMDSetMeasPrgFormat { get; } = "%R1Q,17019:{0}";
        public string CMD_SetMeasPrg(BAP_USER_MEASPRG p)
        {
            return string.Format(CMDSetMeasPrgFormat, (int)p);
        }

        virtual protected string CMDSetInclineSwitchFormat { get; } = "%R1Q,2006:{0}";
        public string CMD_SetInclineSwitch(ON_OFF_TYPE SwCorr)
        {
            return string.Format(CMDSetInclineSwitchFormat, (int)SwCorr);
        }

        virtual protected string CMDSetEdmModeFormat { get; } = "%R1Q,2020:{0}";
        public string CMD_SetEdmMode(EDM_MODE p)
        {
            return string.Format(CMDSetEdmModeFormat, (int)p);
        }

        virtual protected string CMDGetSimpleMeaFormat { get; } = "%R1Q,2108:{0},{1}";
        public string CMD_GetSimpleMea(int waitTime, TMC_INCLINE_PRG p)
        {
            // waitTime is written as the plain integer given. The incline program is written as
            // its enum number.
            return string.Format(CMDGetSimpleMeaFormat, waitTime, (int)p);
        }

        virtual protected string CMDGetFullMeasFormat { get; } = "%R1Q,2167:{0},{1}";
        public string CMD_GetFullMeas(int waitTime, TMC_INCLINE_PRG p)
        {
            // This takes the same parameters as CMD_GetSimpleMea but uses a different request
            // number. Its reply is read by Is_GetFullMeas.
            return string.Format(CMDGetFullMeasFormat, waitTime, (int)p);
        }

        virtual protected string CMDGetAngle5Format { get; } = "%R1Q,2107:{0}";
        public string CMD_GetAngle5(TMC_INCLINE_PRG Mode)
        {
            return string.Format(CMDGetAngle5Format, (int)Mode);
        }

        virtual protected string CMDGetAngle1Format { get; } = "%R1Q,2003:{0}";
        public string CMD_GetAngle1(TMC_INCLINE_PRG Mode)
        {
            return string.Format(CMDGetAngle1Format, (int)Mode);
        }

        virtual protected string CMDSetVelocityFormat { get; } = "%R1Q,6004:{0},{1}";
        public string CMD_SetVelocity(double HZ_Speed, double V_Speed)
        {
            // Speeds go from degrees to radians with only two decimals, so 10 becomes 0.17, and
            // anything below about 0.29 degrees goes out as 0.00.
            return string.Format(CMDSetVelocityFormat, QuariLor.MathTool.DegToRad(HZ_Speed).ToString("F2"), QuariLor.MathTool.DegToRad(V_Speed).ToString("F2"));
        }

        virtual protected string CMDChangeFaceFormat { get; } = "%R1Q,9028:{0},{1},0";
        public string CMD_ChangeFace(AUT_POSMODE PosMode, AUT_ATRMODE ATRMode)
        {
            // Both modes are written as integers, and the third parameter is fixed at 0.
            return string.Format(CMDChangeFaceFormat, (int)PosMode, (int)ATRMode);
        }

        virtual protected string CMDSetFineAdjustModeFormat { get; } = "%R1Q,9031:{0}";
        public string CMD_SetFineAdjustMode(AUT_ADJMODE AdjMode)
        {
            return string.Format(CMDSetFineAdjustModeFormat, (int)AdjMode);
        }

        virtual protected string CMDPowerSearchSetEnableRangeFormat { get; } = "%R1Q,9048:{0}";
        public string CMD_PowerSearchSetEnableRange(bool enabled)
        {
            // Convert.ToInt32 turns true into 1 and false into 0.
            return string.Format(CMDPowerSearchSetEnableRangeFormat, Convert.ToInt32(enabled));
        }

        virtual protected string CMDPowerSearchSetRangeFormat { get; } = "%R1Q,9047:{0},{1}";
        public string CMD_PowerSearchSetRange(double lMinDist, double lMaxDist)
        {
            // Both distances are written to one decimal, so 2.25 may go out as 2.2 or 2.3
            // depending on how the double is stored.
            return string.Format(CMDPowerSearchSetRangeFormat, lMinDist.ToString("F1"), lMaxDist.ToString("F1"));
        }


        virtual protected string CMDSetTimeoutFormat { get; } = "%R1Q,9011:{0},{1}";
        public string CMD_SetTimeout(double TimeoutHz, double TimeoutV)
        {
            // The timeouts are written with default double text rather than fixed decimals.
            // isReadTimeout only matches whole numbers in the reply.
            return string.Format(CMDSetTimeoutFormat, TimeoutHz, TimeoutV);
        }
        virtual protected string CMDGetUserPrismDefFormat { get; } = "%R1Q,17033:\"{0}\"";
        public string CMD_GetUserPrismDef(string PrismName)
        {
            // The name is placed inside double quotes, as it is for CMD_SetUserPrismDef.
            return string.Format(CMDGetUserPrismDefFormat, PrismName);
        }

        virtual protected string CMDSetEglIntensityFormat { get; } = "%R1Q,1059:{0}";
        public string CMD_SetEglIntensity(EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE)
        {
            return string.Format(CMDSetEglIntensityFormat, (int)EDM_EGLINTENSITY_TYPE);
        }

        virtual protected string CMDStartControllerFormat { get; } = "%R1Q,6001:{0}";
        public string CMD_StartController(MOT_MODE ControlMode)
        {
            return string.Format(CMDStartControllerFormat, (int)ControlMode);
        }

        virtual protected string CMDStopControllerFormat { get; } = "%R1Q,6002:{0}";
        public string CMD_StopController(MOT_STOPMODE StopMode)
        {
            return string.Format(CMDStopControllerFormat, (int)StopMode);
        }

        virtual protected string CMDDoMeasureFormat { get; } = "%R1Q,2008:{0},{1}";
        public string CMD_DoMeasure(TMC_MEASURE_PRG Command, TMC_INCLINE_PRG Mode)
        {
            return string.Format(CMDDoMeasureFormat, (int)Command, (int)Mode);
        }
        public static double PrismConstToLeicaPrismConst(double value)
        {
            // Adds the offset, then divides by 1000: 0 becomes 0.0344, and -34.4 becomes 0.
            // LeicaPrismToPrismConst reverses this up to floating-point rounding.
            return (value + LeicaPrismConst) / 1000.0;
        }
        public static double LeicaPrismToPrismConst(double value)
        {
            // Multiplies by 1000, then subtracts the offset: 0.0344 becomes 0 and 0 becomes -34.4.
            return (value * 1000.0) - LeicaPrismConst;
        }
        virtual protected string CMDSetPrismCorrFormat { get; } = "%R1Q,2024:{0}";
        public string CMD_SetPrismCorr(double PrismConst)
        {
            // The converted constant is written with default double text, so 0 goes out as 0.0344
            // and 10 as 0.0444.
            return string.Format(CMDSetPrismCorrFormat, PrismConstToLeicaPrismConst(PrismConst));
        }

        virtual protected string CMDSetAngSwitchFormat { get; } = "%R1Q,2016:{0},{1},{2},{3}";
        public string CMD_SetAngSwitch(ON_OFF_TYPE eInclineCorr, ON_OFF_TYPE eStandAxisCorr, ON_OFF_TYPE eCollimationCorr, ON_OFF_TYPE eTiltAxisCorr)
        {
            // The four switches go out in a fixed order: incline, standing axis, collimation and
            // tilt axis. isAngSwitch reads them back in the same order.
            return string.Format(CMDSetAngSwitchFormat, (int)eInclineCorr, (int)eStandAxisCorr, (int)eCollimationCorr, (int)eTiltAxisCorr);
        }
        virtual protected string CMDSetLaserpointerFormat { get; } = "%R1Q,1004:{0}";
        public string CMD_SetLaserpointer(ON_OFF_TYPE ON_OFF_TYPE)
        {
            return string.Format(CMDSetLaserpointerFormat, (int)ON_OFF_TYPE);
        }

        /// <summary>
        /// This matches a return code followed by four signed decimals, with E before N as in
        /// CMD_SetStationNEZ. The pattern is not anchored at either end, so text before the header
        /// or after the height does not stop a match.
        /// </summary>
        protected virtual string MatchCmdIsStationFormat { get; } = @"%R1P,0,0:(?<RC>\d+),(?<STE>\-?\d+(\.\d+)?),(?<STN>\-?\d+(\.\d+)?),(?<STZ>\-?\d+(\.\d+)?),(?<STH>\-?\d+(\.\d+)?)";
        protected Match isStation(string receive, ref int SR, ref double stationN, ref double stationE, ref double stationZ, ref double stationHight)
        {
            // On failure nothing is assigned, so the caller's ref variables keep their old values,
            // and the returned Match has Success false.
            Match mc = Regex.Match(receive, MatchCmdIsStationFormat);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                stationE = Convert.ToDouble(mc.Groups["STE"].Value);
                stationN = Convert.ToDouble(mc.Groups["STN"].Value);
                stationZ = Convert.ToDouble(mc.Groups["STZ"].Value);
                stationHight = Convert.ToDouble(mc.Groups["STH"].Value);
            }

            return mc;
        }

        /// <summary>
        /// IsStation only reports whether the pattern matched. The caller should still read SR to
        /// learn the instrument's return code.
        /// </summary>
        virtual public bool IsStation(string receive, ref int SR, ref double stationN, ref double stationE, ref double stationZ, ref double stationHight)
        { return isStation(receive, ref SR, ref stationN, ref stationE, ref stationZ, ref stationHight).Success; }

        virtual protected string CMDSetAtmCorrFormat { get; } = "%R1Q,2028:{0:F3},{1:F3},{2:F3},{3:F3}";
        public string CMD_SetAtmCorr(double lambda, double pressure, double dryTemp, double wetTemp)
        {
            // The :F3 specifiers sit inside the format string, so every value gets three decimals;
            // for example, a pressure of 1013.25 becomes 1013.250.
            return string.Format(CMDSetAtmCorrFormat, lambda, pressure, dryTemp, wetTemp);
        }
        /// <summary>
        /// Fields come in the same order CMD_SetAtmCorr writes them: lambda, pressure, dry
        /// temperature, then wet temperature.
        /// </summary>
        virtual protected string MatchAtmCorrFormat { get; } = @"%R1P,0,0:(?<RC>\d+),(?<Lambda>\-?\d+(\.\d+)?),(?<Pressure>\-?\d+(\.\d+)?),(?<DryTemperature>\-?\d+(\.\d+)?),(?<WetTemperature>\-?\d+(\.\d+)?)";
        protected Match isAtmCorr(string Receive, ref int SR, ref double lambda, ref double pressure, ref double dryTemp, ref double wetTemp)
        {
            Match mc = Regex.Match(Receive, MatchAtmCorrFormat);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                lambda = Convert.ToDouble(mc.Groups["Lambda"].Value);
                pressure = Convert.ToDouble(mc.Groups["Pressure"].Value);
                dryTemp = Convert.ToDouble(mc.Groups["DryTemperature"].Value);
                wetTemp = Convert.ToDouble(mc.Groups["WetTemperature"].Value);
            }

            return mc;
        }

        virtual public bool IsAtmCorr(string Receive, ref int SR, ref double lambda, ref double pressure, ref double dryTemp, ref double wetTemp)
        { return isAtmCorr(Receive, ref SR, ref lambda, ref pressure, ref dryTemp, ref wetTemp).Success; }

        public bool IsPowerOn(string Receive)
        {
            // Only the first digit after the colon is captured. The method returns true only when
            // that digit is 0, so %R1P,0,0:0 gives true, %R1P,0,0:1 gives false, and a
            // non-matching reply also gives false.
            Match mc = Regex.Match(Receive, @"%R1P,0,0:(\d)");
            if (mc.Success)
            {
                if (mc.Groups[1].Value == "0")
                { return true; }
                else
                { return false; }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The pattern stops after the return code and has no end anchor. It therefore matches
        /// every reply handled in this class, including those carrying data, so a match does not
        /// prove the reply came from a parameterless command.
        /// </summary>
        protected virtual string MatchIsExecuteResult { get; } = @"%R1P,0,0:(?<RC>\d+)";
        protected Match isExecuteResult(string Receive, ref ExecuteResult SR)
        {
            Match mc = Regex.Match(Receive, MatchIsExecuteResult);
            if (mc.Success)
            {
                // Casting an int to an enum accepts values that are not named members, so SR may
                // hold an unnamed code. Digits too long for an int make Convert.ToInt32 throw an
                // OverflowException.
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
            }

            return mc;
        }

        /// <summary>
        /// This uses the same pattern as the ExecuteResult overload but hands back the raw integer
        /// code.
        /// </summary>
        protected Match isExecuteResult(string Receive, ref int SR)
        {
            Match mc = Regex.Match(Receive, MatchIsExecuteResult);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
            }

            return mc;

        }
        public virtual bool IsExecuteResult(string Receive, ref ExecuteResult SR)
        { return isExecuteResult(Receive, ref SR).Success; }
        public virtual bool IsExecuteResult(string Receive, ref int SR)
        {
            return isExecuteResult(Receive, ref SR).Success;
        }

        /// <summary>
        /// This behaves exactly like IsExecuteResult with an ExecuteResult argument.
        /// </summary>
        public virtual bool IsNoneParamExecuteResult(string Receive, ref ExecuteResult SR)
        { return isExecuteResult(Receive, ref SR).Success; }
        protected virtual string MatchGetSimpleMea { get; } = @"%R1P,0,0:(?<RC>\d+),(?<har>\-?\d+(\.\d+)?),(?<var>\-?\d+(\.\d+)?),(?<sd>\-?\d+(\.\d+)?)";
        /// <summary>
        /// Both angles are converted from radians to degrees, while the distance is stored
        /// unchanged.
        /// </summary>
        protected Match isGetSimpleMea(string Receive, ref double Har, ref double Var, ref double SD, ref ExecuteResult SR)
        {
            Match mc = Regex.Match(Receive, MatchGetSimpleMea);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                Har = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["har"].Value));
                Var = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["var"].Value));
                SD = Convert.ToDouble(mc.Groups["sd"].Value);
            }
            return mc;
        }
        public virtual bool Is_GetSimpleMea(string Receive, ref double Har, ref double Var, ref double SD, ref ExecuteResult SR)
        { return isGetSimpleMea(Receive, ref Har, ref Var, ref SD, ref SR).Success; }

        /// <summary>
        /// All four fields must be unsigned whole numbers; a reply with a sign or decimal point in
        /// any of them fails to match.
        /// </summary>
        protected virtual string MatchIsCheckPower { get; } = @"%R1P,0,0:(?<RC>\d+),(?<capacity>\d+),(?<activepower>\d+),(?<powersuggest>\d+)";
        protected Match isCheckPower(string Receive, ref double unCapacity, ref double eActivePower, ref double ePowerSuggest, ref int SR)
        {
            Match mc = Regex.Match(Receive, MatchIsCheckPower);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                unCapacity = Convert.ToDouble(mc.Groups["capacity"].Value);
                eActivePower = Convert.ToDouble(mc.Groups["activepower"].Value);
                ePowerSuggest = Convert.ToDouble(mc.Groups["powersuggest"].Value);
            }
            return mc;
        }
        public virtual bool Is_CheckPower(string Receive, ref double unCapacity, ref double eActivePower, ref double ePowerSuggest, ref int SR)
        { return isCheckPower(Receive, ref unCapacity, ref eActivePower, ref ePowerSuggest, ref SR).Success; }

        protected virtual string MatchIsGetFullMeas { get; } = @"%R1P,0,0:(?<RC>\d+),(?<har>\-?\d+(\.\d+)?),(?<var>\-?\d+(\.\d+)?),(?<angleacc>\-?\d+(\.\d+)?),(?<crossincl>\-?\d+(\.\d+)?),(?<lenincl>\-?\d+(\.\d+)?),(?<incl>\-?\d+(\.\d+)?),(?<sd>\-?\d+(\.\d+)?)";
        /// <summary>
        /// The reply order is har, var, angleacc, crossincl, lenincl, incl, sd. Values are assigned
        /// by group name, so the ref parameter order differs from the reply order. The incl field
        /// must be present, but it is not stored. All angles, including AngleAcc, are converted
        /// from radians to degrees, while SD is stored as sent.
        /// </summary>
        protected Match isGetFullMeas(string Receive, ref double Har, ref double Var, ref double CrossIncl, ref double LenIncl, ref double AngleAcc, ref double SD, ref int SR)
        {
            Match mc = Regex.Match(Receive, MatchIsGetFullMeas);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                Har = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["har"].Value));
                Var = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["var"].Value));
                CrossIncl = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["crossincl"].Value));
                LenIncl = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["lenincl"].Value));
                AngleAcc = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["angleacc"].Value));
                SD = Convert.ToDouble(mc.Groups["sd"].Value);
            }
            return mc;
        }
        public virtual bool Is_GetFullMeas(string Receive, ref double Har, ref double Var, ref double CrossIncl, ref double LenIncl, ref double AngleAcc, ref double SD, ref int SR)
        {
            // If the full pattern fails, the return-code-only pattern is tried next. A short reply
            // such as %R1P,0,0:N then yields true with only SR set and every angle and distance
            // left as the caller passed it. Callers must check SR before trusting the
            // measurements.
            bool b = isGetFullMeas(Receive, ref Har, ref Var, ref CrossIncl, ref LenIncl, ref AngleAcc, ref SD, ref SR).Success;
            if (b == false)
            {
                if (isExecuteResult(Receive, ref SR).Success)
                { b = true; }
            }
            return b;
        }

        protected virtual string MatchIsQuickDist { get; } = @"%R1P,0,0:(?<RC>\d+),(?<Har>\-?\d+(\.\d+)?),(?<Var>\-?\d+(\.\d+)?),(?<Sd>\-?\d+(\.\d+)?)";
        /// <summary>
        /// SD is returned as the raw matched text with no numeric conversion. The angles are
        /// parsed, converted from radians to degrees, and then turned into strings by
        /// FormatHelper.DegreeAngToStringAng with 1 and AngleStrFormat.SEC.
        /// </summary>
        protected Match isQuickDist(string Receive, ref string Har, ref string Var, ref string SD, ref ExecuteResult SR)
        {
            Match mc = Regex.Match(Receive, MatchIsQuickDist);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                double tempHar = Convert.ToDouble(mc.Groups["Har"].Value);
                double tempVar = Convert.ToDouble(mc.Groups["Var"].Value);
                SD = mc.Groups["Sd"].Value;
                Har = QuariLor.FormatHelper.DegreeAngToStringAng(QuariLor.MathTool.RadToDeg(tempHar), 1, AngleStrFormat.SEC);
                Var = QuariLor.FormatHelper.DegreeAngToStringAng(QuariLor.MathTool.RadToDeg(tempVar), 1, AngleStrFormat.SEC);
            }
            return mc;
        }
        public virtual bool Is_QuickDist(string Receive, ref string Har, ref string Var, ref string SD, ref ExecuteResult SR)
        { return isQuickDist(Receive, ref Har, ref Var, ref SD, ref SR).Success; }

        protected virtual string MatchIsGetAngle5 { get; } = @"%R1P,0,0:(?<RC>\d+),(?<Har>\-?\d+(\.\d+)?),(?<Var>\-?\d+(\.\d+)?)";
        /// <summary>
        /// The pattern is the same three-field shape as MatchIsUserSpiral and MatchIsGetAngle5's
        /// neighbours. Any reply with a code and two signed numbers matches it.
        /// </summary>
        protected Match isGetAngle5(string Receive, ref double Har, ref double Var, ref ExecuteResult SR)
        {
            Match mc = Regex.Match(Receive, MatchIsGetAngle5);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                Har = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["Har"].Value));
                Var = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["Var"].Value));
            }
            return mc;
        }
        public virtual bool Is_GetAngle5(string Receive, ref double Har, ref double Var, ref ExecuteResult SR)
        { return isGetAngle5(Receive, ref Har, ref Var, ref SR).Success; }

        protected virtual string MatchIsGetAngle1 { get; } = @"%R1P,0,0:(?<RC>\d+),(?<har>\-?\d+(\.\d+)?),(?<var>\-?\d+(\.\d+)?),(?<angleacc>\-?\d+(\.\d+)?),(?<Time>\-?\d+),(?<CrossIncline>\-?\d+(\.\d+)?),(?<LengthIncline>\-?\d+(\.\d+)?),(?<InclineAcc>\-?\d+(\.\d+)?),(?<TimeHeader>\-?\d+),(?<Panwei>\d)";
        /// <summary>
        /// The pattern requires ten fields, with Time and TimeHeader as signed integers and the
        /// last field a single digit. Only the two angles and the two inclinations are stored, each
        /// converted to degrees. The other fields only have to match in form.
        /// </summary>
        protected Match isGetAngle1(string Receive, ref double Har, ref double Var, ref double CrossIncline, ref double LengthIncline, ref int SR)
        {
            Match mc = Regex.Match(Receive, MatchIsGetAngle1);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                Har = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["har"].Value));
                Var = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["var"].Value));
                CrossIncline = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["CrossIncline"].Value));
                LengthIncline = QuariLor.MathTool.RadToDeg(Convert.ToDouble(mc.Groups["LengthIncline"].Value));
            }
            return mc;
        }
        public virtual bool Is_GetAngle1(string Receive, ref double Har, ref double Var, ref double CrossIncline, ref double LengthIncline, ref int SR)
        { return isGetAngle1(Receive, ref Har, ref Var, ref CrossIncline, ref LengthIncline, ref SR).Success; }

        protected virtual string MatchIsUserAtrState { get; } = @"%R1P,0,0:(?<RC>\d+),(?<ONF>\d+)";
        /// <summary>
        /// The pattern has the same code-plus-integer form as MatchIsInclineSwitch,
        /// MatchIsFineAdjustMode and others. A match alone therefore cannot tell which query the
        /// reply answers, and the caller must know which request was sent. Unlike most parsers
        /// here, this one returns the bool directly.
        /// </summary>
        public virtual bool IsUserAtrState(string Receive, ref ExecuteResult SR, ref ON_OFF_TYPE ON_OFF_TYPE)
        {
            Match mc = Regex.Match(Receive, MatchIsUserAtrState);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                ON_OFF_TYPE = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["ONF"].Value);
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual string MatchIsFineAdjustMode { get; } = @"%R1P,0,0:(?<RC>\d+),(?<MODE>\d+)";
        protected Match isFineAdjustMode(string Receive, ref int SR, ref AUT_ADJMODE AUT_ADJMODE)
        {
            Match mc = Regex.Match(Receive, MatchIsFineAdjustMode);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                // The mode number is cast to AUT_ADJMODE without a range check.
                AUT_ADJMODE = (AUT_ADJMODE)Convert.ToInt32(mc.Groups["MODE"].Value);
            }
            return mc;
        }
        public virtual bool IsFineAdjustMode(string Receive, ref int SR, ref AUT_ADJMODE AUT_ADJMODE)
        { return isFineAdjustMode(Receive, ref SR, ref AUT_ADJMODE).Success; }

        protected virtual string MatchIsUserSpiral { get; } = @"%R1P,0,0:(?<RC>\d+),(?<Har>\-?\d+(\.\d+)?),(?<Var>\-?\d+(\.\d+)?)";
        protected Match isUserSpiral(string Receive, ref ExecuteResult SR, ref double dRangeHz, ref double dRangeV)
        {
            Match mc = Regex.Match(Receive, MatchIsUserSpiral);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                double tempHar = Convert.ToDouble(mc.Groups["Har"].Value);
                double tempVar = Convert.ToDouble(mc.Groups["Var"].Value);
                dRangeHz = QuariLor.MathTool.RadToDeg(tempHar);
                // This converts radians back to degrees, mirroring CMD_SetUserSpiral, so 0.01745
                // gives about 1 degree.
                dRangeV = QuariLor.MathTool.RadToDeg(tempVar);
            }
            return mc;
        }
        public virtual bool IsUserSpiral(string Receive, ref ExecuteResult SR, ref double dRangeHz, ref double dRangeV)
        { return isUserSpiral(Receive, ref SR, ref dRangeHz, ref dRangeV).Success; }

        protected virtual string MatchIsReadTimeout { get; } = @"%R1P,0,0:(?<RC>\d+),(?<TimeoutHz>\d+),(?<TimeoutV>\d+)";
        protected Match isReadTimeout(string Receive, ref ExecuteResult SR, ref double TimeoutHz, ref double TimeoutV)
        {
            // Both timeouts must be unsigned whole numbers for the pattern to match.
            Match mc = Regex.Match(Receive, MatchIsReadTimeout);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                TimeoutHz = Convert.ToDouble(mc.Groups["TimeoutHz"].Value);
                TimeoutV = Convert.ToDouble(mc.Groups["TimeoutV"].Value);
            }
            return mc;
        }
        public virtual bool IsReadTimeout(string Receive, ref ExecuteResult SR, ref double TimeoutHz, ref double TimeoutV)
        { return isReadTimeout(Receive, ref SR, ref TimeoutHz, ref TimeoutV).Success; }

        protected virtual string MatchIsReadTol { get; } = @"%R1P,0,0:(?<RC>\d+),(?<horTurnningAcc>\-?\d+(\.\d+)?),(?<verTurnningAcc>\-?\d+(\.\d+)?)";
        protected Match isReadTol(string Receive, ref ExecuteResult SR, ref int Hz_Tolerance, ref int V_Tolerance)
        {
            Match mc = Regex.Match(Receive, MatchIsReadTol);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                double tempHz_Tolerance = Convert.ToDouble(mc.Groups["horTurnningAcc"].Value);
                double tempV_Tolerance = Convert.ToDouble(mc.Groups["verTurnningAcc"].Value);
                // Radians are converted to degrees, multiplied by 3600 to get arc-seconds, and
                // then truncated toward zero by the int cast. For example, 0.0000097 gives 2.0008
                // and then 2.
                Hz_Tolerance = (int)(QuariLor.MathTool.RadToDeg(tempHz_Tolerance) * 3600);
                V_Tolerance = (int)(QuariLor.MathTool.RadToDeg(tempV_Tolerance) * 3600);
            }
            return mc;
        }
        public virtual bool IsReadTol(string Receive, ref ExecuteResult SR, ref int Hz_Tolerance, ref int V_Tolerance)
        { return isReadTol(Receive, ref SR, ref Hz_Tolerance, ref V_Tolerance).Success; }

        protected virtual string MatchIsGetPrismType { get; } = @"%R1P,0,0:(?<RC>\d+),(?<PrismType>\d+)";
        protected Match isGetPrismType(string Receive, ref ExecuteResult SR, ref BAP_PRISMTYPE BAP_PRISMTYPE)
        {
            Match mc = Regex.Match(Receive, MatchIsGetPrismType);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // The group holds only digits, so going through double and then int yields the
                // same whole number as a direct integer parse.
                BAP_PRISMTYPE = (BAP_PRISMTYPE)(int)Convert.ToDouble(mc.Groups["PrismType"].Value);
            }
            return mc;
        }
        public virtual bool IsGetPrismType(string Receive, ref ExecuteResult SR, ref BAP_PRISMTYPE BAP_PRISMTYPE)
        { return isGetPrismType(Receive, ref SR, ref BAP_PRISMTYPE).Success; }

        protected virtual string MatchIsGetTargetType { get; } = @"%R1P,0,0:(?<RC>\d+),(?<TargetType>\d+)";
        protected Match isGetTargetType(string Receive, ref ExecuteResult SR, ref BAP_TARGET_TYPE BAP_TARGET_TYPE)
        {
            Match mc = Regex.Match(Receive, MatchIsGetTargetType);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                BAP_TARGET_TYPE = (BAP_TARGET_TYPE)Convert.ToInt32(mc.Groups["TargetType"].Value);
            }
            return mc;
        }
        public virtual bool IsGetTargetType(string Receive, ref ExecuteResult SR, ref BAP_TARGET_TYPE BAP_TARGET_TYPE)
        { return isGetTargetType(Receive, ref SR, ref BAP_TARGET_TYPE).Success; }

        protected virtual string MatchIsGetUserPrismDef { get; } = @"%R1P,0,0:(?<RC>\d+),(?<PC>\d+),(?<PT>\d+),(\w+)";
        protected Match isGetUserPrismDef(string Receive, ref ExecuteResult SR, ref double Prism_correction, ref BAP_REFLTYPE ReflType, ref string creator)
        {
            Match mc = Regex.Match(Receive, MatchIsGetUserPrismDef);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // PC holds only unsigned digits and is multiplied by 1000, so a reply of 1 yields
                // 1000.
                Prism_correction = Convert.ToDouble(mc.Groups["PC"].Value) * 1000;
                ReflType = (BAP_REFLTYPE)Convert.ToInt32(mc.Groups["PT"].Value);
                creator = mc.Groups[4].Value;
            }
            return mc;
        }
        public virtual bool IsGetUserPrismDef(string Receive, ref ExecuteResult SR, ref double Prism_correction, ref BAP_REFLTYPE ReflType, ref string creator)
        { return isGetUserPrismDef(Receive, ref SR, ref Prism_correction, ref ReflType, ref creator).Success; }

        /// <summary>
        /// The temperature must be an unsigned whole number; a reading with a sign or decimals does
        /// not match.
        /// </summary>
        protected virtual string MatchIsGetIntTemp { get; } = @"%R1P,0,0:(?<RC>\d+),(?<IntTemp>\d+)";
        protected Match isGetIntTemp(string Receive, ref ExecuteResult SR, ref double IntTemp)
        {
            Match mc = Regex.Match(Receive, MatchIsGetIntTemp);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                IntTemp = Convert.ToDouble(mc.Groups["IntTemp"].Value);
            }
            return mc;
        }
        public virtual bool IsGetIntTemp(string Receive, ref ExecuteResult SR, ref double IntTemp)
        { return isGetIntTemp(Receive, ref SR, ref IntTemp).Success; }

        protected virtual string MatchIsGetEglIntensity { get; } = @"%R1P,0,0:(?<RC>\d+),(?<EG>\d+)";
        protected Match isGetEglIntensity(string Receive, ref ExecuteResult SR, ref EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE)
        {
            Match mc = Regex.Match(Receive, MatchIsGetEglIntensity);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // The reply value is cast to the enum without a range check, as in the other
                // single-value parsers.
                EDM_EGLINTENSITY_TYPE = (EDM_EGLINTENSITY_TYPE)Convert.ToInt32(mc.Groups["EG"].Value);
            }
            return mc;
        }
        public virtual bool IsGetEglIntensity(string Receive, ref ExecuteResult SR, ref EDM_EGLINTENSITY_TYPE EDM_EGLINTENSITY_TYPE)
        { return isGetEglIntensity(Receive, ref SR, ref EDM_EGLINTENSITY_TYPE).Success; }

        protected virtual string MatchIsReadLockStatus { get; } = @"%R1P,0,0:(?<RC>\d+),(?<LS>\d+)";
        protected Match isReadLockStatus(string Receive, ref ExecuteResult SR, ref MOT_LOCK_STATUS MOT_LOCK_STATUS)
        {
            Match mc = Regex.Match(Receive, MatchIsReadLockStatus);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // Like IsUserAtrState, this pattern matches any reply holding a code followed by
                // an integer.
                MOT_LOCK_STATUS = (MOT_LOCK_STATUS)Convert.ToInt32(mc.Groups["LS"].Value);
            }
            return mc;
        }
        public virtual bool IsReadLockStatus(string Receive, ref ExecuteResult SR, ref MOT_LOCK_STATUS MOT_LOCK_STATUS)
        { return isReadLockStatus(Receive, ref SR, ref MOT_LOCK_STATUS).Success; }

        protected virtual string MatchIsAngSwitch { get; } = @"%R1P,0,0:(?<RC>\d+),(?<InclineCorr>\d+),(?<StandAxisCorr>\d+),(?<CollimationCorr>\d+),(?<TiltAxisCorr>\d+)";
        protected Match isAngSwitch(string Receive, ref ExecuteResult SR, ref ON_OFF_TYPE InclineCorr, ref ON_OFF_TYPE StandAxisCorr, ref ON_OFF_TYPE CollimationCorr, ref ON_OFF_TYPE TiltAxisCorr)
        {
            // The four switch values come back in the order CMD_SetAngSwitch sends them, and each
            // is cast to ON_OFF_TYPE.
            Match mc = Regex.Match(Receive, MatchIsAngSwitch);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                InclineCorr = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["InclineCorr"].Value);
                StandAxisCorr = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["StandAxisCorr"].Value);
                CollimationCorr = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["CollimationCorr"].Value);
                TiltAxisCorr = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["TiltAxisCorr"].Value);
            }
            return mc;
        }
        public virtual bool IsAngSwitch(string Receive, ref ExecuteResult SR, ref ON_OFF_TYPE InclineCorr, ref ON_OFF_TYPE StandAxisCorr, ref ON_OFF_TYPE CollimationCorr, ref ON_OFF_TYPE TiltAxisCorr)
        { return isAngSwitch(Receive, ref SR, ref InclineCorr, ref StandAxisCorr, ref CollimationCorr, ref TiltAxisCorr).Success; }

        protected virtual string MatchIsEdmMode { get; } = @"%R1P,0,0:(?<RC>\d+),(?<EDM>\d+)";
        protected Match isEdmMode(string Receive, ref ExecuteResult SR, ref EDM_MODE EDM_MODE)
        {
            Match mc = Regex.Match(Receive, MatchIsEdmMode);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // Like the other code-plus-integer parsers, this matches any reply with a code
                // followed by an integer. It is up to the caller to know that an EDM mode query
                // was sent.
                EDM_MODE = (EDM_MODE)Convert.ToInt32(mc.Groups["EDM"].Value);
            }
            return mc;
        }
        public virtual bool IsEdmMode(string Receive, ref ExecuteResult SR, ref EDM_MODE EDM_MODE)
        { return isEdmMode(Receive, ref SR, ref EDM_MODE).Success; }

        /// <summary>
        /// Accepts only a non-negative height, whole or with decimals as sent by CMD_SetHeight.
        /// </summary>
        protected virtual string MatchIsTargetHeight { get; } = @"%R1P,0,0:(?<RC>\d+),(?<TargetHeight>\d+(\.\d+)?)";
        protected Match isTargetHeight(string Receive, ref ExecuteResult SR, ref double TargetHeight)
        {
            Match mc = Regex.Match(Receive, MatchIsTargetHeight);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                TargetHeight = Convert.ToDouble(mc.Groups["TargetHeight"].Value);
            }
            return mc;
        }
        public virtual bool IsTargetHeight(string Receive, ref ExecuteResult SR, ref double TargetHeight)
        { return isTargetHeight(Receive, ref SR, ref TargetHeight).Success; }

        protected virtual string MatchIsInclineSwitch { get; } = @"%R1P,0,0:(?<RC>\d+),(?<ONF>\d+)";
        protected Match isInclineSwitch(string Receive, ref int SR, ref ON_OFF_TYPE ON_OFF_TYPE)
        {
            Match mc = Regex.Match(Receive, MatchIsInclineSwitch);
            if (mc.Success)
            {
                // Here the return code stays a raw int, unlike the ExecuteResult used by most
                // parsers.
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                ON_OFF_TYPE = (ON_OFF_TYPE)Convert.ToInt32(mc.Groups["ONF"].Value);
            }
            return mc;
        }
        public virtual bool IsInclineSwitch(string Receive, ref int SR, ref ON_OFF_TYPE ON_OFF_TYPE)
        { return isInclineSwitch(Receive, ref SR, ref ON_OFF_TYPE).Success; }

        protected virtual string MatchIsPrismCorr { get; } = @"%R1P,0,0:(?<RC>\d+),(?<PrismCorr>\-?\d+(\.\d+)?)";
        protected Match isPrismCorr(string Receive, ref int SR, ref double PrismCorr)
        {
            Match mc = Regex.Match(Receive, MatchIsPrismCorr);
            if (mc.Success)
            {
                SR = Convert.ToInt32(mc.Groups["RC"].Value);
                // This converts back through LeicaPrismToPrismConst, so a reply of 0.0344 gives 0
                // and a reply of 0 gives -34.4.
                PrismCorr = LeicaPrismToPrismConst(Convert.ToDouble(mc.Groups["PrismCorr"].Value));
            }
            return mc;
        }
        public virtual bool IsPrismCorr(string Receive, ref int SR, ref double PrismCorr)
        { return isPrismCorr(Receive, ref SR, ref PrismCorr).Success; }

        protected virtual string MatchIsAtmPpm { get; } = @"%R1P,0,0:(?<RC>\d+),(?<AtmPpm>\-?\d+(\.\d+)?)";
        protected Match isAtmPpm(string Receive, ref ExecuteResult SR, ref double AtmPpm)
        {
            Match mc = Regex.Match(Receive, MatchIsAtmPpm);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                // The ppm value is stored as received, with no scaling, and may be negative or
                // fractional.
                AtmPpm = Convert.ToDouble(mc.Groups["AtmPpm"].Value);
            }
            return mc;
        }
        public virtual bool IsAtmPpm(string Receive, ref ExecuteResult SR, ref double AtmPpm)
        { return isAtmPpm(Receive, ref SR, ref AtmPpm).Success; }

        protected virtual string MatchIsSlopeDistCorr { get; } = @"%R1P,0,0:(?<RC>\d+),(?<PpmCorr>\-?\d+(\.\d+)?),(?<PrismCorr>\-?\d+(\.\d+)?)";
        protected Match isSlopeDistCorr(string Receive, ref ExecuteResult SR, ref double PpmCorr, ref double PrismCorr)
        {
            Match mc = Regex.Match(Receive, MatchIsSlopeDistCorr);
            if (mc.Success)
            {
                SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                PpmCorr = Convert.ToDouble(mc.Groups["PpmCorr"].Value);
                // The prism correction comes back in the same form as isPrismCorr's, so it goes
                // through LeicaPrismToPrismConst the same way.
                PrismCorr = LeicaPrismToPrismConst(Convert.ToDouble(mc.Groups["PrismCorr"].Value));
            }
            return mc;
        }
        public virtual bool IsSlopeDistCorr(string Receive, ref ExecuteResult SR, ref double PpmCorr, ref double PrismCorr)
        { return isSlopeDistCorr(Receive, ref SR, ref PpmCorr, ref PrismCorr).Success; }

        protected virtual string MatchIsGetFace { get; } = @"%R1P,0,0:(?<RC>\d+),(?<FACE>\d+)";
        protected Match isGetFace(string Receive, ref FaceData FaceData)
        {
            Match mc = Regex.Match(Receive, MatchIsGetFace);
            if (mc.Success)
            {
                // Both fields are written on the caller's FaceData through the ref parameter, and
                // only when the pattern matches.
                FaceData.SR = (ExecuteResult)Convert.ToInt32(mc.Groups["RC"].Value);
                FaceData.Face = (TMC_FACE)Convert.ToInt32(mc.Groups["FACE"].Value);
            }
            return mc;
        }
        public virtual bool Is_GetFace(string Receive, ref FaceData FaceData)
        { return isGetFace(Receive, ref FaceData).Success; }

        /// <summary>
        /// Exactly six digits are captured. A reply with fewer does not match, and since the
        /// pattern has no end anchor, a longer run gives only its first six.
        /// </summary>
        protected virtual string MatchIsGetIntrumentID { get; } = @"%R1P,0,0:(?<RC>\d+),(?<ID>\d{6})";
        protected Match isGetIntrumentID(string Receive, ref string ID, ref int er)
        {
            Match mc = Regex.Match(Receive, MatchIsGetIntrumentID);
            if (mc.Success)
            {
                er = Convert.ToInt32(mc.Groups["RC"].Value);
                ID = mc.Groups["ID"].Value;
            }
            return mc;
        }
        public virtual bool Is_GetIntrumentID(string Receive, ref string ID, ref int er)
        {
            return isGetIntrumentID(Receive, ref ID, ref er).Success;
        }

        protected virtual string MatchIsGetInstrumentName { get; } = @"%R1P,0,0:(?<RC>\d+),";
        protected Match isGetInstrumentName(string Receive, ref string Name, ref int er)
        {
            // Only the return code is captured by the pattern; the name is then cut from the raw
            // reply.
            Match mc = Regex.Match(Receive, @"%R1P,0,0:(\d+),");
            if (mc.Success)
            {
                er = Convert.ToInt32(mc.Groups[1].Value);
                // The name is everything after the last comma in the whole reply, quotes included.
                // For example, %R1P,0,0:0,"TM30 0.5" yields "TM30 0.5" with its quote marks. A
                // name that itself contains a comma keeps only the part after its last comma.
                Name = Receive.Substring(Receive.LastIndexOf(',') + 1);
            }
            return mc;
        }


        public virtual bool Is_GetInstrumentName(string Receive, ref string Name, ref int er)
        {
            return isGetInstrumentName(Receive, ref Name, ref er).Success;
        }

        /// <summary>
        /// Debug.Assert is active only in builds that define DEBUG. The test covers a quoted name
        /// with a space, a quoted name with a plus sign, and an unquoted name. It checks only that
        /// each reply matches, not the extracted name.
        /// </summary>
        public static void TestGetInstrumentName()
        {
            var name = string.Empty;
            var er = 0;
            var host = new CMD_Leica();
            System.Diagnostics.Debug.Assert(host.Is_GetInstrumentName("%R1P,0,0:0,\"TM30 0.5\"", ref name, ref er));
            System.Diagnostics.Debug.Assert(host.Is_GetInstrumentName("%R1P,0,0:0,\"TCRP1201 + R1000\"", ref name, ref er));
            System.Diagnostics.Debug.Assert(host.Is_GetInstrumentName("%R1P,0,0:0,ST43CB0D2166882", ref name, ref er));
        }
    }
}

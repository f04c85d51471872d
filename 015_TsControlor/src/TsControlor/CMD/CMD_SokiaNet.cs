/*
 * Builds the command strings sent to a total station and parses its text replies into values and
 * ExecuteResult codes. Setter methods put numbers into fixed comma-separated field layouts, and
 * the bare constants serve as query commands. The Is* methods run a regular expression over a
 * received line. On a match they fill ref parameters or a passed-in object; otherwise they return
 * false or fall back to IsError. IsError is the shared fallback: it first looks for a NAK
 * character, then maps an instrument error code through GetExecuteResult. The class holds no
 * fields, so any parser can be applied to any received line in any order.
 */
using QuariLor;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace TsControlor.CMD
{
    public class CMD_SokiaNet
    {
        /// <summary>
        /// Query commands are bare strings, and several names share one value. "De" serves
        /// instrument height, target height, environment and temperature/pressure queries; "Ee"
        /// serves both the angle and the bubble query; "*PA" serves both the motor constants and
        /// the refresh command. The reply parser then picks out the wanted fields.
        /// </summary>
        public const string CMD_StopMeasureAndMotor = "*Q";
        public const string CMD_StopTurning = "*R";
        public const string CMD_StopDataOutput = "*ST0";
        public const string CMD_GetInstrumentContant = "B";
        public const string CMD_refreshMoter = "*PA";//马达控制 搜索模式 自动锁定
        public const string CMD_GetBacksignNEZ = "Dd";
        public const string CMD_GetStationNEZ = "Da";
        public const string CMD_GetBubbleDate = "Ee";
        public const string CMD_GetMotorConst = "*PA";
        public const string CMD_GetReflectorConstant = "C";
        public const string CMD_GetSD = "*ST2";
        public const string CMD_GetAngle = "Ee";
        public const string CMD_PowerOff = "*POFF";
        public const string CMD_PowerOn = "*PON";
        public const string CMD_GetInstrumentHight = "De";// DeCommand
        public const string CMD_GetTargetHeight = "De";
        public const string CMD_InvironmentSetting = "De";// DeCommand
        public const string CMD_LaserLightON = "*GLON";
        public const string CMD_LaserLightOFF = "*GLOFF";
        public const string CMD_DaoJing = "*DHF";
        public const string CMD_BatteryInfoOutput = "Ej";

        public const string CMD_SetDistanceMeasureOneTimeHightPricision = "Xa";
        public const string CMD_SetDistanceMeasureMulTimeHightPricision = "Xb";
        public const string CMD_SetDistanceMeasureOneTimeLowPricision = "Xc";
        public const string CMD_SetDistanceMeasureMulTimeLowPricision = "Xd";
        public const string CMD_SetDistanceMeasureModeToTrack = "Xe";

        public const string CMD_GetIntrumentID = "A";
        /// <summary>
        /// Returns the fixed string "Xi" whatever is passed in p.
        /// </summary>
        public string CMD_Set_Azimuth_Angle(params string[] p)
        {
            return "Xi";
        }
        public const string CMD_GetTemperatureAndPressure = "De";
        public const string CMD_AtuoTrackingOn = "*TBON";
        public const string CMD_AtuoTrackingOff = "*TBSP";
        /// <summary>
        /// Same string that FineAdjust returns for TurningMode.AutoPointing.
        /// </summary>
        public const string CMD_Search = "*SJ000000";


        /// <summary>
        /// Produces a "/B" setter line with ten formatted fields, then a fixed 0 and four empty
        /// fields. Enum settings go out as their integer values and the prism constant with one
        /// decimal, so -30 becomes -30.0.
        /// </summary>
        public string CMD_SetInstrumentConst(MeasureDistanceUnit MeasureDistanceUnit, TempAndAirUnit tempAndAirUnit, CRcorrect CRcorrect, double PrismConst, AngleMesUnit AngleMesUnit, AngleResol AngleResol, VangleDis VangleDis, VcircelIndex VcircelIndex, TiltAngCmp TiltAngCmp, HcircleIndex HcircleIndex, CoorFormat CoorFormat)
        {
            return string.Format("/B {0},{1},{2},{3:f1},{4},{5},{6},{7},{8},{9},0,,,,",
             (int)MeasureDistanceUnit, (int)tempAndAirUnit,
             (int)CRcorrect, PrismConst, (int)AngleMesUnit, (int)AngleResol, (int)VangleDis,
             (int)VcircelIndex, (int)TiltAngCmp, (int)HcircleIndex, (int)CoorFormat);
        }
        /// <summary>
        /// Uses the same "/B" layout as CMD_SetInstrumentConst but fills only the fourth field; for
        /// example 17.5 yields "/B ,,,17.5,,,,,,,0,,,,".
        /// </summary>
        public string CMD_SetPrismCons(double PrismConst)
        {
            return string.Format("/B ,,,{0:f1},,,,,,,0,,,,", PrismConst);
        }
        public string CMD_SetRefector(ReflectorType refectorType)
        {
            // Maps the reflector type to the first "/C" field: prism 0, tape 1, reflectorless 2.
            // Any other enum value falls back to the prism code.
            switch (refectorType)
            {
                case ReflectorType.PRISM:
                    return "/C 0,,,,";
                case ReflectorType.TAPE:
                    return "/C 1,,,,";
                case ReflectorType.REFLECTORLESS:
                    return "/C 2,,,,";
                default:
                    return "/C 0,,,,";
            }
        }
        /// <summary>
        /// 设置反射体常数
        /// </summary>
        /// <param name="refectorType">0 - Prism</param>
        /// <param name="PrismConst">反射体常数</param>
        /// <param name="prism_aperture">反射器孔径，为必备参数</param>
        /// <returns></returns>
        public virtual string CMD_SetRelectorConstant(ReflectorType refectorType, double PrismConst, double prism_aperture)
        {
            return string.Format("*/PG {0},{1},,", (int)refectorType, PrismConst.ToString("f1"));
        }
        public string CMD_SetMotorSearchRange(motor m)
        {
            return string.Format("*/PA {0},{1},{2:f4},{3:f4},,,,", (int)m.Search_Method, (int)m.AutoTrackingSetting, m.HSearchRan, m.VSearchRan);
        }
        public string CMD_SetUserAtrState(ON_OFF_TYPE On)
        {
            if (On == ON_OFF_TYPE.OFF)
            {
                return "*/PA 0,,,";
            }
            else
            {
                return "*/PA 1,,,";
            }
        }
        public string CMD_SetBackSignNEZ(double N, double E, double Z)
        {
            // Coordinates are fixed to three decimals, so 1234.5 is sent as 1234.500. The "Dd"
            // prefix is the one IsBacksignNEZ looks for in the reply; the station setter below
            // uses the same layout under "Da", read back by IsStationNEZ.
            return string.Format("/Dd {0:F3},{1:F3},{2:F3},,,,", N, E, Z);
        }
        public string CMD_SetStationNEZ(double N, double E, double Z)
        {
            return string.Format("/Da {0:F3},{1:F3},{2:F3},,,,", N, E, Z);
        }
        public string CMD_SetTelescopeAngle(string[] dufenmiao)
        {
            // Expects at least three strings (degrees, minutes, seconds) and joins them as
            // degrees, a point, then minutes and seconds with no padding, so {"90","05","30"}
            // gives "/Dc 90.0530,,,,". Fewer elements throw IndexOutOfRangeException.
            return string.Format("/Dc {0}.{1}{2},,,,", dufenmiao[0], dufenmiao[1], dufenmiao[2]);
        }
        /// <summary>
        /// 设置仪器高、目标高、温度和气压
        /// </summary>
        /// <param name="InstrumentHigh">仪器高</param>
        /// <param name="TargetHigh">目标高</param>
        /// <param name="Temp">温度(℃)</param>
        /// <param name="Preasure">气压(hPa)</param>
        /// <returns></returns>
        public string CMD_SetEnvironment(double InstrumentHigh, double TargetHigh, double Temp, double Preasure)
        {
            // Heights keep three decimals while temperature and pressure are rounded to whole
            // numbers, so (1.5, 1.8, 20.4, 1013.2) gives "/De 1.500,1.800,20,1013,,,,". This
            // integer form matches what IsEnvironmentParam expects back.
            return string.Format("/De {0:f3},{1:f3},{2:f0},{3:f0},,,,", InstrumentHigh, TargetHigh, Temp, Preasure);
        }
        public string CMD_SetInstrumentHight(double InstrumentHigh)
        {
            // Fills only the first "/De" field, so 1.65 gives "/De 1.650,,,,,,,".
            return string.Format("/De {0:f3},,,,,,,", InstrumentHigh);
        }
        public string CMD_SetTargetHeight(double TargetHeight)
        {
            // Fills only the second "/De" field, so 1.8 gives "/De ,1.800,,,,,,".
            return string.Format("/De ,{0:f3},,,,,,", TargetHeight);
        }
        /// <summary>
        /// 完成角度瞄准获取
        /// </summary>
        /// <param name="TurningMode">L建议使用精确瞄准</param>
        /// <returns></returns>
        public string FineAdjust(TurningMode TurningMode)
        {
            string turningSignal = "";
            // Each TurningMode becomes a three-digit code placed after "*SJ" and before a fixed
            // "000". ShortestTurning and any unlisted mode both give "101", producing "*SJ101000".
            switch (TurningMode)
            {
                case TurningMode.AutoPointing:
                    turningSignal = "000";
                    break;
                case TurningMode.ClockWiseTurning:
                    turningSignal = "001";
                    break;
                case TurningMode.CounterClockWiseTurning:
                    turningSignal = "100";
                    break;
                case TurningMode.ShortestTurning:
                    turningSignal = "101";
                    break;
                case TurningMode.ContinueTurning:
                    turningSignal = "010";
                    break;
                default:
                    turningSignal = "101";
                    break;
            }
            return string.Format("*SJ{0}000", turningSignal);
        }
        /// <summary>
        /// 角度度分秒，去掉小数点，平命令调用方保证格式
        /// </summary>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <returns></returns>
        public string CMD_TurnToPosition(string Har, string Var)
        {
            // Both angles must be text in degrees-point-minutes-seconds form. DHAPosition pads the
            // degrees to three digits and drops the separator, so ("12.3456", "90.0000") becomes
            // "*DHA0123456VA0900000,,,,".
            string HaR = DHAPosition(Har);
            string VaR = DHAPosition(Var);
            return string.Format("*DHA{0}VA{1},,,,", HaR, VaR);

        }

        /// <summary>
        /// 马达转动指定范围
        /// 相对方式转动仪器，采用带符号的度分秒形式
        /// *DHI<水平角>VI<竖直角>,,,,
        /// <水平角>格式为DDDMMMMMM,范围为-360.0000000~360.0000000,DDD为度，MMMM为分，MMMM为秒，
        /// 例如瞄准方向水平角转动 1度 2分3秒, 则输入+001000206
        /// <竖直角>格式为DDDMMMMMM,范围为-359.5959595~359.5959595,DDD为度，MMMM为分，MMMM为秒，
        /// 例如瞄准方向竖直角转动 1度 2分 3秒, 则输入+001000206
        /// </summary>
        /// <param name="dH"></param>
        /// <param name="dV"></param>
        /// <returns></returns>
        public string CMD_TurnRange(double dH, double dV)
        {
            // Both offsets are decimal degrees that DHIRange turns into signed
            // degree-minute-second text, so (1.5, -0.25) gives "*DHI+0013000VI-0001500,,,,".
            string HDH = DHIRange(dH);
            string HDV = DHIRange(dV);
            return string.Format("*DHI{0}VI{1},,,,", HDH, HDV);
        }
        //3.1.23	获取徕卡免棱镜模式下的望远镜倾斜角和斜距
        //	发送测量指令，徕卡全站仪进入电子测距免棱镜模式，驱动马达转动到给定的水平角和竖直角位置，完成测量，输出经免棱镜模 式修正后的角度测量值和斜距测量值。
        //       测<hhhmmss ><vvvmmss >(CR)(LF)<enc1><enc2><enc3>(CR)(LF)_* (CR)(LF)
        //       <SD>(CR)(LF) * (CR)(LF) _ 
        //<hhh><mm><ss>指定水平角度为 hhhmmss±.
        //     <vvv><mm><ss>指定竖直角度为vvvmmss± 
        //        返回两个“*”代表触发信号返回，触发发生时系统返回经过免棱镜模式修正的望远 镜倾斜角,<enc1>、<enc2>、<enc3>
         //       指定水平角度hhhmmss±、垂直角度vvvmmss±、斜距度为SD±的测量结果	
        public string CMD_TurnToPositionAndGetSD(string H, string V) {
            // H and V are inserted unchanged and the third field is always 12.123.
            return string.Format("*ST4 {0},{1},12.123,,,", H, V);
        }

        public string CMD_SetTempteratureAndPrasure(double tempDegree, double prasureHpa, double instHeight = 0, double targetHeight = 0)
        {
            // Unlike CMD_SetEnvironment, this takes temperature and pressure first, defaults both
            // heights to 0, and ends without trailing empty fields; (20, 1013) gives "/De
            // 0.000,0.000,20,1013".
            return string.Format("/De {0:F3},{1:F3},{2:F0},{3:F0}",
                instHeight, targetHeight, tempDegree, prasureHpa);
        }
        public string CMD_Turn(string HDir, string HSpeed, string VDir, string VSpeed)
        {
            // Direction and speed strings are concatenated directly after "H" and "V", so callers
            // must supply them already in the instrument's format.
            return string.Format("*JH{0}{1}V{2}{3},,,,", HDir, HSpeed, VDir, VSpeed);
        }
        /// <summary>
        /// 反射体预扫描
        ///*ST6 <start Hz-Range>,
        ///<start V-Range>, 
        ///<end Hz-Range>, 
        ///<end V-Range>（CR）（LF） 
        ///Tx:  *  （CR）（LF）  _ （CR）（LF） 
        ///<status>,<prism found>,<number of prism>, 
        ///<Hz>,<V>（CR）（LF） _
        ///<start BAP_Hz>: ±DDD.MMSSSS输入初始预扫描区域的水平方向角，范围（-359.999999 ~ 359.999999）
        ///<start BAP_V>: ±DDD.MMSSSS输入初始预扫描区域的垂直方向角，范围（-359.999999 ~ 359.999999）
        ///<end BAP_Hz>: ±DDD.MMSSSS 输入末尾预扫描区域的水平方向角，范围（-359.999999 ~ 359.999999）
        ///<end BAP_V>: ±DDD.MMSSSS输入末尾预扫描区域的垂直方向角，范围（-359.999999基座....359.999999）
        ///<status>: 0 未获取到反射体
        ///0 获取到反射体数据
        ///1 BAP已经激发
        ///2 发生错误
        ///255 命令未执行
        ///<prism found>: 1 成功获取到反射体
        ///0 在预扫描范围，没有找到反射体
        ///1 反射体成功获取
        ///255 没有执行
        ///<number of prism>: 唯一有效反射体的数量
        ///<Hz>: ±DDD.MMSSSS 水平角
        ///<V>. ±DDD.MMSSSS 垂直角
        ///*ST6 status（CR）（LF）	
        /// ///<start Hz-Range>,
        ///<start V-Range>, 
        ///<end Hz-Range>, 
        ///<end V-Range> 
        /// </summary>
        /// <param name="startHar"></param>
        /// <param name="startVar"></param>
        /// <param name="finishHar"></param>
        /// <param name="finishVar"></param>
        /// <returns></returns>
        public string CMD_ReflectorPreScan(double startHar, double startVar, double finishHar,
           double finishVar)
        {
            // Vertical start and end angles above 128 are clamped to 128 before formatting;
            // horizontal angles and smaller values pass through unchanged. Each field's text comes
            // from FormatHelper.DegreeAngToStringAng with the PointDel format.
            if (startVar > 128) startVar = 128;
            if (finishVar > 128) finishVar = 128;
            return string.Format("*ST6 {0},{1},{2},{3},,,,", FormatHelper.DegreeAngToStringAng(startHar, 0, AngleStrFormat.PointDel),
               FormatHelper.DegreeAngToStringAng(startVar, 0, AngleStrFormat.PointDel),
               FormatHelper.DegreeAngToStringAng(finishHar, 0, AngleStrFormat.PointDel),
               FormatHelper.DegreeAngToStringAng(finishVar, 0, AngleStrFormat.PointDel));
        }
        public bool IsTempPressure(string Receive, ref double temp, ref double pressure)
        {
            // Finds "De " followed by four signed numbers anywhere in the reply, but writes back
            // only the third and fourth. "De 1.100,1.234,20,1013" sets temp 20 and pressure 1013;
            // with no match both refs keep their values.
            Match match = Regex.Match(Receive, @"De\s(?<InstHeight>\-?\d+\.?\d*),(?<TargetHeight>\-?\d+\.?\d*),(?<Temp>\-?\d+\.?\d*),(?<Pre>\-?\d+\.?\d*)");
            if (match.Success)
            {
                temp = Convert.ToDouble(match.Groups["Temp"].Value);
                pressure = Convert.ToDouble(match.Groups["Pre"].Value);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取水平角和竖直角
        /// </summary>
        /// <param name="Receive"></param>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="SR"></param>
        /// <returns></returns>
        public bool IsAngle(string Receive, ref string Har, ref string Var, ref double x, ref double y, ref ExecuteResult SR)
        {
            // The angle query and the bubble query share the "Ee" reply, so both go through
            // IsBubbleDate.
            return IsBubbleDate(Receive, ref Har, ref Var, ref x, ref y, ref SR);
        }
        public bool IsReflectorPreScan(string Receive, ref string Har, ref string Var, ref ExecuteResult sr)
        {
            // *ST6 1,0, 0.000,179.5959,127.0000,360.0000,,
            Match match = Regex.Match(Receive, @"\*ST6\s(?<Status>\d),(?<Battery>\d+),(\d+),(\d+),,,");
            if (match.Success)
            {
                sr = ExecuteResult.NotPrismFoundOnPreScan;
                return true;
            }
            //*ST6 1,0, 0.000,179.5959,127.0000,360.0000,,
            match = Regex.Match(Receive, @"\*ST\d\s(?<Status>\d),(?<Battery>\d+),(?<PrismNum>\d+),(?<NumOfPrism>\d+),(?<Har>\d+\.\d+),(?<Var>\d+\.\d+),");

            if (match.Success)
            {
                Har = match.Groups["Har"].Value;
                Var = match.Groups["Var"].Value;
                sr = ExecuteResult.OK;
                return true;
            }
            return IsError(Receive, ref sr);
        }
        public bool IsSD(string Receive, ref string Har, ref string Var, ref double SD, ref ExecuteResult sr)
        {
            //*ST2 <status>, <Batterykapazität>, <Hz>, <V>, <SD>（CR）（LF）
            Match match = Regex.Match(Receive, @"\*ST\d\s(?<Status>\d),(?<Battery>\d+),(?<Har>\d+\.\d+),(?<Var>\d+\.\d+),(?<Sd>\d+\.\d+)");
            if (match.Success)
            {
                Har = match.Groups["Har"].Value;
                Var = match.Groups["Var"].Value;
                SD = Convert.ToDouble(match.Groups["Sd"].Value);
                sr = ExecuteResult.OK;
                return true;
            }
            else
            {//*ST2 0,0000,E200,E209,0000
                // When the fifth field holds an error code, the angles are still copied out, but
                // the result and return value come from IsError. For "*ST2 0,0000,E200,E209,0000"
                // neither pattern matches because the angle fields are codes, and IsError picks
                // E209.
                match = Regex.Match(Receive, @"\*ST\d\s(?<Status>\d),(?<Battery>\d+),(?<Har>\d+\.\d+),(?<Var>\d+\.\d+),(?<Error>E\d?)");
                if (match.Success)
                {
                    Har = match.Groups["Har"].Value;
                    Var = match.Groups["Var"].Value;
                }
                return IsError(Receive, ref sr);
            }
        }

        public static void TestIsSd()
        {
            string har = "";
            string var = "";
            double SD = 2;
            ExecuteResult sr = ExecuteResult.OK;
            CMD_SokiaNet cmd = new CMD_SokiaNet();
            cmd.IsSD("*ST2 0,0000,E200,E209,0000", ref har, ref var, ref SD, ref sr);
            cmd.IsSD("*ST2 0,0000,E209", ref har, ref var, ref SD, ref sr);
        }
        //*PA 0,0,0.1234,0.1234,,,,
        public static bool IsMotorDate(string Receive, motor m)
        {
            // Static; it fills the given motor object instead of ref parameters. Search ranges
            // must be unsigned, so "*PA 0,0,0.1234,0.1234,,,," sets both to 0.1234. With no match
            // m is left unchanged.
            Match match = Regex.Match(Receive, @"\*PA\s(?<searchMode>\d),(?<atr>\d),(?<hSearchRan>\d+(\.\d+)?),(?<vSearchRan>\d+(\.\d+)?)");
            if (match.Success)
            {
                m.Search_Method = (Search_Method)Convert.ToInt32(match.Groups["searchMode"].Value);
                m.AutoTrackingSetting = (AutoTrackingSetting)Convert.ToInt32(match.Groups["atr"].Value);
                m.HSearchRan = Convert.ToDouble(match.Groups["hSearchRan"].Value);
                m.VSearchRan = Convert.ToDouble(match.Groups["vSearchRan"].Value);
                return true;
            }
            return false;
        }
        public bool IsInstrumentContant(string Receive, BCommand InstrumentConst)
        {
            // * / B  1,0,0,23.1,0,0,1,0,1,0,0,,,,
            Match match = Regex.Match(Receive, @"B\s([0-1]),([0-4]),([0-2]),(\-?\d+\.?\d*),([0-2]),([0-1]),([0-2]),([0-1]),([0-2]),([0-1]),([0-1])");
            if (match.Success)
            {

                InstrumentConst.MeasureDistanceUnit = (MeasureDistanceUnit)Convert.ToInt32(match.Groups[1].Value);
                InstrumentConst.tempAndAirUnit = (TempAndAirUnit)Convert.ToInt32(match.Groups[2].Value);
                InstrumentConst.CRcorrect = (CRcorrect)Convert.ToInt32(match.Groups[3].Value);
                InstrumentConst.PrismConst = Convert.ToDouble(match.Groups[4].Value);
                InstrumentConst.AngleMesUnit = (AngleMesUnit)Convert.ToInt32(match.Groups[5].Value);
                InstrumentConst.AngleResol = (AngleResol)Convert.ToInt32(match.Groups[6].Value);
                InstrumentConst.VangleDis = (VangleDis)Convert.ToInt32(match.Groups[7].Value);
                InstrumentConst.VcircelIndex = (VcircelIndex)Convert.ToInt32(match.Groups[8].Value);
                InstrumentConst.TiltAngCmp = (TiltAngCmp)Convert.ToInt32(match.Groups[9].Value);
                InstrumentConst.HcircleIndex = (HcircleIndex)Convert.ToInt32(match.Groups[10].Value);
                InstrumentConst.CoorFormat = (CoorFormat)Convert.ToInt32(match.Groups[11].Value);
                return true;
            }
            return false;
        }
        public bool IsEnvironmentParam(string Receive, DeCommand instrumentConstatnt)
        {
            // De 1.100,1.234,20,1013,0,,,
            Match match = Regex.Match(Receive, @"De\s(\-?\d+\.\d+),(\d+\.\d+),(\-?\d+),(\d+),(\-?\d+)");
            if (match.Success)
            {
                instrumentConstatnt.InstrumentHigh = Convert.ToDouble(match.Groups[1].Value);
                instrumentConstatnt.TargetHigh = Convert.ToDouble(match.Groups[2].Value);
                instrumentConstatnt.Temp = Convert.ToInt32(match.Groups[3].Value);
                instrumentConstatnt.Preasure = Convert.ToInt32(match.Groups[4].Value);
                instrumentConstatnt.Ppm = Convert.ToDouble(match.Groups[5].Value);
                return true;
            }
            return false;
        }
        public bool IsStationNEZ(string Receive, ref double N, ref double E, ref double Z)
        {
            // All three coordinates need a decimal point; "Da 1.000,2.000,3.000" matches but "Da
            // 1,2,3" does not.
            Match match = Regex.Match(Receive, @"Da\s(\-?\d+\.\d+),(\-?\d+\.\d+),(\-?\d+\.\d+)");
            if (match.Success)
            {
                N = Convert.ToDouble(match.Groups[1].Value);
                E = Convert.ToDouble(match.Groups[2].Value);
                Z = Convert.ToDouble(match.Groups[3].Value);
                return true;
            }
            return false;
        }
        public bool IsBacksignNEZ(string Receive, ref double N, ref double E, ref double Z)
        {
            // Dd -1.000,-1.100,-1.122,,,,
            Match match = Regex.Match(Receive, @"Dd\s(\-?\d+\.\d+),(\-?\d+\.\d+),(\-?\d+\.\d+)");
            if (match.Success)
            {
                N = Convert.ToDouble(match.Groups[1].Value);
                E = Convert.ToDouble(match.Groups[2].Value);
                Z = Convert.ToDouble(match.Groups[3].Value);
                return true;
            }
            return false;
        }
        public bool IsBatteryInfo(string Receive, ref BatteryType batteryType, ref BatteryStatus batteryStatus, ref double remainPower, ref double voltage, ref ExecuteResult SR)
        {
            //Ej 1,2,80.1,25.1,,,,
            Match match = Regex.Match(Receive,
                @"Ej\s(?<batteryType>\d+),(?<batteryStatus>\d+),(?<remainPower>\d+(\.\d+)?),(?<voltage>\d+(\.\d+)?)");
            if (match.Success)
            {
                batteryType = (BatteryType)Convert.ToInt32(match.Groups["batteryType"].Value);
                batteryStatus = (BatteryStatus)Convert.ToInt32(match.Groups["batteryStatus"].Value);
                remainPower = Convert.ToDouble(match.Groups["remainPower"].Value);
                voltage = Convert.ToDouble(match.Groups["voltage"].Value);
                SR = ExecuteResult.OK;
                return true;
            }
            return IsError(Receive, ref SR);
        }

        public static void TestBubleDate()
        {
            // Var receives 124.59562, the fifth field, and Har receives 291.30481, the sixth.
            string Receive = "Ee 0000,0,0.00000,17,124.59562,291.30481,0.00131,-0.00129";
            string Har = string.Empty;
            string Var = string.Empty;
            double X = double.NaN;
            double Y = double.NaN;
            ExecuteResult SR = ExecuteResult.OK;

            IsBubbleDate(Receive, ref Har, ref Var, ref X, ref Y, ref SR);
        }

        /// <summary> 
        /// *Ee 0,0,-0.030,17,122.41914,308.30591,-0.00098,-0.00142
        /// </summary>
        /// <param name="Receive"></param>
        /// <param name="Har"></param>
        /// <param name="Var"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="SR"></param>
        /// <returns></returns>
        public static bool IsBubbleDate(string Receive, ref string Har, ref string Var, ref double X, ref double Y, ref ExecuteResult SR)
        {
            // The fifth field is captured as Var and the sixth as Har, and both stay text. The
            // last two fields become X and Y through FormatHelper.ParseAngleToDegree, and the
            // first field must be exactly four digits.
            Match match = Regex.Match(Receive, @"Ee\s(?<Status>\d\d\d\d),(\d),(?<TargetHeight>\-?\d+\.?\d*),(?<ppm>\-?\d+),(?<Var>\d+\.?\d*),(?<Har>\d+\.?\d*),(?<X>\-?\d+(\.\d+)?),(?<Y>\-?\d+(\.\d+)?)");
            if (match.Success)
            {
                Har = match.Groups["Har"].Value;
                Var = match.Groups["Var"].Value;
                X = FormatHelper.ParseAngleToDegree(match.Groups["X"].Value);
                Y = FormatHelper.ParseAngleToDegree(match.Groups["Y"].Value);
                SR = ExecuteResult.OK;
                return true;
            }
            return IsError(Receive, ref SR);
        }

        public static void TestEe()
        {
            string ReceiveData = "";
            string Str_Hd = "";
            string Str_V = "";
            double x = 0;
            double y = 0;
            ExecuteResult ER = ExecuteResult.OK;
            // An "Ee" reply carrying codes fails the numeric pattern, so IsError decides: it
            // matches ",E115,E114", chooses E114, and gives Dip_Angle_Gauge.
            IsBubbleDate("Ee 0000,0,0.0000,5,E115,E114,E115,E116",
                ref Str_Hd, ref Str_V, ref x, ref y,
                ref ER);
        }

        /// <summary>
        /// 成功时，仪器返回错误码“,E465,...”。
        /// 失败时，仪器返回错误码“,E575,E035...”。
        /// ---------25条--------
        /// E562倾斜传感器角度超出范围
        /// E564倾斜传感器校正数据出错
        /// E565非法温度
        /// E575目标没有找到
        /// E576EDM信号接收不足/EGL被激活
        /// E577来自大气的信号调制出错
        /// E578ATR/测量值不稳定
        /// E579测量超出范围
        /// E491目镜端偏摆角超出范围
        /// E492物镜端偏摆角超出范围
        /// E493偏摆角超出范围
        /// E494面板侧偏仰角超出范围
        /// E495目镜侧偏仰角超出范围
        /// E496偏仰角超出范围
        /// E497面板侧R偏仰角超出范围
        /// E498面板侧L偏仰角超出范围
        /// E518倾斜传感器配置非法
        /// E519倾斜传感器配置存储失败
        /// E620测试平台传感器配置类型错误
        /// E621水平面内的高度小于测站高度
        /// E591通讯通道非法
        /// E114超出了盘左排水平角的误差限
        /// E115超出了盘左及盘右垂直角度的误差限度E116超出了盘左及盘右水平角的误差限度
        /// E117不可能计算垂直角
        /// E230不可能计算倾斜轴误差
        /// E573俯仰角超出范围
        /// E209不可能计算垂直角
        /// （其余错误代码参考——光电测距指令，脉冲测距指令）
        /// </summary>
        /// <param name="receive"></param>
        /// <returns></returns>
        public static bool IsError(string receive, ref ExecuteResult execute)
        {
            // The NAK character is checked first, so a reply holding both a NAK and an error code
            // reports NAK. Receive must not be null, since IsNAK reads its length.
            if (IsNAK(receive))
            {
                execute = ExecuteResult.NAK;
                return true;
            }

            // Matches the first comma-prefixed three-digit code plus an optional second one
            // immediately after it.
            string pattern = ",(E\\d\\d\\d)(,(E\\d\\d\\d))?";
            Match match = Regex.Match(receive, pattern);
            if (match.Success)
            {
                // Groups are scanned from the last, so with two codes the second wins:
                // ",E575,E035" yields group 3 "E035", which maps to FailSet. With one code only
                // group 1 holds a code. Any match returns true, even if the code is unknown.
                for (int i = match.Groups.Count - 1; i >= 0; i--)
                {
                    if (match.Groups[i].Success && !string.IsNullOrEmpty(match.Groups[i].Value))
                    {
                        execute = GetExecuteResult(match.Groups[i].Value);
                        return true;
                    }
                }
                return true;
            }
            return false;
        }

        private static ExecuteResult GetExecuteResult(string errorCode)
        {
            // Several codes share one result: E575, E578 and E200 all give No_Target_Found, and
            // E216, E572 and E579 all give BatteryLow. Codes not listed, E465 included, fall
            // through to FailSet.
            switch (errorCode)
            {
                case "E575":
                case "E578":
                case "E200":
                    return ExecuteResult.No_Target_Found;
                case "E114":
                case "E115":
                case "E116":
                case "E117":
                case "E573":
                case "E209":
                    return ExecuteResult.Dip_Angle_Gauge;
                case "E560": //EDM 接收信号不足
                case "E210":
                case "E211":
                    return ExecuteResult.Leica_No_Signal_On_EDM;
                case "E562":
                case "E564":
                case "E576":
                case "E577":
                case "E212":
                case "E214":
                    return ExecuteResult.Inadequate_environment_conditions;
                case "E565":
                case "E215":
                    return ExecuteResult.TempRangeOut;
                case "E216":
                    return ExecuteResult.BatteryLow;
                case "E572":
                case "E579":
                    return ExecuteResult.BatteryLow;
                case "E591":
                    return ExecuteResult.CommunicationTimeout;
                default:
                    break;
            }
            return ExecuteResult.FailSet;
        }

        private static bool IsNAK(string receive)
        {
            string s = receive;
            // Returns true as soon as any character equals 0x15, the ASCII NAK control code,
            // wherever it appears in the reply.
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == 0x15)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 成功时，仪器返回“*OK”或“*E465..”。
        /// 失败时，仪器返回“*E575,...”。
        /// </summary>
        /// <param name="Receive"></param>
        /// <returns></returns>
        public bool IsFinishTurning(string Receive, ref ExecuteResult ER)
        {
            // Any "OK" wins even if a code is also present. E465 counts as success; any other E
            // followed by three digits is mapped by GetExecuteResult. Returns false when neither appears.
            string Err = "E\\d\\d\\d";
            if (Receive.Contains("OK"))
            {
                ER = ExecuteResult.OK;
                return true;
            }
            else if (System.Text.RegularExpressions.Regex.IsMatch(Receive, Err))
            {
                // Only the first code in the reply is used, so "*E575,E035" maps E575 to
                // No_Target_Found. The "OK" test above is case-sensitive.
                string code = System.Text.RegularExpressions.Regex.Match(Receive, Err).Value;
                ER = code == "E465" ? ExecuteResult.OK : GetExecuteResult(code);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 成功时，仪器返回“*ST1 
        /// 失败时，仪器返回?*ST1,
        /// //***************
        /// *ST1 0,,2.29,125.46,197.080,,
        /// *ST1 3,,,-.255,+01:13:',
        /// </summary>
        /// <param name="Receive"></param>
        /// <param name="ER"></param>
        /// <returns></returns>
        public virtual bool IsSearchResult(string Receive, ref ExecuteResult ER)
        {

            // Being virtual, this can be overridden; this version defers to Is_GetTrackResult.
            return Is_GetTrackResult(Receive, ref ER);
        }

        /// <summary>
        /// 搜索是否成功
        /// 成功时，仪器返回“OK”。
        /// 失败时，仪器返回“E575”。
        /// </summary>
        /// <param name="Receive"></param>
        /// <param name="ER"></param>
        /// <returns></returns>
        public bool Is_GetTrackResult(string Receive, ref ExecuteResult ER)
        {

            // "OK" is tested first, so a reply containing both "OK" and an error code counts as
            // success.
            if (Receive.Contains("OK"))
            {
                ER = ExecuteResult.OK;
                return true;
            }

            else if (Receive.Contains("E"))
            {
                ER = ExecuteResult.No_Target_Found;
                return true;
            }
            return false;
        }


        public static string DHIRange(double dJiao)
        {
            // Works on the absolute value and truncates at each step, so seconds are never rounded
            // up: 1.5 gives degrees 1, fractional minutes 30, minutes 30 and seconds 0.
            double d = Math.Abs(dJiao);
            int degrees = Convert.ToInt32(Math.Floor(d));
            double fractionalMinutes = (d - degrees) * 60;
            int minutes = Convert.ToInt32(Math.Floor(fractionalMinutes));
            double fractionalSeconds = (fractionalMinutes - minutes) * 60;
            int seconds = Convert.ToInt32(Math.Floor(fractionalSeconds));
            string dms = "";
            // A value of 360 or more has 360 taken off once, so 360.5 becomes 0 degrees 30
            // minutes.
            if (degrees >= 360)
                degrees -= 360;
            // Degrees are padded to three digits and minutes and seconds to two, seven digits in
            // all.
            if (degrees < 10)
            {
                dms = "00" + degrees.ToString();
            }
            else if (degrees < 100)
            {
                dms = "0" + degrees.ToString();
            }
            else
            {
                dms = degrees.ToString();
            }

            if (minutes < 10)
            {
                dms += "0" + minutes.ToString();
            }
            else
            {
                dms += minutes.ToString();
            }

            if (seconds < 10)
            {
                dms += "0" + seconds.ToString();
            }
            else
            {
                dms += seconds.ToString();
            }


            // Only values strictly above zero get "+", so 0 comes out as "-0000000"; 1.5 gives
            // "+0013000" and -1.5 gives "-0013000".
            if (dJiao > 0)
            {
                dms = "+" + dms;
            }
            else
            {
                dms = "-" + dms;
            }

            return dms;
        }

        public static string DHAPosition(string Position)
        {
            // The separator in the pattern is an unescaped dot, so any character may sit between
            // the degrees and the four minute-second digits; "12.3456" gives "12", "34" and "56".
            // With no match all groups are empty and the result is an empty string.
            Match match = Regex.Match(Position, @"(\d+).(\d\d)(\d\d)");
            string Du = match.Groups[1].Value;
            string Fen = match.Groups[2].Value;
            string Miao = match.Groups[3].Value;
            // One- or two-digit degrees are left-padded to three; longer values pass through as
            // they are.
            if (Du.Length == 1)
            {
                Du = "00" + Du;
            }
            else if (Du.Length == 2)
            {
                Du = "0" + Du;
            }
            return Du + Fen + Miao;
        }

        /// <summary>
        /// 将double变为string类型——保留3位小数
        /// </summary>
        /// <param name="DATA"></param>
        /// <returns></returns>
        public static string ChangeDoubleToString(double DATA)
        {
            // Rounds to three decimals, so 1.23456 becomes "1.235".
            return DATA.ToString("F3");
        }
        public bool Is_GetIntrumentID(string Receive, ref string Xinghao, ref string ID)
        {
            //A 00007405, HY5A30106865,
            Match match = Regex.Match(Receive, @"A\s(\w+\-?\w+),(\w+),");
            if (match.Success)
            {
                Xinghao = match.Groups[1].Value;
                ID = match.Groups[2].Value;
                return true;
            }
            return false;
        }
        public bool IsPoon(string Receive)
        {
            // True when the reply contains "OK" or a "C" followed by whitespace and a number, such
            // as "C 0".
            return Receive.Contains("OK") || Regex.IsMatch(Receive, @"C\s\d+");
        }
    }
}

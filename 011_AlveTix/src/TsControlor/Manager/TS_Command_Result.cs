/*
 * These types carry the results and errors of distance and angle operations and turn them into
 * localized text through FormatHelper. ChSdResult collects one target's two face readings, sorting
 * each reading by its vertical angle, and averages them into a ChAvgSdData. The SdResultTool
 * extensions flatten a list of these into raw readings, or average each entry and then combine all
 * entries into one overall result. SdError, SetAngleError and SetAngleParmeter.GetErrorLog pair a
 * result code with an optional inner ExecuteResult, and CodeToStringConverter maps each code to a
 * word for the message.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TsControlor.Model;
using TsControlor.CMD;

namespace TsControlor.Manager
{
    /// <summary>
    /// 获取测距错误
    /// </summary>
    public class SdError
    {
        /// <summary>
        /// The default is UnHandleGetSdError, so an instance whose code is never set reports a
        /// generic distance failure.
        /// </summary>
        public SdErrorCode ResultCode { get; set; } = SdErrorCode.UnHandleGetSdError;

        /// <summary>
        /// Only GetErrorMsg reads this, and only when ResultCode is ReadDiffOverFlow, so it must be
        /// assigned before a message is built for that code.
        /// </summary>
        public AvgSdData AvgSdData { get; set; } = null;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ExecuteResult? innerErrorResult = null;
        /// <summary>
        /// TS内部错误
        /// </summary>
        public ExecuteResult? InnerErrorResult
        {
            get => innerErrorResult;
            set => innerErrorResult = value;
        }

        /// <summary>
        /// GetErrorMsg
        /// </summary>
        /// <returns></returns>
        public string GetErrorMsg()
        {
            // For ReadDiffOverFlow the message holds only the three worst differences, not the
            // code's own explanation, e.g. MaxHarDiff 2.345 prints as "2.3″" and MaxSdDiff 0.81
            // prints as "0.8mm". Every other code returns its explanation plus either the inner
            // detail or the "Empty" word.
            string readingDiffOverrun = string.Empty;
            if (ResultCode == SdErrorCode.ReadDiffOverFlow)
            {
                readingDiffOverrun = FormatHelper.GetFormatString("ReadingDiffOverRunFormat", $"{this.AvgSdData.MaxHarDiff:F1}″", $"{this.AvgSdData.MaxVarDiff:F1}″", $"{this.AvgSdData.MaxSdDiff:F1}mm");
            }
            else
            {
                // The ?? "" stops a null explanation from reaching the format call.
                string append = InnerErrorResult != null ? FormatHelper.GetFormatString("DetailFormat", InnerErrorResult.Value.ToFullExplainString() ?? "") : FormatHelper.GetWord("Empty");
                return this.ResultCode.ToExplianString() + append;
            }
            return readingDiffOverrun;
        }
    }

    /// <summary>
    /// 表示一个后视点的测回结果（LR）
    /// </summary>
    public class ChSdResult
    {
        /// <summary>
        /// These backing fields stay null until the matching setter or SetSd assigns a face.
        /// </summary>
        AvgSdData lSd = null;
        AvgSdData rSd = null;
        /// <summary>
        /// Each setter also overwrites FinalFaceSd, so FinalFaceSd holds whichever face was
        /// assigned last, whether left or right.
        /// </summary>
        public AvgSdData LSd
        {
            set
            {
                lSd = value;
                FinalFaceSd = value;
            }
            get
            {
                return lSd;
            }
        }
        public AvgSdData RSd
        {
            get
            {
                return rSd;
            }
            set
            {
                rSd = value;
                FinalFaceSd = value;
            }
        }
        /// <summary>
        /// The vertical angle picks the face: Var 270.1 goes to RSd, while Var 89.9 and exactly 180
        /// go to LSd. A null sd throws on the Var read.
        /// </summary>
        public void SetSd(AvgSdData sd)
        {
            if(sd.Var>180)
            {
                this.RSd = sd;
                return;
            }
            this.LSd = sd;
        }

        /// <summary>
        /// 最终测气，当LSd,RSd有一个值为null时，值为另一个的引用 建议使用此值
        /// </summary>
        public AvgSdData FinalFaceSd { get; private set; } = null;

        /// <summary>
        /// 获取全站仪中平均后的数据
        /// </summary>
        /// <returns></returns>
        public ChAvgSdData GetAvg()
        {
            // A missing face is filled with the other one, and this changes the object itself,
            // including FinalFaceSd through the setter. With a single face, the averages equal
            // that face and TwoFaceSdDiff is 0. If both faces are null, the Har read below throws.
            if (LSd == null)
            {
                LSd = RSd;
            }
            if (RSd == null)
            {
                RSd = LSd;
            }
            ChAvgSdData sdResult = new ChAvgSdData();
            // Both faces are converted to their face-left equivalents before averaging, so that a
            // right-face reading near 270° is combined on the same scale as a left-face reading
            // near 90°.
            double leftL_Hori = AngCoordCaculater.GetLeftHar(LSd.Har, LSd.Var);
            double leftL_Vert = AngCoordCaculater.GetLeftVar(LSd.Var);

            double leftR_Hori = AngCoordCaculater.GetLeftHar(RSd.Har, RSd.Var);
            double leftR_Vert = AngCoordCaculater.GetLeftVar(RSd.Var);

            //半测回归零，换带垂直角的是需特殊处理 ：垂直角默认不需要转为中转
            sdResult.Har = AngCoordCaculater.AvgHar(new double[] { leftL_Hori, leftR_Hori });
            sdResult.Var = (leftL_Vert + leftR_Vert) / 2;

            sdResult.SD = (LSd.SD + RSd.SD) / 2;

            // Accuracies are combined as a root mean square, e.g. 1 and 3 give sqrt((1+9)/2) ≈
            // 2.24.
            sdResult.AngleAcc = Math.Sqrt((LSd.AngleAcc * LSd.AngleAcc + RSd.AngleAcc * RSd.AngleAcc) / 2);
            sdResult.HarAcc = Math.Sqrt((LSd.HarAcc * LSd.HarAcc + RSd.HarAcc * RSd.HarAcc) / 2);
            sdResult.VarAcc = Math.Sqrt((LSd.VarAcc * LSd.VarAcc + RSd.VarAcc * RSd.VarAcc) / 2);
            sdResult.SDAcc = Math.Sqrt((LSd.SDAcc * LSd.SDAcc + RSd.SDAcc * RSd.SDAcc) / 2);

            sdResult.CrossIncl = (LSd.CrossIncl + RSd.CrossIncl) / 2;
            sdResult.LenIncl = (LSd.LenIncl + RSd.LenIncl) / 2;


            // Measurement counts add up, and the three worst-difference fields that follow keep
            // the larger value of the two faces.
            sdResult.GetSdTimes = LSd.GetSdTimes + RSd.GetSdTimes;

            sdResult.MaxHarDiff = LSd.MaxHarDiff > RSd.MaxHarDiff ? LSd.MaxHarDiff : RSd.MaxHarDiff;
            sdResult.MaxVarDiff = LSd.MaxVarDiff > RSd.MaxVarDiff ? LSd.MaxVarDiff : RSd.MaxVarDiff;
            sdResult.MaxSdDiff = LSd.MaxSdDiff > RSd.MaxSdDiff ? LSd.MaxSdDiff : RSd.MaxSdDiff;

            //不使用物方平面算法，区分不出来两次检查两次归零的角度差别
            sdResult.DoubleC = AngCoordCaculater.DoubleC(LSd.Har, RSd.Har);
            // DoubleC just above and IndexError here take the raw face readings, not the
            // left-converted values used for the averages.
            sdResult.IndexError = AngCoordCaculater.IndexError(LSd.Var, RSd.Var);

            //使用此方法将 导致同一点不同次得到的值不一样
            sdResult.TwoFaceSdDiff = Math.Abs(LSd.SD - RSd.SD) * 1000;
            // TwoFaceSdDiff, set just above, is the absolute slope-distance gap scaled by 1000,
            // e.g. SDs of 12.3456 and 12.3449 give 0.7.
            return sdResult;
        }
        /// <summary>
        /// Face1Sds
        /// </summary>
        public List<SDdata> Face1Sds { get; } = new List<SDdata>(3);

        /// <summary>
        /// Face2Sds
        /// </summary>
        public List<SDdata> Face2Sds { get; } = new List<SDdata>(3);
    }

    /// <summary>
    /// SdResultTool
    /// </summary>
    public static class SdResultTool
    {
        /// <summary>
        /// GetSdDatas
        /// </summary>
        /// <param name="chs"></param>
        /// <returns></returns>
        public static List<SDdata> GetSdDatas(this List<ChSdResult> chs)
        {
            // For each entry, LSd is added before RSd and null faces are skipped. After
            // ChSdResult.GetAvg has filled a missing face, the same object is added twice.
            List<SDdata> sDdatas = new List<SDdata>();
            foreach (var item in chs)
            {
                if (item.LSd != null)
                    sDdatas.Add(item.LSd);
                if (item.RSd != null)
                    sDdatas.Add(item.RSd);
            }
            return sDdatas;
        }

        /// <summary>
        ///  获取平均后的结果
        /// </summary>
        /// <returns></returns>
        public static ChAvgSdData GetAvg(this List<ChAvgSdData> chs)
        {
            // Each field is copied into its own array so it can be reduced separately. An empty
            // list makes Average and Max throw InvalidOperationException.
            double[] hars = new double[chs.Count];
            double[] vars = new double[chs.Count];
            double[] sds = new double[chs.Count];
            double[] maxSdDiffs = new double[chs.Count];
            double[] maxHars = new double[chs.Count];
            double[] maxVars = new double[chs.Count];
            double[] maxHds = new double[chs.Count];
            double[] harAccs = new double[chs.Count];
            double[] varAccs = new double[chs.Count];
            double[] sdAccs = new double[chs.Count];
            double[] hdAccs = new double[chs.Count];
            double[] crossInncls = new double[chs.Count];
            double[] lenIncls = new double[chs.Count];
            double[] angleAccs = new double[chs.Count];
            double[] doubleCs = new double[chs.Count];
            double[] indexErrs = new double[chs.Count];
            double[] tfSdDiffs = new double[chs.Count];
            for (int i = 0; i < chs.Count; i++)
            {
                hars[i] = chs[i].Har;
                vars[i] = chs[i].Var;
                sds[i] = chs[i].SD;
                maxSdDiffs[i] = chs[i].MaxSdDiff;
                maxHars[i] = chs[i].MaxHarDiff;
                maxVars[i] = chs[i].MaxVarDiff;
                maxHds[i] = chs[i].MaxHdDiff;
                harAccs[i] = chs[i].HarAcc;
                varAccs[i] = chs[i].VarAcc;
                sdAccs[i] = chs[i].SDAcc;
                hdAccs[i] = chs[i].HDAcc;
                crossInncls[i] = chs[i].CrossIncl;
                lenIncls[i] = chs[i].LenIncl;
                angleAccs[i] = chs[i].AngleAcc;
                doubleCs[i] = chs[i].DoubleC;
                indexErrs[i] = chs[i].IndexError;
                tfSdDiffs[i] = chs[i].TwoFaceSdDiff;
            }
            // accSum is n², so each accuracy becomes sqrt(sum of squares)/n, e.g. three rounds of
            // 2 give sqrt(12/9) ≈ 1.15. The horizontal angle goes through AvgHar, the vertical
            // angle and slope distance are plain means, counts are summed, and all remaining
            // fields, the inclinations included, keep the maximum over the rounds.
            double accSum = hdAccs.Length * hdAccs.Length;
            ChAvgSdData chAvgSdData = new ChAvgSdData
            {
                Har = AngCoordCaculater.AvgHar(hars),
                Var = vars.Average(),
                SD = sds.Average(),
                GetSdTimes = chs.Sum(t=>t.GetSdTimes),
                HDAcc = Math.Sqrt(hdAccs.Sum(s => s * s) / accSum),
                HarAcc = Math.Sqrt(harAccs.Sum(s => s * s) / accSum),
                VarAcc = Math.Sqrt(varAccs.Sum(s => s * s) / accSum),
                SDAcc = Math.Sqrt(sdAccs.Sum(s => s * s) / accSum),
                AngleAcc = Math.Sqrt(angleAccs.Sum(s => s * s) / accSum),
                CrossIncl = crossInncls.Max(),
                LenIncl = lenIncls.Max(),
                MaxHdDiff = maxHds.Max(),
                MaxSdDiff = maxSdDiffs.Max(),
                MaxHarDiff = maxHars.Max(),
                MaxVarDiff = maxVars.Max(),
                DoubleC = doubleCs.Max(),
                IndexError = indexErrs.Max(),
                TwoFaceSdDiff = tfSdDiffs.Max(),
            };
            return chAvgSdData;
        }

        /// <summary>
        /// 获取平均后的结果
        /// </summary>
        /// <returns></returns>
        public static ChAvgSdData GetAvg(this List<ChSdResult> chs)
        {
            //半测回的值放在这里
            List<ChAvgSdData> our_data = new List<ChAvgSdData>(chs.Count);
            // Each entry is first reduced to its two-face average, which may fill missing faces in
            // the caller's objects. Those averages are then combined by the list overload.
            foreach (var ch in chs)
            {
                //取得平均后的值
                ChAvgSdData chAvgResult = ch.GetAvg();
                our_data.Add(chAvgResult);
            }

            return GetAvg(our_data);
        }
    }
    /// <summary>
    /// 表示一个后视点的测回结果（L)
    /// </summary>
    public class SigleFaceSdResult
    {
        /// <summary>
        /// The capacity of 3 is only a starting size, so the list can grow past it.
        /// </summary>
        public List<SDdata> OneFaceBuffers { get; } = new List<SDdata>(3);

        /// <summary>
        /// Only code in the same assembly can set this average.
        /// </summary>
        public AvgSdData AvgSdData { get; internal set; }
    }

    public static class CodeToStringConverter
    {
        /// <summary>
        /// Each listed code maps to a localized word; any other value returns an empty string, so
        /// the caller's message is then only the appended detail.
        /// </summary>
        public static string ToExplianString(this SdErrorCode sdResult)
        {
            switch (sdResult)
            {
                case SdErrorCode.ComnAbnormal:
                    return FormatHelper.GetWord("CommunicationIsNormal");
                case SdErrorCode.TimeOut:
                    return FormatHelper.GetWord("OperationTimeOut") ;
                case SdErrorCode.ReadDiffOverFlow:
                    return FormatHelper.GetWord("ReadingDiffOverFlow") ;
                case SdErrorCode.TargetNotFound:
                    return FormatHelper.GetWord("NotTargetFound") ;
                case SdErrorCode.UnHandleAngleError:
                    return FormatHelper.GetWord("GetAngleAbormal");
                case SdErrorCode.UnHandleTurningError:
                    return FormatHelper.GetWord("MakePositionAbormal");
                case SdErrorCode.UnHandleGetSdError:
                    return FormatHelper.GetWord("GetDistanceAbormal");
                case SdErrorCode.UnHandleSetReflectorError:
                    return FormatHelper.GetWord("SetReflectorAbormal");
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// ConfirmFail is not listed and would yield an empty string; GetErrorLog handles that code
        /// separately before it reaches here.
        /// </summary>
        public static string ToExplianString(this SetAngleErrorCode sdResult)
        {
            switch (sdResult)
            {
                case SetAngleErrorCode.ComnAbnormal:
                    return FormatHelper.GetWord("CommunicationIsNormal");
                case SetAngleErrorCode.TimeOut:
                    return FormatHelper.GetWord("OperationTimeOut");
                case SetAngleErrorCode.TargetNotFound:
                    return FormatHelper.GetWord("NotTargetFound");
                case SetAngleErrorCode.UnHandleAngleError:
                    return FormatHelper.GetWord("GetAngleAbormal");
                case SetAngleErrorCode.UnHandleTurningError:
                    return FormatHelper.GetWord("MakePositionAbormal");
                case SetAngleErrorCode.UnHandleSetReflectorError:
                    return FormatHelper.GetWord("SetReflectorAbormal");
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// These are the options for turning to a target angle. The parameterless constructor passes
    /// autoSetATR as true to the GetSdParmeter base.
    /// </summary>
    public class SetAngleParmeter: GetSdParmeter
    {
        /// <summary>
        /// 没找到之后是否重新寻找
        /// </summary>
        public bool IsSearchPrismAgain { get; set; } = true;

        /// <summary>
        /// 目标角:角度制度值 全圆均值：0-180 之间
        /// </summary>
        public double TargetAzimuth { get; set; } = 0;

        /// <summary>
        /// 是否检查在测距过程中的角度是否发生变化：
        /// </summary>
        public bool IsCheckAngleByMsSd { get; set; } = false;

        /// <summary>
        /// 设置角度回调， 检查角度：设置角度与设置后读取的角度之差
        /// </summary>
        [Obsolete] [System.ComponentModel.Description("设置角度回调， 检查角度：设置角度与设置后读取的角度之差")]
        public Action<TSComunicationManager, double> SetAngleSuccessCallBack { get; set; } = null;

        /// <summary>
        /// SetAngleFailCallBack
        /// </summary>
        [Obsolete]
        public Action<TSComunicationManager, SetAngleError> SetAngleFailCallBack { get; set; } = null;

        /// <summary>
        /// 反射棱镜
        /// </summary>
        public ReflectorDefine Reflector { get; set; } = null;

        /// <summary>
        /// ReReadAngleDiff，重新读取的角度与目标角度只间的大值
        /// </summary>
        public double ReReadAngleDiff { get; set; } = 2;

        /// <summary>
        /// 构建实例
        /// </summary>
        /// <param name="autoSetATR"></param>
        public SetAngleParmeter(bool autoSetATR) : base(autoSetATR)
        {

        }
        /// <summary>
        /// SetAngleParmeter
        /// </summary>
        public SetAngleParmeter() :this(true)
        {
            
        }

        /// <summary>
        /// 获取错误日志
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public string GetErrorLog(SetAngleError errorCode)
        {
            // ConfirmFail picks one of two messages by comparing AngleDiff with ReReadAngleDiff,
            // whose default is 2. An AngleDiff of 3 uses the failed-detail format, which also
            // prints the limit, while 1.5 or exactly 2 uses the other format without it. Both
            // angles are printed through DegreeAngToStringAng with 0 and SPA_ANGLE. SetAngleError
            // defaults to ConfirmFail, so an unfilled error lands here.
            if (errorCode.ResultCode == SetAngleErrorCode.ConfirmFail)
            {
                if (errorCode.AngleDiff > ReReadAngleDiff)
                    return string.Format(FormatHelper.GetWord("Setting_angle_failed_detail_format"), errorCode.TargetAzimuth.DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE), errorCode.ReReadAzimuth.DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE), errorCode.AngleDiff, ReReadAngleDiff);
                else
                    return string.Format(FormatHelper.GetWord("TipsAngleSetRead540E518DFormat"), errorCode.TargetAzimuth.DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE), errorCode.ReReadAzimuth.DegreeAngToStringAng(0, AngleStrFormat.SPA_ANGLE), errorCode.AngleDiff);
            }

            else
            {
                // Any other code gives its explanation followed by the inner detail, or by the
                // "Empty" word when there is no inner result.
                string append = errorCode.InnerErrorResult != null ? FormatHelper.GetWord("DetailFormat", errorCode.InnerErrorResult.Value.ToFullExplainString()) : FormatHelper.GetWord("Empty");
                return errorCode.ResultCode.ToExplianString() + append;
            }                
        }
    }
    /// <summary>
    /// SetAngleError
    /// </summary>
    public class SetAngleError
    {
        /// <summary>
        /// TargetAzimuth
        /// </summary>
        public double TargetAzimuth { get; set; } = 0;

        /// <summary>
        /// ReReadAzimuth
        /// </summary>
        public double ReReadAzimuth { get; set; } = 0;

        /// <summary>
        /// ResultCode
        /// </summary>
        public SetAngleErrorCode ResultCode { get; set; } = SetAngleErrorCode.ConfirmFail;

        /// <summary>
        /// AngleDiff
        /// </summary>
        public double AngleDiff { get; set; } = 0;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ExecuteResult? innerErrorResult = null;
        /// <summary>
        /// TS内部错误
        /// </summary>
        public ExecuteResult? InnerErrorResult
        {
            get => innerErrorResult;
            set => innerErrorResult = value;
        }

    }

    /// <summary>
    /// This pairs the temperature and pressure reading with the ExecuteResult of the call that
    /// produced it.
    /// </summary>
    public class TemperatureAndPressureResult : TempPressure
    {
        public ExecuteResult ExecuteResult { get; set; }
    }

    /// <summary>
    /// This subclass adds Lambda and WetTemperature to the base temperature and pressure result.
    /// </summary>
    public class LeicaTemperatureAndPressureResult : TemperatureAndPressureResult
    {
        public double Lambda { get; set; }
        public double WetTemperature { get; set; }
    }
}

/*
 * Declares TSCSTR, a partial class of about a thousand public string members; nearly all are const
 * fields whose value is spelled exactly like the field's own name. Nothing is computed, no call
 * order is needed, and no method reads or changes the members. Regions group them into return
 * codes, error messages, software feedback, reflector types, repeat-measurement statistics and
 * formatting, though many later entries fall into the statistics region regardless of topic. Three
 * members break the pattern. APPNAME and Initial are static fields that can be reassigned at run
 * time and whose values differ from their names. DataTimeFormat, the last member, holds a
 * date-time pattern instead of its name.
 */
namespace TsControlor
{
    public partial class TSCSTR
    {
        #region 上下界返回码
        /// <summary>
        /// Value is the identifier spelled exactly, the pattern most of the class keeps. A const is
        /// copied into each assembly that references it when that assembly compiles, so changing
        /// the literal takes effect there only after a rebuild. Renaming the field without editing
        /// the literal leaves name and value different, and ordinal string comparison then sees the
        /// old text.
        /// </summary>
        public const string SetSuccess = "SetSuccess";
        /// <summary>
        /// Value equals its name, in the same style as InitializationFinishFormat two lines down,
        /// and differs from the later InitializationFail and InitializationFailedExeclFormat. These
        /// are separate strings, and an ordinal comparison treats them as different values.
        /// </summary>
        public const string InitializationFailedFormat = "InitializationFailedFormat";
        /// <summary>
        /// Static rather than const, so any code can reassign it and every reader gets the current
        /// value at run time; it is not inlined at compile time. Its value is the namespace name
        /// TsControlor in capitals, not the identifier APPNAME.
        /// </summary>
        public static string APPNAME = "TSCONTROLOR";
        /// <summary>
        /// Differs from InitializationFailedFormat only in the middle word; both values equal their
        /// names.
        /// </summary>
        public const string InitializationFinishFormat = "InitializationFinishFormat";
        /// <summary>
        /// Value equals its name. Distinct from the later ReflectorSetTimeout,
        /// Set_reflector_timeout_for_the_th_time_reset_after_10_seconds_format and
        /// SetReflectorFail; each is its own string.
        /// </summary>
        public const string SetReflectorTimeOutFormat = "SetReflectorTimeOutFormat";

        /// <summary>
        /// The first of three ...TimeOutFormat constants, here for getting the angle. Each value
        /// equals its name and differs from AngleGetTimeout and AngleMeasureTimeout further down.
        /// </summary>
        public const string GetAngleTimeOutFormat = "GetAngleTimeOutFormat";
        /// <summary>
        /// Timeout counterpart for turning to a position. Its value equals its name and is distinct
        /// from TrunToPositionFormat, MakePositionTimeOut and MakePositionAbormal.
        /// </summary>
        public const string TurnPositionTimeOutFormat = "TurnPositionTimeOutFormat";
        /// <summary>
        /// Timeout counterpart for setting ATR. It sits beside SetATROnSuccess, and both values
        /// equal their names.
        /// </summary>
        public const string SetATRTimeOutFormat = "SetATRTimeOutFormat";
        /// <summary>
        /// Success counterpart to SetATRTimeOutFormat and AbnormalHappendOnSetATR.
        /// </summary>
        public const string SetATROnSuccess = "SetATROnSuccess";
        /// <summary>
        /// Spelled with "Happend" exactly as the identifier is. Any comparison against this value
        /// must use the same spelling, since ordinal equality is letter-exact.
        /// </summary>
        public const string AbnormalHappendOnGetAngle = "AbnormalHappendOnGetAngle";
        /// <summary>
        /// Same "AbnormalHappendOn..." prefix as the line above, for turning to a position; its
        /// value equals its name.
        /// </summary>
        public const string AbnormalHappendOnTurnPosition = "AbnormalHappendOnTurnPosition";
        /// <summary>
        /// Third of the AbnormalHappendOn... trio, for setting ATR. The three differ only in their
        /// last word.
        /// </summary>
        public const string AbnormalHappendOnSetATR = "AbnormalHappendOnSetATR";
        #endregion

        #region 错误信息
        /// <summary>
        /// 提示
        /// </summary>
        public const string Tips = "Tips";

        /// <summary>
        /// Value equals its name; no summary accompanies it.
        /// </summary>
        public const string CalGroup = "CalGroup";

        /// <summary>
        /// Static, not const, and its value "Initialization" is longer than the identifier Initial.
        /// It is the only member of its region whose value differs from its name apart from
        /// APPNAME. Code that assumes value equals name fails here, and since the field can be
        /// reassigned, the value read at run time may not be this literal.
        /// </summary>
        public static string Initial = "Initialization";
        /// <summary>
        /// Distinct from InitializationFailedFormat above and from Initial's value. The three
        /// strings share the prefix "Initiali" but compare unequal.
        /// </summary>
        public const string InitializationFail = "InitializationFail";
        /// <summary>
        /// Paired with ReceiveSign two lines down; both values equal their names.
        /// </summary>
        public const string SendSign = "SendSign";

        /// <summary>
        /// Receive counterpart of SendSign. It is distinct from Receive, declared much later, which
        /// has the same stem.
        /// </summary>
        public const string ReceiveSign = "ReceiveSign";


        /// <summary>
        /// Paired with Local; the two values are plain words equal to their names. Client, declared
        /// later, is a separate string.
        /// </summary>
        public const string Server = "Server";

        /// <summary>
        /// Counterpart of Server, and distinct from the later LocalIpNotCorrect and
        /// LocalPortFailedSet.
        /// </summary>
        public const string Local = "Local";

        /// <summary>
        /// Value equals its name, with "Com" kept as written. MustSetCOM, declared later,
        /// capitalises COM and is a different string.
        /// </summary>
        public const string ComNotExist = "ComNotExist";

        /// <summary>
        /// Value equals its name; MustSetIP is a separate string with a related subject.
        /// </summary>
        public const string LocalIpNotCorrect = "LocalIpNotCorrect";
        /// <summary>
        /// Distinct from TheInstrumentHasBeenDisconnected and Disconnect declared later; each value
        /// equals its own name.
        /// </summary>
        public const string TotalStationConnBreak = "TotalStationConnBreak";
        /// <summary>
        /// Distinct from NeedSelectConnectedTs and ConnectedInstrumentSelectPlease4ECE4E2D2
        /// declared later; each is compared as its own string.
        /// </summary>
        public const string PleaseSelectTs = "PleaseSelectTs";
        /// <summary>
        /// Differs from the later Communication_timeout only in underscores and case. Ordinal
        /// comparison treats them as two values, so the two cannot be swapped for each other.
        /// </summary>
        public const string CommunicationTimeout = "CommunicationTimeout";
        /// <summary>
        /// Same subject as CommunicationTimeout with "OrSearch" added; its value equals its name.
        /// </summary>
        public const string CommunicationOrSearchTimeout = "CommunicationOrSearchTimeout";
        /// <summary>
        /// Value spelled "Buble" exactly as the identifier is; equality checks must use that
        /// spelling.
        /// </summary>
        public const string HappenWhileGetBuble = "HappenWhileGetBuble";
        /// <summary>
        /// "Unknow" spelled as in the identifier; the same stem appears in UnknowCommand.
        /// </summary>
        public const string UnknowReason = "UnknowReason";

        /// <summary>
        /// Value equals its name. It has no placeholder marker in its name, unlike the ...Format
        /// members.
        /// </summary>
        public const string TheReasonMayBe = "TheReasonMayBe";
        /// <summary>
        /// Distinct from Unknown_RPC, which spells "Unknown" in full and uses underscores.
        /// </summary>
        public const string UnknowCommand = "UnknowCommand";
        /// <summary>
        /// Value equals its name; no summary accompanies it.
        /// </summary>
        public const string IncorrectTotalStationType = "IncorrectTotalStationType";
        /// <summary>
        /// Shortest code-like entry in the region. Its value is the three letters of the name.
        /// </summary>
        public const string NAK = "NAK";
        /// <summary>
        /// Companion to NAK. "Reson" is spelled as in the identifier, the same spelling as
        /// No_target_found_Reson.
        /// </summary>
        public const string NAKReson = "NAKReson";
        /// <summary>
        /// Distinct from Failed_to_set_reflector_format, SetReflectorErrorFormat and
        /// SerReflectorErrorFormat declared later.
        /// </summary>
        public const string SetReflectorFail = "SetReflectorFail";
        /// <summary>
        /// Differs from MeasureTimeOut further down only in the case of one letter. C# identifiers
        /// and ordinal string comparison are both case-sensitive, so the two compile side by side
        /// and never compare equal.
        /// </summary>
        public const string MeasureTimeout = "MeasureTimeout";
        /// <summary>
        /// Distinct from TiltOverFlowFormat, Tilt_angle_exceeds_the_limit_format and TsIncline
        /// later; each is a separate value.
        /// </summary>
        public const string TiltAngleOutOfRange = "TiltAngleOutOfRange";

        /// <summary>
        /// Uses underscores between words, unlike most names in this region, and its value copies
        /// them exactly.
        /// </summary>
        public const string Measurement_without_full_correction = "Measurement_without_full_correction";

        /// <summary>
        /// Differs from Accuracy_cannot_be_guaranteed a few lines below only in casing and
        /// underscores. The two are distinct strings.
        /// </summary>
        public const string AccuracyCannotBeGuaranteed = "AccuracyCannotBeGuaranteed";
        /// <summary>
        /// Differs from Distance_measure_Error further down only in casing and underscores. Ordinal
        /// comparison keeps them apart.
        /// </summary>
        public const string DistanceMeasureError = "DistanceMeasureError";
        /// <summary>
        /// Value equals its name; no summary accompanies it.
        /// </summary>
        public const string FatalError = "FatalError";

        /// <summary>
        /// Has a "_Reson" sibling, Error_in_target_acquisition_Reson, below; the two values differ
        /// by that suffix alone.
        /// </summary>
        public const string Error_in_target_acquisition = "Error_in_target_acquisition";
        /// <summary>
        /// Value equals its name, underscores included.
        /// </summary>
        public const string ATR_not_available = "ATR_not_available";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Inadequate_environment_conditions = "Inadequate_environment_conditions";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Can_not_decode_request_in_server = "Can_not_decode_request_in_server";
        /// <summary>
        /// One of several not-found members with separate values: this one, NotTargetFound,
        /// NoTargetFound, NoTargetFoundFormat, TargetNotFoundFormat and TargetNoFoundFormat. Each
        /// must be matched by its exact spelling.
        /// </summary>
        public const string No_target_found_Reson = "No_target_found_Reson";
        /// <summary>
        /// Distinct from Leica_No_Signal_On_EDM declared later, although both names mention the
        /// same signal.
        /// </summary>
        public const string No_signal_on_EDM = "No_signal_on_EDM";
        /// <summary>
        /// Value equals its name; ParameterSetError declared later is a separate string.
        /// </summary>
        public const string Invalid_parameters = "Invalid_parameters";

        /// <summary>
        /// Distinct from AngleMeasureError and AngleMeasureErrorFormat declared later; the three
        /// differ in case and underscores.
        /// </summary>
        public const string Angle_measurement_error = "Angle_measurement_error";

        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Function_aborted = "Function_aborted";

        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ATR_calibration_failed = "ATR_calibration_failed";
        /// <summary>
        /// "_Reson" variant of Error_in_target_acquisition; only the suffix tells them apart.
        /// </summary>
        public const string Error_in_target_acquisition_Reson = "Error_in_target_acquisition_Reson";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Deviation_measurement_error = "Deviation_measurement_error";
        /// <summary>
        /// Differs from Position_not_reached four lines down by the word "exactly".
        /// </summary>
        public const string Position_not_exactly_reached = "Position_not_exactly_reached";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Motorization_error = "Motorization_error";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Multiple_targets_detected = "Multiple_targets_detected";

        /// <summary>
        /// Shorter sibling of Position_not_exactly_reached; the two are separate values.
        /// </summary>
        public const string Position_not_reached = "Position_not_reached";
        /// <summary>
        /// Underscore form of AccuracyCannotBeGuaranteed. It also prefixes
        /// Accuracy_cannot_be_guaranteed_please_check_if_the_bubble_has_been_adjusted, which is a
        /// longer, separate string.
        /// </summary>
        public const string Accuracy_cannot_be_guaranteed = "Accuracy_cannot_be_guaranteed";
        /// <summary>
        /// Angle-specific variant of the line above; the values differ by the leading "Angle_".
        /// </summary>
        public const string Angle_accuracy_cannot_be_guaranteed = "Angle_accuracy_cannot_be_guaranteed";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string No_valid_angle_measurement = "No_valid_angle_measurement";
        /// <summary>
        /// Distinct from Distance_data_is_not_available_please_check_the_target_reflection_device
        /// declared later.
        /// </summary>
        public const string No_distance_data_available = "No_distance_data_available";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Only_angle_measurement_valid = "Only_angle_measurement_valid";
        /// <summary>
        /// Upper-case with an underscore. Distinct from TsIsBusy, TsBusyTips and the "instrument is
        /// busy" members further down.
        /// </summary>
        public const string TMC_BUSY = "TMC_BUSY";
        /// <summary>
        /// Counterpart in casing and underscores of DistanceMeasureError; the two values do not
        /// compare equal.
        /// </summary>
        public const string Distance_measure_Error = "Distance_measure_Error";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Wrong_setting_of_PPM = "Wrong_setting_of_PPM";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string System_power_off_through_customer = "System_power_off_through_customer";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string GeoCOM_Robotic_license_key_not_available = "GeoCOM_Robotic_license_key_not_available";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string EDM_type_is_set_no_reflector = "EDM_type_is_set_no_reflector";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string No_movement_in_progress = "No_movement_in_progress";
        /// <summary>
        /// Spells "Unknown" in full, unlike UnknowCommand and UnknowReason. It is kept as a
        /// separate value.
        /// </summary>
        public const string Unknown_RPC = "Unknown_RPC";

        #endregion

        #region 软件反馈信息
        /// <summary>
        /// First entry of its region. Its value equals its name, underscores included.
        /// </summary>
        public const string Dip_Angle_Gauge = "Dip_Angle_Gauge";


        /// <summary>
        /// A single plain word. Success4F7F80FD, MeasureSuccess and UploadSuccess declared later
        /// are separate strings.
        /// </summary>
        public const string Success = "Success";

        /// <summary>
        /// Word order is the reverse of SuccessSet declared later ("Fail" then "Set" against
        /// "Success" then "Set"). Both values equal their names.
        /// </summary>
        public const string FailSet = "FailSet";

        /// <summary>
        /// Value equals its name. The later Temperature_exceeds_the_limit-style member
        /// Temperature_exceeds_the_range is a separate string.
        /// </summary>
        public const string TempRangeOut = "TempRangeOut";

        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string BatteryLow = "BatteryLow";
        #endregion

        #region 反射器
        /// <summary>
        /// 莱卡小卧式
        /// </summary>
        public const string LMiniPrism = "LMiniPrism";
        /// <summary>
        /// 莱卡360
        /// </summary>
        public const string Leica360Prism = "Leica360Prism";

        /// <summary>
        /// 莱卡360mini
        /// </summary>
        public const string Leica360MinPrism = "Leica360MinPrism";
        /// <summary>
        /// 莱卡圆形棱镜
        /// </summary>
        public const string LeicaCirclePrism = "LeicaCirclePrism";

        /// <summary>
        /// 莱卡迷你棱镜
        /// </summary>
        public const string LeicaMiniPrism = "LeicaMiniPrism";

        /// <summary>
        /// 无棱镜
        /// </summary>
        public const string ReflectorLess = "ReflectorLess";
        /// <summary>
        /// 胶带
        /// </summary>
        public const string Tape = "Tape";

        /// <summary>
        /// 南方圆形棱镜
        /// </summary>
        public const string SouthCirclePrism = "SouthCirclePrism";
        #endregion

        #region 复测统计
        /// <summary>
        /// Opens the repeat-measurement group. Its value equals its name, and
        /// Single_measurement_value_title and Single_measurement_task_has_ended are separate
        /// strings.
        /// </summary>
        public const string SingleMeasurement = "SingleMeasurement";
        /// <summary>
        /// First of four parallel ...Format members: Har, Var, SD and HD. Each value equals its
        /// name.
        /// </summary>
        public const string HarFormat = "HarFormat";
        /// <summary>
        /// Second of the Har, Var, SD and HD quartet.
        /// </summary>
        public const string VarFormat = "VarFormat";
        /// <summary>
        /// Third of the quartet. "SD" is upper-case here, while SdDiffFormat below uses "Sd"; the
        /// difference matters to ordinal comparison.
        /// </summary>
        public const string SDFormat = "SDFormat";
        /// <summary>
        /// Last of the quartet.
        /// </summary>
        public const string HDFormat = "HDFormat";
        /// <summary>
        /// Value equals its name; LRSDdiffOverFlow further down is a separate string.
        /// </summary>
        public const string LRWheelDiff = "LRWheelDiff";
        /// <summary>
        /// Starts the first ...Format and ...OverRun pair in this group. The same two-suffix
        /// pattern repeats for IndexError, HarHalfLoopMakeZeroDiff and the SigleLoofMax members
        /// below.
        /// </summary>
        public const string DoubleCFormat = "DoubleCFormat";
        /// <summary>
        /// OverRun partner of DoubleCFormat.
        /// </summary>
        public const string DoubleCOverRun = "DoubleCOverRun";
        /// <summary>
        /// Format half of the IndexError pair. The bare IndexError and IndexErrorSec declared later
        /// are separate strings.
        /// </summary>
        public const string IndexErrorFormat = "IndexErrorFormat";
        /// <summary>
        /// OverRun half of the IndexError pair.
        /// </summary>
        public const string IndexErrorOverRun = "IndexErrorOverRun";
        /// <summary>
        /// Uses "Sd" in mixed case, unlike SDFormat above; both values equal their own names.
        /// </summary>
        public const string SdDiffFormat = "SdDiffFormat";
        /// <summary>
        /// Format half of a pair whose OverRun half follows two lines down.
        /// </summary>
        public const string HarHalfLoopMakeZeroDiffFormat = "HarHalfLoopMakeZeroDiffFormat";

        /// <summary>
        /// OverRun partner of HarHalfLoopMakeZeroDiffFormat.
        /// </summary>
        public const string HarHalfLoopMakeZeroDiffOverRun = "HarHalfLoopMakeZeroDiffOverRun";
        /// <summary>
        /// General form of the four specific RepeatReadingDifference members that follow.
        /// </summary>
        public const string RepeatReadingDifferenceFormat = "RepeatReadingDifferenceFormat";

        /// <summary>
        /// The four ...RepeatReadingDifferenceFormat members follow the same Har, Var, Sd, Hd order
        /// as HarFormat through HDFormat above, but use mixed-case "Sd" and "Hd".
        /// </summary>
        public const string HarRepeatReadingDifferenceFormat = "HarRepeatReadingDifferenceFormat";
        /// <summary>
        /// Var member of that quartet.
        /// </summary>
        public const string VarRepeatReadingDifferenceFormat = "VarRepeatReadingDifferenceFormat";
        /// <summary>
        /// Sd member of that quartet.
        /// </summary>
        public const string SdRepeatReadingDifferenceFormat = "SdRepeatReadingDifferenceFormat";
        /// <summary>
        /// Hd member of that quartet.
        /// </summary>
        public const string HdRepeatReadingDifferenceFormat = "HdRepeatReadingDifferenceFormat";
        /// <summary>
        /// Value equals its name. MeanSquareError53554F4DFormat2 declared later is a separate
        /// string.
        /// </summary>
        public const string MeanSquareErrorEstimationFormat = "MeanSquareErrorEstimationFormat";
        /// <summary>
        /// 单角测回内重复读数较差超限
        /// </summary>
        public const string RepeatReadingDifferenceOverRunFormat = "RepeatReadingDifferenceOverRunFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string AverageRangingTimeFormat = "AverageRangingTimeFormat";
        /// <summary>
        /// Differs from MeasuredValueFormat on the next line by the leading "Average".
        /// </summary>
        public const string AverageMeasuredValueFormat = "AverageMeasuredValueFormat";
        /// <summary>
        /// Base form of the two neighbouring MeasuredValue members.
        /// </summary>
        public const string MeasuredValueFormat = "MeasuredValueFormat";
        /// <summary>
        /// Adds "ToStudy" to MeasuredValueFormat; a separate value.
        /// </summary>
        public const string MeasuredValueToStudyFormat = "MeasuredValueToStudyFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string RemainSecUntilNextMeasurementFormat = "RemainSecUntilNextMeasurementFormat";
        /// <summary>
        /// Shares its wording with ExceptionOccurredWhileSetReflectorFormat on the next line and
        /// differs only in the action named.
        /// </summary>
        public const string ExceptionOccurredWhileGetSDFormat = "ExceptionOccurredWhileGetSDFormat";
        /// <summary>
        /// Sibling of the line above.
        /// </summary>
        public const string ExceptionOccurredWhileSetReflectorFormat = "ExceptionOccurredWhileSetReflectorFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ANonNegligibleErrorHasOccurredFormat = "ANonNegligibleErrorHasOccurredFormat";
        /// <summary>
        /// 如长时间无响应，请检查该站仪器和通讯状态
        /// </summary>
        public const string CheckTSWhenContinuous = "CheckTSWhenContinuous";

        /// <summary>
        /// 设置瞄准部盘左(右)归零无响应
        /// </summary>
        public const string SetTelescopeOrientationTimesOverRun = "SetTelescopeOrientationTimesOverRun";

        /// <summary>
        /// Names keep the spelling "SigleLoof" as written. The four members form two Format and
        /// OverRun pairs, one for 2c and one for HD, and their values copy that spelling.
        /// </summary>
        public const string SigleLoofMax2cMutualDifferenceFormat = "SigleLoofMax2cMutualDifferenceFormat";
        /// <summary>
        /// HD Format member of the pair. "HD" here is upper-case, while its OverRun partner two
        /// lines down writes "Hd".
        /// </summary>
        public const string SigleLoofMaxHDMutualDifferenceFormat = "SigleLoofMaxHDMutualDifferenceFormat";
        /// <summary>
        /// OverRun partner of the 2c Format member.
        /// </summary>
        public const string SigleLoofMax2cMutualDifferenceOverRun = "SigleLoofMax2cMutualDifferenceOverRun";
        /// <summary>
        /// OverRun partner of the HD Format member, with "Hd" in mixed case, unlike "HD" in
        /// SigleLoofMaxHDMutualDifferenceFormat.
        /// </summary>
        public const string SigleLoofMaxHdMutualDifferenceOverRun = "SigleLoofMaxHdMutualDifferenceOverRun";

        /// <summary>
        /// Value equals its name, spelled with "Donnot" as in the identifier.
        /// </summary>
        public const string PleaseDonnotCloseWhileLoopStatistics = "PleaseDonnotCloseWhileLoopStatistics";
        /// <summary>
        /// Bare stem of the many ...OverRun members; its value is just those seven letters.
        /// </summary>
        public const string OverRun = "OverRun";

        /// <summary>
        /// First of four MultiLoopMax...DiffFormat members: Hd, MakeZeroHar, IndexError and Var.
        /// Each value equals its name.
        /// </summary>
        public const string MultiLoopMaxHdDiffFormat = "MultiLoopMaxHdDiffFormat";
        /// <summary>
        /// MakeZeroHar member of the quartet.
        /// </summary>
        public const string MultiLoopMaxMakeZeroHarDiffFormat = "MultiLoopMaxMakeZeroHarDiffFormat";
        /// <summary>
        /// IndexError member of the quartet.
        /// </summary>
        public const string MultiLoopMaxIndexErrorDiffFormat = "MultiLoopMaxIndexErrorDiffFormat";
        /// <summary>
        /// Var member of the quartet.
        /// </summary>
        public const string MultiLoopMaxVarDiffFormat = "MultiLoopMaxVarDiffFormat";

        /// <summary>
        /// Value equals its name, spelled "Responsed" as written.
        /// </summary>
        public const string TSHasResponsed = "TSHasResponsed";
        /// <summary>
        /// First of four coordinate-component OverRun members: N, E, Z, then SD. EOverRun differs
        /// from EastOverrunFormat declared later in both wording and case.
        /// </summary>
        public const string NOverRun = "NOverRun";
        /// <summary>
        /// E member of the set.
        /// </summary>
        public const string EOverRun = "EOverRun";
        /// <summary>
        /// Z member of the set. Z_Overrun_format declared later uses a lower-case "r" and
        /// underscores and is a separate string.
        /// </summary>
        public const string ZOverRun = "ZOverRun";
        /// <summary>
        /// SD member of the set.
        /// </summary>
        public const string SDOverRun = "SDOverRun";
        /// <summary>
        /// 只检验观测值距离或改正后平距
        /// </summary>
        public const string OnlyCheckSdOverRun = "OnlyCheckSdOverRun";

        /// <summary>
        /// Stem shared by ReadingDiffOverRunFormat two lines down and ReadingDiffOverFlow declared
        /// later.
        /// </summary>
        public const string ReadingDiff = "ReadingDiff";

        /// <summary>
        /// Format member built on ReadingDiff.
        /// </summary>
        public const string ReadingDiffOverRunFormat = "ReadingDiffOverRunFormat";

        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SidecoverOpen = "SidecoverOpen";

        /// <summary>
        /// 执行超时
        /// </summary>
        public const string ExecutionTimeOut = "ExecutionTimeOut";

        /// <summary>
        /// 执行取消
        /// </summary>
        public const string ExecutionCancel = "ExecutionCancel";


        /// <summary>
        /// 倾角补偿无效
        /// </summary>
        public const string InclinationsNotValid = "InclinationsNotValid";

        /// <summary>
        /// 全站仪执行超时,请重新完成复测
        /// </summary>
        public const string TSExecutionTimeout = "TSExecutionTimeout";


        /// <summary>
        /// 没有找到反射目标
        /// </summary>
        public const string NotTargetFound = "NotTargetFound";

        /// <summary>
        /// 读数差超限
        /// </summary>
        public const string ReadingDiffOverFlow = "ReadingDiffOverFlow";

        /// <summary>
        /// 测角超时
        /// </summary>
        public const string MeasureTimeOut = "MeasureTimeOut";

        /// <summary>
        /// 测距超限
        /// </summary>
        public const string SdOverFlow = "SdOverFlow";

        /// <summary>
        /// 仪器错误
        /// </summary>
        public const string InstrumentError = "InstrumentError";

        /// <summary>
        /// Warning counterpart of InstrumentError on the lines above; both values equal their
        /// names.
        /// </summary>
        public const string InstrumentWarning = "InstrumentWarning";

        /// <summary>
        /// Distinct from GetSDFailFormat and ExceptionOccurredWhileGetSDFormat, which write "SD" in
        /// capitals.
        /// </summary>
        public const string GetSdTimeOut = "GetSdTimeOut";

        /// <summary>
        /// 正在等待全站仪反馈
        /// </summary>
        public const string WaitingForTsResponse = "WaitingForTsResponse";
        /// <summary>
        /// 电源关闭
        /// </summary>
        public const string PowerOff = "PowerOff";

        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CommunicationIsNormal = "CommunicationIsNormal";

        /// <summary>
        /// 测距左右路偏差过大
        /// </summary>
        public const string LRSDdiffOverFlow = "LRSDdiffOverFlow";


        /// <summary>
        /// 正在旋转
        /// </summary>
        public const string Turning = "Turning";

        /// <summary>
        /// 仪器忙
        /// </summary>
        public const string TsIsBusy = "TsIsBusy";

        /// <summary>
        /// 错误码
        /// </summary>
        public const string ErrorCode = "ErrorCode";


        /// <summary>
        /// 仪器硬件故障
        /// </summary>
        public const string HardWareError = "HardWareError";

        /// <summary>
        /// 动作超时
        /// </summary>
        public const string OperationTimeOut = "OperationTimeOut";

        /// <summary>
        /// 获取角度异常
        /// </summary>
        public const string GetAngleAbormal = "GetAngleAbormal";

        /// <summary>
        /// 旋转角度超时或异常
        /// </summary>
        public const string MakePositionAbormal = "MakePositionAbormal";

        /// <summary>
        /// 获取距离异常
        /// </summary>
        public const string GetDistanceAbormal = "GetDistanceAbormal";

        /// <summary>
        /// 设置目标反射无法获取距离
        /// </summary>
        public const string SetReflectorAbormal = "SetReflectorAbormal";

        /// <summary>
        /// 获取测段标识异常
        /// </summary>
        public const string GetSectionIdAbormal = "GetSectionIdAbormal";


        /// <summary>
        /// 没有识别
        /// </summary>
        public const string IdentificationFailure = "IdentificationFailure";

        /// <summary>
        /// 执行校验
        /// </summary>
        public const string ExecutingInitializationAuthentication = "ExecutingInitializationAuthentication";


        /// <summary>
        /// 初始化操作没有执行，将无法进行测站点的设置
        /// </summary>
        public const string ExecuteInitializationAuthentication = "ExecuteInitializationAuthentication";

        /// <summary>
        /// 需要选择通讯的全站仪
        /// </summary>
        public const string NeedSelectConnectedTs = "NeedSelectConnectedTs";

        /// <summary>
        /// 全站仪正在忙，请稍候再试
        /// </summary>
        public const string TsBusyTips = "TsBusyTips";

        /// <summary>
        /// 需要先设置反射器
        /// </summary>
        public const string NeedSelectReflector = "NeedSelectReflector";

        /// <summary>
        /// 盘左旋转角度超出3度
        /// </summary>
        public const string MakePositionTimeOut = "MakePositionTimeOut";

        /// <summary>
        /// {0} 仪器倾斜超出范围，请检查仪器安置。
        /// </summary>
        public const string TsIncline = "TsIncline";

        /// <summary>
        /// 当前型号的全站仪不支持此项操作
        /// </summary>
        public const string The_current_instrument_model_does_not_support_this_operation = "The_current_instrument_model_does_not_support_this_operation";

        /// <summary>
        /// 盘左后方交会方位角
        /// </summary>
        public const string ResectionDir = "ResectionDir";

        /// <summary>
        /// 可设置坐标方位角
        /// </summary>
        public const string SetAzimuthDir = "SetAzimuthDir";

        /// <summary>
        /// 已知后视方位角
        /// </summary>
        public const string KnownBsDir = "KnownBsDir";
        /// <summary>
        /// 激光对中打开
        /// </summary>
        public const string LaserLightON = "LaserLightON";
        /// <summary>
        /// 激光对中关闭
        /// </summary>
        public const string LaserLightOFF = "LaserLightOFF";
        /// <summary>
        /// 已过期,注册方式可能发生变化
        /// </summary>
        public const string Registration_Expired = "Registration_Expired";
        /// <summary>
        /// 设置方位角成功
        /// </summary>
        public const string SetAzimuthSuccessTips = "SetAzimuthSuccessTips";
        /// <summary>
        /// 距离测量异常,无测距信号
        /// </summary>
        public const string Leica_No_Signal_On_EDM = "Leica_No_Signal_On_EDM";
        /// <summary>
        /// “两次精读较差或检查非线性”错误
        /// </summary>
        public const string SouthNS10Error = "SouthNS10Error";
        /// <summary>
        /// 温度气压传感器连接失败
        /// </summary>
        public const string TemperatureAndPressureSensorConnectionFailed = "TemperatureAndPressureSensorConnectionFailed";
        /// <summary>
        /// 雨量计连接失败
        /// </summary>
        public const string RainGaugeConnectionFailed = "RainGaugeConnectionFailed";
        /// <summary>
        /// 视频流中断
        /// </summary>
        public const string VideoStreamInterruption = "VideoStreamInterruption";
        /// <summary>
        /// 仪器已断连
        /// </summary>
        public const string TheInstrumentHasBeenDisconnected = "TheInstrumentHasBeenDisconnected";
        /// <summary>
        /// 仪器未连接
        /// </summary>
        public const string TheInstrumentIsNotConnected = "TheInstrumentIsNotConnected";
        /// <summary>
        /// 上一次操作没有完成
        /// </summary>
        public const string LastOperationWasNotCompleted = "LastOperationWasNotCompleted";
        /// <summary>
        /// 获取仪器id失败
        /// </summary>
        public const string GetInstrumentIDFail = "GetInstrumentIDFail";
        /// <summary>
        /// 输入仪器id
        /// </summary>
        public const string InputInstrumentId = "InputInstrumentId";
        /// <summary>
        /// 仪器开启推流失败
        /// </summary>
        public const string InstrumentFailedToOpenStreamingMedia = "InstrumentFailedToOpenStreamingMedia";
        /// <summary>
        /// 正在开启视频推流
        /// </summary>
        public const string StartingVideoStreaming = "StartingVideoStreaming";
        /// <summary>
        /// 开启视频流失败
        /// </summary>
        public const string FailedToOpenStreamingMedia = "FailedToOpenStreamingMedia";
        /// <summary>
        /// 点击完成转角
        /// </summary>
        public const string FinishTurn = "FinishTurn";
        /// <summary>
        /// 下一个目标点
        /// </summary>
        public const string Next = "Next";
        /// <summary>
        /// 点击图像靶上角，并“确定”，再点“下一个目标点”
        /// </summary>
        public const string ClickOnTheCornerOfTheImageConfirmAndThenClickNext = "ClickOnTheCornerOfTheImageConfirmAndThenClickNext";
        /// <summary>
        /// 转动摄像镜头至目标点，“确认”，点击“下一个目标点”
        /// </summary>
        public const string RotateThCameraLensToTheTargetPointConfirmAndClickNext = "RotateThCameraLensToTheTargetPointConfirmAndClickNext";
        /// <summary>
        /// 校准
        /// </summary>
        public const string Calibration = "Calibration";
        /// <summary>
        /// 测量完成
        /// </summary>
        public const string MeasurementComplete = "MeasurementComplete";
        /// <summary>
        /// 平均中数
        /// </summary>
        public const string AvgCenter = "AvgCenter";
        /// <summary>
        /// 后方交汇
        /// </summary>
        public const string BackCalculation = "BackCalculation";
        /// <summary>
        /// 选择多点,双击结束选择
        /// </summary>
        public const string SelectMultiplePointsDoubleClickToFinish = "SelectMultiplePointsDoubleClickToFinish";
        /// <summary>
        /// 请设置测站名
        /// </summary>
        public const string PleaseFillStationName = "PleaseFillStationName";
        /// <summary>
        /// 没有选择参与计算的已知点或至少两个控制点
        /// </summary>
        public const string CannotLessTwoPoints = "CannotLessTwoPoints";
        /// <summary>
        /// 后方交会
        /// </summary>
        public const string Resection = "Resection";
        /// <summary>
        /// 单点定向
        /// </summary>
        public const string SinglePointOrientation = "SinglePointOrientation";
        /// <summary>
        /// 四等
        /// </summary>
        public const string Grade4 = "Grade4";
        /// <summary>
        /// 迭代次数
        /// </summary>
        public const string IterationTimesTitle = "IterationTimesTitle";
        /// <summary>
        /// 所有测站已完成，正在进行循环计算
        /// </summary>
        public const string All_measurement_stations_have_been_completed_and_cycle_calculation_is_being_carried_out = "All_measurement_stations_have_been_completed_and_cycle_calculation_is_being_carried_out";
        /// <summary>
        /// 南方全站仪
        /// </summary>
        public const string SouthIControl = "SouthIControl";
        /// <summary>
        /// 当前竖向偏移量(mm)
        /// </summary>
        public const string CurrentOffsetMmHeader = "CurrentOffsetMmHeader";
        /// <summary>
        /// 平面方程系数
        /// </summary>
        public const string Plane_equation_coefficient = "Plane_equation_coefficient";
        /// <summary>
        /// 本次收敛值
        /// </summary>
        public const string This_convergence = "This_convergence";
        /// <summary>
        /// 设置远程端口失败
        /// </summary>
        public const string Setting_remote_port_failed = "Setting_remote_port_failed";
        /// <summary>
        /// 仪器正在连接中,请勿再次连接
        /// </summary>
        public const string The_instrument_is_being_connected_please_do_not_connect_again = "The_instrument_is_being_connected_please_do_not_connect_again";
        /// <summary>
        /// 度盘转向值(dms)
        /// </summary>
        public const string Steering_value_of_the_dial_header = "Steering_value_of_the_dial_header";
        /// <summary>
        /// 最大变化累积(dE,dN,M)
        /// </summary>
        public const string Maximum_cumulative_rate_of_change_header = "Maximum_cumulative_rate_of_change_header";
        /// <summary>
        /// 倾角x:{0}秒，y:{1}秒
        /// </summary>
        public const string GetTiltAngleFormat = "GetTiltAngleFormat";
        /// <summary>
        /// 发送失败
        /// </summary>
        public const string SendFailed = "SendFailed";
        /// <summary>
        /// 单测回测量值
        /// </summary>
        public const string Single_measurement_value_title = "Single_measurement_value_title";
        /// <summary>
        /// 数据通道
        /// </summary>
        public const string DataChannel957F5EA6 = "DataChannel957F5EA6";
        /// <summary>
        /// 学习点解算前近似坐标
        /// </summary>
        public const string Learning_point_approximate_coordinates_before_calculation_format = "Learning_point_approximate_coordinates_before_calculation_format";
        /// <summary>
        /// 值/mm
        /// </summary>
        public const string ValueMm = "ValueMm";
        /// <summary>
        /// 累计变化量dZ(mm)
        /// </summary>
        public const string Cumulative_change_dZ_mm = "Cumulative_change_dZ_mm";
        /// <summary>
        /// 累积变化量(dms)
        /// </summary>
        public const string CumulativeHarSec = "CumulativeHarSec";
        /// <summary>
        /// 计算累计变化量
        /// </summary>
        public const string Calculate_the_cumulative_change_amount = "Calculate_the_cumulative_change_amount";
        /// <summary>
        /// 角部平差近似值
        /// </summary>
        public const string Approximate_value_of_angle_parameter = "Approximate_value_of_angle_parameter";
        /// <summary>
        /// 时间未设置
        /// </summary>
        public const string TimeNoSetTask = "TimeNoSetTask";
        /// <summary>
        /// {0}已经有之前周期的测站数据，请检查该点前面的周期是否漏测
        /// </summary>
        public const string LastDataOfPeroidAtDataBaseFormat = "LastDataOfPeroidAtDataBaseFormat";
        /// <summary>
        /// 改正数/mm
        /// </summary>
        public const string CorrectionMm = "CorrectionMm";
        /// <summary>
        /// 验前单位权
        /// </summary>
        public const string Prior_unit_weight = "Prior_unit_weight";
        /// <summary>
        /// 环境气象条件
        /// </summary>
        public const string Weather = "Weather";
        /// <summary>
        /// 该周期无数据无法计算
        /// </summary>
        public const string PeroidDataNoCalculateFormat = "PeroidDataNoCalculateFormat";
        /// <summary>
        /// 保护罩未连接
        /// </summary>
        public const string Protective_cover_not_connected = "Protective_cover_not_connected";
        /// <summary>
        /// 测站高(M)
        /// </summary>
        public const string Station_height_m_header = "Station_height_m_header";
        /// <summary>
        /// N累计变化量(mm)
        /// </summary>
        public const string Cumulative_change_of_N = "Cumulative_change_of_N";
        /// <summary>
        /// 最后一次收到数据时间
        /// </summary>
        public const string Last_time_data_was_received_title = "Last_time_data_was_received_title";
        /// <summary>
        /// 测回统计数据
        /// </summary>
        public const string Marking_Round_statistics_data = "Marking_Round_statistics_data";
        /// <summary>
        /// 监测点状态
        /// </summary>
        public const string MonitorPointStateHeader = "MonitorPointStateHeader";
        /// <summary>
        /// 导出失败,原因{0}
        /// </summary>
        public const string ExportFailedFormat = "ExportFailedFormat";
        /// <summary>
        /// 验后单位权中误差
        /// </summary>
        public const string Mean_square_error_of_posterior_unit_weight = "Mean_square_error_of_posterior_unit_weight";
        /// <summary>
        /// 测量失败
        /// </summary>
        public const string MeasureFailed = "MeasureFailed";
        /// <summary>
        /// 本次超限
        /// </summary>
        public const string This_time_exceeding_the_limit = "This_time_exceeding_the_limit";
        /// <summary>
        /// 水平角偏差(″)
        /// </summary>
        public const string HorizontalAngleError = "HorizontalAngleError";
        /// <summary>
        /// 第N个循环
        /// </summary>
        public const string Loop = "Loop";
        /// <summary>
        /// 最大迭代次数
        /// </summary>
        public const string Maximum_number_of_iterations_Title = "Maximum_number_of_iterations_Title";
        /// <summary>
        /// 获取设备信息
        /// </summary>
        public const string Obtain_device_information = "Obtain_device_information";
        /// <summary>
        /// 修正参数缩影：{0}
        /// </summary>
        public const string Parameter_correction_matrix_format = "Parameter_correction_matrix_format";
        /// <summary>
        /// 任务未启动，取消重连
        /// </summary>
        public const string Task_not_started_cancel_reconnection = "Task_not_started_cancel_reconnection";
        /// <summary>
        /// 添加定时发送失败，请检查设备型号及当前设备状态
        /// </summary>
        public const string Adding_scheduled_sending_failed_please_check_the_device_model_and_current_device_status = "Adding_scheduled_sending_failed_please_check_the_device_model_and_current_device_status";
        /// <summary>
        /// 请输入监测点名(点名必须填写)
        /// </summary>
        public const string PointNameMustBeSet = "PointNameMustBeSet";
        /// <summary>
        /// 设置成功
        /// </summary>
        public const string SuccessSet = "SuccessSet";
        /// <summary>
        /// Z闭合差(″)
        /// </summary>
        public const string AzimuthClosureErrorSec = "AzimuthClosureErrorSec";
        /// <summary>
        /// 边长(m)
        /// </summary>
        public const string Edge_length_m = "Edge_length_m";
        /// <summary>
        /// 通讯恢复,继续搜索{0}
        /// </summary>
        public const string Communication_restored_continue_searching_format = "Communication_restored_continue_searching_format";
        /// <summary>
        /// 警告
        /// </summary>
        public const string Warning = "Warning";
        /// <summary>
        /// 状态{0}没有处理操作
        /// </summary>
        public const string State_not_handle_action_format = "State_not_handle_action_format";
        /// <summary>
        /// 设置测距{0}次数超限。
        /// </summary>
        public const string MeasureReCountOverrunFormat = "MeasureReCountOverrunFormat";
        /// <summary>
        /// 只能计算单闭合导线和附合导线，网型导线不适用
        /// </summary>
        public const string Can_only_calculate_closed_wires_and_attached_wires_not_applicable_to_wire_networks = "Can_only_calculate_closed_wires_and_attached_wires_not_applicable_to_wire_networks";
        /// <summary>
        /// 测回数必须大于1
        /// </summary>
        public const string The_number_of_Round_must_be_greater_than_1 = "The_number_of_Round_must_be_greater_than_1";
        /// <summary>
        /// 观测{0}日期
        /// </summary>
        public const string DateObserve = "DateObserve";
        /// <summary>
        /// {0}控制点
        /// </summary>
        public const string ControlPoint = "ControlPoint";
        /// <summary>
        /// 监测人员
        /// </summary>
        public const string Monitoring_personnel_title = "Monitoring_personnel_title";
        /// <summary>
        /// 已连接MQTT服务器{0}
        /// </summary>
        public const string Connected_to_MQTT_server_format = "Connected_to_MQTT_server_format";
        /// <summary>
        /// 目标为反射片或无棱镜，已自动暂停
        /// </summary>
        public const string The_target_is_a_reflective_sheet_or_no_prism_automatically_paused = "The_target_is_a_reflective_sheet_or_no_prism_automatically_paused";
        /// <summary>
        /// 已经成功另存为{0}
        /// </summary>
        public const string Successfully_saved_as_format = "Successfully_saved_as_format";
        /// <summary>
        /// 坐标值(m)
        /// </summary>
        public const string CoordinateValue = "CoordinateValue";
        /// <summary>
        /// Z累计变化量(″)
        /// </summary>
        public const string Z_cumulative_change_amount = "Z_cumulative_change_amount";
        /// <summary>
        /// 测试成功,{0}
        /// </summary>
        public const string Test_successful_format = "Test_successful_format";
        /// <summary>
        /// 尝试查找上一个周期
        /// </summary>
        public const string Searching_for_the_previous_cycle = "Searching_for_the_previous_cycle";
        /// <summary>
        /// 必须填写测站名
        /// </summary>
        public const string Station_name_must_be_filled_in = "Station_name_must_be_filled_in";
        /// <summary>
        /// 基准期竖直角(dms)
        /// </summary>
        public const string Reference_period_Har = "Reference_period_Har";
        /// <summary>
        /// 数据质量统计表
        /// </summary>
        public const string Data_Quality_Statistics_Table = "Data_Quality_Statistics_Table";
        /// <summary>
        /// 拟合差(mm)
        /// </summary>
        public const string Fitting_difference_mm = "Fitting_difference_mm";
        /// <summary>
        /// 测量成功
        /// </summary>
        public const string MeasureSuccess = "MeasureSuccess";
        /// <summary>
        /// 平均斜距(m)
        /// </summary>
        public const string AvageSlopeDistanceM = "AvageSlopeDistanceM";
        /// <summary>
        /// 读数次数溢出仍未取到稳定值:{0}
        /// </summary>
        public const string Reading_times_overflow_still_cannot_obtain_a_stable_value_format = "Reading_times_overflow_still_cannot_obtain_a_stable_value_format";
        /// <summary>
        /// 调整
        /// </summary>
        public const string Adjustment = "Adjustment";
        /// <summary>
        /// 驱动位置
        /// </summary>
        public const string Drive_position = "Drive_position";
        /// <summary>
        /// 倒镜测量
        /// </summary>
        public const string Inverted_scope_measurement = "Inverted_scope_measurement";
        /// <summary>
        /// 状况/环境条件
        /// </summary>
        public const string Operating_condition_title = "Operating_condition_title";
        /// <summary>
        /// 测站参数{0}没有输入完整
        /// </summary>
        public const string Station_parameters_must_be_filled_in = "Station_parameters_must_be_filled_in";
        /// <summary>
        /// 标准帧
        /// </summary>
        public const string StandardFrame = "StandardFrame";
        /// <summary>
        /// 单点多周期当前变化量
        /// </summary>
        public const string Single_point_multi_cycle_current_change_amount = "Single_point_multi_cycle_current_change_amount";
        /// <summary>
        /// 服务器返回:{0}
        /// </summary>
        public const string Server_return_format = "Server_return_format";
        /// <summary>
        /// 作业期{0}数据突变统计
        /// </summary>
        public const string Task_period_Data_mutation_statistics_format = "Task_period_Data_mutation_statistics_format";
        /// <summary>
        /// 零方向差(度/分/秒)
        /// </summary>
        public const string Zero_angle_difference_sec = "Zero_angle_difference_sec";
        /// <summary>
        /// 棱镜高(m)
        /// </summary>
        public const string TargetHegiht = "TargetHegiht";
        /// <summary>
        /// 天顶角(度(°))
        /// </summary>
        public const string ZenithAngle = "ZenithAngle";
        /// <summary>
        /// 上一次对保护罩操作未完成。{0}
        /// </summary>
        public const string The_previous_operation_on_the_protective_cover_was_not_completed_format = "The_previous_operation_on_the_protective_cover_was_not_completed_format";
        /// <summary>
        /// 请重新设置目标反射片.{0}
        /// </summary>
        public const string Please_reset_the_point_reflector_format = "Please_reset_the_point_reflector_format";
        /// <summary>
        /// 累计变化量dE(毫米)
        /// </summary>
        public const string CumulativedEMm = "CumulativedEMm";
        /// <summary>
        /// 监测点组{0}没有设置
        /// </summary>
        public const string PointTeamNoSet = "PointTeamNoSet";
        /// <summary>
        /// 16进制收发功率控制
        /// </summary>
        public const string Hexadecimal_transmission_and_reception_power_control = "Hexadecimal_transmission_and_reception_power_control";
        /// <summary>
        /// 登陆失败:{0}
        /// </summary>
        public const string LoginFailedFormat = "LoginFailedFormat";
        /// <summary>
        /// 输出数据...
        /// </summary>
        public const string OutputDataIng = "OutputDataIng";
        /// <summary>
        /// 坐标基准
        /// </summary>
        public const string Coordinate_Datum = "Coordinate_Datum";
        /// <summary>
        /// 当前水平任务分区搜索次数
        /// </summary>
        public const string Current_Horizontal_Partition_Search_Times = "Current_Horizontal_Partition_Search_Times";
        /// <summary>
        /// 累计变化量dZ(毫米)
        /// </summary>
        public const string CumulativedZ = "CumulativedZ";
        /// <summary>
        /// 内部错误：PortStatusManager不能为Null
        /// </summary>
        public const string Internal_error_PortStatus_Manager_cannot_be_null = "Internal_error_PortStatus_Manager_cannot_be_null";
        /// <summary>
        /// 请选择X轴的朝向
        /// </summary>
        public const string Select_X_axis_direction_title = "Select_X_axis_direction_title";
        /// <summary>
        /// (标准版)
        /// </summary>
        public const string Standard_version = "Standard_version";
        /// <summary>
        /// Value equals its name; FailedReadFormat and FailOnReadFailFormat are separate strings.
        /// </summary>
        public const string ReadTheFileErrorFormat = "ReadTheFileErrorFormat";
        /// <summary>
        /// 过滤的点：{0}
        /// </summary>
        public const string Filt_point = "Filt_point";
        /// <summary>
        /// 闭合差表
        /// </summary>
        public const string ClosureErrorTable = "ClosureErrorTable";
        /// <summary>
        /// 时间以月、年、日格式
        /// </summary>
        public const string MonthYearDayFormat = "MonthYearDayFormat";
        /// <summary>
        /// 每个目标点第{0}次搜索
        /// </summary>
        public const string Each_Target_format = "Each_Target_format";
        /// <summary>
        /// 累计变化量(mm)
        /// </summary>
        public const string Cumulative_change_amount_mm = "Cumulative_change_amount_mm";
        /// <summary>
        /// 任务遥控器还没有初始化，请设置任务遥控器
        /// </summary>
        public const string The_task_remote_controller_has_not_been_initialized_set_up_the_task_remote_controller = "The_task_remote_controller_has_not_been_initialized_set_up_the_task_remote_controller";
        /// <summary>
        /// 后视点Z(m)
        /// </summary>
        public const string BaseZ = "BaseZ";
        /// <summary>
        /// 没有设置拟合参数
        /// </summary>
        public const string No_fitting_parameters_set = "No_fitting_parameters_set";
        /// <summary>
        /// 测量基准期第{0}测回与第{1}测回超范围，请检查测站是否移动过横轴是否晃动
        /// </summary>
        public const string MeasureDistanceAtTheRoundOfPeroidFormat = "MeasureDistanceAtTheRoundOfPeroidFormat";
        /// <summary>
        /// 单位权方法
        /// </summary>
        public const string Unit_Weight_method_title = "Unit_Weight_method_title";
        /// <summary>
        /// 竖直角 (dms)
        /// </summary>
        public const string VerticalAngleTitle = "VerticalAngleTitle";
        /// <summary>
        /// 权缩影:{0}
        /// </summary>
        public const string WeightMatrixTitle = "WeightMatrixTitle";
        /// <summary>
        /// {0}正在导出.. 
        /// </summary>
        public const string ExportIngThePeroidDataFormat = "ExportIngThePeroidDataFormat";
        /// <summary>
        /// 平面
        /// </summary>
        public const string Plane = "Plane";
        /// <summary>
        /// 水平搜索范围：{0}
        /// </summary>
        public const string Horizontal_Range_format = "Horizontal_Range_format";
        /// <summary>
        /// 基准期与检核期同一点不同测站计算出的的距离差值
        /// </summary>
        public const string Distances_between_point_at_base_peroid_and_check_period_format = "Distances_between_point_at_base_peroid_and_check_period_format";
        /// <summary>
        /// 推断_dm
        /// </summary>
        public const string Infer_delta_m = "Infer_delta_m";
        /// <summary>
        /// 仪器未连接
        /// </summary>
        public const string The_instrument_is_not_connected = "The_instrument_is_not_connected";
        /// <summary>
        /// 源测站或起算点
        /// </summary>
        public const string Source_station_or_starting_point = "Source_station_or_starting_point";
        /// <summary>
        /// 站:{0}对应的仪器未连接
        /// </summary>
        public const string Instrument_corresponding_to_station_is_not_connected_format = "Instrument_corresponding_to_station_is_not_connected_format";
        /// <summary>
        /// 导出完成
        /// </summary>
        public const string Export_completed = "Export_completed";
        /// <summary>
        /// 继承后Accdn(mm)
        /// </summary>
        public const string Accumulated_dN_after_inheritance = "Accumulated_dN_after_inheritance";
        /// <summary>
        /// 调整值(dms)
        /// </summary>
        public const string AdjustmentValueDMS = "AdjustmentValueDMS";
        /// <summary>
        /// 变化速率(mm/d)base{0}
        /// </summary>
        public const string Rate_of_change_mm_per_day = "Rate_of_change_mm_per_day";
        /// <summary>
        /// 平均竖直角(dms)
        /// </summary>
        public const string Har_avg_dms = "Har_avg_dms";
        /// <summary>
        /// 任务遥控器动态库丢失{0}
        /// </summary>
        public const string Task_remote_controller_DLL_lost_format = "Task_remote_controller_DLL_lost_format";
        /// <summary>
        /// 天顶距观测值(度(°))
        /// </summary>
        public const string Zenith_angle_observation_value_deg = "Zenith_angle_observation_value_deg";
        /// <summary>
        /// 确定要删除吗？删除后数据不能被恢复!
        /// </summary>
        public const string Confirm_After_deletion_the_data_cannot_be_recovered = "Confirm_After_deletion_the_data_cannot_be_recovered";
        /// <summary>
        /// 选权方法
        /// </summary>
        public const string Method_of_determining_weight = "Method_of_determining_weight";
        /// <summary>
        /// 请选择一个配置
        /// </summary>
        public const string Must_select_a_setting = "Must_select_a_setting";
        /// <summary>
        /// 获取错误信息失败
        /// </summary>
        public const string Failed_to_obtain_error_message = "Failed_to_obtain_error_message";
        /// <summary>
        /// 正在搜索
        /// </summary>
        public const string During_searching = "During_searching";
        /// <summary>
        /// 仪器：{0}未连接或正在被占用
        /// </summary>
        public const string The_instrument_is_not_connected_or_is_currently_occupied_format = "The_instrument_is_not_connected_or_is_currently_occupied_format";
        /// <summary>
        /// 推荐用于稳定取舍的控制点
        /// </summary>
        public const string Proposed_stable_adjustment_control_points = "Proposed_stable_adjustment_control_points";
        /// <summary>
        /// 位移基准量(mm)
        /// </summary>
        public const string Displacement_reference_quantity_mm = "Displacement_reference_quantity_mm";
        /// <summary>
        /// 方程个数
        /// </summary>
        public const string Number_of_equations = "Number_of_equations";
        /// <summary>
        /// 当前dz(mm)
        /// </summary>
        public const string CurrentdZ = "CurrentdZ";
        /// <summary>
        /// 转角误差({0}″)
        /// </summary>
        public const string TurnError = "TurnError";
        /// <summary>
        /// 收到错误的帧
        /// </summary>
        public const string Received_error_frame = "Received_error_frame";
        /// <summary>
        /// 存在{0}级别更高的任务正在使用仪器
        /// </summary>
        public const string Exist_higher_priority_task_use_the_isntrument_format = "Exist_higher_priority_task_use_the_isntrument_format";
        /// <summary>
        /// 多点同周期本次变化量(单位：mm)
        /// </summary>
        public const string Multiple_points_multiple_cycles_this_change_amount = "Multiple_points_multiple_cycles_this_change_amount";
        /// <summary>
        /// 设置反射器异常{0}
        /// </summary>
        public const string SetReflectorErrorFormat = "SetReflectorErrorFormat";
        /// <summary>
        /// 作业期{0}正在连接保护罩
        /// </summary>
        public const string ProtectCoverConnectingFormat = "ProtectCoverConnectingFormat";
        /// <summary>
        /// 更新失败
        /// </summary>
        public const string FailedUpdate = "FailedUpdate";
        /// <summary>
        /// 数据接收:{0}
        /// </summary>
        public const string DataReceiveTitle = "DataReceiveTitle";
        /// <summary>
        /// 大气折射率
        /// </summary>
        public const string Atmospheric_refractive_index = "Atmospheric_refractive_index";
        /// <summary>
        /// 验证失败
        /// </summary>
        public const string AdjustmentFailed = "AdjustmentFailed";
        /// <summary>
        /// 整体搜索次数为{0}，超出上限，结束搜索
        /// </summary>
        public const string Overall_search_frequency_format = "Overall_search_frequency_format";
        /// <summary>
        /// 等待复测时机中...
        /// </summary>
        public const string Waiting_for_retest_timing = "Waiting_for_retest_timing";
        /// <summary>
        /// 时间间隔必须大于1分钟
        /// </summary>
        public const string The_time_interval_must_be_greater_than_1_minute = "The_time_interval_must_be_greater_than_1_minute";
        /// <summary>
        /// 测角中误差(″)
        /// </summary>
        public const string Mean_square_error_in_angle_measurement_sec = "Mean_square_error_in_angle_measurement_sec";
        /// <summary>
        /// 拟合似圆失败
        /// </summary>
        public const string Fitting_circle_failed = "Fitting_circle_failed";
        /// <summary>
        /// 当前保护罩已经关闭了
        /// </summary>
        public const string The_protective_cover_is_closed = "The_protective_cover_is_closed";
        /// <summary>
        /// Differs from PreviousObserveHeader, Previous_observation_values and
        /// Previous_observation_title, each of which is its own value.
        /// </summary>
        public const string PreviousObserve = "PreviousObserve";
        /// <summary>
        /// 和{0}全站仪设置点参数夹点必须都是全站仪坐标系
        /// </summary>
        public const string Point_parameter_must_be_filled_in = "Point_parameter_must_be_filled_in";
        /// <summary>
        /// 后视点未选择
        /// </summary>
        public const string BacksightSelectPlease = "BacksightSelectPlease";
        /// <summary>
        /// 断连
        /// </summary>
        public const string Disconnect = "Disconnect";
        /// <summary>
        /// 上期观测值
        /// </summary>
        public const string Previous_observation_values = "Previous_observation_values";
        /// <summary>
        /// 重新测量转角！
        /// </summary>
        public const string Turn_around_again = "Turn_around_again";
        /// <summary>
        /// 序号
        /// </summary>
        public const string Serial_number = "Serial_number";
        /// <summary>
        /// 使用其他任务的参考坐标
        /// </summary>
        public const string Use_reference_coordinates_from_other_tasks = "Use_reference_coordinates_from_other_tasks";
        /// <summary>
        /// Accum dE(mm)
        /// </summary>
        public const string Cumulative_change_in_E = "Cumulative_change_in_E";
        /// <summary>
        /// 传感器未配置通讯协议
        /// </summary>
        public const string The_sensor_is_not_configured_with_a_communication_protocol = "The_sensor_is_not_configured_with_a_communication_protocol";

        /// <summary>
        /// Value equals its name. Approximate_adjustment_of_the_elevation_of_the_conductor_triangle
        /// declared later starts with the same words but is a longer, separate string.
        /// </summary>
        public const string Approximate_adjustment = "Approximate_adjustment";
        /// <summary>
        /// 定期检查启动{0}
        /// </summary>
        public const string Periodic_inspection_of_startup_fomrat = "Periodic_inspection_of_startup_fomrat";
        /// <summary>
        /// 保存失败:{0}
        /// </summary>
        public const string FailedSaveFormat = "FailedSaveFormat";
        /// <summary>
        /// 气压超出范围
        /// </summary>
        public const string Air_pressure_exceeds_the_range = "Air_pressure_exceeds_the_range";
        /// <summary>
        /// {0}天监测 本次变化量
        /// </summary>
        public const string PauseByUserFormat = "PauseByUserFormat";
        /// <summary>
        /// 导线三角高程计算表
        /// </summary>
        public const string Calculation_Table_for_Triangular_Elevation_of_Wires = "Calculation_Table_for_Triangular_Elevation_of_Wires";
        /// <summary>
        /// 开启任务查询服务
        /// </summary>
        public const string Task_Controller_Query_Server = "Task_Controller_Query_Server";
        /// <summary>
        /// 仪器是开机状态或可以开始测量
        /// </summary>
        public const string The_instrument_is_either_turned_on_or_ready_to_start_measuring = "The_instrument_is_either_turned_on_or_ready_to_start_measuring";
        /// <summary>
        /// {0}似圆拟合差(Mn)
        /// </summary>
        public const string InsertThisBlanchDataToThePeroid = "InsertThisBlanchDataToThePeroid";
        /// <summary>
        /// 连接
        /// </summary>
        public const string Connect = "Connect";
        /// <summary>
        /// BUG!!!发现错误位置：BaseSingleStManagerial.SetReflectorAndOnSD{0}:{1}
        /// </summary>
        public const string BUG_occurred_located_at_BaseSingleStManagerial_SetReflectorAndOnSD = "BUG_occurred_located_at_BaseSingleStManagerial_SetReflectorAndOnSD";
        /// <summary>
        /// 继承前Accdn(mm)
        /// </summary>
        public const string Accumulated_dN_before_inheritance = "Accumulated_dN_before_inheritance";
        /// <summary>
        /// 正在导出{0}周期数据... 
        /// </summary>
        public const string ExportIng = "ExportIng";
        /// <summary>
        /// 平距(dms)
        /// </summary>
        public const string HorizontalDistanceValueFormat = "HorizontalDistanceValueFormat";
        /// <summary>
        /// Value equals its name. FillLastPeriod declared later is a separate string.
        /// </summary>
        public const string Fill_the_reference_period = "Fill_the_reference_period";
        /// <summary>
        /// 多点单周期-{0}角周期
        /// </summary>
        public const string Multi_point_siWaiting_for_the_instrument_to_rebootngle_cycle = "Multi_point_siWaiting_for_the_instrument_to_rebootngle_cycle";
        /// <summary>
        /// 多点单周期
        /// </summary>
        public const string Multi_point_single_cycle = "Multi_point_single_cycle";
        /// <summary>
        /// 报告：多点单周期（统计几何量变化的范围）
        /// </summary>
        public const string Multiple_point_single_cycle_report_2 = "Multiple_point_single_cycle_report_2";
        /// <summary>
        /// 水平角变化量（dms）
        /// </summary>
        public const string Horizontal_angle_mutation_deg = "Horizontal_angle_mutation_deg";
        /// <summary>
        /// 合格
        /// </summary>
        public const string Pass = "Pass";
        /// <summary>
        /// 距离测量中误差(毫米)
        /// </summary>
        public const string Mean_square_error_in_distance_measurement_mm = "Mean_square_error_in_distance_measurement_mm";
        /// <summary>
        /// 不存在路径
        /// </summary>
        public const string NotExistsPath = "NotExistsPath";
        /// <summary>
        /// pass/UnPass
        /// </summary>
        public const string Pass_or_fail = "Pass_or_fail";
        /// <summary>
        /// 转角异常,仪器转角{0}与设定转角{1}不吻合，转角误差:{2}
        /// </summary>
        public const string RotateErrorAndPositionNotReachFormat = "RotateErrorAndPositionNotReachFormat";
        /// <summary>
        /// 没有选择任务
        /// </summary>
        public const string NoSelectProject = "NoSelectProject";
        /// <summary>
        /// 没有发现{0}/0x{1:x2}通道返回内容
        /// </summary>
        public const string NoChannelErrorReceive52305E27 = "NoChannelErrorReceive52305E27";
        /// <summary>
        /// 基准期测站设置流程已被关闭,操作待完成!
        /// </summary>
        public const string The_setting_process_has_been_closed = "The_setting_process_has_been_closed";
        /// <summary>
        /// 基准期没有进行周期统计
        /// </summary>
        public const string No_cycle_statistics_were_conducted_for_the_benchmark_cycle = "No_cycle_statistics_were_conducted_for_the_benchmark_cycle";
        /// <summary> 
        /// 净空收敛本次收敛值：
        /// </summary>
        public const string Net_clearance_convergence_point = "Net_clearance_convergence_point";
        /// <summary>
        /// 作业期{0}已经有{1}的测站数据，该批数据不保存
        /// </summary>
        public const string ThePeriodExistStationDataAndNotSaveTheBanchOfDataFormat = "ThePeriodExistStationDataAndNotSaveTheBanchOfDataFormat";
        /// <summary>
        /// 测记状态不明确
        /// </summary>
        public const string Measurement_status_uncertain = "Measurement_status_uncertain";
        /// <summary>
        /// 电源模块关机
        /// </summary>
        public const string Power_module_shutdown = "Power_module_shutdown";
        /// <summary>
        /// 本次变化量dN(毫米)
        /// </summary>
        public const string This_change_amount_dN_mm = "This_change_amount_dN_mm";
        /// <summary>
        /// 高程
        /// </summary>
        public const string Height = "Height";
        /// <summary>
        /// 平面位移量(mm)
        /// </summary>
        public const string PlaneDisplacementMm = "PlaneDisplacementMm";
        /// <summary>
        /// 添加成功发送配置
        /// </summary>
        public const string SuccessSendAdd5B9A65F6 = "SuccessSendAdd5B9A65F6";
        /// <summary>
        /// 竖直角观测值(dms)
        /// </summary>
        public const string HarMeasurementDMS = "HarMeasurementDMS";
        /// <summary>
        /// 基准期的测量条件存在问题
        /// </summary>
        public const string BasePeriodMayExistProblemOnTheTestConditionFormat = "BasePeriodMayExistProblemOnTheTestConditionFormat";
        /// <summary>
        /// 该批数据已经保存
        /// </summary>
        public const string SaveDataToThePeroidFormat = "SaveDataToThePeroidFormat";
        /// <summary>
        /// 雨量数据合格，它的中误差为{0}，超过了2倍中误差已将该数据去除
        /// </summary>
        public const string RainfallMeanSquareErrorOverFlowFormat = "RainfallMeanSquareErrorOverFlowFormat";
        /// <summary>
        /// 本次(V2-V1)sec
        /// </summary>
        public const string ThisVarSec = "ThisVarSec";
        /// <summary>
        /// 学习点获取失败
        /// </summary>
        public const string StudyPointFailedGet = "StudyPointFailedGet";
        /// <summary>
        /// 设置本地端口失败
        /// </summary>
        public const string LocalPortFailedSet = "LocalPortFailedSet";
        /// <summary>
        /// 任务正在运行
        /// </summary>
        public const string The_task_has_been_Running = "The_task_has_been_Running";
        /// <summary>
        /// 读取失败，重试次数：{0}
        /// </summary>
        public const string FailedReadFormat = "FailedReadFormat";
        /// <summary>
        /// 无法保证精度，请检查水准器是否已经调平
        /// </summary>
        public const string Accuracy_cannot_be_guaranteed_please_check_if_the_bubble_has_been_adjusted = "Accuracy_cannot_be_guaranteed_please_check_if_the_bubble_has_been_adjusted";
        /// <summary>
        /// 平距(mm)
        /// </summary>
        public const string HorizontalDistanceMm = "HorizontalDistanceMm";
        /// <summary>
        /// 未知前视点数量
        /// </summary>
        public const string UnknownPointCountTitle = "UnknownPointCountTitle";
        /// <summary>
        /// 必须已经设置好测量站
        /// </summary>
        public const string Measurement_station_must_be_set_up = "Measurement_station_must_be_set_up";
        /// <summary>
        /// 两者选其一
        /// </summary>
        public const string Must_choose_a_format = "Must_choose_a_format";
        /// <summary>
        /// 对偏心改正
        /// </summary>
        public const string Use_eccentricity_correction = "Use_eccentricity_correction";
        /// <summary>
        /// 对向观测平距均值：dH_mean(m)
        /// </summary>
        public const string Opposite_DH_mean = "Opposite_DH_mean";
        /// <summary>
        /// 设置水平角{0}成功
        /// </summary>
        public const string SuccessAngleSet = "SuccessAngleSet";
        /// <summary>
        /// 比对站：
        /// </summary>
        public const string CompareStation = "CompareStation";
        /// <summary>
        /// 正在执行测量任务
        /// </summary>
        public const string During_the_execution_of_measurement_tasks = "During_the_execution_of_measurement_tasks";
        /// <summary>
        /// 本次变化量dE={0}mm
        /// </summary>
        public const string Current3 = "Current3";
        /// <summary>
        /// 添加定时上传至FTP成功：
        /// </summary>
        public const string Sample5 = "Sample5";
        /// <summary>
        /// 仪器正在执行某个任务，更新失败:{0}
        /// </summary>
        public const string Instrument_is_executing_a_task_update_failed_format = "Instrument_is_executing_a_task_update_failed_format";
        /// <summary>
        /// 服务器{0}连接失败
        /// </summary>
        public const string ServerFailedConnect = "ServerFailedConnect";
        /// <summary>
        /// 累计继承周期(T0-T)
        /// </summary>
        public const string Accumulated_inheritance_period_header = "Accumulated_inheritance_period_header";
        /// <summary>
        /// 通讯超时
        /// </summary>
        public const string Communication_timeout = "Communication_timeout";
        /// <summary>
        /// 本次变化量最大值(dE,dN,M)
        /// </summary>
        public const string The_maximum_value_of_this_change_header = "The_maximum_value_of_this_change_header";
        /// <summary>
        /// 本次对向观测高差较差(m)
        /// </summary>
        public const string This_vertical_distance_difference = "This_vertical_distance_difference";
        /// <summary>
        /// 发送控制权获取指令失败，转动结果:{0}
        /// </summary>
        public const string CheckControllerMovementResultFormat = "CheckControllerMovementResultFormat";
        /// <summary>
        /// 累计变化量dE(mm)
        /// </summary>
        public const string Accumulated_dE_mm_header = "Accumulated_dE_mm_header";
        /// <summary>
        /// 拟合高Z
        /// </summary>
        public const string FittingZ = "FittingZ";
        /// <summary>
        /// 当前的测量目标点重复了
        /// </summary>
        public const string The_current_measurement_target_is_duplicated = "The_current_measurement_target_is_duplicated";
        /// <summary>
        /// 本次变化量dN(mm)
        /// </summary>
        public const string This_time_dN_mm = "This_time_dN_mm";
        /// <summary>
        /// 仪器禅道测试:第{0}次测试失败
        /// </summary>
        public const string TestFailFormat = "TestFailFormat";
        /// <summary>
        /// 已定向
        /// </summary>
        public const string OrientationCompleted = "OrientationCompleted";
        /// <summary>
        /// 必须先设置好网型点
        /// </summary>
        public const string Network_settings_must_be_done_first = "Network_settings_must_be_done_first";
        /// <summary>
        /// 净空累计收敛值
        /// </summary>
        public const string CumulativeConvergenceValue = "CumulativeConvergenceValue";
        /// <summary>
        /// 测量部分数据异常。异常原因:{0}。是否继续?
        /// </summary>
        public const string ConfirmContinueWhileMeasureErrorFormat = "ConfirmContinueWhileMeasureErrorFormat";
        /// <summary>
        /// 断面
        /// </summary>
        public const string Section = "Section";
        /// <summary>
        /// 测距失败:{0}
        /// </summary>
        public const string MeasureSDErrorFormat = "MeasureSDErrorFormat";
        /// <summary>
        /// 接收心跳响应内容:{0}
        /// </summary>
        public const string Receive_heart_beat_content_format = "Receive_heart_beat_content_format";
        /// <summary>
        /// 默认参考坐标必须选择
        /// </summary>
        public const string Default_reference_coordinates_must_be_selected = "Default_reference_coordinates_must_be_selected";
        /// <summary>
        /// 周期{0}，保护罩开启中...{1}秒
        /// </summary>
        public const string WaitForProtectRise = "WaitForProtectRise";
        /// <summary>
        /// 气压(hpa)
        /// </summary>
        public const string PressureHpa = "PressureHpa";
        /// <summary>
        /// 设置水平角{0}失败,错误码:{1}
        /// </summary>
        public const string SetAngleErrorFormat = "SetAngleErrorFormat";
        /// <summary>
        /// 启动期间角度测量不正常:{0}
        /// </summary>
        public const string Abnormal_angle_measurement_during_startup_format = "Abnormal_angle_measurement_during_startup_format";
        /// <summary>
        /// 在用户暂停期间
        /// </summary>
        public const string During_the_user_pause_period = "During_the_user_pause_period";
        /// <summary>
        /// {0}天自动上传
        /// </summary>
        public const string AutoUploadFormat = "AutoUploadFormat";
        /// <summary>
        /// 天顶范围:{0}
        /// </summary>
        public const string Vertical_range_format = "Vertical_range_format";
        /// <summary>
        /// 开启保护罩失败:{0}
        /// </summary>
        public const string RiseProtectCoverFailFormat = "RiseProtectCoverFailFormat";
        /// <summary>
        /// 水平距离高差平差
        /// </summary>
        public const string Horizontal_elevation_separation_adjustment = "Horizontal_elevation_separation_adjustment";
        /// <summary>
        /// 继续测量
        /// </summary>
        public const string MeasureContinue = "MeasureContinue";
        /// <summary>
        /// 不支持手动暂停
        /// </summary>
        public const string Manual_pause_is_not_supported = "Manual_pause_is_not_supported";
        /// <summary>
        /// 开测
        /// </summary>
        public const string Start = "Start";
        /// <summary>
        /// 还没连接
        /// </summary>
        public const string NotConnectYet = "NotConnectYet";
        /// <summary>
        /// Value equals its name, spelled "Readding" as written.
        /// </summary>
        public const string HorizontalAngleReadding = "HorizontalAngleReadding";
        /// <summary>
        /// 后视点N
        /// </summary>
        public const string BaseN = "BaseN";
        /// <summary>
        /// 本次测量Y(m)
        /// </summary>
        public const string ThisMeasureY = "ThisMeasureY";
        /// <summary>
        /// 设置反射器{0}超时
        /// </summary>
        public const string ReflectorSetTimeout = "ReflectorSetTimeout";
        /// <summary>
        /// 测量自动暂停
        /// </summary>
        public const string MeasureAutoPause = "MeasureAutoPause";
        /// <summary>
        /// 当前状态:{0}与来源:{1}冲突
        /// </summary>
        public const string SourceConflictToCurrentStateFormat = "SourceConflictToCurrentStateFormat";
        /// <summary>
        /// 收敛预估值(毫米)
        /// </summary>
        public const string Convergence51C07A7A2 = "Convergence51C07A7A2";
        /// <summary>
        /// The name ends in a hex-like run of letters and digits and is used as it stands; its
        /// value repeats the name exactly.
        /// </summary>
        public const string Cn590D4F4D = "Cn590D4F4D";
        /// <summary>
        /// 单点多周期变化幅度统计
        /// </summary>
        public const string Single_point_multi_cycle_variation_format = "Single_point_multi_cycle_variation_format";
        /// <summary>
        /// 设置零方向
        /// </summary>
        public const string SetZeroAngle = "SetZeroAngle";
        /// <summary>
        /// 取消选择
        /// </summary>
        public const string CancelSelect = "CancelSelect";
        /// <summary>
        /// SD累积变量值
        /// </summary>
        public const string CumulativeSdmm = "CumulativeSdmm";
        /// <summary>
        /// 竖直角平均值(dms)
        /// </summary>
        public const string ZenithAngleAvgValue = "ZenithAngleAvgValue";
        /// <summary>
        /// 水平角({0})
        /// </summary>
        public const string HorizontalAngleFormat = "HorizontalAngleFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string EndOperation = "EndOperation";
        /// <summary>
        /// 本次变化量最大位移点:{0}
        /// </summary>
        public const string The_point_of_maximum_displacement_this_time_format = "The_point_of_maximum_displacement_this_time_format";
        /// <summary>
        /// 正在继续搜索{0}
        /// </summary>
        public const string ContinueSearchFormat = "ContinueSearchFormat";
        /// <summary>
        /// 一等
        /// </summary>
        public const string Level1 = "Level1";
        /// <summary>
        /// 数据库初始化成功
        /// </summary>
        public const string InitializationExcelFailed = "InitializationExcelFailed";
        /// <summary>
        /// 请输入备注内容
        /// </summary>
        public const string Input_remark_content = "Input_remark_content";
        /// <summary>
        /// 没有搜索到数据
        /// </summary>
        public const string No_data_found = "No_data_found";
        /// <summary>
        /// 基准期测站设置流程已提前结束。
        /// </summary>
        public const string The_pedestal_setting_process_has_ended_prematurely = "The_pedestal_setting_process_has_ended_prematurely";
        /// <summary>
        /// 累计继承Accdn容限(mm)
        /// </summary>
        public const string Accumulated_dN_inheritance_amount = "Accumulated_dN_inheritance_amount";
        /// <summary>
        /// 作业路线
        /// </summary>
        public const string Drive_letter_header = "Drive_letter_header";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string HorizontalAngleThisVarFormat = "HorizontalAngleThisVarFormat";
        /// <summary>
        /// 作业期{0}没有保存测站数据
        /// </summary>
        public const string ThePeriodNoExistStationDataFormat = "ThePeriodNoExistStationDataFormat";
        /// <summary>
        /// 任务遥控器启动失败:{0}
        /// </summary>
        public const string TaskControllerStartupFailFormat = "TaskControllerStartupFailFormat";
        /// <summary>
        /// 水平角(dms)
        /// </summary>
        public const string HorizontalAngleTitle = "HorizontalAngleTitle";
        /// <summary>
        /// 转角误差:{0}
        /// </summary>
        public const string TurnErrorFormat = "TurnErrorFormat";
        /// <summary>
        /// 过滤表
        /// </summary>
        public const string Filtering_table = "Filtering_table";
        /// <summary>
        /// 误差(逆-正)(mm)
        /// </summary>
        public const string ErrorMm = "ErrorMm";
        /// <summary>
        /// 仪器型号未设置
        /// </summary>
        public const string InstrumentNotSet = "InstrumentNotSet";
        /// <summary>
        /// 监测点平面坐标值
        /// </summary>
        public const string MonitorPointPlaneCoordinateValue8FD14F3C = "MonitorPointPlaneCoordinateValue8FD14F3C";
        /// <summary>
        /// 净空区
        /// </summary>
        public const string Cn5E27 = "Cn5E27";
        /// <summary>
        /// ,发现错误位置：0: {1}
        /// </summary>
        public const string The_error_occurred_at_ProcessIgnorableWarning_location_0 = "The_error_occurred_at_ProcessIgnorableWarning_location_0";
        /// <summary>
        /// 平面控制网总体情况
        /// </summary>
        public const string Overall_information_of_the_planar_control_network = "Overall_information_of_the_planar_control_network";
        /// <summary>
        /// 继承前Accdz(mm)
        /// </summary>
        public const string Accumulated_dZ_before_inheritance = "Accumulated_dZ_before_inheritance";
        /// <summary>
        /// 测站绑定仪器未连接
        /// </summary>
        public const string The_instrument_bound_to_the_station_is_not_connected = "The_instrument_bound_to_the_station_is_not_connected";
        /// <summary>
        /// VD近似值(m)
        /// </summary>
        public const string VD_approximate_value_m = "VD_approximate_value_m";
        /// <summary>
        /// 突变平距
        /// </summary>
        public const string MutationHorizontalDistance = "MutationHorizontalDistance";
        /// <summary>
        /// 正在下载Excel插件
        /// </summary>
        public const string Downloading_Excel_plugin = "Downloading_Excel_plugin";
        /// <summary>
        /// 平距或斜距的误差
        /// </summary>
        public const string Horizontal_or_diagonal_distance_error = "Horizontal_or_diagonal_distance_error";
        /// <summary>
        /// 单点多周期累计变化
        /// </summary>
        public const string Single_point_multi_cycle_cumulative_change = "Single_point_multi_cycle_cumulative_change";
        /// <summary>
        /// 本次最大周期累计dZ
        /// </summary>
        public const string The_maximum_cycle_of_dZ_this_time = "The_maximum_cycle_of_dZ_this_time";
        /// <summary>
        /// 该周期已经有加常数值
        /// </summary>
        public const string There_is_already_an_additive_constant_for_this_cycle = "There_is_already_an_additive_constant_for_this_cycle";
        /// <summary>
        /// 正在设置...
        /// </summary>
        public const string ExecutingSetting = "ExecutingSetting";
        /// <summary>
        /// 本次SD(mm)
        /// </summary>
        public const string ThisSDMm = "ThisSDMm";
        /// <summary>
        /// 不限
        /// </summary>
        public const string Unrestricted = "Unrestricted";
        /// <summary>
        /// 竖直角平均值(dms)
        /// </summary>
        public const string AvgVarDMSHeader = "AvgVarDMSHeader";
        /// <summary>
        /// 无法找到接口:{0}
        /// </summary>
        public const string Unable_to_find_interface_format = "Unable_to_find_interface_format";
        /// <summary>
        /// 监测报告
        /// </summary>
        public const string Periodic_Report = "Periodic_Report";
        /// <summary>
        /// 本次dE累计：
        /// </summary>
        public const string SumOfThisdE = "SumOfThisdE";
        /// <summary>
        /// 线路测量观测手簿
        /// </summary>
        public const string Wire_measurement_observation_notebook = "Wire_measurement_observation_notebook";
        /// <summary>
        /// Value equals its name. Set_search_scope_timeout declared later is a separate string.
        /// </summary>
        public const string Setting_search_scope_exception = "Setting_search_scope_exception";
        /// <summary>
        /// A single plain word. DateObserve and ObservationDate are separate strings.
        /// </summary>
        public const string Date = "Date";
        /// <summary>
        /// 本次dE(mm)
        /// </summary>
        public const string This_time_dE = "This_time_dE";
        /// <summary>
        /// 搜索时间早于作业期{0}的最后一次数据...
        /// </summary>
        public const string Search_the_database_for_the_last_data_with_a_time_earlier_than_format = "Search_the_database_for_the_last_data_with_a_time_earlier_than_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SearchAreaTitle = "SearchAreaTitle";
        /// <summary>
        /// A single word. Recalculate, Do_not_recalculate and AdjustmentCalculate are separate
        /// values.
        /// </summary>
        public const string Calculate = "Calculate";
        /// <summary>
        /// Value equals its name. Dissimilar_groups_format declared later is a separate string.
        /// </summary>
        public const string Similar_groups_and_dispersion_format = "Similar_groups_and_dispersion_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string FailOnReadFailFormat = "FailOnReadFailFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Unable_to_find_the_download_method_please_reset_format = "Unable_to_find_the_download_method_please_reset_format";
        /// <summary>
        /// 斜距精度(m)
        /// </summary>
        public const string Slant_distance_accuracy = "Slant_distance_accuracy";
        /// <summary>
        /// 空间收敛较差
        /// </summary>
        public const string Spatial_convergence_difference = "Spatial_convergence_difference";
        /// <summary>
        /// Ends in the digit 2. There is no Error1 among the members of this class, and its value
        /// is just the name.
        /// </summary>
        public const string Error2 = "Error2";
        /// <summary>
        /// Value equals its name. The double underscore in "the__cycle" is part of both name and
        /// value.
        /// </summary>
        public const string The_zero_deviation_of_the_semi_measured_regression_in_the__cycle_of_station_exceeds_the_limit_format = "The_zero_deviation_of_the_semi_measured_regression_in_the__cycle_of_station_exceeds_the_limit_format";
        /// <summary>
        /// 本次变化速率(mm/天)
        /// </summary>
        public const string Change_rate_this_time_mm_per_day = "Change_rate_this_time_mm_per_day";
        /// <summary>
        /// A single word. TimeHeader and Total_time_taken_format are separate strings.
        /// </summary>
        public const string Time = "Time";
        /// <summary>
        /// 控制点
        /// </summary>
        public const string ControlPoint4E2A6570 = "ControlPoint4E2A6570";
        /// <summary>
        /// 测量方向·距离观测
        /// </summary>
        public const string DirectionObserveDistance6570 = "DirectionObserveDistance6570";
        /// <summary>
        /// 最大任务
        /// </summary>
        public const string MaxTask5DF28FBE = "MaxTask5DF28FBE";
        /// <summary>
        /// 保护罩
        /// </summary>
        public const string ProtectCover522465AD = "ProtectCover522465AD";
        /// <summary>
        /// 监测点组名必須填写
        /// </summary>
        public const string MustName586B5199 = "MustName586B5199";
        /// <summary>
        /// 状态:{0}
        /// </summary>
        public const string State5F53524D = "State5F53524D";
        /// <summary>
        /// 仪器型号：{0}
        /// </summary>
        public const string Instrument5F53524DFormat = "Instrument5F53524DFormat";
        /// <summary>
        /// 全站仪已自动整平整置完成
        /// </summary>
        public const string Automatic_leveling_and_seat_adjustment_completed = "Automatic_leveling_and_seat_adjustment_completed";
        /// <summary>
        /// 读取数据完毕
        /// </summary>
        public const string CompletedRead = "CompletedRead";
        /// <summary>
        /// 连接失败
        /// </summary>
        public const string Failed = "Failed";
        /// <summary>
        /// 经与基准期数据比对，存在差异，说明其中某个点发生了变形。
        /// </summary>
        public const string There_is_a_difference_compared_to_the_benchmark_data_indicating_that_one_of_the_points_has_undergone_deformation_format = "There_is_a_difference_compared_to_the_benchmark_data_indicating_that_one_of_the_points_has_undergone_deformation_format";
        /// <summary>
        /// 当前反射器的棱镜常数{0}
        /// </summary>
        public const string Current_prism_constant_format = "Current_prism_constant_format";
        /// <summary>
        /// Value equals its name. SetZeroAngle is a separate string.
        /// </summary>
        public const string Set_Zeroing_successful = "Set_Zeroing_successful";
        /// <summary>
        /// 获取水平角 {0}失败,错误码:{1}
        /// </summary>
        public const string GetAngleErrorFormat = "GetAngleErrorFormat";
        /// <summary>
        /// 单次测量任务已经结束，请关闭
        /// </summary>
        public const string Single_measurement_task_has_ended = "Single_measurement_task_has_ended";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MultiTask = "MultiTask";
        /// <summary>
        /// 存在更高一级或者一下级任务没有关闭正在执行,{0}
        /// </summary>
        public const string Superior_or_subordinate_tasks_are_being_executed_without_shutting_down_format = "Superior_or_subordinate_tasks_are_being_executed_without_shutting_down_format";
        /// <summary>
        /// A single word. TestFailFormat and Test_successful_format are separate strings.
        /// </summary>
        public const string Test = "Test";
        /// <summary>
        /// 设置反射体{0}错誤
        /// </summary>
        public const string SerReflectorErrorFormat = "SerReflectorErrorFormat";
        /// <summary>
        /// 距离数据不可用,请检查目标反射器件
        /// </summary>
        public const string Distance_data_is_not_available_please_check_the_target_reflection_device = "Distance_data_is_not_available_please_check_the_target_reflection_device";
        /// <summary>
        /// 累计变化dX(m)
        /// </summary>
        public const string Accumulated_dX = "Accumulated_dX";
        /// <summary>
        /// 自动整平期间
        /// </summary>
        public const string During_the_automatic_leveling_period = "During_the_automatic_leveling_period";
        /// <summary>
        /// 测量X(m)
        /// </summary>
        public const string MeasureX = "MeasureX";
        /// <summary>
        /// 坐标方位角
        /// </summary>
        public const string Azimuth_of_coordinate = "Azimuth_of_coordinate";
        /// <summary>
        /// 周期:从{0}到{1}的数据
        /// </summary>
        public const string TaskPeroidRangeDataFormat = "TaskPeroidRangeDataFormat";
        /// <summary>
        /// 因仪器断开连接,已经更新的坐标,但放弃了定向操作
        /// </summary>
        public const string Coordinates_have_been_updated_but_the_orientation_has_been_cancelled_due_to_the_instrument_not_being_connected = "Coordinates_have_been_updated_but_the_orientation_has_been_cancelled_due_to_the_instrument_not_being_connected";
        /// <summary>
        /// 跟踪方式不支持测量距离
        /// </summary>
        public const string Accumulated_measurement_dZ = "Accumulated_measurement_dZ";
        /// <summary>
        /// 样品
        /// </summary>
        public const string Sample = "Sample";
        /// <summary>
        /// 竖直方向位置
        /// </summary>
        public const string VerticalDirectionPositionFormat = "VerticalDirectionPositionFormat";
        /// <summary>
        /// 移除框架
        /// </summary>
        public const string RemoveFrame = "RemoveFrame";
        /// <summary>
        /// 没有选择需要需要导出的任务
        /// </summary>
        public const string No_task_selected_for_export = "No_task_selected_for_export";
        /// <summary>
        /// {0}号仪器无响应超过{1}秒，测量失败。
        /// </summary>
        public const string The_instrument_is_No_response_within_second_measurement_failed_format = "The_instrument_is_No_response_within_second_measurement_failed_format";
        /// <summary>
        /// Paired in subject with MultStView declared later. "Station" is spelled out here and
        /// shortened to "St" there.
        /// </summary>
        public const string SingleStationView = "SingleStationView";
        /// <summary>
        /// 定时发送开启保护罩指令
        /// </summary>
        public const string Regularly_send_instructions_to_close_the_protective_cover = "Regularly_send_instructions_to_close_the_protective_cover";
        /// <summary>
        /// 测角超时
        /// </summary>
        public const string AngleMeasureTimeout = "AngleMeasureTimeout";
        /// <summary>
        /// 隧道净空收敛监测成果
        /// </summary>
        public const string Monitoring_Results_of_Tunnel_Clearance_Convergence = "Monitoring_Results_of_Tunnel_Clearance_Convergence";
        /// <summary>
        /// 水平距离平差结果
        /// </summary>
        public const string HorizontalDistanceAdjustmentResult = "HorizontalDistanceAdjustmentResult";
        /// <summary>
        /// 加载({0})成功
        /// </summary>
        public const string SuccessLoadFormat = "SuccessLoadFormat";
        /// <summary>
        /// 该仪器已经关机
        /// </summary>
        public const string The_instrument_has_been_turned_off = "The_instrument_has_been_turned_off";
        /// <summary>
        /// 获取风速失败
        /// </summary>
        public const string FailedGetWindSpeedFormat = "FailedGetWindSpeedFormat";
        /// <summary>
        /// {0}已连接
        /// </summary>
        public const string MeasureStopFormat = "MeasureStopFormat";
        /// <summary>
        /// 测回
        /// </summary>
        public const string Round = "Round";
        /// <summary>
        /// 设置反射器{0}测距异常
        /// </summary>
        public const string MeasureDistanceErrorFormat = "MeasureDistanceErrorFormat";
        /// <summary>
        /// 报告基准点组列表为空
        /// </summary>
        public const string The_list_of_report_point_groups_is_empty_please_reset_it = "The_list_of_report_point_groups_is_empty_please_reset_it";
        /// <summary>
        /// 至少有一个基准期用测点大于本期监测点
        /// </summary>
        public const string LargerThanPeriodControlPoint = "LargerThanPeriodControlPoint";
        /// <summary>
        /// 合并设置失败
        /// </summary>
        public const string Merge_settings_failed = "Merge_settings_failed";
        /// <summary>
        /// 测量超限。超限原因:{0}。是否继续?
        /// </summary>
        public const string ContinueConfirmFormat = "ContinueConfirmFormat";
        /// <summary>
        /// 测距相对中误差
        /// </summary>
        public const string Relative_mean_square_error_in_distance_measurement = "Relative_mean_square_error_in_distance_measurement";
        /// <summary>
        /// 任务{0}周期{1} 测量回数:{2} 用时:{3}
        /// </summary>
        public const string MultTaskRoundCalculateFormat = "MultTaskRoundCalculateFormat";
        /// <summary>
        /// 没有找到路线
        /// </summary>
        public const string NotFoundTask = "NotFoundTask";
        /// <summary>
        /// 请先设置完网型点
        /// </summary>
        public const string Please_reset_the_network_settings = "Please_reset_the_network_settings";
        /// <summary>
        /// 收到保护罩指令:{0}
        /// </summary>
        public const string Received_protective_cover_instruction_format = "Received_protective_cover_instruction_format";
        /// <summary>
        /// 设置自定义波特率失败
        /// </summary>
        public const string Failed_to_set_custom_baud_rate = "Failed_to_set_custom_baud_rate";
        /// <summary>
        /// 拟合拟合高程DZ
        /// </summary>
        public const string This_fitting_dZ = "This_fitting_dZ";
        /// <summary>
        /// 请在列表中选择一个取点的测站
        /// </summary>
        public const string Please_select_a_point_from_the_list = "Please_select_a_point_from_the_list";
        /// <summary>
        /// 该周期已经有该测站数据,时间不重叠{0}
        /// </summary>
        public const string The_cycle_already_has_station_data_time_does_not_overlap_format = "The_cycle_already_has_station_data_time_does_not_overlap_format";
        /// <summary>
        /// 接收
        /// </summary>
        public const string Receive = "Receive";
        /// <summary>
        /// 同一的两次矢量长度中误差:{0}
        /// </summary>
        public const string Mean_square_error_in_length_of_two_identical_vectors_format = "Mean_square_error_in_length_of_two_identical_vectors_format";
        /// <summary>
        /// 指定周期的初始化值
        /// </summary>
        public const string Specify_the_initial_value_of_the_cycle = "Specify_the_initial_value_of_the_cycle";
        /// <summary>
        /// 测站近似坐标比对学习
        /// </summary>
        public const string Comparison_and_Learning_of_Approximate_Coordinates_for_Measurement_Stations = "Comparison_and_Learning_of_Approximate_Coordinates_for_Measurement_Stations";
        /// <summary>
        /// 请选择一个测站
        /// </summary>
        public const string Station_selection_is_required = "Station_selection_is_required";
        /// <summary>
        /// 棱镜测量期间
        /// </summary>
        public const string During_prism_measurement = "During_prism_measurement";
        /// <summary>
        /// 跳过
        /// </summary>
        public const string Skip = "Skip";
        /// <summary>
        /// 监测点组设置没有完成,无法启动
        /// </summary>
        public const string Point_group_setting_not_completed_startup_failed = "Point_group_setting_not_completed_startup_failed";
        /// <summary>
        /// 没有任务选中
        /// </summary>
        public const string UnselectedProject = "UnselectedProject";
        /// <summary>
        /// Value spelled "Contine" as in the identifier; ConfirmContinueWhileMeasureErrorFormat
        /// spells the word in full.
        /// </summary>
        public const string ConfirmContine = "ConfirmContine";
        /// <summary>
        /// Value equals its name, with the capital "I" of "Ing" kept.
        /// </summary>
        public const string ReadIng = "ReadIng";
        /// <summary>
        /// Value equals its name. Compare_N_with_approximate_correction_values declared later is
        /// its N counterpart.
        /// </summary>
        public const string Comparison_of_approximate_correction_values_for_E_mm = "Comparison_of_approximate_correction_values_for_E_mm";
        /// <summary>
        /// 保护罩已经开启过了，无需重复开启:{0}
        /// </summary>
        public const string The_protective_cover_is_already_open_there_is_no_need_to_reopen_it_format = "The_protective_cover_is_already_open_there_is_no_need_to_reopen_it_format";
        /// <summary>
        /// 启用功控{0}
        /// </summary>
        public const string Enable_power_control_format = "Enable_power_control_format";
        /// <summary>
        /// 测量Z(m)
        /// </summary>
        public const string MeasureZ = "MeasureZ";
        /// <summary>
        /// 平距差超出范围:{0}
        /// </summary>
        public const string HdDiffOverFlowFormat = "HdDiffOverFlowFormat";
        /// <summary>
        /// 平距累计差
        /// </summary>
        public const string DifferenceCumulativeHorizontalDistance = "DifferenceCumulativeHorizontalDistance";
        /// <summary>
        /// 关闭保护罩失败
        /// </summary>
        public const string ProtectCoverCloseErrorFormat = "ProtectCoverCloseErrorFormat";
        /// <summary>
        /// 快速设置时间点,时间必须是任务周期的整数值
        /// </summary>
        public const string Quick_setting_of_time_points_must_start_at_a_scheduled_time = "Quick_setting_of_time_points_must_start_at_a_scheduled_time";
        /// <summary>
        /// 斜距观测值较差
        /// </summary>
        public const string Difference_in_slant_distance_readings = "Difference_in_slant_distance_readings";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string PointNEZResidualAndDistanceResidualFormat = "PointNEZResidualAndDistanceResidualFormat";
        /// <summary>
        /// 测量周期滞后过大
        /// </summary>
        public const string The_measurement_cycle_lags_too_far_behind = "The_measurement_cycle_lags_too_far_behind";
        /// <summary>
        /// 观测值修正矩阵
        /// </summary>
        public const string Observation_value_correction_matrix_title = "Observation_value_correction_matrix_title";
        /// <summary>
        /// 不支持手动继续
        /// </summary>
        public const string Manual_continuation_is_not_supported = "Manual_continuation_is_not_supported";
        /// <summary>
        /// 测距数据没有经过完整改正:{0}
        /// </summary>
        public const string The_distance_measurement_data_has_not_been_completely_corrected_format = "The_distance_measurement_data_has_not_been_completely_corrected_format";
        /// <summary>
        /// 名称必填
        /// </summary>
        public const string Reflector_name_must_be_filled_in = "Reflector_name_must_be_filled_in";
        /// <summary>
        /// 有学习点或者控制点在使用这个反射器删除失败
        /// </summary>
        public const string There_are_learning_points_or_control_points_using_this_reflector_deletion_failed = "There_are_learning_points_or_control_points_using_this_reflector_deletion_failed";
        /// <summary>
        /// 预估值
        /// </summary>
        public const string Value521D59CB = "Value521D59CB";
        /// <summary>
        /// 角度获取超时
        /// </summary>
        public const string AngleGetTimeout = "AngleGetTimeout";
        /// <summary>
        /// 垂直角变化量(秒)
        /// </summary>
        public const string Vertical_angle_variation_seconds = "Vertical_angle_variation_seconds";
        /// <summary>
        /// Value equals its name. MeasureX, MeasureY and MeasureZ are separate strings.
        /// </summary>
        public const string MeasureCoordinate = "MeasureCoordinate";
        /// <summary>
        /// Holds its own name, not a date pattern. The actual pattern is DataTimeFormat at the end
        /// of the class, whose value is "yyyy/MM/dd HH:mm:ss".
        /// </summary>
        public const string DateTimeToStringFormat = "DateTimeToStringFormat";
        /// <summary>
        /// 计算精度检核
        /// </summary>
        public const string Calculation_accuracy_check = "Calculation_accuracy_check";
        /// <summary>
        /// 水平度盘偏差角(度/分/秒)
        /// </summary>
        public const string Horizontal_deviation_angle_deg = "Horizontal_deviation_angle_deg";
        /// <summary>
        /// 位移累计值
        /// </summary>
        public const string DisplacementCumulativeValue7AD65411 = "DisplacementCumulativeValue7AD65411";
        /// <summary>
        /// 作业期累计变化
        /// </summary>
        public const string The_period_cumulative_change_format = "The_period_cumulative_change_format";
        /// <summary>
        /// 正在测量..
        /// </summary>
        public const string Measuring = "Measuring";
        /// <summary>
        /// 和以往测量方法不一致
        /// </summary>
        public const string Inconsistent_with_previous_measurement_methods = "Inconsistent_with_previous_measurement_methods";
        /// <summary>
        /// 该周期没有测站数据，请将值加给更早的周期
        /// </summary>
        public const string Station_data_is_not_available_for_the_cycle_please_add_it_to_the_earlier_cycle_format = "Station_data_is_not_available_for_the_cycle_please_add_it_to_the_earlier_cycle_format";
        /// <summary>
        /// 垂直距离变化量
        /// </summary>
        public const string Vertical_distance_variation = "Vertical_distance_variation";
        /// <summary>
        /// 必须选择更新的测站
        /// </summary>
        public const string Must_select_the_station_to_update = "Must_select_the_station_to_update";
        /// <summary>
        /// 竖直角变化量(度分秒)
        /// </summary>
        public const string MeasureVarDMS = "MeasureVarDMS";
        /// <summary>
        /// 坐标差不等式约束平差
        /// </summary>
        public const string Coordinate_difference_constraint = "Coordinate_difference_constraint";
        /// <summary>
        /// {0}没有找到账期类型为:{1} 的数据
        /// </summary>
        public const string TaskSelectPeriodVerModeFormat = "TaskSelectPeriodVerModeFormat";
        /// <summary>
        /// 仪器初始化不完整无法设置转速
        /// </summary>
        public const string Initialization_incomplete_unable_to_set_rotation_speed = "Initialization_incomplete_unable_to_set_rotation_speed";
        /// <summary>
        /// 请选择移动站基准点高
        /// </summary>
        public const string Select_moving_base_point_title = "Select_moving_base_point_title";
        /// <summary>
        /// 没有发现选中的点
        /// </summary>
        public const string NoSelectPoints = "NoSelectPoints";
        /// <summary>
        /// 正在搜索{0}第{1}次
        /// </summary>
        public const string SearchTargetErrorFormat = "SearchTargetErrorFormat";
        /// <summary>
        /// 坐标增量(m)
        /// </summary>
        public const string Coordinate_increment = "Coordinate_increment";
        /// <summary>
        /// 挡光了
        /// </summary>
        public const string Target_blocked = "Target_blocked";
        /// <summary>
        /// 传感器通讯配置未完成
        /// </summary>
        public const string Sensor_communication_configuration_not_completed = "Sensor_communication_configuration_not_completed";
        /// <summary>
        /// Belongs to the Must_choose_a_... family with Must_choose_a_protocol and
        /// Must_choose_a_format; the three differ only in their last word.
        /// </summary>
        public const string Must_choose_a_platform = "Must_choose_a_platform";
        /// <summary>
        /// 仪器型号不正确，请设置正确的型号后再重启{0}的应用程序
        /// </summary>
        public const string ConfirmVersionFailedStartPlease5F53524D = "ConfirmVersionFailedStartPlease5F53524D";
        /// <summary>
        /// 使用
        /// </summary>
        public const string Use = "Use";
        /// <summary>
        /// 累计继承dZ周期(T0-T)
        /// </summary>
        public const string Accumulated_inheritance_dZ_header = "Accumulated_inheritance_dZ_header";
        /// <summary>
        /// 不存在模板文件
        /// </summary>
        public const string Template_file_does_not_exist = "Template_file_does_not_exist";
        /// <summary>
        /// 作业期{0}不存在测点:{1} 数据，不能继承
        /// </summary>
        public const string CannotFoundPeroidDataOfPointAndCannotInhVarFormat = "CannotFoundPeroidDataOfPointAndCannotInhVarFormat";
        /// <summary>
        /// 雨量数据合格，它的中误差为N，超过了2倍中误差已将该数据去除
        /// </summary>
        public const string The_rainfall_data_is_qualified_and_data_with_a_median_error_greater_than_2_times_have_been_removed_format = "The_rainfall_data_is_qualified_and_data_with_a_median_error_greater_than_2_times_have_been_removed_format";
        /// <summary>
        /// 测量{0}结束
        /// </summary>
        public const string MeasureEndFormat = "MeasureEndFormat";
        /// <summary>
        /// 保护罩没有配置协议
        /// </summary>
        public const string Protective_cover_not_configured_with_protocol = "Protective_cover_not_configured_with_protocol";
        /// <summary>
        /// 本次距离差累计:
        /// </summary>
        public const string SumOfThisdZ = "SumOfThisdZ";
        /// <summary>
        /// 本作业期基准竖直角(度分秒)
        /// </summary>
        public const string ThisPeriodBaseDirHar = "ThisPeriodBaseDirHar";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string AdjustmentResultDistance = "AdjustmentResultDistance";
        /// <summary>
        /// 已知点间距离差
        /// </summary>
        public const string KnownDiffM = "KnownDiffM";
        /// <summary>
        /// 作业期间竖直距离变化量
        /// </summary>
        public const string Difference_of_vd_between_Peroids = "Difference_of_vd_between_Peroids";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MustSelectTarget = "MustSelectTarget";
        /// <summary>
        /// 平均竖直距离差异(mm)
        /// </summary>
        public const string AvgVDDiffereceMm = "AvgVDDiffereceMm";
        /// <summary>
        /// 当前测站已经被观测了！请选择另外的测站或者删除该任务重新测量
        /// </summary>
        public const string This_station_has_already_been_observed_Please_choose_another_station_or_delete_it_and_retes_format = "This_station_has_already_been_observed_Please_choose_another_station_or_delete_it_and_retes_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ThisCoordinateMHeader = "ThisCoordinateMHeader";
        /// <summary>
        /// 是
        /// </summary>
        public const string Yes = "Yes";
        /// <summary>
        /// 基础报告
        /// </summary>
        public const string Foundation_report_filename_format = "Foundation_report_filename_format";
        /// <summary>
        /// 第{0}次设置反射器超时,10秒后重置
        /// </summary>
        public const string Set_reflector_timeout_for_the_th_time_reset_after_10_seconds_format = "Set_reflector_timeout_for_the_th_time_reset_after_10_seconds_format";
        /// <summary>
        /// 数据库初始化失败，{0}
        /// </summary>
        public const string InitializationFailedExeclFormat = "InitializationFailedExeclFormat";
        /// <summary>
        /// 更新失败:{0}
        /// </summary>
        public const string UpdateFailFormat = "UpdateFailFormat";
        /// <summary>
        /// 后4位:
        /// </summary>
        public const string Point2 = "Point2";
        /// <summary>
        /// VaVb
        /// </summary>
        public const string Deviate = "Deviate";
        /// <summary>
        /// 上传
        /// </summary>
        public const string Upload = "Upload";
        /// <summary>
        /// 没有找到目标反射器:{0}
        /// </summary>
        public const string TargetNotFoundFormat = "TargetNotFoundFormat";
        /// <summary>
        /// 保护罩{0}已经关闭，无需再关闭
        /// </summary>
        public const string ProtectCoverCloseAndNotNeedCloseAgainFormat = "ProtectCoverCloseAndNotNeedCloseAgainFormat";
        /// <summary>
        /// Leica暂不支持获取棱镜坐标
        /// </summary>
        public const string Leica_does_not_support_GetPrismCoordiante = "Leica_does_not_support_GetPrismCoordiante";
        /// <summary>
        /// 导线/三角高程
        /// </summary>
        public const string Traverse_infer = "Traverse_infer";
        /// <summary>
        /// 需要3个以上的控制点
        /// </summary>
        public const string Requires_3_or_more_control_points = "Requires_3_or_more_control_points";
        /// <summary>
        /// 标志序号必须填写且必须为整形
        /// </summary>
        public const string MarkNoSetFormat = "MarkNoSetFormat";
        /// <summary>
        /// 通讯口已经关闭.
        /// </summary>
        public const string Port_closed = "Port_closed";
        /// <summary>
        /// 天顶角变化量(秒)
        /// </summary>
        public const string The_change_in_zenith_angle_this_time_sec = "The_change_in_zenith_angle_this_time_sec";
        /// <summary>
        /// 当前水平分区搜索完毕,请搜索下一个分区
        /// </summary>
        public const string The_current_horizontal_partition_search_is_complete_search_for_the_next_area = "The_current_horizontal_partition_search_is_complete_search_for_the_next_area";
        /// <summary>
        /// 温度气压数据合格，它的中误差为N，超过了2倍中误差将该数据去除
        /// </summary>
        public const string The_temperature_and_air_pressure_data_are_qualified_and_data_with_a_median_error_greater_than_2_times_will_be_removed_format = "The_temperature_and_air_pressure_data_are_qualified_and_data_with_a_median_error_greater_than_2_times_will_be_removed_format";
        /// <summary>
        /// 数据接收:{0}
        /// </summary>
        public const string DataReceive5230957F = "DataReceive5230957F";
        /// <summary>
        /// 本次变化量(dE，dN，M)
        /// </summary>
        public const string This_change_amount_header = "This_change_amount_header";
        /// <summary>
        /// 正在等待..
        /// </summary>
        public const string Waiting = "Waiting";
        /// <summary>
        /// 设置水平角 {0}详情: {1}
        /// </summary>
        public const string Setting_angle_failed_detail_format = "Setting_angle_failed_detail_format";
        /// <summary>
        /// 气压{0}MN
        /// </summary>
        public const string Mean_square_error_of_air_pressure_format = "Mean_square_error_of_air_pressure_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Accumulated_distance_difference_of_point_format = "Accumulated_distance_difference_of_point_format";
        /// <summary>
        /// 获取仪器气象要素失败
        /// </summary>
        public const string Failed_to_obtain_instrument_temperature_and_pressure = "Failed_to_obtain_instrument_temperature_and_pressure";
        /// <summary>
        /// 在周期{0}没有找到符合要求的数据
        /// </summary>
        public const string FindNearestPeriodFormat = "FindNearestPeriodFormat";
        /// <summary>
        /// 匹配误差(m)
        /// </summary>
        public const string Matching_distance_m = "Matching_distance_m";
        /// <summary>
        /// 数据帧
        /// </summary>
        public const string DataFrame = "DataFrame";
        /// <summary>
        /// 独立精度定权
        /// </summary>
        public const string Independent_precision_weighting = "Independent_precision_weighting";
        /// <summary>
        /// 站:{0}
        /// </summary>
        public const string StationPointFormat = "StationPointFormat";
        /// <summary>
        /// 经典平差
        /// </summary>
        public const string Classic_Adjustment = "Classic_Adjustment";
        /// <summary>
        /// 正在搜索{0}。...{1}秒
        /// </summary>
        public const string SearchTargetTimeout = "SearchTargetTimeout";
        /// <summary>
        /// 测站{0}没有前一周期数据，该数据改为入库到第{1}周期.
        /// </summary>
        public const string There_is_no_data_for_the_th_cycle_and_this_data_is_stored_as_the_th_cycle_format = "There_is_no_data_for_the_th_cycle_and_this_data_is_stored_as_the_th_cycle_format";
        /// <summary>
        /// 获取磁盘空间超时
        /// </summary>
        public const string Retrieve_disk_space_timeout = "Retrieve_disk_space_timeout";
        /// <summary>
        /// 正在上传
        /// </summary>
        public const string UploadIng = "UploadIng";
        /// <summary>
        /// 后点E
        /// </summary>
        public const string BaseE = "BaseE";
        /// <summary>
        /// 规化坐标(m)
        /// </summary>
        public const string Naturalized_coordinates = "Naturalized_coordinates";
        /// <summary>
        /// 水平垂直距离(正北失真)(m)
        /// </summary>
        public const string Perpendicular_distance = "Perpendicular_distance";
        /// <summary>
        /// 测站名不能是这个
        /// </summary>
        public const string Cannot_use_this_station_name = "Cannot_use_this_station_name";
        /// <summary>
        /// 本次（V2-V1）累计：
        /// </summary>
        public const string SumOfThisVar = "SumOfThisVar";
        /// <summary>
        /// 状态{0}没有处理操作
        /// </summary>
        public const string StateUnHandleActionFormat = "StateUnHandleActionFormat";
        /// <summary>
        /// Distinct from AbnormalInstrumentConnectFormat declared later; the two differ by the
        /// Format suffix.
        /// </summary>
        public const string AbnormalInstrumentConnect = "AbnormalInstrumentConnect";
        /// <summary>
        /// 变化量
        /// </summary>
        public const string Variation = "Variation";
        /// <summary>
        /// 添加{0}时出现问题，请删除测点。
        /// </summary>
        public const string AccVarAppendImportErrorTipsFormat = "AccVarAppendImportErrorTipsFormat";
        /// <summary>
        /// 第{0}次测角超时,{1}秒后重新测量
        /// </summary>
        public const string The_th_angle_measurement_timed_out_and_will_be_re_measured_after_seconds_format = "The_th_angle_measurement_timed_out_and_will_be_re_measured_after_seconds_format";
        /// <summary>
        /// 没有数据
        /// </summary>
        public const string DataEmpty = "DataEmpty";
        /// <summary>
        /// 正在等待测记期间//远程监管尚未完成
        /// </summary>
        public const string Waiting_for_further_measurement = "Waiting_for_further_measurement";
        /// <summary>
        /// 本次dY(m)
        /// </summary>
        public const string This_time_dy = "This_time_dy";
        /// <summary>
        /// 测角数据没有经过完整改正:{0}
        /// </summary>
        public const string The_angle_measurement_data_has_not_been_completely_corrected_format = "The_angle_measurement_data_has_not_been_completely_corrected_format";
        /// <summary>
        /// 三等
        /// </summary>
        public const string Grade3 = "Grade3";
        /// <summary>
        /// 换算结果
        /// </summary>
        public const string Conversion_results = "Conversion_results";
        /// <summary>
        /// 没有找到目标反射器：{0}
        /// </summary>
        public const string NoTargetFoundFormat = "NoTargetFoundFormat";
        /// <summary>
        /// 反序列化错误:{0}
        /// </summary>
        public const string Deserialization_error_format = "Deserialization_error_format";
        /// <summary>
        /// 转换成PLY文件{0}...
        /// </summary>
        public const string CovertToPlyFileFormat = "CovertToPlyFileFormat";
        /// <summary>
        /// 客户端
        /// </summary>
        public const string Client = "Client";
        /// <summary>
        /// 心跳测试
        /// </summary>
        public const string HeartbeatTest = "HeartbeatTest";
        /// <summary>
        /// 周期{0}已经有收敛数据，不能添加收敛数据
        /// </summary>
        public const string PeriodRangeConvergenceFormat = "PeriodRangeConvergenceFormat";
        /// <summary>
        /// 其他作业期已经有当前点！请选择其他点或者更改当前期的点名
        /// </summary>
        public const string There_are_already_measurement_stations_in_the_cycle_of_the_current_task_format = "There_are_already_measurement_stations_in_the_cycle_of_the_current_task_format";
        /// <summary>
        /// 测站已经被观测了！请选择另外的测站或者删除该任务重新测量
        /// </summary>
        public const string StationCannotUse = "StationCannotUse";
        /// <summary>
        /// 第{0}次设置反射器超时,10秒后重置
        /// </summary>
        public const string The_Round_Handbook_Of_Peroid_format = "The_Round_Handbook_Of_Peroid_format";
        /// <summary>
        /// 导线观测手簿
        /// </summary>
        public const string Traverse_Observation_Handbook = "Traverse_Observation_Handbook";
        /// <summary>
        /// 累计
        /// </summary>
        public const string Accumulation = "Accumulation";
        /// <summary>
        /// 开始第{0}个测回测量
        /// </summary>
        public const string Start_measuring_round_format = "Start_measuring_round_format";
        /// <summary>
        /// 添加缺少的测站信息{0}
        /// </summary>
        public const string Add_missing_station_information_format = "Add_missing_station_information_format";
        /// <summary>
        /// 通讯模块没有设置
        /// </summary>
        public const string Communication_module_not_set_up = "Communication_module_not_set_up";
        /// <summary>
        /// Value equals its name. ClosureErrorTable and AzimuthClosureErrorSec are separate
        /// strings.
        /// </summary>
        public const string ClosureErrorMm = "ClosureErrorMm";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string HorizontalAngleSec = "HorizontalAngleSec";
        /// <summary>
        /// 本次变化量dN(mm)
        /// </summary>
        public const string This_time_dN_mm_header = "This_time_dN_mm_header";
        /// <summary>
        /// 巡检时不支持{0}功能
        /// </summary>
        public const string The_selected_point_group_did_not_select_any_observation_points_resulting_in_startup_failure_format = "The_selected_point_group_did_not_select_any_observation_points_resulting_in_startup_failure_format";
        /// <summary>
        /// 测站信息必须已经设置好
        /// </summary>
        public const string Station_information_must_be_set = "Station_information_must_be_set";
        /// <summary>
        /// 测站名
        /// </summary>
        public const string StationName = "StationName";
        /// <summary>
        /// MQTT连接异常
        /// </summary>
        public const string MQTT_connection_error = "MQTT_connection_error";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string This_time_Har_Sec = "This_time_Har_Sec";
        /// <summary>
        /// 仪器型号{0}不正确，请修改型号后再重启</html>房屋安全检测仪应用程序
        /// </summary>
        public const string InitializationConfirmVersionFailedPlease5F53524D = "InitializationConfirmVersionFailedPlease5F53524D";
        /// <summary>
        /// 完成
        /// </summary>
        public const string Completed = "Completed";
        /// <summary>
        /// 附录
        /// </summary>
        public const string Appendix = "Appendix";
        /// <summary>
        /// Value equals its name. Azimuth and Azimuth_of_coordinate are separate strings.
        /// </summary>
        public const string AzimuthHeader = "AzimuthHeader";
        /// <summary>
        /// 水平角累计变化(出现突变时需要重新定向)
        /// </summary>
        public const string Cumulative_horizontal_angle_change_sec = "Cumulative_horizontal_angle_change_sec";
        /// <summary>
        /// 等待仪器开机
        /// </summary>
        public const string Waiting_for_the_instrument_to_turn_on = "Waiting_for_the_instrument_to_turn_on";
        /// <summary>
        /// 请重新设置测站
        /// </summary>
        public const string Please_reset_the_measurement_station = "Please_reset_the_measurement_station";
        /// <summary>
        /// 全站仪不正常连接，需要开关全站仪后再重新连接{0}
        /// </summary>
        public const string AbnormalInstrumentConnectFormat = "AbnormalInstrumentConnectFormat";
        /// <summary>
        /// 隧道净空收敛监测成果报告
        /// </summary>
        public const string Monitoring_Results_of_Tunnel_Clearance_Convergence_report_format = "Monitoring_Results_of_Tunnel_Clearance_Convergence_report_format";
        /// <summary>
        /// 收到了原始数据但是测站信息缺失,存储失败.{0}
        /// </summary>
        public const string Received_raw_data_but_missing_station_information_storage_failed_format = "Received_raw_data_but_missing_station_information_storage_failed_format";
        /// <summary>
        /// 登录账户密码务必设置
        /// </summary>
        public const string Login_account_and_password_must_be_set = "Login_account_and_password_must_be_set";
        /// <summary>
        /// 周期{0}数据获取失败
        /// </summary>
        public const string Data_acquisition_failed_for_cycle_format = "Data_acquisition_failed_for_cycle_format";
        /// <summary>
        /// 协因数定权
        /// </summary>
        public const string Covariance_weighting = "Covariance_weighting";
        /// <summary>
        /// CANFD标准设置失败
        /// </summary>
        public const string Failed_to_set_CANFD_standard = "Failed_to_set_CANFD_standard";
        /// <summary>
        /// 当前垂直分区搜索完毕,请搜索下一个分区
        /// </summary>
        public const string The_current_vertical_partition_search_is_complete_search_for_the_next_area = "The_current_vertical_partition_search_is_complete_search_for_the_next_area";
        /// <summary>
        /// 周期{0} Excel统计失败 
        /// </summary>
        public const string Cycle_statistics_failed_header = "Cycle_statistics_failed_header";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string FillLastPeriod = "FillLastPeriod";
        /// <summary>
        /// 仪器繁忙，无法执行操作,停止后重试
        /// </summary>
        public const string The_instrument_is_busy_please_perform_a_stop_operation_or_try_again_later = "The_instrument_is_busy_please_perform_a_stop_operation_or_try_again_later";
        /// <summary>
        /// 关闭保护罩失败:{0}
        /// </summary>
        public const string Protection_cover_failed_to_open_format = "Protection_cover_failed_to_open_format";
        /// <summary>
        /// Value equals its name. This_time_dX is a separate string.
        /// </summary>
        public const string This_measurement_dX = "This_measurement_dX";
        /// <summary>
        /// Shares its stem with This_time_dN_mm and This_time_dN_mm_header. All three are different
        /// values.
        /// </summary>
        public const string This_time_dN = "This_time_dN";
        /// <summary>
        /// 请输入监测点组设置参数(点名小号都设置了坐标)
        /// </summary>
        public const string Point_Regulator_parameter_must_be_filled_in = "Point_Regulator_parameter_must_be_filled_in";
        /// <summary>
        /// Value equals its name. NotExistsProjectFormat and NotExistsPath are separate strings.
        /// </summary>
        public const string NotExistsTaskFormat = "NotExistsTaskFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SDAvg = "SDAvg";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string The_net_clearance_convergence_this_time = "The_net_clearance_convergence_this_time";
        /// <summary>
        /// 没有找到协议：{0}对应的传感器
        /// </summary>
        public const string Sensor_for_protocol_not_found_format = "Sensor_for_protocol_not_found_format";
        /// <summary>
        /// One of two members naming a handler in their text; the other, near the end of the class,
        /// ends in "Handle_OnCycStartTimming". Both values equal their names.
        /// </summary>
        public const string The_current_status_is_unclear_and_occurred_in_Handle_CycTimingFining = "The_current_status_is_unclear_and_occurred_in_Handle_CycTimingFining";
        /// <summary>
        /// Numbered with an underscore. UncertainGroup2 declared later has no underscore, and both
        /// values copy their names.
        /// </summary>
        public const string Uncertain_Group_1 = "Uncertain_Group_1";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string This_change_amount_MM = "This_change_amount_MM";
        /// <summary>
        /// CAN协议板初始化失败，请检查CAN节点连接情况。
        /// </summary>
        public const string CANInitializationFailed = "CANInitializationFailed";
        /// <summary>
        /// 数据:
        /// </summary>
        public const string DataTitle = "DataTitle";
        /// <summary>
        /// 观测值(dms)
        /// </summary>
        public const string ObserveValueDms = "ObserveValueDms";
        /// <summary>
        /// 本期(基准期)竖直角(dms)
        /// </summary>
        public const string This_period_Har = "This_period_Har";
        /// <summary>
        /// 上传成功
        /// </summary>
        public const string UploadSuccess = "UploadSuccess";
        /// <summary>
        /// 正在修复，请稍等
        /// </summary>
        public const string Repairing_please_wait = "Repairing_please_wait";
        /// <summary>
        /// 当前垂直分区搜索第{0}次
        /// </summary>
        public const string Current_vertical_partition_search_count_format = "Current_vertical_partition_search_count_format";
        /// <summary>
        /// Excel报告没有选择
        /// </summary>
        public const string Excel_report_not_selected = "Excel_report_not_selected";
        /// <summary>
        /// 仪器正忙中请点击Stop按钮...{0}
        /// </summary>
        public const string The_instrument_is_busy_or_click_Stop = "The_instrument_is_busy_or_click_Stop";
        /// <summary>
        /// Hex-like suffix kept as written; its value equals its name.
        /// </summary>
        public const string MonitorPointRemarkOverrunDescription4E2D6CE8 = "MonitorPointRemarkOverrunDescription4E2D6CE8";
        /// <summary>
        /// 本次收敛值
        /// </summary>
        public const string The_change_in_slant_distance_this_time_mm = "The_change_in_slant_distance_this_time_mm";
        /// <summary>
        /// 平差系统总体质量及点位误差
        /// </summary>
        public const string Small_scale_coordinate_covariance_matrix = "Small_scale_coordinate_covariance_matrix";
        /// <summary>
        /// 温度或气压未传入
        /// </summary>
        public const string Automatic_setting_of_temperature_and_air_pressure_succeeded = "Automatic_setting_of_temperature_and_air_pressure_succeeded";
        /// <summary>
        /// 已经结束当前测量
        /// </summary>
        public const string MeasureStop = "MeasureStop";
        /// <summary>
        /// 详情:{0}
        /// </summary>
        public const string DetailFormat = "DetailFormat";
        /// <summary>
        /// 必须选择通信协议
        /// </summary>
        public const string Must_choose_a_protocol = "Must_choose_a_protocol";
        /// <summary>
        /// 累计继承dN周期(T0-T)
        /// </summary>
        public const string Accumulated_dZ_inheritance_amount = "Accumulated_dZ_inheritance_amount";
        /// <summary>
        /// 全站仪已经找到反射目标正在测量...{0}秒
        /// </summary>
        public const string TargetFound = "TargetFound";
        /// <summary>
        /// 样本1
        /// </summary>
        public const string Sample1 = "Sample1";
        /// <summary>
        /// 设置目标反射片异常 {0}
        /// </summary>
        public const string Set_reflector_abnormality_format = "Set_reflector_abnormality_format";
        /// <summary>
        /// 周期{0}已经有控制点坐标
        /// </summary>
        public const string ControlPointCoordinateRecordRangeFormat = "ControlPointCoordinateRecordRangeFormat";
        /// <summary>
        /// 不限总裕量
        /// </summary>
        public const string Unrestricted_gross_margin = "Unrestricted_gross_margin";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string WeeklyReport = "WeeklyReport";
        /// <summary>
        /// 作业里程(km)
        /// </summary>
        public const string Mileage = "Mileage";
        /// <summary>
        /// 关闭时异常:{0}
        /// </summary>
        public const string Abnormal_during_shutdown_format = "Abnormal_during_shutdown_format";
        /// <summary>
        /// 累计变化dY(m)
        /// </summary>
        public const string Accumulated_dY = "Accumulated_dY";
        /// <summary>
        /// 测量Y(m)
        /// </summary>
        public const string MeasureY = "MeasureY";
        /// <summary>
        /// 没有电源模块设置
        /// </summary>
        public const string No_power_module_set_up = "No_power_module_set_up";
        /// <summary>
        /// One of several ...Only members, alongside BluetoothOnly, SokkiaOnly and
        /// Only_internet_access. Each value equals its name.
        /// </summary>
        public const string SerialPortOnly = "SerialPortOnly";
        /// <summary>
        /// 已经连接中，但未就绪
        /// </summary>
        public const string The_instrument_has_been_connected_but_not_released = "The_instrument_has_been_connected_but_not_released";
        /// <summary>
        /// 欢迎使用 房屋安全检测仪 自动化监测系统
        /// </summary>
        public const string Welcome_to_the_TMOS_Total_Station_Automated_Monitoring_System = "Welcome_to_the_TMOS_Total_Station_Automated_Monitoring_System";
        /// <summary>
        /// 测量点总数小于2
        /// </summary>
        public const string The_number_of_measurement_points_is_less_than_2 = "The_number_of_measurement_points_is_less_than_2";
        /// <summary>
        /// 测量值(m)
        /// </summary>
        public const string ObserveValueM = "ObserveValueM";
        /// <summary>
        /// 数据库存储错误，自动学习功能结束
        /// </summary>
        public const string Database_storage_error_automatic_learning_ends = "Database_storage_error_automatic_learning_ends";
        /// <summary>
        /// 正在等待重启
        /// </summary>
        public const string Waiting_for_restart = "Waiting_for_restart";
        /// <summary>
        /// {0}反算坐标
        /// </summary>
        public const string Reverse_calculate_coordinates_format = "Reverse_calculate_coordinates_format";
        /// <summary>
        /// Accdn(mm)
        /// </summary>
        public const string Accumulated_dN = "Accumulated_dN";
        /// <summary>
        /// 精度估算
        /// </summary>
        public const string E_Calculation_accuracy = "E_Calculation_accuracy";

        /// <summary>
        /// 功控矩阵示意：{0}/{1},功率值代码：{2}
        /// </summary>
        public const string PowerMatrixDesciptionFormat = "PowerMatrixDesciptionFormat";
        /// <summary>
        /// 没有学习点
        /// </summary>
        public const string No_learning_points = "No_learning_points";
        /// <summary>
        /// 正在连接
        /// </summary>
        public const string ConnectIng = "ConnectIng";
        /// <summary>
        /// 目标数量已经达到要求
        /// </summary>
        public const string The_target_quantity_has_reached_the_requirement = "The_target_quantity_has_reached_the_requirement";
        /// <summary>
        /// 修正Δ=S(Δ1-Δ2)
        /// </summary>
        public const string Correction_of_spherical_aberration = "Correction_of_spherical_aberration";
        /// <summary>
        /// 本次最大周期累计dE
        /// </summary>
        public const string The_maximum_cycle_of_dE_this_time = "The_maximum_cycle_of_dE_this_time";
        /// <summary>
        /// 温度超出范围
        /// </summary>
        public const string Temperature_exceeds_the_range = "Temperature_exceeds_the_range";
        /// <summary>
        /// 竖盘读数(dms)
        /// </summary>
        public const string Vertical_reading_dms = "Vertical_reading_dms";
        /// <summary>
        /// 雨量数据{0}
        /// </summary>
        public const string GetRainFallSuccessFormat = "GetRainFallSuccessFormat";
        /// <summary>
        /// 作业期
        /// </summary>
        public const string AtPeroidHeader = "AtPeroidHeader";
        /// <summary>
        /// 累计变化Accdn(mm)
        /// </summary>
        public const string Cumulative_change_dN_mm = "Cumulative_change_dN_mm";
        /// <summary>
        /// 输入
        /// </summary>
        public const string Input = "Input";
        /// <summary>
        /// 累积变量DE(毫米)
        /// </summary>
        public const string Cumulative91CF = "Cumulative91CF";
        /// <summary>
        /// 报告：监测点组（统计同一时刻测站到各点观测同一几何量的最大变化范围）[水平角之间]
        /// </summary>
        public const string Horizontal_angle_report = "Horizontal_angle_report";
        /// <summary>
        /// Value equals its name. Horizontal_angle_reading_difference_title declared later is the
        /// angle counterpart.
        /// </summary>
        public const string Horizontal_distance_reading_difference_title = "Horizontal_distance_reading_difference_title";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string No_missed_measure_records = "No_missed_measure_records";
        /// <summary>
        /// Bare stem of IndexErrorFormat, IndexErrorOverRun and IndexErrorSec; a separate value
        /// from each.
        /// </summary>
        public const string IndexError = "IndexError";
        /// <summary>
        /// {0}是自动学习点，是否更新坐标
        /// </summary>
        public const string StudyPointConfirmUpdate = "StudyPointConfirmUpdate";
        /// <summary>
        /// 所选择的时间没有检测复测任务集合导致不能启动
        /// </summary>
        public const string The_selected_time_does_not_have_a_test_return_task_set_resulting_in_startup_failure = "The_selected_time_does_not_have_a_test_return_task_set_resulting_in_startup_failure";
        /// <summary>
        /// 仪器型号{0}不正确，请修改型号后再重启电容感应位移计应用程序
        /// </summary>
        public const string ConfirmVersionFailedPlease590D4F4D = "ConfirmVersionFailedPlease590D4F4D";
        /// <summary>
        /// 温度(摄氏度)
        /// </summary>
        public const string Temperature = "Temperature";
        /// <summary>
        /// 上期(非K0N)观测值
        /// </summary>
        public const string Previous_peroid_observation = "Previous_peroid_observation";
        /// <summary>
        /// 本期与K0N差值(mm)
        /// </summary>
        public const string This_cycle_Vd = "This_cycle_Vd";
        /// <summary>
        /// 水平偏移量(m)
        /// </summary>
        public const string Horizontal_displacement = "Horizontal_displacement";
        /// <summary>
        /// 失败:{0}
        /// </summary>
        public const string Failed3 = "Failed3";
        /// <summary>
        /// 通讯响应超时
        /// </summary>
        public const string Connection_response_timeout = "Connection_response_timeout";
        /// <summary>
        /// 没有配置风速传感器
        /// </summary>
        public const string No_wind_speed_sensor_configured = "No_wind_speed_sensor_configured";
        /// <summary>
        /// 本次{0}变化量
        /// </summary>
        public const string Change_in_cycle_this_time_format = "Change_in_cycle_this_time_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string This_observation_header = "This_observation_header";
        /// <summary>
        /// 报告：单测站（统计相邻周期观测到的水平角的变化范围）
        /// </summary>
        public const string TheTaskPeriodRangeReportFormat = "TheTaskPeriodRangeReportFormat";
        /// <summary>
        /// 累积净空收敛曲线
        /// </summary>
        public const string Cumulative_net_clearance_convergence_curve = "Cumulative_net_clearance_convergence_curve";
        /// <summary>
        /// 本次变化速率(mm/d)Norm
        /// </summary>
        public const string Cumulative_rate_of_change_header = "Cumulative_rate_of_change_header";
        /// <summary>
        /// BUG！ 发现错误位置：BaseSingleStManagerial.GetAngle+{0}:{1}
        /// </summary>
        public const string BUG_occurred_located_at_BaseSingleStManagerial_GetAngle = "BUG_occurred_located_at_BaseSingleStManagerial_GetAngle";
        /// <summary>
        /// 任务没有设置点组
        /// </summary>
        public const string The_task_does_not_have_a_set_point_group = "The_task_does_not_have_a_set_point_group";
        /// <summary>
        /// 作业期{0}的数据<唯一ID:{1}>正在上传..
        /// </summary>
        public const string UploadTheProidDataFormat = "UploadTheProidDataFormat";
        /// <summary>
        /// Value equals its name. TargetPoint and Target are separate strings.
        /// </summary>
        public const string TargetPointHeader = "TargetPointHeader";
        /// <summary>
        /// 没有在数据库中找到大于最早数据时间的周期，数据入库到第一个周期。
        /// </summary>
        public const string No_period_found_that_is_less_than_the_first_data_time_data_is_stored_in_the_first_period_format = "No_period_found_that_is_less_than_the_first_data_time_data_is_stored_in_the_first_period_format";
        /// <summary>
        /// 验算..
        /// </summary>
        public const string AdjustmentCalculate = "AdjustmentCalculate";
        /// <summary>
        /// 导出Excel
        /// </summary>
        public const string ExportExcel = "ExportExcel";
        /// <summary>
        /// 反序列化失败
        /// </summary>
        public const string Desialization_failed_format = "Desialization_failed_format";
        /// <summary>
        /// 完成{0}关闭所有转角...{1}瞄准完成
        /// </summary>
        public const string CompletedCloseAllConvert63094EFB = "CompletedCloseAllConvert63094EFB";
        /// <summary>
        /// Distinct from Desialization_failed_format above. Both keep the spelling "Desialization",
        /// and Deserialization_error_format spells the word in full.
        /// </summary>
        public const string Desialization_failed = "Desialization_failed";
        /// <summary>
        /// 三等
        /// </summary>
        public const string Level3 = "Level3";
        /// <summary>
        /// 矫正(″)
        /// </summary>
        public const string CorrectionSecond = "CorrectionSecond";
        /// <summary>
        /// 上送平台:{0},platformInfo缺少
        /// </summary>
        public const string Upload_platform_platformInfo_lost_format = "Upload_platform_platformInfo_lost_format";
        /// <summary>
        /// 正在匹配
        /// </summary>
        public const string Matching_in_progress = "Matching_in_progress";
        /// <summary>
        /// 必须选择一个测站才能开始
        /// </summary>
        public const string Must_select_a_measuring_station_to_start_measuring = "Must_select_a_measuring_station_to_start_measuring";
        /// <summary>
        /// HTTP通讯错误:{0}
        /// </summary>
        public const string HttpError = "HttpError";
        /// <summary>
        /// N
        /// </summary>
        public const string No = "No";
        /// <summary>
        /// 没有找到目标反射器:{0}
        /// </summary>
        public const string TargetNoFoundFormat = "TargetNoFoundFormat";
        /// <summary>
        /// 作业期{0}和基准期不存在共有点
        /// </summary>
        public const string ThePointCoordinateVectorBetweenPeroidFormat = "ThePointCoordinateVectorBetweenPeroidFormat";
        /// <summary>
        /// 基准期和当前期绑定仪器型号22`22不一致
        /// </summary>
        public const string Cn88AB906E6321 = "Cn88AB906E6321";
        /// <summary>
        /// 本次搜索已经完成.共计：{0}
        /// </summary>
        public const string CompletedSaveFormat = "CompletedSaveFormat";
        /// <summary>
        /// Value equals its name. Horizontal_angle_report and HorizontalHeader are separate
        /// strings.
        /// </summary>
        public const string Horizontal_angle_header = "Horizontal_angle_header";
        /// <summary>
        /// 设置功控{0}失败，请重试
        /// </summary>
        public const string Failed_to_set_power_please_try_again = "Failed_to_set_power_please_try_again";
        /// <summary>
        /// 测量定角测边拟合图形
        /// </summary>
        public const string Fixed_direction_and_distance_Title = "Fixed_direction_and_distance_Title";
        /// <summary>
        /// 精度估算平差后
        /// </summary>
        public const string Overall_relative_closure_error = "Overall_relative_closure_error";
        /// <summary>
        /// 没有找到报告{0}
        /// </summary>
        public const string NoFoundReportFormat = "NoFoundReportFormat";
        /// <summary>
        /// 天顶角观测值(度/分/秒)
        /// </summary>
        public const string Vertical_angle_header = "Vertical_angle_header";
        /// <summary>
        /// 未处理的异常:{0}
        /// </summary>
        public const string Unprocessed_exceptions_format = "Unprocessed_exceptions_format";
        /// <summary>
        /// 设置反射器失败{0}
        /// </summary>
        public const string Failed_to_set_reflector_format = "Failed_to_set_reflector_format";
        /// <summary>
        /// 本次所有周期中dE最大值
        /// </summary>
        public const string Accumulated_dE = "Accumulated_dE";
        /// <summary>
        /// 本次最大周期累计dN
        /// </summary>
        public const string The_maximum_period_of_dN_this_time = "The_maximum_period_of_dN_this_time";
        /// <summary>
        /// 本次变化速率(mm/d)
        /// </summary>
        public const string The_rate_of_change_this_time_header = "The_rate_of_change_this_time_header";
        /// <summary>
        /// 4前公
        /// </summary>
        public const string Public_point = "Public_point";
        /// <summary>
        /// 模拟测量完成共用时3秒
        /// </summary>
        public const string Simulated_measurement_completed_in_3_seconds = "Simulated_measurement_completed_in_3_seconds";
        /// <summary>
        /// 需要测量隧道顶点
        /// </summary>
        public const string It_is_necessary_to_measure_the_vertex_of_the_tunnel = "It_is_necessary_to_measure_the_vertex_of_the_tunnel";
        /// <summary>
        /// 测距存在未处理的异常！
        /// </summary>
        public const string There_is_an_unprocessed_exception_in_the_distance_measurement = "There_is_an_unprocessed_exception_in_the_distance_measurement";
        /// <summary>
        /// 获取角度時異常:{0}
        /// </summary>
        public const string Abnormal_angle_acquisition_format = "Abnormal_angle_acquisition_format";
        /// <summary>
        /// 倾斜角度值超出设置范围
        /// </summary>
        public const string TiltOverFlowFormat = "TiltOverFlowFormat";
        /// <summary>
        /// 发送
        /// </summary>
        public const string Send = "Send";
        /// <summary>
        /// 在线
        /// </summary>
        public const string Online = "Online";
        /// <summary>
        /// 不似圆
        /// </summary>
        public const string Dissimilar_groups_format = "Dissimilar_groups_format";
        /// <summary>
        /// 控制点或拟稳点
        /// </summary>
        public const string Control_point_or_quasi_stable_point = "Control_point_or_quasi_stable_point";
        /// <summary>
        /// 正在导出 {0}周期数据... 
        /// </summary>
        public const string Exporting_cycle_cyc_format = "Exporting_cycle_cyc_format";
        /// <summary>
        /// 当前周期{0}数据不足，尝试使用{1}周期的数据进行统计{2}次
        /// </summary>
        public const string DataNotEnoughtAndUseMultRoundPeroidData = "DataNotEnoughtAndUseMultRoundPeroidData";
        /// <summary>
        /// XM9505双通道不锈钢光学雨量传感器
        /// </summary>
        public const string XM9505_Dual_Channel_Stainless_Steel_Optical_Rain_Sensor = "XM9505_Dual_Channel_Stainless_Steel_Optical_Rain_Sensor";
        /// <summary>
        /// 必须测量起始点
        /// </summary>
        public const string The_starting_point_must_be_measured = "The_starting_point_must_be_measured";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Mean = "Mean";
        /// <summary>
        /// 方位角
        /// </summary>
        public const string Azimuth = "Azimuth";
        /// <summary>
        /// 添加{0}发送成功
        /// </summary>
        public const string SuccessAdd54CD5E94 = "SuccessAdd54CD5E94";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Secondary = "Secondary";
        /// <summary>
        /// 目标反射片{0}没有搜索到目标
        /// </summary>
        public const string NoTargetFound = "NoTargetFound";
        /// <summary>
        /// 设置{0}发送成功
        /// </summary>
        public const string SuccessSend79817528 = "SuccessSend79817528";
        /// <summary>
        /// 任务遥控器
        /// </summary>
        public const string TaskControllerTitle = "TaskControllerTitle";
        /// <summary>
        /// Hex-like name used as it stands; its value is the same text.
        /// </summary>
        public const string Cn680751C65E272 = "Cn680751C65E272";
        /// <summary>
        /// 本次水平角变化量
        /// </summary>
        public const string The_horizontal_angle_change_this_time = "The_horizontal_angle_change_this_time";
        /// <summary>
        /// 测角异常
        /// </summary>
        public const string AbnormalAngleMeasureFormat = "AbnormalAngleMeasureFormat";
        /// <summary>
        /// 棱镜常数过大
        /// </summary>
        public const string Too_Frequent_operations = "Too_Frequent_operations";
        /// <summary>
        /// 高程(m)
        /// </summary>
        public const string HeightValue = "HeightValue";
        /// <summary>
        /// 未知前视点
        /// </summary>
        public const string KnownPointCountTitle = "KnownPointCountTitle";
        /// <summary>
        /// 一级报警
        /// </summary>
        public const string First_level_warning = "First_level_warning";
        /// <summary>
        /// 本次变化量(E，N，M)
        /// </summary>
        public const string This_change_amount = "This_change_amount";
        /// <summary>
        /// 点名
        /// </summary>
        public const string PointNameHeader = "PointNameHeader";
        /// <summary>
        /// 测角误差矩阵:观测值{0}
        /// </summary>
        public const string AngleMeasureResidualAngleMatrix5E386570Format = "AngleMeasureResidualAngleMatrix5E386570Format";
        /// <summary>
        /// 不能删除内置反射器!!
        /// </summary>
        public const string Cannot_delete_built_in_prism = "Cannot_delete_built_in_prism";
        /// <summary>
        /// 多点单周期-{0}单测回滤除结果
        /// </summary>
        public const string Multi_point_single_cycle_filtering_format = "Multi_point_single_cycle_filtering_format";
        /// <summary>
        /// Paired in subject with CompareStation; both values equal their names.
        /// </summary>
        public const string ComparePoint = "ComparePoint";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Design = "Design";
        /// <summary>
        /// Differs from MeasurementComplete only in underscores and the ending "d"; the two are
        /// separate strings.
        /// </summary>
        public const string Measurement_completed = "Measurement_completed";
        /// <summary>
        /// 自动整平底座通讯错误
        /// </summary>
        public const string Automatic_leveling_base_communication_error = "Automatic_leveling_base_communication_error";
        /// <summary>
        /// 作业期序号:监测点{0}没有坐标
        /// </summary>
        public const string PointOfPeriodRangeOfTheTaskFormat = "PointOfPeriodRangeOfTheTaskFormat";
        /// <summary>
        /// 累计继承dE容限(T0-T)
        /// </summary>
        public const string Accumulated_dE_inheritance_amount = "Accumulated_dE_inheritance_amount";
        /// <summary>
        /// 盘左
        /// </summary>
        public const string FaceLeft = "FaceLeft";
        /// <summary>
        /// Ends in the digit 3. MonthYearDayFormat is a separate string.
        /// </summary>
        public const string MonthYearDay3 = "MonthYearDay3";
        /// <summary>
        /// Value equals its name. ThePeroidOfTaskFormat is a separate string.
        /// </summary>
        public const string ThePeriodFormat = "ThePeriodFormat";
        /// <summary>
        /// N方向坐标精度(mm)
        /// </summary>
        public const string N_calculation_accuracy = "N_calculation_accuracy";
        /// <summary>
        /// Uses the "Peroid" spelling found in many names in this class; the value copies it.
        /// </summary>
        public const string PeroidHeader = "PeroidHeader";
        /// <summary>
        /// 获取倾斜数据发生错误:{0}
        /// </summary>
        public const string Occurred_when_obtaining_skewed_data_format = "Occurred_when_obtaining_skewed_data_format";
        /// <summary>
        /// 测站：{0}绑定的仪器没有连接
        /// </summary>
        public const string InstrumentOfStationUnConnectFormat = "InstrumentOfStationUnConnectFormat";
        /// <summary>
        /// 仪器通讯超时：{0}
        /// </summary>
        public const string Instrument_Communication_timeout_format = "Instrument_Communication_timeout_format";
        /// <summary>
        /// 标记完成，测量统计需重新计算
        /// </summary>
        public const string Marking_completed_need_to_recalculate_measurement_statistics = "Marking_completed_need_to_recalculate_measurement_statistics";
        /// <summary>
        /// Hex-like name used as it stands; its value is the same text.
        /// </summary>
        public const string Count5BFB627E = "Count5BFB627E";
        /// <summary>
        /// Shares its hex-like ending with SuccessSend79817528 and SuccessSend798175282; each is
        /// its own value.
        /// </summary>
        public const string SendFailedStatePlease79817528 = "SendFailedStatePlease79817528";
        /// <summary>
        /// 与前一次非基准周期相比
        /// </summary>
        public const string Compared_to_the_previous_unstable_cycle = "Compared_to_the_previous_unstable_cycle";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string The_project_Single_point_multi_cycle_variation = "The_project_Single_point_multi_cycle_variation";
        /// <summary>
        /// 测距复测第{0}秒
        /// </summary>
        public const string Distance_re_measurement_in_seconds_format = "Distance_re_measurement_in_seconds_format";
        /// <summary>
        /// 布尔沙七参数
        /// </summary>
        public const string Bursa_Seven_Parameters_title = "Bursa_Seven_Parameters_title";
        /// <summary>
        /// 自动读取仪器气象要素成功：{0}摄氏度 {1}hppa
        /// </summary>
        public const string PressureTemperatureReadFormat = "PressureTemperatureReadFormat";
        /// <summary>
        /// 时间设置必须选择
        /// </summary>
        public const string Time_setting_must_be_selected = "Time_setting_must_be_selected";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Universal_protective_cover = "Universal_protective_cover";
        /// <summary>
        /// 成功获取风速{0}m/s
        /// </summary>
        public const string Successfully_obtained_wind_speed_format = "Successfully_obtained_wind_speed_format";
        /// <summary>
        /// 近似坐标
        /// </summary>
        public const string Approximate_coordinates = "Approximate_coordinates";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Path_must_be_filled_in = "Path_must_be_filled_in";
        /// <summary>
        /// Bare form of HorizontalDistanceHeader and HorizontalDistanceMm; a separate value from
        /// each. The member named HorizontalAngle holds its own name, not this one.
        /// </summary>
        public const string HorizontalDistance = "HorizontalDistance";
        /// <summary>
        /// 秒
        /// </summary>
        public const string Second = "Second";
        /// <summary>
        /// {0}保护罩未连接
        /// </summary>
        public const string Protective_cover_not_connected_format = "Protective_cover_not_connected_format";
        /// <summary>
        /// 继承前Accde(mm)
        /// </summary>
        public const string Accumulated_dE_before_inheritance = "Accumulated_dE_before_inheritance";
        /// <summary>
        /// 报告：多点单周期（走最佳数据）
        /// </summary>
        public const string Multiple_point_single_cycle_best_report = "Multiple_point_single_cycle_best_report";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Mean_rainfall_format = "Mean_rainfall_format";
        /// <summary>
        /// Value equals its name. Calculation_accuracy_check is the shorter, separate string.
        /// </summary>
        public const string Task_Calculation_accuracy_check_format = "Task_Calculation_accuracy_check_format";
        /// <summary>
        /// Hex-like name used as it stands.
        /// </summary>
        public const string NoSet68C067E5 = "NoSet68C067E5";
        /// <summary>
        /// Hex-like name used as it stands; its value is the same text.
        /// </summary>
        public const string Open8BBE5907 = "Open8BBE5907";
        /// <summary>
        /// Value equals its name. Task_remote_controller_DLL_lost_format is a separate string.
        /// </summary>
        public const string Upload_platform_DLL_lost = "Upload_platform_DLL_lost";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Monitoring_company_title = "Monitoring_company_title";
        /// <summary>
        /// 该监测点{0}在基准期{1}和此时期未获得配置文件中约定数目的数据
        /// </summary>
        public const string BasePeroidIsThePeroidSumAccVer = "BasePeroidIsThePeroidSumAccVer";
        /// <summary>
        /// 上一次点组文件坐标
        /// </summary>
        public const string Last_time_coordinates_header = "Last_time_coordinates_header";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Observation_angle_format = "Observation_angle_format";
        /// <summary>
        /// 实测水平度盘偏差角：{0}
        /// </summary>
        public const string Actual_measured_horizontal_deviation_angle_description = "Actual_measured_horizontal_deviation_angle_description";
        /// <summary>
        /// Value equals its name. At over a hundred characters it is still an ordinary string, and
        /// only an exact match equals it.
        /// </summary>
        public const string No_report_point_group_has_been_specified_Please_specify_a_point_group_in_More_and_ReportSettings = "No_report_point_group_has_been_specified_Please_specify_a_point_group_in_More_and_ReportSettings";
        /// <summary>
        /// 当前切片有{0}份数据没有被选择
        /// </summary>
        public const string CycleSelectPlease64CD4F5C = "CycleSelectPlease64CD4F5C";
        /// <summary>
        /// 恢复测量
        /// </summary>
        public const string Restore_measurement_format = "Restore_measurement_format";
        /// <summary>
        /// 本次变化量dX(m)
        /// </summary>
        public const string This_time_dX = "This_time_dX";
        /// <summary>
        /// VD观测值(m)
        /// </summary>
        public const string VD_observation_value_m = "VD_observation_value_m";
        /// <summary>
        /// 累计变化量dZ(m)
        /// </summary>
        public const string Accumulated_dZ_header = "Accumulated_dZ_header";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string FailedOpenFormat = "FailedOpenFormat";
        /// <summary>
        /// 斜距（非顶点）观测值（m）
        /// </summary>
        public const string SlopeDistanceValueTitle = "SlopeDistanceValueTitle";
        /// <summary>
        /// 需要等待更高级的任务执行该任务暂停{0}
        /// </summary>
        public const string Higher_level_tasks_need_to_be_executed_this_task_is_paused_format = "Higher_level_tasks_need_to_be_executed_this_task_is_paused_format";
        /// <summary>
        /// 时间设置有误,漏测之前的周期{0}
        /// </summary>
        public const string Complete_a_cycle_measurement_the_first_data_time_format = "Complete_a_cycle_measurement_the_first_data_time_format";
        /// <summary>
        /// {0}没有设置平差方法
        /// </summary>
        public const string NoAdjustAtThePeroidFormat = "NoAdjustAtThePeroidFormat";
        /// <summary>
        /// 基准期参考方向
        /// </summary>
        public const string Reference_period_reference_direction_Har = "Reference_period_reference_direction_Har";
        /// <summary>
        /// 没有获取到{1}观测的作业期{0}数据
        /// </summary>
        public const string GetThePeroidDataFailFormat = "GetThePeroidDataFailFormat";
        /// <summary>
        /// 旋转角度异常:{0}
        /// </summary>
        public const string Abnormal_rotation_error_format = "Abnormal_rotation_error_format";
        /// <summary>
        /// Value equals its name. AdjustmentMode and Adjustment are separate strings.
        /// </summary>
        public const string AdjustmentSet = "AdjustmentSet";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string This_connection_method_is_not_supported = "This_connection_method_is_not_supported";
        /// <summary>
        /// 正在搜索第{0}期自动学习点...
        /// </summary>
        public const string Searching_for_study_points_format = "Searching_for_study_points_format";
        /// <summary>
        /// 整体的搜索次数已经达到上限，搜索结束
        /// </summary>
        public const string The_overall_search_count_has_reached_the_upper_limit_and_the_search_has_been_completed = "The_overall_search_count_has_reached_the_upper_limit_and_the_search_has_been_completed";
        /// <summary>
        /// 作业期{0}没有进行验算
        /// </summary>
        public const string NoAdjustDataAtThePeroidFormat = "NoAdjustDataAtThePeroidFormat";
        /// <summary>
        /// 湿度(%)
        /// </summary>
        public const string Humidity = "Humidity";
        /// <summary>
        /// 本次变化速率(mm/天)，基于上一非基准周期
        /// </summary>
        public const string The_maximum_rate_of_change_this_time_header = "The_maximum_rate_of_change_this_time_header";
        /// <summary>
        /// 监测时间
        /// </summary>
        public const string ObservationDate = "ObservationDate";
        /// <summary>
        /// 自动设置气象要素失败:{0}
        /// </summary>
        public const string Automatically_set_temperature_and_pressure_error_format = "Automatically_set_temperature_and_pressure_error_format";
        /// <summary>
        /// 净空收敛
        /// </summary>
        public const string Clearance_convergence = "Clearance_convergence";
        /// <summary>
        /// 斜距(m)
        /// </summary>
        public const string SlopeDistanceHeader = "SlopeDistanceHeader";
        /// <summary>
        /// 改正(″)
        /// </summary>
        public const string Correction = "Correction";
        /// <summary>
        /// UnPass
        /// </summary>
        public const string UnPass = "UnPass";
        /// <summary>
        /// 垂直距离突变
        /// </summary>
        public const string Vertical_distance_mutation = "Vertical_distance_mutation";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Do_not_recalculate = "Do_not_recalculate";
        /// <summary>
        /// 电源开启
        /// </summary>
        public const string PowerOn = "PowerOn";
        /// <summary>
        /// 本次变化量dN累计：
        /// </summary>
        public const string ThisDnSum = "ThisDnSum";
        /// <summary>
        /// 累计继承dN周期(T0-T)
        /// </summary>
        public const string Accumulated_inheritance_of_dN_header = "Accumulated_inheritance_of_dN_header";
        /// <summary>
        /// 获取角度异常：{0}
        /// </summary>
        public const string AbnormalAngleGetFormat = "AbnormalAngleGetFormat";
        /// <summary>
        /// 点组已经被修改
        /// </summary>
        public const string The_point_group_has_been_modified = "The_point_group_has_been_modified";
        /// <summary>
        /// mms
        /// </summary>
        public const string MASecond = "MASecond";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CumulativeOverrun = "CumulativeOverrun";
        /// <summary>
        /// 全站仪已经成功进行自动整平设置
        /// </summary>
        public const string The_total_station_has_successfully_checked_and_set_up_automatic_leveling = "The_total_station_has_successfully_checked_and_set_up_automatic_leveling";
        /// <summary>
        /// 南方IControl-T内置气象读取器
        /// </summary>
        public const string In_IControlT_temperature_and_pressure_reader = "In_IControlT_temperature_and_pressure_reader";
        /// <summary>
        /// 在作业期{0}搜寻基准期{1}的漏测数据
        /// </summary>
        public const string Search_for_missing_data_from_the_previous_cycle_in_this_cycle_format = "Search_for_missing_data_from_the_previous_cycle_in_this_cycle_format";
        /// <summary>
        /// 后方交会残差
        /// </summary>
        public const string Residual_of_rear_intersection = "Residual_of_rear_intersection";
        /// <summary>
        /// 这次观测(T)
        /// </summary>
        public const string This_observation_period = "This_observation_period";
        /// <summary>
        /// 设置反射器{0}异常
        /// </summary>
        public const string Setting_reflector_error_format = "Setting_reflector_error_format";
        /// <summary>
        /// 累计偏移量(mm)
        /// </summary>
        public const string CumulativeOffsetMm = "CumulativeOffsetMm";
        /// <summary>
        /// Single word. Covariance_weighting and NEZ_covariance_matrix_title are separate strings.
        /// </summary>
        public const string Covariance = "Covariance";
        /// <summary>
        /// 通讯中断
        /// </summary>
        public const string Communication_interruption = "Communication_interruption";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Inspector = "Inspector";
        /// <summary>
        /// 导线三角高程近似平差
        /// </summary>
        public const string Approximate_adjustment_of_the_elevation_of_the_conductor_triangle = "Approximate_adjustment_of_the_elevation_of_the_conductor_triangle";
        /// <summary>
        /// 已离线
        /// </summary>
        public const string Offline = "Offline";
        /// <summary>
        /// 成功{0}
        /// </summary>
        public const string Success4F7F80FD = "Success4F7F80FD";
        /// <summary>
        /// Value equals its name. The_starting_point_must_be_measured is a separate string.
        /// </summary>
        public const string Starting_point = "Starting_point";
        /// <summary>
        /// 未连接保护罩
        /// </summary>
        public const string Not_connected_protective_cover = "Not_connected_protective_cover";
        /// <summary>
        /// 作业期：{0}-{1}
        /// </summary>
        public const string TaskPeroidReportFormat = "TaskPeroidReportFormat";
        /// <summary>
        /// 测量异常目标反射器没有找到或已经测量超时
        /// </summary>
        public const string Measurement_exception_target_not_found_or_measurement_timeout = "Measurement_exception_target_not_found_or_measurement_timeout";
        /// <summary>
        /// 检索到的期数不正确
        /// </summary>
        public const string The_query_cycle_is_incorrect = "The_query_cycle_is_incorrect";
        /// <summary>
        /// 本次V2相对V1变化(sec)
        /// </summary>
        public const string CumulativeVarSec = "CumulativeVarSec";
        /// <summary>
        /// 雨量数据处理失败。原因中误差:{0}
        /// </summary>
        public const string MeanSquareErrorRainfallFormat = "MeanSquareErrorRainfallFormat";
        /// <summary>
        /// {0}型号验证失败,请确认是否开启并连接成功.{1}
        /// </summary>
        public const string TypeFailedConfirmOpenPlease8BBE5907 = "TypeFailedConfirmOpenPlease8BBE5907";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Actual_measurement = "Actual_measurement";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string The_instrument_has_not_been_initialized_please_initialize_it_first_format = "The_instrument_has_not_been_initialized_please_initialize_it_first_format";
        /// <summary>
        /// 极简16进制协议
        /// </summary>
        public const string Simple_Hexadecimal_Protocol = "Simple_Hexadecimal_Protocol";
        /// <summary>
        /// 测距异常:{0}
        /// </summary>
        public const string Distance_measurement_anomal_format = "Distance_measurement_anomal_format";
        /// <summary>
        /// 报告：监测点组[{0}-{1}最佳数据]
        /// </summary>
        public const string SimpleCoordOuputBestReportNameFormat = "SimpleCoordOuputBestReportNameFormat";
        /// <summary>
        /// 无对应平差方式
        /// </summary>
        public const string There_is_no_corresponding_adjustment_method = "There_is_no_corresponding_adjustment_method";
        /// <summary>
        /// 传感器【{0}】测值{1}必须设置
        /// </summary>
        public const string SettingMustBeSetValue = "SettingMustBeSetValue";
        /// <summary>
        /// 类型：{0},，定义：{1}
        /// </summary>
        public const string ErrorCodeFormat = "ErrorCodeFormat";
        /// <summary>
        /// 本次变化量：
        /// </summary>
        public const string DifferenceCurrentDistanceFormat = "DifferenceCurrentDistanceFormat";
        /// <summary>
        /// 单次观测值就不再使用前面检核结果了
        /// </summary>
        public const string SimpleCoordOuputBestReportUseDataTips = "SimpleCoordOuputBestReportUseDataTips";
        /// <summary>
        /// Hex-like name used as it stands.
        /// </summary>
        public const string Cn590D67E58005 = "Cn590D67E58005";
        /// <summary>
        /// 本次变化量Σ：
        /// </summary>
        public const string DifferenceCurrentCumulativeDistanceFormat = "DifferenceCurrentCumulativeDistanceFormat";
        /// <summary>
        /// Angle counterpart of Horizontal_distance_reading_difference_title; each value equals its
        /// name.
        /// </summary>
        public const string Horizontal_angle_reading_difference_title = "Horizontal_angle_reading_difference_title";
        /// <summary>
        /// Value keeps the spelling "Baes" as in the identifier.
        /// </summary>
        public const string BaesPeroid = "BaesPeroid";
        /// <summary>
        /// Single word, the shortest of the Target-prefixed members.
        /// </summary>
        public const string Target = "Target";
        /// <summary>
        /// 添加{0}
        /// </summary>
        public const string AddSelfDefine = "AddSelfDefine";
        /// <summary>
        /// 本期
        /// </summary>
        public const string Cn9ED14F53 = "Cn9ED14F53";
        /// <summary>
        /// 平差后数据（坐标，平差等级）
        /// </summary>
        public const string Adjustment_coordinates_and_their_accuracy = "Adjustment_coordinates_and_their_accuracy";
        /// <summary>
        /// 作业期{0}存在测站数据
        /// </summary>
        public const string ThePeriodExsitTheStationDataFormat = "ThePeriodExsitTheStationDataFormat";
        /// <summary>
        /// 账户或者密码不对,您输入了{0}次
        /// </summary>
        public const string InfoLoginError = "InfoLoginError";
        /// <summary>
        /// 关掉当前软件
        /// </summary>
        public const string ShutDownApplication = "ShutDownApplication";
        /// <summary>
        /// 竖直角(dms)
        /// </summary>
        public const string ZenithAngleHeader = "ZenithAngleHeader";
        /// <summary>
        /// Distinct from PointNameExists declared near the end; the two differ by the word
        /// "Already".
        /// </summary>
        public const string PointNameAlreadyExists = "PointNameAlreadyExists";
        /// <summary>
        /// 移除压温测值异常后继续
        /// </summary>
        public const string RemovePressureTemperatureUnstableDataAndContinueFormat = "RemovePressureTemperatureUnstableDataAndContinueFormat";
        /// <summary>
        /// 总用时：{0}
        /// </summary>
        public const string Total_time_taken_format = "Total_time_taken_format";
        /// <summary>
        /// 监测点名
        /// </summary>
        public const string MonitorPointNameHeader = "MonitorPointNameHeader";
        /// <summary>
        /// {0}十次可能出错直接退出
        /// </summary>
        public const string ConfirmContinueWhileExceptionHappendFormat = "ConfirmContinueWhileExceptionHappendFormat";
        /// <summary>
        /// 零方向盘左、右平均值
        /// </summary>
        public const string Mean_zeroing_angle_dms = "Mean_zeroing_angle_dms";
        /// <summary>
        /// 当前观测点
        /// </summary>
        public const string CurrentObservation = "CurrentObservation";
        /// <summary>
        /// 停止匹配
        /// </summary>
        public const string Stop_matching = "Stop_matching";
        /// <summary>
        /// Value equals its name. SlopeDistanceHeader and SlopeDistanceValueTitle are separate
        /// strings.
        /// </summary>
        public const string SlopeDistanceFormat = "SlopeDistanceFormat";
        /// <summary>
        /// 日报：监测点组（输出历史最大变化范围）
        /// </summary>
        public const string Daily_report = "Daily_report";
        /// <summary>
        /// 继承周期
        /// </summary>
        public const string Inheritance_cycle = "Inheritance_cycle";
        /// <summary>
        /// 测量距离
        /// </summary>
        public const string Measuring_distance = "Measuring_distance";
        /// <summary>
        /// Z 超载
        /// </summary>
        public const string Z_Overrun_format = "Z_Overrun_format";
        /// <summary>
        /// Hex-like name used as it stands.
        /// </summary>
        public const string Cn5B8B4F53 = "Cn5B8B4F53";
        /// <summary>
        /// 本次气象要素值
        /// </summary>
        public const string TemperatureTitle = "TemperatureTitle";
        /// <summary>
        /// 数据：{0}
        /// </summary>
        public const string DataFormat = "DataFormat";
        /// <summary>
        /// 变化速率(mm/天):{0}
        /// </summary>
        public const string ValueOfMMperDay = "ValueOfMMperDay";
        /// <summary>
        /// 水平盘读数(度分秒)
        /// </summary>
        public const string Horizontal_dial_reading = "Horizontal_dial_reading";
        /// <summary>
        /// 三维联合平差
        /// </summary>
        public const string Three_dimensional_joint_adjustment = "Three_dimensional_joint_adjustment";
        /// <summary>
        /// 启动期间角度测量已经完成:{0}
        /// </summary>
        public const string Angle_measurement_completed_during_startup = "Angle_measurement_completed_during_startup";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ThisPeroidTimeIsEarlyThanThePeroidFormat = "ThisPeroidTimeIsEarlyThanThePeroidFormat";
        /// <summary>
        /// 设置测距{0}次数
        /// </summary>
        public const string MeasureReCountFormat = "MeasureReCountFormat";
        /// <summary>
        /// 多点及多周期的几何量之间的累计变化量
        /// </summary>
        public const string Accumulated_changes_over_multiple_points_and_periods = "Accumulated_changes_over_multiple_points_and_periods";
        /// <summary>
        /// 验前空间距离中误差{0}
        /// </summary>
        public const string Mean_square_error_in_prior_spatial_distance_format = "Mean_square_error_in_prior_spatial_distance_format";
        /// <summary>
        /// 数据发送失败
        /// </summary>
        public const string Sending_data_failed = "Sending_data_failed";
        /// <summary>
        /// 测量手簿
        /// </summary>
        public const string Measurement_Handbook = "Measurement_Handbook";
        /// <summary>
        /// Base of ThePeroidOfTaskVar and ThePeroidOfTaskFormat; a separate value from each.
        /// </summary>
        public const string ThePeroidOfTask = "ThePeroidOfTask";
        /// <summary>
        /// Header variant of PreviousObserve; a separate value.
        /// </summary>
        public const string PreviousObserveHeader = "PreviousObserveHeader";
        /// <summary>
        /// 缺失的监测点{0}
        /// </summary>
        public const string Missing_measurement_points_title = "Missing_measurement_points_title";
        /// <summary>
        /// One of the ...Only members with SerialPortOnly and SokkiaOnly.
        /// </summary>
        public const string BluetoothOnly = "BluetoothOnly";
        /// <summary>
        /// 测量自动暂停
        /// </summary>
        public const string AutoPause = "AutoPause";
        /// <summary>
        /// 发送
        /// </summary>
        public const string SuccessSend798175282 = "SuccessSend798175282";
        /// <summary>
        /// 坐标差
        /// </summary>
        public const string Coordinate = "Coordinate";
        /// <summary>
        /// 控制点全站仪原始坐标
        /// </summary>
        public const string ControlPointOriginalCoordinate = "ControlPointOriginalCoordinate";
        /// <summary>
        /// 测站近似坐标
        /// </summary>
        public const string Approximate_coordinates_of_the_measuring_station = "Approximate_coordinates_of_the_measuring_station";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MonitorSection = "MonitorSection";
        /// <summary>
        /// Value equals its name, with "Poweroff" written as one word.
        /// </summary>
        public const string CancelPoweroffBetweenPeroids = "CancelPoweroffBetweenPeroids";
        /// <summary>
        /// 站点学习，出发点：{0}，自动学习总用时{1}秒，
        /// </summary>
        public const string StudyPointIngTotal7CBE6D4BFormat = "StudyPointIngTotal7CBE6D4BFormat";
        /// <summary>
        /// 通信异常
        /// </summary>
        public const string Communication_anomaly = "Communication_anomaly";
        /// <summary>
        /// 时间差-迭代高差残差{0}
        /// </summary>
        public const string Time_iteration_height_difference_residual_format = "Time_iteration_height_difference_residual_format";
        /// <summary>
        /// 修正后坐标增量
        /// </summary>
        public const string Coordinate_increment_after_correction = "Coordinate_increment_after_correction";
        /// <summary>
        /// 没有明确的净空收敛设置
        /// </summary>
        public const string No_clear_space_convergence_set = "No_clear_space_convergence_set";
        /// <summary>
        /// 接收的字节数大于缓冲区
        /// </summary>
        public const string Receiving_bytes_larger_than_buffer = "Receiving_bytes_larger_than_buffer";
        /// <summary>
        /// Value equals its name. Communication_interruption is its shorter, separate form.
        /// </summary>
        public const string Communication_interruption_automatic_learning_ends = "Communication_interruption_automatic_learning_ends";
        /// <summary>
        /// 空间距离
        /// </summary>
        public const string Spatial_distance = "Spatial_distance";
        /// <summary>
        /// 两个重叠读数最大差值(DE,DN,M)
        /// </summary>
        public const string Maximum_difference_between_two_overlapping_readings_title = "Maximum_difference_between_two_overlapping_readings_title";
        /// <summary>
        /// 目标尚未测量，请搜索下一个分区
        /// </summary>
        public const string The_target_has_not_been_measured_search_for_the_next_area = "The_target_has_not_been_measured_search_for_the_next_area";
        /// <summary>
        /// 总用时:{0}
        /// </summary>
        public const string Total65365230 = "Total65365230";
        /// <summary>
        /// 正常
        /// </summary>
        public const string NormalHeader = "NormalHeader";
        /// <summary>
        /// 本次dZ(mm)
        /// </summary>
        public const string ThisMeasureDZ = "ThisMeasureDZ";
        /// <summary>
        /// 仪器忙请稍后重试
        /// </summary>
        public const string The_instrument_is_busy_please_try_again_later = "The_instrument_is_busy_please_try_again_later";
        /// <summary>
        /// 累计变化量Accdn(mm)
        /// </summary>
        public const string Accumulated_dN_mn_header = "Accumulated_dN_mn_header";
        /// <summary>
        /// 协因数矩阵:{0}
        /// </summary>
        public const string NEZ_covariance_matrix_title = "NEZ_covariance_matrix_title";
        /// <summary>
        /// 本次dZ(m)
        /// </summary>
        public const string ThisDZMm = "ThisDZMm";
        /// <summary>
        /// Sokkia暂不支持获取棱镜坐标
        /// </summary>
        public const string Sokia_does_not_support_GetPrismCoordiante = "Sokia_does_not_support_GetPrismCoordiante";
        /// <summary>
        /// 坐标差不等式约束平差
        /// </summary>
        public const string Distance_difference_constraint = "Distance_difference_constraint";
        /// <summary>
        /// 提醒：保护罩已经悬挂，无需再开启保护罩
        /// </summary>
        public const string ProtectCoverHangingWarningFormat = "ProtectCoverHangingWarningFormat";
        /// <summary>
        /// 站点{0}自动计算近似坐标，lx:{1}，比例:{2}，roate:{3}，y结果{4}.
        /// </summary>
        public const string StudyPointCalculateAproCoordinateFormat = "StudyPointCalculateAproCoordinateFormat";
        /// <summary>
        /// 项目单位统计
        /// </summary>
        public const string ProjectCalculate = "ProjectCalculate";
        /// <summary>
        /// 已经存在{0}报告
        /// </summary>
        public const string ReportAlradyExistFormat = "ReportAlradyExistFormat";
        /// <summary>
        /// Value equals its name. Reference_period_Har is its angle counterpart.
        /// </summary>
        public const string Reference_period_Vd = "Reference_period_Vd";
        /// <summary>
        /// 高程(m)
        /// </summary>
        public const string StationHightTitle = "StationHightTitle";
        /// <summary>
        /// Json格式不正确
        /// </summary>
        public const string JsonFormatUnCorrect = "JsonFormatUnCorrect";
        /// <summary>
        /// 获取仪器气象要素超时
        /// </summary>
        public const string Obtaining_instrument_temperature_and_pressure_timeout = "Obtaining_instrument_temperature_and_pressure_timeout";
        /// <summary>
        /// ≯
        /// </summary>
        public const string East = "East";
        /// <summary>
        /// Ends in the digit 2. SendFailed and SendFailed4F7F80FD are separate strings.
        /// </summary>
        public const string SendFailedData2 = "SendFailedData2";
        /// <summary>
        /// 平距累计(mm)
        /// </summary>
        public const string DXAcc = "DXAcc";
        /// <summary>
        /// 对向观测平距较差(m)
        /// </summary>
        public const string Opposite_observation_HD_Diff_Title = "Opposite_observation_HD_Diff_Title";
        /// <summary>
        /// 指标差(度/分/秒)
        /// </summary>
        public const string IndexErrorSec = "IndexErrorSec";
        /// <summary>
        /// 通讯未建立
        /// </summary>
        public const string Communication_not_established = "Communication_not_established";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Querying = "Querying";
        /// <summary>
        /// 计算验后精度
        /// </summary>
        public const string Calculate_posterior_accuracy = "Calculate_posterior_accuracy";
        /// <summary>
        /// Single word; its value is the three letters "All".
        /// </summary>
        public const string All = "All";
        /// <summary>
        /// 必须选择一个任务来上传配置
        /// </summary>
        public const string Must_select_a_task_to_upload_configuration = "Must_select_a_task_to_upload_configuration";
        /// <summary>
        /// 样本4
        /// </summary>
        public const string SampleFour = "SampleFour";
        /// <summary>
        /// 预留5
        /// </summary>
        public const string MutationCycle = "MutationCycle";
        /// <summary>
        /// Z比大小近似值改正数
        /// </summary>
        public const string Z_comparison_approximate_value_correction_number = "Z_comparison_approximate_value_correction_number";
        /// <summary>
        /// 传感器{0}测值{1}没有配置
        /// </summary>
        public const string No_rain_sensor_configured = "No_rain_sensor_configured";
        /// <summary>
        /// 本次dZ(mm):{0}
        /// </summary>
        public const string DZThisTimeMm = "DZThisTimeMm";
        /// <summary>
        /// 分组为空
        /// </summary>
        public const string ReportPointTeamNoSet = "ReportPointTeamNoSet";
        /// <summary>
        /// 累计变化量(mm)
        /// </summary>
        public const string Cumulative_change_amount_header = "Cumulative_change_amount_header";
        /// <summary>
        /// 净空累计收敛
        /// </summary>
        public const string CumulativeConvergence = "CumulativeConvergence";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Get_tilt_data_timeout = "Get_tilt_data_timeout";
        /// <summary>
        /// 平距(m)
        /// </summary>
        public const string HorizontalAngle = "HorizontalAngle";
        /// <summary>
        /// Paired with MustSetCOM on the next line; each value equals its name.
        /// </summary>
        public const string MustSetIP = "MustSetIP";
        /// <summary>
        /// Counterpart of MustSetIP.
        /// </summary>
        public const string MustSetCOM = "MustSetCOM";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SaveExcelOfPeroidFailFormat = "SaveExcelOfPeroidFailFormat";
        /// <summary>
        /// Differs from FinishTurn by the ending "ing"; the two are separate strings.
        /// </summary>
        public const string FinishTurning = "FinishTurning";
        /// <summary>
        /// Value equals its name. DNCumulative is the shorter, separate form.
        /// </summary>
        public const string DNCumulativeMn = "DNCumulativeMn";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ProtectCoverEnableFormat = "ProtectCoverEnableFormat";
        /// <summary>
        /// Hex-like name used as it stands.
        /// </summary>
        public const string MarkData75914F3C = "MarkData75914F3C";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MustInputAName = "MustInputAName";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Total_length_of_traverse_km = "Total_length_of_traverse_km";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Counting_in_progress = "Counting_in_progress";
        /// <summary>
        /// Distinct from Setting_angle_failed_detail_format and SetAngleErrorFormat; each value
        /// equals its name.
        /// </summary>
        public const string Setting_angle_failed_format = "Setting_angle_failed_format";
        /// <summary>
        /// Value keeps "Trun" as written in the identifier. TurnPositionTimeOutFormat spells "Turn"
        /// and is a separate string.
        /// </summary>
        public const string TrunToPositionFormat = "TrunToPositionFormat";
        /// <summary>
        /// 本次变化量最大累积(dE,dN,M)
        /// </summary>
        public const string Maximum_cumulative_change_header = "Maximum_cumulative_change_header";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string TargetPoint = "TargetPoint";
        /// <summary>
        /// Paired with Right declared later; both are single words.
        /// </summary>
        public const string Left = "Left";
        /// <summary>
        /// 设置搜索范围超时
        /// </summary>
        public const string Set_search_scope_timeout = "Set_search_scope_timeout";
        /// <summary>
        /// {0}传感器返回:{1}
        /// </summary>
        public const string Sensor_return_format = "Sensor_return_format";
        /// <summary>
        /// Counterpart of SingleStationView, with "Mult" and "St" shortened.
        /// </summary>
        public const string MultStView = "MultStView";
        /// <summary>
        /// Value equals its name. ErrorMm and CorrectionSecond are separate strings.
        /// </summary>
        public const string ErrorSecond = "ErrorSecond";
        /// <summary>
        /// 接收到心跳响应
        /// </summary>
        public const string Received_heartbeat_response = "Received_heartbeat_response";
        /// <summary>
        /// 必须选择一种计算方法
        /// </summary>
        public const string An_algorithm_must_be_selected = "An_algorithm_must_be_selected";
        /// <summary>
        /// 已经被使用不能删除
        /// </summary>
        public const string Device_in_use_deletion_failed = "Device_in_use_deletion_failed";
        /// <summary>
        /// Value equals its name. It is separate from EOverRun, which is shorter and has an
        /// upper-case "R".
        /// </summary>
        public const string EastOverrunFormat = "EastOverrunFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ExecutingTurn = "ExecutingTurn";
        /// <summary>
        /// 没有设置调平动作
        /// </summary>
        public const string No_leveling_action_set = "No_leveling_action_set";
        /// <summary>
        /// 前4位:
        /// </summary>
        public const string Point1 = "Point1";
        /// <summary>
        /// Shares the DataChannel stem with DataChannel957F5EA6; the hex-like endings make them
        /// different values.
        /// </summary>
        public const string DataChannel62A56587 = "DataChannel62A56587";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string PeroidsRangeOfMutPointsChartFormat = "PeroidsRangeOfMutPointsChartFormat";
        /// <summary>
        /// Var variant of ThePeroidOfTask.
        /// </summary>
        public const string ThePeroidOfTaskVar = "ThePeroidOfTaskVar";
        /// <summary>
        /// 通讯中断暂停搜索点
        /// </summary>
        public const string Communication_interruption_pause_search_format = "Communication_interruption_pause_search_format";
        /// <summary>
        /// 任务遥控器启动:{0}
        /// </summary>
        public const string TaskControllerStartupFormat = "TaskControllerStartupFormat";
        /// <summary>
        /// 电源模块开机
        /// </summary>
        public const string Power_module_startup = "Power_module_startup";
        /// <summary>
        /// 首次观测
        /// </summary>
        public const string The_first_observation = "The_first_observation";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Total_Station_Automatic_Monitoring_Report_Format = "Total_Station_Automatic_Monitoring_Report_Format";
        /// <summary>
        /// Hex-like fragment kept inside the name and value alike.
        /// </summary>
        public const string CorrectionAngleMatrixObserveValue524D4E3AFormat = "CorrectionAngleMatrixObserveValue524D4E3AFormat";
        /// <summary>
        /// Value equals its name. CompletedExport and Export_completed are separate strings.
        /// </summary>
        public const string SuccessExportFormat = "SuccessExportFormat";
        /// <summary>
        /// 请在手机蓝牙管理器->设置里将本机的蓝牙名字改成ReceiverHex
        /// </summary>
        public const string DoNotUse = "DoNotUse";
        /// <summary>
        /// 遥控器正在测量第{0}轮
        /// </summary>
        public const string TaskControllerMeasureRoundsRightNowFormat = "TaskControllerMeasureRoundsRightNowFormat";
        /// <summary>
        /// 名字{0}已经使用
        /// </summary>
        public const string CannotUseThisName = "CannotUseThisName";
        /// <summary>
        /// 竖直角调整值
        /// </summary>
        public const string HarAdjustmentValueDMS = "HarAdjustmentValueDMS";
        /// <summary>
        /// 截至时间
        /// </summary>
        public const string EndTimeTitle = "EndTimeTitle";
        /// <summary>
        /// 请选择
        /// </summary>
        public const string Select = "Select";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Previous_observation_title = "Previous_observation_title";
        /// <summary>
        /// 布沙参数残差（mm）
        /// </summary>
        public const string Bursa_seven_parameter_residual_Title = "Bursa_seven_parameter_residual_Title";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Occurred_during_distance_measurement_format = "Occurred_during_distance_measurement_format";
        /// <summary>
        /// Paired in subject with StandardFrame, DataFrame and RemoteFrame; each value equals its
        /// name.
        /// </summary>
        public const string Extended_frame = "Extended_frame";
        /// <summary>
        /// Single word. ValueMm and ValueMmPerDay are separate strings.
        /// </summary>
        public const string Value = "Value";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ExecutingUpLoadThePeroidData = "ExecutingUpLoadThePeroidData";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string DataReceiveFromCANFormat = "DataReceiveFromCANFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string DirectionHorizontalFormat = "DirectionHorizontalFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ReferencePoint = "ReferencePoint";
        /// <summary>
        /// Hex-like fragment kept inside the name and value.
        /// </summary>
        public const string TipsAngleSetRead540E518DFormat = "TipsAngleSetRead540E518DFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string OutputFailFormat = "OutputFailFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CurrentStationCoordSettingFormat = "CurrentStationCoordSettingFormat";
        /// <summary>
        /// Hex-like fragment kept inside the name and value.
        /// </summary>
        public const string CorrectionParameterStationMatrixCoordinate53556570Format = "CorrectionParameterStationMatrixCoordinate53556570Format";
        /// <summary>
        /// 反射器名字{0}不能使用
        /// </summary>
        public const string This_reflector_name_cannot_be_used = "This_reflector_name_cannot_be_used";
        /// <summary>
        /// 遥控器当前测量时间间隔过长，将开始测量下一轮{0}
        /// </summary>
        public const string The_current_cycle_measurement_time_is_too_long_start_measuring_the_next_cycle_format = "The_current_cycle_measurement_time_is_too_long_start_measuring_the_next_cycle_format";
        /// <summary>
        /// 边长归算法
        /// </summary>
        public const string Side_length_weighting_method = "Side_length_weighting_method";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string StartCompleteLastPeroidFormat = "StartCompleteLastPeroidFormat";
        /// <summary>
        /// Value equals its name. NOverRun is a separate string.
        /// </summary>
        public const string NdirectionOverflowFormat = "NdirectionOverflowFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ReflectorCompletedSet = "ReflectorCompletedSet";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string The_convergence_rate_this_time = "The_convergence_rate_this_time";
        /// <summary>
        /// Value equals its name. ZenithAngle and ZenithAngleHeader are separate strings.
        /// </summary>
        public const string ZenithAngleFormat = "ZenithAngleFormat";
        /// <summary>
        /// 正在搜索{0}
        /// </summary>
        public const string SearchIngTarget = "SearchIngTarget";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Excavated = "Excavated";
        /// <summary>
        /// Word order is the reverse of Export_completed; the two are different values.
        /// </summary>
        public const string CompletedExport = "CompletedExport";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string OutputChartIng = "OutputChartIng";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Changes_in_this_period_Mn = "Changes_in_this_period_Mn";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CumulativeFittingDZ = "CumulativeFittingDZ";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string GetSDFailFormat = "GetSDFailFormat";
        /// <summary>
        /// 平距(dms)
        /// </summary>
        public const string HorizontalAngleHeader = "HorizontalAngleHeader";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MulPSglCycIIReportFormat = "MulPSglCycIIReportFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CheckPowerSource = "CheckPowerSource";
        /// <summary>
        /// 交会单位权中误差等
        /// </summary>
        public const string Unit_mean_square_error_format = "Unit_mean_square_error_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ValueMmPerDay = "ValueMmPerDay";
        /// <summary>
        /// 该监测点组没有计算数据，无法计算
        /// </summary>
        public const string PointNoPeroidDataAtThePeroidAndSetAcVarZero = "PointNoPeroidDataAtThePeroidAndSetAcVarZero";
        /// <summary>
        /// 清除所有定时发送的失败记录
        /// </summary>
        public const string Clear_all_scheduled_sending_failure_records = "Clear_all_scheduled_sending_failure_records";
        /// <summary>
        /// 测站信息{0}没有找到
        /// </summary>
        public const string Station_information_not_found_format = "Station_information_not_found_format";
        /// <summary>
        /// 正在删除作业期{0}的数据...
        /// </summary>
        public const string ExecutingDeleteThePeriodDataFormat = "ExecutingDeleteThePeriodDataFormat";
        /// <summary>
        /// Single word with the "Peroid" spelling; PeroidHeader is a separate string.
        /// </summary>
        public const string Peroid = "Peroid";
        /// <summary>
        /// Second of the two members naming a handler in their text; its value equals its name.
        /// </summary>
        public const string The_current_status_is_unclear_at_Handle_OnCycStartTimming = "The_current_status_is_unclear_at_Handle_OnCycStartTimming";
        /// <summary>
        /// {0 }已在缓存的周期数据当中{1 }
        /// </summary>
        public const string In_cache_period_data_format = "In_cache_period_data_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MonitorPoint = "MonitorPoint";
        /// <summary>
        /// Ends in the digit 2. File, near the end of the class, is the bare form.
        /// </summary>
        public const string File2 = "File2";
        /// <summary>
        /// Paired with EndTimeTitle; both values equal their names.
        /// </summary>
        public const string StartTimeTitle = "StartTimeTitle";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Baseline_slant_covariance_matrix_title = "Baseline_slant_covariance_matrix_title";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string RepeatPointTeamAdd = "RepeatPointTeamAdd";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Wait_for_the_instrument_to_fully_power_on_format = "Wait_for_the_instrument_to_fully_power_on_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string PeroidEndTimeErrorFormat = "PeroidEndTimeErrorFormat";
        /// <summary>
        /// 改正后的角度值
        /// </summary>
        public const string Corrected_angle_value = "Corrected_angle_value";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Prior_accuracy_Title = "Prior_accuracy_Title";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Jump_to_the_next_target = "Jump_to_the_next_target";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string StartContinueWaitCycleFormat = "StartContinueWaitCycleFormat";
        /// <summary>
        /// 倾角超出{0}″范围,重启全站仪后再试
        /// </summary>
        public const string Tilt_angle_exceeds_the_limit_format = "Tilt_angle_exceeds_the_limit_format";
        /// <summary>
        /// Distinct from NeedSelectReflector and MustSelectTarget; each value equals its name.
        /// </summary>
        public const string ReflectorMustSelect = "ReflectorMustSelect";
        /// <summary>
        /// 盘左与盘右两测方向的较差(度/分/秒)
        /// </summary>
        public const string Vertical_disk_reading_difference_Title = "Vertical_disk_reading_difference_Title";
        /// <summary>
        /// Header form of Time; a separate value.
        /// </summary>
        public const string TimeHeader = "TimeHeader";
        /// <summary>
        /// Value equals its name. HD_observation_value_m is its observation counterpart.
        /// </summary>
        public const string HD_approximation_value_m = "HD_approximation_value_m";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Recalculate = "Recalculate";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string HorizontalDistanceVariation = "HorizontalDistanceVariation";
        /// <summary>
        /// 三级报警
        /// </summary>
        public const string Level_3_warning = "Level_3_warning";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Please_return_to_set_station = "Please_return_to_set_station";
        /// <summary>
        /// 调整值(mm)
        /// </summary>
        public const string AdjustmentValueMm = "AdjustmentValueMm";
        /// <summary>
        /// 累计垂直距离差
        /// </summary>
        public const string Accumulated_vertical_distance_difference = "Accumulated_vertical_distance_difference";
        /// <summary>
        /// Hex-like fragment kept inside the name and value.
        /// </summary>
        public const string TypeTimeChannelReceive52305524Format = "TypeTimeChannelReceive52305524Format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string StartingTaskFormat = "StartingTaskFormat";
        /// <summary>
        /// Hex-like suffix kept as written.
        /// </summary>
        public const string MustSelectCoordinate53C28003 = "MustSelectCoordinate53C28003";
        /// <summary>
        /// Differs from MustName586B5199 only by the trailing digit 2; both are distinct strings.
        /// </summary>
        public const string MustName586B51992 = "MustName586B51992";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Generating_model_file = "Generating_model_file";
        /// <summary>
        /// Value equals its name. LastOperationWasNotCompleted has the same words in a different
        /// style and is a separate string.
        /// </summary>
        public const string The_previous_operation_was_not_completed = "The_previous_operation_was_not_completed";
        /// <summary>
        /// 北向
        /// </summary>
        public const string North = "North";
        /// <summary>
        /// Value equals its name. ClosureErrorTable is a separate string.
        /// </summary>
        public const string Closure_Error_Calculation_Table = "Closure_Error_Calculation_Table";
        /// <summary>
        /// 本次收敛值(mm)
        /// </summary>
        public const string CurrentConvergenceValue = "CurrentConvergenceValue";
        /// <summary>
        /// 方向(dms)
        /// </summary>
        public const string Value_of_the_degree_disk = "Value_of_the_degree_disk";
        /// <summary>
        /// 水平角(dms)
        /// </summary>
        public const string HorizontalHeader = "HorizontalHeader";
        /// <summary>
        /// Value equals its name. Vertical_reading_dms and Vertical_disk_reading_difference_Title
        /// are separate strings.
        /// </summary>
        public const string Vertical_disk_reading = "Vertical_disk_reading";
        /// <summary>
        /// 近似改正值
        /// </summary>
        public const string Compare_N_with_approximate_correction_values = "Compare_N_with_approximate_correction_values";
        /// <summary>
        /// 接收到保护罩{0}指令
        /// </summary>
        public const string ReceiveProtectCoverCommandFormat = "ReceiveProtectCoverCommandFormat";
        /// <summary>
        /// 报告：单点多周期（走最佳数据）
        /// </summary>
        public const string TaskMultPointSignlePeroidReport = "TaskMultPointSignlePeroidReport";
        /// <summary>
        /// 一段时间内没有接收到仪器反馈信息 {0}
        /// </summary>
        public const string Not_Received_any_instrument_feedback_for_a_while_format = "Not_Received_any_instrument_feedback_for_a_while_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Service_unit = "Service_unit";
        /// <summary>
        /// 本次累计变化量(mm)
        /// </summary>
        public const string AccumulationDZ = "AccumulationDZ";
        /// <summary>
        /// Value equals its name. The_target_has_not_been_measured_search_for_the_next_area is a
        /// separate string.
        /// </summary>
        public const string The_target_has_been_measured = "The_target_has_been_measured";
        /// <summary>
        /// Another SuccessSend member with a different hex-like ending; its value equals its name.
        /// </summary>
        public const string SuccessSend6E057A7A = "SuccessSend6E057A7A";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string RainfallFailedGetFormat = "RainfallFailedGetFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Need_to_set_the_way_to_obtain_temperature_and_air_pressure = "Need_to_set_the_way_to_obtain_temperature_and_air_pressure";
        /// <summary>
        /// Numbered without an underscore, unlike Uncertain_Group_1.
        /// </summary>
        public const string UncertainGroup2 = "UncertainGroup2";
        /// <summary>
        /// Single word. State5F53524D is a separate string.
        /// </summary>
        public const string State = "State";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Action_after_setting_the_instrument_to_obtain_character_command = "Action_after_setting_the_instrument_to_obtain_character_command";
        /// <summary>
        /// 关闭保护罩失败{0}.
        /// </summary>
        public const string ProtectCoverCloseFailedFormat = "ProtectCoverCloseFailedFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string PrecisionCalculateOfZ = "PrecisionCalculateOfZ";
        /// <summary>
        /// Counterpart of Left.
        /// </summary>
        public const string Right = "Right";
        /// <summary>
        /// 本次dE变化量(mm)
        /// </summary>
        public const string CurrentDEVarMm = "CurrentDEVarMm";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ConstMatrixTitle = "ConstMatrixTitle";
        /// <summary>
        /// 重叠读数差超限
        /// </summary>
        public const string Overlapping_reading_difference_exceeds_the_limit_format = "Overlapping_reading_difference_exceeds_the_limit_format";
        /// <summary>
        /// Hex-like name used as it stands.
        /// </summary>
        public const string Need5B8988C5 = "Need5B8988C5";
        /// <summary>
        /// Hex-like suffix kept as written.
        /// </summary>
        public const string BluetoothSelectManualPlease8BBE5907 = "BluetoothSelectManualPlease8BBE5907";
        /// <summary>
        /// 完成第{0}期监测点{1}控制点水平角测量
        /// </summary>
        public const string Complete_point_of_peroid_format = "Complete_point_of_peroid_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Cumulative_zenith_angle_change = "Cumulative_zenith_angle_change";
        /// <summary>
        /// 正在自动查找{0}数据
        /// </summary>
        public const string Automatically_searching_format = "Automatically_searching_format";
        /// <summary>
        /// 报告：监控组巡检/多周期（统计同一点在不同周期间的变化范围）
        /// </summary>
        public const string FoundationPeriodReport2 = "FoundationPeriodReport2";
        /// <summary>
        /// 从{0}到{1}之间的周期
        /// </summary>
        public const string TaskPeroidRangeFormat = "TaskPeroidRangeFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string VerticalAngleReport = "VerticalAngleReport";
        /// <summary>
        /// Same words as Filtering_table and Filt_point, in a different spelling; all are separate
        /// strings.
        /// </summary>
        public const string Filter_Table = "Filter_Table";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MulPointSinglePeroidFormat = "MulPointSinglePeroidFormat";
        /// <summary>
        /// 没有找到最近的周期数据
        /// </summary>
        public const string FoundClosestPeroidDataFormat = "FoundClosestPeroidDataFormat";
        /// <summary>
        /// {0}正在输出主报告
        /// </summary>
        public const string ExeutingOutputMainReport = "ExeutingOutputMainReport";
        /// <summary>
        /// 零方向
        /// </summary>
        public const string ZeroDirectionValue = "ZeroDirectionValue";
        /// <summary>
        /// 联系信息
        /// </summary>
        public const string Contact_Information_Title = "Contact_Information_Title";
        /// <summary>
        /// One of the ...Only members; "Only" comes first here, unlike SerialPortOnly.
        /// </summary>
        public const string Only_internet_access = "Only_internet_access";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string The_benchmark_period_is_unstable_compared_to_others = "The_benchmark_period_is_unstable_compared_to_others";
        /// <summary>
        /// 作业期{0}
        /// </summary>
        public const string ThePeroidOfTaskFormat = "ThePeroidOfTaskFormat";
        /// <summary>
        /// 项目{0}存储失败
        /// </summary>
        public const string ProjectExistsFormat = "ProjectExistsFormat";
        /// <summary>
        /// 上传失败:{0}
        /// </summary>
        public const string UploadFailedFormat = "UploadFailedFormat";
        /// <summary>
        /// 水平角观测值
        /// </summary>
        public const string HorizontalAngleObserveValue = "HorizontalAngleObserveValue";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SettlementHeader = "SettlementHeader";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Equal_rights = "Equal_rights";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MutPointSiglePeroidReport = "MutPointSiglePeroidReport";
        /// <summary>
        /// 本次变化量
        /// </summary>
        public const string CumulativeVariation = "CumulativeVariation";
        /// <summary>
        /// 通讯未恢复
        /// </summary>
        public const string Communication_has_not_been_restored = "Communication_has_not_been_restored";
        /// <summary>
        /// 等待心跳响应
        /// </summary>
        public const string Waiting_for_heartbeat_response = "Waiting_for_heartbeat_response";
        /// <summary>
        /// 没有上期或者基准期数据
        /// </summary>
        public const string NoLastOrBasePeriodData = "NoLastOrBasePeriodData";
        /// <summary>
        /// 没有计算
        /// </summary>
        public const string NotCalculate = "NotCalculate";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string PressureTips = "PressureTips";
        /// <summary>
        /// Single word. ProjectName and PointNameHeader are separate strings.
        /// </summary>
        public const string Name = "Name";
        /// <summary>
        /// 定向中
        /// </summary>
        public const string OrientationIng = "OrientationIng";
        /// <summary>
        /// 报告：多点多周期（统计同一点在不同周期间的变化范围）
        /// </summary>
        public const string MulPointMulPeriodReportFormat = "MulPointMulPeriodReportFormat";
        /// <summary>
        /// 本次变化量(m):{0}
        /// </summary>
        public const string CurrentEVar = "CurrentEVar";
        /// <summary>
        /// 开始任务失败
        /// </summary>
        public const string FailedStart = "FailedStart";
        /// <summary>
        /// DE累计(mm):{0}
        /// </summary>
        public const string DECumulativeMm = "DECumulativeMm";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string RemarkHeader = "RemarkHeader";
        /// <summary>
        /// 报告：监测点组[统计水平角观测值的最大变化范围]
        /// </summary>
        public const string MulTaskDailyReportFormat = "MulTaskDailyReportFormat";
        /// <summary>
        /// 通讯异常请稍候重试
        /// </summary>
        public const string Communication_exception_please_try_again_later = "Communication_exception_please_try_again_later";
        /// <summary>
        /// 平距检核（单位：m ）
        /// </summary>
        public const string Azimuth_side_length_and_their_relative_accuracy = "Azimuth_side_length_and_their_relative_accuracy";
        /// <summary>
        /// Distinct from Angle_measurement_error and AngleMeasureErrorFormat; casing and suffix
        /// separate them.
        /// </summary>
        public const string AngleMeasureError = "AngleMeasureError";
        /// <summary>
        /// 本次变化量(m):{0}
        /// </summary>
        public const string CurrentNVar = "CurrentNVar";
        /// <summary>
        /// 作业期{0}已经有测站数据
        /// </summary>
        public const string ExistTheStationDataAtThePeroidFormat = "ExistTheStationDataAtThePeroidFormat";
        /// <summary>
        /// 测量时间(ms)
        /// </summary>
        public const string MeasureTime = "MeasureTime";
        /// <summary>
        /// 点击选择的点太多了，超出极限。
        /// </summary>
        public const string Too_many_times_jump_to_the_next_point = "Too_many_times_jump_to_the_next_point";
        /// <summary>
        /// Value equals its name. Cumulative_change_curve is a separate string.
        /// </summary>
        public const string This_change_curve = "This_change_curve";
        /// <summary>
        /// 成功添加CANFD定时发送
        /// </summary>
        public const string Successfully_added_CANFD_timed_sending = "Successfully_added_CANFD_timed_sending";
        /// <summary>
        /// 断开连接并且重新连接失败
        /// </summary>
        public const string LoopCycleRangingOccurred7B2C70B9Format = "LoopCycleRangingOccurred7B2C70B9Format";
        /// <summary>
        /// 仪器初始化：{0}
        /// </summary>
        public const string InitializationInstrument = "InitializationInstrument";
        /// <summary>
        /// 第{0}次测距时关闭ATR失败{1}
        /// </summary>
        public const string AutoCloseATRAtSecondMeasureDistanceFormat = "AutoCloseATRAtSecondMeasureDistanceFormat";
        /// <summary>
        /// 报告：监测点组[统计原始数据的最大变化范围]
        /// </summary>
        public const string Raw_Data_Daily_Report = "Raw_Data_Daily_Report";
        /// <summary>
        /// 恢复测量任务:{0}
        /// </summary>
        public const string Restore_measurement_program = "Restore_measurement_program";
        /// <summary>
        /// 获取距离异常:{0}
        /// </summary>
        public const string GetDistanceAbnormalFormat = "GetDistanceAbnormalFormat";
        /// <summary>
        /// 本次变化量(dZ,M)
        /// </summary>
        public const string CurrentDZHeadermn = "CurrentDZHeadermn";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Save_as_other_version_dxf_format = "Save_as_other_version_dxf_format";
        /// <summary>
        /// 自由设置
        /// </summary>
        public const string FreedomTitle = "FreedomTitle";
        /// <summary>
        /// 仪器一段时间没有响应:{0}...
        /// </summary>
        public const string The_instrument_has_no_response_for_a_period_of_time_foramt = "The_instrument_has_no_response_for_a_period_of_time_foramt";
        /// <summary>
        /// 二级步长报警
        /// </summary>
        public const string Level_2_warning = "Level_2_warning";
        /// <summary>
        /// 正在输出{0}周期数据... 
        /// </summary>
        public const string OutputingThePeriodFormat = "OutputingThePeriodFormat";
        /// <summary>
        /// 发送失败,{0}
        /// </summary>
        public const string SendFailed4F7F80FD = "SendFailed4F7F80FD";
        /// <summary>
        /// ZALTADEX is kept in capitals as its own key.
        /// </summary>
        public const string ZALTADEX = "ZALTADEX";
        /// <summary>
        /// Value equals its name. DZAfterCumulative is its Z counterpart.
        /// </summary>
        public const string DEAfterCumulative = "DEAfterCumulative";
        /// <summary>
        /// CAN帧:ID:{0}-内容:{1}
        /// </summary>
        public const string CANFrame = "CANFrame";
        /// <summary>
        /// 作业期{0}本次V1
        /// </summary>
        public const string TaskVarFormat = "TaskVarFormat";
        /// <summary>
        /// 缓存周期数据:{0}
        /// </summary>
        public const string Cache_cycles_of_data_format = "Cache_cycles_of_data_format";
        /// <summary>
        /// Ends in the letter I. MultPointMultPeroidBestData is a separate string.
        /// </summary>
        public const string MultPointMultPeroidReportI = "MultPointMultPeroidReportI";
        /// <summary>
        /// 样本3
        /// </summary>
        public const string SampleThree = "SampleThree";
        /// <summary>
        /// 本处以默认作业期周期输出
        /// </summary>
        public const string Output_according_to_default_period = "Output_according_to_default_period";
        /// <summary>
        /// 作业期 {0} 数据:<唯一ID:{1}> 上传失败..
        /// </summary>
        public const string UploadPeriodDataFailedFormat = "UploadPeriodDataFailedFormat";
        /// <summary>
        /// 没有上传控制
        /// </summary>
        public const string NoUploadControllerSet = "NoUploadControllerSet";
        /// <summary>
        /// 几何量通讯恢复中
        /// </summary>
        public const string During_waiting_for_communication_to_be_restored = "During_waiting_for_communication_to_be_restored";
        /// <summary>
        /// 斜距累计变化量(mm)
        /// </summary>
        public const string Cumulative_change_in_slant_distance_mm = "Cumulative_change_in_slant_distance_mm";
        /// <summary>
        /// 正在输出{0}周期报告...
        /// </summary>
        public const string OutputingThePeroidReportFormat = "OutputingThePeroidReportFormat";
        /// <summary>
        /// 必须测量终结点
        /// </summary>
        public const string Must_measure_endPoint = "Must_measure_endPoint";
        /// <summary>
        /// dn当前值(mm)
        /// </summary>
        public const string Current_dn_mm = "Current_dn_mm";
        /// <summary>
        /// 监测点近似三维坐标
        /// </summary>
        public const string Approximate_3D_coordinates_of_monitoring_points = "Approximate_3D_coordinates_of_monitoring_points";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string Cumulative_change_curve = "Cumulative_change_curve";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ChooseBasePointForTitle = "ChooseBasePointForTitle";
        /// <summary>
        /// Value equals its name. Must_measure_endPoint is a separate string.
        /// </summary>
        public const string EndPoint = "EndPoint";
        /// <summary>
        /// Single word. AutoPause and MeasureAutoPause are separate strings.
        /// </summary>
        public const string Pause = "Pause";
        /// <summary>
        /// Header form of HorizontalDistance.
        /// </summary>
        public const string HorizontalDistanceHeader = "HorizontalDistanceHeader";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string NoSelectNeedConnectInstrument = "NoSelectNeedConnectInstrument";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string TraverseCoordCulReport = "TraverseCoordCulReport";
        /// <summary>
        /// Value equals its name. SearchTargetTimeout is a separate string.
        /// </summary>
        public const string SearchTimeout = "SearchTimeout";
        /// <summary>
        /// 开启过多
        /// </summary>
        public const string TooManyInstancesOfExceedingTheLimit = "TooManyInstancesOfExceedingTheLimit";
        /// <summary>
        /// V0(垂直偏差度盘不为零时V0)
        /// </summary>
        public const string VerticalDeviationAngleDeg = "VerticalDeviationAngleDeg";
        /// <summary>
        /// 报告：单点多周期
        /// </summary>
        public const string SinglePointMultPeroids = "SinglePointMultPeroids";
        /// <summary>
        /// 保护罩结果{0}
        /// </summary>
        public const string JudgingThatTheProtectiveCoverIsClosed = "JudgingThatTheProtectiveCoverIsClosed";
        /// <summary>
        /// 垂直距离Mn(m)
        /// </summary>
        public const string PerpendicularDistanceMn = "PerpendicularDistanceMn";
        /// <summary>
        /// 本次变化量
        /// </summary>
        public const string CurrentHorizontalDistanceDiff = "CurrentHorizontalDistanceDiff";
        /// <summary>
        /// Value equals its name. Station_selection_is_required is a separate string.
        /// </summary>
        public const string MustSelectStation = "MustSelectStation";
        /// <summary>
        /// 测量中误差:N({0}  {1})
        /// </summary>
        public const string MeanSquareError53554F4DFormat2 = "MeanSquareError53554F4DFormat2";
        /// <summary>
        /// (С反)
        /// </summary>
        public const string ToZeroDirectionValue = "ToZeroDirectionValue";
        /// <summary>
        /// 本次变化量累积最大监测点:{0}
        /// </summary>
        public const string MaxCumulativeDisplacementPointFormat = "MaxCumulativeDisplacementPointFormat";
        /// <summary>
        /// 参数设置错误
        /// </summary>
        public const string ParameterSetError = "ParameterSetError";
        /// <summary>
        /// Value equals its name. Vertical_angle_header is a separate string.
        /// </summary>
        public const string VerticalAngleHeader = "VerticalAngleHeader";
        /// <summary>
        /// 本次双测站相对距离差值
        /// </summary>
        public const string Difference = "Difference";
        /// <summary>
        /// 在高级任务正在执行期间
        /// </summary>
        public const string DuringTheExecutionOfAdvancedTasks = "DuringTheExecutionOfAdvancedTasks";
        /// <summary>
        /// DZ累计(m):{0}
        /// </summary>
        public const string DZCumulativeMn = "DZCumulativeMn";
        /// <summary>
        /// DY累计:{0}
        /// </summary>
        public const string DYCumulative = "DYCumulative";
        /// <summary>
        /// DN累计:{0}
        /// </summary>
        public const string DNCumulative = "DNCumulative";
        /// <summary>
        /// 正在对弈选择的点进行滤除
        /// </summary>
        public const string ExecutingFilt = "ExecutingFilt";
        /// <summary>
        /// 保护罩协议反序列化失败
        /// </summary>
        public const string ProtectCoverProtocolDesializationFailedFormat = "ProtectCoverProtocolDesializationFailedFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string BasePeroidObsValue = "BasePeroidObsValue";
        /// <summary>
        /// One of the frame-type words with StandardFrame, Extended_frame and DataFrame.
        /// </summary>
        public const string RemoteFrame = "RemoteFrame";
        /// <summary>
        /// 导线平均边长(Km)
        /// </summary>
        public const string AverageEdgeLenghtKm = "AverageEdgeLenghtKm";
        /// <summary>
        /// 任务遥控器切换至TCP模式失败
        /// </summary>
        public const string FailedSetTCPWorkModeFail = "FailedSetTCPWorkModeFail";
        /// <summary>
        /// Value equals its name. Weather is the bare form.
        /// </summary>
        public const string WeatherTitle = "WeatherTitle";
        /// <summary>
        /// Ends in the digit 5. Its value is the name alone.
        /// </summary>
        public const string PointName5 = "PointName5";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MustParameterConnectSet = "MustParameterConnectSet";
        /// <summary>
        /// Value equals its name. HD_approximation_value_m is a separate string.
        /// </summary>
        public const string HD_observation_value_m = "HD_observation_value_m";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ProjectName = "ProjectName";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string InitialValue = "InitialValue";
        /// <summary>
        /// Bare form of FoundationPeriodReport2.
        /// </summary>
        public const string FoundationPeriodReport = "FoundationPeriodReport";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string VerticalAngleError = "VerticalAngleError";
        /// <summary>
        /// 上传平台{0}失败,服务器回复:{1}
        /// </summary>
        public const string UpLoadFailSeverReponseFormat = "UpLoadFailSeverReponseFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SourcePeriod = "SourcePeriod";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MustSelectAlLeastOneCalculatePoint = "MustSelectAlLeastOneCalculatePoint";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SetWeightMethodTitle = "SetWeightMethodTitle";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string UnMeasure = "UnMeasure";
        /// <summary>
        /// 斜距观测值
        /// </summary>
        public const string SlopeDistanceObserveValue = "SlopeDistanceObserveValue";
        /// <summary>
        /// Ends in the digit 3. Its value is the name alone.
        /// </summary>
        public const string Station3 = "Station3";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string RawDataCumulativeVarValue = "RawDataCumulativeVarValue";
        /// <summary>
        /// 所选已知数据点上的测站
        /// </summary>
        public const string SelectFirstStation = "SelectFirstStation";
        /// <summary>
        /// 是否使用当前学习到的近似坐标进行赋值{0}？
        /// </summary>
        public const string UseCurrentStudyValue = "UseCurrentStudyValue";
        /// <summary>
        /// 改正后高差(m)
        /// </summary>
        public const string CorrectedElevationDifference = "CorrectedElevationDifference";
        /// <summary>
        /// Single word. Clearance_convergence and CumulativeConvergence are separate strings.
        /// </summary>
        public const string Convergence = "Convergence";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string TheStationOutDoorObsReport = "TheStationOutDoorObsReport";
        /// <summary>
        /// SD({0}):{1}
        /// </summary>
        public const string SlopeDistanceVarMnFormat = "SlopeDistanceVarMnFormat";
        /// <summary>
        /// One of the ...Only members.
        /// </summary>
        public const string SokkiaOnly = "SokkiaOnly";
        /// <summary>
        /// 本次dSD(mm)
        /// </summary>
        public const string SlopeDistanceDiffMn = "SlopeDistanceDiffMn";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string MultPointMultPeroidBestData = "MultPointMultPeroidBestData";
        /// <summary>
        /// 请导出{0}的作业期数据
        /// </summary>
        public const string TheProjectTaskPeroidDataFormat = "TheProjectTaskPeroidDataFormat";
        /// <summary>
        /// Value equals its name. WaitingForTsResponse is a separate string.
        /// </summary>
        public const string WaitForInstrumentResponse = "WaitForInstrumentResponse";
        /// <summary>
        /// 高差检核日均偏移值
        /// </summary>
        public const string HeightDifferenceValueDeviateAvg = "HeightDifferenceValueDeviateAvg";
        /// <summary>
        /// 所选择的测站已经被观测了！请选择另外的测站
        /// </summary>
        public const string TheSelectStationAlreadyObservePleaseChooseOtherSt = "TheSelectStationAlreadyObservePleaseChooseOtherSt";
        /// <summary>
        /// 仪器：{0}已经存在
        /// </summary>
        public const string InstrumentAlReadyExistsFormat = "InstrumentAlReadyExistsFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string AutoRunTaskFormat = "AutoRunTaskFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CurrentZVariation = "CurrentZVariation";
        /// <summary>
        /// Differs from ProtectCoverConnectingFormat only in the case of the "I" in "Ing". Ordinal
        /// comparison keeps the two apart.
        /// </summary>
        public const string ProtectCoverConnectIngFormat = "ProtectCoverConnectIngFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string FoundationDitchCycReportUserDataTips = "FoundationDitchCycReportUserDataTips";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string AdjExcelIntroduce = "AdjExcelIntroduce";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string LoopFailedCycleDataNoCalculatePleaseCaRoundDataFstFormat = "LoopFailedCycleDataNoCalculatePleaseCaRoundDataFstFormat";
        /// <summary>
        /// IControl-TUFF仪器断电,{0}
        /// </summary>
        public const string InstrumentPowerBreak = "InstrumentPowerBreak";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string AdjustmentMode = "AdjustmentMode";
        /// <summary>
        /// 降雨量
        /// </summary>
        public const string Rainfall = "Rainfall";
        /// <summary>
        /// 周期{0}没有找到探测点{1} 对应的几何量数据,无法计算变化量
        /// </summary>
        public const string CanNotFoundPointAtPeriodAndCannnotInherVarFormat = "CanNotFoundPointAtPeriodAndCannnotInherVarFormat";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SelectTask = "SelectTask";
        /// <summary>
        /// 角度测量出错,错误码:{0}
        /// </summary>
        public const string AngleMeasureErrorFormat = "AngleMeasureErrorFormat";
        /// <summary>
        /// 样本2
        /// </summary>
        public const string Sample2 = "Sample2";
        /// <summary>
        /// {0}秒 取消
        /// </summary>
        public const string Cancel = "Cancel";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string SelectAfterMovePoint = "SelectAfterMovePoint";
        /// <summary>
        /// $"水平距离读数:{0}"
        /// </summary>
        public const string HorizontalDistanceReadData = "HorizontalDistanceReadData";
        /// <summary>
        /// 距离值(m)
        /// </summary>
        public const string DistanceValueMm = "DistanceValueMm";
        /// <summary>
        /// Ends in the digits 18. Its value is the name alone.
        /// </summary>
        public const string Current18 = "Current18";
        /// <summary>
        /// $"{0}测站第{1}循环"
        /// </summary>
        public const string LoopObserve624B7C3F = "LoopObserve624B7C3F";
        /// <summary>
        /// 测距误差
        /// </summary>
        public const string RangingError = "RangingError";
        /// <summary>
        /// 本次变化速率(mm/天)，Norm为上于复测周期
        /// </summary>
        public const string CumulativeRateOfChange = "CumulativeRateOfChange";
        /// <summary>
        /// Value equals its name. DECumulativeMm is a separate string.
        /// </summary>
        public const string DECumulative = "DECumulative";
        /// <summary>
        /// 搜索目标成功!! : {0}
        /// </summary>
        public const string SearchTargetSuccess = "SearchTargetSuccess";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string EndAutoStudy = "EndAutoStudy";
        /// <summary>
        /// Z counterpart of DEAfterCumulative.
        /// </summary>
        public const string DZAfterCumulative = "DZAfterCumulative";
        /// <summary>
        /// Value equals its name. AvgVarDMSHeader is a separate string.
        /// </summary>
        public const string AvgHarDMSHeader = "AvgHarDMSHeader";
        /// <summary>
        /// 测站{0}在作业期{1}没有数据
        /// </summary>
        public const string StationTitle = "StationTitle";
        /// <summary>
        /// 导线边长
        /// </summary>
        public const string EdgeLenght = "EdgeLenght";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CompletedSearch = "CompletedSearch";
        /// <summary>
        /// 保护不已经打开了
        /// </summary>
        public const string ProtectCoverWasOpened = "ProtectCoverWasOpened";
        /// <summary>
        /// 测站点{0}巡检点{1}周期{2}的数据需要重新计算。
        /// </summary>
        public const string StationPointControlPointCycleDataRecalculateFormat = "StationPointControlPointCycleDataRecalculateFormat";
        /// <summary>
        /// 作业期：{0}的数据超出了稳定点的数据范围:{1}的数据,{2}除外，计算中误差为{3}
        /// </summary>
        public const string ThePeriodOverflowStablePointFormat = "ThePeriodOverflowStablePointFormat";
        /// <summary>
        /// 净空累计收敛值
        /// </summary>
        public const string CumulativeConvergence51C07A7A2 = "CumulativeConvergence51C07A7A2";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string ReportSlopeDistance = "ReportSlopeDistance";
        /// <summary>
        /// 请选择需要连接的仪器
        /// </summary>
        public const string ConnectedInstrumentSelectPlease4ECE4E2D2 = "ConnectedInstrumentSelectPlease4ECE4E2D2";
        /// <summary>
        /// Hex-like suffix kept as written.
        /// </summary>
        public const string MustWaitStartTask4E0A4E00 = "MustWaitStartTask4E0A4E00";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string TypeReSetTaskPlease = "TypeReSetTaskPlease";
        /// <summary>
        /// Hex-like suffix kept as written.
        /// </summary>
        public const string Leica4EC5 = "Leica4EC5";
        /// <summary>
        /// Counterpart of FaceLeft; both values equal their names.
        /// </summary>
        public const string FaceRight = "FaceRight";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string NotExistsProjectFormat = "NotExistsProjectFormat";
        /// <summary>
        /// Shorter form of PointNameAlreadyExists; a separate value.
        /// </summary>
        public const string PointNameExists = "PointNameExists";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string OriginalDataReportMutation = "OriginalDataReportMutation";
        /// <summary>
        /// 温度比大小均值
        /// </summary>
        public const string Temperature_mean_square_error_format = "Temperature_mean_square_error_format";
        /// <summary>
        /// 湿度比大小均值
        /// </summary>
        public const string Humidity_mean_square_error_format = "Humidity_mean_square_error_format";
        /// <summary>
        /// 两次观测互差的平均线或中误差的过限值
        /// </summary>
        public const string Tolerance = "Tolerance";
        /// <summary>
        /// 还没有设置
        /// </summary>
        public const string Empty = "Empty";
        /// <summary>
        /// 废除疑似，流动控制点参照表
        /// </summary>
        public const string Abolish_suspected_mobility_control_point_format = "Abolish_suspected_mobility_control_point_format";
        /// <summary>
        /// Value equals its name.
        /// </summary>
        public const string CoordinateInfer = "CoordinateInfer";
        /// <summary>
        /// Value equals its name. TaskPeroidRangeFormat is a separate string.
        /// </summary>
        public const string The_Task_Peroid_Range_format = "The_Task_Peroid_Range_format";
        /// <summary>
        /// 报告：监控组巡检/多周期（统计不同周期间的变化范围）
        /// </summary>
        public const string ConvergenceReport2 = "ConvergenceReport2";
        /// <summary>
        /// Single word; its value is just "Default".
        /// </summary>
        public const string Default = "Default";
        /// <summary>
        /// Value equals its name. File, on the next line, is the bare form.
        /// </summary>
        public const string TextFile = "TextFile";
        /// <summary>
        /// Last constant of the statistics region and bare stem of File2 and TextFile. After it
        /// comes only DataTimeFormat, whose value is a date pattern, not a name.
        /// </summary>
        public const string File = "File";
        #endregion

        #region 格式化相关
        /// <summary>
        /// 日期格式化
        /// </summary>
        public const string DataTimeFormat = "yyyy/MM/dd HH:mm:ss";
        #endregion
    }
}

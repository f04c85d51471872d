/*
 * Defines the string keys the business layer passes around for prompts, log lines, state names,
 * chart titles and report names. In its static constructor it pairs most of those keys with a
 * Chinese display text through FormatHelper.AddFormat from the imported QuariLor namespace.
 * Callers hand over a key rather than literal text. Texts for keys with a Format suffix mostly
 * carry composite-format placeholders such as {0} or {1:F2}, which the caller fills in. The
 * constructor body runs once, after the non-const static fields are set, and only when the type is
 * first initialized; reading a const key alone does not initialize it.
 */
using QuariLor;

namespace TMOS_BLL
{
    /// <summary>
    /// Every declared member is static or const, so the class is only reached through its name.
    /// Const keys are copied into each calling assembly when that assembly is compiled. Changing a
    /// key's string here therefore leaves already built callers passing the old string until they
    /// are rebuilt. Apart from Initial, BackUpPath and ConfigFile, each field's string value
    /// repeats its own identifier. A key seen at run time, in a log or a lookup, can therefore be
    /// traced back to its declaration by searching for that text.
    /// </summary>
    public class TMOSBLLCONSTR
    {
        /// <summary>
        /// 温度
        /// </summary>
        public static string Temperature = "Temperature";
        /// <summary>
        /// 气压
        /// </summary>
        public static string Pressure = "Pressure";
        /// <summary>
        /// 湿度
        /// </summary>
        public static string Humidity = "Humidity";
        /// <summary>
        /// Restoring, DeleteProjectTips, DownLoadCode, LoopTimeTaskMustOnlySetOne,
        /// MustSelectOneDateTask and the three weather labels above are declared static, not const.
        /// Reading any of them makes the runtime initialize the type, so the constructor and its
        /// AddFormat calls run before the read completes. These fields can be reassigned at run
        /// time. The constructor runs only once, though, and has already passed the original value
        /// to AddFormat, so a reassigned field carries a string that was never handed to AddFormat.
        /// </summary>
        public static string Restoring = "Restoring";
        public static string DeleteProjectTips = "DeleteProjectTips";
        public static string DownLoadCode = "DownLoadCode";
        public static string Initial = string.Empty;
        /// <summary>
        /// The doubled backslashes are C# escapes, so the field holds \BackUpFiles\DBBackUp: it
        /// starts with a separator and has no drive. Path.Combine treats a second argument that
        /// starts with a separator as rooted and returns it on its own. Joining a base folder with
        /// this value therefore has to be plain concatenation: a base of C:\App gives
        /// C:\App\BackUpFiles\DBBackUp.
        /// </summary>
        public static string BackUpPath = "\\BackUpFiles\\DBBackUp";
        /// <summary>
        /// The static constructor body opens by passing this field and MustSelectOneDateTask to
        /// AddFormat. Static field initializers run in declaration order before that body, so both
        /// already hold their key strings when those calls are made. Moving these assignments into
        /// the body after the calls would hand AddFormat null.
        /// </summary>
        public static string LoopTimeTaskMustOnlySetOne = "LoopTimeTaskMustOnlySetOne";

        public static string MustSelectOneDateTask = "MustSelectOneDateTask";
        /// <summary>
        /// Holds a configuration file name, not a message key. The label shown for a configuration
        /// file is registered under the separate constant ConfigFileFormat, whose text has no
        /// placeholder even though its name ends in Format.
        /// </summary>
        public static string ConfigFile = "T-MOS.exe.Config";

        /// <summary>
        /// The keys from here on are const. The compiler substitutes a const string into every
        /// expression that reads it. Code that only reads these keys therefore never triggers the
        /// static constructor. Some earlier access to a static field such as Temperature, or the
        /// creation of an instance, has to happen before the display texts are handed to AddFormat.
        /// </summary>
        public const string InstrumentName = "InstrumentName";

        /// <summary>
        /// Its registered text is 仪器{0}不存在, with one placeholder for the instrument. Under
        /// string.Format, an argument of TS1 gives 仪器TS1不存在. Calling string.Format with this text
        /// and no argument throws FormatException, because index 0 has nothing to fill it.
        /// </summary>
        public const string InstrumentNotExistFormat = "InstrumentNotExistFormat";
        /// <summary>
        /// The registered text is a yes-or-no question about adding a default station, point group
        /// and task. It has no placeholder, so it serves as a confirmation prompt rather than as a
        /// formatted log line.
        /// </summary>
        public const string AddInstrumentTips = "AddInstrumentTips";

        /// <summary>
        /// Takes three placeholders in a fixed order. {0} is the enabled instrument whose
        /// communication settings match, {1} is the other party named as having the same settings,
        /// and {2} is the one that must be disconnected before the connection can continue. With
        /// only two arguments, string.Format throws FormatException when it reaches {2}.
        /// </summary>
        public const string InstrumentConnectAttrsConflictFormat = "InstrumentConnectAttrsConflictFormat";

        public const string ControlPointCountNoEnought = "ControlPointCountNoEnought";
        /// <summary>
        /// 通用传感器
        /// </summary>
        public const string CommonTempPressSensor = "CommonTempPressSensor";
        /// <summary>
        /// CommonRainFallSensor and CommonTempPressSensor are registered with names for a generic
        /// rain gauge and a generic temperature and pressure sensor. They are device labels rather
        /// than messages, and neither has a placeholder.
        /// </summary>
        public const string CommonRainFallSensor = "CommonRainFallSensor";
        /// <summary>
        /// Both sensor failure texts end with a colon, a space and {0}, so the caller's detail
        /// follows the sensor type. An argument of timeout gives 配置温度气压传感器失败: timeout. The rain
        /// gauge text follows the same layout.
        /// </summary>
        public const string SetTempPressSensorFailFormat = "SetTempPressSensorFailFormat";
        public const string SetRainFallSensorFailFormat = "SetRainFallSensorFailFormat";
        /// <summary>
        /// 输入水平角
        /// </summary>
        public const string InputHorAngle = "InputHorAngle";
        /// <summary>
        /// 输入垂直角
        /// </summary>
        public const string InputVerAngle = "InputVerAngle";
        /// <summary>
        /// The text starts with {0}, followed by the words saying the instrument is running a
        /// measurement task and cannot read its bubble. The text adds no separator after {0}, so
        /// the argument is printed directly against the following words.
        /// </summary>
        public const string UnAbleGetBubleFormat = "UnAbleGetBubleFormat";
        public const string SetAngle = "SetAngle";
        /// <summary>
        /// The close and open command checks for the protective cover are separate keys with no
        /// placeholder. A caller that validates both commands can therefore report exactly which
        /// one is missing.
        /// </summary>
        public const string ProtectCoverCloseCommandMustBeSet = "ProtectCoverCloseCommandMustBeSet";
        public const string ProtectCoverOpenCommandMustBeSet = "ProtectCoverOpenCommandMustBeSet";
        public const string BaseDirection = "BaseDirection";
        /// <summary>
        /// Both texts begin with {0} for the instrument. TsExecutingTaskFormat says a task is
        /// running and manual operations are blocked. TsExecutingOtherOperationFormat says the
        /// other operation must be ended before a manual one can run.
        /// </summary>
        public const string TsExecutingTaskFormat = "TsExecutingTaskFormat";
        public const string TsExecutingOtherOperationFormat = "TsExecutingOtherOperationFormat";
        /// <summary>
        /// NotFoundProtectCoverProtocolFormat appends {0} directly after the words for protocol not
        /// found, with no separator. ProtectCoverProtocolAttsInvalidFormat puts its {0} after a
        /// colon and a space. The first is laid out to end in a name, the second in a free-form
        /// detail string.
        /// </summary>
        public const string NotFoundProtectCoverProtocolFormat = "NotFoundProtectCoverProtocolFormat";
        public const string ProtectCoverProtocolAttsInvalidFormat = "ProtectCoverProtocolAttsInvalidFormat";
        /// <summary>
        /// Both sensor connection failures take two arguments. {0} comes before the sensor words
        /// and {1} comes after an ASCII colon with no space. Passing only a reason would put it
        /// into {0} and leave {1} unfilled, which string.Format rejects with FormatException.
        /// </summary>
        public const string TemperatureAndPressureSensorConnectionFailedFormat = "TemperatureAndPressureSensorConnectionFailedFormat";
        public const string WindSpeedSensorConnectionFailedFormat = "WindSpeedSensorConnectionFailedFormat";
        /// <summary>
        /// The registered text asks whether to delete the instrument and names none.
        /// ConfirmDeleteProjectFormat, ConfirmDeleteTaskFormat and ConfirmDeleteStationFormat, by
        /// contrast, each take the item's name in {0}.
        /// </summary>
        public const string DeleteInstrumentTips = "DeleteInstrumentTips";
        public const string GetAngleTimeOutFormat = "GetAngleTimeOutFormat";
        /// <summary>
        /// Takes the project in {0} and a percentage in {1}. The text already supplies the % sign
        /// after {1}, so the caller passes a bare number: 45 renders 总体：45%. A value already
        /// formatted with the P specifier would print a second percent sign.
        /// </summary>
        public const string RepairingProjectFormat = "RepairingProjectFormat";
        public const string Input = "Input";
        public const string HorAngleRange = "HorAngleRange";
        public const string VerAngleRange = "VerAngleRange";
        public const string ExecuteTaskAlarm = "ExecuteTaskAlarm";
        /// <summary>
        /// Keeps the underscore as it stands. Its registered text is the word for cancel, so the
        /// key doubles as a button caption.
        /// </summary>
        public const string btn_Cancel = "btn_Cancel";
        public const string NeedSelectProject = "NeedSelectProject";
        public const string NeedSelectTask = "NeedSelectTask";
        public const string NeedSelectInstrument = "NeedSelectInstrument";
        /// <summary>
        /// NeedReconnectWhileUpdateInstr and UpdateSuccessAndNeetReconnectInstrument carry
        /// near-identical texts: the change took effect, or will take effect, only after
        /// reconnecting. Neither takes an argument, so a caller that must name the instrument has
        /// to add the name itself.
        /// </summary>
        public const string NeedReconnectWhileUpdateInstr = "NeedReconnectWhileUpdateInstr";
        public const string NeedBreakTsFrist = "NeedBreakTsFrist";
        /// <summary>
        /// Its text is 仪器{0}：正在初始化... with a full-width colon after the placeholder. It matches the
        /// 仪器{0}： opening of the power control texts below, so these lines read alike in a log.
        /// </summary>
        public const string IsInitializingFormat = "IsInitializingFormat";
        public const string NeedSelectConnectedInstrument = "NeedSelectConnectedInstrument";
        public const string WatchDogStarted = "WatchDogStarted";
        /// <summary>
        /// 必须选择一种协议
        /// </summary>
        public const string AProtocolMustBeSelected = "AProtocolMustBeSelected";
        public const string SouthProtectCover = "SouthProtectCover";
        public const string UpdateFail = "UpdateFail";
        /// <summary>
        /// Registered with a single sentence that lists three possible causes of a total station or
        /// communication timeout, numbered inside the one string. It needs no arguments.
        /// </summary>
        public const string CommunicationTimeoutReason = "CommunicationTimeoutReason";
        /// <summary>
        /// 仪器{0}：断电成功
        /// </summary>
        public const string PowerFailureSucceededFormat = "PowerFailureSucceededFormat";
        /// <summary>
        /// The power control texts share one layout. Those with the Format suffix start with 仪器{0}：
        /// and take one argument, the instrument. TipsAfterPowerControlNoResponseOnPoff has no
        /// placeholder, so its message does not say which instrument's module stopped answering
        /// during power-off.
        /// </summary>
        public const string TipsAfterPowerControlResponseFormat = "TipsAfterPowerControlResponseFormat";
        public const string TipsAfterPowerControlNoResponseFormat = "TipsAfterPowerControlNoResponseFormat";
        public const string TipsAfterPowerControlNoResponseOnPoff = "TipsAfterPowerControlNoResponseOnPoff";
        public const string IsSettingPowerControlProvidePowerFormat = "IsSettingPowerControlProvidePowerFormat";
        public const string IsSettingTotalStationStartUpFormat = "IsSettingTotalStationStartUpFormat";
        /// <summary>
        /// Like the others in this group, it takes the instrument in {0}. Its text says
        /// communication is established and power is being set, a step reported after the link
        /// comes up.
        /// </summary>
        public const string SetPowerOnWhileCommConnectFormat = "SetPowerOnWhileCommConnectFormat";
        public const string InstrumentNotConnected = "InstrumentNotConnected";
        public const string NotAvailable = "NotAvailable";

        /// <summary>
        /// NeedInputName and NameCannotBeEmpty are registered with the same text. Either key yields
        /// the same prompt, but they stay separate keys, so one text can change without affecting
        /// the other.
        /// </summary>
        public const string NeedInputName = "NeedInputName";
        public const string TheNameAlReadyExisted = "TheNameAlReadyExisted";
        /// <summary>
        /// 必须选择仪器
        /// </summary>
        public const string NeedSelectTs = "NeedSelectTs";
        /// <summary>
        /// 测站名不能为null
        /// </summary>
        public const string StationNameCannotBeNull = "StationNameCannotBeNull";
        public const string NeedSelectSt = "NeedSelectSt";
        public const string CannotUseTheName = "CannotUseTheName";

        /// <summary>
        /// TsDonotConnected, TsIsBreak and InstrumentNotConnected have three different fixed texts:
        /// the total station is not connected, the instrument has been disconnected, and the
        /// instrument is not connected. None takes an argument, so choosing among them changes only
        /// the wording.
        /// </summary>
        public const string TsDonotConnected = "TsDonotConnected";

        // 仪器繁忙，请稍后再试
        public const string TsIsBusy = "TsIsBusy";

        public const string NeedSelectReflector = "NeedSelectReflector";
        /// <summary>
        /// 仪器已断开
        /// </summary>
        public const string TsIsBreak = "TsIsBreak";
        /// <summary>
        /// 通讯异常!
        /// </summary>
        public const string CommunicationAbnormal = "CommunicationAbnormal";
        /// <summary>
        /// MeasureSuccess, UpdateSuccess and LastOperationNotCompleted have short fixed texts. The
        /// last one says the previous operation has not finished yet.
        /// </summary>
        public const string MeasureSuccess = "MeasureSuccess";
        public const string UpdateSuccess = "UpdateSuccess";
        public const string LastOperationNotCompleted = "LastOperationNotCompleted";

        /// <summary>
        /// ControlPoint and MonitorPoint are registered as the two point-role labels.
        /// AsControlPoint and AsStudyPoint, further down, carry the matching phrases for assigning
        /// a point to a role.
        /// </summary>
        public const string ControlPoint = "ControlPoint";
        public const string MonitorPoint = "MonitorPoint";
        /// <summary>
        /// Registered with a prompt to choose one time entry. MustSelectOneDateTask, registered
        /// first in the constructor, is the prompt about choosing a time configuration.
        /// </summary>
        public const string NeedSelectTimePlans = "NeedSelectTimePlans";
        /// <summary>
        /// 标准Json数据
        /// </summary>
        public const string StandardJson = "StandardJson";
        /// <summary>
        /// 多点多周期
        /// </summary>
        public const string MultiPointMultiPeriod = "MultiPointMultiPeriod";
        /// <summary>
        /// 多点单周期I
        /// </summary>
        public const string MultiPointSinglePeriodI = "MultiPointSinglePeriodI";
        /// <summary>
        /// 多点单周期II
        /// </summary>
        public const string MultiPointSinglePeriodII = "MultiPointSinglePeriodII";
        /// <summary>
        /// 多点多周期变化量曲线
        /// </summary>
        public const string MultiPointMultiPeriodII = "MultiPointMultiPeriodII";
        /// <summary>
        /// 日报
        /// </summary>
        public const string DayReport = "DayReport";
        /// <summary>
        /// 测回观测手簿
        /// </summary>
        public const string ObservationReport = "ObservationReport";
        /// <summary>
        /// 测量顺序
        /// </summary>
        public const string MeasurementSequenceFormat = "MeasurementSequenceFormat";
        /// <summary>
        /// The text places {0} between the word for reset and the words for base direction. An
        /// argument of P3 renders 重设P3点为基准方向.
        /// </summary>
        public const string ResetAsBaseDirFormat = "ResetAsBaseDirFormat";
        /// <summary>
        /// 距离下周期{0}分钟，取消插入时间
        /// </summary>
        public const string ProhibitSettingTimeFormat = "ProhibitSettingTimeFormat";
        /// <summary>
        /// 下期测量
        /// </summary>
        public const string TimeLimitInThisPeriodRemainFormat = "TimeLimitInThisPeriodRemainFormat";
        /// <summary>
        /// ===============测站----目标点位{0}==
        /// </summary>
        public const string MeaurePointSignFormat = "MeaurePointSignFormat";
        /// <summary>
        /// 开始执行任务{0}
        /// </summary>
        public const string StartExecuteTaskFormat = "StartExecuteTaskFormat";
        /// <summary>
        /// 旋转超时，次数：{0}
        /// </summary>
        public const string SetTelescopeTimeOutFormat = "SetTelescopeTimeOutFormat";
        /// <summary>
        /// Takes an attempt count: {0} is the ordinal of the angle reading that timed out while
        /// checking power-on. An argument of 2 gives 检查开机期间，第2次测角超时.
        /// </summary>
        public const string GetAngleTimeOutWhilePoonFormat = "GetAngleTimeOutWhilePoonFormat";
        /// <summary>
        /// 重合读数差的其中一个或多个超限。点{0} 已经测量{1}次 依旧超限 或 观测队列里还有超限点。
        /// </summary>
        public const string ReadingDiffStillOverRunFormat = "ReadingDiffStillOverRunFormat";
        /// <summary>
        /// {0} names the kind of exception that happened too often, after which the text says
        /// measurement moves to the next point. Only one argument is taken, so the point itself is
        /// not named in this message.
        /// </summary>
        public const string MeasureToMuchTimeAndSkipToNextTargetFormat = "MeasureToMuchTimeAndSkipToNextTargetFormat";
        /// <summary>
        /// 设置当前目标到观测队列末尾
        /// </summary>
        public const string SetCrrentTargetToTailOfMeasureList = "SetCrrentTargetToTailOfMeasureList";
        /// <summary>
        /// {0}第{1}周期第{2}测回测距时发生不能忽略的错误：{3}
        /// </summary>
        public const string NotIgnorableErrorHappenedWhileGetSDFormat = "NotIgnorableErrorHappenedWhileGetSDFormat";
        /// <summary>
        /// Has no placeholder. The two neighbouring distance-measuring texts,
        /// NotIgnorableErrorHappenedWhileGetSDFormat and AbormalHappenedWhileGetSDFormat, each take
        /// four arguments in order: target, period, round and the error text.
        /// </summary>
        public const string IgnorableWarningHappenedWhileGetSD = "IgnorableWarningHappenedWhileGetSD";
        /// <summary>
        /// {0}第{1}周期第{2}测回测距时发生发生异常：{3}
        /// </summary>
        public const string AbormalHappenedWhileGetSDFormat = "AbormalHappenedWhileGetSDFormat";
        /// <summary>
        /// 测站{0}第{1}周期测量基准方向{2}发生异常{3}次数过多，此周期测量结束
        /// </summary>
        public const string CurrentPeriodTerminedFormat = "CurrentPeriodTerminedFormat";
        /// <summary>
        /// Takes period then round. Arguments 12 and 3 give 第12周期第3测回数据作废. The two half-round keys
        /// that follow are told apart by the suffixes 1 and 2, for the upper and lower half-round;
        /// neither has a placeholder.
        /// </summary>
        public const string DataVoidingFormat = "DataVoidingFormat";
        public const string HalfLoopHarMakeZeroOverRunToManyTimesFormat1 = "HalfLoopHarMakeZeroOverRunToManyTimesFormat1";
        public const string HalfLoopHarMakeZeroOverRunToManyTimesFormat2 = "HalfLoopHarMakeZeroOverRunToManyTimesFormat2";
        public const string HalfLoopMeasureToManyTimes = "HalfLoopMeasureToManyTimes";
        /// <summary>
        /// Registered with a fixed text saying the instrument failed to respond too many times.
        /// TSNoResponseTooMuchTime, further down, gives the same situation a state-machine event
        /// wording.
        /// </summary>
        public const string TsNoResponeToManyTimes = "TsNoResponeToManyTimes";
        /// <summary>
        /// 没有设置检查开机，默认已开机
        /// </summary>
        public const string NoSettingCheckPowerAndConsiderHasPoweredOn = "NoSettingCheckPowerAndConsiderHasPoweredOn";
        /// <summary>
        /// CancelSetTsPowerOn and the two TheTSMay keys report the outcomes of a power-on attempt:
        /// it was cancelled, or the instrument may be on and measurement starts or continues. The
        /// 或已开机 wording fits the case where power-on was not confirmed.
        /// </summary>
        public const string CancelSetTsPowerOn = "CancelSetTsPowerOn";
        public const string TheTSMayPowerOnAndStartMeasure = "TheTSMayPowerOnAndStartMeasure";
        public const string TheTSMayPowerOnAndContinueToMeasure = "TheTSMayPowerOnAndContinueToMeasure";
        public const string SetReflectorTimeOutFormat = "SetReflectorTimeOutFormat";
        /// <summary>
        /// TheTSHasPowerOff and TheTSHasShutDown are distinct texts, one for power being cut and
        /// one for the instrument being shut down. Outage and Shutdown, further down, carry the
        /// bare words for the same two actions.
        /// </summary>
        public const string TheTSHasPowerOff = "TheTSHasPowerOff";
        public const string TheTSHasShutDown = "TheTSHasShutDown";
        public const string IgnoredAWarningOccuredWhileMeasure = "IgnoredAWarningOccuredWhileMeasure";
        /// <summary>
        ///  取消周期间关机
        /// </summary>
        public const string CancelPoffBetweenPeriod = "CancelPoffBetweenPeriod";
        /// <summary>
        /// The three cancellation texts each name the situation in which a planned power-off was
        /// dropped: between periods, while abandoning the current period, and while the instrument
        /// was not responding. The reason is fixed by the key, not passed as an argument.
        /// </summary>
        public const string CancelPoffWhileAbandonCurrentPeriod = "CancelPoffWhileAbandonCurrentPeriod";
        public const string CancelPoffWhileTSNotResponse = "CancelPoffWhileTSNotResponse";
        /// <summary>
        /// 开始计时，即将进行断电{0}分钟
        /// </summary>
        public const string WillPowerOffTimingFormat = "WillPowerOffTimingFormat";
        /// <summary>
        /// The temperature, pressure and wind speed steps each have separate keys for start,
        /// cancel, failure with skip, timeout with skip, success and finish. None of these takes an
        /// argument, so the outcome is expressed entirely by the choice of key.
        /// </summary>
        public const string CancelPreparingMeasure = "CancelPreparingMeasure";
        public const string CancelGoonMeasure = "CancelGoonMeasure";
        public const string SetTemperatureAndPressure = "SetTemperatureAndPressure";
        public const string GetWindSpeed = "GetWindSpeed";
        public const string GetWindSpeedSuccess = "GetWindSpeedSuccess";
        public const string CancelSetTemperatureAndPressure = "CancelSetTemperatureAndPressure";

        public const string CancelGetWindSpeed = "CancelGetWindSpeed";
        public const string SetTemperatureAndPressureFailAndSkipSetting = "SetTemperatureAndPressureFailAndSkipSetting";
        /// <summary>
        /// The plain key and its Format twin differ only in detail. The plain key says setting
        /// failed and the step is skipped. The Format key inserts {0}, a description of the fault,
        /// between 设置温度气压异常： and the skip notice.
        /// </summary>
        public const string SetTemperatureAndPressureFailAndSkipSettingFormat = "SetTemperatureAndPressureFailAndSkipSettingFormat";
        public const string SetTemperatureAndPressureTimeOutAndSkipSetting = "SetTemperatureAndPressureTimeOutAndSkipSetting";
        public const string SetTemperatureAndPressureSuccess = "SetTemperatureAndPressureSuccess";
        public const string GetWindSpeedTimeOutAndSkipSetting = "GetWindSpeedTimeOutAndSkipSetting";
        public const string GetWindSpeedFailAndSkipSetting = "GetWindSpeedFailAndSkipSetting";
        /// <summary>
        /// 当前温度：{0}
        /// </summary>
        public const string CurrentTemperatureFormat = "CurrentTemperatureFormat";
        /// <summary>
        /// 当前风速：{0} m/s
        /// </summary>
        public const string CurrentWindSpeedFormat = "CurrentWindSpeedFormat";
        /// <summary>
        /// 当前气压：{0}
        /// </summary>
        public const string CurrentPressureFormat = "CurrentPressureFormat";
        /// <summary>
        /// Its text puts {0} inside square brackets after the words for looking for the next
        /// measurement time. A preformatted time string is therefore shown bracketed, for example
        /// [08:30].
        /// </summary>
        public const string FindNextPeriodStartTimeFormat = "FindNextPeriodStartTimeFormat";
        public const string CurrentPeriodFormat = "CurrentPeriodFormat";
        public const string FinishTotalMeasure = "FinishTotalMeasure";
        public const string IsSavingDataToDBPleaseDonnotClose = "IsSavingDataToDBPleaseDonnotClose";
        /// <summary>
        /// The text puts the failure reason in {0} after a full-width colon.
        /// FinishSavingObservationData and FinishBackUpObservationDataToFileFormat report the two
        /// success paths, saving to the database and backing up to a file.
        /// </summary>
        public const string SaveOobservationDataFailFormat = "SaveOobservationDataFailFormat";
        public const string FinishSavingObservationData = "FinishSavingObservationData";
        /// <summary>
        /// Takes the backup file in {0} and its size in {1}. The text already appends 字节, so the
        /// caller passes a raw byte count: 2048 renders 大小：2048字节.
        /// </summary>
        public const string FinishBackUpObservationDataToFileFormat = "FinishBackUpObservationDataToFileFormat";
        public const string TargetCountCannotLessThanOne = "TargetCountCannotLessThanOne";
        /// <summary>
        /// Takes four values. {0} comes before the word for position, and {1},{2},{3} are joined by
        /// ASCII commas with no spaces, which suits three coordinates. The text sets no number
        /// format, so the caller decides the decimals.
        /// </summary>
        public const string OrientationFormat = "OrientationFormat";
        /// <summary>
        /// Only {0}, the station, is filled. The registered text ends with a full-width colon and a
        /// trailing space, leaving the coordinates to be appended by the caller.
        /// </summary>
        public const string StationCoordFormat = "StationCoordFormat";
        public const string TaskHasFinished = "TaskHasFinished";

        public const string MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit = "MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit";
        /// <summary>
        /// 设置了限制周期测量时间
        /// </summary>
        public const string RestrictCycleMeasurementTimeHasSet = "RestrictCycleMeasurementTimeHasSet";
        /// <summary>
        /// The keys ending in HasSet log which options are switched on. Several of their texts wrap
        /// the option name in 【】 brackets. None takes an argument, so each enabled option produces
        /// its own fixed line.
        /// </summary>
        public const string IntervalOrTimingMeasurementHasSet = "IntervalOrTimingMeasurementHasSet";
        /// <summary>
        /// 设置了多次无响应后重启仪器
        /// </summary>
        public const string RestartTheTSAfterRepeatedNoResponseHasSet = "RestartTheTSAfterRepeatedNoResponseHasSet";
        /// <summary>
        /// 设置了周期间关闭仪器
        /// </summary>
        public const string TurnOffTheTsBetweenPeriodHasSet = "TurnOffTheTsBetweenPeriodHasSet";
        public const string CheckTSPowerOnHasSet = "CheckTSPowerOnHasSet";
        public const string UseNetworkCommunicationModeHasSet = "UseNetworkCommunicationModeHasSet";

        /// <summary>
        /// PointTeamHasChanged, StationHasChanged and MeasurementParameteiesHasChanged are separate
        /// fixed texts, so the log records which kind of change occurred.
        /// </summary>
        public const string PointTeamHasChanged = "PointTeamHasChanged";
        public const string StationHasChanged = "StationHasChanged";
        public const string MeasurementParameteiesHasChanged = "MeasurementParameteiesHasChanged";

        /// <summary>
        /// 距继续测量还剩{0}秒
        /// </summary>
        public const string ToContinueMeasureRemainFormat = "ToContinueMeasureRemainFormat";
        /// <summary>
        /// Each countdown text takes a number of seconds in {0} and already appends 秒. An argument
        /// of 30 renders 距开始测量还剩：30秒, and the continue and restart countdowns follow the same
        /// layout.
        /// </summary>
        public const string ToStartMeasureRemainFormat = "ToStartMeasureRemainFormat";
        public const string ToTSReStartRemainFormat = "ToTSReStartRemainFormat";

        public const string AutoSetTempTemperatureAndPressure = "AutoSetTempTemperatureAndPressure";
        /// <summary>
        /// UseRestrictPeriodMeasureTime is a fixed label. RestrictPeriodMeasureTimeFormat takes the
        /// limit in {0} and appends 分钟, so 90 gives 限制测量时间为：90分钟.
        /// </summary>
        public const string UseRestrictPeriodMeasureTime = "UseRestrictPeriodMeasureTime";
        /// <summary>
        /// 限制测量时间为 {0}分钟
        /// </summary>
        public const string RestrictPeriodMeasureTimeFormat = "RestrictPeriodMeasureTimeFormat";
        /// <summary>
        /// 自动获取风速
        /// </summary>
        public const string AutoGetWindSpeed = "AutoGetWindSpeed";
        /// <summary>
        /// 通讯中断
        /// </summary>
        public const string CommunicationInterrupted = "CommunicationInterrupted";
        /// <summary>
        /// 通讯恢复
        /// </summary>
        public const string CommunicationRecovery = "CommunicationRecovery";
        /// <summary>
        /// 开始测量
        /// </summary>
        public const string StartMeasure = "StartMeasure";
        /// <summary>
        /// Registered with the words for initializing the instrument. InitialTsSuccess carries the
        /// completion text. IsInitializingFormat is the variant that names the instrument.
        /// </summary>
        public const string IntialTs = "IntialTs";
        /// <summary>
        /// 周期计时期间
        /// </summary>
        public const string PeriodTimingState = "PeriodTimingState";
        /// <summary>
        /// 采集气泡数据期间
        /// </summary>
        public const string CollectInclineBeforeCycStartState = "CollectInclineBeforeCycStartState";
        /// <summary>
        /// TaskhasNotstartedYetCancelRebuildCommunication and
        /// PowerOffTimeNotOverCanceTheRecoveryCommunication both report a cancelled reconnect. The
        /// first is because the task had not started, the second because the power-off time was not
        /// over. In each, the reason is fixed in the text.
        /// </summary>
        public const string TaskhasNotstartedYetCancelRebuildCommunication = "TaskhasNotstartedYetCancelRebuildCommunication";
        public const string SetTSPowerOff = "SetTSPowerOff";
        public const string TSShutdownConditionIsNotReachedWaitForPeriodStart = "TSShutdownConditionIsNotReachedWaitForPeriodStart";
        public const string TimeForPeriodStartSetTSPowerOn = "TimeForPeriodStartSetTSPowerOn";
        public const string ExecutingTimeConsumingOperations = "ExecutingTimeConsumingOperations";
        public const string FinishTimeConsumingOperations = "FinishTimeConsumingOperations";
        /// <summary>
        /// 完成测量任务
        /// </summary>
        public const string MeasurementHasFinished = "MeasurementHasFinished";
        /// <summary>
        /// The period lifecycle texts cover timing start, failure, completion, running too long and
        /// start of measurement. Each is a fixed phrase, so the period number has to be logged
        /// separately, for example through CurrentPeriodFormat.
        /// </summary>
        public const string StartPeriodTiming = "StartPeriodTiming";
        public const string PeriodMeasureFail = "PeriodMeasureFail";
        public const string PeriodFinishMeasure = "PeriodFinishMeasure";
        public const string PeriodMeasureTimeTooLong = "PeriodMeasureTimeTooLong";
        public const string PeriodStart = "PeriodStart";
        public const string HeartBeatTestComplete = "HeartBeatTestComplete";
        public const string TSReBuildConnection = "TSReBuildConnection";
        /// <summary>
        /// Pause reasons are separate keys: user, blocked target, higher-level task, interrupted
        /// connection, computer sleep and reflectorless or tape targets. The reason is selected by
        /// the key rather than passed as an argument.
        /// </summary>
        public const string PauseByUser = "PauseByUser";
        public const string PauseByTargetBlocked = "PauseByTargetBlocked";
        public const string PauseByHigherGrandTask = "PauseByHigherGrandTask";
        public const string TaskHasStopedByUser = "TaskHasStopedByUser";
        public const string TSPowerOnBeforePeriodStart = "TSPowerOnBeforePeriodStart";
        /// <summary>
        /// 通信恢复
        /// </summary>
        public const string TSCommunicationRecovery = "TSCommunicationRecovery";
        /// <summary>
        /// 通信中断
        /// </summary>
        public const string TSCommunicationInterrupted = "TSCommunicationInterrupted";
        /// <summary>
        /// Registered with the words for no data received for a while. NoDataReceiveLoogTime and
        /// TSNoResponesForALongTimeAndWait cover the same condition with different wording.
        /// </summary>
        public const string LongTimeNoDataReceive = "LongTimeNoDataReceive";
        public const string FinishPrepareMeasure = "FinishPrepareMeasure";

        /// <summary>
        /// 完成温度气压设置流程
        /// </summary>
        public const string FinishSetTemperatureAndPressure = "FinishSetTemperatureAndPressure";

        /// <summary>
        /// 完成获取风速流程
        /// </summary>
        public const string FinishGetWindSpeed = "FinishGetWindSpeed";
        /// <summary>
        /// The continue texts match the pause reasons: continued by the user, continued after a
        /// higher-level task finished, and a plain continue.
        /// </summary>
        public const string ContinueMeasureByUser = "ContinueMeasureByUser";
        public const string ContinueMeasureByHigherGrandTask = "ContinueMeasureByHigherGrandTask";
        public const string ContinueMeasure = "ContinueMeasure";
        public const string OneTargetMeasureFailAndNotOverTime = "OneTargetMeasureFailAndNotOverTime";
        public const string WaitForSecondsFinish = "WaitForSecondsFinish";
        /// <summary>
        /// TSNoResponseTooMuchTime and TSNoResponse separate repeated unresponsiveness from an
        /// occasional one. Their texts both place the event during measurement.
        /// </summary>
        public const string TSNoResponseTooMuchTime = "TSNoResponseTooMuchTime";
        public const string TSNoResponse = "TSNoResponse";
        public const string PowerOffTimeExpireWhileTSRespone = "PowerOffTimeExpireWhileTSRespone";
        public const string InsertTimeTask = "InsertTimeTask";
        public const string AbandonCurrentPeriod = "AbandonCurrentPeriod";
        public const string FinishPoweroffBeforePeriodTimming = "FinishPoweroffBeforePeriodTimming";
        public const string FinishPoweroffOnAbandonPeriod = "FinishPoweroffOnAbandonPeriod";
        public const string MeasurementState = "MeasurementState";
        /// <summary>
        /// The three prolonged no-response reactions are restart by cutting power, a timed pause,
        /// and waiting. The pause text also advises enabling automatic restart if the condition
        /// repeats.
        /// </summary>
        public const string TSNoResponesForALongTimeAndReStartTS = "TSNoResponesForALongTimeAndReStartTS";
        public const string TSNoResponesForALongTimeAndPauseForSeconds = "TSNoResponesForALongTimeAndPauseForSeconds";
        public const string TSNoResponesForALongTimeAndWait = "TSNoResponesForALongTimeAndWait";
        public const string SingleDirectionOverRunAndPause = "SingleDirectionOverRunAndPause";
        public const string SingleDirectionOverRunOverTimesAndPause = "SingleDirectionOverRunOverTimesAndPause";
        public const string ExecuteTimeConsumingOperations = "ExecuteTimeConsumingOperations";
        public const string PauseByConnectionInterrupted = "PauseByConnectionInterrupted";
        /// <summary>
        /// 暂停期间
        /// </summary>
        public const string PauseByUserState = "PauseByUserState";
        /// <summary>
        /// Keys ending in State carry texts that name a phase, mostly worded as during something.
        /// The event keys around them name a transition. Naming keeps that split, so a state label
        /// and an event label for the same situation do not collide.
        /// </summary>
        public const string WaitingForCommunicationRecoveryState = "WaitingForCommunicationRecoveryState";
        public const string PauseSecondsWhileMeasureState = "PauseSecondsWhileMeasureState";
        public const string PauseSecondsWhileTsAbnormal = "PauseSecondsWhileTsAbnormal";
        public const string EndPauseAndContinueMeasure = "EndPauseAndContinueMeasure";
        public const string CommunicationRecoveryAndContinueMeasure = "CommunicationRecoveryAndContinueMeasure";
        /// <summary>
        /// ExecuteTSShutdownBetweenPeriodsState, AbandonCurrentPeriodAndShutDownTSState and
        /// PoweroffWhileTSNoResponseState are the three shutdown phases. Each matches one of the
        /// cancellation texts above.
        /// </summary>
        public const string ExecuteTSShutdownBetweenPeriodsState = "ExecuteTSShutdownBetweenPeriodsState";
        public const string FinishHeartBreakAndShutdownTS = "FinishHeartBreakAndShutdownTS";
        public const string FinishTimingBetweenPeriodsAndStartupTS = "FinishTimingBetweenPeriodsAndStartupTS";
        public const string AbandonCurrentPeriodAndShutDownTSState = "AbandonCurrentPeriodAndShutDownTSState";
        public const string PoweroffWhileTSNoResponseState = "PoweroffWhileTSNoResponseState";
        public const string PowerOffTimeNotOverCanceTheRecoveryCommunication = "PowerOffTimeNotOverCanceTheRecoveryCommunication";
        public const string PowerOffTimeHasEndedReStartTS = "PowerOffTimeHasEndedReStartTS";
        /// <summary>
        /// 周期开始前检查开机期间
        /// </summary>
        public const string PowerOnBeforePeriodStartState = "PowerOnBeforePeriodStartState";
        /// <summary>
        /// WaitForTSPowerON, WaitingForCommunicationRecovery and ReadyToStartMeasurement are plain
        /// texts. The WaitingForCommunicationRecovery text ends with a space.
        /// </summary>
        public const string WaitForTSPowerON = "WaitForTSPowerON";
        public const string WaitingForCommunicationRecovery = "WaitingForCommunicationRecovery";
        public const string ReadyToStartMeasurement = "ReadyToStartMeasurement";
        /// <summary>
        /// 重启仪器期间
        /// </summary>
        public const string PowerOnWhileTSNoResponeState = "PowerOnWhileTSNoResponeState";
        public const string ContinueToRestartTS = "ContinueToRestartTS";
        public const string FinishRestartTS = "FinishRestartTS";
        /// <summary>
        /// 准备继续测量期间
        /// </summary>
        public const string PreparingContinueToMeasureState = "PreparingContinueToMeasureState";
        public const string PreparingMeasureState = "PreparingMeasureState";
        public const string CurrentState = "CurrentState";
        /// <summary>
        /// Takes a number of seconds in {0} and appends 秒内无响应. An argument of 15 reads as no
        /// response within 15 seconds after the heartbeat was sent.
        /// </summary>
        public const string SendHeartBreakContentAbormalFormat = "SendHeartBreakContentAbormalFormat";
        /// <summary>
        /// 距离上次接收到数据时间小于{0}秒，本次不发送心跳包。
        /// </summary>
        public const string AbandonSendHeartBreakFormat = "AbandonSendHeartBreakFormat";
        /// <summary>
        /// WaitForHeartBreakResponse is fixed text. SignalOnSite and PoorSignalOnSite report the
        /// two signal outcomes, also without arguments.
        /// </summary>
        public const string WaitForHeartBreakResponse = "WaitForHeartBreakResponse";
        /// <summary>
        /// 现场有信号
        /// </summary>
        public const string SignalOnSite = "SignalOnSite";
        public const string PoorSignalOnSite = "PoorSignalOnSite";
        /// <summary>
        /// 通讯设备返回{0}
        /// </summary>
        public const string CommunicationModuleReturnFormat = "CommunicationModuleReturnFormat";
        /// <summary>
        /// Both communication module texts put a single space between the label and {0}. The
        /// device's raw reply is shown verbatim after the label.
        /// </summary>
        public const string CommunicationModuleHeartBeatResponseFormat = "CommunicationModuleHeartBeatResponseFormat";
        /// <summary>
        /// 第{0}次发送心跳包：{1}
        /// </summary>
        public const string SendHeartBreakContentFormat = "SendHeartBreakContentFormat";
        /// <summary>
        /// Unlike the seconds countdowns, this text appends no unit, so the caller supplies a
        /// ready-formatted remaining time. A TimeSpan of five minutes renders 距开始测量：00:05:00.
        /// </summary>
        public const string TimeToStartMeasureRemainFormat = "TimeToStartMeasureRemainFormat";
        public const string FinishTimingAndStartMeasure = "FinishTimingAndStartMeasure";
        /// <summary>
        /// 未查找到基准方向
        /// </summary>
        public const string BaseDirectionNotTargetFound = "BaseDirectionNotTargetFound";
        /// <summary>
        /// BaseDirectionNotTargetFound and BaseDirectionOverRunTooMuchTimes are fixed texts for the
        /// two ways the starting direction fails. CurrentPeriodTerminedFormat is the variant that
        /// names station, period, direction and count.
        /// </summary>
        public const string BaseDirectionOverRunTooMuchTimes = "BaseDirectionOverRunTooMuchTimes";
        public const string NoDataReceiveLoogTime = "NoDataReceiveLoogTime";
        public const string TheCycInitialCoord = "TheCycInitialCoord";

        /// <summary>
        /// 从最近{0}个周期查找可使用数据
        /// </summary>
        public const string ToCompleteCurrentPeriodFormat = "ToCompleteCurrentPeriodFormat";
        /// <summary>
        /// CompleteCurrentPeriodFinish and CompleteCurrentPeriodFailFormat close the step that
        /// ToCompleteCurrentPeriodFormat opens. The failure variant takes the reason in {0} after a
        /// full-width colon.
        /// </summary>
        public const string CompleteCurrentPeriodFinish = "CompleteCurrentPeriodFinish";
        public const string CompleteCurrentPeriodFailFormat = "CompleteCurrentPeriodFailFormat";
        /// <summary>
        /// The stability check has start, finish and failure texts. The two PointsNotStable formats
        /// each take a list of points in {0}, one compared with the previous period and one with
        /// the base period.
        /// </summary>
        public const string CheckingControlPointStability = "CheckingControlPointStability";
        public const string FinishCheckControlPointStability = "FinishCheckControlPointStability";
        public const string CheckControlPointFailFormat = "CheckControlPointFailFormat";
        public const string PointsNotStableCompareToLastPeriodFormat = "PointsNotStableCompareToLastPeriodFormat";
        public const string PointsNotStableCompareToBasePeriodFormat = "PointsNotStableCompareToBasePeriodFormat";
        /// <summary>
        /// Round statistics have start, failure and success texts, and period statistics have start
        /// and success. LoopStatisticsFailFormat, further down, adds the reason in {0}.
        /// </summary>
        public const string ProcessingLoopStatistics = "ProcessingLoopStatistics";
        public const string LoopStatisticsFail = "LoopStatisticsFail";
        public const string LoopStatisticsSuccess = "LoopStatisticsSuccess";
        public const string ProcessingPeriodStatistics = "ProcessingPeriodStatistics";
        public const string PeriodStatisticsSuccess = "PeriodStatisticsSuccess";
        public const string ExportingReport = "ExportingReport";
        /// <summary>
        /// 导出报表失败...{0}
        /// </summary>
        public const string ExportReportFailFormat = "ExportReportFailFormat";
        /// <summary>
        /// ExportReportsFinshed closes the export that ExportingReport opens. ReportsPathFormat
        /// takes the folder in {0}.
        /// </summary>
        public const string ExportReportsFinshed = "ExportReportsFinshed";
        /// <summary>
        /// 报表路径：{0}
        /// </summary>
        public const string ReportsPathFormat = "ReportsPathFormat";
        /// <summary>
        /// 此批次发送完毕，本期数据发送结束！
        /// </summary>
        public const string UpLoadDataFinished = "UpLoadDataFinished";
        /// <summary>
        /// Takes a count limit in {0}. The text says periods whose recent upload failures are fewer
        /// than that number are resent, so 3 reads 少于3的周期数据. AutoReUpLoadThePeriodDataFormat then
        /// names each resent period in its {0}.
        /// </summary>
        public const string AutoReUpLoadFailPeriodFormat = "AutoReUpLoadFailPeriodFormat";
        public const string AutoReUpLoadThePeriodDataFormat = "AutoReUpLoadThePeriodDataFormat";
        /// <summary>
        /// Takes the failure reason in {0}. The raw data and result data upload texts below follow
        /// the same pattern, with success variants putting {0} after an exclamation mark and a
        /// space.
        /// </summary>
        public const string UpLoadFailFormat = "UpLoadFailFormat";

        /// <summary>
        /// 自动发送原始数据失败: {0}
        /// </summary>
        public const string UpLoadObservationDataFailFormat = "UpLoadObservationDataFailFormat";
        /// <summary>
        /// 自动发送原始数据成功， {0}
        /// </summary>
        public const string UpLoadObservationSuccessFormat = "UpLoadObservationSuccessFormat";
        /// <summary>
        /// 自动发送结果数据失败: {0}
        /// </summary>
        public const string UpLoadPeriodCalculationDataFailFormat = "UpLoadPeriodCalculationDataFailFormat";
        /// <summary>
        /// 自动发送结果数据成功， {0}
        /// </summary>
        public const string UpLoadPeriodCalculationDataSuccessFormat = "UpLoadPeriodCalculationDataSuccessFormat";

        /// <summary>
        /// 使用自定义权限：{0}
        /// </summary>
        public const string UseCustomPermissionsFormat = "UseCustomPermissionsFormat";
        /// <summary>
        /// The permission texts each take one value in {0} after a full-width colon: communication
        /// methods, maximum concurrent tasks, allowed instrument IDs and allowed task types. The
        /// caller formats lists into a single string first.
        /// </summary>
        public const string ConnectionMethodRestrictionsFormat = "ConnectionMethodRestrictionsFormat";
        public const string MaximumNumberOfRunningTasksFormat = "MaximumNumberOfRunningTasksFormat";
        /// <summary>
        /// 允许连接仪器：{0}
        /// </summary>
        public const string AllowToConnectIinstrumentIdsFormat = "AllowToConnectIinstrumentIdsFormat";
        public const string AllowTaskTypesFormat = "AllowTaskTypesFormat";
        /// <summary>
        /// 发生了重差超限！ Har：{0}″ Var：{1}″ SD：{2}mm
        /// </summary>
        public const string ReadingDiffFormat = "ReadingDiffFormat";
        /// <summary>
        /// The update texts cover current and latest version, each taking the version in {0}, plus
        /// fixed states for checking, available, none available, none published, failed and
        /// uncertain.
        /// </summary>
        public const string DoNotSetAutoUpLoad = "DoNotSetAutoUpLoad";
        public const string CurrentVersionFormat = "CurrentVersionFormat";
        public const string LatestVersionFormat = "LatestVersionFormat";
        public const string FoundLatestVersionFormat = "FoundLatestVersionFormat";
        public const string VersionUnknown = "VersionUnknown";
        public const string UpdateChecking = "UpdateChecking";
        public const string UpdateAvailable = "UpdateAvailable";
        public const string UpdateNotAvailable = "UpdateNotAvailable";
        public const string UpdateNoPublishedVersion = "UpdateNoPublishedVersion";
        public const string UpdateCheckFailed = "UpdateCheckFailed";
        public const string UpdateVersionUncertain = "UpdateVersionUncertain";
        public const string SpaceConvergence = "SpaceConvergence";
        public const string SpaceConvergenceII = "SpaceConvergenceII";
        public const string SetModulePowerOff = "SetModulePowerOff";
        public const string SetModulePowerOn = "SetModulePowerOn";
        public const string ModulePowerOn = "ModulePowerOn";
        /// <summary>
        /// Takes a delay in seconds in {0} and an action word in {1}, placed directly after 秒后. The
        /// registered texts of Outage and Shutdown are the words for power cut and shutdown. A
        /// delay of 10 with the Shutdown text gives 已发送关机指令，10秒后关机.
        /// </summary>
        public const string SendShutDownCommandFormat = "SendShutDownCommandFormat";
        public const string Outage = "Outage";
        public const string Shutdown = "Shutdown";
        /// <summary>
        /// Takes the attempt number in {0}. The text says the instrument timed out during power-on
        /// and power-on is tried again.
        /// </summary>
        public const string TsResponseTimeoutWhilePoonFormat = "TsResponseTimeoutWhilePoonFormat";

        /// <summary>
        /// CheckStartup, MeasureAngleForCheckingIsReallyPowerOn, TsIsconsideredPoweredOn and
        /// TSMayNotBeSetToAllowRemoteStartup are the texts of the power-on check. The last one says
        /// measurement is attempted as usual.
        /// </summary>
        public const string CheckStartup = "CheckStartup";
        public const string MeasureAngleForCheckingIsReallyPowerOn = "MeasureAngleForCheckingIsReallyPowerOn";
        public const string TsIsconsideredPoweredOn = "TsIsconsideredPoweredOn";
        public const string DoNotCheckStartup = "DoNotCheckStartup";
        public const string TSMayNotBeSetToAllowRemoteStartup = "TSMayNotBeSetToAllowRemoteStartup";

        public const string GetSdTimeOut = "GetSdTimeOut";

        /// <summary>
        /// 所有基准点，测量失败，这回没有基准，本回测量失败
        /// </summary>
        public const string CycMeasureFailBecasuseAllControlPointMeasureFail = "CycMeasureFailBecasuseAllControlPointMeasureFail";

        /// <summary>
        /// ServiceHaveStartedFormat takes one value. ServiceStartFailFormat and
        /// DisConnectMqttServerFormat each take two values separated by a single space.
        /// HaveConnectMqttServerFormat takes one value after a full-width colon.
        /// </summary>
        public const string ServiceHaveStartedFormat = "ServiceHaveStartedFormat";
        public const string ServiceStartFailFormat = "ServiceStartFailFormat";
        public const string ServiceHaveStop = "ServiceHaveStop";
        public const string AutoPauseWhileReflectlessOrTape = "AutoPauseWhileReflectlessOrTape";
        public const string PauseBySystemSuspend = "PauseBySystemSuspend";
        public const string HaveConnectMqttServerFormat = "HaveConnectMqttServerFormat";
        public const string DisConnectMqttServerFormat = "DisConnectMqttServerFormat";
        public const string TurnToStudyPoint = "TurnToStudyPoint";
        public const string TurnToControlPoint = "TurnToControlPoint";
        public const string MustSelectARow = "MustSelectARow";
        /// <summary>
        /// Its text suggests that if rotation always times out but angles can still be measured,
        /// the instrument's voltage may be the cause.
        /// </summary>
        public const string TurnFailResonMayBeCausedByVoltage = "TurnFailResonMayBeCausedByVoltage";
        public const string FinishGetInCline = "FinishGetInCline";
        public const string StartGetInCline = "StartGetInCline";
        /// <summary>
        /// TiltAngleTooLarge and the two GetInCline texts cover collecting instrument tilt data.
        /// None takes an argument.
        /// </summary>
        public const string TiltAngleTooLarge = "TiltAngleTooLarge";
        public const string InsertToDBTimeout = "InsertToDBTimeout";
        public const string HardWareNotIgnorableUnProcessableError = "HardWareNotIgnorableUnProcessableError";
        /// <summary>
        /// 单方向超限次数过多
        /// </summary>
        public const string OneDirMeasureErrorOverTime = "OneDirMeasureErrorOverTime";

        /// <summary>
        ///点{0}第{1}次半测回归零差超限，重新测量
        /// </summary>
        public const string MeasureAgainWhileHalfChRegZeroOverFlowFormat = "MeasureAgainWhileHalfChRegZeroOverFlowFormat";
        /// <summary>
        /// Registered with a text saying it is waiting for the data storage operation to finish.
        /// InsertToDBTimeout carries the matching timeout text.
        /// </summary>
        public const string WaittingForSaveData = "WaittingForSaveData";

        /// <summary>
        /// Takes three values: the point in {0}, the occurrence count in {1} and the error text in
        /// {2}. Arguments P2, 3 and timeout give 测量点P2时第3次发生异常：timeout.
        /// </summary>
        public const string ErrorHappenTimesFormat = "ErrorHappenTimesFormat";
        /// <summary>
        /// [----处理任务{0}第{1}周期/计算/发送/备份/报表 [{2}] ----]
        /// </summary>
        public const string ProcessTaskDataAfterOnePeriodFinishFormat = "ProcessTaskDataAfterOnePeriodFinishFormat";
        public const string InitialTsSuccess = "InitialTsSuccess";
        /// <summary>
        /// The two power module timeout texts take the attempt number in {0} and say whether
        /// power-off or power-on is retried. PowerModuleNoResponseAndSkip is the fixed text for
        /// giving up and skipping the step.
        /// </summary>
        public const string PowerModuleResponseTimeOutWhilePoffFormat = "PowerModuleResponseTimeOutWhilePoffFormat";
        public const string PowerModuleResponseTimeOutWhilePoonFormat = "PowerModuleResponseTimeOutWhilePoonFormat";
        public const string PowerModuleNoResponseAndSkip = "PowerModuleNoResponseAndSkip";
        public const string MeasureHalfRoundAgainFormat = "MeasureHalfRoundAgainFormat";
        /// <summary>
        /// The face-left and face-right texts take point, period and round, joined by hyphens.
        /// Arguments P1, 5 and 2 give P1点-5周期-2测回-盘左 正在测量... and the face-right text differs only
        /// in 盘右.
        /// </summary>
        public const string LMeasuringFormat = "LMeasuringFormat";
        public const string RMeasuringFormat = "RMeasuringFormat";
        public const string LoopStatisticsFailFormat = "LoopStatisticsFailFormat";
        public const string OutputExcelFailFormat = "OutputExcelFailFormat";
        public const string OutputExcelSuccessFormat = "OutputExcelSuccessFormat";
        /// <summary>
        /// Leave1, Leave2 and Leave3 are registered with the words for first, second and third
        /// level.
        /// </summary>
        public const string Leave1 = "Leave1";
        public const string Leave2 = "Leave2";
        public const string Leave3 = "Leave3";
        public const string OperationSuccess = "OperationSuccess";
        public const string ExecutingAlarm = "ExecutingAlarm";
        public const string OperationFailFormat = "OperationFailFormat";
        /// <summary>
        /// CannotUseTheNameFormat names the rejected name in {0}, while CannotUseTheName is the
        /// fixed text. NameAlreadyExistFormat puts {0} at the start of its text.
        /// </summary>
        public const string CannotUseTheNameFormat = "CannotUseTheNameFormat";
        public const string NameAlreadyExistFormat = "NameAlreadyExistFormat";
        public const string NameCannotBeEmpty = "NameCannotBeEmpty";
        public const string NeedSelectExistDataBase = "NeedSelectExistDataBase";
        /// <summary>
        /// Its name lacks the Format suffix, but its text takes the project in {0} and the reason
        /// in {1}. It also ends with a trailing space. A caller must supply both arguments for
        /// string.Format to succeed.
        /// </summary>
        public const string NeedReBootSolfWareAfterRepairProject = "NeedReBootSolfWareAfterRepairProject";
        public const string ProjectRepairFailFormat = "ProjectRepairFailFormat";
        public const string ProjectDbMustBeEmpty = "ProjectDbMustBeEmpty";
        public const string NeedSelectBlueToothDevice = "NeedSelectBlueToothDevice";
        /// <summary>
        /// The two connection-permission texts put the instrument inside 【】 brackets. The allowed
        /// text uses {0} as the instrument, while the refused text labels {0} as the instrument ID.
        /// </summary>
        public const string TheInstrumentAllowConnectFormat = "TheInstrumentAllowConnectFormat";
        public const string TheInstrumentNotAllowConnectFormat = "TheInstrumentNotAllowConnectFormat";
        /// <summary>
        /// Despite the Tips suffix, the three sensor reminder texts each take the instrument in
        /// {0}, after a [提醒] prefix.
        /// </summary>
        public const string TheInstrumentNotSetTempPressSensorTips = "TheInstrumentNotSetTempPressSensorTips";
        public const string TheInstrumentNotSetRainFallSensorTips = "TheInstrumentNotSetRainFallSensorTips";
        public const string TheInstrumentNotSetWindSpeedSensorTips = "TheInstrumentNotSetWindSpeedSensorTips";
        public const string NameNotExistFormat = "NameNotExistFormat";
        /// <summary>
        /// The four power command format texts are fixed. They separate power-on command, power-on
        /// reply, power-off command and power-off reply, so the log states which of the four
        /// strings failed validation.
        /// </summary>
        public const string PoonOnCommandNotNotMeetFormatRequirements = "PoonOnCommandNotNotMeetFormatRequirements";
        public const string PoonOnResponseNotNotMeetFormatRequirements = "PoonOnResponseNotNotMeetFormatRequirements";
        public const string PoonOffCommandNotNotMeetFormatRequirements = "PoonOffCommandNotNotMeetFormatRequirements";
        public const string PoonOffResponseNotNotMeetFormatRequirements = "PoonOffResponseNotNotMeetFormatRequirements";
        public const string UpdateSuccessAndNeetReconnectInstrument = "UpdateSuccessAndNeetReconnectInstrument";
        public const string NoTargetFound = "NoTargetFound";
        public const string TargetFound = "TargetFound";
        public const string GetAngleTimeOut = "GetAngleTimeOut";
        /// <summary>
        /// Takes temperature in {0} and pressure in {1}. The text appends °C and hpa itself. Values
        /// 20 and 1013 give 温度：20°C    气压：1013 hpa, with four spaces between the two parts.
        /// </summary>
        public const string CurrentTemperatureAndPressureFormat = "CurrentTemperatureAndPressureFormat";
        public const string GetTemperatureAndPressureTimeOut = "GetTemperatureAndPressureTimeOut";
        public const string GetTemperatureAndPressureAbormalFormat = "GetTemperatureAndPressureAbormalFormat";
        public const string SearchTargetTimeOut = "SearchTargetTimeOut";
        public const string CommunicationTimeout = "CommunicationTimeout";
        public const string ATRIsOpened = "ATRIsOpened";
        public const string MakePositionAbnormalFormat = "MakePositionAbnormalFormat";
        public const string MakePositionFinish = "MakePositionFinish";
        public const string AbormalHappendWhileMeasureFormat = "AbormalHappendWhileMeasureFormat";
        /// <summary>
        /// HarFormat, VarFormat and SdFormat each take a single ready-formatted value after a
        /// full-width colon, for horizontal angle, zenith angle and slope distance.
        /// InstrumentIDFormat uses the same layout.
        /// </summary>
        public const string HarFormat = "HarFormat";
        public const string VarFormat = "VarFormat";
        public const string SdFormat = "SdFormat";
        public const string InstrumentIDFormat = "InstrumentIDFormat";
        public const string SetSuccess = "SetSuccess";
        public const string SetReflectorAbormalFormat = "SetReflectorAbormalFormat";
        public const string TrackTargetAbormalFormat = "TrackTargetAbormalFormat";
        public const string StartTracking = "StartTracking";
        public const string NeedSelectOneFormat = "NeedSelectOneFormat";
        public const string NotSearchResultForCycFormat = "NotSearchResultForCycFormat";
        public const string NotNeedUserData = "NotNeedUserData";
        public const string ProjectAndTaskMustBeSelected = "ProjectAndTaskMustBeSelected";
        public const string ProjectMustBeSelected = "ProjectMustBeSelected";
        public const string TaskMustBeSelected = "TaskMustBeSelected";
        public const string FinishCulculate = "FinishCulculate";
        public const string MustSelectTheQueryContent = "MustSelectTheQueryContent";
        public const string PreviousQueryNotCompleted = "PreviousQueryNotCompleted";
        /// <summary>
        /// These texts cover query validation: at least one query content, a range greater than 1,
        /// minimum below maximum, and span limits. QueryingPeriodRangeMustBeBetweenFormat and
        /// QueryPeriodCountMustLessThanFormat share the same text.
        /// </summary>
        public const string TheQueryCycleMustBeGreaterThan1 = "TheQueryCycleMustBeGreaterThan1";
        public const string TheMinimumPeriodForQueryingMustBeLessThanTheMaximumPeriod = "TheMinimumPeriodForQueryingMustBeLessThanTheMaximumPeriod";
        public const string TheMaximumPeriodForQueryingMustBeLessThanTheMaximumPeriod = "TheMaximumPeriodForQueryingMustBeLessThanTheMaximumPeriod";
        public const string QueryingPeriodRangeMustBeBetweenFormat = "QueryingPeriodRangeMustBeBetweenFormat";
        public const string CurrentTargetSdFormat = "CurrentTargetSdFormat";
        public const string BackSightMaybeFormatFormat = "BackSightMaybeFormatFormat";
        public const string CannotFoundMatchAmongSp = "CannotFoundMatchAmongSp";
        public const string CurrentDirectionHarFormat = "CurrentDirectionHarFormat";
        public const string MakingPosition = "MakingPosition";
        public const string SearchingTarget = "SearchingTarget";
        public const string NotTargetFoundOnCurrentDirection = "NotTargetFoundOnCurrentDirection";
        public const string NextSearchDirectionFormat = "NextSearchDirectionFormat";
        public const string CheckBackSightTips = "CheckBackSightTips";
        /// <summary>
        /// Its text asks for angles written as degrees, then a point, then two digits of minutes
        /// and two of seconds. The example 359.5959 stands for 359 degrees 59 minutes 59 seconds.
        /// </summary>
        public const string AzimuthFormatTips = "AzimuthFormatTips";
        /// <summary>
        /// Its text gives two formulas for when the backsight is a study point. Station Z equals
        /// backsight Z plus target height minus VD minus instrument height, and instrument height
        /// is solved from the same terms. It also notes that the station backsight must be set
        /// first.
        /// </summary>
        public const string ReCalVerDirectionTips = "ReCalVerDirectionTips";
        public const string StationAsControlPointTips = "StationAsControlPointTips";
        public const string StationsInstrumentNoExistFormat = "StationsInstrumentNoExistFormat";
        public const string MustSelectOnTarget = "MustSelectOnTarget";
        public const string TargetAlreadyExist = "TargetAlreadyExist";
        public const string ReflectorNotExistFormat = "ReflectorNotExistFormat";
        public const string NeedInputStationName = "NeedInputStationName";
        public const string AboriginalStationHadUpdated = "AboriginalStationHadUpdated";
        public const string UpdateStationFail = "UpdateStationFail";
        public const string AddStationSuccess = "AddStationSuccess";
        public const string AddStationFail = "AddStationFail";
        public const string IsContinueQus = "IsContinueQus";
        public const string AbormalHappendWhileGetAngleFormat = "AbormalHappendWhileGetAngleFormat";
        public const string AngleFormatMustBeCorrect = "AngleFormatMustBeCorrect";
        public const string MaxGrossErrorOverFlowTimesTips = "MaxGrossErrorOverFlowTimesTips";
        public const string MustSelectSetting = "MustSelectSetting";
        public const string SetReflectorTimeOut = "SetReflectorTimeOut";
        /// <summary>
        /// The two study-point role tips state the complementary case for each role. As a
        /// horizontal-only control point, a point's height change can still be computed; as a
        /// vertical-only control point, its plane change can be computed.
        /// </summary>
        public const string SpAsHorControlPointTips = "SpAsHorControlPointTips";
        public const string SpAsVerControlPointTips = "SpAsVerControlPointTips";
        public const string MustSelectXAxisPropertyIfOutputChart = "MustSelectXAxisPropertyIfOutputChart";
        public const string SavingStudyPoints = "SavingStudyPoints";
        public const string UpdatingStudyPoints = "UpdatingStudyPoints";
        public const string PointMustBeSelected = "PointMustBeSelected";
        public const string PerformingDeleteOperation = "PerformingDeleteOperation";
        public const string PerformingUpdateOperation = "PerformingUpdateOperation";
        /// <summary>
        /// Takes three differences: horizontal and zenith in arc seconds, marked ″, and slope
        /// distance in millimetres. ReadingDiffFormat uses the same units and order, so one
        /// argument set fills either text.
        /// </summary>
        public const string ReadingDiffOverFlowFormat = "ReadingDiffOverFlowFormat";
        /// <summary>
        /// Takes the maximum 2C value in {0} and appends ″. An argument of 12 gives 提醒：最大2c达到12″.
        /// </summary>
        public const string Remain2COverFlowFormat = "Remain2COverFlowFormat";
        public const string TsIsBusyAndTryAgainLaterOrStop = "TsIsBusyAndTryAgainLaterOrStop";
        public const string SelectedStationNotExist = "SelectedStationNotExist";
        public const string OperateTooFrequently = "OperateTooFrequently";
        public const string NeedSelectPointTeam = "NeedSelectPointTeam";
        public const string NeedSetRoundOfTimePlanes = "NeedSetRoundOfTimePlanes";
        public const string ExecutingQuery = "ExecutingQuery";
        public const string TheCycHaveNoDataToUpLoad = "TheCycHaveNoDataToUpLoad";
        public const string TheCycHaveNoResultDataToUpLoad = "TheCycHaveNoResultDataToUpLoad";
        public const string PerformingUpload = "PerformingUpload";
        public const string Initializing = "Initializing";
        public const string ExecutingSetPeriodIndex = "ExecutingSetPeriodIndex";
        public const string ExecutingSetRoundIndex = "ExecutingSetRoundIndex";
        public const string MissingRoundData = "MissingRoundData";
        public const string MissingOriginalData = "MissingOriginalData";
        /// <summary>
        /// Warn and Error are registered with bracketed tags, [警告] and [错误], suited to prefixing
        /// another message.
        /// </summary>
        public const string Warn = "Warn";
        public const string Error = "Error";
        /// <summary>
        /// ExecutingCalculateFormat and CalculateFailFormat both take the period in {0}. The
        /// failure text adds the reason in {1}, so the failure message needs two arguments.
        /// </summary>
        public const string ExecutingCalculateFormat = "ExecutingCalculateFormat";
        public const string CalculateFailFormat = "CalculateFailFormat";
        public const string ThePeriodFormat = "ThePeriodFormat";
        public const string ThePeriodRangeFormat = "ThePeriodRangeFormat";
        public const string CalculationTimeout = "CalculationTimeout";
        public const string Adjustment = "Adjustment";
        /// <summary>
        /// Takes five values: period, station, direction, a threshold in millimetres and a
        /// percentage. The text appends mm and % itself, so arguments 8, A, N, 5 and 20 give
        /// 8周期，测站A，N方向本次变化量超限大于5mm数量达20%.
        /// </summary>
        public const string OverFlowPrecentageWhileReCalFormat = "OverFlowPrecentageWhileReCalFormat";
        public const string ExecutingUpdate = "ExecutingUpdate";
        public const string SettingPointMustBeChecked = "SettingPointMustBeChecked";
        public const string ExecutingSetting = "ExecutingSetting";
        /// <summary>
        /// QueryDataCountMustLessThanFormat limits rows and QueryPeriodCountMustLessThanFormat
        /// limits periods. Each takes the limit in {0} and adds its own unit word.
        /// </summary>
        public const string QueryDataCountMustLessThanFormat = "QueryDataCountMustLessThanFormat";
        public const string QueryPeriodCountMustLessThanFormat = "QueryPeriodCountMustLessThanFormat";
        public const string CannotFindReportFormat = "CannotFindReportFormat";
        public const string ExpirationTimeFormat = "ExpirationTimeFormat";
        /// <summary>
        /// ExpirationTimeFormat and ReadAuthorityErrorFormat each take one value.
        /// NoEncryptionDeviceFound and UseDefaultPermissions are fixed texts for running without
        /// the device.
        /// </summary>
        public const string ReadAuthorityErrorFormat = "ReadAuthorityErrorFormat";
        public const string NoEncryptionDeviceFound = "NoEncryptionDeviceFound";
        public const string UseDefaultPermissions = "UseDefaultPermissions";
        /// <summary>
        /// Takes a file in {0}. The text says an unhandled program error occurred and the program
        /// keeps running, and asks that this file be sent to service staff.
        /// </summary>
        public const string ProgramErrorHappendFormat = "ProgramErrorHappendFormat";
        public const string Tips = "Tips";
        public const string DetermineWhetherToExit = "DetermineWhetherToExit";
        /// <summary>
        /// SpareControlPointTips and InitialPointTip each embed \r\n, which the C# literal turns
        /// into a carriage return and line feed. Their second line, starting with an asterisk,
        /// shows on its own line.
        /// </summary>
        public const string SpareControlPointTips = "SpareControlPointTips";
        public const string InitialPointTip = "InitialPointTip";
        public const string StartRightNow = "StartRightNow";
        /// <summary>
        /// The Notify texts open with project, task and period in {0}, {1} and {2}, then add their
        /// own fields. NotifyCheckAndExcludeCpFormat takes five values, a control point in {3} and
        /// a trailing detail in {4}.
        /// </summary>
        public const string NotifyCheckAndExcludeCpFormat = "NotifyCheckAndExcludeCpFormat";
        public const string NotifyCheckAndExcludeCpTips = "NotifyCheckAndExcludeCpTips";
        public const string NotifyNewestCycSendFailFormat = "NotifyNewestCycSendFailFormat";
        public const string NotifyCycCulFailFormat = "NotifyCycCulFailFormat";
        public const string NotifyImportanceMsgFormat = "NotifyImportanceMsgFormat";
        /// <summary>
        /// The detail text takes eight values over three lines: two values and their difference for
        /// 2C, two values and their difference for index error, then two values for the face-left
        /// and face-right horizontal distance difference. The first two lines append ″ and the
        /// third appends mm.
        /// </summary>
        public const string NotifyOneStOneChQualityOverFlowFormat = "NotifyOneStOneChQualityOverFlowFormat";
        public const string NotifyOneStOneChQualityOverFlowDetailFormat = "NotifyOneStOneChQualityOverFlowDetailFormat";
        public const string NotifyPointReadingDiffOverFlowFormat = "NotifyPointReadingDiffOverFlowFormat";
        public const string NotifyPointReadingDiffOverFlowDetailFormat = "NotifyPointReadingDiffOverFlowDetailFormat";
        /// <summary>
        /// Choose, UnChoose and All are selection labels. Period and Date, on the next lines, label
        /// the two axis choices by period or by calendar date.
        /// </summary>
        public const string Choose = "Choose";
        public const string UnChoose = "UnChoose";
        public const string All = "All";
        public const string Period = "Period";
        public const string Date = "Date";
        /// <summary>
        /// The DN, DE and DZ keys label per-axis changes. ToLastPeriod keys map to texts for the
        /// change since the previous period, ToFirstPeriod keys to the accumulated change. The
        /// AndSd variants add slope distance to the same label.
        /// </summary>
        public const string DNToLastPeriod = "DNToLastPeriod";
        public const string DEToLastPeriod = "DEToLastPeriod";
        public const string DZToLastPeriod = "DZToLastPeriod";
        public const string DNToFirstPeriod = "DNToFirstPeriod";
        public const string DEToFirstPeriod = "DEToFirstPeriod";
        public const string DZToFirstPeriod = "DZToFirstPeriod";
        public const string DNAndSdToLastPeriod = "DNAndSdToLastPeriod";
        public const string DEAndSdToLastPeriod = "DEAndSdToLastPeriod";
        public const string DZAndSdToLastPeriod = "DZAndSdToLastPeriod";
        public const string DNAndSdToFirstPeriod = "DNAndSdToFirstPeriod";
        public const string DEAndSdToFirstPeriod = "DEAndSdToFirstPeriod";
        public const string DZAndSdToFirstPeriod = "DZAndSdToFirstPeriod";
        public const string SlopeDistance = "SlopeDistance";
        public const string MultiPointMultiPeriodDisplace = "MultiPointMultiPeriodDisplace";
        public const string HarToLastPeriod = "HarToLastPeriod";
        public const string HarToFirstPeriod = "HarToFirstPeriod";
        public const string VarToLastPeriod = "VarToLastPeriod";
        public const string VarToFirstPeriod = "VarToFirstPeriod";
        public const string SdToLastPeriod = "SdToLastPeriod";
        public const string SdToFirstPeriod = "SdToFirstPeriod";
        public const string Average = "Average";
        public const string MultiPointMultiPeriodReadingDiff = "MultiPointMultiPeriodReadingDiff";
        public const string MulPointMulCycUnionSdChart = "MulPointMulCycUnionSdChart";
        public const string MulPointSingleCycChart = "MulPointSingleCycChart";
        public const string SinglePointMulCycChart = "SinglePointMulCycChart";
        public const string Name = "Name";
        public const string PointName = "PointName";
        public const string HorizontalMovementChart = "HorizontalMovementChart";
        public const string VerticalMovementChart = "VerticalMovementChart";
        public const string WeightedMeanChart = "WeightedMeanChart";
        public const string ICPCnvtRadiusChart = "ICPCnvtRadiusChart";
        public const string TimesOfMeanErrorFormat = "TimesOfMeanErrorFormat";
        public const string DdZChartAreaName = "DdZChartAreaName";
        public const string DHdChartAreaName = "DHdChartAreaName";
        public const string DdZOverFlowPrecentAreaName = "DdZOverFlowPrecentAreaName";
        public const string DHdOverFlowPrecentAreaName = "DHdOverFlowPrecentAreaName";
        public const string Precentage = "Precentage";
        /// <summary>
        /// PointThisVarFormat and PointAcVarFormat put a point name in {0} before the change words.
        /// The two Period variants wrap {0} in 第…周期, so an argument of 4 gives 第4周期本次变化量.
        /// </summary>
        public const string PointThisVarFormat = "PointThisVarFormat";
        public const string PointAcVarFormat = "PointAcVarFormat";
        public const string PeriodThisVarFormat = "PeriodThisVarFormat";
        public const string PeriodAcVarFormat = "PeriodAcVarFormat";
        public const string ZeroAngleDiff = "ZeroAngleDiff";
        public const string DVdChartAreaName = "DVdChartAreaName";
        public const string ServiceHaveStarted = "ServiceHaveStarted";
        public const string NotHandled = "NotHandled";
        public const string MeasureNextPeriod = "MeasureNextPeriod";
        public const string EndDateMustAfterStartDate = "EndDateMustAfterStartDate";
        /// <summary>
        /// The three confirmations take the item's name in {0}. Only the task text adds a warning
        /// that the task's data will be deleted.
        /// </summary>
        public const string ConfirmDeleteProjectFormat = "ConfirmDeleteProjectFormat";
        public const string ConfirmDeleteTaskFormat = "ConfirmDeleteTaskFormat";
        public const string ConfirmDeleteStationFormat = "ConfirmDeleteStationFormat";
        /// <summary>
        /// Takes three values, each formatted as {n:F1}, for dN, dE and dZ in millimetres. One
        /// decimal is always printed, so 2, -0.35 and 1.25 give 2.0, -0.3 or -0.4 depending on
        /// binary rounding, and 1.2 or 1.3 likewise.
        /// </summary>
        public const string SetAzimuthSuccessTips = "SetAzimuthSuccessTips";
        public const string AsStudyPoint = "AsStudyPoint";
        public const string AsControlPoint = "AsControlPoint";
        public const string ConfigFileFormat = "ConfigFileFormat";
        public const string PointNotMeasureYet = "PointNotMeasureYet";
        public const string TargetHeightNotUpdateYet = "TargetHeightNotUpdateYet";
        /// <summary>
        /// Takes a point in {0} and a height in {1}, and appends m. Arguments P5 and 1.5 give
        /// P5目标高为1.5m，是否更新？
        /// </summary>
        public const string UpdateTargetHeightTipsFormat = "UpdateTargetHeightTipsFormat";
        /// <summary>
        /// 正在启动，请稍后...
        /// </summary>
        public const string TaskIsStarting = "TaskIsStarting";
        /// <summary>
        /// 正在上传...
        /// </summary>
        public const string UpLoading = "UpLoading";
        public const string UpLoadSuccess = "UpLoadSuccess";
        public const string ChoosePointName = "ChoosePointName";
        public const string UpLoad = "UpLoad";
        /// <summary>
        /// LocalRainFallController, TaskControllerIsClosed and the two NotSet keys are fixed texts.
        /// RainFallControllerNotSet and RainFallSensorNotSet share the same text.
        /// </summary>
        public const string LocalRainFallController = "LocalRainFallController";
        public const string TaskControllerIsClosed = "TaskControllerIsClosed";
        public const string RainFallControllerNotSet = "RainFallControllerNotSet";
        public const string RainFallSensorNotSet = "RainFallSensorNotSet";
        public const string RainFallControllerUseTips = "RainFallControllerUseTips";
        /// <summary>
        /// The first two rain texts format {0} with F2 and print {1} as given. A reading of 1.5 and
        /// a threshold of 1 give 雨量达1.50 mm，大于阈值1mm. DisplayRainFallFormat3 shows only the reading,
        /// also with two decimals.
        /// </summary>
        public const string DisplayRainFallFormat = "DisplayRainFallFormat";
        public const string DisplayRainFallFormat2 = "DisplayRainFallFormat2";
        public const string DisplayRainFallFormat3 = "DisplayRainFallFormat3";
        /// <summary>
        /// Formats the accumulated rain in {0} with F1, so 0.5 prints as 0.5 and 2 prints as 2.0,
        /// followed by mm.
        /// </summary>
        public const string RainFallDataNotEnoughtOneMinFormat = "RainFallDataNotEnoughtOneMinFormat";
        /// <summary>
        /// 记录15min内平均雨量读数
        /// </summary>
        public const string LogRainFallFormat = "LogRainFallFormat";
        /// <summary>
        /// 仅仅支持任务开启时读取
        /// </summary>
        public const string RainFallControllerUnableTips = "RainFallControllerUnableTips";
        /// <summary>
        /// 选择开始整理周期
        /// </summary>
        public const string SelectOrganizePeriods = "SelectOrganizePeriods";
        /// <summary>
        /// 删除后数据不可恢复，是否继续？
        /// </summary>
        public const string DeletePeriodTips = "DeletePeriodTips";
        /// <summary>
        /// 正在检查{0}周期数据...
        /// </summary>
        public const string ExecutingCheckPeriodDatasFormat = "ExecutingCheckPeriodDatasFormat";
        /// <summary>
        /// 正在删除{0}周期数据...
        /// </summary>
        public const string ExecutingDeletePeriodDatasFormat = "ExecutingDeletePeriodDatasFormat";
        /// <summary>
        /// NoDatasChoosed and the mark and delete progress texts are fixed.
        /// DeleteRoundDataTipsFormat, right after them, reports the marked row count in {0}.
        /// </summary>
        public const string NoDatasChoosed = "NoDatasChoosed";
        public const string ExecutingMarkRoundData = "ExecutingMarkRoundData";
        public const string MarkRoundDataTips = "MarkRoundDataTips";
        public const string ExecutingDeleteRoundData = "ExecutingDeleteRoundData";
        /// <summary>
        /// 共将{0}条数据标记为无效数据，需要进行周期重算
        /// </summary>
        public const string DeleteRoundDataTipsFormat = "DeleteRoundDataTipsFormat";
        public const string PeriodMustBeSelected = "PeriodMustBeSelected";
        public const string ExecutingCulRoundData = "ExecutingCulRoundData";

        public const string RawDataNotExist = "RawDataNotExist";

        /// <summary>
        /// Registered with a progress text for searching periods that have no round statistics yet.
        /// SearchingNotCalPeroids is the matching text for periods without period statistics.
        /// </summary>
        public const string ExecutingSearchNotCulRoundDataPeriods = "ExecutingSearchNotCulRoundDataPeriods";
        /// <summary>
        /// 盘左盘右斜距差
        /// </summary>
        public const string TwoFaceSdDiff = "TwoFaceSdDiff";
        /// <summary>
        /// 参考周期
        /// </summary>
        public const string ReferencePeroid = "ReferencePeroid";
        /// <summary>
        /// 当前周期
        /// </summary>
        public const string CurrentPeroid = "CurrentPeroid";
        /// <summary>
        /// 第{0}—{1}周期VD差值（dVD）对比
        /// </summary>
        public const string VdDiffBetweenPeriodsFormat = "VdDiffBetweenPeriodsFormat";
        /// <summary>
        /// 指标差
        /// </summary>
        public const string IndexError = "IndexError";
        /// <summary>
        /// 第{0}—{1}周期空间距离对比
        /// </summary>
        public const string SdDiffBetweenPeroidsFormat = "SdDiffBetweenPeroidsFormat";
        /// <summary>
        /// 第{0}-{1}水平位移
        /// </summary>
        public const string HorMovementBetweenPeroidsFormat = "HorMovementBetweenPeroidsFormat";
        /// <summary>
        /// 第{0}-{1}垂直位移
        /// </summary>
        public const string VerMovementBetweenPeroidsFormat = "VerMovementBetweenPeroidsFormat";
        /// <summary>
        /// {0}-{1}分段段归零角差值
        /// </summary>
        public const string ToZeroAngleDiffBetweenSdSegmentationFormat = "ToZeroAngleDiffBetweenSdSegmentationFormat";
        /// <summary>
        /// VDDiffChart and UnCal are fixed labels, a chart title and the word for not calculating.
        /// The comparison chart titles above each take a period range in {0} and {1}.
        /// </summary>
        public const string VDDiffChart = "VDDiffChart";
        public const string UnCal = "UnCal";
        /// <summary>
        /// 必须先设置限差，筛选出超限点才可以检验
        /// </summary>
        public const string BtnStudentTTips = "BtnStudentTTips";
        /// <summary>
        /// 注意：此计算方法重算后，之后的周期均要重算！
        /// </summary>
        public const string BtnCalPeroidsTips = "BtnCalPeroidsTips";
        /// <summary>
        /// The first text takes a period count in {0} and appends {1} after a line break and the
        /// bracketed count. ReCalPeroidsTipsFormat2 takes project, task and a period range in four
        /// values and fits that {1} slot, for example 计算项目A-任务B第3-7周期.
        /// </summary>
        public const string ReCalPeroidsTipsFormat = "ReCalPeroidsTipsFormat";
        public const string ReCalPeroidsTipsFormat2 = "ReCalPeroidsTipsFormat2";

        /// <summary>
        /// Both texts take a point list in {0} and report it as updated to control points or to
        /// study points.
        /// </summary>
        public const string UpdatePointsAsControlPointFormat = "UpdatePointsAsControlPointFormat";
        public const string UpdatePointsAsStudyPointFormat = "UpdatePointsAsStudyPointFormat";
        public const string OutputCalLogRestrictionFormat = "OutputCalLogRestrictionFormat";
        public const string MustWaitForTheCalculationToComplete = "MustWaitForTheCalculationToComplete";
        public const string ExecutingOutputExcel = "ExecutingOutputExcel";
        public const string SearchingNotCalPeroids = "SearchingNotCalPeroids";
        public const string TheAlgorithmNotSupportToCalVerDirectly = "TheAlgorithmNotSupportToCalVerDirectly";

        /// <summary>
        /// Takes the period in {0}. TheAlgorithmNotSupportToCalVerDirectly is the fixed text for
        /// when the chosen method cannot produce changes this way.
        /// </summary>
        public const string ExecutingCalPeroidsVerFormat = "ExecutingCalPeroidsVerFormat";

        public const string UpdateStudyPointWarning = "UpdateStudyPointWarning";
        public const string UpdateControlPointWarningFormat = "UpdateControlPointWarningFormat";
        public const string UpdateFinish = "UpdateFinish";

        /// <summary>
        /// Takes a period range in {0} and {1}, joined by an em dash, and a count of valid rows in
        /// {2}. The text then asks whether to import and overwrite.
        /// </summary>
        public const string ImportPeriodsDataTipsFormat = "ImportPeriodsDataTipsFormat";
        /// <summary>
        /// StudyPointNotFoundFormat puts one point before the not-found words.
        /// StudyPointNotFoundFormat2 takes an example point in {0} and a total in {1}, padded with
        /// spaces around {0} inside parentheses.
        /// </summary>
        public const string StudyPointNotFoundFormat = "StudyPointNotFoundFormat";
        public const string StudyPointNotFoundFormat2 = "StudyPointNotFoundFormat2";
        public const string ImportSuccess = "ImportSuccess";
        public const string ImportFail = "ImportFail";
        public const string OutputSuccess = "OutputSuccess";
        public const string ExecutingFilt = "ExecutingFilt";

        /// <summary>
        /// 必须选择两个以上的点，作为控制点
        /// </summary>
        public const string MustSelectMoreThanTwoPointAsControlPoint = "MustSelectMoreThanTwoPointAsControlPoint";

        /// <summary>
        /// 必须选择一个以上的待求点
        /// </summary>
        public const string MustSelectAtLeaseOnePointToCal = "MustSelectAtLeaseOnePointToCal";

        /// <summary>
        /// 必须先进行测回统计
        /// </summary>
        public const string RoundDataMustBeCalFirst = "RoundDataMustBeCalFirst";

        /// <summary>
        /// PeroidDataMustBeCalFirst is one of the prerequisite texts, together with
        /// RoundDataMustBeCalFirst and SectionMustBeSetFirst. Each names the step that has to run
        /// before the requested one.
        /// </summary>
        public const string PeroidDataMustBeCalFirst = "PeroidDataMustBeCalFirst";
        /// <summary>
        /// 必须先进行断面设置
        /// </summary>
        public const string SectionMustBeSetFirst = "SectionMustBeSetFirst";

        public const string CheckControlPointOfTheStationFormat = "CheckControlPointOfTheStationFormat";

        /// <summary>
        /// 执行完成
        /// </summary>
        public const string ExecuteFinish = "ExecuteFinish";
        /// <summary>
        /// Takes a point in {0}. CompleteDataFailTipsFormat, which follows, takes a point and a
        /// period range in {1} and {2}.
        /// </summary>
        public const string ExecutingSearchPointDataFormat = "ExecutingSearchPointDataFormat";
        /// <summary>
        /// {0}在{1}-{2}周期没有数据，补全失败
        /// </summary>
        public const string CompleteDataFailTipsFormat = "CompleteDataFailTipsFormat";
        /// <summary>
        /// 点击鼠标左键以选取第一个点
        /// </summary>
        public const string PickFirstPointByMouseTips = "PickFirstPointByMouseTips";
        /// <summary>
        /// 点击鼠标左键以选取第二个点
        /// </summary>
        public const string PickSecondPointByMouseTips = "PickSecondPointByMouseTips";
        /// <summary>
        /// 实际上是通过子样，检验母体方差是否和某个假定值相符。如果假定值是仪器标称精度(认为是绝对正确的)，那么造成不相符，就是因为子样数据有误。
        /// </summary>
        public const string ChiSquareTips = "ChiSquareTips";
        /// <summary>
        /// 母体中误差
        /// </summary>
        public const string KnowMeanError = "KnowMeanError";
        /// <summary>
        /// 子样中误差
        /// </summary>
        public const string SubsampleMeanError = "SubsampleMeanError";
        /// <summary>
        /// 仪器测角精度(″)
        /// </summary>
        public const string InstrumentGetAnglePrec = "InstrumentGetAnglePrec";
        /// <summary>
        /// 平差后测角中误差(″)
        /// </summary>
        public const string PosteriorAnglePrec = "PosteriorAnglePrec";
        /// <summary>
        /// Registered with a progress text for adjustment. The two precision labels around it
        /// append ″ in parentheses as their unit.
        /// </summary>
        public const string ExecutingAdjustment = "ExecutingAdjustment";
        /// <summary>
        /// 母体方差≠子样方差，可能存在粗差
        /// </summary>
        public const string ChiSquareResultTips1 = "ChiSquareResultTips1";
        /// <summary>
        /// 子样方差和母体方差无显著差别，有{0}%的置信水平
        /// </summary>
        public const string ChiSquareResultTips2Format = "ChiSquareResultTips2Format";
        /// <summary>
        /// 母体1
        /// </summary>
        public const string Matrix1 = "Matrix1";
        /// <summary>
        /// Matrix1 and Matrix2 are registered as labels numbered 1 and 2. FisherCalResult1Format
        /// compares the variances of {0} and {1}. FisherCalResult2Format adds a confidence
        /// percentage in {2}, already followed by %.
        /// </summary>
        public const string Matrix2 = "Matrix2";
        public const string FisherCalResult1Format = "FisherCalResult1Format";
        public const string FisherCalResult2Format = "FisherCalResult2Format";
        /// <summary>
        /// 通过子样数据检验母体均值。
        /// 如果子样均值与母体均值差异大，
        /// 且中误差很小，很有可能母体均值失真，
        /// 尤其是子样自由度高时
        /// </summary>
        public const string StudentTTips = "StudentTTips";
        /// <summary>
        /// These labels name the inputs and outputs of the mean test: significance level, sample
        /// mean, assumed mean and the sample mean square error.
        /// </summary>
        public const string SignificanceLevelOfMaternalMeanDistortion = "SignificanceLevelOfMaternalMeanDistortion";
        public const string SampleMean = "SampleMean";
        public const string AssumptionValueOfMaternalMean = "AssumptionValueOfMaternalMean";
        public const string MeanSquareErrorOfSubSamples = "MeanSquareErrorOfSubSamples";
        public const string ExecutingStatistics = "ExecutingStatistics";
        /// <summary>
        ///{0}周期{1}点斜距变化显著水平a(%)
        /// </summary>
        public const string SignificantLevelOfPeriodOfPointSDFormat = "SignificantLevelOfPeriodOfPointSDFormat";
        /// <summary>
        /// 第{0}-{1}周期{2}点斜距均值
        /// </summary>
        public const string SdMeanOfPeriodOfPointFormat = "SdMeanOfPeriodOfPointFormat";
        /// <summary>
        /// 第{0}周期{1}点斜距测量值
        /// </summary>
        public const string SdMeasurementOfPeriodOfPointFormat = "SdMeasurementOfPeriodOfPointFormat";
        /// <summary>
        /// 第{0}-{1}周期{2}点斜距中误差
        /// </summary>
        public const string SdMeanErrorOfPeriodOfPointFormat = "SdMeanErrorOfPeriodOfPointFormat";
        /// <summary>
        /// 母体均值假设值，不能通过子样数据得到验证
        /// </summary>
        public const string StudentTTestResultTips1 = "StudentTTestResultTips1";
        /// <summary>
        /// Takes the period in {0} and the point in {1}. Its text states that slope distance
        /// changed, possibly because the station moved or the point deformed.
        /// </summary>
        public const string StudentTTestResultFormat1 = "StudentTTestResultFormat1";
        /// <summary>
        /// 接受母体均值为{0:F4}，有{1}%的置信水平
        /// </summary>
        public const string StudentTTestResultFormat2 = "StudentTTestResultFormat2";
        /// <summary>
        /// 第{0}周期{1}点斜距无变化，有{2}%的置信水平
        /// </summary>
        public const string StudentTTestResultFormat3 = "StudentTTestResultFormat3";
        /// <summary>
        /// 已知母体中误差，由子样判断母体均值假设值是否在显著水平内合理
        /// </summary>
        public const string StudentUTips = "StudentUTips";
        public const string FinishOutput = "FinishOutput";
        public const string Remark = "Remark";
        public const string AddChartPropertyWarn = "AddChartPropertyWarn";
        /// <summary>
        /// 没有查找到数据
        /// </summary>
        public const string NoDataFound = "NoDataFound";
        public const string PlaneAnalysisChTips = "PlaneAnalysisChTips";
        public const string PlaneAnalysisCycTips = "PlaneAnalysisCycTips";
        public const string PlaneAnalysisSpTips = "PlaneAnalysisSpTips";
        /// <summary>
        /// PointMeasureCoordFormat takes a point name and three measured coordinates, and
        /// NaturalizedCoordFormat takes three normalized ones. Each coordinate uses F4 and ends
        /// with \r\n, so the output has one value per line, with 0.25 printing as 0.2500.
        /// </summary>
        public const string PointMeasureCoordFormat = "PointMeasureCoordFormat";
        public const string NaturalizedCoordFormat = "NaturalizedCoordFormat";
        public const string ProjectionResidualFormat = "ProjectionResidualFormat";
        public const string GroundCrossingLine = "GroundCrossingLine";
        public const string MustSelectOneColor = "MustSelectOneColor";
        public const string TheStationHaveNoBackSightControlPointTips = "TheStationHaveNoBackSightControlPointTips";
        /// <summary>
        /// Takes a degree in {0} and a curve label in {1}. An argument of 2 reads as a second-power
        /// regression curve.
        /// </summary>
        public const string RegressionCurveFormat = "RegressionCurveFormat";

        /// <summary>
        /// 是否在以往加常数基础上累加 ?
        /// </summary>
        public const string Is_it_accumulated_on_the_basis_of_adding_constants_in_the_past = "Is_it_accumulated_on_the_basis_of_adding_constants_in_the_past";
        /// <summary>
        /// Yes, No and None are registered with the single-character words for yes, no and none.
        /// </summary>
        public const string Yes = "Yes";
        public const string No = "No";
        public const string None = "None";
        public const string MustSelectOneBase = "MustSelectOneBase";
        public const string MustSelectOneInheritPeriod = "MustSelectOneInheritPeriod";
        public const string TheNewestPeroidMustAfterInheritPeriod = "TheNewestPeroidMustAfterInheritPeriod";
        /// <summary>
        /// Takes the first and last period of a base range, joined by an em dash.
        /// ConfirmSelectPeriodOfPointAsBasePeroid is the fixed prompt for using each point's first
        /// measured period as its base instead.
        /// </summary>
        public const string ConfirmBasePeroidRangeFormat = "ConfirmBasePeroidRangeFormat";
        public const string ConfirmSelectPeriodOfPointAsBasePeroid = "ConfirmSelectPeriodOfPointAsBasePeroid";

        public const string MinSearchPeriod = "MinSearchPeriod";
        public const string MaxSearchPeriod = "MaxSearchPeriod";
        public const string ChooseTask = "ChooseTask";
        public const string ChooseReferCoordinateFromTaskFormat = "ChooseReferCoordinateFromTaskFormat";
        public const string MustSelectOneProject = "MustSelectOneProject";
        public const string MustSelectOneAlgorithm = "MustSelectOneAlgorithm";
        public const string TheStartingPeriodCannotBeGreaterThanTheEndinPeriod = "TheStartingPeriodCannotBeGreaterThanTheEndinPeriod";
        public const string ConfirmDeleteReferenceFormat = "ConfirmDeleteReferenceFormat";
        public const string MustSelectOneReference = "MustSelectOneReference";
        public const string MustSelectOneSection = "MustSelectOneSection";
        public const string SectionDiameter = "SectionDiameter";
        public const string Pick = "Pick";
        public const string RepeatedAdditionSection = "RepeatedAdditionSection";
        public const string ExecutingSave = "ExecutingSave";
        /// <summary>
        /// 查询周期跨度不能大于{0}
        /// </summary>
        public const string MaxQueryPeriodsFormat = "MaxQueryPeriodsFormat";
        /// <summary>
        /// Takes a count in {0}. The text wraps it as 共更新{0}个点, so 12 gives 共更新12个点.
        /// </summary>
        public const string UpdatePointCountFormat = "UpdatePointCountFormat";
        /// <summary>
        /// ：从第{1}周期开始使用
        /// </summary>
        public const string PeriodBaseStartUseFormat = "PeriodBaseStartUseFormat";
        /// <summary>
        /// 测站{0}从第{1}周期开始使用的数据已经被设置过
        /// </summary>
        public const string TheStationDataHaveSetSincePeriodFormat = "TheStationDataHaveSetSincePeriodFormat";
        public const string DoubleClickInTheBlanSpaceToComplete = "DoubleClickInTheBlanSpaceToComplete";

        public const string ClickMapToPickPoint = "ClickMapToPickPoint";
        public const string DoubleClickToExist = "DoubleClickToExist";
        public const string FinishOperation = "FinishOperation";
        public const string RepeatedAddition = "RepeatedAddition";
        public const string PointConvergenceFormat = "PointConvergenceFormat";

        /// <summary>
        /// 变化量
        /// </summary>
        public const string Variation = "Variation";
        /// <summary>
        /// 投影分量
        /// </summary>
        public const string ProjectionComponent = "ProjectionComponent";
        /// <summary>
        /// 收敛
        /// </summary>
        public const string Convergence = "Convergence";
        /// <summary>
        /// 圆
        /// </summary>
        public const string Circle = "Circle";
        /// <summary>
        /// 椭圆
        /// </summary>
        public const string Ellipse = "Ellipse";
        /// <summary>
        /// 平面
        /// </summary>
        public const string Plane = "Plane";
        /// <summary>
        /// 隧道
        /// </summary>
        public const string Tunnel = "Tunnel";
        /// <summary>
        /// 直线
        /// </summary>
        public const string Line = "Line";
        /// <summary>
        /// 长轴
        /// </summary>
        public const string LongAxis = "LongAxis";
        /// <summary>
        /// 短轴
        /// </summary>
        public const string ShortAxis = "ShortAxis";
        /// <summary>
        /// 运行时长
        /// </summary>
        public const string RuntimeDuration = "RuntimeDuration";
        /// <summary>
        /// 没有任务再运行
        /// </summary>
        public const string NoTasksRunning = "NoTasksRunning";
        /// <summary>
        /// Registered with a prompt asking whether to overwrite a file of the same name.
        /// </summary>
        public const string ConfirmRecoverExistFile = "ConfirmRecoverExistFile";

        public const string ExecutingLogin = "ExecutingLogin";
        public const string LoginFail = "LoginFail";
        public const string ReadAuthorityUserDataFail = "ReadAuthorityUserDataFail";
        public const string AddStudyPointToProjectTips = "AddStudyPointToProjectTips";
        public const string ExecutingImportStudyPoints = "ExecutingImportStudyPoints";
        public const string ExecutingAddPointTeam = "ExecutingAddPointTeam";
        public const string ExecutingAddReflectors = "ExecutingAddReflectors";
        public const string ExecutingAddTask = "ExecutingAddTask";

        public const string ConfirmExistTraverseInfer = "ConfirmExistTraverseInfer";
        public const string Exit = "Exit";
        public const string CancelOperaByUser = "CancelOperaByUser";
        public const string NeedToSupplementWordTranslations = "NeedToSupplementWordTranslations";
        public const string ConfirmExitWhileExistNotTransWords = "ConfirmExitWhileExistNotTransWords";
        public const string NotSaveLanguagePackage = "NotSaveLanguagePackage";
        /// <summary>
        /// 已有一个{0}程序在后台运行
        /// </summary>
        public const string AppIsRunningAtBackgroundFormat = "AppIsRunningAtBackgroundFormat";
        public const string ExecutingTest = "ExecutingTest";
        public const string Test = "Test";
        public const string SaveSuccess = "SaveSuccess";
        public const string MustSelectTaskRunObserver = "MustSelectTaskRunObserver";
        public const string MustSelectAtts = "MustSelectAtts";
        /// <summary>
        /// 没找到名字为{0}的任务监测器，请删除此参数
        /// </summary>
        public const string NotFoundTaskControllerFormat = "NotFoundTaskControllerFormat";
        public const string TaskEmailObserver = "TaskEmailObserver";
        public const string ConfirmReplacePicture = "ConfirmReplacePicture";
        public const string MouseClickToPickPointOnPicture = "MouseClickToPickPointOnPicture";
        public const string FirstPointMustOnPicture = "FirstPointMustOnPicture";
        public const string MouseClickToSelectStudyPoint = "MouseClickToSelectStudyPoint";
        public const string TheSecondMustBeStudyPoint = "TheSecondMustBeStudyPoint";
        public const string DeleteStudyPointTipsFormat = "DeleteStudyPointTipsFormat";
        /// <summary>
        /// 没有选择测站，或测站对应仪器没有连接
        /// </summary>
        public const string NoStationSelectedOrTSNotConnect = "NoStationSelectedOrTSNotConnect";
        public const string ScanningInterval = "ScanningInterval";
        public const string ChoosedPointCount = "ChoosedPointCount";
        public const string MustConsumeTwoOrMorePoints = "MustConsumeTwoOrMorePoints";
        /// <summary>
        /// 是否要退出?
        /// </summary>
        public const string ConfirmExit = "ConfirmExit";
        public const string ConfirmExitAll = "ConfirmExitAll";
        /// <summary>
        /// Takes a count in {0} inside parentheses. An argument of 3 gives 异常(3条).
        /// </summary>
        public const string ErrorCountFormat = "ErrorCountFormat";
        public const string RoundCount = "RoundCount";
        public const string CompareToStudyPoint = "CompareToStudyPoint";
        /// <summary>
        /// 继续上一周期({0}周期)
        /// </summary>
        public const string ContinueMeasureLastPeriodFormat = "ContinueMeasureLastPeriodFormat";
        /// <summary>
        /// AddNewPeriodFormat and ContinueMeasureLastPeriodFormat both put the period number inside
        /// full-width parentheses. The caller passes the new period for one and the previous period
        /// for the other.
        /// </summary>
        public const string AddNewPeriodFormat = "AddNewPeriodFormat";
        public const string ConfirmDelete = "ConfirmDelete";
        public const string AverageTimeConsumptionOfMeasuringPoints = "AverageTimeConsumptionOfMeasuringPoints";
        public const string TimeConsumption = "TimeConsumption";
        public const string RainFall = "RainFall";
        public const string Time = "Time";
        public const string DataFormat = "DataFormat";
        public const string ImportOrglDFinishAndNeedSetReflector = "ImportOrglDFinishAndNeedSetReflector";
        /// <summary>
        /// Takes a row count in {0}. The text says that many rows appear tampered with and were not
        /// entered.
        /// </summary>
        public const string RefuseImportDataFormat = "RefuseImportDataFormat";
        public const string OutputExcel = "OutputExcel";
        public const string SelectStartPeriod = "SelectStartPeriod";
        public const string ConfirmDeleteStatioDataOfThePeriod = "ConfirmDeleteStatioDataOfThePeriod";
        public const string NoOutputFormatSelected = "NoOutputFormatSelected";
        public const string ReadTempAndPressureSuccessWithOutSetToTs = "ReadTempAndPressureSuccessWithOutSetToTs";
        public const string NoPeriodData = "NoPeriodData";
        public const string NoRoundData = "NoRoundData";
        public const string NoStationRecord = "NoStationRecord";
        /// <summary>
        /// 第{0}组
        /// </summary>
        public const string TheGroupFormat = "TheGroupFormat";
        /// <summary>
        /// Calculate_the_change_amount_for_this_instance and
        /// Total_calculated_time_consumption_format keep their underscores. The second takes
        /// elapsed time in {0}, labelled as milliseconds.
        /// </summary>
        public const string Calculate_the_change_amount_for_this_instance = "Calculate_the_change_amount_for_this_instance";
        public const string Total_calculated_time_consumption_format = "Total_calculated_time_consumption_format";
        /// <summary>
        /// Takes the failure reason in {0} after a full-width colon.
        /// </summary>
        public const string QueryMaxPeriodErrorFormat = "QueryMaxPeriodErrorFormat";

        /// <summary>
        /// Static constructor: the runtime runs it once, after the static field initializers, when
        /// the type is first initialized. Other threads touching the type meanwhile wait for it to
        /// finish. If an AddFormat call throws, the failure surfaces as
        /// TypeInitializationException, and later uses of the type's static fields in the process
        /// throw again. The calls are not in declaration order, so a key's text is found by
        /// searching for its identifier.
        /// </summary>
        static TMOSBLLCONSTR()
        {
            // Each text is an interpolated string with no holes, so the $ prefix only changes
            // brace handling. Doubled braces become single literal braces: $"第{{0}}组" yields
            // 第{0}组. A single brace pair would instead interpolate the number itself, so $"第{0}组"
            // would yield 第0组 with no placeholder.
            FormatHelper.AddFormat(MustSelectOneDateTask, $"必须选择一个时间配置.");
            FormatHelper.AddFormat(LoopTimeTaskMustOnlySetOne, "循环任务的节点只能有一个");
            FormatHelper.AddFormat(ExecuteTaskAlarm, $"执行任务预警...");
            // The resulting text is 查找最大周期数据失败，原因：{0}. Dropping the $ while keeping doubled braces
            // would leave {{0}} in a plain literal. string.Format reads that as an escaped brace
            // pair and prints {0} literally instead of the reason.
            FormatHelper.AddFormat(QueryMaxPeriodErrorFormat, $"查找最大周期数据失败，原因：{{0}}");
            FormatHelper.AddFormat(ControlPointCountNoEnought, $"控制点数量不足");
            FormatHelper.AddFormat(ExecutingAlarm, $"正在执行预警...");
            FormatHelper.AddFormat(MustSelectXAxisPropertyIfOutputChart, $"选择输出报表，必须选择X轴属性");
            FormatHelper.AddFormat(Total_calculated_time_consumption_format, $"总计算耗时(ms)：{{0}}");
            // The specifier survives the brace escaping as {0:F1}. Under string.Format, 0.5
            // renders 0.5 and 3 renders 3.0. The decimal separator follows the current culture
            // unless a format provider is passed.
            FormatHelper.AddFormat(RainFallDataNotEnoughtOneMinFormat, $"雨量采集时长不足1min，当前累计雨量{{0:F1}}mm");
            FormatHelper.AddFormat(Calculate_the_change_amount_for_this_instance, $"计算本次变化量");
            FormatHelper.AddFormat(NoPeriodData, $"没有周期数据");
            FormatHelper.AddFormat(NoRoundData, $"没有测回数据");
            FormatHelper.AddFormat(NoStationRecord, $"没有测站记录");
            // The text becomes 第{0}组, so a group index of 2 renders 第2组.
            FormatHelper.AddFormat(TheGroupFormat, $"第{{0}}组");

            FormatHelper.AddFormat(ReadTempAndPressureSuccessWithOutSetToTs, $"读取温度气压完成(未设置到仪器中)");
            FormatHelper.AddFormat(NoOutputFormatSelected, $"没有选择输出格式");
            FormatHelper.AddFormat(AverageTimeConsumptionOfMeasuringPoints, $"测点平均耗时");
            FormatHelper.AddFormat(OutputExcel, $"导出Excel");
            FormatHelper.AddFormat(ImportOrglDFinishAndNeedSetReflector, $"导入完成，测站坐标和反射器需要自行恢复");
            FormatHelper.AddFormat(SelectStartPeriod, $"选择起始周期");
            // Although its key has no Format suffix, this text takes the period in {0} and the
            // station in {1}. Arguments 6 and A give 是否删除第6周期，测站A的数据?
            FormatHelper.AddFormat(ConfirmDeleteStatioDataOfThePeriod, $"是否删除第{{0}}周期，测站{{1}}的数据?");
            FormatHelper.AddFormat(TimeConsumption, $"耗时");
            FormatHelper.AddFormat(RainFall, $"雨量");
            FormatHelper.AddFormat(Time, $"时间");
            FormatHelper.AddFormat(DataFormat, $"数据格式");
            FormatHelper.AddFormat(RefuseImportDataFormat, $"{{0}}条数据疑似被篡改，录入失败");
            FormatHelper.AddFormat(ConfirmDelete, $"是否删除？");
            FormatHelper.AddFormat(ContinueMeasureLastPeriodFormat, $"继续上一周期（{{0}}周期）");
            FormatHelper.AddFormat(AddNewPeriodFormat, $"添加新周期（{{0}}周期）");
            FormatHelper.AddFormat(CompareToStudyPoint, $"对比学习值");

            FormatHelper.AddFormat(MustConsumeTwoOrMorePoints, $"必须摄取2个以上的点");
            FormatHelper.AddFormat(ErrorCountFormat, $"异常({{0}}条)");
            FormatHelper.AddFormat(RoundCount, $"测回数");
            FormatHelper.AddFormat(ScanningInterval, $"扫描间隔");
            FormatHelper.AddFormat(ChoosedPointCount, $"已选点数");
            FormatHelper.AddFormat(ConfirmExit, $"是否要退出?");
            FormatHelper.AddFormat(ConfirmExitAll, $"是否全部结束？");

            FormatHelper.AddFormat(NoStationSelectedOrTSNotConnect, $"没有选择测站，或测站对应仪器没有连接");
            FormatHelper.AddFormat(TheSecondMustBeStudyPoint, $"第二个点必须是学习点");
            FormatHelper.AddFormat(DeleteStudyPointTipsFormat, $"以下点已存在测量数据，谨慎删除：{{0}}");
            FormatHelper.AddFormat(MouseClickToSelectStudyPoint, $"点击鼠标左键以选取对应学习点?");
            FormatHelper.AddFormat(ConfirmReplacePicture, $"是否要替换图片?");
            FormatHelper.AddFormat(FirstPointMustOnPicture, $"第一个点必须是图片上的点?");
            FormatHelper.AddFormat(MouseClickToPickPointOnPicture, $"点击鼠标左键以选取图像点");

            FormatHelper.AddFormat(TaskEmailObserver, $"邮件通知器");
            // Takes a controller name in {0}. The text says no task monitor with that name was
            // found and asks that the parameter be deleted.
            FormatHelper.AddFormat(NotFoundTaskControllerFormat, $"没找到名字为{{0}}的任务监测器，请删除此参数");
            FormatHelper.AddFormat(MustSelectTaskRunObserver, $"必须选择一个监控器");
            FormatHelper.AddFormat(MustSelectAtts, $"必须选择一个参数");
            FormatHelper.AddFormat(SaveSuccess, $"保存成功");
            FormatHelper.AddFormat(AddInstrumentTips, $"是否添加默认的测站/点组/任务？");

            FormatHelper.AddFormat(Test, $"测试");
            FormatHelper.AddFormat(ExecutingTest, $"正在测试");
            // Takes a program name in {0}. The text reports that one instance is already running
            // in the background.
            FormatHelper.AddFormat(AppIsRunningAtBackgroundFormat, $"已有一个{{0}}程序在后台运行");
            FormatHelper.AddFormat(Exit, $"退出");
            FormatHelper.AddFormat(NeedToSupplementWordTranslations, $"需补充词语翻译");
            FormatHelper.AddFormat(CancelOperaByUser, $"用户取消操作");
            FormatHelper.AddFormat(ConfirmExitWhileExistNotTransWords, $"存在未翻译词语，是否继续？");
            FormatHelper.AddFormat(ConfirmExistTraverseInfer, $"是否退出导线推算？");
            FormatHelper.AddFormat(NotSaveLanguagePackage, $"未保存语言包");

            FormatHelper.AddFormat(AddStudyPointToProjectTips, $"添加完成，请重新定向，并修改部分特殊点的反射器");
            FormatHelper.AddFormat(ReadAuthorityUserDataFail, $"读取用户数据失败");

            FormatHelper.AddFormat(ExecutingImportStudyPoints, $"正在添加学习点");
            FormatHelper.AddFormat(ExecutingAddPointTeam, $"正在添加点组");
            FormatHelper.AddFormat(ExecutingAddReflectors, $"正在添加反射器");
            FormatHelper.AddFormat(ExecutingAddTask, $"正在添加任务");
            FormatHelper.AddFormat(ExecutingLogin, $"正在登录");
            FormatHelper.AddFormat(LoginFail, $"登录失败");
            FormatHelper.AddFormat(ConfirmRecoverExistFile, $"已存在同名文件，是否覆盖？");
            FormatHelper.AddFormat(NoTasksRunning, $"没有任务在运行");
            FormatHelper.AddFormat(RuntimeDuration, $"运行时长");
            FormatHelper.AddFormat(Convergence, $"收敛");
            FormatHelper.AddFormat(LongAxis, $"长轴");
            FormatHelper.AddFormat(ShortAxis, $"短轴");
            FormatHelper.AddFormat(Circle, $"圆");
            FormatHelper.AddFormat(Ellipse, $"椭圆");
            FormatHelper.AddFormat(Plane, $"平面");
            FormatHelper.AddFormat(Tunnel, $"管道");
            FormatHelper.AddFormat(Line, $"直线");
            FormatHelper.AddFormat(ProjectionComponent, $"投影分量");
            FormatHelper.AddFormat(Variation, $"变化量");
            FormatHelper.AddFormat(RepeatedAddition, $"重复添加");
            FormatHelper.AddFormat(FinishOperation, $"操作完成");
            FormatHelper.AddFormat(DoubleClickToExist, $"双击退出");
            FormatHelper.AddFormat(ClickMapToPickPoint, $"点击地图拾取点");
            FormatHelper.AddFormat(DoubleClickInTheBlanSpaceToComplete, $"在空白的地方双击完成");
            FormatHelper.AddFormat(TheStationDataHaveSetSincePeriodFormat, $"测站{{0}}从第{{1}}周期开始使用的数据已经被设置过");
            // The text begins with {0}, then an ASCII colon, then the period in {1}. Arguments A
            // and 5 give A:从第5周期开始使用.
            FormatHelper.AddFormat(PeriodBaseStartUseFormat, $"{{0}}:从第{{1}}周期开始使用");
            FormatHelper.AddFormat(UpdatePointCountFormat, $"共更新{{0}}个点");
            FormatHelper.AddFormat(MaxQueryPeriodsFormat, $"查询周期跨度不能大于{{0}}");

            FormatHelper.AddFormat(ExecutingSave, $"正在保存");
            FormatHelper.AddFormat(RepeatedAdditionSection, $"重复添加");
            FormatHelper.AddFormat(Pick, $"拾取");
            FormatHelper.AddFormat(SectionDiameter, $"输入断面直径(m)");
            FormatHelper.AddFormat(MustSelectOneSection, $"必须选择一个断面绑定");

            FormatHelper.AddFormat(MustSelectOneReference, $"必须选择参考坐标");
            FormatHelper.AddFormat(ConfirmDeleteReferenceFormat, $"是否删除参考系{{0}}?");
            FormatHelper.AddFormat(TheStartingPeriodCannotBeGreaterThanTheEndinPeriod, $"起始周期不能大于结束周期");
            FormatHelper.AddFormat(MustSelectOneAlgorithm, $"必须选择一种计算方式");
            FormatHelper.AddFormat(ChooseReferCoordinateFromTaskFormat, $"从任务{{0}}获取参考坐标");
            FormatHelper.AddFormat(ChooseTask, $"选择任务");

            FormatHelper.AddFormat(MinSearchPeriod, $"最小查找周期");
            FormatHelper.AddFormat(MaxSearchPeriod, $"最大查找周期");

            FormatHelper.AddFormat(ConfirmSelectPeriodOfPointAsBasePeroid, $"是否自动设置所选点的基准周期，为首次测到的周期？");
            FormatHelper.AddFormat(ConfirmBasePeroidRangeFormat, $"是否设置第{{0}}—{{1}}周期基准周期？");
            FormatHelper.AddFormat(TheNewestPeroidMustAfterInheritPeriod, $"新的基准周期，不能小于继承周期");
            FormatHelper.AddFormat(MustSelectOneInheritPeriod, $"必须选择一个继承周期");
            FormatHelper.AddFormat(MustSelectOneBase, $"必须选择一个基准");
            FormatHelper.AddFormat(Yes, $"是");
            FormatHelper.AddFormat(No, $"否");
            FormatHelper.AddFormat(None, $"无");
            FormatHelper.AddFormat(Is_it_accumulated_on_the_basis_of_adding_constants_in_the_past, $"是否在以往加常数基础上累加 ?");
            // Arguments 2 and the word for line would read 2次方 followed by that word and 回归曲线. The
            // caller supplies both parts.
            FormatHelper.AddFormat(RegressionCurveFormat, $"{{0}}次方{{1}}回归曲线");
            FormatHelper.AddFormat(TheStationHaveNoBackSightControlPointTips, $"测站没有后视控制点，不使用归零数据处理角度，仅使用盘左盘右均值");
            FormatHelper.AddFormat(SectionMustBeSetFirst, $"必须先进行断面设置");
            FormatHelper.AddFormat(PeroidDataMustBeCalFirst, $"必须先进行周期统计");
            FormatHelper.AddFormat(MustSelectOneColor, $"必须选择一种颜色");
            FormatHelper.AddFormat(GroundCrossingLine, $"地面交线");

            // Formats the residual with F1 and appends mm, so 1.25 prints as 1.2 or 1.3 depending
            // on binary rounding, and 4 prints as 4.0.
            FormatHelper.AddFormat(ProjectionResidualFormat, $"投影残差：{{0:F1}}mm");
            // The \r\n escapes are in an ordinary interpolated literal, so they become real line
            // breaks. Each of the three lines ends with one, including the last, so appending more
            // text starts on a fresh line.
            FormatHelper.AddFormat(NaturalizedCoordFormat, $"规化X(E)：{{0:F4}}\r\n规化Y(N)：{{1:F4}}\r\n规化Z：{{2:F4}}\r\n");
            FormatHelper.AddFormat(PointMeasureCoordFormat, $"点名：{{0}}\r\n实测X(E)：{{1:F4}}\r\n实测Y(N)：{{2:F4}}\r\n实测Z：{{3:F4}}\r\n");
            FormatHelper.AddFormat(PlaneAnalysisChTips, $"使用测回数据，使用归零角度调整水平角，需要进行测回统计，需要设置断面");
            FormatHelper.AddFormat(PlaneAnalysisCycTips, $"使用周期数据，使用平差坐标，适用于多站才能测量完多个面的情况，需要进行周期平差，需要设置断面");
            FormatHelper.AddFormat(PlaneAnalysisSpTips, $"使用学习数据，使用学习点坐标，适用于没有周期数据，多平面的情况下需要设置里程。");
            FormatHelper.AddFormat(NoDataFound, $"没有查找到数据");
            FormatHelper.AddFormat(AddChartPropertyWarn, $"单位不统一，不能添加");
            FormatHelper.AddFormat(Remark, $"备注");
            FormatHelper.AddFormat(FinishOutput, $"导出完成");
            FormatHelper.AddFormat(StudentUTips, $"已知母体中误差，由子样判断母体均值假设值是否在显著水平内合理");

            FormatHelper.AddFormat(StudentTTestResultFormat3, $"第{{0}}周期{{1}}点斜距无变化，有{{2}}%的置信水平");
            // Formats the accepted mean in {0} with F4 and prints the confidence in {1} before a %
            // sign. Arguments 0.25 and 95 give 接受母体均值为0.2500，有95%的置信水平.
            FormatHelper.AddFormat(StudentTTestResultFormat2, $"接受母体均值为{{0:F4}}，有{{1}}%的置信水平");
            FormatHelper.AddFormat(StudentTTestResultFormat1, $"第{{0}}周期{{1}}点斜距有变化，可能是测站移动，或者点位变形");
            FormatHelper.AddFormat(StudentTTestResultTips1, $"母体均值假设值，不能通过子样数据得到验证");
            FormatHelper.AddFormat(SdMeanErrorOfPeriodOfPointFormat, $"{{0}}周期-{{1}}周期{{2}}点斜距中误差");
            FormatHelper.AddFormat(SdMeasurementOfPeriodOfPointFormat, $"{{0}}周期{{1}}点斜距测量值");
            FormatHelper.AddFormat(SdMeanOfPeriodOfPointFormat, $"{{0}}周期-{{1}}周期{{2}}点斜距均值");
            FormatHelper.AddFormat(SignificantLevelOfPeriodOfPointSDFormat, $"{{0}}周期{{1}}点斜距变化显著水平a(%)");
            FormatHelper.AddFormat(ExecutingStatistics, $"正在统计");
            FormatHelper.AddFormat(MeanSquareErrorOfSubSamples, $"子样中误差");
            FormatHelper.AddFormat(AssumptionValueOfMaternalMean, $"母体均值假设值");
            FormatHelper.AddFormat(SignificanceLevelOfMaternalMeanDistortion, $"母体均值失真显著水平a(%)");
            FormatHelper.AddFormat(SampleMean, $"子样均值");
            FormatHelper.AddFormat(StudentTTips, $"通过子样数据检验母体均值。如果子样均值与母体均值差异大，且中误差很小，很有可能母体均值失真，尤其是子样自由度高时");
            FormatHelper.AddFormat(FisherCalResult1Format, $"{{0}}方差≠{{1}}方差 ，两期测量精度有差异");
            FormatHelper.AddFormat(FisherCalResult2Format, $"{{0}}方差和{{1}}方差无显著差别，有{{2}}%的置信水平。");
            FormatHelper.AddFormat(Matrix1, $"母体1");
            FormatHelper.AddFormat(Matrix2, $"母体2");
            FormatHelper.AddFormat(ChiSquareResultTips2Format, $"子样方差和母体方差无显著差别，有{{0}}%的置信水平");
            FormatHelper.AddFormat(ChiSquareResultTips1, $"母体方差≠子样方差，可能存在粗差");
            FormatHelper.AddFormat(ExecutingAdjustment, $"正在平差");
            FormatHelper.AddFormat(PosteriorAnglePrec, $"平差后测角中误差(″)");
            FormatHelper.AddFormat(InstrumentGetAnglePrec, $"仪器测角精度(″)");
            FormatHelper.AddFormat(SubsampleMeanError, $"子样中误差");
            FormatHelper.AddFormat(KnowMeanError, $"母体中误差");
            FormatHelper.AddFormat(ChiSquareTips, $"实际上是通过子样，检验母体方差是否和某个假定值相符。如果假定值是仪器标称精度(认为是绝对正确的)，那么造成不相符，就是因为子样数据有误。");
            FormatHelper.AddFormat(PickFirstPointByMouseTips, $"点击鼠标左键以选取第一个点");
            FormatHelper.AddFormat(PickSecondPointByMouseTips, $"点击鼠标左键以选取第二个点");
            FormatHelper.AddFormat(CompleteDataFailTipsFormat, $"{{0}}在{{1}}-{{2}}周期没有数据，补全失败");
            FormatHelper.AddFormat(ExecutingSearchPointDataFormat, $"正在查找{{0}}点的数据...");
            FormatHelper.AddFormat(ExecuteFinish, $"执行完成");
            FormatHelper.AddFormat(CheckControlPointOfTheStationFormat, $"检查测站{{0}}所测控制点变化");
            FormatHelper.AddFormat(ExecutingFilt, $"正在筛选...");
            FormatHelper.AddFormat(RoundDataMustBeCalFirst, $"必须先进行测回统计");
            FormatHelper.AddFormat(MustSelectMoreThanTwoPointAsControlPoint, $"必须选择两个以上的点，作为控制点");
            FormatHelper.AddFormat(MustSelectAtLeaseOnePointToCal, $"必须选择一个以上的待求点");
            FormatHelper.AddFormat(ImportSuccess, $"导入成功");
            FormatHelper.AddFormat(ImportFail, $"导入失败");
            FormatHelper.AddFormat(OutputSuccess, $"导出完成");
            FormatHelper.AddFormat(StudyPointNotFoundFormat2, $"(共有 {{0}} 等{{1}}个点没有找到学习点)");
            FormatHelper.AddFormat(StudyPointNotFoundFormat, $"{{0}}没有找到学习点");
            // Uses an em dash between the two periods. Arguments 3, 8 and 120 give
            // 导入3—8周期共120条有效数据，是否导入并覆盖？
            FormatHelper.AddFormat(ImportPeriodsDataTipsFormat, $"导入{{0}}—{{1}}周期共{{2}}条有效数据，是否导入并覆盖？");

            FormatHelper.AddFormat(UpdateFinish, $"更新完成");
            FormatHelper.AddFormat(UpdateControlPointWarningFormat, $"此更新会导致{{0}}周期之后的控制点更新失效，是否继续？");
            FormatHelper.AddFormat(UpdateStudyPointWarning, $"阻止操作：由于在‘计算设置’中设置了‘断面参与坐标计算’，更新学习点会导致坐标系错误。");
            FormatHelper.AddFormat(ExecutingCalPeroidsVerFormat, $"正在计算第{{0}}周期变化量...");
            FormatHelper.AddFormat(TheAlgorithmNotSupportToCalVerDirectly, $"此计算方法不支持快速计算变化量");
            FormatHelper.AddFormat(SearchingNotCalPeroids, $"正在查找没有进行周期统计的周期...");
            FormatHelper.AddFormat(ExecutingOutputExcel, $"正在输出Excel");
            FormatHelper.AddFormat(MustWaitForTheCalculationToComplete, $"必须等待计算完成");
            FormatHelper.AddFormat(OutputCalLogRestrictionFormat, $"不能输出大于{{0}}周期的日志");
            FormatHelper.AddFormat(UpdatePointsAsControlPointFormat, $"已成功更新{{0}}为控制点");
            FormatHelper.AddFormat(UpdatePointsAsStudyPointFormat, $"已成功更新{{0}}为学习点");

            // The \r\n places the bracketed count on a second line, and {1} follows directly after
            // the closing parenthesis on that same line.
            FormatHelper.AddFormat(ReCalPeroidsTipsFormat, $"是否重算？\r\n(共{{0}}个周期){{1}}");
            FormatHelper.AddFormat(ReCalPeroidsTipsFormat2, $"计算项目{{0}}-任务{{1}}第{{2}}-{{3}}周期");
            FormatHelper.AddFormat(UnCal, $"不计算");
            FormatHelper.AddFormat(BtnCalPeroidsTips, $"注意：此计算方法重算后，之后的周期均要重算！");
            FormatHelper.AddFormat(BtnStudentTTips, $"必须先设置限差，筛选出超限点才可以检验");
            FormatHelper.AddFormat(VDDiffChart, $"高差差统计表");
            FormatHelper.AddFormat(ToZeroAngleDiffBetweenSdSegmentationFormat, $"{{0}}-{{1}}分段段归零角差值");
            FormatHelper.AddFormat(BaseDirection, $"基准方向");
            FormatHelper.AddFormat(SdDiffBetweenPeroidsFormat, $"{{0}}-{{1}}周期空间距离对比");
            FormatHelper.AddFormat(HorMovementBetweenPeroidsFormat, $"{{0}}-{{1}}水平位移");
            FormatHelper.AddFormat(VerMovementBetweenPeroidsFormat, $"{{0}}-{{1}}垂直位移");
            FormatHelper.AddFormat(VdDiffBetweenPeriodsFormat, $"{{0}}-{{1}}周期VD差值（dVD）对比");
            FormatHelper.AddFormat(ReferencePeroid, $"参考周期");
            FormatHelper.AddFormat(CurrentPeroid, $"当前周期");
            FormatHelper.AddFormat(TwoFaceSdDiff, $"盘左盘右斜距差");
            FormatHelper.AddFormat(IndexError, $"指标差");
            FormatHelper.AddFormat(RawDataNotExist, $"没有原始数据");
            FormatHelper.AddFormat(ExecutingSearchNotCulRoundDataPeriods, $"正在查找没有进行测回统计的周期...");
            FormatHelper.AddFormat(TaskMustBeSelected, $"必须选择任务");
            FormatHelper.AddFormat(PeriodMustBeSelected, $"必须选择周期");
            FormatHelper.AddFormat(ExecutingCulRoundData, $"正在统计测回数据...");

            FormatHelper.AddFormat(DeleteRoundDataTipsFormat, $"共将{{0}}条数据标记为无效数据，需要进行周期重算");
            FormatHelper.AddFormat(MarkRoundDataTips, $"标记完成，需要重算测回统计");

            FormatHelper.AddFormat(ExecutingDeleteRoundData, $"正在删除测回统计数据...");
            FormatHelper.AddFormat(NoDatasChoosed, $"没有选择数据");
            FormatHelper.AddFormat(ExecutingMarkRoundData, $"正在标记测回统计数据...");

            FormatHelper.AddFormat(ExecutingCheckPeriodDatasFormat, $"正在检查{{0}}周期数据...");
            FormatHelper.AddFormat(ExecutingDeletePeriodDatasFormat, $"正在删除{{0}}周期数据...");
            FormatHelper.AddFormat(SelectOrganizePeriods, $"选择开始整理周期");
            FormatHelper.AddFormat(DeletePeriodTips, $"删除后数据不可恢复，是否继续？");
            FormatHelper.AddFormat(RainFallControllerUnableTips, $"仅仅支持任务开启时读取");
            FormatHelper.AddFormat(RainFallSensorNotSet, $"未配置雨量传感器");
            // Formats the 15-minute average with F2 and appends mm, so 0.5 renders 0.50mm.
            FormatHelper.AddFormat(LogRainFallFormat, $"记录15min内平均雨量读数：{{0:F2}}mm");

            // Only {0} carries F2. The threshold in {1} prints with its default formatting, so a
            // double threshold of 1.5 prints as 1.5, not 1.50.
            FormatHelper.AddFormat(DisplayRainFallFormat, $"雨量达{{0:F2}} mm，大于阈值{{1}}mm");
            FormatHelper.AddFormat(DisplayRainFallFormat2, $"雨量达{{0:F2}} mm/min（阈值{{1}}mm）");
            FormatHelper.AddFormat(DisplayRainFallFormat3, $"读取雨量：{{0:F2}}mm");
            FormatHelper.AddFormat(RainFallControllerNotSet, $"未配置雨量传感器");
            FormatHelper.AddFormat(RainFallControllerUseTips, $"全站仪与雨量计使用同一通讯通道时，全站仪工作期间不能读取雨量");

            FormatHelper.AddFormat(LocalRainFallController, $"本地雨量计控制");

            FormatHelper.AddFormat(ChoosePointName, $"选择点名");
            FormatHelper.AddFormat(UpLoad, $"上传");
            FormatHelper.AddFormat(TaskIsStarting, $"正在启动，请稍后...");
            FormatHelper.AddFormat(UpLoading, $"正在上传...");
            FormatHelper.AddFormat(UpLoadSuccess, $"上传成功");
            FormatHelper.AddFormat(UpdateTargetHeightTipsFormat, $"{{0}}目标高为{{1}}m，是否更新？");
            FormatHelper.AddFormat(WatchDogStarted, $"看门狗已启动");
            FormatHelper.AddFormat(TargetHeightNotUpdateYet, $"目标高未更新");
            FormatHelper.AddFormat(ConfigFileFormat, $"配置文件");
            FormatHelper.AddFormat(PointNotMeasureYet, $"点位未测量");

            FormatHelper.AddFormat(UnAbleGetBubleFormat, $"{{0}}正在执行测量任务，无法获取气泡");
            FormatHelper.AddFormat(ProtectCoverCloseCommandMustBeSet, $"必须设置保护罩关闭指令");
            FormatHelper.AddFormat(ProtectCoverOpenCommandMustBeSet, $"必须设置保护罩开启指令");
            FormatHelper.AddFormat(CommonRainFallSensor, $"通用雨量传感器");
            FormatHelper.AddFormat(CommonTempPressSensor, $"通用温度气压传感器");
            FormatHelper.AddFormat(SetTempPressSensorFailFormat, $"配置温度气压传感器失败: {{0}}");
            FormatHelper.AddFormat(SetRainFallSensorFailFormat, $"配置雨量传感器失败: {{0}}");
            FormatHelper.AddFormat(SetAngle, $"设置角度");
            FormatHelper.AddFormat(HorAngleRange, $"水平角范围");
            FormatHelper.AddFormat(VerAngleRange, $"天顶角范围");
            FormatHelper.AddFormat(Input, $"输入");

            FormatHelper.AddFormat(InputHorAngle, $"输入水平角");
            FormatHelper.AddFormat(InputVerAngle, $"输入天顶角");
            FormatHelper.AddFormat(TsExecutingOtherOperationFormat, $"{{0}}正在执行其他操作，必须先终止才能执行其他手动操作");
            FormatHelper.AddFormat(TsExecutingTaskFormat, $"{{0}}正在执行任务，不能进行其他手动操作");

            FormatHelper.AddFormat(InstrumentNotExistFormat, $"仪器{{0}}不存在");
            FormatHelper.AddFormat(InstrumentNotConnected, $"仪器未连接");
            FormatHelper.AddFormat(WindSpeedSensorConnectionFailedFormat, $"{{0}}风速感器连接失败:{{1}}");
            FormatHelper.AddFormat(TemperatureAndPressureSensorConnectionFailedFormat, $"{{0}}温度气压传感器连接失败:{{1}}");
            FormatHelper.AddFormat(ProtectCoverProtocolAttsInvalidFormat, $"保护罩通讯协议参数无效: {{0}}");
            FormatHelper.AddFormat(NotFoundProtectCoverProtocolFormat, $"未找到保护罩通讯协议{{0}}");
            // This is the three-argument text for the instrument connection conflict, using
            // full-width commas between its clauses.
            FormatHelper.AddFormat(InstrumentConnectAttrsConflictFormat, $"已启用的仪器{{0}}的通讯参数和{{1}}相同，必须断开{{2}}才能继续连接");

            FormatHelper.AddFormat(InstrumentName, $"仪器名");
            FormatHelper.AddFormat(DeleteInstrumentTips, $"是否删除仪器？");
            FormatHelper.AddFormat(UpdateFail, $"更新失败");
            FormatHelper.AddFormat(AProtocolMustBeSelected, $"必须选择一种协议");
            FormatHelper.AddFormat(Restoring, $"正在还原");
            FormatHelper.AddFormat(NotAvailable, $"不可用");
            FormatHelper.AddFormat(DeleteProjectTips, $"是否删除所选项目？");
            FormatHelper.AddFormat(DownLoadCode, $"下载码");
            // Appends a space and m/s after {0}. A speed of 3.5 gives 当前风速：3.5 m/s.
            // CurrentTemperatureFormat and CurrentPressureFormat add no unit, so their callers
            // include it.
            FormatHelper.AddFormat(CurrentWindSpeedFormat, $"当前风速：{{0}} m/s");
            // The three weather labels carry their units in parentheses, °C, hPa and %, so axis or
            // column titles built from them need no separate unit text.
            FormatHelper.AddFormat(Temperature, $"温度(°C)");
            FormatHelper.AddFormat(Pressure, $"气压(hPa)");
            FormatHelper.AddFormat(Humidity, $"湿度(%)");
            FormatHelper.AddFormat(GetWindSpeedSuccess, $"获取风速成功");
            FormatHelper.AddFormat(SetCrrentTargetToTailOfMeasureList, $"设置当前目标到观测队列末尾");
            FormatHelper.AddFormat(AsStudyPoint, $"作为学习点");
            FormatHelper.AddFormat(WaittingForSaveData, $"等待数据存储操作...");
            FormatHelper.AddFormat(Date, $"日期");
            FormatHelper.AddFormat(AsControlPoint, $"作为控制点");
            FormatHelper.AddFormat(btn_Cancel, $"取消");
            FormatHelper.AddFormat(EndDateMustAfterStartDate, $"结束日期必须大于起始日期");
            FormatHelper.AddFormat(ConfirmDeleteProjectFormat, $"是否删除项目{{0}}?");
            FormatHelper.AddFormat(ConfirmDeleteStationFormat, $"是否删除测站{{0}}?");
            // The three F1 values are separated by three spaces, and dZ is followed by two spaces
            // before the equals sign. Arguments 2, 0.5 and 3 give dN = 2.0mm, dE = 0.5mm and dZ  =
            // 3.0mm.
            FormatHelper.AddFormat(SetAzimuthSuccessTips, $"设置成功! 测量后视：dN = {{0:F1}}mm   dE = {{1:F1}}mm   dZ  = {{2:F1}}mm");
            FormatHelper.AddFormat(ConfirmDeleteTaskFormat, $"是否删除任务{{0}}？(警告：将删除此任务数据，请注意备份！)");
            FormatHelper.AddFormat(IntialTs, $"初始化仪器");
            FormatHelper.AddFormat(InitialTsSuccess, $"初始化完成");
            // The repair text takes the project in {0} and the percentage in {1}, separated by an
            // ASCII comma and a space.
            FormatHelper.AddFormat(RepairingProjectFormat, $"正在修复项目{{0}}, 总体：{{1}}%");
            FormatHelper.AddFormat(NeedSelectProject, $"必须选择项目");
            FormatHelper.AddFormat(NeedSelectTask, $"必须选择任务");
            FormatHelper.AddFormat(NeedSelectInstrument, $"请从仪器列表中选择仪器");
            FormatHelper.AddFormat(NeedReconnectWhileUpdateInstr, $"修改成功，重连后生效");
            FormatHelper.AddFormat(NeedBreakTsFrist, $"请先断开仪器连接");
            FormatHelper.AddFormat(IsInitializingFormat, $"仪器{{0}}：正在初始化...");
            FormatHelper.AddFormat(NeedSelectConnectedInstrument, $"请从已连接仪器中选择仪器");
            // One string with fixed numbering 1 to 3 inside it. Adding or removing a cause means
            // editing the numbering by hand.
            FormatHelper.AddFormat(CommunicationTimeoutReason, $"全站仪响应超时或通讯超时，原因：1.通讯延迟；2.全站仪没设置远程开机；3.线路故障； 请重试");
            FormatHelper.AddFormat(PowerFailureSucceededFormat, $"仪器{{0}}：断电成功");
            FormatHelper.AddFormat(TipsAfterPowerControlResponseFormat, $"仪器{{0}}：电源控制模块响应，正在设置全站仪开机");
            FormatHelper.AddFormat(TipsAfterPowerControlNoResponseFormat, $"仪器{{0}}：电源控制一段时间后响应超时，电源模块或没上电");
            FormatHelper.AddFormat(TipsAfterPowerControlNoResponseOnPoff, $"电源模块一段时间后响应超时，模块或没断电");
            FormatHelper.AddFormat(IsSettingPowerControlProvidePowerFormat, $"仪器{{0}}：正在设置断电模块供电");
            FormatHelper.AddFormat(IsSettingTotalStationStartUpFormat, $"仪器{{0}}：正在设置仪器开机");
            FormatHelper.AddFormat(SetPowerOnWhileCommConnectFormat, $"仪器{{0}}：通讯建立，设置电源");

            FormatHelper.AddFormat(NeedInputName, $"必须填写名称");
            FormatHelper.AddFormat(TheNameAlReadyExisted, $"名字已存在");
            FormatHelper.AddFormat(NeedSelectTs, $"必须选择仪器");
            FormatHelper.AddFormat(StationNameCannotBeNull, $"测站名不能为空");

            FormatHelper.AddFormat(NeedSelectSt, $"必须选择测站");
            FormatHelper.AddFormat(CannotUseTheName, $"不能使用此名字");
            FormatHelper.AddFormat(TsDonotConnected, $"全站仪没有连接");
            FormatHelper.AddFormat(TsIsBusy, $"仪器繁忙，请稍后再试，或先停止测量后再试");
            FormatHelper.AddFormat(NeedSelectReflector, $"必须选择反射器");

            FormatHelper.AddFormat(TsIsBreak, $"仪器已断开");
            FormatHelper.AddFormat(CommunicationAbnormal, $"通讯异常");
            FormatHelper.AddFormat(MeasureSuccess, $"测量成功");
            FormatHelper.AddFormat(UpdateSuccess, $"更新成功");
            FormatHelper.AddFormat(LastOperationNotCompleted, $"上一操作未完成");

            FormatHelper.AddFormat(ControlPoint, $"控制点");
            FormatHelper.AddFormat(MonitorPoint, $"监测点");

            FormatHelper.AddFormat(NeedSelectTimePlans, $"必须选择一个时间");
            FormatHelper.AddFormat(StandardJson, $"标准JSON");
            FormatHelper.AddFormat(MultiPointMultiPeriod, $"多点多周期");
            FormatHelper.AddFormat(MultiPointSinglePeriodI, $"多点单周期I");
            FormatHelper.AddFormat(MultiPointSinglePeriodII, $"多点单周期II");
            FormatHelper.AddFormat(MultiPointMultiPeriodII, $"多点多周期变化量曲线");
            FormatHelper.AddFormat(DayReport, $"日报");
            FormatHelper.AddFormat(ObservationReport, $"测回观测手簿");
            FormatHelper.AddFormat(MeasurementSequenceFormat, $"测量顺序：{{0}}");
            FormatHelper.AddFormat(ResetAsBaseDirFormat, $"重设{{0}}点为基准方向");
            // ProhibitSettingTimeFormat and TimeLimitInThisPeriodRemainFormat share the same
            // opening with minutes in {0}. Only the first adds the clause about cancelling the
            // inserted time.
            FormatHelper.AddFormat(ProhibitSettingTimeFormat, $"距离下周期测量还有{{0}}分钟，取消插入测量时间");
            FormatHelper.AddFormat(TimeLimitInThisPeriodRemainFormat, $"距离下周期测量还有{{0}}分钟");
            // Surrounds {0} with runs of equals signs, giving a separator line in the log. A point
            // name such as P1 sits in the middle of the rule.
            FormatHelper.AddFormat(MeaurePointSignFormat, $"==============={{0}}==============");
            // Takes the task in {0} and a second value in {1}, printed inside square brackets
            // after a space.
            FormatHelper.AddFormat(StartExecuteTaskFormat, $"开始执行任务：{{0}} [{{1}}]");
            FormatHelper.AddFormat(SetTelescopeTimeOutFormat, $"旋转超时，次数：{{0}}");
            // Takes the point in {0} and the number of measurements in {1}. Arguments P4 and 3
            // give 点P4已测量3次，重合读数差依然超限.
            FormatHelper.AddFormat(ReadingDiffStillOverRunFormat, $"点{{0}}已测量{{1}}次，重合读数差依然超限");
            FormatHelper.AddFormat(MeasureToMuchTimeAndSkipToNextTargetFormat, $"发生{{0}}异常次数过多，跳到下一点...");
            FormatHelper.AddFormat(NotIgnorableErrorHappenedWhileGetSDFormat, $"{{0}}第{{1}}周期第{{2}}测回测距时发生不能忽略的错误：{{3}}");
            FormatHelper.AddFormat(IgnorableWarningHappenedWhileGetSD, $"测距时发生可忽略的警告");
            FormatHelper.AddFormat(AbormalHappenedWhileGetSDFormat, $"{{0}}第{{1}}周期第{{2}}测回测距时发生发生异常：{{3}}");
            FormatHelper.AddFormat(CurrentPeriodTerminedFormat, $"测站{{0}}第{{1}}周期测量基准方向{{2}}发生异常{{3}}次数过多，此周期测量结束");
            FormatHelper.AddFormat(DataVoidingFormat, $"第{{0}}周期第{{1}}测回数据作废");
            FormatHelper.AddFormat(HalfLoopHarMakeZeroOverRunToManyTimesFormat1, $"半测回归零差超限次数过多, 重测上半测回");
            FormatHelper.AddFormat(HalfLoopHarMakeZeroOverRunToManyTimesFormat2, $"半测回归零差超限次数过多, 重测下半测回");
            FormatHelper.AddFormat(HalfLoopMeasureToManyTimes, $"半测回重测次数过多,当前测回数据作废");
            FormatHelper.AddFormat(TsNoResponeToManyTimes, $"仪器无响应次数过多");
            FormatHelper.AddFormat(NoSettingCheckPowerAndConsiderHasPoweredOn, $"没有设置检查开机，默认已开机");
            FormatHelper.AddFormat(CancelSetTsPowerOn, $"取消开机");
            FormatHelper.AddFormat(TheTSMayPowerOnAndStartMeasure, $"仪器或已开机，开始测量");
            FormatHelper.AddFormat(TheTSMayPowerOnAndContinueToMeasure, $"仪器或已开机，准备继续测量");
            FormatHelper.AddFormat(TheTSHasPowerOff, $"仪器已断电");
            FormatHelper.AddFormat(TheTSHasShutDown, $"仪器已关机");
            FormatHelper.AddFormat(IgnoredAWarningOccuredWhileMeasure, $"忽略了一个测量警告");

            FormatHelper.AddFormat(CancelPoffBetweenPeriod, $"取消周期间关机");
            FormatHelper.AddFormat(CancelPoffWhileAbandonCurrentPeriod, $"取消放弃周期时关机");
            FormatHelper.AddFormat(CancelPoffWhileTSNotResponse, $"取消仪器无响应关机");
            // Takes minutes in {0}. An argument of 10 reads as timing started with a 10-minute
            // power cut about to follow.
            FormatHelper.AddFormat(WillPowerOffTimingFormat, $"开始计时，即将进行断电{{0}}分钟");
            FormatHelper.AddFormat(CancelPreparingMeasure, $"取消准备测量");
            FormatHelper.AddFormat(CancelGoonMeasure, $"取消继续测量");
            FormatHelper.AddFormat(SetTemperatureAndPressure, $"设置温度气压");
            FormatHelper.AddFormat(GetWindSpeed, $"获取风速");
            FormatHelper.AddFormat(CancelSetTemperatureAndPressure, $"取消设置温度气压");
            FormatHelper.AddFormat(CancelGetWindSpeed, $"取消获取风速");
            FormatHelper.AddFormat(SetTemperatureAndPressureFailAndSkipSetting, $"设置温度气压失败，跳过此步骤");
            FormatHelper.AddFormat(GetWindSpeedFailAndSkipSetting, $"获取风速失败，跳过此步骤");

            FormatHelper.AddFormat(SetTemperatureAndPressureTimeOutAndSkipSetting, $"设置温度气压超时，跳过此步骤");
            FormatHelper.AddFormat(GetWindSpeedTimeOutAndSkipSetting, $"获取风速超时，跳过此步骤");
            FormatHelper.AddFormat(SetTemperatureAndPressureSuccess, $"设置温度气压成功");
            FormatHelper.AddFormat(CurrentTemperatureFormat, $"当前温度：{{0}}");
            FormatHelper.AddFormat(CurrentPressureFormat, $"当前气压：{{0}}");
            FormatHelper.AddFormat(FindNextPeriodStartTimeFormat, $"寻找下期测量时间 [{{0}}]");
            FormatHelper.AddFormat(CurrentPeriodFormat, $"当前周期：{{0}}");
            FormatHelper.AddFormat(FinishTotalMeasure, $"测量结束");
            FormatHelper.AddFormat(IsSavingDataToDBPleaseDonnotClose, $"正在存储测量数据，请勿关闭！!!");
            FormatHelper.AddFormat(SaveOobservationDataFailFormat, $"存储原始数据失败，原因：{{0}}");

            FormatHelper.AddFormat(FinishSavingObservationData, $"测量数据存库完毕!");
            // The file text uses full-width commas and colons between the file name and the byte
            // count.
            FormatHelper.AddFormat(FinishBackUpObservationDataToFileFormat, $"测量数据备份到文件完成，文件：{{0}}，大小：{{1}}字节");
            FormatHelper.AddFormat(TargetCountCannotLessThanOne, $"目标个数不能少于1");
            // The three coordinates are joined by ASCII commas. A caller that formats them with a
            // culture using commas as the decimal separator would produce ambiguous output.
            FormatHelper.AddFormat(OrientationFormat, $"{{0}}位置：{{1}},{{2}},{{3}}");
            FormatHelper.AddFormat(StationCoordFormat, $"测站{{0}}坐标： ");
            FormatHelper.AddFormat(TaskHasFinished, $"任务已结束");

            FormatHelper.AddFormat(MeasurementWillNotBeSuspendedWhenTheTargetIsBlockedOrOutOfLimit, $"目标被挡/超限不暂停测量");
            FormatHelper.AddFormat(RestrictCycleMeasurementTimeHasSet, $"设置了限制周期测量时间");
            FormatHelper.AddFormat(IntervalOrTimingMeasurementHasSet, $"设置了间隔测量或定时测量");
            FormatHelper.AddFormat(RestartTheTSAfterRepeatedNoResponseHasSet, $"设置了【多次无响应后重启仪器】");
            FormatHelper.AddFormat(TurnOffTheTsBetweenPeriodHasSet, $"设置了【周期间关闭仪器】");
            FormatHelper.AddFormat(CheckTSPowerOnHasSet, $"设置了【检查开机】");
            FormatHelper.AddFormat(UseNetworkCommunicationModeHasSet, $"使用网络通许方式");

            FormatHelper.AddFormat(PointTeamHasChanged, $"点组已发生改变");
            FormatHelper.AddFormat(StationHasChanged, $"测站已发生改变");
            FormatHelper.AddFormat(MeasurementParameteiesHasChanged, $"变更测量参数");
            // The three countdown texts all end with 秒. Only the restart one begins with 距离 rather
            // than 距.
            FormatHelper.AddFormat(ToContinueMeasureRemainFormat, $"距继续测量还剩：{{0}}秒");
            FormatHelper.AddFormat(ToStartMeasureRemainFormat, $"距开始测量还剩：{{0}}秒");
            FormatHelper.AddFormat(ToTSReStartRemainFormat, $"距离仪器重启开始还剩：{{0}}秒");
            FormatHelper.AddFormat(UseRestrictPeriodMeasureTime, $"启用限制周期测量时间");
            FormatHelper.AddFormat(RestrictPeriodMeasureTimeFormat, $"限制测量时间为：{{0}}分钟");
            FormatHelper.AddFormat(AutoSetTempTemperatureAndPressure, $"自动设置温度气压");
            FormatHelper.AddFormat(AutoGetWindSpeed, $"自动获取风速");

            FormatHelper.AddFormat(CommunicationInterrupted, $"通讯中断");
            FormatHelper.AddFormat(CommunicationRecovery, $"通讯恢复");
            FormatHelper.AddFormat(StartMeasure, $"开始测量");
            FormatHelper.AddFormat(PeriodTimingState, $"周期计时期间");
            FormatHelper.AddFormat(CollectInclineBeforeCycStartState, $"采集气泡数据期间");
            FormatHelper.AddFormat(TaskhasNotstartedYetCancelRebuildCommunication, $"任务未开始，取消通讯重连");
            FormatHelper.AddFormat(SetTSPowerOff, $"设置仪器关机 ");
            FormatHelper.AddFormat(TSShutdownConditionIsNotReachedWaitForPeriodStart, $"达不到仪器关机条件，等待周期开始");

            FormatHelper.AddFormat(TimeForPeriodStartSetTSPowerOn, $"计时结束，设置仪器开机");
            FormatHelper.AddFormat(ExecutingTimeConsumingOperations, $"执行耗时操作期间");
            FormatHelper.AddFormat(FinishTimeConsumingOperations, $"完成执行耗时操作");
            FormatHelper.AddFormat(MeasurementHasFinished, $"结束测量状态");
            FormatHelper.AddFormat(StartPeriodTiming, $"开始周期计时");
            FormatHelper.AddFormat(PeriodMeasureFail, $"周期测量失败");
            FormatHelper.AddFormat(PeriodFinishMeasure, $"周期测量完成");
            FormatHelper.AddFormat(PeriodMeasureTimeTooLong, $"周期测量时间过长");
            FormatHelper.AddFormat(PeriodStart, $"周期开始测量");
            FormatHelper.AddFormat(HeartBeatTestComplete, $"心跳测试完毕");
            FormatHelper.AddFormat(TSReBuildConnection, $"重新连接仪器");

            FormatHelper.AddFormat(PauseByUser, $"用户主动暂停");
            FormatHelper.AddFormat(PauseByTargetBlocked, $"目标被挡自动暂停");
            FormatHelper.AddFormat(PauseByHigherGrandTask, $"被高级任务暂停");
            FormatHelper.AddFormat(TaskHasStopedByUser, $"用户结束测量");
            FormatHelper.AddFormat(TSPowerOnBeforePeriodStart, $"启动仪器");
            FormatHelper.AddFormat(TSCommunicationRecovery, $"通讯恢复");
            FormatHelper.AddFormat(TSCommunicationInterrupted, $"通讯中断");
            FormatHelper.AddFormat(LongTimeNoDataReceive, $"一段时间没有接收到数据");
            FormatHelper.AddFormat(FinishPrepareMeasure, $"准备完成");

            FormatHelper.AddFormat(FinishSetTemperatureAndPressure, $"完成温度气压设置流程");
            FormatHelper.AddFormat(FinishGetWindSpeed, $"完成获取风速流程");
            FormatHelper.AddFormat(ContinueMeasureByUser, $"用户继续测量");
            FormatHelper.AddFormat(ContinueMeasureByHigherGrandTask, $"高级任务完成，继续测量");
            FormatHelper.AddFormat(ContinueMeasure, $"继续测量");
            FormatHelper.AddFormat(OneTargetMeasureFailAndNotOverTime, $"测量过程中单方向错误但不超限制次数");
            FormatHelper.AddFormat(WaitForSecondsFinish, $"测量过程中暂停完毕");
            FormatHelper.AddFormat(TSNoResponseTooMuchTime, $"测量过程中仪器多次无反应");
            FormatHelper.AddFormat(TSNoResponse, $"测量过程中仪器偶然无反应");
            FormatHelper.AddFormat(PowerOffTimeExpireWhileTSRespone, $"断电时间已过");
            FormatHelper.AddFormat(InsertTimeTask, $"插入时间任务");
            FormatHelper.AddFormat(AbandonCurrentPeriod, $"终止当前周期");
            FormatHelper.AddFormat(FinishPoweroffBeforePeriodTimming, $"完成周期计时前关机");
            FormatHelper.AddFormat(FinishPoweroffOnAbandonPeriod, $"完成关机");
            FormatHelper.AddFormat(MeasurementState, $"正在测量期间");
            FormatHelper.AddFormat(TSNoResponesForALongTimeAndReStartTS, $"仪器持续无响应，采取断电重启");
            FormatHelper.AddFormat(TSNoResponesForALongTimeAndPauseForSeconds, $"仪器持续无响应，采取暂停（如多次发生可能死机，请设置自动重启）");
            FormatHelper.AddFormat(TSNoResponesForALongTimeAndWait, $"一段时间没有接收到数据，等待仪器响应...");
            FormatHelper.AddFormat(SingleDirectionOverRunAndPause, $"单方向超限，采取暂停");
            FormatHelper.AddFormat(SingleDirectionOverRunOverTimesAndPause, $"单方向超限且次数过多，采取暂停");
            FormatHelper.AddFormat(ExecuteTimeConsumingOperations, $"执行耗时操作");
            FormatHelper.AddFormat(PauseByConnectionInterrupted, $"通信中断，暂停测量");
            FormatHelper.AddFormat(PauseByUserState, $"用户暂停期间");
            FormatHelper.AddFormat(WaitingForCommunicationRecoveryState, $"等待通讯恢复期间");
            FormatHelper.AddFormat(PauseSecondsWhileMeasureState, $"暂停测量期间");
            FormatHelper.AddFormat(PauseSecondsWhileTsAbnormal, $"仪器发生异常期间");
            FormatHelper.AddFormat(EndPauseAndContinueMeasure, $"暂停结束，继续测量");
            FormatHelper.AddFormat(CommunicationRecoveryAndContinueMeasure, $"通讯恢复，继续测量");
            FormatHelper.AddFormat(ExecuteTSShutdownBetweenPeriodsState, $"正在执行周期间关机");
            FormatHelper.AddFormat(FinishHeartBreakAndShutdownTS, $"心跳测试完成，设置仪器关机");
            FormatHelper.AddFormat(FinishTimingBetweenPeriodsAndStartupTS, $"计时结束，设置仪器开机");
            FormatHelper.AddFormat(AbandonCurrentPeriodAndShutDownTSState, $"放弃当前周期并关机");
            FormatHelper.AddFormat(PoweroffWhileTSNoResponseState, $"等待仪器重启期间");
            FormatHelper.AddFormat(PowerOffTimeNotOverCanceTheRecoveryCommunication, $"关机时间未结束，取消通讯重连");
            FormatHelper.AddFormat(PowerOffTimeHasEndedReStartTS, $"关机时间结束，重启仪器");
            FormatHelper.AddFormat(PowerOnBeforePeriodStartState, $"周期开始前检查开机期间");
            FormatHelper.AddFormat(WaitForTSPowerON, $"等待仪器启动");
            FormatHelper.AddFormat(WaitingForCommunicationRecovery, $"等待通讯恢复 ");
            FormatHelper.AddFormat(ReadyToStartMeasurement, $"准备开始测量");
            FormatHelper.AddFormat(PowerOnWhileTSNoResponeState, $"重启仪器期间");

            FormatHelper.AddFormat(ContinueToRestartTS, $"继续重启仪器");
            FormatHelper.AddFormat(FinishRestartTS, $"重启完成");
            FormatHelper.AddFormat(PreparingContinueToMeasureState, $"准备继续测量期间");
            FormatHelper.AddFormat(PreparingMeasureState, $"准备开始测量期间");
            FormatHelper.AddFormat(CurrentState, $"当前状态");
            // The seconds value in {0} sits between 心跳包发送后 and 秒内无响应. AbandonSendHeartBreakFormat
            // on the next line takes a seconds threshold in the same way.
            FormatHelper.AddFormat(SendHeartBreakContentAbormalFormat, $"心跳包发送后{{0}}秒内无响应");
            FormatHelper.AddFormat(AbandonSendHeartBreakFormat, $"距上次接收到数据时间小于{{0}}秒，本次不发送心跳包");
            FormatHelper.AddFormat(WaitForHeartBreakResponse, $"等待心跳响应...");
            FormatHelper.AddFormat(SignalOnSite, $"现场有信号");
            FormatHelper.AddFormat(PoorSignalOnSite, $"现场信号差");

            FormatHelper.AddFormat(CommunicationModuleReturnFormat, $"通讯设备返回 {{0}}");
            FormatHelper.AddFormat(CommunicationModuleHeartBeatResponseFormat, $"通讯心跳响应 {{0}}");
            // Takes the send count in {0} and the heartbeat content in {1}. Arguments 2 and PING
            // give 第2次发送心跳包：PING.
            FormatHelper.AddFormat(SendHeartBreakContentFormat, $"第{{0}}次发送心跳包：{{1}}");
            FormatHelper.AddFormat(TimeToStartMeasureRemainFormat, $"距开始测量：{{0}}");
            FormatHelper.AddFormat(FinishTimingAndStartMeasure, $"计时结束，开始测量");
            FormatHelper.AddFormat(BaseDirectionNotTargetFound, $"基准方向寻找失败");
            FormatHelper.AddFormat(BaseDirectionOverRunTooMuchTimes, $"起始方向超限次数过多");
            FormatHelper.AddFormat(NoDataReceiveLoogTime, $"长时间无数据接收");
            // Takes the number of recent periods searched in {0}. An argument of 3 reads as
            // searching the last 3 periods for history to fill the current one.
            FormatHelper.AddFormat(ToCompleteCurrentPeriodFormat, $"从最近{{0}}个周期查找历史数据，补全到当前周期");
            FormatHelper.AddFormat(CompleteCurrentPeriodFinish, $"数据补全完毕");
            FormatHelper.AddFormat(CompleteCurrentPeriodFailFormat, $"数据补全失败，原因：{{0}}");
            FormatHelper.AddFormat(CheckingControlPointStability, $"正进行控制点稳定性检查...");
            FormatHelper.AddFormat(FinishCheckControlPointStability, $"控制点稳定性检查完成");
            FormatHelper.AddFormat(CheckControlPointFailFormat, $"控制点稳定性检查失败，原因：{{0}}");
            FormatHelper.AddFormat(PointsNotStableCompareToLastPeriodFormat, $"对比上周期不稳定点：{{0}}");
            FormatHelper.AddFormat(PointsNotStableCompareToBasePeriodFormat, $"对比基准周期不稳定点：{{0}}");
            FormatHelper.AddFormat(ProcessingLoopStatistics, $"进行测回统计");
            FormatHelper.AddFormat(LoopStatisticsFail, $"测回统计失败");
            FormatHelper.AddFormat(LoopStatisticsSuccess, $"测回统计完成");
            FormatHelper.AddFormat(ProcessingPeriodStatistics, $"进行周期统计");
            FormatHelper.AddFormat(PeriodStatisticsSuccess, $"周期统计完成");
            FormatHelper.AddFormat(ExportingReport, $"正在导出报表...");
            FormatHelper.AddFormat(ExportReportFailFormat, $"导出报表失败，原因：{{0}}");
            FormatHelper.AddFormat(ExportReportsFinshed, $"导出报表完成");
            FormatHelper.AddFormat(ReportsPathFormat, $"报表路径：{{0}}");
            FormatHelper.AddFormat(UpLoadDataFinished, $"本次发送数据执行完毕!");
            // The count limit in {0} is compared as fewer than, so with 3, periods that failed
            // upload three or more times are not described as resent.
            FormatHelper.AddFormat(AutoReUpLoadFailPeriodFormat, $"自动重发最近上传失败次数少于{{0}}的周期数据");
            FormatHelper.AddFormat(AutoReUpLoadThePeriodDataFormat, $"自动重发第{{0}}周期的数据");
            FormatHelper.AddFormat(UpLoadFailFormat, $"上传失败，原因：{{0}}");
            FormatHelper.AddFormat(UpLoadObservationDataFailFormat, $"自动发送原始数据失败，原因：{{0}}");
            FormatHelper.AddFormat(UpLoadObservationSuccessFormat, $"自动发送原始数据成功! {{0}}");
            FormatHelper.AddFormat(UpLoadPeriodCalculationDataFailFormat, $"自动发送结果数据失败，原因：{{0}}");
            FormatHelper.AddFormat(UpLoadPeriodCalculationDataSuccessFormat, $"自动发送结果数据成功! {{0}}");
            FormatHelper.AddFormat(TheCycInitialCoord, $"指定周期的初始值");
            FormatHelper.AddFormat(UseCustomPermissionsFormat, $"使用自定义权限：{{0}}");
            FormatHelper.AddFormat(ConnectionMethodRestrictionsFormat, $"通讯方法许可：{{0}}");
            FormatHelper.AddFormat(MaximumNumberOfRunningTasksFormat, $"最大同时运行任务数：{{0}}");
            FormatHelper.AddFormat(AllowToConnectIinstrumentIdsFormat, $"允许连接仪器ID：{{0}}");
            FormatHelper.AddFormat(AllowTaskTypesFormat, $"允许任务类型：{{0}}");
            // Arc-second marks follow {0} and {1}, and mm follows {2}. Arguments 2, 3 and 0.5 give
            // Har：2″ Var：3″ SD：0.5mm.
            FormatHelper.AddFormat(ReadingDiffFormat, $"重复读数校差 Har：{{0}}″ Var：{{1}}″ SD：{{2}}mm");
            FormatHelper.AddFormat(DoNotSetAutoUpLoad, $"没有设置自动上传");
            FormatHelper.AddFormat(CurrentVersionFormat, $"当前版本：{{0}}");
            FormatHelper.AddFormat(LatestVersionFormat, $"最新版本：{{0}}");
            FormatHelper.AddFormat(FoundLatestVersionFormat, $"发现最新版本：{{0}}");
            FormatHelper.AddFormat(VersionUnknown, $"未知");
            FormatHelper.AddFormat(UpdateChecking, $"正在检查更新…");
            FormatHelper.AddFormat(UpdateAvailable, $"有可更新版本，点击更新");
            FormatHelper.AddFormat(UpdateNotAvailable, $"无可更新版本");
            FormatHelper.AddFormat(UpdateNoPublishedVersion, $"暂无已发布版本");
            FormatHelper.AddFormat(UpdateCheckFailed, $"检查更新失败，点击打开更新器");
            FormatHelper.AddFormat(UpdateVersionUncertain, $"版本待确认，点击打开更新器");
            FormatHelper.AddFormat(SpaceConvergence, $"净空收敛");
            FormatHelper.AddFormat(SpaceConvergenceII, $"净空收敛II");

            FormatHelper.AddFormat(SetModulePowerOff, $"设置电源模块断电");
            FormatHelper.AddFormat(SetModulePowerOn, $"设置电源模块上电");
            FormatHelper.AddFormat(ModulePowerOn, $"电源模块上电");
            // Both halves are caller supplied. Passing the Outage text as {1} yields a power-cut
            // wording, and passing the Shutdown text yields a shutdown wording, with the same
            // delay.
            FormatHelper.AddFormat(SendShutDownCommandFormat, $"已发送关机指令，{{0}}秒后{{1}}");
            FormatHelper.AddFormat(Outage, $"断电");
            FormatHelper.AddFormat(Shutdown, $"关机");
            FormatHelper.AddFormat(TsResponseTimeoutWhilePoonFormat, $"开机期间第{{0}}次仪器响应超时，再次尝试开机");

            FormatHelper.AddFormat(CheckStartup, $"检查开机");
            FormatHelper.AddFormat(MeasureAngleForCheckingIsReallyPowerOn, $"进行测角，最终判断仪器是否已开机...");
            FormatHelper.AddFormat(TsIsconsideredPoweredOn, $"不检查开机, 默认仪器已开机");
            FormatHelper.AddFormat(TSMayNotBeSetToAllowRemoteStartup, $"仪器可能没有设置允许远程开机，尝试照常测量");

            FormatHelper.AddFormat(GetSdTimeOut, $"测距超时");
            FormatHelper.AddFormat(CycMeasureFailBecasuseAllControlPointMeasureFail, $"所有基准点测量失败，本周期测量失败");
            FormatHelper.AddFormat(ServiceHaveStartedFormat, $"服务已开启：{{0}}");
            FormatHelper.AddFormat(ServiceStartFailFormat, $"服务开启失败：{{0}} {{1}}");
            FormatHelper.AddFormat(ServiceHaveStop, $"服务已关闭");
            FormatHelper.AddFormat(AutoPauseWhileReflectlessOrTape, $"目标为反射片或无棱镜自动暂停");
            FormatHelper.AddFormat(PauseBySystemSuspend, $"电脑休眠自动暂停");
            FormatHelper.AddFormat(HaveConnectMqttServerFormat, $"已连接MQTT服务器：{{0}}");
            FormatHelper.AddFormat(DisConnectMqttServerFormat, $"与MQTT服务器连接断开：{{0}} {{1}}");
            FormatHelper.AddFormat(TurnToStudyPoint, $"转学习点");
            FormatHelper.AddFormat(TurnToControlPoint, $"转控制点");
            FormatHelper.AddFormat(MustSelectARow, $"必须选择行");
            FormatHelper.AddFormat(TurnFailResonMayBeCausedByVoltage, $"如旋转始终超时，但是可以测角，可能是仪器电压问题导致");
            FormatHelper.AddFormat(GetAngleTimeOutWhilePoonFormat, $"检查开机期间，第{{0}}次测角超时");

            FormatHelper.AddFormat(MeasureAgainWhileHalfChRegZeroOverFlowFormat, $"点{{0}}第{{1}}次半测回归零差超限，重新测量");
            FormatHelper.AddFormat(ErrorHappenTimesFormat, $"测量点{{0}}时第{{1}}次发生异常：{{2}}");
            // Takes task, period and a bracketed label in {2}. The whole line is enclosed in [----
            // and ----] markers so it stands out in the log.
            FormatHelper.AddFormat(ProcessTaskDataAfterOnePeriodFinishFormat, $"[----处理任务{{0}}第{{1}}周期/计算/发送/备份/报表 [{{2}}] ----]");
            FormatHelper.AddFormat(PowerModuleResponseTimeOutWhilePoffFormat, $"电源模块第{{0}}次响应超时，再次尝试断电");
            FormatHelper.AddFormat(PowerModuleResponseTimeOutWhilePoonFormat, $"电源模块第{{0}}次响应超时，再次尝试通电");
            FormatHelper.AddFormat(PowerModuleNoResponseAndSkip, $"电源模块始终无响应，跳过此步骤");
            FormatHelper.AddFormat(MeasureHalfRoundAgainFormat, $"第{{0}}次重新测量半测回");
            FormatHelper.AddFormat(SetTemperatureAndPressureFailAndSkipSettingFormat, $"设置温度气压异常：{{0}}，跳过此步骤");
            // Face left and face right differ only in the 盘左 and 盘右 word. Both take point, period
            // and round in that order.
            FormatHelper.AddFormat(LMeasuringFormat, $"{{0}}点-{{1}}周期-{{2}}测回-盘左 正在测量...");
            FormatHelper.AddFormat(RMeasuringFormat, $"{{0}}点-{{1}}周期-{{2}}测回-盘右 正在测量...");
            FormatHelper.AddFormat(LoopStatisticsFailFormat, $"测回统计失败，原因：{{0}}");
            FormatHelper.AddFormat(OutputExcelSuccessFormat, $"导出{{0}}报表成功，文件：{{1}}");
            FormatHelper.AddFormat(OutputExcelFailFormat, $"导出{{0}}报表失败，原因：{{1}}");
            FormatHelper.AddFormat(Leave1, $"一级");
            FormatHelper.AddFormat(Leave2, $"二级");
            FormatHelper.AddFormat(Leave3, $"三级");
            FormatHelper.AddFormat(OperationSuccess, $"操作成功");
            FormatHelper.AddFormat(OperationFailFormat, $"操作失败：{{0}}");
            FormatHelper.AddFormat(CannotUseTheNameFormat, $"不能使用名称：{{0}}");
            FormatHelper.AddFormat(NameAlreadyExistFormat, $"{{0}}已存在，请使用其他名称");
            FormatHelper.AddFormat(NameCannotBeEmpty, $"必须填写名称");
            FormatHelper.AddFormat(NeedSelectExistDataBase, $"必须选择数据库");
            FormatHelper.AddFormat(NeedReBootSolfWareAfterRepairProject, $"修复执行至项目{{0}}失败，原因：{{1}}，需要重启软件后继续修复余下项目。 ");
            FormatHelper.AddFormat(MustSelectOneProject, $"必须选择项目");
            FormatHelper.AddFormat(ProjectDbMustBeEmpty, $"项目数据据必须为空");
            FormatHelper.AddFormat(NeedSelectBlueToothDevice, $"请设置蓝牙地址，或者选择手选蓝牙设备");
            FormatHelper.AddFormat(TheInstrumentAllowConnectFormat, $"仪器【{{0}}】允许连接");
            FormatHelper.AddFormat(TheInstrumentNotAllowConnectFormat, $"仪器ID【{{0}}】不是指定授权仪器，禁止连接");
            FormatHelper.AddFormat(TheInstrumentNotSetTempPressSensorTips, $"[提醒]{{0}}没有配置【温度气压传感器】，不能自动设置温度气压");
            FormatHelper.AddFormat(TheInstrumentNotSetRainFallSensorTips, $"[提醒]{{0}}没有配置【雨量传感器】，不能读取雨量");
            FormatHelper.AddFormat(TheInstrumentNotSetWindSpeedSensorTips, $"[提醒]{{0}}没有配置【风速传感器】，不能读取雨量");
            FormatHelper.AddFormat(NameNotExistFormat, $"{{0}}不存在");
            FormatHelper.AddFormat(PoonOnCommandNotNotMeetFormatRequirements, $"通电指令不符合格式要求");
            FormatHelper.AddFormat(PoonOnResponseNotNotMeetFormatRequirements, $"通电成功返回指令不符合格式要求");
            FormatHelper.AddFormat(PoonOffCommandNotNotMeetFormatRequirements, $"断电指令不符合格式要求");
            FormatHelper.AddFormat(PoonOffResponseNotNotMeetFormatRequirements, $"断电成功返回指令不符合格式要求");
            FormatHelper.AddFormat(UpdateSuccessAndNeetReconnectInstrument, $"更新成功，需要重新连接仪器");
            FormatHelper.AddFormat(NoTargetFound, $"没发现目标");
            FormatHelper.AddFormat(TargetFound, $"发现目标");
            FormatHelper.AddFormat(GetAngleTimeOut, $"测角超时");
            // Inserts four spaces between the temperature and pressure parts and writes the
            // pressure unit as lowercase hpa.
            FormatHelper.AddFormat(CurrentTemperatureAndPressureFormat, $"温度：{{0}}°C    气压：{{1}} hpa");
            FormatHelper.AddFormat(GetTemperatureAndPressureTimeOut, $"获取温度气压超时");
            FormatHelper.AddFormat(GetTemperatureAndPressureAbormalFormat, $"获取温度气压异常。{{0}}");
            FormatHelper.AddFormat(SearchTargetTimeOut, $"搜索目标超时");
            FormatHelper.AddFormat(CommunicationTimeout, $"通讯超时");
            FormatHelper.AddFormat(ATRIsOpened, $"ATR已开启");
            FormatHelper.AddFormat(MakePositionAbnormalFormat, $"仪器旋转时发生异常：{{0}}");
            FormatHelper.AddFormat(MakePositionFinish, $"旋转完成");
            FormatHelper.AddFormat(AbormalHappendWhileMeasureFormat, $"测量时发生异常：{{0}}");
            FormatHelper.AddFormat(HarFormat, $"水平角：{{0}}");
            FormatHelper.AddFormat(VarFormat, $"天顶角：{{0}}");
            FormatHelper.AddFormat(SdFormat, $"斜距：{{0}}");
            FormatHelper.AddFormat(SetSuccess, $"设置成功");
            FormatHelper.AddFormat(SetReflectorAbormalFormat, $"设置反射器异常：{{0}}");
            FormatHelper.AddFormat(InstrumentIDFormat, $"仪器ID：{{0}}");
            FormatHelper.AddFormat(TrackTargetAbormalFormat, $"仪器跟踪异常：{{0}}");
            FormatHelper.AddFormat(StartTracking, $"开始执行跟踪测量");
            FormatHelper.AddFormat(NeedSelectOneFormat, $"必须选择一种格式");
            FormatHelper.AddFormat(NotSearchResultForCycFormat, $"没有查询到第{{0}}周期数据");
            FormatHelper.AddFormat(NotNeedUserData, $"不需要用户数据");
            FormatHelper.AddFormat(ProjectAndTaskMustBeSelected, $"必须选择项目和任务");
            FormatHelper.AddFormat(ProjectMustBeSelected, $"必须选择项目");
            FormatHelper.AddFormat(FinishCulculate, $"计算完毕");
            FormatHelper.AddFormat(MustSelectTheQueryContent, $"必须选择查询内容");
            FormatHelper.AddFormat(PreviousQueryNotCompleted, $"上一查询没完成");
            FormatHelper.AddFormat(TheQueryCycleMustBeGreaterThan1, $"查询周期必须大于1");
            FormatHelper.AddFormat(TheMinimumPeriodForQueryingMustBeLessThanTheMaximumPeriod, $"查询最小周期，必须小于最大周期");
            FormatHelper.AddFormat(TheMaximumPeriodForQueryingMustBeLessThanTheMaximumPeriod, $"查询最大周期，必须小于最大周期");
            FormatHelper.AddFormat(QueryingPeriodRangeMustBeBetweenFormat, $"查询范围不能大于{{0}}个周期");
            FormatHelper.AddFormat(CurrentTargetSdFormat, $"测得当前目标斜距：{{0}}");
            FormatHelper.AddFormat(BackSightMaybeFormatFormat, $"后视可能是{{0}}");
            FormatHelper.AddFormat(CannotFoundMatchAmongSp, $"没有在学习点中找到匹配后的视点");
            // Both direction texts append a degree sign after {0}. The caller passes decimal
            // degrees, so 90.5 renders 当前方向水平角：90.5°.
            FormatHelper.AddFormat(CurrentDirectionHarFormat, $"当前方向水平角：{{0}}°");
            FormatHelper.AddFormat(MakingPosition, $"正在调整仪器朝向...");
            FormatHelper.AddFormat(SearchingTarget, $"正在搜索目标...");
            FormatHelper.AddFormat(NotTargetFoundOnCurrentDirection, $"当前方向没发现目标");
            FormatHelper.AddFormat(NextSearchDirectionFormat, $"下搜索方向：{{0}}°");
            FormatHelper.AddFormat(CheckBackSightTips, $"搜索并且计算后视坐标，并和如果已存在的学习点坐标进行比较。");
            // The text itself shows the expected input form with ° ′ ″ marks and the packed
            // example 359.5959.
            FormatHelper.AddFormat(AzimuthFormatTips, $"使用xxx°.xx′xx″，例如：359.5959。");
            // Three numbered notes in one string. The first two are rearrangements of the same
            // relation between station Z, instrument height, backsight Z, target height and VD.
            FormatHelper.AddFormat(ReCalVerDirectionTips, $"如果后视点是学习点，那么根据重算： 1. 测站Z  = 后视点Z值 + 后视点目标高 - VD - 仪器高； 2. 仪器高  = 后视点Z值 + 后视点目标高 - VD - 测站Z； 3. 需要先修改好测站后视；");
            FormatHelper.AddFormat(StationAsControlPointTips, $"如果测站在稳定的区域，可以设置测站为控制点。");
            FormatHelper.AddFormat(StationsInstrumentNoExistFormat, $"测站【{{0}}】对应的仪器【{{1}}】不存在");
            FormatHelper.AddFormat(MustSelectOnTarget, $"必须选择一个目标");
            FormatHelper.AddFormat(TargetAlreadyExist, $"目标已存在");
            FormatHelper.AddFormat(ReflectorNotExistFormat, $"反射器{{0}}不存在");
            FormatHelper.AddFormat(NeedInputStationName, $"必须填写测站名");
            FormatHelper.AddFormat(AboriginalStationHadUpdated, $"已更新原有测站坐标，设置完成");
            FormatHelper.AddFormat(AddStationSuccess, $"已添加新测站，设置完成");
            FormatHelper.AddFormat(AddStationFail, $"添加测站失败");
            FormatHelper.AddFormat(IsContinueQus, $"是否继续？");
            FormatHelper.AddFormat(AbormalHappendWhileGetAngleFormat, $"测角时发生异常：{{0}}");
            FormatHelper.AddFormat(AngleFormatMustBeCorrect, $"必须输入正确格式的角度");
            FormatHelper.AddFormat(MaxGrossErrorOverFlowTimesTips, $"超过最大次数后将跳过，并测量下一点");
            FormatHelper.AddFormat(MustSelectSetting, $"必须选择要修改的参数");
            FormatHelper.AddFormat(SetReflectorTimeOut, $"设置反射器超时");
            FormatHelper.AddFormat(SpAsHorControlPointTips, $"仅仅作为平面控制点时，能计算其高程变化量");
            FormatHelper.AddFormat(SpAsVerControlPointTips, $"仅仅作为高程控制点时，能计算其平面变化量");
            FormatHelper.AddFormat(SavingStudyPoints, $"正在存储学习点...");
            FormatHelper.AddFormat(UpdatingStudyPoints, $"正在更新学习点...");
            FormatHelper.AddFormat(PointMustBeSelected, $"必须选择点");
            FormatHelper.AddFormat(PerformingDeleteOperation, $"正在执行删除操作...");
            FormatHelper.AddFormat(PerformingUpdateOperation, $"正在执行更新操作...");
            FormatHelper.AddFormat(TsIsBusyAndTryAgainLaterOrStop, $"仪器繁忙，请稍后重试，或先停止测量后重试");
            FormatHelper.AddFormat(SelectedStationNotExist, $"所选测站不存在");
            FormatHelper.AddFormat(OperateTooFrequently, $"操作过于频繁");
            FormatHelper.AddFormat(NeedSelectPointTeam, $"必须选择点组");
            FormatHelper.AddFormat(NeedSetRoundOfTimePlanes, $"必须设置测回数，请检查时间设置");
            FormatHelper.AddFormat(ExecutingQuery, $"正在查询...");
            FormatHelper.AddFormat(TheCycHaveNoDataToUpLoad, $"此周期没有原始数据，请选择其他周期");
            FormatHelper.AddFormat(TheCycHaveNoResultDataToUpLoad, $"此周期没有平差数据，请选择其他周期，或先检查【周期统计】");
            FormatHelper.AddFormat(PerformingUpload, $"正在上传...");
            FormatHelper.AddFormat(Initializing, $"正在初始化...");
            // Unlike ReadingDiffFormat, this text uses ASCII colons with no spaces after each
            // label.
            FormatHelper.AddFormat(ReadingDiffOverFlowFormat, $"重合读数差超限！ Har重合读数差:{{0}}″ Var重合读数差:{{1}}″ Sd重合读数差:{{2}}mm");
            FormatHelper.AddFormat(Remain2COverFlowFormat, $"提醒：最大2c达到{{0}}″");
            FormatHelper.AddFormat(ExecutingSetPeriodIndex, $"正在整理周期序号...");
            FormatHelper.AddFormat(ExecutingSetRoundIndex, $"正在整理测回序号...");
            FormatHelper.AddFormat(MissingRoundData, $"缺少测回统计数据");
            FormatHelper.AddFormat(MissingOriginalData, $"缺少原始数据");
            FormatHelper.AddFormat(Warn, $"[警告]");
            FormatHelper.AddFormat(Error, $"[错误]");
            FormatHelper.AddFormat(ExecutingCalculateFormat, $"正在计算第{{0}}周期...");
            FormatHelper.AddFormat(CalculateFailFormat, $"第{{0}}计算失败，原因：{{1}}");
            FormatHelper.AddFormat(ThePeriodFormat, $"第{{0}}周期");
            FormatHelper.AddFormat(ThePeriodRangeFormat, $"第{{0}}-{{1}}周期");
            FormatHelper.AddFormat(CalculationTimeout, $"计算超时");
            FormatHelper.AddFormat(Adjustment, $"平差");
            // The unit words mm and % are part of the text. The caller passes plain numbers for
            // {3} and {4}.
            FormatHelper.AddFormat(OverFlowPrecentageWhileReCalFormat, $"{{0}}周期，测站{{1}}，{{2}}方向本次变化量超限大于{{3}}mm数量达{{4}}%");
            FormatHelper.AddFormat(ExecutingUpdate, $"正在更新...");
            FormatHelper.AddFormat(ExecutingSetting, $"正在设置...");
            FormatHelper.AddFormat(SettingPointMustBeChecked, $"请勾选要设置的点");
            FormatHelper.AddFormat(QueryDataCountMustLessThanFormat, $"查询数据条数不能多于{{0}}条");
            FormatHelper.AddFormat(QueryPeriodCountMustLessThanFormat, $"查询范围不能大于{{0}}个周期");
            FormatHelper.AddFormat(CannotFindReportFormat, $"没有找到【{{0}}】格式的报表");
            FormatHelper.AddFormat(ExpirationTimeFormat, $"到期时间：{{0}}");
            FormatHelper.AddFormat(ReadAuthorityErrorFormat, $"读取软件狗错误：{{0}}");
            FormatHelper.AddFormat(NoEncryptionDeviceFound, $"没有发现软件狗");
            FormatHelper.AddFormat(UseDefaultPermissions, $"使用默认限制");
            // Takes a file name in {0}. Its text tells the user that an error was not handled but
            // the program will not close.
            FormatHelper.AddFormat(ProgramErrorHappendFormat, $"程序有一个错误没有被处理，可能会影响使用，但是不会被关闭，请将{{0}}文件发送给服务人员");
            FormatHelper.AddFormat(Tips, $"提示");
            FormatHelper.AddFormat(DetermineWhetherToExit, $"是否退出？");
            // The \r\n splits the tip into a main sentence and an asterisked note about enabling
            // spare control points in the calculation parameters.
            FormatHelper.AddFormat(SpareControlPointTips, $"当使用【测方向网平差时】，如果控制点个数不够，可以使用备选控制点顶替。\r\n*需要在【计算参数】当中，设置【启用备选控制点】");
            FormatHelper.AddFormat(InitialPointTip, $"联测时，是否指定并作为近似坐标推算起始点。\r\n*近似坐标推算方向应指定，以使得每期近似坐标大致相同");
            // The five values are project, task, period, control point and a trailing detail in
            // {4}, separated by single spaces.
            FormatHelper.AddFormat(NotifyCheckAndExcludeCpFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}} 控制点:{{3}} 疑似移动，将此数据标记为【废除】 {{4}}");
            FormatHelper.AddFormat(NotifyCheckAndExcludeCpTips, $"详细请打开【数据统计模块】-【测回统计】-【不稳定点探查】");
            FormatHelper.AddFormat(NotifyNewestCycSendFailFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}}  数据发送失败 {{3}}");
            FormatHelper.AddFormat(NotifyCycCulFailFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}}  周期统计失败 {{3}}");
            FormatHelper.AddFormat(NotifyImportanceMsgFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}}   {{3}} {{4}}");
            FormatHelper.AddFormat(NotifyOneStOneChQualityOverFlowFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}} 测站:{{3}} 测回:{{4}} 测回内互差超限 {{5}}");
            // The second and third lines begin with leading spaces after \r\n, one and two
            // respectively, so the three lines do not align flush left.
            FormatHelper.AddFormat(NotifyOneStOneChQualityOverFlowDetailFormat, $"最大2C互差：{{0}} - {{1}} = {{2}}″\r\n 最大指标差互差：{{3}} - {{4}} = {{5}}″\r\n  最大盘左右平距较差：{{6}} {{7}}mm");
            FormatHelper.AddFormat(NotifyPointReadingDiffOverFlowFormat, $"项目:{{0}} 任务:{{1}} 周期:{{2}} 测站:{{3}} 测回:{{4}} 点:{{5}} 重合读数差超限 {{6}}");
            // Three values over three lines. {1} appends ″ and {2} appends mm, while {0} has no
            // unit mark, so the caller includes any unit in the first value.
            FormatHelper.AddFormat(NotifyPointReadingDiffOverFlowDetailFormat, $"最大水平角读数差：{{0}}\r\n最大天顶角读数差：{{1}}″\r\n最大平距读数差：{{2}}mm");
            FormatHelper.AddFormat(Choose, $"选择");
            FormatHelper.AddFormat(UnChoose, $"未选择");
            FormatHelper.AddFormat(All, $"全部");
            // The class-name prefix binds to this class's Period constant. Inside the class the
            // simple name already resolves to that field, so the prefix only makes the binding
            // explicit.
            FormatHelper.AddFormat(TMOSBLLCONSTR.Period, $"周期");
            FormatHelper.AddFormat(DNToLastPeriod, $"N本次变化量");
            FormatHelper.AddFormat(DEToLastPeriod, $"E本次变化量");
            FormatHelper.AddFormat(DZToLastPeriod, $"Z本次变化量");
            FormatHelper.AddFormat(DNToFirstPeriod, $"N累计变化量");
            FormatHelper.AddFormat(DEToFirstPeriod, $"E累计变化量");
            FormatHelper.AddFormat(DZToFirstPeriod, $"Z累计变化量");
            FormatHelper.AddFormat(MultiPointMultiPeriodDisplace, $"多点多周期变化量");
            FormatHelper.AddFormat(HarToLastPeriod, $"Har本次变化量");
            FormatHelper.AddFormat(HarToFirstPeriod, $"Har累计变化量");
            FormatHelper.AddFormat(VarToLastPeriod, $"Var本次变化量");
            FormatHelper.AddFormat(VarToFirstPeriod, $"Var累计变化量");
            FormatHelper.AddFormat(SdToLastPeriod, $"Sd累计变化量");
            FormatHelper.AddFormat(SdToFirstPeriod, $"Sd累计变化量");
            FormatHelper.AddFormat(Average, $"均值");
            FormatHelper.AddFormat(MultiPointMultiPeriodReadingDiff, $"多点单周期读数变化量");
            FormatHelper.AddFormat(MulPointMulCycUnionSdChart, $"多点多周期变化量&斜距联合");
            FormatHelper.AddFormat(MulPointSingleCycChart, $"多点单周期变化量");
            FormatHelper.AddFormat(DNAndSdToLastPeriod, $"N和Sd本次变化量");
            FormatHelper.AddFormat(DEAndSdToLastPeriod, $"E和Sd本次变化量");
            FormatHelper.AddFormat(DZAndSdToLastPeriod, $"Z和Sd本次变化量");
            FormatHelper.AddFormat(DNAndSdToFirstPeriod, $"N和Sd累计变化量");
            FormatHelper.AddFormat(DEAndSdToFirstPeriod, $"E和Sd累计变化量");
            FormatHelper.AddFormat(DZAndSdToFirstPeriod, $"Z和Sd累计变化量");
            FormatHelper.AddFormat(SlopeDistance, $"斜距");
            FormatHelper.AddFormat(SinglePointMulCycChart, $"单点多周期");
            FormatHelper.AddFormat(Name, $"名称");
            FormatHelper.AddFormat(PointName, $"点名");
            FormatHelper.AddFormat(HorizontalMovementChart, $"水平位移参考量");
            FormatHelper.AddFormat(WeightedMeanChart, $"加权均值");
            FormatHelper.AddFormat(ICPCnvtRadiusChart, $"ICP转换残差");
            // Takes a multiplier in {0}. An argument of 3 gives 3倍中误差, a label for a three-times
            // mean error line on a chart.
            FormatHelper.AddFormat(TimesOfMeanErrorFormat, $"{{0}}倍中误差");
            FormatHelper.AddFormat(VerticalMovementChart, $"垂直位移参考量");
            FormatHelper.AddFormat(DdZChartAreaName, $"点位间垂直距离差周期间较差");
            FormatHelper.AddFormat(DHdChartAreaName, $"点位间水平距离周期间较差");
            FormatHelper.AddFormat(DdZOverFlowPrecentAreaName, $"点位间垂直距离差周期间较差超限比例");
            FormatHelper.AddFormat(DHdOverFlowPrecentAreaName, $"点位间水平距离周期间较差超限比例");
            FormatHelper.AddFormat(Precentage, $"百分比（%）");
            FormatHelper.AddFormat(PointThisVarFormat, $"{{0}}本次变化量");
            FormatHelper.AddFormat(PointAcVarFormat, $"{{0}}累计变化量");
            FormatHelper.AddFormat(PeriodThisVarFormat, $"第{{0}}周期本次变化量");
            FormatHelper.AddFormat(PeriodAcVarFormat, $"第{{0}}周期累计变化量");
            FormatHelper.AddFormat(ZeroAngleDiff, $"归零角差值");
            FormatHelper.AddFormat(DVdChartAreaName, $"垂直距离较差");
            FormatHelper.AddFormat(ServiceHaveStarted, $"服务已开启");
            FormatHelper.AddFormat(NotHandled, $"不处理");
            FormatHelper.AddFormat(MeasureNextPeriod, $"测量下周期");
            FormatHelper.AddFormat(FinishGetInCline, $"完成仪器倾斜数据采集");
            FormatHelper.AddFormat(StartGetInCline, $"开始采集仪器倾斜数据");
            FormatHelper.AddFormat(TiltAngleTooLarge, $"仪器倾斜过大");
            FormatHelper.AddFormat(InsertToDBTimeout, $"存储到数据库超时");
            FormatHelper.AddFormat(HardWareNotIgnorableUnProcessableError, $"硬件故障或异常");
            // The last call in the constructor. A newly declared key gets display text only if a
            // matching AddFormat call is added to this body.
            FormatHelper.AddFormat(OneDirMeasureErrorOverTime, $"单方向超限次数过多");
        }
    }
}

/*
 * Sends single requests to a total station and sets up its connection for the communication
 * manager. Most request methods return HaveDisposedRes once disposed. Otherwise they hand
 * CmdManager a command together with a private reply handler, then arm a timer through
 * StartTimming whose expiry calls a timeout callback. The reply handler stops that timer, usually
 * reports TsHasResponsed, and routes the ExecuteResult to one of the public Action properties,
 * which the caller must assign before sending. Start chooses an ISendReceiveController for the
 * configured connection method, wires its state, message and ready callbacks, builds CmdManager
 * through CMDSenderFactory and only then opens the link, so every request needs Start to have run
 * first. Link break, reconnect and rebuild notices from the TCP client are passed to the
 * registered event listeners one after another.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TMOS_TsControl.Manager;
using InTheHand.Net.Sockets;
using TcpSocket.Client;
using AlveTix.GalrerenComunication.Tcp;
using AlveTix.GalrerenComunication;
using TsControlor.CMD;
using TsControl.Model;
using QuariLor;
using QuataLor.Async;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 通信管理器的抽象
    /// </summary>
    abstract public partial class TSComunicationManager : System.ComponentModel.INotifyPropertyChanged
    {
        #region 获取距离
        /// <summary>
        /// Reply handler for the distance request. The timer is stopped before dispatching so a
        /// late timeout cannot also fire. OK and NAK always return, even when their handler is
        /// unset. Every other listed code falls back to DoAfterGetSDAbnormal when its own handler
        /// is null. Example: No_Target_Found with DoAfterNoTargetFoundOnGetSD unset hits break and
        /// reaches DoAfterGetSDAbnormal with No_Target_Found.
        /// </summary>
        private void doAfter_GetSD(SDdata HVSD)
        {
            // After disposal, replies are dropped so no callback runs on a released manager.
            if (haveDisposed) return;
            StopTimming();
            SetState(FormatHelper.GetWord("TSHasResponsed"), TsState.TsHasResponsed);
            switch (HVSD.ER)
            {
                // A NAK is reported through the timeout callback, not through
                // DoAfterGetSDAbnormal.
                case ExecuteResult.NAK: DoAfterGetSDTimeOut?.Invoke(this); return;
                case ExecuteResult.OK: DoAfterGetSD?.Invoke(this, HVSD); return;
                case ExecuteResult.Inadequate_environment_conditions:
                    if (DoAfterInadequateEnvironmentConditionsOnGetSD == null) break;
                    DoAfterInadequateEnvironmentConditionsOnGetSD(this, HVSD.ER);
                    return;
                // Three different codes share one handler, and that handler receives only the
                // code, so a consumer must inspect the ExecuteResult to tell them apart.
                case ExecuteResult.Leica_No_valid_angle_measurement:
                case ExecuteResult.Leica_Angle_measurement_error:
                case ExecuteResult.Dip_Angle_Gauge:
                    if (DoAfterDip_Angle_Gauge == null) break;
                    DoAfterDip_Angle_Gauge(this, HVSD.ER);
                    return;
                case ExecuteResult.ExecutionTimeOut:
                    if (DoAfterGetSDTimeOut == null) break;
                    DoAfterGetSDTimeOut(this);
                    return;
                // All of these acquisition and EDM failures are reported as "no target" and carry
                // the whole reply.
                case ExecuteResult.Leica_ATR_Not_Available:
                case ExecuteResult.Leica_Distance_Measure_Error:
                case ExecuteResult.Leica_No_Signal_On_EDM:
                case ExecuteResult.No_Target_Found:
                case ExecuteResult.Leica_Error_In_Target_Acquisition:
                case ExecuteResult.Leica_ATR_Calibration_Failed:
                    if (DoAfterNoTargetFoundOnGetSD == null) break;
                    DoAfterNoTargetFoundOnGetSD(this, HVSD);
                    return;
                case ExecuteResult.Leica_Only_angle_measurement_valid:
                case ExecuteResult.Leica_No_distance_data_available:
                case ExecuteResult.Leica_Angle_accuracy_cannot_be_guaranteed:
                    if (DoAfterOnlyAngleMeasurementValidOnGetSD == null) break;
                    DoAfterOnlyAngleMeasurementValidOnGetSD(this, HVSD);
                    return;
                case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                    if (DoAfterWithOutFullCorrectionOnGetSD == null) break;
                    DoAfterWithOutFullCorrectionOnGetSD(this, HVSD);
                    return;
                case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed:
                    if (DoAfterAccuracyCannotBeGuaranteedOnGetSD == null) break;
                    DoAfterAccuracyCannotBeGuaranteedOnGetSD(this, HVSD);
                    return;
            }
            // Reached by any code not listed above, and by a listed code whose specific handler is
            // null.
            DoAfterGetSDAbnormal?.Invoke(this, HVSD.ER);
        }
        /// <summary>
        /// Receives only the result code, not the measurement.
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterInadequateEnvironmentConditionsOnGetSD { set; get; }
        /// <summary>
        /// 真正意义上的没有找到目标
        /// </summary>
        public Action<TSComunicationManager, AngleData> DoAfterNoTargetFoundOnGetSD { set; get; }
        /// <summary>
        /// 最理想状态的函数
        /// </summary>
        public Action<TSComunicationManager, SDdata> DoAfterGetSD { set; get; }
        /// <summary>
        /// 这种情况应该不算真正的没有找到目标，而是测量出去，但不能再ATR的电子环境里面得到反馈，边界条件距离太短
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetSDTimeOut { set; get; }
        /// <summary>
        /// Catch-all for distance results that have no more specific handler assigned.
        /// </summary>
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetSDAbnormal{ set; get; }
        public Action<TSComunicationManager, SDdata> DoAfterOnlyAngleMeasurementValidOnGetSD { set; get; }
        public Action<TSComunicationManager, SDdata> DoAfterWithOutFullCorrectionOnGetSD { set; get; }
        public Action<TSComunicationManager, SDdata> DoAfterAccuracyCannotBeGuaranteedOnGetSD { set; get; }
        #endregion 获取距离
        #region 自动放样扫描
        /// <summary>
        /// Starts a reflector pre-scan between the two angle pairs and routes each reply to
        /// onGetReflectorPreScanData. The OK path never restarts the timer, so timeOutSec (900 by
        /// default) bounds the whole scan, not the gap between points.
        /// </summary>
        protected virtual CommonExecuteResult AutoStudy(double startHar, double startVar, double finishHar, double finishVar, int timeOutSec = 900, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.ReflectorPreScan(startHar, startVar, finishHar, finishVar,
            onGetReflectorPreScanData);
            // With the default true, the timer is armed even when sending failed, so the caller
            // still gets the timeout callback. Passing false with a failed send leaves the
            // returned result as the only signal.
            if (cer.IsSuccess || startTimingEvenIfSendFail)
                //超时时间 ，超时就停止电机
                StartTimming((css) =>
                {
                    // The measurement and motor are stopped before notifying, so the instrument is
                    // not left turning after the timeout.
                    StopMeasureAndMotor();
                    DoAfetAutoStudyTimeOut?.Invoke(this);
                }, timeOutSec);
                // The send result is returned whether or not the timer was armed.
                return cer;
        }
        /// <summary>
        /// Called once per reply while the scan runs. Codes not listed below are ignored, and the
        /// timer keeps running for them.
        /// </summary>
        protected void onGetReflectorPreScanData(AngleData HVSD)
        {
            if (haveDisposed) return;
            switch (HVSD.ER)
            {
                // Point data is forwarded without touching the timer, because the scan continues.
                case ExecuteResult.OK:
                    DoAfterGetAutoStudyPointData?.Invoke(this, HVSD);
                    break;
                case ExecuteResult.NAK:
                    // A NAK ends the scan only when CmdManager reports that the last command was
                    // an instrument command. Otherwise it is ignored and the scan timeout stays
                    // armed.
                    if (CmdManager.IsLastCmdIsTsCmd)
                    {
                        StopTimming();
                        DoAfterNAKOnAutoStudy?.Invoke(this);
                    }
                    break;
                // Both end-of-scan codes stop the timer and are reported the same way, as a
                // finished scan.
                case ExecuteResult.AutoStudy_Point_Out_Of_Pack:
                case ExecuteResult.AutoStudy_Complete:
                    StopTimming();
                    DoAfetAutoStudyFinish?.Invoke(this);
                    break;
            }
        }
        /// <summary>
        /// These hooks are protected, so only this class and derived classes can subscribe to
        /// pre-scan results.
        /// </summary>
        protected Action<TSComunicationManager,AngleData> DoAfterGetAutoStudyPointData { set; get; }
        protected Action<TSComunicationManager> DoAfetAutoStudyFinish { set; get; }
        protected Action<TSComunicationManager> DoAfetAutoStudyTimeOut { set; get; }
        protected Action<TSComunicationManager> DoAfterNAKOnAutoStudy { set; get; }
        #endregion
        #region GetAngle
        /// <summary>
        /// Requests the horizontal and vertical angles. DoAfterGetAngleTimeOut is used both as the
        /// timer callback and as the NAK handler.
        /// </summary>
        public CommonExecuteResult GetAngle(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetHVAngle(doAfter_GetAngle);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
                StartTimming(DoAfterGetAngleTimeOut);
                return cer;
        }
        
        /// <summary>
        /// Dispatches in the same way as doAfter_GetSD. Here both correction and accuracy warnings
        /// share DoAfterWithOutFullCorrectionOnGetAngle. Any unlisted code, or a listed one whose
        /// handler is null, falls to DoAfterGetAngleAbnormal.
        /// </summary>
        private void doAfter_GetAngle(AngleData HVar)
        {
            if (haveDisposed) return;
            StopTimming();
            SetState(FormatHelper.GetWord("TSHasResponsed"), TsState.TsHasResponsed);
            switch (HVar.ER)
            {
                case ExecuteResult.NAK: DoAfterGetAngleTimeOut?.Invoke(this); return;
                case ExecuteResult.OK: DoAfterGetAngle?.Invoke(this, HVar); return;
                case ExecuteResult.Dip_Angle_Gauge:
                    if (DoAfterDip_Angle_Gauge == null) break;
                    DoAfterDip_Angle_Gauge(this, HVar.ER);
                    return;
                case ExecuteResult.Leica_Measurement_Without_Full_Correction:
                case ExecuteResult.Leica_Accuracy_Cannot_Be_Guaranteed:
                    if (DoAfterWithOutFullCorrectionOnGetAngle == null) break;
                    DoAfterWithOutFullCorrectionOnGetAngle(this, HVar);
                    return;
            }
            DoAfterGetAngleAbnormal?.Invoke(this,HVar.ER);
        }
        public Action<TSComunicationManager, AngleData> DoAfterGetAngle { set; get; }
        public Action<TSComunicationManager> DoAfterGetAngleTimeOut { set; get; }
        public Action<TSComunicationManager,ExecuteResult> DoAfterGetAngleAbnormal { set; get; }
        public Action<TSComunicationManager, AngleData> DoAfterWithOutFullCorrectionOnGetAngle { set; get; }
        #endregion
        #region 获取信息
        /// <summary>
        /// Asks for the instrument ID. Timeouts go to doAfterGetInstrumentIDTimeOut, which may
        /// resend before giving up.
        /// </summary>
        public CommonExecuteResult GetInstrumentID(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetInstrumentID(getInstrumentID);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                // The retry counter is reset for each fresh request so earlier attempts do not
                // reduce the retries allowed.
                getInstrumentIDTimes = 0;
                StartTimming(doAfterGetInstrumentIDTimeOut);
            }
            return cer;
        }
        /// <summary>
        /// InstrumentID is stored before the callback runs, so the handler can already read the
        /// property.
        /// </summary>
        private void getInstrumentID(string ID)
        {
            if (haveDisposed) return;
            this.InstrumentID = ID;
            SetState(FormatHelper.GetWord("TSHasResponsed"), TsState.TsHasResponsed);
            StopTimming();
            DoAfterGetInstrumentID?.Invoke(this, ID);
        }
        /// <summary>
        /// Each expiry increments the counter and resends while it stays below 4. Trace: the first
        /// send times out giving 1 and a resend, then 2 and a resend, then 3 and a resend; the
        /// fourth expiry gives 4 and reports the timeout. That is one send plus three retries.
        /// </summary>
        private void doAfterGetInstrumentIDTimeOut(TSComunicationManager CSS)
        {
            if (haveDisposed) return;
            getInstrumentIDTimes++;
            // Retries happen only when a success listener is assigned. Without one, the first
            // expiry reports the timeout straight away.
            if (getInstrumentIDTimes<4 && DoAfterGetInstrumentID != null)
            {
                // If the resend cannot even be sent, the timeout is reported at once instead of
                // arming another timer.
                if (CmdManager.GetInstrumentID(getInstrumentID).IsSuccess)
                    StartTimming(doAfterGetInstrumentIDTimeOut);
                else
                    DoAfterGetInstrumentIDTimeOut?.Invoke(this);
            }
            else
                DoAfterGetInstrumentIDTimeOut?.Invoke(this);
        }
        public Action<TSComunicationManager,String> DoAfterGetInstrumentID { get; set; }
        public Action<TSComunicationManager> DoAfterGetInstrumentIDTimeOut { set; get; }
        #endregion
        #region 斜距盒补偿接口
        /// <summary>
        /// 这个函数是获取斜距盒开关状态
        /// </summary>
        public CommonExecuteResult GetInclineSwitch(bool startTimingEvenIfSendFail = true)
        {
            // Reads whether the switch is on. The reply goes to doAfterGetInclineSwitch and the
            // timer calls DoAfterGetInclineSwitchTimeOut directly.
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetInclineSwitch(doAfterGetInclineSwitch);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                getInstrumentIDTimes = 0;
                StartTimming(DoAfterGetInclineSwitchTimeOut);
            }
            return cer;
        }
        /// <summary>
        /// Converts the ON_OFF_TYPE reply to a bool, true only for ON. Any non-OK result goes to
        /// the abnormal callback. Unlike the angle handlers, this one does not call SetState.
        /// </summary>
        private void doAfterGetInclineSwitch(GetInclineSwitchResult getAngSwitchResult)
        {

            if (haveDisposed) return;
            StopTimming();
            if (getAngSwitchResult.SR == ExecuteResult.OK)
                DoAfterGetInclineSwitch?.Invoke(this, getAngSwitchResult.ON_OFF_TYPE == ON_OFF_TYPE.ON);
            else
                DoAfterGetInclineSwitchAbnormal?.Invoke(this, getAngSwitchResult.SR);

        }
        /// <summary>
        /// Called directly by the timer, so it receives the manager that StartTimming passes to it.
        /// </summary>
        public Action<TSComunicationManager> DoAfterGetInclineSwitchTimeOut { get; set; }
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetInclineSwitchAbnormal { get; set; }
        public Action<TSComunicationManager, bool> DoAfterGetInclineSwitch { get; set; }


        public Action<TSComunicationManager, ExecuteResult> DoAfterSetInclineSwitchAbnormal { set; get; }
        public Action<TSComunicationManager> DoAfterSetInclineSwitchTimeOut { set; get; }
        public Action<TSComunicationManager> DoAfterSetInclineSwitchSuccess { set; get; }
        /// <summary>
        /// 设置斜距盒开关
        /// </summary>
        public CommonExecuteResult SetInclineSwitch(bool on, bool startTimingEvenIfSendFail = true)
        {
            // The bool is passed through to CmdManager, and the OK or failure reply arrives in
            // doAfterSetInclineSwitch.
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.SetInclineSwitch(on, doAfterSetInclineSwitch);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                getInstrumentIDTimes = 0;
                StartTimming(DoAfterSetInclineSwitchTimeOut);
            }
            return cer;
        }

        /// <summary>
        /// A result of OK means success. Every other code, including NAK, goes to
        /// DoAfterSetInclineSwitchAbnormal.
        /// </summary>
        private void doAfterSetInclineSwitch(ExecuteResult getAngSwitchResult)
        {
            if (haveDisposed) return;
            StopTimming();
            if (getAngSwitchResult == ExecuteResult.OK)
                DoAfterSetInclineSwitchSuccess?.Invoke(this);
            else
                DoAfterSetInclineSwitchAbnormal?.Invoke(this, getAngSwitchResult);
        }
        #endregion
        #region 获取仪器类型
        /// <summary>
        /// The retry counter is reset before sending, even when the send fails and no timer is
        /// armed. Retries then follow the same four-attempt pattern as the instrument ID.
        /// </summary>
        public CommonExecuteResult GetInstrumentName(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetInstrumentName(getInstrumentName);
            getInstrumentTypeTimes = 0;
            if (cer.IsSuccess || startTimingEvenIfSendFail)
                StartTimming(doAfterGetInstrumentNameTimeOut);
            return cer;
        }

        /// <summary>
        /// Only set from an instrument-name reply, and null until one arrives.
        /// </summary>
        public string TsName { get; private set; }

        private void getInstrumentName(string instrumentName)
        {
            if (haveDisposed) return;
            this.TsName = instrumentName;
            SetState(FormatHelper.GetWord("TSHasResponsed"), TsState.TsHasResponsed);
            StopTimming();
            DoAfterGetInstrumentName?.Invoke(this, instrumentName);
        }
        /// <summary>
        /// Resends while the counter is below 4 and a success listener exists. Otherwise, or when a
        /// resend fails to go out, DoAfterGetInstrumentNameTimeOut is reported.
        /// </summary>
        private void doAfterGetInstrumentNameTimeOut(TSComunicationManager CSS)
        {
            if (haveDisposed) return;
            getInstrumentTypeTimes++;

            if (getInstrumentTypeTimes < 4 && DoAfterGetInstrumentName != null)
            {
                if (CmdManager.GetInstrumentName(getInstrumentName).IsSuccess)
                    StartTimming(doAfterGetInstrumentNameTimeOut);
                else
                    DoAfterGetInstrumentNameTimeOut?.Invoke(this);
            }
            else
                DoAfterGetInstrumentNameTimeOut?.Invoke(this);
        }
        public Action<TSComunicationManager, string> DoAfterGetInstrumentName { set; get; }
        public Action<TSComunicationManager> DoAfterGetInstrumentNameTimeOut { set; get; }
        #endregion
        #region 获取仪器温度和湿度
        /// <summary>
        /// Reads temperature and pressure. The reply goes to doAfterGetTemperatureAndPressure and
        /// the timer calls DoAfterGetTemperatureAndPressureTimeOut.
        /// </summary>
        public CommonExecuteResult GetInstrmentTempAndPress(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetTemperatureAndPressure(doAfterGetTemperatureAndPressure);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                getInstrumentTypeTimes = 0;
                StartTimming(DoAfterGetTemperatureAndPressureTimeOut);
            }
            return cer;
        }
        /// <summary>
        /// The full result object is delivered only on OK. Otherwise just the code is passed on.
        /// </summary>
        private void doAfterGetTemperatureAndPressure(TemperatureAndPressureResult res)
        {
            if (haveDisposed) return;

            StopTimming();
            if (res.ExecuteResult == ExecuteResult.OK)
                DoAfterGetTemperatureAndPressure?.Invoke(this, res);
            else
                DoAfterGetTemperatureAndPressureAbnormal?.Invoke(this, res.ExecuteResult);
        }
        public Action<TSComunicationManager, TemperatureAndPressureResult> DoAfterGetTemperatureAndPressure { set; get; }
        public Action<TSComunicationManager, ExecuteResult> DoAfterGetTemperatureAndPressureAbnormal { set; get; }
        public Action<TSComunicationManager> DoAfterGetTemperatureAndPressureTimeOut { set; get; }
        #endregion
        #region 设定温度和湿度
        /// <summary>
        /// Unlike the other requests, this uses no callbacks and no timer. It returns a
        /// CancelableOperation from CmdManager, bounded by Instrument.ReceiveTimeOutMs.
        /// </summary>
        public CancelableOperation<TSExecuteResult<TempPressure>> SetInstrmentTempAndPress(double temperature, double pressure)
        {
            if (haveDisposed)
            {
                // When disposed, an operation that yields CONNECT_BREAK_RESULT is built and
                // recorded as CurrentOperating, so callers always get an operation object to
                // await.
                var co = new CancelableOperation<TSExecuteResult<TempPressure>>(_ => CommonExecuteResultEx.ToResult<TSExecuteResult<TempPressure>>(TSExecuteResult<TempPressure>.CONNECT_BREAK_RESULT));
                CurrentOperating = co;
                return co;
            }
            return CmdManager.SetTemperatureAndPressure(temperature, pressure, Instrument.ReceiveTimeOutMs);
        }
        #endregion
        #region 设置反复读取次数
        /// <summary>
        /// 设置距离测量时阻塞测量读取的次数
        /// </summary>
        /// <param name="times"></param>
        /// <returns></returns>
        public CommonExecuteResult SetSdReadingTimes(int times)
        {
            // There is no disposed or null check here, so this must only be called after Start has
            // created CmdManager.
            return CmdManager.SetSdReadingTime(times);
        }
        #endregion
        #region 设置ATR读取速率
        public CommonExecuteResult SetTuringSpeed(int Speed)
        {
            if (haveDisposed) return HaveDisposedRes;
            // CmdManager is null until Start builds it, so a call made too early returns an error
            // result instead of throwing.
            if (CmdManager==null) return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Initialization_incomplete_unable_to_set_rotation_speed")));
            return CmdManager.SetTuringSpeed(Speed);
        }
        #endregion
        #region 设置搜索范围
        /// <summary>
        /// 设置KD轴旋转角度
        /// </summary>
        /// <param name="Hz">单位（度）</param>
        /// <param name="Hv">单位（度）</param>
        public CommonExecuteResult SetSearchRange(double Hz, double Hv)
        {
            if (haveDisposed) return HaveDisposedRes;
            // Hz and Hv are in degrees, as documented above. The timer is armed unconditionally,
            // even when sending failed, because this method has no startTimingEvenIfSendFail
            // switch.
            CommonExecuteResult res = CmdManager.SetSearchRange(Hz, Hv, doAfterSetSearchRange);
            StartTimming(DoAfterSetSearchRangeTimeOut);
            return res;
        }
        private void doAfterSetSearchRange(ExecuteResult res)
        {
            if (haveDisposed) return;
            StopTimming();
            if (res == ExecuteResult.OK)
                DoAfterSetSearchRangeSuccess?.Invoke(this);
            else
                DoAfterSetSearchRangeAbnormal?.Invoke(this, res);
        }

        public Action<TSComunicationManager> DoAfterSetSearchRangeSuccess { set; get; }
        public Action<TSComunicationManager, ExecuteResult> DoAfterSetSearchRangeAbnormal { set; get; }
        public Action<TSComunicationManager> DoAfterSetSearchRangeTimeOut { set; get; }
        #endregion 设置搜索范围
        #region 自定义与棱镜操作相关的接口
        #region 获取棱镜常数
        /// <summary>
        /// The reply handler is inline. It checks disposal again because the reply may arrive after
        /// the manager was disposed.
        /// </summary>
        public CommonExecuteResult GetPrismConst(bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            var cer= CmdManager.GetRefectorConst(prismConst =>
            {
                if (haveDisposed) return;
                StopTimming();
                DoAfterGetPrismConst?.Invoke(prismConst);
            });
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                getInstrumentTypeTimes = 0;
                StartTimming(DoAfterGetPrismConstTimeOut);
            }
            return cer;
        }
        /// <summary>
        /// Receives only the constant, not the manager, unlike the other success callbacks.
        /// </summary>
        public Action<double> DoAfterGetPrismConst { set; get; }

        public Action<TSComunicationManager> DoAfterGetPrismConstTimeOut { set; get; }
        #endregion 获取棱镜常数
        #endregion 自定义与棱镜操作相关的属性
        #region 设置仪器站点信息
        public Action<TSComunicationManager, ExecuteResult> DoAfterSetInstrumentNEZHAbnormal { get; set; }
        public Action<TSComunicationManager> DoAfterSetInstrumentNEZHTimeOut { get; set; }
        public Action<TSComunicationManager> DoAfterSetInstrumentSuccess { get; set; }
        /// <summary>
        /// Sends the station coordinates n, e, z and height h to the instrument. The reply goes to
        /// doAfterSetStationNEZH, and the timer calls DoAfterSetInstrumentNEZHTimeOut.
        /// </summary>
        public CommonExecuteResult SetInstrumentNEZH(double n, double e, double z, double h, bool startTimingEvenIfSendFail = true)
        {
            if (haveDisposed) return HaveDisposedRes;
            CommonExecuteResult cer = CmdManager.SetStationNEZ(n, e, z, h, doAfterSetStationNEZH);
            if (cer.IsSuccess || startTimingEvenIfSendFail)
            {
                StartTimming(DoAfterSetInstrumentNEZHTimeOut);
            }
            return cer;
        }
        private void doAfterSetStationNEZH(ExecuteResult res)
        {
            if (haveDisposed) return;

            StopTimming();
            if (res == ExecuteResult.OK)
                DoAfterSetInstrumentSuccess?.Invoke(this);
            else
                DoAfterSetInstrumentNEZHAbnormal?.Invoke(this, res);
        }
        #endregion
        #region 获取棱镜坐标
        public Action<string, Coordinate, ReflectorDefine, ExecuteResult> DoAfetGetPrismCoordiante { get; set; }
        /// <summary>
        /// Delegates directly to CmdManager without a disposal check or a timer. The callback
        /// passed is whatever DoAfetGetPrismCoordiante holds at the time of the call, and
        /// escapeTime (60000 by default) is passed through unchanged.
        /// </summary>
        public CommonExecuteResult GetPrismCoordiante(string name, ReflectorDefine reflectorDefine, int escapeTime = 60000)
        {
            return CmdManager.GetPrismCoordiante(name, reflectorDefine, escapeTime, DoAfetGetPrismCoordiante);
        }

        #endregion

        /// <summary>
        /// Must be assigned before Start when the connection method is AllavoService, because Start
        /// asks it for the controller.
        /// </summary>
        public IAllavoTsProvider AllavoTsProvider { get; set; }
        #region 属性相关
        /// <summary>
        /// 当前通信控制器
        /// </summary>
        public ISendReceiveController SendReceiveController { get; protected set; }


        /// <summary>
        /// Updated only through the ATRStateChanged listener registered in Start. Each set raises
        /// PropertyChanged with "IsATROpen".
        /// </summary>
        public bool IsATROpen
        {
            get => isATROpen;
            private set
            {
                isATROpen = value;
                risPropertyChanged("IsATROpen");
            }
        }

        #endregion 属性相关
        #region 方法

        /// <summary>
        /// Creates the transport for Instrument.Connect_METHOD and then calls the protected Start
        /// overload. Every refusal comes back as a CommonExecuteResult carrying an exception, not
        /// as a thrown exception.
        /// </summary>
        public virtual CommonExecuteResult Start()
        {
            // Refused while an earlier connection has not been released.
            if (haveStarted)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("The_instrument_has_been_connected_but_not_released")));
            // Cleared first so a controller from an earlier run is never reused when creation
            // fails or the method is unsupported.
            SendReceiveController = null;
            switch (Instrument.Connect_METHOD)
            {
                case ConnectMethod.TcpClient:
                    SendReceiveController = GetTcpClient();
                    break;
                case ConnectMethod.TcpServer:
                    SendReceiveController = GetServer();
                    break;
                case ConnectMethod.Bluetooth:
                    // Bluetooth needs a device chosen beforehand. Without one, Start returns an
                    // error before creating any controller.
                    if (BluetoothDeviceInfo == null)
                    {
                        return new CommonExecuteResult(new Exception(FormatHelper.GetWord("BluetoothSelectManualPlease8BBE5907")));
                    }
                    SendReceiveController = GetBluetoothManager();
                    break;
                case ConnectMethod.COM:
                    SendReceiveController = GetComManager();
                    break;
                case ConnectMethod.AllavoService:
                    SendReceiveController = AllavoTsProvider.ProvideAllavoTs();
                    break;
                default:
                    return new CommonExecuteResult(new Exception(FormatHelper.GetWord("This_connection_method_is_not_supported")));
            }
            return Start(SendReceiveController, Instrument.InstrumentType, Instrument);
        }
        /// <summary>
        /// The order here matters. Callbacks are wired, CmdManager is built and the ATR listener is
        /// registered before sendReceiveController.Start opens the link, so early traffic already
        /// has handlers in place.
        /// </summary>
        protected CommonExecuteResult Start(ISendReceiveController sendReceiveController, InstrumentType instrumentType, BaseInstrument tsPowerSetting)
        {
            CommonInitial(sendReceiveController);
            CommonExecuteResult cer = new CommonExecuteResult();
            if (haveStarted)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("The_instrument_has_been_connected_but_not_released"));
                return cer;
            }
            // The started flag is set before the controller null check, so once set, later Start
            // calls are refused until the connection is released.
            haveStarted = true;
            if (sendReceiveController == null)
            {
                cer.InnerException = new Exception(FormatHelper.GetWord("Internal_error_PortStatus_Manager_cannot_be_null"));
                return cer;
            }
            // The command sender is chosen by instrument type and bound to this controller and the
            // instrument settings.
            CmdManager = CMDSenderFactory.GetCmdSender(instrumentType, sendReceiveController, tsPowerSetting);
            CmdManager.SetCmdLogReceiveCallBack(CmdManager_OnCmdReceiveCallBack);

            CmdManager.ATRStateChanged = new Action<bool>(isATROpen => { IsATROpen = isATROpen; });//注册ATR状态改变监听
            return sendReceiveController.Start();
        }

        /// <summary>
        /// Any logged command marks the connection as normal and is shown. The log is freed right
        /// after, so it must not be kept beyond this call.
        /// </summary>
        private void CmdManager_OnCmdReceiveCallBack(CmdLog log)
        {
            TsState = TsState.CnnIsNormal;
            DisMsg(log.Log, log.IsTsCmd);
            log.Free();
        }

        /// <summary>
        /// 设置ISendReceiveController通信类必要的事件订阅回调
        /// </summary>
        /// <param name="comm"></param>
        [Description("设置ISendReceiveController通信类必要的事件订阅回调")]
        protected void CommonInitial(ISendReceiveController comm)
        {
            // Copies the controller's current state at once, so the manager's state is right
            // before any change event arrives.
            SetState(comm.State, comm.StateCode);
            comm.MsgBroadCast = (string msg, ICommunicator s, bool IsDebugInfo) => { DisMsg(msg, IsDebugInfo); };
            comm.PropertyChanged += (o, s) =>
            {
                switch (s.PropertyName)
                {
                    // The handler reads from the SendReceiveController property rather than from
                    // comm, which assumes both are the same object, as Start ensures by assigning
                    // the property first.
                    case nameof(comm.InterfaceInfo):
                        InterfaceInfo = SendReceiveController.InterfaceInfo; break;
                    case nameof(comm.State):
                        SetState(SendReceiveController.State, SendReceiveController.StateCode); break;
                }
            };
            comm.ReadyForConnetInstrEvent =async (ISendReceiveController css) =>
            {
                IsConnected = true;
                // The handler is copied to a local first, so a concurrent unsubscribe between the
                // null check and the call cannot leave it null.
                var readyHandler = ReadyForConnetInstrEvent;
                if (readyHandler != null)
                    await readyHandler(this);
            };
        }
        /// <summary>
        /// 设置TCPClient连接
        /// 此连接为客户端连接
        /// </summary>
        /// <returns></returns>
        private VELVIVIKTcpClient GetTcpClient()
        {
            // Records the server IP and port as the interface description shown to users.
            InterfaceInfo = $"{FormatHelper.GetWord("Server")}:{Instrument.RemoteIP}:{Instrument.RemotePort}";
            VELVIVIKTcpClient tsClient = new VELVIVIKTcpClient(Instrument.RemoteIP, Instrument.RemotePort, Instrument.TimeRefresh);
            tsClient.MsgBroadCast = (string sender, ICommunicator msg, bool _) =>
            {
                DisMsg(sender, true);
            };
            // A dropped link marks the manager as disconnected and tells every listener. A
            // reconnect does the reverse.
            tsClient.ConnectSeverBreakEvent = async (t) => { IsConnected = false; await onLinkBreak(); };
            tsClient.ReconnectServerEvent = async (s) => { IsConnected = true; await onReLink(); };

            // A disconnect started by the client is reported to listeners as an active rebuild of
            // the connection.
            tsClient.OnInitiativeDisConnectClient = async (VELVIVIKTcpClient s, DisConnectClientArgs e) =>
            {
                await onActiveReBuildConnection(e);
            };
            return tsClient;
        }

        private async Task onLinkBreak()
        {
            // The listeners are copied to an array so a listener may add or remove listeners
            // during the loop without breaking iteration.
            var ls = eventListeners.ToArray();
            foreach (var l in ls)
            {
                // Listeners are awaited one at a time, so a slow listener delays the ones after
                // it.
                await l.OnConnectEvent(TsConnectEvent.LinkBreak);
            }
        }
        private async Task onReLink()
        {
            var ls = eventListeners.ToArray();
            foreach (var l in ls)
            {
                await l.OnConnectEvent(TsConnectEvent.ReLink);
            }
        }
        /// <summary>
        /// Uses the same pattern as onLinkBreak, passing the disconnect arguments along with the
        /// ReBuildConnection event.
        /// </summary>
        private async Task onReBuildConnection(DisConnectArgs e)
        {
            var ls = eventListeners.ToArray();
            foreach (var l in ls)
            {
                await l.OnConnectEvent(TsConnectEvent.ReBuildConnection, e);
            }
        }
        private async Task onActiveReBuildConnection(DisConnectArgs e)
        {
            var ls = eventListeners.ToArray();
            foreach (var l in ls)
            {
                await l.OnConnectEvent(TsConnectEvent.OnActiveReBuildConnection, e);
            }
        }
        #endregion
    }
}

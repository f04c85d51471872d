/*
 * Runs single test commands against a surveying instrument and its attached sensors, and reports
 * each outcome as a broadcast text message. Nearly every public method first returns silently when
 * CSS is null. Most commands then ask CSS, or its rain, wind or cover provider, for an operation
 * object. They usually register it through the CurrentOperating setter, await Start, and turn the
 * result into text via FormatHelper and risMsgBroadCast. Registering a new operation disposes the
 * previous one, so only the latest one stays reachable for Stop and Dispose. Temperature and
 * Pressure keep the last values read from the instrument, and the tracking test streams results
 * through two callback properties instead of messages.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using TsControlor;
using TsControlor.CMD;
using CMD = TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControl.Manager.WindSpeedProvider;
using TMOS_DAL;
using TMOS_TsControl.Manager.RainGauge;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 测试工具类
    /// </summary>
    public class TextingToolBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// 用户全部站点
        /// </summary>
        TMOSTS cSS;
        /// <summary>
        /// full site information
        /// </summary>
        public TMOSTS CSS
        {
            get { return cSS; }
            set
            {
                // Only the reference is replaced, with no check, so assigning null turns every
                // command method into a silent no-op. An operation already running on the previous
                // station stays in currentOperating.
                cSS = value;
            }
        }
        /// <summary>
        /// Get distance measurement test
        /// </summary>
        /// <returns></returns>
        public async Task GetSd()
        {
            // The early return on a null station gives the caller no message at all; the same
            // guard opens every command below.
            if (CSS == null) return;
            using (var opt = CSS.GetRichSdAsync(true))
            {
                // Registering before Start lets Stop, Dispose or the next command dispose this
                // measurement while it is still being awaited.
                CurrentOperating = opt;
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    SDdata sd = res.Content;
                    // The call can succeed while the instrument itself reports a measurement
                    // error, so the result code inside the data is checked separately from
                    // IsSuccess.
                    if (sd.ER == CMD.ExecuteResult.CorrectForAll)
                    {
                        // Three lines are joined by CRLF: horizontal angle, vertical angle, and
                        // slope distance with four decimals. For example, an SD of 12.3456789 is
                        // shown as 12.3457.
                        risMsgBroadCast(string.Join("\r\n",
                        FormatHelper.GetFormatString("HarFormat", FormatHelper.DegreeAngToStringAng(sd.Har)),
                        FormatHelper.GetFormatString("VarFormat", FormatHelper.DegreeAngToStringAng(sd.Var)),
                        FormatHelper.GetFormatString("SdFormat", sd.SD.ToString("F4"))));
                    }
                    else
                    {

                        // For an instrument-side error, the result code is expanded to its full
                        // explanation text instead of showing measurement values.
                        risMsgBroadCast(CMD.ExecuteResultToString.ToFullExplainString(sd.ER));
                    }
                }
                else
                {
                    // At operation level, the error text carried by the result is broadcast
                    // unchanged.
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Handle angle measurement
        /// </summary>
        /// <returns></returns>
        public async Task GetAngle()
        {
            if (CSS == null) return;
            using (var opt = CSS.GetAngleAsync())
            {
                CurrentOperating = opt;
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    // The content is cast explicitly to AngleData. An unexpected content type
                    // would throw InvalidCastException out of this method, since there is no try
                    // block here.
                    var sd = (AngleData)res.Content;
                    if (sd.ER == CMD.ExecuteResult.CorrectForAll)
                    {
                        // Same two-line layout as GetSd, without the distance line.
                        risMsgBroadCast(string.Join("\r\n",
                            FormatHelper.GetFormatString("HarFormat", FormatHelper.DegreeAngToStringAng(sd.Har)),
                            FormatHelper.GetFormatString("VarFormat", FormatHelper.DegreeAngToStringAng(sd.Var))));
                    }
                    else
                    {
                        risMsgBroadCast(CMD.ExecuteResultToString.ToFullExplainString(sd.ER));
                    }
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Read temperature and pressure
        /// </summary>
        /// <returns></returns>
        public async Task GetTemperatureAndPressure()
        {
            if (CSS == null) return;
            using (var opt = CSS.GetInstrmentTempAndPressAsync())
            {
                CurrentOperating = opt;
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    var args = res.Content;
                    // The message and both cached properties come from the same reading; the
                    // message is sent before the properties change.
                    risMsgBroadCast(FormatHelper.GetFormatString("CurrentTemperatureAndPressureFormat", args.Temperature, args.Pressure));
                    // The values read here replace the initial 20 and 1013 held in the backing
                    // fields below.
                    Temperature = args.Temperature;
                    Pressure = args.Pressure;
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Search for a prism
        /// </summary>
        /// <returns></returns>
        public async Task Search()
        {
            if (CSS == null) return;
            using (var opt = CSS.FineAdjustAsync())
            {
                CurrentOperating = opt;
                // Unlike most commands here, exceptions thrown while starting or awaiting are
                // caught and broadcast, so the awaiting caller never sees them.
                try
                {
                    var res = await opt.Start();
                    if (res.IsSuccess)
                    {
                        // Here the content itself is the instrument's result code, not a data
                        // object.
                        if (res.Content == CMD.ExecuteResult.CorrectForAll)
                        {
                            risMsgBroadCast(FormatHelper.GetWord("TargetFound"));
                        }
                        else
                        {
                            risMsgBroadCast(CMD.ExecuteResultToString.ToFullExplainString(res.Content));
                        }
                    }
                    else
                    {
                        risMsgBroadCast(res.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {

                    risMsgBroadCast(ex.Message);
                }
            }
        }
        /// <summary>
        /// set automatic target recognition
        /// </summary>
        /// <param name="isOpen">Determine whether to enable</param>
        /// <returns></returns>
        public async Task SetATR(bool isOpen)
        {
            if (CSS == null) return;
            // The bool is mapped to the instrument's ON/OFF enum value.
            using (var opt = CSS.SetUserAtrStateAsync(isOpen ? CMD.ON_OFF_TYPE.ON : CMD.ON_OFF_TYPE.OFF))
            {
                CurrentOperating = opt;
                try
                {
                    var res = await opt.Start();
                    if (res.IsSuccess)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("ATRIsOpened"));
                    }
                    else
                    {
                        risMsgBroadCast(res.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {

                    risMsgBroadCast(ex.Message);
                }
            }
        }
        /// <summary>
        /// Set a specific vertical angle
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public async Task SetAngle(double angle)
        {
            if (CSS == null) return;
            // This method does not register the operation, so Stop and Dispose cannot reach it.
            using (var opt = CSS.SetAngleAsync(angle))
            {
                var res = await opt.Start();
                // Success is silent; only a failed result produces a message.
                if (!res.IsSuccess)
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Turn to the specified horizontal and vertical angles
        /// </summary>
        /// <returns></returns>
        public async Task TurnToPostion(string Har,string Var)
        {
            if (CSS == null) return;
            double har=0,var=0;
            // The && short-circuits, so if Har fails to parse, Var is never parsed. Either parse
            // failure ends the method without any message or instrument call.
            if (FormatHelper.TryPaseAngleDouble(Har, out har) && FormatHelper.TryPaseAngleDouble(Var, out var))
            {
                using (var opt = CSS.TurnPositionAsync(har, var))
                {
                    CurrentOperating = opt;
                    var res = await opt.Start();
                    if (res.IsSuccess)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                    }
                    else
                    {
                        risMsgBroadCast(res.ErrorMessage);
                    }
                }
            }
            
        }


        /// <summary>
        /// Reports a result code as an abnormal-measurement message, then calls MaskSignal on the
        /// manager that was passed in. The parameter named CSS hides the property of the same name
        /// inside this method.
        /// </summary>
        void doAfterDip_Angle_Gauge(TsControlor.Manager.TSComunicationManager CSS, CMD.ExecuteResult SR)
        {
            if (CSS == null) return;
            risMsgBroadCast(FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", CMD.ExecuteResultToString.ToFullExplainString(SR)));
            CSS.MaskSignal();
        }

        /// <summary>
        /// Get angle test
        /// </summary>
        public event Action<AngleData> OnGetAngle;
        /// <summary>
        /// read rain volume
        /// </summary>
        /// <returns></returns>
        public async Task ReadRainFall()
        {
            if (CSS == null) return;
            // A station without a rain sensor gets an explicit message, unlike the silent return
            // used for a null station.
            if (CSS.RainFallProvider == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("No_rain_sensor_configured"));
                return;
            }
            // Apply runs the lambda on the new operation and hands that object back, so it is
            // registered as current and still disposed when the using block ends.
            using (var opt = CSS.RainFallProvider.GetValueAsync(30000)
                .Apply(it => CurrentOperating = it)
                )
            {
                var res = await opt.Start();

                // An outer cancel counts as failure even when IsSuccess is true. For example,
                // IsSuccess true with IsOutterCancel true still takes this branch and reports the
                // error text.
                if (!res.IsSuccess || res.IsOutterCancel)
                {
                    risMsgBroadCast(FormatHelper.GetWord("RainfallFailedGetFormat", res.ErrorMessage));
                }
                else
                {
                    // Content.Value is read only on this branch, where the result succeeded and
                    // was not cancelled from outside.
                    risMsgBroadCast(FormatHelper.GetWord("GetRainFallSuccessFormat", res.Content.Value));
                }
            }
        }
        /// <summary>
        /// read wind speed
        /// </summary>
        /// <returns></returns>
        public async Task ReadWindSpeed()
        {
            if (CSS == null) return;
            if (CSS.WindSpeedProvider == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("No_wind_speed_sensor_configured"));
                return;
            }
            using (var opt = CSS.WindSpeedProvider.GetValueAsync(30000)
                .Apply(it => CurrentOperating = it)
                )
            {
                var res = await opt.Start();

                // Same rule as for rainfall: an outer cancel is reported as failure regardless of
                // IsSuccess.
                if (!res.IsSuccess || res.IsOutterCancel)
                {
                    risMsgBroadCast(FormatHelper.GetWord("FailedGetWindSpeedFormat", res.ErrorMessage));
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetWord("Successfully_obtained_wind_speed_format", res.Content.Value));
                }
            }
        }

        /// <summary>
        /// Works like doAfterDip_Angle_Gauge, but takes the result code from the measurement data's
        /// ER field.
        /// </summary>
        void doAfterAbnormalOnGetSD(TsControlor.Manager.TSComunicationManager CSS, SDdata sd)
        {
            if (CSS == null) return;
            risMsgBroadCast(FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", CMD.ExecuteResultToString.ToFullExplainString(sd.ER)));
            CSS.MaskSignal();
        }
        /// <summary>
        /// Set search range
        /// </summary>
        /// <param name="harRange"></param>
        /// <param name="varRange"></param>
        /// <returns></returns>
        public async Task SetSearchRange(double harRange, double varRange)
        {
            if (CSS == null) return;
            using (var opt = CSS.SetSearchRangeAsync(harRange, varRange)
                .Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    // The new ranges are stored on the instrument model only after the instrument
                    // accepts them, so the saved values follow the device. The update goes to the
                    // database named by the instrument's project.
                    var instr = CSS.Instrument as Instrument;
                    instr.HarSRange = harRange;
                    instr.VarSRange = varRange;
                    new InstrumentBLL(instr.TMOSProject.DBName).Update(instr);
                    risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Set temperature and pressure
        /// </summary>
        /// <param name="temp">temperature</param>
        /// <param name="press">atmospheric pressure</param>
        /// <returns></returns>
        public async Task SetTemperatureAndPressure(double temp,double press)
        {
            if (CSS == null) return;
            // Writes the given values to the instrument only; the cached Temperature and Pressure
            // properties are left unchanged.
            using (var opt = CSS.SetInstrmentTempAndPress(temp, press)
                .Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Stop motor movement and any measurements
        /// </summary>
        public void Stop()
        {
            if (CSS == null) return;
            // The instrument is told to stop first, then the registered operation is disposed. The
            // field keeps its reference afterwards, so a later Dispose reaches the same object.
            CSS.StopMeasureAndMotor();
            currentOperating?.Dispose();
        }
        /// <summary>
        /// Change face position
        /// </summary>
        /// <returns></returns>
        public async Task ChangeFace()
        {
            if (CSS == null) return;
            using (var opt = CSS.ChangeFaceAsync()
                .Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                }
                else
                {
                    // Failures here are wrapped in the position-abnormal format instead of showing
                    // the bare error text.
                    risMsgBroadCast(FormatHelper.GetFormatString("MakePositionAbnormalFormat", res.ErrorMessage));
                }
            }
        }
        /// <summary>
        /// Set prism type
        /// </summary>
        /// <param name="reflector"></param>
        /// <returns></returns>
        public async Task SetReflector(ReflectorDefine reflector)
        {
            if (CSS == null) return;
            using (var opt = CSS.SetReflectorAsync(reflector, true)
                .Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    if (res.Content == CMD.ExecuteResult.CorrectForAll)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
                    }
                    else
                    {
                        risMsgBroadCast(CMD.ExecuteResultToString.ToFullExplainString(res.Content));
                    }
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Read instrument ID
        /// </summary>
        /// <returns></returns>
        public async Task GetInstrumentID()
        {
            if (CSS == null) return;
            using (var opt = CSS.GetInstrumentIDAsync().Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    // The ID from the result content is inserted directly into the format string.
                    risMsgBroadCast(FormatHelper.GetFormatString("InstrumentIDFormat", res.Content));
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Broadcast the commands exchanged with the instrument
        /// </summary>
        public void ShowCmd()
        {
            if (CSS == null) return;
            // Nothing in this class sets the flag back to false.
            CSS.IsBroadCastCmd = true;
        }
        /// <summary>
        /// Instrument initialization
        /// </summary>
        public void TsInitial()
        {
            if (CSS == null) return;
            CSS.InitialTs();
        }
        /// <summary>
        /// Current Operation Handle
        /// </summary>
        protected IDisposable CurrentOperating
        {
            set
            {
                // Interlocked.Exchange swaps atomically. If two commands register at once, each
                // receives a different previous value, so no operation is handed to two disposers.
                var last = Interlocked.Exchange(ref currentOperating, value);
                // Skipping a same-instance assignment keeps an operation from disposing itself.
                // Errors from disposing the old operation are swallowed, so registering the new
                // one never fails because of it.
                if (last != null && last != value)
                {
                    try
                    {
                        last.Dispose();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Automatically set the temperature and pressure
        /// </summary>
        /// <returns></returns>
        public async Task AutoSetTemperatureAndPressure()
        {
            if (CSS == null) return;
            // MaskSignal is called on the station before the automatic setting operation is
            // created and started.
            CSS.MaskSignal();
            using (var opt = CSS.AutoSetTempAndPressAsync(true).Apply(it => CurrentOperating = it))
            {
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetWord("Automatic_setting_of_temperature_and_air_pressure_succeeded"));
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetWord("Automatically_set_temperature_and_pressure_error_format", res.ErrorMessage));
                }
            }
        }
        /// <summary>
        /// Open the red guide light
        /// </summary>
        public void LaserOn()
        {
            if (CSS == null) return;
            // Nothing is awaited or reported for the guide light; only the call on the station is
            // made.
            CSS.LaserLightON();
        }
        /// <summary>
        /// close the guide light
        /// </summary>
        public void LaserOff()
        {
            if (CSS == null) return;
            CSS.LaserLightOFF();
        }

        /// <summary>
        /// Called with each successful tracking sample; TrackingTest passes the same SDdata
        /// instance every time.
        /// </summary>
        public Action<SDdata> OnTrackingGetSd { get; set; }
        public Action<string> OnTrackingMsg { get; set; }

        /// <summary>
        /// tracking measurement test
        /// </summary>
        /// <returns></returns>
        [Description("跟踪测量测试")]
        public async Task TrackingTest()
        {
            if (CSS == null) return;
            // One SDdata instance is reused for every sample. Each callback overwrites its angles,
            // distance and time and passes that same object, so a handler that stores it will
            // later see newer values.
            SDdata sdData = new SDdata();
            // The tracking call is not registered in CurrentOperating, and CancellationToken.None
            // means no token from here can cancel it. The callback receives a result code, both
            // angles, the distance and a time value for each sample.
            var res = await CSS.TrackAsync(CancellationToken.None, new Action<CMD.ExecuteResult, double, double, double, long>(
                (sr, har, var, sd, time) => {
                    if (sr == CMD.ExecuteResult.CorrectForAll)
                    {
                        OnTrackingGetSd?.Invoke(
                            sdData.Apply((it) => {
                                it.Har = har;
                                it.Var = var;
                                it.SD = sd;
                                it.TimeSpent = time;
                            }));
                    }
                    else
                    {
                        // Per-sample instrument errors go to OnTrackingMsg, not to the broadcast
                        // channel; a null handler drops them.
                        OnTrackingMsg?.Invoke(CMD.ExecuteResultToString.ToFullExplainString(sr));
                    }
                }));
            // Only a failure of the whole tracking call is broadcast; per-sample results went to
            // the callbacks above.
            if (!res.IsSuccess)
            {
                risMsgBroadCast(res.ErrorMessage);
            }
        }
        /// <summary>
        /// open the protective cover
        /// </summary>
        /// <returns></returns>
        public async Task OpenCover()
        {
            if (CSS == null) return;
            if (CSS.ProtectCover == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Not_connected_protective_cover"));
                return;
            }
            // The predicate !isDisposed is handed to the cover operation, so it returns false once
            // Dispose has run.
            using (var opt = CSS.ProtectCover.RiseCoverAsync(30000, () => !isDisposed))
            {
                CurrentOperating = opt;
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetWord("ProtectCoverWasOpened"));
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// close the protective cover
        /// </summary>
        /// <returns></returns>
        public async Task CloseCover()
        {
            if (CSS == null) return;
            if (CSS.ProtectCover == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("Not_connected_protective_cover"));
                return;
            }
            // Uses the same predicate as OpenCover, tied to this object's disposal flag.
            using (var opt = CSS.ProtectCover.DeclineCoverAsync(30000, () => !isDisposed))
            {
                CurrentOperating = opt;
                var res = await opt.Start();
                if (res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetWord("ProtectCoverWasOpened"));
                }
                else
                {
                    risMsgBroadCast(res.ErrorMessage);
                }
            }
        }
        /// <summary>
        /// read prism constant
        /// </summary>
        public void GetPrismConst()
        {
            if (CSS == null) return;
            // Both callbacks are assigned before the request so the reply or timeout can reach
            // them. Assigning them replaces any callbacks set earlier on the same station.
            CSS.DoAfterGetPrismConst = new Action<double>(const_ => {
                risMsgBroadCast(FormatHelper.GetWord("Current_prism_constant_format",const_));
            });
            CSS.DoAfterGetPrismConstTimeOut = new Action<TSComunicationManager>(_ => {
                risMsgBroadCast(FormatHelper.GetWord("CommunicationTimeout"));
            });
            // Returns at once; the constant or the timeout message arrives later through the
            // callbacks above.
            CSS.GetPrismConst();
        }


        /// <summary>
        /// This initial temperature stays in place until GetTemperatureAndPressure succeeds or the
        /// property is set.
        /// </summary>
        double temperature = 20;

        public double Temperature
        {
            get { return temperature; }
            set { temperature = value; }
        }
        /// <summary>
        /// This initial pressure stays in place until GetTemperatureAndPressure succeeds or the
        /// property is set.
        /// </summary>
        double pressure = 1013;

        public double Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        /// <summary>
        /// Holds the last registered operation. It is written only through CurrentOperating and
        /// disposed by Stop and Dispose.
        /// </summary>
        IDisposable currentOperating = null;

        /// <summary>
        /// Set by Dispose and read by the predicates given to the cover operations.
        /// </summary>
        bool isDisposed = false;

        public void Dispose()
        {
            // The flag is set first, then the current operation is disposed; neither step clears
            // currentOperating.
            isDisposed = true;
            currentOperating?.Dispose();
        }
    }
}

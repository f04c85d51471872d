/*
 * Brings the total station up and then checks that it answers an angle request. PowerOn allows one
 * attempt per 120 seconds and may first raise the protective cover. It then either assumes the
 * instrument is on, or switches the power module on and then the instrument, or switches the
 * instrument on over its link. Every path ends in the wait-and-measure check. Each running device
 * operation is stored through CurrentOperating or IndependentOpera, whose setters dispose the
 * previous one; CancelPowerOn stops work by clearing both. Progress and failure details reach
 * callers only through Msg.
 */
using QuariLor;
using System;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using TsControlor;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 基于仪器的启动操作工具
    /// </summary>
    public class PowerOnTool : PowerTool
    {
        /// <summary>
        /// 一次启动动作的时间
        /// </summary>
        public DateTime LastExecuteTime { set; get; } = DateTime.MinValue;

        /// <summary>
        /// 当前正在进行的异步操作
        /// </summary>
        private IDisposable currentOperating = null;
        /// <summary>
        /// 当前在独立线程进行的操作
        /// </summary>
        private IDisposable independentOpera = null;
        /// <summary>
        /// 当前正在进行的异步操作
        /// </summary>
        protected IDisposable CurrentOperating
        {
            set
            {
                // Atomic swap, so each setter disposes the operation it replaced, unless it is the
                // same instance; a failing Dispose is ignored. Assigning null just stops and
                // releases the current operation.
                var old = Interlocked.Exchange(ref currentOperating, value);
                if (old != null && old != value)
                {
                    try
                    {
                        old.Dispose();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// 当前在独立线程进行的操作
        /// </summary>
        protected IDisposable IndependentOpera
        {
            set
            {
                // Same swap-and-dispose rule as CurrentOperating, kept in its own slot so
                // registering the next main step does not dispose an independently running cover
                // operation.
                var old = Interlocked.Exchange(ref independentOpera, value);
                if (old != null && old != value)
                {
                    try
                    {
                        old.Dispose();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// 是否检测是否已经处于开机状态
        /// </summary>
        public bool CheckPOON { get; set; }
        /// <summary>
        /// 额外的独立任务
        /// </summary>
        private Task<bool> IndependentTask { get; set; }
        /// <summary>
        /// 开机操作
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PowerOn(CancellationToken token)
        {
            // Throttle: a call within 120 seconds of the last started attempt returns false at
            // once. The time is stamped before any work and reset to MinValue on every failure, so
            // only a successful or still-running attempt blocks. For example, success at 0 s
            // blocks a call at 90 s, but a call at 130 s proceeds.
            if ((DateTime.Now - LastExecuteTime).TotalSeconds < 120)
            {
                return false;
            }
            LastExecuteTime = DateTime.Now;
            if (TS.Instrument is Instrument ins)
            {
                if (ins.IsUseProtectCover)
                {
                    var protectCover = TS.ProtectCover;
                    //开护罩
                    if (protectCover != null)
                    {
                        // A cover on the instrument's own link is opened inline, and a cancelled
                        // opening aborts power-on. A cover on another link is started without
                        // awaiting, and that task is awaited at the end of setParameterAndMeasure.
                        if (protectCover.IsConnectTunnelSameAs(ins))
                        {
                            if (!await openProtectCover(false, protectCover, token).ConfigureAwait(continueOnCapturedContext: false))
                            {
                                LastExecuteTime = DateTime.MinValue;
                                return false;
                            }
                        }
                        else
                        {
                            IndependentTask = openProtectCover(true, protectCover, token);
                        }
                    }
                }
            }

            // With CheckPOON off the instrument is assumed to be on, and only the wait-and-angle
            // check runs.
            if (!CheckPOON)
            {
                Msg = FormatHelper.GetWord("TsIsconsideredPoweredOn");
                //默认为开机了，尝试进行一次角度测量
                bool success = await setParameterAndMeasure(TS, token);
                if (!success)
                {
                    LastExecuteTime = DateTime.MinValue;
                }
                return success;
            }
            else
            {
                //单片机在待机时可以回复以恢复到开机状态(电源指的是线路电源)
                if (TS.Instrument.PowerControl)
                {
                    Msg = FormatHelper.GetWord("SetModulePowerOn");
                    // Power-module path: the module is switched on first, then powerControlOn
                    // continues into the network power-on and the angle check.
                    bool success = await powerControlOn(TS, token);
                    if (!success)
                    {
                        LastExecuteTime = DateTime.MinValue;
                    }
                    return success;
                }
                Msg = FormatHelper.GetWord("CheckStartup");
                {
                    bool success = await tsPowerOn(TS, token);
                    if (!success)
                    {
                        LastExecuteTime = DateTime.MinValue;
                    }
                    return success;
                }
            }
        }

        /// <summary>
        /// 取消启动动作
        /// </summary>
        public void CancelPowerOn()
        {
            // Cancels the instrument's own power-on and clears the throttle so a new attempt may
            // start at once. It then disposes both registered operations by assigning null.
            TS?.CancelPoon();
            LastExecuteTime = DateTime.MinValue;
            try
            {
                CurrentOperating = null;
            }
            catch { }
            try
            {
                IndependentOpera = null;
            }
            catch { }
        }
        /// <summary>
        /// 基于网口操作的开机
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<bool> tsPowerOn(TSComunicationManager ts, CancellationToken token)
        {
            TSExecuteResult res = null;
            int tryPoonTimes = 0;
            // Up to MaxTryPowerControlTime attempts; each one is registered as CurrentOperating so
            // CancelPowerOn can dispose it mid-await.
            while (tryPoonTimes < MaxTryPowerControlTime && !token.IsCancellationRequested)
            {
                tryPoonTimes++;
                using (var opt = ts.PowerOnAsync().WithToken(token).Apply(it => CurrentOperating = it))
                {
                    res = await opt.Start();
                }
                // Cancellation ends the whole power-on with false; a plain failure only reports
                // the attempt number and tries again.
                if (res.IsOutterCancel || token.IsCancellationRequested)
                {
                    return false;
                }
                if (res.IsSuccess)
                {
                    break;
                }
                else
                {
                    Msg = $"{FormatHelper.GetFormatString("TsResponseTimeoutWhilePoonFormat", tryPoonTimes)}";
                }
            }

            // res is still null only when no attempt ran, because the retry limit was zero or less
            // or the token was already cancelled.
            if (res == null || token.IsCancellationRequested)
            {
                return false;
            }
            if (!res.IsSuccess)
            {
                //如果多次尝试无应答,提示用户检查
                Msg = $"{FormatHelper.GetWord("TSMayNotBeSetToAllowRemoteStartup")}";
            }
            // Even when every attempt failed, the sequence still goes on to
            // setParameterAndMeasure; the warning above only informs the user.
            return await setParameterAndMeasure(ts, token);
        }
        /// <summary>
        /// 基于电源控制模快操作的开机
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<bool> powerControlOn(TMOSTS ts, CancellationToken token)
        {
            int tryPowerControlTimes = 0;
            TSExecuteResult res = null;
            // The counter is incremented in the loop test, so inside the body it holds the 1-based
            // attempt number shown in the message.
            while (tryPowerControlTimes++ < MaxTryPowerControlTime && !token.IsCancellationRequested)
            {
                using (var ce = ts.SupperPowerOnAsync(10000).WithToken(token).Apply(it => CurrentOperating = it))
                {
                    res = await ce.Start();
                }
                if (res.IsOutterCancel || token.IsCancellationRequested)
                {
                    return false;
                }
                if (res.IsSuccess)
                {
                    break;
                }
                else
                {
                    Msg = $"{FormatHelper.GetFormatString("PowerModuleResponseTimeOutWhilePoonFormat", tryPowerControlTimes)}";
                }
            }
            if (res == null || token.IsCancellationRequested)
            {
                return false;
            }
            if (!res.IsSuccess)
            {
                //如果多次尝试无应答,提示用户检查
                Msg = $"{FormatHelper.GetFormatString("PowerModuleResponseTimeOutWhilePoonFormat", tryPowerControlTimes)}";
            }
            // After the module step, the same network power-on as the plain path follows, whether
            // or not the module answered.
            return await tsPowerOn(ts, token);
        }
        /// <summary>
        /// 设置仪器参数（如气象改正，视准改正）并进行测角
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<bool> setParameterAndMeasure(TSComunicationManager ts, CancellationToken token)
        {
            // Five one-second waits with a countdown message from 4 down to 0. A cancelled token
            // makes Task.Delay throw, which ends the method with false.
            for (int i = 0; i < 5 && !token.IsCancellationRequested; i++)
            {
                try
                {
                    await Task.Delay(1000, token).ConfigureAwait(false);
                }
                catch
                {
                    return false;
                }
                Msg = $"{FormatHelper.GetWord("Wait_for_the_instrument_to_fully_power_on_format", (4 - i))}";
            }
            if (token.IsCancellationRequested)
            {
                return false;
            }
            // Any running measurement or motor movement is stopped before the check angle is
            // requested.
            ts.StopMeasureAndMotor();

            Msg = $"{FormatHelper.GetWord("MeasureAngleForCheckingIsReallyPowerOn")}";
            if (!await getAngleAsync(ts, token))
            {
                return false;
            }
            // Without an independent cover task the angle check decides alone. Otherwise the cover
            // task's result is returned, which is true unless its opening was cancelled.
            if (IndependentTask == null)
            {
                return true;
            }
            Msg = $"{FormatHelper.GetWord("WaitForProtectRise")}";
            return await IndependentTask.ConfigureAwait(false);
        }
        /// <summary>
        /// 测角验证.督促仪器完全开机
        /// </summary>
        /// <returns></returns>
        private async Task<bool> getAngleAsync(TSComunicationManager ts, CancellationToken token)
        {
            int getAngleTimes = 0; //最多测量三次
            TSExecuteResult<AngleData> getAngleRes = null;
            // At most three angle requests, stopping at the first success; each failure's error
            // text is broadcast.
            while (getAngleTimes++ < 3 && !token.IsCancellationRequested)
            {
                using (var cl = ts.GetAngleAsync(10000).WithToken(token).Apply(it => CurrentOperating = it))
                {
                    getAngleRes = await cl.Start();
                }
                if (getAngleRes.IsSuccess)
                {
                    break;
                }
                if (getAngleRes.IsOutterCancel || token.IsCancellationRequested)
                {
                    return false;
                }
                Msg = $"{FormatHelper.GetWord("Abnormal_angle_measurement_during_startup_format", getAngleRes.ErrorMessage)}";
            }
            if (getAngleRes == null || token.IsCancellationRequested)
            {
                return false;
            }
            // The method returns false only on cancellation or when no request ran. After three
            // failed measurements it still returns true and merely skips the success message.
            if (getAngleRes.IsSuccess)
            {
                Msg = $"{FormatHelper.GetWord("Angle_measurement_completed_during_startup")}";
            }
            return true;
        }
        /// <summary>
        /// 打开护罩
        /// </summary>
        /// <param name="protectCover"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task<bool> openProtectCover(bool isUseIndependentProcess, IProtectCover protectCover, CancellationToken token)
        {
            TSExecuteResult res;
            // The operation goes into the slot matching how the cover is opened, so inline
            // power-on steps and an independent cover operation never dispose each other.
            using (var opt = protectCover.RiseCoverAsync(30000, () => !token.IsCancellationRequested).WithToken(token).Apply(it => { if (!isUseIndependentProcess) CurrentOperating = it; else IndependentOpera = it; }))
            {
                res = await opt.Start();
                if (res.IsOutterCancel || token.IsCancellationRequested)
                {
                    return false;
                }
            }
            // A failed rise is reported but still returns true, so power-on continues; only
            // cancellation yields false.
            if (!res.IsSuccess)
            {
                Msg = $"{FormatHelper.GetWord("RiseProtectCoverFailFormat", res.ErrorMessage)}";
            }
            else
            {
                Msg = $"{FormatHelper.GetWord("ProtectCoverWasOpened")}";
            }
            return true;
        }
    }
}

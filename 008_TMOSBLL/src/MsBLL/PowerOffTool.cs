/*
 * Shuts down the instrument held in TS in stages: it sends the power-off command, waits half a
 * second, and then either cuts module power and closes the protect cover (when PowerControl is
 * set) or only closes the cover. LastExecuteTime is a throttle that PowerOff sets on entry and
 * clears on every failure, so a failed attempt can be retried at once. Each instrument operation
 * is stored through CurrentOperating while it runs, so CancelPoff or the next operation can
 * dispose it.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using QuataLor.Async;
using Unit = QuataLor.Async.Unit;

namespace TMOS_BLL.MsBLL
{
    public class PowerOffTool : PowerTool
    {
        /// <summary>
        /// 关机后是是否关闭防护盖，如果仪器没有防护盖则忽略此属性
        /// </summary>
        public bool IsCloseProtectCover { get; set; } = true;
        /// <summary>
        /// Throttle stamp for PowerOff; DateTime.MinValue means the next call is never blocked.
        /// </summary>
        public DateTime LastExecuteTime { get; set; } = DateTime.MinValue;

        public PowerOffTool(bool isCloseProtectCoverIfUse) : base()
        {
            this.IsCloseProtectCover = isCloseProtectCoverIfUse;
        }

        public async Task<bool> PowerOff(System.Threading.CancellationToken token)
        {
            // Rejects a call made within ReceiveTimeOut seconds of the last one. For example, with
            // ReceiveTimeOut 10 and a call 4 s ago, it returns false without sending anything. The
            // stamp is set before the first await, so an overlapping second call is rejected too.
            if ((DateTime.Now - LastExecuteTime).TotalSeconds < TS.Instrument.ReceiveTimeOut)
            {
                return false;
            }
            LastExecuteTime = DateTime.Now;
            // On failure or cancellation the stamp is cleared, so the caller can retry
            // immediately.
            if (!await tsPowerOff(token) || token.IsCancellationRequested)
            {
                LastExecuteTime = DateTime.MinValue;
                return false;
            }
            try
            {
                // Task.Delay throws when the token is cancelled; the catch turns that into a false
                // result and clears the stamp.
                await Task.Delay(500, token).ConfigureAwait(false);
            }
            catch
            {
                LastExecuteTime = DateTime.MinValue;
                return false;
            }
            if (TS.Instrument.PowerControl)
            {
                Msg = FormatHelper.GetWord("SetModulePowerOff");
                var isPoweredOff = await supperPoweroff(token);
                if (!isPoweredOff)
                {
                    LastExecuteTime = DateTime.MinValue;
                }
                return isPoweredOff;
            }
            else
            {
                var isCoverClosed = await closeProtectCover(TS, token);
                if (!isCoverClosed)
                {
                    LastExecuteTime = DateTime.MinValue;
                }
                return isCoverClosed;
            }
        }
        /// <summary>
        /// Unless cancelled, sends the command all six times: a success does not end the loop, and
        /// a failure only reports the error. The counter is post-incremented, so the countdown
        /// shown is 5 on the first pass and 0 on the last. The result is true when at least one
        /// attempt ran and no cancellation occurred, whatever each attempt returned.
        /// </summary>
        private async Task<bool> tsPowerOff(System.Threading.CancellationToken token)
        {
            TSExecuteResult res = null;
            int tryPowerOffTimes = 0;
            const int powerOffCmdTimes = 6;
            while (tryPowerOffTimes++ < powerOffCmdTimes && !token.IsCancellationRequested)
            {
                Msg = FormatHelper.GetFormatString("SendShutDownCommandFormat", powerOffCmdTimes - tryPowerOffTimes, TS.Instrument.PowerControl ?
                                       FormatHelper.GetWord("Outage") : FormatHelper.GetWord("Shutdown"));
                // Apply registers the running operation as CurrentOperating, which lets CancelPoff
                // dispose it while it is awaited.
                using (var opt = TS.PowerOffAsync().WithToken(token).Apply(it => CurrentOperating = it))
                {
                    res = await opt.Start();
                }
                if (res.IsOutterCancel || token.IsCancellationRequested)
                {
                    return false;
                }
                if (!res.IsSuccess)
                {
                    Msg = FormatHelper.GetWord("Abnormal_during_shutdown_format", res.ErrorMessage);
                }
            }
            if (res == null || token.IsCancellationRequested) return false;
            return true;
        }


        /// <summary>
        /// Clears the throttle, then atomically takes the current operation and disposes it, so the
        /// awaited call is stopped. Exceptions from Dispose are ignored.
        /// </summary>
        public void CancelPoff()
        {
            LastExecuteTime = DateTime.MinValue;
            try
            {
                Interlocked.Exchange(ref currentOperating, null)?.Dispose();
            }
            catch
            {
            }
        }

        private IDisposable currentOperating = null;

        /// <summary>
        /// Swaps the new operation in atomically and disposes the previous one, unless it is the
        /// same instance. Errors raised while disposing are ignored.
        /// </summary>
        protected IDisposable CurrentOperating
        {
            set
            {
                var old = Interlocked.Exchange(ref currentOperating, value);
                if (old != null && old != value)
                {
                    try
                    {
                        old.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Retries the power-cut command (10000 passed as its argument) up to
        /// MaxTryPowerControlTime times and stops at the first success. If every attempt fails, it
        /// reports that the module gave no response and still goes on to close the cover. It
        /// returns false only on cancellation or when no attempt ran.
        /// </summary>
        private async Task<bool> supperPoweroff(System.Threading.CancellationToken token)
        {
            if (token.IsCancellationRequested) return false;
            int tryPowerControlTimes = 0;
            TSExecuteResult<Unit> res = null;
            while (tryPowerControlTimes++ < MaxTryPowerControlTime && !token.IsCancellationRequested)
            {
                using (var cl = TS.SupperPowerOffAsync(10000).WithToken(token).Apply(it => CurrentOperating = it))
                {
                    res = await cl.Start();
                }
                if (res.IsOutterCancel || token.IsCancellationRequested) return false;
                if (res.IsSuccess)
                {
                    break;
                }
                Msg = FormatHelper.GetFormatString("PowerModuleResponseTimeOutWhilePoffFormat", tryPowerControlTimes);
            }
            if (res == null || token.IsCancellationRequested) return false;
            if (!res.IsSuccess)
            {
                Msg = FormatHelper.GetWord("PowerModuleNoResponseAndSkip");
            }
            return await closeProtectCover(TS, token);
        }

        /// <summary>
        /// Returns true without acting when the instrument does not use a cover,
        /// IsCloseProtectCover is false, or ProtectCover is null. A failed lowering is only
        /// reported and still returns true; only cancellation yields false.
        /// </summary>
        private async Task<bool> closeProtectCover(Model.TMOSTS ts, System.Threading.CancellationToken token)
        {
            var instr = ts.Instrument;
            if (!instr.IsUseProtectCover || !IsCloseProtectCover || ts.ProtectCover == null)
            {
                return true;
            }
            TSExecuteResult res;
            // The condition delegate lets the lowering operation (30000 passed as its timeout
            // argument) see cancellation while it runs.
            using (var opt = ts.ProtectCover.DeclineCoverAsync(30000, () => !token.IsCancellationRequested)
                .WithToken(token).Apply(it => CurrentOperating = it))
            {
                res = await opt.Start();
            }
            if (res.IsOutterCancel || token.IsCancellationRequested) return false;
            if (!res.IsSuccess)
            {
                Msg = FormatHelper.GetWord("ProtectCoverCloseErrorFormat", res.ErrorMessage);
            }
            else
            {
                Msg = FormatHelper.GetWord("The_protective_cover_is_closed");
            }
            return true;
        }
    }
}

/*
 * Estimates cross and length tilt by sampling bubble data until enough consistent readings exist.
 * GetInCline resets the shared result and both sample lists, then returns a cancelable operation.
 * That operation first turns via Ts, then loops on bubble reads, drops readings more than three
 * standard deviations from the mean, and completes with the means once both lists still hold ten
 * samples. The operation is tracked through CurrentOperating, so starting another run disposes the
 * previous one, and Stop and Pause dispose whichever run is current. The lists and the result are
 * fields, so overlapping runs would share them.
 */
using MathNet.Numerics.Statistics;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.Sensor
{
    /// <summary>
    /// 求测站倾斜量的类（通过此类可以获得经修正后的h值和临时定向角）
    /// </summary>
    public class TsStatisticInclineManager : BaseTsOperaManager, IOperaManager
    {
        private void releaseCallBack()
        {
            this.DoAfterInstrumentAbnormal = null;
            this.OnErrorMsgBroadCast = null;
            this.OnMsgBroadCast = null;
        }
        protected IDisposable CurrentOperating
        {
            set
            {
                // Exchange swaps in the new operation atomically. The old operation is disposed
                // unless it is null or the same object, and any Dispose exception is swallowed, so
                // the assignment itself never throws.
                var current = Interlocked.Exchange(ref this.currentOperating, value);
                if (current == null || current == value) return;
                try { current.Dispose(); }
                catch { }//第一时间释放该储存空间
            }
        }
        public CancelableOperation<TSExecuteResult<InclineData>> GetInCline()
        {
            this.inclineData = new InclineData();
            this.crossInclines.Clear();
            this.lengthInclines.Clear();
            return new CancelableOperation<TSExecuteResult<InclineData>>(async token =>
            {
                // The registration yields the completion source and completion object that
                // getBubleData completes, and it is disposed when getBubleData returns.
                using (token.RegistComplete<InclineData>(out var tcs, out var cmp))
                {
                    return await this.getBubleData(token, tcs, cmp);
                }
            }, 60000).Apply(it => this.CurrentOperating = it);
        }
        IDisposable currentOperating = null;
        InclineData inclineData = null;
        List<double> crossInclines = new List<double>(20);
        List<double> lengthInclines = new List<double>(20);
        private async Task<TSExecuteResult<InclineData>> getBubleData(InnerToken token, TaskCompletionSource<TSExecuteResult<InclineData>> tcs, Completation cmp)
        {
            #region 先旋转

            using (var turnOpt = this.Ts.TurnPositionAsync(0, 180, 30 * 1500)
                .WithToken(token.Token))
            {
                var res = await turnOpt.Start();
                // An outer cancel completes the task with that result and ends the run. Other turn
                // failures fall through to sampling, and a non-OK code is only shown.
                if (res.IsOutterCancel)
                {
                    tcs.CommonSafeComplete(res, cmp);
                    return await tcs.Task;
                }
                if (res.IsSuccess && res.Content != ExecuteResult.OK)//如果能旋转，但是returns不是0，代表Ts报错
                {
                    this.ShowErrorMsg(res.Content);
                }
            }
            #endregion
            while (!token.Token.IsCancellationRequested)
            {
                #region 开始取数据
                TSExecuteResult<AngleData> res;
                using (var getBuble = this.Ts.GetBubbleAsync(10 * 1000).WithToken(token.Token))
                {
                    res = await getBuble.Start();
                    if (res.IsOutterCancel)
                    {
                        tcs.CommonSafeComplete(res, cmp);
                        return await tcs.Task;
                    }
                }
                if (!res.IsSuccess)
                {

                }
                else if (res.Content.ER != ExecuteResult.OK)
                {
                    // An error code is shown and the reading discarded; the loop then reads again.
                    this.ShowErrorMsg(res.Content.ER);
                }
                else
                {
                    var data = res.Content;

                    crossInclines.Add(data.CrossIncline);
                    lengthInclines.Add(data.LengthIncline);
                    double crossInclineMean = 0, lengthInclineMean = 0;
                    // Filtering starts at ten samples. For example, nine readings of 0 and one of
                    // 10 give a mean of 1 and a standard deviation of at least 3. The limit is
                    // then at least 9, so the 10, which lies 9 from the mean, is kept.
                    if (crossInclines.Count >= 10)
                    {
                        var meanVariance = Statistics.MeanStandardDeviation(crossInclines);
                        crossInclineMean = meanVariance.Item1;
                        var st = 3 * meanVariance.Item2;
                        crossInclines.RemoveAll(it => Math.Abs(it - crossInclineMean) > st);
                    }
                    if (lengthInclines.Count >= 10)
                    {
                        var meanVariance = Statistics.MeanStandardDeviation(lengthInclines);
                        lengthInclineMean = meanVariance.Item1;
                        var st = 3 * meanVariance.Item2;
                        lengthInclines.RemoveAll(it => Math.Abs(it - lengthInclineMean) > st);
                    }
                    // The stored means are computed before this round's removal, and they stay 0
                    // while a list holds fewer than ten samples.
                    inclineData.CrossIncline = crossInclineMean;
                    inclineData.LengthIncline = lengthInclineMean;
                    // Completion needs both lists at ten or more after removal, so a removal that
                    // drops one below ten forces more reads.
                    if (crossInclines.Count >= 10 && lengthInclines.Count >= 10)
                    {
                        tcs.CommonSafeComplete(inclineData, cmp);
                        break;
                    }
                }

                #endregion
            }

            return await tcs.Task;
        }

        public override void Stop()
        {
            base.Stop();
            this.releaseCallBack();
            if (this.Ts != null)
            {
                this.Ts.DoAfterTurnPositionAbnormal = null;
                this.Ts.DoAfterTurningTimeOut = null;
                this.Ts.DoAfterGetBubleDataAbnormal = null;
                this.Ts.DoAfterGetBubleDataTimeOut = null;
                this.Ts.DoAfterFinishTurning = null;
                this.Ts.DoAfterGetBubleData = null;
            }
            currentOperating?.Dispose();
        }

        /// <summary>
        /// Disposes the running operation as Stop does, but leaves every callback in place.
        /// </summary>
        public override void Pause()
        {
            currentOperating?.Dispose();
        }
    }
    public class InclineData
    {
        public double CrossIncline { get; set; }
        public double LengthIncline { get; set; }
    }
}

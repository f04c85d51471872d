/*
 * Measures the instrument's tilt asynchronously. It first awaits TurnPositionAsync(0, 180, 45000),
 * then reads bubble data repeatedly, keeping cross and length inclines in two lists pruned at
 * three standard deviations. It completes with their means once both lists hold at least 10
 * values. GetInCline wraps this in a CancelableOperation and stores it in CurrentOperating, which
 * disposes any operation it replaces; Stop and Pause dispose the current one.
 */
using MathNet.Numerics.Statistics;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Manager;

namespace TsControlor.Sensor
{
    public class TsStatisticInclineManager : BaseTsOperaManager, IOperaManager
    {
        /// <summary>
        /// Clears the manager's message and fault callbacks; Stop calls it after the base stop.
        /// </summary>
        private void releaseCallBack()
        {
            DoAfterInstrumentAbnormal = null;
            OnErrorMsgBroadCast = null;
            OnMsgBroadCast = null;

        }



        private IDisposable currentOperating = null;
        protected IDisposable CurrentOperating
        {
            set
            {
                // Swapped atomically; the previous operation is disposed unless it is null or the
                // same instance, and exceptions from its disposal are ignored.
                var old = Interlocked.Exchange(ref currentOperating, value);
                if (old == null || old == value)
                {
                    return;
                }
                try
                {
                    old.Dispose();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Working state of the running collection; GetInCline resets all three, so a new call
        /// discards any earlier partial results.
        /// </summary>
        private InclineData inclineData = null;
        private List<double> crossInclines = new List<double>(20);
        private List<double> lengthInclines = new List<double>(20);
        /// <summary>
        /// 获取水泡数据
        /// </summary>
        public CancelableOperation<TSExecuteResult<InclineData>> GetInCline()
        {
            inclineData = new InclineData();
            crossInclines.Clear();
            lengthInclines.Clear();
            TaskCompletionSource<TSExecuteResult<InclineData>> tcs = new TaskCompletionSource<TSExecuteResult<InclineData>>();
            Completation cmp = new Completation();  //显式标记线程已经完成
            return new CancelableOperation<TSExecuteResult<InclineData>>(async token =>
            {
                using (token.RegistComplete(tcs, cmp))
                {
                    return await getBubleData(token, tcs, cmp);
                }
            }, 60000).Apply(it => { CurrentOperating = it; });
        }



        private async Task<TSExecuteResult<InclineData>> getBubleData(InnerToken token, TaskCompletionSource<TSExecuteResult<InclineData>> tcs, Completation cmp)
        {
            using (var turnOpt = Ts.TurnPositionAsync(0, 180, 45000).WithToken(token.Token))
            {
                var res = await turnOpt.Start();
                // An outside cancellation completes the result with the cancel outcome and ends
                // the collection.
                if (res.IsOutterCancel) //若果是退出，直接返回
                {
                    tcs.CommonSafeComplete((CommonExecuteResult)res, cmp);
                    return await tcs.Task;
                }
                // A turn that returns an instrument error is reported, but the readings still go
                // ahead.
                if (res.IsSuccess && res.Content != ExecuteResult.IsRight)
                {
                    ShowErrorMsg(res.Content);
                }
            }

            while (!token.Token.IsCancellationRequested)
            {
                TSExecuteResult<AngleData> res;
                using (var getBuble = Ts.GetBubbleAsync(10000).WithToken(token.Token))
                {
                    res = await getBuble.Start();
                    if (res.IsOutterCancel)  //若果是退出，直接返回
                    {
                        tcs.CommonSafeComplete((CommonExecuteResult)res, cmp);
                        return await tcs.Task;
                    }
                }
                // Failed or erroneous reads are skipped, and the loop asks again at once until
                // there are enough values or the token is cancelled.
                if (!res.IsSuccess)
                {
                    continue;
                }
                if (res.Content.ER != ExecuteResult.IsRight)
                {
                    ShowErrorMsg(res.Content.ER);
                    continue;
                }
                var data = res.Content;
                crossInclines.Add(data.CrossIncline);
                lengthInclines.Add(data.LengthIncline);
                var crossInclineMean = 0.0;
                var lengthInclineMean =0.0;
                // Mean and standard deviation come from the list before pruning, so the stored
                // mean still includes any value dropped in the same pass; pruning can bring the
                // count back under 10 and call for more readings.
                if (crossInclines.Count >= 10)
                {
                    var meanVariance = MathNet.Numerics.Statistics.Statistics.MeanStandardDeviation(crossInclines);
                    crossInclineMean = meanVariance.Item1;
                    var st = 3 * meanVariance.Item2;
                    crossInclines.RemoveAll(t => Math.Abs(t - crossInclineMean) > st);

                }
                if (lengthInclines.Count >= 10)
                {
                    var meanVariance = MathNet.Numerics.Statistics.Statistics.MeanStandardDeviation(lengthInclines);
                    lengthInclineMean = meanVariance.Item1;
                    var st = 3 * meanVariance.Item2;
                    lengthInclines.RemoveAll(t => Math.Abs(t - lengthInclineMean) > st);
                }

                // Written on each pass; a series with fewer than 10 values contributes 0.0.
                inclineData.CrossIncline = crossInclineMean;
                inclineData.LengthIncline = lengthInclineMean;

                // Completes only when both lists still hold 10 or more values after pruning.
                if (crossInclines.Count >= 10 && lengthInclines.Count >= 10)
                {
                    tcs.CommonSafeComplete(inclineData, cmp);
                    break;
                }
            }
            return await tcs.Task;
        }



        /// <summary>
        /// Beyond the base stop, detaches the turn and bubble callbacks from the shared Ts and
        /// disposes the running operation.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            releaseCallBack();
            if (Ts != null)
            {
                Ts.DoAfterTurnPositionAbnormal = null;
                Ts.DoAfterTurningTimeOut = null;
                Ts.DoAfterGetBubleDataAbnormal = null;
                Ts.DoAfterGetBubleDataTimeOut = null;
                Ts.DoAfterFinishTurning = null;
                Ts.DoAfterGetBubleData = null;
            }
            currentOperating?.Dispose();
        }


        /// <summary>
        /// Only disposes the running operation; it does not call the base Pause, so the watchdog
        /// and the instrument are not halted here.
        /// </summary>
        public override void Pause()
        {
            currentOperating?.Dispose();
        }
    }

    /// <summary>
    /// Result of GetInCline: the mean cross and length inclination.
    /// </summary>
    public class InclineData
    {
        public double CrossIncline { get; set; }

        public double LengthIncline { get; set; }
    }
}

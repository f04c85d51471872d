/*
 * Turns callback-based calls into cancelable operations that end in a TSExecuteResult. Each
 * Execute variant creates a TaskCompletionSource and a Completation counter, then hooks the
 * callbacks. It registers a cancellation handler on the InnerToken, runs the action, and awaits
 * whichever outcome comes first. CommonSafeComplete lets only the first of these set the result.
 * The optional release action stops the receiver and clears its callbacks when the outcome is not
 * a success.
 */
using System;
using System.Threading.Tasks;
using QuariLor;
using System.Threading;

namespace QuataLor.Async
{
    public static class CancelableOperationExtend
    {
        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, Exception ex,
            Completation completation)
        {
            CommonSafeComplete(tcs, new TSExecuteResult<T>(ex), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, T res,
            Completation completation)
        {
            CommonSafeComplete(tcs, new TSExecuteResult<T>(res), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs,
            CommonExecuteResult res,
            Completation completation)
        {
            CommonSafeComplete(tcs, new TSExecuteResult<T>(res), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs,
            TSExecuteResult<T> res,
            Completation completation)
        {
            // The first caller raises the counter to 1 and sets the result. Any later caller sees
            // 2 or more and returns, so a callback arriving after a timeout is ignored.
            if (Interlocked.Increment(ref completation.Value) > 1) return;
            tcs.TrySetResult(res);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs,
            TSExecuteResult<T> res,
            Completation completation, Action releaseAction)
        {
            if (Interlocked.Increment(ref completation.Value) > 1) return;
            tcs.TrySetResult(res);
            // Runs the release action only for a non-success result, such as a failure,
            // cancellation or timeout.
            if (!res.IsSuccess)
            {
                releaseAction();
            }
        }

        public static TSExecuteResult<T> ToTsExecuteResult<T>(this CancelReson cancelReson)
        {
            // DisposeCancel and None give the shared cancel result. Any other reason, such as
            // InnerTimeOut, gives the shared timeout result.
            if (cancelReson == CancelReson.DisposeCancel || cancelReson == CancelReson.None)
            {
                return TSExecuteResult<T>.OPERATION_CANCEL_RESULT;
            }
            else
            {
                return TSExecuteResult<T>.OPERATION_TIMEOUT_RESULT;
            }
        }
        /// <summary>
    /// 无返回结果的时候，专用，只检测是否成功
    /// </summary>
    /// <typeparam name="R"></typeparam>
    /// <param name="receiver"></param>
    /// <param name="doSomethingFunc"></param>
    /// <param name="setSuccessCallBack"></param>
    /// <param name="timeOutTime"></param>
    /// <returns></returns>
    public static CancelableOperation<TSExecuteResult<Unit>> Execute<R>(this R receiver,
        Func<CommonExecuteResult> doSomethingFunc, Action<Action<R, Unit>> setSuccessCallBack, long timeOutTime = 10000, bool isAutoStop = false)
    {
        // Forwards with no failure callback, stop action or exception mapping. Only success, the
        // action's own failure, cancellation or timeout can end the operation.
        return Execute<Unit, R, Unit>(receiver, doSomethingFunc, null, setSuccessCallBack, null, null, timeOutTime, isAutoStop);
    }
    public static CancelableOperation<TSExecuteResult<T>> Execute<T, R, E>(this R receiver,
        Func<CommonExecuteResult> doSomethingFunc, Action<Action<R, E>> setAbormalCallBack,
        Action<Action<R, T>> setSuccessCallBack, Action<R> stopFunc, Func<E, Exception> getException,
        long timeOutTime = 10000, bool isAutoStop = false)
    {
        // Release action: stops the receiver when isAutoStop is set, then passes null to both
        // callback setters.
        Action autoStop = () =>
        {
            if (isAutoStop)
            {
                stopFunc?.Invoke(receiver);
            }

            setAbormalCallBack?.Invoke(null);
            setSuccessCallBack?.Invoke(null);
        };
        // Created once per Execute call, outside the operation body, and shared by both callbacks
        // and the cancellation handler.
        Completation complete = new Completation();
        return new CancelableOperation<TSExecuteResult<T>>(async token =>
        {
            var tcs = new TaskCompletionSource<TSExecuteResult<T>>();
            setAbormalCallBack?.Invoke((_, c) =>
            {
                // Callbacks arriving after cancellation are dropped, and the cancellation handler
                // supplies the result instead.
                if (token.Token.IsCancellationRequested) return;
                tcs.CommonSafeComplete(new TSExecuteResult<T>(getException?.Invoke(c)), complete, autoStop);
            });
            // Unlike the failure setter, this one is called without a null check, so
            // setSuccessCallBack must not be null.
            setSuccessCallBack.Invoke((_, h) =>
            {
                if (token.Token.IsCancellationRequested) return;
                tcs.CommonSafeComplete(new TSExecuteResult<T>(h), complete, autoStop);
            });
            // Callbacks are hooked before the action runs, so an immediate reply is not missed. If
            // the token is already cancelled, the handler runs at once during registration. The
            // registration is disposed after the await.
            using (token.RegistComplete(tcs, complete, autoStop))
            {
                CommonExecuteResult res = doSomethingFunc();
                // An action that fails to start completes the operation with its own failure,
                // without running the release action.
                if (!res.IsSuccess)
                {
                    tcs.CommonSafeComplete(new TSExecuteResult<T>(res), complete);
                }

                return await tcs.Task.ConfigureAwait(false);
            }
        }, timeOutTime);
    }

    /// <summary>
    /// Simpler variant: the action receives a callback to report its data, and the receiver serves
    /// only as the extension target.
    /// </summary>
    public static CancelableOperation<TSExecuteResult<T>> Execute<T, R>(this R receiver,
        Func<Action<T>, CommonExecuteResult> doSomethingWitchCallBack, long timeOutTime = 10000)
    {
        return new CancelableOperation<TSExecuteResult<T>>(async token =>
        {
            using (token.RegistComplete(out TaskCompletionSource<TSExecuteResult<T>> tcs, out Completation complete))
            {
                CommonExecuteResult res = doSomethingWitchCallBack(readData =>
                {
                    if (token.Token.IsCancellationRequested) return;
                    tcs.CommonSafeComplete(new TSExecuteResult<T>(readData), complete);
                });
                if (!res.IsSuccess)
                {
                    tcs.CommonSafeComplete(new TSExecuteResult<T>(res), complete);
                }

                return await tcs.Task.ConfigureAwait(false);
            }
        }, timeOutTime);
    }
    /// <summary>
    /// 获取当前取消的原因
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    public static string ToCancelResonString(this InnerToken token)
    {
        // Returns an empty string for None and for any reason other than timeout or outside
        // cancel.
        string str = "";
        switch (token.CancelReson)
        {
            case CancelReson.InnerTimeOut:
                str = FormatHelper.GetWord("ExecutionTimeOut");
                break;
            case CancelReson.DisposeCancel:
                str = FormatHelper.GetWord("ExecutionCancel");
                break;
            default:
                break;
        }

        return str;
    }

    /// <summary>
    /// Wraps an exception in an operation whose body returns a failed result carrying that
    /// exception.
    /// </summary>
    public static CancelableOperation<TSExecuteResult<T>> ToOptionResult<T>(this Exception exception)
    {
        return new CancelableOperation<TSExecuteResult<T>>(tocken =>
        {
            return new TSExecuteResult<T>(exception).ToResult();
        });
    }

    public static CancelableOperation<TSExecuteResult<Unit>> ToOptionResult(this Exception exception)
    {
        return new CancelableOperation<TSExecuteResult<Unit>>(tocken =>
        {
            return new TSExecuteResult<Unit>(exception).ToResult();
        });
    }
    }

    /// <summary>
    /// Empty value type used as the result type when an operation returns nothing. All instances
    /// are equal and hash to 0.
    /// </summary>
    public readonly struct Unit : IEquatable<Unit>
    {
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";

        public static readonly Unit Value = new Unit();
    }

    public class Completation
    {
        /// <summary>
        /// A public field so Interlocked can update it by reference; any value above 0 means a
        /// result has been set.
        /// </summary>
        public int Value;

        public bool IsComplete
        {
            get { return this.Value > 0; }
        }
    }

    public class InnerToken
    {
        internal InnerToken(CancellationToken token)
        {
            this.Token = token;
        }

        /// <summary>
        /// Read by the cancellation handlers to choose between the cancel and timeout results, so
        /// it must be set before the token is cancelled.
        /// </summary>
        public CancelReson CancelReson { get; internal set; } = CancelReson.None;

        public readonly CancellationToken Token;

        public CancellationTokenRegistration RegistComplete<T>(
            out TaskCompletionSource<TSExecuteResult<T>> tcs, out Completation completation)
        {
            // Local copies are needed because out parameters cannot be captured by the lambda.
            var tcs_ = tcs = new TaskCompletionSource<TSExecuteResult<T>>();
            var cmp_ = completation = new Completation();
            return this.Token.Register(() => { tcs_.CommonSafeComplete(CancelReson.ToTsExecuteResult<T>(), cmp_); });
        }

        public CancellationTokenRegistration RegistComplete<T>(TaskCompletionSource<TSExecuteResult<T>> tcs,
            Completation completation, Action releaseAction)
        {
            return this.Token.Register(() =>
            {
                tcs.CommonSafeComplete(CancelReson.ToTsExecuteResult<T>(), completation, releaseAction);
            });
        }
    }
}

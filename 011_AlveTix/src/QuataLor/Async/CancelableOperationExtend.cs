/*
 * Turns callback-style device calls into CancelableOperation instances that produce
 * TSExecuteResult. A TaskCompletionSource takes whichever comes first among success, error, failed
 * start, timeout and dispose. A shared Completation counter lets the first arrival win, and the
 * rest return. Cancel registrations read the InnerToken's CancelReson to choose a cancel or a
 * timeout result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuariLor;

namespace QuataLor.Async
{
    public static class CancelableOperationExtend
    {
        /// <summary>
        /// The first three overloads wrap an exception, a value or a CommonExecuteResult and pass
        /// it to the next overload.
        /// </summary>
        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, Exception ex, Completation completation)
        {
            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(ex), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, T res, Completation completation)
        {
            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(res), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, CommonExecuteResult res, Completation completation)
        {
            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(res), completation);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, TSExecuteResult<T> res, Completation completation)
        {
            // Interlocked.Increment returns 1 only to the first caller: if a success callback and
            // a timeout race, the first gets 1 and sets the result, and the other gets 2 and
            // returns.
            if (Interlocked.Increment(ref completation.Value) > 1)
                return;

            tcs.TrySetResult(res);
        }

        public static void CommonSafeComplete<T>(this TaskCompletionSource<TSExecuteResult<T>> tcs, TSExecuteResult<T> res, Completation completation, Action releaseAction)
        {
            if (Interlocked.Increment(ref completation.Value) > 1)
                return;

            tcs.TrySetResult(res);
            // The release runs only for the call that actually set the result, and only when that
            // result is not a success.
            if (!res.IsSuccess)
            {
                releaseAction();
            }
        }

        public static TSExecuteResult<T> ToTsExecuteResult<T>(this CancelReson cancelReson)
        {
            // None is treated as a cancel, so only InnerTimeOut yields the timeout result.
            if (cancelReson == CancelReson.DisposeCancel || cancelReson == CancelReson.None)
                return TSExecuteResult<T>.OPERATION_CANCEL_RESULT;

            return TSExecuteResult<T>.OPERATION_TIMEOUT_RESULT;
        }

        /// <summary>
        /// Success-only form: T and E are Unit, and there is no error callback, stop action or
        /// exception mapper.
        /// </summary>
        public static CancelableOperation<TSExecuteResult<Unit>> Execute<R>(
            this R receiver,
            Func<CommonExecuteResult> doSomethingFunc,
            Action<Action<R, Unit>> setSuccessCallBack,
            long timeOutTime = 10000,
            bool isAutoStop = false)
        {
            return Execute<Unit, R, Unit>(receiver, doSomethingFunc, null, setSuccessCallBack, null, null, timeOutTime, isAutoStop);
        }

        public static CancelableOperation<TSExecuteResult<T>> Execute<T, R, E>(
            this R receiver,
            Func<CommonExecuteResult> doSomethingFunc,
            Action<Action<R, E>> setAbormalCallBack,
            Action<Action<R, T>> setSuccessCallBack,
            Action<R> stopFunc,
            Func<E, Exception> getException,
            long timeOutTime = 10000,
            bool isAutoStop = false)
        {
            // Runs after a success or error callback, or after a cancel registration fires,
            // whenever that result is not a success. It stops the receiver when isAutoStop is set,
            // then hands null to the callback setters, the error setter only if one is given.
            Action autoStop = () =>
            {
                if (isAutoStop)
                {
                    stopFunc?.Invoke(receiver);
                }
                setAbormalCallBack?.Invoke(null);
                setSuccessCallBack(null);
            };

            // Created once per Execute call and captured by the function, both callbacks and the
            // registration.
            var complete = new Completation();

            return new CancelableOperation<TSExecuteResult<T>>(
                async token =>
                {
                    var tcs = new TaskCompletionSource<TSExecuteResult<T>>();

                    // Both handlers are installed before doSomethingFunc runs; they return early
                    // once the token is cancelled, leaving the registration to set the result.
                    setAbormalCallBack?.Invoke((_, error) =>
                    {
                        if (token.Token.IsCancellationRequested)
                            return;

                        CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(getException?.Invoke(error)), complete, autoStop);
                    });

                    setSuccessCallBack((_, result) =>
                    {
                        if (token.Token.IsCancellationRequested)
                            return;

                        CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(result), complete, autoStop);
                    });

                    // Registered before doSomethingFunc runs, so a cancel during the call still
                    // completes tcs; disposing it after the await keeps a later cancel from
                    // running autoStop.
                    using (var registration = token.RegistComplete<T>(tcs, complete, autoStop))
                    {
                        CommonExecuteResult res = doSomethingFunc();
                        // A failed start completes the result without running autoStop.
                        if (!res.IsSuccess)
                        {
                            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(res), complete);
                        }

                        return await tcs.Task.ConfigureAwait(false);
                    }
                },
                timeOutTime);
        }

        /// <summary>
        /// Variant where the work takes the reply callback directly. It has no stop or release
        /// step; the first of reply, failed start, timeout or dispose wins.
        /// </summary>
        public static CancelableOperation<TSExecuteResult<T>> Execute<T, R>(
            this R receiver,
            Func<Action<T>, CommonExecuteResult> doSomethingWitchCallBack,
            long timeOutTime = 10000)
        {
            var complete = new Completation();

            return new CancelableOperation<TSExecuteResult<T>>(
                async token =>
                {
                    var tcs = new TaskCompletionSource<TSExecuteResult<T>>();

                    using (var registration = token.RegistComplete<T>(tcs, complete))
                    {
                        CommonExecuteResult res = doSomethingWitchCallBack(readData =>
                        {
                            if (token.Token.IsCancellationRequested)
                                return;

                            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(readData), complete);
                        });

                        if (!res.IsSuccess)
                        {
                            CommonSafeComplete<T>(tcs, new TSExecuteResult<T>(res), complete);
                        }

                        return await tcs.Task.ConfigureAwait(false);
                    }
                },
                timeOutTime);
        }

        public static string ToCancelResonString(this InnerToken token)
        {
            string reson = "";
            // None and any other reason leave the string empty; only a timeout or a dispose gets
            // looked-up words.
            switch (token.CancelReson)
            {
                case CancelReson.InnerTimeOut:
                    reson = FormatHelper.GetWord("ExecutionTimeOut");
                    break;
                case CancelReson.DisposeCancel:
                    reson = FormatHelper.GetWord("ExecutionCancel");
                    break;
            }
            return reson;
        }

        public static CancelableOperation<TSExecuteResult<T>> ToOptionResult<T>(this Exception exception)
        {
            // The function returns a result already built from the exception, under the default 45
            // s limit; Start must still be called.
            return new CancelableOperation<TSExecuteResult<T>>(
                tocken => CommonExecuteResultEx.ToResult<TSExecuteResult<T>>(new TSExecuteResult<T>(exception)));
        }

        public static CancelableOperation<TSExecuteResult<Unit>> ToOptionResult(this Exception exception)
        {
            return new CancelableOperation<TSExecuteResult<Unit>>(
                tocken => CommonExecuteResultEx.ToResult<TSExecuteResult<Unit>>(new TSExecuteResult<Unit>(exception)));
        }
    }
}

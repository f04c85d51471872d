/*
 * Chains an operation after a previous one. Start starts the previous step, awaits its result and
 * passes it to this step's function with this step's InnerToken. The time limit counts from the
 * moment the previous step finishes, not from Start. Disposing this step also disposes the
 * previous one, so disposing the last step of a chain cancels them all.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataLor.Async
{
    internal class CancelableOperationCombine<T1, T2> : CancelableOperation<T2>
    {
        private readonly Func<InnerToken, T1, Task<T2>> _asyncFunc;
        private readonly CancelableOperation<T1> _lastOpt;
        /// <summary>
        /// Completed once the previous step returns a result, which starts this step's timer; if
        /// the previous step throws, it is never set and the timer never starts.
        /// </summary>
        private readonly TaskCompletionSource<bool> _lastOptDone = new TaskCompletionSource<bool>();

        /// <param name="timeoutMs">-1为无限</param>
        public CancelableOperationCombine(
            Func<InnerToken, T1, Task<T2>> asyncFunc,
            CancelableOperation<T1> lastOpt,
            long timeoutMs)
        {
            _asyncFunc = asyncFunc ?? throw new ArgumentNullException(nameof(asyncFunc));
            _lastOpt = lastOpt ?? throw new ArgumentNullException(nameof(lastOpt));
            // -1 means no limit; other values are milliseconds, so 0 or -5 throws below.
            timeOutMs = timeoutMs == -1 ? Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(timeoutMs);

            if (timeOutMs != Timeout.InfiniteTimeSpan && timeOutMs <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeoutMs));
        }

        public override Task<T2> Start()
        {
            // Returns the existing task on repeated calls, so the previous step and the function
            // each run only once.
            if (_task != null) return _task;

            if (_disposed) throw new ObjectDisposedException(GetType().FullName);

            if (_task != null) return _task;

            _task = ExecuteAsync(_asyncFunc, innerToken, _lastOpt);

            if (timeOutMs != Timeout.InfiniteTimeSpan)
            {
                // This step's timer begins when the previous step has finished, so it counts this
                // step's own work only, not the time spent waiting.
                var timeoutTask = _lastOptDone.Task.ContinueWith(_ => Task.Delay(timeOutMs, _internalCts.Token), TaskScheduler.Default).Unwrap();

                timeoutTask.ContinueWith(_ =>
                {
                    // Skips when this step is already cancelled or its function has finished
                    // cleanly.
                    if (!_internalCts.IsCancellationRequested && !IsAsyncFunComplete)
                    {
                        innerToken.CancelReson = CancelReson.InnerTimeOut;

                        if (System.Diagnostics.Debugger.IsAttached)
                            Console.WriteLine($"[{Name}] 超时未完成");

                        _internalCts.Cancel();
                    }
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.Default);
            }

            return _task;
        }

        private async Task<T2> ExecuteAsync(Func<InnerToken, T1, Task<T2>> asyncFunc,
            InnerToken ct,
            CancelableOperation<T1> lastOption)
        {
            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 等待前序任务[{lastOption.Name}]");

            // The await rethrows any failure of the previous step, so this step's function is then
            // never called.
            var res = await lastOption.Start().ConfigureAwait(false);
            _lastOptDone.TrySetResult(true);

            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 前序任务[{lastOption.Name}]完成，开始执行");

            // Checked after the previous step finishes, so a cancel during the wait skips this
            // step's function.
            ct.Token.ThrowIfCancellationRequested();

            var result = await asyncFunc(ct, res).ConfigureAwait(false);

            // As in the base class, only a result that implements ICancelableOperationResult
            // survives an internal cancel.
            if (_internalCts.IsCancellationRequested)
            {
                if (!(result is ICancelableOperationResult))
                    throw new OperationCanceledException(Name + "已取消，但用户代码未响应");

                if (System.Diagnostics.Debugger.IsAttached)
                    Console.WriteLine($"[{Name}] 取消，通过结果传达");
            }
            else
            {
                IsAsyncFunComplete = true;
            }

            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 执行完成");

            return result;
        }

        public override void Dispose()
        {
            if (_disposed) return;
            // base.Dispose sets the flag, cancels this step and releases its token sources.

            base.Dispose();

            // Runs after this step's own sources are released, so disposal goes from the last step
            // back toward the first.
            _lastOpt?.Dispose();
        }
    }
}

/*
 * Chains two cancelable steps: it runs a preceding operation, passes that result to an
 * asynchronous function, and returns the function's result as its own task. Start creates the task
 * once under a lock. It also arms an optional timeout that cancels the internal source if the
 * function has not finished. Disposing the combination also disposes the preceding operation, so
 * disposing the last link releases the whole chain.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataLor.Async
{
    /// <summary>
    /// 取消操作组合
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    internal class CancelableOperationCombine<T1, T2> : CancelableOperation<T2>
    {
        private readonly Func<InnerToken, T1, Task<T2>> _asyncFunc;
        private readonly CancelableOperation<T1> _lastOpt;

        public CancelableOperationCombine(Func<InnerToken, T1, Task<T2>> asyncFunc, CancelableOperation<T1> lastOpt,
            long timeoutMs)
        {
            this._asyncFunc = asyncFunc ?? throw new ArgumentNullException(nameof(asyncFunc));
            this._lastOpt = lastOpt ?? throw new ArgumentNullException(nameof(lastOpt));
            // -1 means no timeout, and any other value must be positive: 0 throws, while 500 gives
            // a 500 ms limit.
            this.timeOutMs = timeoutMs == -1 ? Timeout.InfiniteTimeSpan : TimeSpan.FromMilliseconds(timeoutMs);
            if (timeOutMs != Timeout.InfiniteTimeSpan && timeOutMs <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeoutMs));
        }

        public override Task<T2> Start()
        {
            if (this._task != null) return this._task;
            if (_disposed) throw new ObjectDisposedException(GetType().FullName);
            lock (_lockObject)
            {
                // Second check under the lock, so callers racing on the first Start all get the
                // same task.
                if (this._task != null) return this._task;
                this._task = this.ExecuteAsync(this._asyncFunc, innerToken, _lastOpt);


                if (timeOutMs != Timeout.InfiniteTimeSpan)
                {
                    // The timer starts in Start, so the limit also covers the wait for the
                    // preceding operation.
                    Task delayTask = Task.Delay(timeOutMs, _internalCts.Token);
                    // Runs only if the delay ran to completion. Cancelling the internal source
                    // cancels the delay, and this is then skipped.
                    delayTask.ContinueWith(_ =>
                    {
                        if (!_internalCts.IsCancellationRequested && !IsAsyncFunComplete)
                        {
                            // The reason is set before cancelling, so handlers that react to the
                            // cancellation already see InnerTimeOut.
                            innerToken.CancelReson = CancelReson.InnerTimeOut;
                            if (System.Diagnostics.Debugger.IsAttached)
                                Console.WriteLine($"[{Name}] 超时未完成");
                            _internalCts.Cancel();
                        }
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.Default);
                }

                return this._task;
            }
        }

        private async Task<T2> ExecuteAsync(Func<InnerToken, T1, Task<T2>> asyncFunc,
            InnerToken ct, CancelableOperation<T1> lastOption)
        {
            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 等待前序任务[{lastOption.Name}]");
            // A fault or cancellation in the predecessor propagates from this await, and the
            // function is then never called.
            var res = await lastOption.Start().ConfigureAwait(false);
            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 前序任务[{lastOption.Name}]完成，开始执行");
            // Checked between the two steps, so a cancellation during the predecessor stops before
            // the function runs.
            ct.Token.ThrowIfCancellationRequested();
            var result = await asyncFunc(ct, res).ConfigureAwait(false);
            if (_internalCts.IsCancellationRequested)
            {
                // If cancellation happened while the function ran, its result is returned only
                // when it carries cancel information itself. Otherwise the task ends as cancelled.
                if (!(result is ICancelableOperationResult))
                    throw new OperationCanceledException($"{Name}已取消，但用户代码未响应");
                if (System.Diagnostics.Debugger.IsAttached)
                    Console.WriteLine($"[{Name}] 取消，通过结果传达");
            }
            else
            {
                // Marks completion, so a timeout callback that fires later does nothing.
                IsAsyncFunComplete = true;
            }

            if (System.Diagnostics.Debugger.IsAttached) Console.WriteLine($"[{Name}] 执行完成");
            return result;
        }

        public override void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            base.Dispose();
            _lastOpt?.Dispose();
        }
    }
}

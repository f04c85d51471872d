/*
 * Wraps an async function that takes an InnerToken so that a timeout, Dispose or caller tokens
 * added with WithToken can cancel it. Every cancel goes through one internal source, and that
 * source feeds a linked source. The InnerToken given to the function carries the linked token and
 * a CancelReson. The reason is written just before the internal cancel, so cancel callbacks can
 * tell a timeout from a dispose. Tokens can only be added before Start, which stores the running
 * task. Dispose cancels both token sources and releases them. The static examples show plain,
 * callback-based and chained use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuataLor.Async
{
    public class CancelableOperation : IDisposable
    {
        public string Name { get; protected set; }

        /// <summary>
        /// Linked source over _internalCts and, after WithToken, over every added external token;
        /// its token is the one the user function sees.
        /// </summary>
        public CancellationTokenSource LinkedCts { get; protected set; }

        /// <summary>
        /// Time limit for one run; Timeout.InfiniteTimeSpan turns the timer off.
        /// </summary>
        internal TimeSpan timeOutMs { get; set; }

        /// <summary>
        /// 外部取消输入token，<br />
        /// 后续可以通过 <see cref="innerToken"/> 获得具体详情
        /// </summary>
        protected readonly CancellationTokenSource _internalCts = new CancellationTokenSource();

        /// <summary>
        /// volatile because Dispose and the timeout continuation, which runs on the default
        /// scheduler, can read and write it from other threads.
        /// </summary>
        protected volatile bool _disposed;

        public bool IsDispose => _disposed;

        /// <summary>
        /// Set only when the function returns without an internal cancel; the timeout continuation
        /// reads it to skip cancelling finished work.
        /// </summary>
        protected volatile bool IsAsyncFunComplete = false;

        /// <summary>
        /// Replaced on each WithToken, so the function receives whichever instance is current when
        /// Start runs.
        /// </summary>
        protected InnerToken innerToken { get; set; }

        /// <summary>
        /// Starts with a linked source over the internal token alone; WithToken rebuilds it once
        /// external tokens are added.
        /// </summary>
        protected CancelableOperation()
        {
            LinkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                _internalCts.Token);
            innerToken = new InnerToken(LinkedCts.Token);
        }

        public virtual void Dispose()
        {
            // Second and later calls return at once, so the sources are cancelled and disposed
            // only once.
            if (_disposed) return;
            _disposed = true;
            try
            {
                // The inner try swallows any exception from Cancel, including ones thrown by
                // registered callbacks, and the finally still disposes the internal source.
                try
                {
                    // If the timeout has already cancelled, nothing is cancelled again and the
                    // reason stays InnerTimeOut.
                    if (!_internalCts.IsCancellationRequested)
                    {
                        // The reason is written before Cancel because registered callbacks run
                        // inside Cancel and read it there.
                        innerToken.CancelReson = CancelReson.DisposeCancel;
                        _internalCts.Cancel();

                        if (System.Diagnostics.Debugger.IsAttached)
                            if (!IsAsyncFunComplete)
                                Console.WriteLine($"[{Name}] 外部取消");
                    }
                }
                catch { }
            }
            finally
            {
                _internalCts.Dispose();
            }

            //! 其他内部的cts也要自己dispose
            LinkedCts?.Dispose();
        }
    }

    /// <summary>
    /// Typed operation: the result of the user function becomes the result of the task returned by
    /// Start.
    /// </summary>
    public class CancelableOperation<T> : CancelableOperation
    {
        /// <summary>
        /// token传实际任务执行过程 用户需要监听这个事件来中止异步方法
        /// </summary>
        private readonly Func<InnerToken, Task<T>> asyncFunc;

        private CancelableOperation continuation;

        /// <summary>
        /// Static in a generic class, so each closed type such as CancelableOperation&lt;int&gt;
        /// has its own counter shared by all its instances.
        /// </summary>
        private static long index;

        public CancelableOperation<T> SetName(string name)
        {
            // Appends the next counter value: with the counter at 0, SetName("A") gives "A1", and
            // a later SetName("B") on the same T gives "B2"; returns this for chaining.
            Name = string.Format("{0}{1}", name, Interlocked.Increment(ref index));
            return this;
        }

        /// <summary>
        /// Non-null once Start has run; WithToken uses that to refuse new tokens.
        /// </summary>
        protected volatile Task<T> _task;

        /// <summary>
        /// Kept so each rebuild links all tokens added so far, not just the newest.
        /// </summary>
        private readonly List<CancellationToken> _externalTokens = new List<CancellationToken>();

        protected CancelableOperation() : base()
        {
        }

        /// <summary>
        /// <para>
        /// 传递的token会与本身的_internalCts进行链接<br />
        /// 源token可以cancle本操作，但不是总控，而是总控op同步cancel
        /// </para>
        /// <para>
        /// 在 <see cref="Start"/> 之前，可多次调用以添加外部 token。<br />
        /// Start 后不允许再添加。
        /// </para>
        /// </summary>
        public CancelableOperation<T> WithToken(CancellationToken parentToken)
        {
            // CancellationToken.None can never cancel, so it is ignored, even on a disposed
            // operation.
            if (parentToken == CancellationToken.None)
                return this;

            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);

            if (_task != null)
                throw new InvalidOperationException("Cannot add token after Start() has been called.");

            _externalTokens.Add(parentToken);

            // The linked source is rebuilt rather than extended because a linked
            // CancellationTokenSource cannot take more tokens after it is created.
            RebuildLinkedCts();
            return this;
        }

        /// <summary>
        /// 重建 linked CTS
        /// </summary>
        private void RebuildLinkedCts()
        {
            // Internal token first, then every external token; cancelling any one of them cancels
            // the new linked token.
            var tokens = new List<CancellationToken>
            {
                _internalCts.Token
            };

            tokens.AddRange(_externalTokens);

            var oldLinkedCts = LinkedCts;

            LinkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                tokens.ToArray());

            // A fresh InnerToken wraps the new linked token, so its CancelReson starts at None.
            innerToken = new InnerToken(LinkedCts.Token);

            // The old linked source is disposed only after its replacement exists; no running
            // function holds it, because WithToken refuses tokens once Start has run.
            oldLinkedCts?.Dispose();
        }

        private Task<T> Task => _task;

        /// <summary>
        /// Default limit of 45000 ms, i.e. 45 seconds.
        /// </summary>
        public CancelableOperation(
            Func<InnerToken, Task<T>> asyncFunc) : this(asyncFunc, 45000)
        {
        }

        /// <summary>
        /// Milliseconds; -1 becomes Timeout.InfiniteTimeSpan, since TimeSpan.FromMilliseconds(-1)
        /// equals it.
        /// </summary>
        public CancelableOperation(
            Func<InnerToken, Task<T>> asyncFunc,
            long miniSecond) : this(asyncFunc, TimeSpan.FromMilliseconds(miniSecond))
        {

        }

        public CancelableOperation(
            Func<InnerToken, Task<T>> asyncFunc,
            TimeSpan timeout)
        {
            this.asyncFunc = asyncFunc;

            if (asyncFunc == null)
                throw new ArgumentNullException("asyncFunc");
            // Accepts Infinite or any positive span: 0 ms or -5 ms throws, -1 ms does not.
            if (timeout != Timeout.InfiniteTimeSpan && timeout <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException("timeout", "Timeout must be positive or Infinite.");
            timeOutMs = timeout;

        }

        public virtual Task<T> Start()
        {
            // timeoutMs==-1为无限期等待
            _task = ExecuteAsync(asyncFunc, innerToken);

            if (timeOutMs != Timeout.InfiniteTimeSpan)
            {
                // Task.Delay is bound to _internalCts, so a Dispose before the limit cancels the
                // delay and OnlyOnRanToCompletion keeps the continuation from running.
                var timeoutTask = System.Threading.Tasks.Task.Delay(timeOutMs, _internalCts.Token);

                timeoutTask.ContinueWith(_ =>
                {
                    // Does nothing if Dispose has already cancelled or the function finished
                    // cleanly: with a 400 ms limit and a function done at 300 ms,
                    // IsAsyncFunComplete is true and nothing is cancelled.
                    if (!_internalCts.IsCancellationRequested && !IsAsyncFunComplete)
                    {
                        // Written before Cancel so cancel callbacks see InnerTimeOut.
                        innerToken.CancelReson = CancelReson.InnerTimeOut;
                        try
                        {
                            if (System.Diagnostics.Debugger.IsAttached)
                                if (!IsAsyncFunComplete)
                                    Console.WriteLine($"[{Name}] 超时未完成");

                            // The ObjectDisposedException handler covers a Dispose that slips in
                            // between the check above and this call.
                            _internalCts.Cancel();
                        }
                        catch (ObjectDisposedException)
                        {
                            // ignore
                        }
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            }

            return _task;
        }

        private async Task<T> ExecuteAsync(Func<InnerToken, Task<T>> asyncFunc, InnerToken ct)
        {
            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 开始执行");

            // If a token is already cancelled, for example an external one, the task faults before
            // the function is called.
            ct.Token.ThrowIfCancellationRequested();

            var res = await asyncFunc(ct)
                .ConfigureAwait(false);

            // Only the internal source is checked, so a cancel that arrives solely through a
            // WithToken token skips this branch. After a timeout or dispose, a result that
            // implements ICancelableOperationResult, such as TSExecuteResult, is passed on. Any
            // other result is replaced by an OperationCanceledException.
            if (_internalCts.IsCancellationRequested)
            {
                if (!(res is ICancelableOperationResult))
                {
                    throw new OperationCanceledException($"{Name}已取消，但用户代码并未进行判断");
                }

                if (System.Diagnostics.Debugger.IsAttached)
                    Console.WriteLine($"[{Name}] 取消，未报错，通过ICancelableOperationResult向后传达");
            }
            else
            {
                // Marks clean completion so a later timer tick cancels nothing.
                IsAsyncFunComplete = true;
            }

            if (System.Diagnostics.Debugger.IsAttached)
                Console.WriteLine($"[{Name}] 执行完成");

            return res;
        }

        /// <summary>
        /// Builds a CancelableOperationCombine that runs asyncFunc with this operation's result;
        /// timeout is in milliseconds, -1 for none. Starting the returned step also starts this
        /// one.
        /// </summary>
        [Obsolete]
        private CancelableOperation<U> ContinueWith<U>(
            Func<InnerToken, T, Task<U>> asyncFunc,
            long timeout)
        {
            var c = new CancelableOperationCombine<T, U>(asyncFunc, this, timeout);
            continuation = c;

            return c;
        }

        /// <summary>
        /// The function needs 500 ms but the limit is 400 ms. The timer cancels the linked token,
        /// Task.Delay throws, and the catch prints the exception instead of "over".
        /// </summary>
        public static async void ExampleTest1()
        {   // 如果一切正常 最后才缩减资源，如果中途取消则立刻缩减资源。
            var opt = new CancelableOperation<Unit>(
                async token =>
                {
                    // 模拟长时间操作
                    await System.Threading.Tasks.Task.Delay(500, token.Token);
                    token.Token.ThrowIfCancellationRequested();

                    return Unit.Value;
                },
                TimeSpan.FromMilliseconds(400));
            // 等待结果
            try
            {
                await opt.Start();
                Console.WriteLine("over");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Bridges a callback API with a TaskCompletionSource; the work reports after 1500 ms
        /// against a 1000 ms limit. At the limit the registration prints 内部超时 and cancels tcs, so
        /// the await throws. The catch then calls release, and haveRelease stops the late callback.
        /// </summary>
        public static async void ExampleTest2()
        {
            bool haveRelease = false;
            Action<Action<int>, CancellationToken> doSomething =
                (callBack, tocken) =>
                {
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(1500, tocken);
                        if (!haveRelease)
                        {   // 这里去掉后 如果不获取result 运行完following会导致物料罐相关方法被释放
                            Console.WriteLine("doSomething finish");
                            callBack(1);
                        }
                    });
                };

            Action release =
                () =>
                {
                    haveRelease = true;
                    Console.WriteLine("release");
                };

            var opt = new CancelableOperation<int>(
                async token =>
                {
                    TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();

                    // The registration is disposed when the function leaves the using block, so a
                    // cancel after completion no longer touches tcs.
                    using (var _ = token.Token.Register(
                        () =>
                        {
                            if (token.CancelReson == CancelReson.DisposeCancel)
                            {
                                Console.WriteLine("外部取消");
                            }
                            else
                            {
                                Console.WriteLine("内部超时");
                            }
                            tcs.TrySetCanceled(token.Token);
                        }
                        )
                    )
                    // 调起测量
                    {
                        doSomething(
                            a =>
                            {
                                tcs.TrySetResult(a);
                            },
                            token.Token);

                        var value = await tcs.Task.ConfigureAwait(false);

                        release();

                        return value;
                    }
                },
                1 * 1000);

            // This dispose runs only after 100 s, long after the 1 s timeout, and the finally
            // below disposes the operation first.
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(1000 * 100);
                opt.Dispose();
            });

            try
            {
                Console.WriteLine($"result : {await opt.Start()}");
            }
            catch (Exception ex)
            {
                release();
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                opt.Dispose();
            }
        }

        /// <summary>
        /// Same bridge, but the cancel path completes tcs with a TSExecuteResult, which as an
        /// ICancelableOperationResult is passed on instead of throwing. Two ContinueWith steps
        /// follow, and opt is the last step. Disposing it after 10 ms cascades through each step's
        /// previous operation back to the first.
        /// </summary>
        public static async void ExampleTest3()
        {
            bool haveRelease = false;
            Action<Action<int>, CancellationToken> doSomething =
                (callBack, tocken) =>
                {
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(1500, tocken);
                        if (!haveRelease)
                        {   // 这里去掉后 如果不获取result 运行完following会导致物料罐相关方法被释放
                            Console.WriteLine("doSomething finish");
                            callBack(1);
                        }
                    });
                };

            Action release =
                () =>
                {
                    haveRelease = true;
                    Console.WriteLine("release");
                };

            var opt = new CancelableOperation<TSExecuteResult>(
                async token =>
                {
                    TaskCompletionSource<TSExecuteResult> tcs = new TaskCompletionSource<TSExecuteResult>();

                    using (var _ = token.Token.Register(
                        () =>
                        {
                            if (token.CancelReson == CancelReson.DisposeCancel)
                            {
                                Console.WriteLine("外部取消");
                            }
                            else
                            {
                                Console.WriteLine("内部超时");
                            }
                            tcs.TrySetResult(new TSExecuteResult());
                        }
                        )
                    )
                    // 调起测量
                    {
                        doSomething(
                            a =>
                            {
                                tcs.TrySetResult(new TSExecuteResult());
                            },
                            token.Token);

                        var value = await tcs.Task.ConfigureAwait(false);

                        release();

                        return value;
                    }
                },
                1600)
            .ContinueWith<string>(
                async (token, lastRes) =>
                {
                    Console.WriteLine($"get lastRes {lastRes}");
                    await System.Threading.Tasks.Task.Delay(1000, token.Token);
                    Console.WriteLine("done1");
                    return "done1";
                },
                1200).SetName("步骤一")
            .ContinueWith(
                async (token, lastRes) =>
                {
                    Console.WriteLine("get lastRes " + lastRes);

                    await System.Threading.Tasks.Task.Delay(1000, token.Token);
                    Console.WriteLine("done2");
                    return "done2";
                },
                3000).SetName("步骤二");

            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(10);
                opt.Dispose();
            });

            try
            {
                // Starting the last step starts every earlier step through its wait on the
                // previous one.
                Console.WriteLine($"final result : " + await opt.Start());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
            }
        }
    }


    /// <summary>
    /// Pairs the cancellation token given to the user function with the reason for the cancel; only
    /// code in this assembly can set the reason.
    /// </summary>
    public class InnerToken
    {
        public readonly CancellationToken Token;

        public CancelReson CancelReson { get; internal set; } = CancelReson.None;

        internal InnerToken(CancellationToken token)
        {
            Token = token;
        }

        #region Token绑定语法糖
        /// <summary>
        /// Creates a fresh TaskCompletionSource and Completation and registers them as the next
        /// overload does.
        /// </summary>
        public CancellationTokenRegistration RegistComplete<T>(
            out TaskCompletionSource<TSExecuteResult<T>> tcs,
            out Completation completation)
        {
            tcs = new TaskCompletionSource<TSExecuteResult<T>>();
            completation = new Completation();

            return RegistComplete(tcs, completation);
        }

        public CancellationTokenRegistration RegistComplete<T>(
            TaskCompletionSource<TSExecuteResult<T>> tcs,
            Completation completation)
        {
            // On cancel, completes tcs with the cancel or timeout result that matches CancelReson
            // at that moment. The shared Completation lets only the first of this and any normal
            // completion set the result. If the token is already cancelled, Register runs the
            // callback at once.
            return Token.Register(
                () =>
                {
                    tcs.CommonSafeComplete(CancelReson.ToTsExecuteResult<T>(), completation);
                }
                );
        }

        public CancellationTokenRegistration RegistComplete<T>(
            TaskCompletionSource<TSExecuteResult<T>> tcs,
            Completation completation,
            Action releaseAction)
        {
            // Same as above, and also runs releaseAction when the result set here is not a
            // success.
            return Token.Register(
                () =>
                {
                    tcs.CommonSafeComplete(CancelReson.ToTsExecuteResult<T>(), completation, releaseAction);
                }
                );
        }
        #endregion
    }

}

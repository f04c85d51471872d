/*
 * Wraps an asynchronous user function so it can be stopped by an internal timeout, by Dispose, or
 * by external tokens added before it starts. The base class owns an internal cancellation source
 * and a linked source built on it; the function receives an InnerToken over the linked token and
 * can read the reason stored in CancelReson. Callers configure with SetName and WithToken, then
 * call Start, which runs the function and arms a timeout timer on the internal token. Both timeout
 * and Dispose write the reason before cancelling, so callbacks registered on the token see the
 * right value.
 */
namespace QuataLor.Async
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class CancelableOperation : IDisposable
    {
        // 执行完成的任务会留下对应对象 必须dispose
        protected readonly CancellationTokenSource _internalCts= new CancellationTokenSource();
        // 异步方法执行代码的结束标志:fun是否自然执行完成 后续检测不共用_task是否执行完 因为task执行代码会被到任务取消 fun可能在任务执行完收到取消 发现无法抛异常截停
        protected volatile bool IsAsyncFunComplete = false;
        /// <summary>
        /// Starts with a linked source over the internal token alone; WithToken in the derived
        /// class replaces both it and innerToken when external tokens join.
        /// </summary>
        protected CancelableOperation()
        {
            LinkedCts = CancellationTokenSource.CreateLinkedTokenSource(_internalCts.Token);
            innerToken = new InnerToken(LinkedCts.Token);
        }
        /// <summary>
        /// 标记任务名链接回调参数是否被dispose worker会用到
        /// </summary>
        public string Name {get;protected set;}
        public CancellationTokenSource LinkedCts { get; protected set;}
        protected InnerToken innerToken {get;  set;}
        protected volatile bool _disposed;
        internal TimeSpan timeOutMs { get; set; }
        public bool IsDispose => _disposed;
    
        /// <summary>
        /// Runs its body once: the first call records DisposeCancel before cancelling the internal
        /// source, so callbacks registered on the token see that reason, then disposes both
        /// sources. A source already cancelled, for example by the timeout, keeps its earlier
        /// reason. Exceptions from Cancel, including those thrown by registered callbacks, are
        /// swallowed so disposal still completes.
        /// </summary>
        public virtual void Dispose() {
            if (_disposed) return;
            _disposed = true;
            try
            {
                if (!_internalCts.IsCancellationRequested)
                {
                    // 指示dispose取消任务
                    innerToken.CancelReson = CancelReson.DisposeCancel;
                    _internalCts.Cancel();
                    
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        if (!IsAsyncFunComplete)
                        {
                            Console.WriteLine($"[{Name}] 外部取消");
                        }
                    }

                }
            }
            catch { /* ignore */ }
            finally
            {
                _internalCts.Dispose();
            }
            if (LinkedCts != null)
            {
                LinkedCts.Dispose();
            }
        }
        
    }
   

    public class CancelableOperation<T> : CancelableOperation
    {
        
        protected volatile Task<T> _task;
        

        /// <summary>
        /// Static in a generic class, so each closed type such as CancelableOperation&lt;int&gt;
        /// keeps its own counter; the first SetName("step") on that type gives "step1".
        /// </summary>
        private static long index = 0;
        private readonly Func<InnerToken, Task<T>> asyncFunc;

        /// <summary>
        /// Continuation（后续步骤）是与 OperationThenCancelableOperation原始任务 关联的下一个操作，它接收操作的结果。
        /// 需要有一个对象来管理，当前任务的取消或超时，销毁也要销毁nextTask
        /// </summary>
        private CancelableOperation continuation;
        public CancelableOperation<T> SetName(string name)
        {
            Name = string.Format("{0}{1}", name, Interlocked.Increment(ref index));
            return this;
        }
        protected CancelableOperation()
            {
               
            }
        /// <summary>
        /// // WithToken 引入外部取消 parentToken的取消会传递到linkCts，也可以直接回调触发_cts.Cancel()
        /// </summary>

         private readonly List<CancellationToken> _externalTokens = new List<CancellationToken>();
        /// <summary>
        /// Must be called before Start. CancellationToken.None is ignored since it can never
        /// cancel; any other token is kept and the linked source is rebuilt over the internal token
        /// plus every token added so far.
        /// </summary>
        public CancelableOperation<T> WithToken(CancellationToken parentToken)
        {
            if (parentToken == CancellationToken.None)
                return this;
            
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);
            if (_task != null)
                throw new InvalidOperationException("Cannot add token after Start() has been called.");
            
            // 参与联合的token
            _externalTokens.Add(parentToken);
            RebuildLinkedCts();
            
            return this;
        }

        /// <summary>
        /// Creates the new linked source and InnerToken before disposing the old source, so
        /// LinkedCts never points at a disposed source; the replacement starts with a fresh
        /// InnerToken.
        /// </summary>
        private void RebuildLinkedCts()
        {
            var tokens = new List<CancellationToken> { _internalCts.Token };
            tokens.AddRange(_externalTokens);

            var oldCts = LinkedCts;          // ← 保留旧的
            LinkedCts = CancellationTokenSource
                .CreateLinkedTokenSource(tokens.ToArray());
            innerToken = new InnerToken(LinkedCts.Token);

            oldCts?.Dispose();               // ← 此时再释放旧的
        }
        
        private Task<T> Task => _task;
        
        /// <summary>
        /// Default timeout is 45000 ms, that is 45 seconds.
        /// </summary>
        public CancelableOperation(Func<InnerToken, Task<T>> asyncFunc) : this(asyncFunc, 45000L) { }
        
        public CancelableOperation(Func<InnerToken, Task<T>> asyncFunc, long miniSecond) : this(asyncFunc, TimeSpan.FromMilliseconds(miniSecond)) { }
        /// <summary>
        /// Accepts any positive span or Timeout.InfiniteTimeSpan; zero or negative throws
        /// ArgumentOutOfRangeException, and a null function throws ArgumentNullException.
        /// </summary>
        public CancelableOperation(Func<InnerToken, Task<T>> asyncFunc, TimeSpan timeout)
        {
            this.asyncFunc = asyncFunc;
            if (asyncFunc == null)
            {
                throw new ArgumentNullException("asyncFunc");
            }
            if (timeout != Timeout.InfiniteTimeSpan && timeout <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("timeout", "Timeout must be positive or Infinite.");
            }
            timeOutMs = timeout;
        }

        /// <summary>
        /// Runs the function with the current innerToken, so every WithToken call must come first.
        /// The timer waits on the internal token: if Dispose cancels first, the delay ends
        /// cancelled and the OnlyOnRanToCompletion continuation never runs. When the delay
        /// finishes, the continuation cancels only if nothing has cancelled yet and the function
        /// has not completed, recording InnerTimeOut before Cancel; the ObjectDisposedException
        /// catch covers a Dispose that released the source in between.
        /// </summary>
        public virtual Task<T> Start()
        {
            _task = ExecuteAsync(asyncFunc, innerToken);

            
            // 内置超时
            // Task.Delay超时时间过后
            if (timeOutMs != Timeout.InfiniteTimeSpan) {
                var _timeOutTask = System.Threading.Tasks.Task.Delay(timeOutMs, _internalCts.Token);
                _timeOutTask.ContinueWith(_ => {
                    if (!_internalCts.IsCancellationRequested&& !IsAsyncFunComplete)
                    {
                        // 指示是内置超时取消
                        innerToken.CancelReson = CancelReson.InnerTimeOut;
                        try
                        {
                            if (System.Diagnostics.Debugger.IsAttached)
                            {
                                if (!IsAsyncFunComplete)
                                {
                                    Console.WriteLine($"[{Name}] 超时未完成");
                                }
                            }
                            _internalCts.Cancel(); // 过期 强制回滚
                        }
                        catch (ObjectDisposedException) { /* 已取消过，忽略 */ }
                    }
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
            }
            return _task;
        }
        /// <summary>
        /// Checks the token again before calling the function, so an operation already cancelled,
        /// for instance through an external token, fails without running it. Afterwards only the
        /// internal source is checked: after a timeout or Dispose, a result that is not
        /// ICancelableOperationResult becomes OperationCanceledException, while one that is gets
        /// returned for callers to inspect. IsAsyncFunComplete is set only on the uncancelled path,
        /// which stops a later timeout from cancelling; a function that returns normally after only
        /// an external token cancelled also counts as complete.
        /// </summary>
        private async Task<T> ExecuteAsync(Func<InnerToken, Task<T>> asyncFunc, InnerToken ct)
        {
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Console.WriteLine($"[{Name}] 开始执行");
            }
           
            ct.Token.ThrowIfCancellationRequested(); //在内部在检测一次
            // 执行业务代码
            var fun = asyncFunc(ct);
            var res =await fun.ConfigureAwait(false);
            if (_internalCts.IsCancellationRequested)
            {
                if (!(res is ICancelableOperationResult))
                    throw new OperationCanceledException(Name + "已取消，但用户代码并未进行判断");
                else
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        Console.WriteLine($"[{Name}] 取消，未报错，通过ICancelableOperationResult向后传达");
                    }
                }
            }
            else
            {
                IsAsyncFunComplete = true;
            }
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Console.WriteLine($"[{Name}] 执行完成");
            }
            return res;
        }

        /// <summary>
        /// 构建后续步骤，throw异常会记录异常并停止后续任务
        /// asyncFunc 任务回调
        /// timeout 超时时间
        /// </summary>
        [Obsolete]
        private CancelableOperation<U> ContinueWith<U>(Func<InnerToken, T, Task<U>> asyncFunc, long timeout)
        {
            // T 前面任务的返回值类型 U 当前任务的返回值类型
            var nextOperation = new CancelableOperationCombine<T, U>(asyncFunc, this, timeout);
            // 将当前的 Continuation 指向构建好的 CancelableOperationCombine 对象。
            continuation = nextOperation;
            // 返回新构建的 CancelableOperationCombine 对象，以便进一步操作（如继续链式操作或取消）。
            return nextOperation;
        }

        /// <summary>
        /// 示例：如何使用CancelableOperation
        /// </summary>
        public static async void ExampleTest1()
        {
            // The 500 ms delay outlasts the 400 ms timeout, so at 400 ms the internal cancel ends
            // Delay with TaskCanceledException, Start's task fails, and the catch prints the
            // exception instead of over.
            var option = new CancelableOperation<Unit>(async token =>
            {
                await System.Threading.Tasks.Task.Delay(500, token.Token);
                token.Token.ThrowIfCancellationRequested();
                return Unit.Value;

            }, TimeSpan.FromMilliseconds(400));
            try
            {
                await option.Start();
                Console.WriteLine("over");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// 示例：手动实现doSomething配合使用
        /// </summary>
        public static async void ExampleTest2()
        {
            var haveRelease = false;
            // Simulated callback API that finishes after 1500 ms; haveRelease suppresses the
            // callback once release has run.
            Action<Action<int>, CancellationToken> doSomething = (callBack, tocken) =>
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1500, tocken);
                    if (!haveRelease)
                    {
                        Console.WriteLine("doSomething finish");
                        callBack(1);
                    }
                });
            };
            Action release = () =>
            {
                haveRelease = true;
                Console.WriteLine("release");
            };
            // With a 1000 ms timeout and a 1500 ms doSomething, the timeout fires first:
            // CancelReson is already InnerTimeOut when the registration runs, so it prints the
            // timeout message and cancels the TaskCompletionSource, the await throws, and release
            // runs in the outer catch rather than inside.
            var option = new CancelableOperation<int>(async token =>
            {
                // 用 TCS 桥接外部回调
                var tcs = new TaskCompletionSource<int>();

                // 把取消钩子挂到 token 上
                var register = token.Token.Register(() =>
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
                });
                using (register)
                {
                    doSomething(a =>
                    {
                        tcs.TrySetResult(a);
                    }, token.Token); // 把真实 token 传给 doSomething

                    var value = await tcs.Task
                                     .ConfigureAwait(false);

                    release();

                    return value;
                }
            }, 1000);
            // This delayed Dispose comes long after the finally block has disposed the operation,
            // so it returns at the _disposed check.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(100000);
                option.Dispose();
            });
            try
            {
                Console.WriteLine($"result : {await option.Start()}");
            }
            catch (Exception ex)
            {
                release();
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                option.Dispose();
            }
        }

        /// <summary>
        /// 示例：手动实现doSomething配合使用
        /// </summary>
        public static async void ExampleTest3()
        {
            var haveRelease = false;
            Action<Action<int>, CancellationToken> doSomething = (callBack, tocken) =>
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1500, tocken);
                    if (!haveRelease)
                    {
                        Console.WriteLine("doSomething finish");
                        callBack(1);
                    }
                });
            };
            Action release = () =>
            {
                haveRelease = true;
                Console.WriteLine("release");
            };
            // On cancellation the TaskCompletionSource is completed with a result instead of being
            // cancelled, so the function returns normally and ExecuteAsync throws or passes the
            // result on depending on whether TSExecuteResult implements
            // ICancelableOperationResult. option holds the last step of the chain, so Start and
            // the Dispose after 10 ms act on that step.
            var option = new CancelableOperation<TSExecuteResult>(async token =>
            {
                // 用 TCS 桥接外部回调
                var tcs = new TaskCompletionSource<TSExecuteResult>();

                // 把取消钩子挂到 token 上
                var register = token.Token.Register(() =>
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
                });
                using (register)
                {
                    doSomething(a =>
                    {
                        tcs.TrySetResult(new TSExecuteResult());
                    }, token.Token); // 把真实 token 传给 doSomething

                    var value = await tcs.Task
                                     .ConfigureAwait(false);
                    release();
                    return value;
                }
            }, 1600).ContinueWith(async (token, lastRes) =>
            {
                Console.WriteLine($"get lastRes {lastRes}");
                await System.Threading.Tasks.Task.Delay(1000, token.Token);
                Console.WriteLine("done1");
                return "done1";
            }, 1200).SetName("步骤一")
            .ContinueWith(async (token, lastRes) =>
            {
                Console.WriteLine("get lastRes " + lastRes);
                await System.Threading.Tasks.Task.Delay(1000, token.Token);
                Console.WriteLine("done2");
                return "done2";
            }, 3000).SetName("步骤二");
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(10);
                option.Dispose();
            });
            try
            {
                Console.WriteLine("final result : " + await option.Start());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}

/*
 * Adds timeouts to tasks by racing each task against a delay. On timeout a TimeoutException is
 * thrown, but the raced task itself is not cancelled and keeps running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public static class TaskExtend
{
    // 返回值的Task超时
    public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, TimeSpan timeout)
    {
        using (var timeoutCancellationTokenSource = new CancellationTokenSource())
        {
            // If the task wins, the timer is cancelled and the task awaited, so its result or its
            // own exception passes through; a 2 s timeout on a task ending at 1 s returns its
            // value.
            var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
            if (completedTask == task)
            {
                timeoutCancellationTokenSource.Cancel();
                return await task;
            }
            throw new TimeoutException("操作超时");
        }
    }
    // task.wait 有返回值异常会被屏蔽 这种await task写法可实现无返回值的超时
    // 如果超时使上级代码执行异常 要再序列话到外面 可以通过外层await 捕获异常实现
    public static async Task TimeoutAfter(this Task task, TimeSpan timeout)
    {
        using (var timeoutCancellationTokenSource = new CancellationTokenSource())
        {
            // Awaiting the finished task rethrows its own exception directly, rather than wrapped
            // in AggregateException as Wait would.
            var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
            if (completedTask == task)
            {
                timeoutCancellationTokenSource.Cancel();
                // Await原始任务（或任何等待部分） - 因此如果原始任务抛出，异常会被路由出去。
                await task;  // 这里此方法只执行到这一步就是会验证task 退出函数 await取得Task异常
            }
            else
            {
                throw new TimeoutException("操作超时");
            }
        }
    }
}

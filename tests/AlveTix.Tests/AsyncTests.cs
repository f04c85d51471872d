using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using Xunit;

// The test classes run one after another: the host crashed now and then when they ran side by side (as in Viewers.Tests).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlveTix.Tests
{
    /// <summary>The cancelable operations the total-station commands run on.</summary>
    public class AsyncTests
    {
        /// <summary>An operation that only completes through its token, like a command awaiting a device reply.</summary>
        private static CancelableOperation<TSExecuteResult<int>> WaitForReply(TimeSpan timeout, Func<TaskCompletionSource<TSExecuteResult<int>>, Completation, Task> reply = null)
        {
            return new CancelableOperation<TSExecuteResult<int>>(token =>
            {
                token.RegistComplete(out TaskCompletionSource<TSExecuteResult<int>> tcs, out Completation completation);
                reply?.Invoke(tcs, completation);
                return tcs.Task;
            }, timeout);
        }

        [Fact]
        public async Task ReplyBeforeTimeoutGivesItsResult()
        {
            var op = WaitForReply(TimeSpan.FromSeconds(5), async (tcs, c) =>
            {
                await Task.Delay(50);
                tcs.CommonSafeComplete(42, c);
            }).SetName("measure");

            var res = await op.Start();

            Assert.True(res.IsSuccess);
            Assert.Equal(42, res.Content);
            Assert.StartsWith("measure", op.Name);
            op.Dispose();
        }

        [Fact]
        public async Task NoReplyEndsAsTimeout()
        {
            var op = WaitForReply(TimeSpan.FromMilliseconds(100));
            var res = await op.Start();
            Assert.False(res.IsSuccess);
            Assert.True(res.IsTimeOutCancel);
            Assert.False(res.IsOutterCancel);
        }

        [Fact]
        public async Task DisposeCancelsFromOutside()
        {
            var op = WaitForReply(Timeout.InfiniteTimeSpan);
            var task = op.Start();
            op.Dispose();
            var res = await task;
            Assert.True(res.IsOutterCancel);
            Assert.True(op.IsDispose);
        }

        [Fact]
        public async Task ParentTokenCancelsTheOperation()
        {
            var parent = new CancellationTokenSource();
            var op = WaitForReply(TimeSpan.FromSeconds(5)).WithToken(parent.Token);
            var task = op.Start();
            parent.Cancel();
            var res = await task;
            // an outside token leaves the reason unset, which counts as an outside cancel
            Assert.True(res.IsOutterCancel);
            Assert.Throws<InvalidOperationException>(() => op.WithToken(new CancellationTokenSource().Token));
        }

        [Fact]
        public async Task FirstCompletionWins()
        {
            var op = WaitForReply(TimeSpan.FromSeconds(5), (tcs, c) =>
            {
                tcs.CommonSafeComplete(new Exception("device error"), c);
                tcs.CommonSafeComplete(1, c);
                return Task.CompletedTask;
            });
            var res = await op.Start();
            Assert.False(res.IsSuccess);
            Assert.Equal("device error", res.ErrorMessage);
        }

        [Fact]
        public async Task CancelledWorkThatIgnoresTheTokenThrows()
        {
            var op = new CancelableOperation<int>(async token =>
            {
                // waits long past the 50 ms timeout, or until it cancels, and returns a plain value either way
                await Task.WhenAny(Task.Delay(10000, token.Token));
                return 1;
            }, 50);
            await Assert.ThrowsAsync<OperationCanceledException>(() => op.Start());
        }

        [Fact]
        public async Task DisposingTheLastStepCancelsTheChain()
        {
            // ExampleTest3 chains two steps onto a reply and disposes the last step 10 ms after Start
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                CancelableOperation<int>.ExampleTest3();
                for (int i = 0; i < 100 && !output.ToString().Contains("final result") && !output.ToString().Contains("Exception"); i++)
                    await Task.Delay(50);
            }
            finally
            {
                Console.SetOut(console);
            }
            // the chain ends in an exception (a cancel, or the disposed step refusing to start), and no step runs its function
            Assert.Contains("Exception", output.ToString());
            Assert.DoesNotContain("done1", output.ToString());
            Assert.DoesNotContain("final result", output.ToString());
        }

        [Fact]
        public void NonPositiveTimeoutIsRejected()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new CancelableOperation<int>(t => Task.FromResult(1), 0));
        }
    }
}

/*
 * Drives a protective cover by sending rise or decline byte commands to the connection manager and
 * checking the replies with the configured IProtectCoverProtocol. setProtectCover is the shared
 * path. Each round it installs a receive handler, sends the next request and waits for a matching
 * reply or the per-send time, up to the protocol's send limit. A matching reply completes the
 * result and cancels the current wait. Every new operation goes through CurrentOperating, which
 * disposes the one it replaces.
 */
using QuariLor;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataLor.Async;
using QuariLor;
namespace TsControlor
{
    public abstract class BaseBinaryProtectCover : BaseProtectCover, IProtocolProtectCover
    {
        public BaseBinaryProtectCover()
        {
            Name = "BinaryProtectCover";
            Alias = QuariLor.FormatHelper.GetWord("Universal_protective_cover");
        }

        public IProtectCoverProtocol ProtectCoverProtocol { get; set; }

        /// <summary>
        /// Holds the first decline command decoded as UTF-8, used only for the log line; later
        /// commands do not refresh it.
        /// </summary>
        string closeCoverCmd = null;

        /// <summary>
        /// Sends the first decline request (index 0, so the protocol resets first) and returns the
        /// write result without waiting for a reply.
        /// </summary>
        public CommonExecuteResult DeclineCoverAsync()
        {
            if (ProtectCoverProtocol == null)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Protective_cover_not_configured_with_protocol")));
            else if (CommManager == null)
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Protective_cover_not_connected")));
            else
            {
                var cmd = ProtectCoverProtocol.GetDeclineCoverCmd(0);
                if (closeCoverCmd == null)
                    closeCoverCmd = Encoding.UTF8.GetString(cmd);
                Logger?.Invoke(FormatHelper.GetWord("Regularly_send_instructions_to_close_the_protective_cover", closeCoverCmd), this as IProtectCover);
                // Replaces any handler set by a running setProtectCover, so replies after this
                // point are only logged and no longer complete that operation.
                CommManager.OnNewBytesReceive = (bytes, count) =>
                {
                    Logger?.Invoke(FormatHelper.GetWord("Received_protective_cover_instruction_format", Encoding.UTF8.GetString(bytes, 0, count)), this as IProtectCover);
                    return Task.CompletedTask;
                };
                return CommManager.WriteByte(cmd);
            }
        }
        #region 协议通用

        IDisposable currentOperating = null;
        protected IDisposable CurrentOperating
        {
            set
            {
                // Exchange atomically returns the previous operation, which is disposed unless it
                // is the same instance; errors from its Dispose are ignored.
                var old = System.Threading.Interlocked.Exchange(ref currentOperating, value);
                if (old != null && old != value)
                {
                    try
                    {
                        old.Dispose();
                    }
                    catch { }
                }
            }
        }

        public virtual CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> RiseCoverAsync(int timeOutMs, Func<bool> isEnableWait)
            => setProtectCover(timeOutMs, true, isEnableWait).SetName(nameof(RiseCoverAsync));
        public virtual CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> DeclineCoverAsync(int timeOutMs, Func<bool> isEnableWait)
            => setProtectCover(timeOutMs, false, isEnableWait).SetName(nameof(DeclineCoverAsync));

        /// <summary>
        /// shouldWait is checked only before each send. Example: with MaxSendCmdCount 3 and
        /// CoverOpationTimeuse 30000, requests 0, 1 and 2 are sent, each followed by a wait of up
        /// to 30 seconds.
        /// </summary>
        CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> setProtectCover(int timeOutMs, bool isRise, Func<bool> shouldWait)
        {
            var result = new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(async token =>
            {
                if (CommManager == null)
                    return new TSExecuteResult<QuataLor.Async.Unit>(new Exception(FormatHelper.GetWord("Protective_cover_not_connected")));

                // 上一次发送的数据
                byte[] lastSendBytes = new byte[0];

                int index = 0;
                using (var lastKey = token.RegistComplete<QuataLor.Async.Unit>(out var tcs, out var complete))
                {
                    while (shouldWait() && index < ProtectCoverProtocol.MaxSendCmdCount && !tcs.Task.IsCompleted && !token.Token.IsCancellationRequested)
                    {
                        // 指令发送
                        {
                            // Linked to the operation token, so either a matching reply or
                            // cancelling the operation ends the current delay.
                            var waitToken = CancellationTokenSource.CreateLinkedTokenSource(token.Token);
                            CommManager.OnNewBytesReceive = (bytes, count) =>
                            {
                                if (waitToken.IsCancellationRequested)
                                    return Task.CompletedTask;
                                var str = Encoding.UTF8.GetString(bytes, 0, count);
                                Logger?.Invoke(FormatHelper.GetWord("ReceiveProtectCoverCommandFormat", str), this as IProtectCover);
                                // The closure reads lastSendBytes, which is assigned below before
                                // the write, so the check sees this round's request.
                                if (isRise && ProtectCoverProtocol.IsCoverRise(bytes, count, lastSendBytes))
                                {
                                    Logger?.Invoke(FormatHelper.GetWord("ProtectCover522465AD"), this as IProtectCover);
                                    tcs.CommonSafeComplete(TSExecuteResult<QuataLor.Async.Unit>.Success, complete);
                                    waitToken.Cancel();
                                }
                                else if (!isRise && ProtectCoverProtocol.IsCoverClose(bytes, count, lastSendBytes))
                                {
                                    Logger?.Invoke(FormatHelper.GetWord("JudgingThatTheProtectiveCoverIsClosed"), this as IProtectCover);
                                    tcs.CommonSafeComplete(TSExecuteResult<QuataLor.Async.Unit>.Success, complete);
                                    waitToken.Cancel();
                                }
                                return Task.CompletedTask;
                            };
                            // Index 0 lets the protocol reset; the post-increment selects the next
                            // request number for the following round.
                            lastSendBytes = isRise ? ProtectCoverProtocol.GetRiseCoverCmd(index++) : ProtectCoverProtocol.GetDeclineCoverCmd(index++);
                            var res = CommManager.WriteByte(lastSendBytes);
                            // A failed write completes the result with that failure and stops
                            // retrying.
                            if (!res.IsSuccess)
                            {
                                tcs.CommonSafeComplete(new TSExecuteResult<QuataLor.Async.Unit>(res), complete);
                                break;
                            }
                            // A cancelled delay throws. After a reply the loop ends because tcs is
                            // complete, and a cancelled operation breaks out at once.
                            try
                            {
                                using (waitToken)
                                    await Task.Delay(ProtectCoverProtocol.CoverOpationTimeuse, waitToken.Token).ConfigureAwait(false);
                            }
                            catch
                            {
                                // 收到回复
                                if (token.Token.IsCancellationRequested)
                                    break;
                            }
                        }
                    }
                    // Clears the handler so later bytes are not checked against this finished
                    // operation.
                    CommManager.OnNewBytesReceive = null;
                    // Without a match or write failure, this await waits on whatever else
                    // completes tcs through the RegistComplete registration.
                    return await tcs.Task;
                }
            }, timeOutMs);
            CurrentOperating = result;
            return result;
        }
        #endregion

    }
}

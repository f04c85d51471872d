/*
 * Controls a protective cover over a line-based command link. Open and close send "oonn" or
 * "ooff", a reply callback turns replies and "msg:" status lines into ProtectCoverOpenState, and
 * Wait polls with "get msg" until the state settles or 30 s pass. A one-second heartbeat requests
 * status when the link has been silent for 30 s. The waiting flag, shared by Wait, the callbacks
 * and isEnableOperate, lets only one operation run at a time, and each operation replaces the
 * sender's callback.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AlveTix.GalrerenComunication;
using TsControlor.Manager;
using System.Threading.Tasks;
using System.Timers;
using TsControlor.Sensor;
using QuariLor;

namespace TsControlor
{
    public class ProtectCover : BaseProtectCover
    {

        /// <summary>
        /// Only sets the name and alias; it subscribes no heartbeat handler and sets no connection
        /// arguments.
        /// </summary>
        protected ProtectCover()
        {
            Name = "SouthProtectCover";
            Alias = "南方保护罩";
        }

        /// <summary>
        /// 创建保护罩控制实际
        /// </summary>
        /// <param name="protectCoverConnArgs">保护罩链接参数</param>
        public ProtectCover(ProtectCoverConnArgs protectCoverConnArgs)
        {
            // Only this constructor subscribes the heartbeat handler; the timer itself starts only
            // after a successful connect.
            this.ConnArgs = protectCoverConnArgs;
            HeartBreakTimmer.Elapsed += HeartBreakTimmer_Elapsed;
        }

        protected BaseLineCmdSendReceiver cmdSender { get; set; }

        /// <summary>
        /// Builds a cover on an existing sender, with default connection arguments and no heartbeat
        /// handler.
        /// </summary>
        public ProtectCover(BaseLineCmdSendReceiver cmdSender)
        {
            this.cmdSender = cmdSender;
            ConnArgs = new ProtectCoverConnArgs();
        }

        /// <summary>
        /// AutoReset makes it fire every second while started.
        /// </summary>
        private Timer HeartBreakTimmer { get; set; } = new Timer(1000) { AutoReset = true };

        /// <summary>
        /// MinValue lets the first heartbeat pass the 30 s check.
        /// </summary>
        private DateTime lastGetStateTime= DateTime.MinValue;
        /// <summary>
        /// Requests status only when a sender exists and both the sender's last received line and
        /// the last heartbeat request are at least 30 s old. For example, a line received 10 s ago
        /// skips this tick.
        /// </summary>
        private void HeartBreakTimmer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (cmdSender == null || (DateTime.Now - cmdSender.LastGetCmdlineTime).TotalSeconds < 30 || (DateTime.Now-lastGetStateTime).TotalSeconds < 30)
            {
                HeartBreakTimmer.Start();
                return;
            }
            lastGetStateTime = DateTime.Now;
            updateState();
            HeartBreakTimmer.Start();
        }

        #region 属性

        /// <summary>
        /// Separates the fields of a "msg:" status line.
        /// </summary>
        private static char[] spliter = new char[] { ',' };


        /// <summary>
        /// Cached event args, reused for every change notification of the matching property.
        /// </summary>
        private static PropertyChangedEventArgs HealthStateEventArgs =
          new PropertyChangedEventArgs("HealthState");
        private static PropertyChangedEventArgs ProtectCoverOpenStateArgs =
         new PropertyChangedEventArgs("ProtectCoverOpenState");
        private static PropertyChangedEventArgs TotalOpenTimesArgs =
        new PropertyChangedEventArgs("TotalOpenTimes");
        /// <summary>
        /// Stays UnKnow until a status reply or an operation's callback sets it; operations reset
        /// it to UnKnow before sending so Wait can see a reply.
        /// </summary>
        private ProtectCoverOpenState protectCoverOpenState = ProtectCoverOpenState.UnKnow;
        public ProtectCoverOpenState ProtectCoverOpenState
        {
            get { return protectCoverOpenState; }
            set
            {
                // Notifies only on a real change, as the other properties below do.
                if (value != protectCoverOpenState)
                {
                    protectCoverOpenState = value;
                    risPropertyChanged(ProtectCoverOpenStateArgs);
                }
            }
        }

        private HealthState healthState = HealthState.Default;
        public HealthState HealthState
        {
            get { return healthState; }
            set
            {
                if (value != healthState)
                {
                    healthState = value;
                    risPropertyChanged(HealthStateEventArgs);
                }
            }
        }

        /// <summary>
        /// Stays -1 until a "msg:" reply carries a parseable count.
        /// </summary>
        private int totalOpenTimes = -1;

        public int TotalOpenTimes
        {
            get { return totalOpenTimes; }
            set
            {
                if (totalOpenTimes != value)
                {
                    totalOpenTimes = value;
                    risPropertyChanged(TotalOpenTimesArgs);
                }
            }
        }

        private ConnectState connectState = ConnectState.Disconnected;

        private static readonly PropertyChangedEventArgs ConnectStateArgs = new PropertyChangedEventArgs("ConnectState");
        /// <summary>
        /// Set by Wait and cleared by Wait or by a reply callback; while it is true,
        /// isEnableOperate rejects new operations.
        /// </summary>
        private bool waiting { get; set; } = false;
        /// <summary>
        /// When true, each status reply handled by updateState's callback starts the next open or
        /// close, so the cover keeps cycling.
        /// </summary>
        public bool IsUseStressTest { get; set; } = false;
        #endregion

        #region 指令

        /// <summary>
        /// Connects the base link, then picks a sender. When the connection arguments match the
        /// instrument's, the instrument's own command sender is reused so both share one tunnel;
        /// otherwise a new sender wraps this cover's communicator. The heartbeat starts only if a
        /// sender was obtained.
        /// </summary>
        private async Task<CommonExecuteResult> connect()
        {
            var res = await base.Connect();
            if (!res.IsSuccess)
            {
                HeartBreakTimmer.Stop();
                return res;
            }


            if (ConnArgs.IsSaveAs(ts.Instrument))
            {
                // The as cast leaves cmdSender null if the instrument's sender is of another type,
                // and a null sender keeps the heartbeat off.
                cmdSender = ts.GetCMDSender() as BaseLineCmdSendReceiver;
            }
            else
            {
                cmdSender = new BaseLineCmdSendReceiver_(CommManager.GetCommunicator());
            }

            if (cmdSender != null)
            {
                HeartBreakTimmer.Start();
            }
            return res;
        }

        public override async Task<CommonExecuteResult> Connect()
        {
            // Rejects a connect while one is under way or already done; ConnectState becomes
            // Connected only on success, so a failed attempt can be retried.
            if (ConnectState == ConnectState.Connecting || ConnectState == ConnectState.Connected)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProtectCoverConnectIngFormat", ConnArgs.Name)));
            }

            var res = await connect();
            if (res.IsSuccess)
            {
                ConnectState = ConnectState.Connected;
            }
            return res;
        }

        public ConnectState ConnectState
        {
            get { return connectState; }
            set
            {
                if (value != connectState)
                {
                    connectState = value;
                    risPropertyChanged(ConnectStateArgs);
                }
            }
        }

        /// <summary>
        /// Resets connection and health state and clears waiting, so later operations are not
        /// rejected as unfinished; the sender and its callback stay in place.
        /// </summary>
        public void Disconnect()
        {
            ConnectState = ConnectState.Disconnected;
            HealthState = HealthState.Default;
            waiting = false;
            // The null check lets Disconnect run after Dispose has cleared the timer.
            if (HeartBreakTimmer != null)
            {
                HeartBreakTimmer.Stop();
            }
        }

        public override void Dispose()
        {
            // Disconnect runs first because it still needs the timer, which is cleared last.
            Disconnect();
            base.Dispose();
            HeartBreakTimmer = null;
        }

        private const string CmdOpenCover = "oonn";
        private const string MatchOpenCoverSuccess = "oonn";
        private const string MatchOpenCoverSuccess2 = "i_on_ok";
        private const string MatchOpenCoverSuccess3 = "limit up";
        private const string MatchOpenCoverFail = "i_on_error";
        /// <summary>
        /// Opens the cover. After the gate checks it installs a callback, marks the state UnKnow,
        /// sends "oonn" and waits while the state is UnKnow or Opening.
        /// </summary>
        public async Task<CommonExecuteResult> RiseCoverAsync()
        {
            var res = isEnableOperate();
            if (!res.IsSuccess)
            {
                return res;
            }

            // Handles each reply line. A status line reporting Opened ends the wait. Otherwise a
            // line equal to "oonn" marks Opening, and "i_on_ok", "limit up" or "i_on_error" end
            // the wait and request status, which installs updateState's callback in place of this
            // one.
            cmdSender.SetCmdStringReceiveCallBack(cmdString =>
            {
                getState(cmdString);

                if (ProtectCoverOpenState == ProtectCoverOpenState.Opened)
                {
                    waiting = false;
                }
                else
                {
                    switch (cmdString)
                    {
                        case CmdOpenCover:
                            ProtectCoverOpenState = ProtectCoverOpenState.Opening;
                            break;
                        case MatchOpenCoverSuccess2:
                        case MatchOpenCoverSuccess3:
                            waiting = false;
                            updateState();
                            break;
                        case MatchOpenCoverFail:

                            // The error reply is logged as the cover being already open.
                            Log(FormatHelper.GetWord("The_protective_cover_is_already_open_there_is_no_need_to_reopen_it_format", ConnArgs.Name));
                            waiting = false;
                            updateState();
                            break;
                    }
                }

            }, false);
            // Reset before sending, so only states reported after this command end the wait.
            ProtectCoverOpenState = ProtectCoverOpenState.UnKnow;
            res = cmdSender.WriteLine(CmdOpenCover, true);
            if (!res.IsSuccess)
            {
                return res;
            }
            // While the state is Opening, the wait continues until a status line moves it to
            // another state, a reply clears waiting, or 30 s pass.
            await Wait(() => ProtectCoverOpenState == ProtectCoverOpenState.UnKnow || ProtectCoverOpenState == ProtectCoverOpenState.Opening);
            // Success is Opened or Opening, as for closing; UnKnow after the wait, meaning a
            // timeout or no reply, fails, as do Stuck, Closed and Closing.
            if (ProtectCoverOpenState == ProtectCoverOpenState.Opening ||
                ProtectCoverOpenState == ProtectCoverOpenState.Opened)
            {
                return res;
            }
            return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Protection_cover_failed_to_open_format", ConnArgs.Name)));
        }

        private const string CmdCloseCover = "ooff";

        private const string MatchCloseCoverSuccess = "ooff";
        private const string MatchCloseCoverSuccess2 = "i_off_ok";
        private const string MatchCloseCoverSuccess3 = "limit down";
        private const string MatchCloseCoverFail = "i_off_error";
        /// <summary>
        /// Sends "ooff" without gate checks, a callback or any wait; the result covers only the
        /// write, not the cover's movement.
        /// </summary>
        public CommonExecuteResult DeclineCoverAsync()
        {
            if (cmdSender == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Protective_cover_not_connected")));
            }
            return cmdSender.WriteLine(CmdCloseCover, true);
        }

       
        /// <summary>
        /// Close counterpart of RiseCoverAsync, with the same gate, callback shape and wait, using
        /// "ooff", Closing and Closed.
        /// </summary>
        protected async Task<CommonExecuteResult> declineCoverAsync()
        {
            var res = isEnableOperate();
            if (!res.IsSuccess)
            {
                return res;
            }

            // Here a status line reporting Closed ends the wait, and "i_off_error" is logged as
            // the cover being already closed.
            cmdSender.SetCmdStringReceiveCallBack(cmdString =>
            {
                getState(cmdString);

                if (ProtectCoverOpenState == ProtectCoverOpenState.Closed)
                {
                    waiting = false;
                }
                else
                {
                    switch (cmdString)
                    {
                        case CmdCloseCover:
                            ProtectCoverOpenState = ProtectCoverOpenState.Closing;
                            break;
                        case MatchCloseCoverSuccess2:
                        case MatchCloseCoverSuccess3:
                            waiting = false;
                            updateState();
                            break;
                        case MatchCloseCoverFail:
                            Log(FormatHelper.GetWord("ProtectCoverCloseAndNotNeedCloseAgainFormat", ConnArgs.Name));
                            waiting = false;
                            updateState();
                            break;
                    }
                }

            }, false);
            ProtectCoverOpenState = ProtectCoverOpenState.UnKnow;
            res = cmdSender.WriteLine(CmdCloseCover,true);
            if (!res.IsSuccess)
            {
                return res;
            }
            await Wait(() => ProtectCoverOpenState == ProtectCoverOpenState.UnKnow || ProtectCoverOpenState == ProtectCoverOpenState.Closing);
            // Success is Closed or Closing, as for opening; a leftover UnKnow, meaning a timeout
            // or no reply, fails.
            if (ProtectCoverOpenState == ProtectCoverOpenState.Closed || ProtectCoverOpenState == ProtectCoverOpenState.Closing)
            {
                return res;
            }
            return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProtectCoverCloseFailedFormat", ConnArgs.Name)));
        }

        /// <summary>
        /// Optional predicate that Wait checks each second; it stays set after the call that set
        /// it, so later operations also use it.
        /// </summary>
        protected  Func<bool> IsEnableWait { get; set; }
        public Task<CommonExecuteResult> DeclineCoverAsync(Func<bool> isEnableWait)
        {
            IsEnableWait = isEnableWait;
            return declineCoverAsync();
        }
        public Task<CommonExecuteResult> RiseCoverAsync(Func<bool> isEnableWait)
        {
            IsEnableWait = isEnableWait;
            return RiseCoverAsync();
        }
        /// <summary>
        /// Checks in order. No sender or Connecting gives the connecting message, then Disconnected
        /// gives its own message, then an unfinished operation; for example, a Connected cover with
        /// waiting true fails on the third.
        /// </summary>
        private CommonExecuteResult isEnableOperate()
        {
            if (cmdSender == null || ConnectState == ConnectState.Connecting)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProtectCoverConnectingFormat", ConnArgs == null ? string.Empty : ConnArgs.Name)));
            }
            else if (ConnectState == ConnectState.Disconnected)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Protective_cover_not_connected_format", ConnArgs == null ? string.Empty : ConnArgs.Name)));
            }
            else if (waiting)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("The_previous_operation_on_the_protective_cover_was_not_completed_format", ConnArgs == null ? string.Empty : ConnArgs.Name)));
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// Polls once a second for up to sec seconds while waiting is set and shouldWait holds.
        /// Because i starts at 0, "get msg" goes out after the 1st, 3rd, 5th second and so on. A
        /// false IsEnableWait ends the loop early, and a failed status write returns at once.
        /// </summary>
        private async Task Wait(Func<bool> shouldWait, int sec = 30)
        {
            var sendCmdTime = DateTime.Now;            
            waiting = true;
            var i = 0;
            while (waiting && shouldWait() && (DateTime.Now - sendCmdTime).TotalSeconds < sec)
            {
                if (IsEnableWait!=null &&  !IsEnableWait())
                {
                    break;
                }
                await Task.Delay(1000).ConfigureAwait(false);
                if ((i++) % 2 == 0)
                {
                    if(!cmdSender.WriteLine("get msg\r\n", true).IsSuccess)
                    {
                        return;
                    }
                }
            }
            waiting = false;
        }

        private const string GetCoverState = "get msg\r\n";
        private const string MatchCoverState = "msg:";
        private void Log(string log)
        {
            Logger?.Invoke(log, this as IProtectCover);
        }
        /// <summary>
        /// Parses a reply line. A "msg:" line needs at least four comma fields: the second maps 1
        /// to Opened, 2 to Closed and 3 to Stuck with a warning, and the third sets TotalOpenTimes.
        /// For example, "msg:0,2,17,0" gives Closed and 17. Other lines containing "limit up" or
        /// "limit down" give Opened or Closed.
        /// </summary>
        private void getState(string cmdString)
        {
            if (cmdString.StartsWith(MatchCoverState))
            {
                var parts = cmdString.Replace(MatchCoverState, string.Empty).Split(spliter, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 4)
                {
                    return;
                }
                if (int.TryParse(parts[1], out int cover))
                {
                    switch (cover)
                    {
                        case 1:
                            ProtectCoverOpenState = ProtectCoverOpenState.Opened;
                            break;
                        case 2:
                            ProtectCoverOpenState = ProtectCoverOpenState.Closed;
                            break;
                        case 3:
                            Log(FormatHelper.GetWord("ProtectCoverHangingWarningFormat", ConnArgs.Name));
                            ProtectCoverOpenState = ProtectCoverOpenState.Stuck;
                            break;
                    }


                }

                if (int.TryParse(parts[2], out int t))
                {
                    TotalOpenTimes = t;
                }
            }

            else if (cmdString.Contains(MatchOpenCoverSuccess3))
            {
                ProtectCoverOpenState = ProtectCoverOpenState.Opened;
            }
            else if (cmdString.Contains(MatchCloseCoverSuccess3))
            {
                ProtectCoverOpenState = ProtectCoverOpenState.Closed;
            }
        }
        
        /// <summary>
        /// Installs a callback that parses every reply and, in stress-test mode, answers each
        /// status line by opening a Closed cover or closing a cover in any other state. It then
        /// sends "get msg", and it skips the gate checks, so it also runs while an operation is
        /// waiting.
        /// </summary>
        private CommonExecuteResult updateState()
        {

            cmdSender.SetCmdStringReceiveCallBack(async cmdString => {
                getState(cmdString);

                if (cmdString.StartsWith(MatchCoverState))
                {

                    if (IsUseStressTest)
                    {
                        if (ProtectCoverOpenState == ProtectCoverOpenState.Closed)
                        {
                            await RiseCoverAsync();
                        }
                        else
                        {
                            await declineCoverAsync();
                        }
                    }

                }
            },false);
            return cmdSender.WriteLine(GetCoverState, true);
        }

        /// <summary>
        /// Public status request, gated like the cover operations.
        /// </summary>
        public CommonExecuteResult UpdateState()
        {
            var res = isEnableOperate();
            if (!res.IsSuccess)
            {
                return res;
            }

            return updateState();
        }
        

        

        #endregion

        /// <summary>
        /// Sends any line after the gate checks; the reply goes to whichever callback is installed.
        /// </summary>
        public CommonExecuteResult Send(string cmd)
        {
            var res = isEnableOperate();
            if (!res.IsSuccess)
            {
                return res;
            }

            return cmdSender.WriteLine(cmd, true);
    
        }

        /// <summary>
        /// Sender whose Close also stops the underlying communicator.
        /// </summary>
        private class CmdSender : BaseLineCmdSendReceiver
        {
            public CmdSender(ICommunicator dataCommunitation) : base(dataCommunitation)
            {
            }

            public override void Close()
            {
                base.Close();
                DataCommunicator.Stop();
            }
        }

        /// <summary>
        /// Plain sender subclass that connect uses when the cover has its own link.
        /// </summary>
        private class BaseLineCmdSendReceiver_ : BaseLineCmdSendReceiver
        {
            public BaseLineCmdSendReceiver_(ICommunicator dataCommunitationer) : base(dataCommunitationer)
            {
            }
        }
    }

}

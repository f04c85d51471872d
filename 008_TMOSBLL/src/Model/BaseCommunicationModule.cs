/*
 * Runs heartbeat checks between the host and an instrument over the TSComunicationManager assigned
 * to Ts, and wraps that manager in TMOSTS, which adds power control, a protect cover and a
 * pluggable communication module. BaseCommunicationModule writes HeartBeatContent and collects the
 * reply bytes in one shared 1024-byte buffer through handleBytes, then judges them with
 * IsReceiveHeartBeat. The buffer is locked because receive callbacks and the polling loop both
 * touch it. TestHeartBeat runs after a rebuilt connection and reports through
 * HeartBeatNoResponeCallBack and OnFinishTestHeartBreak, while SendHeartBeatConent offers a single
 * check as a cancelable operation. TMOSTS.SetCommunicationModule links a module to the manager,
 * and Stop undoes those links.
 */
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuataLor.Async;
using Unit = QuataLor.Async.Unit;
using TMOS_TsControl.Manager;
using TsControlor;
using TsControlor.Manager;

namespace TMOS_BLL.Model
{
    public class BaseCommunicationModule
    {

        //       当前单元没有响应心跳（如果尝试着发送心跳内容3次没有收到回应的话，就认定这个仪器与tms的通信是断开的，就会发送这个事件）

        DefaultCmdFilter defaultCmdFilter;
        /// <summary>
        /// Built once, on first read, from Ts.CmdManager, so Ts and its CmdManager must be set
        /// before IsTsCmd runs; assigning a different Ts later keeps the first filter.
        /// </summary>
        protected DefaultCmdFilter DefaultCmdFilter
        {
            get
            {
                if (defaultCmdFilter == null)
                {
                    defaultCmdFilter = new DefaultCmdFilter(this.Ts.CmdManager);
                }
                return defaultCmdFilter;
            }
        }


        public string Name { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// Default heartbeat bytes. A subclass that replaces HeartBeatContent must do so before
        /// HeartBeatContentStr is first read, because that text is cached.
        /// </summary>
        public BaseCommunicationModule()
        {
            HeartBeatContent = Encoding.ASCII.GetBytes("get ID\r\n");
        }

        string heartBeatContentStr = string.Empty;

        /// <summary>
        /// Per-attempt wait of 20 s, held as 20000 ms because TestHeartBeat compares it with
        /// TotalMilliseconds and divides it by 1000 for display.
        /// </summary>
        private static double WaitHeartBeatTimeOut = TimeSpan.FromSeconds(20).TotalMilliseconds;

        static byte[] ACK = new byte[] { 0x06 };

        /// <summary>
        /// Sender used by TestHeartBeat; it is null until Ts is first set and is rebuilt on every
        /// set.
        /// </summary>
        TsControlor.TSCommManager tsCommManager;
        public virtual bool IsTsCmd(string cmd) => DefaultCmdFilter.IsTsCmd(cmd);


        /// <summary>
        /// Awaited only when TestHeartBeat ends with no heartbeat after a write that succeeded, and
        /// only while the manager is not disposed.
        /// </summary>
        public Func< ICommunicationModule, DisConnectArgs,Task> HeartBeatNoResponeCallBack { get; set; }
        /// <summary>
        /// Awaited at the end of a full heartbeat test with the outcome; the early returns in
        /// TestHeartBeat (disposed, recent traffic, over 300 s, cancelled wait) skip it.
        /// </summary>
        public Func<ICommunicationModule, bool,Task> OnFinishTestHeartBreak { get; set; }

        /// <summary>
        /// Sink for every DisMsg call; TMOSTS sets it and clears it in Stop, and after that
        /// messages are dropped.
        /// </summary>
        public  Action<string, bool> MsgBroadCast { get; set; }

        TSComunicationManager ts;
        public TSComunicationManager Ts
        {
            get
            {
                return ts;
            }
            set
            {
                ts = value;
                // Each set replaces the sender that TestHeartBeat uses, so a handler attached to
                // the previous sender is not carried over.
                tsCommManager = new TSCommManager(ts);
            }
        }

        public byte[] HeartBeatContent { get; protected set; }
        public string HeartBeatContentStr
        {
            get
            {
                // An empty or whitespace cache is recomputed on each read; once filled, it is not
                // refreshed if HeartBeatContent changes.
                if (string.IsNullOrWhiteSpace(heartBeatContentStr))
                {
                    if (HeartBeatContent != null)
                    {
                        heartBeatContentStr = Encoding.ASCII.GetString(HeartBeatContent);
                    }
                }
                return heartBeatContentStr;
            }
        }

        public Task OnConnectEvent(TsConnectEvent happen)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only a rebuilt connection triggers the heartbeat test. The same DisConnectArgs instance
        /// is handed on, so TestHeartBeat's CancelReConnect decision reaches the caller.
        /// </summary>
        public async Task OnConnectEvent(TsConnectEvent happen, DisConnectArgs args)
        {
            if (happen == TsConnectEvent.ReBuildConnection)
            {
                await TestHeartBeat(args);
            }
        }

        /// <summary>
        /// Returns an already failed operation when the manager is disposed or has no
        /// SendReceiveController. Otherwise it clears the shared buffer and returns an operation
        /// that, once run with the token, sends one heartbeat and finishes on the first reply
        /// judged a heartbeat or on a write failure.
        /// </summary>
        public CancelableOperation<TSExecuteResult<Unit>> SendHeartBeatConent(System.Threading.CancellationToken token)
        {
            if (this.Ts.HaveDisposed)
            {
                return        CancelableOperationExtend.ToOptionResult(new Exception(FormatHelper.GetWord("The_instrument_has_been_turned_off")));
            }
            var sendR = this.Ts.SendReceiveController;
            if (sendR == null)
            {
                return CancelableOperationExtend.ToOptionResult(new Exception(FormatHelper.GetWord("Communication_not_established")));
            }
            lock (heartBeatBuffer)
            {
                heartBeatBuffer.Clear();
            }

            // Body of the operation; each run sets its handler on a fresh TSCommManager, a
            // separate object from tsCommManager.
            async Task<TSExecuteResult<Unit>> cmg(InnerToken token)
            {
                TaskCompletionSource<TSExecuteResult<Unit>> tcs;
                Completation cmp;
                using (token.RegistComplete(out tcs, out cmp))
                {
                    var cmdSender = new TsControlor.TSCommManager(this.Ts);
                    cmdSender.OnNewBytesReceive = (bytes, count) =>
                    {
                        // Bytes are appended to the shared buffer first, so each chunk decodes and
                        // logs the whole reply so far, not just the new bytes.
                        handleBytes(bytes, count);

                        string receiveMsg;
                        bool isHeartBeatReceive;

                        lock (heartBeatBuffer)
                        {
                            receiveMsg = Encoding.UTF8.GetString(heartBeatBuffer.ToArray());
                            isHeartBeatReceive = IsReceiveHeartBeat(heartBeatBuffer);
                            // Completion happens under the buffer lock and the handler then
                            // detaches itself, so later bytes are not judged again for this run.
                            if (isHeartBeatReceive)
                            {
                                tcs.CommonSafeComplete(CommonExecuteResult.Success, cmp);
                                heartBeatBuffer.Clear();
                                cmdSender.OnNewBytesReceive = null;
                            }
                        }
                        if (isHeartBeatReceive)
                        {
                            DisMsg(FormatHelper.GetFormatString("CommunicationModuleHeartBeatResponseFormat", receiveMsg));
                        }
                        else
                        {
                            DisMsg(FormatHelper.GetFormatString("CommunicationModuleReturnFormat", receiveMsg));
                        }
                        return Task.CompletedTask;
                    };
                    // A failed write completes the task with its exception; after a good write,
                    // the await below waits for the handler.
                    var writeSuccess = cmdSender.WriteByte(HeartBeatContent);
                    if (!writeSuccess.IsSuccess)
                    {
                        tcs.CommonSafeComplete(writeSuccess.InnerException,cmp);
                    }
                    return await tcs.Task;
                }
            }

            return new CancelableOperation<TSExecuteResult<Unit>>(cmg).WithToken(token).SetName(FormatHelper.GetWord("HeartbeatTest"));
        }



        /// <summary>
        /// Counts attempts including the first, so there are at most 3 writes and about 3 × 20 s =
        /// 60 s of waiting.
        /// </summary>
        const int MaxTrySendHeartBeatTime = 3;

        /// <summary>
        /// Chooses its path from the seconds since CmdManager.LastGetCmdlineTime. Below
        /// Instrument.ReceiveTimeOut, the link counts as alive: one heartbeat is written without
        /// waiting and reconnect is cancelled. Above 300 s, the test is skipped and reconnect is
        /// allowed. In between, timing is stopped and the polling test runs. Example with
        /// ReceiveTimeOut 30: 10 s writes and returns, 120 s tests, 400 s skips.
        /// </summary>
        [Description("使用阻塞的方式发送心跳包，并判断仪器是否有反应")]
        protected virtual async Task TestHeartBeat(DisConnectArgs e)
        {
            if (Ts.HaveDisposed)
            {
                return;
            }
            var timeSpaneToLastGetTime = (DateTime.Now - Ts.CmdManager.LastGetCmdlineTime).TotalSeconds;
            if (timeSpaneToLastGetTime < this.Ts.Instrument.ReceiveTimeOut)
            {
                DisMsg(FormatHelper.GetFormatString("AbandonSendHeartBreakFormat", Ts.Instrument.ReceiveTimeOut));
                e.CancelReConnect = true;
                tsCommManager.WriteByte(HeartBeatContent);
                return;
            }
            if (timeSpaneToLastGetTime > 5 * 60)
            {
                e.CancelReConnect = false;
                return;
            }

            DisMsg(FormatHelper.GetWord("WaitForHeartBreakResponse"));
            this.Ts.StopTimming();

            bool isHeartBeatReceive = false;

            int noResponeTime = 1;

            tsCommManager.OnNewBytesReceive = (bytes, count) =>
            {
                handleBytes(bytes, count);
                return Task.CompletedTask;
            };
            var writeSuccess = tsCommManager.WriteByte(HeartBeatContent);
            lock (heartBeatBuffer)
            {
                heartBeatBuffer.Clear();
            }
            if (writeSuccess.IsSuccess)
            {
                DisMsg(FormatHelper.GetFormatString("SendHeartBreakContentFormat", noResponeTime, HeartBeatContentStr));
            }
            // Each pass waits up to WaitHeartBeatTimeOut for the buffer to pass
            // IsReceiveHeartBeat, then resends. The buffer is not cleared between passes, so bytes
            // from earlier replies still count.
            while (writeSuccess.IsSuccess && !isHeartBeatReceive && noResponeTime <= MaxTrySendHeartBeatTime && !Ts.HaveDisposed)
            {
                DateTime startTime = DateTime.Now;

                // Polls once a second. Disposal or a cancelled OptionToken ends the wait early,
                // and a cancellation during the delay lands in the catch.
                while ((DateTime.Now - startTime).TotalMilliseconds < WaitHeartBeatTimeOut && !Ts.HaveDisposed && !Ts.OptionToken.IsCancellationRequested)
                {
                    lock (heartBeatBuffer)
                    {
                        isHeartBeatReceive = IsReceiveHeartBeat(heartBeatBuffer);
                    }
                    if (isHeartBeatReceive)
                    {
                        break;
                    }
                    try
                    {
                        await Task.Delay(1000, this.Ts.OptionToken).ConfigureAwait(false);
                    }
                    catch
                    {
                        // A cancelled wait is treated as no reason to reconnect and returns before
                        // END, so neither callback runs.
                        e.CancelReConnect = true;
                        return;
                    }
                }
                if (isHeartBeatReceive)
                {
                    e.CancelReConnect = true;
                    string heartBeatReceive = string.Empty;
                    lock (heartBeatBuffer)
                    {
                        heartBeatReceive = Encoding.UTF8.GetString(heartBeatBuffer.ToArray());
                    }
                    DisMsg(FormatHelper.GetFormatString("CommunicationModuleReturnFormat", heartBeatReceive));
                    // State follows each outcome: a heartbeat marks the link normal, and each
                    // silent wait marks it abnormal before the next resend.
                    this.Ts.SetState(FormatHelper.GetWord("SignalOnSite"), TsState.CnnIsNormal);
                    goto END;
                }
                else
                {
                    DisMsg(FormatHelper.GetFormatString("SendHeartBreakContentAbormalFormat", (WaitHeartBeatTimeOut / 1000).ToString("F1")));
                    this.Ts.SetState(FormatHelper.GetWord("PoorSignalOnSite"), TsState.CnnIsAbnormal);
                    noResponeTime++;
                    writeSuccess = tsCommManager.WriteByte(HeartBeatContent);
                    if (writeSuccess.IsSuccess)
                    {
                        DisMsg(FormatHelper.GetFormatString("SendHeartBreakContentFormat", noResponeTime, HeartBeatContentStr));
                    }
                    else
                    {
                        // A failed resend jumps to END with writeSuccess false, which keeps
                        // HeartBeatNoResponeCallBack from running.
                        goto END;
                    }
                }
            }
            END:
            if (!isHeartBeatReceive)
            {
                if (writeSuccess.IsSuccess && !Ts.HaveDisposed)
                {
                    var hb = HeartBeatNoResponeCallBack;
                    if (hb != null)
                    {
                        await hb(this as ICommunicationModule, e);
                    }
                }
            }
            // The handler is removed before OnFinishTestHeartBreak, so no bytes are buffered after
            // the result is reported.
            tsCommManager.OnNewBytesReceive = null;
            var ofb = OnFinishTestHeartBreak;
            if (ofb != null && !Ts.HaveDisposed)
            {
                await ofb(this as ICommunicationModule, isHeartBeatReceive);
            }
        }

        private List<byte> heartBeatBuffer = new List<byte>(1024);
        /// <summary>
        /// Any reply longer than 5 bytes counts as a heartbeat, whatever its content. For example,
        /// 6 buffered bytes give true and 5 give false; subclasses can override this with a content
        /// check.
        /// </summary>
        protected virtual bool IsReceiveHeartBeat(List<byte> buffer)
        {
            return buffer.Count > 5;
        }
        /// <summary>
        /// Appends only the first count bytes of the array. For example, with 1000 bytes held, a
        /// 30-byte chunk (1030) is dropped and a 20-byte one (1020) is kept.
        /// </summary>
        void handleBytes(byte[] bytes, int count)
        {
            lock (heartBeatBuffer)
            {
                // Whole chunks that would fill the 1024-byte capacity are dropped, so the buffer
                // never grows past it.
                if (count + heartBeatBuffer.Count < heartBeatBuffer.Capacity)
                {
                    heartBeatBuffer.AddRange(bytes.Take(count));
                }
            }
        }

        /// <summary>
        /// Passes isCmd through unchanged and does nothing while no MsgBroadCast sink is set.
        /// </summary>
        protected void DisMsg(string DisMsg,bool isCmd = false)
        {
           MsgBroadCast?.Invoke( DisMsg,  isCmd);
        }
    }

    /// <summary>
    /// Instrument communication manager that adds a power module, a protect cover and a
    /// communication module, and records the power and heartbeat operations it starts in
    /// CurrentOperating.
    /// </summary>
    public class TMOSTS : TSComunicationManager
    {
        /// <summary>
        /// 上电动作的异步实现
        /// </summary>
        /// <param name="timeOutTime"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<Unit>> SupperPowerOnAsync(long timeOutTime = 45000)
        {
            // A disposed manager yields a failed operation that is recorded as CurrentOperating; a
            // missing PowerControl yields a failed operation that is not recorded.
            if (haveDisposed)
            {
                var r = new CancelableOperation<TSExecuteResult<Unit>>(tocken => new TSExecuteResult<Unit>(HaveDisposedRes).ToResult());
                this.CurrentOperating = r;
                return r;
            }
            if (PowerControl == null)
            {
                return new CancelableOperation<TSExecuteResult<Unit>>(tocken => new TSExecuteResult<Unit>(new Exception(FormatHelper.GetWord("No_power_module_set_up"))).ToResult());
            }

            var operation = PowerControl.PowerOnAsync((int)timeOutTime);
            // Power-on becomes the current operation only when the power module's command manager
            // shares the instrument's tunnel.
            if (PowerControl.CmdManager != null && PowerControl.CmdManager.IsUseSameTunnel(Instrument))
            {
                this.CurrentOperating = operation;
            }
            return operation;
        }

        


        /// <summary>
        /// Records the returned operation as CurrentOperating in every case, failed or not; a live
        /// module's check is tied to OptionToken.
        /// </summary>
        public CancelableOperation<TSExecuteResult<Unit>> TestHeartBeat()
        {

            if (haveDisposed)
            {
                return HaveDisposedRes.InnerException.ToOptionResult().Apply(it => this.CurrentOperating = it);
            }
            if (CommunicationModule == null)
            {
                return new Exception(FormatHelper.GetWord("Communication_module_not_set_up")).ToOptionResult().Apply(it => this.CurrentOperating = it);
            }

            return CommunicationModule.SendHeartBeatConent(this.OptionToken).Apply(it => this.CurrentOperating = it);
        }

        public CancelableOperation<TSExecuteResult<Unit>> SupperPowerOffAsync(long timeOutTime = 45000)
        {
            if (haveDisposed)
            {
                var r = new CancelableOperation<TSExecuteResult<Unit>>(tocken => new TSExecuteResult<Unit>(HaveDisposedRes).ToResult());
                this.CurrentOperating = r;
                return r;
            }
            if (PowerControl == null)
            {
                return new CancelableOperation<TSExecuteResult<Unit>>(tocken => new TSExecuteResult<Unit>(new Exception(FormatHelper.GetWord("No_power_module_set_up"))).ToResult());
            }
            // Unlike power-on, power-off is recorded as CurrentOperating whatever tunnel the power
            // module uses.
            var operation = PowerControl.PowerOffAsync((int)timeOutTime);
            this.CurrentOperating = operation;
            return operation;
        }

        /// <summary>
        /// Runs once, before the first use of TMOSTS, and copies Config values into statics shared
        /// by all TSComunicationManager instances.
        /// </summary>
        static TMOSTS()
        {      
            TSComunicationManager.UseIOThread = Config.TcpClientUseIOThread;
            TSComunicationManager.UseThreadPool = Config.TcpClientUseThreadPool;
        }

        public Action<TMOSTS> InitialFinish { get; set; }
        public Action<TMOSTS> InitialFail { get; set; }


       


        public string InstrumentName => Instrument.Name;


        /// <summary>
        /// Requires Instrument to be a TMOS_DAL.MODEL.Instrument; any other type makes the as-cast
        /// null, and reading the property then throws.
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject TMOSProject => (Instrument as TMOS_DAL.MODEL.Instrument).TMOSProject;

        /// <summary>
        /// Parses space-separated hex tokens into bytes. A token that Convert.ToByte rejects leaves
        /// 0 in its slot, so the length always equals the token count. Example: "0A ff" gives 0x0A
        /// 0xFF, and "0A 1FF" gives 0x0A 0x00.
        /// </summary>
        byte[] GetByte(string oxByte)
        {
            var bytesStr = oxByte.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var bytesToSend = new byte[bytesStr.Length];

            for (int i = 0; i < bytesStr.Length; i++)
            {
                try
                {
                    var bb = Convert.ToByte(bytesStr[i], 16);
                    bytesToSend[i] = bb;
                }
                catch
                {

                }
            }
            return bytesToSend;
        }



        public TMOSTS(TMOS_DAL.MODEL.Instrument intrument, InTheHand.Net.Sockets.BluetoothDeviceInfo bluetoothDeviceInfo = null) : base(intrument, bluetoothDeviceInfo)
        {
        }

        bool isWaitingToShutDownBroadCastCmd
        {
            get;
            set;
        }

        public TsControlor.Manager.IPowerControl PowerControl { get; set; }

        protected override CommonExecuteResult AutoStudy(double startHar, double startVar, double finishHar, double finishVar, int timeOutSec = 900, bool StartTimingEvenIfSendFail = true)
        {
            return base.AutoStudy(startHar, startVar, finishHar, finishVar, timeOutSec, StartTimingEvenIfSendFail);
        }
        public IProtectCover ProtectCover { get; private set; }

        public ICommunicationModule CommunicationModule { get; private set; }

        /// <summary>
        /// Wires the module's messages to DisMsg, gives it this manager as Ts (which rebuilds its
        /// sender), installs it as command filter if a CmdManager exists, and registers it for
        /// connect events.
        /// </summary>
        public void SetCommunicationModule(ICommunicationModule communicationModule)
        {
            this.CommunicationModule = communicationModule;
            communicationModule.MsgBroadCast = (msg, isCmd) => DisMsg(msg, isCmd);
            communicationModule.Ts = this;
            if (this.CmdManager != null)
            {
                this.CmdManager.CmdFilter = communicationModule;
            }
            this.RegistConnectEventListener(communicationModule);
        }

        public override ITsFunctionExecutor CmdManager
        {
            get => base.CmdManager;
            // Keeps the module as command filter when CmdManager is replaced after
            // SetCommunicationModule.
            set
            {
                base.CmdManager = value;
                if (CommunicationModule != null)
                {
                    value.CmdFilter = CommunicationModule;
                }
            }
        }
        public void DisConnectProtectCover()
        {
            if (ProtectCover != null)
            {
                ProtectCover.Dispose();
                ProtectCover = null;
            }
        }
        /// <summary>
        /// Logger output goes to DisMsg as non-command text; SetTs runs before SetArags, so the
        /// cover has its manager before it receives its connection arguments.
        /// </summary>
        public void SetProtectCover(IProtectCover protectCover,ProtectCoverConnArgs args)
        {
            ProtectCover = protectCover;
            ProtectCover.Logger = (msg, sender) => DisMsg(msg, false);
            ProtectCover.SetTs(this);
            protectCover.SetArags(args);
        }

        /// <summary>
        /// Stops the base manager, disposes the cover, unregisters the module from connect events
        /// and clears its message sink; the module itself stays assigned.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            DisConnectProtectCover();
            UnRegistConnectEventListener(CommunicationModule);
            if (CommunicationModule != null)
            {
                CommunicationModule.MsgBroadCast = null;
            }
        }
    }
}
